/*
 * Holds the data for one domical vault element: its node keys, its material, thickness and rise
 * settings, the pier and perimeter-arch sizes, the edge restraints and the keys of the quads,
 * vertices, line restraints and trusses built for it. The constructor calls Init, which allocates
 * the fixed-size arrays (8 node keys, 4 group keys, 4 restraint flags) that the indexed properties
 * read and write. Most geometry setters set IsGeometryModified. Some also call
 * OnChangedIsGeometryCustomized, InvokeGeometryCustomized or RefreshAttributeProperty, and
 * RefreshAttributeProperty shows, hides or locks dependent fields in the property grid from the
 * current state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable()]
    public class DomicalVault : Element
    {
        /// <summary>
        /// Sized to 8 by Init. NodeKey1 to NodeKey8 index straight into this array, so whatever
        /// array is assigned through NodeKeys must have at least as many slots as the highest
        /// accessor used.
        /// </summary>
        private int[] _nodeKeys = null;
        /// <summary>
        /// Four slots, cleared to zero by DeleteGroupObjectsKeysList rather than resized, and read
        /// and written slot by slot through the private groupObjectsKey1 to groupObjectsKey4
        /// properties.
        /// </summary>
        private int[] _groupObjectsKeys = null;
        /// <summary>
        /// The four key lists start empty rather than null, so their Get*List methods return a
        /// usable list on a new element.
        /// </summary>
        private List<int> _quadKeys = new List<int>();
        private List<int> _vertexKeys = new List<int>();
        private List<int> _GeometryLineRestraintKeys = new List<int>();
        private List<int> _trussKeys = new List<int>();
        private int _materialKey = 0;
        /// <summary>
        /// Starts at the enum's zero value. Whether it differs from ThicknessLawEnum.Constant
        /// decides whether ThicknessKey is browsable.
        /// </summary>
        private ThicknessLawEnum _thicknessLaw = 0;
        private float _thicknessKey = 0;
        private float _thicknessBase = 0;
        private float _quadLengthMax = 0;
        private int _quadNumMin1 = 0;
        private int _quadNumMin2 = 0;
        private float _freccia = 0;
        private bool _HasTruss = true;
        /// <summary>
        /// One flag per vault edge (indices 0 to 3 map to IsRestrained1 to IsRestrained4),
        /// allocated in Init and overwritten as a block whenever HasPiedritti is set.
        /// </summary>
        private bool[] _IsRestrained;
        private int _areaLoadTemplateKey = 0;
        private int _vaultLoadTemplateKey = 0;
        private float _heightTopVaultLoad = 0;
        private float _heightBotVaultLoad = 0;
        private bool _HasPiedritti = false;
        private float _piedrittiH = 0;
        private float _piedrittiThickness = 0;
        private float _Larco = 0;
        private float _l1 = 0;
        private float _l2 = 0;
        private float _d1 = 0;
        private float _d2 = 0;
        private int _materialSteelKey = 0;

        /// <summary>
        /// Recomputes the dynamic grid attributes from current state. ThicknessKey shows only for a
        /// non-constant law, the three quad settings stay read-only until IsGeometryCustomized is
        /// true, and the two pier sizes show only when HasPiedritti is true. Passing false updates
        /// the attributes without calling the base, which skips the base refresh.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            SetBrowsableAttribute("ThicknessKey", _thicknessLaw != ThicknessLawEnum.Constant);
            SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin1", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin2", !IsGeometryCustomized);
            SetBrowsableAttribute("PiedrittiT", _HasPiedritti);
            SetBrowsableAttribute("PiedrittiH", _HasPiedritti);

            // Only the base call is conditional. The attribute changes above are applied either
            // way.
            if (raisesTheEvent)
                base.RefreshAttributeProperty(true);
        }

        [Category("Material"), DisplayName("Material"), Description("Material"), ReadOnly(false), Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("MaterialKey")]
        public int MaterialKey { get { return _materialKey; } set { _materialKey = value; IsGeometryModified = true; } }

        [DisplayName("AreaLoad"), Description("Loadtemplate area applied"), ReadOnly(false), Browsable(false)]
        [Template(PurposeTypeEnum.AreaLoad, false)]
        [SavedToDb("dbo.DomicalVault")]
        public int AreaLoadTemplateKey { get { return _areaLoadTemplateKey; } set { _areaLoadTemplateKey = value; } }

        [DisplayName("VaultLoad"), Description("Loadtemplate vault applied"), ReadOnly(false), Browsable(false)]
        [Template(PurposeTypeEnum.VaultLoad, false)]
        [SavedToDb("dbo.DomicalVault")]
        public int VaultLoadTemplateKey { get { return _vaultLoadTemplateKey; } set { _vaultLoadTemplateKey = value; } }

        [DisplayName("HeightTopVaultLoad"), Description("Top height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("HeightTopVaultLoad")]
        public float HeightTopVaultLoad { get { return _heightTopVaultLoad; } set { _heightTopVaultLoad = value; OnRedraw(); } }

        [DisplayName("HeightBotVaultLoad"), Description("Bottom height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("HeightBotVaultLoad")]
        public float HeightBotVaultLoad { get { return _heightBotVaultLoad; } set { _heightBotVaultLoad = value; OnRedraw(); } }

        [Browsable(false)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Name("NodeKeys")]
        public int[] NodeKeys { get { return _nodeKeys; } set { _nodeKeys = value; } }

        [Browsable(false)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Name("GroupObjectsKeys")]
        public int[] GroupObjectsKeys { get { return _groupObjectsKeys; } set { _groupObjectsKeys = value; } }

        [Category("Geometry"), DisplayName("Node1"), Description("Tag identifier of Node1"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey1")]
        public int NodeKey1 { get { return _nodeKeys[0]; } set { _nodeKeys[0] = value; } }

        [Category("Geometry"), DisplayName("Node2"), Description("Tag identifier of Node2"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey2")]
        public int NodeKey2 { get { return _nodeKeys[1]; } set { _nodeKeys[1] = value; } }

        [Category("Geometry"), DisplayName("Node3"), Description("Tag identifier of Node3"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey3")]
        public int NodeKey3 { get { return _nodeKeys[2]; } set { _nodeKeys[2] = value; } }

        [Category("Geometry"), DisplayName("Node4"), Description("Tag identifier of Node4"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey4")]
        public int NodeKey4 { get { return _nodeKeys[3]; } set { _nodeKeys[3] = value; } }

        [Category("Geometry"), DisplayName("Node5"), Description("Tag identifier of Node5"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey5")]
        public int NodeKey5 { get { return _nodeKeys[4]; } set { _nodeKeys[4] = value; } }

        [Category("Geometry"), DisplayName("Node6"), Description("Tag identifier of Node6"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey6")]
        public int NodeKey6 { get { return _nodeKeys[5]; } set { _nodeKeys[5] = value; } }

        [Category("Geometry"), DisplayName("Node7"), Description("Tag identifier of Node7"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey7")]
        public int NodeKey7 { get { return _nodeKeys[6]; } set { _nodeKeys[6] = value; } }

        [Category("Geometry"), DisplayName("Node8"), Description("Tag identifier of Node8"), ReadOnly(true), Browsable(false)]
        [TeltaZo.Serialize("NodeKey8")]
        public int NodeKey8 { get { return _nodeKeys[7]; } set { _nodeKeys[7] = value; } }

        [Category("Geometry"), DisplayName("ThicknessLaw"), Description("Law variation of thickness"), ReadOnly(false), Browsable(false)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("ThicknessLaw")]
        public ThicknessLawEnum ThicknessLaw { get { return _thicknessLaw; } set { _thicknessLaw = value; IsGeometryModified = true; RefreshAttributeProperty(true); OnChangedIsGeometryCustomized(); } }

        [Category("Geometry"), DisplayName("ThicknessKey"), Description("Thickness at key section"), ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("ThicknessKey")]
        public float ThicknessKey { get { return _thicknessKey; } set { _thicknessKey = value; IsGeometryModified = true; OnChangedIsGeometryCustomized(); } }

        [Category("Geometry"), DisplayName("ThicknessBase"), Description("Thickness at base section"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("ThicknessBase")]
        public float ThicknessBase { get { return _thicknessBase; } set { _thicknessBase = value; IsGeometryModified = true; OnChangedIsGeometryCustomized(); } }

        [Category("Geometry"), DisplayName("L1"), Description("Width of base vault in direction e1"), ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("L1")]
        public float L1 { get { return _l1; } set { _l1 = value; } }

        [Category("Geometry"), DisplayName("L2"), Description("Width of base vault in e2 direction"), ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("L2")]
        public float L2 { get { return _l2; } set { _l2 = value; } }

        [Category("Geometry"), DisplayName("D1"), Description("Width of base section vault in e1 direction"), ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("D1")]
        public float D1 { get { return _d1; } set { _d1 = value; } }

        [Category("Geometry"), DisplayName("D2"), Description("Width of base section vault in e2 direction"), ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("D2")]
        public float D2 { get { return _d2; } set { _d2 = value; } }

        [Category("Geometry"), DisplayName("La"), Description("Width of perimetral archs"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("Larco")]
        public float Larco { get { return _Larco; } set { _Larco = value; IsGeometryModified = true; } }

        [Category("Geometry"), DisplayName("Rise"), Description("Rise at center point of the cross vault "), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("Freccia")]
        public float Freccia { get { return _freccia; } set { _freccia = value; IsGeometryModified = true; OnChangedIsGeometryCustomized(); } }

        [Category("Truss"),DisplayName("Truss elements on each side"), Description("Cross vault is on piers"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("HasTruss")]
        public bool HasTruss { get { return _HasTruss; } set { _HasTruss = value;} }

        [Category("Truss"), DisplayName("Material"), Description("Material"), ReadOnly(false), Browsable(true)]
        [Template(PurposeTypeEnum.SteelMaterial, false)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("MaterialSteelKey")]
        public int MaterialSteelKey { get { return _materialSteelKey; } set { _materialSteelKey = value; IsGeometryModified = true; RefreshAttributeProperty(true); } }

        [Category("Geometry"), DisplayName("HasPiers"), Description("Cross vault is on piers"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("HasPiedritti")]
        public bool HasPiedritti { get { return _HasPiedritti; } set { _HasPiedritti = value; for (int i = 0; i < 4; i++) { _IsRestrained[i] = !_HasPiedritti; } RefreshAttributeProperty(true); IsGeometryModified = true; } }

        [Category("Geometry"), DisplayName("Ti"), Description("Thickness of piers"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("PiedrittiT")]
        public float PiedrittiT { get { if (_piedrittiThickness <= 0) { _piedrittiThickness = 30; } return _piedrittiThickness; } set { _piedrittiThickness = value; if (_piedrittiThickness <= 0) { _piedrittiThickness = 30; } IsGeometryModified = true; } }

        [Category("Geometry"), DisplayName("Hi"), Description("Height of piers"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("PiedrittiH")]
        public float PiedrittiH { get { if (_piedrittiH <= 0) { _piedrittiH = 300; } return _piedrittiH; } set { _piedrittiH = value; if (_piedrittiH <= 0) { _piedrittiH = 300; } IsGeometryModified = true; } }

        [Browsable(false)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Name("IsRestrained")]
        public bool[] IsRestrained { get { return _IsRestrained; } set { _IsRestrained = value; } }

        [Category("Restraint"), DisplayName("Edge1"), Description("If checked vault is restrained on edge 1"), ReadOnly(false), Browsable(true)]
        [TeltaZo.Serialize("IsRestrained1")]
        public bool IsRestrained1 { get { return _IsRestrained[0]; } set { _IsRestrained[0] = value; IsGeometryModified = true; } }

        [Category("Restraint"), DisplayName("Edge2"), Description("If checked vault is restrained on edge 2"), ReadOnly(false), Browsable(true)]
        [TeltaZo.Serialize("IsRestrained2")]
        public bool IsRestrained2 { get { return _IsRestrained[1]; } set { _IsRestrained[1] = value; IsGeometryModified = true; } }

        [Category("Restraint"), DisplayName("Edge3"), Description("If checked vault is restrained on edge 3"), ReadOnly(false), Browsable(true)]
        [TeltaZo.Serialize("IsRestrained3")]
        public bool IsRestrained3 { get { return _IsRestrained[2]; } set { _IsRestrained[2] = value; IsGeometryModified = true; } }

        [Category("Restraint"), DisplayName("Edge4"), Description("If checked vault is restrained on edge 4"), ReadOnly(false), Browsable(true)]
        [TeltaZo.Serialize("IsRestrained4")]
        public bool IsRestrained4 { get { return _IsRestrained[3]; } set { _IsRestrained[3] = value; IsGeometryModified = true; } }

        [Category("Advanced"), DisplayName("QuadLengthMax"), Description("Max length of quads"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("QuadLengthMax")]
        public float QuadLengthMax { get { return _quadLengthMax; } set { _quadLengthMax = value; IsGeometryModified = true; InvokeGeometryCustomized(); } }

        [Category("Advanced"), DisplayName("QuadNumMin1"), Description("Number of quads in local direction e1"), ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("QuadNumMin1")]
        public int QuadNumMin1 { get { return _quadNumMin1; } set { _quadNumMin1 = value; IsGeometryModified = true; InvokeGeometryCustomized(); } }

        [Category("Advanced"), DisplayName("QuadNumMin2"), Description("Number of quads in local direction e2"), ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [SavedToDb("dbo.DomicalVault")]
        [TeltaZo.Serialize("QuadNumMin2")]
        public int QuadNumMin2 { get { return _quadNumMin2; } set { _quadNumMin2 = value; IsGeometryModified = true; InvokeGeometryCustomized(); } }

        [Browsable(false)]
        [SavedToDb("dbo.DomicalVaultQuadKeys"), IndexDb(true)]
        [TeltaZo.SerializeList("QuadKeys", false, false, 0, "QuadKey", false, false)]
        public List<int> QuadKeys { get { return _quadKeys; } set { _quadKeys = value; } }

        [Browsable(false)]
        [SavedToDb("dbo.DomicalVaultVertexKeys"), IndexDb(true)]
        [TeltaZo.SerializeList("VertexKeys", false, false, 0, "VertexKey", false, false)]
        public List<int> VertexKeys { get { return _vertexKeys; } set { _vertexKeys = value; } }

        [Browsable(false)]
        [SavedToDb("dbo.DomicalVaultRestraintKeys"), IndexDb(true)]
        [TeltaZo.SerializeList("GeometryLineRestraintKeys", false, false, 0, "GeometryLineRestraintKey", false, false)]
        public List<int> GeometryLineRestraintKeys { get { return _GeometryLineRestraintKeys; } set { _GeometryLineRestraintKeys = value; } }

        [Browsable(false)]
        [SavedToDb("dbo.DomicalVaultTrussKeys"), IndexDb(true)]
        [TeltaZo.SerializeList("TrussKeys", false, false, 0, "TrussKey", false, false)]
        public List<int> TrussKeys { get { return _trussKeys; } set { _trussKeys = value; } }

        /// <summary>
        /// All state setup is in Init, so both construction paths get the arrays allocated before
        /// any accessor is used.
        /// </summary>
        public DomicalVault()
        {
            Init();
        }

        private void Init()
        {
            // A new element starts flagged as modified.
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.DomicalVault;
            _nodeKeys = new int[8];
            _groupObjectsKeys = new int[4];
            _IsRestrained = new bool[4];
            // These defaults match the fallbacks in the PiedrittiH and PiedrittiT accessors.
            _piedrittiH = 300;
            _piedrittiThickness = 30;
        }

        /// <summary>
        /// Copies node keys and the mesh, thickness, rise, material and layer settings from another
        /// vault into this one. It writes the fields directly, so none of the setters' side effects
        /// (modified flag, refresh, customization events) run. Pier, restraint, arch, load and
        /// key-list data are not copied. The loop walks the parent's array length, so it requires
        /// this instance's node array to be at least as long (8 after Init).
        /// </summary>
        public void CopyFrom(DomicalVault parent)
        {
            for (int i = 0; i < parent.NodeKeys.Length; i++)
            {
                _nodeKeys[i] = parent.NodeKeys[i];
            }

            _freccia = parent.Freccia;
            _quadLengthMax = parent.QuadLengthMax;
            _quadNumMin1 = parent.QuadNumMin1;
            _quadNumMin2 = parent.QuadNumMin2;
            _thicknessBase = parent.ThicknessBase;
            _thicknessKey = parent.ThicknessKey;
            _thicknessLaw = parent.ThicknessLaw;
            _materialKey = parent.MaterialKey;
            LayerKey = parent.LayerKey;
        }

        public override string ToString()
        {
            // Prints only the first four of the eight node keys, for example "Id=V1, n1=10, n2=11,
            // n3=12, n4=13".
            return "Id=" + this.Name + ", n1=" + _nodeKeys[0] + ", n2=" + _nodeKeys[1] + ", n3=" + _nodeKeys[2] + ", n4=" + _nodeKeys[3];
        }

        public override int[] GetNodeKeysList()
        {
            // Returns the live array, not a copy. Writes through it change this element's node
            // keys.
            return _nodeKeys;
        }

        public override List<int> GetQuadKeysList(){
            return _quadKeys;}

        public override List<int> GetVertexKeysList(){
            return _vertexKeys;}

        public override List<int> GetGeometryLineRestraintKeysList()
        {
            return _GeometryLineRestraintKeys;}

        public override List<int> GetTrussKeysList(){
            return _trussKeys;}

        public override float GetTopHeightVault()
        {
            // Top of the vault as rise plus key thickness. For example, Freccia 120 and
            // ThicknessKey 12 give 132.
            return this.Freccia + this.ThicknessKey;
        }

        public override float GetTopHeightVaultLoad()
        {
            // Returns the stored field as is, with no fallback or validation beyond the grid's
            // PositiveOrZero attribute.
            return _heightTopVaultLoad;
        }

        public override float GetBotHeightVaultLoad()
        {
            return _heightBotVaultLoad;
        }

        public override int[] GetGroupObjectsKeysList()
        {
            // Returns the live four-slot array that the groupObjectsKey accessors also index.
            return _groupObjectsKeys;
        }

        /// <summary>
        /// Clears by zeroing each slot in place instead of replacing the array. Holders of the
        /// array returned by GetGroupObjectsKeysList therefore see the zeros, and the length stays
        /// 4.
        /// </summary>
        public override void DeleteGroupObjectsKeysList()
        {
            for (int i = 0; i < _groupObjectsKeys.Length; i++)
            {
                _groupObjectsKeys[i] = 0;
            }
            return;
        }

        /// <summary>
        /// These four private accessors give each group key slot its own TeltaZo serialized name.
        /// Like the NodeKey accessors, they index the array directly.
        /// </summary>
        [TeltaZo.Serialize("GroupObjectsKey1")]
        private int groupObjectsKey1 { get => _groupObjectsKeys[0]; set => _groupObjectsKeys[0] = value; }
        [TeltaZo.Serialize("GroupObjectsKey2")]
        private int groupObjectsKey2 { get => _groupObjectsKeys[1]; set => _groupObjectsKeys[1] = value; }
        [TeltaZo.Serialize("GroupObjectsKey3")]
        private int groupObjectsKey3 { get => _groupObjectsKeys[2]; set => _groupObjectsKeys[2] = value; }
        [TeltaZo.Serialize("GroupObjectsKey4")]
        private int groupObjectsKey4 { get => _groupObjectsKeys[3]; set => _groupObjectsKeys[3] = value; }
    }
}
