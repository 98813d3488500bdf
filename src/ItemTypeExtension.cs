using System;

namespace AlvoRo
{
    public static class ItemTypeExtension
    {
        private const string AmmoSuffix = "Ammo";

        /// <summary>
        /// The ammo an ammo item holds, from its name; None for every other item.
        /// </summary>
        public static AmmoType GetAmmoType(this ItemType item)
        {
            var name = item.ToString();
            return name.EndsWith(AmmoSuffix) && Enum.TryParse(name.Substring(0, name.Length - AmmoSuffix.Length), out AmmoType type)
                ? type
                : AmmoType.None;
        }
    }
}
