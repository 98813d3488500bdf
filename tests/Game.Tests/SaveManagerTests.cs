/*
 * Checks the save layer on a fresh host. A stored version that matches the build keeps saved
 * counters. Player data written under a key reads back equal, and a key never written reads as
 * null.
 */
using AlvoRo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveManagerTests : HostTest
    {
        [Fact]
        public void CurrentSaveVersionKeepsProgress()
        {
            NewHost();
            // Storing the build's own version makes Initialize treat the save as current, so the
            // launch count of 4 survives.
            PlayerPrefs.SetString("Game.Version", BuildConfiguration.Version.ToString());
            PlayerPrefs.SetInt("Game.LaunchCount", 4);
            SaveManager.Instance.Initialize();
            Assert.Equal(4, PlayerPrefs.GetInt("Game.LaunchCount"));
        }

        [Fact]
        public void PlayerDataRoundTripsAndAbsentKeyReadsAsDefault()
        {
            NewHost();
            SaveManager.Instance.SavePlayerData(new[] { 3, 5 }, "Scores");

            Assert.Equal(new[] { 3, 5 }, SaveManager.Instance.GetPlayerData<int[]>("Scores"));
            Assert.Null(SaveManager.Instance.GetPlayerData<int[]>("Missing"));
        }
    }
}
