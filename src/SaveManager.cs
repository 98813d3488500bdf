/*
 * Persists game state in Unity PlayerPrefs and wipes saves from outdated builds. Two JSON blobs,
 * stored under the "PlayerData" and "GameData" keys, each hold a SaveData whose entries are
 * themselves JSON strings. The generic Save and Get methods serialize one value, load the whole
 * blob, set one entry, and write the blob back. Initialize runs the version check before raising
 * Initialized. When the stored profile version is older than the minimum or unparseable,
 * ClearPlayerData deletes a fixed set of progress keys, and the current build version is then
 * recorded.
 */
namespace AlvoRo {
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using UnityEngine;


    public class SaveManager : IInitializable {
        /// <summary>
        /// Created on the first access of Instance.
        /// </summary>
        private static SaveManager _instance;

        public static SaveManager Instance
        {
            get
            {
                return _instance ?? (_instance = new SaveManager());
            }
        }

        /// <summary>
        /// Saves whose recorded version compares below this value are wiped by
        /// CheckSaveCompatibility.
        /// </summary>
        static readonly GameVersion MinSaveRequirements = new GameVersion("1.0.35.0");

        /// <summary>
        /// Every read deserializes a new SaveData from PlayerPrefs, and a missing or empty key
        /// yields an empty one. Changes only persist when the object is assigned back through the
        /// setter.
        /// </summary>
        SaveData PlayerData {
            get {
                string json = PlayerPrefs.GetString("PlayerData", string.Empty);

                if(string.IsNullOrEmpty(json))
                    return new SaveData();

                return JsonConvert.DeserializeObject<SaveData>(json);
            }
            set {
                // StringEnumConverter writes enum values by name rather than by number.
                string json = JsonConvert.SerializeObject(value, new StringEnumConverter());
                PlayerPrefs.SetString("PlayerData", json);
            }
        }

        SaveData GameData
        {
            get
            {
                string json = PlayerPrefs.GetString("GameData", string.Empty);

                if (string.IsNullOrEmpty(json))
                    return new SaveData();

                return JsonConvert.DeserializeObject<SaveData>(json);
            }
            set
            {
                string json = JsonConvert.SerializeObject(value, new StringEnumConverter());
                PlayerPrefs.SetString("GameData", json);
            }
        }

        public void ClearPlayerData() 

        {
            PlayerPrefs.DeleteKey("Game.LaunchCount");
            PlayerPrefs.DeleteKey("Heart");

            PlayerPrefs.DeleteKey("Monsters.data");
            PlayerPrefs.DeleteKey("Locations.data");
            PlayerPrefs.DeleteKey("Mercenaries.data");
            PlayerPrefs.DeleteKey("SpaceshipData.data");
            PlayerPrefs.DeleteKey("Credits.data");
            PlayerPrefs.DeleteKey("SpaceshipData");

            PlayerPrefs.DeleteKey("GlobalInventory.data1");
            PlayerPrefs.DeleteKey("GlobalInventory.data2");
            PlayerPrefs.DeleteKey("GlobalInventory.data3");

            PlayerPrefs.DeleteKey("Quests.data1");
            PlayerPrefs.DeleteKey("Quests.data2");
            PlayerPrefs.DeleteKey("Quests.data3");

            PlayerPrefs.DeleteKey("DailyRewards.data1");
            PlayerPrefs.DeleteKey("DailyRewards.data2");

            PlayerPrefs.DeleteKey($"Data/WorldMapData");
            PlayerPrefs.DeleteKey($"Progress.CurrentRaidId");
            PlayerPrefs.DeleteKey($"Progress.CurrentFarmRaidId");

            PlayerPrefs.DeleteKey("tutorial_1");
            PlayerPrefs.DeleteKey("tutorial_2");
            PlayerPrefs.DeleteKey("tutorial_3");
            PlayerPrefs.DeleteKey("tutorial_4.1");
            PlayerPrefs.DeleteKey("tutorial_4.2");
            PlayerPrefs.DeleteKey("tutorial_5");
            PlayerPrefs.DeleteKey("tutorial_6");

            ResetWaveDamage();
            PlayerPrefs.DeleteKey("Progress.WavePos");
            PlayerPrefs.DeleteKey("Progress.WaveIntroStarted");
            PlayerPrefs.DeleteKey("Progress.WaveIntroFinished");

            PlayerPrefs.DeleteKey("Progress.WalkthroughTime");
            PlayerPrefs.DeleteKey("StatManager.TotalKills");
            PlayerPrefs.DeleteKey("StatManager.TotalQuests");
            PlayerPrefs.DeleteKey("StatManager.TotalRoomsExplored");

            // Deletes one inventory key per MercenaryType member, lowercased, so a member named X
            // maps to "GlobalInventory.x".
            foreach (MercenaryType mercenaryType in Enum.GetValues(typeof(MercenaryType)))
                PlayerPrefs.DeleteKey($"GlobalInventory.{mercenaryType.ToString().ToLower()}");

            // Writes the deletions to disk now instead of waiting for the application to quit.
            PlayerPrefs.Save();
        }

