/*
 * Drives the launch path and the menus through a GameHost using scripted commands, then checks the
 * singletons and the host's text dump of the screen. Run takes newline-separated commands such as
 * wait, click, key, hold and drag, and Line picks one named line out of that dump. Tests about a
 * returning player start from LaunchTwice, and first-launch tests use NewHost. Tests that change
 * static state, such as Debug.isDebugBuild or Console.Out, put it back in finally blocks so the
 * next test is not affected.
 */
using System.IO;
using System.Linq;
using AlvoRo;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start path and the menus, driven by the host's commands.</summary>
    public class StartTests : HostTest
    {
        [Fact]
        public void FirstLaunchShowsTheLogosThenTheIntroWhichSkipsIntoTheFirstRaid()
        {
            GameHost host = NewHost();
            host.Start();
            // After one second the first logo is shown; three more seconds bring the intro, and
            // the launch counter already reads 1.
            Run(host, "wait 1");
            Assert.Equal("Logo1 <logo1>", Line(host, "Logo1"));
            Run(host, "wait 3");
            Assert.Contains("IntroScreen", host.Screen());
            Assert.Equal(1, PlayerProfile.LaunchCount);

            // Skipping closes the intro and goes straight into raid 1 on the MapViewer, not to the
            // main menu.
            Run(host, "click skipButton\nwait 1");
            Assert.Null(ScreenManager.Instance.GetScreen<IntroScreen>());
            Assert.NotNull(ScreenManager.Instance.GetScreen<MapViewer>());
            Assert.Equal(1, GameManager.Instance.GetRaidData().LevelNumber);
        }

        [Fact]
        public void QuittingDuringTheIntroLeavesTheFirstRaidForTheNextLaunch()
        {
            // Boot runs before the fresh host, and then twelve seconds without input end on the
            // MapViewer at raid 1, the same state a skip reaches.
            Boot();
            GameHost host = NewHost();
            host.Start();
            Run(host, "wait 12");
            Assert.NotNull(ScreenManager.Instance.GetScreen<MapViewer>());
            Assert.Equal(1, GameManager.Instance.GetRaidData().LevelNumber);
        }

        [Fact]
        public void LaterLaunchOpensTheMainMenuWhosePlayOpensTheWorldMap()
        {
            GameHost host = LaunchTwice();
            Assert.Equal(2, PlayerProfile.LaunchCount);
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<MainMenu>());
            Assert.Contains("Play", host.Screen());

            // With Play focused, Enter acts like clicking it: the main menu closes and the world
            // map opens.
            Run(host, "key Enter\nwait 1");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<MainMenu>());
            Assert.NotNull(ScreenManager.Instance.GetScreen<WorldMapScreen>());
        }

        [Fact]
        public void InventoryKeyOpensTheInventoryFromTheMainMenu()
        {
            GameHost host = LaunchTwice();
            Run(host, "key I\nwait 1");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<InventoryMenu>());
        }

        [Fact]
        public void EscapeAsksToQuitCancelClosesAndEnterQuits()
        {
            GameHost host = LaunchTwice();
            // Esc opens the quit prompt. Cancel must close it without setting
            // Application.QuitRequested, and a second Esc followed by Enter ends the host.
            Run(host, "key Esc\nwait 0.5");
            Assert.Contains("Quit the game?", host.Screen());
            Run(host, "click Cancel\nwait 0.5");
            Assert.Null(MenuManager.Instance.GetOpenedMenu<ExitMenu>());
            Assert.False(Application.QuitRequested);

            Run(host, "key Esc\nwait 0.5\nkey Enter");
            Assert.True(host.Ended);
        }

        [Fact]
        public void SettingsChangeTheLanguageVolumesAndResolutionAndOpenCreditsAndStatistics()
        {
            GameHost host = LaunchTwice();
            // One click on Language switches the game to Russian, and the dump shows the Play
            // label in that language right away.
            Run(host, "click Settings\nwait 0.5\nclick Language\nwait 0.1");
            Assert.Equal(Lang.Russian, LocalizationManager.Instance.CurrentLang);
            Assert.Contains("\"Играть\"", host.Screen());

            // Dragging the music slider 25 units to the left is expected to give 0.75, shown on
            // screen as 75%.
            Run(host, "drag SettingsMenu/Window/Music -25 0");
            Assert.Equal(0.75f, SettingsManager.MusicVolume, 3);
            Assert.Contains("\"75%\"", host.Screen());

            // The width is read before the change so the test only needs the resolution to differ,
            // not a particular value.
            int width = Screen.width;
            Run(host, "click Resolution/Previous\nclick Resolution/Apply");
            Assert.NotEqual(width, Screen.width);

            Run(host, "click Window/Credits\nwait 0.2");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<CreditsMenu>());
            // Esc closes the credits before Statistics is clicked, so only TotalProgressMenu
            // should be open afterwards.
            Run(host, "key Esc\nclick Window/Statistics\nwait 0.2");
            Assert.NotNull(MenuManager.Instance.GetOpenedMenu<TotalProgressMenu>());
            Assert.Null(MenuManager.Instance.GetOpenedMenu<CreditsMenu>());
            // Play time is shown as hours, minutes and seconds; only the seconds may vary after
            // this short run.
            Assert.Matches("^Time: \"00:00:[0-9]{2}\"$", Line(host, "Time"));

            // The size is the data folder's: a launch from another one starts at the default.
            _ = new GameHost(Path.Combine(DataPath, "other"));
            Assert.Equal(1920, Screen.width);
            // Relaunching from the original folder has to restore the language, the volume and the
            // 1600 by 900 resolution chosen above.
            GameHost next = NewHost();
            next.Start();
            Run(next, "wait 3");
            Assert.Equal(Lang.Russian, LocalizationManager.Instance.CurrentLang);
            Assert.Equal(0.75f, SettingsManager.MusicVolume, 3);
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
        }

        [Fact]
        public void SettingsCloseWithBackOrOkOrEnter()
        {
            GameHost host = LaunchTwice();
            // Each closing action runs in a fresh open-then-close cycle, so every one of the three
            // must close SettingsMenu on its own.
            foreach (string close in new[] { "click Window/Back", "click Window/Apply", "key Enter" })
            {
                Run(host, "click Settings\nwait 0.5\n" + close + "\nwait 0.5");
                Assert.Null(MenuManager.Instance.GetOpenedMenu<SettingsMenu>());
            }
        }

        [Fact]
        public void SpeedrunAndGameSpeedStayLockedUntilTheSpaceshipIsReached()
        {
            GameHost host = LaunchTwice();
            // Before the spaceship has been reached, the Speedrun toggle is drawn disabled and
            // clicking it leaves the setting off.
            Run(host, "click Settings\nwait 0.5\nclick Speedrun");
            Assert.False(SettingsManager.SpeedrunEnabled);
            Assert.EndsWith("[click, disabled]", Line(host, "Speedrun"));

            // Reopening the menu after setting the counter is what unlocks it. Then the speed
            // slider dragged 25 units to the right gives a game speed of 2, also written to
            // Time.timeScale.
            PlayerProgressManager.Instance.TimesReachedSpaceship = 1;
            Run(host, "key Esc\nclick Settings\nwait 0.5\nclick Speedrun\ndrag SettingsMenu/Window/Speed 25 0");
            Assert.True(SettingsManager.SpeedrunEnabled);
            Assert.Equal(2f, SettingsManager.GameSpeed, 3);
            Assert.Equal(2f, Time.timeScale, 3);
        }

        [Fact]
        public void HoldingRForThreeSecondsWipesProgressAndRestarts()
        {
            GameHost host = LaunchTwice();
            Credits.Instance.Value = 500;
            GameManager before = GameManager.Instance;

            // A one-second hold is too short and keeps the same GameManager. A 3.2-second hold
            // goes past the three-second threshold and replaces it.
            Run(host, "hold R 1\nwait 1");
            Assert.Same(before, GameManager.Instance);
            Run(host, "hold R 3.2\nwait 1");
            Assert.NotSame(before, GameManager.Instance);
            // After the restart, credits are zero and the launch counter counts from 1 again.
            Run(host, "wait 3");
            Assert.Equal(0, Credits.Instance.Value);
            Assert.Equal(1, PlayerProfile.LaunchCount);
        }

        [Fact]
        public void OlderSaveVersionWipesProgressAtLaunch()
        {
            Run(Boot(), "wait 1");
            Credits.Instance.Value = 700;
            // A version string older than the build's makes the next Boot wipe progress and write
            // the current VersionText back.
            PlayerPrefs.SetString("Game.Version", "1.0.20.0");

            Boot();
            Assert.Equal(0, Credits.Instance.Value);
            Assert.Equal(BuildConfiguration.VersionText, PlayerPrefs.GetString("Game.Version"));
        }

        [Fact]
        public void SteamKeepsTheStatsAndAchievementsBetweenLaunchesUntilTheOverlayResetsThem()
        {
            // The flag is static and shared by every test, so the finally block resets it even
            // when an assertion fails.
            Debug.isDebugBuild = true;
            try
            {
                GameHost host = Boot();
                Run(host, "wait 3");
                SteamAchievements.Instance.RegisterQuestComplete();
                Run(host, "wait 4");

                // The second Boot checks that the quest stat and its achievement were kept from
                // the launch before.
                host = Boot();
                Run(host, "wait 3");
                Assert.Equal(1, SteamAchievements.Instance.SteamStats[SteamStat.CompletedQuests]);
                Assert.True(FirstQuest().IsAchieved);

                // F7 shows the debug panel. ResetStats clears the stat and the achievement, and
                // the next Boot confirms the reset was saved.
                Run(host, "key F7\nclick ResetStats\nwait 4");
                Assert.Equal(0, SteamAchievements.Instance.SteamStats[SteamStat.CompletedQuests]);
                Assert.False(FirstQuest().IsAchieved);
                Run(Boot(), "wait 3");
                Assert.False(FirstQuest().IsAchieved);
            }
            finally
            {
                Debug.isDebugBuild = false;
            }
        }

        /// <summary>
        /// Single throws unless exactly one achievement has the FirstQuest type.
        /// </summary>
        private static Achievement FirstQuest() => SteamAchievements.Instance.Achievements.Single(a => a.Type == AchievementType.FirstQuest);

        [Fact]
        public void AchievementsButtonOpensSteamsOverlay()
        {
            GameHost host = LaunchTwice();
            // The overlay request is only visible as console text, so Console.Out is redirected
            // and put back in finally even if Run throws.
            var output = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                Run(host, "click Window/Achievements");
            }
            finally
            {
                System.Console.SetOut(console);
            }

            Assert.Contains("Steam overlay: Achievements", output.ToString());
        }

        [Fact]
        public void F7TogglesTheSteamOverlayInADevelopmentBuildOnly()
        {
            Debug.isDebugBuild = true;
            try
            {
                GameHost host = Boot();
                Assert.Equal($"BuildLabel: \"{BuildConfiguration.VersionText}\"", Line(host, "BuildLabel"));
                // The label text is compared exactly, so any change to its format breaks this
                // test.
                Assert.Equal("FpsLabel: \"1.00x 60.0\"", Line(host, "FpsLabel"));
                Run(host, "key F7");
                // Each F7 press flips the debug panel, and ResetStats is enabled only while the
                // panel is shown.
                Assert.EndsWith("[click]", Line(host, "ResetStats"));
                Run(host, "key F7");
                Assert.EndsWith("[click, disabled]", Line(host, "ResetStats"));
            }
            finally
            {
                Debug.isDebugBuild = false;
            }

            // Once the debug flag is cleared, Boot creates no SteamDebug object and leaves the
            // build label empty.
            GameHost release = Boot();
            Assert.Null(Object.FindObjectOfType<SteamDebug>());
            Assert.Equal("", Line(release, "BuildLabel"));
        }
    }
}
