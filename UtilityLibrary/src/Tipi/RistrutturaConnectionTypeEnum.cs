/*
 * Two values, WholeThickness 0 and Partially 1, each serialized under its own name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum RistrutturaConnectionTypeEnum
    {
        [Serialize("WholeThickness", null)]
        WholeThickness,
        [Serialize("Partially", null)]
        Partially

    }
}
