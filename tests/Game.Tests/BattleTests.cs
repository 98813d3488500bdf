/*
 * Plays whole battle rounds against a generated first raid. StartBattle boots a host, unlocks and
 * selects the mercenary, wraps the raid in a Battle, shows it on BattleViewer and starts it with
 * the listed monsters. Battle events are the tests' view of the fight: OnMonsterAdded fills
 * _monsters by id, and other handlers record attacks, revivals, perks and deaths. Player shots go
 * through ActionOnPanel as a left click on a monster id. Afterwards the tests check health, ammo,
 * toxicity, the screen text read through Line, or the skill cooldown.
 */
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using Xunit;

namespace Game.Tests
{
    /// <summary>The battle's rules, played on the first commit's Battle with a generated raid.</summary>
    public class BattleTests : HostTest
    {
        private RaidData _raid;
        private Battle _battle;
        /// <summary>
        /// An id that is added again replaces its entry, so the revival test can read the entry by
        /// id again to see what the monster has become.
        /// </summary>
        private readonly Dictionary<int, MonsterAvatar> _monsters = new Dictionary<int, MonsterAvatar>();

        /// <summary>
        /// Kept so that tests can read the rendered screen through Line after StartBattle.
        /// </summary>
        private Host.GameHost _host;

        private void StartBattle(MercenaryType merc, params MonsterType[] monsters)
        {
            Host.GameHost host = _host = Boot();
            Mercenaries.Instance.Unlock(merc);
            Mercenaries.Instance.CurrentMercenary = Mercenaries.Instance[merc];
            _raid = RaidData.GenerateFirstRaid();
            _battle = new Battle(_raid);
            // The handler is subscribed before Start, so monsters added during Start are recorded.
            _battle.OnMonsterAdded += (id, avatar) => _monsters[id] = avatar;
            // The viewer gets the battle before Start, and two frames run afterwards so the panels
            // reach the screen.
            ScreenManager.Instance.ActivateScreen<BattleViewer>().Init(_battle);
            _battle.Start(monsters.ToList());
            host.Execute("frames 2");
        }

        private void Equip(WeaponType type)
        {
            // Ammo of the weapon's own type is added before Reload, so the reload has rounds to
            // draw on.
            Weapon weapon = _raid.CurrentMerc.AddAndEquipWeapon(type);
            GlobalInventory.Instance.AddAmmo(weapon.AmmoType, 100);
            weapon.Reload();
        }

        /// <summary>
        /// Targets per weapon: Rifle1 hits 1, Shotgun1 2, Chaingun1 3 and RocketLauncher1 4; four
        /// golems are enough for the largest.
        /// </summary>
        [Theory]
        [InlineData(WeaponType.Rifle1, 1)]
        [InlineData(WeaponType.Shotgun1, 2)]
        [InlineData(WeaponType.Chaingun1, 3)]
        [InlineData(WeaponType.RocketLauncher1, 4)]
        public void CoverDecidesHowManyMonstersAShotHits(WeaponType weapon, int targets)
        {
            StartBattle(MercenaryType.Trooper, MonsterType.Golem, MonsterType.Golem, MonsterType.Golem, MonsterType.Golem);
            Equip(weapon);
            var hit = new HashSet<int>();
            // A HashSet counts each monster once, even if one shot attacks it more than once.
            _battle.OnMonsterAttacked += (id, damage, crit, miss) => hit.Add(id);

            _battle.ActionOnPanel(_monsters.Keys.First(), UnityEngine.EventSystems.PointerEventData.InputButton.Left);

            Assert.Equal(targets, hit.Count);
            // Every hit id must belong to a spawned monster, and only for the rifle must the
            // clicked monster be among them.
            Assert.Subset(_monsters.Keys.ToHashSet(), hit);
            if (weapon == WeaponType.Rifle1)
            {
                Assert.Contains(_monsters.Keys.First(), hit);
            }
        }

        [Fact]
        public void HealthBarsShowTheDamagePreviewAndThePoison()
        {
            StartBattle(MercenaryType.Trooper, MonsterType.SpiderPoisonous);
            Equip(WeaponType.Rifle1);
            MonsterAvatar spider = _monsters.Values.Single();
            // Before any shot the panel line already contains the white preview bar, and PoisonBar
            // has no matching line, so Line returns the empty string.
            Assert.Contains("bar_white", Line(_host, "BattlePanel(Clone)"));
            Assert.Equal("", Line(_host, "PoisonBar"));

            _battle.ActionOnPanel(spider.Id, UnityEngine.EventSystems.PointerEventData.InputButton.Left);
            // After the shot the player is poisoned, and the PoisonBar line shows the poison bar.
            Assert.True(_raid.CurrentAvatar.ToxicLevel > 0);
            Assert.Equal("PoisonBar <bar_poison>", Line(_host, "PoisonBar"));
        }

