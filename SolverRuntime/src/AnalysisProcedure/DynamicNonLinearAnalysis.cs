/*
 * Runs a step-by-step nonlinear dynamic analysis for one load combination and stores its results.
 * Stiffness, mass and the transient system are set up first, then an equation-solving algorithm
 * and its transient integrator are built, and the program's displacement and velocity vectors are
 * handed to the integrator. Each step calls NewStep and then solveCurrentStep. A failure code of
 * -2 with automatic step reduction enabled retries the step in smaller time increments; any other
 * failure ends the run. Accepted steps are committed, saved, plotted and, when external parameters
 * exist, written as control-point displacements to a spreadsheet. The finally block records the
 * last saved step and the completion state, then flushes the database.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading;

namespace SolverRuntime.AnalysisProcedure
{
    /// <summary>
    /// Holds no fields besides its two events; all analysis state lives in locals of Execute, in
    /// the program object and in the integrator.
    /// </summary>
    internal class DynamicNonLinearAnalysis
    {
        public delegate void LogAnalysisEventHandler(string Val);

        /// <summary>
        /// Only the messages in the finally block of Execute go through this event; all other
        /// logging uses the program's own log event.
        /// </summary>
        public event LogAnalysisEventHandler LogAnalysisEvent;
        /// <summary>
        /// Invokes the handlers only when at least one is subscribed, so raising with no listeners
        /// is a no-op.
        /// </summary>
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
                LogAnalysisEvent(Val);
        }

        public delegate void ProgressAnalysisEventHandler(double Val);

        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        /// <summary>
        /// The int argument is widened implicitly to the double the handler expects.
        /// </summary>
        internal void ProgressAnalysisEvent_RaiseEvent(int Val)
        {
            if (ProgressAnalysisEvent != null)
                ProgressAnalysisEvent(Val);
        }

        /// <summary>
        /// Execute the Nonlinear analysis
        /// </summary>
        internal void Execute(Program p, MatrixManager.LinearSystem LS, ref ModelLibrary.Collections _collections, Objects.Analyses.Analysis an, int Combination)
        {
            // Stiffness is assembled with alpha 0 before the mass matrix, the transient
            // initialization of the linear system and the pseudo vector. The first step later
            // reassembles it through the integrator with the chosen alpha.
            UpdateK(p, _collections, 0);
            ModelManager.ComputeM(p, _collections, true);
            LS.TransientInitialize();
            PseudoVectorDynamic(p, _collections);

            // Holds the solver's result code. A negative value means the step failed, and -2 is
            // the code that triggers automatic step reduction.
            double lastres;
            bool interrupted = false;
            // Set on a failed step or a thread abort. It stops the step loop and selects the
            // not-completed branch in finally.
            bool fineAnalisi = false;
            // Counts steps across all dynamic loads; it is never reset between loads and does not
            // advance during substeps.
            int step = 0;
            double alpha = 1.0;
            // The methods and integrators in this list run with alpha 0, all others with 1.0. The
            // value goes by ref into the integrator's UpdateK, so it can be changed there before
            // each solve.
            if (an.Method == UtilityLibrary.Tipi.AnalysisMethodEnum.CENTRAL_DIFFERENCE ||
                an.IntegrationMethod == UtilityLibrary.Tipi.IntegratorEnum.NewmarkMethod ||
                an.Method == UtilityLibrary.Tipi.AnalysisMethodEnum.GAMMA_METHOD ||
                an.IntegrationMethod == UtilityLibrary.Tipi.IntegratorEnum.WilsonMethod ||
                an.IntegrationMethod == UtilityLibrary.Tipi.IntegratorEnum.HHTmethod )
                    alpha = 0;

            // The integrator is obtained by casting the algorithm's integrator; the code after
            // this line relies on it being a TransientIntegrator.
            NumericalProcedure.EquiSolnAlgo theAlgorithm = NumericalProcedure.EquiSolnAlgo.NewEquiSolnAlgoDynamic(an, Combination);
            SolverRuntime.Integrator.TransientIntegrator theIntegrator = theAlgorithm.theIntegrator as SolverRuntime.Integrator.TransientIntegrator;
            theIntegrator.U = p.U;
            theIntegrator.V = p.V;

            // A separate vector of the same size that holds the last accepted displacement. It is
            // refreshed after every commit so a revert has a baseline.
            theIntegrator.U_commited = new MatrixManager.Vector(p.U.sz);
            theIntegrator.U_commited.CopyFrom(p.U);

            double totalEnergy = 0;
            double dampEnegy = 0;
            // Energies are still zero here, so the step-0 reaction sum carries no energy terms.
            Objects.Analyses.ReactionSum reactSum = ModelManager.GetReactionSum(p, an, _collections, theIntegrator, totalEnergy, dampEnegy);

            //SALVO STEP 0
            // The integrator builds its acceleration vector in domainChanged, at the first step;
            // the state at rest before it has zero acceleration.
            CommonOperations.AddStateNonLinearAnalysis(_collections, an.Key, Combination, step, p.U, p.V, theIntegrator.A ?? new MatrixManager.Vector(p.U.sz), reactSum, false, true);

            double[] elabrGraph, pureElGraph;
            p.GetValueGraphAnalysis(_collections, an, reactSum, out elabrGraph, out pureElGraph);
            p.NewGraphDynamicAnalysisEvent_RaiseEvent(an.Key, Combination, an.Name + " (" + Combination.ToString() + ")");

            // Stays null when there are no external parameters, which turns doXls into a no-op.
            ExcelLibrary.Excel.ExcelManager xls = null;

            ModelLibrary.Model model = ModelLibrary.Model.GetIstance();
            // Writes one row per accepted step: the current time, then one value per control point
            // that resolves to a model point. Total takes the norm of the first three displacement
            // components, e.g. U = (3, 4, 0) gives 5. X reads index 0, Y index 1, and any other
            // direction index 2.
            Action doXls = delegate
            {
                if (xls != null)
                {
                    List<Object> LLL = new List<object>();
                    LLL.Add(theIntegrator._CurrentTime);
                    foreach (ModelLibrary.ControlPointData c in model.externalParameters.controlPoints)
                    {
                        Objects.Analyses.ModelPoint mp = model.Collections.ModelPoints.Get(c.id) as Objects.Analyses.ModelPoint;
                        if (mp != null)
                        {
                            double val = 0;
                            if (c.dir == UtilityLibrary.Tipi.DirectionEnum.Total)
                            {
                                val = Math.Sqrt(mp.U[0] * mp.U[0] + mp.U[1] * mp.U[1] + mp.U[2] * mp.U[2]);
                            }
                            else
                            {
                                val = mp.U[c.dir == UtilityLibrary.Tipi.DirectionEnum.X ? 0 : (c.dir == UtilityLibrary.Tipi.DirectionEnum.Y ? 1 : 2)];
                            }
                            LLL.Add(val);
                        }
                    }
                    xls.InsertDataInCurrentSheet(LLL, -1);
                }
            };


            if (model.externalParameters != null)
            {
                xls = new ExcelLibrary.Excel.ExcelManager();
                xls.OpenConnection(model.externalParameters.fileResponseDisplTime, UtilityLibrary.Tipi.ExtensionFilesEnum.Undefined);
                List<ExcelLibrary.Excel.ExcelHeader> LL = new List<ExcelLibrary.Excel.ExcelHeader>();
                LL.Add(new ExcelLibrary.Excel.ExcelHeader("Time", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float));
                // Control points that do not resolve are skipped here, as in doXls, so the header
                // columns match the row values only while the same points resolve both times.
                foreach (ModelLibrary.ControlPointData c in model.externalParameters.controlPoints)
                {
                    Objects.BaseObject mp = model.Collections.ModelPoints.Get(c.id);
                    if (mp != null)
                    {
                        LL.Add(new ExcelLibrary.Excel.ExcelHeader(string.Format("{0}-{1}", mp.Name, c.dir), UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float));
                    }
                }
                xls.NewSheet("Foglio1", LL, true);
            }


            // Becomes false when the integrator's Commit returns true. It is never reset, so once
            // it is false the step loops of any later dynamic loads do not run.
            bool go = true;
            p.LogAnalysisEvent_RaiseEvent("Analysis method: " + an.Method.ToString());

            LS.SetZeroDisplacement();
            try
            {

                // Each dynamic load reinitializes the integrator. The step counter, go and
                // fineAnalisi carry over from the previous load.
                foreach (Objects.Analyses.DynamicLoad DL in an.DynamicLoads.Values)
                {
                    theIntegrator.init(_collections, an, DL);
                    while (go && !fineAnalisi)
                    {
                        step++;
                        // Only the very first step builds the integrator's vectors, sets damping
                        // and reassembles stiffness. Alpha goes by ref and may come back changed.
                        if (step == 1)
                        {
                            theIntegrator.domainChanged(_collections, an, LS.N);
                            theIntegrator.DetermineDampingCoefficient(an, an.DampingCriterion);

                            theIntegrator.UpdateK(p, _collections, ref alpha, true);
                        }

                        //Determine the next step for the load control integrator
                        theIntegrator.NewStep(p, _collections, LS, an, step);

                        lastres = theAlgorithm.solveCurrentStep(p, LS, ref _collections, an, Combination, step, alpha);

                        // Worked case: with deltaTime 0.01 and LoadFactorALS 4, dt is 0.0025 over
                        // 4 substeps. If substep 3 fails, elapsedTime drops back to 0.005 and the
                        // state reverts to substep 2. Then dt becomes 0.000625 and ls becomes
                        // Arrotonda(0.005 / 0.000625) = 8.
                        if (lastres == -2 && an.ALS)
                        {
                            //automatic step reduction
                            double deltaTimeOri = theIntegrator._deltaTime;
                            int ls = an.LoadFactorALS;
                            double dt = deltaTimeOri / ls;
                            double elapsedTime = 0;
                            // Discards the failed full step so the substeps start from the last
                            // accepted state.
                            theIntegrator.revertToLastCommit(_collections, LS);

                            int maxALS = an.MaxNumberALS;
                            int currALS = 0;
                            bool retry;
                            do
                            {
                                p.LogAnalysisEvent_RaiseEvent(">>> Automatic step reduction (" + (currALS + 1).ToString() + "): LoadIncrement = " + dt.ToString());
                                // Every substep that converges is committed at once, so a later
                                // retry resumes from the last good substep rather than from the
                                // start of the step.
                                for (int s = 0; s < ls; s++)
                                {
                                    elapsedTime += dt;

                                    p.LogAnalysisEvent_RaiseEvent("SubStep " + (s + 1) + ", TotalSubSteps = " + ls + ", solving..");

                                    theIntegrator._deltaTime = dt;

                                    theIntegrator.domainChanged(_collections, an, LS.N);

                                    //Determine the next step for the load control integrator
                                    theIntegrator.NewStep(p, _collections, LS, an, step);

                                    lastres = theAlgorithm.solveCurrentStep(p, LS, ref _collections, an, Combination, step, alpha);

                                    if (lastres < 0)
                                        break;

                                    CommonOperations.Commit(_collections, LS);
                                    theIntegrator.U_commited.CopyFrom(theIntegrator.U);
                                }

                                // Retries only while fewer than MaxNumberALS reductions were made.
                                // Otherwise lastres stays negative and the failure branch below
                                // ends the analysis.
                                if (lastres < 0 && currALS < maxALS)
                                {
                                    elapsedTime -= dt;
                                    theIntegrator.revertToLastCommit(_collections, LS);
                                    dt /= an.LoadFactorALS;
                                    ls = UtilityLibrary.Matematics.Operations.Arrotonda((deltaTimeOri - elapsedTime) / dt);
                                    currALS++;
                                    retry = true;
                                }
                                else
                                {
                                    retry = false;
                                }
                            } while (retry);

                            // Only on success are the original time increment and the integrator's
                            // vectors restored, so the next steps use the full increment again.
                            if (lastres >= 0)
                            {
                                theIntegrator._deltaTime = deltaTimeOri;
                                theIntegrator.domainChanged(_collections, an, LS.N);
                            }
                        }


                        //Determine if analysis can go on or not...
                        //if not exit
                        if (lastres < 0)
                        {
                            fineAnalisi = true;
                            p.LogAnalysisEvent_RaiseEvent("################# WARNING ##################");
                            List<string> msg = an.States[Combination].SetExitDescription(_collections, an, step, lastres, theAlgorithm.theTest.CurrentIter, p.MaxU, p.ElemMaxUKey, p.ElemMaxUType, theAlgorithm.theTest.getError(), 0, 0, 0, 0);

                            if (msg.Count > 0)
                            {
                                foreach (string st in msg)
                                    p.LogAnalysisEvent_RaiseEvent(st);
                            }

                            p.LogAnalysisEvent_RaiseEvent("################# WARNING ##################");
                        }
                        //else continue, if there are other updates after convergence..
                        else
                        {
                            // Success branch: energy is accumulated before the commit so that the
                            // reaction sum read afterwards carries the updated totals.
                            ModelManager.ComputeEnergy(_collections, ref totalEnergy, ref dampEnegy);
                            CommonOperations.Commit(_collections, LS);
                            go = !theIntegrator.Commit(p, _collections, an, elabrGraph, step);

                            //read reaction
                            reactSum = ModelManager.GetReactionSum(p, an, _collections, theIntegrator, totalEnergy, dampEnegy);


                            theIntegrator.U_commited.CopyFrom(theIntegrator.U);

                            //MAKE SAVE
                            CommonOperations.AddStateNonLinearAnalysis(_collections, an.Key, Combination, step, theIntegrator.U, theIntegrator.V, theIntegrator.A, reactSum, false, (step % an.StepSave) == 0);
                            doXls();
                            p.AddValueGraphDynamicAnalysis(_collections, an, theIntegrator._CurrentTime, elabrGraph, pureElGraph, reactSum, step);

                            List<string> msg = an.States[Combination].SetExitDescription(_collections, an, step, lastres, theAlgorithm.theTest.CurrentIter, p.MaxU, p.ElemMaxUKey, p.ElemMaxUType, theAlgorithm.theTest.getError(), 0, 0, 0, 0);
                            if (msg.Count > 0)
                            {
                                foreach (string st in msg)
                                    p.LogAnalysisEvent_RaiseEvent(st);
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                interrupted = true;
                fineAnalisi = true;
            }
            finally
            {
                // Rounds the step down to a multiple of StepSave, e.g. step 23 with StepSave 5
                // gives 20.
                an.States[Combination].Step = (step / an.StepSave) * an.StepSave;
                // A normal finish stores the final state with both flags true, whatever the step's
                // position relative to StepSave.
                if (!fineAnalisi)
                {
                    reactSum = ModelManager.GetReactionSum(p, an, _collections, theIntegrator, totalEnergy, dampEnegy);
                    theIntegrator.U_commited.CopyFrom(theIntegrator.U);
                    CommonOperations.AddStateNonLinearAnalysis(_collections, an.Key, Combination, step, p.U, p.V, theIntegrator.A, reactSum, true, true);
                    LogAnalysisEvent_RaiseEvent("Analysis executed and completed");
                    an.States[Combination].State = UtilityLibrary.Tipi.AnalysisStateEnum.ExecutedCompleted;
                }
                else
                {
                    // Backs off one step on a solver failure and two on an abort, clamps at 0 and
                    // rounds down to a save point. For example, a failure at step 12 with StepSave
                    // 5 gives 11, then 10.
                    if (interrupted)
                        an.States[Combination].Step = step - 2;
                    else
                        an.States[Combination].Step = step - 1;
                    if (an.States[Combination].Step < 0)
                        an.States[Combination].Step = 0;
                    an.States[Combination].Step = (an.States[Combination].Step / an.StepSave) * an.StepSave;
                    LogAnalysisEvent_RaiseEvent("Analysis executed but not completed, Step saved: " + an.States[Combination].Step);
                    an.States[Combination].State = UtilityLibrary.Tipi.AnalysisStateEnum.ExecutedNotCompleted;
                }
                LogAnalysisEvent_RaiseEvent("Saving results to database... ");
                // Results are flushed and the writer thread is stopped before Execute returns, so
                // callers see the stored states.
                DBManagement.DatabaseManager.database.FlushAndWait();
                UtilityLibrary.IO.TextWriterManager.StopThreadWriter();
                LogAnalysisEvent_RaiseEvent("Saving results to database... done");
            }

            // Reached only when no exception leaves the try block.
            if (xls != null)
            {
                xls.CloseConnection();
            }
        }

        /// <summary>
        /// A nonzero factorization index is only logged; nothing is thrown, the caller carries on,
        /// and the index stays in p.IndexFactK.
        /// </summary>
        private void UpdateK(Program p,  ModelLibrary.Collections Collections, double alfa)
        {
            p.IndexFactK = ModelManager.AssembleKtang(p, Collections, alfa, true);
            if (p.IndexFactK != 0)
            {
                p.LogAnalysisEvent_RaiseEvent("UpdateK(): Stiffness Matrix is singular!");
                return;
            }
        }
        /// <summary>
        /// Pseudo-times give the minimum and maximum. The force comes from the first entry, which
        /// in a SortedList has the lowest key. An empty list makes Min throw
        /// InvalidOperationException.
        /// </summary>
        static void GetInitialTimeAndForce(SortedList<Int32, Objects.Analyses.LoadFunctionItem> LFitems, out Double _pseudoTime, out Double _lastPseudoTime, out Double _pseudoForce)
        {
            _pseudoTime = LFitems.Min(x => x.Value.pseudoTime);
            _lastPseudoTime = LFitems.Max(x => x.Value.pseudoTime);
            _pseudoForce = (Double)LFitems.First().Value.multiplier;
        }

        /// <summary>
        /// Passes straight through to the ModelManager routine with the same program and
        /// collections.
        /// </summary>
        internal void PseudoVectorDynamic(Program p, ModelLibrary.Collections Collection)
        {
            ModelManager.PseudoVectorDynamic(p, Collection);
        }
    }
}
