/*
 * Solves one step by Newton iterations with a line search. The integrator forms the residual, the
 * linear system solves for a correction, the integrator applies it, and the line search scales the
 * move using the residual before and after the update. Each pass then asks the convergence test
 * for a status and keeps looping while that status is -1. It plots errors and an estimated
 * progress, stops early on a singular matrix, a NaN error or a stop request, and logs a block for
 * each failure code before returning it.
 */
using MatrixManager;
using Objects.Analyses;
using SolverRuntime.ConvergenceTest;
using System;
using UtilityLibrary;

namespace SolverRuntime.NumericalProcedure
{
    internal class NewtonLineSearch : EquiSolnAlgo
    {
        /// <summary>
        /// Residual read at the start of each iteration, before the update; it is paired with dx0
        /// to give UtRe0.
        /// </summary>
        private Vector Resid0;
        /// <summary>
        /// Correction returned by LS.Solve in the current iteration.
        /// </summary>
        private Vector dx0;
        /// <summary>
        /// Residual formed again after the update; it is paired with dx0 to give UtRe.
        /// </summary>
        private Vector Resid;

        /// <summary>
        /// Returns the last status: -3 when the matrix is singular, -4 for a NaN error or a stop
        /// request, negative codes from the integrator or line search, or whatever status other
        /// than -1 the test gives.
        /// </summary>
        internal override int solveCurrentStep(Program p, LinearSystem LS, ref ModelLibrary.Collections Collections, Analysis an, int Combination, int step, double alfa)
        {

            // set the initial values for this step
            theLineSearch.newStep(p);

            // start the test
            theTest.start();

            // form the residual
            theIntegrator.formUnbalance(p, Collections, an);


            // Starts the error plot for this combination with a point at iteration 0 and error 1.
            p.NewGraphError(an.GetName(Collections.LoadCombinations, Combination), 0, 1);

            int returnResult = -1; // Negative value means convergence not reached and keep iterating

            // i counts iterations as a double so it enters the progress ratio directly; e holds
            // the previous error and starts at 1.0.
            double i = 0;
            double eOld, eIter;
            double e = 1.0;
            do
            {

                i++; // Incremento Iterazione

                // copy Residual Load Vector for Line Search
                Resid0 = LS.GetB();


                // Only these four methods refresh the stiffness each iteration, and only while
                // alfa is nonzero; UpdateK may change alfa, and the changed value carries into
                // later iterations of this call.
                if ((an.Method == UtilityLibrary.Tipi.AnalysisMethodEnum.StandardNewtonRaphson ||
                   an.Method == UtilityLibrary.Tipi.AnalysisMethodEnum.Donors_Seismic ||
                   an.Method == UtilityLibrary.Tipi.AnalysisMethodEnum.Donors_Non_Seismic ||
                   an.Method == UtilityLibrary.Tipi.AnalysisMethodEnum.Limit_Analysis_Fixed_SF) && alfa != 0)
                {
                    theIntegrator.UpdateK(p, Collections, ref alfa, false);
                }


                // solve
                if (p.IndexFactK != 0)
                {
                    // A nonzero IndexFactK is reported as a singular matrix and ends the step at
                    // once, so the failure blocks below are skipped.
                    returnResult = -3;
                    p.LogAnalysisEvent_RaiseEvent("Stiffness Matrix is singular! Step = " + step.ToString() + ", Iteration = " + theTest.CurrentIter.ToString());

                    return returnResult;
                }

                LS.Solve();


                dx0 = LS.GetX();

                // Negated scalar product of the correction with the residual from before the
                // update; the line search compares it with UtRe, the same product after the
                // update.
                double UtRe0 = -(dx0 ^ Resid0);

                // compute and upDate the data


                int returnUpdate = theIntegrator.Update(Collections, p, an);
                // A negative integrator code ends the loop and falls through to the logging below,
                // where codes of -10 or less print the integrator's Error list.
                if (returnUpdate < 0)
                {
                    returnResult = returnUpdate;
                    break;
                }


                // test the convergence



                // form the residual
                theIntegrator.formUnbalance(p, Collections, an);
                Resid = LS.GetB();

                double UtRe = -(dx0 ^ Resid);

                // A negative line-search result also ends the loop; otherwise the convergence test
                // overwrites returnResult.
                returnResult = theLineSearch.search(Collections, p, theIntegrator, an, UtRe0, UtRe);
                if (returnResult < 0)
                {
                    break;
                }

                returnResult = theTest.test(p, Collections, LS);
                eIter = theTest.getError();

                // A NaN error returns -4 at once, after listing every DOF whose entry in LS.b is
                // NaN together with the elements that ModelManager.AffElements maps to it; DOFs
                // are printed one-based.
                if (double.IsNaN(eIter))
                {
                    // Convergence failed with NaN values
                    p.LogAnalysisEvent_RaiseEvent("############################################");
                    p.LogAnalysisEvent_RaiseEvent("NaN values in residual force vector! At step = " + step.ToString() + ", Iteration = " + theTest.CurrentIter.ToString());
                    p.LogAnalysisEvent_RaiseEvent("Please check the following elements:");

                    for (int indx = 0; indx < LS.N; indx++)
                    {
                        if (double.IsNaN(LS.b[indx]) == true)
                        {
                            foreach (Objects.ComputationalElement el in ModelManager.AffElements[indx])
                            {
                                p.LogAnalysisEvent_RaiseEvent($@"NaN at DOF {indx + 1}: {el.TypeElem} ({el.Name})");
                            }
                        }
                    }
                    p.LogAnalysisEvent_RaiseEvent("############################################");
                    return -4;
                }


                p.NewGraphError(an.GetName(Collections.LoadCombinations, Combination), i, eIter);

                // eOld is the change in error since the last pass, and the iterations still needed
                // are extrapolated linearly to the tolerance. Example: e=1.0, i=1, eIter=0.5 and
                // tolerance 0.001 give eOld=-0.5, numIterMax=1.998 and perc of about 50.
                eOld = eIter - e;
                double numIterMax = i + Math.Abs((an.ConvergenceTolerance - eIter) / eOld);
                double perc = i / numIterMax * 100;


                // Capped at 90 so the reported progress stays below completion until the loop
                // ends.
                if (perc > 90) { perc = 90; }
                p.ProgressAnalysisEvent_RaiseEvent(perc);
                e = eIter;

                // A stop request sets -4, which ends the loop after this iteration and is returned
                // without any log block.
                if (p.toStop) { returnResult = -4; }


            } while (returnResult == -1);

            // check convergence
            if (returnResult == -2)
            {
                p.LogAnalysisEvent_RaiseEvent(" ");
                p.LogAnalysisEvent_RaiseEvent("################ CONVERGENCE FAILED ################");
                p.LogAnalysisEvent_RaiseEvent("Convergence failed, max number of iterations reached!");
                p.LogAnalysisEvent_RaiseEvent(String.Format("Step={0}, Iterations={1}, Error={2}, Toll={3}", step, theTest.CurrentIter, theTest.getError(), theTest.getToll()));
                p.LogAnalysisEvent_RaiseEvent("################ CONVERGENCE FAILED ################");
                p.LogAnalysisEvent_RaiseEvent(" ");
            }
            else if (returnResult == -3)
            {
                // The singular-matrix case has already returned, so a -3 here comes from the
                // update, the line search or the test; the element named by p.ElemMaxUKey and
                // p.ElemMaxUType is reported.
                Objects.Element el = Collections.TryGetElement(p.ElemMaxUKey, p.ElemMaxUType);

                p.LogAnalysisEvent_RaiseEvent(" ");
                p.LogAnalysisEvent_RaiseEvent("############# Max displacement reached #################");
                p.LogAnalysisEvent_RaiseEvent(String.Format("Max displacement reached in {0}, Name={1}", el.TypeElem, el.Name));
                p.LogAnalysisEvent_RaiseEvent(String.Format("Step={0}, Iterations={1}, Error={2}, Toll={3}", step, theTest.CurrentIter, theTest.getError(), theTest.getToll()));
                p.LogAnalysisEvent_RaiseEvent("############# Max displacement reached #################");
                p.LogAnalysisEvent_RaiseEvent(" ");
            }
            else if (returnResult <= -10)
            {
                p.LogAnalysisEvent_RaiseEvent(" ");
                p.LogAnalysisEvent_RaiseEvent("############# CONVERGENCE FAILED #############");

                foreach (string item in theIntegrator.Error)
                {
                    p.LogAnalysisEvent_RaiseEvent(item);
                }

                p.LogAnalysisEvent_RaiseEvent(String.Format("Step={0}, Iterations={1}, Error={2}, Toll={3}", step, theTest.CurrentIter, theTest.getError(), theTest.getToll()));
                p.LogAnalysisEvent_RaiseEvent("############# CONVERGENCE FAILED #############");
                p.LogAnalysisEvent_RaiseEvent(" ");
            }

            return returnResult;
        }
    }
}
