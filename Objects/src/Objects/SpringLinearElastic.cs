/*
 * Models a spring whose force grows linearly with displacement at the stiffness K inherited from
 * Spring, keeping a trial state (_Tstress, _Tstrain) beside a committed state (_Cstress,
 * _Cstrain). A caller configures it through a Set* method or SetInitial, then passes a
 * displacement to setTrialStrain for each step. setTrialStrain starts from the committed state and
 * adds K_tang times the increment. Commit copies the trial state into the committed one and into F
 * and U, and RevertToLastCommit drops an uncommitted trial. While isOn is false, setTrialStrain
 * and Commit leave the state untouched.
 */
using System;
using System.Linq;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using System.Linq.Expressions;
using Objects.ConstitutiveLaw;
using Object = System.Object;
using UtilityLibrary;

namespace Objects
{
    [Serializable()]
    [TeltaZo.Serialize("HiStrA.Objects.SpringLinearElastic", null, true, int.MaxValue, false, 0, false, false, false)]
    public class SpringLinearElastic : Spring
    {
        /// <summary>
        /// Trial fields hold the current iteration and committed fields the last accepted state;
        /// setTrialStrain rebuilds the trial pair from the committed pair.
        /// </summary>
        private double _Tstress = 0;
        private double _Tstrain = 0;
        private double _Cstress = 0;
        private double _Cstrain = 0;


        public double Tstress { get => _Tstress; set => _Tstress = value; }
        public double Tstrain { get => _Tstrain; set => _Tstrain = value; }

        public double Cstress { get => _Cstress; set => _Cstress = value; }
        public double Cstrain { get => _Cstrain; set => _Cstrain = value; }

        #region Constructors

        /// <summary>
        /// Shared by both constructors: tags the spring type and zeroes displacement U and force F,
        /// leaving K as it is.
        /// </summary>
        public void Init()
        {
            Type = SpringTypeEnum.LinearElastic;

            U = 0;
            F = 0;
        }

        public SpringLinearElastic()
        {
            Init();
        }

        /// <summary>
        /// Copy-constructor
        /// </summary>
        /// <param name="sp"></param>
        public SpringLinearElastic(SpringLinearElastic sp)
        {
            Init();

            // Only the stiffness is copied; both states start from zero, and Length and Area are
            // not carried over.
            K = sp.K;
        }
        #endregion Constructors

        #region Spring Set Methods
        /// <summary>
        /// Each transverse setter stores k as the stiffness together with area and length, so the
        /// force depends on k alone.
        /// </summary>
        public override void SetQuadTrasvSpring(double k, double area, double length, ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;
        }

        public override void SetFiberTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law, bool UseL = false)
        {
            K = k;
            Length = length;
            Area = area;
        }

        public override void SetSolidTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {
            K = k;
            Length = length;
            Area = area;
        }

        public override void SetVertexTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {
            K = k;
            Area = area;
            Length = length;
        }

