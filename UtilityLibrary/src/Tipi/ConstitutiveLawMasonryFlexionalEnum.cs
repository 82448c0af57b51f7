/*
 * Three flexional laws with implicit values 0 to 2, with Linear last at 2.
 */
using TeltaZo;

namespace UtilityLibrary.Tipi
{
    public enum ConstitutiveLawMasonryFlexionalEnum
    {
        [Serialize]
        ElastoPlasticDuctilityFixed,
        [Serialize]
        ElastoPlasticFracturalEnergyFixed,
        [Serialize]
        Linear
    }
}
