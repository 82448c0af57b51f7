/*
 * Three header kinds, Float 0, Char 1 and String 2, none of which carries a Serialize attribute.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum ExcelHeaderTypeEnum
    {
        Float = 0,
        Char = 1,
        String = 2
    }
}
