/*
 * Represents an interface between a frame and a second element, with a grid of transversal springs
 * plus one row each of in-plane and out-of-plane sliding springs. Spring positions and
 * eccentricities come from bilinear interpolation over four corner vertices. UpdateDomain first
 * gathers the element's displacement from the global solution through the afference matrices.
 * IncrDispSpring then turns that displacement, together with the interacting frame's internal
 * state, into spring increments, and each spring records a trial strain. SetResistingForce and
 * GetResistingForce work the other way: they sum the spring forces into six interface and twelve
 * frame-end components, condense the frame's internal degrees of freedom, and scatter the result
 * into global equations. State is shared through _status, the spring lists and the frame found in
 * the model singleton by FrameInteractKey.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UtilityLibrary;
using Tipi = UtilityLibrary.Tipi;
using UtilityLibrary.Tipi;
using MatrixManager;
using TeltaZo;
using Microsoft.Xna.Framework;
using ModelLibrary;

namespace Objects {
    /// <summary>
    /// Classe contenente le grandezze MF
    /// </summary>
    [Serializable()]
    public class InterfaceMF: ComputationalElement {
        #region Private Fields
        /// <summary>
        /// Corner i matches natural coordinates (-1,-1), (1,-1), (1,1), (-1,1) in that order when
        /// GetFiberVertexesByPosition interpolates between the corners.
        /// </summary>
        private Vector3[] _vInt3D = new Vector3[4]; //in ordine antiorario
        /// <summary>
        /// Getdi interpolates the X components, which give the position along the interface.
        /// EccSpring interpolates the Y components, which give the eccentricity.
        /// </summary>
        private Vector2[] _vInt2D = new Vector2[4]; //in ordine antiorario
        /// <summary>
        /// Allocated with two entries by Init; NodeKey1 and NodeKey2 read and write entries 0 and
        /// 1.
        /// </summary>
        private int[] _nodeKeys; // chiavi dei nodi terminali dell'interfaccia
        private int[] _parentElementKey; // chiavi degli elementi concatenati all'interfaccia
        private ElementTypeEnum[] _parentTypeElement; // tipi di elementi concatenati all'interfaccia
        /// <summary>
        /// Key of the frame that UpdateDomain, GetDimAffTot and both resisting-force methods look
        /// up in Model.GetIstance().Collections.Frames.
        /// </summary>
        private int _frameInteractKey; // elemento che viene connesso all'interfaccia
        /// <summary>
        /// Number of spring rows. The loops expect Trasv to hold Nrow * Nspring springs, stored
        /// row-major as idx shows.
        /// </summary>
        private int _nrow;
        /// <summary>
        /// Number of springs per row. Slid and SlidOutPlan are indexed from 0 to Nspring - 1, so
        /// each must hold at least Nspring entries.
        /// </summary>
        private int _nspring;
        /// <summary>
        /// Divisor in the spring interpolation formulas, so a zero length yields infinity or NaN,
        /// not an exception, because the arithmetic is double.
        /// </summary>
        private double _length; // lunghezza dell'interfaccia
        private double _imax;
        private double[] _thickness;
        private int[] _dimAff = new int[3]; // due gradi di libertà traslazionali, uno rotazionali per nodo
        /// <summary>
        /// Count of rows in Aff and Status.U that UpdateUElem and Compute_dUElem walk. GetDimAffTot
        /// adds the frame's degrees of freedom on top of it.
        /// </summary>
        private int _dimAffTot;
        /// <summary>
        /// Math.Sign(H) sets the direction of every spring contribution in the resisting-force
        /// methods, and Math.Abs(H) serves as a lever arm for the sliding forces. IncrDispSpring
        /// multiplies frame rotations by H directly.
        /// </summary>
        private double _H;
        private List<Spring> _trasv;
        private List<Spring> _slid;
        private List<Spring> _slidOutPlan;
        /// <summary>
        /// Each AfferenceMatrix row maps one local degree of freedom to global equations. Read_Gdl
        /// gives a 1-based equation number, which is why callers subtract 1, and Read_Alfa gives
        /// its weight.
        /// </summary>
        private List<AfferenceMatrix> _aff;
        /// <summary>
        /// Holds the displacement vector U and the force and moment resultants that the response
        /// properties expose. It must be set before any of them is read.
        /// </summary>
        InterfaceStateMF _status;
        #endregion
        #region Public Properties
        public override bool isMacroElement {
            get { return false; }
        }

        /// <summary>
        /// Exposes the same object as Status, typed as the base state class.
        /// </summary>
        public override Objects.ElementStates.BaseObjectStateDBclass state {
            get {
                return _status;
            }
        }
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Name("Thickness")]
        [Browsable(false)]
        public double[] Thickness {
            get { return _thickness; }
            set { _thickness = value; }
        }
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Name("VInt3D")]
        [Browsable(false)]
        public Vector3[] VInt3D {
            get { return _vInt3D; }
            set { _vInt3D = value; }
        }

        public double H {
            get { return _H; }
            set { _H = value; }
        }
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Name("VInt2D")]
        [Browsable(false)]
        public Vector2[] VInt2D {
            get { return _vInt2D; }
            set { _vInt2D = value; }
        }
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Name("NodeKeys")]
        [Browsable(false)]
        public int[] NodeKeys {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node 1")]
        [ReadOnly(true), Browsable(true)]
        [Serialize("NodeKey1")]
        public int NodeKey1 {
            // Indexes the array that Init allocates, so it works only after Init or after NodeKeys
            // has been assigned an array with at least two entries.
            get { return _nodeKeys[0]; }
            set { _nodeKeys[0] = value; }
        }

        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node 2")]
        [ReadOnly(true), Browsable(true)]
        [Serialize("NodeKey2")]
        public int NodeKey2 {
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }
        [Browsable(false)]
        public int[] ParentElementKey {
            // The array has two entries: entry 0 backs ParentElementKey1 and entry 1 backs
            // ParentElementKey2.
            get { return _parentElementKey; }
            set { _parentElementKey = value; }
        }

        public int FrameInteractKey {
            get { return _frameInteractKey; }
            set { _frameInteractKey = value; }
        }
        [Category("Parent")]
        [DisplayName("ParentElementKey1")]
        [Description("Chiave dell'elemento 1 a cui è vincolata l'interfaccia")]
        [ReadOnly(true), Browsable(true)]
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("ParentElementKey1")]
        public int ParentElementKey1 {
            get { return _parentElementKey[0]; }
            set { _parentElementKey[0] = value; }
        }

        [Category("Parent")]
        [DisplayName("ParentTypeElement1")]
        [Description("Tipo di elemento a cui è vincolata l'interfaccia")]
        [ReadOnly(true), Browsable(true)]
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("ParentTypeElement1")]
        public ElementTypeEnum ParentTypeElement1 {
            // IncrDispSpring chooses its sign convention from this value: +1 when it is Frame, -1
            // otherwise.
            get { return _parentTypeElement[0]; }
            set { _parentTypeElement[0] = value; }
        }

        [Category("Parent")]
        [DisplayName("ParentElementKey2")]
        [Description("Chiave dell'elemento 2 a cui è vincolata l'interfaccia")]
        [ReadOnly(true), Browsable(true)]
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("ParentElementKey2")]
        public int ParentElementKey2 {
            get { return _parentElementKey[1]; }
            set { _parentElementKey[1] = value; }
        }

        [Category("Parent")]
        [DisplayName("ParentTypeElement2")]
        [Description("Tipo di elemento a cui è vincolata l'interfaccia")]
        [ReadOnly(true), Browsable(true)]
        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("ParentTypeElement2")]
        public ElementTypeEnum ParentTypeElement2 {
            // DownLoadSpring chooses the sign of its scattered forces from this value: +1 for
            // Frame, -1 otherwise.
            get { return _parentTypeElement[1]; }
            set { _parentTypeElement[1] = value; }
        }

        [Browsable(false)]
        public ElementTypeEnum[] ParentTypeElement {
            get { return _parentTypeElement; }
            set { _parentTypeElement = value; }
        }

        [Category("Geometry")]
        [DisplayName("Nrow")]
        [Description("Number of link's rows")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(DimensionalFigureEnum.Pure)]
        [Tipi.ValidationAttribute(ValidationTypeEnum.Positive)]
        [SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("Nrow")]
        public int Nrow {
            get { return _nrow; }
            set { _nrow = value; }
        }

        [Category("Geometry")]
        [DisplayName("Nspring")]
        [Description("Number of links in each row")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(DimensionalFigureEnum.Pure)]
        [Tipi.ValidationAttribute(ValidationTypeEnum.Positive)]
        [SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("Nspring")]
        public int Nspring {
            get { return _nspring; }
            set { _nspring = value; }
        }

        [Category("Geometry")]
        [DisplayName("Length")]
        [Description("Length of the interface")]
        [ReadOnly(true), Browsable(true)]
        [Tipi.Dimension(DimensionalFigureEnum.Len)]
        [Tipi.ValidationAttribute(ValidationTypeEnum.Positive)]
        [SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("Length")]
        public double Length {
            get { return _length; }
            set { _length = value; }
        }

        [Category("Geometry")]
        [DisplayName("Imax")]
        [Description("Massima dimensione per la discretizzazione")]
        [ReadOnly(false), Browsable(true)]
        [Tipi.Dimension(DimensionalFigureEnum.Len)]
        [Tipi.ValidationAttribute(ValidationTypeEnum.Positive)]
        [SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("Imax")]
        public double Imax {
            get { return _imax; }
            set { _imax = value; }
        }

        [Category("Geometry")]
        [DisplayName("DimAffTot")]
        [Description("DimAffTot")]
        [ReadOnly(true), Browsable(true)]
        [Tipi.Dimension(DimensionalFigureEnum.Pure)]
        [Tipi.ValidationAttribute(ValidationTypeEnum.Positive)]
         [SavedToDbAttribute("dbo.InterfacesMF")]
        [Serialize("DimAffTot")]
        public int DimAffTot {
            get { return _dimAffTot; }
            set { _dimAffTot = value; }
        }
        /// <summary>
        /// Adds 12 * NI entries for the interacting frame to the interface's own count. For
        /// example, _dimAffTot = 6 and NI = 3 give 6 + 36 = 42, the same size GetResistingForce
        /// allocates for F_tmp.
        /// </summary>
        public override int GetDimAffTot() {
            // A missing FrameInteractKey fails here, inside the collection lookup, before any
            // arithmetic runs.
            Frame frame = Model.GetIstance().Collections.Frames[this.FrameInteractKey].GetAs<Frame>();
            return _dimAffTot + (6 * frame.NI * 2);
        }


        [Tipi.SavedToDbAttribute("dbo.Springs")]
        [SerializeList("Trasv", true, false, 0, "Spring")]
        [Browsable(false)]
        public List<Spring> Trasv {
            get { return _trasv; }
            set { _trasv = value; }
        }
        [Tipi.SavedToDbAttribute("dbo.Springs")]
        [SerializeList("Slid", true, false, 0, "Spring")]
        [Browsable(false)]
        public List<Spring> Slid {
            get { return _slid; }
            set { _slid = value; }
        }
        [Tipi.SavedToDbAttribute("dbo.Springs")]
        [SerializeList("SlidOutPlan", true, false, 0, "Spring")]
        [Browsable(false)]
        public List<Spring> SlidOutPlan {
            get { return _slidOutPlan; }
            set { _slidOutPlan = value; }
        }

        [Tipi.SavedToDbAttribute("dbo.InterfacesMF")]
        [Browsable(false)]
        public int[] DimAff {
            get { return _dimAff; }
            set { _dimAff = value; }
        }

        [Serialize("DimAff1")]
        public int DimAff1 {
            get { return _dimAff[0]; }
            set { _dimAff[0] = value; }
        }


        [Serialize("DimAff2")]
        public int DimAff2 {
            get { return _dimAff[1]; }
            set { _dimAff[1] = value; }
        }


        [Serialize("DimAff3")]
        public int DimAff3 {
            get { return _dimAff[2]; }
            set { _dimAff[2] = value; }
        }
        [Browsable(false)]
        public InterfaceStateMF Status {
            get { return _status; }
            set { _status = value; }
        }
        #endregion
        #region Serialized Components
        [Serialize("Thickness1")]
        private double thickness1 {
            get { return _thickness[0]; }
            set { _thickness[0] = value; }
        }

        [Serialize("Thickness2")]
        private double thickness2 {
            get { return _thickness[1]; }
            set { _thickness[1] = value; }
        }

        [Serialize("VInt3D1")]
        private Point3d vInt3D1 {
            // Converts between the XNA Vector3 stored in memory and the Point3d used for
            // serialization, in both directions.
            get { return UtilityLibrary.Extensions.ToPlot(_vInt3D[0]); }
            set { _vInt3D[0] = UtilityLibrary.Extensions.ToXNA(value); }
        }

        [Serialize("VInt3D2")]
        private Point3d vInt3D2 {
            get { return UtilityLibrary.Extensions.ToPlot(_vInt3D[1]); }
            set { _vInt3D[1] = UtilityLibrary.Extensions.ToXNA(value); }
        }

        [Serialize("VInt3D3")]
        private Point3d vInt3D3 {
            get { return UtilityLibrary.Extensions.ToPlot(_vInt3D[2]); }
            set { _vInt3D[2] = UtilityLibrary.Extensions.ToXNA(value); }
        }

        [Serialize("VInt3D4")]
        private Point3d vInt3D4 {
            get { return UtilityLibrary.Extensions.ToPlot(_vInt3D[3]); }
            set { _vInt3D[3] = UtilityLibrary.Extensions.ToXNA(value); }
        }

        [Serialize("VInt2D1")]
        private Point2d vInt2D1 {
            // Same conversion for the 2D vertices, between Vector2 and Point2d.
            get { return UtilityLibrary.Extensions.ToPlot(_vInt2D[0]); }
            set { _vInt2D[0] = UtilityLibrary.Extensions.ToXNA(value); }
        }

        [Serialize("VInt2D2")]
        private Point2d vInt2D2 {
            get { return UtilityLibrary.Extensions.ToPlot(_vInt2D[1]); }
            set { _vInt2D[1] = UtilityLibrary.Extensions.ToXNA(value); }
        }

        [Serialize("VInt2D3")]
        private Point2d vInt2D3 {
            get { return UtilityLibrary.Extensions.ToPlot(_vInt2D[2]); }
            set { _vInt2D[2] = UtilityLibrary.Extensions.ToXNA(value); }
        }

        [Serialize("VInt2D4")]
        private Point2d vInt2D4 {
            get { return UtilityLibrary.Extensions.ToPlot(_vInt2D[3]); }
            set { _vInt2D[3] = UtilityLibrary.Extensions.ToXNA(value); }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Unlike the parameterless constructor, this one sets TypeElem to
        /// ElementTypeEnum.Interface and takes the row count and discretization size from its
        /// arguments. Both constructors leave Nspring at 0, so it must be set before idx or any
        /// spring loop is used.
        /// </summary>
        public InterfaceMF(double i_max, int n_file_ort) {

            TypeElem = ElementTypeEnum.Interface; // attenzione
            Init();

            // default initialization
            _dimAff[0] = 0;
            _dimAff[1] = 0;
            _dimAff[2] = 0;
            _dimAffTot = 0;
            _nrow = n_file_ort;
            _imax = i_max;
        }

        public InterfaceMF() {

            TypeElem = ElementTypeEnum.InterfaceMF; // attenzione
            Init();

            // default initialization
            _dimAff[0] = 0;
            _dimAff[1] = 0;
            _dimAff[2] = 0;
            _dimAffTot = 0;
            // The defaults come from DefaultValues, not from constructor arguments.
            _nrow = DefaultValues.InterfaceNrow;
            _imax = DefaultValues.InterfaceImax;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Initialization
        /// </summary>
        public void Init() {
            // Replaces any existing arrays, so calling Init again discards node keys, parent data
            // and thicknesses.
            _nodeKeys = new int[2]; // chiavi dei nodi terminali dell'interfaccia
            _parentElementKey = new int[2]; // chiavi degli elementi concatenati all'interfaccia
            _parentTypeElement = new ElementTypeEnum[2]; // tipi degli elementi concatenati all'interfaccia
            _thickness = new double[2];
            // The basis vectors start as zero vectors. ComputeBarycenter places nG along e1, so nG
            // equals n1 until e1 has been set.
            ReferenceSystem = new ReferenceSystem();
            ReferenceSystem.e1 = new Vector3();
            ReferenceSystem.e2 = new Vector3();
            ReferenceSystem.e3 = new Vector3();
        }

        public int GetNumTrasv() {
            // Total number of transversal springs. For example, 3 rows of 4 springs give 12, which
            // matches the valid range 0..11 of idx.
            return Nrow * Nspring;
        }

        /// <summary>
        /// Converts the stored 3D vertex into the interface's local system and keeps the local X
        /// and Z components as the 2D point; the local Y component is dropped.
        /// </summary>
        public Vector2 GetVint2D(int i) {
            Vector3 punto;
            punto = ReferenceSystem.GetVector3InLocalReferenceSystem(_vInt3D[i]);

            return new Vector2(punto.X, punto.Z);
        }

        /// <summary>
        /// Returns true when either parent element is a RigidPlane. IncrDispSpring then derives end
        /// displacements from a translation and a rotation instead of reading them directly.
        /// </summary>
        public bool InterfacciaVincolata() {
            if (_parentTypeElement[0] == ElementTypeEnum.RigidPlane) {
                return true;
            }
            else {
                if (_parentTypeElement[1] == ElementTypeEnum.RigidPlane) {
                    return true;
                }
                else {
                    return false;
                }
            }

        }

        /// <summary>
        /// Geometric properties of springs (di, dj, dm)
        /// </summary>
        /// <param name="row">Row's index</param>
        /// <param name="index">Column's index</param>
        /// <param name="di">distance between one fixed end of spring and i-node</param>
        /// <param name="dj">distance between one fixed end of spring and j-node</param>
        /// <param name="dm">distance between one fixed end of spring and middle section</param>
        public void GeometrySpring(int row, int index, ref double di, ref double dj, ref double dm) {
            // Fills all three distances for one spring; dj and dm are both derived from di.
            di = Getdi(row, index);
            dj = Getdj(row, index);
            dm = Getdm(row, index);

        }

        public double Getdi(int row, int index) {
            double xi, eta;
            // Natural coordinate of the centre of spring column index. For example, Nspring = 4
            // gives -0.75, -0.25, 0.25 and 0.75 for indices 0 to 3.
            xi = -1 + (2 * (double)index / Nspring) + (1d / Nspring);
            // Natural coordinate of the centre of row row, computed the same way from Nrow.
            eta = -1 + (2 * (double)row / Nrow) + (1d / Nrow);
            // Bilinear interpolation of the vertex X values. For example, with X values 0, L, L, 0
            // the result reduces to L * (1 + xi) / 2, so L = 2 and xi = -0.75 give 0.25.
            return (_vInt2D[0].X * (1 - xi) * (1 - eta) / 4d) + (_vInt2D[1].X * (1 + xi) * (1 - eta) / 4d) + (_vInt2D[2].X * (1 + xi) * (1 + eta) / 4d) + (_vInt2D[3].X * (1 - xi) * (1 + eta) / 4d);
        }

        public double Getdj(int row, int index) {
            // Distance from the other end, because di and dj always add up to Length.
            return Length - Getdi(row, index);
        }

        public double Getdm(int row, int index) {
            // Signed offset from the midpoint. It becomes negative for springs past the middle of
            // the interface.
            return 0.5 * Length - Getdi(row, index);
        }

        public double EccSpring(int row, int index) {
            double xi, eta;
            xi = -1 + (2 * (double)index / Nspring) + (1d / Nspring);
            eta = -1 + (2 * (double)row / Nrow) + (1d / Nrow);
            // Same centre-of-cell interpolation as Getdi, applied to the vertex Y values, so it
            // returns the spring's eccentricity.
            return (_vInt2D[0].Y * (1 - xi) * (1 - eta) / 4d) + (_vInt2D[1].Y * (1 + xi) * (1 - eta) / 4d) + (_vInt2D[2].Y * (1 + xi) * (1 + eta) / 4d) + (_vInt2D[3].Y * (1 - xi) * (1 + eta) / 4d);

        }

        /// <summary>
        /// Computes the middle section's node of the interface, in global coordinates.
        /// </summary>
        /// <param name="n1">Coordinates of Node 1</param>
        /// <param name="nG">Middle section's node, in Local Coordinates System of interface</param>
        /// <param name="braccio">Coordinate of middle section's node, in Local Coordinates System of interface</param>
        public void ComputeBarycenter(double thickness1, double thickness2, int NodeKey1, int NodeKey2, Vector3 n1, ref Vector3 nG, ref double braccio) {

            // copyMaxTh and baryCenterNodeKey start at end 1. Because the swap below uses a strict
            // greater-than, equal thicknesses keep end 1 as the reference.
            double copyMaxTh = thickness1;
            double otherTh;
            double copyBaryCenter;
            int baryCenterNodeKey = NodeKey1;

            otherTh = thickness2;

            if (thickness2 > thickness1) {
                copyMaxTh = thickness2;
                baryCenterNodeKey = NodeKey2;
                otherTh = thickness1;
            }

            // Centroid of a trapezoid with end widths copyMaxTh and otherTh, measured from the
            // thicker end. For example, Length 3 with thicknesses 2 and 1 gives 3 * 4 / 9, about
            // 1.333. Equal thicknesses give Length / 2, and two zero thicknesses give 0/0, which
            // is NaN. Length is cast to float first, so precision drops to single.
            copyBaryCenter = (float)Length * (copyMaxTh + (2 * otherTh)) / (3 * (copyMaxTh + otherTh));
            // Offsets run from n1 along e1. When the thicker end is not NodeKeys[0], the distance
            // is mirrored to Length minus the value; braccio returns that offset.
            if (NodeKeys[0] == baryCenterNodeKey) {
                nG = n1 + ((float)copyBaryCenter * ReferenceSystem.e1);
            }
            else {
                nG = n1 + ((float)(Length - copyBaryCenter) * ReferenceSystem.e1);

            }
            braccio = NodeKeys[0] == baryCenterNodeKey ? copyBaryCenter : Length - copyBaryCenter;

        }
        /// <summary>
        /// Calcolo dei vertici dell'oggetto fibra attraverso la posizione dell'oggetto all'interno della griglia
        /// </summary>
        /// <param name="punti_fibra">Tutti i punti dei vertici dell'oggetto fibra</param>
        /// <param name="u">coordinate intrinseche rispetto il quale si calcolano i punti</param>
        /// <param name="v">coordinate intrinseche rispetto il quale si calcolano i punti</param>
        /// <param name="idxSpr">Indice della molla nella fila</param>
        /// <param name="idxRow">Indice della fila</param>
        public void GetFiberVertexesByPosition(ref Vector3[] punti_fibra, ref float[] u, ref float[] v, int idxSpr, int idxRow) {

            //0
            u[0] = ((float)2 * idxSpr / Nspring) - 1f;
            v[0] = ((float)2 * idxRow / Nrow) - 1f;

            //1
            u[1] = ((float)2 * (idxSpr + 1) / Nspring) - 1f;
            v[1] = ((float)2 * idxRow / Nrow) - 1f;

            //2
            u[2] = ((float)2 * (idxSpr + 1) / Nspring) - 1f;
            v[2] = ((float)2 * (idxRow + 1) / Nrow) - 1f;

            //3
            u[3] = ((float)2 * idxSpr / Nspring) - 1f;
            v[3] = ((float)2 * (idxRow + 1) / Nrow) - 1f;

            // Each corner is a weighted mix of VInt3D[0..3]. The four weights add up to 1, so cell
            // corners at u = v = -1 coincide with VInt3D[0].
            for (int i = 0; i < 4; i++) {

                punti_fibra[i] = (VInt3D[0] * (1 - u[i]) * (1 - v[i]) / 4) + (VInt3D[1] * (1 + u[i]) * (1 - v[i]) / 4) + (VInt3D[2] * (1 + u[i]) * (1 + v[i]) / 4) + (VInt3D[3] * (1 - u[i]) * (1 + v[i]) / 4);

            }

        }

        /// <summary>
        /// SN has no spring list and returns null. Any response not listed, including the
        /// Phase ones, also returns null. An index p outside the list throws.
        /// </summary>
        public Spring GetSpringByResponse(ResponseTypeEnum response, int p) {
            Spring sp = null;
            switch (response) {
                case ResponseTypeEnum.InterfaceTransversal1:
                    sp = _trasv[p];
                    break;

                case ResponseTypeEnum.SN:
                    sp = null;
                    break;

                case ResponseTypeEnum.InterfaceSlid:
                    sp = _slid[p];
                    break;

                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    sp = _slidOutPlan[p];
                    break;

            }

            return sp;
        }

        public int GetNumberOfSprings(ResponseTypeEnum response) {
            // Stays 0 for a null list, for SN and dSN, and for any response type not listed, so
            // callers can loop safely on the result.
            int number = 0;
            switch (response) {
                case ResponseTypeEnum.InterfaceTransversal1:
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                    if (_trasv != null) {
                        number = _trasv.Count;
                    }
                    break;

                case ResponseTypeEnum.InterfaceSlid:
                case ResponseTypeEnum.InterfaceSlidPhase:
                    if (_slid != null) {
                        number = _slid.Count;
                    }
                    break;

                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                    if (_slidOutPlan != null) {
                        number = _slidOutPlan.Count;
                    }
                    break;

                case ResponseTypeEnum.SN:
                    break;

                case ResponseTypeEnum.dSN:
                    break;

            }

            return number;

        }

        /// <summary>
        /// Indicates the Gdl corresponding to the flexional response of the spring
        /// </summary>
        /// <returns>Cost value: 3</returns>
        public static int GetFlexionalGdl() {


            // This static flexural value of 3 is separate from the instance index getters below,
            // which number the six status components from 0 to 5.
            return 3;

        }

        /// <summary>
        /// Indicates the Gdl corresponding to the sliding response of the spring
        /// </summary>
        /// <returns>Cost value: 1</returns>
        public static int GetSlidingInplaneGdl() {

            return 1;
        }

        /// <summary>
        /// Indicates the Gdl corresponding to the sliding response of the spring
        /// </summary>
        /// <returns>Cost value: 2</returns>
        public static int GetSlidingOutOfplaneGdl() {

            return 2;
        }

        /// <summary>
        /// Indicates the index corresponding to the first flexional response of the spring
        /// </summary>
        /// <returns>Cost value: 0</returns>
        public int GetFirstFlexionalGdl() {

            // The instance getters 0 to 5 are the component indices that IncrDispSpring passes to
            // Status.Compute_du: two in-plane flexural, out-of-plane flexural, sliding, and two
            // out-of-plane sliding. ComputeFlexdef pairs them as 3-0, 2-1 and 5-4.
            return 0; //Gdl 1

        }

        /// <summary>
        /// Indicates the index corresponding to the second flexional response of the spring
        /// </summary>
        /// <returns>Cost value: 1</returns>
        public int GetSecondFlexionalGdl() {

            return 1; //Gdl 2

        }

        /// <summary>
        /// Indicates the index corresponding to the out-of-plan flexional response of the spring
        /// </summary>
        /// <returns>Cost value: 2</returns>
        public int GetOutOfPlaneFlexionalGdl() {

            return 2; //Gdl 3

        }

        /// <summary>
        /// Indicates the index corresponding to the sliding response of the spring
        /// </summary>
        /// <returns>Cost value: 3</returns>
        public int GetSlidingGdl() {

            return 3; //Gdl 4

        }

        /// <summary>
        /// Indicates the index corresponding to the out-of-plane sliding response of the spring
        /// </summary>
        /// <returns>Cost value: 4</returns>
        public int GetFirstOutOfPlaneSlidingGdl() {

            return 4; //Gdl 5

        }

        /// <summary>
        /// Indicates the index corresponding to the second out-of-plane sliding response of the spring
        /// </summary>
        /// <returns>Cost value: 5</returns>
        public int GetSecondOutOfPlaneSlidingGdl() {
            return 5;
        }

        public int idx(int riga, int colonna) {
            // Row-major index into Trasv. For example, Nspring = 4, row 2 and column 1 give 9.
            return riga * Nspring + colonna;
        }

        /// <summary>
        /// Inverse of the row-major index. For example, index 9 with Nspring = 4 gives row 9 / 4 =
        /// 2 and column 9 - 8 = 1. Nspring = 0 throws DivideByZeroException because this is integer
        /// division.
        /// </summary>
        public void idx(int index, ref int row, ref int col) {
            row = index / Nspring;
            col = index - (row * Nspring);
        }

        public void idxByKey(int key, ref int row, ref int col) {
            int index;
            bool found;
            index = 0;
            found = false;
            // Linear search through the first Nrow * Nspring transversal springs. If Trasv is
            // shorter than that and the key is absent, the indexer throws.
            while (index < Nspring * Nrow && found == false) {
                if (Trasv[index].Key != key) {
                    index = index + 1;
                } else {
                    found = true;
                }
            }
            // When no spring has the key, row and col keep whatever values the caller passed in.
            if (found) {
                idx(index, ref row, ref col);
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Switches the Browsable attribute of all twelve response properties together, passing U1
        /// to U6 by building the names in the loop, then R1 to R3 and M1 to M3 explicitly.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable) {

            for (int i = 1; i <= 6; i++) {
                SetBrowsableAttribute(typeof(InterfaceMF), "U" + i.ToString(), browsable);
            }
            SetBrowsableAttribute(typeof(InterfaceMF), "R1", browsable);
            SetBrowsableAttribute(typeof(InterfaceMF), "R2", browsable);
            SetBrowsableAttribute(typeof(InterfaceMF), "R3", browsable);
            SetBrowsableAttribute(typeof(InterfaceMF), "M1", browsable);
            SetBrowsableAttribute(typeof(InterfaceMF), "M2", browsable);
            SetBrowsableAttribute(typeof(InterfaceMF), "M3", browsable);

        }

        #endregion

        #region LastResult PropertyGrid Response


        [SerializeListAttribute("AfferenceMatrices", false, false, 0, "AfferenceMatrix")]
        public override List<AfferenceMatrix> Aff {
            get {
                return _aff;
            }
            set {
                _aff = value;
            }
        }

        #region Results

        [Category("Response")]
        [DisplayName("U1")]
        [Description("Displacement about local y-axis of the first node U1")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Len)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Serialize("U1")]
        public double U1 {
            // Reads and writes Status.U directly, so it throws if _status has not been set. U2 to
            // U6 map to entries 1 to 5 the same way.
            get { return _status.U[0]; }
            set { _status.U[0] = value; }
        }

        [Category("Response")]
        [DisplayName("U2")]
        [Description("Displacement about local y-axis of the second node U2")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Len)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Serialize("U2")]
        public double U2 {
            get { return _status.U[1]; }
            set { _status.U[1] = value; }
        }

        [Category("Response")]
        [DisplayName("U3")]
        [Description("Rotation about local x-axis U3")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Angle)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Serialize("U3")]
        public double U3 {
            get { return _status.U[2]; }
            set { _status.U[2] = value; }
        }

        [Category("Response")]
        [DisplayName("U4")]
        [Description("Displacement about local x-axis U4")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Len)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Serialize("U4")]
        public double U4 {
            get { return _status.U[3]; }
            set { _status.U[3] = value; }
        }

        [Category("Response")]
        [DisplayName("U5")]
        [Description("Displacement about local z-axis of the first node U5")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Len)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Serialize("U5")]
        public double U5 {
            get { return _status.U[4]; }
            set { _status.U[4] = value; }
        }

        [Category("Response")]
        [DisplayName("U6")]
        [Description("Displacement about local z-axis of the second node U6")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Len)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Serialize("U6")]
        public double U6 {
            get { return _status.U[5]; }
            set { _status.U[5] = value; }
        }

        [Category("Response")]
        [DisplayName("R1")]
        [Description("Resultant force R1 in local x-axis direction")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Force)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Name("R1")]
        public float R1 {
            // Read-only view of the status force resultant. R2, R3 and M1 to M3 likewise take
            // single components of Forces and BendingMoments.
            get { return _status.Forces.X; }
        }

        [Category("Response")]
        [DisplayName("R2")]
        [Description("Resultant force R2 in local y-axis direction")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Force)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Name("R2")]
        public float R2 {
            get { return _status.Forces.Y; }
        }

        [Category("Response")]
        [DisplayName("R3")]
        [Description("Resultant force R3 in local z-axis direction")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Force)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Name("R3")]
        public float R3 {
            get { return _status.Forces.Z; }
        }

        [Category("Response")]
        [DisplayName("M1")]
        [Description("Resultant bending moment M1 in local x-axis direction")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Moment)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Name("M1")]
        public float M1 {
            get { return _status.BendingMoments.X; }
        }

        [Category("Response")]
        [DisplayName("M2")]
        [Description("Resultant bending moment M2 in local y-axis direction")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Moment)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Name("M2")]
        public float M2 {
            get { return _status.BendingMoments.Y; }
        }

        [Category("Response")]
        [DisplayName("M3")]
        [Description("Resultant bending moment M3 in local z-axis direction")]
        [ReadOnly(true), Browsable(false)]
        [Tipi.Dimension(DimensionalFigureEnum.Moment)]
        [Tipi.Validation(ValidationTypeEnum.None)]
        [Name("M3")]
        public float M3 {
            get { return _status.BendingMoments.Z; }
        }

        #endregion

        #endregion



        /// <summary>
        /// .Key attribute implementation
        /// </summary>
        /// <returns>Unique array of interface's key</returns>
        public override int[] GetNodeKeysList() {
            // Returns the internal array itself, so a caller that changes it changes the
            // interface's node keys.
            return _nodeKeys;
        }

        public override Spring[] GetTrasv() {
            // Copies the list into a new array, so changes to the returned array do not reach
            // Trasv. A null list throws NullReferenceException.
            return _trasv.ToArray();
        }

        public override Spring[] GetSlid() {
            return _slid.ToArray();
        }

        public override Spring[] GetSlidOutPlan() {
            return _slidOutPlan.ToArray();
        }
        public override Vector3[] GetVInt3D() {
            // Returns the internal vertex array, not a copy.
            return _vInt3D;
        }

        public override Vector2[] GetVInt2D() {
            return _vInt2D;
        }

        public override void AssembleK(LinearSystem LS) {
        }

        /// <summary>
        /// The order matters. UpdateUElem must first accumulate the solution into Status.U, then
        /// IncrDispSpring derives each spring's dU from it. Only after that can the springs add dU
        /// to U and record a trial strain.
        /// </summary>
        public override void UpdateDomain(LinearSystem LS, Objects.Analyses.IntegratorState state) {
            InterfaceMF element = this;
            Frame frame = Model.GetIstance().Collections.Frames.Get(element.FrameInteractKey).GetAs<Frame>();

            UpdateUElem(LS);

            //Registrazione stato trial dei vetori di deformazione e di spostamento relativo all'interno delle molle
            IncrDispSpring(frame, LS);
            // Covers all Nrow * Nspring transversal springs through the row-major idx.
            for (int i = 0; i < element.Nrow; i++) {
                for (int s = 0; s < element.Nspring; s++) {


                    element.Trasv[element.idx(i, s)].U += element.Trasv[element.idx(i, s)].dU;
                    element.Trasv[element.idx(i, s)].setTrialStrain(element.Trasv[element.idx(i, s)].U);
                }
            }
            // The sliding lists are indexed per column only, so this loop runs Nspring times and
            // updates both lists together.
            for (int s = 0; s < element.Nspring; s++) {

                element.Slid[s].U += element.Slid[s].dU;
                element.Slid[s].setTrialStrain(element.Slid[s].U);

                element.SlidOutPlan[s].U += element.SlidOutPlan[s].dU;
                element.SlidOutPlan[s].setTrialStrain(element.SlidOutPlan[s].U);
            }


        }

        /// <summary>
        /// Update the displacement of the finite element current configuration.
        /// </summary>
        /// <param name="A">array of degrees of freedom solutions</param>
        public override void UpdateUElem(LinearSystem A) {
            // Adds the weighted sum of the solution values for each local component to Status.U[i]
            // instead of overwriting it, so every call accumulates. For example, one entry with
            // equation 5, weight 0.5 and A.GetX(4) = 0.02 adds 0.01. Status.U must have at least
            // DimAffTot entries.
            InterfaceMF element = this;
            for (int i = 0; i < element.DimAffTot; i++) {
                for (int j = 0; j < element.Aff[i].N; j++) {
                    int gdl = (element.Aff[i].Read_Gdl(j)) - 1;
                    element.Status.U[i] += A.GetX(gdl) * element.Aff[i].Read_Alfa(j);
                }
            }
        }

        /// <summary>
        /// Update the displacement vector of spring's sample points.
        /// </summary>
        /// <param name="f">Section frame element belonging to the connected</param>
        public void IncrDispSpring(Frame f, LinearSystem A) {
            // Writes dU into every transversal, sliding and out-of-plane sliding spring by
            // combining the interface increments from Status.Compute_du with the frame's internal
            // increments from f.Status.
            InterfaceMF element = this;

            double du1, du2, du3, du1rot, du2rot, du3rot, du;

            double Sign = 0d;

            // The sign flips all contributions when parent 1 is not a frame, which keeps the
            // relative displacement oriented the same way whichever side the frame is on.
            if (element.ParentTypeElement1 == ElementTypeEnum.Frame) {
                Sign = 1;
            }
            else {
                Sign = -1;
            }

            //Compute displacement of the ends of interface in rigid plane or frame & assign them to abstract spring
            if (!element.InterfacciaVincolata()) {
                du1 = Sign * element.Status.Compute_du(ref element, ref A, element.GetFirstFlexionalGdl());
                du2 = Sign * element.Status.Compute_du(ref element, ref A, element.GetSecondFlexionalGdl());
            }
            else {
                // With a rigid plane, component 0 acts as a translation and component 1 as a
                // rotation. The two end values are the translation minus and plus the rotation
                // times half the length.
                du1 = Sign * element.Status.Compute_du(ref element, ref A, element.GetFirstFlexionalGdl()) - (element.Status.Compute_du(ref element, ref A, element.GetSecondFlexionalGdl())) * (element.Length / 2d);
                du2 = Sign * element.Status.Compute_du(ref element, ref A, element.GetFirstFlexionalGdl()) + (element.Status.Compute_du(ref element, ref A, element.GetSecondFlexionalGdl())) * (element.Length / 2d);
            }

            du3 = Sign * element.Status.Compute_du(ref element, ref A, element.GetOutOfPlaneFlexionalGdl());
            //Compute displacement of the ends of interface in frame w.r.t. its rotation and sign convection 
            for (int i = 0; i < element.Nrow; i++) {
                for (int s = 0; s < element.Nspring; s++) {

                    // Every row in column s reads the same frame entries, because the frame's
                    // internal arrays are indexed by spring column, not by row.
                    du1rot = Sign * f.Status.dU_int_tors[s];

                    //tubature di taglio solo sulla sez iniziale dell'elemento
                    du = (((du1 * element.Getdj(i, s)) + (du2 * element.Getdi(i, s))) / element.Length) - (du3 - du1rot) * element.EccSpring(i, s);

                    // Removes the frame's in-plane flexural increment, stored at even index 2s of
                    // dU_int_fless12, so the spring sees only the relative displacement.
                    du = du - (Sign * f.Status.dU_int_fless12[2 * s]); //dU2

                    element.Trasv[element.idx(i, s)].dU = du;
                }
            }

            //Compute the displacement of the ends of interface
            du1 = Sign * element.Status.Compute_du(ref element, ref A, element.GetSlidingGdl());
            for (int i = 0; i < element.Nspring; i++) {
                // The sliding increment is the interface value minus the frame's axial increment
                // and its flexural rotation at odd index 2i + 1 times H, all in the same sign
                // convention.
                du = du1 - (Sign * (f.Status.dU_int_ass[i] + f.Status.dU_int_fless12[2 * i + 1] * element.H)); //dU1

                element.Slid[i].dU = du;
            }


            du1 = Sign * element.Status.Compute_du(ref element, ref A, element.GetFirstOutOfPlaneSlidingGdl());
            du2 = Sign * element.Status.Compute_du(ref element, ref A, element.GetSecondOutOfPlaneSlidingGdl());

            for (int i = 0; i < element.Nspring; i++) {

                // Uses row 0 geometry for every out-of-plane sliding spring and subtracts the
                // frame's out-of-plane flexural increment corrected by torsion times H.
                du = ((du1 * element.Getdj(0, i)) / element.Length) + ((du2 * element.Getdi(0, i)) / element.Length) - (Sign * (f.Status.dU_int_fless13[2 * i] - (f.Status.dU_int_tors[i] * element.H)));

                element.SlidOutPlan[i].dU = du;
            }



        }

        //Funzione OBSOLETA
        public static double ComputeDN(InterfaceMF I, Frame f, LinearSystem A) {
            // Sums the first two rows of the frame's stiffness: six columns times the interface
            // increments, then twelve columns times the frame's dU. flexdef is filled by the call
            // below but not read afterwards.
            double[] flexdef = null;
            double N = 0d;

            ComputeFlexdef(I, A, out flexdef);
            for (int i = 0; i < 6; i++) {
                N = N + ((f.Status.K.Read(0, i) + f.Status.K.Read(1, i)) * I.Status.Compute_du(ref I, ref A, i));
            }
            for (int i = 0; i < 12; i++) {
                N = N + ((f.Status.K.Read(0, 6 + i) + f.Status.K.Read(1, 6 + i)) * f.Status.dU[i]);
            }
            return N;
        }

        /// <summary>
        /// Each output is the difference between a pair of interface components: 3 minus 0, 2 minus
        /// 1, and 5 minus 4.
        /// </summary>
        public static void ComputeFlexdef(InterfaceMF I, LinearSystem A, out double[] FlexDu) {

            FlexDu = new double[3];
            FlexDu[0] = (I.Status.Compute_du(ref I, ref A, 3)) - (I.Status.Compute_du(ref I, ref A, 0));
            FlexDu[1] = (I.Status.Compute_du(ref I, ref A, 2)) - (I.Status.Compute_du(ref I, ref A, 1));
            FlexDu[2] = (I.Status.Compute_du(ref I, ref A, 5)) - (I.Status.Compute_du(ref I, ref A, 4));
        }

        /// <summary>
        /// Converts the force of transversal spring id into interface and frame loads for the
        /// sub-block given by position. It subtracts the frame's internal stiffness terms, scatters
        /// the result into F_glo and finally sets the spring force to zero. F needs at least 12 + 6
        /// * f.NI entries.
        /// </summary>
        public static void DownLoadSpring(ref InterfaceMF I, ref Frame f, SubInterfaceK position, int id, ref double[] F, ref double[] F_glo) {
            Spring sp = null;


            int i = 0, j;
            int iRow = 0, iSpr = 0;
            int dimV;
            int key;
            int keyParent;// chiave dell'elemento collegato. nelle matrice afferenza ci può essere 1 ( taglio molle ) 2 ( taglio vincolo ),  5 ( flessione molle), o 1 ( taglio frame)
            double Sign = 0d;
            int sizeV;
            // Converts the flat spring index into row and column, which the geometry helpers below
            // need.
            I.idx(id, ref iRow, ref iSpr);
            int Lambda = 0;

            int[] indexByPositionAndResponse = new int[2];

            double[] F_intTmp = new double[2];
            int[] idx_F_intTmp = new int[2];

            #region Implementation
            // Clears the 12 + 6*NI entries that the loops below write. Entries
            // beyond that range keep whatever the caller left in them.
            for (j = 0; j < 12 + 6 * f.NI; j++) {
                F[j] = 0d;
            }


            switch (position) {

                case SubInterfaceK.L1:


                    // L1 loads the two in-plane interface ends in proportion to the opposite
                    // distances, plus the eccentric moment. It also targets frame slots 2 * iSpr
                    // (in-plane flexure) and 5n + iSpr (torsion).
                    sp = I.Trasv[id];


                    F[0] = (-sp.F * I.Getdj(iRow, iSpr)) / I.Length; //U1
                    F[1] = (-sp.F * I.Getdi(iRow, iSpr)) / I.Length;
                    F[2] = (sp.F * I.EccSpring(iRow, iSpr)); //U3
                    Lambda = 2;
                    indexByPositionAndResponse[0] = 2 * iSpr;
                    indexByPositionAndResponse[1] = 5 * I.Nspring + iSpr;
                    F_intTmp[0] = sp.F;
                    F_intTmp[1] = -sp.F * I.EccSpring(iRow, iSpr);

                    break;
                case SubInterfaceK.L2:


                    // L2 loads only the sliding component and targets frame slots 4n + iSpr
                    // (axial) and 2 * iSpr + 1.
                    sp = I.Trasv[id];
                    F[3] = -sp.F;
                    Lambda = 2;
                    indexByPositionAndResponse[0] = 4 * I.Nspring + iSpr;
                    indexByPositionAndResponse[1] = 2 * iSpr + 1;
                    F_intTmp[0] = sp.F;
                    F_intTmp[1] = 0;
                    break;
                case SubInterfaceK.L3:


                    // L3 loads the out-of-plane ends and targets frame slots 2n + 2 * iSpr
                    // (out-of-plane flexure) and 5n + iSpr.
                    sp = I.Trasv[id];
                    F[4] = (-sp.F * I.Getdj(iRow, iSpr)) / I.Length;
                    F[5] = (-sp.F * I.Getdi(iRow, iSpr)) / I.Length; ;
                    Lambda = 2;
                    indexByPositionAndResponse[0] = 2 * I.Nspring + 2 * iSpr;
                    indexByPositionAndResponse[1] = 5 * I.Nspring + iSpr;
                    F_intTmp[0] = sp.F;
                    F_intTmp[1] = 0;

                    break;

            }
            // Lambda = 2 tells the frame how many entries of F_intTmp and the index array to use.
            // For any position other than L1, L2 or L3, sp stays null and the final assignment
            // throws NullReferenceException.
            f.ComputedU_intFromFint(F_intTmp, indexByPositionAndResponse, Lambda);


            //Sum elastic contributions related to distinct integration points    
            for (j = 0; j < 12 + 6 * f.NI; j++) {

                // The frame's internal increments sit in four column blocks of K12, each Nspring
                // or 2 * Nspring wide: in-plane flexure [0, 2n), out-of-plane flexure [2n, 4n),
                // axial [4n, 5n) and torsion [5n, 6n), where n = Nspring.
                for (i = 0; i < 2 * I.Nspring; i++) {
                    F[j] = F[j] - (f.ReadK12(j, i) * f.Status.dU_int_fless12[i]);
                }

                for (i = 2 * (I.Nspring); i < 4 * I.Nspring; i++) {
                    F[j] = F[j] - (f.ReadK12(j, i) * f.Status.dU_int_fless13[i - 2 * (I.Nspring)]);
                }

                for (i = 4 * (I.Nspring); i < 5 * I.Nspring; i++) {
                    F[j] = F[j] - f.ReadK12(j, i) * f.Status.dU_int_ass[i - 4 * (I.Nspring)];
                }

                for (i = 5 * (I.Nspring); i < 6 * I.Nspring; i++) {
                    F[j] = F[j] - f.ReadK12(j, i) * f.Status.dU_int_tors[i - 5 * (I.Nspring)];
                }

            }
            //Vectorization of the forces (Vme=F)

            #endregion
            if (I.ParentTypeElement2 == ElementTypeEnum.Frame) {
                Sign = 1;
            }
            else {
                Sign = -1;
            }
            // Entries 0 to 5 go through the interface's afference matrices, and entries 6 to 17 go
            // through the frame's, both scaled by the same Sign.
            for (j = 0; j < 6; j++) {
                for (i = 0; i < I.Aff[j].N; i++) {
                    key = I.Aff[j].Read_Gdl(i) - 1;
                    F_glo[key] = F_glo[key] + ((Sign * F[j] * I.Aff[j].Read_Alfa(i)));
                }
            }

            for (j = 0; j < 12; j++) {
                for (i = 0; i < f.Aff[j].N; i++) {
                    F_glo[f.Aff[j].Read_Gdl(i) - 1] = F_glo[f.Aff[j].Read_Gdl(i) - 1] + ((Sign * F[j + 6] * f.Aff[j].Read_Alfa(i)));
                }
            }




            // Zeroing the spring force means the same force is not sent again if DownLoadSpring is
            // called twice for this spring.
            sp.F = 0;

        }

        /// <summary>
        /// Same gather as UpdateUElem, but it resets each entry to zero and writes into the
        /// caller's array instead of Status.U.
        /// </summary>
        public void Compute_dUElem(MatrixManager.LinearSystem A, ref double[] dU) {
            int key;

            for (int i = 0; i < DimAffTot; i++) {
                dU[i] = 0.0;
                for (int j = 0; j < Aff[i].N; j++) {
                    key = Aff[i].Read_Gdl(j) - 1;
                    dU[i] = dU[i] + (A.GetX(key) * Aff[i].Read_Alfa(j));
                }
            }
        }

        public override void SetResistingForce() {
            Frame frame = Model.GetIstance().Collections.Frames[FrameInteractKey].GetAs<Frame>();

            Spring sp;
            int iRow, iSpr;
            int iSignForce;
            // Number of frame segments between sections. F_outsideFrame is split into six blocks
            // of this size, and spring column iSpr addresses segment iSpr, so Nspring must not
            // exceed NSections - 1 or the writes go out of range.
            int number = frame.NSections - 1;
            double resF_upSpring, resF_downSpring;

            // F is cleared first because every term below accumulates into it.
            F.Zero();
            double[] F_outsideFrame = new double[6 * number];
            double[] resForce_insideFrame = new double[6 * frame.NI + 12];
            double[] F_intTmp = new double[12];//12 = 6 forze generalizzate * 2 nodi

            #region PerocLogic
            for (iSpr = 0; iSpr < Nspring; iSpr++) {
                for (iRow = 0; iRow < Nrow; iRow++) {
                    sp = this.Trasv[idx(iRow, iSpr)];
                    // With H = 0 every spring term vanishes, because each one is scaled by
                    // Math.Sign(H) or Math.Abs(H).
                    F[0] = F[0] + (-Math.Sign(H) * sp.GetForce() * Getdj(iRow, iSpr) / Length);
                    F[1] = F[1] + (-Math.Sign(H) * sp.GetForce() * Getdi(iRow, iSpr) / Length);
                    F[2] = F[2] + (Math.Sign(H) * sp.GetForce() * EccSpring(iRow, iSpr));
                    // Even slots 2 * iSpr of the in-plane flexural block collect transversal
                    // forces, and the torsion block, from 5 * number, collects their eccentric
                    // moments.
                    F_outsideFrame[2 * iSpr] = F_outsideFrame[2 * iSpr] + (Math.Sign(H) * sp.GetForce());
                    F_outsideFrame[5 * number + iSpr] = F_outsideFrame[5 * number + iSpr] + (-Math.Sign(H) * sp.GetForce() * EccSpring(iRow, iSpr));
                }
                sp = this.Slid[iSpr];
                F[3] = F[3] - (Math.Sign(H) * sp.GetForce());
                F_outsideFrame[4 * number + iSpr] = F_outsideFrame[4 * number + iSpr] + (Math.Sign(H) * sp.GetForce());
                // Odd slots 2 * iSpr + 1 take the sliding force times the lever arm |H|.
                F_outsideFrame[2 * iSpr + 1] = F_outsideFrame[2 * iSpr + 1] + (sp.GetForce() * Math.Abs(H));


                F[4] = F[4] - (Math.Sign(H) * this.SlidOutPlan[iSpr].GetForce() * Getdj(0, iSpr) / Length);

                F[5] = F[5] - (Math.Sign(H) * this.SlidOutPlan[iSpr].GetForce() * Getdi(0, iSpr) / Length);
                F_outsideFrame[2 * number + 2 * iSpr] = F_outsideFrame[2 * number + 2 * iSpr] + (Math.Sign(H) * this.SlidOutPlan[iSpr].GetForce());
                F_outsideFrame[5 * number + iSpr] = F_outsideFrame[5 * number + iSpr] - (this.SlidOutPlan[iSpr].GetForce() * Math.Abs(H));

            }

            // Each section in turn receives both buffers by reference and adds its end-force
            // contribution to F_intTmp.
            for (int i = 0; i < frame.NSections; i++) {
                Objects.Section.FrameSection se = Model.GetIstance().Collections.FrameSections.Get(frame.SectionKeys[i]) as Objects.Section.FrameSection;
                frame.GetResistingForceInteractingFrame(i, se, ref F_intTmp, ref F_outsideFrame);

            }


            // Entries 6 to 17 of F are the twelve frame end components.
            for (int i = 0; i < 12; i++) {
                F[6 + i] = F[6 + i] + F_intTmp[i];

            }

            // Static condensation: resisting force -= K12 * K22^-1 * F_internal, which removes the
            // frame's internal degrees of freedom. This is O(rows * (6n)^2) per call, and the
            // buffer holds all 6*NI + 12 rows.
            for (int i = 0; i < 6 * frame.NI + 12; i++) {
                for (int j = 0; j < 6 * number; j++) {
                    for (int k = 0; k < 6 * number; k++) {
                        resForce_insideFrame[i] = resForce_insideFrame[i] -
                                (frame.Status.K22Inv.Read(j, k) * frame.ReadK12(i, j) * F_outsideFrame[k]);
                    }
                }
            }
            // Only the first 18 condensed entries, the six interface and twelve frame-end
            // components, are added to F.
            for (int i = 0; i < 18; i++) {
                F[i] += resForce_insideFrame[i];
            }
            #endregion
            F_outsideFrame = null;
            resForce_insideFrame = null;
            F_intTmp = null;
        }

        public override void GetResistingForce(LinearSystem LS, int? Gdl = null) {
            // When a single degree of freedom is requested, the base class handles it and none of
            // the condensation below runs.
            if (Gdl != null) {
                base.GetResistingForce(LS, Gdl);
                return;
            }
            Frame frame = Model.GetIstance().Collections.Frames.Get(FrameInteractKey).GetAs<Frame>();
            Spring sp;

            int iRow, iSpr;
            int c;
            int iSignForce;
            int number = frame.NSections - 1;
            double resF_upSpring, resF_downSpring;


            // Works in a local buffer instead of the F field, so GetResistingForce leaves the
            // stored F untouched. Apart from that, the accumulation and condensation match
            // SetResistingForce.
            double[] F_tmp = new double[DimAffTot + 12 * frame.NI];
            double[] F_outsideFrame = new double[6 * number];
            double[] resForce_insideFrame = new double[6 * frame.NI + 12];
            double[] F_intTmp = new double[12];//12 = 6 forze generalizzate * 2 nodi

            #region PerocLogic
            for (iSpr = 0; iSpr < Nspring; iSpr++) {
                for (iRow = 0; iRow < Nrow; iRow++) {
                    sp = this.Trasv[idx(iRow, iSpr)];
                    F_tmp[0] = F_tmp[0] + (-Math.Sign(H) * sp.GetForce() * Getdj(iRow, iSpr) / Length);
                    F_tmp[1] = F_tmp[1] + (-Math.Sign(H) * sp.GetForce() * Getdi(iRow, iSpr) / Length);
                    F_tmp[2] = F_tmp[2] + (Math.Sign(H) * sp.GetForce() * EccSpring(iRow, iSpr));
                    F_outsideFrame[2 * iSpr] = F_outsideFrame[2 * iSpr] + (Math.Sign(H) * sp.GetForce());
                    F_outsideFrame[5 * number + iSpr] = F_outsideFrame[5 * number + iSpr] + (-Math.Sign(H) * sp.GetForce() * EccSpring(iRow, iSpr));
                }
                sp = this.Slid[iSpr];
                F_tmp[3] = F_tmp[3] - (Math.Sign(H) * sp.GetForce());
                F_outsideFrame[4 * number + iSpr] = F_outsideFrame[4 * number + iSpr] + (Math.Sign(H) * sp.GetForce());
                F_outsideFrame[2 * iSpr + 1] = F_outsideFrame[2 * iSpr + 1] + (sp.GetForce() * Math.Abs(H));


                F_tmp[4] = F_tmp[4] - (Math.Sign(H) * this.SlidOutPlan[iSpr].GetForce() * Getdj(0, iSpr) / Length);

                F_tmp[5] = F_tmp[5] - (Math.Sign(H) * this.SlidOutPlan[iSpr].GetForce() * Getdi(0, iSpr) / Length);
                F_outsideFrame[2 * number + 2 * iSpr] = F_outsideFrame[2 * number + 2 * iSpr] + (Math.Sign(H) * this.SlidOutPlan[iSpr].GetForce());
                F_outsideFrame[5 * number + iSpr] = F_outsideFrame[5 * number + iSpr] - (this.SlidOutPlan[iSpr].GetForce() * Math.Abs(H));

            }

            for (int i = 0; i < frame.NSections; i++) {
                Objects.Section.FrameSection se = Model.GetIstance().Collections.FrameSections.Get(frame.SectionKeys[i]) as Objects.Section.FrameSection;
                frame.GetResistingForceInteractingFrame(i, se, ref F_intTmp, ref F_outsideFrame);

            }


            for (int i = 0; i < 12; i++) {
                F_tmp[6 + i] = F_tmp[6 + i] + F_intTmp[i];

            }

            for (int i = 0; i < 6 * frame.NI + 12; i++) {
                for (int j = 0; j < 6 * number; j++) {
                    for (int k = 0; k < 6 * number; k++) {
                        resForce_insideFrame[i] = resForce_insideFrame[i] -
                                (frame.Status.K22Inv.Read(j, k) * frame.ReadK12(i, j) * F_outsideFrame[k]);
                    }
                }
            }
            for (int i = 0; i < 18; i++) {
                F_tmp[i] = F_tmp[i] + resForce_insideFrame[i];
            }
            // The resisting forces are added to the right-hand side with a negative sign, through
            // the interface afference matrices for entries 0 to 5.
            for (int i = 0; i < 6; i++) {
                for (int j = 0; j < Aff[i].N; j++) {
                    int key = Aff[i].Read_Gdl(j) - 1;
                    LS.Sumb(key, -F_tmp[i] * Aff[i].Read_Alfa(j));
                }
            }
            // The twelve frame end components go through the frame's own afference matrices, not
            // the interface's.
            for (int i = 0; i < 12; i++) {
                for (int j = 0; j < frame.Aff[i].N; j++) {
                    int key = frame.Aff[i].Read_Gdl(j) - 1;
                    LS.Sumb(key, -F_tmp[6 + i] * frame.Aff[i].Read_Alfa(j));
                }
            }
            #endregion
            F_tmp = null;
            F_outsideFrame = null;
            resForce_insideFrame = null;
            F_intTmp = null;
        }
    }



}
