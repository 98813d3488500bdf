using System.Globalization;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Bools are kept as the ints 0 and 1, floats as invariant strings that read back exactly.
    /// </summary>
    public static class PlayerPrefsExtra
    {
        public static bool GetBool(string key, bool defaultValue) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;

        public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);

        public static float GetFloat(string key, float defaultValue) =>
            float.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
                ? value
                : defaultValue;

        public static void SetFloat(string key, float value) => PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }
}
