using System;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Coulomb sliding spring of the interfaces (see SpringCoulombBase): elastic until the
    /// sliding limit Fy_0 + Mu·N (or the SubLaw domain), then sliding with hardening modulus Alfa;
    /// unloading with the elastic stiffness K.
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.SpringCoulomb02")]
    public class SpringCoulomb02 : SpringCoulombBase
    {
        public SpringCoulomb02()
        {
            Type = SpringTypeEnum.Coulomb02;
        }

        public SpringCoulomb02(double k, double fy_0, double mu, double ur, double alfa,
            ShearYieldingDomainEnum subLaw, HystereticTypeEnum hystereticType) : this()
        {
            Set(k, fy_0, mu, ur, alfa, subLaw, hystereticType);
        }

        /// <summary>
        /// Sets stiffness, cohesion, friction, ultimate slip (±ur), hardening modulus, domain and
        /// hysteretic type, and resets the state.
        /// </summary>
        public void Set(double k, double fy_0, double mu, double ur, double alfa,
            ShearYieldingDomainEnum subLaw, HystereticTypeEnum hystereticType)
        {
            K = k;
            Fy_0 = fy_0;
            Mu = mu;
            Ur[0] = Math.Abs(ur);
            Ur[1] = -Math.Abs(ur);
            Alfa = alfa;
            SubLaw = subLaw;
            HystereticType = hystereticType;
            SetInitial();
        }

        /// <summary>
        /// Hardening modulus (same as H).
        /// </summary>
        public double Alfa { get => H; set => H = value; }

        [SavedToDb("dbo.SpringCoulomb02")]
        public override double Fy_0 { get => base.Fy_0; set => base.Fy_0 = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override double Mu { get => base.Mu; set => base.Mu = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override double H { get => base.H; set => base.H = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override ShearYieldingDomainEnum SubLaw { get => base.SubLaw; set => base.SubLaw = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override HystereticTypeEnum HystereticType { get => base.HystereticType; set => base.HystereticType = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override double Bcacovic { get => base.Bcacovic; set => base.Bcacovic = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override bool CheckContactArea { get => base.CheckContactArea; set => base.CheckContactArea = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override double[] Fy { get => base.Fy; set => base.Fy = value; }
        [SavedToDb("dbo.SpringCoulomb02")]
        public override double[] Ur { get => base.Ur; set => base.Ur = value; }
    }
}
