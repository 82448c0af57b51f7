using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using XNALibrary.UIDeviceControl;

namespace WinFormsGraphicsDevice
{
    /// <summary>
    /// A Windows Forms control that owns a GraphicsDevice sized to its client area: Initialize runs
    /// once the handle exists, Draw on every paint.
    /// </summary>
    public abstract class GraphicsDeviceControl : Control
    {
        public GraphicsDevice GraphicsDevice { get; private set; }
        public Camera Camera { get; protected set; }
        public ServiceContainer Services { get; } = new ServiceContainer();

        PresentationParameters Parameters() => new PresentationParameters
        {
            BackBufferWidth = Math.Max(ClientSize.Width, 1), BackBufferHeight = Math.Max(ClientSize.Height, 1),
            DeviceWindowHandle = Handle, DepthStencilFormat = DepthFormat.Depth24Stencil8
        };

        protected override void OnCreateControl()
        {
            if (!DesignMode)
            {
                GraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, UtilityLibrary.DefaultValues.GraphicsProfileDefault, Parameters());
                Services.AddService(GraphicsDevice);
                Initialize();
            }
            base.OnCreateControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) GraphicsDevice?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>Resizes the back buffer to the client area when they differ, then draws and presents.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (GraphicsDevice == null) { e.Graphics.Clear(BackColor); return; }
            var pp = GraphicsDevice.PresentationParameters;
            if (pp.BackBufferWidth != Math.Max(ClientSize.Width, 1) || pp.BackBufferHeight != Math.Max(ClientSize.Height, 1))
                GraphicsDevice.Reset(Parameters());
            GraphicsDevice.Viewport = new Viewport(0, 0, Math.Max(ClientSize.Width, 1), Math.Max(ClientSize.Height, 1));
            Draw();
            GraphicsDevice.Present(null, null, Handle);
        }

        /// <summary>The device covers the whole client area, so the background is not painted.</summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }

        protected abstract void Initialize();
        protected abstract void Draw();
    }
}
