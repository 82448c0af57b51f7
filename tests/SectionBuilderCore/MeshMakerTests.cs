using System.Linq;
using SectionBuilderCore.Objects;
using Xunit;

namespace Histra.Tests.SectionBuilderCore
{
    public class MeshMakerTests
    {
        [Fact]
        public void Rectangle_MeshAreasAddUpToSection()
        {
            var p = new Polygon();
            p.SetRectangle(10, 20, 30, 50);
            p.doMesh(true, false, true, false, 20, 180, 100);
            Assert.True(p.Mesh.Triangles.Count > 1);
            Assert.Equal(1500, p.Mesh.Triangles.Sum(t => t.Area), 6);
            Assert.Equal(1500, p.Area, 6);
            Assert.Equal(10, p.Baricentro.X, 6);
            Assert.Equal(20, p.Baricentro.Y, 6);
        }

        [Fact]
        public void Hole_IsLeftOutOfAreaCentroidAndInertia()
        {
            // 30x50 rectangle (x -5..25, y -5..45) with a 10x10 hole at x 0..10, y 0..10.
            var p = new Polygon();
            p.SetRectangle(10, 20, 30, 50);
            p.insertHole(new[] { (0, 0), (10, 0), (10, 10), (0, 10) }
                .Select(q => new TriangleNet.Geometry.Point(q.Item1, q.Item2)).ToList());
            p.doMesh(true, false, true, false, 20, 180, 5);
            Assert.Equal(1400, p.Area, 6);
            Assert.Equal(1400, p.Mass, 6);
            Assert.Equal(14500.0 / 1400, p.Baricentro.X, 6);
            Assert.Equal(29500.0 / 1400, p.Baricentro.Y, 6);
            // exact second moment about the centroid (spread along x): 108988; the triangles count as points
            Assert.InRange(p.InerziaZ, 108988 * 0.99, 108988);
        }

        [Fact]
        public void NonConvexOutline_IsClosedAndNotFilled()
        {
            // L-shape: 20x20 square without its 10x10 upper-right quarter.
            var pts = new[] { (0, 0), (20, 0), (20, 10), (10, 10), (10, 20), (0, 20) }
                .Select(q => new TriangleNet.Geometry.Point(q.Item1, q.Item2)).ToList();
            var p = new Polygon();
            p.doMesh(pts, 10);
            Assert.Equal(300, p.Area, 6);
        }
    }
}
