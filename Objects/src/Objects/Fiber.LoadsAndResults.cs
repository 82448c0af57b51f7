/*
 * Converts user-defined loads on a four-node fiber quad into equivalent load vectors, and reads
 * back per-step results for fibers. ComputeLoad, ComputeLineLoad, ComputePointLoad and
 * ComputeSelfWeightLoad combine load-template items with combination coefficients into StaticLoad
 * objects whose Distribution is trapezoidal, linear or punctual. ComputeStaticLoad then integrates
 * such a load over the quad and adds the resulting forces to the element field P and to the
 * caller's running total. ComputeAffSlaved and PointAfference fill afference rows that tie degrees
 * of freedom to a master element or to an interface axis. GetForces and GetDisplacements sum the
 * database states of several fibers, projected on a coefficient vector, into one array indexed by
 * state position.
 */
using MatrixManager;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using DBManagement;
using EventLoggerAndDebug;
using ModelLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;


namespace Objects
{
    public partial class Fiber : ComputationalElement
    {
        /// <summary>
        /// Integrates the load SL over this quad and adds its force part into P and Fo. Each corner
        /// gets a 3x6 matrix: its first three columns are the identity and its last three are the
        /// cross-product matrix of the corner's arm from G. Multiplying a force by it therefore
        /// gives the force followed by its moment about G. The branch is chosen by SL.Distribution;
        /// a distribution matching none of the three leaves P_Temp at zero. nodes must hold at
        /// least four nodes in corner order.
        /// </summary>
        public void ComputeStaticLoad(List<Node> nodes, Loads.StaticLoad SL, ref Vector3 Fo)
        {
            var _ = Model.GetIstance().Collections;

            // The lock on P serialises concurrent calls that add into the same element's P; the
            // whole computation sits inside it, not only the final accumulation.
            lock (P)
            {
                // Collects the six components of this one load (three forces, three moments about
                // G) before they are merged into P.
                double[] P_Temp = new double[6];
                int i, j;
                float[] GaussCoordinate = new float[2];
                float[,] ForceMatrixQ1 = new float[3, 6];
                float[,] ForceMatrixQ2 = new float[3, 6];
                float[,] ForceMatrixQ3 = new float[3, 6];
                float[,] ForceMatrixQ4 = new float[3, 6];
                float[,] ForceMatrix = new float[3, 6];

                // Two-point Gauss-Legendre abscissae ±1/√3 (about ±0.57735). Both weights are 1,
                // which is why the sums below carry no weight factor.
                GaussCoordinate[0] = Convert.ToSingle(Math.Pow(3, 0.5)) / 3;
                GaussCoordinate[1] = -(Convert.ToSingle(Math.Pow(3, 0.5)) / 3);

                // Sets the left 3x3 block of every corner matrix to the identity, so the force
                // rows pass through unchanged.
                for (int k = 0; k < 3; k++)
                {
                    for (int h = 0; h < 3; h++)
                    {
                        if (k == h)
                        {
                            ForceMatrixQ1[k, h] = 1;
                            ForceMatrixQ2[k, h] = 1;
                            ForceMatrixQ3[k, h] = 1;
                            ForceMatrixQ4[k, h] = 1;
                        }
                        else
                        {
                            ForceMatrixQ1[k, h] = 0;
                            ForceMatrixQ2[k, h] = 0;
                            ForceMatrixQ3[k, h] = 0;
                            ForceMatrixQ4[k, h] = 0;
                        }
                    }
                }

                Vector3[] tempNodesPoint = new Vector3[4];
                for (int w = 0; w < 4; w++) { tempNodesPoint[w] = nodes[w].Point; }
                Operations.ComputeG(tempNodesPoint);
                // The right block is the skew matrix of r = node - G. With F as a row vector,
                // column 3 gives r.Y·F.Z - r.Z·F.Y, column 4 gives r.Z·F.X - r.X·F.Z and column 5
                // gives r.X·F.Y - r.Y·F.X, which are the components of r × F.
                ForceMatrixQ1[0, 3] = 0;
                ForceMatrixQ1[0, 4] = nodes[0].Z - G.Z;
                ForceMatrixQ1[0, 5] = -(nodes[0].Y - G.Y);
                ForceMatrixQ1[1, 3] = -(nodes[0].Z - G.Z);
                ForceMatrixQ1[1, 4] = 0;
                ForceMatrixQ1[1, 5] = nodes[0].X - G.X;
                ForceMatrixQ1[2, 3] = nodes[0].Y - G.Y;
                ForceMatrixQ1[2, 4] = -(nodes[0].X - G.X);
                ForceMatrixQ1[2, 5] = 0;

                ForceMatrixQ2[0, 3] = 0;
                ForceMatrixQ2[0, 4] = nodes[1].Z - G.Z;
                ForceMatrixQ2[0, 5] = -(nodes[1].Y - G.Y);
                ForceMatrixQ2[1, 3] = -(nodes[1].Z - G.Z);
                ForceMatrixQ2[1, 4] = 0;
                ForceMatrixQ2[1, 5] = nodes[1].X - G.X;
                ForceMatrixQ2[2, 3] = nodes[1].Y - G.Y;
                ForceMatrixQ2[2, 4] = -(nodes[1].X - G.X);
                ForceMatrixQ2[2, 5] = 0;

                ForceMatrixQ3[0, 3] = 0;
                ForceMatrixQ3[0, 4] = nodes[2].Z - G.Z;
                ForceMatrixQ3[0, 5] = -(nodes[2].Y - G.Y);
                ForceMatrixQ3[1, 3] = -(nodes[2].Z - G.Z);
                ForceMatrixQ3[1, 4] = 0;
                ForceMatrixQ3[1, 5] = nodes[2].X - G.X;
                ForceMatrixQ3[2, 3] = nodes[2].Y - G.Y;
                ForceMatrixQ3[2, 4] = -(nodes[2].X - G.X);
                ForceMatrixQ3[2, 5] = 0;

                ForceMatrixQ4[0, 3] = 0;
                ForceMatrixQ4[0, 4] = nodes[3].Z - G.Z;
                ForceMatrixQ4[0, 5] = -(nodes[3].Y - G.Y);
                ForceMatrixQ4[1, 3] = -(nodes[3].Z - G.Z);
                ForceMatrixQ4[1, 4] = 0;
                ForceMatrixQ4[1, 5] = nodes[3].X - G.X;
                ForceMatrixQ4[2, 3] = nodes[3].Y - G.Y;
                ForceMatrixQ4[2, 4] = -(nodes[3].X - G.X);
                ForceMatrixQ4[2, 5] = 0;

                // Plane coordinates of the four corners in the element's own frame. Nodes 0 and 1
                // sit on the X axis at ∓Length[0]/2. Node 2 is placed from node 1 using Length[1]
                // with Cos[1]/Sin[1], and node 3 from node 0 using Length[3] with Cos[0]/Sin[0].
                // Example: Length[0]=4, Length[1]=Length[3]=2, Cos=0 and Sin=1 give corners
                // (-2,0), (2,0), (2,2), (-2,2).
                float[] LocalX = new float[4];
                float[] LocalY = new float[4];
                LocalX[0] = -Convert.ToSingle(Length[0]) / 2;
                LocalY[0] = 0;
                LocalX[1] = Convert.ToSingle(Length[0]) / 2;
                LocalY[1] = 0;
                LocalX[2] = Convert.ToSingle(Length[0]) / 2 - Convert.ToSingle(Length[1]) * Convert.ToSingle(Cos[1]);
                LocalY[2] = Convert.ToSingle(Length[1]) * Convert.ToSingle(Sin[1]);
                LocalX[3] = -Convert.ToSingle(Length[0]) / 2 + Convert.ToSingle(Length[3]) * Convert.ToSingle(Cos[0]);
                LocalY[3] = Convert.ToSingle(Length[3]) * Convert.ToSingle(Sin[0]);

                float[,] PhiQ1 = new float[2, 2];
                float[,] PhiQ2 = new float[2, 2];
                float[,] PhiQ3 = new float[2, 2];
                float[,] PhiQ4 = new float[2, 2];

                float[,] QuadEp1 = new float[2, 2];

                float[,] QuadSp1 = new float[2, 2];
                float[,] QuadSp2 = new float[2, 2];
                float[,] QuadSp3 = new float[2, 2];

                float[,] ShapeFnE = new float[2, 2];
                float[,] ShapeFnS = new float[2, 2];

                float[,] ShapeFnEp = new float[2, 2];
                float[,] ShapeFnSp = new float[2, 2];

                float[,] SumEsF = new float[2, 2];
                float[,] SumEpF = new float[2, 2];
                float[,] SumSsF = new float[2, 2];
                float[,] SumSpF = new float[2, 2];

                float[,] Jacobian = new float[2, 2];

                // Area load: the four entries of SL.F are corner intensities. They are
                // interpolated bilinearly and integrated with a 2x2 Gauss rule in intrinsic
                // coordinates ξ = GaussCoordinate[i] and η = GaussCoordinate[j].
                if (SL.Distribution == LoadDistributionEnum.Trapezoidal_UserDefined)
                {
                    for (i = 0; i < 2; i++)   // chiamata della funzione integrale durante la quale ogni ciclo for "svolge" l'integrale
                    {
                        for (j = 0; j < 2; j++)
                        {
                            QuadEp1[i, j] = Thickness * ((1 - GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                                Thickness * ((1 + GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                                Thickness * ((1 + GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4) +
                                Thickness * ((1 - GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4);

                            // Bilinear shape functions N1=(1-ξ)(1-η)/4, N2=(1+ξ)(1-η)/4,
                            // N3=(1+ξ)(1+η)/4 and N4=(1-ξ)(1+η)/4 weight the corner loads. They
                            // sum to 1, so equal corner values give that same value at every
                            // point.
                            QuadSp1[i, j] = SL.F[0].X * ((1 - GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                           SL.F[1].X * ((1 + GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                           SL.F[2].X * ((1 + GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4) +
                           SL.F[3].X * ((1 - GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4);

                            QuadSp2[i, j] = SL.F[0].Y * ((1 - GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                           SL.F[1].Y * ((1 + GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                           SL.F[2].Y * ((1 + GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4) +
                           SL.F[3].Y * ((1 - GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4);

                            QuadSp3[i, j] = SL.F[0].Z * ((1 - GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                           SL.F[1].Z * ((1 + GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                           SL.F[2].Z * ((1 + GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4) +
                           SL.F[3].Z * ((1 - GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4);

                            // Derivatives of N1..N4 with respect to ξ; they depend only on η.
                            PhiQ1[i, j] = -(1 - GaussCoordinate[j]) / 4;
                            PhiQ2[i, j] = (1 - GaussCoordinate[j]) / 4;
                            PhiQ3[i, j] = (1 + GaussCoordinate[j]) / 4;
                            PhiQ4[i, j] = -(1 + GaussCoordinate[j]) / 4;

                            // Derivatives with respect to η, in corner order N1 (E), N2 (S), N3
                            // (Sp), N4 (Ep); they depend only on ξ.
                            ShapeFnE[i, j] = -(1 - GaussCoordinate[i]) / 4;
                            ShapeFnS[i, j] = -(1 + GaussCoordinate[i]) / 4;
                            ShapeFnSp[i, j] = (1 + GaussCoordinate[i]) / 4;
                            ShapeFnEp[i, j] = (1 - GaussCoordinate[i]) / 4;

                            // SumEpF and SumSpF are ∂x/∂ξ and ∂y/∂ξ; SumEsF and SumSsF are ∂x/∂η
                            // and ∂y/∂η. All four are built from the corner coordinates.
                            SumEpF[i, j] = LocalX[0] * PhiQ1[i, j] + LocalX[1] * PhiQ2[i, j] + LocalX[2] * PhiQ3[i, j] + LocalX[3] * PhiQ4[i, j];
                            SumEsF[i, j] = LocalX[0] * ShapeFnE[i, j] + LocalX[1] * ShapeFnS[i, j] + LocalX[2] * ShapeFnSp[i, j] + LocalX[3] * ShapeFnEp[i, j];

                            SumSpF[i, j] = LocalY[0] * PhiQ1[i, j] + LocalY[1] * PhiQ2[i, j] + LocalY[2] * PhiQ3[i, j] + LocalY[3] * PhiQ4[i, j];
                            SumSsF[i, j] = LocalY[0] * ShapeFnE[i, j] + LocalY[1] * ShapeFnS[i, j] + LocalY[2] * ShapeFnSp[i, j] + LocalY[3] * ShapeFnEp[i, j];

                            // Determinant of the Jacobian, which maps dξ dη to plane area. For the
                            // 4 x 2 rectangle above it is 4·2/4 = 2 at every Gauss point. The four
                            // points then sum to the area 8, so a uniform corner intensity q
                            // yields a total force of 8q.
                            Jacobian[i, j] = SumEpF[i, j] * SumSsF[i, j] - SumEsF[i, j] * SumSpF[i, j];

                            // Interpolates the corner matrices at the Gauss point. The identity
                            // block stays the identity, and the moment block becomes the skew
                            // matrix of the interpolated arm from G.
                            for (int k = 0; k < 3; k++)
                            {
                                for (int n = 0; n < 6; n++)
                                {
                                    ForceMatrix[k, n] = ForceMatrixQ1[k, n] * ((1 - GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                                    ForceMatrixQ2[k, n] * ((1 + GaussCoordinate[i]) * (1 - GaussCoordinate[j]) / 4) +
                                    ForceMatrixQ3[k, n] * ((1 + GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4) +
                                    ForceMatrixQ4[k, n] * ((1 - GaussCoordinate[i]) * (1 + GaussCoordinate[j]) / 4);
                                }
                            }

                            // Adds the force at this Gauss point and its moment about G, scaled by
                            // the Jacobian; each of the four (i, j) pairs contributes once.
                            for (int q = 0; q < 6; q++)
                            {
                                P_Temp[q] = P_Temp[q] + ((QuadSp1[i, j] * ForceMatrix[0, q] + QuadSp2[i, j] * ForceMatrix[1, q] + QuadSp3[i, j] * ForceMatrix[2, q]) * Jacobian[i, j]);
                            }
                        }
                    }
                }

                else if (SL.Distribution == LoadDistributionEnum.Linear_UserDefined)
                {
                    // Line load: SL.Points holds the two ends of the segment and SL.F the
                    // intensities at those ends, varying linearly between them.
                    Vector2[] PointLoc = new Vector2[2];
                    Vector3[] PointG = new Vector3[2];
                    Vector2[] xi = new Vector2[2];

                    for (i = 0; i < 2; i++)
                    {
                        // Ends are taken into the element frame and only X and Y are kept, so any
                        // offset normal to the plane is dropped.
                        PointG[i] = ReferenceSystem.GetVector3InLocalReferenceSystem(SL.Points[i]);
                        PointLoc[i].X = PointG[i].X;
                        PointLoc[i].Y = PointG[i].Y;
                    }
                    for (i = 0; i < 2; i++)
                    {
                        // Subtracts half of Length[0] from X. LocalX and LocalY, which these
                        // values are compared with below, place nodes 0 and 1 at ∓Length[0]/2.
                        PointLoc[i].X = PointLoc[i].X - (Convert.ToSingle(Length[0] / 2));
                    }

                    // A frame with this element's axes but with its origin at the midpoint of
                    // nodes 0 and 1. It maps the shifted plane coordinates back to global points
                    // so the segment length can be measured in space.
                    ReferenceSystem SL_System = new ReferenceSystem();
                    SL_System.e1 = this.ReferenceSystem.e1;
                    SL_System.e2 = this.ReferenceSystem.e2;
                    SL_System.e3 = this.ReferenceSystem.e3;
                    SL_System.Origin = (nodes[0].Point + nodes[1].Point) / 2;

                    Vector3[] segmentEnds = new Vector3[2];
                    for (i = 0; i < 2; i++)
                    {
                        segmentEnds[i] = SL_System.GetVector3InGlobalReferenceSystem(new Vector3(PointLoc[i], 0));
                    }

                    Vector3[] FibrePoint = new Vector3[4];

                    for (j = 0; j < 4; j++)
                    {
                        FibrePoint[j] = nodes[j].Point;
                    }

                    float[] Epsilon = new float[2];
                    float[] Nu = new float[2];
                    float[] ShapeFnEpsilon = new float[2];
                    float[] ShapeFnNu = new float[2];
                    int[] TestPoint = new int[2];

                    for (j = 0; j < 2; j++)
                    {
                        TestPoint[j] = 0;
                    }

                    for (i = 0; i < 2; i++)
                    {
                        Operations.GetIntrinsecCoordinates(out xi[i].X, out xi[i].Y, FibrePoint, segmentEnds[i], (float)0.001);

                        for (j = 0; j < 4; j++)
                        {
                            // An end lying within ToleranceNode of a corner in both X and Y takes
                            // that corner's intrinsic coordinates directly: node 0 (-1,-1), node 1
                            // (1,-1), node 2 (1,1), node 3 (-1,1). TestPoint records the match.
                            if (Math.Abs(PointLoc[i].X - LocalX[j]) < Operations.ToleranceNode && Math.Abs(PointLoc[i].Y - LocalY[j]) < Operations.ToleranceNode)
                            {
                                if (j == 0 || j == 3) Epsilon[i] = -1;
                                if (j == 1 || j == 2) Epsilon[i] = 1;

                                if (j == 0 || j == 1) Nu[i] = -1;
                                if (j == 2 || j == 3) Nu[i] = 1;

                                TestPoint[i] = 1;
                            }
                        }
                    }

                    for (i = 0; i < 2; i++)
                    {
                        xi[i].X = PointLoc[0].X * (1 - GaussCoordinate[i]) / 2 + PointLoc[1].X * (1 + GaussCoordinate[i]) / 2;
                        xi[i].Y = PointLoc[0].Y * (1 - GaussCoordinate[i]) / 2 + PointLoc[1].Y * (1 + GaussCoordinate[i]) / 2;
                    }

                    // The factor segmentLength/2 below is the 1-D Jacobian
                    // from the parameter range [-1,1] to the segment.
                    float segmentLength = (segmentEnds[1] - segmentEnds[0]).Length();

                    for (i = 0; i < 2; i++)
                    {
                        // Ends that matched no corner get their intrinsic coordinates from the
                        // inverse mapping against LocalX/LocalY, with tolerance 0.001.
                        if (TestPoint[i] == 0) Operations.GetIntrinsecCoordinates(out Epsilon[i], out Nu[i], LocalX, LocalY, PointLoc[i], (float)0.001);
                    }

                    Vector3[] SLpoint = new Vector3[2];

                    // Two-point Gauss rule along the segment with parameter t =
                    // GaussCoordinate[i]. The end forces are interpolated linearly with weights
                    // (1-t)/2 and (1+t)/2.
                    for (i = 0; i < 2; i++)
                    {
                        SLpoint[i].X = SL.F[0].X * ((1 - GaussCoordinate[i]) / 2) + SL.F[1].X * ((1 + GaussCoordinate[i]) / 2);
                        SLpoint[i].Y = SL.F[0].Y * ((1 - GaussCoordinate[i]) / 2) + SL.F[1].Y * ((1 + GaussCoordinate[i]) / 2);
                        SLpoint[i].Z = SL.F[0].Z * ((1 - GaussCoordinate[i]) / 2) + SL.F[1].Z * ((1 + GaussCoordinate[i]) / 2);

                        // The intrinsic coordinates of the Gauss point are interpolated linearly
                        // between those of the two ends.
                        ShapeFnEpsilon[i] = Epsilon[0] * (1 - GaussCoordinate[i]) / 2 + Epsilon[1] * (1 + GaussCoordinate[i]) / 2;
                        ShapeFnNu[i] = Nu[0] * (1 - GaussCoordinate[i]) / 2 + Nu[1] * (1 + GaussCoordinate[i]) / 2;

                        for (int k = 0; k < 3; k++)
                        {
                            for (int w = 0; w < 6; w++)
                            {
                                // Evaluates the corner matrices at that intrinsic point, using the
                                // same bilinear shape functions as the area branch.
                                ForceMatrix[k, w] = ForceMatrixQ1[k, w] * ((1 - ShapeFnEpsilon[i]) * (1 - ShapeFnNu[i]) / 4) +
                                    ForceMatrixQ2[k, w] * ((1 + ShapeFnEpsilon[i]) * (1 - ShapeFnNu[i]) / 4) +
                                    ForceMatrixQ3[k, w] * ((1 + ShapeFnEpsilon[i]) * (1 + ShapeFnNu[i]) / 4) +
                                    ForceMatrixQ4[k, w] * ((1 - ShapeFnEpsilon[i]) * (1 + ShapeFnNu[i]) / 4);
                            }
                        }

                        for (int k = 0; k < 6; k++)
                        {
                            // segmentLength/2 weights each of the two points. Example: a constant
                            // intensity F along a 3-unit segment gives 2·(1.5·F) = 3F in the force
                            // rows.
                            P_Temp[k] = P_Temp[k] + segmentLength / 2 * (SLpoint[i].X * ForceMatrix[0, k] + SLpoint[i].Y * ForceMatrix[1, k] + SLpoint[i].Z * ForceMatrix[2, k]);
                        }
                    }

                    // Distance of the centroid of a trapezoidal diagram from Points[0], based on
                    // the end magnitudes: d/3·(2|F1|+|F0|)/(|F1|+|F0|). Equal ends give d/2; |F0|
                    // = 0 gives 2d/3.
                    float dx = Vector3.Distance(SL.Points[0], SL.Points[1]) / 3 * (2 * SL.F[1].Length() + SL.F[0].Length()) / (SL.F[1].Length() + SL.F[0].Length());
                    // Resultant application point, stepped from Points[0] towards Points[1] by
                    // that distance.
                    Vector3 VecPointG = SL.Points[0] + dx * Vector3.Normalize(SL.Points[1] - SL.Points[0]);
                    // Resultant force: the mean end force times the distance between the two
                    // PointG ends.
                    Vector3 VecForce = (SL.F[0] + SL.F[1])/2*Vector3.Distance(PointG[0], PointG[1]);
                    // Moment of that resultant about G; it is added on top of the moments already
                    // integrated into P_Temp[3..5].
                    Vector3 momentAboutG = Vector3.Cross(VecPointG - G, VecForce);
                    
                    P_Temp[3] = P_Temp[3] + momentAboutG.X;
                    P_Temp[4] = P_Temp[4] + momentAboutG.Y;
                    P_Temp[5] = P_Temp[5] + momentAboutG.Z;
                }

                else if (SL.Distribution == LoadDistributionEnum.Punctual_UserDefined)
                {
                    float epsilon = 0;
                    float nu = 0;

                    Vector2 SLPoint;

                    // Point load: its position is projected on e1 and e2 relative to the midpoint
                    // of nodes 0 and 1, which is where LocalX/LocalY put their origin.
                    SLPoint.X = Vector3.Dot(SL.Points[0] - (nodes[0].Point + nodes[1].Point) / 2, ReferenceSystem.e1);
                    SLPoint.Y = Vector3.Dot(SL.Points[0] - (nodes[0].Point + nodes[1].Point) / 2, ReferenceSystem.e2);

                    int Check = 0;

                    for (int k = 0; k < 4; k++)
                    {
                        // A point within 0.00001 of a corner in both coordinates takes that
                        // corner's intrinsic coordinates. This branch uses that fixed tolerance
                        // rather than ToleranceNode.
                        if (Math.Abs(SLPoint.X - LocalX[k]) < 0.00001 && Math.Abs(SLPoint.Y - LocalY[k]) < 0.00001)
                        {
                            //Means that the point of pressure is already a node --> no need to find isoparametric coordinates
                            if (k == 0 || k == 3) epsilon = -1;
                            if (k == 1 || k == 2) epsilon = 1;

                            if (k == 0 || k == 1) nu = -1;
                            if (k == 2 || k == 3) nu = 1;

                            Check = 1;
                        }
                    }

                    if (Check == 0)
                    {
                        // Otherwise the inverse mapping against LocalX/LocalY finds epsilon and
                        // nu, with tolerance 0.001.
                        Operations.GetIntrinsecCoordinates(out epsilon, out nu, LocalX, LocalY, SLPoint, (float)0.001);
                    }

                    for (i = 0; i < 3; i++)
                    {
                        for (int k = 0; k < 6; k++)
                        {
                            // Concentrated force: the corner matrices are interpolated at the
                            // point and applied once, with no Jacobian and no Gauss weight.
                            ForceMatrix[i, k] = ForceMatrixQ1[i, k] * ((1 - epsilon) * (1 - nu) / 4) +
                            ForceMatrixQ2[i, k] * ((1 + epsilon) * (1 - nu) / 4) +
                            ForceMatrixQ3[i, k] * ((1 + epsilon) * (1 + nu) / 4) +
                            ForceMatrixQ4[i, k] * ((1 - epsilon) * (1 + nu) / 4);
                        }
                    }

                    for (int k = 0; k < 6; k++)
                    {
                        // Only SL.F[0] is used, since a point load carries a single force vector.
                        P_Temp[k] = P_Temp[k] + SL.F[0].X * ForceMatrix[0, k] + SL.F[0].Y * ForceMatrix[1, k]
                        + SL.F[0].Z * ForceMatrix[2, k];
                    }
                }

                // Only the three force components reach P and Fo. P[3..5] are reset to zero on
                // every call, so the moments computed above are not kept in P.
                P[0] = P[0] + P_Temp[0];
                P[1] = P[1] + P_Temp[1];
                P[2] = P[2] + P_Temp[2];
                P[3] = 0;
                P[4] = 0;
                P[5] = 0;

                // Fo is a running total owned by the caller; each call adds the force of one load,
                // cast to float.
                Fo.X += (float)P_Temp[0];
                Fo.Y += (float)P_Temp[1];
                Fo.Z += (float)P_Temp[2];
            }
        }

        /// <summary>
        /// Builds a trapezoidal area load for the fiber's own weight, or returns null when the
        /// material's Gamma is zero. Every corner gets Thickness·Gamma·dir, so after
        /// ComputeStaticLoad integrates it the total is Thickness·Gamma·area·dir. dir is not
        /// normalised and scales the result. Example: Thickness 0.2, Gamma 25 and dir (0,0,-1) give
        /// (0,0,-5) at each corner.
        /// </summary>
        public Element ComputeSelfWeightLoad(Vector3 dir)
        {
            var c = Model.GetIstance().Collections;

            Element selfWeightLoad = null;

            // The template stored under MaterialKey must be a Material.FiberMaterial; any other
            // type makes the cast throw.
            float gamma = ((Material.FiberMaterial)c.Templates[MaterialKey]).Gamma;

            if (gamma != 0)
            {
                var forceVettor = new Vector3[4];
                var tempNodesPoint = new Vector3[4];
                
                for (int i = 0; i < 4; i++)
                {
                    // Corner points come from the global node collection through NodeKeys, in
                    // NodeKeys order.
                    tempNodesPoint[i] = c.Nodes.Get(NodeKeys[i]).GetAs<Node>().Point;
                    forceVettor[i] += Thickness * gamma * dir; 
                }
                selfWeightLoad = new Loads.StaticLoad(LoadDistributionEnum.Trapezoidal_UserDefined, ElementTypeEnum.Fiber, Key,
                                                      forceVettor, null, tempNodesPoint);
            }

            return selfWeightLoad;
        }

        /// <summary>
        /// Note that DirAnalisi is not unitary, it acts as a scale factor
        /// </summary>
        public Element ComputeLoad(int LoadTemplateAreaKey, List<Node> NodeListFiber, Analyses.Analysis an, int LoadCombinationKey,
            int subLoadCombinationKey, Vector3 DirAnalisi, bool isSeismicAnalysis, SortedList<int, Loads.LoadCombination> LoadCombinations,
            SortedList<int, Loads.LoadCondition> LoadConditions,
            SortedList<int, Loads.LoadTemplate> LoadTemplates)
        {
            var c = Model.GetIstance().Collections;

            Element Load = null;

            var ForceVettor = new Vector3[4];
            var TempNodesPoint = new Vector3[4];

            // Copio i nodi della quad per utilizzarli nella definizione del carico
            int i = 0;
            // NodeListFiber must hold at most four nodes; a fifth would index past TempNodesPoint.
            foreach (Node item in NodeListFiber)
            {
                TempNodesPoint[i] = item.Point;
                i++;
            }

            Loads.LoadCombination LoadCombination = null;

            // Find the load combination
            if (LoadCombinations.ContainsKey(LoadCombinationKey)) LoadCombination = LoadCombinations[LoadCombinationKey];
            else
            {
                // A missing combination is logged and yields null. A missing LoadTemplateAreaKey
                // or load-condition key below throws from the SortedList indexer instead.
                Logger.Log("Warning 200 in FiberOperations>ComputeLoad: LoadCombination not found", DebugLevel.Normal);
                return null;
            }

            // For ogni LoadTemplate c'è un solo LoadtemplateItem, in quanto la pressione è unica in modulo
            SortedList<int, Loads.LoadTemplateItem> LoadtemplateItemList = LoadTemplates[LoadTemplateAreaKey].LoadtemplateItemList;

            // The body reads i only to store into ForceVettor[i], so each corner receives a sum of
            // the same items computed the same way, describing a uniform pressure.
            for (i = 0; i < 4; i++)
            {
                // Per ogni LoadtemplateItem
                foreach (Loads.LoadTemplateItem LoadtemplateItem in LoadtemplateItemList.Values)
                {
                    // Prendo la LoadCondition associata
                    Loads.LoadCondition LC = LoadConditions[LoadtemplateItem.IdLoadCondition];
                    
                    //Get force direction
                    Vector3 dir = LoadtemplateItem.Dir(this);
                    // In a non-seismic analysis, the item's own direction replaces DirAnalisi. In
                    // a seismic one, the passed DirAnalisi is kept for every item as a scaling
                    // vector.
                    if (!isSeismicAnalysis) DirAnalisi = dir;

                    // Applico il carico
                    Vector3 loadValue = CommonObjectManagement.LoadTemplateManager.GetCoefficient(LoadCombination, subLoadCombinationKey, LC,
                            LoadtemplateItem) *
                            (float)LoadtemplateItem.LoadValue *
                            DirAnalisi *
                            Vector3.Dot(dir, Normal);

                    // Compute in case an IAnalysable
                    CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref loadValue, an, LC);

                    // loadValue includes Vector3.Dot(dir, Normal), so only the part of the item
                    // direction along the element normal counts. An item whose dir is
                    // perpendicular to Normal adds zero.
                    ForceVettor[i] += loadValue;
                }
            }

            // Carico significativo per la creazione del LoadDistribution
            if (ForceVettor[0].Length() + ForceVettor[1].Length() + ForceVettor[2].Length() + ForceVettor[3].Length() > 0)
            {
                // A StaticLoad is created only when some corner force is non-zero; otherwise null
                // is returned.
                Load = new Loads.StaticLoad(LoadDistributionEnum.Trapezoidal_UserDefined, ElementTypeEnum.Fiber, Key, ForceVettor, null, TempNodesPoint);
            }

            return Load;
        }

        /// <summary>
        /// Same accumulation as ComputeLoad, but for the two ends of a template line and without
        /// the normal projection. It produces a Linear_UserDefined load whose points are
        /// LoadTemplateLinePoints, of which ComputeStaticLoad reads the first two. The combination
        /// is passed in directly rather than looked up.
        /// </summary>
        public Element ComputeLineLoad(int LoadTemplateLineKey, Vector3[] LoadTemplateLinePoints, List<Node> NodeListQuad,
            Analyses.Analysis an, Loads.LoadCombination loadComb, int subLoadCombinationKey, Vector3 dirAnalisi, bool isSeismicAnalysis,
            SortedList<int, Loads.LoadCombination> LoadCombinations,
            SortedList<int, Loads.LoadCondition> LoadConditions, SortedList<int, Loads.LoadTemplate> LoadTemplates)
        {

            Element Load = null;


            var ForceVettor = new Vector3[2];

            Loads.LoadTemplate LoadTemplateDBClass = null;

            // A missing template is logged and yields null, while a missing condition key in
            // LoadConditions throws.
            if (LoadTemplates.ContainsKey(LoadTemplateLineKey)) LoadTemplateDBClass = LoadTemplates[LoadTemplateLineKey];
            else
            {
                Logger.Log("Warning 100 in FiberOperations>ComputeLineLoad: LoadTemplateDBClass not found", DebugLevel.Normal);
                return null;
            }

            SortedList<int, Loads.LoadTemplateItem> LoadtemplateItemList = LoadTemplateDBClass.LoadtemplateItemList;

            for (int i = 0; i < 2; i++)
            {
                // Per ogni LoadtemplateItem
                foreach (Loads.LoadTemplateItem LoadtemplateItem in LoadtemplateItemList.Values)
                {
                    // Prendo la LoadCondition associata
                    Loads.LoadCondition LC = LoadConditions[LoadtemplateItem.IdLoadCondition];

                    // Adesso moltiplico per il carico significativo
                    Vector3 dir = LoadtemplateItem.Dir(this);
                    // Same direction rule as in ComputeLoad: non-seismic analyses use each item's
                    // own direction.
                    if (!isSeismicAnalysis) dirAnalisi = dir;

                    Vector3 loadValue = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadComb, subLoadCombinationKey, LC,
                        LoadtemplateItem) * LoadtemplateItem.LoadValue * dirAnalisi;

                    // Compute in case an Analysable
                    CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref loadValue, an, LC);

                    // Both ends receive the same sum, so the resulting line load is constant along
                    // the segment.
                    ForceVettor[i] += loadValue;
                }
            }

            // Carico significativo per la creazione del LoadDistribution
            if (ForceVettor[0].Length() + ForceVettor[1].Length() > 0)
            {
                // When both end sums are zero, no load is created and null is returned.
                Load = new Loads.StaticLoad(LoadDistributionEnum.Linear_UserDefined, ElementTypeEnum.Fiber, Key, ForceVettor,
                    null, LoadTemplateLinePoints);
            }

            ForceVettor = null;

            return Load;
        }

        /// <summary>
        /// Single-point version: sums every template item into one force and always returns a
        /// Punctual_UserDefined load at LoadTemplatePointPoint, even when the sum is zero.
        /// </summary>
        public Element ComputePointLoad(int LoadTemplatePointKey, Vector3 LoadTemplatePointPoint, List<Node> NodeListFiber, Analyses.Analysis an,
            int LoadCombinationKey, int subKey, Vector3 dirAnalisi, bool isSeismicAnalysis,
            SortedList<int, Loads.LoadCombination> LoadCombinations, SortedList<int, Loads.LoadCondition> LoadConditions, SortedList<int,
            Loads.LoadTemplate> LoadTemplates)
        {

            Element Load = null;

            var ForceVettor = new Vector3[1];
            var TempPt = new Vector3[1];

            Loads.LoadCombination LoadCombination = null;

            // Find the load combination
            if (LoadCombinations.ContainsKey(LoadCombinationKey)) LoadCombination = LoadCombinations[LoadCombinationKey];
            else
            {
                // A missing combination or template is logged and yields null, but a missing
                // condition key throws.
                Logger.Log("Warning 100 in FiberOperations>ComputePointLoad: LoadCombinationKey not found", DebugLevel.Normal);
                return null;
            }

            TempPt[0] = LoadTemplatePointPoint;

            // Find the load template
            Loads.LoadTemplate LoadTemplateClass = null;

            if (LoadTemplates.ContainsKey(LoadTemplatePointKey)) LoadTemplateClass = LoadTemplates[LoadTemplatePointKey];
            else
            {
                Logger.Log("Warning 200 in FiberOperations>ComputePointLoad: LoadTemplate not found", DebugLevel.Normal);
                return null;
            }

            // Find load value e direction
            foreach (Loads.LoadTemplateItem LoadtemplateItem in LoadTemplateClass.LoadtemplateItemList.Values)
            {
                // Find the load condition
                Loads.LoadCondition LC = LoadConditions[LoadtemplateItem.IdLoadCondition];

                Vector3 dir = LoadtemplateItem.Dir(this);
                // Same direction rule as the other builders.
                if (!isSeismicAnalysis) dirAnalisi = dir;

                Vector3 loadValue = CommonObjectManagement.LoadTemplateManager.GetCoefficient(LoadCombination, subKey, LC, LoadtemplateItem) *
                                   LoadtemplateItem.LoadValue * dirAnalisi;

                // Compute in case an Analysable
                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref loadValue, an, LC);

                ForceVettor[0] += loadValue;
            }

            //Creation of Loadistribution
            Load = new Loads.StaticLoad(LoadDistributionEnum.Punctual_UserDefined, ElementTypeEnum.Fiber, Key, ForceVettor, null, TempPt);

            //return the pointer to the Loaddistribution
            return Load;
        }

        /// <summary>
        /// For a slave fiber, copies the master's afference rows so its degrees of freedom follow
        /// the master's. It returns 0 in that case and also for non-slave fibers, which are left
        /// untouched. Only when the master cannot be found does it fall back to its own afferences
        /// via AfferenceMatrix.ComputeAff(Aff, gdl, ...) and return GetDimAffTot().
        /// </summary>
        public override int ComputeAffSlaved(int gdl)
        {
            var c = Model.GetIstance().Collections;

            // Io devo eliminare le afferenze secondarie e pongo uguali alle principali parallelamente a tutte le afferenze relative a tutti i gradi di libertà
            if (IsSlave())
            {
                // The as cast means a found element that is not a ComputationalElement is handled
                // like a missing master.
                var MasterElement = c.TryGetElement(MasterElementKey, MasterElementType) as ComputationalElement;
                if (MasterElement == null)
                {
                    Logger.Log("Unable to apply internal constraint for Fiber element " + Name + " because it's missing master element "
                               + MasterElementType.ToString() + " " + MasterElementKey.ToString(),
                        DebugLevel.Minimum);

                    AfferenceMatrix.ComputeAff(Aff, gdl, GetDimAffTot());
                    return GetDimAffTot();
                }

                // Rows are re-initialised before the copy. Only entry 0 (gdl and alfa) of each
                // master row is taken, and the master must have at least GetDimAffTot() rows.
                AfferenceMatrix.Init(Aff, GetDimAffTot());
                for (int i = 0; i < GetDimAffTot(); i++)
                {
                    Aff[i].Add_Gdl(MasterElement.Aff[i].Read_Gdl(0));
                    Aff[i].Add_Alfa(MasterElement.Aff[i].Read_Alfa(0));
                }
            }

            return 0;
        }

        /// <summary>
        /// Fills aff with the six coefficients that FindAff_p_v yields for index k, point n and one
        /// axis of the interface frame chosen by DirLoc: 1 gives e1, 2 gives e2 and 3 gives e3. Any
        /// other DirLoc leaves all coefficients at zero. It always returns true.
        /// </summary>
        public bool PointAfference(Vector3 n, int k, ref AfferenceMatrix aff, Element Int, int DirLoc)
        {
            var c = Model.GetIstance().Collections;

            // Int must be an Interface, or this cast throws InvalidCastException.
            Int = (Interface)Int;

            var coefficients = new double[6];
            var aff_row = new double[6];

            if (DirLoc == 2)
                FindAff_p_v(k, n, Int.ReferenceSystem.e2, ref coefficients);

            else if (DirLoc == 1)
                FindAff_p_v(k, n, Int.ReferenceSystem.e1, ref coefficients);

            else if (DirLoc == 3)
                FindAff_p_v(k, n, Int.ReferenceSystem.e3, ref coefficients);

            // aff is built from the six coefficients.
            aff.SetFromCoefficients(coefficients, 6);

            return true;
        }

        /// <summary>
        /// Sums interface states for one analysis, combination and step. It covers every fiber in
        /// elements and every interface that constrains it. Each state force is rotated to global
        /// axes and dotted with coeff[0..2], and values[i] adds the i-th state of all those
        /// interfaces. Example: coeff (0,0,1) gives the summed global Z force per state index.
        /// values stays null when the model has no interfaces or no interface constrains any
        /// element.
        /// </summary>
        internal static void GetForces(List<Element> elements, int AnalysisKey, int Combination, int Step, double[] coeff, out double[] values)
        {
            var c = Model.GetIstance().Collections;

            values = null;

            // Recupero risultati dal database
            if (c.Interfaces.Count == 0) return;

            Vector3 v;

            for (int j = 0; j < elements.Count(); j++)
            {
                var masterFiber = elements[j] as Fiber;

                // AsParallel parallelises only the filter; foreach consumes its results on the
                // calling thread, so the additions into values do not run concurrently. An element
                // that is not a Fiber is passed as null to IsElementConstrained.
                foreach (var thisInterface in c.Interfaces.Collection.Values.Cast<Interface>()
                             .Where(i => i.IsElementConstrained(masterFiber)).AsParallel())
                {
                    // carico i risultati dal data base solo se necessario (ovvero li recupero uno alla volta
                    // questo fa si che venda recuperato solo un insieme di pochi elementi ad uno stesso parent
                    // gli elementi non necessari durante la lettura vengono subito eliminati
                    var interfaces = DatabaseManager.database.GetByStepParent<InterfaceState>(DatabaseBase.Tables.InterfaceStates,
                          AnalysisKey, Combination, Step, thisInterface.Key)
                        .ToList();

                    // inizializzo il risultato a zero se non è mai stato definito
                    if (values == null) values = new double[interfaces.Count];

                    // values is sized by the first state list read. A longer later list indexes
                    // past its end, and a shorter one adds only to the first entries.
                    for (int i = 0; i < interfaces.Count; i++)
                    {
                        // Forces are stored in the interface's frame; the rotation alone, with no
                        // translation, brings them to global axes.
                        v = thisInterface.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(interfaces[i].Forces);
                        values[i] += v.X * coeff[0] + v.Y * coeff[1] + v.Z * coeff[2];
                    }
                }
            }
        }

        /// <summary>
        /// Like GetForces, but reads each fiber's own FiberStates and projects U[0..2] on coeff
        /// without any rotation. values stays null for an empty list and is sized by the first
        /// fiber's state count, so later fibers must not have more states. Every element must be a
        /// Fiber, otherwise masterFiber.Key throws NullReferenceException.
        /// </summary>
        internal static void GetDisplacements(List<Element> elements, int AnalysisKey, int Combination, int Step, double[] coeff, out double[] values)
        {
            values = null;

            for (int j = 0; j < elements.Count(); j++)
            {
                var masterFiber = elements[j] as Fiber;
                // post elaborazioni efficiente
                var fiberStates = DatabaseManager.database.GetByStepParent<ElementStates.FiberState>(DatabaseBase.Tables.FiberStates,
                      AnalysisKey, Combination, Step, masterFiber.Key)
                    .ToList();

                if (values == null) values = new double[fiberStates.Count];

                for (int i = 0; i < fiberStates.Count; i++)
                {
                    // values[i] accumulates the i-th state of every fiber. Example: coeff (1,0,0)
                    // gives the summed U[0] per state index.
                    values[i] += fiberStates[i].U[0] * coeff[0] + fiberStates[i].U[1] * coeff[1] + fiberStates[i].U[2] * coeff[2];
                }
            }
        }


    }
}
