/*
 * Sealed class with one static readonly field of its own type and no initializer.
 */
namespace Plot2014
{
    internal sealed class AspectDictionary
    {
        internal static readonly AspectDictionary generatorDisposed;
    }
}
