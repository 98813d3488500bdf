/*
 * Provides a purchase dialog for ammo, healing or an antidote, set up by one of the Init methods
 * before use. Each Init sets the mode, text and icon, then calls UpdateButtonState, which prices
 * the item through GetCurrentCost and enables buying only when credits cover the cost. The result
 * goes to OnTerminalClosed: true after a purchase, false on close. This class never changes
 * Credits itself. An antidote purchase first waits for its animations, with _block ignoring input
 * in the meantime.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public class TerminalMenu : CommonMenu
    {
        [SerializeField] private Button altBackButton;
        [SerializeField] private Button buyButton;
        [SerializeField] private TextMeshProUGUI desc;
        [SerializeField] private TextMeshProUGUI buyCost;
        [SerializeField] private TextMeshProUGUI availableCount;
        [SerializeField] private Image contentIcon;
        [SerializeField] private Image buyButtonBg;
        [SerializeField] private CursorHandler _cursorHandler;
        private TerminalMode _currentMode;
        /// <summary>
        /// Read only in Ammo mode, to name the icon, show stock and look up the price.
        /// </summary>
        private ItemType _currentAmmo;

        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check even when nothing
        /// has subscribed.
        /// </summary>
        public event Action<bool> OnTerminalClosed = _ => { };

        private bool _block;

        void Start()
        {
            altBackButton.onClick.AddListener(OnCloseButtonClick);
            buyButton.onClick.AddListener(OnBuyButtonClicked);
        }

        public void InitAmmo(ItemType ammoType)
        {
            _currentMode = TerminalMode.Ammo;
            _currentAmmo = ammoType;
            desc.text = Singleton<LocalizationManager>.Instance.Get("ui.terminal.buyammo");
            contentIcon.sprite = Sprites.GetSprite("item_" + _currentAmmo.ToString().ToLower());
            contentIcon.enabled = true;
            contentIcon.SetNativeSize();
            // Shows the stock value that the Items settings hold for the selected ammo type.
            availableCount.text = SingletonSettings<Items>.Instance[_currentAmmo].Value.ToString();
            UpdateButtonState();
        }

        public void InitHeal()
        {
            _currentMode = TerminalMode.Health;

            desc.text = Singleton<LocalizationManager>.Instance.Get("ui.terminal.restorehealth");
            contentIcon.sprite = Sprites.GetSprite("item_medkit");
            contentIcon.enabled = true;
            contentIcon.SetNativeSize();
            availableCount.text = string.Empty;
            UpdateButtonState();
        }

        public void InitAntidote()
        {
            // Adds the heart panel to this window, as the spaceship menu also does when antidotes
            // can be gained.
            SingletonSettings<HeartController>.Instance.AddHeartPanel(WindowTransform);
            _currentMode = TerminalMode.Antidote;
            desc.text = Singleton<LocalizationManager>.Instance.Get("ui.terminal.restorehealth");
            contentIcon.sprite = Sprites.GetSprite("item_antidotesmall");
            contentIcon.enabled = true;
            contentIcon.SetNativeSize();
            availableCount.text = string.Empty;
            UpdateButtonState();
        }

        /// <summary>
        /// Disables buying first, so an Enter press after closing fails the interactable guard in
        /// OnBuyButtonClicked.
        /// </summary>
        public override void OnCloseButtonClick()
        {
            if (_block)
                return;
            buyButton.interactable = false;
            OnTerminalClosed(false);
        }

        /// <summary>
        /// Guards run in order: block, then interactable. The button is disabled before the cost
        /// check, so a repeated press cannot buy twice. If credits fall short, only the miss sound
        /// plays and the button stays disabled until the next Init.
        /// </summary>
        private void OnBuyButtonClicked()
        {
            if (_block)
                return;
            if (!buyButton.interactable)
                return;
            
            buyButton.interactable = false;
            
            // Checks the cost against credits again, because credits may have changed since
            // UpdateButtonState ran.
            if (GetCurrentCost() <= Singleton<Credits>.Instance.Value)
            {
                if (_currentMode == TerminalMode.Antidote)
                {
                    var pos = contentIcon.GetComponent<RectTransform>().position;
                    FlyingObjsManager.Instance.SpawnAntidote(pos, 1);
                    contentIcon.enabled = false;


                    CloseAfterAntidote();
                }
                else
                {
                    OnTerminalClosed(true);
                }
            }
            else
                SoundManager.Instance.MissAttack();
        }

        private int GetCurrentCost()
        {
            switch (_currentMode)
            {
                case TerminalMode.Ammo:
                    return SingletonSettings<AmmoTerminalData>.Instance[_currentAmmo].Cost;

                case TerminalMode.Health:
                    return SingletonSettings<GlobalParamsManager>.Instance.HealTerminalCost;

                case TerminalMode.Antidote:
                    return SingletonSettings<GlobalParamsManager>.Instance.AntidoteTerminalCost;
            }

            // Reached only for a mode value outside the three handled cases.
            throw new ArgumentException();
        }

        private void UpdateButtonState()
        {
            var cost = GetCurrentCost();
            buyCost.text = cost.ToString();
            var buyable = Singleton<Credits>.Instance.Value >= cost;
            buyButton.interactable = buyable;
            // The cursor follows affordability: Take when the price is covered, Unavailable
            // otherwise.
            _cursorHandler.Mode = buyable ? CursorMode.Take : CursorMode.Unavailable;
        }

        /// <summary>
        /// Enter goes through the same guards as a mouse click, so it cannot buy while blocked or
        /// after the button has been disabled.
        /// </summary>
        public override void OnEnterPressed()
        {
            base.OnEnterPressed();
            OnBuyButtonClicked();
        }

        /// <summary>
        /// Waits for the heal and flying animations before reporting the purchase. It unsubscribes
        /// first, so the handler stays attached only while it waits, and the block lifts on report.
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
            {
                _block = false;
                OnTerminalClosed(true);
            }
        }
        
        /// <summary>
        /// Removes a handler that may still be waiting on AnimationsEnded when the menu is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (ParticleManager.Instance != null)
                ParticleManager.Instance.AnimationsEnded -= CloseAfterAntidote;
        }
        private enum TerminalMode
        {
            Ammo,
            Health,
            Antidote
        }
    }
}
