/*
 * Integrates a transient analysis with the Wilson theta method. Each step is solved at the
 * extrapolated time t + theta·Δt and then interpolated back to t + Δt. NewStep saves the
 * start-of-step state in Ut, Utdot and Utdotdot, and sets V and A to their zero-increment values
 * at the theta point. It then assembles the effective matrix, which also fixes the alphaM and
 * betaK that formUnbalance uses. Update adds each iteration's increment to U and Ucon and to V and
 * A, scaled by c2 and c3. Commit rebuilds U, V and A at t + Δt from the saved state and the
 * theta-point acceleration.
 */
using MatrixManager;
using ModelLibrary;
using ModelManagement;
using Objects;
using Objects.Analyses;
using UtilityLibrary.Tipi;

namespace SolverRuntime.Integrator
{
    internal class Wilson : TransientIntegrator
    {
        private double theta;

        private double alphaM;
        private double betaK;

        private double alphaM_unbalUdot;
        private double alphaM_unbalUdotdot;
        private double betaK_unbalUdot;
        private double betaK_unbalUdotdot;

        private double c1;
        private double c2;
        private double c3;

        /// <summary>
        /// Start-of-step copies of U, V and A, which Commit needs after V and A have been moved to
        /// the theta point.
        /// </summary>
        private Vector Ut;
        private Vector Utdot;
        private Vector Utdotdot;
        /// <summary>
        /// Increment accumulated over iterations, and the quantity formUnbalance multiplies by the
        /// effective matrix terms.
        /// </summary>
        private Vector Ucon;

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
            }
            else if (Ut != null && Ut.sz != size)
            {
                dU = null;
                A = null;
                Ut = null;
                Ucon = null; Utdot = null; Utdotdot = null;
                StepDynamicLoad = null;

                dU = new Vector(size);
                A = new Vector(size);
                Ut = new Vector(size);
                Ucon = new Vector(size);
                Utdot = new Vector(size);
                Utdotdot = new Vector(size);
                StepDynamicLoad = new Vector(size);
            }

