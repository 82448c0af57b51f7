/*
 * Builds vectors over the model's degrees of freedom for three directions: influence vectors that
 * place element coefficients on their DOFs, their products with the mass matrix and totals, a
 * height-proportional shape normalised against a mass matrix, and mass-weighted terms for one
 * quad. The routines walk quads, vertices, solids, fibers and unrestrained independent constrained
 * nodes through their per-direction Aff lists, turning one-based DOF indices into zero-based ones.
 * The Umax results read the solution held in p.LS.
 */
using System;
using System.Linq;
using MatrixManager;
using UtilityLibrary.Matematics;
using System.Runtime.Serialization.Formatters;
using Objects.Analyses;
using ModelLibrary;

namespace SolverRuntime
{
    /// <summary>
    /// Stateless helpers; each method allocates its own outputs, except LoadVectorQuad, which adds
    /// into the vectors it is given.
    /// </summary>
    internal static class Pseudovectors
    {
        /// <summary>
        /// For each direction 0 to 2 it sums every Aff coefficient into a buffer, multiplies the
        /// buffer by p.LS.M, and stores M·v in M_ex, M_ey or M_ez and vᵀMv in MasseTot. Example:
        /// two elements mapping DOF 5 with coefficients 1 and 0.5 give vector[4] = 1.5.
        /// </summary>
        internal static void ComputePseudovector( Program p,
                ModelLibrary.Collections Collection,
                int N,
                out Vector M_ex,
                out Vector M_ey,
                out Vector M_ez,
                out Vector Umax,
                out double[] MasseTot)
        {
            int i;
            int k;
            int indxA;


            // The index matches the direction pass 0, 1 or 2, as in Umax.
            MasseTot = new double[3];

            M_ex = new Vector(N);
            M_ey = new Vector(N);
            M_ez = new Vector(N);
            Umax = new Vector(3);


            // One buffer is reused for the three directions; it is zeroed at the end of each pass
            // so sums do not carry into the next direction.
            Vector vector = new Vector(N);

            for (int GDL = 0; GDL < 3; GDL++)
            {
                foreach (Objects.ComputationalElement elem in Collection.Quads.Collection.Values)
                {
                    for (i = 0; i < elem.Aff[GDL].N; i++)
                    {
                        // Read_Gdl is one-based, and the -1 turns it into an index of vector. The
                        // += lets a DOF shared by several elements collect all their coefficients.
                        k = elem.Aff[GDL].Read_Gdl(i) - 1;
                        vector[k] += elem.Aff[GDL].Read_Alfa(i);
                    }
                }
                foreach (Objects.ComputationalElement el in Collection.Vertices.Collection.Values)
                {
                    for (i = 0; i < el.Aff[GDL].N; i++)
                    {
                        k = el.Aff[GDL].Read_Gdl(i) - 1;
                        vector[k] += el.Aff[GDL].Read_Alfa(i);
                    }
                }
                foreach (Objects.ComputationalElement elem in Collection.Solids.Collection.Values)
                {
                    for (i = 0; i < elem.Aff[GDL].N; i++)
                    {
                        k = elem.Aff[GDL].Read_Gdl(i) - 1;
                        vector[k] += elem.Aff[GDL].Read_Alfa(i);
                    }
                }
                foreach (Objects.ComputationalElement elem in Collection.Fibers.Collection.Values)
                {
                    for (i = 0; i < elem.Aff[GDL].N; i++)
                    {
                        k = elem.Aff[GDL].Read_Gdl(i) - 1;
                        vector[k] += elem.Aff[GDL].Read_Alfa(i);
                    }
                }
                foreach (Objects.ComputationalElements.NodeC elem in Collection.NodeC.Collection.Values)
                {
                    // Restrained or dependent constrained nodes contribute nothing.
                    if (!elem.IsRestrained() && elem.IsIndipendent)
                    {
                        for (i = 0; i < elem.Aff[GDL].N; i++)
                        {
                            k = elem.Aff[GDL].Read_Gdl(i) - 1;
                            vector[k] += elem.Aff[GDL].Read_Alfa(i);
                        }
                    }

                }

                // The ^ product of M·v with v is a scalar, so MasseTot gets vᵀMv for that
                // direction; M_ex starts from a new vector, and += adds the single product to it.
                switch (GDL)
                {
                    case 0:
                        Vector M_ex_1 = p.LS.M.MultiplyVector(vector);
                        M_ex += M_ex_1;
                        MasseTot[0] += M_ex_1 ^ vector;
                        break;
                    case 1:
                        Vector M_ey_1 = p.LS.M.MultiplyVector(vector);
                        M_ey += M_ey_1;
                        MasseTot[1] += M_ey_1 ^ vector;
                        break;
                    case 2:
                        Vector M_ez_1 = p.LS.M.MultiplyVector(vector);
                        M_ez += M_ez_1;
                        MasseTot[2] += M_ez_1 ^ vector;
                        break;
                }
                // Umax per direction is the largest |x_i·v_i| over the DOFs, where x is the
                // current solution of p.LS, so DOFs where v is 0 drop out. Example: x=[0.002,
                // -0.01] and v=[1, 0] give 0.002.
                for (indxA = 0; indxA < N; indxA++)
                {
                    Umax[GDL] = Math.Max(Umax[GDL], Math.Abs(p.LS.GetX(indxA) * vector[indxA]));
                }
                vector.Zero();
            }

            vector = null;
        }

