using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TeltaZo;
using UtilityLibrary.Tipi;

namespace Objects
{

    /// <summary>
    /// Model element which represent a dome cylinder in spherical coordinate (two angles and ray).
    /// </summary>
    [Serializable()]
    public class Dome : Element
    {
        #region SERIALIZABLE FIELDS
        private int[] _nodeKeys;                                // Keys of nodes which define dome.
        private List<int> _quadKeys = new List<int>();          // Keys of quadrangles which define dome.
        private List<int> _vertexKeys = new List<int>();        // Keys of vertexes which define dome.
        private List<int> _geometryLineRestraintKeys = new List<int>();
        private int _loadTemplateAreaKey = 0;
        private int _materialKey = 0;

        /// <summary>
        /// Value in degrees. The Alpha property validation limits input to the range 50 to 90.
        /// </summary>
        private float _alpha = 90;                   // If alpha=90 is a Calotte,if alpha=0 is a Sphere
        private float _ray1;
        private float _ray2;
        private float _ray3;
        /// <summary>
        /// Z-level of the top cut. Zero or below leaves the top radii equal to Ray1 and Ray2, and
        /// values at or above Ray3 close the top.
        /// </summary>
        private float _zsup = 0;
        /// <summary>
        /// Default sweep is a full turn, from 0 to 360 degrees. AngleFirst reads the first entry
        /// and AngleLast the last one, and any entries in between are kept untouched by those two
        /// properties.
        /// </summary>
        private List<float> _angles = new List<float> { 0, 360 };
        private ThicknessLawEnum _thicknessLaw = ThicknessLawEnum.Linear;
        private float _thicknessTop = 0;
        private float _thicknessBottom = 0;
        private float _quadLengthMax;
        private int _quadNumMinVertical;
        private int _quadNumMinHorizontal;
        private bool _isBaseRestrained;
        #endregion

