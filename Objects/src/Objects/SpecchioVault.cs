using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using UtilityLibrary.Tipi;
using TeltaZo;

namespace Objects
{
    /// <summary>
    /// Volta a specchio
    /// </summary>
    [Serializable]
    public class SpecchioVault : Element
    {
        /// <summary>
        /// Exactly four corner nodes. NodeKey1..NodeKey4, ToString and CopyFrom index this array
        /// directly, so an array shorter than four set through NodeKeys makes them throw
        /// IndexOutOfRangeException.
        /// </summary>
        private int[] _nodeKeys = new int[4];
        private int _materialKey;
        private int _materialVaultKey;
        /// <summary>
        /// One group per corner node, in the same order as _nodeKeys. It keeps the same fixed
        /// length of four that GroupObjectsKey1..4 rely on.
        /// </summary>
        private int[] _groupObjectsKeys = new int[4];
        private ThicknessLawEnum _thicknessLaw;
        private float _thicknessKey;
        private float _thicknessBase;
        private float _quadLengthMax;
        private int _quadNumMin1;
        private int _quadNumMin2;
        private List<int> _quadKeys = new List<int>();
        private List<int> _vertexKeys = new List<int>();
        private List<int> _GeometryLineRestraintKeys = new List<int>();
        private float _freccia;
        private float _dR;
        private float _Alfa;
        private bool _HasPiedritti;
        private float _piedrittiH;
        private float _piedrittiThickness;
        /// <summary>
        /// One flag per corner, read by IsRestrained1..4 by position. Its length must stay four.
        /// </summary>
        private bool[] _isRestrained = new bool[4];
        private int _areaLoadTemplateKey;
        private int _vaultLoadTemplateKey;
        private float _heightTopVaultLoad;
        private float _heightBotVaultLoad;

        /// <summary>
        /// Updates the property grid attributes from the current state. ThicknessKey is shown only
        /// when a thickness law other than the enum default is chosen. Mesh settings stay editable
        /// only when the geometry is customized.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // Spessore uniforme
            SetBrowsableAttribute("ThicknessKey", (_thicknessLaw != default(ThicknessLawEnum)));
            
            // Geometria propria
            SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin1", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin2", !IsGeometryCustomized);

