/*
 * Manages vault elements in the model: adding them with a duplicate check, picking them by window
 * or ray, deciding their visibility, drawing them in plan and 3D, deleting them with their meshed
 * sub-elements, checking template use and copying them. A vault is described by four node keys
 * plus lists of quad, vertex and line-restraint keys that point into the shared Collections.
 * Adding, copying and deleting also update the shared indirect selection in ModelSelector, and the
 * drawing and picking code reads the global settings in ModelDrawer. DoCopy depends on
 * AddInCollection, which in turn depends on CatchSame. Ray picking runs the visibility check
 * before the hit test.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using Objects;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Matematics = UtilityLibrary.Matematics;

namespace ModelManagement.GeometryElementsOperations
{
    public static class SpecchioVaultOperations
    {

        /// <summary>
        /// Returns true when the vault duplicates an existing one. In that case it shows a message,
        /// deletes whatever is in the indirect selection and inserts nothing. Returns false once
        /// the vault has been inserted into the model, added to the indirect selection and
        /// registered with its group. Callers such as DoCopy read true as "stop".
        /// </summary>
        public static bool AddInCollection(ref Collections collections, SpecchioVault myGV)
        {
            if (CatchSame(ref collections, myGV))
            {
                MessageBoxWindow.Show("SpecchioVault is coincident with another existing SpecchioVault!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // Aggiungo la specchiovault alla collezione nel modello
            collections.SpecchioVaults.Insert(myGV);
            // Aggiungo la specchiovault alle giunzioni selezionate
            int newKey = ModelSelector.CollectionsIndirectSelected.SpecchioVaults.newKey;
            // The key is read from the indirect selection's own counter, so it can differ from the
            // key the vault received in the model collection.
            ModelSelector.CollectionsIndirectSelected.SpecchioVaults.Collection.TryAdd(newKey, myGV);
            //Se la specchiovault appartiene ad un gruppo, aggiungo il suo indice nella collezione di indici del gruppo
            GroupObjectOperations.AddInGroupObjects(collections, myGV.KeyGroupObjects, myGV.Key, myGV.TypeElem);
            return false;
        }

        /// <summary>
        /// Both key sets are sorted before they are compared, so node order does not matter. For
        /// example, {7,3,5,9} and {9,5,7,3} both become 3,5,7,9 and are reported as coincident.
        /// With no vaults in the model it returns false straight away.
        /// </summary>
        public static bool CatchSame(ref Collections Collections, SpecchioVault Vault)
        {
            if (Collections.SpecchioVaults.Count == 0) return false;
            int[] sortedKeys;
            SpecchioVault sortedVault = new SpecchioVault();
            // Only NodeKeys of this scratch vault are used, as a holder for the sorted keys of the
            // incoming vault.
            sortedVault.NodeKeys = Matematics.Operations.OrdinaVettore(Vault.NodeKeys);
            foreach (SpecchioVault sv in Collections.SpecchioVaults.Collection.Values)
            {
                sortedKeys = new int[sv.NodeKeys.Length];
                sortedKeys = Matematics.Operations.OrdinaVettore(sv.NodeKeys);

                bool IsCoincide = true;
                // The loop runs over the length of the existing vault. If the new vault has fewer
                // node keys, indexing sortedVault throws; if it has more, the extra keys are not
                // compared.
                for (int i = 0; i < sv.NodeKeys.Length; i++)
                {
                    // All positions are checked even after a mismatch. IsCoincide only stays true
                    // if every compared position matches.
                    IsCoincide = IsCoincide && sortedKeys[i] == sortedVault.NodeKeys[i];
                }
                if (IsCoincide) return true;
                sortedKeys = null;
            }
            return false;
        }


        /// <summary>
        /// The mode depends on the drag direction along X only. Dragging right to left (initial X
        /// greater than current X) selects a vault when any of its nodes projects inside the
        /// rectangle or any edge of its quads crosses it. Dragging left to right needs all four
        /// nodes inside. Example: start (300,100) and current (100,200) give crossing mode with x
        /// 100..300 and y 100..200. Returns true if at least one vault was added to Vaults.
        /// </summary>
        public static bool CatchInRectangularSelection(ref Camera Camera, Collections Collections, Ray Ray, out ConcurrentBag<Element> Vaults)
        {
            bool IsSelected = false;
            Vaults = new ConcurrentBag<Element>();

            float mousex1 = Camera.MousePositionInitial.X;
            float mousey1 = Camera.MousePositionInitial.Y;
            float mousex2 = Camera.MousePositionCurrent.X;
            float mousey2 = Camera.MousePositionCurrent.Y;

            // True for a right-to-left drag. That case runs the crossing test below, not the
            // all-nodes test.
            bool SoloSelezioneFull = mousex1 > mousex2;
            float xmin = Math.Min(mousex1, mousex2);
            float xmax = Math.Max(mousex1, mousex2);
            float ymin = Math.Min(mousey1, mousey2);
            float ymax = Math.Max(mousey1, mousey2);

            // Vaults are treated as four-node elements here, so NodeKeys must hold at least four
            // keys.
            int nTetrNodes = 4;
            Vector3[] temp = new Vector3[nTetrNodes];
            Vector3 CenterTriangle = new Vector3();
            bool IsVaultSelected = true;
            foreach (SpecchioVault sv in Collections.SpecchioVaults.Collection.Values)
            {
                for (int i = 0; i < nTetrNodes; i++)
                {
                    temp[i] = Collections.Nodes.Get(sv.NodeKeys[i]).Point;
                    CenterTriangle = 0.5f * (CenterTriangle + temp[i]);
                }
                Ray rayFromCam = Camera.CameraRay;
                float Distance = Vector3.Dot(Vector3.Subtract(CenterTriangle, rayFromCam.Position), rayFromCam.Direction);
                if (SoloSelezioneFull)
                {
                    IsVaultSelected = false;
                    //Verifico nodi all'interno della selezione finestra
                    for (int i = 0; i < nTetrNodes; i++)
                    {
                        // The node is projected through the camera so that it can be compared with
                        // the rectangle built from mouse positions.
                        Vector3 tempProject = Camera.Project(temp[i]);
                        IsVaultSelected = tempProject.X >= xmin
                            && tempProject.X <= xmax
                            && tempProject.Y >= ymin
                            && tempProject.Y <= ymax;
                        // One node inside is enough, so the remaining nodes are not checked.
                        if (IsVaultSelected)
                        {
                            break;
                        }
                    }
                    //Verifico bordi delle quad che intersecano la selezione finestra
                    if (!IsVaultSelected)
                    {
                        Vector3 p1 = new Vector3();
                        Vector3 p2 = new Vector3();
                        // Runs only when no node is inside. Each quad edge is tested against the
                        // rectangle, so a vault that only passes through the window is still
                        // caught.
                        foreach (int qk in sv.QuadKeys)
                        {
                            Quad quad = Collections.Quads.Get(qk).GetAs<Quad>();
                            for (int i = 0; i < nTetrNodes; i++)
                            {
                                if (IsVaultSelected)
                                {
                                    break;
                                }
                                // The last edge wraps from node 3 back to node 0, which closes the
                                // quad outline.
                                if (i == nTetrNodes - 1)
                                {
                                    p1 = Camera.Project(Collections.Nodes.Get(quad.NodeKeys[i]).Point);
                                    p2 = Camera.Project(Collections.Nodes.Get(quad.NodeKeys[0]).Point);
                                }
                                else
                                {
                                    p1 = Camera.Project(Collections.Nodes.Get(quad.NodeKeys[i]).Point);
                                    p2 = Camera.Project(Collections.Nodes.Get(quad.NodeKeys[i + 1]).Point);
                                }
                                IsVaultSelected = ModelOperations.CheckIfLineIntersectRectangleSelection(p1, p2, xmin, xmax, ymin, ymax);
                            }
                            if (IsVaultSelected)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Starts true and is ANDed for each node. A single node outside the rectangle
                    // rejects the vault.
                    IsVaultSelected = true;
                    for (int i = 0; i < nTetrNodes; i++)
                    {
                        Vector3 tempProject = Camera.Project(temp[i]);
                        IsVaultSelected = IsVaultSelected
                            && (tempProject.X >= xmin
                            && tempProject.X <= xmax
                            && tempProject.Y >= ymin
                            && tempProject.Y <= ymax);
                    }
                }
                if (IsVaultSelected)
                {
                    IsSelected = true;
                    Vaults.Add(sv);
                }
            }
            return IsSelected;
        }

        /// <summary>
        /// Picks the vault nearest along the ray among the visible vaults that the ray hits. It
        /// returns false at once when the vault layer is hidden. A true result with domVault still
        /// null is possible: the nearest key may be 0, or no hit may have reported a distance.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out SpecchioVault domVault, out float? Distance)
        {
            bool IsSelected = false;
            domVault = null;
            Distance = null;
            if (!ModelDrawer.SpecchioVaultSettings.IsVisible) return IsSelected;

            // Ray is a struct passed by value, so only the local copy is normalized. That lets hit
            // distances from different vaults be compared on one scale.
            Ray.Direction.Normalize();
            float? DistanceMin = null;
            float? tempDistance = null;

            int KeytempMin = 0;
            foreach (SpecchioVault vault in Collections.SpecchioVaults.Collection.Values)
            {
                bool IsVisible = SpecchioVaultOperations.IsVisible(Collections, _camera, vault);
                if (!IsVisible) continue;
                bool intersects = SpecchioVaultOperations.IsRayIntersect(Collections, vault, Ray, out tempDistance);
                if (intersects)
                {
                    IsSelected = true;
                    // A hit is kept only if it is strictly closer than the current minimum. A null
                    // distance compares false and is skipped once a minimum exists.
                    if (DistanceMin.HasValue && !(tempDistance < DistanceMin)) continue;
                    DistanceMin = tempDistance;
                    KeytempMin = vault.Key;
                }
            }

            if (IsSelected)
            {
                if (DistanceMin.HasValue)
                {
                    // Key 0 is treated as "no vault", so a vault stored under key 0 is never
                    // returned.
                    if (KeytempMin > 0)
                    {
                        domVault = Collections.SpecchioVaults.Get(KeytempMin).GetAs<SpecchioVault>();
                        Distance = DistanceMin;
                    }
                }
            }
            return IsSelected;
        }

        /// <summary>
        /// Convenience overload that takes the view direction from the camera.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera camera, SpecchioVault GV)
        {
            return IsVisible(Collections, camera.ViewDirection, GV);
        }

        /// <summary>
        /// A vault is visible only if the global vault layer and its own Visible flag are both on.
        /// In any non-3D view it is also hidden when more than one of its four nodes lies outside
        /// the band between the bottom and top drawing planes. For example, two nodes outside hides
        /// it and one node outside keeps it. In 3D views only the two flags apply.
        /// </summary>
        public static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, SpecchioVault GV)
        {
            bool IsVisible = ModelDrawer.SpecchioVaultSettings.IsVisible && GV.Visible;
            if (IsVisible)
            {
                // The XZ branch and the general 2D branch below run the same test.
                if (ViewDirection == ViewDirectionEnum.XZ)
                {
                    bool assi = true;
                    int numTotAssiVisibli = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GV.NodeKeys[i]].Point, false, false))
                        {
                            assi = assi && true;
                        }
                        else
                        {
                            assi = assi && false;
                            // Counts nodes outside the drawing-plane band, despite the variable
                            // name.
                            numTotAssiVisibli++;
                        }
                    }
                    if (!assi && numTotAssiVisibli > 1)
                    {
                        IsVisible = false;
                    }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool assi = true;
                    int numTotAssiVisibli = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[GV.NodeKeys[i]].Point, false, false))
                        {
                            assi = assi && true;
                        }
                        else
                        {
                            assi = assi && false;
                            numTotAssiVisibli++;
                        }
                    }
                    if (!assi && numTotAssiVisibli > 1)
                    {
                        IsVisible = false;
                    }
                }
            }
            return IsVisible;
        }

        /// <summary>
        /// Copies the mesher's minimum quad counts onto the vault as its starting values.
        /// </summary>
        internal static void SetDefaultValues(SpecchioVault gv)
        {
            gv.QuadNumMin2 = ModelManagement.Mesher.VaultMesher.QuadNumMin2;
            gv.QuadNumMin1 = ModelManagement.Mesher.VaultMesher.QuadNumMin1;
        }

        /// <summary>
        /// Plan drawing. The cross product of the first two edges tells which way the four nodes
        /// wind when seen from +Z. A clockwise set is reversed, so the patch and both lunettes are
        /// always built with the same winding. In either case the lunettes sit on edges 0–1 and
        /// 2–3, and their local frames run in the matching direction.
        /// </summary>
        public static void DrawViewXY(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, SpecchioVault vault, Color myColor)
        {
            Vector3[] temp = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                temp[i] = Collections.Nodes.Collection[vault.NodeKeys[i]].Point;
            }

            Vector3 normalvett = Vector3.Cross(temp[1] - temp[0], temp[2] - temp[1]);
            if (normalvett.Z > 0)
            {
                Patch.Draw(ref temp, myColor, 1, true);
                DrawLunetteSpecchioVault(ref _dev, ref _camera, ref temp, 0, 1);
                DrawLunetteSpecchioVault(ref _dev, ref _camera, ref temp, 2, 3);
            }
            else
            {
                Patch.Draw(temp[3], temp[2], temp[1], temp[0], myColor, 1);
                DrawLunetteSpecchioVault(ref _dev, ref _camera, ref temp, 1, 0);
                DrawLunetteSpecchioVault(ref _dev, ref _camera, ref temp, 3, 2);
            }
            temp = null;
            // Nodes are drawn last so they appear over the filled patch.
            NodeOperations.Draw(vault.NodeKeys);
        }

        /// <summary>
        /// Colour 3D drawing. Each quad is drawn twice, with the node order reversed, so front and
        /// back faces are both filled. Its four edges are then outlined in a loop that wraps from 3
        /// to 0. Triangular vertex elements get the same treatment with three nodes. BodyColor is
        /// scaled by Alpha, which scales all of its channels for translucency.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, SpecchioVault g, Color BodyColor, float Alpha, Color colorBorder, float ThicknessBorder)
        {
            BodyColor = BodyColor * Alpha;
            Color colorBorderQuad = Color.Gray;

            foreach (int qk in g.QuadKeys)
            {
                Quad q = Collections.Quads.Collection[qk];
                // With extrusion on, DrawPatch offsets this face by +half thickness along the node
                // normals and the reversed call by −half thickness, giving the two sides of the
                // slab.
                DrawPatch(ref _dev, ref _camera, ref Collections, q, BodyColor, 0, 1, 2, 3);//Fronte
                DrawPatch(ref _dev, ref _camera, ref Collections, q, BodyColor, 3, 2, 1, 0);//Retro
                for (int i = 0; i < 4; i++)
                {
                    int ii = i + 1 == 4 ? 0 : i + 1;
                    q.DrawPatch(colorBorderQuad, colorBorder, i, ii, false, 0, false, ThicknessBorder);
                }
            }
            foreach (int vk in g.VertexKeys)
            {
                Objects.Vertex v = Collections.Vertices.Collection[vk].GetAs<Objects.Vertex>();
                VertexOperations.DrawPatch(v, BodyColor, colorBorder, ThicknessBorder, 0, 1, 2, true);//Fronte
                VertexOperations.DrawPatch(v, BodyColor, colorBorder, ThicknessBorder, 2, 1, 0, true);//Retro
                for (int i = 0; i < 3; i++)
                {
                    int ii = i + 1 == 3 ? 0 : i + 1;
                    VertexOperations.DrawPatch(v, colorBorderQuad, colorBorder, ThicknessBorder, i, ii);
                }
            }
            NodeOperations.Draw(g.NodeKeys);
        }

        /// <summary>
        /// Textured 3D drawing. Both faces use the texture through GetPatchVertices, which always
        /// extrudes regardless of the global extrusion setting. The four side faces between the two
        /// surfaces are filled gray through the two-node DrawPatch.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, SpecchioVault GV, Texture2D texture, float scaleFactor)
        {
            foreach (int qk in GV.QuadKeys)
            {
                Quad q = Collections.Quads.Collection[qk];
                DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 0, 1, 2, 3);//Fronte
                DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 3, 2, 1, 0);//Retro
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 0, 1);
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 1, 2);
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 2, 3);
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 3, 0);
            }
            NodeOperations.Draw(GV.NodeKeys);
        }

        private static void DrawLunetteSpecchioVault(ref GraphicsDevice _dev, ref Camera _camera, ref Vector3[] vectemp, int NodeKeyI, int NodeKeyJ)
        {
            float DimJ = (vectemp[NodeKeyJ] - vectemp[NodeKeyI]).Length();
            int nu = 100;
            float Deltax = DimJ / nu;
            Vector3 Coefficienti = Operations.GetParabolaEquation(0, 0.1f * DimJ, 0, 0, 0.5f * DimJ, DimJ);
            Vector3[] pointTop = new Vector3[nu + 1];
            Vector3[] pointBottom = new Vector3[nu + 1];
            for (int i = 0; i <= nu; i++)
            {
                float x = i * Deltax;
                float y = Coefficienti.X * (float)Math.Pow(x, 2) + Coefficienti.Y * x + Coefficienti.Z;
                // The local z of 0.1 lifts the band slightly off the vault plane.
                Vector3 p = new Vector3(x, y, 0.1f);
                pointTop[i] = Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], p, 0);
                p = new Vector3(x, 0, 0.1f);
                pointBottom[i] = Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], p, 0);
            }
            Polyline.Draw(ref pointTop, false, Color.Black, false);
            for (int i = 0; i < nu; i++)
            {
                Patch.Draw(pointBottom[i], pointBottom[i + 1], pointTop[i + 1], pointTop[i], Color.Goldenrod, 1.0f);
            }
            pointTop = null;
            pointBottom = null;
        }

        /// <summary>
        /// Builds the side face between two nodes of a quad. Each node contributes one point at
        /// −half thickness and one at +half thickness along its normal. With thickness 0.4 at both
        /// nodes, the face spans from −0.2 to +0.2 about the mid-surface.
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2)
        {
            Vector3[] temp = new Vector3[4];
            temp[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]);
            temp[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]);
            temp[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], 0.5f * q.Thickness[NodeKey2]);
            temp[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], 0.5f * q.Thickness[NodeKey1]);
            Patch.Draw(ref temp, myColor, 1, true);
            temp = null;
        }

        /// <summary>
        /// Same side-face construction as the two-node DrawPatch, but filled with a texture instead
        /// of a colour.
        /// </summary>
        private static void DrawSpecchioVaultPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            Vector3[] temp = new Vector3[4];
            temp[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]);
            temp[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]);
            temp[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], 0.5f * q.Thickness[NodeKey2]);
            temp[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], 0.5f * q.Thickness[NodeKey1]);
            Patch.Draw(ref temp, texture, scaleFactor);
            temp = null;
        }

        /// <summary>
        /// The sign of the offset comes from the node order. An order that ends on a lower index
        /// than it starts on, such as 3,2,1,0, gives −1 and places the face on the negative side of
        /// the normal. When the model is not drawn extruded, the offset is zero and the face lies
        /// on the mid-surface.
        /// </summary>
        internal static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            float NormalColumn = 1;
            if (NodeKey1 > NodeKey4)
            {
                NormalColumn = -1;
            }
            if (!ModelDrawer.IsExtruded)
            {
                NormalColumn = 0;
            }
            Vector3[] temp = new Vector3[4];
            temp[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], NormalColumn * 0.5f * q.Thickness[NodeKey1]);
            temp[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], NormalColumn * 0.5f * q.Thickness[NodeKey2]);
            temp[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point + Vector3.Multiply(q.Normal[NodeKey3], NormalColumn * 0.5f * q.Thickness[NodeKey3]);
            temp[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point + Vector3.Multiply(q.Normal[NodeKey4], NormalColumn * 0.5f * q.Thickness[NodeKey4]);
            Patch.Draw(ref temp, myColor, 1, true);
            temp = null;
        }

        /// <summary>
        /// Same offset rule as the four-node colour DrawPatch, except that extrusion is controlled
        /// by the extruded argument instead of the global drawing setting. The returned array is
        /// freshly allocated on each call.
        /// </summary>
        internal static Vector3[] GetPatchVertices(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool extruded = true)
        {
            Vector3[] temp = new Vector3[4];
            temp[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
            temp[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
            temp[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point;
            temp[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point;
            if (extruded)
            {
                float NormalColumn = 1;
                if (NodeKey1 > NodeKey4)
                {
                    NormalColumn = -1;
                }
                temp[0] += Vector3.Multiply(q.Normal[NodeKey1], NormalColumn * 0.5f * q.Thickness[NodeKey1]);
                temp[1] += Vector3.Multiply(q.Normal[NodeKey2], NormalColumn * 0.5f * q.Thickness[NodeKey2]);
                temp[2] += Vector3.Multiply(q.Normal[NodeKey3], NormalColumn * 0.5f * q.Thickness[NodeKey3]);
                temp[3] += Vector3.Multiply(q.Normal[NodeKey4], NormalColumn * 0.5f * q.Thickness[NodeKey4]);
            }
            return temp;
        }

        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] temp = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            Patch.Draw(ref temp, texture, scaleFactor);
            temp = null;
        }

        /// <summary>
        /// Two-stage test. First, a cheap axis-aligned box around the nodes rejects rays that miss
        /// entirely. Then the quads are tried in QuadKeys order, and the first one that reports a
        /// hit sets the distance. Vertex elements are tried only if no quad was hit. Returns true
        /// only when a distance was obtained.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, SpecchioVault cv, Ray ray, out float? Distance)
        {
            bool intersects = false;
            Distance = null;
            float? DistanceTemp = null;

            //Step1, Set a First Level Bounding box
            /*Calcolo Bounding box della parete per vedere se relativa all'elemento è stato selezionata*/

            int totN = cv.NodeKeys.Length;

            // NodeKeys must not be empty, because the box is seeded from the first node.
            Vector3 MinBounding = Collections.Nodes.Get(cv.NodeKeys[0]).GetAs<Node>().Point;
            Vector3 MaxBounding = MinBounding;
            for (int i = 1; i < totN; i++)
            {
                MinBounding = Vector3.Min(MinBounding, Collections.Nodes.Get(cv.NodeKeys[i]).GetAs<Node>().Point);
                MaxBounding = Vector3.Max(MaxBounding, Collections.Nodes.Get(cv.NodeKeys[i]).GetAs<Node>().Point);
            }

            //Aggiusto boundingbox
            MaxBounding.Z += (cv.Freccia + cv.ThicknessKey + cv.PiedrittiH) * 10;
            // The box is grown by ThicknessBase on each side in X and Y, and upward in Z by ten
            // times the sum of Freccia, ThicknessKey and PiedrittiH. The node box alone would miss
            // parts of the vault drawn outside the node positions.
            MaxBounding.X += cv.ThicknessBase;
            MaxBounding.Y += cv.ThicknessBase;
            MinBounding.X -= cv.ThicknessBase;
            MinBounding.Y -= cv.ThicknessBase;

            //definisco Bounding Box
            BoundingBox boundingGV = new BoundingBox(MinBounding, MaxBounding);
            // XNA's BoundingBox.Intersects(Ray) returns null when the ray misses the box.
            if (boundingGV.Intersects(ray) != null)
            {
                //Step2
                foreach (int qp in cv.QuadKeys)
                {
                    if (Collections.Quads.Collection[qp].IsRayIntersect(ray, out DistanceTemp))
                    {
                        Matematics.Operations.CheckDistance(ref Distance, DistanceTemp);
                        break;
                    }
                }
                if (Distance != null)
                {
                    intersects = true;
                }
                else
                {
                    foreach (int key in cv.VertexKeys)
                    {
                        Objects.Vertex vert = Collections.Vertices.Collection[key];
                        if (VertexOperations.IsRayIntersected(ref Collections, vert, ray, out DistanceTemp))
                        {
                            Matematics.Operations.CheckDistance(ref Distance, DistanceTemp);
                            break;
                        }
                    }
                    if (Distance != null)
                    {
                        intersects = true;
                    }
                }
            }
            return intersects;
        }

        /// <summary>
        /// Does nothing if the vault is not in the model. Otherwise its meshed sub-elements are
        /// removed first and its nodes are put into the indirect selection. The vault itself is
        /// removed last.
        /// </summary>
        internal static void Delete(Collections collections, SpecchioVault _obj)
        {
            if (collections.SpecchioVaults.Collection.ContainsKey(_obj.Key))
            {
                //cancello i sottoelementi di geometria
                DeleteComputationalElements(collections, _obj);

                for (int i = 0; i < _obj.NodeKeys.Length; i++)
                {
                    Objects.Node node = collections.Nodes.Get(_obj.NodeKeys[i]).GetAs<Objects.Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                }
                collections.SpecchioVaults.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Removes every quad, vertex and line restraint that the vault references and empties the
        /// vault's key lists. Before each removal, the nodes of the sub-element are added to the
        /// indirect selection. Keys that are no longer in the model are skipped, so repeated calls
        /// are harmless for the model collections.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, SpecchioVault _obj)
        {
            for (int i = _obj.QuadKeys.Count - 1; i >= 0; i--)
            {
                int qk = _obj.QuadKeys[i];
                if (collections.Quads.Collection.ContainsKey(qk))
                {
                    foreach (int v in collections.Quads.Get(qk).GetAs<Objects.Quad>().NodeKeys)
                    {
                        Objects.Node node = collections.Nodes.Get(v).GetAs<Objects.Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                    collections.Quads.RemoveByKey(qk);
                }
            }
            _obj.QuadKeys.Clear();
            for (int i = _obj.VertexKeys.Count - 1; i >= 0; i--)
            {
                int vk = _obj.VertexKeys[i];
                if (collections.Vertices.Collection.ContainsKey(vk))
                {
                    foreach (int v in collections.Vertices.Get(vk).GetAs<Objects.Vertex>().NodeKeys)
                    {
                        Objects.Node node = collections.Nodes.Get(v).GetAs<Objects.Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                    collections.Vertices.RemoveByKey(vk);
                }
            }
            _obj.VertexKeys.Clear();
            foreach (int glrk in _obj.GeometryLineRestraintKeys)
            {
                if (collections.GeometryLineRestraints.Collection.ContainsKey(glrk))
                {
                    GeometryLineRestraint glr = collections.GeometryLineRestraints.Get(glrk).GetAs<GeometryLineRestraint>();
                    for (int i = glr.RestraintKeys.Count - 1; i >= 0; i--)
                    {
                        int k = glr.RestraintKeys.ElementAt(i);
                        if (collections.Restraints.Collection.ContainsKey(k))
                        {
                            // Every restraint still present under the line restraint is deleted
                            // before the line restraint itself is removed.
                            collections.Restraints.Get(k).GetAs<Restraint>().Delete();
                        }
                    }
                    foreach (int v in glr.NodeKeys)
                    {
                        Objects.Node node = collections.Nodes.Get(v).GetAs<Objects.Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                    collections.GeometryLineRestraints.RemoveByKey(glrk);
                }
            }
            _obj.GeometryLineRestraintKeys.Clear();
        }

        /// <summary>
        /// A template with no vaults in the model is reported unused, even for load templates whose
        /// check does not involve the vault.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, Collections collections)
        {
            // The template is in use if any vault uses it. For area and vault loads, the answer
            // depends only on the load elements and not on the vault.
            return collections.SpecchioVaults.Collection.Values.AsParallel().Cast<SpecchioVault>().Where(q => CatchIfTemplateIsUsed(collections, t, q)).Count() > 0;
        }

        /// <summary> 
        /// Controlla se il template è utilizzato da qualche oggetto geometrico
        /// </summary>
        /// <param name="coll">Collezione totale in cui vengono contenuti gli oggetti</param>
        /// <param name="t">Template da controllare</param>
        /// <param name="a">Oggetto geometrico da cui si estraggono l'elemento da confrontare con il template </param>
        /// <returns>Se il template è utilizzato ritorna true, altrimenti false</returns>
        private static bool CatchIfTemplateIsUsed(Collections coll, Objects.Template.TemplateBase t, Objects.SpecchioVault a)
        {
            // Material templates match when the vault uses them either as its main material or as
            // its vault material. Any purpose type not listed returns false.
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial: { return a.MaterialKey == t.Key || a.MaterialVaultKey == t.Key; }
                case PurposeTypeEnum.AreaLoad: { return coll.LoadElements.CatchIfTemplateIsUsed(t); }
                case PurposeTypeEnum.VaultLoad: { return coll.LoadElements.CatchIfTemplateIsUsed(t); }
                default: { return false; }
            }
        }

        /// <summary>
        /// Copies each directly selected vault, shifted by dx. A copy starts unselected and
        /// unnamed, and its quad, vertex and restraint lists are empty. It is marked as
        /// geometry-modified and its reference origin is moved by dx. Its node keys are replaced by
        /// the keys TranslateNode returns for the shifted nodes. Copying stops at the first
        /// duplicate found by AddInCollection, and that case is reported by returning true.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool AlreadyIn = false;
            Objects.Node node;
            int i1;
            foreach (SpecchioVault t1 in ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection.Values)
            {
                SpecchioVault t2 = t1.Clone<SpecchioVault>();
                t2.Selected = false;
                t2.Name = null;
                t2.Selected = false;
                t2.QuadKeys.Clear();
                t2.VertexKeys.Clear();
                t2.GeometryLineRestraintKeys.Clear();
                t2.IsGeometryModified = true;
                t2.ReferenceSystem.Origin = t2.ReferenceSystem.Origin + dx;
                i1 = -1;
                foreach (int nk1 in t1.NodeKeys)
                {
                    i1++;
                    node = collections.Nodes.Get(nk1).GetAs<Objects.Node>();
                    // The key comes from the node that TranslateNode returns, so the copy refers
                    // to the translated node and not to the original one.
                    node = NodeOperations.TranslateNode(ref collections, node, dx);
                    t2.NodeKeys[i1] = node.Key;
                }
                AlreadyIn = SpecchioVaultOperations.AddInCollection(ref collections, t2);
                if (AlreadyIn)
                {
                    break;
                }
            }
            return AlreadyIn;
        }
    }
}
