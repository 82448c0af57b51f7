/*
 * Resets a ResourceInfo passed by reference to its default value.
 */
namespace Plot2014
{
    internal static class AspectList
    {
        internal static void ProcessPane(ref ResourceInfo v) => v = default(ResourceInfo);
    }
}
