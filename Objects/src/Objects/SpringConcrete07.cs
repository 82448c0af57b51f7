/*
 * Models a hysteretic spring with a three-branch moment–rotation backbone on each side, pinched
 * reloading, unloading stiffness that drops with ductility, and damage that pushes the reload
 * target further out after each reversal. State is held twice, as trial (T-prefixed) and committed
 * (C-prefixed) copies. setTrialStrain always restarts from the committed copy through
 * RevertToLastCommit, then either follows the envelope functions or hands off to positiveIncrement
 * or negativeIncrement. Commit promotes trial to committed and mirrors it into the base F, U and
 * K_tang, while revertToStart wipes all history. The backbone constructor runs Set, which derives
 * branch slopes in setEnvelope before resetting state; the other constructor fills the two-slot
 * yield arrays read by SetInitial, GetUp and GetUpOverUr.
 */
using System;
using TeltaZo;
namespace Objects
{
    /// <summary>
    /// Classe per molle non lineari isteretiche
    /// </summary>
    [Serializable()]
    [Serialize("HiStrA.Objects.SpringConcrete07", null, true, Int32.MaxValue, false, 0, false, false, false)]
    public class SpringConcrete07 : Spring
    {
        #region proprietà specifiche
        /// <summary>
        /// Each two-slot array here uses index 0 for the positive side and index 1 for the negative
        /// side, as GetUp selects by the sign of U. Umax also backs CrotMax and CrotMin, so
        /// assigning a new array replaces the committed rotation extremes.
        /// </summary>
        public double[] Umax
        {
            get { return _umax; }
            set { _umax = value; }
        }
        public double[] Uy_corr
        {
            get { return _uy_corr; }
            set { _uy_corr = value; }
        }
        public double[] Fy
        {
            get { return _fy; }
            set { _fy = value; }
        }
        public double[] Ur
        {
            get { return _ur; }
            set { _ur = value; }
        }
        public double[] Kt
        {
            get { return _kt; }
            set { _kt = value; }
        }
        public double[] Alfau
        {
            get { return _alfau; }
            set { _alfau = value; }
        }
        public double[] Alfar
        {
            get { return _alfar; }
            set { _alfar = value; }
        }
        #endregion


