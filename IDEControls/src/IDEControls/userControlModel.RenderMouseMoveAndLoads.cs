/*
 * Turns mouse movement over the XNA drawing surface into model actions and keeps the drawing in
 * step with them. A mouse move first raises a snapped position event, then by button switches the
 * mode of use, pans or orbits the camera, or records an initial point for editing. Redraws and
 * colour-map refreshes go through every visible viewport of the four, pointing the shared
 * ModelDrawer.Camera at each one before drawing. Line loads are placed by crossing a segment with
 * each element's thickened boundary. SetModeOfUse closes a finished mode, reports any measurement
 * and returns the mode to unknwon.
 */
using System.Linq;
using System;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Windows;
using WinFormsGraphicsDevice;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Objects;
using XNALibrary.UIDeviceControl;
using ModelManagement;
using ModelManagement.Load;
using UtilityLibrary.Units;

namespace IDEcontrols
{
    public partial class userControlModel : UserControl
    {

        /// <summary>
        /// Snaps the mouse position according to the current mode of use and raises
        /// updateMousePosition with the result. FindSnap takes newPosition by ref, so the event
        /// carries the snapped point when a snap is found and the raw point otherwise.
        /// </summary>
        protected virtual void NewMousePositionChangeEvent(Microsoft.Xna.Framework.Vector3 newPosition)
        {
            // While events are suspended no snap is done and no position event is raised.
            if (_suspendEvents)
                return;

            var camera = controlloXNA.getCamera();

            switch (this._modeOfUseCurrent)
            {
                // Drawing and measurement modes pass the raw position through without snapping
                // here.
                case ModeOfUseEnum.designLine:
                case ModeOfUseEnum.LinearMeasurement:
                case ModeOfUseEnum.AreaMeasurement:
                    break;
                case ModeOfUseEnum.DefineArea:
                    break;
                case ModeOfUseEnum.AreaLoadElement:
                case ModeOfUseEnum.VaultLoadElement:
                case ModeOfUseEnum.LineLoadElement:
                case ModeOfUseEnum.PointLoadElement:

                    // In load modes snapping depends on progress: with no designer nodes placed it
                    // needs exactly one selected element, and once nodes exist it needs exactly
                    // two; any other count leaves the position unsnapped.
                    if (ModelDesigner.Nodes.Count == 0)
                    {
                        if (ModelDesigner.ElementsSelected.Count == 1)
                            ModelSnapOperations.FindSnap(model.Collections, _viewTypeCurrent, camera.ViewDirection, _modeOfUseCurrent, camera.CameraRay, camera.MousePositionCurrentNear, camera.MousePositionCurrentFar, ref newPosition);
                    }
                    else
                    {
                        if (ModelDesigner.ElementsSelected.Count == 2)
                            ModelSnapOperations.FindSnap(model.Collections, _viewTypeCurrent, camera.ViewDirection, _modeOfUseCurrent, camera.CameraRay, camera.MousePositionCurrentNear, camera.MousePositionCurrentFar, ref newPosition);
                    }


                    break;
                // Every mode not listed above always snaps.
                default:
                    ModelSnapOperations.FindSnap(model.Collections, _viewTypeCurrent, camera.ViewDirection, _modeOfUseCurrent, camera.CameraRay, camera.MousePositionCurrentNear, camera.MousePositionCurrentFar, ref newPosition);
                    break;
            }




            var e = new MousePositionEventArgs(newPosition);
            // The sender is null, so subscribers must take the position from the event args only.
            updateMousePosition?.Invoke(null, e);
        }

        /// <summary>
        /// Runs only when a model is loaded. It tells listeners whether a model is open, then sets
        /// the current level before zooming to the selection, so the zoom works on the level that
        /// was just set, and then redraws.
        /// </summary>
        private void controlloXNA_LoadContent(object sender, XNALibrary.GraphicsDeviceEventArgs e)
        {

            if (model != null)
            {
                if (NotifyDeviceIsInitializedEventHandler != null)
                {
                    var newe = new NotifyDeviceIsInitializedEventArgs();
                    newe.IsModelOpened = _ismodelOpened;
                    NotifyDeviceIsInitializedEventHandler(this, newe);
                }
                SetCurrentLevel();
                AutoZoom(ViewDirectionEnum.Selection);
                Redraw();
            }
        }
        /// <summary>
        /// Drawing is skipped entirely while ModelDrawer.DrawActive is false, so a caller can
        /// suspend rendering by clearing that flag.
        /// </summary>
        public void Redraw()
        {
            if (ModelDrawer.DrawActive == false) return;
            controlloXNA.Redraw();
        }
        public void controlloXNA_RenderXna(object sender, XNALibrary.GraphicsDeviceEventArgs e)
        {
            Redraw(); 
        }

