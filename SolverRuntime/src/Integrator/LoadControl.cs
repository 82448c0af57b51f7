/*
 * Advances a static analysis along a piecewise-linear load function in pseudo-time. Each
 * load-function item is a (pseudoTime, multiplier) point, and every step applies one load
 * increment IncrMult and moves _t by the matching dt. domainChanged must run first: it loads the
 * items and sets the start time, the end time and Mult. NewStep then picks the increment, resets
 * the stage-defined quads and interfaces timed at _t, and applies the load. Update adds each
 * iteration's solution to U, and Commit advances _t and reports whether the last pseudo-time has
 * been reached. GetDt and GetIncrMult both come from GetIncrement, so time and load follow the
 * same subdivision.
 */
using MatrixManager;
using ModelLibrary;
using ModelManagement.Load;
using Objects;
using Objects.Analyses;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;

namespace SolverRuntime.Integrator
{
    internal class LoadControl : StaticIntegrator
    {
        // Module Variables
        private double _t;
        /// <summary>
        /// Largest pseudoTime among the items. Commit stops once _t reaches it, and reported
        /// progress is _t divided by it.
        /// </summary>
        private double _lastPseudoTime;
        private LoadFunction LF;
        private SortedList<int, LoadFunctionItem> LFitems;


        /// <summary>
        /// Only the first call loads the function. Later calls keep LF, LFitems and _t, so a change
        /// in domain size does not restart the load history.
        /// </summary>
        internal override void domainChanged(Program p, Collections Collections, int size)
        {
            if (LF == null)
            {
                LF = Collections.LoadFunctions[State.Analysis.LoadFunctionKey];
                LFitems = Collections.GetLoadFunctionItems(State.Analysis.LoadFunctionKey);
                // _t starts at the smallest pseudoTime. GetInitialTimeAndForce also sets Mult to
                // the multiplier of the first item in key order.
                GetInitialTimeAndForce(LFitems, out _t, out _lastPseudoTime);
            }
        }
        internal override void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int Combination, int step, int idDof)
        {
            this.Step = step;
            this.Iteration = 0;
            // The increment is taken at the current _t, before Commit moves it forward. Commit
            // advances _t with the dt of the same subdivision.
            this.IncrMult = GetIncrMult(_t, Mult); // Get force at the current load step
            // A stage whose Time equals _t within MathUti tolerance resets every quad in its
            // group, and always resets the matching interfaces.
            foreach (StageDefinition stage_def in an.StageDefinitions.Where((StageDefinition o) => MathUti.IsZero(o.Time - _t)))
            {
                if (stage_def.TypeObject == StageDefinition.TypeObjectEnum.Quad)
                {
                    foreach (Quad q in Collections.Quads.Values)
                    {
                        if (q.KeyGroupObjects.Equals(stage_def.GroupKey1))
                        {
                            q.ReSetQuad(Collections, an, stage_def);
                        }
                    }
                }
                ModelManagement.ComputationalElementsOperations.InterfaceOperations.ReSetInterfaces(Collections, an, stage_def);
            }

            p.LogAnalysisEvent_RaiseEvent("Step " + step.ToString() + " solving: Mult=" + UtilityLibrary.Matematics.Operations.ArrotondaNumero(Mult + IncrMult, 4, "F").ToString() + ", IncrMult: " + UtilityLibrary.Matematics.Operations.ArrotondaNumero(IncrMult, 4, "F").ToString());
            p.ProgressAnalysisEvent_RaiseEvent(Math.Min(1, _t / _lastPseudoTime));
            UpdatePtarget(p, Collections, an, Combination, Iteration); //qui c'è Mult; multiply each node in cLnod by Ptarget, adding values to Plod

            ApplyLoadDomain(p, Collections, IncrMult);
            ModelLoadOperations.IncrLocalLoadsApplied(Collections, IncrMult);
        }
        /// <summary>
        /// -IncrMult is a double, so this call binds to the double overload below. That overload
        /// applies the negated last increment as the step load, without recomputing it and without
        /// stage resets.
        /// </summary>
        internal void RevertToLastCommitStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int Combination, int step)
        {
            NewStep(p, Collections, LS, an, Combination, step, -IncrMult);
        }
        /// <summary>
        /// Uses the caller's increment as is, then does the same Ptarget update, load application
        /// and local-load increment as the override.
        /// </summary>
        internal void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int Combination, int step, double _IncrMult)
        {
            this.Step = step;
            this.Iteration = 0;
            this.IncrMult = _IncrMult;

            p.LogAnalysisEvent_RaiseEvent("Step: " + step + ", Mult: " + (Mult + IncrMult) + ", IncrMult: " + IncrMult);
            p.ProgressAnalysisEvent_RaiseEvent(Convert.ToInt16(Math.Min(1d, _t / _lastPseudoTime)));
            UpdatePtarget(p, Collections, an, Combination, Iteration); //qui c'è Mult; multiply each node in cLnod by Ptarget, adding values to Plod
            ApplyLoadDomain(p, Collections, IncrMult);
            ModelLoadOperations.IncrLocalLoadsApplied(Collections, IncrMult);
        }

        internal override int Update(Collections Collections, Program p, Analysis an)
        {
            Iteration++;       

            ModelManager.updateDomain(Collections, p.LS, State);

            U += p.LS.GetX();

            return 0;
        }
        internal override bool Commit(Collections Collections, Analysis an, double disp, int idDofMaxDispl, ref bool HasDomainChanged)
        {
            U_commited.CopyFrom(U);

            // dt is recomputed from the current _t and Mult through GetIncrement. Within one
            // segment it is the same fixed fraction of the segment span every step.
            _t = _t + GetDt(_t, Mult);

            // Returns true once the end of the load function is reached or passed, which ends the
            // analysis loop.
            return _t >= _lastPseudoTime;
        }

        internal override double GetTime()
        {
            return _t;
        }

        private void GetInitialTimeAndForce(SortedList<int, LoadFunctionItem> LFitems, out double firstTime, out double lastTime)
        {
            // Extremes are taken over pseudoTime values. Mult, however, comes from the first item
            // by key, so the two coincide only if key order follows pseudoTime order.
            firstTime = LFitems.Min(x => x.Value.pseudoTime);
            lastTime = LFitems.Max(x => x.Value.pseudoTime);

            Mult = LFitems.First().Value.multiplier;
        }

        public double GetDt(double t, double F)
        {
            GetIncrement(t, F, out double dt, out double df);
            return dt;
        }
        public double GetIncrMult(double t, double F)
        {
            GetIncrement(t, F, out double dt, out double df);
            return df;
        }
        /// <summary>
        /// Returns one step's time increment dt and load increment df. The load increment is scaled
        /// by State.Analysis.Mult, and F is the multiplier already applied.
        /// </summary>
        private void GetIncrement(double t, double F, out double dt, out double df)
        {
            // If another DiscrVal would reach the last item, the step jumps exactly to the last
            // point. Example: last pseudoTime 1.0, t=0.8, DiscrVal=0.25 gives dt=0.2 and df = last
            // multiplier × Analysis.Mult − F.
            if (LFitems.Last().Value.pseudoTime - 1e-05 < (t + LF.DiscrVal))
            {
                dt = LFitems.Last().Value.pseudoTime - t;
                df = LFitems.Last().Value.multiplier * State.Analysis.Mult - F;
            }
            else
            {
                // t1/F1 is the last item at or before t, and t2/F2 is the first item after it,
                // with 1e-05 tolerance. TakeWhile and SkipWhile rely on the items being in
                // ascending pseudoTime order.
                double t1 = LFitems.TakeWhile(x => x.Value.pseudoTime - 1e-05 <= t).Last().Value.pseudoTime;
                double t2 = LFitems.SkipWhile(x => x.Value.pseudoTime - 1e-05 <= t).First().Value.pseudoTime;
                double F1 = LFitems.TakeWhile(x => x.Value.pseudoTime - 1e-05 <= t).Last().Value.multiplier;
                double F2 = LFitems.SkipWhile(x => x.Value.pseudoTime - 1e-05 <= t).First().Value.multiplier;
                double discrVal = Math.Round(LF.DiscrVal, 8);
                int incrNum;
                if (!LF.typeDiscr)
                {
                    // Time-based subdivision. For example t1=0, t2=1 and DiscrVal=0.3 give
                    // ceil(3.33)=4 increments, so dt=0.25.
                    incrNum = (int)Math.Ceiling((t2 - t1) / discrVal);
                }
                else
                {
                    // Load-based subdivision. For example F1=0, F2=1 and DiscrVal=0.3 give
                    // floor(3.33)=3; the 0.1 remainder adds one, making 4. If F1 equals F2, the
                    // count would be 0, so it becomes 1, which avoids dividing by zero.
                    incrNum = (int)Math.Floor(Math.Abs(F2 - F1) / discrVal);
                    if (Math.Abs((F2 - F1) % discrVal) > 1e-05 || incrNum == 0)
                        incrNum += 1;
                }

                // Both increments divide the whole segment, not the remainder after t. Every step
                // inside a segment therefore has the same dt and df.
                df = (F2 - F1) / incrNum * State.Analysis.Mult;
                dt = (t2 - t1) / incrNum;
            }
        }
    }
}
