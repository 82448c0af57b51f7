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
        public void ObjectsGivenAutomaticKeysAfterOneWithItsOwnHigherKey_AreAllKept()
        {
            var objects = new BaseObjectCollection();
            objects.Insert(new Node(0, Vector3.Zero));                 // key 1
            var placed = new Node(0, Vector3.UnitX);
            objects.Insert(2, placed);
            var next = new Node(0, Vector3.UnitY);
            objects.Insert(next);
            Assert.Equal(3, objects.Count);
            Assert.Same(placed, objects.Get(2));
            Assert.Same(next, objects.Get(next.Key));
        }

        [Fact]
        public void ASlaveFiberWhoseMasterIsMissing_NumbersItsOwnDofs()
        {
            new Model(WizardEnum.Empty);
            var fiber = new Fiber { MasterElementType = ElementTypeEnum.Quad, MasterElementKey = 99 };
            int n = fiber.GetDimAffTot();
            Assert.Equal(n, fiber.ComputeAffSlaved(6));
            Assert.Equal(7, fiber.Aff[0].Read_Gdl(0));
            Assert.Equal(6 + n, fiber.Aff[n - 1].Read_Gdl(0));
        }

        [Fact]
        public void TheLastBendingSegmentOfAFrame_StartsFromItsLastInternalSection()
        {
            // three segments: the last one runs from internal dofs 6, 7 to node 2's dofs 2, 3
            var frame = new Frame();
            frame.Status.dU = new double[12];
            frame.Status.dU[2] = 9;
            frame.Status.dU[6] = 8;
            frame.Status.dU_int_fless12 = new double[] { 0.1, 0.2, 0.3, 0.4 };
            frame.Status.dU_int_fless13 = new double[] { 0.5, 0.6, 0.7, 0.8 };
            int[] gdl = new int[4];
            frame.Computegdlsegmant(ref gdl, 2, 3);
            Assert.Equal(new[] { 0.3, 9 }, frame.ComputeSegmentDisp(2, gdl, 4));
            Assert.Equal(new[] { 0.7, 8 }, frame.ComputeSegmentDisp(2, gdl, 5));
        }

        [Fact]
        public void ASlabWhoseGridPropertiesWereBuilt_Clones()
        {
            new Model(WizardEnum.Empty);
            var slab = new global::Objects.ComputationalElements.Slab(0, ElementTypeEnum.GeometrySlab, 31, 1, 2, 3, 4, 0, 0, 0, 0);
            slab.RefreshAttributeProperty();   // node tags and edge alphas become dynamic properties
            var copy = Assert.IsType<global::Objects.ComputationalElements.Slab>(slab.Clone());
            Assert.Equal(slab.NodeKeys, copy.NodeKeys);
        }

        [Fact]
        public void AnArchNotYetMeshed_HasNoChildren()
        {
            new Model(WizardEnum.Empty);
            Assert.Empty(new Arch().Children);
        }

        [Fact]
        public void UnderAConstantThicknessLaw_TheTopOfAVault_IsTheRisePlusThatThickness()
        {
            var arch = new Arch { Freccia = 3, ThicknessLaw = ThicknessLawEnum.Constant, ThicknessBase = 0.5f };
            Assert.Equal(3.5f, arch.GetTopHeightVault(), 4);
            var cross = new CrossVault { Freccia = 2.5f, ThicknessLaw = ThicknessLawEnum.Constant, ThicknessBase = 0.3f };
            Assert.Equal(2.8f, cross.GetTopHeightVault(), 4);
        }

        [Fact]
        public void ANodeBCSpringOffTheDiagonal_TakesTheSectionOfItsOwnCell()
        {
            // Two trapezoidal faces (0,0) (4,0) (4,4) (0,2), the second 1 above the first. Spring 1
            // of 2 on the single row spans x 2 to 4, heights 3 and 4: its section area is 7.
            var v = new Vector3[4, 4];
            var face = new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 4, 0), new Vector3(0, 2, 0) };
            for (int k = 0; k < 4; k++) { v[0, k] = face[k]; v[1, k] = face[k] + Vector3.UnitZ; }
            double lp = 0, area = 0;
            Vector3 c = Vector3.Zero;
            double[] coeff = new double[3], bh = new double[4];
            new NodeBC().GetNodeBCProperties(1, 0, 2, 1, 1, 2, v, ref lp, ref c, ref coeff, ref area, ref bh, false);
            Assert.Equal(1, lp, 4);
            Assert.Equal(7, area, 3);
        }

        [Fact]
        public void AQuadFiberWideningAlongItsLength_HasTheAreaOfItsFarFaceAtItsEnd()
        {
            // A 2 x 2 face 0 at z = 0 and the opposite face 2 a 4 x 4 square at z = 4, both
            // centred on x = y = 1: the section is (2 + 2t)^2 = 4 + 8t + 4t^2 along the fiber.
            var v = new Vector3[6, 4];
            var near = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 2, 0), new Vector3(0, 2, 0) };
            var far = new[] { new Vector3(-1, -1, 4), new Vector3(3, -1, 4), new Vector3(3, 3, 4), new Vector3(-1, 3, 4) };
            for (int k = 0; k < 4; k++) { v[0, k] = near[k]; v[2, k] = far[k]; }
            Interface I = null;
            double lp = 0, area = 0;
            Vector3 c = Vector3.Zero;
            double[] coeff = new double[3], bh = new double[4];
            new Quad().GetFiberProperties((Vector3[])near.Clone(), ref I, v, ref lp, ref c, ref coeff, ref area, ref bh, false, 0);
            Assert.Equal(4, lp, 4);
            Assert.Equal(4, coeff[2], 3);
            Assert.Equal(8, coeff[1], 3);
            Assert.Equal(4, coeff[0], 3);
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
