/*
 * Resets a ClipperLib DoublePoint passed by reference to its default value.
 */
using TeltaZo.ClipperLib;

namespace Plot2014
{
    internal static class GroupProvider
    {
        internal static void ProcessPane(ref DoublePoint v) => v = default(DoublePoint);
    }
}
