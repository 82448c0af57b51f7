/*
 * Tensile curve shapes numbered 0 to 12 without gaps, with Elastic at 0 as the default. Apart from
 * 3 and 12, each value has the same name as in HystereticCompressiveCurveTypeEnum.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum HystereticTensileCurveTypeEnum
    {
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 0,
        [Serialize("LinearHardening", null, true, int.MaxValue, false, 0, false, false, false)] LinearHardening = 1,
        [Serialize("LinearSoftening", null, true, int.MaxValue, false, 0, false, false, false)] LinearSoftening = 2,
        /// <summary>
        /// Exponential is 3 here and 12 in the compressive enum, so a compressive Parabolic of 3
        /// cast here becomes Exponential.
        /// </summary>
        [Serialize("Exponential", null, true, int.MaxValue, false, 0, false, false, false)] Exponential = 3,

        /// <summary>
        /// 4 on: further curves (elastoplastic, rigid, linear-parabolic, symmetric, displacement-limited).
        /// </summary>
        [Serialize("Elastoplastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastoplastic = 4,
        [Serialize("Rigid", null, true, int.MaxValue, false, 0, false, false, false)] Rigid = 5,
        [Serialize("LinearParabolic", null, true, int.MaxValue, false, 0, false, false, false)] LinearParabolic = 6,
        /// <summary>
        /// Simmetric at 7 and the SYMMETRIC_-prefixed member at 9 spell the word differently, so a
        /// name search for one spelling misses the other.
        /// </summary>
        [Serialize("Simmetric", null, true, int.MaxValue, false, 0, false, false, false)] Simmetric = 7,
        [Serialize("ELASTIC_DISPLACEMENT_LIMITED_PLASTIC", null, true, int.MaxValue, false, 0, false, false, false)] ELASTIC_DISPLACEMENT_LIMITED_PLASTIC = 8,
        [Serialize("SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC", null, true, int.MaxValue, false, 0, false, false, false)] SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC = 9,

        /// <summary>
        /// Claw curve and no curve (report).
        /// </summary>
        [Serialize("Claw", null, true, int.MaxValue, false, 0, false, false, false)] Claw = 10,
        [Serialize("Null", null, true, int.MaxValue, false, 0, false, false, false)] Null = 11,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("Parabolic", null, true, int.MaxValue, false, 0, false, false, false)] Parabolic = 12
    }
}
