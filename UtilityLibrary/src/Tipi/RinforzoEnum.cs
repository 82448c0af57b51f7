/*
 * Four options numbered 0 to 3 by declaration order; each Serialize string equals its member name.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum RinforzoEnum
    {
        [Serialize("DalterenRistruttura", null)]
        DalterenRistruttura,
        [Serialize("DalterenFRP", null)]
        DalterenFRP,
        [Serialize("FRP_CNR", null)]
        FRP_CNR,
        [Serialize("AdvancedMode", null)]
        AdvancedMode
    }
}
