/*
 * Runs an incremental static nonlinear analysis for one load combination and records each
 * converged step. Execute builds a solution algorithm and its static integrator, stores the
 * starting state, then loops: rebuild stiffness when the previous commit asked for it, start a
 * step, solve it, and on a -2 result try automatic step reduction (load control) or a switch to
 * initial stiffness (arc-length). Converged steps are committed, saved, plotted, optionally
 * written to an Excel sheet and checked against stop criteria; a negative code or a stop request
 * ends the loop. The finally block sets the saved step and final state and flushes the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;
using ModelLibrary;
using DBManagement;
using Objects.Analyses;
using EventLoggerAndDebug;
using UtilityLibrary;
using SolverRuntime.NumericalProcedure;
using MatrixManager;
using ModelManagement.ComputationalElementsOperations;

namespace SolverRuntime.AnalysisProcedure
{
    /// <summary>
    /// Keeps no analysis state between calls: every counter and flag lives inside Execute, and the
    /// only instance members are the two events.
    /// </summary>
    internal class StaticNonLinearAnalysis
    {
            
        #region EVENTS
     
        /// <summary>
        /// Subscribers receive text lines raised through LogAnalysisEvent_RaiseEvent; Execute sends
        /// most messages through p instead, and uses this event only in its catch and finally
        /// blocks.
        /// </summary>
        public delegate void LogAnalysisEventHandler(string Val);
        public event LogAnalysisEventHandler LogAnalysisEvent;
        //funcion wrapper de evento
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            // The null check skips the call when nobody has subscribed, since invoking a null
            // delegate would throw a NullReferenceException.
            if (LogAnalysisEvent != null)
                LogAnalysisEvent(Val);
        }
        /// <summary>
        /// Progress values are doubles at the event, while the raise wrapper below takes an int and
        /// widens it when invoking.
        /// </summary>
        public delegate void ProgressAnalysisEventHandler(double Val);
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        //funcion wrapper de evento
        internal void ProgressAnalysisEvent_RaiseEvent(int Val)
        {
            if (ProgressAnalysisEvent != null)
                ProgressAnalysisEvent(Val);
        }

        #endregion

        /// <summary>
        /// LS supplies the equation count and is zeroed before the first step; p carries the shared
        /// displacement and velocity vectors, the stop flag and the log and graph events;
        /// an.States[Combination] receives the exit description, the saved step and the final
        /// state. Results go to the database through AddStateNonLinearAnalysis, so nothing is
        /// returned.
        /// </summary>
        internal void Execute(Program p,
                                    ref LinearSystem LS,
                                    ref ModelLibrary.Collections _collections,
                                    Analysis an,
                                    int Combination)
        {
            // ok holds the solver code: 0 or more means the step converged; -10 marks arc-length
            // with a flat target load, -2 triggers the recovery paths below, -4 a stop request or
            // thread abort, and any negative value ends the loop.
            int ok = 0;
            int nEq = LS.N;
            // Starts true so the first pass initialises frames and stiffness; afterwards only
            // theIntegrator.Commit can set it again, through its ref argument.
            bool solved_StiffnessMatrix = true;
            bool continua_analisi = true;
            // Response trackers passed to SetExitDescription: maxSpost is the largest distance so
            // far of the first curve value from its start, maxSpostRatio the current distance over
            // that peak, stepRatio the current distance over the state's Fo.
            double maxSpost = 0, sPostCurrent = 0, maxSpostRatio = 1;
            double stepRatio = 1;
            double spostReactionSum = 0, spostReactionSum_old = 0;
            bool breakAnalysis = false;
            int step = 0;
            an.States[Combination].Exit = AnalysisStateExitEnum.NotExecuted;
            // Previous step's curve point, used only by the secant stiffness check to get the
            // slope of the latest segment; maxSpostRatio0 keeps the step-1 slope as the reference
            // k0.
            double[] lastValue = new double[2];
            double maxSpostRatio0 = 0;

            // As the log messages of the secant check show, 1 means solving with the current
            // stiffness and 0 with the initial one; the listed modified methods start at 0, and
            // the flag is passed to UpdateK and solveCurrentStep on every step.
            double selectivePseudoForce = 1;
            if ((an.Method == AnalysisMethodEnum.ModifiedNewtonRaphson) ||
                (an.Method == AnalysisMethodEnum.ArcLengthModified) ||
                (an.Method == AnalysisMethodEnum.ModArcLengthContact) ||
                (an.Method == AnalysisMethodEnum.ModContact) ||
                (an.Method == AnalysisMethodEnum.ModDisplacement))
            {
                selectivePseudoForce = 0;
            }

            // The algorithm owns the integrator; Execute drives it directly for steps, stiffness
            // updates, reverts and commits.
            EquiSolnAlgo solnAlgo = EquiSolnAlgo.NewEquiSolnAlgo(an, Combination);
            Integrator.StaticIntegrator theIntegrator = solnAlgo.theIntegrator as Integrator.StaticIntegrator;

            // The integrator works on p's own U and V objects, while U_commited is a separate copy
            // of the starting displacements that serves as the committed baseline; the ALS loop
            // refreshes it after each committed substep.
            theIntegrator.U = p.U;
            theIntegrator.V = p.V;
            theIntegrator.U_commited = new Vector(p.U.sz);
            theIntegrator.U_commited.CopyFrom(p.U);
            // eps and _epsSum start at zero and are only updated by ComputeEnergy after each
            // converged step, so the step-0 reaction sum is built with zero energy.
            double eps = 0;
            double _epsSum = 0;
            Objects.Analyses.ReactionSum reactionSum = ModelManager.GetReactionSum(p, an, _collections, theIntegrator, eps, _epsSum);

            // Records step 0 with the starting displacements; the last flag is true, the value
            // used for steps that are multiples of StepSave, so the start is stored.
            CommonOperations.AddStateNonLinearAnalysis(_collections,
                                                            an.Key,
                                                            Combination,
                                                            step,
                                                            p.U,
                                                            null,
                                                            null,
                                                            reactionSum,
                                                            false,
                                                            true);

            // The controlling degree of freedom and the first curve point set the baseline:
            // spostSpostReactionCurve and spostReactionSum_old are not updated afterwards, so
            // later distances and the reaction sum are measured from this starting state.
            int theDofForIter = ModelManager.GetDofForMaxDisplacement(p, _collections, an);
            double[] spostSpostReactionCurve = p.GetValueGraphAnalysis(_collections, an, theDofForIter, reactionSum, out spostReactionSum_old);
            string anName = an.GetName(_collections.LoadCombinations, Combination);
            p.NewGraphStaticAnalysisEvent_RaiseEvent(an.Key, Combination, anName, an.GetDirectionEnum(), an.Method);

            #region EXCEL OUTPUT
            // xls stays null unless the model has external parameters, and doXls does nothing
            // while it is null, so Excel output is optional.
            ExcelLibrary.Excel.ExcelManager xls = null;
            ModelLibrary.Model anModel = ModelLibrary.Model.GetIstance();
            // Appends one row per converged step: the integrator's step, the given force value,
            // then one displacement per control point that resolves to a ModelPoint. Total gives
            // the length of the first three components, X picks index 0, Y index 1 and any other
            // direction index 2; for example U = (3, 4, 0) gives 5 for Total and 4 for Y.
            void doXls(double currentForce)
            {
                if (xls != null)
                {
                    List<object> theMessages = new List<object>();
                    theMessages.Add(theIntegrator.Step);
                    theMessages.Add(currentForce);
                    foreach (ModelLibrary.ControlPointData data in anModel.externalParameters.controlPoints)
                    {
                        Objects.Analyses.ModelPoint mp = anModel.Collections.ModelPoints.Get((data.id)) as Objects.Analyses.ModelPoint;
                        if (mp != null)
                        {
                            double val = 0;
                            if (data.dir == UtilityLibrary.Tipi.DirectionEnum.Total)
                            {
                                //combinaz delle componenti di spost in direzione assoluta
                                val = Math.Sqrt((double)(mp.U[0] * mp.U[0] + mp.U[1] * mp.U[1] + mp.U[2] * mp.U[2]));
                            }
                            else
                            {
                                val = mp.U[data.dir == UtilityLibrary.Tipi.DirectionEnum.X ? 0 : (data.dir == UtilityLibrary.Tipi.DirectionEnum.Y ? 1 : 2)];
                            }
                            theMessages.Add(val);
                        }

                    }
                    xls.InsertDataInCurrentSheet(theMessages, -1);
                }
            }
            // Column headers mirror the row layout: Step, force, then one column per control point
            // found in ModelPoints, named from the point's name and direction.
            if (anModel.externalParameters != null)
            {
                xls = new ExcelLibrary.Excel.ExcelManager();
                xls.OpenConnection(anModel.externalParameters.fileResponseDisplTime, UtilityLibrary.Tipi.ExtensionFilesEnum.xlsx);
                List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>();
                headers.Add(new ExcelLibrary.Excel.ExcelHeader("Step", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float));
                headers.Add(new ExcelLibrary.Excel.ExcelHeader("F [kN]", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float));
                foreach (ModelLibrary.ControlPointData data in anModel.externalParameters.controlPoints)
                {
                    Objects.BaseObject bo = anModel.Collections.ModelPoints.Get(data.id);
                    if (bo != null)
                    {
                        headers.Add(new ExcelLibrary.Excel.ExcelHeader(String.Format("{0}-{1} [cm]", (bo.Name), (data.dir)), UtilityLibrary.Tipi.ExcelHeaderTypeEnum.Float));
                    }
                }
                xls.NewSheet("Foglio1", headers, true);
            }
            #endregion

            p.LogAnalysisEvent_RaiseEvent("Analysis method: " + an.IntegrationMethod + " with " + an.Method);
            LS.SetZeroDisplacement();

            // Arc-length needs a target load pattern that is not flat: when the largest and
            // smallest Ptarget values differ by less than TollZeroForce, the run ends with code
            // -10 before any step, step stays 0 and the finally block marks the analysis as not
            // executed.
            if (((theIntegrator as Integrator.ArcLength) is Integrator.ArcLength) && (Math.Abs(ModelManager.Ptarget.Max(false) - ModelManager.Ptarget.Min()) < DefaultValues.TollZeroForce))
            {
                ok = -10;

                p.LogAnalysisEvent_RaiseEvent(" ");
                // SetExitDescription takes the code and current response measures and returns
                // warning lines; the same call and banner logging are repeated on every exit path.
                List<string> messages = an.States[Combination].SetExitDescription(_collections,
                                                                                                an,
                                                                                                step,
                                                                                                ok,
                                                                                                solnAlgo.theTest.CurrentIter,
                                                                                                p.MaxU,
                                                                                                p.ElemMaxUKey,
                                                                                                p.ElemMaxUType,
                                                                                                solnAlgo.theTest.getError(),
                                                                                                maxSpost,
                                                                                                maxSpostRatio,
                                                                                                stepRatio,
                                                                                                spostReactionSum);
                if (messages.Count > 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");
                    foreach (string t in messages)
                    {
                        p.LogAnalysisEvent_RaiseEvent(t);
                    }
                    p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");
                }
                continua_analisi = false;
            }

            try
            {
                // Each pass is one load step; the loop ends when Commit or a stop criterion clears
                // continua_analisi, or when a failure sets breakAnalysis.
                while (continua_analisi && !breakAnalysis)
                {
                    step++;
                    // The controlling degree of freedom is chosen again every step, so the one
                    // used by NewStep, the graph and Commit can move as the deformation changes.
                    theDofForIter = ModelManager.GetDofForMaxDisplacement(p, _collections, an);

                    // Runs on the first pass and after any Commit that set solved_StiffnessMatrix:
                    // frames are reinitialised, the modified methods rebuild K with the current
                    // selectivePseudoForce, and the integrator is told the domain has nEq
                    // equations.
                    if (solved_StiffnessMatrix)
                    {
                        solved_StiffnessMatrix = false;
                        FrameOperations.InitFrameParameters(_collections);
                        if (an.Method.ToString().Contains("Modified") ||
                            (an.Method == AnalysisMethodEnum.ModArcLengthContact) ||
                            (an.Method == AnalysisMethodEnum.ModContact) ||
                            (an.Method == AnalysisMethodEnum.ModDisplacement))
                        {
                            theIntegrator.UpdateK(p, _collections, ref selectivePseudoForce, false);
                        }
                        theIntegrator.domainChanged(p, _collections, nEq);

                    }

                    // NewStep sets up the increment for this step; solveCurrentStep then iterates
                    // to equilibrium and returns the code in ok.
                    theIntegrator.NewStep(p,
                                                _collections,
                                                LS,
                                                an,
                                                Combination,
                                                step,
                                                theDofForIter);

                    ok = solnAlgo.solveCurrentStep(p,
                                                        LS,
                                                        ref _collections,
                                                        an,
                                                        Combination,
                                                        step,
                                                        selectivePseudoForce);
                    
                    // -2 is the only code given a second chance; which recovery applies depends on
                    // the integrator type and settings, and any other negative code goes straight
                    // to the failure branch below.
                    if(ok == -2)
                    {
                        // Automatic step reduction for load control: the failed increment dp is
                        // undone and re-applied as n = LoadFactorALS substeps of dp/n, each
                        // committed when it converges. For example dp = 1 and LoadFactorALS = 4
                        // give four substeps of 0.25.
                        if ((theIntegrator as Integrator.LoadControl) is Integrator.LoadControl && an.ALS)
                        {
                            Integrator.LoadControl lc = theIntegrator as Integrator.LoadControl;
                            //non trovata. implementa ALS
                            double dp = theIntegrator.IncrMult;
                            int n = an.LoadFactorALS;
                            double p_incr = dp / n;
                            double ptempo2 = 0;

                            // Applying -dp removes the failed increment before reverting to the
                            // committed state, so the substeps start from the last converged load.
                            lc.NewStep(p, _collections, LS, an, Combination, step, -dp);
                            theIntegrator.revertToLastCommit(_collections, LS);

                            // kRidu counts extra reductions, allowing at most MaxNumberALS after
                            // the first split; ptempo2 tracks how much of dp has been applied so
                            // far.
                            int nRidu = an.MaxNumberALS;
                            int kRidu = 0;
                            bool doReducion = false;

                            do
                            {
                                p.LogAnalysisEvent_RaiseEvent(">>> Automatic step reduction (" + (kRidu + 1) + "): LoadIncrement = " + p_incr);
                                for (int i = 0; i < n; i++)
                                {
                                    ptempo2 += p_incr;
                                    p.LogAnalysisEvent_RaiseEvent("SubStep " + (i + 1) + ", TotalSubSteps = " + n + ", solving..");
                                    lc.NewStep(p, _collections, LS, an, Combination, step, p_incr);

                                    // A substep that fails stops the for loop with ok negative;
                                    // one that converges is committed and its displacements become
                                    // the new committed baseline, so a later failure only loses
                                    // the current substep.
                                    ok = solnAlgo.solveCurrentStep(p, LS, ref _collections, an, Combination, step, selectivePseudoForce);
                                    if (ok < 0)
                                    {
                                        p.LogAnalysisEvent_RaiseEvent("Unable to find a convergent solution");
                                        break;
                                    }
                                    CommonOperations.Commit(_collections, LS);
                                    lc.U_commited.CopyFrom(lc.U);
                                }
                                // Once all substeps converge, ok is non-negative and the normal
                                // commit path below runs for the step; if reductions are used up,
                                // ok stays negative and the analysis ends.
                                if (ok < 0)
                                {
                                    // Trace: with dp = 1 and four substeps of 0.25, a failure on
                                    // the third leaves ptempo2 at 0.5 after the undo; p_incr
                                    // becomes 0.0625 and n = Arrotonda(0.5 / 0.0625), of 8, so the
                                    // remaining half is retried in finer pieces.
                                    if (kRidu < nRidu)
                                    {
                                        //se non riesco provo a ridurre ancora 
                                        ptempo2 -= p_incr;
                                        lc.NewStep(p, _collections, LS, an, Combination, step, -p_incr);
                                        theIntegrator.revertToLastCommit(_collections, LS);

                                        p_incr /= an.LoadFactorALS;
                                        n = UtilityLibrary.Matematics.Operations.Arrotonda((dp - ptempo2) / p_incr);
                                        kRidu++;
                                        doReducion = true;
                                    }
                                    else
                                        doReducion = false;
                                }
                                else
                                    doReducion = false;

                            } while (doReducion);
                        }
                        else if ((theIntegrator as Integrator.ArcLength) is Integrator.ArcLength && selectivePseudoForce != 0)
                        {
                            // Arc-length fallback, tried only while selectivePseudoForce is
                            // non-zero: revert to the last commit, switch the flag to 0, rebuild K
                            // and repeat the step once. With the flag then 0, a later -2 does not
                            // enter this branch again unless the flag is set back.
                            theIntegrator.revertToLastCommit(_collections, LS);
                            //////////// Alternativa: Modified Arc-length ///////////////
                            selectivePseudoForce = 0;
                            theIntegrator.UpdateK(p, _collections, ref selectivePseudoForce, false);

                            theIntegrator.NewStep(p,
                                                _collections,
                                                LS,
                                                an,
                                                Combination,
                                                step,
                                                theDofForIter);

                            ok = solnAlgo.solveCurrentStep(p,
                                                        LS,
                                                        ref _collections,
                                                        an,
                                                        Combination,
                                                        step,
                                                        selectivePseudoForce);
                        }
                    }
                    // p's vectors take the integrator's data on every step, converged or not, so
                    // p.U matches what the integrator last computed.
                    p.U.theData = theIntegrator.U.theData;
                    p.V.theData = theIntegrator.V.theData;

                    // A stop request on p overrides a successful code with -4, so the step is
                    // treated as a break and not committed.
                    if (p.toStop)
                    {
                        ok = -4;
                    }

                    // Failure path: the loop ends with breakAnalysis set, which makes the finally
                    // block save the last completed step and mark the analysis as executed but not
                    // completed.
                    if (ok < 0)
                    {
                        continua_analisi = false;
                        breakAnalysis = true;
                        p.LogAnalysisEvent_RaiseEvent(" ");
                        List<string> messages = an.States[Combination].SetExitDescription(_collections,
                                                                                                        an,
                                                                                                        step,
                                                                                                        ok,
                                                                                                        solnAlgo.theTest.CurrentIter,
                                                                                                        p.MaxU,
                                                                                                        p.ElemMaxUKey,
                                                                                                        p.ElemMaxUType,
                                                                                                        solnAlgo.theTest.getError(),
                                                                                                        maxSpost,
                                                                                                        maxSpostRatio,
                                                                                                        stepRatio,
                                                                                                        spostReactionSum);
                        if (messages.Count > 0)
                        {
                            p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");
                            foreach (string t in messages)
                            {
                                p.LogAnalysisEvent_RaiseEvent(t);
                            }
                            p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");
                        }
                    }
                    else
                    {
                        // Energy is computed before the commit and passed into GetReactionSum, so
                        // the stored reaction sum carries this step's eps and _epsSum.
                        ModelManager.ComputeEnergy(_collections, ref eps, ref _epsSum);
                        CommonOperations.Commit(_collections, LS);

                        reactionSum = ModelManager.GetReactionSum(p, an, _collections, theIntegrator, eps, _epsSum);
                        CommonOperations.AddStateNonLinearAnalysis(_collections,
                                                                        an.Key,
                                                                        Combination,
                                                                        step,
                                                                        theIntegrator.U,
                                                                        null,
                                                                        null,
                                                                        reactionSum,
                                                                        false,
                                                                        (step % an.StepSave) == 0); //only when save mod result are stored in the database

                        // The new curve point is compared with the baseline for the graph; its
                        // first value also goes to the Excel force column.
                        double[] spostSpostReactionCurve2 = p.GetValueGraphAnalysis(_collections, an, theDofForIter, reactionSum, out spostReactionSum);
                        doXls(spostSpostReactionCurve2[0]);

                        p.AddValueGraphStaticAnalysis(_collections,
                                                           an,
                                                           spostSpostReactionCurve2,
                                                           spostSpostReactionCurve,
                                                           theDofForIter,
                                                           step,
                                                           theIntegrator.GetTime());

                        // Makes the reaction sum relative to its value at the start of the
                        // analysis before SetExitDescription and Commit use it.
                        spostReactionSum -= spostReactionSum_old;

                        // Secant stiffness check, only for non-modified methods under load control
                        // with CheckSecantStiffness on. Step 1 stores k0 as the absolute ratio of
                        // the change in the first curve value to the change in the second since
                        // the start; later steps take the same ratio over the latest segment and
                        // pick the stiffness: a negative slope or a ratio below
                        // SecantStiffnessRatio times k0 gives 0, otherwise 1.
                        if (!an.Method.ToString().Contains("Modified") && an.IntegrationMethod == IntegratorEnum.LoadControl && an.CheckSecantStiffness)
                        {
                            if (step == 1)
                            {
                                maxSpostRatio0 = Math.Abs((spostSpostReactionCurve2[0] - spostSpostReactionCurve[0]) / (spostSpostReactionCurve2[1] - spostSpostReactionCurve[1]));
                            }
                            else
                            {
                                double yyy = (spostSpostReactionCurve2[0] - lastValue[0]) / (spostSpostReactionCurve2[1] - lastValue[1]);
                                double xxx = Math.Abs(yyy);

                                double selectivePseudoForce_old = selectivePseudoForce;
                                // Example: k0 = 200, SecantStiffnessRatio = 0.1 and a segment
                                // ratio of 15; 15 < 20, so the log reports k/k0 = 0.08 and the
                                // initial stiffness is used.
                                if (yyy < 0)
                                {
                                    p.LogAnalysisEvent_RaiseEvent("Pushover curve has negative stiffness: solves using initial stiffness");
                                    selectivePseudoForce = 0;
                                }
                                else if (xxx < an.SecantStiffnessRatio * (double)maxSpostRatio0)
                                {
                                    p.LogAnalysisEvent_RaiseEvent("Pushover curve has stiffness (k/k0) = " + (xxx / (double)maxSpostRatio0).ToString("F2") + " lower than min value = " + an.SecantStiffnessRatio.ToString("F2"));
                                    p.LogAnalysisEvent_RaiseEvent("Solves using initial stiffness");
                                    selectivePseudoForce = 0;
                                }
                                else
                                {
                                    p.LogAnalysisEvent_RaiseEvent("Solves using current stiffness");
                                    selectivePseudoForce = 1;
                                }
                                // K is rebuilt only when the choice differs from the previous
                                // step, so an unchanged choice costs no stiffness update.
                                if (selectivePseudoForce != selectivePseudoForce_old)
                                    theIntegrator.UpdateK(p, _collections, ref selectivePseudoForce, false);
                            }
                            // The point is stored on every checked step, including step 1, so the
                            // next slope is always taken over a single step.
                            lastValue[0] = spostSpostReactionCurve2[0];
                            lastValue[1] = spostSpostReactionCurve2[1];
                        }
                        // Measures how far the first curve value has moved from the start; the
                        // ratio to the peak falls below 1 once the response drops back. A peak of
                        // 120 and a current 90 give maxSpostRatio = 0.75; while maxSpost is still
                        // 0 the ratio is held at 1.
                        sPostCurrent = Math.Abs(spostSpostReactionCurve2[0] - spostSpostReactionCurve[0]);
                        maxSpost = Math.Max(maxSpost, sPostCurrent);
                        if (maxSpost != 0)
                        {
                            maxSpostRatio = sPostCurrent / (double)maxSpost;
                        }
                        else
                        {
                            maxSpostRatio = 1;
                        }
                        // stepRatio compares the same distance with the Fo value stored on the
                        // analysis state.
                        stepRatio = sPostCurrent / (double)an.States[Combination].Fo;
                        List<string> messages = an.States[Combination].SetExitDescription(_collections,
                                                                                                               an,
                                                                                                               step,
                                                                                                               ok,
                                                                                                               solnAlgo.theTest.CurrentIter,
                                                                                                               p.MaxU,
                                                                                                               p.ElemMaxUKey,
                                                                                                               p.ElemMaxUType,
                                                                                                               solnAlgo.theTest.getError(),
                                                                                                               maxSpost,
                                                                                                               maxSpostRatio,
                                                                                                               stepRatio,
                                                                                                               spostReactionSum
                                                                                                               );
                        // On a converged step the messages are logged without the warning banner
                        // used on exit paths.
                        if (messages.Count > 0)
                        {
                            foreach (string t in messages)
                            {
                                p.LogAnalysisEvent_RaiseEvent(t);
                            }
                        }

                        // Commit returns true when the integrator has reached its end, which ends
                        // the loop; through the ref argument it may also request a stiffness
                        // rebuild at the start of the next step.
                        continua_analisi = !theIntegrator.Commit(_collections,
                                                            an,
                                                            spostReactionSum,
                                                            theDofForIter,
                                                            ref solved_StiffnessMatrix
                                                            );

                        // Optional stop once the response falls below a fraction of its peak: with
                        // LoadReductionRatioToStopValue = 0.8, the 0.75 ratio above stops the run.
                        // This counts as a normal end, so breakAnalysis stays false and the state
                        // becomes completed.
                        if (an.LoadReductionRatioToStop && maxSpostRatio < an.LoadReductionRatioToStopValue)
                        {
                            continua_analisi = false;
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // An aborted thread is handled like a stop request: the database is flushed first
                // so queued results are kept, then the exit is recorded with code -4 and the
                // finally block runs with breakAnalysis set.
                breakAnalysis = true;
                LogAnalysisEvent_RaiseEvent("Saving results to database... ");
                DatabaseManager.database.Flush();
                ok = -4;
                p.LogAnalysisEvent_RaiseEvent(" ");
                List<string> messages = an.States[Combination].SetExitDescription(_collections, 
                                                                                                    an,
                                                                                                    step,
                                                                                                    ok,
                                                                                                    solnAlgo.theTest.CurrentIter,
                                                                                                    p.MaxU,
                                                                                                    p.ElemMaxUKey,
                                                                                                    p.ElemMaxUType,
                                                                                                    solnAlgo.theTest.getError(),
                                                                                                    maxSpost,
                                                                                                    maxSpostRatio,
                                                                                                    stepRatio,
                                                                                                    spostReactionSum);
                if (messages.Count > 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");
                    foreach (string t in messages)
                    {
                        p.LogAnalysisEvent_RaiseEvent(t);
                    }
                    p.LogAnalysisEvent_RaiseEvent("################# WARNING! ################");
                }
            }
            finally
            {
                // Rounds the saved step down to a multiple of StepSave, the last step whose state
                // was stored: step 23 with StepSave 5 gives 20.
                an.States[Combination].Step = (step / an.StepSave) * an.StepSave;
                if (!breakAnalysis)
                {
                    // A normal end stores the final state with the first boolean true, unlike the
                    // per-step calls, then marks completed if at least one step ran; step stays 0
                    // when the arc-length check stopped the run before the loop.
                    reactionSum = ModelManager.GetReactionSum(p, an, _collections, theIntegrator, eps, _epsSum);
                    CommonOperations.AddStateNonLinearAnalysis(_collections,
                                                                   an.Key,
                                                                   Combination,
                                                                   step,
                                                                   theIntegrator.U,
                                                                   null,
                                                                   null,
                                                                   reactionSum,
                                                                   true,
                                                                   true); //only when save mod result are stored in the database
                    if (step > 0)
                    {
                        LogAnalysisEvent_RaiseEvent("Analysis executed and completed");
                        an.States[Combination].State = AnalysisStateEnum.ExecutedCompleted;
                    }
                    else
                    {
                        LogAnalysisEvent_RaiseEvent("Analysis not executed");
                        an.States[Combination].State = AnalysisStateEnum.NotExecutedToBeExecute;
                    }
                }
                else
                {
                    // After a break the failed step has no result, so the count uses step - 1: a
                    // failure at step 23 with StepSave 5 saves 20, one at step 1 saves 0.
                    an.States[Combination].Step = Math.Max(0, step - 1) / an.StepSave * an.StepSave;
                    LogAnalysisEvent_RaiseEvent("Analysis executed but not completed, Step saved: " + an.States[Combination].Step);
                    an.States[Combination].State = AnalysisStateEnum.ExecutedNotCompleted;
                }
                LogAnalysisEvent_RaiseEvent("Saving results to database...");
                Logger.Log("Analysis: " + an.Name + ", Status: " + an.States[Combination].State + ", Step saved: " + an.States[Combination].Step, DebugLevel.Debug);
                // Runs on every exit path, including the thread abort, so the writer is stopped
                // and the database is flushed however the loop ended.
                UtilityLibrary.IO.TextWriterManager.StopThreadWriter();
                DatabaseManager.database.FlushAndWait();
                LogAnalysisEvent_RaiseEvent("Saving results to database... done");
            }

            #region EXCEL OUTPUT
            // The workbook is closed only after the finally block, once all rows have been
            // written.
            if (xls != null)
            {
                xls.CloseConnection();
            }
            #endregion
        }

        /// <summary>
        /// Returns the smallest and largest pseudoTime among the load function items and the
        /// multiplier of the first entry, which in a SortedList is the one with the lowest key.
        /// Items at keys 0 (time 0, multiplier 0.2) and 1 (time 10) give 0, 10 and 0.2; an empty
        /// list makes Min throw InvalidOperationException.
        /// </summary>
        private static void GetInitialTimeAndForce(SortedList<int, LoadFunctionItem> LFitems,
                                                   out double _pseudoTime,
                                                   out double _lastPseudoTime,
                                                   out double _pseudoForce)
        {
            _pseudoTime = LFitems.Min(x => x.Value.pseudoTime);
            _lastPseudoTime = LFitems.Max(x => x.Value.pseudoTime);
            _pseudoForce = (double)LFitems.First().Value.multiplier;
        }

    }

}
