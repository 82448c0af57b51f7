/*
 * Four values, cover, left, central and right, are numbered 0 to 3, with lower-case Serialize
 * strings equal to the names.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum SlabCrossSectionEnum
    {
        [Serialize("cover", null)]
        cover,
        [Serialize("left", null)]
        left,
        [Serialize("central", null)]
        central,
        [Serialize("right", null)]
        right
    }
}
