using TeltaZo;
using EventLoggerAndDebug;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// The values are 0, 1 and 5. The numbers 2 to 4 are unnamed, so new members need explicit
    /// values to avoid them.
    /// </summary>
    public enum SolverEnum
    {
        [Serialize("InternalUmfpack", null)]
        InternalUmfpack = 0,
        [Serialize("Bradevia", null)]
        Bradevia = 1,
        [Serialize("ExternalUmfpack", null)]
        ExternalUmfpack = 5
    }
}
