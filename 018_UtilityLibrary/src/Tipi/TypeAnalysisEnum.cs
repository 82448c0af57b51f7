using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TypeAnalysisEnum
    {
        /// <summary>
        /// Numbering starts at 1: StaticLinear 1 up to Modal 5. The default value 0 is not a named
        /// analysis type.
        /// </summary>
        [Serialize("StaticLinear", null)]
        StaticLinear=1,
        [Serialize("StaticNonLinear", null)]
        StaticNonLinear,
        [Serialize("DynamicLinear", null)]
        DynamicLinear,
        [Serialize("DynamicNonLinear", null)]
        DynamicNonLinear,
        [Serialize("Modal", null)]
        Modal
    }
}
