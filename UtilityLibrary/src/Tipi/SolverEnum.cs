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
        ExternalUmfpack = 5,

        /// <summary>
        /// 6 on: further solvers the code names (band static, mixed, MVC, OpenSees).
        /// </summary>
        [Serialize("BandStatic", null)] BandStatic = 6,
        [Serialize("MIXED", null)] MIXED = 7,
        [Serialize("MVCsolver", null)] MVCsolver = 8,
        [Serialize("OpenSees", null)] OpenSees = 9,

        /// <summary>
        /// Mistral TMD solver.
        /// </summary>
        [Serialize("MistralTMD", null)] MistralTMD = 10,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("VelsaVel", null)] VelsaVel = 11
    }
}
