// Stand-in for netDxf (netDxf.DxfDocument): holds the entities and layers, saves them as a DXF file (HEADER,
// TABLES with VPORT/LTYPE/LAYER/STYLE, ENTITIES, EOF; ASCII or binary) and loads layers, lines, 3D faces,
// lightweight polylines, polylines and polyface meshes back from a DXF file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;

namespace netDxf
{
    public class DxfDocument
    {
        readonly List<EntityObject> entities = new List<EntityObject>();
        readonly Dictionary<string, Layer> layers = new Dictionary<string, Layer>();
        readonly Dictionary<string, LineType> lineTypes = new Dictionary<string, LineType>();
        readonly Dictionary<string, TextStyle> styles = new Dictionary<string, TextStyle>();

        public DxfDocument() : this(DxfVersion.AutoCad2000) { }

        public DxfDocument(DxfVersion version)
        {
            DrawingVariables.AcadVer = version;
            GetLayer(new Layer("0"));
        }

        public HeaderVariables DrawingVariables { get; } = new HeaderVariables();
        public VPort Viewport { get; } = new VPort();
        public IEnumerable<Layer> Layers => layers.Values;
        public IEnumerable<Line> Lines => entities.OfType<Line>();
        public IEnumerable<Polyline> Polylines => entities.OfType<Polyline>();
        public IEnumerable<LwPolyline> LwPolylines => entities.OfType<LwPolyline>();
        public IEnumerable<PolyfaceMesh> PolyfaceMeshes => entities.OfType<PolyfaceMesh>();
        public IEnumerable<Face3d> Faces3d => entities.OfType<Face3d>();

        // A layer whose name is already in the table is replaced by the table's one (the first colour wins).
        Layer GetLayer(Layer l)
        {
            if (!layers.TryGetValue(l.Name, out var x)) layers[l.Name] = x = l;
            return x;
        }

        public void AddEntity(EntityObject entity)
        {
            entity.Layer = GetLayer(entity.Layer ?? new Layer("0"));
            if (entity.LineType != null) lineTypes[entity.LineType.Name] = entity.LineType;
            if (entity is Text t && t.Style != null) styles[t.Style.Name] = t.Style;
            entities.Add(entity);
        }

        #region Writing

        List<(int code, object value)> tags;
        void G(int code, object value) => tags.Add((code, value));
        void G(int code, Vector3 v) { G(code, v.X); G(code + 10, v.Y); G(code + 20, v.Z); }

        public bool Save(string file, bool isBinary)
        {
            tags = new List<(int, object)>();
            var h = DrawingVariables;
            G(0, "SECTION"); G(2, "HEADER");
            G(9, "$ACADVER"); G(1, new[] { "AC1015", "AC1018", "AC1021", "AC1024" }[(int)h.AcadVer]);
            G(9, "$LUNITS"); G(70, (short)h.LUnits);
            G(9, "$LUPREC"); G(70, h.LUprec);
            G(9, "$PLINEGEN"); G(70, (short)(h.PLineGen ? 1 : 0));
            G(9, "$LTSCALE"); G(40, h.LtScale);
            G(0, "ENDSEC");

            G(0, "SECTION"); G(2, "TABLES");
            Table("VPORT", 1);
            Record("VPORT", "AcDbViewportTableRecord", "*Active"); G(10, 0.0); G(20, 0.0); G(11, 1.0); G(21, 1.0);
            G(12, Viewport.ViewCenter.X); G(22, Viewport.ViewCenter.Y); G(40, Viewport.ViewHeight); G(41, Viewport.ViewAspectRatio);
            G(0, "ENDTAB");
            Table("LTYPE", lineTypes.Count + 1);
            foreach (var lt in new[] { LineType.Continuous }.Concat(lineTypes.Values))
            {
                Record("LTYPE", "AcDbLinetypeTableRecord", lt.Name); G(3, lt.Description); G(72, (short)65);
                G(73, (short)lt.Pattern.Length); G(40, lt.Pattern.Sum(Math.Abs));
                foreach (var d in lt.Pattern) { G(49, d); G(74, (short)0); }
            }
            G(0, "ENDTAB");
            Table("LAYER", layers.Count);
            foreach (var l in layers.Values) { Record("LAYER", "AcDbLayerTableRecord", l.Name); G(62, l.Color.Index); G(6, "CONTINUOUS"); }
            G(0, "ENDTAB");
            Table("STYLE", styles.Count + 1);
            foreach (var s in new[] { "Standard" }.Concat(styles.Keys))
            { Record("STYLE", "AcDbTextStyleTableRecord", s); G(40, 0.0); G(41, 1.0); G(50, 0.0); G(71, (short)0); G(42, 2.5); G(3, s == "Standard" ? "txt" : s); G(4, ""); }
            G(0, "ENDTAB");
            G(0, "ENDSEC");

            G(0, "SECTION"); G(2, "ENTITIES");
            foreach (var e in entities) WriteEntity(e);
            G(0, "ENDSEC");
            G(0, "EOF");

            using (var s = File.Create(file))
                if (isBinary) WriteBinary(s); else WriteAscii(s);
            tags = null;
            return true;
        }

