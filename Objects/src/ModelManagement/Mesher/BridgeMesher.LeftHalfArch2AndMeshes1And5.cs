/*
 * Meshes the backfill layers that rest on an elliptic extrados into quads, one layer at a time
 * from the bottom up. AddSemiArcoSx2 builds a four-corner outline for each layer from the backfill
 * surface heights and skips layers with no thickness. It meshes the first layer against the
 * sampled arc through AddMesh1, or through AddMesh4 and AddMesh3. It records horizontal spans with
 * their division counts in Colonne, and arc or side rows in Righe. Each upper layer extrudes the
 * recorded spans from the surface below up to its own, so nodes line up across layers, and sampled
 * extrados points accumulate in PuntiEstradossoSpan. AddMesh1 and AddMesh5 split the strip between
 * a polyline and a straight segment into one quad per polyline segment and pass each quad to
 * AreaMesher.Mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
    public static partial class BridgeMesher
    {
        /// <summary>
        /// Costruisce la porzione semiarco2 nel caso generale (semiarco 1 oltre il quale il backfill cambia i materiali)
        /// </summary>
        /// <param name="Righe">Salvo vuoto: dimensione coincidente con il numero di strati di terreno</param>
        /// <param name="Colonne">Salvo vuoto: dimensione coincidente con il numero di strati di terreno</param>
        private static void AddSemiArcoSx2(System.Threading.CancellationToken ct, ref Collections Modello,  Bridge Bridge, ref System.Collections.Generic.SortedList<int, Element> TempSortedElements, ref bool Trattocurvo, ref bool trattocurvoPrec, ref int StratoModellato, ref System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> PuntiEstradossoSpan, ref System.Collections.Generic.List<tratto> Righe, ref System.Collections.Generic.List<tratto> Colonne, int Nstrati, ModelLibrary.Wizard.Bridge.BackFill Backfill, float zTop, float zBot, float WidthTop, float WidthBottom, float X1, float X2, float RxEstradosso, float RzEstradosso, Microsoft.Xna.Framework.Vector3 centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3 pointChiaveEstradosso, float Hmuro, int MaterialKeyTimpano, Microsoft.Xna.Framework.Vector3? Pte, Microsoft.Xna.Framework.Vector3? PtIntersez, Microsoft.Xna.Framework.Vector3 P1e)
        {
            // N and M carry the division counts returned by the meshing helpers. Which of them
            // means polyline segments and which means cross divisions depends on the out order of
            // each call, so check that order at every call site.
            int N = 0;
            int M = 0;
            // Corners of the current layer: 0 is the bottom and 3 the top at X1, 2 is the top at
            // X2, and 1 is the bottom on the other side (P1e for the first layer). Later layers
            // take the previous top 3 and 2 as their bottom 0 and 1, so the stack stays
            // conforming.
            Microsoft.Xna.Framework.Vector3[] Ptot = new Microsoft.Xna.Framework.Vector3[4];

            int Infill;
            int NaturalMaterial;
            int KeyWrapper;

            // trattocurvoPrec starts true, so the first modelled layer above a curved or skipped
            // first layer takes the curved-below branch. StratoModellato counts only the layers
            // that pass the thickness checks.
            trattocurvoPrec = true;
            StratoModellato = 0;
            // Layers must be processed from 1 upward, because each layer's bottom corners and
            // columns come from the layer below.
            for (int i = 1; i <= Nstrati; i++)
            {
                Backfill.GetMaterialKey(i, out Infill, out NaturalMaterial, out KeyWrapper);
                // When the spandrel material key names an Infill template, it replaces both the
                // infill and the natural material for every layer; KeyWrapper stays as the
                // backfill gives it.
                if (Modello.Templates.ContainsKey(MaterialKeyTimpano) && Modello.Templates[MaterialKeyTimpano].PurposeType == PurposeTypeEnum.Infill)
                {
                    Infill = MaterialKeyTimpano;
                    NaturalMaterial = MaterialKeyTimpano;
                }

                // Z1 and Z2 are the top of layer i at the two ends. X1 and X2 are value
                // parameters, so the overrides below persist into later iterations but never reach
                // the caller.
                float Z1 = Backfill.GetZ(X1, i, Hmuro);
                float Z2 = Backfill.GetZ(X2, i, Hmuro);

                #region --- ESTEMO LA SEZIONE ---
                if (i == 1)
                {//primo livello
                    // For the first layer, the ends snap to the intersection point and to Pte when
                    // those are given, taking their Z as well.
                    if (PtIntersez != null)
                    {
                        X1 = ((Vector3)PtIntersez).X;
                        Z1 = ((Vector3)PtIntersez).Z;
                    }
                    if (Pte != null)
                    {
                        X2 = ((Vector3)Pte).X;
                        Z2 = ((Vector3)Pte).Z;
                    }
                    // The first layer's bottom runs from P1e to the same height at X1, while its
                    // top corners take the Y of the ellipse centre.
                    Ptot[1] = P1e;
                    Ptot[0] = new Microsoft.Xna.Framework.Vector3(X1, Ptot[1].Y, Ptot[1].Z);

                    Ptot[2] = new Microsoft.Xna.Framework.Vector3(X2, centroEllisseEstradosso.Y, Z2);
                    Ptot[3] = new Microsoft.Xna.Framework.Vector3(X1, centroEllisseEstradosso.Y, Z1);
                    // Only the first layer can be curved, and only when Pte is given; every later
                    // layer sets Trattocurvo to false.
                    Trattocurvo = Pte != null;
                }
                else
                {//supponiamo di poterli allineare all’INTRADOSSO Z di gìmmessa
                    // From layer 2 up, each end keeps its X while Z is read from the layer
                    // surface, so the side edges stay vertical. Pte moves X2 only at layer 2, and
                    // X2 keeps that value afterwards.
                    if (PtIntersez != null)
                    {
                        X1 = ((Vector3)PtIntersez).X;
                        Z1 = Backfill.GetZ(X1, i, Hmuro);
                    }
                    if (i == 2 && Pte != null)
                    {
                        X2 = ((Vector3)Pte).X;
                        Z2 = Backfill.GetZ(X2, i, Hmuro);
                    }
                    //copia i nodi precedenti
                    Ptot[0] = Ptot[3];
                    Ptot[1] = Ptot[2];

                    Ptot[2] = new Microsoft.Xna.Framework.Vector3(X2, centroEllisseEstradosso.Y, Z2);
                    Ptot[3] = new Microsoft.Xna.Framework.Vector3(X1, centroEllisseEstradosso.Y, Z1);
                    Trattocurvo = false;
                }

                // A layer whose top coincides with its bottom on both sides has no thickness and
                // is skipped. The continue bypasses the trattocurvoPrec update at the end of the
                // loop, but Ptot already holds this layer's top, so the next layer starts from it.
                if (Math.Abs(Ptot[3].Z - Ptot[0].Z) < Operations.ToleranceNode && Math.Abs(Ptot[2].Z - Ptot[1].Z) < Operations.ToleranceNode)
                {
                    //i punti giacciono su una linea inclinata
                    continue;
                }
                #endregion

                // Zero or negative thickness on either side also skips the layer, so only quads
                // taller than ToleranceNode at both ends get meshed.
                if (Ptot[3].Z - Ptot[0].Z < Operations.ToleranceNode)
                {
                    continue;
                }

                if (Ptot[2].Z - Ptot[1].Z < Operations.ToleranceNode)
                {
                    continue;
                }

                // StratoModellato is incremented before meshing, so inside the branches below it
                // already counts the current layer. The cv loops therefore cover the
                // StratoModellato − 1 earlier entries.
                StratoModellato += 1;

                tratto riga;
                tratto colonna;

                if (i == 1)
                { // primo strato
                    //--- ESTRADOSSO SCIAGURATO ChE CI OBBLIGA A EXTRUDERE IN UN CERTO MODO
                    //--- Abbiamo un problema: Qualunque foglia ha una punta e faremo un exturde su un piano che deve rispettare le punte delle foglie...
                    if (Trattocurvo)
                    {
                        //Fill the list with all points needed to draw the area
                        System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points1 = null;
                        // Samples the elliptic extrados from P1e to Ptot[2], spaced by
                        // QuadLengthMax. Union appends only points not already in the list,
                        // compared by exact Vector3 equality.
                        Operations.GetPointsInEllipseEquiSpaced(Ptot[1], Ptot[2], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ,  QuadLengthMax, out Points1);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(Points1).ToList();

                        System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points2 = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3>();
                        // The straight edge Ptot[0]–Ptot[3] rises at X1 from P1e's height to the
                        // layer top. AddMesh1 fans one quad per arc segment between this edge and
                        // the arc.
                        Points2.Add(Ptot[0]);
                        Points2.Add(Ptot[3]);

                        //Allarga i millimetri sul bordo della foglia di sotto, quindi questa mesh cresce a partire dal basso
                        AddMesh1(ct, ref Modello, ref TempSortedElements, Points1, Points2, QuadLengthMax, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false, out N, out M);

                        // colonna records the layer top from Ptot[3] to the arc end with M cross
                        // divisions, so upper layers can extrude it with matching nodes. riga
                        // records the arc with its N segments.
                        colonna = new tratto();
                        colonna.p2 = Points2.Last();
                        colonna.p1 = Points1.Last();
                        colonna.N = M;

                        riga = new tratto();
                        riga.p1 = Points1.First();
                        riga.p2 = Points1.Last();
                        riga.N = N;
                    }
                    else
                    {
                        System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points1 = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3>();
                        // Here the arc runs from Ptot[1] to the crown point pointChiaveEstradosso
                        // rather than to Ptot[2]. Points2 lies on the layer-1 surface, above the X
                        // of Ptot[1] and of Ptot[2].
                        Operations.GetPointsInEllipseEquiSpaced(Ptot[1], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out Points1);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(Points1).ToList();

                        System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points2 = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3>();
                        Points2.Add(new Microsoft.Xna.Framework.Vector3(Ptot[1].X, Ptot[1].Y, Backfill.GetZ(Ptot[1].X, i, Hmuro)));
                        Points2.Add(new Microsoft.Xna.Framework.Vector3(Ptot[2].X, Ptot[2].Y, Backfill.GetZ(Ptot[2].X, i, Hmuro)));

                        AddMesh4(ct, ref Modello, ref TempSortedElements, Points1, Points2, QuadLengthMax, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false, out M, out N);

                        // Each arc node is projected onto the surface line and mapped
                        // proportionally along Points2, so every column sits straight above its
                        // arc segment. Example: Points2 runs 4 along X and the arc chord runs 2
                        // along X, giving DistanzaTotale1 = 2; a node 1 along X maps to t = 0.5,
                        // the point 2 along the surface.
                        Microsoft.Xna.Framework.Vector3 itot = Points2.Last() - Points2.First();
                        itot.Normalize();
                        float DistanzaTotale1 = Microsoft.Xna.Framework.Vector3.Dot(Points1.Last() - Points1.First(), itot);

                        // Adds one single-division column per arc segment. The loop reads
                        // Points1[j + 1], so M must not exceed Points1.Count − 1.
                        for (int j = 0; j < M; j++)
                        {
                            colonna = new tratto();
                            colonna.p2 = Microsoft.Xna.Framework.Vector3.Lerp(Points2.First(), Points2.Last(), Microsoft.Xna.Framework.Vector3.Dot(Points1[j] - Points1[0], itot) / DistanzaTotale1);
                            colonna.p1 = Microsoft.Xna.Framework.Vector3.Lerp(Points2.First(), Points2.Last(), Microsoft.Xna.Framework.Vector3.Dot(Points1[j + 1] - Points1[0], itot) / DistanzaTotale1);
                            colonna.N = 1;
                            Colonne.Add(colonna);
                        }

                        // Points1 is reused for the band under the surface, in this order: its
                        // bottom edge Ptot[0] and Ptot[1], then the surface points above Ptot[1]
                        // and Ptot[0].
                        Points1.Clear();
                        Points1.Add(Ptot[0]);
                        Points1.Add(Ptot[1]);
                        Points1.Add(new Microsoft.Xna.Framework.Vector3(Ptot[1].X, Ptot[1].Y, Backfill.GetZ(Ptot[1].X, i, Hmuro)));
                        Points1.Add(new Microsoft.Xna.Framework.Vector3(Ptot[0].X, Ptot[0].Y, Backfill.GetZ(Ptot[0].X, i, Hmuro)));

                        // Number of horizontal divisions for the band between the arch outline and
                        // the layer-1 surface (its side edges take the N rows of the arch mesh),
                        // from the shorter of its bottom and top edges, never below 1. Example:
                        // edges of 2.5 and 3.0 with QuadLengthMax 0.5 give 2.5 / 0.5 = 5 divisions.
                        M = Math.Max(1, Operations.Arrotonda((double)(Math.Min((Points1[0] - Points1[1]).Length(), (Points1[2] - Points1[3]).Length()) / QuadLengthMax)));
                        AddMesh3(ct, ref Modello, ref TempSortedElements, Points1, N, M, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false);

                        // colonna spans the surface above the band with M divisions, and riga is
                        // the band's side at Ptot[1].X with N divisions.
                        colonna = new tratto();
                        colonna.p2 = Points1[3];
                        colonna.p1 = Points1[2];
                        colonna.N = M;

                        riga = new tratto();
                        riga.p1 = Points1[1];
                        riga.p2 = Points1[2];
                        riga.N = N;
                    }

                    //--- ESTRADOSSO SCIAGURATO TUTTE LE RIGHE hanno lo stesso N = numero di millimetri orizzontali
                    Righe.Add(riga);
                    // In the non-curved case Colonne already holds the per-segment columns added
                    // above, so the band column is appended after them.
                    Colonne.Add(colonna);
                }
                else
                { // non è il primo strato, qua non si ridiscute l'Estradosso, quindi si cresce.
                    if (Trattocurvo && trattocurvoPrec)
                    {
                        //Fill the list with all points needed to draw the area
                        List<Microsoft.Xna.Framework.Vector3> Points1 = null;
                        Operations.GetPointsInEllipseEquiSpaced(Ptot[1], Ptot[2], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out Points1);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(Points1).ToList();

                        //Allarga i millimetri sul bordo della foglia di sotto, quindi questa mesh cresce a partire dal basso
                        Microsoft.Xna.Framework.Vector3 a1 = Ptot[1];
                        a1.Z = Backfill.GetZ(Ptot[1].X, i, Hmuro);
                        AddMesh2(ct, ref Modello, ref TempSortedElements, Points1, a1, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false, out M, out N);

                        colonna = new tratto();
                        colonna.p2 = a1;
                        colonna.p1 = Points1.Last();
                        colonna.N = N;

                        riga = new tratto();
                        riga.p1 = Points1.First();
                        riga.p2 = Points1.Last();
                        riga.N = M;

                        //--- ESTRADOSSO SCIAGURATO TUTTE LE RIGHE hanno lo stesso N = numero di millimetri orizzontali
                        Righe.Add(riga);
                        Colonne.Add(colonna);


                        for (int cg = 1; cg < StratoModellato; cg++)
                        {
                            Points1 = new List<Microsoft.Xna.Framework.Vector3>();
                            float x1 = Colonne[cg - 1].p1.X;
                            float x2 = Colonne[cg - 1].p2.X;
                            N = Colonne[cg - 1].N;
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x2, centroEllisseEstradosso.Y, Backfill.GetZ(x2, i - 1, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x1, centroEllisseEstradosso.Y, Backfill.GetZ(x1, i - 1, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x1, centroEllisseEstradosso.Y, Backfill.GetZ(x1, i, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x2, centroEllisseEstradosso.Y, Backfill.GetZ(x2, i, Hmuro)));

                            AddMesh3(ct, ref Modello, ref TempSortedElements, Points1, M, N, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false);
                        }
                    }
                    else if (!Trattocurvo && trattocurvoPrec)
                    {
                        //--- ESTRADOSSO SCIAGURATO ChE CI OBBLIGA A EXTRUDERE IN UN CERTO MODO

                        //Fill the list with all points needed to draw the area
                        List<Microsoft.Xna.Framework.Vector3> Points1 = null;
                        // Runs for the first modelled layer above a curved or skipped first layer.
                        // The arc from Ptot[1] to the crown is meshed against the straight line
                        // that goes from the layer-i surface above the arc start to Ptot[2].
                        Operations.GetPointsInEllipseEquiSpaced(Ptot[1], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Microsoft.Xna.Framework.Vector3.UnitX, Microsoft.Xna.Framework.Vector3.UnitY, Microsoft.Xna.Framework.Vector3.UnitZ, QuadLengthMax, out Points1);
                        PuntiEstradossoSpan = PuntiEstradossoSpan.Union(Points1).ToList();

                        List<Microsoft.Xna.Framework.Vector3> Points2 = new List<Microsoft.Xna.Framework.Vector3>();
                        Points2.Add(new Microsoft.Xna.Framework.Vector3(Points1[0].X, Points1[0].Y, Backfill.GetZ(Points1[0].X, i, Hmuro)));
                        Points2.Add(Ptot[2]);

                        // Here AddMesh4's out values land as N then M, the reverse of the
                        // first-layer call. N bounds the column loop below, and M becomes the
                        // vertical division count in the cv loop.
                        AddMesh4(ct, ref Modello, ref TempSortedElements, Points1, Points2, QuadLengthMax, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false, out N, out M);

                        //Lerp in maniera da non avere colonne storte...
                        Microsoft.Xna.Framework.Vector3 itot = Points2.Last() - Points2.First();
                        itot.Normalize();
                        float DistanzaTotale1 = Microsoft.Xna.Framework.Vector3.Dot(Points1.Last() - Points1.First(), itot);

                        //riassesto le colonne
                        for (int GlassIndex = 0; GlassIndex < N; GlassIndex++)
                        {
                            colonna = new tratto();
                            // Uses the same proportional projection as the first layer. Reading
                            // Points1[GlassIndex + 1] requires N ≤ Points1.Count − 1.
                            colonna.p2 = Microsoft.Xna.Framework.Vector3.Lerp(Points2.First(), Points2.Last(), Microsoft.Xna.Framework.Vector3.Dot(Points1[GlassIndex] - Points1[0], itot) / DistanzaTotale1);
                            colonna.p1 = Microsoft.Xna.Framework.Vector3.Lerp(Points2.First(), Points2.Last(), Microsoft.Xna.Framework.Vector3.Dot(Points1[GlassIndex + 1] - Points1[0], itot) / DistanzaTotale1);
                            colonna.N = 1;
                            Colonne.Add(colonna);
                        }

                        //cresce in verticale, quindi si allargano i millimetri sui bordi
                        for (int cv = 1; cv < StratoModellato; cv++)
                        {
                            // Extrudes the first StratoModellato − 1 recorded columns from the
                            // surface of layer i − 1 to that of layer i, keeping each column's X
                            // range and N divisions so nodes match the layer below. For example,
                            // at the second modelled layer only Colonne[0] is extruded.
                            Points1 = new List<Microsoft.Xna.Framework.Vector3>();
                            float x1 = Colonne[cv - 1].p1.X;
                            float x2 = Colonne[cv - 1].p2.X;
                            N = Colonne[cv - 1].N;
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x2, centroEllisseEstradosso.Y, Backfill.GetZ(x2, i - 1, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x1, centroEllisseEstradosso.Y, Backfill.GetZ(x1, i - 1, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x1, centroEllisseEstradosso.Y, Backfill.GetZ(x1, i, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x2, centroEllisseEstradosso.Y, Backfill.GetZ(x2, i, Hmuro)));
                            AddMesh3(ct, ref Modello, ref TempSortedElements, Points1, M, N, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false);
                        }
                    }
                    else
                    {
                        //verso aperto. Si evita qualunque estradosso... tanto non ci sarà, neanche importato
                        M = Math.Max(1, Operations.Arrotonda((double)((Ptot[1] - Ptot[2]).Length() / QuadLengthMax)));

                        //cresce in verticale, quindi si allargano i millimetri sui bordi
                        for (int cv = 0; cv < Colonne.Count; cv++)
                        {
                            // Every recorded column is extruded from layer i − 1 to layer i, with
                            // M vertical divisions taken from the length of the side edge
                            // Ptot[1]–Ptot[2]. Example: an edge of 1.5 with QuadLengthMax 0.5
                            // gives 1.5 / 0.5 = 3. Colonne is not extended here, so each later
                            // layer reuses the same columns.
                            List<Microsoft.Xna.Framework.Vector3> Points1 = new List<Microsoft.Xna.Framework.Vector3>();
                            float x1 = Colonne[cv].p1.X;
                            float x2 = Colonne[cv].p2.X;
                            N = Colonne[cv].N;
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x2, centroEllisseEstradosso.Y, Backfill.GetZ(x2, i - 1, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x1, centroEllisseEstradosso.Y, Backfill.GetZ(x1, i - 1, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x1, centroEllisseEstradosso.Y, Backfill.GetZ(x1, i, Hmuro)));
                            Points1.Add(new Microsoft.Xna.Framework.Vector3(x2, centroEllisseEstradosso.Y, Backfill.GetZ(x2, i, Hmuro)));
                            AddMesh3(ct, ref Modello, ref TempSortedElements, Points1, M, N, Bridge.Key, Bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom, Infill, NaturalMaterial, KeyWrapper, Backfill.isBridgeModelingExplicit(i), false);
                        }
                    }
                }

                // Only layer 1 can set Trattocurvo, so once a layer above it is modelled this flag
                // is false. All remaining layers then take the plain extrusion branch.
                trattocurvoPrec = Trattocurvo;
            } //Fine extrusione degli strati di backfill(terreno attorno all'arco)


            //Ora bisogna ritagliare i punti dell'estradosso, perchè sono arrivati fino alla chiave (anche oltre) dell'arco, mentre servono solo dalle imposte in poi
            if (!Backfill.isBridgeModelingExplicit(1) && !Backfill.isBridgeModelingExplicit(2) && !Backfill.isBridgeModelingExplicit(3))
            {
                // Keeps only the first sampled extrados point when none of layers 1 to 3 is
                // modelled explicitly. The list must not be empty here, or indexing [0] throws.
                var Porig = PuntiEstradossoSpan[0];
                PuntiEstradossoSpan.Clear();
                PuntiEstradossoSpan.Add(Porig);
                return;
            }
        }

        /// <summary>
        /// Costruisce la parte sinistra della volta caso virtual wall e drop
        /// </summary>
        private static void AddMesh1(System.Threading.CancellationToken ct, ref Collections Collections, ref System.Collections.Generic.SortedList<int, Element> TempSortedElements, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points1, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points2, float quadLengthMax, int ParentKey, UtilityLibrary.Tipi.ElementTypeEnum ParentTypeElem, float zTop, float zBot, float WidthTop, float WidthBottom, int MaterialKey1, int MaterialKey2, int RowIndexMaterial, bool GenerateMesh, bool IsRight, out int N, out int M)
        {
            // The corner buffer is reused for every quad and overwritten on each iteration before
            // AreaMesher.Mesh is called.
            Microsoft.Xna.Framework.Vector3[] Points = new Microsoft.Xna.Framework.Vector3[4];

            Microsoft.Xna.Framework.Vector3 normale = Microsoft.Xna.Framework.Vector3.Cross(Points1[0] - Points2[0], Points2[1] - Points2[0]);
            normale.Normalize();
            normale *= 100f;
            normale += Points2[0];
            Operations.GetPlane(Points2[0], Points2[1], normale);

            //Le due quote del bordo della colonna
            Microsoft.Xna.Framework.Vector3 v1 = Points2[1] - Points2[0];
            v1.Normalize();
            float DistanzaTotale1 = Microsoft.Xna.Framework.Vector3.Dot(v1, Points1.Last() - Points1.First());

            // ut01 and ut02 are the gaps between the two lists at each end, and the larger gap
            // sets M, the division count across every quad. Example: gaps of 2.0 and 3.0 with
            // QuadLengthMax 0.5 give 3.0 / 0.5 = 6.
            float ut01 = (Points1.First() - Points2.First()).Length();
            float ut02 = (Points1.Last() - Points2.Last()).Length();
            int Nstrati = Points1.Count - 1;

            // N is 1 along each segment while meshing. On exit it is overwritten with the segment
            // count, so callers receive segments in N and cross divisions in M.
            N = 1;

            int MaterialKey;

            M = Math.Max(1, Operations.Arrotonda((double)(Math.Max(ut01, ut02) / QuadLengthMax)));

            for (int i = 0; i < Nstrati; i++)
            {
                //Assegna la chiave di una delle due corti di roccia
                if (i < RowIndexMaterial)
                {
                    // Segments with an index below RowIndexMaterial take MaterialKey1 and the rest
                    // take MaterialKey2. For example, RowIndexMaterial 2 gives segments 0 and 1
                    // the first key.
                    MaterialKey = MaterialKey1;
                }
                else
                {
                    MaterialKey = MaterialKey2;
                }

                // IsRight swaps the corner order of each quad. On the left side, corners 0 and 3
                // lie on the segment and 1 and 2 on the polyline; on the right, 1 and 2 lie on the
                // segment.
                if (IsRight)
                {
                    Points[1] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(v1, Points1[i] - Points1[0]) / DistanzaTotale1);
                    Points[0] = Points1[i];

                    Points[3] = Points1[i + 1];
                    Points[2] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(v1, Points1[i + 1] - Points1[0]) / DistanzaTotale1);
                }
                else
                {
                    Points[0] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(v1, Points1[i] - Points1[0]) / DistanzaTotale1);
                    Points[1] = Points1[i];

                    Points[2] = Points1[i + 1];
                    Points[3] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(v1, Points1[i + 1] - Points1[0]) / DistanzaTotale1);
                }

                // With GenerateMesh false nothing is meshed, but N and M are still computed and
                // returned. Callers can therefore record columns and rows for a layer that is not
                // modelled explicitly.
                if (GenerateMesh)
                {
                    AreaMesher.Mesh(ct, ref TempSortedElements, Points, N, M, ParentKey, ParentTypeElem, MaterialKey, zTop, zBot, WidthTop, WidthBottom);
                }
            }

            N = Nstrati;
        }

        /// <summary>
        /// Costruisce la parte sinistra della volta caso virtual wall e drop legati al pc centro ellisse
        /// </summary>
        private static void AddMesh5(System.Threading.CancellationToken ct, ref Collections Collections, ref System.Collections.Generic.SortedList<int, Element> TempSortedElements, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points1, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> Points2, Microsoft.Xna.Framework.Vector3 Center, float Rx, float Rz, float quadLengthMax, int ParentKey, UtilityLibrary.Tipi.ElementTypeEnum ParentTypeElem, float zTop, float zBot, float WidthTop, float WidthBottom, int MaterialKey1, int MaterialKey2, int RowIndexMaterial, bool GenerateMesh, bool IsRight, out int N, out int M)
        {
            float X1 = Math.Min(Points1.Min(x => x.X), Points2.Min(x => x.X));
            float X2 = Math.Max(Points1.Max(x => x.X), Points2.Max(x => x.X));
            Microsoft.Xna.Framework.Vector3? punto_internoEllisse = Operations.FindNoramlToEllipse(Points2[1], Center, Rx, Rz, X1, X2);

            Microsoft.Xna.Framework.Vector3[] Points = new Microsoft.Xna.Framework.Vector3[4];

            Microsoft.Xna.Framework.Vector3 normale = Microsoft.Xna.Framework.Vector3.Cross(Points1[0] - Points2[0], Points2[1] - Points2[0]);
            normale.Normalize();
            normale *= 100f;
            normale += Points2[0];
            Operations.GetPlane(Points2[0], Points2[1], normale);

            // From here the method repeats AddMesh1: polyline nodes are projected onto the Points2
            // direction and mapped along Points2, giving one quad per polyline segment. M comes
            // from the larger end gap, and N is returned as the segment count.
            Microsoft.Xna.Framework.Vector3 itot = Points2[1] - Points2[0];
            itot.Normalize();
            float DistanzaTotale1 = Microsoft.Xna.Framework.Vector3.Dot(itot, Points1.Last() - Points1.First());

            float ut01 = (Points1.First() - Points2.First()).Length();
            float ut02 = (Points1.Last() - Points2.Last()).Length();
            int Nstrati = Points1.Count - 1;

            N = 1;
            M = Math.Max(1, Operations.Arrotonda((double)(Math.Max(ut01, ut02) / QuadLengthMax)));

            int MaterialKey;

            for (int i = 0; i < Nstrati; i++)
            {
                //Assegna la chiave di una delle due corti di roccia
                if (i < RowIndexMaterial)
                {
                    MaterialKey = MaterialKey1;
                }
                else
                {
                    MaterialKey = MaterialKey2;
                }

                // IsRight flips the corner order the same way as in AddMesh1.
                if (IsRight)
                {
                    Points[1] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(itot, Points1[i] - Points1[0]) / DistanzaTotale1);
                    Points[0] = Points1[i];

                    Points[3] = Points1[i + 1];
                    Points[2] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(itot, Points1[i + 1] - Points1[0]) / DistanzaTotale1);
                }
                else
                {
                    Points[0] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(itot, Points1[i] - Points1[0]) / DistanzaTotale1);
                    Points[1] = Points1[i];

                    Points[2] = Points1[i + 1];
                    Points[3] = Microsoft.Xna.Framework.Vector3.Lerp(Points2[0], Points2[1], Microsoft.Xna.Framework.Vector3.Dot(itot, Points1[i + 1] - Points1[0]) / DistanzaTotale1);
                }

                // Meshing is again skipped when GenerateMesh is false, while N and M are still
                // returned.
                if (GenerateMesh)
                {
                    AreaMesher.Mesh(ct, ref TempSortedElements, Points, N, M, ParentKey, ParentTypeElem, MaterialKey, zTop, zBot, WidthTop, WidthBottom);
                }
            }

            N = Nstrati;
        }
    }
}
