/*
 * Returns a new Segment array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class DockingPaneService
    {
        internal static Segment[] ProcessPane(int v) => new Segment[v];
    }
}
