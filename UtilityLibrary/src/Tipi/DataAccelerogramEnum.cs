/*
 * None = 0 comes first, then Time, X, Y and Z take 1 to 4 implicitly.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum DataAccelerogramEnum
    {
        [Serialize]
        None = 0,
        [Serialize]
        Time,
        [Serialize]
        X,
        [Serialize]
        Y,
        [Serialize]
        Z
    }
}
