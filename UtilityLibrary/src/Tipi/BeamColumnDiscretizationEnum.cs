/*
 * Three discretization choices with implicit values: constant 0, column 1, beam 2.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum BeamColumnDiscretizationEnum
    {
        [Serialize]
        constant,
        [Serialize]
        column,
        [Serialize]
        beam
    }
}