        void Table(string name, int count) { G(0, "TABLE"); G(2, name); G(100, "AcDbSymbolTable"); G(70, (short)count); }
        void Record(string type, string subclass, string name) { G(0, type); G(100, "AcDbSymbolTableRecord"); G(100, subclass); G(2, name); G(70, (short)0); }

        void Common(string type, EntityObject e, string subclass)
        {
            G(0, type); G(100, "AcDbEntity"); G(8, e.Layer.Name);
            if (e.LineType != null) G(6, e.LineType.Name);
            if (e.Color.Index != 256) G(62, e.Color.Index);
            if (e.Color.Rgb.HasValue && DrawingVariables.AcadVer >= DxfVersion.AutoCad2004) G(420, e.Color.Rgb.Value);
            G(100, subclass);
        }

        void Vertex(EntityObject e, string subclass, Vector3 p, short flags, params short[] indexes)
        {
            G(0, "VERTEX"); G(100, "AcDbEntity"); G(8, e.Layer.Name);
            if (subclass != "AcDbFaceRecord") G(100, "AcDbVertex");
            G(100, subclass); G(10, p); G(70, flags);
            for (int i = 0; i < indexes.Length && i < 4; i++) G(71 + i, indexes[i]);
        }

        void WriteEntity(EntityObject e)
        {
            switch (e)
            {
                case Line l:
                    Common("LINE", e, "AcDbLine");
                    if (l.Thickness != 0) G(39, l.Thickness);
                    G(10, l.StartPoint); G(11, l.EndPoint);
                    break;
                case Face3d f:
                    Common("3DFACE", e, "AcDbFace");
                    G(10, f.FirstVertex); G(11, f.SecondVertex); G(12, f.ThirdVertex); G(13, f.FourthVertex);
                    break;
                case LwPolyline lw:
                    Common("LWPOLYLINE", e, "AcDbPolyline");
                    G(90, lw.Vertexes.Count); G(70, (short)((lw.IsClosed ? 1 : 0) | (DrawingVariables.PLineGen ? 128 : 0)));
                    if (lw.Vertexes.Count > 0) G(38, lw.Vertexes[0].Position.Z);
                    foreach (var v in lw.Vertexes)
                    {
                        G(10, v.Position.X); G(20, v.Position.Y);
                        if (v.StartWidth != 0 || v.EndWidth != 0) { G(40, v.StartWidth); G(41, v.EndWidth); }
                    }
                    break;
                case Polyline pl:
                    int n = pl.Vertexes.Count % 3 == 0 ? 3 : pl.Vertexes.Count;
                    bool mesh = pl.Flags == PolylineTypeFlags.PolygonMesh;
                    Common("POLYLINE", e, mesh ? "AcDbPolygonMesh" : "AcDb3dPolyline");
                    G(66, (short)1); G(10, new Vector3());
                    G(70, (short)((int)pl.Flags | (pl.IsClosed ? 1 : 0)));
                    if (mesh) { G(71, (short)(pl.Vertexes.Count / Math.Max(n, 1))); G(72, (short)n); }
                    foreach (var v in pl.Vertexes) Vertex(e, mesh ? "AcDbPolygonMeshVertex" : "AcDb3dPolylineVertex", v.Position, (short)(mesh ? 64 : 32));
                    G(0, "SEQEND"); G(100, "AcDbEntity"); G(8, e.Layer.Name);
                    break;
                case PolyfaceMesh pm:
                    Common("POLYLINE", e, "AcDbPolyFaceMesh");
                    G(66, (short)1); G(10, new Vector3()); G(70, (short)64); G(71, (short)pm.Vertexes.Count); G(72, (short)pm.Faces.Count);
                    foreach (var v in pm.Vertexes) Vertex(e, "AcDbPolyFaceMeshVertex", v.Location, 192);
                    foreach (var f in pm.Faces) Vertex(e, "AcDbFaceRecord", new Vector3(), 128, f.VertexIndexes);
                    G(0, "SEQEND"); G(100, "AcDbEntity"); G(8, e.Layer.Name);
                    break;
                case Hatch h:
                    var paths = h.BoundaryPaths.Select(b => b.Edges.SelectMany(Outline).ToList()).Where(p => p.Count > 2).ToList();
                    Common("HATCH", e, "AcDbHatch");
                    G(10, new Vector3(0, 0, paths.Count > 0 ? paths[0][0].Z : 0)); G(210, 0.0); G(220, 0.0); G(230, 1.0);
                    G(2, h.Pattern.Name); G(70, (short)1); G(71, (short)0); G(91, paths.Count);
                    foreach (var p in paths)
                    {
                        G(92, 2); G(72, (short)0); G(73, (short)1); G(93, p.Count);
                        foreach (var v in p) { G(10, v.X); G(20, v.Y); }
                        G(97, 0);
                    }
                    G(75, (short)0); G(76, (short)1); G(98, 0);
                    break;
                case Text t:
                    Common("TEXT", e, "AcDbText");
                    G(10, t.Position); G(40, t.Height); G(1, t.Value); G(50, t.Rotation); G(7, t.Style?.Name ?? "Standard");
                    if (t.Alignment != TextAlignment.BaselineLeft)
                    {
                        int a = (int)t.Alignment;
                        G(72, (short)(a % 3)); G(11, t.Position);
                    }
                    G(100, "AcDbText");
                    if (t.Alignment != TextAlignment.BaselineLeft) G(73, (short)(3 - (int)t.Alignment / 3));
                    break;
            }
        }

