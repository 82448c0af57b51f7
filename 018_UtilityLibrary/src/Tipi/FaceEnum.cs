using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Face or side of a section. None is 0, so a default-initialized field selects no face. Values
    /// 10 to 13 apply to T-shaped sections, with separate left and right entries for flange and
    /// web.
    /// </summary>
    public enum FaceEnum
    {
        [Serialize("None", null, true, int.MaxValue, false, 0, false, false, false)] None = 0,
        [Serialize("All", null, true, int.MaxValue, false, 0, false, false, false)] All = 1,
        [Serialize("Top", null, true, int.MaxValue, false, 0, false, false, false)] Top = 2,
        [Serialize("Bottom", null, true, int.MaxValue, false, 0, false, false, false)] Bottom = 3,
        [Serialize("Left", null, true, int.MaxValue, false, 0, false, false, false)] Left = 4,
        [Serialize("Right", null, true, int.MaxValue, false, 0, false, false, false)] Right = 5,
        [Serialize("TopLeft", null, true, int.MaxValue, false, 0, false, false, false)] TopLeft = 6,
        [Serialize("TopRight", null, true, int.MaxValue, false, 0, false, false, false)] TopRight = 7,
        [Serialize("BottomLeft", null, true, int.MaxValue, false, 0, false, false, false)] BottomLeft = 8,
        [Serialize("BottomRight", null, true, int.MaxValue, false, 0, false, false, false)] BottomRight = 9,
        [Serialize("TsecAlaLeft", null, true, int.MaxValue, false, 0, false, false, false)] TsecAlaLeft = 10,
        [Serialize("TsecAnimaLeft", null, true, int.MaxValue, false, 0, false, false, false)] TsecAnimaLeft = 11,
        [Serialize("TsecAlaRight", null, true, int.MaxValue, false, 0, false, false, false)] TsecAlaRight = 12,
        [Serialize("TsecAnimaRight", null, true, int.MaxValue, false, 0, false, false, false)] TsecAnimaRight = 13
    }
}
