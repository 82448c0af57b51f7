/*
 * Five values numbered 0 to 4. Default is 0, so an unset field of this type reads as Default.
 * Serialize strings equal the member names.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum RistrutturaMasonryTypeEnum
    {
        [Serialize("Default", null)]
        Default,
        [Serialize("Stonework", null)]
        Stonework,
        [Serialize("Brickwork", null)]
        Brickwork,
        [Serialize("RubbleMasonry", null)]
        RubbleMasonry,
        [Serialize("ShortRubbleMasonry", null)]
        ShortRubbleMasonry
    }
}
