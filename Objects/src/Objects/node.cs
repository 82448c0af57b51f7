/*
 * Represents one point of the structural model: its coordinates, model-point flags, a point-load
 * template key, and stress and resistance values for damage checks. Connectivity is never stored
 * on the node. Each "...Connected" property scans one collection of the Model.GetIstance()
 * singleton on every enumeration and yields the keys of elements that reference this node's Key.
 * IsComputational, isConnected, IsConnected and the Excel row builders all build on those live
 * queries, so their results follow whatever the model holds at the moment they run. Coordinate
 * edits made through X, Y and Z raise IsGeometryModified; the constructors, Set and Point write
 * the coordinates without raising it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using XNALibrary;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.ComponentModel;
using System.Linq.Expressions;
using ModelLibrary;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using ExcelLibrary.Excel;
using TeltaZo;
using System.Xml.Linq;
using static UtilityLibrary.Extensions;

namespace Objects
{
    /// <summary>
    /// Serializable node element; Key, Name, TypeElem, ReferenceSystem and IsGeometryModified are
    /// inherited from Element and used below.
    /// </summary>
    [Serializable]
    public class Node : Element
    {
        /// <summary>
        /// Backing Vector3 for Point, X, Y and Z; because it is a field, the coordinate setters can
        /// change one component of the struct in place.
        /// </summary>
        Vector3 _point;
        /// <summary>
        /// Backing value of LoadTemplateKey; stored as given with no check or notification.
        /// </summary>
        int _loadTemplateKey;
        /// <summary>
        /// Backing flag of IsModelPoint.
        /// </summary>
        bool _isModelPoint;
        /// <summary>
        /// Backing flag of MultipleModelPoints.
        /// </summary>
        bool _multipleModelPoints;
        /// <summary>
        /// Keys of joints whose node key list contains this node's Key; for example, a joint with
        /// node keys [3, 7] is yielded for node 7 and skipped for node 5. Being an iterator, the
        /// query runs again on every enumeration against the current model, and yields nothing when
        /// no joint matches.
        /// </summary>
        [IndexDb(true),  Browsable(false), NameAttribute(nameof(JointConnected)) ]
        public IEnumerable<int> JointConnected { get {
                foreach (var item in Model.GetIstance().Collections.Joints.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            } }

        /// <summary>
        /// Same lazy scan as JointConnected, over the geometry slab collection.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(GeometrySlabConnected))]
        public IEnumerable<int> GeometrySlabConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.GeometrySlabs.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key)))
                    yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the slab collection for elements listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(SlabConnected))]
        public IEnumerable<int> SlabConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Slabs.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key)))
                    yield return item.Key;
            }
        }

        /// <summary>
        /// Unlike the other connection queries, this one matches NodeC entries on their single
        /// NodeKey property rather than on a node key list.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(NodecConnected))]
        public IEnumerable<int> NodecConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.NodeC.Collection.Values.Where(_o => _o.NodeKey == Key)) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the link collection; each enumeration rescans it.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(LinkConnected))]
        public IEnumerable<int> LinkConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Links.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the InterfacesMF collection; it is not consulted by IsComputational,
        /// isConnected or IsConnected.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(InterfaceMFConnected))]
        public IEnumerable<int> InterfaceMFConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.InterfacesMF.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the SpecchioVaults collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(SpecchioVaultConnected))]
        public IEnumerable<int> SpecchioVaultConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.SpecchioVaults.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the CloisterVaults collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(CloisterVaultConnected))]
        public IEnumerable<int> CloisterVaultConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.CloisterVaults.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the DomicalVaults collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(DomicalVaultConnected))]
        public IEnumerable<int> DomicalVaultConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.DomicalVaults.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the CrossVaults collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(CrossVaultConnected))]
        public IEnumerable<int> CrossVaultConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.CrossVaults.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Archs collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(ArchiConnected))]
        public IEnumerable<int> ArchiConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Archs.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Vertices collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(VertexConnected))]
        public IEnumerable<int> VertexConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Vertices.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Restraints collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(RestraintConnected))]
        public IEnumerable<int> RestraintConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Restraints.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Interfaces collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(InterfaceConnected))]
        public IEnumerable<int> InterfaceConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Interfaces.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Domes collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(DomeConnected))]
        public IEnumerable<int> DomeConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Domes.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Drums collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(DrumConnected))]
        public IEnumerable<int> DrumConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Drums.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Openings collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(OpeningConnected))]
        public IEnumerable<int> OpeningConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Openings.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the GeometryLineRestraints collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(GeometryLineRestraintConnected))]
        public IEnumerable<int> GeometryLineRestraintConnected {
            get {
                foreach (var item in Model.GetIstance().Collections.GeometryLineRestraints.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Matches on the node key list, whereas GeometryPointRestraintKey below matches on
        /// NodeKey, so the two can disagree for the same node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(GeometryPointRestraintConnected))]
        public IEnumerable<int> GeometryPointRestraintConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.GeometryPointRestraints.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the GeometryFrames collection; also feeds the geometry-frame Excel rows.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(GeometryFrameConnected))]
        public IEnumerable<int> GeometryFrameConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.GeometryFrames.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the GeometryPanels collection; also feeds the geometry-panel Excel rows.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(GeometryPanelConnected))]
        public IEnumerable<int> GeometryPanelConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.GeometryPanels.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the BarrelVaults collection; also feeds the barrel-vault Excel rows.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(BarrelVaultConnected))]
        public IEnumerable<int> BarrelVaultConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.BarrelVaults.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Frames collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(FrameConnected))]
        public IEnumerable<int> FrameConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Frames.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Truss collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(TrussConnected))]
        public IEnumerable<int> TrussConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Truss.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the NodeBC collection, matched through the node key list rather than a
        /// single NodeKey.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(NodeBCconnected))]
        public IEnumerable<int> NodeBCconnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.NodeBC.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Quads collection; also feeds the quad Excel rows.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(QuadConnected))]
        public IEnumerable<int> QuadConnected {
            get {
                foreach (var item in Model.GetIstance().Collections.Quads.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Fibers collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(FiberConnected))]
        public IEnumerable<int> FiberConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.Fibers.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the GeometryFibers collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(GeometryFiberConnected))]
        public IEnumerable<int> GeometryFiberConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.GeometryFibers.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the Solids collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(SolidConnected))]
        public IEnumerable<int> SolidConnected {
            get {
                foreach (var item in Model.GetIstance().Collections.Solids.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        /// <summary>
        /// Lazy scan of the SurfaceRestraints collection for entries listing this node.
        /// </summary>
        [IndexDb(true), Browsable(false), NameAttribute(nameof(SurfaceRestraintConnected))]
        public IEnumerable<int> SurfaceRestraintConnected
        {
            get
            {
                foreach (var item in Model.GetIstance().Collections.SurfaceRestraints.Collection.Values.Where(_o => _o.GetNodeKeysList().Contains(Key))) yield return item.Key;
            }
        }

        [Category("Common"), Browsable(false)]
        [NameAttribute(nameof(IsComputational))]
        public bool IsComputational
        {
            get
            {
                // Sums the counts of eleven connection queries: quad, vertex, solid, frame, truss,
                // NodeC, restraint, fiber, NodeBC, slab and link. It is true when the total is
                // above zero. The sum does not stop early, so every one of those collections is
                // scanned on each read. A node attached only to a geometry frame or a vault gives
                // false here, while isConnected gives true for it.
                return QuadConnected.Count() + VertexConnected.Count() + SolidConnected.Count() + FrameConnected.Count() + TrussConnected.Count()
                        + NodecConnected.Count() + RestraintConnected.Count() + FiberConnected.Count() + NodeBCconnected.Count()
                        + SlabConnected.Count() + LinkConnected.Count() > 0;
            }
        }

        #region Model points
        [Category("ModelPoints")]
        [DisplayName("ModelPoint")]
        [Description("If checked this Node is a ModelPoint")]
        [ReadOnly(false), Browsable(true)]
        [SavedToDb("dbo.Node"), Enabled(true)]
        [TeltaZo.Serialize()]
        public bool IsModelPoint
        {
            // Returns the stored flag; the getter performs no model lookup.
            get { return _isModelPoint; }
            // Stores the flag first and then calls OnChangedIsModelPoint, so the handler already
            // sees the new value.
            set { _isModelPoint = value; OnChangedIsModelPoint(0); }
        }

        [Category("ModelPoints")]
        [DisplayName(nameof(MultipleModelPoints))]
        [Description("If checked ModelPoints are generated for each element connected. Otherwise only one ModelPoint is generated: displacements are given by average displacements fields of all elements connected")]
        [ReadOnly(false), Browsable(false)]
        [NameAttribute(nameof(MultipleModelPoints))]
        public bool MultipleModelPoints
        {
            // Returns the stored flag; the getter performs no model lookup.
            get { return _multipleModelPoints; }
            // Same order as IsModelPoint: the value is stored before OnChangedIsModelPoint runs,
            // and both flags trigger the same handler.
            set { _multipleModelPoints = value; OnChangedIsModelPoint(0); }
        }
        #endregion

        [DisplayName("Load")]
        [Description("Load key")]
        [ReadOnly(false), Browsable(false)]

        [Template(PurposeTypeEnum.PointLoad, false), SavedToDb("dbo.Node")]
        [NameAttribute(nameof(LoadTemplateKey))]
        public int LoadTemplateKey
        {
            // Returns the stored key unchanged.
            get { return _loadTemplateKey; }
            // Plain assignment; unlike the model-point flags, no change handler is called.
            set { _loadTemplateKey = value; }
        }

        /// <summary>
        /// Key of the first geometry point restraint whose NodeKey equals this node's Key, or 0
        /// when there is none; with several matches, collection order decides which key is
        /// returned.
        /// </summary>
        [NameAttribute(nameof(GeometryPointRestraintKey)), Browsable(false)]
        public int GeometryPointRestraintKey => Model.GetIstance().Collections.GeometryPointRestraints.Collection.Values.Where(_o => _o.NodeKey == Key).FirstOrDefault()?.Key ?? 0;


        /// <summary>
        /// Whole-vector access to the coordinates; neither accessor raises IsGeometryModified.
        /// </summary>
        [Browsable(false)]
        [SavedToDb("dbo.Node")]
        [NameAttribute(nameof(Point))]
        public Vector3 Point
        {
            // Returns the stored vector; as a struct it comes back by value, so changes to the
            // result do not reach the node.
            get { return _point; }
            // Replaces all three coordinates at once without raising IsGeometryModified.
            set { _point = value; }
        }

        [Category("Geometry")]
        [DisplayName("X")]
        [Description("X-coordinate")]
        [ReadOnly(false), Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        public float X
        {
            get
            { 
               // Reads the X component straight from the backing vector.
               return _point.X;
            }
            set
            {
                // Writes through the field rather than Point: Point returns a copy of the struct,
                // and C# does not allow a member of that copy to be assigned.
                _point.X = value;
                // Flags the element as geometrically changed after each coordinate edit made
                // through this setter.
                IsGeometryModified = true;
            }

        }

        [Category("Geometry")]
        [DisplayName("Y")]
        [Description("Y-coordinate")]
        [ReadOnly(false), Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        public float Y
        {
            get
            {
                // Reads the Y component straight from the backing vector.
                return _point.Y;
            }
            set
            {
                // Same in-place field write as X.
                _point.Y = value;
                // Flags the element as geometrically changed after each coordinate edit made
                // through this setter.
                IsGeometryModified = true;
            }
        }

        [Category("Geometry")]
        [DisplayName("Z")]
        [Description("Z-coordinate")]
        [ReadOnly(false), Browsable(true)]
        [DimensionAttribute(DimensionalFigureEnum.Len)]
        [Validation(ValidationTypeEnum.None)]
        public float Z
        {
            get
            {
               // Reads the Z component straight from the backing vector.
               return _point.Z;
            }
            set
            {
                // Same in-place field write as X.
                _point.Z = value;
                // Flags the element as geometrically changed after each coordinate edit made
                // through this setter.
                IsGeometryModified = true;
            }
                
        }

      
        /// <summary>
        /// Default construction leaves Key and the coordinates at their defaults, with the position
        /// at the origin.
        /// </summary>
        public Node()
        {
            // Sets the element type and reference system that every constructor shares.
            init();
        }

        /// <summary>
        /// Marks the element as a Node and gives it a new ReferenceSystem; any exception is logged
        /// and swallowed, so construction continues even if this step fails.
        /// </summary>
        void init()
        {
            // The catch below swallows the exception after logging, so callers never see a failure
            // from this step.
            try
            {
                // Oggetto Element
                TypeElem = ElementTypeEnum.Node;
                // Oggetto Element
                ReferenceSystem = new ReferenceSystem();
            }
            catch (Exception ex) { EventLoggerAndDebug.Logger.Log(ex, "Error in Node.Init method()", EventLoggerAndDebug.DebugLevel.Default); }
        }

        /// <summary>
        /// The X, Y and Z parameters hide the properties of the same names, so the assignments
        /// below take the arguments; writing to _point directly leaves IsGeometryModified unset.
        /// </summary>
        public Node(int key, float X, float Y, float Z)
        {
            // init runs first, so TypeElem and ReferenceSystem are set before the key and
            // coordinates.
            init();
            // Assigns the caller's key.
            Key = key;
            _point.X = X;
            _point.Y = Y;
            _point.Z = Z;
        }

        /// <summary>
        /// Copies the three components of the given vector into the node and sets Key.
        /// </summary>
        public Node(int key, Vector3 Vector3)
        {
            // Same initialisation step as the other constructors.
            init();
            Key = key;
            _point.X = Vector3.X;
            _point.Y = Vector3.Y;
            _point.Z = Vector3.Z;
        }

        /// <summary>
        /// Copies the coordinates only; the id argument is not read and Key is not assigned here.
        /// </summary>
        public Node(string id, Vector3 Vector3)
        {
            // Same initialisation step as the other constructors.
            init();
            _point.X = Vector3.X;
            _point.Y = Vector3.Y;
            _point.Z = Vector3.Z;
        }

        /// <summary>
        /// Builds a text with the Key and the coordinates labelled in cm. For example, Key 5 at (1,
        /// 2, 3) gives "ID=5, X=1 cm, Y=2 cm, Z=3 cm". The float formatting follows the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            // Uses Key here, whereas the Excel coordinate row uses Name.
            return "ID=" + Key.ToString() + ", X=" + X.ToString() + " cm, Y=" + Y.ToString() + " cm, Z=" + Z.ToString() + " cm";
        }

        /// <summary>
        /// Overwrites the coordinates in place; the id argument is not read, and neither Key nor
        /// IsGeometryModified changes.
        /// </summary>
        public void Set(string id, float X, float Y, float Z)
        {
            // Direct field writes, so no geometry-change flag is raised.
            _point.X = X;
            _point.Y = Y;
            _point.Z = Z;
        }

        /// <summary>
        /// Vector form of Set; it has the same effect as the three-float overload.
        /// </summary>
        public void Set(string id, Vector3 Vector3)
        {
            // Direct field writes, so no geometry-change flag is raised.
            _point.X = Vector3.X;
            _point.Y = Vector3.Y;
            _point.Z = Vector3.Z;
        }

        public void SetAsGeometric(bool isGeometric = true)
        {
        }

        /// <summary>
        /// Draws a sphere at the node's current position by passing R, the colour and _point to
        /// XNALibrary's Sphere.Draw.
        /// </summary>
        public void Draw(float R, Color Color)
        {
            // Uses the field, so the drawing reflects the latest coordinates.
            XNALibrary.Geometry.Sphere.Draw(R, 1, 2, _point, Color);
        }

        /// <summary>
        /// Excel Intestazioni colonne di tipo node coordinate
        /// </summary>
        /// <returns></returns>
        public static List<ExcelHeader> GetExcelHeadersNodeCoordinate()
        {
            // Four columns in the same order as the units list and the value row below; each is
            // declared as Float.
            return new List<ExcelHeader>()
            {
                new ExcelHeader("Id",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("X",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Y",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("Z",ExcelHeaderTypeEnum.Float)
            };
        }

        /// <summary>
        /// Units matched by position to GetExcelHeadersNodeCoordinate: the first column is unitless
        /// and the three coordinates are in cm.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionNodeCoordinate()
        {
            // Index i here pairs with column i of the coordinate headers.
            return new List<object>()
            {
                DefaultValues.Unitless,
                "cm",
                "cm",
                "cm"
            };
        }

        /// <summary>
        /// One coordinate row; the first cell is Name, placed under the "Id" header, followed by X,
        /// Y and Z.
        /// </summary>
        public List<object> GetExcelValuesNodeCoordinate()
        {

            // The order must match GetExcelHeadersNodeCoordinate.
            return new List<object>()
            {
                Name,
                X,Y,Z
            };

        }

        /// <summary>
        /// Two-column header for the node-quad table, matched by position to
        /// GetExcelQuadConnectedValues.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersQuadConnected()
        {
            // Column order IdNode, IdQuad matches the value rows.
            return new List<ExcelHeader>()
            {
                new ExcelHeader("IdNode",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("IdQuad",ExcelHeaderTypeEnum.Float),
            };
        }

        /// <summary>
        /// One row [Name, quad key] per connected quad; for example, a node linked to quads 4 and 9
        /// yields [[Name, 4], [Name, 9]], and a node with no quads yields an empty list.
        /// </summary>
        public List<List<object>> GetExcelQuadConnectedValues()
        {
            // Outer list of rows returned to the caller.
            List<List<object>> allRows = new List<List<object>>();
            List<object> values = new List<object>();
            // Enumerates QuadConnected once, so the collection is scanned a single time per call.
            foreach (int idQuad in QuadConnected)
            {
                // A new list per row is required: reusing one list would leave every row pointing
                // at the same object, all showing the last key.
                values = new List<object>();
                // Name, not Key, identifies the node in the IdNode column.
                values.Add(Name);
                values.Add(idQuad);
                // Add the values of each row in the table
                allRows.Add(values);
            }

            // The list is empty when the node has no quads.
            return allRows;

        }

        /// <summary>
        /// Two-column header for the node-geometry-frame table.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersGeometryFrameConnected()
        {
            // Column order IdNode, IdGeometryFrame matches the value rows.
            return new List<ExcelHeader>()
            {
                new ExcelHeader("IdNode",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("IdGeometryFrame",ExcelHeaderTypeEnum.Float),
            };
        }

        /// <summary>
        /// One [Name, geometry frame key] row per connected geometry frame; empty when there are
        /// none.
        /// </summary>
        public List<List<object>> GetExcelGeometryFrameConnectedValues()
        {
            List<List<object>> allRows = new List<List<object>>();
            List<object> values = new List<object>();
            // GeometryFrameConnected is enumerated once per call.
            foreach (int idFrame in GeometryFrameConnected)
            {
                // A fresh list per row keeps the rows distinct.
                values = new List<object>();
                values.Add(Name);
                values.Add(idFrame);
                // Add the values of each row in the table
                allRows.Add(values);
            }

            // Rows follow the collection's enumeration order.
            return allRows;
        }

        /// <summary>
        /// Two-column header for the node-geometry-panel table.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersGeometryPanelConnected()
        {
            // Column order IdNode, IdGeometryPanel matches the value rows.
            return new List<ExcelHeader>()
            {
                new ExcelHeader("IdNode",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("IdGeometryPanel",ExcelHeaderTypeEnum.Float),
            };
        }

        /// <summary>
        /// One [Name, geometry panel key] row per connected geometry panel; empty when there are
        /// none.
        /// </summary>
        public List<List<object>> GetExcelGeometryPanelConnectedValues()
        {
            List<List<object>> allRows = new List<List<object>>();
            List<object> values = new List<object>();
            // GeometryPanelConnected is enumerated once per call.
            foreach (int idPanel in GeometryPanelConnected)
            {
                // A fresh list per row keeps the rows distinct.
                values = new List<object>();
                values.Add(Name);
                values.Add(idPanel);
                // Add the values of each row in the table
                allRows.Add(values);
            }

            // Rows follow the collection's enumeration order.
            return allRows;
        }

        /// <summary>
        /// Two-column header for the node-barrel-vault table.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersBarrelVaultConnected()
        {
            // Column order IdNode, IdBarrelVault matches the value rows.
            return new List<ExcelHeader>()
            {
                new ExcelHeader("IdNode",ExcelHeaderTypeEnum.Float),
                new ExcelHeader("IdBarrelVault",ExcelHeaderTypeEnum.Float),
            };
        }

        /// <summary>
        /// One [Name, barrel vault key] row per connected barrel vault; empty when there are none.
        /// </summary>
        public List<List<object>> GetExcelBarrelVaultConnectedValues()
        {
            List<List<object>> allRows = new List<List<object>>();
            List<object> values = new List<object>();
            // BarrelVaultConnected is enumerated once per call.
            foreach (int idBarrel in BarrelVaultConnected)
            {
                // A fresh list per row keeps the rows distinct.
                values = new List<object>();
                values.Add(Name);
                values.Add(idBarrel);
                // Add the values of each row in the table
                allRows.Add(values);
            }

            // Rows follow the collection's enumeration order.
            return allRows;
        }

        /// <summary>
        /// Override returning the node's own coordinates from the backing field.
        /// </summary>
        public override Vector3 GetG() { return _point; }

        /// <summary>
        /// True when any of 28 connection queries finds a match; NodecConnected and
        /// InterfaceMFConnected are not checked.
        /// </summary>
        [Browsable(false)]
        public bool isConnected
        {
            get
            {
                // The || chain stops at the first true term, but each Count it reaches enumerates
                // its whole collection; queries earlier in the chain therefore decide how much
                // scanning is done.
                return QuadConnected.Count() > 0 ||
                       TrussConnected.Count() > 0 ||
                       OpeningConnected.Count() > 0 ||
                       DomeConnected.Count() > 0 ||
                       DrumConnected.Count() > 0 ||
                       FrameConnected.Count() > 0 ||
                       GeometryFrameConnected.Count() > 0 ||
                       SolidConnected.Count() > 0 ||
                       GeometryPointRestraintConnected.Count() > 0 ||
                       GeometryLineRestraintConnected.Count() > 0 ||
                       RestraintConnected.Count() > 0 ||
                       GeometryPanelConnected.Count() > 0 ||
                       BarrelVaultConnected.Count() > 0 ||
                       SpecchioVaultConnected.Count() > 0 ||
                       CrossVaultConnected.Count() > 0 ||
                       CloisterVaultConnected.Count() > 0 ||
                       DomicalVaultConnected.Count() > 0 ||
                       InterfaceConnected.Count() > 0 ||
                       VertexConnected.Count() > 0 ||
                       ArchiConnected.Count() > 0 ||
                       SurfaceRestraintConnected.Count() > 0 ||
                       SlabConnected.Count() > 0 ||
                       GeometrySlabConnected.Count() > 0 ||
                       LinkConnected.Count() > 0 ||
                       JointConnected.Count() > 0 ||
                       FiberConnected.Count() > 0 ||
                       GeometryFiberConnected.Count() > 0 ||
                       NodeBCconnected.Count() > 0;
            }
        }

        /// <summary>
        /// Fills chiavi with key and element-type pairs, in the order of the loops below, and
        /// returns true when at least one was found. Joints, NodeC and InterfacesMF are not
        /// gathered here. A node linked only to joints therefore yields an empty list and false,
        /// while isConnected reports true for it.
        /// </summary>
        public bool IsConnected(out List<KeyElementTypePair> chiavi)
        {
            // Allocated before any loop, so the out list is never null, even when nothing is
            // connected.
            chiavi = new List<KeyElementTypePair>();
            // Each loop re-runs its connection query against the model.
            foreach (var item in TrussConnected)
            {
                chiavi.Add( new KeyElementTypePair( item, ElementTypeEnum.Truss));
            }

            foreach (var item in OpeningConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Opening));
            }

            foreach (var item in DomeConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Dome));
            }

            foreach (var item in DrumConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Drum));
            }

            foreach (var item in FrameConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Frame));
            }

            foreach (var item in GeometryFrameConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.GeometryFrame));
            }

            foreach (var item in QuadConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Quad));
            }

            foreach (var item in SolidConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Solid));
            }

            foreach (var item in GeometryPointRestraintConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.GeometryPointRestraint));
            }

            foreach (var item in GeometryLineRestraintConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.GeometryLineRestraint));
            }

            foreach (var item in RestraintConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Restraint));
            }

            foreach (var item in GeometryPanelConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.GeometryPanel));
            }

            foreach (var item in GeometryPointRestraintConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.GeometryPointRestraint));
            }

            foreach (var item in BarrelVaultConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.BarrelVault));
            }

            foreach (var item in SpecchioVaultConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.SpecchioVault));
            }

            foreach (var item in CrossVaultConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.CrossVault));
            }

            foreach (var item in  CloisterVaultConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.CloisterVault));
            }

            foreach (var item in DomicalVaultConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.DomicalVault));
            }

            foreach (var item in InterfaceConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Interface));
            }

            foreach (var item in VertexConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Vertex));
            }

           
            foreach (var item in ArchiConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Arch));
            }

            foreach (var item in SurfaceRestraintConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.SurfaceRestraint));
            }

            foreach (var item in SlabConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Slab));
            }

            foreach (var item in GeometrySlabConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.GeometrySlab));
            }

            foreach (var item in LinkConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Link));
            }

            foreach (var item in FiberConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.Fiber));
            }

            foreach (var item in GeometryFiberConnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.GeometryFiber));
            }

            foreach (var item in NodeBCconnected)
            {
                chiavi.Add(new KeyElementTypePair(item, ElementTypeEnum.NodeBC));
            }



            // The result is derived from the collected list rather than from isConnected, so the
            // two can differ as described above.
            return chiavi.Count>0;
        }

        #region IDamage

        /// <summary>
        /// Sforzo
        /// [Mpa = MN/m2]
        /// </summary>
        public double sigmaNtX { get; set; }
        /// <summary>
        /// Sforzo
        /// [Mpa = MN/m2]
        /// </summary>
        public double sigmaNtY { get; set; }

        /// <summary>
        /// Sforzo
        /// [Mpa = MN/m2]
        /// </summary>
        public double sigmaNcX { get; set; }

        /// <summary>
        /// Sforzo
        /// [Mpa = MN/m2]
        /// </summary>
        public double sigmaNcY { get; set; }

        /// <summary>
        /// Resistenza
        /// [Mpa = MN/m2]
        /// </summary>
        public double sigmaNtRd { get; set; }
        /// <summary>
        /// Resistenza
        /// [Mpa = MN/m2]
        /// </summary>
        public double sigmaNcRd { get; set; }

        /// <summary>
        /// Tension stress in X over tension resistance, e.g. 1.5 / 3.0 = 0.5. These are double
        /// divisions, so a zero resistance gives Infinity or NaN instead of throwing.
        /// </summary>
        public double GetSigmaNtX_Ratio() { return sigmaNtX / sigmaNtRd; }
        /// <summary>
        /// Y tension also divides by sigmaNtRd; both directions share one tension resistance.
        /// </summary>
        public double GetSigmaNtY_Ratio() { return sigmaNtY / sigmaNtRd; }
        /// <summary>
        /// Compression stress in X over the shared compression resistance sigmaNcRd.
        /// </summary>
        public double GetSigmaNcX_Ratio() { return sigmaNcX / sigmaNcRd; }
        /// <summary>
        /// Y compression over the same sigmaNcRd used for X.
        /// </summary>
        public double GetSigmaNcY_Ratio() { return sigmaNcY / sigmaNcRd; }

        #endregion

        /// <summary>
        /// Exposes the position to TeltaZo serialization under the name "Point" as a
        /// TeltaZo.Point3d, converting in each direction.
        /// </summary>
        [TeltaZo.Serialize("Point")]
        public TeltaZo.Point3d point {
            get
            {
                // Converts the current Point with ToPlot on each read.
                return Point.ToPlot();
            }
            set
            {
                // Assigns through Point after ToXNA conversion, so loading a value this way does
                // not raise IsGeometryModified.
                Point = value.ToXNA();
            }
        }
    }
}
