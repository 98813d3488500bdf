using System;

namespace AlvoRo
{
    /// <summary>
    /// A concrete type is a number from 2 up with its group flags. The values are written as cell
    /// codes into the map canvases, where 1 means a filled cell of no type yet, so none is 1.
    /// Horizontal and vertical corridors differ only in those two bits.
    /// </summary>
    [Flags]
    public enum ExplorableType
    {
        SmallRooms = 1 << 4,
        Halls = 1 << 5,
        Corridors = 1 << 6,
        Junctions = 1 << 7,
        Horizontal = 1 << 8,
        Vertical = 1 << 9,

        InnerRoom = 2,
        Room = SmallRooms | 2,

        SemiHall = Halls | 2,
        Hall = Halls | 3,
        CenterHall = Halls | 4,
        RombHall = Halls | 5,
        MegaHall = Halls | 6,

        WideLittleCorridorHoriz = Corridors | Horizontal | 2,
        WideSmallCorridorHoriz = Corridors | Horizontal | 3,
        WideLargeCorridorHoriz = Corridors | Horizontal | 4,
        WideLittleCorridorVert = Corridors | Vertical | 2,
        WideSmallCorridorVert = Corridors | Vertical | 3,
        WideLargeCorridorVert = Corridors | Vertical | 4,

        JunctionHoriz = Junctions | Horizontal | 2,
        JunctionVert = Junctions | Vertical | 2
    }
}
