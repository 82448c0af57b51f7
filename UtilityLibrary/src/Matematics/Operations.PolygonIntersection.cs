/*
 * Tests how two planar polygons relate and computes their common region, mostly for four-vertex
 * shapes. IntersectionTest sorts a pair of 2D vertex lists into five cases: coincident, contained
 * either way, crossing edges, or none. It builds on the point-in-polygon and segment-crossing
 * tests below, and IntersectionTestForGUI uses it for selection windows. The 3D entry points
 * reject repeated vertices and non-coplanar input, then project both shapes into one 2D frame
 * built from the first shape and classify them. For crossing shapes they call
 * IntersectQuadrilater, which slices the overlap into vertical strips, reduces it to four corners
 * and maps them back to 3D; sliver results are dropped.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {
        #region Funzioni Statiche pubbliche

        /// <summary>
        /// Verifica l’intersezione di una finestra di selezione con una geometria (poligonale o chiusa)
        /// </summary>
        /// <param name="IntersectMode">(True = Verifica intersezione geometria e poligono, False = Verifica inclusione geometria nella poligonale)</param>
        /// <param name="_finestraSelezione">Poligonale della finestra di selezione, definita come una sequenza
        /// di coppie di punti XY che individua un poligono aperto (p1, p2, p3, p4).
        /// __p1 -----a----- p2
        /// |                |
        /// |                |
        /// d                b 
        /// |                |
        /// |                |
        /// p4------c------ p3
        /// </param>
        /// <param name="_verticiOggetto">Poligonale dell’oggetto, definita come una sequenza di
        /// coppie di punti XY che individua un poligono aperto. I punti vengono letti in senso antiorario
        /// (p1, p2, p3, p4).
        /// __p1 -----a----- p2
        /// |                |
        /// |                |
        /// d                b 
        /// |                |
        /// |                |
        /// p4------c------ p3
        /// </param>
        public static bool IntersectionTestForGUI(bool IntersectMode, List<Vector2> _finestraSelezione, List<Vector2> _verticiOggetto)
        {
            int _incrocioLinee;
            // Two vertices describe one segment, so the first vertex is appended to close it and
            // let the edge loops treat it as a polygon. The list is the caller's own object, so
            // the caller sees the extra vertex afterwards.
            if (_verticiOggetto.Count == 2)
                _verticiOggetto.Add(_verticiOggetto.First());

            //Test intersezione (IntersectMode = true) o inclusione (IntersectMode = false) di una geometria in una finestra di selezione
            if (IntersectMode)
            {
                //Inizialmente considero la geometria non interna
                bool internal_intersection = false;

                //Verifica incrocio geometria (selezione)
                _incrocioLinee = Operations.IntersectionTest(_finestraSelezione, _verticiOggetto, false);
                // The window is passed first, so results 2 (object inside window), 3 (every window
                // vertex matches an object vertex) and 4 (edges cross) count as a hit. Results 0
                // and 1 (window wholly inside the object) give false.
                if (_incrocioLinee > 1)
                    internal_intersection = true;
                return internal_intersection;
            }
            else
            {
                //Inizialmente considero la geometria interna
                bool internal_inlcude = true;
                int _numeroNodiPoligono = _verticiOggetto.Count;
                // The window is read as an axis-aligned box from three corners: X runs from p1 to
                // p2 and Y from p3 up to p1, so p1 must be the upper-left corner with Y growing
                // upward. Example: window (0,10),(10,10),(10,0),(0,0) accepts X and Y in [0,10],
                // edges included.
                float _p1x = _finestraSelezione[0].X, _p2x = _finestraSelezione[1].X, _p3y = _finestraSelezione[2].Y, _p1y = _finestraSelezione[0].Y;

                //Verifica dell'inclusione della geometria all'interno del poligono di selezione
                for (int i = 0; i < _numeroNodiPoligono; i++)
                {
                    Vector2 currPoint = _verticiOggetto[i];
                    // Every vertex must fall in the box. The flag can only go from true to false,
                    // so an empty vertex list counts as included.
                    internal_inlcude = internal_inlcude && ((currPoint.X >= _p1x && currPoint.X <= _p2x) && (currPoint.Y >= _p3y && currPoint.Y <= _p1y));
                }
                return internal_inlcude;
            }
        }

        /// <summary>
        /// Indica se due poligonali hanno un punto comune.
        /// </summary>
        /// <param name="NodeList1">La lista dei vertici XY del primo poligono</param>
        /// <param name="NodeList2">La lista dei vertici XY del secondo poligono</param>
        /// <returns>Il tipo di relazione tra i poligoni.
        /// 0 = CASO GENERICO,
        /// 1 = CASO 1,
        /// 2 = CASO 2,
        /// 3 = CASO 3,
        /// 4 = CASO 4.</returns>
        public static int IntersectionTest(List<Vector2> NodeList1, List<Vector2> NodeList2, bool IncludeExtremeNodes)
        {
            // Receives crossing points from the segment test, which the classification does not
            // use.
            Vector2 implicitColon;
            bool same = true;
            bool onPoint = false;
            int i = 0, j = 0;
            var totalNodeList1 = NodeList1.Count;
            var totalNodeList2 = NodeList2.Count;

            //Test se i poligoni sono coincidenti
            while (same && i < totalNodeList1)
            {
                // Scans NodeList2 for a vertex within ToleranceNode of NodeList1[i] on both axes,
                // stopping at the first match.
                j = 0;
                onPoint = false;
                while (j < totalNodeList2 && !onPoint)
                {
                    if (Math.Abs(NodeList1[i].X - NodeList2[j].X) < ToleranceNode && Math.Abs(NodeList1[i].Y - NodeList2[j].Y) < ToleranceNode)
                        onPoint = true;
                    j++;
                }
                if (!onPoint)
                {
                    same = false;
                }
                i++;
            }
            // Result 3 needs only that each NodeList1 vertex has a close match in NodeList2. Extra
            // vertices in NodeList2 are not checked, and an empty NodeList1 also yields 3.
            if (same)
                return 3;

            //Test della NodeList1 nel poligono NodeList2
            same = true;
            // Containment is judged by vertices only: result 1 when each vertex of NodeList1 is
            // inside or on the border of NodeList2, as decided by puntoInternoAPoligono.
            i = 0;
            while (i < totalNodeList1)
            {
                if (!puntoInternoAPoligono(NodeList2, NodeList1[i]))
                {
                    same = false;
                    break;
                }
                i++;
            }
            if (same)
                return 1;

            //Test della NodeList2 nel poligono NodeList1
            same = true;
            // The same vertex test the other way round: result 2 when each vertex of NodeList2
            // lies inside or on NodeList1.
            i = 0;
            while (i < totalNodeList2)
            {
                if (!puntoInternoAPoligono(NodeList1, NodeList2[i]))
                {
                    same = false;
                    break;
                }
                i++;
            }
            if (same)
                return 2;

            //Se neanche questo verifico se si incostrano
            same = false;
            i = 0;
            j = 0;
            // Each edge of NodeList1 (i to i+1, the last wrapping to the first) is tested against
            // each wrapped edge of NodeList2. The first crossing found returns 4, and
            // IncludeExtremeNodes is handed on to the segment test.
            while (!same && i < totalNodeList1)
            {
                j = 0;
                while (!same && j < totalNodeList2)
                {
                    if (CheckIfTwoLinesAreIntersected(NodeList1[i], NodeList1[i < totalNodeList1 - 1 ? i + 1 : 0], NodeList2[j], NodeList2[j < totalNodeList2 - 1 ? j + 1 : 0], out implicitColon, IncludeExtremeNodes))
                        return 4;

                    j++;
                }
                i++;
            }
            // 0 means the lists are not coincident, neither is contained in the other, and no edge
            // crossing was found.
            return 0;
        }

        /// <summary>
        /// Indica se due segmenti si intersecano
        /// </summary>
        public static bool CheckIfTwoLinesAreIntersected(Vector2 p1, Vector2 p2, Vector2 r1, Vector2 r2, out Vector2 IntersectionPoint, bool IncludeExtremeNodes)
        {
            // Stays the zero vector when the segments are parallel or both vertical.
            IntersectionPoint = new Vector2();
            float p1y = p1.Y, p2y = p2.Y, p1x = p1.X, p2x = p2.X, r1y = r1.Y, r2y = r2.Y, r1x = r1.X, r2x = r2.X;
            // Slopes come from float division, so a vertical segment gives an infinite slope
            // instead of throwing. Equal slopes, including two vertical segments pointing the same
            // way, mean parallel lines and return false.
            float mP = (p2.Y - p1.Y) / (p2.X - p1.X);
            float mR = (r2.Y - r1.Y) / (r2.X - r1.X);
            if (mP != mR)
            {
                // Two vertical segments pointing opposite ways have slopes of opposite infinite
                // sign, so they pass the slope check and are caught here.
                if (p2.X == p1.X && r2.X == r1.X)
                {
                    return false;
                }
                else
                {
                    // Crossing of the two infinite lines, solved as a 2x2 linear system. The
                    // shared denominator equals (p2y-p1y)(r2x-r1x) - (p2x-p1x)(r2y-r1y), which is
                    // zero only for parallel directions. Example: p (0,0)-(2,2) and r (0,2)-(2,0)
                    // give denominator 8 and Y numerator 8, so Y = 1, and X works out to 1 the
                    // same way.
                    IntersectionPoint.Y = ((p2y - p1y) * r1y * r2x + (p1y - p2y) * r2y * r1x + (p2y * p1x - p1y * p2x) * r2y + (p1y * p2x - p2y * p1x) * r1y) / ((p2y - p1y) * r2x + (p1y - p2y) * r1x + (p1x - p2x) * r2y + (p2x - p1x) * r1y);
                    IntersectionPoint.X = (((p2x - p1x) * r1y - p1y * p2x + p2y * p1x) * r2x + ((p1x - p2x) * r2y + p1y * p2x - p2y * p1x) * r1x) / ((p2y - p1y) * r2x + (p1y - p2y) * r1x + (p1x - p2x) * r2y + (p2x - p1x) * r1y);
                    // The point lies on both infinite lines; AlignNodes then checks it against
                    // each segment. With IncludeExtremeNodes any positive AlignNodes result is
                    // accepted, otherwise only the value 1, so the inclusive mode accepts a
                    // superset of cases.
                    if (IncludeExtremeNodes)
                    {
                        if (Operations.AlignNodes(new Vector3(IntersectionPoint, 0), new Vector3(p1, 0), new Vector3(p2, 0)) > 0 && Operations.AlignNodes(new Vector3(IntersectionPoint, 0), new Vector3(r1, 0), new Vector3(r2, 0)) > 0)
                            return true;
                    }
                    else
                    {
                        if (Operations.AlignNodes(new Vector3(IntersectionPoint, 0), new Vector3(p1, 0), new Vector3(p2, 0)) == 1 && Operations.AlignNodes(new Vector3(IntersectionPoint, 0), new Vector3(r1, 0), new Vector3(r2, 0)) == 1)
                            return true;
                    }
                    // IntersectionPoint keeps the computed line crossing even when false is
                    // returned.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Verifica se un punto <b>p</b> appartenga ad un poliglono.
        /// </summary>
        /// <param name="NodeList">La lista dei vertici che definiscono il poligono.</param>
        /// <param name="Punto">Il punto da verificare.</param>
        /// <returns>Se true, il punto appartiene al poligono.</returns>
        public static bool puntoInternoAPoligono(List<Vector2> NodeList, Vector2 Punto)
        {
            // Copies the list into an array and defers to the array overload.
            return puntoInternoAPoligono(NodeList.ToArray(), Punto);
        }

        /// <summary>
        /// Verifica se un punto <b>p</b> appartenga ad un poliglono.
        /// </summary>
        /// <param name="NodeList">La lista dei vertici che definiscono il poligono.</param>
        /// <param name="Punto">Il punto da verificare.</param>
        /// <returns>Se true, il punto appartiene al poligono.</returns>
        public static bool puntoInternoAPoligono(Vector2[] NodeList, Vector2 Punto)
        {
            // Parity flag of the ray cast: it is toggled at each edge crossed by a horizontal ray
            // from the point toward +X, and odd means inside.
            bool c = false;
            int i, j;
            int totalNodeList = NodeList.Length;
            // j trails i by one vertex and starts at the last vertex, so on the first pass edge
            // (j,i) is the closing edge.
            j = totalNodeList - 1;
            for (i = 0; i < totalNodeList; i++)
            {
                // A point lying on edge i to i+1 is reported inside at once, before parity is
                // considered. The -1 argument is passed to AlignNodes as given.
                if (Operations.AlignNodes(new Vector3(Punto, 0), new Vector3(NodeList[i], 0), new Vector3(NodeList[i < totalNodeList - 1 ? i + 1 : 0], 0), -1) > 0)
                    return true;
                // Half-open Y range: a vertex exactly at Punto.Y counts for only one of its two
                // edges, and horizontal edges never pass, so the division below never has a zero
                // denominator.
                if (((NodeList[i].Y <= Punto.Y) && (Punto.Y < NodeList[j].Y)) ||
             ((NodeList[j].Y <= Punto.Y) && (Punto.Y < NodeList[i].Y)))
                {
                    // X where edge (j,i) meets the line Y = Punto.Y. Example with square
                    // (0,0),(10,0),(10,10),(0,10) and point (5,5): edge (0,10)-(0,0) meets it at X
                    // = 0, so no toggle. Edge (10,0)-(10,10) meets it at X = 10 > 5, giving one
                    // toggle, so the result is true.
                    if (Punto.X < (NodeList[j].X - NodeList[i].X) * (Punto.Y - NodeList[i].Y) / (NodeList[j].Y - NodeList[i].Y) + NodeList[i].X)
                    {
                        c = !c;
                    }
                }
                j = i;
            }
            // An empty array skips the loop and returns false.
            return c;
        }

        /// <summary>
        /// The plane comes from the first three nodes, so at least three are required; tol is
        /// passed through unchanged.
        /// </summary>
        public static bool IsPointInPlane(Vector3[] Nodes, Vector3 p, float tol = -1)
        {
            return Operations.IsPointInPlane(Operations.GetPlane(Nodes[0], Nodes[1], Nodes[2]), p, tol);
        }

        /// <summary>
        /// 3D point-in-polygon: rejects points off the plane of the first three nodes, then rotates
        /// everything into 2D and runs the planar test.
        /// </summary>
        public static bool puntoInternoAPoligono(Vector3[] Nodes, Vector3 p, float tol = -1)
        {
            int i;
            int totalNodeList = Nodes.Length;
            Vector2[] nodes2D = new Vector2[totalNodeList];

            //Verifica se il nodo appartiene al poligono con relativo cambio di base.
            if (!Operations.IsPointInPlane(Operations.GetPlane(Nodes[0], Nodes[1], Nodes[2]), p, tol))
                return false;

            Vector2 rp;
            // Nodes are translated so Nodes[0] becomes the origin, then mapped to 2D by the
            // rotation from GetRotationMatrixFrom3Points through MatrixPerVector3_2d. p gets the
            // same transform, so point and polygon share one frame.
            Matrix tM = Operations.GetRotationMatrixFrom3Points(Nodes[0], Nodes[1], Nodes[2]);
            for (i = 0; i < totalNodeList; i++)
            {
                nodes2D[i] = Operations.MatrixPerVector3_2d(tM, Nodes[i] - Nodes[0]);
            }
            rp = Operations.MatrixPerVector3_2d(tM, p - Nodes[0]);
            return Operations.puntoInternoAPoligono(nodes2D, rp);
        }

        /// <summary>
        /// Returns the IntersectionTest code for two 3D shapes and fills NodeListOut with the
        /// shared region. It returns 0 with an empty list when either shape is degenerate or the
        /// two are not coplanar.
        /// </summary>
        public static int FindIntersectionBetweenQuadrilaters(out List<Vector3> NodeListOut, List<Vector3> NodeList1, List<Vector3> NodeList2, bool IncludeExtremeNodes = false)
        {
            NodeListOut = new List<Vector3>();
            int _data = 0;
            // Any two vertices of one shape closer than ToleranceNode make it degenerate, and the
            // method returns 0 at once with NodeListOut empty.
            for (int i = 0; i < NodeList1.Count; i++)
            {
                for (int j = 0; j < NodeList1.Count; j++)
                {
                    if (i != j)
                        if ((NodeList1[i] - NodeList1[j]).Length() < ToleranceNode)
                            return _data;
                }
            }
            for (int i = 0; i < NodeList2.Count; i++)
            {
                for (int j = 0; j < NodeList2.Count; j++)
                {
                    if (i != j)
                        if ((NodeList2[i] - NodeList2[j]).Length() < ToleranceNode)
                            return _data;
                }
            }
            //Trasformo i valori in 2d
            List<Vector2> NodeList1_2d = new List<Vector2>();
            List<Vector2> NodeList2_2d = new List<Vector2>();
            Vector4 planeA = Operations.GetPlane(NodeList1[0], NodeList1[1], NodeList1[2]);
            Vector4 planeB = Operations.GetPlane(NodeList2[0], NodeList2[1], NodeList2[2]);

            // Coplanarity is checked on three vertices each way: the shapes are compared only if
            // the first three vertices of one lie in the plane of the other's first three.
            if ((Operations.IsPointInPlane(planeA, NodeList2[0], -1) && Operations.IsPointInPlane(planeA, NodeList2[1], -1) && Operations.IsPointInPlane(planeA, NodeList2[2], -1)) || (Operations.IsPointInPlane(planeB, NodeList1[0], -1) && Operations.IsPointInPlane(planeB, NodeList1[1], -1) && Operations.IsPointInPlane(planeB, NodeList1[2], -1)))
            {

                // Only the first min(count) vertices of each list are converted, both into one
                // frame built from NodeList1. With four vertices the frame uses vertices 0, 1 and
                // 3, otherwise 0, 1 and 2.
                for (int i = Math.Min(NodeList1.Count, NodeList2.Count), j = 0; j < i; j++)
                {
                    Vector2 nodo2D;

                    if (i == 4)
                    {
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[3], NodeList1[j], out nodo2D);
                        NodeList1_2d.Add(nodo2D);
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[3], NodeList2[j], out nodo2D);
                        NodeList2_2d.Add(nodo2D);
                    }
                    else
                    {
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[2], NodeList1[j], out nodo2D);
                        NodeList1_2d.Add(nodo2D);
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[2], NodeList2[j], out nodo2D);
                        NodeList2_2d.Add(nodo2D);
                    }
                }

                //Test intersezione poligoni
                _data = IntersectionTest(NodeList1_2d, NodeList2_2d, IncludeExtremeNodes);

                Vector3 Vertex;
                switch (_data)
                {
                    // For coincident shapes, or NodeList1 inside NodeList2, the common region is
                    // NodeList1 itself, copied in its 3D coordinates; case 2 copies NodeList2 the
                    // same way.
                    case 1:
                    case 3:
                        for (int i = 0; i < NodeList1.Count; i++)
                        {
                            Vertex = NodeList1[i];
                            NodeListOut.Add(Vertex);
                        }
                        break;
                    case 2:
                        for (int i = 0; i < NodeList2.Count; i++)
                        {
                            Vertex = NodeList2[i];
                            NodeListOut.Add(Vertex);
                        }
                        break;
                    case 4:
                        // For crossing shapes, IntersectQuadrilater computes the overlap in 2D and
                        // maps it back to 3D through NodeList1[0], [1] and [2].
                        IntersectQuadrilater(out NodeListOut, NodeList1_2d, NodeList2_2d, NodeList1[0], NodeList1[1], NodeList1[2], IncludeExtremeNodes);

                        if (NodeListOut.Count == 4)
                        {
                            // Sliver filter: the overlap is discarded when its area is below
                            // ToleranceNode times its longest side, and a NaN area is tested as 0.
                            // Example: a 100 by 0.001 strip has area 0.1, which is compared
                            // against 100 times ToleranceNode.
                            float area = Operations.Area(NodeListOut.ToArray(), true);
                            if (float.IsNaN(area))
                                area = 0;

                            // Side lengths start from the closing side (vertex 3 to 0), then the
                            // loop covers sides 0-1, 1-2 and 2-3.
                            float maximumLength = Vector3.Distance(NodeListOut[3], NodeListOut[0]);
                            float minimumLength = maximumLength;
                            for (int i = 0; i < 3; i++)
                            {
                                float currLength = Vector3.Distance(NodeListOut[i], NodeListOut[i + 1]);
                                if (currLength > maximumLength)
                                    maximumLength = currLength;
                                if (currLength < minimumLength)
                                    minimumLength = currLength;
                            }

                            if (area < (ToleranceNode * maximumLength))
                            {
                                NodeListOut.Clear();
                            }
                        }
                        break;
                }
            }
            // The code stays 4 even when the overlap was cleared as a sliver, so callers must
            // check NodeListOut as well.
            return _data;
        }

        /// <summary>
        /// Same steps as the single-list overload, but the overlap comes back as a list of
        /// polygons, each filtered on its own. Cases 1 to 3 wrap one copied vertex list in the
        /// outer list.
        /// </summary>
        public static int FindIntersectionBetweenQuadrilaters(out List<List<Vector3>> NodeListOut, List<Vector3> NodeList1, List<Vector3> NodeList2, bool IncludeExtremeNodes)
        {
            NodeListOut = new List<List<Vector3>>();
            int _data = 0;
            for (int i = 0; i < NodeList1.Count; i++)
            {
                for (int j = 0; j < NodeList1.Count; j++)
                {
                    if (i != j)
                        if ((NodeList1[i] - NodeList1[j]).Length() < ToleranceNode)
                            return _data;
                }
            }
            for (int i = 0; i < NodeList2.Count; i++)
            {
                for (int j = 0; j < NodeList2.Count; j++)
                {
                    if (i != j)
                        if ((NodeList2[i] - NodeList2[j]).Length() < ToleranceNode)
                            return _data;
                }
            }
            //Trasformo i valori in 2d
            List<Vector2> NodeList1_2d = new List<Vector2>();
            List<Vector2> NodeList2_2d = new List<Vector2>();
            Vector4 planeA = new Vector4();
            Vector4 planeB = new Vector4();
            planeA = Operations.GetPlane(NodeList1[0], NodeList1[1], NodeList1[2]);
            planeB = Operations.GetPlane(NodeList2[0], NodeList2[1], NodeList2[2]);

            if ((Operations.IsPointInPlane(planeA, NodeList2[0], -1) && Operations.IsPointInPlane(planeA, NodeList2[1], -1) && Operations.IsPointInPlane(planeA, NodeList2[2], -1))
                || (Operations.IsPointInPlane(planeB, NodeList1[0], -1) && Operations.IsPointInPlane(planeB, NodeList1[1], -1) && Operations.IsPointInPlane(planeB, NodeList1[2], -1)))
            {
                NodeList1_2d.Clear();
                NodeList2_2d.Clear();
                // count decides both how many vertices are converted and which third vertex of
                // NodeList1 builds the frame: index 3 for four-vertex shapes, index 2 otherwise.
                int count = Math.Min(NodeList1.Count, NodeList2.Count);
                for (int j = 0; j < count; j++)
                {
                    Vector2 nodo2D;

                    if (count == 4)
                    {
                        nodo2D = new Vector2();
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[3], NodeList1[j], out nodo2D);
                        NodeList1_2d.Add(nodo2D);
                        nodo2D = new Vector2();
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[3], NodeList2[j], out nodo2D);
                        NodeList2_2d.Add(nodo2D);
                    }
                    else
                    {
                        nodo2D = new Vector2();
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[2], NodeList1[j], out nodo2D);
                        NodeList1_2d.Add(nodo2D);
                        nodo2D = new Vector2();
                        Operations.ConvertVector3ToVector2(NodeList1[0], NodeList1[1], NodeList1[2], NodeList2[j], out nodo2D);
                        NodeList2_2d.Add(nodo2D);
                    }
                }

                //Test intersezione poligoni
                List<Vector3> outList = null;
                _data = IntersectionTest(NodeList1_2d, NodeList2_2d, IncludeExtremeNodes);
                switch (_data)
                {
                    //Poligono 1 (NodeList1) incluso in Poligono 2 (NodeList2)
                    case 1:
                    case 3:
                        {
                            outList = new List<Vector3>();
                            int nodeCount = NodeList1.Count;
                            for (int i = 0; i < nodeCount; i++)
                            {
                                Vector3 Vertex = NodeList1[i];
                                outList.Add(Vertex);
                            }
                            NodeListOut.Add(outList);
                            break;
                        }
                    //Poligono 2 (NodeList2) incluso in Poligono 1 (NodeList1)
                    case 2:
                        {
                            outList = new List<Vector3>();
                            int nodeCount = NodeList2.Count;
                            for (int i = 0; i < nodeCount; i++)
                            {
                                outList.Add(NodeList2[i]);
                            }
                            NodeListOut.Add(outList);
                            break;
                        }
                    //Poligono nè incluso, tra i due esiste un'area comune per cui lo calcolo.
                    case 4:
                        // IntersectQuadrilater replaces NodeListOut with its candidate polygons,
                        // built in the frame of NodeList1[0], [1] and [2].
                        IntersectQuadrilater(out NodeListOut, NodeList1_2d, NodeList2_2d, NodeList1[0], NodeList1[1], NodeList1[2], IncludeExtremeNodes);

                        // Four-vertex candidates whose area is below ToleranceNode times their
                        // longest side are removed; candidates of any other size are kept as they
                        // are.
                        for (int j = 0; j < NodeListOut.Count; j++)
                        {
                            if (NodeListOut[j].Count == 4)
                            {
                                float area = Operations.Area(NodeListOut[j].ToArray(), true);
                                if (float.IsNaN(area))
                                    area = 0;

                                float maximumLength = Vector3.Distance(NodeListOut[j][3], NodeListOut[j][0]);
                                for (int i = 0; i < 3; i++)
                                {
                                    if (Vector3.Distance(NodeListOut[j][i], NodeListOut[j][i + 1]) > maximumLength)
                                        maximumLength = Vector3.Distance(NodeListOut[j][i], NodeListOut[j][i + 1]);
                                }

                                if (area < (ToleranceNode * maximumLength))
                                {
                                    NodeListOut[j].Clear();
                                    NodeListOut.RemoveAt(j);
                                    // Steps back after RemoveAt so the element shifted into index
                                    // j is still checked.
                                    j--;
                                }
                            }
                        }
                        break;
                }
            }
            return _data;
        }

        public static int FindIntersectionBetweenPoligons(List<Vector3> NodeList1, List<Vector3> NodeList2)
        {
            return 0;
        }

        //Trova l'intersezione comune a due quadrilateri.
        public static void IntersectQuadrilater(out List<Vector3> NodeList, List<Vector2> NodeList1_2d, List<Vector2> NodeList2_2d, Vector3 n1, Vector3 n2, Vector3 n3, bool IncludeExtremeNodes)
        {
            //Calcolo il rettangolo comune.
            NodeList = new List<Vector3>();
            // Collects the merged 2D outline from all strips before the cleanup passes.
            List<Vector2> _NodeList = new List<Vector2>();

            //Ridefinisco la dimensione delle due forme.
            int i, j;
            // These hold the full vertex counts, not counts minus one; the wrap-around indexing
            // below relies on that.
            int nodeList1_CountMinusOne = NodeList1_2d.Count;
            int nodeList2_CountMinusOne = NodeList2_2d.Count;
            // Shapes with more than three vertices are rebuilt from their first four as
            // lower-left, lower-right, higher-right, higher-left, rounded to three decimals. The
            // caller's lists are cleared and refilled, and NodeList2_2d must then also have at
            // least four vertices.
            if (nodeList1_CountMinusOne > 3)
            {
                Vector2 ll1 = GetLowerLeft(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]);
                Vector2 lr1 = GetLowerRight(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]);
                Vector2 hl1 = GetHigherLeft(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]);
                Vector2 hr1 = GetHigherRight(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]);
                // Coordinates are rounded to three decimal places, for example 1.23456 becomes
                // 1.235.
                int arrotonda = 3;
                ll1.X = (float)Math.Round(ll1.X, arrotonda);
                ll1.Y = (float)Math.Round(ll1.Y, arrotonda);
                lr1.X = (float)Math.Round(lr1.X, arrotonda);
                lr1.Y = (float)Math.Round(lr1.Y, arrotonda);
                hl1.X = (float)Math.Round(hl1.X, arrotonda);
                hl1.Y = (float)Math.Round(hl1.Y, arrotonda);
                hr1.X = (float)Math.Round(hr1.X, arrotonda);
                hr1.Y = (float)Math.Round(hr1.Y, arrotonda);
                NodeList1_2d.Clear();
                NodeList1_2d.Add(ll1);
                NodeList1_2d.Add(lr1);
                NodeList1_2d.Add(hr1);
                NodeList1_2d.Add(hl1);

                Vector2 ll2 = GetLowerLeft(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);
                Vector2 lr2 = GetLowerRight(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);
                Vector2 hl2 = GetHigherLeft(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);
                Vector2 hr2 = GetHigherRight(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);
                ll2.X = (float)Math.Round(ll2.X, arrotonda);
                ll2.Y = (float)Math.Round(ll2.Y, arrotonda);
                lr2.X = (float)Math.Round(lr2.X, arrotonda);
                lr2.Y = (float)Math.Round(lr2.Y, arrotonda);
                hl2.X = (float)Math.Round(hl2.X, arrotonda);
                hl2.Y = (float)Math.Round(hl2.Y, arrotonda);
                hr2.X = (float)Math.Round(hr2.X, arrotonda);
                hr2.Y = (float)Math.Round(hr2.Y, arrotonda);
                NodeList2_2d.Clear();
                NodeList2_2d.Add(ll2);
                NodeList2_2d.Add(lr2);
                NodeList2_2d.Add(hr2);
                NodeList2_2d.Add(hl2);
            }

            // Candidate breakpoints are the vertices of both shapes, taken pairwise by index, so
            // NodeList2_2d needs at least as many vertices as NodeList1_2d.
            List<Vector2> compleateList = new List<Vector2>();
            List<Vector2> partialList = new List<Vector2>();
            nodeList1_CountMinusOne = NodeList1_2d.Count;
            nodeList2_CountMinusOne = NodeList2_2d.Count;
            i = 0;
            while (i < nodeList1_CountMinusOne)
            {
                compleateList.Add(new Vector2(NodeList1_2d[i].X, NodeList1_2d[i].Y));
                compleateList.Add(new Vector2(NodeList2_2d[i].X, NodeList2_2d[i].Y));
                i++;
            }

            // Adds each crossing of an edge of one shape with an edge of the other, in strict
            // mode. A crossing is skipped when a point already collected lies within ToleranceNode
            // of it.
            i = 0;
            while (i < nodeList1_CountMinusOne)
            {
                for (int j2 = 0; j2 < nodeList2_CountMinusOne; j2++)
                {
                    Vector2 _implicitColon;
                    if (Operations.CheckIfTwoLinesAreIntersected(NodeList1_2d[i], NodeList1_2d[(i < nodeList1_CountMinusOne - 1 ? i + 1 : 0)], NodeList2_2d[j2], NodeList2_2d[(j2 < nodeList2_CountMinusOne - 1 ? j2 + 1 : 0)], out _implicitColon, false))
                    {
                        if (compleateList.Where(x => (x - _implicitColon).Length() < ToleranceNode).Count() == 0)
                            compleateList.Add(_implicitColon);
                    }
                }
                i++;
            }

            // OrderBy is stable, so among points with equal X the one added earlier comes first.
            var ordered = compleateList.OrderBy(x => x.X);

            //Elimina i punti doppi lungo la x
            partialList.Clear();
            // Keeps one point per distinct X, in strictly increasing order. Example: X values 0,
            // 0, 5, 5, 10 leave 0, 5 and 10, which give the strips [0,5] and [5,10].
            foreach (var i1 in ordered)
            {
                if (partialList.Count > 0)
                {
                    if (i1.X > partialList.Last().X)
                        partialList.Add(i1);
                }
                else
                    partialList.Add(i1);


            }
            compleateList.Clear();
            //Trapezziodi.
            i = 0;
            // For each strip between neighbouring X values, CalcolaTrapezoide writes that strip's
            // part of the overlap into the cleared compleateList. MergeTrapezoide then folds it
            // into _NodeList at the strip's right edge. Fewer than two distinct X values give no
            // strip and an empty result.
            while (i < partialList.Count - 1)
            {
                compleateList.Clear();
                Operations.CalcolaTrapezoide(ref compleateList, NodeList1_2d, NodeList2_2d, partialList[i].X, partialList[i + 1].X, IncludeExtremeNodes);
                MergeTrapezoide(ref _NodeList, compleateList, partialList[i + 1].X);
                i++;
            }

            //Elimino i nodi comuni.
            for (i = 0; i < _NodeList.Count; i++)
            {
                // Drops every later point within distance 1 of point i; the limit is a fixed unit,
                // not ToleranceNode. Example: of (0,0), (0.5,0.2) and (3,0) the second is removed,
                // being about 0.54 from the first. j advances only when nothing is removed,
                // because RemoveAt shifts the next point into j.
                j = i + 1;
                while (j < _NodeList.Count)
                {
                    if (Operations.DistanceBetween(new Vector3(_NodeList[i], 0), new Vector3(_NodeList[j], 0)) < 1)
                    {
                        _NodeList.RemoveAt(j);
                    }
                    else
                        j++;
                }
            }
            // Repeats the same distance-1 pass over the reduced list.
            for (i = 0; i < _NodeList.Count; i++)
            {
                j = i + 1;
                while (j < _NodeList.Count)
                {
                    if (Operations.DistanceBetween(new Vector3(_NodeList[i], 0), new Vector3(_NodeList[j], 0)) < 1)
                    {
                        _NodeList.RemoveAt(j);
                    }
                    else
                        j++;
                }
            }

            //Verifica di allineamento dei nodi.
            if (_NodeList.Count > 4)
            {
                // With more than four points, each point k for which AlignNodes returns 1 against
                // some other pair (i2, j) is marked once. All marked points are then removed.
                List<int> remaining = new List<int>();
                for (int i2 = 0; i2 < _NodeList.Count; i2++)
                {
                    for (j = 0; j < _NodeList.Count; j++)
                    {
                        if (j != i2)
                        {
                            for (int k = 0; k < _NodeList.Count; k++)
                            {
                                if (k != i2 && k != j)
                                {
                                    if (1 == Operations.AlignNodes(_NodeList[k], _NodeList[i2], _NodeList[j]))
                                    {
                                        if (!remaining.Contains(k))
                                            remaining.Add(k);
                                    }
                                }
                            }
                        }
                    }
                }
                // Indices are removed from the highest down so the remaining ones stay valid
                // through each RemoveAt.
                remaining.Sort();
                for (int i2 = remaining.Count - 1; i2 >= 0; i2--)
                {
                    _NodeList.RemoveAt(remaining[i2]);
                }
            }
            // Only an outcome of exactly four points survives, reordered as lower-left,
            // lower-right, higher-right, higher-left. Any other count leaves the result empty.
            if (_NodeList.Count == 4)
            {
                Vector2 ll = GetLowerLeft(_NodeList[0], _NodeList[1], _NodeList[2], _NodeList[3]);
                Vector2 lr = GetLowerRight(_NodeList[0], _NodeList[1], _NodeList[2], _NodeList[3]);
                Vector2 hl = GetHigherLeft(_NodeList[0], _NodeList[1], _NodeList[2], _NodeList[3]);
                Vector2 hr = GetHigherRight(_NodeList[0], _NodeList[1], _NodeList[2], _NodeList[3]);
                _NodeList.Clear();
                _NodeList.Add(ll);
                _NodeList.Add(lr);
                _NodeList.Add(hr);
                _NodeList.Add(hl);
            }
            else
                _NodeList.Clear();
            //Converto in 3d.
            for (i = 0; i < _NodeList.Count; i++)
            {
                Vector3 _Vertex = new Vector3();
                // Maps each 2D corner back to 3D in the frame given by n1, n2 and n3.
                Operations.ConvertVector2ToVector3(n1, n2, n3, _NodeList[i], out _Vertex);
                NodeList.Add(_Vertex);
            }
        }

        #endregion

    }
}
