using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Others;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Provides operations for managing openings within the model, including creation, deletion, visibility checks, and interactions with other geometry elements.
    /// </summary>
    /// <remarks>This static class contains methods for handling the lifecycle of openings, such as adding and
    /// deleting from collections, determining visibility based on various criteria, and managing interactions with
    /// geometry panels and drums. It also includes functionality for drawing openings in both 2D and 3D views, as well as
    /// calculating intersections and snapping behaviors.</remarks>
    public static class OpeningOperations
    {
        /// <summary>
        /// Removes the opening and unlinks it from its parent panel or drum. An opening whose key
        /// is not in the collection is ignored.
        /// </summary>
        internal static void Delete(Collections collections, Opening _obj, Objects.Object.UndoElement undoEl = null)
        {
            if (collections.Openings.Collection.ContainsKey(_obj.Key))
            {
                switch (_obj.ParentTypeElement)
                {
                    case ElementTypeEnum.GeometryPanel:
                        {
                            GeometryPanel geopanel = collections.GeometryPanels.Get(_obj.ParentKey).GetAs<GeometryPanel>();
                            // The parent is cloned into the undo element before it is changed, and
                            // only once per undo element, so undo restores the state before the
                            // first change.
                            if ((!(undoEl is null)) && (!Objects.Object.UndoElement.ChildrenContainElement(undoEl.Children, geopanel.Key, geopanel.TypeElem)))
                                undoEl.Children.Add(geopanel.Clone());
                            // The key is unlinked from the parent before the opening is removed,
                            // and the parent is flagged so its geometry is rebuilt without the
                            // hole.
                            geopanel.OpeningKeys.Remove(_obj.Key);
                            collections.Openings.RemoveByKey(_obj.Key);
                            geopanel.IsGeometryModified = true;
                            break;
                        }

                    case ElementTypeEnum.Drum:
                        {
                            Drum drum = collections.Drums.Get(_obj.ParentKey).GetAs<Drum>();
                            if ((!(undoEl is null)) && (!Objects.Object.UndoElement.ChildrenContainElement(undoEl.Children, drum.Key, drum.TypeElem)))
                                undoEl.Children.Add(drum.Clone());
                            drum.OpeningKeys.Remove(_obj.Key);
                            collections.Openings.RemoveByKey(_obj.Key);
                            drum.IsGeometryModified = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Adds an opening to the collections, handling any conflicts and updating related geometry elements.
        /// </summary>
        /// <param name="collections">The collections containing openings and geometry elements to which the opening will be added.</param>
        /// <param name="op">The opening to add, containing its properties and parent element information.</param>
        /// <returns>True if a conflict is detected and the opening is not added; otherwise, false.</returns>
        public static bool AddInCollection(Collections collections, Opening op)
        {
            // CatchSame currently always returns false, so this branch never runs and the opening
            // is always inserted.
            if (CatchSame(ref collections, op))
            {
                JobDialogs.Show(() => MessageBoxWindow.Show("Opening is coincident with another existing Opening!",
                                                     Software.NameHiStrA,
                                                     System.Windows.MessageBoxButton.OK,
                                                     System.Windows.MessageBoxImage.Hand,
                                                     System.Windows.MessageBoxResult.OK,
                                                     0, 0));
                // On a conflict the indirectly selected elements are deleted, and true tells the
                // caller the opening was rejected.
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }
            collections.Openings.Insert(op);

            //** Aggiornamento Collection Indirectly Selected --> serve solo per le undo --> facciamo così perchè corrisponde a quello che fa nella inserzione fatta dall'utente
            int indKeySel = ModelSelector.CollectionsIndirectSelected.Openings.newKey;
            ModelSelector.CollectionsIndirectSelected.Openings.Collection.TryAdd(indKeySel, op);
            //** Aggiornamento Collection Indirectly Selected

            if (op.ParentTypeElement == ElementTypeEnum.GeometryPanel)
            {
                GeometryPanel gp = collections.GeometryPanels.Collection[op.ParentKey].GetAs<GeometryPanel>();
                gp.OpeningKeys.Add(op.Key);
                gp.IsGeometryModified = true;
                op.IsGeometryModified = true;
                // The opening takes the panel's reference system so its Alfa and Z values are read
                // in panel-local coordinates.
                op.ReferenceSystem.Set(gp.ReferenceSystem);
            }
            else if (op.ParentTypeElement == ElementTypeEnum.Drum)
            {
                Drum dr = collections.Drums.Get(op.ParentKey).GetAs<Drum>();
                dr.OpeningKeys.Add(op.Key);
                dr.IsGeometryModified = true;
                op.IsGeometryModified = true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether the specified opening coincides with another existing opening.
        /// </summary>
        /// <param name="Collections"> The collections of geometry elements to check against. </param>
        /// <param name="op"> The opening to check for duplicates. </param>
        /// <returns>
        /// Always false: no coincident opening is reported.
        /// </returns>
        public static bool CatchSame(ref ModelLibrary.Collections Collections, Opening op)
        {
            int nc = Collections.Openings.Count;

            return false;
        }


        /// <summary>
        /// Determines whether the specified opening is visible in the given model collections with respect to the camera's view direction.
        /// </summary>
        /// <param name="Collections"> The collections of geometry elements to check against.</param>
        /// <param name="Camera"> The camera used to determine the view direction.</param>
        /// <param name="op"> The opening to check for visibility.</param>
        /// <returns> True if the opening is visible; otherwise, false.</returns>
        public static bool IsVisible(ModelLibrary.Collections Collections, Camera Camera, Opening op)
        {
            return IsVisible(Collections, Camera.ViewDirection, op);
        }
        /// <summary>
        /// Determines whether the specified opening is visible in the given model collections with respect to the camera's view direction.
        /// </summary>
        /// <param name="Collections"> The collections of geometry elements to check against.</param>
        /// <param name="ViewDirection"> The direction of the view, used to determine visibility.</param>
        /// <param name="op"> The opening to check for visibility.</param>
        /// <returns> True if the opening is visible; otherwise, false.</returns>
        public static bool IsVisible(ModelLibrary.Collections Collections, ViewDirectionEnum ViewDirection, Opening op)
        {
            bool iss = ModelDrawer.OpeningSettings.IsVisible && op.Visible;
            if (iss)
            {
                // A drum parent is checked only when it exists. A missing drum leaves the opening
                // visible on its own flags.
                if ((op.ParentTypeElement == ElementTypeEnum.Drum) && Collections.Drums.Collection.ContainsKey(op.ParentKey))
                {
                    Drum dr = Collections.Drums.Get(op.ParentKey).GetAs<Drum>();
                    iss = DrumOperations.IsVisible(Collections, ViewDirection, dr);
                }
                else if (op.ParentTypeElement == ElementTypeEnum.GeometryPanel)
                {
                    GeometryPanel gp = Collections.GeometryPanels.Get(op.ParentKey).GetAs<GeometryPanel>();
                    iss = GeometryPanelOperations.IsVisible(Collections, ViewDirection, gp);
                }
            }
            return iss;
        }


        /// <summary>
        /// Copies every directly selected opening, shifted by dx. The copies stay attached to the
        /// same parents.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool conflict = false;
            foreach (Opening o in ModelSelector.CollectionsDirectSelected.Openings.Collection.Values)
            {
                Opening op = o.Clone<Opening>();
                op.Selected = false;
                op.IsGeometryModified = true;
                // The name is cleared so the copy does not reuse the source name.
                op.Name = null;
                op.ReferenceSystem.Origin = op.ReferenceSystem.Origin + dx;
                conflict = AddInCollection(collections, op);
                // The first rejected copy stops the loop. Copies already inserted stay in the
                // model.
                if (conflict)
                    break;
            }
            return conflict;
        }

        /// <summary>
        /// Draws the opening within the specified 3D view, applying the given color and border settings.
        /// </summary>
        /// <param name="op">The opening to be drawn.</param>
        /// <param name="colorBody">The color used for the body of the opening.</param>
        /// <param name="colorBorder">The color used for the border of the opening.</param>
        /// <param name="ThicknessBorder">The thickness of the border.</param>
        /// <param name="Alpha">The transparency level of the body color.</param>
        public static void DrawInView3D(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, Opening op, Microsoft.Xna.Framework.Color colorBody, Microsoft.Xna.Framework.Color colorBorder, float ThicknessBorder, float Alpha)
        {
            colorBody *= Alpha; // Apply the alpha to the color
            switch (op.ParentTypeElement)
            {
                case ElementTypeEnum.GeometryPanel:
                    {
                        GeometryPanel gp = Collections.GeometryPanels.Get(op.ParentKey).GetAs<GeometryPanel>();
                        // Both faces of the panel opening are drawn. Reversing the vertex order
                        // flips the winding, so each face is visible from its own side.
                        DrawPatch(ref _dev, ref _camera, ref Collections, op, gp, colorBody, colorBorder, ThicknessBorder, 0, 1, 2, 3);
                        DrawPatch(ref _dev, ref _camera, ref Collections, op, gp, colorBody, colorBorder, ThicknessBorder, 3, 2, 1, 0);
                        break;
                    }
                case ElementTypeEnum.Drum:
                    {
                        Drum dr = Collections.Drums.Get(op.ParentKey).GetAs<Drum>();
                        // The drum opening is drawn with 6 angular and 6 longitudinal divisions.
                        // The drum alpha is passed separately from colorBody, which was already
                        // scaled.
                        DrumDraw.DrawOpening(ref _dev, ref _camera, Collections.Nodes.Get(dr.NodeKeys[0]).GetAs<Node>().Point, Collections.Nodes.Get(dr.NodeKeys[1]).GetAs<Node>().Point, dr.ReferenceSystem.e1, dr.ReferenceSystem.e2, dr.ReferenceSystem.e3, dr.ReferenceSystem.Origin, dr.Ray1, dr.Ray2, //Origin, R1, R2,
                                             dr.ThicknessLaw, dr.ThicknessBottom, dr.ThicknessMidle, dr.ThicknessTop,
                                             op.Alfa1, op.Alfa2, op.Zbottom, op.Ztop, // Quarter Properties
                                             colorBody, ModelDrawer.DrumSettings.Alpha, colorBorder, ThicknessBorder, 6, 6);
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws the opening within the specified XY view, applying the given color and border settings.
        /// </summary>
        /// <param name="op">The opening to be drawn.</param>
        /// <param name="colorBody">The color used for the body of the opening.</param>
        /// <param name="colorBorder">The color used for the border of the opening.</param>
        /// <param name="ThicknessBorder">The thickness of the border.</param>
        /// <param name="Alpha">The transparency level of the body color.</param>
        public static void DrawInViewXY(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, Opening op, Microsoft.Xna.Framework.Color colorBody, Microsoft.Xna.Framework.Color colorBorder, float ThicknessBorder, float Alpha)
        {
            colorBody *= Alpha; // Apply the alpha to the color
            // Plan view always draws the border in black, whatever colorBorder was passed in.
            colorBorder = Microsoft.Xna.Framework.Color.Black;

            switch (op.ParentTypeElement)
            {
                case ElementTypeEnum.GeometryPanel:
                    {
                        GeometryPanel gp = Collections.GeometryPanels.Get(op.ParentKey).GetAs<GeometryPanel>();
                        DrawPatchXY(ref _dev, ref _camera, ref Collections, op, gp, colorBody, colorBorder, ThicknessBorder);
                        break;
                    }
                case ElementTypeEnum.Drum:
                    {
                        Drum dr = Collections.Drums.Get(op.ParentKey).GetAs<Drum>();
                        DrumDraw.DrawOpening(ref _dev, ref _camera, Collections.Nodes.Get(dr.NodeKeys[0]).GetAs<Node>().Point, Collections.Nodes.Get(dr.NodeKeys[1]).GetAs<Node>().Point, dr.ReferenceSystem.e1, dr.ReferenceSystem.e2, dr.ReferenceSystem.e3, dr.ReferenceSystem.Origin, dr.Ray1, dr.Ray2, //Origin, R1, R2,
                                             dr.ThicknessLaw, dr.ThicknessBottom, dr.ThicknessMidle, dr.ThicknessTop,
                                             op.Alfa1, op.Alfa2, op.Zbottom, op.Ztop, // Quarter Properties
                                             colorBody, ModelDrawer.DrumSettings.Alpha, colorBorder, ThicknessBorder, 6, 6);
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws the opening within the specified GeometryPanel.
        /// </summary>
        /// <param name="gp"> The GeometryPanel in which the opening is drawn.</param>
        /// <param name="Du1"> Displacement vector for the first point.</param>
        /// <param name="Du2"> Displacement vector for the second point.</param>
        /// <param name="colorPatch"> The color used for the body of the opening.</param>
        /// <param name="colorBorder"> The color used for the border of the opening.</param>
        /// <param name="ThicknessBorder"> The thickness of the border.</param>
        /// <param name="NodeKey1"> The index of the first node defining the opening.</param>
        /// <param name="NodeKey2"> The index of the second node defining the opening.</param>
        private static void DrawPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Opening op, GeometryPanel gp, Vector3 Du1, Vector3 Du2, Color colorPatch, Color colorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2)
        {
            Vector3[] Points = new Vector3[4];
            Points[0] = Collections.Nodes.Collection[gp.NodeKeys[NodeKey1]].Point + Du1 + Vector3.Multiply(gp.Normal, -_dist * gp.Thickness);
            Points[1] = Collections.Nodes.Collection[gp.NodeKeys[NodeKey2]].Point + Du2 + Vector3.Multiply(gp.Normal, -_dist * gp.Thickness);
            Points[2] = Collections.Nodes.Collection[gp.NodeKeys[NodeKey2]].Point + Du2 + Vector3.Multiply(gp.Normal, _dist * gp.Thickness);
            Points[3] = Collections.Nodes.Collection[gp.NodeKeys[NodeKey1]].Point + Du1 + Vector3.Multiply(gp.Normal, _dist * gp.Thickness);

            Patch.Draw(
                ref Points,
                colorPatch,
                1.0f,
                true);

            Polyline.Draw(
                ref Points,
                true,
                colorBorder,
                false);

            Points = null;
        }

        private static void DrawPatchXY(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Opening op, GeometryPanel gp, Color colorPatch, Color colorBorder, float ThicknessBorder)
        {
            // A plan outline is drawn only for extruded panels. Otherwise nothing is drawn.
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                Vector3[] NodeLocalPoints = new Vector3[4];
                Vector3[] P = new Vector3[4];
                NodeLocalPoints[0] = new Vector3(op.Alfa1, op.Ztop, 0);
                NodeLocalPoints[1] = new Vector3(op.Alfa2, op.Ztop, 0);
                NodeLocalPoints[2] = new Vector3(op.Alfa2, op.Ztop, 0);
                NodeLocalPoints[3] = new Vector3(op.Alfa1, op.Ztop, 0);
                P[0] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[0]);
                P[1] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[1]);
                P[2] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[2]);
                P[3] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[3]);
                // The section plane is horizontal, one unit above node 4 of the panel. Example:
                // node Z = 3.0 gives a plane at Z = 4.0.
                Vector3 PP = Collections.Nodes.Get(gp.NodeKey4).GetAs<Node>().Point; //Calcolo del piano di sezione dalla quota dei primi nodi della GP
                PP.Z++;
                Vector4 sP = Operations.GetPlane(PP, Vector3.UnitZ);
                // Each top corner is pushed half the top thickness to one side of the mid-plane
                // and projected vertically onto the section plane. Corners 0 and 1 go to +normal,
                // corners 2 and 3 to -normal, so the quad spans the wall thickness.
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[0] + gp.Normal * gp.ThicknessTop / 2, Vector3.UnitZ), out P[0]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[1] + gp.Normal * gp.ThicknessTop / 2, Vector3.UnitZ), out P[1]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[2] - gp.Normal * gp.ThicknessTop / 2, Vector3.UnitZ), out P[2]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[3] - gp.Normal * gp.ThicknessTop / 2, Vector3.UnitZ), out P[3]);

                Patch.Draw(
                    ref P,
                    colorPatch,
                    1.0f,
                    true);
                Polyline.Draw(
                    ref P,
                    true,
                    colorBorder,
                    false);
                //APERTURA CHIUSA BASSO
                Polyline.Draw(
                    (P[0] + P[1]) / 2 + (gp.Normal * gp.ThicknessTop),
                    (P[2] + P[3]) / 2 - (gp.Normal * gp.ThicknessTop),
                    colorBorder,
                    0f,
                    false);

                NodeLocalPoints = null;
                P = null;
            }
        }


        private static void DrawPatch(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Opening op, GeometryPanel gp, Color colorPatch, Color colorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] NodeLocalPoints = new Vector3[4];
            Vector3[] P = new Vector3[4];
            NodeLocalPoints[0] = new Vector3(op.Alfa1, op.Zbottom, 0);
            NodeLocalPoints[1] = new Vector3(op.Alfa2, op.Zbottom, 0);
            NodeLocalPoints[2] = new Vector3(op.Alfa2, op.Ztop, 0);
            NodeLocalPoints[3] = new Vector3(op.Alfa1, op.Ztop, 0);
            // When extruded, the corners are taken in the alignment system and then projected
            // along the normal onto the plane of the panel face built with the same node order.
            // This makes the opening lie on that face.
            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                P[0] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey1]);
                P[1] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey2]);
                P[2] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey3]);
                P[3] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey4]);
                Vector3[] pp = GeometryPanelOperations.GetPatchVertices(ref Collections, gp, NodeKey1, NodeKey2, NodeKey3, NodeKey4, ModeOfUseEnum.NON_NURBS); //Calcolo del piano di sezione dei punti della geometry panel
                Vector4 sP = Operations.GetPlane(pp[0], pp[1], pp[2]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[0], gp.Normal), out P[0]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[1], gp.Normal), out P[1]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[2], gp.Normal), out P[2]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[3], gp.Normal), out P[3]);
                pp = null;
            }
            else
            {
                // When not extruded, the corners are mapped through the panel's own reference
                // system onto the mid-surface.
                P[0] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey1]);
                P[1] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey2]);
                P[2] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey3]);
                P[3] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey4]);
            }
            Patch.Draw(
                ref P,
                colorPatch,
                1.0f,
                true);
            Polyline.Draw(
                ref P,
                true,
                colorBorder,
                false);
            NodeLocalPoints = null;
            P = null;
        }




        /// <summary>
        /// Returns the same corner points that DrawPatch draws, so snapping matches the drawn shape
        /// exactly.
        /// </summary>
        private static Vector3[] GetPatchVertices(ref Collections Collections, Opening op, GeometryPanel gp, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] NodeLocalPoints = new Vector3[4];
            Vector3[] P = new Vector3[4];
            NodeLocalPoints[0] = new Vector3(op.Alfa1, op.Zbottom, 0);
            NodeLocalPoints[1] = new Vector3(op.Alfa2, op.Zbottom, 0);
            NodeLocalPoints[2] = new Vector3(op.Alfa2, op.Ztop, 0);
            NodeLocalPoints[3] = new Vector3(op.Alfa1, op.Ztop, 0);

            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
            {
                P[0] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey1]);
                P[1] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey2]);
                P[2] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey3]);
                P[3] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey4]);
                Vector3[] pp = GeometryPanelOperations.GetPatchVertices(ref Collections, gp, NodeKey1, NodeKey2, NodeKey3, NodeKey4, ModeOfUseEnum.NON_NURBS); //Calcolo del piano di sezione dei punti della geometry panel
                Vector4 sP = Operations.GetPlane(pp[0], pp[1], pp[2]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[0], gp.Normal), out P[0]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[1], gp.Normal), out P[1]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[2], gp.Normal), out P[2]);
                Operations.FindIntersectionRayAndPlane(sP, new Ray(P[3], gp.Normal), out P[3]);
                pp = null;
            }
            else
            {
                P[0] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey1]);
                P[1] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey2]);
                P[2] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey3]);
                P[3] = gp.ReferenceSystem.GetVector3InGlobalReferenceSystem(NodeLocalPoints[NodeKey4]);
            }
            NodeLocalPoints = null;
            return P;
        }



        /// <summary>
        /// Catches the nearest opening that intersects with a given ray in the model collections.
        /// </summary>
        /// <param name="Collections">The collections of geometry elements to check against.</param>
        /// <param name="_camera">The camera used for visibility checks.</param>
        /// <param name="Ray">The ray to check for intersections with openings.</param>
        /// <param name="opening">The found opening, if any.</param>
        /// <param name="Distance">The distance to the opening if found.</param>
        /// <returns>True if an opening was found; otherwise, false.</returns>
        public static bool CatchNearRayIntersected(ModelLibrary.Collections Collections, Camera _camera, Ray Ray, out Opening opening, out float? Distance)
        {
            bool found = false;
            opening = null;
            Distance = null;

            // Picking is gated on the geometry panel visibility setting, not the opening setting;
            // each opening is then also filtered by IsVisible.
            if (!ModelDrawer.GeometryPanelSettings.IsVisible)
            {
                return found;
            }
            // Ray is a struct passed by value, so normalising it affects only this local copy.
            // Distances from the hit tests are then measured in world units along the ray.
            Ray.Direction.Normalize();
            float? MinDistance = null;
            float? DistanceCurrent = null;

            int myKey = 0;
            int MaxThreads = 1; // Adjust this value based on the system's capabilities
            // With MaxDegreeOfParallelism = 1 the body runs on one thread at a time, which keeps
            // the unsynchronised updates of found, MinDistance, DistanceCurrent and myKey
            // consistent. Raising MaxThreads would let those writes race.
            Parallel.ForEach(Collections.Openings.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = MaxThreads },
            (_obj, loopState) =>
            {
                Opening op = _obj;
                if (IsVisible(Collections, _camera, op) && IsRayIntersect(Collections, op, Ray, out DistanceCurrent))
                {
                    found = true;
                    // Keep the nearest hit. The key is stored and the opening is looked up again
                    // after the loop.
                    if ((!MinDistance.HasValue) || (DistanceCurrent < MinDistance))
                    {
                        MinDistance = DistanceCurrent;
                        myKey = op.Key;
                    }
                }
            });
            if (found)
            {
                opening = Collections.Openings.Get(myKey).GetAs<Opening>();
                Distance = MinDistance;
            }

            return found;
        }

        private static bool IsRayIntersectInGeometryPanel(ModelLibrary.Collections Collections, Opening opening, Ray ray, out float? Distance)
        {
            bool output = false;
            Distance = null;
            float? DistanceCurrent = null;


            GeometryPanel gp = Collections.GeometryPanels.Get(opening.ParentKey).GetAs<GeometryPanel>();
            //preselezioniu del geometry panel:
            //metotodo partendo dal BS:
            int nodeCount = gp.NodeKeys.Length;
            // Builds an axis-aligned box from the panel nodes shifted by their DuNode offsets.
            // Nodes 1 and 2 use DuNode2 and the others use DuNode1.
            Vector3 d = Collections.Nodes.Get(gp.NodeKeys[0]).GetAs<Node>().Point + gp.DuNode1();
            Vector3 u = d;
            for (int co1 = 1; co1 < nodeCount; co1++)
            {
                d = Vector3.Min(d, Collections.Nodes.Get(gp.NodeKeys[co1]).GetAs<Node>().Point + ((co1 < 3) ? gp.DuNode2() : gp.DuNode1()));
                u = Vector3.Max(u, Collections.Nodes.Get(gp.NodeKeys[co1]).GetAs<Node>().Point + ((co1 < 3) ? gp.DuNode2() : gp.DuNode1()));
            }
            //Trovato Bounding Box da ingrandire da un fattore di sicurezza
            Vector3 Centro = gp.Normal;// Abbiamo rimosso la variabile Centro dalla geometry panel per risparmiare calcoli e memoria
            // The box is grown in X and Y only, by thickness + 1. Example: thickness 0.3 widens
            // each side by 1.3. Z is left tight.
            float CoeffAum = gp.Thickness + 1;
            d.X -= CoeffAum;
            d.Y -= CoeffAum;
            u.X += CoeffAum;
            u.Y += CoeffAum;
            // Cheap box rejection. The two face patches are tested only when the ray crosses the
            // enlarged box.
            BoundingBox k = new BoundingBox(d, u);
            if (k.Intersects(ray).HasValue)
            {
                // Both faces are tested: node order 0,1,2,3 offsets along +normal, and 3,2,1,0
                // along -normal. The smaller distance is kept.
                CheckIfPatchIsRayIntersectInGeometryPanel(ref Collections, opening, 0, 1, 2, 3, ref ray, Centro, CoeffAum, out DistanceCurrent);
                ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                CheckIfPatchIsRayIntersectInGeometryPanel(ref Collections, opening, 3, 2, 1, 0, ref ray, Centro, CoeffAum, out DistanceCurrent);
                ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                if (Distance != null)
                {
                    output = true;
                }
            }
            return output;
        }
        private static bool IsRayIntersectInDrum(ModelLibrary.Collections Collections, Opening opens, Ray ray, out float? Distance)
        {
            bool output = false;
            Distance = null;
            Drum drum = Collections.Drums.Get(opens.ParentKey).GetAs<Drum>();
            //preselezione della drum:
            //da test tra sfera di scelta e Draw, Bisogna usare una bounding box per il pc instead che la bounding sphere per la sfera di intersezione.
            Node n1 = Collections.Nodes.Get(drum.NodeKeys[0]).GetAs<Node>();
            Node n2 = Collections.Nodes.Get(drum.NodeKeys[1]).GetAs<Node>();
            // A bounding sphere of the opening rejects most rays before the exact intersection
            // against the drum surface.
            BoundingSphere BoundSphereOpenCYL = DrumDraw.GetBoundingSphereForSelectionOpeningInDrum(n1.Point, n2.Point, drum.ReferenceSystem.e1, drum.ReferenceSystem.e2, drum.ReferenceSystem.e3, drum.ReferenceSystem.Origin, drum.Ray1, drum.Ray2, drum.ThicknessLaw, drum.ThicknessBottom, drum.ThicknessMidle, drum.ThicknessTop, opens.Alfa1, opens.Alfa2, opens.Zbottom, opens.Ztop);
            if (BoundSphereOpenCYL.Intersects(ray).HasValue)
            {
                output = DrumDraw.RayIntersectOpening(ray, Collections.Nodes.Get(drum.NodeKeys[0]).GetAs<Node>().Point, Collections.Nodes.Get(drum.NodeKeys[1]).GetAs<Node>().Point, drum.ReferenceSystem.e1, drum.ReferenceSystem.e2, drum.ReferenceSystem.e3, drum.ReferenceSystem.Origin, drum.Ray1, drum.Ray2, drum.ThicknessLaw, drum.ThicknessBottom, drum.ThicknessMidle, drum.ThicknessTop, opens.Alfa1, opens.Alfa2, opens.Zbottom, opens.Ztop, ref Distance, 6, 6);
            }
            return output;
        }
        private static bool IsRayIntersect(ModelLibrary.Collections Collections, Opening opening, Ray ray, out float? Distance)
        {
            switch (opening.ParentTypeElement)
            {
                case ElementTypeEnum.GeometryPanel:
                    return IsRayIntersectInGeometryPanel(Collections, opening, ray, out Distance);
                case ElementTypeEnum.Drum:
                    return IsRayIntersectInDrum(Collections, opening, ray, out Distance);
                default:
                    Distance = null;
                    return false;
            }
        }

        private static void CheckIfPatchIsRayIntersectInGeometryPanel(ref Collections Collections, Opening op, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, ref Ray ray, Vector3 Normal, float Thickness, out float? Distance)
        {
            Distance = null;
            float CoeffNrx1 = 1;
            // A reversed node order (first index greater than last) marks the back face, so the
            // offset along the normal flips sign.
            if (NodeKey1 > NodeKey4)
            {
                CoeffNrx1 = -1;
            }
            GeometryPanel gp = Collections.GeometryPanels.Get(op.ParentKey).GetAs<GeometryPanel>();
            Vector3[] NodeLocalPoints = new Vector3[4];
            NodeLocalPoints[0] = new Vector3(op.Alfa1, op.Zbottom, 0);
            NodeLocalPoints[1] = new Vector3(op.Alfa2, op.Zbottom, 0);
            NodeLocalPoints[2] = new Vector3(op.Alfa2, op.Ztop, 0);
            NodeLocalPoints[3] = new Vector3(op.Alfa1, op.Ztop, 0);
            for (int co1 = 0; co1 < 4; co1++)
            {
                NodeLocalPoints[co1] = gp.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(NodeLocalPoints[co1]);
                if (ModelDrawer.GeometryPanelSettings.IsExtruded)
                {
                    // When extruded, the face sits at _dist (0.51) times the thickness from the
                    // mid-plane. Otherwise it sits at 0.02 times the thickness, close to the
                    // mid-plane.
                    NodeLocalPoints[co1] += Vector3.Multiply(Normal, CoeffNrx1 * _dist * Thickness);
                }
                else
                {
                    NodeLocalPoints[co1] += Vector3.Multiply(Normal, CoeffNrx1 * 0.02f * Thickness);
                }

            }
            PickingEngine.RayIntersectsPatch(ref ray, ref NodeLocalPoints[0], ref NodeLocalPoints[1], ref NodeLocalPoints[2], ref NodeLocalPoints[3], ref Distance);
            NodeLocalPoints = null;
        }

        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ModelLibrary.Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!ModelDrawer.OpeningSettings.IsVisible)
            {
                return false;
            }
            foreach (Opening op in collections.Openings.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, op, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    return true;
            }

            return false;
        }
        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ModelLibrary.Collections Collections, Objects.Opening op, Microsoft.Xna.Framework.Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(Collections, ViewDirection, op))
                return false;
            switch (op.ParentTypeElement)
            {
                case ElementTypeEnum.GeometryPanel:
                    {
                        GeometryPanel gp = Collections.GeometryPanels.Get(op.ParentKey).GetAs<GeometryPanel>();

                        // CALCOLO SU 0,1,2,3
                        Vector3[] Points = GetPatchVertices(ref Collections, op, gp, 0, 1, 2, 3);

                        if (ModelSnapOperations.FindSnap(ref found, Points, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                            return true;

                        // CALCOLO SU 3,2,1,0 (lato opposto)
                        Vector3[] Points2 = GetPatchVertices(ref Collections, op, gp, 3, 2, 1, 0);

                        if (ModelSnapOperations.FindSnap(ref found, Points2, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                            return true;

                        break;
                    }


                case ElementTypeEnum.Drum:
                    {
                        Drum dr = Collections.Drums.Get(op.ParentKey).GetAs<Drum>();

                        return FindSnap(
                            ref found,
                            Collections, op, ray, toll, PointIsInTopPlane, PointIsInBottomPlane,
                            Collections.Nodes.Get(dr.NodeKeys[0]).GetAs<Node>().Point,
                            Collections.Nodes.Get(dr.NodeKeys[1]).GetAs<Node>().Point,
                            dr.ReferenceSystem.e1,
                            dr.ReferenceSystem.e2,
                            dr.ReferenceSystem.e3,
                            dr.ReferenceSystem.Origin,
                            dr.Ray1,
                            dr.Ray2,
                            dr.ThicknessLaw,
                            dr.ThicknessBottom,
                            dr.ThicknessMidle,
                            dr.ThicknessTop,
                            op.Alfa1,
                            op.Alfa2,
                            op.Zbottom,
                            op.Ztop
                            );
                    }
            }
            return false;
        }

        /// <summary>
        /// Find the nearest surface
        /// </summary>
        /// <param name="Centro1"> Initial point of the axis of revolution of the drum</param>
        /// <param name="Centro2"> Final point of the axis of revolution of the drum</param>
        /// <param name="e1">First unit vector for defining the rotation matrix</param>
        /// <param name="e2">Second unit vector for defining the rotation matrix</param>
        /// <param name="e3">Third unit vector for defining the rotation matrix</param>
        /// <param name="origin"> Drum axes origin</param>
        /// <param name="R1">Radius R1 for drum</param>
        /// <param name="R2">Radius R2 for drum</param>
        /// <param name="ThicknessLaw"> Determines the type of thickness law applied to the drum.</param>
        /// <param name="ThicknessBottom"> Defines the thickness of the drum at the bottom.</param>
        /// <param name="ThicknessMidle"> Defines the thickness of the drum at the middle.</param>
        /// <param name="ThicknessTop"> Defines the thickness of the drum at the top.</param>
        /// <param name="Alfa1"> Alfa 1 in degrees that defines the opening in plan.</param>
        /// <param name="Alfa2"> Alfa 2 in degrees that defines the opening in plan.</param>
        /// <param name="Zbottom"> Bottom in space that defines the opening.</param>
        /// <param name="Ztop"> Top in space that defines the opening.</param> 
        /// <param name="Np"> Number of angular divisions if the surface is cylindrical (DEFAULT = 6).</param>
        /// <param name="Nv"> Number of longitudinal divisions (DEFAULT = 6); the snap search uses a single longitudinal division.</param>
        /// <returns> True if the point has been found</returns>  
        public static bool FindSnap(ref List<SnapPoint> found, ModelLibrary.Collections Collections, Opening op, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, Vector3 Centro1, Vector3 Centro2, Vector3 e1, Vector3 e2,
            Vector3 e3, Vector3 origin, float R1, float R2, ThicknessLawEnum ThicknessLaw, float ThicknessBottom, float ThicknessMidle, float ThicknessTop, float Alfa1, float Alfa2,
            float Zbottom, float Ztop, int Np = 6, int Nv = 6)
        {
            try
            {
                Vector3[] patch = new Vector3[4];
                // Alfa1 and Alfa2 arrive in degrees and are converted here before DrumDraw.GetTeta
                // maps them to parametric angles on the elliptical section with radii R2 and R1.
                Alfa1 = Alfa1 * MathHelper.ToRadians(1);//Converto in radianti
                Alfa2 = Alfa2 * MathHelper.ToRadians(1);//Converto in radianti
                float Angld;
                float Tk;
                float TetaPar1 = DrumDraw.GetTeta(R2, R1, Alfa1);
                float TetaPar2 = DrumDraw.GetTeta(R2, R1, Alfa2);
                float AxLen = (Centro2 - Centro1).Length();
                float R1L0;
                float R2L0;
                float R1L1;
                float R2L1;
                float R1L0hi;
                float R2L0hi;
                float R1L1hi;
                float R2L1hi;
                float ThicknessInt;
                float ThicknessExt;
                // The snap search uses a single longitudinal band from Zbottom to Ztop whatever Nv
                // is passed. Quote then holds two values: Quote[0] = Zbottom and Quote[1] = Ztop.
                int NvSnap = 1;
                float[] Quote = new float[NvSnap + 1];
                for (int co1 = 0; co1 <= NvSnap; co1++)
                {
                    Quote[co1] = Zbottom + co1 * (Ztop - Zbottom) / NvSnap;
                }
                Matrix RotoTranslation = Operations.GetRotoTranslationMatrix(e1, e2, e3, origin);
                // Np+1 angular steps span TetaPar2-TetaPar1, but the inner loop runs Np+1 times
                // and each strip covers one step. Example: Np = 6, span 0.7 rad gives Tk = 0.1 rad
                // and seven strips from TetaPar1 to TetaPar2.
                Tk = (TetaPar2 - TetaPar1) / (Np + 1);  //Step Angolare          
                // The inner face is offset outward by 0.52 of the local thickness and the outer
                // face inward by 0.57 of it. Example: thickness 0.30 and R1 = 2.0 give R1L0 =
                // 2.156 and R1L0hi = 1.829.
                float ctcInt = 0.52f;
                float ctcExt = 0.57f;

                for (int co1 = 0; co1 < NvSnap; co1++)
                {
                    Angld = TetaPar1;
                    for (int co2 = 0; co2 <= Np; co2++)
                    {
                        ThicknessInt = DrumDraw.GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, AxLen, Quote[co1], ThicknessLaw);
                        ThicknessExt = DrumDraw.GetThickness(ThicknessBottom, ThicknessMidle, ThicknessTop, AxLen, Quote[co1 + 1], ThicknessLaw);

                        R1L0 = R1 + ThicknessInt * ctcInt;
                        R2L0 = R2 + ThicknessInt * ctcInt;
                        R1L1 = R1 + ThicknessExt * ctcInt;
                        R2L1 = R2 + ThicknessExt * ctcInt;

                        R1L0hi = R1 - ThicknessInt * ctcExt;
                        R2L0hi = R2 - ThicknessInt * ctcExt;
                        R1L1hi = R1 - ThicknessExt * ctcExt;
                        R2L1hi = R2 - ThicknessExt * ctcExt;

                        patch[0].X = Quote[co1];
                        patch[0].Y = DrumDraw._y(R1L0, Angld);
                        patch[0].Z = DrumDraw._z(R2L0, Angld);
                        patch[0] = Operations.MatrixPerVector3(RotoTranslation, patch[0]);
                        // Angld is stepped forward for the second corner and back again for the
                        // fourth, so every patch spans [Angld, Angld+Tk] and Angld is unchanged on
                        // exit from each patch block.
                        Angld = Angld + Tk; //Step Angolare
                        patch[1].X = Quote[co1];
                        patch[1].Y = DrumDraw._y(R1L0, Angld);
                        patch[1].Z = DrumDraw._z(R2L0, Angld);
                        patch[1] = Operations.MatrixPerVector3(RotoTranslation, patch[1]);
                        patch[2].X = Quote[co1 + 1];
                        patch[2].Y = DrumDraw._y(R1L1, Angld);
                        patch[2].Z = DrumDraw._z(R2L1, Angld);
                        patch[2] = Operations.MatrixPerVector3(RotoTranslation, patch[2]);
                        Angld = Angld - Tk;
                        patch[3].X = Quote[co1 + 1];
                        patch[3].Y = DrumDraw._y(R1L1, Angld);
                        patch[3].Z = DrumDraw._z(R2L1, Angld);
                        patch[3] = Operations.MatrixPerVector3(RotoTranslation, patch[3]);
                        // The search returns on the first patch that yields a snap. The order of
                        // the patches is outer face, inner face, caps, then sides, and this order
                        // decides which point wins.
                        if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                            return true;

                        patch[0].X = Quote[co1];
                        patch[0].Y = DrumDraw._y(R1L0hi, Angld);
                        patch[0].Z = DrumDraw._z(R2L0hi, Angld);
                        patch[0] = Operations.MatrixPerVector3(RotoTranslation, patch[0]);
                        Angld = Angld + Tk; //Step Angolare
                        patch[1].X = Quote[co1];
                        patch[1].Y = DrumDraw._y(R1L0hi, Angld);
                        patch[1].Z = DrumDraw._z(R2L0hi, Angld);
                        patch[1] = Operations.MatrixPerVector3(RotoTranslation, patch[1]);
                        patch[2].X = Quote[co1 + 1];
                        patch[2].Y = DrumDraw._y(R1L1hi, Angld);
                        patch[2].Z = DrumDraw._z(R2L1hi, Angld);
                        patch[2] = Operations.MatrixPerVector3(RotoTranslation, patch[2]);
                        Angld = Angld - Tk;
                        patch[3].X = Quote[co1 + 1];
                        patch[3].Y = DrumDraw._y(R1L1hi, Angld);
                        patch[3].Z = DrumDraw._z(R2L1hi, Angld);
                        patch[3] = Operations.MatrixPerVector3(RotoTranslation, patch[3]);

                        if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                            return true;

                        // This cap patch joins the inner and outer faces at the bottom height. It
                        // is skipped when the offset radius is not positive, which would give a
                        // degenerate ring.
                        if (co1 == 0 && R1L0 > 0.0f) // L1L0
                        {
                            patch[0].X = Quote[co1];
                            patch[0].Y = DrumDraw._y(R1L0, Angld);
                            patch[0].Z = DrumDraw._z(R2L0, Angld);
                            patch[0] = Operations.MatrixPerVector3(RotoTranslation, patch[0]);
                            Angld = Angld + Tk; //Step Angolare
                            patch[1].X = Quote[co1];
                            patch[1].Y = DrumDraw._y(R1L0, Angld);
                            patch[1].Z = DrumDraw._z(R2L0, Angld);
                            patch[1] = Operations.MatrixPerVector3(RotoTranslation, patch[1]);
                            patch[2].X = Quote[co1];
                            patch[2].Y = DrumDraw._y(R1L0hi, Angld);
                            patch[2].Z = DrumDraw._z(R2L0hi, Angld);
                            patch[2] = Operations.MatrixPerVector3(RotoTranslation, patch[2]);
                            Angld = Angld - Tk;
                            patch[3].X = Quote[co1];
                            patch[3].Y = DrumDraw._y(R1L0hi, Angld);
                            patch[3].Z = DrumDraw._z(R2L0hi, Angld);
                            patch[3] = Operations.MatrixPerVector3(RotoTranslation, patch[3]);
                            if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                return true;
                        }
                        // This is the matching cap at the top height. With NvSnap = 1 both this
                        // and the bottom cap are tried on the single band.
                        if (co1 == NvSnap - 1 && R1L1 > 0.0f)
                        {
                            patch[0].X = Quote[co1 + 1];
                            patch[0].Y = DrumDraw._y(R1L1, Angld);
                            patch[0].Z = DrumDraw._z(R2L1, Angld);
                            patch[0] = Operations.MatrixPerVector3(RotoTranslation, patch[0]);
                            Angld = Angld + Tk; //Step Angolare
                            patch[1].X = Quote[co1 + 1];
                            patch[1].Y = DrumDraw._y(R1L1, Angld);
                            patch[1].Z = DrumDraw._z(R2L1, Angld);
                            patch[1] = Operations.MatrixPerVector3(RotoTranslation, patch[1]);
                            patch[2].X = Quote[co1 + 1];
                            patch[2].Y = DrumDraw._y(R1L1hi, Angld);
                            patch[2].Z = DrumDraw._z(R2L1hi, Angld);
                            patch[2] = Operations.MatrixPerVector3(RotoTranslation, patch[2]);
                            Angld = Angld - Tk;
                            patch[3].X = Quote[co1 + 1];
                            patch[3].Y = DrumDraw._y(R1L1hi, Angld);
                            patch[3].Z = DrumDraw._z(R2L1hi, Angld);
                            patch[3] = Operations.MatrixPerVector3(RotoTranslation, patch[3]);
                            if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                return true;
                        }

                        // On the first strip the radial side face at TetaPar1 closes the opening.
                        // Angld equals the strip start here because the previous blocks restore
                        // it.
                        if (co2 == 0)
                        {
                            patch[0].X = Quote[co1];
                            patch[0].Y = DrumDraw._y(R1L0hi, Angld);
                            patch[0].Z = DrumDraw._z(R2L0hi, Angld);
                            patch[0] = Operations.MatrixPerVector3(RotoTranslation, patch[0]);
                            patch[1].X = Quote[co1];
                            patch[1].Y = DrumDraw._y(R1L0, Angld);
                            patch[1].Z = DrumDraw._z(R2L0, Angld);
                            patch[1] = Operations.MatrixPerVector3(RotoTranslation, patch[1]);
                            patch[2].X = Quote[co1 + 1];
                            patch[2].Y = DrumDraw._y(R1L1, Angld);
                            patch[2].Z = DrumDraw._z(R2L1, Angld);
                            patch[2] = Operations.MatrixPerVector3(RotoTranslation, patch[2]);
                            patch[3].Y = DrumDraw._y(R1L1hi, Angld);
                            patch[3].Z = DrumDraw._z(R2L1hi, Angld);
                            patch[3].X = Quote[co1 + 1];
                            patch[3] = Operations.MatrixPerVector3(RotoTranslation, patch[3]);
                            if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                return true;

                            if (co1 == 0)
                            {
                                if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                    return true;
                            }

                            if (co1 == NvSnap - 1)
                            {
                                if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                    return true;
                            }
                        }
                        // On the last strip the side face is built at the far edge of the strip,
                        // TetaPar1 + (Np+1)*Tk = TetaPar2. Angld is then stepped back so the
                        // closing increment below stays in sequence.
                        if (co2 == Np)
                        {
                            Angld += Tk; //Step Angolare
                            patch[0].X = Quote[co1];
                            patch[0].Y = DrumDraw._y(R1L0, Angld);
                            patch[0].Z = DrumDraw._z(R2L0, Angld);
                            patch[0] = Operations.MatrixPerVector3(RotoTranslation, patch[0]);
                            patch[1].X = Quote[co1];
                            patch[1].Y = DrumDraw._y(R1L0hi, Angld);
                            patch[1].Z = DrumDraw._z(R2L0hi, Angld);
                            patch[1] = Operations.MatrixPerVector3(RotoTranslation, patch[1]);
                            patch[2].X = Quote[co1 + 1];
                            patch[2].Y = DrumDraw._y(R1L1hi, Angld);
                            patch[2].Z = DrumDraw._z(R2L1hi, Angld);
                            patch[2] = Operations.MatrixPerVector3(RotoTranslation, patch[2]);
                            patch[3].Y = DrumDraw._y(R1L1, Angld);
                            patch[3].Z = DrumDraw._z(R2L1, Angld);
                            patch[3].X = Quote[co1 + 1];
                            patch[3] = Operations.MatrixPerVector3(RotoTranslation, patch[3]);
                            if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                return true;
                            if (co1 == 0)
                            {
                                if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                    return true;
                            }
                            if (co1 == NvSnap - 1)
                            {
                                if (ModelSnapOperations.FindSnap(ref found, patch, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                                    return true;
                            }
                            Angld -= Tk; //Step Angolare
                        }
                        Angld += Tk; //Step Angolare
                    }
                }
            }
            catch (Exception ss)
            {
                Logger.Log(ss, DebugLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// This is the half-thickness factor of a face offset. Slightly above 0.5 puts the opening
        /// in front of the panel face it cuts.
        /// </summary>
        private static float _dist = 0.51f;
    }
}