        public void ResetWaveDamage()
        {
            
            // The bound is inclusive, so 33 keys are removed, from "Progress.Decoration#000" to
            // "Progress.Decoration#032"; D3 zero-pads the index to three digits.
            for (int i = 0; i <= 32; i++) 
            {
                PlayerPrefs.DeleteKey($"Progress.Decoration#{i:D3}");
            }

            PlayerPrefs.DeleteKey("Progress.DestructedNodes");
        }

        public void CheckSaveCompatibility()
        {
            string prevVersion = PlayerProfile.Version;

            // A version that fails to parse is treated like an outdated one and also clears the
            // data.
            if (GameVersion.TryParse(prevVersion, out GameVersion prevGameVersion))
            {
                if (prevGameVersion < MinSaveRequirements)
                {
                    ClearPlayerData();
                }
            }
            else
            {
                ClearPlayerData();
            }

            // This is recorded after any clearing, so the next launch compares against this build
            // and keeps the data.
            PlayerProfile.Version = BuildConfiguration.Version.ToString();
        }

        /// <summary>
        /// Only the "GameData" blob is replaced; player data and the keys removed by
        /// ClearPlayerData are left alone.
        /// </summary>
        public void ClearGameData() {
            GameData = new SaveData();
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The empty default handler lets Invoke run without a null check when nobody has
        /// subscribed.
        /// </summary>
        public event Action Initialized = () => { };

        /// <summary>
        /// This is a read-modify-write of the whole blob: the entry under key is set, and every
        /// other entry is written back as it was read.
        /// </summary>
        public void SavePlayerData<T>(T data, string key) {
            SaveData playerData = PlayerData;
            playerData[key] = JsonConvert.SerializeObject(data, new StringEnumConverter());
            PlayerData = playerData;
        }

        public void SaveGameData<T>(T data, string key) {
            SaveData gameData = GameData;
            gameData[key] = JsonConvert.SerializeObject(data, new StringEnumConverter());
            GameData = gameData;
        }

        /// <summary>
        /// Returns default(T), such as null or zero, when the stored string is null or empty;
        /// otherwise it deserializes the string as T.
        /// </summary>
        public T GetPlayerData<T>(string key) {
            string serializedData = PlayerData[key];

            if(string.IsNullOrEmpty(serializedData))
                return default;

            return JsonConvert.DeserializeObject<T>(serializedData);
        }

        public T GetGameData<T>(string key) {
            string serializedData = GameData[key];

            if(string.IsNullOrEmpty(serializedData))
                return default;

            return JsonConvert.DeserializeObject<T>(serializedData);
        }

        /// <summary>
        /// CheckSaveCompatibility runs first, so any wipe is finished before Initialized
        /// subscribers read saved data.
        /// </summary>
        public void Initialize() {
            CheckSaveCompatibility();

            IsInitialized = true;
            Initialized.Invoke();
        }

        public int Priority => 200;
    }
}
