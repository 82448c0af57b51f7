using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using Xunit;

namespace Histra.Tests.UtilityLibrary
{
    public class UtilityLibraryTests
    {
        [Fact]
        public void UnitSet_ConvertsLengthBetweenCentimetreBaseAndMetres()
        {
            UnitSet set = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            Assert.Equal(2.5f, set.ConvertFromBase(250f, DimensionalFigureEnum.Len), 4);
            Assert.Equal(250f, set.ConvertToBase(2.5f, DimensionalFigureEnum.Len), 3);
        }

        [Fact]
        public void UnitSet_SymbolPutsNegativeExponentsAfterSlash()
        {
            UnitSet set = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            Assert.Equal("m/s²", set.GetSymbol(DimensionalFigureEnum.Acceleration));
            Assert.Equal("kN/m²", set.GetSymbol(DimensionalFigureEnum.Tension));
        }

        [Fact]
        public void UnitSet_ValueTakenToBaseIsLabelledWithTheBaseUnit()
        {
            UnitSet set = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.kN_m_s_deg);
            // 2.5 m is 250 cm, 10000 kN/m² is 1 kN/cm²
            Assert.Equal("250 cm", set.ConvertToBaseToString(2.5f, DimensionalFigureEnum.Len, true, 0));
            Assert.Equal("1 kN/cm²", set.ConvertToBaseToString(10000f, DimensionalFigureEnum.Tension, true, 0));
        }

        [Fact]
        public void Interpola_IsLinearBetweenTablePoints()
        {
            Assert.Equal(25f, Operations.Interpola(new[] { 0f, 1f, 2f }, new[] { 0f, 10f, 40f }, 1.5f), 4);
        }

        [Fact]
        public void Interpola_HoldsEndValuesOutsideTable()
        {
            float[] x = { 0f, 1f, 2f }, y = { 5f, 10f, 40f };
            Assert.Equal(5f, Operations.Interpola(x, y, -3f));
            Assert.Equal(40f, Operations.Interpola(x, y, 9f));
        }

        [Fact]
        public void FindNoramlToEllipse_TakesRealRootInsideRange()
        {
            // circle of radius 2 in XZ: the normal through (x 1, z 1) meets it at 45 degrees
            var p = Operations.FindNoramlToEllipse(new Microsoft.Xna.Framework.Vector3(1, 0, 1), Microsoft.Xna.Framework.Vector3.Zero, 2, 2, 0, 2);
            Assert.True(p.HasValue);
            Assert.Equal(1.41421f, p.Value.X, 3);
            Assert.Equal(1.41421f, p.Value.Z, 3);
        }

        [Fact]
        public void GetEigenvalues_KeepsRepeatedEigenvalueOfSymmetricMatrix()
        {
            // eigenvalues 2.6, 1.7, 1.7
            var t = new Microsoft.Xna.Framework.Matrix(2f, 0.3f, 0.3f, 0, 0.3f, 2f, 0.3f, 0, 0.3f, 0.3f, 2f, 0, 0, 0, 0, 1);
            Assert.Equal(2, Operations.GetEigenvalues(t, out float[] eig));
            Assert.Equal(2.6f, eig[0], 3);
            Assert.Equal(1.7f, eig[1], 3);
        }

        [Fact]
        public void GaussLobatto_MoreThanTwentySections_ReachesTheFarEnd()
        {
            // 25 sections on L = 10: the last node is the far end, the middle node the midpoint,
            // and the end segments are equal, 2 / (24 * 25) * L / 2
            Assert.Equal(10.0, Operations.GetAbscissa(24, 25, 10.0), 6);
            Assert.Equal(5.0, Operations.GetAbscissa(12, 25, 10.0), 6);
            Assert.Equal(10.0 / 600, Operations.GetLength(24, 25, 10.0), 6);
            Assert.Equal(10.0 / 600, Operations.GetLength(0, 25, 10.0), 6);
        }

        [Fact]
        public void FindIntersectionTwoCircles_CentresOnOneVertical()
        {
            // radius 2 at (0, 0) and (0, 2) meet at (-sqrt 3, 1) and (sqrt 3, 1)
            Assert.True(Operations.FindIntersectionTwoCircles(0, 0, 2, 0, 2, 2, out float xa, out float ya, out float xb, out float yb));
            Assert.Equal(-1.73205f, xa, 3);
            Assert.Equal(1.73205f, xb, 3);
            Assert.Equal(1f, ya, 3);
            Assert.Equal(1f, yb, 3);
            // circles apart have no intersection
            Assert.False(Operations.FindIntersectionTwoCircles(0, 0, 1, 5, 0, 1, out xa, out ya, out xb, out yb));
        }

        [Fact]
        public void CartesianoToPolare_AzimuthOnNegativeAxes()
        {
            var o = Microsoft.Xna.Framework.Vector3.Zero;
            Assert.Equal(180f, Operations.CartesianoToPolare(o, new Microsoft.Xna.Framework.Vector3(-2, 0, 0)).Y, 3);
            Assert.Equal(270f, Operations.CartesianoToPolare(o, new Microsoft.Xna.Framework.Vector3(0, -2, 0)).Y, 3);
        }

        [Fact]
        public void TryAdd_ExistingKey_ReturnsFalseAndKeepsValue()
        {
            var d = new System.Collections.Generic.Dictionary<int, string> { { 1, "a" } };
            Assert.False(Extensions.TryAdd(d, 1, "b"));
            Assert.Equal("a", d[1]);
        }

        [Fact]
        public void CheckLicense_WithoutLicence_RunsAsDemo()
        {
            bool ok = Ordering.CheckLicense(out string user, out string updateAllow, out string leaseDate, out long idUser);
            Assert.False(ok);
            Assert.Equal(VersionCodeEnum.Demo, Ordering.Version);
            Assert.Equal("Demo", user);
            Assert.Equal(0, idUser);
            Assert.False(Ordering.Dev || Ordering.D || Ordering.F || Ordering.S64 || Ordering.SV || Ordering.R);
        }

        [Fact]
        public void CompareVersion_IsTrueOnlyWhenOtherIsNewer()
        {
            Assert.True(Software.CompareVersion("2.1.0", "2.0.5"));
            Assert.False(Software.CompareVersion("2.1.0", "2.1.0"));
        }
    }
}
