/*
 * Holds a material whose many settings are persisted through SavedToDb and Serialize attributes,
 * and turns them into the analysis values that the MaterialBase getters report. Two setup paths
 * exist: SetFRP derives them from caller-supplied parameters plus the chosen product, masonry and
 * epoxy enums, while SetRistruttura derives them from built-in mesh and mortar tables. Each path
 * overwrites the same group of results (E, SigmaF, Kn, SigmaT, SigmaC, Gt, Gc, Ductility and
 * more), so whichever runs last wins, and the enums and inputs must be set before the call. Only
 * SigmaFc and DuctilityC have initializers, so no code here assigns the DefaultVal values of the
 * other properties.
 */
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
    [Serialize("HiStrA.Objects.FiberMaterial", null, true, int.MaxValue, false, 0, false, false, false)]
    public class FiberMaterial : MaterialBase
    {
        private RinforzoEnum _rinforzo;

        /// <summary>
        ///     Tipo di rinforzo FRP
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(RinforzoEnum.DalterenRistruttura)]
        [Serialize("Rinforzo", null, true, int.MaxValue, false, 0, false, false, false)]
        public RinforzoEnum Rinforzo
        {
            get => _rinforzo;
            set => _rinforzo = value;
        }

        /// <summary>
        /// Written by SetFRP, from the product table or from FRP_Ef, and by SetRistruttura as axial
        /// stiffness over area; GetE returns it and GetG derives from it.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.023f)]
        [Serialize("E", null, true, int.MaxValue, false, 0, false, false, false)]
        public float E { get; set; }

        /// <summary>
        ///     Sigma f (resitenza trazione acciaio)
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.0f)]
        [Serialize("SigmaF", null, true, int.MaxValue, false, 0, false, false, false)]
        public float SigmaF { get; set; }

        /// <summary>
        /// SetFRP assigns this only in the named product cases, so the default case keeps the
        /// stored value; SetRistruttura always sets it to 0.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.0005f)]
        [Serialize("Gamma", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Gamma { get; set; }

        /// <summary>
        /// Both setup methods reset this to 1 regardless of its previous value.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.0f)]
        [Serialize("Ductility", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Ductility { get; set; }

        /// <summary>
        /// SetFRP sets this to Em / tm and SetRistruttura to mortar modulus over ThicknessMortar; a
        /// zero divisor gives an infinite float rather than an exception.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(48)]
        [Serialize("Kn", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Kn { get; set; }

        /// <summary>
        /// Copied from fmt in SetFRP and from the mortar tensile strength in SetRistruttura; it
        /// also feeds the Gt formula there.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(4.4f)]
        [Serialize("SigmaT", null, true, int.MaxValue, false, 0, false, false, false)]
        public float SigmaT { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.0015f)]
        [Serialize("Gt", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Gt { get; set; }

        /// <summary>
        /// Copied from fm in SetFRP and from the mortar compressive strength in SetRistruttura; it
        /// also feeds the Gc formula there.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(78)]
        [Serialize("SigmaC", null, true, int.MaxValue, false, 0, false, false, false)]
        public float SigmaC { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(100)]
        [Serialize("Gc", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Gc { get; set; }

        /// <summary>
        /// SetFRP stores tau_max here; SetRistruttura stores a fixed table value unless custom
        /// parameters are on.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.01f)]
        [Serialize("Gs", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Gs { get; set; }

        /// <summary>
        /// SetFRP sets this to 2 * tau_max / FRP_Su; SetRistruttura uses the fallback or
        /// FBMESH33x33T96 value.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.01f)]
        [Serialize("c", null, true, int.MaxValue, false, 0, false, false, false)]
        public float c { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(20f)]
        [Serialize("Ks", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Ks { get; set; }

        /// <summary>
        /// Only SetFRP writes this, always to 0.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.5f)]
        [Serialize("Mu", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Mu { get; set; }

        /// <summary>
        /// SetRistruttura forces this and the two following law selections to fixed values,
        /// discarding any earlier choice.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(ConstitutiveLawFiberEnum.FineFibre)]
        [Serialize("ConstitutiveLawFiber", null, true, int.MaxValue, false, 0, false, false, false)]
        public ConstitutiveLawFiberEnum ConstitutiveLawFiber { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(ConstitutiveLawDebondingEnum.OstergrenSaenz)]
        [Serialize("ConstitutiveLawDebonding", null, true, int.MaxValue, false, 0, false, false, false)]
        public ConstitutiveLawDebondingEnum ConstitutiveLawDebonding { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(ConstitutiveLawDelaminationEnum.Saenz)]
        [Serialize("ConstitutiveLawDelamination", null, true, int.MaxValue, false, 0, false, false, false)]
        public ConstitutiveLawDelaminationEnum ConstitutiveLawDelamination { get; set; }

        /// <summary>
        /// When true, SetRistruttura returns before touching anything, so every derived value stays
        /// as last stored.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [Serialize("RistrutturaCustomAdvancedParameters", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool RistrutturaCustomAdvancedParameters { get; set; }

        /// <summary>
        /// Selects the mesh row in SetRistruttura; Custom, or any value not listed there, leaves
        /// the four mesh properties as they are.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(RistrutturaNetTypeEnum.FBMESH33x33T96)]
        [Serialize("RistrutturaNetType", null, true, int.MaxValue, false, 0, false, false, false)]
        public RistrutturaNetTypeEnum RistrutturaNetType { get; set; }

        /// <summary>
        /// Divisor for both E and SigmaF and multiplier for Thickness in SetRistruttura, so zero
        /// here makes those results infinite or NaN.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.1f)]
        [Serialize("RistrutturaAf", null, true, int.MaxValue, false, 0, false, false, false)]
        public float RistrutturaAf { get; set; }

        /// <summary>
        /// Read by SetRistruttura only when the exposure is neither Aggressive nor Dry; those two
        /// exposures replace it with 0.7 or 0.8.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.0f)]
        [Serialize("RistrutturaEtaA", null, true, int.MaxValue, false, 0, false, false, false)]
        public float RistrutturaEtaA { get; set; }

        /// <summary>
        /// Used through integer truncation of 100 / size when SetRistruttura computes Thickness.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(3.3f)]
        [Serialize("RistrutturaNetSize", null, true, int.MaxValue, false, 0, false, false, false)]
        public float RistrutturaNetSize { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(3.5f)]
        [Serialize("RistrutturaNetTensileStrength", null, true, int.MaxValue, false, 0, false, false, false)]
        public float RistrutturaNetTensileStrength { get; set; }

        /// <summary>
        /// Has no DefaultVal; the mesh table in SetRistruttura is the only code here that writes
        /// it.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [Serialize("RistrutturaNetAxialStiffness", null, true, int.MaxValue, false, 0, false, false, false)]
        public float RistrutturaNetAxialStiffness { get; set; }

        /// <summary>
        /// Selects the mortar row in SetRistruttura; values not listed there keep the stored mortar
        /// properties.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [Serialize("DalterenMortarType", null, true, int.MaxValue, false, 0, false, false, false)]
        public DalterenMortarTypeEnum DalterenMortarType { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [Serialize("DalterenMortarTensileStrength", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DalterenMortarTensileStrength { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [Serialize("DalterenMortarCompressiveStrength", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DalterenMortarCompressiveStrength { get; set; }

        /// <summary>
        /// Divisor for Kn, Gt and Gc in SetRistruttura; it has no DefaultVal, so a zero left by an
        /// unmatched mortar type yields infinite or NaN results.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [Serialize("DalterenMortarElasticModulus", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DalterenMortarElasticModulus { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.000018f)]
        [Serialize("DalterenMortarW", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DalterenMortarW { get; set; }

        /// <summary>
        /// Divides the design tensile strength; the default 1.5 is the one used in the SigmaF
        /// example inside SetRistruttura.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.5f)]
        [Serialize("DalterenMortarSafetyFactor", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DalterenMortarSafetyFactor { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(DalterenMortarExpositionEnum.Dry)]
        [Serialize("DalterenMortarExposition", null, true, int.MaxValue, false, 0, false, false, false)]
        public DalterenMortarExpositionEnum DalterenMortarExposition { get; set; }

        /// <summary>
        /// SetRistruttura overwrites this with the truncated bar count times area, scaled by 0.01.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.01f)]
        [Serialize("Thickness", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Thickness { get; set; }

        /// <summary>
        /// Divisor for Kn and multiplier for Gt and Gc in SetRistruttura.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.5f)]
        [Serialize("ThicknessMortar", null, true, int.MaxValue, false, 0, false, false, false)]
        public float ThicknessMortar { get; set; }

        /// <summary>
        /// The initializer matches the DefaultVal value, so a freshly constructed instance already
        /// holds it.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.00001f)]
        [Serialize("SigmaFc", null, true, int.MaxValue, false, 0, false, false, false)]
        public float SigmaFc { get; set; } = 0.00001f;

        /// <summary>
        /// Like SigmaFc, the initializer repeats the DefaultVal value so new instances start with
        /// it.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.0e+20f)]
        [Serialize("DuctilityC", null, true, int.MaxValue, false, 0, false, false, false)]
        public float DuctilityC { get; set; } = 1.0e+20f;

        /// <summary>
        ///     FRP data
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(FRP_ProductEnum.Mapei_SikaWrapMbrace_Self_Masterbrace230)]
        [Serialize("FRP_Product", null, true, int.MaxValue, false, 0, false, false, false)]
        public FRP_ProductEnum FRP_Product { get; set; }

        /// <summary>
        /// Only SikadurSikaDur_330 makes SetFRP overwrite FRP_Ga and FRP_Ta; any other value keeps
        /// their stored values for the Ks formula.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(EpoxyMortarProductEnum.SikadurSikaDur_330)]
        [Serialize("EpoxyMortarProduct", null, true, int.MaxValue, false, 0, false, false, false)]
        public EpoxyMortarProductEnum EpoxyMortarProduct { get; set; }

        /// <summary>
        /// Its ratio to FRP_b is the x used by ComputeKb; the defaults 10 and 25 give x = 0.4.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(10.0f)]
        [Serialize("FRP_bf", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_bf { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(25.0f)]
        [Serialize("FRP_b", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_b { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(25.0f)]
        [Serialize("FRP_TensileStrength", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_TensileStrength { get; set; }

        /// <summary>
        /// In the default product case SetFRP copies this into E; the named product cases overwrite
        /// it from E instead.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(25.0f)]
        [Serialize("FRP_Ef", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_Ef { get; set; }

        /// <summary>
        /// ComputeKb overwrites this on every SetFRP call, so a stored value lasts only until the
        /// next call.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(25.0f)]
        [Serialize("FRP_Kb", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_Kb { get; set; }

        /// <summary>
        /// ComputeKg overwrites this for the three listed masonry types; other types keep the
        /// stored value.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(25.0f)]
        [Serialize("FRP_Kg", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_Kg { get; set; }

        /// <summary>
        /// Numerator of Ks in SetFRP.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.5f)]
        [Serialize("FRP_C1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_C1 { get; set; }

        /// <summary>
        /// Divisor of c in SetFRP; ComputeKg overwrites it for the listed masonry types.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(0.03f)]
        [Serialize("FRP_Su", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_Su { get; set; }

        /// <summary>
        /// With FRP_Ta, forms the FRP_Ta / FRP_Ga term of the Ks denominator in SetFRP.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.5f)]
        [Serialize("FRP_Ga", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_Ga { get; set; }

        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(1.5f)]
        [Serialize("FRP_Ta", null, true, int.MaxValue, false, 0, false, false, false)]
        public float FRP_Ta { get; set; }

        /// <summary>
        /// Chooses which FRP_Kg and FRP_Su pair ComputeKg writes.
        /// </summary>
        [SavedToDb("dbo.FiberMaterial")]
        [DefaultVal(FRPMasonryTypeEnum.TipicaPietra)]
        [Serialize("FRPMasonryType", null, true, int.MaxValue, false, 0, false, false, false)]
        public FRPMasonryTypeEnum FRPMasonryType { get; set; }

        /// <summary>
        /// Sets only PurposeType; the derived analysis values come from a later call to SetFRP or
        /// SetRistruttura.
        /// </summary>
        public FiberMaterial()
        {
            PurposeType = PurposeTypeEnum.FiberMaterial;
        }

        /// <summary>
        /// Returns sqrt((3 - x) / (1 + x)) with x = FRP_bf / FRP_b and stores it in FRP_Kb. With
        /// the defaults x = 0.4 gives sqrt(2.6 / 1.4) ≈ 1.363. If x exceeds 3 the root is of a
        /// negative and gives NaN, and FRP_b of zero also ends in NaN.
        /// </summary>
        private float ComputeKb()
        {
            var x = FRP_bf / FRP_b;
            FRP_Kb = (float)System.Math.Sqrt((3 - x) / (1 + x));
            return FRP_Kb;
        }

        /// <summary>
        /// Writes the FRP_Kg and FRP_Su pair for the three listed masonry types; any other value
        /// leaves both untouched.
        /// </summary>
        private void ComputeKg()
        {
            switch (FRPMasonryType)
            {
                case FRPMasonryTypeEnum.TipicaPietra:
                    FRP_Kg = 0.0031f;
                    FRP_Su = 0.04f;
                    break;
                case FRPMasonryTypeEnum.Laterizio:
                    FRP_Kg = 0.0048f;
                    FRP_Su = 0.04f;
                    break;
                case FRPMasonryTypeEnum.TipicaCalcestruzzo:
                    FRP_Kg = 0.0012f;
                    FRP_Su = 0.03f;
                    break;
            }
        }

        /// <summary>
        /// Derives the FRP analysis values from the caller's parameters and the current enums. Kg
        /// and Kb are computed first because tau_max needs both, and the product table then fixes E
        /// and SigmaF before the bond values are assigned.
        /// </summary>
        public void SetFRP(float fm, float fmt, float Em, float Gm, float Gc_m, float Gt_m, float tm)
        {
            ComputeKg();
            ComputeKb();
            // Example with default Kb ≈ 1.363, the stone masonry Kg 0.0031, fm = 2 and fmt = 0.2:
            // sqrt(40) ≈ 6.325, so tau_max ≈ 1.363 * 0.0031 * 6.325 / 10 ≈ 0.00267.
            var tau_max = FRP_Kb * FRP_Kg * (float)System.Math.Sqrt(fm * fmt * 100) / 10;

            // Named products set SigmaF, E and Gamma and copy them into FRP_TensileStrength and
            // FRP_Ef; the default case copies the other way and leaves Gamma unchanged.
            switch (FRP_Product)
            {
                case FRP_ProductEnum.Ruredil_RurePlate150_K:
                    SigmaF = 280;
                    E = 35000;
                    Gamma = 0.000018f;
                    FRP_TensileStrength = (float)SigmaF;
                    FRP_Ef = (float)E;
                    break;
                case FRP_ProductEnum.Ruredil_RureTex_110_K:
                    SigmaF = 270;
                    E = 21000;
                    Gamma = 0.000018f;
                    FRP_TensileStrength = (float)SigmaF;
                    FRP_Ef = (float)E;
                    break;
                case FRP_ProductEnum.Ruredil_RurePlate200_K:
                    SigmaF = 280;
                    E = 35000;
                    Gamma = 0.000018f;
                    FRP_TensileStrength = (float)SigmaF;
                    FRP_Ef = (float)E;
                    break;
                case FRP_ProductEnum.Ruredil_RureTex_210_K:
                    SigmaF = 270;
                    E = 21000;
                    Gamma = 0.000018f;
                    FRP_TensileStrength = (float)SigmaF;
                    FRP_Ef = (float)E;
                    break;
                case FRP_ProductEnum.Mapei_SikaWrapMbrace_Self_Wrap370CMbrace2120_C:
                    SigmaF = 270;
                    E = 21000;
                    Gamma = 0.000018f;
                    FRP_TensileStrength = (float)SigmaF;
                    FRP_Ef = (float)E;
                    break;
                case FRP_ProductEnum.Mapei_SikaWrapMbrace_Self_Masterbrace230:
                    SigmaF = 270;
                    E = 21000;
                    Gamma = 0.000018f;
                    FRP_TensileStrength = (float)SigmaF;
                    FRP_Ef = (float)E;
                    break;
                case FRP_ProductEnum.Generic_C:
                    SigmaF = 270;
                    E = 21000;
                    Gamma = 0.000018f;
                    FRP_TensileStrength = (float)SigmaF;
                    FRP_Ef = (float)E;
                    break;
                default:
                    SigmaF = FRP_TensileStrength;
                    E = FRP_Ef;
                    break;
            }

            Ductility = 1.0f;

            // Only this epoxy product overwrites FRP_Ga and FRP_Ta; otherwise their stored values
            // enter Ks.
            if (EpoxyMortarProduct == EpoxyMortarProductEnum.SikadurSikaDur_330)
            {
                FRP_Ga = 100.0f;
                FRP_Ta = 0.01f;
            }

            // Both Kn and Ks divide by tm, so tm of zero makes Kn infinite.
            Kn = Em / tm;
            SigmaT = fmt;
            SigmaC = fm;
            Gt = (float)Gt_m;
            Gc = (float)Gc_m;
            // Example with FRP_Ga = 100, FRP_Ta = 0.01, tm = 10, Gm = 400 and FRP_C1 = 0.5:
            // denominator 0.0001 + 0.025 = 0.0251, so Ks ≈ 19.92.
            Ks = (float)FRP_C1 / (FRP_Ta / FRP_Ga + tm / Gm);
            // Continuing the tau_max example with FRP_Su = 0.04: c = 2 * 0.00267 / 0.04 ≈ 0.134.
            c = 2 * tau_max / (float)FRP_Su;
            Mu = 0.0f;
            Gs = tau_max;
        }

        /// <summary>
        /// Fills the mesh, mortar and analysis values from built-in tables when custom parameters
        /// are off, then derives E, SigmaF, Kn, the fracture values and Thickness from them.
        /// </summary>
        public void SetRistruttura()
        {

            if (RistrutturaCustomAdvancedParameters == true)
            {
                return;
            }

            // These are the fallback bond values for mesh types without their own values. Only
            // FBMESH33x33T96 overrides them below.
            c = 0.19734275f;
            Gs = 0.0000789371f;
            Ks = 15.67f;

            // Sets the mesh geometry and strength; only the first case also replaces the bond
            // values, and Custom keeps what the user entered.
            switch (RistrutturaNetType)
            {
                case RistrutturaNetTypeEnum.FBMESH33x33T96:
                    RistrutturaAf = 0.1f;
                    RistrutturaNetSize = 3.3f;
                    RistrutturaNetTensileStrength = 3.5f;
                    RistrutturaNetAxialStiffness = 230;
                    c = 0.191f;
                    Gs = 0.0000766f;
                    Ks = 23.93f;
                    break;

                case RistrutturaNetTypeEnum.FBMESH66x66T96:
                    RistrutturaAf = 0.1f;
                    RistrutturaNetSize = 6.6f;
                    RistrutturaNetTensileStrength = 3.5f;
                    RistrutturaNetAxialStiffness = 230;
                    break;

                case RistrutturaNetTypeEnum.FBMESH99x99T96:
                    RistrutturaAf = 0.1f;
                    RistrutturaNetSize = 9.9f;
                    RistrutturaNetTensileStrength = 3.5f;
                    RistrutturaNetAxialStiffness = 230;
                    break;

                case RistrutturaNetTypeEnum.FBMESH66x66T192:
                    RistrutturaAf = 0.2f;
                    RistrutturaNetSize = 6.6f;
                    RistrutturaNetTensileStrength = 5.7f;
                    RistrutturaNetAxialStiffness = 540;
                    break;

                case RistrutturaNetTypeEnum.FBMESH99x99T192:
                    RistrutturaAf = 0.2f;
                    RistrutturaNetSize = 9.9f;
                    RistrutturaNetTensileStrength = 5.7f;
                    RistrutturaNetAxialStiffness = 540;
                    break;
                case RistrutturaNetTypeEnum.Custom:
                    break;
            }

            // Mortar rows set weight, strengths and modulus; an unlisted type leaves them as
            // stored, and the formulas below use whatever remains.
            switch (DalterenMortarType)
            {
                case DalterenMortarTypeEnum.FBNHL5MPa:
                    DalterenMortarW = 0.000018f;
                    DalterenMortarCompressiveStrength = 0.5f;
                    DalterenMortarTensileStrength = 0.05f;
                    DalterenMortarElasticModulus = 700;
                    break;

                case DalterenMortarTypeEnum.FBNHL10MPa:
                    DalterenMortarW = 0.000018f;
                    DalterenMortarCompressiveStrength = 1;
                    DalterenMortarTensileStrength = 0.05f;
                    DalterenMortarElasticModulus = 800;
                    break;

                case DalterenMortarTypeEnum.FBNHL15MPa:
                    DalterenMortarW = 0.000018f;
                    DalterenMortarCompressiveStrength = 1.5f;
                    DalterenMortarTensileStrength = 0.05f;
                    DalterenMortarElasticModulus = 1000;
                    break;

                case DalterenMortarTypeEnum.FBCALCEM10MPa:
                    DalterenMortarW = 0.000018f;
                    DalterenMortarCompressiveStrength = 1;
                    DalterenMortarTensileStrength = 0.05f;
                    DalterenMortarElasticModulus = 800;
                    break;

                case DalterenMortarTypeEnum.FBCALCEM15MPa:
                    DalterenMortarW = 0.000018f;
                    DalterenMortarCompressiveStrength = 1.5f;
                    DalterenMortarTensileStrength = 0.05f;
                    DalterenMortarElasticModulus = 1000;
                    break;

                case DalterenMortarTypeEnum.FBCALCEM20MPa:
                    DalterenMortarW = 0.000018f;
                    DalterenMortarCompressiveStrength = 2f;
                    DalterenMortarTensileStrength = 0.05f;
                    DalterenMortarElasticModulus = 1500;
                    break;
            }

            // Assigns the enum's zero value for debonding; the two lines after it use named
            // members.
            ConstitutiveLawDebonding = default(ConstitutiveLawDebondingEnum);
            ConstitutiveLawDelamination = ConstitutiveLawDelaminationEnum.Saenz;
            ConstitutiveLawFiber = ConstitutiveLawFiberEnum.FineFibre;

            // etaB stays 1; etaA comes from RistrutturaEtaA only for exposures other than
            // Aggressive and Dry.
            var etaA = RistrutturaEtaA;
            float etaB = 1;
            if (DalterenMortarExposition == DalterenMortarExpositionEnum.Aggressive)
            {
                etaA = 0.7f;
            }
            else if (DalterenMortarExposition == DalterenMortarExpositionEnum.Dry)
            {
                etaA = 0.8f;
            }

            // The cast truncates: NetSize 3.3 gives 100 / 3.3 ≈ 30.3, truncated to 30, times 0.1 =
            // 3, so Thickness becomes 0.03.
            var thick = ((int)(100 / RistrutturaNetSize)) * RistrutturaAf;
            Thickness = thick * 0.01f;
            Gamma = 0;
            // For FBMESH33x33T96 this gives 230 / 0.1 = 2300.
            E = RistrutturaNetAxialStiffness / RistrutturaAf;
            Ductility = 1.0f;
            // Design strength is etaB * etaA * (strength / area) / safety factor. For example
            // FBMESH33x33T96 in a dry exposure gives 1 * 0.8 * (3.5 / 0.1) / 1.5 ≈ 18.67.
            SigmaF = etaB * etaA * (RistrutturaNetTensileStrength / RistrutturaAf) / DalterenMortarSafetyFactor;
            // For FBNHL5MPa with ThicknessMortar 1.5, Kn = 700 / 1.5 ≈ 466.7.
            Kn = DalterenMortarElasticModulus / ThicknessMortar;
            SigmaT = DalterenMortarTensileStrength;
            SigmaC = DalterenMortarCompressiveStrength;
            // Both use 0.5 * strength² * thickness / modulus; FBNHL5MPa gives Gt = 0.5 * 0.0025 *
            // 1.5 / 700 ≈ 2.68e-6 and Gc ≈ 2.68e-4.
            Gt = 0.5f * SigmaT * SigmaT * ThicknessMortar / DalterenMortarElasticModulus;
            Gc = 0.5f * SigmaC * SigmaC * ThicknessMortar / DalterenMortarElasticModulus;
        }

        public override double GetGamma()
        {
            return Gamma;
        }

        public override double GetE()
        {
            return E;
        }

        /// <summary>
        /// Uses a fixed Poisson ratio of 0.2 rather than a stored one, so G = E / 2.4; E = 21000
        /// gives 8750.
        /// </summary>
        public override double GetG()
        {
            double Poisson = 0.2;
            return E / (2 * (1 + Poisson));
        }

        /// <summary>
        /// Of the stress and strain getters, only GetStressYt returns a stored value; the other
        /// five return 0.
        /// </summary>
        public override double GetStressYc()
        {
            return 0;
        }

        /// <summary>
        /// Reports SigmaF, which is whatever the last SetFRP or SetRistruttura call, or the caller,
        /// assigned.
        /// </summary>
        public override double GetStressYt()
        {
            return SigmaF;
        }

        public override double GetStressUt()
        {
            return 0;
        }

        public override double GetStressUc()
        {
            return 0;
        }

        public override double GetStrainRt()
        {
            return 0;
        }

        public override double GetStrainRc()
        {
            return 0;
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

        public void CopyFrom(SteelMaterial m)
        {
        }
    }
}
