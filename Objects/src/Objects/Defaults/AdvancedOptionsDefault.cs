using UtilityLibrary;
using TeltaZo;
using UtilityLibrary.Tipi;
using System;

namespace Objects.Defaults
{
    /// <summary>
    /// Persisted meshing, tolerance and solver options; SetFromDefault and SetToDefault copy them
    /// between this object and the global defaults.
    /// </summary>
    [Serializable]
    public class AdvancedOptionsDefault
    {
        private float _ToleranceNode;
        private float _TolerancePlane;
        private float _ArcoMesherQuadLengthMax;
        private int _ArcoMesherQuadNumMin;
        private float _DomeMesherQuadLengthMax;
        private int _DomeMesherQuadNumMinVertical;
        private int _DomeMesherQuadNumMinHorizontal;
        private float _DrumMesherQuadLengthMax;
        private int _DrumMesherQuadNumMinVertical;
        private int _DrumMesherQuadNumMinHorizontal;
        private float _VaultMesherQuadLengthMax;
        private int _VaultMesherQuadNumMin1;
        private int _VaultMesherQuadNumMin2;
        private float _WallMesherPendenzaMax;
        private float _WallMesherA;
        private float _WallMesherQuadLengthMax;
        private int _InterfaceNrow;
        private double _InterfaceImax;
        private MassMatrixTypeEnum _MassMatrixType;
        private SolverEnum _solver;
        private MethodSVSenum _methodSVS;

        /// <summary>
        /// Each option is saved to the same table, read from DefaultValues and given the DefaultVal
        /// shown when none is stored.
        /// </summary>
        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(3)]
        [Serialize]
        public int InterfaceNrow
        {
            get => _InterfaceNrow;
            set => _InterfaceNrow = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(0.01f)]
        [Serialize]
        public float ToleranceNode
        {
            get => _ToleranceNode;
            set => _ToleranceNode = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(0.01f)]
        [Serialize]
        public float TolerancePlane
        {
            get => _TolerancePlane;
            set => _TolerancePlane = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(40)]
        [Serialize]
        public double InterfaceImax
        {
            get => _InterfaceImax;
            set => _InterfaceImax = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(25)]
        [Serialize]
        public float WallMesherPendenzaMax
        {
            get => _WallMesherPendenzaMax;
            set => _WallMesherPendenzaMax = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(0.3f)]
        [Serialize]
        public float WallMesherA
        {
            get => _WallMesherA;
            set => _WallMesherA = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(100)]
        [Serialize]
        public float WallMesherQuadLengthMax
        {
            get => _WallMesherQuadLengthMax;
            set => _WallMesherQuadLengthMax = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(50)]
        [Serialize]
        public float VaultMesherQuadLengthMax
        {
            get => _VaultMesherQuadLengthMax;
            set => _VaultMesherQuadLengthMax = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(1)]
        [Serialize]
        public int VaultMesherQuadNumMin1
        {
            get => _VaultMesherQuadNumMin1;
            set => _VaultMesherQuadNumMin1 = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(1)]
        [Serialize]
        public int VaultMesherQuadNumMin2
        {
            get => _VaultMesherQuadNumMin2;
            set => _VaultMesherQuadNumMin2 = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(100)]
        [Serialize]
        public float DrumMesherQuadLengthMax
        {
            get => _DrumMesherQuadLengthMax;
            set => _DrumMesherQuadLengthMax = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(1)]
        [Serialize]
        public int DrumMesherQuadNumMinVertical
        {
            get => _DrumMesherQuadNumMinVertical;
            set => _DrumMesherQuadNumMinVertical = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(1)]
        [Serialize]
        public int DrumMesherQuadNumMinHorizontal
        {
            get => _DrumMesherQuadNumMinHorizontal;
            set => _DrumMesherQuadNumMinHorizontal = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(30)]
        [Serialize]
        public float ArcoMesherQuadLengthMax
        {
            get => _ArcoMesherQuadLengthMax;
            set => _ArcoMesherQuadLengthMax = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(4)]
        [Serialize]
        public int ArcoMesherQuadNumMin
        {
            get => _ArcoMesherQuadNumMin;
            set => _ArcoMesherQuadNumMin = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(100)]
        [Serialize]
        public float DomeMesherQuadLengthMax
        {
            get => _DomeMesherQuadLengthMax;
            set => _DomeMesherQuadLengthMax = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(4)]
        [Serialize]
        public int DomeMesherQuadNumMinVertical
        {
            get => _DomeMesherQuadNumMinVertical;
            set => _DomeMesherQuadNumMinVertical = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(1)]
        [Serialize]
        public int DomeMesherQuadNumMinHorizontal
        {
            get => _DomeMesherQuadNumMinHorizontal;
            set => _DomeMesherQuadNumMinHorizontal = value;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(MassMatrixTypeEnum.Lumped)]
        [Serialize]
        public MassMatrixTypeEnum MassMatrixType
        {
            get
            {
                return _MassMatrixType;
            }
            set
            {
                _MassMatrixType = value;
            }
        }

