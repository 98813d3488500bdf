/*
 * Declares the world map tuning data and an editor-side component that reads and writes it as
 * JSON. Each private field carries SerializeField, so the Unity inspector can edit it. It also
 * carries JsonProperty, so Newtonsoft uses a fixed name for it in the JSON file. Public properties
 * are read-only and the list properties return fresh copies. WorldMapSettingsEditor saves to a
 * file under the project's Resources folder and loads the same file as a resource.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    [System.Serializable]
    public class WorldMapLocationSettings
    {
        /// <summary>
        /// Order 0 puts Id first when the object is written.
        /// </summary>
        [JsonProperty("Id", Order = 0)]
        [SerializeField] private int _id = default;

        /// <summary>
        /// JsonIgnore keeps this computed property out of the JSON, so only the field's "Id" entry
        /// is written.
        /// </summary>
        [JsonIgnore] public int Id => _id;
    }

    [System.Serializable]
    public class WorldMapSettings : SingletonSettings<WorldMapSettings>
    {
        [JsonProperty("SectionChanceToInvertDirection")]
        [SerializeField] private int _sectionChanceToInvertDirection = default;

        [JsonProperty("SectionChanceToInvertDirectionAtStoryline")]
        [SerializeField] private int _sectionChanceToInvertDirectionAtStoryline = default;

        [JsonProperty("Biomes")]
        [SerializeField] private List<BiomeSettings> _biomes = new List<BiomeSettings>();

        [JsonProperty("RewardLocations")]
        [SerializeField] private List<RewardLocationSettings> _rewardLocations = new List<RewardLocationSettings>();

        [JsonProperty("StorylineLocations")]
        [SerializeField] private List<StorylineLocationSettings> _storylineLocations = new List<StorylineLocationSettings>();

        /// <summary>
        /// Constants are not serialized, so they cannot be tuned from the JSON file.
        /// </summary>
        public const int WaveNode1 = 7;
        public const int WaveNode2 = 15;
        public const int LastNodeIndex = 125;
        public const int LastSectionIndex = 63;

        public const int StopNodeIndex = 120;
        public const int StopMovingSectionIndex = 60;

        [JsonIgnore] public int SectionChanceToInvertDirection => _sectionChanceToInvertDirection;
        [JsonIgnore] public int SectionChanceToInvertDirectionAtStoryline => _sectionChanceToInvertDirectionAtStoryline;
        /// <summary>
        /// ToList gives each caller a new list, so adding or removing items does not change the
        /// stored settings; the items themselves are still shared.
        /// </summary>
        [JsonIgnore] public List<BiomeSettings> Biomes => _biomes.ToList();
        [JsonIgnore] public List<RewardLocationSettings> RewardLocations => _rewardLocations.ToList();
        [JsonIgnore] public List<StorylineLocationSettings> StorylineLocations => _storylineLocations.ToList();
    }

    public class WorldMapSettingsEditor : MonoBehaviour
    {
        [SerializeField] private WorldMapSettings _worldMapSettings = default;
        /// <summary>
        /// RelativePath is appended to Application.dataPath, which in the editor is the project's
        /// Assets folder. Resource names the same file as Resources.Load expects it, without the
        /// folder prefix or the extension.
        /// </summary>
        private const string RelativePath = "/Resources/Settings/WorldMapSettings.json";
        private const string Resource = "Settings/WorldMapSettings";

        public void SaveInstance()
        {
            string json = JsonConvert.SerializeObject(_worldMapSettings, Formatting.Indented);
            File.WriteAllText(Application.dataPath + RelativePath, json);
        }

        public void LoadInstance()
        {
            TextAsset textAsset = Resources.Load(Resource) as TextAsset;
            // When the resource is missing, a default-constructed instance is used instead of
            // null.
            _worldMapSettings = textAsset != null ? JsonConvert.DeserializeObject<WorldMapSettings>(textAsset.text) : new WorldMapSettings();
        }
    }
}
