/*
 * Builds the finite elements of one arch, given by two end nodes, a rise and a thickness law, into
 * a new list keyed by a local counter. The elements are quads with their own corner nodes, line
 * restraints at restrained ends, a triangular Vertex at a basketball key in vertical mode and,
 * when the arch has a tie, a truss with two NodeC links. AddArco first lays out intrados points
 * and unit normals in a local XZ plane, with X along the span and Y across it, for one of three
 * shapes. A second pass offsets those points by the thickness, builds one quad per interval and
 * maps corners and normals to global axes through the arch's ReferenceSystemAlignment. The
 * basketball shape hands each half and its key block to the Genera helpers, which share the
 * element list and the key counter by ref, so every element takes the next counter value in
 * creation order.
 */
namespace ModelManagement
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Microsoft.Xna.Framework;
    using GeometryElementsOperations;
    using Objects;
    using ModelLibrary;
    using UtilityLibrary;
    using UtilityLibrary.Tipi;
    using UtilityLibrary.Matematics;
    using static System.Math;
    using static UtilityLibrary.Matematics.Operations;

    public static class ArcoMesher
    {
        /// <summary>
        /// Reads and writes the shared DefaultValues entry for the longest quad side along the
        /// arch, so setting it changes the mesh of every arch that is not customized. AddArco
        /// declares a local of the same name, which is why it reads this property as
        /// ArcoMesher.QuadLengthMax.
        /// </summary>
        static public float QuadLengthMax { get => DefaultValues.ArcoMesherQuadLengthMax; set => DefaultValues.ArcoMesherQuadLengthMax = value; }
        /// <summary>
        /// Shared default, kept in DefaultValues like QuadLengthMax, for the least interval count
        /// of a circular arch without tie; it is also handed to the parabola point sampler.
        /// </summary>
        static public int QuadNumMin {get => DefaultValues.ArcoMesherQuadNumMin; set =>DefaultValues.ArcoMesherQuadNumMin = value; }



        /// <summary>
        /// Builds all elements of one arch and returns them in a new SortedList keyed from 1
        /// upward; the caller's collections are only read, for the end nodes. The first switch
        /// fills puntipernormali with intrados points and normaliarco with the unit normal at each,
        /// both in the local plane. The second switch turns consecutive point pairs into quads. Np
        /// ends as the number of intervals, so the lists hold Np + 1 entries, or 2(Np + 1) for the
        /// basketball shape. A shape matched by neither switch leaves Np at -1 and an empty list is
        /// returned.
        /// </summary>
        public static SortedList<Int32, Element> AddArco(CancellationToken ct, ref Collections Collections, Arch _arco)
        {
            // Locals shadow the static properties; the chosen pair drives every interval count
            // below through Max(floor, Round(length / QuadLengthMax)).
            float QuadLengthMax;
            int QuadNumMin;
            // A customized arch carries its own mesh density; otherwise the shared defaults apply.
            if (_arco.IsGeometryCustomized)
            {
                QuadLengthMax = _arco.QuadLengthMax;
                QuadNumMin = _arco.QuadNumMin;
            }
            else
            {
                QuadLengthMax = ArcoMesher.QuadLengthMax;
                QuadNumMin = ArcoMesher.QuadNumMin;
            }

            int ik;
            Int32[] tempKeyNodi = new Int32[4];
            Node tempNode;
            Quad tempQuad;
            SortedList<Int32, Element> tempSortedElements = new SortedList<Int32, Element>();
            Element tempElement;
            List<Node> listTempNodes;
            Int32 TrussIndiceNode = 0, kNode2 = 0;
            Vector3 dp;
            float LenTot, LenOn2;
            // Single key counter for everything this call creates; each Add uses ++lastKey, so the
            // first element gets key 1 and keys never repeat within the returned list.
            Int32 lastKey = 0;
            Vector3[] tempNormals = new Vector3[4];
            Vector3 P11, P21, P31, P41;

            int? nodesLayerKey = Collections.Layers.getLayerKey(LayerSetting.Node);

            // The end positions include each node's offset from DuNode1 and DuNode2. Only their
            // distance is used below, because the local geometry starts at the origin and global
            // placement comes later from ReferenceSystemAlignment.
            Vector3 p1 = Collections.Nodes.Get(_arco.NodeKey1) .GetAs<Node>().Point + _arco.DuNode1();
            Vector3 p2 = Collections.Nodes.Get(_arco.NodeKey2).GetAs<Node>().Point + _arco.DuNode2();

            dp = p1 - p2;
            // LenTot is the span and LenOn2 the horizontal semi-axis of the circular case; for
            // example ends 4 apart give LenOn2 = 2.
            LenTot = dp.Length();
            LenOn2 = LenTot / 2.0f;

            // Np counts intervals; -1 marks that no shape case ran. incVert and incEst hold the
            // point indices where the tie meets the arch on each side, and kx1 and kx2 the nodes
            // chosen as tie ends.
            Int32 Np = -1;
            List<Vector3> puntipernormali = new List<Vector3>();
            Int32 incVert = 0, incEst = 0;
            Vector3 ptemp, normtemp;
            Node kx1 = null;
            Node kx2 = null;
            List<Quad> quadratitrave = new List<Quad>();
            List<Quad> quadrativertice = new List<Quad>();
            // Local Y runs across the arch: vertical-mode quads take it as normal and
            // inclined-mode quads are spread along it by the arch Length.
            Vector3 normULy = Vector3.UnitY;

            List<Vector3> normaliarco = new List<Vector3>();
            switch (_arco.ShapeArch)
            {
                case ShapeArchEnum.CircularArc:
                    // With a tie, the ellipse with semi-axes LenOn2 and Freccia is cut into three
                    // runs at angleTeta0 and PI - angleTeta0, where the extrados reaches
                    // TrussZLevel, so a point falls exactly on each tie end. Each run gets Max(1,
                    // Round(len / QuadLengthMax)) intervals; QuadNumMin is not applied here.
                    // Example: a run 0.7 long with QuadLengthMax 0.5 gives Round(1.4) = 1
                    // interval, and Math.Round's default half-to-even rule turns 2.5 into 2.
                    if (_arco.HasTruss)
                    {
                        float Zfixed = _arco.TrussZLevel;
                        int increment;
                        Np = 0;
                        // Bisection on the extrados of this ellipse returns the angle, measured
                        // from the right springing at 0, whose extrados height equals Zfixed.
                        float angleTeta0 = GetAngleTetaForZfixed(Zfixed, LenOn2, _arco.Freccia, (_arco.ThicknessBase), (_arco.ThicknessKey));
                        // teta carries over from run to run, so each run continues where the
                        // previous one stopped.
                        float teta = 0, teta0 = 0, teta1 = angleTeta0;
                        float len = LArcoEllisse(teta0, teta1, LenOn2, _arco.Freccia);
                        increment = Max(1, (int)Round(len / QuadLengthMax));
                        Np = Np + (increment);
                        // incVert is the index of the last point of the first run, the point at
                        // angleTeta0, which becomes the first tie end.
                        incVert = Np;
                        // beta is the angle step of this run only; the next runs recompute it from
                        // their own length.
                        float beta = (teta1 - teta0) / increment;
                        // teta starts one step below zero so the first pass lands on 0; the loop
                        // is inclusive and emits increment + 1 points, ending exactly at
                        // angleTeta0.
                        teta = -beta;
                        for (int j = 0; j <= increment; j++)
                        {
                            teta = teta + beta;
                            // Point on the ellipse centred at the origin; its normal is taken
                            // before X is shifted by LenOn2, which moves the span to 0..LenTot.
                            // teta = 0 gives X = LenTot and teta = PI gives X = 0, so points run
                            // from right to left.
                            ptemp = new Vector3(Cos(teta, 6) * LenOn2, 0, Sin(teta, 6) * _arco.Freccia);
                            normtemp = GeometryElementsOperations.ArchOperations.GetNormalEllipse(LenOn2, _arco.Freccia, ptemp.X, ptemp.Z);
                            ptemp.X = ptemp.X + LenOn2;
                            puntipernormali.Add(ptemp);
                            normaliarco.Add(normtemp);
                        }
                        // The middle run starts from the current teta, so its loop is exclusive at
                        // the start and does not repeat the point at angleTeta0.
                        teta0 = angleTeta0;
                        teta1 = (float)Math.PI - angleTeta0;
                        // The middle run spans from angleTeta0 to its mirror PI - angleTeta0,
                        // symmetric about the key.
                        len = LArcoEllisse(teta0, teta1, LenOn2, _arco.Freccia);
                        increment = Max(1, (int)Round(len / QuadLengthMax));
                        Np = Np + (increment);
                        // incEst is the index of the point at PI - angleTeta0, the second tie end.
                        incEst = Np;
                        beta = (teta1 - teta0) / increment;
                        for (int j = 0; j < increment; j++)
                        {
                            teta = teta + beta;
                            ptemp = new Vector3(Cos(teta, 6) * LenOn2, 0, Sin(teta, 6) * _arco.Freccia);
                            normtemp = GeometryElementsOperations.ArchOperations.GetNormalEllipse(LenOn2, _arco.Freccia, ptemp.X, ptemp.Z);
                            ptemp.X = ptemp.X + LenOn2;
                            puntipernormali.Add(ptemp);
                            normaliarco.Add(normtemp);
                        }

                        // The last run to PI always has at least one interval, so incEst is at
                        // most Np - 1 and incVert at least 1; the quad loop therefore reaches both
                        // indices.
                        teta0 = (float)Math.PI - angleTeta0;
                        teta1 = (float)Math.PI;
                        len = LArcoEllisse(teta0, teta1, LenOn2, _arco.Freccia);
                        increment = Max(1, (int)Round(len / QuadLengthMax));
                        Np = Np + (increment);
                        beta = (teta1 - teta0) / increment;
                        for (int j = 0; j < increment; j++)
                        {
                            teta = teta + beta;
                            ptemp = new Vector3(Cos(teta, 6) * LenOn2, 0, Sin(teta, 6) * _arco.Freccia);
                            normtemp = GeometryElementsOperations.ArchOperations.GetNormalEllipse(LenOn2, _arco.Freccia, ptemp.X, ptemp.Z);
                            ptemp.X = ptemp.X + LenOn2;
                            puntipernormali.Add(ptemp);
                            normaliarco.Add(normtemp);
                        }
                    }
                    else
                    {
                        // Without a tie the arch may start at an angle Alfa: the ellipse is
                        // enlarged to semi-axes r1, r2 and lowered by h so that it passes through
                        // both springings and still rises Freccia at the key. With Alfa at or
                        // below the tolerance, r1 = LenOn2, r2 = Freccia, h = 0 and the arc is the
                        // full half ellipse.
                        float r1 = LenOn2;
                        float r2 = _arco.Freccia;
                        // Alfa is in degrees and converted to radians.
                        float theta = _arco.Alfa * (float)(Math.PI / 180.0);
                        float y = _arco.Freccia;
                        float h = 0;
                        // The angle test uses the shared MesherAngularToll, so very small angles
                        // fall back to the full half ellipse.
                        if (theta > DefaultValues.MesherAngularToll)
                        {
                            // The denominator LenTot - 4 y tan(theta) of r2 reaches zero at theta
                            // = atan(LenTot / (4y)), so theta is clamped just below it by the
                            // 0.999 factor.
                            float thetaM = Atan(((float)(LenTot) / (4f * y))) * 0.999f;
                            if (theta > thetaM)
                            {
                                theta = thetaM;
                            }
                            // Worked example: LenTot 4, Freccia 1, Alfa 30 degrees give tan 0.577,
                            // r2 = 2.845 / 1.691 = 1.682, h = 0.682 and r1 = sqrt(4 * 2.830 *
                            // 0.577 / 1.364) = 2.19. Then teta0 = acos(4 / 4.38) = 0.418, where Z
                            // = 1.682 * sin(0.418) - 0.682 is about 0, and at the key Z = r2 - h =
                            // Freccia.
                            r2 = ((((float)LenTot) - (2 * y * tan(theta))) / (LenTot - (4 * y * tan(theta))) * y);
                            h = r2 - y;
                            r1 = sqrt(LenTot * sq(r2) * tan(theta) / (2 * h));
                        }
                        else
                        {
                            theta = 0f;
                        }
                        // teta0 is the angle where the shifted ellipse reaches X = LenTot; with
                        // theta 0 the ratio is 1 and teta0 is 0.
                        float teta0 = Acos(LenTot / (2 * r1), 6);
                        float teta1 = (float)Math.PI - teta0;
                        // Points run from teta0 upward, that is from the right springing at X =
                        // LenTot toward X = 0.
                        float teta = teta0;
                        float len = LArcoEllisse(teta0, teta1, r1, r2);
                        // Here QuadNumMin is a floor on the interval count, unlike the tie branch,
                        // which only keeps at least 1.
                        Np = Max(QuadNumMin, (int)Round(len / QuadLengthMax));
                        float beta = (teta1 - teta0) / Np;
                        // The counter only sets how many times the loop runs: Np + 1 points from
                        // teta0 to teta1, each lowered by h after its normal is taken from the
                        // unshifted ellipse.
                        for (int j = Np; j >= 0; j += -1)
                        {
                            ptemp = new Vector3(Cos(teta, 6) * r1, 0, Sin(teta, 6) * r2);
                            normtemp = GeometryElementsOperations.ArchOperations.GetNormalEllipse(r1, r2, ptemp.X, ptemp.Z);
                            ptemp.X = ptemp.X + LenOn2;
                            ptemp.Z -= h;
                            puntipernormali.Add(ptemp);
                            normaliarco.Add(normtemp);
                            teta = teta + beta;
                        }
                    }
                    break;
                case ShapeArchEnum.Parabolic:
                    {
                        // z = a x^2 + b x is zero at x = 0 and x = LenTot and equals Freccia at
                        // mid-span; for LenTot 4 and Freccia 1, a = -0.25 and b = 1.
                        float a = -4 * _arco.Freccia / sq(LenTot);
                        float b = 4 * _arco.Freccia / LenTot;
                        // The sampler returns points in a list sorted by a float key; they are
                        // read back in that order.
                        GetPointsInParabolaEquiSpaced(a, b, 0, 0, LenTot, QuadNumMin, QuadLengthMax, Vector3.Zero, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, out SortedList<float, Vector3>  SortedListParabola);
                        // Np is one less than the point count, so an empty sampler result would
                        // give -1 and no quads.
                        Np = SortedListParabola.Count - 1;

                        for (int j = 0; j <= Np; j++)
                        {
                            ptemp = SortedListParabola.Values[j];
                            if (j == 0)
                            {
                                // The end normals are set horizontal, -X at the first point and +X
                                // at the last, instead of being taken from the parabola.
                                normtemp = -Vector3.UnitX;
                            }
                            else if (j == Np)
                            {
                                normtemp = Vector3.UnitX;
                            }
                            else
                            {
                                normtemp = GeometryElementsOperations.ArchOperations.GetNormalParabola(a, b, ptemp.X, ptemp.Z);
                            }
                            puntipernormali.Add(ptemp);
                            normaliarco.Add(normtemp);
                            // With a tie, its ends are the first extrados points at or above the
                            // tie level on each side, mirrored about the key.
                            if (_arco.HasTruss && incVert == 0 && j > 0 && ptemp.Z + normtemp.Z * GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normaliarco[0], Vector3.UnitZ, normtemp, _arco.ThicknessLaw) >= _arco.TrussZLevel)
                            {
                                // The incVert == 0 test lets only the first crossing count; incEst
                                // is the index the same distance from the far end.
                                incVert = j;
                                incEst = Np - j;
                            }
                        }
                        break;
                    }

                case ShapeArchEnum.basketball:

                    // The basketball shape is two circular arcs of radius r meeting at the key. r
                    // = (Freccia^2 + (LenTot/2)^2) / LenTot makes k0^2 + Freccia^2 = r^2 for k0 =
                    // r - LenTot/2, so a circle centred at P10 = (-k0, 0, 0) from mid-span passes
                    // through the right springing at angle 0 and the key (0, Freccia) at angle
                    // atan(Freccia / k0). Example: LenTot 4, Freccia 3 give r = 3.25, k0 = 1.25
                    // and a key angle of atan(2.4) = 1.18 rad.
                    Vector3 P0 = new Vector3(LenTot / 2.0f, 0, 0);
                    float r = ((sq(_arco.Freccia) + sq(LenTot / 2f)) / LenTot);
                    float k0 = r - LenTot / 2.0f;
                    Vector3 P10 = new Vector3(-k0, 0, 0);
                    SortedList<float, Vector3> ArcPoints;
               
                    // With a tie the right half is sampled in two runs split where a circle of
                    // radius r + ThicknessBase reaches TrussZLevel, so a point sits at the tie
                    // level.
                    if (_arco.HasTruss)
                    {
                        float teta0, teta1;
                        teta0 = 0;
                        // Asin of TrussZLevel / (r + ThicknessBase) is the angle at which that
                        // larger circle rises to the tie level; a level above r + ThicknessBase
                        // has no such angle.
                        teta1 = Asin(_arco.TrussZLevel / (r + _arco.ThicknessBase), 6);
                        GetPointsInEllipseEquiSpaced(r, r, teta0, teta1, QuadLengthMax, P10, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, out ArcPoints);
                        // TrussIndiceNode is the index of the split point within the right half.
                        TrussIndiceNode = ArcPoints.Count - 1;
                        teta0 = teta1;
                        teta1 = Atan(_arco.Freccia / (r - LenTot / 2f));
                        GetPointsInEllipseEquiSpaced(r, r, teta0, teta1, QuadLengthMax, P10, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, out SortedList<float, Vector3> tempArcPoints);
                        // The second run starts at the split angle; any key already present, such
                        // as its first point if it repeats the last one of the first run, is
                        // skipped, so the point is stored once.
                        foreach ( KeyValuePair<float,Vector3> a in tempArcPoints )
                        {
                            if (!ArcPoints.ContainsKey(a.Key))
                            {
                                ArcPoints.Add(a.Key, a.Value);
                            }
                        }
                        // kNode2 is the same split index shifted by the Np + 1 points of the right
                        // half, which is where the left half starts in puntipernormali; without a
                        // tie it stays 0.
                        kNode2 = ArcPoints.Count + TrussIndiceNode;
                    }
                    else
                    {
                       
                        float teta0 = 0;
                        float teta1 = Atan(_arco.Freccia / (r - LenTot / 2f));
                        GetPointsInEllipseEquiSpaced(r, r, teta0, teta1, QuadLengthMax, P10, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, out ArcPoints);
                    }

                    // The right half, shifted by P0 so the span is 0..LenTot, runs from the
                    // springing at X = LenTot to the key at X = LenTot/2.
                    Np = ArcPoints.Count - 1;
                    for (int j = 0; j <= Np; j++)
                    {
                        ptemp = ArcPoints.Values[j];
                        // The normal uses the point's offset from the circle centre P10, taken
                        // before the shift by P0.
                        normtemp = GeometryElementsOperations.ArchOperations.GetNormalEllipse(r, r, -P10.X + ptemp.X, -P10.Z + ptemp.Z);
                        puntipernormali.Add(ptemp + P0);
                        normaliarco.Add(normtemp);
                    }

                    // The left half is the mirror about mid-span: X is negated before adding P0,
                    // and the normal uses the mirrored offset. It is stored at indices Np + 1 to
                    // 2Np + 1, again from springing to key, so both halves end at the key.
                    for (int j = 0; j <= Np; j++)
                    {
                        ptemp = ArcPoints.Values[j];
                        normtemp = GeometryElementsOperations.ArchOperations.GetNormalEllipse(r, r,  P10.X - ptemp.X, -P10.Z + ptemp.Z);
                        ptemp.X *= -1;
                        puntipernormali.Add(ptemp + P0);
                        normaliarco.Add(normtemp);
                    }

                    break;
            }

            // Second pass: each interval i between points i and i + 1 becomes one quad with four
            // new nodes of its own; neighbouring quads do not share nodes. Keys come from
            // ++lastKey in creation order: the four nodes, then the quad, then any restraint or
            // corner node.
            switch (_arco.ShapeArch)
            {
                case ShapeArchEnum.CircularArc:
                    {
                        // Runs Np times for the Np + 1 points.
                        for (int i = 0; i < Np; i++)
                        {
                            // numero di archi formati da n=Np+1 punti tutti in quota intradosso
                            var P1 = puntipernormali[i];
                            var P2 = puntipernormali[i + 1];
                            Vector3 nr1 = normaliarco[i];
                            Vector3 nr2 = normaliarco[i + 1];
                            // The thickness at each point comes from the arch's law, with the
                            // springing normal normaliarco[0] and UnitZ as the base and key
                            // directions.
                            float thickness_1 = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normaliarco[0], Vector3.UnitZ, nr1, _arco.ThicknessLaw);
                            float thickness_2 = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normaliarco[0], Vector3.UnitZ, nr2, _arco.ThicknessLaw);

                            float L1;
                            float L2;
                            // Vertical mode: the quad lies in the arch plane between intrados and
                            // extrados, its normals are local Y and its corner thickness is the
                            // arch Length at every corner.
                            if (_arco.IsQuadPlaneVertical)
                            {
                                // quad verticali tipo virtuale
                                if (_arco.HasTruss)
                                {
                                    // Both tie branches give the same corners, starting on the P2
                                    // side: intrados at P2, extrados at P2, extrados at P1,
                                    // intrados at P1.
                                    P11 = P2;
                                    P21 = P2 + nr2 * thickness_2;
                                    P31 = P1 + nr1 * thickness_1;
                                    P41 = P1;
                                }
                                else
                                {
                                    P11 = P2;
                                    P21 = P2 + nr2 * thickness_2;
                                    P31 = P1 + nr1 * thickness_1;
                                    P41 = P1;
                                }
                                // L1 and L2 are equal here, so the per-corner thickness order in
                                // the Quad call does not matter.
                                L1 = L2 = _arco.Length;
                                tempNormals[0] = normULy;
                                tempNormals[1] = normULy;
                                tempNormals[2] = normULy;
                                tempNormals[3] = normULy;
                            }
                            else
                            {
                                // quad inclinato tipo intradosso
                                P11 = P1 + nr1 * thickness_1 / 2.0F - normULy * _arco.Length / 2;
                                // The inclined quad sits at mid-thickness and spans the arch
                                // Length across Y, with the P1-side corners first.
                                P21 = P1 + nr1 * thickness_1 / 2.0F + normULy * _arco.Length / 2;
                                P31 = P2 + nr2 * thickness_2 / 2.0F + normULy * _arco.Length / 2;
                                P41 = P2 + nr2 * thickness_2 / 2.0F - normULy * _arco.Length / 2;
                                // The corner thickness is the ring thickness at each end: L1 for
                                // the two P1-side corners and L2 for the P2-side ones.
                                L1 = thickness_1;
                                L2 = thickness_2;
                                // Normals follow the arch normals at each end, so each pair of
                                // corners faces along the radius at its own point.
                                tempNormals[0] = nr1;
                                tempNormals[1] = nr1;
                                tempNormals[2] = nr2;
                                tempNormals[3] = nr2;
                            }

                            // punto sul piano locale diventa nel piano globale
                            P11 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P11);
                            P21 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P21);
                            P31 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P31);
                            P41 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P41);


                            // Normals pass through the direction mapping of the same alignment, so
                            // they turn with the arch wherever it is placed.
                            for (ik = 0; ik < 4; ik++)
                            {
                                tempNormals[ik] = (_arco.ReferenceSystemAlignment.GetVector3RotatedToGlobalReferenceSystem((tempNormals[ik])));
                            }

                            // Each corner node is stored before the quad is created, so the quad
                            // can refer to their keys.
                            tempNode = new Node(++lastKey, P11);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[0] = lastKey;

                            tempNode = new Node(++lastKey, P21);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[1] = lastKey;

                            tempNode = new Node(++lastKey, P31);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[2] = lastKey;

                            tempNode = new Node(++lastKey, P41);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[3] = lastKey;

                            // The plugin manager builds the quad from the arch's key, type, layer
                            // and material, the four node keys, one normal per corner and one
                            // thickness per corner.
                            tempQuad = HiStrA.Plugins.Manager.Quad(_arco.Key, _arco.TypeElem, _arco.LayerKey, _arco.MaterialKey, tempKeyNodi[0], tempKeyNodi[1], tempKeyNodi[2], tempKeyNodi[3],
                                tempNormals[0], tempNormals[1], tempNormals[2], tempNormals[3],  L1, L1, L2, L2);
                            // The nodes are read back from the list by key so that SetGeometry
                            // gets the same objects that are stored.
                            listTempNodes = new List<Node>();
                            tempSortedElements.TryGetValue(tempKeyNodi[0], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());
                            tempSortedElements.TryGetValue(tempKeyNodi[1], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());
                            tempSortedElements.TryGetValue(tempKeyNodi[2], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());
                            tempSortedElements.TryGetValue(tempKeyNodi[3], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());

                  
                            // SetGeometry returning true is taken as a degenerate quad; the quad
                            // is still kept and only a warning dialog is queued through
                            // JobDialogs.
                            if (tempQuad.SetGeometry(listTempNodes, false, false))
                            {
                                JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of arch " + _arco.Key +".", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK, 0, 0));
                            }

                            // The quad's key is set after it is added, as the next counter value
                            // after its four nodes.
                            tempSortedElements.Add(++lastKey, tempQuad);
                            tempQuad.Key = lastKey;

                            // Restraints go on the edge at each arch end: at i = 0 on the point-0
                            // side and at i = Np - 1 on the point-Np side. The corner pair depends
                            // on the mode's corner order: point i is in corners 2 and 3 of
                            // vertical quads and in corners 0 and 1 of inclined ones. Restraint
                            // normals are the quad normals reversed.
                            if (_arco.IsQuadPlaneVertical)
                            {
                                if (i == 0 && _arco.IsRestrainedAtNode1)
                                {
                                    // aggiunge vincoli a intradosso
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 0, listTempNodes[2].Point, listTempNodes[3].Point,
                                        tempKeyNodi[2], tempKeyNodi[3], L2*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[2]);
                                    geometryRestraint.SetNormal(1, -tempNormals[3]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }

                                if (i == Np - 1 && _arco.IsRestrainedAtNode2)
                                {
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 1, listTempNodes[0].Point, listTempNodes[1].Point,
                                        tempKeyNodi[0], tempKeyNodi[1], L1*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[0]);
                                    geometryRestraint.SetNormal(1, -tempNormals[1]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }
                            }
                            else
                            {
                                if (i == 0 && _arco.IsRestrainedAtNode1)
                                {
                                    // aggiunge vincoli a intradosso
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 0, listTempNodes[0].Point, listTempNodes[1].Point,
                                        tempKeyNodi[0], tempKeyNodi[1], L1*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[0]);
                                    geometryRestraint.SetNormal(1, -tempNormals[1]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }

                                if (i == Np - 1 && _arco.IsRestrainedAtNode2)
                                {
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 1, listTempNodes[2].Point, listTempNodes[3].Point,
                                        tempKeyNodi[2], tempKeyNodi[3], L2*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[2]);
                                    geometryRestraint.SetNormal(1, -tempNormals[3]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }
                            }

                            // Tie links: the two quads sharing point incVert, intervals incVert -
                            // 1 and incVert, become masters of the first tie end, and kx1 is taken
                            // from interval incVert at its P1 side.
                            if (_arco.HasTruss)
                            {
                                if (_arco.IsQuadPlaneVertical)
                                {
                                    // In vertical mode corner 2 of interval incVert is the
                                    // extrados point at incVert, which is used directly as the tie
                                    // end.
                                    if (i == incVert-1)
                                    {
                                        quadratitrave.Add(tempQuad); // tutti i quad del bordo inf
                                    }
                                    else if (i == incVert)
                                    {
                                        kx1 = listTempNodes[2];    // ultimo quad del bordo inf il cui bordo sup e' orizzontale
                                        quadratitrave.Add(tempQuad);
                                    }
                                }
                                else
                                {
                                    if (i == incVert - 1)
                                    {
                                        // i-esimo nodo a intradosso
                                        quadratitrave.Add(tempQuad); // tutti i quad del bordo inf
                                    }
                                    else if (i == incVert)
                                    {
                                        // i-esimo nodo fittizio a intradosso
                                        Node cornerNode = new Node(++lastKey, tempQuad.Thickness1 / 2.0F * tempQuad.Normal1 + (listTempNodes[1].Point + listTempNodes[0].Point) * 0.5F);
                                        // Inclined quads have no corner on the extrados, so a node
                                        // is made at the midpoint of corners 0 and 1, the
                                        // mid-thickness point at P1, moved by half the quad's
                                        // Thickness1 along its Normal1; it takes its own key like
                                        // every other element.
                                        tempSortedElements.Add(lastKey, cornerNode);
                                        kx1 = cornerNode;
                                        // l'ultimo quad di estrado
                                        quadratitrave.Add(tempQuad);
                                    }
                                }
                            }

                            // The same for the second tie end at point incEst, with masters from
                            // intervals incEst - 1 and incEst; the two ifs are independent, so
                            // each interval is tested against both indices.
                            if (_arco.HasTruss)
                            {
                                if (_arco.IsQuadPlaneVertical)
                                {
                                    // In vertical mode corner 2 of interval incEst is the extrados
                                    // point at incEst and becomes kx2.
                                    if (i == incEst)
                                    {
                                        // i-esimo nodo a estradosso
                                        kx2 = listTempNodes[2]; // quad variabile il cui bordo orizzontale ha coordinata z minore (i-esimo nodo a estradoso Sud dell'arco)
                                        quadrativertice.Add(tempQuad);
                                    }
                                    if (i == incEst - 1)
                                    {
                                        // l'ultimo quad del bordo destro var h
                                        quadrativertice.Add(tempQuad);
                                    }
                                }
                                else
                                {
                                    if (i == incEst)
                                    {
                                        // i-esimo nodo fittizio a extradosso
                                        Node cornerNode = new Node(++lastKey, tempQuad.Thickness1 / 2.0F * tempQuad.Normal1 + (listTempNodes[1].Point + listTempNodes[0].Point) * 0.5F);
                                        tempSortedElements.Add(lastKey, cornerNode);
                                        kx2 = cornerNode;
                                        quadrativertice.Add(tempQuad);
                                    }
                                    if (i == incEst - 1)
                                    {
                                        // l'ultimo quad del bordo destro var h
                                        quadrativertice.Add(tempQuad);
                                    }
                                }
                            }
                            // Only the local list is dropped; its nodes stay in
                            // tempSortedElements.
                            listTempNodes = null;
                        }

                        // The tie is a Truss between kx1 and kx2 with A set to 10, the arch's
                        // steel material and the arch as parent. Its Length is the straight
                        // distance between the two end nodes.
                        if (_arco.HasTruss)
                        {
                            Truss truss = new Truss { NodeKey1 = kx1.Key, NodeKey2 = kx2.Key, A = 10, Length = (kx1.Point - kx2.Point).Length() };
                            truss.MaterialKey = _arco.MaterialSteelKey;
                            truss.ParentKey = _arco.Key;
                            truss.ParentTypeElement = _arco.TypeElem;
                            tempSortedElements.Add(++lastKey, truss);
                            truss.Key = lastKey;
                            // Each tie end gets a NodeC that lists the truss among its
                            // SlaveElements and the quads around that end among its
                            // MasterElements, by key and element type. The quad keys are final
                            // here because each was set right after its quad was added.
                            Objects.ComputationalElements.NodeC nc1 = new Objects.ComputationalElements.NodeC { NodeKey = truss.NodeKey1 };
                            nc1.SlaveElements.Add(new KeyElementTypePair(truss.Key, truss.TypeElem));
                            foreach (Quad qh in quadratitrave)
                            {
                                nc1.MasterElements.Add(new KeyElementTypePair(qh.Key, qh.TypeElem));
                            }
                            tempSortedElements.Add(++lastKey, nc1);

                            Objects.ComputationalElements.NodeC nc2 = new Objects.ComputationalElements.NodeC { NodeKey = truss.NodeKey2 };
                            nc2.SlaveElements.Add(new KeyElementTypePair(truss.Key, truss.TypeElem));
                            foreach (Quad qh in quadrativertice)
                            {
                                nc2.MasterElements.Add(new KeyElementTypePair(qh.Key, qh.TypeElem));
                            }
                            tempSortedElements.Add(++lastKey, nc2);
                        }

                        break;
                    }
                case ShapeArchEnum.Parabolic:
                    {
                        // Same quad construction as the circular case, but vertical quads start on
                        // the P1 side and the Y offsets of inclined quads run in the opposite
                        // sense.
                        for (int i = 0; i < Np; i++)
                        {
                            var P1 = puntipernormali[i];
                            var P2 = puntipernormali[i + 1];
                            Vector3 nr1 = normaliarco[i];
                            Vector3 nr2 = normaliarco[i + 1];
                            float thickness_1 = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normaliarco[0], Vector3.UnitZ, nr1, _arco.ThicknessLaw);
                            float thickness_2 = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normaliarco[0], Vector3.UnitZ, nr2, _arco.ThicknessLaw);

                            float L1;
                            float L2;
                            // Both tie branches yield the same corners: P1, its extrados point,
                            // the extrados at P2, then P2.
                            if (_arco.IsQuadPlaneVertical)
                            {
                                // tipo verticale
                                if (_arco.HasTruss)
                                {
                                    P11 = P1 ;
                                    P21 = P1 + nr1 * thickness_1;
                                    P31 = P2 + nr2 * thickness_2 ;
                                    P41 = P2 ;
                                }
                                else
                                {
                                    P11 = P1;
                                    P21 = P1 + nr1 * thickness_1;
                                    P31 = P2 + nr2 * thickness_2;
                                    P41 = P2;
                                }
                                L1 = L2 = _arco.Length;
                                tempNormals[0] = normULy;
                                tempNormals[1] = normULy;
                                tempNormals[2] = normULy;
                                tempNormals[3] = normULy;
                            }
                            else
                            {
                                // tipo inclinato con spessore di intradosso variabile
                                P11 = P1 + nr1 * thickness_1 / 2.0f + normULy * _arco.Length / 2;
                                P21 = P1 + nr1 * thickness_1 / 2.0f - normULy * _arco.Length / 2;
                                P31 = P2 + nr2 * thickness_2 / 2.0f - normULy * _arco.Length / 2;
                                P41 = P2 + nr2 * thickness_2 / 2.0f + normULy * _arco.Length / 2;
                                L1 = thickness_1;
                                L2 = thickness_2;
                                tempNormals[0] = nr1;
                                tempNormals[1] = nr1;
                                tempNormals[2] = nr2;
                                tempNormals[3] = nr2;
                            }

                            // punto sul piano locale diventa nel piano globale
                            P11 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P11);
                            P21 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P21);
                            P31 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P31);
                            P41 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P41);

                            
                            for (ik = 0; ik < 4; ik++)
                            {
                                tempNormals[ik] = (_arco.ReferenceSystemAlignment.GetVector3RotatedToGlobalReferenceSystem((tempNormals[ik])));
                            }

                            tempNode = new Node(++lastKey, P11);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[0] = lastKey;

                            tempNode = new Node(++lastKey, P21);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[1] = lastKey;

                            tempNode = new Node(++lastKey, P31);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[2] = lastKey;

                            tempNode = new Node(++lastKey, P41);
                            tempSortedElements.Add(lastKey, tempNode);
                            tempKeyNodi[3] = lastKey;

                            // Corner thicknesses are L1, L1 on the P1 side and L2, L2 on the P2
                            // side, in the corner order built above.
                            tempQuad = HiStrA.Plugins.Manager.Quad(_arco.Key, _arco.TypeElem, _arco.LayerKey, _arco.MaterialKey, tempKeyNodi[0],
                                tempKeyNodi[1], tempKeyNodi[2], tempKeyNodi[3],
                                tempNormals[0], tempNormals[1], tempNormals[2], tempNormals[3],
                                L1, L1, L2, L2);
                            listTempNodes = new List<Node>();
                            tempSortedElements.TryGetValue(tempKeyNodi[0], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());
                            tempSortedElements.TryGetValue(tempKeyNodi[1], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());
                            tempSortedElements.TryGetValue(tempKeyNodi[2], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());
                            tempSortedElements.TryGetValue(tempKeyNodi[3], out tempElement);
                            listTempNodes.Add(tempElement.GetAs<Node>());
                      
                            // As in the circular case, a degenerate quad only triggers a warning
                            // and stays in the mesh.
                            if (tempQuad.SetGeometry(listTempNodes, false, false))
                            {
                                JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of arch " + _arco.Key + ".", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK, 0, 0));
                            }

                            tempSortedElements.Add(++lastKey, tempQuad);
                            tempQuad.Key = lastKey;

                            // The restraint placement is the same with or without a tie; in both
                            // corner orders point i is in corners 0 and 1 and point i + 1 in
                            // corners 2 and 3.
                            if (_arco.HasTruss)
                            {
                                if (i == 0 && _arco.IsRestrainedAtNode1)
                                {
                                    // aggiunge vincoli a intradosso
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 0, listTempNodes[0].Point, listTempNodes[1].Point, tempKeyNodi[0], tempKeyNodi[1], L1*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[0]);
                                    geometryRestraint.SetNormal(1, -tempNormals[1]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }

                                if (i == Np - 1 && _arco.IsRestrainedAtNode2)
                                {
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 1, listTempNodes[2].Point, listTempNodes[3].Point, tempKeyNodi[2], tempKeyNodi[3], L2*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[2]);
                                    geometryRestraint.SetNormal(1, -tempNormals[3]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }
                            }
                            else
                            {
                                if (i == 0 && _arco.IsRestrainedAtNode1)
                                {
                                    // aggiunge vincoli a intradosso
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 0, listTempNodes[0].Point, listTempNodes[1].Point, tempKeyNodi[0], tempKeyNodi[1], L1*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[0]);
                                    geometryRestraint.SetNormal(1, -tempNormals[1]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }

                                if (i == Np - 1 && _arco.IsRestrainedAtNode2)
                                {
                                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 1, listTempNodes[2].Point, listTempNodes[3].Point, tempKeyNodi[2], tempKeyNodi[3], L2*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                                    geometryRestraint.SetNormal(0, -tempNormals[2]);
                                    geometryRestraint.SetNormal(1, -tempNormals[3]);
                                    tempSortedElements.Add(++lastKey, geometryRestraint);
                                }
                            }

                            // The tie ends are the nodes at points incVert and incEst, which here
                            // are the second corners of the quads that start there; the quads on
                            // both sides of each point are its masters.
                            if (_arco.HasTruss)
                            {
                                if (i == incVert - 1)
                                {
                                    quadratitrave.Add(tempQuad); // tutti i quad del bordo inf
                                }
                                else if (i == incVert)
                                {
                                    kx1 = listTempNodes[1];    // ultimo quad del bordo inf il cui bordo sup e' orizzontale
                                    quadratitrave.Add(tempQuad);
                                }
                            }

                            // If no extrados point reaches TrussZLevel, incVert and incEst stay 0,
                            // so both tie ends are corner 1 of interval 0 and each NodeC gets the
                            // first quad as its only master.
                            if (_arco.HasTruss)
                            {
                                if (i == incEst)
                                {
                                    kx2 = listTempNodes[1]; // quad variabile il cui bordo orizzontale ha coordinata z minore (nodo i-esimo a estradoso Sud dell'arco)
                                    quadrativertice.Add(tempQuad);
                                }
                                if (i == incEst - 1)
                                {
                                    quadrativertice.Add(tempQuad); // ultimo quad del bordo destro var h
                                }
                            }
                            listTempNodes = null;
                        }
                        if (_arco.HasTruss)
                        {
                            // The tie and its two NodeC links are built the same way as in the
                            // circular case, from the quads collected in this loop.
                            Truss truss = new Truss { NodeKey1 = kx1.Key, NodeKey2 = kx2.Key, A = 10, Length = (kx1.Point - kx2.Point).Length() };
                            truss.MaterialKey = _arco.MaterialSteelKey;
                            truss.ParentKey = _arco.Key;
                            truss.ParentTypeElement = _arco.TypeElem;
                            tempSortedElements.Add(++lastKey, truss);
                            truss.Key = lastKey;
                            Objects.ComputationalElements.NodeC nc1 = new Objects.ComputationalElements.NodeC { NodeKey = truss.NodeKey1 };
                            nc1.SlaveElements.Add(new KeyElementTypePair(truss.Key, truss.TypeElem));
                            foreach (Quad qh in quadratitrave)
                            {
                                nc1.MasterElements.Add(new KeyElementTypePair(qh.Key, qh.TypeElem));
                            }
                            tempSortedElements.Add(++lastKey, nc1);

                            Objects.ComputationalElements.NodeC nc2 = new Objects.ComputationalElements.NodeC { NodeKey = truss.NodeKey2 };
                            nc2.SlaveElements.Add(new KeyElementTypePair(truss.Key, truss.TypeElem));
                            foreach (Quad qh in quadrativertice)
                            {
                                nc2.MasterElements.Add(new KeyElementTypePair(qh.Key, qh.TypeElem));
                            }
                            tempSortedElements.Add(++lastKey, nc2);
                        }

                        break;
                    }
                case ShapeArchEnum.basketball:
                    {
                        // The right half, points 0..Np, is meshed with isOnRight true and reports
                        // the node at TrussIndiceNode as kx1. The left half, points Np + 1..2Np +
                        // 1, reports kx2 at kNode2. Without a tie both stay null and are not read.
                        GeneraQuadArcoGotico(ref tempSortedElements, ref lastKey,
                        _arco,
                        0,
                        Np,
                        puntipernormali,
                        normaliarco,
                        normULy,
                        isOnRight: true,
                        TrussIndiceNode,
                        out kx1);

                        GeneraQuadArcoGotico(ref tempSortedElements, ref lastKey,  _arco,
                        Np + 1,
                        2 * Np + 1,
                        puntipernormali,
                        normaliarco,
                        normULy,
                        false,
                        kNode2,
                        out kx2);

                        // The key block closes the gap between the two halves at mid-span: one
                        // triangular Vertex per half in vertical mode, one quad per half in
                        // inclined mode.
                        if (_arco.IsQuadPlaneVertical)
                        {
                            GeneraConcioChiaveVertexArcoGotico(ref tempSortedElements,ref lastKey, _arco,
                               0,
                               Np,
                               puntipernormali,
                               normaliarco,
                               normULy,
                               true);
                            // The left half passes the same index range as its quad meshing, so np
                            // is its own key point at 2Np + 1.
                            GeneraConcioChiaveVertexArcoGotico(ref tempSortedElements, ref lastKey,  _arco,
                               Np + 1,
                               2 * Np + 1,
                               puntipernormali,
                               normaliarco,
                               normULy,
                               false);
                        }
                        else
                        {
                            GeneraConcioChiaveQuadArcoGotico(ref tempSortedElements, ref lastKey, _arco,
                              0,
                              Np,
                              puntipernormali,
                              normaliarco,
                              normULy,
                              true);
                            GeneraConcioChiaveQuadArcoGotico(ref tempSortedElements, ref lastKey, _arco,
                              Np + 1,
                              2 * Np + 1,
                              puntipernormali,
                              normaliarco,
                              normULy,
                              false);
                        }

                        // Here each NodeC lists the tie node itself as its master, not the quads
                        // around it.
                        if (_arco.HasTruss)
                        {
                            Truss truss = new Truss { NodeKey1 = kx1.Key, NodeKey2 = kx2.Key, A = 10, Length = (kx1.Point - kx2.Point).Length() };
                            truss.MaterialKey = _arco.MaterialSteelKey;
                            truss.ParentKey = _arco.Key;
                            truss.ParentTypeElement = _arco.TypeElem;
                            tempSortedElements.Add(++lastKey, truss);
                            truss.Key = lastKey;
                            Objects.ComputationalElements.NodeC nc1 = new Objects.ComputationalElements.NodeC { NodeKey = truss.NodeKey1 };
                            nc1.SlaveElements.Add(new KeyElementTypePair(truss.Key, truss.TypeElem));
                            nc1.MasterElements.Add(new KeyElementTypePair(kx1.Key, kx1.TypeElem));
                            tempSortedElements.Add(++lastKey, nc1);

                            Objects.ComputationalElements.NodeC nc2 = new Objects.ComputationalElements.NodeC { NodeKey = truss.NodeKey2 };
                            nc2.SlaveElements.Add(new KeyElementTypePair(truss.Key, truss.TypeElem));
                            nc2.MasterElements.Add(new KeyElementTypePair(kx2.Key, kx2.TypeElem));
                            tempSortedElements.Add(++lastKey, nc2);
                        }

                        break;
                    }
            }

            // The list holds only the new elements, keyed from 1; nothing is added to Collections
            // here.
            return tempSortedElements;
        }

        /// <summary>
        /// Meshes one half of the basketball arch, intervals n0 to np - 1 of the shared point
        /// lists, and appends nodes and quads through the shared counter. Thickness is interpolated
        /// with normals[n0] at the springing and normals[np] at the key as reference directions.
        /// The right half takes reversed normals (-e2 or -n) and the left half the plain ones.
        /// TrussNode is corner 1 of interval TrussIndiceNode when the arch has a tie, which is the
        /// extrados point in vertical mode; otherwise, or if no interval matches, it stays null.
        /// </summary>
        private static void GeneraQuadArcoGotico(ref SortedList<Int32, Element> tempSortedElements, ref int lastKey, Arch _arco, int n0, int np, List<Vector3> points, List<Vector3> normals, Vector3 e2,  bool isOnRight, Int32 TrussIndiceNode, out Node TrussNode)
        {
            Int32[] tempKeyNodi = new Int32[4];
            Node tempNode;
            Element tempElement;
            List<Node> listTempNodes;
            Vector3 P11, P21, P31, P41;
            Vector3 nr11, nr21;
            Vector3[] tempNormals = new Vector3[4];
            TrussNode = null;
            // i is an absolute index into points and normals, so for the left half it runs from Np
            // + 1 upward.
            for (int i = n0; i < (np); i++)
            { 
                // numero di archi formati da n=Np+1 punti tutti in quota intradosso
                var P1 = points[i];
                var P2 = points[i + 1];
                nr11 = normals[i];
                nr21 = normals[i + 1];
                float thicknessBase_1 = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase,_arco.ThicknessKey, normals[n0], normals[np], nr11, _arco.ThicknessLaw);
                float thicknessBase_2 = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase,_arco.ThicknessKey, normals[n0], normals[np], nr21, _arco.ThicknessLaw);

                float L1;
                float L2;

                // Vertical quads run intrados at P1, extrados at P1, extrados at P2, intrados at
                // P2, with e2 giving the facing side.
                if (_arco.IsQuadPlaneVertical)
                {
                    if (isOnRight)
                    {
                        P11 = P1;
                        P21 = P1 + nr11 * thicknessBase_1;
                        P31 = P2 + nr21 * thicknessBase_2;
                        P41 = P2;

                        tempNormals[0] = -e2;
                        tempNormals[1] = -e2; 
                        tempNormals[2] = -e2; 
                        tempNormals[3] = -e2;
                    }
                    else
                    {
                        P11 = P1;
                        P21 = P1 + nr11 * thicknessBase_1;
                        P31 = P2 + nr21 * thicknessBase_2;
                        P41 = P2;

                        tempNormals[0] = e2;
                        tempNormals[1] =  e2;
                        tempNormals[2] = e2;
                        tempNormals[3] = e2;
                    }
                    L1 = L2 = _arco.Length;

                }
                else
                {
                    // Inclined quads sit at mid-thickness, spread by half the arch Length each way
                    // along e2, with the ring thickness as corner thickness.
                    P11 = P1 + nr11 * thicknessBase_1 / 2.0F + e2 * _arco.Length / 2;
                    P21 = P1 + nr11 * thicknessBase_1 / 2.0F - e2 * _arco.Length / 2;
                    P31 = P2 + nr21 * thicknessBase_2 / 2.0F - e2 * _arco.Length / 2;
                    P41 = P2 + nr21 * thicknessBase_2 / 2.0F + e2 * _arco.Length / 2;
                    L1 = thicknessBase_1;
                    L2 = thicknessBase_2;
                    if (isOnRight)
                    {
                        tempNormals[0] = -nr11;
                        tempNormals[1] =  -nr11;
                        tempNormals[2] =  -nr21;
                        tempNormals[3] =  -nr21;
                    }
                    else
                    {
                        tempNormals[0] = nr11;
                        tempNormals[1] =  nr11;
                        tempNormals[2] =  nr21;
                        tempNormals[3] =  nr21;
                    }
                }

                // Corners and normals are mapped to global axes before the nodes are created, as
                // in AddArco.
                P11 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P11);
                P21 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P21);
                P31 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P31);
                P41 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P41);

                for (int ik = 0; ik < 4; ik++)
                {
                    tempNormals[ik] = (_arco.ReferenceSystemAlignment.GetVector3RotatedToGlobalReferenceSystem((tempNormals[ik])));
                }
                tempNode = new Node(++lastKey, P11);
                tempSortedElements.Add(lastKey, tempNode);
                tempKeyNodi[0] = lastKey;

                tempNode = new Node(++lastKey, P21);
                tempSortedElements.Add(lastKey, tempNode);
                tempKeyNodi[1] = lastKey;

                tempNode = new Node(++lastKey, P31);
                tempSortedElements.Add(lastKey, tempNode);
                tempKeyNodi[2] = lastKey;

                tempNode = new Node(++lastKey, P41);
                tempSortedElements.Add(lastKey, tempNode);
                tempKeyNodi[3] = lastKey;

                Quad tempQuad = HiStrA.Plugins.Manager.Quad(_arco.Key, _arco.TypeElem, _arco.LayerKey, _arco.MaterialKey, tempKeyNodi[0], tempKeyNodi[1], tempKeyNodi[2], tempKeyNodi[3],
                                tempNormals[0], tempNormals[1], tempNormals[2], tempNormals[3],  L1, L1, L2, L2);
                listTempNodes = new List<Node>();
                tempSortedElements.TryGetValue(tempKeyNodi[0], out tempElement);
                listTempNodes.Add(tempElement.GetAs<Node>());
                tempSortedElements.TryGetValue(tempKeyNodi[1], out tempElement);
                listTempNodes.Add(tempElement.GetAs<Node>());
                tempSortedElements.TryGetValue(tempKeyNodi[2], out tempElement);
                listTempNodes.Add(tempElement.GetAs<Node>());
                tempSortedElements.TryGetValue(tempKeyNodi[3], out tempElement);
                listTempNodes.Add(tempElement.GetAs<Node>());

               
                // A degenerate quad is kept in the mesh and only reported through a queued warning
                // dialog.
                if (tempQuad.SetGeometry(listTempNodes, false, false))
                {
                    JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of arch " + _arco.Key +".", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK, 0, 0));
                }

                // The quad takes the key after its four nodes.
                tempSortedElements.Add(++lastKey, tempQuad);
                tempQuad.Key = lastKey;

                // Only the first interval of each half, at its springing, can carry a restraint.
                // The right half passes 1 as the third argument, corners 0 then 1, reversed
                // normals and ParentEdge 0. The left half passes 0, corners 1 then 0, unreversed
                // normals and ParentEdge 1.
                if (i == n0 & (isOnRight)&& _arco.IsRestrainedAtNode1)
                {
                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 1, listTempNodes[0].Point, listTempNodes[1].Point, tempKeyNodi[0], tempKeyNodi[1], L1*1.2f, 30, HorizzontalAlignmentEnum.AldineL);
                    geometryRestraint.SetNormal(0, -tempNormals[0]);
                    geometryRestraint.SetNormal(1, -tempNormals[1]);
                    geometryRestraint.ParentEdge = 0;
                    tempSortedElements.Add(++lastKey, geometryRestraint);
                }

                if (i == n0 && (!isOnRight) && _arco.IsRestrainedAtNode2)
                {
                    GeometryLineRestraint geometryRestraint = new GeometryLineRestraint(_arco.Key, _arco.TypeElem, 0, listTempNodes[1].Point, listTempNodes[0].Point,  tempKeyNodi[1], tempKeyNodi[0],L1*1.2f , 30,HorizzontalAlignmentEnum.AldineL);
                    geometryRestraint.SetNormal(0, tempNormals[1]); 
                    geometryRestraint.SetNormal(1, tempNormals[0]);
                    geometryRestraint.ParentEdge = 1;
                    tempSortedElements.Add(++lastKey, geometryRestraint);
                }


               
                // All four branches pick corner 1; because i is absolute, the left half's index
                // kNode2 already includes the Np + 1 offset.
                if (_arco.HasTruss)
                {
                    if(_arco.IsQuadPlaneVertical)
                    {
                        if (isOnRight)
                        {
                            if (i == TrussIndiceNode)
                            {
                                TrussNode = listTempNodes[1];
                            }
                        }
                        else
                        {
                            if(i == TrussIndiceNode)
                            {
                                TrussNode = listTempNodes[1];
                            }
                        }
                    }
                    else
                    {
                        if (isOnRight)
                        {
                            if (i == TrussIndiceNode)
                            {
                                TrussNode = listTempNodes[1];
                            }
                        }
                        else
                        {
                            if (i == TrussIndiceNode)
                            {
                                  TrussNode = listTempNodes[1];
                            }
                        }
                    }
      
                }
                       
                // Only the local list is dropped; its nodes stay in tempSortedElements.
                listTempNodes = null;
            }
        }

        /// <summary>
        /// Builds the key quad of one half at its last point np. The extrados point at the key is
        /// pushed along the tangent, the key normal turned a quarter turn in XZ, until it meets the
        /// plane Operations.GetPlane builds from the key point and UnitX; L1 is the distance from
        /// the key point to that hit. The quad then runs from mid-thickness of the key section to
        /// L1/2 below the hit, across the arch Length along e2.
        /// </summary>
        private static void GeneraConcioChiaveQuadArcoGotico(ref SortedList<Int32, Element> tempSortedElements, ref int lastKey, Arch _arco,
             int n0, int np, List<Vector3> points, List<Vector3> normals,  Vector3 e2, bool isOnRight)
        {
            Int32[] tempKeyNodi = new Int32[4];
            Node tempNode;
        
            Element tempElement;
            List<Node> listTempNodes;
            Vector3 P1, P2, e1, e3, PP, PZ;
            Vector3 P21, P31, P41;
            Vector3[] tempNormals = new Vector3[4];

   
            // P2 and e1 are the key point of this half and its normal, the last entries of the
            // range.
            P2 = points[np];
            e1 = normals[np];

            e3 = Vector3.UnitZ;

            float thickness_W = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normals[n0], normals[np], e1, _arco.ThicknessLaw);

            float L1;
            float L2;
            // The same plane serves both halves, since it is built from each half's own key point
            // and UnitX.
            Vector4 plane = Operations.GetPlane(P2, Vector3.UnitX);
            Vector3 hit = Vector3.Zero;

            if (isOnRight)
            {
                PP = P2 + e1 * thickness_W;
                // Direction (-z, y, x) is e1 turned a quarter turn in the XZ plane: its dot
                // product with e1 is y^2, which is 0 for in-plane normals. Direction is a field of
                // the Ray struct, so Normalize changes it in place.
                Ray ray = new Ray { Direction = new Vector3(-e1.Z, e1.Y, e1.X) };
                ray.Direction.Normalize();
                ray.Position = PP;
                Operations.FindIntersectionRayAndPlane(plane,
                    ray, out hit);
                PZ = hit;
                Vector3 Lvec = (hit - P2);
                // L1 is the distance from the key intrados point to the hit, not to the extrados
                // point.
                L1 = Lvec.Length();
            }
            else
            {
                PP = P2 + e1 * thickness_W;
                // The left half turns e1 the other way, (z, y, -x), so its ray heads toward the
                // same plane from the mirrored side.
                Ray ray = new Ray { Direction = new Vector3(e1.Z, e1.Y, -e1.X) };
                ray.Direction.Normalize();
                ray.Position = PP;
                Operations.FindIntersectionRayAndPlane(plane,
                    ray, out hit);
                PZ = hit;
                Vector3 Lvec = (hit - P2);
                L1 = Lvec.Length();
            }

            // Corners 0 and 1 sit on the key section at mid-thickness and take L2 = thickness_W;
            // corners 2 and 3 sit L1/2 below the hit along Z and take L1, matching the L2, L2, L1,
            // L1 order of the Quad call.
            P1 = points[np] + e1 * thickness_W / 2.0F + e2 * _arco.Length / 2;
            P21 = points[np] + e1 * thickness_W / 2.0F -  e2 * _arco.Length / 2;
            P31 = PZ - (e3) * L1 / 2.0F -  e2 * _arco.Length / 2;
            P41 = PZ - (e3) * L1 / 2.0F +  e2 * _arco.Length / 2;
            L2 = thickness_W;
            // The first two corners face along the key normal and the last two along Z, reversed
            // on the right half as in the other quads.
            if (isOnRight)
            {
                tempNormals[0] = -e1;
                tempNormals[1] = -e1;
                tempNormals[2] = -e3;
                tempNormals[3] = -e3;
            }
            else
            {
                tempNormals[0] = e1;
                tempNormals[1] = e1;
                tempNormals[2] = e3;
                tempNormals[3] = e3;
            }
            P1 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P1);
            P21 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P21);
            P31 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P31);
            P41 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P41);


            for (int ik = 0; ik < 4; ik++)
            {
                tempNormals[ik] = (_arco.ReferenceSystemAlignment.GetVector3RotatedToGlobalReferenceSystem((tempNormals[ik])));
            }
            // Nodes, then the quad, take consecutive keys from the shared counter.
            tempNode = new Node(++lastKey, P1);
            tempSortedElements.Add(lastKey, tempNode);
            tempKeyNodi[0] = lastKey;

            tempNode = new Node(++lastKey, P21);
            tempSortedElements.Add(lastKey, tempNode);
            tempKeyNodi[1] = lastKey;

            tempNode = new Node(++lastKey, P31);
            tempSortedElements.Add(lastKey, tempNode);
            tempKeyNodi[2] = lastKey;

            tempNode = new Node(++lastKey, P41);
            tempSortedElements.Add(lastKey, tempNode);
            tempKeyNodi[3] = lastKey;

            Quad tempQuad = HiStrA.Plugins.Manager.Quad(_arco.Key, _arco.TypeElem, _arco.LayerKey, _arco.MaterialKey, tempKeyNodi[0], tempKeyNodi[1], tempKeyNodi[2], tempKeyNodi[3],
                            tempNormals[0], tempNormals[1], tempNormals[2], tempNormals[3],  L2, L2, L1, L1);
            listTempNodes = new List<Node>();
            tempSortedElements.TryGetValue(tempKeyNodi[0], out tempElement);
            listTempNodes.Add(tempElement.GetAs<Node>());
            tempSortedElements.TryGetValue(tempKeyNodi[1], out tempElement);
            listTempNodes.Add(tempElement.GetAs<Node>());
            tempSortedElements.TryGetValue(tempKeyNodi[2], out tempElement);
            listTempNodes.Add(tempElement.GetAs<Node>());
            tempSortedElements.TryGetValue(tempKeyNodi[3], out tempElement);
            listTempNodes.Add(tempElement.GetAs<Node>());

            if (tempQuad.SetGeometry(listTempNodes, false, false))
            {
                JobDialogs.Show(() => EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of arch " + _arco.Key + ".", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK, 0, 0));
            }

            // The key quad is added after its nodes and keyed with the next counter value.
            tempSortedElements.Add(++lastKey, tempQuad);
            tempQuad.Key = lastKey;

       
            listTempNodes = null;
        }

        /// <summary>
        /// Vertical-mode key block: a three-node Vertex between the key intrados point, the
        /// extrados point there and the hit of the turned tangent ray with the plane built from the
        /// key point and UnitX. All three corners get normal e2, reversed on the right half, and
        /// thickness equal to the arch Length.
        /// </summary>
        private static void GeneraConcioChiaveVertexArcoGotico(ref SortedList<Int32, Element> tempSortedElements, ref int lastKey, Arch _arco,
        int n0, int np, List<Vector3> points, List<Vector3> normals, Vector3 e2, bool isOnRight)
        {
            Int32[] tempKeyNodi = new Int32[3];
            Vector3[] tempNormals = new Vector3[3];
            float[] thicknesses;
            Node tempNode;
            Element tempElement;
            List<Node> listTempNodes;
            Vector3 P2, nr1, P12, P22, P32;
 
            // P2 and nr1 are the key point of this half and its normal.
            P2 = points[np];
            nr1 = normals[np];
 
            float thickness_W = GeometryElementsOperations.ArchOperations.GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normals[n0], normals[np], nr1, _arco.ThicknessLaw);

            Vector4 plane = Operations.GetPlane(P2, Vector3.UnitX);
            Vector3 hit = Vector3.Zero;
            if(isOnRight)
            {
                P12 = P2;
                Vector3 PP = P2 + nr1 * thickness_W;
                P22 = PP;
                // The ray direction is the key normal turned a quarter turn in XZ, as in the quad
                // key block; the left half turns the other way.
                Ray ray = new Ray { Direction = new Vector3(-nr1.Z, nr1.Y, nr1.X) };
                ray.Direction.Normalize();
                ray.Position = PP;
                Operations.FindIntersectionRayAndPlane(plane,
                    ray, out hit);
                P32 = hit;

                tempNormals[0] = -e2;
                tempNormals[1] = -e2;
                tempNormals[2] = -e2;
            }
            else
            {
                P12 = P2;
                Vector3 PP = P2 + nr1 * thickness_W;
                P22 = PP;
                Ray ray = new Ray { Direction = new Vector3(nr1.Z, nr1.Y, -nr1.X) };
                ray.Direction.Normalize();
                ray.Position = PP;
                Operations.FindIntersectionRayAndPlane(plane,
                    ray, out hit);
                P32 = hit;

                tempNormals[0] = e2;
                tempNormals[1] = e2;
                tempNormals[2] = e2;
            }

            // Every corner of the Vertex gets the arch Length as thickness, as the vertical quads
            // do.
            thicknesses = new float[] { _arco.Length, _arco.Length, _arco.Length };

            P12 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P12);
            P22 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P22);
            P32 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(P32);

            for (int ik = 0; ik < 3; ik++)
            {
                tempNormals[ik] = (_arco.ReferenceSystemAlignment.GetVector3RotatedToGlobalReferenceSystem((tempNormals[ik])));
            }

            tempNode = new Node(++lastKey, P12);
            tempSortedElements.Add(lastKey, tempNode);
            tempKeyNodi[0] = lastKey;

            tempNode = new Node(++lastKey, P22);
            tempSortedElements.Add(lastKey, tempNode);
            tempKeyNodi[1] = lastKey;

            tempNode = new Node(++lastKey, P32);
            tempSortedElements.Add(lastKey, tempNode);
            tempKeyNodi[2] = lastKey;

            // The Vertex takes the node keys, normals and thicknesses as arrays, in corner order.
            Vertex vertex = new Vertex(_arco.Key, _arco.TypeElem, _arco.MaterialKey, tempKeyNodi, tempNormals, thicknesses);
            listTempNodes = new List<Node>();
            tempSortedElements.TryGetValue(tempKeyNodi[0], out tempElement);
            listTempNodes.Add(tempElement.GetAs<Node>());
            tempSortedElements.TryGetValue(tempKeyNodi[1], out tempElement);
            listTempNodes.Add(tempElement.GetAs<Node>());
            tempSortedElements.TryGetValue(tempKeyNodi[2], out tempElement);
            listTempNodes.Add(tempElement.GetAs<Node>());

            // SetGeometry is called with true as its second argument here, unlike the quads, and
            // its result is not checked.
            vertex.SetGeometry(listTempNodes, true, false);

            // The Vertex takes the next counter value after its three nodes.
            tempSortedElements.Add(++lastKey, vertex);
            vertex.Key = lastKey;
            listTempNodes = null;
        }

        /// <summary>
        /// Bisection on [0, PI/2] for the ellipse angle whose extrados height equals Z, with
        /// semi-axes r1, r2 and thicknesses t1, t2. Each pass keeps the half whose end values
        /// differ in sign or touch zero, and stops when the value at the midpoint is within 1e-6 of
        /// Z or the interval is narrower than 1e-6. From width PI/2 that takes about 22 passes,
        /// since PI/2 / 2^21 is 7.5e-7. If neither half shows a sign change, as when Z is outside
        /// the extrados range, it logs a critical error and returns the last midpoint.
        /// </summary>
        private static float GetAngleTetaForZfixed(float Z, float r1, float r2, float t1, float t2)
        {   
            float a = 0;
            float b = (float)(Math.PI / 2);
            float tempMed = a;
            float tempPrec;
            
            float tollPunto = 1e-6f;
            
            a = 0;
            b = (float)(Math.PI / 2);
                // tempPrec starts at 1 so the loop runs at least once.
                tempPrec = 1f;

                while (Abs(tempPrec) > tollPunto)
                {
                    tempMed = (a + b) / 2;
                    float temp_a = GetEstradossoArchEllipse(r1, r2, t1, t2, a) - Z;
                    float temp_b = GetEstradossoArchEllipse(r1, r2, t1, t2, b) - Z;
                    tempPrec = GetEstradossoArchEllipse(r1, r2, t1, t2, tempMed) - Z;

                    // The width test comes before the update, so a narrow enough interval ends the
                    // search even when the midpoint is not yet within tolerance.
                    if (((float)(b) - a) < tollPunto)
                    {
                        break;
                    }
                    else if (((float)(tempPrec) * temp_b) <= 0)
                    {
                        // Root between the midpoint and b: the lower end moves up.
                        a = (float)(tempMed);
                    }
                    else if (((float)(tempPrec) * temp_a) <= 0)
                    {
                        // Root between a and the midpoint: the upper end moves down.
                        b = (float)(tempMed);
                    }
                    else
                    {
                    EventLoggerAndDebug.Logger.Log("Error in ArcoMesher>GetAngleAlfaForZfixed: il metodo della bisezione ha fallito", EventLoggerAndDebug.DebugLevel.Critical);
                    break;
                    }
                }
                return tempMed;

        }
        /// <summary>
        /// Extrados height at angle alfa on an origin-centred ellipse: the point plus its normal
        /// times the thickness from the calculated law, with UnitX and UnitZ as base and key
        /// directions.
        /// </summary>
        private static float GetEstradossoArchEllipse(float r1, float r2, float t1, float t2, float alfa)
        {
            Vector3 p0 = new Vector3(Cos(alfa, 6) * r1, 0, Sin(alfa, 6) * r2);
            Vector3 nr = GeometryElementsOperations.ArchOperations.GetNormalEllipse(r1, r2, p0.X, p0.Z);
            float thickness = GeometryElementsOperations.ArchOperations.GetThickness(t1, t2, Vector3.UnitX, Vector3.UnitZ, nr,
                ThicknessLawEnum.calculated);
            // Only the Z of the extrados point is returned, which is what the bisection compares
            // with the tie level.
            Vector3 envelopePoint = p0 + nr * thickness;
            return envelopePoint.Z;
         }
        /// <summary>
        /// Forwards unchanged to Operations.GetIntradossoArchEllipse.
        /// </summary>
        internal static Vector3 GetIntradossoArchEllipse(Vector3 p, Vector3 CentroEllisseEstradosso, float RxEstradosso, float RzEstradosso, float ThickBase, float ThicknessKey, float teta0)
        {
            return UtilityLibrary.Matematics.Operations.GetIntradossoArchEllipse(p, CentroEllisseEstradosso, RxEstradosso, RzEstradosso, ThickBase, ThicknessKey, teta0);
        }
        /// <summary>
        /// Forwards unchanged to Operations.GetEstradossoArchEllipse; the float overload above has
        /// a different parameter list.
        /// </summary>
        internal static Vector3 GetEstradossoArchEllipse(Vector3 p, Vector3 CentroEllisseEstradosso, float RxEstradosso, float RzEstradosso, float ThickBase, float ThicknessKey, float teta0)
        {
            return UtilityLibrary.Matematics.Operations.GetEstradossoArchEllipse(p, CentroEllisseEstradosso, RxEstradosso, RzEstradosso, ThickBase, ThicknessKey, teta0);
        }

        /// <summary>
        /// Float wrappers over the double-precision Math functions, each result narrowed to float.
        /// </summary>
        static float sqrt(float x)
        {
            return (float)Math.Sqrt(x);
        }
        /// <summary>
        /// Square of x, used for r^2 and span terms above.
        /// </summary>
        static float sq(float x)
        {
            return x * x;
        }
        static float tan(float x)
        {
            return (float)Math.Tan(x);
        }
        static float atan(float x)
        {
            return (float)Math.Atan(x);
        }
        static float sin(float x)
        {
            return (float)Math.Sin(x);
        }
        static float cos(float x)
        {
            return (float)Math.Cos(x);
        }
        /// <summary>
        /// Math.Sign gives -1, 0 or 1, returned as float; for NaN it throws ArithmeticException.
        /// </summary>
        static float sign(float x)
        {
            return Math.Sign(x);
        }
    }  
}
