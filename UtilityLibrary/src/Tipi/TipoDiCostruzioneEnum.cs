/*
 * Three values numbered 0 to 2 in declaration order, each serialized under its own name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TipoDiCostruzioneEnum
    {
        [Serialize("OpereProvvisorie", null)]
        OpereProvvisorie,
        [Serialize("OpereOrdinarie", null)]
        OpereOrdinarie,
        [Serialize("GrandiOpere", null)]
        GrandiOpere
    }

}
