/*
 * Ability settings, read from JSON under "Abilities" and looked up by type through the indexer.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlvoRo
{
    public class Abilities : SingletonSettings<Abilities>
    {
        [JsonProperty("Abilities")] private List<AbilitySettings> _abilities = new List<AbilitySettings>();

        /// <summary>
        /// First throws when no entry has the type; when several do, the earliest wins.
        /// </summary>
        public AbilitySettings this[AbilityType type] => _abilities.First(x => x.Type == type);
    }
}
