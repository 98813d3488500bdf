/*
 * Instantiates world map pieces from serialized prefabs through a static Instance, which is
 * assigned in Awake so the most recently awakened factory wins. Section panel prefabs are filtered
 * by section type. A variant number is the index within that filtered list, both when
 * GetRandomBackgroundId picks one and when CreateSectionPanel uses it. The other Create methods
 * return unparented copies for the caller to place.
 */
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
        /// Returns an index into the prefabs of the given type, skipping the excluded indices: with
        /// three prefabs of the type and exceptVariants {1}, the result is 0 or 2.
        /// </summary>
        public int GetRandomBackgroundId(WorldMapSectionType mapSectionType, params int[] exceptVariants)
        {
            var possibleVariants = _sectionPanelPrefabs
                .Where(x => x.WorldMapSectionType == mapSectionType)
                .ToList();
            var result = new List<int>();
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
            // Order within _sectionPanelPrefabs decides which prefab a variant number selects; a
            // number at or beyond the filtered count makes the List indexer throw
            // ArgumentOutOfRangeException.
            var prefab = prefabs[worldMapSection.VariantNumber];
            var section = Instantiate(prefab);
            section.Init(worldMapSection);
            return section;
        }

        public WorldMapFarmRaidButton CreateFarmRaidButton()
        {
            return Instantiate(_worldMapFarmRaidButtonPrefab);
        }

        public WorldMapRaidButton CreateRaidButton()
        {
            return Instantiate(_worldMapRaidButtonPrefab);
        }

        public WorldMapRewardButton CreateRewardButton()
        {
            return Instantiate(_worldMapRewardButtonPrefab);
        }

        public WorldMapStorylinePanel CreateStorylineButton()
        {
            return Instantiate(_worldMapStorylinePanelPrefab);
        }

        public RectTransform CreateTrackPoints()
        {
            return Instantiate(_trackPointsPrefab);
        }
    }
}
