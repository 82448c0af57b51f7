/*
 * Static helpers for a solid element given as a ring of bottom node keys (NodeKeysInf) and a
 * matching ring of top node keys (NodeKeysSup). They cover on-screen visibility, ray picking and
 * snapping, drawing of the six faces (optionally coloured by a response map), and insertion, copy
 * and deletion in the model collections. They also cover solver support: afference rows, lumped
 * mass, volume loads, mass and Excel rows. Init must run before most other members because it
 * fills VInt, the local reference system and the centroids Ginf, Gsup and G, which the drawing,
 * snapping, interface lookup and load code read back. DrawPatch calls Init itself when VInt is
 * still null. Face indices are shared across the file: 0–3 are the lateral faces, 4 is built from
 * NodeKeysInf and 5 from NodeKeysSup.
 */
using EventLoggerAndDebug;
using ExcelLibrary.Excel;
using MatrixManager;
using ModelLibrary;
using Objects;
using Objects.ConstitutiveLaw;
using Objects.Loads;
using Objects.Material;
using Objects.Others;
using Objects.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UtilityLibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using static UtilityLibrary.Matematics.Operations;
using UtilityLibrary.Tipi;
using Color = Microsoft.Xna.Framework.Color;
using Solid = Objects.Solid;
using Vector = MatrixManager.Vector;
using VectorGM = Microsoft.Xna.Framework.Vector3;

namespace ModelManagement.ComputationalElementsOperations
{
    public static class SolidOperations
    {
        /// <summary>
        /// Camera overload: only the camera's ViewDirection is used, and the decision is left to
        /// the overload below.
        /// </summary>
        internal static Boolean IsVisible(Collections Collections, Camera Camera, ViewTypeEnum ViewType, Solid s)
        {
            return IsVisible(Collections, Camera.ViewDirection, ViewType, s);
        }

