/*
 * Runs a spaceship screen with two states. In the normal state, holding the upgrade button feeds
 * the player's credits into the ship in timed steps. The reward state grants exploration items and
 * then returns to normal. TakeRewardMode applies every reward as soon as that state opens, so the
 * take button only plays the antidote fly-out and switches back. Level-ups arrive through the
 * Spaceship OnNextLevelGained event, which stops the feeding loop, swaps the ship sprite during a
 * fade, and refreshes the bar and buttons. _block and _antidoteSlots are shared by the reward flow
 * and the input handlers, so both mode methods reset them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public class SpaceshipMenu : CommonMenu
    {
        [SerializeField] private Button altBackButton;
        [SerializeField] private Button takeRewardButton;
        [SerializeField] private EnhancedButton upgradeButton;
        [SerializeField] private Button exploreButton;
        [SerializeField] private TextMeshProUGUI level;
        [SerializeField] private TextMeshProUGUI upgradeProgress;
        [SerializeField] private Image spaceship;
        [SerializeField] private Image upgradeBarProgress;
        [SerializeField] private SpriteHolder spaceshipSpHolder;
        [SerializeField] private GameObject normalState;
        [SerializeField] private GameObject takeRewardState;
        [SerializeField] private Image[] rewardBgs;
        [SerializeField] private Image[] rewardIcons;
        [SerializeField] private Sprite normalRewardBg;
        [SerializeField] private Sprite emptyRewardBg;
        [SerializeField] private RectTransform _tutorialAnchor;

        /// <summary>
        /// Reward icons whose item was an antidote. TakeRewardMode fills this list, and
        /// OnTakeRewardClicked reads it to spawn flying antidotes from each icon's screen position.
        /// </summary>
        private readonly List<Image> _antidoteSlots = new List<Image>();

        /// <summary>
        /// Handle of the running Upgrading loop, kept so that button press, button release and a
        /// level-up can each stop it.
        /// </summary>
        private Coroutine _upgradingCoroutine;

        /// <summary>
        /// Set while antidote animations are still playing. Close, Enter and take-reward ignore
        /// input until CloseAfterAntidote reaches NormalMode, which clears it.
        /// </summary>
        private bool _block;

        /// <summary>
        /// Credits offered to the ship per tick. Holding either Shift key multiplies it by ten,
        /// giving 500.
        /// </summary>
        private const int UpgradeStepCost = 50;

        /// <summary>
        /// Seconds between upgrade ticks. The wait uses realtime, so a changed timeScale does not
        /// slow the loop.
        /// </summary>
        private const float UpgradeInterval = 0.1f;

        public void NormalMode()
        {
            _block = false;
            _antidoteSlots.Clear();
            normalState.gameObject.SetActive(true);
            takeRewardState.gameObject.SetActive(false);
        }


        /// <summary>
        /// Grants the exploration rewards for the current ship level at the moment the state opens,
        /// before any button is pressed, and then marks them taken.
        /// </summary>
        public void TakeRewardMode()
        {
            _block = false;
            _antidoteSlots.Clear();
            normalState.gameObject.SetActive(false);
            takeRewardState.gameObject.SetActive(true);

            var rewards = SingletonSettings<Items>.Instance.GetExplorationItems(
                SingletonSettings<Spaceship>.Instance.CurrentLevel);
            // Resets every slot to the empty background first, so slots past the reward count stay
            // shown as empty.
            for (var i = 0; i < rewardIcons.Length; i++)
            {
                rewardBgs[i].sprite = emptyRewardBg;
                rewardIcons[i].gameObject.SetActive(false);
            }

            // Rewards fill the same slot indices, so the reward list must not be longer than
            // rewardBgs or rewardIcons.
            for (var i = 0; i < rewards.Count; i++)
            {
                rewardBgs[i].sprite = normalRewardBg;
                rewardIcons[i].gameObject.SetActive(true);
                rewardIcons[i].enabled = true;
                // The sprite name is "item_" plus the lowercased type name; a type named Medkit
                // would give "item_medkit".
                rewardIcons[i].sprite = Sprites.GetSprite("item_" + rewards[i].Type.ToString().ToLower());
                rewardIcons[i].SetNativeSize();
                switch (rewards[i].Kind)
                {
                    case ItemKind.Ammo:
                        Singleton<GlobalInventory>.Instance.AddAmmo(rewards[i].GetAmmoType(), rewards[i].Value);
                        break;
                    case ItemKind.Credits:
                        Singleton<Credits>.Instance.Value += rewards[i].Value;
                        break;
                    // The antidote's value is added to Heart right away; the icon is only
                    // remembered so the fly-out animation can start from it later.
                    case ItemKind.Antidote:
                        SingletonSettings<HeartController>.Instance.Heart += rewards[i].Value;
                        _antidoteSlots.Add(rewardIcons[i]);
                        break;
                }
            }

            SingletonSettings<Spaceship>.Instance.RewardTaken();
        }


        /// <summary>
        /// Refreshes the buttons every time the menu is shown, because the ship level can change
        /// while it is hidden.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateButtons();
        }

        private void Start()
        {
            altBackButton.onClick.AddListener(OnCloseButtonClick);
            exploreButton.onClick.AddListener(OnExploreButtonClicked);
            upgradeButton.Pressed += OnUpgradeButtonDown;
            upgradeButton.Released += OnUpgradeButtonUp;
            takeRewardButton.onClick.AddListener(OnTakeRewardClicked);
            // This is the only subscription removed again in OnDestroy, so the Spaceship singleton
            // does not keep calling into a destroyed menu.
            SingletonSettings<Spaceship>.Instance.OnNextLevelGained += OnSpaceshipLevelGained;
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" +
                                                           SingletonSettings<Spaceship>.Instance.CurrentLevel);
            level.text = Singleton<LocalizationManager>.Instance.Get("ui.spaceship.level") + " " +
                         SingletonSettings<Spaceship>.Instance.CurrentLevel;
            UpdateCredits();
            TutorialManager.Instance.ShowTutorial("tutorial_6", _tutorialAnchor);
            SingletonSettings<HeartController>.Instance.AddHeartPanel(WindowTransform);
        }

        /// <summary>
        /// Each unsubscribe is guarded so that teardown does not touch a manager instance that is
        /// missing.
        /// </summary>
        private void OnDestroy()
        {
            if (ParticleManager.Instance != null)
                ParticleManager.Instance.AnimationsEnded -= CloseAfterAntidote;
            if (SingletonSettings<Spaceship>.Instance != null)
                SingletonSettings<Spaceship>.Instance.OnNextLevelGained -= OnSpaceshipLevelGained;
        }

        /// <summary>
        /// There are three outcomes. Input is ignored while blocked. A nonzero
        /// OnExplorationEndCounts closes the menu. At zero, the menu flies out any antidotes and
        /// waits for them, or goes straight back to normal mode.
        /// </summary>
        private void OnTakeRewardClicked()
        {
            if (_block)
                return;
            if (SingletonSettings<Spaceship>.Instance.OnExplorationEndCounts == 0)
            {
                if (_antidoteSlots.Count > 0)
                {
                    foreach (var slot in _antidoteSlots)
                    {
                        // Each antidote icon spawns one flying antidote at its position and is
                        // then hidden, so the item appears to leave its slot.
                        var pos = slot.GetComponent<RectTransform>().position;
                        FlyingObjsManager.Instance.SpawnAntidote(pos, 1);
                        slot.enabled = false;
                    }

                    CloseAfterAntidote();
                }
                else 
                    NormalMode();
            }
            else MenuManager.Instance.CloseMenu<SpaceshipMenu>();
        }

        /// <summary>
        /// Unsubscribes first, so the handler is attached at most once. If the heal or flying
        /// animations are still running, it blocks input and re-subscribes so it tries again on
        /// AnimationsEnded. Otherwise NormalMode clears the block.
        /// </summary>
        private void CloseAfterAntidote()
        {
            ParticleManager.Instance.AnimationsEnded -= CloseAfterAntidote;

            if (ParticleManager.Instance.IsHealingAnimationActive ||
                FlyingObjsManager.Instance.IsBusy)
            {
                _block = true;
                ParticleManager.Instance.AnimationsEnded += CloseAfterAntidote;
            }
            else
                NormalMode();
        }

        /// <summary>
        /// Upgrading is disabled at the last level. Exploring needs a ship level of at least 1.
        /// </summary>
        private void UpdateButtons()
        {
            upgradeButton.interactable = !SingletonSettings<Spaceship>.Instance.IsLastLevelReached;
            exploreButton.interactable = SingletonSettings<Spaceship>.Instance.CurrentLevel > 0;
        }

        private void OnExploreButtonClicked()
        {
            SoundManager.Instance.SearchSpaceship();
            SingletonSettings<Spaceship>.Instance.StartExploration();
            MenuManager.Instance.CloseMenu<SpaceshipMenu>();
        }

        /// <summary>
        /// Stops any previous loop before starting a new one, so only one Upgrading loop runs per
        /// press.
        /// </summary>
        private void OnUpgradeButtonDown()
        {
            if (_upgradingCoroutine != null)
                StopCoroutine(_upgradingCoroutine);

            _upgradingCoroutine = StartCoroutine(Upgrading());
        }

        private void OnUpgradeButtonUp()
        {
            if (_upgradingCoroutine != null)
                StopCoroutine(_upgradingCoroutine);
        }

        /// <summary>
        /// On each tick the loop ends at the last level or when credits run out. Otherwise it
        /// offers 50 credits (500 with Shift) and waits 0.1 s. The money sound plays before the
        /// credit check, so it also plays on a final tick that finds no credits.
        /// </summary>
        private IEnumerator Upgrading()
        {
            while (true)
            {
                if (SingletonSettings<Spaceship>.Instance.IsLastLevelReached)
                    yield break;
                SoundManager.Instance.MoneyGain();
                if (Singleton<Credits>.Instance.Value > 0)
                {
                    var creditsToAdd = UpgradeStepCost;
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    {
                        creditsToAdd *= 10;
                    }

                    // When credits are short of the step, the whole remainder is offered. For
                    // example, 30 credits with a step of 50 gives AddCredits(30).
                    if (Singleton<Credits>.Instance.Value >= creditsToAdd)
                    {
                        SingletonSettings<Spaceship>.Instance.AddCredits(creditsToAdd);
                        UpdateCredits();
                    }
                    else
                    {
                        SingletonSettings<Spaceship>.Instance.AddCredits(Singleton<Credits>.Instance.Value);
                        UpdateCredits();
                    }
                }
                else
                    yield break;

                yield return new WaitForSecondsRealtime(UpgradeInterval);
            }
        }


        /// <summary>
        /// Stops the upgrade loop, so a held button does not carry on into the next level. It then
        /// fades the ship to black over 0.25 s, swaps the sprite at its darkest, and fades back
        /// over 0.25 s.
        /// </summary>
        private void OnSpaceshipLevelGained()
        {
            SoundManager.Instance.UpgradeSpaceship();
            if (_upgradingCoroutine != null)
                StopCoroutine(_upgradingCoroutine);
            DOTween.Sequence()
                .Append(spaceship.DOColor(Color.black, 0.25f))
                .AppendCallback(UpdateSpaceshipIcon)
                .Append(spaceship.DOColor(Color.white, 0.25f));
            UpdateCredits();
            UpdateButtons();
        }

        private void UpdateSpaceshipIcon()
        {
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" +
                                                           SingletonSettings<Spaceship>.Instance.CurrentLevel);
            level.text = Singleton<LocalizationManager>.Instance.Get("ui.spaceship.level") + " " +
                         SingletonSettings<Spaceship>.Instance.CurrentLevel;
        }

        /// <summary>
        /// At the last level the bar shows BaseCredits/BaseCredits and is full. Otherwise it shows
        /// current over next: 120/200 fills 0.6. The float casts keep the division from truncating
        /// to 0.
        /// </summary>
        private void UpdateCredits()
        {
            if (SingletonSettings<Spaceship>.Instance.IsLastLevelReached)
            {
                upgradeProgress.text = SingletonSettings<Spaceship>.Instance.BaseCredits + "/" +
                                       SingletonSettings<Spaceship>.Instance.BaseCredits;
                upgradeBarProgress.fillAmount = 1;
            }
            else
            {
                upgradeProgress.text = SingletonSettings<Spaceship>.Instance.CurrentCredits
                                       + "/" +
                                       SingletonSettings<Spaceship>.Instance.NextLevelCredits;
                upgradeBarProgress.fillAmount = (float)SingletonSettings<Spaceship>.Instance.CurrentCredits /
                                                (float)SingletonSettings<Spaceship>.Instance.NextLevelCredits;
            }
        }

        /// <summary>
        /// In the reward state, Enter acts as take-reward. Otherwise it explores only when the
        /// level is above 0, which matches the explore button's interactable rule.
        /// </summary>
        public override void OnEnterPressed()
        {
            if (_block)
                return;
            base.OnEnterPressed();
            if (takeRewardState.activeSelf)
            {
                OnTakeRewardClicked();
            }
            else
            {
                if (SingletonSettings<Spaceship>.Instance.CurrentLevel > 0)
                    OnExploreButtonClicked();
            }
        }

        /// <summary>
        /// In the reward state, closing goes through the take-reward flow, so the rewards screen is
        /// resolved instead of the menu simply closing.
        /// </summary>
        public override void OnCloseButtonClick()
        {
            if (_block)
                return;
            if (takeRewardState.activeSelf)
            {
                OnTakeRewardClicked();
            }
            else
            {
                base.OnCloseButtonClick();
            }
        }
    }
}
