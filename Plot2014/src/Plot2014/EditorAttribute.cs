/*
 * Resets a DatabaseEventArgs passed by reference to its default value.
 */
using TeltaZo;

namespace Plot2014
{
    internal static class EditorAttribute
    {
        internal static void ProcessPane(ref DatabaseEventArgs v) => v = default(DatabaseEventArgs);
    }
}