        [Fact]
        public void JinkingMonsterTakesOnlyTheAxeOnEveryOtherTurn()
        {
            StartBattle(MercenaryType.Trooper, MonsterType.ZombieJinkedDamager);
            Equip(WeaponType.Rifle1);
            MonsterAvatar zombie = _monsters.Values.Single();
            var damage = new List<int>();
            _battle.OnMonsterAttacked += (id, value, crit, miss) => damage.Add(value);

            // The first rifle shot lands on a jinking turn: the event carries 0 and health stays
            // full. The second rifle shot lands on the other turn and deals damage. After
            // switching to the secondary weapon, the third shot deals damage on what is again a
            // jinking turn.
            _battle.ActionOnPanel(zombie.Id, UnityEngine.EventSystems.PointerEventData.InputButton.Left);
            Assert.Equal(zombie.MaxHealth, zombie.CurrentHealth);
            _battle.ActionOnPanel(zombie.Id, UnityEngine.EventSystems.PointerEventData.InputButton.Left);
            _raid.CurrentMerc.SwitchToSecondaryWeapon();
            _battle.ActionOnPanel(zombie.Id, UnityEngine.EventSystems.PointerEventData.InputButton.Left);

            Assert.Equal(0, damage[0]);
            Assert.True(damage[1] > 0 && damage[2] > 0);
            // Health must equal MaxHealth minus the two nonzero hits, which shows the zero event
            // took nothing.
            Assert.Equal(zombie.MaxHealth - damage[1] - damage[2], zombie.CurrentHealth);
        }

        [Fact]
        public void EmptyOrFrozenWeaponAttacksNothingAndSpendsNothing()
        {
            StartBattle(MercenaryType.Trooper, MonsterType.Golem);
            Equip(WeaponType.Rifle1);
            int attacks = 0, empty = 0;
            _battle.OnMonsterAttacked += (id, damage, crit, miss) => attacks++;
            _battle.OnPlayerEmptyAttacked += () => empty++;
            // The weapon is frozen through the raid before the click, which must raise
            // OnPlayerEmptyAttacked once, attack nothing and leave the magazine unchanged.
            _raid.FreezeWeapon();
            int ammo = _raid.CurrentMerc.ActiveWeapon.CurrentAmmo;

            _battle.ActionOnPanel(_monsters.Keys.First(), UnityEngine.EventSystems.PointerEventData.InputButton.Left);

            Assert.Equal((0, 1), (attacks, empty));
            Assert.Equal(ammo, _raid.CurrentMerc.ActiveWeapon.CurrentAmmo);
        }

        [Fact]
        public void RevivalComesBeforeTheSecondShellSoARevivedShellDoesNotMutate()
        {
            // Which outcome happens varies between battles, so up to 40 fresh battles are played
            // until both a revival and a mutation have been seen; the test fails if either never
            // occurs.
            bool revived = false, mutated = false;
            for (int attempt = 0; attempt < 40 && !(revived && mutated); attempt++)
            {
                StartBattle(MercenaryType.Trooper, MonsterType.SpiderDShell, MonsterType.ScorderRessurecter);
                Equip(WeaponType.SniperRifle4);
                int spider = _monsters.First(m => m.Value.MonsterType == MonsterType.SpiderDShell).Key;
                bool wasRevived = false;
                // Set only when the shell itself is revived; the loop below keeps firing until the
                // shell either changes type or is revived.
                _battle.OnMonsterRessurected += id => wasRevived |= id == spider;
                while (_monsters[spider].MonsterType == MonsterType.SpiderDShell && !wasRevived)
                {
                    _battle.ActionOnPanel(spider, UnityEngine.EventSystems.PointerEventData.InputButton.Left);
                }

                MonsterAvatar shell = _monsters[spider];
                // A revived shell keeps its type and has MaxHealth / 2, so the revival came before
                // the second shell; a mutated one is a SpiderPoisonous at full health.
                if (wasRevived)
                {
                    revived = true;
                    Assert.Equal(MonsterType.SpiderDShell, shell.MonsterType);
                    Assert.Equal(shell.MaxHealth / 2, shell.CurrentHealth);
                }
                else
                {
                    mutated = true;
                    Assert.Equal(MonsterType.SpiderPoisonous, shell.MonsterType);
                    Assert.Equal(shell.MaxHealth, shell.CurrentHealth);
                }
            }

            Assert.True(revived && mutated);
        }

        [Fact]
        public void PlayerDiesWhenMonstersTakeTheLastHealth()
        {
            StartBattle(MercenaryType.Trooper, MonsterType.Golem, MonsterType.Golem);
            Equip(WeaponType.Pistol1);
            bool died = false;
            _battle.PlayerDied += () => died = true;
            // Leaves the player at exactly 1 health, so the next monster hit after the shot must
            // kill them and raise PlayerDied.
            _raid.CurrentAvatar.DecreaseHealth(_raid.CurrentAvatar.CurrentHealth - 1);

            _battle.ActionOnPanel(_monsters.Keys.First(), UnityEngine.EventSystems.PointerEventData.InputButton.Left);

            Assert.False(_raid.CurrentAvatar.IsAlive);
            Assert.True(died);
        }

