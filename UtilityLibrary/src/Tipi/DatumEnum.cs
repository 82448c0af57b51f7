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
        WGS84,

        /// <summary>
        /// 2: maximum elevation, the default BuildingInfo names.
        /// </summary>
        [Serialize] MassimaQuotaElevazione = 2
    }
}
