using System.Collections.Generic;
using System.IO;
using TeltaZo;
using Xunit;

namespace Histra.Tests.Plot2014
{
    public class PolygonBooleanTests
    {
        static Polyg2d Square(double x, double y, double side) =>
            new Polyg2d().Add(x, y).Add(x + side, y).Add(x + side, y + side).Add(x, y + side).SetClosed(true);

        [Fact]
        public void UnionAndIntersectionOfOverlappingSquaresHaveTheRightAreas()
        {
            var a = new List<Polyg2d> { Square(0, 0, 2) };
            var b = new List<Polyg2d> { Square(1, 1, 2) };

            Assert.Equal(7.0, a.Or(b).Area(), 6);
            Assert.Equal(1.0, a.And(b).Area(), 6);
            Assert.Equal(3.0, a.Difference(b).Area(), 6);
        }

        [Fact]
        public void SquareWithHoleKeepsTheHoleOutOfItsArea()
        {
            var result = Square(0, 0, 4).Difference(new List<Polyg2d> { Square(1, 1, 1) });

            Assert.Single(result);
            Assert.Equal(15.0, result.Area(), 6);
            Assert.False(result[0].IsPointInside(new Point2d(1.5, 1.5)));
            Assert.True(result[0].IsPointInside(new Point2d(3, 3)));
        }

        [Fact]
        public void BoundsOfAPolygonHoldEveryVertex()
        {
            Box3d b = new Polyg3d().Add(1, 2, 3).Add(4, -1, 0).Add(2, 5, 1).bounds;
            Assert.Equal(1, b.pMin.x); Assert.Equal(-1, b.pMin.y); Assert.Equal(0, b.pMin.z);
            Assert.Equal(4, b.pMax.x); Assert.Equal(5, b.pMax.y); Assert.Equal(3, b.pMax.z);
        }

        [Fact]
        public void OpenOutlineIsRefused()
        {
            var open = new List<Polyg2d> { Square(0, 0, 2).SetClosed(false) };
            Assert.Throws<AreaNotClosedException>(() => open.And(new List<Polyg2d> { Square(1, 1, 2) }));
        }

        [Fact]
        public void ConvexHullLeavesInnerPointsOut()
        {
            var pts = new List<Point2d> { new Point2d(0, 0), new Point2d(2, 0), new Point2d(1, 1), new Point2d(2, 2), new Point2d(0, 2) };
            Polyg2d hull = Polyg2dUti.ConvexHull(pts);
            Assert.Equal(4, hull.Count);
            Assert.Equal(4.0, hull.Area, 9);
        }

        [Fact]
        public void PolygonPlottedToDxfHoldsItsVertices()
        {
            string file = Path.Combine(Path.GetTempPath(), "plot2014_" + System.Guid.NewGuid().ToString("N") + ".dxf");
            try
            {
                using (var plot = new PlotDxf(file, false))
                    plot.Polyg(new Polyg2d().Add(12.5, 3.25).Add(40.75, 3.25).Add(40.75, 21.5).SetClosed(true));

                string text = File.ReadAllText(file);
                Assert.Contains("LWPOLYLINE", text);
                foreach (string v in new[] { "12.5", "3.25", "40.75", "21.5" })
                    Assert.Contains(v, text);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
