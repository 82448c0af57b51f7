/*
 * Models a one-dimensional spring that hardens linearly after yield and drops to zero force beyond
 * an ultimate displacement in tension or in compression. Setup methods fill the stiffness K, the
 * yield force Fy, the hardening H and the two ultimate displacements Ur from a constitutive law
 * and the spring's geometry. SetInitial resets the state for a new analysis. GetPhaseNew and
 * GetKcorr form a small phase machine in which the phase picks which tangent stiffness applies.
 * BackBoneCurve samples the envelope that these parameters define.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using Objects.ConstitutiveLaw;
using System;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable, TeltaZo.SerializeAttribute("HiStrA.Objects.SpringArmFried", null, true, int.MaxValue, false, 0, false, false, false)]
    public class SpringArmFried : Spring
    {
        /// <summary>
        /// Ultimate displacements: index 0 is the positive tensile limit and index 1 is the
        /// negative compressive limit.
        /// </summary>
        double[] _ur = new double[2];
        double _up;
        double _fy;
        double _h;
        double _hnl;
        double _alpha;
        public double H
        {
            get { return _h; }
            set { _h = value; }
        }
        public double Hnl
        {
            get { return _hnl; }
            set { _hnl = value; }
        }
        public double Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
        public double Up
        {
            get { return _up; }
            set { _up = value; }
        }
        public double Fy
        {
            get { return _fy; }
            set { _fy = value; }
        }
        public double[] Ur
        {
            get { return _ur; }
            set { _ur = value; }
        }
        /// <summary>
        /// Sets the type and zeroes U, F and Alpha; Phase and Up are left for SetInitial to reset.
        /// </summary>
        public void Init()
        {
            Type = SpringTypeEnum.ArmstrongFriedrich;
            U = 0;
            F = 0;
            _alpha = 0;
        }
        public SpringArmFried()
        {
            Init();
        }
        /// <summary>
        /// Copies the parameters into this spring's own Ur array, so the two springs do not share
        /// it. Length, Area, Phase and Up are not copied.
        /// </summary>
        public SpringArmFried(SpringArmFried sp)
        {
            Init();
            K = sp.K;
            _h = sp.H;
            _hnl = sp.Hnl;
            _alpha = sp.Alpha;
            _fy = sp.Fy;
            _ur[0] = sp.Ur[0];
            _ur[1] = sp.Ur[1];
        }
        /// <summary>
        /// kt is the post-yield tangent, and H = k * kt / (k - kt) makes GetK return kt. With k =
        /// 100 and kt = 10, H = 1000 / 90 ≈ 11.1, and GetK = 100 * 11.1 / 111.1 = 10.
        /// </summary>
        public SpringArmFried(double k, double kt, double Hnl, double Fy, double _urt, double _urc)
        {
            Init();
            K = k;
            _h = k * kt / (k - kt);
            _hnl = Hnl;
            _fy = Fy;
            Ur[0] = _urt;
            Ur[1] = _urc;
        }
        /// <summary>
        /// The law must be a ConstitutiveLawElastoPlastic or the cast throws. Each ultimate
        /// displacement is half the length times the ultimate strain, and the tensile one is raised
        /// to at least the yield displacement Fy / K. With area 2, Fy_t 3 and K 100, Fy is 6 and
        /// the floor is 0.06, so an ultimate strain of 0.01 over length 2 gives 0.01, which is
        /// raised to 0.06.
        /// </summary>
        public override void SetQuadTrasvSpring(double k, double area, double length, ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;
            Fy = area * ((ConstitutiveLawElastoPlastic)law).Fy_t;
            Ur[0] = (length / 2) * ((ConstitutiveLawElastoPlastic)law).Eps_u_t;
            Ur[1] = -(length / 2) * ((ConstitutiveLawElastoPlastic)law).Eps_u_c;
            if (Ur[0] < Fy / K) Ur[0] = Fy / K;
        }
        /// <summary>
        /// Same setup as the quad case, including the floor on Ur[0].
        /// </summary>
        public override void SetSolidTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;
            Fy = area * ((ConstitutiveLawElastoPlastic)law).Fy_t;
            Ur[0] = (length / 2) * ((ConstitutiveLawElastoPlastic)law).Eps_u_t;
            Ur[1] = -(length / 2) * ((ConstitutiveLawElastoPlastic)law).Eps_u_c;
            if (Ur[0] < Fy / K) Ur[0] = Fy / K;
        }
        /// <summary>
        /// Same as the quad case but without the floor, so Ur[0] can stay below Fy / K.
        /// </summary>
        public override void SetVertexTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {
            K = k;
            Area = area;
            Length = length;
            Fy = area * ((ConstitutiveLawElastoPlastic)law).Fy_t;
            Ur[0] = (length / 2) * ((ConstitutiveLawElastoPlastic)law).Eps_u_t;
            Ur[1] = -(length / 2) * ((ConstitutiveLawElastoPlastic)law).Eps_u_c;
        }
        public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
        {
            // The cast requires a ConstitutiveLawElastic; only K is stored on the spring.
            var E = ((ConstitutiveLawElastic)Law).E; // module of elasticity averaged on the section
            K = k;
        }
        public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element I, ConstitutiveLawBase law)
        {
        }
        /// <summary>
        /// Relies on the Area and Length already set on the spring. A linear-elastic law gets MaxF
        /// as both the yield force and the tensile limit, plus a compressive limit of -1e20. Other
        /// laws use the ultimate tensile force and full-length ultimate strains, with the same
        /// -1e20 limit when the spring does not resist compression. H and Hnl are zero in both
        /// branches.
        /// </summary>
        public override void SetTrussSpring(double k, ConstitutiveLawBase law, bool ResistsCompression)
        {
            K = k;
            if (law.Type == SpringTypeEnum.LinearElastic)
            {
                H = 0;
                Hnl = 0;
                Fy = MaxF;
                Ur[0] = MaxF;
                Ur[1] = -1e20;
            }
            else // Model Mohr
            {
                H = 0;
                Hnl = 0;
                if (ResistsCompression)
                {
                    Fy = ((ConstitutiveLawElastoPlastic)law).Fu_t * Area;
                    Ur[0] = ((ConstitutiveLawElastoPlastic)law).Eps_u_t * Length;
                    Ur[1] = -((ConstitutiveLawElastoPlastic)law).Eps_u_c * Length;
                }
                else
                {
                    Fy = ((ConstitutiveLawElastoPlastic)law).Fu_t * Area;
                    Ur[0] = ((ConstitutiveLawElastoPlastic)law).Eps_u_t * Length;
                    Ur[1] = -1e20;
                }
            }
        }
        /// <summary>
        /// Maps the current phase and the sign of the displacement increment to the next phase, and
        /// a zero increment always takes the else branch. From Elastic, a positive step enters
        /// trazione_positiva; another positive step there leads to unloadingZeroForceCrisisspring,
        /// while a reversal leads to unloadingNegative. That crisis phase, like any unlisted one,
        /// falls to default and returns Elastic.
        /// </summary>
        PhaseEnum GetPhaseNew(double du)
        {
            PhaseEnum newPhase = PhaseEnum.Elastic;
            switch (Phase)
            {
                case PhaseEnum.Elastic:
                    {
                        if (du > 0)
                            newPhase = PhaseEnum.trazione_positiva;
                        else
                            newPhase = PhaseEnum.trazione_negativa;
                        break;
                    }
                case PhaseEnum.trazione_positiva:
                    {
                        if (du > 0)
                            newPhase = PhaseEnum.unloadingZeroForceCrisisspring;
                        else
                            newPhase = PhaseEnum.unloadingNegative;
                        break;
                    }
                case PhaseEnum.trazione_negativa:
                    {
                        if (du < 0)
                            newPhase = PhaseEnum.unloadingZeroForceCrisisspring;
                        else
                            newPhase = PhaseEnum.unloadingPositiveFirst;
                        break;
                    }
                case PhaseEnum.unloadingNegative:
                case PhaseEnum.unloadingPositHardZero:
                    {
                        if (du > 0)
                            newPhase = PhaseEnum.trazione_positiva;
                        else
                            newPhase = PhaseEnum.unloadingNegativeHardZero;
                        break;
                    }
                case PhaseEnum.unloadingPositiveFirst:
                case PhaseEnum.unloadingNegativeHardZero:
                    {
                        if (du < 0)
                            newPhase = PhaseEnum.trazione_negativa;
                        else
                            newPhase = PhaseEnum.unloadingPositHardZero;
                        break;
                    }
                default:
                    break;
            }
            return newPhase;
        }
        /// <summary>
        /// Gives the tangent stiffness for the current phase: K in the elastic and unloading
        /// phases, the hardening tangent in either traction phase, 0 after failure, and -1 for any
        /// phase not listed.
        /// </summary>
        double GetKcorr()
        {
            switch (Phase)
            {
                case PhaseEnum.Elastic:
                    return K;
                case PhaseEnum.trazione_positiva:
                    return GetK(0);
                case PhaseEnum.trazione_negativa:
                    return GetK(1);
                case PhaseEnum.unloadingPositHardZero:
                case PhaseEnum.unloadingNegativeHardZero:
                    return K;
                case PhaseEnum.unloadingNegative:
                case PhaseEnum.unloadingPositiveFirst:
                    return K;
                case PhaseEnum.unloadingZeroForceCrisisspring:
                    return 0;
                default:
                    {
                        return -1;
                    }
            }
        }
        /// <summary>
        /// The argument is ignored, so tension and compression share K * (1 - K / (K + H)), which
        /// equals K * H / (K + H). With H = 0 it is 0, a flat plateau.
        /// </summary>
        double GetK(int i)
        {
            return K * (1 - K / (K + H));
        }
        /// <summary>
        /// Returns the spring to its unloaded elastic start and turns it on; K, Fy, H and Ur are
        /// kept.
        /// </summary>
        public override void SetInitial()
        {
            K_tang = K;
            U = 0;
            F = 0;
            Phase = PhaseEnum.Elastic;
            Up = 0;
            isOn = true;
            revertToStart();
        }
        /// <summary>
        /// Returns the magnitude of the plastic displacement divided by the length, as a strain. A
        /// zero Length gives infinity or NaN.
        /// </summary>
        public override float GetStrainPlastic()
        {
            return Convert.ToSingle(Math.Abs(Up) / Length);
        }
        /// <summary>
        /// Gives nine points from compression to tension: zero force from 1.1 * Ur[1] to Ur[1], a
        /// jump to the hardened value at Ur[1], the branch to -Fy at -Fy / K, the origin, and
        /// mirrored points out to 1.1 * Ur[0]. With K 100, Fy 6, a hardening tangent of 10 and
        /// Ur[0] 0.5, point 6 is 6 + 10 * (0.5 - 0.06) = 10.4. ascMin and ascMax do not affect the
        /// points.
        /// </summary>
        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            U_BB = new double[9];
            F_BB = new double[9];
            U_BB[0] = 1.1 * Ur[1];
            F_BB[0] = 0;
            U_BB[1] = Ur[1];
            F_BB[1] = 0;
            U_BB[2] = Ur[1];
            F_BB[2] = -Fy + GetK(1) * (Ur[1] + Fy / K);
            U_BB[3] = -Fy / K;
            F_BB[3] = -Fy;
            U_BB[4] = 0;
            F_BB[4] = 0;
            U_BB[5] = Fy / K;
            F_BB[5] = Fy;
            U_BB[6] = Ur[0];
            F_BB[6] = Fy + GetK(0) * (Ur[0] - Fy / K);
            U_BB[7] = Ur[0];
            F_BB[7] = 0;
            U_BB[8] = 1.1 * Ur[0];
            F_BB[8] = 0;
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
        /// set F to zero and isOn to false
        /// </summary>
        public override void TurnOff()
        {
            isOn = false;
            F = 0;
        }
        /// <summary>
        /// set isOn to true
        /// </summary>
        public override void TurnOn()
        {
            isOn = true;
        }
    }
}