        #region variabili
        /// <summary>
        /// Pinching parameters. The X value places the pinch rotation between the zero-stress
        /// rotation and rot_p, and the Y value scales the target envelope stress at that point; the
        /// p pair is read by positiveIncrement and the n pair by negativeIncrement.
        /// </summary>
        private double _pinchXp;
        private double _pinchYp;
        private double _pinchXn;
        private double _pinchYn;
        /// <summary>
        /// Damage factors read on load reversal: damfc1 weights the ductility reached on the side
        /// being left, damfc2 weights dissipated energy over _energyA, and their sum enlarges the
        /// reload target rotation on the opposite side.
        /// </summary>
        private double _damfc1p;
        private double _damfc1n;
        private double _damfc2p;
        private double _damfc2n;
        /// <summary>
        /// Exponents of the ductility term that divides the unloading stiffness in
        /// positiveIncrement and negativeIncrement.
        /// </summary>
        private double _betap;
        private double _betan;
        /// <summary>
        /// Trial extremes of rotation reached, and the trial rotations where unloading from the
        /// negative (Nu) or positive (Pu) side reaches zero stress.
        /// </summary>
        private double _TrotMax, _TrotMin;
        private double _TrotPu, _TrotNu;
        private double _TenergyD;
        /// <summary>
        /// 0 until the first nonzero move, then 1 while loading in the positive direction and 2
        /// while loading in the negative direction.
        /// </summary>
        private int _TloadIndicator;
        public double Ttangent { get; set; } = 0;
        private double _Tstress;
        private double _Tstrain;
        private double _CrotPu, _CrotNu;
        private int _CloadIndicator;
        /// <summary>
        /// Committed tangent with no field of its own: it reads and writes the base K_tang.
        /// </summary>
        public double Ctangent
        {
            get { return K_tang; }
            set { K_tang = value; }
        }
        private double _Cstress;
        private double _Cstrain;
        private double _mom1p;
        private double _rot1p;
        private double _mom2p;
        private double _rot2p;
        private double _mom3p;
        private double _rot3p;
        private double _mom1n;
        private double _rot1n;
        private double _mom2n;
        private double _rot2n;
        private double _mom3n;
        private double _rot3n;
        /// <summary>
        /// Branch slopes filled by setEnvelope; Eup and Eun are the largest slope on each side and
        /// serve as the undamaged unloading stiffness.
        /// </summary>
        private double _E1p;
        private double _E1n;
        private double _E2p;
        private double _E2n;
        private double _E3p;
        private double _E3n;
        private double _Eup;
        private double _Eun;
        /// <summary>
        /// Total area under both backbones, set in Set; it normalises dissipated energy in the
        /// damage term.
        /// </summary>
        private double _energyA;
        private double Kstrain;
        private double[] _umax = new double[2];
        private double[] _uy_corr = new double[2];
        private double[] _fy = new double[2];
        private double[] _ur = new double[2];
        private double[] _kt = new double[2];
        private double[] _alfau = new double[2];
        private double[] _alfar = new double[2];
        /// <summary>
        /// Committed dissipated energy, accumulated by the trapezoid rule in setTrialStrain and
        /// promoted in Commit.
        /// </summary>
        public double CenergyD;
        public double PinchXp
        {
            get { return _pinchXp; }
            set { _pinchXp = value; }
        }
        public double PinchYp
        {
            get { return _pinchYp; }
            set { _pinchYp = value; }
        }
        public double PinchXn
        {
            get { return _pinchXn; }
            set { _pinchXn = value; }
        }
        public double PinchYn
        {
            get { return _pinchYn; }
            set { _pinchYn = value; }
        }
        public double Damfc1p
        {
            get { return _damfc1p; }
            set { _damfc1p = value; }
        }
        public double Damfc2p
        {
            get { return _damfc2p; }
            set { _damfc2p = value; }
        }
        public double Damfc1n
        {
            get { return _damfc1n; }
            set { _damfc1n = value; }
        }
        public double Damfc2n
        {
            get { return _damfc2n; }
            set { _damfc2n = value; }
        }
        public double Betap
        {
            get { return _betap; }
            set { _betap = value; }
        }
        public double Betan
        {
            get { return _betan; }
            set { _betan = value; }
        }
        public double TrotMax
        {
            get { return _TrotMax; }
            set { _TrotMax = value; }
        }
        public double TrotMin
        {
            get { return _TrotMin; }
            set { _TrotMin = value; }
        }
        public double TrotPu
        {
            get { return _TrotPu; }
            set { _TrotPu = value; }
        }
        public double TrotNu
        {
            get { return _TrotNu; }
            set { _TrotNu = value; }
        }
        public double TenergyD
        {
            get { return _TenergyD; }
            set { _TenergyD = value; }
        }
        public int TloadIndicator
        {
            get { return _TloadIndicator; }
            set { _TloadIndicator = value; }
        }
        public double Tstress
        {
            get { return _Tstress; }
            set { _Tstress = value; }
        }
        public double Tstrain
        {
            get { return _Tstrain; }
            set { _Tstrain = value; }
        }
        /// <summary>
        /// Committed positive extreme kept in Umax[0] rather than in a field of its own; CrotMin
        /// below uses Umax[1].
        /// </summary>
        public double CrotMax
        {
            get { return Umax[0]; }
            set { Umax[0] = value; }
        }
        public double CrotMin
        {
            get { return Umax[1]; }
            set { Umax[1] = value; }
        }
        public double CrotPu
        {
            get { return _CrotPu; }
            set { _CrotPu = value; }
        }
        public double CrotNu
        {
            get { return _CrotNu; }
            set { _CrotNu = value; }
        }
        public int CloadIndicator
        {
            get { return _CloadIndicator; }
            set { _CloadIndicator = value; }
        }
        public double Cstress
        {
            get { return _Cstress; }
            set { _Cstress = value; }
        }
        public double Cstrain
        {
            get { return _Cstrain; }
            set { _Cstrain = value; }
        }
        public double Rot1p
        {
            get { return _rot1p; }
            set { _rot1p = value; }
        }
        public double Mom1p
        {
            get { return _mom1p; }
            set { _mom1p = value; }
        }
        public double Rot2p
        {
            get { return _rot2p; }
            set { _rot2p = value; }
        }
        public double Mom2p
        {
            get { return _mom2p; }
            set { _mom2p = value; }
        }
        public double Rot3p
        {
            get { return _rot3p; }
            set { _rot3p = value; }
        }
        public double Mom3p
        {
            get { return _mom3p; }
            set { _mom3p = value; }
        }
        public double Mom1n
        {
            get { return _mom1n; }
            set { _mom1n = value; }
        }
        public double Rot1n
        {
            get { return _rot1n; }
            set { _rot1n = value; }
        }
        public double Rot2n
        {
            get { return _rot2n; }
            set { _rot2n = value; }
        }
        public double Mom2n
        {
            get { return _mom2n; }
            set { _mom2n = value; }
        }
        public double Rot3n
        {
            get { return _rot3n; }
            set { _rot3n = value; }
        }
        public double Mom3n
        {
            get { return _mom3n; }
            set { _mom3n = value; }
        }
        public double E1n
        {
            get { return _E1n; }
            set { _E1n = value; }
        }
        public double E1p
        {
            get { return _E1p; }
            set { _E1p = value; }
        }
        public double E2n
        {
            get { return _E2n; }
            set { _E2n = value; }
        }
        public double E2p
        {
            get { return _E2p; }
            set { _E2p = value; }
        }
        public double E3n
        {
            get { return _E3n; }
            set { _E3n = value; }
        }
        public double E3p
        {
            get { return _E3p; }
            set { _E3p = value; }
        }
        public double Eun
        {
            get { return _Eun; }
            set { _Eun = value; }
        }
        public double Eup
        {
            get { return _Eup; }
            set { _Eup = value; }
        }
        public double EnergyA
        {
            get { return _energyA; }
            set { _energyA = value; }
        }
        /// <summary>
        /// The four overrides expose the trial and committed pairs to the base Spring class.
        /// </summary>
        protected override double TrialStrain
        {
            get { return _Tstrain; }
        }
        protected override double TrialStress
        {
            get { return _Tstress; }
        }
        protected override double CommitStrain
        {
            get { return _Cstrain; }
        }
        protected override double CommitStress
        {
            get { return _Cstress; }
        }
        #endregion
        /// <summary>
        /// Sets the spring type and zeroes the base displacement and force; both constructors call
        /// it first.
        /// </summary>
        public void Init()
        {
            Type = UtilityLibrary.Tipi.SpringTypeEnum.ConcreteMaterial;
            U = 0;
            F = 0;
        }
        //specifico sulla base del costruttore
        public SpringConcrete07()
        {
            Init();
        }
        /// <summary>
        /// Fills the yield-type arrays only; the backbone fields used by setTrialStrain stay at
        /// zero with this constructor.
        /// </summary>
        public SpringConcrete07(double k, double kt_1, double kt_2, double Fy_1, double Fy_2, double Ur_1, double Ur_2, double alfa_r_1, double alfa_r_2, double alfa_u_1, double alfa_u_2)
        {
            Init();
            K = k;
            Fy[0] = Fy_1;
            Fy[1] = Fy_2;
            Ur[0] = Ur_1;
            Ur[1] = Ur_2;
            Alfar[0] = alfa_r_1;
            Alfar[1] = alfa_r_2;
            Alfau[0] = alfa_u_1;
            Alfau[1] = alfa_u_2;
            Kt[0] = kt_1;
            Kt[1] = kt_2;
            //evito problemi numerici di accuratezza nel calcolo degli energetici
            if (Ur[0] < Fy[0] / K)
            {
                // Lifts Ur[0] to at least the elastic limit Fy[0]/K; for example Fy[0]=100,
                // K=10000, Ur[0]=0.005 becomes 0.01.
                Ur[0] = Fy[0] / K;
            }

            if (Ur[1] > Fy[1] / K)
            {
                // Mirror bound on the negative side: Ur[1] is kept no greater than Fy[1]/K.
                Ur[1] = Fy[1] / K;
            }
        }
        /// <summary>
        /// Backbone constructor: three moment–rotation points per side plus pinching, damage and
        /// beta parameters, all passed on to Set.
        /// </summary>
        public SpringConcrete07(double m1p, double r1p, double m2p,
                       double r2p, double m3p, double r3p,
                       double m1n, double r1n, double m2n, double r2n,
                       double m3n, double r3n, double pinchXp, double pinchYp,
                       double pinchXn, double pinchYn, double d1p, double d2p, double d1n,
                       double d2n, double Betap, double Betan)
        {
            Init();
            Set(m1p, r1p, m2p, r2p, m3p, r3p, m1n, r1n, m2n, r2n,
                       m3n, r3n, pinchXp, pinchYp, pinchXn, pinchYn, d1p, d2p, d1n,
                       d2n, Betap, Betan);
        }
        /// <summary>
        /// Stores the backbone and hysteresis parameters, checks the point order, computes
        /// _energyA, derives slopes and resets history.
        /// </summary>
        private void Set(double m1p, double r1p, double m2p,
                        double r2p, double m3p, double r3p,
                        double m1n, double r1n, double m2n, double r2n,
                        double m3n, double r3n, double pinchXp, double pinchYp,
                        double pinchXn, double pinchYn, double d1p, double d2p, double d1n,
                        double d2n, double Betap, double Betan)
        {
            _pinchXp = pinchXp;
            _pinchYp = pinchYp;
            _pinchXn = pinchXn; _pinchYn = pinchYn; _damfc1p = d1p;
            _damfc2p = d2p;
            _damfc1n = d1n;
            _damfc2n = d2n;
            _betap = Betap;
            _betan = Betan;
            _mom1p = m1p; _rot1p = r1p; _mom2p = m2p;
            _rot2p = r2p;
            _mom3p = m3p;
            _rot3p = r3p;
            _mom1n = m1n;
            _rot1n = r1n;
            _mom2n = m2n;
            _rot2n = r2n;
            _mom3n = m3n;
            _rot3n = r3n;
            // Positive rotations must rise strictly from above zero and negative ones fall
            // strictly from below zero; a violation is only logged and setup goes on.
            bool err = false;
            if (_rot1p <= 0.0) err = true;
            if (_rot2p <= _rot1p) err = true;
            if (_rot3p <= _rot2p) err = true;
            if (_rot1n >= 0.0) err = true;
            if (_rot2n >= _rot1n) err = true;
            if (_rot3n >= _rot2n) err = true;
            if (err)
            {
                EventLoggerAndDebug.Logger.Log("HystereticMaterial::HystereticMaterial -- input backbone is not unique (one-to-one)", EventLoggerAndDebug.DebugLevel.Error);
            }
            // Trapezoid areas under both backbones, with zero as the start. For example
            // rot1p=0.01, mom1p=100, rot2p=0.03, mom2p=120 gives 0.5·(1 + 4.4) = 2.7 from the
            // first two positive segments; the negative terms are positive because their rotations
            // and moments are both negative.
            _energyA = 0.5 * (_rot1p * _mom1p + (_rot2p - _rot1p) * (_mom2p + _mom1p)
                         + (_rot3p - _rot2p) * (_mom3p + _mom2p)
                         + _rot1n * _mom1n + (_rot2n - _rot1n) * (_mom2n + _mom1n)
                         + (_rot3n - _rot2n) * (_mom3n + _mom2n));
            // setEnvelope must run first because revertToStart reads _E1p; RevertToLastCommit then
            // copies the zeroed committed state into the trial copy.
            setEnvelope();
            revertToStart();
            RevertToLastCommit();
        }
        /// <summary>
        /// Clears the committed history, zeroes trial stress and strain, and restores the initial
        /// tangent _E1p; trial extremes are left for RevertToLastCommit to copy.
        /// </summary>
        public override void revertToStart()
        {
            //internal history variable
            CrotMax = 0.0; CrotMin = 0.0; _CrotPu = 0.0; _CrotNu = 0.0;
            CenergyD = 0.0;
            _CloadIndicator = 0;
            Cstress = 0.0; Cstrain = 0.0;
            _Tstrain = 0.0; _Tstress = 0.0;
            Ttangent = _E1p;
            Ctangent = _E1p;

            //committed history variables
            Phase = UtilityLibrary.Tipi.PhaseEnum.FirstSlope; TPhase = UtilityLibrary.Tipi.PhaseEnum.FirstSlope;

            // Pushes the zeroed state into the base force and displacement.
            F = Cstress; U = Tstrain;
        }
        /// <summary>
        /// Copies every committed value into its trial counterpart, so a trial step always starts
        /// from the last accepted state.
        /// </summary>
        public override void RevertToLastCommit()
        {
            //committed history variables
            _TrotMax = CrotMax; _TrotMin = CrotMin; _TrotPu = _CrotPu; _TrotNu = _CrotNu;
            _TenergyD = CenergyD;
            _TloadIndicator = _CloadIndicator;
            _Tstress = Cstress;
            _Tstrain = Cstrain;
            TPhase = Phase;
            Ttangent = Ctangent;
        }
        /// <summary>
        /// Takes the committed stress and strain from the base F and U, then copies them into the
        /// trial state; extremes and energy are left as committed.
        /// </summary>
        public override void SetLastCommit()
        {
            Cstress = F;
            Cstrain = U;
            //committed history variables
            RevertToLastCommit();
        }
        /// <summary>
        /// Does nothing while the spring is off, so a step computed after TurnOff is never
        /// accepted.
        /// </summary>
        public override void Commit()
        {
            if (!isOn)
                return;
            CrotMax = _TrotMax; CrotMin = _TrotMin; _CrotPu = _TrotPu; _CrotNu = _TrotNu;
            CenergyD = _TenergyD;
            _CloadIndicator = _TloadIndicator;
            Cstress = _Tstress;
            Cstrain = _Tstrain;
            F = Cstress;
            U = Tstrain;
           // K_tang and Ctangent share one storage slot, so both assignments store the same trial
           // tangent.
           K_tang = Ttangent; Ctangent = Ttangent;
            Phase = TPhase;
        }
        public override double GetForce()
        {
            return _Tstress;
        }
        /// <summary>
        /// Change of stress in the current trial relative to the last commit.
        /// </summary>
        public override double GetIncrForce()
        {
            return _Tstress - _Cstress;
        }
        public override double GetDisplacement()
        {
            return _Tstrain;
        }
        /// <summary>
        /// Computes trial stress and tangent for a total strain; the return value is always 0.
        /// </summary>
        public override int setTrialStrain(double strain)
        {
            if (!isOn)
                return 0;
            // Before any load has been applied, a zero strain changes nothing, so the call returns
            // early.
            if (_TloadIndicator == 0 && strain == 0.0)
                return 0;
            // Restarting from committed values makes repeated calls within one step independent of
            // each other.
            RevertToLastCommit();//ripristina valori di trial
         
            _Tstrain = strain;
            double dStrain;
            // The increment is measured from the committed strain, not from the previous trial
            // strain.
            dStrain = _Tstrain - Cstrain;

            // The first move fixes the load direction; a zero increment counts as positive.
            if (_TloadIndicator == 0)//e' la prima deformata elastica
            {
                if (dStrain < 0.0)
                    _TloadIndicator = 2;
                else
                    _TloadIndicator = 1;
            }
            //scarico/ricarico precedente al primo rottameto
            if (Phase == UtilityLibrary.Tipi.PhaseEnum.FirstCrushing || Phase == UtilityLibrary.Tipi.PhaseEnum.NegativeCrushing || Phase == UtilityLibrary.Tipi.PhaseEnum.PositiveCrushing)
            {
                // In a crushing phase the stress and tangent start at zero and only the extremes
                // move; the branches below can still overwrite these values.
                _Tstress = 0.0;
                Ttangent = 0.0;
                if (_Tstrain >= CrotMax)
                {
                    _TrotMax = _Tstrain;
                }
                else
                    if (_Tstrain <= CrotMin)
                {
                    _TrotMin = _Tstrain;
                }
            }
            // A strain past the committed extreme lies on the backbone, so envelope stress and
            // tangent are used and the extreme advances; the tangent call also sets TPhase.
            if (_Tstrain >= CrotMax)
            {
                _TrotMax = _Tstrain;
                Ttangent = posEnvlpTangent(_Tstrain);
                _Tstress = posEnvlpStress(_Tstrain);
                _TloadIndicator = 1;
            }
            else
            if (_Tstrain <= CrotMin)
            {
                _TrotMin = _Tstrain;
                Ttangent = negEnvlpTangent(_Tstrain);
                _Tstress = negEnvlpStress(_Tstrain);
                _TloadIndicator = 2;
            }
            else
            {
                // Inside the committed range the increment's sign picks the path, and TPhase is
                // labelled from the sign of the starting stress, normally the committed one.
                if (dStrain < 0.0)
                {
                    if (_Tstress > 0.0)
                    { TPhase = UtilityLibrary.Tipi.PhaseEnum.Unload_t; }
                    else
                    { TPhase = UtilityLibrary.Tipi.PhaseEnum.Reload_t; }

                    negativeIncrement(dStrain);
                }
                else if (dStrain > 0.0)
                {
                    if (_Tstress > 0.0) { TPhase = UtilityLibrary.Tipi.PhaseEnum.Reload_c; }
                    else
                    { TPhase = UtilityLibrary.Tipi.PhaseEnum.Unload_c; }
                    positiveIncrement(dStrain);
                }
            }

            // Dissipated energy by the trapezoid rule: Cstress=10, Tstress=20, dStrain=0.01 adds
            // 0.15 to CenergyD.
            _TenergyD = CenergyD + 0.5 * (Cstress + _Tstress) * dStrain;
            return 0;
        }
        /// <summary>
        /// Trial step with a positive increment inside the committed range: unloading from the
        /// negative side, a zero-stress gap, pinched reloading, then a line toward the damaged
        /// positive target.
        /// </summary>
        private void positiveIncrement(double dStrain)
        {
            // Negative-side ductility raised to _betan. Above 1, the factor becomes envelope
            // stress over mom1n divided by that power; CrotMin=-0.02, rot1n=-0.01, betan=0.5 gives
            // 1.414, and an envelope stress of 1.2·mom1n makes the factor 0.849. At or below 1 the
            // stiffness stays undegraded.
            double ratio = System.Math.Pow(CrotMin / _rot1n, _betan);
            if (ratio > 1.0)
                ratio = negEnvlpStress(CrotMin) / _mom1n / ratio;
            else
                ratio = 1.0;
            double kunload_n = _Eun * ratio;

            // Same degradation factor for the positive side, used for reloading and for rot_p.
            double ratio1 = System.Math.Pow(CrotMax / _rot1p, _betap);
            if (ratio1 > 1.0)
                ratio1 = posEnvlpStress(CrotMax) / _mom1p / ratio1;
            else
                ratio1 = 1.0;
            double kunload_p = _Eup * ratio1;

            // Reversal from negative loading. History changes only if the committed stress was
            // still zero or negative.
            if (_TloadIndicator == 2) //load reversal from negative loading
            {
                _TloadIndicator = 1;//white loading is now in progress
                if (Cstress <= 0.0) //we had been unloading
                {
                    // Rotation where unloading from the committed point meets zero stress:
                    // Cstrain=-0.02, Cstress=-50, kunload_n=5000 gives -0.01.
                    _TrotNu = Cstrain - Cstress / kunload_n;
                    if (negEnvlpStress(CrotMin) == 0)
                        _TrotNu = 0;//se non c'è più rigidezza addio
                    //dissipated energy including that for unloading to zero
                    double Cden = CenergyD - 0.5 * Cstress / kunload_n * Cstress;
                    // If ratio is 0, kunload_n is 0 and the recoverable-energy term above divides
                    // by zero, so the committed energy is taken as is.
                    if (ratio == 0)
                        Cden = CenergyD;
                    double Kdam = 0;
                    // Damage grows only once the negative side went past its first point. For
                    // example, damfc1p=0.1, CrotMin=-0.03 and rot1n=-0.01 give 0.1·2 = 0.2, plus
                    // the energy term.
                    if (CrotMin < _rot1n)
                    {
                        Kdam = _damfc2p * Cden / _energyA;
                        Kdam = Kdam + _damfc1p * (CrotMin - _rot1n) / _rot1n;
                    }
                    // The positive target rotation grows by the damage fraction, so reloading aims
                    // at a further backbone point.
                    _TrotMax = CrotMax * (1.0 + Kdam);
                }
            }
            _TloadIndicator = 1;//now we are loading positive for sure

            // The target never falls below the end of the first positive branch.
            _TrotMax = (_TrotMax > _rot1p) ? _TrotMax : _rot1p;//Limit Damagerot2

            // ekp is the backbone stress at the target, erun is where the negative backbone
            // descends to zero (double.MinValue if it never does), and the larger of erun and
            // _TrotNu starts reloading.
            double ekp = posEnvlpStress(_TrotMax);//backbone quando è finita da scaricare
            double erun = negEnvlpRotlim(CrotMin);// spostamento a taglio nullo quando ho lo scarico dall'altra parte
            double TrotNunew = (erun > _TrotNu) ? erun : _TrotNu;

            // rot_p is where a line of slope kunload_p through the target reaches pinchYp·ekp;
            // with no positive stiffness left it is the target itself.
            double rot_p = _TrotMax - (1.0 - _pinchYp) * ekp / kunload_p;
            if (ratio1 == 0)
                rot_p = _TrotMax;
            // For example TrotNunew=-0.01, rot_p=0.02 and pinchXp=0.5 put the pinch point at
            // 0.005.
            double rot_i = TrotNunew + (rot_p - TrotNunew) * _pinchXp;//valore dello spostamento quando ricarichiamo che pinchizza

            // Still unloading along the degraded negative slope; stress is capped at zero so this
            // segment never turns positive.
            if (_Tstrain <= _TrotNu)//ancora nello scarico
            {

                Ttangent = _Eun * ratio;
                _Tstress = Cstress + Ttangent * dStrain;//di quanto cambia lo stress
                if (_Tstress >= 0)
                {
                    _Tstress = 0.0;
                }
            }
            else
            {
                // Between the zero-stress rotation and the pinch point: zero stress up to
                // TrotNunew, then the pinching line.
                if (_Tstrain > _TrotNu && _Tstrain < rot_i)
                {
                    if (_Tstrain <= TrotNunew)//we are in tail of negative envelope with reversal plastic
                    {
                        _Tstress = 0.0;
                    }
                    else//we are on pinching slope
                    {
                        // The pinching line runs from (TrotNunew, 0) to (rot_i, pinchYp·ekp);
                        // taking the lower of it and the elastic line from the committed point
                        // keeps stress under both.
                        Ttangent = ekp * _pinchYp / (rot_i - TrotNunew);
                        double sig1 = Cstress + _Eup * ratio1 * dStrain;
                        double sig2 = (_Tstrain - TrotNunew) * Ttangent;
                        if (sig1 < sig2)
                        {
                            _Tstress = sig1;
                            Ttangent = _Eup * ratio1;//invslope
                        }
                        else
                        {
                            _Tstress = sig2;//poca prob che uno scarico vada qui è prob se ho fatto uno scarico e aumento la rotazione torno sulla backbone
                        }

                    }
                }
                else
                {
                    // Past the pinch point the line runs from (rot_i, pinchYp·ekp) to (_TrotMax,
                    // ekp), again limited by the elastic line.
                    Ttangent = (1.0 - _pinchYp) * ekp / (_TrotMax - rot_i);
                    double sig1 = Cstress + _Eup * ratio1 * dStrain;
                    double sig2 = _pinchYp * ekp + (_Tstrain - rot_i) * Ttangent;

                    if (sig1 < sig2)
                    {
                        _Tstress = sig1;
                        Ttangent = _Eup * ratio1;//invslope
                    }
                    else
                    {
                        _Tstress = sig2;
                    }
                    // If this step crossed _TrotNu from below, stress is rebuilt in two parts:
                    // unloading to _TrotNu, then the current slope from there, replacing the value
                    // chosen above.
                    if (_Cstrain < _TrotNu && _Tstrain > _TrotNu)//we reversed from negative to positive with plastic rotation               
                    {
                        Ttangent = _Eun * ratio;
                        _Tstress = Cstress + Ttangent * (_TrotNu - _Cstrain);//back at 0 negative stress!
                        Ttangent = (1.0 - _pinchYp) * ekp / (_TrotMax - rot_i);
                        _Tstress += Ttangent * (_Tstrain - _TrotNu);
                    }

                }
            }

        }

