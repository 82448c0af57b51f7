using System;
using System.Linq;
using global::Objects.ModelProperty;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelData
{
    /// <summary>
    /// The model data panel (CommonIDEControls.VitaUtile) lists the enums' members by value and,
    /// on each change, writes the value to ModelProperty.VitaUtile and calls SetValues(false).
    /// </summary>
    [Collection("Model")]
    public class VitaUtileTests
    {
        [Fact]
        public void UseClassAndNominalLifeGiveTheReferencePeriod()
        {
            // the combo index is the member's value
            Assert.Equal(new[] { 0, 1, 2, 3 }, Enum.GetValues(typeof(ClasseDiUsoEnum)).Cast<int>());
            Assert.Equal(new[] { 0, 1, 2 }, Enum.GetValues(typeof(TipoDiCostruzioneEnum)).Cast<int>());

            var vita = new VitaUtile(); // ordinary works (nominal life 50), use class II
            Assert.Equal(50, vita.PeriodoDiRiferimento);
            foreach (var (useClass, cu) in new[] { (ClasseDiUsoEnum.I, 0.7f), (ClasseDiUsoEnum.II, 1f), (ClasseDiUsoEnum.III, 1.5f), (ClasseDiUsoEnum.IV, 2f) })
            {
                vita.ClasseDiUso = useClass;
                vita.SetValues(false);
                Assert.Equal(cu, vita.CoefficienteUso);
                Assert.Equal((int)Math.Round(50 * cu), vita.PeriodoDiRiferimento);
            }
            Assert.Contains("importanza critica", vita.DescrizioneClasseDiUso); // class IV

            // a nominal life typed in is kept when it fits the type, and raised to the type's least
            vita.VitaNominale = 75;
            vita.SetValues(false);
            Assert.Equal(150, vita.PeriodoDiRiferimento);
            vita.TipoDiCostruzione = TipoDiCostruzioneEnum.GrandiOpere;
            vita.SetValues(false);
            Assert.Equal(100, vita.VitaNominale);
            Assert.Equal(200, vita.PeriodoDiRiferimento);
        }
    }
}
