/*
 * Drives a static nonlinear analysis by arc-length control: each step scales a reference load
 * pattern by a load factor chosen so that the displacement increment on a set of controlled dofs
 * has a prescribed length. domainChanged allocates the work vectors, signs the reference load by
 * the current load-function segment and picks the controlled dofs. NewStep solves the predictor,
 * and Update, called per equilibrium iteration, solves the constraint for the load-factor
 * correction. Commit stores the converged state, tests the target displacement, moves on to the
 * next segment and rescales the arc.
 */
using System;
using System.Collections.Generic;
using EventLoggerAndDebug;
using MatrixManager;
using ModelLibrary;
using Objects.Analyses;
using UtilityLibrary;
using static ModelManagement.ComputationalElementsOperations.FrameSDBHOperations;
using static ModelManagement.Load.ModelLoadOperations;
using static ModelManagement.ComputationalElementsOperations.ModelPointOperations;

// Implementazione Bhattacharyya

namespace SolverRuntime.Integrator
{
    class ArcLength : StaticIntegrator
    {
        /// <summary>
        /// Exponent of the iteration-ratio scaling of arcLength2 in Commit.
        /// </summary>
        private double n = 0.5;
        /// <summary>
        /// Index of the load-function item that ends the current segment; the segment runs from the
        /// item before it, so the list needs at least two items.
        /// </summary>
        private int currentLFitem = 1;

        /// <summary>
        /// Displacement that ends the current segment: the base target times the multiplier of item
        /// currentLFitem.
        /// </summary>
        double targetDisplacement;
        double targetDisplacementBase;
        private double arcLength2; // raggio dell'arco di circonferenza sul quale CRISI() cerca il punto di ritorno (vedi Bate e Wilson)
        /// <summary>
        /// Weight of the load-factor term in the arc constraint; it is only ever set to 0.0, so the
        /// constraint uses displacements alone.
        /// </summary>
        private double alpha2;
        private bool arcLengthSet;
        /// <summary>
        /// Displacement due to the reference load phat, solved with the current stiffness.
        /// </summary>
        private Vector deltaUhat;
        /// <summary>
        /// Residual displacement correction read from the linear system at the start of each
        /// Update.
        /// </summary>
        private Vector deltaUbar;
        private Vector deltaU;
        /// <summary>
        /// Displacement accumulated over the current step; it is the vector whose length the
        /// constraint measures.
        /// </summary>
        private Vector deltaUstep;
        Vector phat;
        /// <summary>
        /// Unsigned reference load; phat is this vector times the sign of the segment's multiplier
        /// change.
        /// </summary>
        Vector phat_ref;
        private double deltaLambdaStep;
        private double currentLambda;
        /// <summary>
        /// Indices of the controlled dofs; a single -1 means all dofs are used.
        /// </summary>
        int[] dofs;
        List<Objects.Analyses.LoadFunctionItem> LFitems ;

        internal ArcLength()
        {
        }

