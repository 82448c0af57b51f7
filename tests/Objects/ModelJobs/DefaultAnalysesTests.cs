using System;
using System.IO;
using System.Linq;
using DBManagement;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using UnityServiceClasses;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelJobs
{
    /// <summary>
    /// The default tables a new model starts with (the wizard's folder beside the program): the G1
    /// action, the NTC 2018 combination coefficients, the SLU combination of the gravity condition,
    /// and the linear static and modal analyses that "Run analyses" finds on any model.
    /// </summary>
    [Collection("Model")]
    public class DefaultAnalysesTests
    {
        // the default beam-column's self weight per cm at the gravity combination's 1.3
        private const double W = 1.3 * 7.85e-5 * 900;

        /// <summary>
        /// A frame of the default beam-column from the origin to end, fixed at the origin, drawn as the
        /// frame tool adds it, with its end a model point; that point's key.
        /// </summary>
        private static int Cantilever(Collections c, Vector3 end)
        {
            Node n1 = NodeOperations.AddNodeInModelAtPoint(ref c, Vector3.Zero);
            Node n2 = NodeOperations.AddNodeInModelAtPoint(ref c, end);
            var gf = new GeometryFrame { BeamColumnTemplateKey = 26, NodeKeys = new[] { n1.Key, n2.Key } };
            // axes as ModelDesigner's frame tool sets them for a frame along X or Z: j is Y, k = i x j
            gf.ReferenceSystem.Set(Vector3.Normalize(end), Vector3.UnitY, Vector3.Cross(Vector3.Normalize(end), Vector3.UnitY), n1.Point);
            GeometryFrameOperations.AddInCollection(ref c, gf);
            c.GeometryPointRestraints.Insert(new GeometryPointRestraint(n1.Key));
            ModelMesher.UpdateComputationalModel(c);
            n2.IsModelPoint = true;
            global::ModelManagement.ComputationalElementsOperations.ModelPointOperations.NewModelPoints(ref c, n2, new Element.IsModelPointEventArgs(0), false, null);
            return c.ModelPoints.Collection.Keys.Single();
        }

        [Fact]
        public void NewModelRunsItsDefaultStaticAndModalAnalysesOnACantileverAndKeepsThemOnSaveAndOpen()
        {
            string dir = Path.Combine(Path.GetTempPath(), "histra_defan_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
            // a new Empty model, as the main window makes one
            var model = NewModelTests.NewModel(WizardEnum.Empty, out string session);
            model.UserFilePathAndName = Path.Combine(dir, "cantilever.hrs");
            Collections c = model.Collections;
            try
            {
                Assert.Equal("G1", c.ActionTables[c.LoadConditions[1].Action].ShortName);
                Assert.Equal((0.7f, 0.5f, 0.3f), (c.CombinationCoefficients[(int)DestinazioneUsoEnum.AmbienteUsoResidenziale].Psi0,
                    c.CombinationCoefficients[(int)DestinazioneUsoEnum.AmbienteUsoResidenziale].Psi1, c.CombinationCoefficients[(int)DestinazioneUsoEnum.AmbienteUsoResidenziale].Psi2));
                // the combination takes the gravity condition at its unfavourable STR gamma, 1.3
                Assert.Equal(1.3f, CommonObjectManagement.LoadTemplateManager.GetCoefficient(c.LoadCombinations[1], 1, c.LoadConditions[1], null));
                Analysis linear = c.Analyses[1], modal = c.Analyses[2];
                Assert.Equal((TypeAnalysisEnum.StaticLinear, TypeAnalysisEnum.Modal), (linear.AnalysisTypeEnum, modal.AnalysisTypeEnum));

                // a cantilever of the default beam-column (section 30 x 30 of steel 6), 300 long along X,
                // fixed at x = 0: under the gravity analysis (Dir -Z) its self weight at 1.3,
                // w = 1.3 * 7.85e-5 * 900, gives the tip wL^4/8EI and a base reaction of the whole weight
                int tip = Cantilever(c, new Vector3(300, 0, 0));
                new global::SolverRuntime.Program().RunAnalyses(ref model);
                Assert.Equal(AnalysisStateEnum.ExecutedCompleted, linear.States[1].State);
                Assert.Equal(AnalysisStateEnum.ExecutedCompleted, modal.States[1].State);
                DatabaseManager.Close();
                DatabaseManager.Init(MVCManager.GetDBresults(model.UserFilePathAndName));
                double[] sums = global::DBModelManager.dbOutputManager.GetReactionSums(linear.Key, 1, Vector3.Zero);
                double[] uz = global::DBModelManager.dbOutputManager.GetDisplacementModelPoint(linear.Key, 1, tip, Vector3.UnitZ, WindowResponseTypeEnum.Displ);
                DatabaseManager.Close();
                Assert.Equal(-W * Math.Pow(300, 4) / (8 * 21000 * 67500.0), uz.Last(), 5);
                Assert.Equal(W * 300, sums.Last(), 2);

                SaveModelOperations.SaveModel(model, session, model.UserFilePathAndName);
                var opened = new Model(WizardEnum.Empty, true);
                Assert.True(OpenModelOperations.OpenModel(ref opened, model.UserFilePathAndName, session, false, false));
                Collections o = opened.Collections;
                Assert.Equal(new[] { TypeAnalysisEnum.StaticLinear, TypeAnalysisEnum.Modal }, o.Analyses.Values.Select(a => a.AnalysisTypeEnum).ToArray());
                Assert.Equal(1.3f, CommonObjectManagement.LoadTemplateManager.GetCoefficient(o.LoadCombinations[1], 1, o.LoadConditions[1], null));
                Assert.Equal("G1", o.ActionTables[1].ShortName);
                Assert.Equal(c.CombinationCoefficients.Keys, o.CombinationCoefficients.Keys);
            }
            finally
            {
                DatabaseManager.Close();
                try { Directory.Delete(dir, true); Directory.Delete(session, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void ColumnShortensUnderItsWeightAndItsPushoverCurveRisesAt8EIOverL3()
        {
            string dir = Path.Combine(Path.GetTempPath(), "histra_defan_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
            var model = NewModelTests.NewModel(WizardEnum.Empty, out string session);
            model.UserFilePathAndName = Path.Combine(dir, "column.hrs");
            Collections c = model.Collections;
            try
            {
                // a column 300 high fixed at its foot: the default linear static shortens it by
                // w L^2 / 2EA; then a pushover along X (the mass-proportional pattern, ArcLength to a
                // top displacement of 1 in 4 steps), whose base shear grows as 8EI/L^3 = 420 per cm
                int point = Cantilever(c, new Vector3(0, 0, 300));
                c.Analyses[2].States[1].State = AnalysisStateEnum.ExecutedCompleted; // the modal one is not needed
                var push = new Analysis { Key = 3, Name = "Pushover", AnalysisTypeEnum = TypeAnalysisEnum.StaticNonLinear, LoadCombinationKey = 1, LoadFunctionKey = 1,
                    InitialAnalysisKey = -1, Method = AnalysisMethodEnum.StandardNewtonRaphson, IntegrationMethod = IntegratorEnum.ArcLength, MasterPoint = point,
                    TargetDisplacement = 1, Dr2 = 0.0625f, DampingMode = false, DirX = 1, Mult = 1, ConvergenceTolerance = 1e-6, MaxIterations = 20 };
                push.ActiveModelPoints[point] = true;
                push.States.Add(1, new AnalysisState { Key = 3, Combination = 1, State = AnalysisStateEnum.NotExecutedToBeExecute });
                c.Analyses.Add(3, push);

                new global::SolverRuntime.Program().RunAnalyses(ref model);
                Assert.Equal(AnalysisStateEnum.ExecutedCompleted, c.Analyses[1].States[1].State);
                Assert.Equal(AnalysisStateEnum.ExecutedCompleted, push.States[1].State);
                DatabaseManager.Close();
                DatabaseManager.Init(MVCManager.GetDBresults(model.UserFilePathAndName));
                double[] u = global::DBModelManager.dbOutputManager.GetDisplacementModelPoint(3, 1, point, Vector3.UnitX, WindowResponseTypeEnum.Displ);
                double[] f = global::DBModelManager.dbOutputManager.GetReactionSums(3, 1, Vector3.UnitX);
                double[] uz = global::DBModelManager.dbOutputManager.GetDisplacementModelPoint(1, 1, point, Vector3.UnitZ, WindowResponseTypeEnum.Displ);
                DatabaseManager.Close();
                Assert.Equal(-W * 300 * 300 / (2 * 21000 * 900), uz.Last(), 7);
                Assert.Equal(1, u.Max(), 3);
                Assert.Equal(8 * 21000 * 67500.0 / Math.Pow(300, 3), Math.Abs(f[f.Length - 1] / u[u.Length - 1]), 1);
            }
            finally
            {
                DatabaseManager.Close();
                try { Directory.Delete(dir, true); Directory.Delete(session, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// SLU STR with one main load and two loads that may be favourable or unfavourable gives
        /// 2^2 rows, one for each favourable/unfavourable mix of the two.
        /// </summary>
        [Fact]
        public void SluCombinationGivesEveryFavourableUnfavourableMixOfTheTwoWayLoads()
        {
            var model = NewModelTests.NewModel(WizardEnum.Empty, out string session);
            Collections c = model.Collections;
            try
            {
                var g1 = c.LoadConditions[1];
                g1.isMainLoad = true;
                foreach (int id in new[] { 2, 3 })
                    c.LoadConditions[id] = new global::Objects.Loads.LoadCondition { Id = id, Name = "G" + id, Action = g1.Action, isFavourable = true, isUnFavourable = true };
                var slu = c.LoadCombinations[1];
                slu.LimitState = LimitStateEnum.SLU_STR;

                CommonObjectManagement.LoadTemplateManager.UpdateLoadCombination(c, slu);

                var mixes = slu.Coefficient.Rows.Cast<System.Data.DataRow>()
                    .Select(r => (((global::Objects.Loads.CombinationCoefficientData)r["G2"]).TypeData, ((global::Objects.Loads.CombinationCoefficientData)r["G3"]).TypeData)).ToList();
                Assert.Equal(4, mixes.Count);
                Assert.Equal(4, mixes.Distinct().Count());
            }
            finally
            {
                try { Directory.Delete(session, true); } catch (IOException) { }
            }
        }
    }
}
