/*
 * Straight 0, CurveOnLeft 1 and CurveOnRight 2, each serialized under its member name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TrunkEnum
    {
        [Serialize("Straight", null)]
        Straight,
        [Serialize("CurveOnLeft", null)]
        CurveOnLeft,
        [Serialize("CurveOnRight", null)]
        CurveOnRight
    }
}
