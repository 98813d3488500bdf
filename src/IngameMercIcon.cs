/*
 * Shows the current mercenary's small icon from the given battle and sets the perk button's
 * interactable state from the raid data's CanUsePerk, again on each SkillCooldownUpdated of that
 * battle. Init can be called again with another battle, since it first unsubscribes from the
 * previous one; OnDestroy unsubscribes too and drops the PerkClicked listeners.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// The mercenary's portrait in battle, with the perk button; the perk shows ready when the
    /// cooldown is over.
    /// </summary>
    public class IngameMercIcon : MonoBehaviour
    {
        [SerializeField] private Image _portrait;
        [SerializeField] private Button _perkButton;
        [SerializeField] private CanvasGroup _canvasGroup;

        private Battle _battle;

        public event Action PerkClicked = () => { };

        private void Awake()
        {
            _perkButton.onClick.AddListener(() => PerkClicked());
        }

        public void Init(Battle battle)
        {
            if (_battle != null)
            {
                _battle.SkillCooldownUpdated -= Refresh;
            }

            _battle = battle;
            _portrait.sprite = Sprites.GetSprite(battle.RaidData.CurrentMerc.SmallIconId);
            _battle.SkillCooldownUpdated += Refresh;
            Refresh();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            _canvasGroup.alpha = 0;
            _canvasGroup.DOFade(1, 0.5f);
        }

        /// <summary>
        /// Hide only fades out; the object stays active, and Show reactivates it and restarts the
        /// fade from zero.
        /// </summary>
        public void Hide()
        {
            _canvasGroup.DOFade(0, 0.25f);
        }

        private void Refresh() => _perkButton.interactable = _battle.RaidData.CanUsePerk;

        private void OnDestroy()
        {
            if (_battle != null)
            {
                _battle.SkillCooldownUpdated -= Refresh;
            }

            PerkClicked = () => { };
        }
    }
}
