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
}
