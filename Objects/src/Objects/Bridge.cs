namespace Objects
{

	using ModelLibrary.Wizard;
	using TeltaZo;
	using System.Collections.Generic;
	using System.ComponentModel;
	using UtilityLibrary.Tipi;

	/// <summary>
	/// A bridge.
	/// </summary>
	public class Bridge : Element
	{
		#region Attributes

		/// <summary>
		/// The total length of the bridge. Dimensional property.
		/// This field is serialized.
		/// </summary>
		private float _L;

		/// <summary>
		/// The total width of the bridge. Dimensional property.
		/// This field is serialized.
		/// </summary>
		private float _B;

		/// <summary>
		/// The height of the bridge from the top of the piles. Dimensional property.
		/// This field is serialized.
		/// </summary>
		private float _H;


		#endregion //Attributes

		#region Properties

		/// <summary>
		/// ReadOnly(true) only blocks editing in the property grid; code can still set the value,
		/// as InitFromWizard does.
		/// </summary>
		[Category("Geometry"), DisplayName("H"), Description("Height of the bridge from the top of the piles"),
		 ReadOnly(true), Browsable(true), SavedToDb("dbo.Bridge"), Dimension(DimensionalFigureEnum.Len),
		 Validation(ValidationTypeEnum.PositiveOrZero), Serialize("H")]
		public float H
		{
			get { return _H; }
			set { _H = value; }
		}

		[Category("Geometry"), DisplayName("B"), Description("Width of the bridge"),
		 ReadOnly(true), Browsable(true), SavedToDb("dbo.Bridge"), Dimension(DimensionalFigureEnum.Len),
		 Validation(ValidationTypeEnum.PositiveOrZero), Serialize("B")]
		public float B
		{
			get { return _B; }
			set { _B = value; }
		}

		[Category("Geometry"), DisplayName("L"), Description("Length of the bridge"),
		 ReadOnly(true), Browsable(true), SavedToDb("dbo.Bridge"), Dimension(DimensionalFigureEnum.Len),
		 Validation(ValidationTypeEnum.PositiveOrZero), Serialize("L")]
		public float L
		{
			get { return _L; }
			set { _L = value; }
		}


		/// <summary>
		/// The keys of the quads of the bridge.
		/// This field is serialized.
		/// </summary>
		private List<int> _quadKeys = new List<int>();

		/// <summary>
		/// The keys of the vertices of the bridge.
		/// This field is serialized.
		/// </summary>
		private List<int> _vertexKeys = new List<int>();

		/// <summary>
		/// The keys of the solids of the bridge.
		/// This field is serialized.
		/// </summary>
		private List<int> _solidKeys = new List<int>();

		/// <summary>
		/// The keys of the trusses of the bridge.
		/// This field is serialized.
		/// </summary>
		private List<int> _trussKeys = new List<int>();

		/// <summary>
		/// The keys of the quad span set of the bridge.
		/// This field is serialized.
		/// </summary>
		private List<int> _quadSpanKeys = new List<int>();

		/// <summary>
		/// The keys of the surface restraint set of the bridge.
		/// This field is serialized.
		/// </summary>
		private List<int> _surfaceRestraints = new List<int>();

		/// <summary>
		/// The keys of the geometry line restraint set of the bridge.
		/// This field is serialized.
		/// </summary>
		private List<int> _GeometryLineRestraintKeys = new List<int>();
		
		/// <summary>
		/// The getter hands out the live list, not a copy, so callers that add or remove keys
		/// change what is saved to dbo.BridgeVertexKeys and serialized; the setter replaces the
		/// list object, and null is not checked here.
		/// </summary>
		[Browsable(false), SavedToDb("dbo.BridgeVertexKeys"), IndexDb(true),
		 SerializeList("VertexKeys", false, false, 0, "VertexKey", false, false)]
		public List<int> VertexKeys
		{
			get { return _vertexKeys; }
			set { _vertexKeys = value; }
		}

		[Browsable(false), SavedToDb("dbo.BridgeSolidKeys"), IndexDb(true),
		 SerializeList("SolidKeys", false, false, 0, "SolidKey", false, false)]
		public List<int> SolidKeys
		{
			get { return _solidKeys; }
			set { _solidKeys = value; }
		}

		[Browsable(false), SavedToDb("dbo.BridgeTrussKeys"), IndexDb(true),
		 SerializeList("TrussKeys", false, false, 0, "TrussKey", false, false)]
		public List<int> TrussKeys
		{
			get { return _trussKeys; }
			set { _trussKeys = value; }
		}

		/// <summary>
		/// The item name passed to SerializeList is "QuadKeys", while the other key lists use a
		/// singular item name; files written with this name must be read back with the same one.
		/// </summary>
		[Browsable(false), SavedToDb("dbo.BridgeQuadKeys"), IndexDb(true),
		 SerializeList("QuadKeys", false, false, 0, "QuadKeys", false, false)]
		public List<int> QuadKeys
		{
			get { return _quadKeys; }
			set { _quadKeys = value; }
		}

		[Browsable(false),
		 SavedToDb("dbo.BridgeGeometryLineRestraintKeys"), IndexDb(true),
		 SerializeList("GeometryLineRestraintKeys", false, false, 0, "GeometryLineRestraintKey", false, false)]
		public List<int> GeometryLineRestraintKeys
		{
			get { return _GeometryLineRestraintKeys; }
			set { _GeometryLineRestraintKeys = value; }
		}

		[Browsable(false), SavedToDb("dbo.BridgeQuadSpanKeys"), IndexDb(true),
		 SerializeList("QuadSpanKeys", false, false, 0, "QuadSpanKey", false, false)]
		public List<int> QuadSpanKeys
		{
			get { return _quadSpanKeys; }
			set { _quadSpanKeys = value; }
		}

		/// <summary>
		/// Stored under the property name "SurfaceRestraints" rather than a "...Keys" name, so the
		/// persisted names differ from the field's meaning; renaming it changes the serialized
		/// layout.
		/// </summary>
		[Browsable(false), SavedToDb("dbo.BridgeSurfaceRestraintKeys"), IndexDb(true),
		 SerializeList("SurfaceRestraints", false, false, 0, "SurfaceRestraint", false, false)]
		public List<int> SurfaceRestraints
		{
			get { return _surfaceRestraints; }
			set { _surfaceRestraints = value; }
		}

		#endregion //Properties

		#region Constructor

		public Bridge()
		{
			Init();
		}

		#endregion //Constructor

		#region Methods

		/// <summary>
		/// Sets the element type so base-class code can tell this element is a bridge; every
		/// constructor must call it.
		/// </summary>
		private void Init()
		{
			TypeElem = ElementTypeEnum.Bridge;
		}

		public void InitFromWizard()
		{
			// The wizard is read through a static member of ModelLibrary.Model, so this only fills
			// in values after that wizard has been set up; it overwrites any L, B and H already
			// held.
			WizardBridge wi = ModelLibrary.Model.wizardBridge;
			L = wi.getLenghtBridge();
			B = wi.getWidthBridge();
			H = wi.getHeigthBridge();
		}

		/// <summary>
		/// Returns the same list instance as QuadKeys, so edits through either are visible in both.
		/// </summary>
		public override List<int> GetQuadKeysList()
		{
			return _quadKeys;
		}

		public override List<int> GetVertexKeysList()
		{
			return _vertexKeys;
		}

		public override List<int> GetTrussKeysList()
		{
			return _trussKeys;
		}

		public override List<int> GetSolidKeysList()
		{
			return _solidKeys;
		}

		public override List<int> GetSurfaceRestraintKeysList()
		{
			return _surfaceRestraints;
		}

		public override List<int> GetGeometryLineRestraintKeysList()
		{
			return _GeometryLineRestraintKeys;
		}


		/// <summary>
		/// Builds the name by plain concatenation with no padding: index 3 gives "Foundation3",
		/// index 12 gives "Foundation12"; negative values give "Foundation-1".
		/// </summary>
		public string getFoundationName(int index)
		{
			return "Foundation" + index.ToString();
		}
		#endregion //Methods

	}
}