        /// <summary>
        /// Sliding setters store only k; Area and Length keep their previous values.
        /// </summary>
        public override void SetFiberSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idx_m, TypeModelTorsionEnum model, Boolean UseL = false)
        {
            double E = Law.E;
            K = k;
        }

        public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idx_m, TypeModelTorsionEnum model)
        {
            double E = Law.E;
            K = k;
        }

        public override void SetSolidSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, ComputationalElement el, ConstitutiveLawBase Law, int idx_m, TypeModelTorsionEnum model)
        {
            K = k;
        }

        public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element I, ConstitutiveLawBase Law)
        {
            K = k;
        }

        public override void SetQuadDiagonal(double k, double[] fy, double mu, double[] ur, double PlasticStiffnessRatio, double ReloadStiffnessRatio, double MaxTensileStress, double PlasticStiffnessRatio2, double PlasticStrainRatio, ShearYieldingDomainEnum ConstitutiveLawMasonryShear, bool IsDuctilityFixed, double Bcacovic)
        {
            K = k;
        }
        #region Truss Springs
        public override void SetTrussSpring(double k, ConstitutiveLawBase law, bool ResistsCompression)
        {
            K = k;
        }
        #endregion Truss Springs

        #endregion Spring Set Methods

        #region State Determination

        /// <summary>
        /// Call after K is set, because revertToStart copies K into K_tang and every later
        /// increment is scaled by it.
        /// </summary>
        public override void SetInitial()
        {
            K_tang = K;
            U = F = 0;
            isOn = true;
            revertToStart();
        }
        /// <summary>
        /// Base-class accessors read straight from the private trial and committed fields.
        /// </summary>
        protected override double TrialStrain
        {
            get
            {
                return _Tstrain;
            }
        }
        protected override double TrialStress
        {
            get
            {
                return _Tstress;
            }
        }
        protected override double CommitStrain
        {
            get
            {
                return _Cstrain;
            }
        }
        protected override double CommitStress
        {
            get
            {
                return _Cstress;
            }
        }

        /// <summary>
        /// Go to stasus in the initial time
        /// </summary>
        public override void revertToStart()
        {
            // Zeroing both states and realigning F, U and K_tang makes the next trial grow from
            // zero at slope K.
            Cstress = 0;
            Cstrain = 0;
            _Tstrain = 0;
            _Tstress = 0;
            F = Cstress;
            U = Cstrain;
            K_tang = K;
        }

        /// <summary>
        /// Revert current status to last commit.
        /// </summary>
        public override void RevertToLastCommit()
        {
            // setTrialStrain calls this first, so each trial is measured from the committed point
            // rather than from the previous trial.
            _Tstress = Cstress;
            _Tstrain = Cstrain;
        }

        /// <summary>
        /// Set the last commit status to the current status
        /// </summary>
        public override void SetLastCommit()
        {
            // Adopts the externally held F and U as the committed state, then aligns the trial
            // state with it.
            Cstress = F;
            Cstrain = U;
            RevertToLastCommit();
        }

        /// <summary>
        /// commits current state
        /// </summary>
        public override void Commit()
        {
            if (!isOn) return;
            Cstress = _Tstress;
            Cstrain = _Tstrain;
            F = Cstress;
            U = Tstrain;
        }
        #endregion State Determination

        #region Output
        /// <summary>
        /// Return the force
        /// </summary>
        /// <returns></returns>
        public override double GetForce()
        {
            return _Tstress;
        }

        public override double GetIncrForce()
        {
            // Force change since the last commit, e.g. 3 - 2 = 1 in the setTrialStrain example.
            return _Tstress - _Cstress;
        }
        /// <summary>
        /// Return the displacement
        /// </summary>
        /// <returns></returns>
        public override double GetDisplacement()
        {
            return _Tstrain;
        }
        /// <summary>
        /// Set the strain and update the T and C state accordingly
        /// </summary>
        /// <param name="strain"></param>
        /// <returns></returns>
        public override int setTrialStrain(double strain)
        {
            if (!isOn)
                return 0;
            RevertToLastCommit();
            _Tstrain = strain;
            // With K_tang = 200, Cstrain = 0.01, Cstress = 2 and strain 0.015: dEps = 0.005, so
            // _Tstress = 2 + 200 * 0.005 = 3, whatever trials came before.
            double dEps = _Tstrain - Cstrain;

            double DSTdE = K_tang * dEps;
            _Tstress += DSTdE;
            return 0;
        }

        #endregion Output

        #region Misc

        public override void TurnOff()
        {
            // Stresses and F are zeroed but strains are kept; TurnOn only resets the flag, so
            // force then resumes from zero plus the next increment.
            isOn = false;
            _Tstress = 0;
            _Cstress = 0;
            F = 0;
        }

        public override void TurnOn()
        {
            isOn = true;
        }
        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            U_BB = new double[3];
            F_BB = new double[3];
            // Three points spanning twice the larger of |ascMin| and |ascMax| each side: ascMin =
            // -0.01, ascMax = 0.03 gives U_BB = {-0.06, 0, 0.06} and F_BB = {-0.06K, 0, 0.06K}.
            U_BB[0]=-Math.Max(Math.Abs(ascMin),Math.Abs(ascMax))*2;
            F_BB[0] = K * U_BB[0];
            U_BB[1] = 0;
            F_BB[1] = 0;
            U_BB[2] = -U_BB[0];
            F_BB[2] = K * U_BB[2];

        }
        #endregion Misc
    }
}
