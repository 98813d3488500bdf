/*
 * One ability's settings entry: its type, icon name and description id, set only from JSON.
 */
using Newtonsoft.Json;

namespace AlvoRo
{
    public class AbilitySettings
    {
        [JsonProperty] public AbilityType Type { get; private set; }

        [JsonProperty] public string Icon { get; private set; }

        [JsonProperty] public string DescriptionId { get; private set; }
    }
}
