using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TeltaZo;
using UtilityLibrary.Tipi;
using Objects.ConstitutiveLaw;

namespace Objects
{
    /// <summary>
    /// Coulomb friction spring shared by SpringCoulomb02 and SpringCoulomb03: elastic (stiffness
    /// K) until the sliding limit, then sliding with a plastic slope; unloading is elastic. The
    /// sliding limit follows the normal force N (positive in compression, as Interface.ComputeDN
    /// gives it) through SubLaw:
    /// Linear: Fy_0; Coulomb: Fy_0 + Mu·N; Cacovic (Turnšek–Čačovič): 1.5·Fy_0/b·√(1 + N/(1.5·Fy_0)).
    /// With CheckContactArea the cohesion Fy_0 is scaled by AreaCorrente/Area. Beyond the
    /// ultimate slip Ur the cohesion is lost and only the friction Mu·N is left.
    /// C-prefixed members hold the committed state, T-prefixed ones the trial state.
    /// Index 0 of the two-entry arrays is the positive direction, 1 the negative one (stored
    /// negative).
    /// </summary>
    [Serializable]
    public abstract class SpringCoulombBase : Spring
    {
        #region parameters
        private double _fy_0;
        private double _mu;
        private double _h;
        private double _bcacovic = 1.5;
        private double[] _fy = new double[2];
        private double[] _ur = new double[2] { MaxU, -MaxU };
        private double[] _alfau = new double[2];
        private double[] _alfar = new double[2];

        /// <summary>
        /// Cohesive part of the sliding limit (force).
        /// </summary>
        [Serialize("Fy_0")]
        public virtual double Fy_0 { get => _fy_0; set => _fy_0 = value; }

        /// <summary>
        /// Friction coefficient.
        /// </summary>
        [Serialize("Mu")]
        public virtual double Mu { get => _mu; set => _mu = value; }

        /// <summary>
        /// Hardening modulus on the plastic slip: the sliding limit grows by H per unit of
        /// accumulated slip, so the plastic tangent is K·H/(K+H) (as SpringElastoPlastic).
        /// </summary>
        [Serialize("H")]
        public virtual double H { get => _h; set => _h = value; }

        [Serialize("SubLaw")]
        public virtual ShearYieldingDomainEnum SubLaw { get; set; } = ShearYieldingDomainEnum.Coulomb;

        [Serialize("HystereticType")]
        public virtual HystereticTypeEnum HystereticType { get; set; } = HystereticTypeEnum.Initial;

        /// <summary>
        /// b of the Turnšek–Čačovič domain.
        /// </summary>
        [Serialize("Bcacovic")]
        public virtual double Bcacovic { get => _bcacovic; set => _bcacovic = value; }

        /// <summary>
        /// When true the cohesion follows the contact area AreaCorrente set by the interface.
        /// </summary>
        [Serialize("CheckContactArea")]
        public virtual bool CheckContactArea { get; set; }

        /// <summary>
        /// Sliding limit in the positive [0] and negative [1] direction, for the committed N.
        /// </summary>
        [Serialize("Fy")]
        public virtual double[] Fy { get => _fy; set => _fy = value; }

        /// <summary>
        /// Ultimate slip in the positive [0] and negative [1] direction.
        /// </summary>
        [Serialize("Ur")]
        public virtual double[] Ur { get => _ur; set => _ur = value; }

        [Serialize("Alfau")]
        public double[] Alfau { get => _alfau; set => _alfau = value; }
        [Serialize("Alfar")]
        public double[] Alfar { get => _alfar; set => _alfar = value; }

        /// <summary>
        /// Fracture energy per unit area set by SetEnergyParameters (0: none).
        /// </summary>
        [Serialize("G")]
        public double G { get; set; }
        #endregion

