/*
 * Simulates a uniaxial concrete spring with compression negative. It has a parabolic, then
 * linearly softening, then constant compressive envelope, and reloading set by the most
 * compressive strain reached. In tension it rises to ft and softens with slope Ets. Each
 * setTrialStrain restores the committed state first, so trial stress sig and tangent e depend only
 * on the last commit and the new strain. Commit copies the trial values into the P fields and into
 * F, U and Phase; RevertToLastCommit discards them. Init normalises signs and seeds the initial
 * tangent before use.
 */
using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects.GeneratedObjects.Springs
{
    [Serializable]
    [Serialize("HiStrA.Objects.SpringConcrete02")]
    public class SpringConcrete02 : Spring
    {
        #region Private Variables
        /// <summary>
        /// Compressive envelope parameters; initialize makes all four non-positive, so the stress
        /// peaks at fc at strain epsc0 and stays at fcu beyond epscu.
        /// </summary>
        private double fc;
        private double epsc0;
        private double fcu;
        private double epscu;
        /// <summary>
        /// rat scales the initial tangent for the line through (epscu, fcu) used when reloading,
        /// and must not be 1 since setTrialStrain divides by 1 - rat; ft and Ets shape Tens_Envlp,
        /// with Ets kept non-negative.
        /// </summary>
        private double rat;
        private double ft;
        private double Ets;

        /// <summary>
        /// Committed history, written only by Commit and revertToStart and copied into the trial
        /// fields by RevertToLastCommit.
        /// </summary>
        private double ecminP;
        private double deptP;
        private double epsP;
        private double sigP;
        private double eP;

        /// <summary>
        /// Trial history: ecmin is the most compressive strain reached on the envelope, dept the
        /// largest tensile excursion measured from the zero-stress strain eps1.
        /// </summary>
        private double ecmin;
        private double dept;
        private double sig;
        private double eps;

        /// <summary>
        /// Strain limits: ur[0] on the tension side, kept non-negative, and ur[1] on the
        /// compression side, kept non-positive; any replacement array needs at least two elements.
        /// </summary>
        private double[] ur = new double[2];
        /// <summary>
        /// The trial tangent lives in the base K_tang field, so reading or setting e reads or
        /// changes K_tang directly.
        /// </summary>
        private double e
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
        #endregion  Private Variables

        #region Public Variables

        [Serialize("Fc")]
        public double Fc
        {
            get
            {
                return fc;
            }
            set
            {
                fc = value;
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

        [Serialize("Fcu")]
        public double Fcu
        {
            get
            {
                return fcu;
            }
            set
            {
                fcu = value;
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

        [Serialize("Rat")]
        public double Rat
        {
            get
            {
                return rat;
            }
            set
            {
                rat = value;
            }
        }

        [Serialize("Ft")]
        public double Ft
        {
            get
            {
                return ft;
            }
            set
            {
                ft = value;
            }
        }

        [Serialize("Ets1")]
        public double Ets1
        {
            get
            {
                return Ets;
            }
            set
            {
                Ets = value;
            }
        }

        public double EcminP
        {
            get
            {
                return ecminP;
            }
            set
            {
                ecminP = value;
            }
        }

        public double DeptP
        {
            get
            {
                return deptP;
            }
            set
            {
                deptP = value;
            }
        }

        public double EpsP
        {
            get
            {
                return epsP;
            }
            set
            {
                epsP = value;
            }
        }

        public double SigP
        {
            get
            {
                return sigP;
            }
            set
            {
                sigP = value;
            }
        }

        public double EP
        {
            get
            {
                return eP;
            }
            set
            {
                eP = value;
            }
        }

        /// <summary>
        /// ur1 and ur2 give each array slot its own Serialize name, Ur1 and Ur2, so the two limits
        /// are stored as scalars.
        /// </summary>
        [Serialize("Ur1")]
        private double ur1 //result of old Serializer
        {
            get
            {
                return ur[0];
            }
            set
            {
                ur[0] = value;
            }
        }

        [Serialize("Ur2")]
        private double ur2 //result of old Serializer
        {
            get
            {
                return ur[1];
            }
            set
            {
                ur[1] = value;
            }
        }
        
        public double[] Ur
        {
            get
            {
                return ur;
            }
            set
            {
                ur = value;
            }
        }     
        #endregion  Public Variables

        /// <summary>
        /// Parameters may be passed with either sign; initialize normalises them and then resets
        /// all state, so Init also clears any earlier history.
        /// </summary>
        public void Init(double fc, double epsc0, double fcu, double epscu, double rat, double ft, double Ets,
                         double Urt, double Urc)
        {
            Type           = SpringTypeEnum.Concrete02;

            U              = 0;
            F              = 0;
            ur[0]          = Urt;
            ur[1]          = Urc;

            this.fc     = fc;
            this.epsc0  = epsc0;
            this.fcu    = fcu;
            this.epscu  = epscu;
            this.rat    = rat;
            this.ft     = ft;
            this.Ets     = Ets;
              
            initialize();
        }

        public void initialize()
        {
            if(fc > 0.0)
                fc = -fc;

            if(epsc0 > 0.0)
                epsc0 = -epsc0;

            if(fcu > 0.0)
                fcu = -fcu;

            if(epscu > 0.0)
                epscu = -epscu;

            if(Ets < 0.0)
                Ets = -Ets;

            if(ur[0] < 0.0)
                ur[0] = -ur[0];

            if(ur[1] > 0.0)
                ur[1] = -ur[1];

            revertToStart();
        }

         /// <summary>
         /// Leaves every parameter zero, so until Init runs 2*fc/epsc0 would evaluate 0/0, which is
         /// NaN for doubles.
         /// </summary>
         public SpringConcrete02()
            : base()
        {
            Type = SpringTypeEnum.Concrete02;

            U = 0;
            F = 0;
        }

         protected override double CommitStrain
         {
             get { return epsP; }
         }

         protected override double CommitStress
         {
             get { return sigP; }
         }

         protected override double TrialStrain
         {
             get { return eps; }
         }

         protected override double TrialStress
         {
             get { return sig; }
         }

        // send back the strain in material
        public override void Commit()
        {
            if(!isOn) return;

            ecminP = ecmin;
            deptP = dept;
            eP = e;
            sigP = sig;
            epsP = eps;           

            F = sig;
            U = eps;
            K_tang = e;
            Phase = TPhase;

        }

        // set the last saved commit values 
        public override void revertToStart()
        {
            ecminP = 0.0;
            deptP = 0.0;
            // Initial modulus, the parabola's slope at zero strain: with fc = -30 and epsc0 =
            // -0.002 it is 2*(-30)/(-0.002) = 30000, positive because both inputs are negative.
            double strainI =2.0 * fc / epsc0;  // E modulo
            eP = strainI;
            epsP = 0.0;
            sigP = 0.0;

            K = eP;
            K_tang = eP;
            RevertToLastCommit();
        }

        // set the last commit to the current
        public override void RevertToLastCommit()
        {
            ecmin = ecminP;
            dept = deptP;
            e = eP;
            sig = sigP;
            eps = epsP;
            TPhase = Phase;
        }

        public override int setTrialStrain(double trialStrain)
        {
            if(!isOn) return (0);

            // Discards any earlier uncommitted trial, so repeated calls within one step all start
            // from the same committed point.
            RevertToLastCommit();

            

            double strainI = fc * 2.0 / epsc0;       // tangent at zero stress/strain

            eps = trialStrain;

            // Outside the ur limits stress drops to zero with a 1e-10 tangent and the phase is
            // marked; ecmin and dept are not touched, so the committed history still applies once
            // the strain comes back inside.
            if (trialStrain > ur[0])
            {
                //Set Crack Tensile Completely Open Condition and Set Tangent, e' = 0.    

                TPhase = PhaseEnum.NONLINEAR_tra;
                e = 1e-10;
                sig = 0.0;

                return (0);
            }

            else if (trialStrain < ur[1])
            {

                TPhase = PhaseEnum.NONLINEAR_com;
                e = 1e-10;
                sig = 0.0;

                return (0);
            }

            double deps = eps - epsP;                                  // strain increment

            // A strain more compressive than any reached before follows the envelope and becomes
            // the new ecmin.
            if(eps < ecmin)                                                        // on the envelope
            {
                double sigc, Ect;

                Compr_Envlp(eps, out sigc, out Ect);

                e= Ect;
                ecmin = eps;
                sig = sigc;
            }
            else
            {
                // epsn is where the line y = strainI*x meets the line through (epscu, fcu) with
                // slope rat*strainI, and Ecn1 is the stress there; Esec1 is the slope from that
                // point to the envelope point at ecmin.
                double epsn = (fcu - rat * strainI * epscu) / (strainI*(1.0 - rat));

                double Ecn1 = strainI * epsn;
                double sig_Ecn1, Ecn2;

                Compr_Envlp(ecmin, out sig_Ecn1, out Ecn2);

                double Esec1 = (sig_Ecn1 - Ecn1) / (ecmin - epsn);        // tangent along spline
                // eps1 is where that secant crosses zero stress. At the start ecmin is 0 and the
                // envelope stress there is 0, so Esec1 equals strainI and eps1 is 0.
                double eps1 = ecmin - sig_Ecn1 / Esec1;                      // strain at spline peak considering 'shift' to stress = 0

                if(eps <= eps1)                                          // between crack closure and spline peak
                {
                    double linsig = sig_Ecn1 + Esec1 * (eps - ecmin);
                    double parasig = Esec1 * 0.5 * (eps - eps1);

                    // Starts from an elastic step off the committed stress, then clamps it between
                    // the secant line linsig below and the half-slope line parasig above; the
                    // upper check runs second, so it wins if both apply.
                    sig = sigP + strainI * deps;     // stress linear elastic
                    e = strainI;

                    if(sig <= linsig)
                    {
                        sig = linsig;
                        e = Esec1;
                    }
                    if(sig >= parasig)
                    {
                        sig = parasig;
                        e = 0.5 * Esec1;
                    }
                }
                else                                                     // on the negative space of crack response
                {
                    double epst0 = eps1 + dept;                   // previous tensile turn strain

                    // Strain within the largest tensile excursion so far follows the secant from
                    // (eps1, 0) to the tension envelope point at dept, or uses the initial tangent
                    // if no tension has been reached.
                    if(eps <= epst0)                                    // on previous tensile branch, not returning to compressive strains
                    {
                        double sigmat, Ett;

                        Tens_Envlp(dept, out sigmat, out Ett);
                        e = Ett;                                        // update tangent

                        if(dept != 0.0)
                            e = sigmat / dept;
                        else
                            e = strainI;

                        sig = e * (eps - eps1);                  // update stress
                    }
                    else                                                    // passing into the tensile zone
                    {
                        // A new tensile maximum: read the tension envelope at the strain past eps1
                        // and remember that excursion in dept.
                        double eps2 = eps - eps1;

                        double sigt;
                        double Ett;
                        Tens_Envlp(eps2, out sigt, out Ett);

                        sig = sigt;
                        e = Ett;
                        dept = eps - eps1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the compressive envelope stress and tangent at epsc and, as a side effect, sets
        /// TPhase; this also happens when setTrialStrain evaluates it at ecmin.
        /// </summary>
        private void Compr_Envlp(double epsc, out double sigc, out double Ect)
        {
            double strainI = 2.0 * fc / epsc0;
            double epsilon = epsc / epsc0;

            // parabola
            if(epsc >= epsc0)
            {
                // At epsc = epsc0/2, epsilon is 0.5, giving 0.75*fc and tangent 0.5*strainI; at
                // epsc0 the stress is fc and the tangent 0.
                sigc = fc * epsilon * (2.0 - epsilon);
                Ect = strainI * (1.0 - epsilon);

                TPhase = PhaseEnum.PARABOLA;
            }
            else
            {
                TPhase = PhaseEnum.LINEAR_DESC;

                if(epsc > epscu)                                            // softening branch
                {
                    // Straight line from (epsc0, fc) to (epscu, fcu); beyond epscu the stress
                    // stays at fcu with a 1e-10 tangent.
                    sigc = (fcu - fc) * (epsc - epsc0) / (epscu - epsc0) + fc;
                    Ect = (fcu - fc) / (epscu - epsc0);
                    return;
                }

                sigc = fcu;                                                 // residual stress
                Ect = 1.0e-10;
            }
        }

        /// <summary>
        /// Tension envelope in strain measured from eps1: linear up to epstn1 = ft/strainI, then
        /// slope -Ets down to zero at epstn2 = epstn1 + ft/Ets. With ft = 3, strainI = 30000 and
        /// Ets = 3000, epstn1 = 0.0001 and epstn2 = 0.0011, where 3 - 3000*0.001 = 0.
        /// </summary>
        private void Tens_Envlp(double epsc, out double sigc, out double Ect)
        {
            double strainI = getInitialTangent();
            double epstn1 = ft / strainI;
            double epstn2 = ft * (1.0 / Ets + 1.0 / strainI);

            if(epsc <= epstn1)
            {
                sigc = epsc * strainI;
                Ect = strainI;
                return;
            }

            if(epsc <= epstn2)
            {
                Ect = -Ets;
                sigc = ft - Ets * (epsc - epstn1);
                return;
            }

            Ect = 1.0e-10;
            sigc = 0.0;
        }

        public override void TurnOff()
        {
            // Zeroes only the trial and base stress; committed sigP is kept, so a later
            // RevertToLastCommit restores the committed stress.
            isOn = false;
            sig = 0.0;
            F = 0.0;
        }

        public override void TurnOn()
        {
            isOn = true;
        }

        #region State Determination

        public override double GetDisplacement()
        {
            return eps;
        }

        #endregion


        private double getInitialTangent()
        {
            return (2.0 * fc / epsc0);             // strainI (= initial elastic region)
        }

        #region Response Determination

        public override double GetForce()
        {
            return sig;
        }

        #endregion

    }
}
