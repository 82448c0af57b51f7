/*
 * Produces per-face colour-map values and per-node motion vectors for a four-node shell element
 * that has top, bottom and four side faces. GetColorMapValues and GetTensorValue build the face
 * quadrilateral from node points offset by half the thickness along the node normals, then pick
 * which interface lists feed each edge. GetValueForColorMapTexture sends the work to a tensor
 * routine or to GetValueForColorMapTextureOld, depending on the global ModelDrawer.ResponseType.
 * The Old routine samples edge values with SetValuesOnEdge and interpolates them over an N×M grid.
 * The Displacements, Velocities and Accelerations methods apply a rigid translation, a rotation
 * about G and a seventh generalized component to the corner points.
 */
using System;
using Microsoft.Xna.Framework;
using System.Linq;
using MatrixManager;
using UtilityLibrary;
using System.Drawing;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelLibrary;
using UtilityLibrary.Matematics;
using Objects;
using UtilityLibrary.Tipi;
using System.Security.Permissions;




namespace Objects
{
    public partial class Quad : ComputationalElement
    {
        /// <summary>
        /// Returns N*M colour-map values for one face, writing the grid size used back through N
        /// and M. The caller supplies the four top and four bottom corner points. Faces 0 and 1 use
        /// those quads directly, and faces 2 to 5 are the sides.
        /// </summary>
        public float[] GetColorMapValues(Vector3[] vectempTop, Vector3[] vectempBottom, int face, ref int N, ref int M)
        {
            Quad q = this;
            float[] values = null;
            // The only way to get a fixed grid is to pass N == M == -1. Any other pair, even N ==
            // M == 3, switches on automatic sizing and the passed N and M are overwritten.
            bool autoMesh = N != M || N != -1;
            float shellMaxSpace = 0;
            if (autoMesh)
            {
                // The target cell size for automatic meshing is the larger of InterfaceImax/2 and
                // one eighth of the element's shortest Length, so short elements never get cells
                // finer than Length.Min()/8.
                shellMaxSpace = (float)(UtilityLibrary.DefaultValues.InterfaceImax / 2);
                shellMaxSpace = Math.Max(shellMaxSpace, Convert.ToSingle(q.Length.Min() / 8.0));
            }
            else
            {
                // With a fixed grid every face is sampled at just its 2×2 corners, and the values
                // are later stored with reorder = true.
                N = M = 2;
            }
            // These are interface-list indices. In this method the top face pairs its whole-face
            // list with 5 and the bottom face with 4, and on side faces list 5 feeds the first
            // interpolated edge and list 4 the third.
            int Interface1 = 5; int Interface2 = 4;

            Vector3[] vectemp = null;
            // These defaults stay in effect only for a face number outside 0..5. In that case
            // vectemp stays null and the later vectemp[1] access throws.
            int Interface1X = 0; int Interface2X = 1; int Interface3X = 2; int Interface4X = 3;
            int Interface5X = 4;
            int tipoFace = 0;
            bool computeValues = true;
            // For side face k+2 (k = 0..3), the code sets Interface5X to k, Interface2X to the
            // next corner (k+1)%4 and Interface4X to the previous corner (k+3)%4. tipoFace
            // alternates, 0 on faces 2 and 4 and 1 on faces 3 and 5, which rotates the edge order
            // used by the interpolation.
            switch (face)
            {
                case 0:
                    vectemp = vectempTop;
                    Interface1X = 0; Interface2X = 1; Interface3X = 2; Interface4X = 3;
                    Interface5X = 5;
                    break;
                case 1:
                    vectemp = vectempBottom;
                    Interface1X = 0; Interface2X = 1; Interface3X = 2; Interface4X = 3;
                    Interface5X = 4;

                    break;
                case 2:
                    // Side quads run along top edge k→k+1 and then back along the bottom edge.
                    // Face 3, for example, is top1, top2, bottom2, bottom1.
                    vectemp = new Vector3[] { vectempTop[0], vectempTop[1], vectempBottom[1], vectempBottom[0] };
                    if (Interfaces1.Count() > 0)
                    {
                        Interface1X = Interface1; Interface2X = 1; Interface3X = Interface2; Interface4X = 3;
                        Interface5X = 0;
                        tipoFace = 0;
                    }
                    else
                    {
                        Interface1X = Interface1; Interface2X = 1; Interface3X = Interface2; Interface4X = 3;
                        Interface5X = 0;
                        tipoFace = 0;
                    }
                    break;
                case 3:
                    vectemp = new Vector3[] { vectempTop[1], vectempTop[2], vectempBottom[2], vectempBottom[1] };
                    if (Interfaces2.Count() > 0)
                    {
                        Interface1X = Interface1; Interface2X = 2; Interface3X = Interface2; Interface4X = 0;
                        Interface5X = 1;
                        tipoFace = 1;
                    }
                    else
                    {
                        Interface1X = Interface1; Interface2X = 2; Interface3X = Interface2; Interface4X = 0;
                        Interface5X = 1;
                        tipoFace = 1;
                    }
                    break;
                case 4:
                    vectemp = new Vector3[] { vectempTop[2], vectempTop[3], vectempBottom[3], vectempBottom[2] };
                    if (Interfaces3.Count() > 0)
                    {
                        Interface1X = Interface1; Interface2X = 3; Interface3X = Interface2; Interface4X = 1;
                        Interface5X = 2;
                        tipoFace = 0;
                    }
                    else
                    {
                        Interface1X = Interface1; Interface2X = 3; Interface3X = Interface2; Interface4X = 1;
                        Interface5X = 2;
                        tipoFace = 0;
                    }
                    break;
                case 5:
                    vectemp = new Vector3[] { vectempTop[3], vectempTop[0], vectempBottom[0], vectempBottom[3] };
                    if (Interfaces4.Count() > 0)
                    {
                        Interface1X = Interface1; Interface2X = 0; Interface3X = Interface2; Interface4X = 2;
                        Interface5X = 3;
                        tipoFace = 1;
                    }
                    else
                    {
                        Interface1X = Interface1; Interface2X = 0; Interface3X = Interface2; Interface4X = 2;
                        Interface5X = 3;
                        tipoFace = 1;
                    }
                    break;
            }

            if (computeValues)
            {
                if (autoMesh)
                {
                    // N follows the longer of edges 0→1 and 3→2. For edges of 3.0 and 2.5 with a
                    // cell size of 0.5, the ratio is 6 before Arrotonda. The result is never below
                    // 2, which keeps the (N-1) divisor in the sampling code nonzero.
                    N = Math.Max(2, Operations.Arrotonda((Math.Max((vectemp[1] - vectemp[0]).Length(), (vectemp[3] - vectemp[2]).Length()) / shellMaxSpace)));
                    // M follows the longer of the other two edges, 1→2 and 0→3, with the same
                    // lower bound of 2.
                    M = Math.Max(2, Operations.Arrotonda((Math.Max((vectemp[2] - vectemp[1]).Length(), (vectemp[3] - vectemp[0]).Length()) / shellMaxSpace)));
                }
                // reorder is true only for the fixed 2×2 grid. GetOrder uses this flag to decide
                // how a grid point (j, i) maps to its slot in the returned array.
                values = GetValueForColorMapTexture(N, M, vectemp, Interface1X, Interface2X, Interface3X, Interface4X, Interface5X, tipoFace, !autoMesh);
            }
            return values;
        }
        /// <summary>
        /// getTensorValue
        /// </summary>
        /// <param name="face"></param>
        /// <param name="p"></param>
        /// <param name="ResponseType"></param>
        /// <returns></returns>
        public float GetTensorValue(int face, Vector3 p, ResponseTypeEnum ResponseType)
        {
            // Evaluates one value at point p on a face for the given response type. Unlike
            // GetColorMapValues, face 0 here is the bottom quad paired with list 4 and face 1 is
            // the top quad paired with list 5. For side faces the indices end up the same: 5 as
            // Interface1X and 4 as Interface3X.
            Quad q = this;
            Collections Collections = Model.GetIstance().Collections;
            // The node list from GetNodeList is kept in vectemp only when face is outside 0..5,
            // because every case of the switch replaces it.
            var listPoint2 = q.GetNodeList(face);
            Vector3[] vectempTop = new Vector3[4];
            Vector3[] vectempBottom = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                // Each corner is shifted by half its own Thickness along its own Normal. A node at
                // z = 0 with thickness 0.2 and normal +Z gives top z = 0.1 and bottom z = -0.1.
                vectempTop[i] = Collections.Nodes.Get(q.NodeKeys[i]).GetAs<Node>().Point + 0.5f * q.Thickness[i] * q.Normal[i];
                vectempBottom[i] = Collections.Nodes.Get(q.NodeKeys[i]).GetAs<Node>().Point - 0.5f * q.Thickness[i] * q.Normal[i];
            }


