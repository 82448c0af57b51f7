/*
 * Returns a new bool array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class ImageFactory
    {
        internal static bool[] ProcessPane(int v) => new bool[v];
    }
}
