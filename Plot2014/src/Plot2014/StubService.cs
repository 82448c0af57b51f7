/*
 * Returns a new short array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class StubService
    {
        internal static short[] ProcessPane(int v) => new short[v];
    }
}
