/*
 * Faces and face groups numbered 0 to 22 without gaps, with None at 0 as the default. The values
 * are plain sequence numbers, not bit flags, so faces do not combine by OR. For example, Top |
 * Left gives 2 | 4 = 6, which is TopLeft only by coincidence, while Top | Bottom gives 2 | 3 = 3,
 * which is Bottom.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum FaceEnum
    {
        [Serialize("None", null, true, int.MaxValue, false, 0, false, false, false)] None = 0,
        /// <summary>
        /// All is 1 here but -2 in ElementTypeEnum, and a greater-than-None test counts it as a
        /// face.
        /// </summary>
        [Serialize("All", null, true, int.MaxValue, false, 0, false, false, false)] All = 1,
        [Serialize("Top", null, true, int.MaxValue, false, 0, false, false, false)] Top = 2,
        [Serialize("Bottom", null, true, int.MaxValue, false, 0, false, false, false)] Bottom = 3,
        [Serialize("Left", null, true, int.MaxValue, false, 0, false, false, false)] Left = 4,
        [Serialize("Right", null, true, int.MaxValue, false, 0, false, false, false)] Right = 5,
        [Serialize("TopLeft", null, true, int.MaxValue, false, 0, false, false, false)] TopLeft = 6,
        [Serialize("TopRight", null, true, int.MaxValue, false, 0, false, false, false)] TopRight = 7,
        [Serialize("BottomLeft", null, true, int.MaxValue, false, 0, false, false, false)] BottomLeft = 8,
        [Serialize("BottomRight", null, true, int.MaxValue, false, 0, false, false, false)] BottomRight = 9,
        /// <summary>
        /// The four Tsec faces take 10 to 13, alternating Ala and Anima, with the left pair first.
        /// </summary>
        [Serialize("TsecAlaLeft", null, true, int.MaxValue, false, 0, false, false, false)] TsecAlaLeft = 10,
        [Serialize("TsecAnimaLeft", null, true, int.MaxValue, false, 0, false, false, false)] TsecAnimaLeft = 11,
        [Serialize("TsecAlaRight", null, true, int.MaxValue, false, 0, false, false, false)] TsecAlaRight = 12,
        [Serialize("TsecAnimaRight", null, true, int.MaxValue, false, 0, false, false, false)] TsecAnimaRight = 13,

        /// <summary>
        /// 14 on: faces the vault and area meshers name (front, back, interior, oblique, numbered
        /// faces and the A/B edge pairs).
        /// </summary>
        [Serialize("F2_A1_B1", null, true, int.MaxValue, false, 0, false, false, false)] F2_A1_B1 = 14,
        [Serialize("F3_A2_B2", null, true, int.MaxValue, false, 0, false, false, false)] F3_A2_B2 = 15,
        [Serialize("F4_A3_B3", null, true, int.MaxValue, false, 0, false, false, false)] F4_A3_B3 = 16,
        [Serialize("F5_A4_B4", null, true, int.MaxValue, false, 0, false, false, false)] F5_A4_B4 = 17,
        /// <summary>
        /// Interior at 18 follows the four members at 14 to 17, in each of whose names the F number
        /// is one more than its A and B numbers.
        /// </summary>
        [Serialize("Interior", null, true, int.MaxValue, false, 0, false, false, false)] Interior = 18,
        [Serialize("Front", null, true, int.MaxValue, false, 0, false, false, false)] Front = 19,
        [Serialize("Back", null, true, int.MaxValue, false, 0, false, false, false)] Back = 20,
        [Serialize("OBLIQUA1", null, true, int.MaxValue, false, 0, false, false, false)] OBLIQUA1 = 21,
        [Serialize("Face1", null, true, int.MaxValue, false, 0, false, false, false)] Face1 = 22
    }
}
