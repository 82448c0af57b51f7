using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using SectionBuilderCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
    public static partial class BridgeMesher
    {
        /// <summary>
        /// This meshes one half of the spandrel, layer by layer. Rows and columns found in earlier
        /// layers are stored in Righe and Colonne so later layers connect to them. Arch points are
        /// collected in PuntiEstradossoSpan.
        /// </summary>
        private static void AddSemiArcoDx1(CancellationToken ct, ref Collections collections, Objects.Bridge bridge, ref SortedList<int, Objects.Element> tempSortedElements, ref float teta, ref bool trattocurvo, ref bool trattocurvoPrec, ref int stratoModellato, ref List<Vector3> PuntiEstradossoSpan,
            ref List<tratto> Righe, ref List<tratto> Colonne,
            int Nstrati, ModelLibrary.Wizard.Bridge.Elevations elevations, float zTop, float zBot, float WidthTop, float WidthBottom,
            float X1, float X2, float RxEstradosso, float RzEstradosso, Vector3 centroEllisseEstradosso, Vector3 pointChiaveEstradosso, float Hmuro, int MaterialKeyTimpano)
        {
            int Na, Nb, matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst;
            float zX1, zX2;
            Vector3[] Punti_1 = new Vector3[4];
            // The state is reset so that the first counted layer always takes the stratoModellato
            // == 1 branch.
            trattocurvoPrec = true;
            stratoModellato = 0;
            Vector3 PuntoX2EstradossoTeta, intersection1 = default, intersection2 = default;
            List<Vector3> Punti_2 = null, Punti_1Estradosso_TrattoCurvo = null, Punti_2EstradossoRetto_Prec = null;
            for (int i = 1; i <= Nstrati; i++)
            {
                //Recupero i materiali per la mesata
                elevations.GetMaterialKey(i, out matKeyLongFondazioneEst, out matKeyTrsvFondazioneEst, out matKeyNodeFondazioneEst);
                // A Spandrel template overrides the longitudinal and transverse material keys of
                // every layer. The node material key stays as the elevation gives it.
                if (collections.Templates.ContainsKey(MaterialKeyTimpano) && collections.Templates[MaterialKeyTimpano].PurposeType == PurposeTypeEnum.Spandrel)
                {
                    matKeyLongFondazioneEst = MaterialKeyTimpano;
                    matKeyTrsvFondazioneEst = MaterialKeyTimpano;
                }

                //Recupero il punto X1
                zX1 = elevations.GetZ(X1, i, Hmuro, false);
                //Calcolo il punto inziale X2 che sta sulla retta parallela all'asse orizzontale
                zX2 = elevations.GetZ(X2, i, Hmuro, false);
                if (stratoModellato == 0)
                {
                    // The first arch point comes from the caller's teta. The point at X2 takes the
                    // same Z, so the first row starts level.
                    Punti_1[0] = new Vector3(RxEstradosso * cos(teta), 0, RzEstradosso * sin(teta)) + centroEllisseEstradosso; //[1]'estradosso punto dell'ellisse chiave di volta volto sinistra primo rigo 
                    Punti_1[1] = new Vector3(X2, centroEllisseEstradosso.Y, Punti_1[0].Z); //[2]' estradosso punto dell'ellisse chiave di volta volto destra primo rigo 
                    Punti_1[2] = new Vector3(X2, centroEllisseEstradosso.Y, zX2);//[2'] punto X2 che sta sulla retta parallale all'asse orizzontale
                }
                else
                {
                    // The top edge of the previous layer becomes the bottom edge of this one, so
                    // the layers share nodes along their joint. The shift happens before the
                    // intersection test, so it runs even for a layer that is later skipped.
                    Punti_1[0] = Punti_1[3];//[1]'estradosso
                    Punti_1[1] = Punti_1[2];//[2]' estradosso
                    Punti_1[2] = new Vector3(X2, centroEllisseEstradosso.Y, zX2);//[2']
                }

                var PuntoX1EstradossoTeta = new Vector3(X1, centroEllisseEstradosso.Y, zX1);//PuntoX1 che sta sulla retta parallale all'asse orizzontale
                PuntoX2EstradossoTeta = new Vector3(X2, centroEllisseEstradosso.Y, zX2);
                //Recupero le intersezioni tra la semiretta che poggia su X1X2 e l'arco di ellisse
                var numInter = Operations.FindIntersectionLineAndEllipse(PuntoX1EstradossoTeta, PuntoX2EstradossoTeta, centroEllisseEstradosso, RxEstradosso, RzEstradosso, out intersection1, out intersection2);
                // A crossing means the layer line still meets the arch, so this layer has a curved
                // stretch. With no crossing, the layer edge runs straight down to X1.
                if (numInter > 0) // se il risultato è maggiore di 0 allora ho trovato almeno un'intersezione tra retta ed ellisse
                {
                    trattocurvo = true; //flag attivo per il trattoCurvo dove ho colonne variabile/a archetto
                    // Of the two ellipse crossings, keep the one with the larger X, and only if it
                    // lies within [X1, X2]. If neither crossing qualifies, the layer is skipped
                    // without being counted.
                    if (intersection1.X <= intersection2.X && X1 <= intersection2.X && intersection2.X <= X2) //if rispetto alla x(asimttota) e la Xg
                    {
                        Punti_1[3] = intersection2;
                    }
                    else if (intersection1.X >= intersection2.X && X1 <= intersection1.X && intersection1.X <= X2)//if rispetto alla x (asimttota) e la Xg
                    {
                        Punti_1[3] = intersection1;
                    }
                    else continue;
                }
                else //condizione del trattoRettilineo dove ho colonne a sviluppo verticale quindi costante a se stessa
                {
                    trattocurvo = false;
                    Punti_1[3] = new Vector3(X1, centroEllisseEstradosso.Y, zX1);
                }
                // A layer is meshed only if at least one side, arch or X2 line, changes height
                // from the previous layer by more than Operations.ToleranceNode. This filters out
                // layers that would make zero-height elements.
                if (!(Math.Abs(Punti_1[3].Z - Punti_1[0].Z) < Operations.ToleranceNode) || !(Math.Abs(Punti_1[2].Z - Punti_1[1].Z) < Operations.ToleranceNode))
                {
                    // Both sides must also rise upward by more than the tolerance. Otherwise the
                    // layer is skipped: stratoModellato is not incremented and trattocurvoPrec
                    // keeps its old value.
                    if (!(Punti_1[3].Z - Punti_1[0].Z < Operations.ToleranceNode) && !(Punti_1[2].Z - Punti_1[1].Z < Operations.ToleranceNode))
                    {
                        stratoModellato += 1;
                        if (stratoModellato == 1)//prima iterazione
                        {
                            if (trattocurvo)
                            {
                                Operations.GetPointsInEllipseEquiSpaced(Punti_1[0], Punti_1[3], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out Punti_2);

                                // salvo PuntiEstradosso
                                PuntiEstradossoSpan = PuntiEstradossoSpan.Union(Punti_2).ToList();

                                //definisco le linee chiave per la generazioni della mesh
                                var Punti_dx1 = new List<Vector3>();

                                Punti_dx1.Add(Punti_1[1]);
                                Punti_dx1.Add(Punti_1[2]);

                                //utilizzo NURBSMesher passando le due linee generate dell'estradosso
                                AddMesh1(ct, ref collections, ref tempSortedElements, Punti_2, Punti_dx1, QuadLengthMax,
                                                bridge.Key, bridge.TypeElem,
                                                zTop, zBot, WidthTop, WidthBottom,
                                                matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                                elevations.isBridgeModelingExplicit(i), true, out Na, out Nb);



                                //costruisco la colonna generata da NURBSMesher
                                var Colonna = new tratto();
                                // The column runs from the arch end (p1) to the X2 line (p2).
                                // Later layers read p1.X and p2.X in this order.
                                Colonna.p2 = Punti_dx1.Last();
                                Colonna.p1 = Punti_2.Last();

                                Colonna.N = Nb; ;
                                var Riga = new tratto();
                                Riga.p1 = Punti_2.First();
                                Riga.p2 = Punti_2.Last();
                                Riga.N = Na;
                                Righe.Add(Riga);
                                Colonne.Add(Colonna);
                            }
                            else if (!trattocurvo)
                            {
                                var PuntiEstradosso_RettoPrec = new List<Vector3>();

                                // On a straight first layer, the arch is meshed from the current
                                // point up to the keystone.
                                Operations.GetPointsInEllipseEquiSpaced(Punti_1[0], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out PuntiEstradosso_RettoPrec);

                                // salvo PuntiEstradosso
                                PuntiEstradossoSpan = PuntiEstradossoSpan.Union(PuntiEstradosso_RettoPrec).ToList();

                                var Punti_dx1 = new List<Vector3>();
                                Punti_dx1.Add(new Vector3(Punti_1[0].X, Punti_1[0].Y, elevations.GetZ(Punti_1[0].X, i, Hmuro, false)));
                                Punti_dx1.Add(Punti_1[3]);

                                //utilizzo NURBSMesher passando le due linee generate dell'estradosso
                                AddMesh4(ct, ref collections, ref tempSortedElements, PuntiEstradosso_RettoPrec, Punti_dx1, QuadLengthMax,
                                                bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom,
                                                matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                                elevations.isBridgeModelingExplicit(i), true, out Nb, out Na);

                                //costruisco la colonna generata da NURBSMesher
                                var normVecOrto = Punti_dx1.Last() - Punti_dx1.First();
                                normVecOrto.Normalize();
                                var denom = Vector3.Dot((PuntiEstradosso_RettoPrec.Last() - PuntiEstradosso_RettoPrec.First()), normVecOrto);
                                // Each column spans arch points s and s+1, so the arch list needs
                                // at least Nb+1 points. Nb is the count returned by AddMesh4.
                                for (int s = 0; s < Nb; s++)
                                {
                                    var Colonna = new tratto();
                                    // Projecting arch point s onto the direction of Punti_dx1 and
                                    // dividing by the full projected length gives a fraction
                                    // between 0 and 1. For example, a point projecting halfway
                                    // gives 0.5, which places the column end at the midpoint of
                                    // Punti_dx1. Each one-element column therefore lines up with
                                    // an arch segment.
                                    Colonna.p2 = Vector3.Lerp(Punti_dx1.First(), Punti_dx1.Last(), Vector3.Dot((PuntiEstradosso_RettoPrec[s] - PuntiEstradosso_RettoPrec[0]), normVecOrto) / denom);
                                    Colonna.p1 = Vector3.Lerp(Punti_dx1.First(), Punti_dx1.Last(), Vector3.Dot((PuntiEstradosso_RettoPrec[s + 1] - PuntiEstradosso_RettoPrec[0]), normVecOrto) / denom);
                                    Colonna.N = 1;
                                    Colonne.Add(Colonna);
                                }


                                // The list is reused as the four corners of the straight block
                                // between the keystone section and X2. The corner order is
                                // bottom-left, bottom-right, top-right, top-left, which is the
                                // order AddMesh3 receives.
                                PuntiEstradosso_RettoPrec.Clear();
                                PuntiEstradosso_RettoPrec.Add(Punti_1[0]);
                                PuntiEstradosso_RettoPrec.Add(Punti_1[1]);
                                PuntiEstradosso_RettoPrec.Add(new Vector3(Punti_1[1].X, Punti_1[1].Y, elevations.GetZ(Punti_1[1].X, i, Hmuro, false)));
                                PuntiEstradosso_RettoPrec.Add(new Vector3(Punti_1[0].X, Punti_1[0].Y, elevations.GetZ(Punti_1[0].X, i, Hmuro, false)));

                                //uno alla volta visto che è rettilineo prendo le colonne direttamente e non le riga gerado
                                Nb = Math.Max(1, Operations.Arrotonda((Math.Min((PuntiEstradosso_RettoPrec[0] - PuntiEstradosso_RettoPrec[1]).Length(), (PuntiEstradosso_RettoPrec[2] - PuntiEstradosso_RettoPrec[3]).Length())) / QuadLengthMax));

                                //utilizzo NURBSMesher3
                                AddMesh3(ct, ref collections, ref tempSortedElements, PuntiEstradosso_RettoPrec, Na, Nb,
                                            bridge.Key, bridge.TypeElem, zTop, zBot, WidthTop, WidthBottom,
                                            matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                            elevations.isBridgeModelingExplicit(i), true);

                                var Colonna2 = new tratto();
                                Colonna2.p2 = PuntiEstradosso_RettoPrec[2];
                                Colonna2.p1 = PuntiEstradosso_RettoPrec[3];

                                Colonna2.N = Nb;
                                var Riga2 = new tratto();
                                Riga2.p1 = PuntiEstradosso_RettoPrec[1];
                                Riga2.p2 = PuntiEstradosso_RettoPrec[2];
                                Riga2.N = Na;
                                Righe.Add(Riga2);

                                Colonne.Add(Colonna2);

                                PuntiEstradosso_RettoPrec = null;
                            }
                        }

                        //seconda iterazione se le condizioni sono vere prendo il valore precedente e rigenero il poligono fermandomi alla x(asimttota)
                        else if ((trattocurvo & trattocurvoPrec))
                        {
                            Operations.GetPointsInEllipseEquiSpaced(Punti_1[0], Punti_1[3], RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out Punti_1Estradosso_TrattoCurvo);

                            // salvo PuntiEstradosso
                            PuntiEstradossoSpan = PuntiEstradossoSpan.Union(Punti_1Estradosso_TrattoCurvo).ToList();

                            var x1 = Punti_1[0];
                            // Vector3 is a struct, so changing x1.Z leaves Punti_1[0] unchanged.
                            x1.Z = elevations.GetZ(Punti_1[0].X, i, Hmuro, false);

                            //Genero la mesh
                            AddMesh2(ct, ref collections, ref tempSortedElements, Punti_1Estradosso_TrattoCurvo, x1,
                                            bridge.Key, bridge.TypeElem,
                                            zTop, zBot, WidthTop, WidthBottom,
                                            matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                            elevations.isBridgeModelingExplicit(i),
                                            true,
                                            out Na, out Nb);

                            //costruisco la riga che va su NX della funzione NURBSMesher2 poichè lungo Z non ci sfriguriamo devo solo passargli il numero di righe e la lunghezza che è costante, ST=1
                            //costruisco Riga tenendo conto degli stati aumentati secondo la condizione vera della seconda iterazione prendendo il primo valore e assegnandogli l'Z dell'elevation precedente
                            var Colonna = new tratto();
                            Colonna.p2 = x1;
                            Colonna.p1 = Punti_1Estradosso_TrattoCurvo.Last();
                            Colonna.N = Nb;
                            //costruisco riga iterazione zero che mi serve per la riga di foce che mi serve per la costruzione delle colonne a sviluppo variabile sotto
                            var Riga = new tratto();
                            Riga.p2 = Punti_1Estradosso_TrattoCurvo.Last();
                            Riga.p1 = Punti_1Estradosso_TrattoCurvo.First();
                            Riga.N = Na;
                            Righe.Add(Riga);
                            Colonne.Add(Colonna);

                            // Every column recorded by earlier layers is extended up to layer i.
                            // Its bottom Z comes from layer i-1 and its top from layer i. Na is
                            // reused from this layer's mesh, so the row subdivision matches across
                            // the joint.
                            for (int stratorightbefore = 1; stratorightbefore < stratoModellato; stratorightbefore++)
                            {
                                Punti_1Estradosso_TrattoCurvo = new List<Vector3>();
                                //salvo per comodità X1(x_left) e X2(x_right)
                                var X1_right = Colonne[stratorightbefore - 1].p1.X;
                                // Column p1 is the arch side and p2 the wall side. Only their X is
                                // kept, because the Z values are taken again from the elevations.
                                var X2_left = Colonne[stratorightbefore - 1].p2.X;
                                // Indexing starts at entry 0 and stops before stratoModellato-1.
                                // This assumes Colonne holds at least one column for each counted
                                // layer.
                                Nb = Colonne[stratorightbefore-1].N;

                                //genero dei punti rispetto al riferimento del muro
                                Punti_1Estradosso_TrattoCurvo.Add(new Vector3(X2_left, centroEllisseEstradosso.Y, elevations.GetZ(X2_left, i - 1, Hmuro, false)));
                                Punti_1Estradosso_TrattoCurvo.Add(new Vector3(X1_right, centroEllisseEstradosso.Y, elevations.GetZ(X1_right, i - 1, Hmuro, false)));
                                Punti_1Estradosso_TrattoCurvo.Add(new Vector3(X1_right, centroEllisseEstradosso.Y, elevations.GetZ(X1_right, i, Hmuro, false)));
                                Punti_1Estradosso_TrattoCurvo.Add(new Vector3(X2_left, centroEllisseEstradosso.Y, elevations.GetZ(X2_left, i, Hmuro, false)));

                                //utilizzo il NURBSMesher3
                                AddMesh3(ct, ref collections, ref tempSortedElements, Punti_1Estradosso_TrattoCurvo, Na, Nb,
                                            bridge.Key, bridge.TypeElem,
                                            zTop, zBot, WidthTop, WidthBottom,
                                            matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                            elevations.isBridgeModelingExplicit(i), true);
                            }
                        }
                        //terza iterazione se le condizioni sono vere prendo il valore precedente e rigenero il poligono fermandomi al punto chiave di volta
                        else if ((!trattocurvo & trattocurvoPrec))
                        {
                            Operations.GetPointsInEllipseEquiSpaced(Punti_1[0], pointChiaveEstradosso, RxEstradosso, RzEstradosso, centroEllisseEstradosso, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, QuadLengthMax, out Punti_2EstradossoRetto_Prec);

                            // salvo PuntiEstradosso
                            PuntiEstradossoSpan = PuntiEstradossoSpan.Union(Punti_2EstradossoRetto_Prec).ToList();

                            var Punti_dx1 = new List<Vector3>();

                            //la linea x1 mi viene data e si chiama PuntiEstradosso_PrecRetto ma che io aggiornero, la linea x2 si aggiorna grazie al albero delle curve
                            Punti_dx1.Add(new Vector3(Punti_1[0].X, Punti_1[0].Y, elevations.GetZ(Punti_1[0].X, i, Hmuro, false)));
                            //x2 è il primo tratto della curva di intersecione tra semiretta e arco di ellisse
                            Punti_dx1.Add(Punti_1[3]);

                            //genero la mesh
                            AddMesh4(ct, ref collections, ref tempSortedElements, Punti_2EstradossoRetto_Prec, Punti_dx1, QuadLengthMax,
                                          bridge.Key, bridge.TypeElem,
                                          zTop, zBot, WidthTop, WidthBottom,
                                          matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                          elevations.isBridgeModelingExplicit(i),
                                          true,
                                          out Nb, out Na);


                            //definisco un vettore normalizzato del punto X2 dove in Z del vettore ho il valore chiavetto
                            var normVecOrto = Punti_dx1.Last() - Punti_dx1.First();
                            normVecOrto.Normalize();
                            var denom = Vector3.Dot(Punti_2EstradossoRetto_Prec.Last() - Punti_2EstradossoRetto_Prec.First(), normVecOrto);
                            //genero ed aggiungo a Colonne i valori della x1 e x2 secondo la ripetizione generato da Nx convertendo da worldSystem a worldMuro[comodo]
                            for (int s = 0; s < Nb; s++)
                            {
                                var Colonna = new tratto();
                                Colonna.p2 = Vector3.Lerp(Punti_dx1.First(), Punti_dx1.Last(), Vector3.Dot(Punti_2EstradossoRetto_Prec[s] - Punti_2EstradossoRetto_Prec[0], normVecOrto) / denom);
                                Colonna.p1 = Vector3.Lerp(Punti_dx1.First(), Punti_dx1.Last(), Vector3.Dot(Punti_2EstradossoRetto_Prec[s + 1] - Punti_2EstradossoRetto_Prec[0], normVecOrto) / denom);
                                Colonna.N = 1;

                                Colonne.Add(Colonna);
                            }

                            //riassegno valori per le x3  e x4 convertendo da worldSistem a worldMuro[comodo]
                            for (int stratorightbefore = 1; stratorightbefore < stratoModellato; stratorightbefore++)
                            {
                                Punti_2EstradossoRetto_Prec = new List<Vector3>();

                                var X1_right = Colonne[stratorightbefore - 1].p1.X;
                                var X2_left = Colonne[stratorightbefore - 1].p2.X;
                                Nb = Colonne[stratorightbefore - 1].N;

                                Punti_2EstradossoRetto_Prec.Add(new Vector3(X2_left, centroEllisseEstradosso.Y, elevations.GetZ(X2_left, i - 1, Hmuro, false)));
                                Punti_2EstradossoRetto_Prec.Add(new Vector3(X1_right, centroEllisseEstradosso.Y, elevations.GetZ(X1_right, i - 1, Hmuro, false)));
                                Punti_2EstradossoRetto_Prec.Add(new Vector3(X1_right, centroEllisseEstradosso.Y, elevations.GetZ(X1_right, i, Hmuro, false)));
                                Punti_2EstradossoRetto_Prec.Add(new Vector3(X2_left, centroEllisseEstradosso.Y, elevations.GetZ(X2_left, i, Hmuro, false)));

                                //utilizzo il NURBSMesher3
                                AddMesh3(ct, ref collections, ref tempSortedElements, Punti_2EstradossoRetto_Prec, Na, Nb,
                                            bridge.Key, bridge.TypeElem,
                                            zTop, zBot, WidthTop, WidthBottom,
                                            matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                            elevations.isBridgeModelingExplicit(i), true);
                            }
                        }
                        //Caso in cui sono sulla parte retta dal secondo strato in poi
                        else
                        {
                            // The row count comes from the chord between the two bottom corners.
                            // For example, a length of 3.2 with QuadLengthMax 0.8 gives 4
                            // elements. The count is never less than 1.
                            Na = Math.Max(1, Operations.Arrotonda(((Punti_1[3] - Punti_1[0]).Length()) / QuadLengthMax));
                            // Once the layer line no longer meets the arch, every stored column is
                            // simply lifted one layer. Each keeps its own Nb, so vertical node
                            // counts stay consistent.
                            for (int stratorightbefore = 0; stratorightbefore < Colonne.Count; stratorightbefore++)
                            {
                                var Punti_2EstradossoRetto_dopo = new List<Vector3>();
                                var X1_right = Colonne[stratorightbefore].p1.X;
                                var X2_left = Colonne[stratorightbefore].p2.X;

                                Nb = Colonne[stratorightbefore].N;

                                Punti_2EstradossoRetto_dopo.Add(new Vector3(X2_left, centroEllisseEstradosso.Y, elevations.GetZ(X2_left, i - 1, Hmuro, false)));
                                Punti_2EstradossoRetto_dopo.Add(new Vector3(X1_right, centroEllisseEstradosso.Y, elevations.GetZ(X1_right, i - 1, Hmuro, false)));
                                Punti_2EstradossoRetto_dopo.Add(new Vector3(X1_right, centroEllisseEstradosso.Y, elevations.GetZ(X1_right, i, Hmuro, false)));
                                Punti_2EstradossoRetto_dopo.Add(new Vector3(X2_left, centroEllisseEstradosso.Y, elevations.GetZ(X2_left, i, Hmuro, false)));

                                //utilizzo il NURBSMesher3
                                AddMesh3(ct, ref collections, ref tempSortedElements, Punti_2EstradossoRetto_dopo, Na, Nb,
                                             bridge.Key, bridge.TypeElem,
                                             zTop, zBot, WidthTop, WidthBottom,
                                             matKeyLongFondazioneEst, matKeyTrsvFondazioneEst, matKeyNodeFondazioneEst,
                                             elevations.isBridgeModelingExplicit(i), true);
                            }
                        }
                        // This is updated only after a layer has actually been meshed. The next
                        // counted layer then picks its branch from the last meshed layer, not from
                        // a skipped one.
                        trattocurvoPrec = trattocurvo;
                    }
                }
            }
            // When layers 1 to 3 are all not explicit, only the first arch point is kept. This
            // throws if no arch points were collected.
            if (!elevations.isBridgeModelingExplicit(1) && !elevations.isBridgeModelingExplicit(2) && !elevations.isBridgeModelingExplicit(3))
            {
                var Punto = PuntiEstradossoSpan[0];
                PuntiEstradossoSpan.Clear();
                PuntiEstradossoSpan.Add(Punto);
            }
        }
    }
}