            // The names are the reverse of GetColorMapValues, but the side cases assign Interface2
            // (5) to Interface1X and Interface1 (4) to Interface3X. The side-face result therefore
            // matches that method.
            int Interface1 = 4; int Interface2 = 5;

            Vector3[] vectemp = null;
            int Interface1X = 0; int Interface2X = 1; int Interface3X = 2; int Interface4X = 3;
            int Interface5X = 4;
            int tipoFace = 0;

            vectemp = listPoint2.ToArray();
            switch (face)
            {
                case 0:
                    vectemp = vectempBottom;
                    Interface1X = 0; Interface2X = 1; Interface3X = 2; Interface4X = 3;
                    Interface5X = Interface1;
                    break;
                case 1:
                    vectemp = vectempTop;
                    Interface1X = 0; Interface2X = 1; Interface3X = 2; Interface4X = 3;
                    Interface5X = Interface2;

                    break;
                case 2:
                    vectemp = new Vector3[] { vectempTop[0], vectempTop[1], vectempBottom[1], vectempBottom[0] };
                    if (Interfaces1.Count() > 0)
                    {
                        Interface1X = Interface2;
                        Interface2X = 1;
                        Interface3X = Interface1;
                        Interface4X = 3;
                        Interface5X = 0;
                        tipoFace = 0;
                    }
                    else
                    {
                        Interface1X = Interface2;
                        Interface2X = 1;
                        Interface3X = Interface1;
                        Interface4X = 3;
                        Interface5X = 0;
                        tipoFace = 0;
                    }
                    break;
                case 3:
                    vectemp = new Vector3[] { vectempTop[1], vectempTop[2], vectempBottom[2], vectempBottom[1] };
                    if (Interfaces2.Count() > 0)
                    {
                        Interface1X = Interface2;
                        Interface2X = 2;
                        Interface3X = Interface1;
                        Interface4X = 0;
                        Interface5X = 1;
                        tipoFace = 1;
                    }
                    else
                    {
                        Interface1X = Interface2;
                        Interface2X = 2;
                        Interface3X = Interface1;
                        Interface4X = 0;
                        Interface5X = 1;
                        tipoFace = 1;
                    }
                    break;
                case 4:
                    vectemp = new Vector3[] { vectempTop[2], vectempTop[3], vectempBottom[3], vectempBottom[2] };
                    if (Interfaces3.Count() > 0)
                    {
                        Interface1X = Interface2;
                        Interface2X = 3;
                        Interface3X = Interface1;
                        Interface4X = 1;
                        Interface5X = 2;
                        tipoFace = 0;
                    }
                    else
                    {
                        Interface1X = Interface2;
                        Interface2X = 3;
                        Interface3X = Interface1;
                        Interface4X = 1;
                        Interface5X = 2;
                        tipoFace = 0;
                    }
                    break;
                case 5:
                    vectemp = new Vector3[] { vectempTop[3], vectempTop[0], vectempBottom[0], vectempBottom[3] };
                    if (Interfaces4.Count() > 0)
                    {
                        Interface1X = Interface2;
                        Interface2X = 0;
                        Interface3X = Interface1;
                        Interface4X = 2;
                        Interface5X = 3;
                        tipoFace = 1;
                    }
                    else
                    {
                        Interface1X = Interface2;
                        Interface2X = 0;
                        Interface3X = Interface1;
                        Interface4X = 2;
                        Interface5X = 3;
                        tipoFace = 1;
                    }
                    break;
            }
            // The point p and the response type are passed on, so the value depends on the
            // argument and not on the global ModelDrawer.ResponseType.
            return GetValueForColorMapTextureTensor(vectemp, Interface1X, Interface2X, Interface3X, Interface4X, Interface5X, tipoFace, p, ResponseType);
        }


