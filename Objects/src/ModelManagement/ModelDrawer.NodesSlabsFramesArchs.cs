/*
 * Draws parts of the model in the 3D view: a step-by-step preview while a vault is being picked,
 * line references, nodes, nodal strain results, slabs, frames and arches. Each method filters its
 * elements by visibility, layer and settings, then chooses a fill color from the element's
 * ViewColorElement setting and an outline color and thickness from its selection state. The actual
 * drawing is passed to the per-type Operations classes. All methods share the partial class's
 * static state: camera, device, per-type settings, selection colors, thickness helpers and the
 * load condition being viewed. The vault preview instead reads the nodes picked so far in
 * ModelDesigner.Nodes, plus a temporary node under the mouse.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using XNALibrary.UIDeviceControl;
using UtilityLibrary.Tipi;
using Objects.ComputationalElements;
using Objects.Loads;
using MGLibrary = RalteTra.Graphics;
using XNALibrary.Geometry;
using Objects;
using CommonObjectManagement;
using UtilityLibrary.Matematics;
using ModelManagement.GeometryElementsOperations;
using UtilityLibrary;
using ModelManagement.Load;
using ModelLibrary;

namespace ModelManagement
{
    /// <summary>
    /// Classe di visualizzazione e funzioni operative di visualizzazione grafica elementi oggetti geometrici.
    /// </summary>
    public static partial class ModelDrawer
    {
        /// <summary>
        /// Shows the vault as it is being built. Every picked node is drawn, then a temporary node
        /// is added at the mouse position on the drawing plane. After both loops index equals
        /// ModelDesigner.Nodes.Count, so its value picks which stage of the shape is previewed.
        /// </summary>
        private static void DrawVaultBy8PointInDrawing()
        {
            int index = -1;
            // One slot more than the picked nodes, so the temporary mouse node also fits.
            Vector3[] vertexPath = new Vector3[ModelDesigner.Nodes.Count + 1];//max += temp node
            foreach (Node node in ModelDesigner.Nodes.Collection.Values)
            {
                node.Draw(4f, _colorNodeSelected);
                index++;
                vertexPath[index] = node.Point;
            }
            // Each arch curve is sampled at segments + 1 = 401 points, from one end of the span to
            // the other.
            var segments = 400;
            var bApo = 0.0f;
            var fApo = 0.0f;
            // With no node picked yet, only the mouse position is left out and nothing besides
            // nodes is drawn.
            if (ModelDesigner.Nodes.Count >0 )
            {

                Node nodeTemp = new Node("temp", _camera.MousePositionInDrawingPlane());
                nodeTemp.Draw(4f, _colorNodeSelected);
                index++;
                vertexPath[index] = nodeTemp.Point;
                // The closed outline uses at most the first four points. With 2 picked nodes,
                // index = 2 and the outline is nodes 0, 1 and the mouse. With 4 picked nodes,
                // index = 4 and the outline is the four picked nodes, without the mouse.
                var outlineCount = Math.Min(index + 1, 4);
                var outline = new Vector3[outlineCount];
                for (int i = 0; i < outlineCount; i++)
                    outline[i] = vertexPath[i];

                Polyline.Draw(ref outline, true, _colorNodeSelected, false);
                outline = null;
                // Four nodes picked: the mouse height above Nodes.Get(1) sets the rise bApo of a
                // half ellipse spanning from Nodes.Get(1) to Nodes.Get(3). Math.Max keeps the rise
                // at 0 while the mouse is below that node.
                if (index == 4)
                {
     
                    //aapoggio
                    var tApo = ModelDesigner.Nodes.Get(3).GetAs<Node>().Point - ModelDesigner.Nodes.Get(1).GetAs<Node>().Point;
                    var aApo = tApo.Length();
                    var PathPoint = new List<Vector3>();
                    Vector3 pointStart = new Vector3();
                    bApo = Math.Max(0, nodeTemp.Z - ModelDesigner.Nodes.Get(1).GetAs<Node>().Z);
                    for (int i = 0; i <= segments; i++)
                    {
                        // Local X runs from -a/2 to +a/2 in steps of a/400, and Z = b·sqrt(1 −
                        // x²/(a/2)²). For a = 4 and b = 1: i = 0 gives x = -2, z = 0; i = 200
                        // gives x = 0, z = 1 (the crown).
                        pointStart.X = -aApo / 2 + aApo / segments * i;
                        pointStart.Y = 0;
                        pointStart.Z = bApo * (float)Math.Pow(1 - Math.Pow(pointStart.X, 2) / Math.Pow(aApo / 2, 2), 0.5);
                        // Each local point is turned into model coordinates by
                        // ElipseLocalToGlobal, using the two span nodes. The result is stored back
                        // into pointStart, but the next iteration overwrites all three components.
                        pointStart = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(1).GetAs<Node>().Point, ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, pointStart);
                        PathPoint.Add(pointStart);
                    }
                    Polyline.Draw(ref PathPoint, false, _colorNodeSelected, ThicknessBold());
                    PathPoint = null;
                }

                // Five nodes picked: the rise is now fixed by Nodes.Get(5), and the mouse sets the
                // direction of a line starting at Nodes.Get(1). xTTT is the mouse offset measured
                // along the span direction.
                if (index == 5)
                {
                    bApo = Math.Max(0, ModelDesigner.Nodes.Get(5).GetAs<Node>().Point.Z - ModelDesigner.Nodes.Get(1).GetAs<Node>().Z);
                    var tApo = ModelDesigner.Nodes.Get(3).GetAs<Node>().Point - ModelDesigner.Nodes.Get(1).GetAs<Node>().Point;
                    var aApo = tApo.Length();
                    tApo.Normalize();
                    var TTT = nodeTemp.Point - ModelDesigner.Nodes.Get(1).GetAs<Node>().Point;
                    var xTTT = Vector3.Dot(TTT, tApo);
                    // angle2 is the slope from the span end to the crown: rise b over half-span
                    // a/2. For a = 4 and b = 1 it is atan(0.5) ≈ 26.6°, and angle3 is never lower
                    // than this while the mouse is ahead of the node.
                    var angle2 = (float)Math.Atan(2 * bApo / aApo);
                    float angle3;
                    // With the mouse behind or level with the start node along the span, the line
                    // is vertical if the mouse is above the node and falls back to angle2
                    // otherwise. This also avoids dividing by a non-positive xTTT.
                    if (xTTT > 0)
                        angle3 = (float)Math.Max(angle2, Math.Atan(TTT.Z / xTTT));
                    else
                    {
                        if (TTT.Z > 0)
                            angle3 = (float)(Math.PI / 2);
                        else
                            angle3 = angle2;
                    }

                    // A vector of length a along local X is rotated by angle3 in the local X-Z
                    // plane. It is then shifted by -a/2, because the ellipse local frame is
                    // centred at mid-span. After mapping, the line drawn from the start node has
                    // the span's length and the chosen inclination.
                    Vector3 pointStart = new Vector3(aApo, 0, 0);
                    Matrix matrix = Matrix.CreateRotationY(-angle3);
                    pointStart = Operations.Vector3PerMatrix(pointStart, matrix);
                    pointStart.X = pointStart.X - aApo / 2;

                    pointStart = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(1).GetAs<Node>().Point, ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, pointStart);
                    Polyline.Draw(ModelDesigner.Nodes.Get(1).GetAs<Node>().Point, pointStart, _colorNodeSelected, DrawAlways: false);
                    // The half ellipse is drawn again with the rise fixed by node 5, so it stays
                    // on screen while the line is being placed.
                    var PathPoint = new List<Vector3>();
                    for (int i = 0; i <= segments; i++)
                    {
                        pointStart.X = -aApo / 2 + aApo / segments * i;
                        pointStart.Y = 0;
                        pointStart.Z = bApo * (float)Math.Pow(1 - Math.Pow(pointStart.X, 2) / Math.Pow(aApo / 2, 2), 0.5);
                        pointStart = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(1).GetAs<Node>().Point, ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, pointStart);
                        PathPoint.Add(pointStart);
                    }

                    Polyline.Draw(ref PathPoint, false, _colorNodeSelected);
                    PathPoint = null;
                }
                // Six or more nodes picked: same drawing as the previous stage, but the line
                // direction comes from Nodes.Get(6) instead of the mouse. This block also runs at
                // index 6 and 7, so the first arch and its line stay visible while the second arch
                // is picked.
                if (index > 5)
                {
                    bApo = Math.Max(0, ModelDesigner.Nodes.Get(5).GetAs<Node>().Point.Z - ModelDesigner.Nodes.Get(1).GetAs<Node>().Z);
                    var tApo = ModelDesigner.Nodes.Get(3).GetAs<Node>().Point - ModelDesigner.Nodes.Get(1).GetAs<Node>().Point;
                    var aApo = tApo.Length();
             
                    tApo.Normalize();
                    var TTT = ModelDesigner.Nodes.Get(6).GetAs<Node>().Point - ModelDesigner.Nodes.Get(1).GetAs<Node>().Point;
                    var xTTT = Vector3.Dot(TTT, tApo);
                    var angle2 = (float)Math.Atan(2 * bApo / aApo);
                    float angle3;
                    if (xTTT > 0)
                        angle3 = (float)Math.Max(angle2, Math.Atan(TTT.Z / xTTT));
                    else
                    {
                        if (TTT.Z > 0)
                            angle3 = (float)(Math.PI / 2);
                        else
                            angle3 = angle2;
                    }

                    Vector3 pointStart = new Vector3(aApo, 0, 0);
                    Matrix matrix = Matrix.CreateRotationY(-angle3);
                    pointStart = Operations.Vector3PerMatrix(pointStart, matrix);
                    pointStart.X = pointStart.X - aApo / 2;

                    pointStart = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(1).GetAs<Node>().Point, ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, pointStart);
                    Polyline.Draw(ModelDesigner.Nodes.Get(1).GetAs<Node>().Point, pointStart, _colorNodeSelected, DrawAlways: false);
                    var PathPoint = new List<Vector3>();
                    for (int i = 0; i <= segments; i++)
                    {
                        pointStart.X = -aApo / 2 + aApo / segments * i;
                        pointStart.Y = 0;
                        pointStart.Z = bApo * (float)Math.Pow(1 - Math.Pow(pointStart.X, 2) / Math.Pow(aApo / 2, 2), 0.5);
                        pointStart = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(1).GetAs<Node>().Point, ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, pointStart);
                        PathPoint.Add(pointStart);
                    }

                    Polyline.Draw(ref PathPoint, false, _colorNodeSelected);
                    PathPoint = null;
                }
                // Six nodes picked: a second half ellipse spans Nodes.Get(3) to Nodes.Get(4). Its
                // rise fApo is the mouse height measured from Nodes.Get(1)'s Z, not from node 3's,
                // and is clamped at 0.
                if (index == 6)
                {

                    //inizio
                    fApo = Math.Max(0, nodeTemp.Z - ModelDesigner.Nodes.Get(1).GetAs<Node>().Z);
                    var tApo = ModelDesigner.Nodes.Get(4).GetAs<Node>().Point - ModelDesigner.Nodes.Get(3).GetAs<Node>().Point;
                    var aApo = tApo.Length();
                    var point1 = new Vector3();
                    var PathPoint = new List<Vector3>();
                    for (int i = 0; i <= segments; i++)
                    {
                        point1.X = -aApo / 2 + aApo / segments * i;
                        point1.Y = 0;
                        point1.Z = fApo * (float)Math.Pow(1 - Math.Pow(point1.X, 2) / Math.Pow(aApo / 2, 2), 0.5);
                        point1 = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, ModelDesigner.Nodes.Get(4).GetAs<Node>().Point, point1);
                        PathPoint.Add(point1);
                    }
                    Polyline.Draw(ref PathPoint, false, _colorNodeSelected);
                    PathPoint = null;

                    //fine
                }
                // Seven nodes picked: the second rise is fixed by Nodes.Get(7), and the mouse sets
                // the inclination of a line from Nodes.Get(3). The angle is clamped the same way
                // as for the first arch.
                if (index == 7)
                {

                    fApo = Math.Max(0, ModelDesigner.Nodes.Get(7).GetAs<Node>().Point.Z - ModelDesigner.Nodes.Get(1).GetAs<Node>().Z);
                    var tApo = ModelDesigner.Nodes.Get(4).GetAs<Node>().Point - ModelDesigner.Nodes.Get(3).GetAs<Node>().Point;
                    var aApo = tApo.Length();
                    tApo.Normalize();
                    var TTT = nodeTemp.Point - ModelDesigner.Nodes.Get(3).GetAs<Node>().Point;
                    var xTTT = Vector3.Dot(TTT, tApo);
                    var angle2 = (float)Math.Atan(2 * fApo / aApo);
                    float angle3;
                    if (xTTT > 0)
                        angle3 = (float)Math.Max((double)angle2, Math.Atan(TTT.Z / xTTT));
                    else
                    {
                        if (TTT.Z > 0)
                            angle3 = (float)(Math.PI / 2);
                        else
                            angle3 = angle2;
                    }

                    Vector3 pointStart = new Vector3(aApo, 0, 0);
                    Matrix matrix = Matrix.CreateRotationY(-angle3);
                    pointStart = Operations.Vector3PerMatrix(pointStart, matrix);
                    pointStart.X = pointStart.X - aApo / 2;

                    pointStart = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, ModelDesigner.Nodes.Get(4).GetAs<Node>().Point, pointStart);
                    Polyline.Draw(ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, pointStart, _colorNodeSelected, DrawAlways: false);
                    var PathPoint = new List<Vector3>();
                    for (int i = 0; i <= segments; i++)
                    {
                        pointStart.X = -aApo / 2 + aApo / segments * i;
                        pointStart.Y = 0;
                        pointStart.Z = fApo * (float)Math.Pow(1 - Math.Pow(pointStart.X, 2) / Math.Pow(aApo / 2, 2), 0.5);
                        pointStart = Operations.ElipseLocalToGlobal(ModelDesigner.Nodes.Get(3).GetAs<Node>().Point, ModelDesigner.Nodes.Get(4).GetAs<Node>().Point, pointStart);
                        PathPoint.Add(pointStart);
                    }

                    Polyline.Draw(ref PathPoint, false, _colorNodeSelected);
                    PathPoint = null;
                }
            }
            vertexPath = null;
        }

        /// <summary>
        /// Draws each line reference that passes three filters. Grid-generated references are
        /// skipped unless the settings draw them extruded; references outside the camera view are
        /// skipped, and so are those on a hidden layer. Selected ones use the selection color.
        /// </summary>
        private static void DrawLineReference(ref Collections Collections)
        {
            float thicknessBold = _ThicknessBold;

            #region Line Reference
            foreach (var item in Collections.LineReferences.Collection.Values)
            {
                var lineReference = item;

                if (!_lineReferenceSettings.IsExtruded && lineReference.IsGeneratedByGridCoordinate)
                    continue;

                // Visibility to the camera is checked before the layer lookup, so hidden
                // references never reach Layers.Get.
                if (!LineReferenceOperations.IsVisible(_camera, lineReference))
                    continue;

                if (!Collections.Layers.Get(lineReference.GroupKey).IsVisible)
                    continue;

                // Selection wins over the drawing-plane test below: a selected reference is drawn
                // once in bold and the loop moves on.
                if (lineReference.Selected)
                {
                    lineReference.Draw(ref _dev, ref _camera, _colorSelected, thicknessBold);
                    continue;
                }

                // A reference is drawn red and bold when both endpoints pass PointIsInDrawingPlane
                // with the same flag, either both with true or both with false. Otherwise it gets
                // the settings color at thickness 0.
                if ((DrawingPlane.PointIsInDrawingPlane(lineReference.Point1, true, -1) && DrawingPlane.PointIsInDrawingPlane(lineReference.Point2, true, -1)) ||
                    (DrawingPlane.PointIsInDrawingPlane(lineReference.Point1, false, -1) && DrawingPlane.PointIsInDrawingPlane(lineReference.Point2, false, -1)))
                    lineReference.Draw(ref _dev, ref _camera, Color.Red, thicknessBold);
                else
                    lineReference.Draw(ref _dev, ref _camera, _lineReferenceSettings.Color, 0f);
            }
        }

            #endregion Line Reference


            /// <summary>
            /// Visualizza i nodes del modello
            /// </summary>
        /// <param name="Collections"></param>
        private static void DrawNodes(ref Collections Collections)
        {
            //Se sono selezionati elementi diversi dai nodi non visualizzo niente
            if (ModelManagement.ModelSelector.NumOfElementsSelected - ModelSelector.CollectionsDirectSelected.Nodes.Count > 0)
                return;

            // With node display turned off, only selected visible nodes go into the list, so a
            // selection stays visible even when nodes are hidden.
            List<Node> NodesDrawn;
            //visualizzo solo i visibili
            if (_nodeSettings.IsVisible)
                NodesDrawn = Collections.Nodes.Collection.Values.Cast<Node>().Where(n => (NodeOperations.IsVisible(_camera, _viewType, n))).ToList(); // eliminato controllo su selezione
            else
                NodesDrawn = Collections.Nodes.Collection.Values.Cast<Node>().Where(n => (NodeOperations.IsVisible(_camera, _viewType, n) && n.Selected)).ToList();

            //se non ci sono nodi da disegnare esco
            if (NodesDrawn.Count() == 0) return;

            // The fine thickness scaled by 10 is the size passed to Node.Draw.
            float thicknessFine = 10 * _ThicknessFine;
            float thicknessBold = Math.Max(0.5f, Math.Min(0.8f, _ThicknessBold));

            // Selection color takes priority. Unselected nodes only reach the else branch when
            // node display is on, because the list was already filtered by selection otherwise.
            foreach (Node node in NodesDrawn)
            {
                if (node.Selected)
                    node.Draw(thicknessFine, _colorSelected);
                else if (_nodeSettings.IsVisible)
                    node.Draw(thicknessFine, _nodeSettings.Color);
            }
        }

        /// <summary>
        /// Visualizza i nodi in base al risultato scelto del modello
        /// </summary>
        /// <param name="Collections"></param>
        private static void DrawNodesRupture(ref Collections Collections)
        {
            // Runs only for response types from TensoStr_Exx to TensoStr_Exy, using their order in
            // the enum. Any other result leaves the nodes undrawn here.
            if (_responseType < ResponseTypeEnum.TensoStr_Exx ||
                _responseType > ResponseTypeEnum.TensoStr_Exy)
                return;


            ColorModeEnum type = ColorModeEnum.XYZ;


            float thicknessFine = _ThicknessFine;
            float thicknessBold = Math.Max(0.5f, Math.Min(0.8f, _ThicknessBold));

            // Only nodes listed in NodesBeamsColumns are considered, looked up by their key in
            // Collections.Nodes.
            var n = Collections.NodesBeamsColumns.Count();
            for (int i = 0; i < n; i++)
            {
                var idNode = Collections.NodesBeamsColumns[i];
                var node = Collections.Nodes.Get(idNode).GetAs<Node>();

                var visible = true;
                // A node is skipped as soon as any connected frame is hidden. A node with no
                // connected frames stays visible.
                foreach (var item in node.FrameConnected)
                {
                    if (!Collections.Frames.Get(item).GetAs<Frame>().Visible)
                    {
                        visible = false;
                        break;
                    }
                }

                if (!visible)
                    continue;


                // When UpdateLimits is set, every shown node's value goes to Patch.SetMapValues
                // before the range test. Values outside MapMinValue..MapMaxValue are not drawn.
                var value = Convert.ToSingle(NodeOperations.GetValue(node));

                if (UpdateLimits)
                    Patch.SetMapValues(value);

                if ((value < Patch.MapMinValue) || (value > Patch.MapMaxValue))
                    continue;

                // The color is taken from where the value falls between the map minimum and
                // maximum, in XYZ color mode.
                var color = CustomConverter.GetXNAColorFromValue(value, Patch.MapMaxValue, Patch.MapMinValue, type, 5);
                // Needs at least one connected NodeC, since First() throws on an empty sequence.
                // Its displacements U[0..2], times ScaleFactorResponse, are added to the node
                // point, so the sphere sits at the deformed position.
                var nodeC = Collections.NodeC.Get(node.NodecConnected.First()).GetAs<NodeC>();
                var newPoint = new Vector3((float)nodeC.Status.U[0], (float)nodeC.Status.U[1], (float)nodeC.Status.U[2]) * ScaleFactorResponse + node.Point;

                XNALibrary.Geometry.Sphere.Draw(40, 4, 4, newPoint, color);
            }
        }

        /// <summary>
        /// Visualizza le solette del modello
        /// </summary>
        /// <param name="Collections"></param>
        private static void DrawGeometrySlabs(Collections Collections)
        {
            // colorToDraw is the fill color chosen by ViewColorElement. _colorToDraw and thickness
            // follow the selection state. colorToDraw is declared outside the loop, so a mode not
            // handled by the switch keeps the previous slab's value, or the settings color for the
            // first slab.
            Color colorToDraw = _geometrySlabSettings.Color;
            Color _colorToDraw;
            float thickness;


            // A slab passes if it is visible, its layer is visible and not frozen, and either
            // DrawOutExtruded is set or the slab has DrawingFromExtruded set. The second half of
            // that condition reduces to exactly this.
            IEnumerable<GeometrySlab> geometrySlabs = Collections.GeometrySlabs.Collection.Values.Cast<GeometrySlab>().Where(g =>
                 (g.IsVisible() == true) &&
                 ((Collections.Layers.Get(g.LayerKey).IsVisible) && (!Collections.Layers.Get(g.LayerKey).FrozenLayer)) &&
                 ((_geometrySlabSettings.DrawOutExtruded == true) || ((_geometrySlabSettings.DrawOutExtruded == false) && (g.DrawingFromExtruded == true)))
             );

            foreach (GeometrySlab geometrySlab in geometrySlabs)
            {
                // Camera visibility is checked per slab, after the cheaper layer filter above.
                if (!GeometrySlabOperations.IsVisible(Collections, _camera, ViewType, geometrySlab)) continue;

                // Local axes are drawn only while textures are enabled.
                if (_geometrySlabSettings.LocalAxes && _drawTexture)
                    GeometrySlabOperations.DrawReferenceSystem(ref Collections, geometrySlab);

                if (geometrySlab.Selected == true)
                {
                    _colorToDraw = _colorSelected;
                    thickness = ThicknessBold();
                }
                else
                {
                    _colorToDraw = _colorNotSelected;
                    thickness = ThicknessFine();
                }

                switch (_geometrySlabSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byLayer:
                        {
                            colorToDraw = Collections.Layers.Get(geometrySlab.LayerKey).Color;
                            break;
                        }
                    // For the three load modes the rule is the same. With exactly one load whose
                    // template exists, that template's color is used. With several loads, or one
                    // with an unknown template, the load type's setting color is used. With no
                    // loads or a null list, the unloaded color is used. For example, two point
                    // loads give _PointLoadSettings.Color.
                    case ViewColorElementEnum.byPointLoad:
                        {
                            var list = LoadElementOperations.GetPointLoadElements(Collections, geometrySlab);
                            if ((list != null && list.Count() == 1) && Collections.Templates.ContainsKey(list[0].IdLoadTemplate))
                                colorToDraw = Collections.Templates[list[0].IdLoadTemplate].ColorXNA;
                            else if ((list != null) && (list.Count() > 0))
                                colorToDraw = _PointLoadSettings.Color;
                            else
                                colorToDraw = _colorUnloadedElement;
                            break;
                        }
                    case ViewColorElementEnum.byLineLoad:
                        {
                            var list = LoadElementOperations.GetLineLoadElements(Collections, geometrySlab);
                            if ((list != null && list.Count() == 1) && Collections.Templates.ContainsKey(list[0].IdLoadTemplate))
                                colorToDraw = Collections.Templates[list[0].IdLoadTemplate].ColorXNA;
                            else if ((list != null) && (list.Count() > 0))
                                colorToDraw = _LineLoadSettings.Color;
                            else
                                colorToDraw = _colorUnloadedElement;
                            break;
                        }
                    case ViewColorElementEnum.byAreaLoad:
                        {
                            var list = LoadElementOperations.GetAreaLoadElements(Collections, geometrySlab);
                            if ((list != null && list.Count() == 1) && Collections.Templates.ContainsKey(list[0].IdLoadTemplate))
                                colorToDraw = Collections.Templates[list[0].IdLoadTemplate].ColorXNA;
                            else if ((list != null) && (list.Count() > 0))
                                colorToDraw = _AreaLoadSettings.Color;
                            else
                                colorToDraw = _colorUnloadedElement;
                            break;
                        }
                    // Slabs are colored by the template stored under their SectionKey, or the
                    // unloaded color if no such template exists.
                    case ViewColorElementEnum.bySection:
                        {

                            if (Collections.Templates.ContainsKey(geometrySlab.SectionKey))
                                colorToDraw = Collections.Templates[geometrySlab.SectionKey].ColorXNA;
                            else
                                colorToDraw = _colorUnloadedElement;
                            break;
                        }

                    case ViewColorElementEnum.byObject:
                        {
                            colorToDraw = _geometrySlabSettings.Color;
                            break;

                        }
                }



                // Selection overrides whatever color the switch chose.
                if (geometrySlab.Selected == true)
                    colorToDraw = _colorSelected;

                GeometrySlabOperations.Draw(ref _dev, ref _camera, ref Collections, geometrySlab, colorToDraw, _colorToDraw, thickness, _geometrySlabSettings.Alpha);
                // The slab's own nodes are drawn after the slab body.
                NodeOperations.Draw(geometrySlab.NodeKeys.ToArray());

                // Area loads are drawn only when a load condition is being viewed, meaning a
                // non-zero id.
                if (_idLoadConditionView != 0)
                    GeometrySlabOperations.DrawAreaLoadInView3D(ref _dev, ref _camera, ref Collections, geometrySlab, colorToDraw, 0.6f, _colorToDraw, thickness, _idLoadConditionView);
            }
        }

        /// <summary>
        /// Visualizza i telai del modello in vista 3D
        /// </summary>
        /// <param name="Collections"></param>
        static void DrawGeometryFrames(Collections Collections)
        {
            Color _colorToDraw;
            Color colorToDraw = _geometryFrameSettings.Color;
            float thickness;

            // A frame passes if it is visible and one of two cases holds. In the first,
            // DrawAllElements is set and either DrawExtrusion is set or its layer is not physical.
            // In the second, DrawAllElements and DrawExtrusion are both off and its layer is
            // physical. For example, DrawAllElements off with DrawExtrusion on lets no frame
            // through.
            IEnumerable<GeometryFrame> geometryFrames = Collections.GeometryFrames.Collection.Values.Cast<GeometryFrame>().Where(f =>
                (f.IsVisible() == true) &&
                (((MGLibrary.Settings.DrawAllElements == true) && ((MGLibrary.Settings.DrawExtrusion == true) || (Collections.Layers.Get(f.LayerKey).IsPhisicalLayer == false))) ||
                ((MGLibrary.Settings.DrawAllElements == false) && ((MGLibrary.Settings.DrawExtrusion == false) && (Collections.Layers.Get(f.LayerKey).IsPhisicalLayer == true)))));


            foreach (GeometryFrame _f in geometryFrames)
            {
                // isDrawn records that the texture branch has already drawn the frame, so the
                // generic draw below is skipped for it.
                bool isDrawn = false;

                if (_geometryFrameSettings.LocalAxes && _drawTexture)
                    GeometryFrameOperations.DrawReferenceSystem(_f);

                if (_f.Selected == true)
                {
                    _colorToDraw = _colorSelected;
                    thickness = ThicknessBold();
                }
                else
                {
                    _colorToDraw = _colorNotSelected;
                    thickness = ThicknessFine();
                }

                switch (_geometryFrameSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byLayer:
                        {
                            colorToDraw = Collections.Layers.Get(_f.LayerKey).Color;
                            break;
                        }
                    // Frames never show area loads, so this mode always uses the unloaded color.
                    case ViewColorElementEnum.byAreaLoad:
                        {
                            colorToDraw = _colorUnloadedElement;
                            break;
                        }
                    // The line-load color comes from the template stored under the frame's
                    // LoadTemplateLineKey, or the unloaded color if it is missing.
                    case ViewColorElementEnum.byLineLoad:
                        {
                            if (Collections.Templates.ContainsKey(_f.LoadTemplateLineKey))
                                colorToDraw = Collections.Templates[_f.LoadTemplateLineKey].ColorXNA;
                            else
                                colorToDraw = _colorUnloadedElement;
                            break;
                        }
                    case ViewColorElementEnum.byObject:
                        {
                            colorToDraw = _geometryFrameSettings.Color;
                            break;

                        }
                    // The texture mode draws right away with the settings color, passing
                    // _drawTexture as the last argument. This branch does not apply the selected
                    // fill color below.
                    case ViewColorElementEnum.byTexture:
                        {
                            if (_drawTexture)
                            {
                                colorToDraw = _geometryFrameSettings.Color;
                                GeometryFrameOperations.Draw(_f, colorToDraw, _geometryFrameSettings.Alpha, _colorToDraw, thickness, true);
                            }
                            else
                            {
                                colorToDraw = _geometryFrameSettings.Color;
                                GeometryFrameOperations.Draw(_f, colorToDraw, _geometryFrameSettings.Alpha, _colorToDraw, thickness, false);
                            }
                            isDrawn = true;
                            break;
                        }
                }

                // For every other mode, selection replaces the fill color before the single
                // generic draw.
                if (!isDrawn)
                {
                    if (_f.Selected == true)
                        colorToDraw = _colorSelected;

                    GeometryFrameOperations.Draw(_f, colorToDraw, _geometryFrameSettings.Alpha, _colorToDraw, thickness, false);
                }
                NodeOperations.Draw(_f.NodeKeys);

                // When a load condition is viewed, the load line uses selection colors for a
                // selected frame and fixed greens otherwise. These override both colors chosen
                // above.
                if (_idLoadConditionView != 0)
                {
                    if (_f.Selected == true)
                    {
                        colorToDraw = _colorSelected;
                        _colorToDraw = _colorSelected;
                    }
                    else
                    {
                        colorToDraw = Color.LightGreen;
                        _colorToDraw = Color.Green;

                    }

                    GeometryFrameOperations.DrawLoadLine(ref _dev, ref _camera, ref Collections, _f, colorToDraw, 0.6f, _colorToDraw, thickness, _idLoadConditionView);
                }
            }
        }

        /// <summary>
        /// Visualizza gli archi del modello
        /// </summary>
        /// <param name="Collections"></param>
        private static void DrawArchs(Collections Collections)
        {
            // The filter is lazy: Count() walks the collection once and the foreach walks it
            // again, so IsVisible is evaluated twice per arch.
            var archs = Collections.Archs.Collection.Values.Cast<Arch>().
                Where(_arco => ArchOperations.IsVisible(Collections, _camera, _arco));


            if (archs.Count() == 0) return;

            Color _colorToDraw;
            Color colorToDraw = _archiSettings.Color;
            float thickness;

            foreach (Arch arch in archs)
            {
                // Unlike slabs and frames, local axes for arches do not depend on _drawTexture.
                if (_archiSettings.LocalAxes)
                    ArchOperations.DrawReferenceSystem(ref Collections, arch);

                if (arch.Selected)
                {
                    _colorToDraw = _colorSelected;
                    thickness = ThicknessBold();
                }
                else
                {
                    _colorToDraw = _colorNotSelected;
                    thickness = ThicknessFine();
                }

                switch (_archiSettings.ViewColorElement)
                {
                    case ViewColorElementEnum.byObject:
                        {
                            colorToDraw = _archiSettings.Color;
                            break;
                        }
                    case ViewColorElementEnum.byLayer:
                        {
                            colorToDraw = Collections.Layers.Get(arch.LayerKey).Color;
                            break;
                        }
                    // Both load modes give arches the unloaded color.
                    case ViewColorElementEnum.byAreaLoad:
                    case ViewColorElementEnum.byLineLoad:
                        { colorToDraw = _colorUnloadedElement; break; }
                    // The material color is read by indexing Templates with MaterialKey, with no
                    // ContainsKey check as in the other modes.
                    case ViewColorElementEnum.byMaterial:
                        {
                            colorToDraw = Collections.Templates[arch.MaterialKey].ColorXNA;
                            break;
                        }
                    // In texture mode with textures enabled, continue skips the whole arch, so
                    // nothing is drawn for it here. Without textures the settings color is used.
                    case ViewColorElementEnum.byTexture:
                        {
                            if (_drawTexture)
                                continue;
                            else
                                colorToDraw = _archiSettings.Color;
                            break;
                        }
                }

                // A selected arch keeps its mode color, passed through GetColorBodySelected with
                // 20, instead of being replaced outright as slabs and frames are.
                if (arch.Selected == true)
                    colorToDraw = GetColorBodySelected(colorToDraw, 20);


                ArchOperations.DrawInView3D(ref _dev, ref _camera, ref Collections, arch, colorToDraw, _archiSettings.Alpha, _colorToDraw, thickness);
            }
        }
    }
}
