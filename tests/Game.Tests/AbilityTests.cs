/*
 * Checks how single monster abilities behave when a MonsterAvatar takes turns or is attacked. Each
 * test spawns its monsters through Spawn, which boots the host and generates the first raid on its
 * first call, so every monster in one test shares the same raid, player avatar and ally list.
 * TurnUntil then drives one monster's turns and watches OnAbilityUsed to learn whether the ability
 * fired. After that the test checks the ability's effect on health, events, abilities or weapon
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using Xunit;

namespace Game.Tests
{
    /// <summary>Monster abilities as MonsterAvatar plays them in battle.</summary>
    public class AbilityTests : HostTest
    {
        /// <summary>
        /// Null until the first Spawn in a test; xUnit builds a new class instance for each test,
        /// so each test gets its own raid.
        /// </summary>
        private RaidData _raid;
        /// <summary>
        /// The same list is passed to every spawned monster's Init and grows as more monsters are
        /// spawned.
        /// </summary>
        private List<MonsterAvatar> _monsters;

        private MonsterAvatar Spawn(MonsterType type)
        {
            // Boot runs before GenerateFirstRaid, so the raid is built only after the host has
            // started and waited.
            if (_raid == null)
            {
                Boot();
                _raid = RaidData.GenerateFirstRaid();
                _monsters = new List<MonsterAvatar>();
            }

            // Ids follow spawn order and come from the list size before the add: the first monster
            // gets 1, the second 2.
            var monster = new MonsterAvatar(_monsters.Count + 1, type, _raid);
            // Init runs before the Add below, so at that moment the list does not yet hold the new
            // monster.
            monster.Init(_raid.CurrentAvatar, _monsters);
            _monsters.Add(monster);
            return monster;
        }

        /// <summary>Turns until the monster uses the ability, a bounded number of times.</summary>
        private static bool TurnUntil(MonsterAvatar monster, AbilityType ability)
        {
            bool used = false;
            // The flag only ORs in true when the wanted type is used, so a later turn with a
            // different ability does not clear it.
            Action<int, AbilityType> onUsed = (id, type) => used |= type == ability;
            monster.OnAbilityUsed += onUsed;
            // At most 200 turns; the loop stops at the first turn that uses the ability, and false
            // means it never fired within that bound.
            for (int i = 0; i < 200 && !used; i++)
            {
                monster.Turn();
            }

            // Unsubscribing stops this handler from reacting to any turns the test makes later.
            monster.OnAbilityUsed -= onUsed;
            return used;
        }

        [Fact]
        public void HealerHealsItsWoundedAllies()
        {
            MonsterAvatar ally = Spawn(MonsterType.Ghoul);
            MonsterAvatar healer = Spawn(MonsterType.ScorderHealer);
            // Wounding the ally first leaves room for the heal, which is expected to be 10 capped
            // at MaxHealth: before 30 and max 35 gives 35.
            ally.DecreaseHealth(20);
            int before = ally.CurrentHealth;

            Assert.True(TurnUntil(healer, AbilityType.HealAllies));
            Assert.Equal(Math.Min(ally.MaxHealth, before + 10), ally.CurrentHealth);
        }

        [Fact]
        public void RessurecterAsksToReviveACorpseAndRevivalGivesHalfHealth()
        {
            MonsterAvatar dead = Spawn(MonsterType.Ghoul);
            MonsterAvatar reviver = Spawn(MonsterType.ScorderRessurecter);
            // Damage equal to MaxHealth kills the ghoul, leaving a corpse for the resurrecter.
            dead.Attacked(dead.MaxHealth);
            int asked = -1;
            // The event only reports the corpse's id; the test performs the revival itself with
            // Ressurect, which must restore MaxHealth / 2 by integer division, so 91 gives 45.
            reviver.OnNeedRessurect += id => asked = id;

            Assert.True(TurnUntil(reviver, AbilityType.RessurectAllies));
            Assert.Equal(dead.Id, asked);
            dead.Ressurect();
            Assert.Equal(dead.MaxHealth / 2, dead.CurrentHealth);
        }

        [Fact]
        public void RessurecterWithAnotherAbilityUsesThatOneWhileThereIsNoCorpse()
        {
            Spawn(MonsterType.Ghoul);
            MonsterAvatar reviver = Spawn(MonsterType.ScorderRessurecter);
            // The ability is added to the shared definition in Monsters.Instance after the reviver
            // already exists, and the reviver's turns are expected to pick it up; with no corpse
            // present, FreezeWeapon must be chosen.
            Monsters.Instance[MonsterType.ScorderRessurecter].Abilities.Add(AbilityType.FreezeWeapon);

            Assert.True(TurnUntil(reviver, AbilityType.FreezeWeapon));
        }

        [Fact]
        public void MinionSpawnerSpawnsItsDoubleShellType()
        {
            MonsterAvatar spawner = Spawn(MonsterType.GhoulMinionSpawner);
            var spawned = new List<MonsterType>();
            // Every spawn request adds its type, and Last is checked because more than one request
            // may arrive before TurnUntil stops.
            spawner.OnNeedSpawnMinion += spawned.Add;

            Assert.True(TurnUntil(spawner, AbilityType.SpawnMinions));
            Assert.Equal(MonsterType.Maggot, spawned.Last());
        }

        [Fact]
        public void LifeStealerHealsByTheDamageItDeals()
        {
            MonsterAvatar stealer = Spawn(MonsterType.GhoulLifeStealer);
            // Wounding the stealer first makes the heal visible; its health must rise by the
            // player's health loss, capped at MaxHealth.
            stealer.DecreaseHealth(20);
            int monsterBefore = stealer.CurrentHealth;
            int playerBefore = _raid.CurrentAvatar.CurrentHealth;

            Assert.True(TurnUntil(stealer, AbilityType.HeroLifeStealer));
            int dealt = playerBefore - _raid.CurrentAvatar.CurrentHealth;
            Assert.True(dealt > 0);
            Assert.Equal(Math.Min(stealer.MaxHealth, monsterBefore + dealt), stealer.CurrentHealth);
        }

        [Fact]
        public void FreezerFreezesTheWeaponUntilItDies()
        {
            MonsterAvatar freezer = Spawn(MonsterType.GhoulFrozen);
            Assert.True(TurnUntil(freezer, AbilityType.FreezeWeapon));
            // The freeze lands on the current mercenary's active weapon, and killing the freezer
            // must lift it.
            Assert.True(_raid.CurrentMerc.ActiveWeapon.IsFreezed);

            freezer.Attacked(freezer.MaxHealth);
            Assert.False(_raid.CurrentMerc.ActiveWeapon.IsFreezed);
        }

        [Fact]
        public void DoubleShellAsksToMutateOnDeathUnlessItsPerksAreRemoved()
        {
            MonsterAvatar shell = Spawn(MonsterType.SpiderDShell);
            MonsterAvatar bare = Spawn(MonsterType.SpiderDShell);
            var mutating = new List<int>();
            shell.MutationRequested += mutating.Add;
            bare.MutationRequested += mutating.Add;
            // Only bare loses its abilities, so only shell's death should raise MutationRequested.
            bare.RemoveAllAbilities();

            shell.Attacked(shell.MaxHealth);
            bare.Attacked(bare.MaxHealth);
            // An exact one-element sequence: shell's death raises the event once, and bare's death
            // raises nothing.
            Assert.Equal(new[] { shell.Id }, mutating);
            Assert.All(bare.Abilities, a => Assert.Equal(AbilityState.Disabled, a.State));
            Assert.Equal(MonsterType.SpiderPoisonous, Monsters.Instance.GetDoubleShell(MonsterType.SpiderDShell));
        }

        [Fact]
        public void ArmourBlocksTheFirstPlainHitButNotAPreviewOrACrit()
        {
            MonsterAvatar armored = Spawn(MonsterType.GhoulArmored);
            PlayerAvatar player = _raid.CurrentAvatar;

            // The order matters: the preview and the crit come before the first plain hit, and
            // that plain hit still returns 0, so neither the preview nor the crit uses up the
            // armour.
            Assert.Equal(0, armored.GetWhiteBarDamage(10, AmmoType.Melee));
            Assert.Equal(player.CritDamage, armored.GetActualDamage(player, true, false).Value);
            Assert.Equal(0, armored.GetActualDamage(player, false, false).Value);
            // After absorbing one plain hit the Armored ability becomes Inactive, so the next
            // plain hit deals the player's full Damage.
            Assert.Equal(AbilityState.Inactive, armored.Abilities.Single(a => a.Type == AbilityType.Armored).State);
            Assert.Equal(player.Damage, armored.GetActualDamage(player, false, false).Value);
        }

        [Fact]
        public void PoisonRaisesToxicityInsteadOfLoweringHealth()
        {
            MonsterAvatar spider = Spawn(MonsterType.SpiderPoisonous);
            int health = _raid.CurrentAvatar.CurrentHealth;
            // One turn is enough: health stays the same while ToxicLevel rises above 0.
            spider.Turn();
            Assert.Equal(health, _raid.CurrentAvatar.CurrentHealth);
            Assert.True(_raid.CurrentAvatar.ToxicLevel > 0);
        }
    }
}
