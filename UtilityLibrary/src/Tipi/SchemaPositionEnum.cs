using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// EquallySpaced is 0 and is the default. Saved names equal the member names.
    /// </summary>
    public enum SchemaPositionEnum
    {
        [Serialize("EquallySpaced", null)]
        EquallySpaced,
        [Serialize("WorthSections", null)]
        WorthSections,

        /// <summary>
        /// 2 on, explicit: customized and global positions.
        /// </summary>
        [Serialize("Customized", null)] Customized = 2,
        [Serialize("GLOBAL", null)] GLOBAL = 3,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("all", null)] all = 4
    }
}
