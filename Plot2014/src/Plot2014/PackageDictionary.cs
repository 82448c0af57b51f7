/*
 * Returns a new PointList array of length v, every slot null initially.
 */
namespace Plot2014
{
    internal static class PackageDictionary
    {
        internal static PointList[] ProcessPane(int v) => new PointList[v];
    }
}
