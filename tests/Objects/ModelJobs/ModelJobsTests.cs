using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using ModelManagement.Load;
using Objects;
using Objects.Loads;
using Objects.Material;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelJobs
{
    /// <summary>
    /// The ModelManagement jobs on small models built as the program builds them. One class: every
    /// job works on the model singleton (Model.GetIstance) and on the mesher's static state; the
    /// "Model" collection keeps it apart from the other classes that build a model.
    /// </summary>
    [Collection("Model")]
    public class ModelJobsTests
    {
        const float Tol = 0.01f;
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "histra_jobs011_" + Guid.NewGuid().ToString("N"));

        public ModelJobsTests()
        {
            Directory.CreateDirectory(Dir);
            Logger.CreateInstance(Path.Combine(Dir, "log.txt"));
            Logger.ShowMessage = false;
        }

        // A new model with the program's layers (one per LayerSetting name, as its model files
        // carry) and a masonry (key 1) and a steel material (key 6), the keys ModelDesigner uses.
        static Collections NewModel(WizardEnum wizard = WizardEnum.Empty)
        {
            Collections c = new Model(wizard).Collections;
            foreach (var f in typeof(LayerSetting).GetFields())
                c.Layers.Insert(new global::Objects.Object.Layer((string)f.GetValue(null), Color.Black));
            c.Templates.Add(1, new MasonryMaterial { Name = "Masonry" });
            c.Templates.Add(6, new SteelMaterial { Name = "Steel" });
            return c;
        }

        static Node AddNode(Collections c, Vector3 p)
        {
            var n = new Node(0, p);
            n.SetAsGeometric(true);
            c.Nodes.Insert(n);
            return n;
        }

        static Vector3 P(Collections c, int nodeKey) => c.Nodes.Get(nodeKey).GetAs<Node>().Point;

        // A wall in the XZ plane, 400 x 300 unless told, 30 thick, meshed as ModelDesigner draws it by 4 points.
        static GeometryPanel AddWall(Collections c, float quadLengthMax, float width = 400, float height = 300)
        {
            var pts = new[] { new Vector3(0, 0, 0), new Vector3(width, 0, 0), new Vector3(width, 0, height), new Vector3(0, 0, height) };
            var gp = new GeometryPanel { NodeKeys = pts.Select(p => AddNode(c, p).Key).ToArray() };
            gp.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitZ, Vector3.Cross(Vector3.UnitX, Vector3.UnitZ), pts[0]);
            gp.MaterialKey = 1;
            gp.SetProperties(1, pts[0], pts[0] + Vector3.UnitX, HorizzontalAlignmentEnum.Center, HorizzontalAlignmentEnum.Center, 30, 30);
            gp.IsGeometryCustomized = true;
            gp.QuadLengthMax = quadLengthMax;
            Assert.False(GeometryPanelOperations.AddInCollection(ref c, gp, true));
            ModelMesher.UpdateComputationalModel(c);
            return gp;
        }

        // A semicircular arch between (0,0,0) and (600,0,0): rise 300, 50 thick, 100 wide.
        static Arch AddArch(Collections c, float quadLengthMax, int quadNumMin)
        {
            Node n1 = AddNode(c, new Vector3(0, 0, 0)), n2 = AddNode(c, new Vector3(600, 0, 0));
            var arc = new Arch { NodeKeys = new[] { n1.Key, n2.Key } };
            arc.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n1.Point);
            arc.SetProperties(1, n1.Point, n2.Point, FrameSectionAlignmentEnum.MidleCenter, FrameSectionAlignmentEnum.MidleCenter,
                              ShapeArchEnum.CircularArc, 300, 100, ThicknessLawEnum.Linear, 50, 50);
            arc.IsGeometryCustomized = true;
            arc.QuadLengthMax = quadLengthMax;
            arc.QuadNumMin = quadNumMin;
            Assert.False(ArchOperations.AddInCollection(ref c, arc));
            ModelMesher.UpdateComputationalModel(c);
            return arc;
        }

        static List<Vector3> MeshNodes(Collections c) =>
            c.Quads.Collection.Values.SelectMany(q => q.NodeKeys).Distinct().Select(k => P(c, k)).ToList();

        [Fact]
        public void ArchMeshesIntoRowsAlongItsMidSurface()
        {
            Collections c = NewModel();
            Arch arc = AddArch(c, 30, 4);

            // Intrados half-circle of radius 300 is 300*pi = 942.5 long; 942.5 / 30 = 31.4 rounds
            // to 31 segments (more than QuadNumMin 4), so 31 quads and 32 rows of 2 nodes, at
            // angles j*pi/31 on the mid-thickness circle r = 300 + 50/2 = 325 about (300,0,0),
            // the rows at y = -50 and +50 (width 100).
            Assert.Equal(31, c.Quads.Count);
            Assert.All(c.Quads.Collection.Values, q => Assert.Equal(arc.Key, q.ParentKey));
            List<Vector3> nodes = MeshNodes(c);
            Assert.Equal(64, nodes.Count);
            Assert.Equal(66, c.Nodes.Count);
            foreach (Vector3 p in nodes)
            {
                Assert.Equal(325, Math.Sqrt((p.X - 300) * (p.X - 300) + p.Z * p.Z), 1);
                Assert.Equal(50, Math.Abs(p.Y), 2);
                double j = Math.Atan2(p.Z, p.X - 300) / (Math.PI / 31);
                Assert.Equal(Math.Round(j), j, 2);
            }
            Assert.False(ModelMesher.AreTasksEnabled());
            Assert.False(Element.SuspendEvents);
        }

        [Fact]
        public void ArchWithZeroQuadLengthFallsBackToQuadNumMin()
        {
            // A zero target length (its validation allows zero) makes length / 0 infinite; the
            // count is never below QuadNumMin, so the arch gets 4 quads of 45 degrees.
            Collections c = NewModel();
            AddArch(c, 0, 4);
            Assert.Equal(4, c.Quads.Count);
            Assert.Contains(MeshNodes(c), p => Math.Abs(p.X - 300) < Tol && Math.Abs(p.Z - 325) < Tol);
        }

        [Fact]
        public void WallPanelMeshesIntoItsGrid()
        {
            Collections c = NewModel();
            GeometryPanel gp = AddWall(c, 100);

            // 400 / 100 = 4 columns and 300 / 100 = 3 rows: 12 quads on a 5 x 4 grid of nodes
            // (the 4 corners are the panel's own), every node on the wall plane y = 0.
            Assert.Equal(12, c.Quads.Count);
            Assert.Equal(20, c.Nodes.Count);
            var grid = c.Nodes.Collection.Values.Select(n => (x: (int)Math.Round(n.Point.X), z: (int)Math.Round(n.Point.Z))).ToList();
            var expected = from x in new[] { 0, 100, 200, 300, 400 } from z in new[] { 0, 100, 200, 300 } select (x, z);
            Assert.Equal(expected.OrderBy(p => p), grid.OrderBy(p => p));
            Assert.All(c.Nodes.Collection.Values, n => Assert.Equal(0, n.Point.Y, 3));
            foreach (Quad q in c.Quads.Collection.Values)
            {
                Assert.Equal(gp.Key, q.ParentKey);
                Assert.Equal(100 * 100, QuadArea(c, q), 0);
            }
        }

        [Fact]
        public void CoincidentWallPanelIsRefusedAndMeshUntouched()
        {
            Collections c = NewModel();
            GeometryPanel gp = AddWall(c, 100);
            var again = new GeometryPanel { NodeKeys = Enumerable.Reverse(gp.NodeKeys).ToArray() };
            // Same nodes in another order: refused (true), the dialog is skipped where WPF is
            // missing, and nothing is added or remeshed.
            Assert.True(GeometryPanelOperations.AddInCollection(ref c, again, true));
            ModelMesher.UpdateComputationalModel(c);
            Assert.Equal(1, c.GeometryPanels.Count);
            Assert.Equal(12, c.Quads.Count);
        }

        static double QuadArea(Collections c, Quad q)
        {
            Vector3 a = P(c, q.NodeKeys[0]), b = P(c, q.NodeKeys[1]), cc = P(c, q.NodeKeys[2]), d = P(c, q.NodeKeys[3]);
            return 0.5 * (Vector3.Cross(b - a, cc - a).Length() + Vector3.Cross(cc - a, d - a).Length());
        }

        [Fact]
        public void WallPanelWithOpeningsMeshesAllOfItsSolidPart()
        {
            // A 1200 x 800 wall with four openings (27500 in all), meshed at 100. The segments
            // drawn between the openings cross one another; every crossing must be split, or the
            // quads leave a hole: they cover exactly 960000 - 27500 = 932500.
            Collections c = NewModel();
            GeometryPanel gp = AddWall(c, 100, 1200, 800);
            foreach (var o in new[] { (350, 100, 500, 150), (400, 550, 450, 600), (950, 250, 1050, 400), (250, 200, 300, 250) })
                OpeningOperations.AddInCollection(c, new Opening { ParentKey = gp.Key, ParentTypeElement = ElementTypeEnum.GeometryPanel, Alfa1 = o.Item1, Zbottom = o.Item2, Alfa2 = o.Item3, Ztop = o.Item4 });
            ModelMesher.UpdateComputationalModel(c);

            Assert.Equal(932500, c.Quads.Collection.Values.Cast<Quad>().Sum(q => QuadArea(c, q)), 0);
        }

        [Fact]
        public void VaultThicknessRunsLinearlyWithTheNormalsAngle()
        {
            // The vault meshers' linear law (their meshing jobs need WPF, so the law is called
            // itself): 40 at a horizontal normal, 20 at a vertical one, so a normal 45 degrees
            // above the horizontal (here toward x = y) gets 30, from either form of the law.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            Type vm = typeof(ModelManagement.Mesher.VaultMesher);
            Vector3 n45 = Vector3.Normalize(new Vector3(1, 1, (float)Math.Sqrt(2)));
            Assert.Equal(30f, (float)vm.GetMethod("GetThicknessVault", flags).Invoke(null, new object[] { 40f, 20f, n45, ThicknessLawEnum.Linear }), 3);
            var law = vm.GetMethod("GetThickness", flags, null, new[] { typeof(float), typeof(float), typeof(Vector3), typeof(Vector3), typeof(ThicknessLawEnum) }, null);
            Assert.Equal(30f, (float)law.Invoke(null, new object[] { 40f, 20f, Vector3.UnitX, n45, ThicknessLawEnum.Linear }), 3);
        }

        [Fact]
        public void BridgeWizardSpanMeshesBetweenIntradosAndExtrados()
        {
            Collections c = NewModel(WizardEnum.RoadBridge);
            c.Templates.Add(17, new MasonryMaterial { Name = "Abutment" });
            // the wizard's model carries its load conditions; the mesher puts the ground springs in the first
            c.LoadConditions.Add(1, new LoadCondition { Id = 1, Name = "G1" });
            ModelLibrary.Wizard.WizardBridge wb = Model.wizardBridge;
            wb.Init(c.Templates, WizardEnum.RoadBridge);
            var def = wb.GetBridgeDefinition();
            var span = wb.GetBridgeFirstSpan();
            var bridge = new Bridge();
            bridge.InitFromWizard();
            c.Bridges.Insert(bridge);
            ModelMesher.UpdateComputationalModel(c);

            // Default wizard: one span of 600 with rise 300 (semicircle, radius 300 about
            // x = 400 + 300 = 700), thickness Tb 100, deck 700 wide, divisions Nl 100.
            Assert.Equal(600, span.L);
            Assert.Equal(300, span.f);
            Assert.Equal(100, span.Tb);
            Assert.Equal(700, def.Width);
            Assert.Equal(100, def.Nl);
            Assert.True(c.Quads.Count > bridge.QuadSpanKeys.Count);

            // The span is cut across the deck into 700 / 100 = 7 slices, at y = -300 ... 300.
            // Along the arch each half (a quarter of the 400-radius extrados, 628 long) takes
            // round(628 / 100) = 6 segments of 15 degrees: 12 quads a slice, 84 in all, with
            // nodes on the intrados (r 300) and the extrados (r 300 + Tb = 400).
            List<Quad> spanQuads = bridge.QuadSpanKeys.Select(k => c.Quads.Get(k).GetAs<Quad>()).ToList();
            Assert.Equal(84, spanQuads.Count);
            var pts = spanQuads.SelectMany(q => q.NodeKeys).Distinct().Select(k => P(c, k)).ToList();
            Assert.Equal(7 * 2 * 13, pts.Count);
            Assert.Equal(new[] { -300, -200, -100, 0, 100, 200, 300 }, pts.Select(p => (int)Math.Round(p.Y)).Distinct().OrderBy(y => y));
            foreach (Vector3 p in pts)
            {
                double r = Math.Sqrt((p.X - 700) * (p.X - 700) + p.Z * p.Z);
                Assert.True(Math.Abs(r - 300) < 0.5 || Math.Abs(r - 400) < 0.5, "r = " + r);
                double deg = Math.Atan2(p.Z, p.X - 700) * 180 / Math.PI;
                Assert.Equal(Math.Round(deg / 15) * 15, deg, 1);
            }
        }

        [Fact]
        public void BridgeWithoutLoadConditionsFailsAndLeavesTheMesherFree()
        {
            Collections c = NewModel(WizardEnum.RoadBridge);
            c.Templates.Add(17, new MasonryMaterial { Name = "Abutment" });
            Model.wizardBridge.Init(c.Templates, WizardEnum.RoadBridge);
            var bridge = new Bridge();
            bridge.InitFromWizard();
            c.Bridges.Insert(bridge);
            var log = new List<string>();
            Logger.MessageEventHandler h = (s, e) => log.Add(e.Message);
            Logger.MessageEvent += h;
            try { ModelMesher.UpdateComputationalModel(c); }
            finally { Logger.MessageEvent -= h; }

            // With no load condition for the ground springs the bridge stage stops (logged, no
            // throw); the update still ends, so element events resume and the next one runs.
            Assert.Contains(log, m => m.Contains("_taskWatchControllerBridgeUpdateGeometry_Start"));
            Assert.False(ModelMesher.AreTasksEnabled());
            Assert.False(Element.SuspendEvents);
            c.LoadConditions.Add(1, new LoadCondition { Id = 1, Name = "G1" });
            c.SetIsGeometryModified(true);
            ModelMesher.UpdateComputationalModel(c);
            Assert.Equal(84, bridge.QuadSpanKeys.Count);
        }

        [Fact]
        public void PointLoadAddsOneLoadElementAndNothingElse()
        {
            Collections c = NewModel();
            AddWall(c, 100);
            c.LoadConditions.Add(1, new LoadCondition { Id = 1, Name = "Q1" });
            var template = new LoadTemplate { Name = "Point 10 kN" };
            c.Templates.Add(20, template);
            Node top = c.Nodes.Collection.Values.Single(n => n.Point == new Vector3(200, 0, 300));
            var before = c.Nodes.Collection.Values.Select(n => n.Point).ToList();
            int quads = c.Quads.Count;

            int key = LoadElementOperations.SetPointLoadElement(c, top, 20, top.Point);

            PointLoadElement load = Assert.IsType<PointLoadElement>(Assert.Single(c.LoadElements.Collection.Values));
            Assert.Equal(key, load.Key);
            Assert.Equal(top.Key, load.ElementKey);
            Assert.Equal(ElementTypeEnum.Node, load.ElementType);
            Assert.Equal(20, load.IdLoadTemplate);
            Assert.Equal(top.Point, load.Point);
            Assert.Equal(quads, c.Quads.Count);
            Assert.Equal(before, c.Nodes.Collection.Values.Select(n => n.Point).ToList());
            Assert.Single(LoadElementOperations.GetPointLoadElements(c, top));
        }

        [Fact]
        public void PointLoadTwiceOnOnePointAndTemplateZeroClears()
        {
            Collections c = NewModel();
            AddWall(c, 100);
            Node top = c.Nodes.Collection.Values.Single(n => n.Point == new Vector3(400, 0, 300));
            LoadElementOperations.SetPointLoadElement(c, top, 20, top.Point);
            // The same point again is caught as coincident; the question is not asked where WPF is
            // missing, and that (like closing the dialog) adds the load again.
            LoadElementOperations.SetPointLoadElement(c, top, 20, top.Point);
            Assert.Equal(2, LoadElementOperations.GetPointLoadElements(c, top).Count);
            // A template id of 0 removes the element's point loads instead of adding one.
            Assert.Equal(0, LoadElementOperations.SetPointLoadElement(c, top, 0, top.Point));
            Assert.Empty(LoadElementOperations.GetPointLoadElements(c, top));
        }

        static void WaitFor(Action<Action> subscribe, Action<Action> unsubscribe, Action run)
        {
            var done = new ManualResetEventSlim();
            Action set = done.Set;
            subscribe(set);
            try
            {
                run();
                Assert.True(done.Wait(30000), "the job did not end");
            }
            finally { unsubscribe(set); }
        }

        static List<string> QuadCorners(Collections c) =>
            c.Quads.Collection.Values.Select(q => string.Join(";", q.NodeKeys.Select(k => P(c, k)).Select(p => $"{p.X:F1},{p.Y:F1},{p.Z:F1}").OrderBy(s => s))).OrderBy(s => s).ToList();

        [Fact]
        public void DxfExportAndImportKeepLinesAndPoints()
        {
            Collections c = NewModel();
            GeometryPanel gp = AddWall(c, 200);
            var tie = new Truss { MaterialKey = 6 };
            tie.NodeKeys[0] = gp.NodeKeys[0];
            tie.NodeKeys[1] = gp.NodeKeys[2];
            c.Truss.Insert(tie);
            string file = Path.Combine(Dir, "wall.dxf");
            DxfIO.SaveDxfThread(c, file, SaveQuadDxfEnum.Face3D, 1f, netDxf.Header.DxfVersion.AutoCad2000);
            List<string> quads = QuadCorners(c);
            Assert.Equal(4, quads.Count);

            Collections back = NewModel();
            Assert.True(DxfIO.ReadLayers(back, file));
            // the user picks, layer by layer, what the lines become: here trusses
            back.Layers.Collection.Values.Single(l => l.Name == "Steel").DxfLine = DxfLineEnum.Truss;
            WaitFor(a => DxfIO.EndingEvent += new DxfIO.EndingEventHandler(a), a => DxfIO.EndingEvent -= new DxfIO.EndingEventHandler(a),
                    () => DxfIO.ReadFromFile(back, file, 1f, new ReferenceSystem(), DxfNormalEnum.OrthogonalDirection));

            // The 4 faces come back as 4 quads on the same 9 points; the panel's own face, which
            // overlaps them, is not taken. The truss, written as a line of the layer "Steel",
            // comes back as a truss of the steel material from (0,0,0) to (400,0,300), on two of
            // those points.
            Assert.Equal(quads, QuadCorners(back));
            Assert.Equal(9, back.Nodes.Count);
            Truss truss = Assert.Single(back.Truss.Collection.Values);
            Assert.Equal(6, truss.MaterialKey);
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(400, 0, 300) }, truss.NodeKeys.Select(k => P(back, k)).OrderBy(p => p.X));
            Assert.False(Element.SuspendEvents);

            // the same line taken as a frame: a frame of the model's section
            Collections frames = NewModel();
            frames.Templates.Add(8, new global::Objects.Section.RectangularSectionTemplate { Name = "30x30", B = 30, H = 30, MaterialKey = 6 });
            Assert.True(DxfIO.ReadLayers(frames, file));
            frames.Layers.Collection.Values.Single(l => l.Name == "Steel").DxfLine = DxfLineEnum.Frame;
            WaitFor(a => DxfIO.EndingEvent += new DxfIO.EndingEventHandler(a), a => DxfIO.EndingEvent -= new DxfIO.EndingEventHandler(a),
                    () => DxfIO.ReadFromFile(frames, file, 1f, new ReferenceSystem(), DxfNormalEnum.OrthogonalDirection));
            Assert.Empty(frames.Truss.Collection);
            Assert.Equal(8, Assert.Single(frames.Frames.Collection.Values).SectionTemplateKey);
        }

        [Fact]
        public void DxfReadLayersOfMissingFileReturnsFalse()
        {
            Collections c = NewModel();
            int layers = c.Layers.Collection.Count;
            Assert.False(DxfIO.ReadLayers(c, Path.Combine(Dir, "none.dxf")));
            Assert.Equal(layers, c.Layers.Collection.Count);
        }

        // Writes the model's quads as an Abaqus input file: each quad becomes an 8-node brick,
        // its faces half the thickness each side of the wall plane (the wall's normal is y).
        static void WriteInp(Collections c, string file)
        {
            var nodes = new List<Vector3>();
            var elements = new List<int[]>();
            foreach (Quad q in c.Quads.Collection.Values)
            {
                var corners = q.NodeKeys.Select(k => P(c, k)).ToList();
                var brick = corners.Select(p => p + new Vector3(0, -15, 0)).Concat(corners.Select(p => p + new Vector3(0, 15, 0)));
                elements.Add(brick.Select(p => { nodes.Add(p); return nodes.Count; }).ToArray());
            }
            var sb = new StringBuilder();
            sb.AppendLine("*Heading").AppendLine("*Part, name=Wall").AppendLine("*Node");
            for (int i = 0; i < nodes.Count; i++)
                sb.AppendLine(FormattableString.Invariant($"{i + 1}, {nodes[i].X}, {nodes[i].Y}, {nodes[i].Z}"));
            sb.AppendLine("*Element, type=C3D8");
            for (int i = 0; i < elements.Count; i++)
                sb.AppendLine((i + 1) + ", " + string.Join(", ", elements[i]));
            // an instance left where its part is has no translation line
            sb.AppendLine("*End Part").AppendLine("*Assembly, name=Assembly").AppendLine("*Instance, name=Wall-1, part=Wall")
              .AppendLine("*End Instance").AppendLine("*End Assembly");
            File.WriteAllText(file, sb.ToString());
        }

        [Fact]
        public void InpFileReadsBackTheSameNodesAndElements()
        {
            Collections c = NewModel();
            AddWall(c, 200);
            string file = Path.Combine(Dir, "wall.inp");
            WriteInp(c, file);

            Collections back = NewModel();
            Assert.True(InpIO.ReadInstances(back, file));
            Assert.NotNull(back.Layers.getLayerKey("Wall-1@Wall"));
            WaitFor(a => InpIO.EndingEvent += new InpIO.EndingEventHandler(a), a => InpIO.EndingEvent -= new InpIO.EndingEventHandler(a),
                    () => InpIO.ReadFromFile(back, file, 1f, new ReferenceSystem(), DxfNormalEnum.OrthogonalDirection));

            // Each brick comes back as one quad on its mid-plane y = 0, 30 thick (its two faces
            // are 30 apart): the same 4 quads on the same 9 nodes.
            Assert.Equal(QuadCorners(c), QuadCorners(back));
            Assert.Equal(9, back.Nodes.Count);
            Assert.All(back.Quads.Collection.Values, q => Assert.All(q.Thickness, t => Assert.Equal(30, t, 2)));
        }

        [Fact]
        public void InpReadInstancesOfMissingFileThrows()
        {
            Collections c = NewModel();
            int layers = c.Layers.Collection.Count;
            Assert.Throws<FileNotFoundException>(() => InpIO.ReadInstances(c, Path.Combine(Dir, "none.inp")));
            Assert.Equal(layers, c.Layers.Collection.Count);
        }
    }
}
