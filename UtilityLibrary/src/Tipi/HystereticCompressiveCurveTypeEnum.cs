/*
 * Compressive curve shapes numbered 0 to 12 without gaps, with Elastic at 0 as the default. Values
 * 0 to 2 and 4 to 11 carry the same names and numbers as in HystereticTensileCurveTypeEnum, but 3
 * and 12 are swapped: Parabolic is 3 here and 12 there, and Exponential is 12 here and 3 there.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum HystereticCompressiveCurveTypeEnum
    {
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 0,
        [Serialize("LinearHardening", null, true, int.MaxValue, false, 0, false, false, false)] LinearHardening = 1,
        [Serialize("LinearSoftening", null, true, int.MaxValue, false, 0, false, false, false)] LinearSoftening = 2,
        /// <summary>
        /// Casting Parabolic (3) straight to HystereticTensileCurveTypeEnum gives Exponential, so
        /// values convert between the two curve enums only by name.
        /// </summary>
        [Serialize("Parabolic", null, true, int.MaxValue, false, 0, false, false, false)] Parabolic = 3,

        /// <summary>
        /// 4 on: further curves (elastoplastic, rigid, linear-parabolic, symmetric, displacement-limited).
        /// </summary>
        [Serialize("Elastoplastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastoplastic = 4,
        [Serialize("Rigid", null, true, int.MaxValue, false, 0, false, false, false)] Rigid = 5,
        [Serialize("LinearParabolic", null, true, int.MaxValue, false, 0, false, false, false)] LinearParabolic = 6,
        [Serialize("Simmetric", null, true, int.MaxValue, false, 0, false, false, false)] Simmetric = 7,
        [Serialize("ELASTIC_DISPLACEMENT_LIMITED_PLASTIC", null, true, int.MaxValue, false, 0, false, false, false)] ELASTIC_DISPLACEMENT_LIMITED_PLASTIC = 8,
        [Serialize("SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC", null, true, int.MaxValue, false, 0, false, false, false)] SYMMETRIC_ELASTIC_DISPLACEMENT_LIMITED_PLASTIC = 9,

        /// <summary>
        /// Claw curve and no curve (report).
        /// </summary>
        [Serialize("Claw", null, true, int.MaxValue, false, 0, false, false, false)] Claw = 10,
        /// <summary>
        /// Null is an ordinary member with value 11 and Serialize string "Null". It is not a null
        /// reference, and a variable of this enum type can never be null.
        /// </summary>
        [Serialize("Null", null, true, int.MaxValue, false, 0, false, false, false)] Null = 11,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("Exponential", null, true, int.MaxValue, false, 0, false, false, false)] Exponential = 12
    }
}
