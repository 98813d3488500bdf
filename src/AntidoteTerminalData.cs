using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// The chance, 0 to 1, that a story level gets an antidote terminal: the entry of the highest
    /// level not above it.
    /// </summary>
    public class AntidoteTerminalData : SingletonSettings<AntidoteTerminalData>
    {
        [JsonProperty("Chances")] private SortedDictionary<int, float> _chances = new SortedDictionary<int, float>();

        public float this[int levelNumber] => _chances.LastOrDefault(x => x.Key <= levelNumber).Value;
    }
}
