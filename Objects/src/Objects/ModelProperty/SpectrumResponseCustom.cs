/*
 * Defines a seismic spectrum from a table of periods and accelerations instead of a formula. A(T)
 * interpolates over the table, and the base class's V and D build velocity and displacement on top
 * of A. Each setter raises the modified event through IsModified unless Element.SuspendEvents is
 * set: Name and Tr pass true, while Tc, T and Acc pass false. The two small classes at the end
 * each hold one table value, tagged for their own database table.
 */
using TeltaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace Objects.ModelProperty
{
    [Serializable]
    [Serialize("HiStrA.Objects.SpectralResponseCustom")]
    public class SpectralResponseCustom : SpectralResponse
    {
        #region [Campi]
        /// <summary>
        /// Periods and accelerations are paired by index. The constructor leaves both lists null,
        /// so Init or the T and Acc setters must fill them before A, GetT or PGA run, since those
        /// methods read the lists without null checks.
        /// </summary>
        List<double> _Tval;
        List<double> _Aval;
        float _Tc;
        float _Tr;
        #endregion

        #region [Proprietà]
        [Serialize, SavedToDb("dbo.SpectralResponseCustom"), Browsable(false), IndexDb(true)]
        public override int Key { get => base.Key; set => base.Key = value; }

        [Serialize, SavedToDb("dbo.SpectralResponseCustom"), Browsable(false)]
        public override string Name
        {
            get => base.Name;
            set
            {
                base.Name = value;
                IsModified(true);
            }
        }

        protected override void IsModified(bool updSpectrum)
        {
            if (Element.SuspendEvents) return;

            base.IsModified(updSpectrum);
        }

        /// <summary>
        /// Tempo di ritorno del sisma di riferimento.
        /// </summary>
        [Serialize, SavedToDb("dbo.SpectralResponseCustom"), Browsable(false)]
        public float Tr
        {
            get => _Tr;
            set
            {
                _Tr = value;
                IsModified(true);
            }
        }


        /// <summary>
        /// Valore da utilizzare come cutpoint per il branch centrale dello spettro custom.
        /// </summary>
        [Serialize, SavedToDb("dbo.SpectralResponseCustom"), Browsable(false)]
        public float Tc
        {
            get => _Tc;
            set
            {
                _Tc = value;
                IsModified(false);
            }
        }

        /// <summary>
        /// Array dei valori "T" della risposta spettrale custom
        /// </summary>
        [SerializeList("T", false, false, 0, "Value", false, false), SavedToDb("dbo.SpectralResponseCustomT"), Browsable(false)]
        public List<double> T
        {
            get => _Tval;
            set
            {
                _Tval = value;

                IsModified(false);
            }
        }

        /// <summary>
        /// Array dei valori "Accelerazione" della risposta spettrale custom
        /// </summary>
        [SerializeList("Acc", false, false, 0, "Value", false, false), SavedToDb("dbo.SpectralResponseCustomA"), Browsable(false)]
        public List<double> Acc
        {
            get => _Aval;
            set
            {
                _Aval = value;

                IsModified(false);
            }
        }

        [Serialize, SavedToDb("dbo.SpectralResponseCustom"), Browsable(false)]
        public override bool Custom { get => base.Custom; set => base.Custom = value; }

        #endregion

        #region [Costruttore]
        public SpectralResponseCustom() : base()
        {
            Custom = true;
        }

        #endregion

        #region [Init]
        /// <summary>
        /// Tc and Tr go through their setters and so can raise events. The lists are written to the
        /// fields directly, so no event is raised for them. SortedList keys are unique and
        /// ascending, so {0:0.3, 0.5:0.8} gives T=[0,0.5] and Acc=[0.3,0.8].
        /// </summary>
        public void Init(float Tc, float Tr, SortedList<double, double> values)
        {
            this.Tc = Tc;
            this.Tr = Tr;
            _Tval = values.Keys.ToList();
            _Aval = values.Values.ToList();
        }
        #endregion

        #region [Metodi Get]
        public override float A(float T)
        {
            // Both lists are copied to arrays on every call and passed with T to
            // Operations.Interpola.
            float val = (float)Operations.Interpola(_Tval.ToArray(), _Aval.ToArray(), T, true);
            return val;
        }

        public override float A(float T, float PGA)
        {
            // Rescales the table so that its value at T=0 becomes the given PGA. For example, with
            // A(0)=0.25 and PGA=0.5 the factor is 2, so a table value of 0.4 returns 0.8. If A(0)
            // is 0, float division gives infinity or NaN.
            float PGA_ref = PGA / A(0);
            return A(T) * PGA_ref;
        }

        public override float V(float T, float PGA)
        {
            // Uses the base formula A(T, PGA)·T/(2π), which calls this class's scaled A overload.
            return (float)base.V(T, PGA);
        }

        public override double[] GetT() { return _Tval.ToArray(); }

        public override double GetTc()
        {
            return _Tc;
        }

        public override float getTr()
        {
            return _Tr;
        }

        /// <summary>
        /// Takes the first stored acceleration, which is the one at the smallest period when the
        /// table was filled by Init. An empty list gives 0.
        /// </summary>
        public override float PGA()
        {
            if (_Aval.Count > 0)
            {
                return (float)_Aval[0];
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region [Clone]
        public SpectralResponseCustom Clone()
        {
            // Events are suspended while copying. MemberwiseClone shares the list references, so
            // each list is replaced by a new copy to keep the clone's edits off the original. The
            // clone also keeps the same IsModifiedEvent subscribers.
            Element.SuspendEvents = true;
            SpectralResponseCustom newValue = (SpectralResponseCustom)this.MemberwiseClone();
            newValue._Tval = _Tval != null ? new List<double>(_Tval) : null;
            newValue._Aval = _Aval != null ? new List<double>(_Aval) : null;
            Element.SuspendEvents = false;
            return newValue;
        }
        #endregion
    }

    /// <summary>
    /// One acceleration entry of a custom spectrum, with Key and ElementKey marked as index columns
    /// for dbo.SpectralResponseCustomA.
    /// </summary>
    public class SpectralResponseCustomA
    {
        int _Key, _ElementKey;
        double _ElementVal;

        [SavedToDb("dbo.SpectralResponseCustomA"), IndexDb(true)]
        [Serialize]
        public int Key { get => _Key; set => _Key = value; }

        [SavedToDb("dbo.SpectralResponseCustomA"), IndexDb(true)]
        [Serialize]
        public int ElementKey { get => _ElementKey; set => _ElementKey = value; }

        [SavedToDb("dbo.SpectralResponseCustomA")]
        [Serialize]
        public double ElementVal { get => _ElementVal; set => _ElementVal = value; }
    }

    /// <summary>
    /// One period entry with the same layout, stored in dbo.SpectralResponseCustomT.
    /// </summary>
    public class SpectralResponseCustomT
    {
        int _Key, _ElementKey;
        double _ElementVal;

        [SavedToDb("dbo.SpectralResponseCustomT"), IndexDb(true)]
        [Serialize]
        public int Key { get => _Key; set => _Key = value; }

        [SavedToDb("dbo.SpectralResponseCustomT"), IndexDb(true)]
        [Serialize]
        public int ElementKey { get => _ElementKey; set => _ElementKey = value; }

        [SavedToDb("dbo.SpectralResponseCustomT")]
        [Serialize]
        public double ElementVal { get => _ElementVal; set => _ElementVal = value; }
    }
}
