/*
 * Records a preset placed at X, Y with its own copies of the preset's joint lists, so changes to
 * these lists leave the preset's lists untouched. HasFreeJoints reports whether a joint of either
 * orientation is still listed.
 */
using System.Collections.Generic;

namespace AlvoRo
{
    public class InsertedPreset
    {
        public readonly Preset OriginalPreset;
        public readonly List<JunctionPoint> HorizontalJoints;
        public readonly List<JunctionPoint> VerticalJoints;

        public readonly int X;
        public readonly int Y;

        public InsertedPreset(Preset preset, int x, int y)
        {
            OriginalPreset = preset;
            X = x;
            Y = y;
            HorizontalJoints = new List<JunctionPoint>(OriginalPreset.HorizontalJoints);
            VerticalJoints = new List<JunctionPoint>(OriginalPreset.VerticalJoints);
        }

        public bool HasFreeJoints()
        {
            return HorizontalJoints.Count > 0 || VerticalJoints.Count > 0;
        }
    }
}
