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
    }
}
