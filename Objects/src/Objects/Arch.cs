/*
 * Defines a structural arch element whose public properties feed a property-grid editor and are
 * persisted, through the Serialize and SavedToDb attributes, to a serialized form and to the
 * dbo.Arch tables. Most geometric and material setters set IsGeometryModified. Several also call
 * RefreshAttributeProperty, which shows, hides or relabels grid entries from the current thickness
 * law, truss flag and end alignments. SetProperties fills the core fields and then calls
 * SetAlignment, which turns each end's alignment mode into a planar offset and builds the local
 * alignment reference system from the shifted nodes. The arch keeps its two node keys and two
 * group object keys in fixed two-slot arrays, plus lists of quad, vertex, restraint and truss keys
 * that the overridden Get...List methods return as the live objects, not copies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Windows.Forms;
using UtilityLibrary;
using System.ComponentModel;
using EventLoggerAndDebug;
using TeltaZo;
using Tipi = UtilityLibrary.Tipi;

namespace Objects
{

    /// <summary>
    /// Arch element whose geometry is set by two end nodes, a rise (Freccia), a length, a thickness
    /// law and per-end alignments, discretized into quads, vertices, line restraints and optional
    /// truss members tracked by key.
    /// </summary>
    [Serializable]
	[DisplayName("Arch")]
    public class Arch : Element
    {
        /// <summary>
        /// Key lists of the entities generated for this arch. Each is initialised empty, exposed
        /// directly by its property and Get...List method, and saved to its own dbo.Arch* table.
        /// </summary>
        private List<int> _quadKeys = new List<int>();
        private List<int> _vertexKeys = new List<int>();
        private List<int> _GeometryLineRestraintKeys = new List<int>();
        private List<int> _trussKeys = new List<int>();

        /// <summary>
        /// Both arrays are allocated with two slots in Init. NodeKey1/NodeKey2 and
        /// groupObjectsKey1/groupObjectsKey2 index slots 0 and 1 directly, so an array assigned
        /// through the setters needs at least two entries.
        /// </summary>
        private int [] _nodeKeys;
        private int [] _groupObjectsKeys;
        private int _materialKey;
        private int _materialSteelKey;
        /// <summary>
        /// Rise of the arch, shown as "Rise". TrussZLevel only accepts values below it, and
        /// GetTopHeightVault adds a thickness to it.
        /// </summary>
        private float _freccia;
        private float _thicknessKey;
        private float _thicknessBase;
        private float _length;
        private float _alfa;
        private Tipi.ThicknessLawEnum _thicknessLaw;
        private Tipi.ShapeArchEnum _shapeArch;
        private Tipi.FrameSectionAlignmentEnum _alignmentNode1;
        private Tipi.FrameSectionAlignmentEnum _alignmentNode2;
        private float _dxNode1;
        private float _dyNode1;
        private float _dxNode2;
        private float _dyNode2;
        private bool _isQuadPlaneVertical;
        private bool _isRestrainedAtNode1;
        private bool _isRestrainedAtNode2;
        private bool _hasTruss;
        private float _TrussZLevel;
        /// <summary>
        /// Local alignment frame rebuilt by SetAlignment. Its axes and origin are also exposed one
        /// by one for the grid and the serializer.
        /// </summary>
        private ReferenceSystem _referenceSystemAlignment = new ReferenceSystem();
        /// <summary>
        /// Discretization defaults: at least 4 quads and a maximum quad length of 30.
        /// RefreshAttributeProperty makes both read-only unless IsGeometryCustomized is true.
        /// </summary>
        private int _quadNumMin = 4;
        private float _quadLengthMax = 30;
        
        /// <summary>
        /// Template keys and vault load height. HeightTopVaultLoad reads and writes the same
        /// _heigthVaultLoad field as HeigthVaultLoad.
        /// </summary>
        private int _areaLoadTemplateKey;
        private int _vaultLoadTemplateKey;
        private float _heigthVaultLoad;

        /// <summary>
        /// Changes grid attributes by property name string, so renaming a property here without
        /// renaming it in these calls leaves its attribute unchanged. Passing false skips the base
        /// call, which lets a caller batch several updates before one refresh.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            SetReadOnlyAttribute("QuadNumMin", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            // ThicknessKey only matters for a non-constant law, so it is hidden under Constant,
            // and ThicknessBase is relabelled as the single thickness of the arch.
            SetBrowsableAttribute("ThicknessKey", (_thicknessLaw == Tipi.ThicknessLawEnum.Constant)? false : true);
            if (_thicknessLaw == Tipi.ThicknessLawEnum.Constant)
            {
                SetDisplayNameAttribute("ThicknessBase", "Thickness");
                SetDescriptionAttribute("ThicknessBase", "Thickness of the arch");
            }
            else
            {
                SetDisplayNameAttribute("ThicknessBase", "ThickBase");
                SetDescriptionAttribute("ThicknessBase", "Thickness at base section of the arch");
            }
            // Truss level and steel material are listed only while the arch has a tie.
            SetBrowsableAttribute("TrussZLevel", _hasTruss);
            SetBrowsableAttribute("MaterialSteelKey", _hasTruss);
            // End offsets are editable only for User alignment. For every other mode SetAlignment
            // computes them, so showing them would invite edits that get overwritten.
            SetBrowsableAttribute("DxNode1", (_alignmentNode1 == Tipi.FrameSectionAlignmentEnum.User) ? true : false);
            SetBrowsableAttribute("DyNode1", (_alignmentNode1 == Tipi.FrameSectionAlignmentEnum.User) ? true : false);
            SetBrowsableAttribute("DxNode2", (_alignmentNode2 == Tipi.FrameSectionAlignmentEnum.User) ? true : false);
            SetBrowsableAttribute("DyNode2", (_alignmentNode2 == Tipi.FrameSectionAlignmentEnum.User) ? true : false);
            SetBrowsableAttribute("HeigthVaultLoad", true);
            if (raisesTheEvent) base.RefreshAttributeProperty();
        }

        [DisplayName("Area")]
        [Description("AreaLoad")]
        [Browsable(false)]
        [Tipi.Template(UtilityLibrary.Tipi.PurposeTypeEnum.AreaLoad)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("AreaLoadTemplateKey")]
        public int AreaLoadTemplateKey
        {
            get { return _areaLoadTemplateKey; }
            set
            {
                _areaLoadTemplateKey = value;
            }
        }

        [DisplayName("VaultLoad")]
        [Description("VaultLoad")]
        [Browsable(false)]
        [Tipi.Template(UtilityLibrary.Tipi.PurposeTypeEnum.VaultLoad)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("VaultLoadTemplateKey")]
        public int VaultLoadTemplateKey
        {
            get { return _vaultLoadTemplateKey; }
            set
            {
                _vaultLoadTemplateKey = value;
            }
        }

        [DisplayName("HeigthVaultLoad")]
        [Description("Height of loadtemplate vault applied")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("HeigthVaultLoad")]
        public float HeigthVaultLoad
        {
            get { return _heigthVaultLoad; }
            set
            {
                _heigthVaultLoad = value;
            }
        }

        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Template(UtilityLibrary.Tipi.PurposeTypeEnum.ConcreteMaterial)]
        [UtilityLibrary.Tipi.SavedToDb("dbo.Arch")]
        [Serialize("MaterialKey")]
        public int MaterialKey
        {
            get { return _materialKey; }
            set
            {
                _materialKey = value;
                // Changing the material marks the geometry as modified as well.
                IsGeometryModified = true;
            }
        }


        /// <summary>
        /// When true the arch is picked as its extruded solid (thickness and width), otherwise as
        /// its curve (ArchOperations.IsRayIntersect).
        /// </summary>
        [Browsable(false)]
        [Serialize("ExtrudedShape")]
        public bool ExtrudedShape { get; set; } = true;

        [Category("Truss")]
        [DisplayName("Has tie")]
        [Description("If checked add a truss")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("HasTruss")]
        public bool HasTruss
        {
            get { return _hasTruss; }
            set
            {
                // Toggling the tie changes which truss fields are browsable, so the grid
                // attributes are refreshed right after the flag.
                _hasTruss = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Truss")]
        [DisplayName("Z level")]
        [Description("Z level of truss from base of arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.PositiveOrZero)]
        [Serialize("TrussZLevel")]
        public float TrussZLevel
        {
            get { return _TrussZLevel; }
            set
            {
                // Values at or above the rise are dropped, leaving the previous level in place.
                // The attribute refresh still runs either way. With Freccia 3, a value of 2.5 is
                // stored and 3 is not.
                if (value < _freccia)
                {
                    _TrussZLevel = value;
                    IsGeometryModified = true;
                }
                RefreshAttributeProperty();
            }
        }

        [Category("Truss")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Template(UtilityLibrary.Tipi.PurposeTypeEnum.SteelMaterial)]
        [UtilityLibrary.Tipi.SavedToDb("dbo.Arch")]
        [Serialize("MaterialSteelKey")]
        public int MaterialSteelKey
        {
            get { return _materialSteelKey; }
            set
            {
                // Sets the modified flag and refreshes attributes like the other truss setters,
                // although the steel material itself is not a visibility condition.
                _materialSteelKey = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        
        [Browsable(false)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }

        [Browsable(false)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Name("GroupObjectsKeys")]
        public int[] GroupObjectsKeys
        {
            get { return _groupObjectsKeys; }
            set { _groupObjectsKeys = value; }
        }

        /// <summary>
        /// First group object (beam, arch or column) created after first arch definition
        /// </summary>
        [Serialize("GroupObjectsKey1")]
        private int groupObjectsKey1
        {
            // Serialized under its own key, reading and writing slot 0 of the shared group objects
            // array instead of replacing the array.
            get { return _groupObjectsKeys[0]; }
            set { _groupObjectsKeys[0] = value; }
        }

        /// <summary>
        /// Second group object (beam, arch or column) created after first arch definition
        /// </summary>
        [Serialize("GroupObjectsKey2")]
        private int groupObjectsKey2
        {
            get { return _groupObjectsKeys[1]; }
            set { _groupObjectsKeys[1] = value; }
        }

        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Style(1, UtilityLibrary.Tipi.ElementTypeEnum.Node)]
        [Serialize("NodeKey1")]
        public int NodeKey1
        {
            // The setter is private, so outside code changes node keys through NodeKeys or
            // CopyFrom. The value is read straight from slot 0 of the array.
            get { return _nodeKeys[0]; }
            private set { _nodeKeys[0] = value; }
        }

        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Style(2, UtilityLibrary.Tipi.ElementTypeEnum.Node)]
        [Serialize("NodeKey2")]
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            private set { _nodeKeys[1] = value; }
        }

        [Category("Geometry")]
        [DisplayName("Length")]
        [Description("Length of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.PositiveOrZero)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("Length")]
        public float Length
        {
            get { return _length; }
            set
            {
                // Length feeds Alignment, where the centered and bottom vertical modes use half of
                // it as the dy offset. Offsets already computed are not recalculated here, only
                // the modified flag is set.
                _length = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("Rise")]
        [Description("Rise of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("Freccia")]
        public float Freccia
        {
            get { return _freccia; }
            set
            {
                _freccia = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("Shape")]
        [Description("Shape of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("ShapeArch")]
        public Tipi.ShapeArchEnum ShapeArch
        {
            get { return _shapeArch; }
            set
            {
                _shapeArch = value;
                IsGeometryModified = true;
                // Shape, the two alignment modes and the four end offsets all notify
                // OnChangedIsGeometryCustomized in addition to marking the geometry modified.
                OnChangedIsGeometryCustomized();
            }
        }

        [Category("Geometry")]
        [DisplayName("ThickLaw")]
        [Description("Law variation of thickness")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("ThicknessLaw")]
        public Tipi.ThicknessLawEnum ThicknessLaw
        {
            get { return _thicknessLaw; }
            set
            {
                // The flag is set before the refresh so that RefreshAttributeProperty sees the new
                // law when it decides ThicknessKey visibility and the ThicknessBase label.
                _thicknessLaw = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Geometry")]
        [DisplayName("ThickKey")]
        [Description("Thickness at Key section of the arch")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.PositiveOrZero)]
        [Serialize("ThicknessKey")]
        public float ThicknessKey
        {
            get { return _thicknessKey; }
            set
            {
                _thicknessKey = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("ThickBase")]
        [Description("Thickness at base section of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.PositiveOrZero)]
        [Serialize("ThicknessBase")]
        public float ThicknessBase
        {
            get { return _thicknessBase; }
            set
            {
                // ThicknessBase also drives the dx offsets in Alignment: a full thickness for top
                // reference, half for centered and zero for bottom reference.
                _thicknessBase = value;
                IsGeometryModified = true;
            }
        }

        
        [Category("Geometry")]
        [DisplayName("Alfa")]
        [Description("Inclination angle of the base section of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Angle)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.Positive)]
        [Serialize("Alfa")]
        public float Alfa
        {
            get { return _alfa; }
            set
            {
                _alfa = value;
                IsGeometryModified = true;
            }
        }

        [Category("Restraint")]
        [DisplayName("Node1")]
        [Description("Restrain at node 1 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("IsRestrainedAtNode1")]
        public bool IsRestrainedAtNode1
        {
            get { return _isRestrainedAtNode1; }
            set
            {
                _isRestrainedAtNode1 = value;
                IsGeometryModified = true;
            }
        }

        [Category("Restraint")]
        [DisplayName("Node2")]
        [Description("Restrain at node 2 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("IsRestrainedAtNode2")]
        public bool IsRestrainedAtNode2
        {
            get { return _isRestrainedAtNode2; }
            set
            {
                _isRestrainedAtNode2 = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("IsQuadPlaneVertical")]
        [Description("If checked the quads's midle plane is vertical")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("IsQuadPlaneVertical")]
        public bool IsQuadPlaneVertical
        {
            get { return _isQuadPlaneVertical; }
            set
            {
                _isQuadPlaneVertical = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("Align1")]
        [Description("Alignment at node 1 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("AlignmentNode1")]
        public Tipi.FrameSectionAlignmentEnum AlignmentNode1
        {
            get { return _alignmentNode1; }
            set
            {
                // The field is stored before the refresh because the refresh reads _alignmentNode1
                // to decide whether DxNode1 and DyNode1 are browsable.
                _alignmentNode1 = value;
                OnChangedIsGeometryCustomized();
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Geometry")]
        [DisplayName("Align2")]
        [Description("Alignment at node 2 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("AlignmentNode2")]
        public Tipi.FrameSectionAlignmentEnum AlignmentNode2
        {
            get { return _alignmentNode2; }
            set
            {
                _alignmentNode2 = value;
                OnChangedIsGeometryCustomized();
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Geometry")]
        [DisplayName("DxNode1")]
        [Description("End offset dx at node 1 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [Serialize("DxNode1")]
        public float DxNode1
        {
            get { return _dxNode1; }
            set
            {
                // The user offset is stored as given. SetAlignment uses it without rotation only
                // while AlignmentNode1 is User, and otherwise overwrites it.
                _dxNode1 = value;
                OnChangedIsGeometryCustomized();
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("DyNode1")]
        [Description("End offset dy at node 1 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [Serialize("DyNode1")]
        public float DyNode1
        {
            get { return _dyNode1; }
            set
            {
                _dyNode1 = value;
                OnChangedIsGeometryCustomized();
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("DxNode2")]
        [Description("End offset dx at node 2 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [Serialize("DxNode2")]
        public float DxNode2
        {
            get { return _dxNode2; }
            set
            {
                _dxNode2 = value;
                OnChangedIsGeometryCustomized();
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("DyNode2")]
        [Description("End offset dy at node 2 of the arch")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [Serialize("DyNode2")]
        public float DyNode2
        {
            get { return _dyNode2; }
            set
            {
                _dyNode2 = value;
                OnChangedIsGeometryCustomized();
                IsGeometryModified = true;
            }
        }

        [Category("Advanced")]
        [DisplayName("QuadNumMin")]
        [Description("Minimum number of element for discretization")]
        [ReadOnly(false)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Pure)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.IntegerPositive)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("QuadNumMin")]
        public int QuadNumMin
        {
            get { return _quadNumMin; }
            set
            {
                _quadNumMin = value;
                IsGeometryModified = true;
            }
        }

        [Category("Advanced")]
        [DisplayName("QuadLengthMax")]
        [Description("QuadLengthMax")]
        [ReadOnly(false)]
        [Browsable(true)]
        [UtilityLibrary.Tipi.Dimension(UtilityLibrary.Tipi.DimensionalFigureEnum.Len)]
        [UtilityLibrary.Tipi.Validation(UtilityLibrary.Tipi.ValidationTypeEnum.PositiveOrZero)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Serialize("QuadLengthMax")]
        public float QuadLengthMax
        {
            get { return _quadLengthMax; }
            set
            {
                _quadLengthMax = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Not browsable itself. The grid sees the frame through the E1, E2, E3 and Origin
        /// properties below, which read and write this object's members.
        /// </summary>
        [Browsable(false)]
        public ReferenceSystem ReferenceSystemAlignment
        {
            get { return _referenceSystemAlignment; }
            set { _referenceSystemAlignment = value; }
        }

        [Category("ReferenceSystem")]
        [DisplayName("e1A")]
        [Description("Versor vector e1 of the local allignment reference system")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Name("ReferenceSystemAlignmentE1")]
        public Vector3 ReferenceSystemAlignmentE1
        {
            get { return _referenceSystemAlignment.e1; }
            // Writes into the current reference system object, so a later SetAlignment, which
            // creates a new one, discards values set here.
            set { _referenceSystemAlignment.e1 = value; }
        }

        [Category("ReferenceSystem")]
        [DisplayName("e2A")]
        [Description("Versor vector e2 of the local allignment reference system")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Name("ReferenceSystemAlignmentE2")]
        public Vector3 ReferenceSystemAlignmentE2
        {
            get { return _referenceSystemAlignment.e2; }
            set { _referenceSystemAlignment.e2 = value; }
        }

        [Category("ReferenceSystem")]
        [DisplayName("e3A")]
        [Description("Unit vector e3 of the local allignment reference system")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Name("ReferenceSystemAlignmentE3")]
        public Vector3 ReferenceSystemAlignmentE3
        {
            get { return _referenceSystemAlignment.e3; }
            set { _referenceSystemAlignment.e3 = value; }
        }

        [Serialize("ReferenceSystemAlignmentE1")]
        private Point3d referenceSystemAlignmentE1
        {
            // Private serialization bridge that stores the XNA vector as a Point3d through ToPlot
            // and converts it back with ToXNA on load.
            get { return ReferenceSystemAlignmentE1.ToPlot(); }
            set { ReferenceSystemAlignmentE1 = value.ToXNA(); }
        }

        [Serialize("ReferenceSystemAlignmentE2")]
        private Point3d referenceSystemAlignmentE2
        {
            get { return ReferenceSystemAlignmentE2.ToPlot(); }
            set { ReferenceSystemAlignmentE2 = value.ToXNA(); }
        }

        [Serialize("ReferenceSystemAlignmentE3")]
        private Point3d referenceSystemAlignmentE3
        {
            get { return ReferenceSystemAlignmentE3.ToPlot(); }
            set { ReferenceSystemAlignmentE3 = value.ToXNA(); }
        }

        [Category("ReferenceSystem")]
        [DisplayName("OriginA")]
        [Description("Origin of the local allignment reference system")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Tipi.SavedToDb("dbo.Arch")]
        [Name("ReferenceSystemAlignmentOrigin")]
        public Vector3 ReferenceSystemAlignmentOrigin
        {
            get { return _referenceSystemAlignment.Origin; }
            set { _referenceSystemAlignment.Origin = value; }
        }

        [Serialize("ReferenceSystemAlignmentOrigin")]
        private Point3d referenceSystemAlignmentOrigin
        {
            get { return ReferenceSystemAlignmentOrigin.ToPlot(); }
            set { ReferenceSystemAlignmentOrigin = value.ToXNA(); }
        }

        /// <summary>
        /// End offset at node 1 as a vector in the XY plane with zero Z. SetAlignment adds it to
        /// the first node.
        /// </summary>
        public Vector3 DuNode1()
        {
            return new Vector3(_dxNode1, _dyNode1, 0);
        }

        public Vector3 DuNode2()
        {
            return new Vector3(_dxNode2, _dyNode2, 0);
        }

        /// <summary>
        /// Mesh key lists are marked as indexed and saved to separate tables, one row per key.
        /// </summary>
        [Browsable(false)]
        [Tipi.SavedToDb("dbo.ArchQuadKeys")]
        [Tipi.IndexDb(true)]
        [SerializeList("QuadKeys", false, false, 0, "QuadKey", true, false)]
        public List<int> QuadKeys
        {
            get { return _quadKeys; }
            set { _quadKeys = value; }
        }

        [Browsable(false)]
        [Tipi.SavedToDb("dbo.ArchVertexKeys")]
        [Tipi.IndexDb(true)]
        [SerializeList("VertexKeys", false, false, 0, "VertexKey", true, false)]
        public List<int> VertexKeys
        {
            get { return _vertexKeys; }
            set { _vertexKeys = value; }
        }

        [Browsable(false)]
        [Tipi.SavedToDb("dbo.ArchRestraintKeys")]
        [Tipi.IndexDb(true)]
        [SerializeList("GeometryLineRestraintKeys", false, false, 0, "GeometryLineRestraintKey", true, false)]
        public List<int> GeometryLineRestraintKeys
        {
            get { return _GeometryLineRestraintKeys; }
            set { _GeometryLineRestraintKeys = value; }
        }

        [Browsable(false)]
        [Tipi.SavedToDb("dbo.ArchTrussKeys")]
        [Tipi.IndexDb(true)]
        [SerializeList("TrussKeys", false, false, 0, "TrussKey", true, false)]
        public List<int> TrussKeys
        {
            get { return _trussKeys; }
            set { _trussKeys = value; }
        }

        /// <summary>
        /// The base constructor runs first, then Init allocates the key arrays that NodeKey1,
        /// NodeKey2 and ToString index into.
        /// </summary>
        public Arch() : base()
        {
            Init();
        }

        private void Init()
        {
            // A new arch starts marked as modified and tagged with the Arch element type.
            IsGeometryModified = true;
            TypeElem = Tipi.ElementTypeEnum.Arch;
            _nodeKeys = new int[2];
            _groupObjectsKeys = new int[2];
        }

        
        /// <summary>
        /// Assigns fields directly, so none of the property setters run: no modified flag and no
        /// attribute refresh. SetAlignment is called last because Alignment reads _length and
        /// _thicknessBase, which must already hold the new values. ThicknessKey defaults to 0,
        /// which matches a constant thickness law.
        /// </summary>
        public void SetProperties(int MaterialKey, Vector3 nodo1, Vector3 nodo2, Tipi.FrameSectionAlignmentEnum AlignmentNode1
            , Tipi.FrameSectionAlignmentEnum AlignmentNode2, Tipi.ShapeArchEnum ShapeArch, float freccia, float Length
            , Tipi.ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey = 0)
        {
            _alignmentNode1 = AlignmentNode1;
            _alignmentNode2 = AlignmentNode2;
            _shapeArch = ShapeArch;
            _materialKey = MaterialKey;
            _freccia = freccia;
            _length = Length;
            _thicknessKey = ThicknessKey;
            _thicknessBase = ThicknessBase;
            _thicknessLaw = ThicknessLaw;
            SetAlignment(nodo1, nodo2);
        }

        /// <summary>
        /// Computes both end offsets, shifts the nodes by them and builds the alignment frame at
        /// the shifted first node. Node 1 uses sign 1 and node 2 uses -1, so a top or centered
        /// reference pushes the two ends in opposite dx directions.
        /// </summary>
        public void SetAlignment(Vector3 nodo1, Vector3 nodo2)
        {
            //ritorna assi di allineamento 
            Alignment(_alignmentNode1, ref _dxNode1, ref _dyNode1, 1);
            Alignment(_alignmentNode2, ref _dxNode2, ref _dyNode2, -1);

            Vector3 vect;
            // For computed modes the offsets are rotated into the global system through
            // ReferenceSystem before use. User offsets skip this and are added to the nodes as
            // entered.
            if (_alignmentNode1 != Tipi.FrameSectionAlignmentEnum.User)
            {
                vect = new Vector3(_dxNode1, _dyNode1, 0.0f);
                vect = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(vect);
                _dxNode1 = vect.X;
                _dyNode1 = vect.Y;
            }
            if (_alignmentNode2 != Tipi.FrameSectionAlignmentEnum.User)
            {
                vect = new Vector3(_dxNode2, _dyNode2, 0.0f);
                vect = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(vect);
                _dxNode2 = vect.X;
                _dyNode2 = vect.Y;
            }

            nodo1 += DuNode1();
            nodo2 += DuNode2();
            // A fresh frame object replaces the old one, so a caller holding the previous
            // ReferenceSystemAlignment keeps the stale frame.
            _referenceSystemAlignment = new ReferenceSystem();

            // e1 runs from shifted node 1 to shifted node 2 and must have nonzero length to
            // normalize. e3 is global Z, and e2 = Z × e1. For example, e1 = (1,0,0) gives e2 =
            // (0,1,0).
            Vector3 e1 = nodo2 - nodo1;
            e1.Normalize();
            Vector3 e3 = Vector3.UnitZ;
            Vector3 e2; e2 = Vector3.Cross(e3, e1);
            _referenceSystemAlignment.Set(e1, e2, e3, nodo1);
        }

        /// <summary>
        /// Copies node keys, rise, thickness law and values, material and layer only. Length,
        /// shape, alignments, offsets, truss settings, restraints and key lists are left as they
        /// are. The loop runs over the other arch's node count, so this arch's array must be at
        /// least as long.
        /// </summary>
        public void CopyFrom(Arch other)
        {
            for (int i = 0; i < other.NodeKeys.Length; i++)
            {
                _nodeKeys[i] = other.NodeKeys[i];
            }
            _freccia = other.Freccia;
            _thicknessLaw = other._thicknessLaw;
            _thicknessKey = other._thicknessKey;
            _thicknessBase = other._thicknessBase;
            _materialKey = other._materialKey;
            LayerKey = other.LayerKey;
        }

        /// <summary>
        /// ritorna gli assi di allineamento degli elementi finiti (quad) rispetto al baricentro
        /// della barra avente l'asse strutturale che congiunge il nodo 1 con il nodo 2
        /// </summary>
        /// <param name="Align"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="sign"></param>
        public void Alignment(Tipi.FrameSectionAlignmentEnum Align, ref float dx, ref float dy, int sign)
        {
            // The first switch sets the vertical offset dy from the vertical part of the mode:
            // free gives 0, centered gives -_length/2 and bottom gives +_length/2. With _length 6,
            // centered gives dy -3.
            switch (Align)
            {
                case Tipi.FrameSectionAlignmentEnum.TopReference_FreeHorizontalAlign:
                case Tipi.FrameSectionAlignmentEnum.Centered_FreeHorizontalAlign:
                case Tipi.FrameSectionAlignmentEnum.BottomReference_FreeHorizontalAlign:
                    dy = 0;
                    break;
                case Tipi.FrameSectionAlignmentEnum.TopReference_CenteredVerticalAlign:
                case Tipi.FrameSectionAlignmentEnum.Centered_VerticalAlign:
                case Tipi.FrameSectionAlignmentEnum.BottomReference_CenteredVerticalAlign:
                    dy = -_length / 2;
                    break;
                case Tipi.FrameSectionAlignmentEnum.TopReference_BottomVerticalAlign:
                case Tipi.FrameSectionAlignmentEnum.Centered_BottomVerticalAlign:
                case Tipi.FrameSectionAlignmentEnum.BottomReference_BottomVerticalAlign:
                    dy = _length / 2;
                    break;
                default:
                    break;
            }
            // The second switch sets dx from the reference part of the mode: top gives
            // sign·_thicknessBase, centered gives half of that and bottom gives 0. With
            // _thicknessBase 0.4 and sign -1, top reference gives dx -0.4. Modes not listed, such
            // as User, fall to default and leave dx and dy unchanged.
            switch (Align)
            {
                case Tipi.FrameSectionAlignmentEnum.TopReference_FreeHorizontalAlign:
                case Tipi.FrameSectionAlignmentEnum.TopReference_CenteredVerticalAlign:
                case Tipi.FrameSectionAlignmentEnum.TopReference_BottomVerticalAlign:
                    dx = sign * _thicknessBase;
                    break;
                case Tipi.FrameSectionAlignmentEnum.Centered_FreeHorizontalAlign:
                case Tipi.FrameSectionAlignmentEnum.Centered_VerticalAlign:
                case Tipi.FrameSectionAlignmentEnum.Centered_BottomVerticalAlign:
                    dx = sign * _thicknessBase / 2;
                    break;
                case Tipi.FrameSectionAlignmentEnum.BottomReference_FreeHorizontalAlign:
                case Tipi.FrameSectionAlignmentEnum.BottomReference_CenteredVerticalAlign:
                case Tipi.FrameSectionAlignmentEnum.BottomReference_BottomVerticalAlign:
                    dx = 0;
                    break;
                default:
                    break;
            }
        }

        public override string ToString()
        {
            // Indexes both node slots, so it relies on the two-slot array that Init allocates.
            return "Arco Id=" + Name + ", n1=" + _nodeKeys[0] + ", n2=" + _nodeKeys[1];
        }

        public override int[] GetNodeKeysList()
        {
            // Returns the internal array, so callers that modify it change this arch's node keys.
            return _nodeKeys;
        }

        public override List<int> GetQuadKeysList()
        {
            return _quadKeys;
        }

        public override List<int> GetVertexKeysList()
        {
            return _vertexKeys;
        }

        public override List<int> GetGeometryLineRestraintKeysList()
        {
            return _GeometryLineRestraintKeys;
        }
        
        public override List<int> GetTrussKeysList()
        {
            return _trussKeys;
        }

        public float HeightTopVaultLoad
        {
            get { return _heigthVaultLoad; }

            set
            {
                _heigthVaultLoad = value;
            }
        }

        public float HeightBotVaultLoad
        {
            // The vault load always starts at the base of the arch, so the bottom height is a
            // constant 0.
            get { return 0; }
        }

        public override float GetTopHeightVaultLoad()
        {
            // Same value as HeigthVaultLoad, returned through the element-level override.
            return _heigthVaultLoad;
        }

        public override float GetBotHeightVaultLoad()
        {
            // Defers to the Element implementation instead of the HeightBotVaultLoad property
            // above.
            return base.GetBotHeightVaultLoad();
        }

        public override float GetTopHeightVault()
        {
            // The crown top is the rise plus the key thickness. For example, Freccia 3 and
            // ThicknessKey 0.5 give 3.5. Under a constant law ThicknessKey is hidden and
            // ThicknessBase is added instead.
            return _freccia + ((_thicknessLaw == Tipi.ThicknessLawEnum.Constant) ? _thicknessBase : ThicknessKey);
        }

        public override int[] GetGroupObjectsKeysList()
        {
            return _groupObjectsKeys;
        }

        /// <summary>
        /// Resets each slot to 0 and keeps the two-slot array, so groupObjectsKey1 and
        /// groupObjectsKey2 stay valid to index.
        /// </summary>
        public override void DeleteGroupObjectsKeysList()
        {
            for (int i = 0; i < _groupObjectsKeys.Length; i++)
            {
                _groupObjectsKeys[i] = 0;
            }

        }
    }
}