        static IEnumerable<Vector3> Outline(EntityObject e) =>
            e is LwPolyline lw ? lw.Vertexes.Select(v => v.Position) :
            e is Polyline pl ? pl.Vertexes.Select(v => v.Position) : Enumerable.Empty<Vector3>();

        static string Format(object v) => v is double d ? d.ToString("0.0###############", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);

        void WriteAscii(Stream s)
        {
            var w = new StreamWriter(s, new UTF8Encoding(false)) { NewLine = "\r\n" };
            foreach (var (code, value) in tags) { w.WriteLine(code.ToString().PadLeft(3)); w.WriteLine(Format(value)); }
            w.Flush();
        }

        static readonly byte[] Sentinel = Encoding.ASCII.GetBytes("AutoCAD Binary DXF\r\n\u001a\0");

        void WriteBinary(Stream s)
        {
            var w = new BinaryWriter(s);
            w.Write(Sentinel);
            foreach (var (code, value) in tags)
            {
                w.Write((short)code);
                switch (value)
                {
                    case string str: w.Write(Encoding.UTF8.GetBytes(str)); w.Write((byte)0); break;
                    case double d: w.Write(d); break;
                    case short i16: w.Write(i16); break;
                    case int i32: w.Write(i32); break;
                }
            }
            w.Flush();
        }

        #endregion

        #region Reading

        // Value type of a group code in binary DXF: string, double, 16/32/64-bit integer, boolean, binary chunk.
        static char Kind(int c) =>
            (c >= 310 && c <= 319) || c == 1004 ? 'c' :
            c <= 9 || c == 100 || c == 102 || c == 105 || (c >= 300 && c <= 369) || (c >= 390 && c <= 399) || (c >= 410 && c <= 419) ||
            (c >= 430 && c <= 439) || (c >= 470 && c <= 481) || c == 999 || (c >= 1000 && c <= 1009) ? 's' :
            (c >= 10 && c <= 59) || (c >= 110 && c <= 149) || (c >= 210 && c <= 239) || (c >= 460 && c <= 469) || (c >= 1010 && c <= 1059) ? 'd' :
            (c >= 90 && c <= 99) || (c >= 420 && c <= 429) || (c >= 440 && c <= 449) || c == 1071 ? 'i' :
            (c >= 160 && c <= 169) || (c >= 450 && c <= 459) ? 'l' :
            c >= 290 && c <= 299 ? 'b' : 'h';

