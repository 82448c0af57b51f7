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
        DiscreteColors = 3
    }
}
