/*
 * Picks a quad element with a ray and draws it as a flat face or an extruded slab, along with its
 * reference axes and area-load prisms. Node positions come from the shared
 * Model.GetIstance().Collections store. Each vertex is offset by half the thickness along that
 * node's normal to build the top and bottom skins. When shrink is on, vertices are pulled toward
 * the centroid G. When a response is shown, vertices are replaced by DisplacementsCurrent results.
 * Picking first runs a cheap sphere or box rejection test, then tests patches with PickingEngine.
 * Drawing emits Patch and Polyline primitives through ModelDrawer's global settings.
 */
using System;
using System.Linq;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using UtilityLibrary;
using EventLoggerAndDebug;
using Objects.Loads;
using XNALibrary.Geometry;
using MatrixManager;
using UtilityLibrary.Matematics;
using ModelLibrary;
using Model = ModelLibrary.Model;
using ModelManagement;
using ModelManagement.GeometryElementsOperations;

namespace Objects
{
    /// <summary>
    /// caratterizza un'aggregazione di n aste
    /// </summary>
    public partial class Quad : ComputationalElement
    {
        #region Methods

        /// <summary>
        /// dice se il fascio ha intersezioni con punti selezionati
        /// </summary>
        /// <param name="ray">raggio</param>
        internal bool IsFaceSelected(Ray ray, bool IsShrink, out float? Distance, out int idFace)
        {
            // IsShrink and CollectionElements do not affect the result here; the six test faces
            // come entirely from GetNodeList(k).
            var CollectionElements = Model.GetIstance().Collections;

            bool selected = false;

            idFace = -1;
            Distance = null;

            float? d = null;

            try
            {
                // The bounding sphere's radius is half of the largest side length plus the largest
                // thickness. For example, lengths 4 and 3 with thickness 0.2 give 0.5*(4+0.2)=2.1,
                // so rays that miss this sphere skip all six patch tests.
                BoundingSphere BS = new BoundingSphere(this.G, 0.5F * ((float)Length.Max() + Thickness.Max()));

                if (BS.Intersects(ray) != null)
                {
                    Vector3[] p;
                    // Faces 0 to 5 are tested in turn. CheckDistance receives each candidate d
                    // together with its face index k, and it carries Distance and idFace forward
                    // by ref so the chosen face survives the loop.
                    for (int k = 0; k < 6; k++)
                    {
                        p = GetNodeList(k).ToArray();
                        PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref p[3], ref d);
                        ModelOperations.CheckDistance(ref Distance, d, ref idFace, k);
                    }



                    // A hit is reported only when some face left a non-null Distance; idFace stays
                    // -1 if none did.
                    if (Distance != null)
                        selected = true;
                }
            }
            catch (Exception ee)
            {
                // Any exception is logged and swallowed, so the caller sees false unless selection
                // had already been set.
                Logger.Log(ee, "Error in QuadOperations>IsFaceSelected");
            }

            return selected;
        }

        /// <summary>
        /// The override always tests the extruded, unshrunk slab and lets a shown response displace
        /// it, because IsResponseUndeformed defaults to false.
        /// </summary>
        public override bool IsRayIntersect(Ray ray, out float? Distance) { return IsRayIntersect(ray, true, false, out Distance); }

        #region IsRayIntersect(...)

