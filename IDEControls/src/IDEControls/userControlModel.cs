/*
 * Drives what the model view shows and how clicks are handled: camera direction and zoom, the
 * current mode of use, and which analysis result colours the model. Most commands follow one
 * sequence. They set _viewTypeCurrent, clear the selection and temporary nodes, store a new
 * _modeOfUseCurrent and announce it through NewModeOfUseChangeEvent. They then assign the static
 * ModelDrawer.ResponseType and call ColorAs. ColorAs reads that ResponseType to choose element
 * transparency and ends with Redraw, so the assignment must come first. SetResponse maps the
 * stored ResponseType back to its drawing command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ModelManagement;
using CommonObjectManagement;
using ModelLibrary;
using UtilityLibrary.Tipi;
using WinFormsGraphicsDevice;
using XNALibrary.UIDeviceControl;

namespace IDEcontrols
{
    public partial class userControlModel : UserControl
    {
        /// <summary>
        /// Acts only when the model has grid coordinates. The grid operations are initialised on
        /// the collections, and then line references built from those coordinates are tried into
        /// the layer and line reference collections. With an empty coordinate list neither call
        /// runs, so existing line references are left unchanged.
        /// </summary>
        public void UpdateGridCoordinate()
        {
            if (model.Collections.GridCoordinates.Count > 0)
            {
                ModelManagement.ModelGridOperations.Init(model.Collections);
                CommonObjectManagement.LineReferenceOperations.TryAddLineReferenceFromGridCoordinate(model.Collections.Layers, model.Collections.LineReferences, model.Collections.GridCoordinates);
            }
        }

        public void ExcelInput()
        {
        }

        /// <summary>
        /// Applies a colouring mode to the shared ModelDrawer, sets drawing transparency from the
        /// ResponseType already stored there, then redraws. ViewColorElementEnum.None returns at
        /// once, so the view colour, the legend, the alpha values and the screen all stay as they
        /// were. The legend event is raised only when showLegend is true and a handler is attached;
        /// the handler receives the same element and flag.
        /// </summary>
        public void ColorAs(ViewColorElementEnum ViewColorElement, Boolean showLegend = true)
        {
            if( ViewColorElement == ViewColorElementEnum.None )
                return;
            ModelManagement.ModelDrawer.SetViewColor(ViewColorElement);
            if( showLegend && ShowLegendEvent != null)
            {
                ShowLegendEvent( this, new ShowLegendEventArgs() { ViewColorElement = ViewColorElement, showLegend = showLegend });
            }
            // Any of the eight interface response types, plain or phase, draws quads, vertices,
            // solids, restraints and frames at alpha 0.1; every other type, None included, puts
            // them back at 1.0. For example, InterfaceSlidPhase gives 0.1 on all five settings and
            // TrussForce gives 1.0. The | here is the non-short-circuit boolean or, so the result
            // is the same as with ||.
            if (ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceTransversal1 |
                ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceTransversal2 |
                ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceSlid |
                ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceSlidOutOfPlan |
                ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceTransversal1Phase |
                ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceTransversal2Phase |
                ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceSlidPhase |
                ModelManagement.ModelDrawer.ResponseType == ResponseTypeEnum.InterfaceSlidOutOfPlanPhase
                )
            {
                ModelManagement.ModelDrawer.QuadSettings.Alpha = 0.1f;
                ModelManagement.ModelDrawer.VertexSettings.Alpha = 0.1f;
                ModelManagement.ModelDrawer.SolidSettings.Alpha = 0.1f;
                ModelManagement.ModelDrawer.RestraintSettings.Alpha = 0.1f;
                ModelManagement.ModelDrawer.FrameSettings.Alpha = 0.1f;
            }
            else
            {
                ModelManagement.ModelDrawer.QuadSettings.Alpha = 1.0f;
                ModelManagement.ModelDrawer.VertexSettings.Alpha = 1.0f;
                ModelManagement.ModelDrawer.SolidSettings.Alpha = 1.0f;
                ModelManagement.ModelDrawer.RestraintSettings.Alpha = 1.0f;
                ModelManagement.ModelDrawer.FrameSettings.Alpha = 1.0f;
            }
            

            // Runs on every path past the None check, so the new colouring and alpha values appear
            // without a separate redraw by the caller.
            Redraw();
        }

        /// <summary>
        /// Centre of the model as computed by the model object. It serves as the camera target, as
        /// the centre for every auto zoom and as the reference point passed to SetView.
        /// </summary>
        Microsoft.Xna.Framework.Vector3 GetCenterModel()
        {
            return model.GetCenterModel();
        }

        /// <summary>
        /// Has the routed event handler signature, so it can be attached to a WPF event. It moves
        /// only the camera target to the model centre; position and zoom are not recomputed here.
        /// </summary>
        public void SetCenterModelAsViewTarget(object sender, RoutedEventArgs e)
        {
            Microsoft.Xna.Framework.Vector3 target;
            target = GetCenterModel();
            controlloXNA.getCamera().CameraTarget = target;
            Redraw();
        }

        /// <summary>
        /// Fits the single view to the model. The extreme 2D coordinates of the model are written
        /// into maxima and minima and passed, with the model centre, to the control's auto zoom for
        /// the given direction.
        /// </summary>
        public void AutoZoom(ViewDirectionEnum ViewDirection)
        {
            Microsoft.Xna.Framework.Vector2 maxima, minima;
            GetExtremeCoordsModel(out maxima, out minima);
            controlloXNA.AutoZoom(ViewDirection, GetCenterModel(), maxima, minima);
        }

        /// <summary>
        /// Fits each existing view with its own direction, computing the extremes per view id.
        /// Views are taken in the order TopLeft, TopRight, BottomRight, BottomLeft, so the third
        /// view is BottomRight. For example, with NumOfViews equal to 3 the first three are fitted
        /// and ViewDirectionBottomLeft goes unused; with 0 nothing happens. The model centre is
        /// fetched again for each view.
        /// </summary>
        public void AutoZoom(ViewDirectionEnum ViewDirectionTopLeft, ViewDirectionEnum ViewDirectionTopRight, ViewDirectionEnum ViewDirectionBottomLeft, ViewDirectionEnum ViewDirectionBottomRight)
        {
            Microsoft.Xna.Framework.Vector2 maxima, minima;
            if( controlloXNA.NumOfViews > 0)
            {
                GetExtremeCoordsModel(out maxima, out minima, idGraphEnum.TopLeft);
                controlloXNA.AutoZoom(ViewDirectionTopLeft, GetCenterModel(), maxima, minima, idGraphEnum.TopLeft);
            }
            if (controlloXNA.NumOfViews > 1)
            {
                GetExtremeCoordsModel(out maxima, out minima, idGraphEnum.TopRight);
                controlloXNA.AutoZoom(ViewDirectionTopRight, GetCenterModel(), maxima, minima, idGraphEnum.TopRight);
            }
            if (controlloXNA.NumOfViews > 2)
            {
                GetExtremeCoordsModel(out maxima, out minima, idGraphEnum.BottomRight);
                controlloXNA.AutoZoom(ViewDirectionBottomRight, GetCenterModel(), maxima, minima, idGraphEnum.BottomRight);
            }
            if (controlloXNA.NumOfViews > 3)
            {
                GetExtremeCoordsModel(out maxima, out minima, idGraphEnum.BottomLeft);
                controlloXNA.AutoZoom(ViewDirectionBottomLeft, GetCenterModel(), maxima, minima, idGraphEnum.BottomLeft);
            }
        }

        /// <summary>
        /// Sets the camera to the 3D direction around the model centre. The direction the camera
        /// reports afterwards then drives both the grid level and the auto zoom, and the view is
        /// redrawn. The view commands below repeat this sequence with other directions.
        /// </summary>
        public void View3D()
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetView(ViewDirectionEnum.View3D, GetCenterModel());
            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
            AutoZoom(camera.ViewDirection);
            Redraw();
        }

        public void View3D_XY()
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetView(ViewDirectionEnum.XY, GetCenterModel());
            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
            AutoZoom(camera.ViewDirection);
            Redraw();
        }

        public void View3D_XZ()
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetView(ViewDirectionEnum.XZ, GetCenterModel());
            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
            AutoZoom(camera.ViewDirection);
            Redraw();
        }

        public void View3D_YZ()
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetView(ViewDirectionEnum.YZ, GetCenterModel());
            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
            AutoZoom(camera.ViewDirection);
            Redraw();
        }

        /// <summary>
        /// Passes PlusXMinusZ, not XY, to SetView. The level and zoom then follow whatever
        /// direction the camera reports.
        /// </summary>
        public void ViewXY()
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetView(ViewDirectionEnum.PlusXMinusZ, GetCenterModel());
            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
            AutoZoom(camera.ViewDirection);
            Redraw();
        }

        /// <summary>
        /// Makes the same calls with the same YZ direction as View3D_YZ; likewise ViewXZ matches
        /// View3D_XZ.
        /// </summary>
        public void ViewYZ()
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetView(ViewDirectionEnum.YZ, GetCenterModel());
            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
            AutoZoom(camera.ViewDirection);
            Redraw();
        }

        public void ViewXZ()
        {
            Camera camera = controlloXNA.getCamera();
            camera.SetView(ViewDirectionEnum.XZ, GetCenterModel());
            ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
            AutoZoom(camera.ViewDirection);
            Redraw();
        }

        /// <summary>
        /// Enters linear measurement with an empty selection and no temporary nodes, then announces
        /// the mode. The announcement sets the arrow cursor, since this mode name does not contain
        /// Design.
        /// </summary>
        public void LinearMeasurement()
        {
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.LinearMeasurement;
            NewModeOfUseChangeEvent();
        }

        /// <summary>
        /// Same sequence as LinearMeasurement, for the area measurement mode.
        /// </summary>
        public void AreaMeasurement()
        {
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.AreaMeasurement;
            NewModeOfUseChangeEvent();
        }

        /// <summary>
        /// Updates the cursor for _modeOfUseCurrent and then notifies listeners of the mode. With
        /// _suspendEvents set nothing happens, not even the cursor change. Every caller in this
        /// class part passes no argument, so the event arguments carry ResponseType None.
        /// </summary>
        protected virtual void NewModeOfUseChangeEvent(ResponseTypeEnum ResponseType = ResponseTypeEnum.None)
        {
            if (_suspendEvents) return;

            // The brush mode is tested first because its enum name also contains Design and would
            // otherwise get the cross cursor. The custom cursors are initialised before the brush
            // cursor is read. Any other mode whose name contains Design gets the cross, and all
            // remaining modes get the arrow.
            if (_modeOfUseCurrent == ModeOfUseEnum.DesignFiberByBrush)
            {
                WpfStyle.Style.CustomCursors.Init();
                controlloXNA.SetCursor(WpfStyle.Style.CustomCursors.brushCursor);
            }
            else if (_modeOfUseCurrent.ToString().Contains("Design"))
                controlloXNA.SetCursor(System.Windows.Forms.Cursors.Cross);
            else
                controlloXNA.SetCursor(System.Windows.Forms.Cursors.Arrow);


            // One-shot suppression: the cursor has already been updated, but the event is skipped
            // for this call only. The flag is reset, so the next call raises the event again.
            if (_suspendEventNewModeOfUseChangeEvent)
            {
                _suspendEventNewModeOfUseChangeEvent = false;
                return;
            }
            // The handler receives the current mode and the ResponseType passed in; without a
            // subscriber the arguments are built and discarded.
            var args = new ModeOfUseEventArgs(_modeOfUseCurrent, ResponseType);
            if (updateModeOfUseEvent != null)
                updateModeOfUseEvent(this, args);
            args = null;
        }

        /// <summary>
        /// Handler for the closing of the solver window. It reactivates the owner of the closed
        /// window and sets the shown response back to None. It resumes rendering by clearing
        /// _stopRendering and forwards the same sender and arguments to AnalysisExecuted. With
        /// _suspendEvents set none of this happens, so ResponseType and _stopRendering keep their
        /// values.
        /// </summary>
        public void WindowSolver_Closed(object sender, EventArgs e)
        {
            if (_suspendEvents) return;

            // A sender that is not a Window, or a window without an owner, yields null, and
            // activation is skipped.
            Window windowSolver = sender as Window;
            windowSolver?.Owner?.Activate();

            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.None;

            _stopRendering = false;

            if (AnalysisExecuted != null)
                AnalysisExecuted(sender, e);
        }

        public void Stretching()
        {
            // Stretch mode sets the geometric view, where the element search offers the frames,
            // panels and barrel vaults it stretches, before the mode change is announced.
            _viewTypeCurrent = ViewTypeEnum.Geometric;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            // Clears the base point left by an earlier stretch, so the new stretch starts without
            // one.
            ModelManagement.ModelStretching.BasePointKey = null;
            _modeOfUseCurrent = ModeOfUseEnum.StretchingSelectingObjectsByClick;
            NewModeOfUseChangeEvent();
        }

        /// <summary>
        /// Keeps the selection when ModelSelector reports one element selected and goes straight to
        /// picking the base point; temporary nodes are not cleared on that path. Otherwise the
        /// selection and temporary nodes are cleared, and the user starts by clicking objects to
        /// move.
        /// </summary>
        public void Moving()
        {
            if (ModelManagement.ModelSelector.HasOneElementSelected())
                _modeOfUseCurrent = ModeOfUseEnum.MovingSelectingBasePoint;
            else
            {
                ModelManagement.ModelSelector.DeSelect();
                ModelManagement.ModelDesigner.ClearTempNodes();
                _modeOfUseCurrent = ModeOfUseEnum.MovingSelectingObjectsByClick;
            }
            NewModeOfUseChangeEvent();
        }

        /// <summary>
        /// Unlike Moving, a selection of one or more elements goes straight to base point picking.
        /// Temporary nodes are cleared on both paths. The indirectly selected collections are
        /// emptied when that collection exists.
        /// </summary>
        public void Copying()
        {
            if (ModelManagement.ModelSelector.NumOfElementsSelected > 0)
                _modeOfUseCurrent = ModeOfUseEnum.CopyingSelectingBasePoint;
            else
            {
                ModelManagement.ModelSelector.DeSelect();
                _modeOfUseCurrent = ModeOfUseEnum.CopyingSelectingObjectsByClick;
            }
            ModelManagement.ModelDesigner.ClearTempNodes();
            if (ModelManagement.ModelSelector.CollectionsIndirectSelected != null)
                ModelManagement.ModelSelector.CollectionsIndirectSelected.Clear();
            NewModeOfUseChangeEvent();
        }

        /// <summary>
        /// Returns to the undeformed model in the given view type. ResponseType is reset to None
        /// after the mode event and before ColorAs, so ColorAs restores alpha 1.0 on every element
        /// kind; no legend is requested. With ViewColorElementEnum.None the colouring step returns
        /// early and no redraw happens.
        /// </summary>
        public void DrawUndeformed(ViewTypeEnum ViewType, ViewColorElementEnum ViewColorElement = ViewColorElementEnum.byObject)
        {
            _viewTypeCurrent = ViewType;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.None;
            ColorAs(ViewColorElement, false);
        }

        /// <summary>
        /// Clears the selection and temporary nodes, returns to the ChangeView mode and redraws.
        /// The view type, colouring and ResponseType are not changed.
        /// </summary>
        public void Deselect()
        {
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            Redraw();
        }

        /// <summary>
        /// Rebuilds the view from the ResponseType already stored in ModelDrawer. None goes back to
        /// the undeformed drawing in the current view type. DeformedModel calls
        /// DrawResponseDisplacements, and the eight interface types call their commands, which
        /// assign the same type again. The fluid output types, and any type without a case such as
        /// the map and truss types, change nothing; for them only the final Redraw runs.
        /// </summary>
        public void SetResponse()
        {
            switch (ModelManagement.ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.None:
                    DrawUndeformed(_viewTypeCurrent);
                    break;
                case ResponseTypeEnum.DeformedModel:
                    DrawResponseDisplacements();
                    break;
                case ResponseTypeEnum.InterfaceTransversal1:
                    DrawResponseInterfaceTransversal1();
                    break;
                case ResponseTypeEnum.InterfaceTransversal2:
                    DrawResponseInterfaceTransversal2();
                    break;
                case ResponseTypeEnum.InterfaceSlid:
                    DrawResponseInterfaceSlid();
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlan:
                    DrawResponseInterfaceSlidOutOfPlane();
                    break;
                case ResponseTypeEnum.InterfaceTransversal1Phase:
                    DrawResponseInterfaceTransversal1Phase();
                    break;
                case ResponseTypeEnum.InterfaceTransversal2Phase:
                    DrawResponseInterfaceTransversal2Phase();
                    break;
                case ResponseTypeEnum.InterfaceSlidPhase:
                    DrawResponseInterfaceSlidPhase();
                    break;
                case ResponseTypeEnum.InterfaceSlidOutOfPlanPhase:
                    DrawResponseInterfaceSlidOutOfPlanePhase();
                    break;
                case ResponseTypeEnum.Fluid_Output_DensityOnPoints:
                    break;
                case ResponseTypeEnum.Fluid_Output_PressureOnPoints:
                case ResponseTypeEnum.Fluid_Output_AccelerationOnPoints:
                case ResponseTypeEnum.Fluid_Output_PressureOnSurface:
                case ResponseTypeEnum.Fluid_Output_Velocity:
                case ResponseTypeEnum.Fluid_Output_Acceleration:
                case ResponseTypeEnum.Fluid_Output_VelocityOnPoint:
                    break;

            }
            Redraw();

        }

        /// <summary>
        /// Shows the deformed model coloured by object, with the legend. ResponseType is not
        /// assigned here, so the stored value stays and also decides the alpha. For example,
        /// DeformedModel stays when this is called from SetResponse.
        /// </summary>
        public void DrawResponseDisplacements()
        {
            // Result views use the computational view type, whereas DrawUndeformed takes its view
            // type from the caller.
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ColorAs(ViewColorElementEnum.byObject);
        }

        /// <summary>
        /// The four displacement map commands change only the colour element. Like
        /// DrawResponseDisplacements, they leave ResponseType as it is.
        /// </summary>
        public void DrawResponseMapDisplacementsX()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ColorAs(ViewColorElementEnum.byMapDisplacementsX);
        }
        public void DrawResponseMapDisplacementsY()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ColorAs(ViewColorElementEnum.byMapDisplacementsY);
        }
        public void DrawResponseMapDisplacementsZ()
        {

            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ColorAs(ViewColorElementEnum.byMapDisplacementsZ);
        }
        public void DrawResponseMapDisplacementsAbsolute()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ColorAs(ViewColorElementEnum.byMapDisplacementsAbsolute);
        }

        /// <summary>
        /// Pairs MapLocalStrainDirX with its colour element. The response type is stored before
        /// ColorAs, so the alpha check there sees the new value.
        /// </summary>
        public void DrawResponseMapQuadStrainDir1()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapLocalStrainDirX;
            ColorAs(ViewColorElementEnum.byMapLocalStrainDirX);
        }

        /// <summary>
        /// Unlike the fixed map commands, this one takes both values from the caller and also calls
        /// UpdateColorMap before colouring.
        /// </summary>
        public void DrawResponseMap(ResponseTypeEnum ResponseType, ViewColorElementEnum ViewColorElement)
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            // ResponseType is assigned before the colour map is updated and before ColorAs reads
            // it. ViewColorElement controls the colouring, after the colour map has been updated.
            ModelManagement.ModelDrawer.ResponseType = ResponseType;
            UpdateColorMap(true, true);
            ColorAs(ViewColorElement);
        }

        /// <summary>
        /// The plastic strain and plastic strain ratio commands, plain or in local directions,
        /// follow the same sequence with their own response type and colour element. None of these
        /// types is an interface type, so ColorAs sets every alpha to 1.0.
        /// </summary>
        public void DrawResponseMapQuadStrainPlastic()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapPlasticStrain;
            ColorAs(ViewColorElementEnum.byMapPlasticStrain);
        }

        public void DrawResponseMapQuadRatioStrainPlastic()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapRatioPlasticStrain;
            ColorAs(ViewColorElementEnum.byMapRatioPlasticStrain);
        }

        public void DrawResponseMapQuadStrainDir2()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapLocalStrainDirY;
            ColorAs(ViewColorElementEnum.byMapLocalStrainDirY);
        }
        public void DrawResponseMapQuadStrainPlasticDir1()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapLocalPlasticStrainDirX;
            ColorAs(ViewColorElementEnum.byMapLocalPlasticStrainDirX);
        }
        public void DrawResponseMapQuadStrainPlasticDir2()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapLocalPlasticStrainDirY;
            ColorAs(ViewColorElementEnum.byMapLocalPlasticStrainDirY);
        }
        public void DrawResponseMapQuadRatioStrainPlasticDir1()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapLocalRatioPlasticStrainDirX;
            ColorAs(ViewColorElementEnum.byMapLocalRatioPlasticStrainDirX);
        }
        public void DrawResponseMapQuadRatioStrainPlasticDir2()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.MapLocalRatioPlasticStrainDirY;
            ColorAs(ViewColorElementEnum.byMapLocalRatioPlasticStrainDirY);
        }

        /// <summary>
        /// Pairs the QuadDiagonal response type with the Dam_QuadCrackMeshCharacteristicLenght
        /// colour element.
        /// </summary>
        public void DrawResponseQuadDiagonal()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.QuadDiagonal;
            ColorAs(ViewColorElementEnum.Dam_QuadCrackMeshCharacteristicLenght);
        }

        /// <summary>
        /// Only switches to the computational view type and redraws. Selection, mode, ResponseType
        /// and colouring are left untouched, and no mode event is raised.
        /// </summary>
        public void DrawResponseDisplacementsInAnalysisRunning()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            Redraw();
        }

        /// <summary>
        /// The interface commands, phase and plain, store an interface response type before
        /// ColorAs. ColorAs therefore draws quads, vertices, solids, restraints and frames at alpha
        /// 0.1.
        /// </summary>
        public void DrawResponseInterfaceSlidOutOfPlanePhase()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceSlidOutOfPlanPhase;
            ColorAs(ViewColorElementEnum.byInterfaceSlidOutOfPlanePhase);
        }

        public void DrawResponseInterfaceSlidPhase()
        {
            _viewTypeCurrent  = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceSlidPhase;
            ColorAs(ViewColorElementEnum.byInterfaceSlidPhase);
        }

        public void DrawResponseInterfaceTransversal2Phase()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceTransversal2Phase;
            ColorAs(ViewColorElementEnum.byInterfaceTransversal2Phase);
        }

        public void DrawResponseInterfaceTransversal1Phase()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceTransversal1Phase;
            ColorAs(ViewColorElementEnum.byInterfaceTransversal1Phase);
        }

        /// <summary>
        /// The truss commands store a truss response type, which is not an interface type. ColorAs
        /// therefore sets every alpha back to 1.0, even right after an interface result was shown.
        /// </summary>
        public void DrawResponseTrussStress()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.TrussStress;
            ColorAs(ViewColorElementEnum.byTrussStress);
        }

        public void DrawResponseTrussStrain()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.TrussStrain;
            ColorAs(ViewColorElementEnum.byTrussStrain);
        }

        public void DrawResponseTrussForce()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.TrussForce;
            ColorAs(ViewColorElementEnum.byTrussForce);
        }

        public void DrawResponseTrussDispl()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.TrussDispl;
            ColorAs(ViewColorElementEnum.byTrussDispl);
        }

        /// <summary>
        /// Also reached from SetResponse when ResponseType is already InterfaceTransversal1. The
        /// assignment then repeats the same value, while the selection and temporary nodes are
        /// cleared again.
        /// </summary>
        public void DrawResponseInterfaceTransversal1()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceTransversal1;
            ColorAs(ViewColorElementEnum.byInterfaceTransversal1);
        }

        /// <summary>
        /// Second transversal interface result, with the same 0.1 transparency on the other element
        /// kinds as the first.
        /// </summary>
        public void DrawResponseInterfaceTransversal2()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.ChangeView;
            NewModeOfUseChangeEvent();
            ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceTransversal2;
            ColorAs(ViewColorElementEnum.byInterfaceTransversal2);
        }
    }
}
