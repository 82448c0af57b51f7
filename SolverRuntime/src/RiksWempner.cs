/*
 * Traces a static equilibrium path by arc-length control: the load factor lambda scales a
 * reference load phat, and each step is held to a set length measured on chosen control DOFs.
 * domainChanged resets the step state, reads the load-function items and picks the control DOFs.
 * NewStep solves K·û = phat and takes a first increment Δλ·û sized by the arc length. Each Update
 * then solves a quadratic for the load correction that keeps the step at that length. Commit moves
 * to the next load-function segment when the target displacement is reached and can adapt the arc
 * length to the iteration count.
 */
using UtilityLibrary;
using UtilityLibrary.Matematics;
using ModelLibrary;
using System.Collections.Generic;
using System;
using MatrixManager;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Load;
using Objects;
using Objects.Analyses;
using Tipi = UtilityLibrary.Tipi;

namespace SolverRuntime
{
    namespace Integrator
    {
        internal class RiksWempner : StaticIntegrator
        {
            private double targetDisplacement = 0.0;
            private double targetDisplacementBase = 0.0;

            private double n = 0.5;
            /// <summary>
            /// Squared arc length; alpha2 weights the load factor in the constraint and is reset to
            /// 0 in domainChanged, so only displacements count.
            /// </summary>
            private double arcLength2 = 0;
            private double alpha2 = 0;
            /// <summary>
            /// deltaUhat is the displacement under phat, deltaUbar the residual correction of the
            /// current iteration, deltaUstep the sum of increments in this step, and deltaU the
            /// latest increment.
            /// </summary>
            private Vector deltaUhat = null;
            private Vector deltaUbar = null;
            private Vector deltaU = null;
            private Vector deltaUstep = null;
            private Vector phat = null;
            /// <summary>
            /// phat is the reference load carrying the sign of the current load-function segment;
            /// phat_ref keeps the pattern before that sign is applied.
            /// </summary>
            private Vector phat_ref = null;

            private double deltaLambdaStep = 0.0;
            private double currentLambda = 0.0;

            /// <summary>
            /// Index into LFitems starting at 1, so at least two items must exist; each segment
            /// runs from item currentLFitem − 1 to currentLFitem.
            /// </summary>
            private int currentLFitem = 1;

            /// <summary>
            /// Control DOFs; a single −1 means the full vector is used.
            /// </summary>
            private int[] dofs = null;

            List<LoadFunctionItem> LFitems;

            internal RiksWempner() : base() { }

