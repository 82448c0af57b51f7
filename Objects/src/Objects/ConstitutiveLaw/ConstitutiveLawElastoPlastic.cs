/*
 * Elasto-plastic spring law with separate yield strengths, ultimate strengths and ultimate strains
 * for compression and tension. The constructor derives the ultimate strains from ductility ratios.
 * PropOrthotropyParameter then blends every strength and strain with a second law of the same
 * class.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.ConstitutiveLaw
{
    [Serializable]
    public class ConstitutiveLawElastoPlastic : ConstitutiveLawBase
    {
        private double _poisson;
        private double _fy_c;
        private double _fy_t;
        private double _fu_c;
        private double _fu_t;
        private double _eps_u_c;
        private double _eps_u_t;

        [Serialize()]
        public double Poisson
        {
            get { return _poisson; }
            set { _poisson = value; }
        }

        [Serialize()]
        public double Fy_c
        {
            get { return _fy_c; }
            set { _fy_c = value; }
        }

        [Serialize()]
        public double Fy_t
        {
            get { return _fy_t; }
            set { _fy_t = value; }
        }

        [Serialize()]
        public double Fu_c
        {
            get { return _fu_c; }
            set { _fu_c = value; }
        }

        [Serialize()]
        public double Fu_t
        {
            get { return _fu_t; }
            set { _fu_t = value; }
        }

        [Serialize()]
        public double Eps_u_c
        {
            get { return _eps_u_c; }
            set { _eps_u_c = value; }
        }

        [Serialize()]
        public double Eps_u_t
        {
            get { return _eps_u_t; }
            set { _eps_u_t = value; }
        }

        /// <summary>
        /// Yield and ultimate strengths are set to the same value in each direction, Fm for
        /// compression and Ftm for tension.
        /// </summary>
        public ConstitutiveLawElastoPlastic(int matKey, double _E, double Fm, double Ftm, double DuttComp, double DuttTr, bool isDuctComp, bool isDuctTraz)
        {
            E = _E;
            MaterialKey = matKey;
            _fy_c = Fm;
            _fu_c = Fm;
            _fy_t = Ftm;
            _fu_t = Ftm;
            // The ultimate strain is the ductility ratio times the yield strain fy/E. For example,
            // DuttComp = 4, Fm = 20 and E = 10000 give 4·20/10000 = 0.008. The ductile flag
            // replaces this with 1e20, an effectively unbounded strain. E is assigned above
            // because it is the divisor here.
            if(isDuctComp)
            {
                _eps_u_c = 1e20;
            }
            else
            {
                _eps_u_c = (DuttComp * _fy_c) / E;
            }
            if(isDuctTraz)
            {
                _eps_u_t = 1e20;
            }
            else
            {
                _eps_u_t = (DuttTr * _fy_t) / E;
            }
            Type = SpringTypeEnum.ElastoPlastic;
        }
               

        public ConstitutiveLawElastoPlastic()
        {
        }

        /// <summary>
        /// The cast requires law to be an ElastoPlastic law and throws InvalidCastException
        /// otherwise. Each quantity becomes own·c1² + other·c2², and each line reads this
        /// instance's current value before overwriting it.
        /// </summary>
        public override void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law)
        {
            ConstitutiveLawElastoPlastic law2 = (ConstitutiveLawElastoPlastic)law;
            E = E * c1 * c1 + law2.E * c2 * c2;
            Fy_c = Fy_c * c1 * c1 + law2.Fy_c * c2 * c2;
            Fy_t = Fy_t * c1 * c1 + law2.Fy_t * c2 * c2;
            Fu_c = Fu_c * c1 * c1 + law2.Fu_c * c2 * c2;
            Fu_t = Fu_t * c1 * c1 + law2.Fu_t * c2 * c2;
            Eps_u_c = Eps_u_c * c1 * c1 + law2.Eps_u_c * c2 * c2;
            Eps_u_t = Eps_u_t * c1 * c1 + law2.Eps_u_t * c2 * c2;
        }

    }
}
