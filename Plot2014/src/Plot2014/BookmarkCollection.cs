/*
 * Returns a new object array of length v; a negative v throws OverflowException.
 */
namespace Plot2014
{
    internal static class BookmarkCollection
    {
        internal static object[] ProcessPane(int v) => new object[v];
    }
}
