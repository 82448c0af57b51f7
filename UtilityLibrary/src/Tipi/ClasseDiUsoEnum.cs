using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Implicit values 0 to 3 are stored; keep the order.
    /// </summary>
    public enum ClasseDiUsoEnum
    {
        [Serialize]
        I,
        [Serialize]
        II,
        [Serialize]
        III,
        [Serialize]
        IV
    }
}
