/*
 * Holds the data of a four-node computational element that some parent element generates: its node
 * keys, thickness, material and load-template keys, and per-side geometry (side lengths,
 * diagonals, corner cosines and sines, interior vectors). Each geometric quantity is stored as a
 * whole array, which carries the persistence attributes, and is also exposed one entry at a time
 * through indexed properties for the property grid. Every constructor chains to the parameterless
 * one, which allocates the reference system, the four-slot node-key array, the runtime state and
 * the six interface lists before any indexed accessor can touch them. The response properties U1
 * to U6 read their values from that state object, and NumNodes counts the real corners by testing
 * side lengths against a tolerance.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Objects.ElementStates;
using Objects;
using UtilityLibrary.Tipi;
using TeltaZo;
using UtilityLibrary.Matematics;
namespace Objects
{
    
    [Serializable]
    public partial class Fiber : ComputationalElement
    {
        #region Campi

        /// <summary>
        /// Key of the generating element. It is set from parent.Key or from an explicit key in the
        /// constructors, and it is read back through ParentKey and GetParentKey.
        /// </summary>
        private int _parentKey;
        private ElementTypeEnum _parentTypeElement;
        /// <summary>
        /// Four node keys, allocated by the parameterless constructor. NodeKey1 to NodeKey4 index
        /// this array directly, so assigning a shorter array through NodeKeys makes the higher
        /// accessors throw IndexOutOfRangeException.
        /// </summary>
        private int[] _nodeKeys;
        private float _thickness;
        /// <summary>
        /// Barycentric coordinates exposed through G. The parameterless constructor starts the
        /// field at the zero vector, not NaN.
        /// </summary>
        private Vector3 _g;
        /// <summary>
        /// Four interior vectors, one per index 0 to 3, exposed as a whole through NInt.
        /// </summary>
        private Vector3[] _nInt = new Vector3[4];
        /// <summary>
        /// Four side lengths, indexed like the nodes. NumNodes reads them to detect coincident
        /// nodes.
        /// </summary>
        private double[] _length = new double[4];
        /// <summary>
        /// Lengths of the two diagonals, exposed through Diago, Diago1 and Diago2.
        /// </summary>
        private double[] _diago = new double[2];
        /// <summary>
        /// Cosine of the interior angle at each node, with index i at Node(i+1). Per the Cos
        /// documentation, an entry is -1 where that node has zero length.
        /// </summary>
        private double[] _cos = new double[4];
        /// <summary>
        /// Sine of the interior angle at each node, using the same indexing and the same -1
        /// convention as _cos.
        /// </summary>
        private double[] _sin = new double[4];
        /// <summary>
        /// A 4x4 grid of vectors that overrides the base VInt property. Both dimensions run from 0
        /// to 3.
        /// </summary>
        private Vector3[,] _vInt = new Vector3[4, 4];
        private int _materialKey;
        private int _loadTemplatePointKey;
        private int _loadTemplateAreaKey;
        private int _loadTemplateLineKey;
        /// <summary>
        /// Coordinate where the point load template is applied, exposed through
        /// LoadTemplatePointPoint.
        /// </summary>
        private Vector3 _loadTemplatePointPoint;
        /// <summary>
        /// Two end points for the line load template, exposed through LoadTemplateLinePoints.
        /// </summary>
        private Vector3[] _loadTemplateLinePoints = new Vector3[2];
        /// <summary>
        /// Enumerable.Repeat with null followed by ToList builds a list that already holds
        /// dimAffTot (six) null slots, so entries can be assigned by index without calling Add
        /// first.
        /// </summary>
        private List<AfferenceMatrix> _aff = Enumerable.Repeat<AfferenceMatrix>(null, dimAffTot).ToList(); //per forze elastiche nodali lo tengo sempre la mattrice dei fattori di afferenza, anche su 2 distinti step
        /// <summary>
        /// This is a const, so the field initializer above can use it even though it is declared
        /// later. GetDimAffTot returns the same value.
        /// </summary>
        private const int dimAffTot = 6;   //perch攮 per membrane sono due righe (2 componenti di traslazione), 3 quelle da guscio (3 componenti di traslazione)
        /// <summary>
        /// Six load components, exposed through the P override.
        /// </summary>
        private double[] _p = new double[6];
        #endregion
        /// <summary>
        /// Runtime state created by the parameterless constructor. The state property and the
        /// response properties U1 to U6 read from this object.
        /// </summary>
        private FiberState _status;
        ///QUESTO NON VIENE SALVATO SUL DATABASE E QUINDI VA DI PARI PASSO ANCHE NELLO ZIP
        ///SI USA PER AGGIORNARE LO STATO DEL DBELEMENT
        [Browsable(false)]
        public FiberState Status
        { get { return _status; } set { _status = value; } }

        /// <summary>
        /// Indica se l'elemento 竊渦composto竊・in pi・su se stesso
        /// </summary>
        public override bool isMacroElement
        {
            // Fixed at true for every Fiber instance, whatever its data.
            get { return true; }
        }

        /// <summary>
        /// Restituisce la chiave dell'elemento al quale sono collegate le Fibers
        /// </summary>
        /// <returns></returns>
        public override int GetParentKey()
        {
            return this.ParentKey;

        }
        /// <summary>
        /// Restituisce la chiave dell'elemento al quale sono collegate le Fibers
        /// </summary>
        /// <returns></returns>
        public override ElementTypeEnum GetParentTypeElement()
        {
            return this.ParentTypeElement;
        }
       /// <summary>
       /// Restituisce il numero di dimensioni di afferenza totali
       /// </summary>
       /// <returns></returns>
       ///
        public override int GetDimAffTot()
        {
            // Returns the constant 6, which is also the size of the afference list created above.
            return dimAffTot;
        }



        #region Proprieta'
        #region Getter
        [Browsable(false)]
        public override BaseObjectStateDBclass state
        {
            // Returns the same object as Status, typed as the base state class, so base-class code
            // reaches the fiber state through this override.
            get { return this._status; }
        }
        #endregion

        

        #region RefreshAttributeProperty
        /// <summary>
        /// When raisesTheEvent is false, this override does nothing at all; only a true argument
        /// reaches the base refresh.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            if (raisesTheEvent)
            {
                base.RefreshAttributeProperty(true);
            }
        }
        #endregion

        #region Categoria Carichi
        /// <summary>
        /// Key of the area load template. It is hidden from the grid but persisted and serialized.
        /// </summary>
        [DisplayName("AreaLoad")]
        [Description("AreaLoad")]
        [Browsable(false)]
        [Template(PurposeTypeEnum.AreaLoad)]
        [SavedToDb("dbo.Fiber")]
        [Serialize]
        public int LoadTemplateAreaKey
        {
            get { return _loadTemplateAreaKey; }
            set { _loadTemplateAreaKey = value; }
        }

        [DisplayName("LineLoad")]
        [Description("LineLoad")]
        [Browsable(false)]
        [Template(PurposeTypeEnum.LineLoad)]
        [SavedToDb("dbo.Fiber")]
        [Serialize]
        public int LoadTemplateLineKey
        {
            get { return _loadTemplateLineKey; }
            set { _loadTemplateLineKey = value; }
        }

        /// <summary>
        /// The two-point line load array is returned by reference, so a caller that changes its
        /// elements changes this fiber's data directly.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("LoadTemplateLinePoints")]
        public Vector3[] LoadTemplateLinePoints
        {
            get { return _loadTemplateLinePoints; }
            set { _loadTemplateLinePoints = value; }
        }

        [DisplayName("PointLoad")]
        [Description("PointLoad")]
        [Browsable(false)]
        [Template(PurposeTypeEnum.PointLoad)]
        [SavedToDb("dbo.Fiber")]
        [Serialize]
        public int LoadTemplatePointKey
        {
            get { return _loadTemplatePointKey; }
            set { _loadTemplatePointKey = value; }
        }

        [DisplayName("PointLoadPoint")]
        [Description("Coordinate of point where is applied PointLoad")]
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        public Vector3 LoadTemplatePointPoint
        {
            get { return _loadTemplatePointPoint; }
            set { _loadTemplatePointPoint = value; }
        }
        #endregion
        #region Categorie "desueta nomenclatura"

        #region Category("Parent")

        /// <summary>
        /// ReadOnly(true) only stops editing in the property grid; code can still assign the parent
        /// key through the setter.
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentKey")]
        [Description("Key of element that has generated this Fiber")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Fiber")]
        [Serialize]
        public int ParentKey
        {
            get
            {
                return this._parentKey;
            }
            set
            {
                _parentKey = value;
            }
        }

        /// <summary>
        /// Type of the generating element, set together with ParentKey by every constructor except
        /// the parameterless one.
        /// </summary>
        [Category("Parent")]
        [DisplayName("ParentType")]
        [Description("Type of element that has generated this Fiber")]
        [ReadOnly(true)]
        [Browsable(true)]
        [SavedToDb("dbo.Fiber")]
        [Serialize]
        public ElementTypeEnum ParentTypeElement
        {
            get
            {
                return this._parentTypeElement;
            }
        set
            {
                _parentTypeElement = value;
            }
    }
        #endregion
        #region Category("Geometry")

        #region NodeKeys
        /// <summary>
        /// The getter returns the backing array itself, so element writes by a caller go straight
        /// into the node keys. The setter replaces the array that the NodeKey1 to NodeKey4
        /// accessors read.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            set { _nodeKeys = value; }
            get { return _nodeKeys; }
        }
        #endregion



        /// <summary>
        /// Reads and writes slot 0 of _nodeKeys. Each of the four NodeKey properties maps to slot
        /// (n-1).
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node 1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey1
        {
            set { _nodeKeys[0] = value; }
            get { return _nodeKeys[0]; }
        }

        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node 2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey2
        {
            set { _nodeKeys[1] = value; }
            get { return _nodeKeys[1]; }
        }


        [Category("Geometry")]
        [DisplayName("Node3")]
        [Description("Tag identifier of Node 3")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(3, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey3
        {
            set { _nodeKeys[2] = value; }
            get { return _nodeKeys[2]; }
        }

        [Category("Geometry")]
        [DisplayName("Node4")]
        [Description("Tag identifier of Node 4")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(4, ElementTypeEnum.Node)]
        [Serialize]
        public int NodeKey4
        {
            set { _nodeKeys[3] = value; }
            get { return _nodeKeys[3]; }
        }


        /// <summary>
        /// The getter derives the normal from the third axis of ReferenceSystem, and the setter
        /// discards its value. The normal therefore changes only when the reference system changes.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("Normal")]
        public Vector3 Normal
        {
            set
            {
            }
            get { return this.ReferenceSystem.e3; }
        }

        /// <summary>
        /// Spessore del guscio.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness")]
        [Description("Thickness")]
        [SavedToDb("dbo.Fiber")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [Serialize]
        public float Thickness
        {
            // Thickness is stored as given. The Positive validation attribute is left to whatever
            // processes these attributes.
            set
            {
                _thickness = value;
            }
            get
            {
                return this._thickness;
            }
        }

        #endregion

        #region Category("Advanced")

        #region Length

        /// <summary>
        /// Whole side-length array used for persistence. Length1 to Length4 index it from 0 to 3,
        /// so replacing it with a shorter array breaks those accessors.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("Length")]
        public double[] Length
        {
            set { _length = value; }
            get { return _length; }
        }

        [Category("Advanced")]
        [DisplayName("Length1")]
        [Description("Length of side 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Length1
        {
            set { _length[0] = value; }
            get { return _length[0]; }
        }

        [Category("Advanced")]
        [DisplayName("Length2")]
        [Description("Length of side 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Length2
        {
            set { _length[1] = value; }
            get { return _length[1]; }
        }

        [Category("Advanced")]
        [DisplayName("Length3")]
        [Description("Length of side 3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Length3
        {
            set { _length[2] = value; }
            get { return _length[2]; }
        }

        [Category("Advanced")]
        [DisplayName("Length4")]
        [Description("Length of side 4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Length4
        {
            set { _length[3] = value; }
            get { return _length[3]; }
        }

        #endregion

        #region Diago

        /// <summary>
        /// Whole diagonal array used for persistence. Diago1 and Diago2 expect at least two
        /// entries.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("Diago")]
        public double[] Diago
        {
            set { _diago = value; }
            get { return _diago; }
        }

        [Category("Advanced")]
        [DisplayName("Diago1")]
        [Description("Length of diagonal 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Diago1
        {
            set { _diago[0] = value; }
            get { return _diago[0]; }
        }

        [Category("Advanced")]
        [DisplayName("Diago2")]
        [Description("Length of diagonal 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Diago2
        {
            set { _diago[1] = value; }
            get { return _diago[1]; }
        }

        #endregion

        #region Cos

        /// <summary>
        /// Array dei coseni degli angoli interni della fibra.
        /// Cos[0] ha come vertice Node1, Cos[1] ha come vertice Node2, Cos[2] ha come vertice Node3, Cos[3] ha come vertice Node4.
        /// ATTENZIONE: Se un nodo ha lunghezza 0, e di conseguenza coincide con un altro nodo, 
        /// l料ngolo ad esso relativo (e simmetricamente il dato nell矇rray stesso) viene settato a -1.
        /// Per capire se un nodo 竊渦ho lunghezza 0, verificare il corrispondente valore di Length. 
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("Cos")]
        public double[] Cos
        {
            // Replacing this array also changes what Cos1 to Cos4 return, because they index _cos
            // on every call.
            set { _cos = value; }
            get { return _cos; }
        }

        [Category("Advanced")]
        [DisplayName("Cos1")]
        [Description("Cosine of the angle at node 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Cos1
        {
            set { _cos[0] = value; }
            get { return _cos[0]; }
        }

        [Category("Advanced")]
        [DisplayName("Cos2")]
        [Description("Cosine of the angle at node 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Cos2
        {
            set { _cos[1] = value; }
            get { return _cos[1]; }
        }

        [Category("Advanced")]
        [DisplayName("Cos3")]
        [Description("Cosine of the angle at node 3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Cos3
        {
            set { _cos[2] = value; }
            get { return _cos[2]; }
        }

        [Category("Advanced")]
        [DisplayName("Cos4")]
        [Description("Cosine of the angle at node 4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Cos4
        {
            set { _cos[3] = value; }
            get { return _cos[3]; }
        }

        #endregion

        #region Sin

        /// <summary>
        /// Array dei seni degli angoli interni della fibra.
        /// Sin[0] ha come vertice Node1, Sin[1] ha come vertice Node2, Sin[2] ha come vertice Node3, Sin[3] ha come vertice Node4.
        /// ATTENZIONE: Se un nodo ha lunghezza 0, e di conseguenza coincide con un altro nodo, 
        /// l料ngolo ad esso relativo (e simmetricamente il dato nell矇rray stesso) viene settato a -1.
        /// Per capire se un nodo 竊渦ho lunghezza 0, verificare il corrispondente valore di Length. 
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("Sin")]
        public double[] Sin
        {
            // Replacing this array also changes what Sin1 to Sin4 return, because they index _sin
            // on every call.
            set { _sin = value; }
            get { return _sin; }
        }

        [Category("Advanced")]
        [DisplayName("Sin1")]
        [Description("Sine of the angle at node 1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Sin1
        {
            set { _sin[0] = value; }
            get { return _sin[0]; }
        }

        [Category("Advanced")]
        [DisplayName("Sin2")]
        [Description("Sine of the angle at node 2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Sin2
        {
            set { _sin[1] = value; }
            get { return _sin[1]; }
        }

        [Category("Advanced")]
        [DisplayName("Sin3")]
        [Description("Sine of the angle at node 3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Sin3
        {
            set { _sin[2] = value; }
            get { return _sin[2]; }
        }

        [Category("Advanced")]
        [DisplayName("Sin4")]
        [Description("Sine of the angle at node 4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Serialize]
        public double Sin4
        {
            set { _sin[3] = value; }
            get { return _sin[3]; }
        }

        #endregion

        #region VInt

        /// <summary>
        /// Overrides the base VInt so that base-class code reads and writes this fiber's 4x4 grid.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("VInt")]
        public override Vector3[,] VInt
        {
            set { _vInt = value; }
            get { return _vInt; }
        }

        #endregion

        #region N

        /// <summary>
        /// Whole interior-vector array, exposed with no indexed accessors.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("NInt")]
        public Vector3[] NInt
        {
            set { _nInt = value; }
            get { return _nInt; }
        }

        #endregion

        /// <summary>
        /// Barycentric coordinate of intersection point with Yarn
        /// If NaN, the Fiber does not have any intersection with Yarns
        /// </summary>
        [Category("Advanced")]
        [DisplayName("G")]
        [Description("Barycentric coordinates")]
        [ReadOnly(true)]
        [Browsable(false)]
        [SavedToDb("dbo.Fiber")]
        [Name("G")]
        public Vector3 G
        {
            // Stores the value as given. Per the summary, a NaN value marks a fiber with no yarn
            // intersection.
            set
            {
                _g = value;
            }
            get { return this._g; }
        }

        #endregion

        #region Category("Material")

        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material applied")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.FiberMaterial)]
        [SavedToDb("dbo.Fiber")]
        [Serialize]
        public int MaterialKey
        {
            // This is the only material property left editable in the grid (ReadOnly(false)).
            get { return _materialKey; }
            set { _materialKey = value; }
        }

        #endregion

        #region Load
        /// <summary>
        /// Overrides the base load vector. The getter returns the six-entry array by reference.
        /// </summary>
        [Browsable(false)]
        public override double[] P
        {
            get { return _p; }
            set
            {
                _p = value;
                }
            }
        #endregion

        /// <summary>
        /// Numero di nodi della fibra
        /// </summary>
        /// <returns></returns>
        public int NumNodes()
        {
            // Counts the sides shorter than the tolerance and subtracts that count from four. For
            // example, lengths {2.0, 0.0, 1.5, 1.5} with a positive tolerance give one short side,
            // so the method returns 3. A fresh fiber, whose lengths are all 0, returns 0.
            int numZeroNodi = 0;
            for (int i = 0; i < 4; i++)
            {
                if (this._length[i] < Operations.ToleranceNode)
                    numZeroNodi++;
            }
            return 4 - numZeroNodi;
        }

        #region Category("Response")

        /// <summary>
        /// Toggles the Browsable attribute on the six response properties by their string names, so
        /// those strings must match the property names U1 to U6 exactly.
        /// </summary>
        public static void SetResponseBrowsableAttribute(bool browsable)
        {
            SetBrowsableAttribute(typeof(Fiber), "U1", browsable);
            SetBrowsableAttribute(typeof(Fiber), "U2", browsable);
            SetBrowsableAttribute(typeof(Fiber), "U3", browsable);
            SetBrowsableAttribute(typeof(Fiber), "U4", browsable);
            SetBrowsableAttribute(typeof(Fiber), "U5", browsable);
            SetBrowsableAttribute(typeof(Fiber), "U6", browsable);
            
        }


        /// <summary>
        /// Reads slot 0 of the state's U array. Slots 0 to 2 are displacements and slots 3 to 5 are
        /// rotations, following the property descriptions.
        /// </summary>
        [Category("Response")]
        [DisplayName("U1")]
        [Description("Displacement U1")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.NegativeOrZero)]
        [Serialize]
        public double U1
        {
            get { return this._status.U[0]; }
        }

        /// <summary>
        /// Second displacement component, read from slot 1 of the state array.
        /// </summary>
        [Category("Response")]
        [DisplayName("U2")]
        [Description("Displacement U2")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.NegativeOrZero)]
        [Serialize]
        public double U2
        {
            get { return this._status.U[1]; }
        }

        /// <summary>
        /// Third displacement component, read from slot 2 of the state array.
        /// </summary>
        [Category("Response")]
        [DisplayName("U3")]
        [Description("Displacement U3")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.NegativeOrZero)]
        [Serialize]
        public double U3
        {
            get { return this._status.U[2]; }
        }

		/// <summary>
		/// First rotation component, read from slot 3 of the state array.
		/// </summary>
		[Category("Response")]
        [DisplayName("U4")]
        [Description("Rotation U4")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [UnitSet(UnitSetEnum.Default)]
        [Validation(ValidationTypeEnum.NegativeOrZero)]
        [Serialize]
        public double U4
        {
            get { return this._status.U[3]; }
        }

        [Category("Response")]
        [DisplayName("U5")]
        [Description("Rotation U5")]
        [ReadOnly(true)]
        [Browsable(false)]
        [UnitSet(UnitSetEnum.Default)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.NegativeOrZero)]
        [Serialize]
        public double U5
        {
            // Like U4 and U6, this rotation returns the stored value unscaled.
            get { return this._status.U[4]; }
        }

        /// <summary>
        /// Last rotation component, read from slot 5, so the state's U array must hold at least six
        /// entries.
        /// </summary>
        [Category("Response")]
        [DisplayName("U6")]
        [Description("Rotation U6")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [UnitSet(UnitSetEnum.Default)]
        [Validation(ValidationTypeEnum.NegativeOrZero)]
        [Serialize]
        public double U6
        {
            get { return this._status.U[5]; }          
        }

        /// <summary>
        /// Lista di interfacce in CUI 竊渦presente il nodo 1 (cos矇ome definito nel dbElement)
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FiberInterfaces1")]
        [IndexDb(true)]
		[SerializeList("Interfaces1", false, false, 0, "Interface", false, false)]
		public List<int> Interfaces1
        {
            // Reads slot 0 of _interfaces. Interfaces1 to Interfaces6 map to slots 0 to 5, and
            // each is persisted to its own table.
            get { return _interfaces[0]; }
            set { _interfaces[0] = value; }
        }
        /// <summary>
        /// Lista di interfacce in CUI 竊渦presente il nodo 2 (cos矇ome definito nel dbElement)
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FiberInterfaces2")]
        [IndexDb(true)]
		[SerializeList("Interfaces2", false, false, 0, "Interface", false, false)]
		public List<int> Interfaces2
        {
            get { return _interfaces[1]; }
            set { _interfaces[1] = value; }
        }
        /// <summary>
        /// Lista di interfacce in CUI 竊渦presente il nodo 3 (cos矇ome definito nel dbElement)
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FiberInterfaces3")]
        [IndexDb(true)]
		[SerializeList("Interfaces3", false, false, 0, "Interface", false, false)]
		public List<int> Interfaces3
        {
            get { return _interfaces[2]; }
            set { _interfaces[2] = value; }
        }
        /// <summary>
        /// Lista di interfacce in CUI 竊渦presente il nodo 4 (cos矇ome definito nel dbElement)
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FiberInterfaces4")]
        [IndexDb(true)]
		[SerializeList("Interfaces4", false, false, 0, "Interface", false, false)]
		public List<int> Interfaces4
        {
            get { return _interfaces[3]; }
            set { _interfaces[3] = value; }
        }
        /// <summary>
        /// Lista di interfacce in CUI 竊渦presente il nodo 5 (cos矇ome definito nel dbElement)
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FiberInterfaces5")]
        [IndexDb(true)]
		[SerializeList("Interfaces5", false, false, 0, "Interface", false, false)]
		public List<int> Interfaces5
        {
            // Reads slot 4 of _interfaces, one of the two interface lists whose index is above the
            // four node keys.
            get { return _interfaces[4]; }
            set { _interfaces[4] = value; }
        }
        /// <summary>
        /// Lista di interfacce in CUI 竊渦presente il nodo 6 (cos矇ome definito nel dbElement)
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.FiberInterfaces6")]
        [IndexDb(true)]
		[SerializeList("Interfaces6", false, false, 0, "Interface", false, false)]
        public List<int> Interfaces6
        {
            get { return _interfaces[5]; }
            set { _interfaces[5] = value; }
        }
        /// <summary>
        /// Six list slots that stay null until the parameterless constructor fills each one with an
        /// empty list.
        /// </summary>
        List<int>[] _interfaces = new List<int>[6];
        [Browsable(false)]
        public List<int>[] Interfaces
        {
            // Exposes the array itself. Replacing it changes what every InterfacesN property
            // reads, and a shorter array makes the higher ones throw.
            get { return _interfaces; }
            set { _interfaces = value; }
        }
		#endregion

		#endregion

		#region Extra
		/// <summary>
		/// Oggetto che rappresenta le texture dei nodi a 45 gradi del FiberCutout
		/// </summary>
		[Browsable(false)]
		public Texture2D[] Textures = new Texture2D[2];//Il FiberCutout richiama questo costruttore per inizializzare le texture (e il suo costruttore non inizializza i propri nodi!)
		#endregion
		#endregion

		#region Metodi

		#region Costruttori

		/// <summary>
		/// Every other constructor chains here through this(), so the node-key array, the state and
		/// all six interface lists exist before those constructors assign into them.
		/// </summary>
		public Fiber()
        {
            this.ReferenceSystem = new ReferenceSystem();
            this._nodeKeys = new int[4];
            this.TypeElem = ElementTypeEnum.Fiber;
            // The state is built with the Key value this object holds at this point in
            // construction.
            this._status = new FiberState(Key); ///QUESTO NON VIENE SALVATO SUL DATABASE E QUINDI VA DI PARI PASSO ANCHE NELLO ZIP
            this._g = new Vector3();
            // Each slot gets its own empty list, so adding to one interface list never affects
            // another.
            for (int i = 0; i < _interfaces.Length; i++)
            {
                _interfaces[i] = new List<int>();
            }
        }

        /// <summary>
        /// Crea una fibra collegata all'elemento padre indicato.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="materialKey"></param>
        /// <param name="chiave1"></param>
        /// <param name="chiave2"></param>
        /// <param name="chiave3"></param>
        /// <param name="chiave4"></param>
        /// <param name="thickness"></param>
        public Fiber(Element parent, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, float thickness) : this()
        {
            // This dereferences parent, so a null parent throws NullReferenceException. The layer
            // is copied from the parent rather than passed in.
            this._parentKey = parent.Key;
            this._parentTypeElement = parent.TypeElem;
            this._nodeKeys[0] = chiave1;
            this._nodeKeys[1] = chiave2;
            this._nodeKeys[2] = chiave3;
            this._nodeKeys[3] = chiave4;
            this._thickness = thickness;
            this._materialKey = materialKey;
            // The fiber takes its LayerKey from the parent, so it joins the same layer as the
            // element that generated it.
            this.LayerKey = parent.LayerKey;

        }

        /// <summary>
        /// Costruttore usato dal Seller
        /// </summary>
        public Fiber(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, float thickness)
            : this()
        {
            // Same assignments as the parent-based constructor, but with explicit keys. The
            // keyGroup argument becomes LayerKey.
            this._parentKey = parentKey;
            this._parentTypeElement = parentTypeElem;
            this._nodeKeys[0] = chiave1;
            this._nodeKeys[1] = chiave2;
            this._nodeKeys[2] = chiave3;
            this._nodeKeys[3] = chiave4;
            this._thickness = thickness;
            this._materialKey = materialKey;
            this.LayerKey = keyGroup;           
        }

        /// <summary>
        /// Takes the node keys as an array and copies them one by one into the array that the
        /// parameterless constructor allocated.
        /// </summary>
        public Fiber(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int[] nodeKeys, Vector3 normal, float thickness)
            : this()
        {
            this._parentKey = parentKey;
            this._parentTypeElement = parentTypeElem;
            this._materialKey = materialKey;
            this.LayerKey = keyGroup;
            this._thickness = thickness;
            // Copies exactly four entries: extra entries in nodeKeys are ignored, and an array
            // with fewer than four entries throws IndexOutOfRangeException.
            for (int i = 0; i < 4; i++)
            {
                _nodeKeys[i] = nodeKeys[i];
            }
        }

        #endregion

        #endregion
    }
}
