using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// LorvemexAV is 0 and is the default. Saved names equal the member names.
    /// </summary>
    public enum SoftwareVersionEnum
    {
        [Serialize("LorvemexAV", null)]
        LorvemexAV,
        [Serialize("LorvemexBridges", null)]
        LorvemexBridges,
        [Serialize("LorvemexMB", null)]
        LorvemexMB
    }
}