        #region multilinear hysteretic parameters (kept with the spring, as for SpringHysteretic)
        [Serialize("Mom1p")] public double Mom1p { get; set; }
        [Serialize("Mom2p")] public double Mom2p { get; set; }
        [Serialize("Mom3p")] public double Mom3p { get; set; }
        [Serialize("Mom1n")] public double Mom1n { get; set; }
        [Serialize("Mom2n")] public double Mom2n { get; set; }
        [Serialize("Mom3n")] public double Mom3n { get; set; }
        [Serialize("Rot1p")] public double Rot1p { get; set; }
        [Serialize("Rot2p")] public double Rot2p { get; set; }
        [Serialize("Rot3p")] public double Rot3p { get; set; }
        [Serialize("Rot1n")] public double Rot1n { get; set; }
        [Serialize("Rot2n")] public double Rot2n { get; set; }
        [Serialize("Rot3n")] public double Rot3n { get; set; }
        [Serialize("Betap")] public double Betap { get; set; }
        [Serialize("Betan")] public double Betan { get; set; }
        [Serialize("Damfc1p")] public double Damfc1p { get; set; }
        [Serialize("Damfc2p")] public double Damfc2p { get; set; }
        [Serialize("Damfc1n")] public double Damfc1n { get; set; }
        [Serialize("Damfc2n")] public double Damfc2n { get; set; }
        [Serialize("PinchXp")] public double PinchXp { get; set; }
        [Serialize("PinchXn")] public double PinchXn { get; set; }
        [Serialize("PinchYp")] public double PinchYp { get; set; }
        [Serialize("PinchYn")] public double PinchYn { get; set; }

        /// <summary>
        /// Slopes of the first backbone branch (Mom1/Rot1), K when Rot1 is not set.
        /// </summary>
        public double E1p => Rot1p != 0 ? Mom1p / Rot1p : K;
        public double E1n => Rot1n != 0 ? Mom1n / Rot1n : K;
        #endregion

        #region state
        private double _Cstrain, _Tstrain, _Cstress, _Tstress;
        private double _Calpha, _Talpha;
        private double _CN, _DN;
        private double[] _up = new double[2], _Tup = new double[2];
        private double[] _umax = new double[2], _Tumax = new double[2];
        private double[] _Tfy = new double[2];
        private int _TloadIndicator;
        private double _TrotPu, _TrotNu;
        private double _TmomMax, _TmomMin;
        private bool _Tbroken;
        private double _TcontactArea;

        protected override double TrialStrain => _Tstrain;
        protected override double CommitStrain => _Cstrain;
        protected override double TrialStress => _Tstress;
        protected override double CommitStress => _Cstress;

        public double Cstrain { get => _Cstrain; set => _Cstrain = value; }
        public double Tstrain { get => _Tstrain; set => _Tstrain = value; }
        public double Cstress { get => _Cstress; set => _Cstress = value; }
        public double Tstress { get => _Tstress; set => _Tstress = value; }

        /// <summary>
        /// Committed normal force (compression positive).
        /// </summary>
        public double N { get => _CN; set => _CN = value; }

        /// <summary>
        /// Increment of the normal force in the current step, taken into the trial state by the
        /// next setTrialStrain.
        /// </summary>
        public double DN { get => _DN; set => _DN = value; }

        /// <summary>
        /// Normal stress of the trial state, (N + DN) over the contact area.
        /// </summary>
        public double TstressNormal => (_CN + _DN) / ContactAreaOrArea(_TcontactArea);

        /// <summary>
        /// Contact area given by the interface for the current step (used with CheckContactArea).
        /// </summary>
        public double AreaCorrente { get => _TcontactArea; set => _TcontactArea = value; }

        /// <summary>
        /// Committed contact area.
        /// </summary>
        public double CcontactArea { get; set; }

        /// <summary>
        /// Committed plastic slip accumulated in the positive [0] and negative [1] direction.
        /// </summary>
        public double[] Up { get => _up; set => _up = value; }

        /// <summary>
        /// Committed peak slips reached in the positive [0] and negative [1] direction.
        /// </summary>
        public double[] Umax { get => _umax; set => _umax = value; }

        /// <summary>
        /// 0 before any movement, 1 while the slip grows, 2 while it decreases.
        /// </summary>
        public int CloadIndicator { get; set; }
        public int TloadIndicator => _TloadIndicator;

        /// <summary>
        /// Committed ultimate slips (positive, negative) in use.
        /// </summary>
        public double CrotPu { get; set; }
        public double CrotNu { get; set; }
        public double TrotPu => _TrotPu;
        public double TrotNu => _TrotNu;

        /// <summary>
        /// Trial peak slips.
        /// </summary>
        public double TrotMax => _Tumax[0];
        public double TrotMin => _Tumax[1];

        /// <summary>
        /// Committed largest and smallest forces reached.
        /// </summary>
        public double CmomMax { get; set; }
        public double CmomMin { get; set; }

        /// <summary>
        /// True once the cohesion is lost (slip beyond Ur).
        /// </summary>
        public bool Cbroken { get; set; }
        #endregion

        protected SpringCoulombBase()
        {
            U = 0;
            F = 0;
        }

