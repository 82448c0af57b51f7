using System;
using ModelLibrary;
using Objects.Analyses;
using MatrixManager;
using SolverRuntime.Integrator;
using EventLoggerAndDebug;

namespace SolverRuntime.LineSearch
{
	/// <summary>
	/// Secant line search: eta is extrapolated from the last two (eta, s) pairs, not kept
	/// bracketed.
	/// </summary>
	internal class SecantLineSearch : LineSearch
	{
        private Vector dU;
        private Vector ResidJ;
        private Vector x;

        #region -------------LineSearch methods-----------------
        /// <summary>
        /// Captures this iteration's correction dU; x is reallocated only on a size change.
        /// </summary>
        internal override int newStep(Program p)
        {

            if (dU == null)
                dU = new Vector(p.LS.N);

            dU = p.LS.GetX();

            if (x == null)
            {
                x = new Vector(p.LS.N);
                x.CopyFrom(dU);
            }
            if (x.sz != dU.sz)
            {
                x = new Vector(p.LS.N);
                x.CopyFrom(dU);
            }

            return 0;
        }

        internal override int search(Collections collections, Program p, IncrementalIntegrator theIntegrator, Analysis an, double s0, double s1)
        {
            // Input parameters:
            // collections, p, theIntegrator

            // Parameters defining the associated dU, residual (s) and eta:
            // s0, s1 


            double r = 0.0;

            // With s0 = 0 the ratio stays 0 and the search returns immediately.
            if (s0 != 0)
                r = Math.Abs(s1 / s0);

            if (r <= tolerance)
                return 0;


            // check scase where simp newton and no lineSearch
            if (s1 == s0)
                return 0;

            // printLS flag
            bool printLS = false;

            // initialise variables
            double eta = 1.0;
            double eta_2 = 1.0;

            // assume outside the loop that all 0's from last step are gone
            double s1_rif = 0.0;
            double s = s1;
            double s_1 = s0;


            double r1 = r;

            // we have a dU at this stage
            DateTime startTime = DateTime.Now;
            dU = p.LS.GetX();


            // print
            int printFlag = this.printFlag;

            // loop until convergence or maxSteps
            int j = 0;
            bool secantCnvg = false;



            // loop
            while (r1 > tolerance && j < maxIter && !secantCnvg)
            {

                // increment counter
                j = j + 1;

                // set new eta
                eta = eta_2 - s * (s1_rif - eta_2) / (s_1 - s);

                // update eta if necessary

                if (eta > maxEta)
                    eta = maxEta;

                // Falls back to the full step when the residual grew, then minEta still applies.
                if (r1 > r)
                    eta = 1.0;

                if (eta < minEta)
                    eta = minEta;


                // update U
                x = dU;
                // eta_2 is the eta already applied, so only the difference is added.
                x *= eta - eta_2;
                p.LS.SetX(x);


                // form residual
                int resUpdate = theIntegrator.Update(collections, p, an);
                if (resUpdate < 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("WARNING SecantLineSearch::search() - the Integrator failed in update()");
                    return resUpdate;
                }
                theIntegrator.formUnbalance(p, collections, an);

                if (ResidJ == null)
                    ResidJ = new Vector(p.LS.N);

                ResidJ = p.LS.GetB();

                // Computed into a temporary so s still holds the previous value for the shift
                // below.
                double newS = dU ^ ResidJ;
                // check convergence tolerance
                r1 = Math.Abs(newS / s0);




                // check for ok j=1 and etaf
                if (eta_2 == eta)
                    secantCnvg = true;

                // update etas
                s1_rif = eta_2;
                eta_2 = eta;



                // Shift the pair: the previous point becomes the older secant point.
                s_1 = s;
                s = newS;


                //  check for zero slope
                if (s_1 == s)
                    secantCnvg = true;

                // print stuff
                if (printFlag == 0)
                {
                    DateTime currentTime = DateTime.Now;
                    if ((currentTime - startTime).TotalSeconds > 2)
                    {
                        startTime = currentTime;
                        p.LogAnalysisEvent_RaiseEvent("SecantLineSearch, iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + ", Ratio |sj/s0|=" + r1.ToString());

                        printLS = true;
                    }
                }

            }//end of loop 1

            if (printLS)
                p.LogAnalysisEvent_RaiseEvent("SecantLineSearch, iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + ", Ratio |sj/s0|=" + r1.ToString());

            // print warning message if j equals maxIter
            if (j == maxIter && !secantCnvg)
            {
                p.LogAnalysisEvent_RaiseEvent(String.Format("WARNING SecantLineSearch::search() - too much iterations reached (iterations={0})", maxIter));
            }

            // set the results
            x = dU;
            x *= eta;

            // The final LS.X is the total eta·dU.
            p.LS.SetX(x);
            return 0;

        }

        #endregion
    }
}
