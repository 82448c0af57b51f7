/*
 * Integrates a transient analysis with the Newmark method in incremental form. domainChanged
 * derives the coefficients from gamma, beta and the time step, and sizes the state vectors.
 * NewStep resets staged objects, builds the effective matrix K + c2*C + c3*M when required, and
 * forms the step's dynamic load from the committed V and A. Each Update accumulates the solved
 * increment into U, dUstep and Fdyn, and formUnbalance subtracts Fdyn from the right-hand side.
 * Commit converts the step's total increment dUstep into the new V and A and advances time. dUstep
 * is zeroed in NewStep and grows over the iterations until Commit reads it.
 */
using MatrixManager;
using ModelLibrary;
using ModelManagement;
using Objects;
using Objects.Analyses;
using TeltaZo;
using System;
using System.Linq;
using UtilityLibrary.Tipi;

namespace SolverRuntime.Integrator
{
    internal class Newmark : TransientIntegrator
    {
        private double gamma;
        private double beta;

        private double alphaM_unbalUdot;
        private double alphaM_unbalUdotdot;
        private double betaK_unbalUdot;
        private double betaK_unbalUdotdot;

        /// <summary>
        /// Example: gamma=0.5, beta=0.25 and _deltaTime=0.01 give c2 = 0.5/0.0025 = 200 and c3 =
        /// 1/(0.25×0.0001) = 40000.
        /// </summary>
        private double c1; // relazione dall'SP: c1 (matrice K), c2 (matrice C), c3 (matrice M)
        private double c2;
        private double c3;
        private double c4;
        private double a1;
        private double a2;

        private int N_ana;

        private DampingCriterionEnum dampingCriterion;

        /// <summary>
        /// Copies of the committed velocity and acceleration, kept because Commit overwrites V and
        /// A in place.
        /// </summary>
        internal Vector Vi;
        internal Vector Ai;

        /// <summary>
        /// Must run before NewStep, because UpdateK and ComputeFdyn use c2 and c3, and every vector
        /// below is used from the first step onward.
        /// </summary>
        internal override void domainChanged(Collections Collections, Analysis an, int size)
        {
            dampingCriterion = an.DampingCriterion;

            gamma = an.DynamicGamma;
            beta = an.DynamicBeta;

            c1 = 1;
            c2 = gamma / (beta * _deltaTime);
            c3 = 1 / (beta * _deltaTime * _deltaTime);
            c4 = gamma * _deltaTime;
            a1 = _deltaTime * _deltaTime * (0.5 - beta);
            a2 = _deltaTime * (1 - gamma);

            #region Assegnazione degli indici degli
            // On the first call all vectors are allocated. If the DOF count later changes, the
            // block below replaces them at the new size, which loses the stored values.
            if (dU == null)
            {
                dU = new Vector(size);
                dUstep = new Vector(size);
                V = new Vector(size);
                A = new Vector(size);
                Vi = new Vector(size);
                Ai = new Vector(size);
                StepDynamicLoad = new Vector(size);

                Et = new Vector(size);
                Ei = new Vector(size);
                Evd = new Vector(size);
                dUEn = new Vector(size);
                UdotEn = new Vector(size);
                UdotdotEn = new Vector(size);

                Fdyn = new Vector(size);
            }
            if (dU != null && dU.sz != size)
            {
                dU = null;
                dUstep = null;
                V = null;
                A = null;
                StepDynamicLoad = null;

                Et = null;
                Ei = null;
                Evd = null;
                dUEn = null;
                UdotEn = null;
                UdotdotEn = null;

                Fdyn = null;

                dU = new Vector(size);
                dUstep = new Vector(size);
                V = new Vector(size);
                A = new Vector(size);
                Vi = new Vector(size);
                Ai = new Vector(size);
                StepDynamicLoad = new Vector(size);

                Et = new Vector(size);
                Ei = new Vector(size);
                Evd = new Vector(size);
                dUEn = new Vector(size);
                UdotEn = new Vector(size);
                UdotdotEn = new Vector(size);

                Fdyn = new Vector(size);
            }
            #endregion

        }

