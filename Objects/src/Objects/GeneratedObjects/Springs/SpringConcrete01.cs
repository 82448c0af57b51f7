using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;
using System.Xml.Serialization;

namespace Objects.GeneratedObjects.Springs
{
    /// <summary>
    /// Uniaxial concrete spring with no tensile strength. Stresses and strains are negative in
    /// compression. Trial values (T*) are worked out by setTrialStrain and copied to committed
    /// values (C*) only by Commit.
    /// </summary>
    [Serializable]
    [Serialize("HiStrA.Objects.SpringConcrete01")]
    public class SpringConcrete01 : Spring
    {
        #region Private Variables
        private double fpc;
        private double epsc0;
        private double fpcu;
        private double epscu;

        private double _CminStrain;
        private double _CunloadSlope;
        private double _CendStrain;
        private double _Cstrain;
        private double _Cstress;
        private double _Ctangent;

        private double TminStrain;       // Strain at Minimum Stress in Compression
        private double TunloadSlope;     // Unloading Slope
        private double TendStrain;       // Ultimate Compressive Strain

        private double Tstress;          // Trial Stress in Concrete Material
        private double Tstrain;          // Trial Strain in Concrete Material
        /// <summary>
        /// The trial tangent shares storage with the base K_tang, so setting a trial tangent also
        /// changes the tangent the base class exposes.
        /// </summary>
        private double Ttangent
        {
            get
            {
                return K_tang;
            }
            set
            {
                K_tang = value;
            }
        }  
        #endregion Private Variables

        #region Public Variables

        [Serialize("Fpc")]
        public double Fpc
        {
            get
            {
                return fpc;
            }
            set
            {
                fpc = value;
            }
        }

        [Serialize("Epsc0")]
        public double Epsc0
        {
            get
            {
                return epsc0;
            }
            set
            {
                epsc0 = value;
            }
        }

        [Serialize("Fpcu")]
        public double Fpcu
        {
            get
            {
                return fpcu;
            }
            set
            {
                fpcu = value;
            }
        }

        [Serialize("Epscu")]
        public double Epscu
        {
            get
            {
                return epscu;
            }
            set
            {
                epscu = value;
            }
        }

        public double CendStrain
        {
            get
            {
                return _CendStrain;
            }
            set
            {
                _CendStrain = value;
            }
        }

        public double CminStrain
        {
            get
            {
                return _CminStrain;
            }
            set
            {
                _CminStrain = value;
            }
        }
        public double CunloadSlope
        {
            get
            {
                return _CunloadSlope;
            }
            set
            {
                _CunloadSlope = value;
            }
        }
        public double Cstrain
        {
            get
            {
                return _Cstrain;
            }
            set
            {
                _Cstrain = value;
            }
        }
        public double Cstress
        {
            get
            {
                return _Cstress;
            }
            set
            {
                _Cstress = value;
            }
        }
        public double Ctangent
        {
            get
            {
                return _Ctangent;
            }
            set
            {
                _Ctangent = value;
            }
        }
        #endregion  Public Variables

        /// <summary>
        /// Inputs may have either sign; initialize turns them all negative and resets the state.
        /// </summary>
        public void Init(double fc, double epsc0, double fcu, double epscu)
        {
            Type = SpringTypeEnum.Concrete01;

            U = 0.0;
            F = 0.0;

            fpc = fc;
            this.epsc0 = epsc0;
            fpcu = fcu;
            this.epscu = epscu;
                     
            // Must run after the fields are set, since revertToStart builds the initial slope from
            // fpc and epsc0.
            initialize();
        }

        public void initialize()
        {
            // Forces compressive parameters negative. For example fc=30 and epsc0=0.002 become -30
            // and -0.002, so the initial slope 2*fpc/epsc0 = 30000 stays positive.
            if(fpc > 0)
                fpc = -fpc;

            if(epsc0 > 0.0)
                epsc0 = -epsc0;

            if(fpcu > 0)
                fpcu = -fpcu;

            if(epscu > 0.0)
                epscu = -epscu;

            revertToStart();
        }
        public SpringConcrete01()
            : base()
        {
            Type = SpringTypeEnum.Concrete01;

            U = 0.0;
            F = 0.0;
        }

