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
        Cacovic
    }
}
