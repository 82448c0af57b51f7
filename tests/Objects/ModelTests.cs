using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.Wizard;
using ModelManagement.GeometryElementsOperations;
using Objects;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.TheModel
{
    /// <summary>The model singleton is shared: these tests run one at a time in this class.</summary>
    [Collection("Model")]
    public class ModelTests
    {
        [Fact]
        public void NewModel_HoldsTheDataOfItsWizard_AndBecomesTheCurrentModel()
        {
            var dome = new Model(WizardEnum.Dome);
            Assert.IsType<WizardDome>(dome.WizardData);
            Assert.Same(dome, Model.GetIstance());

            var bridge = new Model(WizardEnum.RoadBridge);
            Assert.Equal(WizardEnum.RoadBridge, bridge.Wizard);
            Assert.IsType<WizardBridge>(bridge.WizardData);
        }

        [Fact]
        public void NodesAndAFrameBetweenThem_AreFoundByKey_UntilRemoved()
        {
            var model = new Model(WizardEnum.Empty);
            Collections c = model.Collections;
            Node a = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0));
            Node b = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(3, 0, 0));
            // A point within the node tolerance gives back the node already there.
            Assert.Same(a, NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0)));
            Assert.NotEqual(a.Key, b.Key);
            Assert.Equal(2, c.Nodes.Count);

            var frame = new Frame();
            frame.NodeKeys[0] = a.Key;
            frame.NodeKeys[1] = b.Key;
            c.Frames.Insert(frame);

            Assert.Same(a, c.Nodes.Get(a.Key));
            Assert.Same(frame, c.TryGetElement(frame.Key, ElementTypeEnum.Frame));
            Assert.Same(b, c.TryGetElement(b.Key, ElementTypeEnum.Node));
            Assert.Null(c.TryGetElement(frame.Key + 100, ElementTypeEnum.Frame));

            Assert.True(c.Frames.RemoveByKey(frame.Key));
            Assert.Null(c.TryGetElement(frame.Key, ElementTypeEnum.Frame));
            Assert.Same(b, c.TryGetElement(b.Key, ElementTypeEnum.Node));
        }

        [Fact]
        public void ALayerWithItsOwnKey_IsStoredUnderThatKey()
        {
            var layers = new global::CommonObjectCollection.LayerCollection();
            layers.Insert(new global::Objects.Object.Layer("0", Color.White) { Key = 1 });
            var walls = new global::Objects.Object.Layer("walls", Color.Red) { Key = 5 };
            layers.Insert(walls);
            Assert.Same(walls, layers.Get(5));
            Assert.Equal(2, layers.Count());
        }

        [Fact]
        public void TheEdgeNormalOfAQuad_PointsAwayFromItsCentroid_WhereverTheQuadLies()
        {
            // an edge along X at y = 10 and the centroid below it, at y = 5: outward is +Y
            var quad = new Quad { G = new Vector3(10, 5, 0) };
            Vector3 n = global::ModelManagement.ComputationalElementsOperations.ElementOperation.GetEdgeNormal(
                null, quad, new Node(0, new Vector3(9, 10, 0)), new Node(0, new Vector3(11, 10, 0)));
            Assert.Equal(1, n.Y, 5);
            Assert.Equal(0, n.X, 5);
        }

        [Fact]
        public void ANodeCTiedToTwoDofs_TakesTheWeightedSumOfTheirVelocitiesAndAccelerations()
        {
            var nc = new global::Objects.ComputationalElements.NodeC();
            for (int i = 0; i < 6; i++) nc.Aff[i] = new global::MatrixManager.AfferenceMatrix();
            nc.Aff[0].Add_Gdl(1); nc.Aff[0].Add_Alfa(0.5);
            nc.Aff[0].Add_Gdl(2); nc.Aff[0].Add_Alfa(0.5);
            var v = new global::MatrixManager.Vector(new double[] { 2, 4 });
            Assert.Equal(3, global::ModelManagement.ComputationalElementsOperations.NodeCOperations.GetVelocities(nc, v)[0], 6);
            Assert.Equal(3, global::ModelManagement.ComputationalElementsOperations.NodeCOperations.GetAccelerations(nc, v)[0], 6);
        }

        [Fact]
        public void SparseMatrices_AddUp_AndGiveTheirCompressedColumnsInRowOrder()
        {
            var a = new global::ModelLibrary.MacroKernel.MacroMath.Matrix(3, 3, true);
            var b = new global::ModelLibrary.MacroKernel.MacroMath.Matrix(3, 3, true);
            a[2, 0] = 4; a[0, 0] = 1; a[1, 1] = 2; a[2, 2] = 3;
            b[0, 0] = 10;
            Assert.Equal(11, (a + b)[0, 0]);
            Assert.Equal(4, (a + b)[2, 0]);
            // column 0 holds rows 0 and 2, set in the order 2, 0
            Assert.Equal(new[] { 0, 2, 1, 2 }, a.UmfpackArrays().Item2);
        }
    }
}
