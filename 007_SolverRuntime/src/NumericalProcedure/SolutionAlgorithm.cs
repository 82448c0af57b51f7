using MatrixManager;
using ModelLibrary;

using Objects.Analyses;
using LoadManagement;
using SolverRuntime.LineSearch;
using SolverRuntime.Integrator;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using UtilityLibrary;
using Common;
using ModelManagement;
using SolverRuntime.Test;

namespace SolverRuntime.NumericalProcedure
{
	/// <summary>
	/// Holds no state or behaviour; only its constructor is declared.
	/// </summary>
	internal class SolutionAlgorithm
	{

        #region -------------Constructors-----------------

        public SolutionAlgorithm()
        {
        }

        #endregion
        
	}
}
