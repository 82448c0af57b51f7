/*
 * Resets a List<DRect> enumerator passed by reference to its default struct value.
 */
using TeltaZo;
using System.Collections.Generic;

namespace Plot2014
{
    internal static class DeviceToken
    {
        internal static void ProcessPane(ref List<DRect>.Enumerator v) => v = default(List<DRect>.Enumerator);
    }
}
