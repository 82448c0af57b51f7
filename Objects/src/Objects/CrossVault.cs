/*
 * Holds the editable parameters of a masonry cross vault element and the keys of the objects built
 * from it. Those parameters are the four corner node keys, a central rise and four side rises, a
 * thickness law with base and key thicknesses, arch widths and thicknesses, piers, truss and load
 * heights. The generated objects are quads, vertices, line restraints and trusses. The constructor
 * runs Init, which sizes the fixed arrays, and the many single-value properties are views into
 * those arrays, so they rely on that sizing. Most setters store the value, set IsGeometryModified
 * and, where a change alters which fields should be visible, call RefreshAttributeProperty. The
 * GetXxx overrides at the end expose this state to code that works through the Element base type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Serializable covers every field, including the four key lists and the fixed-size arrays, for
    /// runtime serialization of the whole object.
    /// </summary>
    [Serializable]
    public class CrossVault : Element
    {
        #region Field

        /// <summary>
        /// The four key lists start empty rather than null, so the list properties and the
        /// GetXxxKeysList overrides return a usable list until a setter replaces it.
        /// </summary>
        private List<int> _quadKeys = new List<int>();
        private List<int> _vertexKeys = new List<int>();
        private List<int> _geometryLineRestraintKeys = new List<int>();
        private List<int> _trussKeys = new List<int>();

        /// <summary>
        /// Init sizes this to four entries, and index i holds the key of node i+1.
        /// NodeKey1..NodeKey4, ToString and CopyFrom all index it directly.
        /// </summary>
        private int[] _nodeKeys; //Nodi del piano
        /// <summary>
        /// This also has four slots. DeleteGroupObjectsKeysList zeroes them in place rather than
        /// reallocating the array.
        /// </summary>
        private int[] _groupObjectsKeys; //identificativo gruppo di oggetti
        private int _materialKey;
        private int _materialSteelKey;

        /// <summary>
        /// The law decides two things: whether GetTopHeightVault adds ThicknessBase or
        /// ThicknessKey, and whether ThicknessKey is browsable in RefreshAttributeProperty.
        /// </summary>
        private ThicknessLawEnum _thicknessLaw;
        /// <summary>
        /// This is read by GetTopHeightVault only when the law is not Constant.
        /// </summary>
        private float _thicknessKey;
        private float _thicknessBase;

        /// <summary>
        /// The three quad sizing fields are locked in the property grid unless IsGeometryCustomized
        /// is true.
        /// </summary>
        private float _quadLengthMax;
        /// <summary>
        /// This is the central rise. Assigning through Freccia copies the same value into the four
        /// side rises below, while the side setters change only their own field.
        /// </summary>
        private float _freccia;
        private float _freccia1;
        private float _freccia2;
        private float _freccia3;
        private float _freccia4;
        private int _quadNumMin1;
        private int _quadNumMin2;

        /// <summary>
        /// This flag controls whether the diagonal arch width, slot 4 of _arcoW, is browsable.
        /// </summary>
        private bool _HasDiagonalArch;
        //arch STRESS
        private float[] _arcoW;     //0,1,2,3=width of archi in generatrix 
        private float[] _arcoTbase; //0,1,2,3=thickness at base section of archi in perimetral 4=diagonal arch
        private float[] _arcoTchiave;//0,1,2,3=thickness at key section of archi in perimetral 4=diagonal arch
        /// <summary>
        /// These are five flags indexed like the arch arrays above. Setting HasPiedritti rewrites
        /// every entry to the opposite of its value.
        /// </summary>
        private bool[] _arcoIsRestrained;
        private bool[] _arcoIsIntradossato;

        /// <summary>
        /// These two template keys are stored as plain ints. Their setters do not mark the geometry
        /// modified or refresh attributes.
        /// </summary>
        private int _areaLoadTemplateKey;
        private int _vaultLoadTemplateKey;
        /// <summary>
        /// These are returned unchanged by GetTopHeightVaultLoad and GetBotHeightVaultLoad. The
        /// bottom value can be raised by the pier rule in SetHeightBotVaultLoad.
        /// </summary>
        private float _heightTopVaultLoad;
        private float _heightBotVaultLoad;

        //Piedritti
        private bool _HasPiedritti;
        /// <summary>
        /// While piers are enabled, this height acts as a lower bound for _heightBotVaultLoad.
        /// </summary>
        private float _piedrittiH;
        private float _piedrittiThickness;

        //Truss
        private bool _HasTruss;

        #endregion

        /// <summary>
        /// Recomputes the browsable and read-only flags shown by the property grid from the current
        /// state. ThicknessKey is shown only under a non-constant law. The three quad sizing fields
        /// are locked unless geometry is customized. Pier thickness and height are shown only with
        /// piers, and ArcoDiagW only with a diagonal arch. Setters that change one of these
        /// conditions call this afterwards. Passing false updates the flags but skips the base
        /// implementation.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            this.SetBrowsableAttribute("ThicknessKey", ThicknessLaw != ThicknessLawEnum.Constant);

            this.SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            this.SetReadOnlyAttribute("QuadNumMin1", !IsGeometryCustomized);
            this.SetReadOnlyAttribute("QuadNumMin2", !IsGeometryCustomized);

            this.SetBrowsableAttribute("PiedrittiT", _HasPiedritti);
            this.SetBrowsableAttribute("PiedrittiH", _HasPiedritti);

            this.SetBrowsableAttribute("ArcoDiagW", _HasDiagonalArch);

            if (raisesTheEvent)
                base.RefreshAttributeProperty();
        }

        #region Properties

        /// <summary>
        /// Both load template keys are hidden in the grid. Their setters only store the key,
        /// without touching IsGeometryModified.
        /// </summary>
        [System.ComponentModel.DisplayName("AreaLoad"),
        System.ComponentModel.Description("Area load applied"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Template(PurposeTypeEnum.AreaLoad),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public int AreaLoadTemplateKey
        {
            get { return _areaLoadTemplateKey; }
            set { _areaLoadTemplateKey = value; }
        }

        [System.ComponentModel.DisplayName("VaultLoad"),
        System.ComponentModel.Description("Vault load applied"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Template(PurposeTypeEnum.VaultLoad),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public int VaultLoadTemplateKey
        {
            get { return _vaultLoadTemplateKey; }
            set { _vaultLoadTemplateKey = value; }
        }

        /// <summary>
        /// Changing either load height calls OnRedraw but leaves IsGeometryModified alone, unlike
        /// the geometry setters in this class.
        /// </summary>
        [System.ComponentModel.DisplayName("HeightTopVaultLoad"),
        System.ComponentModel.Description("Top height of vault load applied"),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.PositiveOrZero),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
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
        /// A direct assignment here is not clamped to the pier height. Only the HasPiedritti and
        /// PiedrittiH setters apply that minimum, so a lower value set here stays until one of them
        /// runs again.
        /// </summary>
        [System.ComponentModel.DisplayName("HeightBotVaultLoad"),
        System.ComponentModel.Description("Bottom height of vault load applied"),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.PositiveOrZero),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float HeightBotVaultLoad
        {
            get { return _heightBotVaultLoad; }
            set
            {
                _heightBotVaultLoad = value;
                OnRedraw();
            }
        }
        #region NodeKeys

        /// <summary>
        /// NodeKey1..NodeKey4, ToString and CopyFrom read indices 0 to 3, so any array assigned
        /// here needs at least four entries.
        /// </summary>
        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVault"),
        TeltaZo.Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }

        /// <summary>
        /// GetGroupObjectsKeysList and the groupObjectsKeys1..4 views below use the same array, so
        /// replacing it here changes what they read.
        /// </summary>
        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVault"),
        TeltaZo.Name("GroupObjectsKeys")]
        public int[] GroupObjectsKeys
        {
            get { return _groupObjectsKeys; }
            set { _groupObjectsKeys = value; }
        }

        /// <summary>
        /// This is read-only in the grid but writable from code. The setter writes straight into
        /// slot 0 of the node array, with no modified flag or event.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Node1"),
        System.ComponentModel.Description("Tag identifier of Node1"),
        System.ComponentModel.ReadOnly(true),
        System.ComponentModel.Browsable(true),
        Style(1, ElementTypeEnum.Node),
        TeltaZo.Serialize()]
        public int NodeKey1
        {
            get { return _nodeKeys[0]; }
            set { _nodeKeys[0] = value; }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Node2"),
        System.ComponentModel.Description("Tag identifier of Node2"),
        System.ComponentModel.ReadOnly(true),
        System.ComponentModel.Browsable(true),
        Style(2, ElementTypeEnum.Node),
        TeltaZo.Serialize()]
        public int NodeKey2
        {
            get { return _nodeKeys[1]; }
            set { _nodeKeys[1] = value; }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Node3"),
        System.ComponentModel.Description("Tag identifier of Node3"),
        System.ComponentModel.ReadOnly(true),
        System.ComponentModel.Browsable(true),
        Style(3, ElementTypeEnum.Node),
        TeltaZo.Serialize()]
        public int NodeKey3
        {
            get { return _nodeKeys[2]; }
            set { _nodeKeys[2] = value; }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Node4"),
        System.ComponentModel.Description("Tag identifier of Node4"),
        System.ComponentModel.ReadOnly(true),
        System.ComponentModel.Browsable(true),
        Style(4, ElementTypeEnum.Node),
        TeltaZo.Serialize()]
        public int NodeKey4
        {
            get { return _nodeKeys[3]; }
            set { _nodeKeys[3] = value; }
        }

        #endregion

        /// <summary>
        /// After storing the law, the setter marks geometry modified and refreshes attributes so
        /// ThicknessKey appears or hides at once. It then raises OnChangedIsGeometryCustomized.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThicknessLaw"),
        System.ComponentModel.Description("Law variation of thickness"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public ThicknessLawEnum ThicknessLaw
        {
            get { return _thicknessLaw; }
            set
            {
                _thicknessLaw = value;

                IsGeometryModified = true;
                RefreshAttributeProperty();
                OnChangedIsGeometryCustomized();
            }
        }

        /// <summary>
        /// This starts hidden by its attribute. RefreshAttributeProperty makes it browsable once
        /// the law is not Constant.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThicknessKey"),
        System.ComponentModel.Description("Thickness at key section of vault"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.PositiveOrZero),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float ThicknessKey
        {
            get { return _thicknessKey; }
            set
            {
                _thicknessKey = value;

                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// This is added to the rise by GetTopHeightVault under a constant law.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThicknessBase"),
        System.ComponentModel.Description("Thickness at base section of vault"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.PositiveOrZero),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float ThicknessBase
        {
            get { return _thicknessBase; }
            set
            {
                _thicknessBase = value;

                IsGeometryModified = true;
            }
        }

        #region STRESS - SPOGLI
        /// <summary>
        /// The single arch thickness properties carry a Serialize attribute but no SavedToDb. The
        /// database copy comes from the whole ArcoTchiave and ArcoTbase arrays further down. Slot 4
        /// is the diagonal arch.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickKeyArchD"),
        System.ComponentModel.Description("Thickness at key section of diagonal arch"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickKeyArchD
        {
            get { return _arcoTchiave[4]; }
            set
            {
                _arcoTchiave[4] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickBaseArchD"),
        System.ComponentModel.Description("Thickness at base section of diagonal arch"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickBaseArchD
        {
            get { return _arcoTbase[4]; }
            set
            {
                _arcoTbase[4] = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Slots 0 to 3 follow the perimeter edges in node order: slot 0 for nodes 1 to 2, slot 1
        /// for nodes 2 to 3, slot 2 for nodes 3 to 4, and slot 3 for nodes 4 to 1.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickKeyArch1"),
        System.ComponentModel.Description("Thickness at key section of perimetral arch betwen nodes 1 and 2"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickKeyArch1
        {
            get { return _arcoTchiave[0]; }
            set
            {
                _arcoTchiave[0] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickBaseArch1"),
        System.ComponentModel.Description("Thickness at base section of perimetral arch betwen nodes 1 and 2"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickBaseArch1
        {
            get { return _arcoTbase[0]; }
            set
            {
                _arcoTbase[0] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickKeyArch2"),
        System.ComponentModel.Description("Thickness at key section of perimetral arch betwen nodes 2 and 3"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickKeyArch2
        {
            get { return _arcoTchiave[1]; }
            set
            {
                _arcoTchiave[1] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickBaseArch2"),
        System.ComponentModel.Description("Thickness at base section of perimetral arch betwen nodes 2 and 3"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickBaseArch2
        {
            get { return _arcoTbase[1]; }
            set
            {
                _arcoTbase[1] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickKeyArch3"),
        System.ComponentModel.Description("Thickness at key section of perimetral arch betwen nodes 3 and 4"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickKeyArch3
        {
            get { return _arcoTchiave[2]; }
            set
            {
                _arcoTchiave[2] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickBaseArch3"),
        System.ComponentModel.Description("Thickness at base section of perimetral arch betwen nodes 3 and 4"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickBaseArch3
        {
            get { return _arcoTbase[2]; }
            set
            {
                _arcoTbase[2] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickKeyArch4"),
        System.ComponentModel.Description("Thickness at key section of perimetral arch betwen nodes 4 and 1"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickKeyArch4
        {
            get { return _arcoTchiave[3]; }
            set
            {
                _arcoTchiave[3] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("ThickBaseArch4"),
        System.ComponentModel.Description("Thickness at base section of perimetral arch betwen nodes 4 and 1"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ThickBaseArch4
        {
            get { return _arcoTbase[3]; }
            set
            {
                _arcoTbase[3] = value;
                IsGeometryModified = true;
            }
        }
        #endregion

        /// <summary>
        /// Setting the central rise overwrites all four side rises with the same value, so side
        /// rises set earlier through Freccia1..Freccia4 are replaced. For example, Freccia1 = 1.8
        /// followed by Freccia = 2.5 leaves all five fields at 2.5. Set side rises after this
        /// property to keep them different.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Rise"),
        System.ComponentModel.Description("Rise at center point of the cross vault "),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float Freccia
        {
            get { return _freccia; }
            set
            {
                _freccia = value;
                _freccia1 = value;
                _freccia2 = value;
                _freccia3 = value;
                _freccia4 = value;

                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }

        /// <summary>
        /// Changes only the side between nodes 1 and 2. The Freccia getter still returns the
        /// central value, and GetTopHeightVault ignores the side rises.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Rise1"),
        System.ComponentModel.Description("Rise on the side of the barrel vault identified by nodes 1 and 2"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float Freccia1
        {
            get { return _freccia1; }
            set
            {
                _freccia1 = value;
                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Rise2"),
        System.ComponentModel.Description("Rise on the side of the cross vault identified by nodes 2 and 3"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float Freccia2
        {
            get { return _freccia2; }
            set
            {
                _freccia2 = value;
                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Rise3"),
        System.ComponentModel.Description("Rise on the side of the cross vault identified by nodes 3 and 4"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float Freccia3
        {
            get { return _freccia3; }
            set
            {
                _freccia3 = value;
                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }

        /// <summary>
        /// This fourth side covers the edge from node 4 back to node 1. Like the other sides, it is
        /// overwritten whenever Freccia is set.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Rise3"),
        System.ComponentModel.Description("Rise on the side of the cross vault identified by nodes 4 and 1"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float Freccia4
        {
            get { return _freccia4; }
            set
            {
                _freccia4 = value;
                IsGeometryModified = true;
                OnChangedIsGeometryCustomized();
            }
        }

        /// <summary>
        /// Raises the bottom load height to at least the pier height, and never lowers it. For
        /// example, piers of 3.0 with a bottom height of 1.2 give 3.0, while a bottom height of 4.0
        /// stays 4.0. Without piers it does nothing, so turning piers off keeps any raised value.
        /// </summary>
        private void SetHeightBotVaultLoad()
        {
            if (_HasPiedritti)
                _heightBotVaultLoad = Math.Max(_piedrittiH, _heightBotVaultLoad);
        }

        /// <summary>
        /// The field is written before SetHeightBotVaultLoad because that helper reads
        /// _HasPiedritti to decide whether to apply the pier minimum.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("HasPiers"),
        System.ComponentModel.Description("If checked piers stand below vault"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public bool HasPiedritti
        {
            get { return _HasPiedritti; }
            set
            {
                _HasPiedritti = value;

                SetHeightBotVaultLoad();

                // Every arch restraint flag, all five, becomes the opposite of the new value: true
                // with no piers and false with piers. Any per-arch settings made through
                // arcoIsRestrained1..5 are overwritten.
                for (int i = 0; i < _arcoIsRestrained.Length; i++)
                    _arcoIsRestrained[i] = !value;

                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Ti"),
        System.ComponentModel.Description("Thickness of piers"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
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
        /// Applies the same minimum as HasPiedritti, so increasing the pier height while piers are
        /// on can also increase HeightBotVaultLoad.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Hi"),
        System.ComponentModel.Description("Height of piers"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float PiedrittiH
        {
            get { return _piedrittiH; }
            set
            {
                _piedrittiH = value;

                SetHeightBotVaultLoad();

                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Refreshes attributes so ArcoDiagW is browsable only while this is true. The diagonal
        /// arch thickness properties are not toggled.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("HasDiagonalArch"),
        System.ComponentModel.Description("If checked the cross vault has diagonal archs"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public bool HasDiagonalArch
        {
            get { return _HasDiagonalArch; }
            set
            {
                _HasDiagonalArch = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }
        #region Stress - Archi

        /// <summary>
        /// This is stored in slot 4, the diagonal slot, of the width array shared with
        /// ArcoW1..ArcoW4.
        /// </summary>
        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("Wd"),
        System.ComponentModel.Description("Width of diagonal arch"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ArcoDiagW
        {
            get { return _arcoW[4]; }
            set
            {
                _arcoW[4] = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// These whole-array properties are hidden and carry SavedToDb. The indexed views read
        /// slots 0 to 4, so an assigned array needs the five entries that Init allocates.
        /// </summary>
        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVault"),
        TeltaZo.Name("ArcoW")]
        public float[] ArcoW
        {
            get { return _arcoW; }
            set { _arcoW = value; }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("W1"),
        System.ComponentModel.Description("Width of arch on edge1"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ArcoW1
        {
            get { return _arcoW[0]; }
            set
            {
                _arcoW[0] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("W2"),
        System.ComponentModel.Description("Width of arch on edge2"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ArcoW2
        {
            get { return _arcoW[1]; }
            set
            {
                _arcoW[1] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("W3"),
        System.ComponentModel.Description("Width of arch on edge3"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ArcoW3
        {
            get { return _arcoW[2]; }
            set
            {
                _arcoW[2] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Category("Geometry"),
        System.ComponentModel.DisplayName("W4"),
        System.ComponentModel.Description("Width of arch on edge4"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        TeltaZo.Serialize()]
        public float ArcoW4
        {
            get { return _arcoW[3]; }
            set
            {
                _arcoW[3] = value;
                IsGeometryModified = true;
            }
        }

        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVault"),
        TeltaZo.Name("ArcoTbase")]
        public float[] ArcoTbase
        {
            get { return _arcoTbase; }
            set { _arcoTbase = value; }
        }

        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVault"),
        TeltaZo.Name("ArcoTchiave")]
        public float[] ArcoTchiave
        {
            get { return _arcoTchiave; }
            set { _arcoTchiave = value; }
        }

        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVault"),
        TeltaZo.Name("ArcoIsRestrained")]
        public bool[] ArcoIsRestrained
        {
            get { return _arcoIsRestrained; }
            set { _arcoIsRestrained = value; }
        }

        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVault"),
        TeltaZo.Name("ArcoIsIntradossato")]
        public bool[] ArcoIsIntradossato
        {
            get { return _arcoIsIntradossato; }
            set { _arcoIsIntradossato = value; }
        }

        /// <summary>
        /// These per-slot views are serialized under names numbered 1 to 5, and name n maps to
        /// index n-1. ArcoIsRestrained5 is therefore slot 4, the diagonal arch.
        /// </summary>
        [TeltaZo.Serialize("ArcoIsRestrained1")]
        public bool arcoIsRestrained1
        {
            get { return _arcoIsRestrained[0]; }
            set { _arcoIsRestrained[0] = value; }
        }
        [TeltaZo.Serialize("ArcoIsRestrained2")]
        public bool arcoIsRestrained2
        {
            get { return _arcoIsRestrained[1]; }
            set { _arcoIsRestrained[1] = value; }
        }
        [TeltaZo.Serialize("ArcoIsRestrained3")]
        public bool arcoIsRestrained3
        {
            get { return _arcoIsRestrained[2]; }
            set { _arcoIsRestrained[2] = value; }
        }
        [TeltaZo.Serialize("ArcoIsRestrained4")]
        public bool arcoIsRestrained4
        {
            get { return _arcoIsRestrained[3]; }
            set { _arcoIsRestrained[3] = value; }
        }
        [TeltaZo.Serialize("ArcoIsRestrained5")]
        public bool arcoIsRestrained5
        {
            get { return _arcoIsRestrained[4]; }
            set { _arcoIsRestrained[4] = value; }
        }

        /// <summary>
        /// These follow the same numbering as the restraint views. ArcoIsIntradossato5 maps to slot
        /// 4, the diagonal arch.
        /// </summary>
        [TeltaZo.Serialize("ArcoIsIntradossato1")]
        public bool arcoIsIntradossato1
        {
            get { return _arcoIsIntradossato[0]; }
            set { _arcoIsIntradossato[0] = value; }
        }
        [TeltaZo.Serialize("ArcoIsIntradossato2")]
        public bool arcoIsIntradossato2
        {
            get { return _arcoIsIntradossato[1]; }
            set { _arcoIsIntradossato[1] = value; }
        }
        [TeltaZo.Serialize("ArcoIsIntradossato3")]
        public bool arcoIsIntradossato3
        {
            get { return _arcoIsIntradossato[2]; }
            set { _arcoIsIntradossato[2] = value; }
        }
        [TeltaZo.Serialize("ArcoIsIntradossato4")]
        public bool arcoIsIntradossato4
        {
            get { return _arcoIsIntradossato[3]; }
            set { _arcoIsIntradossato[3] = value; }
        }
        [TeltaZo.Serialize("ArcoIsIntradossato5")]
        public bool arcoIsIntradossato5
        {
            get { return _arcoIsIntradossato[4]; }
            set { _arcoIsIntradossato[4] = value; }
        }
        #endregion

        /// <summary>
        /// The value is stored even while Element.SuspendEvents is set. In that case the setter
        /// returns before setting the modified flag or calling InvokeGeometryCustomized, so the
        /// change is silent.
        /// </summary>
        [System.ComponentModel.Category("Advanced"),
        System.ComponentModel.DisplayName("QuadLengthMax"),
        System.ComponentModel.Description("Max length of quads"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Dimension(DimensionalFigureEnum.Len),
        Validation(ValidationTypeEnum.Positive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public float QuadLengthMax
        {
            get { return _quadLengthMax; }
            set
            {
                _quadLengthMax = value;
                if (Element.SuspendEvents) return;
                IsGeometryModified = true;
                InvokeGeometryCustomized();
            }
        }

        /// <summary>
        /// RefreshAttributeProperty keeps this read-only unless geometry is customized. It follows
        /// the same suspend rule as QuadLengthMax.
        /// </summary>
        [System.ComponentModel.Category("Advanced"),
        System.ComponentModel.DisplayName("QuadNumMin1"),
        System.ComponentModel.Description("Number of quads in local direction 1"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Dimension(DimensionalFigureEnum.Pure),
        Validation(ValidationTypeEnum.IntegerPositive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public int QuadNumMin1
        {
            get { return _quadNumMin1; }
            set
            {
                _quadNumMin1 = value;
                if (Element.SuspendEvents) return;
                IsGeometryModified = true;
                InvokeGeometryCustomized();
            }
        }

        [System.ComponentModel.Category("Advanced"),
        System.ComponentModel.DisplayName("QuadNumMin2"),
        System.ComponentModel.Description("Number of quads in local direction 2"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(false),
        Dimension(DimensionalFigureEnum.Pure),
        Validation(ValidationTypeEnum.IntegerPositive),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public int QuadNumMin2
        {
            get { return _quadNumMin2; }
            set
            {
                _quadNumMin2 = value;
                if (Element.SuspendEvents) return;
                IsGeometryModified = true;
                InvokeGeometryCustomized();
            }
        }

        /// <summary>
        /// Identificativo dei quad associati all'oggetto
        /// </summary>
        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVaultQuadKeys"), IndexDb(true),
    TeltaZo.SerializeList("QuadKeys", false, false, 0, "Row", false, false, rowName = "QuadKey")]
        public List<int> QuadKeys
        {
            // Returns the live list, so callers that add or remove quad keys change this vault's
            // own list.
            get { return _quadKeys; }
            set { _quadKeys = value; }
        }

        /// <summary>
        /// Identificativo dei vertici associati all'oggetto
        /// </summary>
        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVaultVertexKeys"), IndexDb(true),
        TeltaZo.SerializeList("VertexKeys", false, false, 0, "Row", false, false, rowName = "VertexKey")]
        public List<int> VertexKeys
        {
            get { return _vertexKeys; }
            set { _vertexKeys = value; }
        }

        /// <summary>
        /// Identificativo dei vincoli inseriti nei lati del piano
        /// </summary>
        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVaultRestraintKeys"), IndexDb(true),
        TeltaZo.SerializeList("GeometryLineRestraintKeys", false, false, 0, "Row", false, false, rowName = "GeometryLineRestraintKey")]
        public List<int> GeometryLineRestraintKeys
        {
            get { return _geometryLineRestraintKeys; }
            set { _geometryLineRestraintKeys = value; }
        }

        /// <summary>
        /// Identificativo delle travi nei lati del piano
        /// </summary>
        [System.ComponentModel.Browsable(false), SavedToDb("dbo.CrossVaultTrussKeys"), IndexDb(true),
        TeltaZo.SerializeList("TrussKeys", false, false, 0, "TrussKey", false, false)]
        public List<int> TrussKeys
        {
            get { return _trussKeys; }
            set { _trussKeys = value; }
        }


        /// <summary>
        /// This only marks geometry modified. It does not refresh attributes, so MaterialSteelKey
        /// stays browsable whether or not a truss is present.
        /// </summary>
        [System.ComponentModel.Category("Truss"),
        System.ComponentModel.DisplayName("Truss elements on each side"),
        System.ComponentModel.Description("If checked add a truss"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public bool HasTruss
        {
            get { return _HasTruss; }
            set
            {
                _HasTruss = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// This is the steel material used for the truss. Unlike MaterialKey, its setter also calls
        /// RefreshAttributeProperty.
        /// </summary>
        [System.ComponentModel.Category("Truss"),
        System.ComponentModel.DisplayName("Material"),
        System.ComponentModel.Description("Material"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Template(PurposeTypeEnum.SteelMaterial),
        SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public int MaterialSteelKey
        {
            get { return _materialSteelKey; }
            set
            {
                _materialSteelKey = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }


        /// <summary>
        /// Identificativo materiale
        /// </summary>
        [System.ComponentModel.Category("Material"),
        System.ComponentModel.DisplayName("Material"),
        System.ComponentModel.Description("Material"),
        System.ComponentModel.ReadOnly(false),
        System.ComponentModel.Browsable(true),
        Template(PurposeTypeEnum.MasonryMaterial), SavedToDb("dbo.CrossVault"),
        TeltaZo.Serialize()]
        public int MaterialKey
        {
            // This is the masonry material key. CopyFrom copies it, but it does not copy
            // MaterialSteelKey.
            get { return _materialKey; }
            set
            {
                _materialKey = value;
                IsGeometryModified = true;
            }
        }
        #endregion


        /// <summary>
        /// All arrays are allocated in Init, so every indexed property is usable as soon as the
        /// object is constructed.
        /// </summary>
        public CrossVault()
        {
            Init();
        }

        private void Init()
        {
            // A new vault starts flagged as modified.
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.CrossVault;

            // Node and group arrays get four slots, one per corner node. The arch arrays get five:
            // four perimeter edges plus the diagonal at index 4. Numbers start at zero and flags
            // start false.
            _nodeKeys = new int[4];
            _groupObjectsKeys = new int[4];
            _arcoTbase = new float[5];
            _arcoTchiave = new float[5];
            _arcoW = new float[5];
            _arcoIsRestrained = new bool[5];
            _arcoIsIntradossato = new bool[5];
        }

        /// <summary>
        /// Copies node keys, all rises, quad sizing, the thickness law and values, and the masonry
        /// material straight into fields, bypassing the setters. As a result no modified flag,
        /// attribute refresh or geometry event fires here. Arch arrays, piers, diagonal arch,
        /// truss, steel material, load templates and heights, group keys and the key lists keep
        /// this instance's values.
        /// </summary>
        public void CopyFrom(CrossVault parent)
        {
            // The loop runs to the parent's array length and writes into this vault's four-slot
            // array, so both arrays must hold the same number of entries.
            for (int i = 0; i < parent.NodeKeys.Length; i++)
            {
                _nodeKeys[i] = parent.NodeKeys[i];
            }

            _freccia = parent.Freccia;
            _freccia1 = parent.Freccia1;
            _freccia2 = parent.Freccia2;
            _freccia3 = parent.Freccia3;
            _freccia4 = parent.Freccia4;
            _quadLengthMax = parent.QuadLengthMax;
            _quadNumMin1 = parent.QuadNumMin1;
            _quadNumMin2 = parent.QuadNumMin2;
            _thicknessBase = parent.ThicknessBase;
            _thicknessKey = parent.ThicknessKey;
            _thicknessLaw = parent.ThicknessLaw;
            _materialKey = parent.MaterialKey;

            //Push regole Layer sul child;
            LayerKey = parent.LayerKey;
        }

        #region Metodi
        /// <summary>
        /// Produces the name followed by the four node keys, for example "Id=V1, n1=10, n2=11,
        /// n3=12, n4=13".
        /// </summary>
        public override string ToString()
        {
            return "Id=" + Name + ", n1=" + _nodeKeys[0].ToString() + ", n2=" + _nodeKeys[1].ToString() + ", n3=" + _nodeKeys[2].ToString() + ", n4=" + _nodeKeys[3].ToString();
        }

        /// <summary>
        /// These return the internal array and lists themselves, not copies, so changes made by
        /// callers affect this vault directly.
        /// </summary>
        public override int[] GetNodeKeysList() { return _nodeKeys; }
        public override List<int> GetQuadKeysList() { return _quadKeys; }
        public override List<int> GetVertexKeysList() { return _vertexKeys; }
        public override List<int> GetGeometryLineRestraintKeysList() { return _geometryLineRestraintKeys; }
        public override List<int> GetTrussKeysList() { return _trussKeys; }

        public override float GetTopHeightVault()
        {
            // Top of the vault is the rise plus the key-section thickness. Example: rise 2.5 and
            // key thickness 0.3 give 2.8. The side rises Freccia1..Freccia4 are not used here.
            // Under a constant law ThicknessKey is hidden and ThicknessBase is added instead.
            return _freccia + (_thicknessLaw == ThicknessLawEnum.Constant ? _thicknessBase : ThicknessKey);
        }

        /// <summary>
        /// These return the stored values as they are. The bottom one may already have been raised
        /// to the pier height.
        /// </summary>
        public override float GetTopHeightVaultLoad()
        {
            return _heightTopVaultLoad;
        }

        public override float GetBotHeightVaultLoad()
        {
            return _heightBotVaultLoad;
        }

        public override int[] GetGroupObjectsKeysList()
        {
            return _groupObjectsKeys;
        }

        /// <summary>
        /// Zeroes each slot in place and keeps the four-entry array, so groupObjectsKeys1..4 and
        /// GetGroupObjectsKeysList still work afterwards and read zeros.
        /// </summary>
        public override void DeleteGroupObjectsKeysList()
        {
            for (int i = 0; i < _groupObjectsKeys.Length; i++)
            {
                _groupObjectsKeys[i] = 0;
            }
        }
        #endregion

        #region KeyeproptiesInterlocking
        /// <summary>
        /// These per-slot views are serialized as GroupObjectsKey1 to GroupObjectsKey4 and map to
        /// indices 0 to 3 of the group array.
        /// </summary>
        [TeltaZo.Serialize("GroupObjectsKey1")]
        public int groupObjectsKeys1
        {
            get { return _groupObjectsKeys[0]; }
            set { _groupObjectsKeys[0] = value; }
        }

        [TeltaZo.Serialize("GroupObjectsKey2")]
        public int groupObjectsKeys2
        {
            get { return _groupObjectsKeys[1]; }
            set { _groupObjectsKeys[1] = value; }
        }

        [TeltaZo.Serialize("GroupObjectsKey3")]
        public int groupObjectsKeys3
        {
            get { return _groupObjectsKeys[2]; }
            set { _groupObjectsKeys[2] = value; }
        }

        [TeltaZo.Serialize("GroupObjectsKey4")]
        public int groupObjectsKeys4
        {
            get { return _groupObjectsKeys[3]; }
            set { _groupObjectsKeys[3] = value; }
        }
        #endregion
    }
}
