/*
 * Turns loads on a four-node quad element into equivalent generalized loads, and builds quad load
 * records from self weight, vault fill and area load templates. ComputeStaticLoadInternal maps a
 * StaticLoad that is spread over the area, along a segment or at a point into seven generalized
 * components. It does this by weighting the load with a bilinear blend of four per-node 3x7
 * matrices, and ComputeStaticLoad adds the result into P under a lock. The Compute…Load builders
 * read nodes and material from the Model singleton's collections and scale each template item by
 * its combination coefficient through LoadTemplateManager. Each returns a new Area StaticLoad
 * holding one vector per node, or null when nothing applies, and GetNormalToQuad supplies the
 * projection factor they multiply by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using EventLoggerAndDebug;
using Objects.Analyses;
using Objects.Loads;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using Objects.Material;
using CommonObjectManagement;
using ModelManagement;
using ModelLibrary;

namespace Objects
{
    public partial class Quad : ComputationalElement
    {
        /// <summary>
        /// Returns seven generalized loads for SL on this quad: three force components, three
        /// moments about G in the first three slots' axes, and a seventh term. Each comes from the
        /// work of the load against N, the per-node 3x7 matrices blended with bilinear shape
        /// functions. nodes must hold at least four entries in element order. A distribution other
        /// than Area, Line or Point gives all zeros.
        /// </summary>
        public virtual double[] ComputeStaticLoadInternal(List<Node> nodes, StaticLoad SL)
        {
            Quad quad = this;
            //Equivalent forces and torque array
            double[] StaticLoad = new double[7];
            //array with corrdinates of the Integration Points
            int i;
            float[] ip = new float[2];
            // Two-point Gauss abscissae ±1/√3. Their weights are 1, so the sums below multiply by
            // the Jacobian only.
            ip[0] = 1.0f * Convert.ToSingle(Math.Pow(3.0, 0.5)) / 3.0f;
            ip[1] = -1.0f * Convert.ToSingle(Math.Pow(3.0, 0.5)) / 3.0f;
            // ar, a1, a2 and a3 belong to nodes 0 to 3. Row l, column i gives the displacement in
            // global direction l caused by a unit value of generalized freedom i. N holds their
            // blend at the current evaluation point.
            var ar = new float[3, 7];
            var a1 = new float[3, 7];
            var a2 = new float[3, 7];
            var a3 = new float[3, 7];
            var a4 = new float[3, 7];
            var N = new float[3, 7];
            int k;
            int j;
            // Only the 3x3 translation block is set here; columns 3 to 6 keep the array default of
            // zero until filled below. Because every matrix has the identity there and the shape
            // functions sum to 1, N's first three columns are always the identity, so
            // StaticLoad[0..2] is the total applied force.
            for (k = 0; k < 3; k++)
            {
                for (j = 0; j < 3; j++)
                {
                    if (k == j)
                    {
                        ar[k, j] = 1;
                        a1[k, j] = 1;
                        a2[k, j] = 1;
                        a3[k, j] = 1;
                    }
                    else
                    {
                        ar[k, j] = 0;
                        a1[k, j] = 0;
                        a2[k, j] = 0;
                        a3[k, j] = 0;
                    }
                }
            }
            //local node coordinates
            var p = new Vector3[4];
            k = 0;
            while (k < 4)
            {
                p[k] = nodes[k].Point;
                k += 1;
            }
            // Columns 3 to 5 encode θ × r with r = node − G. For example, row 0 is (0, r.Z, −r.Y),
            // which gives u.X = θY·rZ − θZ·rY, so a moment slot collects the load's moment about
            // G. Column 6 stays zero for nodes 0 and 1.
            ar[0, 3] = 0;
            ar[0, 4] = (nodes[0].Z - quad.G.Z);
            ar[0, 5] = -(nodes[0].Y - quad.G.Y);
            ar[0, 6] = 0;
            ar[1, 3] = -(nodes[0].Z - quad.G.Z);
            ar[1, 4] = 0;
            ar[1, 5] = (nodes[0].X - quad.G.X);
            ar[1, 6] = 0;
            
            ar[2, 3] = (nodes[0].Y - quad.G.Y);
            ar[2, 4] = -(nodes[0].X - quad.G.X);
            ar[2, 5] = 0;
            ar[2, 6] = 0;
            a1[0, 3] = 0;
            a1[0, 4] = (nodes[1].Z - quad.G.Z);
            a1[0, 5] = -(nodes[1].Y - quad.G.Y);
            a1[0, 6] = 0;
            a1[1, 3] = -(nodes[1].Z - quad.G.Z);
            a1[1, 4] = 0;
            a1[1, 5] = (nodes[1].X - quad.G.X);
            a1[1, 6] = 0;
         
            a1[2, 3] = (nodes[1].Y - quad.G.Y);
            a1[2, 4] = -(nodes[1].X - quad.G.X);
            a1[2, 5] = 0;
            a1[2, 6] = 0;
            a2[0, 3] = 0;
            a2[0, 4] = (nodes[2].Z - quad.G.Z);
            a2[0, 5] = -(nodes[2].Y - quad.G.Y);
            // Only nodes 2 and 3 get a nonzero seventh column, a vector in the e1–e2 plane scaled
            // from Length[3] and the edge sines and cosines. Since their shape functions vanish at
            // η = −1, load lying on edge 0–1 adds nothing to slot 6.
            a2[0, 6] = Convert.ToSingle(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * quad.ReferenceSystem.e1.X + quad.Cos[1] * quad.ReferenceSystem.e2.X));
            a2[1, 3] = -(nodes[2].Z - quad.G.Z);
            a2[1, 4] = 0;
            a2[1, 5] = (nodes[2].X - quad.G.X);
            a2[1, 6] = Convert.ToSingle(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * quad.ReferenceSystem.e1.Y + quad.Cos[1] * quad.ReferenceSystem.e2.Y));
            a2[2, 3] = (nodes[2].Y - quad.G.Y);
            a2[2, 4] = -(nodes[2].X - quad.G.X);
            a2[2, 5] = 0;
            a2[2, 6] = Convert.ToSingle(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * quad.ReferenceSystem.e1.Z + quad.Cos[1] * quad.ReferenceSystem.e2.Z));
            a3[0, 3] = 0;
            a3[0, 4] = (nodes[3].Z - quad.G.Z);
            a3[0, 5] = -(nodes[3].Y - quad.G.Y);
            a3[0, 6] = Convert.ToSingle(-quad.Length[3] * (quad.Sin[0] * quad.ReferenceSystem.e1.X - quad.Cos[0] * quad.ReferenceSystem.e2.X));
            a3[1, 3] = -(nodes[3].Z - quad.G.Z);
            a3[1, 4] = 0;
            a3[1, 5] = (nodes[3].X - quad.G.X);
            a3[1, 6] = Convert.ToSingle(-quad.Length[3] * (quad.Sin[0] * quad.ReferenceSystem.e1.Y - quad.Cos[0] * quad.ReferenceSystem.e2.Y));
            a3[2, 3] = (nodes[3].Y - quad.G.Y);
            a3[2, 4] = -(nodes[3].X - quad.G.X);
            a3[2, 5] = 0;
            a3[2, 6] = Convert.ToSingle(-quad.Length[3] * (quad.Sin[0] * quad.ReferenceSystem.e1.Z - quad.Cos[0] * quad.ReferenceSystem.e2.Z));
            // Planar node coordinates with the origin at the midpoint of edge 0–1 and x along that
            // edge. Node 2 is reached from node 1 and node 3 from node 0 using the side lengths
            // and angles. Example: Length[0]=4, Length[1]=Length[3]=2, Cos=0, Sin=1 gives (−2,0),
            // (2,0), (2,2), (−2,2).
            var ax = new float[4];
            var ay = new float[4];
            ax[0] = -Convert.ToSingle(quad.Length[0]) / 2.0f;
            ay[0] = 0;
            ax[1] = Convert.ToSingle(quad.Length[0]) / 2.0f;
            ay[1] = 0;
            ax[2] = Convert.ToSingle(quad.Length[0]) / 2.0f - Convert.ToSingle(quad.Length[1]) * Convert.ToSingle(quad.Cos[1]);
            ay[2] = Convert.ToSingle(quad.Length[1]) * Convert.ToSingle(quad.Sin[1]);
            ax[3] = -Convert.ToSingle(quad.Length[0]) / 2.0f + Convert.ToSingle(quad.Length[3]) * Convert.ToSingle(quad.Cos[0]);
            ay[3] = Convert.ToSingle(quad.Length[3]) * Convert.ToSingle(quad.Sin[0]);
            //x,y and z coordinates of F (body and perimetral loads)
            var fx = new float[2, 2];
            var fy = new float[2, 2];
            var fz = new float[2, 2];
            var N1 = new float[2, 2];
            var N2 = new float[2, 2];
            var N3 = new float[2, 2];
            var N4 = new float[2, 2];
            var dNu = new float[2, 2];
            var dNv = new float[2, 2];
            var dxdu = new float[2, 2];
            var dxdv = new float[2, 2];
            var dydu = new float[2, 2];
            var dydv = new float[2, 2];
            var dyu = new float[2, 2];
            var dyv = new float[2, 2];
            var det = new float[2, 2];
            int l;
            Vector2[] v1;
            Vector3[] v2;
            Vector2[] v3;
            ReferenceSystem r3;
            Vector3[] v4;
            Vector3[] v5;
            float fnorm;
            Vector3[] v6;
            float[] ja, jb, jc, jd;
            int[] je;
            Vector3 fp;
            int kd;
            int kg;
            int kj;
            float kn;
            Vector3 ks;
            Vector4 jp;
            Vector3 ju, jx = default;
            if (SL.Distribution == LoadDistributionEnum.Area)
            {
                // Area load: 2x2 Gauss rule with ξ = ip[k] and η = ip[j]. The node order maps to
                // natural corners (−1,−1), (1,−1), (1,1), (−1,1).
                k = 0;
                while (k < 2)
                {
                    j = 0;
                    while (j < 2)
                    {
                        N1[k, j] = quad.Thickness[0] * ((1 - ip[k]) * (1 - ip[j]) / 4.0f) + quad.Thickness[1] * ((1 + ip[k]) * (1 - ip[j]) / 4.0f) + quad.Thickness[2] * ((1 + ip[k]) * (1 + ip[j]) / 4.0f) + quad.Thickness[3] * ((1 - ip[k]) * (1 + ip[j]) / 4.0f);
                        // The load at the Gauss point is the bilinear blend of the four nodal
                        // intensities F[0..3], so SL.F needs four entries here.
                        fx[k, j] = SL.F[0].X * ((1 - ip[k]) * (1 - ip[j]) / 4.0f) + SL.F[1].X * ((1 + ip[k]) * (1 - ip[j]) / 4.0f) + SL.F[2].X * ((1 + ip[k]) * (1 + ip[j]) / 4.0f) + SL.F[3].X * ((1 - ip[k]) * (1 + ip[j]) / 4.0f);
                        fy[k, j] = SL.F[0].Y * ((1 - ip[k]) * (1 - ip[j]) / 4.0f) + SL.F[1].Y * ((1 + ip[k]) * (1 - ip[j]) / 4.0f) + SL.F[2].Y * ((1 + ip[k]) * (1 + ip[j]) / 4.0f) + SL.F[3].Y * ((1 - ip[k]) * (1 + ip[j]) / 4.0f);
                        fz[k, j] = SL.F[0].Z * ((1 - ip[k]) * (1 - ip[j]) / 4.0f) + SL.F[1].Z * ((1 + ip[k]) * (1 - ip[j]) / 4.0f) + SL.F[2].Z * ((1 + ip[k]) * (1 + ip[j]) / 4.0f) + SL.F[3].Z * ((1 - ip[k]) * (1 + ip[j]) / 4.0f);
                        // Whatever the names say, N1..N4 are dNi/dξ and dNu, dNv, dxdu, dxdv are
                        // dN1..dN4/dη for this point. They overwrite the thickness blend computed
                        // two lines above.
                        N1[k, j] = -(1 - ip[j]) / 4.0f;
                        N2[k, j] = (1 - ip[j]) / 4.0f;
                        N3[k, j] = (1 + ip[j]) / 4.0f;
                        N4[k, j] = -(1 + ip[j]) / 4.0f;
                        dNu[k, j] = -(1 - ip[k]) / 4.0f;
                        dNv[k, j] = -(1 + ip[k]) / 4.0f;
                        dxdu[k, j] = (1 + ip[k]) / 4.0f;
                        dxdv[k, j] = (1 - ip[k]) / 4.0f;
                        // dydu = ∂x/∂ξ, dydv = ∂x/∂η, dyu = ∂y/∂ξ and dyv = ∂y/∂η, taken from ax
                        // and ay. For the 4x2 rectangle above, these give 2, 0, 0 and 1.
                        dydu[k, j] = ax[0] * N1[k, j] + ax[1] * N2[k, j] + ax[2] * N3[k, j] + ax[3] * N4[k, j];
                        dydv[k, j] = ax[0] * dNu[k, j] + ax[1] * dNv[k, j] + ax[2] * dxdu[k, j] + ax[3] * dxdv[k, j];
                        dyu[k, j] = ay[0] * N1[k, j] + ay[1] * N2[k, j] + ay[2] * N3[k, j] + ay[3] * N4[k, j];
                        dyv[k, j] = ay[0] * dNu[k, j] + ay[1] * dNv[k, j] + ay[2] * dxdu[k, j] + ay[3] * dxdv[k, j];
                        // Jacobian determinant that maps the natural square onto the quad. In the
                        // rectangle example it is 2 at each of the four points, and 4·2 = 8 is the
                        // area. A uniform F = (0,0,q) therefore gives StaticLoad[2] = 8q.
                        det[k, j] = dydu[k, j] * dyv[k, j] - dydv[k, j] * dyu[k, j];
                        l = 0;
                        while (l < 3)
                        {
                            i = 0;
                            while (i < 7)
                            {
                                // N at this Gauss point. It must be rebuilt before the
                                // accumulation because its shape weights change with k and j.
                                N[l, i] = ar[l, i] * ((1 - ip[k]) * (1 - ip[j]) / 4.0f) + a1[l, i] * ((1 + ip[k]) * (1 - ip[j]) / 4.0f) + a2[l, i] * ((1 + ip[k]) * (1 + ip[j]) / 4.0f) + a3[l, i] * ((1 - ip[k]) * (1 + ip[j]) / 4.0f);
                                i += 1;
                            }
                            l += 1;
                        }
                        i = 0;
                        while (i < 7)
                        {
                            StaticLoad[i] += (fx[k, j] * N[0, i] + fy[k, j] * N[1, i] + fz[k, j] * N[2, i]) * det[k, j];
                            i += 1;
                        }
                        j += 1;
                    }
                    k += 1;
                }
            }
            else if (SL.Distribution == LoadDistributionEnum.Line)
            {
                // A line load runs along a segment from Points[0] to Points[1], with F[0]
                // and F[1] as its end intensities.
                v1 = new Vector2[2];
                v2 = new Vector3[2];
                v3 = new Vector2[2];
                // Line load: take both endpoints into the quad's local system and keep only their
                // in-plane x and y.
                l = 0;
                while (l < 2)
                {
                    v2[l] = quad.ReferenceSystem.GetVector3InLocalReferenceSystem(SL.Points[l]);
                    v1[l].X = v2[l].X;
                    v1[l].Y = v2[l].Y;
                    l += 1;
                }
                l = 0;
                while (l < 2)
                {
                    // Shifts x by half of Length[0] so that the endpoints share the frame used by
                    // ax and ay.
                    v1[l].X -= Convert.ToSingle(quad.Length[0] / 2d);
                    l += 1;
                }
                // r3 has the quad's axes and its origin at the midpoint of nodes 0 and 1, which is
                // the ax/ay origin. v4 is therefore the endpoints put back in global coordinates
                // on the quad's plane (z = 0).
                r3 = new ReferenceSystem{e1 = quad.ReferenceSystem.e1, e2 = quad.ReferenceSystem.e2, e3 = quad.ReferenceSystem.e3, Origin = (nodes[0].Point + nodes[1].Point) / 2.0f};
                v4 = new Vector3[2];
                l = 0;
                while (l < 2)
                {
                    v4[l] = r3.GetVector3InGlobalReferenceSystem(new Vector3(v1[l], 0));
                    l += 1;
                }
                v5 = new Vector3[4];
                k = 0;
                while (k < 4)
                {
                    v5[k] = nodes[k].Point;
                    k += 1;
                }
                v6 = new Vector3[2];
                ja = new float[2];
                jb = new float[2];
                jc = new float[2];
                jd = new float[2];
                je = new int[2];
                k = 0;
                while (k < 2)
                {
                    je[k] = 0;
                    k += 1;
                }
                l = 0;
                while (l < 2)
                {
                    Operations.GetIntrinsecCoordinates(out v3[l].X, out v3[l].Y, v5, v4[l], 0.001f);
                    k = 0;
                    while (k < 4)
                    {
                        // An endpoint that coincides with a node within ToleranceNode gets exact
                        // natural coordinates ±1 from the corner order, and je marks that it needs
                        // no solve.
                        if (Math.Abs(v1[l].X - ax[k]) < Operations.ToleranceNode && Math.Abs(v1[l].Y - ay[k]) < Operations.ToleranceNode)
                        {
                            if (k == 0 || k == 3)
                            {
                                ja[l] = -1;
                            }
                            if (k == 1 || k == 2)
                            {
                                ja[l] = 1;
                            }
                            if (k == 0 || k == 1)
                            {
                                jb[l] = -1;
                            }
                            if (k == 2 || k == 3)
                            {
                                jb[l] = 1;
                            }
                            je[l] = 1;
                        }
                        k += 1;
                    }
                    l += 1;
                }
                l = 0;
                while (l < 2)
                {
                    v3[l].X = v1[0].X * (1 - ip[l]) / 2.0f + v1[1].X * (1 + ip[l]) / 2.0f;
                    v3[l].Y = v1[0].Y * (1 - ip[l]) / 2.0f + v1[1].Y * (1 + ip[l]) / 2.0f;
                    l += 1;
                }
                fp = SL.Points[0] - SL.Points[1];
                fnorm = fp.Length();
                l = 0;
                while (l < 2)
                {
                    // Endpoints that match no node get their natural coordinates from
                    // GetIntrinsecCoordinates on the planar ax/ay quad, with tolerance 0.001.
                    if (je[l] == 0)
                    {
                        Operations.GetIntrinsecCoordinates(out ja[l], out jb[l], ax, ay, v1[l], 0.001f);
                    }
                    l += 1;
                }
                l = 0;
                while (l < 2)
                {
                    // At each of the two Gauss points on the segment, the intensity is
                    // interpolated linearly from F[0] to F[1]. The natural coordinates jc and jd
                    // are interpolated linearly between the two endpoints' natural coordinates.
                    v6[l].X = SL.F[0].X * ((1 - ip[l]) / 2.0f) + SL.F[1].X * ((1 + ip[l]) / 2.0f);
                    v6[l].Y = SL.F[0].Y * ((1 - ip[l]) / 2.0f) + SL.F[1].Y * ((1 + ip[l]) / 2.0f);
                    v6[l].Z = SL.F[0].Z * ((1 - ip[l]) / 2.0f) + SL.F[1].Z * ((1 + ip[l]) / 2.0f);
                    jc[l] = ja[0] * (1 - ip[l]) / 2.0f + ja[1] * (1 + ip[l]) / 2.0f;
                    jd[l] = jb[0] * (1 - ip[l]) / 2.0f + jb[1] * (1 + ip[l]) / 2.0f;
                    kd = 0;
                    while (kd < 3)
                    {
                        kg = 0;
                        while (kg < 7)
                        {
                            N[kd, kg] = ar[kd, kg] * ((1 - jc[l]) * (1 - jd[l]) / 4.0f) + a1[kd, kg] * ((1 + jc[l]) * (1 - jd[l]) / 4.0f) + a2[kd, kg] * ((1 + jc[l]) * (1 + jd[l]) / 4.0f) + a3[kd, kg] * ((1 - jc[l]) * (1 + jd[l]) / 4.0f);
                            kg += 1;
                        }
                        kd += 1;
                    }
                    kj = 0;
                    while (kj < 7)
                    {
                        // fnorm/2 is the Jacobian from [−1,1] to a segment of length fnorm, with
                        // Gauss weight 1. Example: a uniform (0,0,q) over length 3 gives two
                        // contributions of 1.5q, so StaticLoad[2] gains 3q.
                        StaticLoad[kj] += (v6[l].X * N[0, kj] + v6[l].Y * N[1, kj] + v6[l].Z * N[2, kj]) * fnorm / 2.0f;
                        kj += 1;
                    }
                    l += 1;
                }
                // Distance from Points[0] to the centroid of a trapezoid whose end heights are
                // |F[0]| and |F[1]|. Equal ends give L/2, and |F[0]| = 0 gives 2L/3.
                kn = Vector3.Distance(SL.Points[0], SL.Points[1]) / 3.0f * (2.0f * SL.F[1].Length() + SL.F[0].Length()) / (SL.F[1].Length() + SL.F[0].Length());
                // ks is where the resultant acts along the segment.
                ks = SL.Points[0] + (kn * Vector3.Normalize(SL.Points[1] - SL.Points[0]));
                // The plane through nodes 0, 1 and 2, whose first three components serve as the
                // ray direction.
                jp = Operations.GetPlane(v5[0], v5[1], v5[2]);
                ju = new Vector3(jp.X, jp.Y, jp.Z);
                // The ray from ks along the plane normal finds jx, the foot of the resultant on
                // the plane. When no intersection is reported, no extra moment is added.
                if (Operations.FindIntersectionRayAndPlane(jp, new Microsoft.Xna.Framework.Ray(ks, ju), out jx))
                {
                    // Resultant force equals mean intensity times the segment length between the
                    // local endpoints.
                    Vector3 jy = 0.5f * (SL.F[0] + SL.F[1]) * Vector3.Distance(v2[0], v2[1]);
                    // Moment of the resultant about its foot point, with lever ks − jx. It is
                    // added to the three moment slots on top of the Gauss sum, and it is zero when
                    // the segment lies in the plane.
                    Vector3 jz = Vector3.Cross(ks - jx, jy);
                    StaticLoad[3] += jz.X;
                    StaticLoad[4] += jz.Y;
                    StaticLoad[5] += jz.Z;
                }
            }
            else if (SL.Distribution == LoadDistributionEnum.Point)
            {
                // Point load: kq and kr are its natural coordinates, and kz is its position in the
                // ax/ay frame, found by projecting onto e1 and e2 from the midpoint of nodes 0 and
                // 1.
                float kq = 0.0f;
                float kr = 0.0f;
                Vector2 kz;
                kz.X = Vector3.Dot(SL.Points[0] - (nodes[0].Point + nodes[1].Point) / 2.0f, quad.ReferenceSystem.e1);
                kz.Y = Vector3.Dot(SL.Points[0] - (nodes[0].Point + nodes[1].Point) / 2.0f, quad.ReferenceSystem.e2);
                int la = 0;
                l = 0;
                while (l < 4)
                {
                    // Snap to a corner within 0.00001 so that a load on a node gets exact ±1
                    // coordinates; la records the hit and skips the solve.
                    if (Math.Abs(kz.X - ax[l]) < 0.00001 && Math.Abs(kz.Y - ay[l]) < 0.00001)
                    {
                        if (l == 0 || l == 3)
                        {
                            kq = -1;
                        }
                        if (l == 1 || l == 2)
                        {
                            kq = 1;
                        }
                        if (l == 0 || l == 1)
                        {
                            kr = -1;
                        }
                        if (l == 2 || l == 3)
                        {
                            kr = 1;
                        }
                        la = 1;
                    }
                    l += 1;
                }
                if (la == 0)
                {
                    Operations.GetIntrinsecCoordinates(out kq, out kr, ax, ay, kz, 0.001f);
                }
                for (int lb = 0; lb < 3; lb += 1)
                {
                    for (int le = 0; le < 7; le += 1)
                    {
                        N[lb, le] = ar[lb, le] * ((1 - kq) * (1 - kr) / 4.0f) + a1[lb, le] * ((1 + kq) * (1 - kr) / 4.0f) + a2[lb, le] * ((1 + kq) * (1 + kr) / 4.0f) + a3[lb, le] * ((1 - kq) * (1 + kr) / 4.0f);
                    }
                }
                // No integration is needed: F[0] is weighted by N at the point. Because N's first
                // three columns are the identity, slots 0 to 2 receive F[0] unchanged.
                for (int lg = 0; lg < 7; lg += 1)
                {
                    StaticLoad[lg] += SL.F[0].X * N[0, lg] + SL.F[0].Y * N[1, lg] + SL.F[0].Z * N[2, lg];
                }
            }
            return StaticLoad;
        }

        /// <summary>
        /// Adds to P the seven generalized loads equivalent to the static load SL
        /// (ComputeStaticLoadInternal), and its three force components to Fo, as Vertex and Fiber
        /// do with theirs. Locking P serialises concurrent calls on this quad.
        /// </summary>
        public void ComputeStaticLoad(List<Node> nodes, StaticLoad SL, ref Vector3 Fo)
        {
            lock (this.P)
            {
                double[] Peq = ComputeStaticLoadInternal(nodes, SL);
                // Copies only as many entries as both arrays hold, so a P shorter than seven
                // receives just its leading slots.
                for (int m = 0; m < Peq.Length && m < this.P.Length; m++)
                {
                    this.P[m] += Peq[m];
                }
                // Peq[0..2] equal the total applied force (see the identity block in
                // ComputeStaticLoadInternal), so Fo accumulates the load's resultant.
                Fo.X += (float)Peq[0];
                Fo.Y += (float)Peq[1];
                Fo.Z += (float)Peq[2];
            }
        }

        /// <summary>
        /// Normal to the quad from edges 1→2 and 1→4 of its nodes, turned to agree with v, as
        /// Fiber.GetNormalToFiber and Slab.GetNormalToSlab do; v itself when the load is not
        /// projected.
        /// </summary>
        public Vector3 GetNormalToQuad(Vector3 v, bool isProjected)
        {
            if (!isProjected)
                return v;
            Collections Cols = Model.GetIstance().Collections;
            Vector3 p1 = Cols.Nodes.Get(NodeKeys[0]).GetAs<Node>().Point;
            Vector3 p2 = Cols.Nodes.Get(NodeKeys[1]).GetAs<Node>().Point;
            Vector3 p4 = Cols.Nodes.Get(NodeKeys[3]).GetAs<Node>().Point;
            Vector3 toRet = Vector3.Normalize(Vector3.Cross(p2 - p1, p4 - p1));
            if (Vector3.Dot(toRet, v) < 0) { toRet *= -1; }
            return toRet;
        }
        
        /// <summary>
        /// Builds an Area StaticLoad for self weight along dir, with per-node intensity thickness ×
        /// unit weight. It returns null when the material's w is zero.
        /// </summary>
        public virtual Element ComputeSelfWeightLoad(Vector3 dir)
        {
            var quad = this;
            var collection = Model.GetIstance().Collections;
            Element finalResult = null;
            // The template is cast to MasonryMaterial. As in any C# cast, a template of another
            // type throws InvalidCastException.
            float w = ((MasonryMaterial)(object)collection.Templates[quad.MaterialKey]).w;
            if (w != 0)
            {
                var SLF = new Vector3[4];
                var nElementPoints = new Vector3[4];
                for (var i = 0; i < 4; i++)
                {
                    nElementPoints[i] = collection.Nodes.Get(quad.NodeKeys[i]).GetAs<Node>().Point;
                    // SLF starts at zero, so this sets it. Example: Thickness 0.3, w 18, dir
                    // (0,0,−1) gives (0,0,−5.4) at that node.
                    SLF[i] += quad.Thickness[i] * w * dir;
                }
                finalResult = new StaticLoad(LoadDistributionEnum.Area, ElementTypeEnum.Quad, quad.Key, SLF, null, nElementPoints);
            }
            return finalResult;
        }
        
        /// <summary>
        /// Builds an Area StaticLoad from the Fill items of a vault load template. The per-node
        /// intensity grows with depth below the top height Zt. It returns null when the template or
        /// combination is missing, when a node lies outside the Zb–Zt band, or when every
        /// contribution is zero.
        /// </summary>
        public virtual Element ComputeVaultLoad(Element GE, VaultLoadElement l, Analysis an, int LoadCombinationKey, int subLoadCombinationKey, SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates, bool IsSeismic, Vector3 DirAnalysis)
        {
            var quad = this;
            var collection = Model.GetIstance().Collections;
            Element finalResult = null;
            var nElementPoints = new Vector3[4];
            var staticLoad = new Vector3[4];
            if (!LoadTemplates.ContainsKey(l.IdLoadTemplate))
            {
                return finalResult;
            }
            LoadCombination loadCombination = null;
            if (LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                loadCombination = LoadCombinations[LoadCombinationKey];
            }
            else
            {
                // A missing combination is logged and yields null instead of throwing.
                Logger.Log("Warning 100 in QuadOperations>ComputeLoad: LoadCombination not found", DebugLevel.Medium);
                return null;
            }
            // Zt and Zb bound the band, taken from GE, within which this quad must lie to receive
            // the load.
            var Zt = ModelOperations.GetZtopVaultLoad(collection, GE);
            var Zb = ModelOperations.GetZbotVaultLoad(collection, GE);
            float area, areaProiettata;
            var b = true;
            var nElementPointsProj = new Vector3[4];
            var k = 0;
            while (k < 4)
            {
                nElementPoints[k] = collection.Nodes.Collection[quad.NodeKeys[k]].Point;
                // Offsets each node half its thickness along its normal, flipped so that the move
                // always has a non-negative Z component. A normal with Z = 0 gets no offset, since
                // Math.Sign returns 0.
                nElementPointsProj[k] = nElementPoints[k] +
                                        Vector3.Multiply(quad.Normal[k],
                                            Math.Sign(quad.Normal[k].Z) * 0.5f * quad.Thickness[k]);
                // b stays true only when all four nodes lie within [Zb, Zt] widened by
                // ToleranceNode.
                b &= Zb - Operations.ToleranceNode <= nElementPoints[k].Z &&
                     nElementPoints[k].Z <= Zt + Operations.ToleranceNode;
                k += 1;
            }
            if (b)
            {
                // area uses the offset points and areaProiettata uses the node points. Their ratio
                // scales each fill depth.
                area = Operations.Area(nElementPointsProj, true);
                areaProiettata = Operations.Area(nElementPoints, true);
                var t = false;
                if (LoadTemplates.ContainsKey(l.IdLoadTemplate) &&
                    LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Count() > 0)
                {
                    k = 0;
                    while (k < 4)
                    {
                        foreach (var item in LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Values)
                        {
                            if (item.IdTypeLoad == TypeLoadEnum.Fill)
                            {
                                // Fill intensity is depth below Zt times the area ratio times
                                // LoadValue. Example: Zt = 5, offset Z = 3, ratio 1, LoadValue 18
                                // gives 36.
                                var j = (Zt - nElementPointsProj[k].Z) * area / areaProiettata * (float)item.LoadValue;
                                var q = LoadConditions[item.IdLoadCondition];
                                Vector3 DirT;
                                DirT = item.Dir(quad);
                                // questa riga cambia la direzione di DirAnalysis per DirT se l'analisi corrente non è sismica
                                if (!IsSeismic)
                                    DirAnalysis = DirT;
                                // After the coefficient, the magnitude goes along DirAnalysis,
                                // scaled by DirT·normal. When IsProjected is false,
                                // GetNormalToQuad returns DirT, so the factor is |DirT|².
                                var V = LoadTemplateManager.GetCoefficient(loadCombination, subLoadCombinationKey, q, item) * j * DirAnalysis * Vector3.Dot(DirT, quad.GetNormalToQuad(DirT, item.IsProjected));
                                // ComputeMassNodalForce may rewrite V through ref before it is
                                // added at node k.
                                LoadTemplateManager.ComputeMassNodalForce(ref V, an, q);
                                staticLoad[k] += V;
                                // t records whether any fill contribution is nonzero, so an
                                // all-zero result returns null.
                                if (V.Length() > 0)
                                    t = true;
                            }
                        }
                        k += 1;
                    }
                }
                if (t)
                {
                    finalResult = new StaticLoad(LoadDistributionEnum.Area, ElementTypeEnum.Quad, quad.Key, staticLoad, null, nElementPoints);
                }
            }
            return finalResult;
        }
        
        /// <summary>
        /// Like ComputeVaultLoad, but it uses Force items. Their sum is uniform, computed once in
        /// staticLoad[0] and then copied to all four nodes.
        /// </summary>
        public virtual Element ComputeAreaLoad(Element GE, AreaLoadElement l, Analysis an, int LoadCombinationKey, int subLoadCombinationKey, SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates, bool IsSeismic, Vector3 DirAnalysis)
        {
            var quad = this;
            var collection = Model.GetIstance().Collections;
            Element finalResult = null;
            var nElementPoints = new Vector3[4];
            var staticLoad = new Vector3[4];
            if (!LoadTemplates.ContainsKey(l.IdLoadTemplate))
            {
                return finalResult;
            }
            LoadCombination loadCombination = null;
            if (LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                loadCombination = LoadCombinations[LoadCombinationKey];
            }
            else
            {
                Logger.Log("Warning 100 in QuadOperations>ComputeLoad: LoadCombination not found", DebugLevel.Medium);
                return null;
            }
            var Zt = ModelOperations.GetZtopVaultLoad(collection, GE);
            var Zb = ModelOperations.GetZbotVaultLoad(collection, GE);
            float area, areaProiettata;
            var b = true;
            var nElementPointsProj = new Vector3[4];
            var k = 0;
            while (k < 4)
            {
                nElementPoints[k] = collection.Nodes.Collection[quad.NodeKeys[k]].Point;
                nElementPointsProj[k] = nElementPoints[k] +
                                        Vector3.Multiply(quad.Normal[k],
                                            Math.Sign(quad.Normal[k].Z) * 0.5f * quad.Thickness[k]);
                b &= Zb - Operations.ToleranceNode <= nElementPoints[k].Z &&
                     nElementPoints[k].Z <= Zt + Operations.ToleranceNode;
                k += 1;
            }
            if (b)
            {
                area = Operations.Area(nElementPointsProj, true);
                areaProiettata = Operations.Area(nElementPoints, true);
                var t = false;
                if (LoadTemplates.ContainsKey(l.IdLoadTemplate) &&
                    LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Count() > 0)
                {
                    foreach (var item in LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Values)
                    {
                        if (item.IdTypeLoad == TypeLoadEnum.Force)
                        {
                            var q = LoadConditions[item.IdLoadCondition];
                            Vector3 DirT;
                            DirT = item.Dir(quad);
                            // questa riga cambia la direzione di DirAnalysis per DirT se l'analisi corrente non è sismica
                            if (!IsSeismic)
                                DirAnalysis = DirT;
                            // Same scaling as the vault case, with LoadValue in place of the
                            // depth-based intensity.
                            var V = LoadTemplateManager.GetCoefficient(loadCombination, subLoadCombinationKey, q, item) * item.LoadValue * DirAnalysis * Vector3.Dot(DirT, quad.GetNormalToQuad(DirT, item.IsProjected));
                            LoadTemplateManager.ComputeMassNodalForce(ref V, an, q);
                            staticLoad[0] += V;
                            if (V.Length() > 0)
                                t = true;
                        }
                    }
                }
                // The sum is copied only when it is nonzero. Opposing items that cancel out
                // therefore yield null even if t is set.
                if (t && staticLoad[0].Length() > 0)
                {
                    k = 1;
                    while (k < 4)
                    {
                        staticLoad[k] = staticLoad[0];
                        k += 1;
                    }
                    finalResult = new StaticLoad(LoadDistributionEnum.Area, ElementTypeEnum.Quad, quad.Key, staticLoad, null, nElementPoints);
                }
            }
            return finalResult;
        }
        
        /// <summary>
        /// Builds a uniform Area StaticLoad from every item of the given template, whatever its
        /// type, with no height-band check. It returns null when the combination is missing or the
        /// sum is zero.
        /// </summary>
        public virtual Element ComputeAreaLoad(int LoadTemplateAreaKey, Analysis an, int LoadCombinationKey, int subLoadCombinationKey, Vector3 DirAnalisi, bool isSeismicAnalysis, SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates)
        {
            var quad = this;
            var collection = Model.GetIstance().Collections;
            Element finalResult = null;
            var staticLoad = new Vector3[4];
            LoadCombination loadCombination = null;
            if (LoadCombinations.ContainsKey(LoadCombinationKey))
            {
                loadCombination = LoadCombinations[LoadCombinationKey];
            }
            else
            {
                Logger.Log("Warning 200 in QuadOperations>ComputeAreaLoad: LoadCombination not found", DebugLevel.Medium);
                return null;
            }
            // Indexes the template directly, so a missing LoadTemplateAreaKey throws
            // KeyNotFoundException from SortedList.
            foreach (var item in LoadTemplates[LoadTemplateAreaKey].LoadtemplateItemList.Values)
            {
                var q = LoadConditions[item.IdLoadCondition];
                Vector3 DirT;
                DirT = item.Dir(quad);
                // questa riga cambia la direzione di DirAnalysis per DirT se l'analisi corrente non è sismica
                if (!isSeismicAnalysis)
                    DirAnalisi = DirT;
                // Same scaling as the other builders. When the analysis is not seismic, DirAnalisi
                // is replaced by each item's own DirT before use.
                var V = LoadTemplateManager.GetCoefficient(loadCombination, subLoadCombinationKey, q, item) * (float)item.LoadValue * DirAnalisi * Vector3.Dot(DirT, quad.GetNormalToQuad(DirT, item.IsProjected));
                LoadTemplateManager.ComputeMassNodalForce(ref V, an, q);
                staticLoad[0] += V;
            }
            // Node points are fetched only when a nonzero load will actually be returned.
            if (staticLoad[0].Length() > 0)
            {
                var k = 1;
                while (k < 4)
                {
                    staticLoad[k] = staticLoad[0];
                    k += 1;
                }
                var nElementPoints = new Vector3[4];
                for (var i = 0; i < 4; i++)
                    nElementPoints[i] = collection.Nodes.Get(quad.NodeKeys[i]).GetAs<Node>().Point;
                finalResult = new StaticLoad(LoadDistributionEnum.Area, ElementTypeEnum.Quad, quad.Key, staticLoad, null, nElementPoints);
            }
            return finalResult;
        }
    }
}
