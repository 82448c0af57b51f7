/*
 * Models a spring with kinematic hardening whose plastic branch follows a tabulated
 * force-displacement backbone held in BackBoneCurveU and BackBoneCurveF. The parametrised
 * constructor derives K and Fy from the second backbone point and Ur from the third, then resets
 * both states. setTrialStrain starts from the committed state and makes an elastic prediction with
 * K. When that prediction falls outside a band of half-width Fy around the back force _Talfa, it
 * replaces the excess with the backbone force change between the old and new offsets from
 * _CenterStrain, shifting _Talfa and the plastic displacement _Tup. Commit, RevertToLastCommit and
 * SetLastCommit move values between the trial (T) and committed (C) fields, while the Set*
 * overrides here leave the spring untouched.
 */
using System;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using System.Linq.Expressions;
using Objects.ConstitutiveLaw;
using Object = System.Object;
using UtilityLibrary;

namespace Objects
{
    [Serializable()]
    [TeltaZo.Serialize("HiStrA.Objects.SpringMultiLinearPlastic", null, true, int.MaxValue, false, 0, false, false, false)]
    public class SpringMultiLinearPlastic : Spring
    {
        #region Properties    
        /// <summary>
        /// _fy is the half-width of the elastic band around _Talfa; _ur is the ultimate
        /// displacement reported by GetUr.
        /// </summary>
        private double _fy = 0;
        private double _ur = 0;
        private double _Hk = 0;
        private double _alfau = 0;
        private double _alfar = 0;
        private double _Tstress = 0;
        private double _Tstrain = 0;
        /// <summary>
        /// _Tup and _Cup accumulate plastic displacement; _Talfa and _Calfa hold the back force at
        /// the centre of the elastic band.
        /// </summary>
        private double _Tup;
        private double _Talfa = 0;
        private double _Cstress = 0;
        private double _Cstrain = 0;
        private double _Ctangent = 0;
        private double _Cup;
        private double _Calfa = 0;
        /// <summary>
        /// Displacement origin for backbone lookups; it is reset only when yielding starts in a
        /// direction different from the current Phase, and it is not part of the trial/committed
        /// pairs.
        /// </summary>
        private double _CenterStrain = 0;

        /// <summary>
        /// Parallel arrays of displacements and forces; index 1 is the yield point and index 2
        /// supplies Ur, so at least three entries are needed.
        /// </summary>
        public double[] BackBoneCurveF { get;  set; }
        public double[] BackBoneCurveU { get;  set; }



        public double Tstress { get => _Tstress; set => _Tstress = value; }
        public double Tstrain { get => _Tstrain; set => _Tstrain = value; }

        public double Cstress { get => _Cstress; set => _Cstress = value; }
        public double Cstrain { get => _Cstrain; set => _Cstrain = value; }
        public double Ctangent { get => _Ctangent; set => _Ctangent = value; }

        /// <summary>
        /// Alias of the base K_tang, so trial tangent updates reach the base class at once, not
        /// only after Commit.
        /// </summary>
        public double Ttangent { get=>K_tang; set => K_tang = value; }
        public double Talfa { get => _Talfa; set => _Talfa = value; }
        public double Calfa { get => _Calfa; set => _Calfa = value; }
        public double Tup { get => _Tup; set => _Tup = value; }
        public double Cup { get => _Cup; set => _Cup = value; }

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
        public double Fy { get => _fy; set => _fy = value; }
        public double Ur { get => _ur; set => _ur = value; }
        public double Alfau { get => _alfau; set => _alfau = value; }
        public double Alfar { get => _alfar; set => _alfar = value; }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// _Tup is zeroed for every constructor; the rest of the state is reset by revertToStart.
        /// </summary>
        public void Init()
        {
            Type = SpringTypeEnum.MultiLinearPlastic;
            U = 0;
            F = 0;
            _Tup = 0;
        }

        public SpringMultiLinearPlastic()
        {
            Init();
        }
        public SpringMultiLinearPlastic(double k, double[] BackBoneCurveF, double[] BackBoneCurveU, double ur, double alfa_r, double alfa_u)
        {

            Init();
            // K is the secant slope to the yield point: F = {0, 1, 2} and U = {0, 0.01, 0.05} give
            // K = 100, Fy = 1 and Ur = 0.05.
            K =  BackBoneCurveF[1] / BackBoneCurveU[1];
            Fy= BackBoneCurveF[1];
            this.BackBoneCurveF = BackBoneCurveF;
            this.BackBoneCurveU = BackBoneCurveU;
            Ur= BackBoneCurveU[2];
            Alfar = alfa_r;
            Alfau = alfa_u;
            // Ur is raised to the yield displacement Fy / K when the backbone gives less.
            if (Ur < Fy / K)
                Ur = Fy / K;
            initialize();

        }

