using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBManagement;
using DBModelManager;
using Microsoft.Xna.Framework;
using ModelManagement.GeometryElementsOperations;
using UnityServiceClasses;
using Xunit;

namespace Histra.Tests.ModelFiles
{
    /// <summary>
    /// New, save and open of a model file (.hrs: the model's tables zipped with info.txt) and the
    /// results store beside it (model.Results, SQLite). The model is a singleton, so the tests stay
    /// in this one class, which xunit runs one test at a time. Each test closes the results store
    /// at its end, as the program does with its model: the store's background writer counts as an
    /// operation that xunit waits for before it ends the test.
    /// </summary>
    public class ModelFileTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "histra_mf_" + Guid.NewGuid().ToString("N"));
        /// <summary>The program's session folder, where a model's tables are worked on.</summary>
        readonly string session;
        readonly List<string> log = new List<string>();

        public ModelFileTests()
        {
            session = Path.Combine(dir, "session");
            Directory.CreateDirectory(session);
            global::EventLoggerAndDebug.Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            global::EventLoggerAndDebug.Logger.MessageEvent += OnLog;
        }

        public void Dispose()
        {
            global::EventLoggerAndDebug.Logger.MessageEvent -= OnLog;
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        void OnLog(object sender, global::EventLoggerAndDebug.Logger.MessageEventArgs e) { lock (log) log.Add(e.Message); }

        /// <summary>
        /// A model as the program builds one: a new model with its session folder, a column (a
        /// frame) and a beam (a geometry frame) on three nodes, a masonry material, a load
        /// condition and a static analysis.
        /// </summary>
        global::ModelLibrary.Model BuildModel(string file)
        {
            // new model, as the main window makes one; "Save as" then names its file
            var model = new global::ModelLibrary.Model(global::UtilityLibrary.Tipi.WizardEnum.Empty, true);
            NewModelOperations.InitWizardSessionDir(global::UtilityLibrary.Tipi.WizardEnum.Empty, session);
            ModelManagement.ModelOperations.Init(model, session, "", true, true);
            model.UserFilePathAndName = file;
            var c = model.Collections;

            var brick = new global::Objects.Material.MasonryMaterial { Key = 1, Name = "Brick", Description = "Solid brick masonry", E_med = 1500f };
            c.Templates[brick.Key] = brick;   // in place of the default masonry 1 a new model may have

            global::Objects.Node n1 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0));
            global::Objects.Node n2 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 3));
            global::Objects.Node n3 = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(4, 0, 3));

            var column = new global::Objects.Frame { NSections = 5, L = 3f };
            column.NodeKeys[0] = n1.Key;
            column.NodeKeys[1] = n2.Key;
            c.Frames.Insert(column);

            var beam = new global::Objects.GeometryFrame(global::UtilityLibrary.Tipi.FrameSectionAlignmentEnum.MidleCenter, 0f);
            beam.NodeKeys = new[] { n2.Key, n3.Key };
            beam.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n2.Point);
            c.GeometryFrames.Insert(beam);

            var dead = new global::Objects.Loads.LoadCondition { Id = 1, Name = "G1", Description = "Self weight", GammaUnfavEQU = 1.3f };
            c.LoadConditions[dead.Id] = dead;

            var analysis = new global::Objects.Analyses.Analysis { Key = 1, Name = "Static G1" };
            analysis.States.Add(1, new global::Objects.Analyses.AnalysisState { Key = 1, Combination = 1, Step = 10 });
            c.Analyses[analysis.Key] = analysis;

            // an area and a point load template, one item each, on G1
            foreach (var (key, purpose, value) in new[] { (101, global::UtilityLibrary.Tipi.PurposeTypeEnum.AreaLoad, 2.5f), (102, global::UtilityLibrary.Tipi.PurposeTypeEnum.PointLoad, 10f) })
            {
                var lt = new global::Objects.Loads.LoadTemplate { Key = key, Name = purpose.ToString(), PurposeType = purpose };
                lt.LoadtemplateItemList.Add(1, new global::Objects.Loads.LoadTemplateItem { Key = key, Chiave = 1, IdLoadTemplate = key, IdLoadCondition = 1, LoadValue = value });
                c.Templates[key] = lt;
            }
            return model;
        }

        global::ModelLibrary.Model Open(string file, out bool opened)
        {
            var model = new global::ModelLibrary.Model(global::UtilityLibrary.Tipi.WizardEnum.Empty, true);
            opened = OpenModelOperations.OpenModel(ref model, file, session, false, false);
            return model;
        }

        [Fact]
        public void SavedModelOpensAgainWithItsNodesElementsMaterialsAndAnalyses()
        {
            try
            {
                string file = Path.Combine(dir, "portal.hrs");
                global::ModelLibrary.Model model = BuildModel(file);

                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                Assert.True(File.Exists(file));
                // the backup copy beside the saved file
                Assert.True(File.Exists(Path.Combine(dir, "portal.hbk")));

                global::ModelLibrary.Model opened = Open(file, out bool ok);

                Assert.True(ok);
                var c = opened.Collections;
                Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 3), new Vector3(4, 0, 3) },
                    c.Nodes.Collection.Values.OrderBy(n => n.Key).Select(n => ((global::Objects.Node)n).Point));
                var column = (global::Objects.Frame)c.Frames.Collection.Values.Single();
                Assert.Equal(model.Collections.Frames.Collection.Values.Single().NodeKeys, column.NodeKeys);
                var beam = (global::Objects.GeometryFrame)c.GeometryFrames.Collection.Values.Single();
                Assert.Equal(model.Collections.GeometryFrames.Collection.Values.Single().NodeKeys, beam.NodeKeys);
                var brick = Assert.IsType<global::Objects.Material.MasonryMaterial>(c.Templates[1]);
                Assert.Equal("Brick", brick.Name);
                Assert.Equal("Solid brick masonry", brick.Description);
                Assert.Equal(1500f, brick.E_med);
                Assert.Equal("G1", c.LoadConditions[1].Name);
                Assert.Equal(1.3f, c.LoadConditions[1].GammaUnfavEQU);
                Assert.Equal("Static G1", c.Analyses[1].Name);
                Assert.Equal(1, c.Analyses[1].States.Count);
                Assert.Equal(global::UtilityLibrary.Tipi.WizardEnum.Empty, opened.Wizard);
                Assert.Equal(file, opened.UserFilePathAndName);
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        [Fact]
        public void SavedCustomSpectrumOpensAgainWithItsReturnPeriodAndPoints()
        {
            try
            {
                string file = Path.Combine(dir, "spectrum.hrs");
                global::ModelLibrary.Model model = BuildModel(file);
                var custom = new global::Objects.ModelProperty.SpectralResponseCustom { Key = 9, Name = "Site", Tc = 0.5f, Tr = 975f,
                    T = new List<double> { 0, 0.5, 2 }, Acc = new List<double> { 0.2, 0.5, 0.1 } };
                model.Collections.SpectralResponses.Add(custom.Key, custom);

                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                global::ModelLibrary.Model opened = Open(file, out bool ok);

                Assert.True(ok);
                var back = Assert.IsType<global::Objects.ModelProperty.SpectralResponseCustom>(opened.Collections.SpectralResponses[9]);
                Assert.Equal(975f, back.Tr);
                Assert.Equal(new[] { 0, 0.5, 2 }, back.T);
                Assert.Equal(new[] { 0.2, 0.5, 0.1 }, back.Acc);
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        /// <summary>
        /// A frame's afference matrix that holds the same degree of freedom twice (terms are added
        /// without merging) is saved as two identical rows, and both are read back.
        /// </summary>
        [Fact]
        public void SavedAfferenceMatrixKeepsARepeatedTerm()
        {
            try
            {
                string file = Path.Combine(dir, "aff.hrs");
                global::ModelLibrary.Model model = BuildModel(file);
                var term = new global::MatrixManager.AfferenceMatrix();
                term.AddSingle(0.5, 7);
                term.AddSingle(0.5, 7);
                model.Collections.Frames.Collection.Values.Single().Aff = new List<global::MatrixManager.AfferenceMatrix> { term };

                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                var rows = new dbSQLServerModelManager().LoadAfferenceMatrix(model.PathSessionDir, global::Objects.DbTable.AfferenceMatrixItem);

                Assert.Equal(new[] { 7, 7 }, rows.Select(r => r.gdl));
                Assert.Equal(new[] { 0.5, 0.5 }, rows.Select(r => r.alfa));
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        /// <summary>
        /// A save that fails, here through a manager whose connection an earlier open dropped,
        /// reaches the caller instead of ending as if the model were saved.
        /// </summary>
        [Fact]
        public void SaveThatFailsReachesTheCaller()
        {
            try
            {
                string file = Path.Combine(dir, "portal.hrs");
                global::ModelLibrary.Model model = BuildModel(file);
                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                var db = new dbModelManager();
                db.OpenModel(model);

                Assert.ThrowsAny<Exception>(() => db.SaveModel(model.Collections, model.IsLocked, model.GDL, model.Wizard, model.Collections.ModelProperty, model.PathSessionDir));
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        /// <summary>
        /// The same model saved as a project (.hrs), as XML (.hsx) and as binary (.hsb) opens in a
        /// new session folder, made as the main window makes one, with its elements and analyses.
        /// </summary>
        [Fact]
        public void ModelSavedInEachFormatOpensInANewSessionFolder()
        {
            global::UtilityLibrary.IO.MVCManager.InitSessionDir(out _, out string fresh);
            try
            {
                global::ModelLibrary.Model model = BuildModel(Path.Combine(dir, "portal.hrs"));
                foreach (string ext in new[] { ".hrs", ".hsx", ".hsb" })
                {
                    string file = Path.Combine(dir, "portal" + ext);
                    SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                    var opened = new global::ModelLibrary.Model(global::UtilityLibrary.Tipi.WizardEnum.Empty, true);
                    Assert.True(OpenModelOperations.OpenModel(ref opened, file, fresh, false, false), ext);
                    var c = opened.Collections;
                    Assert.Equal(3, c.Nodes.Count);
                    Assert.Equal(model.Collections.Frames.Collection.Values.Single().NodeKeys, c.Frames.Collection.Values.Single().NodeKeys);
                    Assert.Equal(model.Collections.GeometryFrames.Collection.Values.Single().NodeKeys, c.GeometryFrames.Collection.Values.Single().NodeKeys);
                    Assert.Equal(1500f, Assert.IsType<global::Objects.Material.MasonryMaterial>(c.Templates[1]).E_med);
                    Assert.Equal("Static G1", c.Analyses[1].Name);
                    // load templates of every load purpose come back, with their items
                    Assert.Equal(global::UtilityLibrary.Tipi.PurposeTypeEnum.AreaLoad, c.Templates[101].PurposeType);
                    Assert.Equal(2.5f, Assert.IsType<global::Objects.Loads.LoadTemplate>(c.Templates[101]).LoadtemplateItemList.Values.Single().LoadValue);
                    Assert.Equal(10f, Assert.IsType<global::Objects.Loads.LoadTemplate>(c.Templates[102]).LoadtemplateItemList.Values.Single().LoadValue);
                }
            }
            finally
            {
                DatabaseManager.Close();
                Directory.Delete(fresh, true);
            }
        }

        /// <summary>
        /// A road bridge made by the bridge wizard is a bridge model: its wizard data (the bridge
        /// definition, abutments, span) is saved with it and read back when it opens.
        /// </summary>
        [Fact]
        public void SavedBridgeModelOpensAgainWithItsWizardData()
        {
            try
            {
                string file = Path.Combine(dir, "bridge.hrs");
                global::ModelLibrary.Model model = BuildModel(file);
                model.SetWizard(global::UtilityLibrary.Tipi.WizardEnum.RoadBridge);
                global::ModelLibrary.Model.wizardBridge.Init(model.Collections.Templates, global::UtilityLibrary.Tipi.WizardEnum.RoadBridge);
                global::ModelLibrary.Model.wizardBridge.GetBridgeDefinition().LineaName = "SS 1 Aurelia";
                Assert.True(model.IsBridge);

                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                global::ModelLibrary.Model opened = Open(file, out bool ok);

                Assert.True(ok);
                Assert.Equal(global::UtilityLibrary.Tipi.WizardEnum.RoadBridge, opened.Wizard);
                Assert.True(opened.IsBridge);
                var bridge = global::ModelLibrary.Model.wizardBridge;
                Assert.Equal("SS 1 Aurelia", bridge.GetBridgeDefinition().LineaName);
                Assert.Equal(600, bridge.GetBridgeFirstSpan().L);
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        /// <summary>A slab of the model (a computational element on four nodes) is saved and comes back on open.</summary>
        [Fact]
        public void SavedSlabOpensAgain()
        {
            try
            {
                string file = Path.Combine(dir, "slab.hrs");
                global::ModelLibrary.Model model = BuildModel(file);
                int[] keys = model.Collections.Nodes.Collection.Keys.OrderBy(k => k).ToArray();
                var slab = new global::Objects.ComputationalElements.Slab(0, global::UtilityLibrary.Tipi.ElementTypeEnum.GeometrySlab, 1, keys[0], keys[1], keys[2], keys[0], 0, 0, 0, 0);
                model.Collections.Slabs.Insert(slab);

                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                global::ModelLibrary.Model opened = Open(file, out bool ok);

                Assert.True(ok);
                var back = Assert.IsType<global::Objects.ComputationalElements.Slab>(opened.Collections.Slabs.Collection.Values.Single());
                Assert.Equal(slab.NodeKeys, back.NodeKeys);
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        /// <summary>
        /// The solver writes a step's results into the store beside the model file (inside a lock,
        /// then FlushAndWait); dbOutputManager reads them back, also after the locked model has been
        /// saved and opened again.
        /// </summary>
        [Fact]
        public void ResultsOfAnAnalysisStepReadBackThroughTheOutputManager()
        {
            try
            {
                string file = Path.Combine(dir, "pushover.hrs");
                global::ModelLibrary.Model model = BuildModel(file);
                const int analysisKey = 1, combination = 1, pointKey = 7;

                DatabaseManager.Init(global::UtilityLibrary.IO.MVCManager.GetDBresults(model.UserFilePathAndName));
                DatabaseManager.database.Open();
                using (DatabaseManager.database.Lock())
                {
                    DatabaseManager.database.Clear(analysisKey, combination);
                    for (int step = 0; step <= 2; step++)
                    {
                        var point = new global::Objects.Analyses.ModelPoint { Key = pointKey, ElementKey = 2, ElementType = global::UtilityLibrary.Tipi.ElementTypeEnum.Node };
                        point.U[0] = 0.001 * step;
                        point.Set(analysisKey, combination, step);
                        DatabaseManager.database.Insert(DatabaseBase.Tables.DisplModelPoints, point);
                        var sum = new global::Objects.Analyses.ReactionSum { R = new[] { 100.0 * step, 0, 5 } };
                        sum.Set(analysisKey, combination, step);
                        DatabaseManager.database.Insert(DatabaseBase.Tables.ReactionSumStates, sum);
                    }
                    DatabaseManager.database.FlushAndWait();
                }

                dbOutputManager.GetPushOverDataFromDB(analysisKey, combination, pointKey, Vector3.UnitX, out double[] u, out double[] f);
                Assert.Equal(new[] { 0, 0.001, 0.002 }, u);
                Assert.Equal(new[] { 0.0, 100, 200 }, f);
                // no direction: the magnitude of (100·step, 0, 5), e.g. sqrt(100² + 5²) ≈ 100.12 at step 1
                Assert.Equal(new[] { 5, Math.Sqrt(100 * 100 + 25), Math.Sqrt(200 * 200 + 25) }, dbOutputManager.GetReactionSums(analysisKey, combination, Vector3.Zero));

                model.IsLocked = true;
                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);
                DatabaseManager.Close();
                global::ModelLibrary.Model opened = Open(file, out bool ok);

                Assert.True(ok);
                Assert.True(opened.IsLocked);
                dbOutputManager.GetPushOverDataFromDB(analysisKey, combination, pointKey, Vector3.UnitX, out u, out f);
                Assert.Equal(new[] { 0, 0.001, 0.002 }, u);
                Assert.Equal(new[] { 0.0, 100, 200 }, f);
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        /// <summary>
        /// A saved model whose results store is gone opens unlocked: its analyses are marked not
        /// executed.
        /// </summary>
        [Fact]
        public void LockedModelWithoutResultsOpensUnlocked()
        {
            try
            {
                string file = Path.Combine(dir, "noresults.hrs");
                global::ModelLibrary.Model model = BuildModel(file);
                model.Collections.Analyses[1].States[1].State = global::UtilityLibrary.Tipi.AnalysisStateEnum.ExecutedCompleted;
                model.IsLocked = true;
                SaveModelOperations.SaveModel(model, model.PathSessionDir, file);

                global::ModelLibrary.Model opened = Open(file, out bool ok);

                Assert.True(ok);
                Assert.False(opened.IsLocked);
                Assert.False(opened.Collections.Analyses[1].States[1].IsExecuted());
            }
            finally
            {
                DatabaseManager.Close();
            }
        }

        [Fact]
        public void OpeningAMissingOrForeignFileEndsAsTheCodeSays()
        {
            try
            {
                // serialized models (.hsb/.hsx): a missing file, or one that is not a model, is not opened
                Open(Path.Combine(dir, "missing.hsb"), out bool ok);
                Assert.False(ok);
                string foreignXml = Path.Combine(dir, "foreign.hsx");
                File.WriteAllText(foreignXml, "<html>not a model</html>");
                Open(foreignXml, out ok);
                Assert.False(ok);

                // a project file (.hrs) that is no zip: the code takes it for a file of an older
                // version (it has no info.txt), says so, and opens an empty model
                string foreign = Path.Combine(dir, "foreign.hrs");
                File.WriteAllText(foreign, "not a model file");
                global::ModelLibrary.Model opened = Open(foreign, out ok);
                Assert.True(ok);
                Assert.Equal(0, opened.Collections.Nodes.Count);
                Assert.Contains(log, m => m.StartsWith("You are opening file " + foreign + " saved by an older version of Histra"));
            }
            finally
            {
                DatabaseManager.Close();
            }
        }
    }
}
