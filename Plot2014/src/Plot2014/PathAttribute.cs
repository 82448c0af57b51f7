/*
 * Returns a new Type array of length v, every slot null initially.
 */
using System;

namespace Plot2014
{
    internal static class PathAttribute
    {
        internal static Type[] ProcessPane(int v) => new Type[v];
    }
}
