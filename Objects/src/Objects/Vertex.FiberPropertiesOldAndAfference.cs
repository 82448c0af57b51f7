/*
 * Computes the section data of a fiber lying against one of this vertex's interfaces, and the
 * afference rows that tie interface and element quantities to global degrees of freedom (gdl). An
 * afference row holds pairs of gdl number and coefficient. A point's displacement along a
 * direction a is built from two parts: rows 0 to 2 weighted by a, and rows 3 to 5 weighted by
 * (point - G) × a, as FindAff_p_v and the PointAfference overloads do. ComputeInterfaceAfference
 * calls PointAfference for each interface node and direction, then copies each result into the
 * interface's rows through SetThrough. After a solve, UpdateDomain adds the mapped solution to
 * Status.U, which MaxU and CheckDofForMaxDisplacement read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModelLibrary;
using UtilityLibrary.Tipi;
using MatrixManager;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using TeltaZo;
using EventLoggerAndDebug;
using Objects.Analyses;
using Objects.Loads;
using Objects.ElementStates;

namespace Objects
{
    public partial class Vertex : ComputationalElement, TeltaZo.ISerializable
    {
        private void GetFiberPropertiesOld(Vector3[] punti_fibra, ref Interface I, Vector3[,] VInt, ref double lp, ref Vector3 c,
            ref double[] Coeff, ref double Area, ref double[] bh, bool check)
        {

            int i;
            int ind = -1;
            int indQ = -1;
            float A_tilde = 0;
            float B_tilde = 0;
            double d, beta, t, x;

            float[] A = new float[4];
            float[] B = new float[4];

            Vector3[] P = new Vector3[4];
            Vector3[] PI = new Vector3[4];
            Vector3[] F = new Vector3[4];
            Vector3[] FT = new Vector3[4];
            Vector3[] P_p = new Vector3[4];
            Vector3[] F_p = new Vector3[4];
            Vector3[] FT_p = new Vector3[4];
            Vector3 central_point;
            Vector3 v;
            Vector3 w;
            Vector3 c_p;

            // central_point is the plain average of the four fiber corners and becomes the origin
            // of the local frame built later.
            central_point = (punti_fibra[0] + punti_fibra[1] + punti_fibra[2] + punti_fibra[3]) / 4;



            bool check_interface = false;
            i = 0;
            while (i < 3 && check_interface == false)
            {
                // A face matches when I's two node keys equal the edge NodeKeys[i], NodeKeys[i+1]
                // in either order, with index 2 wrapping back to 0.
                if ((I.NodeKeys[0] == NodeKeys[i] && I.NodeKeys[1] == NodeKeys[i < 2 ? i + 1 : 0]) ||
                    (I.NodeKeys[1] == NodeKeys[i] && I.NodeKeys[0] == NodeKeys[i < 2 ? i + 1 : 0]))
                {
                    ind = i;
                }
                else if (Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[0]) == true
                   && Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[1]) == true
                   && Operations.IsPointInPlane(VInt[i, 0], VInt[i, 1], VInt[i, 2], I.VInt3D[2]) == true)
                {
                    ind = i;
                }
                i++;

            }
            // No face matched, so two more planes are tried, each made of points from faces 0 and
            // 2; they give the codes ind = 4 and ind = 5. If neither holds, ind stays -1 and only
            // a log line is written.
            if (ind == -1)
            {
                if (Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], I.VInt3D[0]) == true
                   && Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], I.VInt3D[1]) == true
                   && Operations.IsPointInPlane(VInt[0, 0], VInt[0, 1], VInt[2, 1], I.VInt3D[2]) == true)
                {
                    Logger.Log("Error in Vertex>GetFiberProperties: ind non trovato, punto del piano 1");
                    ind = 4;
                }
                else if (Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], I.VInt3D[0]) == true
                   && Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], I.VInt3D[1]) == true
                   && Operations.IsPointInPlane(VInt[0, 2], VInt[0, 3], VInt[2, 3], I.VInt3D[2]) == true)
                {
                    Logger.Log("Error in Vertex>GetFiberProperties: ind non trovato, punto del piano 2");
                    ind = 5;
                }
                else
                {
                    Logger.Log("Error in Vertex>GetFiberProperties: indice del punto non trovato");
                }
            }


            if (ind < 4)
            {
                // indQ names the face paired with ind: face 0 goes with 2, 1 with 0 and 2 with 1.
                switch (ind)
                {
                    case 0:
                        indQ = 2;
                        break;
                    case 1:
                        indQ = 0;
                        break;
                    case 2:
                        indQ = 1;
                        break;
                }
                i = 0;

                while (i < 4)
                {
                    // P takes the corners of the interface face, and F the midpoints between each
                    // corner and a chosen vertex of face indQ. For example, with ind = 1 and indQ
                    // = 0, F[0] = (VInt[1,0] + VInt[0,0]) / 2 and F[2] = (VInt[1,2] + VInt[0,3]) /
                    // 2.
                    P[i] = VInt[ind, i];
                    int ind_vertex = -1;
                    switch (ind)
                    {
                        case 0:
                            if (i == 0 || i == 1)
                                ind_vertex = 0;
                            else
                                ind_vertex = 3;
                            break;
                        case 1:
                            if (i == 0 || i == 1)
                                ind_vertex = 0;
                            else
                                ind_vertex = 3;
                            break;
                        case 2:
                            if (i == 0 || i == 1)
                                ind_vertex = 1;
                            else
                                ind_vertex = 2;
                            break;

                    }
                    F[i] = (P[i] + VInt[indQ, ind_vertex]) / 2;
                    i++;
                }
            }

            else if (ind == 4)
            {
                // On the plane through faces 0 and 2, P runs over corners 0,1 of face 0 and then
                // 1,0 of face 2. Each F is the midpoint toward another corner of the same face (0
                // with 3, 1 with 2).
                P[0] = VInt[0, 0];
                F[0] = (P[0] + VInt[0, 3]) / 2;
                P[1] = VInt[0, 1];
                F[1] = (P[1] + VInt[0, 2]) / 2;
                P[2] = VInt[2, 1];
                F[2] = (P[2] + VInt[2, 2]) / 2;
                P[3] = VInt[2, 0];
                F[3] = (P[3] + VInt[2, 3]) / 2;
            }
            else
            {

                // Same pattern as ind = 4 on the opposite plane: corners 2,3 of face 0 and 3,2 of
                // face 2, each paired with corner 1 or 0 of its face.
                P[0] = VInt[0, 2];
                F[0] = (P[0] + VInt[0, 1]) / 2;
                P[1] = VInt[0, 3];
                F[1] = (P[1] + VInt[0, 0]) / 2;
                P[2] = VInt[2, 3];
                F[2] = (P[2] + VInt[2, 0]) / 2;
                P[3] = VInt[2, 2];
                F[3] = (P[3] + VInt[2, 1]) / 2;
            }

            Vector3 Punto = new Vector3();


            //riordinamento punti fibre
            if (Vector3.Dot(Vector3.Cross(P[1] - P[0], P[3] - P[0]), Vector3.Cross(punti_fibra[1] - punti_fibra[0], punti_fibra[3] - punti_fibra[0])) < 0)
            {
                // A negative dot product means the fiber quad winds opposite to the face quad P;
                // swapping corners 1 and 3 reverses the fiber's winding so both quads run the same
                // way.
                Punto = punti_fibra[1];
                punti_fibra[1] = punti_fibra[3];
                punti_fibra[3] = Punto;
            }



            // n is P's normal crossed with edge P0→P1, so n lies in P's plane at right angles to
            // that edge. The plane through P0 with normal n therefore contains edge P0-P1, and
            // d_temp holds each fiber corner's distance to it, measured along a ray in direction
            // n.
            float[] d_temp = new float[4];

            //Creazione piano P0,P1,P2

            Vector3 n = Vector3.Normalize(Vector3.Cross(Vector3.Cross(P[1] - P[0], P[3] - P[0]), P[1] - P[0]));
            //n è la normale del piano
            Vector4 myPlane1 = Operations.GetPlane(P[0], n);

            for (i = 0; i < 4; i++)
            {
                Vector3 planeIntersection = new Vector3();
                bool b = Operations.FindIntersectionRayAndPlane(myPlane1, new Ray(punti_fibra[i], n), out planeIntersection); // raggi a partire dai nodi della fibra per intersecare il piano

                d_temp[i] = (planeIntersection - punti_fibra[i]).Length();
            }



            // The pair of neighbouring corners with the smallest distance sum is the fiber edge
            // lying along edge P0-P1. The search starts with the wrap-around pair (3,0), and
            // because the test is strict, the earliest pair is kept on ties.
            int ind_min = 3;
            int ind_min2 = 0;
            float minPairSum = d_temp[3] + d_temp[0];

            for (i = 0; i < 3; i++)
            {


                if ((d_temp[i] + d_temp[i + 1]) < (minPairSum))
                {
                    ind_min = i;      //salvo gli indici delle due fibre per le quali la somma della distanza dal quad è minima
                    ind_min2 = i + 1;
                    minPairSum = d_temp[i] + d_temp[i + 1];

                }

            }
            //salvati gli indici ind_min e ind_min2, attraverso l'analisi della direzione riordinare i quad nello stesso ordine delle fibre
            int shift = ind_min;
            // If that fiber edge runs against P1 - P0, its second corner is taken as the start, so
            // the reordered list begins at the end that matches P0.
            if (Vector3.Dot(P[1] - P[0], punti_fibra[ind_min2] - punti_fibra[ind_min]) < 0)
            {
                shift = ind_min2;
            }


            // A copy is needed because the rotation below writes into punti_fibra while still
            // reading the old order.
            Vector3[] punti_fibra_temp = new Vector3[4];
            for (i = 0; i < 4; i++)
            {
                punti_fibra_temp[i] = punti_fibra[i];
            }



            // Each corner moves from index i to (i + 4 - shift) mod 4, so the corner at shift
            // lands at 0. With shift = 2, old corners 2,3,0,1 become 0,1,2,3; shift = 0 leaves the
            // order unchanged.
            int val = 4 - shift;

            if (shift != 0)
            {
                for (i = 0; i < 4; i++)
                {
                    int ind_p_f = i + val;

                    if (ind_p_f >= 4)
                        ind_p_f = ind_p_f - 4;

                    punti_fibra[ind_p_f] = punti_fibra_temp[i];

                }
            }



            //Calcolo delle coordinate intrinseche dei punti della fibra
            for (i = 0; i < 4; i++)
            {

                // A and B are each fiber corner's intrinsic coordinates in quad P, and their
                // averages A_tilde and B_tilde are those of a representative interior point.
                Operations.GetIntrinsecCoordinates(out A[i], out B[i], P, punti_fibra[i]);
            }

            A_tilde = (A[0] + A[1] + A[2] + A[3]) / 4;
            B_tilde = (B[0] + B[1] + B[2] + B[3]) / 4;


            //Calcolo delle coordinate dei punti F

            for (i = 0; i < 4; i++)
            {
                // Replacing P with F reuses the same intrinsic coordinates on the mid quad. FT[i]
                // are thus the fiber corners carried onto F, and PI[0] is the matching interior
                // point.
                P[i] = F[i];
            }





            for (i = 0; i < 4; i++)
            {
                Operations.GetCoordinateFromIntrinsecSystem(A[i], B[i], P, out FT[i]); // 4 punti sulla superficie della fibra corrispondenti a P
            }

            Operations.GetCoordinateFromIntrinsecSystem(A_tilde, B_tilde, P, out PI[0]); // punto interno P nella sezione della fibra


            // lp is the distance from the fiber centre to that point on F, and c is its unit
            // direction; c is only finite when lp is not zero.
            lp = Vector3.Distance(central_point, PI[0]);
            c = (PI[0] - central_point) / (float)lp;

            //uso i 4 punti della fibra per costruire un sistema di riferimento (center, c, v, w)


            d = Vector3.Distance(punti_fibra[0], central_point);
            // w comes from the part of corner 0's offset that is orthogonal to c, and v = w × c
            // completes the frame (v, w, c) centred at central_point.
            beta = Vector3.Dot(punti_fibra[0] - central_point, c);
            w = (punti_fibra[0] - central_point - (float)beta * c) / (float)d;




            v = Vector3.Cross(w, c);

            for (i = 0; i < 4; i++)
            {
                // P_p and F_p are the fiber corners and their images on F written in the (v, w, c)
                // frame, so Z measures distance along c.
                P_p[i].X = Vector3.Dot(v, punti_fibra[i] - central_point);
                P_p[i].Y = Vector3.Dot(w, punti_fibra[i] - central_point);
                P_p[i].Z = Vector3.Dot(c, punti_fibra[i] - central_point);

                F_p[i].X = Vector3.Dot(v, FT[i] - central_point);
                F_p[i].Y = Vector3.Dot(w, FT[i] - central_point);
                F_p[i].Z = Vector3.Dot(c, FT[i] - central_point);

                // t is the parameter where segment P_p→F_p reaches Z = 0, and x where it reaches Z
                // = lp; the two end Z values must differ. For example, P_p.Z = -1, F_p.Z = 3 and
                // lp = 2 give t = 0.25 (Z = -1 + 4·0.25 = 0) and x = 0.75 (Z = 2).
                t = P_p[i].Z / (P_p[i].Z - F_p[i].Z);
                x = (lp - P_p[i].Z) / (F_p[i].Z - P_p[i].Z);




                // PI now holds the four section corners in the plane through the fiber centre, and
                // FT_p those in the plane at distance lp. PI[0] is overwritten here.
                PI[i] = P_p[i] + Vector3.Multiply(F_p[i] - P_p[i], (float)t);
                FT_p[i] = P_p[i] + Vector3.Multiply(F_p[i] - P_p[i], (float)x);
            }

            // The three coefficients give the signed area of the quad PI + s(FT_p - PI) as
            // Coeff[0]s² + Coeff[1]s + Coeff[2], each taken from half the cross product of the two
            // diagonals. Coeff[2] uses PI's diagonals, Coeff[0] the differences between the FT_p
            // and PI diagonals, and Coeff[1] the mixed terms.
            Coeff[0] = 0.5 * (-(PI[1].X - PI[3].X - FT_p[1].X + FT_p[3].X)
                        * (PI[0].Y - PI[2].Y - FT_p[0].Y + FT_p[2].Y) +
                        (PI[0].X - PI[2].X - FT_p[0].X + FT_p[2].X) * (PI[1].Y - PI[3].Y - FT_p[1].Y + FT_p[3].Y));

            Coeff[1] = 0.5 * (-2 * PI[0].X * PI[1].Y + 2 * PI[2].X * PI[1].Y
                                + FT_p[0].X * PI[1].Y - FT_p[2].X * PI[1].Y
                                - (FT_p[1].X - FT_p[3].X) * (PI[0].Y - PI[2].Y)
                                + 2 * PI[0].X * PI[3].Y - 2 * PI[2].X * PI[3].Y
                                - FT_p[0].X * PI[3].Y + FT_p[2].X * PI[3].Y
                                + PI[0].X * FT_p[1].Y - PI[2].X * FT_p[1].Y
                                + PI[3].X * (-2 * PI[0].Y + 2 * PI[2].Y + FT_p[0].Y - FT_p[2].Y)
                                - PI[1].X * (-2 * PI[0].Y + 2 * PI[2].Y + FT_p[0].Y - FT_p[2].Y)
                                - PI[0].X * FT_p[3].Y + PI[2].X * FT_p[3].Y);

            Coeff[2] = 0.5 * (-(PI[1].X - PI[3].X) * (PI[0].Y - PI[2].Y) + (PI[0].X - PI[2].X) * (PI[1].Y - PI[3].Y));

            // When Area comes out negative, its sign and all three coefficients are flipped
            // together, so the area polynomial keeps the same sign as the returned positive Area.
            Area = Operations.Area(PI[0].X, PI[0].Y, PI[1].X, PI[1].Y, PI[2].X, PI[2].Y, PI[3].X, PI[3].Y, false);
            if (Area < 0)
            {
                Area = Area * -1;
                for (int j = 0; j < 3; j++)
                    Coeff[j] = Coeff[j] * (-1);
            }


            if (check)
            {
                // bh[0] and bh[1] average the opposite side lengths of section PI, and bh[2] and
                // bh[3] do the same for section FT_p.
                bh[0] = (float)(Vector3.Distance(PI[1], PI[0]) + Vector3.Distance(PI[3], PI[2])) / 2;
                bh[1] = (float)(Vector3.Distance(PI[2], PI[1]) + Vector3.Distance(PI[3], PI[0])) / 2;
                bh[2] = (float)(Vector3.Distance(FT_p[1], FT_p[0]) + Vector3.Distance(FT_p[3], FT_p[2])) / 2;
                bh[3] = (float)(Vector3.Distance(FT_p[2], FT_p[1]) + Vector3.Distance(FT_p[3], FT_p[0])) / 2;
            }
        }

        /// <summary>
        /// Leaves all three interface lists empty and non-null, creating any that are missing.
        /// </summary>
        public override void ClearInterfacesProperties()
        {
            for (int i = 0; i < 3; ++i)
            {
                if (Interfaces[i] != null)
                    Interfaces[i].Clear();
                else
                    Interfaces[i] = new List<int>();
            }
        }
        public override List<int>[] GetInterfaces()
        {
            return Interfaces;
        }

        public override float[] GetThickness() { return _thickness; }

        /// <summary>
        /// Aff holds the element's afference rows and is serialized as the list AfferenceMatrices.
        /// The methods below read rows 0 to 5 as the six element degrees of freedom.
        /// </summary>
        [SerializeList("AfferenceMatrices")]
        public override List<AfferenceMatrix> Aff
        {
            get
            {
                return _aff;
            }
            set
            {
                _aff = value;
            }
        }

        public override int[] GetNodeKeysList() { return NodeKeys; }

        public override int GetMaterialKey() { return _materialKey; }


        public override Vector3 GetG() { return G; }


        /// <summary>
        /// The three normals and G are serialized as Point3d values, converted to and from Vector3
        /// with ToPlot and ToXNA.
        /// </summary>
        [Serialize("Normal1")]
        private Point3d normal1
        {
            set
            {
                Normal[0] = value.ToXNA();
            }
            get { return Normal[0].ToPlot(); }

        }
        [Serialize("Normal2")]
        private Point3d normal2
        {
            set
            {
                Normal[1] = value.ToXNA();
            }
            get { return Normal[1].ToPlot(); }

        }
        [Serialize("Normal3")]
        private Point3d normal3
        {
            set
            {
                Normal[2] = value.ToXNA();
            }
            get { return Normal[2].ToPlot(); }

        }
        [Serialize("G")]
        private Point3d __g
        {
            set
            {
                G = value.ToXNA();
            }
            get { return G.ToPlot(); }

        }
        /// <summary>
        /// After deserialization, SetNormalUser is called; Write writes nothing of its own beyond
        /// the attributed members.
        /// </summary>
        public void Read(ISerializerReader reader)
        {
            SetNormalUser();
        }

        public void Write(ISerializerWriter writer)
        {

        }





        /// <summary>
        /// Fills one side's interface rows. With i = 0 it uses rows 0, 1, 4, the first flexional
        /// row and the first two rows after the flexional and sliding in-plane ones; any other i
        /// uses rows 3, 2, 5, the second flexional row and the next two. For example, with F
        /// flexional and S sliding rows, i = 0 writes rows F+S and F+S+1. err is always returned as
        /// 0.
        /// </summary>
        public override int ComputeInterfaceAfference(Model model, Interface I, Node myNode1, Node myNode2, int gdl, int i)
        {
            Vertex v = this;
            int err = 0;
            int r1, r2, r3, ro;
            int[] id_gdl = new int[2];
            AfferenceMatrix Aff1 = new AfferenceMatrix();
            AfferenceMatrix Aff2 = new AfferenceMatrix();
            AfferenceMatrix Aff3 = new AfferenceMatrix();

            r1 = -1;
            r2 = -1;
            r3 = -1;
            ro = -1;

            if (i == 0)
            {
                r1 = 0;
                r2 = 1;
                ro = 4;
                r3 = Interface.GetFlexionalGdl();
                id_gdl[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl();
                id_gdl[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 1;
            }
            else
            {
                r1 = 3;
                r2 = 2;
                ro = 5;
                r3 = Interface.GetFlexionalGdl() + 1;
                id_gdl[0] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 2;
                id_gdl[1] = Interface.GetFlexionalGdl() + Interface.GetSlidingInplaneGdl() + 3;
            }

            // Row r1 gets node 1 along e2, r2 gets node 2 along e2, and r3 gets node 2 along e1.
            v.PointAfference(myNode1, ref Aff1, I, 2);  //scrivo afferenza punto a chiusura di I

            v.PointAfference(myNode2, ref Aff2, I, 2);  //scrivo afferenza punto a chiusura di I

            v.PointAfference(myNode2, ref Aff3, I, 1);  //scrivo afferenza punto a chiusura perpendicolare a I

            I.Aff[r1].SetThrough(v.Aff, Aff1, 1);
            I.Aff[r2].SetThrough(v.Aff, Aff2, 1);
            I.Aff[r3].SetThrough(v.Aff, Aff3, 1);


            // ro gets the rotational rows 3, 4 and 5 weighted by e1's components. Components of
            // magnitude 0.0001 or less are skipped, so an e1 along one axis adds a single entry.
            if (Math.Abs(I.ReferenceSystem.e1.X) > 0.0001)
            {
                I.Aff[ro].Add_Gdl(v.Aff[3].Read_Gdl(0));
                I.Aff[ro].Add_Alfa(I.ReferenceSystem.e1.X);
            }

            if (Math.Abs(I.ReferenceSystem.e1.Y) > 0.0001)
            {
                I.Aff[ro].Add_Gdl(v.Aff[4].Read_Gdl(0));
                I.Aff[ro].Add_Alfa(I.ReferenceSystem.e1.Y);

            }

            if (Math.Abs(I.ReferenceSystem.e1.Z) > 0.0001)
            {
                I.Aff[ro].Add_Gdl(v.Aff[5].Read_Gdl(0));
                I.Aff[ro].Add_Alfa(I.ReferenceSystem.e1.Z);

            }

            // Aff3 is reused for the e3 rows of node 1 and node 2; each fill must be copied by
            // SetThrough before Aff3 is refilled, so this order must be kept.
            PointAfference(myNode1, ref Aff3, I, 3);

            I.Aff[id_gdl[0]].SetThrough(this.Aff, Aff3, 1);

            PointAfference(myNode2, ref Aff3, I, 3);

            I.Aff[id_gdl[1]].SetThrough(this.Aff, Aff3, 1);

            return err;
        }



        /// <summary>
        /// Only a vertex that is not a slave builds its rows, over GetDimAffTot entries starting
        /// from gdl. It returns 6 when rows were built and 0 for a slave.
        /// </summary>
        public int ComputeAff(int gdl)
        {
            int res = 0;

            if (IsSlave() == false)
            {

                AfferenceMatrix.ComputeAff(Aff, gdl, GetDimAffTot());
                res = 6;
            }
            return res;
        }


        /// <summary>
        /// Appends to Aff the terms for the displacement of node _n along Dir, taken from quad q's
        /// rows. Rows 0 to 2 are weighted by Dir, and for each axis k, row 3 + k is weighted by
        /// Dir·(e_k × (_n.Point - q.G)). Each nonzero product is added as its own entry, so one gdl
        /// can appear up to three times. Only the first gdl and coefficient of each source row are
        /// read.
        /// </summary>
        public void PointAfference(ref Quad q, Node _n, Vector3 Dir, AfferenceMatrix Aff)
        {

            if (Dir.X != 0)
            {
                Aff.Add_Gdl(q.Aff[0].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[0].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0)
            {
                Aff.Add_Gdl(q.Aff[1].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[1].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0)
            {
                Aff.Add_Gdl(q.Aff[2].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[2].Read_Alfa(0) * Dir.Z);
            }

            Vector3 v = new Vector3();
            v.X = 0; v.Y = 0; v.Z = 0;

            int k;

            for (k = 0; k < 3; k++)
            {
                Vector3 u;
                if (k == 0)
                {
                    v.X = 1;
                    v.Y = 0;
                    v.Z = 0;
                }
                else if (k == 1)
                {
                    v.X = 0;
                    v.Y = 1;
                    v.Z = 0;
                }
                else
                {
                    v.X = 0;
                    v.Y = 0;
                    v.Z = 1;
                }

                // Example: with Dir = (1,0,0) and lever (0,2,0), k = 2 gives u = (-2,0,0), so one
                // entry is added with coefficient -2 times row 5's first coefficient.
                u = (Vector3.Cross(v, _n.Point - q.G));

                if (Dir.X * u.X != 0)
                {
                    Aff.Add_Gdl(q.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[3 + k].Read_Alfa(0) * (Dir.X * u.X));
                }
                if (Dir.Y * u.Y != 0)
                {
                    Aff.Add_Gdl(q.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[3 + k].Read_Alfa(0) * (Dir.Y * u.Y));
                }
                if (Dir.Z * u.Z != 0)
                {
                    Aff.Add_Gdl(q.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(q.Aff[3 + k].Read_Alfa(0) * (Dir.Z * u.Z));

                }
            }
        }

        /// <summary>
        /// Same construction as the Quad overload, using vertex v's rows and the lever arm _n.Point
        /// - v.G.
        /// </summary>
        public void PointAfference(ref Vertex v, Node _n, Vector3 Dir, AfferenceMatrix Aff)
        {

            if (Dir.X != 0)
            {
                Aff.Add_Gdl(v.Aff[0].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[0].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0)
            {
                Aff.Add_Gdl(v.Aff[1].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[1].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0)
            {
                Aff.Add_Gdl(v.Aff[2].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[2].Read_Alfa(0) * Dir.Z);
            }

            int k;

            for (k = 0; k < 3; k++)
            {
                Vector3 u, v1;
                if (k == 0)
                {
                    v1.X = 1;
                    v1.Y = 0;
                    v1.Z = 0;
                }
                else if (k == 1)
                {
                    v1.X = 0;
                    v1.Y = 1;
                    v1.Z = 0;
                }
                else
                {
                    v1.X = 0;
                    v1.Y = 0;
                    v1.Z = 1;
                }

                u = (Vector3.Cross(v1, _n.Point - v.G));

                if (Dir.X * u.X != 0)
                {
                    Aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.X * u.X));
                }
                if (Dir.Y * u.Y != 0)
                {
                    Aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.Y * u.Y));
                }
                if (Dir.Z * u.Z != 0)
                {
                    Aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));
                    Aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.Z * u.Z));

                }
            }

        }

        /// <summary>
        /// Builds aff from this vertex's six point coefficients for node n along the interface's e2
        /// (DirLoc 2), e1 (DirLoc 1) or e3 (DirLoc 3). Any other DirLoc leaves all six coefficients
        /// zero; the method always returns true.
        /// </summary>
        public bool PointAfference(Node n, ref AfferenceMatrix aff, Element Int, int DirLoc)
        {
            Vertex v = this;

            if (Int.TypeElem == ElementTypeEnum.InterfaceNonLocal)
                Int = Int as Interface;
            else if (Int.TypeElem == ElementTypeEnum.InterfaceNonLocalMF)
                Int = Int as InterfaceMF;


            double[] Coeff = new double[6];
            double[] Coeff1 = new double[6];


            if (DirLoc == 2)
            {

                FindAff_p_v(v, n, Int.ReferenceSystem.e2, ref Coeff);

            }
            else if (DirLoc == 1)
            {
                FindAff_p_v(v, n, Int.ReferenceSystem.e1, ref Coeff);



            }
            else if (DirLoc == 3)
            {
                FindAff_p_v(v, n, Int.ReferenceSystem.e3, ref Coeff);
            }

            aff.SetFromCoefficients(Coeff, 6);

            return true;
        }
        /// <summary>
        /// Adds rows 3, 4 and 5 of v weighted by Dir's nonzero components, giving the rotation
        /// about Dir; zero components add no entry.
        /// </summary>
        public void RotationalAfference(ref Vertex v, Vector3 Dir, AfferenceMatrix Aff)
        {

            if (Dir.X != 0)
            {
                Aff.Add_Gdl(v.Aff[3].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[3].Read_Alfa(0) * Dir.X);

            }
            if (Dir.Y != 0)
            {
                Aff.Add_Gdl(v.Aff[4].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[4].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0)
            {
                Aff.Add_Gdl(v.Aff[5].Read_Gdl(0));
                Aff.Add_Alfa(v.Aff[5].Read_Alfa(0) * Dir.Z);
            }


        }
        /// <summary>
        /// Quad counterpart of the method above, reading the same rows 3 to 5.
        /// </summary>
        public static void RotationalAfference(ref Quad q, Vector3 Dir, AfferenceMatrix Aff)
        {

            if (Dir.X != 0)
            {
                Aff.Add_Gdl(q.Aff[3].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[3].Read_Alfa(0) * Dir.X);
            }
            if (Dir.Y != 0)
            {
                Aff.Add_Gdl(q.Aff[4].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[4].Read_Alfa(0) * Dir.Y);
            }
            if (Dir.Z != 0)
            {
                Aff.Add_Gdl(q.Aff[5].Read_Gdl(0));
                Aff.Add_Alfa(q.Aff[5].Read_Alfa(0) * Dir.Z);
            }


        }

        /// <summary>
        /// Adds translational terms when trasl is set. Lever-arm rotational terms are added only
        /// when rotation is set and IndVert is above zero, built the same way as in the instance
        /// overloads.
        /// </summary>
        public static void PointAfference(ref Vertex v, int IndVert, Node _n, Vector3 Dir, AfferenceMatrix Aff, Boolean trasl, Boolean rotation)
        {
            if (trasl == true)
            {
                if (Dir.X != 0)
                {
                    Aff.Add_Gdl(v.Aff[0].Read_Gdl(0));
                    Aff.Add_Alfa(v.Aff[0].Read_Alfa(0) * Dir.X);
                }
                if (Dir.Y != 0)
                {
                    Aff.Add_Gdl(v.Aff[1].Read_Gdl(0));
                    Aff.Add_Alfa(v.Aff[1].Read_Alfa(0) * Dir.Y);
                }
                if (Dir.Z != 0)
                {
                    Aff.Add_Gdl(v.Aff[2].Read_Gdl(0));
                    Aff.Add_Alfa(v.Aff[2].Read_Alfa(0) * Dir.Z);
                }

            }
            if (rotation == true && IndVert > 0)
            {

                int k; /*devo sfruttare questo token anche in caso di interfacce con gdl esterno rispetto al quad ma comunque interne alla mesh,
                        * perchè in questo caso non necessariamente tutti i rotazionali sono nulli, come ad esempio per l'SA*/

                for (k = 0; k < 3; k++)
                {

                    Vector3 u, v1;
                    if (k == 0)
                    {
                        v1.X = 1;
                        v1.Y = 0;
                        v1.Z = 0;
                    }
                    else if (k == 1)
                    {
                        v1.X = 0;
                        v1.Y = 1;
                        v1.Z = 0;
                    }
                    else
                    {
                        v1.X = 0;
                        v1.Y = 0;
                        v1.Z = 1;
                    }

                    u = (Vector3.Cross(v1, _n.Point - v.G));

                    if (Dir.X * u.X != 0)
                    {
                        Aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));
                        Aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.X * u.X));
                    }
                    if (Dir.Y * u.Y != 0)
                    {
                        Aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));
                        Aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.Y * u.Y));
                    }
                    if (Dir.Z * u.Z != 0)
                    {
                        Aff.Add_Gdl(v.Aff[3 + k].Read_Gdl(0));
                        Aff.Add_Alfa(v.Aff[3 + k].Read_Alfa(0) * (Dir.Z * u.Z));

                    }
                }
            }
        }

        /// <summary>
        /// Fills Coeff with the weights that project a motion of v onto direction a at node n.
        /// Entries 0 to 2 are a, and entries 3 to 5 are b × a with b = n.Point - v.G, since (θ ×
        /// b)·a = θ·(b × a). For example, a = (1,0,0) and b = (0,2,0) give (1,0,0, 0,0,-2): a unit
        /// rotation about Z moves the point by -2 along X. Coeff needs at least six slots.
        /// </summary>
        public static void FindAff_p_v(Vertex v, Node n, Vector3 a, ref double[] Coeff)
        {

            int i;

            for (i = 0; i < 6; i++)
            {
                Coeff[i] = 0;
            }




            Vector3 b = new Vector3();
            b.X = n.Point.X - v.G.X;
            b.Y = n.Point.Y - v.G.Y;
            b.Z = n.Point.Z - v.G.Z;

            Coeff[0] = a.X;
            Coeff[1] = a.Y;
            Coeff[2] = a.Z;
            Coeff[3] = -b.Z * a.Y + b.Y * a.Z;
            Coeff[4] = b.Z * a.X - b.X * a.Z;
            Coeff[5] = -b.Y * a.X + b.X * a.Y;
        }

        /// <summary>
        /// Adds to each of the six components of Status.U the sum of solution values times
        /// coefficients over its row; gdl numbers are one-based, hence the -1. For example, one
        /// entry with gdl 7 and coefficient 0.5, with X[6] = 0.02, adds 0.01. U is incremented
        /// rather than replaced, so each solution must be applied once.
        /// </summary>
        public override void UpdateDomain(LinearSystem A, Objects.Analyses.IntegratorState state)
        {
            for (int j = 0; j < 6; j++) //supponiamo che ci siano solo 6 Gdl per verte
            {

                int it1;
                for (it1 = 0; it1 < Aff[j].N; it1++)
                {
                    Status.U[j] = Status.U[j] + A.GetX((Aff[j].Read_Gdl(it1)) - 1) * Aff[j].Read_Alfa(it1);
                }

            }
        }
        /// <summary>
        /// Same accumulation as UpdateDomain, done without the integrator state.
        /// </summary>
        public override void UpdateUElem(LinearSystem A)
        {
            Vertex v = this;

            for (int j = 0; j < 6; j++) //supponiamo che ci siano solo 6 Gdl per verte
            {

                int it1;
                for (it1 = 0; it1 < v.Aff[j].N; it1++)
                {
                    v.Status.U[j] = v.Status.U[j] + A.GetX((v.Aff[j].Read_Gdl(it1)) - 1) * v.Aff[j].Read_Alfa(it1);
                }

            }
        }


        /// <summary>
        /// Returns the largest absolute component of Status.U; LINQ's Min and Max throw if U is
        /// empty.
        /// </summary>
        public override double MaxU()
        {
            return Math.Max(Math.Abs(this.Status.U.Min()), Math.Abs(this.Status.U.Max()));
        }

        /// <summary>
        /// Decides whether displacement U at zero-based dof i counts toward direction dir. The
        /// one-based number of the row whose first gdl equals i + 1 becomes typeOfDof, and a later
        /// match overwrites an earlier one.
        /// </summary>
        public override bool CheckDofForMaxDisplacement(double U, int i, Vector3 dir)
        {
            int typeOfDof = -1;

            for (int k = 0; k < Aff.Count; ++k)
                foreach (int j in Aff[k].Gdl)
                {
                    if (i + 1 == j)
                        typeOfDof = k + 1;
                    break;
                }

            // Returns true when no row matches, for rows above 3, or when U on the matching axis
            // does not move along dir. For example, row 2 with dir.Y = 1 returns true for U = -0.3
            // and false for U = 0.3.
            if (typeOfDof == -1)
                return true;
            if (typeOfDof == 1 && dir.X * U <= 0) return true;
            else if (typeOfDof == 2 && dir.Y * U <= 0) return true;
            else if (typeOfDof == 3 && dir.Z * U <= 0) return true;
            else if (typeOfDof >3) return true;

            return false;
        }
    }
}
