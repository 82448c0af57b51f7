using System.IO;
using Histra.Tests.ModelJobs;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Tipi;
using Xunit;

namespace Histra.Tests.IDEControls
{
    /// <summary>
    /// ImageOperations.Save, as the response animation saves its numbered frames: a frame written
    /// over an older, larger file of the same name.
    /// </summary>
    [Collection("Model")]
    public class ImageOperationsTests
    {
        [Fact]
        public void Save_OverALargerOldFile_LeavesOnlyTheNewImage()
        {
            NewModelTests.NewModel(WizardEnum.Empty, out string session);
            var dev = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef,
                new PresentationParameters { BackBufferWidth = 40, BackBufferHeight = 30 });
            var camera = new global::XNALibrary.UIDeviceControl.Camera(dev, dev.Viewport, ViewDirectionEnum.View3D);
            string fresh = Path.Combine(session, "shots", "fresh.png"), old = Path.Combine(session, "shots", "1.png");
            IDEcontrols.XNA.ImageOperations.Save(dev, camera, fresh, out _, out _);
            File.WriteAllBytes(old, new byte[new FileInfo(fresh).Length + 4096]);

            IDEcontrols.XNA.ImageOperations.Save(dev, camera, old, out double w, out double h);

            Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(old));
            Assert.Equal(40d, w);
            Assert.Equal(30d, h);
        }
    }
}