        internal override void domainChanged(Program p, Collections Collections, int size)
        {
            // On first use every vector is allocated; later calls reallocate only when the system
            // size changes.
            if (deltaUhat == null)
            {
                deltaUhat = new Vector(size);
                deltaUbar = new Vector(size);
                deltaUstep = new Vector(size);
                deltaU = new Vector(size);
                phat = new Vector(size);
                phat_ref = new Vector(size);
                // Filled from Ptarget on allocation, and again on a resize.
                phat_ref.addVector(0, ModelManager.Ptarget, 1);
            }
            else if (deltaUhat != null && deltaUhat.sz != size)
            {
                // domain is changed, vectors are deleted and resized
                deltaUhat = null;
                deltaUbar = null;
                deltaUstep = null;
                deltaU = null;
                phat = null;
                deltaUhat = new Vector(size);
                deltaUbar = new Vector(size);
                deltaUstep = new Vector(size);
                deltaU = new Vector(size);
                phat = new Vector(size);
                phat_ref = new Vector(size);
                phat_ref.addVector(0, ModelManager.Ptarget, 1);
            }
            // Every call starts a fresh segment: increments and load factors are zeroed and the
            // arc radius is reloaded from Dr2.
            deltaUhat.Zero();
            deltaUbar.Zero();
            deltaUstep.Zero();
            deltaU.Zero();
            phat.Zero();
            currentLambda = 0.0;
            deltaLambdaStep = 0.0;

            LFitems = Collections.GetListLoadFunctionItems(State.Analysis.LoadFunctionKey);

            targetDisplacementBase = State.Analysis.TargetDisplacement;
            arcLength2 = State.Analysis.Dr2;
            arcLengthSet = false;
            alpha2 = 0.0;
            // Example: multipliers 0, 1, 0.5. For item 1, IncrMult is 1, phat equals phat_ref and
            // the target is the base times 1. For item 2, IncrMult is -0.5, phat is the negated
            // reference and the target is the base times 0.5. Equal multipliers give a zero phat
            // and the warning below.
            double IncrMult = LFitems[currentLFitem].multiplier - LFitems[currentLFitem - 1].multiplier; 
            targetDisplacement = targetDisplacementBase * LFitems[currentLFitem].multiplier;

            phat.addVector(0.0, phat_ref, Math.Sign(IncrMult));


            ModelManager.Ptarget = phat;

            if (Math.Abs(phat.Max() - phat.Min()) < DefaultValues.TollZeroForce)
                Logger.Log("WARNING ArcLength.domainChanged(): zero reference load", DebugLevel.Errors);


            // Controlled dofs are chosen once, and later segments keep them.
            if (dofs == null)
            {
                // With Bhattacharyya and MasterPoint -10, the dof with the largest positive
                // product of displacement and reference load is chosen. If no product is positive,
                // maxCounting stays -1 and GetVect then uses the full vectors.
                if (State.Analysis.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.Bhattacharyya && State.Analysis.MasterPoint == -10)
                {
                    p.LS.SetB(phat);
                    p.LS.numericFactorization();
                    p.IndexFactK = p.LS.Solve();
                    if (p.IndexFactK != 0)
                    {
                        p.LogAnalysisEvent_RaiseEvent(string.Format("ArcLength.NewStep(): Stiffness Matrix is singular!"));
                        // Returning here leaves dofs null, so the next call tries the selection
                        // again.
                        return;
                    }

                    deltaUhat = p.LS.GetX();
                    double k1 = 0;
                    double h = 0;
                    int maxCounting = -1;


                    for (int i = 0; i < p.LS.N; i++)
                    {
                        k1 = Math.Max(p.LS.GetX(i) * phat.Get(i), 0);
                        if (k1 >h)
                        {
                            h = k1;
                            maxCounting = i;
                        }
                    }
                    dofs = new int[1] { maxCounting };
                }
                else
                {
                    dofs = ModelManagement.ComputationalElementsOperations.ModelPointOperations.GetDofs(Collections, State.Analysis);
                }
            }
        }

