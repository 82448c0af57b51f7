/*
 * Models a hysteretic spring whose positive and negative sides live in paired arrays, index 0 for
 * the positive side and index 1 for the side the setup methods store negated. The setup methods
 * derive yield forces Fy, post-yield slopes Kt, ultimate displacements Ur and the alfa factors
 * from a constitutive law and geometry. SetInitial then resets the state and seeds Umax and
 * Uy_corr with the yield displacements Fy/K. GetPhaseNew picks the next phase from Phase and the
 * sign of a step, and GetKcorr turns Phase into a stiffness through K_pl, K_u and K_r.
 */
using MatrixManager;
using System;
using System.Linq;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using Objects.ConstitutiveLaw;
using static System.Math;
using TeltaZo;
using Microsoft.Xna.Framework;
using System.Windows.Forms;


namespace Objects
{
    [Serializable]
    [Serialize("LorveMex.Objects.SpringElastoPlasticTakeda", null, true)]
    public class SpringElastoPlasticTakeda : Spring
    {
        /// <summary>
        /// Umax and Uy_corr start at the yield displacements set by SetInitial and feed K_u, K_r
        /// and Fy_corr; Ur bounds the curve in Fy_corr, GetPhaseNew and BackBoneCurve.
        /// </summary>
        private double[] _umax = new double[] { 0.0, 0.0 };
        private double[] _uy_corr = new double[] { 0.0, 0.0 };
        private double[] _fy = new double[] { 0.0, 0.0 };
        private double[] _ur = new double[] { 0.0, 0.0 };
        private double[] _kt = new double[] { 0.0, 0.0 };
        private double[] _alfau = new double[] { 0.0, 0.0 };
        private double[] _alfar = new double[] { 0.0, 0.0 };

        /// <summary>
        /// These private wrappers let the serializer store each array entry under its own name;
        /// they go through the current array, so they follow any array a public setter swaps in.
        /// </summary>
        [Serialize("Kt1", null, true)]
        private double kt1 { get { return _kt[0]; } set { _kt[0] = value; } }
        [Serialize("Kt2", null, true)]
        private double kt2 { get { return _kt[1]; } set { _kt[1] = value; } }
        [Serialize("Fy1", null, true)]
        private double fy1 { get { return _fy[0]; } set { _fy[0] = value; } }
        [Serialize("Fy2", null, true)]
        private double fy2 { get { return _fy[1]; } set { _fy[1] = value; } }
        [Serialize("Ur1", null, true)]
        private double ur1 { get { return _ur[0]; } set { _ur[0] = value; } }
        [Serialize("Ur2", null, true)]
        private double ur2 { get { return _ur[1]; } set { _ur[1] = value; } }
        [Serialize("AlfaU1", null, true)]
        private double alfaU1 { get { return _alfau[0]; } set { _alfau[0] = value; } }
        [Serialize("AlfaU2", null, true)]
        private double alfaU2 { get { return _alfau[1]; } set { _alfau[1] = value; } }
        [Serialize("AlfaR1", null, true)]
        private double alfaR1 { get { return _alfar[0]; } set { _alfar[0] = value; } }
        [Serialize("AlfaR2", null, true)]
        private double alfaR2 { get { return _alfar[1]; } set { _alfar[1] = value; } }

        /// <summary>
        /// The setters keep the given array itself, not a copy, so after Fy = someArray the writes
        /// such as Fy[0] = ... in the setup methods also change the caller's array.
        /// </summary>
        public double[] Kt { get { return _kt; } set { _kt = value; } }
        public double[] Umax { get { return _umax; } set { _umax = value; } }
        public double[] Uy_corr { get { return _uy_corr; } set { _uy_corr = value; } }
        public double[] Fy { get { return _fy; } set { _fy = value; } }
        public double[] Ur { get { return _ur; } set { _ur = value; } }
        public double[] Alfau { get { return _alfau; } set { _alfau = value; } }
        public double[] Alfar { get { return _alfar; } set { _alfar = value; } }

        /// <summary>
        /// Every constructor calls this first, so Type is fixed and U and F start at zero before
        /// any parameter is stored.
        /// </summary>
        public void Init()
        {
            Type = SpringTypeEnum.ElastoPlasticTakeda;
            U = 0.0;
            F = 0.0;
        }