        /// <summary>
        /// A solid starts visible only if the global solid toggle and its own Visible flag are both
        /// on. In View3D, or in any direction that ViewDirectionManager.Is3Dview reports as not 3D,
        /// every node is tested against the bottom and top drawing planes. Other 3D directions skip
        /// the plane test entirely. Finally, the geometric view hides solids owned by a parent
        /// element.
        /// </summary>
        internal static Boolean IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Solid s)
        {
            // Starting value; the plane test below can only turn it off, never on.
            Boolean IsVisibleSolid = ModelDrawer.SolidSettings.IsVisible && s.Visible;
            if (IsVisibleSolid)
            {
                if (ViewDirection == ViewDirectionEnum.View3D)
                {
                    Boolean Result = true;
                    // npoints counts the nodes that lie outside the band between the bottom and
                    // top drawing planes.
                    int npoints = 0;
                    for (int i = 0; i < s.NodeKeysInf.Count(); i++)
                    {
                        // Bottom ring tested first; nodes are looked up by key in
                        // Collections.Nodes.
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes[s.NodeKeysInf[i]].Point))
                            Result &= true;
                        else
                        {
                            Result &= false;
                            npoints++;
                        }

                    }
                    for (int i = 0; i < s.NodeKeysSup.Count(); i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[s.NodeKeysSup[i]].Point))
                            Result &= true;
                        else
                        {
                            Result &= false;
                            npoints++;
                        }

                    }
                    // Result is false exactly when npoints is at least 1, so the real condition is
                    // npoints > 1. One stray node out of eight keeps the solid visible; two or
                    // more hide it.
                    if (!Result && npoints > 1) { IsVisibleSolid = false; }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    Boolean Result = true;
                    int npoints = 0;
                    for (int i = 0; i < s.NodeKeysInf.Count(); i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[s.NodeKeysInf[i]].Point))
                            Result &= true;
                        else
                        {
                            Result &= false;
                            npoints++;
                        }
                    }
                    for (int i = 0; i < s.NodeKeysSup.Count(); i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[s.NodeKeysSup[i]].Point))
                            Result &= true;
                        else
                        {
                            Result &= false;
                            npoints++;
                        }
                    }
                    // Same rule as the 3D branch: the solid is hidden only when two or more nodes
                    // fall outside the drawing band.
                    if (!Result && npoints > 1) { IsVisibleSolid = false; }
                }
            }
            // In the geometric view, solids that belong to a parent element are hidden, so only
            // standalone solids show.
            if (ViewType == ViewTypeEnum.Geometric && s.ParentTypeElement != ElementTypeEnum.None)
                IsVisibleSolid = false;
            return IsVisibleSolid;
        }

        /// <summary>
        /// Returns true when the solid was rejected as a duplicate and false when it was added, so
        /// callers such as DoCopy treat true as an error. On success the solid goes into the model,
        /// is mirrored into the indirect selection, and then has its geometry built by Init.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, Solid s)
        {
            // CatchSame runs before Insert, so the new solid is never compared with itself.
            if (CatchSame(ref collections, s))
            {
                MessageBoxWindow.Show("Solid is coincident with another existing Solid!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                // On rejection, ModelSelector deletes whatever is held in the indirect selection
                // against these collections before the method reports the error.
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            collections.Solids.Insert(s);
            // The key comes from the indirect selection's own collection, so it is independent of
            // the solid's key in the model.
            int key = ModelSelector.CollectionsIndirectSelected.Solids.newKey;
            ModelSelector.CollectionsIndirectSelected.Solids.Collection.TryAdd(key, s);
            // Init must follow Insert so that VInt, the reference system and the centroids exist
            // before the solid is drawn or used by the solver.
            Init(collections, s);

            return false;
        }

        /// <summary>
        /// Two solids count as the same when the OrdinaVettore arrays built from the union of their
        /// bottom and top keys have equal length and are equal element by element. Union drops
        /// repeated keys first, so a key listed in both rings is counted once. Because the
        /// comparison goes index by index, a match depends on OrdinaVettore producing the same
        /// order for the same key set. An empty solid collection returns false at once.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, Solid _p)
        {
            if (Collections.Solids.Count == 0) return false;

            int[] WSnodekeys1;
            // Computed once for the candidate; only the existing solid's array is rebuilt on each
            // loop pass.
            int[] WSnodekeys2 = OrdinaVettore((_p.NodeKeysInf.ToArray().Union(_p.NodeKeysSup.ToArray())).ToArray());

            foreach (Solid s in Collections.Solids.Collection.Values)
            {

                WSnodekeys1 = new Int32[s.NodeKeysInf.Count()];
                WSnodekeys1 = OrdinaVettore((s.NodeKeysInf.ToArray().Union(s.NodeKeysSup.ToArray())).ToArray());

                Boolean trovato = true;
                // A different number of distinct keys rules out a match without comparing
                // elements.
                if (WSnodekeys2.Count() != WSnodekeys1.Count()) { continue; }

                for (int i = 0; i < WSnodekeys2.Count(); i++)
                    trovato &= (WSnodekeys1[i] == WSnodekeys2[i]);
                // The first matching solid ends the search; later solids are not examined.
                if (trovato)
                {
                    return true;
                }
                WSnodekeys1 = null;
            }
            return false;
        }

        /// <summary>
        /// Draws a solid in three stages: face 4 from the bottom ring, face 5 from the top ring,
        /// then one lateral face per bottom edge. Bottom and top faces are drawn with their outline
        /// suppressed, while lateral faces keep the default outline. When a response is shown,
        /// Alpha is replaced by ModelDrawer.AlphaUndeformed.
        /// </summary>
        public static void Draw(Solid q, Color BodyColor, Single Alpha, Color BorderColor, Single BorderThickness)
        {
            var Collections = Model.GetIstance().Collections;
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                Alpha = ModelDrawer.AlphaUndeformed;

            // Any solid bound to a master element is drawn red. It is drawn blue instead when the
            // master reference points back to the solid itself, by both key and type.
            if (q.MasterElementType != ElementTypeEnum.None)
            {
                BodyColor = Microsoft.Xna.Framework.Color.Red;
                if (q.MasterElementKey == q.Key && q.MasterElementType == q.TypeElem)
                    BodyColor = Microsoft.Xna.Framework.Color.Blue;
            }

            // XNA colour times a float scales every channel, alpha included, so the face colour
            // carries the transparency.
            var myColor = BodyColor * Alpha;

            // nodi inferiori
            DrawPatch(q, 4, q.NodeKeysInf, myColor, BorderColor, BorderThickness, isBottom: false, ShowContour: false);

            //nodi superiori
            DrawPatch(q, 5, q.NodeKeysSup, myColor, BorderColor, BorderThickness, isBottom: true, ShowContour: false);

            //lati laterali
            for (int i = 0; i < q.NodeKeysInf.Count(); i++)
            {
                // Each lateral face lists its corners as inf[id1], inf[id2], sup[id2], sup[id1],
                // which forms a closed quadrilateral around one vertical edge pair.
                List<int> NodeKeys = new List<int>();

                int id1;
                int id2;
                // The last bottom edge wraps to the first node. With four nodes, i = 3 gives id1 =
                // 3 and id2 = 0, so the face is inf3, inf0, sup0, sup3.
                if (i == q.NodeKeysInf.Count() - 1)
                {
                    id1 = i;
                    id2 = 0;
                }
                else
                {
                    id1 = i;
                    id2 = i + 1;
                }
                NodeKeys.Add(q.NodeKeysInf[id1]);
                NodeKeys.Add(q.NodeKeysInf[id2]);
                NodeKeys.Add(q.NodeKeysSup[id2]);
                NodeKeys.Add(q.NodeKeysSup[id1]);

                // The lateral face index is i, which matches the face rows 0–3 that Init stores in
                // VInt and that s.Textures and s.Interfaces are indexed by.
                DrawPatch(q, i, NodeKeys, myColor, BorderColor, BorderThickness, isBottom: true);
            }

            // Node markers are drawn only when exactly one element is selected, so large
            // selections are not cluttered with node glyphs.
            if (ModelSelector.NumOfElementsSelected == 1)
            {
                GeometryElementsOperations.NodeOperations.Draw(q.NodeKeysInf.ToArray(), q.Selected);
                GeometryElementsOperations.NodeOperations.Draw(q.NodeKeysSup.ToArray(), q.Selected);
            }
        }

        /// <summary>
        /// Draws one face patch. It first picks vertices (optionally shrunk), then computes
        /// per-vertex colours or a texture when the current response is a colour map, then
        /// displaces the vertices by the scaled response and fills the face. Last, when ShowContour
        /// is set, it draws only those outline edges not lying in the plane of a visible interface.
        /// idFace selects the cached texture and the interface list of this face.
        /// </summary>
        private static void DrawPatch(Solid s, int idFace, List<int> NodeKeys, Color myColor, Color BorderColor, Single BorderThickness, Boolean isBottom, Boolean ShowContour = true)
        {
            var Collections = Model.GetIstance().Collections;
            // Undeformed positions. The colour-map sampling below uses them before they are
            // replaced by displaced positions.
            Microsoft.Xna.Framework.Vector3[] vectemp = GetPatchVertices(ref Collections, s, NodeKeys, isBottom);
            float[] values = null;
            Color[] colors = null;

            Boolean isLocalDisplacement = false;
            Boolean isColorMap = false;
            // Only these nine response types colour a face. Local displacements colour each of the
            // four corners; the incremental and principal types listed here build a sampled
            // texture. Every other response type, including the remaining principal types, draws
            // the plain colour.
            switch (ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.DisplacementLocalX:
                case ResponseTypeEnum.DisplacementLocalY:
                case ResponseTypeEnum.DisplacementLocalZ:
                case ResponseTypeEnum.DisplacementLocalTotal:
                    isLocalDisplacement = true;
                    isColorMap = true;
                    break;
                case ResponseTypeEnum.DisplacementIncrementalX:
                case ResponseTypeEnum.DisplacementIncrementalY:
                case ResponseTypeEnum.PrincipalADN:
                case ResponseTypeEnum.PrincipalADT:
                case ResponseTypeEnum.PrincipalAT:
                    isColorMap = true;
                    break;
            }

            if (isColorMap)
            {
                // The colour ramp is chosen from the response type, and the same mode is used for
                // the vertex colours and the texture.
                var ColorMode = DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelDrawer.ResponseType);
                if (isLocalDisplacement)
                {
                    // With scale 1 and OnlyDispl true, each entry is the corner's displacement
                    // vector, Displ + Rot × (corner − G), not a displaced position.
                    var vectempUnderformed = DisplacementsCurrent(s, 1, vectemp, true);
                    // Exactly four slots, one per patch corner; the patch is taken to be a
                    // quadrilateral.
                    values = new float[4];
                    colors = new Color[4];
                    switch (ModelDrawer.ResponseType)
                    {
                        case ResponseTypeEnum.DisplacementLocalTotal:
                            for (int i = 0; i < 4; i++)
                            {
                                // When limits are being refreshed, each value first widens the map
                                // range through Patch.SetMapValues, so the colour on the next line
                                // is taken against a range that already includes it.
                                if (ModelDrawer.UpdateLimits)
                                    Patch.SetMapValues(vectempUnderformed[i].Length());
                                values[i] = vectempUnderformed[i].Length();
                                colors[i] = CustomConverter.GetXNAColorFromValue(vectempUnderformed[i].Length(), Patch.MapMaxValue, Patch.MapMinValue, ColorMode, 5);
                            }
                            break;
                        case ResponseTypeEnum.DisplacementLocalX:
                            for (int i = 0; i < 4; i++)
                            {
                                if (ModelDrawer.UpdateLimits)
                                    Patch.SetMapValues(vectempUnderformed[i].X);
                                values[i] = vectempUnderformed[i].X;
                                colors[i] = CustomConverter.GetXNAColorFromValue(vectempUnderformed[i].X, Patch.MapMaxValue, Patch.MapMinValue, ColorMode, 5);
                            }
                            break;
                        case ResponseTypeEnum.DisplacementLocalY:
                            for (int i = 0; i < 4; i++)
                            {
                                if (ModelDrawer.UpdateLimits)
                                    Patch.SetMapValues(vectempUnderformed[i].Y);
                                values[i] = vectempUnderformed[i].Y;
                                colors[i] = CustomConverter.GetXNAColorFromValue(vectempUnderformed[i].Y, Patch.MapMaxValue, Patch.MapMinValue, ColorMode, 5);
                            }
                            break;
                        case ResponseTypeEnum.DisplacementLocalZ:
                            for (int i = 0; i < 4; i++)
                            {
                                if (ModelDrawer.UpdateLimits)
                                    Patch.SetMapValues(vectempUnderformed[i].Z);
                                values[i] = vectempUnderformed[i].Z;
                                colors[i] = CustomConverter.GetXNAColorFromValue(vectempUnderformed[i].Z, Patch.MapMaxValue, Patch.MapMinValue, ColorMode, 5);
                            }
                            break;
                    }
                }
                else if (ModelDrawer.UpdateColorMap || ModelDrawer.UpdateLimits || ModelDrawer.BuildTextureColorMap)
                {
                    //Value Computation
                    float ValueOne = (float)DefaultValues.InterfaceImax / 2f;
                    // Sample spacing along an edge is a tenth of ValueOne, but never below 5. For
                    // example, InterfaceImax = 200 gives ValueOne = 100 and Smax = 10, while
                    // InterfaceImax = 60 gives ValueOne = 30 and Smax = 5.
                    var Smax = Math.Max(5f, ValueOne / 10f);

                    // N follows the longer of edges 0→1 and 3→2, and M the longer of edges 1→2 and
                    // 0→3. Each is Arrotonda of that length over Smax, kept at least 1 so the
                    // texture never has zero size.
                    int N = Math.Max(1, Arrotonda(Math.Max((vectemp[1] - vectemp[0]).Length(), (vectemp[2] - vectemp[3]).Length()) / Smax));
                    int M = Math.Max(1, Arrotonda(Math.Max((vectemp[2] - vectemp[1]).Length(), (vectemp[3] - vectemp[0]).Length()) / Smax));
                    // LN samples in total; the value array and the colour array are both indexed
                    // i·M + j.
                    int LN = N * M;

                    colors = new Color[LN];
                    // Sampled values come from the interfaces on the neighbouring faces (see
                    // GetValueForColorMapTexture); this happens only when a map or limit refresh
                    // is requested.
                    values = GetValueForColorMapTexture(Collections, s, idFace, N, M, vectemp);
                    if (ModelDrawer.UpdateLimits)
                    {
                        for (int i = 0; i < LN; i++)
                            Patch.SetMapValues(values[i]);
                    }
                    if (ModelDrawer.BuildTextureColorMap)
                    {
                        // The texture is rebuilt only on request and is then cached in
                        // s.Textures[idFace]. Frames without a rebuild reuse the stored texture.
                        for (int j = 0; j < LN; ++j)
                            colors[j] = CustomConverter.GetXNAColorFromValue(values[j], Patch.MapMaxValue, Patch.MapMinValue, ColorMode, 5);
                        // alla fine delle iterazioni
                        s.Textures[idFace] = Patch.GetTexture2d(N, M, colors);
                    }
                }
            }

            // Positions are displaced after all colour work so that sampling and colouring stay on
            // the undeformed geometry.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                vectemp = DisplacementsCurrent(s, ModelDrawer.ScaleFactorResponse, vectemp);

            // Faces are filled only in extruded mode; outlines below are drawn either way.
            if (ModelDrawer.SolidSettings.IsExtruded)
            {
                if (isColorMap)
                {
                    if (isLocalDisplacement)
                    {
                        // Vertex-coloured patch, submitted once with the last flag true and once
                        // with it false.
                        Patch.Draw(vectemp, colors, values, ModelDrawer.SolidSettings.Alpha, true);
                        Patch.Draw(vectemp, colors, values, ModelDrawer.SolidSettings.Alpha, false);
                    }
                    //set texture
                    else if (s.Textures[idFace] != null)
                    {
                        // A colour-mapped face with no texture built yet is not filled at all.
                        Patch.Draw(ref vectemp, s.Textures[idFace], 1f, true);
                        Patch.Draw(ref vectemp, s.Textures[idFace], 1f, false);
                    }
                }
                else
                {
                    // Plain colour: the patch is drawn, its vertex order reversed, and drawn
                    // again, so both windings of the face are submitted.
                    Patch.Draw(ref vectemp, myColor, ModelDrawer.SolidSettings.Alpha, true);
                    vectemp = Enumerable.Reverse(vectemp).ToArray();
                    Patch.Draw(ref vectemp, myColor, ModelDrawer.SolidSettings.Alpha, true);
                }
            }

            // INTERFACES: VERIFY IF NOT SET, AND SET IT
            if (s.VInt == null)
            {
                // Init must come first: it rebuilds VInt, and SetInterfaceKeys reads VInt to
                // decide which face each interface belongs to.
                Init(Collections, s);
                SetInterfaceKeys(Collections, s);
            }

            // Outlines are suppressed for faces 4 and 5 when called from Draw, but are on for
            // lateral faces and for DrawDisplacements.
            if (ShowContour)
            {
                Boolean patchOutlinesAreVsible = false;
                // A face with interfaces shows its outline if at least one interface in the
                // collection gives a FindIntersectionBetweenQuadrilaters result other than 3
                // against the face's VInt corners. A face with no interfaces always shows it.
                if (s.Interfaces[idFace].Count() > 0)
                {
                    List<VectorGM> Punti;
                    List<VectorGM> Punti2 = new List<VectorGM>();
                    foreach (var item in s.Interfaces[idFace])
                    {
                        // Keys of interfaces no longer in the collection are skipped.
                        if (Collections.Interfaces.ContainsKey(item))
                        {
                            Interface I = Collections.Interfaces.Get(item).GetAs<Interface>();
                            // Punti2 holds this face's four VInt corners and is cleared after each
                            // interface, so every test uses exactly four points.
                            for (int j = 0; j < 4; j++) Punti2.Add(s.VInt[idFace, j]);
                            int EsitoInterference = FindIntersectionBetweenQuadrilaters(out Punti, I.VInt3D.ToList(), Punti2);

                            if (EsitoInterference != 3)
                                patchOutlinesAreVsible = true;
                        }
                        Punti2.Clear();
                    }
                    Punti2 = null;
                }
                else { patchOutlinesAreVsible = true; }


                if (patchOutlinesAreVsible)
                {
                    // Fresh undeformed corners are used for the plane test, while the drawn edge
                    // uses the possibly displaced vectemp.
                    var vectempUndeformed = GetPatchVertices(ref Collections, s, NodeKeys, isBottom);

                    VectorGM start1;
                    VectorGM end1;
                    VectorGM start2;
                    VectorGM end2;
                    for (int i = 0; i < 4; i++)
                    {
                        start1 = vectemp[i];
                        // Edge i runs from corner i to corner i+1, and corner 3 wraps back to 0.
                        end1 = vectemp[(i + 1) < 4 ? i + 1 : 0];
                        start2 = vectempUndeformed[i];
                        end2 = vectempUndeformed[(i + 1) < 4 ? i + 1 : 0];

                        var renderLine = true;
                        // idFace is reused as the loop counter over every face of the solid. From
                        // here on it no longer names the face being drawn.
                        for (idFace = 0; idFace < s.Interfaces.Count(); idFace++)
                        {
                            foreach (var item in s.Interfaces[idFace])
                            {
                                if (Collections.Interfaces.ContainsKey(item))
                                {
                                    Interface I = Collections.Interfaces.Get(item).GetAs<Interface>();
                                    Boolean result;
                                    // An interface only hides edges while its other parent is
                                    // visible. If either parent that is not this solid (by type
                                    // and key) is hidden, the interface is ignored.
                                    if (I.ParentTypeElement1 != s.TypeElem && I.ParentElementKey1 != s.Key && !Collections.TryGetElement(I.ParentElementKey1, I.ParentTypeElement1).Visible)
                                        result = false;
                                    else if (I.ParentTypeElement2 != s.TypeElem && I.ParentElementKey2 != s.Key && !Collections.TryGetElement(I.ParentElementKey2, I.ParentTypeElement2).Visible)
                                        result = false;
                                    else
                                        result = true;

                                    if (result)
                                    {
                                        // Plane through the interface's first three 3D corners. An
                                        // edge whose two undeformed ends both lie in it is covered
                                        // by that interface and is not drawn.
                                        var plane = UtilityLibrary.Matematics.Operations.GetPlane(I.VInt3D[0], I.VInt3D[1], I.VInt3D[2]);
                                        if (UtilityLibrary.Matematics.Operations.IsPointInPlane(plane, start2) && UtilityLibrary.Matematics.Operations.IsPointInPlane(plane, end2))
                                        {
                                            renderLine = false;
                                            break;
                                        }
                                    }
                                }

                            }
                            // One covering interface is enough; the face loop stops as soon as
                            // renderLine turns false.
                            if (!renderLine)
                                break;
                        }

                        if (renderLine)
                            Polyline.Draw(start1, end1, BorderColor, BorderThickness);
                    }

                }
                // A selected solid also gets a closed polyline around the whole drawn patch,
                // whether or not individual edges were hidden.
                if (s.Selected)
                    Polyline.Draw(ref vectemp, true, BorderColor, BorderThickness);
            }
        }

        /// <summary>
        /// Builds an N×M grid of values for the texture of face idFace. Values are read from the
        /// springs of interfaces on four neighbouring faces, one per edge of this face, and the
        /// grid is filled from those edge samples. The result is row-major with index i·M + j. It
        /// stays all zero for response types not listed in the second switch, and any edge sample
        /// that no spring covers stays zero.
        /// </summary>
        static float[] GetValueForColorMapTexture(Collections Collections, Solid s, int idFace, int N, int M, Microsoft.Xna.Framework.Vector3[] vectemp)
        {
            int part;
            int NODE1;
            int NODE2;
            int NODE3;
            // Selects the faces that feed the bottom (part), right (NODE1), top (NODE2) and left
            // (NODE3) edges. Face 0 uses faces 4, 1, 5 and 3; faces 4 and 5 both use lateral faces
            // 0, 1, 2 and 3. Any other index falls to face 0 on every edge.
            switch (idFace)
            {
                case 0:
                    part = 4; NODE1 = 1; NODE2 = 5; NODE3 = 3;
                    break;
                case 1:
                    part = 4; NODE1 = 2; NODE2 = 5; NODE3 = 0;
                    break;
                case 2:
                    part = 4; NODE1 = 3; NODE2 = 5; NODE3 = 1;
                    break;
                case 3:
                    part = 4; NODE1 = 2; NODE2 = 5; NODE3 = 0;
                    break;

                case 4:
                case 5:
                    part = 0; NODE1 = 1; NODE2 = 2; NODE3 = 3;
                    break;
                default:
                    part = 0; NODE1 = 0; NODE2 = 0; NODE3 = 0;
                    break;
            }
            // Zero-initialised, so unsupported response types return a blank map of the right
            // size.
            float[] value = new float[N * M];

            // natural coordinates of the patch edges
            var natBottom = new Microsoft.Xna.Framework.Vector2[M];
            // Bottom and top edges get M samples along the first natural coordinate; right and
            // left edges get N samples along the second.
            var natRight = new Microsoft.Xna.Framework.Vector2[N];
            var natTop = new Microsoft.Xna.Framework.Vector2[M];
            var natLeft = new Microsoft.Xna.Framework.Vector2[N];
            for (int j = 0; j < M; j++)
            {
                // The natural coordinate runs from −1 to 1 across the samples. For example, M = 3
                // gives −1, 0 and 1. When M is 1, the single sample sits at 0.
                natBottom[j].X = M > 1 ? j * 2f / (M - 1) - 1f : 0f;
                // The bottom edge sits at natural η = −1 and the top edge at η = +1.
                natBottom[j].Y = -1f;
                natTop[j].X = natBottom[j].X;
                natTop[j].Y = 1f;
            }
            // Same spacing rule as for M: N = 3 gives −1, 0 and 1 on the right and left edges,
            // which sit at ξ = +1 and ξ = −1.
            for (int i = 0; i < N; i++)
            {
                natRight[i].X = 1f;
                natRight[i].Y = N > 1 ? i * 2f / (N - 1) - 1f : 0f;
                natLeft[i].X = -1f;
                natLeft[i].Y = natRight[i].Y;
            }
            // IntrinsicOperations.GetNaturalCoordinate maps each natural pair onto the
            // quadrilateral vectemp and returns the 3D point, so pBottom and the others are points
            // on the real face.
            VectorGM[] pBottom = IntrinsicOperations.GetNaturalCoordinate(natBottom, vectemp);
            VectorGM[] pRight = IntrinsicOperations.GetNaturalCoordinate(natRight, vectemp);
            VectorGM[] pTop = IntrinsicOperations.GetNaturalCoordinate(natTop, vectemp);
            VectorGM[] pLeft = IntrinsicOperations.GetNaturalCoordinate(natLeft, vectemp);

            // v1 to v4 are the values at the edge samples, aligned index for index with pBottom,
            // pRight, pTop and pLeft.
            float[] v1 = new float[M];
            float[] v2 = new float[N];
            float[] v3 = new float[M];
            float[] v4 = new float[N];
            Interface I;

            switch (ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.DisplacementIncrementalX:
                case ResponseTypeEnum.DisplacementIncrementalY:
                case ResponseTypeEnum.PrincipalADN:
                case ResponseTypeEnum.PrincipalADT:
                case ResponseTypeEnum.PrincipalALN:
                case ResponseTypeEnum.PrincipalALNc:
                case ResponseTypeEnum.PrincipalALTc:
                case ResponseTypeEnum.PrincipalALNt:
                case ResponseTypeEnum.PrincipalALTt:
                case ResponseTypeEnum.PrincipalAT:
                    // values from interfaces
                    foreach (var item in s.Interfaces[part])
                    {
                        // Get is called without a ContainsKey check, so every key in the face's
                        // interface list must exist in Collections.Interfaces.
                        I = Collections.Interfaces.Get(item).GetAs<Interface>();
                        for (int col = 0; col < I.Ncol; col++)
                        {
                            for (int row = 0; row < I.Nrow; row++)
                            {
                                // Each spring k in the interface grid gives a polygon; every
                                // bottom-edge sample inside that polygon takes the spring's
                                // Trasv_1 map value.
                                var k = I.idx(row, col);
                                VectorGM[] spring = I.GetSpringCoordinate(k);
                                for (int rip = 0; rip < pBottom.Count(); rip++)
                                {
                                    // When polygons overlap, the spring visited last overwrites
                                    // earlier ones, so the row and column loop order decides which
                                    // value a shared sample gets.
                                    if (puntoInternoAPoligono(spring, pBottom[rip]))
                                        v1[rip] = I.Trasv_1[k].GetValueMap();
                                }
                            }
                        }
                    }

                    // Right edge; this loop alone visits rows in the outer loop.
                    foreach (var item in s.Interfaces[NODE1])
                    {
                        I = Collections.Interfaces.Get(item).GetAs<Interface>();
                        for (int row = 0; row < I.Nrow; row++)
                        {
                            for (int col = 0; col < I.Ncol; col++)
                            {
                                var k = I.idx(row, col);
                                VectorGM[] spring = I.GetSpringCoordinate(k);
                                for (int rip = 0; rip < pRight.Count(); rip++)
                                {
                                    if (puntoInternoAPoligono(spring, pRight[rip]))
                                        v2[rip] = I.Trasv_1[k].GetValueMap();
                                }
                            }
                        }
                    }

                    foreach (var item in s.Interfaces[NODE2])
                    {
                        I = Collections.Interfaces.Get(item).GetAs<Interface>();
                        for (int col = 0; col < I.Ncol; col++)
                        {
                            for (int row = 0; row < I.Nrow; row++)
                            {
                                var k = I.idx(row, col);
                                VectorGM[] spring = I.GetSpringCoordinate(k);
                                for (int rip = 0; rip < pTop.Count(); rip++)
                                {
                                    if (puntoInternoAPoligono(spring, pTop[rip]))
                                        v3[rip] = I.Trasv_1[k].GetValueMap();
                                }
                            }
                        }
                    }

                    foreach (var item in s.Interfaces[NODE3])
                    {
                        I = Collections.Interfaces.Get(item).GetAs<Interface>();
                        for (int col = 0; col < I.Ncol; col++)
                        {
                            for (int row = 0; row < I.Nrow; row++)
                            {
                                var k = I.idx(row, col);
                                VectorGM[] spring = I.GetSpringCoordinate(k);
                                for (int rip = 0; rip < pLeft.Count(); rip++)
                                {
                                    if (puntoInternoAPoligono(spring, pLeft[rip]))
                                        v4[rip] = I.Trasv_1[k].GetValueMap();
                                }
                            }
                        }
                    }

                    //interpoling (bilineare)
                    for (int i = 0; i < N; i++)
                    {
                        // Each grid cell uses the same natural spacing as the edge samples, so
                        // column j lines up with pBottom[j] and pTop[j], and row i with pRight[i]
                        // and pLeft[i].
                        for (int j = 0; j < M; j++)
                        {
                            // The first component follows column j and the second follows row i;
                            // for M or N equal to 1 the coordinate is 0, the face centre line.
                            var WV = new Microsoft.Xna.Framework.Vector2(M > 1 ? j * 2f / (M - 1) - 1f : 0f, N > 1 ? i * 2f / (N - 1) - 1f : 0f);
                            var natp = IntrinsicOperations.GetNaturalCoordinate(new Microsoft.Xna.Framework.Vector2[] { WV }, vectemp).First();

                            // Row-major store: row i, column j goes to i·M + j, which is the
                            // layout Patch.GetTexture2d receives with N and M.
                            value[i * M + j] = GetValueByInterpolation(v1[j], v2[i], v3[j], v4[i], pBottom[j], pRight[i], pTop[j], pLeft[i], natp);
                        }
                    }
                    break;
            }
            return value;
        }

        /// <summary>
        /// Linear interpolation by distance along one pair of opposite edges: v1 + (v3 − v1)·|p −
        /// p1| / |p3 − p1|. For example, v1 = 2, v3 = 6, |p3 − p1| = 10 and |p − p1| = 2.5 give 3.
        /// X-type and normal responses use the bottom/top pair, Y-type and tangential ones use the
        /// right/left pair, and ALN and AT add both. A response type not listed returns 0.
        /// </summary>
        private static float GetValueByInterpolation(float v1, float v2, float v3, float v4, VectorGM p1, VectorGM p2, VectorGM p3, VectorGM p4, VectorGM p)
        {
            var res = 0f;
            switch (ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.DisplacementIncrementalX:
                    res = v1 + (v3 - v1) / (p3 - p1).Length() * (p - p1).Length();
                    break;

                case ResponseTypeEnum.DisplacementIncrementalY:
                    res = v2 + (v4 - v2) / (p4 - p2).Length() * (p - p2).Length();
                    break;

                case ResponseTypeEnum.PrincipalADN:
                    res = v1 + (v3 - v1) / (p3 - p1).Length() * (p - p1).Length();
                    break;
                case ResponseTypeEnum.PrincipalADT:
                    res = v2 + (v4 - v2) / (p4 - p2).Length() * (p - p2).Length();
                    break;
                case ResponseTypeEnum.PrincipalALN:
                    res = v1 + (v3 - v1) / (p3 - p1).Length() * (p - p1).Length();
                    // ALN and AT sum the two edge interpolations; a negative sum is clamped to 0,
                    // as in every case below.
                    res += v2 + (v4 - v2) / (p4 - p2).Length() * (p - p2).Length();
                    if (res < 0) { res = 0; }
                    break;
                case ResponseTypeEnum.PrincipalALNc:
                    res = v1 + (v3 - v1) / (p3 - p1).Length() * (p - p1).Length();
                    if (res < 0) { res = 0; }
                    break;
                case ResponseTypeEnum.PrincipalALTc:
                    res = v2 + (v4 - v2) / (p4 - p2).Length() * (p - p2).Length();
                    if (res < 0) { res = 0; }
                    break;
                case ResponseTypeEnum.PrincipalALNt:
                    res = v1 + (v3 - v1) / (p3 - p1).Length() * (p - p1).Length();
                    if (res < 0) { res = 0; }
                    break;
                case ResponseTypeEnum.PrincipalALTt:
                    res = v2 + (v4 - v2) / (p4 - p2).Length() * (p - p2).Length();
                    if (res < 0) { res = 0; }
                    break;
                case ResponseTypeEnum.PrincipalAT:
                    res = v1 + (v3 - v1) / (p3 - p1).Length() * (p - p1).Length();
                    res += v2 + (v4 - v2) / (p4 - p2).Length() * (p - p2).Length();
                    if (res < 0)
                    {
                        res = 0;
                    }
                    break;
            }
            return res;
        }

        /// <summary>
        /// Returns the face corners in key order when isBottom is true and in reverse order when
        /// false, which flips the face's winding. With Shrink on and shrink enabled in the
        /// settings, each corner moves the fraction ShrinkDistance toward the solid centroid G: v +
        /// d·(G − v). For example, d = 0.1, v = (10, 0, 0) and G at the origin give (9, 0, 0).
        /// </summary>
        static Microsoft.Xna.Framework.Vector3[] GetPatchVertices(ref Collections Collections, Solid s, List<int> NodeKeys, Boolean isBottom, Boolean Shrink = true)
        {
            Microsoft.Xna.Framework.Vector3[] vectemp = new Microsoft.Xna.Framework.Vector3[NodeKeys.Count()];
            if (isBottom)
                for (int i = 0; i < NodeKeys.Count(); i++)
                    vectemp[i] = Collections.Nodes.Get(NodeKeys[i]).GetAs<Objects.Node>().Point;
            else
                for (int i = 0; i < NodeKeys.Count(); i++)
                    vectemp[i] = Collections.Nodes.Get(NodeKeys[NodeKeys.Count() - 1 - i]).GetAs<Objects.Node>().Point;

            // Passing Shrink false keeps the real node positions whatever the display setting; the
            // lateral snap faces use this.
            if (Shrink && ModelDrawer.SolidSettings.IsShrink)
            {
                for (int i = 0; i < vectemp.Count(); i++)
                {
                    vectemp[i] += ModelDrawer.SolidSettings.ShrinkDistance * (s.G - vectemp[i]);
                }
            }

            return vectemp;
        }

        /// <summary>
        /// Like Draw, but the colour is taken as given: no slave/master recolouring and no alpha
        /// override. Bottom and top faces are drawn only in extruded mode, with outlines on, while
        /// lateral faces are always drawn.
        /// </summary>
        public static void DrawDisplacements(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice dev,
            ref Camera camera, ref Collections collections, Solid s, Color color, Single Alpha, Color BorderColor, Single BorderThickness)
        {
            var myColor = color * Alpha;

            // Bottom and top faces are skipped when not extruded; lateral faces below are drawn
            // regardless.
            if (ModelDrawer.SolidSettings.IsExtruded)
            {
                // nodi inferiori
                DrawPatch(s, 4, s.NodeKeysInf, myColor, BorderColor, BorderThickness, isBottom: false);

                //nodi superiori
                DrawPatch(s, 5, s.NodeKeysSup, myColor, BorderColor, BorderThickness, isBottom: true);


            }

            //lati laterali
            for (int i = 0; i < s.NodeKeysInf.Count(); i++)
            {
                List<int> NodeKeys = new List<int>();

                int id1;
                int id2;
                // Same wrap-around as in Draw: the last bottom edge closes back to node 0.
                if (i == s.NodeKeysInf.Count() - 1)
                {
                    id1 = i;
                    id2 = 0;
                }
                else
                {
                    id1 = i;
                    id2 = i + 1;
                }
                NodeKeys.Add(s.NodeKeysInf[id1]);
                NodeKeys.Add(s.NodeKeysInf[id2]);
                NodeKeys.Add(s.NodeKeysSup[id2]);
                NodeKeys.Add(s.NodeKeysSup[id1]);

                DrawPatch(s, i, NodeKeys, myColor, BorderColor, BorderThickness, isBottom: true);
            }
        }

        /// <summary>
        /// Rigid-body motion of points. Status.U[0..2] is taken as a translation and U[3..5] as a
        /// rotation, both turned from the solid's local axes into global axes. Each point gains
        /// ScaleFactor·(Displ + Rot × (p − G)). For example, Rot = (0, 0, 0.01), p − G = (1, 0, 0),
        /// zero Displ and scale 100 give an offset of (0, 1, 0). With OnlyDispl the result holds
        /// just these offsets, because the new array starts at zero.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector3[] DisplacementsCurrent(Solid s, float ScaleFactor, Microsoft.Xna.Framework.Vector3[] vectemp, Boolean OnlyDispl = false)
        {
            Microsoft.Xna.Framework.Vector3[] vectempReturn = new Microsoft.Xna.Framework.Vector3[vectemp.Count()];
            Microsoft.Xna.Framework.Vector3 Displ = new Microsoft.Xna.Framework.Vector3((float)s.Status.U[0], (float)s.Status.U[1], (float)s.Status.U[2]);
            Microsoft.Xna.Framework.Vector3 Rot = new Microsoft.Xna.Framework.Vector3((float)s.Status.U[3], (float)s.Status.U[4], (float)s.Status.U[5]);

            Displ = s.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Displ);
            Rot = s.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Rot);
            // Copying the originals only when OnlyDispl is false is what turns the result into
            // positions instead of offsets.
            if (!OnlyDispl)
                for (int i = 0; i < vectemp.Count(); i++)
                {
                    vectempReturn[i] = vectemp[i];
                }
            for (int i = 0; i < vectemp.Count(); i++)
            {
                vectempReturn[i] += ScaleFactor * (Displ + Microsoft.Xna.Framework.Vector3.Cross(Rot, (vectemp[i] - s.G)));
            }
            return vectempReturn;
        }

        /// <summary>
        /// Single-point form that reads the solid's current Status.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector3 DisplacementsCurrent(Solid s, float ScaleFactor, Microsoft.Xna.Framework.Vector3 vectemp, Boolean OnlyDispl = false)
        {
            return DisplacementsCurrent(s, s.Status, ScaleFactor, vectemp, OnlyDispl);
        }

        /// <summary>
        /// Single-point form with an explicit state, so a stored state other than s.Status can be
        /// shown. The lever arm is always measured from s.G.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector3 DisplacementsCurrent(Solid s, SolidState Status, float ScaleFactor, Microsoft.Xna.Framework.Vector3 vectemp, Boolean OnlyDispl = false)
        {
            Microsoft.Xna.Framework.Vector3 vectemp2 = new Microsoft.Xna.Framework.Vector3();
            Microsoft.Xna.Framework.Vector3 Displ = new Microsoft.Xna.Framework.Vector3((float)Status.U[0], (float)Status.U[1], (float)Status.U[2]);
            Microsoft.Xna.Framework.Vector3 Rot = new Microsoft.Xna.Framework.Vector3((float)Status.U[3], (float)Status.U[4], (float)Status.U[5]);

            Displ = s.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Displ);
            Rot = s.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Rot);

            // vectemp2 stays the zero vector when OnlyDispl is set, so only the offset is
            // returned.
            if (!OnlyDispl)
                vectemp2 = vectemp;
            // Like the array overload, this overload rotates U to global axes before use.
            vectemp2 += ScaleFactor * (Displ + Microsoft.Xna.Framework.Vector3.Cross(Rot, (vectemp - s.G)));
            return vectemp2;
        }

        /// <summary>
        /// Gathers the solid's six local velocity components from the global vector V. Each
        /// component i follows row Aff[i], whose Read_Gdl entries are 1-based global DOF numbers.
        /// For example, a row with DOFs 3 and 7 and coefficients 1 and 0.5 gives V[2] + 0.5·V[6].
        /// ComputeAff or ComputeAffSlaved must already have filled Aff.
        /// </summary>
        public static MatrixManager.Vector GetVelocities(Solid f, Vector V)
        {
            int dofIndex;
            Vector d;
            d = new Vector(6);
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < f.Aff[i].N; j++)
                {
                    // Each component sums the DOF terms over all j, each weighted by its
                    // coefficient.
                    dofIndex = f.Aff[i].Read_Gdl(j) - 1;
                    // The minus one applied to Read_Gdl converts the 1-based DOF number to the
                    // 0-based index V.Get expects.
                    d[i] += V.Get(dofIndex) * f.Aff[i].Read_Alfa(j);
                }

            return d;
        }


        /// <summary>
        /// Same afference gathering as GetVelocities, applied to the global acceleration vector A.
        /// </summary>
        public static MatrixManager.Vector GetAccelerations(Solid f, Vector A)
        {
            int dofIndex;
            Vector d;
            d = new Vector(6);
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < f.Aff[i].N; j++)
                {
                    dofIndex = f.Aff[i].Read_Gdl(j) - 1;
                    d[i] += A.Get(dofIndex) * f.Aff[i].Read_Alfa(j);
                }

            return d;
        }



        /// <summary>
        /// Velocity field at the given points from the solid's rigid-body velocity: ScaleFactor·(v
        /// + ω × (p − G)) with both parts turned to global axes. Unlike DisplacementsCurrent, it
        /// always returns vectors only, never positions.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector3[] VelocitiesCurrent(Solid q, float ScaleFactor, Microsoft.Xna.Framework.Vector3[] vectemp, Vector V)
        {

            Vector ooo = GetVelocities(q, V);

            Microsoft.Xna.Framework.Vector3[] vectemp2 = new Microsoft.Xna.Framework.Vector3[vectemp.Count()];
            Microsoft.Xna.Framework.Vector3 Displ = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(ooo[0]), Convert.ToSingle(ooo[1]), Convert.ToSingle(ooo[2]));
            Microsoft.Xna.Framework.Vector3 Rot = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(ooo[3]), Convert.ToSingle(ooo[4]), Convert.ToSingle(ooo[5]));

            Displ = q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Displ);
            Rot = q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Rot);

            for (int i = 0; i < vectemp.Count(); i++)
            {
                vectemp2[i] = ScaleFactor * (Displ + Microsoft.Xna.Framework.Vector3.Cross(Rot, (vectemp[i] - q.G)));
            }
            return vectemp2;
        }

        /// <summary>
        /// Acceleration counterpart of VelocitiesCurrent; the same rigid-body formula is applied to
        /// the gathered accelerations.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector3[] AccelerationsCurrent(Solid q, float ScaleFactor, Microsoft.Xna.Framework.Vector3[] vectemp, Vector A)
        {

            Vector ooo = GetAccelerations(q, A);

            Microsoft.Xna.Framework.Vector3[] vectemp2 = new Microsoft.Xna.Framework.Vector3[vectemp.Count()];
            Microsoft.Xna.Framework.Vector3 Displ = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(ooo[0]), Convert.ToSingle(ooo[1]), Convert.ToSingle(ooo[2]));
            Microsoft.Xna.Framework.Vector3 Rot = new Microsoft.Xna.Framework.Vector3(Convert.ToSingle(ooo[3]), Convert.ToSingle(ooo[4]), Convert.ToSingle(ooo[5]));

            Displ = q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Displ);
            Rot = q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Rot);

            for (int i = 0; i < vectemp.Count(); i++)
            {
                vectemp2[i] = ScaleFactor * (Displ + Microsoft.Xna.Framework.Vector3.Cross(Rot, (vectemp[i] - q.G)));
            }
            return vectemp2;
        }

        /// <summary>
        /// Snap search over all solids, skipped when solids are hidden globally. In computational
        /// mode every solid is searched; otherwise only solids without a parent element. The first
        /// solid that reports a snap ends the search, and the points are left in found by
        /// ModelSnapOperations.
        /// </summary>
        internal static Boolean FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Microsoft.Xna.Framework.Ray ray, float toll, Boolean PointIsInTopPlane, Boolean PointIsInBottomPlane, Boolean IsComputational)
        {
            if (!ModelDrawer.SolidSettings.IsVisible)
                return false;

            foreach (Solid s in collections.Solids.Collection.Values)
            {
                if (IsComputational || s.ParentTypeElement == ElementTypeEnum.None)
                    if (FindSnap(ref found, ViewDirection, ViewType, collections, s, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    {
                        return true;
                    }
            }
            return false;
        }


        /// <summary>
        /// Tries the bottom face, then the top face, then each lateral face, and returns true at
        /// the first one with a snap. Invisible solids give false at once. Bottom and top corners
        /// follow the shrink setting, while lateral corners use the real node positions.
        /// </summary>
        private static Boolean FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Solid s, Microsoft.Xna.Framework.Ray ray, float toll, Boolean PointIsInTopPlane, Boolean PointIsInBottomPlane)
        {
            // Uses the same visibility rule as drawing, so hidden solids cannot be snapped to.
            if (!IsVisible(collections, ViewDirection, ViewType, s))
                return false;

            // INF SURFACE POINTS
            if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref collections, s, s.NodeKeysInf, false), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                return true;


            // SUP SURFACE POINTS
            if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref collections, s, s.NodeKeysSup, false), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                return true;


            //LAT SURFACE POINTS
            List<int> list = new List<int>();
            // id1 and id2 walk each bottom edge with the same wrap-around as Draw, so the lateral
            // snap faces are the drawn lateral faces.
            int id1;
            int id2;
            for (int i = 0; i < s.NodeKeysInf.Count(); i++)
            {
                if (i == s.NodeKeysInf.Count() - 1)
                {
                    id1 = i;
                    id2 = 0;
                }
                else
                {
                    id1 = i;
                    id2 = i + 1;
                }
                //LAT SURFACE
                list = new List<int>();
                list.Add(s.NodeKeysInf[id1]);
                list.Add(s.NodeKeysInf[id2]);
                list.Add(s.NodeKeysSup[id2]);
                list.Add(s.NodeKeysSup[id1]);

                // Shrink is off here, so lateral snap points sit on the actual nodes.
                if (ModelSnapOperations.FindSnap(ref found, GetPatchVertices(ref collections, s, list, isBottom: true, Shrink: false), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    return true;
            }
            list = null;
            return false;
        }



        /// <summary>
        /// Returns corner i (0–3) of face row k (0–5) of the VInt array filled by Init; the
        /// collections argument is not read.
        /// </summary>
        public static VectorGM VInt(Collections colls, Solid s, int k, int i)
        {
            return s.VInt[k, i];
        }

        public static int GetNodeKey(Solid s, int k, int i)
        {
            return 0;
        }

        /// <summary>
        /// Finds the visible solid nearest along the ray, returning its key lookup and hit
        /// distance. found is true as soon as any intersection is reported, and _solid stays null
        /// if the stored key is no longer present. Nothing is searched when solids are hidden
        /// globally.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Microsoft.Xna.Framework.Ray ray, out Solid _solid, out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance;
            int myKey = 0;
            var found = false;
            _solid = null;
            Distance = null;

            if (!ModelDrawer.SolidSettings.IsVisible)
                return found;

            // Ray is a struct, so only this local copy's direction is normalised. Hit distances
            // are then in model length units.
            ray.Direction.Normalize();
            MinDistance = null;
            DistanceCurrent = null;


            // MaxDegreeOfParallelism = 1 runs the body one item at a time, so found, MinDistance
            // and myKey are updated one after another.
            var options = new ParallelOptions() { MaxDegreeOfParallelism = 1 };

            // Extrusion and shrink flags are taken from VertexSettings, not SolidSettings, when
            // testing the ray.
            Parallel.ForEach(Collections.Solids.Collection.Values, options, (_obj, loopState) =>
            {
                var s = _obj;

                if (IsVisible(Collections, _camera, ViewType, s))
                    if (IsRayIntersect(Collections, s, ray, ModelDrawer.VertexSettings.IsExtruded, ModelDrawer.VertexSettings.IsShrink, out DistanceCurrent))
                    {
                        found = true;
                        // The first hit is accepted through the null check. After that, a lifted
                        // comparison with a null DistanceCurrent is false and cannot replace the
                        // minimum.
                        if ((MinDistance == null) || (DistanceCurrent < MinDistance))
                        {
                            MinDistance = DistanceCurrent;
                            myKey = s.Key;
                        }
                    }
            });

            if (found)
            {
                // myKey starts at 0, so the key is checked again before the lookup.
                if (Collections.Solids.Collection.ContainsKey(myKey))
                {
                    _solid = Collections.Solids.Get(myKey).GetAs<Solid>();
                    Distance = MinDistance;
                }
            }
            return found;
        }

        /// <summary>
        /// Ray test against the solid's faces. The top ring may be pulled toward Gsup and the
        /// bottom ring toward Ginf, with a cheap bounding-box rejection before any face test. Each
        /// bottom edge contributes a lateral quadrilateral plus one triangle to Ginf and one to
        /// Gsup. Every distance is folded into Distance by ModelOperations.CheckDistance. Any
        /// exception is logged and the method returns false.
        /// </summary>
        private static Boolean IsRayIntersect(Collections collections, Solid solid, Microsoft.Xna.Framework.Ray ray, Boolean IsExtruded, Boolean IsShrink, out float? Distance)
        {
            Boolean Result = false;
            Distance = null;
            float? DistanceCurrent = null;
            try
            {
                //calcolo dei vertici del rettangolo
                Microsoft.Xna.Framework.Vector3[] VSup = new Microsoft.Xna.Framework.Vector3[solid.NodeKeysSup.Count()];
                // Both arrays are sized from the top ring, so the two rings must have the same
                // node count.
                Microsoft.Xna.Framework.Vector3[] VInf = new Microsoft.Xna.Framework.Vector3[solid.NodeKeysSup.Count()];
                // With shrink on, top corners move by SolidSettings.ShrinkDistance toward Gsup and
                // bottom corners by VertexSettings.ShrinkDistance toward Ginf.
                if (IsShrink)
                {
                    for (int i = 0; i < solid.NodeKeysSup.Count(); i++)
                    {
                        VSup[i] = collections.Nodes.Get(solid.NodeKeysSup[i]).GetAs<Objects.Node>().Point +
                            ModelDrawer.SolidSettings.ShrinkDistance * (solid.Gsup - collections.Nodes.Get(solid.NodeKeysSup[i]).GetAs<Objects.Node>().Point);

                        VInf[i] = collections.Nodes.Get(solid.NodeKeysInf[i]).GetAs<Objects.Node>().Point +
                           ModelDrawer.VertexSettings.ShrinkDistance * (solid.Ginf - collections.Nodes.Get(solid.NodeKeysInf[i]).GetAs<Objects.Node>().Point);
                    }
                }
                else
                {
                    for (int i = 0; i < solid.NodeKeysSup.Count(); i++)
                    {
                        VSup[i] = collections.Nodes.Get(solid.NodeKeysSup[i]).GetAs<Objects.Node>().Point;
                        VInf[i] = collections.Nodes.Get(solid.NodeKeysInf[i]).GetAs<Objects.Node>().Point;
                    }
                }

                // Obtain the bounding box of the solid
                Microsoft.Xna.Framework.Vector3 max, min;
                // The box starts from the first top corner and is grown by Min and Max over the
                // remaining ring points.
                max = VSup.First();
                min = VSup.First();
                for (int i = 1; i < VSup.Count(); ++i)
                {
                    min = Microsoft.Xna.Framework.Vector3.Min(min, VSup[i]);
                    max = Microsoft.Xna.Framework.Vector3.Max(max, VSup[i]);

                    min = Microsoft.Xna.Framework.Vector3.Min(min, VInf[i]);
                    max = Microsoft.Xna.Framework.Vector3.Max(max, VInf[i]);
                }
                var boundingBox = new Microsoft.Xna.Framework.BoundingBox(min, max);


                //check di intersezione tra shrinked colision box e ray
                if (ray.Intersects(boundingBox) != null)
                {
                    // Face tests run only after the ray hits the box, which skips most solids
                    // cheaply.
                    int j = 0;
                    VectorGM Ginf = solid.Ginf;
                    VectorGM Gsup = solid.Gsup;
                    for (int i = 0; i < VSup.Count(); i++)
                    {
                        if (i == VSup.Count() - 1)
                            j = 0;
                        else
                            j = i + 1;

                        // lateral face
                        PickingEngine.RayIntersectsPatch(ref ray, ref VInf[i], ref VInf[j], ref VSup[j], ref VSup[i], ref DistanceCurrent);
                        // DistanceCurrent is reused by every test, so each result is passed to
                        // CheckDistance right away, before the next call overwrites it.
                        ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                        // bottom face
                        PickingEngine.RayIntersectsPatch(ref ray, ref VInf[i], ref VInf[j], ref Ginf, ref DistanceCurrent);
                        // The bottom face is covered as a fan of triangles from each bottom edge
                        // to Ginf, one per ring edge.
                        ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                        // top face
                        PickingEngine.RayIntersectsPatch(ref ray, ref VSup[i], ref VSup[j], ref Gsup, ref DistanceCurrent);
                        ModelOperations.CheckDistance(ref Distance, DistanceCurrent);
                    }

                    // A solid counts as hit only when at least one face test left a distance.
                    if (Distance != null)
                    {
                        Result = true;

                    }
                }
            }
            catch (Exception e) { Logger.Log(e, DebugLevel.Error); }
            return Result;
        }

        /// <summary>
        /// Deletes a solid in a fixed order. Its nodes are first queued in the indirect selection,
        /// then its key is removed from the parent's solid list, then restraints attached to it are
        /// queued, and only then is the solid removed. Unknown keys are ignored.
        /// </summary>
        internal static void Delete(Collections collections, Solid _obj)
        {
            if (collections.Solids.Collection.ContainsKey(_obj.Key))
            {
                foreach (int item in _obj.NodeKeysInf)
                {
                    Node n = collections.Nodes.Get(item).GetAs<Node>();
                    // Nodes are only queued, not removed, so whatever processes the indirect
                    // selection decides what happens to them.
                    GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
                foreach (int item in _obj.NodeKeysSup)
                {
                    Node n = collections.Nodes.Get(item).GetAs<Node>();
                    GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }


                // REMOVE SOLID KEYS FROM PARENT ELEMENT, IF IS NOT UNDEFINED
                if (_obj.ParentTypeElement != ElementTypeEnum.None)
                {
                    // The parent is found by ParentKey and ParentTypeElement, which must still be
                    // set when this runs.
                    var Parent = collections.TryGetElement(_obj.ParentKey, _obj.ParentTypeElement);


                    // A missing parent, or one without a solid key list, leaves nothing to remove.
                    var list = Parent?.GetSolidKeysList();
                    if (list != null)
                        list.Remove(_obj.Key);

                }


                #region Collections.Restraints

                // Restraints are matched by the computational element type and key of this solid.
                var result = from x in collections.Restraints.Collection.Values.Cast<Restraint>()
                             where x.ComputationalElementType == _obj.TypeElem && x.ComputationalElementKey == _obj.Key
                             select x;

                foreach (var item in result)
                {
                    // Each queued restraint gets a fresh key of the indirect selection, so
                    // restraint keys in the model are not reused there.
                    int key = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                    ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(key, item);
                }
                #endregion Collections.Restraints

                // Removal comes last because the lookups above still read the solid's key, node
                // lists and parent.
                collections.Solids.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Operazioni necessarie una volta elaborate le input visuali (nodi, curve, etc) oppure dopo la lettura del .sda
        /// </summary>
        public static void Init(Collections Collections, Solid solid, Boolean SolverCall = false)
        {
            // Builds the face corner table VInt (4 lateral rows plus bottom and top), the local
            // reference system, and the centroids Ginf, Gsup and G. It needs at least four keys in
            // each ring. When SolverCall is set, the solid's Status is also replaced with a fresh
            // SolidState.
            int k, j, i;

            int nCol = 4; // facce laterali

            //inizializzo interfaccia inizializza, InferiorI, Superiori
            solid.VInt = new VectorGM[nCol + 2, 4];

            //PATCHES OF SURFACE OF CONTROL POINTS
            #region Interface CONTROL POINTS


            j = i = 0;
            // Each lateral row k stores inf i, inf j, sup j, sup i. The pairs are (0,1), (1,2),
            // (3,2) and (0,3), so rows 2 and 3 cover the same edges as Draw's lateral faces 2 and
            // 3 but start from the other end.
            for (k = 0; k < nCol; k++)
            {

                switch (k)
                {
                    case 0:
                        i = 0;
                        j = 1;
                        break;
                    case 1:
                        i = 1;
                        j = 2;
                        break;
                    case 2:
                        i = 3;
                        j = 2;
                        break;
                    case 3:
                        i = 0;
                        j = 3;
                        break;
                }

                solid.VInt[k, 0] = Collections.Nodes.Get(solid.NodeKeysInf[i]).GetAs<Objects.Node>().Point;
                solid.VInt[k, 1] = Collections.Nodes.Get(solid.NodeKeysInf[j]).GetAs<Objects.Node>().Point;
                solid.VInt[k, 2] = Collections.Nodes.Get(solid.NodeKeysSup[j]).GetAs<Objects.Node>().Point;
                solid.VInt[k, 3] = Collections.Nodes.Get(solid.NodeKeysSup[i]).GetAs<Objects.Node>().Point;
            }


            // Collects the four bottom corners followed by the four top ones, so Take(4) and
            // Skip(4) below split them again.
            List<VectorGM> vectemp = new List<VectorGM>();
            //INF
            k = nCol;
            // Row 4 of VInt holds the bottom ring and row 5 the top ring, matching the face
            // numbers used in drawing.
            for (int j2 = 0; j2 < nCol; j2++)
            {
                solid.VInt[k, j2] = Collections.Nodes.Get(solid.NodeKeysInf[j2]).GetAs<Objects.Node>().Point;
                vectemp.Add(solid.VInt[k, j2]);
            }


            // SUP
            k = nCol + 1;
            for (int i1 = 0; i1 < nCol; i1++)
            {
                solid.VInt[k, i1] = Collections.Nodes.Get(solid.NodeKeysSup[i1]).GetAs<Objects.Node>().Point;
                vectemp.Add(solid.VInt[k, i1]);
            }



            #endregion

            // e1 runs from bottom node 0 to bottom node 1, and e3 is normal to e1 and the 0→2
            // diagonal. For example, inf0 = (0,0,0), inf1 = (2,0,0) and inf2 = (2,3,0) give e1 =
            // (1,0,0) and e3 = (0,0,1).
            solid.ReferenceSystem.e1 = VectorGM.Normalize(Collections.Nodes.Get(solid.NodeKeysInf[1]).GetAs<Objects.Node>().Point - Collections.Nodes.Get(solid.NodeKeysInf[0]).GetAs<Objects.Node>().Point);
            solid.ReferenceSystem.e3 = VectorGM.Normalize(VectorGM.Cross(solid.ReferenceSystem.e1, Collections.Nodes.Get(solid.NodeKeysInf[2]).GetAs<Objects.Node>().Point - Collections.Nodes.Get(solid.NodeKeysInf[0]).GetAs<Objects.Node>().Point));
            var VERT = Collections.Nodes.Get(solid.NodeKeysSup[0]).GetAs<Objects.Node>().Point - Collections.Nodes.Get(solid.NodeKeysInf[0]).GetAs<Objects.Node>().Point;
            // e3 is flipped to point toward the top ring. If sup0 were (0,0,−1), e3 becomes
            // (0,0,−1) and e2 = e3 × e1 = (0,−1,0). Coincident inf0 and sup0 leave e3 unchanged.
            if (VERT.Length() > 0 && VectorGM.Dot(VERT, solid.ReferenceSystem.e3) < 0)
                solid.ReferenceSystem.e3 = -1 * solid.ReferenceSystem.e3;

            // e3 and e1 are unit and perpendicular, so their cross product is already a unit
            // vector and completes a right-handed frame.
            solid.ReferenceSystem.e2 = VectorGM.Cross(solid.ReferenceSystem.e3, solid.ReferenceSystem.e1);
            solid.ReferenceSystem.Origin = Collections.Nodes.Get(solid.NodeKeysInf[0]).GetAs<Objects.Node>().Point;

            //SOLID - CENTRO TAVOLI PAL SUP E INF E GRAVITA'
            solid.Gsup = ComputeG(vectemp.Skip(4).ToArray());
            // G is the midpoint of the two ring centroids; the lever arms in display, velocity and
            // afference code are measured from it.
            solid.Ginf = ComputeG(vectemp.Take(4).ToArray());
            solid.G = 0.5f * (solid.Gsup + solid.Ginf);

            if (SolverCall)
                solid.Status = new SolidState(solid.Key);
        }

        /// <summary>
        /// A slave solid gets no DOFs of its own and returns 0. Any other solid has
        /// AfferenceMatrix.ComputeAff fill Aff starting from gdl, and returns GetDimAffTot so the
        /// caller can advance its counter by that many DOFs.
        /// </summary>
        public static Int32 ComputeAff(Solid s, Int32 gdl)
        {

            if (s.IsSlave())
            {
                return 0;
            }
            else
            {
                MatrixManager.AfferenceMatrix.ComputeAff(s.Aff, gdl, s.GetDimAffTot());
                return s.GetDimAffTot();
            }

        }



        /// <summary>
        /// Second numbering pass for slaves: each of the six rows copies the first DOF and
        /// coefficient from the master's matching row. The master must have been numbered before.
        /// If the master cannot be found, the error is logged and the solid is numbered as an
        /// independent element, returning that count. Every other path returns 0.
        /// </summary>
        public static Int32 ComputeAffSlaved(Collections coll, Solid s, Int32 gdl)
        {
            if (s.IsSlave())
            {
                var _mp = coll.TryGetElement(s.MasterElementKey, s.MasterElementType) as ComputationalElement;
                if (_mp == null)
                {
                    Logger.Log("Unable to apply internal constraint for Vertex element " + s.Name +
                        " because it's missing master element " + s.MasterElementType.ToString() + " " + s.MasterElementKey.ToString(), DebugLevel.Error);
                    MatrixManager.AfferenceMatrix.ComputeAff(s.Aff, gdl, s.GetDimAffTot());
                    return s.GetDimAffTot();
                }

                // Clears the slave's rows before the master entries are appended, so repeated
                // calls do not add entries twice.
                AfferenceMatrix.Init(s.Aff, s.GetDimAffTot());

                for (int i = 0; i < 6; i++)
                {
                    s.Aff[i].Add_Gdl(_mp.Aff[i].Read_Gdl(0));
                    s.Aff[i].Add_Alfa(_mp.Aff[i].Read_Alfa(0));
                }
            }
            return 0;
        }



        /// <summary>
        /// Coefficients linking the solid's six rigid-body DOFs to the motion of node n along
        /// direction a. With r = n − G and both r and a in local axes, Coeff[0..2] is a and
        /// Coeff[3..5] is r × a. This follows from (u + θ × r)·a = u·a + θ·(r × a). For example, r
        /// = (1,0,0) and a = (0,1,0) give (0,1,0, 0,0,1).
        /// </summary>
        public static void FindAff_p_v(Solid s, Objects.Node n, VectorGM a, ref Double[] Coeff)
        {
            int i;
            for (i = 0; i < 6; i++)
                Coeff[i] = 0.0;
            VectorGM r;


            r = n.Point - s.G;
            double[] p_loc = new double[3];
            double[] p_glo = new double[3];
            // p_loc receives the lever arm and p_glo the direction, both already in local axes.
            DirGlobalToLocal(s, r.X, r.Y, r.Z, ref p_loc);
            DirGlobalToLocal(s, a.X, a.Y, a.Z, ref p_glo);
            Coeff[0] = p_glo[0];
            Coeff[1] = p_glo[1];
            Coeff[2] = p_glo[2];
            // Components of r × a: (r2·a3 − r3·a2, r3·a1 − r1·a3, r1·a2 − r2·a1).
            Coeff[3] = -p_loc[2] * p_glo[1] + p_loc[1] * p_glo[2];
            Coeff[4] = p_loc[2] * p_glo[0] - p_loc[0] * p_glo[2];
            Coeff[5] = -p_loc[1] * p_glo[0] + p_loc[0] * p_glo[1];
        }



        /// <summary>
        /// The matrix columns are the local axes, and the loop multiplies by its transpose, so
        /// p_loc[i] is the dot product of e_i with p_glo.
        /// </summary>
        private static void DirGlobalToLocal(Solid s, Double[] p_glo, ref Double[] p_loc)
        {
            // dalla direzione globale p_glo alla direzione locale p_loc
            MatrixBase RotationMatrix = new MatrixBase(false, 3, 3);
            RotationMatrix.Set(0, 0, s.ReferenceSystemE1.X);
            RotationMatrix.Set(1, 0, s.ReferenceSystemE1.Y);
            RotationMatrix.Set(2, 0, s.ReferenceSystemE1.Z);
            RotationMatrix.Set(0, 1, s.ReferenceSystemE2.X);
            RotationMatrix.Set(1, 1, s.ReferenceSystemE2.Y);
            RotationMatrix.Set(2, 1, s.ReferenceSystemE2.Z);
            RotationMatrix.Set(0, 2, s.ReferenceSystemE3.X);
            RotationMatrix.Set(1, 2, s.ReferenceSystemE3.Y);
            RotationMatrix.Set(2, 2, s.ReferenceSystemE3.Z);
            for (int i = 0; i < 3; i++)
            {
                p_loc[i] = 0.0;
                for (int j = 0; j < 3; j++)
                {
                    p_loc[i] = p_loc[i] + RotationMatrix.Read(j, i) * p_glo[j];
                }
            }
        }

        /// <summary>
        /// Packs three components into an array for the array overload.
        /// </summary>
        private static void DirGlobalToLocal(Solid s, Double X, Double Y, Double Z, ref Double[] p_loc)
        {
            Double[] p_glo = new Double[3];
            p_glo[0] = X;
            p_glo[1] = Y;
            p_glo[2] = Z;
            DirGlobalToLocal(s, p_glo, ref p_loc);
        }

        /// <summary>
        /// Fills aff with the rigid-body coefficients for node n projected on the interface's local
        /// axis e1, e2 or e3, chosen by DirLoc 1, 2 or 3. Any other DirLoc leaves all six
        /// coefficients zero. The method returns true in every case.
        /// </summary>
        public static bool PointAfference(Solid s, Node n, ref AfferenceMatrix aff, Element Int, Int32 DirLoc)
        {
            if (Int.TypeElem == ElementTypeEnum.Interface)
                Int = Int as Interface;
            else if (Int.TypeElem == ElementTypeEnum.InterfaceMF)
                Int = Int as InterfaceMF;
            Double[] Coefficients = new Double[6];
            if (DirLoc == 2)
                FindAff_p_v(s, n, Int.ReferenceSystem.e2, ref Coefficients);
            else if (DirLoc == 1)
                FindAff_p_v(s, n, Int.ReferenceSystem.e1, ref Coefficients);
            else if (DirLoc == 3)
                FindAff_p_v(s, n, Int.ReferenceSystem.e3, ref Coefficients);
            aff.SetFromCoefficients(Coefficients, 6);
            return true;
        }

        /// <summary>
        /// Returns null when the material's w is zero. Otherwise it builds one volume-distributed
        /// StaticLoad on this solid at G with force w·(dir·ReferenceSystemE3.Z). For example, w =
        /// 18, dir = (0,0,−1) and E3.Z = 1 give (0,0,−18). The material key must refer to a
        /// MasonryMaterial template.
        /// </summary>
        public static Element ComputeSelfWeightLoad(Collections Collections, Solid s, VectorGM dir)
        {
            Element result = null;
            Single w = (Collections.Templates[s.MaterialKey] as MasonryMaterial).w;
            if (w != 0)
            {
                VectorGM[] f = new VectorGM[1];
                VectorGM[] m = new VectorGM[1];
                m[0] = s.G;
                // f[0] starts as the zero vector, so += acts as a plain assignment.
                f[0] += w * (dir * s.ReferenceSystemE3.Z);
                result = new StaticLoad(LoadDistributionEnum.Volume, ElementTypeEnum.Solid, s.Key, f, null, m);
            }
            return result;
        }

        /// <summary>
        /// Adds a volume load to the solid: SL.F[0] is turned into local axes, multiplied by the
        /// volume, and added to P[0..2] and to the running total Fo. Rotational terms P[3..5]
        /// receive nothing. Loads with any other distribution are ignored.
        /// </summary>
        public static void ComputeStaticLoad(ref Collections Collections, Solid solid, List<Objects.Node> nodes,
            List<Objects.Node> nodesInf, StaticLoad SL, ref VectorGM Fo)
        {
            //una volta che ho elaborato il carico base, lo aggiungo a quelli preesistenti sul solid
            lock (solid.P)
            {
                // Locking on solid.P keeps concurrent load contributions from interleaving their
                // updates to P and Fo.
                if (SL.Distribution == LoadDistributionEnum.Volume)
                {
                    // Volume is the projected area of the first node list times the height between
                    // its first node and the last node of the second list.
                    var Volume = GetVolume(solid, nodes, nodesInf);

                    Double[] F = new double[(3)];
                    DirGlobalToLocal(solid, SL.F[0].X, SL.F[0].Y, SL.F[0].Z, ref F);
                    for (int i = 0; i < 3; i++)
                        F[i] *= Volume;

                    solid.P[0] += F[0];
                    solid.P[1] += F[1];
                    solid.P[2] += F[2];

                    solid.P[3] += 0;
                    solid.P[4] += 0;
                    solid.P[5] += 0;

                    // Fo gathers the same local components that went into P, cast to single
                    // precision.
                    Fo.X += (Single)F[0];
                    Fo.Y += (Single)F[1];
                    Fo.Z += (Single)F[2];
                }
            }
        }

        /// <summary>
        /// Volume as plan area times height. The area comes from the XY projection of nodesInf, and
        /// the height is the Z gap between nodesInf[0] and the last node of nodesSup. For example,
        /// a 2 × 3 rectangle with Z 0 and 4 gives 24; any tilt or variation in Z is ignored.
        /// </summary>
        private static Double GetVolume(Solid solid, List<Objects.Node> nodesSup, List<Objects.Node> nodesInf)
        {
            var Volume = 0.0;
            var p = new Microsoft.Xna.Framework.Vector2[nodesInf.Count()];

            for (int i = 0; i < nodesInf.Count(); i++)
                p[i] = new Microsoft.Xna.Framework.Vector2(nodesInf[i].X, nodesInf[i].Y);

            double f;
            f = Math.Abs(nodesInf[0].Z - nodesSup[nodesSup.Count() - 1].Z);
            Volume = (double)UtilityLibrary.Matematics.Operations.Area(p) * f;



            return Volume;
        }

        /// <summary>
        /// Same area-times-height rule, here from the model nodes. The area comes from the
        /// NodeKeysInf nodes projected on XY, and the height from the first NodeKeysInf node's Z to
        /// the last NodeKeysSup node's Z.
        /// </summary>
        private static double GetVolume(Collections Collections, Solid s)
        {
            var nodesSup = new Objects.Node[s.NodeKeysInf.Count()];
            for (int i = 0; i < s.NodeKeysInf.Count(); i++)
                nodesSup[i] = Collections.Nodes.Collection[s.NodeKeysInf[i]].GetAs<Objects.Node>();

            Objects.Node[] nodesInf = new Objects.Node[s.NodeKeysSup.Count()];
            for (int i = 0; i < s.NodeKeysSup.Count(); i++)
                nodesInf[i] = Collections.Nodes.Collection[s.NodeKeysSup[i]].GetAs<Objects.Node>();



            var Volume = 0.0;
            var p = new Microsoft.Xna.Framework.Vector2[nodesSup.Count()];

            for (int i = 0; i < nodesSup.Count(); i++)
                p[i] = new Microsoft.Xna.Framework.Vector2(nodesSup[i].X, nodesSup[i].Y);

            double f;
            f = Math.Abs(nodesSup[0].Z - nodesInf[nodesInf.Count() - 1].Z);
            Volume = (double)UtilityLibrary.Matematics.Operations.Area(p) * f;

            return Volume;
        }

        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            // Solids are checked in parallel with PLINQ; a template is in use as soon as one solid
            // refers to it.
            var count = collections.Solids.Collection.Values.Cast<Solid>().AsParallel().Where(q => CatchIfTemplateIsUsed(t, q)).Count();
            return count > 0;
        }

        private static bool CatchIfTemplateIsUsed(TemplateBase t, Solid s)
        {
            // Only masonry material templates can match, through the solid's MaterialKey; any
            // other purpose type reports unused.
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                    {
                        if (s.MaterialKey == t.Key) return true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Copies each directly selected solid shifted by dx. The copy is unselected, unnamed and
        /// detached from any parent, and its node keys point to the nodes that TranslateNode
        /// returns for the shifted positions. The loop stops at the first copy AddInCollection
        /// rejects as a duplicate and returns true; a clean run returns false.
        /// </summary>
        internal static bool DoCopy(Collections collections, VectorGM dx)
        {
            var isError = false;

            foreach (Solid s in ModelSelector.CollectionsDirectSelected.Solids.Collection.Values)
            {
                Solid newsolid = s.Clone<Solid>();
                newsolid.Selected = false;
                newsolid.Name = null;
                newsolid.ReferenceSystem.Origin += dx;
                newsolid.ParentKey = -1;
                newsolid.ParentTypeElement = ElementTypeEnum.None;

                Node WDNode;
                int count;

                count = -1;
                // count tracks the position in the ring, so each translated node key goes back
                // into the same slot.
                foreach (int nk in s.NodeKeysInf)
                {
                    count++;
                    WDNode = collections.Nodes.Get(nk).GetAs<Node>();
                    WDNode = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, WDNode, dx);
                    newsolid.NodeKeysInf[count] = WDNode.Key;
                }

                count = -1;
                foreach (int nk in s.NodeKeysSup)
                {
                    count++;
                    WDNode = collections.Nodes.Get(nk).GetAs<Node>();
                    WDNode = ModelManagement.GeometryElementsOperations.NodeOperations.TranslateNode(ref collections, WDNode, dx);
                    newsolid.NodeKeysSup[count] = WDNode.Key;
                }


                // AddInCollection returns true on a duplicate, which is passed back as the error
                // flag.
                isError = AddInCollection(ref collections, newsolid);
                Init(collections, newsolid);

                if (isError) return isError;
            }
            return isError;
        }

        /// <summary>
        /// Links interfaces to faces. Each interface that has this solid as parent 1 or 2 is
        /// assigned to the first face whose VInt quadrilateral intersects the interface's VInt3D
        /// corners, and its key is added to that face's list only once. VInt must already be filled
        /// by Init. If any interface was assigned, an error is logged when the total keys over all
        /// faces differ from the number of matching interfaces.
        /// </summary>
        internal static void SetInterfaceKeys(Collections collections, Solid s)
        {
            List<VectorGM> punti_intersezione;
            int w;
            Boolean ResultInter = false;

            var query = from x in collections.Interfaces.Collection.Values.Cast<Interface>()
                        where (x.ParentTypeElement1 == ElementTypeEnum.Solid && x.ParentElementKey1 == s.Key) || (x.ParentTypeElement2 == ElementTypeEnum.Solid && x.ParentElementKey2 == s.Key)
                        select x;

            foreach (var sInt in query.ToList())
            {
                w = -1;

                // Faces are tried in index order, so an interface touching several faces lands on
                // the lowest-numbered one.
                for (int jt = 0; jt < s.Interfaces.Count(); jt++)
                {
                    var WattemporList = new List<VectorGM>();
                    for (int k = 0; k < 4; k++) { WattemporList.Add(s.VInt[jt, k]); }

                    //Se la patches intersezione di interface e solido sono coincidenti allora setto la key del solido
                    if (UtilityLibrary.Matematics.Operations.FindIntersectionBetweenQuadrilaters(out punti_intersezione, sInt.VInt3D.ToList(), WattemporList) > 0)
                    {
                        // Any positive intersection result counts as a match for this face.
                        w = jt;
                        WattemporList.Clear();
                        break;
                    }
                    WattemporList.Clear();
                }
                if (w >= 0)
                {
                    ResultInter = true;
                    if (!s.Interfaces[w].Contains(sInt.Key))
                        s.Interfaces[w].Add(sInt.Key);
                }

            }

            // The check counts every key on the faces, so keys from earlier calls or an interface
            // that matched no face both make the totals differ.
            if (ResultInter)
            {
                int numInterf = 0;
                for (int l = 0; l < s.Interfaces.Count(); l++)
                    numInterf += s.Interfaces[l].Count;
                // query is deferred, so Count() enumerates the interfaces again at this point.
                if (query.Count() != numInterf)
                    Logger.Log("Error in SolidOperations>SetInterfaceKeys(): query.Count (" + query.Count().ToString() + ") <> numInterf (" + numInterf.ToString() + ")", DebugLevel.Error);
            }
        }


        private static void SetThisInterfaceKeys(Collections collections, Solid s, Interface I)
        {


        }

        /// <summary>
        /// Marks the sparsity pattern of the global mass matrix for this solid. For each nonzero
        /// local entry (j, ii) whose rows both have DOFs, every pair of their global DOFs is set in
        /// Mask. AssembleM walks the same pairs, so the mask covers every position it sums into.
        /// </summary>
        public static void ComputeMaskM(MatrixManager.MaskMatrix Mask, Collections Collections, Solid s, Boolean diagonal)
        {
            UtilityLibrary.CSML.Matrix m;
            ComputeMassforMatrix(ref Collections, s, out m, diagonal);
            for (int j = 0; j < s.Aff.Count(); ++j)
            {
                for (int ii = 0; ii < s.Aff.Count(); ++ii)
                {
                    if (s.Aff[j].N > 0 && s.Aff[ii].N > 0 && m.Read(j, ii) != 0)
                    {

                        for (int i = 0; i < s.Aff[j].N; ++i)
                        {
                            for (int h = 0; h < s.Aff[ii].N; ++h)
                            {
                                int ig, ih;
                                // Global DOF numbers are 1-based and are shifted to the 0-based
                                // indices Mask expects.
                                ig = s.Aff[j].Read_Gdl(i) - 1;
                                ih = s.Aff[ii].Read_Gdl(h) - 1;
                                Mask.Set(ig, ih);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the local mass matrix into the global sparse matrix. Each global pair drawn from
        /// rows j and ii receives m(j, ii) as it stands, without the Read_Alfa coefficients. Mask
        /// positions must have been prepared by ComputeMaskM for the same solid.
        /// </summary>
        public static void AssembleM(MatrixManager.SparseMatrix Mass, Collections Collections, Solid s, Boolean diagonal)
        {
            UtilityLibrary.CSML.Matrix m;
            ComputeMassforMatrix(ref Collections, s, out m, diagonal);


            for (int j = 0; j < s.Aff.Count(); ++j)
            {
                for (int ii = 0; ii < s.Aff.Count(); ++ii)
                {
                    if (s.Aff[j].N > 0 && s.Aff[ii].N > 0 && m.Read(j, ii) != 0)
                    {

                        for (int i = 0; i < s.Aff[j].N; ++i)
                        {
                            for (int h = 0; h < s.Aff[ii].N; ++h)
                            {
                                int ig, ih;
                                ig = s.Aff[j].Read_Gdl(i) - 1;
                                ih = s.Aff[ii].Read_Gdl(h) - 1;

                                // Sum accumulates, so contributions from other elements sharing
                                // these DOFs add up.
                                Mass.Sum(ig, ih, m.Read(j, ii));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lumped local mass: the three translational diagonal terms get w·V/g, then each gains
        /// |P_i|/g from loads already added by ComputeStaticLoad. For example, w = 18, V = 24 and g
        /// = 9.81 give about 44.04, and P[0] = −9.81 adds 1.0 to entry (0,0). Diagonals below 1e-5
        /// of the largest entry are then set to zero.
        /// </summary>
        public static void ComputeMassforMatrix(ref Collections Collections, Solid s, out UtilityLibrary.CSML.Matrix LocalMass, Boolean diagonal)
        {

            double Dmax = 0.0;
            Double g = UtilityLibrary.Matematics.Operations.g;

            var m = Collections.Templates[s.MaterialKey] as MasonryMaterial;

            Objects.Node[] nodesSup = new Objects.Node[s.NodeKeysInf.Count()];
            for (int i = 0; i < s.NodeKeysInf.Count(); i++)
                nodesSup[i] = Collections.Nodes.Collection[s.NodeKeysInf[i]].GetAs<Objects.Node>();

            Objects.Node[] nodesInf = new Objects.Node[s.NodeKeysSup.Count()];
            for (int i = 0; i < s.NodeKeysSup.Count(); i++)
                nodesInf[i] = Collections.Nodes.Collection[s.NodeKeysSup[i]].GetAs<Objects.Node>();

            var p = new Microsoft.Xna.Framework.Vector2[nodesSup.Count()];
            for (int i = 0; i < nodesSup.Count(); i++)
                p[i] = new Microsoft.Xna.Framework.Vector2(nodesSup[i].X, nodesSup[i].Y);
            // Same volume rule as GetVolume: area of the NodeKeysInf ring on XY times the Z gap to
            // the last NodeKeysSup node.
            var area = (double)UtilityLibrary.Matematics.Operations.Area(p) * Math.Abs(nodesSup[0].Z - nodesInf[nodesInf.Count() - 1].Z);
            Dmax = System.Convert.ToDouble(m.w) * area;

            LocalMass = new UtilityLibrary.CSML.Matrix(s.Aff.Count());

            // Only indices 0–2 are set, so rotational diagonal terms come only from what the
            // matrix already holds.
            for (int i = 0; i < s.Aff.Count(); ++i)
            {
                if (i == 0 || i == 1 || i == 2)
                    LocalMass.SetReal(i, i, Dmax / g);
            }

            // P must hold the accumulated loads before this runs, or this load-derived mass is
            // missing.
            LocalMass.Incr(0, 0, Math.Abs(s.P[0] / g));
            LocalMass.Incr(1, 1, Math.Abs(s.P[1] / g));
            LocalMass.Incr(2, 2, Math.Abs(s.P[2] / g));

            // Relative cut-off: with a largest diagonal of 44, any diagonal below 0.00044 is
            // zeroed.
            Dmax = LocalMass.Maximum() * 1e-5;
            for (int i = 0; i < s.Aff.Count(); ++i)
            {
                if (Math.Abs(LocalMass.Read(i, i)) < Dmax)
                    LocalMass.SetReal(i, i, 0);
            }
        }

        /// <summary>
        /// Same lumped mass as ComputeMassforMatrix but without the terms derived from the
        /// accumulated loads in P.
        /// </summary>
        public static void ComputeMassforMatrix_OLD(ref Collections Collections, Solid s, out UtilityLibrary.CSML.Matrix LocalMass)
        {

            double Dmax = 0.0;
            Double g = UtilityLibrary.Matematics.Operations.g;

            var m = Collections.Templates[s.MaterialKey] as MasonryMaterial;

            Objects.Node[] nodesSup = new Objects.Node[s.NodeKeysInf.Count()];
            for (int i = 0; i < s.NodeKeysInf.Count(); i++)
                nodesSup[i] = Collections.Nodes.Collection[s.NodeKeysInf[i]].GetAs<Objects.Node>();

            Objects.Node[] nodesInf = new Objects.Node[s.NodeKeysSup.Count()];
            for (int i = 0; i < s.NodeKeysSup.Count(); i++)
                nodesInf[i] = Collections.Nodes.Collection[s.NodeKeysSup[i]].GetAs<Objects.Node>();

            var p = new Microsoft.Xna.Framework.Vector2[nodesSup.Count()];
            for (int i = 0; i < nodesSup.Count(); i++)
                p[i] = new Microsoft.Xna.Framework.Vector2(nodesSup[i].X, nodesSup[i].Y);
            var area = (double)UtilityLibrary.Matematics.Operations.Area(p) * Math.Abs(nodesSup[0].Z - nodesInf[nodesInf.Count() - 1].Z);
            Dmax = System.Convert.ToDouble(m.w) * area;

            LocalMass = new UtilityLibrary.CSML.Matrix(s.Aff.Count());

            for (int i = 0; i < s.Aff.Count(); ++i)
            {
                if (i == 0 || i == 1 || i == 2)
                    LocalMass.SetReal(i, i, Dmax / g);
            }

            Dmax = LocalMass.Maximum() * 1e-5;
            for (int i = 0; i < s.Aff.Count(); ++i)
            {
                if (Math.Abs(LocalMass.Read(i, i)) < Dmax)
                    LocalMass.SetReal(i, i, 0);
            }
        }


        /// <summary>
        /// Ten columns: Id, Material, NodeInf0–3 and NodeSup0–3. GetExcelHeadersDimensionSolidInput
        /// and GetExcelValuesSolidInput must keep the same count and order.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersSolidInput()
        {
            List<ExcelHeader> headers = new List<ExcelHeader>();
            headers.Add(new ExcelHeader("Id", ExcelHeaderTypeEnum.String));
            headers.Add(new ExcelHeader("Material", ExcelHeaderTypeEnum.String));
            for (int i = 0; i < 4; i++)
            {
                headers.Add(new ExcelHeader("NodeInf" + i.ToString(), ExcelHeaderTypeEnum.String));
            }
            for (int i = 0; i < 4; i++)
            {
                headers.Add(new ExcelHeader("NodeSup" + i.ToString(), ExcelHeaderTypeEnum.String));
            }

            return headers;
        }

        public static List<object> GetExcelHeadersDimensionSolidInput()
        {
            List<object> dimensions = new List<object>();

            // One Unitless entry for each of the ten header columns.
            for (int i = 0; i < 10; i++)
                dimensions.Add(DefaultValues.Unitless);

            return dimensions;
        }

        /// <summary>
        /// Row values in header order: name, material template name, then the four bottom and four
        /// top node keys as strings.
        /// </summary>
        public static List<object> GetExcelValuesSolidInput(Collections Collections, Solid q)
        {
            List<object> wallinput = new List<object>();

            wallinput.Add(q.Name);
            wallinput.Add(Collections.Templates[q.MaterialKey].Name);

            for (int i = 0; i < 4; i++)
            {
                wallinput.Add(q.NodeKeysInf[i].ToString());
            }
            for (int i = 0; i < 4; i++)
            {
                wallinput.Add(q.NodeKeysSup[i].ToString());
            }

            return wallinput;
        }


        #region SOLID CALCULATIONS

        /// <summary>
        /// The constitutive law supplies only its modulus E; stiffness, area and length are all
        /// computed by Solid.GetFiberStiffness.
        /// </summary>
        internal static void GetFiberStiffness(Solid s, Interface I, VectorGM[] punti_fibra, ConstitutiveLawBase law, out Double k, out Double area, out Double length)
        {
            k = s.GetFiberStiffness(ref I, punti_fibra, law.E, out area, out length);
        }

        /// <summary>
        /// Chooses the solid's stiffness routine from the law's collocation. In-plane sliding
        /// collocations use GetSlidingStiffness. Otherwise, spring key 1 under the TwoSprings model
        /// uses the torsional routine, and anything else uses the out-of-plane routine. An element
        /// that is neither Interface nor InterfaceMF leaves the result at 0.
        /// </summary>
        internal static double GetSlidingStiffness(Solid s, Element eI, ConstitutiveLawBase Law, Spring spring, TypeModelTorsionEnum typemodel)
        {
            var WS = 0.0;
            var E = Law.E;
            if (Law.Collocation == ConstitutiveLawCollocation.InplaneSlidingHorizontal ||
                Law.Collocation == ConstitutiveLawCollocation.InplaneSlidingVertical ||
                Law.Collocation == ConstitutiveLawCollocation.InplaneSlidingDir3)
            {

                if (eI.TypeElem == ElementTypeEnum.Interface)
                    WS = s.GetSlidingStiffness(eI as Interface, E);
                else if (eI.TypeElem == ElementTypeEnum.InterfaceMF)
                    WS = s.GetSlidingStiffness(eI as InterfaceMF, E);
            }
            else
            {
                // Only spring 1 of the two-spring torsion model takes the torsional path, and it
                // always treats the element as an Interface.
                if (spring.Key == 1 && typemodel == TypeModelTorsionEnum.TwoSprings)
                {
                    //Torsional stiffness
                    WS = s.GetOutTorsiaonalSlidingStiffness(eI as Interface, E);

                }
                else
                {
                    if (eI.TypeElem == ElementTypeEnum.Interface)
                        WS = s.GetOutOfPlaneSlidingStiffness(eI as Interface, E, typemodel);
                    else if (eI.TypeElem == ElementTypeEnum.InterfaceMF)
                        WS = s.GetOutOfPlaneSlidingStiffness(eI as InterfaceMF, E, typemodel);
                }
            }
            return WS;
        }
        #endregion SOLID CALCULATIONS

        /// <summary>
        /// Mass as V·w/g, using the same volume rule as the local mass matrix but without any
        /// load-derived part.
        /// </summary>
        public static double GetMass(Solid s, Collections Collections)
        {
            var Volume = GetVolume(Collections, s);

            var m = Collections.Templates[s.MaterialKey] as MasonryMaterial;
            return Volume * m.w / UtilityLibrary.Matematics.Operations.g;
        }
    }
}
