/*
 * Takeda-type spring law. Like the elasto-plastic law, it keeps yield strengths, ultimate
 * strengths and ultimate strains per direction. It adds the ratios RatioEtcomp and RatioEttrac, a
 * FractureEnergy switch, and the two-element arrays Alfa_u, Alfa_r and G, with index 0 for tension
 * and index 1 for compression. The constructor fills all of these from scalar arguments.
 * PropOrthotropyParameter later blends the scalars and G with a second Takeda law.
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.ConstitutiveLaw
{
    [Serializable]
    public class ConstitutiveLawElastoPlasticTakeda : ConstitutiveLawBase
    {
        private double _poisson;
        private double _fy_c;
        private double _fy_t;
        private double _fu_c;
        private double _fu_t;
        private double _eps_u_c;
        private double _eps_u_t;
        private double _ratioEtcomp;
        private double _ratioEttrac;
        private bool _fractureEnergy;
        /// <summary>
        /// The three arrays are created with length 2 because the constructor and
        /// PropOrthotropyParameter write elements 0 and 1 directly. A shorter array assigned
        /// through a setter makes those writes throw IndexOutOfRangeException.
        /// </summary>
        private double[] _alfa_u = new double[2];
        private double[] _alfa_r = new double[2];
        private double[] _g = new double[2];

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

        [Serialize()]
        public double[] Alfa_u
        {
            get { return _alfa_u; }
            set { _alfa_u = value; }
        }

        [Serialize()]
        public double[] Alfa_r
        {
            get { return _alfa_r; }
            set { _alfa_r = value; }
        }

        [Serialize()]
        public double RatioEtcomp
        {
            get { return _ratioEtcomp; }
            set { _ratioEtcomp = value; }
        }

        [Serialize()]
        public double RatioEttrac
        {
            get { return _ratioEttrac; }
            set { _ratioEttrac = value; }
        }

        [Serialize()]
        public bool FractureEnergy
        {
            get { return _fractureEnergy; }
            set { _fractureEnergy = value; }
        }

        [Serialize()]
        public double[] G
        {
            get { return _g; }
            set { _g = value; }
        }

        /// <summary>
        /// The argument order differs from the storage order: alfa_u_t, alfa_r_t and Gt go to index
        /// 0, and the compression values go to index 1.
        /// </summary>
        public ConstitutiveLawElastoPlasticTakeda(int matKey,
            double _E,
            double Fm,
            double Ftm,
            double DuttComp,
            double DuttTr,
            bool isDuctComp,
            bool isDuctTraz,
            double alfa_u_t,
            double alfa_u_c,
            double alfa_r_t,
            double alfa_r_c,
            double RatioEtcomp,
            double RatioEttrac,
            bool isShear,
            int Fracture,
            double Gt, double Gc)
        {
            E = _E;
            MaterialKey = matKey;
            _fy_c = Fm;
            _fu_c = Fm;
            _fy_t = Ftm;
            _fu_t = Ftm;
            _ratioEtcomp = RatioEtcomp;
            _ratioEttrac = RatioEttrac;
            // isShear changes how a non-ductile ultimate strain is found. For shear, the ductility
            // argument is taken as the strain itself; otherwise it is multiplied by the yield
            // strain fy/E. With DuttComp = 5, Fm = 2 and E = 1000, a shear law stores 5 and a
            // non-shear law stores 5·2/1000 = 0.01. The ductile flag overrides both cases with
            // 1e20.
            if (isDuctComp)
            {
                _eps_u_c = 1e20;
            }
            else
            {
                if (isShear)
                {
                    _eps_u_c = DuttComp;
                }
                else
                {
                    _eps_u_c = (DuttComp * _fy_c) / E;
                }
            }
            if (isDuctTraz)
            {
                _eps_u_t = 1e20;
            }
            else
            {
                if (isShear)
                {
                    _eps_u_t = DuttTr;
                }
                else
                {
                    _eps_u_t = (DuttTr * _fy_t) / E;
                }
            }
            Type = SpringTypeEnum.ElastoPlasticTakeda;
            Alfa_r[0] = alfa_r_t;
            Alfa_r[1] = alfa_r_c;
            Alfa_u[0] = alfa_u_t;
            Alfa_u[1] = alfa_u_c;
            // Any non-zero Fracture value, including a negative one, turns the fracture-energy
            // option on.
            if (Fracture == 0)
            {
                FractureEnergy = false;
            }
            else
            {
                FractureEnergy = true;
            }
            G[0] = Gt;
            G[1] = Gc;
        }


        public ConstitutiveLawElastoPlasticTakeda()
        {
        }

        /// <summary>
        /// Casts law to a Takeda law, throwing InvalidCastException otherwise, and blends each
        /// value as own·c1² + other·c2². Alfa_u and Alfa_r are not blended and keep this law's
        /// values. G is changed element by element inside the existing array, so any other object
        /// holding the same array reference sees the new values too.
        /// </summary>
        public override void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law)
        {
            ConstitutiveLawElastoPlasticTakeda law2 = (ConstitutiveLawElastoPlasticTakeda)law;
            E = E * c1 * c1 + law2.E * c2 * c2;
            RatioEtcomp = RatioEtcomp * c1 * c1 + law2.RatioEtcomp * c2 * c2;
            RatioEttrac = RatioEttrac * c1 * c1 + law2.RatioEttrac * c2 * c2;
            Fy_c = Fy_c * c1 * c1 + law2.Fy_c * c2 * c2;
            Fy_t = Fy_t * c1 * c1 + law2.Fy_t * c2 * c2;
            Fu_c = Fu_c * c1 * c1 + law2.Fu_c * c2 * c2;
            Fu_t = Fu_t * c1 * c1 + law2.Fu_t * c2 * c2;
            Eps_u_c = Eps_u_c * c1 * c1 + law2.Eps_u_c * c2 * c2;
            Eps_u_t = Eps_u_t * c1 * c1 + law2.Eps_u_t * c2 * c2;
            G[0] = G[0] * c1 * c1 + law2.G[0] * c2 * c2;
            G[1] = G[1] * c1 * c1 + law2.G[1] * c2 * c2;

        }

    }
}
