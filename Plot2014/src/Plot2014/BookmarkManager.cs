/*
 * Returns a new System.Drawing.Point array of length v; negative v throws OverflowException.
 */
using System.Drawing;

namespace Plot2014
{
    internal static class BookmarkManager
    {
        internal static Point[] ProcessPane(int v) => new Point[v];
    }
}
