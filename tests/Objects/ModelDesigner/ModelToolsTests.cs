using System;
using System.IO;
using System.Linq;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement;
using Objects;
using Objects.Material;
using Objects.Section;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;
using Xunit;

namespace Histra.Tests.ModelTools
{
    /// <summary>
    /// The model control's tools as it runs them: the mode a Draw… method (or Moving) sets, then
    /// the points typed for it, handed to ModelDesigner's by-coordinate entry as
    /// userControlModel.CoordPointControl does, or clicked steps handed to ModelMoving as its left
    /// button handler does.
    /// </summary>
    [Collection("Model")]
    public class ModelToolsTests
    {
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "histra_tools_" + Guid.NewGuid().ToString("N"));
        Camera _camera;
        Collections _c;

        public ModelToolsTests()
        {
            Directory.CreateDirectory(Dir);
            Logger.CreateInstance(Path.Combine(Dir, "log.txt"));
            Logger.ShowMessage = false;
            global::UtilityLibrary.DefaultValues.InitColorMapModes(); // the palettes the program fills at start
            var dev = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef,
                new PresentationParameters { BackBufferWidth = 800, BackBufferHeight = 600 });
            _camera = new Camera(dev, dev.Viewport, ViewDirectionEnum.View3D);
            // A new model with the program's layers, a masonry material (key 1, ModelDesigner's
            // default) and the default grid box: one storey from Z 0 to Z 300.
            _c = new global::ModelLibrary.Model(WizardEnum.Empty).Collections;
            foreach (var f in typeof(LayerSetting).GetFields())
                _c.Layers.Insert(new global::Objects.Object.Layer((string)f.GetValue(null), Color.Black));
            _c.Templates.Add(1, new MasonryMaterial { Name = "Masonry" });
            ModelGridOperations.Init(_c);
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
        }

        bool Draw(ModeOfUseEnum mode, params Vector3[] points) => Draw(mode, true, points);

        bool Draw(ModeOfUseEnum mode, bool clear, params Vector3[] points)
        {
            bool done = false;
            foreach (Vector3 p in points)
                done = ModelDesigner.TryAddElementByCoordinate(ref _camera, ref _c, ViewTypeEnum.View3D, mode, p, Dir);
            if (clear) ModelDesigner.ClearTempNodes();
            return done;
        }

        [Fact]
        public void EachDrawingToolBuildsItsElementFromTheModeItSets()
        {
            // DrawArchBy2Points: two springings on the storey's floor.
            Draw(ModeOfUseEnum.DesignArchBy2Points, new Vector3(0, 1000, 0), new Vector3(600, 1000, 0));
            Arch arc = Assert.Single(_c.Archs.Collection.Values);
            Assert.Equal(600, (_c.Nodes.Get(arc.NodeKeys[1]).Point - _c.Nodes.Get(arc.NodeKeys[0]).Point).Length(), 1);

            // DrawBarrelVaultBy3Points: one edge 400 long and a third point 300 beside it.
            Draw(ModeOfUseEnum.DesignBarrelVaultBy3Points, new Vector3(1000, 0, 0), new Vector3(1000, 400, 0), new Vector3(1300, 200, 0));
            BarrelVault vault = Assert.Single(_c.BarrelVaults.Collection.Values);
            Assert.Contains(vault.NodeKeys, k => Vector3.Distance(_c.Nodes.Get(k).Point, new Vector3(1300, 400, 0)) < 0.01f);

            // DrawDomeBy4Points: centre, base radius 200, height 200, top: a hemisphere.
            Assert.True(Draw(ModeOfUseEnum.DesignDomeBy4Points, new Vector3(2000, 0, 0), new Vector3(2200, 0, 0),
                             new Vector3(2000, 0, 200), new Vector3(2000, 0, 200)));
            Dome dome = Assert.Single(_c.Domes.Collection.Values);
            Assert.Equal(200, dome.Ray1, 1);
            Assert.Equal(200, dome.Ray3, 1);

            // DrawGeometryFrameBy2Points: a beam 500 long; DrawGeometryFrameBy1Points: a pillar whose
            // base on the storey's floor rises to its top (Z 300), both of the designer's beam-column template 26.
            _c.Templates.Add(8, new RectangularSectionTemplate { Name = "sec", B = 30, H = 50, MaterialKey = 1 });
            var bct = new BeamColumnTemplate { Name = "beam" };
            bct.ItemList.Add(1, new BeamColumnTemplateItem { Key = 1, ParentKey = 26, L = 1, SectionKey = 8 });
            _c.Templates.Add(26, bct);
            Draw(ModeOfUseEnum.DesignGeometryFrameBy2Points, new Vector3(3000, 0, 0), new Vector3(3500, 0, 0));
            Draw(ModeOfUseEnum.DesignGeometryFrameBy1Point, new Vector3(4000, 0, 0));
            Assert.Equal(new[] { 300f, 500f }, _c.GeometryFrames.Collection.Values.Select(f => (_c.Nodes.Get(f.NodeKeys[1]).Point - _c.Nodes.Get(f.NodeKeys[0]).Point).Length()).OrderBy(l => l));

            // DrawGeometryPanelBy4Points: a 400 x 300 wall in the XZ plane, then DrawOpeningBy2Points:
            // its first step picks the wall (the left click's SetElementSelected), the menu's
            // two-point step (DrawOpeningBy2Click) takes two opposite corners inside it.
            Draw(ModeOfUseEnum.DesignGeometryPanelBy4Points, new Vector3(0, 0, 0), new Vector3(400, 0, 0), new Vector3(400, 0, 300), new Vector3(0, 0, 300));
            GeometryPanel wall = Assert.Single(_c.GeometryPanels.Collection.Values);
            ModelSelector.TryAddElementSelected(wall);
            Assert.True(ModelDesigner.SetElementSelected(_camera, _c, ModeOfUseEnum.DesignOpeningBy2PointsSelectObjectByClick, ElementTypeEnum.GeometryPanel));
            Assert.True(Draw(ModeOfUseEnum.DesignOpeningBy2Points, new Vector3(100, 0, 50), new Vector3(200, 0, 200)));
            Opening op = Assert.Single(_c.Openings.Collection.Values);
            Assert.Equal(wall.Key, op.ParentKey);
            Assert.Equal(150, op.Ztop - op.Zbottom, 1);
            Assert.Equal(100, op.Alfa2 - op.Alfa1, 1);
        }

        [Fact]
        public void FramesMeasurementsSteelBarsAndFivePointDomesTakeThePicksOfTheModeTheirToolSets()
        {
            // DrawFrame: a frame from two picks, of the designer's section 8.
            _c.Templates.Add(8, new RectangularSectionTemplate { Name = "sec", B = 30, H = 50, MaterialKey = 1 });
            Draw(ModeOfUseEnum.DesignFrame, new Vector3(0, 0, 0), new Vector3(0, 400, 0));
            Frame frame = Assert.Single(_c.Frames.Collection.Values);
            Assert.Equal(400, frame.L, 1);

            // LinearMeasurement: true at the second pick, the two picks kept for SetModeOfUse to measure.
            var a = new Vector3(0, 0, 0); var b = new Vector3(300, 400, 0);
            ModelDesigner.TryAddElementByCoordinate(ref _camera, ref _c, ViewTypeEnum.Geometric, ModeOfUseEnum.LinearMeasurement, a, Dir);
            Assert.True(ModelDesigner.TryAddElementByCoordinate(ref _camera, ref _c, ViewTypeEnum.Geometric, ModeOfUseEnum.LinearMeasurement, b, Dir));
            Assert.Equal(500, Vector3.Distance(ModelDesigner.Nodes.Get(1).Point, ModelDesigner.Nodes.Get(2).Point), 1);
            ModelDesigner.ClearTempNodes();

            // AreaMeasurement: every pick kept, for the context menu's area item.
            Assert.False(Draw(ModeOfUseEnum.AreaMeasurement, false, new Vector3(0, 0, 0), new Vector3(200, 0, 0), new Vector3(200, 100, 0), new Vector3(0, 100, 0)));
            Assert.Equal(20000, global::UtilityLibrary.Matematics.Operations.Area(ModelDesigner.Nodes.Collection.Values.Select(n => n.Point).ToArray(), true), 1);
            ModelDesigner.ClearTempNodes();

            // DrawSteelBar: every pick kept, so the context menu offers its item at four (even) picks;
            // the item builds the bar of the designer's steel material (6) on them.
            _c.Templates.Add(6, new SteelMaterial { Name = "steel" });
            Draw(ModeOfUseEnum.DesignSteelBar, false, new Vector3(1000, 0, 0), new Vector3(1000, 0, 200), new Vector3(1100, 0, 0), new Vector3(1100, 0, 200));
            Assert.Equal(4, ModelDesigner.Nodes.Count);
            Assert.True(ModelDesigner.TryAddSteelBarMeshLine(ref _c, -1));
            Assert.Equal(4, Assert.Single(_c.SteelBarMeshLines.Collection.Values).NodeKeys.Count);

            // DrawDomeBy5Points: the picks of the 4-point dome, then the second plan radius (150).
            Assert.True(Draw(ModeOfUseEnum.DesignDomeBy5Points, new Vector3(2000, 0, 0), new Vector3(2200, 0, 0),
                             new Vector3(2000, 0, 200), new Vector3(2000, 0, 200), new Vector3(2000, 150, 0)));
            Dome dome = Assert.Single(_c.Domes.Collection.Values);
            Assert.Equal(200, dome.Ray1, 1);
            Assert.Equal(150, dome.Ray2, 1);
        }

        [Fact]
        public void StretchingMovesTheGrabbedEndOfAGeometryFrameAndTheCornerOfABarrelVault()
        {
            var bct = new BeamColumnTemplate { Name = "beam" };
            bct.ItemList.Add(1, new BeamColumnTemplateItem { Key = 1, ParentKey = 26, L = 1, SectionKey = 8 });
            _c.Templates.Add(8, new RectangularSectionTemplate { Name = "sec", B = 30, H = 50, MaterialKey = 1 });
            _c.Templates.Add(26, bct);
            Draw(ModeOfUseEnum.DesignGeometryFrameBy2Points, new Vector3(0, 0, 0), new Vector3(500, 0, 0));
            Draw(ModeOfUseEnum.DesignBarrelVaultBy3Points, new Vector3(1000, 0, 0), new Vector3(1000, 400, 0), new Vector3(1300, 200, 0));
            GeometryFrame gf = Assert.Single(_c.GeometryFrames.Collection.Values);
            BarrelVault vault = Assert.Single(_c.BarrelVaults.Collection.Values);
            // Stretching() starts at the pick; the left button handler prepares the element picked,
            // then hands the base and end clicks to DoStretching with the step's mode.
            foreach (var (el, from, to) in new (Element, Vector3, Vector3)[] { (gf, new Vector3(500, 0, 0), new Vector3(800, 0, 0)),
                                                                             (vault, new Vector3(1000, 400, 0), new Vector3(1000, 600, 0)) })
            {
                ModelSelector.TryAddElementSelected(el);
                Assert.True(ModelStretching.PrepareStretching(ref _c));
                ModelSnapOperations.SnapFound.SetSnap(SnapTypeEnum.EndPoint, from);
                Assert.True(ModelStretching.DoStretching(ref _camera, ref _c, Dir, ModeOfUseEnum.StretchingSelectingBasePoint));
                ModelSnapOperations.SnapFound.SetSnap(SnapTypeEnum.EndPoint, to);
                Assert.True(ModelStretching.DoStretching(ref _camera, ref _c, Dir, ModeOfUseEnum.StretchingSelectingEndPoint));
                Assert.Contains(el.GetNodeKeysList(), k => Vector3.Distance(_c.Nodes.Get(k).Point, to) < 0.01f);
            }
            Assert.Equal(800, (_c.Nodes.Get(gf.NodeKeys[1]).Point - _c.Nodes.Get(gf.NodeKeys[0]).Point).Length(), 1);
        }

        [Fact]
        public void StretchingABarrelVaultByItsCrownAfterACornerStretchChangesOnlyItsRise()
        {
            Draw(ModeOfUseEnum.DesignBarrelVaultBy3Points, new Vector3(1000, 0, 0), new Vector3(1000, 400, 0), new Vector3(1300, 200, 0));
            BarrelVault vault = Assert.Single(_c.BarrelVaults.Collection.Values);
            // A corner stretch, then a crown stretch 50 up: the crown is picked on the camera's ray.
            var picks = new[] { (new Vector3(1000, 400, 0), new Vector3(1000, 600, 0), false), (Vector3.Zero, 50 * Vector3.UnitZ, true) };
            Vector3[] corners = null; float rise = 0;
            foreach (var (from, to, crown) in picks)
            {
                ModelSelector.TryAddElementSelected(vault);
                Assert.True(ModelStretching.PrepareStretching(ref _c));
                Vector3 p = crown ? vault.NodeInKey1.Point : from;
                corners = vault.NodeKeys.Select(k => _c.Nodes.Get(k).Point).ToArray();
                rise = vault.Freccia1;
                _camera.CameraRay = new Ray(p + 1000 * Vector3.UnitZ, -Vector3.UnitZ);
                ModelSnapOperations.SnapFound.SetSnap(SnapTypeEnum.EndPoint, p);
                Assert.True(ModelStretching.DoStretching(ref _camera, ref _c, Dir, ModeOfUseEnum.StretchingSelectingBasePoint));
                ModelSnapOperations.SnapFound.SetSnap(SnapTypeEnum.EndPoint, crown ? p + to : to);
                Assert.True(ModelStretching.DoStretching(ref _camera, ref _c, Dir, ModeOfUseEnum.StretchingSelectingEndPoint));
            }
            Assert.Equal(corners, vault.NodeKeys.Select(k => _c.Nodes.Get(k).Point).ToArray());
            Assert.Equal(rise + 50, vault.Freccia1, 1);
        }

        [Fact]
        public void DeletingByPanelTypeAndDeselectingLeaveOtherSelectedElementsAlone()
        {
            // A geometry point restraint selected while the menu deletes geometry panels stays.
            var n = new Node(0, new Vector3(0, 0, 0));
            n.SetAsGeometric(true);
            _c.Nodes.Insert(n);
            _c.GeometryPointRestraints.Insert(new GeometryPointRestraint(n.Key));
            ModelSelector.TryAddElementSelected(_c.GeometryPointRestraints.Collection.Values.Single());
            ModelSelector.Delete(_c, ViewTypeEnum.Geometric, ElementTypeEnum.GeometryPanel);
            Assert.Single(_c.GeometryPointRestraints.Collection.Values);

            // A selected steel bar leaves the selection on DeSelect.
            _c.Templates.Add(6, new SteelMaterial { Name = "steel" });
            Draw(ModeOfUseEnum.DesignSteelBar, false, new Vector3(1000, 0, 0), new Vector3(1000, 0, 200), new Vector3(1100, 0, 0), new Vector3(1100, 0, 200));
            Assert.True(ModelDesigner.TryAddSteelBarMeshLine(ref _c, -1));
            ModelDesigner.ClearTempNodes();
            var bar = Assert.Single(_c.SteelBarMeshLines.Collection.Values);
            ModelSelector.TryAddElementSelected(bar);
            ModelSelector.DeSelect();
            Assert.False(bar.Selected);
            Assert.Equal(0, ModelSelector.CollectionsDirectSelected.NumberOfElements());
        }

        [Fact]
        public void BarrelVaultBy8PointsTakesItsSpringingAnglesInDegreesFromThePicks()
        {
            // Corners 400 x 300, rises 100 on both sides; with base angles of 0 the least springing
            // angle is atan(2 * 100 / 200) = 45 degrees. Pick 6 rises at 60 degrees in front of
            // node 1; pick 8 is behind node 4 and above it: a vertical springing, 90 degrees.
            float base1 = ModelDesigner.VaultBaseAngle1, base2 = ModelDesigner.VaultBaseAngle2;
            ModelDesigner.VaultBaseAngle1 = ModelDesigner.VaultBaseAngle2 = 0;
            try
            {
                Assert.True(Draw(ModeOfUseEnum.DesignBarrelVaultBy8Points, new Vector3(0, 0, 0), new Vector3(400, 0, 0), new Vector3(400, 300, 0), new Vector3(0, 300, 0),
                                 new Vector3(200, 0, 100), new Vector3(100, 0, 173.205f), new Vector3(200, 300, 100), new Vector3(-50, 300, 100)));
            }
            finally { ModelDesigner.VaultBaseAngle1 = base1; ModelDesigner.VaultBaseAngle2 = base2; }
            BarrelVault vault = Assert.Single(_c.BarrelVaults.Collection.Values);
            Assert.Equal(60, vault.Angolo1, 1);
            Assert.Equal(90, vault.Angolo2, 1);
        }

        [Fact]
        public void AnArchRunningDiagonallyInPlanIsPickedNearItsSpringing()
        {
            AssertArchIsPickedNearItsSpringing(new Vector3(300, 300, 0), ShapeArchEnum.Ellipse);
        }

        [Fact]
        public void ACircularArchIsPickedNearItsSpringing()
        {
            // the designer's default shape
            AssertArchIsPickedNearItsSpringing(new Vector3(300, 0, 0), ShapeArchEnum.CircularArc);
        }

        /// <summary>
        /// An arch from (0,0,0) to end: rise 100, 100 wide, 40 thick. A vertical ray 10 along the
        /// span and 40 to its side from the first springing hits it.
        /// </summary>
        void AssertArchIsPickedNearItsSpringing(Vector3 end, ShapeArchEnum shape)
        {
            var n1 = new Node(0, new Vector3(0, 0, 0)); var n2 = new Node(0, end);
            n1.SetAsGeometric(true); n2.SetAsGeometric(true);
            _c.Nodes.Insert(n1); _c.Nodes.Insert(n2);
            var arc = new Arch { NodeKeys = new[] { n1.Key, n2.Key } };
            Vector3 e1 = Vector3.Normalize(n2.Point - n1.Point), e2 = Vector3.Cross(Vector3.UnitZ, e1);
            arc.ReferenceSystem.Set(e1, e2, Vector3.UnitZ, n1.Point);
            arc.SetProperties(1, n1.Point, n2.Point, FrameSectionAlignmentEnum.MidleCenter, FrameSectionAlignmentEnum.MidleCenter,
                              shape, 100, 100, ThicknessLawEnum.Linear, 40, 40);
            _c.Archs.Insert(arc);

            DrawingPlane.Set(Vector3.Zero, 300 * Vector3.UnitZ, Vector3.UnitZ); // the storey's band, as the level tools set it
            var ray = new Ray(10 * e1 + 40 * e2 + 1000 * Vector3.UnitZ, -Vector3.UnitZ);
            Assert.True(ModelManagement.GeometryElementsOperations.ArchOperations.CatchNearRayIntersected(_c, _camera, ray, out Arch hit, out _));
            Assert.Same(arc, hit);
        }

        [Fact]
        public void MovingTakesTheSelectedNodeFromTheBasePointToTheEndPoint()
        {
            var n = new Node(0, new Vector3(10, 20, 0));
            n.SetAsGeometric(true);
            _c.Nodes.Insert(n);
            ModelSelector.TryAddElementSelected(n);
            // Moving() with one element selected starts at the base point; the left button handler
            // hands each click to DoMoving with the step's mode, at the snapped point.
            foreach (var (mode, at) in new[] { (ModeOfUseEnum.MovingSelectingBasePoint, new Vector3(0, 0, 0)),
                                               (ModeOfUseEnum.MovingSelectingEndPoint, new Vector3(100, 50, 30)) })
            {
                ModelSnapOperations.SnapFound.SetSnap(SnapTypeEnum.EndPoint, at);
                ModelMoving.DoMoving(ref _camera, ref _c, Dir, mode);
            }
            Assert.Equal(new Vector3(110, 70, 30), n.Point);
            Assert.Equal(0, ModelDesigner.Nodes.Count);
            ModelSelector.DeSelect();
        }

        [Fact]
        public void AnOrthoGuideSnapsWhereTheCursorCrossesItFarFromItsPoint()
        {
            // The X guide through the origin, snap tolerance 1, and a vertical cursor line at x = 100
            // passing 0.5 beside the guide: it snaps to (100,0,0).
            const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            typeof(ModelSnapOperations).GetField("_near", Private).SetValue(null, new Vector3(100, 0.5f, 50));
            typeof(ModelSnapOperations).GetField("_far", Private).SetValue(null, new Vector3(100, 0.5f, -50));
            var args = new object[] { new System.Collections.Generic.List<global::Objects.Others.SnapPoint>(), new Ray(new Vector3(100, 0.5f, 50), -Vector3.UnitZ),
                                      Vector3.Zero, Vector3.UnitX, SnapTypeEnum.OrthoPoint, false, false, 1f };
            typeof(ModelSnapOperations).GetMethod("FindSnapDir", Private).Invoke(null, args);
            var snap = Assert.Single((System.Collections.Generic.List<global::Objects.Others.SnapPoint>)args[0]);
            Assert.Equal(100, snap.Point.X, 3);
            Assert.Equal(0, snap.Point.Y, 3);
            Assert.Equal(0, snap.Point.Z, 3);
        }
    }
}
