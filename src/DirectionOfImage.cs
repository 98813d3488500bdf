namespace AlvoRo
{
    /// <summary>
    /// Default is the left portrait and Inverted the right one; Left and Right name the same sides.
    /// </summary>
    public enum DirectionOfImage
    {
        Default = 0,
        Inverted = 1,
        Left = Default,
        Right = Inverted
    }
}
