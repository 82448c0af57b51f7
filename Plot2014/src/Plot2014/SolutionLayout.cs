/*
 * Resets a PolyBoolCS Intersection passed by reference to its default value.
 */
using PolyBoolCS;

namespace Plot2014
{
    internal static class SolutionLayout
    {
        internal static void ProcessPane(ref Intersection v) => v = default(Intersection);
    }
}
