/*
 * Section kinds numbered 0 to 4 without gaps, with Elastic at 0 as the default.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum FrameSectionTypeEnum
    {
        /// <summary>
        /// The 2D forms keep no fixed offset: Elastic 0 becomes Elastic_2D 3, but Fiber 2 becomes
        /// Fiber_2D 4.
        /// </summary>
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 0,
        [Serialize("Plastic", null, true, int.MaxValue, false, 0, false, false, false)] Plastic = 1,
        [Serialize("Fiber", null, true, int.MaxValue, false, 0, false, false, false)] Fiber = 2,

        /// <summary>
        /// 3 on: 2D elastic and fibre sections.
        /// </summary>
        [Serialize("Elastic_2D", null, true, int.MaxValue, false, 0, false, false, false)] Elastic_2D = 3,
        [Serialize("Fiber_2D", null, true, int.MaxValue, false, 0, false, false, false)] Fiber_2D = 4
    }
}
