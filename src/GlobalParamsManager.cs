/*
 * Read-only global numbers loaded from JSON settings: heal and antidote terminal costs, plus the
 * farm reward item, up and down amounts and minimum level, with JsonProperty letting the
 * deserializer fill the private setters.
 */
using Newtonsoft.Json;

namespace AlvoRo
{
    public class GlobalParamsManager : SingletonSettings<GlobalParamsManager>
    {
        [JsonProperty]
        public int HealTerminalCost { get; private set; }
        
        [JsonProperty]
        public int AntidoteTerminalCost { get; private set; }
        
        [JsonProperty]
        public ItemType FarmWinRewardItemId { get; private set; }
        
        [JsonProperty]
        public int FarmWinUp { get; private set; }
        
        [JsonProperty]
        public int FarmFailDown { get; private set; }
        
        [JsonProperty]
        public int FarmMinLevel { get; private set; }
    }
}
