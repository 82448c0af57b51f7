/*
 * Operation codes whose Serialize strings equal their names; Save to New are 0 to 3.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum TaskOperationsEnum
    {
        [Serialize("Save", null)]
        Save,
        [Serialize("Open", null)]
        Open,
        [Serialize("Mesh", null)]
        Mesh,
        [Serialize("New", null)]
        New,
        /// <summary>
        /// Explicit 5 leaves 4 unused and restarts implicit numbering, so UpdateColorMap is 6 and
        /// FlushAndWaitDatabase is 11.
        /// </summary>
        [Serialize("GetObjectStatus", null)]
        GetObjectStatus = 5,
        [Serialize("UpdateColorMap", null)]
        UpdateColorMap,
        [Serialize("OpenWizard", null)]
        OpenWizard,
        [Serialize("LoadResultsBradevia", null)]
        LoadResultsBradevia,
        [Serialize("UnlockModel", null)]
        UnlockModel,
        [Serialize("CloseDatabase", null)]
        CloseDatabase,
        [Serialize("FlushAndWaitDatabase", null)]
        FlushAndWaitDatabase,
    }
}
