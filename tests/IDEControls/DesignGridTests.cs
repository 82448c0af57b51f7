using System.ComponentModel;
using IDEcontrols.CustomStandard;
using IDEControls.PropertyControl.ModelDesignerElement;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>
    /// The property grid of the quad design mode (ContainPropertyControl shows a DesignQuad and
    /// edits it through its property descriptors). The attributes it changes are shared by the
    /// type, and the designer flags are static: these run one at a time with the model tests.
    /// </summary>
    [Collection("Model")]
    public class DesignGridTests
    {
        [Fact]
        public void SameThickness_LeavesOnlyThickness1_NamedThickness_AndTurningItOffBringsTheOthersBack()
        {
            bool before = ModelManagement.ModelDesigner.SameThickness;
            try
            {
                var quad = new DesignQuad();
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(quad);

                props["QuadSameThickness"].SetValue(quad, true);
                props = TypeDescriptor.GetProperties(quad);
                Assert.True(ModelManagement.ModelDesigner.SameThickness);
                Assert.Equal("Thickness", props["Thickness1"].DisplayName);
                Assert.False(props["Thickness2"].IsBrowsable);
                Assert.False(props["Thickness4"].IsBrowsable);

                // the grid writes the one thickness into the designer, where the quad is built from
                props["Thickness1"].SetValue(quad, 25f);
                Assert.Equal(25f, ModelManagement.ModelDesigner.Thickness1);

                props["QuadSameThickness"].SetValue(quad, false);
                props = TypeDescriptor.GetProperties(quad);
                Assert.Equal("Thickness1", props["Thickness1"].DisplayName);
                Assert.True(props["Thickness2"].IsBrowsable);
                Assert.True(props["Thickness4"].IsBrowsable);
            }
            finally
            {
                new DesignQuad().QuadSameThickness = before;
            }
        }

        [Fact]
        public void GraphExport_NamesEmptyAxisLabelsXAndY_AndGivesEachPointAsXThenY()
        {
            var headers = GraphValuesToExcel.GetExcelHeaders("", "");
            Assert.Equal(new[] { "x", "y" }, headers.ConvertAll(h => h.Header));
            headers = GraphValuesToExcel.GetExcelHeaders("U [cm]", "");
            Assert.Equal(new[] { "U [cm]", "y" }, headers.ConvertAll(h => h.Header));

            var row = new GraphValuesToExcel(new ZedGraph.PointPair(1.5, -2.0)).GetExcelValues();
            Assert.Equal(new object[] { 1.5, -2.0 }, row.ToArray());
        }
    }
}
