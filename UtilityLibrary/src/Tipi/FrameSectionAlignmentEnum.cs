/*
 * Section alignments numbered 0 to 18 without gaps: a 3-by-3 grid at 0 to 8, User at 9, and a
 * second 3-by-3 set at 10 to 18. TopCenter at 0 is the default.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum FrameSectionAlignmentEnum
    {

        /// <summary>
        /// In 0 to 8 the value is 3 × row + column, with rows Top, Midle, Bottom and columns
        /// Center, Left, Right in that order. So value / 3 and value % 3 recover them: 7 gives row
        /// 2 and column 1, which is BottomLeft.
        /// </summary>
        [Serialize("TopCenter", null, true, int.MaxValue, false, 0, false, false, false)] TopCenter = 0,
        [Serialize("TopLeft", null, true, int.MaxValue, false, 0, false, false, false)] TopLeft = 1,
        [Serialize("TopRight", null, true, int.MaxValue, false, 0, false, false, false)] TopRight = 2,
        [Serialize("MidleCenter", null, true, int.MaxValue, false, 0, false, false, false)] MidleCenter = 3,
        [Serialize("MidleLeft", null, true, int.MaxValue, false, 0, false, false, false)] MidleLeft = 4,
        [Serialize("MidleRight", null, true, int.MaxValue, false, 0, false, false, false)] MidleRight = 5,
        [Serialize("BottomCenter", null, true, int.MaxValue, false, 0, false, false, false)] BottomCenter = 6,
        [Serialize("BottomLeft", null, true, int.MaxValue, false, 0, false, false, false)] BottomLeft = 7,
        [Serialize("BottomRight", null, true, int.MaxValue, false, 0, false, false, false)] BottomRight = 8,
        /// <summary>
        /// User at 9 falls outside the grid, because 9 / 3 would read as a fourth row.
        /// </summary>
        [Serialize("User", null, true, int.MaxValue, false, 0, false, false, false)] User = 9,

        /// <summary>
        /// 10 on: arch section alignments, reference line (top, centred, bottom) by vertical or free
        /// horizontal alignment.
        /// </summary>
        [Serialize("TopReference_FreeHorizontalAlign", null, true, int.MaxValue, false, 0, false, false, false)] TopReference_FreeHorizontalAlign = 10,
        /// <summary>
        /// From 10 on, (value - 10) % 3 picks the reference Top, Centered, Bottom, and (value - 10)
        /// / 3 picks the alignment free, centred vertical, bottom vertical. So 17 gives 7 % 3 = 1
        /// and 7 / 3 = 2, a centred reference with bottom vertical alignment. Here the inner index
        /// is the reference line, not the column as in 0 to 8.
        /// </summary>
        [Serialize("Centered_FreeHorizontalAlign", null, true, int.MaxValue, false, 0, false, false, false)] Centered_FreeHorizontalAlign = 11,
        [Serialize("BottomReference_FreeHorizontalAlign", null, true, int.MaxValue, false, 0, false, false, false)] BottomReference_FreeHorizontalAlign = 12,
        [Serialize("TopReference_CenteredVerticalAlign", null, true, int.MaxValue, false, 0, false, false, false)] TopReference_CenteredVerticalAlign = 13,
        [Serialize("Centered_VerticalAlign", null, true, int.MaxValue, false, 0, false, false, false)] Centered_VerticalAlign = 14,
        [Serialize("BottomReference_CenteredVerticalAlign", null, true, int.MaxValue, false, 0, false, false, false)] BottomReference_CenteredVerticalAlign = 15,
        [Serialize("TopReference_BottomVerticalAlign", null, true, int.MaxValue, false, 0, false, false, false)] TopReference_BottomVerticalAlign = 16,
        [Serialize("Centered_BottomVerticalAlign", null, true, int.MaxValue, false, 0, false, false, false)] Centered_BottomVerticalAlign = 17,
        [Serialize("BottomReference_BottomVerticalAlign", null, true, int.MaxValue, false, 0, false, false, false)] BottomReference_BottomVerticalAlign = 18
    }
}
