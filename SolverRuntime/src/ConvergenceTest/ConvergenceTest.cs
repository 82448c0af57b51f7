/*
 * Base type for the iteration convergence checks used during nonlinear solves. It holds the shared
 * state: an iteration limit, a running iteration counter, a MaxU limit and a tag naming the
 * quantity checked. Subclasses set all of these in their init and override the virtual methods.
 * The defaults return 0 or null, so a subclass that skips an override reports zeros.
 */
using ModelLibrary;
using UtilityLibrary;
using MatrixManager;

namespace SolverRuntime.ConvergenceTest
{
    abstract class ConvergenceTest
    {
        /// <summary>
        /// Limit that the subclasses' test compares against p.MaxU; reaching it ends iteration with
        /// -3.
        /// </summary>
        double _maxU;
        int _maxNumIter;
        int _currentIter;

        /// <summary>
        /// Set by each subclass to the criterion it measures.
        /// </summary>
        internal UtilityLibrary.Tipi.ConvegenceCriteriaEnum ConvegenceCriteria;


        #region Getter/Setter

        internal int MaxNumIter
        {
            get
            {
                return _maxNumIter;
            }
            set
            {
                _maxNumIter = value;
            }
        }

        internal double MaxU
        {
            get
            {
                return _maxU;
            }
            set
            {
                _maxU = value;
            }
        }
        internal int CurrentIter
        {
            get
            {
                return _currentIter;
            }
            set
            {
                _currentIter = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns null unless overridden; each subclass here overrides it to build a fresh
        /// instance with a new iteration limit.
        /// </summary>
        internal virtual ConvergenceTest getCopy(int iterations)
        {
            return null;
        }

        internal virtual int start()
        {
            return 0;
        }
        internal virtual int test()
        {
            return 0;
        }
        internal virtual int getNumTests()
        {
            return 0;
        }
        internal virtual int getMaxNumTests()
        {
            return 0;
        }

        internal virtual double getRatioNumToMax()
        {
            return 0;
        }

        /// <summary>
        /// The overload that the subclasses here implement; the parameterless test above keeps its
        /// default.
        /// </summary>
        internal virtual int test(Program p, Collections Collections,LinearSystem LS)
        {
            return 0;
        }

        internal virtual double getError()
        {
            return 0;
        }

        internal virtual double getToll()
        {
            return 0;
        }
    }
}
