/*
 * Template material kinds with values 0, 1, 4 and 5. Values 2 and 3 have no member, so casting
 * them yields values that Enum.IsDefined rejects and that ToString prints as digits.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum FrameSectionTemplateMaterialTypeEnum
    {
        /// <summary>
        /// Material at 0 is the default.
        /// </summary>
        [Serialize("Material", null, true, int.MaxValue, false, 0, false, false, false)] Material = 0,
        [Serialize("MomentCurvature", null, true, int.MaxValue, false, 0, false, false, false)] MomentCurvature = 1,

        /// <summary>
        /// 4 on: confined material and the elliptic-interaction moment-curvature.
        /// </summary>
        [Serialize("Confined", null, true, int.MaxValue, false, 0, false, false, false)] Confined = 4,
        [Serialize("MomentCurvaure_MultilinearPlasticEllipticINT", null, true, int.MaxValue, false, 0, false, false, false)] MomentCurvaure_MultilinearPlasticEllipticINT = 5
    }
}
