/*
 * Maps weapon types to groups by reading a Category attribute on each enum member through
 * reflection, and maps groups to ammo. The shotgun, chaingun and axe checks all go through
 * GetGroup, and GetAmmoType pairs a group with ammo of the same name.
 */
using System.Reflection;

namespace AlvoRo
{
    public static class WeaponTypeExtension
    {
        /// <summary>
        /// The group from the member's Category attribute.
        /// </summary>
        public static WeaponGroup GetGroup(this WeaponType type)
        {
            var category = typeof(WeaponType).GetField(type.ToString()).GetCustomAttribute<Category>();
            // A member without a Category attribute counts as WeaponGroup.None.
            return category == null ? WeaponGroup.None : (WeaponGroup)category.Value;
        }

        public static bool IsShotgun(this WeaponType type) => type.GetGroup() == WeaponGroup.Shotgun;

        public static bool IsChaingun(this WeaponType type) => type.GetGroup() == WeaponGroup.Chaingun;

        public static bool IsAxe(this WeaponType type) => type.GetGroup() == WeaponGroup.Axe;

        /// <summary>
        /// Axes fight in melee; every other group fires the ammo named after it.
        /// </summary>
        public static AmmoType GetAmmoType(this WeaponGroup group)
        {
            switch (group)
            {
                case WeaponGroup.None:
                    return AmmoType.None;
                case WeaponGroup.Axe:
                    return AmmoType.Melee;
                default:
                    // Matches by name, so WeaponGroup.Shotgun becomes AmmoType.Shotgun; each other
                    // group needs a same-named AmmoType member, or Enum.Parse throws an
                    // ArgumentException.
                    return (AmmoType)System.Enum.Parse(typeof(AmmoType), group.ToString());
            }
        }
    }
}
