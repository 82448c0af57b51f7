/*
 * Numbering starts at 1, so the default value 0 names no member.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum Category
    {
        [Serialize]
        CategoriaI = 1,
        [Serialize]
        CategoriaII = 2
    }
}
