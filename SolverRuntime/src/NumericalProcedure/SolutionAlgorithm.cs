/*
 * Declares an internal class whose only member is an empty public parameterless constructor; it
 * holds no state and defines no behavior.
 */
using MatrixManager;
using ModelLibrary;

using Objects.Analyses;
using SolverRuntime.LineSearch;
using SolverRuntime.Integrator;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using UtilityLibrary;
using ModelManagement;

namespace SolverRuntime.NumericalProcedure
{
	internal class SolutionAlgorithm
	{

        #region -------------Constructors-----------------

        public SolutionAlgorithm()
        {
        }

        #endregion
        
	}
}
