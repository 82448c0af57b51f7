using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Other is -1, which makes the next implicit member 0 again; InplaneSlidingDir3 is set to 14
    /// to avoid that clash, so OutOfplaneSlidingDir3 is 15.
    /// </summary>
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
        [Serialize]
        Fiber,
        [Serialize]
        InPlaneFiber,
        [Serialize]
        OutOfPlaneFiber,
        [Serialize]
        Other = -1,
        /// <summary>
        /// The first 14 members take 0 to 13, so the explicit 14 continues right after
        /// OutOfPlaneFiber.
        /// </summary>
        [Serialize]
        InplaneSlidingDir3 = 14,
        [Serialize]
        OutOfplaneSlidingDir3
    }
}