        /// <summary>
        /// dice se il fascio ha intersezioni con punti selezionati
        /// </summary>
        /// <param name="ray">raggio</param>
        internal bool IsRayIntersect(Ray ray, bool IsExtruded, bool IsShrink, out float? Distance,
            bool IsResponseUndeformed = false)
        {
            var pln = this;
            var CollectionElements = Model.GetIstance().Collections;

            bool selected = false;

            Distance = null;

            float? d = null;

            try
            {
                // In flat mode only the mid-surface quad through the four nodes is tested.
                if (!IsExtruded)
                {
                    Vector3[] p = new Vector3[4];
                    if (IsShrink)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // The shrink formula moves each node a fraction ShrinkDistance toward
                            // G. For example, P=(0,0,0), G=(1,1,0) and ShrinkDistance 0.1 give
                            // (0.1,0.1,0). A value of 0 leaves P unchanged.
                            p[i] = CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point
                            + ModelDrawer.QuadSettings.ShrinkDistance * (pln.G - CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            p[i] = CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point;
                        }
                    }

                    // punti spostati
                    if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                    {
                        // In this branch, displaced positions replace the geometric ones whenever
                        // any response type is active.
                        p = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, p);
                    }

                    // Min and max are built per component over the four vertices, forming an
                    // axis-aligned box that tightly encloses the quad.
                    var maxScreen = p.First();
                    var minScreen = p.First();
                    for (int i = 1; i < p.Count(); i++)
                    {
                        minScreen = Vector3.Min(minScreen, p[i]);
                        maxScreen = Vector3.Max(maxScreen, p[i]);
                    }
                    var g = new BoundingBox(minScreen, maxScreen);
                    // The box test cheaply rejects rays before the exact patch intersection runs.
                    if (g.Intersects(ray) != null)
                    {
                        PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref p[3], ref d);
                        // This overload of CheckDistance has no face index, so only the distance
                        // is kept.
                        ModelOperations.CheckDistance(ref Distance, d);
                    }