        /// <summary>
        /// Zeroes the committed state and copies it into the trial state, so the spring starts at
        /// rest with tangent K.
        /// </summary>
        public void initialize()
        {
            revertToStart();
            RevertToLastCommit();
        }
        #endregion Constructors

        #region Spring Set Methods
        /// <summary>
        /// Empty override: the spring keeps the K, Fy and backbone from the constructor whatever
        /// arguments arrive.
        /// </summary>
        public override void SetQuadTrasvSpring(double k, double area, double length, ConstitutiveLawBase law)
        {

        }

        public override void SetSolidTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {

        }

        public override void SetVertexTrasvSpring(double k, double area, double length, Vector3[] punti_fibra, ConstitutiveLawBase law)
        {

        }

        public override void SetQuadSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element eI, ConstitutiveLawBase Law, int idxm, TypeModelTorsionEnum model)
        {

        }

        public override void SetVertexSlidSpring(ReferenceSystem ReferenceSystem, double k, int n1Key, int n2Key, Vector3 n1, Vector3 n2, Element I, ConstitutiveLawBase Law)
        {

        }
        #region Truss Springs
        public override void SetTrussSpring(double k, ConstitutiveLawBase law,bool ResistsCompression)
        {

        }
        #endregion Truss Springs

        #endregion Spring Set Methods

        #region State Determination

        /// <summary>
        /// Go to stasus in the initial time
        /// </summary>
        public override void revertToStart()
        {
            Cstress = 0;
            Cstrain = 0;
            Cup = 0;
            Tup = 0;
            Calfa = 0;
            Talfa = 0;
            Tstrain = 0;
            Tstress = 0;

            // Writing Ttangent sets K_tang, and Ctangent copies it, so both tangents restart at K.
            Ttangent = K;
            Ctangent = Ttangent;
            F = Cstress;
            U = Tstrain;
        }

        /// <summary>
        /// Revert current status to last commit.
        /// </summary>
        public override void RevertToLastCommit()
        {
            _Tstress = Cstress;
            _Tstrain = Cstrain;
            Ttangent = Ctangent;
            _Tup = _Cup;
            _Talfa = _Calfa;
        }

        /// <summary>
        /// Set the last commit status to the current status
        /// </summary>
        public override void SetLastCommit()
        {
            // Adopts F and U as committed force and displacement; Cup and _Calfa keep their
            // values.
            Cstress = F;
            Cstrain = U;
            Ctangent = Ttangent;
            RevertToLastCommit();
        }

