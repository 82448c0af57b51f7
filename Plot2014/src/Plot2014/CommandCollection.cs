/*
 * Returns a new PolyBoolCS Point array of length v; negative v throws OverflowException.
 */
using PolyBoolCS;

namespace Plot2014
{
    internal static class CommandCollection
    {
        internal static Point[] ProcessPane(int v) => new Point[v];
    }
}
