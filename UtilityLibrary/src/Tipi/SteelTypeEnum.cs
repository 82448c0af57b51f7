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
        LinearElastic,

        /// <summary>
        /// 4 on, explicit (the first four are implicit 0 to 3): steel laws the material and law code name.
        /// </summary>
        [Serialize("PerfectlyPlastic", null)] PerfectlyPlastic = 4,
        [Serialize("Takeda", null)] Takeda = 5,
        [Serialize("Tabulated", null)] Tabulated = 6,
        [Serialize("UserDefined", null)] UserDefined = 7,

        /// <summary>
        /// Maekawa steel (report).
        /// </summary>
        [Serialize("Maekawa", null)] Maekawa = 9,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("reinforcementSteel", null)] reinforcementSteel = 10
    }
}
