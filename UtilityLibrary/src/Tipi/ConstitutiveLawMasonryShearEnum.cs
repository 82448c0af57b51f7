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

        /// <summary>
        /// 6 on, explicit (the first six are implicit 0 to 5): Coulomb laws and fracture laws the
        /// masonry code names.
        /// </summary>
        [Serialize] Coulomb = 6,
        [Serialize] Coulomb03 = 7,
        [Serialize] Coulomb03Bilinear = 8,
        [Serialize] Coulomb03Sharpness = 9,
        [Serialize] NonLinearCoulomb03 = 10,
        [Serialize] LinearFracture = 11,
        [Serialize] FracturePlasticityActiveCompStrutGmax = 12,

        /// <summary>
        /// Cacovic and linear-softening shear laws (report).
        /// </summary>
        [Serialize] Cacovic = 13,
        [Serialize] LinearSoftening = 14,

        /// <summary>
        /// Values named by the 001 IDE controls.
        /// </summary>
        [Serialize] Bilinear = 15,
        [Serialize] ElastoplasticFractureEnergyDrivenExponentialSoftening = 16,
        [Serialize] ElastoplasticKinematic = 17
    }
}
