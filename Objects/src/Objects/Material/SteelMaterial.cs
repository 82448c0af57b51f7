/*
 * Describes a steel material with separate traction and compression strengths, ductilities and
 * hardening ratios, and turns them into a fiber spring for a given area and length.
 * SetFiberSection picks the spring model from SteelType, scaling stresses by A into forces, E by
 * A/L into stiffness and ductilities by L into displacements. Setting either elastic flag forces
 * the type to LinearElastic, and SetSymmetric copies the traction values onto the compression
 * side. GetStress reuses the base routine, which drives such a spring with unit area and length.
 */
namespace Objects.Material;

using System;
using TeltaZo;
using UtilityLibrary.Tipi;

[Serializable]
[Serialize("HiStrA.Objects.SteelMaterial")]
public class SteelMaterial : MaterialBase
{
    /// <summary>
    /// Maps to the beta passed to the hysteretic spring: initial gives 0, origin gives 1.
    /// </summary>
    public enum UnloadBehaviorEnum
    {
        [Serialize("Initial")]
        initial, // go to initial point  
        [Serialize("Origin")]
        origin // go to origin
    }

    /* capacità di scostamento dalla curva di backbone e parametri costitutivi */
    private float _R = 20.0f;
    /// <summary>
    /// Defaults here match the DefaultVal attributes on cR1 and cR2 below; a2 and a4 start at 1
    /// while a1 and a3 start at 0.
    /// </summary>
    private float _cR1 = 0.925f;
    private float _cR2 = 0.1f;

    private float _a2 = 1.0f;

    public SteelMaterial()
    {
        this.PurposeType = PurposeTypeEnum.SteelMaterial;
    }

    private bool _IsSymmetric;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public bool IsSymmetric
    { get { return _IsSymmetric; } set { _IsSymmetric = value; } }

