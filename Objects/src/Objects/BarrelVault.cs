/*
 * Models a barrel vault element defined by four corner nodes. It holds the vault's rises, base
 * angles, thickness law and thickness values, mesh settings, pier and restraint options, load
 * template keys, and the key lists of its quads, vertices and line restraints. Most geometric
 * values live in one VaultProperties instance that the public properties read and write, while
 * material, pier, restraint and load values are fields of this class. Setters mark the geometry as
 * modified and, unless SuspendEvents is set, call OnRedraw, InvokeGeometryCustomized or
 * RefreshAttributeProperty; the last one adjusts property-grid attributes by property name to
 * match the thickness law, plan shape and pier flags. Attributes on each property name its
 * database table and serialized tag, and the Get...List overrides return the element's own arrays
 * and lists rather than copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects
{
    [Serializable]
    public class BarrelVault : Element
    {
        /// <summary>
        /// Backing store for rises, angles, thickness law and values, and mesh settings. The
        /// matching properties forward to it, the Properties setter replaces the whole instance,
        /// and CopyFrom writes into the existing instance value by value.
        /// </summary>
        private VaultProperties _properties;

        #region DbColumns
        /// <summary>
        /// Four corner node keys, with indexes 0 to 3 serving NodeKey1 to NodeKey4. ToString and
        /// the NodeKey properties index it directly, so an array with fewer than four entries set
        /// through NodeKeys makes them throw IndexOutOfRangeException.
        /// </summary>
        private int[] _nodeKeys;
        /// <summary>
        /// Each of these key lists is saved in its own table (see the attributes on QuadKeys,
        /// VertexKeys and GeometryLineRestraintKeys) and is returned by reference from the matching
        /// Get...KeysList override.
        /// </summary>
        private List<int> _quadKeys = new List<int>();
        private List<int> _vertexKeys = new List<int>();
        private List<int> _geometryLineRestraintKeys = new List<int>();

        /// <summary>
        /// Two group keys, read and written at indexes 0 and 1 through groupObjectsKeys1 and
        /// groupObjectsKeys2.
        /// </summary>
        private int[] _groupObjectsKeys;

        /// <summary>
        /// Load template keys; their setters only store the value and raise no modification flag or
        /// redraw.
        /// </summary>
        private int _areaLoadTemplateKey;

        private int _vaultLoadTemplateKey;
        /// <summary>
        /// Heights returned by GetTopHeightVaultLoad and GetBotHeightVaultLoad; setting them calls
        /// OnRedraw but leaves IsGeometryModified unchanged.
        /// </summary>
        private float _heightTopVaultLoad;

        private float _heightBotVaultLoad;



        private int _materialKey;
        /// <summary>
        /// Pier sizes start at height 400 and thickness 50 on both sides. They appear in the grid
        /// only when the matching HasPier flag is true, and the top thicknesses are never shown.
        /// </summary>
        private float _pierLeftH = 400.0f;
        private float _pierLeftTbot = 50.0f;
        private float _pierLeftTtop = 50.0f;
        private float _pierRightH = 400.0f;
        private float _pierRightTbot = 50.0f;
        private float _pierRightTtop = 50.0f;
        #endregion

        /// <summary>
        /// RefreshAttributeProperty reads the plan shape and the two pier flags to decide which
        /// properties are shown and how they are labelled.
        /// </summary>
        private bool _isPlaneRectangular = false;
        private bool _HasPierLeft = false;
        private bool _HasPierRight = false;
        /// <summary>
        /// The restraint flags are overwritten with the negation of the pier flags whenever
        /// HasPierLeft or HasPierRight is set.
        /// </summary>
        private bool _IsRestrainedLeft = false;
        private bool _IsRestrainedRight = false;

        /// <summary>
        /// Public node fields hidden from the property grid; unlike the keyed properties, they
        /// carry no SavedToDb or Serialize attribute.
        /// </summary>
        [Browsable(false)]
        public Node NodeInKey1;
        [Browsable(false)]
        public Node NodeInKey2;

        /// <summary>
        /// Rebuilds property-grid attributes from the current state, addressing each property by a
        /// string name, so every string here must match a property name exactly. When
        /// raisesTheEvent is false the attributes are still changed, but
        /// base.RefreshAttributeProperty is not called.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // ThicknessKey only matters for a variable law, so it is hidden under a Constant law
            // and ThicknessBase is relabelled as the single thickness. Otherwise ThicknessBase is
            // presented as the bottom value.
            SetBrowsableAttribute("ThicknessKey", _properties.ThicknessLaw != ThicknessLawEnum.Constant);
            if (_properties.ThicknessLaw == ThicknessLawEnum.Constant)
            {
                SetDisplayNameAttribute("ThicknessBase", "Thickness");
                SetDescriptionAttribute("ThicknessBase", "Thickness of barrel vault");
            }
            else
            {
                SetDisplayNameAttribute("ThicknessBase", "ThickBase");
                SetDescriptionAttribute("ThicknessBase", "Bottom thickness of barrel vault");
            }
            // Mesh settings are editable only while IsGeometryCustomized is true.
            SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin1", !IsGeometryCustomized);
            SetReadOnlyAttribute("QuadNumMin2", !IsGeometryCustomized);

            // A rectangular plan has one rise, so Freccia2 is hidden and Freccia1 gets a plain
            // label. For other plans, Freccia1 is described as the rise on the side of nodes 1 and
            // 2. Both angles stay visible in every case.
            SetBrowsableAttribute("Freccia2", !_isPlaneRectangular);
            SetBrowsableAttribute("Angolo1", true);
            SetBrowsableAttribute("Angolo2", true);
            if (_isPlaneRectangular)
            {
                SetDisplayNameAttribute("Freccia1", "Rise");
                SetDescriptionAttribute("Freccia1", "Rise of the barrel vault");
            }
            else
            {
                SetDisplayNameAttribute("Freccia1", "Rise1");
                SetDescriptionAttribute("Freccia1", "Rise on the side of the barrel vault identified by nodes 1 and 2");
            }


            // Pier bottom thickness and height follow the pier flags. The top thicknesses stay
            // hidden even when a pier is present, though they still carry SavedToDb and keep their
            // values.
            SetBrowsableAttribute("PierLeftTbot", _HasPierLeft);
            SetBrowsableAttribute("PierLeftTtop", false);
            SetBrowsableAttribute("PierLeftH", _HasPierLeft);

            SetBrowsableAttribute("PierRightTbot", _HasPierRight);
            SetBrowsableAttribute("PierRightTtop", false);
            SetBrowsableAttribute("PierRightH", _HasPierRight);

            // RAISES TO THE SUPER-CLASS.
            if (raisesTheEvent)
                base.RefreshAttributeProperty(raisesTheEvent);
        }

        public BarrelVault()
        {
            Init();
        }

        /// <summary>
        /// Gives each new element its own VaultProperties and starts it with IsGeometryModified
        /// set. It sizes _nodeKeys for the four corners and _groupObjectsKeys for its two
        /// accessors.
        /// </summary>
        private void Init()
        {
            _properties = new VaultProperties();
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.BarrelVault;

            _nodeKeys = new int[4];

            // vengono allocati tutti e due gli elementi ma NOn possono assumere valori di KEY validi contemporeaneamente
            // se quadrilaterale per quest'ultimo resteranno valori nulli
            _groupObjectsKeys = new int[2];
        }

        /// <summary>
        /// Sets material and core geometry in one call by writing the field and VaultProperties
        /// directly, so no setter side effects run. IsGeometryModified, OnRedraw,
        /// InvokeGeometryCustomized and RefreshAttributeProperty are not triggered, and the mesh
        /// settings and plan shape keep their values. ThicknessKey can be omitted under a Constant
        /// law.
        /// </summary>
        public void SetVaultProperties(int MaterialKey, float f1, float f2, float ang1, float ang2,
            ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey = 0f)
        {
            _materialKey = MaterialKey;

            _properties.Freccia1 = f1;
            _properties.Freccia2 = f2;
            _properties.Angolo1 = ang1;
            _properties.Angolo2 = ang2;
            _properties.ThicknessKey = ThicknessKey;
            _properties.ThicknessBase = ThicknessBase;
            _properties.ThicknessLaw = ThicknessLaw;
        }

        /// <summary>
        /// Copies node keys, every VaultProperties value, material and layer from myGV, which must
        /// not be null. Pier sizes, pier and restraint flags, plan shape, load templates, load
        /// heights, and the quad, vertex, restraint and group keys are not copied. The
        /// VaultProperties and material values are written directly, so their setters' side effects
        /// do not run.
        /// </summary>
        public void CopyFrom(BarrelVault myGV)
        {
            // Copies by position over the source's length, so a source array longer than this
            // element's four entries throws IndexOutOfRangeException.
            for (int i = 0; i < myGV.NodeKeys.Length; i++) _nodeKeys[i] = myGV.NodeKeys[i];

            _properties.Freccia1 = myGV.Properties.Freccia1;
            _properties.Freccia2 = myGV.Properties.Freccia2;
            _properties.Angolo1 = myGV.Properties.Angolo1;
            _properties.Angolo2 = myGV.Properties.Angolo2;
            _properties.QuadLengthMax = myGV.Properties.QuadLengthMax;
            _properties.QuadNumMin1 = myGV.Properties.QuadNumMin1;
            _properties.QuadNumMin2 = myGV.Properties.QuadNumMin2;
            _properties.ThicknessBase = myGV.Properties.ThicknessBase;
            _properties.ThicknessKey = myGV.Properties.ThicknessKey;
            _properties.ThicknessLaw = myGV.Properties.ThicknessLaw;

            _materialKey = myGV.MaterialKey;
            LayerKey = myGV.LayerKey;
        }

        /// <summary>
        /// For example, Name "V1" with node keys 3, 7, 8 and 4 gives "Id=V1, n1=3, n2=7, n3=8,
        /// n4=4".
        /// </summary>
        public override string ToString()
        {
            string res = "Id=" + Name +
                                ", n1=" + _nodeKeys[0].ToString() + ", n2=" + _nodeKeys[1].ToString() + ", n3=" + _nodeKeys[2].ToString() + ", n4=" + _nodeKeys[3].ToString();

            return res;
        }

        /// <summary>
        /// Setting a new array replaces the one used by groupObjectsKeys1, groupObjectsKeys2 and
        /// DeleteGroupObjectsKeysList; those accessors need at least two entries.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.BarrelVault")]
        [Name("GroupObjectsKeys")]
        public int[] GroupObjectsKeys { get { return _groupObjectsKeys; } set { _groupObjectsKeys = value; } }

        [Category("Material")]
        [DisplayName("Material")]
        [Description("Material")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("MaterialKey")]
        public int MaterialKey
        {
            get { return _materialKey; }
            set
            {
                // Unlike most geometry setters, this one ignores SuspendEvents: it always marks
                // the geometry as modified and calls OnRedraw.
                _materialKey = value;
                IsGeometryModified = true;
                OnRedraw();
            }
        }

        [DisplayName("AreaLoad")]
        [Description("Loadtemplate area applied")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Template(PurposeTypeEnum.AreaLoad)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("AreaLoadTemplateKey")]
        public int AreaLoadTemplateKey
        {
            get { return _areaLoadTemplateKey; }
            set
            {
                // Only stores the key; VaultLoadTemplateKey behaves the same way.
                _areaLoadTemplateKey = value;
            }
        }

        [DisplayName("VaultLoad")]
        [Description("Loadtemplate vault applied")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Template(PurposeTypeEnum.VaultLoad)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("VaultLoadTemplateKey")]
        public int VaultLoadTemplateKey
        {
            get { return _vaultLoadTemplateKey; }
            set
            {
                _vaultLoadTemplateKey = value;
            }
        }

        [DisplayName("HeigthTopVaultLoad")]
        [Description("Top height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("HeightTopVaultLoad")]
        public float HeightTopVaultLoad
        {
            get { return _heightTopVaultLoad; }
            set
            {
                // Calls OnRedraw without setting IsGeometryModified and without checking
                // SuspendEvents; HeightBotVaultLoad behaves the same way.
                _heightTopVaultLoad = value;
                OnRedraw();
            }
        }

        [DisplayName("HeightBotVaultLoad")]
        [Description("Bottom height of vault load applied")]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.BarrelVault")]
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
        /// Replacing this instance changes every property that forwards to _properties at once. It
        /// does not mark the geometry modified or refresh attributes.
        /// </summary>
        [Browsable(false)]
        public VaultProperties Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// Returns and accepts the array itself, so changes made to it from outside are seen by
        /// NodeKey1 to NodeKey4 and ToString.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.BarrelVault")]
        [Name("NodeKeys")]
        public int[] NodeKeys { get { return _nodeKeys; } set { _nodeKeys = value; } }

        /// <summary>
        /// Read-only in the grid and carries Serialize but not SavedToDb; the database column comes
        /// from NodeKeys at index 0. NodeKey2 to NodeKey4 follow the same pattern for indexes 1 to
        /// 3.
        /// </summary>
        [Category("Geometry")]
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

        [Category("Geometry")]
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

        [Category("Geometry")]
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

        [Category("Geometry")]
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
        
        [Category("Geometry")]
        [DisplayName("ThickLaw")]
        [Description("Law variation of the thickness")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("ThicknessLaw")]
        public ThicknessLawEnum ThicknessLaw
        {
            get { return _properties.ThicknessLaw; }
            set
            {
                // IsGeometryModified is set before the SuspendEvents check, so a law change made
                // while events are suspended is still flagged. ThicknessKey and ThicknessBase set
                // the flag only after their check.
                _properties.ThicknessLaw = value;
                IsGeometryModified = true;
                if (SuspendEvents)
                    return;
                // Attributes are refreshed here because the law decides whether ThicknessKey is
                // shown and how ThicknessBase is labelled.
                RefreshAttributeProperty();
                OnRedraw();
            }
        }

        [Category("Geometry")]
        [DisplayName("ThickKey")]
        [Description("Thickness at key section of the vault")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("ThicknessKey")]
        public float ThicknessKey
        {
            get { return _properties.ThicknessKey; }
            set
            {
                // With SuspendEvents set, only the value is stored: IsGeometryModified stays as it
                // was and OnRedraw is not called. ThicknessBase and the mesh setters follow the
                // same order.
                _properties.ThicknessKey = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                OnRedraw();
            }
        }

        [Category("Geometry")]
        [DisplayName("ThickBase")]
        [Description("Thickness at base section of the vault")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("ThicknessBase")]
        public float ThicknessBase
        {
            get { return _properties.ThicknessBase; }
            set
            {
                _properties.ThicknessBase = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                OnRedraw();
            }
        }

        /// <summary>
        /// Setting this does not call RefreshAttributeProperty, so Freccia2's visibility and
        /// Freccia1's label change only on the next refresh.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("IsPlaneRectangular")]
        public bool IsPlaneRectangular { get { return _isPlaneRectangular; } set { _isPlaneRectangular = value; } }

        [Category("Geometry")]
        [DisplayName("Rise1")]
        [Description("Rise of the vault among nodes 1 and 2")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("Freccia1")]
        public float Freccia1
        {
            get { return _properties.Freccia1; }
            set
            {
                _properties.Freccia1 = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                // Rise and angle setters also call InvokeGeometryCustomized, which the thickness
                // and mesh setters do not.
                InvokeGeometryCustomized();
                OnRedraw();
            }
        }

        [Category("Geometry")]
        [DisplayName("Rise2")]
        [Description("Rise of the vault among nodes 3 and 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("Freccia2")]
        public float Freccia2
        {
            get { return _properties.Freccia2; }
            set
            {
                _properties.Freccia2 = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                InvokeGeometryCustomized();
                OnRedraw();
            }
        }

        /// <summary>
        /// The validation attribute limits the angle to 0 through 90, while the setter itself
        /// stores whatever value it receives; Angolo2 has the same limits.
        /// </summary>
        [Category("Geometry")]
        [DisplayName("Angle1")]
        [Description("Angle at the base of barrel vault placed among nodes 1 e 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.PositiveOrZero, MinValue = 0, MaxValue = 90)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("Angolo1")]
        public float Angolo1
        {
            get { return _properties.Angolo1; }
            set
            {
                _properties.Angolo1 = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                InvokeGeometryCustomized();
                OnRedraw();
            }
        }

        [Category("Geometry")]
        [DisplayName("Angle2")]
        [Description("Angle at the base of barrel vault placed among nodes 2 e 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.PositiveOrZero, MinValue = 0, MaxValue = 90)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("Angolo2")]
        public float Angolo2
        {
            get { return _properties.Angolo2; }
            set
            {
                _properties.Angolo2 = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                InvokeGeometryCustomized();
                OnRedraw();
            }
        }

        [Category("Restraint")]
        [DisplayName("IsRestrainedLeft")]
        [Description("If checked restraint the vault placed among nodes 1 and 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("IsRestrainedLeft")]
        public bool IsRestrainedLeft
        {
            get { return _IsRestrainedLeft; }
            set
            {                
                // With SuspendEvents set, only the flag is stored. Otherwise attributes are
                // refreshed, but OnRedraw is not called.
                _IsRestrainedLeft = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Restraint")]
        [DisplayName("IsRestrainedRight")]
        [Description("If checked restraint the vault placed among nodes 2 and 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("IsRestrainedRight")]
        public bool IsRestrainedRight
        {
            get { return _IsRestrainedRight; }
            set
            {
                _IsRestrainedRight = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Restraint")]
        [DisplayName("HasPierLeft")]
        [Description("If checked insert a pier under the vault placed among nodes 1 and 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("HasPierLeft")]
        public bool HasPierLeft
        {
            get { return _HasPierLeft; }
            set
            {
                // A pier and a restraint exclude each other on the same side: true clears the
                // restraint flag, and false sets it. For example, HasPierLeft = false leaves
                // IsRestrainedLeft true. The field is written directly, so the IsRestrainedLeft
                // setter does not run. This setter ignores SuspendEvents, and if a loader assigns
                // IsRestrainedLeft before HasPierLeft, the loaded restraint value is replaced.
                _HasPierLeft = value;
                _IsRestrainedLeft = !value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Restraint")]
        [DisplayName("HasPierRight")]
        [Description("If checked insert a pier under the vault placed among nodes 2 and 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("HasPierRight")]
        public bool HasPierRight
        {
            get { return _HasPierRight; }
            set
            {
                // Applies the same exclusion rule as HasPierLeft, on the side of nodes 2 and 3.
                _HasPierRight = value;
                _IsRestrainedRight = !value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Restraint")]
        [DisplayName("PierLeftTbot")]
        [Description("Bottom thickness of the pier placed among nodes 1 and 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.BarrelVault")]
        [DefaultVal(50)]
        [Serialize("PierLeftTbot")]
        public float PierLeftTbot
        {
            get { return _pierLeftTbot; }
            set
            {
                // Pier setters only mark the geometry as modified; they neither call OnRedraw nor
                // check SuspendEvents.
                _pierLeftTbot = value;
                IsGeometryModified = true;
            }
        }

        [Category("Restraint")]
        [DisplayName("PierLeftTtop")]
        [Description("Top thickness of the pier placed among nodes 1 and 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.BarrelVault")]
        [DefaultVal(50)]
        [Serialize("PierLeftTtop")]
        public float PierLeftTtop
        {
            get { return _pierLeftTtop; }
            set
            {
                _pierLeftTtop = value;
                IsGeometryModified = true;
            }
        }

        [Category("Restraint")]
        [DisplayName("PierLeftH")]
        [Description("Height of pier of the pier placed among nodes 1 and 4")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.BarrelVault")]
        [DefaultVal(200)]
        [Serialize("PierLeftH")]
        public float PierLeftH
        {
            get { return _pierLeftH; }
            set
            {
                _pierLeftH = value;
                IsGeometryModified = true;
            }
        }

        [Category("Restraint")]
        [DisplayName("PierRightTbot")]
        [Description("Bottom thickness of the pier placed among nodes 2 and 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.BarrelVault")]
        [DefaultVal(50)]
        [Serialize("PierRightTbot")]
        public float PierRightTbot
        {
            get { return _pierRightTbot; }
            set
            {
                _pierRightTbot = value;
                IsGeometryModified = true;
            }
        }

        [Category("Restraint")]
        [DisplayName("PierRightTtop")]
        [Description("Top thickness of the pier placed among nodes 2 and 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.BarrelVault")]
        [DefaultVal(50)]
        [Serialize("PierRightTtop")]
        public float PierRightTtop
        {
            get { return _pierRightTtop; }
            set
            {
                _pierRightTtop = value;
                IsGeometryModified = true;
            }
        }

        [Category("Restraint")]
        [DisplayName("PierRightH")]
        [Description("Height of the pier placed among nodes 2 and 3")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.BarrelVault")]
        [DefaultVal(200)]
        [Serialize("PierRightH")]
        public float PierRightH
        {
            get { return _pierRightH; }
            set
            {
                _pierRightH = value;
                IsGeometryModified = true;
            }
        }
        
        /// <summary>
        /// Editable in the grid only while the geometry is customized. Mesh setters mark the
        /// geometry modified and redraw, but do not call InvokeGeometryCustomized.
        /// </summary>
        [Category("Advanced")]
        [DisplayName("QuadLengthMax")]
        [Description("Max length of quads")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.PositiveOrZero)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("QuadLengthMax")]
        public float QuadLengthMax
        {
            get { return _properties.QuadLengthMax; }
            set
            {
                _properties.QuadLengthMax = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                OnRedraw();
            }
        }

        [Category("Advanced")]
        [DisplayName("QuadNumMinLengthDir")]
        [Description("Number of quads in length direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositive)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("QuadNumMin1")]
        public int QuadNumMin1
        {
            get { return _properties.QuadNumMin1; }
            set
            {
                _properties.QuadNumMin1 = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                OnRedraw();
            }
        }

        [Category("Advanced")]
        [DisplayName("QuadNumMinRadialDir")]
        [Description("Number of quads in radial direction")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.IntegerPositive)]
        [SavedToDb("dbo.BarrelVault")]
        [Serialize("QuadNumMin2")]
        public int QuadNumMin2
        {
            get { return _properties.QuadNumMin2; }
            set
            {
                _properties.QuadNumMin2 = value;
                if (SuspendEvents)
                    return;
                IsGeometryModified = true;
                OnRedraw();
            }
        }

        /// <summary>
        /// Stored in its own indexed table and serialized as rows tagged QuadKey. The setter swaps
        /// the list object that GetQuadKeysList returns.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.BarrelVaultQuadKeys")]
        [IndexDb(true)]
        [SerializeList("QuadKeys", false, false, 0, "Row", rowName = "QuadKey")]
        public List<int> QuadKeys { get { return _quadKeys; } set { _quadKeys = value; } }

        [Browsable(false)]
        [SavedToDb("dbo.BarrelVaultVertexKeys")]
        [IndexDb(true)]
        [SerializeList("VertexKeys", false, false, 0, "Row", rowName = "VertexKey")]
        public List<int> VertexKeys { get { return _vertexKeys; } set { _vertexKeys = value; } }

        [Browsable(false)]
        [SavedToDb("dbo.BarrelVaultRestraintKeys")]
        [IndexDb(true)]
        [SerializeList("GeometryLineRestraintKeys", false, false, 0, "Row", rowName = "GeometryLineRestraintKey")]
        public List<int> GeometryLineRestraintKeys { get { return _geometryLineRestraintKeys; } set { _geometryLineRestraintKeys = value; } }

        /// <summary>
        /// Tag identifier of insert Node.
        /// </summary>
        /// <returns></returns>
        public override int[] GetNodeKeysList()
        {
            // Returns the backing array itself, so a caller writing into it changes this element's
            // node keys.
            return _nodeKeys;
        }

        public int Nc { get; set; }


        /// <summary>
        /// key of Quad Template,  insert Quad.
        /// </summary>
        /// <returns></returns>
        public override List<int> GetQuadKeysList()
        {
            // Returns the live list, so adding or removing keys through it changes what this
            // element stores and saves.
            return _quadKeys;
        }

        public override List<int> GetVertexKeysList()
        {
            // Returns the live vertex list, with the same sharing as GetQuadKeysList.
            return _vertexKeys;
        }

        /// <summary>
        /// Tag identifier of Geometry Restraint Template.
        /// </summary>
        /// <returns></returns>
        public override List<int> GetGeometryLineRestraintKeysList()
        {
            // Returns the live restraint key list, so changes made through it are stored on this
            // element.
            return _geometryLineRestraintKeys;
        }

        public override float GetTopHeightVaultLoad()
        {
            return _heightTopVaultLoad;
        }

        public override float GetTopHeightVault()
        {
            // This is the highest point of the vault: the larger of the two rises plus the
            // thickness at the key. For example, rises of 300 and 250 with a key thickness of 40
            // give 340. With a constant law, ThicknessKey may be 0, so the single thickness
            // ThicknessBase is added instead.
            return Math.Max(Freccia1, Freccia2) + (ThicknessLaw == ThicknessLawEnum.Constant ? ThicknessBase : ThicknessKey);
        }

        public override float GetBotHeightVaultLoad()
        {
            return _heightBotVaultLoad;
        }

        public override int[] GetGroupObjectsKeysList()
        {
            return _groupObjectsKeys;
        }

        public override void DeleteGroupObjectsKeysList()
        {
            // Clears the keys in place by writing 0 to every entry, so {12, 0} becomes {0, 0}. The
            // array keeps its length and stays the same object GetGroupObjectsKeysList returned.
            for (int i = 0; i < _groupObjectsKeys.Length; i++)
            {
                _groupObjectsKeys[i] = 0;
            }
        }

        public int Np { get; set; }

        [Serialize("GroupObjectsKey1")]
        public int groupObjectsKeys1
        {
            // Serialized on its own as GroupObjectsKey1 and reads index 0 of the current group
            // array.
            get { return _groupObjectsKeys[0]; }
            set { _groupObjectsKeys[0] = value; }
        }

        [Serialize("GroupObjectsKey2")]
        public int groupObjectsKeys2
        {
            // Serialized as GroupObjectsKey2 and reads index 1, so the group array must hold at
            // least two entries.
            get { return _groupObjectsKeys[1]; }
            set { _groupObjectsKeys[1] = value; }
        }
    }


}
