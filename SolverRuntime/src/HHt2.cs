/*
 * Steps a structural dynamic solution with an HHT-alpha scheme built on Newmark relations.
 * domainChanged sizes the state vectors and derives beta, gamma, c2 and c3 from alpha and
 * _deltaTime. NewStep snapshots the start-of-step state, predicts velocity and acceleration and
 * moves the clock to t + alpha·Δt. Update adds each solved increment and corrects V and A. Commit
 * saves U and adds the remaining (1 − alpha)·Δt.
 */
using MatrixManager;
using ModelLibrary;
using ModelManagement;
using Objects;
using Objects.Analyses;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Tipi = UtilityLibrary.Tipi;

namespace SolverRuntime
{
    namespace Integrator
    {
    
        internal class HHT2 : TransientIntegrator
        {
           
            private double alpha, beta, gamma;
            private double alphaM, betaK;
            private double alphaM_unbalUdot,  alphaM_unbalUdotdot,  betaK_unbalUdot,  betaK_unbalUdotdot;
            private double c1, c2, c3;
            /// <summary>
            /// Start-of-step copies of U, V and A taken in NewStep; Ucon sums every increment dU
            /// added in Update.
            /// </summary>
            private Vector Ut, Utdot, Utdotdot, Ucon;
            private Vector Ualpha, Ualphadot;

            internal override void domainChanged(Collections Collections, Analysis an, int size)
            {

                if (Ut == null)
                {
                    dU = new Vector(size);
                    A = new Vector(size);
                    Ut = new Vector(size);
                    Utdot = new Vector(size);
                    Utdotdot = new Vector(size);
                    Ucon = new Vector(size);
                    StepDynamicLoad = new Vector(size);
                    Ualpha = new Vector(size);
                    Ualphadot = new Vector(size);
                }
                else if (Ut != null && Ut.sz != size)
                {
                    dU = null;
                    A = null;
                    Ut = null;
                    Ucon = null;
                    Utdot = null;
                    Utdotdot = null;
                    StepDynamicLoad = null;
                    Ualpha = null;
                    Ualphadot = null;
                    dU = new Vector(size);
                    A = new Vector(size);
                    Ut = new Vector(size);
                    Ucon = new Vector(size);
                    Utdot = new Vector(size);
                    Utdotdot = new Vector(size);
                    StepDynamicLoad = new Vector(size);
                    Ualpha = new Vector(size);
                    Ualphadot = new Vector(size);
                }

                // Example: DynamicAlfa = −0.1 gives alpha = 0.9, beta = 1.1²/4 = 0.3025 and gamma
                // = 0.6; DynamicAlfa = 0 gives 1, 0.25 and 0.5, the average-acceleration case.
                alpha = an.DynamicAlfa + 1;
                beta = (2.0 - alpha) * (2.0 - alpha) / 4.0;
                gamma = 1.5 - alpha;

                c1 = 1.0;
                // Newmark factors that turn a displacement increment into velocity and
                // acceleration increments; with alpha = 1 and Δt = 0.01, c2 = 0.5/0.0025 = 200 and
                // c3 = 1/(0.25·0.0001) = 40000.
                c2 = gamma / (beta * _deltaTime);
                c3 = 1.0 / (beta * _deltaTime * _deltaTime);
            }

            internal override void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int step)
            {

                 // Runs first because it reads V and A from the end of the previous step; the
                 // snapshot below is also needed because V is overwritten next, while the
                 // acceleration predictor still needs the old velocity from Utdot.
                 GetDynamicUnbalance(p, Collections, LS, ref V, ref A, ref a, an.DampingCriterion);

                Ut.CopyFrom(U);
                Utdot.CopyFrom(V);
                Utdotdot.CopyFrom(A);

                double V_aux1 = 1.0 - gamma / beta;
                double V_aux2 = _deltaTime * (1.0 - 0.5 * gamma / beta);
                // Reading addVector(a, x, b) as this = a·this + b·x, the velocity predictor is V =
                // (1 − gamma/beta)·V + Δt·(1 − gamma/(2·beta))·A, with no displacement change yet.
                V.addVector(V_aux1, Utdotdot, V_aux2);

                double A_aux1 = -1 / (beta * _deltaTime);
                double A_aux2 = 1.0 - 1.0 / (2.0 * beta);
                // Acceleration predictor A = (1 − 1/(2·beta))·A − Utdot/(beta·Δt); with beta =
                // 0.25 this is −A − 4·Utdot/Δt.
                A.addVector(A_aux2, Utdot, A_aux1);


                Ualphadot.CopyFrom(Utdot);
                Ualphadot.addVector((1.0 - alpha), V, alpha);

                // The clock moves only to t + alpha·Δt here, so loads are applied at the
                // generalized point.
                _CurrentTime = _CurrentTime + alpha * _deltaTime;


                // The effective matrix is assembled only on step 1 of an HHT_load_control run and
                // is reused on later steps.
                if (an.Method == Tipi.AnalysisMethodEnum.HHT_load_control && step == 1)
                {
                    HHTStiffnessMatrix(p, Collections, LS, an.DampingCriterion, ref c1, ref c2, ref c3, ref a);
                }

                ApplyLoadDomain(p, Collections, an);
            }

