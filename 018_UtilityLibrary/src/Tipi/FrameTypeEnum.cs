using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Frame behaviour. Elastic is 0, so a default-initialized field means Elastic. Members 1 to 4
    /// use the names as they stand.
    /// </summary>
    public enum FrameTypeEnum
    {
        [Serialize("Elastic", null, true, int.MaxValue, false, 0, false, false, false)] Elastic = 0,
        [Serialize("M", null, true, int.MaxValue, false, 0, false, false, false)] M = 1,
        [Serialize("MM", null, true, int.MaxValue, false, 0, false, false, false)] MM = 2,
        [Serialize("NM", null, true, int.MaxValue, false, 0, false, false, false)] NM = 3,
        [Serialize("NMM", null, true, int.MaxValue, false, 0, false, false, false)] NMM = 4
    }
}
