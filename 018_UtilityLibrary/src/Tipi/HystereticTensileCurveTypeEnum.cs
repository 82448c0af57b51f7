using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Shape of the tensile branch. Values 0 to 2 match the compressive enum, but 3 is Exponential
    /// here, so the two enums cannot be cast into each other.
    /// </summary>
    public enum HystereticTensileCurveTypeEnum
    {
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 0,
        [Serialize("LinearHardening", null, true, int.MaxValue, false, 0, false, false, false)] LinearHardening = 1,
        [Serialize("LinearSoftening", null, true, int.MaxValue, false, 0, false, false, false)] LinearSoftening = 2,
        [Serialize("Exponential", null, true, int.MaxValue, false, 0, false, false, false)] Exponential = 3
    }
}
