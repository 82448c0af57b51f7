using IDEcontrolsLibrary;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Loads;
using Objects.Material;
using Objects.Section;
using Objects.Template;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>The model singleton is shared: these tests run one at a time with the other model tests.</summary>
    [Collection("Model")]
    public class ElementDefineUImanagerTests
    {
        [Fact]
        public void TemplatesTheModelTakes_AreInUse_AndUnusedOnesOfEachKindAreNot()
        {
            var model = new Model(WizardEnum.Empty);
            Collections c = model.Collections;
            // a material taken by a rectangular section, a section by a frame, a beam-column template by a
            // geometry frame and a point load template by a load element; then one unused of each
            var used = new TemplateBase[]
            {
                new ElasticIsotropicMaterial { Key = 1, Name = "steel" },
                new RectangularSectionTemplate { Key = 2, Name = "30x50", MaterialKey = 1 },
                new BeamColumnTemplate { Key = 3, Name = "beam" },
                new LoadTemplate { Key = 4, Name = "P", PurposeType = PurposeTypeEnum.PointLoad },
                new SteelMaterial { Key = 9, Name = "S275" },
            };
            // the second material is taken by a double-T section alone
            c.Templates.Add(10, new DoubleTSectionTemplate { Key = 10, Name = "IPE", MaterialKey = 9 });
            var unused = new TemplateBase[]
            {
                new ElasticIsotropicMaterial { Key = 5, Name = "concrete" },
                new RectangularSectionTemplate { Key = 6, Name = "40x40" },
                new BeamColumnTemplate { Key = 7, Name = "column" },
                new LoadTemplate { Key = 8, Name = "Q", PurposeType = PurposeTypeEnum.PointLoad },
            };
            foreach (var t in used) c.Templates.Add(t.Key, t);
            foreach (var t in unused) c.Templates.Add(t.Key, t);
            var frame = new Frame();
            frame.NodeKeys[0] = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(0, 0, 0)).Key;
            frame.NodeKeys[1] = NodeOperations.AddNodeInModelAtPoint(ref c, new Vector3(3, 0, 0)).Key;
            frame.SectionTemplateKey = 2;
            c.Frames.Insert(frame);
            c.GeometryFrames.Insert(new GeometryFrame { BeamColumnTemplateKey = 3 });
            c.LoadElements.Insert(new PointLoadElement { ElementType = ElementTypeEnum.Node, ElementKey = frame.NodeKeys[1], IdLoadTemplate = 4 });

            // the check the template editor makes before it deletes a template
            var manager = new ElementDefineUImanager();
            foreach (var t in used) Assert.True(manager.CatchIfTemplateIsUsed(t, model), t.Name);
            foreach (var t in unused) Assert.False(manager.CatchIfTemplateIsUsed(t, model), t.Name);
        }
    }
}
