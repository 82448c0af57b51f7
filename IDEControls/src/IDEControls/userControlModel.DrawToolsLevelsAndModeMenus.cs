/*
 * Switches the model editing control between drawing tools, grid levels and right-click menus.
 * Each Draw method runs the same steps: it clears the selection and temporary nodes, sets
 * _modeOfUseCurrent to the tool's mode, makes the tool's layer current, syncs the grid level to
 * the camera's view direction, and then raises NewModeOfUseChangeEvent. Some tools first refresh
 * the computational model and set the view type, both in _viewTypeCurrent and on ModelDrawer. The
 * level methods read the camera's view direction and move or describe the current level through
 * ModelGridOperations. The context menu handlers build a new ContextMenu in _context on each
 * right-click. In selecting mode it is built from template lists filtered by purpose, and in
 * moving or copying mode from fixed items; _suspendEvents is held true while the moving and
 * copying menus are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WinFormsGraphicsDevice;
using System.Windows.Controls;
using ModelLibrary;
using Objects.Template;
using System.Windows;
using Objects.Object;
using System.Windows.Input;
using System.Timers;
using Objects.Loads;
using UtilityLibrary.Tipi;
using ModelManagement;
using XNALibrary.UIDeviceControl;

namespace IDEcontrols 
{
    public partial class userControlModel : UserControl
    {
        /// <summary>
        /// Switches the view to show the in-plane sliding (InterfaceSlid) result. Leaves drawing
        /// mode for Selecting and clears the selection and temporary nodes, so no half-built
        /// element carries over into the result view.
        /// </summary>
        public void DrawResponseInterfaceSlid()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
            // The response type is set after NewModeOfUseChangeEvent, which is passed Nothing. If
            // it were set first, listeners reacting to the mode change could see the new response
            // before the colouring below is applied.
            ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceSlid;
            ColorAs(ViewColorElementEnum.byInterfaceSlid, true);
        }
        /// <summary>
        /// Same sequence as DrawResponseInterfaceSlid, but it shows the out-of-plane sliding
        /// (InterfaceSlidOutOfPlan) result.
        /// </summary>
        public void DrawResponseInterfaceSlidOutOfPlane()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
            // Pairs ResponseTypeEnum.InterfaceSlidOutOfPlan with
            // ViewColorElementEnum.byInterfaceSlidOutOfPlane; the two members are spelled
            // differently, so search for both when renaming.
            ModelDrawer.ResponseType = ResponseTypeEnum.InterfaceSlidOutOfPlan;
            ColorAs(ViewColorElementEnum.byInterfaceSlidOutOfPlane, true);
        }
        /// <summary>
        /// Sets the reference-line visibility flag to true before entering the mode, so lines
        /// placed with this tool are drawn even if the user had hidden them; _viewTypeCurrent is
        /// left as it was.
        /// </summary>
        public void DrawLineReferenceBy2Points()
        {
            // Every tool switch in this file runs DeSelect and ClearTempNodes before setting the
            // new mode, so selection and temporary state from the previous tool are reset first.
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignLineReferenceBy2Points;
            ModelDrawer.LineReferenceSettings.IsVisible = true;
            // If the model has no layer with this label, SetCurrentLayer leaves the previous
            // current layer in place, so new elements go to whatever layer was current.
            SetCurrentLayer(LayerSetting.LineReference);
            // Aligns the grid level with the camera's current view direction; it does nothing when
            // controlloXNA has no camera yet.
            SetCurrentLevel();
            // The event is raised last, after mode, layer and level are all set, so anything it
            // notifies reads the finished state rather than a half-switched one.
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Mirrors DrawLineReferenceBy2Points: link visibility is forced on and the Link layer
        /// becomes current.
        /// </summary>
        public void DrawLinksBy2Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignLinkBy2Points;
            ModelDrawer.LinkSettings.IsVisible = true;
            SetCurrentLayer(LayerSetting.Link);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// This is the only tool in this file that puts _viewTypeCurrent into View3D. That matters
        /// to MainMenuContestualeInSelecting, which falls back to ModeOfUsePreviousItem_Click only
        /// in that view.
        /// </summary>
        public void DrawNodes()
        {
            _viewTypeCurrent = ViewTypeEnum.View3D;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignNode;
            SetCurrentLayer(LayerSetting.Node);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// DrawFiber and DrawFiberByBrush share the Fiber layer and the Computational view and
        /// differ only in the mode they set.
        /// </summary>
        public void DrawFiber()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignFiber;
            SetCurrentLayer(LayerSetting.Fiber);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawFiberByBrush()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignFiberByBrush;
            SetCurrentLayer(LayerSetting.Fiber);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Cylindrical solids go on the Solid layer in the Computational view.
        /// </summary>
        public void DrawCylindricalSolid()
        {
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignCylindricalSolid;
            SetCurrentLayer(LayerSetting.Solid);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Both panel tools use the Panel layer and keep the current view type, because neither
        /// assigns _viewTypeCurrent.
        /// </summary>
        public void DrawGeometryPanelBy4Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignGeometryPanelBy4Points;
            SetCurrentLayer(LayerSetting.Panel);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawGeometryPanelBy2Point()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignGeometryPanelBy2Points;
            SetCurrentLayer(LayerSetting.Panel);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// The three barrel vault tools (3, 4 and 8 points) all draw on the Vault layer and differ
        /// only in the mode set.
        /// </summary>
        public void DrawBarrelVaultBy3Points()
        {
            ModelSelector.DeSelect();
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignBarrelVaultBy3Points;
            SetCurrentLayer(LayerSetting.Vault);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// The three dome tools share the Dome layer; the mode alone tells them apart.
        /// </summary>
        public void DrawDomeBy5Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignDomeBy5Points;
            SetCurrentLayer(LayerSetting.Dome);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawDomeBy4Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignDomeBy4Points;
            SetCurrentLayer(LayerSetting.Dome);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawDomeBy4Points2()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignDomeBy4Points2;
            SetCurrentLayer(LayerSetting.Dome);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// UpdateComputationalModel runs before the view switch, so the truss tool starts from a
        /// refreshed computational model. ModelDrawer.ViewType is then set directly, so the drawer
        /// matches _viewTypeCurrent without waiting for another step.
        /// </summary>
        public void DrawTruss()
        {
            UpdateComputationalModel();
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelDrawer.ViewType = _viewTypeCurrent;
            // Extrusion of quad and vertex drawing is switched off when truss editing starts;
            // DrawTrussAdvanced leaves these two flags as they are.
            ModelDrawer.QuadSettings.IsExtruded = false;
            ModelDrawer.VertexSettings.IsExtruded = false;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            // Beyond DeSelect, the designer's own selected-element list is emptied. Only the
            // truss, advanced truss, frame and opening tools in this file do this.
            ModelDesigner.ElementsSelected.Clear();
            _modeOfUseCurrent = ModeOfUseEnum.DesignTruss;
            SetCurrentLayer(LayerSetting.Truss);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Same steps as DrawTruss except that the quad and vertex extrusion flags are not touched.
        /// </summary>
        public void DrawTrussAdvanced()
        {
            UpdateComputationalModel();
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            ModelDesigner.ElementsSelected.Clear();
            _modeOfUseCurrent = ModeOfUseEnum.DesignTrussAdvanced;
            SetCurrentLayer(LayerSetting.Truss);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Same steps as DrawTruss, including turning off quad and vertex extrusion, but it sets
        /// DesignFrame mode on the Frame layer.
        /// </summary>
        public void DrawFrame()
        {
            UpdateComputationalModel();
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelDrawer.QuadSettings.IsExtruded = false;
            ModelDrawer.VertexSettings.IsExtruded = false;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            ModelDesigner.ElementsSelected.Clear();
            _modeOfUseCurrent = ModeOfUseEnum.DesignFrame;
            SetCurrentLayer(LayerSetting.Frame);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Refreshes the computational model but keeps the current view type and only pushes it to
        /// the drawer. Steel bars go on the Link layer, the same layer DrawLinksBy2Points uses.
        /// </summary>
        public void DrawSteelBar()
        {
            UpdateComputationalModel();
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignSteelBar;
            SetCurrentLayer(LayerSetting.Link);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// DrawSlab and DrawGeometrySlab both use the Slab layer; only DrawSlab refreshes the
        /// computational model first.
        /// </summary>
        public void DrawSlab()
        {
            UpdateComputationalModel();
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignSlab;
            SetCurrentLayer(LayerSetting.Slab);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawGeometrySlab()
        {
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignGeometrySlab;
            SetCurrentLayer(LayerSetting.Slab);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// The quad, polygon-base quad and vertex tools all refresh the computational model, switch
        /// to the Computational view and draw on the Panel layer.
        /// </summary>
        public void DrawQuad()
        {
            UpdateComputationalModel();
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignQuad;
            SetCurrentLayer(LayerSetting.Panel);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawQuadByPoligonBase()
        {
            UpdateComputationalModel();
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignQuadByPolygonBase;
            SetCurrentLayer(LayerSetting.Panel);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawVertex()
        {
            UpdateComputationalModel();
            _viewTypeCurrent = ViewTypeEnum.Computational;
            ModelDrawer.ViewType = _viewTypeCurrent;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignVertex;
            SetCurrentLayer(LayerSetting.Panel);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawArchBy2Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignArchBy2Points;
            SetCurrentLayer(LayerSetting.Arch);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// The mode is DesignAbsideBy3Points and the layer is LayerSetting.Apse, so the two names
        /// differ for the same tool.
        /// </summary>
        public void DrawAbsideBy3Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignAbsideBy3Points;
            SetCurrentLayer(LayerSetting.Apse);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Both drum tools share the Drum layer and differ only in the mode they set.
        /// </summary>
        public void DrawDrumBy3Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignDrumBy3Points;
            SetCurrentLayer(LayerSetting.Drum);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawDrumBy4Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignDrumBy4Points;
            SetCurrentLayer(LayerSetting.Drum);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Openings set the geometric view, where the element search offers the panel to pick, and
        /// draw on the Panel layer. Any selected elements are cleared so the opening is not applied
        /// to a stale selection.
        /// </summary>
        public void DrawOpeningBy2Points()
        {
            _viewTypeCurrent = ViewTypeEnum.Geometric;
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            controlloXNA.getCamera();
            ModelDesigner.ElementsSelected.Clear();
            _modeOfUseCurrent = ModeOfUseEnum.DesignOpeningBy2PointsSelectObjectByClick;
            SetCurrentLayer(LayerSetting.Panel);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawBarrelVaultBy4Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignBarrelVaultBy4Points;
            SetCurrentLayer(LayerSetting.Vault);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawBarrelVaultBy8Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignBarrelVaultBy8Points;
            SetCurrentLayer(LayerSetting.Vault);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// The layer is chosen by the tool rather than by the element: frames by 2 points go on the
        /// Beam layer, frames by 1 point on the Column layer.
        /// </summary>
        public void DrawGeometryFrameBy2Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignGeometryFrameBy2Points;
            SetCurrentLayer(LayerSetting.Beam);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawGeometryFrameBy1Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignGeometryFrameBy1Point;
            SetCurrentLayer(LayerSetting.Column);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// The point, line and surface restraint tools all put their elements on the single
        /// Restraint layer.
        /// </summary>
        public void DrawPointRestraintBy1Point()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignGeometryPointRestraintBy1Point;
            SetCurrentLayer(LayerSetting.Restraint);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawLineRestraintBy2Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignGeometryLineRestraintBy2Points;
            SetCurrentLayer(LayerSetting.Restraint);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        public void DrawSurfaceRestraintBy4Points()
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            _modeOfUseCurrent = ModeOfUseEnum.DesignSurfaceRestraintBy4Points;
            SetCurrentLayer(LayerSetting.Restraint);
            SetCurrentLevel();
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }

        /// <summary>
        /// getLayerKey returns a nullable key. LayerCurrent is written only when a key comes back,
        /// so an unknown label is a silent no-op rather than an exception.
        /// </summary>
        private void SetCurrentLayer(string LabelGroup)
        {
            int? LayerKey = model.Collections.Layers.getLayerKey(LabelGroup);
            if (LayerKey != null)
                model.Collections.Layers.LayerCurrent = (int)LayerKey;
        }
        /// <summary>
        /// Public so callers outside the Draw methods can re-sync the level after the camera turns.
        /// Without a camera it returns without changing anything.
        /// </summary>
        public void SetCurrentLevel()
        {
            Camera currentCamera = controlloXNA.getCamera();
            if (currentCamera != null)
            {
                ModelGridOperations.SetCurrentLevel(currentCamera.ViewDirection);
            }
        }
        /// <summary>
        /// Expects controlloXNA.getCamera to return a camera, because ViewDirection is read without
        /// a check. The model's collections are passed so ModelGridOperations can find the next
        /// level down, and Redraw then shows the change.
        /// </summary>
        public void SetLowerLevel()
        {
            Camera currentCamera = controlloXNA.getCamera();
            ModelGridOperations.SetLowerLevel(model.Collections, currentCamera.ViewDirection);
            Redraw();
        }
        /// <summary>
        /// Counterpart of SetLowerLevel that steps up; it has the same camera requirement and
        /// redraws afterwards.
        /// </summary>
        public void SetUpperLevel()
        {
            Camera currentCamera = controlloXNA.getCamera();
            ModelGridOperations.SetUpperLevel(model.Collections, currentCamera.ViewDirection);
            Redraw();
        }
        /// <summary>
        /// Builds the status text for the current level. With no camera it returns the empty
        /// string. Otherwise the text is "Current level ", the direction name, ": " and one or two
        /// converted coordinates.
        /// </summary>
        public string GetLevelTextCoordinate()
        {
            string _textCoordinate = "";
            Camera currentCamera = controlloXNA.getCamera();
            if (currentCamera != null)
            {
                // Both calls pass false. The Direction of the current coordinate drives both the
                // lower lookup and the label, so they always refer to the same axis.
                Objects.Object.GridCoordinate currentGridCoordinate =
                    ModelGridOperations.GetCurrentGridCoordinate(currentCamera.ViewDirection, false);
                Objects.Object.GridCoordinate gridCoordinateLower =
                    ModelGridOperations.GetGridCoordinateLower(model.Collections, currentGridCoordinate.Direction, false);
                _textCoordinate = "Current level " + currentGridCoordinate.Direction.ToString() + ": ";
                // Both the plain View3D direction and any direction Is3Dview accepts take the
                // range branch. Every other view shows a single value.
                if (currentCamera.ViewDirection == ViewDirectionEnum.View3D || ViewDirectionManager.Is3Dview(currentCamera.ViewDirection))
                {
                    // Strict less-than. For example, in a 3D view with a lower coordinate of 3 and
                    // a current one of 6 in base units, the text gets the converted 3, " < " and
                    // the converted 6. If the lower coordinate were 6 or more, only the converted
                    // 6 would follow the prefix.
                    if (gridCoordinateLower.Coordinate < currentGridCoordinate.Coordinate)
                    {
                        _textCoordinate += UtilityLibrary.Units.UnitsManagement.ConvertFromBaseToString(
                            gridCoordinateLower.Coordinate, DimensionalFigureEnum.Len, false, 2);
                        _textCoordinate += " < " + UtilityLibrary.Units.UnitsManagement.ConvertFromBaseToString(
                            currentGridCoordinate.Coordinate, DimensionalFigureEnum.Len, true, 2);
                    }
                    else
                        _textCoordinate += UtilityLibrary.Units.UnitsManagement.ConvertFromBaseToString(
                            currentGridCoordinate.Coordinate, DimensionalFigureEnum.Len, true, 2);
                }
                else
                    _textCoordinate += UtilityLibrary.Units.UnitsManagement.ConvertFromBaseToString(
                        currentGridCoordinate.Coordinate, DimensionalFigureEnum.Len, true, 2);
            }
            return _textCoordinate;
        }

        //contextual menu
        private void MainMenuContestualeInSelecting(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The whole build is inside a try whose catch discards any exception with no message.
            // If something throws before the open step, no menu appears.
            try
            {
                // Every list starts null. When the model is locked the first five stay null, so
                // the helpers below receive null for those arguments and only the displace list is
                // filled.
                List<TemplateBase> TemplateLocator = null;
                List<TemplateBase> TemplateInterface = null;
                List<TemplateBase> TemplateMaterial = null;
                List<TemplateBase> TemplateSection = null;
                List<TemplateBase> TemplateAppearance = null;
                List<TemplateBase> TemplateDisplace = null;
                //model not locked elements
                if (!model.IsLocked)
                {
                    //Templatelocator
                    TemplateLocator = model.Collections.Templates.Values.Where
                        (x => x.PurposeType.Equals(PurposeTypeEnum.Locator)).ToList();
                    // Each list is a snapshot of model.Collections.Templates filtered on
                    // PurposeType, taken once per right-click, so templates added later show up on
                    // the next click.
                    TemplateInterface = model.Collections.Templates.Values.Where
                        (x => x.PurposeType.Equals(PurposeTypeEnum.Interface)).ToList();
                    //materiali
                    TemplateMaterial = model.Collections.Templates.Values.Where
                        (x => x.PurposeType.Equals(PurposeTypeEnum.StructuralMaterial)).ToList();
                    //sezioni
                    TemplateSection = model.Collections.Templates.Values.Where
                        (x => x.PurposeType.Equals(PurposeTypeEnum.Section)).ToList();
                    //appearance
                    TemplateAppearance = model.Collections.Templates.Values.Where
                        (x => x.PurposeType.Equals(PurposeTypeEnum.Appearance)).ToList();
                }
                //displace
                TemplateDisplace = model.Collections.Templates.Values.Where
                    (x => x.PurposeType.Equals(PurposeTypeEnum.LocalReferenceSystem)).ToList();
                // A new ContextMenu replaces the previous one on each right-click. Each helper
                // receives it by ref together with only the template lists it takes.
                _context = new ContextMenu();
                MenuContestualeLineReference(ref _context);
                MenuContestualeLink(ref _context);
                MenuContestualeNodo(ref _context, TemplateMaterial);
                MenuContestualeGeometryFrame(ref _context, TemplateSection);
                MenuContestualeGeometryFiber(ref _context, TemplateLocator, TemplateSection, TemplateMaterial);
                MenuContestualeGeometrySlab(ref _context, TemplateLocator);
                MenuContestualeGeometryPanel(ref _context, TemplateLocator, TemplateSection, TemplateInterface);
                MenuContestualeArch(ref _context, TemplateLocator, TemplateAppearance, TemplateInterface);
                MenuContestualeBarrelVault(ref _context, TemplateLocator, TemplateAppearance, TemplateInterface);
                MenuContestualeCrossVault(ref _context, TemplateLocator, TemplateAppearance, TemplateInterface);
                MenuContestualeCloisterVault(ref _context, TemplateLocator, TemplateAppearance, TemplateInterface);
                MenuContestualeSpecchioVault(ref _context, TemplateLocator, TemplateAppearance, TemplateInterface);
                MenuContestualeDomicalVault(ref _context, TemplateLocator, TemplateAppearance, TemplateInterface);
                MenuContestualeDrum(ref _context, TemplateLocator, TemplateInterface);
                MenuContestualeDome(ref _context, TemplateInterface);
                MenuContestualeGeometryLineRestraint(ref _context);
                MenuContestualeGeometryPointRestraint(ref _context);
                MenuContestualeRestraint(ref _context);
                MenuContestualeSurfaceRestraint(ref _context);
                MenuContestualeQuad(ref _context, TemplateAppearance, TemplateLocator, TemplateSection, TemplateMaterial);
                MenuContestualeVertex(ref _context, TemplateAppearance, TemplateLocator, TemplateSection, TemplateMaterial);
                MenuContestualeSolid(ref _context);
                MenuContestualeFiber(ref _context, TemplateLocator, TemplateSection, TemplateMaterial);
                MenuContestualeTruss(ref _context, TemplateLocator, TemplateSection, TemplateMaterial);
                MenuContestualeFrame(ref _context, TemplateSection, TemplateMaterial);
                MenuContestualeSlab(ref _context, TemplateLocator);
                MenuContestualeInterface(ref _context);
                MenuContestualeInterfaceMF(ref _context);
                MenuContestualeOpening(ref _context);
                MenuContestualeConstraint(ref _context);
                //model not locked elementi
                if (!model.IsLocked)
                {
                    //template
                    TemplateLocator = null;
                    TemplateSection = null;
                    TemplateMaterial = null;
                    TemplateInterface = null;
                }
                // MenuContestualeStatico takes only the displace list, which is filled whether or
                // not the model is locked.
                MenuContestualeStatico(ref _context, TemplateDisplace);
                // The menu opens only if at least one helper added an item. With no items, the
                // View3D view calls ModeOfUsePreviousItem_Click with the sender and null event
                // args, and any other view does nothing.
                if (_context.Items.Count > 0)
                { _context.IsOpen = true; }
                else if (_viewTypeCurrent == ViewTypeEnum.View3D)
                { ModeOfUsePreviousItem_Click(sender, null); }
            }
            catch (Exception) 
            { }
        }
        /// <summary>
        /// Builds the moving-mode menu with _suspendEvents set to true until the menu is open.
        /// </summary>
        private void MainMenuContestualeInMoving(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _suspendEvents = true;
            _context = new ContextMenu();
            MenuItem tmpItem;
            // "Select base point" is offered only while objects are still being picked, by click
            // or by rectangle. The leading underscore makes S the WPF access key.
            if (_modeOfUseCurrent == ModeOfUseEnum.MovingSelectingObjectsByClick || _modeOfUseCurrent == ModeOfUseEnum.MovingSelectingObjectsByRect)
            {
                tmpItem = new MenuItem();
                tmpItem.Click += new RoutedEventHandler(ChangeModeOfUseInMovingBasePointItem_Click);
                tmpItem.Header = "_Select base point";
                _context.Items.Add(tmpItem);
                tmpItem = null;
            }
            // Exit is always added, so this menu is never empty when it opens.
            tmpItem = new MenuItem();
            tmpItem.Click += new RoutedEventHandler(ExitInMovingModeItem_Click);
            tmpItem.Header = "Exit";
            _context.Items.Add(tmpItem);
            tmpItem = null;
            _context.IsOpen = true;
            _suspendEvents = false;
        }
        /// <summary>
        /// Records MovingSelectingObjectsByClick as the previous mode even if the user was
        /// selecting by rectangle or picking the base point, then returns to click selection with
        /// nothing selected.
        /// </summary>
        private void ExitInMovingModeItem_Click(object sender, RoutedEventArgs e)
        {
            ModelSelector.DeSelect();
            _modeOfUsePrevious = ModeOfUseEnum.MovingSelectingObjectsByClick;
            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }
        /// <summary>
        /// Unlike Exit, this does not clear the selection, so the objects picked so far stay
        /// selected for the base point step.
        /// </summary>
        private void ChangeModeOfUseInMovingBasePointItem_Click(object sender, RoutedEventArgs e)
        {
            _modeOfUseCurrent = ModeOfUseEnum.MovingSelectingBasePoint;
            NewModeOfUseChangeEvent(ResponseTypeEnum.None);
        }

        /// <summary>
        /// Same structure as the moving menu, with copying modes and copying handlers. "Select base
        /// point" appears only while copying by click or by rectangle, and Exit is always added.
        /// </summary>
        private void MainMenuContestualeInCopying(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _suspendEvents = true;
            _context = new ContextMenu();
            MenuItem tmpItem;
            if (_modeOfUseCurrent == ModeOfUseEnum.CopyingSelectingObjectsByClick || _modeOfUseCurrent == ModeOfUseEnum.CopyingSelectingObjectsByRect)
            {
                tmpItem = new MenuItem();
                tmpItem.Click += new RoutedEventHandler(ChangeModeOfUseInCopyingBasePointItem_Click);
                tmpItem.Header = "_Select base point";
                _context.Items.Add(tmpItem);
                tmpItem = null;
            }
            tmpItem = new MenuItem();
            tmpItem.Click += new RoutedEventHandler(ExitInCopyingModeItem_Click);
            tmpItem.Header = "Exit";
            _context.Items.Add(tmpItem);
            tmpItem = null;
            _context.IsOpen = true;
            _suspendEvents = false;
        }
    }
}
