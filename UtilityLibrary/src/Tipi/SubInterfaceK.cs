using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum SubInterfaceK
    {
        /// <summary>
        /// all is 0 and is the default. Saved names keep the member spelling.
        /// </summary>
        [Serialize("all", null)]
        all,
        [Serialize("fless", null)]
        fless,
        [Serialize("slid", null)]
        slid,
        [Serialize("slidOutPlan", null)]
        slidOutPlan,

        /// <summary>
        /// 4 on, explicit: the three transversal blocks L1 to L3 of the MF interface.
        /// </summary>
        [Serialize("L1", null)] L1 = 4,
        [Serialize("L2", null)] L2 = 5,
        [Serialize("L3", null)] L3 = 6
    }
}
