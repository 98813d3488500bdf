using System.Linq;
using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// One node of the world map, the raid of that number; reward and storyline nodes carry their
    /// settings.
    /// </summary>
    public class WorldMapLocation
    {
        public int LocationIndex;

        [JsonIgnore]
        public RewardLocationSettings RewardLocationSettings =>
            SingletonSettings<WorldMapSettings>.Instance.RewardLocations.FirstOrDefault(x => x.Id == LocationIndex);

        [JsonIgnore]
        public StorylineLocationSettings StorylineLocationSettings =>
            SingletonSettings<WorldMapSettings>.Instance.StorylineLocations.FirstOrDefault(x => x.Id == LocationIndex);

        [JsonIgnore] public bool IsReward => RewardLocationSettings != null;

        [JsonIgnore] public bool IsStoryline => StorylineLocationSettings != null;
    }
}
