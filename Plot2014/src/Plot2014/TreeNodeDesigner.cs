/*
 * Returns the runtime type handle of the DriveQueue type on each call.
 */
using System;

namespace Plot2014
{
    internal static class TreeNodeDesigner
    {
        internal static RuntimeTypeHandle ProcessPane() => typeof(DriveQueue).TypeHandle;
    }
}
