/*
 * World map section biomes, including mixed ones; End follows the last biome.
 */
namespace AlvoRo
{
	public enum WorldMapSectionType
	{
		Desert,
		Vulcanic,
		Night,
		NightAndDesert,
		DesertAndVulcanic,
		NightAndVulcanic,
		End
	}
}
