/*
 * Builds a shell mesh of quads for a drum with an elliptical section whose axis runs along local
 * X. AddDrum meshes the full closed ring; AddDrumIncompleted meshes an arc between the drum's
 * first and last angles. Both collect break angles and heights from the drum's openings and turn
 * polar angles into ellipse parameter angles with GetTeta. They measure each arc with LArco and
 * place subdivisions at equal arc length by Newton iteration. Grid cells lying wholly inside an
 * opening are skipped (IsOpening); every other cell gets four new nodes, a quad and possibly a
 * base line restraint, all keyed by one ascending counter in the returned SortedList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;
using Microsoft.Xna.Framework;
using System.Threading;
using HiStrA.Plugins;
using Objects;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
    /// <summary>
    /// Holds no state of its own: the three mesh settings below are read and written through
    /// DefaultValues, so setting them changes the defaults seen by every later call.
    /// </summary>
    public static class DrumMesher
    {
        /// <summary>
        /// Target edge length of a quad; arc and height spans are divided by it and rounded to get
        /// element counts. AddDrum and AddDrumIncompleted read it when the drum's
        /// IsGeometryCustomized is false.
        /// </summary>
        public static float QuadLengthMax
        {
            get { return DefaultValues.DrumMesherQuadLengthMax; }
            set { DefaultValues.DrumMesherQuadLengthMax = value; }
        }

        /// <summary>
        /// Lower bound on the number of quads in each height band, applied after the rounded count
        /// is computed.
        /// </summary>
        public static int QuadNumMinVertical
        {
            get { return DefaultValues.DrumMesherQuadNumMinVertical; }
            set { DefaultValues.DrumMesherQuadNumMinVertical = value; }
        }

        /// <summary>
        /// Lower bound on the number of quads along each arc between two break angles, applied
        /// after the rounded count is computed.
        /// </summary>
        public static int QuadNumMinHorizontal
        {
            get { return DefaultValues.DrumMesherQuadNumMinHorizontal; }
            set { DefaultValues.DrumMesherQuadNumMinHorizontal = value; }
        }

        /// <summary>
        /// Meshes the whole closed ellipse of the drum from height 0 to H. Break angles are the
        /// openings' sides plus the quarter points 0, π/2, π and 3π/2. Break heights are the
        /// openings' bottoms and tops plus 0 and H. The ring is cut into arcs between consecutive
        /// break angles, with the last arc wrapping back to the first across 2π. Each arc and each
        /// height band is subdivided. Every cell not inside an opening yields four new nodes and
        /// one quad.
        /// </summary>
        public static SortedList<int, Objects.Element> AddDrum(
            CancellationToken ct,
            ref global::ModelLibrary.Collections AllCollections,
            Objects.Drum mydrum)
        {
            // ritorna la SortedList con tutti nodi e quad
            SortedList<int, Objects.Element> reslt = new SortedList<int, Objects.Element>();
            // Shared key counter, incremented before every node, quad or restraint is added. Keys
            // therefore start at 1, are unique within the result and follow creation order.
            int Bufferside = 0;

            Objects.Node tmpNode;
            Objects.Quad tmpQuad;

            // Keys of the current quad's corners in polygon order: 0 bottom at the cell's first
            // angle, 1 bottom at the next angle, 2 top at the next angle, 3 top at the first
            // angle.
            int[] KeyNodePolygon = new int[4];

            // Abscissae of six-point Gauss–Legendre quadrature on [-1, 1], passed to LArco.
            float[] GaussPointT = new float[6];
            GaussPointT[0] = 0.9324695f;
            GaussPointT[1] = 0.6612094f;
            GaussPointT[2] = 0.2386192f;
            GaussPointT[3] = -0.2386192f;
            GaussPointT[4] = -0.6612094f;
            GaussPointT[5] = -0.9324695f;

            // Weights matching GaussPointT index by index; they sum to 2, the length of [-1, 1].
            float[] Gausst = new float[6];
            Gausst[0] = 0.17132449f;
            Gausst[1] = 0.36076158f;
            Gausst[2] = 0.46791393f;
            Gausst[3] = 0.46791393f;
            Gausst[4] = 0.36076158f;
            Gausst[5] = 0.17132449f;

            float H;
            float r1, s1;
            int Nellipseside;
            // Break angles in radians (polar angle about the drum axis), kept sorted. The value is
            // the key of the opening that introduced the angle, or a negative marker. Keys are
            // compared as exact floats, so two nearly equal angles give two entries.
            SortedList<float, int> SideAngle = new SortedList<float, int>();
            float[] YellipseSide;

            List<InfoOpening> _infoOpenings = new List<InfoOpening>();
            int Nheight;
            // Break heights measured from the drum's bottom, kept sorted, with the same key/value
            // scheme as SideAngle.
            SortedList<float, int> SideHeight = new SortedList<float, int>();
            float[] ZSideHeight, SideArcYGloabl, SideArcTeta;
            int[] NelemArc, NelemHeight;
            int NellipseElements;
            float[] ZheightElements;
            float[] ArcLength;
            int ncord;
            // Convergence limit, in radians, for the Newton step that moves subdivision angles to
            // equal arc length.
            float tol = 0.00010f;
            float dev;
            Vector3[] globalcord, normals;

            float[] Thickness = new float[4];

            Objects.Node node1;
            AllCollections.Nodes.Collection.TryGetValue(mydrum.NodeKeys[0], out node1);
            Objects.Node node2;
            AllCollections.Nodes.Collection.TryGetValue(mydrum.NodeKeys[1], out node2);
            // Drum height along its axis. Both node keys must resolve in AllCollections. The local
            // X coordinate of every node then runs from 0 to H.
            H = node2.Z - node1.Z;

            // Semi-axes of the elliptical section: r1 along local Y, s1 along local Z.
            r1 = mydrum.Ray1;
            s1 = mydrum.Ray2;

            float tmpQuadLenghtMax;
            int tmpQuadNumMinVertical;
            int tmpQuadNumMinHorizontal;
            // A customised drum carries its own mesh settings; otherwise the shared defaults above
            // apply.
            if (mydrum.IsGeometryCustomized)
            {
                tmpQuadLenghtMax = mydrum.QuadLengthMax;
                tmpQuadNumMinVertical = mydrum.QuadNumMinVertical;
                tmpQuadNumMinHorizontal = mydrum.QuadNumMinHorizontal;
            }
            else
            {
                tmpQuadLenghtMax = DrumMesher.QuadLengthMax;
                tmpQuadNumMinVertical = DrumMesher.QuadNumMinVertical;
                tmpQuadNumMinHorizontal = DrumMesher.QuadNumMinHorizontal;
            }


            // Each opening adds its two side angles and its bottom and top heights as break lines.
            // The side angles are stored in degrees and converted to radians here. Mesh lines then
            // fall on the opening edges, so cells later lie either wholly inside or wholly outside
            // an opening.
            foreach (int _keyOp in mydrum.OpeningKeys)
            {
                Objects.Opening _op = AllCollections.Openings.Get(_keyOp).GetAs<Objects.Opening>();
                // The opening range is kept in ellipse parameter angles, so IsOpening compares it
                // with the same kind of angle that SideArcTeta holds.
                InfoOpening _infoOpening = new InfoOpening()
                {
                    OpeningKey = _op.Key,
                    Teta1 = GetTeta(s1, r1, _op.Alfa1 * (float)(Math.PI / 180)),
                    Teta2 = GetTeta(s1, r1, _op.Alfa2 * (float)(Math.PI / 180)),
                    Zbottom = _op.Zbottom,
                    Ztop = _op.Ztop
                };
                _infoOpenings.Add(_infoOpening);

                // The ContainsKey guards are needed because SortedList.Add throws on a duplicate
                // key, for example when two openings share a side angle or a height.
                if (!SideAngle.ContainsKey(_op.Alfa1 * (float)(Math.PI / 180)))
                {
                    SideAngle.Add(_op.Alfa1 * (float)(Math.PI / 180), _keyOp);
                }

                if (!SideAngle.ContainsKey(_op.Alfa2 * (float)(Math.PI / 180)))
                {
                    SideAngle.Add(_op.Alfa2 * (float)(Math.PI / 180), _keyOp);
                }

                if (!SideHeight.ContainsKey(_op.Zbottom))
                {
                    SideHeight.Add(_op.Zbottom, _keyOp);
                }

                if (!SideHeight.ContainsKey(_op.Ztop))
                {
                    SideHeight.Add(_op.Ztop, _keyOp);
                }
                // Clears the opening's modified flag once its edges have been taken into the break
                // lists.
                _op.IsGeometryModified = false;
            }

            // The four quarter angles are always break lines, so there are at least four arcs even
            // without openings. Their values -1 to -4 mark them as not coming from an opening.
            if (!SideAngle.ContainsKey(0))
            {
                SideAngle.Add(0, -1);
            }

            if (!SideAngle.ContainsKey((float)(Math.PI / 2)))
            {
                SideAngle.Add((float)(Math.PI / 2), -2);
            }

            if (!SideAngle.ContainsKey((float)(Math.PI)))
            {
                SideAngle.Add((float)(Math.PI), -3);
            }

            if (!SideAngle.ContainsKey((float)(3 * Math.PI / 2)))
            {
                SideAngle.Add((float)(3 * Math.PI / 2), -4);
            }

            // Heights 0 and H close the height range, so the bands cover the whole drum even when
            // there are no openings.
            if (!SideHeight.ContainsKey(0))
            {
                SideHeight.Add(0, -1);
            }

            if (!SideHeight.ContainsKey(H))
            {
                SideHeight.Add(H, -1);
            }



            // A closed ring has as many arcs as break angles, while the heights form one band
            // fewer than the break heights. Example: with no openings there are 4 arcs and 1 band.
            Nellipseside = SideAngle.Count;
            Nheight = SideHeight.Count - 1;

            // Keys come out in ascending order because SortedList keeps them sorted.
            YellipseSide = SideAngle.Keys.ToArray();
            ZSideHeight = SideHeight.Keys.ToArray();

            SideArcYGloabl = new float[Nellipseside];

            // Converts each break angle from polar angle to the ellipse parameter θ, where the
            // section point is (r1·cosθ, s1·sinθ). All arc lengths and node positions below are
            // computed in θ.
            for (int i = 0; i < Nellipseside; i++)
            {
                SideArcYGloabl[i] = GetTeta(s1, r1, YellipseSide[i]);
            }

            ArcLength = new float[Nellipseside];

            // Arc length of each span between consecutive break angles. The last span ends at the
            // first angle plus 2π, which closes the ring. Example: for a circle of radius 1 with
            // only the four quarter breaks, each ArcLength is π/2.
            for (int i = 0; i < Nellipseside; i++)
            {
                if (i == Nellipseside - 1)
                {
                    ArcLength[i] = LArco(SideArcYGloabl[i], SideArcYGloabl[0] + (float)(2 * Math.PI), r1, s1, Gausst, GaussPointT);
                }
                else
                {
                    ArcLength[i] = LArco(SideArcYGloabl[i], SideArcYGloabl[i + 1], r1, s1, Gausst, GaussPointT);
                }

            }

            // distribuendo quelle dell'arco su quella delle altzee come suddivisione
            // determino il numero di elementi nello sviluppo dell'arco
            ncord = 0;
            NelemArc = new int[Nellipseside];
            // Element count per arc is the arc length over the target quad length, rounded with
            // Math.Round's default round-half-to-even rule, then raised to the horizontal minimum.
            // Example: an arc of 3.7 with target 0.5 gives round(7.4) = 7. An arc of 0.3 gives 1,
            // which is raised to the minimum if that is larger.
            for (int i = 0; i < Nellipseside; i++)
            {
                NelemArc[i] = Math.Max(tmpQuadNumMinHorizontal, (int)Math.Round(ArcLength[i] / tmpQuadLenghtMax));
                ncord += NelemArc[i];
            }

            // assegno alle suddivisioni le coordinate (devo prima sviluppare l'ellissi ad arco)
            NellipseElements = NelemArc.Sum();
            SideArcTeta = new float[NellipseElements];

            int c = 0;
            // Fills SideArcTeta arc by arc. The first point of each arc is its break angle; the
            // remaining points are placed dev apart in arc length rather than in angle.
            for (int i = 0; i < Nellipseside; i++)
            {
                dev = ArcLength[i] / NelemArc[i];
                for (int j = 0; j < NelemArc[i]; j++)
                {
                    if (j == 0)
                    {
                        SideArcTeta[c++] = SideArcYGloabl[i];
                    }
                    else
                    {
                        if (i == Nellipseside - 1)
                        {
                            // For the last arc the starting guess interpolates toward the first
                            // angle plus 2π, so angles here may exceed 2π. Sine and cosine handle
                            // that without change.
                            SideArcTeta[c++] = SideArcYGloabl[i] + (float)(SideArcYGloabl[0] + 2 * Math.PI - SideArcYGloabl[i]) * j / NelemArc[i];
                        }
                        else
                        {
                            // Starting guess: linear interpolation in θ between the two ends of
                            // the arc.
                            SideArcTeta[c++] = SideArcYGloabl[i] + (SideArcYGloabl[i + 1] - SideArcYGloabl[i]) * j / NelemArc[i];
                        }

                        // Newton–Raphson solving L(θ) = j·dev, where L is LArco measured from the
                        // arc start. The derivative of L is the integrand √((r1 sinθ)² + (s1
                        // cosθ)²). Each step corrects θ by the length error divided by that
                        // derivative, and the loop repeats until the correction is at most tol.
                        // For a circle the starting guess is already exact up to rounding.
                        float dy = 1;
                        while (Math.Abs(dy) > tol)
                        {
                            dy = (float)((j * dev - LArco(SideArcYGloabl[i], SideArcTeta[c - 1], r1, s1, Gausst, GaussPointT))
                                        / (Math.Sqrt(Math.Pow(r1 * Math.Sin(SideArcTeta[c - 1]), 2) + Math.Pow(s1 * Math.Cos(SideArcTeta[c - 1]), 2))));
                            SideArcTeta[c - 1] = SideArcTeta[c - 1] + dy;
                        }
                    }
                }
            }

            // distribuendo quella dell'arco su quella delle altezze come suddivisione
            // determino il numero di elementi nello sviluppo in altezza
            ncord = 0;
            // Height bands lie between consecutive break heights, and each is split into equal
            // steps. The count is the vertical minimum or the rounded band height over the target
            // length, whichever is larger. Example: a band from 0 to 3 with target 0.5 and minimum
            // 2 gives 6 steps of 0.5.
            NelemHeight = new int[Nheight];
            float[] Heights = new float[Nheight];
            for (int i = 0; i < Nheight; i++)
            {
                Heights[i] = ZSideHeight[i + 1] - ZSideHeight[i];
                NelemHeight[i] = Math.Max(tmpQuadNumMinVertical, (int)Math.Round((Heights[i] / tmpQuadLenghtMax)));
                ncord += NelemHeight[i];
            }

            // Holds one more value than there are vertical elements, for the top of the last band.
            ZheightElements = new float[ncord + 1];

            c = 0;
            for (int i = 0; i < Nheight; i++)
            {
                dev = Heights[i] / NelemHeight[i];
                for (int j = 0; j < NelemHeight[i]; j++)
                {
                    // Only band starts and interior steps are written here; the top of each band
                    // is written as the start of the next band.
                    ZheightElements[c++] = ZSideHeight[i] + j * dev;

                }
            }
            // Sets the drum top exactly to H instead of relying on a sum of float steps.
            ZheightElements[ZheightElements.Length-1] = H;

            // Nodes go into the layer configured for nodes; layer 1 is used when none is set.
            var counterLayer = AllCollections.Layers.getLayerKey(LayerSetting.Node);
            int CurrentLayerkey = 1;
            if (counterLayer.HasValue)
                CurrentLayerkey = counterLayer.Value;

            // Cells are numbered row by row: index = row·NelementsRadii + column, with rows going
            // up the height. Example: with 24 columns, index 50 is row 2, column 2.
            int NelementsRadii = NellipseElements;
            int NelementsHeight = ncord;
            int nels = NelementsRadii * NelementsHeight;


            globalcord = new Vector3[4];
            normals = new Vector3[4];
            for (int index = 0; index < nels; index++)
            {
                // Row index. Convert.ToInt16 limits it to 32767 and throws OverflowException
                // beyond that.
                int indexv = Convert.ToInt16(index / NelementsRadii);
                int indexs = index - indexv * NelementsRadii;
                // The last column closes the ring. Its right edge is the first angle plus 2π, so
                // the interval passed to IsOpening stays increasing.
                if (indexs == NelementsRadii - 1)
                {
                    if (IsOpening(_infoOpenings,
                        SideArcTeta[indexs], (float)(SideArcTeta[0] + (2 * Math.PI)), ZheightElements[indexv], ZheightElements[indexv + 1]))
                    {
                        continue;
                    }
                }
                else
                {
                    if (IsOpening(_infoOpenings,
                        SideArcTeta[indexs], SideArcTeta[indexs + 1], ZheightElements[indexv], ZheightElements[indexv + 1]))
                    {
                        continue;
                    }
                }

                // Local point on the section ellipse at the cell's first angle. X is the height
                // along the drum axis; Y and Z are the ellipse coordinates. Thickness and normal
                // are taken here before the point is mapped to global coordinates for the node.
                Vector3 point = new Vector3(ZheightElements[indexv],
                                            r1 * (float)Math.Cos(SideArcTeta[indexs]),
                                            s1 * (float)Math.Sin(SideArcTeta[indexs]));
                Thickness[0] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, point.X, mydrum.ThicknessLaw);
                normals[0] = GetNormal(mydrum, r1, s1, point);
                globalcord[0] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                // Each cell creates its own four nodes. Corners shared with neighbouring cells get
                // different keys and are not merged here.
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[0]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[0] = Bufferside;
                reslt.Add(Bufferside, tmpNode);

                // Corner 3: same angle as corner 0, at the top of the row.
                point = new Vector3(ZheightElements[indexv + 1],
                                            r1 * (float)Math.Cos(SideArcTeta[indexs]),
                                            s1 * (float)Math.Sin(SideArcTeta[indexs]));
                Thickness[3] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, point.X, mydrum.ThicknessLaw);
                normals[3] = GetNormal(mydrum, r1, s1, point);
                globalcord[3] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[3]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[3] = Bufferside;
                reslt.Add(Bufferside, tmpNode);

                // Moves to the next column's angle. At the last column this wraps to column 0, so
                // the ring closes on the first subdivision angle.
                if (indexs + 1 == NelementsRadii)
                {
                    indexs = 0;
                }
                else
                {
                    indexs++;
                }


                // Corner 1: next angle, bottom of the row.
                point = new Vector3(ZheightElements[indexv],
                                            r1 * (float)Math.Cos(SideArcTeta[indexs]),
                                            s1 * (float)Math.Sin(SideArcTeta[indexs]));
                Thickness[1] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, point.X, mydrum.ThicknessLaw);
                normals[1] = GetNormal(mydrum, r1, s1, point);
                globalcord[1] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[1]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[1] = Bufferside;
                reslt.Add(Bufferside, tmpNode);

                // Corner 2: next angle, top of the row.
                point = new Vector3(ZheightElements[indexv + 1],
                                            r1 * (float)Math.Cos(SideArcTeta[indexs]),
                                            s1 * (float)Math.Sin(SideArcTeta[indexs]));
                Thickness[2] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, point.X, mydrum.ThicknessLaw);
                normals[2] = GetNormal(mydrum, r1, s1, point);
                globalcord[2] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[2]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[2] = Bufferside;
                reslt.Add(Bufferside, tmpNode);

                // Builds the quad through the plugin manager from the four keys in polygon order
                // 0–3, with normals and thicknesses given per corner.
                tmpQuad = HiStrA.Plugins.Manager.Quad(mydrum, mydrum.MaterialKey,
                                                      KeyNodePolygon[0],
                                                      KeyNodePolygon[1],
                                                      KeyNodePolygon[2],
                                                      KeyNodePolygon[3], normals[0], normals[1], normals[2], normals[3],
                                                      Thickness[0], Thickness[1], Thickness[2], Thickness[3]);

                // Reads the four nodes back from reslt in polygon order, so the quad geometry and
                // the restraint use the stored node objects.
                List<Objects.Node> _notes = new List<Objects.Node>();


                reslt.TryGetValue(KeyNodePolygon[0], out Objects.Element _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());
                reslt.TryGetValue(KeyNodePolygon[1], out _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());
                reslt.TryGetValue(KeyNodePolygon[2], out _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());
                reslt.TryGetValue(KeyNodePolygon[3], out _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());

                // questi tre elementi if servono a verificarte se comunque qualche elemento non risulta
                // effettivamente generato e cambiano il punto di applicazione delle caratteristiche di sollecitazione
                // quindi finisce a volte che ci sono due punti di Gauss sovrapposti,
                // e quel punto ha due valori di sollecitazione diverse
                // In quel caso non salva quell'elemento.
                bool repetedelement = false;
                // Compares every pair of corner nodes by Key. On the first match, all four nodes
                // just added are removed and the quad is dropped, which leaves a gap in the key
                // sequence.
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (i != j)
                        {
                            if (_notes[i].Key == _notes[j].Key)
                            {
                                repetedelement = true;
                                reslt.Remove(KeyNodePolygon[0]);
                                reslt.Remove(KeyNodePolygon[1]);
                                reslt.Remove(KeyNodePolygon[2]);
                                reslt.Remove(KeyNodePolygon[3]);
                                break;
                            }
                        }
                    }
                    if (repetedelement)
                    {
                        break;
                    }
                }

                if (!repetedelement)
                {

                    // The quad is added only after its corners pass the check, under the next key
                    // after its nodes.
                    tmpQuad.SetGeometry(_notes, true, false);
                    reslt.Add(++Bufferside, tmpQuad);

                    if (mydrum.IsBaseRestrained)
                    {
                        // Indices below NelementsRadii form the bottom row, so only base cells get
                        // a restraint. It spans their bottom edge from corner 0 to corner 1 and is
                        // given 1.2 times the larger of the two corner thicknesses.
                        if (index < NelementsRadii)
                        {
                            // creo un vincolo lungo la lunghezza della base
                            Objects.GeometryLineRestraint _LineRestraint = new Objects.GeometryLineRestraint(mydrum.Key,
                                                                                         mydrum.TypeElem,
                                                                                         0,
                                                                                         _notes[0].Point,
                                                                                         _notes[1].Point,
                                                                                         KeyNodePolygon[0],
                                                                                         KeyNodePolygon[1],
                                                                                         Math.Max(Thickness[0], Thickness[1]) * 1.2f, 30,
                                                                                         HorizzontalAlignmentEnum.Center);
                            reslt.Add(++Bufferside, _LineRestraint);
                        }
                    }

                    _notes = null;
                }

            }




            // Keys follow creation order, so each quad comes after its four nodes and each
            // restraint after its quad.
            return reslt;

        }

        /// <summary>
        /// Meshes an open arc of the drum from AngleFirst to AngleLast (degrees on the drum)
        /// instead of a full ring. Openings count only when both of their sides lie within that
        /// range. Break angles come from the drum's Angles list instead of the quarter points. The
        /// arcs form an open chain, so no span wraps past 2π. Nodes sit on an ellipse enlarged by
        /// half the local thickness, and base restraints carry end normals and are skipped on
        /// zero-length edges.
        /// </summary>
        public static SortedList<int, Objects.Element> AddDrumIncompleted(
            CancellationToken ct,
            ref global::ModelLibrary.Collections AllCollections,
            Objects.Drum mydrum)
        {
            // ritorna la SortedList con tutti nodi e quad
            SortedList<int, Objects.Element> reslt = new SortedList<int, Objects.Element>();
            int Bufferside = 0;

            Objects.Node tmpNode;
            Objects.Quad tmpQuad;

            int[] KeyNodePolygon = new int[4];

            float[] GaussPointT = new float[6];
            GaussPointT[0] = 0.9324695f;
            GaussPointT[1] = 0.6612094f;
            GaussPointT[2] = 0.2386192f;
            GaussPointT[3] = -0.2386192f;
            GaussPointT[4] = -0.6612094f;
            GaussPointT[5] = -0.9324695f;

            float[] Gausst = new float[6];
            Gausst[0] = 0.17132449f;
            Gausst[1] = 0.36076158f;
            Gausst[2] = 0.46791393f;
            Gausst[3] = 0.46791393f;
            Gausst[4] = 0.36076158f;
            Gausst[5] = 0.17132449f;

            float H;
            float r1, s1;
            int Nellipseside;
            SortedList<float, int> SideAngle = new SortedList<float, int>();
            float[] YellipseSide;

            List<InfoOpening> _infoOpenings = new List<InfoOpening>();
            int Nheight;
            SortedList<float, int> SideHeight = new SortedList<float, int>();
            float[] ZSideHeight, SideArcYGloabl, SideArcTeta;
            int[] NelemArc, NelemHeight;
            int NellipseElements;
            float[] ZheightElements;
            float[] ArcLength;
            int ncord;
            float tol = 0.00010f;
            float dev;
            Vector3[] globalcord, normals;

            float[] Thickness = new float[4];

            Objects.Node node1;
            AllCollections.Nodes.Collection.TryGetValue(mydrum.NodeKeys[0], out node1);
            Objects.Node node2;
            AllCollections.Nodes.Collection.TryGetValue(mydrum.NodeKeys[1], out node2);
            H = node2.Z - node1.Z;

            r1 = mydrum.Ray1;
            s1 = mydrum.Ray2;

            float tmpQuadLenghtMax = DefaultValues.WallMesherQuadLengthMax;
            int tmpQuadNumMinVertical;
            int tmpQuadNumMinHorizontal;
            if (mydrum.IsGeometryCustomized)
            {
                tmpQuadLenghtMax = mydrum.QuadLengthMax;
                tmpQuadNumMinVertical = mydrum.QuadNumMinVertical;
                tmpQuadNumMinHorizontal = mydrum.QuadNumMinHorizontal;
            }
            else
            {
                tmpQuadLenghtMax = DrumMesher.QuadLengthMax;
                tmpQuadNumMinVertical = DrumMesher.QuadNumMinVertical;
                tmpQuadNumMinHorizontal = DrumMesher.QuadNumMinHorizontal;
            }
 

            foreach (int _keyOp in mydrum.OpeningKeys)
            {
                Objects.Opening _op = AllCollections.Openings.Get(_keyOp).GetAs<Objects.Opening>();
                // The modified flag is cleared for every listed opening, including those left out
                // below because they fall outside the arc.
                _op.IsGeometryModified = false;
                // An opening is used only if both Alfa1 and Alfa2 lie within [AngleFirst,
                // AngleLast]; the test is done in degrees, before conversion. Example: with range
                // 0–180, an opening from 170 to 190 is ignored entirely.
                if (!(_op.Alfa1 < mydrum.AngleFirst || _op.Alfa2 < mydrum.AngleFirst))
                {
                    if (!(_op.Alfa1 > mydrum.AngleLast || _op.Alfa2 > mydrum.AngleLast))
                    {

                        InfoOpening _infoOpening = new InfoOpening()
                        {
                            OpeningKey = _op.Key,
                            Teta1 = GetTeta(s1, r1, _op.Alfa1 * (float)(Math.PI / 180)),
                            Teta2 = GetTeta(s1, r1, _op.Alfa2 * (float)(Math.PI / 180)),
                            Zbottom = _op.Zbottom,
                            Ztop = _op.Ztop
                        };
                        _infoOpenings.Add(_infoOpening);

                        if (!SideAngle.ContainsKey(_op.Alfa1 * (float)(Math.PI / 180)))
                        {
                            SideAngle.Add(_op.Alfa1 * (float)(Math.PI / 180), _keyOp);
                        }

                        if (!SideAngle.ContainsKey(_op.Alfa2 * (float)(Math.PI / 180)))
                        {
                            SideAngle.Add(_op.Alfa2 * (float)(Math.PI / 180), _keyOp);
                        }

                        if (!SideHeight.ContainsKey(_op.Zbottom))
                        {
                            SideHeight.Add(_op.Zbottom, _keyOp);
                        }

                        if (!SideHeight.ContainsKey(_op.Ztop))
                        {
                            SideHeight.Add(_op.Ztop, _keyOp);
                        }
                    }
                }

            }

            // Break angles from Angles are converted to radians and kept only inside [_AngleFirst,
            // _AngleLast], ends included. The range ends become break lines only if they appear in
            // Angles.
            float _AngleFirst = mydrum.AngleFirst * (float)(Math.PI / 180);
            float _AngleLast = mydrum.AngleLast * (float)(Math.PI / 180);
            foreach (float _sideang in mydrum.Angles)
            {
                float _angle = _sideang * (float)(Math.PI / 180);
                if (!(_AngleFirst > _angle || _angle > _AngleLast))
                {
                    if (!SideAngle.ContainsKey(_angle))
                    {
                        SideAngle.Add(_angle, -1);
                    }
                }
            }

            if (!SideHeight.ContainsKey(0))
            {
                SideHeight.Add(0, -1);
            }

            if (!SideHeight.ContainsKey(H))
            {
                SideHeight.Add(H, -1);
            }


            // Open chain: N break angles bound N−1 arcs, so no span wraps back to the first angle.
            // Example: angles 0°, 90° and 180° give 2 arcs.
            Nellipseside = SideAngle.Count-1;
            Nheight = SideHeight.Count - 1;

            YellipseSide = SideAngle.Keys.ToArray();
            ZSideHeight = SideHeight.Keys.ToArray();

            // One parameter angle per break angle, which is one more than the number of arcs.
            SideArcYGloabl = new float[Nellipseside+1];

            for (int i = 0; i <= Nellipseside; i++)
            {
                SideArcYGloabl[i] = GetTeta(s1, r1, YellipseSide[i]);
            }

            ArcLength = new float[Nellipseside];

            for (int i = 0; i < Nellipseside; i++)
            {
                    ArcLength[i] = LArco(SideArcYGloabl[i], SideArcYGloabl[i + 1], r1, s1, Gausst, GaussPointT);
  
            }

            // distribuendo quelle dell'arco su quella delle altzee come suddivisione
            // determino il numero di elementi nello sviluppo dell'arco
            ncord = 0;
            NelemArc = new int[Nellipseside];
            for (int i = 0; i < Nellipseside; i++)
            {
                // Same count rule as in AddDrum, except that the rounding is done by
                // Operations.Arrotonda.
                NelemArc[i] = Math.Max(tmpQuadNumMinHorizontal, Operations.Arrotonda((double)(ArcLength[i] / tmpQuadLenghtMax)));
                ncord += NelemArc[i];
            }

            // assegno alle suddivisioni le coordinate (devo prima sviluppare l'ellissi ad arco)
            NellipseElements = NelemArc.Sum()+1;
            SideArcTeta = new float[NellipseElements];
            // Whenever there is at least one arc, the loop below overwrites index 0 with the first
            // break angle. The last entry, set from AngleLast, is left as is and closes the chain.
            SideArcTeta[0] = GetTeta(s1, r1, _AngleFirst);
            SideArcTeta[NellipseElements-1] = GetTeta(s1, r1, _AngleLast);

            int c = 0;
            for (int i = 0; i < Nellipseside; i++)
            {
                dev = ArcLength[i] / NelemArc[i];
                for (int j = 0; j < NelemArc[i]; j++)
                {
                    if (j == 0)
                    {
                        SideArcTeta[c++] = SideArcYGloabl[i];
                    }
                    else
                    {
                        // Starting guess by linear interpolation in θ, followed by the same Newton
                        // correction to equal arc length as in AddDrum.
                        SideArcTeta[c++] = SideArcYGloabl[i] +(SideArcYGloabl[i+1]- SideArcYGloabl[i])*j/ NelemArc[i];

                        float dy = 1;
                        while (Math.Abs(dy) > tol)
                        {
                            dy = (float)((j * dev - LArco(SideArcYGloabl[i], SideArcTeta[c-1], r1, s1, Gausst, GaussPointT))
                                        /(Math.Sqrt(Math.Pow(r1 * Math.Sin(SideArcTeta[c - 1]), 2) + Math.Pow(s1 * Math.Cos(SideArcTeta[c - 1]), 2))));
                            SideArcTeta[c - 1] = SideArcTeta[c - 1] + dy;
                        }
                    }
                }
            }

            // distribuendo quella dell'arco su quella delle altezze come suddivisione
            // determino il numero di elementi nello sviluppo in altezza
            ncord = 0;
            NelemHeight = new int[Nheight];
            float[] Heights = new float[Nheight];
            for (int i = 0; i < Nheight; i++)
            {
                Heights[i] = ZSideHeight[i + 1] - ZSideHeight[i];
                NelemHeight[i] = Math.Max(tmpQuadNumMinVertical, (int)Math.Round((Heights[i] / tmpQuadLenghtMax)));
                ncord += NelemHeight[i];
            }

            ZheightElements = new float[ncord+1];

            c = 0;
            for (int i = 0; i < Nheight; i++)
            {
                dev = Heights[i] / NelemHeight[i];
                for (int j = 0; j < NelemHeight[i]; j++)
                {
                    ZheightElements[c++] = ZSideHeight[i] + j * dev;

                }
            }
            ZheightElements[ZheightElements.Length-1] = H;

            var counterLayer = AllCollections.Layers.getLayerKey(LayerSetting.Node);
            int CurrentLayerkey = 1;
            if (counterLayer.HasValue)
                CurrentLayerkey = counterLayer.Value;

            // Columns are one fewer than subdivision angles because the chain is open; the right
            // edge of the last column is the AngleLast entry.
            int NelementsRadii = NellipseElements - 1;
            int NelementsHeight = ncord;
            int nels = NelementsRadii * NelementsHeight;


            globalcord = new Vector3[4];
            normals = new Vector3[4];
            for (int index = 0; index < nels; index++)
            {
                int indexv = Convert.ToInt16(index / NelementsRadii);
                int indexs = index - indexv * NelementsRadii;

                // No wrap test is needed here: column indexs+1 always exists because SideArcTeta
                // has one more entry than there are columns.
                if (IsOpening(_infoOpenings,
                        SideArcTeta[indexs], SideArcTeta[indexs+1], ZheightElements[indexv], ZheightElements[indexv + 1]))
                {
                    continue;
                }

                // Thickness is taken at the row's height first because it sets the node position:
                // the node lies on the ellipse with semi-axes r1 + t/2 and s1 + t/2. Example: r1 =
                // 3, s1 = 2 and t = 0.4 give semi-axes 3.2 and 2.2.
                Thickness[0] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, ZheightElements[indexv], mydrum.ThicknessLaw);
                Vector3 point = new Vector3(ZheightElements[indexv],
                                           (r1+ Thickness[0]/2) * (float)Math.Cos(SideArcTeta[indexs]),
                                           (s1+ Thickness[0] / 2) * (float)Math.Sin(SideArcTeta[indexs]));
                // The normal is computed with the unenlarged r1 and s1 at the offset point, as the
                // gradient (0, 2Y/r1², 2Z/s1²) evaluated there.
                normals[0] = GetNormal(mydrum, r1, s1, point);
                globalcord[0] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[0]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[0] = Bufferside;
                reslt.Add(Bufferside, tmpNode);

                Thickness[3] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, ZheightElements[indexv + 1], mydrum.ThicknessLaw);
                point = new Vector3(ZheightElements[indexv + 1],
                                           (r1 + Thickness[3] / 2f) * (float)Math.Cos(SideArcTeta[indexs]),
                                           (s1 + Thickness[3] / 2f) * (float)Math.Sin(SideArcTeta[indexs]));
                normals[3] = GetNormal(mydrum, r1, s1, point);
                globalcord[3] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[3]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[3] = Bufferside;
                reslt.Add(Bufferside, tmpNode);


                // Next column's angle; there is no wrap because the arc is open.
                indexs++;

                Thickness[1] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, ZheightElements[indexv], mydrum.ThicknessLaw);
                point = new Vector3(ZheightElements[indexv],
                                           (r1 + Thickness[1]/2f) * (float)Math.Cos(SideArcTeta[indexs]),
                                           (s1 + Thickness[1] / 2f) * (float)Math.Sin(SideArcTeta[indexs]));
                normals[1] = GetNormal(mydrum, r1, s1, point);
                globalcord[1] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[1]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[1] = Bufferside;
                reslt.Add(Bufferside, tmpNode);

                Thickness[2] = GetThickness(mydrum.ThicknessBottom, mydrum.ThicknessMidle, mydrum.ThicknessTop, H, ZheightElements[indexv + 1], mydrum.ThicknessLaw);
                point = new Vector3(ZheightElements[indexv + 1],
                                           (r1 + Thickness[2]/2) * (float)Math.Cos(SideArcTeta[indexs]),
                                           (s1 + Thickness[2] / 2) * (float)Math.Sin(SideArcTeta[indexs]));
                normals[2] = GetNormal(mydrum, r1, s1, point);
                globalcord[2] = mydrum.ReferenceSystem.GetVector3InGlobalReferenceSystem(point);
                Bufferside++;
                tmpNode = new Objects.Node(Bufferside, globalcord[2]);
                tmpNode.LayerKey = CurrentLayerkey;
                KeyNodePolygon[2] = Bufferside;
                reslt.Add(Bufferside, tmpNode);

                tmpQuad = HiStrA.Plugins.Manager.Quad(mydrum, mydrum.MaterialKey,
                                                      KeyNodePolygon[0],
                                                      KeyNodePolygon[1],
                                                      KeyNodePolygon[2],
                                                      KeyNodePolygon[3], normals[0], normals[1], normals[2], normals[3],
                                                      Thickness[0], Thickness[1], Thickness[2], Thickness[3]);

                List<Objects.Node> _notes = new List<Objects.Node>();


                reslt.TryGetValue(KeyNodePolygon[0], out Objects.Element _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());
                reslt.TryGetValue(KeyNodePolygon[1], out _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());
                reslt.TryGetValue(KeyNodePolygon[2], out _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());
                reslt.TryGetValue(KeyNodePolygon[3], out _elementnode);
                _notes.Add(_elementnode.GetAs<Objects.Node>());

                tmpQuad.SetGeometry(_notes, true, false);
                reslt.Add(++Bufferside, tmpQuad);

                if (mydrum.IsBaseRestrained)
                {
                    if (index < NelementsRadii)
                    {

                        // The restraint is added only when corners 0 and 1 are farther apart than
                        // Operations.ToleranceNode. The normals of those two base corners are
                        // attached to its ends.
                        if ((_notes[0].Point - _notes[1].Point).Length() > Operations.ToleranceNode)
                        {
                            // creo un vincolo lungo la lunghezza della base
                            Objects.GeometryLineRestraint _LineRestraint = new Objects.GeometryLineRestraint(mydrum.Key,
                                                                                         mydrum.TypeElem,
                                                                                         0,
                                                                                         _notes[0].Point,
                                                                                         _notes[1].Point,
                                                                                         KeyNodePolygon[0],
                                                                                         KeyNodePolygon[1],
                                                                                         Math.Max(Thickness[0], Thickness[1]) * 1.2f, 30,
                                                                                         HorizzontalAlignmentEnum.Center);
                            _LineRestraint.SetNormal(0, normals[0]);
                            _LineRestraint.SetNormal(1, normals[1]);
                            reslt.Add(++Bufferside, _LineRestraint);
                        }

                    }

                 }

                if ((indexs + 1) == NelementsRadii)
                {
                    indexs = 0;
                }

            }




            return reslt;

        }

        /// <summary>
        /// Returns true when some opening contains the whole cell: both cell angles lie within
        /// [Teta1, Teta2] and both heights within [Zbottom, Ztop], each bound widened by tol. A
        /// cell only partly inside returns false and is meshed. Example: for an opening with θ
        /// 1.0–1.5 and z 0.5–2.0, a cell with θ 1.1–1.2 and z 0.5–0.75 is skipped, while a cell
        /// with θ 0.9–1.1 is kept. Intervals are compared plainly, with no wrap past 2π.
        /// </summary>
        private static bool IsOpening(List<InfoOpening> _infoOpenings,
                                     float Teta1, float Teta2, float Zbot, float Ztop)
        {
            float tol = 0.00001f;
            return _infoOpenings.Where(op => (op.Teta1 - tol <= Teta1 && Teta1 <= op.Teta2 + tol) &&
                                    op.Teta1 - tol <= Teta2 && Teta2 <= op.Teta2 + tol &&
                                    op.Zbottom - tol <= Zbot && (Zbot <= op.Ztop + tol) &&
                                    op.Zbottom - tol <= Ztop && (Ztop <= op.Ztop + tol)).Count() > 0;

        }
        /// <summary>
        /// Thickness at height z above the drum bottom. Constant returns ThicknessBase. Linear
        /// interpolates from ThicknessBase at z = 0 to ThicknessTop at z = h. Any other law returns
        /// 0. Example: base 0.6, top 0.4, h = 10 and z = 5 give 0.5.
        /// </summary>
        private static float GetThickness(
        float ThicknessBase,
            float ThicknessMidle,
            float ThicknessTop,
            float h,
            float z,
            ThicknessLawEnum ThicknessLaw)
        {

            float reslt = 0;
            switch (ThicknessLaw)
            {
                case ThicknessLawEnum.Constant:
                    reslt = ThicknessBase;
                    break;

                case ThicknessLawEnum.Linear:

                    float _base = ThicknessBase;
                    float _top = ThicknessTop;
                    float z1 = 0;
                    float z2 = h;
                    float offset = _base;

                    reslt = (_top - _base) / (z2 - z1) * (z - z1) + offset;

                    break;

                default:
                    break;
            }

            // With the Linear law and h = 0 the division gives NaN or infinity. Only NaN is
            // logged, at Critic level, and the value is returned either way.
            if (float.IsNaN(reslt))
            {
                Logger.Log("Error100 in DrumMesher", DebugLevel.Critic);
            }

            return reslt;

        }

        /// <summary>
        /// Outward normal of the elliptical section at a local point: the gradient of Y²/r1² +
        /// Z²/s1², which has no component along the axis X. It is normalised, rotated into the
        /// global frame by the element's reference system and normalised again. Example: r1 = 2, s1
        /// = 1 at Y = √2, Z = √2/2 gives (0, 0.707, 1.414), which normalises to (0, 0.447, 0.894).
        /// </summary>
        private static Vector3 GetNormal(Objects.Element e, float r1, float s1, Vector3 point)
        {

            Vector3 reslt = new Vector3(
                0,
                (float)((2 * point.Y) / Math.Pow(r1, 2)),
                (float)((2 * point.Z) / Math.Pow(s1, 2)));

            reslt.Normalize();

            reslt = e.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(reslt);
            reslt.Normalize();

            return reslt;

        }

        /// <summary>
        /// Arc length of the ellipse (r cosθ, s sinθ) from teta1 to teta2 by Gauss–Legendre
        /// quadrature. Each node t[i] in [-1, 1] is mapped to θ in [teta1, teta2], the speed √((r
        /// sinθ)² + (s cosθ)²) is weighted by w[i], and the sum is scaled by half the interval. w
        /// needs at least as many entries as t. Example: r = s = 1 gives (teta2 − teta1)/2 · Σw =
        /// teta2 − teta1. A reversed interval gives a negative length.
        /// </summary>
        public static float LArco(float teta1, float teta2, float r, float s, float[] w, float[] t)
        {
            float reslt = 0;
            {
                int l = t.Length;
                float theta;
                for (int i = 0; i < l; i++)
                {
                    theta = teta1 * (1 - t[i]) / 2 + teta2 * (1 + t[i]) / 2;
                    reslt += (teta2 - teta1) / 2 * w[i] * (float)Math.Sqrt(Math.Pow(r * Math.Sin(theta), 2) + Math.Pow(s * Math.Cos(theta), 2));
                }
            }

            return reslt;
        }

        /// <summary>
        /// Converts a polar angle alfa, measured from local Y toward Z, to the ellipse parameter θ
        /// whose point (r1 cosθ, s1 sinθ) lies on the same ray. It uses tanθ = r1·tanα/s1 through
        /// acos, which yields θ in [0, π]. Above π the result is mirrored to 2π − θ, and a negative
        /// alfa gives −θ, so θ ends up in the same quadrant as alfa. Example: r1 = 2, s1 = 1, alfa
        /// = π/4 gives θ ≈ 1.107 rad. With r1 = s1, θ equals alfa for alfa in [-π, 2π].
        /// </summary>
        public static float GetTeta(float s1, float r1, float alfa)
        {
            float reslt = (float)Math.Acos(s1 * Math.Cos(alfa) / Math.Sqrt(Math.Pow(s1 * Math.Cos(alfa), 2) + Math.Pow(r1 * Math.Sin(alfa), 2)));
            if (alfa > Math.PI)
            {
                reslt = (float)(2 * Math.PI - reslt);
            }
            else if (alfa < 0)
            {
                reslt = -reslt;
            }
            return reslt;
        }
    }
    /// <summary>
    /// Opening range in the form IsOpening tests: Teta1 and Teta2 are ellipse parameter angles from
    /// GetTeta, and Zbottom and Ztop are heights along the drum axis copied from the opening.
    /// </summary>
    class InfoOpening
    {
        public int OpeningKey { get; set; }

        public float Teta1 { get; set; }

        public float Teta2 { get; set; }

        public float Zbottom { get; set; }

        public float Ztop { get; set; }
    }
}
