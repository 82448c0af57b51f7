using Microsoft.Xna.Framework;
using Objects;
using Objects.Material;
using Objects.Template;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.TheModel
{
    /// <summary>
    /// A panel's custom offsets, the restraints' elastic directions, the reference system's
    /// rotations and the template helper's solver name.
    /// </summary>
    public class GeometryAndRestraintTests
    {
        [Fact]
        public void APanelWithCustomAlignment_KeepsTheDxTheUserEntered()
        {
            var panel = new GeometryPanel { AlignmentNode1 = HorizzontalAlignmentEnum.User, DeltaEx2 = 0.05f };
            panel.DxNode1 = 0.3f;
            panel.SetAlignment(Vector3.Zero, new Vector3(0, 4, 0));
            Assert.Equal(0.3f, panel.DxNode1);
        }

        [Fact]
        public void AGeometryRestraint_StaysElastic()
        {
            var restraint = new GeometryLineRestraint { U2mechBehaviourType = MechanicalBehaviourTypeEnum.Elastic };
            Assert.Equal(MechanicalBehaviourTypeEnum.Elastic, restraint.U2mechBehaviourType);
        }

        [Fact]
        public void ARestraint_StaysElastic_AndKeepsItsStiffness()
        {
            var restraint = new Restraint { U1mechBehaviourType = MechanicalBehaviourTypeEnum.Free };
            restraint.U1mechBehaviourType = MechanicalBehaviourTypeEnum.Elastic;
            restraint.K1 = 500;
            restraint.Init();
            Assert.Equal(MechanicalBehaviourTypeEnum.Elastic, restraint.U1mechBehaviourType);
            Assert.Equal(500, restraint.K1);
        }

        [Fact]
        public void RotatingAboutOneAxisAfterAnother_KeepsTheFrameOrthogonal()
        {
            var rs = new ReferenceSystem();
            rs.RotateY(90);
            rs.RotateX(90);
            Assert.Equal(0, Vector3.Dot(rs.e1, rs.e2), 4);
            Assert.Equal(0, Vector3.Dot(rs.e1, rs.e3), 4);

            rs = new ReferenceSystem();
            rs.RotateX(90);
            rs.RotateZ(90);
            Assert.Equal(0, Vector3.Dot(rs.e1, rs.e3), 4);
            Assert.Equal(0, Vector3.Dot(rs.e2, rs.e3), 4);
        }

        [Fact]
        public void AMaterialHelperWithoutItsMaterial_GivesItsOwnName()
        {
            var helper = new TemplateBaseHelper(new SteelMaterial { Key = 3, Name = "S275", PurposeType = PurposeTypeEnum.SteelMaterial });
            Assert.Equal("S275", helper.NameBradevia());
        }
    }
}
