using Plot2014;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using Microsoft.Xna.Framework;
using System.Resources;
using System.Collections;
using System.Windows.Ink;
using System.Xml.XPath;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {
        /// <summary>
        /// This method cleans the nodeListIn by removing any point outside the quadrilateral construct around the outer perimeter of the two quadrilaterals
        /// </summary>
        ///
        /// <param name="NodeListOut">is the quadrilateral perimeter as an arry of Vector3</param>
        /// <param name="NodeList1_2d">the reference quadrilateral as vector 2</param>
        /// <param name="NodeList2_2d">the quadrilateral to be tested as vector 2</param>
        /// <param name="IncludeExtremeNodes">do you want to have the node in the exterme nodes of the quadrilateral</param>
        /// /// <remarks>adapted from https://stackoverflow.com/questions/20244196/how-to-get-acute-angle-while-drawing-a-vertex-in-two-segments for performances control</remarks>
        public static void IntersectQuadrilater(out List<List<Vector3>> NodeListOut, List<Vector2> NodeList1_2d, List<Vector2> NodeList2_2d, Vector3 n1, Vector3 n2, Vector3 n3, bool IncludeExtremeNodes)
        {
            NodeListOut = new List<List<Vector3>>();
            List<Vector2> listaBottom;
            Vector3 Node_3d;

            // Both input lists are rebuilt in place in the order lower-left, lower-right,
            // higher-right, higher-left. Callers see their lists reordered, and every later edge
            // walk (i to i+1, wrapping 3 to 0) depends on this order.
            Vector2 lower_left = Operations.GetLowerLeft(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]); //getting ordered quadrilateral
            Vector2 lower_right = Operations.GetLowerRight(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]);
            Vector2 higher_left = Operations.GetHigherLeft(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]);
            Vector2 higher_right = Operations.GetHigherRight(NodeList1_2d[0], NodeList1_2d[1], NodeList1_2d[2], NodeList1_2d[3]);

            NodeList1_2d.Clear();

            NodeList1_2d.Add(lower_left);
            NodeList1_2d.Add(lower_right);
            NodeList1_2d.Add(higher_right);
            NodeList1_2d.Add(higher_left);

            lower_left = Operations.GetLowerLeft(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);
            lower_right = Operations.GetLowerRight(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);
            higher_left = Operations.GetHigherLeft(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);
            higher_right = Operations.GetHigherRight(NodeList2_2d[0], NodeList2_2d[1], NodeList2_2d[2], NodeList2_2d[3]);

            NodeList2_2d.Clear();
            NodeList2_2d.Add(lower_left);
            NodeList2_2d.Add(lower_right);
            NodeList2_2d.Add(higher_right);
            NodeList2_2d.Add(higher_left);

            List<Vector2> abscissae_Sorted = new List<Vector2>(); //list of abscissae  of intersections

            List<Vector2> nodesUnsorted = new List<Vector2>();
            int numberOfNodesRef = NodeList1_2d.Count;

            // Collects the 8 corners of both quads, then adds every edge-edge crossing that is not
            // within ToleranceNode of a point already collected. Only their X values are used to
            // slice the plane into vertical strips.
            for (int i = 0; i < numberOfNodesRef; i++)
            {
                nodesUnsorted.Add(new Vector2(NodeList1_2d[i].X, NodeList1_2d[i].Y));
                nodesUnsorted.Add(new Vector2(NodeList2_2d[i].X, NodeList2_2d[i].Y));
            }

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    Vector2 _interectionPoint;

                    if (CheckIfTwoLinesAreIntersected(NodeList1_2d[i], NodeList1_2d[i + 1 < 4 ? i + 1 : 0], NodeList2_2d[j], NodeList2_2d[j + 1 < 4 ? j + 1 : 0], out _interectionPoint, false))
                    {
                        if (nodesUnsorted.Where(x => (x - _interectionPoint).Length() < ToleranceNode).Count() == 0) nodesUnsorted.Add(_interectionPoint);
                    }//end if intersection
                }//loop e
            }//loop i

            var l = nodesUnsorted.OrderBy(x => x.X);
            abscissae_Sorted.Clear();
            // Keeps one point per distinct X, with strictly increasing X. Corners sharing an
            // abscissa collapse to the first one, so no zero-width strip is produced.
            foreach (var x in l)
            {
                if (abscissae_Sorted.Count > 0)
                {
                    if (x.X > abscissae_Sorted.Last().X)
                    {
                        abscissae_Sorted.Add(x);
                    }
                }
                else
                {
                    abscissae_Sorted.Add(x);
                }
            }

            nodesUnsorted.Clear();

            List<Vector2> trap;
            List<Vector2> mergeTrap = new List<Vector2>();
            // Each strip [X_k, X_k+1] is clipped against both quads. Merging keeps the earlier
            // points left of X_k+1 and appends the new strip's points on that line.
            for (int k = 0; k < abscissae_Sorted.Count - 1; k++)
            {
                trap = new List<Vector2>();
                CalcolaTrapezoide(ref trap, NodeList1_2d, NodeList2_2d, abscissae_Sorted[k].X, abscissae_Sorted[k + 1].X, IncludeExtremeNodes);
                MergeTrapezoide(ref mergeTrap, trap, abscissae_Sorted[k + 1].X);
            }//loop per la costruzione del trapezoide
            int j1;
            int i2;
            for (int i1 = 0; i1 < mergeTrap.Count; i1++)
            {
                j1 = i1 + 1;
                while (j1 < mergeTrap.Count)
                {
                    // Merges points closer than 1 unit, an absolute distance not scaled by
                    // ToleranceNode. Coordinates must therefore be in units where 1 is small.
                    if (Operations.DistanceBetween(new Vector3(mergeTrap[i1], 0), new Vector3(mergeTrap[j1], 0)) < 1)
                    {
                        mergeTrap.RemoveAt(j1);
                    }
                    else
                    {
                        j1++;
                    }
                }
            }
            // More than 4 points: alternating indices are split into an upper and a lower chain,
            // collinear middle points are dropped from each, and the two chains are rejoined
            // without duplicates.
            if (mergeTrap.Count > 4)
            {
                List<Vector2> tmp_trapezoide = new List<Vector2>();
                listaBottom = new List<Vector2>();
                for (i2 = 0; i2 < mergeTrap.Count; i2 += 2)
                {
                    tmp_trapezoide.Add(mergeTrap[i2]);
                }
                tmp_trapezoide.Add(mergeTrap.Last());

                listaBottom.Add(mergeTrap[0]);

                for (i2 = 1; i2 < mergeTrap.Count; i2 += 2)
                {
                    listaBottom.Add(mergeTrap[i2]);
                }

                i2 = 0;
                while (i2 < tmp_trapezoide.Count - 2)
                {
                    // AlignNodes returning 0 keeps the middle point. Any other result removes it
                    // and re-tests the same i2 against the next point.
                    if (Operations.AlignNodes(tmp_trapezoide[i2], tmp_trapezoide[i2 + 1], tmp_trapezoide[i2 + 2], -1) == 0)
                    {
                        i2++;
                    }
                    else
                    {
                        tmp_trapezoide.RemoveAt(i2 + 1);
                    }
                }

                i2 = 0;
                while (i2 < listaBottom.Count - 2)
                {
                    if (Operations.AlignNodes(listaBottom[i2], listaBottom[i2 + 1], listaBottom[i2 + 2], -1) == 0)
                    {
                        i2++;
                    }
                    else
                    {
                        listaBottom.RemoveAt(i2 + 1);
                    }
                }
                for (int i = 0; i < listaBottom.Count; i++)
                {
                    if (tmp_trapezoide.Where(x => (x - listaBottom[i]).Length() < ToleranceNode).Count() == 0) tmp_trapezoide.Add(listaBottom[i]);
                }

                mergeTrap = null;
                mergeTrap = tmp_trapezoide;
            }

            for (int i1 = 0; i1 < mergeTrap.Count; i1++)
            {
                j1 = i1 + 1;
                while (j1 < mergeTrap.Count)
                {
                    if (Operations.DistanceBetween(new Vector3(mergeTrap[i1], 0), new Vector3(mergeTrap[j1], 0)) < 1)
                    {
                        mergeTrap.RemoveAt(j1);
                    }
                    else
                    {
                        j1++;
                    }
                }
            }

            int nn = mergeTrap.Count;

            if (nn > 2)
            {
                try
                {
                    // Orders the points by azimuth around their centroid. Two points with exactly
                    // the same angle keep only the first, so collinear points on one ray are lost.
                    SortedList<float, Vector2> angles = new SortedList<float, Vector2>();  //build a sorted list counterclockwise
                    Vector2 baricentro = new Vector2();
                    float ang;
                    for (int i = 0; i < nn; i++)
                    {
                        baricentro += mergeTrap[i];
                    }
                    baricentro /= nn;
                    for (int i = 0; i < nn; i++)
                    {
                        ang = ComputeAzimut(baricentro, mergeTrap[i]);
                        if (!angles.ContainsKey(ang))
                        {
                            angles.Add(ang, mergeTrap[i]);
                        }
                    }
                    mergeTrap = angles.Values.ToList();

                    if (mergeTrap.Count > 2)
                    {
                        try
                        {
                            i2 = 0;
                            while (i2 < mergeTrap.Count - 2)
                            {
                                if (Operations.AlignNodes(mergeTrap[i2], mergeTrap[i2 + 1], mergeTrap[i2 + 2], -1) == 0)
                                {
                                    i2++;
                                }
                                else
                                {
                                    mergeTrap.RemoveAt(i2 + 1);
                                }
                            }
                        }
                        catch (Exception ex) { }

                        nn = mergeTrap.Count;

                        if (nn > 2)
                        {
                            List<Vector2> temp = new List<Vector2>();
                            // Peels off a quadrilateral each pass: points 0, 1, 2 and the last
                            // one. A 3-point remainder is padded with the midpoint of its longest
                            // side, so every piece has 4 corners. Removing two leading points
                            // leaves a fan that overlaps the next piece along one edge.
                            do
                            {
                                try
                                {
                                    if (mergeTrap.Count >= 4)
                                    {
                                        temp.Add(mergeTrap[0]);
                                        temp.Add(mergeTrap[1]);
                                        temp.Add(mergeTrap[2]);
                                        temp.Add(mergeTrap.Last());

                                    }
                                    else if (mergeTrap.Count == 3)
                                    {
                                        temp.Add(mergeTrap[0]);
                                        temp.Add(mergeTrap[1]);
                                        temp.Add(mergeTrap[2]);

                                        var line = new float[] { (mergeTrap[0] - mergeTrap[1]).Length(), (mergeTrap[1] - mergeTrap[2]).Length(), (mergeTrap[2] - mergeTrap[0]).Length() };
                                        var b = Array.IndexOf(line, line.Max());

                                        switch (b)
                                        {
                                            case 0:
                                                temp.Add((mergeTrap[0] + mergeTrap[1]) / 2);
                                                break;
                                            case 1:
                                                temp.Add((mergeTrap[1] + mergeTrap[2]) / 2);
                                                break;
                                            case 2:
                                                temp.Add((mergeTrap[2] + mergeTrap[0]) / 2);
                                                break;
                                        }
                                    }
                                }
                                catch { }

                                // With fewer than 3 points temp would be short here. The loop
                                // condition ensures at least 3, and the 3-point branch always adds
                                // a fourth.
                                lower_left = Operations.GetLowerLeft(temp[0], temp[1], temp[2], temp[3]); //getting ordered quadrilateral
                                lower_right = Operations.GetLowerRight(temp[0], temp[1], temp[2], temp[3]);
                                higher_left = Operations.GetHigherLeft(temp[0], temp[1], temp[2], temp[3]);
                                higher_right = Operations.GetHigherRight(temp[0], temp[1], temp[2], temp[3]);

                                temp.Clear();

                                temp.Add(lower_left);
                                temp.Add(lower_right);
                                temp.Add(higher_right);
                                temp.Add(higher_left);

                                List<Vector3> Node_3dList = new List<Vector3>();

                                try
                                {
                                    for (int i = 0; i < 4; i++)  //setting the 3d value for the 2d coordinate
                                    {
                                        // Maps each 2D corner back to 3D through the frame given
                                        // by n1, n2 and n3. A failing conversion drops the whole
                                        // piece.
                                        ConvertVector2ToVector3(n1, n2, n3, temp[i], out Node_3d);
                                        Node_3dList.Add(Node_3d);
                                    }

                                    NodeListOut.Add(Node_3dList);
                                }
                                catch { }

                                try
                                {
                                    // The test is on NodeList2_2d, which always holds 4 points at
                                    // this stage, so two points are removed on every pass and the
                                    // loop ends once fewer than 3 remain.
                                    if (NodeList2_2d.Count > 0) mergeTrap.RemoveAt(0);
                                    if (NodeList2_2d.Count > 0) mergeTrap.RemoveAt(0);
                                }
                                catch { }

                                temp.Clear();
                            }
                            while (mergeTrap.Count >= 3);
                        }//end nn>2
                    } //end if merge trap.count        
                } //end try centroide
                catch (Exception e)
                {
                }
            } //end if (nn>2)
            else
            {
                mergeTrap.Clear();
            }
            mergeTrap = null;
        }
        /// <summary>
        /// quad1 and quad2 must each hold at least 4 vertices. Each is split along its 0–2
        /// diagonal, so a non-planar or non-convex quad is treated as those two triangles.
        /// </summary>
        public static Vector3[] IntersectQuadrilaterals(Vector3[] quad1, Vector3[] quad2)
        {
            // Dividiamo ogni quadrilatero in due triangoli
            var triangles1 = new (Vector3, Vector3, Vector3)[]
            {
            (quad1[0], quad1[1], quad1[2]),
            (quad1[0], quad1[2], quad1[3])
            };

            var triangles2 = new (Vector3, Vector3, Vector3)[]
            {
            (quad2[0], quad2[1], quad2[2]),
            (quad2[0], quad2[2], quad2[3])
            };

            var intersections = new List<Vector3>();

            // Controlliamo il contributo di ogni coppia di triangoli
            foreach (var t1 in triangles1)
            {
                foreach (var t2 in triangles2)
                {
                    var overlap = IntersectTriangles(t1.Item1, t1.Item2, t1.Item3, t2.Item1, t2.Item2, t2.Item3);
                    if (overlap != null)
                    {
                        intersections.AddRange(overlap);
                    }
                }
            }

            // Se abbiamo meno di 2 punti distinti, non c'è un segmento intero
            if (intersections.Distinct().Count() < 2)
            {
                return null;
            }

            // Rimuoviamo eventuali duplicati
            var distinctPoints = intersections.Distinct().ToList();

            // Cerchiamo i due punti più lontani (diametro)
            var farthestA = distinctPoints[0];
            var farthestB = distinctPoints[1];
            float maxDistSq = Vector3.DistanceSquared(farthestA, farthestB);

            for (int i = 0; i < distinctPoints.Count; i++)
            {
                for (int j = i + 1; j < distinctPoints.Count; j++)
                {
                    var p1 = distinctPoints[i];
                    var p2 = distinctPoints[j];
                    float dSq = Vector3.DistanceSquared(p1, p2);

                    if (dSq > maxDistSq)
                    {
                        farthestA = p1;
                        farthestB = p2;
                        maxDistSq = dSq;
                    }
                }
            }

            // Restituiamo i due punti estremi del segmento intersezione
            return new[] { farthestA, farthestB };
        }

        // ============================================================
        // Intersezione tra due triangoli 3D, restituisce 0..2 punti
        // 
        // Strategia:
        // 1) Verificare se i piani sono paralleli o coincidono.
        // 2) Troviamo la line di intersezione tra i piani.
        // 3) Intersechiamo con i triangoli per ottenere un intervallo [tStart..tEnd].
        // 4) Restituiamo i punti estremi di questo intervallo.
        // ============================================================
        public static List<Vector3> IntersectTriangles(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 u0, Vector3 u1, Vector3 u2)
        {
            // ------------------------------------------------------------------
            // Piano dei triangoli
            // ------------------------------------------------------------------
            var n1 = Vector3.Normalize(Vector3.Cross(v1 - v0, v2 - v0));
            var n2 = Vector3.Normalize(Vector3.Cross(u1 - u0, u2 - u0));

            float d1 = -Vector3.Dot(n1, v0);
            float d2 = -Vector3.Dot(n2, u0);

            // ------------------------------------------------------------------
            // Test coplanarità
            // Controlliamo se tutti e 3 i vertici di un triangolo
            // hanno la stessa segna rispetto al piano dell'altro triangolo
            // (oppure sono a distanza quasi zero).
            // ------------------------------------------------------------------
            float dist_u0 = Vector3.Dot(n1, u0) + d1;
            float dist_u1 = Vector3.Dot(n1, u1) + d1;
            float dist_u2 = Vector3.Dot(n1, u2) + d1;

            // Se i vertici sono da una sola parte, allora non si intersecano
            if (dist_u0 > 0f && dist_u1 > 0f && dist_u2 > 0f) return null;
            if (dist_u0 < 0f && dist_u1 < 0f && dist_u2 < 0f) return null;

            float dist_v0 = Vector3.Dot(n2, v0) + d2;
            float dist_v1 = Vector3.Dot(n2, v1) + d2;
            float dist_v2 = Vector3.Dot(n2, v2) + d2;

            if (dist_v0 > 0f && dist_v1 > 0f && dist_v2 > 0f) return null;
            if (dist_v0 < 0f && dist_v1 < 0f && dist_v2 < 0f) return null;

            // ------------------------------------------------------------------
            // Determiniamo la line di intersezione tra i piani n1·p + d1 = 0 e n2·p + d2 = 0
            // line = (n1 × n2)  (se non sono paralleli)
            // ------------------------------------------------------------------
            var dir = Vector3.Cross(n1, n2);
            // maxAbs measures how close the planes are to parallel, but nothing in this method
            // reads it afterwards.
            float maxAbs = Math.Max(Math.Abs(dir.X), Math.Max(Math.Abs(dir.Y), Math.Abs(dir.Z)));
            if (dir.LengthSquared() == 0f) return null;

            // Troviamo un punto 'point0' comune ad entrambi i piani
            // Risolviamo un sistema 2×2 in forma "least squares" se dir != 0
            // (Metodo standard: https://gamedev.stackexchange.com/a/124060)
            var point = PlaneIntersection(n1, d1, n2, d2);

            // ------------------------------------------------------------------
            // Calcoliamo l'intervallo [t1, t2] del primo triangolo lungo 'dir'
            // e l'intervallo [u1, u2] del secondo triangolo lungo 'dir'.
            // L'intersezione dei due intervalli (se non vuoto) è il segmento
            // di overlap, i cui estremi sono punti sul line di intersezione.
            // ------------------------------------------------------------------
            var dirScaled = dir / dir.LengthSquared();
            var (t1min, t1max) = ComputeInterval(v0, v1, v2, point, dirScaled);
            var (t2min, t2max) = ComputeInterval(u0, u1, u2, point, dirScaled);

            // Se l'intervallo di t1 e t2 non si intersecano, nessuna intersezione
            float tStart = Math.Max(t1min, t2min);
            float tEnd = Math.Min(t1max, t2max);
            if (tStart > tEnd) return null;

            // Punti di inizio e fine del segmento di intersezione
            var pA = point + tStart * dir;
            var pB = point + tEnd * dir;

            // Se praticamente coincidono => un solo punto
            if (Vector3.DistanceSquared(pA, pB) < Operations.ToleranceNode)
            {
                return new List<Vector3> { pA };
            }
            else
            {
                return new List<Vector3> { pA, pB };
            }
        }

        /// <summary>
        /// Calcola l'intervallo [min..max] di proiezione dei 3 vertici (a, b, c)
        /// rispetto alla direzione 'dir', partendo da un punto 'point'.
        /// </summary>
        private static (float min, float max) ComputeInterval(Vector3 a, Vector3 b, Vector3 c, Vector3 point, Vector3 dir)
        {
            // Parametro di proiezione di ogni vertice lungo 'dir'
            float pa = Vector3.Dot(a - point, dir);
            float pb = Vector3.Dot(b - point, dir);
            float pc = Vector3.Dot(c - point, dir);

            float mn = Math.Min(pa, Math.Min(pb, pc));
            float mx = Math.Max(pa, Math.Max(pb, pc));
            return (mn, mx);
        }

        ///<summary>
        /// Determina un punto P tale che:
        ///  - P è sul piano 1  => n1·P + d1 = 0
        ///  - P è sul piano 2  => n2·P + d2 = 0
        /// e la direzione del loro spigolo comune (n1 x n2) è minimizzata
        /// rispetto a P, secondo la formula least squares.
        /// 
        /// Vedi: https://gamedev.stackexchange.com/a/124060
        /// (e le note interne ai commenti)
        /// </summary>
        private static Vector3 PlaneIntersection(Vector3 n1, float d1,
                                                 Vector3 n2, float d2)
        {
            var crossN = Vector3.Cross(n1, n2);
            float denom = crossN.LengthSquared();

            Vector3 point0 = Vector3.Zero; // punto comune ai due piani

            // Caso tipico => i piani non sono paralleli
            Vector3 numerator1 = Vector3.Cross(n1, crossN) * d2;
            Vector3 numerator2 = Vector3.Cross(n2, crossN) * d1;
            // Solves for a point on both planes as (d2·(n1×(n1×n2)) − d1·(n2×(n1×n2))) / |n1×n2|².
            // With parallel planes the cross product is zero, denom is 0 and every component
            // becomes infinite or NaN.
            point0 = (numerator1 - numerator2) / denom;

            return point0;
        }

        /// <summary>
        /// Calcola l'azimut (in gradi) tra le coordinate del punto p0 e del punto p1.
        /// </summary>
        /// <param name="p0">Il punto di riferimento da cui calcolare l'azimut.</param>
        /// <param name="p1">Il punto di destinazione verso cui calcolare l'azimut.</param>
        /// <returns>L'angolo (in gradi) dall'asse +X in senso orario.</returns>
        private static float ComputeAzimut(Vector2 p0, Vector2 p1)
        {
            float azimut = 0;

            // Evitiamo di dividere per ZERO, gestendo i casi ±∞
            float dx = p1.X - p0.X;
            float dy = p1.Y - p0.Y;

            // Returns degrees in [0, 360), measured counter-clockwise from +X in the usual math
            // axes. Example: dx = -1, dy = -1 gives Atand(1) = 45, then 180 + 45 = 225. Coincident
            // points (dx = dy = 0) return 270.
            if (dx != 0)
            {
                // Calcolo dell'angolo base in [-90 .. +90] gradi
                azimut = Atand(dy / dx);

                // Aggiustamento in base al quadrante
                if (dx > 0)
                {
                    // Caso dx > 0
                    if (dy < 0) azimut = 360 + azimut;
                }
                else
                {
                    // Caso dx < 0
                    azimut = 180 + azimut;
                }
            }
            else
            {
                // dx == 0 (verticale puro)
                if (dy > 0)
                {
                    // Spostamento verso l'alto
                    azimut = 90;
                }
                else
                {
                    // Spostamento verso il basso (incluso dy == 0)
                    azimut = 270;
                }
            }

            return azimut;
        }

        /// <summary>
        /// Trova all'interno della NodeList il punto della catena di concavità 
        /// 'chain' dalla quale partire per inserire il punto indicato
        /// </summary>
        private static void FindChain(ref List<int> chain, int ind_min, int ind_max, List<Vector2> NodeList1_2d, bool inf)
        {
            bool found = false;
            int ind_first = ind_min; //indice di recupero a partire dal quale si deciderà quale verso della disposizione numerica percorrere
            int last_index = NodeList1_2d.Count - 1;// assegna indice per massimo numero di indicei
            while (!found)
            {
                Vector2 point = new Vector2(NodeList1_2d[ind_first].X, NodeList1_2d[ind_first].Y);
                Vector2 point_in_previous = new Vector2(NodeList1_2d[ind_first < last_index ? ind_first + 1 : 0].X, NodeList1_2d[ind_first < last_index ? ind_first + 1 : 0].Y);
                // The Y of the previous node uses a different wrap test than its X: the index is
                // ind_first - 1 only when ind_first exceeds last_index, so for any in-range index
                // the Y comes from the last node.
                Vector2 point_in_end = new Vector2(NodeList1_2d[ind_first > 0 ? ind_first - 1 : last_index].X, NodeList1_2d[ind_first > last_index ? ind_first - 1 : last_index].Y);

                if (point_in_previous.Y - point.Y > point_in_end.Y - point.Y)//se y del precedente è maggiore di quello del punto considerato e della suc-
                {                                                             //cessiva, vedi se risalendo ritorni al punto considerato o scendendo  
                    if (inf)
                    {
                        ind_first = ind_first < last_index ? ind_first + 1 : 0; //ridefinisci l'indice di partenza della ricerca nella catena dell'upper concavity
                    }                                                           //ascending order
                    else
                    {
                        ind_first = ind_first > 0 ? ind_first - 1 : last_index; //ridefinisci l'indice di partenza della ricerca nella catena dell'upper concavity
                    }                                                           //descending order

                    if (ind_first != ind_max) chain.Add(ind_first); else { found = true; }
                }
                else    //la  y del punto successivo è minore di quello del punto considerato, vedi se risalendo ritorni al punto considerato o scendendo  
                {
                    if (inf)
                    {
                        ind_first = ind_first < last_index ? ind_first + 1 : 0; //ridefinisci l'indice di partenza della ricerca nella catena dell'upper concavity
                    }                                                           //ascending order;
                    else
                    {
                        ind_first = ind_first > 0 ? ind_first - 1 : last_index; //ridefinisci l'indice di partenza della ricerca nella catena dell'upper concavity
                    }                                                           //descending order;
                    if (ind_first != ind_max) chain.Add(ind_first); else { found = true; }
                }
            }
        }

        private static void CalcolaTrapezoide(ref List<Vector2> NodeListTrapezoide, List<Vector2> NodeList1_2d, List<Vector2> NodeList2_2d, float x_min, float x_max, bool IncludeExtremeNodes) //calcula il trapezoide delle intersezioni tra due quadrilateri caratterizzati dalle NodeList
        {
            List<Vector2> NodeList_Int_1m = new List<Vector2>();
            List<Vector2> NodeList_Int_1M = new List<Vector2>();
            List<Vector2> NodeList_Int_2m = new List<Vector2>();
            List<Vector2> NodeList_Int_2M = new List<Vector2>();

            int numberOfNodesRef = NodeList1_2d.Count;
            float ymin = NodeList1_2d[0].Y;
            float ymax = NodeList1_2d[0].Y;

            // ymin and ymax cover both quads, so the vertical probe lines at x_min and x_max are
            // long enough to cross every edge. Both lists must have the same count.
            for (int j = 0; j < numberOfNodesRef; j++)   //cerca il valore minimo e massimo di y dei punti in trattazione per la determinazione della
            {                                            //lunghezza massima delle linee di intersezione tra i segmenti della NodeList
                if (ymin > NodeList1_2d[j].Y) ymin = NodeList1_2d[j].Y; if (ymin > NodeList2_2d[j].Y) ymin = NodeList2_2d[j].Y;
                if (ymax < NodeList1_2d[j].Y) ymax = NodeList1_2d[j].Y; if (ymax < NodeList2_2d[j].Y) ymax = NodeList2_2d[j].Y;
            }
            Vector2[] InterVer = new Vector2[2];
            Vector2[] InterVer_sup = new Vector2[2];

            InterVer[0] = new Vector2(x_min, ymin);
            InterVer_sup[0] = new Vector2(x_min, ymax);
            InterVer[1] = new Vector2(x_max, ymin);
            InterVer_sup[1] = new Vector2(x_max, ymax);

            // l = 0 probes x_min and l = 1 probes x_max. The m and M lists hold each quad's
            // crossings on those two lines, with points closer than ToleranceNode counted once.
            for (int l = 0; l < 2; l++)
            {
                Vector2 intersection = new Vector2();

                for (int j = 0; j < numberOfNodesRef; j++)
                {
                    //frattura A
                    if (CheckIfTwoLinesAreIntersected(NodeList1_2d[j], NodeList1_2d[j < numberOfNodesRef - 1 ? j + 1 : 0], InterVer[l], InterVer_sup[l], out intersection, IncludeExtremeNodes))     //frattura A
                    {
                        if (l == 0)
                        {
                            if (!NodeList_Int_1m.Select(x => (x - intersection).Length() < ToleranceNode).Contains(true)) NodeList_Int_1m.Add(intersection);
                        }
                        else if (!NodeList_Int_1M.Select(x => (x - intersection).Length() < ToleranceNode).Contains(true)) NodeList_Int_1M.Add(intersection);
                    }
                }
                int numberOfNodes2 = NodeList2_2d.Count;
                for (int j = 0; j < numberOfNodes2; j++)
                {
                    //frattura B
                    if (CheckIfTwoLinesAreIntersected(NodeList2_2d[j], NodeList2_2d[j < numberOfNodes2 - 1 ? j + 1 : 0], InterVer[l], InterVer_sup[l], out intersection, IncludeExtremeNodes))     //frattura B
                    {
                        if (l == 0)
                        {
                            if (!NodeList_Int_2m.Select(x => (x - intersection).Length() < ToleranceNode).Contains(true)) NodeList_Int_2m.Add(intersection);
                        }
                        else if (!NodeList_Int_2M.Select(x => (x - intersection).Length() < ToleranceNode).Contains(true)) NodeList_Int_2M.Add(intersection);
                    }
                }
            }
            // On each probe line the overlap is the higher of the two lower crossings up to the
            // lower of the two upper crossings. The pair is kept only when that span is
            // non-negative or within ToleranceNode of zero, adding bottom then top.
            if (NodeList_Int_1m.Count > 0 && NodeList_Int_2m.Count > 0)  //entrambe le fratture sono intersecate, confronta le ordinate
            {
                //cerca il minore delle ordinate superiori confrontando i valori delle y siano le ordinate superiori di NodeList_Int_1 e NodeList_Int_2
                //cerca il minore delle ordinate superiori confrontando i valori delle y siano le ordinate superiori di NodeList_Int_1 e NodeList_Int_2
                int a = 0; if (NodeList_Int_1m.Count == 2 && NodeList_Int_1m[1].Y < NodeList_Int_1m[0].Y) a = 1; //quando il paramtro di ordinamento in eguaglianza mantiene stabile l'elemento vettoriale minore
                int b = 0; if (NodeList_Int_2m.Count == 2 && NodeList_Int_2m[1].Y < NodeList_Int_2m[0].Y) b = 1;
                //cerca il minore delle ordinate inferiori confrontando i valori delle y siano le ordinate 
                //inferiori di NodeList_Int_1 e NodeList_Int_2, da questo valore manca ancora l'attributo del nodo ma possiamo calcoralo dopo
                int c = 0; if (NodeList_Int_1m.Count == 2 && NodeList_Int_1m[1].Y > NodeList_Int_1m[0].Y) c = 1;
                int d = 0; if (NodeList_Int_2m.Count == 2 && NodeList_Int_2m[1].Y > NodeList_Int_2m[0].Y) d = 1;
                if (Math.Min(NodeList_Int_1m[c].Y, NodeList_Int_2m[d].Y) - Math.Max(NodeList_Int_1m[a].Y, NodeList_Int_2m[b].Y) >= 0 ||
                    Math.Abs(Math.Min(NodeList_Int_1m[c].Y, NodeList_Int_2m[d].Y) - Math.Max(NodeList_Int_1m[a].Y, NodeList_Int_2m[b].Y)) < ToleranceNode)
                {//le intersezioni tra NodeList_Int_1 e NodeList_Int_2 sono disgiunte e forma un sottospazio comune non nullo contenuto nei quadrilateri
                    if (NodeList_Int_1m[a].Y > NodeList_Int_2m[b].Y) NodeListTrapezoide.Add(NodeList_Int_1m[a]); else NodeListTrapezoide.Add(NodeList_Int_2m[b]);
                    if (NodeList_Int_1m[c].Y < NodeList_Int_2m[d].Y) NodeListTrapezoide.Add(NodeList_Int_1m[c]); else NodeListTrapezoide.Add(NodeList_Int_2m[d]);
                }
            }
            if (NodeList_Int_1M.Count > 0 && NodeList_Int_2M.Count > 0)  //entrambe le fratture sono intersecate, confronta le ordinate
            {
                //cerca il minore delle ordinate superiori confrontando i valori delle y siano le ordinate superiori di NodeList_Int_1 e NodeList_Int_2
                //cerca il minore delle ordinate superiori confrontando i valori delle y siano le ordinate superiori di NodeList_Int_1 e NodeList_Int_2
                int a = 0; if (NodeList_Int_1M.Count == 2 && NodeList_Int_1M[1].Y < NodeList_Int_1M[0].Y) a = 1; //quando il paramtro di ordinamento in eguaglianza mantiene stabile l'elemento vettoriale minore
                int b = 0; if (NodeList_Int_2M.Count == 2 && NodeList_Int_2M[1].Y < NodeList_Int_2M[0].Y) b = 1;
                //cerca il minore delle ordinate inferiori confrontando i valori delle y siano le ordinate 
                //inferiori di NodeList_Int_1 e NodeList_Int_2, da questo valore manca ancora l'attributo del nodo ma possiamo calcoralo dopo
                int c = 0; if (NodeList_Int_1M.Count == 2 && NodeList_Int_1M[1].Y > NodeList_Int_1M[0].Y) c = 1;
                int d = 0; if (NodeList_Int_2M.Count == 2 && NodeList_Int_2M[1].Y > NodeList_Int_2M[0].Y) d = 1;
                if (Math.Min(NodeList_Int_1M[c].Y, NodeList_Int_2M[d].Y) - Math.Max(NodeList_Int_1M[a].Y, NodeList_Int_2M[b].Y) >= 0 ||
                    Math.Abs(Math.Min(NodeList_Int_1M[c].Y, NodeList_Int_2M[d].Y) - Math.Max(NodeList_Int_1M[a].Y, NodeList_Int_2M[b].Y)) < ToleranceNode)
                {//le intersezioni tra NodeList_Int_1 e NodeList_Int_2 sono disgiunte e forma un sottospazio comune non nullo contenuto nei quadrilateri
                    if (NodeList_Int_1M[a].Y > NodeList_Int_2M[b].Y) NodeListTrapezoide.Add(NodeList_Int_1M[a]); else NodeListTrapezoide.Add(NodeList_Int_2M[b]);
                    if (NodeList_Int_1M[c].Y < NodeList_Int_2M[d].Y) NodeListTrapezoide.Add(NodeList_Int_1M[c]); else NodeListTrapezoide.Add(NodeList_Int_2M[d]);
                }
            }
        }

        private static void MergeTrapezoide(ref List<Vector2> NodeList, List<Vector2> NodeListTrapezoide, float abscissa)
        {
            List<Vector2> vertSorter = new List<Vector2>();

            for (int i = 0; i < NodeList.Count; i++)
            {
                Vector2 Node = new Vector2(NodeList[i].X, NodeList[i].Y); vertSorter.Add(Node);
            }
            NodeList.Clear();

            bool End = true;
            int numberOfNodes_m = 0;
            int numberOfNodes_M = 0;

            // With an empty accumulated list the whole strip is taken. Otherwise earlier points
            // with X below the abscissa are kept and, after the last one, only the strip points
            // lying on the abscissa within ToleranceNode are appended.
            while (numberOfNodes_m < vertSorter.Count || numberOfNodes_M < NodeListTrapezoide.Count)
            {
                if (vertSorter.Count > 0)
                {
                    if (numberOfNodes_m < vertSorter.Count) { if (vertSorter[numberOfNodes_m].X < abscissa) NodeList.Add(vertSorter[numberOfNodes_m]); }
                    else { End = false; }
                    numberOfNodes_m++;
                }
                else
                {
                    for (int j = 0; j < NodeListTrapezoide.Count; j++)
                    {
                        NodeList.Add(NodeListTrapezoide[j]);
                        numberOfNodes_M = NodeListTrapezoide.Count;
                    }
                }
                while (!End)
                {
                    if (Math.Abs(NodeListTrapezoide[numberOfNodes_M].X - abscissa) < ToleranceNode) NodeList.Add(NodeListTrapezoide[numberOfNodes_M]);
                    numberOfNodes_M++;
                    if (numberOfNodes_M == NodeListTrapezoide.Count) End = true;
                }
            }
        }
    }
}
