using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Total is 10, apart from the axes 0 to 2 and Custom at 3.
    /// </summary>
    public enum DirectionEnum
    {
        [Serialize]
        X,
        [Serialize]
        Y,
        [Serialize]
        Z,
        [Serialize]
        Custom,
        [Serialize]
        Total = 10,

        /// <summary>
        /// 11 on: global and local directions, and an undefined direction.
        /// </summary>
        [Serialize] Global = 11,
        [Serialize] Local = 12,
        [Serialize] UNDEFINED = 13,

        /// <summary>
        /// Local Y and Z directions.
        /// </summary>
        [Serialize] YLocal = 14,
        [Serialize] ZLocal = 15,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize] XDirPosOfViewXY = 16,
        [Serialize] YDirPosOfViewXY = 17
    }
}
