using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The generated layout of the world map, kept under "Data/WorldMapData" so that the map stays
    /// the same between runs. The loaded copy is static until DestroyInstance.
    /// </summary>
    public class WorldMapData
    {
        private const string Key = "Data/WorldMapData";

        private static WorldMapData _instance;

        public List<WorldMapSection> Sections = new List<WorldMapSection>();
        public List<WorldMapLocation> Locations = new List<WorldMapLocation>();

        /// <summary>
        /// The saved layout, or null when there is none.
        /// </summary>
        public static WorldMapData Load()
        {
            if (_instance == null)
            {
                var data = PlayerPrefs.GetString(Key, string.Empty);
                _instance = string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<WorldMapData>(data);
            }

            return _instance;
        }

        public void Save()
        {
            _instance = this;
            PlayerPrefs.SetString(Key, JsonConvert.SerializeObject(this));
        }

        public static void DestroyInstance() => _instance = null;
    }
}
