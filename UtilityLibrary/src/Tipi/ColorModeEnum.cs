namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Not serialized; values 0 to 3 given explicitly.
    /// </summary>
    public enum ColorModeEnum
    {
        ThreeColors = 0,
        MultiColors = 1,
        GrayColors = 2,
        DiscreteColors = 3,

        /// <summary>
        /// 4 on: RGB, XYZ, Von Mises stress/strain and the old custom scale.
        /// </summary>
        RGB = 4,
        XYZ = 5,
        StressStrainVonMisesArgb = 6,
        CustomOldSIRIO = 7
    }
}
