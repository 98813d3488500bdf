/*
 * Checks the saved progress systems without driving any menu. Each test calls Boot, changes
 * singletons such as Mercenaries, Credits, GlobalInventory, Quests, Spaceship and HeartController
 * directly, and asserts on their values. Calling Boot a second time within a test checks
 * persistence, because the singletons are then read back through Instance after the reload.
 * RunningQuest is shared by the quest tests: it claims other quests until one of a wanted type is
 * current.
 */
using System.Linq;
using AlvoRo;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests : HostTest
    {
        /// <summary>
        /// Problems collects what Boot reports, and none may appear. The world map needs two
        /// locations per section, so a LastSectionIndex of 4 would require 10. Trooper must be the
        /// current mercenary on a fresh boot.
        /// </summary>
        [Fact]
        public void LoaderLoadsEverySettingsClassAndSingletonWithoutError()
        {
            Assert.Empty(Problems(() => Boot()));
            Assert.NotNull(WorldMapSettings.Instance);
            Assert.Equal((WorldMapSettings.LastSectionIndex + 1) * 2, WorldMapManager.Instance.Locations.Count);
            Assert.NotNull(Spaceship.Instance);
            Assert.Equal(Mercenaries.Instance[MercenaryType.Trooper], Mercenaries.Instance.CurrentMercenary);
        }

        /// <summary>
        /// Scout starts locked; after Unlock and one LevelUpMerc it must read back at level 2. The
        /// Health perk upgrade costs 100 of the 1000 credits, leaving 900, and health is expected
        /// as 105 + 10 with the perk at level 1. Scout's Shotgun1 main weapon, a single shotgun and
        /// 24 shotgun ammo must also read back after the reload.
        /// </summary>
        [Fact]
        public void MercenaryUnlockedLevelledAndUpgradedIsReadBackAfterReload()
        {
            Boot();
            Mercenaries mercs = Mercenaries.Instance;
            Assert.True(mercs[MercenaryType.Trooper].IsUnlocked);
            Assert.True(mercs.IsMercenarieLocked(MercenaryType.Scout));

            mercs.Unlock(MercenaryType.Scout);
            mercs.LevelUpMerc(MercenaryType.Scout);
            Credits.Instance.Value = 1000;
            mercs[MercenaryType.Scout].GetPerk(PerkType.Health).Upgrade();

            Boot();
            Mercenary scout = Mercenaries.Instance[MercenaryType.Scout];
            Assert.True(scout.IsUnlocked);
            Assert.Equal(2, scout.Level);
            Assert.Equal(1, scout.GetPerk(PerkType.Health).Level);
            Assert.Equal(105 + 10, scout.Health);
            Assert.Equal(900, Credits.Instance.Value);
            Assert.Equal(WeaponType.Shotgun1, scout.MainWeapon.Type);
            Assert.Equal(24, GlobalInventory.Instance.GetAmmo(AmmoType.Shotgun));
            Assert.Single(GlobalInventory.Instance.GetWeapons(WeaponGroup.Shotgun));
        }

        /// <summary>
        /// 199 credits is one short of the first level's 200, so Upgrade must do nothing. With 5000
        /// credits, five calls run but only three take effect because the perk stops at level 3.
        /// The costs double, 200 + 400 + 800 = 1400, leaving 3600, and level 3 must give a 0.3
        /// repeat chance compared to three decimals.
        /// </summary>
        [Fact]
        public void PerkStopsAtItsMaximumAndNeedsTheCredits()
        {
            Boot();
            Perk perk = Mercenaries.Instance[MercenaryType.Trooper].GetPerk(PerkType.SkillCooldown);
            Credits.Instance.Value = 199;
            Assert.False(perk.IsAvailableForSale);
            perk.Upgrade();
            Assert.Equal(0, perk.Level);

            Credits.Instance.Value = 5000;
            for (int i = 0; i < 5; i++)
            {
                perk.Upgrade();
            }

            Assert.True(perk.IsMaxLevel);
            Assert.Equal(3, perk.Level);
            Assert.Equal(5000 - 200 - 400 - 800, Credits.Instance.Value);
            Assert.Equal(0.3f, Mercenaries.Instance[MercenaryType.Trooper].SkillRepeatChance, 3);
        }

        /// <summary>
        /// Selling Rifle2 starting from 0 credits must pay 120. After the reload, no unowned rifle
        /// may remain, Pistol3 must be the only pistol, and the 10 pistol ammo and 3 boxes must
        /// stay. ClearPlayerData followed by Boot must reset all three to empty.
        /// </summary>
        [Fact]
        public void AmmoWeaponsAndGoldBoxesLastAcrossReloadUntilProgressIsCleared()
        {
            Boot();
            GlobalInventory.Instance.AddAmmo(AmmoType.Pistol, 10);
            Weapon rifle = GlobalInventory.Instance.AddWeapon(WeaponType.Rifle2);
            GlobalInventory.Instance.AddWeapon(WeaponType.Pistol3);
            GlobalInventory.Instance.GoldBoxes = 3;
            Credits.Instance.Value = 0;
            GlobalInventory.Instance.SellWeapon(rifle);
            Assert.Equal(120, Credits.Instance.Value);

            Boot();
            Assert.Equal(10, GlobalInventory.Instance.GetAmmo(AmmoType.Pistol));
            Assert.Equal(3, GlobalInventory.Instance.GoldBoxes);
            Assert.DoesNotContain(GlobalInventory.Instance.GetWeapons(WeaponGroup.Rifle), w => w.OwnerType == MercenaryType.None);
            Assert.Equal(WeaponType.Pistol3, GlobalInventory.Instance.GetWeapons(WeaponGroup.Pistol).Single().Type);

            SaveManager.Instance.ClearPlayerData();
            Boot();
            Assert.Equal(0, GlobalInventory.Instance.GoldBoxes);
            Assert.Equal(0, GlobalInventory.Instance.GetAmmo(AmmoType.Pistol));
            Assert.Empty(GlobalInventory.Instance.GetWeapons(WeaponGroup.Pistol));
        }

        /// <summary>
        /// Claiming an unfinished quest must leave it in place. The two events together go past
        /// MaxProgress, yet completion fires once and progress stops at the maximum: with a
        /// MaxProgress of 10, 9 then 5 gives 10, not 14. A Reward of -1 means a gold box instead of
        /// credits. The remaining quests are kept as (Type, CurrentProgress) pairs and compared in
        /// order after the reload.
        /// </summary>
        [Fact]
        public void QuestCompletedByItsEventsGivesItsRewardAndMakesWayForANewOne()
        {
            Boot();
            Quests quests = Quests.Instance;
            Quest quest = quests.ActualQuests.First(q => q.TargetType == -1);
            Quest completed = null;
            quests.OnQuestCompleted += q => completed = q;
            quests.GainRewardForQuest(quest);
            Assert.Contains(quest, quests.ActualQuests);

            quests.RegisterEvent(quest.Type, quest.MaxProgress - 1);
            Assert.Null(completed);
            quests.RegisterEvent(quest.Type, 5);
            Assert.Same(quest, completed);
            Assert.Equal(quest.MaxProgress, quest.CurrentProgress);

            int credits = Credits.Instance.Value;
            int boxes = GlobalInventory.Instance.GoldBoxes;
            quests.GainRewardForQuest(quest);
            Assert.Equal(quest.Reward == -1 ? boxes + 1 : boxes, GlobalInventory.Instance.GoldBoxes);
            Assert.Equal(credits + (quest.Reward == -1 ? 0 : quest.Reward), Credits.Instance.Value);
            Assert.DoesNotContain(quest, quests.ActualQuests);
            Assert.Equal(1, StatManager.Instance.TotalQuests);

            var kept = quests.ActualQuests.Select(q => (q.Type, q.CurrentProgress)).ToList();
            Boot();
            Assert.Equal(kept, Quests.Instance.ActualQuests.Select(q => (q.Type, q.CurrentProgress)).ToList());
        }

        /// <summary>Claims running quests until one of the type runs.</summary>
        private static Quest RunningQuest(QuestType type)
        {
            Quest quest;
            // Claims the first quest each round so that a new quest can take its place. The loop
            // ends only when a quest of the type appears, and it returns that quest object so
            // later events can be checked on it.
            while ((quest = Quests.Instance.ActualQuests.FirstOrDefault(q => q.Type == type)) == null)
            {
                Quest done = Quests.Instance.ActualQuests.First();
                done.CurrentProgress = done.MaxProgress;
                Quests.Instance.GainRewardForQuest(done);
            }

            return quest;
        }

        /// <summary>
        /// Adding one credit must advance the GatherCredits quest by exactly one, not twice.
        /// </summary>
        [Fact]
        public void GatheredCreditsCountOnceTowardsTheirQuest()
        {
            Boot();
            Quest gather = RunningQuest(QuestType.GatherCredits);
            int progress = gather.CurrentProgress;
            Credits.Instance.Value += 1;
            Assert.Equal(progress + 1, gather.CurrentProgress);
        }

        /// <summary>
        /// other is the next monster type, wrapping at None: with None at 10, a target of 9 gives
        /// 0. A kill of other must not count, while a kill of the target adds one.
        /// </summary>
        [Fact]
        public void KillQuestCountsOnlyItsMonster()
        {
            Boot();
            Quest kill = RunningQuest(QuestType.KillMonster);

            var other = (MonsterType)((kill.TargetType + 1) % (int)MonsterType.None);
            Quests.Instance.RegisterMonsterKill(other);
            Assert.Equal(0, kill.CurrentProgress);
            Quests.Instance.RegisterMonsterKill((MonsterType)kill.TargetType);
            Assert.Equal(1, kill.CurrentProgress);
        }

        /// <summary>
        /// 600 of the 700 credits pay for level 1 and leave 100 toward the 1000 needed for the next
        /// level. The second call asks for 500, but only the 100 credits left are paid, giving 200.
        /// After the reload, 100000 credits buy the remaining levels up to 5; the 700 already paid
        /// comes off the 15500 total, so 100000 - 14800 = 85200 credits remain.
        /// </summary>
        [Fact]
        public void SpaceshipUpgradeIsPaidFromCreditsKeptAndEndsAtTheLastLevel()
        {
            Boot();
            int levels = 0;
            Spaceship.Instance.OnNextLevelGained += () => levels++;
            Credits.Instance.Value = 700;

            Spaceship.Instance.AddCredits(600);
            Assert.Equal(1, Spaceship.Instance.CurrentLevel);
            Assert.Equal(100, Spaceship.Instance.CurrentCredits);
            Assert.Equal(1000, Spaceship.Instance.NextLevelCredits);
            Assert.Equal(100, Credits.Instance.Value);
            Assert.Equal(1, levels);

            Spaceship.Instance.AddCredits(500);
            Assert.Equal(200, Spaceship.Instance.CurrentCredits);
            Assert.Equal(0, Credits.Instance.Value);

            Boot();
            Assert.Equal(1, Spaceship.Instance.CurrentLevel);
            Assert.Equal(200, Spaceship.Instance.CurrentCredits);

            Credits.Instance.Value = 100000;
            Spaceship.Instance.AddCredits(100000);
            Assert.True(Spaceship.Instance.IsLastLevelReached);
            Assert.Equal(5, Spaceship.Instance.CurrentLevel);
            Assert.Equal(100000 - (15500 - 700), Credits.Instance.Value);
        }

        /// <summary>
        /// The rows sit in pairs on each side of each stage boundary: 113 is still stage 1 and 112
        /// is already stage 2, 75 and 74 split stages 2 and 3, and 38 and 37 split stages 3 and 4.
        /// </summary>
        [Theory]
        [InlineData(113, 1)]
        [InlineData(112, 2)]
        [InlineData(75, 2)]
        [InlineData(74, 3)]
        [InlineData(38, 3)]
        [InlineData(37, 4)]
        public void HeartControllerStageFollowsTheHeartPercent(int heart, int stage)
        {
            Boot();
            HeartController.Instance.Heart = heart;
            Assert.Equal(stage, HeartController.Instance.InfectionStage);
        }

        /// <summary>
        /// With a base of 100, the results read as percentages. Levels 10 and 11 fall in different
        /// brackets, so health jumps from 120 to 150 and damage from 115 to 130, and level 5000
        /// checks a far level.
        /// </summary>
        [Theory]
        [InlineData(1, 100, 100)]
        [InlineData(10, 120, 115)]
        [InlineData(11, 150, 130)]
        [InlineData(5000, 450, 320)]
        public void DifficultyScalesByTheLevelsBracket(int level, int health, int damage)
        {
            Boot();
            Assert.Equal(health, DifficultyManager.Instance.ModifiedHealth(100, level));
            Assert.Equal(damage, DifficultyManager.Instance.ModifiedDamage(100, level));
        }
    }
}
