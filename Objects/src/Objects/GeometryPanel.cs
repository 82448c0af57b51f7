/*
 * Models a wall-like panel element. It holds four node keys, a material key, a thickness law with
 * bottom and top thicknesses, one horizontal alignment with per-node offsets, load-template keys,
 * mesh settings, and a local alignment frame. Everything is exposed as attributed properties for a
 * property grid, database storage and serialization. Most setters report the change through
 * OnChangedIsModelModified before storing it, then set IsGeometryModified, and
 * RefreshAttributeProperty shows, hides or relabels properties to match the alignment and
 * thickness law. SetAlignment, which SetProperties also calls, uses Alignment to derive local
 * offsets, rotates them into global axes with the inherited ReferenceSystem, shifts the two given
 * nodes, and builds the alignment frame from them. Init, which the constructor runs, must have
 * allocated the node-key array before any NodeKey property, ToString or the Excel export is used.
 */
using System;
using System.Collections.Generic;
using TeltaZo;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using ExcelLibrary.Excel;
using UtilityLibrary.Tipi;
using System.ComponentModel;

namespace Objects
{
    [Serializable]
    [DisplayName("GeometryPanel")]
    public class GeometryPanel : Element
    {
        #region Elements
        /// <summary>
        /// Both key lists start empty and their setters replace the whole list. The getters and the
        /// Get...KeysList overrides hand out these same instances, so a caller that edits them
        /// edits the panel.
        /// </summary>
        private List<int> _openingKeys = new List<int>();
        private List<int> _quadKeys = new List<int>();
        /// <summary>
        /// Null until Init allocates four zeroed entries. NodeKey1..NodeKey4, ToString and
        /// GetExcelValues index 0 to 3, so any array assigned through NodeKeys needs at least four
        /// entries.
        /// </summary>
        private int[] _nodeKeys;

        /// <summary>
        /// ThicknessTop reports _thicknessTop only under the Linear law, but Alignment, GetOffset
        /// and GetThickness read the field directly whatever the law is.
        /// </summary>
        private ThicknessLawEnum _thicknessLaw;
        private float _thicknessBottom;
        private float _thicknessTop;
        private int _materialKey; //Link con tabella Materiali SezioniMaterialeKEY		

        // DATI ANALISI
        private int _loadTemplateAreaKey; //KeyLoadTemplate del relativo carico
        private int _loadTemplateLineKey; //KeyLoadTemplate del relativo carico
        public Vector3[] Normals = new Vector3[2];
        /// <summary>
        /// Two-element array; the serialization proxies loadTemplateLinePoint1 and
        /// loadTemplateLinePoint2 read and write indexes 0 and 1.
        /// </summary>
        private Vector3[] _loadTemplateLinePoints = new Vector3[2];

        private float _quadLengthMax;// Dimensione massima dei quad utilizzati per le analisi strutturali; se zero = default!!!
        private float _NormalAngle = 90f;// angolo tra la normale ai quad utilizzati per le analisi strutturali e il piano di giacitura; se zero = coincidente con il piano di giacitura ;se 90 => ortogonale			
        /// <summary>
        /// The only alignment field. AlignmentNode1 and AlignmentNode2 both read and write it, and
        /// SetAlignment applies it to both nodes.
        /// </summary>
        private HorizzontalAlignmentEnum _alignmentNode1 = HorizzontalAlignmentEnum.Center; // allineamento delle facciate interni - esterni

        /// <summary>
        /// After SetAlignment with a non-User alignment, these six fields hold global offsets
        /// computed from thickness and DeltaEx values. With User alignment they keep the values
        /// entered by the user. DuNode1 and DuNode2 pack them into vectors.
        /// </summary>
        private float _dxNode1;// Estremo Nodo1 del Panel
        private float _dyNode1;// Estremo Nodo1 del Panel
        private float _dzNode1;// Estremo Nodo1 del Panel
        private float _dxNode2;// Estremo Nodo2 del Panel
        private float _dyNode2;// Estremo Nodo2 del Panel
        private float _dzNode2;// Estremo Nodo2 del Panel

