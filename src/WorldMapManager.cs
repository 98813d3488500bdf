/*
 * LoadData reuses the layout stored by WorldMapData and generates and saves a new one only when
 * none is stored, so later runs see the same map. Generate reads WorldMapSettings and
 * WorldMapFactory through their instances, so both must be loaded before this singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Builds the world map from WorldMapSettings, once per game: two nodes to each section's two
    /// slots, those beyond LastNodeIndex kept hidden, and the sections' biomes. Each biome covers the
    /// sections from its start to its end index; where it ends, the transition to the next biome's
    /// type takes the section.
    /// </summary>
    public class WorldMapManager : Singleton<WorldMapManager>
    {
        private WorldMapData _data;

        public IList<WorldMapLocation> Locations => _data.Locations;

        public IEnumerable<WorldMapSection> Sections => _data.Sections;

        protected override void LoadData()
        {
            _data = WorldMapData.Load();
            if (_data == null)
            {
                _data = Generate();
                _data.Save();
            }
        }

        private static WorldMapData Generate()
        {
            var settings = SingletonSettings<WorldMapSettings>.Instance;
            var data = new WorldMapData();
            // Locations are numbered from 1, two per section. With a LastSectionIndex of 9 that
            // gives 20 locations, numbered 1 to 20.
            for (int i = 1; i <= (WorldMapSettings.LastSectionIndex + 1) * 2; i++)
            {
                data.Locations.Add(new WorldMapLocation { LocationIndex = i });
            }

            var biomes = settings.Biomes.OrderBy(x => x.AtStorylineStartIndex).ToList();
            // A location id is mapped to its section by integer halving, so ids 4 and 5 both give
            // section 2.
            var storylineSections = new HashSet<int>(settings.StorylineLocations.Select(x => x.Id / 2));
            WorldMapSection previous = null;
            for (int index = 0; index <= WorldMapSettings.LastSectionIndex; index++)
            {
                // End is the fallback type. Any section that no biome covers keeps it, and so does
                // the last section in every case.
                var section = new WorldMapSection { SectionIndex = index, Type = WorldMapSectionType.End };
                var chance = storylineSections.Contains(index) ? settings.SectionChanceToInvertDirectionAtStoryline : settings.SectionChanceToInvertDirection;
                // Random.Range with ints excludes 100, so chance is a percentage: with 30, the
                // draws 0 to 29 out of the 100 possible invert the picture.
                section.DirectionOfImage = Random.Range(0, 100) < chance ? WorldMapDirection.RightToLeft : WorldMapDirection.LeftToRight;

                // Biomes are sorted by start index, so where ranges overlap the biome that starts
                // earliest wins.
                var biomeIndex = biomes.FindIndex(x => index >= x.AtStorylineStartIndex && index <= x.AtStorylineEndIndex);
                if (index < WorldMapSettings.LastSectionIndex && biomeIndex >= 0)
                {
                    var biome = biomes[biomeIndex];
                    section.Type = biome.Type;
                    var next = biomes.ElementAtOrDefault(biomeIndex + 1);
                    // A transition is used only at a biome's last section and only if another
                    // biome follows. It is the first transition leading to the next biome's type,
                    // and its own type and fixed facing override the random ones.
                    SectionalTransition transition = next == null || index != biome.AtStorylineEndIndex
                        ? null
                        : biome.Transitions.FirstOrDefault(x => x.NextSectionType == next.Type);
                    if (transition != null)
                    {
                        section.Type = transition.SectionType;
                        section.DirectionOfImage = transition.DirectionOfImage == DirectionOfImage.Left
                            ? WorldMapDirection.LeftToRight
                            : WorldMapDirection.RightToLeft;
                    }
                }

                // When this section has the same type as the one before, the previous picture is
                // excluded so that neighbouring sections differ.
                int[] except = previous != null && previous.Type == section.Type ? new[] { previous.VariantNumber } : new int[0];
                section.VariantNumber = WorldMapFactory.Instance.GetRandomBackgroundId(section.Type, except);
                data.Sections.Add(section);
                previous = section;
            }

            return data;
        }
    }
}
