/*
 * Sealed class with two static readonly fields of its own type, neither initialized here.
 */
namespace Plot2014
{
    internal sealed class ActionEditor
    {
        internal static readonly ActionEditor generatorDisposed;
        protected internal static readonly ActionEditor childId;
    }
}
