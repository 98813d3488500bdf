namespace AlvoRo
{
    /// <summary>
    /// A raid's modifier; Empty is no event.
    /// </summary>
    public enum MapEvent
    {
        Empty,
        Carnage,
        Boxes,
        ToxicGas,
        SuperArmor
    }
}
