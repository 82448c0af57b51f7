using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Values run 0 to 5 in declaration order, and Custom is the last. Inserting a member before it
    /// shifts the numbers but not the saved strings.
    /// </summary>
    public enum RistrutturaNetTypeEnum
    {
        [Serialize("FBMESH33x33T96", null)]
        FBMESH33x33T96,
        [Serialize("FBMESH66x66T96", null)]
        FBMESH66x66T96,
        [Serialize("FBMESH99x99T96", null)]
        FBMESH99x99T96,
        [Serialize("FBMESH66x66T192", null)]
        FBMESH66x66T192,
        [Serialize("FBMESH99x99T192", null)]
        FBMESH99x99T192,
        [Serialize("Custom", null)]
        Custom,

        /// <summary>
        /// 6 on, explicit: further nets named by FiberMaterial.
        /// </summary>
        [Serialize("T99", null)] T99 = 6,
        [Serialize("Q63", null)] Q63 = 7,
        [Serialize("T96", null)] T96 = 8,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("DALTEREN_A_33", null)] DALTEREN_A_33 = 9,
        [Serialize("DALTEREN_A_66", null)] DALTEREN_A_66 = 10,
        [Serialize("DALTEREN_B_33", null)] DALTEREN_B_33 = 11,
        [Serialize("DALTEREN_B_66", null)] DALTEREN_B_66 = 12,
        [Serialize("DALTEREN_C_33", null)] DALTEREN_C_33 = 13
    }
}
