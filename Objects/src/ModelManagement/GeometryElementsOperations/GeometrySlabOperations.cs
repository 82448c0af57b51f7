/*
 * Static helpers for quadrilateral GeometrySlab elements. They pick slabs from a mouse rectangle
 * or a ray, test visibility against the drawing planes, and draw slabs, their area loads and
 * displacements. They also build each slab's local frame and centroid when it is added, delete and
 * copy slabs, and produce rows for spreadsheet export. A slab is handled through its node keys,
 * and most methods index the first four and resolve them through Collections.Nodes to get 3D
 * points, so those keys must exist for nearly every path. Selection and drawing read global
 * display settings from ModelDrawer. Adding runs CatchSame, then SetGeometry, then insertion;
 * deleting removes the computational slabs and links before the slab itself.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Class containing methods for GeometrySlab operations
    /// </summary>
    public static class GeometrySlabOperations
    {

        #region Selection

        /// <summary>
        /// Check in a rectangular selection
        /// </summary>
        /// <param name="Camera">Camera</param>
        /// <param name="Collections">Model collections</param>
        /// <param name="Ray">Ray for the model representation</param>
        /// <param name="GeometrySlabs">Output GeometrySlabs</param>
        /// <returns>True, if the GeometrySlabs is found, false otherwise</returns>
        public static bool CatchInRectangularSelection(ref XNALibrary.UIDeviceControl.Camera Camera, ModelLibrary.Collections Collections, Microsoft.Xna.Framework.Ray Ray, out ConcurrentBag<Objects.Element> GeometrySlabs)
        {
            // Found only becomes true when at least one slab passes the test. The output bag is
            // created up front, so callers always get a bag, possibly empty, and never null.
            bool Found = false;
            GeometrySlabs = new ConcurrentBag<Objects.Element>();
            // The rectangle is taken in screen space from two camera values: the mouse position
            // when the drag started and the current mouse position.
            float XP1 = Camera.MousePositionInitial.X;
            float YP1 = Camera.MousePositionInitial.Y;
            float XP2 = Camera.MousePositionCurrent.X;
            float YP2 = Camera.MousePositionCurrent.Y;
            // just to know which point of the rectangle to select first
            bool reverse = (XP1 > XP2) ? true : false;
            // Min and Max give the same rectangle whichever way the drag went. For example, a
            // start at (200, 50) and a current point at (80, 120) give XMin 80, XMax 200, YMin 50,
            // YMax 120. The drag direction itself survives only in the reverse flag computed
            // above.
            float XMin = Math.Min(XP1, XP2);
            float XMax = Math.Max(XP1, XP2);
            float YMin = Math.Min(YP1, YP2);
            float YMax = Math.Max(YP1, YP2);
            List<Microsoft.Xna.Framework.Vector2> VertListNodeProjected = new List<Microsoft.Xna.Framework.Vector2>();
            List<Microsoft.Xna.Framework.Vector2> rectangleSelection = new List<Microsoft.Xna.Framework.Vector2>();
            // The four corners are listed as a closed loop: (XMin,YMax), (XMax,YMax), (XMax,YMin),
            // (XMin,YMin). This list is the shape handed to IntersectionTestForGUI together with
            // each projected slab.
            rectangleSelection.Add(new Microsoft.Xna.Framework.Vector2(XMin, YMax));
            rectangleSelection.Add(new Microsoft.Xna.Framework.Vector2(XMax, YMax));
            rectangleSelection.Add(new Microsoft.Xna.Framework.Vector2(XMax, YMin));
            rectangleSelection.Add(new Microsoft.Xna.Framework.Vector2(XMin, YMin));
            // Only the first four node keys of each slab are projected, so every slab in the
            // collection needs at least four keys.
            int NumVert = 4;

            // All slabs in the collection are tested here, with no visibility filter, so hidden
            // slabs can also end up in the output bag.
            foreach (Objects.GeometrySlab q in Collections.GeometrySlabs.Collection.Values)
            {
                for (int j = 0; j < NumVert; j++)
                {
                    // Camera.Project2 turns each node's 3D point into a screen-space point that
                    // can be compared with the rectangle. Each node key is looked up directly with
                    // Nodes.Get.
                    VertListNodeProjected.Add(Camera.Project2(Collections.Nodes.Get(q.NodeKeys[j]).Point));
                }
                // The drag direction flag goes to the intersection routine along with the
                // rectangle and the projected quadrilateral; how it changes the test is decided
                // inside IntersectionTestForGUI.
                bool intersects = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(reverse, rectangleSelection, VertListNodeProjected);
                if (intersects == true)
                {
                    Found = true;
                    GeometrySlabs.Add(q);
                }
                // One projected-point list is reused for every slab, so clearing it here keeps one
                // slab's four points from being tested with the next slab's.
                VertListNodeProjected.Clear();
            }
           
            rectangleSelection = null;
            VertListNodeProjected = null;
            // The returned flag is true exactly when the bag received at least one slab.
            return Found;
        }

        /// <summary>
        /// Check whether there is a GeometrySlab near the cursor position and the ray (physical representation)
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="_viewdiretion">View direction</param>
        /// <param name="ViewType">View type</param>
        /// <param name="ray">Ray for the model representation (true 3d model representation)</param>       
        /// <param name="GeometrySlab">The GeometrySlab found</param>
        /// <param name="Distance">Distance between mouse position and GeometrySlab intersection</param>
        /// <returns>True, if the GeometrySlab can be selected, false otherwise</returns>
        public static bool CatchNearRayIntersected(ModelLibrary.Collections Collections, UtilityLibrary.Tipi.ViewDirectionEnum _viewdiretion, UtilityLibrary.Tipi.ViewTypeEnum ViewType, Microsoft.Xna.Framework.Ray ray, bool NotGenerated, out Objects.GeometrySlab GeometrySlab, out float? Distance)
        {
            // A nearest-hit search: each visible slab hit by the ray reports a distance, and the
            // slab with the smallest distance wins.
            float? DistanceCurrent;
            float? MinDistance;
            bool found = false;
            GeometrySlab = null;
            Distance = null;

            // When the whole GeometrySlab layer is hidden, the method returns false with both
            // outputs null and does no geometry work.
            if (!ModelDrawer.GeometrySlabSettings.IsVisible) return found;

            // Ray is a struct passed by value and Direction is a field, so this normalizes only
            // the local copy. Every slab is then tested against the same unit-length ray, so their
            // distances are comparable.
            ray.Direction.Normalize();
            MinDistance = null;
            DistanceCurrent = null;
            // myKey holds the key of the closest slab found so far. Its starting value of 0 means
            // nothing, which is why the key is checked with ContainsKey before it is used after
            // the loop.
            int myKey = 0;
            bool checkIfNotGenerated = true;
            // With MaxDegreeOfParallelism set to 1, the loop runs one body at a time. The captured
            // variables found, MinDistance, DistanceCurrent and myKey are therefore never updated
            // concurrently.
            ParallelLoopResult result = Parallel.ForEach(Collections.GeometrySlabs.Collection.Values, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                Objects.GeometrySlab q = _obj;

                // checkIfNotGenerated is set true above and never changed, so only visibility
                // gates the ray test. Hidden slabs are skipped before the more costly
                // intersection.
                if (IsVisible(Collections, _viewdiretion, ViewType, q) && checkIfNotGenerated)
                {
                    // The current extruded and shrink display settings decide which shape is
                    // tested, so a pick matches the shape the user sees on screen.
                    if (IsRayIntersect(Collections, q, ray, ModelDrawer.GeometrySlabSettings.IsExtruded, ModelDrawer.GeometrySlabSettings.IsShrink, out DistanceCurrent))
                    {
                        found = true;
                        // The smaller distance wins. Hits at 12.5 and then 8.0 leave MinDistance
                        // at 8.0 with the second slab's key, and a later hit at 9.0 changes
                        // nothing. On a tie the slab met first keeps the place.
                        if (!MinDistance.HasValue || DistanceCurrent < MinDistance)
                        {
                            MinDistance = DistanceCurrent;
                            myKey = q.Key;
                        }
                    }
                }
            });

            if (found)
            {
                // The winner is fetched back by key and cast to GeometrySlab. Distance is filled
                // only when that lookup succeeds, so a true result can come with a null
                // GeometrySlab if the key is not in the collection.
                if (Collections.GeometrySlabs.Collection.ContainsKey(myKey))
                {
                    GeometrySlab = Collections.GeometrySlabs.Get(myKey).GetAs<Objects.GeometrySlab>();
                    Distance = MinDistance;
                }
            }
            return found;
        }

        /// <summary>
        /// Check whether there is a GeometrySlab near the cursor position and the ray (physical representation)
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="_viewdiretion">View direction</param>
        /// <param name="ViewType">View type</param>
        /// <param name="ray">Ray for the model representation (true 3d model representation)</param>       
        /// <param name="GeometrySlab">The GeometrySlab found</param>
        /// <param name="Distance">Distance between mouse position and GeometrySlab intersection</param>
        /// <returns>True, if the GeometrySlab can be selected, false otherwise</returns>
        public static bool CatchNearRayIntersectedBridge(ModelLibrary.Collections Collections, UtilityLibrary.Tipi.ViewDirectionEnum _viewdiretion, UtilityLibrary.Tipi.ViewTypeEnum ViewType, Microsoft.Xna.Framework.Ray ray, out Objects.GeometrySlab GeometrySlab, out float? Distance)
        {
            // Same nearest-hit search as CatchNearRayIntersected, but the layer flag is not
            // checked up front. The slab shape is fixed instead of following the display settings.
            float? DistanceCurrent;
            float? MinDistance;
            bool found = false;
            GeometrySlab = null;
            Distance = null;

            // Normalizes only the local copy of the ray, so distances reported for different slabs
            // are on one scale.
            ray.Direction.Normalize();
            MinDistance = null;
            DistanceCurrent = null;
            int myKey = 0;
            // Runs one body at a time, so the shared found, MinDistance and myKey captured by the
            // lambda are updated one after another.
            Parallel.ForEach(Collections.GeometrySlabs.Collection.Values, new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                Objects.GeometrySlab q = _obj;

                // IsVisible still checks the global layer flag and the slab's own flag, so hidden
                // slabs are skipped here too.
                if (IsVisible(Collections, _viewdiretion, ViewType, q))
                {
                    // The arguments are fixed: extruded true, shrink false, IsResponseUndeformed
                    // true. Each slab is tested as its full prism on its undisplaced node
                    // positions, whatever the current display settings are.
                    if (IsRayIntersect(Collections, q, ray, true, false, out DistanceCurrent, true))
                    {
                        found = true;
                        // Keeps the smallest distance. On a tie the earlier slab stays the winner.
                        if (!MinDistance.HasValue || DistanceCurrent < MinDistance)
                        {
                            MinDistance = DistanceCurrent;
                            myKey = q.Key;
                        }
                    }
                }
            });

            if (found)
            {
                // The winner is re-fetched by key. The outputs are set only when that key is still
                // in the collection.
                if (Collections.GeometrySlabs.Collection.ContainsKey(myKey))
                {
                    GeometrySlab = Collections.GeometrySlabs.Get(myKey).GetAs<Objects.GeometrySlab>();
                    Distance = MinDistance;
                }
            }
            return found;
        }


        /// <summary>
        /// Check if the GeometrySlab is visible
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="Camera">Camera</param>
        /// <param name="ViewType">View type</param>
        /// <param name="GeometrySlab">GeometrySlab</param>
        /// <returns>True if the GeometrySlab is visible, false otherwise</returns>
        public static bool IsVisible(ModelLibrary.Collections Collections, XNALibrary.UIDeviceControl.Camera Camera, UtilityLibrary.Tipi.ViewTypeEnum ViewType, Objects.GeometrySlab GeometrySlab)
        {
            // Delegates to the view-direction overload, using the direction the camera currently
            // holds.
            return IsVisible(Collections, Camera.ViewDirection, ViewType, GeometrySlab);
        }

        /// <summary>
        /// Check if the GeometrySlab is visible
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="ViewDirection">View direction</param>
        /// <param name="ViewType">View type</param>
        /// <param name="GeometrySlab">GeometrySlab</param>
        /// <returns>True if the GeometrySlab is visible, false otherwise</returns>
        public static bool IsVisible(ModelLibrary.Collections Collections, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, UtilityLibrary.Tipi.ViewTypeEnum ViewType, Objects.GeometrySlab GeometrySlab)
        {
            // Both the global layer flag and the slab's own Visible flag must be set. If either is
            // off, the plane tests are skipped and false is returned.
            bool isVisible = ModelDrawer.GeometrySlabSettings.IsVisible && GeometrySlab.Visible;

            if (isVisible)
            {
                // For the _Current view direction, each of the four nodes is checked against the
                // bottom and top drawing planes with the flag set to true. A node key missing from
                // Nodes is skipped, so it counts as neither inside nor outside.
                if (ViewDirection == UtilityLibrary.Tipi.ViewDirectionEnum._Current)
                {
                    bool allPointAreInTopOrBottom = true;
                    int NumPointOut = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (Collections.Nodes.Collection.ContainsKey(GeometrySlab.NodeKeys[j]))
                        {
                            if (XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GeometrySlab.NodeKeys[j]].Point, true))
                            {
                                // The &= true step leaves the flag unchanged. Only the else branch
                                // below can clear it.
                                allPointAreInTopOrBottom &= true;
                            }
                            else
                            {
                                allPointAreInTopOrBottom &= false;
                                // NumPointOut counts the nodes outside the band between the bottom
                                // and top drawing planes.
                                NumPointOut++;
                            }
                        }
                    }
                    // The flag becomes false as soon as one node is outside, so the condition
                    // amounts to NumPointOut > 1. Three nodes inside and one outside keep the slab
                    // visible; two or more outside hide it.
                    if (!allPointAreInTopOrBottom && NumPointOut > 1) isVisible = false;
                }
                else
                {
                    // 3D views skip the plane test, so a slab that passes the flag checks stays
                    // visible. Non-3D directions apply the same rule with the flag set to false.
                    if (!UtilityLibrary.Tipi.ViewDirectionManager.Is3Dview(ViewDirection))
                    {
                        bool allPointAreInTopOrBottom = true;
                        int NumPointOut = 0;
                        for (int j = 0; j < 4; j++)
                        {
                            // Unlike the _Current branch, nodes are indexed directly here without
                            // a ContainsKey check, so all four keys must exist in Nodes.
                            if (XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GeometrySlab.NodeKeys[j]].Point, false))
                            {
                                allPointAreInTopOrBottom &= true;
                            }
                            else
                            {
                                allPointAreInTopOrBottom &= false;
                                NumPointOut++;
                            }
                        }
                        // Same rule as above: the slab is hidden only when two or more of its four
                        // nodes lie outside the plane band.
                        if (!allPointAreInTopOrBottom && NumPointOut > 1) isVisible = false;
                    }
                }
            }
            return isVisible;
        }

        #endregion

        /// <summary>
        /// Check if the ray intercepts the GeometrySlab
        /// </summary>
        /// <param name="collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="ray">Ray</param>
        /// <param name="IsExtruded">True if the GeometrySlab is extruded, false otherwise </param>
        /// <param name="IsShrink">True if the GeometrySlab is shrink, false otherwise </param>
        /// <param name="Distance">Distance</param>
        /// <returns>True if the ray interceps the GeometrySlab, false otherwise</returns>
        internal static bool IsRayIntersect(ModelLibrary.Collections collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Ray ray, bool IsExtruded, bool IsShrink, out float? Distance, bool IsResponseUndeformed = false)
        {
            // Distance starts null and changes only through CheckDistance, and found is derived
            // from whether Distance ends with a value. Callers compare Distance values across
            // slabs, so a null result means no hit.
            bool found = false;
            Distance = null;
            float? DistanceTemp = null;

            // Any exception raised by a lookup or a picking call is logged at low level. The
            // method then returns false, and Distance may hold whatever the calls before the
            // exception set.
            try
            {
                // Flat case: only the slab's own quadrilateral is tested.
                if (!IsExtruded)
                {
                    // When a node key is missing, that entry keeps its default Vector3.Zero. The
                    // zero point then takes part in both the bounding box and the patch test.
                    Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[4];
                    for (int i = 0; i < 4; i++)
                    {
                        if (collections.Nodes.Collection.ContainsKey(q.NodeKeys[i]))
                        {
                            vectemp[i] = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point;
                        }
                    }
                    // While a response is being displayed, the corners go through
                    // DisplacementsCurrent with the response scale factor. As written there, the
                    // four points come back unchanged in value.
                    if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
                        vectemp = GeometrySlabOperations.DisplacementsCurrent(q, ModelDrawer.ScaleFactorResponse, vectemp);

                    // An axis-aligned box is built from the corners. For example, (0,0,0),
                    // (4,0,0), (4,3,0) and (0,3,0) give min (0,0,0) and max (4,3,0). The box test
                    // is a quick reject before the exact patch intersection.
                    Microsoft.Xna.Framework.Vector3 max = vectemp.First();
                    Microsoft.Xna.Framework.Vector3 min = vectemp.First();
                    for (int i = 1; i < vectemp.Length; i++)
                    {
                        min = Microsoft.Xna.Framework.Vector3.Min(min, vectemp[i]);
                        max = Microsoft.Xna.Framework.Vector3.Max(max, vectemp[i]);
                    }
                    Microsoft.Xna.Framework.BoundingBox bb = new Microsoft.Xna.Framework.BoundingBox(min, max);
                    if (bb.Intersects(ray) != null)
                    {
                        // RayIntersectsPatch writes its result into DistanceTemp, and
                        // CheckDistance then updates Distance from it.
                        XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vectemp[0], ref vectemp[1], ref vectemp[2], ref vectemp[3], ref DistanceTemp);
                        ModelOperations.CheckDistance(ref Distance, DistanceTemp);
                    }
                    vectemp = null;

                    // found is true when the patch test produced a distance. It stays false when
                    // the box was missed.
                    if (Distance.HasValue) found = true;
                }
                else
                {
                    // Extruded case: vectemp and vecsec each hold a set of corners. The slab is
                    // tested as a first face, a second face in reversed order, and four side quads
                    // joining them.
                    Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[4];
                    Microsoft.Xna.Framework.Vector3[] vecsec = new Microsoft.Xna.Framework.Vector3[4];
                    // Shrink moves each corner toward the slab centre G by the fraction
                    // ShrinkDistance: p + s·(G − p). With p = (4,0,0), G = (2,1.5,0) and s = 0.1,
                    // the corner becomes (3.8,0.15,0). Keys are looked up directly in this branch.
                    if (IsShrink)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // vectemp and vecsec receive identical points here, and in the
                            // non-shrink branch too, so the two faces tested below coincide.
                            vectemp[i] = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point + (ModelDrawer.GeometrySlabSettings.ShrinkDistance) * (q.G - collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point);
                            vecsec[i] = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point + (ModelDrawer.GeometrySlabSettings.ShrinkDistance) * (q.G - collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point);
                        }

                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Missing node keys leave Vector3.Zero entries in both arrays, as in
                            // the flat case.
                            if (collections.Nodes.Collection.ContainsKey(q.NodeKeys[i]))
                            {
                                vectemp[i] = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point;
                                vecsec[i] = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point;
                            }
                        }
                    }
                    // IsResponseUndeformed set to true keeps the undisplaced positions even while
                    // a response is shown; the bridge picker passes true.
                    if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None && IsResponseUndeformed == false)
                    {
                        vectemp = GeometrySlabOperations.DisplacementsCurrent(q, ModelDrawer.ScaleFactorResponse, vectemp);
                        vecsec = GeometrySlabOperations.DisplacementsCurrent(q, ModelDrawer.ScaleFactorResponse, vecsec);
                    }

                    // The bounding box grows over both arrays, so it encloses every face tested
                    // below.
                    Microsoft.Xna.Framework.Vector3 max = vectemp.First();
                    Microsoft.Xna.Framework.Vector3 min = vectemp.First();
                    for (int i = 1; i < vectemp.Length; i++)
                    {
                        min = Microsoft.Xna.Framework.Vector3.Min(min, vectemp[i]);
                        max = Microsoft.Xna.Framework.Vector3.Max(max, vectemp[i]);
                    }
                    for (int i = 0; i < vecsec.Length; i++)
                    {
                        min = Microsoft.Xna.Framework.Vector3.Min(min, vecsec[i]);
                        max = Microsoft.Xna.Framework.Vector3.Max(max, vecsec[i]);
                    }
                    Microsoft.Xna.Framework.BoundingBox bb = new Microsoft.Xna.Framework.BoundingBox(min, max);
                    if (bb.Intersects(ray) != null)
                    {
                        // The first face is tested with corner order 0,1,2,3.
                        XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vectemp[0], ref vectemp[1], ref vectemp[2], ref vectemp[3], ref DistanceTemp);
                        ModelOperations.CheckDistance(ref Distance, DistanceTemp);

                        // The second face is tested with the order reversed (3,2,1,0), the
                        // opposite winding from the first face.
                        XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vecsec[3], ref vecsec[2], ref vecsec[1], ref vecsec[0], ref DistanceTemp);
                        ModelOperations.CheckDistance(ref Distance, DistanceTemp);

                        // Each side quad joins edge (j1, j2) of vecsec to the same edge of
                        // vectemp. The four pairs (0,1), (1,2), (2,3) and (3,0) cover every edge;
                        // j2 wraps back to 0 on the last one.
                        int j1 = 0;
                        int j2 = 1;
                        XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vecsec[j1], ref vecsec[j2], ref vectemp[j2], ref vectemp[j1], ref DistanceTemp);
                        ModelOperations.CheckDistance(ref Distance, DistanceTemp);

                        j1 = 1;
                        j2 = 2;
                        XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vecsec[j1], ref vecsec[j2], ref vectemp[j2], ref vectemp[j1], ref DistanceTemp);
                        ModelOperations.CheckDistance(ref Distance, DistanceTemp);

                        j1 = 2;
                        j2 = 3;
                        XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vecsec[j1], ref vecsec[j2], ref vectemp[j2], ref vectemp[j1], ref DistanceTemp);
                        ModelOperations.CheckDistance(ref Distance, DistanceTemp);

                        j1 = 3;
                        j2 = 0;
                        XNALibrary.Geometry.PickingEngine.RayIntersectsPatch(ref ray, ref vecsec[j1], ref vecsec[j2], ref vectemp[j2], ref vectemp[j1], ref DistanceTemp);
                        ModelOperations.CheckDistance(ref Distance, DistanceTemp);

                        // found is set only inside the box check. A ray that misses the box leaves
                        // Distance null and found false.
                        if (Distance.HasValue) found = true;
                    }
                    vectemp = null;
                    vecsec = null;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception; found keeps its prior value, which is still false at every
                // point where an exception can be thrown.
                EventLoggerAndDebug.Logger.Log(ex, "Error in GeometrySlabOperations>IsRayIntersect", EventLoggerAndDebug.DebugLevel.Low);
            }
            return found;
        }

        /// <summary>
        /// Shortcut for the extruded, non-shrunk shape, with response displacement applied whenever
        /// a response is shown. The ref on Collections is never used to reassign it.
        /// </summary>
        internal static bool IsRayIntersected(ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Ray ray, out float? Distance)
        {
            return IsRayIntersect(Collections, q, ray, true, false, out Distance);
        }

        /// <summary>
        /// Draw the reference system of a GeometrySlab
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        public static void DrawReferenceSystem(ref ModelLibrary.Collections Collections, Objects.GeometrySlab q)
        {
            // ld and the zero vector are passed unchanged to ModelDrawer.DrawReferenceSystem,
            // which decides their effect.
            float ld = 0;
            Microsoft.Xna.Framework.Vector3 Vectemp = Microsoft.Xna.Framework.Vector3.Zero;
            // A new ReferenceSystem is built from the slab's frame, and its origin is moved to G.
            // The axes are drawn at the node average from ComputeG instead of at node 0, where
            // SetGeometry places the stored origin.
            Objects.ReferenceSystem localRef = new Objects.ReferenceSystem(q.ReferenceSystem);
            localRef.Origin = q.G;
            ModelDrawer.DrawReferenceSystem(localRef, Vectemp, ld);
        }

        /// <summary>
        /// Draw load in 3D vision
        /// </summary>
        /// <param name="_dev">Graphics device</param>
        /// <param name="_camera">Camera</param>
        /// <param name="Collections">Model collections</param>
        /// <param name="g">GeometrySlab</param>
        /// <param name="myColor">Body color</param>
        /// <param name="Alpha">Transparency level</param>
        /// <param name="ColorBorder">Border color</param>
        /// <param name="ThicknessBorder">Border thickness</param>
        /// <param name="IdLoadCondition">Load condition id</param>
        public static void DrawAreaLoadInView3D(ref GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Objects.GeometrySlab g, Microsoft.Xna.Framework.Color myColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder , float ThicknessBorder, int IdLoadCondition)
        {

            // A LoadTemplateKey of 0 means no load template is assigned, so nothing is drawn.
            if (g.LoadTemplateKey == 0) return;

            // Templates is indexed directly and cast to LoadTemplate, so the key must exist and
            // refer to a load template. Only items matching the requested load condition are
            // drawn, one prism per item.
            foreach (Objects.Loads.LoadTemplateItem LoadTempletItem in ((Objects.Loads.LoadTemplate)Collections.Templates[g.LoadTemplateKey]).LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition))
            {
                // The load direction comes from GetLoadDirection, using the item's direction id
                // and its X, Y, Z components.
                Microsoft.Xna.Framework.Vector3 dir = g.GetLoadDirection((UtilityLibrary.Tipi.ElementLoadDirectionEnum)LoadTempletItem.IdLoadDirection, LoadTempletItem.DirX, LoadTempletItem.DirY, LoadTempletItem.DirZ);

                // The load value is scaled by the global area-load factor to give a drawing
                // height. For example, −2.5 with a factor of 0.4 gives −1.0.
                float LoadValue = (float)LoadTempletItem.LoadValue * ModelDrawer.GetScaleFactorLoadArea();
                // Negative values keep node order 0,1,2,3 and pass the value unchanged. Positive
                // values reverse the order and negate the value. With the sign rule in
                // DrawLoadAreaPatch, the top face is offset by −value·dir in both cases: −1.0
                // gives +dir and +1.0 gives −dir.
                if (LoadValue < 0)
                {
                    DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha, ColorBorder, ThicknessBorder, 0, 1, 2, 3, LoadValue, dir);
                }
                else
                {
                    DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha, ColorBorder, ThicknessBorder, 3, 2, 1, 0, -LoadValue, dir);
                }
            }
        }

        internal static void DrawLoadAreaPatch(ref GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Objects.GeometrySlab g, Microsoft.Xna.Framework.Color BodyColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder , float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, float LoadValue, Microsoft.Xna.Framework.Vector3 LoadDir)
        {
            // NodeKey1 to NodeKey4 are positions 0–3 into this key array, not node keys
            // themselves.
            int[] NodeKeys = g.GetNodeKeysList();
            float Height = 0;

            // Height is the highest Z among the four nodes. Each corner is then lifted to that Z,
            // so the load prism stands on a horizontal base at the slab's top. Node Z values 3, 3,
            // 4, 4 give Height 4 and lifts of 1, 1, 0, 0.
            Height = Collections.Nodes.Collection[NodeKeys[0]].Point.Z;
            for (int i = 1; i < 4; i++)
                Height = Math.Max(Height, Collections.Nodes.Collection[NodeKeys[i]].Point.Z);

            Microsoft.Xna.Framework.Vector3[] vecTemp = new Microsoft.Xna.Framework.Vector3[4];
            // vecTemp is indexed by node position, not by drawing order, so each lift stays with
            // its own node whatever order was passed.
            vecTemp[NodeKey1] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey1]].Point.Z);
            vecTemp[NodeKey2] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey2]].Point.Z);
            vecTemp[NodeKey3] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey3]].Point.Z);
            vecTemp[NodeKey4] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey4]].Point.Z);

            // Sign is −1 when the order is reversed, as in the positive-load call. For value −1
            // with order 3,2,1,0: uniformLoad = dir·(−1·1) = −dir.
            float Sign = 1;
            if (NodeKey1 > NodeKey2) Sign = -1;

            Microsoft.Xna.Framework.Vector3 uniformLoad = Microsoft.Xna.Framework.Vector3.Multiply(LoadDir, Sign * -LoadValue);
            Microsoft.Xna.Framework.Vector3[] PatchVertices = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] lowerVertices = new Microsoft.Xna.Framework.Vector3[4];
            // PatchVertices are the lifted corners shifted by the load vector, forming the top of
            // the prism. lowerVertices below are the lifted corners alone, forming its base.
            PatchVertices[0] = Collections.Nodes.Collection[NodeKeys[NodeKey1]].Point;
            PatchVertices[0] += uniformLoad + vecTemp[NodeKey1];
            PatchVertices[1] = Collections.Nodes.Collection[NodeKeys[NodeKey2]].Point;
            PatchVertices[1] += uniformLoad + vecTemp[NodeKey2];
            PatchVertices[2] = Collections.Nodes.Collection[NodeKeys[NodeKey3]].Point;
            PatchVertices[2] += uniformLoad + vecTemp[NodeKey3];
            PatchVertices[3] = Collections.Nodes.Collection[NodeKeys[NodeKey4]].Point;
            PatchVertices[3] += uniformLoad + vecTemp[NodeKey4];

            lowerVertices[0] = Collections.Nodes.Collection[NodeKeys[NodeKey1]].Point;
            lowerVertices[0] += vecTemp[NodeKey1];
            lowerVertices[1] = Collections.Nodes.Collection[NodeKeys[NodeKey2]].Point;
            lowerVertices[1] += vecTemp[NodeKey2];
            lowerVertices[2] = Collections.Nodes.Collection[NodeKeys[NodeKey3]].Point;
            lowerVertices[2] += vecTemp[NodeKey3];
            lowerVertices[3] = Collections.Nodes.Collection[NodeKeys[NodeKey4]].Point;
            lowerVertices[3] += vecTemp[NodeKey4];

            // Draw vertical lelations
            ModelDrawer.DrawArrow(PatchVertices[0], lowerVertices[0], ColorBorder, 1);
            // Each corner gets a border-coloured arrow from the shifted top vertex down to its
            // base vertex. This call and the ones around it cover all four corners.
            ModelDrawer.DrawArrow(PatchVertices[1], lowerVertices[1], ColorBorder, 1);
            ModelDrawer.DrawArrow(PatchVertices[2], lowerVertices[2], ColorBorder, 1);
            ModelDrawer.DrawArrow(PatchVertices[3], lowerVertices[3], ColorBorder, 1);

            // Draw upper area
            XNALibrary.Geometry.Patch.Draw(PatchVertices[3], PatchVertices[2], PatchVertices[1], PatchVertices[0], BodyColor, Alpha);
            // The top face is filled in reversed order, and a closed border polyline is drawn
            // around it.
            XNALibrary.Geometry.Polyline.Draw(ref PatchVertices, true, ColorBorder, false);

            // Draw sides area
            XNALibrary.Geometry.Patch.Draw(lowerVertices[0], PatchVertices[0], PatchVertices[1], lowerVertices[1], BodyColor, Alpha);
            // Side walls join each base edge to the matching top edge for edges 0–1, 1–2, 2–3 and
            // 3–0, closing the prism.
            XNALibrary.Geometry.Patch.Draw(lowerVertices[1], PatchVertices[1], PatchVertices[2], lowerVertices[2], BodyColor, Alpha);
            XNALibrary.Geometry.Patch.Draw(lowerVertices[2], PatchVertices[2], PatchVertices[3], lowerVertices[3], BodyColor, Alpha);
            XNALibrary.Geometry.Patch.Draw(lowerVertices[3], PatchVertices[3], PatchVertices[0], lowerVertices[0], BodyColor, Alpha);

            PatchVertices = null;
            lowerVertices = null;
        }

        /// <summary>
        /// Draws a DrawLoadAreaPatch
        /// </summary>
        internal static void DrawLoadAreaPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Objects.GeometrySlab g, Microsoft.Xna.Framework.Color BodyColor, float Alpha, Microsoft.Xna.Framework.Color ColorBorder , float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, float LoadValue, Microsoft.Xna.Framework.Vector3 LoadDir, Objects.Loads.LoadTemplateItem ltAreaLoad, Objects.Loads.LoadTemplate ltVaultLoad)
        {
            // Overload for load-template items: the base height comes from the slab's vault
            // heights unless the item is projected.
            int[] NodeKeys = g.GetNodeKeysList();
            float Height = 0;



            // With a vault load template, the base height is the value from GetTopHeightVaultLoad.
            // Otherwise it comes from GetTopHeightVault.
            if (ltVaultLoad != null)
                Height = g.GetTopHeightVaultLoad();
            else
                Height = g.GetTopHeightVault();



            Microsoft.Xna.Framework.Vector3[] vecTemp = new Microsoft.Xna.Framework.Vector3[4];


            // For projected loads, the vault height is replaced by the highest node Z, and each
            // corner is lifted to it, as in the other overload.
            if (ltAreaLoad.IsProjected)
            {
                Height = Collections.Nodes.Collection[NodeKeys[0]].Point.Z;
                for (int i = 1; i < 4; i++)
                    Height = Math.Max(Height, Collections.Nodes.Collection[NodeKeys[i]].Point.Z);

                vecTemp[NodeKey1] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey1]].Point.Z);
                vecTemp[NodeKey2] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey2]].Point.Z);
                vecTemp[NodeKey3] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey3]].Point.Z);
                vecTemp[NodeKey4] = new Microsoft.Xna.Framework.Vector3(0, 0, Height - Collections.Nodes.Collection[NodeKeys[NodeKey4]].Point.Z);
            }
            else
            {
                // For non-projected loads, every corner is raised by the same Height, so the base
                // keeps the slab's tilt, shifted upward.
                vecTemp[0] = new Microsoft.Xna.Framework.Vector3(0, 0, Height);
                vecTemp[1] = new Microsoft.Xna.Framework.Vector3(0, 0, Height);
                vecTemp[2] = new Microsoft.Xna.Framework.Vector3(0, 0, Height);
                vecTemp[3] = new Microsoft.Xna.Framework.Vector3(0, 0, Height);
            }

            // Same sign rule as the other overload: the top face ends up offset by −value·dir.
            float Sign = 1;
            if (NodeKey1 > NodeKey2) Sign = -1;

            Microsoft.Xna.Framework.Vector3 uniformLoad = Microsoft.Xna.Framework.Vector3.Multiply(LoadDir, Sign * -LoadValue);
            Microsoft.Xna.Framework.Vector3[] PatchVertices = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3[] lowerVertices = new Microsoft.Xna.Framework.Vector3[4];
            // Top vertices are the lifted corners plus the load vector; base vertices below are
            // the lifted corners only.
            PatchVertices[0] = Collections.Nodes.Collection[NodeKeys[NodeKey1]].Point;
            PatchVertices[0] += uniformLoad + vecTemp[NodeKey1];
            PatchVertices[1] = Collections.Nodes.Collection[NodeKeys[NodeKey2]].Point;
            PatchVertices[1] += uniformLoad + vecTemp[NodeKey2];
            PatchVertices[2] = Collections.Nodes.Collection[NodeKeys[NodeKey3]].Point;
            PatchVertices[2] += uniformLoad + vecTemp[NodeKey3];
            PatchVertices[3] = Collections.Nodes.Collection[NodeKeys[NodeKey4]].Point;
            PatchVertices[3] += uniformLoad + vecTemp[NodeKey4];

            lowerVertices[0] = Collections.Nodes.Collection[NodeKeys[NodeKey1]].Point;
            lowerVertices[0] += vecTemp[NodeKey1];
            lowerVertices[1] = Collections.Nodes.Collection[NodeKeys[NodeKey2]].Point;
            lowerVertices[1] += vecTemp[NodeKey2];
            lowerVertices[2] = Collections.Nodes.Collection[NodeKeys[NodeKey3]].Point;
            lowerVertices[2] += vecTemp[NodeKey3];
            lowerVertices[3] = Collections.Nodes.Collection[NodeKeys[NodeKey4]].Point;
            lowerVertices[3] += vecTemp[NodeKey4];

            // Draw vertical lelations
            ModelDrawer.DrawArrow(PatchVertices[0], lowerVertices[0], ColorBorder, 1);
            // One arrow per corner from the top of the prism down to its base.
            ModelDrawer.DrawArrow(PatchVertices[1], lowerVertices[1], ColorBorder, 1);
            ModelDrawer.DrawArrow(PatchVertices[2], lowerVertices[2], ColorBorder, 1);
            ModelDrawer.DrawArrow(PatchVertices[3], lowerVertices[3], ColorBorder, 1);

            // Draw upper area
            XNALibrary.Geometry.Patch.Draw(PatchVertices[3], PatchVertices[2], PatchVertices[1], PatchVertices[0], BodyColor, Alpha);
            // The top face is filled in reversed order, and a closed border is drawn around it.
            XNALibrary.Geometry.Polyline.Draw(ref PatchVertices, true, ColorBorder, false);

            // Draw sides area
            XNALibrary.Geometry.Patch.Draw(lowerVertices[0], PatchVertices[0], PatchVertices[1], lowerVertices[1], BodyColor, Alpha);
            // Side walls close the prism along all four edges, wrapping from corner 3 back to
            // corner 0.
            XNALibrary.Geometry.Patch.Draw(lowerVertices[1], PatchVertices[1], PatchVertices[2], lowerVertices[2], BodyColor, Alpha);
            XNALibrary.Geometry.Patch.Draw(lowerVertices[2], PatchVertices[2], PatchVertices[3], lowerVertices[3], BodyColor, Alpha);
            XNALibrary.Geometry.Patch.Draw(lowerVertices[3], PatchVertices[3], PatchVertices[0], lowerVertices[0], BodyColor, Alpha);

            PatchVertices = null;
            lowerVertices = null;
        }

        /// <summary>
        /// Draw a GeometrySlab
        /// </summary>
        /// <param name="dev">Graphics device</param>
        /// <param name="camera">Camera</param>
        /// <param name="collections">Model collections</param>
        /// <param name="g">GeometrySlab</param>
        public static void Draw(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev, ref XNALibrary.UIDeviceControl.Camera camera, ref ModelLibrary.Collections collections, Objects.GeometrySlab g, Microsoft.Xna.Framework.Color BodyColor, Microsoft.Xna.Framework.Color BorderColor, float ThicknessBorder, float Alpha)
        {
            // The incoming ThicknessBorder is replaced by −1, so every Slab.Draw call below
            // receives −1.
            ThicknessBorder = -1;
            // The geometry slab is drawn through the computational slabs listed in SlabKeys. A
            // null or empty list draws no body, and keys missing from Slabs are skipped.
            if (g.SlabKeys != null && g.SlabKeys.Count > 0)
            {
                foreach (int key in g.SlabKeys)
                {
                    if (collections.Slabs.Collection.ContainsKey(key))
                    {
                        // Transparency, extrusion, shrink and shrink distance all come from
                        // GeometrySlabSettings rather than from the Alpha argument.
                        collections.Slabs.Get(key).GetAs<Objects.ComputationalElements.Slab>().Draw(BodyColor, BorderColor, ThicknessBorder, ModelDrawer.GeometrySlabSettings.Alpha, ModelDrawer.GeometrySlabSettings.IsExtruded, ModelDrawer.GeometrySlabSettings.IsShrink, ModelDrawer.GeometrySlabSettings.ShrinkDistance);
                    }
                }
            }

            // The slab's nodes are drawn only when exactly one element is selected, using the
            // slab's Selected flag.
            if (ModelSelector.NumOfElementsSelected == 1)
            {
                NodeOperations.Draw(g.NodeKeys.ToArray(), g.Selected);
            }
        }

        /// <summary>
        /// Draws a GeometrySlab
        /// </summary>
        /// <param name="dev">Graphics device</param>
        /// <param name="camera">Camera</param>
        /// <param name="collections">model collections</param>
        /// <param name="q">GeometrySlab</param>
        public static void Draw(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev, ref XNALibrary.UIDeviceControl.Camera camera, ref ModelLibrary.Collections collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Graphics.Texture2D texture, Microsoft.Xna.Framework.Color ColorBorder, float ScaleFactor)
        {
            // The textured face is drawn twice, once in each winding (0,1,2,3 and 3,2,1,0).
            DrawPatch(ref dev, ref camera, ref collections, q, texture, ScaleFactor, 0, 1, 2, 3);
            DrawPatch(ref dev, ref camera, ref collections, q, texture, ScaleFactor, 3, 2, 1, 0);
            // When extrusion is on, one grey patch is drawn for each of the four edges, wrapping
            // from corner 3 back to 0.
            if (ModelDrawer.GeometrySlabSettings.IsExtruded)
            {
                Microsoft.Xna.Framework.Color BodyColor = Microsoft.Xna.Framework.Color.Gray;
                DrawPatch(ref dev, ref camera, ref collections, q, BodyColor, ColorBorder, 0, 1, ModelDrawer.GeometrySlabSettings.IsShrink, ModelDrawer.GeometrySlabSettings.ShrinkDistance);
                DrawPatch(ref dev, ref camera, ref collections, q, BodyColor, ColorBorder, 1, 2, ModelDrawer.GeometrySlabSettings.IsShrink, ModelDrawer.GeometrySlabSettings.ShrinkDistance);
                DrawPatch(ref dev, ref camera, ref collections, q, BodyColor, ColorBorder, 2, 3, ModelDrawer.GeometrySlabSettings.IsShrink, ModelDrawer.GeometrySlabSettings.ShrinkDistance);
                DrawPatch(ref dev, ref camera, ref collections, q, BodyColor, ColorBorder, 3, 0, ModelDrawer.GeometrySlabSettings.IsShrink, ModelDrawer.GeometrySlabSettings.ShrinkDistance);
            }

            // This overload always draws the slab's nodes, with no selection check.
            NodeOperations.Draw(q.NodeKeys.ToArray());
        }

        /// <summary>
        /// Draw a DrawPatch
        /// </summary>
        /// <param name="_dev">Graphics device</param>
        /// <param name="_camera">Camera</param>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="BodyColor">Body color</param>
        /// <param name="BorderColor">Border color</param>
        /// <param name="NodeKey1">Node key of the first node to draw</param>
        /// <param name="NodeKey2">Node key of the second node to draw</param>

        public static void DrawPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Color BodyColor, Microsoft.Xna.Framework.Color BorderColor, int NodeKey1, int NodeKey2, bool IsShrink, float ShrinkDistance, bool ShowContour = true, float ThicknessBorder = 0, bool ShowOnlyTopBottomContour = true)
        {
            // Builds a four-vertex patch from one edge as [p1, p2, p2, p1]. With both node
            // positions repeated, the patch lies along the edge between the two nodes.
            Microsoft.Xna.Framework.Vector3[] pointsTriFound = new Microsoft.Xna.Framework.Vector3[4];
            pointsTriFound[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
            pointsTriFound[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
            pointsTriFound[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
            pointsTriFound[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
            // The body is drawn fully opaque, with alpha fixed at 1.
            XNALibrary.Geometry.Patch.Draw(ref pointsTriFound, BodyColor, 1, true);
            // With ShowContour on, a closed border polyline is drawn. With it off,
            // ShowOnlyTopBottomContour draws only segments 0–1 and 2–3.
            if (ShowContour)
            {
                if (q.Selected == true)
                {
                    XNALibrary.Geometry.Polyline.Draw(ref pointsTriFound, true, BorderColor, ThicknessBorder);
                }
                
                else
                {
                    XNALibrary.Geometry.Polyline.Draw(ref pointsTriFound, true, BorderColor, ThicknessBorder);
                }
            }
            else if (ShowOnlyTopBottomContour)
            {
                // drow only the top and bottom sides
                XNALibrary.Geometry.Polyline.Draw(pointsTriFound[0], pointsTriFound[1], BorderColor, ThicknessBorder);
                XNALibrary.Geometry.Polyline.Draw(pointsTriFound[2], pointsTriFound[3], BorderColor, ThicknessBorder);
            }
            pointsTriFound = null;
        }

        /// <summary>
        /// Draw a DrawPatch
        /// </summary>
        /// <param name="_dev">Graphics device</param>
        /// <param name="_camera">Camera</param>
        /// <param name="Collections">Collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="texture">Texture</param>
        /// <param name="scaleFactor">Scale factor</param>
        /// <param name="NodeKey1">First node key</param>
        /// <param name="NodeKey2">Second node key</param>
        private static void DrawPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Graphics.Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            // Same repeated-edge layout [p1, p2, p2, p1], drawn with the texture and scale factor.
            // All keys must exist in Nodes.
            Microsoft.Xna.Framework.Vector3[] pointsTriFound = new Microsoft.Xna.Framework.Vector3[4];
            pointsTriFound[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
            pointsTriFound[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
            pointsTriFound[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
            pointsTriFound[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;

            XNALibrary.Geometry.Patch.Draw(ref pointsTriFound, texture, scaleFactor, true);

            pointsTriFound = null;
        }

        /// <summary>
        /// Draws a DrawPatch
        /// </summary>
        /// <param name="_dev">Graphics device</param>
        /// <param name="_camera">Camera</param>
        /// <param name="Collections">Collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="BodyColor">Body color</param>
        /// <param name="ColorBorder">Border color</param>
        /// <param name="NodeKey1">First node key</param>
        /// <param name="NodeKey2">Second node key</param>
        /// <param name="NodeKey3">Third node key</param>
        /// <param name="NodeKey4">Fourth node key</param>
        internal static void DrawPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Color BodyColor, Microsoft.Xna.Framework.Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool IsShrink, float ShrinkDistance, bool ShowContour = true, Microsoft.Xna.Framework.Vector4? plane = null)
        {
            // Corners come from GetPatchVertices with the given order, extrusion and shrink.
            Microsoft.Xna.Framework.Vector3[] PatchVertices = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4, IsExtruded, IsShrink, ShrinkDistance);
            // When a plane is given, each vertex is replaced by its projection from
            // ProjectVector3ToPlane before drawing. When plane is null, the vertices are drawn
            // where they are.
            if(plane != null)
            {
                for(int i = 0; i < PatchVertices.Length; i++)
                {
                    PatchVertices[i] = UtilityLibrary.Matematics.Operations.ProjectVector3ToPlane(plane.Value, PatchVertices[i]);
                }
            }
            // The body is drawn fully opaque. The closed border is drawn only when ShowContour is
            // true.
            XNALibrary.Geometry.Patch.Draw(ref PatchVertices, BodyColor, 1, true);

            if (ShowContour)
                XNALibrary.Geometry.Polyline.Draw(ref PatchVertices, true, ColorBorder, ThicknessBorder);

            PatchVertices = null;
        }

        /// <summary>
        /// Get patch vertices
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="NodeKey1">First node key</param>
        /// <param name="NodeKey2">Second node key</param>
        /// <param name="NodeKey3">Third node key</param>
        /// <param name="NodeKey4">Fourth node key</param>
        /// <param name="IsExtruded">True if the GeometrySlab is extruded, false otherwise</param>
        /// <param name="IsShrink">True if the GeometrySlab is shrink, false otherwise</param>
        /// <param name="ShrinkDistance">Shrink distance</param>
        /// <returns>Array of patch vertices</returns>
        private static Microsoft.Xna.Framework.Vector3[] GetPatchVertices(ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool IsShrink, float ShrinkDistance)
        {
            // Returns the four corners in the order given by the NodeKey arguments, which are
            // positions into q.NodeKeys.
            Microsoft.Xna.Framework.Vector3[] PatchVertices = new Microsoft.Xna.Framework.Vector3[4];
            if (IsExtruded)
            {
                // The extruded and flat branches use the same formulas, so the result depends only
                // on IsShrink. Shrink gives p + s·(G − p): s = 0.2, p = (0,0,0) and G = (5,5,0)
                // give (1,1,0).
                if (IsShrink)
                {
                    PatchVertices[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point);
                    PatchVertices[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point);
                    PatchVertices[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point);
                    PatchVertices[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point);
                }
                else
                {
                    // Without shrink, the raw node positions are returned. Every key is indexed
                    // directly and must exist.
                    PatchVertices[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
                    PatchVertices[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
                    PatchVertices[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point;
                    PatchVertices[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point;
                }
            }
            else if (IsShrink)
            {
                PatchVertices[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point);
                PatchVertices[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point);
                PatchVertices[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point);
                PatchVertices[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point + (ShrinkDistance) * (q.G - Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point);
            }
            else
            {
                PatchVertices[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
                PatchVertices[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
                PatchVertices[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point;
                PatchVertices[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point;
            }
            return PatchVertices;
        }

        /// <summary>
        /// Draws a PatchVertices
        /// </summary>
        /// <param name="_dev">Graphics device</param>
        /// <param name="_camera">Camera</param>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="texture">Texture</param>
        /// <param name="scaleFactor">Scale factor</param>
        /// <param name="NodeKey1">First node key</param>
        /// <param name="NodeKey2">Second node key</param>
        /// <param name="NodeKey3">Third node key</param>
        /// <param name="NodeKey4">Fourth node key</param>
        private static void DrawPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Graphics.Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            // Calls the seven-argument GetPatchVertices, passing true for Shrink, so raw node
            // positions are drawn with the texture.
            Microsoft.Xna.Framework.Vector3[] PatchVertices =
                GetPatchVertices(ref Collections, q,
                    NodeKey1,
                    NodeKey2,
                    NodeKey3,
                    NodeKey4, true);

            XNALibrary.Geometry.Patch.Draw(ref PatchVertices, texture, scaleFactor, true);

            PatchVertices = null;
        }

        /// <summary>
        /// Returns the array of patch vertices 
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="NodeKey1">First node key</param>
        /// <param name="NodeKey2">Second node key</param>
        /// <param name="NodeKey3">Third node key</param>
        /// <param name="NodeKey4">Fourth node key</param>
        private static Microsoft.Xna.Framework.Vector3[] GetPatchVertices(ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool Shrink = true)
        {
            // Both branches return the raw node positions in the requested order, so neither the
            // extruded setting nor the Shrink argument changes the result.
            Microsoft.Xna.Framework.Vector3[] PatchVertices = new Microsoft.Xna.Framework.Vector3[4];
            if (ModelDrawer.GeometrySlabSettings.IsExtruded)
            {
                PatchVertices[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
                PatchVertices[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
                PatchVertices[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point;
                PatchVertices[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point;
            }
            else
            {
                PatchVertices[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
                PatchVertices[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
                PatchVertices[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point;
                PatchVertices[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point;
            }
            return PatchVertices;
        }

        /// <summary>
        /// Draw displacements for a GeometrySlab
        /// </summary>
        /// <param name="dev">Graphics device</param>
        /// <param name="camera">Camera</param>
        /// <param name="collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="color">Color</param>
        /// <param name="Alpha">Transparency level</param>
        /// <param name="ScaleFactor">Scale factor</param>
        public static void DrawDisplacements(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev, ref XNALibrary.UIDeviceControl.Camera camera, ref ModelLibrary.Collections collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Color color, float Alpha, float ScaleFactor)
        {
            // Collects the four corner positions; every key must resolve through Nodes.Get.
            Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                vectemp[i] = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point;
            }
            // DisplacementsCurrent returns a new array; with OnlyDispl false, it holds the same
            // four positions.
            vectemp = GeometrySlabOperations.DisplacementsCurrent(q, ScaleFactor, vectemp);

            // A closed black outline is drawn first. The face is then filled twice, with orders
            // 0,1,2,3 and 0,3,2,1, using the given colour and alpha.
            XNALibrary.Geometry.Polyline.Draw(ref vectemp, true, Microsoft.Xna.Framework.Color.Black, false);
            XNALibrary.Geometry.Patch.Draw(ref vectemp, color, Alpha, true);
            XNALibrary.Geometry.Patch.Draw(vectemp[0], vectemp[3], vectemp[2], vectemp[1], color, Alpha);
            

            vectemp = null;
        }

        /// <summary>
        /// Get displacements current for a GeometrySlab
        /// </summary>
        /// <param name="q">GeometrySlab</param>
        /// <param name="ScaleFactor">Scale factor</param>
        /// <param name="vectemp">Vectors for the nodes</param>
        /// <param name="OnlyDispl">True if draw only displacements, false otherwise</param>
        /// <returns>Array of updated coordinates according to displacements</returns>
        public static Microsoft.Xna.Framework.Vector3[] DisplacementsCurrent(Objects.GeometrySlab q, float ScaleFactor, Microsoft.Xna.Framework.Vector3[] vectemp, bool OnlyDispl = false)
        {
            // The result is a new four-element array, so the caller's vectemp array is never
            // written. vectemp must hold at least four points when OnlyDispl is false.
            Microsoft.Xna.Framework.Vector3[] disp = new Microsoft.Xna.Framework.Vector3[4];
            Microsoft.Xna.Framework.Vector3 diri, dirj;

            diri = Microsoft.Xna.Framework.Vector3.Zero;
            dirj = Microsoft.Xna.Framework.Vector3.Zero;

            Microsoft.Xna.Framework.Vector3 Mtemp1 = diri * ScaleFactor;
            Microsoft.Xna.Framework.Vector3 Mtemp2 = dirj * ScaleFactor;

            // With OnlyDispl false, the four input points are copied across. With OnlyDispl true,
            // the result stays four zero vectors. ScaleFactor does not change the returned values
            // in either case.
            if (OnlyDispl == false)
            {
                for (int i = 0; i < 4; i++)
                {
                    disp[i] = vectemp[i];
                }
            }

            Mtemp1 *= ScaleFactor;

            // Returns the array built above. For input (1,2,3) at index 0 with OnlyDispl false,
            // element 0 is (1,2,3).
            return disp;
        }

        /// <summary>
        /// Get displacements current for a GeometrySlab
        /// </summary>
        /// <param name="q">GeometrySlab</param>
        /// <param name="ScaleFactor">Scale factor</param>
        /// <param name="vectemp">Vectors for the nodes</param>
        /// <param name="OnlyDispl">True if draw only displacements, false otherwise</param>
        /// <returns>Array of updated coordinates according to displacements</returns>
        public static Microsoft.Xna.Framework.Vector3 DisplacementsCurrent(ref Objects.GeometrySlab q, float ScaleFactor, Microsoft.Xna.Framework.Vector3 vectemp, int IndPoint, bool OnlyDispl = false)
        {
            // Single-point version: the result depends only on vectemp and OnlyDispl.
            Microsoft.Xna.Framework.Vector3 disp = new Microsoft.Xna.Framework.Vector3();
            Microsoft.Xna.Framework.Vector3 diri, dirj;
            Microsoft.Xna.Framework.Vector3 Mtemp1, Mtemp2;

            diri = Microsoft.Xna.Framework.Vector3.Zero;
            dirj = Microsoft.Xna.Framework.Vector3.Zero;

            Mtemp1 = diri * ScaleFactor;
            Mtemp2 = dirj * ScaleFactor;

            // Returns the given point when OnlyDispl is false and the zero vector when it is true.
            // q, ScaleFactor and IndPoint do not change the result.
            if (OnlyDispl == false)
            {
                disp = vectemp;
            }

            return disp;
        }

        /// <summary>
        /// Get shear displacement component of a geometry slab
        /// </summary>
        /// <param name="q">Plate</param>
        /// <param name="IndPoint">Index point</param>
        /// <returns>A vector for the shear displacement component of the geometry slab</returns>
        public static Microsoft.Xna.Framework.Vector3 ShearDisplacementCompnent(ref Objects.GeometrySlab q, int IndPoint)
        {
            // Returns the zero vector for every slab and index.
            Microsoft.Xna.Framework.Vector3 mi = new Microsoft.Xna.Framework.Vector3();
            return mi;
        }

        /// <summary>
        /// Set the geometry of a geometry slab
        /// </summary>
        /// <param name="NodiGeometrySlab">List of nodes for the reference system</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="ShowAlert">True if show alert, false otherwise. Default value is true</param>
        /// <returns>True if the geometry slab is degenerated, false otherwise</returns>
        public static bool SetGeometry(ref SortedList<int, Objects.Node> NodiGeometrySlab, ref Objects.GeometrySlab q, bool ShowAlert = true)
        {
            // e1 is the unit vector along the first edge, from node 0 to node 1. The list must
            // have entries at indices 0–3.
            q.ReferenceSystem.e1 = NodiGeometrySlab[1].Point - NodiGeometrySlab[0].Point;
            q.ReferenceSystem.e1 = Microsoft.Xna.Framework.Vector3.Normalize(q.ReferenceSystem.e1);

            // e3 is the unit normal from e1 × (p2 − p0). For p0 = (0,0,0), p1 = (4,0,0) and p2 =
            // (4,3,0): e1 = (1,0,0), and the cross product (0,0,3) normalises to (0,0,1).
            q.ReferenceSystem.e3 = Microsoft.Xna.Framework.Vector3.Cross(q.ReferenceSystem.e1, NodiGeometrySlab[2].Point - NodiGeometrySlab[0].Point);
            q.ReferenceSystem.e3 = Microsoft.Xna.Framework.Vector3.Normalize(q.ReferenceSystem.e3);

            // e2 = e3 × e1 completes a right-handed frame. It needs no normalising, because e3 and
            // e1 are unit and perpendicular. In the example above, e2 = (0,1,0).
            q.ReferenceSystem.e2 = Microsoft.Xna.Framework.Vector3.Cross(q.ReferenceSystem.e3, q.ReferenceSystem.e1);

            // The frame origin is node 0, so node 0 has local coordinates (0,0,0).
            q.ReferenceSystem.Origin = NodiGeometrySlab[0].Point;

            // Value is true for a degenerate slab; AddInCollection rejects the slab when it is
            // true.
            bool Value = false;
            // Each corner is expressed in the new local frame and reduced to 2D for the _Current
            // direction. TestIntersectionBetweenSegments then decides degeneracy from those four
            // points.
            if (UtilityLibrary.Matematics.Operations.TestIntersectionBetweenSegments(
                 UtilityLibrary.Matematics.Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(NodiGeometrySlab[0].Point), UtilityLibrary.Tipi.ViewDirectionEnum._Current),
                 UtilityLibrary.Matematics.Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(NodiGeometrySlab[1].Point), UtilityLibrary.Tipi.ViewDirectionEnum._Current),
                 UtilityLibrary.Matematics.Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(NodiGeometrySlab[2].Point), UtilityLibrary.Tipi.ViewDirectionEnum._Current),
                 UtilityLibrary.Matematics.Operations.GetVector2FromVector3(q.ReferenceSystem.GetVector3InLocalReferenceSystem(NodiGeometrySlab[3].Point), UtilityLibrary.Tipi.ViewDirectionEnum._Current)))
            {
                Value = true;
                // The warning box appears only when ShowAlert is true, but the result is returned
                // either way.
                if (ShowAlert) EventLoggerAndDebug.MessageBoxWindow.Show("Warning: GeometrySlab is degenerated!", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else Value = false;

            // set G
            ComputeG(q, NodiGeometrySlab);
            // Before returning, ComputeG runs in every case, so G is updated even for a degenerate
            // slab.
            return Value;
        }

        /// <summary>
        /// Get the mass of a GeometrySlab
        /// </summary>
        /// <param name="q">GeometrySlab</param>
        /// <param name="Collections">Model collections</param>
        /// <returns>Mass value of the GeometrySlab</returns>
        public static double GetMass(Objects.GeometrySlab q, ModelLibrary.Collections Collections)
        {
            // Returns 0 for every slab.
            return 0;
        }

        /// <summary>
        /// Get the volume of a GeometrySlab
        /// </summary>
        /// <param name="q">GeometrySlab</param>
        /// <returns>Volume value of the GeometrySlab</returns>
        public static double GetVolume(Objects.GeometrySlab q)
        {
            // Returns 0 for every slab.
            return 0;
        }

        /// <summary>
        /// Compute the center G of the GeometrySlab
        /// </summary>
        /// <param name="q">GeometrySlab</param>
        /// <param name="NodiGeometrySlab">List of nodes of the reference system</param>
        private static void ComputeG(Objects.GeometrySlab q, SortedList<int, Objects.Node> NodiGeometrySlab)
        {
            // G is the plain mean of all node points in the list, using its actual count. For
            // (0,0,0), (4,0,0), (4,3,0) and (0,3,0), G = (2,1.5,0). An empty list would divide by
            // zero and give non-finite components.
            q.G = new Microsoft.Xna.Framework.Vector3();
            foreach (Objects.Node np in NodiGeometrySlab.Values)
            {
                q.G += np.Point;
            }
            q.G /= NodiGeometrySlab.Count;
        }

        /// <summary>
        /// Compute the load of the geometry slab
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">Geometry slab</param>
        /// <param name="nodes">Nodes</param>
        /// <param name="SL">Static load</param>
        public static void ComputeStaticLoad(ref ModelLibrary.Collections Collections, Objects.GeometrySlab q, SortedList<int, Objects.Node> nodes, Objects.Loads.StaticLoad SL)
        {
        }

        /// <summary>
        /// Compute self weight load for the GeometrySlab
        /// </summary>
        /// <param name="masonryMaterials">Masonry materials</param>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="dir">Load direction</param>
        public static Objects.Element ComputeSelfWeightLoad(SortedList<int, Objects.Material.MasonryMaterial> masonryMaterials, ModelLibrary.Collections Collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Vector3 dir)
        {
            // Returns null for every input.
            return null;
        }



        /// <summary>
        /// With isProjected true, returns the slab's unit normal, oriented to the same side as v.
        /// With isProjected false, v is returned unchanged.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector3 GetNormalToGeometrySlab(Objects.GeometrySlab q, ref ModelLibrary.Collections collections, Microsoft.Xna.Framework.Vector3 v, bool isProjected)
        {
            if (isProjected)
            {
                Objects.Node n1, n2, n3;
                // Uses nodes 0, 1 and 3, so the normal comes from the two edges leaving node 0.
                // Each of these keys must be present in Nodes.
                collections.Nodes.Collection.TryGetValue(q.NodeKeys[0], out n1);
                collections.Nodes.Collection.TryGetValue(q.NodeKeys[1], out n2);
                collections.Nodes.Collection.TryGetValue(q.NodeKeys[3], out n3);
                // The normal is (p1 − p0) × (p3 − p0), normalised. For p0 = (0,0,0), p1 = (4,0,0)
                // and p3 = (0,3,0), the cross product (0,0,12) gives (0,0,1).
                Microsoft.Xna.Framework.Vector3 n = Microsoft.Xna.Framework.Vector3.Normalize(Microsoft.Xna.Framework.Vector3.Cross((n2.Point - n1.Point), (n3.Point - n1.Point)));

                // The normal is flipped when it points away from v. With v = (0,0,−1), the example
                // normal (0,0,1) becomes (0,0,−1). A dot product of exactly 0 keeps it as is.
                if (Microsoft.Xna.Framework.Vector3.Dot(n, v) < 0)
                {
                    n *= -1;
                }
                return n;
            }
            return v;
        }

        /// <summary>
        /// Find the near restraint for the GeometrySlab
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="key">GeometrySlab key</param>
        public static void FindNearRestraint(ModelLibrary.Collections Collections, int key)
        {
            // An unknown key does nothing; otherwise the slab is fetched and passed to the slab
            // overload.
            if (Collections.GeometrySlabs.Collection.ContainsKey(key))
            {
                Objects.GeometrySlab q = Collections.GeometrySlabs.Get(key).GetAs<Objects.GeometrySlab>();
                FindNearRestraint(Collections, q);
            }
        }

        /// <summary>
        /// Find the near restraint for the GeometrySlab
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        public static void FindNearRestraint(ModelLibrary.Collections Collections, Objects.GeometrySlab q)
        {
            // Each edge (i, i+1), wrapping from 3 back to 0, becomes a four-point list. Each list
            // goes to both the line-restraint search and the surface-restraint search.
            for (int i = 0; i < 4; i++)
            {

                List<Microsoft.Xna.Framework.Vector3> _verticesLateral = GetVerticesLateral(Collections, q, i, i + 1 == 4 ? 0 : i + 1);
                GeometryLineRestraintOperations.FindNearRestraint(Collections, _verticesLateral);
                SurfaceRestraintOperations.FindNearRestraint(Collections, _verticesLateral);
                _verticesLateral = null;
            }
        }

        /// <summary>
        /// Get vertices lateral of the GeometrySlab
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="q">GeometrySlab</param>
        /// <param name="NodeKey1">First node key</param>
        /// <param name="NodeKey2">Second node key</param>
        /// <returns>List of vertices lateral for the GeometrySlab</returns>
        private static List<Microsoft.Xna.Framework.Vector3> GetVerticesLateral(ModelLibrary.Collections Collections, Objects.GeometrySlab q, int NodeKey1, int NodeKey2)
        {
            // Builds the edge as [p1, p2, p2, p1], the same layout used by the edge patches. Both
            // keys must exist in Nodes.
            return new List<Microsoft.Xna.Framework.Vector3> { Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point, Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point, Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point, Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point };
        }

        #region Process and create elements

        /// <summary>
        /// Check if the GeometrySlab already exist
        /// </summary>
        /// <param name="Collections">Model collections</param>
        /// <param name="_p">GeometrySlab to search</param>
        /// <returns>True if the geometry slab already exists, false otherwise</returns>
        internal static bool CatchSame(ref ModelLibrary.Collections Collections, Objects.GeometrySlab _p)
        {
            // With no slabs in the collection, nothing can match, so the method returns false
            // without further work.
            if (Collections.GeometrySlabs.Count == 0) return false;
            int[] officialbuffer;
            // The candidate's node keys are passed once through OrdinaVettore. Each existing
            // slab's keys go through the same routine below, so both sides are compared in the
            // same form.
            int[] Buffer = UtilityLibrary.Matematics.Operations.OrdinaVettore(_p.NodeKeys.ToArray());

            // The comparison runs over the collection as it stands. The candidate must not be in
            // it yet, or it would match itself; AddInCollection calls this before inserting.
            foreach (Objects.GeometrySlab q in Collections.GeometrySlabs.Collection.Values)
            {
                officialbuffer = new int[q.NodeKeys.Count];
                officialbuffer = UtilityLibrary.Matematics.Operations.OrdinaVettore(q.NodeKeys.ToArray());
                bool found = true;
                // The loop length is the existing slab's key count, so Buffer must have at least
                // that many entries.
                for (int i = 0; i < q.NodeKeys.Count; i++)
                {
                    // found stays true only when every position matches. The first matching slab
                    // ends the search with true.
                    found = found && officialbuffer[i] == Buffer[i];
                }
                if (found)
                {
                    return true;
                }
                officialbuffer = null;
            }
            return false;
        }

        /// <summary>
        /// Add a new element in input collection
        /// </summary>
        /// <param name="collections">Collections</param>
        /// <param name="Gslab">GeometrySlab to add</param>
        /// <returns>True if the element is not added, false otherwise</returns>
        internal static bool AddInCollection(ref ModelLibrary.Collections collections, Objects.GeometrySlab Gslab)
        {
            // A true return means the slab was rejected. A duplicate shows an error box, calls
            // DeleteElementsInCollectionsIndirectSelected and stops before insertion.
            if (CatchSame(ref collections, Gslab))
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("GeometrySlab is coincident with another existing GeometrySlab!", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // Maps position to node (0, 1, 2, …) so SetGeometry can read the corners by index.
            // Each key is resolved through Nodes.Get.
            SortedList<int, Objects.Node> NodiGeometrySlab = new SortedList<int, Objects.Node>();
            int IndNodeCurrent = 0;
            foreach (int keyNode in Gslab.NodeKeys)
            {
                Objects.Node n = collections.Nodes.Get(keyNode).GetAs<Objects.Node>();
                NodiGeometrySlab.Add(IndNodeCurrent++, n);
            }
            // SetGeometry sets the frame and G on Gslab. A degenerate slab gets SetGeometry's
            // warning first, then this second message, and is rejected without being inserted.
            if (SetGeometry(ref NodiGeometrySlab, ref Gslab, true))
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Unable to add GeometrySlab: GeometrySlab has an edge of zero length!", UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }
            NodiGeometrySlab = null;

            // Insertion happens only after both checks pass. The slab is then registered in the
            // indirect-selected collection under a fresh key from that collection, not under its
            // own key, and added to its group objects.
            collections.GeometrySlabs.Insert(Gslab);
            int keyTri = ModelSelector.CollectionsIndirectSelected.GeometrySlabs.newKey;
            UtilityLibrary.Extensions.TryAdd(ModelSelector.CollectionsIndirectSelected.GeometrySlabs.Collection, keyTri, Gslab);
            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(collections, Gslab.KeyGroupObjects, Gslab.Key, Gslab.TypeElem);

            // false means the slab was added.
            return false;



        }
        #endregion

        #region Editing functions, e.g copy delete etc

        internal static void Delete(ModelLibrary.Collections collections, Objects.GeometrySlab _obj, Objects.Object.UndoElement undoEl = null)
        {
            // Acts only when the slab's key is in the collection. Its computational slabs and
            // links are removed first, then its nodes are handled, and the slab entry is removed
            // last.
            if (collections.GeometrySlabs.Collection.ContainsKey(_obj.Key))
            {
                DeleteComputationalElements(collections, _obj, undoEl);
                foreach (int keyNode in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(keyNode))
                    {
                        Objects.Node n = collections.Nodes.Get(keyNode).GetAs<Objects.Node>();
                        // Each existing node is cloned into the undo element's children, at most
                        // once per key and type, so nodes shared between deleted slabs are stored
                        // once. The node is added to the indirect selection but stays in Nodes
                        // here.
                        if (undoEl != null && !Objects.Object.UndoElement.ChildrenContainElement(undoEl.Children, n.Key, n.TypeElem)) undoEl.Children.Add(n.Clone());
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                    }
                }
                collections.GeometrySlabs.RemoveByKey(_obj.Key);
            }
        }

        internal static void DeleteComputationalElements(ModelLibrary.Collections collections, Objects.GeometrySlab _obj, Objects.Object.UndoElement undoEl = null)
        {
            // Runs from the last index to the first. Each computational slab still in Slabs
            // deletes itself with the undo element and then has all its loads removed; keys
            // missing from Slabs are skipped.
            for (int i = _obj.SlabKeys.Count - 1; i >= 0; i--)
            {
                int slabKey = _obj.SlabKeys[i];
                if (collections.Slabs.Collection.ContainsKey(slabKey))
                {
                    Objects.ComputationalElements.Slab sl = collections.Slabs.Get(slabKey).GetAs<Objects.ComputationalElements.Slab>();
                    sl.Delete(collections, undoEl);
                    ModelManagement.Load.LoadElementOperations.DeleteAllLoads(collections, sl);
                }
            }
            // The key list is emptied, so the geometry slab no longer refers to any computational
            // slab.
            _obj.SlabKeys.Clear();

            // Links are handled the same way: every link still present is deleted through
            // LinkOperations, and the list is then cleared.
            for (int i = _obj.LinkKeys.Count - 1; i >= 0; i--)
            {
                int linkKey = _obj.LinkKeys[i];
                if (collections.Links.Collection.ContainsKey(linkKey))
                {
                    Objects.ComputationalElements.Link l = collections.Links.Get(linkKey).GetAs<Objects.ComputationalElements.Link>();
                    ModelManagement.ComputationalElementsOperations.LinkOperations.Delete(collections, l);
                }
            }
            _obj.LinkKeys.Clear();

        }

        /// <summary>
        /// Copies every directly selected slab, shifted by dx. The return value is true when a copy
        /// was rejected, which also ends the loop.
        /// </summary>
        internal static bool DoCopy(ModelLibrary.Collections collections, Microsoft.Xna.Framework.Vector3 dx)
        {
            Objects.Node np;
            int j;
            bool Cancel = false;

            foreach (Objects.GeometrySlab q in ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection.Values)
            {
                // The clone starts unselected, with a null Name and IsGeometryModified set. Its
                // frame origin is moved by dx, but SetGeometry in AddInCollection later sets the
                // origin again from the translated node 0.
                Objects.GeometrySlab q2 = q.Clone<Objects.GeometrySlab>();
                q2.Selected = false;
                q2.Name = null;
                q2.IsGeometryModified = true;
                q2.ReferenceSystem.Origin = q2.ReferenceSystem.Origin + dx;

                j = -1;
                // j follows the position of each key, so the translated node's key replaces the
                // key at the same index in the clone.
                foreach (int keyNode in q.NodeKeys)
                {
                    j++;

                    np = collections.Nodes.Get(keyNode).GetAs<Objects.Node>();
                    // TranslateNode receives the original node and dx. Its returned node supplies
                    // the key the copy uses.
                    np = NodeOperations.TranslateNode(ref collections, np, dx);
                    q2.NodeKeys[j] = np.Key;
                }

                // AddInCollection runs the duplicate and degeneracy checks on each copy. The first
                // rejection stops the loop, and copies added before it remain.
                Cancel = AddInCollection(ref collections, q2);
                if (Cancel) break;
            }
            return Cancel;
        }
        #endregion

        /// <summary>
        /// Builds one position per node key and passes them to DisplacementsCurrent with OnlyDispl
        /// true. The result is therefore always four zero vectors, whatever the node positions or
        /// key count.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector3[] GetNodeDisplacement(ModelLibrary.Collections collections, Objects.GeometrySlab q)
        {
            Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[q.NodeKeys.Count];

            int currentIndex = 0;
            foreach (int keyNode in q.NodeKeys)
            {
                vectemp[currentIndex++] = collections.Nodes.Get(keyNode).GetAs<Objects.Node>().Point;
            }
            vectemp = GeometrySlabOperations.DisplacementsCurrent(q, 1f, vectemp, true);
            return vectemp;
        }

        #region Excel import/export

        /// <summary>
        /// Get Excel headers for geometry slab input 1
        /// </summary>
        /// <param name="q">Geometry slab</param>
        /// <returns>List of Excel headers</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersGeometrySlabInput1(Objects.GeometrySlab q)
        {
            // Header row: Id, then one NodeN column per node key, numbered from 1. Four keys give
            // Id, Node1, Node2, Node3, Node4.
            List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>();
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Id", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            int i = 0;
            foreach (int keyNode in q.NodeKeys)
                headers.Add(new ExcelLibrary.Excel.ExcelHeader("Node" + (++i).ToString(), UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));

            return headers;
        }

        /// <summary>
        /// Get Excel headers dimensions for geometry slab input 1
        /// </summary>
        /// <param name="q">Geometry slab</param>
        /// <returns>List of Excel headers dimensions</returns>
        public static List<object> GetExcelHeadersDimensionGeometrySlabInput1(Objects.GeometrySlab q)
        {
            // Five fixed Unitless entries come first, followed by one Unitless entry per node key.
            List<object> headersDimension = new List<object>();
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);

            foreach (int keyNode in q.NodeKeys)
                headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);

            return headersDimension;
        }

        /// <summary>
        /// Get Excel values for geometry slab input 1
        /// </summary>
        /// <param name="q">Geometry slab</param>
        /// <returns>List of Excel values</returns>
        public static List<object> GetExcelValuesGeometrySlabInput1(ModelLibrary.Collections Collections, Objects.GeometrySlab q)
        {
            // Values follow the header order: the slab name, then each node key as a string.
            List<object> Values = new List<object>();
            Values.Add(q.Name);
            foreach (int keyNode in q.NodeKeys)
                Values.Add(keyNode.ToString());
            return Values;
        }

        /// <summary>
        /// Get Excel headers for geometry slab input 2
        /// </summary>
        /// <returns>List of Excel headers</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersGeometrySlabInput2()
        {
            // Seven text columns: identity, section, area-load template, and four line and point
            // load columns.
            List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>();
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Id", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Section", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("AreaLoad", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("LineLoad", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("LineLoadPoints", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("PointLoad", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("PointLoadPoint", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));

            return headers;
        }

        /// <summary>
        /// Get Excel headers dimensions for geometry slab input 2
        /// </summary>
        /// <returns>List of Excel headers dimensions</returns>
        public static List<object> GetExcelHeadersDimensionGeometrySlabInput2()
        {
            // Seven units matching the seven headers; the two point-location columns use "cm".
            List<object> headersDimension = new List<object>();
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add("cm");
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add("cm");
            return headersDimension;
        }

        /// <summary>
        /// Get Excel values for geometry slab input 2
        /// </summary>
        /// <param name="q">Geometry slab</param>
        /// <returns>List of Excel values</returns>
        public static List<object> GetExcelValuesGeometrySlabInput2(ModelLibrary.Collections Collections, Objects.GeometrySlab q)
        {
            List<object> Values = new List<object>();
            Values.Add(q.Name);
            // The section template is indexed directly, so SectionKey must exist in Templates. A
            // load template key that is not in Templates gives "-".
            Values.Add(Collections.Templates[q.SectionKey].Name);
            if (Collections.Templates.ContainsKey(q.LoadTemplateKey))
                Values.Add(Collections.Templates[q.LoadTemplateKey].Name);
            else
                Values.Add("-");

            // The line-load and point-load columns are always written as "-".
            Values.Add("-");
            Values.Add("-");
            Values.Add("-");
            Values.Add("-");

            return Values;
        }

        /// <summary>
        /// Get Excel headers for geometry slab displacements
        /// </summary>
        /// <returns>List of Excel headers</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersGDispl()
        {
            // Eight columns: analysis, slab, three translations and three rotations.
            List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>();
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Analysis", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GeometrySlab", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Ux", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Uy", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Uz", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Rx", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Ry", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Rz", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));

            return headers;
        }

        /// <summary>
        /// Get Excel headers dimensions for geometry slab displacements
        /// </summary>
        /// <returns>List of Excel headers dimensions</returns>
        public static List<object> GetExcelHeadersDimensionGDispl()
        {
            // Units line up with the headers: cm for the three translations and rad for the three
            // rotations.
            List<object> headersDimension = new List<object>();
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add("cm");
            headersDimension.Add("cm");
            headersDimension.Add("cm");
            headersDimension.Add("rad");
            headersDimension.Add("rad");
            headersDimension.Add("rad");

            return headersDimension;
        }

        /// <summary>
        /// Get Excel values for geometry slab displacements
        /// </summary>
        /// <param name="Analysis">Analysis</param>
        /// <param name="n">Geometry slab</param>
        /// <returns>List of Excel values</returns>
        public static List<object> GetExcelValuesGDispl(string Analysis, Objects.GeometrySlab n)
        {
            // Returns only the analysis and slab name, two of the eight header columns.
            return new List<object> { Analysis, n.Name };
        }

        /// <summary>
        /// Get Excel headers for geometry slab node displacements
        /// </summary>
        /// <returns>List of Excel headers</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersNodeDispl()
        {
            // Six columns: analysis, slab, node number and three translations.
            List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>();
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Analysis", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GeometrySlab", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Node", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Ux", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Uy", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Uz", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));

            return headers;
        }

        /// <summary>
        /// Get Excel headers dimensions for geometry slab node displacements
        /// </summary>
        /// <returns>List of Excel headers dimensions</returns>
        public static List<object> GetExcelHeadersDimensionNodeDispl()
        {
            // The three translation columns are in cm; the others are unitless.
            List<object> headersDimension = new List<object>();
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add("cm");
            headersDimension.Add("cm");
            headersDimension.Add("cm");

            return headersDimension;
        }

        /// <summary>
        /// Get Excel values for geometry slab node displacements
        /// </summary>
        /// <param name="Analysis">Analysis</param>
        /// <param name="q">Geometry slab</param>
        /// <returns>List of Excel values</returns>
        public static List<object> GetExcelValuesNodeDispl(string Analysis, Objects.GeometrySlab q, int i, ref Microsoft.Xna.Framework.Vector3[] points)
        {
            // The node number is written 1-based (i + 1), and its coordinates come from points[i].
            // The points array is read through ref but never reassigned.
            return new List<object> { Analysis, q.Name, i + 1, points[i].X, points[i].Y, points[i].Z };
        }

        /// <summary>
        /// Get Excel headers for geometry slab edges stress
        /// </summary>
        /// <returns>List of Excel headers</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersStressEdges()
        {
            // Ten columns: analysis, slab, edge, interface, three forces and three moments.
            List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>();
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Analysis", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GeometrySlab", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Edge", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Interface", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Fx", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Fy", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Fz", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Mx", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("My", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Mz", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));

            return headers;
        }

        /// <summary>
        /// Get Excel headers dimensions for geometry slab edges stress
        /// </summary>
        /// <returns>List of Excel headers dimensions</returns>
        public static List<object> GetExcelHeadersDimensionStressEdges()
        {
            // kN for forces and kNcm for moments, aligned with the header order.
            List<object> headersDimension = new List<object>();
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add("kN");
            headersDimension.Add("kN");
            headersDimension.Add("kN");
            headersDimension.Add("kNcm");
            headersDimension.Add("kNcm");
            headersDimension.Add("kNcm");

            return headersDimension;
        }

        /// <summary>
        /// Get Excel values for geometry slab edges stress
        /// </summary>
        /// <param name="Analysis">Analysis</param>
        /// <param name="q">Geometry slab</param>
        /// <param name="i">Index</param>
        /// <param name="_interf">Interface</param>
        /// <returns>List of Excel values</returns>
        public static List<object> GetExcelValuesStressEdges(string Analysis, Objects.GeometrySlab q, int i, Objects.Interface _interf)
        {
            // The edge is written 1-based as i + 1. Forces and bending moments are read from the
            // interface's Status.
            return new List<object> { Analysis,
                q.Name, i + 1, _interf.Name,
                _interf.Status.Forces.X,
                _interf.Status.Forces.Y,
                _interf.Status.Forces.Z,
                _interf.Status.BendingMoments.X,
                _interf.Status.BendingMoments.Y,
                _interf.Status.BendingMoments.Z };
        }

        /// <summary>
        /// Get Excel headers for geometry slab shear
        /// </summary>
        /// <returns>List of Excel headers</returns>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersGeometrySlabShear()
        {
            // Eleven shear-related column titles.
            List<ExcelLibrary.Excel.ExcelHeader> headers = new List<ExcelLibrary.Excel.ExcelHeader>();
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Analysis", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GeometrySlab", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Type", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Gamma", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("V", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("N", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("Vu", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GammaP_pos", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GammaP_neg", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GammaU_pos", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelLibrary.Excel.ExcelHeader("GammaU_neg", UtilityLibrary.Tipi.ExcelHeaderTypeEnum.String));

            return headers;
        }

        /// <summary>
        /// Get Excel headers dimensions for geometry slab shear
        /// </summary>
        /// <returns>List of Excel headers dimensions</returns>
        public static List<object> GetExcelHeadersDimensionGeometrySlabShear()
        {
            // Two unit entries, one each for the analysis and slab columns.
            List<object> headersDimension = new List<object>();
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            headersDimension.Add(UtilityLibrary.DefaultValues.Unitless);
            return headersDimension;
        }

        /// <summary>
        /// Get Excel values for geometry slab shear
        /// </summary>
        /// <param name="analysis">Analysis</param>
        /// <param name="n">Geometry slab</param>
        /// <returns>List of Excel values</returns>
        public static List<object> GetExcelValuesGeometrySlabShear(string analysis, Objects.GeometrySlab n)
        {
            // Two values: the analysis name and the slab name.
            List<object> Values = new List<object>();
            Values.Add(analysis);
            Values.Add(n.Name);
            return Values;
        }

        #endregion Excel import/export



        /// <summary>
        /// Check if the template is used by any GeometrySlab
        /// </summary>
        /// <param name="t">Template</param>
        /// <param name="collections">Model collections</param>
        /// <returns>True if the template is used, false otherwise</returns>
        public static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, ModelLibrary.Collections collections)
        {
            // Counts the slabs that use the template; any count above zero means the template is
            // in use.
            int count = collections.GeometrySlabs.Collection.Values.Cast<Objects.GeometrySlab>()
                .Where(q => CatchIfTemplateIsUsed(t, q)).AsParallel().Count();

            return count > 0;
        }
        private static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, Objects.GeometrySlab q)
        {
            // WindLoad templates are compared with LoadTemplateKey, and SlabCompositeSection
            // templates with SectionKey. Any other purpose type returns false.
            switch (t.PurposeType)
            {
                case UtilityLibrary.Tipi.PurposeTypeEnum.WindLoad:
                    if (q.LoadTemplateKey == t.Key)
                        return true;
                    break;

                case UtilityLibrary.Tipi.PurposeTypeEnum.SlabCompositeSection:
                    if (q.SectionKey == t.Key)
                        return true;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Find snap
        /// </summary>
        /// <param name="found">List of snap points</param>
        /// <param name="ViewDirection">View direction</param>
        /// <param name="collections">Model collections</param>
        /// <param name="ray">Ray</param>
        /// <param name="toll">Tolerance</param>
        /// <param name="PointIsInTopPlane">True if the point is in top plane, false otherwise</param>
        /// <param name="PointIsInBottomPlane">True if the point is in bottom plane, false otherwise</param>
        internal static bool FindSnap(ref List<Objects.Others.SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, Microsoft.Xna.Framework.Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse)
        {
            // With the layer hidden, no snap is searched. Otherwise slabs are tried in collection
            // order, and the first slab that yields a snap ends the search with true.
            if (!ModelDrawer.GeometrySlabSettings.IsVisible) return false;
            foreach (Objects.GeometrySlab q in collections.GeometrySlabs.Collection.Values)
            {
                // Every slab is checked with the Perspective view type, whatever the caller's
                // view.
                if (FindSnap(ref found, ViewDirection, UtilityLibrary.Tipi.ViewTypeEnum.Perspective, collections, q, ray, toll, PointIsInTopPlane, PointIsInBottomPlane)) return true;
            }
            return false;
        }

        private static bool FindSnap(ref List<Objects.Others.SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, UtilityLibrary.Tipi.ViewTypeEnum ViewType, ModelLibrary.Collections collections, Objects.GeometrySlab q, Microsoft.Xna.Framework.Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            // Invisible slabs contribute no snap points.
            if (!IsVisible(collections, ViewDirection, ViewType, q)) return false;

            // The branch follows ModelDrawer.SlabSettings.IsExtruded, not the GeometrySlab
            // settings used for drawing.
            if (ModelDrawer.SlabSettings.IsExtruded)
            {
                // Both arrays come from the seven-argument GetPatchVertices, so they hold raw node
                // positions: top in order 0..3, bottom in order 3..0.
                Microsoft.Xna.Framework.Vector3[] TopVertices = GetPatchVertices(ref collections, q, 0, 1, 2, 3, false);
                if (ModelSnapOperations.FindSnap(ref found, TopVertices, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    TopVertices = null;
                    return true;
                }
                Microsoft.Xna.Framework.Vector3[] BottomVertices = GetPatchVertices(ref collections, q, 3, 2, 1, 0, false);
                if (ModelSnapOperations.FindSnap(ref found, BottomVertices, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    TopVertices = null;
                    BottomVertices = null;
                    return true;
                }

                // Because the bottom array is reversed, BottomVertices[3 − i] is the same node as
                // TopVertices[i]. Each pair is a vertical-edge candidate at the corner's position.
                Microsoft.Xna.Framework.Vector3[] Twins = new Microsoft.Xna.Framework.Vector3[2];
                for (int i = 0; i < 4; i++)
                {
                    Twins[0] = TopVertices[i];
                    Twins[1] = BottomVertices[3 - i];
                    if (ModelSnapOperations.FindSnap(ref found, Twins, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        Twins = null;
                        TopVertices = null;
                        BottomVertices = null;
                        return true;
                    }
                }
                Twins = null;
                TopVertices = null;
                BottomVertices = null;

                // None of the faces or corner pairs gave a snap.
                return false;
            }
            else
            {
                // Flat slabs get one snap search over their four corners in order 0..3.
                Microsoft.Xna.Framework.Vector3[] CurrentVertices = GetPatchVertices(ref collections, q, 0, 1, 2, 3, false);
                bool res = ModelSnapOperations.FindSnap(ref found, CurrentVertices, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true);
                CurrentVertices = null;
                return res;

            }
        }

        internal static void SetGroupKey(Objects.Object.GroupObjects gr, ModelLibrary.Collections Collections, Objects.GeometrySlab geometrySlab)
        {
            // The group key is set on the slab and on every computational slab and link it lists.
            // Those keys are indexed directly, so each must exist in Slabs and Links.
            geometrySlab.KeyGroupObjects = gr.Key;
            foreach (int slabKey in geometrySlab.SlabKeys)
            {
                Collections.Slabs.Collection[slabKey].KeyGroupObjects = gr.Key;
            }
            foreach (int linkKey in geometrySlab.LinkKeys)
            {
                Collections.Links.Collection[linkKey].KeyGroupObjects = gr.Key;
            }
        }
    }

}
