/*
 * Models a uniaxial steel spring with a bilinear stress–strain curve and optional growth of the
 * yield stress after load reversals. It uses a trial/commit scheme: setTrialStrain rebuilds the
 * trial state from the committed one and computes a trial stress, Commit promotes that trial
 * state, and RevertToLastCommit discards it. The stiffnesses are stored in the inherited K and
 * K_tang, so the base spring sees the initial and current tangent. While the spring is off, trial
 * strains and commits are ignored.
 */
using System;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.GeneratedObjects.Springs
{
    [Serializable]
    [Serialize("HiStrA.Objects.SpringSteel01")]
    public class SpringSteel01 : Spring
    {
        [Serialize("Fy")]
        public double fy;
        [Serialize]
        public double b;
        [Serialize]
        public double a1;
        [Serialize]
        public double a2;
        [Serialize]
        public double a3;
        [Serialize]
        public double a4;
        // state var from previous committed state
        public double CminStrain;         // min committed strain
        public double CmaxStrain;         // max committed strain
        /// <summary>
        /// Multipliers applied to the back stress; they start at 1, meaning no extra hardening.
        /// </summary>
        public double CshiftP;
        public double CshiftN;
        public int Cloading;              // last committed loading state
        public double Cstrain;			        // committed strain
        public double Cstress;			        // committed stress
        public double Ctangent;			        // committed tangent
        // trial state variables
        private double TminStrain;
        private double TmaxStrain;
        private double TshiftP;
        private double TshiftN;
        private int Tloading;
        private double Tstrain;			         // trial strain
        private double Tstress;			         // trial stress

        /// <summary>
        /// The initial elastic modulus is stored in the inherited K, so it must be set before
        /// revertToStart copies it into the tangents.
        /// </summary>
        private double E0
        {
            get { return K; }
            set { K = value; }
        }
        private double Ttangent
        {
            get { return K_tang; }
            set { K_tang = value; }
        }

        /// <summary>
        /// Resets both committed and trial history, so calling it discards any loading already
        /// applied.
        /// </summary>
        public void Init(double FY, double E, double B, double A1, double A2, double A3, double A4)
        {
            Type = SpringTypeEnum.Steel01;
            U = 0.0;
            F = 0.0;
            fy = FY;
            E0 = E;
            b = B;
            a1 = A1;
            a2 = A2;
            a3 = A3;
            a4 = A4;
            CminStrain = 0;
            CmaxStrain = 0;
            CshiftP = 1;
            CshiftN = 1;
            Cloading = 0;
            TminStrain = 0;
            TmaxStrain = 0;
            TshiftP = 1;
            TshiftN = 1;
            Tloading = 0;
            Cstrain = 0;
            Cstress = 0;
            Ctangent = E0;
            Tstrain = 0;
            Tstress = 0;
            Ttangent = E0;
            revertToStart();
        }
        public SpringSteel01(double FY, double E, double B, double A1 = 0, double A2 = 55, double A3 = 0, double A4 = 55)
        {
            Type = SpringTypeEnum.Steel01;
            U = 0.0;
            F = 0.0;
            Init(FY, E, B, A1, A2, A3, A4);
        }

        public SpringSteel01()
        {
            Type = SpringTypeEnum.Steel01;
            U = 0.0;
            F = 0.0;
        }

        public override void SetTrussSpring(double k, Objects.ConstitutiveLaw.ConstitutiveLawBase law, bool ResistsCompression)
        {

        }
        public override int setTrialStrain(double strain)
        {
            // When the spring is off, nothing is copied and the trial state stays as it was.
            if (!isOn) { return 0; }
            TminStrain = CminStrain;
            TmaxStrain = CmaxStrain;
            TshiftN = CshiftN;
            TshiftP = CshiftP;
            Tloading = Cloading;
            Tstrain = Cstrain;
            Tstress = Cstress;
            Ttangent = Ctangent;
            // compute current strain and tangent modulus
            double dStrain = strain - Cstrain;                // incremental strain
            // If the strain has not changed, the trial state is left equal to the committed state.
            if (Math.Abs(dStrain) > Double.Epsilon)
            {
                Tstrain = strain;
                determineTrialState(dStrain);
            }
            return 0;
        }

        private void determineTrialState(double dStrain)
        {
            double fy1Pos = fy;
            double fy1Neg = fy1Pos * (1 - b);
            double e0h = b * E0;
            double epsilonY = fy1Pos / E0;
            // The hardening line b·E0·strain, which both yield bounds are offset from.
            double epsOffsetActual = e0h * Tstrain;
            double backStrNeg = TshiftN * fy1Neg;
            double backStrPos = TshiftP * fy1Neg;
            // Elastic predictor from the committed stress.
            double trialAlpha1 = Cstress + E0 * dStrain;
            double sigCurveP = epsOffsetActual + backStrPos;
            if (sigCurveP < trialAlpha1)
                Tstress = sigCurveP;
            else
                Tstress = trialAlpha1;
            double sigCurveN = epsOffsetActual - backStrNeg;
            if (sigCurveN > Tstress)
                Tstress = sigCurveN;
            // The stress is still the elastic predictor only when neither bound clipped it, so the
            // tangent is E0; otherwise the hardening slope is used.
            if (Math.Abs(Tstress - trialAlpha1) < Double.Epsilon)
                Ttangent = E0;
            else
                Ttangent = e0h;

            // The first non-zero increment only sets the loading direction, without changing the
            // shifts.
            if (Tloading == 0 && dStrain != 0.0)
            {
                if (dStrain > 0.0)
                    Tloading = 1;
                else
                    Tloading = -1;
            }
            // The shifts are updated after the stress is computed, so a reversal's new shift
            // affects stresses only in later trials, once it has been committed.
            if (Tloading == 1 && dStrain < 0.0)
            {
                Tloading = -1;
                // Cstrain is the last committed strain before the turn, and it becomes the new
                // maximum if it exceeds the previous one.
                if (Cstrain > TmaxStrain)
                {
                    TmaxStrain = Cstrain;
                }
                // The shift grows with the strain range reached, normalised by yield strain; with
                // the default a1 = 0 it stays at 1.
                TshiftN = 1 + a1 * Math.Pow((TmaxStrain - TminStrain) / (2 * a2 * epsilonY), 0.8);
            }
            if (Tloading == -1 && dStrain > 0.0)
            {
                Tloading = 1;
                if (Cstrain < TminStrain)
                {
                    TminStrain = Cstrain;
                }
                TshiftP = 1 + a3 * Math.Pow((TmaxStrain - TminStrain) / (2 * a4 * epsilonY), 0.8);
            }
        }

        /// <summary>
        /// Restores the spring to its unloaded, switched-on, static state and clears all strain
        /// history.
        /// </summary>
        public override void SetInitial()
        {
            K_tang = K;
            U = 0.0;
            F = 0.0;
            Phase = PhaseEnum.Static;
            isOn = true;
            revertToStart();
        }

        /// <summary>
        /// Zeroes the trial and committed stress and the force, but keeps the strain history.
        /// </summary>
        public override void TurnOff()
        {
            isOn = false;
            Tstress = 0;
            Cstress = 0;
            F = 0;
        }

        public override void TurnOn()
        {
            isOn = true;
        }

        public override void Commit()
        {
            // While the spring is off, the trial state is not promoted, so F and U keep the values
            // they had.
            if (!isOn) return;
            CminStrain = TminStrain;
            CmaxStrain = TmaxStrain;
            CshiftN = TshiftN;
            CshiftP = TshiftP;
            Cloading = Tloading;
            Cstrain = Tstrain;
            Cstress = Tstress;
            Ctangent = Ttangent;
            // Only a commit moves the result into F and U; GetForce, by contrast, reports the
            // trial stress.
            F = Cstress;
            U = Cstrain;
            Phase = TPhase;
        }

        public override void RevertToLastCommit()
        {
            TminStrain = CminStrain;
            TmaxStrain = CmaxStrain;
            TshiftN = CshiftN;
            TshiftP = CshiftP;
            Tloading = Cloading;
            Tstrain = Cstrain;
            Tstress = Cstress;
            Ttangent = Ctangent;
        }

        /// <summary>
        /// Returns to the virgin state; the tangents take E0, so the modulus must already be set.
        /// </summary>
        public override void revertToStart()
        {
            CminStrain = 0;
            CmaxStrain = 0;
            CshiftN = 1;
            CshiftP = 1;
            Cloading = 0;
            TminStrain = 0;
            TmaxStrain = 0;
            TshiftN = 1;
            TshiftP = 1;
            Tloading = 0;
            Cstrain = 0;
            Cstress = 0;
            Ctangent = E0;
            Tstrain = 0;
            Tstress = 0;
            Ttangent = E0;
        }

        protected override double CommitStrain { get { return Cstrain; } }
        protected override double CommitStress { get { return Cstress; } }
        protected override double TrialStrain { get { return Tstrain; } }
        protected override double TrialStress { get { return Tstress; } }

        public override double GetDisplacement() { return U; }
        private double getInitialTangent() { return E0; }
        /// <summary>
        /// Returns the trial stress, so it reflects the latest setTrialStrain even before a commit.
        /// </summary>
        public override double GetForce() { return Tstress; }
    }
}
