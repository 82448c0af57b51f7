using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using Xunit;

namespace Histra.Tests.Responses
{
    /// <summary>
    /// The response views and the resultants read the spring families and node values under the
    /// ResponseTypeEnum members the UI and the callers set (InterfaceTransversal1, NodeSigmaNtX...).
    /// </summary>
    [Collection("Model")]
    public class InterfaceResponseTests
    {
        static Spring NewSpring(double f, double area = 1) => new SpringLinearElastic { F = f, Area = area };

        [Fact]
        public void InterfaceResultants_TakeTheMomentOfTheTransversalSpringsAboutTheMidpoint()
        {
            // parentElement1 looks the parents up in the model singleton.
            new Model(WizardEnum.Empty);
            // A 2 x 1 face along local x from 0 to 2, two transversal springs side by side.
            var I = new global::Objects.Interface { Length = 2, Ncol = 2, Nrow = 1 };
            I.VInt2D = new[] { new Vector2(0, -0.5f), new Vector2(2, -0.5f), new Vector2(2, 0.5f), new Vector2(0, 0.5f) };
            I.ParentElementKey = new[] { 0, 0 };
            I.ParentTypeElement = new[] { ElementTypeEnum.Quad, ElementTypeEnum.Quad };
            I.Trasv_1 = new List<Spring> { NewSpring(10), NewSpring(-10) };
            I.Slid = new List<Spring>();
            I.SlidOutPlan = new List<Spring>();

            I.CalcolaRisultanti(out Vector3 forces, out Vector3 moments);

            // The springs' centroids lie at x = 0.5 and 1.5, arms -0.5 and +0.5 about the midpoint
            // x = 1: Mz = 10 * (-0.5) + (-10) * 0.5 = -10, and the forces cancel.
            Assert.Equal(0, forces.Y, 4);
            Assert.Equal(-10, moments.Z, 4);
        }

        [Fact]
        public void InterfaceMF_SpringResponse_IsTheStressOfTheTransversalSpring()
        {
            var I = new InterfaceMF { Nspring = 2, Nrow = 1 };
            I.VInt2D = new[] { new Vector2(0, -0.5f), new Vector2(2, -0.5f), new Vector2(2, 0.5f), new Vector2(0, 0.5f) };
            I.Trasv = new List<Spring> { NewSpring(1), NewSpring(6, 2) };
            I.Slid = new List<Spring> { NewSpring(0), NewSpring(0) };
            I.SlidOutPlan = new List<Spring> { NewSpring(0), NewSpring(0) };
            float max = Patch.MapMaxValue, min = Patch.MapMinValue;
            Patch.MapMaxValue = 10; Patch.MapMinValue = -10;
            try
            {
                InterfaceMFOperations.GetSpringResponse(I, ResponseTypeEnum.InterfaceTransversal1, 1, out _, out _, out double sigma);

                Assert.Equal(3, sigma, 6);                 // F / A = 6 / 2
                // The phase views draw one patch per spring of the family.
                Assert.Equal(2, I.GetNumberOfSprings(ResponseTypeEnum.InterfaceSlidPhase));
            }
            finally
            {
                Patch.MapMaxValue = max; Patch.MapMinValue = min;
            }
        }

        [Fact]
        public void NodeMap_ShowsTheNodeStressAndItsRatio()
        {
            var n = new Node(0, 0, 0, 0) { sigmaNtX = 0.3, sigmaNtRd = 0.6 };
            try
            {
                ModelDrawer.ResponseType = ResponseTypeEnum.NodeSigmaNtX;
                Assert.Equal(0.3, NodeOperations.GetValue(n), 6);
                ModelDrawer.ResponseType = ResponseTypeEnum.NodeSigmaNtX_Ratio;
                Assert.Equal(0.5, NodeOperations.GetValue(n), 6);   // 0.3 / 0.6
            }
            finally
            {
                ModelDrawer.ResponseType = ResponseTypeEnum.None;
            }
        }
    }
}
