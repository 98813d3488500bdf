using System;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The player's settings, kept in PlayerPrefs: volumes from 0 to 1, the game speed, which is
    /// the time scale, and the speedrun timer.
    /// </summary>
    public static class SettingsManager
    {
        private const string MusicVolumeKey = "Settings.MusicVolume";
        private const string SoundVolumeKey = "Settings.SoundVolume";
        private const string GameSpeedKey = "Settings.GameSpeed";
        private const string SpeedrunKey = "Settings.SpeedrunEnabled";

        public static event Action<float> GameSpeedChanged = v => { };
        public static event Action<bool> SpeedrunEnabledChanged = v => { };

        public static float MusicVolume
        {
            get => PlayerPrefsExtra.GetFloat(MusicVolumeKey, 1f);
            set => PlayerPrefsExtra.SetFloat(MusicVolumeKey, Mathf.Clamp01(value));
        }

        public static float SoundVolume
        {
            get => PlayerPrefsExtra.GetFloat(SoundVolumeKey, 1f);
            set => PlayerPrefsExtra.SetFloat(SoundVolumeKey, Mathf.Clamp01(value));
        }

        public static float GameSpeed
        {
            get => PlayerPrefsExtra.GetFloat(GameSpeedKey, 1f);
            set
            {
                PlayerPrefsExtra.SetFloat(GameSpeedKey, value);
                Time.timeScale = value;
                GameSpeedChanged(value);
            }
        }

        public static bool SpeedrunEnabled
        {
            get => PlayerPrefsExtra.GetBool(SpeedrunKey, false);
            set
            {
                PlayerPrefsExtra.SetBool(SpeedrunKey, value);
                SpeedrunEnabledChanged(value);
            }
        }

        /// <summary>
        /// Applies the saved game speed; the volumes are read where sound plays.
        /// </summary>
        public static void Init()
        {
            Time.timeScale = GameSpeed;
        }
    }
}
