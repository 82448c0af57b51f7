using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Masonry substrate for fiber-reinforced strengthening. Custom is last at 3, so a new material
    /// inserted before it would change Custom's stored number.
    /// </summary>
    public enum FRPMasonryTypeEnum
    {

        [Serialize("Laterizio", null, true, int.MaxValue, false, 0, false, false, false)] Laterizio = 0,
        [Serialize("Tufo", null, true, int.MaxValue, false, 0, false, false, false)] Tufo = 1,
        [Serialize("CalcarenitePietraLeccese", null, true, int.MaxValue, false, 0, false, false, false)] CalcarenitePietraLeccese = 2,
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 3
    }
}
