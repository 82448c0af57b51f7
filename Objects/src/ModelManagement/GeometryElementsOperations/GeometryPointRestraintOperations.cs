/*
 * Manages point restraints in the model. Deleting one first removes its computational Restraint
 * and detaches it from nodes and NodeCs, then removes the point restraint itself. Picking by ray
 * goes through IsVisible, then a bounding-sphere prefilter in RayIntersect, then a test against
 * the six faces of the Restraint's box. Other operations cover rectangular selection, drawing,
 * copying with translated nodes, insertion with a one-per-node check, snap search and group
 * assignment. State is shared through the layer setting in ModelDrawer, the selection collections
 * in ModelSelector and, for face picking, the global Model instance.
 */
using EventLoggerAndDebug;
using XNALibrary.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary;
using ModelLibrary;
using ModelElement = Objects.Element;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Objects.Others;
using UtilityLibrary.Tipi;
using System.Collections.Generic;
using Objects;
using XNALibrary.UIDeviceControl;
using System;
using Objects.ComputationalElements;
using System.Windows;
using Objects.Object;
using ModelManagement.ComputationalElementsOperations;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Every method takes the Collections to work on as an argument, except
    /// RayIntersectLateralSurfaces, which reads the Restraint from ModelLibrary.Model.GetIstance().
    /// </summary>
    public static class GeometryPointRestraintOperations
    {
        /// <summary>
        /// Elimination del GeometryPointRestraint e dei suoi dipendenti
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="_obj"></param>
        public static void Delete(Collections collections, GeometryPointRestraint _obj)
        {
            // If the key is not in the collection nothing happens at all, so the Restraint and the
            // node are left untouched too.
            if (collections.GeometryPointRestraints.Collection.ContainsKey(_obj.Key))
            {
                //Eliminazioni elementi dipendenti da _obj

                DeleteComputationalElements(collections, _obj);

                // The node that carried the restraint is placed among the indirectly selected
                // elements before the restraint disappears.
                if (collections.Nodes.Collection.ContainsKey(_obj.NodeKey))
                {
                    var myNode = collections.Nodes.Get(_obj.NodeKey).GetAs<Node>();
                    GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, myNode);
                }

                //Eliminazione effettiva
                collections.GeometryPointRestraints.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Removes the Restraint that RestraintKey points to. Each existing node in its NodeKeys is
        /// put in the indirect selection. Each existing NodeC in its NodeCKeys loses the slave
        /// entries for this Restraint and is then handed to NodeCOperations. A missing Restraint
        /// makes the whole method a no-op.
        /// </summary>
        internal static void DeleteComputationalElements(Collections _collections, GeometryPointRestraint _obj)
        {
            if (_collections.Restraints.Collection.ContainsKey(_obj.RestraintKey))
            {
                var myRestraint = _collections.Restraints.Get(_obj.RestraintKey).GetAs<Restraint>();

                foreach (var key in myRestraint.NodeKeys)
                {
                    if (_collections.Nodes.Collection.ContainsKey(key))
                    {
                        var myNode = _collections.Nodes.Get(key).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(_collections, myNode);
                    }
                }

                foreach (var key in myRestraint.NodeCKeys)
                {
                    if (_collections.NodeC.Collection.ContainsKey(key))
                    {
                        var myNodeC = (_collections.NodeC.Get(key)).GetAs<NodeC>();

                        // The loop runs backwards so that RemoveAt does not shift entries that are
                        // still to be visited. Going forwards, the entry right after each removed
                        // one would be skipped.
                        for (var i = myNodeC.SlaveElements.Count - 1; i >= 0; i--)
                        {
                            var myslaveElement = myNodeC.SlaveElements[i];
                            // An entry matches only when both key and element type match, so an
                            // entry with the same key number but another TypeElem is kept.
                            if (myslaveElement.Key == myRestraint.Key && myslaveElement.Value == myRestraint.TypeElem)
                            {
                                myNodeC.SlaveElements.RemoveAt(i);

                            }
                        }
                        //Per fare ridisegnare i MasterNodeCs dipendenti
                        ComputationalElementsOperations.NodeCOperations.
                            AddNodeCInCollectionsIndirectSelected(_collections, myNodeC,myRestraint.TypeElem);

                    }
                }

                // The Restraint is removed last, after its NodeKeys and NodeCKeys lists have been
                // read.
                _collections.Restraints.RemoveByKey(_obj.RestraintKey);
            }
        }

        #region Catch and Find published methods
        /// <summary>
        /// Cerca il GeometryPointRestraint più vicino all'asse di proiezione nelle Collections.
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="_camera"></param>
        /// <param name="Ray"></param>
        /// <param name="gr"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out GeometryPointRestraint gr, out float? Distance)
        {
            bool res = false;
            gr = null;
            Distance = null;

            // When the whole layer is hidden, the method returns false with gr and Distance both
            // null.
            if (!ModelDrawer.GeometryPointRestraintSettings.IsVisible)
            {
                return res;
            }

            // Ray is a value-type parameter, so this normalizes only the local copy that is passed
            // on to the intersection tests. The caller's ray is unchanged.
            Ray.Direction.Normalize();

            float? mindist;
            mindist = null;

            float? dist;
            dist = null;

            // This default of 0 is never used, because res and key are set together on the first
            // hit.
            int key = 0;

            foreach (var gp in Collections.GeometryPointRestraints.Collection.Values)
            {
                if (IsVisible(Collections, _camera, gp))
                {
                    if (RayIntersect(Collections, gp, Ray, out dist))
                    {
                        res = true;
                        // The nearest hit is kept. The first hit always sets mindist, and a later
                        // hit replaces it only when strictly closer. With hits at 12.5, 8 and 8,
                        // the second one wins and ties keep the earlier element.
                        if (mindist != null && !(dist < mindist))
                        {
                            continue;
                        }
                        mindist = dist;
                        key = gp.Key;
                    }
                }
            }

            if (res)
            {
                // The element is looked up again by the key of the nearest hit rather than keeping
                // a reference during the loop.
                gr = Collections.GeometryPointRestraints.Get(key).GetAs<GeometryPointRestraint>();
                Distance = mindist;
            }

            return res;
        }
        #endregion

        #region Ray intersection methods
        /// <summary>
        /// A cheap sphere test comes first, and the exact face test runs only when the ray meets
        /// the sphere. The radius is (3·H/2)·1.2 = 1.8·H, so H = 10 gives L = 30 and a radius of
        /// 18.
        /// </summary>
        private static bool RayIntersect(Collections Collections, GeometryPointRestraint gr, Ray ray, out float? Distance)
        {
            bool Found = false;
            Distance = null;
            Vector3 p;
            p = Vector3.Zero;

            p = Collections.Nodes.Collection[gr.NodeKey].GetAs<Node>().Point;

            float L = gr.H * 3.0f;


            Vector3 Point = p;
            float Radius = (L / 2.0f) * 1.2f;

            BoundingSphere Sphere = new BoundingSphere(Point, Radius);

            // Meeting the sphere only makes a hit possible. The result still depends on the ray
            // crossing one of the restraint's box faces.
            if (Sphere.Intersects(ray) != null)
            {
                // Il raggio del laser >probabilmente< interseca
                if (RayIntersectLateralSurfaces(ray, gr, ref p, L, ref Distance))
                {
                    Found = true;
                }
            }

            return Found;
        }

        private static bool RayIntersectLateralSurfaces(Ray ray, GeometryPointRestraint gr,
                                                        ref Vector3 Point, float Length,
                                                        ref float? Distance)
        {
            // The Restraint is looked up in the global model instance, not in the Collections that
            // the caller passed, and a missing key means no hit.
            if (!ModelLibrary.Model.GetIstance().Collections.Restraints.ContainsKey(gr.RestraintKey))
                return false;

            Vector3[] obb;

            // The eight vertices form the box. Faces 0-1-2-3 and 7-6-5-4 are opposite each other,
            // and the other four faces join them edge to edge.
            ModelLibrary.Model.GetIstance().Collections.Restraints[gr.RestraintKey].GetAs<Restraint>().
                                GetVerticesPointRestraint(out obb);

            Vector3 V0 = obb[0];
            Vector3 V1 = obb[1];
            Vector3 V2 = obb[2];
            Vector3 V3 = obb[3];
            Vector3 V4 = obb[4];
            Vector3 V5 = obb[5];
            Vector3 V6 = obb[6];
            Vector3 V7 = obb[7];

            // The faces are tested in a fixed order, and the method returns on the first one
            // crossed. Distance is therefore whatever that face's test wrote, even if a face
            // tested later would be closer.
            if (PickingEngine.RayIntersectsPatch(ref ray, ref V0, ref V1, ref V2, ref V3, ref Distance))
            {
                return true;
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref V7, ref V6, ref V5, ref V4, ref Distance))
            {
                return true;
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref V4, ref V5, ref V1, ref V0, ref Distance))
            {
                return true;
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref V5, ref V6, ref V2, ref V1, ref Distance))
            {
                return true;
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref V6, ref V7, ref V3, ref V2, ref Distance))
            {
                return true;
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref V7, ref V4, ref V0, ref V3, ref Distance))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region IsVisible

        /// <summary>
        /// Forwards to the overload below using the camera's current view direction.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera _camera, GeometryPointRestraint gpr)
        {
            return IsVisible(Collections, _camera.ViewDirection, gpr);
        }
        /// <summary>
        /// Ritorna true se è visibile secondo le logiche del programma 
        /// (tutte le viste, 
        /// e se in 2D ritorna true se il nodo di gpr è compreso dai piani di disegno).
        /// Ritorna sempre false se GeometryPointRestraintSettings.IsVisible=false.
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="ViewDirection"></param>
        /// <param name="gpr"></param>
        /// <returns></returns>
        public static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, GeometryPointRestraint gpr)
        {
            bool res;
            // The element must pass both the global layer switch and its own Visible flag.
            res = ModelDrawer.GeometryPointRestraintSettings.IsVisible && gpr.Visible;

            if (res)
            {
                if (Collections.Nodes.Collection.ContainsKey(gpr.NodeKey))
                {
                    var p = Collections.Nodes.Collection[gpr.NodeKey].Point;

                    // In the In_Plane view, the third argument of the plane test is false when the
                    // top and bottom drawing planes coincide and true otherwise. Other non-3D
                    // views always pass false, false, and 3D views keep res as true.
                    if (ViewDirection == ViewDirectionEnum.In_Plane)
                    {
                        if (DrawingPlane.TopPlane == DrawingPlane.BottomPlane)
                        {  // In questo caso gli elementi vengono disegnati all'elevazione dell'elemento da disegnare
                            res = DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(p, false, false);
                            // se res = true disegno l'elemento altrimenti non lo disegno
                        }
                        else
                        {
                            res = DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(p, false, true);
                        }
                    }
                    else if (!ViewDirectionManager.Is3Dview(ViewDirection)) //Plano
                    {
                        res = DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(p, false, false);
                    }
                }
                else
                {
                    // A point restraint whose node no longer exists is treated as invisible.
                    res = false;
                }
            }

            return res;
        }
        #endregion

        #region CatchSame and AddInCollection and Select and Delete and Translate and Rotate

        /// <summary>
        /// Two point restraints count as the same when they share a NodeKey, so a node can hold at
        /// most one. An element that is already in the collection matches itself.
        /// </summary>
        public static bool CatchSame(Collections Collections, GeometryPointRestraint gpr)
        {
            if (Collections.GeometryPointRestraints.Count == 0) return false;

            foreach (var g in Collections.GeometryPointRestraints.Collection.Values)
            {
                if (g.NodeKey == gpr.NodeKey)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects every point restraint whose node projects inside the screen rectangle. Found is
        /// true when at least one was added. Only node positions in front of the camera are
        /// projected.
        /// </summary>
        public static bool CatchInRectangularSelection(Camera Camera, bool IntersectMode,
                                                       float Xmin, float Xmax, float Ymin, float Ymax,
                                                       Collections Collections, Ray Ray,
                                                       out ConcurrentBag<ModelElement> GeometryPointRestraints)
        {
            Vector3 point;
            bool found, selectable;
            found = false;

            var myGPRs = new ConcurrentBag<ModelElement>();
            point = new Vector3();
            Ray CameraRay;
            CameraRay = Camera.CameraRay;


            // With MaxDegreeOfParallelism set to 1, the loop bodies run one at a time, so the
            // captured locals point, selectable and found are never written concurrently.
            Parallel.ForEach(Collections.GeometryPointRestraints.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = 1 }, delegate (GeometryPointRestraint _obj, ParallelLoopState loopState)
            {
                var gr = _obj;
                point = Collections.Nodes.Get(gr.NodeKey).Point;

                // A positive dot product keeps only points in front of the camera position along
                // its direction. Points behind or level with the camera are never projected.
                if (Vector3.Dot(point - CameraRay.Position, CameraRay.Direction) > 0)
                {
                    Vector3 sPoint = Camera.Project(point);

                    // The bounds are inclusive, so a projection at (100, 50) is selected by Xmin =
                    // 100, Xmax = 200, Ymin = 0, Ymax = 50.
                    selectable = sPoint.X >= Xmin && sPoint.X <= Xmax && sPoint.Y >= Ymin && sPoint.Y <= Ymax;

                    if (selectable)
                    {
                        found = true;
                        myGPRs.Add(gr);
                    }
                }

            });

            GeometryPointRestraints = myGPRs;
            return found;
        }

        /// <summary>
        /// Disegna gr leggendo anche il Restraint associato
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="Camera"></param>
        /// <param name="gr"></param>
        /// <param name="BodyColor"></param>
        /// <param name="BorderColor"></param>
        /// <param name="ThicknessBorder"></param>
        public static void Draw(ref GraphicsDevice dev, ref Camera Camera, Collections Collections, GeometryPointRestraint gr, Color BodyColor, float Alpha, Color BorderColor, float ThicknessBorder)
        {
            // The Restraint draws itself when it exists. Otherwise a fallback box is drawn around
            // the node.
            if (Collections.Restraints.Collection.ContainsKey(gr.RestraintKey))
            {
                Collections.Restraints.Get(gr.RestraintKey).GetAs<Restraint>().Draw(BodyColor, BorderColor, ThicknessBorder, Alpha);
            }
            else
            {
                //disegno default
                var L = 25;

                // The fallback box spans 50 by 50 in X and Y, centred on the node, and runs from
                // the node's Z down 25 units. Each of its six faces is outlined with Polyline and
                // then filled with Patch.
                Vector3 p = Collections.Nodes.Collection[gr.NodeKey].GetAs<Node>().Point;
                Vector3 p1 = p + new Vector3(-L, -L, 0);
                Vector3 p2 = p + new Vector3(L, -L, 0);
                Vector3 p3 = p + new Vector3(L, L, 0);
                Vector3 p4 = p + new Vector3(-L, L, 0);

                Vector3 p5 = p + new Vector3(-L, -L, -L);
                Vector3 p6 = p + new Vector3(L, -L, -L);
                Vector3 p7 = p + new Vector3(L, L, -L);
                Vector3 p8 = p + new Vector3(-L, L, -L);

                Vector3[] _v = new Vector3[4] { p1, p2, p3, p4 };
                Polyline.Draw(ref _v, true, BorderColor, ThicknessBorder);
                Patch.Draw(ref _v, BodyColor, 1, true);

                _v = null;
                _v = new Vector3[4] { p8, p7, p6, p5 };
                Polyline.Draw(ref _v, true, BorderColor, ThicknessBorder);
                Patch.Draw(ref _v, BodyColor, 1, true);

                _v = null;
                _v = new Vector3[4] { p5, p6, p2, p1 };
                Polyline.Draw(ref _v, true, BorderColor, ThicknessBorder);
                Patch.Draw(ref _v, BodyColor, 1, true);

                _v = null;
                _v = new Vector3[4] { p6, p7, p3, p2 };
                Polyline.Draw(ref _v, true, BorderColor, ThicknessBorder);
                Patch.Draw(ref _v, BodyColor, 1, true);

                _v = null;
                _v = new Vector3[4] { p7, p8, p4, p3 };
                Polyline.Draw(ref _v, true, BorderColor, ThicknessBorder);
                Patch.Draw(ref _v, BodyColor, 1, true);

                _v = null;
                _v = new Vector3[4] { p8, p5, p1, p4 };
                Polyline.Draw(ref _v, true, BorderColor, ThicknessBorder);
                Patch.Draw(ref _v, BodyColor, 1, true);

                _v = null;
            }
        }

        /// <summary>
        /// Copies each directly selected point restraint, shifted by dx. The clone is unselected,
        /// flagged as geometrically modified, given no name, and has its reference origin moved.
        /// Its node comes from NodeOperations.TranslateNode, and its NodeKey is set to the key of
        /// the node that call returns.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            Node node;
            bool res = false;

            foreach (var gr in ModelSelector.CollectionsDirectSelected.GeometryPointRestraints.Collection.Values)
            {
                // Copia del GeometryPointRestraint
                var gr1 = gr.Clone<GeometryPointRestraint>();
                gr1.Selected = false;
                gr1.IsGeometryModified = true;
                gr1.Name = null;
                gr1.ReferenceSystem.Origin = gr1.ReferenceSystem.Origin + dx;

                // Per GeometryPointRestraint la copia e sempre fatta, con l'assegnazione del NodeKey relativo al Node traslato
                // Node
                node = collections.Nodes.Get(gr.NodeKey).GetAs<Node>();

                node = NodeOperations.TranslateNode(ref collections, node, dx);
                // Assegnazione delle chiavi al Node
                gr1.NodeKey = node.Key;



                // Inserzione gr1
                res = AddInCollection(ref collections, gr1);
                // AddInCollection returns true when it rejects a duplicate. The copy loop stops at
                // the first rejection, and DoCopy then returns true.
                if (res)
                    break;
            }


            return res;
        }

        /// <summary>
        /// The return value is true when glr was rejected as coincident, after a message and
        /// clearing the indirect selection. It is false when glr was inserted, added to the
        /// indirect selection and registered in its group objects.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, GeometryPointRestraint glr)
        {
            if (CatchSame(collections, glr))
            {
                MessageBoxWindow.Show("GeometryPointRestraint is coincident with another existing GeometryPointRestraint!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }


            //Inserisco glr nella collezione
            collections.GeometryPointRestraints.Insert(glr);

            // The indirect-selection collection gets its own fresh key from newKey, independent of
            // glr.Key. TryAdd leaves that collection unchanged if the key is already taken.
            int k = ModelSelector.CollectionsIndirectSelected.GeometryPointRestraints.newKey;
            ModelSelector.CollectionsIndirectSelected.GeometryPointRestraints.Collection.TryAdd(k, glr);

            GroupObjectOperations.AddInGroupObjects(collections, glr.KeyGroupObjects, glr.Key, glr.TypeElem);

            return false;
        }
        #endregion

        #region SnapPoint
        /// <summary>
        /// Returns false at once when the layer is hidden. Otherwise it stops at the first point
        /// restraint whose node yields a snap.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection,
                                Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, ModeOfUseEnum ModeOfUse)
        {
            if (!ModelDrawer.GeometryPointRestraintSettings.IsVisible)
            {
                return false;
            }

            foreach (var GPR in collections.GeometryPointRestraints.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, GPR, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, ModeOfUse))
                    return true;
            }

            return false;
        }


        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection,
                                Collections collections, GeometryPointRestraint g, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane,
                                ModeOfUseEnum ModeOfUse)
        {
            bool res = false;

            // IsVisible returns false when the node is missing, so past this point the node lookup
            // below finds the node.
            if (!IsVisible(collections, ViewDirection, g))
            {
                return res;
            }


            // The only snap candidate is the node position, passed as a one-element array.
            Vector3[] points = new Vector3[1];

            if (collections.Nodes.Collection.ContainsKey(g.NodeKey))
            {
                points[0] = collections.Nodes.Get(g.NodeKey).GetAs<Node>().Point;
            }

            res = ModelSnapOperations.FindSnap(ref found, points,
                    ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true);


            points = null;


            return res;
        }

        /// <summary>
        /// The group key is written to both the point restraint and its Restraint so the two stay
        /// in the same group. The Restraint is reached by indexing with RestraintKey directly,
        /// without a presence check.
        /// </summary>
        internal static void SetGroupKey(GroupObjects gr, Collections Collections, GeometryPointRestraint geometryPointRestraint)
        {

            geometryPointRestraint.KeyGroupObjects = gr.Key;
            Collections.Restraints.Collection[geometryPointRestraint.RestraintKey].KeyGroupObjects = gr.Key;
        }
        #endregion
    }   //Fine della classe
}
