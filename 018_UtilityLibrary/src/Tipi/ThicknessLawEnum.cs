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
    }
}
