/*
 * Builds and configures the solver used for each analysis step. A factory picks Newton–Raphson or
 * Newton with line search from the analysis method, then attaches an integrator and a convergence
 * test chosen from the analysis settings. The static and dynamic factories differ only in the
 * integrator, which is a StaticIntegrator or a TransientIntegrator built for the given
 * combination. Subclasses do the iteration in solveCurrentStep using the three members set here,
 * so a factory must run first; the base class never assigns them itself.
 */
using MatrixManager;
using ModelLibrary;
using Objects.Analyses;
using SolverRuntime.ConvergenceTest;
using SolverRuntime.Integrator;
using SolverRuntime.LineSearch;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace SolverRuntime.NumericalProcedure
{
    /// <summary>
    /// Base of the solution algorithms: it holds the test, integrator and line search that a
    /// subclass reads while iterating, and gives do-nothing defaults for the virtual methods.
    /// </summary>
    internal class EquiSolnAlgo : SolutionAlgorithm
    {

        /// <summary>
        /// Set by the factories from the convergence criterion; it stays null when the criterion
        /// matches none of the three cases.
        /// </summary>
        private ConvergenceTest.ConvergenceTest _theTest;
        private IncrementalIntegrator _theIntegrator;
        /// <summary>
        /// Assigned only for NewtonLineSearch instances; a NewtonRaphson built by the factories
        /// leaves it null.
        /// </summary>
        private LineSearch.LineSearch _theLineSearch;


        internal ConvergenceTest.ConvergenceTest theTest { get => _theTest; set => _theTest = value; }
        internal IncrementalIntegrator theIntegrator { get => _theIntegrator; set => _theIntegrator = value; }
        internal LineSearch.LineSearch theLineSearch { get => _theLineSearch; set => _theLineSearch = value; }

        /// <summary>
        /// Combination is passed on to the integrator factory, which builds the static integrator
        /// for that load combination.
        /// </summary>
        internal static EquiSolnAlgo NewEquiSolnAlgo(Analysis an, int Combination)
        {
            EquiSolnAlgo newEquiSolnAlgo = null;

            // The two groups of methods map to two algorithm classes, and only the line-search
            // variant gets a line search built from the same Analysis.
            switch (an.Method)
            {
                case AnalysisMethodEnum.StandardNewtonRaphson:
                case AnalysisMethodEnum.XPost_Static:
                    newEquiSolnAlgo = new NewtonRaphson();
                    break;
                case AnalysisMethodEnum.Donors_Non_Seismic:
                case AnalysisMethodEnum.Donors_Seismic:
                case AnalysisMethodEnum.Limit_Analysis_Adaptive_From_Top_SF:
                case AnalysisMethodEnum.XPost_Roof_Collapse:
                case AnalysisMethodEnum.Limit_Analysis_Fixed_SF:
                case AnalysisMethodEnum.Limit_Analysis_Forced_Roof_SF:
                case AnalysisMethodEnum.Arc_Length_control:
                    newEquiSolnAlgo = new NewtonLineSearch();
                    newEquiSolnAlgo.theLineSearch = LineSearch.LineSearch.NewLineSearch(an);
                    break;
            }


            newEquiSolnAlgo.theIntegrator = StaticIntegrator.NewStaticIntegrator(an, Combination);

            if (newEquiSolnAlgo != null)
            {
                // Each criterion maps to one test class, and all of them get the tolerance,
                // iteration limit and maxU from the Analysis; the unbalance and
                // displacement-increment tests also receive 2, and the unbalance test an extra
                // true flag.
                switch (an.BradeviaConvergenceCriteria)
                {
                    case ConvegenceCriteriaEnum.ForceMoment:
                        newEquiSolnAlgo.theTest = new CTestNormUnbalance(an.ConvergenceTolerance, an.MaxIterations, an.maxU, 2, true);
                        break;
                    case ConvegenceCriteriaEnum.DispRotation:
                        newEquiSolnAlgo.theTest = new CTestNormDispIncr(an.ConvergenceTolerance, an.MaxIterations, an.maxU, 2);
                        break;
                    case ConvegenceCriteriaEnum.Work:
                        newEquiSolnAlgo.theTest = new CTestEnergyIncr(an.ConvergenceTolerance, an.MaxIterations, an.maxU);
                        break;
                }
            }

            return newEquiSolnAlgo;
        }

        /// <summary>
        /// Uses the same method and criterion mapping as NewEquiSolnAlgo; only the integrator
        /// differs, coming from TransientIntegrator.NewTransientIntegrator.
        /// </summary>
        internal static EquiSolnAlgo NewEquiSolnAlgoDynamic(Analysis an, int Combination)
        {
            EquiSolnAlgo newEquiSolnAlgo = null;

            switch (an.Method)
            {
                case AnalysisMethodEnum.StandardNewtonRaphson:
                case AnalysisMethodEnum.XPost_Static:
                    newEquiSolnAlgo = new NewtonRaphson();
                    break;
                case AnalysisMethodEnum.Donors_Non_Seismic:
                case AnalysisMethodEnum.Donors_Seismic:
                case AnalysisMethodEnum.Limit_Analysis_Adaptive_From_Top_SF:
                case AnalysisMethodEnum.XPost_Roof_Collapse:
                case AnalysisMethodEnum.Limit_Analysis_Fixed_SF:
                case AnalysisMethodEnum.Limit_Analysis_Forced_Roof_SF:
                case AnalysisMethodEnum.Arc_Length_control:
                    newEquiSolnAlgo = new NewtonLineSearch();
                    newEquiSolnAlgo.theLineSearch = LineSearch.LineSearch.NewLineSearch(an);
                    break;
            }

            newEquiSolnAlgo.theIntegrator = TransientIntegrator.NewTransientIntegrator(an, Combination);

            if (newEquiSolnAlgo != null)
            {
                switch (an.BradeviaConvergenceCriteria)
                {
                    case ConvegenceCriteriaEnum.ForceMoment:
                        newEquiSolnAlgo.theTest = new CTestNormUnbalance(an.ConvergenceTolerance, an.MaxIterations, an.maxU, 2, true);
                        break;
                    case ConvegenceCriteriaEnum.DispRotation:
                        newEquiSolnAlgo.theTest = new CTestNormDispIncr(an.ConvergenceTolerance, an.MaxIterations, an.maxU, 2);
                        break;
                    case ConvegenceCriteriaEnum.Work:
                        newEquiSolnAlgo.theTest = new CTestEnergyIncr(an.ConvergenceTolerance, an.MaxIterations, an.maxU);
                        break;
                }
            }

            return newEquiSolnAlgo;
        }

        /// <summary>
        /// Default that runs no iterations and returns 0; subclasses override it. alfa is passed by
        /// value, so zeroing it here does not reach the caller.
        /// </summary>
        internal virtual int solveCurrentStep(Program p, LinearSystem LS, ref ModelLibrary.Collections Collections, Analysis an, int Combination, int step, double alfa)
        {
            alfa = 0;
            return 0;
        }

        /// <summary>
        /// Default stub that ignores the argument and returns 0; the factories assign theTest
        /// directly.
        /// </summary>
        internal virtual int setConvergenceTest(ConvergenceTest.ConvergenceTest theNewTest)
        {
            return 0;
        }

        /// <summary>
        /// Returns null even when theTest is set; the theTest property gives the actual instance.
        /// </summary>
        internal virtual ConvergenceTest.ConvergenceTest getConvergenceTest()
        {
            return null;
        }
    }
}
