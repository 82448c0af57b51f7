using System;
using System.Collections.Generic;
using System.Linq;
using DBManagement;
using DBModelManager;
using Objects;
using Objects.ElementStates;
using Objects.Loads;
using ModelLibrary;
using Objects.Analyses;
using Objects.ComputationalElements;
using UtilityLibrary.Tipi;
using Xunit;
using Xunit.Abstractions;

namespace Histra.Tests.SolverRuntime
{
    // The model is a singleton (Model.GetIstance), so the solver tests run one at a time.
    [Collection("SolverRuntime")]
    public class RunAnalysesTests
    {
        private readonly ITestOutputHelper _out;
        public RunAnalysesTests(ITestOutputHelper o) { _out = o; }

        private List<string> Run(Model model)
        {
            var log = new List<string>();
            var p = new global::SolverRuntime.Program();
            p.LogAnalysisEvent += s => log.Add(s);
            global::EventLoggerAndDebug.Logger.MessageEventHandler h = (s, e) => log.Add("LOGGER " + e.Message);
            global::EventLoggerAndDebug.Logger.MessageEvent += h;
            try { p.RunAnalyses(ref model); }
            finally { global::EventLoggerAndDebug.Logger.MessageEvent -= h; }
            foreach (var s in log) _out.WriteLine(s);
            return log;
        }

        [Fact]
        public void StaticCantileverTipDisplacementIsPL3Over3EI()
        {
            Model model = SolverModels.Cantilever(out NodeC tip);
            Analysis an = SolverModels.Queue(model, TypeAnalysisEnum.StaticLinear);
            Run(model);
            // I = B H^3 / 12 = 10 * 10^3 / 12 = 833.33; PL^3/(3EI) = 1 * 200^3 / (3 * 21000 * 833.33)
            //   = 8e6 / 5.25e7 = 0.15238 (Timoshenko shear adds PL/(5/6 G A) = 200/(5/6*8750*100) = 2.7e-4, 0.2%).
            double expected = SolverModels.P * Math.Pow(SolverModels.L, 3) / (3 * SolverModels.E * SolverModels.B * Math.Pow(SolverModels.H, 3) / 12);
            Assert.Equal(AnalysisStateEnum.ExecutedCompleted, an.States[1].State);
            Assert.InRange(-tip.Status.U[2] / expected, 0.999, 1.005);
        }

        [Fact]
        public void PointLoadAtTheNodeOfTwoFramesLoadsTheBeam()
        {
            // The shared node is meshed once for each frame: its load is applied only when the node
            // lists its geometric master once.
            Model model = SolverModels.TwoFrameBeam(out NodeC mid);
            Analysis an = SolverModels.Queue(model, TypeAnalysisEnum.StaticLinear);
            Run(model);
            Assert.Single(mid.MasterElements);
            // Span 2L = 400: PL^3/(48EI) = 6.4e7 / (48 * 21000 * 833.33) = 0.07619 (shear adds 0.1%).
            double expected = SolverModels.P * Math.Pow(2 * SolverModels.L, 3) / (48 * SolverModels.E * SolverModels.B * Math.Pow(SolverModels.H, 3) / 12);
            Assert.Equal(AnalysisStateEnum.ExecutedCompleted, an.States[1].State);
            Assert.InRange(-mid.Status.U[2] / expected, 0.999, 1.005);
            DatabaseManager.Close();
            DatabaseManager.Init(global::UtilityLibrary.IO.MVCManager.GetDBresults(model.UserFilePathAndName));
            double[] sums = dbOutputManager.GetReactionSums(an.Key, 1, Microsoft.Xna.Framework.Vector3.Zero);
            DatabaseManager.Close();
            Assert.Equal(SolverModels.P, sums.Last(), 3);
        }

        [Fact]
        public void ModalCantileverFirstFrequencyIsTheTipMassOscillator()
        {
            Model model = SolverModels.Cantilever(out NodeC tip);
            Analysis an = SolverModels.Queue(model, TypeAnalysisEnum.Modal);
            an.NumberOfEigenModes = 1;
            Run(model);
            // The frame lumps half its weight at each end (FrameOperations), so the system is a tip
            // mass m = gamma A L / (2 g) = 7.85e-5 * 100 * 200 / (2 * 980.6) = 8.005e-4 on a spring
            // k = 3EI/L^3 = 3 * 21000 * 833.33 / 200^3 = 6.5625 (rotations carry no mass):
            // f1 = sqrt(k/m) / 2pi = sqrt(6.5625 / 8.005e-4) / 2pi = 14.41 Hz (shear lowers it by 0.1%).
            double k = 3 * SolverModels.E * SolverModels.B * Math.Pow(SolverModels.H, 3) / 12 / Math.Pow(SolverModels.L, 3);
            double m = SolverModels.Gamma * SolverModels.B * SolverModels.H * SolverModels.L / (2 * global::UtilityLibrary.Matematics.Operations.g);
            double expected = Math.Sqrt(k / m) / (2 * Math.PI);
            Assert.Equal(AnalysisStateEnum.ExecutedCompleted, an.States[1].State);
            // The results are read back from the model's results store, opened afresh.
            DatabaseManager.Close();
            DatabaseManager.Init(global::UtilityLibrary.IO.MVCManager.GetDBresults(model.UserFilePathAndName));
            DBModelManager.dbOutputManager.GetModalValues(an.Key, 1, out ModalValues mv);
            DatabaseManager.Close();
            Assert.InRange(mv.Fn / expected, 0.995, 1.001);
        }

