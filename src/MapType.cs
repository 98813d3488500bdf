/*
 * Map layout kinds; Normal is the first value and so the default.
 */
namespace AlvoRo
{
    public enum MapType
    {
        Normal,
        BigRooms,
        BigRoomsWorld,
        CorridorWorld
    }
}
