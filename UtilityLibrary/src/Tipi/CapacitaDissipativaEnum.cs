/*
 * Four choices with implicit values 0 to 3, with custom last at 3.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum CapacitaDissipativaEnum
    {
        [Serialize]
        elevata,
        [Serialize]
        moderata,
        [Serialize]
        bassa,
        [Serialize]
        custom
    }
}
