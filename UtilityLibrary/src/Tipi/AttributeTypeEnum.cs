using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Values 0 to 3 follow declaration order and are stored.
    /// </summary>
    public enum AttributeTypeEnum
    {
        [Serialize]
        Free,
        [Serialize]
        Lintel,
        [Serialize]
        Confinement,
        [Serialize]
        Arch,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize] NONE = 4
    }
}
