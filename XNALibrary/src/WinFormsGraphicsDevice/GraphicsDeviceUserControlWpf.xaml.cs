/*
 * Hosts four WinForms graphics-device views inside one WPF control and lays them out as one, two,
 * three or four panes. The constructor wires the same handlers into each view and tags each view
 * with its slot, and SetNumberOfView rearranges the grid and stores the pane count in _NumOfViews.
 * That count gates redraw, zoom, resize and cursor calls, and panes become visible in the order
 * top-left, top-right, bottom-right, bottom-left. The idGraph field holds the pane last selected
 * with the mouse; getCamera, getDevice, key and image calls with no slot argument go to that pane.
 * The draw, input-data, camera-init and mouse events of the inner views are re-raised as this
 * control's own events.
 */
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Markup;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Control = System.Windows.Forms.Control;
using UserControl = System.Windows.Controls.UserControl;
using Cursors = System.Windows.Input.Cursors;
using System.Windows.Media;

namespace WinFormsGraphicsDevice
{

    /// <summary>
    /// Interaction logic for GraphicsDeviceUserControlWpf.xaml
    /// </summary>
    public partial class GraphicsDeviceUserControlWpf : UserControl
    {
        #region Event
        public event CameraInitEventHandler CameraInitEvent;
        public delegate void CameraInitEventHandler(GraphicsDeviceUserControl sender, System.EventArgs e);
        /// <summary>
        /// Raises CameraInitEvent with a null sender and null arguments, so subscribers cannot tell
        /// which pane's camera was initialised.
        /// </summary>
        public void Raise_CameraInitEvent()
        {
            if (CameraInitEvent != null)
            {
                CameraInitEvent(null, null);
            }
        }

        /// <summary>
        /// Setting this only stores the count and does not change the grid layout; SetNumberOfView
        /// changes both.
        /// </summary>
        public int NumOfViews
        {
            get
            {
                return _NumOfViews;
            }
            set
            {
                _NumOfViews = value;
            }
        }
        /// <summary>
        /// Each pane with visibility order n (top-left 1, top-right 2, bottom-right 3, bottom-left
        /// 4) counts as active when this is at least n. The constructor lowers it to 1 through
        /// SetNumberOfView.
        /// </summary>
        int _NumOfViews = 4;
        bool _suspendEvents = false;
        public event MouseWheelHandler MouseWheel;
        public delegate void MouseWheelHandler(object sender, System.Windows.Forms.MouseEventArgs e);

        public event MouseMoveHandler MouseMove;
        public delegate void MouseMoveHandler(object sender, MouseEventArgs e);

        public event MouseClickHandler MouseDown;
        public delegate void MouseClickHandler(object sender, MouseEventArgs e);
        /// <summary>
        /// Re-raised from each inner view with that view as the sender, so a handler can tell which
        /// pane is asking to be drawn.
        /// </summary>
        public event RedrawEventHandler DrawEvent;
        public delegate void RedrawEventHandler(GraphicsDeviceUserControl sender, System.EventArgs e);

