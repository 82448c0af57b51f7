using System;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Material;
using Objects.Section;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.MaterialNames
{
    /// <summary>
    /// Materials, springs and sections whose code names an enum member the user's choice sets: the
    /// existing-masonry tables, the masonry shear and sliding springs, the Steel01 steel and the
    /// double-T section's stiffness, and the chord-rotation limits of a frame of Bradevia concrete.
    /// </summary>
    [Collection("Model")]
    public class MaterialNamesTests
    {
        public MaterialNamesTests()
        {
            Logger.CreateInstance(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "histra_matnames_log.txt"));
            Logger.ShowMessage = false;
        }

        // An existing wall of the given NTC typology, with mean values and knowledge level LC3
        // (confidence factor 1), set from the tables as the masonry control does.
        static MasonryMaterial Existing(ExistentMasonryTypology typology)
        {
            var m = new MasonryMaterial
            {
                existentMasonryMaterial = typology,
                ValueSetting = ValueSettingEnum.Med,
                ValueSettingStrength = ValueSettingEnum.Med,
                LC_ = LivelloConoscenza.LC3,
            };
            m.SetValuesInSimpleMode();
            return m;
        }

        [Fact]
        public void ExistingMasonryOfAnNtcTypology_TakesItsTableValues()
        {
            // NTC08 C8A.2.1, rubble masonry (pietrame disordinata): fm 1.0-1.8 N/mm2, E 690-1050 N/mm2.
            var m08 = Existing(ExistentMasonryTypology.MuraturaPietrameDisordinataNTC08);
            Assert.Equal(0.1f, m08.fm_min, 4);
            Assert.Equal(0.18f, m08.fm_max, 4);
            // E mean (69 + 105) / 2 = 87 kN/cm2; no correction flag set, FC = 1.
            Assert.Equal(87f, m08.Ehor, 3);
            // C8A.2.2: good mortar 1.5 for this typology.
            Assert.Equal(1.5f, m08.MaltaValue, 4);

            // NTC18 C8.5.I, regular soft-stone blocks: E 1200-1620; C8.5.II: good mortar 1.6.
            var m18 = Existing(ExistentMasonryTypology.MuraturaConciRegolariPietraTeneraNTC18);
            Assert.Equal(120f, m18.E_min, 3);
            Assert.Equal(1.6f, m18.MaltaValue, 4);
        }

        [Fact]
        public void MasonryCoulombLaws_BuildCoulombSprings_NotElasticOnes()
        {
            // Simple mode gives the von Mises shear domain and horizontal sliding: both laws are
            // Coulomb laws (Coulomb03 with the default DefaultValues.SpringCoulomb03).
            var m = Existing(ExistentMasonryTypology.MuraturaMattoniPieniNTC08);
            Spring shear = null, sliding = null;
            m.SetShearFiberSection(900, 30, ref shear);
            m.SetSlidingFiberSection(900, 30, ref sliding);
            Assert.IsType<SpringCoulomb03>(shear);
            Assert.IsType<SpringCoulomb03>(sliding);
        }

        [Fact]
        public void Steel01Steel_BuildsASteel01Spring()
        {
            var steel = new SteelMaterial { SteelType = SteelTypeEnum.Steel01, E = 21000, fydTraz = 45, MuTraction = 0.01f };
            steel.SetFiberSection(SpringPurposeEnum.Shear, 1, 0, ElementTypeEnum.Frame, 2, 100, out Spring s);
            Assert.IsType<global::Objects.GeneratedObjects.Springs.SpringSteel01>(s);
            // K = E A / L = 21000 * 2 / 100 = 420 and yield force 45 * 2 = 90, reached at 90 / 420:
            // half that displacement gives half the yield force, 45.
            s.setTrialStrain(90.0 / 420 / 2);
            Assert.Equal(45, s.GetForce(), 6);
        }

        [Fact]
        public void DoubleTSection_HasNonZeroStiffness_ByMaterialAndByMomentCurvature()
        {
            // Flanges 10 x 1, web 2 x 10: Iz = 2 (10^3 * 1 / 12 + 10 * 1 * (0.5 + 5)^2) + 2^3 * 10 / 3
            // = 2 (83.333 + 302.5) + 26.667 = 798.333; with E = 1000, EIz = 798333.
            var sec = new DoubleTSectionTemplate("DT", 10, 10, 2, 1, 1, 10, 1);
            var steel = new SteelMaterial { E = 1000 };
            Assert.Equal(798333.33, sec.GetEIzo(steel, null), 1);

            // By moment-curvature the stiffness is the record's.
            sec.MaterialTypeXY = FrameSectionTemplateMaterialTypeEnum.MomentCurvature;
            Assert.Equal(5e6, sec.GetEIyo(steel, new MomentCurvature { EIo = 5e6f }), 1);
        }

        [Fact]
        public void DoubleTSection_PlasticModulusZ_TakesTheWebHeight()
        {
            // Flanges 10 x 1, web 2 x 10: 2 * 10 * 1 * (0.5 + 5) + 2 * (2 * 0.5 * 10) * (10 / 4) = 160.
            var sec = new DoubleTSectionTemplate("DT", 10, 10, 2, 1, 1, 10, 1);
            Assert.Equal(160, sec.GetW_pl_Z(), 6);
        }

        [Fact]
        public void FrameSections_HaveASymmetricStiffness_AndEachMomentTakesItsOwnBendingStiffness()
        {
            // Halfway (alfa 0.5) from a zero initial coupling to ESy = 10: both couplings are 5.
            var el = new ElasticFrameSection { EA = 100, ESy = 10, ESz = 20, EIy = 30, EIz = 40, GJt = 50 };
            el.ComputeK(0.5);
            Assert.Equal(5, el.K.Read(0, 1), 6);
            Assert.Equal(5, el.K.Read(1, 0), 6);
            Assert.Equal(10, el.K.Read(2, 0), 6);

            // Linear update of a plastic section: curvature 1 about Y and 2 about Z, with the Y
            // spring 100 and the Z spring 300 stiff.
            var pl = new PlasticFrameSection { Springs = new Spring[] { new SpringLinearElastic { K_tang = 100 }, new SpringLinearElastic { K_tang = 300 } } };
            pl.Status.DeltaDeformations[(int)FrameStateIndexEnum.CurvY] = 1;
            pl.Status.DeltaDeformations[(int)FrameStateIndexEnum.CurvZ] = 2;
            var f = new Frame { FrameType = FrameTypeEnum.Elastic };
            pl.updateDomain(ref f);
            Assert.Equal(100, pl.Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_y], 6);
            Assert.Equal(600, pl.Status.DeltaForces[(int)FrameStateIndexEnum.Msoll_z], 6);
        }

        [Fact]
        public void ChordRotationLimit_TakesTheStrengthOfABradeviaCon1Concrete()
        {
            // A 600 long frame of a 30 x 30 section, covers 3, no bars, of Con1 concrete fc1 = 3.
            Collections c = new Model(WizardEnum.Empty).Collections;
            var concrete = new ConcreteMaterial { Name = "C", ConstitutiveLaw = ConstitutiveLawConcreteEnum.BradeviaCon1, fc1 = 3 };
            c.Templates.Add(1, concrete); concrete.Key = 1;
            var bars = new SteelMaterial { Name = "B450C", fydTraz = 39.1f };
            c.Templates.Add(5, bars); bars.Key = 5;
            var sec = new RectangularSectionTemplate { Name = "RC30", B = 30, H = 30, Clat = 3, Csup = 3, Cinf = 3, Sh = 10,
                                                      MaterialKey = 1, ReinforcementMaterialKey = 5, FrameSectionType = FrameSectionTypeEnum.Elastic };
            c.Templates.Add(2, sec); sec.Key = 2;
            var bct = new BeamColumnTemplate { Name = "beam" };
            bct.ItemList.Add(1, new BeamColumnTemplateItem { Key = 1, ParentKey = 3, L = 1, SectionKey = 2 });
            c.Templates.Add(3, bct); bct.Key = 3;
            var n1 = new Node(0, 0, 0, 0); n1.SetAsGeometric(true); c.Nodes.Insert(n1);
            var n2 = new Node(0, 600, 0, 0); n2.SetAsGeometric(true); c.Nodes.Insert(n2);
            var gf = new GeometryFrame { BeamColumnTemplateKey = 3, NodeKeys = new[] { n1.Key, n2.Key } };
            gf.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n1.Point);
            c.GeometryFrames.Insert(gf);
            GeometryFrameOperations.SetFrameSegments(c, gf);
            ModelMesher.UpdateComputationalModel(c);

            GeometryFrameOperations.SetChordRotations(c, gf);
            // No axial force (0.30^0 = 1), no bars (both ratios floored at 0.01, quotient 1), no
            // stirrups (25^0 = 1), Ls / H0 = 300 / 300: limit = 0.016 / 1.5 * fc^0.225 with
            // fc = 3 * 10 = 30: 0.0106667 * 2.14950 = 0.022928 (fc left at 10 would give 0.017907).
            Assert.Equal(0.022928, gf.LimitChordRotation1Z, 5);
            Assert.Equal(0.022928, gf.LimitChordRotation1Y, 5);
        }
    }
}
