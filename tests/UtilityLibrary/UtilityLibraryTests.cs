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
            // circle of radius 2: the normal through (1, 1) meets it at 45 degrees
            var p = Operations.FindNoramlToEllipse(new Microsoft.Xna.Framework.Vector3(1, 1, 0), Microsoft.Xna.Framework.Vector3.Zero, 2, 2, 0, 2);
            Assert.True(p.HasValue);
            Assert.Equal(1.41421f, p.Value.X, 3);
            Assert.Equal(1.41421f, p.Value.Z, 3);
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
