/*
 * Frame segment kinds numbered 0 to 3 without gaps, with Rigid at 0 as the default.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum FrameSegmentTypeEnum
    {
        /// <summary>
        /// Rigid is 0 here but 5 in the hysteretic curve enums and 135 in ElementTypeEnum.
        /// </summary>
        [Serialize("Rigid", null, true, int.MaxValue, false, 0, false, false, false)] Rigid = 0,
        [Serialize("Deformable", null, true, int.MaxValue, false, 0, false, false, false)] Deformable = 1,

        /// <summary>
        /// 2 on: segments in excavation and boxed segments.
        /// </summary>
        [Serialize("InExcavation", null, true, int.MaxValue, false, 0, false, false, false)] InExcavation = 2,
        [Serialize("Boxes", null, true, int.MaxValue, false, 0, false, false, false)] Boxes = 3
    }
}
