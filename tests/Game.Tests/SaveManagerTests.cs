using System.IO;
using AlvoRo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveManagerTests : HostTest
    {
        private void Launch(string storedVersion)
        {
            NewHost();
            if (storedVersion != null)
            {
                PlayerPrefs.SetString("Game.Version", storedVersion);
            }

            PlayerPrefs.SetInt("Game.LaunchCount", 4);
            PlayerPrefs.SetString("Credits.data", "1200");
            PlayerPrefs.SetString("GlobalInventory.trooper", "x");
            SaveManager.Instance.Initialize();
        }

        [Theory]
        [InlineData("1.0.34.9")]
        [InlineData(null)]
        public void OlderOrMissingSaveVersionWipesProgress(string storedVersion)
        {
            Launch(storedVersion);

            Assert.False(PlayerPrefs.HasKey("Game.LaunchCount"));
            Assert.False(PlayerPrefs.HasKey("Credits.data"));
            Assert.False(PlayerPrefs.HasKey("GlobalInventory.trooper"));
            Assert.Equal(BuildConfiguration.Version.ToString(), PlayerPrefs.GetString("Game.Version"));
            Assert.True(SaveManager.Instance.IsInitialized);
        }

        [Fact]
        public void CurrentSaveVersionKeepsProgressAcrossRuns()
        {
            Launch("1.0.35.0");
            Assert.Equal(4, PlayerPrefs.GetInt("Game.LaunchCount"));

            NewHost();
            Assert.Equal("1200", PlayerPrefs.GetString("Credits.data"));
            Assert.Equal("1.0.35.0", PlayerPrefs.GetString("Game.Version"));
        }

        [Fact]
        public void PlayerDataRoundTripsAndAbsentKeyReadsAsDefault()
        {
            NewHost();
            SaveManager.Instance.SavePlayerData(new[] { 3, 5 }, "Scores");

            Assert.Equal(new[] { 3, 5 }, SaveManager.Instance.GetPlayerData<int[]>("Scores"));
            Assert.Null(SaveManager.Instance.GetPlayerData<int[]>("Missing"));
            Assert.True(File.Exists(Path.Combine(DataPath, "PlayerPrefs.json")));
        }
    }
}
