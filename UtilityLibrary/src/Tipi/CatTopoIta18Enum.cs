/*
 * T1 to T4 take implicit values 0 to 3, one below the digit in each name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum CatTopoIta18Enum
    {
        [Serialize]
        T1,
        [Serialize]
        T2,
        [Serialize]
        T3,
        [Serialize]
        T4
    }
}
