/*
 * Holds weapon definitions read from the JSON key Weapons and answers lookups by weapon type, type
 * name or ammo type. After loading, it also builds the single Weapon instance used for the cyborg.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    public class Weapons : SingletonSettings<Weapons>
    {
        [JsonProperty("Weapons")] List<WeaponSettings> _weapons = new List<WeaponSettings>();

        [JsonIgnore]
        public Weapon CyborgWeapon { get; private set; }

        [JsonIgnore]
        public WeaponSettings this[WeaponType type]
        {
            get
            {
                return _weapons.First(x => x.Type == type);
            }
        }

        [JsonIgnore]
        public WeaponSettings this[string type]
        {
            get
            {
                return this[(WeaponType) System.Enum.Parse(typeof(WeaponType), type)];
            }
        }

        public WeaponSettings GetDefaultWeapon(AmmoType ammoType)
        {
            // Returns the first listed weapon that uses this ammo type, so list order decides the
            // default; if none matches, First throws InvalidOperationException.
            return _weapons.First(x => x.AmmoType == ammoType);
        }

        protected override void LoadData()
        {
            base.LoadData();
            // Runs after base.LoadData and throws if no CyborgChaingun entry is present.
            CyborgWeapon = new Weapon(this[WeaponType.CyborgChaingun]);
        }
    }
}
