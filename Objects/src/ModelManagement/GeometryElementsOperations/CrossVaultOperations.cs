/*
 * Manages cross vaults held in the shared Collections store: registering new ones, rejecting
 * duplicates, picking them by rectangle or ray, deciding visibility, drawing them in plan and 3D,
 * deleting them with their generated mesh, and copying the selection. Two vaults count as
 * duplicates when their node keys match as a set, and AddInCollection relies on CatchSame for
 * this, so DoCopy stops at the first copy that collides with an existing vault. Picking and
 * drawing read node positions from Collections.Nodes and mesh pieces from Collections.Quads and
 * Collections.Vertices through the key lists each vault stores. Adding and deleting also update
 * ModelSelector's indirect-selection collections. DeleteComputationalElements clears the vault's
 * key lists after removing the elements, and Delete calls it before the vault itself is removed.
 */
using ModelLibrary;
using Objects;
using System;
using System.Collections.Concurrent;
using System.Linq;
using UtilityLibrary.Tipi;
using UtilityLibrary.Matematics;
using XNALibrary.Geometry;
using static UtilityLibrary.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Mesher;
using UtilityLibrary;
using XNALibrary.UIDeviceControl;
using UIDeviceControl = XNALibrary.UIDeviceControl;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Rappresenta una pennatura
    /// </summary>
    public static class CrossVaultOperations
    {
        /// <summary>
        /// Aggiunge un elemento alla collection
        /// </summary>
        public static bool AddInCollection(ref Collections collections, CrossVault myGV)
        {
            // A duplicate node set is not inserted: the user is warned, the indirect-selected
            // elements are deleted, and true is returned, which callers such as DoCopy read as
            // "overlapping". The false result at the end means the vault was added.
            if (CatchSame(ref collections, myGV))
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("CrossVault is coincident with another existing CrossVault!",
                    UtilityLibrary.Software.NameHiStrA,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }
            else
            {
                // aggiungo in Collections
                collections.CrossVaults.Insert(myGV);

                // aggiungo in collectionsIndirectSelected
                int key = ModelSelector.CollectionsIndirectSelected.CrossVaults.newKey;
                // The vault is stored twice: once in the model collection and once, under a
                // freshly drawn newKey, in the indirect-selection collection; it is then
                // registered in its group by its KeyGroupObjects.
                ModelSelector.CollectionsIndirectSelected.CrossVaults.Collection.TryAdd(key, myGV);

                // aggiungo nel group
                GroupObjectOperations.AddInGroupObjects(collections, myGV.KeyGroupObjects, myGV.Key, myGV.TypeElem);
            }

            return false;
        }

        /// <summary>
        /// Compares node sets and ignores their order: both key arrays are sorted with
        /// OrdinaVettore and then compared element by element. For example, {7,3,5,1} and {1,5,3,7}
        /// both become {1,3,5,7} and count as the same vault. Returns true at the first match.
        /// </summary>
        public static bool CatchSame(ref Collections Collections, CrossVault CrossVault)
        {

            // se la Collections è vuota allora vuol dire che è la prima finestra, 
            // non è possibile avere due finestre con gli stessi vertici
            if (Collections.CrossVaults.Collection.Count == 0)
                return false;

            // keys_order holds the sorted keys of the vault being compared; myGV is only a holder
            // for the sorted keys of the candidate and is never inserted anywhere.
            int[] keys_order;
            CrossVault myGV = new CrossVault();
            myGV.NodeKeys = UtilityLibrary.Matematics.Operations.OrdinaVettore(CrossVault.NodeKeys);

            // creo una lista di finestre già inserite e vi aggiungo quella nuova
            foreach (CrossVault cvCf in Collections.CrossVaults.Collection.Values)
            {
                keys_order = new int[cvCf.NodeKeys.Length];

                // ordino cresc. la Collections dei vertici (numero vertici maggiore di 4 !!!
                keys_order = UtilityLibrary.Matematics.Operations.OrdinaVettore(cvCf.NodeKeys);

                // controllo se è già presente 
                bool result = true;
                // The loop bound is the existing vault's key count, and every position must match
                // for result to stay true.
                for (int i = 0; i < cvCf.NodeKeys.Length; i++)
                    result = result && keys_order[i] == myGV.NodeKeys[i];

                if (result)
                    return true;

                keys_order = null;
            }

            return false;

        }
        /// <summary>
        /// esegue il controllo se la selezione rettangolare è di selezione interna o esterna
        /// se è esterna allora sono selezionati solo gli oggetti completamente interni
        /// se è interna allora i vertici degli oggetti possono sforare
        /// </summary>
        public static bool CatchInRectangularSelection(ref UIDeviceControl.Camera Camera, Collections Collections, Ray Ray, out ConcurrentBag<Element> CrossVaults)
        {
            // found is the method's result and becomes true once any vault is collected; trovato
            // is reset for each vault and decides whether that vault joins the bag.
            bool found = false;
            bool trovato = false;
            CrossVaults = new ConcurrentBag<Element>();

            // recupero le coordinate del mouse sullo schermo
            float px0 = Camera.MousePositionInitial.X;
            // The rectangle runs from the screen point where the drag started to the current mouse
            // point.
            float py0 = Camera.MousePositionInitial.Y;

            float px1 = Camera.MousePositionCurrent.X;
            float py1 = Camera.MousePositionCurrent.Y;

            // inizializzo le variabili di selezione
            bool selezioneInterna = px0 > px1;

            // Dragging right to left (start X greater than current X) turns on the crossing mode.
            // Example: start (400,100) and current (100,300) give crossing mode with a rectangle
            // of X 100..400 and Y 100..300.
            float minPx = System.Math.Min(px0, px1);
            float maxPx = System.Math.Max(px0, px1);

            float minPy = System.Math.Min(py0, py1);
            float maxPy = System.Math.Max(py0, py1);


            // recupero le coordinate del mondo dei punti estremi della pennatura
            
            const int nNodes = 4;
            // Only the first four node keys of each vault are projected here.
            Vector3[] NodePosition = new Vector3[nNodes];
            Vector3 MediumPoint = Vector3.Zero; // baricentro della pennatura
            foreach (CrossVault cv in Collections.CrossVaults.Collection.Values)
            {
                // recupero le coordinate del quad nel mondo virtuale
                for (int i = 0; i < nNodes; i++)
                {
                    NodePosition[i] = Collections.Nodes.Get(cv.NodeKeys[i]).Point;
                    MediumPoint = 0.5f * (MediumPoint + NodePosition[i]);
                }

                // Crossing mode: a vault is taken if any of its four corner nodes projects inside
                // the rectangle; otherwise each edge of each of its mesh quads is tested for
                // crossing the rectangle.
                if (selezioneInterna)
                {
                    trovato = false;
                    for (int i = 0; i < nNodes; i++)
                    {
                        Vector3 v = Camera.Project(NodePosition[i]);
                        trovato = v.X >= minPx && v.X <= maxPx && v.Y >= minPy && v.Y <= maxPy;
                        if (trovato)
                            break;
                    }

                    if (!trovato)
                    {
                        // controllo che i quad non si intersechino con la selezione

                        Vector3 p0, p1;
                        p0 = p1 = default;
                        // The inner break runs at the start of the next edge, so the last edge's
                        // result carries on to the check after the edge loop and stops the scan
                        // over quads.
                        foreach (int quadKey in cv.QuadKeys)
                        {
                            var element = Collections.Quads.Get(quadKey);
                            Quad q = element.GetAs<Quad>();
                            // ciclo sui 4 lati
                            for (int i = 0; i < nNodes; i++)
                            {
                                if (trovato)
                                    break;

                                // The fourth edge closes the quad by joining node 3 back to node
                                // 0.
                                if (i == nNodes - 1)
                                {
                                    p0 = Camera.Project(Collections.Nodes.Get(q.NodeKeys[i]).Point);
                                    p1 = Camera.Project(Collections.Nodes.Get(q.NodeKeys[0]).Point);
                                }
                                else
                                {
                                    p0 = Camera.Project(Collections.Nodes.Get(q.NodeKeys[i]).Point);
                                    p1 = Camera.Project(Collections.Nodes.Get(q.NodeKeys[i + 1]).Point);
                                }

                                // controllo se il segmento p0p1 interseca il rettangolo di selezione
                                trovato = ModelOperations.CheckIfLineIntersectRectangleSelection(p0, p1, minPx, maxPx, minPy, maxPy);
                            }
                            if (trovato)
                                break;
                        }
                    }
                }
                else
                {
                    // Window mode starts from true and ANDs each node, so all four projected
                    // corners must lie inside the rectangle.
                    trovato = true;
                    for (int i = 0; i < nNodes; i++)
                    {
                        Vector3 v = Camera.Project(NodePosition[i]);
                        trovato = trovato && (v.X >= minPx && v.X <= maxPx && v.Y >= minPy && v.Y <= maxPy);
                    }
                }

                // Vaults are added to the bag one by one; the bag and found stay empty and false
                // when no vault qualifies.
                if (trovato)
                {
                    // Se un vertice della finestra è dentro, allora appartiene alla selezione
                    found = true;
                    CrossVaults.Add(cv);
                }

            }

            return found;
        }

        /// <summary>
        /// Finds the visible vault nearest along the ray. It returns false at once when cross
        /// vaults are hidden as a whole, and it skips each vault that IsVisible rejects.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, UIDeviceControl.Camera _camera, Ray Ray, out CrossVault cv, out float? Distance)
        {
            bool ret = false;
            cv = null;
            Distance = null;
            if (ModelDrawer.CrossVaultSettings.IsVisible == false) return ret;

            // Ray is a struct passed by value, so this normalises only the local copy used by the
            // intersection tests.
            Ray.Direction.Normalize();
            float? _dist = null, hitDistance;

            int keyDist = 0;
            foreach (CrossVault g in Collections.CrossVaults.Collection.Values)
            {
                if (!IsVisible(Collections, _camera, g))
                    continue;

                // verifico se il ray interseca i quad
                if (IsRayIntersect(Collections, g, Ray, out hitDistance) == false) continue;

                // se sono qui, allora ho trovato un quad intersecato dal raggio
                ret = true;

                // verifico se questo quad è più vicino all'osservatore
                if (_dist.HasValue && !(hitDistance < _dist))
                {
                    // A farther or equally distant hit is skipped, so on a tie the vault met first
                    // in the collection keeps its place.
                    continue;
                }
                // se è più vicino, lo salvo
                _dist = hitDistance;
                keyDist = g.Key;

            }

            // ret can be true while cv and Distance stay null if the nearest vault's Key is 0,
            // because the lookup also needs keyDist > 0.
            if (ret && _dist != null && keyDist > 0)
            {
                // se sono qui, allora ho trovato il quad più vicino
                cv = Collections.CrossVaults.Get(keyDist).GetAs<CrossVault>();
                Distance = _dist;
            }
            return ret;
        }

        /// <summary>
        /// Takes the view direction from the camera and passes it to the overload below.
        /// </summary>
        public static bool IsVisible(Collections Collections, UIDeviceControl.Camera Camera, CrossVault GV)
        {

            return IsVisible(Collections, Camera.ViewDirection, GV);
        }

        /// <summary>
        /// A vault is drawn or picked only when the global cross-vault setting and its own Visible
        /// flag are both on. In plan (XY) and in every other non-3D view it is also hidden once
        /// more than one of its four nodes lies outside the drawing-plane band. One node outside
        /// still leaves it visible; two hide it. 3D views skip the band test.
        /// </summary>
        public static bool IsVisible(Collections Collections, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, CrossVault GV)
        {
            bool isVisible = ModelDrawer.CrossVaultSettings.IsVisible && GV.Visible;

            if (isVisible)
            {
                if (ViewDirection == ViewDirectionEnum.XY)
                {
                    bool b = true;
                    int n = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        Vector3 p = Collections.Nodes.Collection[GV.NodeKeys[j]].Point;
                        bool c = UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(p, false);
                        if (!c)
                        {
                            // b becomes false as soon as any node is outside, so the check below
                            // only depends on n being 2 or more.
                            b &= false;
                            n++;
                        }
                    }

                    if (!b && n > 1)
                        isVisible = false;
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool b = true;
                    int n = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        Vector3 p = Collections.Nodes.Collection[GV.NodeKeys[j]].Point;
                        bool c = UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(p, false);
                        if (!c)
                        {
                            b &= false;
                            n++;
                        }
                    }

                    if (!b && n > 1)
                        isVisible = false;
                }
            }

            return isVisible;
        }


        /// <summary>
        /// Seeds the vault's two minimum quad counts from VaultMesher's current values.
        /// </summary>
        internal static void SetDefaultValues(CrossVault gv)
        {
            gv.QuadNumMin2 = VaultMesher.QuadNumMin2;
            gv.QuadNumMin1 = VaultMesher.QuadNumMin1;

        }
        /// <summary>
        /// disegna il cunei di cross vault
        /// </summary>
        public static void DrawViewXY(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Collections Collections, CrossVault GV, Color myColor)
        {
            // recupero le coordinate del quad nel mondo virtuale
            const int nNodes = 4;
            // The four corners come from the first four node keys in stored order.
            Vector3[] vectemp = new Vector3[nNodes];
            for (int j = 0; j < nNodes; j++)
            {
                vectemp[j] = Collections.Nodes.Collection[GV.NodeKeys[j]].Point;
            }
            // The Z of this cross product tells the turning direction of the corners seen in plan,
            // and this chooses the order used for the patch and the lunettes.
            Vector3 n = Vector3.Cross(vectemp[1] - vectemp[0], vectemp[2] - vectemp[1]);
            // disegno il quad
            if (n.Z > 0) // sono in senso orario
            {
                // The patch uses the stored corner order, and lunettes are drawn on edges 0→1 and
                // 2→3.
                Patch.Draw(ref vectemp, myColor);

                DrawLunetteCrossVault(ref _dev, ref _camera, ref vectemp, 0, 1);
                DrawLunetteCrossVault(ref _dev, ref _camera, ref vectemp, 2, 3);
            }
            else
            {
                // For the opposite turning the patch corners are reversed and each lunette edge is
                // walked backwards (1→0, 3→2), so both branches give the lunettes the same
                // orientation relative to the drawn patch.
                Patch.Draw(vectemp[3], vectemp[2], vectemp[1], vectemp[0], myColor);

                DrawLunetteCrossVault(ref _dev, ref _camera, ref vectemp, 1, 0);
                DrawLunetteCrossVault(ref _dev, ref _camera, ref vectemp, 3, 2);
            }

            vectemp = null;
            // disegno i nodi
            NodeOperations.Draw(GV.NodeKeys);
        }

        /// <summary>
        /// Draws the meshed vault as a solid: for each quad, its top face and then its reversed
        /// bottom face; then each quad edge with wrap-around (edge 3 joins node 3 to node 0); then
        /// the triangular vertex pieces in the same way with three nodes; and finally the vault's
        /// nodes.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Collections Collections, CrossVault g, Microsoft.Xna.Framework.Color BodyColor, float Alpha, Color colorBorder, float ThicknessBorder)
        {

            // Scaling the colour by Alpha scales all four channels, which gives a see-through body
            // for Alpha below 1.
            BodyColor *= Alpha;
            Color colorBorderU = Color.Gray;

            foreach (int key in g.QuadKeys)
            {
                Quad q = Collections.Quads.Collection[key];


                // lato superiore
                DrawPatch(ref _dev, ref _camera, ref Collections, q, BodyColor, 0, 1, 2, 3);


                // retro lato inferiore
                DrawPatch(ref _dev, ref _camera, ref Collections, q, BodyColor, 3, 2, 1, 0);

                for (int i = 0; i < 4; i++)
                {
                    // jj wraps to 0 for the last edge, so the four edges are 0-1, 1-2, 2-3, 3-0.
                    int jj = (i + 1) == 4 ? 0 : i + 1;
                    q.DrawPatch(colorBorderU, colorBorder, i, jj, false, 0f, false, ThicknessBorder, false);
                }

            }
            foreach (int key in g.VertexKeys)
            {
                Vertex ver = Collections.Vertices.Collection[key].GetAs<Vertex>();

                VertexOperations
                    .DrawPatch(ver, BodyColor, colorBorder, ThicknessBorder, 0, 1, 2, true, false, 0f, false);

                VertexOperations.DrawPatch(ver, BodyColor, colorBorder, ThicknessBorder, 2, 1, 0, true, false, 0f, false);

                for (int i = 0; i < 3; i++)
                {
                    // Same wrap for triangles: edges 0-1, 1-2, 2-0.
                    int ij = (i + 1) == 3 ? 0 : i + 1;
                    VertexOperations.DrawPatch(ver, colorBorderU, colorBorder, ThicknessBorder, i, ij, false, 0f, false, false);

                }

            }

            // disegno i nodi
            NodeOperations.Draw(g.NodeKeys);
        }


        /// <summary>
        /// Textured version: the top and reversed bottom of each quad get the texture, and the four
        /// side strips across the thickness are drawn in gray with the two-node DrawPatch. Only
        /// QuadKeys are walked here, so no triangular vertex pieces are drawn.
        /// </summary>
        public static void DrawView3D(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Collections Collections, CrossVault GV, Texture2D texture, float scaleFactor)
        {

            foreach (int key in GV.QuadKeys)
            {
                Quad q = Collections.Quads.Collection[key];


                // lato superiore
                DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 0, 1, 2, 3);


                // retro lato inferiore
                DrawPatch(ref _dev, ref _camera, ref Collections, q, texture, scaleFactor, 3, 2, 1, 0);


                // bordo superiore
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 0, 1);
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 1, 2);
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 2, 3);
                DrawPatch(ref _dev, ref _camera, ref Collections, q, Color.Gray, 3, 0);


            }

            // disegno i nodi
            NodeOperations.Draw(GV.NodeKeys);
        }
        /// <summary>
        /// disegna una lunetta sul cunei di cross vault
        /// </summary>
        private static void DrawLunetteCrossVault(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Vector3[] vectemp, int NodeKeyI, int NodeKeyJ)
        {
            float l = (vectemp[NodeKeyJ] - vectemp[NodeKeyI]).Length();
            int stepCount = 100;
            float delta = l / stepCount;
            // The three returned components are used below as the coefficients a, b and c of y =
            // a·x² + b·x + c; the curve's size scales with l.
            Vector3 equaParabola = Operations.GetParabolaEquation(0, 0.1f * l, 0,
                0, 0.5f * l, l);

            Vector3[] vec = new Vector3[stepCount + 1];
            Vector3[] vec1 = new Vector3[stepCount + 1];



            for (int j = 0; j <= stepCount; j++)
            {
                float x = j * delta;
                // Each sample gives an upper point on the curve and a lower point at y = 0, both
                // with local z = 0.1, which are mapped into world space with the edge I→J as the
                // local frame.
                float y = equaParabola.X * (float)System.Math.Pow(x, 2) + equaParabola.Y * x + equaParabola.Z;
                Vector3 ptemp = new Vector3(x, y, 0.1f);

                // lunetta superiore vec
                vec[j] = Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], ptemp, 0);
                // lunetta inferiore vec1
                ptemp = new Vector3(x, 0, 0.1f);
                // vec1 is the straight base of the lunette and vec its curved edge; both arrays
                // share the index j.
                vec1[j] = Operations.FramePolygonLocalToGlobal(vectemp[NodeKeyI], vectemp[NodeKeyJ], ptemp, 0);
            }


            // disegno il contorno delle lunette
            Polyline.Draw(ref vec, false, Color.Black, false);
            // disegno le superfici delle lunette
            for (int j = 0; j < stepCount; j++)
            {
                // Each strip between samples j and j+1 becomes one filled quad, 100 in all,
                // joining the base to the curve.
                Patch.Draw(vec1[j], vec1[j + 1], vec[j + 1], vec[j], Color.Goldenrod);
            }

            vec = null;
            vec1 = null;

        }
        /// <summary>
        /// disegna una patch tra due nodi
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2)
        {
            // Builds a side strip across the thickness between two quad corners: each corner is
            // offset by minus and plus half its own thickness along its own normal, so the strip
            // spans the full shell depth at both ends.
            Vector3[] vec = new Vector3[4];
            vec[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]);
            vec[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]);
            vec[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], 0.5f * q.Thickness[NodeKey2]);
            vec[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], 0.5f * q.Thickness[NodeKey1]);

            // disegno il quad
            Patch.Draw(ref vec, myColor, 1, true);

            vec = null;

        }
        /// <summary>
        /// disegna una patch tra due nodi
        /// </summary>
        private static void DrawCrossVaultPatch(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            // Gives the same thickness strip as the coloured two-node DrawPatch, but textured with
            // scaleFactor.
            Vector3[] vec = new Vector3[4];
            vec[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]);
            vec[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]);
            vec[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], 0.5f * q.Thickness[NodeKey2]);
            vec[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], 0.5f * q.Thickness[NodeKey1]);

            // disegno il quad
            Patch.Draw(ref vec, texture, scaleFactor, true);

            vec = null;

        }

        /// <summary>
        /// restituisce i vertici di una patch tra quattro nodi
        /// </summary>
        internal static Vector3[] GetPatchVertices(ref Collections Collections, Quad q, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool extruded = true)
        {
            // recupero i quattro vertici del quad
            Vector3[] vec = new Vector3[4];
            // The four indices pick positions in q.NodeKeys, so the corner order passed in sets
            // the winding of the returned patch.
            vec[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point;
            vec[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point;
            vec[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point;
            vec[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point;

            // eventuale estrusione della patch
            if (extruded)
            {
                float k = 1f;
                // The sign of the offset follows the corner order: (0,1,2,3) has 0 < 3, so k = +1
                // and the patch sits half a thickness along the normals; (3,2,1,0) has 3 > 0, so k
                // = −1 and the reversed patch sits on the other face.
                if (NodeKey1 > NodeKey4)
                    k = -1f;

                // Each corner moves by its own normal and thickness, so a quad of varying
                // thickness gives a face that is not parallel to the mid-surface.
                vec[0] += Vector3.Multiply(q.Normal[NodeKey1], 0.5f * k * q.Thickness[NodeKey1]);
                vec[1] += Vector3.Multiply(q.Normal[NodeKey2], 0.5f * k * q.Thickness[NodeKey2]);
                vec[2] += Vector3.Multiply(q.Normal[NodeKey3], 0.5f * k * q.Thickness[NodeKey3]);
                vec[3] += Vector3.Multiply(q.Normal[NodeKey4], 0.5f * k * q.Thickness[NodeKey4]);
            }

            // infine lo restituisco
            return vec;

        }

        /// <summary>
        /// disegna una patch tra quattro nodi
        /// </summary>
        internal static void DrawPatch(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            // extruded keeps its default of true here, so the drawn patch is always the offset
            // face.
            Vector3[] vec = GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4);

            // disegno il quad
            Patch.Draw(ref vec, myColor, 1, true);

            vec = null;

        }

        /// <summary>
        /// disegna una patch tra quattro nodi
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice _dev, ref UIDeviceControl.Camera _camera, ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            // Same sign rule as GetPatchVertices: k = −1 only when the first index is greater than
            // the last, which places the reversed bottom face on the far side.
            float k = 1f;
            if (NodeKey1 > NodeKey4)
                k = -1f;

            Vector3[] vec = new Vector3[4];
            vec[0] = Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], k * 0.5f * q.Thickness[NodeKey1]);
            vec[1] = Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], k * 0.5f * q.Thickness[NodeKey2]);
            vec[2] = Collections.Nodes.Collection[q.NodeKeys[NodeKey3]].Point + Vector3.Multiply(q.Normal[NodeKey3], k * 0.5f * q.Thickness[NodeKey3]);
            vec[3] = Collections.Nodes.Collection[q.NodeKeys[NodeKey4]].Point + Vector3.Multiply(q.Normal[NodeKey4], k * 0.5f * q.Thickness[NodeKey4]);

            // disegno il quad
            Patch.Draw(ref vec, texture, scaleFactor, true);

            // rimuovo la collection vec
            vec = null;

        }

        /// <summary>
        /// Cheap rejection first: an axis-aligned box around the vault's nodes is built and tested
        /// against the ray, and only on a hit are the mesh quads, and then the vertex triangles,
        /// tested.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, CrossVault cv, Ray ray, out float? Distance)
        {
            bool ret = false;
            Distance = null;

            // verifico se ray interseca i quad
            float? d2;

            // The margins below multiply the vault's thickness and rise values by this factor.
            // Example: ThicknessBase = 0.3 widens X and Y by 30 on each side, and Freccia +
            // ThicknessKey = 0.5 raises the top by 50; the bottom Z is not lowered.
            float superfScale = 100; // 10 m è il fattore di larghezza delle finestre
            int nn = cv.NodeKeys.Length;
            Vector3 maximumCv = Collections.Nodes.Get(cv.NodeKeys[0]).GetAs<Node>().Point;
            Vector3 minimumCv = maximumCv;

            for (int j = 1; j < nn; j++)
            {
                minimumCv = Vector3.Min(minimumCv, Collections.Nodes.Get(cv.NodeKeys[j]).GetAs<Node>().Point);
                maximumCv = Vector3.Max(maximumCv, Collections.Nodes.Get(cv.NodeKeys[j]).GetAs<Node>().Point);
            }
            maximumCv.Z += (cv.Freccia + cv.ThicknessKey) * superfScale;
            maximumCv.X += cv.ThicknessBase * superfScale;
            maximumCv.Y += cv.ThicknessBase * superfScale;
            minimumCv.X -= cv.ThicknessBase * superfScale;
            minimumCv.Y -= cv.ThicknessBase * superfScale;

            BoundingBox bb = new BoundingBox(minimumCv, maximumCv);
            if (bb.Intersects(ray) != null)
            {
                foreach (int quadKey in cv.QuadKeys)
                {
                    Quad q = Collections.Quads.Collection[quadKey];
                    // The scan stops at the first quad in QuadKeys order that the ray hits, so
                    // Distance is that quad's distance and not a minimum over all quads.
                    if (q.IsRayIntersect(ray, out d2))
                    {
                        UtilityLibrary.Matematics.Operations.CheckDistance(ref Distance, d2);
                        break;
                    }
                }

                // se non ha intersecato con i quad va in vertex
                if (Distance.HasValue)
                    ret = true;
                else
                {
                    // verifico se ray interseca i vertex
                    foreach (int vertexKey in cv.VertexKeys)
                    {
                        // Vertex triangles are tested only when no quad was hit, again stopping at
                        // the first one that is hit.
                        Vertex ver = Collections.Vertices.Collection[vertexKey];
                        if (VertexOperations.IsRayIntersected(ref Collections, ver, ray, out d2))
                        {
                            UtilityLibrary.Matematics.Operations.CheckDistance(ref Distance, d2);
                            break;
                        }
                    }

                    // se non ha intersecato con nessun vertex allora va in null
                    if (Distance.HasValue) ret = true;
                }

            }
            return ret;
        }

        /// <summary>
        /// Does nothing when the vault's key is not in the collection. Otherwise it removes the
        /// generated mesh, loads and constraints first, then passes each defining node to the
        /// indirect-selection handling, and removes the vault last.
        /// </summary>
        internal static void Delete(Collections collections, CrossVault _obj)
        {
            // verifico se sussiste l'elemento nella lista
            if (collections.CrossVaults.Collection.ContainsKey(_obj.Key))
            {
                // se non sono fatte eliminazioni sugli elementi interni, le faccio
                DeleteComputationalElements(collections, _obj);

                // restituisco i nodi alla collection NodeIndirectSelected
                foreach (int key in _obj.NodeKeys)
                {
                    Node node = collections.Nodes.Get(key).GetAs<Node>();

                    // tolgo nel indirect selection se presente
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                }

                // cancello dalla collection del collections
                collections.CrossVaults.RemoveByKey(_obj.Key);

            }
        }

        /// <summary>
        /// Removes everything generated for the vault: quads, vertex triangles, trusses and line
        /// restraints with their restraints. The nodes each of them uses are passed to the
        /// indirect-selection handling, and each key list is cleared once its loop ends.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, CrossVault _obj)
        {
            // cancello quad
            int keyCount = _obj.QuadKeys.Count;
            for (int i = 0; i < keyCount; i++)
            {
                // The loop reads by index up to the count taken before it, and QuadKeys is cleared
                // only after the loop.
                int quadKey = _obj.QuadKeys.ElementAt(i);
                Quad q = collections.Quads.Get(quadKey).GetAs<Quad>();
                // Quads have four nodes and vertex triangles three, hence the 4 and 3 loop bounds.
                for (int j = 0; j < 4; j++)
                {
                    int nodeKey = q.NodeKeys[j];
                    Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();

                    // tolgo le influenze del nodo
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                }

                // rimuovo
                collections.Quads.RemoveByKey(quadKey);
            }
            _obj.QuadKeys.Clear();

            // cancello vertici
            keyCount = _obj.VertexKeys.Count;
            for (int i = 0; i < keyCount; i++)
            {
                int vertexKey = _obj.VertexKeys.ElementAt(i);
                Vertex ver = collections.Vertices.Get(vertexKey).GetAs<Vertex>();
                for (int j = 0; j < 3; j++)
                {
                    int nodeKey = ver.NodeKeys[j];
                    Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();

                    // tolgo le influenze del nodo
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                }

                // rimuovo
                collections.Vertices.RemoveByKey(vertexKey);
            }
            _obj.VertexKeys.Clear();

            // cancello truss
            var keys = _obj.TrussKeys.ToList();
            // Trusses are visited from a List copy of TrussKeys, and keys no longer in the truss
            // collection are skipped.
            foreach (int trussKey in keys)
            {
                if (collections.Truss.Collection.ContainsKey(trussKey))
                {
                    Truss t = collections.Truss.Get(trussKey).GetAs<Truss>();
                    TrussOperations.Delete(collections, t);
                }
            }
            _obj.TrussKeys.Clear();

            // cancello restrains ed influence
            foreach (int key in _obj.GeometryLineRestraintKeys)
            {
                if (collections.GeometryLineRestraints.Collection.ContainsKey(key))
                {
                    GeometryLineRestraint ld = collections.GeometryLineRestraints.Get(key).GetAs<GeometryLineRestraint>();

                    // cancello i restraints
                    for (int i = ld.RestraintKeys.Count - 1; i >= 0; i--)
                    {
                        // Restraints are walked by index from last to first, and keys already
                        // missing from the restraint collection are skipped.
                        int rKey = ld.RestraintKeys.ElementAt(i);
                        if (collections.Restraints.Collection.ContainsKey(rKey))
                        {
                            collections.Restraints.Get(rKey).GetAs<Restraint>().Delete();
                        }
                    }

                    // restituisco i nodi nelle indirect selection
                    foreach (int nodeKey in ld.NodeKeys)
                    {
                        Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();

                        // tolgo nel indirect selection se presente
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }

                    // cancello
                    collections.GeometryLineRestraints.RemoveByKey(key);
                }
            }
            _obj.GeometryLineRestraintKeys.Clear();

        }

        /// <summary>
        /// Cattura se il template t è impiegato in qualche Cross Vault
        /// </summary>
        public static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, Collections collections)
        {
            // True when at least one vault matches the template; with no vaults it is false for
            // every purpose type. The check runs in parallel over the vaults.
            return collections.CrossVaults.Collection.Values.AsParallel().Cast<CrossVault>()
                .Where(q => CatchIfTemplateIsUsed(collections, t, q)).Count() > 0;
        }
        /// <summary>
        /// Only the material cases depend on the vault itself. The area-load and vault-load cases
        /// return the LoadElements answer whatever the vault, and LoadCombination and any other
        /// purpose give false.
        /// </summary>
        private static bool CatchIfTemplateIsUsed(Collections coll, Objects.Template.TemplateBase t, CrossVault a)
        {
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                    // A masonry material template is matched through the vault's MaterialKey.
                    if (a.MaterialKey == t.Key)
                        return true;
                    break;
                case PurposeTypeEnum.LoadCombination:
                    break;
                case PurposeTypeEnum.AreaLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.VaultLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.SteelMaterial:
                    // The steel of the ties is matched through the vault's MaterialSteelKey.
                    return a.MaterialSteelKey == t.Key;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Copies every directly selected vault, shifted by dx. Each clone has its selection, name
        /// and generated quad, vertex and line-restraint keys reset, is flagged as
        /// geometry-modified, and has its reference-system origin moved by dx.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool overlapping = false;
            foreach (CrossVault cvRef in ModelSelector.CollectionsDirectSelected
                .CrossVaults.Collection.Values)
            {
                // Creo copia del cross vault
                Objects.CrossVault cv = cvRef.Clone<Objects.CrossVault>();
                // The name is nulled here and again a few lines below, and the flag is reset
                // twice; the net result is the same.
                cv.Selected = false; // di default alla pressione del pulsante copia sono tutti selezionati
                cv.Name = null; // per presenza di campi null nel setting del mesher se cliccato subito
                cv.Selected = false; // di default alla pressione del pulsante copia sono tutti selezionati
                cv.QuadKeys.Clear();  // inizializzo i nodi generati come da copiare
                cv.VertexKeys.Clear();  // inizializzo i nodi generati come da copiare
                cv.GeometryLineRestraintKeys.Clear();  // i vincoli del croosvault copiato non saranno quelli generati dal cross vault originale
                cv.Name = null; // NomeDefault da aggiornare dopo genera mesh
                cv.IsGeometryModified = true;
                cv.ReferenceSystem.Origin = cv.ReferenceSystem.Origin + dx;

                // Creo copia dei nodi
                int n = -1;
                Node node;
                // n follows the position in the original key array, so each translated node's key
                // goes into the same slot of the clone's NodeKeys.
                foreach (int nodeKey in cvRef.NodeKeys)
                {
                    n++;
                    node = collections.Nodes.Get(nodeKey).GetAs<Node>();
                    node = NodeOperations.TranslateNode(ref collections, node, dx);
                    cv.NodeKeys[n] = node.Key;
                }

                // AddInCollection returns true when the copy's node set matches an existing vault;
                // copying then stops, and any later selected vaults are left uncopied.
                overlapping = CrossVaultOperations.AddInCollection(ref collections, cv);
                if (overlapping) break;
            }

            return overlapping;
        }
    }
}
