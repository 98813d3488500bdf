/*
 * Runs one monster in a raid fight. It loads stats from the Monsters settings and scales damage,
 * health and healing by the raid level through DifficultyManager. Init must hand over the player
 * and the shared monster list before Turn or any damage read, because melee, buffs, healing and
 * resurrection read them. Each Turn either spends a frozen turn or picks a special attack or a
 * melee hit. Effects on other objects, such as resurrecting, spawning a minion or mutating, are
 * raised as events for listeners. The _removedPerks flag turns off resists, ability hooks, life
 * steal, poison, jinking, damage buffs and special attacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public class MonsterAvatar : CommonAvatar
    {
        /// <summary>
        /// Every event starts with an empty delegate, so raising it never needs a null check.
        /// </summary>
        public event System.Action<int,int> OnLifeStolen = delegate {};
        public event System.Action<int> OnNeedRessurect = delegate {};
        public event System.Action<int, AbilityType> OnAbilityUsed = delegate {};
        public event System.Action<int> MutationRequested = delegate {};
        public event System.Action<MonsterType> OnNeedSpawnMinion = delegate {};
        public event System.Action<int> OnAllAbilitiesRemoved = delegate {};
        public event System.Action OnFreezePlayerWeapon = delegate{};
        public event System.Action<int, bool> OnFreezed = delegate {};
        public event System.Action OnTurn = delegate {};
        
        private readonly RaidData _raidData;
        private Monster _data;
        private CommonAvatar _player;
        /// <summary>
        /// Remaining turns this monster is frozen; zero means it acts normally.
        /// </summary>
        private int _freezedTurns;
        /// <summary>
        /// Set when this monster froze the player's weapon. It blocks another freeze through
        /// CanFreezeWeapon and lets Attacked unfreeze the weapon when this monster dies.
        /// </summary>
        private bool _freezedPlayerWeapon;
        /// <summary>
        /// Becomes true after the first melee hit, which ends the first-hit triple damage.
        /// </summary>
        private bool _wasFirstAttack;
        private bool _removedPerks;
        /// <summary>
        /// Shared list of all monsters in the fight, this one included. Helpers that need only the
        /// others exclude it by reference.
        /// </summary>
        private List<MonsterAvatar> _allies;

        public MonsterAvatar(int id, MonsterType type, RaidData raid)
        {
            Id = id;
            _raidData = raid;
            // Health starts full at construction, but Init is still needed before the monster can
            // act.
            InitMonster(type);
        }
        
        public MonsterType MonsterType => _data.Type;
        public bool HasCorpse => _data.HasCorpse();
        public bool HasPoisonousAttacks => _data.HasPoisonousAttacks;
        /// <summary>
        /// Recomputed on every read from the base health and the raid's current level.
        /// </summary>
        public override int MaxHealth => SingletonSettings<DifficultyManager>.Instance.ModifiedHealth(_data.Health, _raidData.LevelNumber);
        public override int Damage => GetActualDamage();
        public int ItemDropChance => _data.ItemDropChance;
        public List<AbstractAbility> Abilities { get; private set; }

        /// <summary>
        /// Replaces the stat data, resets health to the new full MaxHealth and rebuilds Abilities,
        /// discarding the old instances. _data must be set first because MaxHealth reads it.
        /// </summary>
        public void InitMonster(MonsterType type)
        {
            _data = SingletonSettings<Monsters>.Instance[type];
            CurrentHealth = MaxHealth;
            Abilities = _data.Abilities.Select(AbilityFactory.Create).ToList();
        }

        public void RemoveAllAbilities()
        {
            _removedPerks = true;
            // Listeners are notified before the abilities are disabled.
            OnAllAbilitiesRemoved(Id);
            
            foreach (AbstractAbility a in Abilities)
            {
                a.Disable();
            }
        }

        public void Freeze(int turnCount)
        {
            // Overwrites any remaining frozen turns rather than adding to them.
            _freezedTurns = turnCount;
            OnFreezed(Id, true);
        }

        public void Init(CommonAvatar player, List<MonsterAvatar> monsters)
        {
            _player = player;
            _allies = monsters;
        }

        /// <summary>
        /// Starts from a base of 1, which a resist divides by 3 and a miss by 2 before the
        /// attacker's damage is multiplied in: a resisted hit does a third of the damage, a miss
        /// half. Disabling perks also skips the resist.
        /// </summary>
        public IncomingDamage GetActualDamage(PlayerAvatar attacker, bool isCritAttack, bool isMissAttack)
        {
            // The damage type is the ammo type of the attacker's active weapon.
            IncomingDamage damage = new IncomingDamage {Value = 1, IsMiss = isMissAttack, IsCrit = isCritAttack, Type = attacker.CurrentWeapon.AmmoType};
            
            if (!_removedPerks)
            {
                if (_data.HasResist(damage.Type))
                {
                    damage.Value /= 3;
                }
                
                foreach (AbstractAbility a in Abilities)
                {
                    if (a is IOnDamageAbility ability)
                    {
                        // The false flag separates a real hit from the preview in
                        // GetWhiteBarDamage, which passes true.
                        ability.ProcessDamage(ref damage, false);
                    }
                }
            }
            
            if (damage.IsMiss)
            {
                damage.Value /= 2;
            }
            
            // A crit uses the attacker's CritDamage instead of Damage, not on top of it. With
            // Damage 30, a resisted non-miss hit yields 1 / 3 * 30 = 10.
            damage.Value *= damage.IsCrit ? attacker.CritDamage : attacker.Damage;

            return damage;
        }

        /// <summary>
        /// Applies a hit. On death it clears the frozen display, releases the player's weapon if
        /// this monster froze it, and asks for a mutation for double-shell monsters unless perks
        /// were removed.
        /// </summary>
        public void Attacked(int damage)
        {
            DecreaseHealth(damage);
            
            if (!IsAlive)
            {
                OnFreezed(Id, false);
            }

            if (!IsAlive && _data.CanFreezeWeapon && _freezedPlayerWeapon)
            {
                _raidData.UnfreezeWeapon();
                OnFreezePlayerWeapon();
            }

            if (!_removedPerks && !IsAlive && _data.IsDoubleShell)
            {
                MutationRequested(Id);
            }
        }

        public void Ressurect()
        {
            // Half health, rounded down by integer division: MaxHealth 75 gives 37. Any freeze is
            // cleared.
            CurrentHealth = MaxHealth / 2;
            _freezedTurns = 0;
            OnFreezed(Id, false);
        }

        /// <summary>
        /// Runs one monster turn. A frozen monster loses the whole turn, including the one that
        /// brings the count to 0; it acts again on the next turn. OnTurn fires on every call, even
        /// when the monster is dead.
        /// </summary>
        public void Turn()
        {
            if (IsAlive)
            {
                if (_freezedTurns > 0 )
                {
                    _freezedTurns--;

                    if (_freezedTurns == 0)
                    {
                        OnFreezed(Id, false);
                    }
                }
                else
                {
                    // D100 is rolled only when a special attack is possible. An AbilityUseChance
                    // of 100 always passes the roll and 0 never does.
                    if (!_removedPerks && CanSpecialAttack() && D100() <= _data.AbilityUseChance)
                    {
                        SpecialAttack();
                    }
                    else
                    {
                        MeleeAttack();
                    }

                    // Turn abilities run after the attack. They receive the perks-removed flag
                    // instead of being skipped.
                    foreach (AbstractAbility a in Abilities)
                    {
                        if (a is AbstractTurnAbility ability)
                        {
                            ability.Turn(_removedPerks);
                        }
                    }
                }
            }

            OnTurn();
        }

        /// <summary>
        /// Previews how much of the health bar a raw damage value would remove, with no miss or
        /// crit. A resist gives a third: 90 becomes 30, and with 20 health left the result is
        /// capped at 20.
        /// </summary>
        public override int GetWhiteBarDamage(int damage, AmmoType ammoType)
        {
            IncomingDamage dmg = new IncomingDamage
            {
                Value = damage, 
                IsMiss = false, 
                IsCrit = false, 
                Type = ammoType
            };
            
            if (!_removedPerks)
            {
                if (_data.HasResist(ammoType))
                {
                    dmg.Value /= 3;
                }
                
                foreach (AbstractAbility a in Abilities)
                {
                    if (a is IOnDamageAbility ability)
                    {
                        ability.ProcessDamage(ref dmg, true);
                    }
                }
            }
            
            return Mathf.Min((int) dmg.Value, CurrentHealth);
        }
        
        public bool IsJinking() => !_removedPerks && _data.IsJinking;

        private int GetActualDamageBuff()
        {
            // Checks the configured ability types in _data, not the state of the Abilities
            // instances.
            if (!_removedPerks && _data.Abilities.Contains(AbilityType.AllyDamageBuffer))
            {
                return _data.DamageBuff;
            }
            
            return 0;
        }

        private bool CanSpecialAttack()
        {
            // The checks follow a different order from SpecialAttack. This only decides whether a
            // special attack happens; SpecialAttack then chooses which one.
            if (_data.CanRessurectAllies && GetCorpses().Count > 0)
            {
                return true;
            }

            if (_data.CanHealAllies && GetAliveAllies().Count > 0)
            {
                return true;
            }

            if (CanFreezeWeapon())
            {
                return true;
            }
            
            if (_data.CanSpawnMinions)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Unity's integer Random.Range excludes the upper bound, so this returns 1 to 100.
        /// </summary>
        private int D100() => Random.Range(1, 101);

        private void MeleeAttack()
        {
            int value = Damage;

            // Poisonous hits raise the player's toxic level instead of lowering health.
            if (!_removedPerks && _data.HasPoisonousAttacks)
            {
                _player.IncreaseToxicLevel(value);
            }
            else
            {
                _player.DecreaseHealth(value);
            }
            
            // Only melee hits end the first-hit bonus; special attacks leave it in place.
            _wasFirstAttack = true;

            if (!_removedPerks && _data.IsLifeStealer)
            {
                // Life steal heals by the full hit value, even when the hit was poison.
                IncreaseHealth(value);
                OnLifeStolen(Id, value);

                OnAbilityUsed(Id, AbilityType.HeroLifeStealer);
            }
        }

        private void SpecialAttack()
        {
            // Priority order: resurrect a corpse, heal the living, spawn a minion, freeze the
            // weapon. The first option available wins.
            if (_data.CanRessurectAllies && GetCorpses().Count > 0)
            {
                RessurectAllies();
                return;
            }
            
            if (_data.CanHealAllies && GetAliveAllies().Count > 0)
            {
                HealAllies();
                return;
            }
            
            if (_data.CanSpawnMinions)
            {
                SpawnMinion();
                return;
            }
            
            if (_data.CanFreezeWeapon)
            {
                FreezeWeapon();
                return;
            }
        }

        private void RessurectAllies()
        {
            List<MonsterAvatar> corpses = GetCorpses();

            // SpecialAttack comes here only when there is at least one corpse.
            MonsterAvatar corpse = corpses.GetRandomElement();
            
            OnNeedRessurect(corpse.Id);

            OnAbilityUsed(Id, AbilityType.RessurectAllies);
        }

        private void HealAllies()
        {
            // The heal is scaled by the health modifier for the raid level, like MaxHealth.
            int val = SingletonSettings<DifficultyManager>.Instance.ModifiedHealth(_data.HealValue, _raidData.LevelNumber);

            foreach (MonsterAvatar m in GetAliveAllies())
            {
                m.IncreaseHealth(val);
            }
            
            OnAbilityUsed(Id, AbilityType.HealAllies);
        }

        private void SpawnMinion()
        {
            // The minion type is the double-shell form that the Monsters settings map this
            // monster's type to.
            OnNeedSpawnMinion(SingletonSettings<Monsters>.Instance.GetDoubleShell(_data.Type));
            
            OnAbilityUsed(Id, AbilityType.SpawnMinions);
        }

        private void FreezeWeapon()
        {
            _freezedPlayerWeapon = true;
            _raidData.FreezeWeapon();
            OnFreezePlayerWeapon();
            
            OnAbilityUsed(Id, AbilityType.FreezeWeapon);
        }
        
        /// <summary>
        /// Base damage, tripled for a first-hit-stronger monster before its first melee, plus other
        /// monsters' buffs, then scaled by level. Base 10 tripled is 30; a buff of 5 makes 35; a
        /// 150% tier gives 52.
        /// </summary>
        private int GetActualDamage()
        {
            int value = _data.Damage;
            
            if (!_removedPerks && _data.IsFirstHitStronger && !_wasFirstAttack)
            {
                value *= 3;
            }

            value += GetAlliesDamageBuff();

            value = SingletonSettings<DifficultyManager>.Instance.ModifiedDamage(value, _raidData.LevelNumber);

            return value;
        }

        private int GetAlliesDamageBuff()
        {
            int value = 0;
            
            // Sums the buffs of every other monster in the shared list.
            foreach (MonsterAvatar m in _allies)
            {
                if (m != this)
                {
                    value += m.GetActualDamageBuff();
                }
            }

            return value;
        }

        /// <summary>
        /// All three conditions must hold: the player's active weapon is not already frozen, this
        /// type can freeze weapons, and this monster has not frozen one.
        /// </summary>
        private bool CanFreezeWeapon() => !_raidData.CurrentMerc.ActiveWeapon.IsFreezed && _data.CanFreezeWeapon && !_freezedPlayerWeapon;

        private List<MonsterAvatar> GetCorpses()
        {
            List<MonsterAvatar> corpses = new List<MonsterAvatar>();
            
            foreach (MonsterAvatar m in _allies)
            {
                // Called only while this monster is alive, so it never counts itself.
                if (!m.IsAlive)
                {
                    corpses.Add(m);
                }
            }

            return corpses;
        }

        private List<MonsterAvatar> GetAliveAllies()
        {
            List<MonsterAvatar> allies = new List<MonsterAvatar>();
            
            foreach (MonsterAvatar m in _allies)
            {
                if (m.IsAlive && m != this)
                {
                    allies.Add(m);
                }
            }

            return allies;
        }

        /// <summary>
        /// True when any ability of a ranged-block type is still active.
        /// </summary>
        public bool OnlyAxe() => Abilities.Any(x => x.Type.IsRangedBlock() && x.State == AbilityState.Active);
    }
}
