namespace AlvoRo
{
    /// <summary>
    /// Read by name from the Monsters and Abilities settings.
    /// </summary>
    public enum AbilityType
    {
        Poisonous,
        Armored,
        Jinking,
        Ambusher,
        DoubleShell,
        AllyDamageBuffer,
        HealAllies,
        RessurectAllies,
        SpawnMinions,
        FreezeWeapon,
        HeroLifeStealer
    }
}
