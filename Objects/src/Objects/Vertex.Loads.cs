/*
 * Turns loads on a three-node panel element into nodal load data. ComputeStaticLoad takes one
 * StaticLoad (area, line or point distribution) and reduces it to six components: three forces and
 * three moments about the point G. It adds them into the element's P array, holding a lock on P,
 * and adds the force part to the caller's running resultant Fo. The Compute*Load methods build
 * those StaticLoad objects from load templates, combinations and conditions. They read node
 * coordinates through the model singleton and return null when a needed key is missing or, in most
 * cases, when the summed load is zero. GetLoadNodePoints, GetNormalToVertex, TemplateLoad and
 * UniformAreaLoad are the shared helpers behind them.
 */
using Microsoft.Xna.Framework;
using Objects.Loads;
using System;
using System.Collections.Generic;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace Objects
{
    /// <summary>
    /// Object that rappresent the node of a panel
    /// </summary>
    public partial class Vertex: ComputationalElement, TeltaZo.ISerializable
    {
        /// <summary>
        /// Subroutine that compute the vector of equivalent statical node load (adding to the preview in this node), on the basis of the static load definition (in its LSS).
        /// </summary>
        /// <param name="nodes">List of the vertex nodes</param>
        /// <param name="SL">Static load</param>
        /// <param name="Fo">Resultant force, increased by the equivalent force of the static load</param>
        public void ComputeStaticLoad(List<Node> nodes, StaticLoad SL, ref Vector3 Fo)
        {
            // The whole computation runs inside a lock on P, so concurrent calls that also lock P
            // cannot interleave their read-modify-write of P[m] at the end.
            lock (this.P)
            {
                //declare vector of equivalent static load
                double[] Peq = new double[6];

                //declare index
                int g, h;

                //declare vector of point of static load integration
                Single[] zeta = new Single[2];
                // These are the two-point Gauss-Legendre abscissae ±1/√3 (about ±0.57735). Their
                // weights are both 1, which is why no weight factor appears in the sums below.
                // Each area integral is simply the sum of integrand × detJ over the 2×2 point
                // grid.
                zeta[0] = Convert.ToSingle(((Math.Sqrt(3) / 3)));
                zeta[1] = Convert.ToSingle(-((Math.Sqrt(3) / 3)));

                //declare variabile used in computational procedure
                Single[,] A = new float[3, 6];
                // A, B, C and D are one 3×6 matrix per corner of a bilinear quadrilateral. Each
                // holds an identity block in columns 0-2 and, in columns 3-5, the skew terms of
                // the corner's offset r from G. For a force f, the sums Σ f_i·M[i,k] give f itself
                // for k=0..2 and r×f, its moment about G, for k=3..5.
                Single[,] B = new float[3, 6];
                Single[,] C = new float[3, 6];
                Single[,] D = new float[3, 6];
                // Entries of A..D interpolated at the current integration point: a* come from row
                // 0, b* from row 1 and c* from row 2. The digit after the letter is the column,
                // counted from 1.
                Single a1 = 0f;
                Single a2 = 0f;
                Single a3 = 0f;
                Single a41 = 0f;
                Single a51 = 0f;
                Single a61 = 0f;
                Single b1 = 0f;
                Single b2 = 0f;
                Single b3 = 0f;
                Single b42 = 0f;
                Single b52 = 0f;
                Single b62 = 0f;
                Single c1 = 0f;
                Single c2 = 0f;
                Single c3 = 0f;
                Single c43 = 0f;
                Single c53 = 0f;
                Single c63 = 0f;

                //compute the trasformation matrix between global to local (on the basis of the vertex nodes)
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        // Columns 0-2 are the identity in every matrix, so the force part of the
                        // load passes through unchanged.
                        if (i == j)
                        {
                            A[i, j] = 1;
                            B[i, j] = 1;
                            C[i, j] = 1;
                            D[i, j] = 1;
                        }
                        else
                        {
                            A[i, j] = 0;
                            B[i, j] = 0;
                            C[i, j] = 0;
                            D[i, j] = 0;
                        }
                    }
                }
                // Skew terms for node 0. Example: node 0 at G+(1,0,0) and f=(0,0,-10) give column
                // 4 = A[2,4]·f_z = (-1)(-10) = 10, the y-moment of r×f.
                A[0, 3] = 0;
                A[0, 4] = Convert.ToSingle(nodes[0].Z - this.G.Z);
                A[0, 5] = Convert.ToSingle(-(nodes[0].Y - this.G.Y));
                A[1, 3] = Convert.ToSingle(-(nodes[0].Z - this.G.Z));
                A[1, 4] = 0;
                A[1, 5] = Convert.ToSingle(nodes[0].X - this.G.X);
                A[2, 3] = Convert.ToSingle(nodes[0].Y - this.G.Y);
                A[2, 4] = Convert.ToSingle(-(nodes[0].X - this.G.X));
                A[2, 5] = 0;
                B[0, 3] = 0;
                B[0, 4] = Convert.ToSingle(nodes[1].Z - this.G.Z);
                B[0, 5] = Convert.ToSingle(-(nodes[1].Y - this.G.Y));
                B[1, 3] = Convert.ToSingle(-(nodes[1].Z - this.G.Z));
                B[1, 4] = 0;
                B[1, 5] = Convert.ToSingle(nodes[1].X - this.G.X);
                B[2, 3] = Convert.ToSingle(nodes[1].Y - this.G.Y);
                B[2, 4] = Convert.ToSingle(-(nodes[1].X - this.G.X));
                B[2, 5] = 0;
                C[0, 3] = 0;
                C[0, 4] = Convert.ToSingle(nodes[2].Z - this.G.Z);
                C[0, 5] = Convert.ToSingle(-(nodes[2].Y - this.G.Y));
                C[1, 3] = Convert.ToSingle(-(nodes[2].Z - this.G.Z));
                C[1, 4] = 0;
                C[1, 5] = Convert.ToSingle(nodes[2].X - this.G.X);
                C[2, 3] = Convert.ToSingle(nodes[2].Y - this.G.Y);
                C[2, 4] = Convert.ToSingle(-(nodes[2].X - this.G.X));
                C[2, 5] = 0;
                // The fourth corner D copies C's offsets, so corners 2 and 3 of the quadrilateral
                // coincide at node 2 and the quadrilateral collapses onto the three nodes.
                D[0, 3] = C[0, 3];
                D[1, 3] = C[1, 3];
                D[2, 3] = C[2, 3];
                D[0, 4] = C[0, 4];
                D[1, 4] = C[1, 4];
                D[2, 4] = C[2, 4];
                D[0, 5] = C[0, 5];
                D[1, 5] = C[1, 5];
                D[2, 5] = C[2, 5];

                //compute the coordinate of the vertex in the local reference system (on the basis of the vertex nodes)

                Single[] xeta = new Single[3];
                Single[] yeta = new Single[3];
                // Local corner coordinates: node 0 at (-L0/2, 0) and node 1 at (L0/2, 0), so the
                // origin is midway between them. Node 2 is reached from node 1 by going back
                // Length[1] along the angle given by Cos[1]/Sin[1]. Example: L0=4, L1=3, Cos[1]=0,
                // Sin[1]=1 gives nodes (-2,0), (2,0) and (2,3).
                xeta[0] = -Convert.ToSingle(this.Length[0]) / 2.0f;
                yeta[0] = 0;
                xeta[1] = Convert.ToSingle(this.Length[0]) / 2.0f;
                yeta[1] = 0;
                xeta[2] = Convert.ToSingle(this.Length[0]) / 2.0f - Convert.ToSingle(this.Length[1] * this.Cos[1]);
                yeta[2] = Convert.ToSingle(this.Length[1] * this.Sin[1]);

                //compute the iso-parametric vertex

                Single[,] e1 = new float[2, 2];
                Single[,] e2 = new float[2, 2];
                Single[,] Fz = new float[2, 2];
                Single[,] du1que = new float[2, 2];
                Single[,] du2que = new float[2, 2];
                Single[,] dTheta1que = new float[2, 2];
                Single[,] dTheta2que = new float[2, 2];
                Single[,] dTheta3que = new float[2, 2];
                Single[,] du1ita = new float[2, 2];
                Single[,] du2ita = new float[2, 2];
                Single[,] dTheta1ita = new float[2, 2];
                Single[,] dTheta2ita = new float[2, 2];
                Single[,] J11 = new float[2, 2];
                Single[,] J22 = new float[2, 2];
                Single[,] J12 = new float[2, 2];
                Single[,] J21 = new float[2, 2];
                switch (SL.Distribution)//switch in the case that the static load is area distribuited
                {
                    // Area load: the three load vectors SL.F[0..2] are interpolated over the
                    // collapsed quadrilateral and integrated with 2×2 Gauss quadrature.
                    case LoadDistributionEnum.Area:
                        for (g = 0; g < 2; g++)
                        {
                            for (h = 0; h < 2; h++)
                            {
                                e1[g, h] = Convert.ToSingle(this.Thickness[0]) * ((1f - zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(this.Thickness[1]) * ((1f + zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(this.Thickness[2]) * ((1f + zeta[g]) * (1f + zeta[h]) / 4f) + Convert.ToSingle(this.Thickness[2]) * ((1f - zeta[g]) * (1f + zeta[h]) / 4f);
                                // e2, Fz and du1que hold the X, Y and Z components of the load
                                // interpolated with the bilinear shape functions N1=(1-ξ)(1-η)/4,
                                // N2=(1+ξ)(1-η)/4, N3=(1+ξ)(1+η)/4, N4=(1-ξ)(1+η)/4. The fourth
                                // corner takes SL.F[2]. At ξ=η=0.577 these weights are about
                                // 0.045, 0.167, 0.622 and 0.167, which sum to 1.
                                e2[g, h] = Convert.ToSingle(SL.F[0].X) * ((1f - zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(SL.F[1].X) * ((1f + zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(SL.F[2].X) * ((1f + zeta[g]) * (1f + zeta[h]) / 4f) + Convert.ToSingle(SL.F[2].X) * ((1f - zeta[g]) * (1f + zeta[h]) / 4f);
                                Fz[g, h] = Convert.ToSingle(SL.F[0].Y) * ((1f - zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(SL.F[1].Y) * ((1f + zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(SL.F[2].Y) * ((1f + zeta[g]) * (1f + zeta[h]) / 4f) + Convert.ToSingle(SL.F[2].Y) * ((1f - zeta[g]) * (1f + zeta[h]) / 4f);
                                du1que[g, h] = Convert.ToSingle(SL.F[0].Z) * ((1f - zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(SL.F[1].Z) * ((1f + zeta[g]) * (1f - zeta[h]) / 4f) + Convert.ToSingle(SL.F[2].Z) * ((1f + zeta[g]) * (1f + zeta[h]) / 4f) + Convert.ToSingle(SL.F[2].Z) * ((1f - zeta[g]) * (1f + zeta[h]) / 4f);
                                // The *que arrays are dN1..dN4/dξ and the *ita arrays are
                                // dN1..dN4/dη. These feed the Jacobian of the map from (ξ,η) to
                                // the local (x,y).
                                du2que[g, h] = -(1f - zeta[h]) / 4f;
                                dTheta1que[g, h] = (1f - zeta[h]) / 4f;
                                dTheta2que[g, h] = (1f + zeta[h]) / 4f;
                                dTheta3que[g, h] = -(1f + zeta[h]) / 4f;
                                du1ita[g, h] = -(1f - zeta[g]) / 4f;
                                du2ita[g, h] = -(1f + zeta[g]) / 4f;
                                dTheta1ita[g, h] = (1f + zeta[g]) / 4f;
                                dTheta2ita[g, h] = (1f - zeta[g]) / 4f;
                                // J11=dx/dξ, J22=dx/dη, J12=dy/dξ, J21=dy/dη, with the fourth
                                // corner again taken as node 2.
                                J11[g, h] = xeta[0] * du2que[g, h] + xeta[1] * dTheta1que[g, h] + xeta[2] * dTheta2que[g, h] + xeta[2] * dTheta3que[g, h];
                                J22[g, h] = xeta[0] * du1ita[g, h] + xeta[1] * du2ita[g, h] + xeta[2] * dTheta1ita[g, h] + xeta[2] * dTheta2ita[g, h];
                                J12[g, h] = yeta[0] * du2que[g, h] + yeta[1] * dTheta1que[g, h] + yeta[2] * dTheta2que[g, h] + yeta[2] * dTheta3que[g, h];
                                J21[g, h] = yeta[0] * du1ita[g, h] + yeta[1] * du2ita[g, h] + yeta[2] * dTheta1ita[g, h] + yeta[2] * dTheta2ita[g, h];
                                // detJ = dx/dξ·dy/dη − dx/dη·dy/dξ is the area scale at the point.
                                // With the example nodes (-2,0), (2,0), (2,3), detJ = 1.5(1-η):
                                // about 2.37 and 0.63 at the two η values. Over the four points
                                // they sum to 6, the triangle's area.
                                Single detJ = (J11[g, h] * J21[g, h]) - (J22[g, h] * J12[g, h]);
                                // Each of these entries blends the four corner matrices with the
                                // same shape weights used for the load. This gives the force rows
                                // and the moment-about-G rows at the integration point.
                                a1 = A[0, 0] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[0, 0] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[0, 0] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[0, 0] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                a2 = A[0, 1] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[0, 1] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[0, 1] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[0, 1] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                a3 = A[0, 2] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[0, 2] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[0, 2] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[0, 2] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                a41 = A[0, 3] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[0, 3] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[0, 3] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[0, 3] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                a51 = A[0, 4] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[0, 4] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[0, 4] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[0, 4] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                a61 = A[0, 5] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[0, 5] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[0, 5] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[0, 5] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                b1 = A[1, 0] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[1, 0] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[1, 0] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[1, 0] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                b2 = A[1, 1] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[1, 1] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[1, 1] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[1, 1] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                b3 = A[1, 2] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[1, 2] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[1, 2] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[1, 2] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                b42 = A[1, 3] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[1, 3] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[1, 3] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[1, 3] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                b52 = A[1, 4] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[1, 4] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[1, 4] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[1, 4] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                b62 = A[1, 5] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[1, 5] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[1, 5] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[1, 5] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                c1 = A[2, 0] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[2, 0] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[2, 0] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[2, 0] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                c2 = A[2, 1] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[2, 1] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[2, 1] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[2, 1] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                c3 = A[2, 2] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[2, 2] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[2, 2] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[2, 2] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                c43 = A[2, 3] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[2, 3] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[2, 3] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[2, 3] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                c53 = A[2, 4] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[2, 4] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[2, 4] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[2, 4] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                c63 = A[2, 5] * ((1 - zeta[g]) * (1f - zeta[h]) / 4f) + B[2, 5] * ((1 + zeta[g]) * (1f - zeta[h]) / 4f) + C[2, 5] * ((1 + zeta[g]) * (1f + zeta[h]) / 4f) + D[2, 5] * ((1 - zeta[g]) * (1f + zeta[h]) / 4f);
                                // Force components: the load vector (e2, Fz, du1que) times the
                                // identity rows, weighted by detJ. Rows 3-5 below accumulate its
                                // moment about G the same way.
                                Peq[0] += (((e2[g, h] * a1) + (Fz[g, h] * b1) + (du1que[g, h] * c1)) * detJ);
                                Peq[1] += (((e2[g, h] * a2) + (Fz[g, h] * b2) + (du1que[g, h] * c2)) * detJ);
                                Peq[2] += (((e2[g, h] * a3) + (Fz[g, h] * b3) + (du1que[g, h] * c3)) * detJ);
                                Peq[3] += (((e2[g, h] * a41) + (Fz[g, h] * b42) + (du1que[g, h] * c43)) * detJ);
                                Peq[4] += (((e2[g, h] * a51) + (Fz[g, h] * b52) + (du1que[g, h] * c53)) * detJ);
                                Peq[5] += (((e2[g, h] * a61) + (Fz[g, h] * b62) + (du1que[g, h] * c63)) * detJ);
                            }
                        }
                        break;

                    // Line load between SL.Points[0] and SL.Points[1], with end values SL.F[0] and
                    // SL.F[1].
                    case LoadDistributionEnum.Line:
                        Vector2[] CoordKorrNain = new Vector2[2];
                        Vector3[] Beltas = new Vector3[2];
                        Vector2[] CoordKorrEbenes = new Vector2[2];
                        for (g = 0; g < 2; g++)
                        {
                            //compute the load coordinate in the local reference system of the panel
                            Beltas[g] = this.ReferenceSystem.GetVector3InLocalReferenceSystem(SL.Points[g]);
                            CoordKorrNain[g].X = Beltas[g].X;
                            CoordKorrNain[g].Y = Beltas[g].Y;
                        }
                        // Shifts local X by half of Length[0] so the end points are measured in
                        // the same frame as xeta/yeta.
                        for (g = 0; g < 2; g++)
                        {
                            //change the load coordinae in tlhe vertex local reference system
                            CoordKorrNain[g].X -= Convert.ToSingle(this.Length[0] / 2);
                        }
                        Vector3[] GlobalCoordintes = new Vector3[2];
                        //define a reference system over the medium point of the line over that is define the static load
                        ReferenceSystem TempReferenceSystem = new ReferenceSystem();
                        TempReferenceSystem.e1 = this.ReferenceSystem.e1;
                        TempReferenceSystem.e2 = this.ReferenceSystem.e2;
                        TempReferenceSystem.e3 = this.ReferenceSystem.e3;
                        TempReferenceSystem.Origin = (nodes[0].Point + nodes[1].Point) / 2f;
                        for (g = 0; g < 2; g++)
                        {
                            GlobalCoordintes[g] = TempReferenceSystem.GetVector3InGlobalReferenceSystem(new Vector3(CoordKorrNain[g], 0));
                        }

                        //store the coordinates of the vertex nodes
                        Vector3[] NodalCoordNain = new Vector3[3];
                        // The global node points, in list order, are gathered for the
                        // intrinsic-coordinate lookup.
                        for (h = 0; h < 3; h++)
                        {
                            NodalCoordNain[h] = nodes[h].Point;
                        }
                        Single length;
                        //load values at the integration points of the segment
                        Vector3[] CoordSegmentNain = new Vector3[2];
                        Single e11, e12, f11, f12, g11, h11, h12;
                        Single rhi, rha;
                        Single[] ThePhiBekommen = new float[2];
                        Single[] ThePsiBekommen = new float[2];
                        Single[] Deta = new float[2];
                        Single[] Dpsi = new float[2];
                        int[] UseFormula = new int[2];
                        // A UseFormula value of 0 means the end point still needs the bilinear
                        // inversion. A value of 1 means it matched a node at 256.
                        for (h = 0; h < 2; h++)
                        {
                            UseFormula[h] = 0;
                        }
                        for (g = 0; g < 2; g++)
                        {
                            UtilityLibrary.Matematics.Operations.GetIntrinsecCoordinates(out CoordKorrEbenes[g].X, out CoordKorrEbenes[g].Y, NodalCoordNain, GlobalCoordintes[g], 0.001f);
                            for (h = 0; h < 3; h++)
                            {
                                // A load end point that coincides with a vertex node, within
                                // ToleranceNode, gets its intrinsic coordinates assigned directly.
                                // This skips the bilinear inversion below, which can be
                                // ill-conditioned at corners.
                                if (Math.Abs(CoordKorrNain[g].X - xeta[h]) < UtilityLibrary.Matematics.Operations.ToleranceNode && Math.Abs(CoordKorrNain[g].Y - yeta[h]) < UtilityLibrary.Matematics.Operations.ToleranceNode)
                                {
                                    // Node 0 maps to the corner (ξ,η)=(-1,-1), node 1 to (1,-1)
                                    // and node 2 to (1,1), matching the corner order of A, B and
                                    // C.
                                    if (h == 0 || h == 3)
                                    {
                                        ThePhiBekommen[g] = -1;
                                    }
                                    if (h == 1 || h == 2)
                                    {
                                        ThePhiBekommen[g] = 1;
                                    }
                                    if (h == 0 || h == 1)
                                    {
                                        ThePsiBekommen[g] = -1;
                                    }
                                    if (h == 2 || h == 3)
                                    {
                                        ThePsiBekommen[g] = 1;
                                    }
                                    UseFormula[g] = 1;
                                }
                            }
                        }
                        for (g = 0; g < 2; g++)
                        {
                            // Local positions of the two Gauss points along the load segment.
                            // ζ=-0.577 sits about 21% of the way from point 0 to point 1, and
                            // ζ=+0.577 about 79% of the way.
                            CoordKorrEbenes[g].X = CoordKorrNain[0].X * (1 - zeta[g]) / 2 + CoordKorrNain[1].X * (1 + zeta[g]) / 2;
                            CoordKorrEbenes[g].Y = CoordKorrNain[0].Y * (1 - zeta[g]) / 2 + CoordKorrNain[1].Y * (1 + zeta[g]) / 2;
                        }
                        //compute the legth of the segment
                        length = (GlobalCoordintes[1] - GlobalCoordintes[0]).Length();

                        //compute the shape function
                        e11 = -xeta[0] + xeta[1];
                        e12 = -xeta[0] - xeta[1] + xeta[2];
                        f11 = xeta[0] - xeta[1];
                        f12 = -xeta[0] + xeta[1];
                        g11 = -xeta[0] - xeta[1] + xeta[2];
                        h11 = xeta[0] - xeta[1];
                        h12 = e12 - (g11 * e11) / f12;
                        rhi = f11 - (h11 * e11) / f12;
                        rha = -(f12 * rhi);

                        //compute the static load
                        for (g = 0; g < 2; g++)
                        {
                            //check the segment that contains the leine of the load
                            if (UseFormula[g] == 0)
                            {
                                // h21 and h22 fold the point's local coordinates into the
                                // right-hand side of the bilinear system. r21, rhr and rsr are the
                                // quadratic's remaining coefficients.
                                Single h21 = 4 * CoordKorrNain[g].X - xeta[0] + xeta[1] + xeta[2];
                                Single h22 = 4 * CoordKorrNain[g].Y - yeta[0] + yeta[1] + yeta[2];
                                Single r21 = h21 - (h22 * e11) / f12;
                                Single rhr = (f12 * h12) + (f11 * r21) + (h22 * rhi * e11) / f12;
                                Single rsr = (g11 * r21) - (h22 * h12 * e11) / f12;
                                // Vertex nodes 0 and 1 share the same yeta, so the Y part of the
                                // bilinear map depends on the second intrinsic coordinate alone.
                                // It is solved first, and the X part then gives the first
                                // intrinsic coordinate. The quadratic roots below apply only when
                                // rha is nonzero.
                                ThePsiBekommen[g] = 2 * (CoordKorrNain[g].Y - yeta[0]) / (yeta[2] - yeta[0]) - 1;
                                // Example with nodes (-2,0), (2,0), (2,3) and point (1,1.5): ψ =
                                // 2·1.5/3 − 1 = 0 and φ = (4 − 0 − 4)/(4·1) = 0. The bilinear map
                                // indeed sends (0,0) to x=1, y=1.5. ψ=1 is the collapsed edge, all
                                // of which is node 2, so a point there is meant to be caught by
                                // the node match above.
                                ThePhiBekommen[g] = (4 * CoordKorrNain[g].X - (xeta[0] + xeta[1]) * (1 - ThePsiBekommen[g]) - 2 * xeta[2] * (1 + ThePsiBekommen[g])) / ((xeta[1] - xeta[0]) * (1 - ThePsiBekommen[g]));
                                //check that in the point of the load the local coordinates are greater the absolutes value of -1 and 1
                                if (rha != 0 && (ThePhiBekommen[g] > 1 || ThePsiBekommen[g] > 1 || ThePhiBekommen[g] < -1 || ThePsiBekommen[g] < -1))
                                {
                                    ThePhiBekommen[g] = Convert.ToSingle(-rhr - Math.Pow(Math.Pow(rhr, 2) - 4 * rha * rsr, 0.5)) / (2 * rha);
                                    ThePsiBekommen[g] = r21 / (h12 - rhi * ThePhiBekommen[g]);
                                }
                            }
                        }
                        for (g = 0; g < 2; g++)
                        {
                            // The load and the intrinsic coordinates are interpolated linearly
                            // between the two end values at each Gauss point of the segment. This
                            // places the point inside the quadrilateral for the matrix blend that
                            // follows.
                            CoordSegmentNain[g].X = SL.F[0].X * ((1 - zeta[g]) / 2) + SL.F[1].X * ((1 + zeta[g]) / 2);
                            CoordSegmentNain[g].Y = SL.F[0].Y * ((1 - zeta[g]) / 2) + SL.F[1].Y * ((1 + zeta[g]) / 2);
                            CoordSegmentNain[g].Z = SL.F[0].Z * ((1 - zeta[g]) / 2) + SL.F[1].Z * ((1 + zeta[g]) / 2);
                            Deta[g] = ThePhiBekommen[0] * (1 - zeta[g]) / 2 + ThePhiBekommen[1] * (1 + zeta[g]) / 2;
                            Dpsi[g] = ThePsiBekommen[0] * (1 - zeta[g]) / 2 + ThePsiBekommen[1] * (1 + zeta[g]) / 2;
                            a1 = A[0, 0] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[0, 0] * ((1 + Deta[g]) * (1 - Dpsi[1]) / 4) + C[0, 0] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[0, 0] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            a2 = A[0, 1] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[0, 1] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[0, 1] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[0, 1] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            a3 = A[0, 2] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[0, 2] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[0, 2] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[0, 2] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            a41 = A[0, 3] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[0, 3] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[0, 3] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[0, 3] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            a51 = A[0, 4] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[0, 4] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[0, 4] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[0, 4] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            a61 = A[0, 5] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[0, 5] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[0, 5] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[0, 5] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            b1 = A[1, 0] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[1, 0] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[1, 0] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[1, 0] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            b2 = A[1, 1] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[1, 1] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[1, 1] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[1, 1] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            b3 = A[1, 2] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[1, 2] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[1, 2] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[1, 2] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            b42 = A[1, 3] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[1, 3] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[1, 3] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[1, 3] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            b52 = A[1, 4] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[1, 4] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[1, 4] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[1, 4] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            b62 = A[1, 5] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[1, 5] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[1, 5] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[1, 5] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            c1 = A[2, 0] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[2, 0] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[2, 0] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[2, 0] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            c2 = A[2, 1] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[2, 1] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[2, 1] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[2, 1] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            c3 = A[2, 2] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[2, 2] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[2, 2] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[2, 2] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            c43 = A[2, 3] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[2, 3] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[2, 3] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[2, 3] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            c53 = A[2, 4] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[2, 4] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[2, 4] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[2, 4] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            c63 = A[2, 5] * ((1 - Deta[g]) * (1 - Dpsi[g]) / 4) + B[2, 5] * ((1 + Deta[g]) * (1 - Dpsi[g]) / 4) + C[2, 5] * ((1 + Deta[g]) * (1 + Dpsi[g]) / 4) + D[2, 5] * ((1 - Deta[g]) * (1 + Dpsi[g]) / 4);
                            Peq[0] += ((SL.F[0].X + SL.F[1].X) * length / 2);
                            Peq[1] += ((SL.F[0].Y + SL.F[1].Y) * length / 2);
                            Peq[2] += ((SL.F[0].Z + SL.F[1].Z) * length / 2);
                            // Moment rows: the load interpolated at the Gauss point, times the
                            // blended moment rows at (Deta, Dpsi), times the Gauss weight 1 and
                            // the Jacobian length/2.
                            Peq[3] += ((CoordSegmentNain[g].X * a41 + CoordSegmentNain[g].Y * b42 + CoordSegmentNain[g].Z * c43) * length / 2);
                            Peq[4] += ((CoordSegmentNain[g].X * a51 + CoordSegmentNain[g].Y * b52 + CoordSegmentNain[g].Z * c53) * length / 2);
                            Peq[5] += ((CoordSegmentNain[g].X * a61 + CoordSegmentNain[g].Y * b62 + CoordSegmentNain[g].Z * c63) * length / 2);
                        }
                        break;
                    // Point load: the single force SL.F[0] acts at SL.Points[0].
                    case LoadDistributionEnum.Point:
                        //add the force and torque with respect to the center of gravity of the panel
                        Peq[0] += SL.F[0].X;
                        Peq[1] += SL.F[0].Y;
                        Peq[2] += SL.F[0].Z;
                        // These three rows are r×F with r = point − G. Example: F=(0,0,-10) at
                        // G+(1,0,0) adds 0 to Peq[3], 10 to Peq[4] and 0 to Peq[5], which is the
                        // cross product (1,0,0)×(0,0,-10).
                        Peq[3] += -SL.F[0].Y * (SL.Points[0].Z - this.G.Z) + SL.F[0].Z * (SL.Points[0].Y - this.G.Y);
                        Peq[4] += SL.F[0].X * (SL.Points[0].Z - this.G.Z) + -SL.F[0].Z * (SL.Points[0].X - this.G.X);
                        Peq[5] += -SL.F[0].X * (SL.Points[0].Y - this.G.Y) + SL.F[0].Y * (SL.Points[0].X - this.G.X);
                        break;
                }


                // P accumulates across calls, so each static load on the element adds on top of
                // the ones already applied.
                for (int m = 0; m < 6; m++)
                {
                    //add the equivalent static load to the previuos panel load
                    this.P[m] += Peq[m];
                }
                // Only the three force components go into the caller's resultant, narrowed to
                // float. The moments stay in P alone.
                Fo.X += (float)Peq[0];
                Fo.Y += (float)Peq[1];
                Fo.Z += (float)Peq[2];
            }
        }
        #region loads (as Quad.ComputeSelfWeightLoad / ComputeVaultLoad / ComputeAreaLoad / ComputeLineLoad / ComputePointLoad, on the three nodes)
        /// <summary>
        /// Points of the three nodes.
        /// </summary>
        private Vector3[] GetLoadNodePoints()
        {
            // Reads the global model collections through the singleton and returns the three node
            // points in NodeKeys order. That order fixes the sign of the cross product in
            // GetNormalToVertex.
            ModelLibrary.Collections collection = ModelLibrary.Model.GetIstance().Collections;
            Vector3[] points = new Vector3[3];
            for (int i = 0; i < 3; i++)
                points[i] = collection.Nodes.Get(NodeKeys[i]).GetAs<Node>().Point;
            return points;
        }

        /// <summary>
        /// v itself, or, for a projected load, the normal of the vertex plane turned towards v.
        /// </summary>
        private Vector3 GetNormalToVertex(Vector3 v, bool isProjected)
        {
            if (!isProjected)
                return v;
            Vector3[] p = GetLoadNodePoints();
            // Plane normal from the two edges leaving node 0, so its sense depends on the node
            // order.
            Vector3 toRet = Vector3.Normalize(Vector3.Cross(p[1] - p[0], p[2] - p[0]));
            // Turned so that it lies within 90° of v. The later Dot(v, normal) is then never
            // negative. Example: v=(0,0,-1) on a panel whose normal is (0.866,0,0.5) gives
            // (-0.866,0,-0.5) and a factor of 0.5.
            if (Vector3.Dot(toRet, v) < 0) { toRet *= -1; }
            return toRet;
        }

        /// <summary>
        /// Self weight: Thickness·w·dir at each node (w of the masonry material); null when w is 0.
        /// </summary>
        public Element ComputeSelfWeightLoad(Vector3 dir)
        {
            ModelLibrary.Collections collection = ModelLibrary.Model.GetIstance().Collections;
            // The unit weight w comes from the material template at MaterialKey, cast through
            // object to the masonry material type.
            float w = ((Material.MasonryMaterial)(object)collection.Templates[MaterialKey]).w;
            // A material with exactly zero unit weight gives no self-weight load at all.
            if (w == 0)
                return null;
            Vector3[] SLF = new Vector3[3];
            // Each node's load scales with its own thickness. Example: Thickness 0.3, w 18 and dir
            // (0,0,-1) give (0,0,-5.4).
            for (int i = 0; i < 3; i++)
                SLF[i] = Thickness[i] * w * dir;
            return new StaticLoad(LoadDistributionEnum.Area, TypeElem, Key, SLF, null, GetLoadNodePoints());
        }

        /// <summary>
        /// Fill load of a vault on the vertex: at each node the fill height from the upper face up
        /// to the top of the vault GE, scaled as in Quad.ComputeVaultLoad. null when a node lies
        /// outside the vault height, the template or combination is missing, or the load is zero.
        /// </summary>
        public Element ComputeVaultLoad(Element GE, VaultLoadElement l, Analyses.Analysis an, int LoadCombinationKey, int subLoadCombinationKey,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates,
            bool IsSeismic, Vector3 DirAnalysis)
        {
            ModelLibrary.Collections collection = ModelLibrary.Model.GetIstance().Collections;
            // A missing template returns null silently, while a missing combination below is
            // logged first.
            if (!LoadTemplates.ContainsKey(l.IdLoadTemplate))
                return null;
            if (!LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                EventLoggerAndDebug.Logger.Log("Warning 100 in Vertex>ComputeVaultLoad: LoadCombination not found", EventLoggerAndDebug.DebugLevel.Medium);
                return null;
            }
            LoadCombination loadCombination = LoadCombinations[LoadCombinationKey];
            // The vertical range of the vault element GE. Every node must lie in it, within
            // ToleranceNode, or no load is produced.
            float Zt = ModelManagement.ModelOperations.GetZtopVaultLoad(collection, GE);
            float Zb = ModelManagement.ModelOperations.GetZbotVaultLoad(collection, GE);
            Vector3[] nElementPoints = GetLoadNodePoints();
            Vector3[] nElementPointsProj = new Vector3[3];
            Vector3[] staticLoad = new Vector3[3];
            bool b = true;
            for (int k = 0; k < 3; k++)
            {
                // Each node moves half its thickness along its normal, with the sign of Normal.Z
                // chosen so the move always raises Z. This gives a point on the upper face. A
                // normal with zero Z leaves the node where it is.
                nElementPointsProj[k] = nElementPoints[k] + Vector3.Multiply(Normal[k], Math.Sign(Normal[k].Z) * 0.5f * Thickness[k]);
                b &= Zb - UtilityLibrary.Matematics.Operations.ToleranceNode <= nElementPoints[k].Z &&
                     nElementPoints[k].Z <= Zt + UtilityLibrary.Matematics.Operations.ToleranceNode;
            }
            if (!b)
                return null;
            // The ratio of the upper-face triangle's area to the node triangle's area scales the
            // fill load per node.
            float area = UtilityLibrary.Matematics.Operations.Area(nElementPointsProj, true);
            float areaProiettata = UtilityLibrary.Matematics.Operations.Area(nElementPoints, true);
            bool t = false;
            for (int k = 0; k < 3; k++)
            {
                foreach (LoadTemplateItem item in LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Values)
                {
                    if (item.IdTypeLoad != TypeLoadEnum.Fill)
                        continue;
                    // Fill height from the upper face up to Zt, times the area ratio, times the
                    // item's value. Example: Zt=5, face at 4.2, ratio 1.1 and value 20 give 17.6.
                    float j = (Zt - nElementPointsProj[k].Z) * area / areaProiettata * (float)item.LoadValue;
                    LoadCondition q = LoadConditions[item.IdLoadCondition];
                    Vector3 DirT = item.Dir(this);
                    // Outside a seismic analysis each item acts along its own direction. In a
                    // seismic analysis every item acts along the caller's analysis direction.
                    if (!IsSeismic)
                        DirAnalysis = DirT;
                    // The last factor is |DirT|² for a non-projected item. For a projected one it
                    // is the cosine-like factor DirT·normal from GetNormalToVertex.
                    Vector3 V = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadCombination, subLoadCombinationKey, q, item) * j * DirAnalysis * Vector3.Dot(DirT, GetNormalToVertex(DirT, item.IsProjected));
                    // V is passed by ref, so the mass treatment for this analysis and condition
                    // can change it before it is summed.
                    CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref V, an, q);
                    staticLoad[k] += V;
                    // A non-null result needs at least one item at one node with a nonzero
                    // contribution. Otherwise the method returns null.
                    if (V.Length() > 0)
                        t = true;
                }
            }
            return t ? new StaticLoad(LoadDistributionEnum.Area, TypeElem, Key, staticLoad, null, nElementPoints) : null;
        }

        /// <summary>
        /// Uniform area load (force items) of the element GE on the vertex, when the three nodes
        /// lie within the height of GE (as Quad.ComputeAreaLoad).
        /// </summary>
        public Element ComputeAreaLoad(Element GE, AreaLoadElement l, Analyses.Analysis an, int LoadCombinationKey, int subLoadCombinationKey,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates,
            bool IsSeismic, Vector3 DirAnalysis)
        {
            ModelLibrary.Collections collection = ModelLibrary.Model.GetIstance().Collections;
            if (!LoadTemplates.ContainsKey(l.IdLoadTemplate))
                return null;
            float Zt = ModelManagement.ModelOperations.GetZtopVaultLoad(collection, GE);
            float Zb = ModelManagement.ModelOperations.GetZbotVaultLoad(collection, GE);
            Vector3[] nElementPoints = GetLoadNodePoints();
            for (int k = 0; k < 3; k++)
            {
                // Any single node outside GE's height range (beyond ToleranceNode) cancels the
                // whole load.
                if (!(Zb - UtilityLibrary.Matematics.Operations.ToleranceNode <= nElementPoints[k].Z &&
                      nElementPoints[k].Z <= Zt + UtilityLibrary.Matematics.Operations.ToleranceNode))
                    return null;
            }
            // Only force-type items count for an area load tied to an element. The combination
            // check happens inside UniformAreaLoad.
            return UniformAreaLoad(l.IdLoadTemplate, an, LoadCombinationKey, subLoadCombinationKey, LoadCombinations, LoadConditions, LoadTemplates, IsSeismic, DirAnalysis, true);
        }

        /// <summary>
        /// Uniform area load of a template on the vertex: the sum over the template's items, the
        /// same at the three nodes; null when the combination is missing or the load is zero.
        /// </summary>
        public Element ComputeAreaLoad(int LoadTemplateAreaKey, Analyses.Analysis an, int LoadCombinationKey, int subLoadCombinationKey,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates,
            bool isSeismicAnalysis, Vector3 DirAnalisi)
        {
            // With no element, every item of the template is summed, whatever its load type.
            return UniformAreaLoad(LoadTemplateAreaKey, an, LoadCombinationKey, subLoadCombinationKey, LoadCombinations, LoadConditions, LoadTemplates, isSeismicAnalysis, DirAnalisi, false);
        }

        /// <summary>
        /// Sum of the template's items (only the force items when onlyForces) as a load equal at
        /// the three nodes.
        /// </summary>
        private Element UniformAreaLoad(int LoadTemplateAreaKey, Analyses.Analysis an, int LoadCombinationKey, int subLoadCombinationKey,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates,
            bool isSeismicAnalysis, Vector3 DirAnalisi, bool onlyForces)
        {
            if (!LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                EventLoggerAndDebug.Logger.Log("Warning 200 in Vertex>ComputeAreaLoad: LoadCombination not found", EventLoggerAndDebug.DebugLevel.Medium);
                return null;
            }
            if (!LoadTemplates.ContainsKey(LoadTemplateAreaKey))
                return null;
            LoadCombination loadCombination = LoadCombinations[LoadCombinationKey];
            // One vector is summed over the items and later applied equally at all three nodes, so
            // the area load is uniform over the triangle.
            Vector3 load = Vector3.Zero;
            foreach (LoadTemplateItem item in LoadTemplates[LoadTemplateAreaKey].LoadtemplateItemList.Values)
            {
                if (onlyForces && item.IdTypeLoad != TypeLoadEnum.Force)
                    continue;
                LoadCondition q = LoadConditions[item.IdLoadCondition];
                Vector3 DirT = item.Dir(this);
                if (!isSeismicAnalysis)
                    DirAnalisi = DirT;
                // Same weighting as in ComputeVaultLoad, with the item's own value in place of the
                // fill height.
                Vector3 V = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadCombination, subLoadCombinationKey, q, item) * (float)item.LoadValue * DirAnalisi * Vector3.Dot(DirT, GetNormalToVertex(DirT, item.IsProjected));
                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref V, an, q);
                load += V;
            }
            // An exactly zero sum, such as items that cancel, yields no load object.
            if (load.Length() == 0)
                return null;
            return new StaticLoad(LoadDistributionEnum.Area, TypeElem, Key, new Vector3[] { load, load, load }, null, GetLoadNodePoints());
        }

        /// <summary>
        /// Sum of a template's items for a combination: each item's value along its own direction
        /// (or the analysis direction in a seismic analysis), with its mass share.
        /// </summary>
        private Vector3 TemplateLoad(LoadTemplate template, LoadCombination loadComb, int subKey, SortedList<int, LoadCondition> LoadConditions,
            Analyses.Analysis an, bool isSeismicAnalysis, Vector3 dirAnalisi)
        {
            Vector3 load = Vector3.Zero;
            // Unlike UniformAreaLoad, there is no projection factor and no load-type filter here:
            // each item contributes coefficient × value × direction.
            foreach (LoadTemplateItem item in template.LoadtemplateItemList.Values)
            {
                LoadCondition lc = LoadConditions[item.IdLoadCondition];
                // dirAnalisi is overwritten per item outside a seismic analysis, so each item uses
                // its own direction.
                if (!isSeismicAnalysis)
                    dirAnalisi = item.Dir(this);
                Vector3 v = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadComb, subKey, lc, item) * item.LoadValue * dirAnalisi;
                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref v, an, lc);
                load += v;
            }
            return load;
        }

        /// <summary>
        /// Uniform line load of a template between the two line points; null when the template or
        /// combination is missing or the load is zero.
        /// </summary>
        public Element ComputeLineLoad(int LoadTemplateLineKey, Vector3[] LoadTemplateLinePoints, List<Node> NodeListVertex, Analyses.Analysis an,
            int LoadCombinationKey, int subLoadCombinationKey,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates,
            bool isSeismicAnalysis, Vector3 dirAnalisi)
        {
            if (!LoadTemplates.ContainsKey(LoadTemplateLineKey))
            {
                EventLoggerAndDebug.Logger.Log("Warning 100 in Vertex>ComputeLineLoad: LoadTemplate not found", EventLoggerAndDebug.DebugLevel.Medium);
                return null;
            }
            if (!LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                EventLoggerAndDebug.Logger.Log("Warning 200 in Vertex>ComputeLineLoad: LoadCombination not found", EventLoggerAndDebug.DebugLevel.Medium);
                return null;
            }
            Vector3 load = TemplateLoad(LoadTemplates[LoadTemplateLineKey], LoadCombinations[LoadCombinationKey], subLoadCombinationKey, LoadConditions, an, isSeismicAnalysis, dirAnalisi);
            // Line loads whose template sums to zero produce no load object.
            if (load.Length() == 0)
                return null;
            // Equal values at both end points make the line load uniform between the caller's two
            // points.
            return new StaticLoad(LoadDistributionEnum.Line, TypeElem, Key, new Vector3[] { load, load }, null, LoadTemplateLinePoints);
        }

        /// <summary>
        /// Point load of a template at the given point; null when the template or combination is
        /// missing.
        /// </summary>
        public Element ComputePointLoad(int LoadTemplatePointKey, Vector3 LoadTemplatePointPoint, List<Node> NodeListVertex, Analyses.Analysis an,
            int LoadCombinationKey, int subKey,
            SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates,
            bool isSeismicAnalysis, Vector3 dirAnalisi)
        {
            if (!LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                EventLoggerAndDebug.Logger.Log("Warning 100 in Vertex>ComputePointLoad: LoadCombinationKey not found", EventLoggerAndDebug.DebugLevel.Medium);
                return null;
            }
            if (!LoadTemplates.ContainsKey(LoadTemplatePointKey))
            {
                EventLoggerAndDebug.Logger.Log("Warning 200 in Vertex>ComputePointLoad: LoadTemplate not found", EventLoggerAndDebug.DebugLevel.Medium);
                return null;
            }
            // Unlike the area and line versions, the point load is returned even when the template
            // sums to zero.
            Vector3 load = TemplateLoad(LoadTemplates[LoadTemplatePointKey], LoadCombinations[LoadCombinationKey], subKey, LoadConditions, an, isSeismicAnalysis, dirAnalisi);
            return new StaticLoad(LoadDistributionEnum.Point, TypeElem, Key, new Vector3[] { load }, null, new Vector3[] { LoadTemplatePointPoint });
        }
        #endregion
    }
}
