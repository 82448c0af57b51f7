/*
 * Base class for a seismic verification criterion. It stores which checks are on (displacement,
 * PGA, displacement ratio, drift, rotation, shear reduction, force, yielding point, maximum shear)
 * with their limit values and the key of its response spectrum, all marked for the SeismicCriteria
 * table. GetT and A are virtual and return null and 0 here, so any real spectrum comes from
 * overrides. GetSpectrumData samples A over GetT's periods, and V and D are derived from A. init
 * fills the list of selectable limit-state names from the spectral responses, and notifications
 * through PropertyChanged are always followed by one for HasError.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using System.Collections.ObjectModel;

namespace Objects.ModelProperty
{
    /// <summary>
    /// Classe base per la definizione dei criteri di verifica sismica
    /// </summary>
    [Serializable, SqlClassTypeAttribute(typeof(SqlClassiAttribute_ModelProperty))]
    public class SeismicCriteria
    {
        /// <summary>
        /// Se true usa il criterio per la verifica degli elementi
        /// </summary>
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool Custom { get => _custom; set => _custom = value; }
        /// <summary>
        /// Returns the first three characters of Name. A null name, or one shorter than three
        /// characters, makes Substring throw.
        /// </summary>
        public string NameSmall
        {
            get
            {
                return _name.Substring(0, 3);
            }
        }
        /// <summary>
        /// riferimento allo spettro del criterio
        /// </summary>
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public int SpectrumResponseKey { get => _SpectrumResponseKey; set => _SpectrumResponseKey = value; }
        //DISPLACEMENT RATIO
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool DisplRatioEnabled { get => _DisplRatioEnabled; set => _DisplRatioEnabled = value; }
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public float DisplRatio { get => _DisplRatio; set => _DisplRatio = value; } //DISPLACEMENT RATIO
        /// <summary>
        /// Only this setter and ComboBoxDisplRatioLimitStates raise PropertyChanged. The other
        /// setters store their value silently.
        /// </summary>
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public string DisplRatioLimitState { get => _DisplRatioLimitState; set { _DisplRatioLimitState = value; NotifyPropertyChanged("DisplRatioLimitState"); } }
        /// <summary>
        /// Calls ToString on Name, so a null Name throws here as well.
        /// </summary>
        public override string ToString() { return Name.ToString(); }
        /// <summary>
        /// Proprietà notificata al db
        /// </summary>
        #region proprietà notificate al db e con eventi
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria), IndexDbAttribute(true)] public int Key { get => _key; set => _key = value; }
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Lo spettro va ricalcolato
        /// </summary>
        public event IsModifiedEventHandler IsModifiedEvent;
        /// <summary>
        /// Virtual, so a derived class can override the event's add and remove.
        /// NotifyPropertyChanged raises it only when there is at least one subscriber.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;
        public delegate void IsModifiedEventHandler(object sender, bool e);

        /// <summary>
        /// Raises one notification for each name passed, then always a final one for "HasError". A
        /// call with no names still raises "HasError". With no subscriber nothing happens.
        /// </summary>
        protected virtual void NotifyPropertyChanged(params string[] propertyNames)
        {
            if (PropertyChanged != null)
            {
                foreach (string propertyName in propertyNames)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                PropertyChanged(this, new PropertyChangedEventArgs("HasError"));
            }
        }
        /// <summary>
        /// Nothing is raised while Element.SuspendEvents is true. Otherwise subscribers get
        /// updSpectrum as the bool argument, telling them whether the spectrum has to be
        /// recomputed.
        /// </summary>
        protected virtual void IsModified(Boolean updSpectrum)
        {
            if (Element.SuspendEvents) return;
            if (IsModifiedEvent != null) IsModifiedEvent(this, updSpectrum);
        }
        #endregion

        /// <summary>
        /// Attiva o meno la verifica dello spostamento
        /// </summary>
        [Browsable(true), SavedToDb(DbTable.SeismicCriteria)] public bool DisplCheckEnabled { get => _DisplCheckEnabled; set => _DisplCheckEnabled = value; }

        /// <summary>
        /// Attiva o meno la verifica dello PGA
        /// </summary>
        [Browsable(true), SavedToDb(DbTable.SeismicCriteria)] public bool PgaCheckEnabled { get => _PgaCheckEnabled; set => _PgaCheckEnabled = value; }

        /// <summary>
        /// The displacement and PGA checks start enabled, unlike the other check flags, which start
        /// false.
        /// </summary>
        private bool _DisplCheckEnabled = true;
        private bool _PgaCheckEnabled = true;

        //SHAR REDUCTION
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool ShearReductionEnabled { get => _ShearReductionEnabled; set => _ShearReductionEnabled = value; }
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public float ShearReduction { get => _ShearReduction; set => _ShearReduction = value; } //SHEAR REDUCTION
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public float ShearReductionForBilinearSystem { get => _ShearReductionForBilinearSystem; set => _ShearReductionForBilinearSystem = value; } //SHEAR REDUCTION PER SISTEMI BILINEARI

        /// <summary>
        /// Starts at 0.85, while ShearReduction and the other numeric limits start at 0.
        /// </summary>
        private float _ShearReductionForBilinearSystem = 0.85f;

        //DRIFT
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool DriftEnabled { get => _DriftEnabled; set => _DriftEnabled = value; }
        /// <summary>
        /// Hands out the list instance itself, so callers add and remove entries directly. The
        /// readonly field keeps the instance from being replaced.
        /// </summary>
        public List<KeyValuePair<int, bool>> DriftGroupObjects => _DriftGroupObjects;
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public float Drift { get => _Drift; set => _Drift = value; } //DRIFT

        //ROTATION
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool RotationEnabled { get => _RotationEnabled; set => _RotationEnabled = value; }
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public float Rotation { get => _Rotation; set => _Rotation = value; } //ROTATION

        //MAX CHECK FORCE
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool ForceCheckEnabled { get => _ForceCheckEnabled; set => _ForceCheckEnabled = value; }
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public float MaxForceCheck { get => _MaxForceCheck; set => _MaxForceCheck = value; } //MaxForceCheck

        //YIELD POINT
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool YieldingPointEnabled { get => _YieldingPointEnabled; set => _YieldingPointEnabled = value; }

        //MAX SHEAR FORCE
        [Browsable(false), SavedToDb(DbTable.SeismicCriteria)] public bool MaxShearForceEnabled { get => _MaxShearForceEnabled; set => _MaxShearForceEnabled = value; }

        private readonly List<KeyValuePair<int, bool>> _DriftGroupObjects = new List<KeyValuePair<int, bool>>();
        private List<KeyValuePair<int, bool>> _RotationGroupObjects = new List<KeyValuePair<int, bool>>();
        /// <summary>
        /// Replacing the collection raises a notification so bound views pick up the new instance.
        /// init then clears and refills whichever collection is current.
        /// </summary>
        public ObservableCollection<string> ComboBoxDisplRatioLimitStates { get => _ComboBoxDisplRatioLimitStates; set { _ComboBoxDisplRatioLimitStates = value; NotifyPropertyChanged("ComboBoxDisplRatioLimitStates"); ; } }

        /// <summary>
        /// Clears the collection first, so repeated calls do not pile up entries. It then adds the
        /// Name of every response in key order, skipping any whose Name equals this criterion's
        /// Name. Duplicate names are added once per response.
        /// </summary>
        public void init(SortedList<int, SpectralResponse> SpectralResponses)
        {
            _ComboBoxDisplRatioLimitStates.Clear();
            foreach (SpectralResponse item in SpectralResponses.Values)
            {
                if (item.Name != this.Name)
                    _ComboBoxDisplRatioLimitStates.Add(item.Name);
            }
        }

        /// <summary>
        /// Returns null in this class, which makes GetSpectrumData return null for both arrays.
        /// </summary>
        public virtual double[] GetT()
        {
            return null;
        }
        /// <summary>
        /// Restituisce il valore di T, lo spettro in accelerazione
        /// </summary>
        public void GetSpectrumData(out double[] ValT, out double[] ValA)
        {
            // When GetT gives null, ValA stays null too, so callers must check both outputs.
            ValT = GetT();
            ValA = null;
            if (ValT != null)
            {
                // ValA has the same length as ValT, and each entry is A at the matching period,
                // cast to float. For example periods {0.1, 0.5} give {A(0.1f), A(0.5f)}.
                int count = ValT.Length;
                ValA = new double[count];
                for (int t = 0; t < count; t++)
                    ValA[t] = A((float)ValT[t]);
            }
        }
        /// <summary>
        /// Calcola l'accelerazione per un generico periodo T
        /// </summary>
        public virtual float A(float T)
        {
            // The base acceleration is 0 for every period, so V and D are also 0 unless A is
            // overridden.
            return 0;
        }
        /// <summary>
        /// Calcola la velocità per un generico periodo T
        /// </summary>
        public virtual float V(float T)
        {
            // Multiplies acceleration by T/2π. For example A = 2 at T = π gives 2 · 0.5 = 1.
            // Overriding A is enough to change V.
            return A(T) * (T / MathHelper.TwoPi);
        }
        /// <summary>
        /// Calcola lo spostamento per un generico periodo T
        /// </summary>
        public virtual float D(float T)
        {
            // Multiplies acceleration by (T/2π)². For example A = 4 at T = π gives 4 · 0.25 = 1.
            return A(T) * Operations.sq(T / MathHelper.TwoPi);
        }

        /// <summary>
        /// se true usato per la verifica degli elementi
        /// </summary>
        private bool _custom = false;
        private int _key;
        private string _name;
        private bool _ShearReductionEnabled;
        private bool _DriftEnabled;
        private bool _RotationEnabled;
        private bool _DisplRatioEnabled;
        private bool _MaxShearForceEnabled;
        private bool _YieldingPointEnabled;
        private bool _ForceCheckEnabled;
        private float _ShearReduction;
        private float _Drift;
        private float _Rotation;
        private float _MaxForceCheck;
        private float _DisplRatio;
        private int _SpectrumResponseKey;
        private string _DisplRatioLimitState = "";
        private ObservableCollection<string> _ComboBoxDisplRatioLimitStates = new ObservableCollection<string>();
    }
}
