/*
 * Holds every perk's settings, read from the JSON "Perks" list.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlvoRo
{
    public class Perks : SingletonSettings<Perks>
    {
        [JsonProperty("Perks")] private List<PerkSettings> _perks = new List<PerkSettings>();

        public IEnumerable<PerkSettings> All => _perks;

        /// <summary>
        /// First throws when no settings exist for the type.
        /// </summary>
        public PerkSettings this[PerkType type] => _perks.First(x => x.Type == type);
    }
}
