/*
 * Part of the model view control that holds its event-argument types and delegates, builds its
 * content in code and handles the keyboard. KeyDownEvent maps keys to actions on the current mode
 * of use and view type. It forwards keys to controlloXNA in design modes, leaves or advances the
 * moving, copying, stretching and design steps, deletes the selection and switches views.
 * Afterwards it reports the mode through NewModeOfUseChangeEvent and redraws. LeftShift sets
 * _addInSelecting until any key is released. The remaining methods pass camera and device requests
 * through to controlloXNA, refit the camera on resize and clear the model collections on disposal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.UIDeviceControl;
using ModelLibrary;
using ModelManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using EventLoggerAndDebug;
using LanguageManager;
using Objects.Template;
using Objects;
using Microsoft.Xna.Framework.Media;
using AnimatedGif;
using IO = System.IO;
using ResourcesManager;

namespace IDEcontrols
{
    public partial class userControlModel : UserControl
    {
        /// <summary>
        /// delegate to update the computational model
        /// </summary>
        public delegate void UpdateComputationalModelEventHandler();

        /// <summary>
        /// delegate raised when an analysis has been executed
        /// </summary>
        public delegate void AnalysisExecutedEventHandler(object sender, EventArgs e);

        /// <summary> 
        /// Event raised when the legend changes
        /// </summary>
        public class ShowLegendEventArgs : EventArgs
        {
            /// <summary>
            /// Which colored quantity the legend refers to, and whether the legend should be shown.
            /// </summary>
            public ViewColorElementEnum ViewColorElement { get; set; }
            public bool showLegend { get; set; }
        }
        public delegate void ShowLegendEventHandler(object sender, ShowLegendEventArgs e);

        /// <summary>
        /// Event raised when ModeOfUse Change
        /// </summary>
        public class ModeOfUseEventArgs : EventArgs
        {
            /// <summary>
            /// The new mode of use, together with the response type that goes with it.
            /// </summary>
            public ModeOfUseEnum ModeOfUse;
            public ResponseTypeEnum ResponseType;
            public ModeOfUseEventArgs(ModeOfUseEnum ModeOfUse, ResponseTypeEnum ResponseType)
            {
                this.ModeOfUse = ModeOfUse;
                this.ResponseType = ResponseType;
            }
        }
        public delegate void updateModeOfUseEventHandler(object sender, ModeOfUseEventArgs e);

        /// <summary>
        /// Event raised when Log Status changes
        /// </summary>
        public class LogStatusEventArgs : EventArgs
        {
            public string Log { get; set; }
        }
        public delegate void LogStatusEventHandler(object sender, LogStatusEventArgs e);

        /// <summary> 
        /// Event raised when the mouse position changes
        /// </summary>
        public class MousePositionEventArgs : EventArgs
        {
            public Microsoft.Xna.Framework.Vector3 Position;
            public MousePositionEventArgs(Microsoft.Xna.Framework.Vector3 position)
            {
                Position = position;
            }
        }
        public delegate void updateMousePositionEventHandler(object sender, MousePositionEventArgs e);

        /// <summary>
        /// Window handle and key
        /// </summary>
        public class handleEventArgs : EventArgs
        {
            /// <summary>
            /// A window handle and an integer key, passed to handlers together.
            /// </summary>
            public IntPtr Handle;
            public int Key;
            public handleEventArgs(IntPtr handle, int key)
            {
                Handle = handle;
                Key = key;
            }
        }
        public delegate void updateWindowHandleEventHandler(object sender, handleEventArgs e);

        public delegate void updatePropertyEventHandler(object sender, EventArgs e);
        public delegate void ResponseEventHandler(object sender, ResponseTypeEnum e) ;

        /// <summary>
        /// Event raised when GraphicsDevice is Initialized
        /// </summary>
        public class NotifyDeviceIsInitializedEventArgs : EventArgs
        {
            /// <summary>
            /// Tells handlers which GraphicsDevice is ready and whether a model is already open at
            /// that point.
            /// </summary>
            public bool IsModelOpened { get; set; }
            public GraphicsDevice Device { get; set; }
        }
        public delegate void NotifyDeviceIsInitialized(object sender, NotifyDeviceIsInitializedEventArgs e);

        // This control has no XAML page: InitializeComponent below builds its content in code.
        private bool _contentLoaded;
        private Grid gridControlXNA;

        /// <summary>
        /// The _contentLoaded flag turns repeated calls into no-ops, so the mouse, size and load
        /// handlers are subscribed only once. The new grid becomes the whole content of the
        /// control.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;

            this.MouseEnter += UserControl_MouseEnter;
            this.MouseLeave += UserControl_MouseLeave;
            this.SizeChanged += UserControl_SizeChanged;
            this.Loaded += UserControl_Loaded;

            gridControlXNA = new Grid();
            this.Content = gridControlXNA;
        }

        /// <summary>
        /// Handles one key press. notRedraw stays true for every key except LeftShift, so the
        /// control redraws after both handled and unhandled keys.
        /// </summary>
        public void KeyDownEvent(object sender, KeyEventArgs e)
        {
            bool notRedraw = true;
            // The mode is tested by its name. Any value whose text contains "Design", for example
            // DesignQuad or PolylineDesignPicking, also sends the key to controlloXNA before the
            // shortcuts below run.
            if (DefaultValues.ModeOfUseCurrent.ToString().Contains("Design"))
            {
                //This is important to stop the _KeyDownEvent if the focus is 
                //in other elements different from this control.
                controlloXNA.Focus();
                controlloXNA._KeyDownEvent(sender, e);
            }

            switch (e.Key)
            {
                // F3 calls AutoZoom with the automatic view direction.
                case System.Windows.Input.Key.F3:
                    this.AutoZoom(ViewDirectionEnum.AutoView);
                    break;
                case System.Windows.Input.Key.Escape:
                    {
                        // Escape closes an open context menu first, then leaves whatever step the
                        // current mode is in.
                        if (_context != null && _context.IsVisible) _context.IsOpen = false;
                        switch (_modeOfUseCurrent)
                        {
                            case ModeOfUseEnum.SelectNode:
                            case ModeOfUseEnum.SelectElement:
                                ModelSelector.DeSelect();
                                break;
                            case ModeOfUseEnum.MovingSelectingObjectsByClick:
                            case ModeOfUseEnum.MovingSelectingBasePoint:
                            case ModeOfUseEnum.MovingSelectingObjectsByRect:
                            case ModeOfUseEnum.MovingSelectingEndPoint:
                                ExitInMovingModeItem_Click(sender, e);
                                break;
                            case ModeOfUseEnum.CopyingSelectingObjectsByClick:
                            case ModeOfUseEnum.CopyingSelectingBasePoint:
                            case ModeOfUseEnum.CopyingSelectingObjectsByRect:
                            case ModeOfUseEnum.CopyingSelectingEndPoint:
                                ExitInCopyingModeItem_Click(sender, e);
                                break;
                            case ModeOfUseEnum.StretchingSelectingObjectsByClick:
                            case ModeOfUseEnum.StretchingSelectingBasePoint:
                            case ModeOfUseEnum.StretchingSelectingObjectsByRect:
                            case ModeOfUseEnum.StretchingSelectingEndPoint:
                                ExitInStretchingModeItem_Click(sender, e);
                                break;
                            // Leaving quad design, from either its idle step or its picking step,
                            // sets the mode back to DesignQuad and the panel's IsExtruded to true
                            // before design mode is exited.
                            case ModeOfUseEnum.DesignQuad:
                            case ModeOfUseEnum.QuadDesignPicking:
                                _modeOfUseCurrent = ModeOfUseEnum.DesignQuad;
                                ModelDrawer.GeometryPanelSettings.IsExtruded = true;
                                this.ExitInDesignModeItem_Click(sender, e);
                                break;
                            // Polyline picking steps back to PolylineDesign before design mode is
                            // exited.
                            case ModeOfUseEnum.PolylineDesignPicking:
                                _modeOfUseCurrent = ModeOfUseEnum.PolylineDesign;
                                this.ExitInDesignModeItem_Click(sender, e);
                                break;
                            default:
                                this.ExitInDesignModeItem_Click(sender, e);
                                break;
                        }
                        
                        // Every Escape path reports the resulting mode with ResponseTypeEnum.None.
                        NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                    }
                    break;
                case System.Windows.Input.Key.Cancel:
                case System.Windows.Input.Key.Delete:
                    {
                        // Delete or Cancel removes the directly selected objects only when the
                        // model is unlocked, at least one object is selected and the user
                        // confirms. A locked model gets a warning instead, and an empty selection
                        // does nothing.
                        if (!model.IsLocked)
                        {
                            if (ModelSelector.CollectionsDirectSelected.NumberOfElements() > 0)
                            {
                                //enabled only if model isn't locked
                                if (MessageBoxWindow.Show("Do you want to delete selected objects?", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK, 0, 0) == MessageBoxResult.Yes)
                                {
                                    ModelManagement.ModelSelector.Delete(model.Collections, _viewTypeCurrent, ElementTypeEnum.None, true, false);
                                    // The mode change is announced only when the deletion actually
                                    // happens.
                                    NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                                }
                            }
                        }
                        else
                        {
                            MessageBoxWindow.Show("Unable to delete: model is locked.", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, 0, 0);
                        }
                        break;
                    }
                case System.Windows.Input.Key.F1:
                    {
                        MessageBoxWindow.Show("User manual", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0, 0);
                    }
                    break;
                case System.Windows.Input.Key.Space:
                case System.Windows.Input.Key.Return:
                    {
                        // Space and Return confirm the current step. When objects are being
                        // selected for moving or copying, the key moves on to picking the base
                        // point.
                        switch (_modeOfUseCurrent)
                        {
                            case ModeOfUseEnum.MovingSelectingObjectsByClick:
                            case ModeOfUseEnum.MovingSelectingObjectsByRect:
                                this.ChangeModeOfUseInMovingBasePointItem_Click(sender, e);
                                break;
                            case ModeOfUseEnum.CopyingSelectingObjectsByClick:
                            case ModeOfUseEnum.CopyingSelectingObjectsByRect:
                                this.ChangeModeOfUseInCopyingBasePointItem_Click(sender, e);
                                break;
                            case ModeOfUseEnum.QuadDesignPicking:
                                // With exactly three quad nodes picked, the key tries to add the
                                // fourth vertex. With any other count it behaves like the default
                                // branch.
                                if (ModelDesigner.Nodes.Count == 3)
                                {
                                    this.TryAddVertexInQuadDesignModeItem_Click(sender, e);
                                }
                                else
                                {
                                    if (!(model.IsLocked) && controlloXNA.MouseInWindow)
                                    {
                                        this.ModeOfUsePreviousItem_Click(sender, e);
                                    }
                                }
                                break;
                            // In any other mode the key returns to the previous mode, but only
                            // when the model is unlocked and the mouse is over the control, as
                            // tracked by the MouseEnter and MouseLeave handlers.
                            default:
                                //enabled only if model isn't locked
                                if (!(model.IsLocked) && controlloXNA.MouseInWindow)
                                {
                                    this.ModeOfUsePreviousItem_Click(sender, e);
                                }
                                break;
                        }
                        break;
                    }
                // LeftShift turns on add-to-selection while it is held down. It is the only key
                // that skips the final redraw.
                case System.Windows.Input.Key.LeftShift:
                    {
                        notRedraw = false;
                        //non c è  bisogno di un altro metodo, ci basta usare un booleano
                        if (e.IsDown)_addInSelecting = true;
                        break;
                    }
                // WPF reports Alt combinations as Key.System, with the real key in SystemKey.
                // Alt+C toggles between the geometric and computational views.
                case System.Windows.Input.Key.System:
                    {
                        if (e.SystemKey == System.Windows.Input.Key.C)
                        {
                            // The model is recomputed only when it is unlocked. The view still
                            // switches to computational, and the mode resets to node selection,
                            // either way.
                            if (_viewTypeCurrent == ViewTypeEnum.Geometric)
                            {
                                //enabled only if model isn't locked
                                if (!(model.IsLocked)) UpdateComputationalModel();
                                _viewTypeCurrent = ViewTypeEnum.Computational;
                                _modeOfUseCurrent = ModeOfUseEnum.SelectNode;
                            }
                            else DrawUndeformed(ViewTypeEnum.Geometric);
                            // The mode is reported after either direction of the toggle.
                            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                        }
                        break;
                    }
            }
            if (notRedraw) this.Redraw();
        }
        
        /// <summary>
        /// Releasing any key, not only LeftShift, ends add-to-selection.
        /// </summary>
        public void KeyUpEvent(object sender, KeyEventArgs e)
        {
            _addInSelecting = false;
        }

        /// <summary>
        /// Runs the managed cleanup and suppresses finalization, following the standard dispose
        /// pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup runs once, because the disposed flag blocks repeats. The flag is set even when
        /// disposing is false, and in that case nothing is cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    model.Collections.Clear();
                }
            }
            disposed = true;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // MouseInWindow controls whether Space or Return can step back to the previous mode.
            this.controlloXNA.MouseInWindow = true;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.controlloXNA.MouseInWindow = false;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Draws the model as soon as the control is first loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Redraw();
            
        }

        /// <summary>
        /// Copies the device viewport into the camera, applies Zoom(120) and redraws. It does
        /// nothing while the camera or the device is still null.
        /// </summary>
        public void Resize()
        {
            Camera camera = controlloXNA.getCamera();
            GraphicsDevice dev = controlloXNA.getDevice();
            if (camera != null && dev != null)
            {
                camera.Viewport = dev.Viewport;
                camera.Zoom(120);
                this.Redraw();
            }
        }

        private void controlloXNA_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Calls SetCamera on the main camera before ModelOperations computes the model's extreme
        /// coordinates from it.
        /// </summary>
        public void GetExtremeCoordsModel(out Vector2 Min, out Vector2 Max)
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetCamera();
            ModelOperations.GetExtremeCoordsModel(out Min, out Max, camera, model);
        }

        /// <summary>
        /// Computes the same bounds for the camera of the given graph, using that camera as it is,
        /// without SetCamera.
        /// </summary>
        public void GetExtremeCoordsModel(out Vector2 Min, out Vector2 Max, idGraphEnum idGraph)
        {
            Camera camera = controlloXNA.getCamera(idGraph);
            ModelOperations.GetExtremeCoordsModel(out Min, out Max, camera, model);
        }

        public GraphicsDevice GetDevice()
        {
            return this.controlloXNA.getDevice();
        }

        public Camera GetCamera()
        {
            return this.controlloXNA.getCamera();
        }

        /// <summary>
        /// After controlloXNA changes the number of views, AutoZoom is called with four view
        /// directions so that the views are fitted again.
        /// </summary>
        public void SetNumberOfView(int NumOfViews)
        {
            var cur = this.controlloXNA.NumOfViews;
            this.controlloXNA.SetNumberOfView(NumOfViews);
            //primo frame iso, poi plan e infine axo e pro
            this.AutoZoom(ViewDirectionEnum.View3D, ViewDirectionEnum.XY, ViewDirectionEnum.LeftAxoView, ViewDirectionEnum.AxonometricView);

        }



    }

}
