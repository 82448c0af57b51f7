using System.Collections.Generic;
using System.Linq;
using IDEcontrolsLibrary;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Loads;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>The model singleton is shared: these tests run one at a time with the other model tests.</summary>
    [Collection("Model")]
    public class EditTemplateUtilityTests
    {
        /// <summary>A rail bridge model (the program's wizard) with the empty vehicle and the LM71 train as templates.</summary>
        private static SortedList<int, TemplateBase> RailBridgeWithTrain(out BridgeDefinition def)
        {
            DefaultValues.InitColorMapModes(); // the palettes the program fills at start
            var model = new Model(WizardEnum.RailBridge);
            var templates = model.Collections.Templates;
            Model.wizardBridge.Init(templates, WizardEnum.RailBridge); // definition, abutments and a span
            var zero = new LoadTemplate { Key = 1, Name = "ZeroLoadVehicle", PurposeType = PurposeTypeEnum.VehicleLoad };
            var train = new LoadTemplate { Key = 2, Name = "LM71", PurposeType = PurposeTypeEnum.VehicleLoad };
            templates.Add(zero.Key, zero);
            templates.Add(train.Key, train);
            def = Model.wizardBridge.GetBridgeDefinition();
            def.IsVehicleLoad = true;
            def.VehicleLoadsNew = true;
            def.VehicleLoad = 0; // the first vehicle load that is not the empty one: LM71
            return templates;
        }

        [Fact]
        public void RailBridge_OneTrack_GivesTheForwardAndTheOppositeScheme()
        {
            var templates = RailBridgeWithTrain(out BridgeDefinition def);
            Assert.Equal(1, def.CountAllowVehicle()); // the wizard's lanes: only "Binary 1" carries trains

            new EditTemplateUtility().SetDefaultSchemaTemplate(ref templates, false);

            var schemas = templates.Values.OfType<Schema>().ToList();
            Assert.Equal(new[] { "Schema-LM71-Case1", "Schema-LM71-Case2" }, schemas.Select(s => s.Name));
            // one path per lane; the track lane carries the train, forward in case 1 and opposite in case 2
            Assert.All(schemas, s => Assert.Equal(def.wn.Count, s.Paths.Count));
            var track1 = schemas[0].Paths.Values.Single(p => p.Vehicle > 0);
            var track2 = schemas[1].Paths.Values.Single(p => p.Vehicle > 0);
            Assert.Equal(2, track1.Vehicle);
            Assert.False(track1.Opposite);
            Assert.True(track2.Opposite);
            Assert.All(schemas[0].Paths.Values.Where(p => p != track1), p => Assert.Equal(-1, p.Vehicle));
        }

        [Fact]
        public void RailBridge_TwoTracks_GivesEveryDirectionCodeButAllEmpty_AndKeepsCustomSchemes()
        {
            var templates = RailBridgeWithTrain(out BridgeDefinition def);
            def.wn[1].AllowVehicle = true;
            var custom = new Schema { Key = 9, Name = "mine", PurposeType = PurposeTypeEnum.Schema, Custom = true };
            templates.Add(custom.Key, custom);

            new EditTemplateUtility().SetDefaultSchemaTemplate(ref templates, false);
            // a second run replaces the generated schemes rather than adding to them
            new EditTemplateUtility().SetDefaultSchemaTemplate(ref templates, false);

            // codes 1 forward, 2 opposite, 3 empty for each of 2 tracks: 3^2 = 9, less the all-empty one
            var generated = templates.Values.OfType<Schema>().Where(s => !s.Custom).ToList();
            Assert.Equal(8, generated.Count);
            Assert.Contains(custom, templates.Values);
            // in order (1,1) (1,2) (1,3) (2,1) ...: case 3 has the second track empty (zero vehicle)
            var case3 = generated.Single(s => s.Name == "Schema-LM71-Case3").Paths.Values.Where(p => p.Vehicle > 0).ToList();
            Assert.Equal(new[] { 2, 1 }, case3.Select(p => p.Vehicle));
            Assert.Equal(new[] { false, false }, case3.Select(p => p.Opposite));
            var case4 = generated.Single(s => s.Name == "Schema-LM71-Case4").Paths.Values.Where(p => p.Vehicle > 0).ToList();
            Assert.Equal(new[] { 2, 2 }, case4.Select(p => p.Vehicle));
            Assert.Equal(new[] { true, false }, case4.Select(p => p.Opposite));
        }
    }
}