            internal override void domainChanged(Program p, Collections Collections, int size)
            {
               

                if (deltaUhat == null)
                {
                    deltaUhat = new Vector(size);
                    deltaUbar = new Vector(size);
                    deltaUstep = new Vector(size);
                    deltaU = new Vector(size);
                    phat = new Vector(size);
                    phat_ref = new Vector(size);
                    // The reference load is captured from Ptarget when first allocated and
                    // recaptured on a resize, so later direction flips start from that pattern.
                    phat_ref.addVector(0.0, ModelManager.Ptarget, 1.0);
                }
                else if (deltaUhat != null && deltaUhat.sz != size)
                {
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
                    phat_ref.addVector(0.0, ModelManager.Ptarget, 1.0);
                }

                // Every call restarts the step state and the load factor from zero.
                deltaUhat.Zero();
                deltaUbar.Zero();
                deltaUstep.Zero();
                deltaU.Zero();
                phat.Zero();

                currentLambda = 0;
                deltaLambdaStep = 0;
                LFitems = Collections.GetListLoadFunctionItems(State.Analysis.LoadFunctionKey);
                targetDisplacementBase = State.Analysis.TargetDisplacement;
                arcLength2 = State.Analysis.Dr2;
                alpha2 = 0;

                // Example: multipliers 0 then 1 give phat = phat_ref and a target of 1·base; 1
                // then −1 give multDiff = −2, so phat = −phat_ref and the target is −base, which
                // Commit compares by absolute value.
                double multDiff = LFitems[currentLFitem].multiplier - LFitems[currentLFitem - 1].multiplier;
                targetDisplacement = targetDisplacementBase * LFitems[currentLFitem].multiplier;
                phat.addVector(0.0, phat_ref, Math.Sign(multDiff));

                ModelManager.Ptarget = phat;


                // Warns when the spread between the largest and smallest entry is below
                // TollZeroForce; the run continues.
                if (Math.Abs(phat.Max(false) - phat.Min()) < DefaultValues.TollZeroForce)
                {
                    EventLoggerAndDebug.Logger.Log("WARNING ArcLength.domainChanged(): zero reference load", EventLoggerAndDebug.DebugLevel.Warning);
                }

                if (dofs == null)  // Find point where load is applied
                {
                    // Automatic control DOF for the Classic procedure: solve K·x = phat and keep
                    // the DOF with the largest positive product x_i·p_i. If no product is
                    // positive, imax stays −1, which GetVect treats as all DOFs; a singular matrix
                    // returns with dofs still null.
                    if (State.Analysis.ArcLengthProcedure == Tipi.ArcLengthProcedureEnum.Classic && State.Analysis.MasterPoint == -10)
                    {
                        p.LS.SetB(phat);
                        p.LS.numericFactorization();
                        p.IndexFactK = p.LS.Solve();


                        if (p.IndexFactK != 0)
                        {
                            p.LogAnalysisEvent_RaiseEvent("ArcLength.NewStep(): Stiffness Matrix is singular!");
                            return;
                        }
                        deltaUhat = p.LS.GetX();
                        double val = 0;
                        double minVal = 0;
                        int imax = -1;
                        for (int i = 0; i < p.LS.N; i++)
                        {
                            val = Math.Max(p.LS.GetX(i) * phat.Get(i), 0);
                            if (val > minVal)
                            {
                                minVal = val;
                                imax = i;
                            }

                        }
                        dofs = new int[1] { imax };

                    }
                    else
                        dofs = ModelPointOperations.GetDofs(Collections, State.Analysis);
                }
            }

