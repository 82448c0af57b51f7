/*
 * Masonry substrate kinds numbered 0 to 9 without gaps. Laterizio at 0 is the default, and Custom
 * sits at 3, between the first three named substrates and the rest.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum FRPMasonryTypeEnum
    {

        /// <summary>
        /// Custom is 3 here but 0 in FRP_ProductEnum and 6 in DalterenMortarTypeEnum, so a test for
        /// Custom must compare the enum member, not a shared integer.
        /// </summary>
        [Serialize("Laterizio", null, true, int.MaxValue, false, 0, false, false, false)] Laterizio = 0,
        [Serialize("Tufo", null, true, int.MaxValue, false, 0, false, false, false)] Tufo = 1,
        [Serialize("CalcarenitePietraLeccese", null, true, int.MaxValue, false, 0, false, false, false)] CalcarenitePietraLeccese = 2,
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 3,

        /// <summary>
        /// 4 on: typical stone and typical concrete substrates.
        /// </summary>
        [Serialize("TipicaPietra", null, true, int.MaxValue, false, 0, false, false, false)] TipicaPietra = 4,
        [Serialize("TipicaCalcestruzzo", null, true, int.MaxValue, false, 0, false, false, false)] TipicaCalcestruzzo = 5,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("CourseStoneMasonry", null, true, int.MaxValue, false, 0, false, false, false)] CourseStoneMasonry = 6,
        /// <summary>
        /// IrregularExtreme at 7 and IrregularExtremeWithStructuralConnections at 8 share a name
        /// prefix, so a StartsWith test on the shorter name matches both.
        /// </summary>
        [Serialize("IrregularExtreme", null, true, int.MaxValue, false, 0, false, false, false)] IrregularExtreme = 7,
        [Serialize("IrregularExtremeWithStructuralConnections", null, true, int.MaxValue, false, 0, false, false, false)] IrregularExtremeWithStructuralConnections = 8,
        [Serialize("UncoursedStoneMasonry", null, true, int.MaxValue, false, 0, false, false, false)] UncoursedStoneMasonry = 9
    }
}
