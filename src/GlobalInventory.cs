/*
 * Keeps the player's lasting stock of gold boxes, ammo per type and weapons, and writes each part
 * to PlayerPrefs whenever it changes. Each stored value goes through B64X with the password
 * constant. Gold boxes are kept in that encrypted form even in memory, while ammo and weapons are
 * written as space-separated type*count pairs before encryption. LoadData restores all three
 * parts. Weapon lookups fall back from a mercenary's own weapon to the inventory and then to the
 * catalogue default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public class GlobalInventory : Singleton<GlobalInventory>
    {
        public event Action<int> OnGoldBoxesChanged = (a) => {};
        public event Action<AmmoType, int> AmmoAdded = (a, b) => {};
        
        private const string EncryptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        private readonly Dictionary<AmmoType, int> _ammo = new Dictionary<AmmoType, int>();
        private readonly List<Weapon> _weapons = new List<Weapon>();
        /// <summary>
        /// Held encrypted; the GoldBoxes getter decrypts and parses it on every read.
        /// </summary>
        private string _goldBoxes;

        /// <summary>
        /// Every ammo type except None starts at zero, so the indexers in AddAmmo, GetAmmo and
        /// DecAmmo find a key; None has no entry, so those calls throw KeyNotFoundException for it.
        /// </summary>
        public GlobalInventory()
        {
            foreach (AmmoType type in Enum.GetValues(typeof(AmmoType)))
            {
                if (type == AmmoType.None)
                {
                    continue;
                }

                _ammo[type] = 0;
            }
        }

        public int GoldBoxes
        {
            get
            {
                return Convert.ToInt32(B64X.Decrypt(_goldBoxes, EncryptionPassword));
            }
            set
            {
                // The value is stored before the event fires and saved right after, so handlers
                // that read GoldBoxes see the new number.
                _goldBoxes = B64X.Encrypt(value.ToString(), EncryptionPassword);
                OnGoldBoxesChanged(value);
                SaveGoldboxes();
            }
        }

        [Obsolete]
        public Dictionary<WeaponType, int> GetSortedWeapons()
        {
            return _weapons.GroupBy(x => x.Type).ToDictionary(x => x.Key, x => x.Count());
        }
        
        [Obsolete]
        public Dictionary<WeaponType, int> GetFilteredWeapons(WeaponGroup filterGroup)
        {
            return _weapons.Where(x => x.Group == filterGroup).GroupBy(x => x.Type).ToDictionary(x => x.Key, x => x.Count());
        }
        
        public List<Weapon> GetWeapons(WeaponGroup filterGroup)
        {
            // Highest damage first; equal damage is ordered by OwnerType descending.
            return _weapons.Where(x => x.Group == filterGroup).OrderByDescending(x => x.Damage).ThenByDescending(x => x.OwnerType).ToList();
        }

        [Obsolete]
        public bool HaveAnyWeapon(MercenaryType mercenaryType)
        {
            return _weapons.Any(x => x.OwnerType.EqualsAnyOf(MercenaryType.None, mercenaryType));
        }
        
        public bool HaveWeapons(WeaponGroup group)
        {
            return _weapons.Any(x => x.Group == group);
        }
        
        public List<WeaponGroup> GetAvailableWeaponGroups()
        {
            // Sorting before Distinct yields each group once, in enum order.
            return _weapons.OrderBy(x => x.Group)
                .Select(x => x.Group)
                .Distinct()
                .ToList();
        }
        
        public WeaponSettings GetWeaponSettingsForAmmo(Mercenary merc, AmmoType ammoType)
        {
            // The mercenary's own weapon is used only when it fires this ammo; otherwise the first
            // inventory weapon with that ammo, and failing that the catalogue default.
            if (merc.MainWeapon == null || merc.MainWeapon.AmmoType != ammoType)
            {
                return GetWeaponForAmmo(ammoType);
            }

            return merc.MainWeapon.Settings;
        }

        public WeaponSettings GetWeaponForAmmo(AmmoType ammoType)
        {
            Weapon weaponWithAmmo = _weapons.FirstOrDefault(x => x.AmmoType == ammoType);
            if (weaponWithAmmo != null)
            {
                return weaponWithAmmo.Settings;
            }
            return Weapons.Instance.GetDefaultWeapon(ammoType);
        }
        
        public void AddAmmo(AmmoType ammoType, int count)
        { 
            // The += reads the current count first, so a type with no entry throws before any
            // event or save.
            _ammo[ammoType] += count;
            AmmoAdded(ammoType, count); 
            SaveAmmo();
        }
        
        public void AddAmmo(AmmoPack ammoPack)
        {
            AddAmmo(ammoPack.Type, ammoPack.Count);
        }
        
        public int GetAmmo(AmmoType ammoType)
        {
            return _ammo[ammoType];
        }

        public void DecAmmo(AmmoType ammoType, int count)
        {
            // Clamped at zero, so holding 5 and removing 8 leaves 0; no event is raised on
            // removal.
            _ammo[ammoType] = Mathf.Max(_ammo[ammoType] - count, 0);
            SaveAmmo();
        }

        public Weapon AddWeapon(WeaponType weaponType)
        {
            Weapon weapon = new Weapon(Weapons.Instance[weaponType]);
            _weapons.Add(weapon);
            // Equality fires the achievement only when the tenth weapon is added, not on later
            // additions.
            if (_weapons.Count == 10)
            {
                SteamAchievements.Instance.RegisterGunNut();
            }

            SaveWeapons();
            return weapon;
        }
        
        private void SaveGoldboxes()
        {
            PlayerPrefs.SetString("GlobalInventory.data1", _goldBoxes);
        }

        private void SaveAmmo()
        {
            // Writes one pair per ammo type, so two types holding 12 and 3 become "<type>*12
            // <type>*3"; LoadAmmo splits on the same space and asterisk.
            string dataStr = string.Join(" ", _ammo.Select(i => i.Key + "*" + i.Value).ToArray());
            PlayerPrefs.SetString("GlobalInventory.data2", B64X.Encrypt(dataStr, EncryptionPassword));
        }

        public void SaveWeapons()
        {
            // Only weapons with no owner type are saved, as a count per weapon type; LoadWeapons
            // rebuilds that many new Weapon objects from catalogue settings.
            Dictionary<WeaponType, int> weapons = _weapons
                .Where(x => x.OwnerType == MercenaryType.None)
                .GroupBy(x => x.Type).ToDictionary(x => x.Key, x => x.Count());

            string dataStr = string.Join(" ", weapons.Select(i => i.Key + "*" + i.Value).ToArray());
            PlayerPrefs.SetString("GlobalInventory.data3", B64X.Encrypt(dataStr, EncryptionPassword));
        }

        protected override void LoadData()
        {
            string prefGoldBoxes = PlayerPrefs.GetString("GlobalInventory.data1", string.Empty);
            // A missing key means nothing is saved yet, so the count starts as an encrypted zero
            // instead of an empty string that the getter could not parse.
            _goldBoxes = string.IsNullOrEmpty(prefGoldBoxes) ? B64X.Encrypt("0", EncryptionPassword) : prefGoldBoxes;
            LoadAmmo();
            LoadWeapons();
        }

        private void LoadAmmo()
        {
            string dataAmmoStr = PlayerPrefs.GetString("GlobalInventory.data2", string.Empty);
            if (!string.IsNullOrEmpty(dataAmmoStr))
            {
                string[] dataAmmo = B64X.Decrypt(dataAmmoStr, EncryptionPassword).Split(' ');
                foreach (string t in dataAmmo)
                {
                    string[] pair = t.Split('*');
                    // Enum.Parse throws on a name that is not a defined AmmoType, and
                    // Convert.ToInt32 throws on a count that is not a number.
                    AmmoType type = (AmmoType) Enum.Parse(typeof(AmmoType), pair[0]);
                    _ammo[type] = Convert.ToInt32(pair[1]);
                }
            }
        }

        private void LoadWeapons()
        {
            string dataWeaponsStr = PlayerPrefs.GetString("GlobalInventory.data3", string.Empty);
            if (!string.IsNullOrEmpty(dataWeaponsStr))
            {
                string[] dataWeapons = B64X.Decrypt(dataWeaponsStr, EncryptionPassword).Split(' ');
                foreach (string t in dataWeapons)
                {
                    string[] pair = t.Split('*');
                    WeaponType type = (WeaponType) Enum.Parse(typeof(WeaponType), pair[0]);
                    WeaponSettings settings = Weapons.Instance[type];
                    int count = Convert.ToInt32(pair[1]);
                    for (int j = 0; j < count; j++)
                    {
                        _weapons.Add(new Weapon(settings));
                    }
                }
            }
        }

        public void SellWeapon(Weapon weapon)
        {
            // The owner unequips first so no mercenary keeps a weapon that has left the inventory.
            if (weapon.Owner != null)
            {
                weapon.Owner.UneqipWeapon();
            }
            _weapons.Remove(weapon);
            SaveWeapons();
            // The price comes from the weapon's settings after removal and is credited after the
            // quest event.
            int cost = weapon.Settings.SellPrice;
            Quests.Instance.RegisterEvent(QuestType.SellWeapons, 1);
            Credits.Instance.Value += cost;
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Resetting to empty handlers drops all subscribers so none is called after
            // destruction.
            OnGoldBoxesChanged = (a) => {};
            AmmoAdded = (a, b) => {};
        }
    }
}
