using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Top is 0 and is the default. The saved strings repeat the member names exactly.
    /// </summary>
    public enum SlabSectionAlignmentEnum
    {
        [Serialize("Top", null)]
        Top,
        [Serialize("Midle", null)]
        Midle,
        [Serialize("Bottom", null)]
        Bottom,

        /// <summary>
        /// 3 on, explicit: centred by major stiffness and centred on the roof.
        /// </summary>
        [Serialize("CenteredMajorStiffness", null)] CenteredMajorStiffness = 3,
        [Serialize("CenteredRoof", null)] CenteredRoof = 4
    }
}
