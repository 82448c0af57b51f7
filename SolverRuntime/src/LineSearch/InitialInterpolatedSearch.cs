using System;
using ModelLibrary;
using Objects.Analyses;
using MatrixManager;
using SolverRuntime.Integrator;
using EventLoggerAndDebug;

namespace SolverRuntime.LineSearch
{
	/// <summary>
	/// Line search that rescales eta by s0/(s0 - s) from the latest projection, always
	/// interpolating from the initial point.
	/// </summary>
	internal class InitialInterpolatedSearch : LineSearch
	{
        private Vector dU;
        private Vector ResidI;
        private Vector x;

        #region -------------LineSearch methods-----------------
        /// <summary>
        /// Overrides the base method, so calls through a LineSearch reference reach this version.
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

        /// <summary>
        /// Also overrides the base search; through a LineSearch reference this body runs.
        /// </summary>
        internal override int search(Collections collections, Program p, IncrementalIntegrator theIntegrator, Analysis an, double s0, double s1)
        {
            // Input parameters:
            // collections, p, theIntegrator

            // Parameters defining the associated dU, residual (s) and eta:
            // s0, s1 
            double s = s1;

            double r = 0.0;
            // With s0 = 0 the ratio stays 0 and the search returns immediately.
            if (s0 != 0)
                r = Math.Abs(s / s0);

            if (r <= tolerance)
                return 0;

            // initialse variables
            double eta_1 = 1.0;
            double eta = 1.0;
            double r1 = r;

            dU = p.LS.GetX();

            // print
            int j = 0;
            DateTime startTime = DateTime.Now;


            // startTime was just set, so this initial message never fires.
            if (printFlag == 0)
            {
                DateTime currentTime = DateTime.Now;
                if ((currentTime - startTime).TotalSeconds > 2)
                {
                    startTime = currentTime;
                    p.LogAnalysisEvent_RaiseEvent("InitialInterpolated Line Search (initial) iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + ", Ratio |sj/s0|=" + r1.ToString());

                }
            }


            // loop until convergence or maxNum of iterations
            bool secantCnvg = false;

            // loop
            while (r1 > tolerance && j < maxIter && !secantCnvg)
            {
                // increment counter
                j += 1;

                // set new eta=
                eta *= s0 / (s0 - s);

                // update eta if necessary
                if (eta > maxEta)
                    eta = maxEta;

                // A ratio worse than the full step resets eta to 1 before the minEta clamp.
                if (r1 > r)
                    eta = 1.0;

                if (eta < minEta)
                    eta = minEta;

              
                // update U
                x = dU;
                // Increment only; eta_1 tracks the eta already applied.
                x *= eta - eta_1;
                p.LS.SetX(x);

                
                // form residual
                int resUpdate = theIntegrator.Update(collections, p, an);
                if (resUpdate < 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("WARNING InitialInterpolatedLineSearch::search() - the Integrator failed in update()");
                    return resUpdate;
                }
                theIntegrator.formUnbalance(p, collections, an);

                if (ResidI == null)
                    ResidI = new Vector(p.LS.N);

                ResidI = p.LS.GetB();

                // check convergence tolerance
                s = dU ^ ResidI;
                r1 = Math.Abs(s / s0);

                // see if we r at the same eta or last
                if (eta == eta_1)
                    secantCnvg = true;
                else
                    eta_1 = eta;

                //print
                if (printFlag == 0)
                {
                    DateTime currentTime = DateTime.Now;
                    if ((currentTime - startTime).TotalSeconds > 2)
                    {
                        startTime = currentTime;
                        p.LogAnalysisEvent_RaiseEvent("InitialInterpolated Line Search, iteration j=" + j.ToString() + ", eta(j)=" + eta.ToString() + ", Ratio |sj/s0|=" + r1.ToString());

                    }
                }

                // print maxIter if need be
                if (j == maxIter && !secantCnvg)
                    p.LogAnalysisEvent_RaiseEvent(String.Format("WARNING InitialInterpolated::search() - too much iterations reached (iterations={0})", maxIter));
                
            }

            // set the results
            x = dU;
            // The final LS.X is the total eta·dU.
            x *= eta;


            p.LS.SetX(x);

            return 0;
        }

        #endregion
    }
}