        #region limit force
        private double ContactAreaOrArea(double contact)
        {
            if (CheckContactArea && contact > 0) return contact;
            return Area != 0 ? Area : 1;
        }

        /// <summary>
        /// Cohesion force for the contact area in use.
        /// </summary>
        protected double Cohesion(double contactArea)
        {
            if (CheckContactArea && contactArea > 0 && Area > 0)
                return Fy_0 * Math.Min(1.0, contactArea / Area);
            return Fy_0;
        }

        /// <summary>
        /// Sliding limit (positive) for the normal force n and contact area: see the class summary.
        /// After the loss of cohesion only the friction is left.
        /// </summary>
        public virtual double LimitForce(double n, double contactArea, bool broken)
        {
            double c = broken ? 0 : Cohesion(contactArea);
            double fy;
            switch (SubLaw)
            {
                case ShearYieldingDomainEnum.Linear:
                    fy = broken ? 0 : c;
                    break;
                case ShearYieldingDomainEnum.Cacovic:
                    if (broken || c <= 0) fy = Mu * n;
                    else
                    {
                        double r = 1 + n / (1.5 * c);
                        fy = r > 0 ? 1.5 * c / (Bcacovic > 0 ? Bcacovic : 1.5) * Math.Sqrt(r) : 0;
                    }
                    break;
                default:
                    fy = c + Mu * n;
                    break;
            }
            return Math.Max(fy, 0);
        }

        /// <summary>
        /// Change of the sliding limit after the accumulated plastic slip alpha (see H).
        /// </summary>
        protected virtual double HardeningForce(double alpha)
        {
            return H * alpha;
        }

        /// <summary>
        /// Slope of HardeningForce at alpha.
        /// </summary>
        protected virtual double HardeningModulus(double alpha)
        {
            return H;
        }

        /// <summary>
        /// Stiffness of the elastic unloading and reloading after sliding.
        /// </summary>
        protected virtual double UnloadStiffness()
        {
            return K;
        }
        #endregion

        #region analysis
        public override int setTrialStrain(double strain)
        {
            return setTrialStrainInitial(strain);
        }

        /// <summary>
        /// Trial state for the total slip strain: elastic predictor, then return to the sliding
        /// limit (backward Euler) when the predictor exceeds it. Rebuilt from the committed state
        /// at each call.
        /// </summary>
        public int setTrialStrainInitial(double strain)
        {
            if (!isOn) return 0;

            double tn = _CN + _DN;
            double contact = CheckContactArea && _TcontactArea > 0 ? _TcontactArea : CcontactArea;
            double du = strain - _Cstrain;

            _Tstrain = strain;
            _Talpha = _Calpha;
            _Tup[0] = _up[0];
            _Tup[1] = _up[1];
            _Tumax[0] = Math.Max(_umax[0], strain);
            _Tumax[1] = Math.Min(_umax[1], strain);
            _TrotPu = Ur[0];
            _TrotNu = Ur[1];
            _Tbroken = Cbroken || strain >= Ur[0] || strain <= Ur[1];
            _TloadIndicator = du == 0 ? CloadIndicator : (du * strain >= 0 ? 1 : 2);

            double ke = _Calpha > 0 ? UnloadStiffness() : K;
            if (ke <= 0) ke = K;
            double ttr = _Cstress + ke * du;
            double fy = LimitForce(tn, contact, _Tbroken) + HardeningForce(_Talpha);
            if (fy < 0) fy = 0;
            _Tfy[0] = fy;
            _Tfy[1] = -fy;

            if (Math.Abs(ttr) <= fy)
            {
                _Tstress = ttr;
                K_tang = ke;
                TPhase = _Calpha == 0 ? PhaseEnum.Elastic : (ttr >= 0 ? PhaseEnum.Unload_t : PhaseEnum.Unload_c);
            }
            else
            {
                double s = Math.Sign(ttr);
                double hp = HardeningModulus(_Talpha);
                double den = ke + hp;
                double dg = den > 0 ? (Math.Abs(ttr) - fy) / den : (Math.Abs(ttr) - fy) / ke;
                _Tstress = s * Math.Max(fy + hp * dg, 0);
                _Talpha += dg;
                if (s > 0) _Tup[0] += dg; else _Tup[1] -= dg;
                K_tang = den > 0 ? ke * hp / den : 0;
                TPhase = _Tbroken ? PhaseEnum.Slip : (s > 0 ? PhaseEnum.Plastic_t : PhaseEnum.Plastic_c);
            }
            _TmomMax = Math.Max(CmomMax, _Tstress);
            _TmomMin = Math.Min(CmomMin, _Tstress);
            return 0;
        }

