/*
 * Models a planar interface element as a quadrilateral patch with four 3D vertices and their 2D
 * local counterparts, split into a grid of Nrow rows by Nspring springs per row. Grid methods
 * place each cell in natural coordinates from -1 to 1 and interpolate the four vertices
 * bilinearly, giving a spring's position along the interface, its eccentricity or the 3D corners
 * of its fiber. Springs of four kinds sit in arrays indexed row-major, and idx converts between
 * flat index and row/column. Responses are read from a state object whose twelve displacements
 * follow the layout given by the Get...Gdl methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MatrixManager;
using Microsoft.Xna.Framework;
using TeltaZo;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    public class InterfacePoligonal : ComputationalElement
    {
        /// <summary>
        /// Vertex order matches the bilinear shape functions used below: vertex 0 sits at natural
        /// (-1,-1), 1 at (+1,-1), 2 at (+1,+1) and 3 at (-1,+1).
        /// </summary>
        private Vector3[] _vInt3D = new Vector3[4];
        /// <summary>
        /// X is read as a distance along the interface (Getdi) and Y as an eccentricity
        /// (EccSpring). GetVint2D computes a projection without storing it here, so these values
        /// must be assigned separately.
        /// </summary>
        private Vector2[] _vInt2D = new Vector2[4];

        /// <summary>
        /// Two entries: index 0 is the start node and index 1 the end node. ComputeBarycenter
        /// compares index 0 against the chosen node to decide which way to measure.
        /// </summary>
        private int[] _nodeKeys;

        /// <summary>
        /// Parent ElementKey defined as a pair of key to guaranty the correct restrain of the interface.
        /// If Interface is free the parent is the interface itself.
        /// If the interface is linked to other elements the ParentElementKey will be:
        ///     - Pl, Pl1r, Pl1s, BeamEnd, PileEnd --> (0; Pl) or (Pl; 0)
        ///     - Ground --> (Key1; Key2)
        /// </summary>
        private int[] _parentElementKey;

        /// <summary>
        /// Parent TypeElement defined as a pair of key to guaranty the correct restrain of the interface.
        /// If Interface is free the parent is the interface itself. Default value: NotDef.
        /// If the interface is linked to other elements the ParentTypeElement will be:
        ///     - Pl, Pl1r, Pl1s, BeamEnd, PileEnd --> (NotDef; Pl1s) or (Pl1s; NotDef)
        ///     - Ground --> Ground
        /// </summary>
        private ElementTypeEnum[] _parentTypeElement;
        /// <summary>
        /// Rows run along the natural y direction of the grid; a spring's flat index is row *
        /// Nspring + column, so this must stay in step with the spring arrays' length.
        /// </summary>
        private int _nrow;
        /// <summary>
        /// Springs per row, along natural x; also the stride used by idx. It must be positive,
        /// because the grid formulas divide by it and a zero gives non-finite coordinates.
        /// </summary>
        private int _nspring;
        private int _nGroup;
        /// <summary>
        /// Getdj, Getdm and ComputeBarycenter measure from the start of the interface using this
        /// value, on the same axis as VInt2D X.
        /// </summary>
        private double _length;
        private double _imax;
        private double[] _thickness;
        private int _dimAffTot;
        /// <summary>
        /// Three counters that both constructors zero together with DimAffTot.
        /// </summary>
        private int[] _dimAff = new int[3];
        private double[] _kf = new double[2]; // rigidezze normale e tangenziale
        private Spring[] _trasv_1;
        private Spring[] _trasv_2;
        private Spring[] _slid;
        private Spring[] _slidOutPlan;
        private int _frameInteraction;
        private int _indfrInt; // Indici degli spring interagenti con il frame
        private int _diafInteraction;
        private List<AfferenceMatrix> _aff;
        /// <summary>
        /// Shared with the base class through state; every response property dereferences it, so it
        /// must be assigned before U1..U12, R1..R3 or M1..M3 are read.
        /// </summary>
        private InterfaceState _status;

        public override bool isMacroElement => false;

        public override ElementStates.BaseObjectStateDBclass state => _status;

        #region Properties

        // //
        // Geometry
        // //
        [Browsable(false)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("Thickness")]
        public double[] Thickness { get => _thickness; set => _thickness = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("VInt3D")]
        public Vector3[] VInt3D { get => _vInt3D; set => _vInt3D = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("VInt2D")]
        public Vector2[] VInt2D { get => _vInt2D; set => _vInt2D = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("NodeKeys")]
        public int[] NodeKeys { get => _nodeKeys; set => _nodeKeys = value; }

        /// <summary>
        /// Indexes straight into NodeKeys, so assigning a shorter array through NodeKeys makes this
        /// getter throw IndexOutOfRangeException.
        /// </summary>
        [Category("Geometry"),
         DisplayName("Node1"),
         Description("Tag identifier of Node 1"),
         ReadOnly(true),
         Browsable(true)]
        public int NodeKey1 { get => _nodeKeys[0]; set => _nodeKeys[0] = value; }

        [Category("Geometry"),
         DisplayName("Node2"),
         Description("Tag identifier of Node 2"),
         ReadOnly(true),
         Browsable(true)]
        public int NodeKey2 { get => _nodeKeys[1]; set => _nodeKeys[1] = value; }

        [Browsable(false)]
        public int[] ParentElementKey { get => _parentElementKey; set => _parentElementKey = value; }

        /// <summary>
        /// This and the other three pair accessors below read and write single cells of the arrays
        /// exposed by ParentElementKey and ParentTypeElement, so replacing those arrays changes
        /// what these return.
        /// </summary>
        [Category("Parent"),
         DisplayName("ParentElementKey1"),
         Description("Chiave dell'elemento 1 a cui è vincolata l'interfaccia"),
         ReadOnly(true),
         Browsable(true)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("ParentElementKey1")]
        public int ParentElementKey1 { get => _parentElementKey[0]; set => _parentElementKey[0] = value; }

        [Category("Parent"),
         DisplayName("ParentTypeElement1"),
         Description("Tipo di elemento a cui è vincolata l'interfaccia"),
         ReadOnly(true),
         Browsable(true)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("ParentTypeElement1")]
        public ElementTypeEnum ParentTypeElement1 { get => _parentTypeElement[0]; set => _parentTypeElement[0] = value; }

        [Category("Parent"),
         DisplayName("ParentElementKey2"),
         Description("Chiave dell'elemento 2 a cui è vincolata l'interfaccia"),
         ReadOnly(true),
         Browsable(true)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("ParentElementKey2")]
        public int ParentElementKey2 { get => _parentElementKey[1]; set => _parentElementKey[1] = value; }

        [Category("Parent"),
         DisplayName("ParentTypeElement2"),
         Description("Tipo di elemento a cui è vincolata l'interfaccia"),
         ReadOnly(true),
         Browsable(true)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("ParentTypeElement2")]
        public ElementTypeEnum ParentTypeElement2 { get => _parentTypeElement[1]; set => _parentTypeElement[1] = value; }

        [Browsable(false)]
        public ElementTypeEnum[] ParentTypeElement { get => _parentTypeElement; set => _parentTypeElement = value; }

        [Category("Geometry"),
         DisplayName("Nrow"),
         Description("Number of rows where the interface is discretized"),
         ReadOnly(false),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Pure),
         Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("Nrow")]
        public int Nrow { get => _nrow; set => _nrow = value; }

        [Category("Geometry"),
         DisplayName("Nspring"),
         Description("Number of springs where the interface is discretized for each row"),
         ReadOnly(false),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Pure),
         Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("Nspring")]
        public int Nspring { get => _nspring; set => _nspring = value; }

        [Category("Geometry"),
         DisplayName("Ngroup"),
         Description("Number of layer of the interface"),
         ReadOnly(true),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Pure),
         Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("Ngroup")]
        public int Ngroup { get => _nGroup; set => _nGroup = value; }

        [Category("Geometry"),
         DisplayName("Length"),
         Description("Length of the interface"),
         ReadOnly(true),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.None)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("Length")]
        public double Length { get => _length; set => _length = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("Kf")]
        public double[] Kf { get => _kf; set => _kf = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Springs")]
        [Serialize("Trasv_1")]
        public Spring[] Trasv_1 { get => _trasv_1; set => _trasv_1 = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Springs")]
        [Serialize("Trasv_2")]
        public Spring[] Trasv_2 { get => _trasv_2; set => _trasv_2 = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Springs")]
        [Serialize("Slid")]
        public Spring[] Slid { get => _slid; set => _slid = value; }

        [Browsable(false)]
        [SavedToDb("dbo.Springs")]
        [Serialize("SlidOutPlan")]
        public Spring[] SlidOutPlan { get => _slidOutPlan; set => _slidOutPlan = value; }

        [Category("Geometry"),
         DisplayName("Imax"),
         Description("Massima dimensione per la discretizzazione"),
         ReadOnly(false),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.None)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("Imax")]
        public double Imax { get => _imax; set => _imax = value; }

        [Category("Geometry"),
         DisplayName("DimAffTot"),
         Description("DimAffTot"),
         ReadOnly(true),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Pure),
         Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [SavedToDb("dbo.Interfaces")]
        [Serialize("DimAffTot")]
        public int DimAffTot { get => _dimAffTot; set => _dimAffTot = value; }

        [Browsable(false)]
        public int[] DimAff { get => _dimAff; set => _dimAff = value; }

        // //
        // Boundary Condition
        // //
        /// <summary>
        /// Key of the interacting frame (if 0 the interface is not interacting with a frame)
        /// </summary>
        [Category("Geometry"),
         DisplayName("FrameInteraction"),
         Description("Chiave del frame interagente (se 0 interfaccia non interagente con un frame)"),
         ReadOnly(true),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Pure),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public int FrameInteraction { get => _frameInteraction; set => _frameInteraction = value; }

        /// <summary>
        /// Key of the interacting diaframm (if 0 the interface is not interacting with a diaframm)
        /// </summary>
        [Category("Geometry"),
         DisplayName("DiafInteraction"),
         Description("Chiave del diaframma interagente con l'interfaccia (se 0 interfaccia non interagente con un diaframma)"),
         ReadOnly(true),
         Browsable(true),
         Dimension(DimensionalFigureEnum.Pure),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public int DiafInteraction { get => _diafInteraction; set => _diafInteraction = value; }

        // //
        // Responses
        // //

        [Browsable(false)]
        public InterfaceState Status { get => _status; set => _status = value; }

        [Browsable(false)]
        [SerializeList("AfferenceMatrices")]
        public override List<AfferenceMatrix> Aff { get => _aff; set => _aff = value; }

        /// <summary>
        /// Static and keyed by typeof(InterfacePoligonal), so the change is made once for the type,
        /// not for a single instance.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable)
        {
            // Builds the names "U1".."U12"; these strings must match the property names below, or
            // the matching property keeps its previous visibility.
            for (var i = 1; i <= 12; i++)
                SetBrowsableAttribute(typeof(InterfacePoligonal), "U" + i, browsable);

            SetBrowsableAttribute(typeof(InterfacePoligonal), "R1", browsable);
            SetBrowsableAttribute(typeof(InterfacePoligonal), "R2", browsable);
            SetBrowsableAttribute(typeof(InterfacePoligonal), "R3", browsable);
            SetBrowsableAttribute(typeof(InterfacePoligonal), "M1", browsable);
            SetBrowsableAttribute(typeof(InterfacePoligonal), "M2", browsable);
            SetBrowsableAttribute(typeof(InterfacePoligonal), "M3", browsable);
        }

        /// <summary>
        /// U1..U12 read _status.U at index number minus one, so U needs at least twelve entries, in
        /// the order given by the Get...Gdl index methods.
        /// </summary>
        [Category("Response"),
         DisplayName("U1"),
         Description("Displacement U1"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U1 => _status.U[0];

        [Category("Response"),
         DisplayName("U2"),
         Description("Displacement U2"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U2 => _status.U[1];

        [Category("Response"),
         DisplayName("U3"),
         Description("Displacement U3"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U3 => _status.U[2];

        [Category("Response"),
         DisplayName("U4"),
         Description("Displacement U4"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U4 => _status.U[3];


        /// <summary>
        /// Index 4 is GetFirstOutOfPlaneFlexionalGdl, which is why U5 and U6 carry an angle
        /// dimension while the others carry a length.
        /// </summary>
        [Category("Response"),
         DisplayName("U5"),
         Description("Rotation U5"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Angle),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U5 => _status.U[4];

        [Category("Response"),
         DisplayName("U6"),
         Description("Rotation U6"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Angle),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U6 => _status.U[5];

        [Category("Response"),
         DisplayName("U7"),
         Description("Displacement U7"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U7 => _status.U[6];

        [Category("Response"),
         DisplayName("U8"),
         Description("Displacement U8"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U8 => _status.U[7];

        [Category("Response"),
         DisplayName("U9"),
         Description("Displacement U9"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U9 => _status.U[8];

        [Category("Response"),
         DisplayName("U10"),
         Description("Displacement U10"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U10 => _status.U[9];

        [Category("Response"),
         DisplayName("U11"),
         Description("Displacement U11"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U11 => _status.U[10];

        [Category("Response"),
         DisplayName("U12"),
         Description("Displacement U12"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Len),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public double U12 => _status.U[11];

        /// <summary>
        /// R1..R3 are the X, Y and Z components of the state's Forces vector, returned as float
        /// rather than double.
        /// </summary>
        [Category("Response"),
         DisplayName("R1"),
         Description("Resultant force R1 in local reference system"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Force),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public float R1 => _status.Forces.X;

        [Category("Response"),
         DisplayName("R2"),
         Description("Resultant force R2 in local reference system"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Force),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public float R2 => _status.Forces.Y;

        [Category("Response"),
         DisplayName("R3"),
         Description("Resultant force R3 in local reference system"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Force),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public float R3 => _status.Forces.Z;

        /// <summary>
        /// M1..M3 are the X, Y and Z components of the state's BendingMoments vector.
        /// </summary>
        [Category("Response"),
         DisplayName("M1"),
         Description("Resultant bending moment M1 in local reference system"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Moment),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public float M1 => _status.BendingMoments.X;

        [Category("Response"),
         DisplayName("M2"),
         Description("Resultant bending moment M2 in local reference system"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Moment),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public float M2 => _status.BendingMoments.Y;

        [Category("Response"),
         DisplayName("M3"),
         Description("Resultant bending moment M3 in local reference system"),
         ReadOnly(true),
         Browsable(false),
         Dimension(DimensionalFigureEnum.Moment),
         Validation(ValidationTypeEnum.IntegerPositive)]
        public float M3 => _status.BendingMoments.Z;

        #endregion

        #region Constructors
        // ** COSTRUTTORI ** //
        public InterfacePoligonal(double i_max, int n_file_ort)
        {
            TypeElem = ElementTypeEnum.InterfacePl1r;
            // Init allocates the node, parent and thickness arrays, so it must run before any
            // accessor that indexes them.
            Init();
            _dimAff[0] = 0;
            _dimAff[1] = 0;
            _dimAff[2] = 0;
            _dimAffTot = 0;
            // The second argument becomes the row count. Nspring is not set here and stays 0 until
            // assigned, so the grid methods cannot be used before that.
            _nrow = n_file_ort;
            _imax = i_max;
        }

        public InterfacePoligonal()
        {
            TypeElem = ElementTypeEnum.InterfacePl1r;
            Init();
            _dimAff[0] = 0;
            _dimAff[1] = 0;
            _dimAff[2] = 0;
            _dimAffTot = 0;
            // Same setup as the other constructor, but rows and Imax come from DefaultValues.
            _nrow = DefaultValues.InterfaceNrow;
            _imax = DefaultValues.InterfaceImax;
        }
        #endregion

        /// <summary>
        /// Replaces the node, parent and thickness arrays with fresh two-element arrays, which
        /// drops any values held before. Kf keeps its existing array and only has both entries
        /// zeroed.
        /// </summary>
        public void Init()
        {
            _nodeKeys = new int[2];
            _parentElementKey = new int[2];
            _parentTypeElement = new ElementTypeEnum[2];
            _thickness = new double[2];
            // Rigidezze normali e tangenziali per tutti e due i lati
            for (var i = 0; i < 2; i++)
                Kf[i] = 0; // default

            // All three axes start as zero vectors, so GetVint2D and ComputeBarycenter give
            // degenerate results until real axes are assigned.
            ReferenceSystem = new ReferenceSystem { e1 = Vector3.Zero, e2 = Vector3.Zero, e3 = Vector3.Zero };
        }

        /// <summary>
        /// Transforms vertex i into the local frame and keeps its X and Z components, dropping
        /// local Y. Valid for i from 0 to 3.
        /// </summary>
        public Vector2 GetVint2D(int i)
        {
            // Resituisce il vettore nel sistema di riferimento locale
            var v3D = ReferenceSystem.GetVector3InLocalReferenceSystem(_vInt3D[i]);

            // Restituisce il vettore 2D (proiezione del 3D sul piano X-Z)
            return new Vector2(v3D.X, v3D.Z);
        }

        /// <summary>
        /// Returns true when either parent type is BeamEnd. Any other parent type on both sides,
        /// including Pl or Ground, gives false.
        /// </summary>
        public bool InterfacciaVincolata()
        {
            if (_parentTypeElement[0] == ElementTypeEnum.BeamEnd)
                return true;
            return _parentTypeElement[1] == ElementTypeEnum.BeamEnd;
        }

        /// <summary>
        /// Fills the three distances for one spring in a single call. Each getter evaluates the
        /// same interpolation again, so di is computed three times.
        /// </summary>
        public void GeometrySpring(int row, int index, ref double di, ref double dj, ref double dm)
        {
            di = Getdi(row, index);
            dj = Getdj(row, index);
            dm = Getdm(row, index);
        }

        /// <summary>
        /// Interpolates the VInt2D X coordinates at the centre of cell (row, index). For example,
        /// with X = 0, 4, 4, 0 at vertices 0..3, Nspring = 4 and index 1, x = -0.25 and di = 4 *
        /// 0.75 / 2 = 1.5.
        /// </summary>
        public double Getdi(int row, int index)
        {
            // Centre of cell index in natural coordinates. With Nspring = 4 and index 0, x = -1 +
            // 0 + 0.25 = -0.75, the midpoint of the cell from -1 to -0.5.
            var x = -1 + 2d / Nspring * index + 1d / Nspring;
            var y = -1 + 2d / Nrow * row + 1d / Nrow;

            // Standard four-node bilinear shape functions, each weight (1 ± x)(1 ± y)/4. The four
            // weights always sum to 1, so the result lies within the vertices' X range.
            var di = VInt2D[0].X * (1.0 - x) * (1.0 - y) / 4.0 +
                     VInt2D[1].X * (1.0 + x) * (1.0 - y) / 4.0 +
                     VInt2D[2].X * (1.0 + x) * (1.0 + y) / 4.0 +
                     VInt2D[3].X * (1.0 - x) * (1.0 + y) / 4.0;

            return di;
        }

        public double Getdj(int row, int index)
        {
            // Distance from the spring to the end of the interface: with Length 4 and di 1.5 this
            // gives 2.5.
            return Length - Getdi(row, index);
        }

        public double Getdm(int row, int index)
        {
            // Signed offset of the spring from the interface midpoint: with Length 4 and di 1.5 it
            // is 0.5, and it turns negative for springs past the midpoint.
            return 0.5 * Length - Getdi(row, index);
        }

        /// <summary>
        /// Same cell-centre interpolation as Getdi, but applied to the VInt2D Y coordinates, giving
        /// the spring's offset across the interface.
        /// </summary>
        public double EccSpring(int row, int index)
        {
            var x = -1 + 2d / Nspring * index + 1d / Nspring;
            var y = -1 + 2d / Nrow * row + 1d / Nrow;

            var ecc = VInt2D[0].Y * (1.0 - x) * (1.0 - y) / 4.0 +
                      VInt2D[1].Y * (1.0 + x) * (1.0 - y) / 4.0 +
                      VInt2D[2].Y * (1.0 + x) * (1.0 + y) / 4.0 +
                      VInt2D[3].Y * (1.0 - x) * (1.0 + y) / 4.0;

            return ecc;
        }

        /// <summary>
        /// Places the centroid of a trapezoidal thickness distribution on the line from n1 along
        /// e1. The arm L(tHigh + 2tLow)/(3(tHigh + tLow)) is measured from the thicker end. For
        /// example, with L = 3, tHigh = 2 and tLow = 1 it is 12/9 ≈ 1.33. If both thicknesses are
        /// 0, the arm is NaN. The NodeKey1 and NodeKey2 parameters hide the properties of the same
        /// name.
        /// </summary>
        public void ComputeBarycenter(double thickness1, double thickness2, 
            int NodeKey1, int NodeKey2, Vector3 n1, 
            ref Vector3 nG, ref double braccio)
        {
            double tHigh;
            double tLow;
            int iThick;
            double braccioCalcolato;
            // Sceglierò il nodo da cui muovermi in base
            // al tratto più elastico
            if (thickness1 >= thickness2)
            {
                // On equal thicknesses, the first node is taken as the thicker end.
                tHigh = thickness1;
                iThick = NodeKey1;
                tLow = thickness2;
            }
            else
            {
                // When the second node is thicker, the position along e1 is later measured back
                // from the far end as Length - arm.
                tHigh = thickness2;
                iThick = NodeKey2;
                tLow = thickness1;
            }

            // Braccio misurato dall'inizio dell'interfaccia
            braccioCalcolato = (float)Length * (tHigh + 2d * tLow) / (3 * (tHigh + tLow));

            // Se ho scelto il nodo iniziale
            if (NodeKeys[0] == iThick)
                nG = n1 +  (float)braccioCalcolato * ReferenceSystem.e1;
            else
            {
            // Altrimenti (ho scelto il nodo finale)
                nG = n1 + (float)(Length - braccioCalcolato) * ReferenceSystem.e1;
            }
            // braccio is nG's coordinate along e1, measured from n1.
            braccio = NodeKeys[0] == iThick ? braccioCalcolato : Length - braccioCalcolato;
        }

        /// <summary>
        /// Writes the four 3D corners of the fiber cell (idxSpr, idxRow) into the caller's array,
        /// which must already hold at least four elements. The array itself is not replaced, only
        /// its first four slots.
        /// </summary>
        public void GetFiberVertexesByPosition(ref Vector3[] punti_fibra, int idxSpr, int idxRow)
        {
            int i;
            var x = new double[4];
            var y = new double[4];

            // Calcolo dei punti della fibra
            x[0] = idxSpr * 2.0 / Nspring - 1.0;
            // Corners run (x0,y0), (x1,y0), (x1,y1), (x0,y1), the same order as the patch
            // vertices. With Nspring = 2 and idxSpr = 1, x spans 0 to 1, the upper half of the
            // patch.
            y[0] = idxRow * 2.0 / Nrow - 1.0;
            x[1] = (idxSpr + 1) * 2.0 / Nspring - 1.0;
            y[1] = idxRow * 2.0 / Nrow - 1.0;
            x[2] = (idxSpr + 1) * 2.0 / Nspring - 1.0;
            y[2] = (idxRow + 1) * 2.0 / Nrow - 1.0;
            x[3] = idxSpr * 2.0 / Nspring - 1.0;
            y[3] = (idxRow + 1) * 2.0 / Nrow - 1.0;

            // Restituisco le coordinate della fibra materializzata nello spazio
            for (i = 0; i < 4; i++)
                punti_fibra[i] = VInt3D[0] * (1f - (float)x[i]) * (1f - (float)y[i]) / 4f +
                                 VInt3D[1] * (1f + (float)x[i]) * (1f - (float)y[i]) / 4f +
                                 VInt3D[2] * (1f + (float)x[i]) * (1f + (float)y[i]) / 4f +
                                 VInt3D[3] * (1f - (float)x[i]) * (1f + (float)y[i]) / 4f;
        }

        /// <summary>
        /// Returns spring p of the array matching the response type. A null array or an
        /// out-of-range p throws, since neither is checked.
        /// </summary>
        public Spring GetSpringByResponse(ResponseTypeEnum response, int p)
        {
            Spring spring = null;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                    spring = _trasv_1[p];
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                    spring = _trasv_2[p];
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    spring = _slid[p];
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    spring = _slidOutPlan[p];
                    break;
            }
            // Any response type other than the four interface kinds leaves spring null.
            return spring;
        }

        /// <summary>
        /// Counts the springs behind a response. Both the interface response and the
        /// elemental-stress response of the same direction map to one array. A null array, or an
        /// unlisted response, gives 0.
        /// </summary>
        public int GetNumberOfSprings(ResponseTypeEnum response)
        {
            // Questo è l'indice delle molle appartenenti all'i_mo-esima interfaccia
            var nmol = 0;
            switch (response)
            {
                case ResponseTypeEnum.InterfaceTransversal1:
                // NX shares the first transversal array, NY the second, TXY the sliding array and
                // TXZ the out-of-plane sliding array.
                case ResponseTypeEnum.ElementalStressNX:
                    if (_trasv_1 != null)
                        nmol = _trasv_1.Length;
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                case ResponseTypeEnum.ElementalStressNY:
                    if (_trasv_2 != null)
                        nmol = _trasv_2.Length;
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.ElementalStressTXY:
                    if (_slid != null)
                        nmol = _slid.Length;
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.ElementalStressTXZ:
                    if (_slidOutPlan != null)
                        nmol = _slidOutPlan.Length;
                    break;
            }
            return nmol;
        }

        /// <summary>
        /// The three counts, 6 + 2 + 4, add up to the twelve displacement slots U1..U12.
        /// </summary>
        public static int GetFlexionalGdl()
        {
            return 6;
        }

        public static int GetSlidingInplaneGdl()
        {
            return 2;
        }

        public static int GetSlidingOutOfplaneGdl()
        {
            return 4;
        }

        /// <summary>
        /// Flexional slots are 0-3, followed by out-of-plane flexional slots 4-5, giving the six
        /// counted by GetFlexionalGdl.
        /// </summary>
        public int GetFirstFlexionalGdl()
        {
            return 0;
        }

        public int GetSecondFlexionalGdl()
        {
            return 1;
        }

        public int GetThirdFlexionalGdl()
        {
            return 2;
        }

        public int GetFourthFlexionalGdl()
        {
            return 3;
        }

        public int GetFirstOutOfPlaneFlexionalGdl()
        {
            return 4;
        }

        public int GetSecondOutOfPlaneFlexionalGdl()
        {
            return 5;
        }

        /// <summary>
        /// In-plane sliding occupies slots 6-7, matching GetSlidingInplaneGdl.
        /// </summary>
        public int GetFirstSlidingGdl()
        {
            return 6;
        }

        public int GetSecondSlidingGdl()
        {
            return 7;
        }

        /// <summary>
        /// Out-of-plane sliding occupies slots 8-11, matching GetSlidingOutOfplaneGdl.
        /// </summary>
        public int GetFirstOutOfPlaneSlidingGdl()
        {
            return 8;
        }

        public int GetSecondOutOfPlaneSlidingGdl()
        {
            return 9;
        }

        public int GetThirdOutOfPlaneSlidingGdl()
        {
            return 10;
        }

        public int GetFourthOutOfPlaneSlidingGdl()
        {
            return 11;
        }

        /// <summary>
        /// Row-major flat index: with Nspring = 5, row 2 and column 2 give 12.
        /// </summary>
        public int idx(int riga, int colonna)
        {
            return riga * Nspring + colonna;
        }

        /// <summary>
        /// Inverse of the other overload, using integer division: with Nspring = 5, index 12 gives
        /// row 2 and column 2. Nspring must not be 0, or the division throws.
        /// </summary>
        public void idx(int index, ref int row, ref int col)
        {
            row = index / Nspring;
            col = index - row * Nspring;
        }

        /// <summary>
        /// Given an index springs calculate the corresponding index
        /// of rows and columns of the grid of springs that discretize the interface
        /// </summary>
        /// <param name="key">the key of the first spring of the interface</param>
        /// <param name="row">row which the spring with key <code>key</code> belong</param>
        /// <param name="col">column which the spring with key <code>key</code> belong</param>
        public void idxByKey(int key, ref int row, ref int col)
        {
            // Linear search over the first transversal array only, for at most Nspring * Nrow
            // entries. That array must therefore hold at least that many springs, and the springs
            // of the other kinds are assumed to share its row/column layout.
            var i = 0;
            var found = false;
            while (i < Nspring * Nrow && !found)
                if (Trasv_1[i].Key == key)
                    found = true;
                else
                    i++;

            // When no spring has the key, row and col keep whatever values the caller passed in.
            if (found)
                idx(i, ref row, ref col);
        }

        ///<inheritdoc/>
        public override int[] GetNodeKeysList()
        {
            // Returns the element's own array, so changes made by the caller alter NodeKeys,
            // NodeKey1 and NodeKey2.
            return _nodeKeys;
        }
    }
}
