/*
 * Room layout presets by size: small room, corridor, or hall.
 */
namespace AlvoRo
{
	public enum PresetKind
	{
		SmallRoom,
		Corridor,
		Hall
	}
}
