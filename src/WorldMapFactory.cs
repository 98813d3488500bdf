using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public class WorldMapFactory : MonoBehaviour
    {
        [SerializeField] private List<WorldMapSectionPanel> _sectionPanelPrefabs;
        [SerializeField] private WorldMapFarmRaidButton _worldMapFarmRaidButtonPrefab;
        [SerializeField] private WorldMapRaidButton _worldMapRaidButtonPrefab;
        [SerializeField] private WorldMapRewardButton _worldMapRewardButtonPrefab;
        [SerializeField] private WorldMapStorylinePanel _worldMapStorylinePanelPrefab;
        [SerializeField] private RectTransform _trackPointsPrefab;

        public static WorldMapFactory Instance { get; private set; }

        private void Awake() => Instance = this;

        /// <summary>
        /// Returns an index within the prefabs of this section type, skipping the listed indices;
        /// the index matches VariantNumber in CreateSectionPanel.
        /// </summary>
        public int GetRandomBackgroundId(WorldMapSectionType mapSectionType, params int[] exceptVariants)
        {
            var possibleVariants = _sectionPanelPrefabs
                .Where(x => x.WorldMapSectionType == mapSectionType)
                .ToList();
            var result = new List<int>();
            // Indices count within the filtered list, not within _sectionPanelPrefabs, so the
            // exclusions must use the same per-type numbering.
            for (int i = 0; i < possibleVariants.Count; i++)
            {
                if (exceptVariants.Contains(i))
                    continue;

                result.Add(i);
            }

            return result.GetRandomElement();
        }

        public WorldMapSectionPanel CreateSectionPanel(WorldMapSection worldMapSection)
        {
            var prefabs = _sectionPanelPrefabs.Where(x => x.WorldMapSectionType == worldMapSection.Type).ToList();
            // VariantNumber must lie inside the per-type list, or indexing throws.
            var prefab = prefabs[worldMapSection.VariantNumber];
            var new_section = Instantiate(prefab);
            new_section.Init(worldMapSection);
            return new_section;
        }

        public WorldMapFarmRaidButton CreateFarmRaidButton()
        {
            var new_button = Instantiate(_worldMapFarmRaidButtonPrefab);
            return new_button;
        }

        public WorldMapRaidButton CreateRaidButton()
        {
            var new_button = Instantiate(_worldMapRaidButtonPrefab);
            return new_button;
        }

        public WorldMapRewardButton CreateRewardButton()
        {
            var new_button = Instantiate(_worldMapRewardButtonPrefab);
            return new_button;
        }

        public WorldMapStorylinePanel CreateStorylineButton()
        {
            var new_button = Instantiate(_worldMapStorylinePanelPrefab);
            return new_button;
        }

        public RectTransform CreateTrackPoints()
        {
            return Instantiate(_trackPointsPrefab);
        }
    }
}
