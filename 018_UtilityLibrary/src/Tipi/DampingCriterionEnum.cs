using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Implicit values 0 to 2 are stored.
    /// </summary>
    public enum DampingCriterionEnum
    {
        [Serialize]
        Rayleigh,
        [Serialize]
        Stiffness,
        [Serialize]
        Caughey
    }
}
