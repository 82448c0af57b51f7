/*
 * Sealed class with two static readonly fields of its own type, neither initialized here.
 */
namespace Plot2014
{
    internal sealed class ActionSet
    {
        protected internal static readonly ActionSet generatorDisposed;
        internal static readonly ActionSet childId;
    }
}
