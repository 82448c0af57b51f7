/*
 * Returns a jagged double array with v rows, each row still null.
 */
namespace Plot2014
{
    internal static class QueueOptions
    {
        internal static double[][] ProcessPane(int v) => new double[v][];
    }
}
