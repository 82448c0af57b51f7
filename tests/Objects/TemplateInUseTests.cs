using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Loads;
using Objects.Material;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.TemplateInUse
{
    /// <summary>The model singleton is shared: these tests run one at a time with the other model tests.</summary>
    [Collection("Model")]
    public class TemplateInUseTests
    {
        [Fact]
        public void AVaultsMaterial_AndADrumsAreaLoad_AreReportedInUse_ByTheElementChecks()
        {
            var model = new Model(WizardEnum.Empty);
            Collections c = model.Collections;
            var masonry = new MasonryMaterial { Key = 1, Name = "masonry" };
            var areaLoad = new LoadTemplate { Key = 2, Name = "area", PurposeType = PurposeTypeEnum.AreaLoad };
            var unused = new MasonryMaterial { Key = 3, Name = "unused" };
            var steel = new SteelMaterial { Key = 4, Name = "ties" };
            var fill = new MasonryMaterial { Key = 5, Name = "fill" };
            c.Templates.Add(masonry.Key, masonry);
            c.Templates.Add(areaLoad.Key, areaLoad);
            c.Templates.Add(unused.Key, unused);
            c.Templates.Add(steel.Key, steel);
            c.Templates.Add(fill.Key, fill);
            c.CrossVaults.Insert(new CrossVault { MaterialKey = masonry.Key, MaterialSteelKey = steel.Key });
            c.SpecchioVaults.Insert(new SpecchioVault { MaterialKey = masonry.Key, MaterialVaultKey = fill.Key });
            c.Domes.Insert(new Dome { MaterialKey = masonry.Key });
            c.Drums.Insert(new Drum { MaterialKey = masonry.Key, LoadTemplateAreaKey = areaLoad.Key });

            // the checks made before a template is deleted: each element's template fields carry
            // the purposes MasonryMaterial (material) and AreaLoad (drum area load)
            Assert.True(CrossVaultOperations.CatchIfTemplateIsUsed(masonry, c));
            Assert.True(DomeOperations.CatchIfTemplateIsUsed(masonry, c));
            Assert.True(DrumOperations.CatchIfTemplateIsUsed(areaLoad, c));
            // the steel of a vault's ties and a vault's fill material are held by keys of their own
            Assert.True(CrossVaultOperations.CatchIfTemplateIsUsed(steel, c));
            Assert.True(SpecchioVaultOperations.CatchIfTemplateIsUsed(fill, c));
            Assert.False(CrossVaultOperations.CatchIfTemplateIsUsed(unused, c));
        }
    }
}
