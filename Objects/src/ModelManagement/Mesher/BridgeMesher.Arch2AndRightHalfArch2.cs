/*
 * Meshes an arch span and the backfill layers over its right half into shared element lists.
 * AddMeshArco2 walks consecutive points of PuntiEstradossoSpan. For each segment it derives two
 * matching inner points and adds one quad, and at the first segment it may add an extra area mesh
 * whose division count comes from Colonne. AddSemiArcoDx2 stacks backfill layers upward from P1e
 * and fills each layer through AddMesh1 to AddMesh4. It records the column subdivisions of its
 * first modeled layer in Colonne and Righe, reuses them as stacked strips for later layers, and
 * merges arc points into PuntiEstradossoSpan. Every node and element goes into tempSortedElements,
 * with keys derived from that list's count.
 */
using HiStrA.Plugins;
using Microsoft.Xna.Framework;
using ModelLibrary.Wizard.Bridge;
using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
    
    /// <summary>
    /// Contiene gli strumenti per la creazione della mesh dei ponti.
    /// </summary>
    public static partial class BridgeMesher
    {

        /// <summary>
        /// Adds one quad per usable segment of PuntiEstradossoSpan, pairing each extrados point
        /// with a point from ArcoMesher.GetIntradossoArchEllipse. The parity of i decides which
        /// quad corners the extrados points occupy and on which side the first segment is anchored.
        /// </summary>
        private static void AddMeshArco2(
             CancellationToken ct,
             ref ModelLibrary.Collections collections,
             Bridge bridge,
             Span span,
             ref List<Element> SpanElements, ref SortedList<int, Element> tempSortedElements,
             ref float teta, ref List<Vector3> PuntiEstradossoSpan, ref int indexSpan,
             int i,
             float X1, float X2,
             float RxEstradosso, float RzEstradosso,
            float Lintradosso, float alfa, Vector3 centroEllisseEstradosso, Vector3 centroEllisseIntradosso, Vector3 normale,
            float zTop, float zBot, float WidthTop, float WidthBottom, List<tratto> Colonne)
        {
            Int32 index;
            Vector3[] npe = new Vector3[4];
            // teta is passed by ref, so the caller sees the mirrored angle; for example 0.5
            // becomes about 2.6416, and a second call would restore 0.5.
            teta = MathHelper.Pi - teta;

            List<Node> nodes = new List<Node>();
            Int32[] IndiciNodi = new Int32[4];
            // The loop pairs each point with the next, so a list of zero or one point adds
            // nothing.
            for (int j = 0; j < PuntiEstradossoSpan.Count - 1; j++)
            {
                // Pairs closer than ToleranceNode are skipped; they would give a quad of near-zero
                // length.
                if (!((PuntiEstradossoSpan[j] - PuntiEstradossoSpan[j + 1]).Length() < Operations.ToleranceNode))
                {
                    // For odd i the extrados points take corners 1 and 2 and the computed points
                    // take 0 and 3. For even i the order flips, so the two cases list their
                    // corners in opposite directions.
                    if (i % 2 != 0)
                    {
                        npe[1] = PuntiEstradossoSpan[j];
                        npe[2] = PuntiEstradossoSpan[j + 1];
                        npe[0] = ArcoMesher.GetIntradossoArchEllipse(npe[1], centroEllisseEstradosso, RxEstradosso, RzEstradosso, span.Tb, span.Tt, teta);
                        npe[3] = ArcoMesher.GetIntradossoArchEllipse(npe[2], centroEllisseEstradosso, RxEstradosso, RzEstradosso, span.Tb, span.Tt, teta);

                        // On the first segment the computed corner is replaced by a fixed point
                        // Lintradosso along X from centroEllisseIntradosso, at Z 0, on the plus
                        // side for odd i.
                        if (j == 0)
                            npe[0] = new Vector3(centroEllisseIntradosso.X + Lintradosso, centroEllisseIntradosso.Y, 0f);
                    }
                    else
                    {
                        npe[0] = PuntiEstradossoSpan[j];
                        npe[3] = PuntiEstradossoSpan[j + 1];
                        npe[1] = ArcoMesher.GetIntradossoArchEllipse(npe[0], centroEllisseEstradosso, RxEstradosso, RzEstradosso, span.Tb, span.Tt, teta);
                        npe[2] = ArcoMesher.GetIntradossoArchEllipse(npe[3], centroEllisseEstradosso, RxEstradosso, RzEstradosso, span.Tb, span.Tt, teta);

                        // Same anchoring as the odd case but on the minus X side of
                        // centroEllisseIntradosso.
                        if (j == 0)
                            npe[1] = new Vector3(centroEllisseIntradosso.X - Lintradosso, centroEllisseIntradosso.Y, 0f);
                    }
                    // nodes is reused for every segment, so it is cleared before it receives this
                    // quad's four nodes.
                    nodes.Clear();
                    // Keys continue from the list's count, so this assumes the existing keys run
                    // from 1 to Count. A clash would make SortedList.Add throw ArgumentException.
                    index = tempSortedElements.Count;
                    for (Int32 k = 0; k < 4; k++)
                    {
                        // The prefix increment gives keys Count+1 to Count+4; with Count 10 the
                        // nodes get 11, 12, 13 and 14.
                        Node node2 = new Node(index += 1, npe[k]);
                        tempSortedElements.Add(node2.Key, node2);
                        IndiciNodi[k] = node2.Key;
                        nodes.Add(node2);
                    }
                    // Each corner gets its own thickness from GetQuadThickness using that corner's
                    // Z, so a quad spanning heights can vary in thickness.
                    Quad quad = HiStrA.Plugins.Manager.Quad(bridge.Key, bridge.TypeElem, bridge.LayerKey, span.MaterialKey, IndiciNodi[0], IndiciNodi[1], IndiciNodi[2], IndiciNodi[3], normale, normale, normale, normale, ModelLibrary.Model.wizardBridge.GetQuadThickness(npe[0].Z, zTop, zBot, WidthTop, WidthBottom), ModelLibrary.Model.wizardBridge.GetQuadThickness(npe[1].Z, zTop, zBot, WidthTop, WidthBottom), ModelLibrary.Model.wizardBridge.GetQuadThickness(npe[2].Z, zTop, zBot, WidthTop, WidthBottom), ModelLibrary.Model.wizardBridge.GetQuadThickness(npe[3].Z, zTop, zBot, WidthTop, WidthBottom));
                    // A true result is treated as a degenerate quad. The user is only warned, and
                    // the quad is still added. The span number shown is one-based, so indexSpan 0
                    // reads as span 1.
                    if (quad.SetGeometry(nodes))
                    {
                        MessageBox.Show("Warning: Quad is degenerated! Check geometry of span " + (indexSpan + 1).ToString() + " of bridge.", Software.NameHiStrA);
                    }
                    // The quad key follows the last node key, so with Count 10 it gets 15.
                    quad.Key = index += 1;
                    tempSortedElements.Add(quad.Key, quad);
                    // Only the quad goes into SpanElements; its nodes are stored only in
                    // tempSortedElements.
                    SpanElements.Add(quad);
                    // The extra area mesh is built only on the first segment and only when alfa is
                    // not zero.
                    if (j == 0 && alfa != 0f)
                    {
                        Vector4 planeIntradossoConcio;
                        if (i % 2 != 0)
                        {
                            // The plane is x = X2 with normal UnitX. The first edge is projected
                            // along +X onto it, and the four corners are reordered to form the
                            // area to fill.
                            planeIntradossoConcio = Operations.GetPlane(new Vector3(X2, centroEllisseIntradosso.Y, 0f), Vector3.UnitX);
                            npe[3] = npe[1];
                            // npe[3] already holds the first extrados point here, so its ray gives
                            // the matching corner on the plane.
                            Operations.FindIntersectionRayAndPlane(planeIntradossoConcio, new Ray(npe[3], Vector3.UnitX), out npe[2]);
                            Operations.FindIntersectionRayAndPlane(planeIntradossoConcio, new Ray(npe[0], Vector3.UnitX), out npe[1]);
                        }
                        else
                        {
                            planeIntradossoConcio = Operations.GetPlane(new Vector3(X1, centroEllisseIntradosso.Y, 0f), Vector3.UnitX);
                            npe[2] = npe[0];
                            Operations.FindIntersectionRayAndPlane(planeIntradossoConcio, new Ray(npe[2], Vector3.UnitX), out npe[3]);
                            Operations.FindIntersectionRayAndPlane(planeIntradossoConcio, new Ray(npe[1], Vector3.UnitX), out npe[0]);
                        }
                        // The count comes from the Z extent divided by QuadLengthMax. For example,
                        // 1.5 over 0.5 gives 3. Math.Max keeps at least one division even when the
                        // ratio rounds to 0.
                        Int32 Nlung = Math.Max(1, Operations.Arrotonda(Math.Abs(npe[3].Z - npe[0].Z) / QuadLengthMax));
                        // Colonne.First throws InvalidOperationException on an empty list, so
                        // Colonne must already hold at least one entry.
                        Int32 N = Colonne.First().N;
                        // This area takes span.MaterialPulvinoKey, not the span material used for
                        // the quads.
                        AreaMesher.Mesh(ct, ref tempSortedElements, npe, Nlung, N, bridge.Key, bridge.TypeElem, span.MaterialPulvinoKey, zTop, zBot, WidthTop, WidthBottom);
                    }
                }
            }
            return;

        }

        /// <summary>
        /// Builds the backfill over the right half arch one layer at a time, from layer 1 up to
        /// Nstrati. Each layer is bounded by its own bottom edge and the top given by
        /// backfill.GetZ. The column layout recorded in Colonne drives how later layers are split.
        /// </summary>
        private static void AddSemiArcoDx2(
            CancellationToken ct,
            ref ModelLibrary.Collections collections,
            Bridge bridge,
            ref SortedList<int, Element> tempSortedElements,
            ref bool trattocurvo, ref bool trattocurvoPrec, ref int stratoModellato,
            ref List<Vector3> PuntiEstradossoSpan,
            ref List<tratto> Righe, ref List<tratto> Colonne,
            int Nstrati, BackFill backfill, float zTop, float zBot, float WidthTop, float WidthBottom,
            float X1, float X2,
            float RxEstradosso, float RzEstradosso,
            Vector3 centroEllisseEstradosso, Vector3 pointChiaveEstradosso,
            float Hmuro,
            Int32 MaterialKeyTimpano, Vector3? Pte, Vector3? PtIntersez, Vector3 P1e
            )
        {
            Int32 Nlung, N, MaterialKeyClasseAttrito, MaterialKeyQuad2D, MaterialKeyPlate;
            float z1, z2;

            Vector3[] punti = new Vector3[4];

            // trattocurvoPrec starts true and is updated only at the end of a layer that is
            // actually meshed.
            trattocurvoPrec = true;

            // stratoModellato counts layers that pass the thickness checks. A value of 1 selects
            // the first-layer branch, and larger values bound the restacking loops.
            stratoModellato = 0;

            for (int i = 1; i <= Nstrati; i++)
            {
                // Each layer has its own three material keys from the backfill.
                backfill.GetMaterialKey(i, out MaterialKeyClasseAttrito, out MaterialKeyQuad2D, out MaterialKeyPlate);

                // ContainsKey is checked first so the indexer cannot throw. The plate key keeps
                // the layer's own material even when the other two are replaced.
                if (collections.Templates.ContainsKey(MaterialKeyTimpano)
                       && collections.Templates[MaterialKeyTimpano].PurposeType == PurposeTypeEnum.ConcreteSection)
                {
                    MaterialKeyClasseAttrito = MaterialKeyQuad2D = MaterialKeyTimpano;
                }

                z1 = backfill.GetZ(X1, i, Hmuro); //poichè allo stesso estradosso possono corrispondere due quote diverse dipendentemente 
                z2 = backfill.GetZ(X2, i, Hmuro); //dal riempimento precedente e a questo successivo

                // On the first layer Pte and PtIntersez override the ends. Because X1 and X2 are
                // parameters kept across iterations, the overridden X values also apply to every
                // later layer.
                if (i == 1)
                {

                    if (Pte != null)
                    {
                        X1 = ((Vector3)Pte).X;
                        z1 = ((Vector3)Pte).Z;
                    }

                    if (PtIntersez != null)
                    {
                        X2 = ((Vector3)PtIntersez).X;
                        z2 = ((Vector3)PtIntersez).Z;
                    }

                    // The first layer's bottom runs from P1e horizontally at P1e's height to X2.
                    // Its top corners sit at X2 and X1 at the backfill heights.
                    punti[0] = P1e;

                    punti[1] = new Vector3(X2, centroEllisseEstradosso.Y, punti[0].Z);

                    punti[2] = new Vector3(X2, centroEllisseEstradosso.Y, z2);

                    punti[3] = new Vector3(X1, centroEllisseEstradosso.Y, z1);
                }
                else
                {
                    // This recomputes z1 at the Pte abscissa using the second layer's top.
                    if (i == 2 && Pte != null)
                    {
                        X1 = ((Vector3)Pte).X;
                        z1 = backfill.GetZ(X1, i, Hmuro);
                    }

                    if (PtIntersez != null)
                    {
                        X2 = ((Vector3)PtIntersez).X;
                        z2 = backfill.GetZ(X2, i, Hmuro);
                    }
                    // Each layer's bottom edge is the previous layer's top edge. The carry-over
                    // happens before the skip checks, so it also follows a skipped layer.
                    punti[0] = punti[3];
                    punti[1] = punti[2];

                    punti[2] = new Vector3(X2, centroEllisseEstradosso.Y, z2);

                    punti[3] = new Vector3(X1, centroEllisseEstradosso.Y, z1);

                }

                // trattocurvo is reset for each layer and copied into trattocurvoPrec once the
                // layer has been meshed.
                trattocurvo = false;
                // Skips a layer that is thinner than ToleranceNode on both sides.
                if (Math.Abs(punti[3].Z - punti[0].Z) < Operations.ToleranceNode && Math.Abs(punti[2].Z - punti[1].Z) < Operations.ToleranceNode) continue;
                // Also skips when either side is thin or inverted. For example, a left height of
                // -0.2, top below bottom, is skipped. A skipped layer neither increments
                // stratoModellato nor updates trattocurvoPrec.
                if ((punti[3].Z - punti[0].Z) < Operations.ToleranceNode || (punti[2].Z - punti[1].Z) < Operations.ToleranceNode) continue;

                stratoModellato++;

                if (stratoModellato == 1)
                {
                    if (trattocurvo == true)
                    {
                        List<Vector3> puntiEstradossoStrato = new List<Vector3>();
                        // Arc points from punti[0] to punti[3] on the extrados ellipse, spaced by
                        // QuadLengthMax.
                        Operations.GetPointsInEllipseEquiSpaced(punti[0], punti[3], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out puntiEstradossoStrato);
                        // Union keeps the existing order and appends only points not already
                        // exactly equal. Near-equal points survive and are later skipped by
                        // AddMeshArco2's tolerance check.
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(puntiEstradossoStrato).ToList();

                        List<Vector3> PuntiCurvaDestra = new List<Vector3>();
                        PuntiCurvaDestra.Add(punti[1]);
                        PuntiCurvaDestra.Add(punti[2]);
                        AddMesh1(ct, ref collections, ref tempSortedElements,
                            puntiEstradossoStrato,
                            PuntiCurvaDestra,
                            QuadLengthMax,
                            bridge.Key, bridge.TypeElem,
                            zTop, zBot, WidthTop, WidthBottom,
                            MaterialKeyClasseAttrito,
                            MaterialKeyQuad2D, MaterialKeyPlate, backfill.isBridgeModelingExplicit(i), true,
                            out Nlung,
                            out N
                            );

                        // Righe receives the arc chord and Colonne the side edge, each with the
                        // division count that AddMesh1 returned for it.
                        var t2 = new tratto
                        {
                            p2 = PuntiCurvaDestra.Last(),
                            p1 = puntiEstradossoStrato.Last(),
                            N = N
                        };
                        var t1 = new tratto
                        {
                            p1 = puntiEstradossoStrato.First(),
                            p2 = puntiEstradossoStrato.Last(),
                            N = Nlung
                        };
                        Righe.Add(t1);
                        Colonne.Add(t2);
                    }
                    else if (trattocurvo == false)
                    {
                        List<Vector3> puntiEstradossoStrato = new List<Vector3>();
                        // The arc runs from punti[0] to pointChiaveEstradosso instead of to the
                        // layer's far corner.
                        Operations.GetPointsInEllipseEquiSpaced(punti[0], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out puntiEstradossoStrato);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(puntiEstradossoStrato).ToList();

                        List<Vector3> PuntiCurvaDestra = new List<Vector3>();
                        // The straight top edge lies over the arc's first point and over punti[3],
                        // at this layer's backfill height.
                        PuntiCurvaDestra.Add(new Vector3(punti[0].X, punti[0].Y, backfill.GetZ(punti[0].X, i, Hmuro)));
                        PuntiCurvaDestra.Add(new Vector3(punti[3].X, punti[3].Y, backfill.GetZ(punti[3].X, i, Hmuro)));
                        // AddMesh4 fills the region between the arc and that top edge and returns
                        // the division counts used below.
                        AddMesh4(ct, ref collections, ref tempSortedElements,
                            puntiEstradossoStrato,
                            PuntiCurvaDestra,
                            QuadLengthMax,
                            bridge.Key, bridge.TypeElem,
                            zTop, zBot, WidthTop, WidthBottom,
                            MaterialKeyClasseAttrito,
                            MaterialKeyQuad2D, MaterialKeyPlate, backfill.isBridgeModelingExplicit(i), true,
                            out Nlung,
                            out N
                            );

                        // Each arc division is projected onto the top edge. The fraction for point
                        // j is its distance along v from the first point divided by the full
                        // length L. For example, with L 4 and a distance of 1 the fraction is
                        // 0.25. At least Nlung+1 arc points are needed.
                        var v = PuntiCurvaDestra.Last() - PuntiCurvaDestra.First();
                        v = Vector3.Normalize(v);
                        var L = Vector3.Dot(puntiEstradossoStrato.Last() - puntiEstradossoStrato.First(), v);
                        // Each projected piece becomes its own Colonne entry with one division, so
                        // later layers stack strips that line up with the arc mesh.
                        for (int j = 0; j < Nlung; j++)
                        {
                            var c = new tratto
                            {
                                p2 = Vector3.Lerp(PuntiCurvaDestra.First(), PuntiCurvaDestra.Last(), Vector3.Dot(puntiEstradossoStrato[j] - puntiEstradossoStrato[0], v) / L),
                                p1 = Vector3.Lerp(PuntiCurvaDestra.First(), PuntiCurvaDestra.Last(), Vector3.Dot(puntiEstradossoStrato[j + 1] - puntiEstradossoStrato[0], v) / L),
                                N = 1
                            };
                            Colonne.Add(c);
                        }
                        // The list is reused for the four corners of the patch between punti[0]
                        // and punti[1], from the bottom edge up to this layer's top.
                        puntiEstradossoStrato.Clear();
                        puntiEstradossoStrato.Add(punti[0]);
                        puntiEstradossoStrato.Add(punti[1]);
                        puntiEstradossoStrato.Add(new Vector3(punti[1].X, punti[1].Y, backfill.GetZ(punti[1].X, i, Hmuro)));
                        puntiEstradossoStrato.Add(new Vector3(punti[0].X, punti[0].Y, backfill.GetZ(punti[0].X, i, Hmuro)));
                        // The division count uses the shorter of the bottom and top edges. For
                        // example, 1.0 and 0.8 with QuadLengthMax 0.4 give 2.
                        Nlung = Math.Max(1, Operations.Arrotonda(Math.Min((puntiEstradossoStrato[0] - puntiEstradossoStrato[1]).Length(), (puntiEstradossoStrato[2] - puntiEstradossoStrato[3]).Length()) / QuadLengthMax));
                        AddMesh3(ct, ref collections, ref tempSortedElements,
                            puntiEstradossoStrato,
                            N, Nlung,
                            bridge.Key, bridge.TypeElem,
                            zTop, zBot, WidthTop, WidthBottom,
                            MaterialKeyClasseAttrito, MaterialKeyQuad2D, MaterialKeyPlate, backfill.isBridgeModelingExplicit(i), true);
                        // p1 lies over punti[1] and p2 over punti[0]. Later layers read p1.X as u
                        // and p2.X as v.
                        var t2 = new tratto
                        {
                            p2 = puntiEstradossoStrato[3],
                            p1 = puntiEstradossoStrato[2],
                            N = Nlung
                        };

                        var t1 = new tratto
                        {
                            p1 = puntiEstradossoStrato[1],
                            p2 = puntiEstradossoStrato[2],
                            N = N
                        };
                        Righe.Add(t1);
                        Colonne.Add(t2);

                    }


                }
                else if (trattocurvo == true & trattocurvoPrec == true)
                {
                    // Same arc as the first-layer curved case, from punti[0] to punti[3].
                    List<Vector3> puntiEstradossoStrato = new List<Vector3>();
                    Operations.GetPointsInEllipseEquiSpaced(punti[0], punti[3], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out puntiEstradossoStrato);
                    PuntiEstradossoSpan = PuntiEstradossoSpan.Union(puntiEstradossoStrato).ToList();

                    // Here the top side collapses to the single point over punti[0] at this
                    // layer's height, which AddMesh2 receives.
                    var curvaDx = punti[0];
                    curvaDx.Z = backfill.GetZ(punti[0].X, i, Hmuro);
                    AddMesh2(ct, ref collections, ref tempSortedElements,
                        puntiEstradossoStrato, curvaDx,
                        bridge.Key, bridge.TypeElem,
                        zTop, zBot, WidthTop, WidthBottom,
                        MaterialKeyClasseAttrito, MaterialKeyQuad2D, MaterialKeyPlate, backfill.isBridgeModelingExplicit(i), true,
                        out N,
                        out Nlung
                        );


                    var t2 = new tratto
                    {
                        p2 = curvaDx,
                        p1 = puntiEstradossoStrato.Last(),
                        N = Nlung
                    };
                    var t1 = new tratto
                    {
                        p1 = puntiEstradossoStrato.First(),
                        p2 = puntiEstradossoStrato.Last(),
                        N = N
                    };
                    Righe.Add(t1);
                    Colonne.Add(t2);

                    // Restacks earlier columns onto this layer. Entry j-1 of Colonne gives the
                    // abscissas u and v and the horizontal count n, and the strip runs from layer
                    // i-1's top to layer i's top.
                    for (int j = 1; j < stratoModellato; j++)
                    {
                        puntiEstradossoStrato = new List<Vector3>();
                        var u = Colonne[j - 1].p1.X;
                        var v = Colonne[j - 1].p2.X;
                        var n = Colonne[j - 1].N;

                        puntiEstradossoStrato.Add(new Vector3(v, centroEllisseEstradosso.Y, backfill.GetZ(v, i - 1, Hmuro)));
                        puntiEstradossoStrato.Add(new Vector3(u, centroEllisseEstradosso.Y, backfill.GetZ(u, i - 1, Hmuro)));

                        puntiEstradossoStrato.Add(new Vector3(u, centroEllisseEstradosso.Y, backfill.GetZ(u, i, Hmuro)));
                        puntiEstradossoStrato.Add(new Vector3(v, centroEllisseEstradosso.Y, backfill.GetZ(v, i, Hmuro)));

                        AddMesh3(ct, ref collections, ref tempSortedElements,
                            puntiEstradossoStrato,
                            N, n,
                            bridge.Key, bridge.TypeElem,
                            zTop, zBot, WidthTop, WidthBottom,
                            MaterialKeyClasseAttrito,
                            MaterialKeyQuad2D,
                            MaterialKeyPlate, backfill.isBridgeModelingExplicit(i), true);

                    }
                }
                else if (trattocurvo == false && trattocurvoPrec == true)
                {


                    List<Vector3> puntiEstradossoStrato = new List<Vector3>();
                    // Arc from punti[0] to pointChiaveEstradosso, bounded above by the edge from
                    // the point over punti[0] to punti[3].
                    Operations.GetPointsInEllipseEquiSpaced(punti[0], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out puntiEstradossoStrato);
                    PuntiEstradossoSpan = PuntiEstradossoSpan.Union(puntiEstradossoStrato).ToList();

                    List<Vector3> puntiCurvaDx = new List<Vector3>();
                    puntiCurvaDx.Add(new Vector3(punti[0].X, punti[0].Y, backfill.GetZ(punti[0].X, i, Hmuro)));
                    puntiCurvaDx.Add(punti[3]);
                    AddMesh4(ct, ref collections, ref tempSortedElements,
                        puntiEstradossoStrato,
                        puntiCurvaDx,
                        QuadLengthMax,
                        bridge.Key, bridge.TypeElem,
                        zTop, zBot, WidthTop, WidthBottom,
                        MaterialKeyClasseAttrito, MaterialKeyQuad2D, MaterialKeyPlate, backfill.isBridgeModelingExplicit(i), true,
                        out Nlung, out N);

                    // Same projection of arc divisions onto the straight edge as in the
                    // first-layer case, with one Colonne entry per division.
                    var v = puntiCurvaDx.Last() - puntiCurvaDx.First();
                    v = Vector3.Normalize(v);
                    var L = Vector3.Dot(puntiEstradossoStrato.Last() - puntiEstradossoStrato.First(), v);
                    for (int j = 0; j < Nlung; j++)
                    {
                        var c = new tratto
                        {
                            p2 = Vector3.Lerp(puntiCurvaDx.First(), puntiCurvaDx.Last(), Vector3.Dot(puntiEstradossoStrato[j] - puntiEstradossoStrato[0], v) / L),
                            p1 = Vector3.Lerp(puntiCurvaDx.First(), puntiCurvaDx.Last(), Vector3.Dot(puntiEstradossoStrato[j + 1] - puntiEstradossoStrato[0], v) / L),
                            N = 1
                        };
                        Colonne.Add(c);
                    }

                    // Same restacking of Colonne[j-1] strips as in the curved branch, for j from 1
                    // to stratoModellato-1.
                    for (int j = 1; j < stratoModellato; j++)
                    {
                        puntiEstradossoStrato = new List<Vector3>();
                        var u = Colonne[j - 1].p1.X;
                        var vv = Colonne[j - 1].p2.X;
                        var n = Colonne[j - 1].N;

                        puntiEstradossoStrato.Add(new Vector3(vv, centroEllisseEstradosso.Y, backfill.GetZ(vv, i - 1, Hmuro)));
                        puntiEstradossoStrato.Add(new Vector3(u, centroEllisseEstradosso.Y, backfill.GetZ(u, i - 1, Hmuro)));

                        puntiEstradossoStrato.Add(new Vector3(u, centroEllisseEstradosso.Y, backfill.GetZ(u, i, Hmuro)));
                        puntiEstradossoStrato.Add(new Vector3(vv, centroEllisseEstradosso.Y, backfill.GetZ(vv, i, Hmuro)));

                        AddMesh3(ct, ref collections, ref tempSortedElements,
                            puntiEstradossoStrato,
                            N, n,
                            bridge.Key, bridge.TypeElem,
                            zTop, zBot, WidthTop, WidthBottom,
                            MaterialKeyClasseAttrito,
                            MaterialKeyQuad2D,
                            MaterialKeyPlate,
                            backfill.isBridgeModelingExplicit(i), true);

                    }
                }
                else // if (quadrilatero piano)
                {
                    // The vertical count comes from the left side height. For example, 1.2 with
                    // QuadLengthMax 0.4 gives 3.
                    Nlung = Math.Max(1, Operations.Arrotonda((punti[3] - punti[0]).Length() / QuadLengthMax));
                    // Every Colonne entry becomes one stacked strip, so each later layer repeats
                    // the column layout built by earlier layers.
                    for (int j = 0; j < Colonne.Count; j++)
                    {

                        var puntiEstradossoStrato = new List<Vector3>();
                        var u = Colonne[j].p1.X;
                        var v = Colonne[j].p2.X;
                        var n = Colonne[j].N;

                        // Corner order is v below, u below, u above, v above, with the bottom on
                        // layer i-1's top and the top on layer i's.
                        puntiEstradossoStrato.Add(new Vector3(v, centroEllisseEstradosso.Y, backfill.GetZ(v, i - 1, Hmuro)));
                        puntiEstradossoStrato.Add(new Vector3(u, centroEllisseEstradosso.Y, backfill.GetZ(u, i - 1, Hmuro)));

                        puntiEstradossoStrato.Add(new Vector3(u, centroEllisseEstradosso.Y, backfill.GetZ(u, i, Hmuro)));
                        puntiEstradossoStrato.Add(new Vector3(v, centroEllisseEstradosso.Y, backfill.GetZ(v, i, Hmuro)));

                        AddMesh3(ct, ref collections, ref tempSortedElements,
                            puntiEstradossoStrato,
                            Nlung, n,
                            bridge.Key, bridge.TypeElem,
                            zTop, zBot, WidthTop, WidthBottom,
                            MaterialKeyClasseAttrito,
                            MaterialKeyQuad2D,
                            MaterialKeyPlate, backfill.isBridgeModelingExplicit(i), true);

                    }

                }
                // Only reached by meshed layers, since skipped layers jump past it with continue.
                trattocurvoPrec = trattocurvo;
            }

            // When none of the first three layers is modeled explicitly, PuntiEstradossoSpan is
            // cut to its first point, which gives AddMeshArco2 no pair to mesh. Indexing 0 throws
            // ArgumentOutOfRangeException if the list is empty.
            if (backfill.isBridgeModelingExplicit(1) == false && backfill.isBridgeModelingExplicit(2) == false && backfill.isBridgeModelingExplicit(3) == false)
            {
                var p0 = PuntiEstradossoSpan[0];
                PuntiEstradossoSpan.Clear();
                PuntiEstradossoSpan.Add(p0);
            }
        }
    }
}
