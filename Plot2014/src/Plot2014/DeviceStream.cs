/*
 * Resets a PolyBoolCS Point passed by reference to its default, both coordinates zero.
 */
using PolyBoolCS;

namespace Plot2014
{
    internal static class DeviceStream
    {
        internal static void ProcessPane(ref Point v) => v = default(Point);
    }
}
