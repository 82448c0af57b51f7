/*
 * Sealed class with one static readonly field of its own type and no initializer.
 */
namespace Plot2014
{
    internal sealed class ActivityEditor
    {
        internal static readonly ActivityEditor generatorDisposed;
    }
}
