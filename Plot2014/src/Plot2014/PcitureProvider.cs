/*
 * Resets a ClipperLib IntRect passed by reference to its default value.
 */
using TeltaZo.ClipperLib;

namespace Plot2014
{
    internal static class PcitureProvider
    {
        internal static void ProcessPane(ref IntRect v) => v = default(IntRect);
    }
}
