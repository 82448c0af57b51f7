using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Linear is 0 and is the default. Saved names equal the member names.
    /// </summary>
    public enum ShearYieldingDomainEnum
    {
        [Serialize("Linear", null)]
        Linear,
        [Serialize("Coulomb", null)]
        Coulomb,
        [Serialize("Cacovic", null)]
        Cacovic,

        /// <summary>
        /// 3 on, explicit: further shear domains (elastoplastic, Von Mises, vertical).
        /// </summary>
        [Serialize("Elastoplastic", null)] Elastoplastic = 3,
        [Serialize("VonMises", null)] VonMises = 4,
        [Serialize("Vertical", null)] Vertical = 5,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("Fixed", null)] Fixed = 6,
        [Serialize("Horizontal", null)] Horizontal = 7,
        [Serialize("NotDefined", null)] NotDefined = 8
    }
}