        internal override void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int Combination, int Step, int idDof)
        {
            this.Step = Step;
            Iteration = 0;
            // When UpdatePtarget reports a change, phat is rebuilt from the new Ptarget with the
            // current segment's sign.
            if (UpdatePtarget(p, Collections, an, Combination, Iteration))
            {
                double IncrMult = LFitems[currentLFitem].multiplier - LFitems[currentLFitem - 1].multiplier;
                phat.addVector(0, ModelManager.Ptarget, Math.Sign(IncrMult));
            }

            LS.SetB(phat);
            p.IndexFactK = LS.Solve();
            if (p.IndexFactK != 0)
            {
                p.LogAnalysisEvent_RaiseEvent(string.Format("ArcLength.NewStep(): Stiffness Matrix is singular!"));
                return;
            }
            deltaUhat = LS.GetX();
            Vector temp = deltaUhat;

            // With MasterPoint -10 the single controlled dof is replaced each step by the one
            // passed in, overriding the choice made in domainChanged.
            if(an.MasterPoint == -10)
            {
                dofs[0] = idDof;
            }

            int mltplier = dofs.Length;
            // The radius comes from Dr2 on the first step, and on every step when UpdateDr2 is
            // off; with UpdateDr2 on, later steps keep the value that Commit rescaled.
            // Bhattacharyya multiplies it by the number of controlled dofs, so Dr2 acts per dof.
            if (!arcLengthSet || !an.UpdateDr2)
            {
            arcLength2 = an.Dr2;
            if (an.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.Bhattacharyya)
            {
                arcLength2 *= mltplier;
            }
            arcLengthSet = true;
            }

            Vector deltaUhat1 = GetVect(temp);
            Vector phat1 = GetVect(phat);
            // Predictor load factor from lambda² times (deltaUhat·deltaUhat + alpha2) = arcLength2
            // on the controlled components. Example: arcLength2 4 and one dof with deltaUhat 0.5
            // give lambda = sqrt(4 / 0.25) = 4.
            double lambda = Math.Sqrt(arcLength2 / ((deltaUhat1 ^ deltaUhat1) + alpha2));
            if (an.IsMaxArcLengthRay)
            {
                double a = an.MaxArcLengthRay;
                double aSquared = Math.Pow(a, 2);

                // Capping rescales the radius so that the recomputed lambda equals a, since alpha2
                // is zero; with a = 2 and deltaUhat·deltaUhat = 0.25 the radius becomes 1 and
                // lambda becomes 2.
                if (lambda > a)
                {
                    if (an.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.Bhattacharyya)
                    {
                        arcLength2 = Math.Abs(aSquared * (((deltaUhat1 ^ deltaUhat1) / mltplier) + alpha2));
                        arcLength2 *= mltplier;
                    }
                    else
                    {
                        arcLength2 = Math.Abs(aSquared * ((deltaUhat1 ^ deltaUhat1) + alpha2));
                    }

                    lambda = Math.Sqrt(arcLength2 / ((deltaUhat1 ^ deltaUhat1) + alpha2));
                }
                   
            }
            // Flips lambda when the controlled displacement opposes phat, so the reference load
            // does non-negative work over the predictor.
            if (lambda * (deltaUhat1 ^ phat1) < 0.0)
                lambda *= -1;

           

            // Per-dof radius, used only in the log message.
            double averageInit = Math.Sqrt(arcLength2);
            if(an.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.Bhattacharyya)
            {
                averageInit = Math.Sqrt(arcLength2 / dofs.Length);
            }

            p.LogAnalysisEvent_RaiseEvent(string.Format("Step {0} solving: dr={1} cm, dLambda={2}", Step, UtilityLibrary.Matematics.Operations.ArrotondaNumero(averageInit, 4, "F"), UtilityLibrary.Matematics.Operations.ArrotondaNumero(lambda, 4, "F")));


            // The step's load increment, displacement increment and running totals all start from
            // the predictor, and Update adds its corrections to them.
            deltaLambdaStep = lambda;
            currentLambda += lambda;
            ModelManagement.Load.ModelLoadOperations.IncrLocalLoadsApplied(Collections, lambda);

            deltaU.CopyFrom(temp);
            deltaU *= lambda;
            deltaUstep.CopyFrom(deltaU);
            U += deltaU;

            // LS is left holding the predictor increment, and Fext grows by Ptarget times lambda
            // before the domain update.
            LS.SetX(deltaU);
            // phat already carries the segment's sign, so Fext grows in the direction of the load
            // function segment, as the displacement does.
            ApplyLoadDomain(p, Collections, lambda);
            ModelManager.updateDomain(Collections, LS, State);
        }

