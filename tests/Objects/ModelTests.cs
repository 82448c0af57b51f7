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
    }
}
