namespace UtilityLibrary.Tipi
{
    /*
     * 0 : SLU_A1_STR - SLU_A2_GEO(M1) - SLU_A3_STR - SLU_A3_GEO - SLU_A1_STR_Ecc; SLU_A2_GEO (M2)
     * 1 : SLU_B1_GEO - SLU_B2_GEO - SLU_B3_GEO - SLU_EQU
     * 10: SLE
    */
    public enum SLenum
    {
        /// <summary>
        /// The values are 0, 1 and 10. The gap leaves 2 to 9 unnamed, so a cast from those numbers
        /// yields no named member.
        /// </summary>
        SLUgeoA = 0,
        SLUgeoB = 1,
        SLEgeoA = 10
    }
}
