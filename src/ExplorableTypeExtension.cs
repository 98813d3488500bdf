/*
 * Classifies ExplorableType values by testing group flags such as Corridors or Halls with
 * EnumExtension.HasFlag. It also flips corridor orientation, maps types to a preset kind and to
 * one-character symbols, and whitelists the type codes that Preset.FixType rewrites.
 */
namespace AlvoRo {
    public static class ExplorableTypeExtension {
        public static bool IsSmallRoom(this ExplorableType input) {
            return EnumExtension.HasFlag(input, ExplorableType.SmallRooms);
        }

        public static bool IsCorridor(this ExplorableType input) {
            return EnumExtension.HasFlag(input, ExplorableType.Corridors);
        }

        public static bool IsJunction(this ExplorableType input) {
            return EnumExtension.HasFlag(input, ExplorableType.Junctions);
        }

        public static bool IsHall(this ExplorableType input) {
            return EnumExtension.HasFlag(input, ExplorableType.Halls);
        }

        public static bool IsSingleHall(this ExplorableType input) {
            // MegaHall carries the Halls flag but is excluded here.
            return EnumExtension.HasFlag(input, ExplorableType.Halls) && input != ExplorableType.MegaHall;
        }

        public static bool IsVertical(this ExplorableType input) {
            return EnumExtension.HasFlag(input, ExplorableType.Vertical);
        }

        public static ExplorableType Rotate(this ExplorableType input) {
            // XOR with both orientation flags flips each one; a corridor with exactly one of them
            // set ends up with the other. Non-corridors come back unchanged, so rooms and halls
            // keep their type when a preset is rotated.
            return input.IsCorridor() ? input ^ (ExplorableType.Horizontal | ExplorableType.Vertical) : input;
        }

        public static PresetKind GetKind(this ExplorableType input) {
            // Halls is tested before Corridors, so a type in both groups counts as a hall.
            // Anything in neither group, junctions included, falls through to SmallRoom.
            if (EnumExtension.HasFlag(input, ExplorableType.Halls))
                return PresetKind.Hall;
            if (EnumExtension.HasFlag(input, ExplorableType.Corridors))
                return PresetKind.Corridor;
            return PresetKind.SmallRoom;
        }

        public static string GetSimpleType(this ExplorableType input) {
            // The three corridor widths of one orientation share one symbol. Any type not listed,
            // such as a group mask, prints as a space.
            switch (input) {
                case ExplorableType.Room:
                    return "1";
                case ExplorableType.SemiHall:
                    return "2";
                case ExplorableType.Hall:
                    return "3";
                case ExplorableType.CenterHall:
                    return "4";
                case ExplorableType.RombHall:
                    return "5";
                case ExplorableType.MegaHall:
                    return "6";

                case ExplorableType.WideLittleCorridorHoriz:
                case ExplorableType.WideSmallCorridorHoriz:
                case ExplorableType.WideLargeCorridorHoriz:
                    return "-";

                case ExplorableType.WideLittleCorridorVert:
                case ExplorableType.WideSmallCorridorVert:
                case ExplorableType.WideLargeCorridorVert:
                    return "|";

                case ExplorableType.JunctionHoriz:
                    return "=";
                case ExplorableType.JunctionVert:
                    return "I";

                case ExplorableType.InnerRoom:
                    return "0";
            }
            return " ";
        }

        public static bool IsProper(this ExplorableType input) {
            // Lists every type that GetSimpleType names except InnerRoom.
            switch (input) {
                case ExplorableType.Room:
                case ExplorableType.Hall:
                case ExplorableType.RombHall:
                case ExplorableType.CenterHall:
                case ExplorableType.SemiHall:
                case ExplorableType.MegaHall:

                case ExplorableType.JunctionHoriz:
                case ExplorableType.JunctionVert:

                case ExplorableType.WideLittleCorridorHoriz:
                case ExplorableType.WideSmallCorridorHoriz:
                case ExplorableType.WideLargeCorridorHoriz:
                case ExplorableType.WideLittleCorridorVert:
                case ExplorableType.WideSmallCorridorVert:
                case ExplorableType.WideLargeCorridorVert:

                    return true;
            }
            return false;
        }
    }
}
