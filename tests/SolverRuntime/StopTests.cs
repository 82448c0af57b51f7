using ModelLibrary;
using Objects.Analyses;
using Objects.ComputationalElements;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.SolverRuntime
{
    /// <summary>The solver window's Stop: it sets the solver's stop flag while RunAnalyses runs.</summary>
    [Collection("Model")]
    public class StopTests
    {
        [Fact]
        public void ARunStoppedThroughTheFlagLeavesTheNextAnalysisToBeExecuted()
        {
            Model model = SolverModels.Cantilever(out NodeC tip);
            Analysis first = SolverModels.Queue(model, TypeAnalysisEnum.StaticLinear, 1);
            Analysis second = SolverModels.Queue(model, TypeAnalysisEnum.StaticLinear, 2);
            bool? saving = null;
            var p = new global::SolverRuntime.Program();
            // Stop is pressed as the first analysis starts.
            p.NewAnalysisEvent += name => p.stop = true;
            p.SavingRequestEvent += executed => saving = executed;
            p.RunAnalyses(ref model);
            // The running analysis ends at its next check of the flag, closed as stopped by the
            // user; the next is left to be executed, and what ran is saved.
            Assert.Equal(AnalysisStateEnum.ExecutedNotCompleted, first.States[1].State);
            Assert.Equal(AnalysisStateExitEnum.byUser, first.States[1].Exit);
            Assert.Equal(AnalysisStateEnum.NotExecutedToBeExecute, second.States[1].State);
            Assert.True(saving);
        }
    }
}
