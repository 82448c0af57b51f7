/*
 * Masonry is pinned to 0 and the others follow implicitly, so Mixed is 4. Serialize strings equal
 * the names.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum StructureTypologyEnum
    {
        [Serialize("Masonry", null)]
        Masonry = 0,
        [Serialize("Concrete", null)]
        Concrete,
        [Serialize("Steel", null)]
        Steel,
        [Serialize("Wood", null)]
        Wood,
        [Serialize("Mixed", null)]
        Mixed,
    }
}