        public event MouseClickHandler LeftButtonUp;
        public event MouseClickHandler RightButtonUp;
        public event MouseClickHandler LeftButtonDown;
        public event MouseClickHandler RightButtonDown;
        /// <summary>
        /// Raised only when the middle button is pressed on a pane that was already selected, like
        /// the other button-down events.
        /// </summary>
        public event MouseClickHandler MidleButtonDown;
        public event MouseClickHandler MidleButtonUp;
        public event MouseClickHandler MouseUp;
        public event MouseClickHandler MouseClick;
        /// <summary>
        /// Forwards a point with its relative and length flags from any pane to the outer
        /// subscribers without changing them.
        /// </summary>
        public event InputDataEventHandler InputDataEvent;
        public delegate void InputDataEventHandler(object sender, Microsoft.Xna.Framework.Vector3? point, bool relative, bool length);
        #endregion
        #region Constructor
        /// <summary>
        /// InitializeComponent must run first because it creates the four WindowsFormsHost children
        /// that the following calls cast and subscribe to.
        /// </summary>
        public GraphicsDeviceUserControlWpf()
        {
            InitializeComponent();
            InitGraphicsDeviceUserControl(WindowsFormsHostTopLeft.Child, idGraphEnum.TopLeft);
            InitGraphicsDeviceUserControl(WindowsFormsHostTopRight.Child, idGraphEnum.TopRight);
            InitGraphicsDeviceUserControl(WindowsFormsHostBottomLeft.Child, idGraphEnum.BottomLeft);
            InitGraphicsDeviceUserControl(WindowsFormsHostBottomRight.Child, idGraphEnum.BottomRight);
            // Starts in single-pane layout, so only the top-left view is shown and updated until
            // the caller picks more panes.
            SetNumberOfView(1);
        }
        #endregion
        /// <summary>
        /// Slot of the pane last chosen by a mouse press; getGraphicsDeviceUserControl maps None to
        /// the top-left pane.
        /// </summary>
        idGraphEnum idGraph;
        /// <summary>
        /// Each child is cast to GraphicsDeviceUserControl with no check, so a host holding another
        /// control type would throw here. The slot stored in Tag is read back by the private
        /// AutoZoom to choose which label to update.
        /// </summary>
        void InitGraphicsDeviceUserControl(Control uc, idGraphEnum idGraph)
        {
            (uc as GraphicsDeviceUserControl).DrawEvent += new GraphicsDeviceUserControl.RedrawEventHandler(ui_DrawEvent);
            (uc as GraphicsDeviceUserControl).RedrawOnMouseMoveEvent += new GraphicsDeviceUserControl.RedrawOnMouseMoveEventHandler(ui_RedrawOnMouseMoveEvent);
            (uc as GraphicsDeviceUserControl).InputDataEvent += new GraphicsDeviceUserControl.InputDataEventHandler(ui_InputDataEvent);

            (uc as GraphicsDeviceUserControl).Tag = idGraph;
        }

        private void ui_InputDataEvent(object sender, Microsoft.Xna.Framework.Vector3? point, bool relative, bool length)
        {
            if (InputDataEvent != null)
            {
                InputDataEvent(sender, point, relative, length);
            }
        }

        /// <summary>
        /// Any pane that asks for a redraw on mouse move causes every active pane to be redrawn,
        /// not just the sender.
        /// </summary>
        void ui_RedrawOnMouseMoveEvent(GraphicsDeviceUserControl sender, System.EventArgs e)
        {
            Redraw();
        }

        void ui_DrawEvent(GraphicsDeviceUserControl sender, System.EventArgs e)
        {
            if (DrawEvent != null)
            {
                DrawEvent(sender, e);
            }
        }

        /// <summary>
        /// Redraws only the panes that the current count makes active. For example, with
        /// _NumOfViews equal to 3 the top-left, top-right and bottom-right views are redrawn and
        /// the bottom-left view is skipped.
        /// </summary>
        public void Redraw()
        {
            if (_NumOfViews > 0)
            {
                (WindowsFormsHostTopLeft.Child as GraphicsDeviceUserControl).Redraw();
            }
            if (_NumOfViews > 1)
            {
                (WindowsFormsHostTopRight.Child as GraphicsDeviceUserControl).Redraw();
            }
            if (_NumOfViews > 2)
            {
                (WindowsFormsHostBottomRight.Child as GraphicsDeviceUserControl).Redraw();
            }
            if (_NumOfViews > 3)
            {
                (WindowsFormsHostBottomLeft.Child as GraphicsDeviceUserControl).Redraw();
            }
        }


