using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Hysteretic is 0 and is the default. These numbers differ from the members of the same names
    /// in SpringTypeEnum.
    /// </summary>
    public enum SteelTypeEnum
    {
        [Serialize("Hysteretic", null)]
        Hysteretic,
        [Serialize("Steel01", null)]
        Steel01,
        [Serialize("Steel02", null)]
        Steel02,
        [Serialize("LinearElastic", null)]
        LinearElastic
    }
}