        /// <summary>
        /// Mirror of positiveIncrement for a negative increment, with signs and comparisons
        /// reversed and the n-side parameters used for the target.
        /// </summary>
        private void negativeIncrement(double dStrain)
        {
            double ratio = System.Math.Pow(CrotMin / _rot1n, _betan);
            if (ratio > 1.0)
                ratio = negEnvlpStress(CrotMin) / _mom1n / ratio;
            else
                ratio = 1.0;
            double kunload_n = _Eun * ratio;
            double ratio1 = System.Math.Pow(CrotMax / _rot1p, _betap);
            if (ratio1 > 1.0)
                ratio1 = posEnvlpStress(CrotMax) / _mom1p / ratio1;
            else
                ratio1 = 1.0;
            double kunload_p = _Eup * ratio1;

            if (_TloadIndicator == 1) //load reversal from positive loading
            {
                _TloadIndicator = 2;//white loading is now in progress
                if (Cstress >= 0.0) //we had been unloading
                {
                    // Rotation where unloading from the committed positive point meets zero
                    // stress; it is forced to 0 when the positive envelope has no stress left.
                    _TrotPu = Cstrain - Cstress / kunload_p;
                    if (posEnvlpStress(CrotMax) == 0)
                        _TrotPu = 0;//se non c'è più rigidezza addio
                    //dissipated energy including that for unloading to zero
                    double Cden = CenergyD - 0.5 * Cstress / kunload_p * Cstress;
                    if (ratio1 == 0)
                        Cden = CenergyD;
                    double Kdam = 0;
                    if (CrotMax > _rot1p)
                    {
                        Kdam = _damfc2n * Cden / _energyA;
                        Kdam = Kdam + _damfc1n * (CrotMax - _rot1p) / _rot1p;
                    }
                    // The negative target rotation is scaled outward by the damage fraction
                    // computed from positive-side ductility and energy.
                    _TrotMin = CrotMin * (1.0 + Kdam);
                }
            }
            _TloadIndicator = 2;//now we are loading negative for sure compute rotations

            // The target is never less negative than the end of the first negative branch.
            _TrotMin = (_TrotMin < _rot1n) ? _TrotMin : _rot1n;//Limit Damagerot2         

            double ekn = negEnvlpStress(_TrotMin);//backbone quando è finita da scaricare
            double erup = posEnvlpRotlim(CrotMax);// spostamento a taglio nullo quando ho lo scarico dall'altra parte

            // erup is double.MaxValue when the positive backbone never descends to zero, so the
            // smaller value picks _TrotPu then.
            double TrotPunew = (erup < _TrotPu) ? erup : _TrotPu;
            double rot_n = _TrotMin - (1.0 - _pinchYn) * ekn / kunload_n;
            if (ratio == 0)
                rot_n = _TrotMin;
            double rot_i = TrotPunew + (rot_n - TrotPunew) * _pinchXn;//valore dello spostamento quando ricarichiamo che pinchizza

            // Still unloading along the degraded positive slope; stress is floored at zero.
            if (_Tstrain >= _TrotPu)//ancora nello scarico
            {

                Ttangent = _Eup * ratio1;
                _Tstress = Cstress + Ttangent * dStrain;//di quanto cambia lo stress

                if (_Tstress <= 0.0)
                {
                    _Tstress = 0.0;
                }
            }
            else
            {
                // Between the zero-stress rotation and the pinch point: zero stress down to
                // TrotPunew, then the pinching line.
                if (_Tstrain <= _TrotPu && _Tstrain > rot_i)
                {
                    if (_Tstrain >= TrotPunew)//we are in tail of positive envelope with reversal plastic
                    {
                        _Tstress = 0.0;
                    }
                    else//we are on pinching slope
                    {
                        Ttangent = ekn * _pinchYn / (rot_i - TrotPunew);
                        double sig1 = Cstress + _Eun * ratio * dStrain;
                        double sig2 = (_Tstrain - TrotPunew) * Ttangent;

                        // Stresses are negative here, so the greater value is the one nearer zero,
                        // mirroring the min on the positive side.
                        if (sig1 > sig2)
                        {
                            _Tstress = sig1;
                            Ttangent = _Eun * ratio;//invslope
                        }
                        else
                        {
                            _Tstress = sig2; //poca prob che uno scarico vada qui è prob se ho fatto uno scarico e aumento la rotazione torno sulla backbone
                        }

                    }
                }
                else //riparto dalla back bone
                {
                    // Past the pinch point the line runs from (rot_i, pinchYn·ekn) to (_TrotMin,
                    // ekn), limited by the elastic line.
                    Ttangent = (1.0 - _pinchYn) * ekn / (_TrotMin - rot_i);
                    double sig1 = Cstress + _Eun * ratio * dStrain;
                    double sig2 = _pinchYn * ekn + (_Tstrain - rot_i) * Ttangent;

                    if (sig1 > sig2)
                    {
                        _Tstress = sig1;
                        Ttangent = _Eun * ratio;//invslope
                    }
                    else
                    {
                        _Tstress = sig2;
                    }
                    // If this step crossed _TrotPu from above, stress is rebuilt as unloading to
                    // _TrotPu plus the current slope beyond it.
                    if (_Cstrain > _TrotPu && _Tstrain < _TrotPu)//we reversed from positive to negative with plastic rotation               
                    {
                        Ttangent = _Eup * ratio1;
                        _Tstress = Cstress + Ttangent * (_TrotPu - _Cstrain);//back at 0 positive stress!
                        Ttangent = (1.0 - _pinchYn) * ekn / (_TrotMin - rot_i);
                        _Tstress += Ttangent * (_Tstrain - _TrotPu);
                    }

                }
            }
        }
        //built envelope inner hysteretic params
        private void setEnvelope()
        {
            // Each slope is rise over run between neighbouring backbone points: mom1p=100 and
            // rot1p=0.01 give _E1p=10000.
            _E1p = _mom1p / _rot1p;
            _E2p = (_mom2p - _mom1p) / (_rot2p - _rot1p);
            _E3p = (_mom3p - _mom2p) / (_rot3p - _rot2p);

            _E1n = _mom1n / _rot1n;
            _E2n = (_mom2n - _mom1n) / (_rot2n - _rot1n);
            _E3n = (_mom3n - _mom2n) / (_rot3n - _rot2n);

            // The largest slope on each side becomes the undamaged unloading stiffness.
            _Eup = _E1p;
            if (_E2p > _Eup) _Eup = _E2p;
            if (_E3p > _Eup) _Eup = _E3p;

            _Eun = _E1n;
            if (_E2n > _Eun) _Eun = _E2n;
            if (_E3n > _Eun) _Eun = _E3n;
        }
        /// <summary>
        /// Piecewise positive backbone: zero for non-positive strain and linear on each branch.
        /// Past rot3p the third slope continues only if it is positive; otherwise stress stays at
        /// mom3p. For example, strain 0.005 with _E1p=10000 gives 50.
        /// </summary>
        private double posEnvlpStress(double strain)
        {
            if (strain <= 0.0) return 0.0;
            else
        if (strain <= _rot1p) return _E1p * strain;
            else
        if (strain <= _rot2p) return _mom1p + _E2p * (strain - _rot1p);
            else
        if (strain <= _rot3p || _E3p > 0.0) return _mom2p + _E3p * (strain - _rot2p);
            else
                return _mom3p;
        }
        /// <summary>
        /// Negative mirror of posEnvlpStress: zero for non-negative strain and flat at mom3n past
        /// rot3n unless _E3n is positive.
        /// </summary>
        private double negEnvlpStress(double strain)
        {
            if (strain >= 0.0) return 0.0;
            else if (strain >= _rot1n) return _E1n * strain;
            else if (strain >= _rot2n) return _mom1n + _E2n * (strain - _rot1n);
            else if (strain >= _rot3n || _E3n > 0.0) return _mom2n + _E3n * (strain - _rot2n);
            else return _mom3n;
        }
    