        #region PUBLIC PROPERTIES
        /// <summary>
        /// Get or set the ray1 (at bottom surface).
        /// </summary>
        [Category("Geometry"), DisplayName("Ray1"), Description("Ray1 at bottom section")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.Dome")]
        [Serialize("Ray1")]
        public float Ray1
        {
            get { return _ray1; }
            set
            {
                _ray1 = value;
                // Every geometry, mesh, restraint and material setter raises this flag even when
                // the value is unchanged, so assigning the same value still marks the element as
                // modified.
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set the ray2 (at bottom surface).
        /// </summary>
        [Category("Geometry"), DisplayName("Ray2"), Description("Ray2 at bottom section")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.Dome")]
        [Serialize("Ray2")]
        public float Ray2
        {
            get { return _ray2; }
            set
            {
                _ray2 = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set the ray in Z-direction.
        /// </summary>
        [Category("Geometry"), DisplayName("Ray3"), Description("Ray3 in Z-direction")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.Dome")]
        [Serialize("Ray3")]
        public float Ray3
        {
            get { return _ray3; }
            set
            {
                _ray3 = value;
                IsGeometryModified = true;
            }
        }
        /// <summary>
        /// Get or set the law of variation of thickness.
        /// </summary>
        [Category("Geometry"), DisplayName("ThicknessLaw"), Description("Law variation of thickness")]
        [ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.Dome")]
        [Serialize("ThicknessLaw")]
        public ThicknessLawEnum ThicknessLaw
        {
            get { return _thicknessLaw; }
            set
            {
                _thicknessLaw = value;
                IsGeometryModified = true;
                // Runs after the law is stored, because the visibility of ThicknessTop is derived
                // from the new value.
                RefreshAttributeProperty();
            }
        }

        [Category("Geometry"), DisplayName("ThicknessTop"), Description("Thickness at top section")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.Dome")]
        [Serialize("ThicknessTop")]
        public float ThicknessTop
        {
            get { return _thicknessTop; }
            set
            {
                _thicknessTop = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("ThicknessBottom"), Description("Thickness at bottom section")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.Dome")]
        [Serialize("ThicknessBottom")]
        public float ThicknessBottom
        {
            get { return _thicknessBottom; }
            set
            {
                _thicknessBottom = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set the height of top cut-section.
        /// </summary>
        [Category("Geometry"), DisplayName("Zsup"), Description("Z-level of top cut-section")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        [SavedToDb("dbo.Dome")]
        [Serialize("Zsup")]
        public float Zsup
        {
            get { return _zsup; }
            set
            {
                _zsup = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set the Alpha (at bottom section).
        /// </summary>
        [Category("Geometry"), DisplayName("Alpha"), Description("Angle at base section")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Angle)]
        [Validation(ValidationTypeEnum.Interval, MinValue = 50, MaxValue = 90)]
        [SavedToDb("dbo.Dome")]
        [Serialize("Alpha")]
        public float Alpha
        {
            get { return _alpha; }
            set
            {
                _alpha = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set the boolean value that define if the base section is restrained.
        /// </summary>
        [Category("Restraint"), DisplayName("IsBaseRestrained"), Description("Base section is restrained if this control is checked")]
        [ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.Dome")]
        [Serialize("IsBaseRestrained")]
        public bool IsBaseRestrained
        {
            get { return _isBaseRestrained; }
            set
            {
                _isBaseRestrained = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set maximum length of quad generated.
        /// </summary>
        [Category("Advanced"), DisplayName("QuadLengthMax"), Description("Get or set the maximum length of quads generated")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.Positive)]
        [SavedToDb("dbo.Dome")]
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
        /// Get or set the minimum number of quads generated for each sector in the vertical direction.
        /// </summary>
        [Category("Advanced"), DisplayName("QuadNumMinVertical"), Description("Get or set the minimum number of quads generated for each sector in the vertical direction")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.Integer)]
        [SavedToDb("dbo.Dome")]
        [Serialize("QuadNumMinVertical")]
        public int QuadNumMinVertical
        {
            get { return _quadNumMinVertical; }
            set
            {
                _quadNumMinVertical = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set the minimum number of quads generated for each sector in the horizontal direction.
        /// </summary>
        [Category("Advanced"), DisplayName("QuadNumMinHorizontal"), Description("Get or set the minimum number of quads generated for each sector in the horizontal direction")]
        [ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [Validation(ValidationTypeEnum.Integer)]
        [SavedToDb("dbo.Dome")]
        [Serialize("QuadNumMinHorizontal")]
        public int QuadNumMinHorizontal
        {
            get { return _quadNumMinHorizontal; }
            set
            {
                _quadNumMinHorizontal = value;
                IsGeometryModified = true;
            }
        }


        [Browsable(false)]
        [SavedToDb("dbo.DomeAngles")]
        [SerializeList("Angles", false, false, 0, "Angle", false, false)]
        public List<float> Angles
        {
            get { return _angles; }
            set
            {
                _angles = value;
                // The list reference is stored as given, so AngleFirst and AngleLast then read and
                // write the caller's list.
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set Angle which start discretization.
        /// </summary>
        [Category("Geometry"), DisplayName("AngleFirst"), Description("Get or set the angle which start discretization")]
        [ReadOnly(false), Browsable(true)]
        [Validation(ValidationTypeEnum.Interval, MinValue = 0, MaxValue = 360)]
        [Name("AngleFirst")]
        public float AngleFirst
        {
            get { return _angles[0]; }
            set
            {
                // An empty list is refilled from the front so AngleFirst can be set again. Reading
                // AngleFirst or AngleLast still requires at least one entry.
                if (_angles.Count > 0)
                {
                    _angles[0] = value;
                }
                else
                {
                    _angles.Add(value);
                }
                IsGeometryModified = true;
                // Keeps AngleLast validated as strictly greater than the new first angle and at
                // most 360. It must run after the list is updated and before the property grid
                // refresh, so the grid shows the new limit.
                this.SetValidateAttribute("AngleLast", ValidationTypeEnum.LargerThanMinVal, value, 360);
                RefreshAttributeProperty();
            }
        }

        /// <summary>
        /// Get or set Angle which end discretization.
        /// </summary>
        [Category("Geometry"), DisplayName("AngleLast"), Description("Get or set the angle which end discretization")]
        [ReadOnly(false), Browsable(true)]
        [Validation(ValidationTypeEnum.Interval, MinValue = 0, MaxValue = 360)]
        [Name("AngleLast")]
        public float AngleLast
        {
            get { return _angles[_angles.Count - 1]; }
            set
            {
                // Overwrites the last entry in place. With a single-entry list this is the same
                // slot as AngleFirst, so setting one also changes the other.
                _angles[_angles.Count - 1] = value;
                IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Get or set the material applied to quad.
        /// </summary>
        [Category("Material"), DisplayName("Material"), Description("Material applied")]
        [ReadOnly(false), Browsable(true)]
        [Template(PurposeTypeEnum.MasonryMaterial)]
        [SavedToDb("dbo.Dome")]
        [Serialize("MaterialKey")]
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
        /// Get or set a LoadTemplateArea applied.
        /// </summary>
        [Category("Load"), DisplayName("AreaLoad"), Description("LoadTemplate area applied")]
        [ReadOnly(false), Browsable(true)]
        [Template(PurposeTypeEnum.AreaLoad)]
        [SavedToDb("dbo.Dome")]
        [Serialize("LoadTemplateAreaKey")]
        public int LoadTemplateAreaKey
        {
            get { return _loadTemplateAreaKey; }
            set
            {
                // Unlike the geometry and material setters, this one does not set
                // IsGeometryModified, so changing the area load alone does not flag the geometry
                // as changed.
                _loadTemplateAreaKey = value;
            }
        }

        /// <summary>
        /// Get node keys at the boundary of dome element.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Dome")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set
            {
                // The array is stored as given, with no length check. See Init for the ten-slot
                // requirement of the nodeKey accessors.
                _nodeKeys = value;
            }
        }

        [Browsable(false)]
        [SavedToDb("dbo.DomeQuadKeys")]
        [IndexDb()]
        [SerializeList("QuadKeys", rowName = "QuadKey")]
        public List<int> QuadKeys
        {
            get { return _quadKeys; }
            set
            {
                _quadKeys = value;
            }
        }

        [Browsable(false)]
        [SavedToDb("dbo.DomeVertexKeys")]
        [IndexDb()]
        [SerializeList("VertexKeys", rowName = "VertexKey")]
        public List<int> VertexKeys
        {
            get { return _vertexKeys; }
            set
            {
                _vertexKeys = value;
            }
        }

        /// <summary>
        /// Get or set the geometryLineRestraint keys.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.DomeRestraintKeys")]
        [IndexDb()]
        [SerializeList("GeometryLineRestraintKeys", rowName = "GeometryLineRestraintKey")]
        public List<int> GeometryLineRestraintKeys
        {
            get { return _geometryLineRestraintKeys; }
            set
            {
                _geometryLineRestraintKeys = value;
            }
        }
        #endregion

        #region STANDARD INTERFACE
        /// <summary>
        /// Init member to default value.
        /// </summary>
        public Dome()
        {
            this.Init();
        }

        /// <summary>
        /// Init member to default value.
        /// </summary>
        private void Init()
        {
            // A new dome starts flagged as modified, so its geometry is treated as not yet
            // generated.
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.Dome;
            // Exactly ten slots back nodeKey1..nodeKey10 and the two keys shown in ToString.
            // Replacing NodeKeys with a shorter array makes those accessors and ToString throw
            // IndexOutOfRangeException.
            _nodeKeys = new int[10];
        }

        /// <summary>
        /// Refresh set and read only state for attribute property.
        /// </summary>
        public override void RefreshAttributeProperty(bool raisesTheEvent = true)
        {
            // The meshing limits are editable only when the geometry is customized. Otherwise they
            // are shown read-only.
            this.SetReadOnlyAttribute("QuadLengthMax", !IsGeometryCustomized);
            this.SetReadOnlyAttribute("QuadNumMinVertical", !IsGeometryCustomized);
            this.SetReadOnlyAttribute("QuadNumMinHorizontal", !IsGeometryCustomized);
            // Only the thickness top field is toggled: it is hidden for a constant thickness and
            // shown for a linear law. Any other law value leaves its current visibility unchanged.
            if (ThicknessLaw == ThicknessLawEnum.Constant)
                    this.SetBrowsableAttribute("ThicknessTop", false);
            else 
                if(ThicknessLaw == ThicknessLawEnum.Linear)
                    this.SetBrowsableAttribute("ThicknessTop", true);

            // Passing false updates the attribute states without the base refresh, so a caller can
            // batch several changes and refresh once.
            if (raisesTheEvent) base.RefreshAttributeProperty();
        }

        /// <summary>
        /// Convert the dome in a string.
        /// </summary>
        public override string ToString()
        {
            // Reads the first two node keys, so it depends on NodeKeys holding at least two
            // entries.
            return "Dome" + ", Id=" + Name + ", n1=" + _nodeKeys[0].ToString() + ", n2=" + _nodeKeys[1].ToString() + ", R1=" + _ray1.ToString() + ", R2=" + _ray2.ToString() + ", R3=" + _ray3.ToString();
        }
        #endregion

        #region ELEMENT INTERFACE

        /// <summary>
        /// Return the array of nodeKeys which belong to this element.
        /// </summary>
        public override int[] GetNodeKeysList()
        {
            // Returns the backing array itself, so writes by the caller change the node keys that
            // are serialized.
            return NodeKeys;
        }

        /// <summary>
        /// Return a list of indexed quadKeys which correspond to this element.
        /// </summary>
        public override List<int> GetQuadKeysList()
        {
            // Returns the live list, not a copy. Changes made by the caller alter this element's
            // stored keys.
            return QuadKeys;
        }

        /// <summary>
        /// Return a list of indexed vertexKeys which correspond to this element.
        /// </summary>
        public override List<int> GetVertexKeysList()
        {
            // Returns the live list, so caller changes reach the element.
            return VertexKeys;
        }

        /// <summary>
        /// Return a list of indexed geometryLineKeys which correspond to this element.
        /// </summary>
        public override List<int> GetGeometryLineRestraintKeysList()
        {
            // Returns the backing field itself, so caller changes reach the element.
            return _geometryLineRestraintKeys;
        }

        /// <summary>
        /// Get nodeKeys[0] or set NodeKeys[0].
        /// </summary>
        [Serialize("NodeKey1")]
        public int nodeKey1
        {
            get { return NodeKeys[0]; }
            set { NodeKeys[0] = value; }
        }

        /// <summary>
        /// Get nodeKeys[1] or set NodeKeys[1].
        /// </summary>
        [Serialize("NodeKey2")]
        public int nodeKey2
        {
            get { return NodeKeys[1]; }
            set { NodeKeys[1] = value; }
        }

        /// <summary>
        /// Get nodeKeys[2] or set NodeKeys[2].
        /// </summary>
        [Serialize("NodeKey3")]
        public int nodeKey3
        {
            get { return NodeKeys[2]; }
            set { NodeKeys[2] = value; }
        }

        /// <summary>
        /// Get nodeKeys[3] or set NodeKeys[3].
        /// </summary>
        [Serialize("NodeKey4")]
        public int nodeKey4
        {
            get { return NodeKeys[3]; }
            set { NodeKeys[3] = value; }
        }

        /// <summary>
        /// Get nodeKeys[4] or set NodeKeys[4].
        /// </summary>
        [Serialize("NodeKey5")]
        public int nodeKey5
        {
            get { return NodeKeys[4]; }
            set { NodeKeys[4] = value; }
        }

        /// <summary>
        /// Get nodeKeys[5] or set NodeKeys[5].
        /// </summary>
        [Serialize("NodeKey6")]
        public int nodeKey6
        {
            get { return NodeKeys[5]; }
            set { NodeKeys[5] = value; }
        }

        /// <summary>
        /// Get nodeKeys[6] or set NodeKeys[6].
        /// </summary>
        [Serialize("NodeKey7")]
        public int nodeKey7
        {
            get { return NodeKeys[6]; }
            set { NodeKeys[6] = value; }
        }

        /// <summary>
        /// Get nodeKeys[7] or set NodeKeys[7].
        /// </summary>
        [Serialize("NodeKey8")]
        public int nodeKey8
        {
            get { return NodeKeys[7]; }
            set { NodeKeys[7] = value; }
        }

        /// <summary>
        /// Get nodeKeys[8] or set NodeKeys[8].
        /// </summary>
        [Serialize("NodeKey9")]
        public int nodeKey9
        {
            get { return NodeKeys[8]; }
            set { NodeKeys[8] = value; }
        }

        /// <summary>
        /// Get nodeKeys[9] or set NodeKeys[9].
        /// </summary>
        [Serialize("NodeKey10")]
        public int nodeKey10
        {
            get { return NodeKeys[9]; }
            set { NodeKeys[9] = value; }
        }


        #endregion

        #region PUBLIC METHOD
        /// <summary>
        /// Return the Phi max measured from the vertical passing by the center of the sphere.
        /// </summary>
        public float GetPhiMax()
        {
            float phiMax;
            // Phi is measured from the cut-plane level, not from the apex, so Zsup above Ray3
            // saturates at a quarter turn and Zsup at or below zero gives 0, leaving the top radii
            // equal to the base radii. Example: Ray3=10, Zsup=5 gives asin(0.5), about 0.5236 rad.
            if (_zsup > _ray3) phiMax = (float)(Math.PI / 2);
            else if (_zsup > 0) phiMax = (float)Math.Asin(_zsup / _ray3);
            else phiMax = 0;
            return phiMax;
        }

        /// <summary>
        /// Return the radius of the major axis  of the cut-ellipse at the section Z=_zsubt.
        /// </summary>
        public float GetR1top()
        {
            // Worked number: Ray1=4, Zsup=5, Ray3=10 gives 4 * cos(0.5236), about 3.46. At Zsup >=
            // Ray3 the angle is the float nearest to pi/2, which lies slightly past it, so the
            // cosine comes out as a tiny negative value.
            float r1_top = _ray1 * (float)Math.Cos(GetPhiMax());
            // Clamps that tiny negative cosine result (about -4.4e-8 times Ray1) to an exact zero,
            // so a dome cut at or above its crown reports a closed top.
            if (r1_top < 0) r1_top = 0;
            return r1_top;
        }
        /// <summary>
        /// Return the radius of the minor axis of the cut-ellipse at the section Z=_zsubt.
        /// </summary>
        public float GetR2top()
        {
            // Same scaling as GetR1top, applied to Ray2. Both top radii shrink by the same factor,
            // so the ratio Ray1:Ray2 of the base is kept at the cut.
            float r2_top = _ray2 * (float)Math.Cos(GetPhiMax());
            // Same clamp as for R1top: a cut at or above the crown yields exactly 0, not a small
            // negative radius.
            if (r2_top < 0) r2_top = 0;
            return r2_top;
        }
        #endregion
    }
}
