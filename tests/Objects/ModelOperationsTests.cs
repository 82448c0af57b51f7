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
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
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
    /// instance placement and the concrete export rows. They share the model singleton.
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
    }
}