        /// <summary>
        /// Returns the backbone slope and records the branch in TPhase. Negative strain, and the
        /// flat region past rot3p, return a tangent 1e-9 times _E1p instead of zero; the flat
        /// region also records PositiveCrushing.
        /// </summary>
        private double posEnvlpTangent(double strain)
        {
            if (strain < 0)  return _E1p * 1E-9; //tg jump to very small at corners
            else if (strain <= _rot1p) { TPhase = UtilityLibrary.Tipi.PhaseEnum.FirstSlope; return _E1p; }
            else if (strain <= _rot2p) { TPhase = UtilityLibrary.Tipi.PhaseEnum.Plastic_t; return _E2p; }
            else if (strain <= _rot3p || _E3p > 0) { TPhase = UtilityLibrary.Tipi.PhaseEnum.Plastic_t; return _E3p; }
            else { TPhase = UtilityLibrary.Tipi.PhaseEnum.PositiveCrushing; return _E1p * 1E-9; }
        }
        /// <summary>
        /// Negative mirror of posEnvlpTangent, recording Plastic_c or NegativeCrushing.
        /// </summary>
        private double negEnvlpTangent(double strain)
        {
        if (strain > 0 ) return _E1n * 1E-9; //tg jump to very small at corners
    else if (strain >= _rot1n) { TPhase = UtilityLibrary.Tipi.PhaseEnum.FirstSlope; return _E1n; }
    else if (strain >= _rot2n) { TPhase = UtilityLibrary.Tipi.PhaseEnum.Plastic_c; return _E2n; }
    else if (strain >= _rot3n || _E3n > 0) { TPhase = UtilityLibrary.Tipi.PhaseEnum.Plastic_c; return _E3n; }
    else { TPhase = UtilityLibrary.Tipi.PhaseEnum.NegativeCrushing; return _E1n * 1E-9; }
        }
        /// <summary>
        /// Finds where a descending positive branch would reach zero stress. For example
        /// rot2p=0.02, mom2p=120 and _E3p=-2000 give 0.08. It returns double.MaxValue if no branch
        /// descends or the envelope there is still positive.
        /// </summary>
        private double posEnvlpRotlim(double strain)
        {
        double Rotlim = double.MaxValue;
        // On the first branch no descending slope has been reached, so there is no zero crossing.
        if (strain <= _rot1p) return double.MaxValue;
            if (strain > _rot1p && strain <= _rot2p && _E2p < 0.0) Rotlim = _rot1p - _mom1p / _E2p;
    if (strain > _rot2p  && _E3p < 0.0) Rotlim = _rot2p - _mom2p / _E3p;
    if (Rotlim == double.MaxValue) return double.MaxValue; //not found down in back bone;
            // posEnvlpStress holds mom3p past rot3p, so a crossing beyond rot3p is rejected when
            // mom3p is positive.
            if (posEnvlpStress(Rotlim) > 0.0) return double.MaxValue; //error entered positive back bone
    return Rotlim;
        }
        /// <summary>
        /// Negative mirror of posEnvlpRotlim, using double.MinValue as the "none" value.
        /// </summary>
        private  double negEnvlpRotlim(double strain)
        {
            double Rotlim = double.MinValue;
            if (strain >= _rot1n) return double.MinValue;
            if (strain < _rot1n && strain >= _rot2n && _E2n < 0.0) Rotlim = _rot1n - _mom1n / _E2n;
            if (strain < _rot2n && _E3n < 0.0) Rotlim = _rot2n - _mom2n / _E3n;
            if (Rotlim == double.MinValue) return double.MinValue; //not found down in back bone;
            if (negEnvlpStress(Rotlim) < 0.0) return double.MinValue; //error entered negative back bone
            return Rotlim;
        }

        

