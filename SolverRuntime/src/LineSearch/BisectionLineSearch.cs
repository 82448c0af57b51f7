using System;
using ModelLibrary;
using Objects.Analyses;
using MatrixManager;
using SolverRuntime.Integrator;
using EventLoggerAndDebug;

namespace SolverRuntime.LineSearch
{
	/// <summary>
	/// Line search that first doubles eta until the residual projection s = dU·R changes sign, then
	/// bisects inside that bracket.
	/// </summary>
	internal class BisectionLineSearch : LineSearch
	{

        private Vector dU;
        private Vector ResidJ;
        private Vector x;

        #region -------------LineSearch methods--------------
        /// <summary>
        /// Captures the Newton correction of the current iteration; the work vector x is
        /// reallocated only when the system size changes.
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

            // Small ratio means the full Newton step already reduced the projection enough.
            if (r <= tolerance)
                return 0;

            // Equal projections mean no line search is wanted, so the full step stays.
            if (s1 == s0)
                return 0;

            bool printLS = false;
            double eta = 1.0;
            double s = s1;
            double eta2 = 1.0;
            double eta_rif_1 = 0.0;
            double s_1 = s1;
            double s_2 = s0;
            double r1 = r;
            double eta_last = 1.0;

            // dU is the full correction; every trial below sets only the difference from the last
            // applied eta, because Update adds LS.X to the displacements.
            dU = p.LS.GetX();


            int printFlag = this.printFlag;
            DateTime startTime = DateTime.Now;


            int j = 0;

            // Phase 1: Obtain brackets on eta of solution
            while (s_1 * s_2 > 0 && eta2 < maxEta && j < maxIter)
            {

                //loop while sj-1 * sj-2 > 0 --------------------------

                //  increment iteration counter
                j += 1;

                // double eta
                eta2 *= 2.0;

                // set displacements for new eta
                x = dU;
                // Applies only the increment. Example: eta_last 1, eta2 2 adds 1·dU, bringing the
                // total to 2·dU.
                x *= eta2 - eta_last;

                p.LS.SetX(x);

                // form residual
                int resUpdate = theIntegrator.Update(collections, p, an);
                if (resUpdate < 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("WARNING BisectionLineSearch::search() - the Integrator failed in update()");
                    return resUpdate;
                }

                theIntegrator.formUnbalance(p, collections, an);

                if (ResidJ == null)
                    ResidJ = new Vector(p.LS.N);

                ResidJ = p.LS.GetB();

                //  check convergence tolerance
                s_1 = (dU ^ ResidJ);
                // Normalised by the original projection so the tolerance is relative to the first
                // residual.
                r1 = Math.Abs(s_1 / s0);

                if (r1 < tolerance)
                    return 0;

                // print stuff
                if (printFlag == 0)
                {
                    DateTime currentTime = DateTime.Now;
                    if ((currentTime - startTime).TotalSeconds > 2)
                    {
                        startTime = currentTime;
                        p.LogAnalysisEvent_RaiseEvent("BisectionLineSearch (bracketing) iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + ", Ratio |sj/s0|=" + r1.ToString());
                        printLS = true;
                    }
                }




                eta_last = eta2;

            }


            // set the result as oldEta if just doing regular newton
            if (s_1 * s_2 > 0)
            {
                // No sign change within maxEta or maxIter: the full Newton step is restored.
                x = dU;
                x *= 1.0 - eta_last;

                p.LS.SetX(x);

                // form residual
                theIntegrator.Update(collections, p, an);
                theIntegrator.formUnbalance(p, collections, an);
                return 0;
            }





            // Phase2 the bisection
            // set some variables
            bool secantCnvg = (r1 <= tolerance);


            // start the loop  1 -----------------------------
            j = 0;
            // secantCnvg is set when the bracket collapses or s hits zero exactly.
            while (r1 > tolerance && j < maxIter && !secantCnvg)
            {
                // increment iteration counter
                j += 1;

                // set new eta value
                eta = (eta2 + eta_rif_1) * 0.5;


                // set some variables if the previous thing fails
                if (r1 > r)
                    eta = 1.0;


                //set displacements for new eta
                x = dU;
                x *= eta - eta_last;


                p.LS.SetX(x);

                // form residual
                int resUpdate = theIntegrator.Update(collections, p, an);
                if (resUpdate < 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("WARNING BisectionLineSearch::search() - the Integrator failed in update()");
                    return resUpdate;
                }

                theIntegrator.formUnbalance(p, collections, an);

                ResidJ = p.LS.GetB();

                //  check convergence tolerance
                s = (dU ^ ResidJ);
                r1 = Math.Abs(s / s0);


                //maxeta and mineta update
                    eta_last = eta;



                // determine if a switch in brackets
                if (s * s_1 < 0)
                {

                    // min is old one
                    eta_rif_1 = eta;
                    s_2 = s;
                }
                else if (s * s_1 == 0)
                {
                    secantCnvg = true;
                }

                else
                {
                    eta2 = eta;
                    s_1 = s;
                }


                //  check for zero slope - this means we are done
                if (s_2 == s_1)
                    secantCnvg = true;



                if (printFlag == 0)
                {
                    DateTime currentTime = DateTime.Now;
                    if ((currentTime - startTime).TotalSeconds > 2)
                    {
                        startTime = currentTime;
                        p.LogAnalysisEvent_RaiseEvent("BisectionLineSearch, iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + ", Ratio |sj/s0|=" + r1.ToString());
                        printLS = true;
                    }
                }

            }//end of loop 1 ----------------------



            if (printLS)
                p.LogAnalysisEvent_RaiseEvent("BisectionLineSearch, iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + ", Ratio |sj/s0|=" + r1.ToString());


            // print warning message if j equals maxIter
            if (j == maxIter && !secantCnvg)
            {
                p.LogAnalysisEvent_RaiseEvent(String.Format("WARNING BisectionLineSearch::search() - too much iterations reached (Max iterations={0})", maxIter));
            }

            // set the results
            x = dU;
            // Here LS.X is set to the total eta·dU, not an increment, unlike during the trials.
            x *= eta;

            p.LS.SetX(x);


            return 0;
        }

        #endregion

    }
}
