/*
 * Models a uniaxial concrete spring whose force–displacement law is a stress–strain curve. In
 * compression it follows a nonlinear envelope that drops to zero past a crushing strain; in
 * tension it is linear up to a cracking stress and then softens exponentially; straight unloading
 * and reloading lines join the two. Init stores the parameters, and initialize makes the
 * compression values negative and fct positive before resetting the state. Each setTrialStrain
 * call first restores the trial (T) fields from the committed (C) fields, so repeated trials
 * within a step do not build on each other. Commit copies the trial into the committed fields and
 * the base F, U, K_tang and Phase.
 */
using System;
using UtilityLibrary;

namespace Objects.GeneratedObjects.Springs
{
    [Serializable()]
    [TeltaZo.Serialize("HiStrA.Objects.SpringConcrete04", null, true, int.MaxValue, false, 0, false, false, false)] public class SpringConcrete04 : Spring
    {
        /// <summary>
        /// After initialize these three are negative: the stress the compression envelope reaches
        /// at epsc0, the strain where it does so, and the crushing strain beyond which compressive
        /// stress is zero.
        /// </summary>
        private double fpc;
        private double epsc0;
        private double epscu;
        /// <summary>
        /// Cracking stress, made positive by initialize; zero selects the no-tension branch of
        /// setTrialStrain.
        /// </summary>
        private double fct;
        /// <summary>
        /// Strain beyond which tensile stress is zero; unlike the compression values, its sign is
        /// not changed.
        /// </summary>
        private double etu;
        /// <summary>
        /// Fraction of fct left at etu by the exponential softening.
        /// </summary>
        private double beta;
        /// <summary>
        /// Stores into the base K_tang, so the trial tangent and K_tang are one value, and
        /// RevertToLastCommit also resets K_tang.
        /// </summary>
        private double Ttangent { set { K_tang = value; } get { return K_tang; } }
        [TeltaZo.Serialize("Fct", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Fct { set { fct = value; } get { return fct; } }
        [TeltaZo.Serialize("Etu", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Etu { set { etu = value; } get { return etu; } }
        [TeltaZo.Serialize("Beta", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Beta { set { beta = value; } get { return beta; } }
        /// <summary>
        /// Initial elastic modulus, kept in the base K; it sets the compression shape factor, the
        /// cracking strain and the default unloading slopes.
        /// </summary>
        public double Ec0 { set { K = value; } get { return K; } }

        [TeltaZo.Serialize("Fpc", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Fpc
        {
            set { fpc = value; }
            get { return fpc; }
        }

        [TeltaZo.Serialize("Epsc0", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Epsc0
        {
            set { epsc0 = value; }
            get { return epsc0; }
        }

        [TeltaZo.Serialize("Epscu", null, true, int.MaxValue, false, 0, false, false, false)]
        public double Epscu
        {
            set { epscu = value; }
            get { return epscu; }
        }

        /**
         * Hidden State Variable
         */
        //Commit

        double _CmaxStrain, _CminStrain, _CunloadSlope, _CendStrain, _CcompStrain, _CUtenStress, _CUtenSlope, _Cstrain,
            _Cstress, _Ctangent;
        /// <summary>
        /// Trial state rebuilt on every setTrialStrain; Commit copies it into the C fields and
        /// RevertToLastCommit overwrites it from them.
        /// </summary>
        double TmaxStrain, TminStrain, TunloadSlope, TendStrain, TcompStrain, TUtenStress, TUtenSlope, Tstress, Tstrain;

        /// <summary>
        /// Setting these committed values changes what the next RevertToLastCommit and
        /// setTrialStrain start from.
        /// </summary>
        public double CendStrain
        {
            get { return _CendStrain; }
            set { _CendStrain = value; }}

        public double CmaxStrain
        {
            get { return _CmaxStrain; }
            set { _CmaxStrain = value; }}

        public double CminStrain
        {
            get { return _CminStrain; }
            set { _CminStrain = value; }}

        public double CunloadSlope
        {
            get { return _CunloadSlope; }
            set { _CunloadSlope = value; }}

        public double CcompStrain
        {
            get { return _CcompStrain; }
            set { _CcompStrain = value; }}

        public double CUtenStress
        {
            get { return _CUtenStress; }
            set { _CUtenStress = value; }}

        public double CUtenSlope
        {
            get { return _CUtenSlope; }
            set { _CUtenSlope = value; }}

        public double Cstrain
        {
            get { return _Cstrain; }
            set { _Cstrain = value; }}

        public double Cstress
        {
            get { return _Cstress; }
            set { _Cstress = value; }}

        public double Ctangent
        {
            get { return _Ctangent; }
            set { _Ctangent = value; }}

        public void Init(double fc, double epsc0, double epscu,
            double Ec = 0, double FCT = 0, double ETU = 0, double BETA = 0)
        {
            U = 0;
            F = 0;
            this.fpc = fc;
            this.epsc0 = epsc0;
            this.epscu = epscu;
            // A zero Ec selects 2*fc/epsc0 from the raw arguments, before any sign change; for
            // example, fc 30 and epsc0 0.002 give 30000.
            if (Ec == 0)
            {
                //initial elastic tangent
                Ec0 = 2 * fpc / epsc0;
            }
            else
            {
                Ec0 = Ec;
            }

            this.fct = FCT;
            this.etu = ETU;
            this.beta = BETA;

            // Must run after the fields are set, because it normalizes their signs and seeds the
            // slopes from Ec0.
            initialize();
        }

        /// <summary>
        /// Sign normalization lets every compression test compare strains below zero, whatever
        /// signs the caller used.
        /// </summary>
        public void initialize()
        {
            if (fpc > 0)
                fpc = -fpc;
            if (epsc0 > 0)
                epsc0 = -epsc0;
            if (epscu > 0)
                epscu = -epscu;

            //Tension envelope
            if (fct < 0)
                fct = -fct;

            //set initial tangent
            Ctangent = Ec0;
            CunloadSlope = Ec0;
            CUtenSlope = Ec0;

            revertToStart();
        }

        /// <summary>
        /// Leaves all parameters at zero, so Init is needed before setTrialStrain; a zero epsc0
        /// would divide by zero in the envelope.
        /// </summary>
        public SpringConcrete04()
        {
            Type = UtilityLibrary.Tipi.SpringTypeEnum.Concrete04;
            U = 0;
            F = 0;
        }

        /// <summary>
        /// Skipped while the spring is off, so the committed state stays as it was at TurnOff.
        /// </summary>
        public override void Commit()
        {
            if (!isOn)
                return;
            CminStrain = TminStrain;
            CmaxStrain = TmaxStrain;
            CunloadSlope = TunloadSlope;
            CendStrain = TendStrain;
            CUtenSlope = TUtenSlope;
            Cstrain = Tstrain;
            Cstress = Tstress;
            Ctangent = Ttangent;
            F = Tstress;
            U = Tstrain;
            K_tang = Ttangent;
            Phase = TPhase;
        }

        /// <summary>
        /// Clears the whole load history to the unstrained state with Ec0 slopes, then copies it
        /// into the trial fields.
        /// </summary>
        public override void revertToStart()
        {
            CminStrain = 0.0;
            CmaxStrain = 0.0;
            CunloadSlope = Ec0;
            CendStrain = 0.0;
            CUtenSlope = Ec0;
            Cstrain = 0.0;
            Cstress = 0.0;
            Ctangent = Ec0;
            K = _Ctangent;
            K_tang = _Ctangent;
            RevertToLastCommit();
        }

        public override void RevertToLastCommit()
        {
            TminStrain = CminStrain;
            TmaxStrain = CmaxStrain;
                TendStrain = CendStrain;
            TunloadSlope = CunloadSlope;
            TUtenSlope = CUtenSlope;
            Tstrain = Cstrain;
            Tstress = Cstress;
            Ttangent = Ctangent;
            // Restores the phase with the rest of the trial state.
            TPhase = Phase;
        }

        protected override double CommitStrain
        {
            get { return Cstrain; }
        }

        protected override double CommitStress
        {
            get { return Cstress; }
        }

        protected override double TrialStrain
        {
            get { return Tstrain; }
        }

        protected override double TrialStress
        {
            get { return Tstress; }
        }

        /// <summary>
        /// Always returns 0; its result is left in Tstress and Ttangent.
        /// </summary>
        public override int setTrialStrain(double strain)
        {
            if (!isOn)
                return 0;
            // This makes the result depend only on the committed state and the new strain.
            RevertToLastCommit();
            // Positive strain carries no stress here and does not update TmaxStrain.
            if (fct == 0 && strain > 0)
            {
                //No-tension model
                Tstrain = strain;
                Tstress = 0;
                Ttangent = 0;
                TUtenSlope = 0;
                return 0;
            }

            //convergence criterion

            Tstrain = strain;
            double deltaU = Tstrain - _Cstrain;

            // double.Epsilon is the smallest positive double, so only an unchanged strain returns
            // here, leaving the committed stress and tangent as the trial.
            if (Math.Abs(deltaU) < double.Epsilon)
            {
                return 0;
            }

            //Compression unloading slope and Tension unloading slope
            TunloadSlope = CunloadSlope; //unload stiffness remains the same in tension and compression
            TUtenSlope = CUtenSlope; //

            //unloading or reloading in compression

            if (deltaU <= 0.0) //loading -
            {
                // Strain falling but still tensile follows the secant through the origin stored at
                // the last tensile maximum.
                if (Tstrain > 0) //unloading from compression
                {
                    Ttangent = TUtenSlope;
                    Tstress = Tstrain * TUtenSlope;
                    return 0;
                }
                else
                {
                    TminStrain = CminStrain;
                    TendStrain = CendStrain;
                    TunloadSlope = CunloadSlope;


                    //2 cases
                    // 2.2) strain is between current committed minimum strain and the end strain of the unloading branch: "stepDown" from previous steps
                    CompReload();
                    return 0;
                }
            }

            //unloading or reloading in tension

            if (Tstrain >= 0.0) //loading in tension
            {
                TmaxStrain = CmaxStrain; //load path has not passed the peak tensile strength yet
                // Below the largest committed tensile strain, the spring unloads or reloads on
                // that secant.
                if (Tstrain < TmaxStrain)
                {
                    //unloading back from tension
                    Tstress = Tstrain * CUtenSlope;
                    Ttangent = CUtenSlope;

                    TUtenSlope = CUtenSlope;
                }
                else //reloading from unloading in tension down 
                {
                    // A new tensile maximum moves onto the envelope and stores a fresh secant for
                    // later unloading.
                    TmaxStrain = Tstrain;
                    TensEnvelope(); //Pop out a classical stress-strain results.
                    setTenUnload();
                }
            } //end loading in tension
            else if (Tstrain <= TendStrain) //unloading from tension to negative - 
            {
                // Rising strain still short of the compression unload end strain stays on the
                // unloading line; for example, TendStrain -0.00055, slope 20690 and strain -0.001
                // give about -9.3.
                Ttangent = TunloadSlope;
                Tstress = Ttangent * (Tstrain - TendStrain);
            } //end unloading from tension to negative
            else //tension unload strain is past the tension strength. consider tension only situation.
            {
                // Between the unload end strain and zero, the compressive gap carries no stress.
                Tstress = 0.0;
                Ttangent = 0.0;
            }

            return 0;
        }

        /// <summary>
        /// Only called with non-positive strain, so the three cases cover all of it: a new minimum,
        /// a point on the unloading line, or the zero-stress gap.
        /// </summary>
        private void CompReload()
        {
            //1)strain is decreasing and passes minimum point previously experienced.
            if (Tstrain <= TminStrain)
            {
                TminStrain = Tstrain;
                CompEnvelope();
                setCompUnloadEnv();
                return;
            }

            //2)strain increasing, but not passes minimum point and lies in between minimum point and unload end point.
            if (Tstrain < TendStrain)
            {
                Ttangent = TunloadSlope;
                Tstress = Ttangent * (Tstrain - TendStrain);
                return;
            }

            //3)strain is increasing but lies between unload end point and zero stress
            if (Tstrain <= 0.0)
            {
                Tstress = 0.0;
                Ttangent = 0.0;
                return;
            }
        }

        private void CompEnvelope()
        {
            // More negative than epscu means crushed, so the stress is zero.
            if (Tstrain < epscu)
            {
                Tstress = 0.0;
                Ttangent = 0.0;
                return;
            }
            //not exceed full crushing strain
            //compute fpc*
            double FPC = fpc / epsc0;
            // FPC is the secant modulus to the peak; e.g. fpc -30, epsc0 -0.002 give 15000, and
            // with Ec0 30000 Eta = 30000/15000 = 2. When the secant is at least Ec0, the
            // denominator would be zero or negative, so Eta is fixed at 400.
            double EC0 = Ec0;
            double Eta;
            if (FPC >= EC0)
                Eta = 400;
            else
                Eta = EC0 / (EC0 - FPC); //end if

            //compute low compression
            double Ratio = Tstrain / epsc0;

            // At Ratio 1 the stress equals fpc; with Eta 2 and Ratio 0.5 it is -30*0.5*2/(1+0.25)
            // = -24. The next line is the derivative of this stress with respect to strain.
            Tstress = fpc * Ratio * Eta / (Eta - 1.0 + pow(Ratio, Eta));
            //compute tangent modulus
            Ttangent = fpc * Eta * (Eta - 1.0) * (1.0 - pow(Ratio, Eta)) / (pow(Eta - 1.0 + pow(Ratio, Eta), 2.0) * epsc0);
            return;
        }

        private double pow(double x, double y)
        {
            return Math.Pow(x, y);
        }

        private double log(double x)
        {
            return Math.Log(x);
        }

        private void setCompUnloadEnv()
        {
            //2)compute residual strain

            double Fracm = TminStrain;

            // Past crushing, the residual strain is taken as at epscu.
            if (Fracm < epscu)
                Fracm = epscu; //E03

            double Ratio = Fracm / epsc0;
            // Residual strain ratio from how far the minimum passed epsc0: Ratio 1 gives 0.275, so
            // TendStrain is -0.00055 for epsc0 -0.002; Ratio 3 gives 1.541.
            double Ratio2 = 0.707 * (Ratio - 2.0) + 0.834;

            if (Ratio < 2.0)
                Ratio2 = 0.145 * Ratio * Ratio + 0.13 * Ratio;

            TendStrain = Ratio2 * epsc0;

            //3)we have all essential information to construct unloading slope and envelope
            double DenomiZero = TminStrain - TendStrain;
            // Strain that unloading at Ec0 would recover from the current stress.
            double StressZero = Tstress / Ec0;
            if (DenomiZero > -double.Epsilon)
                TunloadSlope = Ec0; //end if
            else if (DenomiZero <= StressZero) //E06
            {
                // TendStrain is left unchanged, and the slope is the secant from (TminStrain,
                // Tstress) to (TendStrain, 0): -30/-0.00145 is about 20690.
                TendStrain = TminStrain - DenomiZero;
                TunloadSlope = Tstress / DenomiZero;
            }
            else
            {
                // Here the secant would be steeper than Ec0, so the end strain moves to where an
                // Ec0 line from the minimum reaches zero stress.
                TendStrain = TminStrain - StressZero;
                TunloadSlope = Ec0;
            } //end if
            return;
        }

        private void TensReload()
        {
            TensEnvelope();
            setTenUnload();
        }

        private void TensEnvelope()
        {
            // Cracking strain; for example, fct 3 and Ec0 30000 give 0.0001, and below it the
            // response is linear at Ec0.
            double EnvelopeStrain = fct / Ec0;
            if (Tstrain <= EnvelopeStrain)
            {
                Tstress = Tstrain * Ec0;
                Ttangent = Ec0;
                return;
            }

            //E07
            //not exceed tension strain limit
            if (Tstrain > etu)
            {
                // setTenUnload then stores a zero secant, so later tensile strains below this
                // maximum also give zero stress.
                Tstress = 0.0;
                Ttangent = 0.0;
                return;
            } //end if

            // Exponential softening runs from fct at cracking down to fct*beta at etu. For
            // example, beta 0.1 leaves 10% of fct at etu. With beta 0, log(beta) is not finite,
            // so the tangent is set to 0.
            Tstress = fct * pow(beta, ((Tstrain - EnvelopeStrain) / (etu - EnvelopeStrain)));
            Ttangent = beta == 0 ? 0.0 : fct * pow(beta, ((Tstrain - EnvelopeStrain) / (etu - EnvelopeStrain))) * log(beta) /
                       (etu - EnvelopeStrain);
        }

        /// <summary>
        /// Secant through the origin to the current tensile point; stress 3 at strain 0.0001 gives
        /// 30000.
        /// </summary>
        void setTenUnload()
        {
            TUtenStress = Tstress;
            TUtenSlope = Tstress / Tstrain;
        }

        /// <summary>
        /// currrent total deformation DOF
        /// for a cross section, it would be curvature.
        /// </summary>
        public override double GetDisplacement()
        {
            // Returns the trial strain, which follows setTrialStrain before any Commit, while U
            // holds the committed one.
            return Tstrain;
        }

        private double getInitialTangent()
        {
            return 2 * fpc / epsc0;
        }

        public override double GetForce()
        {
            // Trial stress, like GetDisplacement; F matches it only after Commit.
            return Tstress;
        }

    
        /// <summary>
        /// Zeroes trial, committed and base force, while strains and slopes are kept;
        /// setTrialStrain and Commit return early until TurnOn.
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
            // Stress stays zero until a setTrialStrain with a changed strain recomputes it.
            isOn = true;
        }
    }
}
