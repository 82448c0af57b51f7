using IDEcontrolsLibrary;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Section;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>The model singleton is shared: these tests run one at a time with the other model tests.</summary>
    [Collection("Model")]
    public class ElementDefineUImanagerTests
    {
        [Fact]
        public void ASectionTemplate_IsInUse_WhileAFrameOfTheModelTakesIt()
        {
            var model = new Model(WizardEnum.Empty);
            Collections c = model.Collections;
            var used = new RectangularSectionTemplate { Key = 1, Name = "30x50", PurposeType = PurposeTypeEnum.RectangularSection };
            var other = new RectangularSectionTemplate { Key = 2, Name = "40x40", PurposeType = PurposeTypeEnum.RectangularSection };
            c.Templates.Add(used.Key, used);
            c.Templates.Add(other.Key, other);
            var frame = new Frame();
            frame.NodeKeys[0] = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0)).Key;
            frame.NodeKeys[1] = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(3, 0, 0)).Key;
            frame.SectionTemplateKey = used.Key;
            c.Frames.Insert(frame);

            // the check the template editor makes before it deletes a template
            var manager = new ElementDefineUImanager();
            Assert.True(manager.CatchIfTemplateIsUsed(used, model));
            Assert.False(manager.CatchIfTemplateIsUsed(other, model));

            c.Frames.RemoveByKey(frame.Key);
            Assert.False(manager.CatchIfTemplateIsUsed(used, model));
        }
    }
}
