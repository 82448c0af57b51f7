/*
 * Handles line restraints placed on the geometry: their length, visibility, ray picking, rectangle
 * selection, snapping, drawing, duplicate-checked insertion, deletion, copying and meshing. Each
 * restraint is defined by two node keys, and its drawn and snapped body is a box built from the
 * widths B, Dy and H. Once meshed, a restraint instead owns the Restraint elements listed in
 * RestraintKeys, and several methods switch on whether that list is empty. Picking and drawing use
 * the meshed restraints when there are any, and the computed box otherwise. Snapping looks only at
 * unmeshed ones. Visibility depends on the static ModelDrawer settings and the drawing planes, and
 * selection results go into the static ModelSelector collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XNALibrary.UIDeviceControl;
using Microsoft.Xna.Framework;
using static UtilityLibrary.Software;
using UtilityLibrary;
using Objects;
using Microsoft.Xna.Framework.Graphics;
using XNALibrary.Geometry;
using System.Diagnostics.Eventing.Reader;
using System.Xml.Linq;
using Objects.Others;
using ModelManagement.Mesher;
using UtilityLibrary.Matematics;
using System.Threading;
using EventLoggerAndDebug;
using Objects.Object;
using static ModelManagement.GeometryElementsOperations.GeometryLineRestraintOperations;
using System.Windows;
using Objects.Template;
using ModelLibrary;
using UtilityLibrary.Tipi;
using System.Collections.Concurrent;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Holds no state of its own; every method works on the Collections passed in plus static state
    /// in ModelDrawer, ModelSelector, ModelDesigner and DrawingPlane.
    /// </summary>
    public static class GeometryLineRestraintOperations
    {

        /// <summary>
        /// Returns the straight distance between the first two nodes in NodeKeys; for nodes at
        /// (0,0,0) and (3,4,0) the result is 5. Both keys must exist in Nodes, because nothing here
        /// checks for them.
        /// </summary>
        public static float GetLength(Collections Collections, GeometryLineRestraint f)
        {
            Vector3 v = new Vector3();
            v = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            v -= Collections.Nodes.Collection[f.NodeKeys[1]].Point;
            return v.Length();
        }

        /// <summary>
        /// Finds the visible restraint whose meshed restraints are hit nearest along the ray. It
        /// returns false with gr and Distance null when the restraint layer is hidden or nothing is
        /// hit.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out GeometryLineRestraint gr, out float? Distance)
        {
            bool result = false;
            gr = null;
            Distance = null;

            if (!ModelDrawer.GeometryLineRestraintSettings.IsVisible)
            {
                return result;
            }

            // Ray is a struct passed by value, so normalizing changes only this copy and leaves
            // the caller's ray alone.
            Ray.Direction.Normalize();
            float? MinDistance = null;
            float? DistanceTemp = null;
            int indexGeometryLineRestraint = 0;
            foreach (GeometryLineRestraint GeometryLineRestraint in Collections.GeometryLineRestraints.Collection.Values)
            {
                if (GeometryLineRestraintOperations.IsVisible(Collections, _camera, GeometryLineRestraint))
                {
                    if (RayIntersect(Collections, GeometryLineRestraint, Ray, out DistanceTemp))
                    {
                        result = true;
                        // Keeps the strictly smaller distance, so on a tie the restraint met first
                        // in the collection order wins; the first hit always sets the key because
                        // MinDistance is still null.
                        if (MinDistance == null || DistanceTemp < MinDistance)
                        {
                            MinDistance = DistanceTemp;
                            indexGeometryLineRestraint = GeometryLineRestraint.Key;
                        }
                    }
                }
            }

            if (result)
            {
                // The winner is looked up again by key; indexGeometryLineRestraint is only read
                // here, when result guarantees it was assigned.
                gr = Collections.GeometryLineRestraints.Get(indexGeometryLineRestraint).GetAs<GeometryLineRestraint>();
                Distance = MinDistance;
            }
            return result;
        }

        /// <summary>
        /// A restraint counts as hit only through the Restraint elements in its RestraintKeys, so
        /// one that has not been meshed yet is never picked. Keys missing from Restraints are
        /// skipped.
        /// </summary>
        public static bool RayIntersect(Collections Collections, GeometryLineRestraint gr, Ray ray, out float? Distance)
        {

            Distance = null;

            foreach (int inzKey in gr.RestraintKeys)
            {
                if (Collections.Restraints.ContainsKey(inzKey))
                {
                    if (Collections.Restraints.Get(inzKey).GetAs<Restraint>().IsRayIntersect(ray, ModelDrawer.GeometryLineRestraintSettings.IsExtruded, false, out Distance))
                    {
                        // Returns on the first restraint that reports a hit, not the nearest one,
                        // and Distance is whatever that restraint's IsRayIntersect wrote.
                        return true;
                    }
                }
            }
            return false;
        }
        private static bool RayIntersectLateralSurfaces(Ray ray, GeometryLineRestraint gr, ref Vector3[] vectemp, float Length, ref float? Distance)
        {


            Distance = null;
            float? distancetemp = null;

            Vector3 V1 = vectemp[0];
            Vector3 V2 = vectemp[1];
            Vector3 V3 = vectemp[2];
            Vector3 V4 = vectemp[3];

            Vector3 depthOffset = -gr.H * gr.ReferenceSystem.e3;
            Vector3 pl1 = V1 + depthOffset;
            Vector3 pl2 = V2 + depthOffset;
            Vector3 pl3 = V3 + depthOffset;
            Vector3 pl4 = V4 + depthOffset;

            if (PickingEngine.RayIntersectsPatch(ref ray, ref V1, ref V2, ref V3, ref V4, ref distancetemp))
            {
                Operations.CheckDistance(ref Distance, distancetemp);
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref pl4, ref pl3, ref pl2, ref pl1, ref distancetemp))
            {
                Operations.CheckDistance(ref Distance, distancetemp);
            }

            if (PickingEngine.RayIntersectsPatch(ref ray, ref pl1, ref pl2, ref V2, ref V1, ref distancetemp))
            {
                Operations.CheckDistance(ref Distance, distancetemp);
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref pl2, ref pl3, ref V3, ref V2, ref distancetemp))
            {
                Operations.CheckDistance(ref Distance, distancetemp);
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref pl3, ref pl4, ref V4, ref V3, ref distancetemp))
            {
                Operations.CheckDistance(ref Distance, distancetemp);
            }
            if (PickingEngine.RayIntersectsPatch(ref ray, ref pl4, ref pl1, ref V1, ref V4, ref distancetemp))
            {
                Operations.CheckDistance(ref Distance, distancetemp);
            }
            if (Distance != null)
                return true;

            return false;






        }

        /// <summary>
        /// Uses the camera's current view direction for the check below.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera _camera, GeometryLineRestraint f) { return IsVisible(Collections, _camera.ViewDirection, f); }
        /// <summary>
        /// A restraint is visible only when both the global layer setting and its own Visible flag
        /// are on. In the FEP view and in 2D views it is then hidden when it falls outside the
        /// drawing planes, while 3D views apply no plane test.
        /// </summary>
        public static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, GeometryLineRestraint f)
        {
            bool visible = ModelDrawer.GeometryLineRestraintSettings.IsVisible && f.Visible;
            if (visible)
            {
                if (ViewDirection == ViewDirectionEnum.FEP)
                {

                    // ALLERTA turns false as soon as one endpoint fails the plane test, and
                    // countredpoint counts the failures.
                    bool ALLERTA = true;
                    int countredpoint = 0;
                    // When the top and bottom planes coincide, the two-argument plane test is
                    // used; otherwise the call passes an extra true.
                    if (DrawingPlane.TopPlane == DrawingPlane.BottomPlane)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[f.NodeKeys[i]].Point, false))
                                ALLERTA = ALLERTA && true;
                            else { ALLERTA = ALLERTA && false; countredpoint++; }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[f.NodeKeys[i]].Point, false, true))
                                ALLERTA = ALLERTA && true;
                            else { ALLERTA = ALLERTA && false; countredpoint++; }
                        }
                    }
                    // Hiding requires both endpoints outside. With one endpoint out, countredpoint
                    // is 1 and the restraint stays visible; with both out it is 2 and it is
                    // hidden.
                    if (ALLERTA == false && countredpoint > 1)
                    {
                        visible = false;
                    }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {

                    // Same endpoint test as the FEP branch, but always with the two-argument call,
                    // whatever the plane spacing.
                    bool ALLERTA = true;
                    int countredpoint = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[f.NodeKeys[i]].Point, false))
                            ALLERTA = ALLERTA && true;
                        else { ALLERTA = ALLERTA && false; countredpoint++; }
                    }
                    if (ALLERTA == false && countredpoint > 1)
                    {
                        visible = false;
                    }
                }
            }
            return visible;
        }

        /// <summary>
        /// Returns true when glr was rejected as a duplicate and false when it was inserted, so
        /// callers such as DoCopy treat true as a stop signal.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, Objects.GeometryLineRestraint glr)
        {
            if (CatchSame(collections, glr))
            {
                    // The warning is shown and the indirect selection is cleared before returning,
                    // and glr is never inserted.
                    MessageBoxWindow.Show("GeometryLineRestraint is coincident with another existing GeometryLineRestraint!",
                    NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // Insertion into the model comes first; then glr is added to the indirect selection
            // under a fresh newKey, and finally it is registered in its group using glr.Key.
            collections.GeometryLineRestraints.Insert(glr);
            int newkey = ModelSelector.CollectionsIndirectSelected.GeometryLineRestraints.newKey;
            ModelSelector.CollectionsIndirectSelected.GeometryLineRestraints.Collection.TryAdd(newkey, glr);
            ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(collections, glr.KeyGroupObjects, glr.Key, glr.TypeElem);

            return false;
        }

        /// <summary>
        /// Two restraints count as the same when their node keys match position by position after
        /// both arrays go through Operations.OrdinaVettore. An empty collection short-circuits to
        /// false.
        /// </summary>
        public static bool CatchSame(Collections Collections, GeometryLineRestraint LineRestr)
        {
            if (Collections.GeometryLineRestraints.Count == 0)
                return false;
            // The freshly allocated array is replaced at once by a reference to
            // LineRestr.NodeKeys; only the result of OrdinaVettore stored in t is used for
            // comparing.
            int[] GeometryLineRestrNodeKeys = new int[LineRestr.NodeKeys.Length];
            GeometryLineRestrNodeKeys = LineRestr.NodeKeys;
            GeometryLineRestraint t = new GeometryLineRestraint();
            t.NodeKeys = Operations.OrdinaVettore(GeometryLineRestrNodeKeys);

            int[] tempNodeKeys;

            foreach (GeometryLineRestraint GeometryLineRestraint in Collections.GeometryLineRestraints.Collection.Values)
            {
                tempNodeKeys = new int[GeometryLineRestraint.NodeKeys.Length];
                tempNodeKeys = Operations.OrdinaVettore(GeometryLineRestraint.NodeKeys);
                bool CheckIfItIsTheSame = true;


                // The loop length comes from the stored restraint, so both restraints are expected
                // to have the same number of node keys.
                for (int i = 0; i < GeometryLineRestraint.NodeKeys.Length; i++)
                {
                    CheckIfItIsTheSame = (CheckIfItIsTheSame && tempNodeKeys[i] == t.NodeKeys[i]);
                }

                if (CheckIfItIsTheSame == true)
                {
                    return true;
                }


            }
            return false;
        }


        /// <summary>
        /// Marks unselected restraints whose projected segment satisfies the rectangle. In
        /// IntersectMode, one endpoint inside or the segment crossing the rectangle is enough;
        /// otherwise both endpoints must be inside. Bounds are inclusive.
        /// </summary>
        public static void CatchInRectangularSelection(Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, Collections Collections)
        {
            int indexEnd = 2;
            Vector3[] Punti = new Vector3[indexEnd];
            Vector3 media;
            bool isInRegion;
            Ray CamRay = Camera.CameraRay;
            foreach (GeometryLineRestraint gr in Collections.GeometryLineRestraints.Collection.Values)
            {
                if (!gr.Selected)
                {
                    // Punti is reused across iterations, so each pass overwrites both endpoints
                    // before use.
                    Punti[0] = Collections.Nodes.Get(gr.NodeKeys[0]).Point;
                    Punti[1] = Collections.Nodes.Get(gr.NodeKeys[1]).Point;
                    // Midpoint of the two endpoints: (0,0,0) and (2,4,6) give (1,2,3).
                    media = Punti[0] + Punti[1];
                    media.X = 0.5f * media.X;
                    media.Y = 0.5f * media.Y;
                    media.Z = 0.5f * media.Z;

                    // Only restraints whose midpoint lies in front of the camera are considered,
                    // so segments behind the eye are never selected even if their projection falls
                    // inside the rectangle.
                    if (Vector3.Dot(Vector3.Subtract(media, CamRay.Position), CamRay.Direction) > 0)
                    {
                        if (IntersectMode)
                        {
                            isInRegion = false;
                            for (int i = 0; i < indexEnd; i++)
                            {
                                Vector3 projectedPosition = Camera.Project(Punti[i]);
                                // Breaks on the first endpoint inside, so isInRegion stays true;
                                // if neither endpoint is inside, the edge-crossing test below
                                // decides.
                                isInRegion = projectedPosition.X >= Xmin && projectedPosition.X <= Xmax && projectedPosition.Y >= Ymin && projectedPosition.Y <= Ymax;
                                if (isInRegion)
                                {
                                    break;
                                }
                            }
                            if (!isInRegion)
                            {
                                Vector3 projectedPosition0 = Camera.Project(Punti[0]);
                                Vector3 projectedPosition1 = Camera.Project(Punti[1]);
                                isInRegion = ModelOperations.CheckIfLineIntersectRectangleSelection(projectedPosition0, projectedPosition1, Xmin, Xmax, Ymin, Ymax);
                            }
                        }
                        else
                        {
                            isInRegion = true;
                            for (int i = 0; i < indexEnd; i++)
                            {
                                Vector3 projectedPosition = Camera.Project(Punti[i]);
                                // Window mode: the AND across both endpoints means one endpoint
                                // outside rejects the restraint.
                                isInRegion = isInRegion && (projectedPosition.X >= Xmin && projectedPosition.X <= Xmax && projectedPosition.Y >= Ymin && projectedPosition.Y <= Ymax);
                            }
                        }

                        if (isInRegion == true)
                        {
                            // Newly selected restraints go into the direct selection under a fresh
                            // key; already selected ones were skipped above, which prevents adding
                            // them twice.
                            gr.Selected = true;
                            int newkey = ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.newKey;
                            ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.Collection.TryAdd(newkey, gr);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Object snap on restraints attached to the last node of ModelDesigner.Nodes. The ray is
        /// intersected with a plane through each segment, and the hit is projected onto the
        /// segment; a hit is kept if it lies within the segment and within R of the line. Returns
        /// the point and key of the best hit.
        /// </summary>
        public static bool CatchOsnapNear(Camera Camera, Collections Collections, Ray Ray, float R, bool IsInDrawingPlane, out int GFkey, out Vector3 Point)
        {
            bool result = false;
            float? MinDistance = null;
            Point = Vector3.Zero;
            GFkey = 0;

            if (ModelDesigner.Nodes.Count == 0)
            {
                return result;
            }

            Node LastNode = ModelDesigner.Nodes.LastNode();

            Ray.Direction.Normalize();
            Vector3 cross;
            float D;


            Vector3 CamPositio_in_the_cross_prod = Ray.Direction;
            Vector3 hitPointPlane = new Vector3();

            // The keys in LastNode.GeometryFrameConnected are used directly as keys into
            // GeometryLineRestraints, so each one must exist there.
            foreach (int t in LastNode.GeometryFrameConnected)
            {
                GeometryLineRestraint GF = Collections.GeometryLineRestraints.Collection[t];
                Node Node1 = Collections.Nodes.Collection[GF.NodeKeys[0]];
                Node Node2 = Collections.Nodes.Collection[GF.NodeKeys[1]];



                Vector3 Direzione = Node2.Point - Node1.Point;
                Direzione.Normalize();
                Vector3 UP_in_the_cross_prod = Camera.CameraUPvector;
                // Builds a second axis perpendicular to both the view direction and the camera up
                // vector; together with the up vector it gives two directions for building a plane
                // through the segment.
                Vector3 Blue_Green_in_the_cross_prod = Vector3.Cross(CamPositio_in_the_cross_prod, UP_in_the_cross_prod);

                float dotproduct1 = Vector3.Dot(Direzione, UP_in_the_cross_prod);
                float dotproduct2 = Vector3.Dot(Direzione, Blue_Green_in_the_cross_prod);
                Vector3 NormalCombo_to_Plane = new Vector3();
                // The plane normal is cross(Direzione, axis). The up axis is used unless the
                // segment has no up component but does lie along the second axis. When the segment
                // is perpendicular to both axes (along the view ray), no plane is built and the
                // restraint is skipped.
                if (dotproduct1 != 0 && dotproduct2 != 0)
                {
                    NormalCombo_to_Plane = Vector3.Cross(Direzione, UP_in_the_cross_prod);
                }
                else if (dotproduct1 != 0 && dotproduct2 == 0)
                {
                    NormalCombo_to_Plane = Vector3.Cross(Direzione, Blue_Green_in_the_cross_prod);
                }
                else if (dotproduct1 == 0 && dotproduct2 == 0)
                {
                    continue;
                }
                else if (dotproduct1 == 0 && dotproduct2 != 0)
                {
                    NormalCombo_to_Plane = Vector3.Cross(Direzione, UP_in_the_cross_prod);
                }




                // Plane in (a,b,c,d) form with d = -n·Node1, so Node1 satisfies a·x+b·y+c·z+d = 0
                // and the plane contains the segment.
                if (Operations.FindIntersectionRayAndPlane(new Vector4(NormalCombo_to_Plane.X,
                                    NormalCombo_to_Plane.Y,
                                    NormalCombo_to_Plane.Z,
                                        -NormalCombo_to_Plane.X * Node1.X
                                        - NormalCombo_to_Plane.Y * Node1.Y
                                        - NormalCombo_to_Plane.Z * Node1.Z),
                                        Ray,
                                        out hitPointPlane))
                {
                    Vector3 hitPoint = new Vector3();
                    Vector3 offsetCross = Vector3.Cross(hitPointPlane - Node1.Point, Direzione);
                    float offsetCrossLength = offsetCross.Length();
                    // dotproduct is the distance along the unit direction from Node1 to the
                    // projection of the hit, and offsetCrossLength is the perpendicular distance
                    // to the line. For Node1 (0,0,0), Node2 (10,0,0) and hit (4,0.5,0), these are
                    // 4 and 0.5, which pass with R = 1.
                    float dotproduct = Vector3.Dot(hitPointPlane - Node1.Point, Direzione);
                    float segmentLength = (Node2.Point - Node1.Point).Length();
                    if (dotproduct < 0 || dotproduct > segmentLength)
                    {
                        continue;
                    }
                    if (offsetCrossLength > R)
                    {
                        continue;
                    }

                    // The snapped point lies on the segment itself; the example above gives
                    // (4,0,0).
                    hitPoint = Node1.Point + Vector3.Multiply(Direzione, dotproduct);



                    Vector3 CamToPoint = Vector3.Subtract(hitPoint, Ray.Position);
                    // D is the distance of the snapped point along the normalized ray, used to
                    // rank hits.
                    D = Vector3.Dot(CamToPoint, Ray.Direction);
                    cross = Vector3.Cross(CamToPoint, Ray.Direction);
                    float distanceLinePoint = cross.Length();
                    // The first accepted hit is taken whatever the sign of D; later hits replace
                    // it only when D is positive and smaller.
                    if (MinDistance == null)
                    {
                        result = true;
                        MinDistance = D;
                        Point = hitPoint;
                        GFkey = t;
                    }
                    else
                    {
                        if (D > 0)
                        {
                            if (D < MinDistance)
                            {
                                result = true;
                                MinDistance = D;
                                Point = hitPoint;
                                GFkey = t;
                            }
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Draws a restraint as its meshed restraints when it has any, or else as a box computed
        /// from its nodes. Node markers are added only when exactly one element is selected.
        /// </summary>
        public static void Draw(ref GraphicsDevice dev, ref Camera Camera,
            Collections Collections, GeometryLineRestraint gr,
            Color BodyColor, float Alpha, Color BorderColor, float ThicknessBorder)
        {


            if (gr.RestraintKeys.Count > 0)
            {


                foreach (int restraintKey in gr.RestraintKeys)
                {


                    // Every key in RestraintKeys must exist in Restraints here, because unlike
                    // RayIntersect this loop does not check.
                    Collections.Restraints.Get(restraintKey).GetAs<Restraint>().Draw(BodyColor, BorderColor, -1, Alpha);


                }
            }
            else
            {

                // Top corners are offset from each node along its own Normal, from -B/2+Dy to
                // B/2+Dy; with B = 2 and Dy = 0.5 the offsets are -0.5 and 1.5.
                Vector3 P00 = Collections.Nodes.Collection[gr.NodeKeys[0]].GetAs<Node>().Point + gr.Normal[0] * (-gr.B / 2f + gr.Dy);
                Vector3 p10 = Collections.Nodes.Collection[gr.NodeKeys[1]].GetAs<Node>().Point + gr.Normal[1] * (-gr.B / 2f + gr.Dy);
                Vector3 p11 = Collections.Nodes.Collection[gr.NodeKeys[1]].GetAs<Node>().Point + gr.Normal[1] * (gr.B / 2f + gr.Dy);
                Vector3 p01 = Collections.Nodes.Collection[gr.NodeKeys[0]].GetAs<Node>().Point + gr.Normal[0] * (gr.B / 2f + gr.Dy);


                // The bottom face is the top face shifted by H against the reference system's e2
                // axis.
                Vector3 depthOffset = -gr.H * gr.ReferenceSystem.e2;
                Vector3 pl00 = P00 + depthOffset;
                Vector3 pl10 = p10 + depthOffset;
                Vector3 pl11 = p11 + depthOffset;
                Vector3 pl01 = p01 + depthOffset;


                // PL is reused for all six faces: top, then bottom in reversed corner order, then
                // the four sides. Each face is drawn as a filled patch and a closed outline.
                Vector3[] PL = new Vector3[4];
                PL[0] = P00;
                PL[1] = p10;
                PL[2] = p11;
                PL[3] = p01;

                Patch.Draw(ref PL, BodyColor, Alpha);
                Polyline.Draw(ref PL, true, BorderColor, ThicknessBorder);


                PL[0] = pl01;
                PL[1] = pl11;
                PL[2] = pl10;
                PL[3] = pl00;

                Patch.Draw(ref PL, BodyColor, Alpha);
                Polyline.Draw(ref PL, true, BorderColor, ThicknessBorder);


                PL[0] = pl00;
                PL[1] = pl10;
                PL[2] = p10;
                PL[3] = P00;

                Patch.Draw(ref PL, BodyColor, Alpha);
                Polyline.Draw(ref PL, true, BorderColor, ThicknessBorder);

                PL[0] = pl10;
                PL[1] = pl11;
                PL[2] = p11;
                PL[3] = p10;

                Patch.Draw(ref PL, BodyColor, Alpha);
                Polyline.Draw(ref PL, true, BorderColor, ThicknessBorder);

                PL[0] = pl11;
                PL[1] = pl01;
                PL[2] = p01;
                PL[3] = p11;

                Patch.Draw(ref PL, BodyColor, Alpha);
                Polyline.Draw(ref PL, true, BorderColor, ThicknessBorder);


                PL[0] = pl01;
                PL[1] = pl00;
                PL[2] = P00;
                PL[3] = p01;

                Patch.Draw(ref PL, BodyColor, Alpha);
                Polyline.Draw(ref PL, true, BorderColor, ThicknessBorder);



            }

            if (ModelSelector.NumOfElementsSelected == 1)
            {
                NodeOperations.Draw(gr.NodeKeys, gr.Selected);

            }




        }



        /// <summary>
        /// Stops at the first restraint that yields a snap, in collection order, and returns true.
        /// A hidden restraint layer gives false at once.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!ModelDrawer.GeometryLineRestraintSettings.IsVisible) return false;
            foreach (GeometryLineRestraint gr in collections.GeometryLineRestraints.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, gr, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Snaps only to the box of a visible, unmeshed restraint and returns false for meshed
        /// ones. The faces are tried in the same order as Draw, and the first face that reports a
        /// snap ends the search.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, Collections Collections, GeometryLineRestraint gr, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (IsVisible(Collections, ViewDirection, gr) == false) { return false; }
            if (gr.RestraintKeys.Count > 0)
            {
                return false;
            }
            Vector3[] Punti = new Vector3[2];
            Punti[0] = Collections.Nodes.Collection[gr.NodeKeys[0]].GetAs<Node>().Point;
            Punti[1] = Collections.Nodes.Collection[gr.NodeKeys[1]].GetAs<Node>().Point;
            // The box is first built in a local frame where x runs from 0 to the segment length L
            // along the segment and y spans the width B shifted by Dy. It is then mapped to global
            // coordinates through Operations.FramePolygonLocalToGlobal.
            float L = (Punti[1] - Punti[0]).Length();

            Vector3 p00 = new Vector3(0, -gr.B / 2 + gr.Dy, 0);
            Vector3 p10 = new Vector3(L, -gr.B / 2 + gr.Dy, 0);
            Vector3 p11 = new Vector3(L, gr.B / 2 + gr.Dy, 0);
            Vector3 p01 = new Vector3(0, gr.B / 2 + gr.Dy, 0);
            p00 = Operations.FramePolygonLocalToGlobal(Punti[0], Punti[1], p00, 0);
            p10 = Operations.FramePolygonLocalToGlobal(Punti[0], Punti[1], p10, 0);
            p11 = Operations.FramePolygonLocalToGlobal(Punti[0], Punti[1], p11, 0);
            p01 = Operations.FramePolygonLocalToGlobal(Punti[0], Punti[1], p01, 0);

            // The depth offset is added after the mapping, so the bottom face sits H below the top
            // along global Z rather than along a local axis, unlike Draw.
            Vector3 depthOffset = new Vector3(0, 0, -gr.H);
            Vector3 pl00 = p00 + depthOffset;
            Vector3 pl10 = p10 + depthOffset;
            Vector3 pl11 = p11 + depthOffset;
            Vector3 pl01 = p01 + depthOffset;


            Vector3[] PL = new Vector3[4];
            PL[0] = p00;
            PL[1] = p10;
            PL[2] = p11;
            PL[3] = p01;


            if (ModelSnapOperations.FindSnap(ref found,
                PL,
                ray,
                toll,
                PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                PL = null;
                return true;
            }

            PL[0] = pl01;
            PL[1] = pl11;
            PL[2] = pl10;
            PL[3] = pl00;
            if (ModelSnapOperations.FindSnap(ref found,
                                                PL,
                                                ray,
                                                toll,
                                                   PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                PL = null;
                return true;
            }
            PL[0] = pl00;
            PL[1] = pl10;
            PL[2] = p10;
            PL[3] = p00;
            if (ModelSnapOperations.FindSnap(ref found,
                PL,
                ray,
                toll,
                PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                PL = null;
                return true;
            }
            PL[0] = pl10;
            PL[1] = pl11;
            PL[2] = p11;
            PL[3] = p10;
            if (ModelSnapOperations.FindSnap(ref found,
                                                PL,
                                                ray,
                                                toll,
                                                   PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                PL = null;
                return true;
            }
            PL[0] = pl11;
            PL[1] = pl01;
            PL[2] = p01;
            PL[3] = p11;
            if (ModelSnapOperations.FindSnap(ref found,
                                                PL,
                                                ray,
                                                toll,
                                                   PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                PL = null;
                return true;
            }
            PL[0] = pl01;
            PL[1] = pl00;
            PL[2] = p00;
            PL[3] = p01;
            if (ModelSnapOperations.FindSnap(ref found,
                PL,
                ray,
                toll,
                PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                PL = null;
                return true;
            }


            PL = null;
            return false;
        }

        /// <summary>
        /// Does nothing unless the key is in the collection. The mesh restraints are removed first,
        /// then the endpoint nodes still present are added to the indirect selection, and the
        /// parent's key list is updated before the restraint itself is removed.
        /// </summary>
        internal static void Delete(Collections collections, GeometryLineRestraint _obj)
        {

            if (collections.GeometryLineRestraints.Collection.ContainsKey(_obj.Key) == true)
            {
                DeleteComputationalElements(collections, _obj);


                foreach (int i in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(i) == true)
                    {

                        Node node = collections.Nodes.Get(i).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                }
                if (_obj.ParentType != ElementTypeEnum.None)
                {
                    // The null-conditional calls make a missing parent, or a parent without a key
                    // list, a no-op instead of an error.
                    Element element = collections.TryGetElement(_obj.ParentKey, _obj.ParentType);
                    (element?.GetGeometryLineRestraintKeysList())?.Remove(_obj.Key);

                }

                collections.GeometryLineRestraints.RemoveByKey(_obj.Key);


            }
        }

        /// <summary>
        /// Deletes every meshed Restraint listed by the restraint and then empties the list. Keys
        /// with no matching Restraint are just dropped by the Clear.
        /// </summary>
        internal static void DeleteComputationalElements(Collections _collections, GeometryLineRestraint _obj)
        {
            // Walking from the end means that, if a Restraint.Delete call removes its own key from
            // RestraintKeys, the indices still to visit stay valid.
            for (int i = _obj.RestraintKeys.Count - 1; i >= 0; i--)
            {
                int restraintKey = _obj.RestraintKeys.ElementAt(i);

                if (_collections.Restraints.Collection.ContainsKey(restraintKey))
                {

                    _collections.Restraints.Get(restraintKey).GetAs<Restraint>().Delete(null);
                }
            }


            _obj.RestraintKeys.Clear();
        }


        /// <summary>
        /// Flags every restraint whose quadrilateral footprint overlaps the quadrilateral NodeList1
        /// as needing regeneration, based on the result code of
        /// Operations.FindIntersectionBetweenQuadrilaters.
        /// </summary>
        public static void FindNearRestraint(Collections collections, List<Vector3> NodeList1)
        {


            List<Vector3> vecs; List<Vector3> NodeList2 = new List<Vector3>();
            foreach (GeometryLineRestraint gr in collections.GeometryLineRestraints.Collection.Values)
            {
                // Footprint corners run node0+, node1+, node1-, node0- around the loop, using half
                // of B along each node's Normal with no Dy shift.
                NodeList2.Add((collections.Nodes.Get(gr.NodeKeys[0])).GetAs<Node>().Point + (gr.B / 2f) * gr.Normal[0]);
                NodeList2.Add((collections.Nodes.Get(gr.NodeKeys[1])).GetAs<Node>().Point + (gr.B / 2f) * gr.Normal[1]);
                NodeList2.Add((collections.Nodes.Get(gr.NodeKeys[1])).GetAs<Node>().Point - (gr.B / 2f) * gr.Normal[1]);
                NodeList2.Add((collections.Nodes.Get(gr.NodeKeys[0])).GetAs<Node>().Point - (gr.B / 2f) * gr.Normal[0]);
                for (int i = 0; i < 4; i++)
                {
                    int result = Operations.FindIntersectionBetweenQuadrilaters(out vecs, NodeList1, NodeList2);
                    if (result == 1 || result == 3)
                    {
                        // Only result codes 1 and 3 set IsGeometryModified; other codes leave the
                        // flag as it was.
                        gr.IsGeometryModified = true;
                    }
                }
                // NodeList2 is shared across restraints, so it must be cleared before the next
                // footprint is added.
                NodeList2.Clear();
            }
        }

        /// <summary>
        /// Meshes one restraint against every quad, then every solid, then every vertex. The
        /// element list, the counter and IsBuilding are passed by ref, so numbering continues
        /// across all three passes and the elements end up in one SortedList.
        /// </summary>
        public static SortedList<int, Element> Mesh(CancellationToken ct, Collections _collections, GeometryLineRestraint myGeometryLineRestraint)
        {
            SortedList<int, Element> Elements = new SortedList<int, Element>();
            int counter = 0;

            bool IsBuilding = true;

            foreach (Quad myQuad in _collections.Quads.Collection.Values)
            {
                RestraintMesher.MeshLineRestraintNearQuad(ct, _collections, myGeometryLineRestraint, myQuad, ref Elements, ref counter, ref IsBuilding);
            }

            foreach (Solid mySolid in _collections.Solids.Collection.Values)
            {
                RestraintMesher.MeshLineRestraintNearSolid(ct, _collections, myGeometryLineRestraint, mySolid, ref Elements, ref counter, ref IsBuilding);
            }

            foreach (Vertex myVertex in _collections.Vertices.Collection.Values)
            {
                RestraintMesher.MeshLineRestraintNearVertex(ct, _collections, myGeometryLineRestraint, myVertex, ref Elements, ref counter, ref IsBuilding);
            }

            return Elements;
        }

        /// <summary>
        /// Forces regeneration of every restraint, for example after a change that affects all of
        /// them.
        /// </summary>
        internal static void SetAllGeometryModified(Collections collections)
        {
            foreach (GeometryLineRestraint gr in collections.GeometryLineRestraints.Collection.Values)
            {
                gr.IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Forwards unchanged to Interface.GetForces, which fills values.
        /// </summary>
        internal static void GetForces(Collections coll, List<Element> elements, Objects.Analyses.Analysis an, int AnalysisKey, int Combination, int TotalStep, Vector3? G, double[] coeff, out double[] values)
        {

           Interface.GetForces(coll, elements, an, AnalysisKey, Combination, TotalStep, G, coeff, out values);
        }



        /// <summary>
        /// True when the check below succeeds for at least one restraint. The test runs in
        /// parallel, and with no restraints in the model the answer is false.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            return collections.GeometryLineRestraints.Collection.Values.AsParallel().Cast<GeometryLineRestraint>().Where(f => CatchIfTemplateIsUsed(collections, t, f)).Count() > 0;
        }

        /// <summary>
        /// For load templates the answer comes from LoadElements and does not depend on f. All and
        /// every other purpose type give false.
        /// </summary>
        private static bool CatchIfTemplateIsUsed(Collections coll, TemplateBase t, GeometryLineRestraint f)
        {
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                    return (coll.LoadElements.CatchIfTemplateIsUsed(t));
                case PurposeTypeEnum.All:

                default:
                    return false;
            }


        }

        /// <summary>
        /// Copies each directly selected restraint shifted by dx, with translated nodes, and
        /// inserts it through AddInCollection. It returns true as soon as one copy is rejected as a
        /// duplicate, which leaves later selected restraints uncopied.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {

            foreach (GeometryLineRestraint geometryLineRestraint in ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.Collection.Values)
            {

                // Both the source and the copy are flagged for regeneration.
                geometryLineRestraint.IsGeometryModified = true;
                GeometryLineRestraint new_GeometryLineRestraint = geometryLineRestraint.Clone<GeometryLineRestraint>();
                new_GeometryLineRestraint.Selected = false;
                new_GeometryLineRestraint.IsGeometryModified = true;
                new_GeometryLineRestraint.Name = null;
                // Only the reference origin is shifted here; an origin of (2,3,0) with dx (1,0,0)
                // becomes (3,3,0). The copy is detached from any parent and given no name.
                new_GeometryLineRestraint.ReferenceSystem.Origin = new_GeometryLineRestraint.ReferenceSystem.Origin + dx;
                new_GeometryLineRestraint.ParentKey = -1;
                new_GeometryLineRestraint.ParentType = ElementTypeEnum.None;

                int index = -1;
                Node node;



                // index tracks the position in NodeKeys so that each slot of the copy receives the
                // key of the node returned by NodeOperations.TranslateNode for the matching source
                // node.
                foreach (int NodeKey in geometryLineRestraint.NodeKeys)
                {
                    index++;
                    node = collections.Nodes.Get(NodeKey).GetAs<Node>();
                    node = NodeOperations.TranslateNode(ref collections, node, dx);
                    new_GeometryLineRestraint.NodeKeys[index] = node.Key;

                }


                if (AddInCollection(ref collections, new_GeometryLineRestraint))
                    return true;

            }
            return false;
        }

        /// <summary>
        /// Sets the group key on the restraint and on each of its meshed restraints, whose keys
        /// must all exist in Restraints.Collection.
        /// </summary>
        internal static void SetGroupKey(GroupObjects gr, Collections Collections, GeometryLineRestraint geometryLineRestraint)
        {

            geometryLineRestraint.KeyGroupObjects = gr.Key;

            foreach (int re in geometryLineRestraint.RestraintKeys)
            {
                Collections.Restraints.Collection[re].KeyGroupObjects = gr.Key;
            }
        }
    }


}
