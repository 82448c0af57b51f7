using System.Collections.Generic;
using MatrixManager;
using ModelLibrary;
using Objects.Analyses;
using SolverRuntime.ConvergenceTest;
using SolverRuntime.Integrator;
using SolverRuntime.LineSearch;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.SolverRuntime
{
    [Collection("SolverRuntime")]
    public class SolverRulesTests
    {
        private static LinearSystem Residual(params double[] b) => new LinearSystem { K = new SparseMatrix { N = b.Length }, b = new Vector(b) };

        [Fact]
        public void NormUnbalanceConvergesWithinToleranceAndFailsAtTheIterationLimit()
        {
            var model = new Model(WizardEnum.Empty);
            var p = new global::SolverRuntime.Program();
            // Absolute test, tolerance 1, at most 3 iterations, displacement limit 100.
            var test = new CTestNormUnbalance(1.0, 3, 100.0, 2, true);
            test.start();
            // |(3, 4)| = 5 > 1: go on (iteration 1 -> 2), again (2 -> 3), then the limit: -2.
            Assert.Equal(-1, test.test(p, model.Collections, Residual(3, 4)));
            Assert.Equal(-1, test.test(p, model.Collections, Residual(3, 4)));
            Assert.Equal(-2, test.test(p, model.Collections, Residual(3, 4)));
            Assert.Equal(5.0, test.getError(), 10);
            // After a new start, |(0.6, 0.8)| = 1 <= 1 converges and reports the iteration count.
            test.start();
            Assert.Equal(1, test.test(p, model.Collections, Residual(0.6, 0.8)));
        }

        [Fact]
        public void LoadControlSplitsTheLoadFunctionIntoEqualStepsAndEndsOnItsLastPoint()
        {
            // Load function from (0, 0) to (1, 2), discretised by pseudo-time 0.3.
            LoadControl lc = LoadControlOn(false, (0, 0), (1, 2));
            // ceil(1 / 0.3) = 4 increments: dt = 1/4 = 0.25, dF = 2/4 = 0.5.
            Assert.Equal(0.25, lc.GetDt(0, 0), 10);
            Assert.Equal(0.5, lc.GetIncrMult(0, 0), 10);
            // From t = 0.8 the next 0.3 passes the last point: the step lands on it,
            // dt = 1 - 0.8 = 0.2 and dF = 2 * Mult - 1.6 = 0.4.
            Assert.Equal(0.2, lc.GetDt(0.8, 1.6), 6);
            Assert.Equal(0.4, lc.GetIncrMult(0.8, 1.6), 6);
        }

        [Fact]
        public void LoadControlStepsStopAtTheNextCurvePointAndNeverRunBackward()
        {
            // Pseudo-time discretisation 0.3 over (0, 0), (0.5, 1), (1, 1.5).
            LoadControl lc = LoadControlOn(false, (0, 0), (0.5, 1), (1, 1.5));
            // At t = 0.25 the segment is 0..0.5 (not 0..1): 2 increments, dt = 0.25, dF = 1/2.
            Assert.Equal(0.5, lc.GetIncrMult(0.25, 0.5), 10);
            // Multiplier discretisation 0.3 of a falling segment (0, 0) to (1, -1): 4 increments
            // (3.33 rounded up), so time goes forward by 0.25 and the multiplier down by 0.25.
            lc = LoadControlOn(true, (0, 0), (1, -1));
            Assert.Equal(0.25, lc.GetDt(0, 0), 10);
            Assert.Equal(-0.25, lc.GetIncrMult(0, 0), 10);
        }

        /// <summary>LoadControl of an analysis on load function 1 through the given (pseudo-time, multiplier)
        /// points, discretised by 0.3 of pseudo-time, or of multiplier.</summary>
        private static LoadControl LoadControlOn(bool byMultiplier, params (double time, double mult)[] points)
        {
            Collections c = new Model(WizardEnum.Empty).Collections;
            c.LoadFunctions.Add(1, new LoadFunction { key = 1, typeDiscr = byMultiplier, DiscrVal = 0.3 });
            for (int i = 0; i < points.Length; i++)
                c.LoadFunctionItems.Add(i + 1, new LoadFunctionItem { key = i + 1, loadFunctionKey = 1, pseudoTime = points[i].time, multiplier = points[i].mult });
            var an = new Analysis { Key = 1, LoadFunctionKey = 1, Mult = 1, IntegrationMethod = IntegratorEnum.LoadControl };
            var lc = (LoadControl)StaticIntegrator.NewStaticIntegrator(an, 1);
            lc.domainChanged(new global::SolverRuntime.Program(), c, 2);
            return lc;
        }

        [Fact]
        public void WilsonCommitsTheDisplacementInterpolatedBackToTheEndOfTheStep()
        {
            // theta 2, dt 1, from rest: the solve at t + 2 dt gives A = 12 and U = (2^2 / 6) * 12 = 8.
            var w = new Wilson { _deltaTime = 1 };
            w.domainChanged(null, new Analysis { DynamicTheta = 2f }, 1);
            w.U = new Vector(new[] { 8.0 }); w.V = new Vector(1); w.U_commited = new Vector(1);
            w.A.Set(0, 12);
            w.Commit(null, null, null, null, 1);
            // Back at t + dt: A = 12 / 2 = 6 and U = 6 / 6 = 1, which is the committed displacement.
            Assert.Equal(1.0, w.U.Get(0), 10);
            Assert.Equal(1.0, w.U_commited.Get(0), 10);
        }

        /// <summary>One dof, a stiffening spring R(u) = P - k u - c u^3: Update adds LS.x to u,
        /// formUnbalance puts R(u) in LS.b, as the solver's integrators do on the model.</summary>
        private class SpringIntegrator : IncrementalIntegrator
        {
            internal double u;
            internal override int Update(Collections Collections, global::SolverRuntime.Program p, Analysis an) { u += p.LS.GetX(0); return 0; }
            internal override void formUnbalance(global::SolverRuntime.Program p, Collections Collections, Analysis an) { p.LS.SetB(0, 2 - u - u * u * u); }
        }

        /// <summary>One dof, a soft spring R(u) = 2 - u / 4 whose residual keeps its sign past 2 dU.</summary>
        private class SoftSpringIntegrator : SpringIntegrator
        {
            internal override void formUnbalance(global::SolverRuntime.Program p, Collections Collections, Analysis an) { p.LS.SetB(0, 2 - u / 4); }
        }

        /// <summary>The solver's one-dof system after the full Newton step dU = 2 from u = 0, with the
        /// spring's residual at u = 2 in LS.b, as a line search finds them.</summary>
        private static global::SolverRuntime.Program AfterTheFullNewtonStep(SpringIntegrator spring, Collections c)
        {
            var p = new global::SolverRuntime.Program();
            p.LS = new LinearSystem { K = new SparseMatrix { N = 1 }, b = new Vector(1), x = new Vector(1) };
            p.LS.SetX(new Vector(new[] { 2.0 }));
            spring.Update(c, p, null);
            spring.formUnbalance(p, c, null);
            return p;
        }

        [Fact]
        public void BisectionLineSearchWithoutABracketKeepsTheFullNewtonStep()
        {
            var model = new Model(WizardEnum.Empty);
            var spring = new SoftSpringIntegrator();
            var p = AfterTheFullNewtonStep(spring, model.Collections);
            // s0 = 2 * R(0) = 4, s1 = 2 * R(2) = 3; doubling eta once gives u = 4, R = 1: no sign change
            // within maxIter 1, so the step goes back to the full Newton step, u = 2.
            var ls = new BisectionLineSearch { tolerance = 1e-6, maxIter = 1 };
            ls.newStep(p);
            Assert.Equal(0, ls.search(model.Collections, p, spring, null, 4, 3));
            Assert.Equal(2.0, spring.u, 10);
        }

        [Fact]
        public void InitialInterpolatedSearchRunsThroughTheLineSearchBase()
        {
            var model = new Model(WizardEnum.Empty);
            var spring = new SpringIntegrator();
            var p = AfterTheFullNewtonStep(spring, model.Collections);
            // The solver holds its line search as a LineSearch: the interpolated search must run and
            // move u off the full Newton step u = 2 (R = -8) to near the root u = 1 (it stops at 1.2).
            global::SolverRuntime.LineSearch.LineSearch ls = new InitialInterpolatedSearch { tolerance = 1e-6, maxIter = 50 };
            ls.newStep(p);
            ls.search(model.Collections, p, spring, null, 4, -16);
            Assert.InRange(spring.u, 0.9, 1.3);
        }

        [Fact]
        public void SecantLineSearchScalesTheNewtonStepToTheZeroOfTheResidual()
        {
            var model = new Model(WizardEnum.Empty);
            var spring = new SpringIntegrator();
            // Newton from u = 0 with the initial tangent k = 1: dU = P / k = 2, applied in full.
            var p = AfterTheFullNewtonStep(spring, model.Collections);
            // s0 = dU R(0) = 2 * 2 = 4, s1 = dU R(2) = 2 * (2 - 2 - 8) = -16: |s1/s0| = 4 > tolerance.
            var ls = new SecantLineSearch { tolerance = 1e-6, maxIter = 50 };
            ls.newStep(p);
            Assert.Equal(0, ls.search(model.Collections, p, spring, null, 4, -16));
            // u + u^3 = 2 has its root at u = 1, so the step is scaled by eta = 1/2.
            Assert.Equal(1.0, spring.u, 5);
            Assert.Equal(1.0, p.LS.GetX(0), 5);
        }
    }
}
