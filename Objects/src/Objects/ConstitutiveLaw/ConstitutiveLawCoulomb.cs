/*
 * Holds the parameters of a Coulomb-type spring law as serialized properties: elastic and shear
 * moduli, initial strength Fy_0, friction coefficient Mu, ultimate displacement U_r and several
 * stiffness and strain ratios. The full constructor fills them and picks the spring type from a
 * global default flag. PropOrthotropyParameter later blends this law in place with a second law,
 * so that one spring can combine two directions.
 */
using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.ConstitutiveLaw
{
    [Serializable]
    public class ConstitutiveLawCoulomb : ConstitutiveLawBase
    {
        private double _G;
        [Serialize()]
        public double PlasticStiffnessRatio { get; set; }
        [Serialize()]
        public double ReloadStiffnessRatio { get; set; }
        [Serialize()]
        public double MaxTensileRatio { get; set; }
        private bool _FractureEnergy;
        private double _poisson;
        private double _fy_0;
        private double _mu;
        private ShearYieldingDomainEnum _subLaw;
        private double _u_r;
        private double _H;
        private double _beta;
        private double _gamma;
        private UnloadType _unload_t;
        private UnloadType _unload_c;
        private bool _CheckContactArea;

        [Serialize()]
        public bool CheckContactArea
        {
            get { return _CheckContactArea; }
            set { _CheckContactArea = value; }
        }

        [Serialize()]
        public bool FractureEnergy
        {
            get { return _FractureEnergy; }
            set { _FractureEnergy = value; }
        }

        [Serialize()]
        public double G
        {
            get { return _G; }
            set { _G = value; }
        }

        [Serialize()]
        public double Poisson
        {
            get { return _poisson; }
            set { _poisson = value; }
        }

        [Serialize()]
        public double Fy_0
        {
            get { return _fy_0; }
            set { _fy_0 = value; }
        }

        [Serialize()]
        public double Mu
        {
            get { return _mu; }
            set { _mu = value; }
        }

        [Serialize()]
        public ShearYieldingDomainEnum SubLaw
        {
            get { return _subLaw; }
            set { _subLaw = value; }
        }

        [Serialize()]
        public double U_r
        {
            get { return _u_r; }
            set { _u_r = value; }
        }

        [Serialize()]
        public double H
        {
            get { return _H; }
            set { _H = value; }
        }

        [Serialize()]
        public double Bcacovic { get; set; }

        [Serialize()]
        public double Beta
        {
            get { return _beta; }
            set { _beta = value; }
        }

        [Serialize()]
        public double Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }

        [Serialize()]
        public UnloadType Unload_t
        {
            get { return _unload_t; }
            set { _unload_t = value; }
        }

        [Serialize()]
        public UnloadType Unload_c
        {
            get { return _unload_c; }
            set { _unload_c = value; }
        }

        [Serialize()]
        public bool IsDuctilityFixed { get; set; }

        [Serialize()]
        public double PlasticStiffnessRatio2 { get; set; }

        [Serialize()]
        public double PlasticStrainRatio { get; set; }

        public ConstitutiveLawCoulomb()
        {
        }

        /// <summary>
        /// Several parameter names shadow fields (_beta, _FractureEnergy) or properties
        /// (MaxTensileRatio and the ratios), so the body reaches the members through this. or the
        /// property setters; assigning to the bare name would only change the argument. Poisson, H,
        /// Gamma and both unload types are not set here and keep their default values.
        /// </summary>
        public ConstitutiveLawCoulomb(int matKey,
            double _E,
            ShearYieldingDomainEnum subLaw,
            double fy_0,
            double mu,
            bool IsDuctility,
            double duct,
            double _beta,
            bool _FractureEnergy,
            double Gs,
            bool checkContactArea,
            double MaxTensileRatio,
            double PlasticStiffnessRatio,
            double ReloadStiffnessRatio,
            double PlasticStiffnessRatio2,
            double PlasticStrainRatio,
            double Bcacovic = 0)
        {
            G = Gs;
            FractureEnergy = _FractureEnergy;
            CheckContactArea = checkContactArea;

            E = _E;
            MaterialKey = matKey;
            // The spring type comes from the global DefaultValues.SpringCoulomb03 flag and not
            // from any argument, so two laws built with the same arguments get different Type
            // values if that flag changes between the calls.
            if (DefaultValues.SpringCoulomb03)
            {
                Type = SpringTypeEnum.Coulomb03;
            }
            else
            {
                Type = SpringTypeEnum.Coulomb02;
            }
            _subLaw = subLaw;
            _fy_0 = fy_0;
            _mu = mu;
            Beta = _beta;
            this.MaxTensileRatio = MaxTensileRatio;
            this.PlasticStiffnessRatio = PlasticStiffnessRatio;
            this.ReloadStiffnessRatio = ReloadStiffnessRatio;
            this.PlasticStiffnessRatio2 = PlasticStiffnessRatio2;
            this.PlasticStrainRatio = PlasticStrainRatio;
            // IsDuctilityFixed is the negation of IsDuctility: when IsDuctility is true the
            // ultimate displacement is unbounded and duct is ignored.
            IsDuctilityFixed = !IsDuctility;
            this.Bcacovic = Bcacovic;
            // 1e20 serves as an effectively unlimited ultimate displacement; otherwise duct is
            // stored exactly as given, with no scaling by strength or stiffness.
            if (IsDuctility)
            {
                U_r = 1e20;
            }
            else
            {
                U_r = duct;
            }
        }


        /// <summary>
        /// Blends this law with law in place, weighting this law's values by c1² and the other
        /// law's values by c2². For example, c1 = 0.6, c2 = 0.8, E = 1000 and law.E = 2000 give
        /// 0.36·1000 + 0.64·2000 = 1640. Each branch casts according to law.Type, so an object
        /// whose Type does not match its class throws InvalidCastException. Types not listed fall
        /// through the switch and leave this law unchanged.
        /// </summary>
        public override void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law)
        {
            switch (law.Type)
            {
                // An elastic partner contributes only stiffness; strength, friction and ultimate
                // displacement keep this law's values.
                case SpringTypeEnum.LinearElastic:
                    {
                        ConstitutiveLawElastic law2 = (ConstitutiveLawElastic)law;
                        E = E * c1 * c1 + law2.E * c2 * c2;
                        Fy_0 = Fy_0;
                        Mu = Mu;
                        U_r = U_r;
                        return;
                    }
                // Both Coulomb variants use this same class, so all four quantities are blended
                // with the same weights.
                case SpringTypeEnum.Coulomb02:
                case SpringTypeEnum.Coulomb03:
                    {
                        ConstitutiveLawCoulomb law2 = (ConstitutiveLawCoulomb)law;
                        E = E * c1 * c1 + law2.E * c2 * c2;
                        Fy_0 = Fy_0 * c1 * c1 + law2.Fy_0 * c2 * c2;
                        Mu = Mu * c1 * c1 + law2.Mu * c2 * c2;
                        U_r = U_r * c1 * c1 + law2.U_r * c2 * c2;
                        return;
                    }
            }
        }
    }
}
