/*
 * Plays the first raid through a GameHost. StartFirstRaid boots with a seed and skips to the map,
 * ExploreTo clicks through rooms until one with the wanted content is visible, and Fight clicks
 * battle panels until the battle screen is gone. Click wraps every room and panel click with a
 * wait and clears a tutorial popup if one appears, so the helpers can be chained without stopping.
 * Tests choose seeds under which their target room is reached, then check content changes,
 * rewards, terminals, escapes into game over, farm levels, the tutorial and the cursor. _host and
 * Explored hold each test's state.
 */
using System;
using System.Linq;
using AlvoRo;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first raid, played through the host.</summary>
    public class RaidTests : HostTest
    {
        /// <summary>
        /// Set by StartFirstRaid; each test gets its own instance, so neither this field nor
        /// Explored carries over between tests.
        /// </summary>
        private GameHost _host;

        /// <summary>
        /// Read anew on each use, so it follows the current session's data, including after a test
        /// starts a new session.
        /// </summary>
        private RaidData Raid => GameManager.Instance.GetRaidData();

        /// <summary>The first raid, its map drawn from the seed.</summary>
        private void StartFirstRaid(int seed = 0)
        {
            _host = Boot();
            // The seed command comes before skipButton so the map generated for the raid depends
            // on it.
            Run(_host, $"seed {seed}\nclick skipButton\nwait 2");
            Assert.NotNull(ScreenManager.Instance.GetScreen<MapViewer>());
        }

        /// <summary>
        /// Only rooms with IsVisible count, so a fresh map yields just the start room, and more
        /// rooms appear as the map is explored.
        /// </summary>
        private Room[] VisibleRooms() => UnityEngine.Object.FindObjectsOfType<Room>().Where(r => r.IsVisible).ToArray();

        /// <summary>
        /// Waits for the given time after the click. If the click brought up a tutorial, the popup
        /// is clicked away so it does not block the next click.
        /// </summary>
        private void Click(Component target, float wait = 1)
        {
            _host.Click(target.gameObject);
            _host.Execute("wait " + wait);
            if (TutorialManager.Instance.InTutorial)
            {
                Run(_host, "wait 1\nclick Popup\nwait 1");
            }
        }

        /// <summary>Explores the map, fighting through ambushes only where nothing else is left, until a visible room has that content.</summary>
        private Room ExploreTo(ContentType type, params ContentType[] keep)
        {
            // Capped at 60 steps; null is returned when the cap is hit or when no room and no
            // ambush is left to click.
            for (int i = 0; i < 60; i++)
            {
                // A junction that holds the content does not count as found.
                Room found = VisibleRooms().FirstOrDefault(r => r.Content.Type == type && !r.Type.IsJunction());
                if (found != null)
                {
                    return found;
                }

                // Picks the next room to click. It may be any room whose content is not in keep
                // and is Start, Item, Corpse or Box; these can be clicked again because their
                // content changes. It may also be an empty non-junction room not clicked before.
                // keep lets a test leave rooms, such as a box, untouched for later.
                Room next = VisibleRooms().FirstOrDefault(r => !keep.Contains(r.Content.Type) &&
                    (r.Content.Type.EqualsAnyOf(ContentType.Start, ContentType.Item, ContentType.Corpse, ContentType.Box)
                     || r.Content.Type == ContentType.Empty && !Explored.Contains(r.RoomId) && !r.Type.IsJunction()));
                // Ambushes are entered only when nothing else can be clicked; after the fight the
                // loop looks again.
                if (next == null)
                {
                    Room ambush = VisibleRooms().FirstOrDefault(r => r.Content.Type == ContentType.Ambush);
                    if (ambush == null)
                    {
                        break;
                    }

                    Click(ambush, 2);
                    Fight();
                    continue;
                }

                // Recorded before the click so an empty room is not clicked twice.
                Explored.Add(next.RoomId);
                Click(next);
            }

            return null;
        }

        /// <summary>
        /// Room ids already clicked by ExploreTo; the set persists across ExploreTo calls within
        /// one test.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<int> Explored = new System.Collections.Generic.HashSet<int>();

        /// <summary>
        /// The start room is the only visible room. Clicking it must reveal its neighbours, count
        /// as one explored room and turn the start Empty.
        /// </summary>
        [Fact]
        public void ClickingTheStartOpensTheRoomsNearby()
        {
            StartFirstRaid();
            Room start = VisibleRooms().Single();
            Assert.Equal(ContentType.Start, start.Content.Type);
            Click(start);
            Assert.True(VisibleRooms().Length > 1);
            Assert.Equal(1, Raid.RoomsExplored);
            Assert.Equal(ContentType.Empty, start.Content.Type);
        }

        /// <summary>
        /// Exploring to the corpse keeps boxes unclicked so the box steps can be checked
        /// afterwards. A corpse becomes Item on its first click and adds one search. A box stays
        /// Box after two clicks and turns Item on the third. Health is lowered by 10 first, so the
        /// item can be measured whether it gives credits, ammo or health. Taking it empties the
        /// room and counts one more explored room.
        /// </summary>
        [Fact]
        public void CorpsesAreSearchedBoxesBreakOnTheThirdHitAndItemsAreTaken()
        {
            StartFirstRaid(3);
            Room corpse = ExploreTo(ContentType.Corpse, ContentType.Box);
            Assert.NotNull(corpse);
            int searched = StatSearches();
            Click(corpse);
            Assert.Equal(ContentType.Item, corpse.Content.Type);
            Assert.Equal(searched + 1, StatSearches());

            Room box = ExploreTo(ContentType.Box);
            Assert.NotNull(box);
            Click(box);
            Click(box);
            Assert.Equal(ContentType.Box, box.Content.Type);
            Click(box);
            Assert.Equal(ContentType.Item, box.Content.Type);

            int explored = Raid.RoomsExplored;
            int credits = Credits.Instance.Value;
            int ammo = GlobalInventory.Instance.GetAmmo(AmmoType.Rifle) + GlobalInventory.Instance.GetAmmo(AmmoType.Shotgun) + GlobalInventory.Instance.GetAmmo(AmmoType.Pistol);
            Raid.CurrentAvatar.DecreaseHealth(10);
            int health = Raid.CurrentAvatar.CurrentHealth;
            Click(box);
            Assert.Equal(ContentType.Empty, box.Content.Type);
            Assert.Equal(explored + 1, Raid.RoomsExplored);
            Assert.True(Credits.Instance.Value > credits
                        || GlobalInventory.Instance.GetAmmo(AmmoType.Rifle) + GlobalInventory.Instance.GetAmmo(AmmoType.Shotgun) + GlobalInventory.Instance.GetAmmo(AmmoType.Pistol) > ammo
                        || Raid.CurrentAvatar.CurrentHealth > health);
        }

        /// <summary>
        /// Reads the searched-corpses stat from SteamAchievements; a corpse search must raise this
        /// count.
        /// </summary>
        private static int StatSearches() => SteamAchievements.Instance.SteamStats[SteamStat.SearchedCorpses];

        /// <summary>Clicks the first monster panel, or any panel, until the battle screen has gone.</summary>
        private void Fight()
        {
            // Makes at most 200 clicks while the battle screen is up, preferring a panel that
            // holds a monster.
            for (int i = 0; i < 200 && ScreenManager.Instance.GetScreen<BattleViewer>() != null; i++)
            {
                BattlePanel[] panels = UnityEngine.Object.FindObjectsOfType<BattlePanel>();
                BattlePanel target = panels.FirstOrDefault(p => p.MonsterType != MonsterType.None) ?? panels.FirstOrDefault();
                // Returns as soon as the avatar is dead, leaving the battle screen up.
                if (!Raid.CurrentAvatar.IsAlive)
                {
                    return;
                }

                // No panel yet: waits a second and looks again.
                if (target == null)
                {
                    _host.Execute("wait 1");
                    continue;
                }

                Click(target, 1.5f);
            }
        }

        /// <summary>
        /// One shot at the first panel must use ammo and leave the attack cursor. After Fight, the
        /// battle screen must be gone, the avatar alive, at least one monster killed and the ambush
        /// room Empty.
        /// </summary>
        [Fact]
        public void AmbushOpensABattleThatEndsWhenTheRoomIsClear()
        {
            StartFirstRaid();
            Room ambush = ExploreTo(ContentType.Ambush);
            Assert.NotNull(ambush);
            int monsters = Raid.MonstersCount;
            Click(ambush, 2);
            BattleViewer viewer = ScreenManager.Instance.GetScreen<BattleViewer>();
            Assert.NotNull(viewer);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<BattlePanel>());
            int ammo = Raid.CurrentMerc.ActiveWeapon.CurrentAmmo;

            Click(UnityEngine.Object.FindObjectsOfType<BattlePanel>().First(), 1.5f);
            Assert.True(Raid.CurrentMerc.ActiveWeapon.CurrentAmmo < ammo);
            Assert.Equal("attackCursor", Cursor.Current.name);
            Fight();

            Assert.Null(ScreenManager.Instance.GetScreen<BattleViewer>());
            Assert.True(Raid.CurrentAvatar.IsAlive);
            Assert.True(Raid.MonstersKilled > 0);
            Assert.Equal(ContentType.Empty, ambush.Content.Type);
        }
    

        /// <summary>
        /// Seed 16 leads to a finish room. Continue moves on to a reward pick, and Slot2 must raise
        /// credits, boxes, or rifle plus shotgun ammo above 60. Continuing again closes the menu
        /// and returns to the world map, where CurrentRaidId must have moved from 1 to 2 after the
        /// wait.
        /// </summary>
        [Fact]
        public void FinishOpensLevelCompleteWhoseRewardAndContinueReturnToTheWorldMapWithTheRaidPassed()
        {
            StartFirstRaid(16);
            Room finish = ExploreTo(ContentType.Finish);
            Assert.NotNull(finish);
            int credits = Credits.Instance.Value;
            int boxes = GlobalInventory.Instance.GoldBoxes;
            Click(finish, 4);
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<LevelCompleteMenu>());
            Assert.Contains("Sector cleared", _host.Screen());

            Run(_host, "wait 3\nclick Continue\nwait 6");
            Assert.Contains("Pick a reward", _host.Screen());
            Run(_host, "click Slot2\nwait 4");
            Assert.True(Credits.Instance.Value > credits || GlobalInventory.Instance.GoldBoxes > boxes
                        || GlobalInventory.Instance.GetAmmo(AmmoType.Rifle) + GlobalInventory.Instance.GetAmmo(AmmoType.Shotgun) > 60);
            Run(_host, "click Continue\nwait 3");

            Assert.Null(MenuManager.Instance.GetOpenedMenu<LevelCompleteMenu>());
            Assert.NotNull(ScreenManager.Instance.GetScreen<WorldMapScreen>());
            Run(_host, "wait 4");
            Assert.Equal(2, PlayerProgressManager.Instance.CurrentRaidId);
        }

        /// <summary>
        /// Holding L for 3.2 seconds escapes the raid. Game Over must open and, after Continue,
        /// return to the world map with the raid id still 1 and the heart value at 149.
        /// </summary>
        [Fact]
        public void HoldingLEscapesIntoGameOverWhoseCloseReturnsToTheWorldMap()
        {
            StartFirstRaid();
            Click(VisibleRooms().Single());
            Run(_host, "hold L 3.2\nwait 3");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<GameOverMenu>());
            Assert.Contains("You are dead", _host.Screen());
            Run(_host, "wait 4\nclick Continue\nwait 1");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<GameOverMenu>());
            Assert.NotNull(ScreenManager.Instance.GetScreen<WorldMapScreen>());
            Assert.Equal(1, PlayerProgressManager.Instance.CurrentRaidId);
            Assert.Equal(149, HeartController.Instance.Heart);
        }
    

        /// <summary>
        /// The key hints must read L for escaping and W / A / S / D for moving, and EscapeButton
        /// must reach Game Over just as holding L does.
        /// </summary>
        [Fact]
        public void EscapeButtonBesideItsKeyHintEscapesIntoGameOver()
        {
            StartFirstRaid();
            Assert.Equal("EscapeKeys: \"L\"", Line(_host, "EscapeKeys"));
            Assert.Equal("MoveKeys: \"W / A / S / D\"", Line(_host, "MoveKeys"));
            Run(_host, "click EscapeButton\nwait 3");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<GameOverMenu>());
        }

        /// <summary>
        /// With 0 credits the Buy button is disabled, and Back must close the menu while leaving
        /// the terminal in place. With 1000 credits and 30 health lost, Enter buys: the menu
        /// closes, the room empties, credits drop and health is back to MaxHealth.
        /// </summary>
        [Fact]
        public void TerminalSellsForCreditsOrClosesUnused()
        {
            StartFirstRaid(5);
            Room terminal = ExploreTo(ContentType.HealTerminal);
            Assert.NotNull(terminal);
            Credits.Instance.Value = 0;
            Click(terminal);
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<TerminalMenu>());
            Assert.EndsWith("[click, disabled]", Line(_host, "Buy"));
            Run(_host, "click Window/Back\nwait 1");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<TerminalMenu>());
            Assert.NotEqual(ContentType.Empty, terminal.Content.Type);

            Credits.Instance.Value = 1000;
            Raid.CurrentAvatar.DecreaseHealth(30);
            Click(terminal);
            Run(_host, "key Enter\nwait 2");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<TerminalMenu>());
            Assert.Equal(ContentType.Empty, terminal.Content.Type);
            Assert.True(Credits.Instance.Value < 1000);
            Assert.Equal(Raid.CurrentAvatar.MaxHealth, Raid.CurrentAvatar.CurrentHealth);
        }

        [Fact]
        public void AmmoTerminalGivesTheAmmoItShows()
        {
            StartFirstRaid(1);
            Room terminal = ExploreTo(ContentType.AmmoTerminal);
            Assert.NotNull(terminal);
            Credits.Instance.Value = 1000;
            Click(terminal);
            // The Count line has the form Count: "12", so splitting on the quote mark puts 12 at
            // index 1.
            int shown = int.Parse(Line(_host, "Count").Split('"')[1]);
            int ammo = AllAmmo();
            Run(_host, "click Window/Buy\nwait 2");
            // Buying must add exactly the shown count to the total over all ammo types.
            Assert.Equal(ammo + shown, AllAmmo());
        }

        /// <summary>
        /// Sums every AmmoType declared after Melee, so a type declared before Melee would be left
        /// out.
        /// </summary>
        private static int AllAmmo() => Enum.GetValues(typeof(AmmoType)).Cast<AmmoType>().Where(t => t > AmmoType.Melee).Sum(GlobalInventory.Instance.GetAmmo);

        /// <summary>
        /// The first raid is escaped first so that a new session can start at raid id 40. Generate
        /// is called until it yields a Carnage map event, since each call draws anew. The session
        /// then starts behind the loading screen, and the event popup must show and close on OK.
        /// </summary>
        [Fact]
        public void RaidWithAMapEventOpensItsPopupWhichOkCloses()
        {
            StartFirstRaid();
            Run(_host, "hold L 3.2\nwait 6");
            PlayerProgressManager.Instance.CurrentRaidId = 40;
            RaidData raid;
            do
            {
                raid = RaidData.Generate(false);
            }
            while (raid.CurrentMapEvent != MapEvent.Carnage);

            GameManager.Instance.InitSession(raid);
            LoadingScreen.Instance.Play();
            GameManager.Instance.StartSession();
            Run(_host, "wait 3");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<MapEventMenu>());
            Assert.Contains("Carnage: monsters in every room", _host.Screen());
            Run(_host, "click Window/OK\nwait 1");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<MapEventMenu>());
        }
    

        /// <summary>
        /// E and 2 switch to the secondary weapon; 1 and normalStateButton switch back to the main
        /// one. Space must use main weapon ammo, and Tab must refill it to AmmoCapacity. Info#1
        /// opens the monster info, whose Name line must match the localized key monster. followed
        /// by the lowercase type name. A perk must be usable after the fight.
        /// </summary>
        [Fact]
        public void WeaponKeysPerkAndMonsterInfoWorkInBattle()
        {
            StartFirstRaid(0);
            Room ambush = ExploreTo(ContentType.Ambush);
            Click(ambush, 2);
            Mercenary merc = Raid.CurrentMerc;
            Assert.Same(merc.MainWeapon, merc.ActiveWeapon);

            Run(_host, "key E");
            Assert.Same(merc.SecondaryWeapon, merc.ActiveWeapon);
            Run(_host, "key 1");
            Assert.Same(merc.MainWeapon, merc.ActiveWeapon);
            Run(_host, "key 2");
            Assert.Same(merc.SecondaryWeapon, merc.ActiveWeapon);
            Run(_host, "click normalStateButton");
            Assert.Same(merc.MainWeapon, merc.ActiveWeapon);

            Run(_host, "key Space\nwait 1.5");
            int loaded = merc.MainWeapon.CurrentAmmo;
            Assert.True(loaded < merc.MainWeapon.AmmoCapacity);
            Run(_host, "key Tab\nwait 1.5");
            Assert.Equal(merc.MainWeapon.AmmoCapacity, merc.MainWeapon.CurrentAmmo);

            Run(_host, "click Info#1\nwait 0.5");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<MonsterInfoMenu>());
            MonsterInfoMenu info = MenuManager.Instance.GetOpenedMenu<MonsterInfoMenu>();
            Assert.Equal($"Name: \"{LocalizationManager.Instance.Get("monster." + info.Monster.Type.ToString().ToLower())}\"", Line(_host, "Name"));
            Run(_host, "key Esc\nwait 0.5");

            Fight();
            Assert.True(Raid.CanUsePerk);
        }

        /// <summary>
        /// The map content is the start room's grandparent RectTransform. Holding D for one second
        /// must move it left by more than 400, and W then LeftArrow must leave it lower than
        /// before. After S, Space clicks at the cursor, which must land on the start room and
        /// explore it.
        /// </summary>
        [Fact]
        public void MapPansWithTheKeysAndSpaceClicksAtTheCursor()
        {
            StartFirstRaid(0);
            Room start = VisibleRooms().Single();
            RectTransform content = start.transform.parent.parent as RectTransform;
            Vector2 before = content.anchoredPosition;
            Run(_host, "hold D 1");
            Assert.True(content.anchoredPosition.x < before.x - 400);
            Run(_host, "hold W 0.5\nhold LeftArrow 1");
            Assert.True(content.anchoredPosition.y < before.y);

            Run(_host, "hold S 0.5\nkey Space\nwait 1");
            Assert.Equal(ContentType.Empty, start.Content.Type);
            Assert.True(VisibleRooms().Length > 1);
        }

        /// <summary>
        /// 50 credits are gathered, all monsters are counted as killed, and the finish is clicked.
        /// MoneyGathered must double to 100 because all monsters are killed. The maximum is three
        /// times 50, for gathered, all killed and all explored, and the finish pays 50 to the
        /// credits.
        /// </summary>
        [Fact]
        public void FinishPaysTheGatheredCreditsAgainForEachOfAllKilledAndAllExplored()
        {
            StartFirstRaid(16);
            Room finish = ExploreTo(ContentType.Finish);
            Raid.IncreaseMoneyGathered(50);
            for (int i = Raid.MonstersKilled; i < Raid.MonstersCount; i++)
            {
                Raid.IncreaseMonsterKills();
            }

            int credits = Credits.Instance.Value;
            Click(finish, 2);
            Assert.Equal(credits + 50, Credits.Instance.Value);
            Assert.Equal(100, Raid.MoneyGathered);
            Assert.Equal(150, Raid.MoneyMaxCanGather);
        }

        /// <summary>
        /// After the first raid is escaped, a farm raid at level 40 that is lost by escaping must
        /// drop to 30. Lost from 21, it must stop at 20 rather than fall to 11.
        /// </summary>
        [Fact]
        public void FarmDefeatLowersTheFarmLevelNoFurtherThanItsMinimum()
        {
            StartFirstRaid(0);
            Run(_host, "hold L 3.2\nwait 6\nclick Continue\nwait 4");
            MenuManager.Instance.CloseMenu<MainMenu>();
            PlayerProgressManager.Instance.CurrentFarmRaidId = 40;
            GameManager.Instance.InitSession(RaidData.Generate(true));
            GameManager.Instance.StartSession();
            Run(_host, "wait 1\nhold L 3.2\nwait 3");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<GameOverMenu>());
            Assert.Equal(30, PlayerProgressManager.Instance.CurrentFarmRaidId);

            Run(_host, "wait 4\nclick Continue\nwait 4");
            MenuManager.Instance.CloseMenu<MainMenu>();
            PlayerProgressManager.Instance.CurrentFarmRaidId = 21;
            GameManager.Instance.InitSession(RaidData.Generate(true));
            GameManager.Instance.StartSession();
            Run(_host, "wait 1\nhold L 3.2\nwait 3");
            Assert.Equal(20, PlayerProgressManager.Instance.CurrentFarmRaidId);
        }
    

        /// <summary>
        /// Uses _host.Click instead of Click so the tutorial popup stays open to be checked.
        /// Clicking the popup away must end the tutorial and set tutorial_1 in PlayerPrefs to 1, so
        /// the tutorial cannot show again.
        /// </summary>
        [Fact]
        public void TutorialPopupShowsOnceAndIsClickedAway()
        {
            StartFirstRaid(0);
            _host.Click(VisibleRooms().Single().gameObject);
            Run(_host, "wait 2");
            Assert.True(TutorialManager.Instance.InTutorial);
            Assert.Equal("Text: \"Click a room next to you to explore it.\"", Line(_host, "Text"));

            Run(_host, "click Popup\nwait 1");
            Assert.False(TutorialManager.Instance.InTutorial);
            Assert.Equal(1, PlayerPrefs.GetInt("tutorial_1"));
            Assert.False(TutorialManager.CanShowTutorial("tutorial_1"));
        }

        /// <summary>
        /// Over the terminal with 0 credits the cursor is takeCursor, and over Buy it is
        /// unavailableCursor. With 500 credits the menu is reopened; Description must give
        /// normalCursor, and so must Buy once it can be paid.
        /// </summary>
        [Fact]
        public void CursorTakesTheModeOfWhatThePointerIsOver()
        {
            StartFirstRaid(5);
            Room terminal = ExploreTo(ContentType.HealTerminal);
            Credits.Instance.Value = 0;
            Click(terminal);
            Assert.Equal("takeCursor", Cursor.Current.name);

            Run(_host, "click Window/Buy");
            Assert.Equal("unavailableCursor", Cursor.Current.name);
            Credits.Instance.Value = 500;
            Run(_host, "key Esc\nwait 0.5");
            Click(terminal);
            Run(_host, "click Window/Description");
            Assert.Equal("normalCursor", Cursor.Current.name);
            Run(_host, "click Window/Buy\nwait 0.5");
            Assert.Equal("normalCursor", Cursor.Current.name);
        }
    }
}
