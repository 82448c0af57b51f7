using TeltaZo;
namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Horizontal alignment. Values start at 1, so a default-initialized field of 0 matches no
    /// member.
    /// </summary>
    public enum HorizzontalAlignmentEnum
    {
        [Serialize("Center", null, true, int.MaxValue, false, 0, false, false, false)] Center = 1,
        [Serialize("Left", null, true, int.MaxValue, false, 0, false, false, false)] Left = 2,
        [Serialize("Right", null, true, int.MaxValue, false, 0, false, false, false)] Right = 3,
        [Serialize("User", null, true, int.MaxValue, false, 0, false, false, false)] User = 4,

    }
}
