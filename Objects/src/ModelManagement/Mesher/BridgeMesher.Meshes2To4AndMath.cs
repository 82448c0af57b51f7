/*
 * Generates the nodes and shell elements of a bridge mesh and stores them in a sorted element list
 * keyed by integer. AddMesh4 splits the band between a polyline and a straight segment into one
 * strip per polyline segment, with each strip cut into rows. AddMesh3 cuts a four-corner area into
 * strips. AddMesh2 fills a fan-shaped region from a polyline toward an apex point with quads and
 * triangles, and AddSpanQuad adds one quad for a span. New keys continue from the list's count,
 * and AddMesh2 and AddSpanQuad take per-node thicknesses from the bridge wizard by node height.
 */
using HiStrA.Plugins;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Convert = System.Convert;
using Trunk = ModelLibrary.Wizard.Bridge.BridgeTrunk;

namespace ModelManagement.Mesher
{
    public static partial class BridgeMesher
    {
        /// <summary>
        /// Each segment of Points1 is paired with the matching part of the Points2 segment, cut
        /// into M rows, and each row goes to AreaMesher.Mesh as a single cell. Points2 must hold at
        /// least two points and Points1 at least one. On return, N is the number of Points1
        /// segments, or 0 when Points1 holds one point, and M is the row count, which is at least
        /// 1.
        /// </summary>
        private static void AddMesh4(CancellationToken ct, ref ModelLibrary.Collections collections, ref SortedList<int, Objects.Element> tempSortedElements, List<Vector3> Points1, List<Vector3> Points2, float quadLengthMax, int ParentKey, ElementTypeEnum ParentTypeElem, float zTop, float zBot, float WidthTop, float WidthBottom, int MaterialKey1, int MaterialKey2, int RowIndexMaterial, bool GenerateMesh, bool IsRight, out int N, out int M)
        {
            // 4 Points of a quad
            Vector3[] points = new Vector3[4];
            Vector3[] points2 = new Vector3[4];

            // Builds a third point 100 units from Points2[0], along the normal of the plane
            // spanned by the Points2 segment and the offset toward Points1[0], so that the three
            // points are not collinear.
            Vector3 PointC = Vector3.Cross(Points1[0] - Points2[0], Points2[1] - Points2[0]); // find size of parallelogram A1xA2
            PointC.Normalize();
            PointC *= 100;
            PointC += Points2[0];
            Operations.GetPlane(Points2[0], Points2[1], PointC);

            // Unit vector along the Points2 segment, used both to project Points1 onto it and to
            // find the Lerp fractions below.
            Vector3 direction = Points2[1] - Points2[0];
            direction.Normalize();

            // Projected length of the Points1 span along the Points2 direction. Every Lerp
            // fraction below is divided by it, so the two ends of Points1 must project to
            // different positions.
            float LZ = Vector3.Dot(direction, Points1.Last() - Points1.First()); // Length of Point1 segment
            float A1 = (Points1.First() - Points2.First()).Length();
            float AN = (Points1.Last() - Points2.Last()).Length();

            int np2 = Points1.Count - 1;

            N = 1;
            // The row count comes from the wider of the two end gaps. For example, A1 = 4, AN = 6
            // and quadLengthMax = 2 give 6 / 2 = 3 rows.
            M = Math.Max(1, Operations.Arrotonda(Math.Max(A1, AN) / quadLengthMax));
            for (int i = 0; i < np2; i++)
            {
                points[0] = Points1[i];
                points[1] = Points1[i + 1];
                // The far corners are placed on Points2 in proportion to the projected distance
                // from Points1[0]. For example, a projection of 4 with LZ = 8 puts the corner at
                // the midpoint of the Points2 segment.
                points[2] = Vector3.Lerp(Points2[0], Points2[1], Vector3.Dot(direction, Points1[i + 1] - Points1[0]) / LZ);
                points[3] = Vector3.Lerp(Points2[0], Points2[1], Vector3.Dot(direction, Points1[i] - Points1[0]) / LZ);

                if (GenerateMesh)
                {
                    int mk;
                    for (int j = 0; j < M; j++)
                    {
                        // Rows before RowIndexMaterial take MaterialKey1 and all later rows take
                        // MaterialKey2, so the material changes along the direction from Points1
                        // toward Points2.
                        if (j < RowIndexMaterial)
                            mk = MaterialKey1;
                        else
                            mk = MaterialKey2;

                        // The right-hand side swaps corners 0 and 1 and corners 2 and 3, which
                        // reverses the winding so that elements on both sides face the same way.
                        if (IsRight)
                        {
                            points2[1] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(j) / M);
                            points2[0] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(j) / M);
                            points2[3] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(j + 1) / M);
                            points2[2] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(j + 1) / M);
                        }
                        else
                        {
                            points2[0] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(j) / M);
                            points2[1] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(j) / M);
                            points2[2] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(j + 1) / M);
                            points2[3] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(j + 1) / M);
                        }
                        AreaMesher.Mesh(ct, ref tempSortedElements, points2, 1, 1, ParentKey, ParentTypeElem, mk, zTop, zBot, WidthTop, WidthBottom);
                    }
                }
            }

            // N is set only after the loop, so while meshing it still holds its initial value of
            // 1.
            N = np2;

            points = null;
            points2 = null;
        }

        /// <summary>
        /// Splits a four-corner area, given as points[0..3], into N strips along the edges 1→2 and
        /// 0→3, and each strip is meshed with M cells. Nothing is created when GenerateMesh is
        /// false. N must be positive, because every strip fraction is divided by N.
        /// </summary>
        private static void AddMesh3(CancellationToken ct, ref ModelLibrary.Collections collections, ref SortedList<int, Objects.Element> tempSortedElements, List<Vector3> points, int N, int M, int ParentKey, ElementTypeEnum ParentTypeElem, float zTop, float zBot, float WidthTop, float WidthBottom, int MaterialKey1, int MaterialKey2, int RowIndexMaterial, bool GenerateMesh, bool IsRight = false)
        {
            if (!GenerateMesh)
                return;

            // Nodes of a quad
            Vector3[] p = new Vector3[points.Count];

            int mk;
            for (int i = 0; i < N; i++)
            {
                if (i < RowIndexMaterial)
                    mk = MaterialKey1;
                else
                    mk = MaterialKey2;

                // The two branches create the same strip with opposite corner order, which mirrors
                // the winding used on the right-hand side.
                if (IsRight)
                {
                    // in senso orario
                    p[0] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(i) / N);
                    p[3] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(i + 1) / N);
                    p[2] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(i + 1) / N);
                    p[1] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(i) / N);
                }
                else
                {
                    p[1] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(i) / N);
                    p[2] = Vector3.Lerp(points[1], points[2], Convert.ToSingle(i + 1) / N);
                    p[3] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(i + 1) / N);
                    p[0] = Vector3.Lerp(points[0], points[3], Convert.ToSingle(i) / N);
                }

                // Each strip is passed as 1 by M, so the area becomes N × M cells in total.
                AreaMesher.Mesh(ct, ref tempSortedElements, p, 1, M, ParentKey, ParentTypeElem, mk, zTop, zBot, WidthTop, WidthBottom);
            }

            p = null;
        }

        /// <summary>
        /// Meshes the region bounded by the Points1 polyline, the edge from Points1[0] to PointC
        /// and the edge from PointC to the last point. Each polyline segment yields one triangle,
        /// and from the second segment on, also the quads that lie between it and the PointC side.
        /// N and M both report the segment count.
        /// </summary>
        private static void AddMesh2(CancellationToken ct, ref ModelLibrary.Collections collections, ref SortedList<int, Objects.Element> tempSortedElements, 
                                     List<Vector3> Points1, Vector3 PointC, int ParentKey, ElementTypeEnum ParentTypeElem, float zTop, float zBot, float WidthTop, float WidthBottom, 
                                      int MaterialKey1, int MaterialKey2, int RowIndexMaterial, bool GenerateMesh, bool IsRight, out int N, out int M)
        {
            // WizardData must be a WizardBridge, because this reference supplies every node
            // thickness below.
            ModelLibrary.Wizard.WizardBridge spanWizBidge = Model.GetIstance().WizardData as ModelLibrary.Wizard.WizardBridge;

            int np1 = Points1.Count - 1;
            N = M = np1;

            Objects.Node node1, node2, node3, node4;
            int[] nodeKeys;
            int key;

            if (GenerateMesh)
            {
                // Nodes of a quad
                Vector3[] points2 = new Vector3[4];
                Vector3 p1, p2;

                Vector3 normale = Vector3.Cross(Points1.Last() - Points1.First(), PointC - Points1[0]); // find size of parallelogram
                normale.Normalize();
                // Every node of every element produced here gets the same fixed normal (0, -1, 0).
                normale = new Vector3(0, -1, 0);

                List<Objects.Node> Nodiquad = new List<Objects.Node>();

                int mk;
                for (int i = 0; i < np1; i++)
                {
                    if (i < RowIndexMaterial)
                        mk = MaterialKey1;
                    else
                        mk = MaterialKey2;

                    // Corners 0 and 3 step along the edge from Points1[0] to PointC. With np1 = 4
                    // and i = 1, they lie at fractions 0.25 and 0.5 of that edge.
                    points2[0] = Vector3.Lerp(Points1[0], PointC, Convert.ToSingle(i) / np1);
                    points2[1] = Points1[i];
                    points2[3] = Vector3.Lerp(Points1[0], PointC, Convert.ToSingle(i + 1) / np1);

                    // punto P1
                    p1 = Vector3.Lerp(PointC, Points1.Last(), Convert.ToSingle(i) / np1);
                    // The triangle's third corner is where the line from Points1[i] toward the
                    // point on the PointC edge meets the line from Points1[i + 1] to points2[3].
                    // If no intersection is found, that segment produces no elements at all.
                    if (Operations.FindIntersectionTwoLines(points2[1], p1, Points1[i + 1], points2[3], out points2[2], IntervalEnum.NotIncluded, IntervalEnum.NotIncluded))
                    {
                        // For i > 0, each earlier column ii adds a quad. Its corners are where the
                        // column lines through Points1[ii] and Points1[ii + 1] cross the line
                        // points2[0]–points2[1] and the line points2[2]–points2[3].
                        if (i > 0)
                        {
                            Vector3[] pointsQuad = new Vector3[4];

                            // trova eventuali quads da generare prima
                            // rettangolo partendo da PointC
                            for (int ii = 0; ii < i; ii++)
                            {
                                // p1 segue il movimento di P sul segmento orizzontale partendo da PointC e arrivando verso Points[0]
                                p1 = Vector3.Lerp(PointC, Points1.Last(), Convert.ToSingle(ii) / np1);
                                Operations.FindIntersectionTwoLines(Points1[ii], p1, points2[0], points2[1], out pointsQuad[0], IntervalEnum.NotIncluded, IntervalEnum.NotIncluded);
                                p1 = Vector3.Lerp(PointC, Points1.Last(), Convert.ToSingle(ii + 1) / np1);
                                Operations.FindIntersectionTwoLines(Points1[ii + 1], p1, points2[0], points2[1], out pointsQuad[1], IntervalEnum.NotIncluded, IntervalEnum.NotIncluded);

                                Operations.FindIntersectionTwoLines(Points1[ii + 1], p1, points2[2], points2[3], out pointsQuad[2], IntervalEnum.NotIncluded, IntervalEnum.NotIncluded);
                                p1 = Vector3.Lerp(PointC, Points1.Last(), Convert.ToSingle(ii) / np1);
                                Operations.FindIntersectionTwoLines(Points1[ii], p1, points2[2], points2[3], out pointsQuad[3], IntervalEnum.NotIncluded, IntervalEnum.NotIncluded);

                                // Keys continue from the current count. Four nodes take Count + 1
                                // to Count + 4 and the quad takes Count + 5, and SortedList.Add
                                // throws if any of these keys is already present.
                                key = tempSortedElements.Count;
                                if (IsRight)
                                {
                                    node1 = new Objects.Node(++key, pointsQuad[1]);
                                    tempSortedElements.Add(node1.Key, node1);
                                    node2 = new Objects.Node(++key, pointsQuad[0]);
                                    tempSortedElements.Add(node2.Key, node2);
                                    node3 = new Objects.Node(++key, pointsQuad[3]);
                                    tempSortedElements.Add(node3.Key, node3);
                                    node4 = new Objects.Node(++key, pointsQuad[2]);
                                    tempSortedElements.Add(node4.Key, node4);
                                }
                                else
                                {
                                    node1 = new Objects.Node(++key, pointsQuad[0]);
                                    tempSortedElements.Add(node1.Key, node1);
                                    node2 = new Objects.Node(++key, pointsQuad[1]);
                                    tempSortedElements.Add(node2.Key, node2);
                                    node3 = new Objects.Node(++key, pointsQuad[2]);
                                    tempSortedElements.Add(node3.Key, node3);
                                    node4 = new Objects.Node(++key, pointsQuad[3]);
                                    tempSortedElements.Add(node4.Key, node4);
                                }

                                nodeKeys = new int[] { node1.Key, node2.Key, node3.Key, node4.Key };

                                // Layer 0 is passed, and each corner's thickness is looked up from
                                // that node's Z with the zTop, zBot and width values.
                                Objects.Quad quad = Manager.Quad(ParentKey, ParentTypeElem, 0, mk, nodeKeys, new Vector3[] { normale, normale, normale, normale }, new float[] { spanWizBidge.GetQuadThickness(node1.Z, zTop, zBot, WidthTop, WidthBottom), spanWizBidge.GetQuadThickness(node2.Z, zTop, zBot, WidthTop, WidthBottom), spanWizBidge.GetQuadThickness(node3.Z, zTop, zBot, WidthTop, WidthBottom), spanWizBidge.GetQuadThickness(node4.Z, zTop, zBot, WidthTop, WidthBottom) });
                                quad.Key = ++key;
                                tempSortedElements.Add(quad.Key, quad);

                                Nodiquad.Clear();
                                Nodiquad.Add(node1);
                                Nodiquad.Add(node2);
                                Nodiquad.Add(node3);
                                Nodiquad.Add(node4);

                                // The geometry list is filled in the same order as nodeKeys, so
                                // that the element's nodes and its geometry stay matched.
                                quad.SetGeometry(Nodiquad);
                            }

                        } // end if (i > 0)

                        // Recounts the keys after any quads were added. The triangle then uses the
                        // next three node keys, and the fourth key goes to the Vertex element
                        // itself.
                        key = tempSortedElements.Count;
                        if (IsRight)
                        {
                            node1 = new Objects.Node(++key, Points1[i + 1]);
                            tempSortedElements.Add(node1.Key, node1);
                            node2 = new Objects.Node(++key, Points1[i]);
                            tempSortedElements.Add(node2.Key, node2);
                            node3 = new Objects.Node(++key, points2[2]);
                            tempSortedElements.Add(node3.Key, node3);
                        }
                        else
                        {
                            node1 = new Objects.Node(++key, Points1[i]);
                            tempSortedElements.Add(node1.Key, node1);
                            node2 = new Objects.Node(++key, Points1[i + 1]);
                            tempSortedElements.Add(node2.Key, node2);
                            node3 = new Objects.Node(++key, points2[2]);
                            tempSortedElements.Add(node3.Key, node3);
                        }

                        nodeKeys = new int[] { node1.Key, node2.Key, node3.Key };

                        Objects.Vertex vertex = new Objects.Vertex(ParentKey, ParentTypeElem, mk, nodeKeys, new Vector3[] { normale, normale, normale }, new float[] { spanWizBidge.GetQuadThickness(node1.Z, zTop, zBot, WidthTop, WidthBottom), spanWizBidge.GetQuadThickness(node2.Z, zTop, zBot, WidthTop, WidthBottom), spanWizBidge.GetQuadThickness(node3.Z, zTop, zBot, WidthTop, WidthBottom) });
                        vertex.Key = ++key;
                        tempSortedElements.Add(vertex.Key, vertex);

                        Nodiquad.Clear();
                        Nodiquad.Add(node1);
                        Nodiquad.Add(node2);
                        Nodiquad.Add(node3);
                        vertex.SetGeometry(Nodiquad);
                    }
                }
                points2 = null;
                Nodiquad = null;
            }
        }

        #region math

        /// <summary>
        /// Float wrappers over the double-precision Math functions, so callers can stay in float
        /// without casting.
        /// </summary>
        private static float sqrt(float x) { return Convert.ToSingle(Math.Sqrt(x)); }
        private static float sq(float x) { return x * x; }

        private static float tan(float x) { return Convert.ToSingle(Math.Tan(x)); }
        private static float atan(float x) { return Convert.ToSingle(Math.Atan(x)); }

        private static float sin(float x) { return Convert.ToSingle(Math.Sin(x)); }
        private static float cos(float x) { return Convert.ToSingle(Math.Cos(x)); }
        /// <summary>
        /// Returns -1, 0 or 1 as a float, and Math.Sign throws ArithmeticException for NaN.
        /// </summary>
        private static float sign(float x) { return Math.Sign(x); }

        /// <summary>
        /// Builds a new Vector3 with the same X, Y and Z as p.
        /// </summary>
        internal static Vector3 um(Vector3 p) { return new Vector3(p.X, p.Y, p.Z); }

        #endregion

        /// <summary>
        /// Holds the state that AddSpanQuad shares between calls. AddSpanQuad needs Nodiquad and nodeKeys (at least 4
        /// entries) to be allocated and points to hold four corners.
        /// </summary>
        private struct SpanQuadState
        {
        public List<Objects.Node> Nodiquad;
        /// <summary>
        /// AddSpanQuad overwrites this on each call, and afterwards it holds the key of the quad
        /// just added.
        /// </summary>
        public int lastKey;
        public Vector3[] points;
        public int[] nodeKeys;
        public Objects.Bridge bridge;
        public Vector3 normale;
        public float zTop, zBot, WidthTop, WidthBottom;
        /// <summary>
        /// Zero-based index, shown plus one in the degenerate-quad warning.
        /// </summary>
        public int indexSpan;
        }
        /// <summary>
        /// Adds four nodes taken from a.points, in order, and then one quad built on them. The quad
        /// is stored in tempElements and also appended to spanElements, and a.Nodiquad, a.nodeKeys
        /// and a.lastKey are overwritten.
        /// </summary>
        private static void AddSpanQuad(ref SortedList<int, Objects.Element> tempElements, ref List<Objects.Element> spanElements , int MaterialKey, ref SpanQuadState a)
        {
            // aggiorna lista nodiQuad
            a.Nodiquad.Clear();
            // For example, a count of 10 gives nodes 11 to 14 and quad 15, and a.lastKey ends at
            // 15.
            a.lastKey = tempElements.Count;

            Objects.Quad quad;
            Objects.Node node;

            // allocates the 4 nodes of the span
            for (int i = 0; i < 4; i++)
            {
                node = new Objects.Node(++a.lastKey, a.points[i]);
                tempElements.Add(node.Key, node);
                a.nodeKeys[i] = node.Key;
                a.Nodiquad.Add(node);
            }

            // The quad belongs to the bridge, using its key, type and layer, and its thickness is
            // read at each corner's Z through Model.wizardBridge.
            quad = Manager.Quad(a.bridge.Key, a.bridge.TypeElem, a.bridge.LayerKey, MaterialKey,
                                a.nodeKeys[0], a.nodeKeys[1], a.nodeKeys[2], a.nodeKeys[3],
                               a.normale, a.normale, a.normale, a.normale,
                               Model.wizardBridge.GetQuadThickness(a.points[0].Z, a.zTop, a.zBot, a.WidthTop, a.WidthBottom),
                               Model.wizardBridge.GetQuadThickness(a.points[1].Z, a.zTop, a.zBot, a.WidthTop, a.WidthBottom),
                               Model.wizardBridge.GetQuadThickness(a.points[2].Z, a.zTop, a.zBot, a.WidthTop, a.WidthBottom),
                               Model.wizardBridge.GetQuadThickness(a.points[3].Z, a.zTop, a.zBot, a.WidthTop, a.WidthBottom)
                               );
            // A true result from SetGeometry shows a warning naming the span. The quad is still
            // keyed and added afterwards.
            if (quad.SetGeometry(a.Nodiquad,false))
                System.Windows.Forms.MessageBox.Show("Warning: Quad is degenerated! Check geometry of span " + (a.indexSpan + 1) + " of bridge.", Software.NameHiStrA);

            quad.Key = ++a.lastKey;
            tempElements.Add(quad.Key, quad);

            spanElements.Add(quad);
        }

    }
}
