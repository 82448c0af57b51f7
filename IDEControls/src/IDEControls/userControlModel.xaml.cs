/*
 * Turns mouse clicks on the XNA viewport into model edits through a state machine held in
 * _modeOfUseCurrent. Each left click is routed by the current mode to selection, attachment
 * picking, node catching, truss design, stretching, moving, copying, cylindrical solids, or line
 * and point loads, and many steps move the mode on to the next one. The state built up between
 * clicks lives in ModelSelector and ModelDesigner (the selected collections and the nodes picked
 * so far), so consecutive clicks build on each other. The draw handler renders the model on each
 * frame and, while a move or copy end point is being picked, draws the indirectly selected objects
 * a second time. Initialisation runs once, when the control is loaded and the camera exists, and
 * InitModelEvents routes model events to the undo, model-point and geometry managers.
 */
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using WinFormsGraphicsDevice;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per userControlModel.xaml
    /// </summary>
    public partial class userControlModel : System.Windows.Controls.UserControl
    {
        #region-------------------------------AZIONI DA INTERFACCIA UTENTE
        #region ----------------MOUSE-----------------
        //######################## LEFT BUTTON MOUSE DOWN --------------------------------------
        private void controlloXNA_LeftButtonDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // se non devo disegnare esci.
            if (!ModelDrawer.DrawActive) { return; }

            // Clicks do nothing while no mode of use is set, so middle-button panning is also
            // unavailable in that state.
            if (_modeOfUseCurrent == ModeOfUseEnum.None) { return; }

            // The camera comes from the control that raised the event and is passed by ref to the
            // selection and design helpers below.
            XNALibrary.UIDeviceControl.Camera camera = (sender as GraphicsDeviceUserControl).Camera;

            if (e.Button == MouseButtons.Left)
            {
                // ChangeToSelect stays false unless the add step runs outside DesignTrussAdvanced;
                // tryAddByClick marks branches that finish with TryAddElementByClick after the
                // switch.
                Boolean ChangeToSelect = false;
                Boolean tryAddByClick = false;

                // Stored before the switch so that every branch below sees the click position on
                // the camera.
                camera.SetMousePositionCurrent(e.X, e.Y);
                switch (_modeOfUseCurrent)
                {
                    case ModeOfUseEnum.None:
                        break;

                    case ModeOfUseEnum.SelectingByClick:

                    case ModeOfUseEnum.MovingSelectingObjectsByClick:

                    case ModeOfUseEnum.CopyingSelectingObjectsByClick:

                    case ModeOfUseEnum.AddDirectionalLoad:

                    case ModeOfUseEnum.NoOperation:

                        // In all these modes a left click only updates the selection, with
                        // _addInSelecting passed through as the add flag.
                        ModelSelector.SelectByClick(ref camera, ref model.Collections, _viewTypeCurrent, _addInSelecting);
                        break;

                    case ModeOfUseEnum.DefineAttachSelectingByClick:

                        // The current first selection is kept so it can be restored after the
                        // attachment click, whatever the outcome.
                        BaseObject elementPrevious = ModelSelector.FirstElementSelected();

                        // Called with the add flag false, unlike the plain selecting modes above.
                        ModelSelector.SelectByClick(ref camera, ref model.Collections, _viewTypeCurrent, false);

                        if (ModelSelector.HasOneElementSelected())
                        {
                            BaseObject element = ModelSelector.FirstElementSelected();
                            Redraw();
                            // Only a Quad, Vertex or Solid is accepted: it is handed to the
                            // attachment window, the earlier selection is restored and the mode
                            // returns to SelectingByClick.
                            if (element is Quad || element is Vertex || element is Solid)
                            {
                                _DefineAttachmentWindow.SetAttachment(element as Element);
                                ModelSelector.DeSelect();

                                ModelSelector.TryAddElementSelected(elementPrevious);
                                Redraw();
                                _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
                            }
                            else
                            {
                                // On a wrong element type the mode is left unchanged, so the next
                                // click tries again; answering No makes the attachment window
                                // visible again instead.
                                if (EventLoggerAndDebug.MessageBoxWindow.Show("The element selected is " + element.TypeElem.ToString() + "(" + element.Name + ") you have to select a Quad or Vertex or Solid element. Do you want to continue?", Software.NameHiStrA, MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information, MessageBoxResult.OK) == MessageBoxResult.No)
                                {
                                    _DefineAttachmentWindow.Visibility = Visibility.Visible;
                                }
                                ModelSelector.DeSelect();
                                ModelSelector.TryAddElementSelected(elementPrevious);
                                Redraw();
                            }
                        }
                        else
                        {
                            // A click that selects nothing is handled the same way: a question,
                            // the earlier selection restored, and the mode kept.
                            if (EventLoggerAndDebug.MessageBoxWindow.Show("No element selected. You have to select a Quad or Vertex or Solid element. Do you want to continue?", Software.NameHiStrA, MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information, MessageBoxResult.OK) == MessageBoxResult.No)
                            {
                                _DefineAttachmentWindow.Visibility = Visibility.Visible;
                            }
                            ModelSelector.DeSelect();
                            ModelSelector.TryAddElementSelected(elementPrevious);
                            Redraw();
                        }

                        break;

                    case ModeOfUseEnum.AddingNode:

                    case ModeOfUseEnum.AddingAdditionalMass:

                    case ModeOfUseEnum.SettingPointLoad:

                        Node nodeCatched;
                        float? distance;
                        // Looks for an existing node near the click ray, with a tolerance of
                        // ModelDesigner.R times the fine line thickness; if a node is caught, the
                        // add step runs at once.
                        Boolean found = NodeOperations.CatchNodeNearARayAndAlmostNearAPoint(model.Collections, camera, _viewTypeCurrent, camera.CameraRay, ModelDesigner.R * ModelDrawer.ThicknessFine(), out nodeCatched, out distance);
                        if (!found)
                        {
                            MessageBoxResult response = EventLoggerAndDebug.MessageBoxWindow.Show("Unable to catch a node in the selected point. Do you want to create a new computational node?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);

                            // Any answer other than Yes leaves through this break, which exits the
                            // whole switch with tryAddByClick still false, so nothing is added.
                            if (response != MessageBoxResult.Yes)
                            {
                                break;
                            }
                        }
                        tryAddByClick = true;
                        break;

                    case ModeOfUseEnum.DesignTrussAdvanced:

                        // With no designer nodes and no elements, the click picks the first
                        // element. With no nodes but elements already held, it goes to the add
                        // step. With nodes and exactly one element, it picks the second element.
                        // Any other case goes to the add step.
                        if (ModelDesigner.Nodes.Count == 0)
                        {
                            if (ModelDesigner.ElementsSelected.Count != 0)
                            {
                                tryAddByClick = true;
                                break;
                            }

                            float? d = null;
                            // The hit is found as in plain click selection; only a Quad or Vertex
                            // is recorded, in both ModelDesigner.ElementsSelected and the
                            // selector, and any other hit is ignored.
                            object firstElementFound = ModelOperations.FindElementSelectable(ref model.Collections, ref camera, ModeOfUseEnum.SelectingByClick, _viewTypeCurrent, out d);
                            if (firstElementFound != null && (firstElementFound is Quad || firstElementFound is Vertex))
                            {
                                ModelDesigner.ElementsSelected.Add((Element)firstElementFound);
                                ModelSelector.TryAddElementSelected((Element)firstElementFound);
                            }
                        }
                        else if (ModelDesigner.ElementsSelected.Count == 1)
                        {
                            // Reached only when the designer already holds nodes and exactly one
                            // element; the second Quad or Vertex hit is recorded the same way as
                            // the first.
                            float? d2 = null;
                            object secondElementFound = ModelOperations.FindElementSelectable(ref model.Collections, ref camera, ModeOfUseEnum.SelectingByClick, _viewTypeCurrent, out d2);
                            if (secondElementFound != null && (secondElementFound is Quad || secondElementFound is Vertex))
                            {
                                ModelDesigner.ElementsSelected.Add((Element)secondElementFound);
                                ModelSelector.TryAddElementSelected((Element)secondElementFound);
                            }
                        }
                        else
                        {
                            // With nodes present and either zero or more than one element held,
                            // the click goes to the add step.
                            tryAddByClick = true;
                        }

                        break;

                    case ModeOfUseEnum.DesignOpeningBy2PointsSelectObjectByClick:

                        ModelSelector.SelectByClick(ref camera, ref model.Collections, _viewTypeCurrent, _addInSelecting);

                        if (ModelSelector.HasOneElementSelected())
                        {
                            // SetElementSelected checks the single selection as a GeometryPanel;
                            // on success the opening is drawn by two clicks on that panel,
                            // otherwise the selection is cleared and the mode kept for another
                            // try.
                            if (ModelDesigner.SetElementSelected(camera, model.Collections, _modeOfUseCurrent, ElementTypeEnum.GeometryPanel))
                            {
                                DrawOpeningBy2Click(ModelDesigner.ElementSelected.GetAs<GeometryPanel>());
                            }
                            else
                            {
                                EventLoggerAndDebug.MessageBoxWindow.Show("Selected element isn't a GeometryPanel. Select this one...", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                                ModelSelector.DeSelect();
                            }
                        }
                        break;

                    case ModeOfUseEnum.StretchingSelectingObjectsByClick:

                        ModelSelector.SelectByClick(ref camera, ref model.Collections, _viewTypeCurrent, _addInSelecting);

                        if (ModelSelector.HasOneElementSelected())
                        {
                            // A single selected element must pass PrepareStretching before
                            // base-point picking starts; otherwise it is deselected and the mode
                            // stays on object selection.
                            if (ModelStretching.PrepareStretching(ref this.model.Collections))
                            {
                                _modeOfUseCurrent = ModeOfUseEnum.StretchingSelectingBasePoint;
                            }
                            else
                            {
                                EventLoggerAndDebug.MessageBoxWindow.Show("Selected element isn't stretchable. Select a Geometry Frame, Geometry Panel or Barrel Vault.", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                                ModelSelector.DeSelect();
                            }
                        }

                        break;

                    case ModeOfUseEnum.StretchingSelectingBasePoint:

                        // The mode moves to end-point picking only when DoStretching reports
                        // success; otherwise the next click repeats the base-point step.
                        if (ModelStretching.DoStretching(ref camera, ref this.model.Collections, _sessionDirPathAbsolute, _modeOfUseCurrent))
                        {
                            _modeOfUseCurrent = ModeOfUseEnum.StretchingSelectingEndPoint;
                        }
                        break;

                    case ModeOfUseEnum.StretchingSelectingEndPoint:

                        // A successful end point returns the mode to plain selecting and clears
                        // the selection.
                        if (ModelStretching.DoStretching(ref camera, ref this.model.Collections, _sessionDirPathAbsolute, _modeOfUseCurrent))
                        {
                            _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
                            ModelSelector.DeSelect();
                        }
                        break;

                    case ModeOfUseEnum.CopyingSelectingBasePoint:

                        // Copying moves to the second step whatever DoCopying returns; in
                        // CopyingSelectingEndPoint the mode is never changed here, so copies can be repeated.
                        ModelCopying.DoCopying(ref camera, ref this.model.Collections, this._sessionDirPathAbsolute, _modeOfUseCurrent);
                        _modeOfUseCurrent = ModeOfUseEnum.CopyingSelectingEndPoint;

                        break;

                    case ModeOfUseEnum.CopyingSelectingEndPoint:

                        ModelCopying.DoCopying(ref camera, ref this.model.Collections, this._sessionDirPathAbsolute, _modeOfUseCurrent);
                        break;

                    case ModeOfUseEnum.MovingSelectingBasePoint:
                        // Unlike stretching, moving advances whatever DoMoving does, and the
                        // end-point step returns to SelectingByClick without clearing the
                        // selection.
                        ModelMoving.DoMoving(ref camera, ref this.model.Collections, this._sessionDirPathAbsolute, _modeOfUseCurrent);
                        _modeOfUseCurrent = ModeOfUseEnum.MovingSelectingEndPoint;
                        break;

                    case ModeOfUseEnum.MovingSelectingEndPoint:
                        ModelMoving.DoMoving(ref camera, ref this.model.Collections, this._sessionDirPathAbsolute, _modeOfUseCurrent);
                        _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
                        break;

                    case ModeOfUseEnum.DesignCylindricalSolid:
                        ModelDesigner.AddNodeInNodes(ref camera, _modeOfUseCurrent, ref this.model.Collections, true, true);
                        // Four nodes are needed before the mode moves on to DesignCylindricalSolidEnding.
                        if (ModelDesigner.Nodes.Count == 4)
                        {
                            _modeOfUseCurrent = ModeOfUseEnum.DesignCylindricalSolidEnding;
                        }
                        break;

                    case ModeOfUseEnum.DesignGeometryPanelLineLoadFirstPoint:
                    case ModeOfUseEnum.DesignQuadLineLoadFirstPoint:
                    case ModeOfUseEnum.DesignVertexLineLoadFirstPoint:
                    case ModeOfUseEnum.DesignFiberLineLoadFirstPoint:

                        // The target element is the first directly selected one, looked up in the
                        // order Quad, Vertex, GeometryPanel, Fiber; with nothing selected the
                        // click is ignored and no node is added.
                        Element selectable = null;

                        if (ModelSelector.CollectionsDirectSelected.Quads.Collection.Count > 0)
                        {
                            selectable = ModelSelector.CollectionsDirectSelected.Quads.Collection.First().Value;
                        }
                        else if (ModelSelector.CollectionsDirectSelected.Vertices.Collection.Count > 0)
                        {
                            selectable = ModelSelector.CollectionsDirectSelected.Vertices.Collection.First().Value;
                        }
                        else if (ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Count > 0)
                        {
                            selectable = ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.First().Value;
                        }
                        else if (ModelSelector.CollectionsDirectSelected.Fibers.Collection.Count > 0)
                        {
                            selectable = ModelSelector.CollectionsDirectSelected.Fibers.Collection.First().Value;
                        }

                        if (selectable == null)
                        {
                            break;
                        }

                        ModelDesigner.AddNodeInNodes(ref camera, _modeOfUseCurrent, ref this.model.Collections, true, true);
                        // After the first node the mode moves to DesignQuadLineLoadSecondPoint, so the next click
                        // goes through the two-node line load branch.
                        if (ModelDesigner.Nodes.Count == 1)
                        {
                            _modeOfUseCurrent = ModeOfUseEnum.DesignQuadLineLoadSecondPoint;
                        }

                        break;

                    case ModeOfUseEnum.DesignGeometryPanelLineLoadSecondPoint:
                    case ModeOfUseEnum.DesignQuadLineLoadSecondPoint:
                    case ModeOfUseEnum.DesignVertexLineLoadSecondPoint:
                    case ModeOfUseEnum.DesignFiberLineLoadSecondPoint:

                        ModelDesigner.AddNodeInNodes(ref camera, _modeOfUseCurrent, ref this.model.Collections, true, true);

                        // The load is applied only once the designer holds two nodes; the first
                        // and last entries of Nodes are the two ends of the line.
                        if (ModelDesigner.Nodes.Count == 2)
                        {
                            KeyValuePair<Int32, Node> first2nodes = ModelDesigner.Nodes.Collection.First();
                            Vector3 node1Point = first2nodes.Value.GetAs<Node>().Point;
                            KeyValuePair<Int32, Node> last2nodes = ModelDesigner.Nodes.Collection.Last();
                            Vector3 node2Point = last2nodes.Value.GetAs<Node>().Point;

                            Vector3 direction = Vector3.Normalize(node2Point - node1Point);
                            Vector3 point;
                            // A third point is needed to build a plane through the two ends. If
                            // the line lies within about 11.5 degrees of Z (|cosine| above 0.98),
                            // the third point is node1 plus the unit cross product with X, e.g.
                            // direction (0,0,1) gives Cross(UnitX,(0,0,1)) = (0,-1,0). Otherwise
                            // it is node1 plus UnitZ, e.g. ends (0,0,0) and (1,0,0) give (0,0,1),
                            // a vertical plane through the line.
                            if (Math.Abs(Vector3.Dot(Vector3.UnitZ, direction)) > 0.98f)
                            {
                                if (Math.Abs(Vector3.Dot(Vector3.UnitX, direction)) > 0.98f)
                                {
                                    point = Vector3.Cross(Vector3.UnitY, direction);
                                }
                                else
                                {
                                    point = Vector3.Cross(Vector3.UnitX, direction);
                                }

                                point = Vector3.Normalize(point) + node1Point;
                            }
                            else
                            {
                                point = Vector3.UnitZ + node1Point;
                            }

                            Element setted = null;
                            // Same priority lookup as on the first click; setted supplies the type
                            // name shown in the out-of-plane message.
                            if (ModelSelector.CollectionsDirectSelected.Quads.Collection.Count > 0)
                            {
                                setted = ModelSelector.CollectionsDirectSelected.Quads.Collection.First().Value;
                            }
                            else if (ModelSelector.CollectionsDirectSelected.Vertices.Collection.Count > 0)
                            {
                                setted = ModelSelector.CollectionsDirectSelected.Vertices.Collection.First().Value;
                            }
                            else if (ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Count > 0)
                            {
                                setted = ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.First().Value;
                            }
                            else if (ModelSelector.CollectionsDirectSelected.Fibers.Collection.Count > 0)
                            {
                                setted = ModelSelector.CollectionsDirectSelected.Fibers.Collection.First().Value;
                            }

                            var loadNodeIndex = setted.GetNodeKeysList();
                            List<Vector3> nodes = new List<Vector3>();
                            nodes.Add(node1Point);
                            nodes.Add(node2Point);
                            nodes.Add(point);
                            Vector4 planeOfSetted = UtilityLibrary.Matematics.Operations.GetPlane(nodes[0], nodes[1], nodes[2]);

                            // Ends closer than ToleranceNode are rejected: the second node is
                            // removed from Nodes and the mode kept, so the next click picks the
                            // second point again.
                            if ((node1Point - node2Point).Length() < UtilityLibrary.Matematics.Operations.ToleranceNode)
                            {
                                EventLoggerAndDebug.MessageBoxWindow.Show("Last point is coincident with the first point selected! Select an other point..", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);

                                Node removed1;
                                KeyValuePair<Int32, Node> last = ModelDesigner.Nodes.Collection.Last();
                                UtilityLibrary.Extensions.TryRemove(ModelDesigner.Nodes.Collection, last.Key, out removed1);
                                setted = removed1;
                                break;
                            }

                            // In DesignQuadLineLoadSecondPoint the second point is accepted without the plane
                            // test; in the other modes it must lie in the plane built from the two
                            // nodes.
                            if (_modeOfUseCurrent == ModeOfUseEnum.DesignQuadLineLoadSecondPoint || UtilityLibrary.Matematics.Operations.IsPointInPlane(planeOfSetted, node2Point))
                            {
                                // Every kind of directly selected element receives the same plane
                                // and end points; the view is then recoloured and the mode returns
                                // to SelectingByClick.
                                SetLineLoads(ModelSelector.CollectionsDirectSelected.Quads.elements, planeOfSetted, node1Point, node2Point);
                                SetLineLoads(ModelSelector.CollectionsDirectSelected.Vertices.elements, planeOfSetted, node1Point, node2Point);
                                SetLineLoads(ModelSelector.CollectionsDirectSelected.GeometryPanels.elements, planeOfSetted, node1Point, node2Point);
                                SetLineLoads(ModelSelector.CollectionsDirectSelected.Fibers.elements, planeOfSetted, node1Point, node2Point);
                                ColorAs(ViewColorElementEnum.ByEvidenceClick, true);
                                _modeOfUseCurrent = ModeOfUseEnum.SelectingByClick;
                                _modeOfUsePrevious = _modeOfUseCurrent;
                                break;
                            }
                            else
                            {
                                // An out-of-plane end is handled like coincident points: the last
                                // node is dropped and the mode kept.
                                EventLoggerAndDebug.MessageBoxWindow.Show("Point is not contained in the plane of the first " + setted.TypeElem.ToString() + " selected! Select an other point..", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                                Node removed2;
                                KeyValuePair<Int32, Node> last = ModelDesigner.Nodes.Collection.Last();
                                UtilityLibrary.Extensions.TryRemove(ModelDesigner.Nodes.Collection, last.Key, out removed2);
                                setted = removed2;
                                break;
                            }
                        }
                        break;

                    case ModeOfUseEnum.DesignQuadPointLoadFirstPoint:
                    case ModeOfUseEnum.DesignVertexPointLoadFirstPoint:
                    case ModeOfUseEnum.DesignFramePointLoad:
                    case ModeOfUseEnum.DesignFiberPointLoadFirstPoint:

                        ModelDesigner.ViewType = _viewTypeCurrent;
                        ModelDesigner.AddNodeInNodes(ref camera, _modeOfUseCurrent, ref this.model.Collections, true, true);
                        // One click completes a point load. The node's point is applied to the
                        // selected Quads, Vertices, Fibers and Frames, then Nodes is cleared while
                        // the mode is unchanged, so the next click places another point load.
                        if (ModelDesigner.Nodes.Count == 1)
                        {
                            KeyValuePair<Int32, Node> first = ModelDesigner.Nodes.Collection.First();
                            Vector3 nodePoint = first.Value.GetAs<Node>().Point;

                            SetPointLoads(ModelSelector.CollectionsDirectSelected.Quads.elements, nodePoint);
                            SetPointLoads(ModelSelector.CollectionsDirectSelected.Vertices.elements, nodePoint);

                            SetPointLoads(ModelSelector.CollectionsDirectSelected.Fibers.elements, nodePoint);
                            SetPointLoads(ModelSelector.CollectionsDirectSelected.Frames.elements, nodePoint);

                            ModelDesigner.Nodes.Clear();
                            ColorAs(ViewColorElementEnum.ByEvidenceClickAndLoading, true);
                            updateProperty_RaiseEvent();
                        }

                        break;

                    default:

                        // Any mode not listed goes straight to the add step.
                        tryAddByClick = true;
                        break;
                }

                if (tryAddByClick)
                {
                    // In DesignTrussAdvanced the mode is not switched to Selecting, so the mode
                    // change event below is still raised.
                    ChangeToSelect = !(ModeOfUseCurrent == ModeOfUseEnum.DesignTrussAdvanced);

                    // se dopo click avviene l'aggiunta di un elemento restituisce true
                    Boolean elementAdded = ModelDesigner.TryAddElementByClick(ref camera, ref model.Collections, _viewTypeCurrent, _modeOfUseCurrent, this._sessionDirPathAbsolute);
                    SetModeOfUse(elementAdded);
                }

                // The mode change event is raised whenever no add step ran or the mode was
                // DesignTrussAdvanced.
                if (!ChangeToSelect)
                {
                    NewModeOfUseChangeEvent(ResponseTypeEnum.None);
                }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // The middle button pans the camera from the new mouse position.
                camera.SetMousePositionCurrent(e.X, e.Y);
                camera.Pan();
            }
            else if (e.Button != MouseButtons.Left & e.Button != MouseButtons.Middle)
            {
                // Any other button, such as the right one, records the press position as the
                // camera's initial mouse position.
                camera.SetMousePositionInitial(e.X, e.Y);
            }
        }
        #endregion
        #endregion

        internal void ShowBitmapImage(System.Drawing.Image image)
        {
            // Forwards the image to the XNA control for display.
            controlloXNA.ShowBitmapImage(image);
        }

        #region --------------------oggetti 3D-------------------
        //##############################################

        private void controlloXNA_DrawEvent(GraphicsDeviceUserControl sender, EventArgs e)
        {
            //se non devo disegnare esci.
            if (StopRendering) { return; }
            // Each of these guards skips the frame: rendering stopped, drawing disabled, no model,
            // no graphics device or no camera.
            if (!ModelDrawer.DrawActive) { return; }
            if (model == null) { return; }

            var device = sender.GraphicsDevice;

            //pulisce lo schermo impostando il colore di sfondo e l'azzeramento del buffer
            if (device == null) { return; }
            if (sender.Camera == null) { return; }

            // Any exception raised while clearing or drawing is caught and discarded, so a failing
            // frame does not propagate out of the event handler.
            try
            {
                // The colour target is cleared to the background colour and the depth buffer to
                // 1.0 (the far value), with stencil 0, before the camera is applied and the model
                // drawn.
                device.Clear(Microsoft.Xna.Framework.Graphics.ClearOptions.Target | Microsoft.Xna.Framework.Graphics.ClearOptions.DepthBuffer, DefaultValues.BackgroundColor, 1.0f, 0);

                sender.Camera.SetCamera();

                // The main pass draws the snap indicator and the local axes; the overlay pass below
                // does neither, so it only adds the preview on top of the model.
                ModelDrawer.Draw(sender.GraphicsDevice, sender.Camera, ref model.Collections, this._viewTypeCurrent, _modeOfUseCurrent, drawOsnap: true, drawTexture: true);

                switch (_modeOfUseCurrent)
                {
                    case ModeOfUseEnum.MovingSelectingEndPoint:
                    case ModeOfUseEnum.CopyingSelectingEndPoint:
                        // The second pass runs only while the end point of a move or copy is being
                        // picked, and only when the indirect selection holds nodes.
                        if (ModelSelector.CollectionsIndirectSelected.Nodes.Count > 0)
                        {
                            ModelDrawer.Draw(sender.GraphicsDevice, sender.Camera, ref ModelSelector.CollectionsIndirectSelected, this._viewTypeCurrent, _modeOfUseCurrent, drawOsnap: false, drawTexture: false);
                        }
                        break;
                }
            }
            catch { }
        }
        #endregion

        #region------------------------OVERRIDE UTENTE--------------------------------
        #region-----------------------FUNZIONI INIZIALI---------------------------
        //##############################################
        private void thisControl_Loaded(Object sender, RoutedEventArgs e)
        {
            // Init needs both a loaded control and a camera; whichever of Loaded and CameraInit
            // fires when both hold runs it, and the flag stops a second run.
            if (controlloXNA.getCamera() != null && thisControl_Loaded_executed == false)
            {
                controlloXNA_Init(sender);
            }
        }
        private void controlloXNA_CameraInitEvent(GraphicsDeviceUserControl sender, EventArgs e)
        {
            if (this.IsLoaded && thisControl_Loaded_executed == false)
            {
                controlloXNA_Init(sender);
            }
        }
        private void controlloXNA_Init(Object sender)
        {
            // The flag is set first, so a Loaded or CameraInit raised during the steps below
            // cannot start init again.
            thisControl_Loaded_executed = true;
            controlloXNA_LoadContent(sender, null);

            AutoZoom(ViewDirectionEnum.None, ViewDirectionEnum.YZ, ViewDirectionEnum.XY, ViewDirectionEnum.XZ);

            // Bridge models start coloured by class of resistance.
            if (this.model.IsBridge)
            {
                ColorAs(ViewColorElementEnum.ByClassOfResistance, true);
            }

            controlloXNA.Redraw();
        }

        private void NuovoModello(WizardEnum wiz)
        {
            // A new model built from the wizard choice replaces the current one and rendering
            // resumes; InitModelEvents is not called here, so the handlers must be attached
            // separately.
            model = new ModelLibrary.Model(wiz, true);
            StopRendering = false;
        }
        #endregion
        #region-------------------------PROPRIETA' E EVENTI PER AGGIORNAMENTO INTERFACCIA

        private void Modello_Redraw(object sender, EventArgs e)
        {
            // Model redraw requests are forwarded to the control's Redraw.
            Redraw();
        }
        #endregion



        /// <summary>
        /// Attaches this control's handlers to the current model's events; model must already be
        /// assigned, and calling it twice on the same model makes each handler run twice per event.
        /// </summary>
        public void InitModelEvents()
        {
            model.IsGeometryCustomizedEvent += new ModelLibrary.Model.IsGeometryCustomizedEventHandler(Model_IsGeometryCustomizedEvent);
            model.IsGeometryModifiedEvent += new ModelLibrary.Model.IsGeometryModifiedEventHandler(Model_IsGeometryModifiedEvent);
            model.IsModelPointEvent += new ModelLibrary.Model.IsModelPointEventHandler(Model_IsModelPointEvent);
            model.IsModelModifiedEvent += new ModelLibrary.Model.IsModelModifiedEventHandler(Model_IsModelModifiedEvent);
            model.Redraw += new ModelLibrary.Model.RedrawEventHandler(Modello_Redraw);
        }

        private void Model_IsModelModifiedEvent(object sender, IsModelModifiedEventArgs e)
        {
            // Each model change reported by the model becomes an undo entry.
            UndoRedoOperations.AddUndoElement(sender, e);
        }

        private void Model_IsModelPointEvent(object sender, Element.IsModelPointEventArgs ev)
        {
            // Model-point changes are passed on together with the model's lock state and its
            // results database.
            ModelPointOperations.NewModelPoints(ref model.Collections, sender as Element, ev, model.IsLocked, model.DBresults);
        }

        private void Model_IsGeometryModifiedEvent(object sender, EventArgs e)
        {
            // The sender is cast to Element, so this event raised by any other type throws
            // InvalidCastException.
            ModelOperations.IsGeometryModifiedManager(model.Collections, (Element)sender, false);
        }

        private void Model_IsGeometryCustomizedEvent(object sender, EventArgs e)
        {
            // Same cast as for geometry modification: only an Element sender is accepted.
            ModelOperations.IsGeometryCustomizedManager(model.Collections, (Element)sender);
        }
        #endregion
    }
}
