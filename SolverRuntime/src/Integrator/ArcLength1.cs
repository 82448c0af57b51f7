using System;
using System.Collections.Generic;

using MatrixManager;
using ModelLibrary;

using Objects.Analyses;
using ModelManagement;
using EventLoggerAndDebug;
using SolverRuntime.LineSearch;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Load;


namespace SolverRuntime.Integrator
{
    /// <summary>
    /// Arc-length integrator that adjusts the load factor each iteration so the correction stays on
    /// the arc; the analysis ends when the target displacement of the current load function item is
    /// reached.
    /// </summary>
    internal class ArcLength1 : StaticIntegrator
    {
        private double targetDisplacement;
        private double targetDisplacementBase;

        private double arcLength2;
        private double alpha2;

        private Vector deltaUhat; //  displacemnts due to unit resisting force
        private Vector deltaUbar;  // displacements d/t external loads
        private Vector deltaU, deltaUstep;
        private Vector phat, phat_ref;
        private double deltaLambdaStep;
        private double currentLambda;
        /// <summary>
        /// Exponent for adapting the arc length to the iteration count in Commit.
        /// </summary>
        private double n = 0.5;
        private int[] dofs;
        /// <summary>
        /// Starts at 1 because every use also reads item currentLFitem - 1; the list needs at least
        /// two items.
        /// </summary>
        private int currentLFitem = 1;
        List<LoadFunctionItem> LFitems;


        internal ArcLength1() : base() { }


        #region -------------------Overriden Methods-----------------------

        /// <summary>
        /// Set all class attributes to zero when soil region changes.
        /// </summary>
        internal override void domainChanged(Program p, Collections Collections, int size)
        {
            

            // phat_ref is filled from Ptarget whenever the vectors are allocated.
            if (deltaUhat == null)
            {
                deltaUhat = new Vector(size);
                deltaUbar = new Vector(size);
                
                deltaUstep = new Vector(size); 
                 
                deltaU = new Vector(size);
                
                phat = new Vector(size);
                phat_ref = new Vector(size);
                phat_ref.addVector(0.0, ModelManager.Ptarget, 1.0);
            }
            else if (deltaUhat != null)
            {
                if (deltaUhat.sz != size)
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

                    phat_ref = new Vector(size);
                    phat_ref.addVector(0.0, ModelManager.Ptarget, 1.0);
                    phat = new Vector(size);
                }
            }
            
            deltaUhat.Zero();
            
            deltaUbar.Zero();
            
            deltaUstep.Zero();

            
            deltaU.Zero();
            
            
            phat.Zero();
            

            this.currentLambda = 0.0;
            this.deltaLambdaStep = 0.0;

            LFitems = Collections.GetListLoadFunctionItems(State.Analysis.LoadFunctionKey);
            
            
            this.targetDisplacementBase = State.Analysis.TargetDisplacement;
            LoadFunctionItem item = LFitems[this.currentLFitem];
            targetDisplacement = this.targetDisplacementBase * item.multiplier;


            arcLength2 = State.Analysis.Dr2;
            alpha2 = 0.0;

            double diffLF = LFitems[this.currentLFitem].multiplier - LFitems[this.currentLFitem - 1].multiplier;
            // Reference load with the sign of the load function slope, so unloading segments push
            // in reverse.
            phat.addVector(0.0, phat_ref, Math.Sign(diffLF));

            // Ptarget now refers to phat itself, so later changes to phat show through it.
            ModelManager.Ptarget = phat;

            // A flat phat with zero spread only logs a warning; Update later returns -10 if the
            // denominator becomes zero.
            if (Math.Abs(phat.Max(false) - phat.Min()) < DefaultValues.TollZeroForce)                             
                Logger.Log("WARNING ArcLength.domainChanged(): zero reference load", DebugLevel.Warning_High);

            if (dofs == null)
            {
                // MasterPoint -10 with the plain arc-length method picks the DOF with the largest
                // positive x·p product from a first solve under the reference load.
                if (State.Analysis.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.ArcLengthMethod && State.Analysis.MasterPoint == -10)
                {
                    //calculo KT a primo passo 
                    p.LS.SetB(phat);
                    p.LS.numericFactorization();
                    p.IndexFactK = p.LS.Solve();
                    if (p.IndexFactK != 0)
                    {
                        p.LogAnalysisEvent_RaiseEvent("ArcLength.NewStep(): Stiffness Matrix is singular!");
                        return;
                    }
                    //le componenti di deltaUhat sono la derivata di ogni DOF nei vari punti d'ingresso
                    //il DOF a derivata maggiore è scelto per calcolare lo spostamento (arclengthmethod)
                    deltaUhat = p.LS.GetX();
                    double maxDeriv = 0.0;
                    double curDeriv = 0.0;
                    // Stays -1 if no DOF has a positive product; GetVect then treats it as the
                    // full system.
                    int indexDoFMaxDeriv = -1;
                    for (int i = 0; i < p.LS.N; i++)
                    {
                        curDeriv = Math.Max(p.LS.GetX(i) * phat.Get(i) ,0.0);
                        if (curDeriv > maxDeriv)
                        {
                            maxDeriv = curDeriv;
                            indexDoFMaxDeriv = i;
                        }
                    }
                    dofs = new int[1] { indexDoFMaxDeriv };
                }
                else
                {
                    dofs = ModelPointOperations.GetDofs(Collections, State.Analysis);
                }
            }

        }

