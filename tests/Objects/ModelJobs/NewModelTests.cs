using System.IO;
using System.Linq;
using System.Threading;
using EventLoggerAndDebug;
using ModelLibrary;
using ModelManagement;
using Objects;
using Objects.Material;
using Objects.Section;
using UnityServiceClasses;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelJobs
{
    /// <summary>
    /// A new model as the main window makes one (WindowsHistra.MainWindow.NewModel, without its WPF
    /// model control): a session folder, the wizard's default tables copied into it and read back.
    /// </summary>
    [Collection("Model")]
    public class NewModelTests
    {
        public NewModelTests()
        {
            Logger.CreateInstance(Path.Combine(Path.GetTempPath(), "histra_newmodel_log.txt"));
            Logger.ShowMessage = false;
        }

        internal static Model NewModel(WizardEnum wiz, out string session)
        {
            MVCManager.InitSessionDir(out _, out session);
            var model = new Model(wiz, true);
            NewModelOperations.InitWizardSessionDir(wiz, session);
            ModelOperations.Init(model, session, "", true, true);
            model.WizardData?.Init();
            return model;
        }

        [Fact]
        public void NewModelHoldsTheDefaultTemplatesAndTakesADxfImport()
        {
            Model model = NewModel(WizardEnum.Empty, out string session);
            try
            {
                // The keys ModelDesigner's tools and the imports take: masonry 1 (also a truss's
                // default material), steel 6, section 8 (of steel 6), beam-column 26 (one segment of
                // section 8), slab 31, fibre 50, soil 60, vault masonry 61; and the gravity condition.
                Collections c = model.Collections;
                Assert.Equal(new[] { 1, 6, 8, 26, 31, 50, 60, 61 }, c.Templates.Keys);
                Assert.Equal(150, Assert.IsType<MasonryMaterial>(c.Templates[(int)PredefinedKeys.kConstitutiveLawElasticTraction]).GetE(), 3);
                Assert.Equal(21000, Assert.IsType<SteelMaterial>(c.Templates[6]).GetE());
                Assert.Equal(6, Assert.IsType<RectangularSectionTemplate>(c.Templates[8]).MaterialKey);
                Assert.Equal(8, Assert.IsType<BeamColumnTemplate>(c.Templates[26]).ItemList.Values.Single().SectionKey);
                Assert.IsType<SlabCompositeSectionTemplate>(c.Templates[31]);
                Assert.IsType<FiberMaterial>(c.Templates[50]);
                Assert.IsType<GeotecnicalMaterial>(c.Templates[60]);
                Assert.IsType<MasonryMaterial>(c.Templates[61]);
                Assert.True(Assert.Single(c.LoadConditions.Values).isGravity());

                // The program's layers, one per LayerSetting name; a DXF face on a user's own
                // layer: the layer takes the default steel for lines and masonry for faces, and the
                // face comes in as one masonry quad on the program's panel layer.
                Assert.Equal(typeof(LayerSetting).GetFields().Select(f => (string)f.GetValue(null)), c.Layers.Collection.Values.Select(l => l.Name));
                var doc = new netDxf.DxfDocument();
                doc.AddEntity(new netDxf.Entities.Face3d(new netDxf.Vector3(0, 0, 0), new netDxf.Vector3(400, 0, 0),
                    new netDxf.Vector3(400, 0, 300), new netDxf.Vector3(0, 0, 300)) { Layer = new netDxf.Tables.Layer("My walls") });
                string file = Path.Combine(session, "wall.dxf");
                doc.Save(file, false);
                Assert.True(DxfIO.ReadLayers(c, file));
                global::Objects.Object.Layer wall = c.Layers.Collection.Values.Single(l => l.Name == "My walls");
                Assert.Equal(6, wall.MaterialKey_Line);
                Assert.Equal(1, wall.MaterialKey_3DFace);
                var done = new ManualResetEventSlim();
                DxfIO.EndingEventHandler ended = done.Set;
                DxfIO.EndingEvent += ended;
                try
                {
                    DxfIO.ReadFromFile(c, file, 1f, new ReferenceSystem(), DxfNormalEnum.OrthogonalDirection);
                    Assert.True(done.Wait(30000), "the import did not end");
                }
                finally { DxfIO.EndingEvent -= ended; }
                global::Objects.Quad quad = Assert.Single(c.Quads.Collection.Values);
                Assert.Equal(1, quad.MaterialKey);
                Assert.Equal(c.Layers.getLayerKey(LayerSetting.Panel), quad.LayerKey);
                Assert.Equal(4, c.Nodes.Count);
            }
            finally { Directory.Delete(session, true); }
        }

        [Fact]
        public void ASolidIsWrittenToDxfAtTheExportScale()
        {
            Model model = NewModel(WizardEnum.Empty, out string session);
            try
            {
                // a box 400 x 300 x 50 on the default masonry, exported at scale 2
                Collections c = model.Collections;
                int At(float x, float y, float z) => global::ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInModelAtPoint(ref c, new Microsoft.Xna.Framework.Vector3(x, y, z)).Key;
                var solid = new global::Objects.Solid { MaterialKey = 1 };
                solid.NodeKeysInf = new System.Collections.Generic.List<int> { At(0, 0, 0), At(400, 0, 0), At(400, 300, 0), At(0, 300, 0) };
                solid.NodeKeysSup = new System.Collections.Generic.List<int> { At(0, 0, 50), At(400, 0, 50), At(400, 300, 50), At(0, 300, 50) };
                c.Solids.Insert(solid);
                string file = Path.Combine(session, "solid.dxf");
                DxfIO.SaveDxfThread(c, file, SaveQuadDxfEnum.Face3D, 2f, netDxf.Header.DxfVersion.AutoCad2000);
                netDxf.Entities.PolyfaceMesh mesh = Assert.Single(netDxf.DxfDocument.Load(file).PolyfaceMeshes);
                Assert.Equal(200, mesh.Vertexes.Max(v => v.Location.X), 3);
                Assert.Equal(25, mesh.Vertexes.Max(v => v.Location.Z), 3);
            }
            finally { Directory.Delete(session, true); }
        }

        [Fact]
        public void TemplateEditorsNewTakesTheDefaultRowsOfEachPurpose()
        {
            Model model = NewModel(WizardEnum.Empty, out string session);
            try
            {
                // ElementDefineUI.NewItem for each purpose of the main window's Edit > Templates menu:
                // the default rows (negative keys) of the wizard's folder beside the program, under
                // the new template's key; fibres, load functions, spectra, groups and schemes start
                // from the class's own defaults where the folder holds none.
                var db = new global::DBModelManager.dbModelManager();
                string folder = global::UtilityLibrary.Software.GetDefaultDBdirectory(model.Wizard);
                int id = model.Collections.Templates.Keys.Max();
                foreach (PurposeTypeEnum p in new[] { PurposeTypeEnum.MasonryMaterial, PurposeTypeEnum.SteelMaterial, PurposeTypeEnum.ElasticMaterial,
                    PurposeTypeEnum.FiberMaterial, PurposeTypeEnum.ConcreteMaterial, PurposeTypeEnum.GeotecnicalMaterial, PurposeTypeEnum.MomentCurvature,
                    PurposeTypeEnum.RectangularSection, PurposeTypeEnum.SlabCompositeSection, PurposeTypeEnum.BeamColumn,
                    PurposeTypeEnum.LoadDynamicFunction, PurposeTypeEnum.AccSpectrum, PurposeTypeEnum.GroupObjects, PurposeTypeEnum.Schema,
                    PurposeTypeEnum.AreaLoad, PurposeTypeEnum.LineLoad, PurposeTypeEnum.PointLoad, PurposeTypeEnum.VaultLoad, PurposeTypeEnum.VehicleLoad })
                {
                    var helper = new global::Objects.Template.TemplateBaseHelper { Id = ++id, PurposeType = p, Name = "New " + p, Color = "#FF102030" };
                    global::Objects.Template.TemplateBase t = db.GetDefaultTemplateFromDB(helper, folder, model.Collections.Templates, p);
                    Assert.True(t != null && t.Key == id && t.PurposeType == p, p.ToString());
                }
                // the masonry default is an existing masonry; the beam-column's segment takes the new key
                var masonry = (MasonryMaterial)db.GetDefaultTemplateFromDB(new global::Objects.Template.TemplateBaseHelper { Id = ++id, PurposeType = PurposeTypeEnum.MasonryMaterial },
                    folder, model.Collections.Templates, PurposeTypeEnum.MasonryMaterial);
                Assert.True(masonry.IsExistent);
                Assert.Equal(150, masonry.GetE(), 3);
                var beamColumn = (BeamColumnTemplate)db.GetDefaultTemplateFromDB(new global::Objects.Template.TemplateBaseHelper { Id = ++id, PurposeType = PurposeTypeEnum.BeamColumn },
                    folder, model.Collections.Templates, PurposeTypeEnum.BeamColumn);
                BeamColumnTemplateItem segment = beamColumn.ItemList.Values.Single();
                Assert.Equal((id, 8), (segment.ParentKey, segment.SectionKey));
                // a load template's single item takes the new key
                var load = (global::Objects.Loads.LoadTemplate)db.GetDefaultTemplateFromDB(new global::Objects.Template.TemplateBaseHelper { Id = ++id, PurposeType = PurposeTypeEnum.AreaLoad },
                    folder, model.Collections.Templates, PurposeTypeEnum.AreaLoad);
                Assert.Equal((id, 1), (load.LoadtemplateItemList.Values.Single().IdLoadTemplate, load.LoadtemplateItemList.Keys.Single()));
            }
            finally { Directory.Delete(session, true); }
        }

        [Theory]
        [InlineData(WizardEnum.RoadBridge, 84, 21)]
        [InlineData(WizardEnum.RailBridge2, 36, 20)]
        public void NewBridgeModelHoldsItsBridgeAndItsMesh(WizardEnum wiz, int spanQuads, int lastKey)
        {
            Model model = NewModel(wiz, out string session);
            try
            {
                // The wizard's chain on the bridge tables alone (no template or load condition
                // added; the mesher takes the tables' gravity condition for the ground springs):
                // the span, abutments and fill are meshed with the wizard's material keys 17 to 21,
                // masonry of the tables; the masonry rail bridge takes its own mesher (walls and back
                // fill, no ballast layer 21) and meshes both halves of its arch.
                Collections c = model.Collections;
                Model.wizardBridge.Init(c.Templates, wiz);
                var bridge = new Bridge();
                bridge.InitFromWizard();
                c.Bridges.Insert(bridge);
                ModelMesher.UpdateComputationalModel(c);

                Assert.Same(bridge, Assert.Single(c.Bridges.Collection.Values));
                Assert.Equal(spanQuads, bridge.QuadSpanKeys.Count);
                int[] keys = c.Quads.Collection.Values.Select(q => q.MaterialKey).Distinct().OrderBy(k => k).ToArray();
                Assert.Equal(Enumerable.Range(17, lastKey - 16), keys);
                Assert.All(keys, k => Assert.IsType<MasonryMaterial>(c.Templates[k]));
                Assert.False(ModelMesher.AreTasksEnabled());
            }
            finally { Directory.Delete(session, true); }
        }
    }
}
