using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;
using Xunit.Abstractions;

namespace Histra.Tests.Objects.ModelFiles
{
    public class ModelFileTests
    {
        readonly ITestOutputHelper output;
        public ModelFileTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Explore()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mf_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            EventLoggerAndDebug.Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            EventLoggerAndDebug.Logger.WriteLogFile = true;
            EventLoggerAndDebug.Logger.MessageEvent += (s, e) => output.WriteLine("LOG " + e.Message);
            string session = Path.Combine(dir, "session");
            Directory.CreateDirectory(session);
            string file = Path.Combine(dir, "model.hrs");
            var model = new ModelLibrary.Model(UtilityLibrary.Tipi.WizardEnum.Empty, true);
            ModelManagement.ModelOperations.Init(model, session, file, false, true);
            var c = model.Collections;
            var mat = new global::Objects.Material.MasonryMaterial { Key = 1, Name = "Brick" };
            c.Templates.Add(mat.Key, mat);
            var n = ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0));
            var n2 = ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 3));
            var fr = new global::Objects.Frame();
            fr.NodeKeys[0] = n.Key; fr.NodeKeys[1] = n2.Key;
            c.Frames.Insert(fr);
            var n3 = ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(4, 0, 3));
            var gfr = new global::Objects.GeometryFrame(UtilityLibrary.Tipi.FrameSectionAlignmentEnum.MidleCenter, 0f);
            gfr.NodeKeys = new[] { n2.Key, n3.Key };
            gfr.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n2.Point);
            c.GeometryFrames.Insert(gfr);
            int gf = gfr.Key;
            var lc = new global::Objects.Loads.LoadCondition { Id = 1, Name = "G1", Description = "Dead" };
            c.LoadConditions.Add(lc.Id, lc);
            var an = new global::Objects.Analyses.Analysis { Key = 1, Name = "Static" };
            an.States.Add(0, new global::Objects.Analyses.AnalysisState { Key = 1, Combination = 0, Step = 10 });
            c.Analyses.Add(an.Key, an);
            output.WriteLine("nodes " + c.Nodes.Count + " frames " + c.Frames.Count + " gframes " + c.GeometryFrames.Count + " gf " + gf);
            UnityServiceClasses.SaveModelOperations.SaveModel(model, session, file);
            output.WriteLine("exists " + File.Exists(file));
            foreach (var f in Directory.GetFiles(session)) output.WriteLine(f);

            string session2 = Path.Combine(dir, "session2");
            Directory.CreateDirectory(session2);
            var m2 = new ModelLibrary.Model(UtilityLibrary.Tipi.WizardEnum.Empty, true);
            bool ok = UnityServiceClasses.OpenModelOperations.OpenModel(ref m2, file, session2, false, false);
            output.WriteLine("open " + ok);
            var c2 = m2.Collections;
            output.WriteLine("nodes " + c2.Nodes.Count + " frames " + c2.Frames.Count + " gframes " + c2.GeometryFrames.Count + " templ " + c2.Templates.Count + " lc " + c2.LoadConditions.Count + " an " + c2.Analyses.Count);
        }
    }
}
