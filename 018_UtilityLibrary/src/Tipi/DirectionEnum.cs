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
        Total = 10
    }
}
