using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// A raid location of the Locations settings. Story raids from FromLevel on take place here
    /// until the next location's FromLevel. The tables are weights: the items that monsters drop
    /// and that lie on the map, the room contents ("monsters", "boxes", "items", "corpses"), and the
    /// monsters. Chances are percents.
    /// </summary>
    public class Location
    {
        [JsonProperty] public int Id { get; private set; }

        [JsonProperty] public int FromLevel { get; private set; }

        [JsonProperty] public int MinRooms { get; private set; }

        [JsonProperty] public int MaxRooms { get; private set; }

        [JsonProperty] public int AmmoTerminalChance { get; private set; }

        [JsonProperty] public int HealTerminalChance { get; private set; }

        [JsonProperty] public int GoldboxChance { get; private set; }

        [JsonProperty] public int MapEventChance { get; private set; }

        [JsonProperty] public int MinMonstersInRoom { get; private set; }

        [JsonProperty] public int MaxMonstersInRoom { get; private set; }

        [JsonProperty] public Dictionary<ItemType, int> ItemsOnMonsters { get; private set; } = new Dictionary<ItemType, int>();

        [JsonProperty] public Dictionary<ItemType, int> ItemsOnMap { get; private set; } = new Dictionary<ItemType, int>();

        [JsonProperty] public Dictionary<string, int> Content { get; private set; } = new Dictionary<string, int>();

        [JsonProperty] public Dictionary<MonsterType, int> Monsters { get; private set; } = new Dictionary<MonsterType, int>();
    }
}
