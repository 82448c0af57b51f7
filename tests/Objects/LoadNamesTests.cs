using System;
using System.IO;
using System.Linq;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using ModelManagement.Load;
using Objects;
using Objects.Analyses;
using Objects.Loads;
using Objects.Material;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.LoadNames
{
    /// <summary>
    /// Loads on vertices and quads reach the element's equivalent loads when the analysis loads
    /// are generated (ModelLoadOperations.GenerateLoadsForceAnalysis): the static loads are built
    /// with the distributions and load kinds the element routines read.
    /// </summary>
    [Collection("Model")]
    public class LoadNamesTests
    {
        const float Tol = 0.01f;

        public LoadNamesTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), "histra_loadnames_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
        }

        // A new model with the program's layers, a masonry material (key 1), a live condition Q
        // (coefficient 1) and the gravity condition G (coefficient 0, so no self weight), and
        // combination 1 holding them.
        static Collections NewModel()
        {
            Collections c = new Model(WizardEnum.Empty).Collections;
            foreach (var f in typeof(LayerSetting).GetFields())
                c.Layers.Insert(new global::Objects.Object.Layer((string)f.GetValue(null), Color.Black));
            c.Templates.Add(1, new MasonryMaterial { Name = "Masonry" });
            global::Histra.Tests.SolverRuntime.SolverModels.AddLiveLoadCombination(c);
            return c;
        }

        // A load template of one item of the live condition, value along gravity (0, 0, -1).
        static void AddTemplate(Collections c, int key, PurposeTypeEnum purpose, float value, TypeLoadEnum kind = TypeLoadEnum.Force)
        {
            var lt = new LoadTemplate { Name = "T" + key, PurposeType = purpose, Key = key };
            lt.LoadtemplateItemList.Add(1, new LoadTemplateItem { Key = 1, IdLoadTemplate = key, IdLoadCondition = 1, LoadValue = value,
                                                                  IdTypeLoad = kind, IdLoadDirection = (int)ElementLoadDirectionEnum.Gravity });
            c.Templates.Add(key, lt);
        }

        static void GenerateLoads(Collections c)
        {
            var an = new Analysis { Key = 1, Name = "static", AnalysisTypeEnum = TypeAnalysisEnum.StaticLinear, LoadCombinationKey = 1 };
            an.States.Add(1, new AnalysisState { Key = 1, Combination = 1 });
            c.Analyses.Add(1, an);
            // It returns false after generating the loads (true when the combination is
            // missing or an error stops it), so only the element loads are checked.
            ModelLoadOperations.GenerateLoadsForceAnalysis(c, an, 1, null, false);
        }

        static Node AddNode(Collections c, Vector3 p)
        {
            var n = new Node(0, p);
            n.SetAsGeometric(true);
            c.Nodes.Insert(n);
            return n;
        }

        // The triangle (0,0,0), (300,0,0), (0,300,0), 30 thick, set up as ModelDesigner.TryAddVertex does.
        static Vertex AddTriangle(Collections c)
        {
            Node[] n = { AddNode(c, new Vector3(0, 0, 0)), AddNode(c, new Vector3(300, 0, 0)), AddNode(c, new Vector3(0, 300, 0)) };
            var v = new Vertex { NodeKeys = n.Select(x => x.Key).ToArray(), Thickness = new float[] { 30, 30, 30 }, MaterialKey = 1 };
            v.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n[0].Point);
            v.Normal = new[] { Vector3.UnitZ, Vector3.UnitZ, Vector3.UnitZ };
            v.SetNormalUser();
            v.ParentTypeElement = ElementTypeEnum.None;
            // VertexOperations.AddInCollection asks WPF message boxes, which cannot load under
            // Mono: its plain path is the vertex's set-up and the insert.
            Assert.True(v.Init(true, false));
            c.Vertices.Insert(v);
            return v;
        }

        [Fact]
        public void PointLoadOnVertexReachesItsLoadVector()
        {
            Collections c = NewModel();
            Vertex v = AddTriangle(c);
            AddTemplate(c, 20, PurposeTypeEnum.PointLoad, 10);
            LoadElementOperations.SetPointLoadElement(c, v, 20, new Vector3(0, 0, 0));

            GenerateLoads(c);

            // F = (0, 0, -10) at (0,0,0); the centroid G is (100, 100, 0), so r = (-100, -100, 0)
            // and r x F = (ry*Fz, -rx*Fz, 0) = (1000, -1000, 0).
            Assert.Equal(new Vector3(100, 100, 0), v.G);
            double[] expected = { 0, 0, -10, 1000, -1000, 0 };
            for (int i = 0; i < 6; i++)
                Assert.Equal(expected[i], v.P[i], 2);
        }

        [Fact]
        public void LineLoadOnVertexBetweenItsNodesGivesTheMomentOfItsResultant()
        {
            Collections c = NewModel();
            // The triangle, loaded along its bottom edge from x = 50 to 250.
            Vertex v = AddTriangle(c);
            AddTemplate(c, 21, PurposeTypeEnum.LineLoad, 2);
            LoadElementOperations.SetLineLoadElement(c, v, 21, new Vector3(50, 0, 0), new Vector3(250, 0, 0));

            GenerateLoads(c);

            // 2 per unit length along -Z over 200: F = (0, 0, -400) at (150, 0, 0); about G
            // (100, 100, 0), r = (50, -100, 0) and its moment r x F = (40000, 20000, 0).
            Assert.Equal(40000, v.P[3], 0);
            Assert.Equal(20000, v.P[4], 0);
            Assert.Equal(0, v.P[5], 1);
        }

        [Fact]
        public void LineLoadOnQuadReachesItsLoadVector()
        {
            Collections c = NewModel();
            // A 400 x 300 wall in the XZ plane, 30 thick, meshed into 100 x 100 quads.
            var pts = new[] { new Vector3(0, 0, 0), new Vector3(400, 0, 0), new Vector3(400, 0, 300), new Vector3(0, 0, 300) };
            var gp = new GeometryPanel { NodeKeys = pts.Select(p => AddNode(c, p).Key).ToArray() };
            gp.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitZ, Vector3.Cross(Vector3.UnitX, Vector3.UnitZ), pts[0]);
            gp.MaterialKey = 1;
            gp.SetProperties(1, pts[0], pts[0] + Vector3.UnitX, HorizzontalAlignmentEnum.Center, HorizzontalAlignmentEnum.Center, 30, 30);
            gp.IsGeometryCustomized = true;
            gp.QuadLengthMax = 100;
            Assert.False(GeometryPanelOperations.AddInCollection(ref c, gp, true));
            ModelMesher.UpdateComputationalModel(c);
            Quad top = c.Quads.Collection.Values.Cast<Quad>().Single(q => q.NodeKeys.Select(k => c.Nodes.Get(k).GetAs<Node>().Point)
                                                                            .All(p => p.X <= 100 + Tol && p.Z >= 200 - Tol));
            AddTemplate(c, 21, PurposeTypeEnum.LineLoad, 2);
            LoadElementOperations.SetLineLoadElement(c, top, 21, new Vector3(0, 0, 300), new Vector3(100, 0, 300));

            GenerateLoads(c);

            // 2 per unit length along -Z over the 100 long top edge: a resultant of (0, 0, -200).
            Assert.Equal(0, top.P[0], 2);
            Assert.Equal(0, top.P[1], 2);
            Assert.Equal(-200, top.P[2], 1);
            Assert.All(c.Quads.Collection.Values.Cast<Quad>().Where(q => q != top), q => Assert.Equal(0, q.P[2], 3));
        }

        [Fact]
        public void AreaLoadOfForceItemsReachesArchQuad()
        {
            Collections c = NewModel();
            Arch arc = MeshedArch(c, false);
            // The template's item is a force per surface, as the load template editor sets it.
            AddTemplate(c, 22, PurposeTypeEnum.AreaLoad, 5);
            LoadElementOperations.SetAreaLoadElement(c, arc, 22);
            AreaLoadElement load = Assert.Single(LoadElementOperations.GetAreaLoadElements(c, arc));
            Quad q = c.Quads.Collection.Values.Cast<Quad>().First();
            var an = new Analysis { Key = 1, AnalysisTypeEnum = TypeAnalysisEnum.StaticLinear, LoadCombinationKey = 1 };
            var templates = new System.Collections.Generic.SortedList<int, LoadTemplate> { { 22, (LoadTemplate)c.Templates[22] } };

            // As ModelLoadOperations loads an arch quad: the arch is the geometric element.
            StaticLoad sl = Assert.IsType<StaticLoad>(q.ComputeAreaLoad(arc, load, an, 1, 1, c.LoadCombinations, c.LoadConditions, templates, false, Vector3.Zero));

            // Not projected, so each node takes coefficient 1 x 5 along gravity: (0, 0, -5).
            Assert.Equal(LoadDistributionEnum.Area, sl.Distribution);
            Assert.All(sl.F, f => Assert.Equal(new Vector3(0, 0, -5), f));
        }

        [Fact]
        public void VaultLoadOfACircularArchWithVerticalQuadsLiesOnItsExtrados()
        {
            Collections c = NewModel();
            // With vertical quads, which ModelLoadOperations loads through ArchOperations.
            Arch arc = MeshedArch(c, true);
            AddTemplate(c, 23, PurposeTypeEnum.VaultLoad, 5);
            LoadElementOperations.SetVaultLoadElement(c, arc, 23);
            VaultLoadElement load = Assert.Single(LoadElementOperations.GetVaultLoadElements(c, arc));
            Quad q = c.Quads.Collection.Values.Cast<Quad>().First();
            var an = new Analysis { Key = 1, AnalysisTypeEnum = TypeAnalysisEnum.StaticLinear, LoadCombinationKey = 1 };
            var templates = new System.Collections.Generic.SortedList<int, LoadTemplate> { { 23, (LoadTemplate)c.Templates[23] } };

            StaticLoad sl = Assert.IsType<StaticLoad>(ArchOperations.ComputeVaultLoad(ref c, arc, q, load, an, c.LoadCombinations[1], 1, Vector3.Zero,
                                                                                      c.LoadCombinations, c.LoadConditions, templates));
            // The edge is the quad's extrados, its nodes 2 and 3.
            Assert.Equal(new[] { c.Nodes.Get(q.NodeKey2).GetAs<Node>().Point, c.Nodes.Get(q.NodeKey3).GetAs<Node>().Point }, sl.Points);
        }

        /// <summary>
        /// A semicircular arch between (0,0,0) and (600,0,0), meshed and loaded up to z = 1000 so
        /// that all its quads lie within the load's height.
        /// </summary>
        static Arch MeshedArch(Collections c, bool quadPlaneVertical)
        {
            Node n1 = AddNode(c, new Vector3(0, 0, 0)), n2 = AddNode(c, new Vector3(600, 0, 0));
            var arc = new Arch { NodeKeys = new[] { n1.Key, n2.Key }, IsQuadPlaneVertical = quadPlaneVertical };
            arc.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n1.Point);
            arc.SetProperties(1, n1.Point, n2.Point, FrameSectionAlignmentEnum.MidleCenter, FrameSectionAlignmentEnum.MidleCenter,
                              ShapeArchEnum.CircularArc, 300, 100, ThicknessLawEnum.Linear, 50, 50);
            arc.IsGeometryCustomized = true;
            arc.QuadLengthMax = 100;
            Assert.False(ArchOperations.AddInCollection(ref c, arc));
            ModelMesher.UpdateComputationalModel(c);
            arc.HeightTopVaultLoad = 1000;
            return arc;
        }
    }
}
