/*
 * Holds the input data of a cloister vault element: four corner node keys, material and load
 * template keys, a thickness law with its thicknesses, the rise, optional piers, mesh settings,
 * and key lists saved to their own tables. Most geometric setters store the value, set
 * IsGeometryModified and call a base notification, while the two load heights call OnRedraw
 * instead. Attributes on each property control how it is shown in the grid, how it is saved to the
 * database and how it is serialized. RefreshAttributeProperty changes some of these attributes at
 * run time, based on ThicknessLaw and IsGeometryCustomized. The Get... overrides return the same
 * arrays and lists that the properties expose, so callers share that state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.ComponentModel;
using System.Windows;
using UtilityLibrary.Tipi;
using UtilityLibrary;
using MatrixManager;
using System.Windows.Forms;
using TeltaZo;

namespace Objects
{
    /// <summary>
    /// Serializable allows .NET binary serialization; every field declared in this class is a
    /// primitive, an enum, an array or a List&lt;int&gt;.
    /// </summary>
    [Serializable]
    public class CloisterVault : Element
    {
        /// <summary>
        /// Corner node keys, indexed 0 to 3 and exposed one at a time as NodeKey1 to NodeKey4;
        /// those properties and ToString index straight into this array, so it must keep at least
        /// four entries.
        /// </summary>
        private int[] _nodeKeys = new int[4];
        /// <summary>
        /// Four group keys, read and written one at a time through GroupObjectsKey1 to
        /// GroupObjectsKey4; DeleteGroupObjectsKeysList zeroes them in place.
        /// </summary>
        private int[] _groupObjectsKeys = new int[4];

        /// <summary>
        /// Both material keys set IsGeometryModified in their setters, as the geometric properties
        /// do.
        /// </summary>
        private int _materialKey;
        private int _materialVaultKey;

        /// <summary>
        /// Selects which thickness sets the vault top: under Constant, GetTopHeightVault adds
        /// _thicknessBase, and RefreshAttributeProperty hides ThicknessKey.
        /// </summary>
        private ThicknessLawEnum _thicknessLaw;
        private float _thicknessKey;
        private float _thicknessBase;

        /// <summary>
        /// Mesh settings; RefreshAttributeProperty makes all three read-only while
        /// IsGeometryCustomized is false.
        /// </summary>
        private float _quadLengthMax;
        private int _quadNumMin1;
        private int _quadNumMin2;

        /// <summary>
        /// Rise of the vault, exposed as Freccia with the display name Rise; GetTopHeightVault adds
        /// the selected thickness to it.
        /// </summary>
        private float _freccia;
        
        /// <summary>
        /// Load template keys and load heights; the heights come back unchanged from
        /// GetTopHeightVaultLoad and GetBotHeightVaultLoad.
        /// </summary>
        private int _areaLoadTemplateKey;
        private int _vaultLoadTemplateKey;
        private float _heightTopVaultLoad;
        private float _heightBotVaultLoad;

        /// <summary>
        /// Key lists saved one row per entry to separate tables through the attributes on QuadKeys,
        /// VertexKeys and GeometryLineRestraintKeys.
        /// </summary>
        private List<int> _quadKeys = new List<int>();
        private List<int> _vertexKeys = new List<int>();
        private List<int> _geometryLineRestraintKeys = new List<int>();

        /// <summary>
        /// Four flags, read and written one at a time through IsRestrained1 to IsRestrained4.
        /// </summary>
        private bool[] _isRestrained = new bool[4];

        /// <summary>
        /// Pier data; its setters set IsGeometryModified but make no customization call, unlike the
        /// rise and thickness setters.
        /// </summary>
        private bool _HasPiedritti;
        private float _piedrittiH;
        private float _piedrittiThickness;

        /// <summary>
        /// base() runs first; Init then sets the element type and replaces two of the arrays, so
        /// its values are the ones the new instance keeps.
        /// </summary>
        public CloisterVault()
            : base()
        {
            Init();
        }
          
        #region "User methods"

         /// <summary>
         /// Init replaces _nodeKeys and _isRestrained with fresh zeroed four-entry arrays;
         /// _groupObjectsKeys and the three key lists keep the objects from their field
         /// initializers.
         /// </summary>
         private void Init()
        {
            IsGeometryModified = true;

            // TypeElem is assigned after the base constructor has run, so the instance always ends
            // up tagged as CloisterVault.
            TypeElem = ElementTypeEnum.CloisterVault;

            _nodeKeys = new int[4];
            _isRestrained = new bool[4];
        }

        /// <summary>
        /// Copies node keys, mesh settings, thickness values, thickness law, material and layer
        /// from a DomicalVault. Rise, piers, restraints, load data, group keys, MaterialVaultKey
        /// and the key lists are left unchanged. The fields are written directly, so none of the
        /// setters' flags or notifications run; the caller must set IsGeometryModified or refresh
        /// attributes itself if it needs to.
        /// </summary>
        public void CopyFrom(DomicalVault parent)
        {
            // Copies value by value into this vault's own array instead of taking the parent's
            // array, so later edits to either array do not affect the other.
            for (int i = 0; i < parent.NodeKeys.Length; i++)
                _nodeKeys[i] = parent.NodeKeys[i]; 

            _quadLengthMax = parent.QuadLengthMax;

            _quadNumMin1 = parent.QuadNumMin1;

            _quadNumMin2 = parent.QuadNumMin2;

            _thicknessBase = parent.ThicknessBase;

            _thicknessKey = parent.ThicknessKey;

            _thicknessLaw = parent.ThicknessLaw;

            _materialKey = parent.MaterialKey;

            // LayerKey is assigned through the base property, unlike the fields above it.
            LayerKey = parent.LayerKey;
        }

        /// <summary>
        /// Sets grid attributes from the current state. For example, with ThicknessLaw Constant,
        /// ThicknessKey is hidden, and with IsGeometryCustomized false, QuadLengthMax, QuadNumMin1
        /// and QuadNumMin2 become read-only. Passing raisesTheEvent false skips the base call and
        /// only updates these four attributes.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            SetBrowsableAttribute("ThicknessKey", ThicknessLaw != ThicknessLawEnum.Constant);
            SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin1", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin2", !IsGeometryCustomized);
            if (raisesTheEvent)
                base.RefreshAttributeProperty(true);
        }

        /// <summary>
        /// Example: with Name "V1" and node keys 10, 11, 12, 13, it returns "Id=V1, n1=10, n2=11,
        /// n3=12, n4=13".
        /// </summary>
        public override string ToString()
        {
            return "Id=" + Name +
                ", n1=" + _nodeKeys[0].ToString() +
                ", n2=" + _nodeKeys[1].ToString() +
                ", n3=" + _nodeKeys[2].ToString() +
                ", n4=" + _nodeKeys[3].ToString();
        }

        /// <summary>
        /// Returns the live array, not a copy, so writing into it also changes NodeKey1 to
        /// NodeKey4.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            return _nodeKeys;
        }

        /// <summary>
        /// Returns the list by reference, as with the node keys, so adding to or clearing it
        /// changes QuadKeys.
        /// </summary>
        public override List<int> GetQuadKeysList()
        {
            return _quadKeys;
        }

        /// <summary>
        /// Same shared list as VertexKeys.
        /// </summary>
        public override List<int> GetVertexKeysList()
        {
            return _vertexKeys;
        }

        /// <summary>
        /// Same shared list as GeometryLineRestraintKeys.
        /// </summary>
        public override List<int> GetGeometryLineRestraintKeysList()
        {
            return _geometryLineRestraintKeys;
        }

        /// <summary>
        /// Top of the vault is the rise plus the key thickness, e.g. Freccia 2.0 and ThicknessKey
        /// 0.3 give 2.3. Under the constant law, where ThicknessKey is hidden in the grid,
        /// ThicknessBase is added instead.
        /// </summary>
        public override float GetTopHeightVault()
        {
            return _freccia + (ThicknessLaw == ThicknessLawEnum.Constant ? ThicknessBase : ThicknessKey);
        }

        /// <summary>
        /// Returns the stored height as set; nothing here derives it from Freccia or the
        /// thicknesses.
        /// </summary>
        public override float GetTopHeightVaultLoad()
        {
            return _heightTopVaultLoad;
        }

        public override float GetBotHeightVaultLoad()
        {
            return _heightBotVaultLoad;
        }

        /// <summary>
        /// Returns the live array, which GroupObjectsKey1 to GroupObjectsKey4 also read and write.
        /// </summary>
        public override int[] GetGroupObjectsKeysList()
        {
            return _groupObjectsKeys;
        }

        /// <summary>
        /// Zeroes entries in place instead of allocating a new array, so an array already handed
        /// out by GetGroupObjectsKeysList sees the change; for example, {5, 6, 7, 8} becomes {0, 0,
        /// 0, 0}.
        /// </summary>
        public override void DeleteGroupObjectsKeysList()
        {
            for (int i = 0; i < _groupObjectsKeys.Length; i++)
                _groupObjectsKeys[i] = 0;
        }

        #endregion "User methods"

        #region "User attribute"

        /// <summary>
        /// The Template attribute ties this key to the MasonryMaterial purpose; the setter also
        /// sets IsGeometryModified.
        /// </summary>
        [System.ComponentModel.Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("MaterialKey")]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        public int MaterialKey
        {
            get { return _materialKey; }
            set
            {
                _materialKey = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// A second masonry-material key with the same grid label as MaterialKey, stored separately
        /// in _materialVaultKey.
        /// </summary>
        [System.ComponentModel.Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("MaterialVaultKey")]
        [Template(PurposeTypeEnum.MasonryMaterial, false)]
        public int MaterialVaultKey
        {
            get { return _materialVaultKey; }
            set
            {
                _materialVaultKey = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Hidden in the grid; the setter only stores the key, with no modified flag or redraw.
        /// </summary>
        [DisplayName("AreaLoad")]
        [Description("Loadtemplate area applied")]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("AreaLoadTemplateKey")]
        [Template(PurposeTypeEnum.AreaLoad, false)]
        public int AreaLoadTemplateKey
        {
            get { return _areaLoadTemplateKey; }
            set
            {
                _areaLoadTemplateKey = value;
            }
        }

        /// <summary>
        /// Like AreaLoadTemplateKey, but with the VaultLoad template purpose; the setter only
        /// stores the value.
        /// </summary>
        [DisplayName("VaultLoad")]
        [Description("Loadtemplate vault applied")]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("VaultLoadTemplateKey")]
        [Template(PurposeTypeEnum.VaultLoad, false)]
        public int VaultLoadTemplateKey
        {
            get { return _vaultLoadTemplateKey; }
            set
            {
                _vaultLoadTemplateKey = value;
            }
        }

        /// <summary>
        /// The setter calls OnRedraw and leaves IsGeometryModified as it is, so a change here
        /// triggers a redraw without marking the geometry as modified.
        /// </summary>
        [DisplayName("HeightTopVaultLoad")]
        [Description("Top height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("HeightTopVaultLoad")]
        public float HeightTopVaultLoad
        {
            get { return _heightTopVaultLoad; }
            set
            {
                _heightTopVaultLoad = value;
                OnRedraw();
            }
        }

        /// <summary>
        /// Same pattern as HeightTopVaultLoad: the value is stored, then OnRedraw is called.
        /// </summary>
        [DisplayName("HeightBotVaultLoad")]
        [Description("Bottom height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("HeightBotVaultLoad")]
        public float HeightBotVaultLoad
        {
            get { return _heightBotVaultLoad; }
            set
            {
                _heightBotVaultLoad = value;
                OnRedraw();
            }
        }

        /// <summary>
        /// Whole-array property used for database saving; the setter replaces the array that
        /// NodeKey1 to NodeKey4 index into, so the new array needs at least four entries.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Name("GroupObjectsKeys")]
        public int[] GroupObjectsKeys
        {
            get { return _groupObjectsKeys; }
            set { _groupObjectsKeys = value; }
        }

        /// <summary>
        /// Read-only grid view of entry 0; it is serialized under its own name, while the database
        /// receives the whole array through NodeKeys.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Serialize("NodeKey1")]        
        public int NodeKey1
        {
            get { return _nodeKeys[0]; }
            set { _nodeKeys[0] = value; }
        }


        [System.ComponentModel.Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Serialize("NodeKey2")]        
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [DisplayName("Node3")]
        [Description("Tag identifier of Node3")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Serialize("NodeKey3")]
        public int NodeKey3
        {
            get { return _nodeKeys[2]; }
            set { _nodeKeys[2] = value; }
        }

        [System.ComponentModel.Category("Geometry")]
        [DisplayName("Node4")]
        [Description("Tag identifier of Node4")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Serialize("NodeKey4")]
        public int NodeKey4
        {
            get { return _nodeKeys[3]; }
            set { _nodeKeys[3] = value; }
        }
        

        /// <summary>
        /// Hidden in the grid, but its setter controls whether ThicknessKey is shown.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("ThicknessLaw")]
        [Description("Law variation of thickness")]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("ThicknessLaw")]
        public ThicknessLawEnum ThicknessLaw
        {
            get { return _thicknessLaw; }
            set
            {
                // The field is written before RefreshAttributeProperty runs, so the refresh reads
                // the new law when it decides ThicknessKey's visibility.
                _thicknessLaw = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
                // This is the same base notification that the thickness and rise setters use.
                OnChangedIsGeometryCustomized();
            }
        }

        /// <summary>
        /// Browsable false is only the starting state; RefreshAttributeProperty shows the property
        /// whenever ThicknessLaw is not Constant.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("ThicknessKey")]
        [Description("Thickness at key section")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("ThicknessKey")]
        public float ThicknessKey
        {
            get { return _thicknessKey; }
            set
            {
                _thicknessKey = value;
                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }

        /// <summary>
        /// Always browsable; under the Constant law it is the thickness that GetTopHeightVault adds
        /// to the rise.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("ThicknessBase")]
        [Description("Thickness at base section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("ThicknessBase")]
        public float ThicknessBase
        {
            get { return _thicknessBase; }
            set
            {
                _thicknessBase = value;
                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }
        
        /// <summary>
        /// Serialized as Freccia but shown in the grid as Rise.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("Rise")]
        [Description("Rise at center point of the cross vault ")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("Freccia")]
        public float Freccia
        {
            get { return _freccia; }
            set
            {
                _freccia = value;
                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }

        /// <summary>
        /// Pier flag; a change sets IsGeometryModified and makes no customization call.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("HasPiers")]
        [Description("Cross vault is on piers")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("HasPiedritti")]
        public bool HasPiedritti
        {
            get { return _HasPiedritti; }
            set
            {
                _HasPiedritti = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Shown as Ti, serialized as PiedrittiT, stored in _piedrittiThickness.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("Ti")]
        [Description("Thickness of piers")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("PiedrittiT")]
        public float PiedrittiT
        {
            get { return _piedrittiThickness; }
            set
            {
                _piedrittiThickness = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Shown as Hi, serialized as PiedrittiH, stored in _piedrittiH.
        /// </summary>
        [System.ComponentModel.Category("Geometry")]
        [DisplayName("Hi")]
        [Description("Height of piers")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("PiedrittiH")]
        public float PiedrittiH
        {
            get { return _piedrittiH; }
            set
            {
                _piedrittiH = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Whole-array property for database saving; IsRestrained1 to IsRestrained4 index into
        /// whatever array is assigned here.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Name("IsRestrained")]
        public bool[] IsRestrained
        {
            get { return _isRestrained; }
            set { _isRestrained = value; }
        }

        /// <summary>
        /// Editable at first, but RefreshAttributeProperty makes it read-only while
        /// IsGeometryCustomized is false; its setter makes no customization call.
        /// </summary>
        [System.ComponentModel.Category("Advanced")]
        [DisplayName("QuadLengthMax")]
        [Description("Max length of quads")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.CloisterVault")]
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
        /// Starts hidden in the grid; RefreshAttributeProperty changes only its read-only state,
        /// not its visibility.
        /// </summary>
        [System.ComponentModel.Category("Advanced")]
        [DisplayName("QuadNumMin1")]
        [Description("Number of quads in local direction e1")]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("QuadNumMin1")]
        public int QuadNumMin1
        {
            get { return _quadNumMin1; }
            set
            {
                _quadNumMin1 = value;
                IsGeometryModified = true;
                // Calls InvokeGeometryCustomized, a different base call from the
                // OnChangedIsGeometryCustomized used by the thickness and rise setters.
                InvokeGeometryCustomized();
            }
        }

        [System.ComponentModel.Category("Advanced")]
        [DisplayName("QuadNumMin2")]
        [Description("Number of quads in local direction e2")]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositiveOrZero)]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVault")]
        [Serialize("QuadNumMin2")]
        public int QuadNumMin2
        {
            get { return _quadNumMin2; }
            set
            {
                _quadNumMin2 = value;
                IsGeometryModified = true;
                InvokeGeometryCustomized();
            }
        }

        /// <summary>
        /// Saved to its own indexed table with one QuadKey row per entry; the setter swaps in a new
        /// list, so a list obtained earlier from GetQuadKeysList no longer tracks this vault.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVaultQuadKeys")]
        [IndexDb(true)]
        [SerializeList("QuadKeys", false, false, 0, "Row", false, false, rowName = "QuadKey")]
        public List<int> QuadKeys
        {
            get { return _quadKeys; }
            set { _quadKeys = value; }
        }

        /// <summary>
        /// Same storage scheme as QuadKeys, with one VertexKey row per entry.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVaultVertexKeys")]
        [IndexDb(true)]
        [SerializeList("VertexKeys", false, false, 0, "Row", false, false, rowName = "VertexKey")]
        public List<int> VertexKeys
        {
            get { return _vertexKeys; }
            set { _vertexKeys = value; }
        }

        /// <summary>
        /// Same storage scheme as QuadKeys, with one GeometryLineRestraintKey row per entry.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.CloisterVaultRestraintKeys")]
        [IndexDb(true)]
        [SerializeList("GeometryLineRestraintKeys", false, false, 0, "Row", false, false, rowName = "GeometryLineRestraintKey")]
        public List<int> GeometryLineRestraintKeys
        {
            get { return _geometryLineRestraintKeys; }
            set { _geometryLineRestraintKeys = value; }
        }

        /// <summary>
        /// Per-entry serialization of _groupObjectsKeys; GroupObjectsKeys carries the whole array
        /// to the database.
        /// </summary>
        [Serialize("GroupObjectsKey1")]
        public int GroupObjectsKey1
        {
            get { return _groupObjectsKeys[0]; }
            set { _groupObjectsKeys[0] = value; }
        }

        [Serialize("GroupObjectsKey2")]
        public int GroupObjectsKey2
        {
            get { return _groupObjectsKeys[1]; }
            set { _groupObjectsKeys[1] = value; }
        }

        [Serialize("GroupObjectsKey3")]
        public int GroupObjectsKey3
        {
            get { return _groupObjectsKeys[2]; }
            set { _groupObjectsKeys[2] = value; }
        }

        [Serialize("GroupObjectsKey4")]
        public int GroupObjectsKey4
        {
            get { return _groupObjectsKeys[3]; }
            set { _groupObjectsKeys[3] = value; }
        }

        /// <summary>
        /// Per-entry serialization of _isRestrained; IsRestrained carries the whole array to the
        /// database.
        /// </summary>
        [Serialize("IsRestrained1")]
        public bool IsRestrained1
        {
            get { return _isRestrained[0]; }
            set { _isRestrained[0] = value; }
        }

        [Serialize("IsRestrained2")]
        public bool IsRestrained2
        {
            get { return _isRestrained[1]; }
            set { _isRestrained[1] = value; }
        }

        [Serialize("IsRestrained3")]
        public bool IsRestrained3
        {
            get { return _isRestrained[2]; }
            set { _isRestrained[2] = value; }
        }

        [Serialize("IsRestrained4")]
        public bool IsRestrained4
        {
            get { return _isRestrained[3]; }
            set { _isRestrained[3] = value; }
        }

        #endregion  "User attribute"

    }
}
