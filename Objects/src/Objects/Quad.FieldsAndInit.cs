using MatrixManager;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;
using ModelLibrary;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.ComponentModel;
using System.Linq;
using may = System.Windows.Forms.MessageBoxButtons;
using mai = System.Windows.Forms.MessageBoxIcon;
using mar = System.Windows.Forms.MessageBoxDefaultButton;
using Objects.ElementStates;
using TeltaZo;
using System.Linq.Expressions;

namespace Objects
{
    /// <summary>
    /// Flat Quadrilateral Finite Element
    /// </summary>
    public partial class Quad : ComputationalElement
    {
        #region Fields

        /// <summary>
        /// Orthogonal vector to the plane passing through 1st node
        /// </summary>
        protected Vector3[] _normal = new Vector3[4];

        /// <summary>
        /// Orthogonal vectors modified by user
        /// </summary>
        protected Vector3[] _normalUser = new Vector3[4];

        /// <summary>
        /// Normale nodi dell'elemento nel sistema di riferimento dell'elemento stesso
        /// </summary>
        protected Vector3[] _nInt = new Vector3[4];

        /// <summary>
        /// Thickness at node of element
        /// </summary>
        protected float[] _thickness = new float[4];

        /// <summary>
        /// Lengths of sides element
        /// </summary>
        protected double[] _length = new double[4];

        /// <summary>
        /// Lengths of diagonals
        /// </summary>
        protected double[] _diago = new double[2];

        /// <summary>
        /// Coseni dei 4 angoli interni dell'elemento per ogni nodo
        /// </summary>
        protected double[] _cos = new double[4];

        /// <summary>
        /// Seni dei 4 angoli interni dell'elemento
        /// </summary>
        protected double[] _sin = new double[4];

        /// <summary>
        /// Stato di sforzo nell'elemento in modo locale
        /// </summary>
        protected Vector3[,] _vInt = new Vector3[6,4];

        /// <summary>
        /// Punti usati per disegnare le linee di carico uniformemente distribuite
        /// </summary>
        protected Vector3[] _loadTemplateLinePoints = new Vector3[2];

        /// <summary>
        /// Matrix of afference between stresses in global system and pressures on side;
        /// side 0 = abcd, 1 = ab, 2 = bc, 3 = cd, 4 = da in this order
        /// </summary>
        protected List<AfferenceMatrix> _aff = new List<AfferenceMatrix>(Enumerable.Repeat<AfferenceMatrix>(null, 7));

        /// <summary>
        /// Set of pressures on everyside (1-4) and on average (0), moment on side (5) and moment on average (6)
        /// </summary>
        protected double[] _p = new double[7];

        /// <summary>
        /// Equivalent pressures combined with p
        /// </summary>
        protected double[] _Pq = new double[7];

        /// <summary>
        /// One flag per side plus one for the whole face, matching the five-entry indexing used for
        /// sides elsewhere in the class.
        /// </summary>
        protected bool[] _modelPoints = new bool[5];

        /// <summary>
        /// Orientations of interface at the interior nodes
        /// </summary>
        protected List<int>[] _interfaces = new List<int>[6];

        /// <summary>
        /// Orientations of interface at the interior nodes for membrane
        /// </summary>
        protected List<int>[] _interfacesMF = new List<int>[4];

        /// <summary>
        /// Array of textures of Quad
        /// </summary>
        [Browsable(false)]
        public Microsoft.Xna.Framework.Graphics.Texture2D[] Textures = new Microsoft.Xna.Framework.Graphics.Texture2D[6];

        /// <summary>
        /// Starts at Defs.Null, which marks the volume as not yet computed.
        /// </summary>
        private Double _volume = Defs.Null;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Coseno dell'angolo 3 per il nodo 4
        /// </summary>
        [CategoryAttribute("Advanced"),
        DisplayName("Cos4"),
        Description("Cosine of the angle at node 4"),
        ReadOnly(true),
        Browsable(false),
        Serialize("Cos4")]
        public double Cos4
        {
            get { return _cos[3]; }
            set { _cos[3] = value; }
        }