        /// <summary>
        /// Switches the spring on and resets its history. Umax backs CrotMax and CrotMin, and
        /// K_tang backs Ctangent, so the closing revertToStart sets them again after the lines
        /// above.
        /// </summary>
        public override void SetInitial()
        {         
            K_tang = K;
            U = 0;
            F = 0;
            Phase = UtilityLibrary.Tipi.PhaseEnum.FirstSlope;
            Umax[0] = Fy[0] / K;
            Umax[1] = Fy[1] / K;
            Uy_corr[0] = Fy[0] / K;
            Uy_corr[1] = Fy[1] / K;
            isOn = true;
            revertToStart();
        }

        /// <summary>
        /// Zeroes trial, committed and base force; setTrialStrain and Commit return early until
        /// TurnOn.
        /// </summary>
        public override void TurnOff()
        {
            isOn = false;
            _Tstress = 0.0;
            _Cstress = 0.0;
            F = 0.0;
        }

        /// <summary>
        /// Only sets the flag; stresses stay zero until the next trial strain.
        /// </summary>
        public override void TurnOn()
        {
            isOn = true;
        }

        /// <summary>
        /// Displacement beyond the elastic limit of the side given by the sign of U: Fy=100,
        /// K=10000 gives 0.01, so U=0.025 returns 0.015; inside the limit it returns 0.
        /// </summary>
        public override double GetUp()
        {
            double Fy = 0;
            if (U >= 0)
                Fy = _fy[0];
            else
                Fy = _fy[1];
            double _uy = Fy / K;
            if (System.Math.Abs(U) < System.Math.Abs(_uy))
                return 0;
            else
                return System.Math.Abs(U) - System.Math.Abs(_uy);
        }