        /// <summary>
        /// Chooses the sampling routine from the response type currently set on ModelDrawer, not
        /// from any argument. The same face can therefore give different arrays after that global
        /// setting changes.
        /// </summary>
        private float[] GetValueForColorMapTexture(int N, int M, Vector3[] vectemp, int Interface1, int Interface2, int Interface3, int Interface4, int Interface5, int tipoFace, bool reorder)
        {
            ResponseTypeEnum rt = ModelDrawer.ResponseType;
            // The Q-type shear responses go to the tensor routine. These are Qx, Qy, Q1, Q2,
            // Qseparator and any enum value above Qx up to and including Q2. Every other response
            // goes to GetValueForColorMapTextureOld.
            if ((ResponseTypeEnum.Qx == rt
              || ResponseTypeEnum.Qy == rt
              || ResponseTypeEnum.Q1 == rt
              || ResponseTypeEnum.Q2 == rt)
              || ResponseTypeEnum.Qseparator == rt
              || (ResponseTypeEnum.Qx < rt
              && ResponseTypeEnum.Q2 >= rt)
              )
                return GetValueForColorMapTextureTensor(N, M, vectemp, Interface1, Interface2, Interface3, Interface4, Interface5, tipoFace, reorder);
            else
                return GetValueForColorMapTextureOld(N, M, vectemp, Interface1, Interface2, Interface3, Interface4, Interface5, tipoFace, reorder);
        }

