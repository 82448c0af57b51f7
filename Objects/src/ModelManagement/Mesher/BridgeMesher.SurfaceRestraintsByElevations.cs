/*
 * Builds flat four-node surface restraint panels beside each bridge support, reading the shared
 * wizard data rather than the bridge passed in. Every BridgeElement in the wizard list after index
 * 0 is paired with a section abscissa, and its SpintaPassivaSX and SpintaPassivaDX flags decide
 * whether panels are built on the decreasing-x side, the increasing-x side, or both. Each side can
 * get up to three panels: a vertical one over the foundation depth, a sloped one over the element
 * height cut off at a level, and, for some abutment kinds, one above zero sized from the bridge
 * widths. The corners of each panel become new Node entries in tempSortedElements, keyed from the
 * list's current count, and are then handed to AddSurfRestr with that side's material key, the
 * load condition and the level that limits the panels. Transverse offsets all run along one skewed
 * direction built from the bridge inclination angle.
 */
namespace ModelManagement.Mesher
{
    using global::Objects;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading;
    using global::Microsoft.Xna.Framework;
    using global::ModelLibrary.Wizard.Bridge;
    using UtilityLibrary.Matematics;
    using UtilityLibrary.Tipi;

    /// <summary>
    /// Utility functions to create a structural mesh for Bridge domain problems.
    /// </summary>
    public static partial class BridgeMesher
    {
        #region AbutmentWaller, here

