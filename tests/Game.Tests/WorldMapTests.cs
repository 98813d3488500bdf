/*
 * Covers the world map through the host: which raid nodes are shown, storyline dialogs, reward
 * cards, farm raids, the heart, the wave and the endings. Most tests start from OpenWorldMap,
 * which keeps the launched host in _host and opens the map at a chosen current raid. Each test
 * then sends scripted input and checks progress values and which screens or menus are open. Some
 * tests set progress fields on the singletons directly before pressing Play, so the map loads
 * already in that state.
 */
using System.Linq;
using AlvoRo;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world map, its story, rewards and farm raids, the heart and the ending, through the host.</summary>
    public class WorldMapTests : HostTest
    {
        /// <summary>
        /// Written by OpenWorldMap or directly by a test before any Run call; every test replaces
        /// it.
        /// </summary>
        private GameHost _host;

        /// <summary>The world map of a second launch, its first visit done, at that raid.</summary>
        private WorldMapScreen OpenWorldMap(int raid)
        {
            _host = LaunchTwice();
            // Both values are set before Play so the map loads already at the requested raid.
            PlayerProfile.MainMenuSnown = true;
            PlayerProgressManager.Instance.CurrentRaidId = raid;
            Run(_host, "click Play\nwait 2");
            return ScreenManager.Instance.GetScreen<WorldMapScreen>();
        }

        private AbstractWorldMapNodeButton Node(int raid) =>
            Object.FindObjectsOfType<AbstractWorldMapNodeButton>().SingleOrDefault(n => n.name == "#" + raid + " RaidNode");

        [Fact]
        public void FirstVisitClosesItselfAndLaterVisitsShowTheNodesAroundTheCurrentRaid()
        {
            _host = LaunchTwice();
            // With the default progress, Play shows the map only briefly: within three seconds it
            // closes and the main menu is back.
            Run(_host, "click Play\nwait 3");
            Assert.Null(ScreenManager.Instance.GetScreen<WorldMapScreen>());
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<MainMenu>());

            PlayerProgressManager.Instance.CurrentRaidId = 30;
            Run(_host, "click Play\nwait 2");
            Assert.NotNull(ScreenManager.Instance.GetScreen<WorldMapScreen>());
            var shown = Object.FindObjectsOfType<AbstractWorldMapNodeButton>().Where(n => n.name.EndsWith("RaidNode")).Select(n => n.RaidId).OrderBy(x => x);
            // With current raid 30, the nodes shown are raids 21 to 41, which is 21 nodes in all.
            Assert.Equal(Enumerable.Range(21, 21), shown);
            Assert.Contains("trooper_small", Line(_host, "#30 RaidNode"));

            // Esc leaves the map and returns to the main menu.
            Run(_host, "key Esc\nwait 2");
            Assert.Null(ScreenManager.Instance.GetScreen<WorldMapScreen>());
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<MainMenu>());
        }

        [Fact]
        public void RaidNodeStartsItsRaid()
        {
            OpenWorldMap(2);
            // The loading screen shows after half a second, and two seconds in all are enough to
            // reach raid 2 on the MapViewer.
            Run(_host, "click #2 RaidNode\nwait 0.5");
            Assert.Contains("LoadingScreen <loading>", _host.Screen());
            Run(_host, "wait 1.5");
            Assert.NotNull(ScreenManager.Instance.GetScreen<MapViewer>());
            Assert.Equal(2, GameManager.Instance.GetRaidData().LevelNumber);
            Assert.Null(ScreenManager.Instance.GetScreen<WorldMapScreen>());
        }

        [Fact]
        public void StorylineNodeOpensTheDialogWhosePhrasesAdvanceAndWhoseCloseStartsTheRaid()
        {
            OpenWorldMap(1);
            // At raid 1, Enter opens the dialog of the storyline node.
            Run(_host, "key Enter\nwait 0.3");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<DialogMenu>());
            // Clicking mid-typing completes the phrase. The partial line, with its closing quote
            // trimmed, has to be a shorter prefix of the finished one.
            string typing = Line(_host, "visibleText");
            Run(_host, "click DialogMenu");
            string phrase = Line(_host, "visibleText");
            Assert.Contains("Report 001.1", phrase);
            Assert.StartsWith(typing.TrimEnd('"'), phrase);
            Assert.True(typing.Length < phrase.Length);
            // Both a click and Enter move on to the next report once the typing has finished.
            Run(_host, "click DialogMenu\nwait 3");
            Assert.Contains("Report 001.2", Line(_host, "visibleText"));
            Run(_host, "key Enter\nwait 3");
            Assert.Contains("Report 001.3", Line(_host, "visibleText"));

            // Closing the dialog starts raid 1, the same raid the node stands for.
            Run(_host, "click closeButton\nwait 3");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<DialogMenu>());
            Assert.NotNull(ScreenManager.Instance.GetScreen<MapViewer>());
            Assert.Equal(1, GameManager.Instance.GetRaidData().LevelNumber);
        }

        [Fact]
        public void RewardNodeDealsCardsThatAreFlippedAppliedAndTheMapMovesOn()
        {
            OpenWorldMap(5);
            int credits = Credits.Instance.Value;
            // At raid 5 the reward menu appears after the raid is entered and left with Esc.
            Run(_host, "click #5 RaidNode\nwait 2\nkey Esc\nwait 1");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<WorldMapRewardMenu>());
            // Ten rounds of Enter are enough to flip and apply every card. The result is 500 more
            // credits and a Pistol2, and the map then moves to raid 6.
            for (int i = 0; i < 10; i++)
            {
                Run(_host, "key Enter\nwait 1");
            }

            Run(_host, "wait 2");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<WorldMapRewardMenu>());
            Assert.Equal(credits + 500, Credits.Instance.Value);
            Assert.Contains(GlobalInventory.Instance.GetWeapons(WeaponGroup.Pistol), w => w.Type == WeaponType.Pistol2);
            Run(_host, "wait 4");
            Assert.Equal(6, PlayerProgressManager.Instance.CurrentRaidId);
        }

        [Fact]
        public void FarmButtonFromRaid20StartsAFarmRaidAtTheFarmLevel()
        {
            // From raid 21 a FarmNode is shown. Node #10 starts a farm raid whose level number is
            // 20.
            OpenWorldMap(21);
            Run(_host, "wait 2");
            Assert.Contains("FarmNode", _host.Screen());
            Run(_host, "click #10 FarmNode\nwait 4");
            RaidData raid = GameManager.Instance.GetRaidData();
            Assert.True(raid.IsFarm);
            Assert.Equal(20, raid.LevelNumber);
        }

        [Fact]
        public void HeartPanelShowsTheInfectionStageAndThePercentOnHover()
        {
            OpenWorldMap(3);
            // A heart value of 100 is expected to pick the Stage2 heartbeat and, once the panel is
            // clicked, to show 66%.
            HeartController.Instance.Heart = 100;
            Assert.True(Object.FindObjectsOfType<Heartbeat>().Single().name == "Stage2");
            Assert.Equal("", Line(_host, "Percent"));
            Run(_host, "click Heartpanel(Clone)\nwait 1");
            Assert.Equal("Percent: \"66%\"", Line(_host, "Percent"));
        }

        /// <summary>
        /// The three cases are: reaching the ship with a full heart counts as reached and won;
        /// reaching it with heart 20 counts as reached and lost; not reaching it counts only as
        /// lost.
        /// </summary>
        [Theory]
        [InlineData(true, 100, "The spaceship took off", 1, 1, 0)]
        [InlineData(true, 20, "the infection came aboard", 1, 0, 1)]
        [InlineData(false, 100, "The game is lost", 0, 0, 1)]
        public void EndingShowsItsTextAndCloseRecordsItWipesProgressAndStartsANewGame(bool spaceship, int heart, string text, int reached, int won, int lost)
        {
            OpenWorldMap(40);
            HeartController.Instance.Heart = heart;
            Credits.Instance.Value = 900;
            GameManager.Instance.CompleteGame(spaceship);
            Run(_host, "wait 1");
            Assert.NotNull(Object.FindObjectOfType<EndingScreen>());
            Run(_host, "click EndingScreen(Clone)\nwait 0.1");
            Assert.Contains(text, Line(_host, "Text"));

            // The script clicks through the ending and presses Close. Afterwards the counters
            // match the case, credits are wiped, and the launch counter restarts at 1.
            Run(_host, "wait 3\nclick EndingScreen(Clone)\nwait 2\nclick Close\nwait 8");
            Assert.Equal((reached, won, lost), (PlayerProgressManager.Instance.TimesReachedSpaceship, PlayerProgressManager.Instance.GamesWon, PlayerProgressManager.Instance.GamesLost));
            Assert.Equal(0, Credits.Instance.Value);
            Assert.Equal(1, PlayerProfile.LaunchCount);
        }

        /// <summary>The raid won as its finish room does it: the level-complete menu, a reward and Continue.</summary>
        private void WinRaid(int raid)
        {
            OpenWorldMap(raid);
            // A generated raid is started and LevelCompleteMenu is opened directly, so no fighting
            // is simulated. The script then picks Slot2 as the reward and continues twice.
            GameManager.Instance.InitSession(RaidData.Generate(false));
            GameManager.Instance.StartSession();
            Run(_host, "wait 2");
            MenuManager.Instance.OpenMenu<LevelCompleteMenu>();
            Run(_host, "wait 7\nclick Continue\nwait 6\nclick Slot2\nwait 4\nclick Continue\nwait 6");
        }

        [Fact]
        public void WinningRaid14SendsTheWaveAway()
        {
            // Winning raid 14 moves progress to raid 15 and removes the Wave from the map.
            WinRaid(14);
            Assert.Equal(15, PlayerProgressManager.Instance.CurrentRaidId);
            Assert.Null(Object.FindObjectOfType<Wave>());
            Assert.NotNull(ScreenManager.Instance.GetScreen<WorldMapScreen>());
        }

        [Fact]
        public void WinningRaid125WalksToTheSpaceshipAndShowsTheEnding()
        {
            // Problems wraps the whole win from raid 125 and must report nothing; the ending
            // screen has to be up afterwards.
            Assert.Empty(Problems(() => WinRaid(125)));
            Assert.NotNull(Object.FindObjectOfType<EndingScreen>());
        }

        [Fact]
        public void LosingTheLastHeartInARaidShowsTheEndingAboveTheMap()
        {
            OpenWorldMap(3);
            HeartController.Instance.Heart = 1;
            // With one heart left, holding L loses the raid and Continue returns to the map, where
            // the ending opens on top.
            Run(_host, "click #3 RaidNode\nwait 3\nhold L 3.2\nwait 6\nclick Continue\nwait 4");
            Assert.NotNull(Object.FindObjectOfType<EndingScreen>());
            string screen = _host.Screen();
            // The newline prefix makes sure the match is the EndingScreen line, which must come
            // after the map's line in the dump.
            Assert.True(screen.IndexOf("\nEndingScreen") > screen.IndexOf("WorldMapScreen"));
            // Clicking a raid node under the ending must not start a raid.
            Run(_host, "click #3 RaidNode\nwait 2");
            Assert.Null(ScreenManager.Instance.GetScreen<MapViewer>());
        }

        [Fact]
        public void HeartAtZeroLosesTheGame()
        {
            OpenWorldMap(3);
            // A heart of zero ends the game on the map itself, within a second, and removes the
            // map screen.
            HeartController.Instance.Heart = 0;
            Run(_host, "wait 1");
            Assert.NotNull(Object.FindObjectOfType<EndingScreen>());
            Assert.Null(ScreenManager.Instance.GetScreen<WorldMapScreen>());
        }
    

        [Fact]
        public void WaveIntroducesItselfAfterTheDialogOfRaid7ThenTheRaidStarts()
        {
            OpenWorldMap(7);
            Assert.Null(Object.FindObjectOfType<Wave>());
            // Enter opens the raid 7 dialog, and three more rounds of wait and Enter move through
            // its phrases before the close.
            Run(_host, "key Enter\nwait 1");
            for (int i = 0; i < 3; i++)
            {
                Run(_host, "wait 3\nkey Enter");
            }

            Run(_host, "click closeButton\nwait 1");
            // The Wave appears only after the dialog has closed, and the raid starts once its
            // introduction has finished six seconds later.
            Assert.NotNull(Object.FindObjectOfType<Wave>());
            Assert.True(PlayerProgressManager.Instance.WaveIntroStarted);
            Run(_host, "wait 6");
            Assert.True(PlayerProgressManager.Instance.WaveIntroFinished);
            Assert.NotNull(ScreenManager.Instance.GetScreen<MapViewer>());
        }

        [Fact]
        public void WaveDestroysTheNodesItReachesAndLosesTheGameAtTheIcon()
        {
            _host = LaunchTwice();
            PlayerProfile.MainMenuSnown = true;
            // The intro flags are set so the wave starts already moving, and position 950 puts it
            // past the first six nodes.
            PlayerProgressManager.Instance.WaveIntroStarted = true;
            PlayerProgressManager.Instance.WaveIntroFinished = true;
            PlayerProgressManager.Instance.CurrentRaidId = 8;
            PlayerProgressManager.Instance.WavePos = 950;
            Run(_host, "click Play\nwait 2");
            Assert.True(Node(6).IsDestructed);
            Assert.False(Node(7).IsDestructed);
            var destroyed = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<bool>>(PlayerProgressManager.Instance.DestructedNodes);
            // The saved list has 128 entries, and only the first six are true.
            Assert.Equal(Enumerable.Range(1, 128).Select(i => i <= 6), destroyed);

            Assert.Equal("[true,true]", PlayerProgressManager.Instance.GetDecoration("001"));
            Assert.Equal("FirePoint1 <fire>", Line(_host, "FirePoint1"));
            // After 30 more seconds node 7 is destroyed with no ending yet; 55 seconds later the
            // wave reaches the icon and the ending appears.
            Run(_host, "wait 30");
            Assert.True(Node(7).IsDestructed);
            Assert.Null(Object.FindObjectOfType<EndingScreen>());
            Run(_host, "wait 55");
            Assert.NotNull(Object.FindObjectOfType<EndingScreen>());
        }

        [Fact]
        public void WaveIsGoneFromRaid15()
        {
            // From raid 15 the map opens with no Wave at all.
            OpenWorldMap(15);
            Assert.NotNull(ScreenManager.Instance.GetScreen<WorldMapScreen>());
            Assert.Null(Object.FindObjectOfType<Wave>());
        }
    

        [Theory]
        [InlineData(5, 0)]
        [InlineData(11, 2)]
        [InlineData(30, 15)]
        [InlineData(124, 60)]
        public void MapScrollsBySectionsOfTwoRaidsUpToItsLastSection(int raid, int sections)
        {
            WorldMapScreen map = OpenWorldMap(raid);
            Transform layer = map.transform.Find("MovingLayer");
            // Each section moves the layer 320 units to the left. For example, raid 30 expects 15
            // sections, so x is -4800, and raid 124 expects 60, so x is -19200.
            Assert.Equal(-320f * sections, layer.localPosition.x, 1);
        }
    }
}
