/*
 * Tracks one mercenary's progress, perks and weapons on top of its MercenarySettings. The
 * constructor creates a level-0 Perk for each perk in the settings and an axe found by the
 * mercenary's type name; Load then overwrites the level, flags, saved perks and main weapon. Stats
 * read the settings' per-level lists at Level - 1 and add perk values. Equipping and unequipping
 * move a weapon's Owner between mercenaries, change the active weapon through SetActive so
 * ActiveWeaponChanged fires, and then save both the mercenaries and the global inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoRo
{
    /// <summary>
    /// A playable mercenary: its level (1 to 4), perks and weapons. The secondary weapon is its own
    /// axe; the main weapon is an equipped gun, if any.
    /// </summary>
    public class Mercenary
    {
        /// <summary>
        /// Level stays within 1..MaxLevel. The upgrade diffs read index Level, so each per-level
        /// list needs MaxLevel entries.
        /// </summary>
        public const int MaxLevel = 4;

        private readonly MercenarySettings _settings;
        private readonly Dictionary<PerkType, Perk> _perks;
        private Weapon _activeWeapon;
        private bool _isWearingCyborgArmor;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action ActiveWeaponChanged = () => { };

        public Mercenary(MercenarySettings settings)
        {
            _settings = settings;
            IsHidden = settings.IsHidden;
            // Every perk type in the Perks settings gets an entry at level 0, so GetPerk finds any
            // of them before Load runs. ToDictionary throws if the settings list the same type
            // twice.
            _perks = SingletonSettings<Perks>.Instance.All.ToDictionary(x => x.Type, x => new Perk(x, this, 0));
            // The axe's WeaponType is looked up by name, for example Trooper gives "TrooperAxe".
            // Enum.Parse throws if WeaponType has no such member.
            SecondaryWeapon = new Weapon(SingletonSettings<Weapons>.Instance[(WeaponType)Enum.Parse(typeof(WeaponType), Type + "Axe")]) { Owner = this };
            // The axe is active at first; MainWeapon stays null until a weapon is equipped or
            // loaded.
            _activeWeapon = SecondaryWeapon;
        }

        public MercenaryType Type => _settings.Type;

        public string Id => _settings.Id;

        public string Name => Singleton<LocalizationManager>.Instance.Get("class." + Id);

        public string SmallIconId => _settings.SmallIconId;

        public WeaponType StartWeapon => _settings.StartWeapon;

        public int StartAmmo => _settings.StartAmmo;

        public int Level { get; private set; } = 1;

        public bool IsUnlocked { get; private set; }

        public bool IsHidden { get; private set; }

        public bool ShowLevelUp { get; set; }

        /// <summary>
        /// Example: at Level 2 with Health [100, 120, 140, 160] and a Health perk value of 10, the
        /// result is 120 + 10 = 130.
        /// </summary>
        public int Health => _settings.Health[Level - 1] + GetPerk(PerkType.Health).CurrentValue;

        /// <summary>
        /// The health the next level would add, for example 120 - 100 = 20 at Level 1. It is 0 at
        /// MaxLevel, so the out-of-range index is never read.
        /// </summary>
        public int HealthUpgradeDiff => Level < MaxLevel ? _settings.Health[Level] - _settings.Health[Level - 1] : 0;

        public int AxeUpgradeDiff => Level < MaxLevel ? _settings.AxeDamage[Level] - _settings.AxeDamage[Level - 1] : 0;

        public int SkillValue => _settings.SkillValue[Level - 1];

        public int SkillCooldown => _settings.SkillCooldown;

        /// <summary>
        /// The perk value is a percent, so a value of 25 gives a chance of 0.25.
        /// </summary>
        public float SkillRepeatChance => GetPerk(PerkType.SkillCooldown).CurrentValue / 100f;

        public int BonusDamage => GetPerk(PerkType.WeaponBonus).CurrentValue;

        public Weapon MainWeapon { get; private set; }

        public Weapon SecondaryWeapon { get; }

        /// <summary>
        /// While the armour is worn, the settings' cyborg weapon is returned, but _activeWeapon is
        /// kept. Taking the armour off brings back the earlier choice.
        /// </summary>
        public Weapon ActiveWeapon => _isWearingCyborgArmor ? SingletonSettings<Weapons>.Instance.CyborgWeapon : _activeWeapon;

        /// <summary>
        /// Cyborg armour swaps every weapon for the cyborg chaingun while it is worn.
        /// </summary>
        public bool IsWearingCyborgArmor
        {
            get => _isWearingCyborgArmor;
            set
            {
                _isWearingCyborgArmor = value;
                // Fires on every assignment, even when the value does not change.
                ActiveWeaponChanged();
            }
        }

        public Perk GetPerk(PerkType type) => _perks[type];

        public bool CanUpgradePerks() => _perks.Values.Any(x => x.IsAvailableForSale);

        /// <summary>
        /// Compares the weapon type's group, not the exact type, with the favourite group.
        /// </summary>
        public bool IsFavoriteWeapon(WeaponType type) => type.GetGroup() == _settings.FavoriteWeapon;

        /// <summary>
        /// The weapon's damage (the axe's grows with the level), plus the weapon perk's bonus for a
        /// favourite weapon. No weapon means the active one.
        /// </summary>
        public int GetResultDamage(Weapon weapon)
        {
            weapon = weapon ?? ActiveWeapon;
            // The axe's damage comes from the level table, not from its Weapon. Example: Level 3,
            // AxeDamage [5, 7, 9, 11], favourite group and a bonus of 2 give 9 + 2 = 11.
            var damage = weapon == SecondaryWeapon ? _settings.AxeDamage[Level - 1] : weapon.Damage;
            return damage + (IsFavoriteWeapon(weapon.Type) ? BonusDamage : 0);
        }

        public void Unlock() => IsUnlocked = true;

        public void Reveal() => IsHidden = false;

        public void LevelUp()
        {
            // Clamped at MaxLevel, but the quest event and the achievement still fire on each
            // call.
            Level = Math.Min(Level + 1, MaxLevel);
            ShowLevelUp = true;
            SingletonSettings<Quests>.Instance.RegisterEvent(QuestType.UpgradeMercenarie, 1);
            SteamAchievements.Instance.RegisterMercUpgrade();
        }

        public Weapon AddAndEquipWeapon(WeaponType type)
        {
            // The weapon comes from the global inventory before it is equipped, so EquipWeapon
            // sees it with no owner.
            var weapon = Singleton<GlobalInventory>.Instance.AddWeapon(type);
            EquipWeapon(weapon);
            return weapon;
        }

        public void EquipWeapon(Weapon weapon)
        {
            // A weapon held by another mercenary is first taken from it. That mercenary goes back
            // to its axe and saves.
            if (weapon.Owner != null && weapon.Owner != this)
            {
                weapon.Owner.UneqipWeapon();
            }

            if (MainWeapon != null)
            {
                // The replaced main weapon stays in the inventory with no owner.
                MainWeapon.Owner = null;
            }

            MainWeapon = weapon;
            weapon.Owner = this;
            SetActive(weapon);
            SaveWeapons();
        }

        public void UneqipWeapon()
        {
            // With no main weapon there is nothing to release, so nothing is saved and no event
            // fires.
            if (MainWeapon == null)
            {
                return;
            }

            MainWeapon.Owner = null;
            MainWeapon = null;
            SetActive(SecondaryWeapon);
            SaveWeapons();
        }

        /// <summary>
        /// Goes from the axe to the main weapon when there is one, and otherwise to the axe. With
        /// no main weapon it stays on the axe.
        /// </summary>
        public void SwitchWeapon() => SetActive(_activeWeapon == SecondaryWeapon && MainWeapon != null ? MainWeapon : SecondaryWeapon);

        public void SwitchToMainWeapon()
        {
            if (MainWeapon != null)
            {
                SetActive(MainWeapon);
            }
        }

        public void SwitchToSecondaryWeapon() => SetActive(SecondaryWeapon);

        public MercenarySaveData Save() => new MercenarySaveData
        {
            Type = Type,
            Level = Level,
            IsUnlocked = IsUnlocked,
            IsHidden = IsHidden,
            ShowLevelUp = ShowLevelUp,
            MainWeapon = MainWeapon == null ? WeaponType.None : MainWeapon.Type,
            Perks = _perks.ToDictionary(x => x.Key, x => x.Value.Level)
        };

        public void Load(MercenarySaveData data)
        {
            Level = data.Level;
            IsUnlocked = data.IsUnlocked;
            IsHidden = data.IsHidden;
            ShowLevelUp = data.ShowLevelUp;
            // Only perks present in the save are replaced; the others keep the level-0 perks from
            // the constructor.
            foreach (var perk in data.Perks)
            {
                _perks[perk.Key] = new Perk(SingletonSettings<Perks>.Instance[perk.Key], this, perk.Value);
            }

            if (data.MainWeapon != WeaponType.None)
            {
                // The weapon comes from GlobalInventory.AddWeapon for the saved type.
                // _activeWeapon is set directly, so ActiveWeaponChanged is not raised during Load.
                MainWeapon = Singleton<GlobalInventory>.Instance.AddWeapon(data.MainWeapon);
                MainWeapon.Owner = this;
                _activeWeapon = MainWeapon;
                Singleton<GlobalInventory>.Instance.SaveWeapons();
            }
        }

        /// <summary>
        /// Every active-weapon change except Load goes through here, so listeners always hear about
        /// it.
        /// </summary>
        private void SetActive(Weapon weapon)
        {
            _activeWeapon = weapon;
            ActiveWeaponChanged();
        }

        private void SaveWeapons()
        {
            SingletonSettings<Mercenaries>.Instance.Save();
            Singleton<GlobalInventory>.Instance.SaveWeapons();
        }
    }
}