        /// <summary>
        /// Samples interface values at the given points. For each interface in list IndInterface,
        /// each spring cell polygon is tested against every point, and a point inside the cell
        /// takes that cell's Trasv_1 value.
        /// </summary>
        internal void SetValuesOnEdge(int IndInterface, ref float[] values, ref Vector3[] points)
        {
            Quad q = this;
            Collections Collections = Model.GetIstance().Collections;

            // The loops never stop at the first hit. When cells overlap, the last interface and
            // cell tested win, and a point inside no cell keeps whatever value it already held.
            foreach (int indinterf in Interfaces[IndInterface])
            {
                Interface it = Collections.Interfaces.Get(indinterf).GetAs<Interface>();
                for (int nc = 0; nc < it.Ncol; nc++)
                {
                    for (int nr = 0; nr < it.Nrow; nr++)
                    {
                        int ind = it.idx(nr, nc);
                        Vector3[] coord = it.GetSpringCoordinate(ind);
                        for (int p = 0; p < points.Count(); p++)
                        {
                            if (Operations.puntoInternoAPoligono(coord, points[p]))
                            {
                                values[p] = it.Trasv_1[ind].GetValueMap();
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Builds N*M values by sampling four edge lines of the face and interpolating between
        /// them. N and M must be at least 2, since the step divides by N-1 and M-1.
        /// </summary>
        private float[] GetValueForColorMapTextureOld(int N, int M, Vector3[] vectemp, int Interface1, int Interface2, int Interface3, int Interface4, int Interface5, int tipoFace, bool reorder)
        {
            Quad q = this;
            Collections Collections = Model.GetIstance().Collections;


            float[] retVal;
            // The array starts at zero. For any response type outside the list checked below, it
            // is returned all zeros.
            retVal = new float[N * M];

            Vector3 pos = new Vector3();
            Vector2[] coordN1;
            Vector2[] coordN2;

            Vector2[] coordM1;
            Vector2[] coordM2;
            int i, j;
            coordM1 = new Vector2[M];
            coordM2 = new Vector2[M];
            coordN1 = new Vector2[N];
            coordN2 = new Vector2[N];
            //create
            for (j = 0; j < M; j++)
            {
                // The M samples run evenly along the natural x axis from -1 to 1 at y = -1, and
                // coordM2 repeats them at y = 1. For M = 3, x is -1, 0, 1.
                coordM1[j].X = j * 2.0f / (M - 1) - 1;
                coordM1[j].Y = -1;

                coordM2[j].X = coordM1[j].X;
                coordM2[j].Y = 1;
            }
            for (j = 0; j < N; j++)
            {
                // The N samples run along natural y from -1 to 1 on the x = 1 edge, and coordN2
                // repeats them on the x = -1 edge.
                coordN1[j].X = 1;
                coordN1[j].Y = j * 2.0f / (N - 1) - 1;

                coordN2[j].X = -1;
                coordN2[j].Y = coordN1[j].Y;
            }

            // These calls map the natural edge samples onto the face quad. t1 is the y = -1 edge,
            // t2 the x = 1 edge, t3 the y = 1 edge and t4 the x = -1 edge, all as 3D points used
            // for the polygon tests.
            Vector3[] t1 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.
               GetNaturalCoordinate(coordM1, vectemp);
            Vector3[] t2 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.
            GetNaturalCoordinate(coordN1, vectemp);


            Vector3[] t3 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.
               GetNaturalCoordinate(coordM2, vectemp);
            Vector3[] t4 = ModelManagement.ComputationalElementsOperations.IntrinsicOperations.
            GetNaturalCoordinate(coordN2, vectemp);


            coordN2 = null;
            coordM2 = null;
            coordN1 = null;
            coordM1 = null;
            // Edge values start at zero, so an edge point covered by no interface cell contributes
            // zero to the interpolation.
            float[] s1 = new float[M];
            float[] s2 = new float[N];
            float[] s3 = new float[M];
            float[] s4 = new float[N];


            Interface it;
            bool skipcalculations;
            ResponseTypeEnum rt = ModelDrawer.ResponseType;
            // Only these listed response types fill the grid. The Q types never reach this method
            // through GetValueForColorMapTexture.
            if (ResponseTypeEnum.Ndir1plus == rt || ResponseTypeEnum.Fs == rt ||
                              ResponseTypeEnum.Rs == rt
                 || ResponseTypeEnum.err == rt
                               || ResponseTypeEnum.thicknessratio == rt
                               || ResponseTypeEnum.Termin == rt
                              || ResponseTypeEnum.Residualn == rt
                              || ResponseTypeEnum.RequiredReinforcementDir1n == rt
                              || ResponseTypeEnum.minAs == rt
                              || ResponseTypeEnum.maxAs == rt)
            {
                ////check if the face has 90% its elements with transversal shear calculated
                skipcalculations = false;
                // The test checks whether the interfaces in the face-wide list Interface5 cover
                // most of the face. A total area of 9.3 on a face of area 10 gives a ratio of
                // 0.93, which is above 0.90, so all four edges are sampled from that list.
                if (q.Interfaces[Interface5].Count() > 0)
                {
                    float totalArea = 0;
                    foreach (int indInterface in q.Interfaces[Interface5])
                    {
                        Interface it1 = Collections.Interfaces.Get(indInterface).GetAs<Interface>();
                        totalArea += it1.Area();
                    }
                    float areaFace = Operations.Area(vectemp, true);
                    skipcalculations = (((totalArea / areaFace) > 0.90f));
                }
                if (skipcalculations)
                {
                    // Under high coverage, every edge takes its values from the face-wide
                    // interfaces instead of the per-edge lists.
                    SetValuesOnEdge(Interface5, ref s1, ref t1);
                    SetValuesOnEdge(Interface5, ref s2, ref t2);
                    SetValuesOnEdge(Interface5, ref s3, ref t3);
                    SetValuesOnEdge(Interface5, ref s4, ref t4);
                }
                else
                {
                    // Otherwise each edge line is sampled only from its own list. Edge t1 uses
                    // Interface1, t2 Interface2, t3 Interface3 and t4 Interface4, as chosen by the
                    // calling method.
                    SetValuesOnEdge(Interface1, ref s1, ref t1);
                    SetValuesOnEdge(Interface2, ref s2, ref t2);
                    SetValuesOnEdge(Interface3, ref s3, ref t3);
                    SetValuesOnEdge(Interface4, ref s4, ref t4);
                }

                // In the grid loop, i steps along natural y (N rows) and j along natural x (M
                // columns). ordine is the slot that GetOrder assigns to (j, i).
                int ordine = -1;
                for (i = 0; i < N; i++)
                {
                    for (j = 0; j < M; j++)
                    {
                        // pos is the 3D point of grid node (j, i) and uses the same spacing as the
                        // edge samples. For M = 3, column j = 1 lands on x = 0, the same x as
                        // s1[1] and s3[1].
                        pos = IntrinsicOperations.GetNaturalCoordinate(new Vector2(j * 2.0f / (M - 1) - 1, i * 2.0f / (N - 1) - 1), vectemp);
                        // For tipoFace 0, the interpolation gets the edges in the order y = -1, x
                        // = 1, y = 1, x = -1, indexed by column j or row i.
                        if (tipoFace == 0)

                        {
                            ordine = ComputationalElement.GetOrder(reorder, j, i, M);

                            retVal[ordine] = GetValueByInterpolation
                            (s1[j], s2[i], s3[j], s4[i], t1[j], t2[i], t3[j], t4[i], pos);
                        }
                        else if (tipoFace == 1)
                        {
                            ordine = ComputationalElement.GetOrder(reorder, j, i, M);

                            // For tipoFace 1, the same four edges are passed rotated by one
                            // position, starting with the x = 1 edge, so the interpolation sees
                            // them in a different role.
                            retVal[ordine] = GetValueByInterpolation
                        (s2[i], s3[j], s4[i], s1[j], t2[i], t3[j], t4[i], t1[j], pos);
                        }
                        else if (tipoFace == 2)
                        {
                            // For tipoFace 2, interpolation is skipped and each grid point takes
                            // the Trasv_1 value of any Interface1 cell that contains it. If cells
                            // overlap, the last match wins.
                            foreach (int indInterface in q.Interfaces[Interface1])
                            {
                                it =
                                        Collections.Interfaces.Get(indInterface).GetAs<Interface>();
                                for (int nc = 0; nc < it.Ncol; nc++)
                                {
                                    for (int nr = 0; nr < it.Nrow; nr++)
                                    {
                                        int ind = it.idx(nr, nc);
                                        if (Operations.puntoInternoAPoligono(it.GetSpringCoordinate(ind), pos))
                                        {
                                            ordine = ComputationalElement.GetOrder(reorder, j, i, M);
                                            retVal[ordine] = it.Trasv_1[ind].GetValueMap();
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

            }
            return retVal;
        }

        /// <summary>
        /// Adds val to a corner of the top or bottom value arrays chosen by vertex index. Index 0
        /// goes to bottom[0], 1 to bottom[1], 2 to top[1] and 3 to top[0], and any other index is
        /// ignored. Values accumulate, so the arrays must be cleared by the caller.
        /// </summary>
        private static void SetMapValueDir1QuadEdge1(int IndVert1, float val, ref float[] valueTop, ref float[] valueBottom)
        {
            if (IndVert1 == 0)
                valueBottom[0] += val;
            else if (IndVert1 == 1)
                valueBottom[1] += val;
            else if (IndVert1 == 2)
                valueTop[1] += val;
            else if (IndVert1 == 3)
                valueTop[0] += val;
        }

        /// <summary>
        /// Same accumulation pattern for bottom[3], bottom[2], top[2] and top[3], for vertex
        /// indices 0 to 3 in that order.
        /// </summary>
        private static void SetMapValueDir1QuadEdge3(int IndVert1, float val, ref float[] valueTop, ref float[] valueBottom)
        {
            if (IndVert1 == 0)
                valueBottom[3] += val;
            else if (IndVert1 == 1)
                valueBottom[2] += val;
            else if (IndVert1 == 2)
                valueTop[2] += val;
            else if (IndVert1 == 3)
                valueTop[3] += val;
        }

        /// <summary>
        /// Same pattern for bottom[2], bottom[1], top[1] and top[2], for vertex indices 0 to 3 in
        /// that order.
        /// </summary>
        private static void SetMapValueDir2QuadEdge2(int IndVert1, float val, ref float[] valueTop, ref float[] valueBottom)
        {
            if (IndVert1 == 0)
                valueBottom[2] += val;
            else if (IndVert1 == 1)
                valueBottom[1] += val;
            else if (IndVert1 == 2)
                valueTop[1] += val;
            else if (IndVert1 == 3)
                valueTop[2] += val;
        }

        /// <summary>
        /// Same pattern for bottom[3], bottom[0], top[0] and top[3], for vertex indices 0 to 3 in
        /// that order.
        /// </summary>
        private static void SetMapValueDir2QuadEdge4(int IndVert1, float val, ref float[] valueTop, ref float[] valueBottom)
        {
            if (IndVert1 == 0)
                valueBottom[3] += val;
            else if (IndVert1 == 1)
                valueBottom[0] += val;
            else if (IndVert1 == 2)
                valueTop[0] += val;
            else if (IndVert1 == 3)
                valueTop[3] += val;
        }

        /// <summary>
        /// Calcola gli spostamenti correnti
        /// </summary>
        /// <param name="ScaleFactor"></param>
        /// <param name="vectemp"></param>
        /// <param name="OnlyDispl"> default false, se true calcola solo gli spostamenti </param>
        /// <returns></returns>
        public Vector3[] DisplacementsCurrent(float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            // The newversion flag on the element decides whether the seventh component is spread
            // to all four corners through ComputeShearDisplacement or applied only to corners 2
            // and 3.
            if (newversion)
            {
                return DisplacementsCurrent_newVersion(ScaleFactor, vectemp, OnlyDispl);
            }
            else
            {
                return DisplacementsCurrentDefault(ScaleFactor, vectemp, OnlyDispl);
            }
        }

        /// <summary>
        /// Status.U holds at least seven entries here. Entries 0–2 are a translation, 3–5 a
        /// rotation vector about G, and 6 a scalar that is scaled by per-corner vectors when
        /// exactly four points are passed.
        /// </summary>
        private Vector3[] DisplacementsCurrent_newVersion(float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            Quad q = this;
            int pointCount = vectemp.Count();
            Vector3[] retVal = new Vector3[pointCount];
            Vector3 T = new Vector3(Convert.ToSingle(q.Status.U[0]),
                                    Convert.ToSingle(q.Status.U[1]),
                                    Convert.ToSingle(q.Status.U[2]));
            Vector3 AlphaX = new Vector3(Convert.ToSingle(q.Status.U[3]),
                                            Convert.ToSingle(q.Status.U[4]),
                                            Convert.ToSingle(q.Status.U[5]));
            T *= ScaleFactor;
            AlphaX *= ScaleFactor;
            // With OnlyDispl the array starts at zero, so only displacements are returned.
            // Otherwise displacements are added to the original positions, giving deformed
            // coordinates.
            if (!OnlyDispl)
                for (int i = 0; i < pointCount; i++)
                {
                    retVal[i] = vectemp[i];
                }
            for (int i = 0; i < pointCount; i++)
            {
                // For T = (1,0,0), rotation (0,0,0.1), ScaleFactor 10 and a point 2 along X from
                // G, the point moves by (10,0,0) + (0,0,1)×(2,0,0) = (10,2,0).
                Vector3 dg = vectemp[i] - q.G;
                retVal[i] += T + Vector3.Cross(AlphaX, dg);
            }


            // The seventh component is applied only to four-point input. Any other point count
            // gets just the rigid translation and rotation.
            if (pointCount == 4)
            {
                double[] teta1;
                double[] teta2;
                double[] teta3;
                double[] teta4;
                Vector3[] localVectTemp = new Vector3[4];
                // The loop bound is NodeKeys.Count() while the array holds four entries, so the
                // element must have four node keys.
                for (int i = 0; i < NodeKeys.Count(); i++)
                {
                    localVectTemp[i] = ReferenceSystem.GetVector3InLocalReferenceSystem(vectemp[i]);
                }
                Vector3 localG = ReferenceSystem.GetVector3InLocalReferenceSystem(q.G);
                // The shear displacement is computed from the corner points and G expressed in the
                // element's local system. Only the first two entries of each returned array are
                // used.
                q.ComputeShearDisplacement(localVectTemp, localG, out teta1, out teta2, out teta3, out teta4);

                double[] dx = new double[4];
                double[] dy = new double[4];
                Vector3[] thetaX = new Vector3[4];
                var e1 = q.ReferenceSystemE1;
                var e2 = q.ReferenceSystemE2;
                dx[0] = teta1[0];
                dy[0] = teta1[1];
                dx[1] = teta2[0];
                dy[1] = teta2[1];
                dx[2] = teta3[0];
                dy[2] = teta3[1];
                dx[3] = teta4[0];
                dy[3] = teta4[1];
                for (int i = 0; i < 4; i++)
                {

                    // Each corner's local (dx, dy) is turned into a global vector through
                    // ReferenceSystemE1 and ReferenceSystemE2.
                    thetaX[i] = Vector3.Multiply(e1, Convert.ToSingle(dx[i])) + Vector3.Multiply(e2, Convert.ToSingle(dy[i]));
                }
                // Each corner moves by ScaleFactor × U[6] times its own vector. With U[6] = 0,
                // only the rigid motion remains.
                retVal[0].X += ScaleFactor * (float)(q.Status.U[6] * thetaX[0].X);
                retVal[0].Y += ScaleFactor * (float)(q.Status.U[6] * thetaX[0].Y);
                retVal[0].Z += ScaleFactor * (float)(q.Status.U[6] * thetaX[0].Z);


                retVal[1].X += ScaleFactor * (float)(q.Status.U[6] * thetaX[1].X);
                retVal[1].Y += ScaleFactor * (float)(q.Status.U[6] * thetaX[1].Y);
                retVal[1].Z += ScaleFactor * (float)(q.Status.U[6] * thetaX[1].Z);


                retVal[2].X += ScaleFactor * (float)(q.Status.U[6] * thetaX[2].X);
                retVal[2].Y += ScaleFactor * (float)(q.Status.U[6] * thetaX[2].Y);
                retVal[2].Z += ScaleFactor * (float)(q.Status.U[6] * thetaX[2].Z);


                retVal[3].X += ScaleFactor * (float)(q.Status.U[6] * thetaX[3].X);
                retVal[3].Y += ScaleFactor * (float)(q.Status.U[6] * thetaX[3].Y);
                retVal[3].Z += ScaleFactor * (float)(q.Status.U[6] * thetaX[3].Z);


            }

            return retVal;




        }
        /// <summary>
        /// This gives the same rigid part as the new version. With four points, U[6] moves only
        /// corners 2 and 3, along closed-form directions built from Length[3], the Sin and Cos
        /// arrays and the e1 and e2 axes.
        /// </summary>
        public Vector3[] DisplacementsCurrentDefault(float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            Quad q = this;
            int pointCount = vectemp.Count();
            Vector3[] retVal = new Vector3[pointCount];
            Vector3 T = new Vector3(Convert.ToSingle(q.Status.U[0]),
                                    Convert.ToSingle(q.Status.U[1]),
                                    Convert.ToSingle(q.Status.U[2]));
            Vector3 AlphaX = new Vector3(Convert.ToSingle(q.Status.U[3]),
                                            Convert.ToSingle(q.Status.U[4]),
                                            Convert.ToSingle(q.Status.U[5]));
            T *= ScaleFactor;
            AlphaX *= ScaleFactor;
            if (!OnlyDispl)
                for (int i = 0; i < pointCount; i++)
                {
                    retVal[i] = vectemp[i];
                }
            for (int i = 0; i < pointCount; i++)
            {
                Vector3 dg = vectemp[i] - q.G;
                retVal[i] += T + Vector3.Cross(AlphaX, dg);
            }


            if (pointCount == 4)
            {
                // Corner 2 moves along -Length[3]·Sin[3]/Sin[2]·(Sin[1]·e1 + Cos[1]·e2), scaled by
                // U[6]. This term divides by Sin[2].
                retVal[2].X += ScaleFactor * (float)(q.Status.U[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.X + q.Cos[1] *
                             q.ReferenceSystem.e2.X)));
                retVal[2].Y += ScaleFactor * (float)(q.Status.U[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.Y + q.Cos[1] *
                             q.ReferenceSystem.e2.Y)));
                retVal[2].Z += ScaleFactor * (float)(q.Status.U[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.Z + q.Cos[1] *
                             q.ReferenceSystem.e2.Z)));

                // Corner 3 moves along Length[3]·(-Sin[0]·e1 + Cos[0]·e2), scaled by U[6]. Corners
                // 0 and 1 get no contribution from U[6].
                retVal[3].X += ScaleFactor * (float)(q.Status.U[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.X + q.Cos[0] * q.ReferenceSystem.e2.X)));
                retVal[3].Y += ScaleFactor * (float)(q.Status.U[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.Y + q.Cos[0] * q.ReferenceSystem.e2.Y)));
                retVal[3].Z += ScaleFactor * (float)(q.Status.U[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.Z + q.Cos[0] * q.ReferenceSystem.e2.Z)));
            }

            return retVal;




        }
        /// <summary>
        /// Calcola le velocità correnti
        /// </summary>
        /// <param name="ScaleFactor"></param>
        /// <param name="vectemp"></param>
        /// <param name="V"></param>
        /// <returns></returns>
        public Vector3[] VelocitiesCurrent(float ScaleFactor, Vector3[] vectemp, Vector V)
        {
            // Computes corner velocities from the element's part of the global vector V, using the
            // same seven-component layout and the same corner-2 and corner-3 terms as
            // DisplacementsCurrentDefault. The result is pure velocity and never includes
            // positions.
            Quad q = this;
            // A missing global velocity vector gives null instead of an array, so callers must
            // check for it.
            if (V == null)
                return null;

            Vector v = q.GetVelocities(V);

            Vector3[] retVal = new Vector3[4];
            Vector3 T = new Vector3(Convert.ToSingle(v[0]),
                                    Convert.ToSingle(v[1]),
                                    Convert.ToSingle(v[2]));
            Vector3 AlphaX = new Vector3(Convert.ToSingle(v[3]),
                                            Convert.ToSingle(v[4]),
                                            Convert.ToSingle(v[5]));
            T *= ScaleFactor;
            AlphaX *= ScaleFactor;
            // vectemp supplies only the lever arm from G, and exactly four points are read. A
            // shorter array throws.
            for (int i = 0; i < 4; i++)
            {
                Vector3 dg = vectemp[i] - q.G;
                retVal[i] = T + Vector3.Cross(AlphaX, dg);
            }


            // v[6] drives corners 2 and 3 through the same directions used for U[6] in
            // DisplacementsCurrentDefault, regardless of newversion.
            retVal[2].X += ScaleFactor * (float)(v[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.X + q.Cos[1] *
                         q.ReferenceSystem.e2.X)));
            retVal[2].Y += ScaleFactor * (float)(v[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.Y + q.Cos[1] *
                         q.ReferenceSystem.e2.Y)));
            retVal[2].Z += ScaleFactor * (float)(v[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.Z + q.Cos[1] *
                         q.ReferenceSystem.e2.Z)));

            retVal[3].X += ScaleFactor * (float)(v[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.X + q.Cos[0] * q.ReferenceSystem.e2.X)));
            retVal[3].Y += ScaleFactor * (float)(v[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.Y + q.Cos[0] * q.ReferenceSystem.e2.Y)));
            retVal[3].Z += ScaleFactor * (float)(v[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.Z + q.Cos[0] * q.ReferenceSystem.e2.Z)));
            return retVal;
        }

        /// <summary>
        /// Returns the accelerations of every node due to the element
        /// </summary>
        /// <param name="ScaleFactor"></param>
        /// <param name="vectemp"></param>
        /// <param name="A"></param>
        /// <returns></returns>
        public Vector3[] AccelerationsCurrent(float ScaleFactor, Vector3[] vectemp, Vector A)
        {
            // Computes corner accelerations in the same way as VelocitiesCurrent, but from the
            // element's part of the global vector A.
            Quad q = this;
            // A missing acceleration vector gives null.
            if (A == null)
                return null;

            Vector3[] retVal = new Vector3[4];

            Vector a = q.GetAccelerations(A);
            Vector3 T = new Vector3(Convert.ToSingle(a[0]),
                                    Convert.ToSingle(a[1]),
                                    Convert.ToSingle(a[2]));
            Vector3 AlphaX = new Vector3(Convert.ToSingle(a[3]),
                                            Convert.ToSingle(a[4]),
                                            Convert.ToSingle(a[5]));
            T *= ScaleFactor;
            AlphaX *= ScaleFactor;
            // Each corner gets the translational acceleration plus the rotational term crossed
            // with its offset from G. Exactly four points are read.
            for (int i = 0; i < 4; i++)
            {
                Vector3 dg = vectemp[i] - q.G;
                retVal[i] = T + Vector3.Cross(AlphaX, dg);
            }


            // a[6] adds to corners 2 and 3 with the same closed-form directions as the default
            // displacement method.
            retVal[2].X += ScaleFactor * (float)(a[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.X + q.Cos[1] *
                        q.ReferenceSystem.e2.X)));
            retVal[2].Y += ScaleFactor * (float)(a[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.Y + q.Cos[1] *
                        q.ReferenceSystem.e2.Y)));
            retVal[2].Z += ScaleFactor * (float)(a[6] * (-q.Length[3] * q.Sin[3] / q.Sin[2] * (q.Sin[1] * q.ReferenceSystem.e1.Z + q.Cos[1] *
                        q.ReferenceSystem.e2.Z)));

            retVal[3].X += ScaleFactor * (float)(a[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.X + q.Cos[0] * q.ReferenceSystem.e2.X)));
            retVal[3].Y += ScaleFactor * (float)(a[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.Y + q.Cos[0] * q.ReferenceSystem.e2.Y)));
            retVal[3].Z += ScaleFactor * (float)(a[6] * (q.Length[3] * (-q.Sin[0] * q.ReferenceSystem.e1.Z + q.Cos[0] * q.ReferenceSystem.e2.Z)));
            return retVal;
        }

        /// <summary>
        /// Single-point form that forwards to the overload taking an explicit status, passing this
        /// element's current Status.
        /// </summary>
        public Vector3 DisplacementsCurrent(float ScaleFactor, Vector3 vectemp, int IndPoint, bool OnlyDispl = false)
        {
            return DisplacementsCurrent(this.Status, ScaleFactor, vectemp, IndPoint, OnlyDispl);
        }

    }
}
