/*
 * Builds the finite-element mesh of the arch spans of a bridge. AddBridgeRow1 walks consecutive
 * pairs of Abscissa values, and each pair is one half of a span, so two iterations share one Span
 * from spanList. For each half it fits an intrados ellipse to the span's effective length, rise
 * and springing angle. It then fits a concentric extrados ellipse through the springing point
 * offset by Tb and through the crown at f + Tt. AddSemiArcoSx1 or AddSemiArcoDx1 fills
 * PuntiEstradossoSpan and traj_int by ref, and AddMeshArco1 turns those extrados points into quads
 * through the thickness, adds optional reinforcement quads and, for an inclined springing, an
 * impost block, all added to the shared tempSortedElements and SpanElements.
 */
using System.Threading;
using Microsoft.Xna.Framework;
using ModelLibrary.Wizard.Bridge;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.TextFormatting;
using System.Xml.Linq;

namespace ModelManagement.Mesher
{
    /// <summary>
    /// objects for generating the mesh for a complete bridge
    /// </summary>
    public static partial class BridgeMesher
    {
        /// <summary>
        /// adds rows of elements to create bridge span 1 (arch)
        /// </summary>
        /// <param name="Abscissa"></param>
        /// <param name="elevations"></param>
        /// <param name="Nstrati"></param>
        /// <param name="zTop"></param>
        /// <param name="zBot"></param>
        /// <param name="WidthTop"></param>
        /// <param name="WidthBottom"></param>
        /// <param name="Y"></param>
        /// <param name="normale"></param>
        private static void AddBridgeRow1(CancellationToken ct, ref SortedList<int, Element> tempSortedElements, ref List<Element> SpanElements
            , ref ModelLibrary.Collections collections, ref Bridge bridge, List<Span> spanList, List<float> Abscissa, Elevations elevations, int Nstrati, float zTop, float zBot
            , float WidthTop, float WidthBottom, float Y, Vector3 normale, float Hmuro, int MaterialKeyTimpano)
        {
            // DoAll, DoOnlyLast and indexLastColumn are declared outside the loop and passed by
            // ref, so any change made by the semi-arch builders carries over to the next
            // half-arch; the lists instead are cleared on every iteration.
            bool DoAll = false; // se DoAll è falso viene Memggiata soltanto l'ultima riga di ogni spalla
            bool DoOnlyLast;
            DoOnlyLast = true;
            int indexLastColumn = 0;
            List<tratto> traj_int = new List<tratto>();
            List<tratto> Colonne = new List<tratto>();
            List<Vector3> PuntiEstradossoSpan = new List<Vector3>();
            List<Vector3> HAlfArc = null;
            // indexSCol selects the Span; intervals i = 2n and 2n + 1 belong to span n, because
            // the index only advances after odd i.
            int indexSCol = 0;
            // Each iteration meshes the half-arch between Abscissa[i] and Abscissa[i + 1]; the
            // ellipse center is placed at the interval's right end for even i and at its left end
            // for odd i.
            for (int i = 0; i < Abscissa.Count - 1; i++)
            {
                Colonne.Clear();
                traj_int.Clear();
                Span span = spanList[indexSCol];
                float L, f;
                PuntiEstradossoSpan.Clear();
                float X1 = Abscissa[i];
                float X2 = Abscissa[i + 1];
                // Lefficace is the full intrados chord at the springing: without an angle the
                // intrados is a half-ellipse with horizontal semi-axis Lefficace / 2, vertical
                // semi-axis f (held in RxIntradosso) and center at z = 0.
                float Lefficace = span.L + span.S1 + span.S2;
                f = span.f;
                L = Lefficace / 2;
                float RxIntradosso = f;
                float RzIntradosso = 0;
                float alfa = span.Adx * Operations.deg2rad;
                float Maxalfa = 0;
                if (alfa > DefaultValues.MesherAngularToll)
                {
                    // The angle is capped just below atan(Lefficace / (4 f)), which keeps the
                    // denominator Lefficace - 4 f tan(alfa) of the next line away from zero and
                    // its sign. Example: Lefficace = 10, f = 2 gives a cap of about 0.90 rad.
                    Maxalfa = Operations.Atan(Lefficace / (4 * RxIntradosso)) * 0.999f; //il bordo non deve superare il centro della semisfera del 90%
                    if (alfa > Maxalfa)
                        alfa = Maxalfa;
                    // Refits the ellipse so the crown stays at height f and the intrados still
                    // crosses z = 0 at half of Lefficace. Example: Lefficace = 10, f = 2,
                    // tan(alfa) = 0.5 gives (10 - 2) / (10 - 4) * 2 ≈ 2.667.
                    RxIntradosso = (Lefficace - 2 * RxIntradosso * tan(alfa)) / (Lefficace - 4 * RxIntradosso * tan(alfa)) * RxIntradosso;
                    // Drop of the center below z = 0, so that RxIntradosso - RzIntradosso equals
                    // f; in the example 0.667.
                    RzIntradosso = RxIntradosso - f;
                    // Horizontal semi-axis making the ellipse pass through z = 0 at x = Lefficace
                    // / 2; in the example sqrt(10 * 7.111 * 0.5 / 1.333) ≈ 5.164.
                    L = sqrt(Lefficace * sq(RxIntradosso) * tan(alfa) / (2 * RzIntradosso));
                }
                else
                    alfa = 0;
                // Lowers only the intrados: its crown moves down to f - Dz, while the extrados
                // crown set below stays at f + Tt, so the crown grows thicker by Dz.
                if (span.Dz > 0)
                    RzIntradosso += span.Dz;

                //definisco il centro dell'ellisse di intradosso
                Vector3 centroEllisseIntradosso;
                // The shift (S2 - S1) / 2 moves the center toward the thicker side; e.g. S1 = 0.2,
                // S2 = 0.6 moves it 0.2 in +X.
                if (i % 2 == 0)
                {
                    X2 += (span.S2 - span.S1) / 2;
                    centroEllisseIntradosso = new Vector3(X2, Y, -RzIntradosso);
                }
                else
                {
                    X1 += (span.S2 - span.S1) / 2;
                    centroEllisseIntradosso = new Vector3(X1, Y, -RzIntradosso);
                }


                // rapporto is the cosine of the ellipse angle at which the intrados reaches the
                // springing; the clamp keeps Acos in its domain. Without an angle it is 1 (angle
                // 0); in the example 5 / 5.164 ≈ 0.968, giving about 0.253 rad.
                float rapporto = Lefficace / 2 / L;
                if (rapporto > 1)
                {
                    rapporto = 1;
                }
                float sinteta = 0;
                // Despite its name, cosTeta holds an angle, not a cosine.
                float cosTeta = Operations.Acos(rapporto, 6);
                // pfuoco1 is the intrados springing point relative to the center; direzione is the
                // gradient of x²/L² + z²/Rx², the outward normal, and moving Tb along it gives the
                // extrados springing point.
                Vector3 pfuoco1 = new Vector3(L * cos(cosTeta), 0, RxIntradosso * sin(cosTeta));//L*cosTeta è la x del punto di intersezione
                Vector3 direzione = new Vector3(pfuoco1.X / sq(L), 0, pfuoco1.Z / sq(RxIntradosso));
                direzione.Normalize();
                pfuoco1 += span.Tb * direzione;
                // Extrados crown relative to the intrados center, so its absolute height is f +
                // Tt.
                Vector3 pfuoco2 = new Vector3(0, 0, span.f + span.Tt - centroEllisseIntradosso.Z);
                // Axis-aligned ellipse through both points centered on the intrados center; since
                // pfuoco2.X is 0, Rz reduces to pfuoco2.Z and Rx to x1·z2 / sqrt(z2² - z1²).
                // Example: L = 5, Tb = 0.5, f + Tt = 2.4 gives Rx = 5.5, Rz = 2.4.
                sinteta = sqrt(sq(pfuoco1.X * pfuoco2.Z) - sq(pfuoco2.X * pfuoco1.Z));
                float RxEstradosso = sinteta / sqrt(sq(pfuoco2.Z) - sq(pfuoco1.Z));
                float RzEstradosso = sinteta / sqrt(sq(pfuoco1.X) - sq(pfuoco2.X));
                pfuoco2 += centroEllisseIntradosso;
                // Because RzEstradosso equals pfuoco2's height above the intrados center, both
                // ellipses share the same center.
                Vector3 centroEllisseEstradosso = pfuoco2 - RzEstradosso * Vector3.UnitZ;
                Vector3 tempPointFarArch = pfuoco2;
                // Angle of the extrados springing point on its own ellipse; in the example
                // acos(5.5 / 5.5) = 0.
                cosTeta = Operations.Acos(pfuoco1.X / RxEstradosso, 6);
                if (i % 2 == 0)
                    AddSemiArcoSx1(ct, ref collections, bridge, ref tempSortedElements, ref cosTeta, ref DoAll, ref DoOnlyLast, ref indexLastColumn
                        , ref PuntiEstradossoSpan, ref Colonne, ref traj_int, Nstrati, elevations, zTop, zBot, WidthTop, WidthBottom, X1, X2, RxEstradosso
                        , RzEstradosso, centroEllisseEstradosso, tempPointFarArch, Hmuro, MaterialKeyTimpano);
                else
                    AddSemiArcoDx1(ct, ref collections, bridge, ref tempSortedElements, ref cosTeta, ref DoAll, ref DoOnlyLast, ref indexLastColumn
                        , ref PuntiEstradossoSpan, ref Colonne, ref traj_int, Nstrati, elevations, zTop, zBot, WidthTop, WidthBottom, X1, X2, RxEstradosso
                        , RzEstradosso, centroEllisseEstradosso, tempPointFarArch, Hmuro, MaterialKeyTimpano);

                // Last() needs the semi-arch builder to leave at least one point. If the points
                // stop below the crown, the rest of the extrados up to the crown is added with
                // spacing no larger than QuadLengthMax.
                if (PuntiEstradossoSpan.Last().Z < tempPointFarArch.Z)
                {
                    Operations.GetPointsInEllipseEquiSpaced(PuntiEstradossoSpan.Last(), tempPointFarArch, RxEstradosso, RzEstradosso, centroEllisseEstradosso
                        , Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out HAlfArc);
                    // Union keeps the existing order and drops exact duplicates, such as the
                    // shared start point.
                    PuntiEstradossoSpan = PuntiEstradossoSpan.Union(HAlfArc).ToList();
                }

                // The callee receives L, RxIntradosso and Lefficace in its RxIntradosso,
                // RzIntradosso and Lintradosso slots, and traj_int as Colonne.
                AddMeshArco1(ct, ref collections, bridge, span, ref SpanElements, ref tempSortedElements, ref cosTeta
                    , ref PuntiEstradossoSpan, indexSCol, i, X1, X2, RxEstradosso, RzEstradosso, L, RxIntradosso, Lefficace, alfa, centroEllisseEstradosso
                    , centroEllisseIntradosso, normale, zTop, zBot, WidthTop, WidthBottom, traj_int);

                //aggiorno la discretrizzazione
                if (i % 2 != 0)
                    span.DiscrRight = System.Math.Max(1, traj_int.First().N);
                else
                    span.DiscrLeft = System.Math.Max(1, traj_int.First().N);
                // Advances after odd i, so i = 0, 1 use span 0 and i = 2, 3 use span 1.
                if ((i + 1) % 2 == 0)
                    indexSCol++;
            }
        }

