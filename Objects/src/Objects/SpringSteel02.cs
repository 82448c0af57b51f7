/*
 * Implements a Menegotto-Pinto steel spring whose force follows a curved transition from an
 * elastic line of slope E0, stored as the base K, to a hardening asymptote of slope b * E0. The
 * curve restarts from the last reversal point each time the strain direction changes.
 * setTrialStrain copies the committed history (C fields) into the trial fields and picks the
 * branch in Tkon from the sign of the increment. After a reversal it recomputes the asymptote
 * point with isotropic hardening from a1 to a4, then evaluates stress and tangent in normalized
 * coordinates. Commit copies the trial history back and publishes Csig and Ceps as F and U, while
 * RevertToLastCommit and revertToStart restore committed or initial values.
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
    [TeltaZo.Serialize("HiStrA.Objects.SpringSteel02", null, true, int.MaxValue, false, 0, false, false, false)]
    public class SpringSteel02 : Spring
    {
        #region Properties
        /// <summary>
        /// Fy and E0 together fix the yield strain Fy / E0 that scales the whole model.
        /// </summary>
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("Fy", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double Fy;       // yield stress
        /// <summary>
        /// b turns E0 into the hardening slope Esh and weights the linear part of the normalized
        /// curve; reversals divide by E - Esh, so b must differ from 1.
        /// </summary>
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("b", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double b;        // strain-hardening ratio
        /// <summary>
        /// R0, cR1 and cR2 set the curvature exponent R = R0 * (1 - cR1 * xi / (cR2 + xi)), with xi
        /// the gap between Tepspl and Tepss0 in yield strains; larger R gives a sharper corner.
        /// </summary>
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("R0", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double R0;       // Transition parameter between elastic and plastic ranges
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("cR1", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double cR1;      // Transition parameter
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("cR2", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double cR2;      // Transition parameter
        /// <summary>
        /// a1 and a2 enlarge the compression asymptote after a reversal from tension, a3 and a4 the
        /// tension one; with the defaults a1 = a3 = 0 there is no isotropic hardening.
        /// </summary>
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("a1", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double a1;   // Isotropic hardening parameters
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("a2", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double a2;
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("a3", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double a3;
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("a4", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double a4;
        /// <summary>
        /// Enters as the strain offset sigini / E0 added to every trial strain and as the committed
        /// starting point.
        /// </summary>
        [SavedToDb("dbo.SpringSteel02")]
        [TeltaZo.Serialize("sigini", null, true, int.MaxValue, false, 0, false, false, false)]
        public Double sigini;   // Initial stress
        //Converged history variables
        public double Cepsmin;
        /// <summary>
        /// Cepsmin and Cepsmax are the extreme strains recorded at reversals, starting at minus and
        /// plus the yield strain.
        /// </summary>
        public double Cepsmax;
        /// <summary>
        /// Previous extreme on the side the current branch heads to; setTrialStrain measures xi
        /// from it.
        /// </summary>
        public double Cepspl;
        /// <summary>
        /// Cepss0 and Csigs0 are where the elastic line from the last reversal meets the hardening
        /// asymptote.
        /// </summary>
        public double Cepss0;
        public double Csigs0;
        /// <summary>
        /// Cepssr and Csigsr are the last reversal point, the origin of the normalized curve.
        /// </summary>
        public double Cepssr;
        public double Csigsr;
        /// <summary>
        /// 0 before any loading, 3 after a zero increment from that state, 1 on a tension branch, 2
        /// on a compression branch.
        /// </summary>
        public int Ckon;

        /// <summary>
        /// Committed strain, stress and tangent; Commit publishes Csig and Ceps as F and U.
        /// </summary>
        public double Ceps, Csig, Ce;

        //Trial history variables
        private double Tepsmin;
        /// <summary>
        /// Trial copies of the history above, rebuilt from the committed values on every
        /// setTrialStrain.
        /// </summary>
        private double Tepsmax;
        private double Tepspl;
        private double Tepss0;
        private double Tsigs0;
        private double Tepsr;
        private double Tsigr;
        private int Tkon;

        private double Tsig;
        private double Te;
        private double Teps;

        /// <summary>
        /// Same storage as the base K, so setting either changes both the elastic slope and the 5 %
        /// phase test.
        /// </summary>
        public Double E0
        {
            get
            {
                return K;
            }
            set
            {
                K = value;
            }
        }

        #endregion Properties

        #region Constructors
        public void Init()
        {
            Type = SpringTypeEnum.Steel02;

            U = 0;
            F = 0;
        }

        public SpringSteel02()
        {
            Init();
        }

        /// <summary>
        /// Initialize a spring with the Menegotto-Pinto model
        /// </summary>
        /// <param name="_Fy">The yielding stress</param>
        /// <param name="_E0">The modulus of elasticity</param>
        /// <param name="_b">Strain hardening ratio</param>
        /// <param name="_R0">Transition parameter elastic to plastic model</param>
        /// <param name="_cR1">Transition parameter elastic to plastic model</param>
        /// <param name="_cR2">Transition parameter elastic to plastic model</param>
        /// <param name="_a1">Isotropic hardening parameter of the compression yield envelope</param>
        /// <param name="_a2">Isotropic hardening parameter of the compression yield envelope</param>
        /// <param name="_a3">Isotropic hardening parameter of the tension yield envelope</param>
        /// <param name="_a4">Isotropic hardening parameter of the tension yield envelope</param>
        /// <param name="sigInit">Initial stress</param>
        public SpringSteel02(double _Fy, double _E0,
            double _b, double _R0, double _cR1, double _cR2, double _a1 = 0.0, double _a2 = 1.0, double _a3 = 0.0,
            double _a4 = 1.0, double sigInit = 0.0)
        {
            Init();

            Fy = _Fy;
            E0 = _E0;
            b = _b;
            R0 = _R0;
            cR1 = _cR1;
            cR2 = _cR2;
            a1 = _a1;
            a2 = _a2;
            a3 = _a3;
            a4 = _a4;
            sigini = sigInit;

            // History starts unloaded with elastic tangent and extremes at plus and minus the
            // yield strain.
            Ckon = 0;
            Tkon = 0;
            Ce = E0;
            Ceps = 0;
            Csig = 0;
            Tsig = 0;
            Teps = 0;
            Te = E0;
            Cepsmax = _Fy / E0;
            Cepsmin = -Cepsmax;


            Cepspl = 0.0;
            Cepss0 = 0.0;
            Csigs0 = 0.0;
            Cepssr = 0.0;
            Csigsr = 0.0;

            // A nonzero initial stress becomes the committed point (sigini / E0, sigini).
            if (sigini != 0.0)
            {
                Ceps = sigini / E0;
                Csig = sigini;
            }
        }
        #endregion Constructors

        #region State Determination

        /// <summary>
        /// Stress and tangent of the Menegotto-Pinto model for the trial strain
        /// </summary>
        /// <param name="trialStrain"></param>
        /// <returns></returns>
        public override int setTrialStrain(double trialStrain)
        {
            if (!isOn)
                return 0;

            // With Fy = 400, E0 = 200000 and b = 0.01: Esh = 2000 and epsy = 0.002.
            double fy = Fy;
            double E = E0;
            double Esh = b * E;     // hardening stiffness
            double epsy = fy / E;   // yield strain
            double dEpsa, Iskip, deninv, epsi, dumi, Si;

            // The shift keeps the trial strain comparable with Ceps, which carries the same offset
            // from the constructor and revertToStart.
            if (sigini != 0.0)
            {
                double epsini = sigini / E;
                Teps = trialStrain + epsini;
            }
            else
            {
                Teps = trialStrain;
            }

            dEpsa = Teps - Ceps;

            // The trial history starts from the committed one; only a branch change below modifies
            // it.
            Tepsmax = Cepsmax;
            Tepsmin = Cepsmin;
            Tepspl = Cepspl;
            Tepss0 = Cepss0;
            Tsigs0 = Csigs0;
            Tepsr = Cepssr;
            Tsigr = Csigsr;

            Tkon = Ckon;

            if (Tkon == 0 || Tkon == 3)
            {
                // With no measurable increment before first loading, the spring stays elastic at
                // the initial stress and Tkon becomes 3, so the next call tests again.
                if (Math.Abs(dEpsa) < 10 * double.Epsilon)
                {
                    Te = E;
                    Tsig = sigini;
                    Tkon = 3;
                    return 0;
                }

                //first loading: positive and negative yield strains
                Tepsmax = epsy;
                Tepsmin = -epsy;

                // The first nonzero increment picks the branch: the asymptote point is (epsy, fy)
                // or (-epsy, -fy), and the reversal point stays at the committed origin.
                if (dEpsa < 0.0)
                {
                    Tkon = 2;
                    Tepss0 = Tepsmin;
                    Tsigs0 = -fy;
                    Tepspl = Tepsmin;
                }
                else
                {
                    Tkon = 1;
                    Tepss0 = Tepsmax;
                    Tsigs0 = fy;
                    Tepspl = Tepsmax;
                }
            }

            // A tension increment on the compression branch makes the last committed point the new
            // reversal point.
            if (Tkon == 2 && dEpsa > 0.0)
            {
                //reversal from compression to tension
                Tkon = 1;
                Tepsr = Ceps;
                Tsigr = Csig;
                if (Ceps < Tepsmin)
                    Tepsmin = Ceps;

                // Isotropic hardening grows with the strain range: Tepsmax = 0.004, Tepsmin =
                // -0.002, a4 = 1 and epsy = 0.002 give xsi = 1.5; with a3 = 0, dum2 stays 1.
                double xsi = (Tepsmax - Tepsmin) / (2.0 * (a4 * epsy));
                double dum2 = 1.0 + a3 * Math.Pow(xsi, 0.8);
                // Intersection of the elastic line of slope E through (Tepsr, Tsigr) with the
                // asymptote sig = fy * dum2 + Esh * (eps - epsy * dum2), solved for eps.
                Tepss0 = (fy * dum2 - Esh * epsy * dum2 - Tsigr + E * Tepsr) / (E - Esh);
                Tsigs0 = fy * dum2 + Esh * (Tepss0 - epsy * dum2);
                // The previous tension extreme becomes the reference for the curvature reduction.
                Tepspl = Tepsmax;
            }
            else if (Tkon == 1 && dEpsa < 0.0)
            {
                //reversal from tension to compression
                Tkon = 2;
                Tepsr = Ceps;
                Tsigr = Csig;
                if (Ceps > Tepsmax)
                    Tepsmax = Ceps;

                // Mirror of the tension case, using a1 and a2 for the compression envelope.
                double xsi = (Tepsmax - Tepsmin) / (2.0 * (a2 * epsy));
                double dum2 = 1.0 + a1 * Math.Pow(xsi, 0.8);
                Tepss0 = (-fy * dum2 + Esh * epsy * dum2 - Tsigr + E * Tepsr) / (E - Esh);
                Tsigs0 = -fy * dum2 + Esh * (Tepss0 + epsy * dum2);
                Tepspl = Tepsmin;
            }

            // On first loading Tepspl equals Tepss0, so Iskip is 0 and the exponent equals R0.
            Iskip = Math.Abs((Tepspl - Tepss0) / epsy);
            deninv = R0 * (1.0 - (cR1 * Iskip / (cR2 + Iskip)));
            // Example on first loading with R0 = 20, b = 0.01: Teps = 0.002 gives epsi = 1, dumi =
            // 2, Si = 2^(1/20) ≈ 1.035, so Tsig ≈ (0.01 + 0.99 / 1.035) * 400 ≈ 386.5.
            epsi = (Teps - Tepsr) / (Tepss0 - Tepsr);
            dumi = 1.0 + Math.Pow(Math.Abs(epsi), deninv);
            Si = Math.Pow(dumi, 1.0 / deninv);
            Tsig = b * epsi + (1.0 - b) * epsi / Si;
            Tsig = Tsig * (Tsigs0 - Tsigr) + Tsigr;
            // Derivative of the normalized stress, rescaled by the chord slope; at epsi = 0 the
            // factor is 1, so on first loading the tangent is fy / epsy = E.
            Te = b + (1.0 - b) / (dumi * Si);
            Te = Te * (Tsigs0 - Tsigr) / (Tepss0 - Tepsr);

            // The tangent is exposed through K_tang at once while K stays E0.
            K_tang = Te;

            //tangent within 5 % of the elastic stiffness
            if (Math.Abs(K_tang / K - 1.0) < 0.05)
            {
                // Elastic while the tangent is within 5 % of K; otherwise R1 for positive stress
                // and R2 for zero or negative stress.
                Phase = PhaseEnum.Elastic;
            }
            else if (Tsig > 0.0)
            {
                Phase = PhaseEnum.R1;
            }
            else
            {
                Phase = PhaseEnum.R2;
            }

            return 0;
        }


        /// <summary>
        /// Set to the initial state
        /// </summary>
        public override void SetInitial()
        {
            // Also re-enables the spring; trial history fields are refreshed by the next
            // setTrialStrain.
            K_tang = K;
            U = F = 0;
            Phase = PhaseEnum.Elastic;
            isOn = true;
            revertToStart();
        }

        /// <summary>
        /// Set the stress to 0 and the strain to start.
        /// </summary>
        public override void revertToStart()
        {
            double fy, E;
            double Sigini;

            fy = Fy;
            E = E0;
            Sigini = sigini;

            // Restores the constructor's starting history, including the offset for a nonzero
            // sigini; F and U are not touched here.
            Ce = E;

            Ceps = 0.0;
            Csig = 0.0;

            Tsig = 0.0;
            Teps = 0.0;
            Te = E;

            Ckon = 0;

            Cepsmax = fy / E;
            Cepsmin = -Cepsmax;
            Cepspl = 0.0;
            Cepss0 = 0.0;
            Csigs0 = 0.0;
            Cepssr = 0.0;
            Csigsr = 0.0;

            if (Sigini != 0.0)
            {
                Ceps = Sigini / E;
                Csig = Sigini;
            }
        }


        /// <summary>
        /// Revert current status to last commit.
        /// </summary>
        public override void RevertToLastCommit()
        {
            // Every trial field is restored, so a rejected trial leaves no trace in the history.
            Tepsmin = Cepsmin;
            Tepsmax = Cepsmax;
            Tepspl = Cepspl;
            Tepss0 = Cepss0;
            Tsigs0 = Csigs0;
            Tepsr = Cepssr;
            Tsigr = Csigsr;
            Tkon = Ckon;

            Te = Ce;
            Tsig = Csig;
            Teps = Ceps;
        }






        /// <summary>
        /// commits current state
        /// </summary>
        public override void Commit()
        {
            if (!isOn) return;

            Cepsmin = Tepsmin;
            Cepsmax = Tepsmax;

            Cepspl = Tepspl;
            Cepss0 = Tepss0;

            Csigs0 = Tsigs0;
            Cepssr = Tepsr;
            Csigsr = Tsigr;
            Ckon = Tkon;
            Ce = Te;
            Csig = Tsig;
            Ceps = Teps;

            // U includes any sigini strain offset.
            F = Csig;
            U = Ceps;


            Phase = TPhase;
        }

        #endregion State Determination

        #region Output
        /// <summary>
        /// Base-class accessors read the trial and committed strain and stress fields directly.
        /// </summary>
        protected override double TrialStrain
        {
            get
            {
                return Teps;
            }
        }
        protected override double TrialStress
        {
            get
            {
                return Tsig;
            }
        }
        protected override double CommitStrain
        {
            get
            {
                return Ceps;
            }
        }
        protected override double CommitStress
        {
            get
            {
                return Csig;
            }
        }
        public override double GetUp()
        {
            double SigY;
            // Uses committed U against the yield strain on the same side: U = -0.005 with Fy = 400
            // and K = 200000 gives 0.005 - 0.002 = 0.003, and 0 inside the elastic range.
            if (U >= 0)
            {
                SigY = Fy;
            }
            else
            {
                SigY = -Fy;
            }
            double EpsY = SigY / K;
            if (Math.Abs(U) < Math.Abs(EpsY))
                return 0;
            return Math.Abs(U) - Math.Abs(EpsY);
        }

        public override double[] GetUr()
        {
            return base.GetUr();
        }

        /// <summary>
        /// Return the force
        /// </summary>
        /// <returns></returns>
        public override double GetForce()
        {
            return Tsig;
        }

        public override double GetIncrForce()
        {
            return Tsig - Csig;
        }

        public override float GetStrainPlastic()
        {
            // Plastic displacement from GetUp per unit Length.
            return Convert.ToSingle(GetUp() / Length);
        }

        public override float GetUpOverUr()
        {
            return base.GetUpOverUr();
        }
        #endregion Output

        #region Misc

        /// <summary>
        /// Turn of the spring
        /// </summary>
        public override void TurnOff()
        {
            isOn = false;
            // Stresses and F go to zero but the strain history stays, so after TurnOn the next
            // trial continues from the committed strain with zero committed stress.
            Tsig = 0;
            Csig = 0;
            F = 0;
        }

        /// <summary>
        /// Turn on the spring
        /// </summary>
        public override void TurnOn()
        {
            isOn = true;
        }
        #endregion Misc

        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            int nCurve = 9;
            U_BB = new double[nCurve];
            F_BB = new double[nCurve];
        }
    }
}
