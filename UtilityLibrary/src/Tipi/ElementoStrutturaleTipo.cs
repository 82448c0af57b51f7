/*
 * Defines plate stiffness kinds, scale multipliers and interval cases as plainly numbered enums.
 */
using TeltaZo;


namespace UtilityLibrary.Tipi
{
    public enum PlateTypeEnum
    {
        [Serialize("rigid")]
        rigid = 0,
        [Serialize("deformable")]
        deformable = 1,
    }

    /// <summary>
    /// The values are the factors themselves, 1, 100 and 1000. None of them is 0, so
    /// default(OverallMultiplierEnum) names no member.
    /// </summary>
    public enum OverallMultiplierEnum
    {
        Unit = 1,
        PerCent = 100,
        PerMill = 1000,

    }

    public enum IntervalEnum
    {
        Internal = 0,
        Closed = 1,
        LeftOpen = 2,
        RightOpen = 3,
        NotIncluded = 4,
        External = 5,
        None = 6,
    }
}
