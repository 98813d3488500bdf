using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// Count rounds of Type, sold for Cost credits.
    /// </summary>
    public class AmmoPack
    {
        [JsonProperty] public AmmoType Type { get; private set; }

        [JsonProperty] public int Count { get; private set; }

        [JsonProperty] public int Cost { get; private set; }
    }
}