            internal override void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int Combination, int Step, int idDof)
            {
                this.Step = Step;
                Iteration = 0;

                // When loads were reassembled, phat is rebuilt from the new Ptarget with the
                // segment sign.
                if (UpdatePtarget(p, Collections, an, Combination, Iteration))
                {
                    double multDiff = LFitems[currentLFitem].multiplier - LFitems[currentLFitem - 1].multiplier;
                    phat.addVector(0.0, ModelManager.Ptarget, Math.Sign(multDiff));
                }
                
                LS.SetB(phat);
                p.IndexFactK = LS.Solve();
                if (p.IndexFactK != 0)
                {
                    p.LogAnalysisEvent_RaiseEvent("ArcLength.NewStep(): Stiffness Matrix is singular!");
                    return;
                }

                deltaUhat = LS.GetX();
                Vector deltaUhat_full = deltaUhat;

                // With MasterPoint −10, the single control DOF follows the idDof passed in on each
                // step.
                if (an.MasterPoint == -10)
                {
                    dofs[0] = idDof;
                }

                int nDofs = dofs.Length;

                // Without UpdateDr2 each step starts from Dr2; otherwise the value adapted in
                // Commit carries over.
                if (!an.UpdateDr2)
                    arcLength2 = an.Dr2;
                if (an.ArcLengthProcedure == Tipi.ArcLengthProcedureEnum.Classic) 
                {
                    arcLength2 *= nDofs;
                }

                Vector deltaUhat_vect = GetVect(deltaUhat_full);
                Vector phat_vect = GetVect(phat);


                // First load increment Δλ = sqrt(ds² / (ûᵀû + alpha2)); for example ds² = 4, ûᵀû =
                // 1 and alpha2 = 0 give Δλ = 2.
                double deltaLam = Math.Sqrt(arcLength2 / ((deltaUhat_vect ^ deltaUhat_vect) + alpha2));

                // If Δλ exceeds MaxArcLengthRay dr, the arc length is rescaled so that Δλ
                // recomputes to dr; with alpha2 = 0, both branches set ds² = dr²·ûᵀû.
                if (an.IsMaxArcLengthRay)
                {
                    var dr = an.MaxArcLengthRay;
                    var d = Math.Pow(dr, 2);
                    if (deltaLam > dr)
                    {
                        if (an.ArcLengthProcedure == Tipi.ArcLengthProcedureEnum.Classic)
                        {
                            arcLength2 = Math.Abs(d * ((deltaUhat_vect ^ deltaUhat_vect) / nDofs + alpha2));
                            arcLength2 *= nDofs;
                        }
                        else
                            arcLength2 = Math.Abs(d * ((deltaUhat_vect ^ deltaUhat_vect) + alpha2));

                        
                        deltaLam = Math.Sqrt(arcLength2 / ((deltaUhat_vect ^ deltaUhat_vect) + alpha2));
                    }
                }

                // Δλ is still positive here, so it is negated exactly when ûᵀphat over the control
                // DOFs is negative.
                if (deltaLam * (deltaUhat_vect ^ phat_vect) < 0)
                    deltaLam *= -1;

                double lunghezzaArco = Math.Sqrt(arcLength2);
                if (an.ArcLengthProcedure == Tipi.ArcLengthProcedureEnum.Classic)
                {
                    // Logged and stored arc length is per control DOF, undoing the scaling above.
                    lunghezzaArco = Math.Sqrt(arcLength2 / dofs.Length);
                    arcLength2 /= dofs.Length;
                }

                p.LogAnalysisEvent_RaiseEvent(String.Format("Step {0} solving: dr={1} cm, dLambda={2}", this.Step, Operations.ArrotondaNumero(lunghezzaArco, 4, "F"), Operations.ArrotondaNumero(deltaLam, 4, "F")));


                // The first increment is Δλ·û; it seeds deltaUstep, which Update uses as the
                // reference direction.
                deltaLambdaStep = deltaLam;
                currentLambda += deltaLam;

                ModelLoadOperations.IncrLocalLoadsApplied(Collections, deltaLam);

                deltaU.CopyFrom(deltaUhat_full);
                deltaU *= deltaLam;
                deltaUstep.CopyFrom(deltaU);
                U += deltaU;


               

                LS.SetX(deltaU);
                // Applied load uses the same increment as the displacement; the segment sign is
                // already carried by phat.
                ApplyLoadDomain(p, Collections, deltaLam);
                ModelManager.updateDomain(Collections, LS, State);
                return;
            }

