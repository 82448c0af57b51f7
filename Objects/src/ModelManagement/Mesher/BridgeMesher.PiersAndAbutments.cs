/*
 * Meshes every abutment and pier listed in the bridge wizard's DataList, together with its masonry
 * foundation and base restraints, and adds the results to tempSortedElements. AddSpallePile walks
 * DataList and moves one shared ReferenceSystem along the bridge through SetReferenceSystem. For
 * each lane it places that reference at the lane's centre and calls generatePilaSpallaFondazione,
 * which meshes the body and then the foundation. ModificaInclinazionePianoVerticaleTimpani then
 * adjusts just the elements that call added. New keys are taken from tempSortedElements.Count, so
 * the Count reads before and after each generator call are what identify a lane's or a strip's
 * elements.
 */
using ModelManagement.ComputationalElementsOperations;
using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Tipi = UtilityLibrary.Tipi;
using UtilityLibrary;
using XNALibrary;
using Microsoft.Xna.Framework;
using Wizard = ModelLibrary.Wizard;
using UtilityLibrary.Matematics;
using System.Security.Cryptography;
using Objects.Template;
using ModelLibrary;
using Objects.Object;

namespace ModelManagement.Mesher
{
    /// <summary>
    /// Classe principale per la generazione della mesh del ponte
    /// </summary>
    public static partial class BridgeMesher
    {
        /// <summary>
        /// Generazione della mesh di spalle e pile con le relative fondazioni
        /// </summary>
        private static void AddSpallePile(System.Threading.CancellationToken ct, ref SortedList<int, Element> tempSortedElements, Collections Collections,
            Objects.Bridge bridge, List<float> listaCorsieBottomWidth, float WidthBottomInclinationDir, float ScaleFactorInclinationAngle, Vector3 normale,
            float InclinationAngle)
        {
            // Refererence Systems:
            int indexReferenceSystem = 0;
            // Incremented before its first use, so the first abutment or pier gets foundation
            // number 1; the number picks the foundation group name in generateMasonryFoundation.
            int indexFoundation = 0;
            int startIndex, endIndex;
            float locWidthTop, locWidthBottom;

            float WidthBottom = WidthBottomInclinationDir / 2.0f / ScaleFactorInclinationAngle;
            float refHeight = 0f;
            float refHeightBis = 0f;
            float pilaX = 0f;

            // With zero lanes, the lane loop meshes no body, but the W1f and W3f foundation strips
            // are still generated.
            int numMesed = listaCorsieBottomWidth.Count;

            float appoggiLocaliX = 0.0f;
            // This single reference system is carried across all DataList entries:
            // SetReferenceSystem moves it relative to its current placement, and SetOriginY
            // changes its Y for each lane and strip.
            ReferenceSystem r = new ReferenceSystem();
            // DataList must hold at least two entries. When entry 1 is an Abutment, the origin is
            // moved by half its b2 along X; for example, b2 = 4 shifts X by 2. SetReferenceSystem
            // leaves entries 0 and 1 at this origin.
            if (ModelLibrary.Model.wizardBridge.DataList[1] is Wizard.Bridge.Abutment)
            {
                Wizard.Bridge.Abutment abutment = ModelLibrary.Model.wizardBridge.DataList[1] as Wizard.Bridge.Abutment;
                Vector3 orig = new Vector3(r.Origin.X + abutment.b2 / 2.0f, r.Origin.Y, r.Origin.Z);
                r.Origin = orig;
            }
            // Spans are skipped for meshing but still advance indexReferenceSystem, so that
            // counter always equals the current entry's index in DataList.
            foreach (var item in ModelLibrary.Model.wizardBridge.DataList)
            {
                if (item is Wizard.Bridge.Abutment || item is Wizard.Bridge.Pier)
                {
                    Wizard.Bridge.BridgeElement pila = item as Wizard.Bridge.BridgeElement;

                    indexFoundation++;
                    // Body lanes use 0 and a foundation level of -H; the extra foundation strips
                    // after the lane loop switch to -H and -H-Hf.
                    appoggiLocaliX = 0.0f;
                    float refHeightFond = -pila.H;

                    // For entries from index 2 on, this moves r along X by the preceding span and
                    // half the b2 of the two supports it joins.
                    SetReferenceSystem(indexReferenceSystem, ref pilaX, ref r);

                    float TimpanoSxWidth = 0.0f;
                    float TimpanoDxWidth = 0.0f;
                    // Only the Destro and Sinistro cases use this width; Center positions itself
                    // from w2.
                    float loc_WidthTopPile = ModelLibrary.Model.wizardBridge.GetBridgeDefinition().WidthTopPile;
                    // Each alignment splits the extra width (w2 scaled, minus
                    // WidthBottomInclinationDir) between the two outer lanes and sets the starting
                    // Y for top and bottom. For example, with Center, w2 = 10, a scale of 1 and a
                    // direction width of 8, each side gets 1, refHeight = 5 and refHeightBis = w1
                    // + 5.
                    if (pila.VerticalAllignment == Tipi.VerticalAlignmentEnum.Center)
                    {
                        TimpanoSxWidth = (pila.w2 * ScaleFactorInclinationAngle - WidthBottomInclinationDir) / 2f;
                        TimpanoDxWidth = (pila.w2 * ScaleFactorInclinationAngle - WidthBottomInclinationDir) / 2f;
                        refHeight = pila.w2 / 2.0f;
                        refHeightBis = pila.w1 + pila.w2 / 2.0f;
                    }
                    else if (pila.VerticalAllignment == Tipi.VerticalAlignmentEnum.Destro)
                    {
                        // Destro puts all of the extra width on the last lane and starts refHeight
                        // at half of WidthTopPile.
                        TimpanoSxWidth = 0.0f;
                        TimpanoDxWidth = pila.w2 * ScaleFactorInclinationAngle - WidthBottomInclinationDir;
                        refHeight = loc_WidthTopPile / 2.0f;
                        refHeightBis = pila.w1 + refHeight;
                    }
                    else if (pila.VerticalAllignment == Tipi.VerticalAlignmentEnum.Sinistro)
                    {
                        // Sinistro puts all of the extra width on the first lane and raises the
                        // start by w2 minus WidthTopPile; for example, w2 = 10 and WidthTopPile =
                        // 8 give refHeight = 4 + 2 = 6.
                        TimpanoSxWidth = pila.w2 * ScaleFactorInclinationAngle - WidthBottomInclinationDir;
                        TimpanoDxWidth = 0.0f;
                        float diff_w2_pw = pila.w2 - loc_WidthTopPile;
                        refHeight = loc_WidthTopPile / 2.0f + diff_w2_pw;
                        refHeightBis = pila.w1 + refHeight;
                    }

                    // Ciclo sulle corsie
                    for (int ic = 0; ic < numMesed; ic++)
                    {
                        locWidthTop = listaCorsieBottomWidth[ic];
                        locWidthBottom = locWidthTop; // dall'impalcato
                        // Only the outer lanes receive the side spandrel width, and the bottom
                        // also receives the battered offset w1 or w3. With a single lane, both the
                        // left and the right additions apply to the same strip.
                        if (ic == 0)
                        {
                            locWidthBottom += TimpanoSxWidth;
                            locWidthTop += TimpanoSxWidth;
                            locWidthBottom += pila.w1 * ScaleFactorInclinationAngle;
                        }
                        if (ic == numMesed - 1)
                        {
                            locWidthBottom += TimpanoDxWidth;
                            locWidthTop += TimpanoDxWidth;
                            locWidthBottom += pila.w3 * ScaleFactorInclinationAngle;
                        }
                        // Each running reference drops by half the lane width before meshing and
                        // by half again after it. The call therefore sees the lane centre, and the
                        // next lane starts at this lane's far edge. For example, refHeight 5 with
                        // a lane width of 4 and a scale of 1 gives 5, then 3 during meshing, then
                        // 1.
                        refHeight -= locWidthTop / 2.0f / ScaleFactorInclinationAngle;
                        refHeightBis -= locWidthBottom / 2.0f / ScaleFactorInclinationAngle;
                        // The origin's Y follows the bottom reference, so both the body and the
                        // foundation of this lane are centred on the bottom width.
                        r.SetOriginY(refHeightBis);
                        // startIndex and endIndex bracket exactly the elements this lane adds, so
                        // the inclination step that follows touches no other lane or support.
                        startIndex = tempSortedElements.Count;
                        generatePilaSpallaFondazione(ct, ref tempSortedElements, Collections, bridge, pila, indexReferenceSystem, indexFoundation, ref r,
                            locWidthTop, locWidthBottom, normale, InclinationAngle);
                        endIndex = tempSortedElements.Count;
                        // The lane index and the lane count let this routine tell the outer lanes
                        // apart from the inner ones.
                        ModificaInclinazionePianoVerticaleTimpani(ref tempSortedElements, ic, numMesed, startIndex, endIndex, refHeight, refHeightBis,
                            appoggiLocaliX, refHeightFond, locWidthTop, locWidthBottom, normale, InclinationAngle);
                        refHeight -= locWidthTop / 2.0f / ScaleFactorInclinationAngle;
                        refHeightBis -= locWidthBottom / 2.0f / ScaleFactorInclinationAngle;
                    }

                    // From here on only foundation strips are meshed, so the local reference level
                    // drops to the base of the body and the foundation level to -H-Hf.
                    appoggiLocaliX = -pila.H;
                    refHeightFond = -pila.H - pila.Hf;

                    // An optional foundation strip on the positive-Y side, centred W1f/2 beyond w1
                    // and the body's edge. For example, with Center, W1f = 2, w1 = 1 and w2 = 10
                    // give refHeight = 1 + 1 + 5 = 7.
                    if (pila.W1f > 0.0f)
                    {
                        switch (pila.VerticalAllignment)
                        {
                            case Tipi.VerticalAlignmentEnum.Center:
                                refHeight = pila.W1f / 2.0f + pila.w1 + pila.w2 / 2.0f;
                                break;
                            case Tipi.VerticalAlignmentEnum.Destro:
                                refHeight = pila.W1f / 2.0f + pila.w1 + loc_WidthTopPile / 2.0f;
                                break;
                            case Tipi.VerticalAlignmentEnum.Sinistro:
                                float diff_w2_pw = pila.w2 - loc_WidthTopPile;
                                refHeight = pila.W1f / 2.0f + pila.w1 + loc_WidthTopPile / 2.0f + diff_w2_pw;
                                break;
                        }

                        // The strip has the same width at top and bottom, so both references share
                        // one value.
                        refHeightBis = refHeight;
                        r.SetOriginY(refHeightBis);

                        // The scaled strip width is passed as both the top and the bottom width.
                        // The lane index 0 is passed with it.
                        float Width = pila.W1f * ScaleFactorInclinationAngle;
                        startIndex = tempSortedElements.Count;
                        generateMasonryFoundation(ct, ref tempSortedElements, Collections, bridge, pila, indexReferenceSystem,
                            indexFoundation, ref r, Width, Width, normale, InclinationAngle);
                        endIndex = tempSortedElements.Count;
                        ModificaInclinazionePianoVerticaleTimpani(ref tempSortedElements, 0, numMesed, startIndex, endIndex, refHeight, refHeightBis, appoggiLocaliX,
                            refHeightFond, Width, Width, normale, InclinationAngle);
                    }
                    // Mirrors the W1f strip on the negative-Y side. Here the WidthTopPile
                    // difference applies to Destro rather than Sinistro; for example, with Center,
                    // W3f = 2, w3 = 1 and w2 = 10 give -7.
                    if (pila.W3f > 0.0f)
                    {
                        switch (pila.VerticalAllignment)
                        {
                            case Tipi.VerticalAlignmentEnum.Center:
                                refHeight = -pila.W3f / 2.0f - pila.w3 - pila.w2 / 2.0f;
                                break;
                            case Tipi.VerticalAlignmentEnum.Destro:
                                float diff_w2_pw = pila.w2 - loc_WidthTopPile;
                                refHeight = -pila.W3f / 2.0f - pila.w3 - loc_WidthTopPile / 2.0f - diff_w2_pw;
                                break;
                            case Tipi.VerticalAlignmentEnum.Sinistro:
                                refHeight = -pila.W3f / 2.0f - pila.w3 - loc_WidthTopPile / 2.0f;
                                break;
                        }
                        refHeightBis = refHeight;
                        r.SetOriginY(refHeightBis);

                        float Width = pila.W3f * ScaleFactorInclinationAngle;
                        startIndex = tempSortedElements.Count;
                        generateMasonryFoundation(ct, ref tempSortedElements, Collections, bridge, pila, indexReferenceSystem,
                            indexFoundation, ref r, Width, Width, normale, InclinationAngle);
                        endIndex = tempSortedElements.Count;
                        ModificaInclinazionePianoVerticaleTimpani(ref tempSortedElements, 0, numMesed, startIndex, endIndex, refHeight, refHeightBis, appoggiLocaliX,
                            refHeightFond, Width, Width, normale, InclinationAngle);
                    }
                }

                // Runs for every DataList entry, including spans and any other types, keeping the
                // counter equal to the entry's index.
                indexReferenceSystem++;
            }
        }

