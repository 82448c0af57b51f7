/*
 * Elastic 0 and ElastoPlastic 1 are implicit. The third law is set to 2 explicitly, the same value
 * it would get by counting.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ConstitutiveLawDebondingEnum
    {
        [Serialize]
        Elastic,
        [Serialize]
        ElastoPlastic,

        /// <summary>
        /// 2: Ostergren-Saenz law.
        /// </summary>
        [Serialize] OstergrenSaenz = 2
    }
}
