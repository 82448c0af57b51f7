/*
 * Meshes an arch bridge row, one half arch at a time, from a list of abscissae. AddBridgeRow2
 * walks consecutive abscissa pairs. Even pairs are left halves and odd pairs are right halves, two
 * per span. For each half it computes the ellipse data, calls a half-arch routine and then
 * AddMeshArco2. The half-arch routine fills the shared lists Righe, Colonne and
 * PuntiEstradossoSpan, and the arch ring mesh and the span's discretisation are built from them.
 * AddSemiArcoSx1 meshes the layered region above a half arch's extrados, bottom layer first, and
 * each modelled layer starts from the top edge of the one before.
 */
using ModelLibrary;
using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilityLibrary.Matematics;

namespace ModelManagement.Mesher
{
    public static partial class BridgeMesher
    {
        /// <summary>
        /// Builds one quad outline, contorno, per layer between X1 and X2 and meshes it against the
        /// ellipse. For each modelled layer it appends rows and columns to Righe and Colonne and
        /// merges sampled ellipse points into PuntiEstradossoSpan. Those lists are passed by
        /// reference, so they outlive the call. Corner order: 0 is the base at X1, 1 is the base on
        /// the arc side, 2 is the top on the arc side and 3 is the top at X1.
        /// </summary>
        private static void AddSemiArcoSx1(CancellationToken ct, ref Collections collections, Bridge bridge, ref SortedList<int, Element> tempSortedElements, ref float teta, ref bool trattocurvo, ref bool trattocurvoPrec, ref int stratoModellato, ref List<Microsoft.Xna.Framework.Vector3> PuntiEstradossoSpan, ref List<tratto> Righe, ref List<tratto> Colonne, int Nstrati, ModelLibrary.Wizard.Bridge.Elevations elevations, float zTop, float zBot, float WidthTop, float WidthBottom, float X1, float X2, float RxEstradosso, float RzEstradosso, Microsoft.Xna.Framework.Vector3 centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3 pointChiaveEstradosso, float Hmuro, int MaterialKeyTimpano)
        {
            int N2, N1, IdMatSolid, IdMatCable, IdMatTHERM;
            float z1, z2;
            Microsoft.Xna.Framework.Vector3[] contorno = new Microsoft.Xna.Framework.Vector3[4];
            List<Microsoft.Xna.Framework.Vector3> P1 = null, P2 = null, P3 = null;

            // Reflecting about Pi mirrors the angle across the ellipse's vertical axis. For
            // example, Pi/6 becomes 5Pi/6, so the cosine changes sign and the start point lies
            // left of the centre at the same height. Because teta is passed by reference, the
            // caller sees the reflected value.
            teta = Microsoft.Xna.Framework.MathHelper.Pi - teta;
            trattocurvoPrec = true;
            // With the count at zero, the first layer that passes the checks below takes the
            // first-layer branch.
            stratoModellato = 0;
            for (int strato = 1; strato <= Nstrati; strato++)
            {
                elevations.GetMaterialKey(strato, out IdMatSolid, out IdMatCable, out IdMatTHERM);
                // If the template under MaterialKeyTimpano exists and has purpose Triangle, it
                // replaces the solid and cable materials of every layer; the thermal key still
                // comes from elevations.
                if (collections.Templates.ContainsKey(MaterialKeyTimpano) && collections.Templates[MaterialKeyTimpano].PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.Triangle)
                {
                    IdMatSolid = MaterialKeyTimpano;
                    IdMatCable = MaterialKeyTimpano;
                }

                z1 = elevations.GetZ(X1, strato, Hmuro);
                z2 = elevations.GetZ(X2, strato, Hmuro);

                // Until a layer is modelled, the base is rebuilt each pass from the ellipse point
                // at teta, so skipped bottom layers leave the start unchanged. After that, the
                // base is the previous top, so adjacent layers share an edge.
                if (stratoModellato == 0)
                {
                    contorno[1] = new Microsoft.Xna.Framework.Vector3(RxEstradosso * (float)Math.Cos(teta), 0, RzEstradosso * (float)Math.Sin(teta)) + centroEllisseEstradosso;
                    contorno[0] = new Microsoft.Xna.Framework.Vector3(X1, contorno[1].Y, contorno[1].Z);
                    contorno[3] = new Microsoft.Xna.Framework.Vector3(X1, centroEllisseEstradosso.Y, z1);
                }
                else
                {
                    contorno[0] = contorno[3];
                    contorno[1] = contorno[2];
                    contorno[3] = new Microsoft.Xna.Framework.Vector3(X1, centroEllisseEstradosso.Y, z1);
                }

                Microsoft.Xna.Framework.Vector3 medioEsterno = new Microsoft.Xna.Framework.Vector3(X1, centroEllisseEstradosso.Y, z1);
                Microsoft.Xna.Framework.Vector3 estremoIntradosso = new Microsoft.Xna.Framework.Vector3(X2, centroEllisseEstradosso.Y, z2);
                Microsoft.Xna.Framework.Vector3 intersection1 = default, intersection2 = default;
                // Cuts the segment joining the layer's tops at X1 and X2 with the ellipse. Of the
                // hits, the one with the smaller X is kept only if it lies within X1..X2;
                // otherwise the layer is skipped without updating trattocurvoPrec. For example,
                // with hits at X=3 and X=7 and a range of 2 to 5, X=3 becomes corner 2.
                if (Operations.FindIntersectionLineAndEllipse(medioEsterno, estremoIntradosso, centroEllisseEstradosso, RxEstradosso, RzEstradosso, out intersection1, out intersection2) > 0)
                {
                    trattocurvo = true;
                    if (intersection1.X <= intersection2.X && X1 <= intersection1.X && intersection1.X <= X2)
                    {
                        contorno[2] = intersection1;
                    }
                    else if (intersection1.X >= intersection2.X && X1 <= intersection2.X && intersection2.X <= X2)
                    {
                        contorno[2] = intersection2;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    trattocurvo = false;
                    contorno[2] = new Microsoft.Xna.Framework.Vector3(X2, centroEllisseEstradosso.Y, z2);
                }

                // Once a layer has been modelled, contorno is already shifted when a layer is
                // skipped, so the next layer's base comes from corners 3 and 2 as they stand.
                if (Math.Abs(contorno[3].Z - contorno[0].Z) < Operations.ToleranceNode && Math.Abs(contorno[2].Z - contorno[1].Z) < Operations.ToleranceNode)
                {
                    continue;
                }
                // Also skips layers where either vertical side is shorter than ToleranceNode or
                // runs downward; such layers do not count in stratoModellato.
                if (contorno[3].Z - contorno[0].Z < Operations.ToleranceNode || contorno[2].Z - contorno[1].Z < Operations.ToleranceNode)
                {
                    continue;
                }
                stratoModellato++;

                if (stratoModellato == 1)
                {
                    // On the first modelled curved layer, the extrados is sampled from corner 1 to
                    // corner 2 at QuadLengthMax spacing. AddMesh1 joins those points to the
                    // vertical edge at X1 formed by corners 0 and 3.
                    if (trattocurvo)
                    {
                        Operations.GetPointsInEllipseEquiSpaced(contorno[1], contorno[2], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out P1);
                        // Union keeps each point once, in order of first appearance, so an arc end
                        // shared by adjacent layers is not duplicated.
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(P1).ToList();

                        List<Microsoft.Xna.Framework.Vector3> punti2 = new List<Microsoft.Xna.Framework.Vector3>();
                        punti2.Add(contorno[0]);
                        punti2.Add(contorno[3]);
                        AddMesh1(ct, ref collections, ref tempSortedElements, P1, punti2, QuadLengthMax, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false, out N1, out N2);

                        tratto colonna = new tratto();
                        colonna.p2 = punti2.Last();
                        colonna.p1 = P1.Last();
                        colonna.N = N2;

                        tratto riga = new tratto();
                        riga.p1 = P1.First();
                        riga.p2 = P1.Last();
                        riga.N = N1;

                        Righe.Add(riga);
                        Colonne.Add(colonna);
                    }
                    else if (!trattocurvo)
                    {
                        // With a straight top, the arc runs from the base point to
                        // pointChiaveEstradosso. AddMesh4 meshes it against the layer's top line
                        // above corners 1 and 2; note that its outputs arrive as N2, N1.
                        P1 = new List<Microsoft.Xna.Framework.Vector3>();
                        Operations.GetPointsInEllipseEquiSpaced(contorno[1], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out P1);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(P1).ToList();

                        List<Microsoft.Xna.Framework.Vector3> punti2 = new List<Microsoft.Xna.Framework.Vector3>();
                        punti2.Add(new Microsoft.Xna.Framework.Vector3(contorno[1].X, contorno[1].Y, elevations.GetZ(contorno[1].X, strato, Hmuro)));
                        punti2.Add(new Microsoft.Xna.Framework.Vector3(contorno[2].X, contorno[2].Y, elevations.GetZ(contorno[2].X, strato, Hmuro)));  // esterno
                        AddMesh4(ct, ref collections, ref tempSortedElements, P1, punti2, QuadLengthMax, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false, out N2, out N1);

                        Microsoft.Xna.Framework.Vector3 traccia2 = punti2.Last() - punti2.First();
                        traccia2.Normalize();
                        // scalareP is the arc chord projected on the top line's direction. Each
                        // arc segment is placed on the top line at its projected fraction; for
                        // example, points projecting to 0, 1 and 3 give breaks at t = 0, 1/3 and
                        // 1. P1 must therefore hold at least N2+1 points.
                        float scalareP = Microsoft.Xna.Framework.Vector3.Dot(P1.Last() - P1.First(), traccia2);
                        for (int j0 = 0; j0 < N2; j0++)
                        {
                            tratto colonna0 = new tratto();
                            colonna0.p2 = Microsoft.Xna.Framework.Vector3.Lerp(punti2.First(), punti2.Last(), Microsoft.Xna.Framework.Vector3.Dot(P1[j0] - P1[0], traccia2) / scalareP);
                            colonna0.p1 = Microsoft.Xna.Framework.Vector3.Lerp(punti2.First(), punti2.Last(), Microsoft.Xna.Framework.Vector3.Dot(P1[j0 + 1] - P1[0], traccia2) / scalareP);
                            colonna0.N = 1;
                            Colonne.Add(colonna0);
                        }

                        // P1 is reused as the quad from X1 to the arc start, between base height
                        // and layer elevation, with its corners in the same order as contorno.
                        P1.Clear();
                        P1.Add(contorno[0]);
                        P1.Add(contorno[1]);
                        P1.Add(new Microsoft.Xna.Framework.Vector3(contorno[1].X, contorno[1].Y, elevations.GetZ(contorno[1].X, strato, Hmuro)));
                        P1.Add(new Microsoft.Xna.Framework.Vector3(contorno[0].X, contorno[0].Y, elevations.GetZ(contorno[0].X, strato, Hmuro)));

                        // Divisions along X come from the shorter of the bottom and top edges, and
                        // Math.Max keeps at least one division. N1 still holds AddMesh4's count
                        // for the vertical side.
                        N2 = Math.Max(1, Operations.Arrotonda((Math.Min((P1[0] - P1[1]).Length(), (P1[2] - P1[3]).Length())) / QuadLengthMax));
                        AddMesh3(ct, ref collections, ref tempSortedElements, P1, N1, N2, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false);

                        // The column is the quad's top edge and the row is its vertical edge at
                        // the arc start; both are appended after the unit columns.
                        tratto colonna = new tratto();
                        colonna.p2 = P1[3];
                        colonna.p1 = P1[2];
                        colonna.N = N2;

                        tratto riga = new tratto();
                        riga.p1 = P1[1];
                        riga.p2 = P1[2];
                        riga.N = N1;

                        Righe.Add(riga);
                        Colonne.Add(colonna);
                    }
                }
                else
                {
                    if (trattocurvo && trattocurvoPrec)   // strato arco
                    {
                        // The arc is sampled from the shared base to the new top on the ellipse.
                        // KMesh2 is corner 1 raised to this layer's elevation, and AddMesh2 meshes
                        // between the arc points and it.
                        Operations.GetPointsInEllipseEquiSpaced(contorno[1], contorno[2], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out P2);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(P2).ToList();
                        Microsoft.Xna.Framework.Vector3 KMesh2 = contorno[1];
                        KMesh2.Z = elevations.GetZ(contorno[1].X, strato, Hmuro);
                        AddMesh2(ct, ref collections, ref tempSortedElements, P2, KMesh2, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false, out N1, out N2);

                        tratto colonna = new tratto();
                        colonna.p2 = KMesh2;
                        colonna.p1 = P2.Last();
                        colonna.N = N2;

                        tratto riga = new tratto();
                        riga.p1 = P2.First();
                        riga.p2 = P2.Last();
                        riga.N = N1;

                        Righe.Add(riga);
                        Colonne.Add(colonna);

                        // Adds one strip of quads per earlier column (the first stratoModellato-1
                        // entries of Colonne) between the previous and current elevations. Each
                        // strip uses the column's own N along X and AddMesh2's N1 across the
                        // layer. The strip corners run lower X2, lower X1, upper X1, upper X2.
                        for (int j1 = 1; j1 < stratoModellato; j1++)
                        {
                            P2 = new List<Microsoft.Xna.Framework.Vector3>();
                            float X1j1 = Colonne[j1 - 1].p1.X;
                            float X2j1 = Colonne[j1 - 1].p2.X;
                            N2 = Colonne[j1 - 1].N;
                            P2.Add(new Microsoft.Xna.Framework.Vector3(X2j1, centroEllisseEstradosso.Y, elevations.GetZ(X2j1, strato - 1, Hmuro)));
                            P2.Add(new Microsoft.Xna.Framework.Vector3(X1j1, centroEllisseEstradosso.Y, elevations.GetZ(X1j1, strato - 1, Hmuro)));
                            P2.Add(new Microsoft.Xna.Framework.Vector3(X1j1, centroEllisseEstradosso.Y, elevations.GetZ(X1j1, strato, Hmuro)));
                            P2.Add(new Microsoft.Xna.Framework.Vector3(X2j1, centroEllisseEstradosso.Y, elevations.GetZ(X2j1, strato, Hmuro)));
                            AddMesh3(ct, ref collections, ref tempSortedElements, P2, N1, N2, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false);
                        }
                    }
                    else if (!trattocurvo && trattocurvoPrec)
                    {
                        // On a curved-to-straight transition, the arc continues from the base to
                        // the springing point. AddMesh4 then meshes it against the line from above
                        // the arc's first point to corner 2.
                        Operations.GetPointsInEllipseEquiSpaced(contorno[1], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out P3);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(P3).ToList();

                        List<Microsoft.Xna.Framework.Vector3> punti2 = new List<Microsoft.Xna.Framework.Vector3>();
                        punti2.Add(new Microsoft.Xna.Framework.Vector3(P3[0].X, P3[0].Y, elevations.GetZ(P3[0].X, strato, Hmuro)));
                        punti2.Add(contorno[2]);
                        AddMesh4(ct, ref collections, ref tempSortedElements, P3, punti2, QuadLengthMax, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false, out N2, out N1);

                        Microsoft.Xna.Framework.Vector3 traccia1 = punti2.Last() - punti2.First();
                        traccia1.Normalize();
                        float scalareP = Microsoft.Xna.Framework.Vector3.Dot(P3.Last() - P3.First(), traccia1);
                        for (int j0 = 0; j0 < N2; j0++)
                        {
                            tratto colonna0 = new tratto();
                            colonna0.p2 = Microsoft.Xna.Framework.Vector3.Lerp(punti2.First(), punti2.Last(), Microsoft.Xna.Framework.Vector3.Dot(P3[j0] - P3[0], traccia1) / scalareP);
                            colonna0.p1 = Microsoft.Xna.Framework.Vector3.Lerp(punti2.First(), punti2.Last(), Microsoft.Xna.Framework.Vector3.Dot(P3[j0 + 1] - P3[0], traccia1) / scalareP);
                            colonna0.N = 1;
                            Colonne.Add(colonna0);
                        }

                        // As in the curved branch, but the strips take N1 from AddMesh4.
                        for (int j1 = 1; j1 < stratoModellato; j1++)
                        {
                            P3 = new List<Microsoft.Xna.Framework.Vector3>();
                            float X1j1 = Colonne[j1 - 1].p1.X;
                            float X2j1 = Colonne[j1 - 1].p2.X;
                            N2 = Colonne[j1 - 1].N;
                            P3.Add(new Microsoft.Xna.Framework.Vector3(X2j1, centroEllisseEstradosso.Y, elevations.GetZ(X2j1, strato - 1, Hmuro)));
                            P3.Add(new Microsoft.Xna.Framework.Vector3(X1j1, centroEllisseEstradosso.Y, elevations.GetZ(X1j1, strato - 1, Hmuro)));
                            P3.Add(new Microsoft.Xna.Framework.Vector3(X1j1, centroEllisseEstradosso.Y, elevations.GetZ(X1j1, strato, Hmuro)));
                            P3.Add(new Microsoft.Xna.Framework.Vector3(X2j1, centroEllisseEstradosso.Y, elevations.GetZ(X2j1, strato, Hmuro)));
                            AddMesh3(ct, ref collections, ref tempSortedElements, P3, N1, N2, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false);
                        }
                    }
                    else
                    {
                        // Reached when both this layer and the previous one are straight, or when
                        // a curved layer follows a straight one. The arc-side height sets one
                        // division count, and every column gets a strip with it. Nothing new is
                        // recorded, so later layers reuse the same columns.
                        N2 = Math.Max(1, Operations.Arrotonda((contorno[1] - contorno[2]).Length() / QuadLengthMax));
                        for (int j1 = 0; j1 < Colonne.Count; j1++)
                        {
                            List<Microsoft.Xna.Framework.Vector3> punti = new List<Microsoft.Xna.Framework.Vector3>();
                            float X1j1 = Colonne[j1].p1.X;
                            float X2j1 = Colonne[j1].p2.X;
                            N1 = Colonne[j1].N;
                            punti.Add(new Microsoft.Xna.Framework.Vector3(X2j1, centroEllisseEstradosso.Y, elevations.GetZ(X2j1, strato - 1, Hmuro)));
                            punti.Add(new Microsoft.Xna.Framework.Vector3(X1j1, centroEllisseEstradosso.Y, elevations.GetZ(X1j1, strato - 1, Hmuro)));
                            punti.Add(new Microsoft.Xna.Framework.Vector3(X1j1, centroEllisseEstradosso.Y, elevations.GetZ(X1j1, strato, Hmuro)));
                            punti.Add(new Microsoft.Xna.Framework.Vector3(X2j1, centroEllisseEstradosso.Y, elevations.GetZ(X2j1, strato, Hmuro)));
                            // The counts are swapped relative to the strips above, so the column's
                            // N is again the second count.
                            AddMesh3(ct, ref collections, ref tempSortedElements, punti, N2, N1, bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, IdMatSolid, IdMatCable, IdMatTHERM, elevations.isBridgeModelingExplicit(strato), false);

                        }
                    }
                }

                // Only modelled layers reach this line, so trattocurvoPrec always reflects the
                // last modelled layer.
                trattocurvoPrec = trattocurvo;
            }
            // When layers 1, 2 and 3 are all non-explicit, only the first extrados point is kept;
            // the list must be non-empty here or indexing throws.
            if (!elevations.isBridgeModelingExplicit(1) && !elevations.isBridgeModelingExplicit(2) && !elevations.isBridgeModelingExplicit(3))
            {
                Microsoft.Xna.Framework.Vector3 aux = PuntiEstradossoSpan[0];
                PuntiEstradossoSpan.Clear();
                PuntiEstradossoSpan.Add(aux);
            }
        }

        /// <summary>
        /// For the row at depth Y, each abscissa interval is one half arch. The half-arch call
        /// refills Righe, Colonne and PuntiEstradossoSpan; AddMeshArco2 meshes the ring from them;
        /// and the first column sets the span's DiscrLeft or DiscrRight.
        /// </summary>
        private static void AddBridgeRow2(CancellationToken ct, ref SortedList<int, Element> tempSortedElements, ref List<Element> SpanElements, ref Collections collections, ref Bridge bridge, List<ModelLibrary.Wizard.Bridge.Span> spanList, List<float> Abscissa, ModelLibrary.Wizard.Bridge.BackFill backfill, int Nstrati, float zTop, float zBot, float WidthTop, float WidthBottom, float Y, Microsoft.Xna.Framework.Vector3 normale, float Hmuro, int MaterialKeyTimpano)
        {
            float X1, X2;
            Microsoft.Xna.Framework.Vector3 centroEsterno, centroEllisseEstradosso, centroEllisseIntradosso;
            float Rxi, Rzi, Li, Ai;
            Microsoft.Xna.Framework.Vector3 pointChiaveEstradosso;
            bool NOTCHECK = false, v0_MESH = false;
            // stratoModellato, NOTCHECK and v0_MESH are declared once and passed by reference to
            // every half-arch call without being reset, so whatever one half leaves in them
            // carries into the next.
            int stratoModellato = 0;
            v0_MESH = true;
            List<tratto> Righe = new List<tratto>();
            List<tratto> Colonne = new List<tratto>();
            List<Microsoft.Xna.Framework.Vector3> PuntiEstradossoSpan = new List<Microsoft.Xna.Framework.Vector3>();
            List<Microsoft.Xna.Framework.Vector3> PuntiMesh1rigaCommon = null;

            // The span is read before K advances, so intervals 0 and 1 use spanList[0], and
            // intervals 2 and 3 use spanList[1]. AddMeshArco2 also receives K by reference.
            int K = 0;
            for (int j0 = 0; j0 < Abscissa.Count - 1; j0++)
            {
                Colonne.Clear();
                Righe.Clear();
                ModelLibrary.Wizard.Bridge.Span span = spanList[K];
                if ((j0 + 1) % 2 == 0)
                {
                    K++;
                }
                PuntiEstradossoSpan.Clear();
                X1 = Abscissa[j0];
                X2 = Abscissa[j0 + 1];

                if (j0 % 2 == 0)      // Sx
                {
                    Ai = span.Asx;
                    Li = span.L1i;
                    Rxi = span.RxEstradossoSX;
                    Rzi = span.RzEstradossoSX;
                    centroEllisseIntradosso = new Microsoft.Xna.Framework.Vector3(ModelLibrary.Model.wizardBridge.getCenterXSpanSX(span), Y, ModelLibrary.Model.wizardBridge.getCenterZSpanIntradossoSX(span));
                    centroEsterno = new Microsoft.Xna.Framework.Vector3(ModelLibrary.Model.wizardBridge.getCenterXSpanSX(span), Y, ModelLibrary.Model.wizardBridge.getCenterZSpanEstradossoSX(span));
                    // Raising the centre by Rzi gives the top of the ellipse centred at
                    // centroEsterno, which is where the sampling further down stops.
                    centroEllisseEstradosso = centroEsterno + Microsoft.Xna.Framework.Vector3.UnitZ * Rzi;

                    Microsoft.Xna.Framework.Vector3? intersection1, intersection2;
                    // true selects the left half; both results are passed on unchanged.
                    ModelLibrary.Model.wizardBridge.GetPuntoTangenza(span, true, out intersection1, out intersection2);
                    // the extrados springing of this half (left of the centre here), in this row's plane
                    pointChiaveEstradosso = ModelLibrary.Model.wizardBridge.GetPointEllipse(Rxi, Rzi, centroEsterno.X, centroEsterno.Z, -span.L1e) + Microsoft.Xna.Framework.Vector3.UnitY * Y;

                    AddSemiArcoSx2(ct, ref collections, bridge, ref tempSortedElements, ref NOTCHECK, ref v0_MESH, ref stratoModellato, ref PuntiEstradossoSpan, ref Righe, ref Colonne, Nstrati, backfill, zTop, zBot, WidthTop, WidthBottom, X1, X2, Rxi, Rzi, centroEsterno, centroEllisseEstradosso, Hmuro, MaterialKeyTimpano, intersection1, intersection2, pointChiaveEstradosso);
                }
                else
                {
                    Ai = span.Adx;
                    Li = span.L2i;
                    Rxi = span.RxEstradossoDX;
                    Rzi = span.RzEstradossoDX;
                    centroEllisseIntradosso = new Microsoft.Xna.Framework.Vector3(ModelLibrary.Model.wizardBridge.getCenterXSpanDX(span), Y, ModelLibrary.Model.wizardBridge.getCenterZSpanIntradossoDX(span));
                    centroEsterno = new Microsoft.Xna.Framework.Vector3(ModelLibrary.Model.wizardBridge.getCenterXSpanDX(span), Y, ModelLibrary.Model.wizardBridge.getCenterZSpanEstradossoDX(span));
                    centroEllisseEstradosso = centroEsterno + Microsoft.Xna.Framework.Vector3.UnitZ * Rzi;

                    Microsoft.Xna.Framework.Vector3? intersection1, intersection2;
                    ModelLibrary.Model.wizardBridge.GetPuntoTangenza(span, false, out intersection1, out intersection2);
                    // The right half uses +L2e, while the left uses -L1e, placing the springing
                    // points on either side of the centre X.
                    pointChiaveEstradosso = ModelLibrary.Model.wizardBridge.GetPointEllipse(Rxi, Rzi, centroEsterno.X, centroEsterno.Z, span.L2e) + Microsoft.Xna.Framework.Vector3.UnitY * Y;

                    AddSemiArcoDx2(ct, ref collections, bridge, ref tempSortedElements, ref NOTCHECK, ref v0_MESH, ref stratoModellato, ref PuntiEstradossoSpan, ref Righe, ref Colonne, Nstrati, backfill, zTop, zBot, WidthTop, WidthBottom, X1, X2, Rxi, Rzi, centroEsterno, centroEllisseEstradosso, Hmuro, MaterialKeyTimpano, intersection1, intersection2, pointChiaveEstradosso);
                }

                // If the collected points stop below the ellipse top, sampling continues up to it,
                // and Union drops the shared endpoint. Last() throws if the half-arch routine left
                // the list empty.
                if (PuntiEstradossoSpan.Last().Z < centroEllisseEstradosso.Z)  // Punto finale dell'arco non simmetrico
                {
                    Operations.GetPointsInEllipseEquiSpaced(PuntiEstradossoSpan.Last(), centroEllisseEstradosso, Rxi, Rzi, centroEsterno, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out PuntiMesh1rigaCommon);
                    PuntiEstradossoSpan = PuntiEstradossoSpan.Union(PuntiMesh1rigaCommon).ToList();
                }

                // The starting angle is that of the extrados springing point, its X taken from the
                // ellipse centre over Rxi, rounded to 6 digits by Operations.Acos.
                float angoloEstremoArco = Operations.Acos((pointChiaveEstradosso.X - centroEsterno.X) / Rxi, 6);   // calcolo l'angolo iniziale   
                // Colonne is passed to AddMeshArco2 exactly as the half-arch routine filled it,
                // and the angle is passed by reference.
                AddMeshArco2(ct, ref collections, bridge, span, ref SpanElements, ref tempSortedElements, ref angoloEstremoArco, ref PuntiEstradossoSpan, ref K, j0, X1, X2, Rxi, Rzi, Li, Ai, centroEsterno, centroEllisseIntradosso, normale, zTop, zBot, WidthTop, WidthBottom, Colonne);

                // Suddivisione mesh arco in radiali
                if (j0 % 2 != 0)
                {
                    // First() needs at least one column; Math.Max keeps the discretisation at 1 or
                    // more even if that column's N is zero.
                    span.DiscrRight = Math.Max(1, Colonne.First().N); // la div è stata impostata durante la mesh della riga intradossale dello span
                }
                else
                {
                    span.DiscrLeft = Math.Max(1, Colonne.First().N);
                }
            }
        }
    }
}
