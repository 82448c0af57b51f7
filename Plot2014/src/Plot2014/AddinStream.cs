/*
 * Sealed class with two static readonly fields of its own type, neither initialized here.
 */
namespace Plot2014
{
    internal sealed class AddinStream
    {
        protected internal static readonly AddinStream generatorDisposed;
        internal static readonly AddinStream childId;
    }
}
