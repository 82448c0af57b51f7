/*
 * Holds the six parameters of an Endochronic-type spring as get/set properties over private
 * fields. The constructors fix Type and zero U and F through Init, and the copy constructor copies
 * all six fields before SetInitial. TurnOff and TurnOn toggle isOn, and TurnOff also drops F to
 * zero.
 */
using System;
using UtilityLibrary.Tipi;
using MatrixManager;
using TeltaZo;


namespace Objects
{
    [Serializable]
    [Serialize("LorveMex.Objects.SpringEndochronic", null, true)]
    public class SpringEndochronic : Spring
    {
        /// <summary>
        /// Each field defaults to zero; the properties store any value as given, with no checks.
        /// </summary>
        private double _m0;
        private double _eI0;
        private double _eI2;
        private double _beta;
        private double _gamma;
        private double _n;

        public double M0 { get { return _m0; } set { _m0 = value; } }  // momento di snervamento (positivo)
        public double EI0 { get { return _eI0; } set { _eI0 = value; } } // rigidezza iniziale
        public double EI2 { get { return _eI2; } set { _eI2 = value; } }
        public double Beta { get { return _beta; } set { _beta = value; } }
        public double Gamma { get { return _gamma; } set { _gamma = value; } }
        public double N { get { return _n; } set { _n = value; } }
        /// <summary>
        /// Every constructor calls this first, before any parameter is stored.
        /// </summary>
        public void Init()
        {
            Type = SpringTypeEnum.Endochronic;

            U = 0.0;
            F = 0.0;
        }

        public SpringEndochronic()
        {
            Init();
        }

        /// <summary>
        /// The source spring's parameters are copied, then the initial state is set.
        /// </summary>
        public SpringEndochronic(SpringEndochronic sp)
        {
            Init();
            this._m0 = sp._m0;
            this._eI0 = sp._eI0;
            this._eI2 = sp._eI2;
            this._beta = sp._beta;
            this._gamma = sp._gamma;
            this._n = sp._n;
            this.SetInitial();
        }

        public SpringEndochronic(double _k, double _k1, double _k2, double _fyt, double _fyc, double _urt, double _urc, double _alfaut, double _alfauc, double _alfart, double _alfarc)
        {
            Init();
            this._m0 = M0;
            this._eI0 = EI0;
            this._eI2 = EI2;
            this._beta = Beta;
            this._gamma = Gamma;
            this._n = N;
            SetInitial();
        }
        #region Funzioni Virtuali di Spring

        /// <summary>
        /// This spring keeps no separate trial and committed state: the current displacement U and
        /// force F stand for both, so the energy increment between them is zero.
        /// </summary>
        protected override double TrialStrain { get { return U; } }
        protected override double CommitStrain { get { return U; } }
        protected override double TrialStress { get { return F; } }
        protected override double CommitStress { get { return F; } }

        public override void TurnOff()
        {
            isOn = false;
            F = 0.0;
        }

        /// <summary>
        /// F is not restored; it stays at the zero TurnOff left.
        /// </summary>
        public override void TurnOn()
        {
            isOn = true;
        }
        #endregion Funzioni Virtuali di Spring
    }

}
