using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlvoRo
{
    /// <summary>
    /// One mercenary of the Mercenaries settings. Health, AxeDamage and SkillValue give one value
    /// per level, from level 1.
    /// </summary>
    public class MercenarySettings
    {
        [JsonProperty] public MercenaryType Type { get; private set; }

        [JsonProperty] public string Id { get; private set; }

        [JsonProperty] public string SmallIconId { get; private set; }

        [JsonProperty] public bool IsHidden { get; private set; }

        [JsonProperty] public WeaponType StartWeapon { get; private set; }

        [JsonProperty] public int StartAmmo { get; private set; }

        [JsonProperty] public WeaponGroup FavoriteWeapon { get; private set; }

        [JsonProperty] public List<int> Health { get; private set; } = new List<int>();

        [JsonProperty] public List<int> AxeDamage { get; private set; } = new List<int>();

        [JsonProperty] public List<int> SkillValue { get; private set; } = new List<int>();

        /// <summary>
        /// The skill's cooldown in turns.
        /// </summary>
        [JsonProperty] public int SkillCooldown { get; private set; }
    }
}
