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

        static Model NewModel(WizardEnum wiz, out string session)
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

                // A DXF face on the program's own layer name for panels, as DxfIO writes it: the
                // layer takes the default steel for lines and masonry for faces, and the face comes
                // in as one masonry quad.
                var doc = new netDxf.DxfDocument();
                doc.AddEntity(new netDxf.Entities.Face3d(new netDxf.Vector3(0, 0, 0), new netDxf.Vector3(400, 0, 0),
                    new netDxf.Vector3(400, 0, 300), new netDxf.Vector3(0, 0, 300)) { Layer = new netDxf.Tables.Layer(LayerSetting.Panel) });
                string file = Path.Combine(session, "wall.dxf");
                doc.Save(file, false);
                Assert.True(DxfIO.ReadLayers(c, file));
                global::Objects.Object.Layer panel = c.Layers.Collection.Values.Single(l => l.Name == LayerSetting.Panel);
                Assert.Equal(6, panel.MaterialKey_Line);
                Assert.Equal(1, panel.MaterialKey_3DFace);
                var done = new ManualResetEventSlim();
                DxfIO.EndingEventHandler ended = done.Set;
                DxfIO.EndingEvent += ended;
                try
                {
                    DxfIO.ReadFromFile(c, file, 1f, new ReferenceSystem(), DxfNormalEnum.OrthogonalDirection);
                    Assert.True(done.Wait(30000), "the import did not end");
                }
                finally { DxfIO.EndingEvent -= ended; }
                Assert.Equal(1, Assert.Single(c.Quads.Collection.Values).MaterialKey);
                Assert.Equal(4, c.Nodes.Count);
            }
            finally { Directory.Delete(session, true); }
        }

        [Fact]
        public void NewRoadBridgeModelHoldsItsBridgeAndItsMesh()
        {
            Model model = NewModel(WizardEnum.RoadBridge, out string session);
            try
            {
                // The wizard's chain on the bridge tables alone (no template or load condition
                // added; the mesher takes the tables' gravity condition for the ground springs):
                // the span, abutments and fill are meshed with the wizard's material keys 17 to 21,
                // masonry of the tables.
                Collections c = model.Collections;
                Model.wizardBridge.Init(c.Templates, WizardEnum.RoadBridge);
                var bridge = new Bridge();
                bridge.InitFromWizard();
                c.Bridges.Insert(bridge);
                ModelMesher.UpdateComputationalModel(c);

                Assert.Same(bridge, Assert.Single(c.Bridges.Collection.Values));
                Assert.Equal(84, bridge.QuadSpanKeys.Count);
                int[] keys = c.Quads.Collection.Values.Select(q => q.MaterialKey).Distinct().OrderBy(k => k).ToArray();
                Assert.Equal(new[] { 17, 18, 19, 20, 21 }, keys);
                Assert.All(keys, k => Assert.IsType<MasonryMaterial>(c.Templates[k]));
                Assert.False(ModelMesher.AreTasksEnabled());

                // the rail bridges copy their own folder, as the road bridge does
                NewModelOperations.InitWizardSessionDir(WizardEnum.RailBridge2, Path.Combine(session, "rail"));
                Assert.True(File.Exists(Path.Combine(session, "rail", "dbo.Templates.csv")));
            }
            finally { Directory.Delete(session, true); }
        }
    }
}
