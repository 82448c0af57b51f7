/*
 * Builds the corner positions of a four-node shell element and draws its faces, either in their
 * reference position or moved by the current displacements. Both GetPatchVertices overloads read
 * node positions from the model singleton. They can pull each corner toward the centroid G by a
 * shrink fraction and can push it along that corner's normal by half its thickness; one overload
 * takes these settings as arguments, the other reads them from
 * ModelManagement.ModelDrawer.QuadSettings. DrawDisplacements draws one surface when the element
 * is not extruded, and otherwise a solid with a top face, a bottom face and four sides. On the
 * solid it colors corners from response values, or colors faces with textures kept in Textures, or
 * uses one plain color. Between calls it shares state through valueTop and valueBottom, Textures,
 * Patch's map limits and the ModelDrawer flags that decide whether values, limits and textures are
 * rebuilt or reused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;

namespace Objects
{
    /// <summary>
    /// Oggetto Quad costituito da quattro nodi
    /// </summary>
    public partial class Quad : ComputationalElement
    {
        /// <summary>
        /// Restituisce i vertici della parte di superficie compresa fra i nodi indicati
        /// </summary>
        /// <param name="NodeKey1">Chiave del primo nodo</param>
        /// <param name="NodeKey2">Chiave del secondo nodo</param>
        /// <param name="NodeKey3">Chiave del terzo nodo</param>
        /// <param name="NodeKey4">Chiave del quarto nodo</param>
        /// <param name="IsExtruded">Stato dell'estrusione</param>
        /// <param name="IsShrink">Stato dell'effetto rastremazione</param>
        /// <param name="ShrinkDistance">Distanza tra le facce nell'effetto shrink</param>
        /// <returns>I vertici della superficie</returns>
        private Vector3[] GetPatchVertices(Int32 NodeKey1, Int32 NodeKey2, Int32 NodeKey3, Int32 NodeKey4,
            bool IsExtruded, bool IsShrink, float ShrinkDistance)
        {

            // NodeKey1..NodeKey4 are used as local corner indices into NodeKeys, Normal and
            // Thickness, not as node keys, so each one must lie in 0..3.
            ModelLibrary.Collections collections;
            float sign = 1;
            Vector3[] vertices = new Vector3[4];

            collections = ModelLibrary.Model.GetIstance().Collections;
            // The offset direction depends on corner order: indices (0,1,2,3) keep sign at +1 and
            // give the face half a thickness along the normal, while (3,2,1,0) gives sign -1 and
            // the face on the opposite side.
            if (NodeKey1 > NodeKey4)
            {
                sign = -1;
            }

            // Extrusion moves each corner off the mid-surface, and shrink pulls it toward the
            // centroid; the four branches below cover each combination of the two flags.
            if (IsExtruded)
            {
                if (IsShrink)
                {
                    // P + s*(G - P) moves node P the fraction s of the way to G. For example, s =
                    // 0.1, P = (0,0,0) and G = (1,1,0) give (0.1,0.1,0); a thickness of 0.2,
                    // normal (0,0,1) and sign +1 then add 0.1 in z.
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey1], sign * 0.5F * this.Thickness[NodeKey1]);
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey2], sign * 0.5F * this.Thickness[NodeKey2]);
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey3], sign * 0.5F * this.Thickness[NodeKey3]);
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey4], sign * 0.5F * this.Thickness[NodeKey4]);
                }
                else
                {
                    // Without shrink each corner keeps the node position and gets only the signed
                    // half-thickness offset along its own normal.
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point
                        + Vector3.Multiply(this.Normal[NodeKey1], sign * 0.5F * this.Thickness[NodeKey1]);
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point
                        + Vector3.Multiply(this.Normal[NodeKey2], sign * 0.5F * this.Thickness[NodeKey2]);
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point
                        + Vector3.Multiply(this.Normal[NodeKey3], sign * 0.5F * this.Thickness[NodeKey3]);
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point
                        + Vector3.Multiply(this.Normal[NodeKey4], sign * 0.5F * this.Thickness[NodeKey4]);
                }
            }
            else
            {
                // Without extrusion the sign and thicknesses play no part, and the corners stay on
                // the mid-surface.
                if (IsShrink)
                {
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point);
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point);
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point);
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point +
                        ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point);
                }
                else
                {
                    // The corners are the node positions as stored, in the order the indices were
                    // given.
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point;
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point;
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point;
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point;
                }
            }

            // A new four-element array is returned on every call, in the order NodeKey1..NodeKey4.
            return vertices;

        }
        /// <summary>
        /// Disegna una faccia della mesh
        /// </summary>
        /// <param name="texture">Matrice di immagine associata alla faccia</param>
        /// <param name="NodeKey1">Chiave del primo nodo della faccia</param>
        /// <param name="NodeKey2">Chiave del secondo nodo della faccia</param>
        /// <param name="NodeKey3">Chiave del terzo nodo della faccia</param>
        /// <param name="NodeKey4">Chiave del quarto nodo della faccia</param>
        private void DrawPatch(Texture2D texture, float scaleFactor, Int32 NodeKey1, Int32 NodeKey2, Int32 NodeKey3, Int32 NodeKey4)
        {
            // With five arguments this call resolves to the overload that reads QuadSettings, with
            // Shrink set to true, so shrink, extrusion and distance come from the current drawing
            // settings.
            Vector3[] vertices = this.GetPatchVertices(NodeKey1, NodeKey2, NodeKey3, NodeKey4, true);
            // The texture and scaleFactor go straight to Patch.Draw together with the four
            // corners.
            Patch.Draw(ref vertices, texture, scaleFactor);
            vertices = null;
        }
        /// <summary>
        /// Restituisce i vertici della parte di superficie compresa fra i nodi indicati
        /// </summary>
        /// <param name="NodeKey1">Chiave del primo nodo</param>
        /// <param name="NodeKey2">Chiave del secondo nodo</param>
        /// <param name="NodeKey3">Chiave del terzo nodo</param>
        /// <param name="NodeKey4">Chiave del quarto nodo</param>
        /// <returns>I vertici della superficie</returns>
        private Vector3[] GetPatchVertices(Int32 NodeKey1, Int32 NodeKey2, Int32 NodeKey3, Int32 NodeKey4, bool Shrink = true)
        {
            // Works like the seven-parameter overload, but the extrusion flag, shrink flag and
            // shrink distance come from ModelManagement.ModelDrawer.QuadSettings at the moment of
            // the call.
            ModelLibrary.Collections collections;
            float sign = 1;
            Vector3[] vertices = new Vector3[4];

            collections = ModelLibrary.Model.GetIstance().Collections;

            // As in the other overload, a first index greater than the fourth flips the thickness
            // offset to the other side of the mid-surface.
            if (NodeKey1 > NodeKey4)
            {
                sign = -1;
            }

            if (ModelManagement.ModelDrawer.QuadSettings.IsExtruded)
            {
                // Here Shrink can turn shrinking off even when QuadSettings.IsShrink is set;
                // passing false gives the extruded face at the full node positions.
                if (Shrink && ModelManagement.ModelDrawer.QuadSettings.IsShrink)
                {
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey1], sign * 0.5F * this.Thickness[NodeKey1]);
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey2], sign * 0.5F * this.Thickness[NodeKey2]);
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey3], sign * 0.5F * this.Thickness[NodeKey3]);
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point)
                        + Vector3.Multiply(this.Normal[NodeKey4], sign * 0.5F * this.Thickness[NodeKey4]);
                }
                else
                {
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point
                        + Vector3.Multiply(this.Normal[NodeKey1], sign * 0.5F * this.Thickness[NodeKey1]);
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point
                        + Vector3.Multiply(this.Normal[NodeKey2], sign * 0.5F * this.Thickness[NodeKey2]);
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point
                        + Vector3.Multiply(this.Normal[NodeKey3], sign * 0.5F * this.Thickness[NodeKey3]);
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point
                        + Vector3.Multiply(this.Normal[NodeKey4], sign * 0.5F * this.Thickness[NodeKey4]);
                }
            }
            else
            {
                // This branch checks QuadSettings.IsShrink alone, so the Shrink argument has no
                // effect on a quad that is not extruded.
                if (ModelManagement.ModelDrawer.QuadSettings.IsShrink)
                {
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point);
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point);
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point);
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (this.G - collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point);
                }
                else
                {
                    // Node positions are used as they are, with no shrink or thickness offset.
                    vertices[0] = collections.Nodes.Collection[this.NodeKeys[NodeKey1]].Point;
                    vertices[1] = collections.Nodes.Collection[this.NodeKeys[NodeKey2]].Point;
                    vertices[2] = collections.Nodes.Collection[this.NodeKeys[NodeKey3]].Point;
                    vertices[3] = collections.Nodes.Collection[this.NodeKeys[NodeKey4]].Point;
                }
            }

            return vertices;

        }

        /// <summary>
        /// [LEFT]
        /// </summary>
        public Vector3[] vectempTop
        {
            // Each call builds a new array of the four corners moved along the normal by +0.5 ×
            // thickness; shrink and the sign rule of GetPatchVertices are not applied.
            get
            {
                Vector3[] vectemp = new Vector3[4];
                ModelLibrary.Collections collections = ModelLibrary.Model.GetIstance().Collections;
                Objects.Quad quad = this;

                for (int i = 0; i < 4; i++)
                {
                    // If a node key is not found, that corner stays at Vector3.Zero, the default
                    // value for a new array element.
                    if (collections.Nodes.Get(quad.NodeKeys[i]) != null)
                    {
                        // For example, a node at (1,0,0) with thickness 0.4 and normal (0,0,1)
                        // gives (1,0,0.2).
                        vectemp[i] = collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point + 0.5F * quad.Thickness[i] * quad.Normal[i];
                    }
                }

                return vectemp;
            }
        }
        /// <summary>
        /// [Right]
        /// </summary>
        public Vector3[] vectempBottom
        {
            // Mirrors vectempTop, moving each corner by -0.5 × thickness along its normal, so the
            // two arrays are a thickness apart.
            get
            {
                Vector3[] vectemp = new Vector3[4];
                ModelLibrary.Collections collections = ModelLibrary.Model.GetIstance().Collections;
                Objects.Quad quad = this;
                
                for (int i = 0; i < 4; i++)
                {
                    if (collections.Nodes.Get(quad.NodeKeys[i]) != null)
                    {
                        // The same node as before, at (1,0,0) with thickness 0.4 and normal
                        // (0,0,1), gives (1,0,-0.2) here.
                        vectemp[i] = collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point - 0.5F * quad.Thickness[i] * quad.Normal[i];
                    }
                }
                
                return vectemp;
            }
        }
        /// <summary>
        /// Disegna le componenti di spostamento dell'oggetto Shell
        /// </summary>
        /// <param name="color">colore da usare per il disegno de</param>
        /// <param name="Alpha">opacità da applicare al colore</param>
        /// <param name="ScaleFactor">fattore di scala da applicare agli spostamenti</param>
        public void DrawDisplacements(Color color, float Alpha, float ScaleFactor)
        {
            Objects.Quad quad = this;
            ModelLibrary.Collections collections = ModelLibrary.Model.GetIstance().Collections;
            Vector3[] nodes;
            int i, j;

            // A quad that is not extruded is drawn as a single surface with a black outline, and
            // the method returns without reaching the solid path below.
            if (!ModelManagement.ModelDrawer.QuadSettings.IsExtruded)
            {
                #region Quad Senza Estrusione
                nodes = new Vector3[4];

                if (ModelManagement.ModelDrawer.QuadSettings.IsShrink)
                {
                    for (i = 0; i < 4; i++)
                    {
                        // The shrink step is the same as in GetPatchVertices, P +
                        // ShrinkDistance*(G - P), done for each of the four corners.
                        nodes[i] = collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point +
                            ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (quad.G - collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point);
                    }
                }
                else
                {
                    for (i = 0; i < 4; i++)
                    {
                        nodes[i] = collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point;
                    }
                }

                // The array returned by DisplacementsCurrent for ScaleFactor replaces the corners,
                // so the outline and surface are drawn at those positions.
                nodes = this.DisplacementsCurrent(ScaleFactor, nodes);
                Polyline.Draw(ref nodes, true, Color.Black, false);
                Patch.Draw(ref nodes, color, Alpha);
                // The same face is drawn a second time with the corners in reverse order
                // (0,3,2,1), which gives the opposite winding.
                Patch.Draw(nodes[0], nodes[3], nodes[2], nodes[1], color, Alpha);
                nodes = null;
                #endregion
                return;
            }
            #region Quad Con Estrusione
            // The extruded element gets a top and a bottom face, each at half a thickness along or
            // against the corner normals, and four side faces join them.
            Vector3[] nodesTop = new Vector3[4];
            Vector3[] nodesBottom = new Vector3[4];
            ColorModeEnum colorModeEnum = ColorModeEnum.StressStrainVonMisesArgb;
            bool useColorMap = false;
            float[] values = null;
            float[] bottomValues = null;
            Color[] topColors = null;
            Color[] bottomColors = null;

            // In every corner the shrink toward G comes first and the thickness offset is added
            // after it, so top and bottom stay exactly one thickness apart.
            if (ModelManagement.ModelDrawer.QuadSettings.IsShrink)
            {
                for (i = 0; i < 4; i++)
                {
                    nodesTop[i] = collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (quad.G - collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point)
                        + 0.5F * quad.Thickness[i] * quad.Normal[i];
                    nodesBottom[i] = collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point +
                        ModelManagement.ModelDrawer.QuadSettings.ShrinkDistance * (quad.G - collections.Nodes.Get(quad.NodeKeys[i]).GetAs<Objects.Node>().Point)
                        - 0.5F * quad.Thickness[i] * quad.Normal[i];
                }
            }
            else
            {
                for (j = 0; j < 4; j++)
                {
                    nodesTop[j] = collections.Nodes.Get(quad.NodeKeys[j]).GetAs<Objects.Node>().Point + 0.5F * quad.Thickness[j] * quad.Normal[j];
                    nodesBottom[j] = collections.Nodes.Get(quad.NodeKeys[j]).GetAs<Objects.Node>().Point - 0.5F * quad.Thickness[j] * quad.Normal[j];
                }
            }

            // useColorMap picks colors per corner (true) or textures per face (false). With
            // ColorMapResolution false it is always true; with it true, it is true only for stress
            // or strain tokens that are not computed-value tokens.
            if (DefaultValues.ColorMapResolution)
            {
                if (ModelManagement.ModelDrawer.ResponseType.IsStressToken() || ModelManagement.ModelDrawer.ResponseType.IsStrainToken())
                {
                    if (!ModelManagement.ModelDrawer.ResponseType.IsComputedValueToken())
                    {
                        useColorMap = true;
                    }
                }
            }
            else
            {
                useColorMap = true;
            }

            // Response colors or textures are used only for stress, strain or depth response
            // types; any other type goes to the plain color drawing at the end.
            if (ModelManagement.ModelDrawer.ResponseType.IsStressToken() || ModelManagement.ModelDrawer.ResponseType.IsStrainToken() || ModelManagement.ModelDrawer.ResponseType.IsDepthToken())
            {
                colorModeEnum = DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelManagement.ModelDrawer.ResponseType);

                if (useColorMap)
                {
                    // One color per corner is used for the top face and one per corner for the
                    // bottom face.
                    topColors = new Microsoft.Xna.Framework.Color[4];
                    bottomColors = new Microsoft.Xna.Framework.Color[4];

                    switch (ModelManagement.ModelDrawer.ResponseType)
                    {
                        case ResponseTypeEnum.Displacements:

                            values = new float[4];
                            bottomValues = new float[4];
                            // The corner value is the length of the vector that
                            // DisplacementsCurrent returns at scale 1 with the extra flag set,
                            // computed separately for the top and bottom corners.
                            Vector3[] aTop = DisplacementsCurrent(1F, nodesTop, true);
                            Vector3[] aBottom = DisplacementsCurrent(1F, nodesBottom, true);
                            for (int l = 0; l < 4; l++)
                            {
                                values[l] = aTop[l].Length();
                                bottomValues[l] = aBottom[l].Length();
                            }
                            aTop = null;
                            aBottom = null;
                            break;

                        // Same as the case above, but each corner takes only the X component of
                        // the returned vector.
                        case ResponseTypeEnum.MapDisplacementsX:

                            values = new float[4];
                            bottomValues = new float[4];
                            Vector3[] aTopX = DisplacementsCurrent(1F, nodesTop, true);
                            Vector3[] aBottomX = DisplacementsCurrent(1F, nodesBottom, true);
                            for (int l = 0; l < 4; l++)
                            {
                                values[l] = aTopX[l].X;
                                bottomValues[l] = aBottomX[l].X;
                            }
                            aTopX = null;
                            aBottomX = null;
                            break;
                        // Uses the Y component in place of the length.
                        case ResponseTypeEnum.MapDisplacementsY:

                            values = new float[4];
                            bottomValues = new float[4];
                            Vector3[] aTopY = DisplacementsCurrent(1F, nodesTop, true);
                            Vector3[] aBottomY = DisplacementsCurrent(1F, nodesBottom, true);
                            for (int l = 0; l < 4; l++)
                            {
                                values[l] = aTopY[l].Y;
                                bottomValues[l] = aBottomY[l].Y;
                            }
                            aTopY = null;
                            aBottomY = null;
                            break;
                        // Uses the Z component in place of the length.
                        case ResponseTypeEnum.MapDisplacementsZ:

                            values = new float[4];
                            bottomValues = new float[4];
                            Vector3[] aTopZ = DisplacementsCurrent(1F, nodesTop, true);
                            Vector3[] aBottomZ = DisplacementsCurrent(1F, nodesBottom, true);
                            for (int l = 0; l < 4; l++)
                            {
                                values[l] = aTopZ[l].Z;
                                bottomValues[l] = aBottomZ[l].Z;
                            }
                            aTopZ = null;
                            aBottomZ = null;
                            break;

                        case ResponseTypeEnum.Sigma:

                            values = new float[4];
                            bottomValues = new float[4];
                            // All eight corners get one element-wide value, so the solid is drawn
                            // in a single map color.
                            float sigma = this.GetValueForColorMapSigma();
                            for (int l = 0; l < 4; l++)
                            {
                                values[l] = sigma;
                                bottomValues[l] = sigma;
                            }

                            break;

                        default:

                            // When UpdateColorMap is set, values are computed again for face 0
                            // (top) and face 1 (bottom) and cached. When it is not set, the arrays
                            // cached by an earlier call are reused.
                            if (ModelManagement.ModelDrawer.UpdateColorMap)
                            {
                                // GetColorMapValues takes the resolutions by reference, so they
                                // are set to -1 before each call.
                                int resolutionX = -1;
                                int resolutionY = -1;
                                values = this.GetColorMapValues(nodesTop, nodesBottom, 0, ref resolutionX, ref resolutionY);
                                // A null result is replaced by four zeros, so the color loop below
                                // always has a value for each corner.
                                if (values == null)
                                {
                                    values = new float[4];
                                }

                                this.valueTop = values;

                                // The values written by the first call are cleared so the bottom
                                // face starts from the same -1 inputs.
                                resolutionX = resolutionY = -1;
                                bottomValues = this.GetColorMapValues(nodesTop, nodesBottom, 1, ref resolutionX, ref resolutionY);
                                if (bottomValues == null)
                                {
                                    bottomValues = new float[4];
                                }

                                this.valueBottom = bottomValues;

                            }
                            else
                            {
                                values = this.valueTop;
                                bottomValues = this.valueBottom;
                            }

                            break;
                    }

                    // For each corner, the values are first reported to Patch.SetMapValues when
                    // UpdateLimits is set. Each value is then turned into a color between
                    // Patch.MapMinValue and Patch.MapMaxValue in the chosen color mode.
                    for (int l = 0; l < 4; l++)
                    {
                        if (ModelManagement.ModelDrawer.UpdateLimits)
                        {
                            Patch.SetMapValues(values[l]);
                            Patch.SetMapValues(bottomValues[l]);
                        }

                        topColors[l] = CustomConverter.GetXNAColorFromValue(values[l], Patch.MapMaxValue, Patch.MapMinValue, colorModeEnum);
                        bottomColors[l] = CustomConverter.GetXNAColorFromValue(bottomValues[l], Patch.MapMaxValue, Patch.MapMinValue, colorModeEnum);
                    }

                }
                else
                {
                    // Textures are built only on calls where UpdateColorMap or
                    // BuildTextureColorMap is set. On other calls the textures kept in Textures
                    // are drawn further down.
                    if (ModelManagement.ModelDrawer.UpdateColorMap || ModelManagement.ModelDrawer.BuildTextureColorMap)
                    {
                        // With no interfaces in the model the method returns here, and nothing is
                        // drawn for this element on this call.
                        if (collections.Interfaces.Count == 0)
                        {
                            return;
                        }

                        int resolutionX;
                        int resolutionY;
                        float[] values2 = null;
                        Color[] colors;

                        // This overwrites the shrunk corners with unshrunk ones, so the sampling
                        // and the drawing later in this call use positions without shrink.
                        if (ModelManagement.ModelDrawer.QuadSettings.IsShrink)
                        {
                            for (int ij = 0; ij < 4; ij++)
                            {
                                nodesTop[ij] = collections.Nodes.Get(quad.NodeKeys[ij]).GetAs<Objects.Node>().Point + 0.5F * quad.Thickness[ij] * quad.Normal[ij];
                                nodesBottom[ij] = collections.Nodes.Get(quad.NodeKeys[ij]).GetAs<Objects.Node>().Point - 0.5F * quad.Thickness[ij] * quad.Normal[ij];
                            }
                        }

                        resolutionX = 0;
                        resolutionY = 0;
                        colors = null;

                        // There are six faces: index 0 is the top, 1 is the bottom, and 2 to 5 are
                        // the sides from corner pairs 0-1, 1-2, 2-3 and 3-0, the same numbering
                        // the texture drawing uses.
                        for (int index = 0; index < 6; index++)
                        {
                            values2 = this.GetColorMapValues(nodesTop, nodesBottom, index, ref resolutionX, ref resolutionY);

                            if (values2 == null)
                            {
                                // A face with no values loses its texture and is later drawn in
                                // the plain color.
                                this.Textures[index] = null;
                                continue;
                            }
                            else
                            {
                                if (ModelManagement.ModelDrawer.UpdateLimits)
                                {
                                    // GetColorMapValues returns a grid of resolutionX ×
                                    // resolutionY values. For example, an 8 × 4 grid gives 32
                                    // values, and each one is reported to the map limits.
                                    for (int ij = 0; ij < (resolutionX * resolutionY); ij++)
                                    {
                                        Patch.SetMapValues(values2[ij]);
                                    }
                                }

                                // If only UpdateColorMap is set, new textures are not built, and a
                                // face whose values were not null keeps the texture it had before.
                                if (ModelManagement.ModelDrawer.BuildTextureColorMap)
                                {
                                    colors = new Color[resolutionX * resolutionY];

                                    for (int ij = 0; ij < resolutionX * resolutionY; ij++)
                                    {
                                        colors[ij] = CustomConverter.GetXNAColorFromValue(values2[ij], Patch.MapMaxValue, Patch.MapMinValue, colorModeEnum);
                                    }

                                    // The texture has resolutionX × resolutionY texels, one for
                                    // each value, and is stored by face index for later calls.
                                    this.Textures[index] = Patch.GetTexture2d(resolutionX, resolutionY, colors);
                                }
                            }
                        }
                    }

                }
            }

            // Outlines are drawn only when DefaultValues.DrawContour is set and Polyline.DontDraw
            // is not set.
            bool isContourDrawable = true;

            if (!DefaultValues.DrawContour)
            {
                isContourDrawable = false;
            }

            if (Polyline.DontDraw)
            {
                isContourDrawable = false;
            }

            // The displacements are applied only after the values above were taken at the
            // undisplaced corners, so every face below is drawn in the displaced position.
            nodesTop = DisplacementsCurrent(ScaleFactor, nodesTop);
            nodesBottom = DisplacementsCurrent(ScaleFactor, nodesBottom);

            if (ModelManagement.ModelDrawer.ResponseType.IsStressToken() || ModelManagement.ModelDrawer.ResponseType.IsStrainToken() || ModelManagement.ModelDrawer.ResponseType.IsDepthToken())
            {
                if (useColorMap)
                {
                    #region Drawing for ColorMap super defined resolution
                    // A selected element shows every corner in ColorSelected; the values are still
                    // passed to Patch.Draw.
                    if (quad.Selected)
                    {
                        for (int ij = 0; ij < 4; ij++)
                        {
                            topColors[ij] = ModelManagement.ModelDrawer.ColorSelected;
                            bottomColors[ij] = ModelManagement.ModelDrawer.ColorSelected;
                        }

                    }

                    // The bottom face gets an extra false argument that the top face call does not
                    // take.
                    Patch.Draw(nodesTop, topColors, values, Alpha);
                    Patch.Draw(nodesBottom, bottomColors, bottomValues, Alpha, false);
                    // The four side faces join corners 0-1, 1-2, 2-3 and then 3-0, which wraps
                    // around to close the ring.
                    DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 0, 1, topColors, bottomColors, values, bottomValues, Alpha);
                    DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 1, 2, topColors, bottomColors, values, bottomValues, Alpha);
                    DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 2, 3, topColors, bottomColors, values, bottomValues, Alpha);
                    DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 3, 0, topColors, bottomColors, values, bottomValues, Alpha);

                    if (isContourDrawable)
                    {
                        // The outline is made of both face rings plus the four edges that join top
                        // corner i to bottom corner i.
                        Polyline.Draw(ref nodesTop, true, Color.Black, false);
                        Polyline.Draw(ref nodesBottom, true, Color.Black, false);
                        for (int ij = 0; ij < 4; ij++)
                        {
                            Polyline.Draw(nodesTop[ij], nodesBottom[ij], Color.Black, 0F, false);
                        }
                    }
                    #endregion
                }
                else
                {
                    #region drawing for ColorMap resolution with Textures
                    // Faces are drawn here only on calls that rebuild nothing; a call that updates
                    // values or builds textures draws nothing in this branch.
                    if (!ModelManagement.ModelDrawer.UpdateColorMap && !ModelManagement.ModelDrawer.BuildTextureColorMap)
                    {
                        Vector3[] nodesToDisplay = null;
                        bool isContourToDraw = false;

                        for (int index = 0; index < 6; index++)
                        {
                            isContourToDraw = false;
                            // A face with no texture is drawn in the plain color passed in; a face
                            // with a texture is drawn with it further down.
                            if (this.Textures[index] == null)
                            {
                                switch (index)
                                {
                                    case 0:
                                        nodesToDisplay = nodesTop;
                                        Patch.Draw(ref nodesToDisplay, color, Alpha);
                                        isContourToDraw = true;
                                        break;
                                    case 1:
                                        nodesToDisplay = nodesBottom;
                                        Patch.Draw(ref nodesToDisplay, color, Alpha, false);
                                        isContourToDraw = true;
                                        break;
                                    case 2:
                                        // Each side face runs top i, top i+1, bottom i+1, bottom
                                        // i. For index 2 this is top 0, top 1, bottom 1, bottom 0.
                                        nodesToDisplay = new Vector3[] { nodesTop[0], nodesTop[1], nodesBottom[1], nodesBottom[0] };
                                        Patch.Draw(ref nodesToDisplay, color, Alpha, false);
                                        break;
                                    case 3:
                                        nodesToDisplay = new Vector3[] { nodesTop[1], nodesTop[2], nodesBottom[2], nodesBottom[1] };
                                        Patch.Draw(ref nodesToDisplay, color, Alpha, false);
                                        break;
                                    case 4:
                                        nodesToDisplay = new Vector3[] { nodesTop[2], nodesTop[3], nodesBottom[3], nodesBottom[2] };
                                        Patch.Draw(ref nodesToDisplay, color, Alpha, false);
                                        break;
                                    case 5:
                                        nodesToDisplay = new Vector3[] { nodesTop[3], nodesTop[0], nodesBottom[0], nodesBottom[3] };
                                        Patch.Draw(ref nodesToDisplay, color, Alpha, false);
                                        break;
                                    default: break;
                                }
                            }
                            else
                            {
                                switch (index)
                                {
                                    case 0:
                                        nodesToDisplay = nodesTop;
                                        // Textured faces pass 1F in the alpha position, so the
                                        // Alpha argument does not apply to them.
                                        Patch.Draw(ref nodesToDisplay, this.Textures[index], 1F);
                                        isContourToDraw = true;
                                        break;
                                    case 1:
                                        nodesToDisplay = nodesBottom;
                                        Patch.Draw(ref nodesToDisplay, this.Textures[index], 1F, false);
                                        isContourToDraw = true;
                                        break;
                                    case 2:
                                        nodesToDisplay = new Vector3[] { nodesTop[0], nodesTop[1], nodesBottom[1], nodesBottom[0] };
                                        Patch.Draw(ref nodesToDisplay, this.Textures[index], 1F, false);
                                        break;
                                    case 3:
                                        nodesToDisplay = new Vector3[] { nodesTop[1], nodesTop[2], nodesBottom[2], nodesBottom[1] };
                                        Patch.Draw(ref nodesToDisplay, this.Textures[index], 1F, false);
                                        break;
                                    case 4:
                                        nodesToDisplay = new Vector3[] { nodesTop[2], nodesTop[3], nodesBottom[3], nodesBottom[2] };
                                        Patch.Draw(ref nodesToDisplay, this.Textures[index], 1F, false);
                                        break;
                                    case 5:
                                        nodesToDisplay = new Vector3[] { nodesTop[3], nodesTop[0], nodesBottom[0], nodesBottom[3] };
                                        Patch.Draw(ref nodesToDisplay, this.Textures[index], 1F, false);
                                        break;
                                }
                            }

                            Color paint;
                            float thickness;

                            // Every face, the sides included, gets an outline whose color and line
                            // width depend on whether the element is selected.
                            if (!quad.Selected)
                            {
                                paint = ModelManagement.ModelDrawer.ColorNotSelected;
                                thickness = ModelManagement.ModelDrawer.ThicknessFine();
                            }
                            else
                            {
                                paint = ModelManagement.ModelDrawer.ColorSelected;
                                thickness = ModelManagement.ModelDrawer.ThicknessBold();
                            }

                            Polyline.Draw(ref nodesToDisplay, true, paint, thickness);

                            if (ModelManagement.ModelDrawer.ResponseType.IsStressToken() || ModelManagement.ModelDrawer.ResponseType.IsStrainToken())
                            {
                                // Only the top and bottom faces (isContourToDraw) get diagonal
                                // marks, and only when a Spring is attached.
                                if (isContourToDraw && this.Spring != null)
                                {
                                    // The absolute ratio is clamped to 1 and checked only for
                                    // being positive; any positive value is then replaced by 0.6,
                                    // so these marks always use the same gray, 60% of the way from
                                    // white to black.
                                    float lc = Math.Abs(this.Spring.GetUpOverUr());
                                    if (lc > 1) lc = 1;
                                    if (lc > 0)
                                    {
                                        lc = 0.6F;
                                        float radius = 1F * ModelManagement.ModelDrawer.ThicknessBold();
                                        Color color1 = Color.Lerp(Color.White, Color.Black, lc);
                                        // The two diagonals, corner 0 to 2 and corner 1 to 3, are
                                        // drawn as cones with the same radius at both ends, equal
                                        // to the bold line thickness.
                                        Cone.Draw(nodesToDisplay[0], nodesToDisplay[2], radius, radius, color1, 6, 1);
                                        Cone.Draw(nodesToDisplay[1], nodesToDisplay[3], radius, radius, color1, 6, 1);
                                    }
                                }
                            }

                            nodesToDisplay = null;
                        }
                    }
                    #endregion
                }
            }
            else
            {
                // The bottom face is passed in reverse order (3,2,1,0), so its winding is opposite
                // to that of the top face.
                Patch.Draw(ref nodesTop, color, Alpha);
                Patch.Draw(nodesBottom[3], nodesBottom[2], nodesBottom[1], nodesBottom[0], color, Alpha);
                // The side faces are drawn in the plain color, using the same four corner pairs
                // that the color map branch uses.
                this.DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 0, 1, color, Alpha);
                this.DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 1, 2, color, Alpha);
                this.DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 2, 3, color, Alpha);
                this.DrawDisplacementInterface(ref nodesTop, ref nodesBottom, 3, 0, color, Alpha);

                if (isContourDrawable)
                {
                    // This outline matches the color map branch: both face rings plus the four
                    // edges between top and bottom.
                    Polyline.Draw(ref nodesTop, true, Color.Black, false);
                    Polyline.Draw(ref nodesBottom, true, Color.Black, false);
                    for (int ij = 0; ij < 4; ij++)
                    {
                        Polyline.Draw(nodesTop[ij], nodesBottom[ij], Color.Black, 0F, false);
                    }
                }

                #region Termine di compressione e trazone
                if (ModelManagement.ModelDrawer.ResponseType.IsStressToken() || ModelManagement.ModelDrawer.ResponseType.IsStrainToken())
                {
                    if (quad.Spring != null)
                    {
                        // Diagonal marks are drawn only when the spring is in one of the listed
                        // phases; any other phase leaves the faces without them.
                        if (quad.Spring.Phase == PhaseEnum.CompressionNotFailed
                                || quad.Spring.Phase == PhaseEnum.CrackedTraction
                                || quad.Spring.Phase == PhaseEnum.CrackedTractionNotFailed
                                || quad.Spring.Phase == PhaseEnum.RuptureTraz
                                || quad.Spring.Phase == PhaseEnum.TractionNotFailed
                                || quad.Spring.Phase == PhaseEnum.RuptureTraz)
                        {
                            // The clamped ratio is the blend factor from white to black. A ratio
                            // of 0.25 gives a light gray 25% of the way, 3 is clamped to 1 and
                            // gives black, and 0 draws no cones.
                            float lc = Math.Abs(quad.Spring.GetUpOverUr());
                            if (lc > 1) lc = 1;
                            if (lc > 0)
                            {
                                float radius = 1F * ModelManagement.ModelDrawer.ThicknessBold();
                                Color color1 = Color.Lerp(Color.White, Color.Black, lc);
                                // The top face gets diagonals 0-2 and 1-3 as cones, and the next
                                // two calls draw the same pair on the bottom face.
                                Cone.Draw(nodesTop[0], nodesTop[2], radius, radius, color1, 6, 1);
                                Cone.Draw(nodesTop[1], nodesTop[3], radius, radius, color1, 6, 1);

                                Cone.Draw(nodesBottom[0], nodesBottom[2], radius, radius, color1, 6, 1);
                                Cone.Draw(nodesBottom[1], nodesBottom[3], radius, radius, color1, 6, 1);
                            }
                        }
                    }
                }
                #endregion
            }

            nodesTop = null;
            nodesBottom = null;
            #endregion
        }
    }
}