        public override void Commit()
        {
            if (!isOn) return;
            _Cstrain = _Tstrain;
            _Cstress = _Tstress;
            _Calpha = _Talpha;
            _CN += _DN;
            _DN = 0;
            _up[0] = _Tup[0];
            _up[1] = _Tup[1];
            _umax[0] = _Tumax[0];
            _umax[1] = _Tumax[1];
            Fy[0] = _Tfy[0];
            Fy[1] = _Tfy[1];
            CloadIndicator = _TloadIndicator;
            CrotPu = _TrotPu;
            CrotNu = _TrotNu;
            CmomMax = _TmomMax;
            CmomMin = _TmomMin;
            Cbroken = _Tbroken;
            if (_TcontactArea > 0) CcontactArea = _TcontactArea;
            F = _Cstress;
            U = _Cstrain;
            Phase = TPhase;
        }

        public override void RevertToLastCommit()
        {
            _Tstrain = _Cstrain;
            _Tstress = _Cstress;
            _Talpha = _Calpha;
            _Tup[0] = _up[0];
            _Tup[1] = _up[1];
            _Tumax[0] = _umax[0];
            _Tumax[1] = _umax[1];
            _Tfy[0] = Fy[0];
            _Tfy[1] = Fy[1];
            _TloadIndicator = CloadIndicator;
            _TrotPu = CrotPu;
            _TrotNu = CrotNu;
            _TmomMax = CmomMax;
            _TmomMin = CmomMin;
            _Tbroken = Cbroken;
            TPhase = Phase;
        }

        /// <summary>
        /// Drops the normal force increment of the current step.
        /// </summary>
        public void revertToLastCommitStressNormal()
        {
            _DN = 0;
        }

        public override void revertToStart()
        {
            _Cstrain = _Tstrain = 0;
            _Cstress = _Tstress = 0;
            _Calpha = _Talpha = 0;
            _DN = 0;
            _up[0] = _up[1] = _Tup[0] = _Tup[1] = 0;
            _umax[0] = _umax[1] = _Tumax[0] = _Tumax[1] = 0;
            CloadIndicator = _TloadIndicator = 0;
            CrotPu = _TrotPu = Ur[0];
            CrotNu = _TrotNu = Ur[1];
            CmomMax = CmomMin = _TmomMax = _TmomMin = 0;
            Cbroken = _Tbroken = false;
            K_tang = K;
            Phase = TPhase = PhaseEnum.Elastic;
            F = 0;
            U = 0;
        }

        public override void SetInitial()
        {
            isOn = true;
            revertToStart();
            Fy[0] = LimitForce(_CN, CcontactArea, false);
            Fy[1] = -Fy[0];
            _Tfy[0] = Fy[0];
            _Tfy[1] = Fy[1];
        }

        /// <summary>
        /// Takes the current F and U as committed, then aligns the trial state with them.
        /// </summary>
        public override void SetLastCommit()
        {
            _Cstress = F;
            _Cstrain = U;
            RevertToLastCommit();
        }

        public override void TurnOff()
        {
            isOn = false;
            F = 0.0;
        }

        public override void TurnOn()
        {
            isOn = true;
        }

        public override double GetForce() => _Tstress;
        public override double GetIncrForce() => _Tstress - _Cstress;
        public override double GetDisplacement() => _Tstrain;

        /// <summary>
        /// Plastic slip: the part of |U| beyond the elastic limit |Fy_0/K|, 0 while elastic.
        /// </summary>
        public double GetUpCoulomb()
        {
            double uy = K != 0 ? Fy_0 / K : 0;
            if (Math.Abs(U) < Math.Abs(uy)) return 0;
            return Math.Abs(U) - Math.Abs(uy);
        }

        public override double GetUp()
        {
            return Math.Abs(_up[0]) + Math.Abs(_up[1]);
        }

        public override double[] GetUr()
        {
            return Ur;
        }

        public override float GetStrainPlastic()
        {
            return Length != 0 ? Convert.ToSingle(GetUp() / Length) : 0;
        }

        public override float GetUpOverUr()
        {
            double ur = Math.Max(Math.Abs(Ur[0]), Math.Abs(Ur[1]));
            if (ur == 0 || ur >= MaxU) return 0;
            return Convert.ToSingle(GetUp() / ur);
        }

