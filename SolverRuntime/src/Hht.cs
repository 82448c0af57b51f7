/*
 * Integrates structural dynamics with an HHT-alpha variant that predicts displacement and velocity
 * at the start of each step and recovers acceleration and velocity only at commit. domainChanged
 * derives beta, gamma and the predictor and corrector factors from alpha and _deltaTime. NewStep
 * forms Up and Updot and clears A, Update only accumulates U, and Commit sets A = c3·(U − Up) and
 * V = Updot + c4·A before advancing the clock by a full Δt.
 */
using MatrixManager;
using ModelLibrary;
using ModelManagement;
using Objects;
using Objects.Analyses;
using System.Runtime.CompilerServices;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Tipi = UtilityLibrary.Tipi;

namespace SolverRuntime
{
    namespace Integrator
    {
        internal class HHT : TransientIntegrator
        {
               #region arbitrary_params

            private double gamma, beta, alpha, alphaM;
            private double betaK;
            private double alphaM_unbalUdot, alphaM_unbalUdotdot, betaK_unbalUdot, betaK_unbalUdotdot;
            /// <summary>
            /// c4 = gamma·Δt, a1 = Δt²·(0.5 − beta) and a2 = Δt·(1 − gamma); with alpha = 1 and Δt
            /// = 0.01 these are 0.005, 0.000025 and 0.005.
            /// </summary>
            private double c1, c2, c3, c4, a1, a2;
            #endregion 


            /// <summary>
            /// Predicted displacement and velocity, fixed for the whole step and used again in
            /// Commit.
            /// </summary>
            private Vector Up, Updot;

            int N_ana;

            internal override void domainChanged(Collections Collections, Analysis an, int size) 
            {
                alpha = an.DynamicAlfa + 1;
                beta = (2.0 - alpha) * (2.0 - alpha) / 4.0;
                gamma = 1.5 - alpha;

                c1 = 1.0;
                c2 = gamma / (beta * _deltaTime);
                c3 = 1.0 / (beta * _deltaTime * _deltaTime);
                c4 = gamma * _deltaTime;
                a1 = _deltaTime * _deltaTime * (.5 - beta);
                a2 = _deltaTime * (1.0 - gamma);


                // Allocated once and rebuilt only when the system size changes.
                if (Up == null)
                {
                    dU = new Vector(size);
                    A = new Vector(size);
                    Up = new Vector(size);
                    Updot = new Vector(size);
                    StepDynamicLoad = new Vector(size);
                }
                else if (Up != null && Up.sz != size)
                {
                    dU = null;
                    A = null;
                    Up = null;
                    Updot = null;
                    StepDynamicLoad = null;
                    dU = new Vector(size);
                    A = new Vector(size);
                    Up = new Vector(size);
                    Updot = new Vector(size);
                    StepDynamicLoad = new Vector(size);
                }
            }
            internal override void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int step)
            {
                // Reads V and A from the previous step, so it must run before the predictors
                // change A.
                GetDynamicUnbalance(p, Collections, LS, ref V, ref A, ref a, an.DampingCriterion);

                Updot.CopyFrom(V);
                Up.CopyFrom(U); //u0=un

                // Newmark predictor Up = U + Δt·V + a1·A, reading addVector(a, x, b) as this =
                // a·this + b·x; Updot becomes V + a2·A.
                Up.addVector(1.0, V, _deltaTime);
                Up.addVector(1.0, A, a1);
                Updot.addVector(1.0, A, a2);

                // A has been used by both predictors; it is rebuilt from U − Up in Commit.
                A.Zero(); 

                // The effective matrix is built only on step 1 of an HHT_load_control run.
                if (an.Method == Tipi.AnalysisMethodEnum.HHT_load_control && step == 1)
                {
                    HHTStiffnessMatrix(p, Collections, LS, an.DampingCriterion, ref c1, ref c2, ref c3, ref a);
                }
                ApplyLoadDomain(p, Collections, an);
            }
            internal override int Update(Collections Collections, Program p, Analysis an )
            {
                for (int i = 0; i < p.LS.N; i++)
                {
                    dU.Set(i, p.LS.GetX(i));
                }

                // Only U changes during iterations; V and A stay fixed until Commit.
                U += dU;
                ModelManager.updateDomain(Collections, p.LS, State);

                return 0;
            }

