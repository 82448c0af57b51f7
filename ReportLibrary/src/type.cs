/*
 * Declares an empty internal class, named type, with no members.
 */
using Objects.ElementStates;
using Objects.Others;
using UtilityLibrary.Tipi;

namespace ReportLibrary
{
    internal class type
    {
    }
}
