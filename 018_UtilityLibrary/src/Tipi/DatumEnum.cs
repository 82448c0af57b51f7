using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Implicit values 0 and 1; ED50 is the default zero.
    /// </summary>
    public enum DatumEnum
    {
        [Serialize]
        ED50,
        [Serialize]
        WGS84
    }
}
