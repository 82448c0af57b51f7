using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Xunit;

namespace Histra.Tests.XNALibrary
{
    public class PickingEngineTests
    {
        static Vector3[] Square(float x, float y, float z) => new[] {
            new Vector3(x - 10, y - 10, z), new Vector3(x + 10, y - 10, z), new Vector3(x + 10, y + 10, z), new Vector3(x - 10, y + 10, z) };

        /// <summary>
        /// An 800x600 XZ view looks down Z with +X right and +Y up, one unit per pixel, so pixel
        /// (500, 250) lies over (100, 50); of the two patches stacked there the upper one is picked.
        /// </summary>
        [Fact]
        public void CameraRayThroughMousePicksTheNearestPatchUnderIt()
        {
            var dev = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef,
                new PresentationParameters { BackBufferWidth = 800, BackBufferHeight = 600 });
            var camera = new Camera(dev, dev.Viewport, ViewDirectionEnum.XZ);
            camera.SetMousePositionCurrent(500, 250);
            Ray ray = camera.CameraRay;
            var patches = new[] { Square(100, 50, 0), Square(100, 50, 5), Square(-100, 50, 5), Square(100, 50, -5) };
            float? nearest = null;
            int picked = -1;
            for (int i = 0; i < patches.Length; i++)
            {
                var p = patches[i];
                if (PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref p[3], ref nearest)) picked = i;
            }
            Assert.Equal(1, picked);
            Vector3 hit = ray.Position + nearest.Value * ray.Direction;
            Assert.Equal(100f, hit.X, 1);
            Assert.Equal(50f, hit.Y, 1);
            Assert.Equal(5f, hit.Z, 1);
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

        /// <summary>
        /// Np = 5 gives six side faces of circumradius R, so a ray crossing the axis meets a face
        /// at the apothem R cos 30°; a ray above the top end misses.
        /// </summary>
        [Fact]
        public void ConeHasNpPlusOneSideFacesOfTheGivenRadius()
        {
            float? d = null;
            Assert.True(Cone.RayIntersect(new Ray(new Vector3(-10, 0, 5), Vector3.UnitX), Vector3.Zero, new Vector3(0, 0, 10), 2, 2, ref d, Np: 5));
            Assert.Equal(10 - 2 * (float)Math.Cos(Math.PI / 6), d.Value, 3);
            d = null;
            Assert.False(Cone.RayIntersect(new Ray(new Vector3(-10, 0, 11), Vector3.UnitX), Vector3.Zero, new Vector3(0, 0, 10), 2, 2, ref d, Np: 5));
        }
    }
}
