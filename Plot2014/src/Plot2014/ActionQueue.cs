/*
 * Sealed class with two static readonly fields of its own type, neither initialized here.
 */
namespace Plot2014
{
    internal sealed class ActionQueue
    {
        protected internal static readonly ActionQueue generatorDisposed;
        internal static readonly ActionQueue childId;
    }
}
