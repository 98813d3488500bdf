/*
 * Which way a section's background picture runs; RightToLeft is the inverted one.
 */
namespace AlvoRo
{
    public enum WorldMapDirection
    {
        LeftToRight,
        RightToLeft
    }
}
