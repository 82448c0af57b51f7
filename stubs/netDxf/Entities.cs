// Stand-in for netDxf (namespace netDxf.Entities): the drawing entities the project writes (lines, polylines,
// 3D faces, polyface and polygon meshes, solid hatches, text) and reads back.
using System.Collections.Generic;
using netDxf.Tables;

namespace netDxf.Entities
{
    public abstract class EntityObject
    {
        public AciColor Color { get; set; } = AciColor.ByLayer;
        public Layer Layer { get; set; } = new Layer("0");
        public LineType LineType { get; set; }
    }

    public class Line : EntityObject
    {
        public Line() { }
        public Line(Vector3 startPoint, Vector3 endPoint) { StartPoint = startPoint; EndPoint = endPoint; }
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        public double Thickness { get; set; }
    }

    public class PolylineVertex
    {
        public PolylineVertex(double x, double y, double z) : this(new Vector3(x, y, z)) { }
        public PolylineVertex(Vector3 position) { Position = position; }
        public Vector3 Position { get; set; }
    }

    [System.Flags]
    public enum PolylineTypeFlags { Polyline3D = 8, PolygonMesh = 16 }

    /// <summary>A 3D polyline, or a polygon mesh (rows of three vertices when the count allows, else one row).</summary>
    public class Polyline : EntityObject
    {
        public Polyline() { }
        public Polyline(List<PolylineVertex> vertexes, PolylineTypeFlags flags) { Vertexes = vertexes; Flags = flags; }
        public List<PolylineVertex> Vertexes { get; } = new List<PolylineVertex>();
        public bool IsClosed { get; set; }
        internal PolylineTypeFlags Flags = PolylineTypeFlags.Polyline3D;
    }

    public class LwPolylineVertex
    {
        public LwPolylineVertex(double x, double y, double z) { Position = new Vector3(x, y, z); }
        public Vector3 Position { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
    }

    /// <summary>A lightweight (planar) polyline: its elevation is the first vertex's Z.</summary>
    public class LwPolyline : EntityObject
    {
        public List<LwPolylineVertex> Vertexes { get; } = new List<LwPolylineVertex>();
        public bool IsClosed { get; set; }
    }

    public class Face3d : EntityObject
    {
        public Face3d(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
        { FirstVertex = firstVertex; SecondVertex = secondVertex; ThirdVertex = thirdVertex; FourthVertex = fourthVertex; }
        public Vector3 FirstVertex { get; set; }
        public Vector3 SecondVertex { get; set; }
        public Vector3 ThirdVertex { get; set; }
        public Vector3 FourthVertex { get; set; }
    }

    public class PolyfaceMeshVertex
    {
        public PolyfaceMeshVertex(double x, double y, double z) { Location = new Vector3(x, y, z); }
        public Vector3 Location { get; set; }
    }

    /// <summary>A face by its 1-based vertex indexes (negative: the edge after it is hidden).</summary>
    public class PolyfaceMeshFace
    {
        public PolyfaceMeshFace(short[] vertexIndexes) { VertexIndexes = vertexIndexes; }
        public short[] VertexIndexes { get; }
    }

    public class PolyfaceMesh : EntityObject
    {
        public PolyfaceMesh(List<PolyfaceMeshVertex> vertexes, List<PolyfaceMeshFace> faces) { Vertexes = vertexes; Faces = faces; }
        public List<PolyfaceMeshVertex> Vertexes { get; }
        public List<PolyfaceMeshFace> Faces { get; }
    }

    public class HatchPattern
    {
        internal readonly string Name;
        HatchPattern(string name) { Name = name; }
        public static HatchPattern Solid => new HatchPattern("SOLID");
    }

    /// <summary>A hatch boundary taken from polylines (their vertices, in the hatch plane).</summary>
    public class HatchBoundaryPath
    {
        public HatchBoundaryPath(List<EntityObject> edges) { Edges = edges; }
        internal readonly List<EntityObject> Edges;
    }

    public class Hatch : EntityObject
    {
        public Hatch(HatchPattern pattern, bool associative) { Pattern = pattern; }
        internal readonly HatchPattern Pattern;
        public List<HatchBoundaryPath> BoundaryPaths { get; } = new List<HatchBoundaryPath>();
    }

    public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, BaselineLeft }

    public class Text : EntityObject
    {
        public Text(string value, Vector3 position, double height, TextStyle style) { Value = value; Position = position; Height = height; Style = style; }
        public string Value { get; set; }
        public Vector3 Position { get; set; }
        public double Height { get; set; }
        public TextStyle Style { get; set; }
        public TextAlignment Alignment { get; set; } = TextAlignment.BaselineLeft;
        public double Rotation { get; set; }
    }
}
