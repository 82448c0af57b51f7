/*
 * Two normal directions, with BisectorDirection at 0 as the default and OrthogonalDirection at 1.
 */
using TeltaZo;
namespace UtilityLibrary.Tipi
{
    public enum DxfNormalEnum
    {
        [Serialize("BisectorDirection", null, true, int.MaxValue, false, 0, false, false, false)] BisectorDirection = 0,
        [Serialize("OrthogonalDirection", null, true, int.MaxValue, false, 0, false, false, false)] OrthogonalDirection = 1
    }
}
