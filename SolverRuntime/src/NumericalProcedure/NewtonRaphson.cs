/*
 * Runs the Newton iterations for one load step: solve the linear system, let the integrator update
 * the state, rebuild the residual and ask the convergence test, repeating while the test returns
 * -1. For the standard Newton and standard line search methods the stiffness is refactorized each
 * iteration unless alfa is zero. NaN residuals, a singular matrix, a failed integrator update or a
 * stop request end the loop with a negative code. After the loop some codes are written to the log
 * in a framed block, and the code is returned.
 */
using System;
using MatrixManager;
using UtilityLibrary.Tipi;
using SolverRuntime.Integrator;
using ModelLibrary;

using Objects;
using Objects.Analyses;
using EventLoggerAndDebug;



namespace SolverRuntime.NumericalProcedure
{
	internal class NewtonRaphson : EquiSolnAlgo
	{

        internal override int solveCurrentStep(Program p, LinearSystem LS, ref Collections Collections, Analysis an,int Combination,int step, double alfa)
        {
            // Builds the residual for the current state before the first iteration.
            theIntegrator.formUnbalance(p, Collections, an);

            // update graph
            p.NewGraphError(an.GetName(Collections.LoadCombinations, Combination), 0d, 1d);

            theTest.start();

            // do iterations until convergence or max number of iterations done
            double error1 = 1.0;
            // iter is a double because it feeds the error graph and the progress ratio directly.
            double iter = 0.0;
            // -1 means keep iterating; any other value from the test, the integrator or a stop
            // request ends the loop.
            int ok = -1;
            do
            {
                iter++;

                // check if need to update stiffness
                if (an.Method == AnalysisMethodEnum.StandardNewtonRaphson ||
                    an.Method == AnalysisMethodEnum.StandardBisectionLineSearch ||
                    an.Method == AnalysisMethodEnum.StandardBisectionLineSearch ||
                    an.Method == AnalysisMethodEnum.StandardRegulaFalsiLineSearch ||
                    an.Method == AnalysisMethodEnum.StandardSecantLineSearch)
                {
                    // With alfa zero the previous factorization is reused; UpdateK receives alfa
                    // by reference and may change it for later iterations.
                    if (alfa != 0d)
                        theIntegrator.UpdateK(p, Collections, ref alfa, false);
                        
                }

                //check if K is singular
                if (p.IndexFactK != 0)
                {
                    // A singular matrix returns straight away, skipping the reports after the
                    // loop.
                    ok = -3;
                    p.LogAnalysisEvent_RaiseEvent("Stiffness Matrix is singular! Step = " + step.ToString() +", Iteration = " + theTest.CurrentIter.ToString());
                    return ok;
                }

                //do the solve
                
                LS.Solve();

                // update
                int resUpdate = theIntegrator.Update(Collections, p, an);
                // A negative code from Update, for example -10 from ArcLength1, leaves the loop;
                // codes of -10 or less are reported below with the integrator's error messages.
                if (resUpdate < 0)
                {
                    ok = resUpdate;
                    break;
                }

                // form residual and test convergence
                theIntegrator.formUnbalance(p, Collections, an);

                // test the unbalance forces
                ok = theTest.test(p, Collections,LS);
                double error = theTest.getError();

                // Every residual entry that is NaN is reported with the elements that affect that
                // DOF, numbered from 1.
                if (double.IsNaN(error))
                {
                    p.LogAnalysisEvent_RaiseEvent("############################################");
                    p.LogAnalysisEvent_RaiseEvent("NaN values in residual force vector! At step = " + step.ToString() + ", Iteration = " + theTest.CurrentIter.ToString());
                    p.LogAnalysisEvent_RaiseEvent("Please check the following elements:");
                    for (int i = 0; i < LS.N; i++)
                    {
                        if (double.IsNaN(LS.b[i]))
                        {
                            foreach (ComputationalElement elem in ModelManager.AffElements[i])
                            {
                                p.LogAnalysisEvent_RaiseEvent(string.Format("NaN at DOF {0}: {1} ({2})", i + 1, elem.TypeElem, elem.Name));
                            }
                        }    
                    }
                    p.LogAnalysisEvent_RaiseEvent("############################################");
                    return -4;
                }

                // update graph
                p.NewGraphError(an.GetName(Collections.LoadCombinations, Combination), iter, error);

                // calculate delta l/lmax for progress bar ( assumo delta_U = 1)
                double deltaError = error - error1;
                // Extrapolates linearly to the iteration where the error would reach the
                // tolerance: with error1 = 1.0, error = 0.1 at iter 1 and tolerance 0.001, lmax =
                // 1 + (0.001 - 0.1) / -0.9 = 1.11; if the error grows, lmax stays at iter.
                double lmax = Math.Max(iter, iter + (an.ConvergenceTolerance - error) / deltaError);
                double prog = (iter / lmax) * 100.0;
                // The bar stops at 90 percent while iterating, even when the estimate gives more.
                if (prog > 90.0)
                    prog = 90.0;

                p.ProgressAnalysisEvent_RaiseEvent(prog);

                // Kept so the next iteration can measure how much the error changed.
                error1 = error;
                // A stop request overwrites the test result, even one from an iteration that
                // converged.
                if (p.toStop)
                    ok = -4;

            } while (ok == -1);


            // -2 from the convergence test is reported as running out of iterations.
            if (ok == -2)
            {
                p.LogAnalysisEvent_RaiseEvent(" ");
                p.LogAnalysisEvent_RaiseEvent("################ CONVERGENCE FAILED ################");
                p.LogAnalysisEvent_RaiseEvent("Convergence failed, max number of iterations reached!");
                p.LogAnalysisEvent_RaiseEvent(String.Format("Step={0}, Iterations={1}, Error={2}, Toll={3}", step, theTest.CurrentIter, theTest.getError(), theTest.getToll()));
                p.LogAnalysisEvent_RaiseEvent("################ CONVERGENCE FAILED ################");
                p.LogAnalysisEvent_RaiseEvent(" ");
            }
            else if (ok == -3)
            {
                // A -3 coming from the convergence test is reported as the maximum displacement
                // being reached, naming the element stored in ElemMaxUKey and ElemMaxUType.
                Element e = Collections.TryGetElement(p.ElemMaxUKey, p.ElemMaxUType);
                p.LogAnalysisEvent_RaiseEvent(" ");
                p.LogAnalysisEvent_RaiseEvent("############# Max displacement reached #################");
                p.LogAnalysisEvent_RaiseEvent(String.Format("Max displacement reached in {0}, Name={1}", e.TypeElem, e.Name));
                p.LogAnalysisEvent_RaiseEvent(String.Format("Step={0}, Iterations={1}, Error={2}, Toll={3}", step, theTest.CurrentIter, theTest.getError(), theTest.getToll()));
                p.LogAnalysisEvent_RaiseEvent("############# Max displacement reached #################");
                p.LogAnalysisEvent_RaiseEvent(" ");
            }
            else if (ok <= -10)
            {
                p.LogAnalysisEvent_RaiseEvent(" ");
                p.LogAnalysisEvent_RaiseEvent("############# CONVERGENCE FAILED #############");
                foreach (string mess in theIntegrator.Error)
                    p.LogAnalysisEvent_RaiseEvent(mess);
                p.LogAnalysisEvent_RaiseEvent(String.Format("Step={0}, Iterations={1}, Error={2}, Toll={3}", step, theTest.CurrentIter, theTest.getError(), theTest.getToll()));
                p.LogAnalysisEvent_RaiseEvent("############# CONVERGENCE FAILED #############");
                p.LogAnalysisEvent_RaiseEvent(" ");
            }

            // Callers get -1 never; any other code, including codes 0 and above from the test, is
            // returned as it stands.
            return ok;
        }
        
	}
}