        /// <summary>
        /// Sets the colour-map and limit flags, draws response displacements in each visible
        /// viewport with that viewport's camera, then clears both flags. Every visible viewport
        /// draws with the flags set. For example, with TopLeft and BottomRight visible there are
        /// two draws, and the flags go back to false only after both.
        /// </summary>
        public void UpdateColorMap(bool UpdateColorMap, bool UpdateLimits)
        {
            ModelDrawer.UpdateColorMap = UpdateColorMap;
            ModelDrawer.UpdateLimits = UpdateLimits;

            if (controlloXNA.IsVisible(idGraphEnum.TopLeft))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.TopLeft);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            if (controlloXNA.IsVisible(idGraphEnum.TopRight))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.TopRight);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            if (controlloXNA.IsVisible(idGraphEnum.BottomLeft))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.BottomLeft);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            if (controlloXNA.IsVisible(idGraphEnum.BottomRight))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.BottomRight);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            // Resetting here keeps later ordinary draws from recomputing the colour map or limits.
            ModelDrawer.UpdateColorMap = false;
            ModelDrawer.UpdateLimits = false;
        }

        /// <summary>
        /// Uses the same per-viewport pattern as UpdateColorMap, but it raises BuildTextureColorMap
        /// for the duration of the draws.
        /// </summary>
        public void UpdateTexture()
        {
            ModelDrawer.BuildTextureColorMap = true;

            if (controlloXNA.IsVisible(idGraphEnum.TopLeft))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.TopLeft);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            if (controlloXNA.IsVisible(idGraphEnum.TopRight))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.TopRight);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            if (controlloXNA.IsVisible(idGraphEnum.BottomLeft))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.BottomLeft);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            if (controlloXNA.IsVisible(idGraphEnum.BottomRight))
            {
                ModelDrawer.Camera = controlloXNA.getCamera(idGraphEnum.BottomRight);
                ModelDrawer.DrawResponseDisplacements(ref model.Collections);
            }
            ModelDrawer.BuildTextureColorMap = false;
        }

        /// <summary>
        /// Ignored while the context menu is showing, while drawing is inactive, or while the
        /// device has no camera.
        /// </summary>
        private void controlloXNA_HwndMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (_context != null && _context.IsVisible)
                return;

            if (ModelDrawer.DrawActive == false) return;

            GraphicsDeviceUserControl device = sender as GraphicsDeviceUserControl;

            if (device.Camera == null)
                return;

            Camera camera = device.Camera;
            // The position event is raised on every move, before any button handling, so snapping
            // and status stay current while dragging.
            NewMousePositionChangeEvent(device.Camera.MousePositionInDrawingPlane(true));

            // A left drag only changes the mode: unknwon becomes SelectElements, LinearMeasurement
            // becomes designDistanceMovement and designLine becomes designLineMovement. Each
            // change raises the mode event, and other modes are left as they are.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                switch (this._modeOfUseCurrent)
                {
                    case ModeOfUseEnum.unknwon: _modeOfUseCurrent = ModeOfUseEnum.SelectElements; NewModeOfUseChangeEvent(); break;
                    case ModeOfUseEnum.LinearMeasurement: _modeOfUseCurrent = ModeOfUseEnum.designDistanceMovement; NewModeOfUseChangeEvent(); break;
                    case ModeOfUseEnum.designLine: _modeOfUseCurrent = ModeOfUseEnum.designLineMovement; NewModeOfUseChangeEvent(); break;
                    default:
                        break;
                }

                return;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                // Pan is recorded as the mode only when no mode is active, but the camera pans on
                // every middle-button move.
                if (this._modeOfUseCurrent == ModeOfUseEnum.unknwon) this._modeOfUseCurrent = ModeOfUseEnum.Pan;
                device.Camera.SetMousePositionCurrent(e.X, e.Y);
                device.Camera.Pan();
                return;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Orbiting happens only in a 3D view. A right drag in other views falls out of the
                // method with no effect.
                if (ViewDirectionManager.Is3Dview(device.Camera.ViewDirection))
                {
                    if (this._modeOfUseCurrent == ModeOfUseEnum.unknwon) this._modeOfUseCurrent = ModeOfUseEnum.RotateAroundBlockCenter;

                    device.Camera.Orbita();
                    return;
                }
            }
            else
            {
                // With no button held, the current point becomes the camera's initial position for
                // the next drag.
                device.Camera.SetMousePositionInitial(e.X, e.Y);
                switch (this._modeOfUseCurrent)
                {
                    // Line-load and area-definition modes refresh the collections being edited,
                    // using the moving and copying base points respectively. The local camera is
                    // passed by ref.
                    case ModeOfUseEnum.LineLoadElement: ModelSelector.CollectionsInEditing(ref camera, _viewTypeCurrent, _modeOfUseCurrent, ref model.Collections, ModelMoving.BasePoint); break;
                    case ModeOfUseEnum.DefineArea: ModelSelector.CollectionsInEditing(ref camera, _viewTypeCurrent, _modeOfUseCurrent, ref model.Collections, ModelCopying.BasePoint); break;
                    default:
                        break;
                }
            }


        }

        /// <summary>
        /// Places a line load on each element crossed by the segment _r1–_r2 in the given plane.
        /// Crossings are taken against the element's top face, its bottom face and its edges
        /// through the thickness, and the load then spans two distinct crossings, one crossing plus
        /// an inside segment end, or both segment ends when both lie inside. ListaRetteCollezionate
        /// holds the segments already loaded during this call, so a matching segment on a later
        /// element is skipped. One property update event is raised at the end.
        /// </summary>
        void SetLineLoads(IEnumerable<Element> elements, Vector4 plane, Vector3 _r1, Vector3 _r2)
        {
            Vector3 puntoIntersezione = new Vector3();
            var ListaRetteCollezionate = new List<Vector3[]>();
            var punti = new List<Vector3>();

            foreach (var e in elements)
            {
                punti.Clear();
                // Node keys are taken in order as a closed outline. With 4 nodes the edges are
                // 0-1, 1-2, 2-3 and 3-0.
                int[] ln = e.GetNodeKeysList();

                Vector3[] normals = null;
                float[] thickness = null;



                // Only Quad and Vertex elements supply normals and thicknesses. For any other
                // element no crossings are found, and only the both-ends-inside case can place a
                // load.
                if (e is Quad q)
                {
                    normals = q.Normal;
                    thickness = q.Thickness;
                }

                if (e is Vertex)
                {
                    var v = e as Vertex;
                    normals = v.Normal;
                    thickness = v.Thickness;
                }

                if (normals != null)
                {
                    for (int nn = 0; nn < ln.Length; nn++)
                    {
                        // kn wraps the last node back to the first to close the outline.
                        int kn = (nn + 1 == ln.Length) ? 0 : nn + 1;
                        // Each node is shifted by half its own thickness along its own normal, so
                        // this pass tests the top face's edges.
                        var p1nn = model.Collections.Nodes.Get(ln[nn]).GetAs<Node>().Point + normals[nn] * thickness[nn] / 2;
                        var p2nn = model.Collections.Nodes.Get(ln[kn]).GetAs<Node>().Point + normals[kn] * thickness[kn] / 2;

                        // A crossing counts only if it lies within both closed segments,
                        // AlignNodes is positive against both, and the point is in the plane.
                        if (Operations.FindIntersectionTwoLines(p1nn, p2nn, _r1, _r2, out puntoIntersezione, IntervalEnum.Closed, IntervalEnum.Closed) && Operations.AlignNodes(puntoIntersezione, p1nn, p2nn) > 0 && Operations.AlignNodes(puntoIntersezione, _r1, _r2) > 0 && Operations.IsPointInPlane(plane, puntoIntersezione))
                            if (punti.Where(x => (x - puntoIntersezione).Length() < Operations.ToleranceNode).Count() == 0) punti.Add(puntoIntersezione);
                    }

                    // The same test runs against the bottom face, with the nodes shifted by minus
                    // half thickness.
                    for (int nn = 0; nn < ln.Length; nn++)
                    {
                        int kn = (nn + 1 == ln.Length) ? 0 : nn + 1;
                        var p1nn = model.Collections.Nodes.Get(ln[nn]).GetAs<Node>().Point - normals[nn] * thickness[nn] / 2;
                        var p2nn = model.Collections.Nodes.Get(ln[kn]).GetAs<Node>().Point - normals[kn] * thickness[kn] / 2;

                        if (Operations.FindIntersectionTwoLines(p1nn, p2nn, _r1, _r2, out puntoIntersezione, IntervalEnum.Closed, IntervalEnum.Closed) && Operations.AlignNodes(puntoIntersezione, p1nn, p2nn) > 0 && Operations.AlignNodes(puntoIntersezione, _r1, _r2) > 0 && Operations.IsPointInPlane(plane, puntoIntersezione))
                            if (punti.Where(x => (x - puntoIntersezione).Length() < Operations.ToleranceNode).Count() == 0) punti.Add(puntoIntersezione);
                    }

                    for (int nn = 0; nn < ln.Length; nn++)
                    {
                        // kn equals nn here, so each segment joins a node's top and bottom
                        // offsets, which are the edges through the thickness.
                        int kn = nn;
                        var p1nn = model.Collections.Nodes.Get(ln[nn]).GetAs<Node>().Point + normals[nn] * thickness[nn] / 2;
                        var p2nn = model.Collections.Nodes.Get(ln[kn]).GetAs<Node>().Point - normals[kn] * thickness[kn] / 2;

                        if (Operations.FindIntersectionTwoLines(p1nn, p2nn, _r1, _r2, out puntoIntersezione, IntervalEnum.Closed, IntervalEnum.Closed) && Operations.AlignNodes(puntoIntersezione, p1nn, p2nn) > 0 && Operations.AlignNodes(puntoIntersezione, _r1, _r2) > 0 && Operations.IsPointInPlane(plane, puntoIntersezione))
                            if (punti.Where(x => (x - puntoIntersezione).Length() < Operations.ToleranceNode).Count() == 0) punti.Add(puntoIntersezione);
                    }
                }


                Vector3 vector;
                // When two distinct crossings exist, the load runs between the first two.
                if (punti.Count > 1)
                {
                    vector = punti[0] - punti[1];
                    if (vector.Length() > Operations.ToleranceNode)
                    {
                        // A candidate is a duplicate when AlignNodes returns more than 1 for both
                        // of its endpoints against an already collected segment.
                        bool AltroCarico = false;
                        foreach (var l in ListaRetteCollezionate)
                        {
                            int contor = 0;
                            for (int nn = 0; nn < 2; nn++)
                                if (Operations.AlignNodes(punti[nn], l[0], l[1]) > 1)
                                    contor++;
                            if (contor == 2) { AltroCarico = true; break; }
                        }
                        // Skipping goes straight to the next element, and punti is cleared at the
                        // top of the loop.
                        if (AltroCarico)
                            continue;


                        ListaRetteCollezionate.Add(new Vector3[] { punti[0], punti[1] });
                        SetLineLoadElement(e, _loadTemplateKeyTemp, punti[0], punti[1]);
                        continue;
                    }
                }

                bool caricoVerificato = false;
                Vector3 pp;
                List<Vector2> listaVertici = new List<Vector2>();
                // The element outline is projected into its local reference system, keeping X and
                // Y, so the inside tests work in 2D.
                for (int nn = 0; nn < ln.Length; nn++)
                {
                    pp = e.ReferenceSystem.GetVector3InLocalReferenceSystem(model.Collections.Nodes.Get(ln[nn]).GetAs<Node>().Point);
                    listaVertici.Add(new Vector2(pp.X, pp.Y));
                }

                // With one crossing the other end must be a segment end inside the element. _r1 is
                // tried first and also has to lie in the plane, then _r2 is tried without that
                // plane test.
                if (punti.Count == 1)
                {
                    if (Operations.IsPointInPlane(plane, _r1))
                    {
                        pp = e.ReferenceSystem.GetVector3InLocalReferenceSystem(_r1);
                        Vector2 ppp = new Vector2(pp.X, pp.Y);
                        if (Operations.puntoInternoAPoligono(listaVertici, ppp))
                        {
                            vector = punti[0] - _r1;
                            // An inside end that coincides with the crossing within ToleranceNode
                            // gives no load.
                            if (vector.Length() > Operations.ToleranceNode)
                            {
                                punti.Add(_r1);
                                bool AltroCarico = false;
                                foreach (var l in ListaRetteCollezionate)
                                {
                                    int contor = 0;
                                    for (int nn = 0; nn < 2; nn++)
                                        if (Operations.AlignNodes(punti[nn], l[0], l[1]) > 1)
                                            contor++;
                                    if (contor == 2) { AltroCarico = true; break; }
                                }
                                if (AltroCarico)
                                    continue;

                                ListaRetteCollezionate.Add(new Vector3[] { punti[0], punti[1] });
                                SetLineLoadElement(e, _loadTemplateKeyTemp, punti[0], punti[1]);
                                caricoVerificato = true;
                            }
                        }
                    }

                    // _r2 is tried only when _r1 did not already produce a load.
                    if (!caricoVerificato)
                    {

                        pp = e.ReferenceSystem.GetVector3InLocalReferenceSystem(_r2);
                        Vector2 ppp = new Vector2(pp.X, pp.Y);
                        if (Operations.puntoInternoAPoligono(listaVertici, ppp))
                        {

                            vector = punti[0] - _r2;
                            if (vector.Length() > Operations.ToleranceNode)
                            {
                                punti.Add(_r2);
                                bool AltroCarico = false;
                                foreach (var l in ListaRetteCollezionate)
                                {
                                    int contor = 0;
                                    for (int nn = 0; nn < 2; nn++)
                                        if (Operations.AlignNodes(punti[nn], l[0], l[1]) > 1)
                                            contor++;
                                    if (contor == 2) { AltroCarico = true; break; }
                                }
                                if (AltroCarico)
                                    continue;

                                ListaRetteCollezionate.Add(new Vector3[] { punti[0], punti[1] });
                                SetLineLoadElement(e, _loadTemplateKeyTemp, punti[0], punti[1]);
                                caricoVerificato = true;
                            }

                        }
                    }
                }
                else
                {
                    // With no crossing, the segment can still be loaded if it is longer than
                    // ToleranceNode and both ends fall inside the element outline.
                    vector = _r1 - _r2;
                    if (vector.Length() > Operations.ToleranceNode)
                    {
                        pp = e.ReferenceSystem.GetVector3InLocalReferenceSystem(_r1);
                        Vector2 ppp1 = new Vector2(pp.X, pp.Y);
                        pp = e.ReferenceSystem.GetVector3InLocalReferenceSystem(_r2);
                        Vector2 ppp2 = new Vector2(pp.X, pp.Y);
                        if (Operations.puntoInternoAPoligono(listaVertici, ppp1) && Operations.puntoInternoAPoligono(listaVertici, ppp2))
                        {
                            punti.Add(_r1);
                            punti.Add(_r2);

                            bool AltroCarico = false;

                            foreach (var l in ListaRetteCollezionate)
                            {
                                int contor = 0;
                                for (int nn = 0; nn < 2; nn++)
                                    if (Operations.AlignNodes(punti[nn], l[0], l[1]) > 1)
                                        contor++;
                                if (contor == 2) { AltroCarico = true; break; }
                            }
                            if (AltroCarico)
                                continue;


                            ListaRetteCollezionate.Add(new Vector3[] { punti[0], punti[1] });
                            SetLineLoadElement(e, _loadTemplateKeyTemp, punti[0], punti[1]);
                            caricoVerificato = true;


                        }
                    }
                }


                punti.Clear();
            }

            ListaRetteCollezionate.Clear();
            ListaRetteCollezionate = null;

            // Listeners are notified once, after every element has been processed.
            updateProperty_RaiseEvent();

        }
        /// <summary>
        /// Every element gets a point load at the same point p, using the template key currently
        /// held in _loadTemplateKeyTemp.
        /// </summary>
        void SetPointLoads(IEnumerable<Element> elements, Vector3 p)
        {
            foreach (var e in elements)
                SetPointLoadElement(e, _loadTemplateKeyTemp, p);

        }
        /// <summary>
        /// This and the next three methods pass the request to LoadElementOperations and add
        /// model.Collections as the target.
        /// </summary>
        void SetAreaLoadElement(Element el, int IdLoadTemplate)
        {
            LoadElementOperations.SetAreaLoadElement(model.Collections, el, IdLoadTemplate);
        }

        void SetVaultLoadElement(Element el, int IdLoadTemplate)
        {
            LoadElementOperations.SetVaultLoadElement(model.Collections, el, IdLoadTemplate);
        }

        void SetLineLoadElement(Element el, int IdLoadTemplate, Vector3 p1, Vector3 p2)
        {
            LoadElementOperations.SetLineLoadElement(model.Collections, el, IdLoadTemplate, p1, p2);
        }
        void SetPointLoadElement(Element el, int IdLoadTemplate, Vector3 p)
        {
            LoadElementOperations.SetPointLoadElement(model.Collections, el, IdLoadTemplate, p);
        }

        /// <summary>
        /// When ChangeModeOfUse is true, finishes the current mode: it reports any measurement,
        /// records the previous mode, sets the level for the camera's view direction, resets the
        /// mode to unknwon and raises the mode event. A redraw follows in every case.
        /// </summary>
        void SetModeOfUse(bool ChangeModeOfUse)
        {
            Camera camera = controlloXNA.getCamera();

            if (ChangeModeOfUse)
            {
                switch (this._modeOfUseCurrent)
                {
                    case ModeOfUseEnum.LinearMeasurement:
                        Vector3 f = Vector3.Zero;
                        int contor = 0;
                        // The distance runs from the first designer node to the second, and any
                        // later nodes are ignored. For nodes at (0,0,0) and (3,4,0), f is (3,4,0)
                        // and the reported length is 5 base units, converted with two decimals.
                        foreach (var r in ModelDesigner.Nodes.Collection.Values)
                        {
                            contor++;
                            if (contor == 1) f -= r.Point;
                            if (contor == 2) f += r.Point;
                        }
                        LogStatus_RaisEvent("The distance is equal to " + UnitsManagement.ConvertFromBaseToString(f.Length(), DimensionalFigureEnum.Len, true, 2));
                        // Designer nodes are cleared after reporting so the next measurement
                        // starts empty.
                        ModelDesigner.Nodes.Clear();
                        _modeOfUsePrevious = this._modeOfUseCurrent;
                        break;
                    case ModeOfUseEnum.AreaMeasurement:
                        // Every designer node is passed to Operations.Area in enumeration order,
                        // and the result is formatted as a squared length.
                        List<Vector3> points = new List<Vector3>();
                        foreach (var r in ModelDesigner.Nodes.Collection.Values)
                        {
                            points.Add(r.Point);
                        }
                        float area = Operations.Area(points.ToArray(), true);
                        LogStatus_RaisEvent("The area is equal to " + UnitsManagement.ConvertFromBaseToString(area, DimensionalFigureEnum.Len2, true, -1));
                        ModelDesigner.Nodes.Clear();
                        _modeOfUsePrevious = this._modeOfUseCurrent;
                        break;
                    case ModeOfUseEnum.DefineLevel:
                        // The previous mode is stored as DefineLevel1, not DefineLevel, and
                        // extruded drawing is turned on.
                        _modeOfUsePrevious = ModeOfUseEnum.DefineLevel1;
                        ModelDrawer.GeometryPanelSettings.IsExtruded = true;
                        // When the view direction is known, the previous view is restored around
                        // the model centre, zoomed to show everything, and all collections are
                        // made visible again.
                        if (camera.ViewDirection != ViewDirectionEnum.Unknow)
                        {
                            camera.SetView(camera.ViewDirectionPrevious, GetCenterModel());
                            AutoZoom(ViewDirectionEnum.ShowAll);
                            ModelSelector.SetAllAsVisible(model.Collections);
                        }
                        break;
                    case ModeOfUseEnum.MeasureLengthArea:
                        // Like DefineLevel, this mode stores a follow-on value,
                        // MeasureLengthArea1, as the previous mode.
                        _modeOfUsePrevious = ModeOfUseEnum.MeasureLengthArea1;
                        break;
                    default:
                        _modeOfUsePrevious = this._modeOfUseCurrent;
                        break;
                }

                // The level is set from the camera's view direction as it stands after the view
                // restore above.
                ModelGridOperations.SetCurrentLevel(camera.ViewDirection);
                this._modeOfUseCurrent = ModeOfUseEnum.unknwon;
                NewModeOfUseChangeEvent();
            }



            Redraw();
        }
    }
}
