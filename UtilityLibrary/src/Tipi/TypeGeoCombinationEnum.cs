namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// 0 : SLU_A1_STR - SLU_A2_GEO - SLU_A3_STR - SLU_A3_GEO - SLU_A1_STR_Ecc; SLU_A2_GEO (coeff storia M2)
    /// 1 : SLU_B1_GEO - SLU_B2_GEO - SLU_B3_GEO - SLU_EQU
    /// 10: SLE
    /// </summary>
    public enum TypeGeoCombinationEnum
    {
        /// <summary>
        /// STR is 0 and GEO is 1. The summary also lists 10, but this enum has no member with that
        /// value.
        /// </summary>
        STR = 0,
        GEO = 1
    }
}
