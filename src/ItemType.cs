namespace AlvoRo
{
    /// <summary>
    /// Ammo items are named after their AmmoType with the suffix Ammo.
    /// </summary>
    public enum ItemType
    {
        None,
        Medkit,
        AntidoteSmall,
        AntidoteMedium,
        CreditsSmallPack,
        CreditsMediumPack,
        CreditsLargePack,
        Goldbox,
        PistolAmmo,
        ShotgunAmmo,
        RifleAmmo,
        PlasmagunAmmo,
        ChainsawAmmo,
        ChaingunAmmo,
        RocketLauncherAmmo,
        SniperRifleAmmo,
        BfgAmmo
    }
}
