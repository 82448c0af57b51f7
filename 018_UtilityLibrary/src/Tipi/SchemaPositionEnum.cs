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
        WorthSections
    }
}
