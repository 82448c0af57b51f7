/*
 * Returns the runtime type handle of System.MulticastDelegate on each call.
 */
using System;

namespace Plot2014
{
    internal static class ToolbarCollection
    {
        internal static RuntimeTypeHandle ProcessPane() => typeof(MulticastDelegate).TypeHandle;
    }
}
