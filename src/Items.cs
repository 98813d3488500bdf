/*
 * Holds the item settings and finds items by type, type name or ammo kind; each lookup takes the
 * first match and throws when none matches. Ammo is picked uniformly, loot through DropManager by
 * LootWeight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlvoRo
{
    public class Items : SingletonSettings<Items>
    {
        [JsonProperty("Items")] private List<IngameItem> _items = new List<IngameItem>();

        /// <summary>
        /// The items that the spaceship brings back from exploring, by its level.
        /// </summary>
        [JsonProperty("Exploration")] private Dictionary<int, List<ItemType>> _exploration = new Dictionary<int, List<ItemType>>();

        public IngameItem this[ItemType type] => _items.First(x => x.Type == type);

        /// <summary>
        /// The name must match an ItemType member exactly, case included, or Enum.Parse throws.
        /// </summary>
        public IngameItem this[string type] => this[(ItemType)Enum.Parse(typeof(ItemType), type)];

        public IngameItem GetItemByAmmoType(AmmoType ammoType) => _items.First(x => x.Kind == ItemKind.Ammo && x.GetAmmoType() == ammoType);

        public IngameItem GetRandomAmmo() => _items.Where(x => x.Kind == ItemKind.Ammo).ToList().GetRandomElement();

        public IngameItem GetRandomLootItem() => DropManager<IngameItem>.GenerateDrop(_items.Where(x => x.LootWeight > 0).ToList(), x => x.LootWeight);

        /// <summary>
        /// A level with no entry gives an empty list, not null.
        /// </summary>
        public List<IngameItem> GetExplorationItems(int spaceshipLevel) =>
            _exploration.TryGetValue(spaceshipLevel, out List<ItemType> types) ? types.Select(x => this[x]).ToList() : new List<IngameItem>();
    }
}
