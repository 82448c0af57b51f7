/*
 * Represents a model element defined by two radii, a thickness that varies from bottom to top, an
 * angular span and meshing limits, together with int keys to its nodes, quads, vertices, openings
 * and line restraints. Nearly every geometry setter raises IsGeometryModified, and several also
 * call RefreshAttributeProperty. That method recomputes which property-grid entries are read-only
 * or visible from IsGeometryCustomized and the current thickness law, then forwards to the base
 * class. The Get*List overrides hand the stored collections to base-class callers, while the
 * attributes on each property tag it for serialization and database storage.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;

using System.Xml.Serialization;

using ModelLibrary;

using TeltaZo;




using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Instances start with IsGeometryModified set, and the element type tag is assigned once in
    /// Init.
    /// </summary>
    [SerializableAttribute]
    public class Drum : Element
    {
        /// <summary>
        /// Fixed ten slots back NodeKey1 to NodeKey10 at indexes 0 to 9; NodeKey1 and NodeKey2 are
        /// the bottom and top centre nodes per their descriptions, and ToString prints slots 0 and
        /// 1.
        /// </summary>
        private int[]         _nodeKeys = new int[10];
        private List<int>     _GeometryLineRestraintKeys = new List<int>();
        private List<int>     _openingKeys = new List<int>();
        private List<int>     _quadKeys = new List<int>();
        private List<int>     _vertexKeys = new List<int>();
        private int           _loadTemplateAreaKey;
        private int           _materialKey;
        private float         _ray1;
        private float         _ray2;
        /// <summary>
        /// Defaults to POLYNOMIAL, so a new drum shows ThicknessTop and hides ThicknessMidle once
        /// RefreshAttributeProperty runs.
        /// </summary>
        private ThicknessLawEnum _thicknessLaw = ThicknessLawEnum.POLYNOMIAL;
        private float         _thicknessTop;
        private float         _thicknessMidle;
        private float         _thicknessBottom;
        /// <summary>
        /// Holds the angular span; AngleFirst reads index 0 and AngleLast the final index, so the
        /// default list gives a span from 0 to 360, and any entries in between are left alone by
        /// both accessors.
        /// </summary>
        private List<float>   _angles = new List<float>{ 0 ,360};
        private bool          _isBaseRestrained;
        /// <summary>
        /// Meshing limits; the grid locks all three as read-only unless IsGeometryCustomized is
        /// true.
        /// </summary>
        private float         _quadLengthMax;
        private int           _quadNumMinVertical;
        private int           _quadNumMinHorizontal;

        #region Constructor

        /// <summary>
        /// Leaves every numeric setting at zero and every key list empty; only the field
        /// initializers and Init's two assignments give values.
        /// </summary>
        public Drum()
        {
            #region Data initialization

            Init();            

            #endregion Data initialization
        }

        /// <summary>
        /// The new drum therefore starts with IsGeometryModified already true, before any property
        /// has been set.
        /// </summary>
        private void Init()
        {
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.Drum;
        }

        #endregion Constructor

        #region Methods

        #region Serialization

        /// <summary>
        /// Recomputes grid attributes from the current state; passing false updates only this
        /// class's attributes and skips the base refresh.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent=true)
        {
            // With IsGeometryCustomized false, all three mesh settings become read-only; with it
            // true, all three are editable.
            this.SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            this.SetReadOnlyAttribute("QuadNumMinVertical", !IsGeometryCustomized);
            this.SetReadOnlyAttribute("QuadNumMinHorizontal", !IsGeometryCustomized);


            // Only the two named laws change visibility; any other value leaves ThicknessTop and
            // ThicknessMidle as they were, and ThicknessBottom is not touched here.
            switch (_thicknessLaw)
            {
                // A linear law hides both top and middle thickness, leaving ThicknessBottom as the
                // only one of the three shown.
                case ThicknessLawEnum.Linear:
                    this.SetBrowsableAttribute("ThicknessTop", false);
                    this.SetBrowsableAttribute("ThicknessMidle", false);
                    break;
                // The polynomial law exposes the top thickness; ThicknessMidle stays hidden under
                // both named laws.
                case ThicknessLawEnum.POLYNOMIAL:
                    this.SetBrowsableAttribute("ThicknessTop", true);
                    this.SetBrowsableAttribute("ThicknessMidle", false);
                    break;
                default:
                    break;
            }
            // The base refresh runs last, after this class has set its own attributes.
            if (raisesTheEvent)
            {
                base.RefreshAttributeProperty(true);
            }
        }

        /// <summary>
        /// The setter replaces the list reference outright, with no copy or null check, so a caller
        /// still holding the old list no longer sees the drum's keys; the other list setters behave
        /// the same way.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.DrumOpeningKeys")]
        [IndexDb(true)]
        [SerializeListAttribute("OpeningKeys", false, false, 0, "Key", false, false)]
        public List<int> OpeningKeys
        {
            get { return _openingKeys; }
            set { _openingKeys = value; }
        }

        /// <summary>
        /// Returned as the same instance by GetGeometryLineRestraintKeysList.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.DrumRestraintKeys")]
        [IndexDb(true)]
        [SerializeListAttribute("GeometryLineRestraintKeys", false, false, 0, "Key", false, false)]
        public List<int> GeometryLineRestraintKeys
        {
            get { return _GeometryLineRestraintKeys; }
            set { _GeometryLineRestraintKeys = value; }
        }

        /// <summary>
        /// NodeKey1 and NodeKey2 are the only node keys shown in the grid, and both are read-only
        /// there.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node at center of bottom section")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Serialize("NodeKey1", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey1 { get { return _nodeKeys[0]; } set { _nodeKeys[0] = value; } }

        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node at center of top section")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Serialize("NodeKey2", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey2 { get { return _nodeKeys[1]; } set { _nodeKeys[1] = value; } }

        /// <summary>
        /// NodeKey3 to NodeKey10 carry no grid attributes but are serialized; each NodeKeyN maps to
        /// slot N-1, and none of these setters flags IsGeometryModified.
        /// </summary>
        [Serialize("NodeKey3", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey3 { get { return _nodeKeys[2]; } set { _nodeKeys[2] = value; } }

        [Serialize("NodeKey4", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey4 { get { return _nodeKeys[3]; } set { _nodeKeys[3] = value; } }

        [Serialize("NodeKey5", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey5 { get { return _nodeKeys[4]; } set { _nodeKeys[4] = value; } }

        [Serialize("NodeKey6", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey6 { get { return _nodeKeys[5]; } set { _nodeKeys[5] = value; } }

        [Serialize("NodeKey7", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey7 { get { return _nodeKeys[6]; } set { _nodeKeys[6] = value; } }

        [Serialize("NodeKey8", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey8 { get { return _nodeKeys[7]; } set { _nodeKeys[7] = value; } }


        [Serialize("NodeKey9", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey9 { get { return _nodeKeys[8]; } set { _nodeKeys[8] = value; } }

        [Serialize("NodeKey10", null, true, int.MaxValue, false, 0, false, false, false)]
        public int NodeKey10 { get { return _nodeKeys[9]; } set { _nodeKeys[9] = value; } }

        /// <summary>
        /// Exposes the whole backing array; an assigned array with fewer than ten entries makes the
        /// higher NodeKeyN accessors throw IndexOutOfRangeException, and ToString needs at least
        /// two entries.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Drum")]
        [Name("NodeKeys")]
        public int[] NodeKeys { get {return _nodeKeys; } set{_nodeKeys = value; } }

        /// <summary>
        /// GetQuadKeysList returns this same list instance, so edits made through either path
        /// change the drum.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.DrumQuadKeys")]
        [IndexDb(true)]
        [SerializeListAttribute("QuadKeys", false, false, 0, "Row", false, false, rowName = "QuadKey")]
        public List<int> QuadKeys
        {
            get { return _quadKeys; }
            set { _quadKeys = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.DrumVertexKeys")]
        [IndexDb(true)]
        [SerializeList("VertexKeys", false, false, 0, "Row", false, false, rowName = "VertexKey")]
        public List<int> VertexKeys
        {
            get { return _vertexKeys; }
            set { _vertexKeys = value; }
        }

        /// <summary>
        /// Every set flags IsGeometryModified and refreshes the grid attributes, even when the
        /// value is unchanged.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Ray1")]
        [Description("First ray")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("Ray1", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Ray1
        {
            get { return _ray1; }
            set { _ray1 = value;
                IsGeometryModified = true;
                RefreshAttributeProperty(); // serve per aggiornare dinamicamente le caselle abilitate nella propertygrid
            }
        }

        [Category("Geometry")]
        [DisplayName("Ray2")]
        [Description("Second ray")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("Ray2", null, true, int.MaxValue, false, 0, false, false, false)]
        public float Ray2
        {
            get { return _ray2; }
            set { _ray2 = value;
                IsGeometryModified = true;
                RefreshAttributeProperty(); // serve per aggiornare dinamicamente le caselle abilitate nella propertygrid
            }
        }
        
        /// <summary>
        /// Setting the law is what switches the visibility of ThicknessTop and ThicknessMidle,
        /// through the RefreshAttributeProperty call in the setter.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("ThicknessLaw")]
        [Description("Law variation of thickness")]
        [ReadOnly(false)]
        [Browsable(true)]      
        [SavedToDb("dbo.Drum")]
        [Serialize("ThicknessLaw", null, true, int.MaxValue, false, 0, false, false, false)]
        public ThicknessLawEnum ThicknessLaw
        {
            get { return _thicknessLaw; }
            set { _thicknessLaw = value;
                IsGeometryModified = true;
                RefreshAttributeProperty(); // serve per aggiornare dinamicamente le caselle abilitate nella propertygrid
            }
        }

        /// <summary>
        /// Starts hidden and is shown by RefreshAttributeProperty under the polynomial law; its
        /// setter flags the geometry change but does not refresh the grid.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness Top")]
        [Description("Thickness of drum at top section")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("ThicknessTop", null, true, int.MaxValue, false, 0, false, false, false)]
        public float ThicknessTop
        {
            get { return _thicknessTop; }
            set { _thicknessTop = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Hidden under both named laws; its setter still refreshes the grid.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Thickness Midle")]
        [Description("Thickness of drum at midle height section")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("ThicknessMidle", null, true, int.MaxValue, false, 0, false, false, false)]
        public float ThicknessMidle
        {
            get { return _thicknessMidle; }
            set { _thicknessMidle = value;
                IsGeometryModified = true;
                RefreshAttributeProperty(); // serve per aggiornare dinamicamente le caselle abilitate nella propertygrid
            }
        }
        
        [Category("Geometry")]
        [DisplayName("Thickness Bottom")]
        [Description("Thickness of drum at bottom section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.Positive)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("ThicknessBottom", null, true, int.MaxValue, false, 0, false, false, false)]
        public float ThicknessBottom
        {
            get { return _thicknessBottom; }
            set { _thicknessBottom = value;
                IsGeometryModified = true;
                RefreshAttributeProperty(); // serve per aggiornare dinamicamente le caselle abilitate nella propertygrid
            }
        }

        /// <summary>
        /// The full angle list is hidden from the grid; AngleFirst and AngleLast edit its ends in
        /// place.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.DrumAngles")]
        [SerializeList("Angles", false, false, 0, "Angle", false, false)]
        public List<float> Angles
        {
            get { return _angles; }
            set { _angles = value; }
        }

        /// <summary>
        /// Carries no serialization or storage attribute of its own; its value persists through
        /// Angles.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("AngleFirst")]
        [Description("Get or set the angle which start discretization")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [ValidationAttribute(ValidationTypeEnum.Interval, MinValue = -180, MaxValue=360)]    
        public float AngleFirst
        {
            // The getter throws ArgumentOutOfRangeException on an empty list, whereas the setter
            // appends the value in that case.
            get { return _angles[0]; }
            set { if (_angles.Count > 0) _angles[0] = value;
                else _angles.Add(value);
            IsGeometryModified = true;
            // Narrows AngleLast's valid range so it starts at the new first angle; setting 30
            // makes AngleLast valid from 30 to 360.
            this.SetValidateAttribute("AngleLast", ValidationTypeEnum.Interval, value, 360);
            RefreshAttributeProperty(); // serve per aggiornare dinamicamente le caselle abilitate nella propertygrid
            }
        }

        [Category("Geometry")]
        [DisplayName("AngleLast")]
        [Description("Get or set the angle which end discretization")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [ValidationAttribute(ValidationTypeEnum.Interval, MinValue = 0, MaxValue = 360)]
        public float AngleLast
        {
            // With a single entry, first and last are the same element, so writing either one
            // changes the other.
            get { return _angles[_angles.Count-1]; }
            // Requires a non-empty list; unlike AngleFirst there is no append branch, so an empty
            // list throws here.
            set { _angles[_angles.Count-1] = value;
            IsGeometryModified = true;
            // Caps AngleFirst's valid range at the new last angle; setting 270 makes AngleFirst
            // valid from -180 to 270.
            this.SetValidateAttribute("AngleFirst", ValidationTypeEnum.Interval, -180, value);
            RefreshAttributeProperty(); // serve per aggiornare dinamicamente le caselle abilitate nella propertygrid
            }
        }

        /// <summary>
        /// A material change is flagged as a geometry change, and the setter does not refresh the
        /// grid.
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material applied")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        [SavedToDb("dbo.Drum")]
        [Serialize("MaterialKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int MaterialKey
        {
            get { return _materialKey; }
            set { _materialKey = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Hidden from the grid; unlike the geometry, material and restraint setters, this setter
        /// leaves IsGeometryModified untouched.
        /// </summary>
        [Category("Load")]
        [DisplayName("AreaLoad")]
        [Description("LoadTemplate area applied")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Template(PurposeTypeEnum.AreaLoad, false)]
        [SavedToDb("dbo.Drum")]
        [Serialize("LoadTemplateAreaKey", null, true, int.MaxValue, false, 0, false, false, false)]
        public int LoadTemplateAreaKey
        {
            get { return _loadTemplateAreaKey; }
            set { _loadTemplateAreaKey = value; }
        }           

        /// <summary>
        /// Toggling base restraint is flagged as a geometry change.
        /// </summary>
        [Category("Restraint")]
        [DisplayName("IsBaseRestrained")]
        [Description("Base section is restrained if this control is checked")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.Drum")]
        [Serialize("IsBaseRestrained", null, true, int.MaxValue, false, 0, false, false, false)]
        public bool IsBaseRestrained
        {
            get { return _isBaseRestrained; }
            set { _isBaseRestrained = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Its validation attribute accepts zero as well as positive values.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("QuadLengthMax")]
        [Description("Get or set the maximum length of quads generated")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [ValidationAttribute(ValidationTypeEnum.PositiveOrZero)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("QuadLengthMax", null, true, int.MaxValue, false, 0, false, false, false)]
        public float QuadLengthMax
        {
            get { return _quadLengthMax; }
            set { _quadLengthMax = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Validated as a non-negative integer, as is QuadNumMinHorizontal below.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("QuadNumMinVertical")]
        [Description("Get or set the minimum number of quads generated for each sector in the vertical direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [ValidationAttribute(ValidationTypeEnum.IntegerPositiveOrZero)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("QuadNumMinVertical", null, true, int.MaxValue, false, 0, false, false, false)]
        public int QuadNumMinVertical
        {
            get { return _quadNumMinVertical; }
            set { _quadNumMinVertical = value;
            IsGeometryModified = true;
            }
        }

        [Category("Advanced")]
        [DisplayName("QuadNumMinHorizontal")]
        [Description("Get or set the minimum number of quads generated for each sector in the horizontal direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [ValidationAttribute(ValidationTypeEnum.IntegerPositiveOrZero)]    
        [SavedToDb("dbo.Drum")]
        [Serialize("QuadNumMinHorizontal", null, true, int.MaxValue, false, 0, false, false, false)]
        public int QuadNumMinHorizontal
        {
            get { return _quadNumMinHorizontal; }
            set { _quadNumMinHorizontal = value;
            IsGeometryModified = true;
            }
        }

        #endregion Serialization

        /// <summary>
        /// For Name "D1" with node keys 5 and 6 in slots 0 and 1, this yields "Id=D1, n1=5, n2=6".
        /// </summary>
        public override string ToString()
        {
            return "Id=" + Name + ", n1=" + _nodeKeys[0].ToString() + ", n2=" + _nodeKeys[1].ToString();
        }

        /// <summary>
        /// These overrides return the drum's own array and lists rather than copies, so callers
        /// that modify them change the drum directly.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return NodeKeys;
        }
        public override List<int> GetQuadKeysList()
        {
            return QuadKeys;
        }
        public override List<int> GetVertexKeysList()
        {
            return VertexKeys;
        }
        public override List<int> GetGeometryLineRestraintKeysList()
        {
            return _GeometryLineRestraintKeys;
        }

        #endregion Methods
    }
}
