/*
 * Mercenary kinds; each kind's name plus "Axe" must name a WeaponType.
 */
namespace AlvoRo
{
    public enum MercenaryType
    {
        None,
        Trooper,
        Scout,
        Medic,
        Sniper,
        Commandos,
        DeltaScout,
        HellStriker,
        Deltasquad
    }
}
