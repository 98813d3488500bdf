/*
 * Stores a few per-player values under fixed PlayerPrefs keys, so every get and set goes straight
 * to Unity's preference store; the boolean goes through PlayerPrefsExtra and reads false until
 * set.
 */
using UnityEngine;

namespace AlvoRo
{
    public static class PlayerProfile
    {
        public static int LaunchCount
        {
            get => PlayerPrefs.GetInt("Game.LaunchCount");
            set => PlayerPrefs.SetInt("Game.LaunchCount", value);
        }

        public static string Version
        {
            get => PlayerPrefs.GetString("Game.Version");
            set => PlayerPrefs.SetString("Game.Version", value);
        }

        public static bool MainMenuSnown
        {
            get => PlayerPrefsExtra.GetBool("Game.MainMenuSnown", false);
            set => PlayerPrefsExtra.SetBool("Game.MainMenuSnown", value);
        }
    }
}
