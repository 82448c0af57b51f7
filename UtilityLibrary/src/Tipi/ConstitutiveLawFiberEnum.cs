/*
 * Elastic 0 and ElastoPlastic 1 are implicit, and FineFibre is written as 2, matching the count.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ConstitutiveLawFiberEnum
    {
        [Serialize]
        Elastic,
        [Serialize]
        ElastoPlastic,

        /// <summary>
        /// 2: fine-fibre law.
        /// </summary>
        [Serialize] FineFibre = 2
    }
}