            theta = an.DynamicTheta;
            c1 = 1;
            // Example: theta=1.4 and _deltaTime=0.01 give θΔt=0.014, c2 = 3/0.014 ≈ 214.29, and c3
            // = 2·c2/0.014 ≈ 30612 (that is, 6/(θΔt)²).
            c2 = 3 / (theta * _deltaTime);
            c3 = 2 * c2 / (theta * _deltaTime);
        }

        internal override void NewStep(Program p, Collections Collections, LinearSystem LS, Analysis an, int step)
        {
            // Uses the committed V and A, so it must run before they are changed below.
            GetDynamicUnbalance(p, Collections, LS, ref V, ref A, ref a, an.DampingCriterion);

            double c = -6 / (theta * _deltaTime);
            double d = -0.5 * _deltaTime * theta;

            // Copies are taken first because the A line below needs the old V, which V's update
            // has already overwritten.
            Ut.CopyFrom(U); Utdot.CopyFrom(V); Utdotdot.CopyFrom(A);

            // With zero increment, V at the theta point is −2V − θΔt/2·A and A is −2A − 6/(θΔt)·V.
            // Update then adds c2·dU and c3·dU to them.
            V.addVector(-2, Utdotdot, d);
            A.addVector(-2, Utdot, c);

            // Time is advanced only to the theta point here, and Commit adds the remaining
            // (1−theta)·Δt, so the net change per step is Δt.
            _CurrentTime += theta * _deltaTime;

            WilsonStiffnessMatrix(p, Collections, LS, an.DampingCriterion, ref c1,ref c2,ref c3, ref a);

            ApplyLoadDomain(p, Collections, an);
        }
        internal override int Update(Collections Collections, Program p, Analysis an)
        {
            for (int i = 0; i < p.LS.N; ++i)
                dU.Set(i, p.LS.GetX(i));

            U += dU; Ucon += dU;
            // Uses the same c2 and c3 as the effective matrix, so V and A follow the displacement
            // increment at the theta point.
            V.addVector(1, dU, c2);
            A.addVector(1, dU, c3);

            ModelManager.updateDomain(Collections, p.LS, State);

            return 0;
        }
        internal override bool Commit(Program prog, Collections Collections, Analysis an, double[] point0, int step)
        {
            // Interpolates back to t + Δt: A = A_θ/θ + (1 − 1/θ)·A_t. With θ=1.4 that is about
            // 0.714·A_θ + 0.286·A_t.
            A.addVector(1 / theta, Utdotdot, (theta - 1) / theta);
            // Velocity uses the trapezoidal rule between the old and new accelerations.
            // Displacement is recomputed from Ut, so the theta-point U from the iterations is
            // replaced.
            V.CopyFrom(Utdot);
            V.addVector(1, A, 0.5 * _deltaTime);
            V.addVector(1, Utdotdot, 0.5 * _deltaTime);
            U.CopyFrom(Ut);
            U.addVector(1, Utdot, _deltaTime);
            double c = _deltaTime * _deltaTime / 6;
            U.addVector(1, A, c);
            U.addVector(1, Utdotdot, 2 * c);
            U_commited.CopyFrom(U);

            _CurrentTime += (1.0 - theta) * _deltaTime;

            return _CurrentTime >= _LastTime;
        }

        /// <summary>
        /// Chiamato una volta durante un NewStep (precede l'applicazione dei carichi).
        /// crea la matrice K+c2*C+c3*M necessaria ad applicare il metodo di Wilson
        /// </summary>
        internal void WilsonStiffnessMatrix(Program p, Collections Collections, LinearSystem LS, DampingCriterionEnum dampingCriterion, ref double c1, ref double c2, ref double c3, ref double[] DampingCoefficient)
        {
            // The effective matrix is only augmented for the Rayleigh and Newton damping
            // criteria; otherwise the tangent stiffness is left as assembled.
            p.IndexFactK = ModelManager.AssembleKtang(p, Collections, 0, true);

            if (dampingCriterion == DampingCriterionEnum.Rayleigh || dampingCriterion == DampingCriterionEnum.Newton)
            {
                // With damping C = a0·M + a1·K, the effective matrix c2·C + c3·M becomes (a0·c2 +
                // c3)·M + a1·c2·K. These fields are reused later by formUnbalance.
                alphaM = DampingCoefficient[0] * c2 + c3;
                betaK = DampingCoefficient[1] * c2;
                p.LS.SumMatrixKi(betaK);
                p.LS.SumMatrix(p.LS.M, alphaM);
            }
        }

        /// <summary>
        /// Aggiunta di contributi a StepDynamicLoad per calcolare sbilanciamento statico: -C*(c2*V+c3*A) nel caso di damping matrix. Quest'ultimi contributi vengono poi sommati in formUnbalance.
        /// </summary>
        internal void GetDynamicUnbalance(Program p, Collections Collections, LinearSystem LS, ref Vector Udot, ref Vector Udotdot, ref double[] DampingCoefficient, DampingCriterionEnum dampingCriterion)
        {
            StepDynamicLoad.Zero();

            if (dampingCriterion == DampingCriterionEnum.Rayleigh || dampingCriterion == DampingCriterionEnum.Newton)
            {
                // These coefficients expand C·(3V + θΔt/2·A) + M·(6/(θΔt)·V + 3A) with C = a0·M +
                // a1·K: index 0 scales M and index 1 scales K.
                alphaM_unbalUdot = 6 / (_deltaTime * theta) + 3 * DampingCoefficient[0];
                alphaM_unbalUdotdot = 3 + 0.5 * theta * _deltaTime * DampingCoefficient[0];
                betaK_unbalUdot = 3 * DampingCoefficient[1];
                betaK_unbalUdotdot = 0.5 * theta * _deltaTime * DampingCoefficient[1];

                StepDynamicLoad.ProductMatrix(LS, Udot, betaK_unbalUdot);
                StepDynamicLoad.ProductMatrix(LS, Udotdot, betaK_unbalUdotdot);
                StepDynamicLoad.AddProductMatrix(p.LS.M, Udot, alphaM_unbalUdot);
                StepDynamicLoad.AddProductMatrix(p.LS.M, Udotdot, alphaM_unbalUdotdot);
            }
        }

        internal override void formUnbalance(Program p, Collections Collections, Analysis an)
        {
            base.formUnbalance(p, Collections, an); //definisce p.LS.b come la somma dei carichi esterni e dei carichi dovuti al contatto
            // Relies on alphaM and betaK from the WilsonStiffnessMatrix call in this step's
            // NewStep.
            if (an.DampingCriterion == DampingCriterionEnum.Rayleigh || an.DampingCriterion == DampingCriterionEnum.Newton)
            {
                for (int i = 0; i < p.LS.N; i++)
                {
                    // Each row i subtracts the mass and stiffness parts of the effective matrix
                    // times Ucon.
                    p.LS.SumbDynamic(p.LS.M, Ucon, -alphaM, i);
                    p.LS.SumbDynamic(Ucon, -betaK, i);
                }
            }
        }
    }
}