        protected override double TrialStrain
        {
            get { return Tstrain; }
        }

        protected override double TrialStress
        {
            get { return Tstress; }
        }

        protected override double CommitStrain
        {
            get { return Cstrain; }
        }

        protected override double CommitStress
        {
            get { return Cstress; }
        }

        // send back the strain in material
        public override void Commit()
        {

            // A turned-off spring keeps its last committed state.
            if(!isOn) 
                return;

            // History values go first so that the next step's unload and reload branches start
            // from this state.
            _CminStrain = TminStrain;
            _CunloadSlope = TunloadSlope;
            _CendStrain = TendStrain;

            _Ctangent = Ttangent;
            _Cstress = Tstress;
            _Cstrain = Tstrain;

            F = Tstress;
            U = Tstrain;
            K_tang = Ttangent;
            Phase = TPhase;
    
        }

        // set the last saved commit values 
        public override void revertToStart()
        {
            // Initial tangent 2*fpc/epsc0, the slope of the parabola at zero strain. It divides by
            // zero if epsc0 is 0.
            double straini = 2.0 * fpc / epsc0;
  
            _CminStrain = 0.0;
            _CunloadSlope = straini;
            _CendStrain = 0.0;

            _Cstrain = 0.0;
            _Cstress = 0.0;
            _Ctangent = straini;

            K = _Ctangent;
            K_tang = _Ctangent;
            // Copies the fresh committed state into the trial state, so nothing from an earlier
            // trial remains.
            RevertToLastCommit();
        }

        // set the last commit to the current
        public override void RevertToLastCommit()
        {
            TminStrain = _CminStrain;
            TendStrain = _CendStrain;
            TunloadSlope = _CunloadSlope;

            Ttangent = _Ctangent;
            Tstress = _Cstress;
            Tstrain = _Cstrain;
            TPhase = Phase;
        }

        // determine the stress/strain point given a trial strain
        public override int setTrialStrain(double trialStrain)
        {
            if(!isOn) 
                return (0);

            // Each trial starts from the last commit, so repeated calls with different strains do
            // not build up.
            RevertToLastCommit();

            double strainI = (fpc * 2.0) / epsc0;       // tangent at zero stress/strain

            Tstrain = trialStrain;
            // No change from the committed strain keeps the committed stress and tangent.
            if(Math.Abs(Tstrain - Cstrain) < double.Epsilon) return (0);
            // Tension carries no stress and no stiffness.
            if(Tstrain > 0.0)
            {
                Tstress = 0.0;
                Ttangent = 0.0;
                return (0);
            }

            // set the trialStress and tangent to values on an unloading or reloading branch
            double unloadStress = Cstress + (TunloadSlope * Tstrain) - (TunloadSlope * Cstrain);
            // Loading further into compression: reload, but never exceed the unloading line
            // algebraically.
            if(Tstrain <= Cstrain)
            {
                TminStrain = CminStrain;    // reload, the strain is converging on the material stress/strain   
                TendStrain = CendStrain;    // it could also unload back to the original path
                reload();
                //set trialStress and Ttangent values on the unloading branch.  if they are
                //smaller (algebraically) than the reloading values, use the unloading
                if(unloadStress > Tstress)
                {
                    Tstress = unloadStress;
                    Ttangent = TunloadSlope;
                }
            }

            else
            {
                // Moving toward tension: follow the unloading line until it reaches zero stress,
                // then stay at zero.
                if(unloadStress <= 0.0)                 // no healing
                {
                    Tstress = unloadStress;             // continuing to unload along linear path
                    Ttangent = TunloadSlope;
                }
                else
                {
                    Tstress = 0.0;                      // crack is full healed
                    Ttangent = 0.0;
                }
            }

            return 0;
        }

