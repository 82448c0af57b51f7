using Microsoft.Xna.Framework;
using XNALibrary.Geometry;
using Xunit;

namespace Histra.Tests.XNALibrary
{
    public class PickingEngineTests
    {
        static Vector3[] Square(float x, float y, float z) => new[] {
            new Vector3(x - 10, y - 10, z), new Vector3(x + 10, y - 10, z), new Vector3(x + 10, y + 10, z), new Vector3(x - 10, y + 10, z) };

        [Fact]
        public void RayPicksTheNearestPatchItCrosses()
        {
            var ray = new Ray(new Vector3(100, 50, 1000), -Vector3.UnitZ);
            var patches = new[] { Square(100, 50, 0), Square(100, 50, 5), Square(-100, 50, 5), Square(100, 50, -5) };
            float? nearest = null;
            int picked = -1;
            for (int i = 0; i < patches.Length; i++)
            {
                var p = patches[i];
                if (PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref p[3], ref nearest)) picked = i;
            }
            Assert.Equal(1, picked);
            Assert.Equal(995f, nearest.Value, 3);
        }

        [Fact]
        public void PatchBehindTheRayOriginIsNotPicked()
        {
            var ray = new Ray(new Vector3(0, 0, 1), -Vector3.UnitZ);
            var p = Square(0, 0, 2);
            float? d = null;
            Assert.False(PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref p[3], ref d));
            Assert.Null(d);
        }
    }
}