            internal override int Update(Collections Collections, Program p, Analysis an)
            {

                for (int i = 0; i < p.LS.N; i++)
                {
                    dU.Set(i, p.LS.GetX(i));
                }

                U += dU;
                Ucon += dU;
                // Consistent Newmark corrections: each displacement increment dU raises V by c2·dU
                // and A by c3·dU.
                V.addVector(1.0, dU, c2);
                A.addVector(1.0, dU, c3);

                Ualpha.CopyFrom(Ut);
                Ualpha.addVector(1.0 - alpha, U, alpha);

                Ualphadot.CopyFrom(Utdot);
                Ualphadot.addVector(1.0 - alpha, V, alpha);

                ModelManager.updateDomain(Collections, p.LS, State);
                return 0;
            }

            internal override bool Commit(Program prog, Collections Collections, Analysis an, double[] point0, int step)
            {
                U_commited.CopyFrom(U);

                // Together with the alpha·Δt added in NewStep, each step advances the clock by Δt;
                // returns true once the last time is reached.
                _CurrentTime += (1.0 - alpha) * _deltaTime;

                return _CurrentTime >= _LastTime;
            }

            /// <summary>
            /// Assembles the tangent stiffness and scales it by alpha. For Rayleigh or modal
            /// damping it then adds betaK through SumMatrixKi and alphaM times the mass matrix,
            /// giving alpha·K + c3·M + alpha·c2 times the damping terms.
            /// </summary>
            internal void HHTStiffnessMatrix(Program p, Collections Collections, LinearSystem LS, DampingCriterionEnum dampingCriterion, 
                                             ref double c1, ref double c2, ref double c3, ref double [] DampingCoefficient)
            {

                p.IndexFactK = ModelManager.AssembleKtang(p, Collections, 0, true);

                p.LS.MultiplyA(alpha);
                if (dampingCriterion == DampingCriterionEnum.Rayleigh || dampingCriterion == DampingCriterionEnum.modal_damping)
                {
                    alphaM = alpha * DampingCoefficient[0] * c2 + c3;
                    betaK = alpha * DampingCoefficient[1] * c2;

                    p.LS.SumMatrixKi(betaK);
                    p.LS.SumMatrix(p.LS.M, alphaM);

                }
            }

            internal void GetDynamicUnbalance(Program p, Collections Collections, LinearSystem LS, ref Vector Udot, ref Vector Udotdot, 
                                              ref double [] DampingCoefficient, DampingCriterionEnum dampingCriterion)
            {  
                StepDynamicLoad.Zero(); // Iteration 1 usually undamped
                // For other damping criteria StepDynamicLoad stays zero. The four coefficients
                // weight the stiffness and mass products of the previous velocity and
                // acceleration, with DampingCoefficient[0] and [1] as factors.
                if (dampingCriterion == DampingCriterionEnum.Rayleigh || dampingCriterion == DampingCriterionEnum.modal_damping)
                {
                    alphaM_unbalUdot = 1.0 / (beta * _deltaTime) + alpha * gamma * DampingCoefficient[0] / beta;
                    alphaM_unbalUdotdot = 1.0 / (2.0 * beta) + alpha * _deltaTime * DampingCoefficient[0] * (gamma / (2.0 * beta) - 1.0);
                    betaK_unbalUdot = alpha * gamma * DampingCoefficient[1] / beta;
                    betaK_unbalUdotdot = alpha * _deltaTime * DampingCoefficient[1] * (gamma / (2.0 * beta) - 1.0);

                    StepDynamicLoad.ProductMatrix(LS, Udot, betaK_unbalUdot);
                    StepDynamicLoad.ProductMatrix(LS, Udotdot, betaK_unbalUdotdot);
                    StepDynamicLoad.AddProductMatrix(p.LS.M, Udot, alphaM_unbalUdot);
                    StepDynamicLoad.AddProductMatrix(p.LS.M, Udotdot, alphaM_unbalUdotdot);
                }
            }

            internal override void formUnbalance(Program p, Collections Collections, Analysis an)
            {
                base.formUnbalance(p, Collections, an);

                // Subtracts alphaM·M·Ucon and the betaK-weighted Ucon row by row; alphaM and betaK
                // are the values last set by HHTStiffnessMatrix, and they are zero before it runs.
                if (an.DampingCriterion == DampingCriterionEnum.Rayleigh || an.DampingCriterion == DampingCriterionEnum.modal_damping)
                {
                    for (int i = 0; i < p.LS.N; i++)
                    {
                        p.LS.SumbDynamic(p.LS.M, Ucon, -alphaM, i);
                        p.LS.SumbDynamic(Ucon, -betaK, i);
                    }
                }
            }
        }
    }
}