                    if (Distance != null)
                        selected = true;
                }
                else
                {
                    // p collects the skin offset +½·thickness along each node normal, and p2
                    // collects the skin offset −½·thickness. Thickness and normal are taken per
                    // node, so the slab can taper.
                    Vector3[] p = new Vector3[4];
                    Vector3[] p2 = new Vector3[4];

                    if (IsShrink)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // This is the same shrink-toward-G step as in flat mode, with the
                            // half-thickness normal offset added afterwards. The offset is
                            // therefore not scaled by the shrink.
                            p[i] = CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point + ModelDrawer.QuadSettings.ShrinkDistance
                                    * (pln.G - CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point) + 0.5F * pln.Thickness[i] * pln.Normal[i];
                            p2[i] = CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point + ModelDrawer.QuadSettings.ShrinkDistance
                                    * (pln.G - CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point) - 0.5F * pln.Thickness[i] * pln.Normal[i];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            p[i] = CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point + 0.5F * pln.Thickness[i] * pln.Normal[i];
                            p2[i] = CollectionElements.Nodes.Get(pln.NodeKeys[i]).GetAs<Node>().Point - 0.5F * pln.Thickness[i] * pln.Normal[i];
                        }
                    }

                    // punti spostati
                    if (ModelDrawer.ResponseType != ResponseTypeEnum.None && !IsResponseUndeformed)
                    {
                        p = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, p);
                        p2 = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, p2);
                    }

                    var maxScreen = p.First();
                    var minScreen = p.First();
                    // The box covers all eight corners, both skins together, so a ray that hits
                    // only a side face is not rejected.
                    for (int i = 1; i < p.Count(); i++)
                    {
                        minScreen = Vector3.Min(minScreen, p[i]);
                        maxScreen = Vector3.Max(maxScreen, p[i]);
                    }

                    for (int i = 0; i < p2.Count(); i++)
                    {
                        minScreen = Vector3.Min(minScreen, p2[i]);
                        maxScreen = Vector3.Max(maxScreen, p2[i]);
                    }

                    var g = new BoundingBox(minScreen, maxScreen);
                    if (g.Intersects(ray) != null)
                    {
                        PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref p[3], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);
                        // The bottom skin is passed in reverse order, 3 to 0, so its winding runs
                        // opposite to the top skin's.
                        PickingEngine.RayIntersectsPatch(ref ray, ref p2[3], ref p2[2], ref p2[1], ref p2[0], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);

                        // The four side faces join edge i→j of the bottom skin to the same edge of
                        // the top skin. The pairs (0,1), (1,2), (2,3) and (3,0) close the loop
                        // around the quad.
                        int i = 0;
                        int j = 1;
                        PickingEngine.RayIntersectsPatch(ref ray, ref p2[i], ref p2[j], ref p[j], ref p[i], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);
                        i = 1;
                        j = 2;
                        PickingEngine.RayIntersectsPatch(ref ray, ref p2[i], ref p2[j], ref p[j], ref p[i], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);
                        i = 2;
                        j = 3;
                        PickingEngine.RayIntersectsPatch(ref ray, ref p2[i], ref p2[j], ref p[j], ref p[i], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);
                        i = 3;
                        j = 0;
                        PickingEngine.RayIntersectsPatch(ref ray, ref p2[i], ref p2[j], ref p[j], ref p[i], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);

                        // selected is set only inside the box-hit branch; a ray outside the box
                        // leaves it false.
                        if (Distance != null)
                            selected = true;
                    }
                }
            }
            catch (Exception ee)
            {
                Logger.Log(ee, "Error in QuadOperations>IsRayIntersect");
            }

            return selected;
        }
        #endregion IsRayIntersect(...)

        #region DrawReferenceSystem
        /// <summary>
        /// disegna il sistema-di-riferimento dell'asta
        /// </summary>
        /// <remarks>
        /// Asse X = rosso<br></br>
        /// Asse Y = verde<br></br>
        /// Asse z = blu
        /// </remarks>
        public void DrawReferenceSystem()
        {
            // Draws the element's local axes at the first node's side of the face, sized to the
            // element.
            var pln = this;

            var CollectionElements = Model.GetIstance().Collections;

            float d = 0;

            Vector3 p1 = CollectionElements.Nodes.Collection[pln.NodeKeys[0]].Point;
            Vector3 p2 = CollectionElements.Nodes.Collection[pln.NodeKeys[1]].Point;

            // The axis length is 20% of the shorter of the first two sides. For example, sides of
            // 5 and 2 give d=0.4, which keeps the axes inside small elements.
            d = Math.Min((CollectionElements.Nodes.Collection[pln.NodeKeys[2]].Point - p2).Length(), (p2 - p1).Length()) * 0.2F;

            Vector3 delta = Vector3.Zero;

            // In extruded mode the offset is 0.6·thickness along the first node normal. That lies
            // beyond the top skin at 0.5·thickness, so the axes are not hidden inside the slab.
            // Flat mode uses a smaller 0.1·thickness lift.
            if (ModelDrawer.QuadSettings.IsExtruded)
                delta = pln.Normal[0] * pln.Thickness[0] * 0.6F;
            else
                delta = pln.Normal[0] * pln.Thickness[0] * 0.1F;

            ModelDrawer.DrawReferenceSystem(pln.ReferenceSystem, delta, d);
        }
        #endregion DrawReferenceSystem

        #region DrawLoadAreaPatch()

        /// <summary>
        /// Draws one load prism. The inner quad is the element face lifted by delta, with an arrow
        /// at each corner. The outer quad is moved further by LoadDir scaled by LoadValue, and side
        /// patches join the two quads. NodeKey1..4 index into the element's node list, so each must
        /// be 0 to 3.
        /// </summary>
        internal void DrawLoadAreaPatch(Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, float LoadValue, Vector3 LoadDir, LoadTemplateItem ltAreaLoad, LoadTemplate ltVaultLoad)
        {
            Quad p = this;
            var CollectionElements = Model.GetIstance().Collections;

            // z top dell'asta
            var nodeList = p.GetNodeKeysList();
            // When a vault-load template is given, the base lift comes from GetTopHeightVaultLoad;
            // otherwise it comes from GetTopHeightVault. In the projected case this value is
            // overwritten.
            float z = 0;
            if (ltVaultLoad != null)
            {
                z = p.GetTopHeightVaultLoad();
            }
            else
            {
                z = GetTopHeightVault();
            }


            Vector3[] delta = new Vector3[4];
            // For projected loads, every corner is lifted to a common height: the highest node Z,
            // plus the largest thickness when local axis 3 has a vertical component. For example,
            // node Z values 0, 1, 2, 3 with thickness 0.3 give z=3.3, so the node at Z=1 gets a
            // delta of 2.3.
            if (ltAreaLoad.IsProjected)
            {
                z = CollectionElements.Nodes.Collection[nodeList[0]].Point.Z;
                for (int i = 1; i < 4; i++)
                    z = Math.Max(z, CollectionElements.Nodes.Collection[nodeList[i]].Point.Z);

                if (p.ReferenceSystemE3.Z != 0)
                    z += p.Thickness.Max();

                delta[NodeKey1] = new Vector3(0, 0, z - CollectionElements.Nodes.Collection[nodeList[NodeKey1]].Point.Z);
                delta[NodeKey2] = new Vector3(0, 0, z - CollectionElements.Nodes.Collection[nodeList[NodeKey2]].Point.Z);
                delta[NodeKey3] = new Vector3(0, 0, z - CollectionElements.Nodes.Collection[nodeList[NodeKey3]].Point.Z);
                delta[NodeKey4] = new Vector3(0, 0, z - CollectionElements.Nodes.Collection[nodeList[NodeKey4]].Point.Z);
            }
            else
            {
                // For non-projected loads, each corner is raised by the same vertical amount z
                // relative to its own node.
                delta[0] = new Vector3(0, 0, z);
                delta[1] = new Vector3(0, 0, z);
                delta[2] = new Vector3(0, 0, z);
                delta[3] = new Vector3(0, 0, z);
            }

            float k = 1;
            // Reversing the node order flips the offset's sign, so a call with keys descending
            // draws the prism on the opposite side from an ascending call.
            if (NodeKey1 > NodeKey2)
                k = -1;

            // tailOffset is LoadDir·(−k·LoadValue). With LoadDir (0,0,−1), LoadValue 2 and k 1, it
            // comes to (0,0,2), placing the outer quad two units above the inner one.
            Vector3 tailOffset = Vector3.Multiply(LoadDir, k * -LoadValue);

            Vector3[] p1 = new Vector3[4];
            Vector3[] p2 = new Vector3[4];

            // p1 holds the outer quad, offset by both the load and the lift. p2 holds the inner
            // quad, offset by the lift only. Both keep the NodeKey1..4 order.
            p1[0] = CollectionElements.Nodes.Collection[nodeList[NodeKey1]].Point;
            p1[0] += tailOffset + delta[NodeKey1];
            p1[1] = CollectionElements.Nodes.Collection[nodeList[NodeKey2]].Point;
            p1[1] += tailOffset + delta[NodeKey2];
            p1[2] = CollectionElements.Nodes.Collection[nodeList[NodeKey3]].Point;
            p1[2] += tailOffset + delta[NodeKey3];
            p1[3] = CollectionElements.Nodes.Collection[nodeList[NodeKey4]].Point;
            p1[3] += tailOffset + delta[NodeKey4];

            p2[0] = CollectionElements.Nodes.Collection[nodeList[NodeKey1]].Point;
            p2[0] += delta[NodeKey1];
            p2[1] = CollectionElements.Nodes.Collection[nodeList[NodeKey2]].Point;
            p2[1] += delta[NodeKey2];
            p2[2] = CollectionElements.Nodes.Collection[nodeList[NodeKey3]].Point;
            p2[2] += delta[NodeKey3];
            p2[3] = CollectionElements.Nodes.Collection[nodeList[NodeKey4]].Point;
            p2[3] += delta[NodeKey4];

            // Both quads are displaced with the current response so the prism follows the deformed
            // shape.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                p1 = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, p1);
                p2 = DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, p2);
            }

            // Each corner arrow runs from the outer point to the matching inner point.
            ModelDrawer.DrawArrow(p1[0], p2[0], ColorBorder, 1);
            ModelDrawer.DrawArrow(p1[1], p2[1], ColorBorder, 1);
            ModelDrawer.DrawArrow(p1[2], p2[2], ColorBorder, 1);
            ModelDrawer.DrawArrow(p1[3], p2[3], ColorBorder, 1);

            // The outer cap is drawn in reverse order and outlined as a closed polyline.
            Patch.Draw(p1[3], p1[2], p1[1], p1[0], BodyColor, Alpha);
            Polyline.Draw(ref p1, true, ColorBorder, false);

            // The four sides join inner edge i→j to outer edge i→j, in the same cyclic order as
            // the corners.
            Patch.Draw(p2[0], p1[0], p1[1], p2[1], BodyColor, Alpha);
            Patch.Draw(p2[1], p1[1], p1[2], p2[2], BodyColor, Alpha);
            Patch.Draw(p2[2], p1[2], p1[3], p2[3], BodyColor, Alpha);
            Patch.Draw(p2[3], p1[3], p1[0], p2[0], BodyColor, Alpha);
        }

        #endregion DrawPatch()

        #region Draw()

        /// <summary>
        /// disegna l'asta (2D - con fascio trasparente)
        /// </summary>
        public void Draw(Color BodyColor, Color BorderColor, float ThicknessBorder, float Alpha)
        {
            var pln = this;

            // While a response is shown, the undeformed body uses the global AlphaUndeformed
            // instead of the caller's alpha.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                Alpha = ModelDrawer.AlphaUndeformed;

            float delta = 0;
            // delta acts as the shrink distance; it stays 0 when shrink is off, and the shrink
            // formula then returns the nodes unchanged, so the calls below can always pass
            // IsShrink=true.
            if (ModelDrawer.QuadSettings.IsShrink)
                delta = ModelDrawer.QuadSettings.ShrinkDistance;

            // The color is scaled by alpha before any patch is drawn, and the side faces reuse
            // this faded color.
            BodyColor *= Alpha;
            var InternalAxisColor = BodyColor;

            // draw
            var ShowContour = true;
            // Contours on the side faces are drawn only if both the global contour flag allows
            // them and polyline drawing is enabled.
            if (!DefaultValues.DrawContour)
                ShowContour = false;
            if (Polyline.DontDraw)
                ShowContour = false;

            // The face is drawn twice, with opposite vertex orders, so both windings are emitted.
            // The face outline is drawn only in flat mode; in extruded mode the side patches
            // supply the edges.
            DrawPatch(BodyColor, BorderColor, ThicknessBorder, 0, 1, 2, 3, ModelDrawer.QuadSettings.IsExtruded, true, delta, !ModelDrawer.QuadSettings.IsExtruded, null);
            DrawPatch(BodyColor, BorderColor, ThicknessBorder, 3, 2, 1, 0, ModelDrawer.QuadSettings.IsExtruded, true, delta, !ModelDrawer.QuadSettings.IsExtruded, null);

            if (ModelDrawer.QuadSettings.IsExtruded)
            {
                // Each extruded side runs between consecutive nodes, wrapping 3→0.
                DrawPatch(InternalAxisColor, BorderColor, 0, 1, true, delta, ShowContour, ThicknessBorder, ShowContour);
                DrawPatch(InternalAxisColor, BorderColor, 1, 2, true, delta, ShowContour, ThicknessBorder, ShowContour);
                DrawPatch(InternalAxisColor, BorderColor, 2, 3, true, delta, ShowContour, ThicknessBorder, ShowContour);
                DrawPatch(InternalAxisColor, BorderColor, 3, 0, true, delta, ShowContour, ThicknessBorder, ShowContour);
            }

            // Node markers are drawn only when exactly one element is selected.
            if (ModelSelector.NumOfElementsSelected == 1)
            {
                NodeOperations.Draw(pln.NodeKeys, pln.Selected);
            }
        }

        public void Draw(Texture2D texture, Color ColorBorder, float ScaleFactor)
        {
            var pln = this;

            // The textured face is emitted with both windings, as in the colored Draw.
            DrawPatch(texture, ScaleFactor, 0, 1, 2, 3);
            DrawPatch(texture, ScaleFactor, 3, 2, 1, 0);


            if (ModelDrawer.QuadSettings.IsExtruded)
            {
                // Extruded sides always use plain gray instead of the texture.
                Color Bodycolor = Color.Gray;
                DrawPatch(Bodycolor, ColorBorder, 0, 1, ModelDrawer.QuadSettings.IsShrink, ModelDrawer.QuadSettings.ShrinkDistance);
                DrawPatch(Bodycolor, ColorBorder, 1, 2, ModelDrawer.QuadSettings.IsShrink, ModelDrawer.QuadSettings.ShrinkDistance);
                DrawPatch(Bodycolor, ColorBorder, 2, 3, ModelDrawer.QuadSettings.IsShrink, ModelDrawer.QuadSettings.ShrinkDistance);
                DrawPatch(Bodycolor, ColorBorder, 3, 0, ModelDrawer.QuadSettings.IsShrink, ModelDrawer.QuadSettings.ShrinkDistance);
            }

            // In textured mode, node markers are always drawn, with no check on the selection
            // count.
            NodeOperations.Draw(pln.NodeKeys);
        }

        /// <summary>
        /// Returns the side face between NodeKey1 and NodeKey2, which are indices 0 to 3 into
        /// NodeKeys. p0 and p1 lie on the −normal side and p2 and p3 on the +normal side, giving
        /// the closed loop p0→p1→p2→p3. For example, thickness 0.2 with d=0 puts the points 0.1
        /// either side of the node, and d widens both sides equally.
        /// </summary>
        public Vector3[] GetPatchVertices(int NodeKey1, int NodeKey2, bool IsShrink, float ShrinkDistance, float d = 0)
        {
            var CollectionElements = Model.GetIstance().Collections;

            Vector3[] p = new Vector3[4];
            // shrink model
            if (IsShrink)
            {
                // The shrink offset is applied first and the normal offset is added after it,
                // matching the extruded picking geometry.
                p[0] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point) + Vector3.Multiply(Normal[NodeKey1], -(d + 0.5F * Thickness[NodeKey1]));
                p[1] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point) + Vector3.Multiply(Normal[NodeKey2], -(d + 0.5F * Thickness[NodeKey2]));
                p[2] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point) + Vector3.Multiply(Normal[NodeKey2], (d + 0.5F * Thickness[NodeKey2]));
                p[3] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point) + Vector3.Multiply(Normal[NodeKey1], (d + 0.5F * Thickness[NodeKey1]));
            }
            // full model
            else
            {
                p[0] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + Vector3.Multiply(Normal[NodeKey1], -(d + 0.5F * Thickness[NodeKey1]));
                p[1] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + Vector3.Multiply(Normal[NodeKey2], -(d + 0.5F * Thickness[NodeKey2]));
                p[2] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + Vector3.Multiply(Normal[NodeKey2], (d + 0.5F * Thickness[NodeKey2]));
                p[3] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + Vector3.Multiply(Normal[NodeKey1], (d + 0.5F * Thickness[NodeKey1]));
            }
            return p;
        }

        public void DrawPatch(Color BodyColor, Color BorderColor, int NodeKey1, int NodeKey2, bool IsShrink, float ShrinkDistance, bool ShowContour = true, float ThicknessBorder = 0, bool ShowOnlyTopBottomContour = true)
        {
            var pln = this;

            // punti di tipo vista mesh
            var p = GetPatchVertices(NodeKey1, NodeKey2, IsShrink, ShrinkDistance);

            Patch.Draw(ref p, BodyColor, 1.0F);

            // draw 3D contours / upper and lower part of contours
            if (ShowContour)
            {
                // Both branches draw the same outline, so selection does not change the result
                // here.
                if (this.Selected)
                {
                    Polyline.Draw(ref p, true, BorderColor, ThicknessBorder);
                }
                else
                {
                    Polyline.Draw(ref p, true, BorderColor, ThicknessBorder);
                }
            }
            else if (ShowOnlyTopBottomContour)
            {
                Polyline.Draw(p[0], p[1], BorderColor, ThicknessBorder, false);
                Polyline.Draw(p[2], p[3], BorderColor, ThicknessBorder, false);
            }

        }

        /// <summary>
        /// Builds the same side-face vertices as GetPatchVertices with d=0, but reads shrink state
        /// from the global QuadSettings rather than from parameters. The textured side face is then
        /// drawn from them.
        /// </summary>
        private void DrawPatch(Texture2D texture, float ScaleFactor, int NodeKey1, int NodeKey2)
        {
            var pln = this;
            var CollectionElements = Model.GetIstance().Collections;

            Vector3[] p = new Vector3[4];
            // shrink model
            if (ModelDrawer.QuadSettings.IsShrink)
            {
                p[0] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + ModelDrawer.QuadSettings.ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point) + Vector3.Multiply(Normal[NodeKey1], -0.5F * Thickness[NodeKey1]);
                p[1] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + ModelDrawer.QuadSettings.ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point) + Vector3.Multiply(Normal[NodeKey2], -0.5F * Thickness[NodeKey2]);
                p[2] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + ModelDrawer.QuadSettings.ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point) + Vector3.Multiply(Normal[NodeKey2], 0.5F * Thickness[NodeKey2]);
                p[3] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + ModelDrawer.QuadSettings.ShrinkDistance * (G - CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point) + Vector3.Multiply(Normal[NodeKey1], 0.5F * Thickness[NodeKey1]);
            }
            // full model
            else
            {
                p[0] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + Vector3.Multiply(Normal[NodeKey1], -0.5F * Thickness[NodeKey1]);
                p[1] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + Vector3.Multiply(Normal[NodeKey2], -0.5F * Thickness[NodeKey2]);
                p[2] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey2]].Point + Vector3.Multiply(Normal[NodeKey2], 0.5F * Thickness[NodeKey2]);
                p[3] = CollectionElements.Nodes.Collection[NodeKeys[NodeKey1]].Point + Vector3.Multiply(Normal[NodeKey1], 0.5F * Thickness[NodeKey1]);
            }

            Patch.Draw(ref p, texture, ScaleFactor);
        }

        internal void DrawPatch(Color BodyColor, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool IsShrink, float ShrinkDistance, bool ShowContour = true, Vector4? plane = null)
        {
            // Corners come from the four-key overload, which takes the extrusion and shrink
            // settings.
            Vector3[] p = GetPatchVertices(NodeKey1, NodeKey2, NodeKey3, NodeKey4, IsExtruded, IsShrink, ShrinkDistance);

            // When a plane is given, each vertex is projected onto it before drawing. Draw always
            // passes null, so it skips this step.
            if (plane != null)
                for (int i = 0; i < p.Count(); i++)
                    p[i] = UtilityLibrary.Matematics.Operations.ProjectVector3ToPlane(plane.Value, p[i]);


            Patch.Draw(ref p, BodyColor, 1.0F);

            // draw 3D contours / upper and lower part of contours
            if (ShowContour)
                Polyline.Draw(ref p, true, ColorBorder, ThicknessBorder);
        }

        /// <summary>
        /// Returns four points from row k of VInt. For k 0 to 3 these are the material edge from
        /// node k to the next node, wrapping 3→0: n1Key and n2Key are those node keys and n1, n2
        /// their positions. For k ≥ 4, n1 and n2 are the midpoints of p0p1 and p2p3, and both keys
        /// stay 0.
        /// </summary>
        public List<Vector3> GetNodeList(int k, out Vector3 n1, out Vector3 n2, out int n1Key, out int n2Key)
        {
            var pln = this;

            var CollectionElements = Model.GetIstance().Collections;

            List<Vector3> p = new List<Vector3>();

            n1Key = 0;
            n2Key = 0;

            // linea materiale
            if(k < 4)
            {
                n1Key = pln.NodeKeys[k];
                // The edge for k=3 closes the loop back to node 0.
                n2Key = pln.NodeKeys[k < 3 ? k+1 : 0];
                Node nodeItem;
                nodeItem = CollectionElements.Nodes.Get(n1Key).GetAs<Node>();
                n1 = nodeItem.GetAs<Node>().Point;
                nodeItem = CollectionElements.Nodes.Get(n2Key).GetAs<Node>();
                n2 = nodeItem.GetAs<Node>().Point;

                for (int i = 0; i < 4; i++)
                    p.Add(pln.VInt[k, i]);
            }
            // mediana 1 / taglio 1
            else if (k == 4)
            {
                for (int i = 0; i < 4; i++)
                    p.Add(pln.VInt[k, i]);

                n1 = 0.5F * (p[0] + p[1]);
                n2 = 0.5F * (p[2] + p[3]);
            }
            // mediana 2 / taglio 2
            else
            {
                for (int i = 0; i < 4; i++)
                    p.Add(pln.VInt[k, i]);

                n1 = 0.5F * (p[0] + p[1]);
                n2 = 0.5F * (p[2] + p[3]);
            }

            return p;
        }
        #endregion Draw()

        #endregion Methods
    }
}
