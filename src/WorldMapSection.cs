namespace AlvoRo
{
    /// <summary>
    /// One background section of the world map: its biome, which picture of that biome, and which
    /// way the picture faces.
    /// </summary>
    public class WorldMapSection
    {
        public int SectionIndex;
        public WorldMapSectionType Type;
        public int VariantNumber;
        public WorldMapDirection DirectionOfImage;
    }
}
