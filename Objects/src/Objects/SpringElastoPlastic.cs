/*
 * Models a one-dimensional elastoplastic spring whose tension side (index 0) and compression side
 * (index 1) each have a yield force Fy, an ultimate displacement Ur and a hardening term H, with
 * accumulated plastic displacement kept in Up. Constructors and the Set...Spring and
 * SetQuadDiagonal methods fill these from raw numbers or from an elastoplastic constitutive law.
 * SetInitial then resets the state. GetPhaseNew picks the next phase from the current Phase and
 * the sign of a displacement increment, and GetKcorr maps each phase to a tangent stiffness.
 * BackBoneCurve samples the envelope into nine points.
 */
using System;
using TeltaZo;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    [Serialize("HiStrA.Objects.SpringElastoPlastic")]
    public class SpringElastoPlastic : Spring
    {
        protected override double CommitStrain
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        protected override double CommitStress
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        protected override double TrialStrain
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        protected override double TrialStress
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        private double _beta;

        /// <summary>
        /// Sets up a spring with K = 100, yield ±100 and ultimate displacement ±5, then drives 24
        /// steps of 0.5 in four legs of six. The displacement goes up to 3, back to 0, down to -3
        /// and back to 0. Each step stores u in U and adds the spring's dF to a running force
        /// stored in F.
        /// </summary>
        public static void test_ciclo_isteretico()
        {
            HiStrA.Plugins.Manager.Interface();

            var sp = new SpringElastoPlastic();
            sp.K = 100;
            sp._fy[0] = 100;
            sp._fy[1] = -100;
            sp._ur[0] = 5;
            sp._ur[1] = -5;
            sp.SetInitial();

            int size = 24;
            double[] U = new double[size];
            double[] F = new double[size];
            double[] dUs = new double[4] { 0.5, -0.5, -0.5, 0.5 };

            double u = 0.0;
            double force = 0.0;
            for (int iC = 0; iC < 4; iC++)
            {
                for (int iU = 0; iU < 6; iU++)
                {
                    u += dUs[iC];
                    force += sp.dF;
                    U[iC * 6 + iU] = u;
                    F[iC * 6 + iU] = force;
                }
            }
        }

        [Tipi.SavedToDb("dbo.SpringElastoPlastic")]
        public double[] H { get { return _h; } set { _h = value; } }

        [Serialize("H1")]
        double h1 { get { return _h[0]; } set { _h[0] = value; } }

        [Serialize("H2")]
        double h2 { get { return _h[1]; } set { _h[1] = value; } }

        [Serialize("Fy1")]
        double fy1 { get { return _fy[0]; } set { _fy[0] = value; } }

        [Serialize("Fy2")]
        double fy2 { get { return _fy[1]; } set { _fy[1] = value; } }

        [Serialize("Ur1")]
        double ur1 { get { return _ur[0]; } set { _ur[0] = value; } }

        [Serialize("Ur2")]
        double ur2 { get { return _ur[1]; } set { _ur[1] = value; } }

        [Tipi.SavedToDb("dbo.SpringElastoPlastic")]
        public double[] Fy { get { return _fy; } set { _fy = value; } }

        [Tipi.SavedToDb("dbo.SpringElastoPlastic")]
        public double[] Ur { get { return _ur; } set { _ur = value; } }

        [Serialize("Beta")]
        [Tipi.SavedToDb("dbo.SpringElastoPlastic")]
        public double Beta { get { return _beta; } set { _beta = value; } }

        /// <summary>
        /// Up[0] and Up[1] are the two plastic displacement components; Fy_corr weights the first
        /// by 1 and the second by Beta, and GetStrainPlastic sums their magnitudes.
        /// </summary>
        public double[] Up { get { return _up; } set { _up = value; } }

        // cicli in avanti e indietro
        private double[] _up = new double[2];

        // snervamenti
        private double[] _fy = new double[2];
        // rotture
        private double[] _ur = new double[2];
        // indurimenti
        private double[] _h = new double[2];

        public SpringElastoPlastic()
        {
            Init();
        }

        /// <summary>
        /// Copies H, Fy and Ur element by element into this instance's own arrays, so the two
        /// springs do not share arrays afterwards.
        /// </summary>
        public SpringElastoPlastic(SpringElastoPlastic sp)
        {
            // Up stays at zero; K, H, Fy, Ur and Beta are copied.
            Init();
            K = sp.K;
            _h[0] = sp.H[0];
            _h[1] = sp.H[1];
            _fy[0] = sp.Fy[0];
            _fy[1] = sp.Fy[1];
            _ur[0] = sp.Ur[0];
            _ur[1] = sp.Ur[1];
            _beta = sp.Beta;
        }

        /// <summary>
        /// Converts each post-yield stiffness into a hardening term so that GetK returns it back: H
        /// = k·k1/(k−k1), e.g. k = 100, k1 = 20 gives H = 25 and GetK = 100·25/125 = 20. Each of k1
        /// and k2 must differ from k, or the division fails.
        /// </summary>
        public SpringElastoPlastic(double _k, double _k1, double _k2, double _fyt, double _fyc, double _urt, double _urc, double _b)
        {
            // Init runs first so the assignments below override its default Beta of -1.
            Init();
            K = _k;
            H[0] = (_k * _k1) / (_k - _k1);
            H[1] = (_k * _k2) / (_k - _k2);
            Fy[0] = _fyt;
            Fy[1] = _fyc;
            Ur[0] = _urt;
            Ur[1] = _urc;
            Beta = _b;
        }

        public void Init()
        {
            Type = SpringTypeEnum.ElastoPlastic;
            
            U = 0;
            F = 0;
            // coefficiente di trasmissione della storia: 1 se sono nello stesso
            // verso di carico generalizzato, -1 se sono in verso opposto
            Beta = -1.0;
        }

        /// <summary>
        /// Yield forces come from law stresses times area, with compression stored as a negative
        /// value. Ultimate displacements come from law strains times half the length.
        /// </summary>
        public override void SetQuadTrasvSpring(double k, double area, double length, ConstitutiveLaw.ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;
            Fy[0] = area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fy_t;
            Fy[1] = -area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fy_c;
            Ur[0] = length / 2.0 * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_t;
            Ur[1] = -length / 2.0 * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_c;

            // Keeps tensile rupture from coming before yield: with Fy[0] = 100 and K = 100, an
            // Ur[0] of 0.5 is raised to 1.
            if (Ur[0] < Fy[0] / K) Ur[0] = Fy[0] / K;
        }

        public override void SetSolidTrasvSpring(double k, double area, double length, Microsoft.Xna.Framework.Vector3[] punti_fibra, ConstitutiveLaw.ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;
            Fy[0] = area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fy_t;
            Fy[1] = -area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fy_c;
            Ur[0] = length / 2.0 * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_t;
            Ur[1] = -length / 2.0 * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_c;

            if (Ur[0] < Fy[0] / K) Ur[0] = Fy[0] / K;
        }

        /// <summary>
        /// Same setup as SetQuadTrasvSpring, without raising Ur[0] to the yield displacement.
        /// </summary>
        public override void SetVertexTrasvSpring(double k, double area, double length, Microsoft.Xna.Framework.Vector3[] punti_fibra, ConstitutiveLaw.ConstitutiveLawBase law)
        {
            K = k;
            Area = area;
            Length = length;
            Fy[0] = area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fy_t;
            Fy[1] = -area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fy_c;
            Ur[0] = length / 2.0 * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_t;
            Ur[1] = -length / 2.0 * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_c;
        }

        /// <summary>
        /// Uses the Area already stored on the spring rather than a parameter, so Area must be set
        /// before this call. Compression yield mirrors tension, and Ur[1] = -100000 puts
        /// compression rupture out of practical reach.
        /// </summary>
        public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem,
            double k, int n1Key, int n2Key,
            Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2,
            Element eI, ConstitutiveLaw.ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
        {
            double E_air = ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)(Law)).E;
            K = k;
            Fy[0] = Area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)Law).Fy_t;
            Fy[1] = -Fy[0];
            Ur[0] = MaxU;
            Ur[1] = -100000;
        }

        public override void SetSolidSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, ComputationalElement el, ConstitutiveLaw.ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
        {
            double E_air = ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)(Law)).E;
            K = k;
            Fy[0] = Area * ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)Law).Fy_t;
            Fy[1] = -Fy[0];
            Ur[0] = MaxU;
            Ur[1] = -100000;
        }

        public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Microsoft.Xna.Framework.Vector3 n1, Microsoft.Xna.Framework.Vector3 n2, Element I, ConstitutiveLaw.ConstitutiveLawBase law)
        {
        }

        /// <summary>
        /// Assigns the caller's fy and ur arrays by reference, so later writes through Fy or Ur
        /// also change the caller's arrays.
        /// </summary>
        public override void SetQuadDiagonal(double k, double[] fy, double mu, double[] ur, double PlasticStiffnessRatio,
            double ReloadStiffnessRatio, double MaxTensileStress, double PlasticStiffnessRatio2, double PlasticStrainRatio,
            ShearYieldingDomainEnum ConstitutiveLawMasonryShear,
            bool IsDuctilityFixed, double Bcacovic)
        {
            K = k;
            Fy = fy;
            Ur = ur;
        }

        public override void SetTrussSpring(double k, ConstitutiveLaw.ConstitutiveLawBase law, bool ResistsCompression)
        {
            K = k;

            // In MAX_FORCE mode tension yields at MaxF with no hardening, and Ur[0] = MaxF/K
            // equals the yield displacement. Compression has zero yield force and a rupture
            // displacement of -1e20.
            if (law.Type == SpringTypeEnum.MAX_FORCE)
            {
                H[0] = 0.0;
                H[1] = 0.0;
                Fy[0] = MaxF;
                Fy[1] = 0.0;
                Ur[0] = MaxF / K;
                Ur[1] = -1.0E20;
            }
            else
            {
                H[0] = 0.0;
                H[1] = 0.0;
                if (ResistsCompression)
                {
                    Fy[0] = ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fu_t * Area;
                    Fy[1] = -((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fu_c * Area;
                    Ur[0] = ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_t * Length;
                    Ur[1] = -((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_c * Length;
                }
                else
                {
                    Fy[0] = ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Fu_t * Area;
                    Fy[1] = -0.0001;
                    Ur[0] = ((ConstitutiveLaw.ConstitutiveLawElastoPlastic)law).Eps_u_t * Length;
                    Ur[1] = -1E20;
                }
            }
        }

        /// <summary>
        /// The next phase depends only on the current Phase and whether du is positive. A zero du
        /// counts as negative here. From a plastic phase, continuing in the same direction gives
        /// BREAK_STANDARD and reversing gives an unload phase. An unload or reload phase goes back
        /// to plastic or to the opposite reload. A Phase not listed, including BREAK_STANDARD,
        /// yields Elastic.
        /// </summary>
        private PhaseEnum GetPhaseNew(double du)
        {
            PhaseEnum phaseN = PhaseEnum.Elastic;

            switch (Phase)
            {
                case PhaseEnum.Elastic:

                    if (du > 0)
                        phaseN = PhaseEnum.Plastic_c;
                    else
                        phaseN = PhaseEnum.Plastic_t;
                    break;

                case PhaseEnum.Plastic_c:

                    if (du > 0)
                        phaseN = PhaseEnum.BREAK_STANDARD;
                    else
                        phaseN = PhaseEnum.Unload_c;
                    break;

                case PhaseEnum.Plastic_t:

                    if (du < 0)
                        phaseN = PhaseEnum.BREAK_STANDARD;
                    else
                        phaseN = PhaseEnum.Unload_t;
                    break;

                case PhaseEnum.Unload_c:
                case PhaseEnum.Reload_c:

                    if (du > 0)
                        phaseN = PhaseEnum.Plastic_c;
                    else
                        phaseN = PhaseEnum.Reload_t;
                    break;

                case PhaseEnum.Unload_t:
                case PhaseEnum.Reload_t:

                    if (du < 0)
                        phaseN = PhaseEnum.Plastic_t;
                    else
                        phaseN = PhaseEnum.Reload_c;
                    break;
            }
            return phaseN;
        }

        /// <summary>
        /// Elastic, unload and reload phases use the elastic K, plastic phases use the hardened
        /// stiffness of their side, and a broken spring has zero stiffness. Any other phase returns
        /// -1.
        /// </summary>
        private double GetKcorr()
        {
            switch (Phase)
            {
                case PhaseEnum.Elastic: return K;
                case PhaseEnum.Plastic_c: return GetK(0);
                case PhaseEnum.Plastic_t: return GetK(1);

                case PhaseEnum.Reload_c:
                case PhaseEnum.Reload_t:
                    return K;

                case PhaseEnum.Unload_c:
                case PhaseEnum.Unload_t:
                    return K;
                case PhaseEnum.BREAK_STANDARD: return 0.0;
            }
            return -1.0;
        }

        private double GetK(int i)
        {
            // Equals K·H/(K+H), the series combination of K and H. For example, K = 100 and H =
            // 100 give 50, and H = 0 gives 0 (perfect plasticity).
            return K * (1.0 - K / (K + H[i]));
        }

        private double Fy_corr(int i)
        {
            // Yield force moved by hardening on both plastic components. For example, Fy = 100, H
            // = 25, Up = [2, 1] and Beta = -1 give 100 + 50 − 25 = 125.
            return Fy[i] + H[i] * Up[0] + Beta * H[i] * Up[1];
        }

        // Inizializzi spring
        public override void SetInitial()
        {
            // Tangent stiffness restarts at the elastic K, matching the Elastic phase set below.
            K_tang = K;
            U = 0.0;
            F = 0.0;
            Phase = PhaseEnum.Elastic;

            // Inizializzo a zero ed in modo che le molle non siano rotte o spente
            Up[0] = 0.0;
            Up[1] = 0.0;
            isOn = true;

            // Revert to default
            revertToStart();
        }

        // Spengi definitivamente una spring.
        public override void TurnOff()
        {
            isOn = false;
            // Force is zeroed here; TurnOn only sets the flag back and does not restore F.
            F = 0.0;
        }

        public override void TurnOn()
        {
            isOn = true;
        }

        public override float GetStrainPlastic()
        {
            // Sum of absolute plastic displacements over the length. For example, Up = [0.2, -0.1]
            // and Length = 10 give 0.03. A zero Length gives an infinite or NaN double before
            // conversion to float.
            return Convert.ToSingle((System.Math.Abs(_up[0]) + System.Math.Abs(_up[1])) / Length);
        }


        /// <summary>
        /// Returns nine points ordered from the compression end to the tension end. ascMin and
        /// ascMax are passed by value, so the widening below stays local.
        /// </summary>
        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            U_BB = new double[9];
            F_BB = new double[9];

            double[] uy = new double[2];
            uy[0] = Fy[0] / K;
            uy[1] = Fy[1] / K;

            // Builds a window centred on the yield points: each bound is doubled, then both are
            // pushed out by the larger distance past yield. For example, K = 100, Fy = ±100 and
            // asc = ±3 give uy = ±1, doubled bounds ±6, dif = 5 and a window of ±6.
            ascMax = Math.Max(ascMax, uy[0]) * 2.0;
            ascMin = Math.Min(ascMin, uy[1]) * 2.0;
            double dif = Math.Max(ascMax - uy[0], uy[1] - ascMin);
            ascMax = uy[0] + dif;
            ascMin = uy[1] - dif;

            // Clips the rupture displacements to the window; comparing with Ur below tells whether
            // rupture lies inside it.
            double[] ur = new double[2];
            ur[0] = Math.Min(Ur[0], ascMax);
            ur[1] = Math.Max(Ur[1], ascMin);

            // When compressive rupture lies inside the window, the curve shows the drop to zero
            // force at ur[1] and carries on to 1.1·ur[1] at zero force.
            if (ur[1] == Ur[1])
            {
                U_BB[0] = 1.1 * ur[1];
                F_BB[0] = 0.0;
                U_BB[1] = ur[1];
                F_BB[1] = 0.0;
                U_BB[2] = ur[1];
                F_BB[2] = Fy[1] + GetK(1) * (ur[1] - uy[1]);
            }
            else
            {
                // When compressive rupture lies outside the window, the first three points
                // coincide at the hardening branch's end, so the curve stops at the window edge.
                U_BB[0] = -Math.Max(ur[0], -ur[1]);
                F_BB[0] = Fy[1] + GetK(1) * (U_BB[0] - uy[1]);
                U_BB[1] = U_BB[0];
                F_BB[1] = F_BB[0];
                U_BB[2] = U_BB[0];
                F_BB[2] = F_BB[0];
            }

            // Points 3 to 5 are compressive yield, the origin and tensile yield.
            U_BB[3] = uy[1];
            F_BB[3] = Fy[1];

            U_BB[4] = 0.0;
            F_BB[4] = 0.0;

            U_BB[5] = uy[0];
            F_BB[5] = Fy[0];

            if (ur[0] == Ur[0])
            {
                // Mirrors the compressive side. With Ur[0] = 5 in the example above, this gives
                // (5, 100 + GetK(0)·4), then (5, 0) and (5.5, 0).
                U_BB[6] = ur[0];
                F_BB[6] = Fy[0] + GetK(0) * (ur[0] - uy[0]);

                U_BB[7] = Ur[0];
                F_BB[7] = 0.0;

                U_BB[8] = 1.1 * Ur[0];
                F_BB[8] = 0.0;
            }
            else
            {
                // The tensile end is taken at least as far past uy[0] as the compressive end
                // reaches past uy[1], with the last three points coinciding.
                U_BB[6] = Math.Max(ur[0], uy[0] + (uy[1] - ur[1]));
                F_BB[6] = Fy[0] + GetK(0) * (U_BB[6] - uy[0]);

                U_BB[7] = U_BB[6];
                F_BB[7] = F_BB[6];
                U_BB[8] = U_BB[6];
                F_BB[8] = F_BB[6];
            }
        }
    }
}
