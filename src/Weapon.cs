/*
 * Defines weapon kinds tagged with a category, and the Weapon class that wraps WeaponSettings for
 * one owned weapon. Most Weapon properties forward straight to Settings; only Owner, IsFreezed and
 * CurrentAmmo hold per-instance state. CurrentAmmo counts the rounds in the magazine. The reserve
 * comes from the GlobalInventory singleton, looked up by AmmoType, so CanBeReloaded and Reload
 * depend on that shared stock. Endless-ammo weapons never read the stock.
 */
using System;

namespace AlvoRo
{
    [Flags]
    public enum WeaponGroup
    {
        None = 0,
        Axe = 1,
        Pistol = 2,
        Shotgun = 3,
        Rifle = 4,
        Plasmagun = 5,
        Chainsaw = 6,
        Chaingun = 7,
        RocketLauncher = 8,
        SniperRifle = 9,
        Bfg = 10
    }

    public enum WeaponType
    {
        [Category(WeaponGroup.None)] None,

        [Category(WeaponGroup.Axe)] ScoutAxe,
        [Category(WeaponGroup.Axe)] DeltaScoutAxe,
        [Category(WeaponGroup.Axe)] TrooperAxe,
        [Category(WeaponGroup.Axe)] CommandosAxe,
        [Category(WeaponGroup.Axe)] HellStrikerAxe,
        [Category(WeaponGroup.Axe)] MedicAxe,
        [Category(WeaponGroup.Axe)] SniperAxe,
        [Category(WeaponGroup.Axe)] DeltasquadAxe,

        [Category(WeaponGroup.Chainsaw)] Chainsaw1,
        [Category(WeaponGroup.Chainsaw)] Chainsaw2,
        [Category(WeaponGroup.Chainsaw)] Chainsaw3,
        [Category(WeaponGroup.Chainsaw)] Chainsaw4,

        [Category(WeaponGroup.Pistol)] Pistol1,
        [Category(WeaponGroup.Pistol)] Pistol2,
        [Category(WeaponGroup.Pistol)] Pistol3,
        [Category(WeaponGroup.Pistol)] Pistol4,

        [Category(WeaponGroup.Shotgun)] Shotgun1,
        [Category(WeaponGroup.Shotgun)] Shotgun2,
        [Category(WeaponGroup.Shotgun)] Shotgun3,
        [Category(WeaponGroup.Shotgun)] Shotgun4,

        [Category(WeaponGroup.Rifle)] Rifle1,
        [Category(WeaponGroup.Rifle)] Rifle2,
        [Category(WeaponGroup.Rifle)] Rifle3,
        [Category(WeaponGroup.Rifle)] Rifle4,

        [Category(WeaponGroup.Plasmagun)] Plasmagun1,
        [Category(WeaponGroup.Plasmagun)] Plasmagun2,
        [Category(WeaponGroup.Plasmagun)] Plasmagun3,
        [Category(WeaponGroup.Plasmagun)] Plasmagun4,

        [Category(WeaponGroup.Chaingun)] Chaingun1,
        [Category(WeaponGroup.Chaingun)] Chaingun2,
        [Category(WeaponGroup.Chaingun)] Chaingun3,
        [Category(WeaponGroup.Chaingun)] Chaingun4,

        [Category(WeaponGroup.RocketLauncher)]
        RocketLauncher1,

        [Category(WeaponGroup.RocketLauncher)]
        RocketLauncher2,

        [Category(WeaponGroup.RocketLauncher)]
        RocketLauncher3,

        [Category(WeaponGroup.RocketLauncher)]
        RocketLauncher4,

        [Category(WeaponGroup.Bfg)] Bfg1,

        [Category(WeaponGroup.Bfg)] Bfg2,

        [Category(WeaponGroup.Bfg)] Bfg3,

        [Category(WeaponGroup.Bfg)] Bfg4,

        [Category(WeaponGroup.SniperRifle)]
        SniperRifle1,

        [Category(WeaponGroup.SniperRifle)]
        SniperRifle2,

        [Category(WeaponGroup.SniperRifle)]
        SniperRifle3,

        [Category(WeaponGroup.SniperRifle)]
        SniperRifle4,

        /// <summary>
        /// CyborgChaingun sits after the sniper rifles but is tagged Chaingun, so the enum order
        /// does not follow the grouping.
        /// </summary>
        [Category(WeaponGroup.Chaingun)]
        CyborgChaingun
    }

    /// <summary>
    /// An owned weapon. Its rounds come from the global ammo stock: the magazine holds CurrentAmmo
    /// of them, and a reload fills it from the stock.
    /// </summary>
    public class Weapon
    {
        public Weapon(WeaponSettings settings)
        {
            Settings = settings;
        }

        public WeaponSettings Settings { get; }

        public WeaponType Type => Settings.Type;

        public WeaponGroup Group => Type.GetGroup();

        public string Id => Settings.Id;

        public string AmmoId => Settings.AmmoId;

        public int Damage => Settings.Damage;

        public AmmoType AmmoType => Settings.AmmoType;

        public bool EndlessAmmo => Settings.EndlessAmmo;

        public int AmmoCapacity => Settings.AmmoCapacity;

        public float CritModifier => Settings.CritModifier;

        public int CritChance => Settings.CritChance;

        public int MissChance => Settings.MissChance;

        public CoverType Cover => Settings.Cover;

        public Mercenary Owner { get; set; }

        /// <summary>
        /// Falls back to MercenaryType.None while the weapon has no owner, so callers need no null
        /// check.
        /// </summary>
        public MercenaryType OwnerType => Owner == null ? MercenaryType.None : Owner.Type;

        public bool IsFreezed { get; set; }

        /// <summary>
        /// Starts at zero for a new weapon, so HasAmmo is false until Reload runs, unless the
        /// weapon has endless ammo.
        /// </summary>
        public int CurrentAmmo { get; private set; }

        /// <summary>
        /// With endless ammo this reports AmmoCapacity instead of querying the shared stock, so the
        /// reserve always looks full.
        /// </summary>
        public int TotalAmmo => EndlessAmmo ? AmmoCapacity : Singleton<GlobalInventory>.Instance.GetAmmo(AmmoType);

        public bool HasAmmo => EndlessAmmo || CurrentAmmo > 0;

        /// <summary>
        /// Removes one round but never goes below zero. Endless-ammo weapons are not exempt from
        /// the decrement, but HasAmmo stays true for them regardless.
        /// </summary>
        public void SpendAmmo()
        {
            if (CurrentAmmo > 0)
            {
                CurrentAmmo--;
            }
        }

        /// <summary>
        /// Requires room in the magazine and a stock larger than the current load, because Reload
        /// would otherwise gain nothing. For example, capacity 10, current 5 and stock 5 gives
        /// false.
        /// </summary>
        public bool CanBeReloaded() => !EndlessAmmo && CurrentAmmo < AmmoCapacity && TotalAmmo > CurrentAmmo;

        /// <summary>
        /// Sets the magazine to the smaller of capacity and stock: with capacity 10, a stock of 7
        /// loads 7 and a stock of 30 loads 10.
        /// </summary>
        public void Reload() => CurrentAmmo = Math.Min(AmmoCapacity, TotalAmmo);
    }
}