        public override double GetStressRatio()
        {
            double fy = Math.Abs(_Tstress >= 0 ? _Tfy[0] : _Tfy[1]);
            return fy > 0 ? Math.Abs(_Tstress) / fy : 0;
        }
        #endregion

        #region set up
        /// <summary>
        /// Sets the sliding parameters from a Coulomb law (ConstitutiveLawCoulomb): cohesion
        /// Area·Fy_0, friction, domain, hardening, ultimate slip, contact area check.
        /// </summary>
        protected virtual void SetFromLaw(double k, ConstitutiveLawBase law)
        {
            K = k;
            if (law is ConstitutiveLawCoulomb c)
            {
                Fy_0 = Area * c.Fy_0;
                Mu = c.Mu;
                SubLaw = c.SubLaw;
                H = c.H;
                Bcacovic = c.Bcacovic;
                CheckContactArea = c.CheckContactArea;
                Ur[0] = c.U_r;
                Ur[1] = -c.U_r;
            }
            else if (law != null)
            {
                // a law without sliding limit: the spring stays elastic
                Fy_0 = MaxF;
                Mu = 0;
                SubLaw = ShearYieldingDomainEnum.Linear;
            }
            SetInitial();
        }

        public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idx, TypeModelTorsionEnum typemod)
        {
            SetFromLaw(k, Law);
        }

        public override void SetFiberSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idx, TypeModelTorsionEnum typemod, bool UseL = false)
        {
            SetFromLaw(k, Law);
        }

        public override void SetSolidSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, ComputationalElement el, ConstitutiveLawBase Law, int idx, TypeModelTorsionEnum typemod)
        {
            SetFromLaw(k, Law);
        }

        public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key,
            Vector3 n1, Vector3 n2, Element I, ConstitutiveLawBase law)
        {
            SetFromLaw(k, law);
        }

        /// <summary>
        /// Ultimate slip: the smaller of the two laws' U_r.
        /// </summary>
        public override void SetUltimateDisplacement(ConstitutiveLawBase law1, ConstitutiveLawBase law2)
        {
            double ur = MaxU;
            if (law1 is ConstitutiveLawCoulomb c1) ur = Math.Min(ur, c1.U_r);
            if (law2 is ConstitutiveLawCoulomb c2) ur = Math.Min(ur, c2.U_r);
            Ur[0] = ur;
            Ur[1] = -ur;
            CrotPu = ur;
            CrotNu = -ur;
        }

        /// <summary>
        /// Fracture energy of the sliding laws of the two sides (the Coulomb laws with
        /// FractureEnergy set; the smaller G wins): the cohesion Fy_0 is then lost after the
        /// plastic slip that dissipates G·Area, so Ur = Fy_0/K + G·Area/Fy_0.
        /// </summary>
        public void SetEnergyParameters(SortedList<int, ConstitutiveLawBase> law1, SortedList<int, ConstitutiveLawBase> law2)
        {
            double g = double.MaxValue;
            foreach (SortedList<int, ConstitutiveLawBase> laws in new[] { law1, law2 })
            {
                if (laws == null) continue;
                foreach (ConstitutiveLawBase l in laws.Values)
                    if (l is ConstitutiveLawCoulomb c && c.FractureEnergy && c.G > 0) g = Math.Min(g, c.G);
            }
            if (g == double.MaxValue || Fy_0 <= 0 || K <= 0) return;
            G = g;
            double ur = Fy_0 / K + g * Area / Fy_0;
            Ur[0] = ur;
            Ur[1] = -ur;
            CrotPu = ur;
            CrotNu = -ur;
        }
        #endregion

        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            // Backbone for the committed N: -Ur, yield, 0, yield, Ur (then friction only).
            double fy = LimitForce(_CN, CcontactArea, false);
            double fr = LimitForce(_CN, CcontactArea, true);
            double uy = K != 0 ? fy / K : 0;
            double up = Math.Min(Ur[0], Math.Max(ascMax, uy) * 2.0);
            double un = Math.Max(Ur[1], Math.Min(ascMin, -uy) * 2.0);
            double kp = K + H != 0 ? K * H / (K + H) : 0;
            U_BB = new double[] { 1.1 * un, un, un, -uy, 0, uy, up, up, 1.1 * up };
            F_BB = new double[] { -fr, -fr, -(fy + kp * Math.Abs(un + uy)), -fy, 0, fy, fy + kp * Math.Abs(up - uy), fr, fr };
        }
    }
}
