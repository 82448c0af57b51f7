/*
 * Holds a single member, Bilinear = 0, which is also the default.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ConstitutiveLawModelEnum
    {
        [Serialize]
        Bilinear,
    }
}