        // reload onto either the envelope or the unload slope
        private void reload()
        {
            //  if                the strain is smaller (algebraically) than the last commit minStrain
            if(Tstrain <= TminStrain)
            {
                TminStrain = Tstrain;
                envelope();                 // load onto the envelope curve
                // Called after envelope because unload needs the envelope stress at TminStrain.
                unload();                   // set next unload branch, in anticipation
                return;
            }

            // or                  the strain in material is less than Ultimate Strain
            // load has increased, continue along the unloading path
            if(Tstrain <= TendStrain)
            {
                Ttangent = TunloadSlope;
                Tstress = Ttangent * (Tstrain - TendStrain);
            }
            else
            {
                Tstress = 0.0;              // crack is closed
                Ttangent = 0.0;
            }
        }

        // set values on the envelope based on trialStrain
        private void envelope()
        {
            // Strains are negative, so Tstrain > epsc0 means a strain smaller in size than the
            // peak strain. Example: at eRatio 0.5, stress = 0.75*fpc.
            if(Tstrain > epsc0)                                       // stress-strain on parabola
            {
                double eRatio = Tstrain / epsc0;
                Tstress = fpc * (2.0 * eRatio - eRatio * eRatio);
                double strainI = (2.0 * fpc) / epsc0;
                Ttangent = strainI * (1.0 - eRatio);
            }
            else if(Tstrain > epscu)                                  // stress-strain on straight linear crush line
            {
                // Straight line from (epsc0, fpc) to (epscu, fpcu).
                Ttangent = (fpc - fpcu) / (epsc0 - epscu);
                Tstress = fpc + Ttangent * (Tstrain - epsc0);
            }
            else                                                     // crush stress
            {
                Tstress = fpcu;
                Ttangent = 0.0;
            }
        }

        // compute unloading slope and stress/strain at zero stress
        private void unload()
        {
            // compute strain at which unloaded stress is zero
            double fraction = TminStrain;
            // The minimum strain used here is capped at epscu, so the end-strain formula stays
            // within the crushing range.
            if(fraction < epscu) fraction = epscu;

            double epsratio = fraction / epsc0;
            // Plastic strain ratio. Below epsratio 2 the quadratic 0.145r^2+0.13r is used; for
            // example r=1 gives 0.275, so TendStrain = 0.275*epsc0.
            double epsr = 0.707 * (epsratio - 2.0) + 0.834;
            if(epsratio < 2) epsr = 0.145 * epsratio * epsratio + 0.13 * epsratio;
            TendStrain = epsr * epsc0;

            // if stress at this last comitted strain has not reached maximum strength...
            // unloading modulus will be based on a linear path to zero stress at strain = 0.0
            double del = TminStrain - TendStrain;
            double strainI = (2.0 * fpc) / epsc0;       // tangent at zero stress/strain

            // Strain span the current stress would cover at the initial slope.
            double fmax = Tstress / strainI;

            // if fmax is not at end of unloading branch, recalc unloading slope based on zero stress
            // as strain value in material was not beyond fmax

            if(del > -double.Epsilon)
            {
                TunloadSlope = strainI;
                return;
            }

            // we're on a new unload path beyond Fmax
            // Determine Unloading Strain and Unloading Slope
            if(del <= fmax)
            {
                TendStrain = TminStrain - del;
                TunloadSlope = Tstress / del;
            }
            else
            {
                TendStrain = TminStrain - fmax;
                TunloadSlope = strainI;
            }
        }

        public override double GetDisplacement()
        {
            return Tstrain;
        }

        private double getInitialTangent()
        {
            return (2.0 * fpc / epsc0);             // strainI (= initial elastic region)
        }

        public override double GetForce()
        {
            return Tstress;
        }

        /// <summary>
        /// Clears the committed stress too, so after TurnOn the spring restarts from zero stress at
        /// its last committed strain.
        /// </summary>
        public override void TurnOff()
        {
            isOn = false;
            Tstress = 0.0;
            Cstress = 0.0;
            F = 0.0;
        }

        public override void TurnOn()
        {
            isOn = true;
        }
    }
}
