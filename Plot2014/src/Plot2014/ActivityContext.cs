/*
 * Sealed class with two static readonly fields of its own type, neither initialized here.
 */
namespace Plot2014
{
    internal sealed class ActivityContext
    {
        internal static readonly ActivityContext generatorDisposed;
        protected internal static readonly ActivityContext childId;
    }
}
