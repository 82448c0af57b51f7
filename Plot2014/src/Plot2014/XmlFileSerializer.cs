/*
 * Resets a nullable bool passed by reference to null, its default.
 */
namespace Plot2014
{
    internal static class XmlFileSerializer
    {
        internal static void ProcessPane(ref bool? v) => v = default(bool?);
    }
}
