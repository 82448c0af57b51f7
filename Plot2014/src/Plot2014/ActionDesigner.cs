/*
 * Sealed class with two static readonly fields of its own type, neither initialized here.
 */
namespace Plot2014
{
    internal sealed class ActionDesigner
    {
        protected internal static readonly ActionDesigner generatorDisposed;
        internal static readonly ActionDesigner childId;
    }
}