        /// <summary>
        /// Calculates the first step using equation (7) of Crisfield (eq/ 6.26 of
        /// Felippa).  Node however that p0 != K U0 or the answer obtained will be
        /// incorrect!  p0 = L x PV, where L = load factor, PV = load pattern.
        /// </summary>
        internal override void NewStep(Program p,
                                    Collections Collections,
                                    LinearSystem LS,
                                    Analysis an,
                                    int Combination,
                                    int Step,
                                    int idDof)
        {
            this.Step = Step;
            this.Iteration = 0;

            // When Ptarget changed, phat is rebuilt from it with the current load-function sign.
            if (UpdatePtarget(p, Collections, an, Combination, Iteration))
            {
                double diffLFPtarget = LFitems[this.currentLFitem].multiplier - LFitems[this.currentLFitem - 1].multiplier;
                phat.addVector(0.0, ModelManager.Ptarget, Math.Sign(diffLFPtarget));
            }

            LS.SetB(phat);
            // Only a back-substitution; the stiffness must already be factorised.
            p.IndexFactK = LS.Solve();

            if (p.IndexFactK != 0)
            {
                p.LogAnalysisEvent_RaiseEvent("ArcLength.NewStep(): Stiffness Matrix is singular!");
                return;
            }


            // dhat -- delta Uhat at step, is the solution for the partial displacements 
            // solve for the partial displacments (i.e. dhat). K(d0) delta U hat = P
            deltaUhat = LS.GetX();
            
            // Same vector as deltaUhat, not a copy.
            Vector serviceDeltaUhat = deltaUhat;

            // solve for change in load factor at this step

            if (an.MasterPoint == -10)
                dofs[0] = idDof; //recupero il DOF corretto se la scelta è arbitraria
            int numDof = dofs.Length; 

            if (!an.UpdateDr2)
                arcLength2 = an.Dr2;
            // The plain method scales the arc length by the number of controlled DOFs so it works
            // per DOF.
            if (an.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.ArcLengthMethod)
                arcLength2 *= numDof;

            Vector serviceUx = GetVect(serviceDeltaUhat);
            Vector serviceUr = GetVect(phat);


            // Example: arcLength2 4, deltaUhat·deltaUhat on the controlled DOFs 16, alpha2 0 gives
            // dLambda = sqrt(4/16) = 0.5. A zero product divides by zero.
            double deltaLambdaTemp = Math.Sqrt(arcLength2 / ((serviceUx ^ serviceUx) + alpha2));

            // check if norm of deltaU step is greater than max arclength
            if (an.IsMaxArcLengthRay)
            {
                double maxArcLength = an.MaxArcLengthRay;
                double maxArcLength2 = System.Math.Pow(maxArcLength, 2);
                if (deltaLambdaTemp > maxArcLength)
                {
                    if (an.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.ArcLengthMethod)
                    {
                        // Back-solved so the recomputed dLambda equals maxArcLength: dLambda² =
                        // arcLength2/(u·u + alpha2).
                        arcLength2 = Math.Abs(maxArcLength2 * ((serviceUx ^ serviceUx) / numDof + alpha2));
                        arcLength2 *= numDof;
                    }
                    else
                    {
                        arcLength2 = Math.Abs(maxArcLength2 * ((serviceUx ^ serviceUx) + alpha2));
                    }
                    deltaLambdaTemp = Math.Sqrt(arcLength2 / ((serviceUx ^ serviceUx) + alpha2));
                }
            }


            //Aggiustamento finale segno deltaLambdaStep
            if (deltaLambdaTemp * (serviceUx ^ serviceUr) < 0)
                deltaLambdaTemp *= -1;

            // Printed per DOF in the plain method to undo the scaling above.
            double arcLengthPrint = Math.Sqrt(arcLength2);
            if (an.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.ArcLengthMethod)
                arcLengthPrint = Math.Sqrt(arcLength2 / dofs.Length);
            p.LogAnalysisEvent_RaiseEvent(String.Format("Step {0} solving: dr={1} cm, dLambda={2}", this.Step, Operations.ArrotondaNumero(arcLengthPrint, 4, "F"), Operations.ArrotondaNumero(deltaLambdaTemp, 4, "F")));
            if (an.ArcLengthProcedure == UtilityLibrary.Tipi.ArcLengthProcedureEnum.ArcLengthMethod)
                arcLength2 /= numDof;

            //Term 2 in Eq 6 of Crisfield; accumulate loadDisp at this step  (i.e. deltaUbar)
            deltaLambdaStep = deltaLambdaTemp;
            currentLambda += deltaLambdaTemp;
            ModelManagement.Load.ModelLoadOperations.IncrLocalLoadsApplied(Collections, deltaLambdaTemp); //increment applied load

            // deltaUstep starts as the predictor; Update adds every correction to it.
            deltaU.CopyFrom(serviceDeltaUhat);
            deltaU *= deltaLambdaTemp;
            deltaUstep.CopyFrom(deltaU); //used in following iterations

            U += deltaU;

            LS.SetX(deltaU);
            // phat already carries the load function sign, so the load follows the displacement
            // increment, as in Update.
            this.ApplyLoadDomain(p, Collections, deltaLambdaTemp);
            ModelManager.updateDomain(Collections, LS, State);

        }//end of newStep