        internal override int Update(Collections Collections, Program p, Analysis an)
        {
            Iteration++;


            LinearSystem LS = p.LS;

            // Must be read before the solve below, which overwrites the solution with deltaUhat;
            // whatever LS holds on entry is taken as the residual correction.
            Vector v = LS.GetX();

            deltaUbar.CopyFrom(v);
            LS.SetB(phat);

            LS.Solve();
            deltaUhat = LS.GetX();

            Vector deltaUhat1 = GetVect(deltaUhat);
            Vector deltaUbar1 = GetVect(deltaUbar);
            Vector deltaUstep1 = GetVect(deltaUstep);


            // Coefficients of a·λ² + b·λ + c = 0, expanded from |deltaUstep + deltaUbar +
            // λ·deltaUhat|² + alpha2·(deltaLambdaStep + λ)² = arcLength2; c leaves out
            // deltaUstep·deltaUstep + alpha2·deltaLambdaStep², which that constraint sets equal to
            // arcLength2.
            double a = alpha2 + ((deltaUhat1) ^ (deltaUhat1));
            double b = alpha2 * deltaLambdaStep + ((deltaUhat1) ^ (deltaUbar1)) + ((deltaUstep1) ^ (deltaUhat1));
            b *= 2;
            double c = 2 * ((deltaUstep1) ^ (deltaUbar1)) + ((deltaUbar1) ^ (deltaUbar1));

            double lambda;
            // With no controlled tangent displacement and alpha2 at zero the equation is linear;
            // -10 reports that neither remaining term depends on lambda.
            if (a == 0)
            {
                if (b == 0)
                {

                    Error.Add("Error in ArcLength::update()>100: zero reference load and b is set to zero");
                    return -10;

                }
                else
                    lambda = -c / b;
            }
            else
            {
                double discriminant = b * b - 4 * a * c;
                // No real root: the fallback makes the new increment orthogonal to the step so
                // far, deltaUstep·(deltaUbar + λ·deltaUhat) + alpha2·deltaLambdaStep·λ = 0, then
                // applies the same sign rule as the predictor.
                if (discriminant < 0)
                {
                    a = deltaUstep1 ^ deltaUbar1;
                    b = (deltaUstep1 ^ deltaUhat1) + alpha2 * deltaLambdaStep;

                    if (b == 0)
                    {
                        Error.Add("Error in ArcLength::update()>200: zero reference load or denominator is set to zero");
                        return -10;

                    }

                    lambda = -a / b;
                    Vector phat1 = GetVect(phat);
                    if (lambda * (deltaUhat1 ^ phat1) < 0.0)
                        lambda *= -1;
                }
                else
                {
                    double ca = 2 * a;
                    double sqt = Math.Sqrt(discriminant);
                    double lambda1 = (-b + sqt) / ca;
                    double lambda2 = (-b - sqt) / ca;

                    // lambda che mi permette di scegliere correttamente il segno corrispondente alla reale avanzata dello spostamento
                    double djdl = deltaUhat1 ^ deltaUstep1;
                    // Chooses the root that keeps the step moving forward: projectedStep is the projected
                    // step after lambda1, and a positive value selects lambda1.
                    double projectedStep = (deltaUstep1 ^ deltaUstep1) + (deltaUbar1 ^ deltaUstep1) + lambda1 * djdl;

                    // Example: deltaUstep 1, deltaUbar 0 and deltaUhat 1 on one dof give a 1, b 2
                    // and c 0, so the roots are 0 and -2. The projection is 1, so lambda1 = 0
                    // keeps the step at length 1, while -2 would reverse it to -1.
                    if (projectedStep > 0.0)
                        lambda = lambda1;
                    else
                        lambda = lambda2;
                    
                }
            }

            // Total correction for this iteration is deltaUbar plus lambda times deltaUhat; it is
            // added to the step and to U, and placed in LS.
            deltaU.CopyFrom(deltaUbar);
            deltaU.addVector(1.0, deltaUhat, lambda);

            deltaUstep += deltaU;

            deltaLambdaStep += lambda;
            currentLambda += lambda;
            U += deltaU;
            LS.SetX(deltaU);

            ModelManager.updateDomain(Collections, LS, State);
            // Ptarget is refreshed before ApplyLoadDomain, so the correction lambda scales the
            // current Ptarget when Fext is raised.
            UpdatePtarget(p, Collections, an, State.Combination, Iteration);

            ApplyLoadDomain(p, Collections, lambda);
            return 0;
        }

        internal  Vector GetVect(Vector U)
        {
            // Returns the input itself, not a copy, when all dofs are used; otherwise returns a
            // new vector of the controlled components in dofs order, skipping -1 entries.
            if (dofs.Length == 1 && dofs[0] == -1)
                return U;

            Vector vec = new Vector(dofs.Length);

            for (int i = 0; i < dofs.Length; i++)
            {
                if (dofs[i] != -1)
                {
                    vec.Set(i, U.Get(dofs[i]));
                }
            }

            return vec;


        }


        internal override bool Commit(Collections Collections, Analysis an, double disp, int idDofMaxDispl, ref bool HasDomainChanged)
        {

            U_commited.CopyFrom(U);

            bool HasTerminated;

            // The segment's direction picks the termination test: a rising segment ends once disp
            // reaches the target from below, and a falling one once disp drops to it.
            double IncrMult = LFitems[currentLFitem].multiplier - LFitems[currentLFitem - 1].multiplier;

            if (IncrMult > 0.0)
                HasTerminated = (disp >= targetDisplacement);
            else
                HasTerminated = (disp <= targetDisplacement);


            // While further segments remain, HasDomainChanged is raised and termination is
            // cleared; domainChanged is where the new segment's sign and target are set.
            if (HasTerminated && currentLFitem < LFitems.Count - 1)
            {
                currentLFitem += 1;
                HasDomainChanged = true;
                HasTerminated = false;
            }


            if (an.UpdateDr2)
            {
                // Rescales the radius by (DesiredIterations / Iteration)^0.5: with 4 desired and
                // 16 used it halves, and with 1 used it doubles.
                arcLength2 *= Math.Pow(Convert.ToDouble(an.DesiredIterations) / Iteration, n);
            }

            if (an.IsMaxArcLengthRay && arcLength2 > an.MaxArcLengthRay)
            {
                arcLength2 = an.MaxArcLengthRay;
            }


            return HasTerminated;
        }


        /// <summary>
        /// The step number serves as pseudo-time.
        /// </summary>
        internal override double GetTime()
        {
            return Step;
        }
    }
}
