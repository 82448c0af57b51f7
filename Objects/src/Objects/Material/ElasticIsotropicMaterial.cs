using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.Material
{
    /// <summary>
    ///     This class represents the material definition used for the analysis.
    ///     It inherits from MaterialBase and redefine required abstract methods.
    /// </summary>
    [System.Serializable]
    [Serialize("HiStrA.Objects.ElasticIsotropicMaterial", null, true, int.MaxValue, false, 0, false, false, false)]
    public class ElasticIsotropicMaterial : MaterialBase
    {
        /// <summary>
        /// Gamma is not used in any of the shown derivations. It is only stored and returned by
        /// GetGamma.
        /// </summary>
        private float _gamma;
        private float _e;
        private float _g;
        private float _poisson;
        /// <summary>
        /// Neither setter method writes this flag. Callers must keep it consistent with whichever
        /// of E/Poisson or E/G they set.
        /// </summary>
        private bool _isPoissonDefined;

        /// <summary>
        ///     Elastic modulus of steel in N/mm2
        /// </summary>
        [SavedToDb("dbo.MaterialsElasticIsotropic")]
        [Serialize("E", null, true, int.MaxValue, false, 0, false, false, false)]
        public float E
        {
            get => _e;
            set => _e = value;
        }

        /// <summary>
        ///     Poisson's modulus (0.2 for steel)
        /// </summary>
        [SavedToDb("dbo.MaterialsElasticIsotropic")]
        [Serialize("Poisson", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Poisson
        {
            get => _poisson;
            set => _poisson = value;
        }

        /// <summary>
        ///     elastic shear modulus of steel in N/mm2
        /// </summary>
        [SavedToDb("dbo.MaterialsElasticIsotropic")]
        [Serialize("G", null, true, int.MaxValue, false, 0, false, false, false)]
        public float G
        {
            get => _g;
            set => _g = value;
        }

        /// <summary>
        ///     Check for Poisson or G value. True if Poisson is true, false if G is true
        /// </summary>
        [SavedToDb("dbo.MaterialsElasticIsotropic")]
        [Serialize("IsPoissonDefined", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsPoissonDefined
        {
            get => _isPoissonDefined;
            set => _isPoissonDefined = value;
        }

        [SavedToDb("dbo.MaterialsElasticIsotropic")]
        [DefaultVal(0)]
        [Serialize("Gamma", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Gamma
        {
            get => _gamma;
            set => _gamma = value;
        }

        /// <summary>
        ///     Set E and G: Poisson is automatically computed.
        ///     E is Elastic modulus of steel in N/mm2
        ///     G is Elastic shear modulus of steel in N/mm2
        /// </summary>
        public void SetEandG(float E, float G)
        {
            // Poisson is derived from the isotropic relation G = E / (2(1 + nu)), so nu = E / (2G)
            // - 1. For example E = 21000 and G = 8750 give nu = 0.2. G = 0 divides by zero; in
            // float arithmetic this gives infinity, not an exception.
            _e = E;
            _g = G;
            _poisson = E / (2 * G) - 1;
        }

        /// <summary>
        ///     Set E and Poisson: G is automatically computed.
        ///     E is Elastic modulus of steel in N/mm2
        ///     G is Elastic shear modulus of steel in N/mm2
        ///     Poisson is measure adimensional of compessibility of the material. It's usually 0.2 for steel .
        /// </summary>
        public void SetEandPoisson(float E, float Poisson)
        {
            // This is the inverse of SetEandG: G = E / (2(1 + nu)). For example E = 21000 and nu =
            // 0.2 give G = 8750. nu = -1 divides by zero.
            _e = E;
            _poisson = Poisson;
            _g = _e / (2 * (1 + _poisson));
        }

        /// <summary>
        ///     This method returns Gamma.
        /// </summary>
        public override double GetGamma()
        {
            return _gamma;
        }

        /// <summary>
        ///     This method returns E.
        /// </summary>
        public override double GetE()
        {
            return _e;
        }

        /// <summary>
        ///     This method returns G.
        /// </summary>
        public override double GetG()
        {
            return _g;
        }

        /// <summary>
        ///     Get material Name.
        ///     Used by properties grid.
        /// </summary>
        public override string GetName()
        {
            return Name;
        }

        /// <summary>
        ///     Get material Key. Useful for database forenkey .
        ///     Used by SQL database.
        /// </summary>
        public override int GetKey()
        {
            return Key;
        }

        /// <summary>
        ///     Initialize whit E = 21.000 e poisson = 0,2
        /// </summary>
        public ElasticIsotropicMaterial()
        {
            // The properties E, Poisson and G are plain setters. Only SetEandG and SetEandPoisson
            // keep the three values consistent, so the constructor uses one of them to start from
            // a consistent triple.
            SetEandPoisson(21000, 0.2f);
            PurposeType = PurposeTypeEnum.ElasticMaterial;
        }
    }
}
