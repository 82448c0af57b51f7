using System.IO;
using System.Linq;
using EventLoggerAndDebug;
using IDEcontrolsLibrary;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using ModelManagement;
using UnityServiceClasses;
using UtilityLibrary;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>
    /// The main window's bridge schemes page (SchemaCombinations_Click) on a new bridge model, made
    /// as the main window makes one: with no scheme yet, EditTemplateUtility.SetDefaultSchemaTemplate
    /// makes the default schemes and their combination entries.
    /// </summary>
    [Collection("Model")]
    public class BridgeSchemesTests
    {
        static Model NewBridge(WizardEnum wiz, out string session)
        {
            Logger.CreateInstance(Path.Combine(Path.GetTempPath(), "histra_schemes_log.txt"));
            Logger.ShowMessage = false;
            DefaultValues.InitColorMapModes();
            MVCManager.InitSessionDir(out _, out session);
            var model = new Model(wiz, true);
            NewModelOperations.InitWizardSessionDir(wiz, session);
            ModelOperations.Init(model, session, "", true, true);
            model.WizardData?.Init();
            Model.wizardBridge.Init(model.Collections.Templates, wiz);
            return model;
        }

        [Fact]
        public void NewRoadBridge_GetsTheDefaultSchemesEachInTheFourStandardCombinations()
        {
            Model model = NewBridge(WizardEnum.RoadBridge, out string session);
            try
            {
                var templates = model.Collections.Templates;
                new EditTemplateUtility().SetDefaultSchemaTemplate(templates, session);

                // groups 1 and 2a on the wizard's two vehicle lanes (forward and opposite), group 4
                var schemes = templates.Values.OfType<Schema>().ToList();
                Assert.Equal(new[] { "G1-Schema1-Case1", "G1-Schema1-Case2", "G2a-Schema1-Case1", "G2a-Schema1-Case2", "G4-Schema5" }, schemes.Select(s => s.Name));
                // each scheme under the limit state of SLU.STR, SLE.Rare, SLE.Frequent and SLE.Quasi-Static,
                // which LoadTemplateManager matches with a combination's own
                var entries = Model.wizardBridge.SchemaCombinationDataList;
                Assert.Equal(4 * schemes.Count, entries.Count);
                foreach (Schema s in schemes)
                    Assert.Equal(new[] { LimitStateEnum.SLU_STR, LimitStateEnum.SLE_rara, LimitStateEnum.SLE_frequente, LimitStateEnum.SLE_quasi_permanente },
                        entries.Where(d => d.Schema == s.Key).Select(d => d.TypeCombination).ToArray());
            }
            finally { Directory.Delete(session, true); }
        }

        [Fact]
        public void NewRailBridgeWithNoTrain_GetsNoScheme()
        {
            Model model = NewBridge(WizardEnum.RailBridge, out string session);
            try
            {
                // the rail tables hold no vehicle load to put on the track
                new EditTemplateUtility().SetDefaultSchemaTemplate(model.Collections.Templates, session);

                Assert.Empty(model.Collections.Templates.Values.OfType<Schema>());
                Assert.Empty(Model.wizardBridge.SchemaCombinationDataList);
            }
            finally { Directory.Delete(session, true); }
        }
    }
}
