/*
 * WeaponPanel shows the current mercenary's active weapon: its icon, ammo type, ammo count with a
 * fill bar, a reload prompt and a frozen overlay. Init binds it to a Battle and hooks InitWeapons
 * to weapon changes and Refresh to the avatar's ammo-spent and reloaded events. OnDisable and a
 * repeated Init remove those hooks, so Init must have run before the panel is disabled. Clicking
 * the panel swaps the weapon, and the reload button reloads the current weapon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace AlvoRo
{
    public class WeaponPanel : MonoBehaviour
    {
        [SerializeField] private Image weaponIcon;
        [SerializeField] private TextMeshProUGUI ammoCount;
        [SerializeField] private Image ammoTypeIcon;
        [SerializeField] private Button normalStateButton;
        [SerializeField] private Image frozenWeaponBg;
        [SerializeField] private Image reloadAmmo;
        [SerializeField] private GameObject reloadGO;
        [SerializeField] private Button reloadButton;
        [SerializeField] private Image reloadBg;

        public RectTransform AmmoIconTransform => ammoTypeIcon.GetComponent<RectTransform>();
        private Battle _battle;
        private RaidData _raidData;
        private Mercenary _mercenary;

        /// <summary>
        /// When the panel is already bound, the old hooks are removed first, while the fields still
        /// point at the previous mercenary and avatar.
        /// </summary>
        public void Init(Battle battle)
        {
            if (_raidData != null)
                OnDisable();
            _battle = battle;
            _raidData = _battle.RaidData;
            _mercenary = _raidData.CurrentMerc;

            InitWeapons();
            Subscribe();

            _raidData.CurrentAvatar.OnAmmoSpend += Refresh;
            _raidData.CurrentAvatar.OnReloaded += Refresh;
        }

        /// <summary>
        /// Endless weapons show "999" with an empty bar. Otherwise the bar shows loaded ammo over
        /// capacity, cast to float so it is not integer division, and the text shows loaded ammo
        /// and the remaining reserve. Example: 6 loaded, capacity 12 and total 30 give a half bar
        /// and "6/24".
        /// </summary>
        public void UpdateAmmo()
        {
            Weapon weapon = _mercenary.ActiveWeapon;
            if (weapon.EndlessAmmo)
            {
                reloadBg.fillAmount = 0;
                ammoCount.text = "999";
            }
            else
            {
                reloadBg.fillAmount = (float)weapon.CurrentAmmo / weapon.AmmoCapacity;
                ammoCount.text = $"{weapon.CurrentAmmo}/{weapon.TotalAmmo - weapon.CurrentAmmo}";
            }

        }

        private void Awake()
        {
            reloadButton.onClick.AddListener(OnReloadButtonClicked);
            normalStateButton.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            Unsubscribe();

            _raidData.CurrentAvatar.OnAmmoSpend -= Refresh;
            _raidData.CurrentAvatar.OnReloaded -= Refresh;
        }

        /// <summary>
        /// The weapon is switched before InitWeapons so the redraw reads the newly active weapon.
        /// </summary>
        private void OnClick()
        {
            SoundManager.Instance.SwapWeapon();
            _raidData.CurrentMerc.SwitchWeapon();
            _battle.UpdateWhiteBars();
            InitWeapons();
        }

        /// <summary>
        /// Hides the reload prompt while the weapon is endless or still loaded. When the magazine
        /// is empty but reserve remains, it shows the prompt with the weapon's ammo sprite. With no
        /// ammo at all it hides the prompt and may show "tutorial_3" anchored on this panel.
        /// </summary>
        private void Refresh()
        {
            UpdateAmmo();

            Weapon currWeapon = _raidData.CurrentMerc.ActiveWeapon;
            if (currWeapon.EndlessAmmo || currWeapon.CurrentAmmo > 0)
            {
                reloadGO.SetActive(false);
            }
            else if(currWeapon.TotalAmmo > 0)
            {
                reloadGO.SetActive(true);

                reloadAmmo.sprite = Sprites.GetSprite("reloadammo_" + _raidData.CurrentAvatar.CurrentWeapon.AmmoId);
                reloadAmmo.SetNativeSize();
            }
            else
            {
                reloadGO.SetActive(false);
                if (TutorialManager.CanShowTutorial("tutorial_3"))
                {
                    TutorialManager.Instance.ShowTutorial("tutorial_3", GetComponent<RectTransform>());
                }
            }
        }

        private void OnReloadButtonClicked()
        {
            _raidData.CurrentAvatar.ReloadCurrentWeapon();
        }

        public void UpdateFreezeState()
        {
            frozenWeaponBg.gameObject.SetActive(_raidData.CurrentMerc.ActiveWeapon.IsFreezed);
        }

        /// <summary>
        /// Sets the ammo type icon, refreshes the ammo state, then sets the weapon sprite at native
        /// size; the frozen overlay follows the weapon's IsFreezed flag.
        /// </summary>
        private void InitWeapons()
        {
            Weapon currWeapon = _mercenary.ActiveWeapon;
            ammoTypeIcon.sprite = Sprites.GetSprite("icon_ammo_" + currWeapon.AmmoType.ToString().ToLower());
            Refresh();

            weaponIcon.sprite = Sprites.GetSprite(currWeapon.Id);
            weaponIcon.SetNativeSize();
            UpdateFreezeState();
        }

        /// <summary>
        /// Unsubscribing first keeps the handler from being attached twice to the same mercenary.
        /// </summary>
        private void Subscribe()
        {
            Unsubscribe();

            if (_mercenary != null)
            {
                _mercenary.ActiveWeaponChanged += InitWeapons;
            }
        }

        private void Unsubscribe()
        {
            if (_mercenary != null)
            {
                _mercenary.ActiveWeaponChanged -= InitWeapons;
            }
        }
    }
}
