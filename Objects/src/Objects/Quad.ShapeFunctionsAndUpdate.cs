/*
 * Builds per-node displacement vectors for the seven local degrees of freedom of a four-node quad,
 * maps global linear-system vectors onto those local DOFs, and drives the quad's diagonal spring.
 * Each local DOF i has an Aff[i] list of 1-based global DOF numbers with alfa weights.
 * UpdateDomain uses it to add solution values into Status.U, then turns U[6] into the spring's
 * trial value through DAlfa2DDiag. GetResistingForce sends the spring force back to the right-hand
 * side through the same weights. ComputeDN collects normal forces from the interfaces on the four
 * sides. Commit and revertToLastCommit delegate to the spring's stored state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


using UtilityLibrary.Tipi;
using UtilityLibrary.Matematics;
using MatrixManager;
using System.Windows.Media.Media3D;
using Objects.ElementStates;
using System.Security.Policy;
using System.IO;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Button;

namespace Objects
{
    public partial class Quad : ComputationalElement
    {
        #region Methods

        /// <summary>
        /// Shape function's computation
        /// </summary>
        /// <param name="i">first gdl, between 0 and 6</param>
        /// <param name="j">second gdl, between 0 and 6</param>
        /// <param name="nodo">nodal actual position</param>
        /// <param name="bari">barycentre coordinates</param>
        public virtual void ShapeFunction(int i, int j, Vector3[] nodo, Vector3 bari,
                                        out double[] psi_i_1, out double[] psi_i_2, out double[] psi_i_3, out double[] psi_i_4,
                                        out double[] psi_j_1, out double[] psi_j_2, out double[] psi_j_3, out double[] psi_j_4)
        {
            var quad = this;
            Vector3 unitx = Vector3.UnitX;
            Vector3 unity = Vector3.UnitY;

            // Every output starts as a zero 3-vector (x, y, z) per node. Each case below sets only
            // the components its mode moves. An index outside 0..6 matches no case and leaves all
            // four vectors at zero.
            psi_i_1 = new double[3];
            psi_i_2 = new double[3];
            psi_i_3 = new double[3];
            psi_i_4 = new double[3];
            psi_j_1 = new double[3];
            psi_j_2 = new double[3];
            psi_j_3 = new double[3];
            psi_j_4 = new double[3];

            // Cases 0 to 2 give the same unit translation along x, y or z to all four nodes.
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
                // Cases 3 to 5 are rigid rotations about x, y and z around the barycentre. Each
                // node gets the cross product of the axis with r = node - bari. For x that is (0,
                // -r.Z, r.Y), so component 0 stays zero.
                case 3:
                    psi_j_1[1] = bari.Z - nodo[0].Z;
                    psi_j_1[2] = nodo[0].Y - bari.Y;
                    psi_j_2[1] = bari.Z - nodo[1].Z;
                    psi_j_2[2] = nodo[1].Y - bari.Y;
                    psi_j_3[1] = bari.Z - nodo[2].Z;
                    psi_j_3[2] = nodo[2].Y - bari.Y;
                    psi_j_4[1] = bari.Z - nodo[3].Z;
                    psi_j_4[2] = nodo[3].Y - bari.Y;
                    break;
                case 4:
                    psi_j_1[0] = nodo[0].Z - bari.Z;
                    psi_j_1[2] = bari.X - nodo[0].X;
                    psi_j_2[0] = nodo[1].Z - bari.Z;
                    psi_j_2[2] = bari.X - nodo[1].X;
                    psi_j_3[0] = nodo[2].Z - bari.Z;
                    psi_j_3[2] = bari.X - nodo[2].X;
                    psi_j_4[0] = nodo[3].Z - bari.Z;
                    psi_j_4[2] = bari.X - nodo[3].X;
                    break;
                // Rotation about z: (-r.Y, r.X, 0). With bari at the origin and a node at (2, 1,
                // 0), the node's vector is (-1, 2, 0).
                case 5:
                    psi_j_1[0] = bari.Y - nodo[0].Y;
                    psi_j_1[1] = nodo[0].X - bari.X;
                    psi_j_2[0] = bari.Y - nodo[1].Y;
                    psi_j_2[1] = nodo[1].X - bari.X;
                    psi_j_3[0] = bari.Y - nodo[2].Y;
                    psi_j_3[1] = nodo[2].X - bari.X;
                    psi_j_4[0] = bari.Y - nodo[3].Y;
                    psi_j_4[1] = nodo[3].X - bari.X;
                    break;
                // Mode 6 leaves nodes 1 and 2 at zero and moves only nodes 3 and 4. Since unitx =
                // (1,0,0) and unity = (0,1,0), node 3 gets x = -L3·Sin3/Sin2·Sin1, y =
                // -L3·Sin3/Sin2·Cos1 and z = 0. Node 4 gets x = -L3·Sin0, y = +L3·Cos0 and z = 0.
                // These are the same values ComputeShearDisplacement uses as Cx1, Cy1, Cx4 and
                // Cy4.
                case 6:
                    psi_j_3[0] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.X + quad.Cos[1] * unity.X));
                    psi_j_3[1] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.Y + quad.Cos[1] * unity.Y));
                    psi_j_3[2] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.Z + quad.Cos[1] * unity.Z));
                    psi_j_4[0] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.X - quad.Cos[0] * unity.X));
                    psi_j_4[1] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.Y - quad.Cos[0] * unity.Y));
                    psi_j_4[2] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.Z - quad.Cos[0] * unity.Z));
                    psi_j_3[0] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.X + quad.Cos[1] * unity.X));
                    psi_j_3[1] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.Y + quad.Cos[1] * unity.Y));
                    psi_j_3[2] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.Z + quad.Cos[1] * unity.Z));
                    psi_j_4[0] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.X - quad.Cos[0] * unity.X));
                    psi_j_4[1] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.Y - quad.Cos[0] * unity.Y));
                    psi_j_4[2] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.Z - quad.Cos[0] * unity.Z));
                    break;
            }


            // The second DOF uses the same mapping as the first, so psi_i and psi_j hold equal
            // values whenever i equals j.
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
                    psi_i_4[1] = bari.Z - nodo[3].Z;
                    psi_i_4[2] = nodo[3].Y - bari.Y;
                    break;
                case 4:
                    psi_i_1[0] = nodo[0].Z - bari.Z;
                    psi_i_1[2] = bari.X - nodo[0].X;
                    psi_i_2[0] = nodo[1].Z - bari.Z;
                    psi_i_2[2] = bari.X - nodo[1].X;
                    psi_i_3[0] = nodo[2].Z - bari.Z;
                    psi_i_3[2] = bari.X - nodo[2].X;
                    psi_i_4[0] = nodo[3].Z - bari.Z;
                    psi_i_4[2] = bari.X - nodo[3].X;
                    break;
                case 5:
                    psi_i_1[0] = bari.Y - nodo[0].Y;
                    psi_i_1[1] = nodo[0].X - bari.X;
                    psi_i_2[0] = bari.Y - nodo[1].Y;
                    psi_i_2[1] = nodo[1].X - bari.X;
                    psi_i_3[0] = bari.Y - nodo[2].Y;
                    psi_i_3[1] = nodo[2].X - bari.X;
                    psi_i_4[0] = bari.Y - nodo[3].Y;
                    psi_i_4[1] = nodo[3].X - bari.X;
                    break;
                case 6:
                    psi_i_3[0] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.X + quad.Cos[1] * unity.X));
                    psi_i_3[1] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.Y + quad.Cos[1] * unity.Y));
                    psi_i_3[2] = Convert.ToDouble(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * (quad.Sin[1] * unitx.Z + quad.Cos[1] * unity.Z));
                    psi_i_4[0] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.X - quad.Cos[0] * unity.X));
                    psi_i_4[1] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.Y - quad.Cos[0] * unity.Y));
                    psi_i_4[2] = Convert.ToDouble(-quad.Length[3] * (quad.Sin[0] * unitx.Z - quad.Cos[0] * unity.Z));
                    break;
            }

            return;
        }


        /// <summary>
        /// Nodal shear displacement for the quad side (1-2).
        /// </summary>
        public virtual void ComputeShearDisplacement(Vector3[] nodo, Vector3 bari,
                                                    out double[] psi_7_1, out double[] psi_7_2, out double[] psi_7_3, out double[] psi_7_4)
        {
            var quad = this;

            // The check only writes an error to the log. Execution continues and the four vectors
            // are still computed and returned.
            if (!Quad.newversion)
            {
                EventLoggerAndDebug.Logger.Log("Error in ComputeShearDisplacement(): this function is callable only if is Quad.newversion", EventLoggerAndDebug.DebugLevel.Error);
            }
            
            psi_7_1 = new double[3];
            psi_7_2 = new double[3];
            psi_7_3 = new double[3];
            psi_7_4 = new double[3];

            // (Cx1, Cy1) and (Cx4, Cy4) are the mode-6 in-plane displacements of nodes 3 and 4,
            // the same as in ShapeFunction case 6, evaluated in single precision.
            float Cx1 = Convert.ToSingle(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * quad.Sin[1]);
            float Cy1 = Convert.ToSingle(-quad.Length[3] * quad.Sin[3] / quad.Sin[2] * quad.Cos[1]);

            float Cx4 = Convert.ToSingle(-quad.Length[3] * quad.Sin[0]);
            float Cy4 = Convert.ToSingle(+quad.Length[3] * quad.Cos[0]);

            // Gauss point
            Vector3[] Gp = new Vector3[4];
            Gp[0].X = 0;
            Gp[0].Y = 0;
            Gp[0].Z = 0;

            Gp[1].X = 0;
            Gp[1].Y = 0;
            Gp[1].Z = 0;

            // Nodes 1 and 2 keep zero displacement, while nodes 3 and 4 take the mode-6 values.
            Gp[2].X = Cx1;
            Gp[2].Y = Cy1;
            Gp[2].Z = 0;

            Gp[3].X = Cx4;
            Gp[3].Y = Cy4;
            Gp[3].Z = 0;

            // From Unknow intrinsec coordinates
            float ig;
            float jg;
            float Epsiu = 0.00001f;

            // ig and jg locate the barycentre inside the quad defined by nodo, in the intrinsic
            // coordinates that the interpolation below expects. Epsiu is passed as the tolerance
            // for that search.
            Operations.GetIntrinsecCoordinates(out ig, out jg,
                                                nodo, bari, Epsiu);

            // Bilinear interpolation of the nodal values at (ig, jg). Nodes 1 and 2 are zero, so
            // only node 3's value, weighted (1+ig)(1+jg)/4, and node 4's value, weighted
            // (1-ig)(1+jg)/4, remain. At ig = jg = 0 with Cx1 = Cx4 = -2, Cxg = (-2 - 2)/4 = -1.
            float Cxg = Cx1 * (1 + ig) * (1 + jg) / 4 + Cx4 * (1 - ig) * (1 + jg) / 4; // Interpolated displacement of the point
            float Cyg = Cy1 * (1 + ig) * (1 + jg) / 4 + Cy4 * (1 - ig) * (1 + jg) / 4; // Interpolated displacement of the point

            // All four nodes get the same interpolated vector, which acts as a common rigid
            // translation of the element.
            Vector3[] Bg = new Vector3[4];
            Bg[0].X = Cxg;
            Bg[0].Y = Cyg;
            Bg[0].Z = 0;

            Bg[1].X = Cxg;
            Bg[1].Y = Cyg;
            Bg[1].Z = 0;

            Bg[2].X = Cxg;
            Bg[2].Y = Cyg;
            Bg[2].Z = 0;

            Bg[3].X = Cxg;
            Bg[3].Y = Cyg;
            Bg[3].Z = 0;

            // side 3-4
            Vector3[] xi = new Vector3[4];
            // xi is the in-plane rotation field about z for each node, (-r.Y, r.X, 0) with r =
            // node - bari, as in ShapeFunction case 5.
            xi[0].X = bari.Y - nodo[0].Y;
            xi[0].Y = nodo[0].X - bari.X;
            xi[0].Z = 0;

            xi[1].X = bari.Y - nodo[1].Y;
            xi[1].Y = nodo[1].X - bari.X;
            xi[1].Z = 0;

            xi[2].X = bari.Y - nodo[2].Y;
            xi[2].Y = nodo[2].X - bari.X;
            xi[2].Z = 0;

            xi[3].X = bari.Y - nodo[3].Y;
            xi[3].Y = nodo[3].X - bari.X;
            xi[3].Z = 0;

            float CG;
            // CG is the rotation amplitude that ComputeUncoupledRotation derives from the nodal
            // displacements Gp, the translation Bg and the rotation field xi.
            ComputeUncoupledRotation(Bg, Gp, xi, nodo, bari,
                                out CG);


            // SHEAR CONTRIBUTION
            psi_7_1[0] = Convert.ToDouble(Gp[0].X - (Bg[0].X + xi[0].X * CG));
            // Each node's result is its mode displacement minus the rigid part, Bg + xi·CG.
            // Component z is set to 0 because every input vector is planar.
            psi_7_1[1] = Convert.ToDouble(Gp[0].Y - (Bg[0].Y + xi[0].Y * CG));
            psi_7_1[2] = 0;

            psi_7_2[0] = Convert.ToDouble(Gp[1].X - (Bg[1].X + xi[1].X * CG));
            psi_7_2[1] = Convert.ToDouble(Gp[1].Y - (Bg[1].Y + xi[1].Y * CG));
            psi_7_2[2] = 0;

            psi_7_3[0] = Convert.ToDouble(Gp[2].X - (Bg[2].X + xi[2].X * CG));
            psi_7_3[1] = Convert.ToDouble(Gp[2].Y - (Bg[2].Y + xi[2].Y * CG));
            psi_7_3[2] = 0;

            psi_7_4[0] = Convert.ToDouble(Gp[3].X - (Bg[3].X + xi[3].X * CG));
            psi_7_4[1] = Convert.ToDouble(Gp[3].Y - (Bg[3].Y + xi[3].Y * CG));
            psi_7_4[2] = 0;

            nodo = null;
            xi = null;
            Gp = null;
            Bg = null;
        }


        /// <summary>
        /// Shape function's computation used to create analytics
        /// </summary>
        /// <param name="i">first gdl, between 0 and 6</param>
        /// <param name="j">second gdl, between 0 and 6</param>
        /// <param name="nodo">nodal actual position</param>
        /// <param name="bari">barycentre coordinates</param>
        public virtual void ComputeNodalDisplacements(int i, int j, Vector3[] nodo, Vector3 bari,
                                                    out double[] psi_i_1, out double[] psi_i_2, out double[] psi_i_3, out double[] psi_i_4,
                                                    out double[] psi_j_1, out double[] psi_j_2, out double[] psi_j_3, out double[] psi_j_4)
        {
            // All outputs start at zero, so unmatched indices return zero vectors.
            psi_i_1 = new double[3];
            psi_i_2 = new double[3];
            psi_i_3 = new double[3];
            psi_i_4 = new double[3];
            psi_j_1 = new double[3];
            psi_j_2 = new double[3];
            psi_j_3 = new double[3];
            psi_j_4 = new double[3];
            double[] a;
            double[] b;
            double[] c;
            double[] d;
            

            // Cases 0 to 2 and 5 match ShapeFunction. Cases 3 and 4 keep only the out-of-plane z
            // component of the rotation field. Case 6 takes the shear vectors from
            // ComputeShearDisplacement instead of the raw mode-6 displacements.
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
                // Rotation about x keeps only z = node.Y - bari.Y, without ShapeFunction's y
                // component.
                case 3:
                    psi_j_1[2] = nodo[0].Y - bari.Y;
                    psi_j_2[2] = nodo[1].Y - bari.Y;
                    psi_j_3[2] = nodo[2].Y - bari.Y;
                    psi_j_4[2] = nodo[3].Y - bari.Y;
                    break;
                case 4:
                    psi_j_1[2] = bari.X - nodo[0].X;
                    psi_j_2[2] = bari.X - nodo[1].X;
                    psi_j_3[2] = bari.X - nodo[2].X;
                    psi_j_4[2] = bari.X - nodo[3].X;
                    break;
                case 5:
                    psi_j_1[0] = bari.Y - nodo[0].Y;
                    psi_j_1[1] = nodo[0].X - bari.X;
                    psi_j_2[0] = bari.Y - nodo[1].Y;
                    psi_j_2[1] = nodo[1].X - bari.X;
                    psi_j_3[0] = bari.Y - nodo[2].Y;
                    psi_j_3[1] = nodo[2].X - bari.X;
                    psi_j_4[0] = bari.Y - nodo[3].Y;
                    psi_j_4[1] = nodo[3].X - bari.X;
                    break;
                case 6:
                    {
                        // This is copied element by element into the already allocated outputs.
                        // When i and j are both 6, ComputeShearDisplacement runs twice with the
                        // same inputs.
                        this.ComputeShearDisplacement(nodo, bari,
                                                        out a, out b, out c, out d);

                        psi_j_1[0] = a[0];
                        psi_j_1[1] = a[1];
                        psi_j_1[2] = a[2];

                        psi_j_2[0] = b[0];
                        psi_j_2[1] = b[1];
                        psi_j_2[2] = b[2];

                        psi_j_3[0] = c[0];
                        psi_j_3[1] = c[1];
                        psi_j_3[2] = c[2];

                        psi_j_4[0] = d[0];
                        psi_j_4[1] = d[1];
                        psi_j_4[2] = d[2];
                    }
                    break;
            }

            a = null;
            b = null;
            c = null;
            d = null;
            // The first DOF uses exactly the same mapping as the second.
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
                    psi_i_1[2] = nodo[0].Y - bari.Y;
                    psi_i_2[2] = nodo[1].Y - bari.Y;
                    psi_i_3[2] = nodo[2].Y - bari.Y;
                    psi_i_4[2] = nodo[3].Y - bari.Y;
                    break;
                case 4:
                    psi_i_1[2] = bari.X - nodo[0].X;
                    psi_i_2[2] = bari.X - nodo[1].X;
                    psi_i_3[2] = bari.X - nodo[2].X;
                    psi_i_4[2] = bari.X - nodo[3].X;
                    break;
                case 5:
                    psi_i_1[0] = bari.Y - nodo[0].Y;
                    psi_i_1[1] = nodo[0].X - bari.X;
                    psi_i_2[0] = bari.Y - nodo[1].Y;
                    psi_i_2[1] = nodo[1].X - bari.X;
                    psi_i_3[0] = bari.Y - nodo[2].Y;
                    psi_i_3[1] = nodo[2].X - bari.X;
                    psi_i_4[0] = bari.Y - nodo[3].Y;
                    psi_i_4[1] = nodo[3].X - bari.X;
                    break;
                case 6:
                    {
                        this.ComputeShearDisplacement(nodo, bari,
                                                        out a, out b, out c, out d);

                        psi_i_1[0] = a[0];
                        psi_i_1[1] = a[1];
                        psi_i_1[2] = a[2];

                        psi_i_2[0] = b[0];
                        psi_i_2[1] = b[1];
                        psi_i_2[2] = b[2];

                        psi_i_3[0] = c[0];
                        psi_i_3[1] = c[1];
                        psi_i_3[2] = c[2];

                        psi_i_4[0] = d[0];
                        psi_i_4[1] = d[1];
                        psi_i_4[2] = d[2];
                    }
                    break;
            }

            return;
        }


        /// <summary>
        /// For every entry of Status.U, it accumulates the solution value of each linked global DOF
        /// times its alfa weight into the local displacement. It then restores the spring's
        /// committed state. A SpringCoulomb03 also restores its committed normal stress.
        /// </summary>
        public virtual void revertToLastCommit(LinearSystem LS)
        {
            var quad = this;

            // Revert
            for (int i = 0; i < quad.Status.U.Count(); i++)
            {
                for (int j = 0; j < quad.Aff[i].N; j++)
                {
                    // Global DOF numbers in Aff are 1-based and LS is indexed from 0, hence the -
                    // 1.
                    int index = quad.Aff[i].Read_Gdl(j) - 1;
                    quad.Status.U[i] += LS.GetX(index) * quad.Aff[i].Read_Alfa(j);
                }
            }

            quad.Spring.RevertToLastCommit();
            if (quad.Spring is SpringCoulomb03) { ((SpringCoulomb03)quad.Spring).revertToLastCommitStressNormal(); }
        }

        /// <summary>
        /// This factor converts the seventh local DOF into the diagonal quantity used by the
        /// spring: Length0·Length3·Sin0/Diago1. With lengths 2 and 3, Sin0 = 1 and Diago1 ≈ 3.606,
        /// it is 6/3.606 ≈ 1.664.
        /// </summary>
        public virtual double DAlfa2DDiag()
        {
            var quad = this;

            return quad.Length[0] * quad.Length[3] * quad.Sin[0] / quad.Diago[1];
        }

        /// <summary>
        /// This is the reciprocal of DAlfa2DDiag, converting back from the diagonal to the local
        /// DOF.
        /// </summary>
        public virtual double DDiag2DAlfa()
        {
            return 1 / this.DAlfa2DDiag();
        }

        /// <summary>
        /// This overload discards the averaged normal stress and returns only the normal-force
        /// value.
        /// </summary>
        public double ComputeDN(LinearSystem A, bool NR = false)
        {
            double auxdummy;

            return this.ComputeDN(A, out auxdummy, NR);
        }

        /// <summary>
        /// For each of the four sides, it adds up the interfaces listed for that side. The return
        /// value is the mean of sides 0 and 2 plus the mean of sides 1 and 3. The same pattern
        /// applies to the stress written into sigma.
        /// </summary>
        public double ComputeDN(LinearSystem A, out double sigma, bool NR = false)
        {
            var coll = ModelLibrary.Model.GetIstance().Collections;

            // Example: per-side stresses {2, 4, 1, 3} give sigma = (2 + 1)/2 + (4 + 3)/2 = 5.
            double[] Sigma = new double[4]; // average normal stress on interface (x) normalized by area
            double[] ForcesDN = new double[4] { 0, 0, 0, 0 };

            for (int i = 0; i < 4; i++)
            {
                double normalForce = 0;
                double Area = 0;
                // Keys missing from the model's interface collection are skipped. Every interface
                // that is found adds to Area, whether or not it belongs to this quad.
                foreach (var Ikey in this.Interfaces[i])
                {
                    if (coll.Interfaces.Collection.ContainsKey(Ikey))
                    {
                        var Iint = coll.Interfaces.Get(Ikey).GetAs<Interface>();
                        Area += Iint.Area();
                        // Forces are taken only from interfaces whose first or second parent
                        // matches this quad by both element type and key.
                        if (Iint.ParentTypeElement1 == this.TypeElem && Iint.ParentElementKey1 == this.Key || Iint.ParentTypeElement2 == this.TypeElem && Iint.ParentElementKey2 == this.Key)
                        {
                            ForcesDN[i] += Iint.ComputeDN(A, NR);

                            // Normal force obtained as integrals of the stress of the springs multiplied to their influenza Height
                            normalForce += Iint.Trasv_1.Sum(o => o.GetForce() - o.GetIncrForce());
                        }
                    }
                }


                // Normal stress averaging per interface
                if (Area > 0)
                {
                    // A side with no interface area keeps a stress of 0, and that 0 still enters
                    // the averages.
                    Sigma[i] = normalForce / Area;
                }
            }

            // Normal stress averaging per quad's couple of interfaces
            sigma = ((Sigma[0] + Sigma[2]) / 2 + (Sigma[1] + Sigma[3]) / 2);

            // Normal stress averaging per quad in the A frame of reference
            return (ForcesDN[0] + ForcesDN[2]) / 2 + (ForcesDN[1] + ForcesDN[3]) / 2;
        }

        /// <summary>
        /// This static form sums interface normal forces per side with NR false. It writes the mean
        /// of sides 0 and 2 into DN[0] and the mean of sides 1 and 3 into DN[1], so DN needs at
        /// least two entries.
        /// </summary>
        protected static void ComputeDN(ref Quad q, ModelLibrary.Collections Collections, ref LinearSystem A, ref double[] DN)
        {
            double[] Forces = new double[4] { 0, 0, 0, 0 };
            for (int I = 0; I < 4; I++)
            {
                foreach (var Ikey in q.Interfaces[I])
                {
                    if (Collections.Interfaces.Collection.ContainsKey(Ikey))
                    {
                        var Iint = Collections.Interfaces.Get(Ikey).GetAs<Interface>();
                        if (Iint.ParentTypeElement1 == q.TypeElem && Iint.ParentElementKey1 == q.Key || Iint.ParentTypeElement2 == q.TypeElem && Iint.ParentElementKey2 == q.Key)
                        {
                            Forces[I] += Iint.ComputeDN(A, false);
                        }
                    }
                }
            }

            DN[0] = (Forces[0] + Forces[2]) / 2;
            DN[1] = (Forces[1] + Forces[3]) / 2;
        }

        /// <summary>
        /// Returns the 1-based side (1 to 4) whose interface list holds I's key, or 0 if none does.
        /// If the key appears on several sides, the lowest side wins.
        /// </summary>
        public virtual int GedIdxEdgeInterface(Interface I)
        {
            var quad = this;

            for (int i = 0; i < 4; i++)
            {
                foreach (var Ikey in quad.Interfaces[i])
                {
                    if (Ikey == I.Key) return i + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Adds the global solution increments to all seven local displacements, each weighted by
        /// the alfa of its linked global DOF.
        /// </summary>
        public override void UpdateUElem(LinearSystem A)
        {
            var quad = this;
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < quad.Aff[i].N; j++)
                {
                    int index = quad.Aff[i].Read_Gdl(j) - 1;
                    quad.Status.U[i] += A.GetX(index) * quad.Aff[i].Read_Alfa(j);
                }
            }
        }

        /// <summary>
        /// Only the spring's state is committed. Status.U is left as it is.
        /// </summary>
        public virtual void Commit(LinearSystem LS)
        {
            Spring.Commit();
        }

        /// <summary>
        /// Projects a global vector onto the seven local DOFs. Each local value is the
        /// alfa-weighted sum of its linked global entries, returned in a new Vector.
        /// </summary>
        public virtual Vector GetVelocities(Vector V)
        {
            var quad = this;

            Vector velocities = new Vector(7);
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < quad.Aff[i].N; j++)
                {
                    int index = quad.Aff[i].Read_Gdl(j) - 1;
                    // Every global DOF of a local DOF with several contributions is added.
                    velocities[i] += V.Get(index) * quad.Aff[i].Read_Alfa(j);
                }
            }

            return velocities;
        }

        /// <summary>
        /// This uses the same alfa-weighted projection as GetVelocities, applied to accelerations.
        /// </summary>
        public virtual Vector GetAccelerations(Vector A)
        {
            var quad = this;

            Vector accelerations = new Vector(7);
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < quad.Aff[i].N; j++)
                {
                    int index = quad.Aff[i].Read_Gdl(j) - 1;
                    accelerations[i] += A.Get(index) * quad.Aff[i].Read_Alfa(j);
                }
            }

            return accelerations;
        }

        #region Update - ResistingForce - Energy

        /// <summary>
        /// First adds the solution into every local displacement, then sets the spring's trial
        /// value from U[6]. The order matters: the trial value must use the updated U[6].
        /// </summary>
        public override void UpdateDomain(LinearSystem LS, Analyses.IntegratorState state)
        {
            for (int i = 0; i < Status.U.Length; i++)
            {
                for (int j = 0; j < Aff[i].N; j++)
                {
                    int index = Aff[i].Read_Gdl(j) - 1;
                    Status.U[i] += LS.GetX(index) * Aff[i].Read_Alfa(j);
                    if (i == 6)
                    {
                        // For the seventh DOF, the right-hand-side value at each linked global
                        // DOF, divided by its alfa, is added to Status.f.
                        Status.f += LS.GetB(index) / Aff[i].Read_Alfa(j);
                    }
                }
            }

            SpringCoulomb03 spring03 = this.Spring as SpringCoulomb03;
            if (spring03 != null)
            {
                // The interface normal force and the averaged normal stress are recomputed with NR
                // set to true.
                double dN = this.ComputeDN(LS, out double sigma, true);
                
                // In "x" DOF norm stress is indep from an. step (only due to thermal effects).
                // In case of imposed displacements "x", the norm stress can be computed from the initially elastic behaviour.
                if (state.Step == 1)
                {
                    // sigmaInitial is captured only at step 1 and then kept, so later steps pass
                    // the first-step stress to the Takeda rule.
                    sigmaInitial = sigma;
                }

                // Scales the seventh local displacement into the spring's diagonal value.
                double U = this.DAlfa2DDiag() * this.Status.U[6];

                // Any hysteretic type other than Origin and Takeda matches no case, so no trial
                // strain is set for it here.
                switch (spring03.HystereticType)
                {
                    case HystereticTypeEnum.Origin:
                        spring03.DN = dN;
                        spring03.setTrialStrainInitial(U);
                        break;
                    case HystereticTypeEnum.Takeda:
                        spring03.setTrialStrainTakedaDiagonalQuad(U, dN, masonry, Volume, this.sigmaInitial); ///<see cref="SpringCoulomb03.setTrialStrainTakedaDiagonalQuad(double vals, double dN, Material.MasonryMaterial F, double Volume, double sigmaInitial)">
                        break;
                }
            }
            else // General purpose spring
            {
                // For other springs, only the scaled diagonal value is used, with no normal force.
                double U = DAlfa2DDiag() * Status.U[6];
                Spring.setTrialStrain(U);
            }
        }

        /// <summary>
        /// Writes one space-separated row per iteration of the SpringCoulomb03 trial state to a
        /// per-quad, per-step text file. Other spring types produce no output.
        /// </summary>
        public virtual void PrintToFileIterations(int step, double iteration)
        {
            var quad = this;

            var spring03 = quad.Spring as SpringCoulomb03;
            if (spring03 != null)
            {
                SpringCoulomb03 z = (SpringCoulomb03)quad.Spring;

                double CStrain = z.Cstrain;
                double TStrain = z.Tstrain;
                double dStrain = TStrain - CStrain;
                double tang = z.K_tang;
                double TStress = z.Tstress;
                double TStressNormal = z.TstressNormal;
                PhaseEnum TPhase = z.TPhase;
                double Mom1p = z.Mom1p;
                double Rot1p = z.Rot1p;
                double E1p = z.E1p;
                double TrotMax = z.TrotMax;
                double TrotMin = z.TrotMin;
                double TloadIndicator = z.TloadIndicator;
                double TrotPu = z.TrotPu;
                double TrotNu = z.TrotNu;

                double TrotLimPu = z.TrotLimPu;
                double TrotLimNu = z.TrotLimNu;
                double TrotYp = z.TrotYp;
                double TrotYn = z.TrotYn;


                bool append = true;
                // Iteration 1 starts a new file; every later iteration appends to it.
                if (iteration == 1) append = false;



                // The file goes in the user's Personal folder, and its name is built from the
                // quad's name and the step number.
                string writepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\QuadName_" + quad.Name.ToString() + "_Step_" + step.ToString() + ".txt";

                if (append == false)
                {
                    // Opening with append false truncates any existing file and writes only the
                    // header line. The data row for iteration 1 is then appended by the block
                    // below.
                    using (StreamWriter writetext = new StreamWriter(writepath, false))
                    {
                        writetext.Write("Iteration " +
                        "TrialStrain" + " " +
                        "dStrain" + " " +
                        "Ktang" + " " +
                        "TrialStress" + " " +
                        "TrialNormal" + " " +
                        "TPhase" + " " +
                        "TrotMax" + " " +
                        "TrotMin" + " " +
                        "TloadIndicator" + " " +
                        "TrotPu" + " " +
                        "TrotNu" + " " +
                        "Mom1p" + " " +
                        "Rot1p" + " " +
                        "E1p" + " " +
                        "TrotLimPu" + " " +
                        "TrotLimNu" + " " +
                        "TrotYp" + " " +
                        "TrotYn" + " ");

                        writetext.WriteLine(" ");
                    }
                }
                // Every call, including iteration 1, appends one row in the same column order as
                // the header.
                using (StreamWriter writetext = new StreamWriter(writepath, true))
                {
                    writetext.Write(
                        Convert.ToString(iteration) + " " +
                        Convert.ToString(TStrain) + " " +
                        Convert.ToString(dStrain) + " " +
                        Convert.ToString(tang) + " " +
                        Convert.ToString(TStress) + " " +
                        Convert.ToString(TStressNormal) + " " +
                        Convert.ToString(TPhase) + " " +
                        Convert.ToString(TrotMax) + " " +
                        Convert.ToString(TrotMin) + " " +
                        Convert.ToString(TloadIndicator) + " " +
                        Convert.ToString(TrotPu) + " " +
                        Convert.ToString(TrotNu) + " " +
                        Convert.ToString(Mom1p) + " " +
                        Convert.ToString(Rot1p) + " " +
                        Convert.ToString(E1p) + " " +
                        Convert.ToString(TrotLimPu) + " " +
                        Convert.ToString(TrotLimNu) + " " +
                        Convert.ToString(TrotYp) + " " +
                        Convert.ToString(TrotYn) + " ");

                    writetext.WriteLine(" ");
                }
            }
        }

        /// <summary>
        /// Energy increments are delegated entirely to the spring.
        /// </summary>
        public void ComputeEnergy(out double dEel, out double dEplastic,
                                             out double dEtot)
        {
            this.Spring.ComputeEnergy(out dEel, out dEplastic, out dEtot);
        }


        /// <summary>
        /// Stores the spring force scaled by DAlfa2DDiag in F[0]. The rotational-control branch of
        /// GetResistingForce reads this stored value, so this method must run before that branch.
        /// </summary>
        public override void SetResistingForce()
        {
            this.F[0] = DAlfa2DDiag() * Spring.GetForce();
        }

        /// <summary>
        /// This subtracts the element's resisting force from the right-hand side of LS through the
        /// seventh DOF's alfa weights.
        /// </summary>
        public override void GetResistingForce(LinearSystem LS, int? gdl = null)
        {
            Quad Q = this;

            // GDL on rotational control
            if (gdl != null)
            {
                int i = 6;
                // Select global dof
                for (int j = 0; j < Q.Aff[i].N; j++)
                {
                    // With gdl given, only Aff[6] entries whose 0-based global DOF equals gdl
                    // contribute, using the stored F[0]. If gdl is not linked to the seventh DOF,
                    // nothing is added.
                    if ((Q.Aff[i].Read_Gdl(j) - 1) == gdl)
                    {
                        LS.Sumb((int)(gdl), -F[0] * Q.Aff[i].Read_Alfa(j));
                    }
                }
            }
            else
            {
                // Without gdl, the force is recomputed from the spring's current force, and its
                // alfa-weighted share is subtracted at every global DOF linked to the seventh
                // local DOF.
                double normal = Q.DAlfa2DDiag() * Q.Spring.GetForce();
                for (int j = 0; j < Q.Aff[6].N; j++)
                {
                    int index = Q.Aff[6].Read_Gdl(j) - 1;
                    LS.Sumb(index, -normal * Q.Aff[6].Read_Alfa(j));
                }
            }
            return;
        }

        #endregion

        #endregion
    }
}
