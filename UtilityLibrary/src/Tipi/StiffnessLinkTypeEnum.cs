using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Specify the type of stiffness of the ofset or rigid zone to use for declared frames.
    /// </summary>
    public enum StiffnessLinkTypeEnum
    {
        /// <summary>
        /// The stiffness of the portion is equal to EA/L_zero, EI/L_zero.
        /// The deformability of the offset help us to make linear and stable 
        /// the behaviour of the whole object.
        /// Examples: 
        /// - shear-type offset (the effective offset length can be reduced at D/5 respect to the middle of the span)
        /// - walls discretized by frames 1 offset
        /// </summary>
        [Serialize("Rigid", null)]
        Rigid,
        /// <summary>
        /// The stiffness of the portion is equal to EA/L, EI/L.
        /// </summary>
        [Serialize("Deformable", null)]
        Deformable,

        /// <summary>
        /// 2, explicit: elastic with damper.
        /// </summary>
        [Serialize("ElasticWithDamper", null)] ElasticWithDamper = 2,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("User", null)] User = 3
    }
}
