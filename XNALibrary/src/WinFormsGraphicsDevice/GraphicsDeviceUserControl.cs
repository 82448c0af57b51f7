using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNALibrary.UIDeviceControl;
using XNALibrary.WinFormsGraphicsDevice;
using WpfKey = System.Windows.Input.Key;

namespace WinFormsGraphicsDevice
{
    /// <summary>
    /// One viewport of the model window: a device control with its own Camera, that tracks the mouse,
    /// raises DrawEvent on every paint and takes typed coordinates through an InputData box.
    /// </summary>
    public class GraphicsDeviceUserControl : GraphicsDeviceControl
    {
        public delegate void RedrawEventHandler(GraphicsDeviceUserControl sender, EventArgs e);
        public delegate void RedrawOnMouseMoveEventHandler(GraphicsDeviceUserControl sender, EventArgs e);
        public delegate void CameraInitEventHandler(GraphicsDeviceUserControl sender, EventArgs e);
        public delegate void InputDataEventHandler(object sender, Vector3? point, bool relative, bool length);
        public event RedrawEventHandler DrawEvent;
        public event RedrawOnMouseMoveEventHandler RedrawOnMouseMoveEvent;
        public event CameraInitEventHandler CameraInitEvent;
        public event InputDataEventHandler InputDataEvent;

        InputData _inputData;
        Image _image;

        protected override void Initialize()
        {
            Camera = new Camera(GraphicsDevice, GraphicsDevice.Viewport);
            CameraInitEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The geometry classes draw through Camera.current, so this viewport's camera is made current first.</summary>
        protected override void Draw()
        {
            Camera.current = Camera;
            DrawEvent?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image != null) e.Graphics.DrawImage(_image, ClientRectangle);
        }

        public void Redraw() => Invalidate();

        /// <summary>Fits the camera viewport to the control, keeping the zoom width.</summary>
        public void ResizeControl()
        {
            if (Camera != null && ClientSize.Width > 0 && ClientSize.Height > 0)
            {
                Camera.Viewport = new Viewport(0, 0, ClientSize.Width, ClientSize.Height);
                Camera.Zoom(0);
            }
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Camera?.SetMousePositionCurrent(e.X, e.Y);
            RedrawOnMouseMoveEvent?.Invoke(this, EventArgs.Empty);
            base.OnMouseMove(e);
        }

        /// <summary>Null hides the image and shows the model again.</summary>
        public void ShowBitmapImage(Image img)
        {
            _image = img;
            Invalidate();
        }

        /// <summary>A digit, sign or decimal key opens the coordinate box with that character; Escape closes it.</summary>
        public void _KeyDownEvent(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == WpfKey.Escape) { if (_inputData != null) _inputData.Visible = false; return; }
            string ch = e.Key >= WpfKey.D0 && e.Key <= WpfKey.D9 ? (e.Key - WpfKey.D0).ToString()
                : e.Key >= WpfKey.NumPad0 && e.Key <= WpfKey.NumPad9 ? (e.Key - WpfKey.NumPad0).ToString()
                : e.Key == WpfKey.OemMinus || e.Key == WpfKey.Subtract ? "-"
                : e.Key == WpfKey.OemPeriod || e.Key == WpfKey.Decimal || e.Key == WpfKey.OemComma ? "." : null;
            if (ch == null) return;
            if (_inputData == null)
            {
                _inputData = new InputData { Visible = false };
                _inputData.PreviewKeyDownEvent += InputData_PreviewKeyDown;
                Controls.Add(_inputData);
            }
            _inputData.SetText(ch, false);
            _inputData.Visible = true;
            _inputData.Focus();
        }

        /// <summary>
        /// Enter hands the typed text on: "x;y;z" as a point, "L&lt;A" as a length (X) and angle (Y);
        /// a leading '@' makes it relative.
        /// </summary>
        void InputData_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) { _inputData.Visible = false; return; }
            if (e.KeyCode != Keys.Enter) return;
            string txt = _inputData.Text;
            bool relative = txt.Contains("@"), length = txt.Contains("<");
            string[] parts = txt.Replace("@", "").Split(length ? '<' : ';');
            var v = new float[3];
            for (int i = 0; i < parts.Length && i < 3; i++)
                float.TryParse(parts[i].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out v[i]);
            _inputData.Visible = false;
            Focus();
            InputDataEvent?.Invoke(this, new Vector3(v[0], v[1], v[2]), relative, length);
        }
    }
}
