/*
 * Sealed class exposing one static, writable field of the TeltaZo Plane type.
 */
using TeltaZo;

namespace Plot2014
{
    internal sealed class ActivatorTable
    {
        internal static Plane generatorDisposed;
    }
}
