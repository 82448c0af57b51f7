/*
 * Mortar exposure classes numbered 0 to 4 with no gaps. Each member's Serialize attribute passes
 * the member's own name first, followed by the same eight trailing arguments.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum DalterenMortarExpositionEnum
    {
        /// <summary>
        /// Dry is 0, so default(DalterenMortarExpositionEnum) and any unset field read as Dry.
        /// </summary>
        [Serialize("Dry", null, true, int.MaxValue, false, 0, false, false, false)] Dry = 0,
        [Serialize("Humid", null, true, int.MaxValue, false, 0, false, false, false)] Humid = 1,
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 2,

        /// <summary>
        /// 3: aggressive exposition.
        /// </summary>
        [Serialize("Aggressive", null, true, int.MaxValue, false, 0, false, false, false)] Aggressive = 3,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("EnvironmentalExposure_B_or_C", null, true, int.MaxValue, false, 0, false, false, false)] EnvironmentalExposure_B_or_C = 4
    }
}
