/*
 * Decides after each equilibrium iteration whether a nonlinear solve has converged, using half the
 * absolute value of the linear system's GetXperB result compared with a fixed tolerance. start
 * sets the counter to 1, test is then called once per iteration and returns a status code, and the
 * getters report the counter, the limit and the last measured value. The counter, iteration limit
 * and MaxU limit are kept in the ConvergenceTest base class.
 */
using System;
using UtilityLibrary;
using ModelLibrary;
using MatrixManager;

namespace SolverRuntime.ConvergenceTest
{
    class CTestEnergyIncr : ConvergenceTest
    {
        double tol;
        double product;
        /// <summary>
        /// Constant 0.5 from both constructors; getCopy also builds through a constructor, so
        /// copies keep it.
        /// </summary>
        double factor;

        internal CTestEnergyIncr()
        {
            init(0, 0, 0d, 0.5);
        }


        internal CTestEnergyIncr(double _tol, int _maxNumIter, double _maxU)
        {
            double Factor = 0.5;
            init(_tol, _maxNumIter, _maxU, Factor);
        }

        private void init(double tol, int maxNumIter, double _maxU, double Factor)
        {
            this.tol = tol;
            MaxU = _maxU;
            MaxNumIter = maxNumIter;
            CurrentIter = 0;
            factor = Factor;
            ConvegenceCriteria = UtilityLibrary.Tipi.ConvegenceCriteriaEnum.Work;
        }

        /// <summary>
        /// The copy keeps tol and MaxU, takes its iteration limit from the argument and starts with
        /// CurrentIter at 0.
        /// </summary>
        internal override ConvergenceTest getCopy(int iterations)
        {
            CTestEnergyIncr copy = new CTestEnergyIncr(tol, iterations, MaxU);
            return copy;
        }

        internal void setTolerance(double newTol)
        {
            tol = newTol;
        }

        internal override int test(Program p,Collections Collections,LinearSystem LS)
        {
            ModelManager.FindMaxU(p, Collections);
            product = Math.Abs(LS.GetXperB()) * factor;


            // Checks run in a fixed order: convergence wins over the iteration limit, which wins
            // over the MaxU limit. Example: tol 1e-6 and GetXperB -4e-6 give product 2e-6; with
            // CurrentIter and MaxNumIter both 10 the result is -2 and CurrentIter becomes 11.
            if (product <= tol)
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
                // The MaxU branch returns -3 without advancing the counter.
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
            // Converting to double avoids integer division; a MaxNumIter of 0, as left by the
            // default constructor, gives infinity or NaN.
            double a = MaxNumIter;
            return CurrentIter / a;
        }

        internal override double getError()
        {
            return Math.Abs(product);
        }
        internal override double getToll()
        {
            return tol;
        }
    }
}
