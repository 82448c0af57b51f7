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
        Modal,

        /// <summary>
        /// 6 on: old 3D records (remapped on load by SetFromOldParameters), push-modal and multi-modal
        /// analyses, and displacement-control and arc-length analyses.
        /// </summary>
        [Serialize("Static3D", null)] Static3D = 6,
        [Serialize("Dynamic3D", null)] Dynamic3D = 7,
        [Serialize("PushModal", null)] PushModal = 8,
        [Serialize("MultiModal", null)] MultiModal = 9,
        [Serialize("Displacement_Control", null)] Displacement_Control = 10,
        [Serialize("Arc_Length", null)] Arc_Length = 11,

        /// <summary>
        /// Analysis types of the external solver interface (015).
        /// </summary>
        [Serialize("AN5", null)] AN5 = 12,
        [Serialize("Buckling", null)] Buckling = 13,
        [Serialize("BucklingBranchSwitchingBradevia", null)] BucklingBranchSwitchingBradevia = 14,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize("ResponseSpectrum", null)] ResponseSpectrum = 20,
        [Serialize("StaticIMK", null)] StaticIMK = 21,
        [Serialize("TimeHistoryIMK", null)] TimeHistoryIMK = 22,

        /// <summary>
        /// The simple-mode types: Standard (static, the default of a new analysis) and Advanced (dynamic).
        /// </summary>
        [Serialize("Standard", null)] Standard = 23,
        [Serialize("Advanced", null)] Advanced = 24
    }
}