        /// <summary>
        /// Auto-properties; SetFromDefault and SetToDefault go through the property here, not a
        /// backing field.
        /// </summary>
        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(true)]
        [Serialize]
        public bool SaveAllSpringStatus
        {
            get;
            set;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(false)]
        [Serialize]
        public bool SolverParallel
        {
            get;
            set;
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(SolverEnum.BandStatic)]
        [Serialize]
        public SolverEnum Solver
        {
            get { return _solver; }
            set { _solver = value; }
        }

        [SavedToDb("dbo.AdvancedOptionsDefault")]
        [DefaultVal(MethodSVSenum.MethodA)]
        [Serialize]
        public MethodSVSenum MethodSVS
        {
            get { return _methodSVS; }
            set { _methodSVS = value; }
        }
        /// <summary>
        /// Writes the backing fields directly, so any logic later put in the setters is bypassed.
        /// </summary>
        public void SetFromDefault()
        {
            SaveAllSpringStatus = DefaultValues.SaveAllSpringStatus;
            SolverParallel = DefaultValues.SolverParallel;
            // Solver is read from Software.Solver, not DefaultValues, unlike every other option
            // here.
            _solver = Software.Solver;
            _methodSVS = DefaultValues.methodSVS;
            _MassMatrixType = DefaultValues.MassMatrixType;

            _ToleranceNode = DefaultValues.ToleranceNode;
            _TolerancePlane = DefaultValues.TolerancePlane;
            _InterfaceImax = DefaultValues.InterfaceImax;
            _InterfaceNrow = DefaultValues.InterfaceNrow;
            _WallMesherA = DefaultValues.WallMesherA;
            _WallMesherPendenzaMax = DefaultValues.WallMesherPendenzaMax;
            _WallMesherQuadLengthMax = DefaultValues.WallMesherQuadLengthMax;
            _DomeMesherQuadLengthMax = DefaultValues.DomeMesherQuadLengthMax;
            _DomeMesherQuadNumMinHorizontal = DefaultValues.DomeMesherQuadNumMinHorizontal;
            _DomeMesherQuadNumMinVertical = DefaultValues.DomeMesherQuadNumMinVertical;
            _ArcoMesherQuadLengthMax = DefaultValues.ArcoMesherQuadLengthMax;
            _ArcoMesherQuadNumMin = DefaultValues.ArcoMesherQuadNumMin;
            _DrumMesherQuadLengthMax = DefaultValues.DrumMesherQuadLengthMax;
            _DrumMesherQuadNumMinHorizontal = DefaultValues.DrumMesherQuadNumMinHorizontal;
            _DrumMesherQuadNumMinVertical = DefaultValues.DrumMesherQuadNumMinVertical;
            _VaultMesherQuadLengthMax = DefaultValues.VaultMesherQuadLengthMax;
            _VaultMesherQuadNumMin1 = DefaultValues.VaultMesherQuadNumMin1;
            _VaultMesherQuadNumMin2 = DefaultValues.VaultMesherQuadNumMin2;
        }

        /// <summary>
        /// Exact inverse of SetFromDefault; a field added to one method must be added to the other
        /// or it will not round-trip.
        /// </summary>
        public void SetToDefault()
        {
            DefaultValues.SaveAllSpringStatus = SaveAllSpringStatus;
            DefaultValues.SolverParallel = SolverParallel;
            // Writing Solver changes Software.Solver globally, not only the stored default.
            Software.Solver = _solver;
            DefaultValues.methodSVS = _methodSVS;
            DefaultValues.MassMatrixType = _MassMatrixType;

            DefaultValues.ToleranceNode = _ToleranceNode;
            DefaultValues.TolerancePlane = _TolerancePlane;
            DefaultValues.InterfaceImax = _InterfaceImax;
            DefaultValues.InterfaceNrow = _InterfaceNrow;
            DefaultValues.WallMesherA = _WallMesherA;
            DefaultValues.WallMesherPendenzaMax = _WallMesherPendenzaMax;
            DefaultValues.WallMesherQuadLengthMax = _WallMesherQuadLengthMax;
            DefaultValues.DomeMesherQuadLengthMax = _DomeMesherQuadLengthMax;
            DefaultValues.DomeMesherQuadNumMinHorizontal = _DomeMesherQuadNumMinHorizontal;
            DefaultValues.DomeMesherQuadNumMinVertical = _DomeMesherQuadNumMinVertical;
            DefaultValues.ArcoMesherQuadLengthMax = _ArcoMesherQuadLengthMax;
            DefaultValues.ArcoMesherQuadNumMin = _ArcoMesherQuadNumMin;
            DefaultValues.DrumMesherQuadLengthMax = _DrumMesherQuadLengthMax;
            DefaultValues.DrumMesherQuadNumMinHorizontal = _DrumMesherQuadNumMinHorizontal;
            DefaultValues.DrumMesherQuadNumMinVertical = _DrumMesherQuadNumMinVertical;
            DefaultValues.VaultMesherQuadLengthMax = _VaultMesherQuadLengthMax;
            DefaultValues.VaultMesherQuadNumMin1 = _VaultMesherQuadNumMin1;
            DefaultValues.VaultMesherQuadNumMin2 = _VaultMesherQuadNumMin2;
        }
    }
}