            internal override void PrintToFile(int step, int iteration)
            {
                V.PrintToFile("vel", step, iteration);
                A.PrintToFile("acc", step, iteration);

            }
            internal override bool Commit(Program prog, Collections Collections, Analysis an, double[] point0, int step)
            {
                U_commited.CopyFrom(U);

                // Newmark corrector: with c3 = 40000 and a component U − Up = 0.001, A = 40, and
                // with c4 = 0.005, V rises by 0.2 over Updot.
                A = U;
                A -= Up;
                A *= c3;
                V = Updot;
                V.addVector(1.0, A, c4);
               
                // Advances by a whole step; returns true once the last time is reached.
                _CurrentTime += _deltaTime;

                return _CurrentTime >= _LastTime;

            }

            /// <summary>
            /// Forms alpha·K plus c3·M and alpha·c2-weighted damping terms, but only for Rayleigh
            /// damping. It ends with a numeric factorization so later solves reuse the factors.
            /// </summary>
            internal void HHTStiffnessMatrix(Program p ,Collections Collections, LinearSystem LS, Tipi.DampingCriterionEnum dampingCriterion,
                                             ref double c1, ref double c2, ref double c3, ref double[] DampingCoefficient) 
                { 
               
                p.IndexFactK = ModelManager.AssembleKtang(p, Collections, 0 , true);
                p.LS.MultiplyA(alpha);

                if (dampingCriterion == DampingCriterionEnum.Rayleigh)
                {
                    alphaM = alpha * DampingCoefficient[0] * c2 + c3 ;
                    betaK = alpha *DampingCoefficient[1] * c2 ;
                    
                    p.LS.SumMatrixKi(betaK);
                    p.LS.SumMatrix(p.LS.M, alphaM);
                }

                p.LS.numericFactorization();
            }

            internal void GetDynamicUnbalance(Program p, Collections Collections, LinearSystem LS, ref Vector Udot, ref Vector Udotdot,
                                              ref double [] DampingCoefficient, DampingCriterionEnum dampingCriterion)
            {
               
                StepDynamicLoad.Zero(); // Iteration 1 usually undamped


                // Other damping criteria leave StepDynamicLoad at zero.
                if (dampingCriterion == DampingCriterionEnum.Rayleigh || dampingCriterion == DampingCriterionEnum.modal_damping)
                {
                    alphaM_unbalUdot = 1.0 / (beta * _deltaTime) + alpha * gamma * DampingCoefficient[0] / beta;
                    alphaM_unbalUdotdot = 1.0 / (2.0 * beta) + alpha * DampingCoefficient[0] * _deltaTime * (gamma / (2.0 * beta) - 1.0);
                    betaK_unbalUdot = alpha * DampingCoefficient[1] * gamma / beta;
                    betaK_unbalUdotdot = alpha * DampingCoefficient[1] * _deltaTime * (gamma / (2.0 * beta) - 1.0);

                    StepDynamicLoad.ProductMatrix(LS, Udot, betaK_unbalUdot);
                    StepDynamicLoad.ProductMatrix(LS, Udotdot, betaK_unbalUdotdot);
                    StepDynamicLoad.AddProductMatrix(p.LS.M, Udot, alphaM_unbalUdot);
                    StepDynamicLoad.AddProductMatrix(p.LS.M, Udotdot, alphaM_unbalUdotdot);
                }
            }

            internal override void formUnbalance(Program p, Collections Collections, Analysis an)
            {
                base.formUnbalance(p, Collections, an);

                // Subtracts alphaM·M·U and U weighted by betaK + alpha − 1, row by row, using
                // alphaM and betaK from the last HHTStiffnessMatrix call.
                if (an.DampingCriterion == DampingCriterionEnum.Rayleigh || an.DampingCriterion == DampingCriterionEnum.modal_damping)
                {
                    for (int i = 0; i < p.LS.N; i++)
                    {
                        p.LS.SumbDynamic(p.LS.M, U, -alphaM, i);
                        p.LS.SumbDynamic(U, -(betaK + alpha - 1), i);
                    }
                }
            }

        }
    }
}
