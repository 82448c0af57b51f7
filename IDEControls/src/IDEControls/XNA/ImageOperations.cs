/*
 * Renders the model's computational view into off-screen render targets, either to write one PNG
 * or JPEG file or to keep a list of screenshots that can be drawn back one at a time. For a file,
 * LoadContent sizes a target from the camera viewport, SaveImage draws the model into it and
 * encodes it, and UnloadContent releases it. The static Save overloads wrap that sequence: one
 * takes a given path, the other asks for the path through a save dialog. For screenshots,
 * InitScreenshots must run before AddScreenShot, which appends a new target on each call, and
 * ShowScreenShot cycles through them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Windows = System.Windows;
using System.Windows.Media;
using XNALibrary.UIDeviceControl;
using ModelLibrary;
using ModelManagement;
using Objects.Template;

namespace IDEcontrols.XNA
{
    /// <summary>
    /// Renders the model to images and keeps a list of screenshots.
    /// </summary>
    public class ImageOperations : IDisposable
    {
        /// <summary>
        /// Device and camera come from LoadContent or InitScreenshots, and every drawing method
        /// uses them, so one of those two must be called first.
        /// </summary>
        GraphicsDevice _graphicsDevice;
        /// <summary>
        /// Target that is currently being drawn into or shown. LoadContent, AddScreenShot and
        /// ShowScreenShot each reassign it.
        /// </summary>
        RenderTarget2D _screenshot;
        /// <summary>
        /// Pixel size read from the camera viewport when content is loaded. It is used both to
        /// allocate new targets and as the size of the encoded image.
        /// </summary>
        private int _width;
        private int _height;
        /// <summary>
        /// Null until InitScreenshots creates it. Each AddScreenShot call appends a distinct
        /// target.
        /// </summary>
        List<RenderTarget2D> _screenshots;
        Camera _camera;

        // Dispose resources
        public void Dispose()
        {

            // Releases the current target and every stored screenshot. The list is set to null, so
            // InitScreenshots must be called again before Count or AddScreenShot is used.
            if (_screenshot != null) _screenshot.Dispose();
            _screenshot = null;
            if (_screenshots != null)
            {
                foreach (RenderTarget2D r in _screenshots) if (r != null) r.Dispose();
                _screenshots = null;
            }
        }
        /// <summary>
        /// Scrive la immagine su file
        /// </summary>
        public static void Save(GraphicsDevice device, Camera camera, string path, out double width, out double height)
        {
            // Creates the destination folder first, so that the FileStream opened in SaveImage can
            // create the file.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(path)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            }
            // The out sizes are read from the viewport size that LoadContent captured, before the
            // using block disposes io.
            using (ImageOperations io = new ImageOperations())
            {
                io.LoadContent(device, camera);
                io.SaveImage(path);
                io.UnloadContent();
                width = Convert.ToDouble(io._width);
                height = Convert.ToDouble(io._height);
            }
        }

        /// <summary>
        /// Scrive su file
        /// </summary>
        public static void Save(GraphicsDevice device, Camera camera)
        {
            ModelLibrary.Model _model = ModelLibrary.Model.GetIstance();

            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();

            // The dialog opens in the folder of the model's user file when one is set, and
            // otherwise in the user's Personal folder.
            if (_model != null && _model.UserFilePathAndName != "") saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(ModelLibrary.Model.GetIstance().UserFilePathAndName);
            else saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Filter entries are numbered from 1: index 1 is PNG and index 2 is JPEG. For that
            // reason the call below asks for PNG unless FilterIndex is 2.
            saveFileDialog.Filter = "Image png file (*.png)|*.png|Image jpg file (*.jpg)|*.jpg";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.FileName = "Image";

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = saveFileDialog.FileName;
                //Elimino il file se c è l'ho creato apposta
                if (System.IO.File.Exists(path)) System.IO.File.Delete(path);

                ImageOperations io = new ImageOperations();
                io.LoadContent(device, camera);
                io.SaveImage(path, saveFileDialog.FilterIndex != 2);
                io.UnloadContent();
            }
        }

        /// <summary>
        /// Stores the device and camera and allocates a color target the size of the camera
        /// viewport. This must run before SaveImage.
        /// </summary>
        public void LoadContent(GraphicsDevice device, Camera camera)
        {
            _graphicsDevice = device;
            _camera = camera;
            _width = _camera.Viewport.Width;
            _height = _camera.Viewport.Height;

            _screenshot = new RenderTarget2D(_graphicsDevice, _width, _height, false, SurfaceFormat.Color, DepthFormat.Depth24);
        }

        /// <summary>
        /// Disposes the current target, then forces a garbage collection and waits for pending
        /// finalizers before returning.
        /// </summary>
        public void UnloadContent()
        {
            _screenshot.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Draws the model's computational view into a new viewport-sized target and appends that
        /// target to the list. Setting the render target back to null afterwards sends later
        /// drawing to the screen again.
        /// </summary>
        public void AddScreenShot()
        {
            var _model = ModelLibrary.Model.GetIstance();

            _screenshot = new RenderTarget2D(_graphicsDevice, _width, _height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            _graphicsDevice.SetRenderTarget(_screenshot);

            _graphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, DefaultValues.BackgroundColor, 1.0f, 0);

            ModelDrawer.Draw(_graphicsDevice, _camera, ref _model.Collections, ViewTypeEnum.Computational, ModeOfUseEnum.SelectNode, false, true);

            _graphicsDevice.SetRenderTarget(null);
            _screenshots.Add(_screenshot);
        }
        internal int Count()
        {
            return _screenshots.Count;
        }

        /// <summary>
        /// Index of the next screenshot that ShowScreenShot draws. It wraps back to 0.
        /// </summary>
        int id;
        /// <summary>
        /// Records the device, camera and viewport size for the AddScreenShot calls that follow. It
        /// clears the list, reusing the list object when one already exists.
        /// </summary>
        public void InitScreenshots(GraphicsDevice graphicsDevice, Camera camera)
        {
            _graphicsDevice = graphicsDevice;
            _camera = camera;
            _width = camera.Viewport.Width;
            _height = camera.Viewport.Height;
            if (_screenshots == null)
                _screenshots = new List<RenderTarget2D>();
            else _screenshots.Clear();
        }

        /// <summary>
        /// Clears to white and draws the screenshot at id, stretched to the device viewport, then
        /// advances id. With 3 stored shots, successive calls draw 0, 1, 2 and then 0 again. With
        /// none stored, nothing is drawn and id stays 0.
        /// </summary>
        public void ShowScreenShot()
        {
            if (_screenshots.Count > id)
            {
                _screenshot = _screenshots[id];


                _graphicsDevice.Clear(Microsoft.Xna.Framework.Color.White);

                using (SpriteBatch spriteBatch = new SpriteBatch(_graphicsDevice))
                {
                    spriteBatch.Begin();

                    spriteBatch.Draw(_screenshot, _graphicsDevice.Viewport.Bounds, Microsoft.Xna.Framework.Color.White);

                    spriteBatch.End();



                }

            }
            id++;
            if (id >= _screenshots.Count) id = 0;

        }

        /// <summary>
        /// Redraws the model into the target from LoadContent, then encodes it at the stored width
        /// and height. FileMode.Create overwrites any existing file at the path.
        /// </summary>
        public void SaveImage(string path, bool PNG = true)
        {
            var _model = ModelLibrary.Model.GetIstance();

            _graphicsDevice.SetRenderTarget(_screenshot);

            _graphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, DefaultValues.BackgroundColor, 1.0f, 0);

            ModelDrawer.Draw(_graphicsDevice, _camera, ref _model.Collections, ViewTypeEnum.Computational, ModeOfUseEnum.SelectNode, false, true);

            _graphicsDevice.SetRenderTarget(null);
            using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create))
            {
                if (PNG)
                {
                    _screenshot.SaveAsPng(stream, _width, _height);
                }
                else
                {
                    _screenshot.SaveAsJpeg(stream, _width, _height);
                }
            }
        }

    }
}
