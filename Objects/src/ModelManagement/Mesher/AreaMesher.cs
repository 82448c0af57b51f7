/*
 * Turns a four-corner planar panel into finite elements. Mesh moves the corners into a local frame
 * built on the panel and emits a single three-node Vertex when a side collapses. Otherwise it
 * builds vertical and horizontal segments between nodes, walks their closed cells and subdivides
 * each cell into quads, then shifts keys and maps everything back to global coordinates. Candidate
 * segments are paired by a mutual lowest-Gamma rule, crossings split segments, and nodes left
 * dangling force new passes. Nodes and segments are shared through lists where a node's key is
 * also its index; AddQuadMesh is a separate public grid mesher for any planar quadrilateral.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Microsoft.Xna.Framework;
using Objects;
using Objects.ComputationalElements;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using ModelLibrary.Wizard;
using ModelLibrary;
using UtilityLibrary;
using System.Threading;

namespace ModelManagement.Mesher
{
    /// <summary>
    /// Holds no instance state. Every tuning value lives in UtilityLibrary.DefaultValues through
    /// the static properties below, so a value set here is exactly what DefaultValues reports
    /// afterwards.
    /// </summary>
    public static class AreaMesher
    {
        #region Area Mesher
        /// <summary>
        /// Largest lean, in degrees, that a candidate segment may have away from its own axis;
        /// CheckIfOpeningsAreIntersectedByThisSegment multiplies it by Pi/180 before comparing it
        /// with an arctangent in radians.
        /// </summary>
        private static float _pendenzaMax { get => UtilityLibrary.DefaultValues.WallMesherPendenzaMax; set => UtilityLibrary.DefaultValues.WallMesherPendenzaMax = value; }
        /// <summary>
        /// Weight in the Gamma of a candidate segment: Gamma = _a·length + (1 − _a)·sideways
        /// offset, so _a = 1 ranks only by length and _a = 0 only by offset.
        /// </summary>
        private static float _a { get => UtilityLibrary.DefaultValues.WallMesherA; set => UtilityLibrary.DefaultValues.WallMesherA = value; }
        /// <summary>
        /// Backed by DefaultValues; AddQuadMesh takes its own QuadLengthMax argument, and that
        /// argument hides this property inside its body.
        /// </summary>
        private static float _QuadLengthMax { get => UtilityLibrary.DefaultValues.WallMesherQuadLengthMax; set => UtilityLibrary.DefaultValues.WallMesherQuadLengthMax = value; }
        /// <summary>
        /// Distance below which two points count as one node; it decides coincident corners in
        /// Mesh, reused nodes in TryAddNodoOfOpening and CheckIntersectionUtility, and collapsed
        /// cell sides in GeneraQuad.
        /// </summary>
        private static float _tollerance { get => UtilityLibrary.DefaultValues.ToleranceNode; }
        /// <summary>
        /// The public setters write straight through to DefaultValues with no range check.
        /// </summary>
        public static float QuadLengthMax { get => _QuadLengthMax; set => _QuadLengthMax = value; }
        public static float PendenzaMax { get => _pendenzaMax; set => _pendenzaMax = value; }
        public static float a { get => _a; set => _a = value; }
        /// <summary>
        /// Segment between two nodes, stored by key. Every method here resolves those keys with
        /// nodi[key], so a key must equal the node's position in the node list. A lower Gamma is
        /// preferred, because PreferenceAlgorithm sorts candidates in ascending Gamma.
        /// </summary>
        private class tratto
        {
            /// <summary>
            /// Key del nodo di inizio
            /// </summary>
            private int _nodeI;

            /// <summary>
            /// Key del nodo di fine
            /// </summary>
            private int _nodeJ;

            /// <summary>
            /// Indica se il segmento è un limite del panel
            /// </summary>
            private bool _isLimit = false;

            /// <summary>
            /// Indica se il segmento è un limite di una apertura
            /// </summary>
            private bool _isOpening = false;

            /// <summary>
            /// Valore di preferenza (gamma) del segmento
            /// </summary>
            private float _gamma;

            public bool IsOpening { get => _isOpening; set => _isOpening = value; }
            public float Gamma { get => _gamma; set => _gamma = value; }
            public int NodeJ { get => _nodeJ; set => _nodeJ = value; }
            public int NodeI { get => _nodeI; set => _nodeI = value; }
            public bool IsLimit { get => _isLimit; set => _isLimit = value; }

            /// <summary>
            /// Segments made during meshing, such as split halves and border sides, pass Gamma 0;
            /// IsLimit and IsOpening stay false unless the caller sets them.
            /// </summary>
            public tratto(int nodoI, int nodoJ, float Gamma, bool IsLimit = false, bool IsOpening = false)
            {
                _nodeI = nodoI;
                _nodeJ = nodoJ;
                _isOpening = IsOpening;
                _isLimit = IsLimit;
                _gamma = Gamma;
            }
            /// <summary>
            /// Used in the warnings of CheckIntersectionUtility so that a rejected duplicate
            /// segment and the one already present can be told apart in the log.
            /// </summary>
            public override string ToString()
            {
                return "NodeI=" + _nodeI.ToString() + ", NodeJ=" + _nodeJ.ToString() + ", IsLimit=" + _isLimit.ToString() + ", IsOpening=" + _isOpening.ToString();
            }
        }
        /// <summary>
        /// A point where a node's projection meets a segment. It holds the crossed segment, the hit
        /// point and the signed distance from the node along the projection axis: hit X minus node
        /// X when projecting horizontally, hit Y minus node Y when projecting vertically.
        /// </summary>
        private class Intersection
        {
            private float _distance;
            private tratto _tratto;
            private Vector3 _point;

            public float Distance { get => _distance; set => _distance = value; }
            public tratto Tratto { get => _tratto; set => _tratto = value; }
            public Vector3 Point { get => _point; set => _point = value; }

            public Intersection(tratto Tratto, Vector3 Point, float Distance)
            {
                _tratto = Tratto;
                _point = Point;
                _distance = Distance;
            }
        }
        #region NameSpaceMeshes
        /// <summary>
        /// Direction in which FindNode looks for the neighbour at the far end of a segment;
        /// GeneraQuad uses right, top, left and bottom in that order to walk around a cell.
        /// </summary>
        private enum LocationEnum { left=0, right=1, top=2, bottom=3 };
        #endregion

        /// <summary>
        ///  Crea una serie di <see cref="Quad"/> sulla base del contorno della <see cref="GeometryPanel"/> passata
        /// </summary>
        /// <param name="nodiGP">nodi del contorno della GeometryPanel di riferimento per la creazione della mesh</param>
        public static void Mesh(CancellationToken ct, ref SortedList<int, Element> SortedElements, Vector3[] nodiGP, int N, int M, int ParentKey, ElementTypeEnum ParentTypeElem, int MaterialKey, float zTop, float zBot, float WidthTop, float WidthBottom)
        {
            // b supplies the thickness of every emitted Quad and Vertex through GetQuadThickness
            // in the final conversion loop; the "as" cast gives null when WizardData is not a
            // WizardBridge.
            WizardBridge b = ModelLibrary.Model.GetIstance().WizardData as WizardBridge;

            // Elements are built here with keys starting at 1 and moved into SortedElements only
            // once meshing succeeds, offset and converted to global. A failed mesh therefore
            // leaves SortedElements untouched.
            SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();

            // Local frame: X runs along the first non-degenerate side, Z is the panel normal, Y
            // completes the right-handed set, and the origin is corner 0.
            ReferenceSystem rs = new ReferenceSystem();
            // costruisco il reference system locale allineato alla Wall
            int n0 = 0; int n1 = 1; int n2 = 2;
            Vector3 vv1 = nodiGP[n1] - nodiGP[n0];
            // qui i nodi devono essere allineati!!!!
            // se ci sono due nodi coincidenti ripeto...
            while (vv1.Length() < _tollerance && n0 < 3)
            {
                n0++; n1++; n2++;
                if (n1 > 3)
                    n1 -= 4;
                if (n2 > 3)
                    n2 -= 4;
                vv1 = nodiGP[n1] - nodiGP[n0];
            }
            // Normalizing X and Z and then rebuilding Y as Z × X makes Y exactly perpendicular to
            // X, even when the chosen third corner does not form a right angle with the first
            // side.
            vv1.Normalize();
            Vector3 vv2 = nodiGP[n2] - nodiGP[n0];
            vv2.Normalize();
            Vector3 vv3 = Vector3.Cross(vv1, vv2);
            vv3.Normalize();
            vv2 = Vector3.Cross(vv3, vv1);
            vv2.Normalize();
            // The origin is nodiGP[0] whichever corner started the X axis, so local coordinates
            // are measured from corner 0.
            rs.Set(vv1, vv2, vv3, nodiGP[0]);

            //transformo i nodi in locale
            for (int i = 0; i < 4; i++)
            {
                nodiGP[i] = rs.GetVector3InLocalReferenceSystem(nodiGP[i]);
            }
            // calcolo un piano dorpo per avere raggi che non intersecano il piano in zero
            float deltaZ = 0;
            // Plane through corners 2, 3 and 0 in local coordinates; GeneraQuad drops each cell
            // corner onto it along local Z. With deltaZ at 0 the third point is corner 0 itself.
            Vector4 phi = Operations.GetPlane(nodiGP[2], nodiGP[3], nodiGP[0] + new Vector3(0, 0, deltaZ));
            // Local height from corner 0 to corner 3. It is also passed to GeneraQuad as the
            // thickness, and to the triangle branches as the thickness of all three corners.
            float H = nodiGP[3].Y - nodiGP[0].Y;

            bool ok = false;

            // controlli per il caso dove ci sia un lato inesistente
            if ((nodiGP[0] - nodiGP[1]).Length() < _tollerance)
            {
                int NodeLastKey = tempSortedElements.Count;
                AddVertex(ref tempSortedElements, ref NodeLastKey, ParentKey, ParentTypeElem, 1, MaterialKey,
                   nodiGP[0], nodiGP[2], nodiGP[3],
                   vv3, vv3, vv3, H, H, H);
                ok = true;
            }
            else
            if ((nodiGP[1] - nodiGP[2]).Length() < _tollerance || (nodiGP[2] - nodiGP[3]).Length() < _tollerance)
            {
                int NodeLastKey = tempSortedElements.Count;
                AddVertex(ref tempSortedElements, ref NodeLastKey, ParentKey, ParentTypeElem, 1, MaterialKey,
                   nodiGP[0], nodiGP[1], nodiGP[3],
                   vv3, vv3, vv3, H, H, H);
                ok = true;
            }
            else
            {
                // These hold the result of the last pass, because GeneraQuad and the later steps
                // read them after the retry loop ends.
                List<Node> allNodi = null;
                List<tratto> TrattiVerticaliEffettivi = null;
                List<tratto> TrattiOrizzontaliEffettivi = null;
                // The exclusion lists live outside the retry loop, so a node that IsValidMesh
                // flags on one pass stays excluded on every later pass.
                List<Node> NodiDaEscludereOrizzontalmente = new List<Node>();
                List<Node> NodiDaEscludereVerticalmente = new List<Node>();

                // Retries the whole build at most Total times. Each pass rebuilds nodes and
                // segments from scratch and differs from the previous one only in the nodes
                // accumulated in the exclusion lists.
                bool NotOk = true;
                int Num = 0;
                int Total = 100;
                while (NotOk && Num < Total)
                {
                    NotOk = false;
                    Num += 1;
                    allNodi = new List<Node>();
                    TrattiVerticaliEffettivi = new List<tratto>();
                    TrattiOrizzontaliEffettivi = new List<tratto>();

                    List<tratto> TrattiVerticaliPotenziali = new List<tratto>();
                    List<tratto> TrattiOrizzontaliPotenziali = new List<tratto>();
                    List<Node> NodiDaForzareVerticalmente = new List<Node>();
                    List<Node> NodiDaForzareOrizzontalmente = new List<Node>();
                    List<Node> NodiNonAccoppiatiVerticalmente = new List<Node>();
                    List<Node> NodiNonAccoppiatiOrizzontalmente = new List<Node>();

                    bool IsFirstCall = true;
                    bool CheckOpeningToExpand = true;
                    // Repeats while CheckIntersection reports nodes to force. Each repeat
                    // regenerates the candidates and zeroes the Gamma of those ending at the
                    // reported nodes, so the next pairing takes them first.
                    while (CheckOpeningToExpand)
                    {
                        CheckOpeningToExpand = false;
                        allNodi.Clear();


                        // Replaces allNodi and both candidate lists with the new lists it returns,
                        // discarding what the previous repeat built.
                        GeneraAllineamenti(nodiGP, NodiDaEscludereVerticalmente, NodiDaEscludereOrizzontalmente, out TrattiVerticaliPotenziali, out TrattiOrizzontaliPotenziali, out allNodi);

                        // Forcing is skipped on the first call because the forcing lists are still
                        // empty. On later repeats they hold the out lists filled by the two
                        // CheckIntersection calls of the previous repeat.
                        if (IsFirstCall == false)
                        {
                            if (NodiDaForzareVerticalmente.Count > 0)
                            {
                                ForzaPreferenze(true, ref TrattiVerticaliPotenziali, NodiDaForzareVerticalmente);
                            }
                            if (NodiDaForzareOrizzontalmente.Count > 0)
                            {
                                ForzaPreferenze(false, ref TrattiOrizzontaliPotenziali, NodiDaForzareOrizzontalmente);
                            }
                        }
                        IsFirstCall = false;

                        TrattiVerticaliEffettivi.Clear();
                        TrattiOrizzontaliEffettivi.Clear();

                        // The vertical call runs while the horizontal accepted list is still
                        // empty, so it has nothing orthogonal to split. Only the horizontal call
                        // can split crossing segments, and what it splits are the verticals just
                        // accepted. Both calls can append split nodes to allNodi.
                        PreferenceAlgorithm(true, TrattiVerticaliPotenziali, ref TrattiVerticaliEffettivi, ref TrattiOrizzontaliEffettivi, ref allNodi, out NodiNonAccoppiatiVerticalmente);
                        PreferenceAlgorithm(false, TrattiOrizzontaliPotenziali, ref TrattiOrizzontaliEffettivi, ref TrattiVerticaliEffettivi, ref allNodi, out NodiNonAccoppiatiOrizzontalmente);


                        // Appends the four panel corners as new nodes keyed after the existing
                        // ones, and adds the panel border as limit segments. This happens after
                        // pairing, so border sides never compete as pairing candidates.
                        GeneraAllineamentiBordoFinestre(nodiGP, ref allNodi, ref TrattiVerticaliEffettivi, ref TrattiOrizzontaliEffettivi);


                        // The horizontal check takes the nodes left unpaired horizontally and
                        // tests them against accepted horizontals as parallel segments and
                        // verticals as orthogonal ones; the vertical check mirrors it. The boolean
                        // results are discarded; only the forcing lists decide whether the inner
                        // loop repeats.
                        CheckIntersection(nodiGP, true, ref TrattiVerticaliEffettivi, ref TrattiOrizzontaliEffettivi, ref NodiNonAccoppiatiOrizzontalmente, ref allNodi, out NodiDaForzareOrizzontalmente);
                        CheckIntersection(nodiGP, false, ref TrattiOrizzontaliEffettivi, ref TrattiVerticaliEffettivi, ref NodiNonAccoppiatiVerticalmente, ref allNodi, out NodiDaForzareVerticalmente);

                        if (NodiDaForzareVerticalmente.Count > 0 || NodiDaForzareOrizzontalmente.Count > 0)
                            CheckOpeningToExpand = true;
                    }

                    // True means some node carries more than two segments in one direction. The
                    // pass is then repeated, with that node added to the matching exclusion list.
                    NotOk = IsValidMesh(allNodi, TrattiVerticaliEffettivi, TrattiOrizzontaliEffettivi, ref NodiDaEscludereVerticalmente, ref NodiDaEscludereOrizzontalmente);

                    // controllo se l'ultimo accoppiamento fatto è giusto
                }

                // Cells are emitted only when the retry count stayed below Total. Otherwise an
                // error is logged, ok stays false, and nothing reaches SortedElements.
                if (Num < Total)
                {
                    SetAllineamentiBordoFinestre(nodiGP, allNodi, ref TrattiVerticaliEffettivi, ref TrattiOrizzontaliEffettivi);

                    // H is passed twice, as the wall height and as the thickness. The thickness
                    // set by GeneraQuad is overwritten in the final conversion loop by
                    // b.GetQuadThickness.
                    GeneraQuad(phi, H, N, M, rs, ref allNodi, ref TrattiVerticaliEffettivi, ref TrattiOrizzontaliEffettivi, ref tempSortedElements, ParentKey, ParentTypeElem, H, MaterialKey);
                    ok = true;
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("AreaMesher>Mesh: abort operations because is reached max num of iterations allowed = " + Num.ToString(), EventLoggerAndDebug.DebugLevel.Error);
                }
            }

            if (ok)
            {
                // Every temporary key is shifted by the current count of SortedElements. For
                // example, with 50 existing elements, temporary keys 1..9 become 51..59.
                int deltaID = SortedElements.Count;
                // converto i nodi da locale a globale
                foreach (var e in tempSortedElements.Values)
                {
                    e.Key += deltaID;
                    if (e is Node)
                    {
                        Node no = (Node)e;
                        no.Point = rs.GetVector3InGlobalReferenceSystem(no.Point);
                    }
                    else if (e is Objects.Quad)
                    {
                        Objects.Quad qu = (Objects.Quad)e;
                        List<Node> nns = new List<Node>();
                        for (int i = 0; i < 4; i++)
                        {
                            // NodeKeys[i] is read before the offset is added two steps below;
                            // doing the offset first would look up the wrong element.
                            Node n = tempSortedElements[qu.NodeKeys[i]].GetAs<Node>();
                            nns.Add(n);
                            // Normals are rotated, not translated, because they are directions.
                            qu.SetNormal(i, rs.GetVector3RotatedToGlobalReferenceSystem(qu.Normal[i]));
                            qu.NodeKeys[i] += deltaID;
                            // The thickness at each corner comes from the node's global Z,
                            // together with the top and bottom levels and widths passed to Mesh.
                            qu.Thickness[i] = b.GetQuadThickness(n.Z, zTop, zBot, WidthTop, WidthBottom);
                        }
                        // Geometry is set from the global nodes collected above, so it reflects
                        // the final position of the element.
                        qu.SetGeometry(nns, true, false);
                        nns = null;
                    }
                    else if (e is Objects.Vertex)
                    {
                        Objects.Vertex ve = (Objects.Vertex)e;
                        List<Node> nns = new List<Node>();
                        for (int i = 0; i < 3; i++)
                        {
                            Node n = tempSortedElements[ve.NodeKeys[i]].GetAs<Node>();
                            nns.Add(n);
                            ve.SetNormal(i, rs.GetVector3RotatedToGlobalReferenceSystem(ve.Normal[i]));
                            ve.NodeKeys[i] += deltaID;
                            ve.Thickness[i] = b.GetQuadThickness(n.Z, zTop, zBot, WidthTop, WidthBottom);
                        }
                        ve.SetGeometry(nns, true, false);
                        nns = null;
                    }
                    // SortedList.Add throws if the shifted key is already present in
                    // SortedElements.
                    SortedElements.Add(e.Key, e);
                }
            }
            // Only the local reference is cleared; the caller's array still holds the local
            // coordinates written at the start.
            nodiGP = null;
        }
        /// <summary>
        /// Crea i quad per la maglia di approssimazione degli elementi Volta, Bow, Pedestal
        /// </summary>
        /// <param name="tempSortedElements"> Lista locale di Element</param>
        /// <param name="lastKey">progressivo usato</param>
        /// <param name="parentKey">ID di </param>
        /// <param name="parentTypeElem"></param>
        /// <param name="keyGroup"></param>
        /// <param name="materialKey"></param>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <param name="n3"></param>
        /// <param name="n4"></param>
        /// <param name="Normal1"></param>
        /// <param name="Normal2"></param>
        /// <param name="Normal3"></param>
        /// <param name="Normal4"></param>
        /// <param name="Thikness1"></param>
        /// <param name="Thikness2"></param>
        /// <param name="Thikness3"></param>
        /// <param name="Thikness4"></param>
        /// <param name="QuadLengthMax"></param>
        /// <param name="MeshInUdirection"></param>
        /// <param name="MeshInVdirection"></param>
        /// <param name="SetGeometryQuad"></param>
        /// <param name="rs"></param>
        /// <param name="pconstr"></param>
        /// <param name="face"></param>
        public static void AddQuadMesh(ref SortedList<int, Element> tempSortedElements, ref int lastKey, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, Vector3 n1, Vector3 n2, Vector3 n3, Vector3 n4, Vector3 Normal1, Vector3 Normal2, Vector3 Normal3, Vector3 Normal4, float Thikness1, float Thikness2, float Thikness3, float Thikness4, float QuadLengthMax, bool MeshInUdirection = true, bool MeshInVdirection = true, bool SetGeometryQuad = true, ReferenceSystem rs = null, PConstraint pconstr = null, FaceEnum face = default(FaceEnum))
        {
            // Splits the planar quadrilateral n1-n2-n3-n4 into N columns along side 1→2 and M rows
            // along side 2→3, adding four fresh nodes and one Quad per cell to tempSortedElements
            // and numbering them from lastKey upward. When pconstr is given, it also records the
            // node keys along the edge selected by face.
            Vector3 Nodex1 = default, Nodex2 = default, Nodex3 = default, Nodex4 = default;

            Vector3[] ns = new Vector3[4];
            ns[0] = n1;
            ns[1] = n2;
            ns[2] = n3;
            ns[3] = n4;

            // The plane test only logs; meshing continues even with the fourth corner off the
            // plane through the first three.
            Vector4 phi = Operations.GetPlane(ns[0], ns[1], ns[2]);
            if (!Operations.IsPointInPlane(phi, ns[3]))
            {
                EventLoggerAndDebug.Logger.Log("Error in VaultMesher>AddQuadMesh: il nodo 4 del quad non appartiene al piano passante per i nodi 1, 2 e 3", EventLoggerAndDebug.DebugLevel.Error);
            }

            // length[i] is side i→i+1, wrapping from 3 to 0. Sides 0 and 2 run along U and set N;
            // sides 1 and 3 run along V and set M.
            float[] length = new float[4];
            for (int i = 0; i < 4; i++)
            {
                length[i] = (ns[(i + 1 == 4) ? 0 : i + 1] - ns[i]).Length();
            }

            int M, N;
            if (MeshInUdirection)
            {
                // Takes the larger count of the two opposite sides, at least 1. With QuadLengthMax
                // 1, sides of 2.4 and 3.6 give Round 2 and 4, so N = 4. Math.Round rounds halves
                // to even, so 2.5 gives 2.
                N = Math.Max(1, (int)Math.Round(length[0] / QuadLengthMax));
                N = Math.Max(N, Math.Max(1, (int)Math.Round(length[2] / QuadLengthMax)));
            }
            else
                N = 1;
            if (MeshInVdirection)
            {
                M = Math.Max(1, (int)Math.Round(length[1] / QuadLengthMax));
                M = Math.Max(M, Math.Max(1, (int)Math.Round(length[3] / QuadLengthMax)));
            }
            else
                M = 1;

            length = null;

            // Normal of the fitted plane, used at every corner that lies inside the patch rather
            // than on its border.
            Vector3 NormalTotal = new Vector3(phi.X, phi.Y, phi.Z);

            // Only the corner normals are rotated into rs's local frame; node positions are used
            // exactly as passed.
            if (rs != null)
            {
                Normal1 = rs.GetVector3RotatedToLocalReferenceSystem(Normal1);
                Normal2 = rs.GetVector3RotatedToLocalReferenceSystem(Normal2);
                Normal3 = rs.GetVector3RotatedToLocalReferenceSystem(Normal3);
                Normal4 = rs.GetVector3RotatedToLocalReferenceSystem(Normal4);
            }

            // Sizes the key list to one entry per grid line along the constrained edge: N + 1 for
            // faces F2 and F3, which run along U, and M + 1 for faces F4 and F5, which run along
            // V. Any other face leaves NodeKeys unchanged.
            if (pconstr != null)
            {
                switch (face)
                {
                    case FaceEnum.F2_A1_B1:
                    case FaceEnum.F3_A2_B2:
                        pconstr.NodeKeys = new List<int>(Enumerable.Repeat<int>(0, N + 1));
                        break;
                    case FaceEnum.F4_A3_B3:
                    case FaceEnum.F5_A4_B4:
                        pconstr.NodeKeys = new List<int>(Enumerable.Repeat<int>(0, M + 1));
                        break;
                }
            }

            Node node0, node1, node2, node3;
            // u walks the M rows along V and v walks the N columns along U. Each cell's corners
            // come from the grid fractions (v, u), (v+1, u), (v+1, u+1) and (v, u+1).
            for (int u = 0; u < M; u++)
            { //V
                for (int v = 0; v < N; v++)
                { // U
                    Operations.GetCoordinateFromIntrinsecSystem(v, N, u, M, ns, out Nodex1);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, N, u, M, ns, out Nodex2);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, N, u + 1, M, ns, out Nodex3);
                    Operations.GetCoordinateFromIntrinsecSystem(v, N, u + 1, M, ns, out Nodex4);

                    // Each cell makes four new nodes, so neighbouring quads do not share nodes.
                    // Keys run node, node, node, node, quad; a 2×2 grid starting at lastKey 0 uses
                    // keys 1 to 20.
                    node0 = new Node(++lastKey, Nodex1);
                    tempSortedElements.Add(node0.Key, node0);
                    node1 = new Node(++lastKey, Nodex2);
                    tempSortedElements.Add(node1.Key, node1);
                    node2 = new Node(++lastKey, Nodex3);
                    tempSortedElements.Add(node2.Key, node2);
                    node3 = new Node(++lastKey, Nodex4);
                    tempSortedElements.Add(node3.Key, node3);

                    Vector3 n1Normal, n2Normal, n3Normal, n4Normal;
                    // A corner on the patch's outer rows or columns takes the given corner normal.
                    // A corner on the side edges between rows averages the two corner normals of
                    // that side, and any corner inside the patch takes NormalTotal. With N = M = 1
                    // the four corners get exactly Normal1 to Normal4.
                    if (u > 0)
                    {
                        if (v > 0)
                        {
                            n1Normal = NormalTotal;
                        }
                        else
                        {
                            n1Normal = Vector3.Normalize((Normal1 + Normal4) / 2);
                        }

                        if (v + 1 < N)
                        {
                            n2Normal = NormalTotal;
                        }
                        else
                        {
                            n2Normal = Vector3.Normalize((Normal2 + Normal3) / 2);
                        }
                    }
                    else
                    {
                        if (v > 0)
                        {
                            n1Normal = NormalTotal;
                        }
                        else
                        {
                            n1Normal = Normal1;
                        }

                        if (v + 1 < N)
                        {
                            n2Normal = NormalTotal;
                        }
                        else
                        {
                            n2Normal = Normal2;
                        }
                    }

                    if (u + 1 < M)
                    {
                        if (v + 1 < N)
                        {
                            n3Normal = NormalTotal;
                        }
                        else
                        {
                            n3Normal = Vector3.Normalize((Normal2 + Normal3) / 2);
                        }

                        if (v > 0)
                        {
                            n4Normal = NormalTotal;
                        }
                        else
                        {
                            n4Normal = Vector3.Normalize((Normal1 + Normal4) / 2);
                        }
                    }
                    else
                    {
                        if (v + 1 < N)
                        {
                            n3Normal = NormalTotal;
                        }
                        else
                        {
                            n3Normal = Normal3;
                        }

                        if (v > 0)
                        {
                            n4Normal = NormalTotal;
                        }
                        else
                        {
                            n4Normal = Normal4;
                        }
                    }

                    // The quad is built through the plugin manager with the chosen corner normals
                    // and the four thickness arguments, unchanged for every cell.
                    Objects.Quad q = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, keyGroup, materialKey,
                        node0.Key, node1.Key, node2.Key, node3.Key, n1Normal, n2Normal, n3Normal, n4Normal, Thikness1, Thikness2, Thikness3, Thikness4);

                    if (SetGeometryQuad)
                    {
                        List<Node> nns = new List<Node>();
                        nns.Add(node0);
                        nns.Add(node1);
                        nns.Add(node2);
                        nns.Add(node3);
                        // A true result from SetGeometry triggers the warning dialog, queued
                        // through JobDialogs.Show with the parent key in the message.
                        if (q.SetGeometry(nns))
                        {
                            // in questo caso alcuni case dei quad potrebbero essere non planari
                            // devo quindi far apparire la finestra di avviso
                            JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of cross vault " + parentKey.ToString() + ".", UtilityLibrary.Software.NameHiStrA,
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                        }
                    }
                    // The quad's key is the next value after its four nodes, so lastKey ends on
                    // the last quad made.
                    tempSortedElements.Add(++lastKey, q);

                    // NodeKeys is indexed by grid position along the constrained edge, from 0 to N
                    // or M. The extra last slot is filled from the far corner of the final cell on
                    // that edge.
                    if (pconstr != null)
                    {
                        switch (face)
                        {
                            case FaceEnum.F2_A1_B1:
                                // F2 and F5 are rewritten on every row or column, so the last one
                                // (the edge u = M or v = N) determines the stored keys. F3 and F4
                                // take only the first row or column, the edge u = 0 or v = 0.
                                pconstr.NodeKeys[v] = node3.Key;
                                if (v == N - 1)
                                    pconstr.NodeKeys[N] = node2.Key;
                                break;
                            case FaceEnum.F3_A2_B2:
                                if (u > 0)
                                    break;
                                pconstr.NodeKeys[v] = node0.Key;
                                if (v == N - 1)
                                    pconstr.NodeKeys[N] = node1.Key;
                                break;
                            case FaceEnum.F4_A3_B3:
                                if (v > 0)
                                    break;
                                pconstr.NodeKeys[u] = node0.Key;
                                if (u == M - 1)
                                    pconstr.NodeKeys[M] = node3.Key;
                                break;
                            case FaceEnum.F5_A4_B4:
                                pconstr.NodeKeys[u] = node1.Key;
                                if (u == M - 1)
                                    pconstr.NodeKeys[M] = node2.Key;
                                break;
                        }
                    }
                }
            }
        }
        private static void AddQuadMeshForWall(ref SortedList<int, Element> tempSortedElements, ref int lastKey, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey,
            Vector3 n1, Vector3 n2, Vector3 n3, Vector3 n4, Vector3 Normal1, Vector3 Normal2, Vector3 Normal3, Vector3 Normal4,
            float ThicknessBottom, float ThicknessTop, float H, int n, int m,
            bool MeshInUdirection = true, bool MeshInVdirection = true, bool SetGeometryQuad = true, ReferenceSystem rs = null)
        {
            // Same grid subdivision as AddQuadMesh, but the caller gives the counts: n rows and m
            // columns. Every corner receives Normal1, and its thickness is interpolated along
            // local Y by GetThickness.
            Node node0, node1, node2, node3;

            Vector3[] ns = new Vector3[4];
            ns[0] = n1;
            ns[1] = n2;
            ns[2] = n3;
            ns[3] = n4;

            // As in AddQuadMesh, an off-plane fourth corner is only logged.
            Vector4 phi = Operations.GetPlane(ns[0], ns[1], ns[2]);
            if (!Operations.IsPointInPlane(phi, ns[3]))
            {
                EventLoggerAndDebug.Logger.Log("Error in VaultMesher>AddQuadMesh: il nodo 4 del quad non appartiene al piano passante per i nodi 1, 2 e 3", EventLoggerAndDebug.DebugLevel.Error);
            }

            Vector3 Nodex1 = default, Nodex2 = default, Nodex3 = default, Nodex4 = default;

            Vector3 NormalTotal = new Vector3(phi.X, phi.Y, phi.Z);

            if (rs != null)
            {
                Normal1 = rs.GetVector3RotatedToLocalReferenceSystem(Normal1);
                Normal2 = rs.GetVector3RotatedToLocalReferenceSystem(Normal2);
                Normal3 = rs.GetVector3RotatedToLocalReferenceSystem(Normal3);
                Normal4 = rs.GetVector3RotatedToLocalReferenceSystem(Normal4);
            }

            // q walks the n rows and v the m columns; GeneraQuad passes Mesh's N as n and M as m.
            for (int q = 0; q < n; q++)
            { //V
                for (int v = 0; v < m; v++)
                { // U
                    Operations.GetCoordinateFromIntrinsecSystem(v, m, q, n, ns, out Nodex1);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, m, q, n, ns, out Nodex2);
                    Operations.GetCoordinateFromIntrinsecSystem(v + 1, m, q + 1, n, ns, out Nodex3);
                    Operations.GetCoordinateFromIntrinsecSystem(v, m, q + 1, n, ns, out Nodex4);

                    node0 = new Node(++lastKey, Nodex1);
                    tempSortedElements.Add(node0.Key, node0);
                    node1 = new Node(++lastKey, Nodex2);
                    tempSortedElements.Add(node1.Key, node1);
                    node2 = new Node(++lastKey, Nodex3);
                    tempSortedElements.Add(node2.Key, node2);
                    node3 = new Node(++lastKey, Nodex4);
                    tempSortedElements.Add(node3.Key, node3);

                    // Thickness uses each node's local Y. GeneraQuad passes the same value as
                    // bottom and top, so all four corners get that value.
                    float thick1 = GetThickness(ThicknessBottom, ThicknessTop, H, node0.Point);
                    float thick2 = GetThickness(ThicknessBottom, ThicknessTop, H, node1.Point);
                    float thick3 = GetThickness(ThicknessBottom, ThicknessTop, H, node2.Point);
                    float thick4 = GetThickness(ThicknessBottom, ThicknessTop, H, node3.Point);

                    // All four corner normals are Normal1, so the wall quads are flat-shaded even
                    // when four different normals are passed.
                    Objects.Quad q1 = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, keyGroup, materialKey,
                        node0.Key, node1.Key, node2.Key, node3.Key, Normal1, Normal1, Normal1, Normal1, thick1, thick2, thick3, thick4);

                    if (SetGeometryQuad)
                    {
                        List<Node> nns = new List<Node>();
                        nns.Add(node0);
                        nns.Add(node1);
                        nns.Add(node2);
                        nns.Add(node3);
                        if (q1.SetGeometry(nns))
                        {
                            // in questo caso alcuni case dei quad potrebbero essere non planari
                            // devo quindi far apparire la finestra di avviso
                            JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of cross vault " + parentKey.ToString() + ".", UtilityLibrary.Software.NameHiStrA,
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning));
                        }
                    }
                    // The key is set explicitly after the nodes, keeping each node key below the
                    // key of its quad, which Mesh's key-ordered conversion relies on.
                    q1.Key = ++lastKey;
                    tempSortedElements.Add(q1.Key, q1);
                }
            }
        }

        /// <summary>
        /// Boolean che indica se il panel deve essere rigenerato con la triangolazione a preferenza. Questo algoritmo non è lo stesso del vasellame perché
        /// gli allineamenti devono considerare, oltre ai nodi già esistenti, anche eventuali nodi sui bordi delle finestre esistenti nel panel
        /// </summary>
        /// <param name="nodi"></param>
        /// <param name="verticali"></param>
        /// <param name="orizzontali"></param>
        /// <param name="NodiDaEscludereVerticalmente"></param>
        /// <param name="NodiDaEscludereOrizzontalmente"></param>
        /// <returns></returns>
        private static bool IsValidMesh(List<Node> nodi, List<tratto> verticali, List<tratto> orizzontali, ref List<Node> NodiDaEscludereVerticalmente, ref List<Node> NodiDaEscludereOrizzontalmente)
        {
            // Returns true, meaning the pass must be redone, when at least one node has more than
            // two vertical or more than two horizontal segments. The flagged nodes are accumulated
            // in the exclusion lists, which persist across passes in Mesh.
            bool resu = false;
            foreach (Node n in nodi)
            {
                // The Where query is evaluated again by each Count() and by the foreach, which is
                // harmless because the segment list does not change inside this method.
                var verticaliConnessi = verticali.Where(x => x.NodeI == n.Key || x.NodeJ == n.Key);
                if (verticaliConnessi.Count() > 2)
                {
                    // A node is added and logged only the first time it is flagged, but resu is
                    // set on every pass where the condition holds.
                    if (NodiDaEscludereVerticalmente.Contains(n) == false)
                    {
                        NodiDaEscludereVerticalmente.Add(n);
                        EventLoggerAndDebug.Logger.Log("Warn100 in AreaMesher>IsValidMesh: è necessario ripetere la generazione della mesh NodeKey=" +
                            n.Key.ToString() + ", Point=" + n.Point.ToString() + ", NumTrattiVerticali=" + verticaliConnessi.Count().ToString()
                            , EventLoggerAndDebug.DebugLevel.Error);
                        foreach (tratto t in verticaliConnessi)
                        {
                            // Looks nodes up by key as index, so this relies on the
                            // key-equals-position rule of the node list.
                            EventLoggerAndDebug.Logger.Log("Warn101 in AreaMesher>IsValidMesh: Tratto NodoI=" + nodi[t.NodeI].ToString() + ", NodoJ=" +
                                nodi[t.NodeJ].ToString() + ", IsLimit=" + t.IsLimit.ToString() + ", IsOpening=" + t.IsOpening.ToString()
                                , EventLoggerAndDebug.DebugLevel.Error);
                        }
                    }
                    resu = true;
                }

                var orizzontaliConnessi = orizzontali.Where(x => x.NodeI == n.Key || x.NodeJ == n.Key);
                if (orizzontaliConnessi.Count() > 2)
                {
                    if (NodiDaEscludereOrizzontalmente.Contains(n) == false)
                    {
                        NodiDaEscludereOrizzontalmente.Add(n);
                        EventLoggerAndDebug.Logger.Log("Warn200 in AreaMesher>IsValidMesh: è necessario ripetere la generazione della mesh NodeKey=" + 
                            n.Key.ToString() + ", Point=" + n.Point.ToString() + ", NumTrattiOrizzontali=" + orizzontaliConnessi.Count().ToString()
                            , EventLoggerAndDebug.DebugLevel.Error);
                        foreach (tratto t in orizzontaliConnessi)
                        {
                            EventLoggerAndDebug.Logger.Log("Warn201 in AreaMesher>IsValidMesh: Tratto NodoI=" + nodi[t.NodeI].ToString() + ", NodoJ=" +
                                nodi[t.NodeJ].ToString() + ", IsLimit=" + t.IsLimit.ToString() + ", IsOpening=" + t.IsOpening.ToString()
                                , EventLoggerAndDebug.DebugLevel.Error);
                        }
                    }
                    resu = true;
                }
            }
            return resu;
        }
        /// <summary>
        /// Aggiunge un Vertex alla lista per la maglia di approssimazione dell'elemento voltilico
        /// </summary>
        /// <param name="tempSortedElements"></param>
        /// <param name="lastKey"></param>
        /// <param name="keyGroup"></param>
        /// <param name="materialKey"></param>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <param name="n3"></param>
        /// <param name="Normal1"></param>
        /// <param name="Normal2"></param>
        /// <param name="Normal3"></param>
        /// <param name="Thickness1"></param>
        /// <param name="Thickness2"></param>
        /// <param name="Thickness3"></param>
        private static void AddVertex(ref SortedList<int, Element> tempSortedElements, ref int lastKey, int ParentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey,
            Vector3 n1, Vector3 n2, Vector3 n3,
            Vector3 Normal1, Vector3 Normal2, Vector3 Normal3,
            float Thickness1, float Thickness2, float Thickness3)
        {
            // Creates three new nodes and one Vertex with consecutive keys after lastKey, the
            // Vertex last, so lastKey ends on the Vertex key.
            Node node0, node1, node2;

            node0 = new Node(++lastKey, n1);
            tempSortedElements.Add(node0.Key, node0);
            node1 = new Node(++lastKey, n2);
            tempSortedElements.Add(node1.Key, node1);
            node2 = new Node(++lastKey, n3);
            tempSortedElements.Add(node2.Key, node2);

            var ve = new Objects.Vertex();
            ve.NodeKey1 = node0.Key;
            ve.NodeKey2 = node1.Key;
            ve.NodeKey3 = node2.Key;

            // Builds the element frame: X along n1→n2, Z (vv2) as X cross the direction to n3, and
            // Y rebuilt as Z cross X. The Set call passes them in X, Y, Z order as vv1, vv3, vv2.
            Vector3 p0 = n1;
            Vector3 vv1 = n2 - n1;
            Vector3 vv3 = n3 - n1;
            vv1.Normalize();
            vv3.Normalize();
            Vector3 vv2 = Vector3.Cross(vv1, vv3);
            vv2.Normalize();
            vv3 = Vector3.Cross(vv2, vv1);
            vv3.Normalize();

            ve.ReferenceSystem.Set(vv1, vv3, vv2, p0);

            // All three corners use the given thicknesses as passed. Mesh later overwrites them
            // with b.GetQuadThickness.
            ve.Thickness = new float[] { Thickness1, Thickness2, Thickness3 }; // 2D logic

            //updato le normali a seconda del verso (positivo o negativo) del versore che esce dalla terna locale
            float add = 1;
            // Compares the element normal with the position vector of n1 and flips it when the dot
            // product is negative. For example, with n1 = (0, 0, -2) and normal (0, 0, 1) the dot
            // product is -2, so every corner normal becomes (0, 0, -1).
            if (Vector3.Dot(vv2, n1) < 0.0f)
            {
                add = -1;
            }
            ve.Normal = new Vector3[] { add * vv2, add * vv2, add * vv2 };
            ve.SetNormalUser();
            ve.ParentKey = 0;
            ve.ParentTypeElement = ElementTypeEnum.None;
            ve.MaterialKey = materialKey;
            ve.LayerKey = keyGroup;
            ve.Key = ++lastKey;
            tempSortedElements.Add(ve.Key, ve);
        }

        // genera i quad a partire dai nodi e dai tratti effettivi
        private static void GeneraQuad(Vector4 Phi, float H, int N, int M, ReferenceSystem ReferenceSystemAlignment,
            ref List<Node> nodi, ref List<tratto> verticali, ref List<tratto> orizzontali, ref SortedList<int, Element> TempSortedElements,
            int ParentKey, ElementTypeEnum ParentTypeElem, float Thickness, int MaterialKey)
        {
            // In the local frame the wall lies in XY, so +Z is both the quad normal and the
            // direction along which cell corners are dropped onto Phi.
            Vector3 Normal = Vector3.UnitZ;
            int[] kn = new int[4];

            // per ogni nodo
            foreach (Node n in nodi)
            {
                kn[0] = n.Key;
                int NumAperture = 0;
                // nodo a destra: allineato al nodo n e a destra di offset
                Node nr = FindNode(nodi, orizzontali, n, LocationEnum.right, out bool IsOpening);
                if (nr != null)
                {
                    if (IsOpening)
                        NumAperture++;

                    kn[1] = nr.Key;
                    // nodo in alto: allineato al nodo nr e in alto di offset
                    Node nt = FindNode(nodi, verticali, nr, LocationEnum.top, out IsOpening);
                    if (nt != null)
                    {
                        if (IsOpening)
                            NumAperture++;
                        kn[2] = nt.Key;
                        // nodo a sinistra: allineato al nodo nt e a sinistra di offset
                        Node nl = FindNode(nodi, orizzontali, nt, LocationEnum.left, out IsOpening);
                        if (nl != null)
                        {
                            if (IsOpening)
                                NumAperture++;
                            kn[3] = nl.Key;
                            // nodo in basso: allineato al nodo nl e in basso di offset
                            Node nb = FindNode(nodi, verticali, nl, LocationEnum.bottom, out IsOpening);
                            if (nb != null)
                            {
                                if (IsOpening)
                                    NumAperture++;
                                // A cell whose four sides are all opening segments is not meshed;
                                // a closed loop with one to three opening sides still is.
                                if (n.Key == nb.Key && NumAperture < 4)
                                {
                                    Vector3 p = nb.Point - nr.Point;
                                    // The cell is skipped only when all four sides, bottom, top,
                                    // right and left, are shorter than the tolerance. One or two
                                    // collapsed sides still produce a quad.
                                    if (p.Length() < _tollerance)
                                    {
                                        p = nt.Point - nl.Point;
                                        if (p.Length() < _tollerance)
                                        {
                                            p = nr.Point - nt.Point;
                                            if (p.Length() < _tollerance)
                                            {
                                                p = nb.Point - nl.Point;
                                                if (p.Length() < _tollerance)
                                                {
                                                    continue;   //Creo un vertice non un quad!
                                                }
                                            }
                                        }
                                    }
                                    // calcolo le z sul piano della parete dei quattro nodi dei quad
                                    Vector3 pr = new Vector3();
                                    Vector3 pb = new Vector3();
                                    Vector3 pt = new Vector3();
                                    Vector3 pl = new Vector3();

                                    // Each corner is dropped along +Z onto Phi. Corners go in
                                    // counterclockwise order: start node, right neighbour,
                                    // top-right neighbour, top-left neighbour.
                                    Operations.FindIntersectionRayAndPlane(Phi, new Microsoft.Xna.Framework.Ray(nb.Point, Normal), out pr);
                                    Operations.FindIntersectionRayAndPlane(Phi, new Microsoft.Xna.Framework.Ray(nr.Point, Normal), out pb);
                                    Operations.FindIntersectionRayAndPlane(Phi, new Microsoft.Xna.Framework.Ray(nt.Point, Normal), out pt);
                                    Operations.FindIntersectionRayAndPlane(Phi, new Microsoft.Xna.Framework.Ray(nl.Point, Normal), out pl);

                                    // Keys continue from the current element count, which matches
                                    // the last used key because temporary keys are consecutive
                                    // from 1.
                                    int lk = TempSortedElements.Count;
                                    AddQuadMeshForWall(ref TempSortedElements, ref lk, ParentKey, ParentTypeElem, 1, MaterialKey,
                                        pr, pb, pt, pl, Normal, Normal, Normal, Normal, Thickness, Thickness, H, N, M, true, true, false);
                                }
                            }
                        }
                    }
                }
            }
        }
        private static float GetThickness(float ThicknessBottom, float ThicknessTop, float H, Vector3 p0)
        {
            // Linear along local Y: ThicknessBottom at Y = 0 and ThicknessTop at Y = H. For
            // example, bottom 0.5, top 0.3, H 3 and Y 1.5 give 0.5 − (0.2 / 3)·1.5 = 0.4.
            return ThicknessBottom - ((ThicknessBottom - ThicknessTop) / H) * p0.Y;
        }
        private static Node FindNode(List<Node> nodi, List<tratto> Tratti, Node n, LocationEnum location, out bool IsOpening)
        {
            IsOpening = false;
            Node resu;
            // Segments are taken in list order, and the first one whose far end lies in the
            // requested direction wins. If a node has two segments going right, the earlier one in
            // the list decides.
            var effettivi = Tratti.Where(x => (x.NodeI == n.Key || x.NodeJ == n.Key));
            if (effettivi.Count() == 0)
                return null; // se non trovo alcun tratto effettivo che passa da questo nodo
            // troviamo il nodo a destra: quello con mirino X maggiore (!!ATTENZIONE!!: qui devo cercare il nodo che non si chiama n e che appartiene al tratto che 
            // lo connette a "n")
            foreach (tratto t in effettivi)
            {
                // The far end is whichever key of the segment is not n's own key, looked up by
                // index in nodi.
                resu = null;
                if (t.NodeI == n.Key)
                {
                    resu = nodi[t.NodeJ];
                }
                else
                {
                    resu = nodi[t.NodeI];
                }
                if (resu == null)
                {
                    return null; // se non trovo il nodo allora significa che la triangolazione è sbagliata
                }
                // scorro i tratti a destra
                switch (location)
                {
                    case LocationEnum.right:
                        if (resu.X > n.X)
                        {
                            // IsOpening reports the flag of the segment actually followed, which
                            // GeneraQuad counts to detect cells bounded entirely by openings.
                            IsOpening = t.IsOpening;
                            return resu;
                        }
                        break;
                    case LocationEnum.left:
                        if (resu.X < n.X)
                        {
                            IsOpening = t.IsOpening;
                            return resu;
                        }
                        break;
                    case LocationEnum.top:
                        if (resu.Y > n.Y)
                        {
                            IsOpening = t.IsOpening;
                            return resu; ;
                        }
                        break;
                    case LocationEnum.bottom:
                        if (resu.Y < n.Y)
                        {
                            IsOpening = t.IsOpening;
                            return resu;
                        }
                        break;
                }
            }
            return null;
        }
        /// <summary>
        /// questa subroutine cerca le intersezioni tra i tratti orizzontali e i tratti verticali. Per ogni nodo non accoppiato si verifica se il suo
        /// proiettato cade all'interno di un tratto parallelo (in tal caso il nodo va forzato e si restituisce false) e si raccolgono le intersezioni
        /// con i tratti ortogonali.
        /// </summary>
        /// <param name="nodiGP">nodi del contorno della parete</param>
        private static bool CheckIntersection(Vector3[] nodiGP, bool IsVert, ref List<tratto> TrattiOrtogonali,
            ref List<tratto> TrattiParalleli, ref List<Node> NodiNonAccoppiati, ref List<Node> nodi, out List<Node> NodiDaForzareLaPreferenza)
        {
            // For each unpaired node it first tests the parallel segments. The first segment whose
            // line, taken at the node's level, gives a point for which AlignNodes returns 1 puts
            // that node in the forcing list and returns false at once, so later nodes are not
            // examined. Otherwise it collects crossings with orthogonal segments for that node,
            // then moves to the next node.
            NodiDaForzareLaPreferenza = new List<Node>();
            List<Intersection> intersections = new List<Intersection>();

            foreach (Node n in NodiNonAccoppiati)
            {
                intersections.Clear();
                intersections = new List<Intersection>();
                Vector3 pc = n.Point;
                foreach (tratto t in TrattiParalleli)
                {
                    var n1 = nodi[t.NodeI];
                    var n2 = nodi[t.NodeJ];
                    Vector3 p1 = n1.Point;
                    Vector3 p2 = n2.Point;
                    Vector3 pp = new Vector3();
                    // Evaluates the segment's line at the node's Y. For example, p1 = (0, 0), p2 =
                    // (2, 4) and node Y = 1 give m = 0.5 and pp = (0.5, 1). A segment with equal
                    // end Y is skipped, which avoids dividing by zero.
                    if (IsVert)
                    {
                        if ((p2.Y - p1.Y) != 0)
                        {
                            float q = p1.X;
                            float m = ((p2.X - p1.X) / (p2.Y - p1.Y));
                            pp.X = m * (pc.Y - p1.Y) + q;
                            pp.Y = pc.Y;
                            // il proiettato deinve essere interno al Tratto (p1-p2), ho quindi un tratto m - pp ortogonale all'originale
                            if (Operations.AlignNodes(pp, p1, p2) == 1)
                            {
                                NodiDaForzareLaPreferenza.Add(n);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Mirror case: the line is evaluated at the node's X, and a segment with
                        // equal end X is skipped.
                        if ((p2.X - p1.X) != 0)
                        {
                            float q = p1.Y;
                            float m = ((p2.Y - p1.Y) / (p2.X - p1.X));
                            pp.X = pc.X;
                            pp.Y = m * (pc.X - p1.X) + q;
                            // il proiettato deinve essere interno al Tratto (p1-p2), ho quindi un tratto m - pp ortogonale all'originale
                            if (Operations.AlignNodes(pp, p1, p2) == 1)
                            {
                                NodiDaForzareLaPreferenza.Add(n);
                                return false;
                            }
                        }
                    }
                }

                // cerco ora l'intersezione con il tratto ortogonale
                foreach (tratto t in TrattiOrtogonali)
                {
                    // Segments that already end at the node are ignored, since the node cannot
                    // cross a segment it belongs to.
                    if (t.NodeI != n.Key && t.NodeJ != n.Key)
                    {
                        Node n1 = nodi[t.NodeI];
                        Node n2 = nodi[t.NodeJ];
                        Vector3 p1 = n1.Point;
                        Vector3 p2 = n2.Point;
                        Vector3 pp = new Vector3();
                        if (IsVert)
                        {
                            // caso attacco esclusivo alla base!! 
                            if (Operations.AlignNodes(pc, nodiGP[0], nodiGP[1]) == 0 && Operations.AlignNodes(pc, nodiGP[2], nodiGP[3]) == 0)
                            {
                                if ((p2.Y - p1.Y) != 0)
                                {
                                    float q = p1.X;
                                    float m = ((p2.X - p1.X) / (p2.Y - p1.Y));
                                    pp.X = m * (pc.Y - p1.Y) + q;
                                    pp.Y = pc.Y;
                                    if (Operations.AlignNodes(pp, p1, p2) > 0) // qui basta controllare o pp allineato pp
                                    {
                                        // Distance is hit X minus node X, so a hit to the right of
                                        // the node is positive and one to the left negative.
                                        Intersection i = new Intersection(t, pp, pp.X - pc.X);
                                        intersections.Add(i);
                                    }
                                }
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("AreaMesher>CheckIntersection>Warn101: non è possibile generare il tratto orizzontale" +
                                    " perché il nodo{" + n.ToString() + "} è allineato ad un bordo orizzontale della parete!", EventLoggerAndDebug.DebugLevel.Warning);
                            }
                        }
                        else
                        {
                            // In the vertical case the border sides tested are 1–2 and 0–3, with
                            // the crossing found by evaluating the line at the node's X.
                            if (Operations.AlignNodes(pc, nodiGP[1], nodiGP[2]) == 0 && Operations.AlignNodes(pc, nodiGP[0], nodiGP[3]) == 0)
                            {
                                if ((p2.X - p1.X) != 0)
                                {
                                    float q = p1.Y;
                                    float m = ((p2.Y - p1.Y) / (p2.X - p1.X));
                                    pp.X = pc.X;
                                    pp.Y = m * (pc.X - p1.X) + q;
                                    if (Operations.AlignNodes(pp, p1, p2) > 0)
                                    {
                                        Intersection i = new Intersection(t, pp, pp.Y - pc.Y);
                                        intersections.Add(i);
                                    }
                                }
                            }
                            else
                            {
                                EventLoggerAndDebug.Logger.Log("AreaMesher>CheckIntersection>Warn102: non è possibile generare il tratto verticale" +
                                    " perché il nodo{" + n.ToString() + "} è allineato ad un bordo verticale della parete!", EventLoggerAndDebug.DebugLevel.Warning);
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <param name="p">punto di cui fare la verifica</param>
        private static bool CheckIfPointIsNotInContourWall(Vector3[] nodiGP, Vector3 p, bool IsVert)
        {
            // caso attacco esclusivo alla base!! 
            bool resu = false;
            // Returns true only when AlignNodes gives 0 for p against both opposite sides of the
            // chosen pair: 1–2 and 0–3 when IsVert, 0–1 and 2–3 otherwise.
            if (IsVert)
            {
                resu = Operations.AlignNodes(p, nodiGP[1], nodiGP[2]) == 0 && Operations.AlignNodes(p, nodiGP[0], nodiGP[3]) == 0;
            }
            else
            {
                resu = Operations.AlignNodes(p, nodiGP[0], nodiGP[1]) == 0 && Operations.AlignNodes(p, nodiGP[2], nodiGP[3]) == 0;
            }
            return resu;
        }
        private static void CheckIntersectionUtility(Objects.GeometryPanel GP, int IdOperation, ref int NodeLastKey, ref List<Node> nodi, ref Node FirstNode, 
            ref List<tratto> TrattiParalleli, ref List<tratto> TrattiOrtogonali, ref List<Intersection> intersections, Intersection i, ref bool continua)
        {
            // Resolves the node at crossing i. If the point matches either end of the crossed
            // segment, that end node is reused; otherwise a new node is made with the next key. It
            // then links FirstNode to that node with a parallel segment, unless they coincide or
            // the pair already exists.
            Node newNode;
            bool NewNodeIsCreated = false;
            bool NewSegmentIsCreated = false;
            tratto t = null;
            Vector3 difference = nodi[i.Tratto.NodeI].Point - i.Point;
            float distance;
            if (difference.Length() < _tollerance)
            {
                // è il nodo i.Tratto.NodeI, lo scelgo anche come nuovo first nodo
                newNode = nodi[i.Tratto.NodeI];

                distance = (FirstNode.Point - newNode.Point).Length();
                if (distance > _tollerance)
                {
                    t = new tratto(FirstNode.Key, newNode.Key, 0);
                    // A segment counts as a duplicate when it joins the same two keys in either
                    // direction. Duplicates are logged and not added.
                    var effettivi = TrattiParalleli.Where(x => ((x.NodeI == t.NodeI && x.NodeJ == t.NodeJ) || (x.NodeI == t.NodeJ && x.NodeJ == t.NodeI)));
                    NewSegmentIsCreated = (effettivi.Count() == 0);
                    foreach (tratto T in effettivi)
                    {
                        EventLoggerAndDebug.Logger.Log("AreaMesher>CheckIntersectionUtility>Warn101: IdOperation=" + IdOperation.ToString() +
                            ",  è stato trovato un tratto {" + T.ToString() + "} che ha i medesimi nodi del tratto {" + t.ToString() + "}. Quest'ultimo non verrà aggiunto alla lista dei tratti."
                            , EventLoggerAndDebug.DebugLevel.Warning);
                    }
                }
                else
                {
                    // The crossing coincides with FirstNode, so no segment is made and FirstNode
                    // stays put.
                    newNode = FirstNode;
                    string msgErrore = "AreaMesher>CheckIntersectionUtility>Warn102: IdOperation=" + IdOperation.ToString() +
                        ", impossibile aggiungere il nodo di coordinate {" + i.Point.ToString() + "} alla lista dei nodi poichè coincidente" +
                        " con il nodo {" + FirstNode.ToString() + "}";

                    EventLoggerAndDebug.Logger.Log(msgErrore, EventLoggerAndDebug.DebugLevel.Warning);
                }
            }
            else
            {
                difference = nodi[i.Tratto.NodeJ].Point - i.Point;
                if (difference.Length() < _tollerance)
                {
                    // è il nodo i.Tratto.NodeJ, lo scelgo anche come nuovo first nodo
                    newNode = nodi[i.Tratto.NodeJ];

                    distance = (FirstNode.Point - newNode.Point).Length();
                    if (distance > _tollerance)
                    {
                        t = new tratto(FirstNode.Key, newNode.Key, 0);
                        var effettivi = TrattiParalleli.Where(x => ((x.NodeI == t.NodeI && x.NodeJ == t.NodeJ) || (x.NodeI == t.NodeJ && x.NodeJ == t.NodeI)));
                        NewSegmentIsCreated = (effettivi.Count() == 0);
                        foreach (tratto T in effettivi)
                        {
                            EventLoggerAndDebug.Logger.Log("AreaMesher>CheckIntersectionUtility>Warn101: IdOperation=" + IdOperation.ToString() +
                                ",  è stato trovato un tratto {" + T.ToString() + "} che ha i medesimi nodi del tratto {" + t.ToString() + "}. Quest'ultimo non verrà aggiunto alla lista dei tratti."
                                , EventLoggerAndDebug.DebugLevel.Warning);
                        }
                    }
                    else
                    {
                        newNode = FirstNode;
                        string msgErrore = "AreaMesher>CheckIntersectionUtility>Warn102: IdOperation=" + IdOperation.ToString() +
                            ", impossibile aggiungere il nodo di coordinate {" + i.Point.ToString() + "} alla lista dei nodi poichè coincidente" +
                            " con il nodo {" + FirstNode.ToString() + "}";

                        EventLoggerAndDebug.Logger.Log(msgErrore,
                            EventLoggerAndDebug.DebugLevel.Warning);
                    }
                }
                else
                {
                    // creo un nuovo nodo
                    difference = FirstNode.Point - i.Point;
                    distance = difference.Length();
                    if (distance > _tollerance)
                    {
                        // A new node takes ++NodeLastKey as its key and is appended to nodi. The
                        // key stays equal to its position only while NodeLastKey tracks the last
                        // index of nodi.
                        newNode = new Node(++NodeLastKey, i.Point);
                        nodi.Add(newNode);
                        t = new tratto(FirstNode.Key, newNode.Key, 0);
                        NewSegmentIsCreated = true;
                    }
                    else
                    {
                        newNode = FirstNode;                        
                        string msgErrore = "AreaMesher>CheckIntersectionUtility>Warn104: IdOperation=" + IdOperation.ToString() + 
                            ", impossibile aggiungere il nodo di coordinate {" + i.Point.ToString() + "} alla lista dei nodi poichè coincidente" +
                            " con il nodo {" + FirstNode.ToString() + "}";

                        EventLoggerAndDebug.Logger.Log(msgErrore,
                            EventLoggerAndDebug.DebugLevel.Warning);
                    }
                    // Set even when the crossing coincided with FirstNode. In that case the
                    // crossed segment is split at FirstNode's key.
                    NewNodeIsCreated = true;
                }
            }

            if (NewSegmentIsCreated)
            {
                if (distance > _tollerance)
                {
                    // aggiungo il segmento se la distanza tra first e New è > di una tolleranza
                    AddTratto(ref TrattiParalleli, t);
                }
            }
            if (NewNodeIsCreated)
            {
                // Only crossings strictly inside a segment split it; a crossing at an end reuses
                // that end node and leaves the segment whole.
                SpezzaTratto(ref TrattiOrtogonali, i.Tratto, newNode.Key);
            }

            // Consumes the crossing and advances FirstNode, so the next call continues from the
            // node just reached.
            intersections.Remove(i);
            FirstNode = newNode; // qui binso la ricerca del new first node perchè potrebbe aver cambiato valore

            // Stops the caller's walk on reaching the panel border or a node with any opening
            // attached.
            if (i.Tratto.IsLimit || newNode.OpeningConnected.Count() > 0)
            {
                // finisco questo ciclo poichè sono su un bordo dell'intero panel
                // oppure sono arrivato in un nodo collegato ad un'apertura
                continua = false;
            }
        }
        /// <summary>
        /// Aggiunge un tratto alla lista dei tratti
        /// </summary>
        /// <param name="TrattiParalleli"></param>
        /// <param name="tr"></param>
        private static void AddTratto(ref List<tratto> TrattiParalleli, tratto tr)
        {
            // Appends without checking for an existing segment with the same keys.
            // CheckIntersectionUtility runs that check itself before calling.
            TrattiParalleli.Add(tr);
        }
        /// <summary>
        /// Crea due tratti dal tratto TrattoDaSpezzare inserendo il nodo NodeKey. I due tratti ereditano le proprietà IsLimit e IsOpening
        /// del tratto originale
        /// </summary>
        /// <param name="Tratti"></param>
        /// <param name="TrattoDaSpezzare"></param>
        /// <param name="NodeKey"></param>
        private static void SpezzaTratto(ref List<tratto> Tratti, tratto TrattoDaSpezzare, int NodeKey)
        {
            // List.Remove matches by reference, because tratto does not override Equals. For
            // example, splitting segment 3→7 at node 12 gives 3→12 and 12→7, both with Gamma 0 and
            // the original IsLimit and IsOpening flags.
            Tratti.Remove(TrattoDaSpezzare);
            AddTratto(ref Tratti, new tratto(TrattoDaSpezzare.NodeI, NodeKey,
                0, TrattoDaSpezzare.IsLimit, TrattoDaSpezzare.IsOpening));
            AddTratto(ref Tratti, new tratto(NodeKey, TrattoDaSpezzare.NodeJ,
                0, TrattoDaSpezzare.IsLimit, TrattoDaSpezzare.IsOpening));
        }
        private static bool CheckIfOpeningsAreIntersectedByThisSegment(ref IEnumerable<Opening> openings, GeometryPanel GP, Objects.Node node1, Objects.Node node2, bool IsVert, List<Node> NodiDaEscludere,
            out float Gamma)
        {
            // Returns true when the candidate from node1 to node2 is acceptable: neither end is
            // excluded, its lean is within _pendenzaMax, and it crosses no side of any opening.
            // Gamma is set before the slope tests, so a slope-rejected candidate still carries its
            // Gamma.
            Gamma = 0;
            if (NodiDaEscludere.Contains(node1) || NodiDaEscludere.Contains(node2))
            {
                return false;
            }
            Vector3 p3 = new Vector3();
            Vector3 p31, p32;
            Vector3 p0 = node1.Point;
            Vector3 p1 = node2.Point;
            Vector3 p = p1 - p0;

            if (IsVert)
            {
                // For a vertical candidate the offset is |ΔX|. With _a = 0.5 and p = (0.3, 4),
                // length ≈ 4.011, so Gamma ≈ 0.5·4.011 + 0.5·0.3 ≈ 2.156.
                Gamma = _a * p.Length() + (1 - _a) * Math.Abs(p.X);
                // 0 verticale perfetto 90 orizzontale perfetto
                if (p.Y != 0.0f)
                {
                    // atan(|ΔX / ΔY|) is the lean from vertical in radians. With p = (0.3, 4) it
                    // is about 4.3°, which passes a _pendenzaMax of 10°.
                    if (Math.Atan(Math.Abs(p.X / p.Y)) > _pendenzaMax * (MathHelper.Pi / 180.0f))
                    {
                        return false;
                    }
                }
                else
                {
                    // With ΔY = 0, any horizontal extent makes the candidate fully horizontal, so
                    // it is rejected. A zero-length candidate passes the slope test.
                    if (p.X != 0.0f)
                    {
                        return false;
                    }
                }
            }
            else
            {
                Gamma = _a * p.Length() + (1 - _a) * Math.Abs(p.Y);
                // 0 orizzontale perfetto 90 verticale perfetto
                if (p.X != 0.0f)
                {
                    if (Math.Atan(Math.Abs(p.Y / p.X)) > _pendenzaMax * (MathHelper.Pi / 180.0f))
                    {
                        return false;
                    }
                }
                else
                {
                    if (p.Y != 0.0f)
                    {
                        return false;
                    }
                }
            }

            // Each opening is the rectangle from Alfa1 to Alfa2 in X and from Zbottom to Ztop in
            // Y, at Z = 0. Its four sides are tested in turn, and the first crossing rejects the
            // candidate.
            foreach (Opening o in openings)
            {
                p31 = new Vector3(o.Alfa1, o.Zbottom, 0);
                p32 = new Vector3(o.Alfa2, o.Zbottom, 0);
                if (Operations.FindIntersectionTwoLines(p0, p1, p31, p32, out p3))
                {
                    return false;
                }

                p31 = new Vector3(o.Alfa2, o.Zbottom, 0);
                p32 = new Vector3(o.Alfa2, o.Ztop, 0);

                if (Operations.FindIntersectionTwoLines(p0, p1, p31, p32, out p3))
                {
                    return false;
                }

                p31 = new Vector3(o.Alfa2, o.Ztop, 0);
                p32 = new Vector3(o.Alfa1, o.Ztop, 0);

                if (Operations.FindIntersectionTwoLines(p0, p1, p31, p32, out p3))
                {
                    return false;
                }

                p31 = new Vector3(o.Alfa1, o.Ztop, 0);
                p32 = new Vector3(o.Alfa1, o.Zbottom, 0);
                if (Operations.FindIntersectionTwoLines(p0, p1, p31, p32, out p3))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Restituisce false se i tratti effettivi, verticali o orizzontali, intersecano il tratto appena proposto
        /// </summary>
        /// <param name="nodi"></param>
        /// <param name="effettivi"></param>
        /// <param name="NodeKey1"></param>
        /// <param name="NodeKey2"></param>
        /// <param name="pOut"></param>
        /// <param name="TrattoDaSpezzare"></param>
        /// <returns></returns>
        private static bool CheckIfTrattiAreIntersectedByThisTratto(List<Node> nodi, ref List<tratto> effettivi,
            int NodeKey1, int NodeKey2, out Vector3 pOut, out tratto TrattoDaSpezzare)
        {
            // Returns false together with the crossing point and the crossed segment on the first
            // segment in effettivi that crosses the candidate. It returns true when none does, and
            // then TrattoDaSpezzare stays null.
            pOut = new Vector3();
            TrattoDaSpezzare = null;
            Vector3 Nodeo0, Nodeo1;
            Vector3 p0 = nodi[NodeKey1].Point;
            Vector3 p1 = nodi[NodeKey2].Point;
            foreach (tratto t in effettivi)
            {
                Nodeo0 = nodi[t.NodeI].Point;
                Nodeo1 = nodi[t.NodeJ].Point;
                if (Operations.FindIntersectionTwoLines(p0, p1, Nodeo0, Nodeo1, out pOut))
                {
                    TrattoDaSpezzare = t;
                    return false;
                }
            }
            return true;
        }
        private static void TryAddNodoOfOpening(Vector3 p, ref List<Node> nodi, ref Opening opening, int indNodeKey, ref int NodeLastKey)
        {
            // Reuses the first node within tolerance of p, if any. Otherwise it appends a new node
            // with key ++NodeLastKey. In both cases the key is stored in the opening's NodeKeys
            // slot indNodeKey.
            var vv = nodi.Where(x => (x.Point - p).Length() < _tollerance);
            if (vv.Count() == 0)
            {
                opening.NodeKeys[indNodeKey] = ++NodeLastKey;
                Node n = new Node(NodeLastKey, p);
                nodi.Add(n);
                return;
            }
            opening.NodeKeys[indNodeKey] = vv.First().Key;
        }
        private static void GeneraAllineamenti(Vector3[] nodiGP, List<Node> nodiDaEscludereVerticalmente, List<Node> nodiDaEscludereOrizzontalmente,
            out List<tratto> verticaliPotenziali, out List<tratto> orizzontaliPotenziali, out List<Node> nodi)
        {
            // Each out parameter is assigned a new list, so the inner loop of Mesh never carries
            // nodes or candidates over from a previous repeat.
            verticaliPotenziali = new List<tratto>();
            orizzontaliPotenziali = new List<tratto>();
            nodi = new List<Node>();
        }
        private static void SetAllineamentiBordoFinestre(Vector3[] nodiGP, List<Node> nodi, ref List<tratto> verticali, ref List<tratto> orizzontali)
        {
        }
        private static void GeneraAllineamentiBordoFinestre(Vector3[] nodiGP, ref List<Node> nodi, ref List<tratto> verticali, ref List<tratto> orizzontali)
        {
            // Keys continue from the last index of nodi, keeping each key equal to its position.
            // With 5 nodes already present, the corners get keys 5, 6, 7 and 8.
            int ultimo = nodi.Count - 1;
            int[] ki = new int[4];
            for (int j = 0; j < 4; j++)
            {
                nodi.Add(new Node(++ultimo, nodiGP[j]));
                ki[j] = ultimo;
            }
            // Sides 0–1 and 2–3 become horizontal limits and sides 1–2 and 3–0 vertical limits,
            // all with IsLimit set and IsOpening clear.
            AddTratto(ref orizzontali, new tratto(ki[0], ki[1], 0, true, false));
            AddTratto(ref orizzontali, new tratto(ki[2], ki[3], 0, true, false));
            AddTratto(ref verticali, new tratto(ki[1], ki[2], 0, true, false));
            AddTratto(ref verticali, new tratto(ki[3], ki[0], 0, true, false));
        }
        private static void AddTrattoOpening(List<Node> nodi, Opening op1, Vector3[] nodiGP, GeometryPanel GP, int i1, int i2, ref List<tratto> tratti)
        {
            // provo a definire gli opening per tutti, sia allineati che non
            if (Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodiGP[i1], nodiGP[i2]) == 0 &&
                                Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodiGP[i1], nodiGP[i2]) == 0)
            {
                // AlignNodes returned 0 for both opening nodes against panel side i1–i2, so the
                // opening side is added as its own segment marked both limit and opening.
                AddTratto(ref tratti, new tratto(op1.NodeKeys[i1], op1.NodeKeys[i2], 0, true, true));
            }
            else
            {
                //il tratto è su un LimitPanel devi trovarlo e definirlo come op!
                EventLoggerAndDebug.Logger.Log("AreaMesher>AddTrattoOpening: I nodi {" + nodi[op1.NodeKeys[i1]].ToString() + "} e {" + nodi[op1.NodeKeys[i1]].ToString() +
                    "} della opening {Key=" + op1.Key.ToString() + "} sono allineati a quelli della parete {"+ GP.ToString() + "}. Cerca il tratto"
                    , EventLoggerAndDebug.DebugLevel.Debug);
                // Otherwise every existing segment for which AlignNodes returns more than 0 with
                // both opening nodes is marked as an opening; the segment itself is not split.
                var va = tratti.Where(x => Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0 &&
                                Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0);
                // metodo semplice: il segmento di apertura deve essere interno al tratto che contiene
                if (va.Count() == 0)
                {
                    EventLoggerAndDebug.Logger.Log("AreaMesher>AddTrattoOpening: non è stato individuato alcun tratto}"
                    , EventLoggerAndDebug.DebugLevel.Debug);
                }
                foreach (tratto tra in va)
                {
                    tra.IsOpening = true;
                }
            }
        }
        private static void SetTrattoOpening(List<Node> nodi, Opening op1, Vector3[] nodiGP, GeometryPanel gp, int i1, int i2, ref List<tratto> tratti)
        {
            // provo a definire gli opening per tutti, sia allineati che non
            if (Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodiGP[i1], nodiGP[i2]) > 0 &&
                                Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodiGP[i1], nodiGP[i2]) > 0)
            {
                // Only the existing-segment case of AddTrattoOpening: a new segment is never added
                // here, and finding no segment is logged as an error instead of a debug message.
                EventLoggerAndDebug.Logger.Log("AreaMesher>SetTrattoOpening: I nodi {" + nodi[op1.NodeKeys[i1]].ToString() + "} e {" + nodi[op1.NodeKeys[i1]].ToString() +
                    "} della opening {Key=" + op1.Key.ToString() + "} sono allineati a quelli della parete {" + gp.ToString() + "}. Cerca il tratto"
                    , EventLoggerAndDebug.DebugLevel.Debug);
                var va = tratti.Where(x => Operations.AlignNodes(nodi[op1.NodeKeys[i1]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0 &&
                                Operations.AlignNodes(nodi[op1.NodeKeys[i2]].Point, nodi[x.NodeI].Point, nodi[x.NodeJ].Point) > 0);
                // metodo semplice: il segmento di apertura deve essere interno al tratto che contiene

                if (va.Count() == 0)
                {
                    EventLoggerAndDebug.Logger.Log("AreaMesher>SetTrattoOpening: non è stato individuato alcun tratto}"
                    , EventLoggerAndDebug.DebugLevel.Error);
                }
                foreach (tratto tra in va)
                {
                    tra.IsOpening = true;
                }

            }
        }
        private static void ForzaPreferenze(bool IsVert, ref List<tratto> Potenziali, List<Node> nodiNonAccoppiati)
        {
            // Setting Gamma to 0 makes these candidates sort first in PreferenceAlgorithm whenever
            // the other Gammas are positive.
            if (nodiNonAccoppiati.Count > 0)
            {
                foreach (Node NodiDaForzarePreferenza in nodiNonAccoppiati)
                {
                    // The Select callback runs only because ToList materializes it; without ToList
                    // no Gamma would change. Matching is on NodeJ only, so candidates that start
                    // at the forced node are left as they are.
                    var vva = Potenziali.Where(x => x.NodeJ == NodiDaForzarePreferenza.Key)
                        .Select(x => { x.Gamma = 0; return x; }).ToList();
                }
            }
        }
        private static bool PreferenceAlgorithm(bool IsVert, List<tratto> Potenziali,
            ref List<tratto> Effettivi, ref List<tratto> EffettiviOrtogonali, ref List<Node> nodi, out List<Node> NodiNonAccoppiati)
        {
            // qui ci devono andre solo i nodi rimanenti dal trasnfer and match queues
            NodiNonAccoppiati = new List<Node>();
            // Every node starts unpaired and is removed only when a pair involving it is accepted.
            // Split nodes added during pairing are never put in this list.
            foreach (Node n in nodi)
            {
                NodiNonAccoppiati.Add(n);
            }
            int nodeCount = nodi.Count;
            // New split nodes get keys from lastNodeKey, which keeps key equal to position in nodi.
            int lastNodeKey = nodi.Count - 1;

            // The caller's list is replaced with a new one, so whatever it held before the call is
            // dropped.
            Effettivi = new List<tratto>();

            int CountMax = 0;
            // At most nodeCount+1 rounds run. Each round collects, for every node, its outgoing
            // candidate with the lowest Gamma.
            while ((Potenziali.Count > 0) && (CountMax <= nodeCount))
            {
                // al massimo avrò nodeCount iterazioni prima di avere la triangolazione già fatta
                CountMax += 1;
                List<tratto> TrattiMigliori = new List<tratto>();
                TrattiMigliori.Clear();
                foreach (var n in nodi)
                {
                    // Best candidate per node, taken by NodeI. For example, if node 4 has
                    // candidates 4→7 with Gamma 2.1 and 4→9 with Gamma 1.3, then 4→9 is chosen.
                    var tt = Potenziali.Where(x => x.NodeI == n.Key).OrderBy(x => x.Gamma);
                    if (tt.Count() > 0)
                        TrattiMigliori.Add(tt.First());
                }
                bool NotFound = true;
                // The walk starts from the best candidate of the first node that has one. If no
                // node in nodi starts any remaining candidate, First() throws.
                tratto tIm1 = TrattiMigliori.First();
                int countMax = 0;
                // The walk follows best choices from node to node until two nodes pick each other.
                // That mutual pair is accepted, and the walk is bounded at 2·nodeCount+1 steps.
                while (NotFound && countMax <= 2 * nodeCount)
                {
                    countMax += 1;
                    // Follows the chosen segment to its far end and takes that node's best
                    // candidate. If node 2 picks 5 and node 5 picks 2, the pair is mutual; if node
                    // 5 picks 8 instead, the walk moves on to node 8.
                    var vvn = TrattiMigliori.Where(x => x.NodeI == tIm1.NodeJ);
                    if (vvn.Count() > 0)
                    {
                        tratto t = vvn.First();
                        if (t.NodeJ == tIm1.NodeI)
                        {
                            // è "la prova delle mosche"
                            Vector3 PunC;
                            tratto TrattoDaSpezzare;
                            // The first check is against segments already accepted in the same
                            // direction. Crossing one of them drops every candidate touching
                            // either node, and both nodes stay unpaired.
                            var empty1 = CheckIfTrattiAreIntersectedByThisTratto(nodi, ref Effettivi, tIm1.NodeI, tIm1.NodeJ, out _, out _);
                            if (empty1 == true)
                            {
                                // The second check is against orthogonal segments. Crossing one of
                                // them splits it at the crossing point rather than rejecting the
                                // pair.
                                var empty2 = CheckIfTrattiAreIntersectedByThisTratto(nodi, ref EffettiviOrtogonali, tIm1.NodeI, tIm1.NodeJ, out PunC, out TrattoDaSpezzare);
                                if (empty2 == false)
                                {
                                    // spezza un tratto ortogonale
                                    NotFound = false;
                                    // The split node takes the next key after the last index of
                                    // nodi, and the pair is stored as two halves meeting at the
                                    // split node.
                                    Node PuntoCentrale = new Node(++lastNodeKey, PunC);
                                    nodi.Add(PuntoCentrale);
                                    tratto PrimaParte = new tratto(tIm1.NodeI, PuntoCentrale.Key, 0);
                                    AddTratto(ref Effettivi, PrimaParte);
                                    tratto SecondaParte = new tratto(PuntoCentrale.Key, tIm1.NodeJ, 0);
                                    AddTratto(ref Effettivi, SecondaParte);
                                    SpezzaTratto(ref EffettiviOrtogonali, TrattoDaSpezzare, PuntoCentrale.Key);
                                    // All candidates touching either paired node are removed, so
                                    // neither node can be paired again in this direction.
                                    Potenziali.RemoveAll(x => x.NodeI == tIm1.NodeI || x.NodeJ == tIm1.NodeI || x.NodeI == tIm1.NodeJ || x.NodeJ == tIm1.NodeJ); // elimino i cammini doppi
                                    NodiNonAccoppiati.RemoveAll(x => x.Key == tIm1.NodeI || x.Key == tIm1.NodeJ);
                                }
                                else
                                {
                                    // ha successo il tratto con due miao e posso chiudere il ciclo
                                    NotFound = false;
                                    // No crossing in either direction, so the pair is accepted
                                    // unchanged, together with its Gamma and flags.
                                    AddTratto(ref Effettivi, tIm1);
                                    Potenziali.RemoveAll(x => x.NodeI == tIm1.NodeI || x.NodeJ == tIm1.NodeI || x.NodeI == tIm1.NodeJ || x.NodeJ == tIm1.NodeJ); // elimino i cammini doppi
                                    NodiNonAccoppiati.RemoveAll(x => x.Key == tIm1.NodeI || x.Key == tIm1.NodeJ);
                                }
                            }
                            else
                            {
                                // eliminare il tratto se non lo devo neanche prendere in considerazione
                                Potenziali.RemoveAll(x => x.NodeI == tIm1.NodeI || x.NodeJ == tIm1.NodeI || x.NodeI == tIm1.NodeJ || x.NodeJ == tIm1.NodeJ); // elimino i cammini doppi
                            }
                        }
                        else
                        {
                            // aggiorno il target del ciclo l'interno a TrattiMigliori
                            tIm1 = t;
                        }
                    }
                    else
                    {
                        // The far end has no remaining candidate, so this round ends without a
                        // pair. The outer round count still grows, and rounds stop after nodeCount
                        // + 1 even if candidates remain.
                        NotFound = false; // non esiste nessun altro tratto allineato
                    }
                }
                TrattiMigliori.Clear();
            }
            // True only when every candidate was consumed. Mesh ignores the result and relies on
            // IsValidMesh and CheckIntersection instead.
            return Potenziali.Count == 0; //riuscita o no
        }
    }
    #endregion
}
