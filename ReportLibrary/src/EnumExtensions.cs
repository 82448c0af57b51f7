/*
 * Declares an int-backed enum whose only member, General, has the value 38.
 */
namespace ReportLibrary
{
    public enum EnumExtensions : int
    {
        General = 38,
    }
}