        /// <summary>
        /// Meshes one half-arch: every pair of consecutive extrados points yields a quad whose
        /// other two corners are found on the intrados by ArcoMesher.GetIntradossoArchEllipse.
        /// </summary>
        private static void AddMeshArco1(CancellationToken ct, ref ModelLibrary.Collections collections, Bridge bridge, Span span, ref List<Element> SpanElements
            , ref SortedList<int, Element> tempSortedElements, ref float teta, ref List<Vector3> PuntiEstradossoSpan, int indexSpan, int i
            , float X1, float X2, float RxEstradosso, float RzEstradosso, float RxIntradosso, float RzIntradosso, float Lintradosso, float alfa
            , Vector3 centroEllisseEstradosso, Vector3 centroEllisseIntradosso, Vector3 normale, float zTop, float zBot
            , float WidthTop, float WidthBottom, List<tratto> Colonne)
        {
            Vector3 getVector3(Vector3 p)
            {
                return new Vector3(p.X, p.Y, p.Z);
            }
            // One state object and one four-corner array are reused and overwritten for every
            // quad; AddSpanQuad receives them by ref.
            SpanQuadState param = new SpanQuadState();
            param.bridge = bridge;
            param.normale = normale;
            param.zTop = zTop;
            param.zBot = zBot;
            param.WidthTop = WidthTop;
            param.WidthBottom = WidthBottom;
            param.indexSpan = indexSpan;
            param.points = new Vector3[4];
            // The angle is mirrored to Pi - teta before every intrados lookup, and the caller sees
            // the changed value through ref.
            teta = MathHelper.Pi - teta;
            param.Nodiquad = new List<Node>();
            param.nodeKeys = new int[4];
            for (int k = 0; k < PuntiEstradossoSpan.Count - 1; k++)
            {
                // Segments shorter than ToleranceNode are skipped so no quad gets a zero-length
                // edge.
                if ((PuntiEstradossoSpan[k] - PuntiEstradossoSpan[k + 1]).Length() < Operations.ToleranceNode)
                    continue;

                // Odd i puts the extrados corners at 1 and 2 and the intrados at 0 and 3; even i
                // swaps them, mirroring the corner order between the two halves.
                if (i % 2 != 0)
                {
                    param.points[1] = PuntiEstradossoSpan[k];
                    param.points[2] = PuntiEstradossoSpan[k + 1];

                    param.points[0] = ArcoMesher.GetIntradossoArchEllipse(param.points[1], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                        , span.Tb, span.Tt, teta);
                    param.points[3] = ArcoMesher.GetIntradossoArchEllipse(param.points[2], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                        , span.Tb, span.Tt, teta);
                    if (k == 0)//se i punti di intradosso del primo elemento coincidono con il punto di partenza dell'intero arco allora forzo la X del centro dell'ellisse
                        param.points[0] = new Vector3(centroEllisseIntradosso.X + Lintradosso / 2, centroEllisseIntradosso.Y, 0);
                }
                else
                {
                    param.points[0] = PuntiEstradossoSpan[k];
                    param.points[3] = PuntiEstradossoSpan[k + 1];

                    param.points[1] = ArcoMesher.GetIntradossoArchEllipse(param.points[0], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                        , span.Tb, span.Tt, teta);
                    param.points[2] = ArcoMesher.GetIntradossoArchEllipse(param.points[3], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                        , span.Tb, span.Tt, teta);
                    // Mirror of the odd case: the first intrados corner is pinned at z = 0, half
                    // of Lefficace left of the center; e.g. center X = 20, Lefficace = 10 gives X
                    // = 15.
                    if (k == 0)
                        param.points[1] = new Vector3(centroEllisseIntradosso.X - Lintradosso / 2, centroEllisseIntradosso.Y, 0);
                }

                AddSpanQuad(ref tempSortedElements, ref SpanElements, span.MaterialKey, ref param);

                // Adds a reinforcement layer under the arch: the intrados edge of the quad just
                // added becomes its outer edge, and its inner edge is offset by Treinf on both
                // sides.
                if (span.Treinf > 0)
                {
                    if (i % 2 != 0)
                    {
                        param.points[1] = getVector3(param.points[0]);
                        param.points[2] = getVector3(param.points[3]);

                        param.points[0] = ArcoMesher.GetIntradossoArchEllipse(param.points[1], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                            , span.Treinf, span.Treinf, teta);
                        param.points[3] = ArcoMesher.GetIntradossoArchEllipse(param.points[2], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                            , span.Treinf, span.Treinf, teta);
                    }
                    else
                    {
                        param.points[0] = getVector3(param.points[1]);
                        param.points[3] = getVector3(param.points[2]);

                        param.points[1] = ArcoMesher.GetIntradossoArchEllipse(param.points[0], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                            , span.Treinf, span.Treinf, teta);
                        param.points[2] = ArcoMesher.GetIntradossoArchEllipse(param.points[3], centroEllisseEstradosso, RxEstradosso, RzEstradosso
                            , span.Treinf, span.Treinf, teta);
                    }
                    AddSpanQuad(ref tempSortedElements, ref SpanElements, span.MaterialReinforcementKey, ref param);

                }

                // The impost block is built only under the first segment and only when the
                // springing is inclined.
                if (k == 0 && alfa != 0)
                {
                    if (i % 2 != 0)
                    {
                        //questo è un punto di intradosso
                        Vector4 vettorePiano = Operations.GetPlane(new Vector3(X2, centroEllisseIntradosso.Y, 0), Vector3.UnitX);
                        param.points[3] = param.points[1];
                        Ray intersezione = new Ray(param.points[3], Vector3.UnitX);
                        Operations.FindIntersectionRayAndPlane(vettorePiano, intersezione, out param.points[2]);
                        intersezione = new Ray(param.points[0], Vector3.UnitX);
                        Operations.FindIntersectionRayAndPlane(vettorePiano, intersezione, out param.points[1]);
                    }
                    else
                    {
                        //questo è un punto di intradosso
                        Vector4 vettorePiano = Operations.GetPlane(new Vector3(X1, centroEllisseIntradosso.Y, 0), Vector3.UnitX);
                        param.points[2] = param.points[0];
                        Ray intersezione = new Ray(param.points[2], Vector3.UnitX);
                        Operations.FindIntersectionRayAndPlane(vettorePiano, intersezione, out param.points[3]);
                        intersezione = new Ray(param.points[1], Vector3.UnitX);
                        Operations.FindIntersectionRayAndPlane(vettorePiano, intersezione, out param.points[0]);
                    }
                    // Row count is the block's height over QuadLengthMax, rounded by
                    // Operations.Arrotonda; e.g. 1.5 / 0.5 gives 3 rows.
                    int HNquad = Operations.Arrotonda(System.Math.Abs(param.points[3].Z - param.points[0].Z) / QuadLengthMax);
                    // Column count comes from the first tratto of the caller's traj_int, so that
                    // list must not be empty.
                    int Ncolonnereali = Colonne.First().N;
                    AreaMesher.Mesh(ct, ref tempSortedElements, param.points, HNquad, Ncolonnereali
                        , param.bridge.Key, param.bridge.TypeElem, span.MaterialPulvinoKey, param.zTop, param.zBot, param.WidthTop, param.WidthBottom);
                }
            }
        }
    }
}
