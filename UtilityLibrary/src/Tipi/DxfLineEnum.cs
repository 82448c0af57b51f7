/*
 * Line kinds numbered 0 to 4 with no gaps, with LineReference at 0 as the default.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum DxfLineEnum
    {
        [Serialize("LineReference", null, true, int.MaxValue, false, 0, false, false, false)] LineReference = 0,
        /// <summary>
        /// Truss is 1 here but 112 in ElementTypeEnum, where 1 is Node, so a numeric cast between
        /// the two enums changes the meaning.
        /// </summary>
        [Serialize("Truss", null, true, int.MaxValue, false, 0, false, false, false)] Truss = 1,
        [Serialize("Frame", null, true, int.MaxValue, false, 0, false, false, false)] Frame = 2,
        [Serialize("LineRestraint", null, true, int.MaxValue, false, 0, false, false, false)] LineRestraint = 3,

        /// <summary>
        /// 4: generic line.
        /// </summary>
        [Serialize("Generic", null, true, int.MaxValue, false, 0, false, false, false)] Generic = 4
    }
}