        /// <summary>A linear dynamic analysis of the cantilever by Newmark (average acceleration, 5% damping),
        /// its tip node the control point (the dynamic graph follows it), under a base acceleration along Z,
        /// 0 at t = 0 and 100 for the given steps.</summary>
        static Analysis NewmarkUnderABaseAcceleration(Model model, NodeC tip, float stepSize, int steps)
        {
            Collections c = model.Collections;
            Analysis an = SolverModels.Queue(model, TypeAnalysisEnum.DynamicLinear);
            an.IntegrationMethod = IntegratorEnum.NewmarkMethod; an.DynamicGamma = 0.5f; an.DynamicBeta = 0.25f;
            an.AnalysisStepSize = stepSize; an.FirstFrequency = 14.41f; an.DampingRatio1 = 0.05f;
            Node tipNode = c.Nodes.Get(tip.NodeKey).GetAs<Node>();
            tipNode.IsModelPoint = true;
            global::ModelManagement.ComputationalElementsOperations.ModelPointOperations.NewModelPoints(ref c, tipNode, new Element.IsModelPointEventArgs(0), false, null);
            an.MasterPoint = c.ModelPoints.Collection.Keys.First();
            var fn = new LoadDynamicFunction { Name = "acc", PurposeType = PurposeTypeEnum.LoadDynamicFunction, DirValue1 = 2 };
            for (int i = 0; i <= steps; i++) fn.Values.Add(new LoadDynamicFunctionItem { Key = i + 1, Time = stepSize * i, Value1 = i == 0 ? 0f : 100f });
            c.Templates.Add(5, fn); fn.Key = 5;
            an.DynamicLoads.Add(1, new DynamicLoad { Key = 1, ScaleFactor = 1, LoadFunctionKey = 5, LoadConditionKey = 1 });
            return an;
        }

        [Fact]
        public void DynamicAnalysisStepsThroughTheAccelerogramAndStoresEachStep()
        {
            Model model = SolverModels.Cantilever(out NodeC tip);
            // A base acceleration along Z, 0 at t = 0 and 100 from 0.01 s to 0.05 s: five steps of 0.01 s.
            Analysis an = NewmarkUnderABaseAcceleration(model, tip, 0.01f, 5);
            Run(model);
            Assert.Equal(AnalysisStateEnum.ExecutedCompleted, an.States[1].State);
            Assert.Equal(5, an.States[1].Step);
            // The base moves along Z, so the tip lags behind it: a nonzero relative Z displacement.
            Assert.NotEqual(0, tip.Status.U[2]);
            // The results store holds the control point and the base reaction at rest and after each step.
            DatabaseManager.Close();
            DatabaseManager.Init(global::UtilityLibrary.IO.MVCManager.GetDBresults(model.UserFilePathAndName));
            var points = DatabaseManager.database.GetByAnalysisKey<BaseObjectStateDBclass>(DatabaseBase.Tables.DisplModelPoints, an.Key).Select(r => r.Step).ToList();
            var reactions = DatabaseManager.database.GetByAnalysisKey<BaseObjectStateDBclass>(DatabaseBase.Tables.ReactionSumStates, an.Key).Select(r => r.Step).ToList();
            DatabaseManager.Close();
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, points.OrderBy(x => x));
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, reactions.OrderBy(x => x));
        }

        [Fact]
        public void NewmarkUnderAConstantBaseAccelerationSettlesOnTheStaticDisplacement()
        {
            // Fext keeps each step's dynamic load, so Fdyn must keep the earlier steps' terms too:
            // reset per step, the run diverged. A base acceleration of 100 held for 1.2 s (5% damping)
            // leaves the tip mass at m a0 / k = 8.005e-4 * 100 / 6.5625 = 0.0122 from the base.
            Model model = SolverModels.Cantilever(out NodeC tip);
            Analysis an = NewmarkUnderABaseAcceleration(model, tip, 0.005f, 240);
            Run(model);
            double k = 3 * SolverModels.E * SolverModels.B * Math.Pow(SolverModels.H, 3) / 12 / Math.Pow(SolverModels.L, 3);
            double m = SolverModels.Gamma * SolverModels.B * SolverModels.H * SolverModels.L / (2 * global::UtilityLibrary.Matematics.Operations.g);
            Assert.Equal(AnalysisStateEnum.ExecutedCompleted, an.States[1].State);
            Assert.InRange(-tip.Status.U[2] / (m * 100 / k), 0.95, 1.05);
        }

        [Fact]
        public void UnrestrainedModelIsReportedLabileAndLeftToBeExecuted()
        {
            Model model = SolverModels.Cantilever(out NodeC tip, false);
            Analysis an = SolverModels.Queue(model, TypeAnalysisEnum.StaticLinear);
            bool? saving = null;
            var p = new global::SolverRuntime.Program();
            var log = new List<string>();
            p.LogAnalysisEvent += s => log.Add(s);
            p.SavingRequestEvent += executed => saving = executed;
            p.RunAnalyses(ref model);
            // The free frame makes the stiffness singular: RunAnalyses skips the solve, names the
            // zero-stiffness dof and keeps the combination queued, and asks for no saving.
            Assert.Contains("Labile structure", log);
            Assert.Equal(AnalysisStateEnum.NotExecutedToBeExecute, an.States[1].State);
            Assert.Equal(AnalysisStateExitEnum.NotConvergedUnknown, an.States[1].Exit);
            Assert.Equal("Labile structure", an.States[1].ExitDescription);
            Assert.False(saving);
        }
    }
}
