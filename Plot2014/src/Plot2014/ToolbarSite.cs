/*
 * Returns the runtime type handle of System.Object on each call.
 */
using System;

namespace Plot2014
{
    internal static class ToolbarSite
    {
        internal static RuntimeTypeHandle ProcessPane() => typeof(object).TypeHandle;
    }
}
