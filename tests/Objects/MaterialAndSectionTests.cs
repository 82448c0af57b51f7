using System.Collections.Generic;
using DBManagement;
using EventLoggerAndDebug;
using Objects.Material;
using Objects.Section;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.MaterialAndSection
{
    /// <summary>
    /// An existing masonry's corrective coefficients, the double-T template's table row and the
    /// fibres of a reinforced rectangle with a cover of zero thickness.
    /// </summary>
    [Collection("Model")]
    public class MaterialAndSectionTests
    {
        public MaterialAndSectionTests()
        {
            Logger.CreateInstance(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "histra_matsec_log.txt"));
            Logger.ShowMessage = false;
        }

        static MasonryMaterial Existing(bool ristilatura)
        {
            var m = new MasonryMaterial
            {
                existentMasonryMaterial = ExistentMasonryTypology.MuraturaMattoniPieniNTC18,
                ValueSetting = ValueSettingEnum.Med,
                ValueSettingStrength = ValueSettingEnum.Med,
                LC_ = LivelloConoscenza.LC3,
                Ristilatura = ristilatura,
            };
            m.SetValuesInSimpleMode();
            return m;
        }

        [Fact]
        public void ExistingMasonry_WithReinforcedRepointing_TakesItsCoefficient()
        {
            // NTC18 C8.5.II, solid brick: reinforced repointing 1.2 (cap 1.8).
            var plain = Existing(false);
            var repointed = Existing(true);
            Assert.Equal(1.2f, repointed.RistilaturaValue, 4);
            Assert.Equal(plain.FmHor * 1.2f, repointed.FmHor, 5);
            Assert.Equal(plain.Ehor * 1.2f, repointed.Ehor, 3);
        }

        [Fact]
        public void RoughAshlarMasonry_AtMaximumStrength_TakesTheTopOfItsRange()
        {
            // NTC18 C8.5.I, roughly hewn ashlar: fm 2.0 - 3.0 MPa, i.e. 0.2 - 0.3 kN/cm2.
            var m = new MasonryMaterial { existentMasonryMaterial = ExistentMasonryTypology.MuraturaConciSbozzatiNTC18,
                                          ValueSetting = ValueSettingEnum.Max, ValueSettingStrength = ValueSettingEnum.Max, LC_ = LivelloConoscenza.LC3 };
            m.SetValuesInSimpleMode();
            Assert.Equal(0.3f, m.GetFm_base(), 5);
        }

        [Fact]
        public void DoubleTTemplate_WritesItsReinforcementMaterialToItsOwnTable()
        {
            var sec = new DoubleTSectionTemplate("DT", 10, 10, 2, 1, 1, 10, 1) { Key = 3, ReinforcementMaterialKey = 7, IsReinforced = true };
            var attr = Objects.DbTable.GetTableDbAttribute(Objects.DbTable.DoubleTSectionTemplate);
            // The row the template table of a saved model gets, as SaveListOnCSV builds it.
            var dt = new dbSQLserverManager().CreaDataTable(new List<DoubleTSectionTemplate> { sec }, Objects.DbTable.DoubleTSectionTemplate,
                attr.AddKeyProperty, attr.AddNameProperty, attr.AddElementProperty, attr.AddGeometryRestraintProperty,
                attr.IsConcurrentDictionaryInnerTable, attr.AddObjectStateProperty, attr.AddTemplateProperty,
                attr.IsDynamicArray, attr.IsSortedListOfLoadTemplateItems, attr.AddSpringProperty, System.IO.Path.GetTempPath());
            Assert.True(dt.Columns.Contains("ReinforcementMaterialKey"));
            Assert.Equal("7", dt.Rows[0]["ReinforcementMaterialKey"].ToString());
        }

        [Fact]
        public void ReinforcedRectangle_WithNoBottomCover_HasAFibreForEachSlotAtItsPlace()
        {
            // A 30 x 40 section, 3 x 4 core cells, covers: bottom 0, top 4, sides 3; no bars. With
            // every fibre at its cell's centroid the fibres cover the whole section, centred.
            var sec = new RectangularSectionTemplate { B = 30, H = 40, Ny = 3, Nz = 4, IsReinforced = true, Cinf = 0, Csup = 4, Clat = 3 };
            var mat = new SteelMaterial { E = 1000, SteelType = SteelTypeEnum.LinearElastic };
            var f = new FiberRectangularFrameSection { Length = 1 };
            f.discretize(mat, mat, mat, 0, sec, null);

            Assert.Equal(f.GetNumFibre(), f.FiberX.Count);
            Assert.DoesNotContain(null, f.FiberX);
            Assert.Equal(1000.0 * 30 * 40, f.GetEA0(), 3);
            Assert.Equal(0, f.GetESy0(), 3);
            Assert.Equal(0, f.GetESz0(), 3);
        }
    }
}
