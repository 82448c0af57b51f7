/*
 * Holds the state, events and properties of a WPF user control that hosts an XNA graphics device
 * control, and turns that control's mouse and coordinate-input events into mode-of-use changes,
 * camera moves and selections. The constructor creates the device control, subscribes to its
 * events through initialize, and then starts a new model. The current and previous mode of use
 * have no field here; they read and write DefaultValues, so every mode change made below is
 * visible to any code that reads DefaultValues. Most mouse handlers return at once when
 * ModelManagement.ModelDrawer.DrawActive is false. Left-button release uses the initial and
 * current mouse positions stored on the camera to tell a click from a rectangle drag.
 */
using IDEcontrols.Edit;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using WinFormsGraphicsDevice;
using XNALibrary;
using XNALibrary.UIDeviceControl;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for userControlModel.xaml
    /// </summary>
    public partial class userControlModel : UserControl
    {
        #region 'Private field'

        private string _sessionDirPathRelative = "";
        private string _sessionDirPathAbsolute = "";
        private string _userFilePath = "";
        private string _userFilePathAndName = "";
        private string _userFileName = "";

        private bool _suspendEvents = false;
        private bool _stopRendering = true;
        private bool _showInMoving = true;

        private ViewTypeEnum _viewTypeCurrent;
        /// <summary>
        /// Reads and writes DefaultValues.ModeOfUseCurrent, so assigning it here changes that
        /// shared member rather than per-instance state.
        /// </summary>
        private ModeOfUseEnum _modeOfUseCurrent {
            set { DefaultValues.ModeOfUseCurrent = value; }
            get { return DefaultValues.ModeOfUseCurrent; }
        }
        /// <summary>
        /// Also kept in DefaultValues. controlloXNA_RightButtonUp compares it with the current mode
        /// to decide between going back to the previous mode and showing the selection menu.
        /// </summary>
        private ModeOfUseEnum _modeOfUsePrevious
        {
            set { DefaultValues.ModeOfUsePrevious = value; }
            get { return DefaultValues.ModeOfUsePrevious; }
        }

        private Stopwatch _watch = new Stopwatch();
        private int _lastResponseAnalysisKey;
        private int _lastResponseCombinationKey;
        private int _lastResponseStep;

        private XNALibrary.UIDeviceControl.ServiceContainer services = new XNALibrary.UIDeviceControl.ServiceContainer();

        private bool _addInSelecting;

        private int _loadTemplateKeyTemp;

        private int _key = 0;  

        /// <summary>
        /// Set to true by LogStatus_RaisEvent each time a log message reaches a subscriber; no code
        /// in this file sets it back to false.
        /// </summary>
        private bool _suspendEventNewModeOfUseChangeEvent = false;

        private ContextMenu _context;

        internal DefineAttachmentWindow _DefineAttachmentWindow;

        private GraphicsDeviceUserControlWpf controlloXNA;

        private bool thisControl_Loaded_executed = false;
        #endregion
        #region Destructor
        private bool disposed = false;
        #endregion
        #region Model Analysis

        public ModelLibrary.Model model;

        #endregion
        #region 'Event'
        public event updateWindowHandleEventHandler updateWindowHandle;
        public event updateMousePositionEventHandler updateMousePosition;
        public event updatePropertyEventHandler updateProperty;
        /// <summary>
        /// Raises with null event args and does nothing when there are no subscribers.
        /// </summary>
        private void updateProperty_RaiseEvent()
        {
            if (updateProperty != null)
                updateProperty(this, null);
        }
        public event ResponseEventHandler ResponseEvent;
        public event LogStatusEventHandler LogStatusEvent;
        /// <summary>
        /// Raises LogStatusEvent only when someone has subscribed.
        /// </summary>
        private void LogStatus_RaisEvent(string log)
        {
            if (LogStatusEvent != null)
            {
                LogStatusEvent(this, new LogStatusEventArgs{Log=log});
                // Because this runs inside the null check, logging with no listener leaves the
                // suspend flag unchanged.
                _suspendEventNewModeOfUseChangeEvent = true;
            }
        }
        public event ShowLegendEventHandler ShowLegendEvent;
        public event AnalysisExecutedEventHandler AnalysisExecuted;
        public event updateModeOfUseEventHandler updateModeOfUseEvent;
        public event NotifyDeviceIsInitialized NotifyDeviceIsInitializedEventHandler;
        public event UpdateComputationalModelEventHandler UpdateComputationalModelEvent;
        /// <summary>
        /// Raised with no arguments; a call with no subscribers does nothing.
        /// </summary>
        private void UpdateComputationalModel()
        {
            if (UpdateComputationalModelEvent != null)
                UpdateComputationalModelEvent();
        }
        #endregion
        #region 'Property'

        public int LastResponseAnalysisKey { get => _lastResponseAnalysisKey; set => _lastResponseAnalysisKey = value; }
        public int LastResponseCombinationKey { get => _lastResponseCombinationKey; set => _lastResponseCombinationKey = value; }
        public int LastResponseStep { get => _lastResponseStep; set => _lastResponseStep = value; }
        public string SessionDirPathRelative { get => _sessionDirPathRelative; set => _sessionDirPathRelative = value; }
        public string SessionDirPathAbsolute { get => _sessionDirPathAbsolute; set => _sessionDirPathAbsolute = value; }
        public string UserFilePath { get => _userFilePath; set => _userFilePath = value; }
        public string UserFilePathAndName { get => _userFilePathAndName; set => _userFilePathAndName = value; }
        public string UserFileName { get => _userFileName; set => _userFileName = value; }
        public bool SuspendEvents { get => _suspendEvents; set => _suspendEvents = value; }
        public bool ShowInMoving { get => _showInMoving; set => _showInMoving = value; }
        /// <summary>
        /// Goes through _modeOfUseCurrent, so callers of this property also read and write
        /// DefaultValues.ModeOfUseCurrent.
        /// </summary>
        public UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUseCurrent { get => _modeOfUseCurrent; set => _modeOfUseCurrent = value; }
        public UtilityLibrary.Tipi.ViewTypeEnum ViewTypeCurrent { get => _viewTypeCurrent; set => _viewTypeCurrent = value; }
        public bool StopRendering { get => _stopRendering; set => _stopRendering = value; }
        public GraphicsDeviceUserControlWpf ControlloXNA { get => controlloXNA; set => controlloXNA = value; }
        public int Key { get => _key; set => _key = value; }

        #endregion
        #region 'Costruttore'

        private bool _ismodelOpened;

        /// <summary>
        /// InitializeComponent must run first because gridControlXNA comes from the XAML. The
        /// device control is created and its CameraInitEvent subscribed before it joins the grid.
        /// initialize then wires the input handlers and builds the model for wiz. The mode is set
        /// only after that, so any mode set during initialize is replaced by SelectingByClick.
        /// </summary>
        public userControlModel(WizardEnum wiz,bool isOpened=false)
        {
            _ismodelOpened = isOpened;
            InitializeComponent();
            controlloXNA = new GraphicsDeviceUserControlWpf();
            controlloXNA.CameraInitEvent += new GraphicsDeviceUserControlWpf.CameraInitEventHandler(controlloXNA_CameraInitEvent);
            gridControlXNA.Children.Add(controlloXNA);
            initialize(wiz);
            Focus();
            Loaded += thisControl_Loaded;
            // A NaN Width or Height makes WPF size the control automatically, like Auto in XAML.
            Width=Double.NaN;
            Height=Double.NaN;
            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
            // Because previous equals current, right-clicking in selection mode with nothing
            // selected shows the context menu instead of switching back to an earlier mode.
            _modeOfUsePrevious = _modeOfUseCurrent;
        }

      

        /// <summary>
        /// Subscribes every input handler before NuovoModello runs, so the handlers are already in
        /// place when the new model exists.
        /// </summary>
        private void initialize(WizardEnum wiz)
        {
            controlloXNA.DrawEvent += new GraphicsDeviceUserControlWpf.RedrawEventHandler(controlloXNA_DrawEvent);
            controlloXNA.MouseMove += new GraphicsDeviceUserControlWpf.MouseMoveHandler(controlloXNA_HwndMouseMove);
            controlloXNA.LeftButtonDown += new GraphicsDeviceUserControlWpf.MouseClickHandler(controlloXNA_LeftButtonDown);
            controlloXNA.LeftButtonUp += new GraphicsDeviceUserControlWpf.MouseClickHandler(controlloXNA_LeftButtonUp);
            controlloXNA.RightButtonDown += new GraphicsDeviceUserControlWpf.MouseClickHandler(controlloXNA_RightButtonDown);
            controlloXNA.RightButtonUp += new GraphicsDeviceUserControlWpf.MouseClickHandler(controlloXNA_RightButtonUp);
            controlloXNA.MidleButtonDown += new GraphicsDeviceUserControlWpf.MouseClickHandler(controlloXNA_MidleButtonDown);
            controlloXNA.MidleButtonUp += new GraphicsDeviceUserControlWpf.MouseClickHandler(controlloXNA_MidleButtonUp);
            controlloXNA.MouseWheel += new GraphicsDeviceUserControlWpf.MouseWheelHandler(controlloXNA_MouseWheel);
            controlloXNA.SizeChanged += new System.Windows.SizeChangedEventHandler(controlloXNA_Resize);           
            controlloXNA.InputDataEvent += new GraphicsDeviceUserControlWpf.InputDataEventHandler(ControlloXNA_InputDataEvent);

            NuovoModello(wiz);
        }

        /// <summary>
        /// Converts typed coordinates into an absolute point for CoordPointControl. point must have
        /// a value, because point.Value is read unconditionally. With relative or length set, the
        /// origin is the most recent node, or zero when there are no nodes.
        /// </summary>
        private void ControlloXNA_InputDataEvent(object sender, Microsoft.Xna.Framework.Vector3? point, bool relative, bool length)
        {
            var punto = point.Value;
            if (relative || length)
            {
                // Orign
                Vector3 o = new Vector3();

                if (ModelManagement.ModelDesigner.Nodes.Count > 0)
                {
                    // The origin is the point of the node stored under the collection's lastKey.
                    int lastKey = ModelManagement.ModelDesigner.Nodes.lastKey;
                    o += ModelManagement.ModelDesigner.Nodes.Collection[lastKey].Point;
                }

                // When both flags are set, the length case wins. punto.X is then a distance along
                // the direction from the origin to the current snap point. Example: origin
                // (1,0,0), snap (4,4,0), X=10 gives direction (0.6,0.8,0) and a result of (7,8,0).
                if (length)
                {
                    var direzione = ModelManagement.ModelSnapOperations.SnapFound.Point - o;
                    // Normalizing is skipped when the snap point equals the origin, so the result
                    // then stays at the origin.
                    if (direzione != Vector3.Zero)
                        direzione.Normalize();
                    punto = o + punto.X * direzione;
                }
                else
                { 
                    // Relative case: the typed point is an offset. Example: origin (1,0,0) and
                    // input (2,3,0) give (3,3,0).
                    punto += o; 
                }
                   
            }

            CoordPointControl(punto);
        }

        #endregion

        #region 'MouseMove Operation'
       

        #endregion
        #region 'MidleClick Operation'
        //Caso Zom
        private void controlloXNA_MidleButtonUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (ModelManagement.ModelDrawer.DrawActive == false)
                return;

            // Releasing the middle button ends panning or zooming and returns to click selection;
            // other modes are kept.
            if (_modeOfUseCurrent == ModeOfUseEnum.Pan || _modeOfUseCurrent == ModeOfUseEnum.Zooming)
                _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;


            GraphicsDeviceControl control = sender as GraphicsDeviceUserControl;
            Camera camera = control.Camera;
            // Records the release position as the camera's current mouse position.
            camera.SetMousePositionCurrent(e.X, e.Y);

        }
        //Caso Pan
        private void controlloXNA_MidleButtonDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            GraphicsDeviceControl control = sender as GraphicsDeviceUserControl;
            // The camera check comes before the DrawActive check, so a control whose camera is not
            // set up ignores the press.
            if (control.Camera == null)
                return;

            if (ModelManagement.ModelDrawer.DrawActive == false)
                return;


            Camera camera = control.Camera;
            // The current mouse position is updated before Pan so that the camera works from the
            // press location.
            camera.SetMousePositionCurrent(e.X, e.Y);
            camera.Pan();
        }
        private void controlloXNA_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (ModelManagement.ModelDrawer.DrawActive == false)
                return;
        }
        #endregion
        #region 'RightClick Operation'
        //Caso contestuale
        private void controlloXNA_RightButtonUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (ModelManagement.ModelDrawer.DrawActive == false)
                return;

            // Chooses the reaction by mode: pan and zoom are left silently, selection modes choose
            // between a menu and the previous mode, move and copy modes get their own menus, and
            // any other mode gets the design menu.
            switch (_modeOfUseCurrent)
            {
                case ModeOfUseEnum.Pan:
                case ModeOfUseEnum.Zooming:
                    // No menu is shown here; the right click only ends panning or zooming.
                    _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;                   
                    break;
                case ModeOfUseEnum.SelectingByClick:
                case ModeOfUseEnum.SelectingByRect:
                    // With one element selected or the model locked, the selection menu is shown.
                    // Otherwise, if the mode has changed since the previous one, the right click
                    // returns to that previous mode. If neither applies, the menu is shown.
                    if (ModelManagement.ModelSelector.HasOneElementSelected() || model.IsLocked)
                        MainMenuContestualeInSelecting(sender, e);
                    else if (_modeOfUseCurrent != _modeOfUsePrevious)
                        ModeOfUsePreviousItem_Click(sender, null);
                    else
                        MainMenuContestualeInSelecting(sender, e);
                    break;
                // Both move-selection modes and the angle-based moving modes share the moving
                // menu.
                case ModeOfUseEnum.MovingSelectingObjectsByClick:
                case ModeOfUseEnum.MovingSelectingObjectsByRect:
                    MainMenuContestualeInMoving(sender, e);
                    break;
                case ModeOfUseEnum.Movingforangle:
                    MainMenuContestualeInMoving(sender, e);
                    break;
                case ModeOfUseEnum.Movingbyangle:
                    MainMenuContestualeInMoving(sender, e);
                    break;
                // Both copy-selection modes and the other copying modes share the copying menu.
                case ModeOfUseEnum.CopyingSelectingObjectsByClick:
                case ModeOfUseEnum.CopyingSelectingObjectsByRect:
                    MainMenuContestualeInCopying(sender, e);
                    break;
                case ModeOfUseEnum.Copyingbright:
                    MainMenuContestualeInCopying(sender, e);
                    break;
                case ModeOfUseEnum.Copyingbyangle:
                    MainMenuContestualeInCopying(sender, e);
                    break;              
                default:
                    MainMenuContestualeInDesign(sender,e);
                    break;
            }

        }
        private void controlloXNA_RightButtonDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
           
        }
        #endregion
        #region 'LeftClick Operation'

        //Caso inside rect
        private void controlloXNA_LeftButtonUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (ModelManagement.ModelDrawer.DrawActive == false)
                return;

            GraphicsDeviceControl control = sender as GraphicsDeviceUserControl;
            Camera camera = control.Camera;

            // The initial position was stored by the previous left-button release; the current one
            // is updated as the mouse moves.
            float x1 = camera.MousePositionInitial.X;
            float y1 = camera.MousePositionInitial.Y;
            float x2 = camera.MousePositionCurrent.X;
            float y2 = camera.MousePositionCurrent.Y;


            // Counts as a click when either axis moved 2 pixels or less, because the test uses OR.
            // A thin drag from (10,10) to (200,11) is therefore a click, since dy is 1.
            if (Math.Abs(x1 - x2) <= 2 || Math.Abs(y1 - y2) <= 2)
            {
                // On a click, each rectangle mode falls back to its by-click version without
                // selecting anything. Modes not listed are left unchanged.
                switch (_modeOfUseCurrent)
                {
                    case ModeOfUseEnum.SelectingByRect:
                        _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;                      
                        NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                        break;
                    case ModeOfUseEnum.MovingSelectingObjectsByRect: 
                        _modeOfUseCurrent = ModeOfUseEnum.MovingSelectingObjectsByClick;                        
                        NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                        break;
                    case ModeOfUseEnum.CopyingSelectingObjectsByRect:
                        _modeOfUseCurrent = ModeOfUseEnum.CopyingSelectingObjectsByClick;                        
                        NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                        break;
                }
            }
            else
            {
                switch (_modeOfUseCurrent)
                {
                    case ModeOfUseEnum.SelectingByRect:
                        {
                            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
                            // The mode is switched back before SelectByRect runs. _addInSelecting
                            // decides whether the rectangle adds to the existing selection, and
                            // the change event is raised last.
                            ModelManagement.ModelSelector.SelectByRect(ref camera, ref model.Collections, _viewTypeCurrent, _addInSelecting);
                            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                        }
                        break;
                    case ModeOfUseEnum.MovingSelectingObjectsByRect:
                        {
                            _modeOfUseCurrent = ModeOfUseEnum.MovingSelectingObjectsByClick;                           
                            // Same order as plain selection, except that the mode returns to
                            // move-by-click.
                            ModelManagement.ModelSelector.SelectByRect(ref camera, ref model.Collections, _viewTypeCurrent, _addInSelecting);
                            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                        }
                        break;
                    case ModeOfUseEnum.CopyingSelectingObjectsByRect:
                        {
                            _modeOfUseCurrent = ModeOfUseEnum.CopyingSelectingObjectsByClick;                          
                            // Same order again, except that the mode returns to copy-by-click.
                            ModelManagement.ModelSelector.SelectByRect(ref camera, ref model.Collections, _viewTypeCurrent, _addInSelecting);
                            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                        }
                        break;
                }
            }
            // Runs for every mode after the DrawActive check, so the release point becomes the
            // starting corner that the next release is measured against.
            camera.SetMousePositionInitial(e.X, e.Y);
        }
        #endregion
    }
}
