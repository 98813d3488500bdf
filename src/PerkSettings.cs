using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// A perk's price for each next level, and its value at each level from 0.
    /// </summary>
    public class PerkSettings
    {
        [JsonProperty] public PerkType Type { get; private set; }

        [JsonProperty] public List<int> Costs { get; private set; } = new List<int>();

        [JsonProperty] public List<int> Values { get; private set; } = new List<int>();
    }
}
