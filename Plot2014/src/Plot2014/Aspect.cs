/*
 * Resets a ClipperLib IntPoint passed by reference to its default value.
 */
using TeltaZo.ClipperLib;

namespace Plot2014
{
    internal static class Aspect
    {
        internal static void ProcessPane(ref IntPoint v) => v = default(IntPoint);
    }
}
