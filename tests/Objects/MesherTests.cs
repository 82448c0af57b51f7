using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Material;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.ModelJobs
{
    /// <summary>
    /// The meshers on small models built and meshed as ModelJobsTests builds them (the model
    /// singleton and the mesher's static state: the "Model" collection).
    /// </summary>
    [Collection("Model")]
    public class MesherTests
    {
        public MesherTests()
        {
            Logger.CreateInstance(Path.Combine(Path.GetTempPath(), "histra_mesher_log.txt"));
            Logger.ShowMessage = false;
        }

        static Collections NewModel()
        {
            Collections c = new Model(WizardEnum.Empty).Collections;
            foreach (var f in typeof(LayerSetting).GetFields())
                c.Layers.Insert(new global::Objects.Object.Layer((string)f.GetValue(null), Color.Black));
            c.Templates.Add(1, new MasonryMaterial { Name = "Masonry" });
            c.Templates.Add(6, new SteelMaterial { Name = "Steel" });
            return c;
        }

        static Node AddNode(Collections c, Vector3 p)
        {
            var n = new Node(0, p);
            n.SetAsGeometric(true);
            c.Nodes.Insert(n);
            return n;
        }

        static Vector3 P(Collections c, int nodeKey) => c.Nodes.Get(nodeKey).GetAs<Node>().Point;

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnUnpairedNodeIsForcedWhereItsLineMeetsASlopedSegmentAwayFromTheOrigin(bool isVert)
        {
            // The node (0,15) and the segment (0,10)-(10,20), which it meets at (5,15); X and Y
            // swap for the other direction.
            Func<float, float, Vector3> p = (a, b) => isVert ? new Vector3(a, b, 0) : new Vector3(b, a, 0);
            Type tratto = typeof(ModelManagement.Mesher.AreaMesher).GetNestedType("tratto", BindingFlags.NonPublic);
            Type list = typeof(List<>).MakeGenericType(tratto);
            var parallel = (IList)Activator.CreateInstance(list);
            parallel.Add(Activator.CreateInstance(tratto, 0, 1, 0f, false, false));
            var node = new Node(0, p(0, 15));
            var args = new object[] { new Vector3[4], isVert, Activator.CreateInstance(list), parallel, new List<Node> { node },
                                      new List<Node> { new Node(0, p(0, 10)), new Node(0, p(10, 20)) }, null };
            Assert.False((bool)typeof(ModelManagement.Mesher.AreaMesher).GetMethod("CheckIntersection", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args));
            Assert.Same(node, Assert.Single((List<Node>)args[6]));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ParabolicArchTieJoinsTheTwoSidesAtTheTieLevel(bool verticalQuads)
        {
            // A parabolic arch between (0,0,0) and (600,0,0), rise 300, 50 thick, with a tie at
            // level 100: the tie runs across the span between mirrored points of the two sides.
            Collections c = NewModel();
            Node n1 = AddNode(c, new Vector3(0, 0, 0)), n2 = AddNode(c, new Vector3(600, 0, 0));
            var arc = new Arch { NodeKeys = new[] { n1.Key, n2.Key } };
            arc.ReferenceSystem.Set(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, n1.Point);
            arc.SetProperties(1, n1.Point, n2.Point, FrameSectionAlignmentEnum.MidleCenter, FrameSectionAlignmentEnum.MidleCenter,
                              ShapeArchEnum.Parabolic, 300, 100, ThicknessLawEnum.Constant, 50, 50);
            arc.IsQuadPlaneVertical = verticalQuads;
            arc.HasTruss = true;
            arc.TrussZLevel = 100;
            arc.MaterialSteelKey = 6;
            arc.IsGeometryCustomized = true;
            arc.QuadLengthMax = 30;
            arc.QuadNumMin = 4;
            Assert.False(ArchOperations.AddInCollection(ref c, arc));
            ModelMesher.UpdateComputationalModel(c);

            Truss tie = Assert.Single(c.Truss.Collection.Values);
            Vector3 a = P(c, tie.NodeKey1), b = P(c, tie.NodeKey2);
            Assert.True(b.X - a.X > 300, "tie from " + a + " to " + b);
            Assert.Equal(600, a.X + b.X, 0);
            Assert.Equal(a.Z, b.Z, 0);
            Assert.Equal((a - b).Length(), tie.Length, 2);
            if (verticalQuads)
                // the ends are the first extrados nodes at or above the tie level
                Assert.InRange(a.Z, 100, 130);
        }
    }
}
