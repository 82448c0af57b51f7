using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Implicit values 0 to 2; reordering would change stored projects.
    /// </summary>
    public enum ArcLengthProcedureEnum
    {
        [Serialize]
        OnlyControlPoint,
        [Serialize]
        OnlyModelPointsSelected,
        [Serialize]
        AllDegreesOfFreedom,

        /// <summary>
        /// Arc-length variants of the solver runtime (classic, method, Bhattacharyya).
        /// </summary>
        [Serialize] ArcLengthMethod = 3,
        [Serialize] Bhattacharyya = 4,
        [Serialize] Classic = 5
    }
}
