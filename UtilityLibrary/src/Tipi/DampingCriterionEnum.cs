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
        Caughey,

        /// <summary>
        /// 3 on, explicit: the IfaFa and first-and-second-mode criteria.
        /// </summary>
        [Serialize] IfaFa = 3,
        [Serialize] FirstAndSecond = 4,

        /// <summary>
        /// Damping criteria of the solver runtime integrators.
        /// </summary>
        [Serialize] FirstFrequency = 6,
        [Serialize] Newmark = 7,
        [Serialize] Newton = 8,
        [Serialize] UserDefined = 9,
        [Serialize] modal_damping = 11
    }
}
