/*
 * Horizontal alignments numbered 1 to 9 without gaps. No member is 0, so
 * default(HorizzontalAlignmentEnum) names no alignment, fails Enum.IsDefined and prints as "0".
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum HorizzontalAlignmentEnum
    {
        /// <summary>
        /// Center is 1 here, but 1 cast to FrameSectionAlignmentEnum is TopLeft, so alignments pass
        /// between the two enums only by name.
        /// </summary>
        [Serialize("Center", null, true, int.MaxValue, false, 0, false, false, false)] Center = 1,
        [Serialize("Left", null, true, int.MaxValue, false, 0, false, false, false)] Left = 2,
        [Serialize("Right", null, true, int.MaxValue, false, 0, false, false, false)] Right = 3,
        [Serialize("User", null, true, int.MaxValue, false, 0, false, false, false)] User = 4,

        /// <summary>
        /// 5 on: alignments the wall, arch and vault meshers name.
        /// </summary>
        [Serialize("Interno", null, true, int.MaxValue, false, 0, false, false, false)] Interno = 5,
        [Serialize("Superiore", null, true, int.MaxValue, false, 0, false, false, false)] Superiore = 6,
        [Serialize("Inferiore", null, true, int.MaxValue, false, 0, false, false, false)] Inferiore = 7,
        [Serialize("AldineL", null, true, int.MaxValue, false, 0, false, false, false)] AldineL = 8,
        [Serialize("Up", null, true, int.MaxValue, false, 0, false, false, false)] Up = 9
    }
}