            internal override int Update(Collections Collections, Program p, Analysis an)
            {
                
                // Counts corrections within this step; Commit uses the count to adapt the arc
                // length.
                Iteration++; 
                LinearSystem LS = p.LS;

                // The system's current solution is the residual correction ū; solving again with
                // phat gives a fresh û for the current matrix.
                Vector DeltaU_new = LS.GetX();

                deltaUbar.CopyFrom(DeltaU_new);
                LS.SetB(phat);
                LS.Solve();
                deltaUhat = LS.GetX();

                Vector deltaUhat_vect = GetVect(deltaUhat);
                Vector deltaUbar_vect = GetVect(deltaUbar);
                Vector deltaUstep_vect = GetVect(deltaUstep);

                // With s = deltaUstep, ‖s + ū + δλ·û‖² + alpha2·(Λ + δλ)² must equal ‖s‖² +
                // alpha2·Λ², which expands to arcA·δλ² + arcB·δλ + arcC = 0.
                double arcA = alpha2 + (deltaUhat_vect ^ deltaUhat_vect);
                double arcB = alpha2 * deltaLambdaStep + (deltaUhat_vect ^ deltaUbar_vect) + (deltaUstep_vect ^ deltaUhat_vect);
                arcB *= 2;
                double arcC = 2 * (deltaUstep_vect ^ deltaUbar_vect) + (deltaUbar_vect ^ deltaUbar_vect);

                double deltaLambda = 0;
                // If arcA is zero the equation is linear and δλ = −arcC/arcB; if arcB is also
                // zero, the method returns −10.
                if (arcA == 0)
                {
                    if (arcB == 0)
                    {
                        Error.Add("Error in ArcLength::update(): zero reference load and b is set to zero");
                        return -10;
                    }


                    deltaLambda = -arcC / arcB;
                }
                else
                {
                    // A negative discriminant returns −11, with the coefficients written to Error.
                    double arcDiscr = arcB * arcB - 4 * arcA * arcC;
                    if (arcDiscr < 0)
                    {//the root is imaginary
                        Error.Add("Error in ArcLength::update()");
                        Error.Add("imaginary roots due to multiple instability directions");
                        Error.Add("The initial load increment was too large:");
                        Error.Add(String.Format("a={0}, b={1}, c={2}, b^2-4ac={3}", arcA, arcB, arcC, arcDiscr));
                        return -11;
                    }

                    double arcDen = 2 * arcA;

                    double arcSqrt = Math.Sqrt(arcDiscr);
                    double deltaLambda1 = (-arcB + arcSqrt) / arcDen;
                    double deltaLambda2 = (-arcB - arcSqrt) / arcDen;

                    double udot2 = deltaUstep_vect ^ deltaUhat_vect;

                    // Picks the root whose new step s + ū + δλ1·û has a positive dot product with
                    // s, so the path keeps moving forward rather than doubling back; otherwise it
                    // takes the second root.
                    if ((deltaUstep_vect ^ deltaUstep_vect) + (deltaUbar_vect ^ deltaUstep_vect) + deltaLambda1 * udot2 >0)
                        deltaLambda = deltaLambda1;
                    else
                        deltaLambda = deltaLambda2;
                }

                // The increment ū + δλ·û is added to U and the step total, δλ to the load factors,
                // and the load increment is passed to ApplyLoadDomain.
                deltaU.CopyFrom(deltaUbar);
                deltaU.addVector(1.0, deltaUhat, deltaLambda);
                deltaUstep += deltaU;
                deltaLambdaStep += deltaLambda;
                currentLambda += deltaLambda;
                U += deltaU;

                LS.SetX(deltaU);

                ApplyLoadDomain(p, Collections, deltaLambda);
                ModelManager.updateDomain(Collections, LS, State);

                return 0;
            }

            /// <summary>
            /// Restricts a vector to the control DOFs. With a single −1 it returns the same vector
            /// object, and a −1 among several DOFs leaves that entry unset.
            /// </summary>
            internal Vector GetVect(Vector U)
            {
                if (dofs.Length == 1 && dofs[0] == -1)
                    return U;
                else
                {
                    Vector u = new Vector(dofs.Length);
                    for (int i = 0; i < dofs.Length; i++)
                    {
                        if (dofs[i] != -1)
                        {
                            u.Set(i, U.Get(dofs[i]));
                        }
                    }
                    return u;
                }
            }

            internal override bool Commit(Collections Collections, Analysis an, double disp, int idDofMaxDispl, ref bool HasDomainChanged)
            {
                U_commited.CopyFrom(U);

                // The step finishes once disp reaches the absolute target. While further
                // load-function items remain, it instead moves to the next segment, sets the
                // target to base·multDiff and raises HasDomainChanged.
                bool finish = (disp >= Math.Abs(targetDisplacement));

                if (finish && currentLFitem < LFitems.Count-1)
                {
                    currentLFitem++;
                    double multDiff = LFitems[currentLFitem].multiplier - LFitems[currentLFitem - 1].multiplier;
                    targetDisplacement = targetDisplacementBase * multDiff;
                    HasDomainChanged = true;
                    finish = false;
                }

                if (an.UpdateDr2)
                {
                    // ds² is multiplied by (DesiredIterations / Iteration)^0.5; for example 4
                    // desired and 16 used give a factor of 0.5.
                    arcLength2 *= Math.Pow(Convert.ToDouble(an.DesiredIterations) / Iteration, n);
                }

                if (an.IsMaxArcLengthRay)
                {
                    if (arcLength2 > an.MaxArcLengthRay)
                    {
                        arcLength2 = an.MaxArcLengthRay;
                    }
                }

                return finish;
            }

            internal override double GetTime()
            {
                // The pseudo time of this static run is the step number.
                return Step;
            }
        }
    }
}
