/*
 * Static helpers that manage cloister vaults held in a shared Collections model. They register new
 * vaults after a duplicate check, pick vaults by screen rectangle or by ray, decide visibility
 * against the drawing planes, draw vaults in plan and in 3D, find snap points, delete a vault
 * together with its derived elements, check template use and copy selected vaults. A vault is
 * defined by four corner node keys into Collections.Nodes; its mesh lives in Collections.Quads and
 * Collections.Vertices, referenced through QuadKeys and VertexKeys. ModelSelector's indirect and
 * direct selection collections act as shared state: new vaults and affected nodes are recorded
 * there, and DoCopy reads the vaults to copy from the direct selection.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using Objects;
using Objects.Others;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UtilityLibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Matematics = UtilityLibrary.Matematics;
using Tipi = UtilityLibrary.Tipi;

namespace ModelManagement.GeometryElementsOperations
{
    public static class CloisterVaultOperations
    {
        /// <summary>
        /// Returns true when the vault is rejected as a duplicate and false when it was added. On
        /// rejection a message is shown and the indirect selection is deleted, which discards
        /// elements queued there for this insertion, such as the translated nodes that DoCopy
        /// creates. On success the vault is inserted in the model, mirrored into the indirect
        /// selection under that collection's newKey, and registered in its group objects.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, CloisterVault myGV)
        {
            bool myisDuplicated = false;
            if (CatchSame(ref collections, myGV))
            {
                MessageBoxWindow.Show("CloisterVault is coincident with another existing CloisterVault!",
                    UtilityLibrary.Software.NameHiStrA,
                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);

                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            collections.CloisterVaults.Insert(myGV);
            int newKey = ModelSelector.CollectionsIndirectSelected.CloisterVaults.newKey;
            ModelSelector.CollectionsIndirectSelected.CloisterVaults.Collection.TryAdd(newKey, myGV);
            ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(collections, myGV.KeyGroupObjects, myGV.Key, myGV.TypeElem);
            return myisDuplicated;
        }
        /// <summary>
        /// Two vaults count as the same when their node key sets match in any order, because both
        /// arrays are sorted before they are compared. For example {4,1,3,2} and {1,2,3,4} are
        /// coincident. An empty collection returns false straight away.
        /// </summary>
        public static bool CatchSame(ref Collections Collections, CloisterVault Vault)
        {
            if (Collections.CloisterVaults.Count == 0)
                return false;
            int[] NodeKeysTemp;
            CloisterVault myTemp = new CloisterVault();
            // The candidate's keys are sorted once, outside the loop, and stored on a scratch
            // vault so that each stored vault only needs its own keys sorted.
            myTemp.NodeKeys = Matematics.Operations.OrdinaVettore(Vault.NodeKeys);
            foreach (CloisterVault q in Collections.CloisterVaults.Collection.Values)
            {
                NodeKeysTemp = new int[q.NodeKeys.Length];
                NodeKeysTemp = Matematics.Operations.OrdinaVettore(q.NodeKeys);
                bool myCoincident = true;
                // Every position must match for myCoincident to stay true. The loop length comes
                // from the stored vault's key count.
                for (int j = 0; j < q.NodeKeys.Length; j++)
                {
                    myCoincident = myCoincident && NodeKeysTemp[j] == myTemp.NodeKeys[j];
                }
                if (myCoincident)
                    return true;
                NodeKeysTemp = null;
            }
            return false;
        }

        /// <summary>
        /// The drag direction sets the rule. When the drag runs right to left (initial X greater
        /// than current X), a vault is taken if any corner projects inside the rectangle or any
        /// quad edge crosses it. When it runs left to right, all four projected corners must lie
        /// inside. Every taken vault goes into Vaults, and the method returns whether at least one
        /// was found.
        /// </summary>
        public static bool CatchInRectangularSelection(ref Camera Camera, Collections Collections, Ray Ray, out ConcurrentBag<Element> Vaults)
        {
            bool found = false;
            Vaults = new ConcurrentBag<Element>();

            float dX1 = Camera.MousePositionInitial.X;
            float dY1 = Camera.MousePositionInitial.Y;
            float dX2 = Camera.MousePositionCurrent.X;
            float dY2 = Camera.MousePositionCurrent.Y;

            // Screen X decreasing during the drag selects the crossing rule in the first branch
            // below. Otherwise the window rule in the else branch applies.
            bool mySelectOnlyVisible = dX1 > dX2;
            // The bounds are normalised so the rectangle tests work whichever corner the drag
            // started from.
            float minX = Math.Min(dX1, dX2);
            float maxX = Math.Max(dX1, dX2);
            float minY = Math.Min(dY1, dY2);
            float maxY = Math.Max(dY1, dY2);

            int myCount = 4;
            Vector3[] myTemp = new Vector3[myCount];
            Vector3 myCornerTemp;
            myCornerTemp = new Vector3();
            bool allInside = true;

            foreach (CloisterVault o in Collections.CloisterVaults.Collection.Values)
            {
                for (int j = 0; j < myCount; j++)
                {
                    // The four corner points are cached so both selection rules can project them
                    // without further lookups.
                    myTemp[j] = Collections.Nodes.Get(o.NodeKeys[j]).Point;
                    myCornerTemp = 0.5f * (myCornerTemp + myTemp[j]);
                }

                Ray CamRay = Camera.CameraRay;
                Vector3 vTemp = Vector3.Subtract(myCornerTemp, CamRay.Position);
                Vector3.Dot(vTemp, CamRay.Direction);

                if (mySelectOnlyVisible)
                {
                    allInside = false;
                    for (int j = 0; j < myCount; j++)
                    {
                        Vector3 myVec3Temp = Camera.Project(myTemp[j]);

                        // Here allInside means "at least one corner inside": the loop stops at the
                        // first corner that lands in the rectangle.
                        allInside = myVec3Temp.X >= minX && myVec3Temp.X <= maxX &&
                                    myVec3Temp.Y >= minY && myVec3Temp.Y <= maxY;
                        if (allInside)
                            break;
                    }

                    // No corner is inside, so each mesh quad's edges are tested for crossing the
                    // rectangle. This catches vaults whose outline passes through a rectangle that
                    // contains none of the corners.
                    if (!allInside)
                    {
                        Vector3 u1, u2;
                        u1 = new Vector3();
                        u2 = new Vector3();

                        foreach (int q in o.QuadKeys)
                        {
                            Quad myQuad = Collections.Quads.Get(q).GetAs<Quad>();
                            for (int j = 0; j < myCount; j++)
                            {
                                if (allInside) break;

                                // The last edge closes the quad by joining node 3 back to node 0.
                                if (j == myCount - 1)
                                {
                                    u1 = Camera.Project(Collections.Nodes.Get(myQuad.NodeKeys[j]).Point);
                                    u2 = Camera.Project(Collections.Nodes.Get(myQuad.NodeKeys[0]).Point);
                                }
                                else
                                {
                                    u1 = Camera.Project(Collections.Nodes.Get(myQuad.NodeKeys[j]).Point);
                                    u2 = Camera.Project(Collections.Nodes.Get(myQuad.NodeKeys[j + 1]).Point);
                                }
                                allInside = ModelOperations.CheckIfLineIntersectRectangleSelection(u1, u2, minX, maxX, minY, maxY);
                            }
                            if (allInside)
                                break;
                        }
                    }
                }
                else
                {
                    allInside = true;
                    for (int j = 0; j < myCount; j++)
                    {
                        Vector3 myVec3Temp = Camera.Project(myTemp[j]);
                        // Window rule: the flag is combined with AND, so a single projected corner
                        // outside the rectangle excludes the vault.
                        allInside = allInside && (myVec3Temp.X >= minX && myVec3Temp.X <= maxX &&
                                                   myVec3Temp.Y >= minY && myVec3Temp.Y <= maxY);
                    }
                }

                if (allInside)
                {
                    found = true;
                    Vaults.Add(o);
                }
            }
            return found;
        }
        /// <summary>
        /// Picks the vault nearest along the ray among those that pass IsVisible. Returns false
        /// without searching when vaults are hidden globally. found can be true while domVault
        /// stays null, because the nearest vault is only fetched when its key is positive.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out CloisterVault domVault, out float? Distance)
        {
            bool found = false;
            domVault = null;
            Distance = null;
            if (!ModelDrawer.CloisterVaultSettings.IsVisible)
                return found;
            // Ray is a struct passed by value, so normalising changes only this local copy.
            Ray.Direction.Normalize();

            float? mindist = null, dist;

            dist = null;
            int myKey = 0;
            foreach (CloisterVault o in Collections.CloisterVaults.Collection.Values)
            {
                bool checkIsVisible = IsVisible(Collections, _camera, o);
                if (checkIsVisible)
                {
                    bool isIntersect = IsRayIntersect(Collections, o, Ray, out dist);
                    if (isIntersect)
                    {
                        found = true;

                        // Keeps the smallest hit distance and its key. A null mindist means no hit
                        // has been recorded yet.
                        if (mindist == null || dist < mindist)
                        {
                            mindist = dist;
                            myKey = o.Key;
                        }
                    }
                }
            }

            if (found && mindist != null && myKey > 0)
            {
                domVault = Collections.CloisterVaults.Get(myKey).GetAs<CloisterVault>();
                Distance = mindist;
            }
            return found;
        }

        /// <summary>
        /// Convenience overload that takes the view direction from the camera.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera Camera, CloisterVault GV)
        {
            return IsVisible(Collections, Camera.ViewDirection, GV);
        }
        /// <summary>
        /// A vault is visible only when vault drawing is enabled and the vault's own Visible flag
        /// is set. In the XY view and in the other non-3D views it is also hidden when more than
        /// one of its four corner nodes lies outside the band between the bottom and top drawing
        /// planes. With two corners outside it is hidden; with one it stays visible. 3D views skip
        /// the plane test.
        /// </summary>
        public static bool IsVisible(Collections Collections,
            UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, CloisterVault GV)
        {
            bool Visibility = ModelDrawer.CloisterVaultSettings.IsVisible && GV.Visible;
            if (Visibility)
            {
                if (ViewDirection == Tipi.ViewDirectionEnum.XY)
                {
                    bool myTemp = true;
                    int count = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (!XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GV.NodeKeys[j]].Point, false, false))
                        {
                            myTemp = myTemp && false;
                            ++count;
                        }

                    }
                    // count > 1 already implies myTemp is false, so the count alone decides the
                    // result.
                    if (!myTemp && count > 1)
                        Visibility = false;
                }
                else if (!Tipi.ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool myTemp = true;
                    int count = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (!XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GV.NodeKeys[j]].Point, false, false))
                        {
                            myTemp = myTemp && false;
                            ++count;
                        }

                    }
                    if (!myTemp && count > 1)
                        Visibility = false;
                }
            }
            return Visibility;
        }

        /// <summary>
        /// Seeds the vault's minimum quad counts from the mesher's current values.
        /// </summary>
        internal static void SetDefaultValues(CloisterVault gv)
        {
            gv.QuadNumMin2 = ModelManagement.Mesher.VaultMesher.QuadNumMin2;
            gv.QuadNumMin1 = ModelManagement.Mesher.VaultMesher.QuadNumMin1;
        }

        /// <summary>
        /// Draws the plan view: the corner patch, a lunette profile on two opposite edges, then the
        /// corner nodes.
        /// </summary>
        public static void DrawViewXY(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, CloisterVault vault, Color myColor)
        {
            Vector3[] vectemp = new Vector3[4];
            for (int j = 0; j < 4; j++)
            {
                vectemp[j] = Collections.Nodes.Collection[vault.NodeKeys[j]].Point;
            }
            // The Z component of the cross product of the first two edges gives the winding of the
            // corners as seen from +Z. When it is not positive, the corners are passed in reverse
            // order, so the patch and lunettes use a consistent orientation.
            float normZ = Vector3.Cross(vectemp[1] - vectemp[0], vectemp[2] - vectemp[1]).Z;

            if (normZ > 0)
            {
                XNALibrary.Geometry.Patch.Draw(ref vectemp, myColor);
                DrawLunetteCloisterVault(ref _dev, ref _camera, ref vectemp, 0, 1);
                DrawLunetteCloisterVault(ref _dev, ref _camera, ref vectemp, 2, 3);
            }
            else
            {
                XNALibrary.Geometry.Patch.Draw(vectemp[3], vectemp[2], vectemp[1], vectemp[0], myColor);
                // Swapping the edge ends keeps each lunette on the same side of its edge once the
                // order is reversed.
                DrawLunetteCloisterVault(ref _dev, ref _camera, ref vectemp, 1, 0);
                DrawLunetteCloisterVault(ref _dev, ref _camera, ref vectemp, 3, 2);
            }
            vectemp = null;
            NodeOperations.Draw(vault.NodeKeys);
        }
        /// <summary>
        /// Draws the meshed body: each quad and each vertex triangle twice with opposite node
        /// order, once per face, followed by their outlines and the corner nodes.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, CloisterVault g, Color BodyColor, float Alpha, Color colorBorder, float ThicknessBorder)
        {
            // Scales every channel of the body colour by Alpha, alpha included, to give the
            // translucency used for the faces.
            BodyColor = Color.Multiply(BodyColor, Alpha);
            Color gray = Color.Gray;
            foreach (int k in g.QuadKeys)
            {
                Quad myQuad = Collections.Quads[k];
                // With order 0,1,2,3 GetPatchVertices offsets the nodes by +half thickness along
                // the normals; with 3,2,1,0 it offsets them by −half. Together the two calls draw
                // the upper and lower faces of the shell.
                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, BodyColor, 0, 1, 2, 3);
                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, BodyColor, 3, 2, 1, 0);

                for (int j = 0; j < 4; j++)
                {
                    // Edge j runs to node j+1, and the last edge wraps back to node 0.
                    int NodeKeyJ = j + 1 == 4 ? 0 : j + 1;
                    myQuad.DrawPatch(gray, colorBorder, j, NodeKeyJ, false, 0.0f,
                        false, ThicknessBorder, false);
                }
            }
            foreach (int k in g.VertexKeys)
            {
                Vertex myVertex = Collections.Vertices.Collection[k].GetAs<Vertex>();

                ComputationalElementsOperations.VertexOperations.DrawPatch(myVertex, BodyColor, colorBorder, ThicknessBorder, 0, 1, 2, true, false, 0.0f);
                ComputationalElementsOperations.VertexOperations.DrawPatch(myVertex, BodyColor, colorBorder, ThicknessBorder, 2, 1, 0, true, false, 0.0f);

                for (int j = 0; j < 3; j++)
                {
                    // Vertices are triangles, so the edge index wraps at 3 rather than 4.
                    int NodeKeyJ = (j + 1) == 3 ? 0 : j + 1;
                    ComputationalElementsOperations.VertexOperations.DrawPatch(myVertex, gray, colorBorder, ThicknessBorder, j, NodeKeyJ, false, 0.0f);
                }
            }

            NodeOperations.Draw(g.NodeKeys);
        }
        /// <summary>
        /// Textured variant: both offset faces of each quad are drawn with the texture, and the
        /// four side faces along the quad edges are drawn in gray.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, CloisterVault GV, Texture2D texture, float scaleFactor)
        {
            foreach (int k in GV.QuadKeys)
            {
                Quad myQuad = Collections.Quads.Collection[k];
                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, texture, scaleFactor, 0, 1, 2, 3);
                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, texture, scaleFactor, 3, 2, 1, 0);

                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, Color.Gray, 0, 1);
                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, Color.Gray, 1, 2);
                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, Color.Gray, 2, 3);
                DrawPatch(ref _dev, ref _camera, ref Collections, myQuad, Color.Gray, 3, 0);
            }

            NodeOperations.Draw(GV.NodeKeys);
        }

        /// <summary>
        /// Draws a parabolic profile standing on the edge from node NodeKeyI to node NodeKeyJ. The
        /// edge is split into 100 steps, giving 101 samples; an edge of length 10 gives dS = 0.1.
        /// At each sample the parabola height and the base point at height 0 are mapped to global
        /// coordinates in the frame built on the two edge nodes. The curve is drawn black, and the
        /// strip between curve and base is filled with 100 goldenrod patches.
        /// </summary>
        private static void DrawLunetteCloisterVault(ref GraphicsDevice _dev, ref Camera _camera, ref Vector3[] vectemp, int NodeKeyI, int NodeKeyJ)
        {
            float l = (vectemp[NodeKeyJ] - vectemp[NodeKeyI]).Length();
            int nSub = 100;
            float dS = l / nSub;
            // The returned vector holds the parabola coefficients a, b and c in X, Y and Z, used
            // as z = a·x² + b·x + c below.
            Vector3 abc = Matematics.Operations.GetParabolaEquation(0, 0.1f * l, 0, 0, 0.5f * l, l);
            Vector3[] myVec3Temp1 = new Vector3[nSub + 1];
            Vector3[] myVec3Temp2 = new Vector3[nSub + 1];
            for (int i = 0; i <= nSub; i++)
            {
                float x0 = i * dS;
                float z0 = abc.X * (float)Math.Pow(x0, 2) + abc.Y * x0 + abc.Z;
                // Local coordinates: x along the edge, y the parabola height, and a fixed 0.1
                // offset on the third axis.
                Vector3 vTemp = new Vector3(x0, z0, 0.1f);
                myVec3Temp1[i] = Matematics.Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], vTemp, 0);
                vTemp = new Vector3(x0, 0, 0.1f);
                myVec3Temp2[i] = Matematics.Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], vTemp, 0);
            }

            XNALibrary.Geometry.Polyline.Draw(ref myVec3Temp1, false, Color.Black);
            for (int i = 0; i < nSub; i++)
            {
                XNALibrary.Geometry.Patch.Draw(myVec3Temp2[i], myVec3Temp2[i + 1], myVec3Temp1[i + 1], myVec3Temp1[i], Color.Goldenrod);
            }

            myVec3Temp1 = null;
            myVec3Temp2 = null;
        }
        /// <summary>
        /// Draws one side face of the quad's thickened shell along the edge between the two given
        /// corners.
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2)
        {
            Vector3[] PatchPoints = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2);
            XNALibrary.Geometry.Patch.Draw(ref PatchPoints, myColor);
            PatchPoints = null;
        }

        /// <summary>
        /// Returns the quad's four node points in the given order. When extruded is set, each point
        /// is moved along its node normal by half that node's thickness. The sign is +1 when
        /// NodeKey1 ≤ NodeKey4 and −1 otherwise, so order 0,1,2,3 gives the upper face and 3,2,1,0
        /// the lower one. With thickness 0.4 each point moves 0.2.
        /// </summary>
        internal static Vector3[] GetPatchVertices(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool extruded = true)
        {
            Vector3[] pt = new Vector3[4];
            pt[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
            pt[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
            pt[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point;
            pt[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point;
            if (extruded)
            {
                float sign = 1;
                if (NodeKey1 > NodeKey4)
                    sign = -1;
                pt[0] += Vector3.Multiply(q.Normal[NodeKey1], sign * 0.5f * q.Thickness[NodeKey1]);
                pt[1] += Vector3.Multiply(q.Normal[NodeKey2], sign * 0.5f * q.Thickness[NodeKey2]);
                pt[2] += Vector3.Multiply(q.Normal[NodeKey3], sign * 0.5f * q.Thickness[NodeKey3]);
                pt[3] += Vector3.Multiply(q.Normal[NodeKey4], sign * 0.5f * q.Thickness[NodeKey4]);
            }
            return pt;
        }

        /// <summary>
        /// Builds the side face of the shell along one edge: node 1 and node 2 on the lower face,
        /// then node 2 and node 1 on the upper face, so the four points go round the rectangle in
        /// order.
        /// </summary>
        private static Vector3[] GetPatchVertices(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2)
        {
            return new Vector3[4]
            {
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point+ Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]),
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point+ Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]),
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point+ Vector3.Multiply(q.Normal[NodeKey2], +0.5f * q.Thickness[NodeKey2]),
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], +0.5f * q.Thickness[NodeKey1]),
            };
        }

        /// <summary>
        /// Textured counterpart of the two-corner DrawPatch, drawing the same side face with a
        /// texture.
        /// </summary>
        private static void DrawCloisterVaultPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            Vector3[] PatchPoints = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2);
            XNALibrary.Geometry.Patch.Draw(ref PatchPoints, texture, scaleFactor);
            PatchPoints = null;
        }
        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] PatchPoints = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            XNALibrary.Geometry.Patch.Draw(ref PatchPoints, myColor);
            PatchPoints = null;
        }

        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] PatchPoints = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            XNALibrary.Geometry.Patch.Draw(ref PatchPoints, texture, scaleFactor);
            PatchPoints = null;
        }

        /// <summary>
        /// Tests the ray first against an axis-aligned box around the corner nodes, then against
        /// the mesh. The box is raised by Freccia plus ThicknessKey in Z and widened by
        /// ThicknessBase on both sides in X and Y, so the curved shell above the corner plane stays
        /// inside it. The first quad that reports a hit ends the quad search. Vertex triangles are
        /// tried only when no quad was hit. The method returns true exactly when a distance was
        /// produced.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, CloisterVault cv, Ray ray, out float? Distance)
        {
            bool found = false;
            Distance = null;
            float? myDistance;
            myDistance = null;

            int myVertexCount = cv.NodeKeys.Length;
            Vector3 minPoint = Collections.Nodes.Get(cv.NodeKeys[0]).GetAs<Node>().Point;
            Vector3 maxPoint = minPoint;
            for (int i = 1; i < myVertexCount; i++)
            {
                minPoint = Vector3.Min(minPoint, Collections.Nodes.Get(cv.NodeKeys[i]).GetAs<Node>().Point);
                maxPoint = Vector3.Max(maxPoint, Collections.Nodes.Get(cv.NodeKeys[i]).GetAs<Node>().Point);
            }
            maxPoint.Z += (cv.Freccia + cv.ThicknessKey);
            maxPoint.X += cv.ThicknessBase;
            maxPoint.Y += cv.ThicknessBase;
            minPoint.X -= cv.ThicknessBase;
            minPoint.Y -= cv.ThicknessBase;
            BoundingBox cvBoundBox = new BoundingBox(minPoint, maxPoint);

            // A null result means the ray misses the enlarged box, so the mesh is not tested at
            // all.
            float? isIntersect = cvBoundBox.Intersects(ray);
            if (isIntersect != null)
            {
                foreach (int k in cv.QuadKeys)
                {
                    if (Collections.Quads.Collection[k].IsRayIntersect(ray, out myDistance))
                    {
                        Matematics.Operations.CheckDistance(ref Distance, myDistance);
                        break;
                    }
                }
                if (Distance != null)
                    found = true;
                else
                {
                    foreach (int k in cv.VertexKeys)
                    {
                        Vertex vertex = Collections.Vertices.Collection[k];
                        if (ComputationalElementsOperations.VertexOperations.IsRayIntersected(ref Collections, vertex, ray, out myDistance))
                        {
                            Matematics.Operations.CheckDistance(ref Distance, myDistance);
                            break;
                        }
                    }
                    if (Distance != null)
                        found = true;
                }
            }

            return found;
        }
        /// <summary>
        /// Does nothing if the vault is not in the model. Otherwise its derived elements are
        /// removed first, while the vault still lists their keys. Its corner nodes are then queued
        /// in the indirect selection before the vault itself is removed.
        /// </summary>
        internal static void Delete(Collections collections, CloisterVault _obj)
        {
            if (collections.CloisterVaults.Collection.ContainsKey(_obj.Key))
            {
                DeleteComputationalElements(collections, _obj);
                foreach (int k in _obj.NodeKeys)
                {
                    Node n = collections.Nodes.Get(k).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
                collections.CloisterVaults.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Removes every quad, vertex triangle and geometry line restraint generated for the vault
        /// and clears the matching key lists, so the vault no longer refers to removed elements.
        /// Each node used by a removed element is queued in the indirect selection.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, CloisterVault _obj)
        {
            foreach (int q in _obj.QuadKeys)
            {
                Quad qua = collections.Quads.Get(q).GetAs<Quad>();
                foreach (int nodeKey in qua.NodeKeys)
                {
                    Node n = collections.Nodes.Get(nodeKey).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
                collections.Quads.RemoveByKey(q);
            }
            _obj.QuadKeys.Clear();

            foreach (int v in _obj.VertexKeys)
            {
                Vertex ve = collections.Vertices.Get(v).GetAs<Vertex>();
                foreach (int nodeKey in ve.NodeKeys)
                {
                    Node n = collections.Nodes.Get(nodeKey).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
                collections.Vertices.RemoveByKey(v);
            }
            _obj.VertexKeys.Clear();

            foreach (int q in _obj.GeometryLineRestraintKeys)
            {
                // Restraint keys that are no longer present in the model are skipped.
                if (collections.GeometryLineRestraints.Collection.ContainsKey(q))
                {
                    GeometryLineRestraint qua = collections.GeometryLineRestraints.Get(q).GetAs<GeometryLineRestraint>();
                    // The restraint keys are walked from the end, which keeps the remaining
                    // indices valid if the list shrinks while it is walked.
                    for (int i = qua.RestraintKeys.Count - 1; i >= 0; i--)
                    {
                        int w = qua.RestraintKeys.ElementAt(i);
                        if (collections.Restraints.Collection.ContainsKey(w))
                            collections.Restraints.Get(w).GetAs<Restraint>().Delete(null);
                    }

                    foreach (int nodeKey in qua.NodeKeys)
                    {
                        Node n = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                    }
                    collections.GeometryLineRestraints.RemoveByKey(q);
                }
            }
            _obj.GeometryLineRestraintKeys.Clear();
        }

        /// <summary>
        /// Returns true at the first visible vault that yields a snap point. Matches are
        /// accumulated in found by ModelSnapOperations. When vault drawing is disabled, no vault is
        /// searched.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!ModelDrawer.CloisterVaultSettings.IsVisible)
                return false;

            foreach (CloisterVault v in collections.CloisterVaults.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, v, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Searches the four side faces of each mesh quad, edges 0-1, 1-2, 2-3 and 3-0, and stops
        /// at the first face that produces a snap.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, Collections Collections, CloisterVault v, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(Collections, ViewDirection, v))
                return false;

            foreach (int k in v.QuadKeys)
            {
                Quad q = Collections.Quads.Collection[k];

                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 0, 1), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    return true;
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 1, 2), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    return true;
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 2, 3), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    return true;
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref Collections, q, 3, 0), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts, in parallel, the vaults for which the per-vault check holds, and reports whether
        /// any do. With no vaults the result is false.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, Collections collections)
        {
            int Count = collections.CloisterVaults.Collection.Values.AsParallel().Cast<CloisterVault>().Where(q => CatchIfTemplateIsUsed(collections, t, q)).Count();
            return Count > 0;
        }

        private static bool CatchIfTemplateIsUsed(Collections coll, Objects.Template.TemplateBase t, CloisterVault a)
        {
            switch (t.PurposeType)
            {
                // A vault uses a template of this purpose through its material and fill material keys.
                case Tipi.PurposeTypeEnum.MasonryMaterial: if (a.MaterialKey == t.Key || a.MaterialVaultKey == t.Key) return true; break;
                // Load purposes are answered for the whole load collection and do not depend on
                // the vault being checked.
                case Tipi.PurposeTypeEnum.AreaLoad: return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case Tipi.PurposeTypeEnum.VaultLoad: return coll.LoadElements.CatchIfTemplateIsUsed(t);
            }
            return false;
        }
        /// <summary>
        /// Copies each directly selected vault, moved by dx. The copy keeps the vault's settings
        /// but drops its name, selection and all derived element keys, and is flagged as
        /// geometrically modified. Its corner nodes are replaced by translated nodes and its
        /// reference origin is shifted by the same dx. Copying stops at the first copy that
        /// AddInCollection rejects as a duplicate, and the method returns true in that case.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool Isduplicate = false;
            foreach (CloisterVault v in ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection.Values)
            {
                CloisterVault myv = v.Clone<CloisterVault>();
                myv.Selected = false;
                myv.Name = null;
                myv.Selected = false;
                myv.QuadKeys.Clear();
                myv.VertexKeys.Clear();
                myv.GeometryLineRestraintKeys.Clear();
                myv.Name = null;
                myv.IsGeometryModified = true;
                myv.ReferenceSystem.Origin += dx;

                int j = -1;
                // j follows the position in NodeKeys, so each translated node's key replaces the
                // original at the same corner index.
                foreach (int k in v.NodeKeys)
                {
                    j += 1;
                    Node n = collections.Nodes.Get(k).GetAs<Node>();
                    n = NodeOperations.TranslateNode(ref collections, n, dx);
                    myv.NodeKeys[j] = n.Key;
                }

                // The copy is added through AddInCollection, so the coincidence check runs against
                // vaults already in the model, including copies added earlier in this loop.
                Isduplicate = CloisterVaultOperations.AddInCollection(ref collections, myv);
                if (Isduplicate)
                {
                    break;
                }
            }
            return Isduplicate;
        }
    }

}
