namespace AlvoRo
{
    /// <summary>
    /// How many monster panels one attack of a weapon hits.
    /// </summary>
    public enum CoverType
    {
        Single,
        TwoTargets,
        ThreeTargets,
        Area
    }
}