        public SpringElastoPlasticTakeda()
        {
            Init();
        }

        /// <summary>
        /// Values are copied entry by entry into this spring's own arrays, so the two springs share
        /// no arrays afterwards.
        /// </summary>
        public SpringElastoPlasticTakeda(SpringElastoPlasticTakeda sp)
        {
            Init();
            this.K = sp.K;
            this._fy[0] = sp.Fy[0];
            this._fy[1] = sp.Fy[1];
            this._ur[0] = sp.Ur[0];
            this._ur[1] = sp.Ur[1];
            this._alfar[0] = sp._alfar[0];
            this._alfar[1] = sp._alfar[1];
            this._alfau[0] = sp._alfau[0];
            this._alfau[1] = sp._alfau[1];
        }

        /// <summary>
        /// Parameters come in pairs with the positive side first: Kt, then Fy, then Ur, then Alfau
        /// before Alfar. SetInitial runs last because it divides Fy by K.
        /// </summary>
        public SpringElastoPlasticTakeda(double _k, double _k1, double _k2, double _fyt, double _fyc, double _urt, double _urc, double _alfaut, double _alfauc, double _alfart, double _alfarc)
        {
            Init();
            this.K = _k;
            this.Kt[0] = _k1;
            this.Kt[1] = _k2;
            this.Fy[0] = _fyt;
            this.Fy[1] = _fyc;
            this.Ur[0] = _urt;
            this.Ur[1] = _urc;
            this.Alfau[0] = _alfaut;
            this.Alfau[1] = _alfauc;
            this.Alfar[0] = _alfart;
            this.Alfar[1] = _alfarc;
            SetInitial();
        }