            // Callers that refresh several elements can pass false so the base notification is
            // raised once by them rather than per element.
            if (raisesTheEvent) base.RefreshAttributeProperty();
        }

        #region Proprietà

        /// <summary>
        /// Chiave materiale muratura
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("MaterialKey", DefaultValue = null)]
        public int MaterialKey
        {
            get { return _materialKey; }
            set
            {
                _materialKey = value;
                // Material changes also set the geometry flag, so anything regenerated from this
                // element sees the new material.
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Chiave materiale riempimento
        /// </summary>
        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial)]
	    [SavedToDb("dbo.SpecchioVault")]
        [Serialize("MaterialVaultKey", DefaultValue = null)]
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
        /// Set di gruppi di oggetti associati ai nodi delle volta.
        /// I quattro gruppi di oggetti corrispondono biunivocamente a altrettanti nodi.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("GroupObjectsKeys", DefaultValue = null)]
        public Int32[] GroupObjectsKeys
        {
            get { return _groupObjectsKeys; }
            // This replaces the array reference. The indexed GroupObjectsKey properties then read
            // and write the new array, which must still hold at least four entries.
            set { _groupObjectsKeys = value; }
        }

        /// <summary>
        /// Template delle zone di carico di questa volta
        /// </summary>
        [DisplayName("AreaLoad")]
	    [Description("Area load applied")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Template(PurposeTypeEnum.AreaLoad)]
	    [SavedToDb("dbo.SpecchioVault")]
        [Serialize("AreaLoadTemplateKey", DefaultValue = null)]
        public int AreaLoadTemplateKey
        {
            get { return _areaLoadTemplateKey; }
            // This only stores the key. Unlike the geometric properties it neither sets
            // IsGeometryModified nor redraws.
            set { _areaLoadTemplateKey = value; }
        }

        /// <summary>
        /// Template del carico di volta applicato
        /// </summary>
        [DisplayName("VaultLoad")]
	    [Description("Vault load applied")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Template(PurposeTypeEnum.VaultLoad)]
	    [SavedToDb("dbo.SpecchioVault")]
        [Serialize("VaultLoadTemplateKey", DefaultValue = null)]
        public int VaultLoadTemplateKey
        {
            get { return _vaultLoadTemplateKey; }
            // This only stores the key, with no geometry flag and no redraw, like
            // AreaLoadTemplateKey.
            set { _vaultLoadTemplateKey = value; }
        }
        
        /// <summary>
        /// Quota superiore del carico applicato alla volta
        /// </summary>
        [DisplayName("HeightTopVaultLoad")]
        [Description("Top height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("HeightTopVaultLoad", DefaultValue = null)]
        public float HeightTopVaultLoad
        {
            get { return _heightTopVaultLoad; }
            set
            {
                _heightTopVaultLoad = value;

                // Load heights affect the drawing only. They trigger a redraw but do not mark the
                // geometry as modified.
                OnRedraw();
            }
        }

        /// <summary>
        /// Quota inferiore del carico applicato alla volta
        /// </summary>
        [DisplayName("HeightBotVaultLoad")]
        [Description("Bottom height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("HeightBotVaultLoad", DefaultValue = null)]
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
        /// Insieme delle chiavi dei nodi di posizionamento
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpecchioVault")]
        [Name("NodeKeys")]
        public Int32[] NodeKeys
        {
            get { return _nodeKeys; }
            // Replacing the array also changes what GetNodeKeysList returns and what NodeKey1..4
            // address.
            set { _nodeKeys = value; }
        }

        /// <summary>
        /// Chiave nodo 1
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node1")]
        [Description("Tag identifier of Node1")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize("NodeKey1", DefaultValue = null)]
        public int NodeKey1
        {
            get { return _nodeKeys[0]; }
            // These read and write the shared array in place, so the change is visible through
            // NodeKeys and GetNodeKeysList.
            set { _nodeKeys[0] = value; }
        }

        /// <summary>
        /// Chiave nodo 2
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node2")]
        [Description("Tag identifier of Node2")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize("NodeKey2", DefaultValue = null)]
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }

        /// <summary>
        /// Chiave nodo 3
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node3")]
        [Description("Tag identifier of Node3")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(3, ElementTypeEnum.Node)]
        [Serialize("NodeKey3", DefaultValue = null)]
        public int NodeKey3
        {
            get { return _nodeKeys[2]; }
            set { _nodeKeys[2] = value; }
        }

        /// <summary>
        /// Chiave nodo 4
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Node4")]
        [Description("Tag identifier of Node4")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Style(4, ElementTypeEnum.Node)]
        [Serialize("NodeKey4", DefaultValue = null)]
        public int NodeKey4
        {
            get { return _nodeKeys[3]; }
            set { _nodeKeys[3] = value; }
        }

        /// <summary>
        /// Chiave gruppo 1
        /// </summary>
        [Serialize("GroupObjectsKey1", DefaultValue = null)]
        public int GroupObjectsKey1
        {
            get { return _groupObjectsKeys[0]; }
            set { _groupObjectsKeys[0] = value; }
        }

        /// <summary>
        /// Chiave gruppo 2
        /// </summary>
        [Serialize("GroupObjectsKey2", DefaultValue = null)]
        public int GroupObjectsKey2
        {
            get { return _groupObjectsKeys[1]; }
            set { _groupObjectsKeys[1] = value; }
        }

        /// <summary>
        /// Chiave gruppo 3
        /// </summary>
        [Serialize("GroupObjectsKey3", DefaultValue = null)]
        public int GroupObjectsKey3
        {
            get { return _groupObjectsKeys[2]; }
            set { _groupObjectsKeys[2] = value; }
        }

        /// <summary>
        /// Chiave gruppo 4
        /// </summary>
        [Serialize("GroupObjectsKey4", DefaultValue = null)]
        public int GroupObjectsKey4
        {
            get { return _groupObjectsKeys[3]; }
            set { _groupObjectsKeys[3] = value; }
        }

        /// <summary>
        /// Legge il flag di tipo dello spessore
        /// </summary> 
        [Category("Geometry")]
        [DisplayName("ThickLaw")]
        [Description("Law variation of the thickness")]
        [ReadOnly(false)]
        [Browsable(false)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("ThicknessLaw", DefaultValue = null)]
        public ThicknessLawEnum ThicknessLaw
        {
            get { return _thicknessLaw; }
            set
            { 
                // The law decides whether ThicknessKey is visible. The refresh below must follow
                // the assignment so the grid reflects the new value.
                _thicknessLaw = value;
                IsGeometryModified = true;
                
                // This uses the default raisesTheEvent = true, so every law change also raises the
                // base notification.
                RefreshAttributeProperty();
            }
        }

        /// <summary>
        /// Legge il valore dello spessore al cantonale di chiave
        /// </summary>
        [Category("Geometry")]
        [DisplayName("ThicknessKey")]
        [Description("Thickness at key section")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("ThicknessKey", DefaultValue = null)]
        public float ThicknessKey
        {
            get { return _thicknessKey; }
            set
            {
                _thicknessKey = value;
                // GetTopHeightVault uses this value only when the law is not the default, which is
                // when ThicknessKey is shown.
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Legge il valore dello spessore all'imposta
        /// </summary>
        [Category("Geometry")]
        [DisplayName("ThicknessBase")]
        [Description("Thickness at base section")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("ThicknessBase", DefaultValue = null)]
        public float ThicknessBase
        {
            get { return _thicknessBase; }
            set
            {
                _thicknessBase = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Legge il valore della freccia
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Rise")]
        [Description("Rise at center point of the Roofed cloister vault ")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("Freccia", DefaultValue = null)]
        public float Freccia
        {
            get { return _freccia; }
            set
            {
                _freccia = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Legge il valore di Dr
        /// </summary>
        [Category("Geometry")]
        [DisplayName("dR")]
        [Description("dR")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("dR", DefaultValue = null)]
        public float dR
        {
            get { return _dR; }
            set
            {
                _dR = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Legge il valore di Alfa
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Alfa")]
        [Description("Alfa")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("Alfa", DefaultValue = null)]
        public float Alfa
        {
            get { return _Alfa; }
            set
            {
                _Alfa = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Indica se la volta poggia su piedritti
        /// </summary>
        [Category("Geometry")]
        [DisplayName("HasPiers")]
        [Description("Roofed cloister is on piers")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("HasPiedritti", DefaultValue = null)]
        public bool HasPiedritti
        {
            get { return _HasPiedritti; }
            set
            {
                _HasPiedritti = value;
                // Only the flag is stored here. PiedrittiT and PiedrittiH keep their values when
                // it is turned off.
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Legge il valore di spessore dei piedritti se presenti
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Ti")]
        [Description("Thickness of piers")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("PiedrittiT", DefaultValue = null)]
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
        /// Legge il valore di altezza dei piedritti se presenti
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Hi")]
        [Description("Height of piers")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.SpecchioVault")]
	    [Serialize("PiedrittiH", DefaultValue = null)]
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
        /// Gets the array that contains the flags for Definition LinearRestraint or not
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpecchioVault")]
        [Name("IsRestrained")]
        public bool[] IsRestrained
        {
            get { return _isRestrained; }
            // Replacing the array must keep four entries for IsRestrained1..4.
            set { _isRestrained = value; }
        }

        [Serialize("IsRestrained1", DefaultValue = null)]
        public bool IsRestrained1
        {
            get { return _isRestrained[0]; }
            set { _isRestrained[0] = value; }
        }

        [Serialize("IsRestrained2", DefaultValue = null)]
        public bool IsRestrained2
        {
            get { return _isRestrained[1]; }
            set { _isRestrained[1] = value; }
        }

        [Serialize("IsRestrained3", DefaultValue = null)]
        public bool IsRestrained3
        {
            get { return _isRestrained[2]; }
            set { _isRestrained[2] = value; }
        }

        [Serialize("IsRestrained4", DefaultValue = null)]
        public bool IsRestrained4
        {
            get { return _isRestrained[3]; }
            set { _isRestrained[3] = value; }
        }

        #endregion

        #region Proprietà per quads

        /// <summary>
        /// Distanza massima dei quadrilateri generati
        /// </summary>
        [Category("Advanced")]
        [DisplayName("QuadLengthMax")]
        [Description("Max length of quads")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("QuadLengthMax", DefaultValue = null)]
        public float QuadLengthMax
        {
            get { return _quadLengthMax; }
            set
            {
                _quadLengthMax = value;
                // The QuadLengthMax, QuadNumMin1 and QuadNumMin2 setters mark geometry modified
                // even when the grid shows them read-only, because code can still set them.
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Numero minimo di quadrilateri generati lungo la direzione e1 locale
        /// </summary>
        [Category("Advanced")]
        [DisplayName("QuadNumMin1")]
        [Description("Number of quads in local direction e1")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositive)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("QuadNumMin1", DefaultValue = null)]
        public int QuadNumMin1
        {
            get { return _quadNumMin1; }
            set
            {
                _quadNumMin1 = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Numero minimo di quadrilateri generati lungo la direzione e2 locale
        /// </summary>
        [Category("Advanced")]
        [DisplayName("QuadNumMin2")]
        [Description("Number of quads in local direction e2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositive)]
        [SavedToDb("dbo.SpecchioVault")]
        [Serialize("QuadNumMin2", DefaultValue = null)]
        public int QuadNumMin2
        {
            get { return _quadNumMin2; }
            set
            {
                _quadNumMin2 = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Lista delle chiavi dei quadrilateri sottostanti
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpecchioVaultQuadKeys")]
        [IndexDb(true)]
        [SerializeList("QuadKeys", false, false, 0, "Row", false, false, rowName = "QuadKey")]
        public List<int> QuadKeys
        {
            get { return _quadKeys; }
            // This replaces the reference that GetQuadKeysList returns.
            set { _quadKeys = value; }
        }

        /// <summary>
        /// Lista delle chiavi dei vertici sottostanti
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpecchioVaultVertexKeys")]
        [IndexDb(true)]
        [SerializeList("VertexKeys", false, false, 0, "Row", false, false, rowName = "VertexKey")]
        public List<int> VertexKeys
        {
            get { return _vertexKeys; }
            set { _vertexKeys = value; }
        }

        /// <summary>
        /// Lista delle chiavi di geometria lineare di vincolo sottostante
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.SpecchioVaultRestraintKeys")]
        [IndexDb(true)]
        [SerializeList("GeometryLineRestraintKeys", false, false, 0, "Row", false, false, rowName = "GeometryLineRestraintKey")]
        public List<int> GeometryLineRestraintKeys
        {
            get { return _GeometryLineRestraintKeys; }
            set { _GeometryLineRestraintKeys = value; }
        }
        #endregion
        
        #region Costruttori
        /// <summary>
        /// Costruttore
        /// </summary>
        public SpecchioVault()
        {
            // Every new instance goes through Init, so the type tag and the modified flag are set
            // before any property is assigned.
            Init();
        }
        #endregion

        #region Inizializzazione

        /// <summary>
        /// Inizializza la volta a specchio
        /// </summary>
        private void Init()
        {
            // A new vault starts flagged as modified.
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.SpecchioVault;
        }

        /// <summary>
        /// Copies the corner nodes, mesh settings, thickness settings, masonry material and layer
        /// from a DomicalVault. Everything else keeps its current value, including the fill
        /// material, rise, dR, Alfa, piers, loads, groups and restraints. Fields are written
        /// directly, so the setters' IsGeometryModified flag and the grid refresh from ThicknessLaw
        /// are not triggered here.
        /// </summary>
        public void CopyFrom(DomicalVault parent)
        {
            // The loop runs over the parent's node count. More than four parent nodes throws, and
            // fewer leave the remaining corners unchanged.
            for (int i = 0; i < parent.NodeKeys.Length; i++)
            {
                _nodeKeys[i] = parent.NodeKeys[i];
            }
            // Writing the backing fields also skips any Validation attribute checks tied to the
            // properties.
            _quadLengthMax = parent.QuadLengthMax;
            _quadNumMin1 = parent.QuadNumMin1;
            _quadNumMin2 = parent.QuadNumMin2;
            _thicknessBase = parent.ThicknessBase;
            _thicknessKey = parent.ThicknessKey;
            _thicknessLaw = parent.ThicknessLaw;
            _materialKey = parent.MaterialKey;
            LayerKey = parent.LayerKey;
        }
        #endregion

        /// <summary>
        /// Restpuisce il nome e le chiavi dei nodi
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Always prints all four node keys. With a shorter node array this throws instead of
            // producing text.
            return "Id=" + Name + ", n1=" + _nodeKeys[0].ToString() + ", n2=" + _nodeKeys[1].ToString()
                    + ", n3=" + _nodeKeys[2].ToString() + ", n4=" + _nodeKeys[3].ToString();
        }

        /// <summary>
        /// Restituisce la lista delle chiavi dei nodi
        /// </summary>
        /// <returns></returns>
        public override int[] GetNodeKeysList()
        {
            // Returns the internal array itself, not a copy, so a caller writing into it changes
            // this vault's node keys.
            return _nodeKeys;
        }

        /// <summary>
        /// Restituisce la lista delle chiavi dei quadrilateri generati
        /// </summary>
        /// <returns></returns>
        public override List<int> GetQuadKeysList()
        {
            // Returns the live list, so additions or removals by the caller change the saved
            // QuadKeys.
            return _quadKeys;
        }

        /// <summary>
        /// Restituisce la lista delle chiavi dei vertici generati
        /// </summary>
        /// <returns></returns>
        public override List<int> GetVertexKeysList()
        {
            // Returns the live list, with the same sharing as GetQuadKeysList.
            return _vertexKeys;
        }

        /// <summary>
        /// Restituisce la lista delle chiavi di vincoli fintizi generati
        /// </summary>
        /// <returns></returns>
        public override List<int> GetGeometryLineRestraintKeysList()
        {
            // Returns the live list, with the same sharing as GetQuadKeysList.
            return _GeometryLineRestraintKeys;
        }

        /// <summary>
        /// Restituisce la quota superiore della volta
        /// </summary>
        /// <returns></returns>
        public override float GetTopHeightVault()
        {
            // The top is the rise plus the key thickness. For example, a rise of 1.2 and a key
            // thickness of 0.3 give 1.5. Under the constant law, where ThicknessKey is hidden, the
            // base thickness is added instead. The piers and dR do not enter this sum.
            return (_freccia + (_thicknessLaw == ThicknessLawEnum.Constant ? ThicknessBase : ThicknessKey));
        }

        /// <summary>
        /// Restituisce la quota superiore alla quale è applicato il carico sulla volta
        /// </summary>
        /// <returns></returns>
        public override float GetTopHeightVaultLoad()
        {
            // This is the stored value as set, with no check against GetTopHeightVault.
            return _heightTopVaultLoad;
        }
        /// <summary>
        /// Restituisce la quota inferiore alla quale è applicato il carico sulla volta
        /// </summary>
        /// <returns></returns>
        public override float GetBotHeightVaultLoad()
        {
            return _heightBotVaultLoad;
        }

        #region Gestione gruppi
        
        /// <summary>
        /// Restituisce la lista delle chiavi dei gruppi
        /// </summary>
        /// <returns></returns>
        public override int[] GetGroupObjectsKeysList()
        {
            // Returns the internal array, so the caller shares it with GroupObjectsKeys.
            return _groupObjectsKeys;
        }

        /// <summary>
        /// Modifica la lista delle chiavi dei gruppi ponendoli a zero
        /// </summary>
        public override void DeleteGroupObjectsKeysList()
        {
            // Clears the keys in place and keeps the array length at four, so GroupObjectsKey1..4
            // remain valid and read zero afterwards.
            for (int i = 0; i < _groupObjectsKeys.Length; i++ )
            {
                _groupObjectsKeys[i] = 0;
            }
        }
        #endregion
    }
}
