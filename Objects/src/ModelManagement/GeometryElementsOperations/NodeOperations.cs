/*
 * Static node helpers for a structural model: creating or reusing nodes at a point, picking them
 * by distance to a point, a ray or a screen rectangle, testing visibility, drawing them, flagging
 * connected geometry as modified, and reading analysis results at a node. New nodes go through
 * GetNode, which snaps to an existing node within a tolerance, and then AddNodeInModel, which
 * inserts only keys it has not seen. Picking and drawing read shared state in ModelDrawer,
 * ModelDesigner and ModelSelector's selection collections. The result methods gather the node's
 * connected elements, load their stored states from DatabaseManager.database, and sum or average
 * the values for each state.
 */
using DBManagement;
using ExcelLibrary.Excel;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ElementStates;
using Objects.Section;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using XNALibrary.UIDeviceControl;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Holds no state of its own. Every method works either on the Collections it is given or on
    /// global objects such as ModelSelector, ModelDrawer, ModelDesigner, the Model singleton and
    /// DatabaseManager.database, so the outcome of a call depends on what those globals hold at
    /// that moment.
    /// </summary>
    public static class NodeOperations
    {
        #region AddNode288

        /// <summary>
        /// Puts the node into ModelSelector's indirect-selection node collection under the key that
        /// newKey returns. The Collections argument is not read; only the global selection is
        /// changed. Nothing here checks whether n is already present, so calling this twice for the
        /// same node stores it under each key that newKey hands out.
        /// </summary>
        public static void AddNodeInCollectionsIndirectSelected(ModelLibrary.Collections Collections, Node n)
        {
            // The lock covers both reading newKey and calling TryAdd, so other code that locks the
            // same collection object cannot get a key between the two steps. Code that skips this
            // lock gets no such guarantee.
            lock (ModelSelector.CollectionsIndirectSelected.Nodes.Collection)
            {
                int y = ModelSelector.CollectionsIndirectSelected.Nodes.newKey;
                // TryAdd returns false and leaves the collection unchanged if the key is already
                // taken; that result is ignored, so in that case the node is silently not added.
                ModelSelector.CollectionsIndirectSelected.Nodes.Collection.TryAdd(y, n);
            }
        }

        /// <summary>
        /// Returns the node to use at point. This is an existing node within ToleranceNode of the
        /// point, if there is one; otherwise a new unnamed node is made and inserted into
        /// collections. The caller always gets a node that is in the model after the call.
        /// </summary>
        public static Node AddNodeInModelAtPoint(ref ModelLibrary.Collections collections, Vector3 point)
        {
            Node n = GetNode(ref collections, point);
            // When GetNode found an existing node, its key is already in the collection, so
            // AddNodeInModel does nothing. Only a freshly built node is inserted and given a
            // layer.
            NodeOperations.AddNodeInModel(ref collections, n);
            return n;
        }

        /// <summary>
        /// Inserts n only when its key is missing from the node collection. A node whose key is
        /// already present is left exactly as it is: its layer is not reassigned and the stored
        /// instance is not replaced by n.
        /// </summary>
        public static void AddNodeInModel(ref ModelLibrary.Collections collections, Node n)
        {
            if (!collections.Nodes.Collection.ContainsKey(n.Key))
            {
                // Layer 1 is the fallback used when getLayerKey has no layer for LayerSetting.Node
                // and returns null.
                int LayerKey = 1;
                int? _LayerKey = collections.Layers.getLayerKey(LayerSetting.Node);
                if (_LayerKey != null)
                {
                    LayerKey = (int)_LayerKey;
                }
                // The layer is set before Insert, so the node already carries its layer key when
                // it enters the collection.
                n.LayerKey = LayerKey;
                collections.Nodes.Insert(n);
            }
        }

        #endregion

        #region TranslateNode291

        /// <summary>
        /// Does not move n. It puts the original node into the indirect selection and then returns
        /// the node that sits at n.Point + dx: either an existing node found within ToleranceNode,
        /// or a new node inserted at that point. For example, n at (0,0,0) with dx (2,0,0) gives a
        /// node at or near (2,0,0), while n stays at the origin.
        /// </summary>
        public static Node TranslateNode(ref ModelLibrary.Collections collections, Node n, Vector3 dx)
        {
            NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
            Vector3 position = n.Point + dx;
            // Only the local parameter n is reassigned here. The caller's node reference and its
            // Point are unchanged; the new or found node is passed back through the return value.
            n = NodeOperations.AddNodeInModelAtPoint(ref collections, position);
            return n;
        }

        #endregion

        #region GetNode297

        /// <summary>
        /// Finds a node near Point or builds one, but never inserts anything into Collections;
        /// AddNodeInModel does that. A node built here has an empty name and sits exactly at Point.
        /// </summary>
        public static Node GetNode(ref ModelLibrary.Collections Collections, Vector3 Point)
        {
            Vector3 position = Point;
            Node n = null;

            // The radius is ToleranceNode. If that tolerance is 0, CatchNodeNearAPoint replaces it
            // with ModelDesigner.R, because a zero radius means "use the default".
            if (!NodeOperations.CatchNodeNearAPoint(ref Collections, position, out n, UtilityLibrary.Matematics.Operations.ToleranceNode))
            {
                n = new Node("", position);
            }

            return n;
        }

        #endregion

        #region Catch298

        /// <summary>
        /// Searches every node in Collections for one that lies strictly closer than R to Point. A
        /// value of 0 for R, whether passed or defaulted, is replaced by ModelDesigner.R, so an
        /// exact-zero radius cannot be asked for; a negative R matches nothing.
        /// </summary>
        public static bool CatchNodeNearAPoint(ref ModelLibrary.Collections Collections, Vector3 Point, out Node Nodo, float R = 0)
        {
            Nodo = null;

            if (R == 0) R = ModelDesigner.R;

            // The PLINQ query is not ordered, so when several nodes lie within R, the one that
            // FirstOrDefault returns is not fixed and may change from run to run. If an exact
            // nearest node is needed, the distances have to be compared explicitly.
            Nodo = Collections.Nodes.Collection.Values
                   .AsParallel()
                   .Where(x => (x.GetAs<Node>().Point - Point).Length() < R)
                   .Select(x => x.GetAs<Node>())
                   .FirstOrDefault();

            return (Nodo != null);
        }

        /// <summary>
        /// A sequential version over a plain list. It returns the first node in list order that
        /// lies within R; unlike the parallel overload, the result is deterministic. Null entries
        /// are skipped, and an empty list returns false with Nodo null.
        /// </summary>
        public static bool CatchNodeNearAPoint(List<Node> nodes, Vector3 Point, out Node Nodo, float R = 0)
        {
            Nodo = null;

            if (R == 0) R = ModelDesigner.R;

            // The loop condition also checks Nodo == null, so the scan stops at the first match
            // instead of going on to later, possibly closer, nodes.
            for (int i = 0; i < nodes.Count && Nodo == null; i++)
            {
                Node node = nodes[i];
                if (node != null)
                {
                    if ((node.GetAs<Node>().Point - Point).Length() < R)
                    {
                        Nodo = node;
                    }
                }
            }

            return (Nodo != null);
        }
        #endregion

        #region Is_NodeCatched_ByRay298
        /// <summary>
        /// Find only nodes near (by a radius) a ray
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="Camera"></param>
        /// <param name="Ray"></param>
        /// <param name="R"></param>
        /// <param name="Nodo"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        public static bool CatchNodeNearARayAndAlmostNearAPoint(ModelLibrary.Collections Collections, XNALibrary.UIDeviceControl.Camera Camera, UtilityLibrary.Tipi.ViewTypeEnum ViewType, Ray Ray, float R, out Node Nodo, out float? Distance)
        {
            // Picks one visible node whose perpendicular distance from the ray's line is at most
            // R. Distance is returned as the node's signed position along the ray, not as that
            // perpendicular distance.
            bool result = false;
            Nodo = null;
            Distance = null;

            // While any result response type is shown (ResponseType other than None), node picking
            // by ray is switched off and the method returns false with Nodo and Distance null.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                return result;
            }
            // Ray is a struct passed by value, so only this local copy is normalized and the
            // caller's ray is untouched. The unit direction is needed below: it makes the dot
            // product the distance along the ray and the cross-product length the distance from
            // the line.
            Ray.Direction.Normalize();

            Distance = null;
            Vector3 Centro;
            float x;
            float? d = null;
            int k = 0;

            foreach (Node n in Collections.Nodes.Collection.Values)
            {
                if (NodeOperations.IsVisible(Camera, ViewType, n))
                {
                    #region Code

                    //Calculate the cross product of the vector with the direction of the ray:
                    Centro = Vector3.Subtract(n.Point, Ray.Position);
                    // x is the signed distance of the node along the ray from its origin; a
                    // negative x means the node lies behind the origin.
                    x = Vector3.Dot(Centro, Ray.Direction);
                    // The length of Centro × Direction is the node's distance from the infinite
                    // line of the ray. For example, with origin (0,0,0), direction (0,0,1) and a
                    // node at (0.1,0,5), x = 5 and the cross product is (0,-0.1,0), length 0.1, so
                    // the node matches when R ≥ 0.1.
                    Centro = Vector3.Cross(Centro, Ray.Direction);

                    //Calculate the length of the cross product (the distance):
                    if (Centro.Length() <= R)
                    {
                        // The first node within R is taken whatever its position along the ray.
                        // After that, a node replaces it only if it lies ahead of the origin (x >
                        // 0) and the current one lies behind the origin or farther along the ray.
                        if (!d.HasValue)
                        {
                            d = x;
                            k = n.Key;
                            result = true;
                        }
                        else if (x > 0 && (d < 0 || x < d))
                        {
                            d = x;
                            k = n.Key;
                            result = true;
                        }
                    }

                    #endregion
                }
            }
            #region Zoom
            // k is written only while result is true, so it refers to the last chosen candidate.
            if (result)
            {
                Distance = d;
                // The key is checked again before Get. If the node is no longer in the collection,
                // the method returns false, but Distance keeps the value it was given just above.
                if (Collections.Nodes.Collection.ContainsKey(k))
                {
                    Nodo = Collections.Nodes.Get(k).GetAs<Node>();
                }
                else result = false;

            }
            #endregion
            return result;
        }

        /// <summary>
        /// Tests one node against a ray using the same perpendicular-distance rule. Both arguments
        /// are passed by ref, so the Normalize call below changes the caller's ray direction to
        /// unit length. The test uses the whole line, so a node behind the ray origin can also
        /// match.
        /// </summary>
        public static bool CatchIfNodeIsNearARay(ref Ray Ray, ref Node NodoIn, float R)
        {
            bool result = false;

            Ray.Direction.Normalize();
            Vector3 Centro = Vector3.Subtract(NodoIn.Point, Ray.Position);
           
            float q = Vector3.Dot(Centro, Ray.Direction);

            Centro = Vector3.Cross(Centro, Ray.Direction);
            // Nodes exactly R away count as near, because the comparison uses <=.
            if (Centro.Length() <= R)
            {
                result = true;
            }

            return result;
        }
        #endregion

        #region IsVisible677

        /// <summary>
        /// Forwards to the other overload, using the camera's current ViewDirection.
        /// </summary>
        public static bool IsVisible(XNALibrary.UIDeviceControl.Camera _camera, UtilityLibrary.Tipi.ViewTypeEnum ViewType, Objects.Node n)
        {
            return NodeOperations.IsVisible(_camera.ViewDirection, ViewType, n);
        }

        /// <summary>
        /// A node hidden by n.Visible is never visible here. For a visible node, only the Results
        /// and Visible view types can show it; every other ViewType gives false. In 3D views those
        /// two types always show the node, while in Twin and all other views the node must also lie
        /// between the bottom and top drawing planes.
        /// </summary>
        public static bool IsVisible(ViewDirectionEnum _cameraview, UtilityLibrary.Tipi.ViewTypeEnum ViewType, Objects.Node n)
        {
            bool _isVisible = n.Visible;

            if (_isVisible)
            {
                // 3D views apply no drawing-plane clipping at all.
                if (ViewDirectionManager.Is3Dview(_cameraview))
                {
                    if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Results)
                    {
                        _isVisible = true;
                    }
                    else if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Visible)
                    {
                        _isVisible = true;
                    }
                    else _isVisible = false;
                }
                else if (_cameraview == ViewDirectionEnum.Twin)
                {
                    if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Results)
                    {
                        _isVisible = XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(n.Point);
                    }
                    else if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Visible)
                    {
                        _isVisible = XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(n.Point);
                    }
                    else _isVisible = false;
                }
                else
                {
                    if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Results)
                    {
                        _isVisible = DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(n.Point, false);
                    }
                    else if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Visible)
                    {
                        _isVisible = DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(n.Point, false);
                    }
                    else _isVisible = false;
                }
            }

            return _isVisible;
        }

        #endregion

        #region Select 2D 344

        /// <summary>
        /// Adds to the direct selection every visible, not yet selected node whose screen
        /// projection falls inside the rectangle spanned by the initial and current mouse
        /// positions. Nodes already selected are neither touched nor added a second time.
        /// </summary>
        public static void CatchNodeInRectangularSelection(Camera Camera, ModelLibrary.Collections Collections, ViewTypeEnum ViewType)
        {
            float x1 = Camera.MousePositionInitial.X;
            float y1 = Camera.MousePositionInitial.Y;
            float x2 = Camera.MousePositionCurrent.X;
            float y2 = Camera.MousePositionCurrent.Y;

            Ray ray = Camera.CameraRay;

            // Taking min and max makes the rectangle the same whichever way the mouse was dragged.
            // For example, a drag from (200,50) to (100,150) gives x in [100,200] and y in
            // [50,150].
            float minx = Math.Min(x1, x2);
            float maxx = Math.Max(x1, x2);
            float miny = Math.Min(y1, y2);
            float maxy = Math.Max(y1, y2);

            foreach (Node n in Collections.Nodes.Collection.Values)
            {
                if ((!n.Selected) && n.Visible && NodeOperations.IsVisible(Camera, ViewType, n))
                {
                    // Only the sign of t is used, so the ray direction does not need to be
                    // normalized. Nodes with t ≤ 0, at or behind the ray origin along its
                    // direction, are skipped before projection, because their projected
                    // coordinates could still fall inside the rectangle.
                    float t = Vector3.Dot(Vector3.Subtract(n.Point, ray.Position), ray.Direction);
                    if (t > 0)
                    {
                        // The projected X and Y are compared directly with the mouse coordinates,
                        // so Camera.Project and the mouse positions must use the same screen
                        // coordinate space.
                        Vector3 point = Camera.Project(n.Point);
                        if (point.X >= minx && point.X <= maxx && point.Y >= miny && point.Y <= maxy)
                        {
                            // Selected is set at the same time as the node is added, and the
                            // !n.Selected filter above then keeps later sweeps from adding this
                            // node again.
                            n.Selected = true;
                            int y = ModelSelector.CollectionsDirectSelected.Nodes.newKey;
                            ModelSelector.CollectionsDirectSelected.Nodes.Collection.TryAdd(y, n);
                        }
                    }
                }
            }
        }

        #endregion

        #region UsageNodes619

        /// <summary>
        /// The answer comes only from the node's own isConnected flag; coll is not consulted.
        /// </summary>
        public static bool IsNodeUsed(ModelLibrary.Collections coll, Node n)
        {
            return n.isConnected;
        }

        #endregion

        #region GET

        /// <summary>
        /// Returns the node result that matches the global ModelDrawer.ResponseType. Six cases read
        /// stored stress fields and four compute ratios through the node's methods. Any other
        /// response type, including None, gives 0.
        /// </summary>
        public static double GetValue(Node n)
        {
            double value = 0;
            switch (ModelDrawer.ResponseType)
            {
                #region Sollecitazioni

                case ResponseTypeEnum.NodeSigmaNtX:
                    value = n.sigmaNtX;
                    break;
                case ResponseTypeEnum.NodeSigmaNtY:
                    value = n.sigmaNtY;
                    break;

                case ResponseTypeEnum.NodeSigmaNcX:
                    value = n.sigmaNcX;
                    break;
                case ResponseTypeEnum.NodeSigmaNcY:
                    value = n.sigmaNcY;
                    break;

                case ResponseTypeEnum.NodeSigmaNtRd:
                    value = n.sigmaNtRd;
                    break;
                case ResponseTypeEnum.NodeSigmaNcRd:
                    value = n.sigmaNcRd;
                    break;

                #endregion

                #region Rapporti di sfruttamento

                case ResponseTypeEnum.NodeSigmaNtX_Ratio:
                    value = n.GetSigmaNtX_Ratio();
                    break;
                case ResponseTypeEnum.NodeSigmaNtY_Ratio:
                    value = n.GetSigmaNtY_Ratio();
                    break;

                case ResponseTypeEnum.NodeSigmaNcX_Ratio:
                    value = n.GetSigmaNcX_Ratio();
                    break;
                case ResponseTypeEnum.NodeSigmaNcY_Ratio:
                    value = n.GetSigmaNcY_Ratio();
                    break;

                #endregion
            }

            return value;
        }

        #endregion

        #region DRAW 

        /// <summary>
        /// Draws the given nodes using the normal visibility setting, without forcing them.
        /// </summary>
        public static void Draw(int[] NodeKeys)
        {
            Draw(NodeKeys, false);
        }
        /// <summary>
        /// Reads nodes from the Model singleton, not from a collection passed in. When
        /// ForceIsVisible is false and node display is off in ModelDrawer.NodeSettings, nothing is
        /// drawn. Keys missing from the node collection are skipped, and a node with Visible false
        /// is never drawn, even when forced.
        /// </summary>
        public static void Draw(int[] NodeKeys, bool ForceIsVisible)
        {
            Collections Collections = ModelLibrary.Model.GetIstance().Collections;
            if ((ForceIsVisible) || (ModelDrawer.NodeSettings.IsVisible))
            {
                Color nodeColor = ModelDrawer.ColorNodeNotSelected;
                float Size;
                // The factor scales both marker sizes. For example, a factor of 0.5 gives 8 for
                // forced or selected nodes and 4 for ordinary ones.
                float _koeff = ModelDrawer.ThicknessFine();
                for (int i = 0; i < NodeKeys.Length; i++)
                {
                    if (Collections.Nodes.Collection.ContainsKey(NodeKeys[i]))
                    {
                        Node n = Collections.Nodes.Collection[NodeKeys[i]];

                        if (n.Visible)
                        {
                            // The colour rules are checked in order. A forced draw takes
                            // precedence over selection: it colours each node by its position i in
                            // NodeKeys, so i must be a valid index into
                            // DefaultValues.ColorBrushes. Selected nodes come next in yellow, and
                            // then ordinary nodes at half size.
                            if (ForceIsVisible)
                            {
                                nodeColor = CustomConverter.ConvertStringToXNAColor(DefaultValues.ColorBrushes[i].ToString());
                                Size = 16 * _koeff;
                            }
                            else if (n.Selected)
                            {
                                nodeColor = Color.Yellow;
                                Size = 16 * _koeff;
                            }
                            else
                            {
                                Size = 8 * _koeff;
                                // Ordinary nodes take either their layer's colour or the single
                                // colour from the node settings, depending on ViewColorElement.
                                if (ModelDrawer.NodeSettings.ViewColorElement == ViewColorElementEnum.byLayer)
                                {
                                    nodeColor = Collections.Layers.Get(n.LayerKey).Color;
                                }
                                else
                                {
                                    nodeColor = ModelDrawer.NodeSettings.Color;
                                }
                            }
                            n.Draw(Size, nodeColor);
                        }
                        n = null;
                    }
                }
            }
        }

        #endregion

        #region ConsistencyModel &  Vincoli480

        /// <summary>
        /// Sets IsGeometryModified on every element, of each listed element type, that the node
        /// records as connected and that still exists in Collections. Keys with no matching element
        /// are skipped without error. The flags are only ever set to true here and never cleared,
        /// and the node itself is not flagged.
        /// </summary>
        internal static void IsGeometryModified(ModelLibrary.Collections Collections, Node node)
        {

            // Each of the following loops follows the same pattern: read a key list stored on the
            // node, check the key is present in the matching collection, fetch the element and set
            // its flag.
            foreach (int k in node.GeometryPanelConnected)
            {
                if (Collections.GeometryPanels.Collection.ContainsKey(k))
                {
                    GeometryPanel c = Collections.GeometryPanels.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.GeometryLineRestraintConnected)
            {
                if (Collections.GeometryLineRestraints.Collection.ContainsKey(k))
                {
                    GeometryLineRestraint c = Collections.GeometryLineRestraints.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.GeometryFrameConnected)
            {
                if (Collections.GeometryFrames.Collection.ContainsKey(k))
                {
                    GeometryFrame c = Collections.GeometryFrames.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.GeometrySlabConnected)
            {
                if (Collections.GeometrySlabs.Collection.ContainsKey(k))
                {
                    GeometrySlab c = Collections.GeometrySlabs.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.ArchiConnected)
            {
                if (Collections.Archs.Collection.ContainsKey(k))
                {
                    Arch c = Collections.Archs.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.BarrelVaultConnected)
            {
                if (Collections.BarrelVaults.Collection.ContainsKey(k))
                {
                    BarrelVault c = Collections.BarrelVaults.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.CrossVaultConnected)
            {
                if (Collections.CrossVaults.Collection.ContainsKey(k))
                {
                    CrossVault c = Collections.CrossVaults.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.CloisterVaultConnected)
            {
                if (Collections.CloisterVaults.Collection.ContainsKey(k))
                {
                    CloisterVault c = Collections.CloisterVaults.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.DomicalVaultConnected)
            {
                if (Collections.DomicalVaults.Collection.ContainsKey(k))
                {
                    DomicalVault c = Collections.DomicalVaults.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.SpecchioVaultConnected)
            {
                if (Collections.SpecchioVaults.Collection.ContainsKey(k))
                {
                    SpecchioVault c = Collections.SpecchioVaults.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.OpeningConnected)
            {
                if (Collections.Openings.Collection.ContainsKey(k))
                {
                    Opening c = Collections.Openings.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.DrumConnected)
            {
                if (Collections.Drums.Collection.ContainsKey(k))
                {
                    Drum c = Collections.Drums.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.DomeConnected)
            {
                if (Collections.Domes.Collection.ContainsKey(k))
                {
                    Dome c = Collections.Domes.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.QuadConnected)
            {
                if (Collections.Quads.Collection.ContainsKey(k))
                {
                    Quad c = Collections.Quads.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.VertexConnected)
            {
                if (Collections.Vertices.Collection.ContainsKey(k))
                {
                    Vertex c = Collections.Vertices.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.TrussConnected)
            {
                if (Collections.Truss.Collection.ContainsKey(k))
                {
                    Truss c = Collections.Truss.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.SolidConnected)
            {
                if (Collections.Solids.Collection.ContainsKey(k))
                {
                    Solid c = Collections.Solids.Get(k);
                    c.IsGeometryModified = true;
                }
            }
            foreach (int k in node.GeometryLineRestraintConnected)
            {
                if (Collections.GeometryLineRestraints.Collection.ContainsKey(k))
                {
                    GeometryLineRestraint c = Collections.GeometryLineRestraints.Get(k);
                    c.IsGeometryModified = true;
                }
            }

            foreach (int k in node.GeometryPointRestraintConnected)
            {
                if (Collections.GeometryPointRestraints.Collection.ContainsKey(k))
                {
                    GeometryPointRestraint c = Collections.GeometryPointRestraints.Get(k);
                    c.IsGeometryModified = true;
                }
            }

            foreach (int k in node.SurfaceRestraintConnected)
            {
                if (Collections.SurfaceRestraints.Collection.ContainsKey(k))
                {
                    SurfaceRestraint c = Collections.SurfaceRestraints.Get(k);
                    c.IsGeometryModified = true;
                }
            }
        }


        #endregion

        #region Results : sol, spos,  private void getDisplacements()

        #region Forse unificabili GetForces

        /// <summary>
        /// Sums forces at the given nodes. Entries of elements that are not Node are ignored. The
        /// forces come from every interface whose parent is a quad or vertex connected to one of
        /// the nodes, plus, added element by element, the forces of the connected trusses. The
        /// output values stays null if neither source yields anything.
        /// </summary>
        internal static void GetForces(Collections coll, List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps, Vector3? G, double[] coeff, out double[] values)
        {
            values = null;
            List<Element> listin = new List<Element>();
            List<Element> trussin = new List<Element>();

            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is Node)
                {
                    Node n = elements[i] as Node;

                    foreach (int k in n.QuadConnected)
                    {
                        if (coll.Quads.Collection.ContainsKey(k))
                        {
                            Quad q = coll.Quads.Get(k).GetAs<Quad>();
                            // An interface matches when either of its two parents is this quad,
                            // compared by both key and element type, because keys alone may repeat
                            // across element types. An interface shared by two quads of the same
                            // node is added only once.
                            List<Interface> intMur = coll.Interfaces.Collection.Values
                                                     .Cast<Interface>()
                                                     .AsParallel()
                                                     .Where(ii =>
                                                     ii.ParentElementKey1 == q.Key && ii.ParentTypeElement1 == q.TypeElem ||
                                                     ii.ParentElementKey2 == q.Key && ii.ParentTypeElement2 == q.TypeElem).ToList();
                            foreach (Interface ii in intMur)
                            {
                                // Because of the Contains check, an interface reached through
                                // several quads or nodes is summed only once. trussin below has no
                                // such check, so a truss connected to two of the given nodes is
                                // passed to TrussOperations twice.
                                if (!listin.Contains(ii)) listin.Add(ii);
                            }
                        }
                    }
                    foreach (int k in n.VertexConnected)
                    {
                        if (coll.Vertices.Collection.ContainsKey(k))
                        {
                            Vertex q = coll.Vertices.Get(k).GetAs<Vertex>();
                            List<Interface> intMur = coll.Interfaces.Collection.Values
                                                     .Cast<Interface>()
                                                     .AsParallel()
                                                     .Where(ii =>
                                                     ii.ParentElementKey1 == q.Key && ii.ParentTypeElement1 == q.TypeElem ||
                                                     ii.ParentElementKey2 == q.Key && ii.ParentTypeElement2 == q.TypeElem).ToList();
                            foreach (Interface ii in intMur)
                            {
                                if (!listin.Contains(ii)) listin.Add(ii);
                            }
                        }
                    }
                    foreach (int k in n.TrussConnected)
                    {
                        if (coll.Truss.Collection.ContainsKey(k))
                        {
                            trussin.Add(coll.Truss[k]);
                        }
                    }
                }
            }

            // This runs even when listin is empty; in that case whatever Interface.GetForces
            // returns for an empty list becomes the starting values.
            Objects.Interface.GetForces(coll, listin, an, AnalysisKey, Combination, TotalSteps, G, coeff, out values);
            if (trussin.Count > 0)
            {
                double[] val;
                ModelManagement.ComputationalElementsOperations.TrussOperations.GetForces(coll, trussin, an, AnalysisKey, Combination, TotalSteps, G, coeff, out val);
                // The truss values are added index by index up to values.Length, so the interface
                // result and the truss result must be the same length.
                if (val.Length > 0)
                {
                    if (values == null)
                    {
                        // With no interface result, a zero array of the truss length is made, so
                        // the addition below copies the truss values unchanged.
                        values = new double[val.Length];
                    }
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] += val[i];
                    }
                }
            }
        }
        #endregion

        #region Get displacement simple with NateState911
        /// <summary>
        /// Builds one number per stored state for the given nodes from the displacements of their
        /// connected quads, vertices, fibers, solids and NodeC elements. If coeff is null or sums
        /// to zero, each value is the magnitude of the summed displacement vector divided by the
        /// number of contributing elements. Otherwise each value is the coeff-weighted dot product,
        /// averaged over those elements. values stays null when no element contributes.
        /// </summary>
        internal static void GetDisplacements(Collections coll, List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps, double[] coeff, out double[] values)
        {
            values = null;
            int numero = 0;
            bool singleDisplacement = true;
            if (coeff != null)
            {
                // The mode depends only on the sum of coeff. For example, coeff (1,-1,0) sums to 0
                // and therefore also gives magnitude mode, while (0,0,1) gives the average Uz of
                // each state.
                singleDisplacement = coeff.Sum() == 0;
            }
            else
            {
                //vector with all zeroozero
                coeff = new double[3];
            }
            // The result arrays are sized by the state count of the first contributing element.
            // Later elements index them with their own j, so every contributing element must
            // return no more states than that first one.
            Vector3[] valo = null;
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is Node)
                {
                    Node n = elements[i] as Node;

                    foreach (int k in n.QuadConnected)
                    {
                        if (coll.Quads.Collection.ContainsKey(k))
                        {
                            // Status is set below on the object returned by Clone, not on the
                            // element held in coll.Quads.
                            Quad q = (Quad)coll.Quads.Collection[k].GetAs<Quad>().Clone();
                            List<Objects.ElementStates.QuadState> qmss = DatabaseManager.database.GetByCombinationParent<Objects.ElementStates.QuadState>
                                (DatabaseBase.Tables.QuadStates, AnalysisKey, Combination, q.Key).ToList();
                            if (singleDisplacement)
                            {
                                if (valo == null)
                                {
                                    valo = new Vector3[qmss.Count];
                                }
                            }
                            else
                            {
                                if (values == null)
                                {
                                    values = new double[qmss.Count];
                                }
                            }

                            for (int j = 0; j < qmss.Count; j++)
                            {
                                q.Status = qmss[j];
                                // The node's index in q.NodeKeys is passed along; Array.IndexOf
                                // gives -1 if the node key is not among the quad's node keys.
                                Vector3 v = q.DisplacementsCurrent(1, n.Point, Array.IndexOf(q.NodeKeys, n.Key), true);

                                if (singleDisplacement)
                                {
                                    // In magnitude mode the raw vectors are added first, and the
                                    // length is taken only after every element has been summed.
                                    valo[j] += v;
                                }
                                else
                                {
                                    values[j] += (v.X * coeff[0]) + (v.Y * coeff[1]) + (v.Z * coeff[2]);
                                }
                            }
                            numero++;
                        }
                    }
                    foreach (int k in n.VertexConnected)
                    {
                        if (coll.Vertices.Collection.ContainsKey(k))
                        {
                            Vertex q = (Vertex)coll.Vertices.Collection[k].GetAs<Vertex>().Clone();
                            List<Objects.ElementStates.VertexState> vertstates = DatabaseManager.database.GetByCombinationParent<Objects.ElementStates.VertexState>
                                (DatabaseBase.Tables.VertexStates, AnalysisKey, Combination, q.Key).ToList();

                            if (singleDisplacement)
                            {
                                if (valo == null)
                                {
                                    valo = new Vector3[vertstates.Count];
                                }
                            }
                            else
                            {
                                if (values == null)
                                {
                                    values = new double[vertstates.Count];
                                }
                            }

                            for (int j = 0; j < vertstates.Count; j++)
                            {
                                q.Status = vertstates[j];
                                Vector3 v = VertexOperations.DisplacementsCurrent(q, 1, n.Point, true);
                                if (singleDisplacement)
                                {
                                    valo[j] += v;
                                }
                                else
                                {
                                    values[j] += (v.X * coeff[0]) + (v.Y * coeff[1]) + (v.Z * coeff[2]);
                                }
                            }
                            numero++;
                        }
                    }
                    foreach (int k in n.FiberConnected)
                    {
                        if (coll.Fibers.Collection.ContainsKey(k))
                        {
                            Fiber q = (Fiber)coll.Fibers.Collection[k].GetAs<Fiber>().Clone();
                            // Fiber and solid states are loaded with GetByCombinationKey, while
                            // quads, vertices and NodeC use GetByCombinationParent.
                            List<Objects.ElementStates.FiberState> vertstates = DatabaseManager.database.GetByCombinationKey<Objects.ElementStates.FiberState>
                                (DatabaseBase.Tables.FiberStates, AnalysisKey, Combination, q.Key).ToList();
                            if (singleDisplacement)
                            {
                                if (valo == null)
                                {
                                    valo = new Vector3[vertstates.Count];
                                }
                            }
                            else
                            {
                                if (values == null)
                                {
                                    values = new double[vertstates.Count];
                                }
                            }

                            for (int j = 0; j < vertstates.Count; j++)
                            {
                                q.Status = vertstates[j];
                                Vector3 v = q.DisplacementsCurrent(1, n.Point, true);
                                if (singleDisplacement)
                                {
                                    valo[j] += v;
                                }
                                else
                                {
                                    values[j] += (v.X * coeff[0]) + (v.Y * coeff[1]) + (v.Z * coeff[2]);
                                }
                            }
                            numero++;
                        }
                    }
                    foreach (int k in n.SolidConnected)
                    {
                        if (coll.Solids.Collection.ContainsKey(k))
                        {
                            Solid q = (Solid)coll.Solids.Collection[k].GetAs<Solid>().Clone();
                            List<Objects.SolidState> vertstates = DatabaseManager.database.GetByCombinationKey<Objects.SolidState>
                                (DatabaseBase.Tables.SolidStates, AnalysisKey, Combination, q.Key).ToList();
                            if (singleDisplacement)
                            {
                                if (valo == null)
                                {
                                    valo = new Vector3[vertstates.Count];
                                }
                            }
                            else
                            {
                                if (values == null)
                                {
                                    values = new double[vertstates.Count];
                                }
                            }

                            for (int j = 0; j < vertstates.Count; j++)
                            {
                                q.Status = vertstates[j];
                                Vector3 v = SolidOperations.DisplacementsCurrent(q, 1, n.Point, true);
                                if (singleDisplacement)
                                {
                                    valo[j] += v;
                                }
                                else
                                {
                                    values[j] += (v.X * coeff[0]) + (v.Y * coeff[1]) + (v.Z * coeff[2]);
                                }
                            }
                            numero++;
                        }
                    }
                    foreach (int k in n.NodecConnected)
                    {
                        if (coll.NodeC.Collection.ContainsKey(k))
                        {
                            NodeC q = coll.NodeC.Collection[k].GetAs<NodeC>();
                            // A NodeC contributes, and is counted in numero, only if its in-memory
                            // Status is not null, even though the values added come from the
                            // database states.
                            if (q.Status != null)
                            {
                                List<NodeCState> vertstates = DatabaseManager.database.GetByCombinationParent<NodeCState>
                                    (DatabaseBase.Tables.NodeCStates, AnalysisKey, Combination, q.Key).ToList();

                                if (singleDisplacement)
                                {
                                    if (valo == null)
                                    {
                                        valo = new Vector3[vertstates.Count];
                                    }
                                }
                                else
                                {
                                    if (values == null)
                                    {
                                        values = new double[vertstates.Count];
                                    }
                                }

                                for (int j = 0; j < vertstates.Count; j++)
                                {
                                    if (singleDisplacement)
                                    {
                                        // For NodeC the first three entries of each state's U are
                                        // added directly as the X, Y and Z displacement, with no
                                        // interpolation at n.Point.
                                        valo[j].X += Convert.ToSingle(vertstates[j].U[0]);
                                        valo[j].Y += Convert.ToSingle(vertstates[j].U[1]);
                                        valo[j].Z += Convert.ToSingle(vertstates[j].U[2]);
                                    }
                                    else
                                    {
                                        values[j] += (vertstates[j].U[0] * coeff[0]) + (vertstates[j].U[1] * coeff[1]) + (vertstates[j].U[2] * coeff[2]);
                                    }
                                }
                                numero++;
                            }
                        }
                    }
                }
            }

            // valo is only allocated when some element contributes, and numero is incremented
            // right after, so numero is at least 1 whenever this division runs. For example, two
            // quads giving (3,0,0) and (1,0,0) sum to (4,0,0), and the value is 4 / 2 = 2.
            if (singleDisplacement)
            {
                if (valo != null)
                {
                    int length = valo.Length;
                    values = new double[length];
                    for (int i = 0; i < length; i++)
                    {
                        values[i] = valo[i].Length() / numero;
                    }
                }
            }
            else
            {
                // Dividing by a numero of 1 would change nothing, so that case is skipped.
                if (values != null && numero > 1)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] /= numero;
                    }
                }
            }
        }
        #endregion

        #region Get Displacements overlayer 747

        /// <summary>
        /// Returns one displacement vector per stored state for node n for this analysis and
        /// combination. Each vector is the sum over all connected elements, divided by the element
        /// count when more than one contributes. Each state is passed straight to
        /// DisplacementsCurrent instead of being assigned to Status. values is null when nothing
        /// contributes.
        /// </summary>
        internal static void GetDisplacements(Collections coll, Node n, int AnalysisKey, int Combination, int TotalSteps, out Vector3[] values)
        {

            values = null;
            int numero = 0;
            foreach (int k in n.QuadConnected)
            {
                if (coll.Quads.Collection.ContainsKey(k))
                {
                    Quad q = (Quad)coll.Quads.Collection[k].GetAs<Quad>().Clone();
                    List<Objects.ElementStates.QuadState> qmss = DatabaseManager.database.GetByCombinationParent<Objects.ElementStates.QuadState>
                        (DatabaseBase.Tables.QuadStates, AnalysisKey, Combination, q.Key).ToList();

                    if (values == null)
                    {
                        // As in the other overload, the first contributing element sets the array
                        // length, and every later element is indexed against it.
                        values = new Vector3[qmss.Count];
                    }

                    for (int j = 0; j < qmss.Count; j++)
                    {
                        Vector3 v = q.DisplacementsCurrent(qmss[j], 1, n.Point, Array.IndexOf(q.NodeKeys, n.Key), true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.VertexConnected)
            {
                if (coll.Vertices.Collection.ContainsKey(k))
                {
                    Vertex q = (Vertex)coll.Vertices.Collection[k].GetAs<Vertex>().Clone();
                    List<Objects.ElementStates.VertexState> vertstates = DatabaseManager.database.GetByCombinationParent<Objects.ElementStates.VertexState>
                        (DatabaseBase.Tables.VertexStates, AnalysisKey, Combination, q.Key).ToList();
                    if (values == null)
                    {
                        values = new Vector3[vertstates.Count];
                    }

                    for (int j = 0; j < vertstates.Count; j++)
                    {
                        Vector3 v = VertexOperations.DisplacementsCurrent(q, vertstates[j], 1, n.Point, true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.FiberConnected)
            {
                if (coll.Fibers.Collection.ContainsKey(k))
                {
                    Fiber q = (Fiber)coll.Fibers.Collection[k].GetAs<Fiber>().Clone();
                    List<Objects.ElementStates.FiberState> vertstates = DatabaseManager.database.GetByCombinationKey<Objects.ElementStates.FiberState>
                        (DatabaseBase.Tables.FiberStates, AnalysisKey, Combination, q.Key).ToList();
                    if (values == null)
                    {
                        values = new Vector3[vertstates.Count];
                    }

                    for (int j = 0; j < vertstates.Count; j++)
                    {
                        Vector3 v = q.DisplacementsCurrent(vertstates[j], 1, n.Point, true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.SolidConnected)
            {
                if (coll.Solids.Collection.ContainsKey(k))
                {
                    Solid q = (Solid)coll.Solids.Collection[k].GetAs<Solid>().Clone();
                    List<Objects.SolidState> vertstates = DatabaseManager.database.GetByCombinationKey<Objects.SolidState>
                        (DatabaseBase.Tables.SolidStates, AnalysisKey, Combination, q.Key).ToList();
                    if (values == null)
                    {
                        values = new Vector3[vertstates.Count];
                    }

                    for (int j = 0; j < vertstates.Count; j++)
                    {
                        Vector3 v = SolidOperations.DisplacementsCurrent(q, vertstates[j], 1, n.Point, true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.NodecConnected)
            {
                if (coll.NodeC.Collection.ContainsKey(k))
                {
                    NodeC q = coll.NodeC.Collection[k].GetAs<NodeC>();
                    // A NodeC whose in-memory Status is null is left out entirely and does not
                    // raise numero.
                    if (q.Status != null)
                    {
                        List<NodeCState> vertstates = DatabaseManager.database.GetByCombinationParent<NodeCState>
                            (DatabaseBase.Tables.NodeCStates, AnalysisKey, Combination, q.Key).ToList();

                        if (values == null)
                        {
                            values = new Vector3[vertstates.Count];
                        }

                        for (int j = 0; j < vertstates.Count; j++)
                        {
                            values[j].X += Convert.ToSingle(vertstates[j].U[0]);
                            values[j].Y += Convert.ToSingle(vertstates[j].U[1]);
                            values[j].Z += Convert.ToSingle(vertstates[j].U[2]);
                        }
                        numero++;
                    }
                }
            }


            // The averaging is applied per component through Vector3 division. For example,
            // (2,0,4) from two elements gives (1,0,2).
            if (values != null && numero > 1)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] /= numero;
                }
            }
        }

        /// <summary>
        /// The same as the overlay version, but the states are restricted to a single Step through
        /// GetByStepParent. Every element type, fibers and solids included, is queried by parent
        /// here.
        /// </summary>
        internal static void GetDisplacementsAtStep(Collections coll, Node n, int AnalysisKey, int Combination, int Step, out Vector3[] values)
        {

            values = null;
            int numero = 0;
            foreach (int k in n.QuadConnected)
            {
                if (coll.Quads.Collection.ContainsKey(k))
                {
                    Quad q = (Quad)coll.Quads.Collection[k].GetAs<Quad>().Clone();
                    List<Objects.ElementStates.QuadState> qmss = DatabaseManager.database.GetByStepParent<Objects.ElementStates.QuadState>
                        (DatabaseBase.Tables.QuadStates, AnalysisKey, Combination, Step, q.Key).ToList();

                    if (values == null)
                    {
                        values = new Vector3[qmss.Count];
                    }

                    for (int j = 0; j < qmss.Count; j++)
                    {
                        Vector3 v = q.DisplacementsCurrent(qmss[j], 1, n.Point, Array.IndexOf(q.NodeKeys, n.Key), true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.VertexConnected)
            {
                if (coll.Vertices.Collection.ContainsKey(k))
                {
                    Vertex q = (Vertex)coll.Vertices.Collection[k].GetAs<Vertex>().Clone();
                    List<Objects.ElementStates.VertexState> vertstates = DatabaseManager.database.GetByStepParent<Objects.ElementStates.VertexState>
                        (DatabaseBase.Tables.VertexStates, AnalysisKey, Combination, Step, q.Key).ToList();
                    if (values == null)
                    {
                        values = new Vector3[vertstates.Count];
                    }

                    for (int j = 0; j < vertstates.Count; j++)
                    {
                        Vector3 v = VertexOperations.DisplacementsCurrent(q, vertstates[j], 1, n.Point, true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.FiberConnected)
            {
                if (coll.Fibers.Collection.ContainsKey(k))
                {
                    Fiber q = (Fiber)coll.Fibers.Collection[k].GetAs<Fiber>().Clone();
                    List<Objects.ElementStates.FiberState> vertstates = DatabaseManager.database.GetByStepParent<Objects.ElementStates.FiberState>
                        (DatabaseBase.Tables.FiberStates, AnalysisKey, Combination, Step, q.Key).ToList();
                    if (values == null)
                    {
                        values = new Vector3[vertstates.Count];
                    }

                    for (int j = 0; j < vertstates.Count; j++)
                    {
                        Vector3 v = q.DisplacementsCurrent(vertstates[j], 1, n.Point, true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.SolidConnected)
            {
                if (coll.Solids.Collection.ContainsKey(k))
                {
                    Solid q = (Solid)coll.Solids.Collection[k].GetAs<Solid>().Clone();
                    List<Objects.SolidState> vertstates = DatabaseManager.database.GetByStepParent<Objects.SolidState>
                        (DatabaseBase.Tables.SolidStates, AnalysisKey, Combination, Step, q.Key).ToList();
                    if (values == null)
                    {
                        values = new Vector3[vertstates.Count];
                    }

                    for (int j = 0; j < vertstates.Count; j++)
                    {
                        Vector3 v = SolidOperations.DisplacementsCurrent(q, vertstates[j], 1, n.Point, true);
                        values[j].X += v.X;
                        values[j].Y += v.Y;
                        values[j].Z += v.Z;
                    }
                    numero++;
                }
            }
            foreach (int k in n.NodecConnected)
            {
                if (coll.NodeC.Collection.ContainsKey(k))
                {
                    NodeC q = coll.NodeC.Collection[k].GetAs<NodeC>();
                    if (q.Status != null)
                    {
                        List<NodeCState> vertstates = DatabaseManager.database.GetByStepParent<NodeCState>
                            (DatabaseBase.Tables.NodeCStates, AnalysisKey, Combination, Step, q.Key).ToList();

                        if (values == null)
                        {
                            values = new Vector3[vertstates.Count];
                        }

                        for (int j = 0; j < vertstates.Count; j++)
                        {
                            values[j].X += Convert.ToSingle(vertstates[j].U[0]);
                            values[j].Y += Convert.ToSingle(vertstates[j].U[1]);
                            values[j].Z += Convert.ToSingle(vertstates[j].U[2]);
                        }
                        numero++;
                    }
                }
            }


            if (values != null && numero > 1)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] /= numero;
                }
            }
        }

        /// <summary>
        /// Gives one displacement at n from the Status each connected element currently holds, with
        /// no database access. The result is the mean over the contributing elements, or
        /// Vector3.Zero when there are none.
        /// </summary>
        public static void GetDisplacements(Collections coll, Node n, out Vector3 values)
        {

            values = Vector3.Zero;
            int numero = 0;

            foreach (int k in n.QuadConnected)
            {
                if (coll.Quads.Collection.ContainsKey(k))
                {
                    Quad q = (Quad)coll.Quads.Collection[k].GetAs<Quad>().Clone();

                    // The clone's own Status is passed in, so the displacement reflects whatever
                    // state was last loaded onto the element.
                    Vector3 v = q.DisplacementsCurrent(q.Status, 1, n.Point, Array.IndexOf(q.NodeKeys, n.Key), true);
                    values.X += v.X;
                    values.Y += v.Y;
                    values.Z += v.Z;
                    numero++;
                }
            }
            foreach (int k in n.VertexConnected)
            {
                if (coll.Vertices.Collection.ContainsKey(k))
                {
                    Vertex q = (Vertex)coll.Vertices.Collection[k].GetAs<Vertex>().Clone();

                    Vector3 v = VertexOperations.DisplacementsCurrent(q, q.Status, 1, n.Point, true);
                    values.X += v.X;
                    values.Y += v.Y;
                    values.Z += v.Z;
                    numero++;
                }
            }
            foreach (int k in n.FiberConnected)
            {
                if (coll.Fibers.Collection.ContainsKey(k))
                {
                    Fiber q = (Fiber)coll.Fibers.Collection[k].GetAs<Fiber>().Clone();

                    Vector3 v = q.DisplacementsCurrent(q.Status, 1, n.Point, true);
                    values.X += v.X;
                    values.Y += v.Y;
                    values.Z += v.Z;
                    numero++;
                }
            }

            foreach (int k in n.SolidConnected)
            {
                if (coll.Solids.Collection.ContainsKey(k))
                {
                    Solid q = (Solid)coll.Solids.Collection[k].GetAs<Solid>().Clone();

                    Vector3 v = SolidOperations.DisplacementsCurrent(q, q.Status, 1, n.Point, true);
                    values.X += v.X;
                    values.Y += v.Y;
                    values.Z += v.Z;
                    numero++;
                }
            }
            
            foreach (int k in n.NodecConnected)
            {
                if (coll.NodeC.Collection.ContainsKey(k))
                {
                    NodeC q = coll.NodeC.Collection[k].GetAs<NodeC>();

                    // NodeC contributes its first three U entries only when its Status is set;
                    // otherwise it is not counted.
                    if (q.Status != null)
                    {
                        values.X += Convert.ToSingle(q.Status.U[0]);
                        values.Y += Convert.ToSingle(q.Status.U[1]);
                        values.Z += Convert.ToSingle(q.Status.U[2]);
                        numero++;
                    }
                }
            }



            // Integer numero converts to float for the division. For example, a sum of (3,3,0)
            // over 3 elements gives (1,1,0).
            if (numero > 1)
            {
                values = values / numero;
            }
        }
        #endregion

        #region Get Visible Displacements - item 298

        /// <summary>
        /// Unit row for the displacement sheet. The two leading unitless entries sit above the
        /// Analysis and Node columns, and three length symbols sit above Ux, Uy and Uz, so the
        /// order must stay in step with GetExcelHeadersDispl.
        /// </summary>
        public static List<Object> GetExcelHeadersDimensionDispl()
        {
            string _U = UtilityLibrary.Units.UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len);

            List<Object> list = new List<Object>() 
        { UtilityLibrary.DefaultValues.Unitless, UtilityLibrary.DefaultValues.Unitless,_U,_U,_U};
            return list;
        }

        /// <summary>
        /// Column titles in the same order as the units list and the value rows.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersDispl()
        {
            List<ExcelHeader> list = new List<ExcelHeader>() 
                    {new ExcelHeader("Analysis"),
                     new ExcelHeader("Node"),
                     new ExcelHeader("Ux"),
                     new ExcelHeader("Uy"),
                     new ExcelHeader("Uz")};
            return list;
        }
        /// <summary>
        /// Builds one spreadsheet row for node n. The Analysis argument is only written as a label;
        /// the displacements come from the elements' current Status through the Vector3 overload,
        /// not from a database query for that analysis.
        /// </summary>
        public static List<Object> GetExcelValuesDispl(Collections coll, string Analysis, Node n)
        {
            Vector3 u;
            // Each component is converted from base length units into the default unit set, so the
            // numbers match the symbol written in the unit row.
            GetDisplacements(coll, n, out u);
            List<Object> list = new List<Object>()
            {Analysis,
            n.Name,
            UnitsManagement.UnitSetDefault.ConvertFromBase(u.X, DimensionalFigureEnum.Len),
            UnitsManagement.UnitSetDefault.ConvertFromBase(u.Y, DimensionalFigureEnum.Len),
            UnitsManagement.UnitSetDefault.ConvertFromBase(u.Z, DimensionalFigureEnum.Len),};

            return list;
        }

        #endregion

        #endregion

        #region Tolerances

        /// <summary>
        /// Returns node positions in the same order as nodeKeys, so arr[i] belongs to nodeKeys[i];
        /// an empty key array gives an empty result.
        /// </summary>
        internal static Vector3[] getVector3(Collections Collections, int[] nodeKeys)
        {
            Vector3[] arr = new Vector3[nodeKeys.Length];

            for (int i = 0; i < nodeKeys.Length; i++)
            {
                arr[i] = Collections.Nodes.Get(nodeKeys[i]).GetAs<Node>().Point;
            }


            return arr;
        }

        #endregion

    }
}