        /// <summary>
        /// Variant that also returns the direction vectors ex, ey and ez and leaves Umax to
        /// ComputeUmax. It reads only the first Aff entry of each element per direction and assigns
        /// rather than adds, so the last element visited that maps a DOF sets its value.
        /// </summary>
        internal static void ComputePseudovector( Program p,
                ModelLibrary.Collections Collection,
                int N,
                out Vector M_ex,
                out Vector M_ey,
                out Vector M_ez,
                out Vector ex,
                out Vector ey,
                out Vector ez,
                out Vector MasseTot)
        {
            MasseTot = new Vector(3);

            M_ex = new Vector(N);
            M_ey = new Vector(N);
            M_ez = new Vector(N);
            ex = new Vector(N);
            ey = new Vector(N);
            ez = new Vector(N);
            int j;
            int k;

            Vector vector = new Vector(N);


            for (int GDL = 0; GDL < 3; GDL++)
            {
                foreach (Objects.ComputationalElement elem in Collection.Quads.Collection.Values)
                {
                    // Math.Min(1, N) limits the loop to entry 0 and skips elements whose Aff list
                    // for this direction is empty.
                    for (j = 0; j < Math.Min(1, elem.Aff[GDL].N); j++)
                    {
                        k = elem.Aff[GDL].Read_Gdl(j) - 1;
                        vector[k] = elem.Aff[GDL].Read_Alfa(j);
                    }
                }
                foreach (Objects.ComputationalElement elem in Collection.Vertices.Collection.Values)
                {
                    for (j = 0; j < Math.Min(1, elem.Aff[GDL].N); j++)
                    {
                        k = elem.Aff[GDL].Read_Gdl(j) - 1;
                        vector[k] = elem.Aff[GDL].Read_Alfa(j);
                    }
                }
                foreach (Objects.ComputationalElement elem in Collection.Solids.Collection.Values)
                {
                    for (j = 0; j < Math.Min(1, elem.Aff[GDL].N); j++)
                    {
                        k = elem.Aff[GDL].Read_Gdl(j) - 1;
                        vector[k] = elem.Aff[GDL].Read_Alfa(j);
                    }
                }
                foreach (Objects.ComputationalElement elem in Collection.Fibers.Collection.Values)
                {
                    for (j = 0; j < Math.Min(1, elem.Aff[GDL].N); j++)
                    {
                        k = elem.Aff[GDL].Read_Gdl(j) - 1;
                        vector[k] = elem.Aff[GDL].Read_Alfa(j);
                    }
                }
                foreach (Objects.ComputationalElements.NodeC elem in Collection.NodeC.Collection.Values)
                {
                    if (!elem.IsRestrained() && elem.IsIndipendent)
                    {
                        for (j = 0; j < Math.Min(1, elem.Aff[GDL].N); j++)
                        {

                            k = elem.Aff[GDL].Read_Gdl(j) - 1;
                            vector[k] = elem.Aff[GDL].Read_Alfa(j);
                        }
                    }

                }

                // The direction vectors take new Vector(vector) rather than the buffer itself,
                // which is zeroed at the end of the pass; the mass products replace the vectors
                // allocated above.
                switch (GDL)
                {
                    case 0:
                        ex = new Vector(vector);
                        M_ex = p.LS.M.MultiplyVector(vector);
                        MasseTot[GDL] = M_ex ^ vector;
                        break;
                    case 1:
                        ey = new Vector(vector);
                        M_ey = p.LS.M.MultiplyVector(vector);
                        MasseTot[1] += M_ey ^ vector;

                        break;
                    case 2:
                        ez = new Vector(vector);
                        M_ez = p.LS.M.MultiplyVector(vector);
                        MasseTot[2] += M_ez ^ vector;
                        break;
                }
                vector.Zero();
            }
        }

