/*
 * Checks convergence on the norm of the linear system's b vector, as returned by GetbNorm, either
 * as an absolute value or relative to the first iteration's norm. _prev_norm is state shared by
 * start and test: start resets it to 1.0, and the first test call stores that iteration's norm in
 * it. Apart from the relative option, the return codes and counter handling match the other
 * convergence tests.
 */
using System;
using UtilityLibrary;
using ModelLibrary;
using MatrixManager;

namespace SolverRuntime.ConvergenceTest
{
    class CTestNormUnbalance : ConvergenceTest
    {
        double _tol;
        double _norm;
        /// <summary>
        /// When false, test divides each norm by the norm measured on iteration 1.
        /// </summary>
        bool _absoluteApproach;
        /// <summary>
        /// Divisor for the relative mode; it stays 1.0 until iteration 1 stores its norm, so
        /// iteration 1 compares the raw norm.
        /// </summary>
        double _prev_norm=1.0;
        int _nType;

        internal CTestNormUnbalance()
        {
            init(0, 0, 0, 2,true);
        }


        internal CTestNormUnbalance(double tol, int maxNumIter, double maxU,int normType=2,bool absoluteApproach=true)
        {
            init(tol, maxNumIter,maxU,normType, absoluteApproach);
        }

        private void init(double tol, int maxNumIter,double maxU,int normType,bool absoluteApproach)
        {
            _absoluteApproach = absoluteApproach;
            _tol = tol;
            MaxU = maxU;
            MaxNumIter = maxNumIter;
            CurrentIter = 0;
            _nType = normType;
            ConvegenceCriteria = UtilityLibrary.Tipi.ConvegenceCriteriaEnum.ForceMoment;
        }
        internal override ConvergenceTest getCopy(int iterations)
        {
            CTestNormUnbalance copy = new CTestNormUnbalance(_tol, iterations, MaxU, _nType, _absoluteApproach);
            return copy;
        }

        internal void setTolerance(double newTol)
        {
            _tol = newTol;
        }

        internal override int test(Program p,Collections Collections,LinearSystem LS)
        {
            ModelManager.FindMaxU(p, Collections);
            _norm = LS.GetbNorm(_nType);

            if (!_absoluteApproach)
            {

                // Example: after start, iteration 1 with norm 200 compares 200 against tol and
                // stores 200; iteration 3 with norm 0.5 then compares 0.0025. The division runs
                // before the store, so iteration 1 divides by 1.0.
                double nKm = _norm;
                _norm = nKm / _prev_norm;

                // Without a prior start, CurrentIter is 0 here and the divisor stays 1.0.
                if (CurrentIter == 1)
                {
                    _prev_norm = nKm;
                }

            }

            if (_norm <= _tol)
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
            CurrentIter = 1;
            // Resetting the divisor lets one instance be reused for another step without dividing
            // by the previous step's first norm.
            _prev_norm = 1.0;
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
        /// In relative mode this is the ratio, not the raw norm.
        /// </summary>
        internal override double getError()
        {
            return Math.Abs(_norm);
        }
        internal override double getToll()
        {
            return _tol;
        }
    }
}