        /// <summary>
        /// Entries 0 and 1 keep the current origin. From index 2 on, the entry before must be a
        /// Span and the one before that a BridgeElement, since the as-casts give null otherwise.
        /// The offset is span.L plus half of each support's b2; for example, 20 + 4/2 + 2/2 = 23
        /// along local X. It is converted through r itself, so the shifts accumulate along the
        /// bridge.
        /// </summary>
        private static void SetReferenceSystem(int index, ref float a, ref ReferenceSystem r)
        {
            if (index < 2)
                return;

            Wizard.Bridge.Span span = ModelLibrary.Model.wizardBridge.DataList[index - 1] as Wizard.Bridge.Span;
            Vector3 newOrig;
            Wizard.Bridge.BridgeElement prevItem = ModelLibrary.Model.wizardBridge.DataList[index - 2] as Wizard.Bridge.BridgeElement;
            Wizard.Bridge.BridgeElement item = ModelLibrary.Model.wizardBridge.DataList[index] as Wizard.Bridge.BridgeElement;
            float refX = span.L + prevItem.b2 / 2.0f + item.b2 / 2.0f;
            newOrig = new Vector3(refX, 0.0f, 0.0f);
            newOrig = r.GetVector3InGlobalReferenceSystem(newOrig);
            r.Origin = newOrig;
        }

