/*
 * Resets a List<Three<int>> enumerator passed by reference to its default struct value.
 */
using TeltaZo;
using System.Collections.Generic;

namespace Plot2014
{
    internal static class TreeNodeSettings
    {
        internal static void ProcessPane(ref List<Three<int>>.Enumerator v) => v = default(List<Three<int>>.Enumerator);
    }
}
