/*
 * Materials are kept in a BaseObjectCollection, with no members added here.
 */
using UtilityLibrary.Tipi;

namespace Objects
{
    public class MaterialCollection : BaseObjectCollection
    {
    }
}