        /// <summary>
        /// The alignment frame, separate from the inherited ReferenceSystem that SetAlignment uses
        /// to rotate offsets; each SetAlignment replaces it with a new instance.
        /// </summary>
        ReferenceSystem _referenceSystemAlignment = new ReferenceSystem();

        #endregion

        #region Overriden functions
        /// <summary>
        /// Adjusts property-grid metadata to the current state: QuadLengthMax follows
        /// IsGeometryCustomized, node 1 offsets follow the alignment, and the thickness properties
        /// follow the thickness law. The ThicknessLaw, AlignmentNode1 and AlignmentNode2 setters
        /// call it so the grid updates at once.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            SetBrowsableAttribute("QuadLengthMax", IsGeometryCustomized);

            // Node 1 offsets are editable only with User alignment, because for every other
            // alignment SetAlignment overwrites them from thickness and DeltaEx values.
            if (_alignmentNode1 != HorizzontalAlignmentEnum.User)
            {
                SetBrowsableAttribute("DxNode1", false);
                SetBrowsableAttribute("DyNode1", false);
            }
            else
            {
                SetBrowsableAttribute("DxNode1", true);
                SetBrowsableAttribute("DyNode1", true);
            }

            // Thickness (the bottom value) is always shown; only its label and description change,
            // and the separate top value appears only when the law is not Constant.
            SetBrowsableAttribute("ThicknessTop", _thicknessLaw != ThicknessLawEnum.Constant);
            SetBrowsableAttribute("Thickness", true);
            if (_thicknessLaw == ThicknessLawEnum.Constant)
            {
                SetDisplayNameAttribute("Thickness", "Thickness");
                SetDescriptionAttribute("Thickness", "Thickness of panel");
            }
            else
            {
                SetDisplayNameAttribute("Thickness", "ThickBot");
                SetDescriptionAttribute("Thickness", "Bottom thickness of panel");
            }

            // Passing false updates the attributes without the base call, so the caller can batch
            // several changes before notifying.
            if (raisesTheEvent) base.RefreshAttributeProperty();
        }
        #endregion

        #region New Properties
        // DATABASE

        #region DATABASE Saved Parameters
        [Browsable(true), ReadOnly(false)]
        [Category("Material"), DisplayName("Material"), Description("Material")]
        [Template(PurposeTypeEnum.MasonryMaterial)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("MaterialKey")]
        public int MaterialKey
        {
            get { return _materialKey; }
            set 
            {
                // Notification happens before the assignment and passes the setter's own reflected
                // name, so at that moment the field still holds the old value.
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _materialKey = value;
                // A material change is treated as a geometry change, presumably so dependent
                // geometry is rebuilt.
                IsGeometryModified = true;
            }
        }
        
        [DisplayName("Area"), Description("AreaLoad")]
        [Template(PurposeTypeEnum.AreaLoad)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("LoadTemplateAreaKey")]
        public int LoadTemplateAreaKey
        {
            get { return _loadTemplateAreaKey; }
            set
            {
                // Load-template keys are stored without change notification or IsGeometryModified.
                _loadTemplateAreaKey = value;
            }
        }
        
        [DisplayName("Line"), Description("LineLoad")]
        [Template(PurposeTypeEnum.LineLoad)]
        [SavedToDb("dbo.GeometryPanel")]
        [Browsable(false), ReadOnly(false)]
        [Serialize("LoadTemplateLineKey")]       
        public int LoadTemplateLineKey
        {
            get { return _loadTemplateLineKey; }
            set
            {                
                _loadTemplateLineKey = value;
            }
        }

        [Browsable(false)]
        [SavedToDb("dbo.GeometryPanel")]
        [Name("LoadTemplateLinePoints")]
        public Vector3[] LoadTemplateLinePoints
        {
            get { return _loadTemplateLinePoints; }
            set
            {
                // Stores the array reference as given; the serialization proxies below index it at
                // 0 and 1, so a shorter array fails there.
                _loadTemplateLinePoints = value;
            }
        }

        [Browsable(false)]
        public Vector3 Normal { get { return ReferenceSystemAlignment.e3; } }