        /// <summary>
        /// Update function decribed in equations 27-42 of Crisfield or equations
        /// in 'nonlinear arc length with LineSearch'.   Functions called other than those defined in
        /// Crisfield include:
        /// 
        ///      formTangent      - to get it iterative (K_t)
        ///      formUnbalance    - to get new p_bar
        ///      formEleResidual - to add p_ext - p_f to p_bar
        ///      update           - to update K_t & total displacement  = use delta_U and delta_Ubar
        ///      lineSearch       - to find s in Step 6d in 'arc length with LineSearch'
        /// 
        /// Keep in mind that:
        /// 
        /// setTime is used for dlamda
        /// getTime used to obtain total displacement (total U)
        /// 
        /// dlamda_k = dlamda + eta*deltaLambda
        /// U_k = previous U + eta*deltaU
        /// 
        /// If the tangent (K_t) is not changing then p != K_t (deltaUhat + deltaUbar)
        /// to save time deltaUhat is stored during solve() method of 
        /// stiffness matrix of the system of equations!  The lineSearch
        /// method evaluates for a new s everytime the residual is updated to 
        /// take a subsequent newton like iteration.  So p_s = previous p_bar +
        /// p_ext - p_f.
        /// 
        /// Tangents
        /// --------
        /// from equation 16, 38 & 39 of Crisfield or equation 10 of 'AutNewRiks
        /// Nonlinear analysis'
        /// 
        /// dlamda_k = sqrt[Arclength2 / (deltaU_k-1^T * deltaU_k-1)] 
        /// 
        /// U_k = previous U + dlamda_k*deltaU
        /// 
        /// residual = p_ext(deltLambda) - p_int( Uprevious + deltaLamd*delU)
        /// deltaUbar_k = deltaUbar_k-1 + dlamda_k*deltaU_k-1
        /// 
        /// deltaUhat = previous deltaUhat (equation computed once) 
        /// 
        /// deltaU = deltaUbar + dlamda*deltaUhat
        /// 
        /// U = U + deltaU
        /// 
        /// This is done using alpha params:
        /// 
        ///     p_bar == deltaUbar
        ///     P vect == deltaUhat
        ///     deltaLamdaM1 == deltaLambdaStep
        ///     pbar.addMatrix(1.0,*p_f,-1.0);  == formEleResidual
        ///     pbar.addVector(1.0, deltaUstep*(-alpha1), -lambda); = the out of balance loads are now the part of the loads in deltaUstep 
        ///
        ///     deltaU_k = -deltaUbar - deltaLambda*deltaUhat
        ///     deltaUStep += deltaU // deltaUstep = deltaUbar_k-1 + dlamda_k*deltaU_k-1
        ///     deltaLambdaStep += deltaLambdaStep  //deltaLambdaStep = deltaLambda + deltaLambda;
        ///     
        /// </summary>
        internal override int Update(Collections Collections, Program p, Analysis an)
        {
            // get iteration number
            Iteration++;
            // get the LinearSystem
            LinearSystem LS = p.LS;

            // solve for new deltaLambda;   do not need to form it as we have update and formUnbalance called before
            // and this would form it for us
            Vector deltaUi = LS.GetX(); //current DeltaU


            //////////// FROM ARCLENGTHWITHLINESEARCH

            deltaUbar.CopyFrom(deltaUi);

            //pbar = P + p(ele) - p(fact) -- from formUnbalance() command
            LS.SetB(phat); //KT * X = RES. SetB sets RES as <phat>
            // Reuses the current factorisation, so the tangent must not change between the Newton
            // solve and this one.
            LS.Solve(); //solving KT * X = RES with KT already factorised

            deltaUhat = LS.GetX();

            // Contribution of using unbalance forces to modify displacement control 
            // (ameliorate convergence, avoid locking due to rounding errors )

            Vector deltaUhatService = GetVect(deltaUhat);
            // Only the controlled DOFs enter the constraint, through GetVect.
            Vector deltaUbarService = GetVect(deltaUbar);
            Vector deltaUstepService = GetVect(deltaUstep);
            
            //psi is never zero!
            double psi = deltaUstepService ^ deltaUbarService;

            
            double deltaLambdaStepNew = (deltaUstepService ^ deltaUhatService + alpha2 * deltaLambdaStep);

            // Exact zero only; a near-zero denominator still goes through and can give a huge
            // correction.
            if (deltaLambdaStepNew == 0.0)
            {
                Error.Add("Error in ArcLength1::update(): zero reference load or denominator is set to zero");
                // -10 reaches the Newton loop's error branch, which prints the Error list.
                return -10;
            }

            double deltaLambdaTemp = (-psi / deltaLambdaStepNew);

            deltaU.CopyFrom(deltaUbar); //deltaU = deltaUbar
            deltaU.addVector(1.0, deltaUhat, deltaLambdaTemp); //notice displacements! Not forces! // Eq. 38

            deltaUstep += deltaU;
            
            deltaLambdaStep += deltaLambdaTemp; // Eq. 39
            currentLambda += deltaLambdaTemp; //  says its displacement
            
            /////////////////// END FROM ARCLENGTHWITHLINESEARCH


            //1   

            U += deltaU;
            // The Newton solver and line searches read this X as the total correction of the
            // iteration.
            LS.SetX(deltaU);  // also sets the X in the soil domain

            //2 update model domain

            ModelManager.updateDomain(Collections, LS, State);

            //3. update load vector ("single step auto construction of external loads")


            UpdatePtarget(p, Collections, an, State.Combination, Iteration);
            // phat already carries the load function sign, so the correction is applied as in NewStep.
            ApplyLoadDomain(p, Collections,deltaLambdaTemp);

            return 0;
        }//end of update

