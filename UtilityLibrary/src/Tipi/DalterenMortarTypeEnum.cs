/*
 * Mortar types numbered 0 to 6 with no gaps. The three FBNHL members take 0 to 2 and the three
 * FBCALCEM members take 3 to 5, each run in ascending order of the number in its name, and Custom
 * comes last at 6.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum DalterenMortarTypeEnum
    {
        /// <summary>
        /// FBNHL5MPa is 0, so it is the default value of the type.
        /// </summary>
        [Serialize("FBNHL5MPa", null, true, int.MaxValue, false, 0, false, false, false)] FBNHL5MPa = 0,
        [Serialize("FBNHL10MPa", null, true, int.MaxValue, false, 0, false, false, false)] FBNHL10MPa = 1,
        [Serialize("FBNHL15MPa", null, true, int.MaxValue, false, 0, false, false, false)] FBNHL15MPa = 2,
        [Serialize("FBCALCEM10MPa", null, true, int.MaxValue, false, 0, false, false, false)] FBCALCEM10MPa = 3,
        [Serialize("FBCALCEM15MPa", null, true, int.MaxValue, false, 0, false, false, false)] FBCALCEM15MPa = 4,
        [Serialize("FBCALCEM20MPa", null, true, int.MaxValue, false, 0, false, false, false)] FBCALCEM20MPa = 5,
        [Serialize("Custom", null, true, int.MaxValue, false, 0, false, false, false)] Custom = 6
    }
}