        /// <summary>
        /// Uses the same count thresholds as Redraw, so a slot reports visible exactly when the
        /// layout shows it. None always gives false, because no branch matches it.
        /// </summary>
        public bool IsVisible(idGraphEnum idGraph)
        {
            bool ret = false;
            if (idGraph == idGraphEnum.TopLeft && _NumOfViews > 0)
                ret = true;
            if (idGraph == idGraphEnum.TopRight && _NumOfViews > 1)
                ret = true;
            if (idGraph == idGraphEnum.BottomRight && _NumOfViews > 2)
                ret = true;
            if (idGraph == idGraphEnum.BottomLeft && _NumOfViews > 3)
                ret = true;
            return ret;
        }

        private void GraphicsDeviceUserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseMove != null)
                MouseMove(sender, e);
        }
        private void GraphicsDeviceUserControl_MouseWheel(object sender, MouseEventArgs e)
        {
            if (MouseWheel != null)
                MouseWheel(sender, e);
        }

        private void GraphicsDeviceUserControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseClick != null)
                MouseClick(sender, e);
        }

        /// <summary>
        /// A press on a pane that is not yet selected only moves the selection and its yellow
        /// border, then returns. Only a second press on the already selected pane raises MouseDown
        /// and the button-specific events.
        /// </summary>
        private void GraphicsDeviceUserControl_MouseDown(object sender, MouseEventArgs e)
        {
            bool bCurrentNotChanged = false;
            // Chooses the pane by its control Name, so renaming a view in the XAML means changing
            // these strings as well. A name that matches no case leaves bCurrentNotChanged false,
            // and the press is ignored.
            switch ((sender as GraphicsDeviceUserControl).Name)
            {
                case "GraphicsDeviceUserControlTopLeft":
                    {
                        // True only when this pane was already the selected one before the press;
                        // it is evaluated before idGraph is overwritten on the next line.
                        bCurrentNotChanged = (idGraph == idGraphEnum.TopLeft);
                        idGraph = idGraphEnum.TopLeft;
                        BorderTopLeft.BorderBrush = Brushes.Yellow;
                        BorderTopRight.BorderBrush = Brushes.Gray;
                        BorderBottomRight.BorderBrush = Brushes.Gray;
                        BorderBottomLeft.BorderBrush = Brushes.Gray;
                        break;
                    }
                case "GraphicsDeviceUserControlTopRight":
                    {
                        bCurrentNotChanged = (idGraph == idGraphEnum.TopRight);
                        idGraph = idGraphEnum.TopRight;
                        BorderTopLeft.BorderBrush = Brushes.Gray;
                        BorderTopRight.BorderBrush = Brushes.Yellow;
                        BorderBottomRight.BorderBrush = Brushes.Gray;
                        BorderBottomLeft.BorderBrush = Brushes.Gray;
                        break;
                    }
                case "GraphicsDeviceUserControlBottomRight":
                    {
                        bCurrentNotChanged = (idGraph == idGraphEnum.BottomRight);
                        idGraph = idGraphEnum.BottomRight;
                        BorderTopLeft.BorderBrush = Brushes.Gray;
                        BorderTopRight.BorderBrush = Brushes.Gray;
                        BorderBottomRight.BorderBrush = Brushes.Yellow;
                        BorderBottomLeft.BorderBrush = Brushes.Gray;
                        break;
                    }
                case "GraphicsDeviceUserControlBottomLeft":
                    {
                        bCurrentNotChanged = (idGraph == idGraphEnum.BottomLeft);
                        idGraph = idGraphEnum.BottomLeft;
                        BorderTopLeft.BorderBrush = Brushes.Gray;
                        BorderTopRight.BorderBrush = Brushes.Gray;
                        BorderBottomRight.BorderBrush = Brushes.Gray;
                        BorderBottomLeft.BorderBrush = Brushes.Yellow;
                        break;
                    }
            }
            // Returning here keeps a click that only changes the active pane from reaching
            // handlers as a real button press.
            if (!bCurrentNotChanged)
            {
                return;
            }
            if (MouseDown != null)
                MouseDown(sender, e);
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    {
                        if (LeftButtonDown != null)
                            LeftButtonDown(sender, e);
                        break;
                    }
                case System.Windows.Forms.MouseButtons.Right:
                    {
                        if (RightButtonDown != null)
                            RightButtonDown(sender, e);
                        break;
                    }
                case System.Windows.Forms.MouseButtons.Middle:
                    {
                        if (MidleButtonDown != null)
                            MidleButtonDown(sender, e);
                        break;
                    }
            }
        }

        /// <summary>
        /// Unlike MouseDown, release events are raised for any pane, whether or not it is the
        /// selected one. Every active pane is redrawn after each release.
        /// </summary>
        private void GraphicsDeviceUserControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseUp != null)
                MouseUp(sender, e);
            switch (e.Button)
            {
                case MouseButtons.Left:
                    {
                        if (LeftButtonUp != null)
                        {
                            LeftButtonUp(sender, e);
                        }
                        break;
                    }
                case MouseButtons.Middle:
                    {
                        if (MidleButtonUp != null)
                        {
                            MidleButtonUp(sender, e);
                        }
                        break;
                    }
                case MouseButtons.Right:
                    {
                        if (RightButtonUp != null)
                        {
                            RightButtonUp(sender, e);
                        }
                        break;
                    }
            }
            Redraw();
        }


        private GraphicsDeviceUserControl getGraphicsDeviceUserControl()
        {
            return getGraphicsDeviceUserControl(idGraph);
        }

        /// <summary>
        /// None, TopLeft and any value not listed all map to the top-left host, so this never
        /// returns a view from an unknown slot.
        /// </summary>
        private GraphicsDeviceUserControl getGraphicsDeviceUserControl(idGraphEnum IdGraph)
        {
            GraphicsDeviceUserControl gdUC = null;
            switch (IdGraph)
            {
                case idGraphEnum.TopRight:
                    {
                        gdUC = WindowsFormsHostTopRight.Child as GraphicsDeviceUserControl;
                        break;
                    }
                case idGraphEnum.BottomLeft:
                    {
                        gdUC = WindowsFormsHostBottomLeft.Child as GraphicsDeviceUserControl;
                        break;
                    }
                case idGraphEnum.BottomRight:
                    {
                        gdUC = WindowsFormsHostBottomRight.Child as GraphicsDeviceUserControl;
                        break;
                    }
                case idGraphEnum.None:
                case idGraphEnum.TopLeft:
                default:
                    {
                        gdUC = WindowsFormsHostTopLeft.Child as GraphicsDeviceUserControl;
                        break;
                    }
            }
            return gdUC;
        }

        /// <summary>
        /// Ritorna la camera attualmente attiva.
        /// </summary>
        /// <param name="idGraph"></param>
        /// <returns></returns>
        public Camera getCamera(idGraphEnum idGraph)
        {
            // With an explicit slot, the camera comes from that pane whether or not the pane is
            // currently visible.
            return getGraphicsDeviceUserControl(idGraph).Camera;
        }
        /// <summary>
        /// Ritorna la actual camera.
        /// </summary>
        /// <returns></returns>
        public Camera getCamera()
        {
            // Uses the selected pane; before any mouse press, this is whichever pane the default
            // value of idGraph maps to.
            return getGraphicsDeviceUserControl().Camera;
        }
        /// <summary>
        /// Ritorna il device attualmente in uso.
        /// </summary>
        /// <returns></returns>
        public Microsoft.Xna.Framework.Graphics.GraphicsDevice getDevice()
        {
            return getGraphicsDeviceUserControl().GraphicsDevice;
        }
        /// <summary>
        /// Auto-property that none of the code here reads or writes; its value is whatever callers
        /// assign.
        /// </summary>
        public bool MouseInWindow
        {
            get;
            set;
        }
        /// <summary>
        /// Effettua uno zoom automatico 3d per visualizzare tutti gli elementi di una scena sulla
        /// base di un rettangolo i cui vertici sono minValue e MaxValue.
        /// </summary>
        /// <param name="TopLeft"></param>
        /// <param name="TopRight"></param>
        /// <param name="BottomLeft"></param>
        /// <param name="BottomRight"></param>
        /// <param name="CenterModel"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void AutoZoom(ViewDirectionEnum TopLeft, ViewDirectionEnum TopRight, ViewDirectionEnum BottomLeft, ViewDirectionEnum BottomRight,
            Microsoft.Xna.Framework.Vector3 CenterModel, Microsoft.Xna.Framework.Vector2 min, Microsoft.Xna.Framework.Vector2 max)
        {
            // Each active pane is zoomed with its own direction argument, so four panes can show
            // four different views of the same region.
            if (_NumOfViews > 0)
            {
                AutoZoom(WindowsFormsHostTopLeft, TopLeft, CenterModel, min, max);
            }
            if (_NumOfViews > 1)
            {
                AutoZoom(WindowsFormsHostTopRight, TopRight, CenterModel, min, max);
            }
            if (_NumOfViews > 2)
            {
                AutoZoom(WindowsFormsHostBottomRight, BottomRight, CenterModel, min, max);
            }
            if (_NumOfViews > 3)
            {
                AutoZoom(WindowsFormsHostBottomLeft, BottomLeft, CenterModel, min, max);
            }
        }

        /// <summary>
        /// Zooms the selected pane, or every active pane when the selection is None.
        /// </summary>
        public void AutoZoom(ViewDirectionEnum ViewDirection, Microsoft.Xna.Framework.Vector3 CenterModel, Microsoft.Xna.Framework.Vector2 min, Microsoft.Xna.Framework.Vector2 max)
        {
            AutoZoom(ViewDirection, CenterModel, min, max, this.idGraph);
        }
        public void AutoZoom(ViewDirectionEnum ViewDirection, Microsoft.Xna.Framework.Vector3 CenterModel, Microsoft.Xna.Framework.Vector2 min, Microsoft.Xna.Framework.Vector2 max, idGraphEnum idGraph)
        {
            switch (idGraph)
            {
                case idGraphEnum.TopLeft:
                    {
                        AutoZoom(WindowsFormsHostTopLeft, ViewDirection, CenterModel, min, max);
                        break;
                    }
                case idGraphEnum.TopRight:
                    {
                        AutoZoom(WindowsFormsHostTopRight, ViewDirection, CenterModel, min, max);
                        break;
                    }
                case idGraphEnum.BottomLeft:
                    {
                        AutoZoom(WindowsFormsHostBottomLeft, ViewDirection, CenterModel, min, max);
                        break;
                    }
                case idGraphEnum.BottomRight:
                    {
                        AutoZoom(WindowsFormsHostBottomRight, ViewDirection, CenterModel, min, max);
                        break;
                    }
                case idGraphEnum.None:
                default:
                    {
                        // For None, all active panes are zoomed with the same direction, going
                        // from bottom-left up to top-left, the reverse of Redraw's order.
                        if (_NumOfViews > 3)
                        {
                            AutoZoom(WindowsFormsHostBottomLeft, ViewDirection, CenterModel, min, max);
                        }
                        if (_NumOfViews > 2)
                        {
                            AutoZoom(WindowsFormsHostBottomRight, ViewDirection, CenterModel, min, max);
                        }
                        if (_NumOfViews > 1)
                        {
                            AutoZoom(WindowsFormsHostTopRight, ViewDirection, CenterModel, min, max);
                        }
                        if (_NumOfViews > 0)
                        {
                            AutoZoom(WindowsFormsHostTopLeft, ViewDirection, CenterModel, min, max);
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// A pane with no camera is skipped without error. The view is reset and the label renamed
        /// only for fixed directions. View3D and None keep the current orientation and just
        /// retarget and refit the camera, using a margin factor of 1.3 passed to ZoomAuto.
        /// </summary>
        private void AutoZoom(WindowsFormsHost win, ViewDirectionEnum ViewDirection, Microsoft.Xna.Framework.Vector3 CenterModel, Microsoft.Xna.Framework.Vector2 min, Microsoft.Xna.Framework.Vector2 max)
        {
            var control = (win.Child as GraphicsDeviceUserControl);
            // Reads the slot stored by InitGraphicsDeviceUserControl; the unboxing would throw if
            // Tag had been replaced with a value of another type.
            idGraphEnum idGraph = (idGraphEnum)control.Tag;
            Camera cameraview = control.Camera;

            if (cameraview != null)
            {
                if (ViewDirectionEnum.View3D != ViewDirection && ViewDirectionEnum.None != ViewDirection)
                {
                    cameraview.SetView(ViewDirection, CenterModel);
                    SetLabel(idGraph, ViewDirection);
                }
                cameraview.CameraTarget = CenterModel;
                cameraview.ZoomAuto(min, max, 1.3f);
            }
        }

        /// <summary>
        /// A None slot updates no label, because no case matches it.
        /// </summary>
        private void SetLabel(idGraphEnum IdGraph, ViewDirectionEnum ViewDirection)
        {
            switch (IdGraph)
            {
                case idGraphEnum.TopLeft:
                    {
                        LabelTopLeft.Content = getLabelView(ViewDirection);
                        break;
                    }
                case idGraphEnum.TopRight:
                    {
                        LabelTopRight.Content = getLabelView(ViewDirection);
                        break;
                    }
                case idGraphEnum.BottomLeft:
                    {
                        LabelBottomLeft.Content = getLabelView(ViewDirection);
                        break;
                    }
                case idGraphEnum.BottomRight:
                    {
                        LabelBottomRight.Content = getLabelView(ViewDirection);
                        break;
                    }
            }
        }

        /// <summary>
        /// The text comes from CustomConverter with the false flag; this method only wraps that
        /// call.
        /// </summary>
        private string getLabelView(ViewDirectionEnum ViewDirection)
        {
            return CustomConverter.getLabelView(ViewDirection, false);
        }

        /// <summary>
        /// Effettua il resize delle viste in base alla dimensione del controllo.
        /// </summary>
        public void Resize()
        {
            // Calls ResizeControl on each active pane, going from bottom-left up to top-left;
            // hidden panes are not resized.
            if (_NumOfViews > 3)
            {
                Resize(WindowsFormsHostBottomLeft);
            }
            if (_NumOfViews > 2)
            {
                Resize(WindowsFormsHostBottomRight);
            }
            if (_NumOfViews > 1)
            {
                Resize(WindowsFormsHostTopRight);
            }
            if (_NumOfViews > 0)
            {
                Resize(WindowsFormsHostTopLeft);
            }
        }

        private void Resize(WindowsFormsHost win)
        {
            var control = (win.Child as GraphicsDeviceUserControl);
            Camera cameraview = control.Camera;
            control.ResizeControl();
        }
        /// <summary>
        /// Imposta il cursore su tutte le viste.
        /// </summary>
        /// <param name="c"></param>
        public void SetCursor(System.Windows.Forms.Cursor c)
        {
            // Only active panes receive the cursor, so a pane shown later keeps the cursor it had
            // before.
            if (_NumOfViews > 0)
            {
                SetCursor(WindowsFormsHostTopLeft, c);
            }
            if (_NumOfViews > 1)
            {
                SetCursor(WindowsFormsHostTopRight, c);
            }
            if (_NumOfViews > 2)
            {
                SetCursor(WindowsFormsHostBottomRight, c);
            }
            if (_NumOfViews > 3)
            {
                SetCursor(WindowsFormsHostBottomLeft, c);
            }
        }
        private void SetCursor(WindowsFormsHost win, System.Windows.Forms.Cursor c)
        {
            (win.Child as GraphicsDeviceUserControl).Cursor = c;
        }

        /// <summary>
        /// The spans assume a grid that is three cells in each direction. The top-left border
        /// covers all of it for one pane, or the full height for two or three panes. A value
        /// outside 1 to 4 leaves the layout unchanged but is still stored, so 0 disables all
        /// drawing and 5 acts like 4 in the count checks.
        /// </summary>
        public void SetNumberOfView(int NumOfViews)
        {
            switch (NumOfViews)
            {
                case 1:
                    {
                        System.Windows.Controls.Grid.SetRowSpan(BorderTopLeft, 3);
                        System.Windows.Controls.Grid.SetColumnSpan(BorderTopLeft, 3);
                        BorderTopRight.Visibility = System.Windows.Visibility.Hidden;
                        BorderBottomLeft.Visibility = System.Windows.Visibility.Hidden;
                        BorderBottomRight.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    }
                case 2:
                    {
                        System.Windows.Controls.Grid.SetRowSpan(BorderTopLeft, 3);
                        System.Windows.Controls.Grid.SetColumnSpan(BorderTopLeft, 1);
                        System.Windows.Controls.Grid.SetRowSpan(BorderTopRight, 3);
                        BorderTopRight.Visibility = System.Windows.Visibility.Visible;
                        BorderBottomLeft.Visibility = System.Windows.Visibility.Hidden;
                        BorderBottomRight.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    }
                case 3:
                    {
                        System.Windows.Controls.Grid.SetRowSpan(BorderTopLeft, 3);
                        System.Windows.Controls.Grid.SetColumnSpan(BorderTopLeft, 1);
                        // Resets the top-right span that case 2 stretched to three rows, so the
                        // bottom-right pane shown below it gets its own row.
                        System.Windows.Controls.Grid.SetRowSpan(BorderTopRight, 1);
                        BorderTopRight.Visibility = System.Windows.Visibility.Visible;
                        BorderBottomLeft.Visibility = System.Windows.Visibility.Hidden;
                        BorderBottomRight.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case 4:
                    {
                        // The four-pane case restores single spans because an earlier one-, two-
                        // or three-pane layout may have stretched these borders.
                        System.Windows.Controls.Grid.SetRowSpan(BorderTopLeft, 1);
                        System.Windows.Controls.Grid.SetColumnSpan(BorderTopLeft, 1);
                        System.Windows.Controls.Grid.SetRowSpan(BorderTopRight, 1);
                        BorderTopRight.Visibility = System.Windows.Visibility.Visible;
                        BorderBottomLeft.Visibility = System.Windows.Visibility.Visible;
                        BorderBottomRight.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
            }
            // Stored after the layout change, so the count checks elsewhere always match the
            // layout this call set up.
            _NumOfViews = NumOfViews;
        }

        #region Event forwarding to wpf
        /// <summary>
        /// Raise_CameraInitEvent drops the sender and arguments it receives here, so the outer
        /// event always carries nulls.
        /// </summary>
        private void GraphicsDeviceUserControl_CameraInitEvent(GraphicsDeviceUserControl sender, System.EventArgs e)
        {
            Raise_CameraInitEvent();
        }
        #endregion

        /// <summary>
        /// Keys go only to the selected pane, so key handling follows the last pane chosen with the
        /// mouse.
        /// </summary>
        public void _KeyDownEvent(object sender, KeyEventArgs e)
        {
            getGraphicsDeviceUserControl()._KeyDownEvent(sender, e);
        }

        #region ricarica immagini SVG
        /// <summary>
        /// The image is shown only in the selected pane.
        /// </summary>
        public void ShowBitmapImage(System.Drawing.Image img)
        {
            getGraphicsDeviceUserControl().ShowBitmapImage(img);
        }
        #endregion

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, not just the splitter, so the
        /// leave handler must set it back. It sets it to Arrow rather than clearing it, which keeps
        /// overriding all other cursors.
        /// </summary>
        private void GridSplitter_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.ScrollWE;
        }

        private void GridSplitter_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Horizontal splitter counterpart of the vertical splitter handlers, showing a north-south
        /// cursor and setting it back to Arrow on leave.
        /// </summary>
        private void GrisSplitterHor_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.ScrollNS;
        }

        private void GrisSplitterHor_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
