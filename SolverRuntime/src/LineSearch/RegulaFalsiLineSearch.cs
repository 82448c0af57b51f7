/*
 * Scales a Newton increment dU by a factor eta chosen by regula falsi, so that the projected
 * residual s = dU · R moves towards zero. Each trial writes dU * (eta - eta_last) into the linear
 * system, so the integrator's Update applies only the difference from the last trial;
 * formUnbalance then rebuilds the residual, read back from B. The bracket is held as (eta2, s_1)
 * and (s_rif_1, s_2), and one end is replaced after each trial depending on the sign of the new
 * residual. At the end the system's X is set to dU * eta.
 */
using System;
using ModelLibrary;
using Objects.Analyses;
using MatrixManager;
using SolverRuntime.Integrator;
using EventLoggerAndDebug;

namespace SolverRuntime.LineSearch
{
	internal class RegulaFalsiLineSearch : LineSearch
	{
        private Vector dU;
        private Vector x;
        private Vector ResidJ;

        #region -------------LineSearch methods--------------

        /// <summary>
        /// dU is replaced by the system's current X; x is reallocated and refilled only when
        /// missing or when its size differs from dU.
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
            // With s0 equal to zero r stays 0, so for any non-negative tolerance the search
            // returns at once.
            if (s0 != 0.0)
                r = Math.Abs(s1 / s0);

            // The residual ratio is already small enough: for s0 = -10 and s1 = -5, r = 0.5 is
            // within the default 0.8 and the full step is kept.
            if (r <= tolerance)
                return 0;

            // Equal residuals would make the interpolation denominator zero.
            if (s1 == s0)
                return 0;

            // check if stopPrint
            bool printLS = false;
            double eta = 1.0;
            double s = s1;
            double eta2 = 1.0;
            // s_rif_1 is the eta of the other bracket end, starting at 0 where the residual is s0,
            // against eta2 = 1 with residual s1.
            double s_rif_1 = 0.0;
            double s_1 = s1;
            double s_2 = s0;
            double r1 = r;
            DateTime startTime = DateTime.Now;
            double eta_last = 1.0;


            // dU is the full Newton increment present in X when the search starts.
            dU = p.LS.GetX();


            int printFlag = this.printFlag;

            bool secantCnvg = false;

            // Phase 1 - Iterate using secant to get deltaU(i+1) --------------- 
            int j = 0;
            while (r1 > tolerance && j < maxIter && !secantCnvg)
            {
                // increment iteration counter
                j += 1;

                // Root of the line through (eta2, s_1) and (s_rif_1, s_2): with s0 = -10 at eta 0
                // and s1 = 5 at eta 1, eta = 1 - 5 * (0 - 1) / (-10 - 5) = 0.667.
                eta = eta2 - s_1 * (s_rif_1 - eta2) / (s_2 - s_1);

                // update eta and set limits
                if (eta > maxEta)
                    eta = maxEta;

                // If the residual ratio has grown past its starting value, the step falls back to
                // eta 1; this is applied after the maxEta clamp and before the minEta clamp.
                if (r1 > r)
                    eta = 1.0;

                if (eta < minEta)
                    eta = minEta;

                // set displacements for new eta
                x = dU;
                // Earlier trials have already applied dU * eta_last, so only the difference goes
                // in: from eta_last 1 to eta 0.667 the system gets -0.333 * dU.
                x *= eta - eta_last;

                p.LS.SetX(x);

               
                // form residual
                int resUpdate = theIntegrator.Update(collections, p, an);
                // A negative code from Update, such as -10 from ArcLength1 for a zero denominator,
                // ends the search and is passed up unchanged.
                if (resUpdate < 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("WARNING RegulaFalsiLineSearch::search() - the Integrator failed in update()");
                    return resUpdate;
                }
                theIntegrator.formUnbalance(p, collections, an);

                if (ResidJ == null)
                    ResidJ = new Vector(p.LS.N);

                // formUnbalance leaves the new residual in the system's B.
                ResidJ = p.LS.GetB();

                // check convergence tolerance
                s = (dU ^ ResidJ);
                r1 = Math.Abs(s / s0);

                // check etaf (this is for checking if we got same eta from previuos solution)
                if (eta_last == eta)
                    secantCnvg = true;


                //maxeta and mineta update
                eta_last = eta;


                // A sign change against s_1 makes this trial the new s_rif_1 end; a zero product
                // means an exact root; otherwise the trial replaces the eta2 end.
                if (s * s_1 < 0)
                {

                    s_rif_1 = eta;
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

                // Equal residuals at both ends would divide by zero in the next interpolation, so
                // the loop stops.
                if (s_2 == s_1)
                    secantCnvg = true;


                // print stuff
                if (printFlag == 0)
                {
                    DateTime currentTime = DateTime.Now;
                    // Progress is logged at most once every two seconds; printLS then forces one
                    // closing message after the loop.
                    if ((currentTime - startTime).TotalSeconds > 2)
                    {
                        startTime = currentTime;
                        p.LogAnalysisEvent_RaiseEvent("RegulaFalsi Line Search, iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + " , Ratio |sj/s0|=" + r1.ToString());

                        printLS = true;
                    }
                }

                // check if j == maxiter
                if (j == maxIter && !secantCnvg)
                {
                    // The limit was reached without the convergence flag being set; the search
                    // still uses the last eta.
                    p.LogAnalysisEvent_RaiseEvent(String.Format("WARNING RegulaFalsiLineSearch::search() - too much iterations reached (iterations={0})", maxIter));
                }
                
            }

            if (printLS == true)
                p.LogAnalysisEvent_RaiseEvent("RegulaFalsi Line Search, iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + " , Ratio |sj/s0|=" + r1.ToString());

            // Final increment is the whole of dU * eta, not a difference from eta_last.
            x = dU;
            x *= eta;

            p.LS.SetX(x);
            return 0;

        }
        #endregion

    }
}
