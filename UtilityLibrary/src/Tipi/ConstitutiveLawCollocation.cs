/*
 * Places where a constitutive law applies. Implicit values run 0 to 13, then Other is -1,
 * InplaneSlidingDir3 and OutOfplaneSlidingDir3 take 14 and 15, and explicit values 19 to 40
 * follow. Each member is marked Serialize.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ConstitutiveLawCollocation
    {
        [Serialize]
        HorizontalFlexional,
        [Serialize]
        VerticalFlexional,
        [Serialize]
        InplaneSlidingHorizontal,
        [Serialize]
        InplaneSlidingVertical,
        [Serialize]
        OutOfplaneSlidingHorizontal,
        [Serialize]
        OutOfplaneSlidingVertical,
        [Serialize]
        Shear,
        [Serialize]
        Restraint,
        [Serialize]
        Debonding,
        [Serialize]
        InPlaneDelamination,
        [Serialize]
        OutOfPlaneDelamination,
        /// <summary>
        /// Counting from 0 makes Fiber 11, InPlaneFiber 12 and OutOfPlaneFiber 13.
        /// </summary>
        [Serialize]
        Fiber,
        [Serialize]
        InPlaneFiber,
        [Serialize]
        OutOfPlaneFiber,
        /// <summary>
        /// Other = -1 breaks the run. Without the explicit 14 on the next member, that member would
        /// take 0 and share a value with HorizontalFlexional.
        /// </summary>
        [Serialize]
        Other = -1,
        [Serialize]
        InplaneSlidingDir3 = 14,
        /// <summary>
        /// Implicitly 15, one after InplaneSlidingDir3. 16 to 18 stay unused before the explicit
        /// 19.
        /// </summary>
        [Serialize]
        OutOfplaneSlidingDir3,

        /// <summary>
        /// 19 on: collocations read by the fibre-bond, interface, micro-model (arch, bed, joints),
        /// spring and vertex code.
        /// </summary>
        [Serialize]
        Bilinear_CBOND200 = 19,
        [Serialize]
        Trilinear_CBOND220 = 20,
        [Serialize]
        Bilinear_bond_fib_2D = 21,
        [Serialize]
        Bilinear_CFKN_Link = 22,
        [Serialize]
        Greenspon_Hognestad_CFKN_Link = 23,
        [Serialize]
        TideInterface = 24,
        [Serialize]
        InterfaceInPlane = 25,
        [Serialize]
        InterfaceOutOfPlane = 26,
        [Serialize]
        Arch = 27,
        [Serialize]
        Bed = 28,
        [Serialize]
        Joints = 29,
        [Serialize]
        IsUniDir = 30,
        [Serialize]
        IsPinUniDir = 31,
        [Serialize]
        IsGap = 32,
        [Serialize]
        CENTER = 33,
        [Serialize]
        BASIC_FIBER_WITH_STEEL = 34,
        [Serialize]
        FIBER_WITH_STEEL_REBAR = 35,
        [Serialize]
        SOLID_SECTION = 36,
        [Serialize]
        RECTANGULAR_SECTION = 37,
        [Serialize]
        Common = 38,
        [Serialize]
        Additional = 39,
        [Serialize]
        Intermediate = 40
    }
}
