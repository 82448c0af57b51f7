/*
 * Returns a new byte array of length v; a negative v throws OverflowException.
 */
using TeltaZo;

namespace Plot2014
{
    internal static class EmulatorLoader
    {
        internal static byte[] ProcessPane(int v) => new byte[v];
    }
}
