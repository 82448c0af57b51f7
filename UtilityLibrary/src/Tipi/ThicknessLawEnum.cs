using TeltaZo;
using EventLoggerAndDebug;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Constant is 0 and is the default. Saved names equal the member names.
    /// </summary>
    public enum ThicknessLawEnum
    {
        [Serialize("Constant", null)]
        Constant,
        [Serialize("Linear", null)]
        Linear,

        /// <summary>
        /// 2 on, explicit: specified, calculated, equidistant and polynomial thickness laws.
        /// </summary>
        [Serialize("Specified", null)] Specified = 2,
        [Serialize("calculated", null)] calculated = 3,
        [Serialize("PEREQUIDISTANTE", null)] PEREQUIDISTANTE = 4,
        [Serialize("POLYNOMIAL", null)] POLYNOMIAL = 5
    }
}
