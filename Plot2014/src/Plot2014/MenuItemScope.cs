/*
 * Returns a new Point3d array of length v; a negative v throws OverflowException.
 */
using TeltaZo;

namespace Plot2014
{
    internal static class MenuItemScope
    {
        internal static Point3d[] ProcessPane(int v) => new Point3d[v];
    }
}
