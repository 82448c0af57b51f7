/*
 * Maintains the barrel-vault elements of a model: adding them without duplicates, deleting them
 * along with the quads, vertices and line restraints built from them, and copying them. It also
 * serves picking, selection and snapping, and draws them in plan and 3D views. Every vault is read
 * through its four corner NodeKeys and its QuadKeys, which look up points in Collections.Nodes and
 * quads in Collections.Quads. Selection and deletion work through ModelSelector's indirect
 * selection: nodes touched by a deletion are added to it, and a rejected insert deletes whatever
 * it holds. Drawing and snapping share GetPatchVertices, which offsets quad corners by half the
 * quad thickness along each node normal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using static UtilityLibrary.Extensions;
using Matematics = UtilityLibrary.Matematics;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Stateless helpers; the only state they touch is the Collections passed in and the static
    /// ModelSelector and ModelDrawer settings.
    /// </summary>
    public static class BarrelVaultOperations
    {
        /// <summary>
        /// Returns true when the vault was rejected as a duplicate and false when it was added, so
        /// callers such as DoCopy treat true as "stop". An accepted vault is inserted into the
        /// model, added to the indirect selection under a fresh key and registered in its group
        /// objects.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, BarrelVault myVault)
        {
            //Catch same
            if (CatchSame(ref collections, myVault))
            {
                // On a duplicate the user is told, and everything currently in the indirect
                // selection is deleted before returning.
                EventLoggerAndDebug.MessageBoxWindow.Show("BarrelVault is coincident with another existing BarrelVault!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            //Add in collection
            collections.BarrelVaults.Insert(myVault);

            //Add in selected
            var key = ModelSelector.CollectionsIndirectSelected.BarrelVaults.newKey;
            // The indirect selection keys come from its own newKey, not from the vault's model
            // key.
            ModelSelector.CollectionsIndirectSelected.BarrelVaults.Collection.TryAdd(key, myVault);

            //Add in GroupOjectsKeys
            ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(collections, myVault.KeyGroupObjects, myVault.Key, myVault.TypeElem);

            // False signals a successful insert, not a failure.
            return false;
        }

        /// <summary>
        /// Two vaults count as coincident when their node keys match as sets: both arrays are
        /// sorted before comparing, so {4,1,7,9} and {9,7,4,1} both become {1,4,7,9} and match.
        /// Returns on the first match; an empty collection returns false at once.
        /// </summary>
        public static bool CatchSame(ref Collections Collections, BarrelVault BarrelVault)
        {
            //Se non ho ancora Vault nulla
            if (Collections.BarrelVaults.Collection.Count == 0) return false;

            // A is only a holder for the sorted keys of the vault being tested; it is never added
            // anywhere.
            BarrelVault A = new BarrelVault();
            int[] B;

            // Sorted once outside the loop, since the candidate's keys do not change per existing
            // vault.
            A.NodeKeys = Matematics.Operations.OrdinaVettore(BarrelVault.NodeKeys);

            // Existing vaults are scanned in dictionary order; the comparison runs over the
            // existing vault's key count.
            foreach (var item in Collections.BarrelVaults.Collection.Values)
            {
                B = new int[item.NodeKeys.Length];
                B = Matematics.Operations.OrdinaVettore(item.NodeKeys);

                // Stays true only if every sorted position agrees.
                bool dofind = true;
                for (int i = 0; i < item.NodeKeys.Length; i++)
                {
                    dofind = dofind && B[i] == A.NodeKeys[i];
                }
                if (dofind == true)
                {
                    return true;
                }

                B = null;
            }
            return false;
        }

        /// <summary>
        /// Finds the vaults hit by a mouse drag rectangle in screen space and returns true if any
        /// were added to the bag. A right-to-left drag selects a vault when any corner projects
        /// inside the rectangle or any quad edge crosses it; a left-to-right drag needs all four
        /// corners inside.
        /// </summary>
        public static bool CatchInRectangularSelection(ref XNALibrary.UIDeviceControl.Camera Camera, ModelLibrary.Collections Collections, Microsoft.Xna.Framework.Ray Ray, out ConcurrentBag<Objects.Element> BarrelVaults)
        {
            bool found = false;
            BarrelVaults = new ConcurrentBag<Objects.Element>();

            //Points
            var MouseX1 = Camera.MousePositionInitial.X;
            var MouseY1 = Camera.MousePositionInitial.Y;
            var MouseX2 = Camera.MousePositionCurrent.X;
            var MouseY2 = Camera.MousePositionCurrent.Y;
            // Starting point to the right of the end point marks the crossing-style selection.
            var inverted = MouseX1 > MouseX2;
            // Normalizing to min/max lets the same bounds work for drags in any direction.
            var xmin = Math.Min(MouseX1, MouseX2);
            var xmax = Math.Max(MouseX1, MouseX2);
            var ymin = Math.Min(MouseY1, MouseY2);
            var ymax = Math.Max(MouseY1, MouseY2);

            // Vaults are treated as having exactly four corner nodes here; vectemp holds their
            // points for the current vault.
            int numNodes = 4;
            Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[numNodes];
            Microsoft.Xna.Framework.Vector3 centroid = new Microsoft.Xna.Framework.Vector3();
            bool verified = true;
            // A ref parameter cannot be read inside the local functions below, so they use this copy.
            var camera = Camera;

            // Fills vectemp with the vault's four corner points, which the point checks below
            // read, so it must run before them for each vault.
            void calculateCentroid(BarrelVault myVault)
            {
                for (int i = 0; i < numNodes; i++)
                {
                    vectemp[i] = Collections.Nodes.Get(myVault.NodeKeys[i]).Point;

                    // Each corner is averaged with the running value: from zero, corners a then b
                    // give 0.5a, then 0.25a + 0.5b.
                    centroid = 0.5f * (centroid + vectemp[i]);
                }
            }

            // Crossing test on corners: verified becomes true as soon as one projected corner lies
            // inside the rectangle, inclusive of its edges.
            void checkIfPointIsInRectangularSelection()
            {
                verified = false;
                for (int i = 0; i < numNodes; i++)
                {
                    Microsoft.Xna.Framework.Vector3 proj = camera.Project(vectemp[i]);
                    // camera.Project maps the world point to screen coordinates, which are
                    // compared with the mouse bounds.
                    verified = proj.X >= xmin && proj.X <= xmax && proj.Y >= ymin && proj.Y <= ymax;
                    if (verified) break;
                }
            }

            // Crossing test on edges, run only when no corner was inside: walks every quad of the
            // vault and every edge of each quad, stopping at the first edge that crosses the
            // rectangle.
            void checkIfLinesAreInRectangularSelection(BarrelVault myVault)
            {
                //Check if the quad lines are intersect rectangular selection
                Microsoft.Xna.Framework.Vector3 pi1;
                Microsoft.Xna.Framework.Vector3 pi2;

                foreach (var Qu in myVault.QuadKeys)
                {
                    Quad Qua = Collections.Quads.Get(Qu).GetAs<Quad>();

                    for (int i = 0; i < numNodes; i++)
                    {
                        if (verified) break;

                        // The last corner closes the loop by pairing with corner 0, so a quad with
                        // corners 0-3 gives edges 0-1, 1-2, 2-3 and 3-0.
                        if (i == numNodes - 1)
                        {
                            pi1 = camera.Project(Collections.Nodes.Get(Qua.NodeKeys[i]).Point);
                            pi2 = camera.Project(Collections.Nodes.Get(Qua.NodeKeys[0]).Point);
                        }
                        else
                        {
                            pi1 = camera.Project(Collections.Nodes.Get(Qua.NodeKeys[i]).Point);
                            pi2 = camera.Project(Collections.Nodes.Get(Qua.NodeKeys[i + 1]).Point);
                        }

                        // Both edge ends are already in screen space, so the test is purely 2D
                        // against the rectangle bounds.
                        verified = ModelOperations.CheckIfLineIntersectRectangleSelection(pi1, pi2, xmin, xmax, ymin, ymax);
                    }

                    if (verified) break;
                }
            }

            // Window test: all four projected corners must lie inside; one corner outside makes
            // verified false.
            void checkIfAllPointsAreInRectangularSelection()
            {
                verified = true;
                for (int i = 0; i < numNodes; i++)
                {
                    Microsoft.Xna.Framework.Vector3 p = camera.Project(vectemp[i]);
                    verified = verified && p.X >= xmin && p.X <= xmax && p.Y >= ymin && p.Y <= ymax;
                }
            }

            // verified is shared by the local functions and reset inside each, so its value here
            // reflects only the current vault.
            foreach (var myVault in Collections.BarrelVaults.Collection.Values)
            {
                calculateCentroid(myVault);

                var rayCam = Camera.CameraRay;
                double distance = Microsoft.Xna.Framework.Vector3.Dot(Microsoft.Xna.Framework.Vector3.Subtract(centroid, rayCam.Position), rayCam.Direction);

                //Only if the sectionselection is inverted
                if (inverted)
                {
                    //Check if point is in rectangular selection
                    checkIfPointIsInRectangularSelection();

                    //Check if lines are in rectangular selection
                    if (!verified) checkIfLinesAreInRectangularSelection(myVault);
                }
                else
                {
                    //Check if all point is in rectangular selection
                    checkIfAllPointsAreInRectangularSelection();
                }

                // Matching vaults are collected; found records whether at least one matched.
                if (verified)
                {
                    found = true;
                    BarrelVaults.Add(myVault);
                }
            }

            return found;
        }

        /// <summary>
        /// Returns the visible vault whose quads the ray hits nearest, with its distance. Nothing
        /// is tested when vaults are hidden globally.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out BarrelVault BarrelVault, out float? Distance)
        {
            bool found = false;
            BarrelVault = null;
            Distance = null;

            if (!ModelDrawer.BarrelVaultSettings.IsVisible) return found;

            // Ray is a struct parameter, so only this local copy's direction is normalized before
            // the intersection tests.
            Ray.Direction.Normalize();

            float? MinDistance = null;
            float? DistanceCurrent = null;

            int myKey = 0;
            // MaxDegreeOfParallelism = 1 makes this loop run one item at a time, so the shared
            // MinDistance and myKey updates do not race.
            Parallel.ForEach(Collections.BarrelVaults.Collection.Values.Select((e) => e), new ParallelOptions { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
            {
                var item = _obj;

                if (IsVisible(Collections, _camera, item) &&
                    IsRayIntersect(Collections, item, Ray, out DistanceCurrent))
                {
                    found = true;
                    if (!MinDistance.HasValue || DistanceCurrent < MinDistance)
                    {
                        MinDistance = DistanceCurrent;
                        myKey = item.Key;
                    }
                }
            });

            // A key of 0 is treated as no result: in that case found can be true while BarrelVault
            // and Distance stay null.
            if (found && MinDistance != null && myKey > 0)
            {
                BarrelVault = Collections.BarrelVaults.Get(myKey).GetAs<BarrelVault>();
                Distance = MinDistance;
            }

            return found;
        }

        /// <summary>
        /// Camera overload; visibility depends only on the camera's view direction.
        /// </summary>
        public static bool IsVisible(ModelLibrary.Collections Collections, XNALibrary.UIDeviceControl.Camera Camera, BarrelVault myVault)
        {
            return IsVisible(Collections, Camera.ViewDirection, myVault);
        }

        /// <summary>
        /// A vault is visible when vaults are shown globally, the vault itself is visible, and no
        /// more than one of its four corners falls outside the drawing-plane band. One corner
        /// outside keeps it visible; two or more hide it. 3D views other than View3D skip the band
        /// test.
        /// </summary>
        public static bool IsVisible(ModelLibrary.Collections Collections, ViewDirectionEnum ViewDirection, BarrelVault myVault)
        {
            bool visible = ModelDrawer.BarrelVaultSettings.IsVisible && myVault.Visible;

            if (visible)
            {
                if (ViewDirection == ViewDirectionEnum.View3D)
                {
                    // passa turns false on any corner outside; i counts how many corners are
                    // outside.
                    bool passa = true;
                    int i = 0;
                    for (int ikey = 0; ikey < 4; ikey++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[myVault.NodeKeys[ikey]].Point, false, true))
                        {
                        }
                        else
                        {
                            passa = passa && false;
                            i += 1;
                        }
                    }
                    // Hidden only when at least two corners lie outside the band.
                    if (!passa && i > 1)
                    {
                        visible = false;
                    }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool passa = true;
                    int i = 0;
                    for (int ikey = 0; ikey < 4; ikey++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[myVault.NodeKeys[ikey]].Point, false, false))
                        {
                        }
                        else
                        {
                            passa = passa && false;
                            i += 1;
                        }
                    }
                    if (!passa && i > 1)
                    {
                        visible = false;
                    }
                }
            }

            return visible;
        }

        /// <summary>
        /// Copies the mesher's default minimum quad counts onto a new vault.
        /// </summary>
        internal static void SetDefaultValues(BarrelVault myVault)
        {
            myVault.QuadNumMin2 = ModelManagement.Mesher.VaultMesher.QuadNumMin2;
            myVault.QuadNumMin1 = ModelManagement.Mesher.VaultMesher.QuadNumMin1;
        }

        /// <summary>
        /// Plan drawing: fills the four corners as one patch and draws a lunette curve along two
        /// opposite edges, then the corner nodes.
        /// </summary>
        public static void DrawViewXY(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, BarrelVault myVault, Color myColor)
        {
            var vectemp = new Microsoft.Xna.Framework.Vector3[4];
            for (int ikey = 0; ikey < 4; ikey++)
            {
                vectemp[ikey] = Collections.Nodes.Collection[myVault.NodeKeys[ikey]].Point;
            }

            // The Z of the cross product of edges 0-1 and 1-2 gives the winding seen from +Z:
            // positive means counterclockwise.
            Microsoft.Xna.Framework.Vector3 Vector = Microsoft.Xna.Framework.Vector3.Cross(vectemp[1] - vectemp[0], vectemp[2] - vectemp[1]);

            // Counterclockwise corners are drawn in their stored order, with lunettes on edges 0-1
            // and 2-3.
            if (Vector.Z > 0)
            {
                Patch.Draw(ref vectemp, myColor, 1, true);

                DrawLunetteBarrelVault(ref _dev, ref _camera, ref vectemp, 0, 1);
                DrawLunetteBarrelVault(ref _dev, ref _camera, ref vectemp, 2, 3);
            }
            else
            {
                // Clockwise corners are drawn in reverse order, and the lunette edges are swapped
                // end for end, so both cases come out with the same orientation.
                Patch.Draw(vectemp[3], vectemp[2], vectemp[1], vectemp[0], myColor, 1);

                DrawLunetteBarrelVault(ref _dev, ref _camera, ref vectemp, 1, 0);
                DrawLunetteBarrelVault(ref _dev, ref _camera, ref vectemp, 3, 2);
            }

            vectemp = null;
            NodeOperations.Draw(myVault.NodeKeys);
        }

        /// <summary>
        /// Colored 3D drawing of every quad of the vault. Extruded mode draws a top and bottom face
        /// offset by half the thickness plus four gray side walls and borders; otherwise only the
        /// mid-surface is drawn, in both vertex orders.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, BarrelVault myVault, Color myColor, float Alpha, Color colorBorder, float ThicknessBorder)
        {
            // Alpha scales all channels of the face color, so 0.5 halves its opacity and
            // brightness together.
            myColor *= Alpha;
            Color colorTop = Color.Gray;

            foreach (var QuadKey in myVault.QuadKeys)
            {
                var q = Collections.Quads.Collection[QuadKey];
                if (ModelDrawer.BarrelVaultSettings.IsExtruded)
                {
                    //Extruded
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, myColor, 0, 1, 2, 3);
                    // Reversed order (3,2,1,0) makes GetPatchVertices offset against the normal,
                    // so this is the opposite face from the one drawn above.
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, myColor, 3, 2, 1, 0);
                    // Two-index calls build a side wall between two corners; null skips its
                    // outline here because borders are drawn below.
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, colorTop, 0, 1, null);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, colorTop, 1, 2, null);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, colorTop, 2, 3, null);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, colorTop, 3, 0, null);

                    //Borders
                    for (int ikey = 0; ikey < 4; ikey++)
                    {
                        // Wraps the last corner back to 0, giving edges 0-1, 1-2, 2-3, 3-0.
                        int next = ikey + 1 == 4 ? 0 : ikey + 1;
                        q.DrawPatch(colorTop, colorBorder, ikey, next, false, 0, false, ThicknessBorder);
                    }
                }
                else
                {
                    //Base only
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, myColor, 0, 1, 2, 3, false);
                    // With extruded false, no thickness offset is applied: both calls draw the
                    // mid-surface, in opposite vertex orders.
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, myColor, 3, 2, 1, 0, false);
                }
            }
            NodeOperations.Draw(myVault.NodeKeys);
        }

        /// <summary>
        /// Textured variant of the 3D drawing; side walls stay gray and are outlined with
        /// colorBorder.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, BarrelVault myVault, Texture2D texture, float scaleFactor, Color colorBorder)
        {
            foreach (var QuadKey in myVault.QuadKeys)
            {
                var q = Collections.Quads.Collection[QuadKey];
                if (ModelDrawer.BarrelVaultSettings.IsExtruded)
                {
                    //Extruded
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 0, 1, 2, 3);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 3, 2, 1, 0);
                    // Side walls of the extruded form, one per quad edge, each outlined with
                    // colorBorder.
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 0, 1, colorBorder);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 1, 2, colorBorder);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 2, 3, colorBorder);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 3, 0, colorBorder);
                }
                else
                {
                    //Base only
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 0, 1, 2, 3, false);
                    DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 3, 2, 1, 0, false);
                }
            }
            NodeOperations.Draw(myVault.NodeKeys);
        }

        /// <summary>
        /// Draws a curved profile along the edge from corner NodeKeyI to corner NodeKeyJ, filled
        /// down to a straight base line, in plan drawings.
        /// </summary>
        private static void DrawLunetteBarrelVault(ref GraphicsDevice _dev, ref Camera _camera, ref Microsoft.Xna.Framework.Vector3[] vectemp, int NodeKeyI, int NodeKeyJ)
        {
            float lunghezza = (vectemp[NodeKeyJ] - vectemp[NodeKeyI]).Length();
            // 100 segments give 101 samples; an edge of length 5 gives a step of 0.05.
            int NFrazioni = 100; //Numero di suddivisione del tratto
            float step = lunghezza / (NFrazioni);

            // eq holds the coefficients of y = eq.X·x² + eq.Y·x + eq.Z, evaluated at distance x
            // along the edge below.
            Microsoft.Xna.Framework.Vector3 eq = Matematics.Operations.GetParabolaEquation(0.0f, 0.1f * lunghezza, 0.0f, 0.0f, 0.5f * lunghezza, lunghezza);

            Microsoft.Xna.Framework.Vector3[] punti = new Microsoft.Xna.Framework.Vector3[NFrazioni + 1];
            Microsoft.Xna.Framework.Vector3[] pianoBase = new Microsoft.Xna.Framework.Vector3[NFrazioni + 1];

            for (int i = 0; i <= NFrazioni; i++)
            {
                float val = i * step;

                // Each sample is built in a local frame: x is the distance along the edge, y the
                // curve height, and z a fixed 0.1 lift.
                float y = eq.X * (float)Math.Pow(val, 2) + eq.Y * val + eq.Z;
                Microsoft.Xna.Framework.Vector3 pos = new Microsoft.Xna.Framework.Vector3(val, y, 0.1f);

                // FramePolygonLocalToGlobal takes the two edge corners and the local sample; the
                // base line uses the same x with y = 0.
                punti[i] = Matematics.Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], pos, 0.0f);

                pos = new Microsoft.Xna.Framework.Vector3(val, 0.0f, 0.1f);

                pianoBase[i] = Matematics.Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], pos, 0.0f);
            }

            Polyline.Draw(ref punti, false, Color.Black);

            // Fills the area between base line and curve with one patch per segment, 100 in total.
            for (int i = 0; i < NFrazioni; i++)
            {
                Patch.Draw(pianoBase[i], pianoBase[i + 1], punti[i + 1], punti[i], Color.Goldenrod, 1);
            }

            punti = null;
            pianoBase = null;
        }

        /// <summary>
        /// Builds the textured side wall between two quad corners, spanning from half the thickness
        /// below to half above each node.
        /// </summary>
        private static void DrawBarrelVaultPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            var patch = new Microsoft.Xna.Framework.Vector3[] {
            Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]),
            Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]),
            Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], 0.5f * q.Thickness[NodeKey2]),
            Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], 0.5f * q.Thickness[NodeKey1])}; ;
            Patch.Draw(ref patch, texture, scaleFactor, true);
            patch = null;
        }

        /// <summary>
        /// Draws one colored face of four quad corners; the vertex order given also selects which
        /// face via GetPatchVertices.
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool extruded = true)
        {
            var patch = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4, extruded);

            Patch.Draw(ref patch, myColor, 1, true);
            patch = null;
        }

        /// <summary>
        /// Returns the four corner points in the order given, shifted by half the corner thickness
        /// along each node normal when extruded. Increasing order such as (0,1,2,3) shifts along
        /// the normal; order with NodeKey1 &gt; NodeKey4, such as (3,2,1,0), shifts against it.
        /// </summary>
        internal static Microsoft.Xna.Framework.Vector3[] GetPatchVertices(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool extruded = true)
        {
            var patch = new Microsoft.Xna.Framework.Vector3[]
            {
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point,
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point,
                Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point,
                Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point
            };

            if (extruded)
            {
                // Only the first and last indexes decide the side, so callers must pass a full
                // forward or backward sequence.
                float coeffOrientation = 1f;
                // With thickness 0.2, (0,1,2,3) moves each corner +0.1 along its normal and
                // (3,2,1,0) moves it −0.1.
                if (NodeKey1 > NodeKey4) coeffOrientation = -1;

                patch[0] += Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], coeffOrientation * 0.5f * q.Thickness[NodeKey1]);
                patch[1] += Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], coeffOrientation * 0.5f * q.Thickness[NodeKey2]);
                patch[2] += Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey3], coeffOrientation * 0.5f * q.Thickness[NodeKey3]);
                patch[3] += Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey4], coeffOrientation * 0.5f * q.Thickness[NodeKey4]);
            }

            return patch;
        }

        /// <summary>
        /// Draws a side wall between two corners, optionally outlined; a null border color skips
        /// the outline.
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2, Color? colorBorder)
        {
            var patch = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2);

            Patch.Draw(ref patch, myColor, 1, true);
            // The outline is drawn closed around the four wall vertices.
            if (colorBorder != null) Polyline.Draw(ref patch, true, colorBorder.Value);
            patch = null;
        }

        /// <summary>
        /// Side-wall vertices for corners 1 and 2 of the edge, in order: bottom 1, bottom 2, top 2,
        /// top 1, so the quad goes around the wall without crossing. Used by drawing and snapping.
        /// </summary>
        private static Microsoft.Xna.Framework.Vector3[] GetPatchVertices(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2)
        {
            return new Microsoft.Xna.Framework.Vector3[] {
                        Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]),
                        Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]),
                        Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], 0.5f * q.Thickness[NodeKey2]),
                        Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], 0.5f * q.Thickness[NodeKey1])};
        }

        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool extruded = true)
        {
            var patch = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4, extruded);
            Patch.Draw(ref patch, texture, scaleFactor, true);
            patch = null;
        }

        /// <summary>
        /// Cheap test first: a ray that misses an enlarged bounding box of the vault is rejected
        /// without checking any quad.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, BarrelVault myVault, Ray ray, out float? Distance)
        {
            bool isintersect = false; Distance = null;
            float? dis1 = null;

            int nodeCount = myVault.NodeKeys.Length;
            // The box starts as the min/max of the corner node points.
            Microsoft.Xna.Framework.Vector3 min = Collections.Nodes.Get(myVault.NodeKeys[0]).GetAs<Node>().Point;
            Microsoft.Xna.Framework.Vector3 max = min;

            for (int i = 1; i < nodeCount; i++)
            {
                min = Microsoft.Xna.Framework.Vector3.Min(min, Collections.Nodes.Get(myVault.NodeKeys[i]).GetAs<Node>().Point);
                max = Microsoft.Xna.Framework.Vector3.Max(max, Collections.Nodes.Get(myVault.NodeKeys[i]).GetAs<Node>().Point);
            }

            // The plan extent grows on every side by the largest of the base thickness and the two
            // pier bottom thicknesses.
            float extraDimBB = Math.Max(Math.Max(myVault.ThicknessBase, myVault.PierLeftTbot), myVault.PierRightTbot);
            // Upward the box is raised by the larger rise plus the key thickness.
            max.Z += Math.Max(myVault.Freccia1, myVault.Freccia2) + myVault.ThicknessKey;
            // Downward it is lowered by the taller pier.
            min.Z -= Math.Max(myVault.PierRightH, myVault.PierLeftH);
            max.X+= extraDimBB;
            max.Y+= extraDimBB;
            min.X-= extraDimBB;
            min.Y-= extraDimBB;


            // Only the presence of an intersection with the box is used, not its distance.
            BoundingBox bb = new BoundingBox(min, max);
            if (bb.Intersects(ray).HasValue)
            {
                // Takes the distance reported by the first quad, in QuadKeys order, that the ray
                // hits, then stops.
                foreach (var QuadKey in myVault.QuadKeys)
                {
                    if (Collections.Quads.Collection[QuadKey].IsRayIntersect(ray, out dis1))
                    {
                        UtilityLibrary.Matematics.Operations.CheckDistance(ref Distance, dis1);
                        break;
                    }
                }

                if (Distance != null)
                {
                    isintersect = true;
                }

            }
            return isintersect;
        }

        /// <summary>
        /// Builds the same four offset vertices as GetPatchVertices with extrusion, then asks the
        /// picking engine for the ray distance.
        /// </summary>
        private static void CheckIfPatchIsRayIntersect(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, ref Ray ray, out float? Distance)
        {
            Distance = null;

            float coeffOrientation = 1f;
            if (NodeKey1 > NodeKey4) coeffOrientation = -1;

            Microsoft.Xna.Framework.Vector3 v0 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], coeffOrientation * 0.5f * q.Thickness[NodeKey1]);

            Microsoft.Xna.Framework.Vector3 v1 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], coeffOrientation * 0.5f * q.Thickness[NodeKey2]);

            Microsoft.Xna.Framework.Vector3 v2 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey3], coeffOrientation * 0.5f * q.Thickness[NodeKey3]);

            Microsoft.Xna.Framework.Vector3 v3 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey4], coeffOrientation * 0.5f * q.Thickness[NodeKey4]);

            PickingEngine.RayIntersectsPatch(ref ray, ref v0, ref v1, ref v2, ref v3, ref Distance);
        }

        /// <summary>
        /// Ray test on a side wall, with the same vertex layout as the two-index GetPatchVertices.
        /// </summary>
        private static void CheckIfPatchIsRayIntersect(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2, ref Ray ray, out float? Distance)
        {
            Distance = null;


            Microsoft.Xna.Framework.Vector3 v0 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]);

            Microsoft.Xna.Framework.Vector3 v1 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]);

            Microsoft.Xna.Framework.Vector3 v2 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey2], 0.5f * q.Thickness[NodeKey2]);

            Microsoft.Xna.Framework.Vector3 v3 =
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point +
                Microsoft.Xna.Framework.Vector3.Multiply(q.Normal[NodeKey1], 0.5f * q.Thickness[NodeKey1]);


            PickingEngine.RayIntersectsPatch(ref ray, ref v0, ref v1, ref v2, ref  v3, ref Distance);
        }

        /// <summary>
        /// Deletes a vault that exists in the model, together with everything built from it;
        /// nothing happens for an unknown key.
        /// </summary>
        internal static void Delete(Collections collections, BarrelVault _obj)
        {
            if (collections.BarrelVaults.Collection.ContainsKey(_obj.Key))
            {
                // Derived elements go first, while the vault still lists their keys.
                DeleteComputationalElements(collections, _obj);

                // The vault's corner nodes join the indirect selection, which is the set
                // ModelSelector works on for indirect deletes.
                foreach (int nodekey in _obj.NodeKeys)
                {
                    Node node = collections.Nodes.Get(nodekey).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                }

                // The vault itself is removed last.
                collections.BarrelVaults.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Removes the quads, vertices and line restraints generated for the vault, adding every
        /// node they reference to the indirect selection, then empties the vault's key lists so it
        /// no longer refers to removed items. Keys missing from the model are skipped.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, BarrelVault _obj)
        {
            foreach (var quadKey in _obj.QuadKeys)
            {
                if (collections.Quads.Collection.ContainsKey(quadKey))
                {
                    foreach (var nodekey in collections.Quads.Get(quadKey).GetAs<Quad>().NodeKeys)
                    {
                        if (collections.Nodes.Collection.ContainsKey(nodekey))
                        {
                            Node node = collections.Nodes.Get(nodekey).GetAs<Node>();
                            NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                        }
                    }
                    collections.Quads.RemoveByKey(quadKey);
                }
            }
            // Cleared after the loop, since the loop enumerates this same list.
            _obj.QuadKeys.Clear();

            foreach (var vertexKey in _obj.VertexKeys)
            {
                if (collections.Vertices.Collection.ContainsKey(vertexKey))
                {
                    foreach (var nodekey in collections.Vertices.Get(vertexKey).GetAs<Vertex>().NodeKeys)
                    {
                        if (collections.Nodes.Collection.ContainsKey(nodekey))
                        {
                            Node node = collections.Nodes.Get(nodekey).GetAs<Node>();
                            NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                        }
                    }
                    collections.Vertices.RemoveByKey(vertexKey);
                }
            }
            _obj.VertexKeys.Clear();

            foreach (var lineKey in _obj.GeometryLineRestraintKeys)
            {
                if (collections.GeometryLineRestraints.Collection.ContainsKey(lineKey))
                {
                    GeometryLineRestraint mySpanLoad = collections.GeometryLineRestraints.Get(lineKey).GetAs<GeometryLineRestraint>();
                    // Walking backwards by index keeps unvisited positions stable if an entry is
                    // removed during the loop.
                    for (int i = mySpanLoad.RestraintKeys.Count - 1; i >= 0; i--)
                    {
                        var restraintKey = mySpanLoad.RestraintKeys.ElementAt(i);
                        if (collections.Restraints.Collection.ContainsKey(restraintKey))
                        {
                            collections.Restraints.Get(restraintKey).GetAs<Restraint>().Delete(null);
                        }
                    }
                    // Unlike the quad and vertex loops, these node lookups are not guarded by a
                    // ContainsKey check.
                    foreach (var nodekey in mySpanLoad.NodeKeys)
                    {
                        Node node = collections.Nodes.Get(nodekey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                    collections.GeometryLineRestraints.RemoveByKey(lineKey);
                }
            }
            // Leaves the vault with no derived keys, which DoCopy also relies on when cloning.
            _obj.GeometryLineRestraintKeys.Clear();
        }

        /// <summary>
        /// Snap search over all vaults; stops at the first vault that yields a snap, with results
        /// collected in found. Returns false when vaults are hidden globally.
        /// </summary>
        internal static bool FindSnap(ref List<Objects.Others.SnapPoint> found, ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {

            if (!ModelDrawer.BarrelVaultSettings.IsVisible) return false;
            foreach (var item in collections.BarrelVaults.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, item, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Per-vault snap search, skipped for vaults hidden by IsVisible in this view direction.
        /// </summary>
        private static bool FindSnap(ref List<Objects.Others.SnapPoint> found, ViewDirectionEnum ViewDirection, ModelLibrary.Collections Collections, Objects.BarrelVault v, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(Collections, ViewDirection, v)) return false;

            foreach (var qkey in v.QuadKeys)
            {
                var q = Collections.Quads.Collection[qkey];
                // Each quad is tried through its four side walls, edges 0-1, 1-2, 2-3 and 3-0,
                // returning on the first hit.
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 0, 1), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true)) return true;
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 1, 2), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true)) return true;
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 2, 3), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true)) return true;
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 3, 0), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true)) return true;
            }


            return false;
        }

        /// <summary>
        /// True when at least one vault uses the template; vaults are checked in parallel.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, ModelLibrary.Collections collections)
        {
            bool v = collections.BarrelVaults.Collection.Values.AsParallel().Cast<BarrelVault>().Where(q =>
            {
                return CatchIfTemplateIsUsed(collections, t, q);
            }).Count() > 0;
            return v;
        }

        /// <summary>
        /// Concrete, steel and wood materials never count as used by a vault; masonry counts when
        /// it is the vault's material.
        /// </summary>
        private static bool CatchIfTemplateIsUsed(Collections coll, Objects.Template.TemplateBase t, BarrelVault a)
        {
            switch (t.PurposeType)
            {
                // These cases fall to the final return false.
                case PurposeTypeEnum.ConcreteMaterial:
                case PurposeTypeEnum.SteelMaterial:
                case PurposeTypeEnum.WoodMaterial:
                    break;
                case PurposeTypeEnum.MasonryMaterial:
                    if (a.MaterialKey == t.Key) return true;
                    break;
                case PurposeTypeEnum.AreaLoad:
                    // Load templates are checked against the model's load elements, independent of
                    // the vault passed in.
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.VaultLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
            }

            return false;
        }

        /// <summary>
        /// Copies every directly selected vault, shifted by dx, with new translated nodes. Returns
        /// true and stops at the first copy rejected as a duplicate; copies added before that stay
        /// in the model.
        /// </summary>
        internal static bool DoCopy(Collections collections, Microsoft.Xna.Framework.Vector3 dx)
        {
            //Translate nodes
            bool dofind = false;
            foreach (var item in ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection.Values)
            {
                //1) Clone BarrelVault
                BarrelVault q = item.Clone<BarrelVault>();
                // The clone must not carry over selection, name or the keys of the original's
                // derived quads, vertices and restraints, which belong to the original.
                q.Selected = false;
                q.Name = null;
                q.Selected = false;
                q.QuadKeys.Clear();
                q.VertexKeys.Clear();
                q.GeometryLineRestraintKeys.Clear();
                q.Name = null;
                q.IsGeometryModified = true;
                //Translate the referencesystem
                q.ReferenceSystem.Origin = q.ReferenceSystem.Origin + dx;

                //2) Copy and translate nodes
                Node node;
                // i tracks the position in NodeKeys so each original corner is replaced by its
                // translated node's key.
                int i = -1;
                foreach (var nodekey in item.NodeKeys)
                {
                    i++;
                    node = collections.Nodes.Get(nodekey).GetAs<Node>();
                    node = NodeOperations.TranslateNode(ref collections, node, dx);

                    //Assing the new key
                    q.NodeKeys[i] = node.Key;
                }

                // AddInCollection returns true on a duplicate, which ends the loop.
                dofind = BarrelVaultOperations.AddInCollection(ref collections, q);
                if (dofind) break;
            }
            return dofind;
        }
    }
}
