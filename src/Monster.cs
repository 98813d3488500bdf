/*
 * Describes one monster kind as read from the JSON settings. Each ability flag is a lookup in the
 * Abilities list, and the resistances are private, reached only through HasResist. GetFamily maps
 * a MonsterType to the first family whose name, without a trailing 's', starts the type's name.
 * When nothing matches it returns the default value, Ghouls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// A monster of the Monsters settings; its flags come from its abilities.
    /// </summary>
    public class Monster
    {
        [JsonProperty] public MonsterType Type { get; private set; }

        [JsonProperty] public int Health { get; private set; }

        [JsonProperty] public int Damage { get; private set; }

        [JsonProperty] public int ItemDropChance { get; private set; }

        [JsonProperty] public int AbilityUseChance { get; private set; }

        [JsonProperty] public int DamageBuff { get; private set; }

        [JsonProperty] public int HealValue { get; private set; }

        /// <summary>
        /// Stays true when the JSON leaves Corpse out.
        /// </summary>
        [JsonProperty] public bool Corpse { get; private set; } = true;

        [JsonProperty] public List<AbilityType> Abilities { get; private set; } = new List<AbilityType>();

        /// <summary>
        /// Ammo that does a third of its damage to this monster.
        /// </summary>
        [JsonProperty] private List<AmmoType> Resists { get; set; } = new List<AmmoType>();

        /// <summary>
        /// Each flag scans Abilities again every time it is read.
        /// </summary>
        public bool HasPoisonousAttacks => Abilities.Contains(AbilityType.Poisonous);
        public bool CanFreezeWeapon => Abilities.Contains(AbilityType.FreezeWeapon);
        public bool CanRessurectAllies => Abilities.Contains(AbilityType.RessurectAllies);
        public bool CanHealAllies => Abilities.Contains(AbilityType.HealAllies);
        public bool CanSpawnMinions => Abilities.Contains(AbilityType.SpawnMinions);
        public bool IsDoubleShell => Abilities.Contains(AbilityType.DoubleShell);
        public bool IsJinking => Abilities.Contains(AbilityType.Jinking);
        public bool IsLifeStealer => Abilities.Contains(AbilityType.HeroLifeStealer);
        public bool IsFirstHitStronger => Abilities.Contains(AbilityType.Ambusher);

        public bool HasCorpse() => Corpse;

        public bool HasResist(AmmoType type) => Resists.Contains(type);

        /// <summary>
        /// The family that the type's name begins with, as Ghost for GhostArmored.
        /// </summary>
        public static MonsterFamily GetFamily(MonsterType type) =>
            Enum.GetValues(typeof(MonsterFamily)).Cast<MonsterFamily>().FirstOrDefault(f => type.ToString().StartsWith(f.ToString().TrimEnd('s')));
    }
}
