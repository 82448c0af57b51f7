/*
 * Holds the stiffness and strength inputs of a concrete whose fiber spring is always a hysteretic
 * model with a piecewise-linear backbone. SetFiberSection scales the moduli by A/L and the
 * strengths by A, places three points on each of the tension and compression branches, resets the
 * spring and stamps it with the caller's purpose, key and parent data. Unlike ConcreteMaterial
 * there is no law switch and no derivation step, so Ec1 and Ec2 are used exactly as set.
 */
using System;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects.Material
{
    [Serializable, Serialize("HiStrA.Objects.ConcreteMultiLinearPlasticMaterial")]
    public class ConcreteMultiLinearPlasticMaterial : MaterialBase
{
    Single _Ec1;
    Single _fc1;
    Single _Ec2;
    Single _fc2;
    Single _Et1;
    Single _ft;
    Single _Et2;
    Single _gamma;

    #region Proprietà

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), Serialize()]
    public Single Ec1
    {
        get { return _Ec1; }
        set
        {
            _Ec1 = value;
        }
    }

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), Serialize()]
    public Single fc1
    {
        get { return _fc1; }
        set
        {
            _fc1 = value;
        }
    }

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), Serialize()]
    public Single Ec2
    {
        get { return _Ec2; }
        set
        {
            _Ec2 = value;
        }
    }

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), Serialize()]
    public Single fc2
    {
        get { return _fc2; }
        set
        {
            _fc2 = value;
        }
    }

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), Serialize()]
    public Single Et1
    {
        get { return _Et1; }
        set
        {
            _Et1 = value;
        }
    }

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), Serialize()]
    public Single ft
    {
        get { return _ft; }
        set
        {
            _ft = value;
        }
    }

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), Serialize()]
    public Single Et2
    {
        get { return _Et2; }
        set
        {
            _Et2 = value;
        }
    }

    [SavedToDb("dbo.ConcreteMultiLinearPlasticMaterial"), DefaultVal(0.000025), Serialize()]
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

    public ConcreteMultiLinearPlasticMaterial()
        : base()
    {
        PurposeType = UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteMultiLinearPlasticMaterial;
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

    public override double GetE()
    {
        return _Ec1;
    }

    /// <summary>
    /// Poisson ratio is fixed at 0.2 here, so Ec1 3000 gives a shear modulus of 1250.
    /// </summary>
    public override double GetG()
    {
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

    public override double GetStressUt()
    {
        return _ft;
    }

    public override double GetStressUc()
    {
        return _fc1;
    }

    /// <summary>
    /// Peak tensile strain plus the strain needed to descend to zero along Et2, taken absolute so
    /// either sign of Et2 adds to the total.
    /// </summary>
    public override double GetStrainRt()
    {
        return _ft / _Et1 + Math.Abs(_ft / _Et2);
    }

    public override double GetStrainRc()
    {
        return _fc1 / _Ec1 + Math.Abs(_fc1 / _Ec2);
    }

    public override void SetFiberSection(UtilityLibrary.Tipi.SpringPurposeEnum SpringPurpose, int id, int ParentKey, UtilityLibrary.Tipi.ElementTypeEnum ParentType, double A, double L, out Spring spring)
    {
        // Built on every call whatever the arguments, so the out value is never null.
        SpringHysteretic sm_Concrete = new SpringHysteretic();

        // Stiffness is modulus*A/L; a zero L gives infinity because this is double division.
        sm_Concrete.E1p = Et1 * A / L;
        sm_Concrete.E1n = Ec1 * A / L;
        sm_Concrete.K = sm_Concrete.E1p;
        sm_Concrete.E2p = Et2 * A / L;
        sm_Concrete.E2n = Ec2 * A / L;
        sm_Concrete.Fy[0] = ft * A;
        sm_Concrete.Fy[1] = -fc1 * A;
        // End deformations for both branches, used below as the third backbone points.
        sm_Concrete.Ur[0] = 100000;
        sm_Concrete.Ur[1] = -100000;
        sm_Concrete.Betap = 1;
        sm_Concrete.Betan = 1;
        sm_Concrete.PinchXp = 1;
        sm_Concrete.PinchYp = 1;
        sm_Concrete.PinchXn = 1;
        sm_Concrete.PinchYn = 1;
        sm_Concrete.Damfc1p = 0;
        sm_Concrete.Damfc1n = 0;
        sm_Concrete.Damfc2p = 0;
        sm_Concrete.Damfc2n = 0;

        sm_Concrete.Mom1p = sm_Concrete.Fy[0];
        // Tension peak: force ft*A at deformation force/E1p. For example, ft 0.3, A 100, Et1 3000
        // and L 50 give 30 at 0.005.
        sm_Concrete.Rot1p = sm_Concrete.Mom1p / sm_Concrete.E1p;
        sm_Concrete.Mom2p = 0.0;
        // Deformation where force returns to zero along E2p: with Et2 -30, E2p is -60 and Rot2p =
        // 0.005 + 30/60 = 0.505.
        sm_Concrete.Rot2p = sm_Concrete.Rot1p - sm_Concrete.Mom1p / sm_Concrete.E2p;
        sm_Concrete.Mom3p = 0.0;
        sm_Concrete.Rot3p = sm_Concrete.Ur[0];

        sm_Concrete.Mom1n = -fc1 * A;
        // Compression peak at -fc1*A, reached at Mom1n/E1n; the branch then runs with slope E2n to
        // -fc2*A and holds that force out to Ur[1].
        sm_Concrete.Rot1n = sm_Concrete.Mom1n / sm_Concrete.E1n;
        sm_Concrete.Mom2n = -fc2 * A;
        sm_Concrete.Rot2n = sm_Concrete.Rot1n + (sm_Concrete.Mom2n - sm_Concrete.Mom1n) / sm_Concrete.E2n;
        sm_Concrete.Mom3n = sm_Concrete.Mom2n;
        sm_Concrete.Rot3n = sm_Concrete.Ur[1];

        // Both reset calls run after every backbone value has been assigned.
        sm_Concrete.revertToStart();
        sm_Concrete.RevertToLastCommit();

        spring = sm_Concrete;

        // ParentKey is set from the ParentKey argument.
        spring.SpringPurpose = SpringPurpose;
        // Runs unconditionally, because spring was assigned just above.
        spring.Key = id;
        spring.ParentKey = ParentKey;
        spring.ParentType = ParentType;
    }

    #endregion
}
}
