using System;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Coulomb spring of the masonry diagonals and sliding joints (see SpringCoulombBase), with a
    /// two-branch sliding law: tangent PlasticStiffnessRatio·K up to the slip PlasticStrainRatio,
    /// then PlasticStiffnessRatio2·K (softening when negative) up to the ultimate slip Ur, then
    /// friction only. After sliding it unloads with K (Initial, Mixed), with
    /// ReloadStiffnessRatio·K (Takeda) or towards the origin (Origin). A tensile normal force
    /// larger than MaxTensileRatio times the cohesion opens the joint (no sliding strength).
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.SpringCoulomb03")]
    public class SpringCoulomb03 : SpringCoulombBase
    {
        public SpringCoulomb03()
        {
            Type = SpringTypeEnum.Coulomb03;
        }

        public SpringCoulomb03(double k, double fy_0, double mu, double ur, double h,
            double plasticStiffnessRatio, double reloadStiffnessRatio,
            ShearYieldingDomainEnum subLaw, HystereticTypeEnum hystereticType) : this()
        {
            PlasticStiffnessRatio = plasticStiffnessRatio;
            ReloadStiffnessRatio = reloadStiffnessRatio;
            Set(k, fy_0, mu, ur, h, subLaw, hystereticType, false);
        }

        /// <summary>
        /// Sets stiffness, cohesion, friction, ultimate slip (±ur), hardening modulus, domain and
        /// hysteretic type, and resets the state. isDuctilityFixed keeps Ur when the diagonal
        /// sets its ultimate slip from the normal stress (setTrialStrainTakedaDiagonalQuad).
        /// </summary>
        public void Set(double k, double fy_0, double mu, double ur, double h,
            ShearYieldingDomainEnum subLaw, HystereticTypeEnum hystereticType, bool isDuctilityFixed)
        {
            K = k;
            Fy_0 = fy_0;
            Mu = mu;
            Ur[0] = Math.Abs(ur);
            Ur[1] = -Math.Abs(ur);
            H = h;
            if (k != 0 && PlasticStiffnessRatio == 0 && h != 0 && k + h != 0)
                PlasticStiffnessRatio = h / (k + h);
            SubLaw = subLaw;
            HystereticType = hystereticType;
            IsDuctilityFixed = isDuctilityFixed;
            SetInitial();
        }

        #region parameters
        [SavedToDb("dbo.SpringCoulomb03"), Serialize("MaxTensileRatio")]
        public double MaxTensileRatio { get; set; }
        [SavedToDb("dbo.SpringCoulomb03"), Serialize("PlasticStiffnessRatio")]
        public double PlasticStiffnessRatio { get; set; }
        [SavedToDb("dbo.SpringCoulomb03"), Serialize("PlasticStiffnessRatio2")]
        public double PlasticStiffnessRatio2 { get; set; }
        [SavedToDb("dbo.SpringCoulomb03"), Serialize("PlasticStrainRatio")]
        public double PlasticStrainRatio { get; set; }
        [SavedToDb("dbo.SpringCoulomb03"), Serialize("ReloadStiffnessRatio")]
        public double ReloadStiffnessRatio { get; set; }
        [SavedToDb("dbo.SpringCoulomb03"), Serialize("IsDuctilityFixed")]
        public bool IsDuctilityFixed { get; set; }

        [SavedToDb("dbo.SpringCoulomb03")]
        public override double Fy_0 { get => base.Fy_0; set => base.Fy_0 = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override double Mu { get => base.Mu; set => base.Mu = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override double H { get => base.H; set => base.H = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override ShearYieldingDomainEnum SubLaw { get => base.SubLaw; set => base.SubLaw = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override HystereticTypeEnum HystereticType { get => base.HystereticType; set => base.HystereticType = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override double Bcacovic { get => base.Bcacovic; set => base.Bcacovic = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override bool CheckContactArea { get => base.CheckContactArea; set => base.CheckContactArea = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override double[] Fy { get => base.Fy; set => base.Fy = value; }
        [SavedToDb("dbo.SpringCoulomb03")]
        public override double[] Ur { get => base.Ur; set => base.Ur = value; }
        #endregion

        #region state
        /// <summary>
        /// Committed slips (positive, negative) at the end of the first sliding branch.
        /// </summary>
        public double CrotLimPu { get; set; }
        public double CrotLimNu { get; set; }
        public double TrotLimPu => SlipLimit(Fy_0, 1);
        public double TrotLimNu => SlipLimit(Fy_0, -1);

        /// <summary>
        /// Committed yield slips (positive, negative): sliding limit over K.
        /// </summary>
        public double CrotYp { get; set; }
        public double CrotYn { get; set; }
        public double TrotYp => K != 0 ? LimitForce(N + DN, AreaCorrente > 0 ? AreaCorrente : CcontactArea, Cbroken) / K : 0;
        public double TrotYn => -TrotYp;

        /// <summary>
        /// True once the spring has slid in the positive (tension) / negative (compression)
        /// direction.
        /// </summary>
        public bool CplasticTensionIndicator { get; set; }
        public bool CplasticCompressionIndicator { get; set; }

        /// <summary>
        /// Phase from which the last unloading started on the positive / negative side.
        /// </summary>
        public PhaseEnum CPhaseUnload_t { get; set; }
        public PhaseEnum CPhaseUnload_c { get; set; }

        /// <summary>
        /// Slopes of the last unloading line on the positive / negative side.
        /// </summary>
        public double TangentReload_t { get; set; }
        public double TangentReload_c { get; set; }
        #endregion

        #region law
        private double SlipLimit(double fy, int sign)
        {
            double uy = K != 0 ? fy / K : 0;
            return sign * Math.Max(PlasticStrainRatio, uy);
        }

        private double PlasticModulus(double ratio)
        {
            // tangent ratio r of the plastic branch -> modulus on the plastic slip: K·r/(1-r)
            double r = Math.Min(ratio, 0.999);
            return K * r / (1 - r);
        }

        /// <summary>
        /// Plastic slip at the end of the first branch.
        /// </summary>
        private double AlphaLimit()
        {
            double uy = K != 0 ? Fy_0 / K : 0;
            return Math.Max(PlasticStrainRatio - uy, 0);
        }

        protected override double HardeningForce(double alpha)
        {
            double ap = AlphaLimit();
            double h1 = PlasticModulus(PlasticStiffnessRatio);
            if (alpha <= ap || PlasticStrainRatio <= 0) return h1 * alpha;
            return h1 * ap + PlasticModulus(PlasticStiffnessRatio2) * (alpha - ap);
        }

        protected override double HardeningModulus(double alpha)
        {
            if (PlasticStrainRatio > 0 && alpha > AlphaLimit()) return PlasticModulus(PlasticStiffnessRatio2);
            return PlasticModulus(PlasticStiffnessRatio);
        }

        protected override double UnloadStiffness()
        {
            switch (HystereticType)
            {
                case HystereticTypeEnum.Takeda:
                    return ReloadStiffnessRatio > 0 ? K * ReloadStiffnessRatio : K;
                case HystereticTypeEnum.Origin:
                    return Cstrain != 0 && Cstress != 0 ? Math.Abs(Cstress / Cstrain) : K;
                default:
                    return K;
            }
        }

        public override double LimitForce(double n, double contactArea, bool broken)
        {
            if (MaxTensileRatio > 0 && n < 0 && -n > MaxTensileRatio * Cohesion(contactArea)) return 0;
            return base.LimitForce(n, contactArea, broken);
        }
        #endregion

        #region analysis
        public override int setTrialStrain(double strain)
        {
            return setTrialStrainInitial(strain);
        }

        /// <summary>
        /// Trial state of a quad diagonal: takes the normal force increment dN and, unless the
        /// ductility is fixed, the ultimate slip that the masonry gives for the sliding limit and
        /// the initial normal stress (MasonryMaterial.GetShearUltimateStrain), then the trial slip.
        /// </summary>
        public int setTrialStrainTakedaDiagonalQuad(double strain, double dN, Material.MasonryMaterial masonry, double Volume, double sigmaInitial)
        {
            DN = dN;
            if (!IsDuctilityFixed && masonry != null && K != 0)
            {
                double fy = LimitForce(N + dN, AreaCorrente > 0 ? AreaCorrente : CcontactArea, false);
                if (fy > 0)
                {
                    double ur = masonry.GetShearUltimateStrain(fy, fy / K, Volume, sigmaInitial);
                    // an ultimate slip below the yield slip would leave no sliding branch
                    if (ur > fy / K)
                    {
                        Ur[0] = ur;
                        Ur[1] = -ur;
                    }
                }
            }
            return setTrialStrainInitial(strain);
        }

        public override void Commit()
        {
            PhaseEnum before = Phase;
            base.Commit();
            if (!isOn) return;
            if (Phase == PhaseEnum.Plastic_t) CplasticTensionIndicator = true;
            if (Phase == PhaseEnum.Plastic_c) CplasticCompressionIndicator = true;
            if (Phase == PhaseEnum.Unload_t && before != PhaseEnum.Unload_t) { CPhaseUnload_t = before; TangentReload_t = K_tang; }
            if (Phase == PhaseEnum.Unload_c && before != PhaseEnum.Unload_c) { CPhaseUnload_c = before; TangentReload_c = K_tang; }
            CrotYp = TrotYp;
            CrotYn = TrotYn;
            CrotLimPu = TrotLimPu;
            CrotLimNu = TrotLimNu;
        }

        public override void revertToStart()
        {
            base.revertToStart();
            CplasticTensionIndicator = false;
            CplasticCompressionIndicator = false;
            CPhaseUnload_t = PhaseEnum.Elastic;
            CPhaseUnload_c = PhaseEnum.Elastic;
            TangentReload_t = K;
            TangentReload_c = K;
            CrotLimPu = TrotLimPu;
            CrotLimNu = TrotLimNu;
        }
        #endregion

        /// <summary>
        /// Diagonal of a masonry quad: stiffness k, sliding limits fy (±Fy_0), friction mu,
        /// ultimate slips ur and the two-branch sliding law.
        /// </summary>
        public override void SetQuadDiagonal(double k, double[] fy, double mu, double[] ur, double PlasticStiffnessRatio,
            double ReloadStiffnessRatio, double MaxTensileStress, double PlasticStiffnessRatio2, double PlasticStrainRatio,
            ShearYieldingDomainEnum ConstitutiveLawMasonryShear, bool IsDuctilityFixed, double Bcacovic)
        {
            K = k;
            if (fy != null)
            {
                Fy_0 = Math.Abs(fy[0]);
                Fy[0] = fy[0];
                Fy[1] = fy.Length > 1 ? fy[1] : -fy[0];
            }
            if (ur != null)
            {
                Ur[0] = ur[0];
                Ur[1] = ur.Length > 1 ? ur[1] : -ur[0];
            }
            Mu = mu;
            this.PlasticStiffnessRatio = PlasticStiffnessRatio;
            this.ReloadStiffnessRatio = ReloadStiffnessRatio;
            MaxTensileRatio = MaxTensileStress;
            this.PlasticStiffnessRatio2 = PlasticStiffnessRatio2;
            this.PlasticStrainRatio = PlasticStrainRatio;
            SubLaw = ConstitutiveLawMasonryShear;
            this.IsDuctilityFixed = IsDuctilityFixed;
            this.Bcacovic = Bcacovic;
            SetInitial();
        }

        protected override void SetFromLaw(double k, ConstitutiveLaw.ConstitutiveLawBase law)
        {
            if (law is ConstitutiveLaw.ConstitutiveLawCoulomb c)
            {
                MaxTensileRatio = c.MaxTensileRatio;
                PlasticStiffnessRatio = c.PlasticStiffnessRatio;
                ReloadStiffnessRatio = c.ReloadStiffnessRatio;
                PlasticStiffnessRatio2 = c.PlasticStiffnessRatio2;
                PlasticStrainRatio = c.PlasticStrainRatio;
                IsDuctilityFixed = c.IsDuctilityFixed;
            }
            base.SetFromLaw(k, law);
        }
    }
}