        //calcola gli M con phi triangolari al su dei piani
        internal static void ComputePhiTriangolareInversa(Analysis an, SparseMatrix M, out Vector phi)
        {

            // Gives each DOF the sum of coefficient × height ratio × direction component for that
            // pass, using each element's G point, or the node point for constrained nodes. The
            // result is then scaled so that phiᵀ·M·phi = 1 for the M passed in.
            ModelLibrary.Model model = ModelLibrary.Model.GetIstance();
            Microsoft.Xna.Framework.Vector3 dirAn = an.GetDirection();

            int N = model.GDL;

            phi = new Vector(N);

            int k;
            ModelLibrary.Collections Collections = model.Collections;

            // Min and Max run over the heights of all model nodes; with no nodes, LINQ throws
            // InvalidOperationException.
            float Zmin = Collections.Nodes.Collection.Values.Min(o => o.Z);
            float Zmax = Collections.Nodes.Collection.Values.Max(o => o.Z);

            // Maps pass 0, pass 1 and any other pass to the X, Y and Z components of the analysis
            // direction.
            Func<int, double> getDirAn = (dir) =>
            {
                switch (dir)
                {
                    case 0:
                        return dirAn.X;
                    case 1:
                        return dirAn.Y;
                    default:
                        return dirAn.Z;
                }
            };

            Func<Microsoft.Xna.Framework.Vector3, int, double> phiTau = (G, dir) =>
            {
                // The ratio is 0 at the lowest node height and 1 at the highest. Example: Zmin=0,
                // Zmax=10, G.Z=5 and an X component of 1 give 0.5 on the X pass.
                return (G.Z - Zmin) / (Zmax - Zmin) * getDirAn(dir);
            };

            for (int GDL = 0; GDL < 3; GDL++)
            {
                foreach (Objects.ComputationalElement o in Collections.Quads.Collection.Values)
                {
                    for (k = 0; k < o.Aff[GDL].N; k++)
                    {
                        var id = o.Aff[GDL].Read_Gdl(k) - 1;
                        // Each element is cast to its concrete type to read G, so an object of
                        // another type in the collection throws InvalidCastException.
                        phi[id] += o.Aff[GDL].Read_Alfa(k) * phiTau(((Objects.Quad)o).G, GDL);

                    }
                }
                foreach (Objects.ComputationalElement o in Collections.Vertices.Collection.Values)
                {
                    for (k = 0; k < o.Aff[GDL].N; k++)
                    {
                        var id = o.Aff[GDL].Read_Gdl(k) - 1;
                        phi[id] += o.Aff[GDL].Read_Alfa(k) * phiTau(((Objects.Vertex)o).G, GDL);

                    }
                }
                foreach (Objects.ComputationalElement o in Collections.Solids.Collection.Values)
                {
                    for (k = 0; k < o.Aff[GDL].N; k++)
                    {
                        int id = o.Aff[GDL].Read_Gdl(k) - 1;
                        phi[id] += o.Aff[GDL].Read_Alfa(k) * phiTau(((Objects.Solid)o).G, GDL);
                    }
                }
                foreach (Objects.ComputationalElement o in Collections.Fibers.Collection.Values)
                {
                    for (k = 0; k < o.Aff[GDL].N; k++)
                    {
                        int id = o.Aff[GDL].Read_Gdl(k) - 1;
                        phi[id] += o.Aff[GDL].Read_Alfa(k) * phiTau(((Objects.Fiber)o).G, GDL);
                    }
                }
                foreach (Objects.ComputationalElements.NodeC o in Collections.NodeC.Collection.Values)
                {
                    if (!o.IsRestrained() && o.IsIndipendent)
                    {
                        for (k = 0; k < o.Aff[GDL].N; k++)
                        {
                            int id = o.Aff[GDL].Read_Gdl(k) - 1;
                            // Constrained nodes use the point of their node instead of a G point.
                            phi[id] += o.Aff[GDL].Read_Alfa(k) * phiTau(o.node.Point, GDL);
                        }
                    }
                }

            }

            // normT is phiᵀ·M·phi, and multiplying by 1/sqrt(normT) makes that product 1. Example:
            // normT = 4 scales phi by 0.5.
            double normT = phi ^ M.MultiplyVector(phi);
            phi.Multiply((1.0) / Math.Sqrt(normT));
        }


