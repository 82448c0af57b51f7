using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Shape of the compressive branch of the hysteretic curve. Values 0 to 2 match the tensile
    /// enum, but 3 is Parabolic here.
    /// </summary>
    public enum HystereticCompressiveCurveTypeEnum
    {
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 0,
        [Serialize("LinearHardening", null, true, int.MaxValue, false, 0, false, false, false)] LinearHardening = 1,
        [Serialize("LinearSoftening", null, true, int.MaxValue, false, 0, false, false, false)] LinearSoftening = 2,
        [Serialize("Parabolic", null, true, int.MaxValue, false, 0, false, false, false)] Parabolic = 3
    }
}