        [Theory]
        [InlineData(MercenaryType.Medic)]
        [InlineData(MercenaryType.Scout)]
        [InlineData(MercenaryType.DeltaScout)]
        [InlineData(MercenaryType.Commandos)]
        [InlineData(MercenaryType.HellStriker)]
        [InlineData(MercenaryType.Deltasquad)]
        [InlineData(MercenaryType.Sniper)]
        [InlineData(MercenaryType.Trooper)]
        public void EachMercenaryTypesPerkDoesItsWork(MercenaryType merc)
        {
            // SkillValue is read before the perk and serves as the expected amount for each case:
            // heal, item cap, abilities removed or hit damage.
            StartBattle(merc, MonsterType.GhoulArmored, MonsterType.Golem, MonsterType.Zombie);
            int value = _raid.CurrentMerc.SkillValue;
            var events = new List<string>();
            _battle.OnItemAdded += (id, type) => events.Add("item");
            _battle.OnAllAbilitiesRemoved += id => events.Add("removed");
            _battle.OnMonsterFreezed += (id, frozen) => events.Add(frozen ? "frozen" : "thawed");
            _battle.OnMonsterAttacked += (id, damage, crit, miss) => events.Add("hit " + damage);
            // Records whether the mutated monster's type name begins with Slime.
            _battle.OnMonsterMutatedToSecondShell += avatar => events.Add("slime " + avatar.MonsterType.ToString().StartsWith("Slime"));
            _battle.OnMonsterTurnToMoney += (id, type) => events.Add("money " + type);
            // The player loses 40 health and gains 10 toxicity, so the Medic's heal and cure can
            // be measured.
            _raid.CurrentAvatar.DecreaseHealth(40);
            _raid.CurrentAvatar.IncreaseToxicLevel(10);
            int health = _raid.CurrentAvatar.CurrentHealth;

            // The Trooper's perk is not usable at the start; killing the golem makes it usable,
            // and the events from that fight are cleared so only the perk's own events remain.
            if (merc == MercenaryType.Trooper)
            {
                Assert.False(_battle.CanUsePerk());
                Equip(WeaponType.SniperRifle4);
                int golem = _monsters.First(m => m.Value.MonsterType == MonsterType.Golem).Key;
                while (_monsters[golem].IsAlive)
                {
                    _battle.ActionOnPanel(golem, UnityEngine.EventSystems.PointerEventData.InputButton.Left);
                }

                events.Clear();
            }

            Assert.True(_battle.CanUsePerk());
            _battle.UsePerk();

            switch (merc)
            {
                case MercenaryType.Medic:
                    // The Medic heals by SkillValue capped at MaxHealth, so health 60, value 30
                    // and max 80 gives 80, and toxicity drops to 0.
                    Assert.Equal(System.Math.Min(health + value, _raid.CurrentAvatar.MaxHealth), _raid.CurrentAvatar.CurrentHealth);
                    Assert.Equal(0, _raid.CurrentAvatar.ToxicLevel);
                    break;
                case MercenaryType.Scout:
                    // The Scout adds between 1 and SkillValue items.
                    Assert.InRange(events.Count(e => e == "item"), 1, value);
                    break;
                case MercenaryType.DeltaScout:
                    // The DeltaScout strips abilities from SkillValue monsters, but from no more
                    // than the three present.
                    Assert.Equal(System.Math.Min(value, 3), events.Count(e => e == "removed"));
                    break;
                case MercenaryType.Commandos:
                    // The Commandos freeze all three monsters.
                    Assert.Equal(3, events.Count(e => e == "frozen"));
                    break;
                case MercenaryType.HellStriker:
                    // The HellStriker hits each of the three monsters for exactly SkillValue.
                    Assert.Equal(Enumerable.Repeat("hit " + value, 3), events.Where(e => e.StartsWith("hit")));
                    break;
                case MercenaryType.Deltasquad:
                    // The Deltasquad's perk produces exactly three events, each one a mutation
                    // into a Slime type.
                    Assert.Equal(Enumerable.Repeat("slime True", 3), events);
                    break;
                case MercenaryType.Sniper:
                    // The Sniper hits a single monster for SkillValue.
                    Assert.Equal(new[] { "hit " + value }, events.Where(e => e.StartsWith("hit")));
                    break;
                case MercenaryType.Trooper:
                    // The Trooper's perk produces only one event, turning a monster into a large
                    // credit pack.
                    Assert.Equal(new[] { "money CreditsLargePack" }, events);
                    break;
            }

            // Using the perk sets the current cooldown to its maximum.
            Assert.Equal(_raid.MaxSkillCooldown, _raid.CurrentSkillCooldown);
        }
    }
}
