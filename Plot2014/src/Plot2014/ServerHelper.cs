/*
 * Returns a new int array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class ServerHelper
    {
        internal static int[] ProcessPane(int v) => new int[v];
    }
}
