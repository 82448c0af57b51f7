/*
 * Computes one scalar, phi, for a four-node quadrilateral from three nodal vector fields, reading
 * only their X and Y components. Each field and the node coordinates are expanded into bilinear
 * coefficients on the reference square [-1,1]². From these it integrates three dot products
 * exactly over the element, each weighted by the Jacobian determinant. phi is (∫rot·shear −
 * ∫rot·disp) / ∫rot·rot, the multiple of the rotation field that best matches shear minus
 * displacement in a least-squares sense. The method is static and keeps no state between calls.
 */
using Microsoft.Xna.Framework;

namespace Objects
{
    public partial class Quad : ComputationalElement
    {   
        /// <summary>
        /// Each of the four arrays is read at indices 0 to 3 only, all in the same node order, and
        /// must hold at least four entries. Z components never enter the result, and phi is
        /// assigned only once, at the end.
        /// </summary>
        public static void ComputeUncoupledRotation( Vector3[] u_disp, Vector3[] u_shear, Vector3[] u_rot, Vector3[] nodo, Vector3 bari, out float phi )
        {
            float shearTerm, dispTerm, rotTerm;

            // Bilinear coefficients of the Y field, with f(s,t) = c4 + c1·s + c3·t + c2·s·t.
            // Evaluating at (1,1), (−1,1), (−1,−1) and (1,−1) returns nodes 0, 1, 2 and 3.
            // Example: nodal values 1,0,0,0 give 0.25 for all four coefficients.
            float shearY1 = (u_shear[0].Y - u_shear[1].Y - u_shear[2].Y + u_shear[3].Y) / 4f;
            float shearY2 = (u_shear[0].Y - u_shear[1].Y + u_shear[2].Y - u_shear[3].Y) / 4f;
            float shearY3 = (u_shear[0].Y + u_shear[1].Y - u_shear[2].Y - u_shear[3].Y) / 4f;
            float shearY4 = (u_shear[0].Y + u_shear[1].Y + u_shear[2].Y + u_shear[3].Y) / 4f;

            // Same expansion for the X components, so the dot products below can pair matching
            // coefficients.
            float shearX1 = (u_shear[0].X - u_shear[1].X - u_shear[2].X + u_shear[3].X) / 4f;
            float shearX2 = (u_shear[0].X - u_shear[1].X + u_shear[2].X - u_shear[3].X) / 4f;
            float shearX3 = (u_shear[0].X + u_shear[1].X - u_shear[2].X - u_shear[3].X) / 4f;
            float shearX4 = (u_shear[0].X + u_shear[1].X + u_shear[2].X + u_shear[3].X) / 4f;

            // Rotation field coefficients, built with the same sign pattern as the shear
            // coefficients.
            float rotY1 = (u_rot[0].Y - u_rot[1].Y - u_rot[2].Y + u_rot[3].Y) / 4f;
            float rotY2 = (u_rot[0].Y - u_rot[1].Y + u_rot[2].Y - u_rot[3].Y) / 4f;
            float rotY3 = (u_rot[0].Y + u_rot[1].Y - u_rot[2].Y - u_rot[3].Y) / 4f;
            float rotY4 = (u_rot[0].Y + u_rot[1].Y + u_rot[2].Y + u_rot[3].Y) / 4f;

            float rotX1 = (u_rot[0].X - u_rot[1].X - u_rot[2].X + u_rot[3].X) / 4f;
            float rotX2 = (u_rot[0].X - u_rot[1].X + u_rot[2].X - u_rot[3].X) / 4f;
            float rotX3 = (u_rot[0].X + u_rot[1].X - u_rot[2].X - u_rot[3].X) / 4f;
            float rotX4 = (u_rot[0].X + u_rot[1].X + u_rot[2].X + u_rot[3].X) / 4f;

            float jac0, jac1, jac2;
            // Node coordinates use the same expansion. The constant term is left out because it
            // vanishes from the derivatives of the map.
            float nodeY1 = (nodo[0].Y - nodo[1].Y - nodo[2].Y + nodo[3].Y) / 4f;
            float nodeY2 = (nodo[0].Y - nodo[1].Y + nodo[2].Y - nodo[3].Y) / 4f;
            float nodeY3 = (nodo[0].Y + nodo[1].Y - nodo[2].Y - nodo[3].Y) / 4f;
            float nodeX1 = (nodo[0].X - nodo[1].X - nodo[2].X + nodo[3].X) / 4f;
            float nodeX2 = (nodo[0].X - nodo[1].X + nodo[2].X - nodo[3].X) / 4f;
            float nodeX3 = (nodo[0].X + nodo[1].X - nodo[2].X - nodo[3].X) / 4f;

            // The Jacobian determinant of the bilinear map is exactly jac0 + jac1·s + jac2·t,
            // because the s·t parts cancel. For nodes (1,1),(−1,1),(−1,−1),(1,−1) this gives 1, 0,
            // 0, so the weight is 1 everywhere and the area is 4. A reversed node order makes the
            // determinant negative, which flips all three integrals alike and leaves phi
            // unchanged.
            jac0 = nodeX1 * nodeY3 - nodeX3 * nodeY1;
            jac1 = nodeX1 * nodeY2 - nodeX2 * nodeY1;
            jac2 = nodeX2 * nodeY3 - nodeX3 * nodeY2;

            // Exact integral of rot·shear times the determinant. Over [-1,1]² the moments are ∫1 =
            // 4, ∫s² = ∫t² = 4/3 and ∫s²t² = 4/9, and every odd moment is zero, so only these
            // pairings survive. jac1 pairs products that are odd in s, and jac2 pairs those odd in
            // t.
            shearTerm = jac1 * (rotX1 * shearX4 + rotX4 * shearX1 + rotY1 * shearY4 + rotY4 * shearY1) * 4f / 3f +
                jac1 * (rotX2 * shearX3 + rotX3 * shearX2 + rotY2 * shearY3 + rotY3 * shearY2) * 4f / 9f +
                jac2 * (rotX1 * shearX2 + rotX2 * shearX1 + rotY1 * shearY2 + rotY2 * shearY1) * 4f / 9f +
                jac2 * (rotX3 * shearX4 + rotX4 * shearX3 + rotY3 * shearY4 + rotY4 * shearY3) * 4f / 3f +
                jac0 * (rotX1 * shearX1 + rotY1 * shearY1) * 4f / 3f +
                jac0 * (rotX2 * shearX2 + rotY2 * shearY2) * 4f / 9f +
                jac0 * (rotX3 * shearX3 + rotY3 * shearY3) * 4f / 3f +
                jac0 * (rotX4 * shearX4 + rotY4 * shearY4) * 4f;

            // Rotation coefficients are recomputed with the same formulas, so each _b value equals
            // its counterpart above.
            float rotY1_b = (u_rot[0].Y - u_rot[1].Y - u_rot[2].Y + u_rot[3].Y) / 4f;
            float rotY2_b = (u_rot[0].Y - u_rot[1].Y + u_rot[2].Y - u_rot[3].Y) / 4f;
            float rotY3_b = (u_rot[0].Y + u_rot[1].Y - u_rot[2].Y - u_rot[3].Y) / 4f;
            float rotY4_b = (u_rot[0].Y + u_rot[1].Y + u_rot[2].Y + u_rot[3].Y) / 4f;

            float rotX1_b = (u_rot[0].X - u_rot[1].X - u_rot[2].X + u_rot[3].X) / 4f;
            float rotX2_b = (u_rot[0].X - u_rot[1].X + u_rot[2].X - u_rot[3].X) / 4f;
            float rotX3_b = (u_rot[0].X + u_rot[1].X - u_rot[2].X - u_rot[3].X) / 4f;
            float rotX4_b = (u_rot[0].X + u_rot[1].X + u_rot[2].X + u_rot[3].X) / 4f;

            // Displacement field coefficients, with the same layout as the shear and rotation
            // ones.
            float dispY1 = (u_disp[0].Y - u_disp[1].Y - u_disp[2].Y + u_disp[3].Y) / 4f;
            float dispY2 = (u_disp[0].Y - u_disp[1].Y + u_disp[2].Y - u_disp[3].Y) / 4f;
            float dispY3 = (u_disp[0].Y + u_disp[1].Y - u_disp[2].Y - u_disp[3].Y) / 4f;
            float dispY4 = (u_disp[0].Y + u_disp[1].Y + u_disp[2].Y + u_disp[3].Y) / 4f;

            float dispX1 = (u_disp[0].X - u_disp[1].X - u_disp[2].X + u_disp[3].X) / 4f;
            float dispX2 = (u_disp[0].X - u_disp[1].X + u_disp[2].X - u_disp[3].X) / 4f;
            float dispX3 = (u_disp[0].X + u_disp[1].X - u_disp[2].X - u_disp[3].X) / 4f;
            float dispX4 = (u_disp[0].X + u_disp[1].X + u_disp[2].X + u_disp[3].X) / 4f;

            float jac0_b, jac1_b, jac2_b;
            // Node expansion and determinant are repeated with identical formulas, giving the same
            // jac values as before.
            float nodeY1_b = (nodo[0].Y - nodo[1].Y - nodo[2].Y + nodo[3].Y) / 4f;
            float nodeY2_b = (nodo[0].Y - nodo[1].Y + nodo[2].Y - nodo[3].Y) / 4f;
            float nodeY3_b = (nodo[0].Y + nodo[1].Y - nodo[2].Y - nodo[3].Y) / 4f;
            float nodeX1_b = (nodo[0].X - nodo[1].X - nodo[2].X + nodo[3].X) / 4f;
            float nodeX2_b = (nodo[0].X - nodo[1].X + nodo[2].X - nodo[3].X) / 4f;
            float nodeX3_b = (nodo[0].X + nodo[1].X - nodo[2].X - nodo[3].X) / 4f;

            jac0_b = nodeX1_b * nodeY3_b - nodeX3_b * nodeY1_b;
            jac1_b = nodeX1_b * nodeY2_b - nodeX2_b * nodeY1_b;
            jac2_b = nodeX2_b * nodeY3_b - nodeX3_b * nodeY2_b;

            // The same integral as shearTerm, with the displacement field in place of shear.
            dispTerm = jac1_b * (dispX1 * rotX4_b + dispX4 * rotX1_b + dispY1 * rotY4_b + dispY4 * rotY1_b) * 4f / 3f +
                jac1_b * (dispX2 * rotX3_b + dispX3 * rotX2_b + dispY2 * rotY3_b + dispY3 * rotY2_b) * 4f / 9f +
                jac2_b * (dispX1 * rotX2_b + dispX2 * rotX1_b + dispY1 * rotY2_b + dispY2 * rotY1_b) * 4f / 9f +
                jac2_b * (dispX3 * rotX4_b + dispX4 * rotX3_b + dispY3 * rotY4_b + dispY4 * rotY3_b) * 4f / 3f +
                jac0_b * (dispX1 * rotX1_b + dispY1 * rotY1_b) * 4f / 3f +
                jac0_b * (dispX2 * rotX2_b + dispY2 * rotY2_b) * 4f / 9f +
                jac0_b * (dispX3 * rotX3_b + dispY3 * rotY3_b) * 4f / 3f +
                jac0_b * (dispX4 * rotX4_b + dispY4 * rotY4_b) * 4f;

            // A third identical copy of the rotation coefficients, used only by rotTerm.
            float rotY1_c = (u_rot[0].Y - u_rot[1].Y - u_rot[2].Y + u_rot[3].Y) / 4f;
            float rotY2_c = (u_rot[0].Y - u_rot[1].Y + u_rot[2].Y - u_rot[3].Y) / 4f;
            float rotY3_c = (u_rot[0].Y + u_rot[1].Y - u_rot[2].Y - u_rot[3].Y) / 4f;
            float rotY4_c = (u_rot[0].Y + u_rot[1].Y + u_rot[2].Y + u_rot[3].Y) / 4f;

            float rotX1_c = (u_rot[0].X - u_rot[1].X - u_rot[2].X + u_rot[3].X) / 4f;
            float rotX2_c = (u_rot[0].X - u_rot[1].X + u_rot[2].X - u_rot[3].X) / 4f;
            float rotX3_c = (u_rot[0].X + u_rot[1].X - u_rot[2].X - u_rot[3].X) / 4f;
            float rotX4_c = (u_rot[0].X + u_rot[1].X + u_rot[2].X + u_rot[3].X) / 4f;

            float jac0_c, jac1_c, jac2_c;
            float nodeY1_c = (nodo[0].Y - nodo[1].Y - nodo[2].Y + nodo[3].Y) / 4f;
            float nodeY2_c = (nodo[0].Y - nodo[1].Y + nodo[2].Y - nodo[3].Y) / 4f;
            float nodeY3_c = (nodo[0].Y + nodo[1].Y - nodo[2].Y - nodo[3].Y) / 4f;
            float nodeX1_c = (nodo[0].X - nodo[1].X - nodo[2].X + nodo[3].X) / 4f;
            float nodeX2_c = (nodo[0].X - nodo[1].X + nodo[2].X - nodo[3].X) / 4f;
            float nodeX3_c = (nodo[0].X + nodo[1].X - nodo[2].X - nodo[3].X) / 4f;

            jac0_c = nodeX1_c * nodeY3_c - nodeX3_c * nodeY1_c;
            jac1_c = nodeX1_c * nodeY2_c - nodeX2_c * nodeY1_c;
            jac2_c = nodeX2_c * nodeY3_c - nodeX3_c * nodeY2_c;

            // Integral of |rot|² times the determinant. Each cross product appears once with a
            // factor 2, since both orders of a pair are equal. It is zero when the rotation field
            // has no X or Y part, for example when every u_rot is zero.
            rotTerm = 4f * jac0_c * (rotX1_c * rotX1_c + rotY1_c * rotY1_c) / 3f +
                4f * jac0_c * (rotX2_c * rotX2_c + rotY2_c * rotY2_c) / 9f +
                4f * jac0_c * (rotX3_c * rotX3_c + rotY3_c * rotY3_c) / 3f +
                4f * jac0_c * (rotX4_c * rotX4_c + rotY4_c * rotY4_c) +
                4f * jac1_c * (2f * rotX1_c * rotX4_c + 2f * rotY1_c * rotY4_c) / 3f +
                4f * jac1_c * (2f * rotX2_c * rotX3_c + 2f * rotY2_c * rotY3_c) / 9f +
                4f * jac2_c * (2f * rotX1_c * rotX2_c + 2f * rotY1_c * rotY2_c) / 9f +
                4f * jac2_c * (2f * rotX3_c * rotX4_c + 2f * rotY3_c * rotY4_c) / 3f;

            // This ratio minimises the integral of |shear − disp − phi·rot|². Example on the
            // square above, with every u_rot (1,0), u_shear (3,0) and u_disp (1,0): the terms are
            // 12, 4 and 4, giving phi = (12 − 4) / 4 = 2. When rotTerm is 0, float division yields
            // infinity or NaN and throws no exception.
            phi = (shearTerm - dispTerm) / rotTerm;
        }
    }
}
