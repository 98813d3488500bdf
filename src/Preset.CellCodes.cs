/*
 * Reserved cell codes for a preset body: empty is zero, while joints and filler are negative.
 */
using UnityEngine;

namespace AlvoRo {
    public partial class Preset {
        public const int EmptyCell = 0;
        public const int JointVert = -1;
        public const int JointHoriz = -2;
        public const int Filler = -3;
    }
}
