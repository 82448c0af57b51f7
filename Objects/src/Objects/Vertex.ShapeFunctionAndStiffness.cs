/*
 * Vertex maps the six local degrees of freedom listed in Aff to and from global solution vectors,
 * builds the shape functions for unit translations and for rotations about a barycentre, finds
 * which of its vertices, edges or faces a set of node keys or points belongs to, and computes
 * spring stiffnesses. Aff is read by revertToLastCommit, GetVelocities and GetAccelerations.
 * NodeKeys is used by RiconosciVertice, RiconosciLato, FindEdge and the ReferenceSystem overload
 * of GetFiberStiffness, and VInt by FindEdge and the fiber code. Both fiber-stiffness overloads
 * build an area function A(t) = c t² + d t + e along the fiber and return E divided by the
 * length-scaled integral of 1/A. The ReferenceSystem overload writes row 0 of _vInt before it
 * reads any row of _vInt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeltaZo;
using UtilityLibrary;
using Objects.ConstitutiveLaw;
using Microsoft.Xna.Framework;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using MatrixManager;
using EventLoggerAndDebug;

namespace Objects
{
    public partial class Vertex : ComputationalElement, ISerializable
    {
        /// <summary>
        /// Adds to each of the six entries of Status.U the weighted sum of the solved values
        /// LS.GetX over the global degrees of freedom in Aff[i]. Because it adds rather than
        /// assigns, calling it twice applies the same solution twice.
        /// </summary>
        public void revertToLastCommit(LinearSystem LS)
        {
            for (int i = 0; i < 6; i++)
            {
                // Aff[i] holds N pairs of a global degree-of-freedom number and a weight; the
                // numbers are 1-based, so 1 is subtracted before indexing the solver vector.
                for (int k = 0; k < Aff[i].N; k++)
                {
                    Status.U[i] += LS.GetX((Aff[i].Read_Gdl(k) - 1)) * Aff[i].Read_Alfa(k);
                }
            }
        }


        /// <summary>
        /// Builds a fresh six-component vector in which entry i is the sum of V at each global
        /// index in Aff[i], times that index's weight. For example, with Aff[0] = {(gdl 3, alfa 1),
        /// (gdl 7, alfa 0.5)}, the result is V[2] + 0.5·V[6].
        /// </summary>
        public Vector GetVelocities(Vector V)
        {
            Vector TVelocità = new Vector(6);
            int j;

            for (int i = 0; i < 6; i++)
            {

                for (int k = 0; k < Aff[i].N; k++)
                {
                    //calcolo la velocitá
                    j = Aff[i].Read_Gdl(k) - 1;
                    TVelocità[i] += (V.Get(j) * Aff[i].Read_Alfa(k));
                }
            }
            return TVelocità;

        }

        /// <summary>
        /// Uses the same weighted gather as GetVelocities, applied to an acceleration vector. An
        /// Aff[i] with N = 0 leaves entry i at zero.
        /// </summary>
        public Vector GetAccelerations(Vector A)
        {
            Vector TAccelerazioni = new Vector(6);
            int j;

            for (int i = 0; i < 6; i++)
            {

                for (int k = 0; k < Aff[i].N; k++)
                {
                    j = Aff[i].Read_Gdl(k) - 1;
                    TAccelerazioni[i] += (A.Get(j) * Aff[i].Read_Alfa(k));
                }
            }
            return TAccelerazioni;

        }

        /// <summary>
        /// Fills eight new three-component arrays with the displacement that degree of freedom i
        /// (psi_i_*) and degree of freedom j (psi_j_*) cause at four points. Indices 0, 1 and 2
        /// give a unit displacement along X, Y or Z. Indices 3, 4 and 5 give the cross product of a
        /// unit rotation about X, Y or Z with the vector from bari to the node. Any other index
        /// leaves its arrays all zero. nodo must have at least three entries.
        /// </summary>
        public void ShapeFunction(int i, int j, Vertex v, Vector3[] nodo, Vector3 bari, out double[] psi_i_1, out double[] psi_i_2, out double[] psi_i_3, out double[] psi_i_4, out double[] psi_j_1, out double[] psi_j_2, out double[] psi_j_3, out double[] psi_j_4)
        {
            psi_i_1 = new Double[3];
            psi_i_2 = new Double[3];
            psi_i_3 = new Double[3];
            psi_i_4 = new Double[3];
            psi_j_1 = new Double[3];
            psi_j_2 = new Double[3];
            psi_j_3 = new Double[3];
            psi_j_4 = new Double[3];

            // Case 3 traced: for a unit rotation about X and r = nodo[0] − bari = (rx, ry, rz),
            // the displacement is (0, −rz, ry). With bari = (0,0,0) and nodo[0] = (0,2,1), psi_j_1
            // = (0, −1, 2).
            switch (j)
            {
                case 0:
                    psi_j_1[0] = 1;
                    psi_j_2[0] = 1;
                    psi_j_3[0] = 1;
                    psi_j_4[0] = 1;
                    break;

                case 1:
                    psi_j_1[1] = 1;
                    psi_j_2[1] = 1;
                    psi_j_3[1] = 1;
                    psi_j_4[1] = 1;
                    break;

                case 2:
                    psi_j_1[2] = 1;
                    psi_j_2[2] = 1;
                    psi_j_3[2] = 1;
                    psi_j_4[2] = 1;
                    break;

                case 3:
                    psi_j_1[1] = bari.Z - nodo[0].Z;
                    psi_j_1[2] = nodo[0].Y - bari.Y;
                    psi_j_2[1] = bari.Z - nodo[1].Z;
                    psi_j_2[2] = nodo[1].Y - bari.Y;
                    psi_j_3[1] = bari.Z - nodo[2].Z;
                    psi_j_3[2] = nodo[2].Y - bari.Y;
                    // The fourth point is built from nodo[2], the same node as the third, so
                    // psi_j_4 equals psi_j_3. The same holds for the i arrays below.
                    psi_j_4[1] = bari.Z - nodo[2].Z;
                    psi_j_4[2] = nodo[2].Y - bari.Y;
                    break;

                case 4:
                    psi_j_1[0] = nodo[0].Z - bari.Z;
                    psi_j_1[2] = bari.X - nodo[0].X;
                    psi_j_2[0] = nodo[1].Z - bari.Z;
                    psi_j_2[2] = bari.X - nodo[1].X;
                    psi_j_3[0] = nodo[2].Z - bari.Z;
                    psi_j_3[2] = bari.X - nodo[2].X;
                    psi_j_4[0] = nodo[2].Z - bari.Z;
                    psi_j_4[2] = bari.X - nodo[2].X;
                    break;

                case 5:
                    psi_j_1[0] = bari.Y - nodo[0].Y;
                    psi_j_1[1] = nodo[0].X - bari.X;
                    psi_j_2[0] = bari.Y - nodo[1].Y;
                    psi_j_2[1] = nodo[1].X - bari.X;
                    psi_j_3[0] = bari.Y - nodo[2].Y;
                    psi_j_3[1] = nodo[2].X - bari.X;
                    psi_j_4[0] = bari.Y - nodo[2].Y;
                    psi_j_4[1] = nodo[2].X - bari.X;
                    break;
            }


            // This switch repeats the j switch for index i, so equal i and j give identical
            // arrays.
            switch (i)
            {
                case 0:
                    psi_i_1[0] = 1;
                    psi_i_2[0] = 1;
                    psi_i_3[0] = 1;
                    psi_i_4[0] = 1;
                    break;

                case 1:
                    psi_i_1[1] = 1;
                    psi_i_2[1] = 1;
                    psi_i_3[1] = 1;
                    psi_i_4[1] = 1;
                    break;

                case 2:
                    psi_i_1[2] = 1;
                    psi_i_2[2] = 1;
                    psi_i_3[2] = 1;
                    psi_i_4[2] = 1;
                    break;

                case 3:
                    psi_i_1[1] = bari.Z - nodo[0].Z;
                    psi_i_1[2] = nodo[0].Y - bari.Y;
                    psi_i_2[1] = bari.Z - nodo[1].Z;
                    psi_i_2[2] = nodo[1].Y - bari.Y;
                    psi_i_3[1] = bari.Z - nodo[2].Z;
                    psi_i_3[2] = nodo[2].Y - bari.Y;
                    psi_i_4[1] = bari.Z - nodo[2].Z;
                    psi_i_4[2] = nodo[2].Y - bari.Y;
                    break;

                case 4:
                    psi_i_1[0] = nodo[0].Z - bari.Z;
                    psi_i_1[2] = bari.X - nodo[0].X;
                    psi_i_2[0] = nodo[1].Z - bari.Z;
                    psi_i_2[2] = bari.X - nodo[1].X;
                    psi_i_3[0] = nodo[2].Z - bari.Z;
                    psi_i_3[2] = bari.X - nodo[2].X;
                    psi_i_4[0] = nodo[2].Z - bari.Z;
                    psi_i_4[2] = bari.X - nodo[2].X;
                    break;

                case 5:
                    psi_i_1[0] = bari.Y - nodo[0].Y;
                    psi_i_1[1] = nodo[0].X - bari.X;
                    psi_i_2[0] = bari.Y - nodo[1].Y;
                    psi_i_2[1] = nodo[1].X - bari.X;
                    psi_i_3[0] = bari.Y - nodo[2].Y;
                    psi_i_3[1] = nodo[2].X - bari.X;
                    psi_i_4[0] = bari.Y - nodo[2].Y;
                    psi_i_4[1] = nodo[2].X - bari.X;
                    break;
            }
        }

        /// <summary>
        /// Takes the area of eI's 2D interface polygon and returns a sliding stiffness. For Common,
        /// Additional or Intermediate collocations the stiffness is half of area times E. Any other
        /// collocation is delegated to the out-of-plane routine when eI is an Interface, and gives
        /// 0 otherwise.
        /// </summary>
        internal double GetSlidingStiffness(ComputationalElement eI, ConstitutiveLawBase Law, Spring spring, TypeModelTorsionEnum typemodel, int indFace)
        {
            double k = 0;

            double a = UtilityLibrary.Matematics.Operations.Area(eI.GetVInt2D(), true);
            // The spring records the polygon area in every branch, including the one that returns
            // 0.
            spring.Area = a;

            if (Law.Collocation == ConstitutiveLawCollocation.Common || Law.Collocation == ConstitutiveLawCollocation.Additional || Law.Collocation == ConstitutiveLawCollocation.Intermediate)
            {
                // Example: a = 0.04 and E = 1000 give k = 0.04 · 1000 / 2 = 20.
                k = a * Law.E / 2;
            }
            else if (eI is Interface)
            {
                k = GetOutOfPlaneSlidingStiffness((Interface)eI, Law.E, indFace);
            }
            else
            {
                k = 0;
            }

            return k;
        }

        public void GetFiberStiffness(Interface I, Vector3[] punti_fibra, ConstitutiveLawBase law,
          out double k, out double area, out double length, int indFace)
        {
            k = GetFiberStiffness(ref I, punti_fibra, law.E, out area, out length, indFace);
        }

        /// <summary>
        /// Returns the 1-based position (1, 2 or 3) of nKey among the first three NodeKeys, or 0
        /// when it is absent. For duplicate keys, the first match wins.
        /// </summary>
        public int RiconosciVertice(int nKey)
        {
            //this riconosce che vertice e' nKey 
            //restituisce 0 se vertice non trovato in this
            //numerazioni assolute dei vertici riconosciute
            for (int i = 0; i < 3; i++)
            {
                if (nKey == this.NodeKeys[i]) return i + 1; //valori restituiti = 1, 2, 3
            }
            return 0;
        }

        /// <summary>
        /// Numbers a side by the larger of its two vertex positions, except that the pair 1–3,
        /// whose positions differ by 2, is side 3. Order does not matter: (1,2) gives 2, (3,2)
        /// gives 3, (3,1) gives 3.
        /// </summary>
        public int RiconosciLato(int nKey1, int nKey2)
        {
            //this riconosce che lato e' composto da nKey1->nKey2, vertici di this
            //numerazioni assolute dei vertici riconosciute
            int v1 = RiconosciVertice(nKey1);
            int v2 = RiconosciVertice(nKey2);

            // With one key not found (position 0), the pairing 0 and 1 gives 1, while 0 and 2 or 0
            // and 3 give 3. Two unknown keys give 0.
            if (Math.Abs(v1 - v2) > 1.5) return 3;

            if (v1 > v2)
            {
                return v1;
            }
            else
            {
                return v2;
            }
        }

        /// <summary>
        /// Edge selects which of the Interfaces collections receives the key, so it must be a valid
        /// index into Interfaces.
        /// </summary>
        public override void AssignInterfaceAfference(int InterfaceKey, int Edge)
        {
            Interfaces[Edge].Add(InterfaceKey);
        }


        /// <summary>
        /// Returns an index for the side or face matched by the given node keys or points, or −1.
        /// Side i (0, 1 or 2) matches when NKeys[0] and NKeys[1] are its two endpoint keys, or when
        /// all three NodeList points lie in the plane through VInt[i,0..2]. The first matching i
        /// wins.
        /// </summary>
        public override int FindEdge(int[] NKeys, List<Vector3> NodeList)
        {
            int NormalIndex = -1;

            // With fewer than three points, no test runs and −1 is returned without logging.
            if (NodeList.Count >= 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Side i joins NodeKeys[i] and NodeKeys[(i+1) mod 3]: i = 2 pairs NodeKeys[2]
                    // with NodeKeys[0]. Either key order matches.
                    if ((NKeys[0] == NodeKeys[i] && NKeys[1] == (NodeKeys[i < 2 ? i + 1 : 0])) || (NKeys[1] == NodeKeys[i] && NKeys[0] == (NodeKeys[i < 2 ? i + 1 : 0])))
                    {
                        NormalIndex = i;
                        break;
                    }
                    else if (Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[0]) && Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[1]) && Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], NodeList[2]))
                    {
                        NormalIndex = i;
                        break;
                    }
                }

                // When no side matched, the plane through VInt[0,0], VInt[0,1] and VInt[2,0] is
                // tried and returns 4. Index 3 is never returned.
                if (NormalIndex == -1)
                {
                    Vector3 P3 = VInt[2, 0];
                    // A NaN W from GetPlane means these three points do not define a plane, so
                    // VInt[2,1] is used as the third point instead.
                    if (float.IsNaN(Operations.GetPlane(VInt[0, 0], VInt[0, 1], P3).W)) P3 = VInt[2, 1];

                    if (Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], P3, NodeList[0]) && Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], P3, NodeList[1]) && Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], P3, NodeList[2]))
                    {
                        NormalIndex = 4;
                    }
                }
                // The last test uses the plane through VInt[0,2], VInt[0,3] and VInt[2,2], or
                // VInt[2,3] as fallback, and returns 5.
                if (NormalIndex == -1)
                {
                    Vector3 P3 = VInt[2, 2];
                    if (float.IsNaN(Operations.GetPlane(VInt[0, 2], VInt[0, 3], P3).W)) P3 = VInt[2, 3];

                    if (Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], P3, NodeList[0]) && Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], P3, NodeList[1]) && Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], P3, NodeList[2]))
                    {
                        NormalIndex = 5;
                    }
                }
                // Reaching here logs an error and still returns −1, so callers must handle −1.
                if (NormalIndex == -1) Logger.Log("Error100 in Vertex>FindEdge(): face index not found", DebugLevel.Error);
            }
            return NormalIndex;
        }


        /// <summary>
        /// Computes the axial stiffness of spring (idxSpring, idxRow) in a 1-based grid of nSpring
        /// by nRow. The spring runs between matching grid cells on the quads in _vInt rows
        /// vertice_alpha−1 and vertice2−1. Its area varies along its length, so the code integrates
        /// 1/A and returns |E / ∫ds/A| scaled by the cosine between the fiber axis and
        /// ReferenceSystem.e3. The start cross-section area is returned in Area and the fiber
        /// length in lp.
        /// </summary>
        public double GetFiberStiffness(ReferenceSystem ReferenceSystem, int n1Key, int n2Key,
          Vector3 n1, Vector3 n2, int idxSpring, int idxRow, int nSpring, int nRow, double E, ref double Area, ref double lp)
        {
            int i, j, vertice1, vertice2, vertice3;
            double[] zeta = new double[4];
            double[] eta = new double[4];
            double a, b, c, d, e, na12, na1, na2, na3, na4, nb1, nb2, nb3, nc1, nc2, nc3, numen1, numen2, numen3, numea1, numea2, numea3, x3_ints, Ac;
            int vertice_alpha, vertice_beta;
            double[,] p = new double[4, 3];
            double[,] va = new double[4, 3];
            double[,] pc = new double[4, 3];
            double[,] pd = new double[4, 3];
            double[,] pac = new double[4, 3];
            double[,] pbd = new double[4, 3];

            // Both keys must be NodeKeys of this vertex. An unknown n1Key makes the method return
            // 0 below.
            vertice1 = this.RiconosciVertice(n1Key);
            vertice3 = this.RiconosciVertice(n2Key);
            vertice2 = 0;
            vertice_alpha = 0;
            vertice_beta = 0;

            // Maps the ordered pair of vertices to the opposite vertex vertice2 and to the two
            // side faces alpha and beta. When vertice1 is 0, all three stay 0 and the method
            // returns 0 before any indexing.
            switch (vertice1)
            {
                case 1:
                    if (vertice3 == 2)
                    {
                        vertice_alpha = 1;
                        vertice2 = 3;
                        vertice_beta = 2;
                    }
                    else
                    {
                        vertice_alpha = 3;
                        vertice2 = 2;
                        vertice_beta = 1;
                    }
                    break;

                case 2:
                    if (vertice3 == 1)
                    {
                        vertice_alpha = 1;
                        vertice2 = 3;
                        vertice_beta = 2;
                    }
                    else
                    {
                        vertice_alpha = 2;
                        vertice2 = 1;
                        vertice_beta = 3;
                    }
                    break;

                case 3:
                    if (vertice3 == 2)
                    {
                        vertice_alpha = 2;
                        vertice2 = 1;
                        vertice_beta = 3;
                    }
                    else
                    {
                        vertice_alpha = 3;
                        vertice2 = 2;
                        vertice_beta = 1;
                    }
                    break;
            }

            if (vertice1 == 0) return 0;

            Vector3 pg1, pg2, pg3, pG;
            // Each of pg1, pg2 and pg3 takes n1 when the key at that vertex position equals n1Key,
            // and n2 otherwise, so all three are n1 or n2.
            if (NodeKeys[vertice2 - 1] == n1Key)
            {
                pg1 = n1;
            }
            else
            {
                pg1 = n2;
            }
            if (NodeKeys[vertice_alpha - 1] == n1Key)
            {
                pg2 = n1;
            }
            else
            {
                pg2 = n2;
            }
            if (NodeKeys[vertice_beta - 1] == n1Key)
            {
                pg3 = n1;
            }
            else
            {
                pg3 = n2;
            }

            // pG is the midpoint of pg1 and pg2, and P the midpoint of pg1 and pg3. These give the
            // two in-plane corners of the new quad.
            pG = new Vector3((pg1.X + pg2.X) / 2, (pg1.Y + pg2.Y) / 2, (pg1.Z + pg2.Z) / 2);
            Vector3 P = new Vector3((pg1.X + pg3.X) / 2, (pg1.Y + pg3.Y) / 2, (pg1.Z + pg3.Z) / 2);

            // Writes the four corners of _vInt row 0. Each is a midpoint moved back along an
            // interface normal _nInt by a quarter of the sum of two adjacent thicknesses. Example:
            // thicknesses 0.2 and 0.3 give an offset of 0.125. When vertice_alpha or vertice2 is
            // 1, the reads below use these new corners.
            Vector3 vNew = new Vector3((float)(pG.X - (_thickness[vertice2 - 1] + _thickness[vertice_alpha - 1]) / 4 * _nInt[vertice2 - 1].X),
                                        (float)(pG.Y - (_thickness[vertice2 - 1] + _thickness[vertice_alpha - 1]) / 4 * _nInt[vertice2 - 1].Y),
                                        (float)(pG.Z - (_thickness[vertice2 - 1] + _thickness[vertice_alpha - 1]) / 4 * _nInt[vertice2 - 1].Z));
            _vInt[0, 0] = vNew;
            vNew = new Vector3((float)(P.X - (_thickness[vertice2 - 1] + _thickness[vertice_beta - 1]) / 4 * _nInt[vertice_beta - 1].X),
                                (float)(P.Y - (_thickness[vertice2 - 1] + _thickness[vertice_beta - 1]) / 4 * _nInt[vertice_beta - 1].Y),
                                (float)(P.Z - (_thickness[vertice2 - 1] + _thickness[vertice_beta - 1]) / 4 * _nInt[vertice_beta - 1].Z));
            _vInt[0, 1] = vNew;
            vNew = new Vector3((float)(P.X - (_thickness[vertice2 - 1] + _thickness[vertice_alpha - 1]) / 4 * _nInt[vertice2 - 1].X),
                                (float)(P.Y - (_thickness[vertice2 - 1] + _thickness[vertice_alpha - 1]) / 4 * _nInt[vertice2 - 1].Y),
                                (float)(P.Z - (_thickness[vertice2 - 1] + _thickness[vertice_alpha - 1]) / 4 * _nInt[vertice2 - 1].Z));
            _vInt[0, 2] = vNew;
            vNew = new Vector3((float)(pG.X - (_thickness[vertice2 - 1] + _thickness[vertice_beta - 1]) / 4 * _nInt[vertice_beta - 1].X),
                                (float)(pG.Y - (_thickness[vertice2 - 1] + _thickness[vertice_beta - 1]) / 4 * _nInt[vertice_beta - 1].Y),
                                (float)(pG.Z - (_thickness[vertice2 - 1] + _thickness[vertice_beta - 1]) / 4 * _nInt[vertice_beta - 1].Z));
            _vInt[0, 3] = vNew;

            // Corner coordinates of cell (i, j) in the [−1,1]² parent square. Example: nSpring = 4
            // and i = 2 give zeta from −0.5 to 0; nRow = 2 and j = 1 give eta from −1 to 0.
            j = idxRow;
            i = idxSpring;
            zeta[0] = ((i - 1) * 2.0) / nSpring - 1.0;
            eta[0] = ((j - 1) * 2.0) / nRow - 1.0;
            zeta[1] = (i * 2.0) / nSpring - 1.0;
            eta[1] = ((j - 1) * 2.0) / nRow - 1.0;
            zeta[2] = (i * 2.0) / nSpring - 1.0;
            eta[2] = (j * 2.0) / nRow - 1.0;
            zeta[3] = ((i - 1) * 2.0) / nSpring - 1.0;
            eta[3] = (j * 2.0) / nRow - 1.0;

            // a and b are the cell centre. With nSpring = 4 and i = 2, a = −1 + 0.5 + 0.25 =
            // −0.25.
            a = -1.0 + 2.0 / nSpring * (i - 1.0) + 1.0 / nSpring;
            b = -1.0 + 2.0 / nRow * (j - 1.0) + 1.0 / nRow;

            // Maps the four cell corners bilinearly onto the quad in _vInt row vertice_alpha−1,
            // giving the fiber's start patch p.
            for (int k3 = 0; k3 < 4; k3++)
            {
                p[k3, 0] = _vInt[vertice_alpha - 1, 0].X * (1.0 - zeta[k3]) * (1.0 - eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 1].X * (1.0 + zeta[k3]) * (1.0 - eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 2].X * (1.0 + zeta[k3]) * (1.0 + eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 3].X * (1.0 - zeta[k3]) * (1.0 + eta[k3]) / 4.0;
                p[k3, 1] = _vInt[vertice_alpha - 1, 0].Y * (1.0 - zeta[k3]) * (1.0 - eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 1].Y * (1.0 + zeta[k3]) * (1.0 - eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 2].Y * (1.0 + zeta[k3]) * (1.0 + eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 3].Y * (1.0 - zeta[k3]) * (1.0 + eta[k3]) / 4.0;
                p[k3, 2] = _vInt[vertice_alpha - 1, 0].Z * (1.0 - zeta[k3]) * (1.0 - eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 1].Z * (1.0 + zeta[k3]) * (1.0 - eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 2].Z * (1.0 + zeta[k3]) * (1.0 + eta[k3]) / 4.0
                         + _vInt[vertice_alpha - 1, 3].Z * (1.0 - zeta[k3]) * (1.0 + eta[k3]) / 4.0;
            }

            // numen is the cell centre on the start quad, and the fiber's start point.
            numen1 = _vInt[vertice_alpha - 1, 0].X * (1.0 - a) * (1.0 - b) / 4.0
                   + _vInt[vertice_alpha - 1, 1].X * (1.0 + a) * (1.0 - b) / 4.0
                   + _vInt[vertice_alpha - 1, 2].X * (1.0 + a) * (1.0 + b) / 4.0
                   + _vInt[vertice_alpha - 1, 3].X * (1.0 - a) * (1.0 + b) / 4.0;
            numen2 = _vInt[vertice_alpha - 1, 0].Y * (1.0 - a) * (1.0 - b) / 4.0
                   + _vInt[vertice_alpha - 1, 1].Y * (1.0 + a) * (1.0 - b) / 4.0
                   + _vInt[vertice_alpha - 1, 2].Y * (1.0 + a) * (1.0 + b) / 4.0
                   + _vInt[vertice_alpha - 1, 3].Y * (1.0 - a) * (1.0 + b) / 4.0;
            numen3 = _vInt[vertice_alpha - 1, 0].Z * (1.0 - a) * (1.0 - b) / 4.0
                   + _vInt[vertice_alpha - 1, 1].Z * (1.0 + a) * (1.0 - b) / 4.0
                   + _vInt[vertice_alpha - 1, 2].Z * (1.0 + a) * (1.0 + b) / 4.0
                   + _vInt[vertice_alpha - 1, 3].Z * (1.0 - a) * (1.0 + b) / 4.0;

            // The same cell is mapped onto the quad in row vertice2−1, giving the end patch va
            // and, below, the end point numea.
            for (int k3 = 0; k3 < 4; k3++)
            {
                va[k3, 0] = _vInt[vertice2 - 1, 0].X * (1.0 - zeta[k3]) * (1.0 - eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 1].X * (1.0 + zeta[k3]) * (1.0 - eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 2].X * (1.0 + zeta[k3]) * (1.0 + eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 3].X * (1.0 - zeta[k3]) * (1.0 + eta[k3]) / 4.0;
                va[k3, 1] = _vInt[vertice2 - 1, 0].Y * (1.0 - zeta[k3]) * (1.0 - eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 1].Y * (1.0 + zeta[k3]) * (1.0 - eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 2].Y * (1.0 + zeta[k3]) * (1.0 + eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 3].Y * (1.0 - zeta[k3]) * (1.0 + eta[k3]) / 4.0;
                va[k3, 2] = _vInt[vertice2 - 1, 0].Z * (1.0 - zeta[k3]) * (1.0 - eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 1].Z * (1.0 + zeta[k3]) * (1.0 - eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 2].Z * (1.0 + zeta[k3]) * (1.0 + eta[k3]) / 4.0
                          + _vInt[vertice2 - 1, 3].Z * (1.0 - zeta[k3]) * (1.0 + eta[k3]) / 4.0;
            }

            numea1 = _vInt[vertice2 - 1, 0].X * (1.0 - a) * (1.0 - b) / 4.0
                   + _vInt[vertice2 - 1, 1].X * (1.0 + a) * (1.0 - b) / 4.0
                   + _vInt[vertice2 - 1, 2].X * (1.0 + a) * (1.0 + b) / 4.0
                   + _vInt[vertice2 - 1, 3].X * (1.0 - a) * (1.0 + b) / 4.0;
            numea2 = _vInt[vertice2 - 1, 0].Y * (1.0 - a) * (1.0 - b) / 4.0
                   + _vInt[vertice2 - 1, 1].Y * (1.0 + a) * (1.0 - b) / 4.0
                   + _vInt[vertice2 - 1, 2].Y * (1.0 + a) * (1.0 + b) / 4.0
                   + _vInt[vertice2 - 1, 3].Y * (1.0 - a) * (1.0 + b) / 4.0;
            numea3 = _vInt[vertice2 - 1, 0].Z * (1.0 - a) * (1.0 - b) / 4.0
                   + _vInt[vertice2 - 1, 1].Z * (1.0 + a) * (1.0 - b) / 4.0
                   + _vInt[vertice2 - 1, 2].Z * (1.0 + a) * (1.0 + b) / 4.0
                   + _vInt[vertice2 - 1, 3].Z * (1.0 - a) * (1.0 + b) / 4.0;

            // lp is the distance between the two cell centres, and na is the unit vector from
            // start to end.
            lp = Math.Pow(Math.Pow(numen1 - numea1, 2.0) + Math.Pow(numen2 - numea2, 2.0) + Math.Pow(numen3 - numea3, 2.0), 0.5);
            na1 = (numea1 - numen1) / lp;
            na2 = (numea2 - numen2) / lp;
            na3 = (numea3 - numen3) / lp;

            // nb is the unit vector from the fiber start toward the first corner, with its axial
            // part removed. nc = nb x na completes a right-handed local frame, so the local
            // coordinates are (nc, nb, na). na4 is the length of the projected vector, so nb is
            // unit length.
            na12 = (p[0, 0] - numen1) * na1 + (p[0, 1] - numen2) * na2 + (p[0, 2] - numen3) * na3;
            na4 = Math.Pow(Math.Pow(p[0, 0] - numen1 - na12 * na1, 2.0) + Math.Pow(p[0, 1] - numen2 - na12 * na2, 2.0) + Math.Pow(p[0, 2] - numen3 - na12 * na3, 2.0), 0.5);
            nb1 = (p[0, 0] - numen1 - na12 * na1) / na4;
            nb2 = (p[0, 1] - numen2 - na12 * na2) / na4;
            nb3 = (p[0, 2] - numen3 - na12 * na3) / na4;
            nc1 = nb2 * na3 - nb3 * na2;
            nc2 = nb3 * na1 - nb1 * na3;
            nc3 = nb1 * na2 - nb2 * na1;

            // Rewrites both patches in the local frame (nc, nb, na) with its origin at numen, so
            // component 2 is the distance along the fiber axis.
            for (int k3 = 0; k3 < 4; k3++)
            {
                pc[k3, 0] = nc1 * (p[k3, 0] - numen1) + nc2 * (p[k3, 1] - numen2) + nc3 * (p[k3, 2] - numen3);
                pc[k3, 1] = nb1 * (p[k3, 0] - numen1) + nb2 * (p[k3, 1] - numen2) + nb3 * (p[k3, 2] - numen3);
                pc[k3, 2] = na1 * (p[k3, 0] - numen1) + na2 * (p[k3, 1] - numen2) + na3 * (p[k3, 2] - numen3);
                pd[k3, 0] = nc1 * (va[k3, 0] - numen1) + nc2 * (va[k3, 1] - numen2) + nc3 * (va[k3, 2] - numen3);
                pd[k3, 1] = nb1 * (va[k3, 0] - numen1) + nb2 * (va[k3, 1] - numen2) + nb3 * (va[k3, 2] - numen3);
                pd[k3, 2] = na1 * (va[k3, 0] - numen1) + na2 * (va[k3, 1] - numen2) + na3 * (va[k3, 2] - numen3);

                // For each corner, the straight line from its start position to its end position
                // reaches axial coordinate 0 at fraction c and axial coordinate lp at fraction d.
                // Example: axial values 0.1 and 0.9 with lp = 1 give c = −0.125 and d = 1.125.
                c = pc[k3, 2] / (pc[k3, 2] - pd[k3, 2]);
                d = (lp - pc[k3, 2]) / (pd[k3, 2] - pc[k3, 2]);

                // pac holds the corners projected onto the plane through the start point,
                // perpendicular to the fiber, and pbd those on the plane through the end point.
                pac[k3, 0] = pc[k3, 0] + (pd[k3, 0] - pc[k3, 0]) * c;
                pac[k3, 1] = pc[k3, 1] + (pd[k3, 1] - pc[k3, 1]) * c;
                pac[k3, 2] = pc[k3, 2] + (pd[k3, 2] - pc[k3, 2]) * c;

                pbd[k3, 0] = pc[k3, 0] + (pd[k3, 0] - pc[k3, 0]) * d;
                pbd[k3, 1] = pc[k3, 1] + (pd[k3, 1] - pc[k3, 1]) * d;
                pbd[k3, 2] = pc[k3, 2] + (pd[k3, 2] - pc[k3, 2]) * d;
            }

            // c, d and e are reused as the t², t and constant coefficients of the signed area of
            // the section whose corners are pac + t·(pbd − pac), for t from 0 at the start to 1 at
            // the end.
            c = 0.5 * (-(pac[1, 0] - pac[3, 0] - pbd[1, 0] + pbd[3, 0]) * (pac[0, 1] - pac[2, 1] - pbd[0, 1] + pbd[2, 1])
               + (pac[0, 0] - pac[2, 0] - pbd[0, 0] + pbd[2, 0]) * (pac[1, 1] - pac[3, 1] - pbd[1, 1] + pbd[3, 1]));
            d = 0.5 * (-2.0 * pac[0, 0] * pac[1, 1] + 2.0 * pac[2, 0] * pac[1, 1] + pbd[0, 0] * pac[1, 1] - pbd[2, 0] * pac[1, 1]
                    - (pbd[1, 0] - pbd[3, 0]) * (pac[0, 1] - pac[2, 1]) + 2.0 * pac[0, 0] * pac[3, 1] - 2.0 * pac[2, 0] * pac[3, 1]
                    - pbd[0, 0] * pac[3, 1] + pbd[2, 0] * pac[3, 1] + pac[0, 0] * pbd[1, 1] - pac[2, 0] * pbd[1, 1]
                    + pac[3, 0] * (-2.0 * pac[0, 1] + 2.0 * pac[2, 1] + pbd[0, 1] - pbd[2, 1])
                    - pac[1, 0] * (-2.0 * pac[0, 1] + 2.0 * pac[2, 1] + pbd[0, 1] - pbd[2, 1])
                    - pac[0, 0] * pbd[3, 1] + pac[2, 0] * pbd[3, 1]);
            // e is the shoelace area of the start section pac, the value of the quadratic at t =
            // 0.
            e = 0.5 * (-(pac[1, 0] - pac[3, 0]) * (pac[0, 1] - pac[2, 1]) + (pac[0, 0] - pac[2, 0]) * (pac[1, 1] - pac[3, 1]));

            // When the signed area is negative, its sign and all three coefficients are flipped
            // together, so A(t) stays consistent with a positive Area.
            Area = Operations.Area(pac[0, 0], pac[0, 1], pac[1, 0], pac[1, 1], pac[2, 0], pac[2, 1], pac[3, 0], pac[3, 1], false);
            if (Area < 0)
            {
                Area = Area * -1;
                c = -c;
                d = -d;
                e = -e;
            }
            // Ac is the closed form of the integral of 1/(c t² + d t + e) from 0 to x3_ints = 1.
            // The branch depends on whether c is negligible and on the sign of the discriminant d²
            // − 4ce.
            x3_ints = 1.0;
            // With c at most 1e−5 (negative c included), the integrand is treated as 1/(d t + e).
            // This gives a logarithm, or a constant 1/e when d is also negligible.
            if (c <= 0.00001)
            {
                if (Math.Abs(d) <= 0.00001)
                {
                    // Example of a prism: c = d = 0 and e = 0.01 give Ac = 100. With lp = 0.5 and
                    // E = 3000, the stiffness before the cosine factor is 3000 / 50 = 60.
                    Ac = x3_ints / e;
                }
                else
                {
                    Ac = (Math.Log(Math.Abs(x3_ints + e / d)) - Math.Log(Math.Abs(e / d))) / d;
                }
            }
            else if (Math.Pow(d, 2.0) - 4 * c * e > 0)
            {
                // A positive discriminant means the quadratic has two real roots, so the
                // partial-fraction logarithm is used.
                Ac = (Math.Log(Math.Abs((x3_ints - (-d + Math.Pow(Math.Pow(d, 2.0) - 4 * c * e, 0.5)) / (2 * c)) / (x3_ints - (-d - Math.Pow(Math.Pow(d, 2.0) - 4 * c * e, 0.5)) / (2 * c)))) - Math.Log(Math.Abs(-(-d + Math.Pow(Math.Pow(d, 2.0) - 4 * c * e, 0.5)) / (2 * c) / (-(-d - Math.Pow(Math.Pow(d, 2.0) - 4 * c * e, 0.5)) / (2 * c))))) / Math.Pow(Math.Pow(d, 2.0) - 4 * c * e, 0.5);
            }
            else if (Math.Pow(d, 2.0) - 4 * c * e < 0)
            {
                // A negative discriminant means there are no real roots, so the arctangent form is
                // used.
                Ac = 2.0 * (Math.Atan((2 * c * x3_ints + d) / Math.Pow(-(Math.Pow(d, 2.0) - 4 * c * e), 0.5)) - Math.Atan(d / Math.Pow(-(Math.Pow(d, 2.0) - 4 * c * e), 0.5))) / Math.Pow(-(Math.Pow(d, 2.0) - 4 * c * e), 0.5);
            }
            else
            {
                // A zero discriminant means there is a double root at −d/(2c), so the rational
                // form is used.
                Ac = -(1.0 / (x3_ints + d / (2 * c)) - 2 * c / d) / c;
            }
            // Scaling by lp turns the integral over the unit parameter into one over the fiber
            // length, giving ∫ds/A(s).
            Ac = lp * Ac;

            // The cosine between the fiber axis and ReferenceSystem.e3 reduces the stiffness for a
            // skewed fiber, and the absolute value keeps the result non-negative.
            return Math.Abs(E / Ac * (na1 * ReferenceSystem.e3.X + na2 * ReferenceSystem.e3.Y + na3 * ReferenceSystem.e3.Z));
        }

        //Function to calculate the Stiffness of the fiber on the external sides of the ElementFather
        //based on the fiber area that passes through each of the 4 indicated points
        //of the sides (and on the new fiber lenght)  

        /// <summary>
        /// Function to calculate the Stiffness of the fiber on the external sides of the ElementFather
        /// based on the fiber area that passes through each of the 4 indicated points of the sides (and on the new fiber lenght) 
        /// </summary>
        /// <param name="Interface">The Interface associated to the element the vertex belong to itself</param>
        /// <param name="punti_fibra">The 2D spring position in the normalized frame</param>
        /// <param name="E">Elastic modulus</param>
        /// <param name="Area">The fiber area for the specified index</param>
        /// <param name="lp">The new fiber lenght for the specified index</param>
        /// <returns></returns>
        public double GetFiberStiffness(ref Interface Interface, Vector3[] punti_fibra, double E, out double Area, out double lp, int IndFace)
        {
            //Variabili d'appoggio
            double[] d = new double[3];
            // Computes a fiber stiffness the same way as the ReferenceSystem overload, but takes
            // the fiber length lp, the axis Normale and the quadratic coefficients d from
            // GetFiberProperties. It integrates only up to x3_ints = 0.5.
            double[] Pa = new double[4];
            Microsoft.Xna.Framework.Vector3 Normale = default;
            // lp and Area are zeroed so the out parameters are assigned before GetFiberProperties
            // fills them by ref, together with Normale and d.
            lp = 0; Area = 0;

            //Calcolo dei parametri per il calcolo dei singoli indici
            GetFiberProperties(punti_fibra, ref Interface, VInt, ref lp, ref Normale, ref d, ref Area, ref Pa, false, IndFace);

            double Ac;
            //Calcolo degli indici, e quindi del relativo stiffness della fibra
            double x3_ints = 0.5d; //Valore di Integrazione superiore
            // The closed forms match the overload above, with d[0], d[1] and d[2] as the t², t and
            // constant coefficients and an upper limit of 0.5 instead of 1.
            if (d[0] <= 0.00001)
            {
                if (Math.Abs(d[1]) <= 0.00001)
                {
                    // Example: d = [0, 0, 0.02] gives Ac = 0.5 / 0.02 = 25. With lp = 0.3, Ac
                    // becomes 7.5, and E = 1000 gives 133.3 before the cosine factor.
                    Ac = x3_ints / d[2];
                }
                else
                {
                    Ac = (Math.Log(Math.Abs(x3_ints + d[2] / d[1])) - Math.Log(Math.Abs(d[2] / d[1]))) / d[1];
                }
            }
            else if (Math.Pow(d[1], 2) - 4.0 * d[0] * d[2] > 0)
            {
                // A positive discriminant gives the two-real-root logarithm form, evaluated from 0
                // to 0.5.
                Ac = (Math.Log(Math.Abs((x3_ints - (-d[1] + Math.Pow(Math.Pow(d[1], 2) - 4 * d[0] * d[2], 0.5)) / (2.0 * d[0])) / (x3_ints - (-d[1] - Math.Pow(Math.Pow(d[1], 2) - 4 * d[0] * d[2], 0.5)) / (2.0 * d[0])))) - Math.Log(Math.Abs(-(-d[1] + Math.Pow(Math.Pow(d[1], 2) - 4 * d[0] * d[2], 0.5)) / (2 * d[0]) / (-(-d[1] - Math.Pow(Math.Pow(d[1], 2) - 4 * d[0] * d[2], 0.5)) / (2.0 * d[0]))))) / Math.Pow(Math.Pow(d[1], 2) - 4 * d[0] * d[2], 0.5);
            }
            else if (Math.Pow(d[1], 2) - 4.0 * d[0] * d[2] < 0)
            {
                // A negative discriminant gives the arctangent form.
                Ac = 2.0 * (Math.Atan((2.0 * d[0] * x3_ints + d[1]) / Math.Pow(-(Math.Pow(d[1], 2) - 4.0 * d[0] * d[2]), 0.5)) - Math.Atan(d[1] / Math.Pow(-(Math.Pow(d[1], 2) - 4.0 * d[0] * d[2]), 0.5))) / Math.Pow(-(Math.Pow(d[1], 2) - 4.0 * d[0] * d[2]), 0.5);
            }
            else
            {
                // A zero discriminant gives the double-root form.
                Ac = -(1.0 / (x3_ints + d[1] / (2.0 * d[0])) - 2.0 * d[0] / d[1]) / d[0];
            }
            Ac = lp * Ac;
            // Area replaces the value from GetFiberProperties with the smaller of |A(0.5)| and
            // |A(0)|. In the example above both equal 0.02.
            Area = Math.Min(Math.Abs(d[0] * Math.Pow(x3_ints, 2) + d[1] * x3_ints + d[2]), Math.Abs(d[2]));

            // Scales by the cosine between Normale and the interface's e2 axis, and takes the
            // absolute value so the result is non-negative.
            return Math.Abs(E / Ac * Vector3.Dot(Normale, Interface.ReferenceSystem.e2));
        }



    }
}
