/*
 * Represents one placed map object. Its position is the anchor passed in plus the settings' local
 * offset, and its size comes from the settings. ObjectsForOpenning gathers the objects linked to
 * it. ParentId stays -1 unless DetailSplitter creates the object as an inner room of a parent.
 */
using System.Collections.Generic;

namespace AlvoRo {
    public class Explorable {
        public readonly int Id;
        public readonly int ParentId;
        public readonly ExplorableType Type;
        public readonly int X;
        public readonly int Y;
        public readonly int Width;
        public readonly int Height;
        public readonly List<Explorable> ObjectsForOpenning;
        public readonly ExplorableSettings Settings;
        public Explorable(int id, ExplorableType type, ExplorableSettings settings, int x, int y, int parentId = -1) {
            Id = id;
            Type = type;
            X = settings.LocalX + x;
            Y = settings.LocalY + y;
            Width = settings.Width;
            Height = settings.Height;
            ObjectsForOpenning = new List<Explorable>();
            ParentId = parentId;
            Settings = settings;
        }

        public override string ToString() {
            return Type.ToString();
        }

    }
}
