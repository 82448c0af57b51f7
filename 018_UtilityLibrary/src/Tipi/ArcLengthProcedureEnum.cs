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
        AllDegreesOfFreedom
    }
}
