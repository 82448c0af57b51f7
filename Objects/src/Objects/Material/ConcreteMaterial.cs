/*
 * Holds the strength, stiffness and strain inputs of a concrete material, persisted and serialized
 * through attributes, and turns them into a uniaxial spring for a fiber of given area A and length
 * L. ConstitutiveLaw picks the path. SetValues derives Ec1 and Ec2 from fc1, fc2 and the strain
 * limits for Concrete01/02, or a Mander-style modulus for Concrete04. SetFiberSection then builds
 * the matching spring, with stresses times A as forces, strains times L as deformations and moduli
 * times A/L as stiffnesses. Several properties share one backing field, so setting one changes the
 * other.
 */
using System;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.Material
{
    [Serializable, Serialize("HiStrA.Objects.ConcreteMaterial")]
    public class ConcreteMaterial : MaterialBase
{
    /// <summary>
    /// Backing fields: _fc1 is also exposed as fc, _Et1 as E and _alpha as Lambda, so each of those
    /// property pairs reads and writes the same value.
    /// </summary>
    Single _Ec1;
    Single _fc1;
    Single _Ec2;
    Single _fc2;
    Single _Et1;
    Single _ft;
    Single _Et2;
    Single _alpha;
    Single _beta;
    Boolean _IsMander;
    Single _gamma;

    #region Proprietà

    /// <summary>
    /// Decides both how SetValues derives moduli and which spring SetFiberSection builds;
    /// MultiLinearPlastic and Threshold produce no spring in this class.
    /// </summary>
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(ConstitutiveLawConcreteEnum.Concrete02), Serialize()]
    public UtilityLibrary.Tipi.ConstitutiveLawConcreteEnum ConstitutiveLaw { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), Serialize()]
    public float Ec1
    {
        get { return _Ec1; }
        set
        {
            _Ec1 = value;
        }
    }

    [SavedToDb("dbo.MaterialsConcrete"), Serialize()]
    public float fc1
    {
        get { return _fc1; }
        set
        {
            _fc1 = value;
        }
    }

    [SavedToDb("dbo.MaterialsConcrete"), Serialize()]
    public float Ec2
    {
        get { return _Ec2; }
        set
        {
            _Ec2 = value;
        }
    }

    [SavedToDb("dbo.MaterialsConcrete"), Serialize()]
    public float fc2
    {
        get { return _fc2; }
        set
        {
            _fc2 = value;
        }

    }

    /// <summary>
    /// Strain at peak compressive stress; SetValues divides by it and by Epscu - Epsco, and the
    /// spring builders multiply it by L.
    /// </summary>
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.002f), Serialize()]
    public float Epsco { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.0035f), Serialize()]
    public float Epscu { get; set; }

    /// <summary>
    /// Read only by the Concrete04 builder, which scales it by L; the default 0 is passed on as
    /// zero.
    /// </summary>
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0), Serialize()]
    public float Epstu { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), Serialize()]
    public float Et1
    {
        get { return _Et1; }
        set
        {
            _Et1 = value;
        }
    }

    [SavedToDb("dbo.MaterialsConcrete"), Serialize()]
    public float ft
    {
        get { return _ft; }
        set
        {
            _ft = value;
        }
    }

    [SavedToDb("dbo.MaterialsConcrete"), Serialize()]
    public float Et2
    {
        get { return _Et2; }
        set
        {
            _Et2 = value;
        }
    }

    /// <summary>
    /// Alpha*Ec1 + Ec1, i.e. Ec1 scaled by (1 + Alpha): the default Alpha 0.2 with Ec1 3000 gives
    /// 3600. Read-only and carries no persistence attributes.
    /// </summary>
    public float Ec1t
    {
        get
        {
            return Alpha * Ec1 + Ec1;
        }
    }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.2f), Serialize()]
    public float Alpha
    {
        get
        {
            return _alpha;
        }
        set
        {
            _alpha = value;
        }
    }

    /// <summary>
    /// Second name for Alpha backed by the same _alpha field, without persistence attributes of its
    /// own.
    /// </summary>
    public float Lambda
    {
        get
        {
            return _alpha;
        }
        set
        {
            _alpha = value;
        }
    }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.1f), Serialize()]
    public float Beta
    {
        get
        {
            return _beta;
        }
        set
        {
            _beta = value;
        }
    }

    /// <summary>
    /// Consulted only by SetValues under Concrete04; when false, Ec1 keeps whatever value was set
    /// directly.
    /// </summary>
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(true), Serialize()]
    public Boolean IsMander
    {
        get
        {
            return _IsMander;
        }
        set
        {
            _IsMander = value;
        }
    }

    /// <summary>
    /// Returned by GetGamma; none of the spring builders here read it.
    /// </summary>
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.000025), Serialize()]
    public Single Gamma
    {
        get
        {
            return _gamma;
        }
        set
        {
            _gamma = value;
        }
    }

    #endregion

    #region Costruttori

    public ConcreteMaterial()
        : base()
    {
        // Tags the instance as a concrete material after the base constructor has run.
        PurposeType = UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteMaterial;
    }

    #endregion

    #region Funzioni

    public override string GetName()
    {
        return Name;
    }

    public override int GetKey()
    {
        return Key;
    }

    public override double GetGamma()
    {
        return _gamma;
    }

    /// <summary>
    /// Returns Ec1 as stored, which for the Concrete laws is whatever SetValues or the Ec1 setter
    /// wrote last.
    /// </summary>
    public override double GetE()
    {
        return _Ec1;
    }

    public override double GetG()
    {
        // Shear modulus E/(2(1+ν)) with ν fixed at 0.2 inside this method, so the Poisson property
        // is not read; Ec1 3000 gives 1250.
        double Poisson = 0.2;
        return _Ec1 / (2d * (1d + Poisson));
    }

    public override double GetStressYc()
    {
        return _fc1;
    }

    public override double GetStressYt()
    {
        return _ft;
    }

    /// <summary>
    /// Ultimate tensile stress is the same ft as the yield value, just as fc1 serves for both
    /// compressive values.
    /// </summary>
    public override double GetStressUt()
    {
        return _ft;
    }

    public override double GetStressUc()
    {
        return _fc1;
    }

    public override double GetStrainRt()
    {
        // Strain at ft along Et1 plus the strain needed to fall back to zero along Et2, taken
        // absolute so a negative softening slope still adds: ft 0.3, Et1 3000, Et2 -30 give 0.0001
        // + 0.01 = 0.0101. A zero modulus yields infinity or NaN, since this is float division.
        return _ft / _Et1 + Math.Abs(_ft / _Et2);
    }

    public override double GetStrainRc()
    {
        // Same pattern for compression: fc1 3, Ec1 3000 and Ec2 1600 give 0.001 + 0.001875 =
        // 0.002875.
        return _fc1 / _Ec1 + Math.Abs(_fc1 / _Ec2);
    }

    /// <summary>
    /// Overwrites Ec1, and for Concrete01/02 also Ec2, from the strength and strain inputs. GetE
    /// and the Concrete04 builder reflect the result only if this ran after those inputs were set.
    /// Other laws leave every field untouched.
    /// </summary>
    public void SetValues()
    {
        switch (ConstitutiveLaw)
        {
            case ConstitutiveLawConcreteEnum.Concrete01:
            case ConstitutiveLawConcreteEnum.Concrete02:
                // Initial tangent of a parabola that peaks at fc1 when strain reaches Epsco: fc1 3
                // and Epsco 0.002 give 3000.
                _Ec1 = 2 * _fc1 / Epsco;
                // Slope from the peak (Epsco, fc1) to the crushing point (Epscu, fc2): fc2 0.6
                // with the default strains gives 2.4 / 0.0015 = 1600. Epscu equal to Epsco divides
                // by zero.
                _Ec2 = (_fc1 - _fc2) / (Epscu - Epsco);
                break;
            case ConstitutiveLawConcreteEnum.Concrete04:
                if (_IsMander)
                {
                    // Converts fc1 to psi by multiplying by 1450.377, so fc1 is expected in kN/cm2,
                    // the model's stress unit. For example 3 kN/cm2 (30 MPa) becomes about 4351 psi.
                    double Ec = _fc1 * 1450.377;
                    // Modulus is 57000*sqrt(psi), converted back to kN/cm2. For 3 kN/cm2:
                    // 57000*65.96/1450.377 gives about 2592. Ec1 is left unchanged when IsMander
                    // is false.
                    _Ec1 = 57000f * (Single)Math.Sqrt(Ec) / 1450.377f;
                }
                break;
        }
    }

    public override void SetFiberSection(UtilityLibrary.Tipi.SpringPurposeEnum SpringPurpose, int id, int ParentKey, UtilityLibrary.Tipi.ElementTypeEnum ParentType, double A, double L, out Spring spring)
    {
        // Starts null, so laws without a builder, and any enum value not listed, hand null back to
        // the caller.
        spring = null;
        switch (ConstitutiveLaw)
        {
            case ConstitutiveLawConcreteEnum.Concrete01:
                SetFiberSec_concrete01(A, L, out spring);
                break;
            case ConstitutiveLawConcreteEnum.Concrete02:
                SetFiberSec_concrete02(A, L, out spring);
                break;
            case ConstitutiveLawConcreteEnum.Concrete04:
                SetFiberSec_concrete04(A, L, out spring);
                break;
            case ConstitutiveLawConcreteEnum.MultiLinearPlastic:
            case ConstitutiveLawConcreteEnum.Threshold:
                break;
        }

        // Ownership data is stamped only onto a spring that was actually built.
        if (spring != null)
        {
            spring.SpringPurpose = SpringPurpose;
            spring.Key = id;
            // ParentKey is set from the ParentKey argument.
            spring.ParentKey = ParentKey;
            spring.ParentType = ParentType;
        }
    }

    /// <summary>
    /// Concrete01 spring in force-deformation terms, with stresses times A and strains times L: fc1
    /// 3 and A 100 give fpc 300, and Epsco 0.002 with L 50 gives 0.1.
    /// </summary>
    private void SetFiberSec_concrete01(double A, double L, out Spring spring)
    {
        GeneratedObjects.Springs.SpringConcrete01 uniaxialMaterial = new GeneratedObjects.Springs.SpringConcrete01();

        uniaxialMaterial.Area = A;
        uniaxialMaterial.Length = L;

        double fpc = fc1 * A;
        double fpcu = fc2 * A;
        double epscoL = Epsco * L;
        double epscuL = Epscu * L;

        uniaxialMaterial.Init(fpc, epscoL, fpcu, epscuL);

        spring = uniaxialMaterial;
    }

    private void SetFiberSec_concrete02(double A, double L, out Spring spring)
    {
        GeneratedObjects.Springs.SpringConcrete02 uniaxialMaterial = new GeneratedObjects.Springs.SpringConcrete02();

        uniaxialMaterial.Area = A;
        uniaxialMaterial.Length = L;

        double fpc = fc1 * A;
        double fpcu = fc2 * A;
        double fpct = ft * A;
        // Tensile softening modulus becomes a stiffness Et2*A/L. Alpha is passed unscaled, and ecr
        // and ctype are passed as fixed infinities.
        double Ets = Et2 * A / L;
        double epscoL = Epsco * L;
        double ecr = double.PositiveInfinity;
        double ctype = double.NegativeInfinity;
        double epscuL = Epscu * L;

        uniaxialMaterial.Init(fpc, epscoL, fpcu, epscuL, Alpha, fpct, Ets, ecr, ctype);

        spring = uniaxialMaterial;
    }

    private void SetFiberSec_concrete04(double A, double L, out Spring spring)
    {
        GeneratedObjects.Springs.SpringConcrete04 uniaxialMaterial = new GeneratedObjects.Springs.SpringConcrete04();

        uniaxialMaterial.Area = A;
        uniaxialMaterial.Length = L;

        double fc = fc1 * A;
        // The local ft hides the property, hence this.ft for the stress.
        double ft = this.ft * A;
        double epsc = Epsco * L;
        double epscu = Epscu * L;
        // Uses the stored Ec1, which comes from SetValues when IsMander is set; Beta is passed
        // unscaled and Et2 is not passed to this law.
        double Ec = Ec1 * A / L;
        double epsctu = Epstu * L;

        uniaxialMaterial.Init(fc, epsc, epscu, Ec, ft, epsctu, _beta);

        spring = uniaxialMaterial;
    }

    private void SetFiberSec_Hysteretic(double A, double L, ref Spring spring)
    {
        SpringHysteretic sp = new SpringHysteretic();
        sp.Area = A;
        sp.E1p = Et1 * A / L;
        sp.E1n = Ec1 * A / L;
        sp.K = sp.E1p;
        sp.E2p = Et2 * A / L;
        sp.E2n = Ec2 * A / L;
        sp.Fy[0] = ft * A;
        sp.Fy[1] = -fc * A;
        sp.Ur[0] = 100000;
        sp.Ur[1] = -100000;
        sp.Betap = 1;
        sp.Betan = 1;
        sp.Betap = sp.Alfau[0];
        sp.Betan = sp.Alfau[1];
        sp.PinchXp = 0;
        sp.PinchYp = 0;
        sp.PinchXn = 0;
        sp.PinchYn = 0;
        sp.Damfc1p = 0;
        sp.Damfc1n = 0;
        sp.Damfc2p = 0;
        sp.Damfc2n = 0;

        sp.Mom1p = sp.Fy[0];
        sp.Rot1p = sp.Mom1p / sp.E1p;
        sp.Mom2p = 0.0;
        sp.Rot2p = sp.Rot1p - sp.Mom1p / sp.E2p;
        sp.Mom3p = 0.0;
        sp.Rot3p = sp.Ur[0];

        sp.Mom1n = -fc1 * A;
        sp.Rot1n = sp.Mom1n / sp.E1n;
        sp.Mom2n = -fc2 * A;
        sp.Rot2n = sp.Rot1n + (sp.Mom2n - sp.Mom1n) / sp.E2n;
        sp.Mom3n = sp.Mom2n;
        sp.Rot3n = sp.Ur[1];

        sp.EnergyA = 0.5 * (sp.Rot1p * sp.Mom1p + (sp.Rot2p - sp.Rot1p) * (sp.Mom2p + sp.Mom1p)
                          + (sp.Rot3p - sp.Rot2p) * (sp.Mom3p + sp.Mom2p) + sp.Rot1n * sp.Mom1n
                          + (sp.Rot2n - sp.Rot1n) * (sp.Mom2n + sp.Mom1n) + (sp.Rot3n - sp.Rot2n) * (sp.Mom3n + sp.Mom2n));
        sp.E1p = sp.Mom1p / sp.Rot1p;
        sp.E2p = (sp.Mom2p - sp.Mom1p) / (sp.Rot2p - sp.Rot1p);
        sp.E3p = (sp.Mom3p - sp.Mom2p) / (sp.Rot3p - sp.Rot2p);
        sp.E1n = sp.Mom1n / sp.Rot1n;
        sp.E2n = (sp.Mom2n - sp.Mom1n) / (sp.Rot2n - sp.Rot1n);
        sp.E3n = (sp.Mom3n - sp.Mom2n) / (sp.Rot3n - sp.Rot2n);
        sp.Eup = sp.E1p;
        if (sp.E2p > sp.Eup)
        {
            sp.Eup = sp.E2p;
        }
        if (sp.E3p > sp.Eup)
        {
            sp.Eup = sp.E3p;
        }
        sp.Eun = sp.E1n;
        if (sp.E2n > sp.Eun)
        {
            sp.Eun = sp.E2n;
        }
        if (sp.E3n > sp.Eun)
        {
            sp.Eun = sp.E3n;
        }

        sp.revertToStart();
        sp.RevertToLastCommit();

        spring = sp;
    }
    #endregion

    /// <summary>
    /// Alias of Et1 through _Et1, not of the Ec1 that GetE returns.
    /// </summary>
    public Single E { get { return _Et1; } set { _Et1 = value; } }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1), Serialize()]
    public float E_r2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(100), Serialize()]
    public float E_T1 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(800), Serialize()]
    public float E_T2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1200), Serialize()]
    public float E_T3 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.2), Serialize()]
    public float Poisson { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1), Serialize()]
    public float Poisson_r2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(100), Serialize()]
    public float Poisson_T1 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(800), Serialize()]
    public float Poisson_T2 { get; set; }
    
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1200), Serialize()]
    public float Poisson_T3 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1), Serialize()]
    public float ft_r2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(100), Serialize()]
    public float ft_T1 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(800), Serialize()]
    public float ft_T2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1200), Serialize()]
    public float ft_T3 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0), Serialize()]
    public float a { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1), Serialize()]
    public float a_r2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(100), Serialize()]
    public float a_T1 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(800), Serialize()]
    public float a_T2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1200), Serialize()]
    public float a_T3 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.004), Serialize()]
    public float EpsTh { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(2), Serialize()]
    public float EpsTh_r2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(100), Serialize()]
    public float EpsTh_T1 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(800), Serialize()]
    public float EpsTh_T2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1200), Serialize()]
    public float EpsTh_T3 { get; set; }

    /// <summary>
    /// Alias of fc1, so setting it changes the compressive strength that every spring builder and
    /// getter reads.
    /// </summary>
    public float fc { get { return _fc1; } set { _fc1 = value; } }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1), Serialize()]
    public float fc_r2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(100), Serialize()]
    public float fc_T1 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(800), Serialize()]
    public float fc_T2 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1200), Serialize()]
    public float fc_T3 { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.4), Serialize()]
    public float Sc { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.4), Serialize()]
    public float Rc { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(1), Serialize()]
    public float Mc { get; set; }

    /// <summary>
    /// Beta is a pinching parameters in the range (0,1]. 
    /// Strain point P4 has some x-position PinchX = 0.95.2,
    /// e.g. for tensile strength of concrete 2MPa and positive y-strain 4mperc,
    /// P4(2/3*0.0040.95=0.0025Pa 2.V5.2=1.9MPa)
    /// Negative beta has to be specified as the value of strain where crushing by positive tension
    /// </summary>
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.6), Serialize()]
    public float Bc { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.4), Serialize()]
    public float Bs { get; set; }

    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.4), Serialize()]
    public float PhiS { get; set; }

    /// <summary>
    /// Gamma must be greater than 1, -Gamma - at least 0 by lower strength in tension
    /// </summary>
    [SavedToDb("dbo.MaterialsConcrete"), DefaultVal(0.1), Serialize()]
    public float GammaS { get; set; }
}
}