        /// <summary>
        /// Array of sine of angles at node
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Quad"),
        Name("Sin")]
        public double[] Sin
        {
            get { return _sin; }
            set { _sin = value; }
        }

        /// <summary>
        /// Seno del nodo 1
        /// </summary>
        [CategoryAttribute("Advanced"),
        DisplayName("Sin1"),
        Description("Sine of the angle at node 1"),
        ReadOnly(true),
        Browsable(false),
        Serialize("Sin1")]
        public double Sin1
        {
            get { return _sin[0]; }
            set { _sin[0] = value; }
        }

        /// <summary>
        /// Seno del nodo 2
        /// </summary>
        [CategoryAttribute("Advanced"),
        DisplayName("Sin2"),
        Description("Sine of the angle at node 2"),
        ReadOnly(true),
        Browsable(false),
        Serialize("Sin2")]
        public double Sin2
        {
            get { return _sin[1]; }
            set { _sin[1] = value; }
        }

        /// <summary>
        /// Seno del nodo 3
        /// </summary>
        [CategoryAttribute("Advanced"),
        DisplayName("Sin3"),
        Description("Sine of the angle at node 3"),
        ReadOnly(true),
        Browsable(false),
        Serialize("Sin3")]
        public double Sin3
        {
            get { return _sin[2]; }
            set { _sin[2] = value; }
        }

        /// <summary>
        /// Seno del nodo 4
        /// </summary>
        [CategoryAttribute("Advanced"),
        DisplayName("Sin4"),
        Description("Sine of the angle at node 4"),
        ReadOnly(true),
        Browsable(false),
        Serialize("Sin4")]
        public double Sin4
        {
            get { return _sin[3]; }
            set { _sin[3] = value; }
        }

        [Browsable(false)]
        public QuadState Status { get => _status; set => _status = value; }

        public override BaseObjectStateDBclass state
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Stato di sforzo nell'elemento in modo locale
        /// </summary>
        [Browsable(false), SavedToDb("dbo.Quad"),
        Name("VInt")]
        public override Vector3[,] VInt
        {
            get { return _vInt; }
            set { _vInt = value; }
        }

        /// <summary>
        /// Baricentric coordinates
        /// </summary>
        [CategoryAttribute("Advanced"),
        DisplayName("G"),
        Description("Barycentric coordinates"),
        ReadOnly(true),
        Browsable(true),
        SavedToDb("dbo.Quad"),
        Name("G")]
        public Vector3 G
        {
            get { return _g; }
            set { _g = value; }
        }

        [CategoryAttribute("Material"),
        DisplayName("Material"),
        Description("Material applied"),
        ReadOnly(false),
        Browsable(true),
        Template(PurposeTypeEnum.MasonryMaterial, false),
        SavedToDb("dbo.Quad"),
        Serialize("MaterialKey")]
        public int MaterialKey
        {
            get { return _materialKey; }
            set { _materialKey = value; }
        }

        [ 
        DisplayName("HeightTopVaultLoad"),
        Description("Height of vault load applied"),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        ReadOnly(false),
        Browsable(false),
        SavedToDb("dbo.Quad"),
        Serialize("HeightTopVaultLoad")
        ]
        public float HeightTopVaultLoad
        {
            get { return _HeightTopVaultLoad; }
            set { _HeightTopVaultLoad = value; }
        }

        /// <summary>
        /// Both vault getters return the same stored height.
        /// </summary>
        public override float GetTopHeightVault()
        {
           return _HeightTopVaultLoad;
        }

        public override float GetTopHeightVaultLoad()
        {
            return _HeightTopVaultLoad;
        }
        [Browsable(false)]
        public override double[] P { get => _p; set => _p = value; }

        [Browsable(false)]
        public double[] Pq { get => _Pq; set => _Pq = value; }

        public float GravityLoad { get; set; }

