/*
 * Picks and configures the line search used by the nonlinear solvers and serves as the base class
 * for the four search variants. NewLineSearch maps the analysis method to a subclass and copies
 * the search limits from the analysis into it. The base newStep and search do nothing and return
 * 0, so a plain LineSearch instance leaves the linear system untouched.
 */
using ModelLibrary;
using Objects.Analyses;
using MatrixManager;
using SolverRuntime.Integrator;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;

namespace SolverRuntime.LineSearch
{
    internal class LineSearch
    {
        #region -------------LineSearch Method and params------------------

        /// <summary>
        /// The standard method and its arc-length counterpart share one search class; any other
        /// analysis method gives null, so callers must treat null as running without a line search.
        /// </summary>
        internal static LineSearch NewLineSearch(Analysis an)
        {
            LineSearch method = null;
            switch (an.Method)
            {
                case AnalysisMethodEnum.StandardSecantLineSearch:
                case AnalysisMethodEnum.ArcLengthWithLineSearchSecantNewton:
                    method = new SecantLineSearch();
                    break;
                case AnalysisMethodEnum.StandardRegulaFalsiLineSearch:
                case AnalysisMethodEnum.ArcLengthWithLineSearchRegulaFalsi:
                    method = new RegulaFalsiLineSearch();
                    break;
                case AnalysisMethodEnum.StandardBisectionLineSearch:
                case AnalysisMethodEnum.ArcLengthWithLineSearchBisection:
                    method = new BisectionLineSearch();
                    break;
                case AnalysisMethodEnum.StandardInitialInterpolatedLineSearch:
                case AnalysisMethodEnum.ArcLengthWithLineSearchInitialInterpolated:
                    method = new InitialInterpolatedSearch();
                    break;
                default:
                    method = null;
                    break;
            }

            if(method != null)
            {
                // Values from the analysis replace the field defaults below; printFlag 0 turns on
                // the subclasses' progress messages, which they emit at most once every two
                // seconds.
                method.tolerance = an.LineSearchTolerance;
                method.maxEta= an.LineSearchMaxEta;
                method.minEta = an.LineSearchMinEta;
                method.maxIter= an.LineSearchMaxIterations;
                method.printFlag = 0;
            }
            


            return method;
        }


        /// <summary>
        /// These defaults hold only for instances not built through NewLineSearch. Subclasses
        /// compare tolerance with the ratio |s/s0| of projected residuals and clamp eta to the
        /// range minEta to maxEta.
        /// </summary>
        internal double tolerance = 0.8;
        internal int maxIter = 100;
        internal double minEta = 0.1;
        internal double maxEta = 10.0;
        internal int printFlag = 1;
        #endregion

        #region virtual methods
        /// <summary>
        /// Subclasses override this to record the current solution increment of the linear system
        /// before a search.
        /// </summary>
        virtual internal int newStep(Program p)
        {
            return 0;
        }

        /// <summary>
        /// Returning 0 without touching the linear system means the full Newton increment is kept.
        /// </summary>
        virtual internal int search(Collections collections, Program p, IncrementalIntegrator theIntegrator, Analysis an, double s0, double s1)
        {
            return 0;
        }
        #endregion
    }
}
