/*
 * Kinds of perk: extra health, a weapon bonus, or a skill cooldown change.
 */
namespace AlvoRo
{
    public enum PerkType
    {
        Health,
        WeaponBonus,
        SkillCooldown
    }
}
