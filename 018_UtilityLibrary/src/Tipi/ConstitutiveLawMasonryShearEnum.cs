using TeltaZo;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// Implicit values 0 to 5 are stored; add new laws only at the end.
    /// </summary>
    public enum ConstitutiveLawMasonryShearEnum
	{
		[Serialize]
		Elastic,
		[Serialize]
		ElastoPlastic,
		[Serialize]
		ElastoPlasticDuctilityFixed,
		[Serialize]
		ElastoPlasticAndSoftening,
		[Serialize]
		ElastoPlasticFractureEnergyFixed,
		[Serialize]
		ElastoPlasticEnergySigmaInterpolation,
	}
}
