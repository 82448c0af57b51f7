/*
 * Defines the record types that hold element states by analysis, combination and step.
 * BaseObjectStateDBclass carries those three serialized keys. Each derived constructor calls Init
 * with its own element type. Derived types override IsValid by passing their numeric fields
 * through the protected float and double checks and combining the results with &=.
 * ModalShapeValues stores one Dof value per mode, keeping the mode number in the inherited Step
 * key. ModalValues stores a mode's frequency, participation and mass figures, plus a Umax vector
 * that is serialized one component at a time.
 */
using System;
using EventLoggerAndDebug;
using MatrixManager;
using TeltaZo;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace Objects.ElementStates
{
    [Serializable]
    public class AddressReference
    {
        public Int32 IdFile { get; set; }
        public Int32 Step { get; set; }
        /// <summary>
        /// The first argument is stored in IdFile. The parameterless constructor leaves both
        /// properties at zero.
        /// </summary>
        public AddressReference(Int32 IdThread, Int32 step)
        {
            this.IdFile = IdThread;
            this.Step = step;
        }
        public AddressReference()
        { }      
    }

    /// <summary>
    /// Pairs an analysis key with a combination key. Unlike AddressReference it has no
    /// parameterless constructor.
    /// </summary>
    [Serializable]
    public class AnalysisReference
    {
        public int AnalysisKey { get; set; }
        public int CombinationKey { get; set; }

        public AnalysisReference(int analysisKey, int combinationKey)
        {
            AnalysisKey = analysisKey;
            CombinationKey = combinationKey;
        }
    }

    /// <summary>
    /// Base for state records: AnalysisKey, Combination and Step locate a record, and derived types
    /// add the values stored for it.
    /// </summary>
    [Serializable]
    public class BaseObjectStateDBclass : BaseObject
    {
        int _analysisKey;
        int _combination;
        int _step;
        

        [Serialize("AnalysisKey")]
        public int AnalysisKey
        {
            get { return _analysisKey; }
            set { _analysisKey = value; }
        }

        [Serialize("Combination")]
        public int Combination
        {
            get { return _combination; }
            set { _combination = value; }
        }

        [Serialize("Step")]
        public Int32 Step
        {
            get { return _step; }
            set { _step = value; }
        }

        /// <summary>
        /// Integer division maps a step to its saving-interval index: step 25 with StepSave 10
        /// gives 2. A StepSave of zero throws DivideByZeroException.
        /// </summary>
        public int StepId(int StepSave)
        {
            return _step / StepSave;
        }

        /// <summary>
        /// Derived constructors call this with their own element type, and it forwards that type to
        /// InitBaseObject on BaseObject.
        /// </summary>
        public void Init(ElementTypeEnum TypeElement)
        {
            this.InitBaseObject(TypeElement);
        }

        /// <summary>
        /// Writes the backing fields directly, so all three keys change in one call.
        /// </summary>
        public void Set(Int32 AnalysisKey, Int32 Combination, Int32 Step)
        {
            _analysisKey = AnalysisKey;
            _combination = Combination;
            _step = Step;
        }

        /// <summary>
        /// The float and double overloads let derived IsValid methods pass either type; both defer
        /// to Operations.IsValid.
        /// </summary>
        protected bool IsValid(float val)
        {
            return UtilityLibrary.Matematics.Operations.IsValid(val);
        }

        protected bool IsValid(double val)
        {
            return UtilityLibrary.Matematics.Operations.IsValid(val);
        }

        /// <summary>
        /// Default for state types with nothing numeric to check: it returns true.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }
    }

     [Serializable]
    public class ModalShapeValues : BaseObjectStateDBclass
    {
        /// <summary>
        /// The mode number is kept in the inherited Step key, so setting IdModo changes Step and it
        /// is serialized under Step.
        /// </summary>
        public int IdModo { get { return Step; } set { Step = value; } }

         int _dof;
         double _val;

         [IndexDb(true),Serialize("Dof")]
         public int Dof
         { get { return _dof; } set { _dof = value; } }
         [Serialize("Val")]
         public double Val
         { get { return _val; } set { _val = value; } }

         public ModalShapeValues() : base()
         {
             this.Init(ElementTypeEnum.ModalShapeValues);
         }

         /// <summary>
         /// Only Val is checked, because Dof is an integer.
         /// </summary>
         public override bool IsValid()
         {
             bool _isValid = true; ;
             _isValid &= IsValid(_val);
             return _isValid;
         }
    }

     [Serializable]
    public class ModalValues : BaseObjectStateDBclass
     {
         double _wn, _fn, _Tn, _Gammax, _Gammay, _Gammaz, _Massax, _Massay, _Massaz, _MtotX, _MtotY, _MtotZ, _Mx_pcent, _My_pcent, _Mz_pcent;

         [Serialize("Wn")]
         public double Wn
         { get { return _wn; } set { _wn = value; } }
         [Serialize("Fn")]
         public double Fn
         { get { return _fn; } set { _fn = value; } }
         [Serialize("Tn")]
         public double Tn
         { get { return _Tn; } set { _Tn = value; } }
         [Serialize("GammaX")]
         public double Gammax
         { get { return _Gammax; } set { _Gammax = value; } }
         [Serialize("GammaY")]
         public double Gammay
         { get { return _Gammay; } set { _Gammay = value; } }
         [Serialize("GammaZ")]
         public double Gammaz
         { get { return _Gammaz; } set { _Gammaz = value; } }
         [Serialize("MassaX")]
         public double Massax
         { get { return _Massax; } set { _Massax = value; } }
         [Serialize("MassaY")]
         public double Massay
         { get { return _Massay; } set { _Massay = value; } }
         [Serialize("MassaZ")]
         public double Massaz
         { get { return _Massaz; } set { _Massaz = value; } }
         /// <summary>
         /// Has no Serialize attribute and reads and writes _MtotX, the same field that MtotX uses.
         /// </summary>
         public double Mtot
         { get { return _MtotX; } set { _MtotX = value; } }
         [Serialize("MTotX")]
         public double MtotX
         { get { return _MtotX; } set { _MtotX = value; } }
         [Serialize("MTotY")]
         public double MtotY
         { get { return _MtotY; } set { _MtotY = value; } }
         [Serialize("MTotZ")]
         public double MtotZ
         { get { return _MtotZ; } set { _MtotZ = value; } }
         [Serialize("Mx_pcent")]
         public double Mx_pcent
         { get { return _Mx_pcent; } set { _Mx_pcent = value; } }
         [Serialize("My_pcent")]
         public double My_pcent
         { get { return _My_pcent; } set { _My_pcent = value; } }
         [Serialize("Mz_pcent")]
         public double Mz_pcent
         { get { return _Mz_pcent; } set { _Mz_pcent = value; } }
         /// <summary>
         /// Persisted through the private uMaxX, uMaxY and uMaxZ properties below, because the
         /// vector itself carries no Serialize attribute.
         /// </summary>
         Microsoft.Xna.Framework.Vector3 _umax;
         public Microsoft.Xna.Framework.Vector3 Umax
         { get { return _umax; } set { _umax = value; } }


         /// <summary>
         /// Writes the totals to the fields directly. It reads Umax[0] to Umax[2] and narrows each
         /// to float, so Umax needs at least three entries.
         /// </summary>
         public void Set(double wn, double fn, double Tn, double GammaX, double GammaY, double GammaZ, double MassX, double MassY, double MassZ, double MtotX, double MtotY, double MtotZ, double Mx_perc, double My_perc, double Mz_perc, Vector Umax)
         {
             this.Wn = wn;
             this.Fn = fn;
             this.Tn = Tn;
             this.Gammax = GammaX;
             this.Gammay = GammaY;
             this.Gammaz = GammaZ;
             this.Massax = MassX;
             this.Massay = MassY;
             this.Massaz = MassZ;
             this._MtotX = MtotX;
             this._MtotY = MtotY;
             this._MtotZ = MtotZ;
             this.Mx_pcent = Mx_perc;
             this.My_pcent = My_perc;
             this.Mz_pcent = Mz_perc;
             _umax.X = (float)Umax[0];
             _umax.Y = (float)Umax[1];
             _umax.Z = (float)Umax[2];
         }

         public ModalValues()
             : base()
         {
             this.Init(ElementTypeEnum.ModalValues);
         }

         #region grip
         /// <summary>
         /// Each private property exposes one Umax component under its own serialized name. They
         /// write the _umax field rather than the Umax property, because Vector3 is a struct and
         /// the property returns a copy.
         /// </summary>
         [Serialize("UMaxX")]
         private float uMaxX
         {
             get { return _umax.X; }
             set { _umax.X = value; }
         }
         [Serialize("UMaxY")]
         private float uMaxY
         {
             get { return _umax.Y; }
             set { _umax.Y = value; }
         }
         [Serialize("UMaxZ")]
         private float uMaxZ
         {
             get { return _umax.Z; }
             set { _umax.Z = value; }
         }
         #endregion
         /// <summary>
         /// Checks the frequencies, participation factors, masses, MtotX and the three percentages.
         /// MtotY, MtotZ and Umax are not checked.
         /// </summary>
         public override bool IsValid()
         {
             bool _isValid = true;
             _isValid &= IsValid(_wn);
             _isValid &= IsValid(_fn);
             _isValid &= IsValid(_Tn);
             _isValid &= IsValid(_Gammax);
             _isValid &= IsValid(_Gammay);
             _isValid &= IsValid(_Gammaz);
             _isValid &= IsValid(_Massax);
             _isValid &= IsValid(_Massay);
             _isValid &= IsValid(_Massaz);
             _isValid &= IsValid(_MtotX);
             _isValid &= IsValid(_Mx_pcent);
             _isValid &= IsValid(_My_pcent);
             _isValid &= IsValid(_Mz_pcent);

             // These log lines run on every call, whether the state is valid or not.
             Logger.Log("IsValid =" + _isValid);
             Logger.Log("wn =" + _wn);
             Logger.Log("_fn =" + _fn);
             Logger.Log("_Tn =" + _Tn);

             Logger.Log("_Gammax =" + _Gammax);
             Logger.Log("_Gammay =" + _Gammay);
             Logger.Log("_Gammaz =" + _Gammaz);

             Logger.Log("_Massax =" + _Massax);
             Logger.Log("_Massay =" + _Massay);
             Logger.Log("_Massaz =" + _Massaz);

             Logger.Log("_Mtot =" + _MtotX);
             Logger.Log("_Mx_pcent =" + _Mx_pcent);
             Logger.Log("_My_pcent =" + _My_pcent);
             Logger.Log("_Mz_pcent =" + _Mz_pcent);

             return _isValid;
         }

         /// <summary>
         /// Turns the percentage fields into fractions: Mx_pcent 85 gives X 0.85. Each value is
         /// narrowed to float before the division.
         /// </summary>
         public Microsoft.Xna.Framework.Vector3 GetMassPercAsVector3()
         {
             return new Microsoft.Xna.Framework.Vector3((float)this.Mx_pcent / 100f, (float)this.My_pcent / 100f, (float)this.Mz_pcent / 100f);
         }
     }
}
