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
        Coulomb
    }
}
