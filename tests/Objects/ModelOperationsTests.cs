using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using ModelManagement.Load;
using ModelManagement.Material;
using Objects;
using Objects.Loads;
using Objects.Material;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelJobs
{
    /// <summary>
    /// ModelManagement's operations on small inputs: the bridge's vehicle loads, the Abaqus
    /// instance placement, the concrete export rows and the analysis loads. They share the model
    /// singleton.
    /// </summary>
    [Collection("Model")]
    public class ModelOperationsTests
    {
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "histra_operations_" + Guid.NewGuid().ToString("N"));

        public ModelOperationsTests()
        {
            Directory.CreateDirectory(Dir);
            Logger.CreateInstance(Path.Combine(Dir, "log.txt"));
            Logger.ShowMessage = false;
        }

        [Fact]
        public void VehicleLoadsOfARowWhoseSchemaIsNotFoundAreNone()
        {
            Collections c = new Model(WizardEnum.RoadBridge).Collections;
            Model.wizardBridge.Init(c.Templates, WizardEnum.RoadBridge);
            var combo = new LoadCombination("C1", "", LimitStateEnum.Custom) { Key = 1 };
            combo.Coefficient = new DataTable();
            combo.Coefficient.Columns.Add("Schema", typeof(string));
            combo.Coefficient.Columns.Add("Position", typeof(int));
            combo.Coefficient.Rows.Add("No such schema", 1);
            c.LoadCombinations.Add(1, combo);

            // position 1, but no template carries the schema's name: no vehicle, no load
            Assert.Empty(BridgeOperations.ComputePointLoadVehichle(c, null, 1, 1, -Vector3.UnitZ, false, c.LoadCombinations, c.LoadConditions, null, false));
        }

        [Fact]
        public void InpInstanceIsTranslatedThenRotatedAboutItsAxis()
        {
            Collections c = new Model(WizardEnum.Empty).Collections;
            foreach (var f in typeof(LayerSetting).GetFields())
                c.Layers.Insert(new global::Objects.Object.Layer((string)f.GetValue(null), Color.Black));
            c.Templates.Add(1, new MasonryMaterial { Name = "Masonry" });
            c.Templates.Add(6, new SteelMaterial { Name = "Steel" });
            // One brick 100 x 30 x 50 (x, y, z), its faces y = -15 and y = 15; the instance moves
            // it by 1000 along x, then turns it by 90 degrees about the axis from (1100,0,0) to
            // (1100,1,0), as Abaqus reads the two lines.
            var sb = new StringBuilder();
            sb.AppendLine("*Heading").AppendLine("*Part, name=Brick").AppendLine("*Node");
            var corners = new[] { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 0, 50), new Vector3(0, 0, 50) };
            int n = 0;
            foreach (float y in new[] { -15f, 15f })
                foreach (Vector3 p in corners)
                    sb.AppendLine(FormattableString.Invariant($"{++n}, {p.X}, {y}, {p.Z}"));
            sb.AppendLine("*Element, type=C3D8").AppendLine("1, 1, 2, 3, 4, 5, 6, 7, 8").AppendLine("*End Part");
            sb.AppendLine("*Assembly, name=Assembly").AppendLine("*Instance, name=Brick-1, part=Brick")
              .AppendLine("1000., 0., 0.").AppendLine("1100., 0., 0., 1100., 1., 0., 90.")
              .AppendLine("*End Instance").AppendLine("*End Assembly");
            string file = Path.Combine(Dir, "brick.inp");
            File.WriteAllText(file, sb.ToString());

            Assert.True(InpIO.ReadInstances(c, file));
            var done = new ManualResetEventSlim();
            InpIO.EndingEventHandler h = done.Set;
            InpIO.EndingEvent += h;
            try
            {
                InpIO.ReadFromFile(c, file, 1f, new ReferenceSystem(), DxfNormalEnum.OrthogonalDirection);
                Assert.True(done.Wait(30000), "the job did not end");
            }
            finally { InpIO.EndingEvent -= h; }

            // moved to x 1000..1100, then turned right-handed about the y axis at x = 1100:
            // x 1100..1150, z 0..100, on its mid-plane y = 0
            Quad q = Assert.Single(c.Quads.Collection.Values);
            var points = q.NodeKeys.Select(k => c.Nodes.Get(k).GetAs<Node>().Point).Select(p => $"{p.X:F1},{p.Y:F1},{p.Z:F1}").OrderBy(s => s);
            Assert.Equal(new[] { "1100.0,0.0,0.0", "1100.0,0.0,100.0", "1150.0,0.0,0.0", "1150.0,0.0,100.0" }, points);
        }

        [Fact]
        public void Con11ExportRowHasOneHeaderAndUnitPerValue()
        {
            var m = new ConcreteMaterial { Name = "C", Description = "con11", ConstitutiveLaw = ConstitutiveLawConcreteEnum.BradeviaCon11,
                                           Gamma = 0.000025f, Poisson = 0.2f, Poisson_T3 = 1300, fc = 3 };
            List<string> headers = ConcreteMaterialOperations.GetExcelHeadersCon11Input().Select(x => x.Header).ToList();
            List<object> units = ConcreteMaterialOperations.GetExcelHeadersDimensionCon11Input();
            List<object> values = ConcreteMaterialOperations.GetExcelCon11InputValues(null, m);

            Assert.Equal(values.Count, headers.Count);
            Assert.Equal(values.Count, units.Count);
            // base units kN and cm: a unit weight of 0.000025 kN/cm3 is 25 kN/m3, fc 3 kN/cm2 is 30 N/mm2
            Assert.Equal(25f, (float)values[headers.IndexOf("W")], 3);
            Assert.Equal(1300f, (float)values[headers.IndexOf("Poisson_T3")]);
            Assert.Equal(30f, (float)values[headers.IndexOf("fc")], 3);
            Assert.Equal(units[headers.IndexOf("ft")], units[headers.IndexOf("fc")]);
            Assert.Equal("GammaS", headers.Last());
            m.ConstitutiveLaw = ConstitutiveLawConcreteEnum.BradeviaCon1;
            Assert.Equal(25f, (float)ConcreteMaterialOperations.GetExcelCon1InputValues(null, m)[2], 3);
        }

        [Fact]
        public void QuadShearRowGivesTheSpringForceInTheHeadersUnit()
        {
            var before = global::UtilityLibrary.Units.UnitsManagement.UnitSetDefault;
            global::UtilityLibrary.Units.UnitsManagement.SetUnitSetDefaultByUnitSetEnum(UnitSetEnum.N_m_s_deg);
            try
            {
                // a spring force of 2 kN (base) under a header in N
                var q = new Quad { Name = "Q", Spring = new SpringCoulomb02 { F = 2, Length = 1 } };
                Assert.Equal("N", Quad.GetExcelHeadersDimensionQuadShear()[3]);
                Assert.Equal(2000f, Convert.ToSingle(Quad.GetExcelValuesQuadShear("A", q)[3]), 3);
            }
            finally { global::UtilityLibrary.Units.UnitsManagement.UnitSetDefault = before; }
        }

        [Fact]
        public void QuadMainCompressionRowGivesTheCoordinatesInTheHeadersUnit()
        {
            var before = global::UtilityLibrary.Units.UnitsManagement.UnitSetDefault;
            global::UtilityLibrary.Units.UnitsManagement.SetUnitSetDefaultByUnitSetEnum(UnitSetEnum.N_m_s_deg);
            try
            {
                // a point at x = 250 cm (base) under a header in m
                var row = Quad.GetExcelValuesQuadMainCompression("A", new Quad { Name = "Q" }, new[] { 1f }, new[] { new Vector3(250, 0, 0) }, 0);
                Assert.Equal("m", Quad.GetExcelHeadersDimensionQuadMainCompression()[2]);
                Assert.Equal(2.5f, Convert.ToSingle(row[2]), 3);
            }
            finally { global::UtilityLibrary.Units.UnitsManagement.UnitSetDefault = before; }
        }

        [Fact]
        public void VaultLoadRowGivesTheValueInTheUnitsRowsForcePerVolume()
        {
            var lt = new LoadTemplate { Name = "Fill" };
            var item = new LoadTemplateItem { Name = "I", IdLoadCondition = 1, LoadValue = 0.000018f };
            var conditions = new SortedList<int, LoadCondition> { { 1, new LoadCondition { Id = 1, Name = "G2" } } };
            List<object> values = VaultLoadOperations.GetExcelInputValues(null, lt, item, new SortedList<int, CombinationCoefficient>(), conditions);

            // 0.000018 kN/cm3 (base) is 18 kN/m3, the unit of the Val column
            Assert.Equal("kNm" + global::UtilityLibrary.Units.UnitSet.GetApex(-3), VaultLoadOperations.GetExcelHeadersDimensionInput()[6]);
            Assert.Equal(18f, Convert.ToSingle(values[6]), 3);
        }

        [Fact]
        public void DoubleDotGivesTheUpperTriangleOfBtABForAnyCoefficient()
        {
            // A = I, B = [1 2; 0 1]: B'AB = [1 2; 2 5], its upper triangle kept
            var a = new global::ModelLibrary.MacroKernel.MacroMath.Matrix(new double[,] { { 1, 0 }, { 0, 1 } });
            var b = new global::ModelLibrary.MacroKernel.MacroMath.Matrix(2, 2, true);
            b[0, 0] = 1; b[0, 1] = 2; b[1, 1] = 1;
            var r = global::ModelLibrary.MacroKernel.MacroMath.Matrix.DoubleDot(a, b);
            Assert.Equal(new[] { 1.0, 2.0, 0.0, 5.0 }, new[] { r[0, 0], r[0, 1], r[1, 0], r[1, 1] });
        }

        [Fact]
        public void APlasticFrameSectionTakesItsYCurveFromTheMomentCurvatureTemplate()
        {
            Collections c = new Model(WizardEnum.Empty).Collections;
            c.Templates.Add(1, new MasonryMaterial { Name = "M", Key = 1 });
            foreach (int k in new[] { 5, 6 })
            {
                // the curve (0,0) (0.001,100) (0.01,120): elastic slope 100000
                var mc = new MomentCurvature { Name = "MC" + k, Key = k };
                mc.MomentCurvatureValues = new List<MomentCurvatureValue> {
                    new MomentCurvatureValue { Key = 0, Curv = 0, Mom = 0 },
                    new MomentCurvatureValue { Key = 1, Curv = 0.001f, Mom = 100 },
                    new MomentCurvatureValue { Key = 2, Curv = 0.01f, Mom = 120 } };
                c.Templates.Add(k, mc);
            }
            c.Templates.Add(2, new global::Objects.Section.RectangularSectionTemplate { Name = "S", Key = 2, B = 10, H = 10, MaterialKey = 1,
                FrameSectionType = FrameSectionTypeEnum.Plastic, FrameType = FrameTypeEnum.BilinearPlasticBeamColumn,
                MaterialTypeXY = FrameSectionTemplateMaterialTypeEnum.MomentCurvaure_MultilinearPlasticEllipticINT, MomentCurvatureXYKey = 5,
                MaterialTypeXZ = FrameSectionTemplateMaterialTypeEnum.MomentCurvaure_MultilinearPlasticEllipticINT, MomentCurvatureXZKey = 6 });
            var f = new Frame { SectionTemplateKey = 2, NSections = 2, L = 100, BeamTheory = TypeBeamEnum.Gauss };

            global::ModelManagement.ComputationalElementsOperations.FrameSDBHOperations.InitFrameSections(c, f);

            // half the yield curvature gives half the yield moment, in y as in z
            foreach (int i in new[] { 0, 1 })
            {
                var s = ((global::Objects.Section.PlasticFrameSection)c.FrameSections.Get(f.SectionKeys[0])).Springs[i];
                s.setTrialStrain(0.0005);
                Assert.Equal(50, s.GetForce(), 3);
            }
        }

        [Fact]
        public void EachVehicleOnTheDeckKeepsItsOwnForce()
        {
            Collections c = new Model(WizardEnum.RoadBridge).Collections;
            foreach (var f in typeof(LayerSetting).GetFields())
                c.Layers.Insert(new global::Objects.Object.Layer((string)f.GetValue(null), Color.Black));
            c.Templates.Add(17, new MasonryMaterial { Name = "Abutment" });
            c.LoadConditions.Add(1, new LoadCondition { Id = 1, Name = "G1" });
            Model.wizardBridge.Init(c.Templates, WizardEnum.RoadBridge);
            var bridge = new Bridge();
            bridge.InitFromWizard();
            c.Bridges.Insert(bridge);
            ModelMesher.UpdateComputationalModel(c);

            // two vehicles of one item each, 10 and 20, on one lane at x = 600 and x = 800 of the span
            var schema = new Schema { Key = 30, Name = "Two", PurposeType = PurposeTypeEnum.Schema };
            var templates = new SortedList<int, LoadTemplate>();
            for (int i = 0; i < 2; i++)
            {
                var v = new LoadTemplate { Key = 31 + i, Name = "V" + i, PurposeType = PurposeTypeEnum.VehicleLoad };
                v.LoadtemplateItemList.Add(1, new LoadTemplateItem { Key = 1, IdLoadTemplate = v.Key, IdLoadCondition = 1, LoadValue = 10 * (i + 1) });
                c.Templates.Add(v.Key, v);
                templates.Add(v.Key, v);
                schema.Paths.Add(i + 1, new VehiclePath { Key = i + 1, Corsia = 1, Vehicle = v.Key });
                schema.Positions.Add(i + 1, new VehiclePosition { Key = i + 1, Position = 1, Corsia = i, Abscissa = 600 + 200 * i });
            }
            c.Templates.Add(30, schema);
            var combo = new LoadCombination("C1", "", LimitStateEnum.Custom) { Key = 1 };
            combo.Coefficient = new DataTable();
            combo.Coefficient.Columns.Add("Schema", typeof(string));
            combo.Coefficient.Columns.Add("Position", typeof(int));
            combo.Coefficient.Columns.Add("G1", typeof(object));
            combo.Coefficient.Rows.Add("Two", 1, new CombinationCoefficientData(TypeDataEnum.Number, 1));
            c.LoadCombinations.Add(1, combo);

            var loads = Quad.ComputePointLoadVehicle(new global::Objects.Analyses.Analysis(), 1, 1, -Vector3.UnitZ, true, c.LoadCombinations, c.LoadConditions, templates, null);
            Assert.Equal(new[] { -10f, -20f }, loads.Cast<StaticLoad>().Select(l => l.F[0].Z));
        }

        [Fact]
        public void LoadGenerationStoppedByAnErrorSaysSo()
        {
            Model model = Histra.Tests.SolverRuntime.SolverModels.Cantilever(out _);
            Collections c = model.Collections;
            // the tip load's item is put in a condition added after the combination, which has no column for it
            c.LoadConditions.Add(3, new LoadCondition { Id = 3, Name = "W" });
            ((LoadTemplate)c.Templates[4]).LoadtemplateItemList[1].IdLoadCondition = 3;
            var an = Histra.Tests.SolverRuntime.SolverModels.Queue(model, TypeAnalysisEnum.StaticLinear);
            var log = new List<string>();
            ModelLoadOperations.LogAnalysisEventHandler h = log.Add;
            ModelLoadOperations.LogAnalysisEvent += h;
            try { Assert.True(ModelLoadOperations.GenerateLoadsForceAnalysis(c, an, 1, null, false)); }
            finally { ModelLoadOperations.LogAnalysisEvent -= h; }
            Assert.Contains(log, m => m.StartsWith("Error"));
        }
    }
}
