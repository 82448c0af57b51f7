/*
 * Only none is given a value, 0. The rest count up implicitly, so io1 is 1 and ie51 is 10.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum FileNumEnum
    {
        none = 0,
        io1,
        in1,
        in2,
        in3,
        in4,
        ie31,
        ie31d1,
        ie31d2,
        ie50d1,
        ie51
    }
}
