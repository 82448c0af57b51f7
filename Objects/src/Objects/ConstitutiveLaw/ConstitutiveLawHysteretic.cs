/*
 * Holds the parameters of a serializable hysteretic spring law: strengths, ultimate strains,
 * stiffness ratios, curve types, and two-element alfa and G arrays ordered tension then
 * compression. The parameterized constructor turns user input into these fields, converting
 * non-shear ductilities into ultimate strains through E, so E has to be assigned before those
 * strains are computed. PropOrthotropyParameter then changes this instance in place, blending it
 * with another law using the squared weights c1² and c2².
 */
using System;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.ConstitutiveLaw
{
    /// <summary>
    /// Hysteretic law with selectable tension and compression curve shapes; arrays use index 0 for
    /// tension and 1 for compression.
    /// </summary>
    [Serializable]
    public class ConstitutiveLawHysteretic : ConstitutiveLawBase
    {
        /// <summary>
        /// Neither constructor sets this field, so it stays zero until the Poisson setter writes
        /// it.
        /// </summary>
        private double _poisson;
        private double _fy_c;
        private double _fy_t;
        private double _fu_c;
        private double _fu_t;
        private double _eps_u_c;
        private double _eps_u_t;
        private double _ratioEtcomp;
        private double _ratioEttrac;

        private HystereticTensileCurveTypeEnum _tensileCurveType;
        private HystereticCompressiveCurveTypeEnum _compressiveCurveType;

        /// <summary>
        /// Each array starts as two zeros; the constructor fills indices 0 and 1 in place through
        /// the getters rather than allocating new arrays.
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
            // The getter hands out the array itself, so a caller that writes into it changes this
            // law's state directly.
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
        public double[] G
        {
            get { return _g; }
            set { _g = value; }
        }

        [Serialize()]
        public HystereticTensileCurveTypeEnum TensileCurveType
        {
            get { return _tensileCurveType; }
            set { _tensileCurveType = value; }
        }

        [Serialize()]
        public HystereticCompressiveCurveTypeEnum CompressiveCurveType
        {
            get { return _compressiveCurveType; }
            set { _compressiveCurveType = value; }
        }

        /// <summary>
        /// Fm and Ftm are the compressive and tensile strengths; the alfa arguments arrive tension
        /// first, matching the array index order. A true isDuct flag makes its ductility argument
        /// irrelevant.
        /// </summary>
        public ConstitutiveLawHysteretic(int matKey,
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
            double Gt, double Gc,
            HystereticTensileCurveTypeEnum TensileCurveType,
            HystereticCompressiveCurveTypeEnum CompressiveCurveType)
        {
            // Yield and ultimate strengths start equal in each direction, like the other plastic
            // laws.
            E = _E;
            MaterialKey = matKey;
            _fy_c = Fm;
            _fu_c = Fm;
            _fy_t = Ftm;
            _fu_t = Ftm;
            _ratioEtcomp = RatioEtcomp;
            _ratioEttrac = RatioEttrac;
            // 1e20 marks unlimited ductility in compression; the tension branch below follows the
            // same rule.
            if (isDuctComp)
            {
                _eps_u_c = 1e20;
            }
            else
            {
                // Shear input is already a deformation; otherwise it is a ductility multiplied by
                // yield strain, fy / E.
                if (isShear)
                {
                    _eps_u_c = DuttComp;
                }
                else
                {
                    // E here is the value assigned at the top of the constructor. For example,
                    // DuttComp 4, Fm 20 and E 10000 give 4 × 20 / 10000 = 0.008; an E of zero
                    // would make this division return infinity or NaN.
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
                    // Same conversion for tension: DuttTr 5, Ftm 2 and E 10000 give 0.001.
                    _eps_u_t = (DuttTr * _fy_t) / E;
                }
            }
            Type = SpringTypeEnum.Hysteretic;
            Alfa_r[0] = alfa_r_t;
            Alfa_r[1] = alfa_r_c;
            Alfa_u[0] = alfa_u_t;
            Alfa_u[1] = alfa_u_c;
            this._tensileCurveType = TensileCurveType;
            this._compressiveCurveType = CompressiveCurveType;
            // G is tension then compression, matching the array index order.
            G[0] = Gt;
            G[1] = Gc;
        }


        /// <summary>
        /// Leaves every scalar at zero, both curve types at their enum default, and the arrays as
        /// two zeros.
        /// </summary>
        public ConstitutiveLawHysteretic()
        {
        }

        /// <summary>
        /// E is blended against any law; the other parameters only when the other law is also
        /// hysteretic, otherwise they keep this law's values.
        /// </summary>
        public override void PropOrthotropyParameter(double c1, double c2, ConstitutiveLawBase law)
        {
            // Weights are the squared coefficients, so c1 0.6 and c2 0.8 give 0.36 and 0.64; E 200
            // blended with 100 becomes 72 + 64 = 136. The weights add to one only when c1² + c2² =
            // 1.
            this.E = E * c1 * c1 + law.E * c2 * c2;
            // Any other kind of law changes only E, leaving every strength, strain and ratio of
            // this law as it was.
            if (law is ConstitutiveLawHysteretic)
            {
                ConstitutiveLawHysteretic law2 = (ConstitutiveLawHysteretic)law;
                RatioEtcomp = RatioEtcomp * c1 * c1 + law2.RatioEtcomp * c2 * c2;
                RatioEttrac = RatioEttrac * c1 * c1 + law2.RatioEttrac * c2 * c2;
                Fy_c = Fy_c * c1 * c1 + law2.Fy_c * c2 * c2;
                Fy_t = Fy_t * c1 * c1 + law2.Fy_t * c2 * c2;
                Fu_c = Fu_c * c1 * c1 + law2.Fu_c * c2 * c2;
                Fu_t = Fu_t * c1 * c1 + law2.Fu_t * c2 * c2;
                // A 1e20 marker on one side dominates the blend but is not kept exactly. For
                // example, 0.36 × 1e20 + 0.64 × 0.01 is about 3.6e19, so the result no longer
                // equals the 1e20 value.
                Eps_u_c = Eps_u_c * c1 * c1 + law2.Eps_u_c * c2 * c2;
                Eps_u_t = Eps_u_t * c1 * c1 + law2.Eps_u_t * c2 * c2;
                // Both entries are overwritten in the existing array, so any reference obtained
                // earlier through G sees the blended values.
                G[0] = G[0] * c1 * c1 + law2.G[0] * c2 * c2;
                G[1] = G[1] * c1 * c1 + law2.G[1] * c2 * c2;
                // A curve type cannot be averaged, so any non-zero weight on the other law makes
                // its curve types win, even a very small c2.
                if (c2 != 0)
                {
                    this._tensileCurveType = law2.TensileCurveType;
                    this._compressiveCurveType = law2.CompressiveCurveType;
                }
            }
        }
    }
}
