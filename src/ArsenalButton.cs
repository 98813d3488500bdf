/*
 * Shows the active weapon of one mercenary on a button: its icon, its ammo icon and the ammo
 * count, with a fade overlay over the button while it cannot be used. Init binds a mercenary, sets
 * whether the button can be pressed, draws the view and subscribes to weapon changes so
 * RefreshView runs again. Clicking opens the inventory menu, and closing that menu calls Init
 * again with the same mercenary. Menu events are hooked only while the component is enabled.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class ArsenalButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image weaponIcon;
        [SerializeField] private TextMeshProUGUI ammoCount;
        [SerializeField] private Image ammoTypeIcon;
        [SerializeField] private Image _fade;

        private Mercenary _currentMercenary;
        /// <summary>
        /// Set by Init; RefreshView does nothing until then, so a refresh before any mercenary is
        /// bound is ignored.
        /// </summary>
        private bool _isInitilized;

        public RectTransform AmmoIconTransform => ammoTypeIcon.GetComponent<RectTransform>();

        public void Init(Mercenary merc)
        {
            // Detaches the handler from the previously bound mercenary before it is replaced.
            Unsubscribe();
            _currentMercenary = merc;
            _isInitilized = true;

            // The button is disabled while the mercenary wears cyborg armor.
            SetInteractable(!merc.IsWearingCyborgArmor);

            RefreshView();

            Subscribe();
        }

        private void SetInteractable(bool interactable)
        {
            button.interactable = interactable;
            // Stops a running fade so quick toggles don't leave two tweens fighting over the
            // overlay's alpha.
            _fade.DOKill();
            // Fades the overlay to alpha 0.5 when disabled and to 0 when enabled, over half a
            // second.
            _fade.DOFade(interactable ? 0f : 0.5f, 0.5f).SetEase(Ease.Linear);
        }

        public void RefreshView()
        {
            if (!_isInitilized)
            {
                return;
            }

            var weaponSettings = _currentMercenary.ActiveWeapon.Settings;

            // Endless-ammo weapons always show 999; others show the global inventory's count for
            // the weapon's ammo type.
            var currAmmoCount = weaponSettings.EndlessAmmo ? 999 : Singleton<GlobalInventory>.Instance.GetAmmo(weaponSettings.AmmoType);
            ammoCount.text = currAmmoCount.ToString();
            // The ammo sprite key is "icon_ammo_" plus the weapon's AmmoId, so an AmmoId of "x"
            // loads "icon_ammo_x".
            ammoTypeIcon.sprite = Sprites.GetSprite("icon_ammo_" + weaponSettings.AmmoId);
            weaponIcon.sprite = Sprites.GetSprite(weaponSettings.Id);
            weaponIcon.SetNativeSize();
        }

        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnEnable()
        {
            MenuManager.Instance.MenuClosed += OnMenuClosed;
        }

        private void OnDisable()
        {
            MenuManager.Instance.MenuClosed -= OnMenuClosed;
            Unsubscribe();
        }

        private void OnButtonClicked()
        {
            MenuManager.Instance.OpenMenu<InventoryMenu>();
            SoundManager.Instance.ButtonClick();
        }

        private void OnMenuClosed(CommonMenu menu)
        {
            if (menu is InventoryMenu)
            {
                // Re-running Init reapplies the armor check and redraws the ammo, since these may
                // have changed while the inventory was open.
                Init(_currentMercenary);
            }
        }

        private void Subscribe()
        {
            // Removing first means repeated calls still leave a single RefreshView handler on the
            // mercenary.
            Unsubscribe();

            if (_currentMercenary != null)
            {
                _currentMercenary.ActiveWeaponChanged += RefreshView;
            }
        }

        private void Unsubscribe()
        {
            if (_currentMercenary != null)
            {
                _currentMercenary.ActiveWeaponChanged -= RefreshView;
            }
        }
    }
}
