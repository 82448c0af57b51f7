using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Implicit values 0 to 2 are stored; keep the order.
    /// </summary>
    public enum ConstitutiveLawDelaminationEnum
    {
        [Serialize]
        Elastic,
        [Serialize]
        ElastoPlastic,
        [Serialize]
        Coulomb,

        /// <summary>
        /// 3 on, explicit: nonlinear and Saenz laws.
        /// </summary>
        [Serialize] NonLinear = 3,
        [Serialize] Saenz = 4,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize] Bilinear = 5
    }
}
