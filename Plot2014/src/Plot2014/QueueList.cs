/*
 * Returns a new string array of length v, every slot null initially.
 */
namespace Plot2014
{
    internal static class QueueList
    {
        internal static string[] ProcessPane(int v) => new string[v];
    }
}
