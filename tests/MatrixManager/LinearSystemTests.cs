using MatrixManager;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.MatrixManager
{
    public class LinearSystemTests
    {
        // Builds K's pattern through its mask as the model's partitions do (Mask.Set, then
        // MapSparseMatrix), then assembles the upper triangle the way the solver does: SumK with
        // m false mirrors off-diagonal values.
        static LinearSystem Build(double[,] a)
        {
            int n = a.GetLength(0);
            var ls = new LinearSystem { TypeAnalysis = TypeOfLoadTypeEnum.Static, K = new SparseMatrix() };
            ls.K.Mask.SetDimension(n);
            ls.K.Mask.SetNull();
            for (int i = 0; i < n; i++)
                for (int j = i; j < n; j++)
                    if (a[i, j] != 0) ls.K.Mask.Set(i, j);
            Assert.True(ls.K.MapSparseMatrix());
            ls.InitVectors();
            Assert.True(ls.SymbolicFactorization());
            for (int i = 0; i < n; i++)
                for (int j = i; j < n; j++)
                    if (a[i, j] != 0) ls.SumK(i, j, a[i, j], i == j);
            return ls;
        }

        [Fact]
        public void Solve_SparseSystem_GivesKnownSolution()
        {
            var ls = Build(new double[,] { { 4, 1, 0 }, { 1, 3, 1 }, { 0, 1, 2 } });
            ls.SetB(0, 6); ls.SetB(1, 10); ls.SetB(2, 8);
            Assert.Equal(0, ls.numericFactorization());
            Assert.Equal(0, ls.Solve());
            Assert.Equal(1, ls.GetX(0), 10);
            Assert.Equal(2, ls.GetX(1), 10);
            Assert.Equal(3, ls.GetX(2), 10);
        }

        [Fact]
        public void SumK_MirrorsOffDiagonal_AndSetOutsidePatternIsIgnored()
        {
            var ls = Build(new double[,] { { 4, 1, 0 }, { 1, 3, 1 }, { 0, 1, 2 } });
            Assert.Equal(1, ls.ReadK(1, 0));
            ls.Set(0, 2, 5);
            Assert.Equal(0, ls.ReadK(0, 2));
            Assert.Equal(-1, ls.idx(0, 2));
        }

        [Fact]
        public void SumMatrixKi_AddsTheScaledInitialStiffnessOnce()
        {
            var ls = Build(new double[,] { { 4, 1, 0 }, { 1, 3, 1 }, { 0, 1, 2 } });
            ls.TransientInitialize();
            ls.SumMatrixKi(2);
            // K + 2 Ki = 3 K.
            Assert.Equal(12, ls.ReadK(0, 0), 10);
            Assert.Equal(3, ls.ReadK(1, 0), 10);
        }

        [Fact]
        public void MultiplyVector_GivesTheProduct()
        {
            var ls = Build(new double[,] { { 4, 1, 0 }, { 1, 3, 1 }, { 0, 1, 2 } });
            var v = new Vector(3);
            v.Set(0, 1); v.Set(1, -1); v.Set(2, 3);
            Vector r = ls.MultiplyVector(v);
            Assert.Equal(3, r.Get(0), 10);
            Assert.Equal(1, r.Get(1), 10);
            Assert.Equal(5, r.Get(2), 10);
        }

        [Fact]
        public void Solve_SingularMatrix_ReportsWarning()
        {
            var ls = Build(new double[,] { { 1, 1 }, { 1, 1 } });
            ls.SetB(0, 1); ls.SetB(1, 1);
            Assert.Equal(1, ls.numericFactorization());
            Assert.Equal(1, ls.Solve());
            Assert.Contains(ls.messages, m => m.Contains("WARNING_singular matrix"));
        }

        [Fact]
        public void IndexGlobaltoK11_SkipsImposedDofs()
        {
            var ls = new LinearSystem();
            ls.MasterGdl.Add_Gdl(2); // 1-based: global index 1 is imposed
            Assert.Equal(0, ls.IndexGlobaltoK11(0));
            Assert.Equal(-1, ls.IndexGlobaltoK11(1));
            Assert.Equal(1, ls.IndexGlobaltoK11(2));
        }
    }
}