        [Browsable(false)]
        [SavedToDb("dbo.GeometryPanelQuadKeys")]
        [IndexDb(true)]
        [SerializeList("QuadKeys", false, false, Containers.HTML, "Row", false, false, rowName="QuadKey", emptyIsDefault=true)]
        public List<int> QuadKeys
        {
            get { return _quadKeys; }
            set
            {
                // Replaces the list reference; GetQuadKeysList returns whatever list is held here.
                _quadKeys = value;
            }
        }
        
        [Browsable(false)]
        [SavedToDb("dbo.GeometryPanel")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set
            {
                _nodeKeys = value;
            }
        }
        
        [Category("Geometry"), DisplayName("Node1"), Description("Tag identifier of Node1")]
        [ReadOnly(true), Browsable(true)]
        [Style(1, ElementTypeEnum.Node)]
        [Serialize("NodeKey1")]
        public int NodeKey1
        {
            // Reads _nodeKeys directly, so it throws if NodeKeys was set to null or to an array
            // with fewer than four entries. The private setters leave changes to code inside this
            // class or to the NodeKeys array.
            get { return _nodeKeys[0]; }
            private set { _nodeKeys[0] = value; }
        }

        [Category("Geometry"), DisplayName("Node2"), Description("Tag identifier of Node2")]
        [ReadOnly(true), Browsable(true)]
        [Style(2, ElementTypeEnum.Node)]
        [Serialize("NodeKey2")]
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            private set { _nodeKeys[1] = value; }
        }

        [Category("Geometry"), DisplayName("Node3"), Description("Tag identifier of Node3")]
        [ReadOnly(true), Browsable(true)]
        [Style(3, ElementTypeEnum.Node)]
        [Serialize("NodeKey3")]
        public int NodeKey3
        {
            get { return _nodeKeys[2]; }
            private set { _nodeKeys[2] = value; }
        }

        [Category("Geometry"), DisplayName("Node4"), Description("Tag identifier of Node4")]
        [ReadOnly(true), Browsable(true)]
        [Style(4, ElementTypeEnum.Node)]
        [Serialize("NodeKey4")]
        public int NodeKey4
        {
            get { return _nodeKeys[3]; }
            private set { _nodeKeys[3] = value; }
        }

        #endregion

        // RELATIVE ad Analisi strutturali	con elementi piani:
        #region Advanced FEM

        [Category("Advanced"), DisplayName("QuadLengthMax"), Description("Get or set the maximum length of quads generated")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("QuadLengthMax")]
        public float QuadLengthMax
        {
            // Marks the geometry modified but, unlike the thickness and offset setters, does not
            // call OnChangedIsModelModified.
            get { return _quadLengthMax; }
            set
            {
                _quadLengthMax = value;
                IsGeometryModified = true;
            }
        }

        // FEM
        [Category("Advanced"), DisplayName("NormalAngle"), Description("Get or set the angle of the normal versor relative to the plane of quads generated")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.None)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("NormalAngle")]
        public float NormalAngle
        {
            // Same change handling as QuadLengthMax. The stored value defaults to 90 at
            // construction.
            get { return _NormalAngle; }
            set
            {
                _NormalAngle = value;
                IsGeometryModified = true;
            }
        }

        #endregion

        [Browsable(false)]
        [SavedToDb("dbo.GeometryPanelOpeningKeys")]
        [IndexDb(true)]
        [SerializeList("OpeningKeys", false, false, Containers.HTML, "Row", false, false, rowName="OpeningKey", emptyIsDefault=true)]
        public List<int> OpeningKeys
        {
            get { return _openingKeys; }
            set
            {
                _openingKeys = value;
            }
        }

        #region Function
        /// <summary>
        /// Restituisce lo spessore in base alla faccia (interna o esterna) e alla quota dei nodi
        /// </summary>
        /// <param name="i"> i=0 considero i nodi 1,2 (estremi esterni) con spessori totali; i=1 considero i nodi 3,4 (estremi interni) spessori 1/2</param>
        /// <param name="DxFace">True faccia esterna del modello, False faccia interna</param>
        public float GetThickness(int i, bool DxFace)
        {
            // Uses the panel's stored alignment; the three-argument overload lets a caller try
            // another alignment without changing the panel.
            return GetThickness(i, DxFace, _alignmentNode1);
        }

        /// <summary>
        /// For i below 2 the result depends on the alignment and face; for i of 2 or more it is
        /// always the stored top thickness. Center and User give the bottom thickness. Left and
        /// Right give bottom + (bottom - top) / 2 on one face and top on the other, mirrored
        /// between the two. Any other enum value leaves res at 0.
        /// </summary>
        public float GetThickness(int i, bool DxFace, HorizzontalAlignmentEnum _alignment)
        {
            float res=0;
            if (i < 2) // indica se si tratta dei nodi 1,2 oppure 3,4
            {
                switch (_alignment)
                {
                    case HorizzontalAlignmentEnum.Center:
                    case HorizzontalAlignmentEnum.User:
                        res = _thicknessBottom; // restituisco thickBot
                        break;

                    case HorizzontalAlignmentEnum.Left:
                        if (DxFace)
                            res = _thicknessBottom + (_thicknessBottom - _thicknessTop) / 2;// retituisco ThickBot + BotTop/2
                        else
                            res = _thicknessTop;// restituisco thickTop
                        break;

                    case HorizzontalAlignmentEnum.Right:
                        if (DxFace)
                            res = _thicknessTop;// restituisco thickTop
                        else
                            res = _thicknessBottom + (_thicknessBottom - _thicknessTop) / 2;// retituisco ThickBot + BotTop/2
                        break;
                }
            }
            else
                res = _thicknessTop; // il tratto è inclinato, restiuisco thickTop

            return res;
        }

        [Category("Geometry"), DisplayName("ThickLaw"), Description("Law variation of thickness")]
        [ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("ThicknessLaw")]
        public ThicknessLawEnum ThicknessLaw
        {
            // Refreshing attributes right after the change keeps ThicknessTop's visibility and the
            // Thickness label in step with the law. This setter does not call
            // OnChangedIsModelModified.
            get { return _thicknessLaw; }
            set
            {
                _thicknessLaw = value;
                IsGeometryModified = true;

                RefreshAttributeProperty();
            }
        }
       
        [Category("Geometry"), DisplayName("ThickTop"), Description("Top thickness of panel")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("ThicknessTop")]
        public float ThicknessTop
        {
            get
            {
                // With any law other than Linear the bottom value is returned. Example: law
                // Constant, bottom 0.4, stored top 0.3 returns 0.4, while Alignment and GetOffset
                // still use 0.3.
                if (_thicknessLaw == ThicknessLawEnum.Linear)
                    return _thicknessTop;
                else
                    return _thicknessBottom;
            }
            set
            {
                // The value is stored even when the law is not Linear; the getter then hides it,
                // but the field-based calculations use it.
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _thicknessTop = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("ThickBot"), Description("Bottom thickness of panel")]
        [ReadOnly(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("Thickness")]
        public float Thickness
        {
            // This is the bottom thickness, serialized under the key "Thickness". The same field
            // feeds GetThickness for nodes 1 and 2.
            get { return _thicknessBottom; }
            set
            {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _thicknessBottom = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("Alignment"), Description("Horizontal alignment")]
        [ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("AlignmentNode1")]
        public HorizzontalAlignmentEnum AlignmentNode1
        {
            get { return _alignmentNode1; }
            set
            {               
                // Order: notify with the old value still in place, store, refresh attributes so
                // DxNode1/DyNode1 visibility follows, report the customization change, flag the
                // geometry. Offsets and the frame are not recomputed here; that happens only on
                // SetAlignment.
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _alignmentNode1 = value;

                RefreshAttributeProperty();
                OnChangedIsGeometryCustomized();
                IsGeometryModified = true;
            }
        }
        [Category("Geometry"), DisplayName("AlignmentNode2"), Description("Alignment at node 2 of the panel")]
        [Browsable(false), ReadOnly(false)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("AlignmentNode2")]
        public HorizzontalAlignmentEnum AlignmentNode2 // per ora si lascia perchè nel caricamento viene chiamata con il valore di Node1
        {
            // Shares _alignmentNode1 with AlignmentNode1, so setting it also changes node 1's
            // alignment. Unlike AlignmentNode1, it does not call OnChangedIsGeometryCustomized.
            get { return _alignmentNode1; }
            set
            {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _alignmentNode1 = value;
                IsGeometryModified = true;

                RefreshAttributeProperty();
            }
        }
        [Category("Geometry"), DisplayName("Dx1"), Description("End offset dx")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("DxNode1")]
        public float DxNode1
        {
            // With any alignment other than User, the next SetAlignment overwrites this value.
            get { return _dxNode1; }
            set {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _dxNode1 = value;
                IsGeometryModified = true;
             }
        }
        
        [Category("Geometry"), DisplayName("Dy1"), Description("End offset dy")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("DyNode1")]
        public float DyNode1
        {
            get { return _dyNode1; }
            set {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _dyNode1 = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("Dz1"), Description("End offset dz")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("DzNode1")]
        public float DzNode1
        {
            get { return _dzNode1; }
            set
            {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _dzNode1 = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("Dx2"), Description("End offset dx")]
        [ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("DxNode2")]
        public float DxNode2
        {
            // Hidden in the grid. SetAlignment always sets node 2's dx from DeltaEx2, and for
            // non-User alignments then rotates it into global axes.
            get { return _dxNode2; }
            set
            {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _dxNode2 = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("Dy2"), Description("End offset dy")]
        [ReadOnly(false), Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("DyNode2")]
        public float DyNode2
        {
            get { return _dyNode2; }
            set {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _dyNode2 = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("Dz2"), Description("End offset dz")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryPanel")]
        [Serialize("DzNode2")]
        public float DzNode2
        {
            // Shown in the grid, but for non-User alignments SetAlignment overwrites it with the Z
            // of the rotated node 2 offset.
            get { return _dzNode2; }
            set
            {
                OnChangedIsModelModified(System.Reflection.MethodBase.GetCurrentMethod().Name);

                _dzNode2 = value;
                IsGeometryModified = true;
            }
        }
        #endregion

        #region Alignment
        [Browsable(false)]
        public ReferenceSystem ReferenceSystemAlignment
        {
            get { return _referenceSystemAlignment; }
            // Replacing the frame redirects the E1, E2, E3 and Origin properties and the Normal
            // getter to the new instance.
            set { _referenceSystemAlignment = value; }
        }

        [Category("ReferenceSystem"), DisplayName("e1 Alignment"), Description("Unit vector e1 of the local allignment reference system")]
        [Browsable(true), ReadOnly(true)]
        [SavedToDb("dbo.GeometryPanel")]
        [Name("ReferenceSystemAlignmentE1")]
        public Vector3 ReferenceSystemAlignmentE1
        {
            get { return _referenceSystemAlignment.e1; }
            // Writes into the current frame instance only; the next SetAlignment discards it and
            // builds a fresh frame.
            set { _referenceSystemAlignment.e1 = value; }
        }

        [Category("ReferenceSystem"), DisplayName("e2 Alignment"), Description("Unit vector e2 of the local allignment reference system")]
        [Browsable(true), ReadOnly(true)]
        [SavedToDb("dbo.GeometryPanel")]
        [Name("ReferenceSystemAlignmentE2")]
        public Vector3 ReferenceSystemAlignmentE2
        {
            get { return _referenceSystemAlignment.e2; }
            set { _referenceSystemAlignment.e2 = value; }
        }

        [Category("ReferenceSystem"), DisplayName("e3 Alignment"), Description("Unit vector e3 of the local allignment reference system")]
        [Browsable(true), ReadOnly(true)]
        [SavedToDb("dbo.GeometryPanel")]
        [Name("ReferenceSystemAlignmentE3")]
        public Vector3 ReferenceSystemAlignmentE3
        {
            get { return _referenceSystemAlignment.e3; }
            set { _referenceSystemAlignment.e3 = value; }
        }

        [Category("ReferenceSystem"), DisplayName("Origin Alignment"), Description("Origin of the local allignment reference system")]
        [Browsable(true), ReadOnly(true)]
        [SavedToDb("dbo.GeometryPanel")]
        [Name("ReferenceSystemAlignmentOrigin")]
        public Vector3 ReferenceSystemAlignmentOrigin
        {
            get { return _referenceSystemAlignment.Origin; }
            set { _referenceSystemAlignment.Origin = value; }
        }

        // Deltax e Deltay relativi allo spostamento dei nodi quando deltax = 0 coincide con la faccia interna esterna
        public float DeltaA { get; set; }           // delta y relativo allo spostamento dei nodi nel caso di agglomerati o edificio
        public float DeltaB { get; set; }           // delta y relativo allo spostamento dei nodi nel caso di agglomerati o edificio
        public float DeltaModel { get; set; }   // delta x relativo allo spostamento dell'allineamento interno esterno
        
        // Deltax e Deltay relativi allo spostamento dei nodi quando deltax = 0 coincide con la faccia esterna
        public float DeltaEx1 { get; set; }        
        public float DeltaEx2 { get; set; }
        public float DeltaEx1A { get; set; }
        public float DeltaEx2A { get; set; }
        public float DeltaEx1B { get; set; }
        public float DeltaEx2B { get; set; }

        #endregion

        #endregion

        #region Constructors
        public GeometryPanel()
        {
            // Init must run before any node-key access, since _nodeKeys starts null.
            Init();
        }

        /// <summary>
        /// Can be called again later; it then discards the current node keys for four zeros and
        /// resets the modified flags.
        /// </summary>
        public void Init()
        {
            IsGeometryModified = true;
            IsPropertyModified = false;
            _nodeKeys = new int[4];
            TypeElem = ElementTypeEnum.GeometryPanel;
        }
        #endregion

        #region Memberfunction
        public void SetProperties(int MaterialKey, Vector3 nodo1, Vector3 nodo2, HorizzontalAlignmentEnum AlignmentNode1, HorizzontalAlignmentEnum AlignmentNode2, float ThicknessBottom, float ThicknessTop)
        {
            // SetProperties always switches to the Linear law, so ThicknessTop then reports the
            // given top value.
            _thicknessLaw = ThicknessLawEnum.Linear;
            _alignmentNode1 = AlignmentNode1;
            // Both alignment arguments go to the same field in turn, so the AlignmentNode2
            // argument is the value SetAlignment uses.
            _alignmentNode1 = AlignmentNode2;
            // Fields are written directly, bypassing the setters, so no change notification, no
            // IsGeometryModified flag and no attribute refresh happen here.
            _materialKey = MaterialKey;
            _thicknessBottom = ThicknessBottom;
            _thicknessTop = ThicknessTop;

            // Offsets and the alignment frame are derived from the values just stored, so this
            // call must stay after the assignments.
            SetAlignment(nodo1, nodo2);
        }

        /// <summary>
        /// Ten columns in the same order as the ten values from GetExcelValues; a column added or
        /// moved in one list must match in the other.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeaders()
        {
            return new List<ExcelHeader>()
            {
                new ExcelHeader("Id", ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Node1", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node2", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node3", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Node4", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Tbot", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Ttop", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Alignment", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Dx", ExcelHeaderTypeEnum.String),
                new ExcelHeader("Dy", ExcelHeaderTypeEnum.String)
            };
        }

        public List<object> GetExcelValues()
        {
            // Uses the raw top-thickness field (not the law-adjusted ThicknessTop) and only node
            // 1's dx and dy.
            return new List<object>()
            { 
                Name,
                _nodeKeys[0],
                _nodeKeys[1],
                _nodeKeys[2],
                _nodeKeys[3],
                _thicknessBottom,
                _thicknessTop,
                _alignmentNode1.ToString(),
                _dxNode1,
                _dyNode1
            };
        }

        /// <summary>
        /// restituisce il delta mnodo 1
        /// </summary>
        /// <returns></returns>
        public Vector3 DuNode1()
        {
            // Returns the current offset fields; after SetAlignment with a non-User alignment
            // these are in global axes.
            return new Vector3(_dxNode1, _dyNode1, _dzNode1);
        }

        /// <summary>
        /// restituisce il delta mnodo 2
        /// </summary>
        /// <returns></returns>
        public Vector3 DuNode2()
        {
            return new Vector3(_dxNode2, _dyNode2, _dzNode2);
        }

        /// <summary>
        /// Determina il riferimento locale del pannello su richiesta in base all'allineamento.
        /// </summary>
        /// <param name="nodo1"></param>
        /// <param name="nodo2"></param>
        public void SetAlignment(Vector3 nodo1, Vector3 nodo2)
        {           
            // ricalcolo dei dx e dy
            Alignment(_alignmentNode1, ref _dxNode1, ref _dyNode1, true);// allineamento del nodo1
            // Node 2 is aligned with the same single alignment value. The ref arguments write
            // straight into the offset fields that the rotation below reads back.
            Alignment(_alignmentNode1, ref _dxNode2, ref _dyNode2, false);// allineamento del nodo2
            
            // rotazione del vettore (dx, dy, dz) dal riferimento locale al riferimento globale
            #region Modifica del 10/05/2018
            if (_alignmentNode1 != HorizzontalAlignmentEnum.User)// se == custom il riferimento globale == riferimento locale
            {
                // The local offset is packed as (dx, 0, dy), with dy in the Z slot, then rotated
                // by the inherited ReferenceSystem, and all three fields are overwritten with
                // global values. Example: Left alignment, top 0.3, DeltaEx1 0.1 gives local (-0.1,
                // 0, 0.15) before rotation. With User alignment the entered values are used as
                // they are.
                Vector3 vLocal = new Vector3(_dxNode1, 0, _dyNode1);
                Vector3 vGlobal = this.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(vLocal);
                _dxNode1 = vGlobal.X;
                _dyNode1 = vGlobal.Y;
                _dzNode1 = vGlobal.Z;

                // Node 2 gets the same rotation, so its dz is also overwritten here.
                vLocal = new Vector3(_dxNode2, 0, _dyNode2);
                vGlobal = this.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(vLocal);
                _dxNode2 = vGlobal.X;
                _dyNode2 = vGlobal.Y;
                _dzNode2 = vGlobal.Z;
            }
            #endregion

            // calcolo delle coordinate dell'origine del riferimento locale
            nodo1 = nodo1 + DuNode1();
            // The parameters are Vector3 values, so the shifts stay local to this method and the
            // caller's vectors are unchanged.
            nodo2 = nodo2 + DuNode2();
            
            // Calcolo Riferimento Locale
            _referenceSystemAlignment = new ReferenceSystem();             

            // The first axis runs from the shifted node 1 to the shifted node 2; if they coincide,
            // the difference is zero and e1 has no defined direction.
            Vector3 e1 = nodo2 - nodo1;                        
            e1.Normalize();// versore lungo l'assex del local reference system

            // The second axis is copied from the inherited ReferenceSystemE2 and is not made
            // orthogonal to e1.
            Vector3 k= new Vector3(ReferenceSystemE2.X,ReferenceSystemE2.Y,ReferenceSystemE2.Z);            
            Vector3 e2 = k;         
            
            // The result is a unit vector only when e2 is unit length and perpendicular to e1;
            // Normal returns this axis.
            Vector3 e3 = Vector3.Cross(e1, e2);

            // The frame's origin is the shifted node 1, so a change in alignment, thickness or
            // DeltaEx1 moves the origin.
            _referenceSystemAlignment.Set(e1, e2, e3, nodo1);
        }

        /// <summary>
        /// Calcolo dx e dy determinati da Hallineament e thickBot e thickTop
        /// </summary>
        /// <param name="Align">allineamento</param>
        /// <param name="dx">restituisce la componente internosterno</param>
        /// <param name="dy">restituisce la componente topBot</param>
        /// <param name="IsNodo1">True nodo 1, False nodo 2</param>
        public void Alignment(HorizzontalAlignmentEnum Align, ref float dx, ref float dy, bool IsNodo1)
        {
            // Only Center, Left and Right set dy, from half the stored top thickness; User leaves
            // dy at the value passed in. Example: Right with top 0.3 gives dy = -0.15.
            switch (Align)
            {
                case HorizzontalAlignmentEnum.Center:
                    dy = 0;
                    break;
                case HorizzontalAlignmentEnum.Left:
                    dy = _thicknessTop / 2;
                    break;
                case HorizzontalAlignmentEnum.Right:
                    dy = -_thicknessTop / 2;
                    break;
            }

            // Node 1 with an alignment other than Custom takes -DeltaEx1, and node 2 takes DeltaEx2.
            // Node 1 with Custom alignment keeps the dx passed in, which is the user's offset.
            if (Align != HorizzontalAlignmentEnum.User && IsNodo1)
                dx = -DeltaEx1; // restituisco lo spostamento sul nodo1 in caso di allineamento interno / esterno                            
            else if (!IsNodo1)
                dx = DeltaEx2;// restituisco lo spostamento sul nodo2 in caso di allineamento interno / esterno
        }

        /// <summary>
        /// restituisce il valore dell'offset in funzione dell'allineamento del pannello
        /// </summary>
        /// <param name="faceA"></param>
        /// <returns></returns>
        public float GetOffset(bool faceA)
        {
            // Center gives minus and plus half the top thickness for face A and the other face;
            // Left gives 0 and top; Right gives minus top and 0. In these three cases the two
            // faces always differ by the top thickness. User, or any other value, returns 0.
            // Example: top 0.3, Center gives -0.15 and 0.15.
            float res = 0;
            switch (_alignmentNode1)
            {
                case HorizzontalAlignmentEnum.Center:
                    if (faceA)
                        res = -_thicknessTop / 2;
                    else
                        res = _thicknessTop / 2;
                    break;

                case HorizzontalAlignmentEnum.Left:
                    if (faceA)
                        res = 0;
                    else
                        res = _thicknessTop;
                    break;

                case HorizzontalAlignmentEnum.Right:
                    if (faceA)
                        res = -_thicknessTop;
                    else
                        res = 0;
                    break;
            }

            return res;
        }

        public override int[] GetNodeKeysList()
        {
            // Returns the internal array itself, so changes made through it change the panel's
            // node keys.
            return _nodeKeys;
        }

        public override List<int> GetQuadKeysList()
        {
            return _quadKeys;
        }

        public override int GetMaterialKey()
        {
            return _materialKey;
        }

        public override string ToString()
        {
            // Goes through NodeKey1..NodeKey4, so it needs an allocated array of at least four
            // entries.
            return "ID=" + Name + ", N1=" + NodeKey1 + ", N2=" + NodeKey2 + ", N3=" + NodeKey3 + ", N4=" + NodeKey4;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Private serialization proxy that converts index 0 of the load line points between
        /// Vector3 and TeltaZo.Point3d with ToPlot and ToXNA.
        /// </summary>
        [Serialize("LoadTemplateLinePoint1")]     
        private TeltaZo.Point3d loadTemplateLinePoint1          
        {
            get { return _loadTemplateLinePoints[0].ToPlot(); }
            set { _loadTemplateLinePoints[0] = value.ToXNA(); }
        }

        [Serialize("LoadTemplateLinePoint2")]      
        private TeltaZo.Point3d loadTemplateLinePoint2
        {
            get { return _loadTemplateLinePoints[1].ToPlot(); }
            set { _loadTemplateLinePoints[1] = value.ToXNA(); }
        }

        [Serialize("ReferenceSystemAlignmentE1")]
        public TeltaZo.Point3d referenceSystemAlignmentE1
        {
            // These proxies go through the public frame properties, so loading writes into
            // whichever ReferenceSystem instance the panel holds at that moment.
            get { return this.ReferenceSystemAlignmentE1.ToPlot(); }
            set { ReferenceSystemAlignmentE1 = value.ToXNA(); }
        }

        [Serialize("ReferenceSystemAlignmentE2")]
        public TeltaZo.Point3d referenceSystemAlignmentE2
        {
            get { return this.ReferenceSystemAlignmentE2.ToPlot(); }
            set { ReferenceSystemAlignmentE2 = value.ToXNA(); }
        }

        [Serialize("ReferenceSystemAlignmentE3")]        
        public TeltaZo.Point3d referenceSystemAlignmentE3
        {
            get { return this.ReferenceSystemAlignmentE3.ToPlot(); }
            set { ReferenceSystemAlignmentE3 = value.ToXNA(); }
        }

        [Serialize("ReferenceSystemAlignmentOrigin")]        
        public TeltaZo.Point3d referenceSystemAlignmentOrigin
        {
            get { return this.ReferenceSystemAlignmentOrigin.ToPlot(); }
            set { ReferenceSystemAlignmentOrigin = value.ToXNA(); }
        }
        #endregion
    }

}
