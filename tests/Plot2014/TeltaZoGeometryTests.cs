using TeltaZo;
using Xunit;

namespace Histra.Tests.Plot2014
{
    public class TeltaZoGeometryTests
    {
        [Fact]
        public void BoundingRectangleOfTwoPointsHoldsBoth()
        {
            var r = new DRect(new[] { new Point2d(1, 2), new Point2d(4, -1) });
            Assert.Equal(1, r.pMin.x); Assert.Equal(-1, r.pMin.y);
            Assert.Equal(4, r.pMax.x); Assert.Equal(2, r.pMax.y);
        }

        [Fact]
        public void PlanesThatDifferByAScaleFactorAreEqual()
        {
            Assert.True(new Plane(1, 2, 2, -3) == new Plane(2, 4, 4, -6));
            Assert.False(new Plane(1, 2, 2, -3) == new Plane(1, 2, 2, -4));
        }

        [Fact]
        public void BoxContainsASmallerBoxInsideIt()
        {
            var big = new Box3d(0, 0, 0, 10, 10, 10);
            var small = new Box3d(2, 2, 2, 3, 3, 3);
            Assert.True(big.Contains(small));
            Assert.False(small.Contains(big));
        }

        [Fact]
        public void TextTurnedUpRightMeasuresAlongY()
        {
            var plot = new PlotNoDraw();
            plot.font.hAlignment = Plot.HAlignment.Left;
            plot.font.vAlignment = Plot.VAlignment.Down;
            double width = plot.MeasureText("WWWW").x;
            plot.Text("WWWW", new Point3d(0, 0, 0), Angle.D90);
            Assert.Equal(width, plot.pMax.y, 6);
        }
    }
}