        /// <summary>
        /// Toggles grid visibility of all seven response values together; the attributes default to
        /// hidden, so results appear only after this is called with true.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable)
        {
            SetBrowsableAttribute(typeof(Quad), "U1", browsable);
            SetBrowsableAttribute(typeof(Quad), "U2", browsable);
            SetBrowsableAttribute(typeof(Quad), "U3", browsable);
            SetBrowsableAttribute(typeof(Quad), "U4", browsable);
            SetBrowsableAttribute(typeof(Quad), "U5", browsable);
            SetBrowsableAttribute(typeof(Quad), "U6", browsable);
            SetBrowsableAttribute(typeof(Quad), "U7", browsable);
        }

        [CategoryAttribute("Response"),
        DisplayName("U1"),
        Description("Displacement U1"),
        ReadOnly(true),
        Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.None),
        Serialize("U1")]
        public double U1
        {
            // Every response getter reads the state's U array directly, so U needs at least seven
            // entries before the grid shows these values.
            get { return _status.U[0]; }
        }

        [CategoryAttribute("Response"),
        DisplayName("U2"),
        Description("Displacement U2"),
        ReadOnly(true),
        Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.None),
        Serialize("U2")]
        public double U2
        {
            get { return _status.U[1]; }
        }

        [CategoryAttribute("Response"),
        DisplayName("U3"),
        Description("Displacement U3"),
        ReadOnly(true),
        Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.None),
        Serialize("U3")]
        public double U3
        {
            get { return _status.U[2]; }
        }

        [CategoryAttribute("Response"),
        DisplayName("U4"),
        Description("Rotation U4"),
        ReadOnly(true),
        Browsable(false),
        Dimension(DimensionalFigureEnum.Angle),
        UnitSet(UnitSetEnum.kN_m_s_dec),
        Validation(ValidationTypeEnum.None),
        Serialize("U4")]
        public double U4
        {
            get { return _status.U[3] * 57.2957763671875; }
        }

        [CategoryAttribute("Response"),
        DisplayName("U5"),
        Description("Rotation U5"),
        ReadOnly(true),
        Browsable(false),
        UnitSet(UnitSetEnum.kN_m_s_dec),
        Dimension(DimensionalFigureEnum.Angle),
        Validation(ValidationTypeEnum.None),
        Serialize("U5")]
        public double U5
        {
            // The factor 57.2957763671875 turns radians to degrees: 0.01 rad shows as about 0.573
            // degrees. U4, U6 and U7 use the same factor, as all four carry the decimal-degrees
            // unit attribute.
            get { return _status.U[4] * 57.2957763671875; }
        }

        [CategoryAttribute("Response"),
        DisplayName("U6"),
        Description("Rotation U6"),
        ReadOnly(true),
        Browsable(false),
        Dimension(DimensionalFigureEnum.Angle),
        UnitSet(UnitSetEnum.kN_m_s_dec),
        Validation(ValidationTypeEnum.None),
        Serialize("U6")]
        public double U6
        {
            get { return _status.U[5] * 57.2957763671875; }
        }

        [CategoryAttribute("Response"),
        DisplayName("U7"),
        Description("Rotation U7"),
        ReadOnly(true),
        Browsable(false),
        UnitSet(UnitSetEnum.kN_m_s_dec),
        Dimension(DimensionalFigureEnum.Angle),
        Validation(ValidationTypeEnum.None),
        Serialize("U7")]
        public double U7
        {
            // Same radians-to-degrees factor as U5: a stored 0.5 rad displays as about 28.65
            // degrees.
            get { return _status.U[6]*57.2957763671875; }
        }

        /// <summary>
        /// Indici dell'elemento con cui interfaccia lungo ogni lato (a, b, c, d)
        /// </summary>
        [Browsable(false), SavedToDb("dbo.QuadInterfaces1"), IndexDb(true),
        SerializeListAttribute("Interfaces1", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> Interfaces1 { get => _interfaces[0]; set => _interfaces[0] = value; }

        /// <summary>
        /// Indici dell'elemento con cui interfaccia lungo ogni lato (a, b, c, d)
        /// </summary>
        [Browsable(false), SavedToDb("dbo.QuadInterfaces2"), IndexDb(true),
        SerializeListAttribute("Interfaces2", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> Interfaces2 { get => _interfaces[1]; set => _interfaces[1] = value; }

        /// <summary>
        /// Indici dell'elemento con cui interfaccia lungo ogni lato (a, b, c, d)
        /// </summary>
        [Browsable(false), SavedToDb("dbo.QuadInterfaces3"), IndexDb(true),
        SerializeListAttribute("Interfaces3", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> Interfaces3 { get => _interfaces[2]; set => _interfaces[2] = value; }

        /// <summary>
        /// Indici dell'elemento con cui interfaccia lungo ogni lato (a, b, c, d)
        /// </summary>
        [Browsable(false), SavedToDb("dbo.QuadInterfaces4"), IndexDb(true),
        SerializeListAttribute("Interfaces4", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> Interfaces4 { get => _interfaces[3]; set => _interfaces[3] = value; }

        /// <summary>
        /// Indici dell'elemento con cui interfaccia lungo ogni lato (a, b, c, d)
        /// </summary>
        [Browsable(false), SavedToDb("dbo.QuadInterfaces5"), IndexDb(true),
        SerializeListAttribute("Interfaces5", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> Interfaces5 { get => _interfaces[4]; set => _interfaces[4] = value; }

        /// <summary>
        /// Indici dell'elemento con cui interfaccia lungo ogni lato (a, b, c, d)
        /// </summary>
        [Browsable(false), SavedToDb("dbo.QuadInterfaces6"), IndexDb(true),
        SerializeListAttribute("Interfaces6", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> Interfaces6 { get => _interfaces[5]; set => _interfaces[5] = value; }

        [Browsable(false)]
        public List<int>[] Interfaces { get => _interfaces; set => _interfaces = value; }

        [Browsable(false), SavedToDb("dbo.QuadInterfacesMF1"), IndexDb(true),
        SerializeListAttribute("InterfacesMF1", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> InterfacesMF1 { get => _interfacesMF[0]; set => _interfacesMF[0] = value; }

        [Browsable(false), SavedToDb("dbo.QuadInterfacesMF2"), IndexDb(true),
        SerializeListAttribute("InterfacesMF2", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> InterfacesMF2 { get => _interfacesMF[1]; set => _interfacesMF[1] = value; }

        [Browsable(false), SavedToDb("dbo.QuadInterfacesMF3"), IndexDb(true),
        SerializeListAttribute("InterfacesMF3", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> InterfacesMF3 { get => _interfacesMF[2]; set => _interfacesMF[2] = value; }

        [Browsable(false), SavedToDb("dbo.QuadInterfacesMF4"), IndexDb(true),
        SerializeListAttribute("InterfacesMF4", false, false, 0, "Row", false, false, rowName = "Interface")]
        public List<int> InterfacesMF4 { get => _interfacesMF[3]; set => _interfacesMF[3] = value; }

        [Browsable(false)]
        public List<int>[] InterfacesMF { get => _interfacesMF; set => _interfacesMF = value; }

        public float[] valueTop { get; set; }
        public float[] valueBottom { get; set; }

        #endregion Properties

        #region Methods

        public override int GetParentKey()
        {
            return ParentKey;
        }

        public override UtilityLibrary.Tipi.ElementTypeEnum GetParentTypeElement()
        {
            return ParentTypeElement;
        }

        public Quad()
        {
            _Init();
        }

        public virtual void Set(Element parent, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, Vector3 normale1, Vector3 normale2, Vector3 normale3, Vector3 normale4, float thickness1, float thickness2, float thickness3, float thickness4)
        {
            // Parent key, type and layer are taken from the parent element, so parent must not be
            // null.
            _parentKey = parent.Key;
            _parentTypeElement = parent.TypeElem;
            _nodeKeys[0] = chiave1;
            _nodeKeys[1] = chiave2;
            _nodeKeys[2] = chiave3;
            _nodeKeys[3] = chiave4;
            _normal[0] = normale1;
            _normal[1] = normale2;
            _normal[2] = normale3;
            _normal[3] = normale4;
            _thickness[0] = thickness1;
            _thickness[1] = thickness2;
            _thickness[2] = thickness3;
            _thickness[3] = thickness4;
            _materialKey = materialKey;
            this.LayerKey = parent.LayerKey;
            // The user normals start equal to the given normals, so a later user edit can be
            // compared against the original.
            for (int i = 0; i < 4; i++)
            {
                _normalUser[i] = _normal[i];
            }
        }

        public virtual void Set(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, Vector3 normale1, Vector3 normale2, Vector3 normale3, Vector3 normale4, float thickness1, float thickness2, float thickness3, float thickness4)
        {
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElem;
            _nodeKeys[0] = chiave1;
            _nodeKeys[1] = chiave2;
            _nodeKeys[2] = chiave3;
            _nodeKeys[3] = chiave4;
            _normal[0] = normale1;
            _normal[1] = normale2;
            _normal[2] = normale3;
            _normal[3] = normale4;
            _thickness[0] = thickness1;
            _thickness[1] = thickness2;
            _thickness[2] = thickness3;
            _thickness[3] = thickness4;
            _materialKey = materialKey;
            // Here the layer comes from keyGroup rather than from a parent element.
            this.LayerKey = keyGroup;
            // As in the other overloads, the user normals start equal to the given normals.
            for (int i = 0; i < 4; i++)
            {
                _normalUser[i] = _normal[i];
            }
        }

        public virtual void Set(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int[] nodeKeys, Vector3[] normals, float[] thickness)
        {
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElem;
            _materialKey = materialKey;
            this.LayerKey = keyGroup;
            // Reads exactly four entries from each array, so nodeKeys, normals and thickness must
            // each have at least four items.
            for (int i = 0; i < 4; i++)
            {
                _nodeKeys[i] = nodeKeys[i];
                _normal[i] = normals[i];
                _normalUser[i] = normals[i];
                _thickness[i] = thickness[i];
            }
        }

        public virtual void Set(Element parent, int materialKey, int[] nodeKeys, Vector3[] normals, float[] thickness)
        {
            _parentKey = parent.Key;
            _parentTypeElement = parent.TypeElem;
            _materialKey = materialKey;
            this.LayerKey = parent.LayerKey;
            // Reads exactly four entries from each array, so nodeKeys, normals and thickness must
            // each have at least four items.
            for (int i = 0; i < 4; i++)
            {
                _nodeKeys[i] = nodeKeys[i];
                _normal[i] = normals[i];
                _normalUser[i] = normals[i];
                _thickness[i] = thickness[i];
            }
        }

        protected virtual void _Init()
        {
            ReferenceSystem = new ReferenceSystem();
            _nodeKeys = new int[4];
            _normal = new Vector3[4];
            TypeElem = ElementTypeEnum.Quad;
            // The state is built with Key as it is at construction time; Init with SolverCall
            // rebuilds it with the current Key.
            _status = new QuadState(Key);
            _g = default(Vector3);
            // Every interface list is created empty here so that the Interfaces1..6 and
            // InterfacesMF1..4 getters never hand back null on a new element.
            for (int i = 0; i < _interfaces.Length; i++)
            {
                _interfaces[i] = new List<int>();
            }
            for (int i = 0; i < _interfacesMF.Length; i++)
            {
                _interfacesMF[i] = new List<int>();
            }
        }

        /// <summary>
        /// New init
        /// </summary>
        /// <param name="SolverCall">Needed to keep track of whether the call is relative to a solving operation or not, in which case the initialization must take place in a different way.</param>
        /// <returns></returns>
        public override bool Init(bool ShowAlert = true,
            bool SolverCall = false)
        {
            Collections pool = Model.GetIstance().Collections;
            Quad quad = this;

            var nodes = pool.Nodes;

            List<Node> nn = new List<Node>();

            for (int i = 0; i < 4; i++)
            {
                // Nodes are looked up in NodeKeys order, so the list passed to SetGeometry keeps
                // corner order 1 to 4; reordering it changes sides, angles and normals.
                Node cn = nodes.Get(quad.NodeKeys[i]).GetAs<Node>();
                nn.Add(cn);
            }
            bool toRet;
            // The result of SetGeometry is returned unchanged, even when the solver steps below
            // run after it.
            toRet = SetGeometry(nn, ShowAlert, SolverCall);

            // Only a solver call rebuilds the diagonals, replaces Status with a fresh QuadState
            // and resets F to a one-entry vector, so results from a previous solve are discarded.
            // A non-solver call keeps the existing state and F.
            if (SolverCall)
            {
                SetDiagonalQuad();

                quad.Status = null;
                quad.Status = new QuadState(quad.Key);
                F = new Vector(1);
            }

            return toRet;
        }

        /// <summary>
        /// Copia le caratteristiche da un quad giŕ creato
        /// </summary>
        /// <param name="q">Quad da cui copiare le proprietŕ di questo quad</param>
        public virtual void CopyFrom(Quad q)
        {
            // The loop runs over the source's NodeKeys length; it indexes this element's
            // four-entry arrays, so it relies on the source having at most four node keys and four
            // entries in Thickness, Normal and NormalUser.
            for (int i = 0; i < q.NodeKeys.Length; i++)
            {
                _nodeKeys[i] = q.NodeKeys[i];
                _thickness[i] = q.Thickness[i];
                _normal[i] = q.Normal[i];
                _normalUser[i] = q.NormalUser[i];
            }
            // Only nodes, thicknesses, normals, parent, material and layer are copied; geometry,
            // loads, interfaces and state are left as they are and need Init to be rebuilt.
            this._parentKey = q.ParentKey;
            this._parentTypeElement = q.ParentTypeElement;
            this._materialKey = q.MaterialKey;
            this.LayerKey = q.LayerKey;
        }

        /// <summary>
        /// Restituisce il lato che collega 2 nodi in questa soletta
        /// </summary>
        /// <param name="n1">Primo nodo</param>
        /// <param name="n2">Secondo nodo</param>
        /// <returns>Indice con base 1 del lato dell'elemento che ha per vertici i nodi corrispondenti alle chiavi passate; 0 se non ci sono questi spigoli</returns>
        public virtual int GetEdge(int n1, int n2)
        {
            // Each side is matched in either direction, so GetEdge(b, a) gives the same side as
            // GetEdge(a, b). Sides are 1 = nodes 1-2, 2 = 2-3, 3 = 3-4, 4 = 4-1; 0 means the pair
            // is not a side, including a diagonal pair such as nodes 1 and 3.
            if ((n1 == NodeKeys[0] && n2 == NodeKeys[1]) ||
                (n1 == NodeKeys[1] && n2 == NodeKeys[0]))
            {
                return 1;
            }
            else if ((n1 == NodeKeys[1] && n2 == NodeKeys[2]) ||
                     (n1 == NodeKeys[2] && n2 == NodeKeys[1]))
            {
                return 2;
            }
            else if ((n1 == NodeKeys[2] && n2 == NodeKeys[3]) ||
                     (n1 == NodeKeys[3] && n2 == NodeKeys[2]))
            {
                return 3;
            }
            else if ((n1 == NodeKeys[3] && n2 == NodeKeys[0]) ||
                     (n1 == NodeKeys[0] && n2 == NodeKeys[3]))
            {
                return 4;
            }
            else return 0;
        }

        /// <summary>
        /// Restituisce il vertice che contiene il nodo con quella chiave, con base 1
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public virtual int GetVert(int n)
        {
            // Returns the 1-based corner of the first match; 0 means the key is not one of this
            // element's nodes. If a key appears twice, the lower corner wins.
            for (int i = 0; i < 4; i++)
            {
                if (n == NodeKeys[i])
                {
                    return i + 1;
                }
            }
            return 0;
        }
        #endregion Methods
    }

}
