namespace AlvoRo
{
    /// <summary>
    /// Saved by name; one kind per weapon group, Melee for axes.
    /// </summary>
    public enum AmmoType
    {
        None,
        Melee,
        Pistol,
        Shotgun,
        Rifle,
        Plasmagun,
        Chainsaw,
        Chaingun,
        RocketLauncher,
        SniperRifle,
        Bfg
    }
}