        /// <summary>
        /// Returns the input itself when dofs is the single entry -1; otherwise a new vector of
        /// controlled components, where -1 entries stay zero.
        /// </summary>
        internal Vector GetVect(Vector U)
        {
            if (dofs.Length == 1 && dofs[0] == -1) //caso full system
            {
                return U;
            }
            Vector ris = new Vector(dofs.Length);
            for (int i = 0; i < dofs.Length; i++)
            {
                if (dofs[i] != -1) //not used for ALM with route different from 0.0
                    ris.Set(i, U.Get(dofs[i]));
            }
            return ris;
        }

        /// <summary>
        /// Commit the method to the collections.
        ///  </summary>
        internal override bool Commit(Collections Collections, Analysis an, double disp, int idDofMaxDispl, ref bool HasDomainChanged)
        {
            U_commited.CopyFrom(U);


            bool endAnlysis;
            double diffLF = LFitems[this.currentLFitem].multiplier - LFitems[this.currentLFitem - 1].multiplier;
            // Rising load functions finish at or above the target, falling ones at or below.
            if (diffLF > 0)
                endAnlysis = disp >= targetDisplacement;
            else
                endAnlysis = disp <= targetDisplacement;


            // Moves to the next load function item instead of ending; HasDomainChanged asks the
            // caller to rebuild the integrator state.
            if (endAnlysis && currentLFitem < LFitems.Count - 1) //must be used in order to have a future LF
            {
                currentLFitem++;
                HasDomainChanged = true;
                endAnlysis = false;
            }


            if (an.UpdateDr2)
                arcLength2 *= Math.Pow(Convert.ToDouble(an.DesiredIterations) / Iteration, n); // adapt arclength step for next step INCREASE

            if (an.IsMaxArcLengthRay)
                if (arcLength2 > an.MaxArcLengthRay)
                    arcLength2 = an.MaxArcLengthRay;

            return endAnlysis;
        }

        #region Auxiliary Methods
        internal override double GetTime()
        {
            // The step number stands in for time in this integrator.
            return Step;
        }

        #endregion

        #endregion
    }
}