        /// <summary>
        /// Generatore Pila, Spalla, Fondazione
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <param name="indexFoundation"></param>
        /// <param name="r"></param>
        /// <param name="WidthTop"></param>
        /// <param name="WidthBottom"></param>
        /// <param name="normale"></param>
        /// <param name="InclinationAngle"></param>
        private static void generatePilaSpallaFondazione(System.Threading.CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements,
            Collections Collections, Objects.Bridge bridge, Wizard.Bridge.BridgeElement abutment, int index, int indexFoundation, ref ReferenceSystem r,
            float WidthTop, float WidthBottom, Vector3 normale, float InclinationAngle)
        {
            // The body is meshed before the foundation, with the same reference and widths, so the
            // body's elements get the lower keys.
            generatePilaSpalla(ct, ref tempSortedElements, Collections, bridge, abutment, ref r, WidthTop, WidthBottom, InclinationAngle, index);
            generateMasonryFoundation(ct, ref tempSortedElements, Collections, bridge, abutment, index, indexFoundation, ref r,
                WidthTop, WidthBottom, normale, InclinationAngle);
        }

        /// <summary>
        /// Metodo per la generazione della Pila o Spalla vera e propria.
        /// </summary>
        /// <param name="tempSortedElements"></param>
        /// <param name="Collections"></param>
        /// <param name="pila"></param>
        /// <param name="r"></param>
        /// <param name="WidthTop"></param>
        /// <param name="WidthBottom"></param>
        /// <param name="InclinationAngle"></param>
        /// <param name="index"></param>
        private static void generatePilaSpalla(System.Threading.CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements,
            Collections Collections, Objects.Bridge bridge, Wizard.Bridge.BridgeElement pila, ref ReferenceSystem r, float WidthTop, float WidthBottom,
            float InclinationAngle, int index)
        {
            // Both lists come from the item's DataList index and must have the same count, because
            // xBottom is indexed up to the count of xTop.
            List<float> xTop = ModelLibrary.Model.wizardBridge.DiscretizeTopPileb2(index);
            List<float> xBottom = ModelLibrary.Model.wizardBridge.DiscretizeBottomPileb2(index);

            int Njoint = xTop.Count - 1;

            float refz = 0f;
            float refHeightFond = -pila.H;
            // Number of divisions over the height H, rounded by Operations.Arrotonda; for example,
            // H = 6 with QuadLengthMax = 0.5 gives 12.
            int Nz = Operations.Arrotonda((refz - refHeightFond) / QuadLengthMax);

            #region Pila o Spalla
            for (int k = 0; k < Njoint; k++)
            {
                // Corners in local X-Z with Y = 0, in the order bottom-left, bottom-right,
                // top-right, top-left, running from z = -H up to the deck level z = 0.
                List<Vector3> Pos = new List<Vector3>(4);
                Pos.Add(new Vector3(xBottom[k], 0, -pila.H));
                Pos.Add(new Vector3(xBottom[k + 1], 0, -pila.H));
                Pos.Add(new Vector3(xTop[k + 1], 0, 0));
                Pos.Add(new Vector3(xTop[k], 0, 0));

                // Horizontal divisions follow the top edge length of each segment.
                int Nx = Operations.Arrotonda((Pos[2].X - Pos[3].X) / QuadLengthMax);
                for (int ii = 0; ii < 4; ii++)
                {
                    // The corners are converted to global coordinates before AddMesh3 receives
                    // them.
                    Pos[ii] = r.GetVector3InGlobalReferenceSystem(Pos[ii]);
                }
                #region intero travo
                AddMesh3(ct, ref Collections, ref tempSortedElements, Pos, Nz, Nx, bridge.Key, bridge.TypeElem, refz, refHeightFond, WidthTop, WidthBottom,
                    pila.MaterialKey, pila.MaterialKey, -1, true);
                #endregion
            }
            #endregion

            #region Rinforzi Pila o Spalla Sx
            // The left reinforcement quad starts at the body's left edge (-b2/2 at the top,
            // -b1-b2/2 at the bottom) and extends outward by TreinfTopLeft and TreinfBotLeft. It
            // is a single column of Nz quads.
            if (pila.isReinfLeft)
            {
                List<Vector3> Pos = new List<Vector3>(4);
                Pos.Add(new Vector3(-pila.TreinfBotLeft - pila.b1 - pila.b2 / 2, 0, -pila.H));
                Pos.Add(new Vector3(-pila.b1 - pila.b2 / 2, 0, -pila.H));
                Pos.Add(new Vector3(-pila.b2 / 2, 0, 0));
                Pos.Add(new Vector3(-pila.TreinfTopLeft - pila.b2 / 2, 0, 0));

                int Nx = 1;
                for (int ii = 0; ii < 4; ii++)
                {
                    Pos[ii] = r.GetVector3InGlobalReferenceSystem(Pos[ii]);
                }
                #region intero travo
                AddMesh3(ct, ref Collections, ref tempSortedElements, Pos, Nz, Nx, bridge.Key, bridge.TypeElem, refz, refHeightFond, WidthTop, WidthBottom,
                    pila.MaterialReinforcementLeftKey, pila.MaterialReinforcementLeftKey, -1, true);
                #endregion
            }
            #endregion

            #region Rinforzi Pila o Spalla Dx
            // Mirror of the left reinforcement, starting at the right edge (b2/2 at the top,
            // b3+b2/2 at the bottom).
            if (pila.isReinfRight)
            {
                List<Vector3> Pos = new List<Vector3>(4);
                Pos.Add(new Vector3(pila.b3 + pila.b2 / 2, 0, -pila.H));
                Pos.Add(new Vector3(pila.TreinfBotRight + pila.b3 + pila.b2 / 2, 0, -pila.H));
                Pos.Add(new Vector3(pila.TreinfTopRight + pila.b2 / 2, 0, 0));
                Pos.Add(new Vector3(pila.b2 / 2, 0, 0));

                int Nx = 1;
                for (int ii = 0; ii < 4; ii++)
                {
                    Pos[ii] = r.GetVector3InGlobalReferenceSystem(Pos[ii]);
                }
                #region intero travo
                AddMesh3(ct, ref Collections, ref tempSortedElements, Pos, Nz, Nx, bridge.Key, bridge.TypeElem, refz, refHeightFond, WidthTop, WidthBottom,
                    pila.MaterialReinforcementRightKey, pila.MaterialReinforcementRightKey, -1, true);
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Metodo per la generazione delle pile o spalle di forma rostro (o triangolare per le spalle)
        /// </summary>
        /// <param name="tempSortedElements"></param>
        /// <param name="Collections"></param>
        /// <param name="pila"></param>
        /// <param name="r"></param>
        /// <param name="WidthTop"></param>
        /// <param name="WidthBottom"></param>
        /// <param name="InclinationAngle"></param>
        /// <param name="index"></param>
        private static void generateRostroTriangolare(System.Threading.CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements,
            Collections Collections, Objects.Bridge bridge, Wizard.Bridge.BridgeElement pila, ref ReferenceSystem r, float WidthTop, float WidthBottom,
            float InclinationAngle, int index)
        {
            // Same body loop as generatePilaSpalla, with the same discretization lists, but
            // without the side reinforcements.
            List<float> xTop = ModelLibrary.Model.wizardBridge.DiscretizeTopPileb2(index);
            List<float> xBottom = ModelLibrary.Model.wizardBridge.DiscretizeBottomPileb2(index);

            int Njoint = xTop.Count - 1;

            float refz = 0f;
            float refHeightFond = -pila.H;
            int Nz = Operations.Arrotonda((refz - refHeightFond) / QuadLengthMax);

            #region Intera Pila nel caso Rostro o Triangolare
            for (int k = 0; k < Njoint; k++)
            {
                List<Vector3> Pos = new List<Vector3>(4);
                Pos.Add(new Vector3(xBottom[k], 0, -pila.H));
                Pos.Add(new Vector3(xBottom[k + 1], 0, -pila.H));
                Pos.Add(new Vector3(xTop[k + 1], 0, 0));
                Pos.Add(new Vector3(xTop[k], 0, 0));

                int Nx = Operations.Arrotonda((Pos[2].X - Pos[3].X) / QuadLengthMax);
                for (int ii = 0; ii < 4; ii++)
                {
                    Pos[ii] = r.GetVector3InGlobalReferenceSystem(Pos[ii]);
                }
                #region intero travo
                AddMesh3(ct, ref Collections, ref tempSortedElements, Pos, Nz, Nx, bridge.Key, bridge.TypeElem, refz, refHeightFond, WidthTop,
                    WidthBottom, pila.MaterialKey, pila.MaterialKey, -1, true);
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Metodo per la generazione delle fondazioni in muratura
        /// </summary>
        /// <param name="tempSortedElements"></param>
        /// <param name="Collections"></param>
        /// <param name="pila"></param>
        /// <param name="r"></param>
        /// <param name="WidthTop"></param>
        /// <param name="WidthBottom"></param>
        /// <param name="normale"></param>
        /// <param name="InclinationAngle"></param>
        private static void generateMasonryFoundation(System.Threading.CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements,
            Collections Collections, Objects.Bridge bridge, Wizard.Bridge.BridgeElement pila, int index, int indexFoundation, ref ReferenceSystem r,
            float WidthTop, float WidthBottom, Vector3 normale, float InclinationAngle)
        {
            #region Trovo il riferimento per la fondazione corrente
            Objects.Object.GroupObjects group;
            // The group is looked up by name among the templates, and created and registered when
            // no template has that name. Every restraint of this foundation is then tagged with
            // its key.
            string GroupName = bridge.getFoundationName(indexFoundation);
            var groups = from Objects.Template.TemplateBase x in Collections.Templates.Values where x.Name == GroupName select x;
            if (groups.Count() > 0)
                group = groups.First() as Objects.Object.GroupObjects;
            else
            {
                group = new Objects.Object.GroupObjects();
                group.Name = GroupName;
                group.Description = GroupName;
                GroupObjectOperations.AddInCollection(UtilityLibrary.DefaultValues.PathSessionDir, ref Collections, group);
            }
            #endregion
            // Only the bottom discretization is used, so each foundation quad is a vertical
            // rectangle with the same X at top and bottom.
            List<float> xBottom = ModelLibrary.Model.wizardBridge.DiscretizeBottomFondazionePileb2(index);

            int Njoint = xBottom.Count - 1;

            float refz = -pila.H;
            float refHeightFond = -pila.H - pila.Hf;
            // Vertical divisions come from the foundation depth Hf alone; for example, Hf = 1.5
            // with QuadLengthMax = 0.5 gives 3.
            int Nz = Operations.Arrotonda(pila.Hf / QuadLengthMax);

            #region Fondazione
            for (int k = 0; k < Njoint; k++)
            {
                List<Vector3> Pos = new List<Vector3>(4);
                Pos.Add(new Vector3(xBottom[k], 0, -pila.H - pila.Hf));
                Pos.Add(new Vector3(xBottom[k + 1], 0, -pila.H - pila.Hf));
                Pos.Add(new Vector3(xBottom[k + 1], 0, -pila.H));
                Pos.Add(new Vector3(xBottom[k], 0, -pila.H));

                // Horizontal divisions come from each segment's width.
                int Nx = Operations.Arrotonda((xBottom[k + 1] - xBottom[k]) / QuadLengthMax);
                for (int ii = 0; ii < 4; ii++)
                {
                    Pos[ii] = r.GetVector3InGlobalReferenceSystem(Pos[ii]);
                }

                #region intero travo
                AddMesh3(ct, ref Collections, ref tempSortedElements, Pos, Nz, Nx, bridge.Key, bridge.TypeElem, refz, refHeightFond, WidthTop,
                    WidthBottom, pila.MaterialFoundationKey, pila.MaterialFoundationKey, -1, true);
                #endregion

                #region Aggiungo i nodi ed i vincoli sulle linee
                // The keys Count+1, Count+2 and Count+3 go to the two nodes and the restraint.
                // SortedList.Add throws if any of them is already taken.
                int NewIndSurf = tempSortedElements.Count;
                int[] inOut = new int[2];
                Node nuovonodo;
                // The nodes sit on the quad's bottom corners, which are already in global
                // coordinates.
                nuovonodo = new Node(++NewIndSurf, Pos[0]);
                tempSortedElements.Add(NewIndSurf, nuovonodo);
                inOut[0] = NewIndSurf;

                nuovonodo = new Node(++NewIndSurf, Pos[1]);
                tempSortedElements.Add(NewIndSurf, nuovonodo);
                inOut[1] = NewIndSurf;

                // A line restraint along the bottom edge of this segment, from Pos[1] to Pos[0].
                // It uses the bottom width and the same normal at both ends.
                GeometryLineRestraint NewLin = new GeometryLineRestraint(bridge.Key, bridge.TypeElem, 0, Pos[1], Pos[0], inOut[1], inOut[0],
                    WidthBottom, 30, Tipi.HorizzontalAlignmentEnum.Center);
                NewLin.SetNormal(0, normale);
                NewLin.SetNormal(1, normale);

                // Translations map X to U1, Y to U3 and Z to U2. Each is fixed when flagged, and
                // otherwise is unilateral in compression; Z is the exception and becomes elastic.
                if (pila.IsFixDirX)
                    NewLin.U1mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.Fixed;
                else
                    NewLin.U1mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.linear_elastic_unilateral_in_compression;

                if (pila.IsFixDirY)
                    NewLin.U3mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.Fixed;
                else
                    NewLin.U3mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.linear_elastic_unilateral_in_compression;

                if (pila.IsFixDirZ)
                    NewLin.U2mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.Fixed;
                else
                {
                    NewLin.U2mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.Elastic;
                    // The final K2 is Kz times the contact area, which is WidthBottom times the
                    // edge length; for example, Kz = 1000, a width of 2 and a length of 3 give
                    // 6000.
                    float leni = (Pos[0] - Pos[1]).Length();
                    float Areai = WidthBottom * leni;
                    int Nxi = Math.Max(1, Operations.Arrotonda(leni / QuadLengthMax));
                    NewLin.K2 = pila.Kz / Nxi * pila.Bf * pila.Wf;
                    NewLin.K2 = pila.Kz * Areai;
                }
                // Rotations map X to R1, Y to R3 and Z to R2; each is fixed when flagged, and
                // otherwise uses flat_cracking.
                if (pila.IsFixRotDirX)
                    NewLin.R1mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.Fixed;
                else
                    NewLin.R1mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.flat_cracking;

                if (pila.IsFixRotDirY)
                    NewLin.R3mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.Fixed;
                else
                    NewLin.R3mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.flat_cracking;

                if (pila.IsFixRotDirZ)
                    NewLin.R2mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.Fixed;
                else
                    NewLin.R2mechBehaviourType = Tipi.MechanicalBehaviourTypeEnum.flat_cracking;

                NewLin.KeyGroupObjects = group.Key;

                // The restraint takes the third consecutive key after the two nodes.
                tempSortedElements.Add(++NewIndSurf, NewLin);
                #endregion
            }
            #endregion
        }
    }
}