    private SteelTypeEnum _SteelType;

    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(SteelTypeEnum.Hysteretic)]
    [Serialize]
    public SteelTypeEnum SteelType
    { get { return _SteelType; } set { _SteelType = value; } }

    /// <summary>
    /// Public field that the DefaultValue_ property exposes for storage and serialization.
    /// </summary>
    public bool DefaultValue;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize(nameof(DefaultValue_))]
    public bool DefaultValue_
    { get { return DefaultValue; } set { DefaultValue = value; } }

    private bool _IsExistent;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public bool IsExistent
    { get { return _IsExistent; } set { _IsExistent = value; } }

    private float _E;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float E
    { get { return _E; } set { _E = value; } }

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float MuTraction { get; set; }

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float MuCompression { get; set; }

    private float _Gamma;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float Gamma
    { get { return _Gamma; } set { _Gamma = value; } }

    private float _Alfa;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float Alfa /* Alfa serve per le sollecitazioni indotte dalla temperatura */
    { get { return _Alfa; } set { _Alfa = value; } }

    private bool _ElasticCompr;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public bool ElasticCompr
    {
        get { return _ElasticCompr; }
        // Switching a flag on sets SteelType to LinearElastic, but switching it off leaves
        // SteelType as it is; when properties are loaded in sequence, whichever of SteelType or
        // the flags is set last decides the type.
        set { _ElasticCompr = value; SetElastic(); }
    }

    private float _fykCompr;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float fykCompr
    { get { return _fykCompr; } set { _fykCompr = value; } }

    private float _fydCompr;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float fydCompr
    { get { return _fydCompr; } set { _fydCompr = value; } }

    private float _DuctCompr;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float DuctCompr
    { get { return _DuctCompr; } set { _DuctCompr = value; } }

    private bool _ElasticTraz;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public bool ElasticTraz
    {
        get { return _ElasticTraz; }
        set { _ElasticTraz = value; SetElastic(); }
    }

    private void SetElastic()
    {
        if (_ElasticCompr || _ElasticTraz)
        {
            SteelType = SteelTypeEnum.LinearElastic;
        }
    }

    private float _fykTraz;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float fykTraz
    { get { return _fykTraz; } set { _fykTraz = value; } }

    private float _fydTraz;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float fydTraz
    { get { return _fydTraz; } set { _fydTraz = value; } }

    private float _DuctTraz;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float DuctTraz
    { get { return _DuctTraz; } set { _DuctTraz = value; } }

    private LivelloConoscenza _LC;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public LivelloConoscenza LC
    { get { return _LC; } set { _LC = value; } }

    /// <summary>
    /// Serialized but, unlike its neighbours, carries no SavedToDb attribute.
    /// </summary>
    private bool _modalitaAvanzata;


    [Serialize]
    public bool modalitaAvanzata
    { get { return _modalitaAvanzata; } set { _modalitaAvanzata = value; } }

    private float _GammaM;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public float GammaM
    { get { return _GammaM; } set { _GammaM = value; } }

    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(20f)]
    [Serialize]
    public float R
    { get { return _R; } set { _R = value; } }

    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(0.925f)]
    [Serialize]
    public float cR1
    { get { return _cR1; } set { _cR1 = value; } }

    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(0.1f)]
    [Serialize]
    public float cR2
    { get { return _cR2; } set { _cR2 = value; } }

    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(0)]
    [Serialize]
    public float a1
    { get { return _a1; } set { _a1 = value; } }


    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(1)]
    [Serialize]
    public float a2
    { get { return _a2; } set { _a2 = value; } }

    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(0)]
    [Serialize]
    public float a3
    { get { return _a3; } set { _a3 = value; } }

    [SavedToDb("dbo.MaterialsSteel")]
    [DefaultVal(1)]
    [Serialize]
    public float a4
    { get { return _a4; } set { _a4 = value; } }

    private float _a1;

    private float _a3;

    private float _a4 = 1.0f;

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public UnloadBehaviorEnum UnloadTraction { get; set; }

    [SavedToDb("dbo.MaterialsSteel")]
    [Serialize]
    public UnloadBehaviorEnum UnloadCompression { get; set; }

    /// <summary>
    /// Used only as a spring argument, so 0 and 1 are the sole values it can take.
    /// </summary>
    public float betaUnloadTraction
    {
        get
        {
            return (UnloadTraction == UnloadBehaviorEnum.initial) ? 0 : 1;
        }
    }

    public float betaUnloadCompression
    {
        get
        {
            return (UnloadCompression == UnloadBehaviorEnum.initial) ? 0 : 1;
        }
    }

    /// <summary>
    /// Each case builds its own spring and sets Area and Length, then the shared block below stamps
    /// purpose, key and parent. With E=210000, A=100 and L=200, the elastic stiffness is
    /// 210000*100/200 = 105000.
    /// </summary>
    public override void SetFiberSection(SpringPurposeEnum SpringPurpose, int id, int ParentKey, ElementTypeEnum ParentType, double A, double L, out Spring spring)
    {
        spring = null;
        switch (this._SteelType)
        {
            // Only stiffness is used here; yield stresses, ductilities and unload modes have no
            // effect on this model.
            case SteelTypeEnum.LinearElastic:
                spring = new SpringLinearElastic();
                spring.K = this.GetE() * A / L;
                spring.Area = A;
                spring.Length = L;
                break;
            // Types with no case of their own fall through to this hysteretic model together with
            // Hysteretic.
            case SteelTypeEnum.Hysteretic:
            default:
                // Compression yield force and ductility displacement are negated so they lie on
                // the negative side. With fydTraz=300 and A=100 the tensile yield force is 30000;
                // with DuctTraz=0.02 and L=200 the ductility displacement is 4.
                spring = new SpringHysteretic(
                    this.GetE() * A / L,
                    this.MuTraction * this.GetE() * A / L,
                    this.MuCompression * this.GetE() * A / L,
                    this.GetStressYt() * A,
                    -this.GetStressYc() * A,
                    L * this._DuctTraz,
                    -L * this._DuctCompr,
                    0,
                    0,
                    this.betaUnloadTraction,
                    this.betaUnloadCompression);
                spring.Area = A;
                spring.Length = L;
                break;
            // Takes only the traction yield and hardening ratio, so compression strength and
            // ductility do not reach this model.
            case SteelTypeEnum.Steel01:
                spring = new Objects.GeneratedObjects.Springs.SpringSteel01(
                    this.GetStressYt() * A, this.GetE() * A / L, this.MuTraction,
                    this.a1, this.a2, this.a3, this.a4);
                spring.Area = A;
                spring.Length = L;
                break;
            // Like Steel01, uses the traction side only, plus R, cR1 and cR2 for the curve shape
            // and a1 to a4 for hardening.
            case SteelTypeEnum.Steel02:
                spring = new SpringSteel02(
                    this.GetStressYt() * A,
                    this.GetE() * A / L,
                    this.MuTraction,
                    this.R, // capacità di scostamento dalla curva di backbone
                    this.cR1, // coefficienti costitutivi
                    this.cR2,
                    this.a1, // cinematic hardening
                    this.a2, // yield surface expansion
                    this.a3,
                    this.a4,
                    0 // sig0
                    );
                spring.Area = A;
                spring.Length = L;
                break;
        }

        if (spring != null)
        {
            spring.SpringPurpose = SpringPurpose;
            spring.Key = id;
            spring.ParentKey = ParentKey;
            spring.ParentType = ParentType;
        }
    }

    /// <summary>
    /// The base routine calls this class's SetFiberSection with A=1 and L=1, so force equals stress
    /// and displacement equals strain for the chosen SteelType.
    /// </summary>
    public override double[] GetStress(double[] strain)
    {
        return base.GetStress(strain);
    }

    public override double GetGamma()
    {
        return _Gamma;
    }

    public override double GetE()
    {
        return _E;
    }

    /// <summary>
    /// Ritorna il modulo tangenziale
    /// </summary>
    public override double GetG()
    {
        // With E=210000 this gives 210000 / (2 * 1.2) = 87500.
        double _Poisson = 0.2; /* per il metallo */
        return _E / (2 * (1 + _Poisson));
    }

    /// <summary>
    /// Returned as a positive value; SetFiberSection applies the minus sign for compression.
    /// </summary>
    public override double GetStressYc()
    {
        return _fydCompr;
    }

    public override double GetStressYt()
    {
        return _fydTraz;
    }

    ///<summary>
    /// Ritorna la max stress
    ///</summary>
    public override double GetStressUt()
    {
        // Yield stress raised by hardening over the ductility range: fydTraz=300, MuTraction=0.5
        // and DuctTraz=0.02 give 300 * (1 + 0.01) = 303.
        return _fydTraz * (1 + MuTraction * _DuctTraz);
    }

    public override double GetStressUc()
    {
        return _fydCompr * (1 + MuCompression * _DuctCompr);
    }

    /// <summary>
    /// Ductility values are returned as strain limits, overriding the base class's double.MaxValue
    /// and double.MinValue.
    /// </summary>
    public override double GetStrainRt()
    {
        return _DuctTraz;
    }

    public override double GetStrainRc()
    {
        return _DuctCompr;
    }

    public override string GetName()
    {
        return this.Name;
    }

    public override int GetKey()
    {
        return this.Key;
    }

    public void CopyFrom(SteelMaterial m)
    {
    }

    /// <summary>
    /// Does nothing unless IsSymmetric is true; only the compression side is overwritten, and
    /// traction values stay as they are.
    /// </summary>
    public void SetSymmetric()
    {
        if (IsSymmetric)
        {
            this._fydCompr = this._fydTraz;
            this._fykCompr = this._fykTraz;
            this._DuctCompr = this._DuctTraz;
            this.MuCompression = this.MuTraction;
            // Writes the field directly, so SetElastic does not run and SteelType is not changed
            // by this copy.
            this._ElasticCompr = this._ElasticTraz;
        }
    }
}
