/*
 * Returns a new char array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class IconService
    {
        internal static char[] ProcessPane(int v) => new char[v];
    }
}
