/*
 * Five categories, A to E, with implicit values 0 to 4, so A is the default.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum CatSuoloIta18Enum
    {
        [Serialize]
        A,
        [Serialize]
        B,
        [Serialize]
        C,
        [Serialize]
        D,
        [Serialize]
        E
    }
}
