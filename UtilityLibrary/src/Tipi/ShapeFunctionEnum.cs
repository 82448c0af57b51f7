/*
 * Constant 0, Linear 1 and Cycles 2, each with a Serialize string equal to its name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ShapeFunctionEnum
    {
        [Serialize("Constant", null)]
        Constant,
        [Serialize("Linear", null)]
        Linear,
        [Serialize("Cycles", null)]
        Cycles
    }
}
