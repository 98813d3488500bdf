/*
 * Drives the main menu's progress screens through a GameHost that LaunchTwice starts. The tests
 * mix host scripts passed to Run, one command per line (clicks, keys, drags, holds and waits),
 * with direct changes to singletons such as Credits, GlobalInventory, Quests and Spaceship. Each
 * test but the last first calls MainMenu, which stores the host in _host, then sets the state it
 * needs, drives the menu, and checks both the singletons and the text that Line and Screen return.
 * The card tests call Card and Cards directly instead of going through a menu, and the last test
 * uses Boot and skipButton instead of MainMenu.
 */
using System.Linq;
using AlvoRo;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The menus of the player's progress: inventory, gold boxes, quests and the spaceship.</summary>
    public class ProgressMenuTests : HostTest
    {
        /// <summary>
        /// Set by MainMenu or Boot at the start of each test; xUnit builds a fresh instance for
        /// every test, so the host is never shared between tests.
        /// </summary>
        private GameHost _host;

        /// <summary>
        /// Precondition for the menu tests: the main menu must be open before any script runs,
        /// because the clicks and keys that follow are aimed at it.
        /// </summary>
        private void MainMenu()
        {
            _host = LaunchTwice();
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<MainMenu>());
        }

        /// <summary>
        /// The inventory must show two cards: the current mercenary's equipped weapon and the
        /// unowned Rifle2. Equipping the spare swaps ownership, so the same Owner == null query
        /// then finds the weapon that was equipped before, and that is the one sold. The sale must
        /// add exactly 60 to the 1000 credits set here and leave one card.
        /// </summary>
        [Fact]
        public void InventoryEquipsSellsAndUpgradesWeaponsAndPerks()
        {
            MainMenu();
            GlobalInventory.Instance.AddWeapon(WeaponType.Rifle2);
            Credits.Instance.Value = 1000;
            Run(_host, "key B\nwait 1");
            Assert.Equal("Name: \"Trooper\"", Line(_host, "Name"));
            Assert.Equal(2, Object.FindObjectsOfType<WeaponCard>().Length);

            WeaponCard spare = Object.FindObjectsOfType<WeaponCard>().Single(c => c.Weapon.Owner == null);
            _host.Click(spare.gameObject);
            Run(_host, "click Equip");
            Assert.Same(spare.Weapon, Mercenaries.Instance.CurrentMercenary.MainWeapon);

            WeaponCard old = Object.FindObjectsOfType<WeaponCard>().Single(c => c.Weapon.Owner == null);
            _host.Click(old.gameObject);
            Run(_host, "click Sell\nclick ConfirmSell\nwait 1");
            Assert.Equal(1000 + 60, Credits.Instance.Value);
            Assert.Single(Object.FindObjectsOfType<WeaponCard>());

            // Upgrading Perk1 must raise the Health perk to level 1 and the displayed health to
            // 110.
            Run(_host, "click Perk1/Upgrade\nwait 1");
            Assert.Equal(1, Mercenaries.Instance.CurrentMercenary.GetPerk(PerkType.Health).Level);
            Assert.Equal("Health: \"110\"", Line(_host, "Health"));
        }

        /// <summary>
        /// RightArrow and LeftArrow step only through unlocked mercenaries. Clicking Merc3 must
        /// leave Trooper selected because that mercenary is expected to be locked, while clicking
        /// Merc2 selects the just unlocked Scout.
        /// </summary>
        [Fact]
        public void InventoryStepsThroughTheUnlockedMercenariesAndRefusesALockedOne()
        {
            MainMenu();
            Mercenaries.Instance.Unlock(MercenaryType.Scout);
            Run(_host, "key I\nwait 1\nkey RightArrow\nwait 0.5");
            Assert.Equal(MercenaryType.Scout, Mercenaries.Instance.CurrentMercenary.Type);
            Assert.Equal("Name: \"Scout\"", Line(_host, "Name"));
            Run(_host, "key LeftArrow\nwait 0.5");
            Assert.Equal(MercenaryType.Trooper, Mercenaries.Instance.CurrentMercenary.Type);

            Run(_host, "click Merc3\nwait 0.5");
            Assert.Equal(MercenaryType.Trooper, Mercenaries.Instance.CurrentMercenary.Type);
            Run(_host, "click Merc2\nwait 0.5");
            Assert.Equal(MercenaryType.Scout, Mercenaries.Instance.CurrentMercenary.Type);
        }

        /// <summary>
        /// The drag command on Goldbox opens one of the two boxes: it must take one box and count
        /// one opened case. Close must not close the menu while the box's cards are still pending.
        /// </summary>
        [Fact]
        public void GoldBoxIsDraggedOpenItsCardsAreFlippedAndApplied()
        {
            MainMenu();
            GlobalInventory.Instance.GoldBoxes = 2;
            Run(_host, "click Shop\nwait 1");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<OpenGoldboxMenu>());
            Assert.Equal("Amount: \"2\"", Line(_host, "Amount"));

            Run(_host, "drag Goldbox 0 120\nwait 2");
            Assert.Equal(1, GlobalInventory.Instance.GoldBoxes);
            Assert.Equal(1, StatManager.Instance.TotalCasesOpened);
            Run(_host, "click Close\nwait 0.5");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<OpenGoldboxMenu>());

            Assert.Equal(3, Object.FindObjectsOfType<ReversedCard>().Length);
            // Presses Enter until no Card or ReversedCard is left. The loop is capped at 20 rounds
            // so that a stuck flip ends it instead of hanging; three face-down cards need far
            // fewer rounds.
            for (int i = 0; i < 20 && Object.FindObjectsOfType<Card>().Length + Object.FindObjectsOfType<ReversedCard>().Length > 0; i++)
            {
                Run(_host, "key Enter\nwait 1.5");
            }

            Assert.Empty(Object.FindObjectsOfType<Card>());
            // With the cards gone, one more Enter must use the remaining box, taking the count
            // from 1 to 0, and the Amount label must show the same.
            Run(_host, "wait 2\nkey Enter\nwait 2");
            Assert.Equal(0, GlobalInventory.Instance.GoldBoxes);
            Assert.Equal("Amount: \"0\"", Line(_host, "Amount"));
        }

        /// <summary>
        /// Filling the first quest to MaxProgress completes it before the menu opens. The reward is
        /// either credits or a gold box, so the check accepts a rise in either. The claimed quest
        /// must also leave ActualQuests, and a second Enter must close the menu.
        /// </summary>
        [Fact]
        public void CompletedQuestIsClaimedAndReplaced()
        {
            MainMenu();
            Quest quest = Quests.Instance.ActualQuests.First();
            quest.CurrentProgress = quest.MaxProgress;
            int credits = Credits.Instance.Value, boxes = GlobalInventory.Instance.GoldBoxes;
            Run(_host, "click Window/Quests\nwait 1");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<QuestMenu>());
            Run(_host, "wait 2\nclick Popup\nwait 1");
            Assert.Contains("Completed!", _host.Screen());

            Run(_host, "key Enter\nwait 3");
            Assert.True(Credits.Instance.Value > credits || GlobalInventory.Instance.GoldBoxes > boxes);
            Assert.DoesNotContain(quest, Quests.Instance.ActualQuests);
            Run(_host, "key Enter\nwait 1");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<QuestMenu>());
        }

        /// <summary>
        /// Holding Upgrade pays credits in over time: 0.55 seconds must spend between 200 and 350
        /// of the 2000. Holding it with LeftShift for only 0.25 seconds must then spend exactly
        /// 1500 more (three steps of 500) and reach level 2. Explore must need three exploration
        /// ends, each produced here by starting and winning a session. After that the reward is
        /// ready, and opening the window must already add 5 to the heart value before Take clears
        /// the reward.
        /// </summary>
        [Fact]
        public void SpaceshipIsPaidInWhileHeldFasterWithShiftThenExploresAndBringsItsReward()
        {
            MainMenu();
            Credits.Instance.Value = 2000;
            Run(_host, "click Window/Spaceship\nwait 1\nclick Popup\nwait 1");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<SpaceshipMenu>());
            Run(_host, "hold Upgrade 0.55");
            int slow = 2000 - Credits.Instance.Value;
            Assert.InRange(slow, 200, 350);
            Run(_host, "hold LeftShift Upgrade 0.25");
            Assert.Equal(2, Spaceship.Instance.CurrentLevel);
            Assert.Equal(slow + 3 * 500, 2000 - Credits.Instance.Value);

            Run(_host, "click Explore\nwait 1");
            Assert.Equal(3, Spaceship.Instance.OnExplorationEndCounts);
            for (int i = 0; i < 3; i++)
            {
                GameManager.Instance.InitSession(RaidData.Generate(false));
                GameManager.Instance.StartSession();
                Run(_host, "wait 1");
                GameManager.Instance.EndSession(true);
                Run(_host, "wait 1");
            }

            Assert.True(Spaceship.Instance.IsRewardReady);
            int heart = HeartController.Instance.Heart;
            Run(_host, "click Window/Spaceship\nwait 1");
            Assert.Contains("Take the reward", _host.Screen());
            Assert.Equal(heart + 5, HeartController.Instance.Heart);
            Run(_host, "click Take\nwait 3");
            Assert.False(Spaceship.Instance.IsRewardReady);
        }
    

        /// <summary>
        /// The credits bar shows its animated value only after the wait, and the Time line stays
        /// empty while speedrun is off. After SpeedrunEnabled is set, the main menu is closed and
        /// reopened before the Time line is checked for its monospaced digits. Assert.Equal with
        /// precision 1 compares the timer values rounded to one decimal place.
        /// </summary>
        [Fact]
        public void BarsAndTheSpeedrunTimerFollowTheirValues()
        {
            MainMenu();
            Credits.Instance.Value = 345;
            GlobalInventory.Instance.GoldBoxes = 4;
            Run(_host, "wait 2");
            Assert.Equal("Animated: \"345\"", Line(_host, "Animated"));
            Assert.Equal("Amount: \"4\"", Line(_host, "Amount"));
            Assert.Equal("", Line(_host, "Time"));

            SettingsManager.SpeedrunEnabled = true;
            Run(_host, "click Window/Settings\nwait 0.5\nkey Esc\nwait 0.5");
            MenuManager.Instance.CloseMenu<MainMenu>();
            MenuManager.Instance.OpenMenu<MainMenu>();
            Run(_host, "wait 2");
            float time = GameTimer.Instance.CurrentTime;
            Assert.Contains("<mspace=6>00", Line(_host, "Time"));
            Run(_host, "wait 2");
            Assert.Equal(time + 2, GameTimer.Instance.CurrentTime, 1);
        }

        /// <summary>
        /// Each row opens one card of a type and id directly, without a gold box; the card is
        /// instantiated under the canvas and given two frames before the baselines are read. The
        /// guarded Trooper case must stay above the plain Mercenary case because switch cases are
        /// tried in order: the Trooper card, already unlocked, must raise its level, while the
        /// Scout card unlocks Scout. The Item and Weapon rows check the whole shotgun ammo total
        /// and the rifle list, not a difference.
        /// </summary>
        [Theory]
        [InlineData(CardType.Mercenary, "Scout")]
        [InlineData(CardType.Mercenary, "Trooper")]
        [InlineData(CardType.RandomMercenary, "Random")]
        [InlineData(CardType.Location, "3")]
        [InlineData(CardType.Monster, "GhoulArmored")]
        [InlineData(CardType.Item, "ShotgunAmmo")]
        [InlineData(CardType.Weapon, "Rifle3")]
        [InlineData(CardType.Credits, "3000")]
        public void EachCardTypeGivesItsReward(CardType type, string id)
        {
            MainMenu();
            var card = Object.Instantiate(Resources.Load<Card>("Prefabs/Card"), ScreenManager.CanvasTransform, false);
            Run(_host, "frames 2");
            int credits = Credits.Instance.Value;
            int level = Mercenaries.Instance[MercenaryType.Trooper].Level;
            int unlocked = Mercenaries.Instance.GetAll().Count(m => m.IsUnlocked);
            card.SetModel(Cards.Instance.GetCardInfo(id, type), true);
            card.Open(false);

            switch (type)
            {
                case CardType.Mercenary when id == "Trooper":
                    Assert.Equal(level + 1, Mercenaries.Instance[MercenaryType.Trooper].Level);
                    break;
                case CardType.Mercenary:
                    Assert.True(Mercenaries.Instance[MercenaryType.Scout].IsUnlocked);
                    break;
                case CardType.RandomMercenary:
                    Assert.True(Mercenaries.Instance.GetAll().Count(m => m.IsUnlocked) > unlocked || Mercenaries.Instance[MercenaryType.Trooper].Level > level);
                    break;
                case CardType.Location:
                    Assert.Contains(Locations.Instance.GetUnlocked(), l => l.Id == 3);
                    break;
                case CardType.Monster:
                    Assert.False(Monsters.Instance.IsMonsterLocked(MonsterType.GhoulArmored));
                    break;
                case CardType.Item:
                    Assert.Equal(6, GlobalInventory.Instance.GetAmmo(AmmoType.Shotgun));
                    break;
                case CardType.Weapon:
                    Assert.Contains(GlobalInventory.Instance.GetWeapons(WeaponGroup.Rifle), w => w.Type == WeaponType.Rifle3);
                    break;
                case CardType.Credits:
                    Assert.Equal(credits + 3000, Credits.Instance.Value);
                    break;
            }
        }

        /// <summary>
        /// Draws 200 random cards, 100 Rare (even i) and 100 Common (odd i). No card may be a
        /// hidden mercenary, and every Item card must be ammo. The card id is passed as the failure
        /// message, so a failure names the offending card.
        /// </summary>
        [Fact]
        public void GoldBoxesDealNoHiddenMercenaryAndOnlyItemsThatTheCardGives()
        {
            MainMenu();
            for (int i = 0; i < 200; i++)
            {
                CardInfo card = Cards.Instance.GetRandomCard(i % 2 == 0 ? CardRarity.Rare : CardRarity.Common);
                Assert.False(card.Type == CardType.Mercenary && Mercenaries.Instance[card.Id].IsHidden, card.Id);
                Assert.False(card.Type == CardType.Item && Items.Instance[card.Id].Kind != ItemKind.Ammo, card.Id);
            }
        }

        /// <summary>
        /// Boots instead of launching and presses skipButton, then completes a quest whose
        /// TargetType is -1 with a single event. The Description line must match QuestPanel's text
        /// for that quest, and the screen must show the completion notice.
        /// </summary>
        [Fact]
        public void QuestCompletedInARaidShowsItsNotification()
        {
            _host = Boot();
            Run(_host, "click skipButton\nwait 3");
            Quest quest = Quests.Instance.ActualQuests.First(q => q.TargetType == -1);
            Quests.Instance.RegisterEvent(quest.Type, quest.MaxProgress);
            Run(_host, "wait 1");
            Assert.Equal("Description: \"" + QuestPanel.GetQuestDescription(quest) + "\"", Line(_host, "Description"));
            Assert.Contains("Quest complete!", _host.Screen());
        }
    }
}
