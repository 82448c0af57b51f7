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
        slidOutPlan
    }
}
