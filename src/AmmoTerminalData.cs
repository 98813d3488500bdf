using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// What an ammo terminal sells for each ammo item.
    /// </summary>
    public class AmmoTerminalData : SingletonSettings<AmmoTerminalData>
    {
        [JsonProperty("Packs")] private Dictionary<ItemType, AmmoPack> _packs = new Dictionary<ItemType, AmmoPack>();

        public AmmoPack this[ItemType ammoItem] => _packs[ammoItem];
    }
}
