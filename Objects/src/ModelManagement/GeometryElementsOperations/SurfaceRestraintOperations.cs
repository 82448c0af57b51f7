/*
 * Static helpers for the surface restraints stored in a Collections object: ray picking,
 * view-dependent visibility, rectangle and osnap selection, duplicate checks on insert, drawing,
 * snapping, deletion, meshing and reference-system display. A surface restraint is described
 * either by the Restraint objects listed in RestraintKeys or, when those give nothing, by its node
 * points extruded into a slab. Picking goes from CatchNearRayIntersected through IsVisible to
 * RayIntersect, which tries the linked restraints first and only then builds a box from the nodes.
 * Several methods read the shared ModelDrawer.SurfaceRestraintSettings and write to the
 * ModelSelector direct or indirect selection collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using XNALibrary.Geometry;
using ModelManagement.Mesher;
using EventLoggerAndDebug;
using XNALibrary.UIDeviceControl;
using XNALibrary;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Objects;
using Objects.Others;
using Matematics = UtilityLibrary.Matematics.Operations;

namespace ModelManagement.GeometryElementsOperations
{
    public static class SurfaceRestraintOperations
    {
        /// <summary>
        /// Measures only the span between NodeKeys[0] and NodeKeys[1], so on a four-node surface it
        /// gives the length of that one edge.
        /// </summary>
        public static float GetLength(Collections Collections, Objects.SurfaceRestraint f)
        {
            Vector3 v = new Vector3();
            v = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            v -= Collections.Nodes.Collection[f.NodeKeys[1]].Point;
            return v.Length();
        }

        /// <summary>
        /// Returns true and the nearest hit restraint when at least one visible surface restraint
        /// is hit; with the global visibility setting off it returns false at once and leaves both
        /// outputs null.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out Objects.SurfaceRestraint gr, out float? Distance)
        {
            bool catched = false;
            gr = null;
            Distance = null;
            if (!ModelDrawer.SurfaceRestraintSettings.IsVisible)
                return catched;
            // Ray is a struct, so this normalizes only the local copy; every RayIntersect call
            // below then gets distances measured along a unit direction.
            Ray.Direction.Normalize();
            float? myDistance = null;
            float? tempDistance = null;
            int nearNodeKey = 0;
            // Keeps the smallest distance seen; ties keep the first hit, because the comparison
            // below is strict.
            foreach (Objects.SurfaceRestraint sr in Collections.SurfaceRestraints.Collection.Values)
                if (IsVisible(Collections, _camera, sr))
                    if (SurfaceRestraintOperations.RayIntersect(Collections, sr, Ray, out tempDistance))
                    {
                        catched = true;
                        if (!(myDistance.HasValue))
                        {
                            myDistance = tempDistance;
                            nearNodeKey = sr.Key;
                            continue;
                        }
                        if (tempDistance < myDistance)
                        {
                            myDistance = tempDistance;
                            nearNodeKey = sr.Key;
                        }
                    }
            if (catched)
            {
                // nearNodeKey is read only when catched is true, so its starting value of 0 is
                // never used for a lookup.
                gr = Collections.SurfaceRestraints.Get(nearNodeKey).GetAs<Objects.SurfaceRestraint>();
                Distance = myDistance;
            }
            return catched;
        }

        /// <summary>
        /// Hits on the linked computational restraints take priority; the node-based slab is tested
        /// only when none of them reports a distance.
        /// </summary>
        public static bool RayIntersect(Collections Collections, Objects.SurfaceRestraint gr, Ray ray, out float? Distance)
        {
            Distance = null;
            float? Dtemp;
            // The loop stops at the first restraint that returns a non-null distance, so later
            // restraints are never tested once one is hit.
            foreach (int restraintKey in gr.RestraintKeys)
            {
                if (Collections.Restraints.Collection.ContainsKey(restraintKey))
                {
                    Collections.Restraints.Get(restraintKey).GetAs<Objects.Restraint>().IsRayIntersect(ray, ModelDrawer.SurfaceRestraintSettings.IsExtruded, false, out Dtemp);
                    Matematics.CheckDistance(ref Distance, Dtemp);
                    if (Dtemp != null)
                        break;
                }
            }
            if (Distance.HasValue)
                return true;
            // A corner whose node key is missing from the collection keeps its default
            // Vector3.Zero.
            Vector3[] vectemp = new Vector3[4];
            for (int i = 0; i < 4; i++)
                if (Collections.Nodes.Collection.ContainsKey(gr.NodeKeys[i]))
                    vectemp[i] = Collections.Nodes.Collection[gr.NodeKeys[i]].GetAs<Objects.Node>().Point;
            if (vectemp.Length == 4)
                return RayIntersectLateralSurfaces(ray, gr, ref vectemp, 0, ref Distance);

            return false;
        }

        /// <summary>
        /// Treats the four corners as the middle of a box reaching 5 units to each side along the
        /// reference system's e3 axis, tests its six faces and keeps the distance chosen by
        /// CheckDistance.
        /// </summary>
        private static bool RayIntersectLateralSurfaces(Ray ray, Objects.SurfaceRestraint gr, ref Vector3[] vectemp, float Length, ref float? Distance)
        {
            Distance = null;
            float? Dtemp = null;
            Vector3 vert1 = vectemp[0],
                    vert2 = vectemp[1],
                    vert3 = vectemp[2],
                    vert4 = vectemp[3];

            // Example: with e3 = (0,0,1) and a corner at (0,0,0), the shifted copy lands at
            // (0,0,-5) and the corner itself moves to (0,0,5), giving a box 10 units thick.
            Vector3 shiftVector = -5f * gr.ReferenceSystem.e3;
            
            Vector3 vert11 = vert1 + shiftVector,
                    vert21 = vert2 + shiftVector,
                    vert31 = vert3 + shiftVector,
                    vert41 = vert4 + shiftVector;
            
            vert1 -= shiftVector;
            vert2 -= shiftVector;
            vert3 -= shiftVector;
            vert4 -= shiftVector;

            // First the face through the moved corners, then the opposite face with its corners
            // reversed, then the four sides, each joining an edge on one face to the matching edge
            // on the other.
            if (PickingEngine.RayIntersectsPatch(ref ray, ref vert1, ref vert2, ref vert3, ref vert4, ref Dtemp))
                Matematics.CheckDistance(ref Distance, Dtemp);
            if (PickingEngine.RayIntersectsPatch(ref ray, ref vert41, ref vert31, ref vert21, ref vert11, ref Dtemp))
                Matematics.CheckDistance(ref Distance, Dtemp);
            if (PickingEngine.RayIntersectsPatch(ref ray, ref vert11, ref vert21, ref vert2, ref vert1, ref Dtemp))
                Matematics.CheckDistance(ref Distance, Dtemp);
            if (PickingEngine.RayIntersectsPatch(ref ray, ref vert21, ref vert31, ref vert3, ref vert2, ref Dtemp))
                Matematics.CheckDistance(ref Distance, Dtemp);
            if (PickingEngine.RayIntersectsPatch(ref ray, ref vert31, ref vert41, ref vert4, ref vert3, ref Dtemp))
                Matematics.CheckDistance(ref Distance, Dtemp);
            if (PickingEngine.RayIntersectsPatch(ref ray, ref vert41, ref vert11, ref vert1, ref vert4, ref Dtemp))
                Matematics.CheckDistance(ref Distance, Dtemp);

            if (Distance.HasValue)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Convenience overload that takes the view direction from the camera.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera _camera, SurfaceRestraint f)
        {
            return IsVisible(Collections, _camera.ViewDirection, f);
        }

        /// <summary>
        /// Visible needs both the global setting and the restraint's own flag; in 2D and Carrello
        /// views the restraint is also checked against the drawing planes.
        /// </summary>
        public static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, Objects.SurfaceRestraint f)
        {
            bool visible = ModelDrawer.SurfaceRestraintSettings.IsVisible && f.Visible;
            if (visible)

                if (ViewDirection == ViewDirectionEnum.Carrello)
                {
                    // howmany counts how many of the first two nodes fall outside the
                    // drawing-plane band; the restraint is hidden only when both do, so one inside
                    // node keeps it visible.
                    bool all = true;
                    int howmany = 0;
                    //if DrawingPlane is one
                    if (DrawingPlane.TopPlane == DrawingPlane.BottomPlane)
                        for (int i = 0; i < 2; i++)
                            if (!(DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[f.NodeKeys[i]].Point, false, false)))
                            {
                                all = all && false; howmany++;
                            }
                            else
                                all = all && true;
                    else
                        for (int i = 0; i < 2; i++)
                            if (!(DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[f.NodeKeys[i]].Point, false, true)))
                            {
                                all = all && false; howmany++;
                            }
                            else
                                all = all && true;
                    // Example: node 0 inside and node 1 outside gives howmany = 1 and keeps it
                    // visible; both outside gives 2 and hides it.
                    if (all == false && howmany > 1)
                        visible = false;
                }
                else if (!(ViewDirectionManager.Is3Dview(ViewDirection)))
                {
                    // In non-3D views the same two-node test runs with both flags false, whatever
                    // the plane layout.
                    bool all = true;

                    int howmany = 0;
                    for (int i = 0; i < 2; i++)
                        if (!(DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[f.NodeKeys[i]].Point, false, false)))
                        {
                            all = all && false; howmany++;
                        }
                        else
                            all = all && true;
                    if (all == false && howmany > 1)
                        visible = false;
                }
            // 3D views other than Carrello skip the plane tests and keep the result of the two
            // flags.
            return visible;
        }

        /// <summary>
        /// The return value means rejected: true when a coincident restraint exists (message shown,
        /// indirect selection deleted, nothing inserted), false when the new restraint was
        /// inserted.
        /// </summary>
        public static bool AddInCollection(ref Collections Collections, Objects.SurfaceRestraint glr)
        {
            if (CatchSame(Collections, glr))
            {
                MessageBoxWindow.Show("SurfaceRestraint is coincident with another existing SurfaceRestraint!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(Collections);
                return true;
            }
            // Besides the model collection, the new restraint is also registered in the indirect
            // selection under a freshly generated key.
            Collections.SurfaceRestraints.Insert(glr);
            int newKey = ModelSelector.CollectionsIndirectSelected.SurfaceRestraints.newKey;
            ModelSelector.CollectionsIndirectSelected.SurfaceRestraints.Collection.TryAdd(newKey, glr);

            return false;
        }

        /// <summary>
        /// Two restraints count as the same when the OrdinaVettore results of their node key arrays
        /// match position by position; an empty collection returns false without any comparison.
        /// </summary>
        public static bool CatchSame(Collections Collections, Objects.SurfaceRestraint LineRestr)
        {
            if (Collections.SurfaceRestraints.Count == 0)
                return false;

            // A temporary restraint just holds the processed keys of the candidate; it is never
            // inserted.
            Objects.SurfaceRestraint lr = new Objects.SurfaceRestraint();
            lr.NodeKeys = Matematics.OrdinaVettore(LineRestr.NodeKeys);

            foreach (Objects.SurfaceRestraint Item in Collections.SurfaceRestraints.Collection.Values)
            {
                int[] keys = new int[Item.NodeKeys.Length];
                keys = Matematics.OrdinaVettore(Item.NodeKeys);
                bool catched = true;
                for (int i = 0; i < Item.NodeKeys.Length; i++)
                    catched = catched && keys[i] == lr.NodeKeys[i];
                if (catched)
                    return true;
                else
                    continue;
            }
            return false;
        }

        /// <summary>
        /// Selects every not-yet-selected surface restraint caught by a screen rectangle: in
        /// intersect mode any contact is enough, otherwise all four corners must lie inside.
        /// </summary>
        public static void CatchInRectangularSelection(Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, Collections Collections)
        {
            //Project to screen coordinate
            int vcount = 4;
            Vector3[] vertex = new Vector3[vcount];
            Vector3 vec = Vector3.Zero;
            bool catched;
            Ray camray = Camera.CameraRay;
            // The vertex array is reused for each restraint; all four slots are overwritten before
            // being read.
            foreach (Objects.SurfaceRestraint item in Collections.SurfaceRestraints.Collection.Values)
                if (!item.Selected)
                {
                    vec = Vector3.Zero;
                    for (int j = 0; j < vcount; j++)
                    {
                        vertex[j] = Collections.Nodes.Get(item.NodeKeys[j]).Point;
                        vec += vertex[j];
                    }
                    // vec is the sum of the four corners, divided here to give the centroid; only its sign
                    // along the camera direction matters, which drops surfaces behind the camera.
                    if (Vector3.Dot(Vector3.Subtract(vec / vcount, camray.Position), camray.Direction) > 0)
                    {
                        // Example: rectangle 0..100 by 0..100 with one corner projected at (50,50)
                        // and the others at x = 150: intersect mode catches it on the first
                        // corner, window mode rejects it.
                        if (IntersectMode)
                        {
                            catched = false;
                            for (int j = 0; j < vcount; j++)
                            {
                                Vector3 pp = Camera.Project(vertex[j]);
                                catched = pp.X >= Xmin && pp.X <= Xmax && pp.Y >= Ymin && pp.Y <= Ymax;
                                if (catched)
                                    break;
                            }
                            // When no corner falls inside, only the projected segment from corner
                            // 0 to corner 1 is tested against the rectangle.
                            if (!catched)
                            {
                                Vector3 p1 = Camera.Project(vertex[0]),
                                    p2 = Camera.Project(vertex[1]);
                                catched = ModelOperations.CheckIfLineIntersectRectangleSelection(p1, p2, Xmin, Xmax, Ymin, Ymax);
                            }
                        }
                        else
                        {
                            catched = true;
                            for (int j = 0; j < vcount; j++)
                            {
                                Vector3 pp = Camera.Project(vertex[j]);
                                catched = catched && pp.X >= Xmin && pp.X <= Xmax && pp.Y >= Ymin && pp.Y <= Ymax;
                            }
                        }
                        // A caught restraint is flagged Selected and added to the direct
                        // selection, so the check at the loop top skips it on later calls.
                        if (catched)
                        {
                            item.Selected = true;
                            int newKey = ModelSelector.CollectionsDirectSelected.SurfaceRestraints.newKey;
                            ModelSelector.CollectionsDirectSelected.SurfaceRestraints.Collection.TryAdd(newKey, item);
                        }
                    }

                }
        }

        /// <summary>
        /// Finds a point on the axis (first two nodes) of a surface restraint connected to the last
        /// designer node that lies within R of the ray; GFkey and Point return the restraint key
        /// and that point.
        /// </summary>
        public static bool CatchOsnapNear(Camera Camera, Collections Collections, Ray Ray, float R, bool IsInDrawingPlane, out int GFkey, out Vector3 Point)
        {
            bool catched = false;
            float? cDistance = null;
            Point = Vector3.Zero;
            GFkey = 0;
            // With no designer nodes there is no last node to take connections from, so nothing
            // can be caught.
            if (ModelDesigner.Nodes.Count == 0)
                return catched;

            Node node = ModelDesigner.Nodes.LastNode();

            Ray.Direction.Normalize();
            Vector3 Det = new Vector3();
            float D;
            Vector3 raydir = Ray.Direction;

            // Only restraints listed in the last node's SurfaceRestraintConnected are tested, not
            // the whole collection.
            foreach (int myKeySR in node.SurfaceRestraintConnected)
            {
                Objects.SurfaceRestraint sr = Collections.SurfaceRestraints.Collection[myKeySR];
                Node Nodo1 = Collections.Nodes.Collection[sr.NodeKeys[0]];
                Node Nodo2 = Collections.Nodes.Collection[sr.NodeKeys[1]];

                Vector3 Vers1 = Nodo2.Point - Nodo1.Point;
                Vers1.Normalize();

                // The test plane contains the restraint axis; its normal is the axis crossed with
                // the camera up vector whenever the axis has a component along camera right,
                // otherwise the axis crossed with camera right, and an axis square to both is
                // skipped.
                Vector3 vecCamUp = Camera.CameraUPvector;
                Vector3 vecCamRight = Vector3.Cross(raydir, vecCamUp);

                float VdotUp = Vector3.Dot(Vers1, vecCamUp);
                float VdotRight = Vector3.Dot(Vers1, vecCamRight);

                Vector3 myVector = new Vector3();
                if (!(VdotUp == 0) & !(VdotRight == 0))
                    myVector = Vector3.Cross(Vers1, vecCamUp);
                else if (!(VdotUp == 0) & VdotRight == 0)
                    myVector = Vector3.Cross(Vers1, vecCamRight);
                else if (VdotUp == 0 & !(VdotRight == 0))
                    myVector = Vector3.Cross(Vers1, vecCamUp);
                else
                    continue;
                // The Vector4 is the plane normal with d = -n·P1, so the plane passes through node
                // 0.
                if (Matematics.FindIntersectionRayAndPlane(
                    new Vector4(myVector.X, myVector.Y, myVector.Z, -myVector.X * Nodo1.X - myVector.Y * Nodo1.Y - myVector.Z * Nodo1.Z),
                    Ray, out Det))
                {
                    Vector3 myPoint = new Vector3();
                    float myDistance;
                    // Vers1 is unit length, so the cross product length is the perpendicular
                    // distance from the ray-plane hit to the axis line, and the dot product below
                    // is how far along the axis the hit projects.
                    Vector3 VdistND = Vector3.Cross(Det - Nodo1.Point, Vers1);
                    float normNDdistN1 = VdistND.Length();

                    float distN1D = Vector3.Dot(Det - Nodo1.Point, Vers1);
                    float distN1N2 = (Nodo2.Point - Nodo1.Point).Length();
                    // Hits that project before node 0 or beyond node 1 fall outside the segment
                    // and are ignored.
                    if (distN1D < 0 || distN1D > distN1N2)
                        continue;
                    {
                        if (normNDdistN1 < R)
                        {
                            // The snap point is the foot of the perpendicular on the axis;
                            // example: P1 = (0,0,0), P2 = (10,0,0), Det = (4,0.3,0) gives distance
                            // 0.3 and, with R = 0.5, the point (4,0,0).
                            myPoint = Nodo1.Point + Vector3.Multiply(Vers1, distN1D);
                            Vector3 NodeEyeSR = Vector3.Subtract(myPoint, Ray.Position);
                            // myDistance is the depth of the snap point along the ray.
                            myDistance = Vector3.Dot(NodeEyeSR, Ray.Direction);
                            Vector3 normalNDistance = Vector3.Cross(NodeEyeSR, Ray.Direction);
                            float normNDistance = normalNDistance.Length();

                            // The first candidate is taken whatever its sign; later ones replace
                            // it only when in front of the ray origin and nearer.
                            if (!(cDistance.HasValue))
                            {
                                catched = true;
                                cDistance = myDistance;
                                Point = myPoint;
                                GFkey = myKeySR;
                            }
                            else if (myDistance > 0)
                                if (myDistance < cDistance)
                                {
                                    catched = true;
                                    cDistance = myDistance;
                                    Point = myPoint;
                                    GFkey = myKeySR;
                                }
                        }
                    }
                }
            }
            return catched;
        }

        /// <summary>
        /// Restraints with linked computational restraints are drawn through those objects;
        /// otherwise the node corners are drawn as a slab of thickness H.
        /// </summary>
        public static void Draw(ref GraphicsDevice dev, ref Camera Camera, Color BodyColor, Color BorderColor, float BorderThickness, float Alpha, Collections Collections, Objects.SurfaceRestraint gr)
        {

            if (gr.RestraintKeys.Count > 0)
            {
                foreach (int restraintKey in gr.RestraintKeys)
                {
                    if (Collections.Restraints.ContainsKey(restraintKey))
                    {
                        Collections.Restraints.Get(restraintKey).GetAs<Objects.Restraint>().Draw(BodyColor, BorderColor, -1, Alpha);
                    }
                }
            }
            else
            {
                // Any exception while reading nodes or drawing the slab is caught, so this
                // restraint is skipped and the node drawing below still runs.
                try
                {
                    Vector3 V1 = Collections.Nodes.Collection[gr.NodeKeys[0]].GetAs<Objects.Node>().Point;
                    Vector3 V2 = Collections.Nodes.Collection[gr.NodeKeys[1]].GetAs<Objects.Node>().Point;
                    Vector3 V3 = Collections.Nodes.Collection[gr.NodeKeys[2]].GetAs<Objects.Node>().Point;
                    Vector3 V4 = Collections.Nodes.Collection[gr.NodeKeys[3]].GetAs<Objects.Node>().Point;
                    // The normal comes from the diagonal V3-V1 crossed with the edge V2-V1;
                    // example: V1 = (0,0,0), V2 = (1,0,0), V3 = (1,1,0) gives (0,0,-1).
                    Vector3 D1, D2, N;
                    D1 = V3 - V1;
                    D2 = V2 - V1;
                    N = Vector3.Cross(D1, D2);
                    // When that cross product is near zero the fourth corner is used instead to
                    // get a usable direction.
                    if (N.Length() < 0.0005f)
                    {
                        D1 = V4 - V1;
                        N = Vector3.Cross(D1, D2);
                    }
                    // Scaling to H/2 and moving the corners both ways makes a slab of total
                    // thickness H centred on the nodes; with H = 2 and N = (0,0,-1) the corner V1
                    // ends at (0,0,1) and V1n at (0,0,-1).
                    N = gr.H / 2 * Vector3.Normalize(N);

                    Vector3 V1n, V2n, V3n, V4n;
                    V1n = V1 + N;
                    V2n = V2 + N;
                    V3n = V3 + N;
                    V4n = V4 + N;
                    V1 -= N;
                    V2 -= N;
                    V3 -= N;
                    V4 -= N;
                    Vector3[] vecs = new Vector3[4];
                    vecs[0] = V1;
                    vecs[1] = V2;
                    vecs[2] = V3;
                    vecs[3] = V4;
                    Patch.Draw(ref vecs, BodyColor, Alpha, true);
                    // The opposite face is listed in reverse corner order, and the border polyline
                    // is drawn only around this face because vecs holds it at that point.
                    vecs[0] = V4n;
                    vecs[1] = V3n;
                    vecs[2] = V2n;
                    vecs[3] = V1n;
                    Patch.Draw(ref vecs, BodyColor, Alpha, true);
                    Polyline.Draw(ref vecs, true, BorderColor, BorderThickness);
                    vecs = null;
                }
                catch (Exception ex)
                {
                }
            }
            // Node markers are drawn only while exactly one element is selected.
            if (ModelSelector.NumOfElementsSelected == 1)
                NodeOperations.Draw(gr.NodeKeys, gr.Selected);
        }

        /// <summary>
        /// Stops at the first surface restraint that yields a snap; each restraint's own Visible
        /// flag is not checked here, only the global setting.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, Collections Collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!ModelDrawer.SurfaceRestraintSettings.IsVisible)
                return false;
            foreach (SurfaceRestraint item in Collections.SurfaceRestraints.Collection.Values)
                if (FindSnap(ref found, Collections, item, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    return true;
            return false;
        }

        /// <summary>
        /// Tests the six faces of a slab extruded by H along -Z (world Z, not the reference
        /// system), returning at the first face that produces a snap into found.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, Collections Collections, Objects.SurfaceRestraint gr, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            Vector3 V1 = Collections.Nodes.Collection[gr.NodeKeys[0]].GetAs<Objects.Node>().Point;
            Vector3 V2 = Collections.Nodes.Collection[gr.NodeKeys[1]].GetAs<Objects.Node>().Point;
            Vector3 V3 = Collections.Nodes.Collection[gr.NodeKeys[2]].GetAs<Objects.Node>().Point;
            Vector3 V4 = Collections.Nodes.Collection[gr.NodeKeys[3]].GetAs<Objects.Node>().Point;
            Vector3 D;
            D = -gr.H * Vector3.UnitZ;

            Vector3 V1n = V1 + D,
                V2n = V2 + D,
                V3n = V3 + D,
                V4n = V4 + D;

            // Face order: the node face, the extruded face with reversed corners, then the four
            // side faces, each joining an edge to its extruded copy.
            Vector3[] verts = new Vector3[4];
            verts[0] = V1;
            verts[1] = V2;
            verts[2] = V3;
            verts[3] = V4;
            if (ModelSnapOperations.FindSnap(ref found, verts, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                verts = null;
                return true;
            }
            verts[0] = V4n;
            verts[1] = V3n;
            verts[2] = V2n;
            verts[3] = V1n;
            if (ModelSnapOperations.FindSnap(ref found, verts, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                verts = null;
                return true;
            }
            verts[0] = V1n;
            verts[1] = V2n;
            verts[2] = V2;
            verts[3] = V1;
            if (ModelSnapOperations.FindSnap(ref found, verts, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                verts = null;
                return true;
            }
            verts[0] = V2n;
            verts[1] = V3n;
            verts[2] = V3;
            verts[3] = V2;
            if (ModelSnapOperations.FindSnap(ref found, verts, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                verts = null;
                return true;
            }
            verts[0] = V3n;
            verts[1] = V4n;
            verts[2] = V4;
            verts[3] = V3;
            if (ModelSnapOperations.FindSnap(ref found, verts, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                verts = null;
                return true;
            }
            verts[0] = V4n;
            verts[1] = V1n;
            verts[2] = V1;
            verts[3] = V4;
            if (ModelSnapOperations.FindSnap(ref found, verts, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
            {
                verts = null;
                return true;
            }
            verts = null;

            return false;
        }

        /// <summary>
        /// Does nothing when the key is not in the collection; otherwise the linked computational
        /// restraints go first, then the surviving nodes join the indirect selection, and only then
        /// is the restraint removed.
        /// </summary>
        internal static void Delete(Collections Collections, Objects.SurfaceRestraint _obj, bool saveOnDB)
        {
            if (Collections.SurfaceRestraints.Collection.ContainsKey(_obj.Key))
            {
                DeleteComputationalElements(Collections, _obj, saveOnDB);
                //Add on collections IndirectSelected
                foreach (int item in _obj.NodeKeys)
                    if (Collections.Nodes.Collection.ContainsKey(item))
                    {
                        Objects.Node myNode = Collections.Nodes.Get(item).GetAs<Objects.Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(Collections, myNode);
                    }
                Collections.SurfaceRestraints.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Deletes every linked Restraint still present, then empties RestraintKeys so no keys to
        /// deleted objects remain.
        /// </summary>
        internal static void DeleteComputationalElements(Collections _collections, Objects.SurfaceRestraint _obj, bool saveOnDB)
        {

            // Walking from the end keeps the indices not yet visited valid should the key
            // collection shrink while restraints are deleted.
            for (int i = _obj.RestraintKeys.Count - 1; i >= 0; i--)
            {
                int restraintKey = _obj.RestraintKeys.ElementAt(i);
                if (_collections.Restraints.Collection.ContainsKey(restraintKey))
                {
                    _collections.Restraints.Get(restraintKey).GetAs<Objects.Restraint>().Delete(null);
                }
            }

            _obj.RestraintKeys.Clear();

        }



        /// <summary>
        /// Marks as geometry-modified every surface restraint whose four nodes exist and whose
        /// quadrilateral gives 1 or 3 from FindIntersectionBetweenQuadrilaters against NodeList1.
        /// </summary>
        public static void FindNearRestraint(Collections collections, List<Vector3> NodeList1)
        {
            List<Vector3> intersections;
            List<Vector3> NodeList2 = new List<Vector3>();
            foreach (Objects.SurfaceRestraint gr in collections.SurfaceRestraints.Collection.Values)
            {
                for (int i = 0; i < 4; i++)
                    if (collections.Nodes.Collection.ContainsKey(gr.NodeKeys[i]))
                        NodeList2.Add(collections.Nodes.Get(gr.NodeKeys[i]).GetAs<Objects.Node>().Point);
                // Restraints with any missing node skip the test; NodeList2 is cleared after every
                // restraint so points never carry over.
                if (NodeList2.Count == 4)
                {
                    int howmany = Matematics.FindIntersectionBetweenQuadrilaters(out intersections, NodeList1, NodeList2, true);
                    if (howmany == 1 || howmany == 3)
                        gr.IsGeometryModified = true;
                }
                NodeList2.Clear();
            }
        }

        /// <summary>
        /// Collects the elements meshed for one surface restraint against every quad, solid and
        /// vertex into one sorted list.
        /// </summary>
        public static SortedList<int, Objects.Element> MeshSurfaceRestraint(System.Threading.CancellationToken ct, Collections _collections, Objects.SurfaceRestraint mySurfaceRestraint)
        {

            SortedList<int, Objects.Element> ret = new SortedList<int, Objects.Element>();
            // eCount is passed by ref to every mesher call, so numbering carries on across quads,
            // solids and vertices.
            int eCount = 0;
            foreach (Objects.Quad Q1 in _collections.Quads.Collection.Values)
            {
                // Each quad's geometry is rebuilt from its nodes before meshing so the mesher sees
                // current positions.
                Q1.SetGeometry(Q1.getNodes(), false);
                Mesher.RestraintMesher.MeshSurfaceRestraintNearQuad(ct, _collections, mySurfaceRestraint, Q1, ref ret, ref eCount);
            }

            foreach (Objects.Solid S1 in _collections.Solids.Collection.Values)
            {
                Mesher.RestraintMesher.MeshSurfaceRestraintNearSolid(ct, _collections, mySurfaceRestraint, S1, ref ret, ref eCount);
            }
            foreach (Objects.Vertex V1 in _collections.Vertices.Collection.Values)
            {
                Mesher.RestraintMesher.MeshSurfaceRestraintNearVertex(ct, _collections, mySurfaceRestraint, V1, ref ret, ref eCount);
            }
            return ret;
        }

        /// <summary>
        /// Flags every surface restraint for regeneration.
        /// </summary>
        internal static void SetAllGeometryModified(Collections Collections)
        {
            foreach (Objects.SurfaceRestraint surfaceRestraint in Collections.SurfaceRestraints.Collection.Values)
            {
                surfaceRestraint.IsGeometryModified = true;
            }
        }

        /// <summary>
        /// Returns the vertices of the linked restraints, or the node points when the restraints
        /// contribute none (no keys, missing keys or null lists).
        /// </summary>
        internal static List<Vector3> GetVertices(ref Collections Collections, Objects.SurfaceRestraint gr)
        {
            List<Vector3> ret = new List<Vector3>();
            if (gr.RestraintKeys.Count > 0)
            {
                foreach (int restraintKey in gr.RestraintKeys)
                    if (Collections.Restraints.Collection.ContainsKey(restraintKey))
                    {
                        List<Vector3> vectemp = Collections.Restraints.Get(restraintKey).GetAs<Objects.Restraint>().GetLineRestraintVertices();
                        if (vectemp != null)
                            ret.AddRange(vectemp);
                    }
            }
            if (ret.Count == 0)
            {
                for (int i = 0; i < gr.NodeKeys.Length; i++)
                    if (Collections.Nodes.Collection.ContainsKey(gr.NodeKeys[i]))
                        ret.Add(Collections.Nodes.Get(gr.NodeKeys[i]).GetAs<Objects.Node>().Point);

            }
            return ret;
        }

        /// <summary>
        /// Writes the group key to the surface restraint and to each of its linked restraints, so
        /// both stay in the same group.
        /// </summary>
        internal static void SetGroupKey(Objects.Object.GroupObjects gr, Collections Collections, Objects.SurfaceRestraint surfaceRestraint)
        {
            surfaceRestraint.KeyGroupObjects = gr.Key;
            foreach (var item in surfaceRestraint.RestraintKeys)
            {
                Collections.Restraints.Collection[item].KeyGroupObjects = gr.Key;
            }
        }

        /// <summary>
        /// Draws the reference system at a size tied to the thickness H.
        /// </summary>
        internal static void DrawReferenceSystem(ref Collections collections, SurfaceRestraint q)
        {
            // Example: H = 0.5 gives scaleKoeff = 2.
            float scaleKoeff = 4 * q.H;

            Vector3 pNode = collections.Nodes[q.NodeKeys[0]].Point;
            Vector3 vNode = collections.Nodes[q.NodeKeys[2]].Point;
            // Offset from node 0 to the midpoint of the diagonal from node 0 to node 2; with node
            // 0 at (0,0,0) and node 2 at (4,2,0) it is (2,1,0).
            Vector3 translation = (0.5f) * (pNode + vNode) - pNode;
            // Then moved back along E2 by scaleKoeff, so with the example above the offset becomes
            // (2,1,0) - 2·E2.
            translation += -q.ReferenceSystemE2 * scaleKoeff;
            ModelDrawer.DrawReferenceSystem(q.ReferenceSystem, translation, scaleKoeff);
        }

    }
}