        public override double[] GetUr()
        {
            return _ur;
        }

        /// <summary>
        /// Plastic displacement divided by the base Length, as a float.
        /// </summary>
        public override float GetStrainPlastic()
        {
            return Convert.ToSingle(GetUp() / Length);
        }

        /// <summary>
        /// Plastic displacement over the ultimate value of the side given by the sign of U.
        /// </summary>
        public override float GetUpOverUr()
        {
            double up = GetUp();
            if (U >= 0)
                return Convert.ToSingle(up / _ur[0]);
            else
                return Convert.ToSingle(up / _ur[1]);
        }

        /// <summary>
        /// Samples both backbones into nine points ordered from negative to positive strain,
        /// widened symmetrically about the first-branch ends.
        /// </summary>
        public override void BackBoneCurve(out double[] U_BB, out double[] F_BB, double ascMin, double ascMax)
        {
            U_BB = new double[9];
            F_BB = new double[9];

            double[] _rot = { _rot1p, _rot1n };
            // Both bounds are scaled by 20 and then made symmetric. For example ascMax=0.05,
            // rot1p=0.01, ascMin=-0.03, rot1n=-0.01 give 1.0 and -0.6, so b=0.99 and the range
            // becomes -1.0 to 1.0.
            ascMax = System.Math.Max(ascMax, _rot[0]) * 20.0;//scale SA
            ascMin = System.Math.Min(ascMin, _rot[1]) * 20.0;
            double b = System.Math.Max(ascMax - _rot[0], _rot[1] - ascMin);
            ascMax = _rot[0] + b; ascMin = _rot[1] - b;

            double[] _rotPerm = { System.Math.Min(_rot3p, ascMax), System.Math.Max(_rot3n, ascMin) };
            // If rot3n lies inside the range, the real third and second negative points are used,
            // with a flat tail to 20·rot3n.
            if (_rotPerm[1] == _rot3n) //values of Undamaged rotation limits
            {
                U_BB[0] = 20.0 * _rot3n;
                F_BB[0] = _mom3n;
                U_BB[1] = _rot3n;
                F_BB[1] = _mom3n;
                U_BB[2] = _rot2n;
                F_BB[2] = _mom2n;
            }
            else
            {
                // Otherwise the first three points collapse onto one point on the second negative
                // branch at the wider of the two clamped limits.
                U_BB[0] = -System.Math.Max(_rotPerm[0], -_rotPerm[1]);
                F_BB[0] = _mom1n + ((_mom2n - _mom1n)) / ((_rot2n - _rot1n)) * (U_BB[0] - _rot[1]);
                U_BB[1] = U_BB[0];
                F_BB[1] = F_BB[0];
                U_BB[2] = U_BB[0];
                F_BB[2] = F_BB[0];
            }

            // The first-branch ends and the origin sit in the middle of the sampled curve.
            U_BB[3] = _rot[1];
            F_BB[3] = _mom1n;

            U_BB[4] = 0.0;
            F_BB[4] = 0.0;

            U_BB[5] = _rot[0];
            F_BB[5] = _mom1p;

            // If rot3p lies inside the range, the real second and third positive points are used,
            // with a flat tail to 20·rot3p.
            if (_rotPerm[0] == _rot3p) //values of Undamaged rotation limits
            {
                U_BB[6] = _rot2p;
                F_BB[6] = _mom2p;
                U_BB[7] = _rot3p;
                F_BB[7] = _mom3p;
                U_BB[8] = 20.0 * _rot3p;
                F_BB[8] = _mom3p;
            }
            else
            {
                // Otherwise the last three points collapse onto one point on the second positive
                // branch, taken no nearer than the mirrored negative reach.
                U_BB[6] = System.Math.Max(_rotPerm[0], _rot[0] + (_rot[1] - _rotPerm[1]));
                F_BB[6] = _mom1p + ((_mom2p - _mom1p)) / ((_rot2p - _rot1p)) * (U_BB[6] - _rot[0]);
                U_BB[7] = U_BB[6];
                F_BB[7] = F_BB[6];
                U_BB[8] = U_BB[6];
                F_BB[8] = F_BB[6];
            }
        }

    }
}
