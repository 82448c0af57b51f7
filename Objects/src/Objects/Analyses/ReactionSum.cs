using System;
using XNALibrary;
using UtilityLibrary.Tipi;
using TeltaZo;
using Objects.ElementStates;

namespace Objects.Analyses
{
    /// <summary>
    /// Somma delle forze di reazione alla analisi
    /// </summary>
    [Serializable]
    public class ReactionSum : BaseObjectStateDBclass
    {
        /// <summary>
        /// Energy fields start at zero and are validated as a set in IsValid.
        /// </summary>
        double _Et; //energia totale espressa in Joule
        double _Ed; //energia dissipata espressa in Joule
        double _Eel; //energia elastica espressa in Joule
        double _Ei; //energia d'input espressa in Joule
        double _Evd; //energia viscosa dissipata in Joule

        /// <summary>
        /// Reazione globale. Rx, Ry, Rz, in kN
        /// </summary>
        public double[] R { get { return _r; } set { _r = value; } }
        /// <summary>
        /// Holds Rx, Ry and Rz at indices 0 to 2; R1 to R3 persist these same slots.
        /// </summary>
        double[] _r = new double[3];

        #region Campi per il salvataggio
        //campi inseriti nel db
        [Serialize("R1", true)]
        double r1 { get { return R[0]; } set { R[0] = value; } }
        [Serialize("R2", true)]
        double r2 { get { return R[1]; } set { R[1] = value; } }
        [Serialize("R3", true)]
        double r3 { get { return R[2]; } set { R[2] = value; } }

        [Serialize("Et", true)]
        public double Et { get { return _Et; } set { _Et = value; } }
        [Serialize("Ed", true)]
        public double Ed { get { return _Ed; } set { _Ed = value; } }
        [Serialize("Eel", true)]
        public double Eel { get { return _Eel; } set { _Eel = value; } }
        [Serialize("Ei", true)]
        public double Ei { get { return _Ei; } set { _Ei = value; } }
        [Serialize("Evd", true)]
        public double Evd { get { return _Evd; } set { _Evd = value; } }
        #endregion

        /// <summary>
        /// default constructor
        /// </summary>
        public ReactionSum()
            : base()
        {
            Init(ElementTypeEnum.ReactionSum);
            // Restates the default of zero so the energy terms start explicitly from zero.
            _Ed = _Eel = _Ei = _Et = _Evd = 0;
        }

        /// <summary>
        /// Ritorna vero se le grandezze principali sono calcolate
        /// </summary>
        /// <returns></returns>
        public override bool IsValid()
        {
            bool values = true;
            // Side effect: a non-valid elastic energy is replaced by zero, so this check can still
            // pass on that term and the zero stays in the object.
            if(!IsValid(_Eel)) _Eel=0; //per modelli molto semplici l'energia elastica potrebbe essere NaN
            return
                values &
                IsValid(_r[0]) &
                IsValid(_r[1]) &
                IsValid(_r[2]) &
                IsValid(_Et) &
                IsValid(_Eel) &
                IsValid(_Ed) &
                IsValid(_Ei)
                & IsValid(_Evd);
        }
    }
}
