/*
 * Resets a List<Point2d> enumerator passed by reference to its default struct value.
 */
using TeltaZo;
using System.Collections.Generic;

namespace Plot2014
{
    internal static class MemoryDesigner
    {
        internal static void ProcessPane(ref List<Point2d>.Enumerator v) => v = default(List<Point2d>.Enumerator);
    }
}
