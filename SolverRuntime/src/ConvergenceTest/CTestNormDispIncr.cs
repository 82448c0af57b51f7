/*
 * Judges convergence of an iterative solve by the norm of the linear system's x vector, as
 * returned by GetxNorm for the chosen norm type, against a tolerance. start sets the counter to 1,
 * test is called once per iteration and returns a status code, and the getters expose the counter,
 * the limit and the last norm. The counter and limits are kept in the ConvergenceTest base class.
 */
using System;
using UtilityLibrary;
using ModelLibrary;
using MatrixManager;

namespace SolverRuntime.ConvergenceTest
{
    class CTestNormDispIncr : ConvergenceTest
    {
        double tol;
        double norm;
        /// <summary>
        /// Norm type passed to GetxNorm; it defaults to 2, and getCopy carries it over.
        /// </summary>
        int nType;

        internal CTestNormDispIncr()
        {
            init(0, 0, 0d, 2);
        }


        internal CTestNormDispIncr(double _tol, int _maxNumIter, double maxU,int normType=2)
        {
            init(_tol, _maxNumIter, maxU, normType);
        }

        private void init(double _tol, int _maxNumIter, double maxU,int normType)
        {
            tol = _tol;
            MaxU = maxU;
            MaxNumIter = _maxNumIter;
            CurrentIter = 0;
            nType = normType;
            ConvegenceCriteria = UtilityLibrary.Tipi.ConvegenceCriteriaEnum.DispRotation;
        }
        internal override ConvergenceTest getCopy(int iterations)
        {
            CTestNormDispIncr copy = new CTestNormDispIncr(tol, iterations, MaxU,nType);
            return copy;
        }

        internal void setTolerance(double newTol)
        {
            tol = newTol;
        }

        /// <summary>
        /// Returns the iteration number on convergence, -2 once the limit is reached, -3 when
        /// p.MaxU reaches MaxU, else -1. Only -2 and -1 advance CurrentIter, so after a -3
        /// getNumTests still reports the iteration that stopped.
        /// </summary>
        internal override int test(Program p,Collections Collections,LinearSystem LS)
        {
            ModelManager.FindMaxU(p, Collections);

            norm = LS.GetxNorm(nType);

            // Example: tol 1e-4 and norm 3e-5 on iteration 2 return 2 even if 2 equals MaxNumIter,
            // because this check comes first.
            if (norm <= tol)
            {
                return CurrentIter;
            }
            else if (CurrentIter >= MaxNumIter)
            {
                CurrentIter++;
                return -2;
            }
            else if (p.MaxU >= MaxU)
            {
                return -3;
            }
            else
            {
                CurrentIter++;
                return -1;
            }
        }

        internal override int start()
        {
            // Counting from 1 makes the first test call report iteration 1 when it converges.
            CurrentIter = 1;
            return 0;
        }
        internal override int getNumTests()
        {
            return CurrentIter;
        }
        internal override int getMaxNumTests()
        {
            return MaxNumIter;
        }
        internal override double getRatioNumToMax()
        {
            double a = MaxNumIter;
            return CurrentIter / a;
        }

        /// <summary>
        /// Reports the norm from the latest test call, or 0 before any call.
        /// </summary>
        internal override double getError()
        {
            return Math.Abs(norm);
        }
        internal override double getToll()
        {
            return tol;
        }
    }
}
