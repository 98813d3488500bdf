/*
 * Holds translated strings for three languages, loaded from one tab-separated text resource, and
 * answers lookups for the selected language. The constructor picks a language from the system
 * locale, parses the table, then applies the language saved in PlayerPrefs. If nothing was saved,
 * the locale choice stays. ChangeLang switches the active dictionary, notifies OnLangChanged
 * subscribers and saves the choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
    public class LocalizationManager : Singleton<LocalizationManager>
    {
        public event Action OnLangChanged = () => { };

        private readonly Dictionary<Lang, Dictionary<string, string>> _db;

        private Dictionary<string, string> _currentDict;

        public LocalizationManager()
        {
            // Russian and each Chinese variant map to their own languages; every other system
            // language falls back to English.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    CurrentLang = Lang.Russian;
                    break;
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    CurrentLang = Lang.Chinese;
                    break;
                default:
                    CurrentLang = Lang.English;
                    break;
            }

            _db = new Dictionary<Lang, Dictionary<string, string>>();
            LoadDB();
            LoadCurrentLang();
        }

        public Lang CurrentLang { get; private set; }

        public void ChangeLang(Lang newLang)
        {
            CurrentLang = newLang;
            _currentDict = _db[CurrentLang];
            OnLangChanged();
            Save();
        }

        public string Get(string key)
        {
            string value;
            // A missing key logs an error and returns the key itself, so callers get the raw key
            // rather than an exception.
            if (_currentDict.TryGetValue(key, out value))
            {
                return value;
            }
            Debug.LogError(string.Format("LocalizationManager error: key '{0}' not found.", key));
            return key;
        }

        private void Save()
        {
            // Stored as the enum's byte value under a fixed key.
            PlayerPrefs.SetInt("LocalizationManager.currentLang", (byte) CurrentLang);
        }

        private void LoadCurrentLang()
        {
            // The locale-derived language is the default when nothing is saved, and going through
            // ChangeLang saves it right away.
            Lang lang = (Lang) (byte) PlayerPrefs.GetInt("LocalizationManager.currentLang", (byte) CurrentLang);
            ChangeLang(lang);
        }

        private void LoadDB()
        {
            _db.Clear();

            TextAsset textAsset = Resources.Load("localization") as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("LocalizationManager error: Cannot open localization file.");
                return;
            }

            // Splitting on both CR and LF leaves an empty string between each CRLF pair, which the
            // loop below skips.
            var splittedText = textAsset.text.Split('\r', '\n');

            _db.Add(Lang.English, new Dictionary<string, string>());
            _db.Add(Lang.Russian, new Dictionary<string, string>());
            _db.Add(Lang.Chinese, new Dictionary<string, string>());
            foreach (var line in splittedText)
            {
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                // Column 0 is the key, 1 English, 2 Russian and 8 Chinese; all other columns are
                // ignored.
                var words = line.Split('\t');

                // A row with fewer than nine columns, or a key already added, throws. Entries
                // added for earlier languages in that row remain, and Debug.Break pauses the
                // editor.
                try
                {
                    _db[Lang.English].Add(words[0], words[1]);
                    _db[Lang.Russian].Add(words[0], words[2]);
                    _db[Lang.Chinese].Add(words[0], words[8]);
                }
                catch (Exception)
                {
                    Debug.Break();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Subscribers are dropped after the base cleanup.
            OnLangChanged = () => { };
        }
    }
}
