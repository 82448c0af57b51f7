/*
 * Frame formulations numbered 0 to 14 without gaps, with Elastic at 0 as the default. Each
 * Serialize string equals its member name, including the short names at 1 to 4 and SDBH at 14.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum FrameTypeEnum
    {
        /// <summary>
        /// Elastic is also 0 in FrameSectionTypeEnum and in both hysteretic curve enums, but the
        /// match ends there: Plastic is 1 in FrameSectionTypeEnum, while 1 here is M.
        /// </summary>
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 0,
        [Serialize("M", null, true, int.MaxValue, false, 0, false, false, false)] M = 1,
        [Serialize("MM", null, true, int.MaxValue, false, 0, false, false, false)] MM = 2,
        [Serialize("NM", null, true, int.MaxValue, false, 0, false, false, false)] NM = 3,
        [Serialize("NMM", null, true, int.MaxValue, false, 0, false, false, false)] NMM = 4,

        /// <summary>
        /// 5 on: frame formulations the frame code dispatches on (nonlinear, primary/secondary frames,
        /// beam-column elements).
        /// </summary>
        [Serialize("Nonlinear", null, true, int.MaxValue, false, 0, false, false, false)] Nonlinear = 5,
        /// <summary>
        /// Primary, Secondary and the three SecondaryPrimary members run 6 to 10, so a name test on
        /// the Secondary prefix matches 7 to 10, not only 7.
        /// </summary>
        [Serialize("Primary", null, true, int.MaxValue, false, 0, false, false, false)] Primary = 6,
        [Serialize("Secondary", null, true, int.MaxValue, false, 0, false, false, false)] Secondary = 7,
        [Serialize("SecondaryPrimary", null, true, int.MaxValue, false, 0, false, false, false)] SecondaryPrimary = 8,
        [Serialize("SecondaryPrimaryBondSlip", null, true, int.MaxValue, false, 0, false, false, false)] SecondaryPrimaryBondSlip = 9,
        [Serialize("SecondaryPrimarySimpleMasonryNoShear", null, true, int.MaxValue, false, 0, false, false, false)] SecondaryPrimarySimpleMasonryNoShear = 10,
        [Serialize("BilinearPlasticBeamColumn", null, true, int.MaxValue, false, 0, false, false, false)] BilinearPlasticBeamColumn = 11,
        [Serialize("ForceBasedBeamColumn", null, true, int.MaxValue, false, 0, false, false, false)] ForceBasedBeamColumn = 12,
        [Serialize("DisplacementBasedBeamColumn", null, true, int.MaxValue, false, 0, false, false, false)] DisplacementBasedBeamColumn = 13,
        [Serialize("SDBH", null, true, int.MaxValue, false, 0, false, false, false)] SDBH = 14
    }
}
