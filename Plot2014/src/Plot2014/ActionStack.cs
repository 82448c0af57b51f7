/*
 * Sealed class with a self-typed static field and a helper that assigns a DatabaseStream to the P
 * member of a VectorStack passed by reference.
 */
namespace Plot2014
{
    internal sealed class ActionStack
    {
        internal static readonly ActionStack generatorDisposed;
        internal static void ProcessPane(ref VectorStack s, DatabaseStream v) => s.P = v;
    }
}