        internal override void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int step)
        {
            this.Step = step;
            this.Iteration = 0;
            // Stages fire when their Time equals step × AnalysisStepSize within MathUti tolerance,
            // which ties stage times to whole steps.
            foreach (StageDefinition stage_def in an.StageDefinitions.Where((StageDefinition o) => MathUti.IsZero(o.Time - step * an.AnalysisStepSize)))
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

            // At the first step the initial acceleration is optionally computed, and U is cleared
            // so that displacements count from the start of the dynamic analysis.
            if (step == 1)
            {

                // Compute initial acceleration
                if (an.setInitialAccelerations)
                    ComputeInitialAcceleration(p, Collections, p.V, this.a);

                U.Zero();
            }

            // These methods reuse the factorized matrix, so K is rebuilt only at step 1. All other
            // methods rebuild the effective matrix every step.
            double flagK = (an.Method == AnalysisMethodEnum.ModifiedNewtonRaphson || an.Method == AnalysisMethodEnum.Crisfield || an.Method == AnalysisMethodEnum.EverettBathe || an.Method == AnalysisMethodEnum.BathePardoePorcar || an.Method == AnalysisMethodEnum.BfgsEverettBathe) ? 0 : 1; //If flagK>0 -> Assemble KT_TAN and take minus inverse

            // UpdateK may set flagK to 0 through ref if factorization with the tangent flag fails.
            if (flagK > 0 || step == 1)
                UpdateK(p, Collections, ref flagK, true);

            this.dUstep.Zero();
            this.dUEn.Zero();
            this.UdotEn.Zero();
            this.UdotdotEn.Zero();

            // The energy vectors start from the committed velocity and acceleration, before Commit
            // changes them.
            this.UdotEn.CopyFrom(V);
            this.UdotdotEn.CopyFrom(A);

            // Must run before Commit changes V and A, because the step load uses the committed
            // start-of-step values.
            ComputeStepDynamicLoad(p, Collections, LS, ref V, ref A, an.DampingCriterion); // a destra di formUnbalance
            ApplyLoadDomain(p, Collections, an);
        }
        internal override int Update(Collections Collections, Program p, Analysis an)
        {
            // Fdyn accumulates over the iterations of every step (ComputeFdyn adds to it), as Fext
            // accumulates each step's dynamic load, and formUnbalance subtracts it from the load vector.
            dU = p.LS.GetX();

            U += dU;
            dUstep += dU;

            dUEn += dU;

            ComputeFdyn(p);

            ModelManager.updateDomain(Collections, p.LS, State);

            return 0;
        }
        internal override void PrintToFile(int step, int iteration)
        {
            V.PrintToFile("vel", step, iteration);
            A.PrintToFile("acc", step, iteration);
        }
        /// <summary>
        /// Uses the standard Newmark update from the step's total increment. Example: with
        /// gamma=0.5 and beta=0.25, the V coefficient becomes 1−2=−1 and the A term vanishes, so
        /// V_new = 2·dUstep/Δt − V_old.
        /// </summary>
        internal override bool Commit(Program prog, Collections Collections, Analysis an, double[] point0, int step)
        {
            // Vi and Ai snapshot the old state. Without them, the A update would read the
            // already-updated V.
            Vi.CopyFrom(V); Ai.CopyFrom(A);
            //Step Update            
            V.addVector(1, dUstep, gamma / (beta * _deltaTime));
            V.addVector(1, Vi, -gamma / beta);
            V.addVector(1, Ai, _deltaTime * (1 - gamma / (2 * beta)));
            A.addVector(1, dUstep, 1 / (beta * _deltaTime * _deltaTime));
            A.addVector(1, Vi, -1 / (beta * _deltaTime));
            A.addVector(1, Ai, -1 / (2 * beta));

            _CurrentTime += _deltaTime;

            // Returns true once the last time is reached or passed.
            return _CurrentTime >= _LastTime;
        }

        /// <summary>
        /// Builds the effective matrix K + c2*C + c3*M and factorizes it.
        /// </summary>
        internal override void UpdateK(Program p, Collections Collections, ref double alfa, bool computeC = false)
        {
            p.IndexFactK = ModelManager.AssembleKtang(p, Collections, alfa, true);

            // If factorization with a nonzero alfa fails, assembly is retried with alfa=0. The
            // caller's flag is changed through ref.
            if (p.IndexFactK != 0 && alfa != 0)
            {
                alfa = 0;
                p.IndexFactK = ModelManager.AssembleKtang(p, Collections, alfa, true);
            }

            // A second failure logs the error and returns before C and M are added, so no
            // effective matrix is factorized.
            if (p.IndexFactK != 0)
            {
                #region Error
                p.LogAnalysisEvent_RaiseEvent("Error in Newmark.UpdateK(): unable to factorize the static stiffness matrix");
                return;
                #endregion
            }


            if (computeC)
            {
                ComputeC(p);
            }

            // c2 and c3 must match the values used in ComputeFdyn and ComputeStepDynamicLoad,
            // otherwise the residual and the matrix no longer agree.
            p.LS.SumMatrix(p.LS.C, c2);
            p.LS.SumMatrix(p.LS.M, c3);

            p.LS.numericFactorization();

        }

        internal override void ComputeFdyn(Program p)
        {
            // Adds the inertial and damping forces of this iteration's increment, which makes Fdyn
            // consistent with the effective matrix used to solve for dU.
            Fdyn.AddProductMatrix(p.LS.C, dU, c2);
            Fdyn.AddProductMatrix(p.LS.M, dU, c3);
        }

        /// <summary>
        /// Forms C·(gamma/beta·V + Δt·(gamma/(2beta)−1)·A) when a damping matrix is enabled, plus
        /// M·(V/(beta·Δt) + A/(2beta)).
        /// </summary>
        internal void ComputeStepDynamicLoad(Program p, Collections Collections, LinearSystem LS, ref Vector V, ref Vector A, DampingCriterionEnum dampingCriterion) //calcola lato destro dell'equazione incrementale del metodo di newmark 
        {
            StepDynamicLoad.Zero();

            if (State.Analysis.DampingMatrixClassic || State.Analysis.DampingMatrixNonClassic)
            {
                StepDynamicLoad.AddProductMatrix(LS.C, V, gamma / beta);
                StepDynamicLoad.AddProductMatrix(LS.C, A, _deltaTime * (gamma / (2 * beta) - 1));
                // After the first step, the deltaC·V term is also subtracted from the load.
                if (State.Step > 1)
                {
                    StepDynamicLoad.AddProductMatrix(LS.deltaC, V, -1);
                }
            }
            StepDynamicLoad.AddProductMatrix(LS.M, V, 1 / (beta * _deltaTime));
            StepDynamicLoad.AddProductMatrix(LS.M, A, 1 / (2 * beta));

        }

        internal override void formUnbalance(Program p, Collections Collections, Analysis an)
        {
            base.formUnbalance(p, Collections, an); //definisce p.LS.b come la somma dei carichi esterni e dei carichi dovuti al contatto
            // Subtracts the accumulated dynamic force, so the residual reaches zero only when the
            // increment satisfies the dynamic equilibrium.
            p.LS.b.addVector(1, Fdyn, -1);
        }
    }
}
