/*
 * Returns a new ActivityScope array of length v; negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class ProcessInfo
    {
        internal static ActivityScope[] ProcessPane(int v) => new ActivityScope[v];
    }
}
