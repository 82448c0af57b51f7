/*
 * Sealed class with two static readonly fields of its own type, neither initialized here.
 */
namespace Plot2014
{
    internal sealed class ActivatorInvoker
    {
        internal static readonly ActivatorInvoker generatorDisposed;
        protected internal static readonly ActivatorInvoker childId;
    }
}
