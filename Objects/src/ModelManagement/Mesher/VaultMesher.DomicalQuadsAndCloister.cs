/*
 * Generates the finite-element mesh of domical and cloister vaults. It adds nodes, quads,
 * triangular Vertex elements, line restraints, AddPiedritto elements, a Truss and constraint
 * records to a SortedList<int, Element> keyed by a running integer. The domical helpers place
 * points through DomeMesher.GetCoordinate from index pairs over the angle arrays. Every element
 * receives its own newly created nodes, so points that coincide on shared edges are separate
 * nodes. The caller's lastKey is passed by reference and pre-incremented before each insertion, so
 * keys stay unique only while every writer of the same list goes through that counter. AddCloister
 * is the public entry point: it lifts the four corners, gets shared Z levels and the diagonal
 * crossing from GetCloisterZlevelList, then meshes each side with AddCloisterFuso.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects;
using Objects.ComputationalElements;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using static EventLoggerAndDebug.Logger;
using static UtilityLibrary.Matematics.Operations;
using UtilityLibrary.Tipi;
using Matematics = UtilityLibrary.Matematics;

namespace  ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        #region Domical

        /// <summary>
        /// Meshes an arch strip as a grid of quads. One ray per tpf entry starts on the dome
        /// profile and runs horizontally along n2, and NV+1 vertical planes cut those rays into
        /// quad corners. Along the two outer rays it can add line restraints, AddPiedritto walls
        /// and a Truss tying the two ends. It then appends one PConstraint that lists, for each
        /// ray, its node on plane 0.
        /// </summary>
        private static void AddDomicalArchs
            (ref SortedList<int, Element> tempSortedElements,
            ReferenceSystem ReferenceSystem,
            float a1,
            float b1,
            float c1,
            float p,
            float[] gam, float[] tet_all, int Ntet_sez,
            float[] tpf,
            ref int lastKey, int KeyGroupNodi, int parentKeyGroup, int parentKey, ElementTypeEnum parentTypeElem, int MaterialKey, float ThicknessBase, float ThicknessKey,
            bool arcoIsRestrained,
            bool HasPiedritti, float PiedrittiT, float PiedrittiH, float Larco, float quadLengthMax,
            int ParentEdge1, int ParentEdge2,
            bool HasTruss, int SteelMaterialKey)
        {
            int ind_tet;
            Ray rayC;
            var p1 = Vector3.Zero;
            var pC = Vector3.Zero;
            var n2 = Vector3.Zero;
            var PlaneZ = Vector4.Zero;
            var Px = new Vector3[4];
            var Nx = new Vector3[4];
            Element myel1;
            Node newNode;
            Quad newVault;
            List<Node> nodes;
            var thicks = new float[4];
            var keys = new int[4];
            Node nodeTruss1 = null;
            Node nodeTruss2 = null;
            var _QuadL_1 = new List<Quad>();
            var _QuadL_2 = new List<Quad>();
            // The points at indices (0,0) and (0,last) of tpf fix the base chord. p1 is its unit
            // direction, and n2 = p1 × Z is horizontal and perpendicular to it. Rays and plane
            // spacing are measured along n2.
            DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, 0, 0, out Px[0], out Nx[0]);
            DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, 0, (tpf.Length - 1), out Px[1], out Nx[1]);
            p1 = Vector3.Normalize(Px[1] - Px[0]);
            n2 = Vector3.Cross(p1, Vector3.UnitZ);
            //Mi preculo le curve radiali come ray
            var myRays = new SortedList<int, Ray>();
            var myPlanes = new SortedList<int, Vector4>();
            int IndZ = -1;
            // The first index passed to GetCoordinate climbs with i up to Ntet_sez and then steps
            // back down by one per ray, so the profile rises and falls. For example, tpf.Length 5
            // and Ntet_sez 2 give IndZ 0,1,2,1,0.
            for (int i = 0; i < tpf.Length; i++)
            {
                ind_tet = i;
                if (i <= Ntet_sez)
                {
                    IndZ = i;
                }
                else if (i > Ntet_sez)
                {
                    IndZ = IndZ - 1;
                }
                DomeMesher.GetCoordinate
                    (ReferenceSystem, a1, b1, c1, p, gam, tpf,
                    IndZ, ind_tet, out Px[0], out Nx[0]);
                // Each ray is keyed by its tpf index i, which the loops below rely on when they
                // read myRays[i] and myRays[i+1].
                rayC = new Ray(Px[0], n2);
                myRays.Add(i, rayC);
            }

            //Mi calcolo le normali al fuso nel cilindro.
            int NV = UtilityLibrary.Matematics.Operations.Arrotonda(Larco / quadLengthMax);
            // NV is the number of quads across the strip: Larco divided by quadLengthMax, rounded
            // by Arrotonda and never less than 1, so planes 0 and 1 always exist. For example,
            // Larco 300 and quadLengthMax 100 give NV 3.
            NV = System.Math.Max(1, NV);
            // Plane i passes through the start of ray 0, shifted i·Larco/NV along n2, and contains
            // p1 and Z. Its normal is therefore n2, and the NV+1 planes are evenly spaced over
            // Larco; with the figures above they sit at 0, 100, 200 and 300.
            for (int i = 0; i <= NV; i++)
            {
                pC = myRays[0].Position + n2 * i * Larco / NV;
                PlaneZ = GetPlane(pC, pC + p1, pC + Vector3.UnitZ);
                myPlanes.Add(i, PlaneZ);
            }

            // Local frame for the normal computation: the origin is midway between the first and
            // last ray starts, e3 is vertical, and e1 and e2 point opposite to n2 and p1.
            // rayPiedritti leaves that origin along n2.
            ReferenceSystem _ReferenceSystemPiedritti = new ReferenceSystem
                {
                e3 = Vector3.UnitZ,
                Origin = ((myRays.First().Value.Position + myRays.Last().Value.Position) / 2),
                e1 = -n2,
                e2 = -p1};
            var rayPiedritti = new Ray(_ReferenceSystemPiedritti.Origin, n2);
            //Per lo shell dei piedritti
            float Larco2 = System.Linq.Enumerable.Max(myRays, (x) => x.Value.Position.Z) - _ReferenceSystemPiedritti.Origin.Z;
            // Larco2, the line above, is the height of the highest ray start over the frame
            // origin. H2C is half the distance between the first and last ray starts. Both are
            // passed to GetNormalCloisterCilindrica for every corner normal.
            float H2C = (myRays.First().Value.Position - myRays.Last().Value.Position).Length() / 2;

            //Intersezione tra piano e curva.
            var _RMipoP = new PConstraint();
            // One slot per ray, pre-filled with 0 so the loop below can assign by index. All slots
            // stay 0 if there are fewer than two rays, because the strip loop then never runs.
            _RMipoP.NodeKeys = new List<int>(Enumerable.Repeat(0, myRays.Count));

            #region ciclo di generazione dell' arco della cupola!

            // The outer loop walks adjacent ray pairs (i, i+1). The inner loop walks plane pairs
            // from (NV, NV-1) down to (1, 0), so the last quad built in each strip is the one
            // touching plane 0; the branches that test j == 1 act on that quad.
            for (int i = 0; i < (myRays.Count - 1); i++)
            {
                for (int j = NV; j > 0; j--)
                {
                    // Corner order is ray i then ray i+1 on plane j, followed by ray i+1 then ray
                    // i on plane j-1. This makes corners 0 and 3 lie on ray i and corners 1 and 2
                    // on ray i+1, which the edge branches below depend on.
                    FindIntersectionRayAndPlane(myPlanes[j], myRays[i], out Px[0]);
                    FindIntersectionRayAndPlane(myPlanes[j], myRays[i + 1], out Px[1]);
                    FindIntersectionRayAndPlane(myPlanes[j - 1], myRays[i + 1], out Px[2]);
                    FindIntersectionRayAndPlane(myPlanes[j - 1], myRays[i], out Px[3]);
                    // Each corner normal is computed by GetNormalCloisterCilindrica from the
                    // frame, H2C, Larco2 and the plane holding that corner. The Nx returned by
                    // DomeMesher.GetCoordinate for the rays is not used here.
                    Nx[0] = GetNormalCloisterCilindrica
                        (H2C, Larco2, Px[0], rayPiedritti, myPlanes[j], _ReferenceSystemPiedritti);
                    Nx[1] = GetNormalCloisterCilindrica
                        (H2C, Larco2, Px[1], rayPiedritti, myPlanes[j], _ReferenceSystemPiedritti);
                    Nx[2] = GetNormalCloisterCilindrica
                        (H2C, Larco2, Px[2], rayPiedritti, myPlanes[(j - 1)], _ReferenceSystemPiedritti);
                    Nx[3] = GetNormalCloisterCilindrica
                        (H2C, Larco2, Px[3], rayPiedritti, myPlanes[(j - 1)], _ReferenceSystemPiedritti);

                    // Four new nodes are made per quad even where a corner coincides with a
                    // neighbour's. Their pre-incremented keys are kept in keys for the quad,
                    // restraints and constraint below.
                    for (int j1 = 0; j1 <= 3; j1++)
                    {
                        lastKey += 1;
                        newNode = new Node(lastKey, Px[j1]);
                        newNode.LayerKey = KeyGroupNodi;
                        keys[j1] = lastKey;
                        // Each corner thickness comes from its own normal under the
                        // PEREQUIDISTANTE law between ThicknessBase and ThicknessKey.
                        thicks[j1] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[j1], ThicknessLawEnum.PEREQUIDISTANTE);
                        tempSortedElements.Add(lastKey, newNode);
                    }
                    newVault = HiStrA.Plugins.Manager.Quad
                        (parentKey: parentKey, parentTypeElem: parentTypeElem,
                                                   keyGroup: parentKeyGroup, materialKey: MaterialKey,
                                                   chiave1: keys[0], chiave2: keys[1], chiave3: keys[2], chiave4: keys[3],
                                                   normale1: Nx[0], normale2: Nx[1], normale3: Nx[2], normale4: Nx[3],
                                                   thickness1: thicks[0], thickness2: thicks[1], thickness3: thicks[2], thickness4: thicks[3]);
                    nodes = new List<Node>();
                    // The nodes are read back from the list by key, so SetGeometry receives them
                    // in corner order 0 to 3, and the quad is inserted only after its nodes.
                    tempSortedElements.TryGetValue(keys[0], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[1], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[2], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[3], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    newVault.SetGeometry(nodes);
                    // The quad is stored under the next key and its Key is set to the same value;
                    // the truss handler later reads that Key through _QuadL_1 and _QuadL_2.
                    tempSortedElements.Add(++lastKey, newVault);
                    newVault.Key = lastKey;
                    // First strip: its edge on ray 0 (corners 0 and 3) is ParentEdge1. Because the
                    // last-strip test is an else-if, with exactly two rays the only strip gets
                    // this first-edge treatment alone.
                    if (i == 0)
                    {
                        #region Bordi

                        if (arcoIsRestrained)
                        {
                            // The restraint runs along corners 0 and 3, with B set to 1.2 times
                            // the larger corner thickness (for example, 40 and 45 give 54), H set
                            // to 30, and the quad normals copied unchanged.
                            GeometryLineRestraint myRes1 = new GeometryLineRestraint
                                (ParentKey: parentKey, ParentType: parentTypeElem, ParentEdge: ParentEdge1,
                                p1: nodes[0].Point, p2: nodes[3].Point,
                                n1Key: keys[0], n2Key: keys[3],
                                B: System.Math.Max(newVault.Thickness[0], newVault.Thickness[3]) * 1.2f, H: 30.0f,
                                Align: HorizzontalAlignmentEnum.Right);
                            myRes1.SetNormal(0, newVault.Normal[0]);
                            myRes1.SetNormal(1, newVault.Normal[3]);
                            tempSortedElements.Add(++lastKey, myRes1);
                        }

                        #endregion Bordi

                        #region Truss-quasi-speroni
                        if (HasTruss)
                        {
                            // Overwritten for every j, so after the inner loop nodeTruss1 is
                            // corner 3 of the j = 1 quad, which is the node of ray 0 on plane 0.
                            // Every quad of this strip is collected for the handler.
                            nodeTruss1 = nodes[3];
                            _QuadL_1.Add(newVault);
                        }

                        #endregion Truss-quasi-speroni

                        #region Piedritti
                        if (HasPiedritti)
                        {
                            var myFace = FaceEnum.None;
                            // Only the quad touching plane 0 passes FaceEnum.OBLIQUA1. The
                            // piedritto hangs from corners 0 and 3 with the quad normals reversed.
                            if (j == 1) { myFace = FaceEnum.OBLIQUA1; }
                            AddPiedritto
                                (tempSortedElements: ref tempSortedElements,
                                    lastKey: ref lastKey,
                                    parentKey: parentKey, parentTypeElem: parentTypeElem,
                                    layer: parentKeyGroup, materialKey: MaterialKey,
                                    uf: Vector3.UnitZ,
                                    NodeKey4: keys[0], NodeKey3: keys[3],
                                    Normale1: -newVault.Normal[0], Normale2: -newVault.Normal[3],
                                    PiedrittiT: PiedrittiT, PiedrittiH: PiedrittiH, quadLengthMax: quadLengthMax,
                                    ParentEdge: ParentEdge1, face: myFace);
                        }

                        #endregion Piedritti
                    }
                    else if (i == (myRays.Count - 2))
                    {
                        #region Bordi

                        // Last strip, i == Count-2: mirror of the first, using corners 1 and 2 on
                        // the final ray and ParentEdge2. Here the restraint normals are reversed
                        // and the piedritto normals are passed unchanged, the opposite of the
                        // first edge.
                        if (arcoIsRestrained)
                        {
                            GeometryLineRestraint myRes2 = new GeometryLineRestraint
                                (ParentKey: parentKey, ParentType: parentTypeElem, ParentEdge: ParentEdge2,
                                p1: nodes[1].Point, p2: nodes[2].Point,
                                n1Key: keys[1], n2Key: keys[2],
                                B: System.Math.Max(newVault.Thickness[1], newVault.Thickness[2]) * 1.2f, H: 30.0f,
                                Align: HorizzontalAlignmentEnum.Right);
                            myRes2.SetNormal(0, -newVault.Normal[1]);
                            myRes2.SetNormal(1, -newVault.Normal[2]);
                            tempSortedElements.Add(++lastKey, myRes2);
                        }

                        #endregion Bordi

                        #region Truss-quasi-speroni

                        if (HasTruss)
                        {
                            // As with nodeTruss1, the value left after j = 1 is corner 2 on plane
                            // 0, here on the last ray.
                            nodeTruss2 = nodes[2];
                            _QuadL_2.Add(newVault);
                        }

                        #endregion Truss-quasi-speroni

                        #region Piedritti

                        if (HasPiedritti)
                        {
                            var myFace = FaceEnum.None;
                            if (j == 1) { myFace = FaceEnum.OBLIQUA1; }
                            AddPiedritto
                                (tempSortedElements: ref tempSortedElements,
                                    lastKey: ref lastKey,
                                    parentKey: parentKey, parentTypeElem: parentTypeElem,
                                    layer: parentKeyGroup, materialKey: MaterialKey,
                                    uf: Vector3.UnitZ,
                                    NodeKey4: keys[1], NodeKey3: keys[2],
                                    Normale1: newVault.Normal[1], Normale2: newVault.Normal[2],
                                    PiedrittiT: PiedrittiT, PiedrittiH: PiedrittiH, quadLengthMax: quadLengthMax,
                                    ParentEdge: ParentEdge2, face: myFace);
                        }

                        #endregion Piedritti
                    }
                    nodes = null;

                    //Mi ricordo i nodi delle direttrici --> Sul prof di intradosso.
                    if (j == 1)
                    {
                        // On plane 0, the ray-i corner of each strip fills slot i, and the last
                        // strip also fills the final slot with its ray-(i+1) corner, so each ray
                        // gets one key. For example, 5 rays give 4 strips: slots 0–3 from corner
                        // 3, and slot 4 from corner 2 of strip 3.
                        _RMipoP.NodeKeys[i] = keys[3];
                        if (i == (myRays.Count - 2)) { _RMipoP.NodeKeys[i + 1] = keys[2]; }
                    }
                }
            }
            #endregion ciclo di generazione dell' arco della cupola!
            // Appended after all strips so that its NodeKeys list is already filled.
            tempSortedElements.Add(++lastKey, _RMipoP);
            #region Truss
            // The tie is built only when both end nodes were stored; with two rays nodeTruss2
            // stays null and no truss is made. It joins the plane-0 nodes of the first and last
            // rays, and its Length is the straight distance between them.
            if (HasTruss && nodeTruss1 != null && nodeTruss2 != null)
            {
                Truss newTruss = new Truss();
                newTruss.NodeKey1 = nodeTruss1.Key;
                newTruss.NodeKey2 = nodeTruss2.Key;
                newTruss.A = 10;
                newTruss.Length = (nodeTruss1.Point - nodeTruss2.Point).Length();
                newTruss.MaterialKey = SteelMaterialKey;
                newTruss.ParentKey = parentKey;
                newTruss.ParentTypeElement = parentTypeElem;
                tempSortedElements.Add(++lastKey, newTruss);
                newTruss.Key = lastKey;
                #region Handler
                // Each truss end gets a NodeC with the truss as slave and every quad of the
                // matching edge strip as master. The NodeC records are inserted after the truss,
                // so its Key is already assigned.
                NodeC _NC1 = new NodeC { NodeKey = newTruss.NodeKey1 };
                _NC1.SlaveElements.Add(new UtilityLibrary.KeyElementTypePair(Key: newTruss.Key, Value: newTruss.TypeElem));
                foreach (var qq in _QuadL_1) { _NC1.MasterElements.Add(new UtilityLibrary.KeyElementTypePair(qq.Key, qq.TypeElem)); }
                tempSortedElements.Add(++lastKey, _NC1);
                NodeC _NC2 = new NodeC { NodeKey = newTruss.NodeKey2 };
                _NC2.SlaveElements.Add(new UtilityLibrary.KeyElementTypePair(Key: newTruss.Key, Value: newTruss.TypeElem));
                foreach (var qq in _QuadL_2) { _NC2.MasterElements.Add(new UtilityLibrary.KeyElementTypePair(qq.Key, qq.TypeElem)); }
                tempSortedElements.Add(++lastKey, _NC2);
                #endregion Handler
            }
            #endregion Truss
        }


        /// <summary>
        /// Builds triangular Vertex elements in pairs, one near the start of the tpf range and its
        /// mirror near the end. Each triangle gets three new nodes, PEREQUIDISTANTE thicknesses and
        /// the normals returned by GetCoordinate.
        /// </summary>
        private static void AddDomicalVertex(ref SortedList<int, Element> tempSortedElements, ReferenceSystem ReferenceSystem, float a1, float b1, float c1, float p, float[] gam, float[] tet_all, int Ntet_sez, float[] tpf, ref int lastKey, int KeyGroupNodi, int parentKeyGroup, int parentKey, ElementTypeEnum parentTypeElem, int MaterialKey, float ThicknessBase, float ThicknessKey)
        {
            Element myel1;
            Node newNode;
            List<Node> nodes;
            Vertex newVertex;
            var Px = new Vector3[3];
            var Nx = new Vector3[3];
            var thicks = new float[3];
            var keys = new int[3];
            // j runs from 0 to Ntet_sez-1, so the top triangles reach level Ntet_sez, the same
            // peak index the arch profile climbs to.
            for (int j = 0; j < Ntet_sez; j++)
            {
                for (int mySemiCirconferenza = 0; mySemiCirconferenza < 2; mySemiCirconferenza++)
                {
                    int jj;
                    int jjj;
                    int ii;
                    int iii;
                    // Index pairs are (level, tpf index). The first half uses (j,j), (j+1,j+1),
                    // (j+1,j). The mirrored half counts from the end with jj = tpf.Length-j-1 and
                    // uses (j,jj), (j+1,jj), (j+1,jj-1). With tpf.Length 5 and j 0 this gives
                    // (0,0),(1,1),(1,0) and (0,4),(1,4),(1,3).
                    if (mySemiCirconferenza == 0)
                    {
                        jj = j;
                        jjj = j + 1;
                        ii = j;
                        iii = j + 1;
                    }
                    else
                    {
                        jj = (tpf.Length - j - 1);
                        jjj = jj - 1;
                        ii = j;
                        iii = j + 1;
                    }
                    DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, ii, jj, out Px[0], out Nx[0]);
                    tempSortedElements.Add(++lastKey, (newNode = new Node(lastKey, Px[0])));
                    newNode.LayerKey = KeyGroupNodi;
                    keys[0] = lastKey;

                    thicks[0] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[0], ThicknessLawEnum.PEREQUIDISTANTE);
                    if (mySemiCirconferenza == 0)
                    {
                        DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, iii, jjj, out Px[1], out Nx[1]);
                    }
                    else
                    {
                        DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, iii, jj, out Px[1], out Nx[1]);
                    }

                    tempSortedElements.Add(++lastKey, (newNode = new Node(lastKey, Px[1])));
                    newNode.LayerKey = KeyGroupNodi;
                    keys[1] = lastKey;
                    thicks[1] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[1], ThicknessLawEnum.PEREQUIDISTANTE);
                    if (mySemiCirconferenza == 0)
                    {
                        DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, iii, jj, out Px[2], out Nx[2]);
                    }
                    else
                    {
                        DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tpf, iii, jjj, out Px[2], out Nx[2]);
                    }

                    tempSortedElements.Add(++lastKey, (newNode = new Node(lastKey, Px[2])));
                    newNode.LayerKey = KeyGroupNodi;
                    keys[2] = lastKey;
                    thicks[2] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[2], ThicknessLawEnum.PEREQUIDISTANTE);
                    // The Vertex receives its three nodes, read back by key in corner order,
                    // before it is stored under the next key.
                    newVertex = new Vertex(parentKey, parentTypeElem, MaterialKey, keys, Nx, thicks);

                    nodes = new List<Node>();
                    tempSortedElements.TryGetValue(keys[0], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[1], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[2], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    newVertex.SetGeometry(nodes);

                    tempSortedElements.Add(++lastKey, newVertex);
                }
            }
            nodes = null;
        }

        /// <summary>
        /// Meshes ring band j between levels j and j+1 of the dome, one element for each tet_all
        /// index from k0 to k1-1. It makes triangular Vertex elements on the top band (j ==
        /// gam.Length-2) and quads elsewhere. On the base band (j == 0) it can add line restraints
        /// and AddPiedritto walls.
        /// </summary>
        private static void AddDomicalQuads(ref SortedList<int, Element> tempSortedElements,
            int k0, int k1, ReferenceSystem ReferenceSystem, float a1, float b1, float c1, float p, float[] gam, float[] tet_all, int j, ref int lastKey, int GroupNodi, int keyGroup, int parentKey, ElementTypeEnum parentTypeElem, int MaterialKey, float ThicknessBase, float ThicknessKey,
            float quadLengthMax,
            int ParentEdge,
            bool arcoIsRestrained = false,
            bool HasPiedritti = false, float PiedrittiT = 0, float PiedrittiH = 0, bool ShiftIndK = true)
        {
            int ind_ii;
            Element myel1;
            List<Node> nodes;
            Node newNode;
            Quad newQuad;
            Vertex newVertex;
            var Px = new Vector3[4];
            var Nx = new Vector3[4];
            var thicks = new float[4];
            var keys = new int[4];
            // Corners 0 and 3 sit at index ii on levels j and j+1, and corners 1 and 2 at the next
            // index on the same levels, giving the loop 0-1-2-3. Four new nodes are created per
            // element, even on the top band.
            for (int ii = k0; ii < k1; ii++)
            {
                DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tet_all, j, ii, out Px[0], out Nx[0]);
                tempSortedElements.Add(++lastKey, (newNode = new Node(lastKey, Px[0])));
                newNode.LayerKey = GroupNodi;
                keys[0] = lastKey;
                thicks[0] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[0], ThicknessLawEnum.PEREQUIDISTANTE);
                DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tet_all, (j + 1), ii, out Px[3], out Nx[3]);
                tempSortedElements.Add(++lastKey, (newNode = new Node(lastKey, Px[3])));
                newNode.LayerKey = GroupNodi;
                keys[3] = lastKey;
                thicks[3] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[3], ThicknessLawEnum.PEREQUIDISTANTE);
                // With ShiftIndK the last index wraps to 0 to close the ring; for example,
                // tet_all.Length 8 and ii 7 give ind_ii 0. Without it, ind_ii is simply ii+1.
                if (ShiftIndK)
                {
                    if (ii == (tet_all.Length - 1)) { ind_ii = 0; } else { ind_ii = ii + 1; }
                }
                else
                {
                    ind_ii = (ii + 1);
                }
                DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tet_all, j, ind_ii, out Px[1], out Nx[1]);
                tempSortedElements.Add(++lastKey, (newNode = new Node(lastKey, Px[1])));
                newNode.LayerKey = GroupNodi;
                keys[1] = lastKey;
                thicks[1] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[1], ThicknessLawEnum.PEREQUIDISTANTE);
                DomeMesher.GetCoordinate(ReferenceSystem, a1, b1, c1, p, gam, tet_all, (j + 1), ind_ii, out Px[2], out Nx[2]);
                tempSortedElements.Add(++lastKey, (newNode = new Node(lastKey, Px[2])));
                newNode.LayerKey = GroupNodi;
                keys[2] = lastKey;
                thicks[2] = GetThicknessVault(ThicknessBase, ThicknessKey, Nx[2], ThicknessLawEnum.PEREQUIDISTANTE);
                // On the top band the element is a triangle over corners 0, 1 and 2, although the
                // node for corner 3 was still created and inserted.
                if (j == (gam.Length - 2))
                {
                    newVertex = new Vertex(parentKey, parentTypeElem, MaterialKey, keys, Nx, thicks);
                    nodes = new List<Node>();
                    tempSortedElements.TryGetValue(keys[0], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[1], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[2], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    newVertex.SetGeometry(nodes);
                    tempSortedElements.Add(++lastKey, newVertex);
                }
                else
                {
                    newQuad = HiStrA.Plugins.Manager.Quad
                        (parentKey: parentKey, parentTypeElem: parentTypeElem,
                                                   keyGroup: keyGroup, materialKey: MaterialKey,
                                                   chiave1: keys[0], chiave2: keys[1], chiave3: keys[2], chiave4: keys[3],
                                                   normale1: Nx[0], normale2: Nx[1], normale3: Nx[2], normale4: Nx[3],
                                                   thickness1: thicks[0], thickness2: thicks[1], thickness3: thicks[2], thickness4: thicks[3]);
                    nodes = new List<Node>();
                    tempSortedElements.TryGetValue(keys[0], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[1], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[2], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    tempSortedElements.TryGetValue(keys[3], out myel1);
                    nodes.Add(myel1.GetAs<Node>());
                    newQuad.SetGeometry(nodes);
                    tempSortedElements.Add(++lastKey, newQuad);
                }
                //Se sono sulla prima sezione inserisco i bordi.
                if (j == 0)
                {
                    #region Bordi
                    // Base band only. The restraint runs along corners 0 and 1 with reversed
                    // normals and B set to 1.2 times the larger corner thickness. nodes still
                    // holds this element's nodes here because the method never clears it.
                    if (arcoIsRestrained)
                    {
                        GeometryLineRestraint myRes1 = new GeometryLineRestraint
                            (ParentKey: parentKey, ParentType: parentTypeElem, ParentEdge: ParentEdge,
                            p1: nodes[0].Point, p2: nodes[1].Point,
                            n1Key: keys[0], n2Key: keys[1],
                            B: System.Math.Max(thicks[0], thicks[1]) * 1.2f, H: 30.0f,
                            Align: HorizzontalAlignmentEnum.Right);
                        myRes1.SetNormal(0, -Nx[0]);
                        myRes1.SetNormal(1, -Nx[1]);
                        tempSortedElements.Add(++lastKey, myRes1);
                    }
                    #endregion Bordi
                    #region Piedritto
                    if (HasPiedritti)
                    {
                        // The piedritto thickness is PiedrittiT times sqrt(2), so 30 becomes about
                        // 42.4. The normals are passed unchanged.
                        AddPiedritto
                            (tempSortedElements: ref tempSortedElements,
                                lastKey: ref lastKey,
                                parentKey: parentKey, parentTypeElem: parentTypeElem,
                                layer: keyGroup, materialKey: MaterialKey,
                                uf: Vector3.UnitZ,
                                NodeKey4: keys[0], NodeKey3: keys[1],
                                Normale1: Nx[0], Normale2: Nx[1],
                                PiedrittiT: PiedrittiT * sqrt(2), PiedrittiH: PiedrittiH, quadLengthMax: quadLengthMax,
                                ParentEdge: ParentEdge);
                    }
                    #endregion Piedritto
                }
            }
        }

        #endregion Domical

        #region Cloister

        /// <summary>
        /// funzione principale per inserire complessivamente la volta a padiglione del modello.
        /// </summary>
        public static SortedList<int, Element> AddCloister(System.Threading.CancellationToken ct, ref Collections AllCollections, CloisterVault myVault)
        {
            // Result list for the whole vault. It is returned even if an exception stops meshing
            // partway, so it may then hold only some of the sides.
            SortedList<int, Element> L = new SortedList<int, Element>();
            try
            {
                // The class-wide QuadLengthMax applies unless the vault has customised geometry.
                float _LQMax = QuadLengthMax;
                if (myVault.IsGeometryCustomized) _LQMax = myVault.QuadLengthMax;
                var P = new Vector3[4];
                var n_def = Vector3.UnitZ;
                var ZSec = 0.0f;
                // With piedritti, every corner is lifted by PiedrittiH along Z; otherwise ZSec
                // stays 0 and the corners keep their node heights.
                if (myVault.HasPiedritti) ZSec = myVault.PiedrittiH;
                Vector3 Cprimo;
                // The corners are the first four NodeKeys of the vault, looked up in
                // AllCollections.Nodes and kept in order P[0]..P[3].
                for (int j = 0; j < 4; j++)
                    P[j] = AllCollections.Nodes.Get(myVault.NodeKeys[j]).GetAs<Node>().Point + ZSec * n_def;
                // L_z and Cprimo are computed once and shared by all four sides, so every side
                // uses the same level list and the same centre point.
                var L_z = GetCloisterZlevelList(P, n_def, ZSec, myVault.Freccia, _LQMax, out Cprimo);
                // Side 0 runs from P[0] to P[1] with edges 0 and 1, and each later call advances
                // one corner. Restraints are requested only when the vault has no piedritti.
                AddCloisterFuso
                                (ct, ref L, ref AllCollections,
                                parentKey: myVault.Key, parentTypeElem: myVault.TypeElem,
                                KeyGroup: myVault.LayerKey, MaterialVaultKey: myVault.MaterialVaultKey,
                                MaterialKey: myVault.MaterialKey,
                                P1: P[0], P2: P[1], Cprimo: Cprimo,
                                ReferenceSystem: myVault.ReferenceSystem,
                                fc: myVault.Freccia, uf: n_def,
                                Zlevels: L_z, ThicknessLaw: myVault.ThicknessLaw,
                                ThicknessBase: myVault.ThicknessBase, ThicknessKey: myVault.ThicknessKey,
                                IsRestrained: !myVault.HasPiedritti,
                                HasPiedritti: myVault.HasPiedritti,
                                PiedrittiT: myVault.PiedrittiT,
                                PiedrittiH: myVault.PiedrittiH,
                                quadLengthMax: _LQMax,
                                ParentEdge1: 0, ParentEdge2: 1);
                AddCloisterFuso
                                (ct, ref L, ref AllCollections,
                                parentKey: myVault.Key, parentTypeElem: myVault.TypeElem,
                                KeyGroup: myVault.LayerKey, MaterialVaultKey: myVault.MaterialVaultKey,
                                MaterialKey: myVault.MaterialKey,
                                P1: P[1], P2: P[2], Cprimo: Cprimo,
                                ReferenceSystem: myVault.ReferenceSystem,
                                fc: myVault.Freccia, uf: n_def,
                                Zlevels: L_z, ThicknessLaw: myVault.ThicknessLaw,
                                ThicknessBase: myVault.ThicknessBase, ThicknessKey: myVault.ThicknessKey,
                                IsRestrained: !myVault.HasPiedritti,
                                HasPiedritti: myVault.HasPiedritti,
                                PiedrittiT: myVault.PiedrittiT,
                                PiedrittiH: myVault.PiedrittiH,
                                quadLengthMax: _LQMax,
                                ParentEdge1: 1, ParentEdge2: 2);
                AddCloisterFuso
                                (ct, ref L, ref AllCollections,
                                parentKey: myVault.Key, parentTypeElem: myVault.TypeElem,
                                KeyGroup: myVault.LayerKey, MaterialVaultKey: myVault.MaterialVaultKey,
                                MaterialKey: myVault.MaterialKey,
                                P1: P[2], P2: P[3], Cprimo: Cprimo,
                                ReferenceSystem: myVault.ReferenceSystem,
                                fc: myVault.Freccia, uf: n_def,
                                Zlevels: L_z, ThicknessLaw: myVault.ThicknessLaw,
                                ThicknessBase: myVault.ThicknessBase, ThicknessKey: myVault.ThicknessKey,
                                IsRestrained: !myVault.HasPiedritti,
                                HasPiedritti: myVault.HasPiedritti,
                                PiedrittiT: myVault.PiedrittiT,
                                PiedrittiH: myVault.PiedrittiH,
                                quadLengthMax: _LQMax,
                                ParentEdge1: 2, ParentEdge2: 3);
                // The last side closes the loop from P[3] back to P[0], using edges 3 and 0.
                AddCloisterFuso
                    (ct, ref L, ref AllCollections,
                    parentKey: myVault.Key, parentTypeElem: myVault.TypeElem,
                    KeyGroup: myVault.LayerKey, MaterialVaultKey: myVault.MaterialVaultKey,
                    MaterialKey: myVault.MaterialKey,
                    P1: P[3], P2: P[0], Cprimo: Cprimo,
                    ReferenceSystem: myVault.ReferenceSystem,
                    fc: myVault.Freccia, uf: n_def,
                    Zlevels: L_z, ThicknessLaw: myVault.ThicknessLaw,
                    ThicknessBase: myVault.ThicknessBase, ThicknessKey: myVault.ThicknessKey,
                    IsRestrained: !myVault.HasPiedritti,
                    HasPiedritti: myVault.HasPiedritti,
                    PiedrittiT: myVault.PiedrittiT,
                    PiedrittiH: myVault.PiedrittiH,
                    quadLengthMax: _LQMax,
                    ParentEdge1: 3, ParentEdge2: 0);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message and stack trace and is not rethrown.
                Log("Error in VaultMesher>AddCloister: " + ex.Message + " Stack:" + ex.StackTrace, DebugLevel.Error);
            }
            return L;
        }

        /// <summary>
        /// Restituisce, partendo dalla geometria, i punti per i quali transita
        /// la volta af.
        /// </summary>
        private static List<float> GetCloisterZlevelList(Vector3[] P, Vector3 uf, float Hpiedritti, float fc, float quadLengthMax, out Vector3 Cprimo)
        {
            // i_max keeps the corner whose diagonal yields the most points and nn_max that count.
            // Both start at 0, so corner 0 is used if every list is empty.
            int i_max = 0; //Indice per il quale si ha la maglia migliore.
            int nn_max = 0;
            //inizializzo il valore del lato che oltrepassa l'altezza dei piedritti
            //a 0. Verrà aggiornato nel momento in cui corrisponderà ad un'ellisse più
            //lunga.
            var x = new List<float>();
            int Nquadrati = P.Length;
            Cprimo = Vector3.Zero;
            // Cprimo is the crossing of diagonals P[0]-P[2] and P[1]-P[3]. If no crossing is
            // found, an error dialog is shown and logged, and the method continues with whatever
            // value the call left in Cprimo.
            if (!Matematics.Operations.FindIntersectionTwoLines(P[0], P[2], P[1], P[3], out Cprimo))
            {
                string msg = "Error 100 in VaultMesher>GetCloisterZlevelList: Unable to find Cprimo";
                EventLoggerAndDebug.MessageBoxWindow.Show(
                    msg,
                    UtilityLibrary.Software.NameHiStrA,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    System.Windows.MessageBoxResult.OK,
                    0d, 0d);
                Log(msg, DebugLevel.Error);
            }
            //Posso risalire al punto ed alla curva che me li rende più lunghi.
            for (int i = 0; i < Nquadrati; i++)
            {
                //La lista restituita è di punti dai shiftati di distance+ m*dx_x con m numero naturale e dx_x larghezza
                //dell'elemento in cui suddivido la risalita dei piedritti.
                var ll_new33 = GetPointsInEllipseEquiSpaced(P[i], Cprimo, uf, fc, quadLengthMax, 0, MathHelper.Pi / 2);
                // The strict greater-than keeps the earliest corner on ties, so when all four
                // counts are equal, corner 0 is chosen.
                if (ll_new33.Count > nn_max)
                {
                    nn_max = ll_new33.Count;
                    i_max = i;
                }
            }

            #region Punti da utilizzare per le sezioni rigide

            // The chosen corner's list is recomputed and copied into x without repeats, in
            // first-seen order. Contains compares floats exactly, so only identical values are
            // dropped.
            var new_pp = GetPointsInEllipseEquiSpaced(P[i_max], Cprimo, uf, fc, quadLengthMax, 0, MathHelper.Pi / 2);
            //L viene bonificato dai punti doppi nel punto iniziale.
            for (int p = 0; p < new_pp.Count; p++)
                if (!x.Contains(new_pp[p])) { x.Add(new_pp[p]); }

            #endregion Punti da utilizzare per le sezioni rigide
            // The values are returned in the order GetPointsInEllipseEquiSpaced produced them over
            // the 0 to π/2 sweep.
            return x;
        }

        #endregion Cloister

    }
}
