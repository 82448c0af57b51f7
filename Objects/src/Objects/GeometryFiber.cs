/*
 * Quadrilateral element defined by four node keys, with a parent reference, thickness, material
 * key, two mesh lengths and the keys of the fibers that represent it. Every constructor calls Init
 * first, which creates the reference system and the four-slot node array used by the NodeKey1..4
 * accessors and by the edge and vertex lookups. Node positions are read from the node collections
 * to count distinct corners and to compute the centroid. A private Point3d wrapper exposes G to
 * the TeltaZo serializer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;
using UtilityLibrary.Tipi;
using ModelLibrary;
using Model = ModelLibrary.Model;
using Microsoft.Xna.Framework.Input;
using XNALibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary;
using Matematics = UtilityLibrary.Matematics;

namespace Objects
{
	[Serializable]
	public class GeometryFiber : Element
	{
		private int _parentKey;
		private ElementTypeEnum _parentTypeElement;
		private int[] _nodeKeys;
		private float _thickness;
		private int _materialKey;
		/// <summary>
		/// Starts empty; GetFiberKeysList and FiberKeys both hand out this same list instance.
		/// </summary>
		private List<int> _fiberKeys = new List<int>();

		private float _meshLength1;
		private float _meshLength2;


        /// <summary>
        /// Return the keys of Fiber that represent a GeometryFiber
        /// </summary>
        /// <returns>List of Keys</returns>
        public override List<int> GetFiberKeysList()
        {
            return this.FiberKeys;
        }

        /// <summary>
        /// Refreshes the attribute properties through the base class when requested.
        /// </summary>
        /// <param name="raisesTheEvent">if false nothing is refreshed</param>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
		{
			// The base call always gets true, so the flag only decides whether any refresh
			// happens.
			if (raisesTheEvent)
			{
				base.RefreshAttributeProperty(true);
			}
		}

		#region Parent
		[Category("Parent")]
		[DisplayName("ParentKey")]
		[Description("Key of element that has generated this GeometryFiber")]
		[ReadOnly(true)]
		[Browsable(true)]
		[SavedToDb("dbo.GeometryFiber")]
		public int ParentKey
		{
			get { return _parentKey; }
			set { _parentKey = value; }
		}

		[Category("Parent")]
		[DisplayName("ParentType")]
		[Description("Type of element that has generated this GeometryFiber")]
		[ReadOnly(true)]
		[Browsable(true)]
		[SavedToDb("dbo.GeometryFiber")]
		public ElementTypeEnum ParentTypeElement
		{
			get { return _parentTypeElement; }
			set { _parentTypeElement = value; }
		}

		#endregion

		#region BODY
		[Browsable(false)]
		[SavedToDb("dbo.GeometryFiber")]
		public int[] NodeKeys
		{
			get { return _nodeKeys; }
			set { _nodeKeys = value; }
		}

		[Category("Geometry")]
		[DisplayName("Node1")]
		[Description("Tag identifier of Node 1")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(1, ElementTypeEnum.Node)]
		public int NodeKey1
		{
			// Each NodeKey accessor indexes the array directly. If NodeKeys is replaced by an
			// array shorter than four, the higher accessors throw.
			get { return _nodeKeys[0]; }
			set { _nodeKeys[0] = value; }
		}
		[Category("Geometry")]
		[DisplayName("Node2")]
		[Description("Tag identifier of Node 2")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(2, ElementTypeEnum.Node)]
		public int NodeKey2
		{
			get { return _nodeKeys[1]; }
			set { _nodeKeys[1] = value; }
		}
		[Category("Geometry")]
		[DisplayName("Node3")]
		[Description("Tag identifier of Node 3")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(3, ElementTypeEnum.Node)]
		public int NodeKey3
		{
			get { return _nodeKeys[2]; }
			set { _nodeKeys[2] = value; }
		}
		[Category("Geometry")]
		[DisplayName("Node4")]
		[Description("Tag identifier of Node 4")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Style(4, ElementTypeEnum.Node)]
		public int NodeKey4
		{
			get { return _nodeKeys[3]; }
			set { _nodeKeys[3] = value; }
		}

		[Browsable(false)]
		public Vector3 Normal
		{
			// Read from ReferenceSystem.e3, not from the node positions; none of the constructors
			// shown here set it from the normal argument.
			get { return this.ReferenceSystem.e3; }
		}

		[Category("Geometry")]
		[DisplayName("Thickness")]
		[Description("Thickness")]
		[SavedToDb("dbo.GeometryFiber")]
		[ReadOnly(true)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.PositiveOrZero)]
		public float Thickness
		{
			get { return _thickness; }
			set { _thickness = value; }
		}

		/// <summary>
		/// Stored vector, separate from GetG, which recomputes the centroid from the nodes.
		/// </summary>
		[Browsable(false)]
		[SavedToDb("dbo.GeometryFiber")]
		public Vector3 G { get; set; }
		#endregion

		#region MATERIAL
		[Category("Material")]
		[DisplayName("Material")]
		[Description("Material applied")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Template(PurposeTypeEnum.FiberMaterial, false)]
		[SavedToDb("dbo.GeometryFiber")]
		public int MaterialKey
		{
			get { return _materialKey; }
			set { _materialKey = value; }
		}
		#endregion

		#region FORMULATION
		#endregion

		#region ADVANCED
		[Category("Advanced")]
		[DisplayName("MeshLength-Dir1")]
		[Description("Maximum dimension of the mesh about local direction 1")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.PositiveOrZero)]
		[SavedToDb("dbo.GeometryFiber")]
		public float MeshLength1
		{
			get { return _meshLength1; }
			set
			{
				OnChangedIsModelModified(MethodBase.GetCurrentMethod().Name);
				_meshLength1 = value;
                IsGeometryModified = true;
            }
		}		

		[Category("Advanced")]
		[DisplayName("MeshLength-Dir2")]
		[Description("Maximum dimension of the mesh about local direction 2")]
		[ReadOnly(false)]
		[Browsable(true)]
		[Dimension(DimensionalFigureEnum.Len)]
		[Validation(ValidationTypeEnum.PositiveOrZero)]
		[SavedToDb("dbo.GeometryFiber")]
		public float MeshLength2
		{
			get { return _meshLength2; }
			set
			{
				OnChangedIsModelModified(MethodBase.GetCurrentMethod().Name);
				_meshLength2 = value;
                IsGeometryModified = true;
            }
		}


		#endregion

		#region fiber
		[Browsable(false)]
		[SavedToDb("dbo.GeometryFiberFiberKeys")]
		[IndexDb(true)]
		public List<Int32> FiberKeys
		{
			get { return _fiberKeys; }
			set { _fiberKeys = value; }
		}
		#endregion
		   
		/// <summary>
		/// Number of nodes of the fibre
		/// </summary>
		public int NumNodes(Collections collections)
		{
			int numNodes = 0;
			// Walks the four edges in cyclic order, with (i + 1) wrapping to 0 at i = 3, so the
			// edge from node 4 back to node 1 is tested too.
			for (int i = 0; i < 4; i++)
			{
				// An edge shorter than ToleranceNode means its two corners coincide. For example,
				// if node 3 and node 4 share a point, only edge 3 is short, so the count is 1 and
				// the method returns 3, a triangle.
				if ((
						collections.Nodes[NodeKeys[(i + 1) == 4 ? 0 : (i + 1)]].GetAs<Node>().Point -
						collections.Nodes[NodeKeys[i]].GetAs<Node>().Point).Length() < Matematics.Operations.ToleranceNode)
				{
					numNodes++;
				}
			}
			// If all four corners coincide, all four edges are short and the result is 0.
			return 4 - numNodes;
		}

		/// <summary>
		/// Static, so it switches Browsable on the Fiber type, not on GeometryFiber, for every
		/// instance at once. It covers the six response properties U1 to U6.
		/// </summary>
		public static void SetResponseBrowsableAttribute(bool browsable)
		{
			var t = typeof(Fiber);
			BaseObject.SetBrowsableAttribute(t, "U1", browsable);
			BaseObject.SetBrowsableAttribute(t, "U2", browsable);
			BaseObject.SetBrowsableAttribute(t, "U3", browsable);
			BaseObject.SetBrowsableAttribute(t, "U4", browsable);
			BaseObject.SetBrowsableAttribute(t, "U5", browsable);
			BaseObject.SetBrowsableAttribute(t, "U6", browsable);
		}

		/// <summary>
		/// Public field with room for two textures; unlike the properties, it carries no SavedToDb
		/// attribute.
		/// </summary>
		[Browsable(false)]    
		public Texture2D[] Textures = new Texture2D[2];

		public GeometryFiber()
		{
			// The parameterless constructor leaves all four node keys at zero until NodeKeys or
			// NodeKey1..4 are set.
			Init();
		}

		/// <summary>
		/// Constructor of GeometryFiber
		/// It calls the Init function
		/// </summary>
		/// <param name="parent"> this param is the macroElement</param>
		/// <param name="materialKey"> Key of material </param>
		/// <param name="chiave1">Key of node 1</param>
		/// <param name="chiave2">Key of node 2</param>
		/// <param name="chiave3">Key of node 3</param>
		/// <param name="chiave4">Key of node 4</param>
		/// <param name="thickness">Thickness</param>
		public GeometryFiber(Element parent, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, float thickness)
		{
			// Init must run first, because it allocates _nodeKeys; writing the keys before that
			// would hit a null array.
			Init();
			_parentKey = parent.Key;
			_parentTypeElement = parent.TypeElem;
			_nodeKeys[0] = chiave1;
			_nodeKeys[1] = chiave2;
			_nodeKeys[2] = chiave3;
			_nodeKeys[3] = chiave4;
			_thickness = thickness;
			_materialKey = materialKey;
			// The fiber inherits the parent's layer.
			this.LayerKey = parent.LayerKey;
		}

        /// <summary>
        /// keyGroup becomes LayerKey.
        /// </summary>
        public GeometryFiber(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int chiave1, int chiave2, int chiave3, int chiave4, float thickness)  
        {
            Init();
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElem;
            _nodeKeys[0] = chiave1;
            _nodeKeys[1] = chiave2;
            _nodeKeys[2] = chiave3;
            _nodeKeys[3] = chiave4;
            _thickness = thickness;
            _materialKey = materialKey;
            this.LayerKey = keyGroup;
        }
        public GeometryFiber(int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int[] nodeKeys, Vector3 normal, float thickness)
        {
            Init();
            _parentKey = parentKey;
            _parentTypeElement = parentTypeElem;
            _materialKey = materialKey;
            this.LayerKey = keyGroup;
            _thickness = thickness;
            // Only the first four entries are copied, and an array shorter than four throws.
            for (int i = 0; i < 4; i++)
                _nodeKeys[i] = nodeKeys[i];
        }
        public GeometryFiber(Element parent, int materialKey, int[] nodeKeys, Vector3 normal, float thickness)
        {
            Init();
            _parentKey = parent.Key;
            _parentTypeElement = parent.TypeElem;
            _materialKey = materialKey;
            this.LayerKey = parent.LayerKey;
            _thickness = thickness;
            for (int i = 0; i < 4; i++)
                _nodeKeys[i] = nodeKeys[i];
        }


        /// <summary>
        /// Also resets TypeElem, so every constructor path marks the object as a GeometryFiber.
        /// </summary>
        private void Init()
		{
			ReferenceSystem = new ReferenceSystem();          
			// Always four slots, all zero until assigned.
			_nodeKeys = new int[4];
			this.TypeElem = ElementTypeEnum.GeometryFiber;            
		}

		 

		/// <summary>
		/// Copies thickness, nodes, parent, material and layer only. Fiber keys, mesh lengths, G
		/// and the key are left unchanged.
		/// </summary>
		public void CopyFrom(GeometryFiber f)
		{
			_thickness = f._thickness;
			// Copies f.NodeKeys.Length entries into this four-slot array, so a source array longer
			// than four would overflow it.
			for (int i = 0; i < f.NodeKeys.Length; i++)
			{
				_nodeKeys[i] = f.NodeKeys[i];
			}
			_parentKey = f.ParentKey;
			_parentTypeElement = f.ParentTypeElement;
			_materialKey = f.MaterialKey;
			this.LayerKey = f.LayerKey;
		}

		/// <summary>
		/// Matches the pair in either direction along the cyclic order 1-2, 2-3, 3-4, 4-1. With
		/// keys [10, 20, 30, 40], GetEdge(40, 10) returns 4 and GetEdge(10, 30) returns 0.
		/// </summary>
		public int GetEdge(int n1, int n2)
		{
			if ((n1 == this.NodeKeys[0] && n2 == this.NodeKeys[1]) ||
				(n1 == this.NodeKeys[1] && n2 == this.NodeKeys[0]))  //spigolo1
				return 1;
			if ((n1 == this.NodeKeys[1] && n2 == this.NodeKeys[2]) ||
				(n1 == this.NodeKeys[2] && n2 == this.NodeKeys[1]))  //spigolo2
				return 2;
			if ((n1 == this.NodeKeys[2] && n2 == this.NodeKeys[3]) ||
				(n1 == this.NodeKeys[3] && n2 == this.NodeKeys[2]))  //spigolo3
				return 3;
			if ((n1 == this.NodeKeys[3] && n2 == this.NodeKeys[0]) ||
				(n1 == this.NodeKeys[0] && n2 == this.NodeKeys[3]))  //spigolo4
				return 4;
			return 0;              //se funzione ritorna zero --> qualcosa è andato storto
		}

		/// <summary>
		/// Returns the 1-based position of the first slot holding n, or 0 if n is absent. When a
		/// key is repeated, the earlier position wins.
		/// </summary>
		public int GetVert(int n)
		{
			for (int i = 0; i < 4; i++)
				if (n == this.NodeKeys[i])
					return i + 1;
			return 0;
		}

		public override int GetMaterialKey() { return _materialKey; }

		public override int[] GetNodeKeysList()
		{
			return NodeKeys;
		}

		public override Vector3 GetG()
		{
			// Computed each time from the current node positions in the model instance,
			// independent of the stored G property.
			return Model.GetIstance().Collections.Nodes.BaricentricPoint(NodeKeys);
		}

		#region private

		/// <summary>
		/// Converts between the XNA Vector3 in G and TeltaZo.Point3d in both directions, so
		/// serializing under the name "G" round-trips through the public G property.
		/// </summary>
		[TeltaZo.Serialize("G")]
		private TeltaZo.Point3d _G // Warning!!!! (Used implicitly)
		{
			get { return G.ToPlot(); }
			set { G = value.ToXNA(); }
		}

		#endregion private
	}
}
