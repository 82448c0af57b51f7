/*
 * Returns a new double array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class PaneContext
    {
        internal static double[] ProcessPane(int v) => new double[v];
    }
}
