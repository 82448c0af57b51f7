/*
 * Returns a new PointF array of length v; a negative v throws OverflowException.
 */
using System.Drawing;

namespace Plot2014
{
    internal static class EmulatorSet
    {
        internal static PointF[] ProcessPane(int v) => new PointF[v];
    }
}
