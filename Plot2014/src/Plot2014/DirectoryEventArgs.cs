/*
 * Returns a new uint array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class DirectoryEventArgs
    {
        internal static uint[] ProcessPane(int v) => new uint[v];
    }
}
