using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// One weapon model of the Weapons settings.
    /// </summary>
    public class WeaponSettings
    {
        [JsonProperty] public WeaponType Type { get; private set; }

        [JsonProperty] public AmmoType AmmoType { get; private set; }

        [JsonProperty] public int AmmoCapacity { get; private set; }

        [JsonProperty] public int Damage { get; private set; }

        [JsonProperty] public bool EndlessAmmo { get; private set; }

        [JsonProperty] public int SellPrice { get; private set; }

        /// <summary>
        /// Percent chances of a critical hit and of a miss, and the critical damage factor.
        /// </summary>
        [JsonProperty] public int CritChance { get; private set; }

        [JsonProperty] public float CritModifier { get; private set; } = 1.5f;

        [JsonProperty] public int MissChance { get; private set; }

        [JsonProperty] public CoverType Cover { get; private set; }

        /// <summary>
        /// The sprite id, the model's name in lower case.
        /// </summary>
        public string Id => Type.ToString().ToLower();

        public string AmmoId => AmmoType.ToString().ToLower();
    }
}
