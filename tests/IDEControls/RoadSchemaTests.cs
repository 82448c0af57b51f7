using System.Linq;
using IDEcontrolsLibrary;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Loads;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>The model singleton is shared: these tests run one at a time with the other model tests.</summary>
    [Collection("Model")]
    public class RoadSchemaTests
    {
        [Fact]
        public void RoadSchemes_OfGroups1And2a_CountTheLanesThatCarryVehicles()
        {
            DefaultValues.InitColorMapModes();
            // A road bridge's seven default lanes, two of which (the "Q+q" lanes) are opened to
            // vehicles.
            var model = new Model(WizardEnum.RoadBridge);
            var templates = model.Collections.Templates;
            Model.wizardBridge.Init(templates, WizardEnum.RoadBridge);
            templates.Add(1, new LoadTemplate { Key = 1, Name = "ZeroLoadVehicle", PurposeType = PurposeTypeEnum.VehicleLoad });
            BridgeDefinition def = Model.wizardBridge.GetBridgeDefinition();
            def.wn[1].AllowVehicle = true;
            def.wn[4].AllowVehicle = true;

            Assert.Equal(2, def.CountAllowVehicle(TypeSchemaEnum.Gr1Schema1));
            Assert.Equal(2, def.CountAllowVehicle(TypeSchemaEnum.Gr2aSchema1));

            new EditTemplateUtility().SetDefaultSchemaTemplate(ref templates, false);

            // Scheme 1 of groups 1 and 2a: the two vehicle lanes all forward (case 1) and all
            // opposite (case 2); group 2a is the braking group.
            var schemes = templates.Values.OfType<Schema>().ToDictionary(s => s.Name);
            Assert.Equal(TypeSchemaEnum.Gr1Schema1, schemes["G1-Schema1-Case1"].TypeSchema);
            Assert.Equal(TypeSchemaEnum.Gr1Schema1, schemes["G1-Schema1-Case2"].TypeSchema);
            Assert.Equal(TypeSchemaEnum.Gr2aSchema1, schemes["G2a-Schema1-Case2"].TypeSchema);
            Assert.Equal(1f, schemes["G2a-Schema1-Case1"].FrenaturaCoeff);
            Assert.Equal(0f, schemes["G1-Schema1-Case1"].FrenaturaCoeff);
        }
    }
}
