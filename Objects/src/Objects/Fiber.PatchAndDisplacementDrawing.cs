/*
 * Builds four-corner vertex sets for a fiber element from its node positions and draws them as
 * flat, extruded, shrunk or plane-projected patches, or as the element displaced and colored by
 * the selected response. Each corner starts at a node point; it may be pulled toward this.G by a
 * shrink fraction and offset half a thickness along Normal. GetPatchVertices does this either from
 * explicit flags or from ModelDrawer.FiberSettings. DrawDisplacements colors displacement-type
 * responses per vertex. For stress-type responses it fills an N×M grid by sampling interface
 * springs along the four sides and interpolating inward, then bakes the grid into Textures[0].
 * ModelDrawer flags, Patch map limits and Textures[0] carry state between calls: a texture built
 * on one call is drawn on a later call that asks for no update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using ModelManagement;
using ComputationalElementsOperations = ModelManagement.ComputationalElementsOperations;
using ModelLibrary;
using Model = ModelLibrary.Model;

namespace Objects
{
    public partial class Fiber : ComputationalElement
    {
        /// <summary>
        /// Draws a textured patch built on the edge between two nodes of the element
        /// </summary>
        /// <param name="texture">texture applied to the patch</param>
        /// <param name="scaleFactor">texture scale factor</param>
        /// <param name="NodeKey1">index of the first node</param>
        /// <param name="NodeKey2">index of the second node</param>
        private void DrawPatch(Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            // Corners run N1 low, N2 low, N2 high, N1 high, so the quad follows the edge and spans
            // the full thickness across Normal. For example, Thickness 2 puts points 0 and 1 at -1
            // and points 2 and 3 at +1 along Normal.
            Microsoft.Xna.Framework.Vector3[] points = new Vector3[4];

            // Shrinking moves each node point P to P + ShrinkDistance·(G − P). For example,
            // P=(0,0,0), G=(10,0,0) and ShrinkDistance 0.1 give (1,0,0); ShrinkDistance 0 leaves P
            // unchanged.
            if (ModelDrawer.FiberSettings.IsShrink)
            {
                //far rientrare la lastra di una frazione di resistenze
                points[0] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(this.Normal, -0.5f * this.Thickness);
                points[1] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(this.Normal, -0.5f * this.Thickness);

                points[2] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(this.Normal, 0.5f * this.Thickness);
                points[3] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(this.Normal, 0.5f * this.Thickness);
            }
            else
            {
                // Without shrink the raw node points are used, still offset by ±half the thickness
                // along Normal.
                points[0] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point + Vector3.Multiply(this.Normal, -0.5f * this.Thickness);
                points[1] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point + Vector3.Multiply(this.Normal, -0.5f * this.Thickness);

                points[2] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point + Vector3.Multiply(this.Normal, 0.5f * this.Thickness);
                points[3] = Model.GetIstance().Collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point + Vector3.Multiply(this.Normal, 0.5f * this.Thickness);
            }

            Patch.Draw(ref points, texture, scaleFactor, true);

        }



        /// <summary>
        /// Draw a flat rectangular representation of the element
        /// </summary>
        /// <param name="BodyColor"></param>
        /// <param name="ColorBorder"></param>
        /// <param name="ThicknessBorder"></param>
        /// <param name="NodeKey1"></param>
        /// <param name="NodeKey2"></param>
        /// <param name="NodeKey3"></param>
        /// <param name="NodeKey4"></param>
        /// <param name="IsExtruded"></param>
        internal void DrawPatch(Color BodyColor, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool IsShrink, float ShrinkDistance, bool ShowContour = true, Vector4? plane = null)
        {
            // The face side comes from the order of the first two keys. Keys (0,1) give +1, which
            // puts an extruded face on the positive side of Normal. Keys (1,0) give −1, which puts
            // it on the negative side.
            float sign = NodeKey1 > NodeKey2 ? -1 : 1;

            // The four corners come back in argument order. That order is the order in which both
            // the fill and the outline are drawn.
            var points = this.GetPatchVertices(NodeKey1, NodeKey2, NodeKey3, NodeKey4, IsExtruded, IsShrink, ShrinkDistance, sign);

            // When a plane is given as a Vector4, each vertex is replaced in place by its
            // projection onto that plane. When plane is null the 3D vertices are drawn as they
            // are.
            if (plane != null)
            {
                for (int i = 0; i < points.Count(); i++)
                {
                    points[i] = UtilityLibrary.Matematics.Operations.ProjectVector3ToPlane((Vector4)plane, points[i]);
                }
            }

            // The fill is drawn with alpha 1. The outline is drawn after it as a closed loop
            // through the same, possibly projected, vertices.
            Patch.Draw(ref points, BodyColor, 1f, true);

            if (ShowContour)
                Polyline.Draw(ref points, true, ColorBorder, ThicknessBorder);
        }

        /// <summary>
        /// Builds one face of the element from explicit flags instead of the global FiberSettings.
        /// Each corner is the node at NodeKeys[NodeKeyN]. The corner is shrunk toward G when
        /// IsShrink is set, and offset by sign·0.5·MaxThk along Normal only when IsExtruded is set.
        /// </summary>
        Vector3[] GetPatchVertices(int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool IsShrink, float ShrinkDistance, float sign)
        {
            var m = Model.GetIstance();
            var collectionNodes = m.Collections.Nodes;

            Vector3[] points = new Vector3[4];
            // Thickness has a floor of 0.1 here, so a very thin element still shows as a visible
            // slab. For example, Thickness 0.02 gives MaxThk 0.1 and an offset of 0.05. MaxThk is
            // used only in the extruded branch.
            float MaxThk = Math.Max(0.1f, (float)this.Thickness);

            // All four corners get the same normal offset, so the result is one face of the slab.
            // Calling with sign +1 and then −1 yields the two opposite faces.
            if (IsExtruded)
            {
                if (IsShrink)
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                }
                else
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * MaxThk);
                }
            }
            else
            {
                // Without extrusion, sign and thickness are ignored and the corners lie on the
                // node plane, shrunk or not.
                if (IsShrink)
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point);
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point);
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point);
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point + ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point);
                }
                else
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point;
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point;
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point;
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point;
                }
            }
            return points;
        }


        /// <summary>
        /// Draws a textured quad over four nodes. Its vertices come from the overload that reads
        /// ModelDrawer.FiberSettings, with Shrink left at true.
        /// </summary>
        private void DrawPatch(Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Microsoft.Xna.Framework.Vector3[] points = this.GetPatchVertices(NodeKey1, NodeKey2, NodeKey3, NodeKey4, true);

            Patch.Draw(ref points, texture, scaleFactor, true);

        }

        /// <summary>
        /// Same vertex construction as the explicit-flag overload, but the flags come from
        /// ModelDrawer.FiberSettings and the offset uses this.Thickness with no 0.1 floor. The
        /// Shrink argument is consulted only in the extruded branch; in the flat branch the
        /// IsShrink setting alone decides.
        /// </summary>
        Vector3[] GetPatchVertices(int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool Shrink = true)
        {
            var m = Model.GetIstance();
            var collectionNodes = m.Collections.Nodes;

            float sign = 1;
            // Here the side is chosen by comparing the first and last keys. For example, keys
            // (3,2,1,0) give sign −1 and keys (0,1,2,3) give +1.
            if (NodeKey1 > NodeKey4)
                sign = -1;

            Vector3[] points = new Vector3[4];

            if (ModelDrawer.FiberSettings.IsExtruded)
            {


                // Shrinking needs both the caller's Shrink flag and the global IsShrink setting.
                if (Shrink && ModelDrawer.FiberSettings.IsShrink)
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point) + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                }
                else
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point + Vector3.Multiply(this.Normal, sign * 0.5f * this.Thickness);
                }
            }
            else
            {
                // In the flat branch only the global setting is checked.
                if (ModelDrawer.FiberSettings.IsShrink)
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point);
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point);
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point);
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (this.G - collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point);
                }
                else
                {
                    points[0] = collectionNodes.Collection[this.NodeKeys[NodeKey1]].Point;
                    points[1] = collectionNodes.Collection[this.NodeKeys[NodeKey2]].Point;
                    points[2] = collectionNodes.Collection[this.NodeKeys[NodeKey3]].Point;
                    points[3] = collectionNodes.Collection[this.NodeKeys[NodeKey4]].Point;
                }
            }
            return points;
        }


        /// <summary>
        /// Draws the element in its displaced configuration,
        /// colored according to the current response type
        /// </summary>
        /// <param name="color">The color used to draw</param>
        /// <param name="Alpha">Transparency used to draw</param>
        /// <param name="ScaleFactor">Scale factor used to increase element's displacement representation</param>
        public void DrawDisplacements(Color color, float Alpha, float ScaleFactor)
        {
            // The response type is read once for the two outer switches. The inner switch reads
            // ModelDrawer.ResponseType again.
            ResponseTypeEnum resptype = ModelDrawer.ResponseType;

            // vectorTemp1 : the original patch coordinates
            Vector3[] vectemp1 = GetPatchVertices(0, 1, 2, 3, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, 1);
            // vectorTemp2 : the reverse patch coordinates
            Vector3[] vectemp2 = GetPatchVertices(0, 1, 2, 3, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, -1);
            // vectorTemp3 : the original patch coordinates translated of the quantity of the displacements quantities
            Vector3[] vectemp3;
            // val : the values used for colormap
            float[] val = null;
            Color[] colval = null;
            ColorModeEnum cMode = ColorModeEnum.RGB;
            // The initial RGB value is replaced right away by the mode that DefaultValues
            // associates with the response type.
            cMode = DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelDrawer.ResponseType);
            // maxL is a twentieth of InterfaceImax; for example, InterfaceImax 100 gives maxL 5.
            // It only bounds the grid cell size below.
            float maxL = ((float)DefaultValues.InterfaceImax) / 20f;
            switch (resptype)
            {
                // Displacement-type responses produce four values and four colors, one per corner
                // of vectemp1.
                case ResponseTypeEnum.adisp:
                case ResponseTypeEnum.aus:
                case ResponseTypeEnum.avels:
                case ResponseTypeEnum.current:
                    colval = new Color[4];
                    val = new float[4];
                    ResponseTypeEnum respTypeT = ModelDrawer.ResponseType;
                    switch (respTypeT)
                    {
                        case ResponseTypeEnum.current:
                            // DisplacementsCurrent is called at scale 1 with the flag true. The
                            // scalar per corner is the vector length for current, and the X, Y or
                            // Z component for adisp, aus and avels.
                            vectemp3 = DisplacementsCurrent(1, vectemp1, true);
                            for (int cc = 0; cc < 4; cc++)
                                val[cc] = vectemp3[cc].Length();
                            break;
                        case ResponseTypeEnum.adisp:
                            vectemp3 = DisplacementsCurrent(1, vectemp1, true);
                            for (int cc = 0; cc < 4; cc++)
                                val[cc] = vectemp3[cc].X;
                            break;
                        case ResponseTypeEnum.aus:
                            vectemp3 = DisplacementsCurrent(1, vectemp1, true);
                            for (int cc = 0; cc < 4; cc++)
                                val[cc] = vectemp3[cc].Y;
                            break;
                        case ResponseTypeEnum.avels:
                            vectemp3 = DisplacementsCurrent(1, vectemp1, true);
                            for (int cc = 0; cc < 4; cc++)
                                val[cc] = vectemp3[cc].Z;
                            break;
                    }
                    // When UpdateLimits is set, each value goes to Patch.SetMapValues before its
                    // color is taken. The color is mapped against the current Patch.MapMaxValue
                    // and MapMinValue with cMode and 5.
                    for (int cc = 0; cc < 4; cc++)
                    {
                        if (ModelDrawer.UpdateLimits)
                            Patch.SetMapValues(val[cc]);

                        colval[cc] = CustomConverter.GetXNAColorFromValue(val[cc], Patch.MapMaxValue, Patch.MapMinValue, cMode, 5);
                    }
                    break;
                case ResponseTypeEnum.apresw:
                case ResponseTypeEnum.apresn:
                case ResponseTypeEnum.tautw:
                case ResponseTypeEnum.tauts:
                case ResponseTypeEnum.tautn:
                case ResponseTypeEnum.taute:
                case ResponseTypeEnum.sigman:
                case ResponseTypeEnum.sigmaw:
                case ResponseTypeEnum.sigmas:
                case ResponseTypeEnum.sigmae:
                    // The texture grid is recomputed only when at least one update flag is set.
                    // Otherwise val and colval stay null and drawing relies on the Textures[0]
                    // left by an earlier call.
                    if (ModelDrawer.UpdateColorMap || ModelDrawer.UpdateLimits || ModelDrawer.BuildTextureColorMap)
                    {
                        // vectemp1 contiene le coordinate della lastra, la lastra dovrà essere presentata accorciata
                        if (ModelDrawer.FiberSettings.IsShrink)
                        {
                            // In shrink mode the corners are replaced by the unshrunk node points
                            // NodeKeys[0..3], offset by +0.5·Thickness along Normal. This happens
                            // whether or not extrusion is on.
                            for (int i = 0; i < 4; i++)
                            {
                                vectemp1[i] = Model.GetIstance().Collections.Nodes.Get(this.NodeKeys[i]).GetAs<Node>().Point + 0.5f * this.Thickness * this.Normal;
                            }
                        }

                        // Cell size is at least 5 (or maxL if larger) and at most a quarter of the
                        // smallest value in Length. For example, maxL 2 and Length.Min() 40 give
                        // min(max(5,2), 10) = 5.
                        float MapHeigthMin = Math.Max(5, maxL);
                        MapHeigthMin = Math.Min(MapHeigthMin, Convert.ToSingle(Length.Min() / 4));
                        // N counts grid rows from the longer of Length1 and Length3, and M counts
                        // columns from the longer of Length2 and Length4, each rounded by
                        // Operations.Arrotonda and at least 1. With cell size 5, Length1 100 gives
                        // N 20 and Length4 30 gives M 6.
                        int N = Math.Max(1, Operations.Arrotonda(Math.Max(Length1, Length3) / MapHeigthMin));
                        int M = Math.Max(1, Operations.Arrotonda(Math.Max(Length2, Length4) / MapHeigthMin));



                        // val and colval are both N·M long and stored row by row, as the texture
                        // builder expects.
                        colval = new Color[N * M];
                        val = this.GetValueForColorMapTexture(N, M, vectemp1);

                        // With UpdateLimits, every grid value is fed to the map limits. No texture
                        // is made unless BuildTextureColorMap is also set.
                        if (ModelDrawer.UpdateLimits)
                        {
                            for (int i = 0; i < N * M; i++)
                            {
                                Patch.SetMapValues(val[i]);
                            }
                        }
                        if (ModelDrawer.BuildTextureColorMap)
                        {
                            for (int i = 0; i < N * M; i++)
                            {
                                colval[i] = CustomConverter.GetXNAColorFromValue(val[i], Patch.MapMaxValue, Patch.MapMinValue, cMode, 5);
                            }
                            // The texture is kept on the element in Textures[0]. Later calls that
                            // set neither UpdateColorMap nor BuildTextureColorMap draw it.
                            this.Textures[0] = Patch.GetTexture2d(N, M, colval);
                        }
                    }
                    break;
            }

            // per gli spostamenti/vel/accelerazioni ottengo le coordinate spostate
            vectemp1 = DisplacementsCurrent(ScaleFactor, vectemp1, false);
            vectemp2 = DisplacementsCurrent(ScaleFactor, vectemp2, false);


            switch (resptype)
            {
                case ResponseTypeEnum.adisp:
                case ResponseTypeEnum.aus:
                case ResponseTypeEnum.avels:
                case ResponseTypeEnum.current:
                    // Both faces share the same four corner colors and values.
                    Patch.Draw(vectemp1, colval, val, Alpha, true);
                    Patch.Draw(vectemp2, colval, val, Alpha, true);
                    break;
                case ResponseTypeEnum.apresw:
                case ResponseTypeEnum.apresn:
                case ResponseTypeEnum.tautw:
                case ResponseTypeEnum.tauts:
                case ResponseTypeEnum.tautn:
                case ResponseTypeEnum.taute:
                case ResponseTypeEnum.sigman:
                case ResponseTypeEnum.sigmaw:
                case ResponseTypeEnum.sigmas:
                case ResponseTypeEnum.sigmae:
                    // The stored texture is drawn only when no color map is being rebuilt. A call
                    // that sets only UpdateLimits still draws it. The second face is drawn with
                    // false as the last argument, unlike the first.
                    if (ModelDrawer.UpdateColorMap == false && ModelDrawer.BuildTextureColorMap == false)
                    {
                        Patch.Draw(ref vectemp1, this.Textures[0], 1, true);
                        Patch.Draw(ref vectemp2, this.Textures[0], 1, false);
                    }
                    // The arrays are released here because the texture path holds its colors in
                    // Textures[0].
                    colval = null;
                    val = null;
                    break;
                default:
                    // Any other response type draws both faces in the plain color. The second
                    // face's corners are passed in the order 0,3,2,1, so it is wound the opposite
                    // way round from the first.
                    Patch.Draw(ref vectemp1, color, Alpha, true);
                    Patch.Draw(vectemp2[0], vectemp2[3], vectemp2[2], vectemp2[1], color, Alpha);
                    break;
            }

            vectemp1 = null;
            vectemp3 = null;    //l'oggetto viene generato da una funzione, solo il riferimento non il contenuto di vectemp1 e vectemp2
        }

        /// <summary>
        /// Returns N·M values, row by row, for the stress-type color map. First it samples M points
        /// along sides 1 and 3 and N points along sides 2 and 4 in intrinsic coordinates. Each
        /// sample takes the map value of any interface spring whose polygon contains it. Each grid
        /// point is then interpolated from the four side samples in its row and column.
        /// </summary>
        private float[] GetValueForColorMapTexture(int N, int M, Vector3[] vectemp)
        {
            Model m = Model.GetIstance();
            var collectionInterfaces = m.Collections.Interfaces;

            Fiber fiber = this;
            int cc, dd;
            float[] val = new float[N * M];
            Vector2[] _intrParLevel1 = new Vector2[M];
            Vector2[] _intrParLevel2 = new Vector2[N];
            Vector2[] _intrParLevel3 = new Vector2[M];
            Vector2[] _intrParLevel4 = new Vector2[N];
            dd = 0;
            // Sides 1 and 3 get M points with X from −1 to 1, at Y=−1 and Y=+1 respectively. For
            // example, M=3 gives X = −1, 0, 1.
            for (; dd < M; dd++)
            {
                _intrParLevel1[dd].X = ((dd * 2f) / (M - 1)) - 1;
                _intrParLevel1[dd].Y = -1;
                _intrParLevel3[dd].X = _intrParLevel1[dd].X;
                _intrParLevel3[dd].Y = 1;
            }
            dd = 0;
            // Sides 2 and 4 get N points with Y from −1 to 1, at X=+1 and X=−1 respectively.
            for (; dd < N; dd++)
            {
                _intrParLevel2[dd].X = 1;
                _intrParLevel2[dd].Y = ((dd * 2f) / (N - 1)) - 1;
                _intrParLevel4[dd].X = -1;
                _intrParLevel4[dd].Y = _intrParLevel2[dd].Y;
            }


            // Each intrinsic pair is turned into a point relative to the four corners in vectemp.
            // This gives the physical sample positions on each side.
            Vector3[] natCoord1 = ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(_intrParLevel1, vectemp);
            Vector3[] natCoord2 = ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(_intrParLevel2, vectemp);
            Vector3[] natCoord3 = ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(_intrParLevel3, vectemp);
            Vector3[] natCoord4 = ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(_intrParLevel4, vectemp);

            // Side values start at 0 and stay 0 for any sample that lies inside no spring polygon.
            float[] valp0F = new float[M];
            float[] valp1F = new float[N];
            float[] valp2F = new float[M];
            float[] valp3F = new float[N];

            Interface inter;

            ResponseTypeEnum resptype = ModelDrawer.ResponseType;
            // Only these ten response types fill the grid; any other type returns all zeros.
            switch (resptype)
            {
                case ResponseTypeEnum.tauts:
                case ResponseTypeEnum.tautn:
                case ResponseTypeEnum.apresw:
                case ResponseTypeEnum.apresn:
                case ResponseTypeEnum.sigman:
                case ResponseTypeEnum.sigmaw:
                case ResponseTypeEnum.sigmas:
                case ResponseTypeEnum.sigmae:
                case ResponseTypeEnum.tautw:
                case ResponseTypeEnum.taute:
                    // Every spring of every interface attached to side 1 is tested against every
                    // side-1 sample. If several springs contain the same sample, the one visited
                    // last sets its value.
                    foreach (int i in fiber.Interfaces1)
                    {
                        inter = collectionInterfaces.Get(i).GetAs<Interface>();
                        cc = 0;
                        for (; cc < inter.Ncol; cc++)
                        {
                            dd = 0;
                            for (; dd < inter.Nrow; dd++)
                            {
                                int idx = inter.idx(dd, cc);
                                Vector3[] point = inter.GetSpringCoordinate(idx);
                                for (int i2 = 0; i2 < natCoord1.Count<Vector3>(); i2++)
                                {
                                    if (Operations.puntoInternoAPoligono(point, natCoord1[i2], -1)) valp0F[i2] = inter.Trasv_1[idx].GetValueMap();
                                }
                            }
                        }
                    }
                    // Side 2 walks rows in the outer loop and columns in the inner one, the
                    // reverse of the other sides. This decides which overlapping spring is visited
                    // last.
                    foreach (int i in fiber.Interfaces2)
                    {
                        inter = collectionInterfaces.Get(i).GetAs<Interface>();
                        dd = 0;
                        for (; dd < inter.Nrow; dd++)
                        {
                            cc = 0;
                            for (; cc < inter.Ncol; cc++)
                            {
                                int idx = inter.idx(dd, cc);
                                Vector3[] point = inter.GetSpringCoordinate(idx);
                                for (int i2 = 0; i2 < natCoord2.Count<Vector3>(); i2++)
                                {
                                    if (Operations.puntoInternoAPoligono(point, natCoord2[i2], -1)) valp1F[i2] = inter.Trasv_1[idx].GetValueMap();
                                }
                            }
                        }
                    }
                    foreach (int i in fiber.Interfaces3)
                    {
                        inter = collectionInterfaces.Get(i).GetAs<Interface>();
                        cc = 0;
                        for (; cc < inter.Ncol; cc++)
                        {
                            dd = 0;
                            for (; dd < inter.Nrow; dd++)
                            {

                                int idx = inter.idx(dd, cc);
                                Vector3[] point = inter.GetSpringCoordinate(idx);
                                for (int i2 = 0; i2 < natCoord3.Count<Vector3>(); i2++)
                                {
                                    if (Operations.puntoInternoAPoligono(point, natCoord3[i2], -1)) valp2F[i2] = inter.Trasv_1[idx].GetValueMap();
                                }
                            }
                        }
                    }
                    foreach (int i in fiber.Interfaces4)
                    {
                        inter = collectionInterfaces.Get(i).GetAs<Interface>();
                        cc = 0;
                        for (; cc < inter.Ncol; cc++)
                        {
                            dd = 0;
                            for (; dd < inter.Nrow; dd++)
                            {
                                int idx = inter.idx(dd, cc);
                                Vector3[] point = inter.GetSpringCoordinate(idx);
                                for (int i2 = 0; i2 < natCoord4.Count<Vector3>(); i2++)
                                {
                                    if (Operations.puntoInternoAPoligono(point, natCoord4[i2], -1)) valp3F[i2] = inter.Trasv_1[idx].GetValueMap();
                                }
                            }
                        }
                    }
                    // Grid point (cc, dd) uses the same intrinsic spacing as the side samples. It
                    // is therefore bounded by column dd of sides 1 and 3 and by row cc of sides 2
                    // and 4.
                    cc = 0;
                    for (; cc < N; cc++)
                    {
                        dd = 0;
                        for (; dd < M; dd++)
                        {
                            var info = new Vector2((dd * 2f / (M - 1)) - 1, (cc * 2f) / (N - 1) - 1);
                            var naturalcoord = ComputationalElementsOperations.IntrinsicOperations.GetNaturalCoordinate(new[] { info }, vectemp).First();
                            // Values are stored at cc·M + dd. For example, with N=2 and M=3, row
                            // 1, column 2 goes to index 5.
                            val[(cc * M) + dd] = GetValueByInterpolation(valp0F[dd], valp1F[cc], valp2F[dd], valp3F[cc], natCoord1[dd], natCoord2[cc], natCoord3[dd], natCoord4[cc], naturalcoord);
                        }
                    }
                    break;
            }

            _intrParLevel1 = null;
            _intrParLevel2 = null;
            _intrParLevel3 = null;
            _intrParLevel4 = null;
            natCoord1 = null;
            natCoord2 = null;
            natCoord3 = null;
            natCoord4 = null;
            valp0F = null;
            valp1F = null;
            valp2F = null;
            valp3F = null;

            return val;
        }

        /// <summary>
        /// Interpolates a grid value from the four side samples of its row and column, chosen by
        /// the current response type. v1 and v3 pair with p1 and p3 on sides 1 and 3; v2 and v4
        /// pair with p2 and p4 on sides 2 and 4.
        /// </summary>
        private static float GetValueByInterpolation(float v1, float v2, float v3, float v4, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, Vector3 p)
        {
            float val = 0;
            switch (ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.tauts:
                    // Linear in distance from p1: v1 + (v3 − v1)·|p − p1| / |p3 − p1|. For
                    // example, v1=2, v3=6, |p3−p1|=10 and |p−p1|=5 give 4.
                    val = v1 + ((v3 - v1) / (p3 - p1).Length()) * ((p - p1).Length());
                    break;
                case ResponseTypeEnum.tautn:
                    // The same linear rule runs across the other direction, from p2 on side 2
                    // toward p4 on side 4.
                    val = v2 + ((v4 - v2) / (p4 - p2).Length()) * ((p - p2).Length());
                    break;
                case ResponseTypeEnum.apresw:
                    val = v1 + ((v3 - v1) / (p3 - p1).Length()) * ((p - p1).Length());
                    break;
                case ResponseTypeEnum.apresn:
                    val = v2 + ((v4 - v2) / (p4 - p2).Length()) * ((p - p2).Length());
                    break;
                case ResponseTypeEnum.sigman:
                    // sigman and taute add the interpolations in both directions, so both v1 and
                    // v2 appear in the sum.
                    val = v1 + ((v3 - v1) / (p3 - p1).Length()) * ((p - p1).Length()) +
                        v2 + ((v4 - v2) / (p4 - p2).Length()) * ((p - p2).Length());
                    // The sigma types, tautw and taute are clamped so that negative results become
                    // 0. tauts, tautn, apresw and apresn keep their sign.
                    if (val < 0)
                        val = 0;
                    break;
                case ResponseTypeEnum.sigmaw:
                    val = v1 + ((v3 - v1) / (p3 - p1).Length()) * ((p - p1).Length());
                    if (val < 0)
                        val = 0;
                    break;
                case ResponseTypeEnum.sigmas:
                    val = v2 + ((v4 - v2) / (p4 - p2).Length()) * ((p - p2).Length());
                    if (val < 0)
                        val = 0;
                    break;
                case ResponseTypeEnum.sigmae:
                    val = v1 + ((v3 - v1) / (p3 - p1).Length()) * ((p - p1).Length());
                    if (val < 0)
                        val = 0;
                    break;
                case ResponseTypeEnum.tautw:
                    val = v2 + ((v4 - v2) / (p4 - p2).Length()) * ((p - p2).Length());
                    if (val < 0)
                        val = 0;
                    break;
                case ResponseTypeEnum.taute:
                    val = v1 + ((v3 - v1) / (p3 - p1).Length()) * ((p - p1).Length()) +
                        v2 + ((v4 - v2) / (p4 - p2).Length()) * ((p - p2).Length());
                    if (val < 0)
                        val = 0;
                    break;
            }
            // Any response type not listed leaves the value at 0.
            return val;

        }
    }
}
