/*
 * Checks content built from settings and random state: raid generation, the room map, world map
 * sections and locations, and the tools that edit presets and world map settings. Each test boots
 * a fresh host first, so the singletons it reads are loaded. Several tests boot again, dispose or
 * destroy an instance partway through to check what carries over between launches and what is
 * drawn anew. The settings editor test writes the settings file back to its original text
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using Xunit;

namespace Game.Tests
{
    public class GenerationTests : HostTest
    {
        [Fact]
        public void GeneratedMapIsWholeWithOneStartAndOneFinish()
        {
            Boot();
            // A fixed seed for Unity's random state makes the generated map repeatable.
            UnityEngine.Random.InitState(1);
            RaidData raid = RaidData.Generate(false);
            var map = new Map(ShellFormer.Instance, raid);
            var objects = new List<Explorable>();
            var contents = new Dictionary<int, (ContentType type, string id)>();
            // Handlers are attached before Generate so that every object and content piece is
            // recorded. Dictionary.Add throws on a repeated id, so each room may carry only one
            // piece of content, and an ambush is stored with its monster count as its id string.
            map.Splitter.OnMapObjectCreated += objects.Add;
            map.Content.OnContentAdded += (id, type, contentId) => contents.Add(id, (type, contentId));
            map.Content.OnAmbushAdded += (id, monsters) => contents.Add(id, (ContentType.Ambush, monsters.Count.ToString()));

            map.Generate();

            Assert.Single(contents.Values, c => c.type == ContentType.Start);
            Assert.Single(contents.Values, c => c.type == ContentType.Finish);
            int start = contents.Single(c => c.Value.type == ContentType.Start).Key;
            var reached = new HashSet<int>();
            // A breadth-first walk from the start room along ObjectsForOpenning; when reached.Add
            // returns false the room was already seen, so cycles in the map cannot loop forever.
            var queue = new Queue<Explorable>(new[] { map.Splitter.GetObject(start) });
            while (queue.Count > 0)
            {
                Explorable room = queue.Dequeue();
                if (reached.Add(room.Id))
                {
                    foreach (Explorable next in room.ObjectsForOpenning)
                    {
                        queue.Enqueue(next);
                    }
                }
            }

            // Every created object and every content id must be reachable from the start.
            Assert.All(objects, o => Assert.Contains(o.Id, reached));
            Assert.All(contents.Keys, id => Assert.Contains(id, reached));
            Location location = raid.CurrentLocation;
            foreach ((ContentType type, string id) in contents.Values)
            {
                if (type == ContentType.Item)
                {
                    // Item content ids are ItemType names, which Enum.Parse turns back into
                    // values, and each one must appear in the location's ItemsOnMap.
                    Assert.Contains((ItemType)System.Enum.Parse(typeof(ItemType), id), location.ItemsOnMap.Keys);
                }
            }

            // There is one content entry per room, and the ambush sizes sum to the raid's monster
            // count.
            Assert.Equal(contents.Count, raid.RoomsCount);
            Assert.Equal(contents.Values.Where(c => c.type == ContentType.Ambush).Sum(c => int.Parse(c.id)), raid.MonstersCount);
        }
    

        [Fact]
        public void StoryAndFarmRaidsTakeTheirLevelLocationAndUnlockedMonsters()
        {
            Boot();
            RaidData first = RaidData.GenerateFirstRaid();
            // A first raid is level 1 at location 1 with no map event, led by the Trooper at full
            // health.
            Assert.Equal(1, PlayerProgressManager.Instance.CurrentRaidId);
            Assert.Equal(1, first.LevelNumber);
            Assert.Equal(1, first.CurrentLocation.Id);
            Assert.Equal(MapEvent.Empty, first.CurrentMapEvent);
            Assert.Same(Mercenaries.Instance[MercenaryType.Trooper], first.CurrentMerc);
            Assert.Equal(first.CurrentMerc.Health, first.CurrentAvatar.MaxHealth);

            // CurrentRaidId drives a story raid: 40 gives level 40 in location 2.
            PlayerProgressManager.Instance.CurrentRaidId = 40;
            RaidData story = RaidData.Generate(false);
            Assert.False(story.IsFarm);
            Assert.Equal(40, story.LevelNumber);
            Assert.Equal(2, story.CurrentLocation.Id);
            // A locked monster stays out of generated raids until Unlock adds it to the pool for
            // the next one.
            Assert.DoesNotContain(story.Monsters.Keys, m => m.Type == MonsterType.GhoulArmored);
            Monsters.Instance.Unlock(MonsterType.GhoulArmored);
            Assert.Contains(RaidData.Generate(false).Monsters.Keys, m => m.Type == MonsterType.GhoulArmored);

            // A farm raid takes its level from CurrentFarmRaidId and lands in location 1 or 2.
            PlayerProgressManager.Instance.CurrentFarmRaidId = 26;
            RaidData farm = RaidData.Generate(true);
            Assert.True(farm.IsFarm);
            Assert.Equal(26, farm.LevelNumber);
            Assert.Contains(farm.CurrentLocation.Id, new[] { 1, 2 });
            Assert.DoesNotContain(Locations.Instance.GetUnlocked(), l => l.Id == 4);
            // Location 4 is unlocked and the host booted again, and it must still be unlocked.
            Locations.Instance.Unlock(4);
            Boot();
            Assert.Contains(Locations.Instance.GetUnlocked(), l => l.Id == 4);
        }

        [Fact]
        public void EachNewGameDrawsItsOwnWorldMap()
        {
            Boot();
            // Joins each section's variant and direction into one string; after Dispose deletes
            // the data folder and a new boot, the string must differ.
            string first = string.Join(",", WorldMapManager.Instance.Sections.Select(s => (s.VariantNumber, s.DirectionOfImage)));
            Dispose();
            Boot();
            Assert.NotEqual(first, string.Join(",", WorldMapManager.Instance.Sections.Select(s => (s.VariantNumber, s.DirectionOfImage))));
        }

        [Fact]
        public void WorldMapHasANodeForEachSlotInSectionsWithStoryAndRewardNodesAndKeepsIt()
        {
            Boot();
            IList<WorldMapLocation> locations = WorldMapManager.Instance.Locations;
            // Location indexes are exactly 1 through 128 in order. Storyline and reward flags must
            // match the WorldMapSettings ids in the same order, and location 12 offers 3 reward
            // cards.
            Assert.Equal(Enumerable.Range(1, 128), locations.Select(l => l.LocationIndex));
            var storyIds = WorldMapSettings.Instance.StorylineLocations.Select(s => s.Id).ToList();
            var rewardIds = WorldMapSettings.Instance.RewardLocations.Select(s => s.Id).ToList();
            Assert.Equal(storyIds, locations.Where(l => l.IsStoryline).Select(l => l.LocationIndex));
            Assert.Equal(rewardIds, locations.Where(l => l.IsReward).Select(l => l.LocationIndex));
            Assert.Equal(3, locations.Single(l => l.LocationIndex == 12).RewardLocationSettings.Cards.Count);

            var sections = WorldMapManager.Instance.Sections.ToList();
            // Sections are numbered 0 to LastSectionIndex, and the types at 0, 20, 40, 50 and the
            // last index fix where the regions change.
            Assert.Equal(Enumerable.Range(0, WorldMapSettings.LastSectionIndex + 1), sections.Select(s => s.SectionIndex));
            Assert.Equal(WorldMapSectionType.End, sections.Last().Type);
            Assert.Equal(WorldMapSectionType.Desert, sections[0].Type);
            Assert.Equal(WorldMapSectionType.DesertAndVulcanic, sections[20].Type);
            Assert.Equal(WorldMapSectionType.NightAndVulcanic, sections[40].Type);
            Assert.Equal(WorldMapSectionType.Night, sections[50].Type);

            var layout = sections.Select(s => (s.Type, s.VariantNumber, s.DirectionOfImage)).ToList();
            // Only the WorldMapData instance is destroyed and the data folder stays, so the next
            // boot must rebuild the same layout.
            WorldMapData.DestroyInstance();
            Boot();
            Assert.Equal(layout, WorldMapManager.Instance.Sections.Select(s => (s.Type, s.VariantNumber, s.DirectionOfImage)).ToList());
        }

        [Fact]
        public void PresetGridEditsKeepTheGrid()
        {
            Boot();
            var preset = new UnityEngine.GameObject("preset").AddComponent<PresetPrefab>();
            // A new preset is 4 by 4. Switch turned cell (1,1) into 1 and turned a cell holding 1
            // into Preset.Filler.
            Assert.Equal((4, 4), (preset.Width, preset.Height));
            preset.Switch(1, 1);
            Assert.Equal(1, preset[1, 1]);
            preset[2, 2] = 1;
            preset.Switch(2, 2);
            Assert.Equal(Preset.Filler, preset[2, 2]);

            // Adding a top row and a left column shifts every cell by one on both axes, so the 1
            // moves to (2,2) and the Filler to (3,3); removing them shifts both back.
            preset.AddRowTop();
            preset.AddColumnLeft();
            Assert.Equal((5, 5), (preset.Width, preset.Height));
            Assert.Equal(1, preset[2, 2]);
            Assert.Equal(Preset.Filler, preset[3, 3]);
            preset.RemoveRowTop();
            preset.RemoveColumnLeft();
            Assert.Equal(1, preset[1, 1]);
            Assert.Equal(Preset.Filler, preset.Body[2, 2]);
        }
    

        [Fact]
        public void WorldMapSettingsEditorSavesWhatItLoaded()
        {
            Boot();
            // The test rewrites the real settings file under Application.dataPath, so it reads the
            // text first and writes it back in finally, even if an assertion fails.
            string file = UnityEngine.Application.dataPath + "/Resources/Settings/WorldMapSettings.json";
            string original = System.IO.File.ReadAllText(file);
            var editor = new UnityEngine.GameObject("editor").AddComponent<WorldMapSettingsEditor>();
            try
            {
                // Loads and saves with no edits; the compared fields are the reward ids, each
                // reward's first card id, the storyline count and the chance to invert direction.
                editor.LoadInstance();
                editor.SaveInstance();
                var saved = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file));
                var shipped = Newtonsoft.Json.Linq.JObject.Parse(original);
                Assert.Equal(shipped["RewardLocations"].Select(r => (int)r["Id"]), saved["RewardLocations"].Select(r => (int)r["Id"]));
                Assert.Equal(shipped["RewardLocations"].Select(r => (string)r["Cards"][0]["Id"]), saved["RewardLocations"].Select(r => (string)r["Cards"][0]["Id"]));
                Assert.Equal(shipped["StorylineLocations"].Count(), saved["StorylineLocations"].Count());
                Assert.Equal((int)shipped["SectionChanceToInvertDirection"], (int)saved["SectionChanceToInvertDirection"]);
            }
            finally
            {
                System.IO.File.WriteAllText(file, original);
            }
        }
    }
}
