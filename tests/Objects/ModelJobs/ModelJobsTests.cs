using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects;
using UtilityLibrary.Tipi;
using Xunit;
using Xunit.Abstractions;

namespace Histra.Tests.Objects.ModelJobs
{
    public class ModelJobsTests
    {
        private readonly ITestOutputHelper _out;
        public ModelJobsTests(ITestOutputHelper o) { _out = o; }

        void Try(string n, Action a) { try { a(); _out.WriteLine(n+" ok"); } catch (Exception e) { _out.WriteLine(n + " " + e); } }
        [Fact]
        public void Explore()
        {
            var log = new List<string>();
            Logger.CreateInstance(Path.Combine(Path.GetTempPath(), "jobs011_" + Guid.NewGuid().ToString("N"), "log.txt"));
            Logger.ShowMessage = false;
            Logger.MessageEventHandler h = (s, e) => log.Add(e.Message);
            Logger.MessageEvent += h;
            try
            {
                var model = new Model(WizardEnum.Empty);
                Collections c = model.Collections;
                var mat = new global::Objects.Material.MasonryMaterial();
                c.Templates.Add(1, mat);
                var n1 = new Node(0, 0, 0, 0); n1.SetAsGeometric(true); c.Nodes.Insert(n1);
                var n2 = new Node(0, 6, 0, 0); n2.SetAsGeometric(true); c.Nodes.Insert(n2);
                Arch arc = new Arch();
                arc.QuadLengthMax = ArcoMesher.QuadLengthMax;
                arc.QuadNumMin = ArcoMesher.QuadNumMin;
                arc.NodeKeys = new[] { n1.Key, n2.Key };
                arc.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, Vector3.Zero);
                arc.SetProperties(1, n1.Point, n2.Point, FrameSectionAlignmentEnum.MidleCenter, FrameSectionAlignmentEnum.MidleCenter, ShapeArchEnum.CircularArc, 3f, 1f, ThicknessLawEnum.Linear, 0.5f, 0.5f);
                Try("sel", () => { var x = ModelSelector.CollectionsIndirectSelected; });
                Try("grp", () => ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(c, arc.KeyGroupObjects, 99, arc.TypeElem));
                Try("same", () => ArchOperations.CatchSame(ref c, arc));
                ArchOperations.AddInCollection(ref c, arc);
                ModelMesher.UpdateComputationalModel(c);
                _out.WriteLine("nodes " + c.Nodes.Count + " quads " + c.Quads.Count + " QL " + ArcoMesher.QuadLengthMax + " qmin " + ArcoMesher.QuadNumMin);
                foreach (var n in c.Nodes.Collection.Values) _out.WriteLine(n.Key + " " + n.Point);
            }
            finally { Logger.MessageEvent -= h; foreach (var l in log) _out.WriteLine("LOG " + l); }
        }
    }
}
