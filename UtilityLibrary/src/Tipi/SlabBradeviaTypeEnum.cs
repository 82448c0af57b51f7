/*
 * bilinear is 0 and quadratic is 1; the Serialize strings match the lower-case member names.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum SlabBradeviaTypeEnum
    {
        [Serialize("bilinear", null)]
        bilinear,
        [Serialize("quadratic", null)]
        quadratic
    }
}
