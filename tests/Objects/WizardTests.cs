using ModelLibrary.Wizard;
using ModelLibrary.Wizard.Bridge;
using TeltaZo;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.TheModel
{
    public class WizardTests
    {
        [Fact]
        public void StraightCutwaterLeavesAPointOnTheAxisWhereItIs()
        {
            // a pier 130 wide at its base, 500 high
            var pier = new BridgeElement { CutWaterType = CutWaterTypeEnum.Straight, b1 = 50, b2 = 30, b3 = 50, H = 500 };

            pier.getAbscissa(20f, 0f, 0f, 50f, out float x, out float y, out float z);

            Assert.Equal(20f, x);
            Assert.Equal(0f, y);
        }

        [Fact]
        public void StraightCutwaterThicknessGoesFromBottomToTopLikeItsLength()
        {
            // thicknesses 20 at the base and 40 at the top are 30 halfway up, as a pier of 30 throughout
            var tapered = new BridgeElement { CutWaterType = CutWaterTypeEnum.Straight, b1 = 20, b2 = 130, b3 = 20, H = 500,
                CutWaterTick1BotDx = 20, CutWaterTick2BotDx = 20, CutWaterTick3BotDx = 20 };
            var even = new BridgeElement { CutWaterType = CutWaterTypeEnum.Straight, b1 = 20, b2 = 130, b3 = 20, H = 500,
                CutWaterTick1TopDx = 30, CutWaterTick2TopDx = 30, CutWaterTick3TopDx = 30,
                CutWaterTick1BotDx = 30, CutWaterTick2BotDx = 30, CutWaterTick3BotDx = 30 };

            tapered.getAbscissa(20f, -100f, 250f, 50f, out float x, out _, out _);
            even.getAbscissa(20f, -100f, 250f, 50f, out float xEven, out _, out _);

            Assert.Equal(xEven, x, 3);
        }

        /// <summary>
        /// The frame wizard is written with the model (its WizardData) and read back into a new one.
        /// </summary>
        [Fact]
        public void FrameWizardReadBackKeepsItsFloorsAndSpans()
        {
            var wizard = new WizardFrame();
            wizard.Init(2, 500f, 1, 400f, 3, 300f, "Beam", "Column", 1, 2, 3, "Slab", false);

            string xml = SerializeXmlWriter.WriteToString("WizardData", wizard);
            var back = new WizardFrame();
            SerializeXmlReader.ReadFromString(xml, "WizardData", back);

            Assert.Equal(3, back.Floors.Count);
            Assert.Equal(2, back.SpansX.Count);
            Assert.Equal(1000f, back.XBuilding);
            // a later change of a template key rebuilds the same floors and spans
            back.BeamTemplateKey = 4;
            Assert.Equal(900f, back.HBuilding);
            Assert.Equal(400f, back.YBuilding);
            Assert.Equal(4, back.Floors[0].BeamTemplateKey);
        }

        [Fact]
        public void AdvancedFrameWizardReadBackKeepsItsEditedFloors()
        {
            var wizard = new WizardFrame();
            wizard.Init(2, 500f, 1, 400f, 3, 300f, "Beam", "Column", 1, 2, 3, "Slab", false);
            wizard.IsAdvanced = true;
            wizard.Floors[2].Length = 350f;

            var back = new WizardFrame();
            SerializeXmlReader.ReadFromString(SerializeXmlWriter.WriteToString("WizardData", wizard), "WizardData", back);

            Assert.True(back.IsAdvanced);
            Assert.Equal(new[] { 300f, 300f, 350f }, back.Floors.ConvertAll(f => f.Length));
        }
    }

    /// <summary>
    /// The bridge wizard reads the model singleton, so it runs in the "Model" collection.
    /// </summary>
    [Collection("Model")]
    public class BridgeWizardTests
    {
        /// <summary>A road bridge's wizard, inited on a new model with an abutment material.</summary>
        private static WizardBridge RoadBridgeWizard()
        {
            var model = new global::ModelLibrary.Model(WizardEnum.RoadBridge);
            model.Collections.Templates.Add(17, new global::Objects.Material.MasonryMaterial { Name = "Abutment" });
            WizardBridge wb = global::ModelLibrary.Model.wizardBridge;
            wb.Init(model.Collections.Templates, WizardEnum.RoadBridge);
            return wb;
        }

        [Fact]
        public void HorizontalFillOfAPierTakesTheTangentPointOnTheSpanBesideIt()
        {
            WizardBridge wb = RoadBridgeWizard();
            Span first = wb.GetBridgeFirstSpan();
            // a pier and a second span after the first: abutment, span, pier, span, abutment
            wb.InsertElementAfterIndex(3, new Pier(null) { PierRimpimentoCriterion = PierRimpimentoEnum.FORM_TO_ORIZONTAL_PERPENDICULAR, Tr1 = 50, Tr2 = 50 });
            wb.InsertElementAfterIndex(4, new Span(first));

            wb.GetPuntoTangenza(first, false, out var pta, out _);

            // the fill line lies Tr1 below the crown of the first span's right half-arch
            Assert.Equal(wb.getAppoggioZSpanDX(first) + first.f2e - 50, pta.Value.Z, 1);
        }

        [Fact]
        public void BackfillSectionOfAPierTakesTheHigherOfTheTwoSpansBesideIt()
        {
            WizardBridge wb = RoadBridgeWizard();
            Span first = wb.GetBridgeFirstSpan();
            // abutment, span, pier, span, abutment: the second span rises 500 more than the first
            var pier = new Pier(null);
            var second = new Span(first);
            second.f = first.f + 500;
            wb.InsertElementAfterIndex(3, pier);
            wb.InsertElementAfterIndex(4, second);

            wb.getAbscissaBackfillSections(out _, out var z);

            // sections: left abutment, two for the first span, the pier, two for the second span, right abutment
            Assert.Equal(second.Zt(pier.beta2, pier.b2 / 2 - second.L / 2), z[3], 1);
        }
    }
}