        /// <summary>
        /// commits current state
        /// </summary>
        public override void Commit()
        {
            if (!isOn)
                return;
            Cstress = _Tstress;
            Cstrain = _Tstrain;
            // Plastic displacement and back force are committed with the stresses so
            // RevertToLastCommit can restore the whole yield state.
            Cup = Tup;
            _Calfa = _Talfa;
            F = Cstress;
            U = Tstrain;
            // For a yielded step this is the secant dF / dEps computed in setTrialStrain.
            K_tang = Ttangent;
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
            // After this, _Talfa and _Tup below hold the committed values.
            RevertToLastCommit();
            _Tstrain = strain;
            double dPlast;
            double dEps = _Tstrain - Cstrain;
            // Elastic predictor uses the initial stiffness K, not the current tangent.
            double DSTdE = K * dEps;
            double ST = _Cstress + DSTdE;
            // Yield test: the prediction lies more than _fy from the back force; with _fy = 1,
            // _Talfa = 0 and ST = 2 the excess is 1, so the plastic branch runs.
            if ((Math.Abs(ST - _Talfa) - _fy) > 0)
            {
                // The sign of the elastic increment picks R1 for increasing force and R2 for
                // decreasing.
                if (DSTdE > 0)
                {
                    if (Phase != PhaseEnum.R1)
                    {
                        // On entering a new direction the backbone origin moves to the plastic
                        // displacement plus the elastic offset of the back force.
                        _CenterStrain = _Tup + (_Talfa / K);
                    }
                    Phase = PhaseEnum.R1;
                }
                else
                {
                    if (Phase != PhaseEnum.R2)
                    {
                        _CenterStrain = _Tup + (_Talfa / K);
                    }
                    Phase = PhaseEnum.R2;
                }
                double U0 = _Cstrain - _CenterStrain;
                double U1 = _Tstrain - _CenterStrain;
                double bb = 0;
                // If the step starts inside the band, bb is the elastic force needed to reach the
                // yield surface and U0 moves to the yield displacement, so the lookup covers only
                // the plastic part.
                if ((DSTdE > 0 && U0 < _fy / K))
                {
                    bb = _fy + _Talfa - _Cstress;
                    U0 = _fy / K;
                }
                else if (DSTdE < 0 && U0 > -_fy / K)
                {
                    bb = -_fy + _Talfa - _Cstress;
                    U0 = -_fy / K;
                }
                // From zero with K = 100, Fy = 1, strain 0.02 and a Phase other than R1:
                // _CenterStrain = 0, U0 becomes 0.01 with bb = 1; if the backbone gives 1.25 at
                // 0.02, dF = 0.25, _Talfa = 0.25 and _Tstress = 1.25.
                dF = ComputeDM(Math.Sign(DSTdE), U0, U1); //plastic force equivalent in elastic monotonic increment
                _Talfa += dF;
                dF += bb;
                _Tstress += dF;
                // Plastic displacement is the part of the elastic increment not turned into force,
                // (2 - 1.25) / 100 = 0.0075 in the example; the two Math.Sign factors cancel.
                double newpldef = Math.Sign(DSTdE) * (DSTdE - dF) / K;//newpldef delta deformation!
                dPlast = Math.Sign(DSTdE)* newpldef;
                _Tup += dPlast;
                // Secant over the whole step including bb: 1.25 / 0.02 = 62.5 in the example.
                Ttangent = dF / dEps;
            }
            else
            {
                // Inside the band the prediction is accepted and the tangent returns to K.
                Phase = PhaseEnum.Elastic;
                _Tstress = ST;
                Ttangent = K;
            }
            return 0;
        }

        /// <summary>
        /// Reads the backbone force at |U_old| and |U_new| through Interpola and signs the
        /// difference, so the same backbone serves both directions.
        /// </summary>
        public double ComputeDM(double Sign_dFe, double U_old, double U_new)
        {
            U_new = Math.Abs(U_new);
            U_old = Math.Abs(U_old);
            double Fnew = UtilityLibrary.Matematics.Operations.Interpola(BackBoneCurveU, BackBoneCurveF, U_new, true);
            double Fold = UtilityLibrary.Matematics.Operations.Interpola(BackBoneCurveU, BackBoneCurveF, U_old, true);
            return (Fnew - Fold) * Sign_dFe;
        }

        #endregion Output

        #region Misc
        public override void SetInitial()
        {
            K_tang = K;
            U = F = 0;
            // Resetting Phase makes the next yield re-centre the backbone.
            Phase = PhaseEnum.Elastic;
            isOn = true;
            revertToStart();
        }

        public override void TurnOff()
        {
            // Stresses and F drop to zero while displacement, back force and plastic displacement
            // are kept.
            isOn = false;
            Tstress = 0;
            Cstress = 0;
            F = 0;
        }

        public override void TurnOn()
        {
            isOn = true;
        }

        #endregion Misc

        #region Getters
        public override double GetUp()
        {
            // Committed value, so an uncommitted trial does not change it.
            return Cup;
        }

        public override double[] GetUr()
        {
            // Symmetric ultimate displacements, positive first.
            return new double[2] { _ur, -_ur };
        }

        public override float GetStrainPlastic()
        {
            // Committed plastic displacement per unit Length.
            return Convert.ToSingle(GetUp() / Length);
        }

        public override float GetUpOverUr()
        {
            // e.g. Cup = 0.01 with _ur = 0.05 gives 0.2.
            return Convert.ToSingle(GetUp() / _ur);
        }
        #endregion Getters

        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            // Returns the stored arrays themselves, so a caller that modifies them changes the
            // backbone used by setTrialStrain.
            U_BB = BackBoneCurveU;
            F_BB = BackBoneCurveF;
        }
    }
}
