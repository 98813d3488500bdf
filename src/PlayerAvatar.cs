/*
 * Represents the player's mercenary in a raid fight. Health comes from the mercenary plus
 * map-event bonuses. The weapon is always read from the raid's current mercenary. The class spends
 * ammo from both the weapon and the global inventory, reloads, and rolls miss and crit chances. It
 * also applies picked-up items to health, toxicity, credits or ammo.
 */
using UnityEngine;

namespace AlvoRo
{
    public sealed class PlayerAvatar : CommonAvatar
    {
        public event System.Action OnAmmoSpend = delegate {};
        public event System.Action OnReloaded = delegate {};
        
        private readonly RaidData _raidData;
        private readonly Mercenary _mercenary;

        public PlayerAvatar(int id, Mercenary mercenary, RaidData data)
        {
            _raidData = data;
            Id = id;
            _mercenary = mercenary;
            // Health is filled before the toxic-gas event adds toxicity equal to half of
            // MaxHealth.
            CurrentHealth = MaxHealth;

            if (data.CurrentMapEvent == MapEvent.ToxicGas)
            {
                IncreaseToxicLevel(MaxHealth / 2);
            }
        }

        /// <summary>
        /// The SuperArmor map event adds a flat 100.
        /// </summary>
        public override int MaxHealth => _mercenary.Health + (_raidData.CurrentMapEvent == MapEvent.SuperArmor ? 100 : 0);
        public override int Damage => _mercenary.GetResultDamage(null);
        /// <summary>
        /// Truncated: Damage 40 with CritModifier 1.5 gives 60.
        /// </summary>
        public int CritDamage => (int)(Damage * CurrentWeapon.CritModifier);
        /// <summary>
        /// Read on each access from the raid's current mercenary, not from the _mercenary field.
        /// </summary>
        public Weapon CurrentWeapon => _raidData.CurrentMerc.ActiveWeapon;
        public bool HasAmmoToAttack
        {
            get
            {
                Weapon weapon = CurrentWeapon;
                return weapon.EndlessAmmo || weapon.TotalAmmo > 0;
            }
        }

        public void SpendAmmo()
        {
            // Endless weapons spend nothing and raise no OnAmmoSpend.
            if (CurrentWeapon.EndlessAmmo)
            {
                return;
            }
            
            CurrentWeapon.SpendAmmo();
            // The spent round is removed from both the weapon and the global inventory of that
            // ammo type.
            Singleton<GlobalInventory>.Instance.DecAmmo(CurrentWeapon.AmmoType, 1);
            OnAmmoSpend();
        }

        public void ReloadCurrentWeapon()
        {
            if (!IsAlive)
            {
                return;
            }
            
            Weapon weapon = _raidData.CurrentMerc.ActiveWeapon;

            if (!weapon.CanBeReloaded())
            {
                SoundManager.Instance.EmptyAttack();
                return;
            }

            _raidData.CurrentMerc.ActiveWeapon.Reload();
            SoundManager.Instance.ReloadWeapon();
            OnReloaded();
        }

        public bool IsMissed(bool isTargetJinking)
        {
            int missChance = CurrentWeapon.MissChance;

            if (isTargetJinking)
            {
                // Jinking triples the chance, so 10 becomes 30. The integer roll runs from 1 to
                // 99, and the shot misses when the roll is at or below the chance.
                missChance *= 3;
            }
            
            return Random.Range(1, 100) <= missChance;
        }

        public bool IsCrit()
        {
            return Random.Range(1, 100) <= CurrentWeapon.CritChance;
        }

        public void TakeItem(IngameItem item)
        {
            if (item.Kind == ItemKind.Medkit)
            {
                // A medkit heals and clears toxicity on the raid's current avatar. Credits count
                // toward the raid's total and the global balance. Ammo goes to the global
                // inventory. Other kinds do nothing.
                _raidData.CurrentAvatar.IncreaseHealth(item.Value);
                _raidData.CurrentAvatar.RestoreToxicLevel();
            }
            else if (item.Kind == ItemKind.Credits)
            {
                int value = item.Value;
                _raidData.IncreaseMoneyGathered(value);
                Singleton<Credits>.Instance.Value += value;
            }
            else if (item.Kind == ItemKind.Ammo)
            {
                Singleton<GlobalInventory>.Instance.AddAmmo(item.GetAmmoType(), item.Value);
            }
        }
    }
}
