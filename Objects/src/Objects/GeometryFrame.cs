/*
 * Models a linear structural element that spans two nodes. It holds the node keys, a collection of
 * frame segments that each carry a section key, cross-section alignment offsets, a local axis
 * angle, rigid link lengths, internal joint settings and lists of related frame, link and joint
 * keys. Most property setters set IsGeometryModified. Some setters also call
 * RefreshAttributeProperty, which keeps the property-grid attributes and the Dy/Dz offsets
 * consistent with the current alignment and custom flags. RayIntersect handles picking: it checks
 * a bounding sphere first, then the lateral faces made by extruding each segment's section polygon
 * along the member, then the two end sections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;



using TeltaZo;

using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using UtilityLibrary.Vector3F;

using XNALibrary.Geometry;

using Objects.Section;

#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0028 // Collection initialization

namespace Objects
{
    /// <summary>
    /// Element subtype whose TypeElem is set to GeometryFrame by Init, which both constructors
    /// call.
    /// </summary>
    [Serializable]
    public class GeometryFrame : Element
    {
        /// <summary>
        /// Always created with two slots. Node1 reads index 0 and Node2 reads index 1 of whatever
        /// array this field currently refers to.
        /// </summary>
        int[] _nodeKeys = new int[2];
        /// <summary>
        /// Segments are added through InsertFrameSegment, which stamps each one with this element's
        /// Key.
        /// </summary>
        FrameSegmentCollection _frameSegments = new FrameSegmentCollection();
        /// <summary>
        /// Only the User alignment keeps nonzero Dy/Dz. For any other value,
        /// RefreshAttributeProperty resets both offsets to zero.
        /// </summary>
        FrameSectionAlignmentEnum _align = FrameSectionAlignmentEnum.MidleCenter;
        float _dy = 0;
        float _dz = 0;
        float _localAxesAngle = 0;
        int _loadTemplateKey = 0;
        List<int> _frameKeys = new List<int>();       

        int _beamColumnTemplateKey = 0;
        float _RigidLink1 = 0;
        float _RigidLink2 = 0;
        bool _CustomRigidLink1 = false;
        bool _CustomRigidLink2 = false;
        bool _InternalJoint = false;
        List<int> _LinkKeys = new List<int>();
        List<int> _JointKeys = new List<int>();
        /// <summary>
        /// Setting this string marks the geometry modified only while InternalJoint is true.
        /// </summary>
        string _InternalJointProperties = "rigid rigid rigid";
        /// <summary>
        /// Dimensionless position of the internal joint, stored with the Pure dimension and
        /// defaulting to 0.5.
        /// </summary>
        float _InternalJointAbscissa = 0.5f;

        [Category("Load"), DisplayName("LineLoad"), Description("Line load template applied"), ReadOnly(false), Browsable(true)]
        [Template(PurposeTypeEnum.LineLoad, false)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("LoadTemplateLineKey", IsEncrypted = true)]
        public int LoadTemplateLineKey
        {
            get { return _loadTemplateKey; }
            set { _loadTemplateKey = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.GeometryFrameFrameKeys")]
        [IndexDb(true)]
        [SerializeList("FrameKeys", rowName = "FrameKey", emptyIsDefault = true)]
        public List<int> FrameKeys
        {
            // The getter hands out the live list, so callers that edit it change this frame's
            // stored keys directly.
            get { return _frameKeys; }
            set { _frameKeys = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.GeometryFrameRigidLinkKeys")]
        [IndexDb(true)]
        [SerializeList("RigidLinkKeys", rowName = "RigidLinkKey", emptyIsDefault = true)]
        public List<int> RigidLinkKeys
        {
            get { return _LinkKeys; }
            set { _LinkKeys = value; }
        }

        [Browsable(false)]
        [SavedToDb("dbo.GeometryFrameJointKeys")]
        [IndexDb(true)]
        [SerializeList("JointKeys", rowName = "JointKey", emptyIsDefault = true)]
        public List<int> JointKeys
        {
            get { return _JointKeys; }
            set { _JointKeys = value; }
        }

        /// <summary>
        /// Replacing this array also changes what Node1, Node2, ToString and GetNodeKeysList see,
        /// because all of them read _nodeKeys.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.GeometryFrame")]
        [Name("NodeKeys")]
        public int[] NodeKeys
        {
            get { return _nodeKeys; }
            set { _nodeKeys = value; }
        }

        [Category("Geometry"), DisplayName("Node1"), Description("Node 1 key"), ReadOnly(true), Browsable(true)]
        [Serialize("NodeKey1", IsEncrypted = true)]
        public int Node1
        {
            get { return _nodeKeys[0]; }
            // Private setter: through this property the node key can be changed only from inside
            // the class.
            private set { _nodeKeys[0] = value; }
        }

        [Category("Geometry"), DisplayName("Node2"), Description("Node 2 key"), ReadOnly(true), Browsable(true)]
        [Serialize("NodeKey2", IsEncrypted = true)]
        public int Node2
        {
            get { return _nodeKeys[1]; }
            private set { _nodeKeys[1] = value; }
        }

        [Browsable(false)]
        public FrameSegmentCollection FrameSegments
        {
            get { return _frameSegments; }
            set { _frameSegments = value; }
        }

        [Category("Geometry"), DisplayName("Alignment"), Description("Beam's alignment"), ReadOnly(false), Browsable(false)]
        [SavedToDb("dbo.GeometryFrame")]
        public FrameSectionAlignmentEnum Align
        {
            get { return _align; }
            set 
            {
                // The refresh runs after the new value is stored, so it zeroes Dy/Dz and updates
                // their visibility according to the new alignment.
                _align = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        [Category("Geometry"), DisplayName("Dy"), Description("Custom alignment Dy"), ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryFrame")]
        public float Dy
        {
            get { return _dy; }
            set 
            {
                // RefreshAttributeProperty also writes Dy through this setter, but only when Dy is
                // nonzero, so an offset that is already zero is not flagged again.
                _dy = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("Dz"), Description("Custom alignment Dz"), ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryFrame")]
        public float Dz
        {
            get { return _dz; }
            set 
            {
                _dz = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("Local Axes Angle"), Description("Angle between Local-X axis and Global-XY plane"), ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("LocalAxesAngle", IsEncrypted = true)]
        public float LocalAxesAngle
        {
            get { return _localAxesAngle; }
            set 
            {
                _localAxesAngle = value;

                // The new absolute angle is passed to ReferenceSystem.RotateFrameAlfa before the
                // geometry is flagged. The constructor and CopyFrom write _localAxesAngle directly
                // and skip this call.
                ReferenceSystem.RotateFrameAlfa(_localAxesAngle);

                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("CustomRigidLink1"), Description("If checked you can set a custom length for the RigidLink at node 1"), ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("CustomRigidLink1", IsEncrypted = true)]
        public bool CustomRigidLink1
        {
            get { return _CustomRigidLink1; }
            set
            {
                _CustomRigidLink1 = value;

                // Only switching the custom length off flags the geometry. Switching it on leaves
                // the stored RigidLink1 unchanged until that property is set. In both cases the
                // refresh toggles whether RigidLink1 is read-only.
                if (!value)
                {
                    IsGeometryModified = true;
                }
                RefreshAttributeProperty();
            }
        }

        [Category("Geometry"), DisplayName("RigidLink1"), Description("Length of the rigid link at node 1"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("RigidLink1", IsEncrypted = true)]
        public float RigidLink1
        {
            get { return _RigidLink1; }
            set
            {
                _RigidLink1 = value;

                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("CustomRigidLink2"), Description("If checked you can set a custom length for the RigidLink at node 2"), ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("CustomRigidLink2", IsEncrypted = true)]
        public bool CustomRigidLink2
        {
            get { return _CustomRigidLink2; }
            set
            {
                _CustomRigidLink2 = value;

                // Same rule as CustomRigidLink1: only disabling flags the geometry, and the
                // refresh updates RigidLink2's read-only state.
                if (!value)
                {
                    IsGeometryModified = true;
                }
                RefreshAttributeProperty();

            }
        }

        [Category("Geometry"), DisplayName("RigidLink2"), Description("Length of the rigid link at node 2"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Len)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("RigidLink2", IsEncrypted = true)]
        public float RigidLink2
        {
            get { return _RigidLink2; }
            set
            {
                _RigidLink2 = value;

                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("InternalJoint"), Description("Internal joint"), ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("InternalJoint", IsEncrypted = true)]
        public bool InternalJoint
        {
            get
            {
                return _InternalJoint;
            }
            set
            {
                // Toggling the joint always flags the geometry, whichever direction it goes.
                _InternalJoint = value;
                IsGeometryModified = true;
            }
        }

        [Category("Geometry"), DisplayName("InternalJointAbscissa"), Description("Adimensional abscissa of the internal joint"), ReadOnly(false), Browsable(true)]
        [Dimension(DimensionalFigureEnum.Pure)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("InternalJointAbscissa", IsEncrypted = true)]
        public float InternalJointAbscissa
        {
            get
            {
                return _InternalJointAbscissa;
            }
            set
            {
                _InternalJointAbscissa = value;
                // Changing the abscissa while the joint is disabled is stored but does not mark
                // the geometry modified.
                if (_InternalJoint)
                {
                    IsGeometryModified = true;
                }
            }
        }

        [Category("Geometry"), DisplayName("InternalJointProperties"), Description("InternalJointProperties"), ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("InternalJointProperties", IsEncrypted = true)]
        public string InternalJointProperties
        {
            get
            {
                return _InternalJointProperties;
            }
            set
            {
                _InternalJointProperties = value;
                if (_InternalJoint)
                {
                    IsGeometryModified = true;
                }
            }
        }

        /// <summary>
        /// Plain stored values with no validation. They feed the ratio properties below.
        /// </summary>
        public double ChordRotation1Y { get; set; }
        public double ChordRotation1Z { get; set; }
        public double ChordRotation2Y { get; set; }
        public double ChordRotation2Z { get; set; }

        public double LimitChordRotation1Y { get; set; }
        public double LimitChordRotation1Z { get; set; }
        public double LimitChordRotation2Y { get; set; }
        public double LimitChordRotation2Z { get; set; }

        /// <summary>
        /// Each ratio is a double division, e.g. 0.002 / 0.004 = 0.5. A zero limit gives Infinity,
        /// or NaN when the rotation is also zero, and never throws.
        /// </summary>
        public double ChordRotation1YRatio { get { return ChordRotation1Y / LimitChordRotation1Y; } }
        public double ChordRotation1ZRatio { get { return ChordRotation1Z / LimitChordRotation1Z; } }
        public double ChordRotation2YRatio { get { return ChordRotation2Y / LimitChordRotation2Y; } }
        public double ChordRotation2ZRatio { get { return ChordRotation2Z / LimitChordRotation2Z; } }

        [Category("Geometry"), DisplayName("BeamColumn"), Description("BeamColumn template applied"), ReadOnly(false), Browsable(true)]
        [Template(PurposeTypeEnum.BeamColumn, false)]
        [SavedToDb("dbo.GeometryFrame")]
        [Serialize("BeamColumnTemplateKey", IsEncrypted = true)]
        public int BeamColumnTemplateKey
        {
            get { return _beamColumnTemplateKey; }
            set 
            {
                // The refresh runs after the key is stored and flagged, so the property-grid
                // attributes are rebuilt too.
                _beamColumnTemplateKey = value;
                IsGeometryModified = true;
                RefreshAttributeProperty();
            }
        }

        #region Methods

        /// <summary>
        /// Handles offsets and grid attributes in three steps. If the alignment is not User, Dy and
        /// Dz are reset to zero through their setters; each reset is guarded, so only nonzero
        /// offsets set IsGeometryModified. Next, Dy/Dz visibility and RigidLink1/2 read-only state
        /// are updated. For example, with Align = MidleCenter and Dy = 0.1, Dy becomes 0, the
        /// geometry is flagged and Dy is hidden.
        /// </summary>
        public override void RefreshAttributeProperty(bool isRaisEvent = true)
        {
            bool notCustomAlign = _align != FrameSectionAlignmentEnum.User;

            if (notCustomAlign)
            {
                if (Dy != 0f)
                {
                    Dy = 0f;
                }
                if (Dz != 0f)
                {
                    Dz = 0f;
                }
            }

            // The offsets are shown in the grid only when the alignment is User.
            this.SetBrowsableAttribute("Dy", !notCustomAlign);
            this.SetBrowsableAttribute("Dz", !notCustomAlign);
            // Each rigid link length can be edited only while its custom flag is set.
            this.SetReadOnlyAttribute("RigidLink1", !CustomRigidLink1);
            this.SetReadOnlyAttribute("RigidLink2", !CustomRigidLink2);

            // When false, the base refresh is skipped, so only the attribute changes above are
            // applied.
            if (isRaisEvent)
            {
                base.RefreshAttributeProperty(isRaisEvent);
            }
        }

        /// <summary>
        /// Writes fields directly instead of using the setters. No rotation is applied to
        /// ReferenceSystem and RefreshAttributeProperty does not run, so Dy/Dz are kept even for a
        /// non-User alignment.
        /// </summary>
        public GeometryFrame(FrameSectionAlignmentEnum align, float localAxesAngle, float dy = 0.0f,float dz =0.0f)
        {
            _align = align;
            _dy = dy;
            _dz = dz;
            _localAxesAngle = localAxesAngle;

            Init();
        }

        public GeometryFrame()
        {
            Init();
        }

        /// <summary>
        /// Builds e2 and e3 by mapping the unit Y and unit Z vectors, with a zero origin, around
        /// the current e1 using _localAxesAngle. e1 must therefore be set before this is called.
        /// </summary>
        public void SetReferenceSystem()        
        {
            ReferenceSystem.e2 = Operations.FramePolygonLocalToGlobal(Vector3.Zero, ReferenceSystem.e1, Vector3.UnitY, _localAxesAngle);

            ReferenceSystem.e3 = Operations.FramePolygonLocalToGlobal(Vector3.Zero, ReferenceSystem.e1, Vector3.UnitZ, _localAxesAngle);
        }

        /// <summary>
        /// Called by both constructors and by CopyFrom, so every new or copied frame starts flagged
        /// as modified.
        /// </summary>
        public void Init()
        {
            IsGeometryModified = true;
            TypeElem = ElementTypeEnum.GeometryFrame;
        }

        /// <summary>
        /// The segment's owner key is base.Key at the time of the call, so Key should be assigned
        /// before segments are added.
        /// </summary>
        public void InsertFrameSegment(float X1, float X2, int SectionKey, FrameSegmentTypeEnum FrameSegmentType)
        {
            FrameSegment frameSegment = new FrameSegment(base.Key, X1, X2, SectionKey);
            frameSegment.FrameSegmentType = FrameSegmentType;

            _frameSegments.Insert(frameSegment);
        }

        public override string ToString()
        {
            // Reads the array slots directly, giving text such as "ID=B1 Node1=3 Node2=7".
            return "ID=" + Name + " Node1=" + _nodeKeys[0].ToString() + " Node2=" + _nodeKeys[1].ToString();
        }

        /// <summary>
        /// Copies geometry into the fields directly, bypassing the setters, so no rotation or
        /// refresh runs. Name is cleared. Fields not written here, such as the rigid link and
        /// internal joint settings, the load template key and the key lists, keep their current
        /// values.
        /// </summary>
        public void CopyFrom(GeometryFrame GF)
        {
            Init();

            this.Name = null;

            this.LayerKey = GF.LayerKey;
            this._align = GF.Align;
            this._dy = GF.Dy;
            this._dz = GF.Dz;
            this._localAxesAngle = GF.LocalAxesAngle;
            this._beamColumnTemplateKey = GF.BeamColumnTemplateKey;

            // The axes and origin are copied explicitly rather than recomputed from the angle.
            this.ReferenceSystem.Set(GF.ReferenceSystem.e1, GF.ReferenceSystem.e2, GF.ReferenceSystem.e3,
                GF.ReferenceSystem.Origin);

            // Values are copied into this frame's own array, so the two frames do not share one
            // node array.
            for (int i=0;i<GF.NodeKeys.Length;i++)
            {
                this._nodeKeys[i] = GF.NodeKeys[i];

            }

            // Copied segments are added after any segments this frame already holds, and each is
            // re-keyed to this frame's Key.
            foreach (FrameSegment Segment in GF.FrameSegments.Collection.Values)
                this.InsertFrameSegment(Segment.X1, Segment.X2, Segment.SectionKey, Segment.FrameSegmentType);

        }

        /// <summary>
        /// Nodi and Sezioni are indexed by key, not by position. Nodi needs keys 0 and 1 for the
        /// two ends. Sezioni needs key 0 and key Count-1, and the lateral test also reads keys from
        /// 0 upwards. Tests run in a fixed order (sides, start cap, far cap) and the first hit
        /// returns true; Distance is filled by the picking engine.
        /// </summary>
        public bool RayIntersect(Ray ray, SortedList<int, Element> Nodi, SortedList<int, FrameSectionTemplateBase> Sezioni,
            out float? Distance)
        {
            Distance = null;

            Vector3[] vectemp = new Vector3[2];
            vectemp[0] = Nodi[0].GetAs<Node>().Point;
            vectemp[1] = Nodi[1].GetAs<Node>().Point;

            // For end points (0,0,0) and (4,0,0): Length is 4, the center is (2,0,0) and the
            // radius is 2. The sphere encloses the member axis.
            float Length = (vectemp[0] - vectemp[1]).Length();
            Vector3 center = Vector3.Multiply((vectemp[0] + vectemp[1]), 0.5f);

            float radius = Length / 2.0f;
            BoundingSphere boundingSphere = new BoundingSphere(center, radius);
            // If the ray didn't hit the sphere, then it can't possibly hit its triangles.
            if (!boundingSphere.Intersects(ray).HasValue)
            {
                return false;
            }

            //RayIntersectTrave
            if (RayIntersectLateralSurface(ray, ref vectemp, Sezioni, Length, ref Distance))
            {
                vectemp = null;
                return true;
            }

            if (RayIntersectEndSection(ray, ref vectemp, Sezioni[0], 0.0f, ref Distance))
            {
                vectemp = null;
                return true;
            }

            if (RayIntersectEndSection(ray, ref vectemp, Sezioni[Sezioni.Count - 1], Length, ref Distance))
            {
                vectemp = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each segment, takes the section polygon and extrudes every edge between consecutive
        /// vertices into a quad running from the start abscissa to the end abscissa. With a single
        /// segment, the extrusion spans 0 to the full Length.
        /// </summary>
        private bool RayIntersectLateralSurface(Ray ray, ref Vector3[] vectemp, SortedList<int, FrameSectionTemplateBase> Sezioni, float Length, ref float? Distance)
        {
            int i = 0;
            foreach (FrameSegment Tratto in _frameSegments.Collection.Values)
            {
                Vector3FCollection vectemp1;
                Vector3FCollection vectemp2;
                float sectionStartX;
                float sectionEndX;
                if (_frameSegments.Collection.Count == 1)
                {
                    // With a single segment, the same polygon is used at both ends and i moves on
                    // to the next section key.
                    vectemp1 = Sezioni[i++].Polygon(_align, _dy, _dz);
                    vectemp2 = vectemp1;
                    sectionStartX = 0.0f;
                    sectionEndX = Length;
                }
                else
                {
                    vectemp1 = Sezioni[i].Polygon(_align, _dy, _dz);
                    vectemp2 = Sezioni[i].Polygon(_align, _dy, _dz);
                    sectionStartX = Tratto.X1;
                    sectionEndX = Tratto.X2;
                }

                if (vectemp1.Collection.Count == vectemp2.Collection.Count)
                {
                    // Vertices are addressed from 1 to Count. With four vertices, this loop tests
                    // edges (1,2), (2,3) and (3,4); the closing edge is tested after the loop.
                    for (int ii = 2; ii <= vectemp1.Collection.Count; ii++)
                    {
                        Vector3 v1 = vectemp1.Collection[ii - 1].Point;
                        Vector3 v2 = vectemp1.Collection[ii].Point;
                        Vector3 v3 = vectemp2.Collection[ii].Point;
                        Vector3 v4 = vectemp2.Collection[ii - 1].Point;
                        // The local X coordinate is replaced with the abscissa along the member.
                        // Start-side corners get sectionStartX and end-side corners get
                        // sectionEndX.
                        v1.X = sectionStartX;
                        v2.X = sectionStartX;
                        v3.X = sectionEndX;
                        v4.X = sectionEndX;
                        // Local coordinates are mapped to global space using the two node points
                        // and the local axes angle, matching how the section is drawn.
                        v1 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v1, _localAxesAngle);
                        v2 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v2, _localAxesAngle);
                        v3 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v3, _localAxesAngle);
                        v4 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v4, _localAxesAngle);

                        // Returns on the first face hit, which is not necessarily the nearest
                        // face.
                        if (XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref v1, ref v2, ref v3, ref v4, ref Distance))
                            return true;
                    }

                    //chiusura poligono
                    Vector3 vo1 = vectemp1.Collection[vectemp1.Collection.Count].Point;
                    // Closing quad: joins the last vertex back to the first so the extruded
                    // surface is closed.
                    Vector3 vo2 = vectemp1.Collection[1].Point;
                    Vector3 vo3 = vectemp2.Collection[1].Point;
                    Vector3 vo4 = vectemp2.Collection[vectemp2.Collection.Count].Point;
                    vo1.X = sectionStartX;
                    vo2.X = sectionStartX;
                    vo3.X = sectionEndX;
                    vo4.X = sectionEndX;
                    vo1 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], vo1, _localAxesAngle);
                    vo2 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], vo2, _localAxesAngle);
                    vo3 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], vo3, _localAxesAngle);
                    vo4 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], vo4, _localAxesAngle);
                    if (XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vo1, ref vo2, ref vo3, ref vo4, ref Distance))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only rectangular sections are tested, as a single quad built from vertices 0 to 3. Any
        /// other section type returns false.
        /// </summary>
        private bool RayIntersectEndSection(Ray ray, ref Vector3[] vectemp, FrameSectionTemplateBase Section, float X, ref float? closestIntersection)
        {
            Vector3FCollection vectemp1 = Section.Polygon(_align, _dy, _dz);

            if (Section is RectangularSectionTemplate)
            {
                Vector3 v1, v2, v3, v4;
                int ii = 0;
                // RayIntersect passes the literal 0.0f for the start cap, so this exact comparison
                // picks the start ordering. The far cap uses the vertices in reverse order
                // (0,3,2,1), which gives it the opposite winding.
                if (X == 0.0f)
                {
                    v1 = vectemp1.Collection[ii].Point;
                    v2 = vectemp1.Collection[ii + 1].Point;
                    v3 = vectemp1.Collection[ii + 2].Point;
                    v4 = vectemp1.Collection[ii + 3].Point;
                }
                else
                {
                    v1 = vectemp1.Collection[ii].Point;
                    v2 = vectemp1.Collection[ii + 3].Point;
                    v3 = vectemp1.Collection[ii + 2].Point;
                    v4 = vectemp1.Collection[ii + 1].Point;
                }

                // The whole cap lies at one abscissa, either 0 or Length, before it is transformed
                // to global space.
                v1.X = X;
                v2.X = X;
                v3.X = X;
                v4.X = X;
                v1 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v1, _localAxesAngle);
                v2 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v2, _localAxesAngle);
                v3 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v3, _localAxesAngle);
                v4 = Operations.FramePolygonLocalToGlobal(vectemp[0], vectemp[1], v4, _localAxesAngle);
                if (PickingEngine.RayIntersectsPatch(ref ray, ref v1, ref v2, ref v3, ref v4, ref closestIntersection))
                    return true;
            }

            return false;
        }

        public override int[] GetNodeKeysList()
        {
            // Returns the stored array itself, not a copy.
            return _nodeKeys;
        }

        public override List<int> GetFrameKeysList()
        {
            // Returns the same list instance that FrameKeys exposes.
            return _frameKeys;
        }

        public override List<int> GetLinkKeysList()
        {
            // Returns the same list instance that RigidLinkKeys exposes.
            return _LinkKeys;
        }

        public override List<int> GetJointKeysList()
        {
            // Returns the same list instance that JointKeys exposes.
            return _JointKeys;
        }

        #endregion
    }
}
