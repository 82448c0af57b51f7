/*
 * Defines serializable data holders for a structural model and the ids that link them. Interaction
 * keeps three integer ids and resolves them on every property read against the template collection
 * of the model singleton. The three DB row classes each pair a ParentKey and a Key, both flagged
 * as index columns, with one value. InternalConstraint records a parent, one master element and an
 * ordered list of slave elements as key/type pairs. Joint is a two-node computational element
 * whose node keys sit in fixed two-slot arrays exposed as single properties, and whose angle
 * setter also rotates its reference system.
 */
using TeltaZo;
using System;
using System.Collections.Generic;
using ModelLibrary;
using Objects.Template;
using Objects.Object;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects.ComputationalElements
{
	[Serializable]
	public class Interaction
	{
		[Serialize("idGroup1")]
		public int idGroup1;
		[Serialize("idGroup2")]
		public int idGroup2;
		[Serialize("idMaterial")]
		public int idMaterial;
		/// <summary>
		/// Resolved on each read through Model.GetIstance(), with nothing cached, so a change in
		/// Templates shows up at once; the as cast gives null when the template under idGroup1 is
		/// not a GroupObjects.
		/// </summary>
		public GroupObjects group1 { get { return TeltaZo.ReflectUti.GetOrDefault(Model.GetIstance().Collections.Templates,idGroup1) as GroupObjects; } }
		public GroupObjects group2 { get { return TeltaZo.ReflectUti.GetOrDefault(Model.GetIstance().Collections.Templates, idGroup2) as GroupObjects; } }
		/// <summary>
		/// No cast here, so material can be any TemplateBase found under idMaterial.
		/// </summary>
		public TemplateBase material { get { return TeltaZo.ReflectUti.GetOrDefault(Model.GetIstance().Collections.Templates, idMaterial); } }
		/// <summary>
		/// Null-conditional access and ?? turn a missing or wrongly typed group into the text "-",
		/// so display code never has to check for null.
		/// </summary>
		public string Group1name { get { return group1?.Name ?? "-"; } }
		public string Group2name { get { return group2?.Name ?? "-"; } }
		public string Materialname { get { return material?.Name ?? "-"; } }

	}

	#region Constraints DB class


	/// <summary>
	/// Row layout for dbo.Frame_SectionKeys: ParentKey and Key together form the indexed part and
	/// Value holds the data.
	/// </summary>
	public class FrameSectionKeyDBclass
    {
		/// <summary>
		/// This property is serialized under the name "State", not "ParentKey", so serialized data
		/// uses that name for the column.
		/// </summary>
		[SavedToDb("dbo.Frame_SectionKeys")]
		[IndexDb(true)]
		[Serialize("State")]
		public int ParentKey { get; set; }
		[SavedToDb("dbo.Frame_SectionKeys")]
		[IndexDb(true)]
		[Serialize("Key")]
		public int Key { get; set; }
		[SavedToDb("dbo.Frame_SectionKeys")]
		[Serialize("Value")]
		public int Value { get; set; }
	}

	/// <summary>
	/// Same ParentKey/Key index layout as the key tables, but the payload is the double Xi_beta,
	/// stored through explicit backing fields.
	/// </summary>
	public class FrameSectionProperties
	{
		[SavedToDb("dbo.FrameSectionProperties")]
		[IndexDb(true)]
		[Serialize("ParentKey")]
		public int ParentKey { get { return _ParentKey; } set { _ParentKey = value; } } int _ParentKey;
		[SavedToDb("dbo.FrameSectionProperties")]
		[IndexDb(true)]
		[Serialize("Key")]
		public int Key { get { return _Key; } set { _Key = value; } } int _Key;
		[SavedToDb("dbo.FrameSectionProperties")]
		[Serialize("Xi_beta")]
		public double Xi_beta { get { return _Xi_beta; } set { _Xi_beta = value; } } double _Xi_beta;
	}

	public class FrameSectionTemplateKeyDBclass
	{
		[SavedToDb("dbo.Frame_SectionTemplateKeys")]
		[IndexDb(true)]
		[Serialize("ParentKey")]
		public int ParentKey { get; set; }
		[SavedToDb("dbo.Frame_SectionTemplateKeys")]
		[IndexDb(true)]
		[Serialize("Key")]
		public int Key { get; set; }
		[SavedToDb("dbo.Frame_SectionTemplateKeys")]
		[Serialize("Value")]
		public int Value { get; set; }
	}
#endregion

	/// <summary>
	/// Links one master element to any number of slave elements, each identified by a key plus an
	/// ElementTypeEnum, and remembers the parent element it came from.
	/// </summary>
	[Serializable()]
	public class InternalConstraint : Element
	{
		[System.ComponentModel.Browsable(false)]
		[SavedToDb("dbo.InternalConstraint")]
			[Serialize("ParentKey")]
		public int ParentKey { get { return _parentKey; } set { _parentKey = value; } } int _parentKey;
		[System.ComponentModel.Browsable(false)]
		[SavedToDb("dbo.InternalConstraint")]
			[Serialize("ParentType")]
		public UtilityLibrary.Tipi.ElementTypeEnum ParentType { get { return _parentType; } set { _parentType = value; } } ElementTypeEnum _parentType;

		//--- master elements ---
		[System.ComponentModel.Browsable(false)]
		[SavedToDb("dbo.InternalConstraint")]
			[Serialize("MasterElementKey")]
		public int MasterElementKey { get { return _masterKey; } set { _masterKey = value; } } int _masterKey;
		/// <summary>
		/// Unlike the master key, this property has no Browsable(false), so property grids list it
		/// by default.
		/// </summary>
		[SavedToDb("dbo.InternalConstraint")]
			[Serialize("MasterElementType")]
		public UtilityLibrary.Tipi.ElementTypeEnum MasterElementType { get { return _masterType; } set { _masterType = value; } } ElementTypeEnum _masterType;

		//--- slave elements ---
		[System.ComponentModel.Browsable(false)]
		[SavedToDb("dbo.InternalConstraintSlaveElements")]
		[IndexDb(true)]
		[SerializeList("SlaveElements", false, false, 0, "Element", false, false)]
		public List<KeyElementTypePair> SlaveElements { get { return _slaveElements; } set { _slaveElements = value; } }
		/// <summary>
		/// Created with the object, so SetSlaveElement can append straight away; if the
		/// SlaveElements setter assigns null, later SetSlaveElement calls throw.
		/// </summary>
		List<KeyElementTypePair> _slaveElements = new List<KeyElementTypePair>();

		//----------------------------------------
		public InternalConstraint()
		{ TypeElem = ElementTypeEnum.InternalConstraint; }
		/// <summary>
		/// Returns the same backing field as ParentKey, so the override and the property always
		/// agree.
		/// </summary>
		public override int GetParentKey() { return _parentKey; }
		public override ElementTypeEnum GetParentTypeElement() { return _parentType; }
		/// <summary>
		/// Appends without checking for duplicates, so adding the same key twice gives two entries,
		/// kept in call order.
		/// </summary>
		public void SetSlaveElement(int key, ElementTypeEnum elementType)
		{
			KeyElementTypePair elem = new KeyElementTypePair(key, elementType);
			_slaveElements.Add(elem);
		}
		/// <summary>
		/// Overwrites any earlier master; a constraint holds only one master at a time.
		/// </summary>
		public void SetMasterElement(int key, ElementTypeEnum elementType)
		{
			MasterElementKey = key;
			MasterElementType = elementType;
		}
		public void SetParentElement(int key, ElementTypeEnum elementType)
		{
			ParentKey = key;
			ParentType = elementType;
		}
	}


	//==============================================================================

	//BRADEVIA


	[System.ComponentModel.DisplayName("Joint")]
	public class Joint : ComputationalElement
	{
        /// <summary>
        /// A joint always reports that it is not a macro element.
        /// </summary>
        public override bool isMacroElement {
			get { return false; }
		}
        /// <summary>
        /// Joint has no state object, so callers reading state must handle null.
        /// </summary>
        public override Objects.ElementStates.BaseObjectStateDBclass state {
			get { return null; }
        }

            #region parent properties 

        /// <summary>
        /// Only forwards to the base implementation, keeping the isRaisEvent flag.
        /// </summary>
        public override void RefreshAttributeProperty(bool isRaisEvent = true)
            {
            base.RefreshAttributeProperty(isRaisEvent);
            }
            
            [System.ComponentModel.Category("Parent")]
        [System.ComponentModel.DisplayName("ParentKey")]
        [System.ComponentModel.Description("Key element that generated this object")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(true)]
        [SavedToDb("dbo.Joints")]
                    [Serialize("ParentKey")]
        public int ParentKey { get { return _parentKey; } set { _parentKey = value; } }
        int _parentKey;
        [System.ComponentModel.Category("Parent")]
        [System.ComponentModel.DisplayName("ParentElementType")]
        [System.ComponentModel.Description("Type element that generated this object")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(true)]
        [SavedToDb("dbo.Joints")]
                    [Serialize("ParentTypeElement")]
        public ElementTypeEnum ParentTypeElement { get { return _parentTypeElement; } set { _parentTypeElement = value; } }
        ElementTypeEnum _parentTypeElement;

        #endregion

            #region nodes
        /// <summary>
        /// The whole array is stored to the database, while serialization goes through NodeKey1 and
        /// NodeKey2, which read and write slots 0 and 1.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [SavedToDb("dbo.Joints")]
		[Name("NodeKeys")]
		public int[] NodeKeys { get { return _nodeKeys; } set { _nodeKeys = value; } }
		/// <summary>
		/// Defaults to two zero keys; if the setter assigns an array shorter than two, NodeKey1 or
		/// NodeKey2 throws IndexOutOfRangeException.
		/// </summary>
		int[] _nodeKeys = new int[2];
		[System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Node1")]
        [System.ComponentModel.Description("Tag identifier of Node 1")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
                    [Serialize("NodeKey1")]
        public int NodeKey1 { get { return _nodeKeys[0]; } set { _nodeKeys[0] = value; } }
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Node2")]
        [System.ComponentModel.Description("Tag identifier of Node 2")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
                    [Serialize("NodeKey2")]
        public int NodeKey2 { get { return _nodeKeys[1]; } set { _nodeKeys[1] = value; } }

        #endregion

            #region computational n odes
        /// <summary>
        /// Same two-slot scheme as NodeKeys, but for the computational nodes, exposed as NodeCKey1
        /// and NodeCKey2.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [SavedToDb("dbo.Joints")]
		[Name("NodeCKeys")]
		public int[] NodeCKeys { get { return _nodeCKeys; } set { _nodeCKeys = value; } }
		int[]  _nodeCKeys = new int[2];
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("NodeC1")]
        [System.ComponentModel.Description("Key of computational node 1")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
                    [Serialize("NodeCKey1")]
        public int NodeCKey1 { get { return _nodeCKeys[0]; } set { _nodeCKeys[0] = value; } }
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("NodeC2")]
        [System.ComponentModel.Description("Key of computational node 2")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
                    [Serialize("NodeCKey2")]
        public int NodeCKey2 { get { return _nodeCKeys[1]; } set { _nodeCKeys[1] = value; } }

        #endregion

        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Alpha")]
        [System.ComponentModel.Description("Rotating angle of the local reference system")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
			[Validation(ValidationTypeEnum.None)]
		[SavedToDb("dbo.Joints")]
                    [Serialize("LocalAxesAngle")]
        public float LocalAxesAngle { get { return _localAxesAngle; }
			// Stores the angle first and then passes it to ReferenceSystem.RotateFrameAlfa, so
			// every assignment, including one made while loading, also rotates the local frame.
			set
			{
				_localAxesAngle = value;
				ReferenceSystem.RotateFrameAlfa(_localAxesAngle);
			} }
        float _localAxesAngle;

        //--- additional vectors for analysis
        public string GroupNameBradevia { get; set; }

        /// <summary>
        /// Free-form text saved and serialized as it is; nothing here parses it.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [System.ComponentModel.DisplayName("Properties")]
        [System.ComponentModel.Description("Properties")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
		[SavedToDb("dbo.Joints")]
        [Serialize("Properties")]
        public string Properties { get { return _properties; } set { _properties = value; } }
        string _properties;

        #region constructors

        public Joint()
        {
            Init();
        }

        void Init()
        { TypeElem = ElementTypeEnum.Joint; }

        #endregion

        /// <summary>
        /// Returns the same field as the Properties getter.
        /// </summary>
        public string GetProperties() { return _properties; }

        /// <summary>
        /// Derived from Name with a prefix: a joint named "12" gives "Jx12" here and "Jy12" from
        /// the Y variant.
        /// </summary>
        public string NodeNonStructuralNameBradeviaX() { return "Jx"+ Name; }
		public string NodeNonStructuralNameBradeviaY() { return "Jy"+ Name; }

		/// <summary>
		/// Returns the backing array itself, not a copy, so a caller writing into it changes
		/// NodeKey1 and NodeKey2 directly.
		/// </summary>
		public override int[] GetNodeKeysList()
		{
			return _nodeKeys;
		}
		/// <summary>
		/// Also returns the live array, with the same aliasing as GetNodeKeysList.
		/// </summary>
		public override int[] GetNodeCKeysList()
		{
			return _nodeCKeys;
		}
		public override int GetParentKey()
		{
			return _parentKey;
		}
		public override ElementTypeEnum GetParentTypeElement()
		{
			return _parentTypeElement;
		}
	}

}