        /// <summary>
        /// For each direction, takes the largest |x_i·v_i| over the first N DOFs, where v is ex, ey
        /// or ez and x is the current solution of p.LS. Collection is not read.
        /// </summary>
        internal static void ComputeUmax( Program p,
                ModelLibrary.Collections Collection,
                int N,
                Vector ex,
                Vector ey,
                Vector ez,
                out Vector Umax)
        {
            Umax = new Vector(3);

            for (int GDL = 0; GDL < 3; GDL++)
            {
                Vector vector;
                switch (GDL)
                {
                    case 0:
                        vector = ex;
                        break;
                    case 1:
                        vector = ey;
                        break;
                    default:
                        vector = ez;
                        break;
                }
                for (int jk = 0; jk < N; jk++)
                {
                    Umax[GDL] = Math.Max(Umax[GDL], Math.Abs(p.LS.GetX(jk) * vector[jk]));
                }
            }
        }



        /// <summary>
        /// For each Aff direction i of the quad, builds three terms P from the quad's geometry,
        /// thicknesses and shape-function derivatives and adds them to MRx, MRy and MRz. The same
        /// value goes to every DOF listed in Aff[i], with no coefficient, scaled by the material's
        /// w divided by g.
        /// </summary>
        public static void LoadVectorQuad(ModelLibrary.Collections Collection, Objects.Quad q, ref Vector MRx, ref Vector MRy, ref Vector MRz)//1=X |  2=Y | 3=Z
        {
            double[] P = new double[3];

            double G = UtilityLibrary.Matematics.Operations.g;


            // The template must be a MasonryMaterial, otherwise the cast throws.
            double rhoS = ((Objects.Material.MasonryMaterial)Collection.Templates[q.MaterialKey]).w;




            // Expects exactly four node keys, since NodePoint reads all four entries.
            Objects.Node[] quadNodes = new Objects.Node[4];

            for (int i = 0; i < q.NodeKeys.Length; i++)
            {
                quadNodes[i] = Collection.Nodes[q.NodeKeys[i]].GetAs<Objects.Node>();
            }


            Microsoft.Xna.Framework.Vector3[] NodePoint = new Microsoft.Xna.Framework.Vector3[4];

            for (int i = 0; i < 4; i++)
            {
                NodePoint[i] = quadNodes[i].Point;
            }
            // g is the point that ComputeG gives for the four corners; it is passed to
            // ShapeFunction together with the corners.
            Microsoft.Xna.Framework.Vector3 g = UtilityLibrary.Matematics.Operations.ComputeG(NodePoint);

            double[] eta = new double[4];
            double[] xi = new double[4];

            // Corners are placed in a local plane with node 0 at (-L0/2, 0) and node 1 at (L0/2,
            // 0); nodes 2 and 3 are reached from nodes 1 and 0 using lengths 1 and 3 and the angle
            // terms, while eta[0] and eta[1] stay 0. Example: L0=2, L1=L3=1, Cos=0 and Sin=1 give
            // xi = -1, 1, 1, -1 and eta = 0, 0, 1, 1.
            xi[0] = -Convert.ToDouble(q.Length[0]) / 2;
            xi[1] = Convert.ToDouble(q.Length[0]) / 2;

            xi[2] = Convert.ToDouble(q.Length[0]) / 2 - Convert.ToDouble(q.Length[1]) * Convert.ToDouble(q.Cos[1]);
            eta[2] = Convert.ToDouble(q.Length[1]) * Convert.ToDouble(q.Sin[1]);
            xi[3] = -Convert.ToDouble(q.Length[0]) / 2 + Convert.ToDouble(q.Length[3]) * Convert.ToDouble(q.Cos[0]);
            eta[3] = Convert.ToDouble(q.Length[3]) * Convert.ToDouble(q.Sin[0]);

            // derivatives per node: [0] = xi, [1] = eta, [2] = zeta
            double[] dN1 = null, dN2 = null, dN3 = null, dN4 = null;
            double[] aux1 = null, aux2 = null, aux3 = null, aux4 = null;

            for (int i = 0; i < q.Aff.Count; i++)
            {

                // Shape functions are evaluated at zeta = -1 for every direction i.
                int zeta = -1;

                q.ShapeFunction(i, zeta, NodePoint, g,
                    out dN1, out dN2, out dN3, out dN4,
                    out aux1, out aux2, out aux3, out aux4);


                // Each term is a signed average (a0 ± a1 ± a2 ± a3)/4 of four nodal values, either
                // thicknesses or one derivative component; the sign pattern picks the combination.
                double dNdx1 = (q.Thickness[0] + q.Thickness[1] - q.Thickness[2] - q.Thickness[3]) / 4;
                double dNdx2 = (q.Thickness[0] - q.Thickness[1] + q.Thickness[2] - q.Thickness[3]) / 4;
                double dNdx3 = (dN1[2] - dN2[2] + dN3[2] - dN4[2]) / 4;
                double dNdy3 = (dN1[2] + dN2[2] - dN3[2] - dN4[2]) / 4;

                double dNdy1 = (dN1[1] - dN2[1] + dN3[1] - dN4[1]) / 4;
                double dNdy2 = (dN1[1] + dN2[1] - dN3[1] - dN4[1]) / 4;

                double dNdz1 = (dN1[2] + dN2[2] + dN3[2] + dN4[2]) / 4;
                double dNdx = (dN1[0] - dN2[0] + dN3[0] - dN4[0]) / 4;
                double dNdy = (dN1[0] + dN2[0] - dN3[0] - dN4[0]) / 4;
                double dNdz = (dN1[0] - dN2[0] - dN3[0] + dN4[0]) / 4;

                double sumEta = (dN1[1] + dN2[1] + dN3[1] + dN4[1]) / 4;
                double sumXi = (dN1[0] + dN2[0] + dN3[0] + dN4[0]) / 4;
                double crossZeta = (dN1[2] - dN2[2] - dN3[2] + dN4[2]) / 4;
                double crossEta = (dN1[1] - dN2[1] - dN3[1] + dN4[1]) / 4;



                double Fx;
                double Fz;

                // Fx is the mean of the four thicknesses, and Fz is their alternating combination,
                // which is 0 when all four are equal.
                Fz = (q.Thickness[0] - q.Thickness[1] - q.Thickness[2] + q.Thickness[3]) / 4;

                Fx = (q.Thickness[0] + q.Thickness[1] + q.Thickness[2] + q.Thickness[3]) / 4;


                // Signed averages of the corner coordinates. In the rectangle example above, Ay1 =
                // -0.5, Az = -1 and the rest are 0, so alfa = 0, beta = 0 and gamma = 0.5.
                double Ax = (eta[0] - eta[1] + eta[2] - eta[3]) / 4;
                double Ay = (xi[0] - xi[1] + xi[2] - xi[3]) / 4;

                double Ax1 = (eta[0] - eta[1] - eta[2] + eta[3]) / 4;
                double Ay1 = (eta[0] + eta[1] - eta[2] - eta[3]) / 4;
                double Az = (xi[0] - xi[1] - xi[2] + xi[3]) / 4;
                double Az1 = (xi[0] + xi[1] - xi[2] - xi[3]) / 4;

                double alfa = Ay * Ay1 - Az1 * Ax;
                double beta = Az * Ax - Ay * Ax1;
                double gamma = Az * Ay1 - Az1 * Ax1;


                // dV mixes beta and gamma with the thickness averages; for that rectangle with
                // equal thicknesses it is 0.5 × 0 = 0.
                double dV = beta * Fx + gamma * Fz;
                P[0] = 4 * (gamma * dNdy + alfa * sumXi) * dNdx1 / 3 + 4 * dV * dNdz / 3 + 4 * (beta * dNdy + gamma * dNdx + alfa * dNdz) * dNdx2 / 9 + 4 * beta * dNdx * dNdx1 / 9 + 4 * beta * sumXi * Fz / 9 + 4 * gamma * sumXi * Fx + 4 * alfa * dNdx * Fz / 9 + 4 * alfa * dNdy * Fx / 3;
                P[1] = 4 * (gamma * dNdy2 + alfa * sumEta) * dNdx1 / 3 + 4 * dV * crossEta / 3 + 4 * (beta * dNdy2 + gamma * dNdy1 + alfa * crossEta) * dNdx2 / 9 + 4 * beta * dNdy1 * dNdx1 / 9 + 4 * beta * sumEta * Fz / 9 + 4 * gamma * sumEta * Fx + 4 * alfa * dNdy1 * Fz / 9 + 4 * alfa * dNdy2 * Fx / 3;

                P[2] = 4 * (gamma * dNdy3 + alfa * dNdz1) * dNdx1 / 3 + 4 * dV * crossZeta / 3 + 4 * (beta * dNdy3 + gamma * dNdx3 + alfa * crossZeta) * dNdx2 / 9 + 4 * beta * dNdx3 * dNdx1 / 9 + 4 * beta * dNdz1 * Fz / 9 + 4 * gamma * dNdz1 * Fx + 4 * alfa * dNdx3 * Fz / 9 + 4 * alfa * dNdy3 * Fx / 3;
                if (q.Aff[i].N > 0)
                {
                    for (int k = 0; k < q.Aff[i].N; k++)
                    {
                        int indx = q.Aff[i].Read_Gdl(k) - 1;
                        // Each DOF in Aff[i] receives rhoS·P/G in each of the three vectors, and
                        // values build up across calls through the ref vectors.
                        MRx[indx] += rhoS * P[0] / G;
                        MRy[indx] += rhoS * P[1] / G;
                        MRz[indx] += rhoS * P[2] / G;
                    }
                }
            }
        }

    }
}
