/*
 * Marks a pair of cells; IsVertical is true exactly when the two Y values differ, as for (3,4) and
 * (3,5).
 */
namespace AlvoRo
{
    public class JunctionPoint
    {
        public readonly int X1;
        public readonly int Y1;
        public readonly int X2;
        public readonly int Y2;
        public readonly bool IsVertical;

        public JunctionPoint(int x1, int y1, int x2, int y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
            IsVertical = Y1 != Y2;
        }
    }
}
