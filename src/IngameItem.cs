using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// An item of the Items settings: its kind and its value (heal, credits, rounds or antidotes).
    /// </summary>
    public class IngameItem
    {
        [JsonProperty] public ItemType Type { get; private set; }

        [JsonProperty] public ItemKind Kind { get; private set; }

        [JsonProperty] public int Value { get; private set; }

        /// <summary>
        /// The chance weight of the item among random loot; 0 keeps it out.
        /// </summary>
        [JsonProperty] public int LootWeight { get; private set; }

        [JsonProperty("Particles")] private int _particles = 1;

        public AmmoType GetAmmoType() => Type.GetAmmoType();

        /// <summary>
        /// How many icons fly when the item is taken.
        /// </summary>
        public int GetParticles() => _particles;

        public static ItemKind GetItemKind(ItemType type) => SingletonSettings<Items>.Instance[type].Kind;
    }
}