        /// <summary>
        /// Add the natural slope boundary condition to the stuctural model
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="tempSortedElements"></param>
        /// <param name="SpanElements"></param>
        /// <param name="collections"></param>
        /// <param name="bridge"></param>
        /// <param name="spanList"></param>
        /// <param name="Abscissa">Coordinate of the X of each section</param>
        /// <param name="elevations"></param>
        /// <param name="Nstrati"></param>
        /// <param name="Width"></param>
        /// <param name="Y"></param>
        /// <param name="normale"></param>
        /// <param name="loadConditionKey"></param>
        private static void AddSurfaceRestraints(CancellationToken ct, ref SortedList<int, Element> tempSortedElements,
            ref List<Element> SpanElements, ref ModelLibrary.Collections collections,
            ref Bridge bridge, List<Span> spanList, List<float> Abscissa, ModelLibrary.Wizard.Bridge.Elevations elevations, int Nstrati,
            float Width, float Y, Vector3 normale, int loadConditionKey)
        {
            // H_empty is the upper z of the panel being built. A panel is added only when H_empty
            // is strictly above that panel's lower z (lGz), so an empty or inverted range creates
            // no nodes and no restraint.
            float H_empty;
            // Bridge-wide values come from the static wizard. The inclination angle is stored in
            // degrees and is turned into radians here before taking its cosine and sine.
            BridgeDefinition BD = ModelLibrary.Model.wizardBridge.GetBridgeDefinition();
            float Alfa = BD.InclinationAngle * (float)(Math.PI / 180.0);
            float cosa = (float)Math.Cos(Alfa);
            float sina = (float)Math.Sin(Alfa);
            // The incoming normale is overwritten with a horizontal vector tilted by the
            // inclination: (0, -1, 0) at 0° and about (-0.5, -0.866, 0) at 30°. Offsets below are
            // divided by cosa, so an offset d moves a point by -d in y and by -d·tan(Alfa) in x.
            normale = new Vector3(-sina, -cosa, 0);
            // Dividing a width by xy (twice cosa) gives half that width along the skewed
            // direction; after multiplying by normale, a 4 m width puts the edges at y = ±2 at any
            // angle.
            var xy = 2 * cosa;
            int materialKey;
            float lX, lY1, lY2;
            float h_waller = 0;
            float Z;
            float lGz;
            float hGz;
            SortedList<int, Node> nodiPolygon = new SortedList<int, Node>();
            // The corner array and key array are shared by every panel and overwritten each time,
            // so their contents only describe the most recently built panel.
            int[] nodeKeys = new int[4];
            Vector3[] node = new Vector3[4];
            int insertedNodeKey;
            // Index 0 of DataList is skipped. Entry i is paired with Abscissa element i - 1, so
            // Abscissa needs at least DataList.Count - 1 values, or ElementAt throws.
            for (int i = 1; i < ModelLibrary.Model.wizardBridge.DataList.Count; i++)
            {
                // Entries that are not BridgeElement are skipped without producing anything.
                BridgeElement bw = ModelLibrary.Model.wizardBridge.DataList[i] as BridgeElement;
                if (bw == null)
                { continue; }

                // These two half-widths use the bridge-level WidthTopPile and Width, not the
                // element's own widths. Only the panels above zero use them: deltaZtopPile at z =
                // 0 and deltaZ at the top edge.
                float deltaZtopPile = BD.WidthTopPile / xy;  /*"Sporgenza pali a monte (passiva sinistra)           " */
                float deltaZ = BD.Width / xy;   /* spunzonamento a valle */

                // Z moves every element-based transverse offset when the element's w2 differs from
                // the bridge's Width2. Sinistro adds (w2 - Width2)/2 and Destro subtracts it;
                // Center and unknown values add nothing. Example: w2 = 10 and Width2 = 8 give Z =
                // 1 for Sinistro and -1 for Destro.
                switch (bw.VerticalAllignment)
                {
                    case VerticalAlignmentEnum.Center:
                        Z = 0;
                        break;
                    case VerticalAlignmentEnum.Sinistro:
                        Z = (bw.w2 - BD.Width2) / 2;
                        break;
                    case VerticalAlignmentEnum.Destro:
                        Z = -(bw.w2 - BD.Width2) / 2;
                        break;
                    default:
                        Z = 0;
                        break;
                }

                // Left side: panels lie at x below the abscissa and use MaterialGeo1Key and Hsp1.
                // The Pier check below reuses this materialKey.
                if (bw.SpintaPassivaSX)
                {
                    materialKey = bw.MaterialGeo1Key;
                    // Abutment of kind Muro: the faces are measured from the abscissa itself, and
                    // this is the only left-side case with a panel above zero.
                    if (bw is Abutment abutment && abutment.AbutmentKind == kindOfAbutment.Muro)
                    {
                        materialKey = bw.MaterialGeo1Key;
                        // hGz is the z level reached by Hsp1 above the foundation bottom, which is
                        // at -H - Hf; the element top is at 0. Example: H = 6, Hf = 1.5, Hsp1 = 4
                        // gives hGz = -3.5.
                        hGz = bw.Hsp1 - bw.H - bw.Hf;
                        // h_waller carries this level into AddSurfRestr and into the check for the
                        // panel above zero. It keeps its value across iterations until a later
                        // branch reassigns it.
                        h_waller = hGz;

                        lX = System.Linq.Enumerable.ElementAt(Abscissa, i - 1);
                        // The vertical face sits b1 + B1f back from the abscissa.
                        lY1 = lX - bw.b1 - bw.B1f;
                        lGz = -bw.H - bw.Hf;
                        // The foundation panel spans from -H - Hf up to the lower of hGz and -H,
                        // so it never rises above the element base. Example: min(-3.5, -6) = -6 >
                        // -7.5 gives a panel from -7.5 to -6. With Hsp1 = 0, hGz = -7.5 and no
                        // panel is added.
                        H_empty = Math.Min(hGz, -bw.H);

                        if (H_empty > lGz)
                        {
                            // Corners go bottom on the w3 side, bottom on the w1 side, top on the
                            // w1 side, then top on the w3 side, so they run around the quad's
                            // edge. One side reaches w2/2 + w3 + W3f and the other w2/2 + w1 +
                            // W1f, both shifted by Z.
                            node[0] = new Vector3(lY1, 0, lGz)
                                + normale * ((bw.w2 / 2f + bw.w3 + bw.W3f + Z) / cosa);
                            node[1] = new Vector3(lY1, 0, lGz)
                                + normale * ((-bw.w2 / 2f - bw.w1 - bw.W1f + Z) / cosa);
                            node[2] = new Vector3(lY1, 0, H_empty)
                                + normale * ((-bw.w2 / 2f - bw.w1 - bw.W1f + Z) / cosa);
                            node[3] = new Vector3(lY1, 0, H_empty)
                                + normale * ((bw.w2 / 2f + bw.w3 + bw.W3f + Z) / cosa);

                            nodiPolygon.Clear();
                            // New keys run from Count + 1 to Count + 4. This only works if the
                            // list's existing keys do not already use those numbers, because
                            // SortedList.Add throws on a duplicate key.
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            // insertedNodeKey is passed by reference, but any value AddSurfRestr
                            // leaves in it is not reused: the next panel restarts its key count
                            // from tempSortedElements.Count.
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKey,
                                loadConditionKey, h_waller); // SpintaPassivaSX
                        }

                        // The element panel spans from the base at -H up to the lower of hGz and
                        // 0. Example: hGz = -3.5 gives H_empty = -3.5, which is above -6, so the
                        // panel is built.
                        lGz = -bw.H;
                        H_empty = Math.Min(hGz, 0);
                        if (H_empty > lGz)
                        {
                            // The bottom edge sits b1 back from the abscissa and includes w1 and
                            // w3. The top edge sits at the abscissa at z = 0 with only ±w2/2,
                            // which makes a sloped, tapered face.
                            node[0] = new Vector3(lX - bw.b1, 0, lGz) + normale * ((bw.w2 / 2f + bw.w3 + Z) / cosa);
                            node[1] = new Vector3(lX - bw.b1, 0, lGz) + normale * ((-bw.w2 / 2f - bw.w1 + Z) / cosa);
                            node[2] = new Vector3(lX, 0, 0) + normale * (-bw.w2 / 2f + Z) / cosa;
                            node[3] = new Vector3(lX, 0, 0) + normale * ((bw.w2 / 2f + Z) / cosa);

                            // A horizontal plane at z = H_empty cuts the edges from node 0 to node
                            // 3 and from node 1 to node 2, and the cut points replace the top
                            // corners. Example: an edge from -6 to 0 cut at -3.5 keeps 2.5/6 of
                            // its rise. When hGz is 0 or more, the plane is at 0 and the corners
                            // stay where they are.
                            Vector4 plane = Operations.GetPlane(new Vector3(0, 0, H_empty), Vector3.UnitZ);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[0], node[3] - node[0]), out node[3]);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[1], node[2] - node[1]), out node[2]);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKey,
                                loadConditionKey, h_waller);
                        }

                        //Terreno a valle
                        float minZ = elevations.GetZ(lX, 3, 0);
                        // The panel above zero uses the value elevations.GetZ returns at this
                        // abscissa, capped by h_waller. It is built only when both values are
                        // above 0.
                        H_empty = Math.Min(h_waller, minZ);
                        lGz = 0;
                        if (H_empty > lGz)
                        {
                            // The bottom edge at z = 0 spans ±deltaZtopPile and the top edge at
                            // H_empty spans ±deltaZ. Both are centred on the axis and ignore Z and
                            // the element's own widths.
                            node[0] = new Vector3(lX, 0, 0) + normale * deltaZtopPile;
                            node[1] = new Vector3(lX, 0, 0) + normale * (-deltaZtopPile);
                            node[2] = new Vector3(lX, 0, H_empty) + normale * (-deltaZ);
                            node[3] = new Vector3(lX, 0, H_empty) + normale * deltaZ;

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKey,
                                loadConditionKey, h_waller);
                        }
                    }

                    // Pier on the left: the same foundation and element panels, but measured from
                    // b2/2 back from the abscissa, and with no panel above zero.
                    if (bw is Pier)
                    {
                        hGz = bw.Hsp1 - bw.H - bw.Hf;
                        h_waller = hGz;

                        lX = Abscissa.ElementAt(i - 1);
                        // Example: b2 = 2, b1 = 1, B1f = 0.5 put the vertical face 2.5 behind the
                        // abscissa.
                        lY1 = lX - bw.b2 / 2 - bw.b1 - bw.B1f;
                        lGz = -bw.H - bw.Hf;
                        H_empty = Math.Min(hGz, -bw.H);
                        if (H_empty > lGz)
                        {
                            node[0] = new Vector3(lY1, 0, lGz)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);
                            node[1] = new Vector3(lY1, 0, lGz)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[2] = new Vector3(lY1, 0, H_empty)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[3] = new Vector3(lY1, 0, H_empty)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKey,
                                loadConditionKey, h_waller);
                        }

                        lGz = -bw.H;
                        H_empty = Math.Min(hGz, 0);
                        if (H_empty > lGz)
                        {
                            // The sloped face runs from lX - b2/2 - b1 at the base to lX - b2/2 at
                            // z = 0. Its top corners are then cut down to H_empty in the same way
                            // as for the Muro abutment.
                            node[0] = new Vector3(lX - bw.b2 / 2 - bw.b1, 0, lGz)
                                + normale * (bw.w2 / 2f + bw.w3 + Z) / cosa;
                            node[1] = new Vector3(lX - bw.b2 / 2 - bw.b1, 0, lGz)
                                + normale * (-bw.w2 / 2f - bw.w1 + Z) / cosa;
                            node[2] = new Vector3(lX - bw.b2 / 2, 0, 0)
                                + normale * (-bw.w2 / 2f + Z) / cosa;
                            node[3] = new Vector3(lX - bw.b2 / 2, 0, 0)
                                + normale * ((bw.w2 / 2f) + Z) / cosa;

                            Vector4 plane = Operations.GetPlane(new Vector3(0, 0, H_empty), Vector3.UnitZ);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[0], node[3] - node[0]), out node[3]);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[1], node[2] - node[1]), out node[2]);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKey,
                                loadConditionKey, h_waller);
                        }
                    }

                    // Abutment of kind DataTable on the left: panels are measured from the full b2
                    // behind the abscissa, and there is no panel above zero on this side.
                    if (bw is Abutment Abutment && Abutment.AbutmentKind == kindOfAbutment.DataTable)
                    {
                        hGz = bw.Hsp1 - bw.H - bw.Hf;
                        h_waller = hGz;

                        lX = System.Linq.Enumerable.ElementAt(Abscissa, i - 1);
                        // The vertical face sits b2 + b1 + B1f back from the abscissa.
                        lY2 = lX - bw.b2 - bw.b1 - bw.B1f;
                        lGz = -bw.H - bw.Hf;
                        H_empty = Math.Min(hGz, -bw.H);

                        if (H_empty > lGz)
                        {
                            node[0] = new Vector3(lY2, 0, lGz)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);
                            node[1] = new Vector3(lY2, 0, lGz)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[2] = new Vector3(lY2, 0, H_empty)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[3] = new Vector3(lY2, 0, H_empty)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKey,
                                loadConditionKey, h_waller);
                        }

                        lGz = -bw.H;
                        H_empty = Math.Min(hGz, 0);
                        if (H_empty > lGz)
                        {
                            // The sloped face runs from lX - b2 - b1 at the base to lX - b2 at z =
                            // 0.
                            node[0] = new Vector3(lX - bw.b2 - bw.b1, 0, lGz)
                                + normale * (bw.w2 / 2f + bw.w3 + Z) / cosa;
                            node[1] = new Vector3(lX - bw.b2 - bw.b1, 0, lGz)
                                + normale * (-bw.w2 / 2f - bw.w1 + Z) / cosa;
                            node[2] = new Vector3(lX - bw.b2, 0, 0)
                                + normale * (-bw.w2 / 2f + Z) / cosa;
                            node[3] = new Vector3(lX - bw.b2, 0, 0)
                                + normale * ((bw.w2 / 2f) + Z) / cosa;
                            Vector4 plane = Operations.GetPlane(new Vector3(0, 0, H_empty), Vector3.UnitZ);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[0], node[3] - node[0]), out node[3]);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[1], node[2] - node[1]), out node[2]);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKey,
                                loadConditionKey, h_waller);
                        }
                    }
                }

                //-------------- SPINTA DESTRA ---------------------------------------------
                if (bw.SpintaPassivaDX)
                {
                    // Right side: the mirror of the left, with panels at x above the abscissa,
                    // MaterialGeo2Key, and levels from Hsp2.
                    int materialKeydx = bw.MaterialGeo2Key;

                    if (ModelLibrary.Model.wizardBridge.DataList[i] is Abutment muro && muro.AbutmentKind == kindOfAbutment.Muro)
                    {
                        // h_m1 is the Hsp2 counterpart of hGz. Example: Hsp2 = 5, H = 6, Hf = 1.5
                        // give -2.5.
                        var h_m1 = bw.Hsp2 - bw.H - bw.Hf;
                        h_waller = h_m1;
                        float x;
                        float y1;

                        x = System.Linq.Enumerable.ElementAt(Abscissa, i - 1);
                        // The vertical face sits b2 + b3 + B3f past the abscissa.
                        y1 = x + bw.b2 + bw.b3 + bw.B3f;
                        lGz = -bw.H - bw.Hf;

                        // Same rule as on the left: the foundation panel tops out at the lower of
                        // h_m1 and -H and is built only when that is above -H - Hf.
                        H_empty = Math.Min(h_m1, -bw.H);
                        if (H_empty > lGz)
                        {
                            node[0] = new Vector3(y1, 0, lGz)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);
                            node[1] = new Vector3(y1, 0, lGz)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[2] = new Vector3(y1, 0, H_empty)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[3] = new Vector3(y1, 0, H_empty)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int j = 0; j < 4; j++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[j]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[j] = nd.Key;
                                nodiPolygon.Add(j, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKeydx,
                                loadConditionKey, h_waller);
                        }

                        lGz = -bw.H;
                        // The element panel is limited by the lower of h_m1 and 0. It is skipped
                        // when h_m1 is at or below -H.
                        H_empty = Math.Min(h_m1, 0);

                        if (H_empty > lGz)
                        {
                            // The sloped face runs from x + b2 + b3 at the base to x + b2 at z =
                            // 0. Its top corners are then cut down to H_empty.
                            node[0] = new Vector3(x + bw.b2 + bw.b3, 0, lGz)
                                + normale * ((bw.w2 / 2f + bw.w3 + Z) / cosa);
                            node[1] = new Vector3(x + bw.b2 + bw.b3, 0, lGz)
                                + normale * ((-bw.w2 / 2f - bw.w1 + Z) / cosa);
                            node[2] = new Vector3(x + bw.b2, 0, 0)
                                + normale * (-bw.w2 / 2f + Z) / cosa;
                            node[3] = new Vector3(x + bw.b2, 0, 0)
                                + normale * (bw.w2 / 2f + Z) / cosa;

                            Vector4 plane = Operations.GetPlane(new Vector3(0, 0, H_empty), Vector3.UnitZ);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[0], node[3] - node[0]), out node[3]);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[1], node[2] - node[1]), out node[2]);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKeydx,
                                loadConditionKey, h_waller);
                        }
                    }
                    // Pier on the right: faces are measured from b2/2 past the abscissa, mirroring
                    // the left-side pier, with no panel above zero.
                    if (ModelLibrary.Model.wizardBridge.DataList[i] is Pier)
                    {
                        var h_m1 = bw.Hsp2 - bw.H - bw.Hf;
                        h_waller = h_m1;
                        float x;
                        float y1;

                        x = System.Linq.Enumerable.ElementAt(Abscissa, i - 1);
                        // Example: b2 = 2, b3 = 1, B3f = 0.5 put the vertical face 2.5 past the
                        // abscissa.
                        y1 = x + (bw.b2 / 2) + bw.b3 + bw.B3f;
                        lGz = -bw.H - bw.Hf;

                        H_empty = Math.Min(h_m1, -bw.H);
                        if (H_empty > lGz)
                        {
                            node[0] = new Vector3(y1, 0, lGz)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);
                            node[1] = new Vector3(y1, 0, lGz)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[2] = new Vector3(y1, 0, H_empty)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[3] = new Vector3(y1, 0, H_empty)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int j = 0; j < 4; j++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[j]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[j] = nd.Key;
                                nodiPolygon.Add(j, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKeydx,
                                loadConditionKey, h_waller);
                        }

                        lGz = -bw.H;
                        H_empty = Math.Min(h_m1, 0);

                        if (H_empty > lGz)
                        {
                            // The sloped face runs from x + b2/2 + b3 at the base to x + b2/2 at z
                            // = 0.
                            node[0] = new Vector3(x + (bw.b2 / 2) + bw.b3, 0, lGz)
                                + normale * ((bw.w2 / 2f + bw.w3 + Z) / cosa);
                            node[1] = new Vector3(x + (bw.b2 / 2) + bw.b3, 0, lGz)
                                + normale * ((-bw.w2 / 2f - bw.w1 + Z) / cosa);
                            node[2] = new Vector3(x + (bw.b2 / 2), 0, 0)
                                + normale * (-bw.w2 / 2f + Z) / cosa;
                            node[3] = new Vector3(x + (bw.b2 / 2), 0, 0)
                                + normale * (bw.w2 / 2f + Z) / cosa;

                            Vector4 plane = Operations.GetPlane(new Vector3(0, 0, H_empty), Vector3.UnitZ);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[0], node[3] - node[0]), out node[3]);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[1], node[2] - node[1]), out node[2]);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKeydx,
                                loadConditionKey, h_waller);
                        }
                    }
                    // Abutment of kind DataTable on the right: faces are measured from the
                    // abscissa itself, not past b2. This is the only right-side case with a panel
                    // above zero.
                    if (ModelLibrary.Model.wizardBridge.DataList[i] is Abutment Abutment && Abutment.AbutmentKind == kindOfAbutment.DataTable)
                    {
                        var h_m1 = bw.Hsp2 - bw.H - bw.Hf;
                        h_waller = h_m1;
                        float x;

                        x = System.Linq.Enumerable.ElementAt(Abscissa, i - 1);
                        // The vertical face sits b3 + B3f past the abscissa.
                        lY1 = x + bw.b3 + bw.B3f;
                        lGz = -bw.H - bw.Hf;

                        H_empty = Math.Min(h_m1, -bw.H);
                        if (H_empty > lGz)
                        {
                            // Here corner 0 is on the w1 side and corner 1 on the w3 side, the
                            // reverse of the other panels, so this quad's corners run in the
                            // opposite direction.
                            node[0] = new Vector3(lY1, 0, lGz)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);
                            node[1] = new Vector3(lY1, 0, lGz)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);
                            node[2] = new Vector3(lY1, 0, H_empty)
                                + normale * (((bw.w2 / 2f) + bw.w3 + bw.W3f + Z) / cosa);
                            node[3] = new Vector3(lY1, 0, H_empty)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 - bw.W1f + Z) / cosa);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int j = 0; j < 4; j++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[j]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[j] = nd.Key;
                                nodiPolygon.Add(j, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKeydx,
                                loadConditionKey, h_waller);
                        }

                        lGz = -bw.H;
                        H_empty = Math.Min(h_m1, 0);

                        if (H_empty > lGz)
                        {
                            // The sloped face runs from x + b3 at the base to x at z = 0, with the
                            // same reversed corner order. Node 0 and node 3 are both on the w1
                            // side, so the plane cut still trims matching edges.
                            node[0] = new Vector3(x + bw.b3, 0, lGz)
                                + normale * ((-(bw.w2 / 2f) - bw.w1 + Z) / cosa);
                            node[1] = new Vector3(x + bw.b3, 0, lGz)
                                + normale * ((bw.w2 / 2f) + bw.w3 + Z) / cosa;

                            node[2] = new Vector3(x, 0, 0)
                                + normale * ((bw.w2 / 2f) + Z) / cosa;
                            node[3] = new Vector3(x, 0, 0)
                                + normale * (-bw.w2 / 2f + Z) / cosa;

                            Vector4 plane = Operations.GetPlane(new Vector3(0, 0, H_empty), Vector3.UnitZ);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[0], node[3] - node[0]), out node[3]);
                            Operations.FindIntersectionRayAndPlane(plane, new Ray(node[1], node[2] - node[1]), out node[2]);

                            nodiPolygon.Clear();
                            insertedNodeKey = tempSortedElements.Count;
                            for (int jjj = 0; jjj < 4; jjj++)
                            {
                                Node nd = new Node(++insertedNodeKey, node[jjj]);
                                tempSortedElements.Add(nd.Key, nd);
                                nodeKeys[jjj] = nd.Key;
                                nodiPolygon.Add(jjj, nd);
                            }
                            AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKeydx,
                                loadConditionKey, h_waller);
                        }

                        //Terreno a valle
                        {
                            // The panel above zero is limited by h_waller, which here comes from
                            // Hsp2. Its corners are mirrored in sign from the left-side Muro
                            // panel, which keeps the reversed order of this block.
                            float minZ = elevations.GetZ(x, 3, 0);
                            H_empty = Math.Min(h_waller, minZ);
                            lGz = 0;
                            if (H_empty > lGz)
                            {
                                node[0] = new Vector3(x, 0, 0) + normale * (-deltaZtopPile);
                                node[1] = new Vector3(x, 0, 0) + normale * (deltaZtopPile);
                                node[2] = new Vector3(x, 0, H_empty) + normale * deltaZ;
                                node[3] = new Vector3(x, 0, H_empty) + normale * (-deltaZ);

                                nodiPolygon.Clear();
                                insertedNodeKey = tempSortedElements.Count;
                                for (int jjj = 0; jjj < 4; jjj++)
                                {
                                    Node nd = new Node(++insertedNodeKey, node[jjj]);
                                    tempSortedElements.Add(nd.Key, nd);
                                    nodeKeys[jjj] = nd.Key;
                                    nodiPolygon.Add(jjj, nd);
                                }
                                AddSurfRestr(ref tempSortedElements, ref insertedNodeKey, nodeKeys, node, materialKeydx,
                                    loadConditionKey, h_waller);
                            }
                        }
                    }
                }
            }
            nodiPolygon = null;
        }
        #endregion
    }
}
