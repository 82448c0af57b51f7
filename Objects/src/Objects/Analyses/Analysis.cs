/*
 * Holds the settings of one structural analysis and derives names, direction labels and defaults
 * from them. The settings cover its type, load direction, solver and integration choices, damping
 * and convergence limits, plus child collections of states, dynamic loads, stage items, phases and
 * push-modal sets. Most members are plain properties tagged with a dbo table name and
 * serialization attributes; the direction angles, the dynamic coefficients and the push-modal
 * settings carry the logic. Setting DirectionAzimut or DirectionZenit recomputes DirX, DirY and
 * DirZ through SetDirection, while writing a component directly leaves the angles alone, so the
 * two can disagree. SetFromOldParameters, SetDefaultIntegrationMethod and SetDynamicParameters
 * rewrite solver fields in place, and GetControlPoint reads the point collection of the shared
 * Model instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using TeltaZo;
using MatrixManipulation = UtilityLibrary.Matematics.Operations;
using System.Data;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using ModelLibrary;

namespace Objects.Analyses
{
    /// <summary>
    /// Clone throws ArgumentException unless this type is marked serializable, and the binary
    /// formatter then walks every field, so each field type reachable from here must be
    /// serializable as well.
    /// </summary>
    [Serializable()]
    public class Analysis {



        #region CAMPI

        #region Campi privati


        private int _Key;
        private string _Name;
        private int _AccelerogramXKey;
        private int _AccelerogramYKey;
        private int _AccelerogramZKey;

        /// <summary>
        /// Stored as an int and exposed two ways: raw through AnalysisType and as TypeAnalysisEnum
        /// through AnalysisTypeEnum, both reading and writing this one field.
        /// </summary>
        private int _AnalysisType;  // Tipi di analisi
        private string _Description;
        /// <summary>
        /// SetDirection overwrites all three components from the two angles, but each can also be
        /// set on its own through its property without touching the angles.
        /// </summary>
        private double _DirX;
        private double _DirY;
        private double _DirZ;
        private double _DirXDisp;
        private double _DirYDisp;
        private double _DirZDisp;
        private double _Eccentricity;

        private int _initialAnalysisKey;
        private int _initialCombinationAnalysisKey = 1;
        private bool _IsMassTarget;
        private bool _isMultiModal;
        private bool _IsSeismic;
        private int _LoadCombinationKey;
        private int _LoadFunctionKey;
        private double _MassTarget;
        private int _SpectrumKey;
        private double _Mult;
        private double _ConvergenceTolerance;
        private int _MaxIterations;
        private int _MaxSteps;
        private TypeOfLoadDistribution _TypeLoadDistribution;

        /// <summary>
        /// SetFromOldParameters writes _ForceControl directly; TypeOfLoad takes a parameter with
        /// the property's name and never reads this field.
        /// </summary>
        private bool _ForceImposed;
        private bool _ForceControl;

        private bool _IsCustom;
        private double _TargetDisplacement;
        private double _MaxDisplacement;
        /// <summary>
        /// Point key preferred by GetControlPoint whenever the model's point collection contains
        /// it.
        /// </summary>
        private int _MasterPoint;

        /// <summary>
        /// These three start null here and are created by init, which the constructor calls; a
        /// later init replaces them with empty lists.
        /// </summary>
        private SortedList<int, AnalysisState> _states = default;
        private SortedList<int, DynamicLoad> _dynamicLoads = default;
        private SortedList<int, Objects.Loads.StageItem> _stageItems = default;

        private TypeDirectionAnalisys _typedirection;

        private AnalysisMethodEnum _method;
        private IntegratorEnum _integrationMethod;
        private NewmarkMethods _newmarkMethod;

        private int _numberOfEigenModes;
        private int _numberOfLanczosEigenVectors;
        private int _massSourceAnalysisKey;
        private int _massSourceCombinationAnalysisKey;
        private   float _massFromElements;
        private float _massFromLoads;
        private float _massFromCustom;

        /// <summary>
        /// Squared value: dr returns its square root, and SetFromOldParameters may overwrite it
        /// with 0.0002.
        /// </summary>
        private double _dr2;
        private int _DesiredIterations;
        private float _DirectionAzimut;
        private float _DirectionZenit;

        /// <summary>
        /// A public field rather than a property, serialized under the capitalized name given in
        /// the attribute.
        /// </summary>
        [Serialize("SetInitialAccelerations")]
        public bool setInitialAccelerations = false;

       
        /// <summary>
        /// Created by init together with the other child collections, so it is never null right
        /// after construction.
        /// </summary>
        private SortedList<int, BradeviaPhaseItem> _BradeviaPhases;

      
        private BradeviaIntegrationSchemeEnum _BradeviaIntegrationScheme;

        

        private double _SDB_Tolerance = 0.01;
        private int _SDB_MaxIterations = 3000;

        /// <summary>
        /// Unlike the collections above, these three are created by their initializers and not by
        /// init, so a later call to init keeps their contents.
        /// </summary>
        private List<StageDefinition> _stageDefinitions = new List<StageDefinition>();
        private SortedList<int, bool> _ActiveModelPoints = new SortedList<int, bool>();
        private SortedList<int, double> _DisplModelPoints = new SortedList<int, double>();
        /// <summary>
        /// Keyed by mode number from 1 upward; CheckPushoverModalAnalysisDefinition rebuilds it so
        /// it holds one entry per eigenmode.
        /// </summary>
        private SortedList<int, PushModalSet> _PushModalSettings;

        /// <summary>
        /// Modal damping starts on and is built from modes 1 and 2; the modal analysis key used for
        /// damping has no field here and shares PushModal_ModalAnalysisKey.
        /// </summary>
        private bool _DampingModes = true;
        private int _Damping_ModalAnalysis_Mode1 = 1;
        private int _Damping_ModalAnalysis_Mode2 = 2;

        #endregion Campi privati

        #region Campi Pubblici

        #region Generali

        /// <summary>
        /// Identifies the analysis; CheckPushoverModalAnalysisDefinition copies it into each
        /// PushModalSet it creates.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [IndexDb(true)]
        [Serialize()]
        public int Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal((int)TypeAnalysisEnum.Standard)]
        [Serialize()]
        public int AnalysisType
        {
            get
            {
                return _AnalysisType;
            }
            set
            {
                _AnalysisType = value;
            }
        }

        /// <summary>
        /// A plain cast of the same int field with no range check, so an int with no matching
        /// member reads back as that raw number typed as the enum.
        /// </summary>
        public TypeAnalysisEnum AnalysisTypeEnum
        {
            get
            {
                return (TypeAnalysisEnum)_AnalysisType;
            }
            set
            {
                _AnalysisType = (int)value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0)]
        [Serialize()]
        public TypeDirectionAnalisys Typedirection
        {
            get { return _typedirection; }
            set { _typedirection = value; }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0)]
        [Serialize()]
        public float DirectionAzimut
        {
            get
            {
                return _DirectionAzimut;
            }
            set
            {
                _DirectionAzimut = value;
                // Recomputes all three components from the new azimut and the current zenit;
                // setting azimut and then zenit passes through an intermediate vector until the
                // second setter settles it.
                SetDirection();
            }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0)]
        [Serialize()]
        public float DirectionZenit
        {
            get
            {
                return _DirectionZenit;
            }
            set
            {
                _DirectionZenit = value;
                SetDirection();
            }
        }

        /// <summary>
        /// Setting a component neither updates the angles nor renormalizes the vector, and any
        /// later angle change or SetDirection call overwrites it.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double DirX
        {
            get
            {
                return _DirX;
            }
            set
            {
                _DirX = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double DirY
        {
            get
            {
                return _DirY;
            }
            set
            {
                _DirY = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double DirZ
        {
            get
            {
                return _DirZ;
            }
            set
            {
                _DirZ = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double DirXDisp
        {
            get
            {
                return _DirXDisp;
            }
            set
            {
                _DirXDisp = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double DirYDisp
        {
            get
            {
                return _DirYDisp;
            }
            set
            {
                _DirYDisp = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double DirZDisp
        {
            get
            {
                return _DirZDisp;
            }
            set
            {
                _DirZDisp = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double Eccentricity
        {
            get
            {
                return _Eccentricity;
            }
            set
            {
                _Eccentricity = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int InitialAnalysisKey
        {
            get
            {
                return _initialAnalysisKey;
            }
            set
            {
                _initialAnalysisKey = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int InitialCombinationAnalysisKey
        {
            get
            {
                return _initialCombinationAnalysisKey;
            }
            set
            {
                _initialCombinationAnalysisKey = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public bool IsSeismic
        {
            get
            {
                return _IsSeismic;
            }
            set
            {
                _IsSeismic = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int LoadCombinationKey
        {
            get
            {
                return _LoadCombinationKey;
            }
            set
            {
                _LoadCombinationKey = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int LoadFunctionKey
        {
            get
            {
                return _LoadFunctionKey;
            }
            set
            {
                _LoadFunctionKey = value;
            }
        }
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double Mult
        {
            get
            {
                return _Mult;
            }
            set
            {
                _Mult = value;
            }
        }

        

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double ConvergenceTolerance
        {
            get
            {
                return _ConvergenceTolerance;
            }
            set
            {
                _ConvergenceTolerance = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(20)]
        [Serialize()]
        public int MaxIterations
        {
            get
            {
                return _MaxIterations;
            }
            set
            {
                _MaxIterations = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(50)]
        [Serialize()]
        public int SDB_MaxIterations
        {
            get
            {
                return _SDB_MaxIterations;
            }
            set
            {
                _SDB_MaxIterations = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0.01)]
        [Serialize()]
        public double SDB_Tolerance
        {
            get
            {
                return _SDB_Tolerance;
            }
            set
            {
                _SDB_Tolerance = value;
            }
        }


        /// <summary>
        /// Numeric selector read by SetFromOldParameters for Advanced analyses: 0 maps to Newmark,
        /// 1 to HHT, 2 to WBZ, anything else back to Newmark.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int DynamicMethod { get; set; }
    


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public TypeOfLoadDistribution TypeLoadDistribution
        {
            get
            {
                return _TypeLoadDistribution;
            }
            set
            {
                _TypeLoadDistribution = value;
            }
        }



        [SavedToDb("dbo.Analysis")]
        [DefaultVal(true)]
        [Serialize()]
        public bool ForceImposed {
            get
            {
                return _ForceImposed;
            }
            set
            {
                _ForceImposed = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public bool ForceControl
        {
            get
            {
                return _ForceControl;
            }
            set
            {
                _ForceControl = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public double TargetDisplacement
        {
            get
            {
                return _TargetDisplacement;
            }
            set
            {
                _TargetDisplacement = value;
            }
        }

        

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int MasterPoint
        {
            get
            {
                return _MasterPoint;
            }
            set
            {
                _MasterPoint = value;
            }
        }

        /// <summary>
        /// Keyed by an int id; GetNumExecuteStates counts the entries whose Exit is not
        /// NotExecuted.
        /// </summary>
        [SavedToDb("dbo.AnalysisStates")]
        [SerializeDictionary("States", false, false, 0, "State", "Id", false, false)]
        public SortedList<int, AnalysisState> States
        {
            get
            {
                return _states;
            }
            set
            {
                _states = value;
            }
        }

        /// <summary>
        /// Maps model point keys to an on/off flag; GetControlPoint takes the lowest key flagged
        /// true, since a SortedList enumerates in key order.
        /// </summary>
        [SavedToDb("dbo.AnalysisActiveModelPoints")]
        [SerializeDictionary("ActiveModelPoints", false, false, 0, "ActiveModelPoint", "Key", false, false)]
        [IndexDb(true)]
        public SortedList<int, bool> ActiveModelPoints
        {
            get
            {
                return _ActiveModelPoints;
            }
            set
            {
                _ActiveModelPoints = value;
            }
        }


        [SavedToDb("dbo.AnalysisDisplModelPoints")]
        [SerializeDictionary("DisplModelPoints", false, false, 0, "DisplModelPoint", "Key", false, false)]
        [IndexDb(true)]
        public SortedList<int, double> DisplModelPoints
        {
            get
            {
                return _DisplModelPoints;
            }
            set
            {
                _DisplModelPoints = value;
            }
        }




        /// <summary>
        /// SetDefaultIntegrationMethod and SetFromOldParameters may overwrite this, and
        /// GetMethodToString turns it into a display label.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [DefaultVal(AnalysisMethodEnum.StandardNewtonRaphson)]
        [Serialize()]
        public AnalysisMethodEnum Method
        {
            get { return _method; }
            set { _method = value; }
        }

        public NewmarkMethods NewmarkMethod
        {
            get { return _newmarkMethod; }
            set { _newmarkMethod = value; }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(3)]
        [Serialize()]
        public int NumberOfLanczosEigenVectors
        {
            get { return _numberOfLanczosEigenVectors; }
            set { _numberOfLanczosEigenVectors = value; }
        }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(1)]
        [Serialize()]
        public int NumberOfEigenModes
        {
            get { return _numberOfEigenModes; }
            set { _numberOfEigenModes = value; }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(ModalConvergenceCriteriaEnum.Frquency)]
        [Serialize()]
        public ModalConvergenceCriteriaEnum ModalConvergenceCriteria { get; set; }



        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0.01f)]
        [Serialize()]
        public double Dr2
        {
            get { return _dr2; }
            set { _dr2 = value; }
        }

        /// <summary>
        /// Computed on every read: the default Dr2 of 0.01 gives 0.1, and a negative Dr2 gives NaN.
        /// </summary>
        public double dr
        {
            get { return Math.Sqrt(_dr2); }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(100)]
        [Serialize()]
        public int DesiredIterations
        {
            get { return _DesiredIterations; }
            set { _DesiredIterations = value; }
        }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(true)]
        [Serialize()]
        public bool InitialForceControlledPhase { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(true)]
        [Serialize()]
        public bool CheckSecantStiffness { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0.4f)]
        [Serialize()]
        public float SecantStiffnessRatio  {get; set;}


        //Incremental DCM Method
        [SavedToDb("dbo.Analysis")]
        [DefaultVal(true)]
        [Serialize()]
        public bool InitFromDiscretization { get; set; }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(false)]
        [Serialize()]
        public bool UpdateDr2 { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(true)]
        [Serialize()]
        public bool IsMaxArcLengthRay { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0.01f)]
        [Serialize()]
        public float MaxArcLengthRay { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(true)]
        [Serialize()]
        public bool IsRestartArcLength { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(10)]
        [Serialize()]
        public int MaxRestartArcLength { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int StepSave { get; set; } = 1;

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(2.0f)]
        [Serialize()]
        public float ReduceRayArcLength { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(false)]
        [Serialize()]
        public bool IsRestartExecutedNotCompleted { get; set; }


        [SavedToDb("dbo.Analysis")]
        [DefaultVal(ArcLengthProcedureEnum.OnlyControlPoint)]
        [Serialize()]
        public ArcLengthProcedureEnum ArcLengthProcedure { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public float LineSearchTolerance { get; set; } = 0.8f;

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int LineSearchMaxIterations { get; set; } = 1000;

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public float LineSearchMaxEta { get; set; } = 10.0f;

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public float LineSearchMinEta { get; set; } = 0.1f;

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(IntegratorEnum.LoadControl)]
        [Serialize()]
        public IntegratorEnum IntegrationMethod
        {
            get { return _integrationMethod; }
            set { _integrationMethod = value; }
        }



        /// <summary>
        /// With opt 0, any integrator from NewmarkMethod to WBZ is reset to LoadControl; with any
        /// other opt, any integrator from LoadControl to FixedTimeStep becomes NewmarkMethod with
        /// ModifiedNewtonRaphson and fresh dynamic coefficients. The tests compare enum ordinals,
        /// so they depend on those members being declared in two contiguous blocks; a value outside
        /// both ranges is left as it is.
        /// </summary>
        public void SetDefaultIntegrationMethod(int opt)
        {

            if (opt == 0)
            {
                // For example, opt 0 with HHTmethod gives LoadControl, while opt 0 with
                // FixedTimeStep changes nothing.
                if ((int)IntegrationMethod >= (int)IntegratorEnum.NewmarkMethod && (int)IntegrationMethod <= (int)IntegratorEnum.WBZ)
                {
                    IntegrationMethod = IntegratorEnum.LoadControl;
                }

            }
            else
            {
                if ((int)IntegrationMethod >= (int)IntegratorEnum.LoadControl && (int)IntegrationMethod <= (int)IntegratorEnum.FixedTimeStep)
                {
                    // SetDynamicParameters must run after the integrator is set, because it picks
                    // gamma and beta from IntegrationMethod; run earlier, it would see the static
                    // integrator and set neither.
                    IntegrationMethod = IntegratorEnum.NewmarkMethod;
                    Method = AnalysisMethodEnum.ModifiedNewtonRaphson;
                    SetDynamicParameters();
                }
            }




        }


        /// <summary>
        /// Moves alfa and theta into accepted values, then sets gamma and beta from the current
        /// IntegrationMethod; any integrator other than NewmarkMethod, HHTmethod or WBZ leaves
        /// gamma and beta as they were.
        /// </summary>
        public void SetDynamicParameters()
        {


            // An alfa outside [-1, 1] is replaced by 0, not clamped to the nearest bound; for
            // example 1.5 becomes 0, so HHT then gets gamma 0.5 and beta 0.25, the same as
            // Newmark.
            if (DynamicAlfa < -1 || DynamicAlfa > 1) DynamicAlfa = 0.0f;

            // Theta below 1 is reset to 1.42; none of the coefficients set here depend on theta.
            if (DynamicTheta < 1) DynamicTheta = 1.42f;

            if (IntegrationMethod == IntegratorEnum.NewmarkMethod)
            {
                // Constant average acceleration values, fixed whatever alfa holds.
                DynamicGamma = 0.5f;
                DynamicBeta = 0.25f;
            }

            if (IntegrationMethod == IntegratorEnum.HHTmethod)
            {
                // Worked example with the default alfa -0.33: gamma = 0.5 + 0.33 = 0.83 and beta =
                // (1.33)^2 / 4 ≈ 0.442. Alfa is clamped first, so it is always within [-1, 1]
                // here.
                DynamicGamma = 0.5f - DynamicAlfa;
                DynamicBeta = (1 - DynamicAlfa) * (1 - DynamicAlfa) / 4.0f;
            }

            if (IntegrationMethod == IntegratorEnum.WBZ)
            {
                // WBZ gets fixed gamma 0.5 and beta 1/6 here, independent of alfa.
                DynamicGamma = 0.5f;
                DynamicBeta = 1.0f / 6.0f;
            }

        }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(true)]
        public bool DampingMode {
            get
            {
                return _DampingModes;
            }
            set
            {
                _DampingModes = value;
            }
        }

        /// <summary>
        /// Has no storage or persistence attributes of its own and reads and writes
        /// PushModal_ModalAnalysisKey, so setting the damping modal analysis also changes the
        /// push-modal one, and the reverse.
        /// </summary>
        public int Damping_ModalAnalysisKey
        {
            get
            {
                return PushModal_ModalAnalysisKey;
            }
            set
            {
                PushModal_ModalAnalysisKey = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public int Damping_ModalAnalysis_Mode1
        {
            get
            {
                return _Damping_ModalAnalysis_Mode1;
            }
            set
            {
                _Damping_ModalAnalysis_Mode1 = value;
            }
        }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(2)]
        public int Damping_ModalAnalysis_Mode2
        {
            get
            {
                return _Damping_ModalAnalysis_Mode2;
            }
            set
            {
                _Damping_ModalAnalysis_Mode2 = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0.05f)]
        public float DampingRatio1 { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(DampingCriterionEnum.Rayleigh)]
        public DampingCriterionEnum DampingCriterion { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0.05f)]
        public float DampingRatio2 { get; set; }



        /// <summary>
        /// Reset to 0 by SetDynamicParameters when outside [-1, 1]; for HHT it sets both gamma and
        /// beta there.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(-0.33f)]
        public float DynamicAlfa { get; set; }



        /// <summary>
        /// Overwritten by SetDynamicParameters for Newmark, HHT and WBZ, so a value set here lasts
        /// only with other integrators or until that method runs; DynamicBeta behaves the same way.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0.5f)]
        public float DynamicGamma { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0.25f)]
        public float DynamicBeta { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1.42f)]
        public float DynamicTheta { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0.005f)]
        public float AnalysisStepSize { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1.0f)]
        public float FirstFrequency { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(2.0f)]
        public float SecondFrequency { get; set; }




        [SavedToDb("dbo.DynamicLoads")]
        [SerializeDictionary("DynamicLoads", false, false, 0, "DynamicLoad", "Id", false, false)]
        public SortedList<int, DynamicLoad> DynamicLoads
        {
            get
            {
                return _dynamicLoads;
            }
            set
            {
                _dynamicLoads = value;
            }
        }



        [SavedToDb("dbo.StageItem")]
        [SerializeList("StageDefinitions", false, false, 0, "StageDefinition", false, false)]
        public List<StageDefinition> StageDefinitions
        {
            get
            {
                return _stageDefinitions;
            }
            set
            {
                _stageDefinitions = value;
            }
        }

        [SavedToDb("dbo.StageItem")]
        [SerializeDictionary("StageItems", false, false, 0, "StageItem", "Id", false, false)]
        public  SortedList<int, Objects.Loads.StageItem> StageItems
        {
            get
            {
                return _stageItems;
            }
            set
            {
                _stageItems = value;
            }
        }




        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(20)]
        public int InitialReformations { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(10)]
        public int StepReduction { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(10)]
        public int DivergenceIteration { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1000)]
        public int ScaledIterations { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0)]
        public int TotalRelaxLevel { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1e9f)]
        public float MaximumConvergence { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(10)]
        public int ArcFlowIterations { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public int ConvergenceToleranceForce { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public int ConvergenceToleranceMoment { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public int ConvergenceToleranceDisplacement { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public int ConvergenceToleranceRotation { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public float MaximumTolerance { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1e9f)]
        public float WorkReference { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(ConvegenceCriteriaEnum.ForceMoment)]
        public ConvegenceCriteriaEnum BradeviaConvergenceCriteria  { get; set; }


        /// <summary>
        /// An alias of BradeviaConvergenceCriteria, with no storage of its own.
        /// </summary>
        public ConvegenceCriteriaEnum ConvergenceCriteria
        {
            get
            {
                return BradeviaConvergenceCriteria;
            }
            set
            {
                BradeviaConvergenceCriteria = value;
            }
        }

        [SavedToDb("dbo.BradeviaPhases")]
        [SerializeDictionary("BradeviaPhases", false, false, 0, "BradeviaPhase", "Id", false, false)]
        public SortedList<int, BradeviaPhaseItem> BradeviaPhases
        {
            get
            {
                return _BradeviaPhases;
            }
            set
            {
                _BradeviaPhases = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(true)]
        public bool hasStress { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int MainGroupKey { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public bool UsePartitionModeling { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(10)]
        public int OutputFrequency { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(true)]
        public bool LocalDisplacement { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(100)]
        public int StepsEquilibrium { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public float EndOfStagesEquilibrium { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        
        public BradeviaIntegrationSchemeEnum BradeviaIntegrationScheme
        {
            get
            {
                return _BradeviaIntegrationScheme;
            }
            set
            {
                _BradeviaIntegrationScheme = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0)]
        public float BradeviaMassDampingParameter { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0)]
        public float BradeviaStiffDampingParameter { get; set; }



        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0)]
        public float BradeviaNormalsCoincidenceAngle { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(false)]
        public bool ALS { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(10)]
        public int MaxNumberALS { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(2)]
        public int LoadFactorALS { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(false)]
        public bool LoadReductionRatioToStop { get; set; }

        [SavedToDb("dbo.Analysis")]
        [DefaultVal(0.8f)]
        [Serialize()]
        public float LoadReductionRatioToStopValue { get; set; }

        /// <summary>
        /// Shared with Damping_ModalAnalysisKey, which reads and writes this same property.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public int PushModal_ModalAnalysisKey { get; set; }


        /// <summary>
        /// CheckPushoverModalAnalysisDefinition keeps this at 0, or within 1 to the mode count.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(1)]
        public int PushModal_SingleMode { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0)]
        public int PushModal_Spectrum { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(PushModalTypeEnum.Elastic)]
        public PushModalTypeEnum PushModal_Type { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(0.6f)]
        public float PushModalMassMin { get; set; }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        public float PushModalMass { get; set; }


        /// <summary>
        /// The setter accepts null; CheckPushoverModalAnalysisDefinition creates a new list when it
        /// finds one.
        /// </summary>
        [SavedToDb("dbo.PushModalSet")]
        [SerializeDictionary("PushModalSettings", false, false, 0, "PushModalSet", "Id", false, false)]
        public SortedList<int, PushModalSet> PushModalSettings
        {
            get
            {
                return _PushModalSettings;
            }
            set
            {
                _PushModalSettings = value;
            }
        }


        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(ModalCombinationRuleEnum.SRSS)]
        public  ModalCombinationRuleEnum ModalCombinationRule
        {
            get
            {
                return _ModalCombinationRule;
            }
            set
            {
                _ModalCombinationRule = value;
            }
        }


        private  ModalCombinationRuleEnum _ModalCombinationRule;

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(100)]
        public double maxU
        {
            get { return _maxU; }
            set { _maxU = value; }
        }


        private double _maxU = 100.0;

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(PdeltaEffectEnum.None)]
        public PdeltaEffectEnum PdeltaEffect { get; set; }

        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(false)]
        public bool DampingMatrixNonClassic
        {
            get; set;
        }

        /// <summary>
        /// Starts true both by its initializer and by its DefaultVal, while DampingMatrixNonClassic
        /// starts false.
        /// </summary>
        [SavedToDb("dbo.Analysis")]
        [Serialize()]
        [DefaultVal(true)]
        public bool DampingMatrixClassic
        {
            get; set;
        } = true;

        #endregion Generali

        #endregion Campi Pubblici

        #endregion CAMPI

        #region OPERAZIONI PER PARAMETRI DI ANALISI

        #region INIZIALIZZAZIONE E COSTRUZIONE
        /// <summary>
        /// Costruttore vuoto
        /// </summary>
        public Analysis()
        {
            // Field initializers have already run by the time init is called, so init only has to
            // create the five collections left null and set the type.
            init(); //Inizializzatore delle strutture di memoria
        }

        /// <summary>
        /// Inizializzatore delle strutture di memoria
        /// </summary>
        public void init()
        {
            // Each call replaces these with new empty lists, dropping any states, loads, phases,
            // stage items and push-modal sets already held; references taken earlier keep pointing
            // at the old lists.
            _states = new SortedList<int, AnalysisState>();
            _dynamicLoads = new SortedList<int, DynamicLoad>();
            _BradeviaPhases = new SortedList<int, BradeviaPhaseItem>();
            _stageItems = new SortedList<int, Objects.Loads.StageItem>();
            _PushModalSettings = new SortedList<int, PushModalSet>();

            // Resets the type to Standard on every call, not only at construction.
            AnalysisTypeEnum = TypeAnalysisEnum.Standard;
        }

        #endregion INIZIALIZZAZIONE E COSTRUZIONE

        #region FUNZIONI A SUPPORTO E OPERAZIONI AUSILIARIE

        /// <summary>
        /// Chooses the control point in three tiers. First MasterPoint if the model holds it, then
        /// the lowest-keyed active point the model holds, then the model's first key. Key 0 doubles
        /// as "not found", so the first two tiers never return a point whose key is 0. For example,
        /// MasterPoint 12 absent, ActiveModelPoints {3: false, 5: true, 9: true} and point 5
        /// present give 5.
        /// </summary>
        public int GetControlPoint()
        {
            int key = 0;
            if (Model.GetIstance().Collections.ModelPoints.Collection.ContainsKey(_MasterPoint)) 
                {
                key = _MasterPoint;
            
             }
            else
            {
                // With no point flagged true, FirstOrDefault yields a default pair whose Key is 0,
                // which the key == 0 test below treats as nothing found.
                int Key = _ActiveModelPoints.Where(x => x.Value == true).FirstOrDefault().Key;
                if (Model.GetIstance().Collections.ModelPoints.Collection.ContainsKey(Key))
                {
                    key = Key;
                }
            }
            // Last resort: the model's first point key, taken whenever both tiers above left key
            // at 0.
            if(key==0) key= Model.GetIstance().Collections.ModelPoints.GetFirstKey();
            return key;
        }


        /// <summary>
        /// Keeps PushModal_SingleMode a usable mode number and PushModalSettings at one entry per
        /// mode. The parameter shadows the NumberOfEigenModes property, so every check uses the
        /// count passed in.
        /// </summary>
        public void CheckPushoverModalAnalysisDefinition(int NumberOfEigenModes)
        {
            // A mode below 1 becomes 1 when there are several modes and 0 when there is at most
            // one: count 4 and mode 0 give 1, count 1 and mode 0 give 0, while count 1 and mode 1
            // is left at 1.
            if (PushModal_SingleMode < 1)
            {
                if (NumberOfEigenModes > 1)
                {
                    PushModal_SingleMode = 1;
                }
                else
                {
                    PushModal_SingleMode = 0;
                }
            }

            // A mode above the count gets the same treatment: count 4 and mode 7 give 1, and with
            // a count of 0 any mode from 1 upward becomes 0.
            if (PushModal_SingleMode > NumberOfEigenModes)
            {
                if (NumberOfEigenModes > 1)
                {
                    PushModal_SingleMode = 1;
                }
                else
                {
                    PushModal_SingleMode = 0;
                }
            }

            // Only reached when PushModalSettings was assigned null, since init creates it.
            if (PushModalSettings == null)
            {
                PushModalSettings = new SortedList<int, PushModalSet>();
            }

            // Only the count is compared. When it differs, every entry is discarded, including any
            // State already switched on, and modes 1..N are added with State false and this
            // analysis's Key. When it matches, the existing entries are kept as they are, even if
            // their keys are not 1..N.
            if (PushModalSettings.Count != NumberOfEigenModes)
            {
                PushModalSettings.Clear();
                for (int mode = 1; mode <= NumberOfEigenModes; mode++)
                {
                    PushModalSet set = new PushModalSet() { Key = this.Key, Mode = mode, State = false };
                    PushModalSettings.Add(set.Mode, set);
                }
            }
        }


        /// <summary>
        /// Mi permette di ottenere il nome dell'analisi in base alla combinazione
        /// </summary>
        /// <param name="Combination">[int]Identificativo della combinazione attuale</param>
        public string GetName(SortedList<int, Objects.Loads.LoadCombination> loadCombinations, int Combination)
        {
            // Builds a display name for one combination row: a schema row gives "Name | schema |
            // Position p", a multi-row combination without schema gives "Name (n)", and a single
            // row gives the bare Name. Combination is 1-based and maps to row Combination - 1.
            try
            {
                // Push-modal analyses skip combinations entirely and always show the bare Name.
                if (AnalysisTypeEnum == TypeAnalysisEnum.PushModal) return Name;
                Objects.Loads.LoadCombination comb = loadCombinations[this.LoadCombinationKey];
                int i = Combination - 1;
                string schema = "";
                // The Schema column is optional and a DBNull cell counts as no schema; "NoSchema"
                // is then treated the same as an empty cell.
                if (comb.Coefficient.Columns.Contains("Schema") && comb.Coefficient.Rows[i]["Schema"] != DBNull.Value)
                {
                    schema = comb.Coefficient.Rows[i]["Schema"].ToString();
                }

                if (schema != "" && schema != "NoSchema")
                {
                    // Position is read without checking that the column exists; a missing column
                    // or a row index out of range throws and is caught below, giving the bare
                    // Name.
                    string position = comb.Coefficient.Rows[i]["Position"].ToString();
                    schema = Name + " | " + schema + " | Position " + position;
                    // Replaces underscores in the whole result, Name included: Name "Push_A",
                    // schema "S_1" and position 3 give "Push.A | S.1 | Position 3".
                    schema = schema.Replace('_', '.');
                }
                else if (comb.Coefficient.Rows.Count > 1)
                    schema = Name + " (" + Combination.ToString() + ")";
                else
                {
                    schema = Name;
                }


                return schema;
            }

            catch (Exception ex)
            {
                // Any failure, such as a LoadCombinationKey missing from the list, is logged at
                // Critical level, and the bare Name is returned instead of the exception
                // propagating.
                Logger.Log(ex, String.Format("Try to get Analysis Name: {0} ({1})", Name, Combination), DebugLevel.Critical);
                return Name;
            }

        }

        /// <summary>
        /// Uses the same schema lookup as GetName but drops the Position part, the push-modal
        /// shortcut and the error handling, so a missing combination key or row throws to the
        /// caller. Without a schema it always appends the number, even for a single-row
        /// combination: Name "A" and combination 1 give "A (1)".
        /// </summary>
        public string GetNameWithoutPosition(SortedList<int, Objects.Loads.LoadCombination> loadCombinations, int Combination)
        {
            Objects.Loads.LoadCombination comb = loadCombinations[this.LoadCombinationKey];
            int i = Combination - 1;
            string schema = "";
            if (comb.Coefficient.Columns.Contains("Schema") && comb.Coefficient.Rows[i]["Schema"] != DBNull.Value)
            {
                schema = comb.Coefficient.Rows[i]["Schema"].ToString();
            }

            if (schema != "" && schema != "NoSchema")
            {
                schema = Name + " | " + schema;
                schema = schema.Replace('_', '.');
            }
            else
                schema = Name + " (" + Combination.ToString() + ")";

            return schema;
        }



        /// <summary>
        /// Crea un clone oggetto Analisi passato come argomento
        /// </summary>
        /// 
        /// <param name="source">Oggetto da clonare</param>
        public static Analysis Clone(Analysis source)
        {
            // Deep copy through a binary serialization round trip, so the child lists and their
            // items are new objects, not shared with source.
            return Clone<Analysis>(source);
        }

        private static T Clone<T>(T source)
        {
            // The type check comes before the null check, so a non-serializable T throws even for
            // a null source; for Analysis the check passes because the class carries Serializable.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            // Serialize walks every field, so a field type that is not serializable makes it throw
            // a SerializationException even though T itself passed the check above.
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                // Rewinds to the start, because Serialize leaves the position at the end and
                // Deserialize reads from the current position.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }



        /// <summary>
        /// Names an axis when one component has magnitude within 1e-5 of 1, checking X, then Y,
        /// then Z, and otherwise lists the three components. For example (0, -1, 0) gives "-Y" and
        /// (0.7071, 0.7071, 0) gives "0.7071, 0.7071, 0". SetDirectionAngleInSimpleMode matches on
        /// this text in lower case.
        /// </summary>
        public string GetDirectionAsString()

        {
            double tol = 1.0e-5;

            // Only the one component is tested and the others are ignored, so (1, 0.5, 0) still
            // reads as "+X".
            if (Math.Abs(DirX) > 1 - tol && Math.Abs(DirX) < 1 + tol)
            {
                if (DirX > 0)
                {
                    return "+X";
                }
                else
                {
                    return "-X";
                }
            }
            else if (Math.Abs(DirY) > 1 - tol && Math.Abs(DirY) < 1 + tol)
            {
                if (DirY > 0)
                {
                    return "+Y";
                }
                else
                {
                    return "-Y";
                }
            }
            else if (Math.Abs(DirZ) > 1 - tol && Math.Abs(DirZ) < 1 + tol)
            {
                if (DirZ > 0)
                {
                    return "+Z";
                }
                else
                {
                    return "-Z";
                }
            }
            else
            {
                // The interpolated string formats with the current culture, so the decimal
                // separator inside each number follows the running culture.
                return $"{DirX}, {DirY}, {DirZ}";
            }
        }

        /// <summary>
        /// Same axis test and order as GetDirectionAsString, but returns a lower-case axis letter
        /// followed by a space when positive or by " -" when negative; for example DirY = -1 gives
        /// "y -". A direction not along an axis falls back to the comma-separated components.
        /// </summary>
        public string GetDirectionBradevia()

        {
            double tol = 1.0e-5;

            if (Math.Abs(DirX) > 1 - tol && Math.Abs(DirX) < 1 + tol)
            {
                if (DirX > 0)
                {
                    return "x ";
                }
                else
                {
                    return "x -";
                }
            }
            else if (Math.Abs(DirY) > 1 - tol && Math.Abs(DirY) < 1 + tol)
            {
                if (DirY > 0)
                {
                    return "y ";
                }
                else
                {
                    return "y -";
                }
            }
            else if (Math.Abs(DirZ) > 1 - tol && Math.Abs(DirZ) < 1 + tol)
            {
                if (DirZ > 0)
                {
                    return "z ";
                }
                else
                {
                    return "z -";
                }
            }
            else
            {
                return $"{DirX}, {DirY}, {DirZ}";
            }
        }

        /// <summary>
        /// Works only on its arguments, which shadow the ForceControl property: displacement alone
        /// gives Displacement, both flags give ForceDispMonitored, and force alone or neither flag
        /// gives Force.
        /// </summary>
        public UtilityLibrary.Tipi.TypeOfLoadTypeEnum TypeOfLoad(bool ForceControl, bool DispControl)
        {
            if (ForceControl == false && DispControl == true)
            {
                return TypeOfLoadTypeEnum.Displacement;
            }
            else if (ForceControl == true && DispControl == true)
            {
                return TypeOfLoadTypeEnum.ForceDispMonitored;
            }
            else
            {
                return TypeOfLoadTypeEnum.Force;
            }
        }


        public Microsoft.Xna.Framework.Vector3 GetDirection()
        {
            // Narrows each double to float, so each component keeps about seven significant
            // digits.
            return new Microsoft.Xna.Framework.Vector3((float)(DirX), (float)(DirY), (float)(DirZ));
        }

        /// <summary>
        /// Same tolerance and order as GetDirectionAsString but ignores sign, so -X and +X both
        /// give X; any direction not along an axis gives Total.
        /// </summary>
        public DirectionEnum GetDirectionEnum()
        {

            double tol = 1.0e-5;

            if (Math.Abs(DirX) > 1 - tol && Math.Abs(DirX) < 1 + tol)
            {
                return DirectionEnum.X;
            }
            else if (Math.Abs(DirY) > 1 - tol && Math.Abs(DirY) < 1 + tol)
            {
                return DirectionEnum.Y;
            }
            else if (Math.Abs(DirZ) > 1 - tol && Math.Abs(DirZ) < 1 + tol)
            {
                return DirectionEnum.Z;
            }
            else
            {
                return DirectionEnum.Total;
            }

        }

        /// <summary>
        /// Reads the analysis passed in, not this instance. Indices 0 to 5 stand for +X, -X, +Y,
        /// -Y, +Z, -Z, the order SetDirectionComboBoxSimple uses, so index 3 goes to azimut 270 and
        /// back to 3. A direction not along an axis returns 0, the same as +X.
        /// </summary>
        public int GetDirectionComboBoxItem(Analysis an)
        {
            double tol = 1.0e-5;

            if (Math.Abs(an.DirX) > 1 - tol && Math.Abs(an.DirX) < 1 + tol)
            {
                if (an.DirX > 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else if (Math.Abs(an.DirY) > 1 - tol && Math.Abs(an.DirY) < 1 + tol)
            {
                if (an.DirY > 0)
                {
                    return 2;
                }
                else
                {
                    return 3;
                }
            }
            else if (Math.Abs(an.DirZ) > 1 - tol && Math.Abs(an.DirZ) < 1 + tol)
            {
                if (an.DirZ > 0)
                {
                    return 4;
                }
                else
                {
                    return 5;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Sets the angle fields directly rather than through the properties, so SetDirection runs
        /// once at the end instead of after each angle. An index outside 0 to 5 leaves both angles
        /// as they were, yet the components are still recomputed from them, which discards any
        /// components set directly.
        /// </summary>
        public void SetDirectionComboBoxSimple(int index)

        {
            switch (index)
            {
                case 0:
                    _DirectionAzimut = 0;
                    _DirectionZenit = 0;
                    break;
                case 1:
                    _DirectionAzimut = 180;
                    _DirectionZenit = 0;
                    break;
                case 2:
                    _DirectionAzimut = 90;
                    _DirectionZenit = 0;
                    break;
                case 3:
                    _DirectionAzimut = 270;
                    _DirectionZenit = 0;
                    break;
                case 4:
                    _DirectionAzimut = 0;
                    _DirectionZenit = 90;
                    break;
                case 5:
                    _DirectionAzimut = 0;
                    _DirectionZenit = -90;
                    break;
                default:
                    break;
            }




            SetDirection();


        }

        /// <summary>
        /// Converts the two angles to Cartesian form, in degrees as the values 90, 180 and 270 used
        /// in this class show: DirX = cos(az)cos(zen), DirY = sin(az)cos(zen), DirZ = sin(zen).
        /// Azimut 90 and zenit 0 give (0, 1, 0); zenit 90 gives (0, 0, 1) whatever the azimut; any
        /// pair of angles gives unit length.
        /// </summary>
        public void SetDirection()
        {
            
            DirX = MatrixManipulation.Cosd(_DirectionAzimut, 6) * MatrixManipulation.Cosd(_DirectionZenit, 6);
            DirY = MatrixManipulation.Sind(_DirectionAzimut, 6) * MatrixManipulation.Cosd(_DirectionZenit, 6);
            DirZ = MatrixManipulation.Sind(_DirectionZenit, 6);

        }



        /// <summary>
        /// Static3D becomes Standard and Dynamic3D becomes Advanced first, so in the same call such
        /// analyses then pass through the Standard or Advanced blocks below. SetDynamicParameters
        /// is not called, so gamma and beta keep their stored values after the integrator changes.
        /// </summary>
        public void SetFromOldParameters()
        {
            if (AnalysisTypeEnum == TypeAnalysisEnum.Static3D)
            {
                AnalysisTypeEnum = TypeAnalysisEnum.Standard;
            }
            if (AnalysisTypeEnum == TypeAnalysisEnum.Dynamic3D)
            {
                AnalysisTypeEnum = TypeAnalysisEnum.Advanced;
            }

            if (AnalysisTypeEnum == TypeAnalysisEnum.Standard)
            {
                // A Standard analysis with Newmark integration is moved to a static integrator:
                // LoadControl with force control on when not seismic, FixedTimeStep with force
                // control off when seismic.
                if (IntegrationMethod == IntegratorEnum.NewmarkMethod)
                {
                    if (IsSeismic == false)
                    {
                        _ForceControl = true;
                        IntegrationMethod = IntegratorEnum.LoadControl;
                    }
                    else
                    {
                        _ForceControl = false;
                        IntegrationMethod = IntegratorEnum.FixedTimeStep;
                    }
                }

                // LinearStep is replaced by a Newton-Raphson variant. When seismic it gets
                // StandardNewtonRaphson, FixedTimeStep, 1000 iterations and Dr2 0.0002, so dr
                // becomes about 0.01414. When not seismic it gets ModifiedNewtonRaphson,
                // LoadControl and 10000 iterations, with Dr2 unchanged.
                if (Method == AnalysisMethodEnum.LinearStep)
                {
                    if (_IsSeismic == true)
                    {
                        _ForceControl = false;
                        Method = AnalysisMethodEnum.StandardNewtonRaphson;
                        IntegrationMethod = IntegratorEnum.FixedTimeStep;
                        _MaxIterations = 1000;
                        _dr2 = 0.0002;
                    }
                    else
                    {
                        _ForceControl = true;
                        Method = AnalysisMethodEnum.ModifiedNewtonRaphson;
                        IntegrationMethod = IntegratorEnum.LoadControl;
                        _MaxIterations = 10000;
                    }
                }
                else if (Method == AnalysisMethodEnum.ArcLength)
                {
                    // Both arc-length methods keep their Newton-Raphson flavour, standard or
                    // modified, and move to FixedTimeStep; force control and iteration limits are
                    // left as they were.
                    Method = AnalysisMethodEnum.StandardNewtonRaphson;
                    IntegrationMethod = IntegratorEnum.FixedTimeStep;
                }
                else if (Method == AnalysisMethodEnum.ArcLengthModified)
                {
                    Method = AnalysisMethodEnum.ModifiedNewtonRaphson;
                    IntegrationMethod = IntegratorEnum.FixedTimeStep;
                }
            }
            if (AnalysisTypeEnum == TypeAnalysisEnum.Advanced)
            {
                // DynamicMethod picks the dynamic integrator, and an unknown value falls back to
                // Newmark just as 0 does.
                if (DynamicMethod == 0)
                {
                    IntegrationMethod = IntegratorEnum.NewmarkMethod;
                }
                else if (DynamicMethod == 1)
                {
                    IntegrationMethod = IntegratorEnum.HHTmethod;
                }
                else if (DynamicMethod == 2)
                {
                    IntegrationMethod = IntegratorEnum.WBZ;
                }
                else
                {
                    IntegrationMethod = IntegratorEnum.NewmarkMethod;
                }
            }

        }

        public void SetDirectionAngleInSimpleMode()
        {
            // Only Simple mode is handled; in any other mode the method returns without changing
            // anything.
            if (this._typedirection == TypeDirectionAnalisys.Simple)
            {
                // The label is computed once, before matching; a direction not along an axis
                // matches no case and leaves the angles as they were.
                switch (this.GetDirectionAsString().ToLower())
                {
                    case "+x":
                        // Each angle setter already calls SetDirection, so after DirectionAzimut
                        // the vector briefly mixes the new azimut with the old zenit until
                        // DirectionZenit is set.
                        DirectionAzimut = 0;
                        DirectionZenit = 0;
                        break;
                    case "+y":
                        DirectionAzimut = 90;
                        DirectionZenit = 0;
                        break;
                    case "-x":
                        DirectionAzimut = 180;
                        DirectionZenit = 0;
                        break;
                    case "-y":
                        DirectionAzimut = 270;
                        DirectionZenit = 0;
                        break;
                    case "-z":
                        DirectionAzimut = 0;
                        DirectionZenit = -90;
                        break;
                    case "+z":
                        DirectionAzimut = 0;
                        DirectionZenit = 90;
                        break;
                }
                // Recomputes once more; for a direction not along an axis this rebuilds DirX, DirY
                // and DirZ from the stored angles, replacing components that were set directly.
                SetDirection();
            }
        }

        #endregion FUNZIONI A SUPPORTO E OPERAZIONI AUSILIARIE

        #region FUNZIONI DI VISUALIZZAZIONE

        /// <summary>
        /// Override del metodo ToString gli fa restituire il valore che contiene
        /// la proprietà Name di questa classe
        /// </summary>
        /// <returns>Restituisce il nome</returns>
        public override string ToString()
        {
            // Returns Name as it is, which stays null until a name is assigned, since neither the
            // constructor nor init sets it.
            return Name;
        }

        /// <summary>
        /// Get analysis method to String
        /// </summary>
        /// <returns></returns>
        public string GetMethodToString(bool withNewtonRaphson)
        {
            // withNewtonRaphson matters only for the eight line-search methods, where false drops
            // the Standard or Modified prefix so both variants of a search share one label; any
            // method not listed gives an empty string.
            switch (Method)
            {
                case AnalysisMethodEnum.LinearStep:
                    return "Linear Step";
                case AnalysisMethodEnum.DisplacementImposed:
                    return "Displacement Imposed";
                case AnalysisMethodEnum.IndirectDisplacementControl:
                    return "Indirect Displacement Control";
                case AnalysisMethodEnum.StandardNewtonRaphson:
                    return "Standard Newton Raphson";
                case AnalysisMethodEnum.ModifiedNewtonRaphson:
                    return "Modified Newton Raphson";
                case AnalysisMethodEnum.ArcLength:
                    return "Arc Length";
                case AnalysisMethodEnum.ArcLengthModified:
                    return "Arc Length Modified";

                case AnalysisMethodEnum.StandardSecantLineSearch:
                    if(!withNewtonRaphson) return "Secant LineSearch";
                    return "Standard Secant LineSearch";
                case AnalysisMethodEnum.StandardRegulaFalsiLineSearch:
                    if (!withNewtonRaphson) return "Regula Falsi LineSearch";
                    return "Standard Regula Falsi LineSearch";
                case AnalysisMethodEnum.StandardBisectionLineSearch:
                    if (!withNewtonRaphson) return "Bisection LineSearch";
                    return "Standard Bisection LineSearch";
                case AnalysisMethodEnum.StandardInitialInterpolatedLineSearch:
                    if (!withNewtonRaphson) return "Initial Interpolated LineSearch";
                    return "Standard Initial Interpolated LineSearch";
                case AnalysisMethodEnum.ModifiedSecantLineSearch:
                    if (!withNewtonRaphson) return "Secant LineSearch";
                    return "Modified Secant LineSearch";
                case AnalysisMethodEnum.ModifiedRegulaFalsiLineSearch:
                    if (!withNewtonRaphson) return "Regula Falsi LineSearch";
                    return "Modified Regula Falsi LineSearch";
                case AnalysisMethodEnum.ModifiedBisectionLineSearch:
                    if (!withNewtonRaphson) return "Bisection LineSearch";
                    return "Modified Bisection LineSearch";
                case AnalysisMethodEnum.ModifiedInitialInterpolatedLineSearch:
                    if (!withNewtonRaphson) return "Initial Interpolated LineSearch";
                    return "Modified Initial Interpolated LineSearch";

                case AnalysisMethodEnum.KrylovNewton:
                    return "Krylov Newton";
                case AnalysisMethodEnum.Broyden:
                    return "Broyden";
                case AnalysisMethodEnum.BFGS:
                    return "BFGS";
                case AnalysisMethodEnum.AcceleratedNewton:
                    return "Accelerated Newton";
                case AnalysisMethodEnum.PeriodicNewton:
                    return "Periodic Newton";

                
                default:
                    return "";
            }


        }

        /// <summary>
        /// Counts the states that have actually run, meaning any exit status other than NotExecuted.
        /// </summary>
        public int GetNumExecuteStates()
        {
            // States must not be null here; init creates it, but its setter accepts null.
            return States.Values.Where(x => x.Exit != AnalysisStateExitEnum.NotExecuted).Count();
        }

        #endregion FUNZIONI DI VISUALIZZAZIONE

        #endregion OPERAZIONI PER PARAMETRI DI ANALISI
    }
}