        /// <summary>
        /// K is set before Kt because Kt is K times the law's ratio. Fy is the law's stress times
        /// area, and Ur is its strain times half the length: area 0.01 and stress 2e6 give Fy[0] =
        /// 2e4, and length 0.4 with strain 0.005 gives Ur[0] = 0.001. A law of any other type makes
        /// the casts throw InvalidCastException.
        /// </summary>
        public override void SetQuadTrasvSpring(double k, double area, double length, ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;

            Fy[0] = area * ((ConstitutiveLawElastoPlasticTakeda)law).Fy_t;
            Fy[1] = -area * ((ConstitutiveLawElastoPlasticTakeda)law).Fy_c;
            Kt[0] = K * ((ConstitutiveLawElastoPlasticTakeda)law).RatioEttrac;
            Kt[1] = K * ((ConstitutiveLawElastoPlasticTakeda)law).RatioEtcomp;
            Ur[0] = length / 2 * ((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_t;
            Ur[1] = -length / 2 * ((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_c;
            Alfar[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[0];
            Alfar[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[1];
            Alfau[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[0];
            Alfau[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[1];
        }

        /// <summary>
        /// Derives the same quantities as SetQuadTrasvSpring from the same law fields.
        /// </summary>
        public override void SetSolidTrasvSpring(double k, double area, double length, Microsoft.Xna.Framework.Vector3[] punti_fibra, ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;

            Fy[0] = area * ((ConstitutiveLawElastoPlasticTakeda)law).Fy_t;
            Fy[1] = -area * ((ConstitutiveLawElastoPlasticTakeda)law).Fy_c;
            Kt[0] = K * ((ConstitutiveLawElastoPlasticTakeda)law).RatioEttrac;
            Kt[1] = K * ((ConstitutiveLawElastoPlasticTakeda)law).RatioEtcomp;
            Ur[0] = length / 2 * ((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_t;
            Ur[1] = -length / 2 * ((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_c;
            Alfar[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[0];
            Alfar[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[1];
            Alfau[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[0];
            Alfau[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[1];
        }

        /// <summary>
        /// Fy, Ur and the alfa factors follow SetQuadTrasvSpring; Kt is not assigned here and keeps
        /// its previous value.
        /// </summary>
        public override void SetVertexTrasvSpring(double k, double area, double length, Microsoft.Xna.Framework.Vector3[] punti_fibra, ConstitutiveLawBase law)
        {
            K = k;
            Area = area;
            Length = length;

            Fy[0] = area * ((ConstitutiveLawElastoPlasticTakeda)law).Fy_t;
            Fy[1] = -area * ((ConstitutiveLawElastoPlasticTakeda)law).Fy_c;
            Ur[0] = length / 2 * ((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_t;
            Ur[1] = -length / 2 * ((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_c;
            Alfar[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[0];
            Alfar[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[1];
            Alfau[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[0];
            Alfau[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[1];
        }

        /// <summary>
        /// This reads the spring's current Area and the base MaxU, not parameters, so both must be
        /// set beforehand. Yield is symmetric, with Fy[1] = -Fy[0].
        /// </summary>
        public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, Element eI, ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
        {
            var E = ((ConstitutiveLawElastoPlasticTakeda)Law).E;
            this.K = k;
            // For these three collocations the final Kt is 1e-06 times K, otherwise 0.0001 times
            // K; K = 1e8 gives 100 or 10000.
            if (Law.Collocation == ConstitutiveLawCollocation.IsUniDir || Law.Collocation == ConstitutiveLawCollocation.IsPinUniDir || Law.Collocation == ConstitutiveLawCollocation.IsGap)
            {
                Fy[0] = Area * ((ConstitutiveLawElastoPlasticTakeda)Law).Fy_t;
                Fy[1] = -Fy[0];
                Ur[0] = MaxU;
                Ur[1] = -100000;
                Kt[0] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                Kt[1] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                // preferiamo dei valori piu piccoli per rotazioni parallele e quindi abbiamo quest assegnazione
                Kt[0] = 1e-06 * K;
                Kt[1] = 1e-06 * K;

            }
            else
            {
                Fy[0] = Area * ((ConstitutiveLawElastoPlasticTakeda)Law).Fy_t;
                Fy[1] = -Fy[0];
                Ur[0] = MaxU;
                Ur[1] = -100000;
                Kt[0] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                Kt[1] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                // preferiamo dei valori piu piccoli per rotazioni parallele e quindi abbiamo quest assegnazione
                Kt[0] = 0.0001 * K;
                Kt[1] = 0.0001 * K;
            }
        }

        /// <summary>
        /// Same assignments as SetQuadSlidSpring, including its use of the current Area and MaxU.
        /// </summary>
        public override void SetSolidSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, ComputationalElement el, ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
        {
            var E = ((ConstitutiveLawElastoPlasticTakeda)Law).E;
            this.K = k;
            if (Law.Collocation == ConstitutiveLawCollocation.IsUniDir || Law.Collocation == ConstitutiveLawCollocation.IsPinUniDir || Law.Collocation == ConstitutiveLawCollocation.IsGap)
            {
                Fy[0] = Area * ((ConstitutiveLawElastoPlasticTakeda)Law).Fy_t;
                Fy[1] = -Fy[0];
                Ur[0] = MaxU;
                Ur[1] = -100000;
                Kt[0] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                Kt[1] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                // preferiamo dei valori piu piccoli per rotazioni parallele e quindi abbiamo quest assegnazione
                Kt[0] = 1e-06 * K;
                Kt[1] = 1e-06 * K;

            }
            else
            {
                Fy[0] = Area * ((ConstitutiveLawElastoPlasticTakeda)Law).Fy_t;
                Fy[1] = -Fy[0];
                Ur[0] = MaxU;
                Ur[1] = -100000;
                Kt[0] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                Kt[1] = K * ((ConstitutiveLawElastoPlasticTakeda)Law).RatioEttrac;
                // preferiamo dei valori piu piccoli per rotazioni parallele e quindi abbiamo quest assegnazione
                Kt[0] = 0.0001 * K;
                Kt[1] = 0.0001 * K;
            }
        }

        /// <summary>
        /// Both branches store the same Fy and Ur; Kt, Alfar and Alfau keep their previous values.
        /// </summary>
        public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, Element I, ConstitutiveLawBase Law)
        {
            K = k;
            var E = Law.E;

            if (Law.Collocation == ConstitutiveLawCollocation.IsUniDir || Law.Collocation == ConstitutiveLawCollocation.IsPinUniDir || Law.Collocation == ConstitutiveLawCollocation.IsGap)
            {
                Fy[0] = Area * ((ConstitutiveLawElastoPlasticTakeda)Law).Fy_t;
                Fy[1] = -Fy[0];
                Ur[0] = MaxU;
                Ur[1] = -100000;
            }
            else
            {
                Fy[0] = Area * ((ConstitutiveLawElastoPlasticTakeda)Law).Fy_t;
                Fy[1] = -Fy[0];
                Ur[0] = MaxU;
                Ur[1] = -100000;
            }
        }

        /// <summary>
        /// Fy and Ur take the caller's arrays by reference. The alfa arrays become fresh zero
        /// pairs, so K_u returns K and K_r returns its K2 term: K1 + (1 - 0)(K2 - K1) = K2.
        /// </summary>
        public override void SetQuadDiagonal(double k, double[] fy, double mu, double[] ur, double PlasticStiffnessRatio, double ReloadStiffnessRatio, double MaxTensileStress, double PlasticStiffnessRatio2, double PlasticStrainRatio, ShearYieldingDomainEnum ConstitutiveLawMasonryShear, bool IsDuctilityFixed, double Bcacovic)
        {
            K = k;
            Fy = fy;
            Ur = ur;

            Alfar = new double[2] { 0, 0 };
            Alfau = new double[2] { 0, 0 };
        }

        /// <summary>
        /// Area and Length are read from the spring, so they must be set before this call. Every
        /// branch zeroes Kt, which gives K_pl a flat post-yield branch.
        /// </summary>
        public override void SetTrussSpring(double k, ConstitutiveLawBase law, bool ResistsCompression)
        {
            K = k;
            if (law.Type == SpringTypeEnum.LinearElastic)
            {
                Kt[0] = 0;
                Kt[1] = 0;
                // A LinearElastic law yields at MaxF in the positive direction and has zero
                // compressive yield force.
                Fy[0] = MaxF;
                Fy[1] = 0;
                Ur[0] = MaxF;
                Ur[1] = -1e20;
            }
            else
            {
                Kt[0] = 0;
                Kt[1] = 0;
                if (ResistsCompression)
                {
                    // Here Fy uses the law's Fu values, and Ur uses its strains times the full
                    // Length rather than half of it.
                    Fy[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Fu_t * Area;
                    Fy[1] = -((ConstitutiveLawElastoPlasticTakeda)law).Fu_c * Area;
                    Ur[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_t * Length;
                    Ur[1] = -((ConstitutiveLawElastoPlasticTakeda)law).Eps_u_c * Length;
                    Alfar[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[0];
                    Alfar[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_r[1];
                    Alfau[0] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[0];
                    Alfau[1] = ((ConstitutiveLawElastoPlasticTakeda)law).Alfa_u[1];
                }
                else
                {
                    // This branch casts to ConstitutiveLawElastoPlastic, so the law must be of
                    // that type; the compressive yield force is a tiny -0.0001.
                    Fy[0] = ((ConstitutiveLawElastoPlastic)law).Fu_t * Area;
                    Fy[1] = -0.0001;
                    Ur[0] = ((ConstitutiveLawElastoPlastic)law).Eps_u_t * Length;
                    Ur[1] = -1e20;
                    Alfar[0] = 0; // ELASTIC SPRINGS DO NOT NEED ALPHAR BECAUSE THAT IS USED FOR THE RELOAD AND FOR THE ELASTIC SPRINGS THERE IS NOT A RELOAD
                    Alfar[1] = 0;
                    Alfau[0] = 0;
                    // With Alfau[1] at 1, K_u(1, U) drops its K term and returns only (Fy[1] +
                    // Kt[1](Umax[1] - Fy[1]/K)) / U.
                    Alfau[1] = 1;
                }
            }
        }

        /// <summary>
        /// Uses only the current Phase and the sign of du. A du of zero takes the non-positive path
        /// in the Elastic, Plastic_t and tension unload or reload cases, and the non-negative path
        /// in the Plastic_c and compression unload or reload cases. Phases without a case, and
        /// RuptureTraz with du &gt;= 0, return the initial Elastic value.
        /// </summary>
        private PhaseEnum GetPhaseNew(double du)
        {
            PhaseEnum ret = PhaseEnum.Elastic;

            switch (Phase)
            {
                case PhaseEnum.Elastic:
                    if (du > 0)
                    {
                        ret = PhaseEnum.Plastic_t;
                    }
                    else
                    {
                        ret = PhaseEnum.Plastic_c;
                    }
                    break;
                case PhaseEnum.Plastic_t:
                    if (du > 0)
                    {
                        ret = PhaseEnum.RuptureTraz;
                    }
                    else
                    {
                        ret = PhaseEnum.Unload_t;
                    }
                    break;
                case PhaseEnum.Plastic_c:
                    if (du < 0)
                    {
                        ret = PhaseEnum.RuptureComp;
                    }
                    else
                    {
                        ret = PhaseEnum.Unload_c;
                    }
                    break;
                case PhaseEnum.Unload_t:
                case PhaseEnum.Reload_t:
                    if (du > 0)
                    {
                        ret = PhaseEnum.Plastic_t;
                    }
                    else
                    {
                        ret = PhaseEnum.Reload_c;
                    }
                    break;
                case PhaseEnum.Unload_c:
                case PhaseEnum.Reload_c:
                    if (du < 0)
                    {
                        ret = PhaseEnum.Plastic_c;
                    }
                    else if (Umax[0] > Ur[0])
                    {
                        ret = PhaseEnum.RuptureTraz;
                    }
                    else
                    {
                        ret = PhaseEnum.Reload_t;
                    }
                    break;
                case PhaseEnum.RuptureTraz:
                    if (du < 0)
                    {
                        ret = PhaseEnum.Reload_c;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// K while elastic, Kt on a plastic branch, and K_u or K_r from the current U and F while
        /// unloading or reloading. Any rupture phase gives zero, and an unlisted phase gives -1.
        /// </summary>
        private double GetKcorr()
        {
            switch (Phase)
            {
                case PhaseEnum.Elastic:
                    return K;
                case PhaseEnum.Plastic_t:
                    return K_pl(0);
                case PhaseEnum.Plastic_c:
                    return K_pl(1);
                case PhaseEnum.Reload_c:
                    return K_r(1, F, U);
                case PhaseEnum.Reload_t:
                    return K_r(0, F, U);
                case PhaseEnum.Unload_t:
                    return K_u(0, U);
                case PhaseEnum.Unload_c:
                    return K_u(1, U);
                case PhaseEnum.RuptureTraz:
                    return 0.0;
                case PhaseEnum.RuptureComp:
                    return 0.0;
                case PhaseEnum.Rupture:
                    return 0.0;
                default:
                    return -1;
            }
        }

        private double K_pl(int i)
        {
            return Kt[i];
        }

        /// <summary>
        /// Blends K with the backbone force at Umax, Fy + Kt(Umax - Fy/K), divided by the current
        /// displacement, weighted by Alfau. For K 100, Fy 10, Kt 10 and Umax 0.2 that force is 11,
        /// so U 0.15 gives about 73.3, and Alfau 0.5 gives 50 + 36.7 = 86.7. A U of exactly zero
        /// returns K and skips the division.
        /// </summary>
        private double K_u(int i, double Spostamento)
        {
            if (Spostamento != 0)
                return K * (1 - Alfau[i]) + ((Fy[i] + Kt[i] * (Umax[i] - Fy[i] / K)) / (Spostamento) * Alfau[i]);
            else
                return K;
        }

        /// <summary>
        /// K1 is the secant from (U, F) to (Umax, Fy_corr), or from the origin when either
        /// coordinate is within 1e-5 of that target. K2 is the secant to the yield point (Fy/K,
        /// Fy), and Alfar 1 gives K1 while 0 gives K2. For K 100, Fy 10, Umax 0.2, Fy_corr 11, U 0
        /// and F -5: K1 = 80, K2 = 150, and Alfar 0.5 gives 115.
        /// </summary>
        private double K_r(int i, double Forza, double Spostamento)
        {
            double K1 = 0;
            if (System.Math.Abs(Umax[i] - Spostamento) > 0.00001 && System.Math.Abs(Fy_corr(i) - Forza) > 0.00001)
            {
                K1 = System.Math.Abs((Fy_corr(i) - Forza) / (Umax[i] - Spostamento));
            }
            else
                K1 = System.Math.Abs(Fy_corr(i) / Umax[i]);

            var K2 = System.Math.Abs((Fy[i] - Forza) / ((Fy[i] / K) - Spostamento));

            return K1 + (1 - Alfar[i]) * (K2 - K1);
        }

        /// <summary>
        /// Returns the backbone force at Uy_corr, or zero once a side is at least 1e-5 past its Ur.
        /// The negative check zeroes both indices, but the positive check zeroes only index 0;
        /// Ur[1] -0.05 and Umax[1] -0.06 make both calls return 0.
        /// </summary>
        private double Fy_corr(int i)
        {
            if ((Umax[1] + 0.00001) <= Ur[1] || ((Umax[0] - 0.00001 >= Ur[0]) && (i == 0)))
                return 0;
            else
                return Fy[i] + Kt[i] * (Uy_corr[i] - Fy[i] / K);
        }

        /// <summary>
        /// Measures the step's mismatch with the tangent, |K_tang*duu - dFF|, as a fraction of the
        /// yield force on the relevant side. Rupture uses |F/Fy| instead, and other cases pick the
        /// side from the sign of F. K_tang 100, duu 0.01, dFF 0.8 and Fy[0] 10 give |1 - 0.8|/10 =
        /// 0.02.
        /// </summary>
        private double CalcolaErrore(PhaseEnum Phase_old, PhaseEnum Phase_new, double dFF, double duu)
        {
            double errore;

            if (Phase_old == PhaseEnum.Elastic && Phase_new == PhaseEnum.Plastic_t)
                errore = errore = System.Math.Abs((K_tang * duu - dFF) / Fy[0]);

            else if (Phase_old == PhaseEnum.Elastic && Phase_new == PhaseEnum.Plastic_c)
                errore = System.Math.Abs((K_tang * duu - dFF) / Fy[1]);

            else if (Phase_old == PhaseEnum.Plastic_t && Phase_new == PhaseEnum.Elastic)
                errore = -dFF / Fy[0];

            else if (Phase_old == PhaseEnum.Plastic_c && Phase_new == PhaseEnum.Elastic)
                errore = -dFF / Fy[1];

            // massimi e minimi
            else if (Phase_new == PhaseEnum.RuptureComp)
                errore = System.Math.Abs(F / Fy[1]);

            else if (Phase_new == PhaseEnum.RuptureTraz)
                errore = System.Math.Abs(F / Fy[0]);

            else if (F >= 0)
                errore = System.Math.Abs((K_tang * duu - dFF) / Fy[0]);

            else
                errore = System.Math.Abs((K_tang * duu - dFF) / Fy[1]);

            // Only the plastic-to-elastic branches can be negative here, because the others
            // already take Abs.
            if (errore < 0)
                errore = errore * -1;

            return errore;
        }

        private double Zero(double p)
        {
            return 0.0;
        }

        /// <summary>
        /// Must run after K and Fy are set: Fy of 10 and -8 with K 100 seed Umax and Uy_corr with
        /// 0.1 and -0.08. Phase returns to Elastic with K_tang equal to K before revertToStart.
        /// </summary>
        public override void SetInitial()
        {
            K_tang = K;
            U = 0.0;
            F = 0.0;
            Phase = PhaseEnum.Elastic;
            Umax[0] = Fy[0] / K;
            Umax[1] = Fy[1] / K;
            Uy_corr[0] = Fy[0] / K;
            Uy_corr[1] = Fy[1] / K;
            isOn = true;

            revertToStart();
        }

        /// <summary>
        /// This spring keeps no separate trial and committed state: the current displacement U and
        /// force F stand for both, so the energy increment between them is zero.
        /// </summary>
        protected override double TrialStrain { get { return U; } }
        protected override double CommitStrain { get { return U; } }
        protected override double TrialStress { get { return F; } }
        protected override double CommitStress { get { return F; } }

        /// <summary>
        /// Zeroing F makes the switched-off spring carry no force; U and all parameters are kept.
        /// </summary>
        public override void TurnOff()
        {
            isOn = false;
            F = 0.0;
        }

        /// <summary>
        /// Only the flag changes; F keeps the zero that TurnOff set.
        /// </summary>
        public override void TurnOn()
        {
            isOn = true;
        }

        /// <summary>
        /// Returns how far |U| lies beyond the yield displacement on U's side, or zero inside it; a
        /// U of zero counts as the positive side. Fy[0] 10, K 100 and U 0.25 give 0.15.
        /// </summary>
        public override double GetUp() // per gamma_p
        {
            double LimiteElastico = 0.0;
            if (U >= 0)
                LimiteElastico = _fy[0];
            else
            {
                LimiteElastico = _fy[1];
            }
            // distanza funzione del tipo e del senso di utilizzo
            double Elastici = LimiteElastico / K;
            if (Math.Abs(U) < Math.Abs(Elastici))
                return 0.0;
            else
                return Math.Abs(U) - Math.Abs(Elastici);
        }

        /// <summary>
        /// Returns the internal array itself, so writes by the caller change this spring's Ur.
        /// </summary>
        public override double[] GetUr() //per gamma_p 
        {
            return _ur;
        }

        /// <summary>
        /// A zero Length gives infinity, or NaN when GetUp is also zero.
        /// </summary>
        public override float GetStrainPlastic()
        {
            return Convert.ToSingle(GetUp() / Length);
        }

        /// <summary>
        /// GetUp 0.15 with Ur[0] 0.6 gives 0.25.
        /// </summary>
        public override float GetUpOverUr()
        {
            double GetUp_ = this.GetUp();
            if (U >= 0)
                return Convert.ToSingle(Math.Abs(GetUp_ / _ur[0]));
            else
                return Convert.ToSingle(Math.Abs(GetUp_ / _ur[1]));
        }

        /// <summary>
        /// Returns nine points from negative to positive displacement: three negative end points,
        /// negative yield, origin, positive yield and three positive end points. ascMin and ascMax
        /// are value parameters, so reassigning them here does not reach the caller.
        /// </summary>
        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            U_BB = new double[9];
            F_BB = new double[9];

            double[] dy = new double[] { Fy[0] / K, Fy[1] / K };
            // The range is widened twentyfold and then set the same distance beyond each yield
            // point. K 100, Fy ±10 and inputs ±0.05 give dy ±0.1, bounds ±2 and delta 1.9.
            ascMax = Math.Max(ascMax, dy[0]) * 20;
            ascMin = Math.Min(ascMin, dy[1]) * 20;
            double delta = Math.Max(ascMax - dy[0], dy[1] - ascMin);
            ascMax = dy[0] + delta;
            ascMin = dy[1] - delta;


            double[] ur = new double[] { Math.Min(Ur[0], ascMax), Math.Max(Ur[1], ascMin) };

            // When Ur[1] is in range, zero force runs from 1.1 times Ur[1] to Ur[1], then jumps to
            // the plastic branch. Otherwise the three points coincide on that branch.
            if (ur[1] == Ur[1])
            {
                U_BB[0] = 1.1 * ur[1];
                F_BB[0] = 0.0;
                U_BB[1] = ur[1];
                F_BB[1] = 0.0;
                U_BB[2] = ur[1];
                F_BB[2] = Fy[1] + K_pl(1) * (ur[1] - dy[1]);
            }
            else
            {
                U_BB[0] = -Math.Max(ur[0], -ur[1]);
                F_BB[0] = Fy[1] + K_pl(1) * (U_BB[0] - dy[1]);
                U_BB[1] = U_BB[0];
                F_BB[1] = F_BB[0];
                U_BB[2] = U_BB[0];
                F_BB[2] = F_BB[0];
            }

            U_BB[3] = dy[1];
            F_BB[3] = Fy[1];

            U_BB[4] = 0.0;
            F_BB[4] = 0.0;

            U_BB[5] = dy[0];
            F_BB[5] = Fy[0];

            // The positive end mirrors the negative end around Ur[0].
            if (ur[0] == Ur[0])
            {
                U_BB[6] = ur[0];
                F_BB[6] = Fy[0] + K_pl(0) * (ur[0] - dy[0]);

                U_BB[7] = Ur[0];
                F_BB[7] = 0.0;

                U_BB[8] = 1.1 * Ur[0];
                F_BB[8] = 0.0;
            }
            else
            {
                U_BB[6] = Math.Max(ur[0], dy[0] + (dy[1] - ur[1]));
                F_BB[6] = Fy[0] + K_pl(0) * (U_BB[6] - dy[0]);

                U_BB[7] = U_BB[6];
                F_BB[7] = F_BB[6];

                U_BB[8] = U_BB[6];
                F_BB[8] = F_BB[6];
            }
        }
    }
}
