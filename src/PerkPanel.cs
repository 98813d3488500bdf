/*
 * Shows one perk of a mercenary, picked by the serialized perk type, and lets the player buy its
 * next level. SetModel fetches the perk and draws it. Refresh redraws the panel from the perk and
 * also runs on every credits change and when the flash animation ends. An upgrade click plays the
 * arrow and flash animations before calling Upgrade, and the button stays non-interactable until
 * the flash finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace AlvoRo
{
	public class PerkPanel : MonoBehaviour
	{
        [SerializeField] private PerkType _perkType;
        [SerializeField] private Image _perkIcon;
        [SerializeField] private TextMeshProUGUI _perkLevel;
        [SerializeField] private TextMeshProUGUI _perkName;
        [SerializeField] private TextMeshProUGUI _perkDescription;
        [SerializeField] private TextMeshProUGUI _perkUpgradeInfo;
        [SerializeField] private TextMeshProUGUI _perkUpgradeCost;
        [SerializeField] private Button _perkUpgradeButton;
        [SerializeField] private DOTweenAnimation _blickAnimation;
        [SerializeField] private Animator _arrowAnimator;
        [SerializeField] private CursorHandler _cursorHandler;

        /// <summary>
        /// Both are set only by SetModel, and Refresh reads them, so SetModel has to run before any
        /// Refresh.
        /// </summary>
        private Mercenary _mercenary;
        private Perk _model;

        public void SetModel(Mercenary mercenary)
        {
            _mercenary = mercenary;
            _model = mercenary.GetPerk(_perkType);
            Refresh();
        }

        void Awake()
        {
            _perkUpgradeButton.onClick.AddListener(OnUpgradeClick);
            Singleton<Credits>.Instance.Changed += OnCreditsChanged;
            // Refreshing when the flash ends is what makes the upgrade button interactable again,
            // because Refresh keeps it disabled while the flash plays.
            _blickAnimation.onComplete.AddListener(Refresh);
        }

        void OnDestroy()
        {
	        if(Singleton<Credits>.Instance != null)
		        Singleton<Credits>.Instance.Changed -= OnCreditsChanged;
        }

        private void OnCreditsChanged(int value, int delta)
        {
            Refresh();
        }

        void OnUpgradeClick()
        {
            // Clicks during the flash are dropped, so at most one upgrade is bought per flash.
            if (_blickAnimation.IsPlaying()) return;
            if (_model.IsAvailableForSale)
            {
                _arrowAnimator.Play("PerkLevelup");
                _blickAnimation.DOPlay();
                _model.Upgrade();
            }
        }

        public void Refresh()
        {
            var idString = "";
            string nameInLoc;
            string descInLoc;
            // Weapon-bonus and skill-cooldown perks use mercenary-specific keys ending in 1 and 2.
            // For example, an Id of 7 gives sprite key perk_71 and text keys perk.71 and
            // perk.71.desc. Every other type shares the health keys.
            switch (_perkType)
            {
                case PerkType.WeaponBonus:
                    idString = "perk_" + _mercenary.Id + "1";
                    nameInLoc = "perk." + _mercenary.Id + "1";
                    descInLoc = "perk." + _mercenary.Id + "1.desc"; 
                    break;
                case PerkType.SkillCooldown:
                    idString = "perk_" + _mercenary.Id + "2";
                    nameInLoc = "perk." + _mercenary.Id + "2";
                    descInLoc = "perk." + _mercenary.Id + "2.desc";
                    break;
                default:
                    idString = "perk_health";
                    nameInLoc = "perk.health";
                    descInLoc = "perk.health.desc";
                    break;
            }

            _perkIcon.sprite = Sprites.GetSprite(idString);
            _perkLevel.text = _model.Level.ToString();
            _perkName.text = Singleton<LocalizationManager>.Instance.Get(nameInLoc);
            _perkDescription.text = Singleton<LocalizationManager>.Instance.Get(descInLoc);
			// At max level the button is hidden; below it, the button is made interactable only
			// when the perk can be bought.
			_perkUpgradeButton.gameObject.SetActive(!_model.IsMaxLevel);

            var isAvailable = _model.IsAvailableForSale;

            _perkUpgradeButton.interactable = isAvailable && !_blickAnimation.IsPlaying();
            _cursorHandler.Mode = isAvailable ? CursorMode.Take : CursorMode.Unavailable;

            _perkUpgradeCost.text = _model.UpgradeCost.ToString();
            // Skill-cooldown perks show the mercenary's repeat chance as a percentage, so 0.125
            // prints as 12.5%. Other perks show +CurrentValue followed by a localized unit word.
            _perkUpgradeInfo.text = _model.Type == PerkType.SkillCooldown ? _mercenary.SkillRepeatChance.ToString("##0.##%") :
                string.Format("+{0} {1}", _model.CurrentValue, Singleton<LocalizationManager>.Instance.Get("ui.upgrade.pt"));
            _perkUpgradeInfo.enabled = true;
        }
    }
}
