/*
 * Resets a PointF passed by reference to its default, both coordinates zero.
 */
using System.Drawing;

namespace Plot2014
{
    internal static class StreamTable
    {
        internal static void ProcessPane(ref PointF v) => v = default(PointF);
    }
}
