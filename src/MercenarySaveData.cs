using System.Collections.Generic;

namespace AlvoRo
{
    /// <summary>
    /// What is saved of one mercenary: its progress, perk levels and equipped weapon.
    /// </summary>
    public class MercenarySaveData
    {
        public MercenaryType Type;
        public int Level;
        public bool IsUnlocked;
        public bool IsHidden;
        public bool ShowLevelUp;
        public WeaponType MainWeapon;
        public Dictionary<PerkType, int> Perks = new Dictionary<PerkType, int>();
    }
}