        static List<(int c, string v)> ReadTags(byte[] data)
        {
            var list = new List<(int, string)>();
            if (data.Length >= Sentinel.Length && data.Take(18).SequenceEqual(Sentinel.Take(18)))
            {
                var r = new BinaryReader(new MemoryStream(data, Sentinel.Length, data.Length - Sentinel.Length));
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    int c = r.ReadUInt16();
                    string v;
                    switch (Kind(c))
                    {
                        case 's': var b = new List<byte>(); byte x; while ((x = r.ReadByte()) != 0) b.Add(x); v = Encoding.UTF8.GetString(b.ToArray()); break;
                        case 'd': v = r.ReadDouble().ToString("R", CultureInfo.InvariantCulture); break;
                        case 'i': v = r.ReadInt32().ToString(); break;
                        case 'l': v = r.ReadInt64().ToString(); break;
                        case 'b': v = r.ReadByte().ToString(); break;
                        case 'c': v = BitConverter.ToString(r.ReadBytes(r.ReadByte())).Replace("-", ""); break;
                        default: v = r.ReadInt16().ToString(); break;
                    }
                    list.Add((c, v));
                    if (c == 0 && v == "EOF") break;
                }
            }
            else
            {
                var lines = Encoding.UTF8.GetString(data).Split('\n');
                for (int i = 0; i + 1 < lines.Length; i += 2)
                    list.Add((int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture), lines[i + 1].Trim()));
            }
            return list;
        }

        static string S(List<(int c, string v)> e, int code) => e.Where(t => t.c == code).Select(t => t.v).FirstOrDefault();
        static double D(List<(int c, string v)> e, int code) => double.Parse(S(e, code) ?? "0", CultureInfo.InvariantCulture);
        static short I(List<(int c, string v)> e, int code, short def = 0) => S(e, code) is string s ? short.Parse(s, CultureInfo.InvariantCulture) : def;
        static Vector3 V(List<(int c, string v)> e, int code) => new Vector3(D(e, code), D(e, code + 10), D(e, code + 20));

        public static DxfDocument Load(string file)
        {
            var tags = ReadTags(File.ReadAllBytes(file));
            var doc = new DxfDocument();
            // One record per code 0 tag: its type and the tags up to the next code 0.
            var recs = new List<(string type, List<(int c, string v)> tags)>();
            for (int i = 0; i < tags.Count; i++)
                if (tags[i].c == 0) recs.Add((tags[i].v, new List<(int, string)>()));
                else if (recs.Count > 0) recs[recs.Count - 1].tags.Add(tags[i]);
            string section = null;
            for (int i = 0; i < recs.Count; i++)
            {
                var (type, e) = recs[i];
                if (type == "SECTION") { section = S(e, 2); continue; }
                if (type == "ENDSEC") { section = null; continue; }
                if (section == "TABLES" && type == "LAYER")
                    doc.GetLayer(new Layer(S(e, 2))).Color = new AciColor(Math.Abs(I(e, 62, 7)));
                if (section != "ENTITIES") continue;
                EntityObject ent = null;
                switch (type)
                {
                    case "LINE": ent = new Line(V(e, 10), V(e, 11)) { Thickness = D(e, 39) }; break;
                    case "3DFACE": ent = new Face3d(V(e, 10), V(e, 11), V(e, 12), V(e, 13)); break;
                    case "LWPOLYLINE":
                        var lw = new LwPolyline { IsClosed = (I(e, 70) & 1) != 0 };
                        double z = D(e, 38);
                        foreach (var (c, v) in e)
                        {
                            if (c != 10 && c != 20 && c != 40 && c != 41) continue;
                            double d = double.Parse(v, CultureInfo.InvariantCulture);
                            if (c == 10) lw.Vertexes.Add(new LwPolylineVertex(d, 0, z));
                            else if (lw.Vertexes.Count == 0) continue;
                            var last = lw.Vertexes[lw.Vertexes.Count - 1];
                            if (c == 20) last.Position = new Vector3(last.Position.X, d, z);
                            if (c == 40) last.StartWidth = d;
                            if (c == 41) last.EndWidth = d;
                        }
                        ent = lw;
                        break;
                    case "POLYLINE":
                        int flags = I(e, 70);
                        var verts = new List<List<(int c, string v)>>();
                        while (i + 1 < recs.Count && recs[i + 1].type == "VERTEX") verts.Add(recs[++i].tags);
                        if (i + 1 < recs.Count && recs[i + 1].type == "SEQEND") i++;
                        if ((flags & 64) != 0)
                            ent = new PolyfaceMesh(
                                verts.Where(v => (I(v, 70) & 64) != 0).Select(v => { var p = V(v, 10); return new PolyfaceMeshVertex(p.X, p.Y, p.Z); }).ToList(),
                                verts.Where(v => (I(v, 70) & 192) == 128).Select(v => new PolyfaceMeshFace(
                                    Enumerable.Range(71, 4).Select(c => I(v, c)).Where(k => k != 0).ToArray())).ToList());
                        else
                        {
                            var pl = new Polyline(verts.Select(v => new PolylineVertex(V(v, 10))).ToList(),
                                (flags & 16) != 0 ? PolylineTypeFlags.PolygonMesh : PolylineTypeFlags.Polyline3D);
                            pl.IsClosed = (flags & 1) != 0;
                            ent = pl;
                        }
                        break;
                }
                if (ent == null) continue;
                ent.Layer = new Layer(S(e, 8) ?? "0");
                ent.Color = new AciColor(I(e, 62, 256));
                doc.AddEntity(ent);
            }
            return doc;
        }

        #endregion
    }
}
