/*
 * Builds local-to-global frame matrices for a segment from its two end points, converts points
 * between such frames, finds the eigenvalues of a symmetric 3x3 block by solving its
 * characteristic cubic, interpolates tabulated curves linearly or on log-log scales, and computes
 * planes, polygon areas and small scalar helpers. The frame builders put the local axes in the
 * columns of the upper 3x3 block and the origin in M14, M24, M34, and the point conversions pass
 * those matrices to MatrixPerVector3. GetEigenvalues calls the private cubic solver SolveP3, which
 * uses root3 for real cube roots. The interpolation overloads share one bracketing scan over
 * ascending x samples, and the methods shown keep no state between calls.
 */
using Plot2014;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Xna.Framework;
using static System.Math;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {
        #region Operazioni vettori
        /// <summary>
        /// Places a vertex given in an ellipse frame into global coordinates: the frame axis runs
        /// from P1 to P2, its origin is the midpoint of the two, and 0 is passed as the turn about
        /// the axis.
        /// </summary>
        public static Vector3 ElipseLocalToGlobal(Vector3 P1, Vector3 P2, Vector3 VertexPolygon)
        {
            return MatrixPerVector3(GetElipseRotationMatrixLocalToGlobal(P1, P2, 0), VertexPolygon);
        }

        /// <summary>
        /// Maps a local point P to global coordinates through the matrix whose columns are e1, e2,
        /// e3 and whose fourth column holds Origin; the axes are used as given, without normalising
        /// or orthogonalising them.
        /// </summary>
        public static Vector3 VectorLocalToGlobal(Vector3 e1, Vector3 e2, Vector3 e3, Vector3 Origin, Vector3 P)
        {
            return MatrixPerVector3(GetMatrixRotoTranslationByReferenceSystem(e1, e2, e3, Origin), P);
        }

        /// <summary>
        /// Origin is subtracted from P first, and transposing the frame matrix turns the axis
        /// columns into rows, which for orthonormal e1, e2, e3 is the inverse of the rotation part.
        /// </summary>
        public static Vector3 VectorGlobalToLocal(Vector3 e1, Vector3 e2, Vector3 e3, Vector3 Origin, Vector3 P)
        {
            return MatrixPerVector3(Matrix.Transpose(GetMatrixRotoTranslationByReferenceSystem(e1, e2, e3, Origin)), P - Origin);
        }

        /// <summary>
        /// Ricava le versori dello evrso della mesh nel riferimento locale dell'elemento
        /// </summary>
        /// <param name="P1">coordinata di P1</param>
        /// <param name="P2">coordinata di P2</param>
        /// <param name="RotationLocalX">rotazioneatorno a X: per il paret rotation di Scia</param>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <param name="e3"></param>
        public static void FrameVersoriLocal(Vector3 P1, Vector3 P2, float RotationLocalX, out Vector3 e1, out Vector3 e2, out Vector3 e3)
        {
            // The three columns of the upper 3x3 block are the local axes in global coordinates:
            // column 1 is the direction from P1 to P2, and columns 2 and 3 are the two
            // cross-section axes turned by RotationLocalX degrees.
            Matrix MatriceRotTran = GetLineRotationMatrixLocalToGlobal(P1, P2, RotationLocalX);
            e1 = new Vector3(MatriceRotTran.M11,MatriceRotTran.M21,MatriceRotTran.M31);
            e2 = new Vector3(MatriceRotTran.M12, MatriceRotTran.M22, MatriceRotTran.M32);
            e3 = new Vector3(MatriceRotTran.M13, MatriceRotTran.M23, MatriceRotTran.M33);
        }

        /// <summary>
        /// Ricava la matrice di rototraslazione del riferimento locale rispetto a quello globale
        /// </summary>
        /// <param name="P1"></param>
        /// <param name="P2"></param>
        /// <param name="RotationLocalX"></param>
        /// <returns></returns>
        public static Matrix GetLineRotationMatrixLocalToGlobal(Vector3 P1, Vector3 P2, float RotationLocalX)
        {
            // Builds an orthonormal right-handed frame: k1 is the unit vector from P1 to P2, k2 is
            // horizontal (zero Z) and perpendicular to k1, and k3 = k1 x k2; the result maps local
            // to global with P1 as origin.
            Vector3 k1, k2, k3;
            Matrix MatriceRotTran = new Matrix();
            // A vertical segment has no horizontal direction to build k2 from (Fml would be zero),
            // so global Y is taken as k2 and k1 is +Z or -Z. Coincident points also land here and
            // get k1 = -Z, because P2.Z > P1.Z is false. For k1 = (0,0,1) the cross product gives
            // k3 = (-1,0,0).
            if (P2.X == P1.X && P2.Y == P1.Y)
            {
                k1.X = 0;
                k1.Y = 0;
                if (P2.Z > P1.Z) k1.Z = 1.0F;
                else k1.Z = -1.0F;
                k2.X = 0;
                k2.Y = 1;
                k2.Z = 0;
                k3.X = k1.Y * k2.Z - k2.Y * k1.Z;
                k3.Y = k1.Z * k2.X - k2.Z * k1.X;
                k3.Z = k1.X * k2.Y - k2.X * k1.Y;
            }
            else
            {
                // Example: P1 = (0,0,0), P2 = (3,4,0) gives Lungh = 5, k1 = (0.6,0.8,0), Fml = 1,
                // k2 = (-0.8,0.6,0) and k3 = (0,0,1).
                float Lungh = (P2 - P1).Length();
                k1.X = (P2.X - P1.X) / Lungh;
                k1.Y = (P2.Y - P1.Y) / Lungh;
                k1.Z = (P2.Z - P1.Z) / Lungh;
                // Fml is the length of k1's horizontal part; dividing (-k1.Y, k1.X, 0) by it makes
                // k2 a unit vector even when the segment is steep.
                float Fml = (float)Math.Pow(Math.Pow(k1.X, 2) + Math.Pow(k1.Y, 2), .5);
                k2.X = -k1.Y / Fml; ;
                k2.Y = k1.X / Fml; ;
                k2.Z = 0;
                k3.X = k1.Y * k2.Z - k2.Y * k1.Z;
                k3.Y = k1.Z * k2.X - k2.Z * k1.X;
                k3.Z = k1.X * k2.Y - k2.X * k1.Y;
            }
            // The axes go in as columns. The translation slots and the bottom row are set to zero
            // and 1 here, so the multiplication below acts only on the 3x3 block.
            MatriceRotTran.M11 = k1.X;
            MatriceRotTran.M12 = k2.X;
            MatriceRotTran.M13 = k3.X;
            MatriceRotTran.M14 = 0;
            MatriceRotTran.M21 = k1.Y;
            MatriceRotTran.M22 = k2.Y;
            MatriceRotTran.M23 = k3.Y;
            MatriceRotTran.M24 = 0;
            MatriceRotTran.M31 = k1.Z;
            MatriceRotTran.M32 = k2.Z;
            MatriceRotTran.M33 = k3.Z;
            MatriceRotTran.M34 = 0;
            MatriceRotTran.M41 = 0;
            MatriceRotTran.M42 = 0;
            MatriceRotTran.M43 = 0;
            MatriceRotTran.M44 = 1;
            // A turn is applied only when the angle is nonzero, and the angle arrives in degrees.
            if (RotationLocalX != 0)
            {
                RotationLocalX *= deg2rad;
                Matrix RotMat = Matrix.CreateRotationX(RotationLocalX);
                // Multiplying on the right by an XNA X-rotation recombines only columns 2 and 3,
                // so k1 stays the segment direction while k2 and k3 turn about it.
                MatriceRotTran = Matrix.Multiply(MatriceRotTran, RotMat);
            }
            // The origin P1 is written only after the rotation, so the product cannot mix it into
            // the axes. It sits in the fourth column, not in XNA's usual fourth row.
            MatriceRotTran.M14 = P1.X;
            MatriceRotTran.M24 = P1.Y;
            MatriceRotTran.M34 = P1.Z;
            return MatriceRotTran;
        }

        /// <summary>
        /// Ricava la matrice di rototraslazione del riferimento locale rispetto a quello globale
        /// </summary>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <param name="e3"></param>
        /// <param name="Origin"> Origine del riferimento locale espresso nel globale</param>
        /// <returns>Matrice Trasformazione</returns>
        public static Matrix GetMatrixRotoTranslationByReferenceSystem(Vector3 e1, Vector3 e2, Vector3 e3, Vector3 Origin)
        {
            // Uses the same layout as GetLineRotationMatrixLocalToGlobal, but the caller's axes
            // are placed as columns just as given and Origin goes in M14, M24, M34.
            Matrix MatriceRotTran = new Matrix();
            MatriceRotTran.M11 = e1.X;
            MatriceRotTran.M12 = e2.X;
            MatriceRotTran.M13 = e3.X;
            MatriceRotTran.M14 = 0;
            MatriceRotTran.M21 = e1.Y;
            MatriceRotTran.M22 = e2.Y;
            MatriceRotTran.M23 = e3.Y;
            MatriceRotTran.M24 = 0;
            MatriceRotTran.M31 = e1.Z;
            MatriceRotTran.M32 = e2.Z;
            MatriceRotTran.M33 = e3.Z;
            MatriceRotTran.M34 = 0;
            MatriceRotTran.M41 = 0;
            MatriceRotTran.M42 = 0;
            MatriceRotTran.M43 = 0;
            MatriceRotTran.M44 = 1;
            MatriceRotTran.M14 = Origin.X;
            MatriceRotTran.M24 = Origin.Y;
            MatriceRotTran.M34 = Origin.Z;
            return MatriceRotTran;
        }

        /// <summary>
        /// Finds the roots of a x^3 + b x^2 + c x + d = 0 by Cardano's method on the monic form.
        /// The result is null when a or d is zero, has one element when only one root is real, and
        /// has three elements otherwise, with a repeated root stored twice.
        /// </summary>
        static private float[] cubicsolve(float a, float b, float c, float d)
        {
            float[] eig = null;
            if (a == 0) return eig;
            if (d == 0) return eig;
            // Dividing by a makes the cubic monic, so q, r and the discriminant below follow the
            // standard reduced form; term1 = b/3 is the shift back from the depressed cubic.
            b /= a;
            c /= a;
            d /= a;
            float disc;
            float q = (3.0f * c - (b * b)) / 9.0f;
            float r = -(27.0f * d) + b * (9.0f * c - 2.0f * (b * b));
            r /= 54.0f;
            // disc = q^3 + r^2 decides the case: positive means one real root, zero means a
            // repeated root, and negative means three distinct real roots.
            disc = q * q * q + r * r;
            float term1 = b / 3.0f;
            if (disc > 0)
            { // one root real, two are complex
                eig = new float[1];
                float s = r + sqrt(disc);
                // Taking the cube root of the absolute value and restoring the sign avoids
                // Math.Pow returning NaN for a negative base with a fractional exponent.
                s = (s < 0) ? -pow(-s, 1.0f / 3.0f) : pow(s, 1.0f / 3.0f);
                float t = r - sqrt(disc);
                t = (t < 0) ? -pow(-t, 1.0f / 3.0f) : pow(t, 1.0f / 3.0f);
                eig[0] = -term1 + s + t;
                return eig;
            }
            else  if (disc == 0)
            { // All roots real, at least two are equal.
                eig = new float[3];
                // With disc zero, r13 = cbrt(r) gives the roots -b/3 + 2 r13 and -b/3 - r13, the
                // latter stored twice.
                float r13 = (r < 0) ? -pow(-r, 1.0f / 3.0f) : pow(r, 1.0f / 3.0f);
                eig[0] = -term1 + 2.0f * r13;
                eig[1] = -(r13 + term1);
                eig[2] = eig[1];
                return eig;
            }
            else
            {// Only option left is that all roots are real and unequal (to get here, q < 0)
                // Here q was negative, so after negating it q^3 is positive and r / sqrt(q^3) is
                // the cosine of the angle used by the trigonometric form.
                q = -q;
                float dum1;
                dum1 = q * q * q;
                dum1 = Acos(r / sqrt(dum1), 6);

                float r2 = 2.0f * sqrt(q);
                eig = new float[3];
                eig[0] = -term1 + r2 * Cos(dum1 / 3.0f, 6);
                // Adding 2π and 4π before dividing by 3 gives the other two branches, so the roots
                // are -b/3 + 2 sqrt(q) cos((θ + 2πk)/3) for k = 0, 1, 2.
                eig[1] = -term1 + r2 * Cos((dum1 + 6.2831855f) / 3.0f, 6);
                eig[2] = -term1 + r2 * Cos((dum1 + 12.566371f) / 3.0f, 6);
                return eig;
            }
        }

        /// <summary>
        /// Takes the cube root of a positive x. Scaling x by 8 while halving s, or by 1/8 while
        /// doubling s, brings x into [1, 8]; six Newton steps for r^3 = x then start from 1.5.
        /// Example: x = 27 becomes 3.375 with s = 2; 1.5 already satisfies r = x / r^2 there, so
        /// the result is 1.5 * 2 = 3. Zero or negative x never leaves the first loop, which is why
        /// callers go through root3.
        /// </summary>
        static private float _root3(float x)
        {
            float s = 1.0f;
            while (x < 1.0f)
            {
                x *= 8.0f;
                s *= 0.5f;
            }
            while (x > 8.0f)
            {
                x *= 0.125f;
                s *= 2.0f;
            }
            float r = 1.5f;
            float one_third = 1.0f / 3.0f;
            // Each line is one Newton step, r -= (r^3 - x) / (3 r^2), written as one third of r -
            // x / r^2.
            r -= one_third * (r - x / (r * r));
            r -= one_third * (r - x / (r * r));
            r -= one_third * (r - x / (r * r));
            r -= one_third * (r - x / (r * r));
            r -= one_third * (r - x / (r * r));
            r -= one_third * (r - x / (r * r));
            return r * s;
        }
        /// <summary>
        /// Extends _root3 to all signs: the sign is removed before the call and put back after, and
        /// zero returns zero directly.
        /// </summary>
        static private float root3(float x)
        {
            if (x > 0) return _root3(x);
            else if (x < 0) return -_root3(-x);
            else return 0.0f;
        }

        /// <summary>
        /// Finds the roots of x^2 - a x + b = 0. When D = a^2/4 - b is not negative, it stores a/2
        /// + sqrt(D) and a/2 - sqrt(D) and returns 2. Otherwise it stores the real part a/2 and the
        /// imaginary magnitude sqrt(-D) and returns 0. Example: a = 5, b = 6 gives D = 0.25 and the
        /// roots 3 and 2.
        /// </summary>
        static private int SolveP2(out float[] x, float a, float b)
        {// Solve cos x = (a/2) / sqrt(-b)
            x = new float[2];
            float D = 0.25f * a * a - b;
            if (D >= 0)
            {
                D = sqrt(D);
                x[0] = 0.5f * a + D;
                x[1] = 0.5f * a - D;
                return 2;
            }
            else
            {
                x[0] = 0.5f * a;
                x[1] = sqrt(-D);
                return 0;
            }
        }

        /// <summary>
        /// Finds the roots of the monic cubic x^3 + a x^2 + b x + c = 0, and the return value tells
        /// how to read x. 3 means three real roots; 2 means a double root, with x[1] and x[2]
        /// equal; 1 means x[0] is the real root and x[1] ± i x[2] is the complex pair.
        /// </summary>
        static private int SolveP3(out float[] x, float a, float b, float c)
        {// Solve cos x = (2a^3-9ab+27c)/(2 sqrt((a^2-3b)^3)
            x = new float[3];
            float PI2 = 2.0f * PI;
            float a2 = a * a;
            float q = (a2 - 3 * b) / 9;
            float r = (a * (2 * a2 - 9 * b) + 27 * c) / 54;
            float r2 = r * r;
            float q3 = q * q * q;
            // r^2 < q^3 is the case with three real roots. Example: the roots 1, 2, 3 give a = -6,
            // b = 11, c = -6, so q = 1/3 and r = 0; t becomes acos(0) = π/2, and the three cosines
            // yield 1, 3 and 2.
            if (r2 < q3)
            {
                float t = r / sqrt(q3);
                // Rounding can push r / sqrt(q^3) just outside [-1, 1], where an arccosine has no
                // real value; clamping keeps the angle defined.
                if (t < -1)
                {
                    t = -1;
                }
                if (t > 1)
                {
                    t = 1.0f;
                }
                t = Acos(t, 6);
                a /= 3;
                q = -2 * sqrt(q);
                x[0] = q * Cos(t / 3, 6) - a;
                x[1] = q * Cos((t + PI2) / 3, 6) - a;
                x[2] = q * Cos((t - PI2) / 3, 6) - a;
                return 3;
            }
            else
            {
                // A is the real cube root -cbrt(|r| + sqrt(r^2 - q^3)), with its sign set opposite
                // to r, and B = q / A. When A is zero, B is set to zero instead of dividing by
                // zero.
                float A = -root3(Abs(r) + sqrt(r2 - q3));
                if (r < 0) A = -A;
                float B = (A == 0 ? 0 : q / A);

                a /= 3;
                // x[0] is the real root A + B - a/3, while x[1] and x[2] are the real and
                // imaginary parts of the complex pair.
                x[0] = (A + B) - a;
                x[1] = -0.5f * (A + B) - a;
                x[2] = 0.5f * sqrt(3.0f) * (A - B);
                // Rounding moves a double root by about the cube root of the float epsilon relative
                // to the roots, so an imaginary part below that is taken as a double real root.
                if (Abs(x[2]) <= root3(1.1920929e-7f) * (Abs(x[0]) + Abs(x[1]))) { x[2] = x[1]; return 2; }
                return 1;
            }
        }

        /// <summary>
        /// Computes the eigenvalues of the symmetric 3x3 block of T, reading only its upper
        /// triangle. A diagonal block returns its diagonal directly. Otherwise the roots of the
        /// characteristic polynomial λ^3 - c1 λ^2 + c2 λ - c3 come from SolveP3, and the count it
        /// returns is passed on.
        /// </summary>
        public static int GetEigenvalues(Matrix T, out float[] eig)
        {
            eig = null;
            // Example: diagonal entries 2, 5, 7 with zero M12, M13, M23 give eig = [2, 5, 7] and a
            // count of 3, without solving the cubic.
            if ((sq(T.M12) + sq(T.M13) + sq(T.M23)) == 0)// T is diagonal.
            {
                eig = new float[3];
                eig[0] = T.M11;
                eig[1] = T.M22;
                eig[2] = T.M33;
                return 3;
            }
            else
            {
                // c1, c2 and c3 are the trace, the sum of the principal 2x2 minors and the
                // determinant, which equal the sum, the pairwise products and the product of the
                // eigenvalues.
                float c1 = T.M11 + T.M22 + T.M33;// (eig1 + eig2 + eig3);
                float c2 = (T.M11 * T.M22 + T.M22 * T.M33 + T.M33 * T.M11) - sq(T.M12) - sq(T.M13) - sq(T.M23);// (eig1 * eig2 + eig2 * eig3 + eig3 * eig1);
                // Determinant() works on the whole 4x4 matrix, so c3 equals the 3x3 determinant
                // when the fourth row and column are those of the identity.
                float c3 = T.Determinant();  // (eig1 * eig2 * eig3);
                float[] eigen;
                // The signs are flipped because SolveP3 expects the form x^3 + a x^2 + b x + c.
                int nroots = SolveP3(out eigen, -c1, c2, -c3);// solve eigenvalues
                if (nroots == 1)
                {
                    // With one real root the array holds that root followed by 0; with two, it
                    // holds the single root and the double root once each.
                    eig = new float[] { eigen[0], 0 };
                }
                else if (nroots == 2)
                {
                    eig = new float[] { eigen[0], eigen[1] };
                }
                else if (nroots == 3)
                {
                    eig = new float[] { eigen[0], eigen[1], eigen[2] };
                }
                return nroots;
            }
        }
        #endregion

        /// <summary>
        /// Uses the same axes as GetLineRotationMatrixLocalToGlobal, including the vertical-segment
        /// branch, but the origin is the midpoint of P1 and P2. Example: P1 = (0,0,0), P2 = (4,0,0)
        /// gives the axes X, Y, Z and the origin (2,0,0).
        /// </summary>
        public static Matrix GetElipseRotationMatrixLocalToGlobal(Vector3 P1, Vector3 P2, float RotationLocalX)
        {
            Vector3 k1, k2, k3;
            Matrix MatriceRotTran = new Matrix();
            if (P2.X == P1.X && P2.Y == P1.Y)
            {
                k1.X = 0;
                k1.Y = 0;
                if (P2.Z > P1.Z) k1.Z = 1.0F;
                else k1.Z = -1.0F;
                k2.X = 0;
                k2.Y = 1;
                k2.Z = 0;
                k3.X = k1.Y * k2.Z - k2.Y * k1.Z;
                k3.Y = k1.Z * k2.X - k2.Z * k1.X;
                k3.Z = k1.X * k2.Y - k2.X * k1.Y;
            }
            else
            {
                float Lungh = (P2 - P1).Length();
                k1.X = (P2.X - P1.X) / Lungh;
                k1.Y = (P2.Y - P1.Y) / Lungh;
                k1.Z = (P2.Z - P1.Z) / Lungh;
                float Fml = (float)Math.Pow(Math.Pow(k1.X, 2) + Math.Pow(k1.Y, 2), .5);
                k2.X = -k1.Y / Fml; ;
                k2.Y = k1.X / Fml; ;
                k2.Z = 0;
                k3.X = k1.Y * k2.Z - k2.Y * k1.Z;
                k3.Y = k1.Z * k2.X - k2.Z * k1.X;
                k3.Z = k1.X * k2.Y - k2.X * k1.Y;
            }
            MatriceRotTran.M11 = k1.X;
            MatriceRotTran.M12 = k2.X;
            MatriceRotTran.M13 = k3.X;
            MatriceRotTran.M14 = 0;
            MatriceRotTran.M21 = k1.Y;
            MatriceRotTran.M22 = k2.Y;
            MatriceRotTran.M23 = k3.Y;
            MatriceRotTran.M24 = 0;
            MatriceRotTran.M31 = k1.Z;
            MatriceRotTran.M32 = k2.Z;
            MatriceRotTran.M33 = k3.Z;
            MatriceRotTran.M34 = 0;
            MatriceRotTran.M41 = 0;
            MatriceRotTran.M42 = 0;
            MatriceRotTran.M43 = 0;
            MatriceRotTran.M44 = 1;
            MatriceRotTran.M14 = (0.5f) * (P1.X + P2.X);
            MatriceRotTran.M24 = (0.5f) * (P1.Y + P2.Y);
            MatriceRotTran.M34 = (0.5f) * (P1.Z + P2.Z);
            return MatriceRotTran;
        }

        /// <summary>
        /// Calcola il versore medio tra n1 e n2 (n2 viene ribaltato se opposto a n1) e lo salva in n1
        /// </summary>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        public static void GetAverageVersor(ref Vector3 n1, Vector3 n2)
        {
            // When the two vectors point into opposite half-spaces (negative dot product), n2 is
            // flipped before summing, so the average does not cancel out; the sum is then
            // normalised into n1. Example: n1 = (1,0,0), n2 = (-1,1,0) gives (2,-1,0) before
            // normalising.
            float verso = 1.0f;
            if (n1.X * n2.X + n1.Y * n2.Y + n1.Z * n2.Z < 0) verso *= -1.0f;
            n1 = n1 + verso * n2;
            n1.Normalize();
        }

        /// <summary>
        /// Restituisce il versore medio tra n1 e n2 (n2 viene ribaltato se opposto a n1)
        /// </summary>
        /// <param name="n1"></param>
        /// <param name="n2"></param>
        /// <returns></returns>
        public static Vector3 GetAverageVersor(Vector3 n1, Vector3 n2)
        {
            // Works on a copy of n1, so the inputs stay unchanged, and follows the same
            // flip-and-normalise rule as the ref overload.
            Vector3 Media = new Vector3(n1.X, n1.Y, n1.Z);
            float verso = 1.0f;
            if (n1.X * n2.X + n1.Y * n2.Y + n1.Z * n2.Z < 0) verso *= -1.0f;
            Media += verso * n2;
            Media.Normalize();
            return Media;
        }

        /// <summary>
        /// Restituisce il versore diretto da p1 a p2
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Vector3 GetVersorByTwoPoints(Vector3 p1, Vector3 p2)
        {
            // Coincident points leave a zero vector to normalise.
            Vector3 Versore = p2 - p1;
            Versore.Normalize();
            return Versore;
        }

        /// <summary>
        /// Ricava la matrice di rotazione (angoli in gradi), traslazione e scala
        /// </summary>
        public static Matrix MatriceRotoTraslazioneDeformazione(float angleX, float angleY, float angleZ, float posX, float posY, float posZ, float scalaX = 1f, float scalaY = 1f, float scalaZ = 1f)
        {
            // Builds a rotation from the three angles in degrees and multiplies each row by its
            // own scale factor. The translation goes in M41, M42, M43, as XNA's row-vector
            // convention expects, unlike the frame matrices above, which keep the origin in the
            // fourth column. M14, M24 and M34 stay zero from new Matrix().
            float cx, cy, cz, sx, sy, sz;
            Matrix MatriceRotTran = new Matrix();
            cx = Cos(angleX * deg2rad, 6);
            cy = Cos(angleY * deg2rad, 6);
            cz = Cos(angleZ * deg2rad, 6);
            sx = Sin(angleX * deg2rad, 6);
            sy = Sin(angleY * deg2rad, 6);
            sz = Sin(angleZ * deg2rad, 6);
            // Example: with all three angles zero, every cosine is 1 and every sine 0, so the
            // block reduces to the diagonal scalaX, scalaY, scalaZ.
            MatriceRotTran.M11 = scalaX * cy * cz;
            MatriceRotTran.M12 = scalaX * cy * sz;
            MatriceRotTran.M13 = -(scalaX * sy);
            MatriceRotTran.M21 = -(scalaY * cx * sz) + scalaY * sx * sy * cz;
            MatriceRotTran.M22 = scalaY * cx * cz + scalaY * sx * sy * sz;
            MatriceRotTran.M23 = scalaY * sx * cy;
            MatriceRotTran.M31 = scalaZ * sx * sz + scalaZ * cx * sy * cz;
            MatriceRotTran.M32 = -(scalaZ * sx * cz) + scalaZ * cx * sy * sz;
            MatriceRotTran.M33 = scalaZ * cx * cy;
            MatriceRotTran.M41 = posX;
            MatriceRotTran.M42 = posY;
            MatriceRotTran.M43 = posZ;
            MatriceRotTran.M44 = 1;
            return MatriceRotTran;
        }

        /// <summary>
        /// Interpolates y linearly at X over at least two samples whose x values ascend; lists of
        /// different length are logged and give 0. With CheckLimits, X at or outside the ends
        /// returns the end value. Without it the scans below still stop on an end sample, so no
        /// extrapolation takes place.
        /// </summary>
        public static double Interpola(List<double> Valori_x, List<double> Valori_y, double X, bool CheckLimits = true)
        {
            int ii;
            int jj;
            double m;
            double xi;
            double xj;
            double dx;
            if (Valori_x.Count != Valori_y.Count)
            {
                EventLoggerAndDebug.Logger.Log("Error 100 in Operations>Interpola: (numero elementi x = " + Valori_x.Count.ToString() + ") <> (numero elementi y=" + Valori_y.Count.ToString() + ")", EventLoggerAndDebug.DebugLevel.Error);
                return 0f;
            }
            int Max = Valori_x.Count;

            if (CheckLimits)
            {
                if (X <= Valori_x[0]) return Valori_y[0];
                if (X >= Valori_x[Max - 1]) return Valori_y[Max - 1];
            }
            // Forward scan: ii moves right while X has reached x[ii+1]. The bounds test keeps ii
            // at most Max - 1, and dx is refreshed only while a next sample exists. Example: x =
            // [0,1,3,6] with X = 2 stops at ii = 1.
            ii = 0;  // # posizioni
            xi = Valori_x[ii];
            dx = Valori_x[ii + 1] - Valori_x[ii];
            while ((((X - xi) >= dx) & (ii < (Max - 1))))
            {  // se la x è + a dx di quella con curvatura nulla alzo di un valore l'indice
                ii = ii + 1;
                xi = Valori_x[ii];
                if (ii < Max - 1)
                {
                    dx = Valori_x[ii + 1] - Valori_x[ii];
                }
            }

            // Backward scan from the last sample: jj moves left while x[jj] is at least one
            // spacing above X. In the example it stops at jj = 2, the first sample to the right of
            // X.
            jj = Max - 1;
            xj = Valori_x[jj];
            dx = Valori_x[jj] - Valori_x[jj - 1];
            while ((((xj - X) >= dx) & (jj > 0)))
            {  //  //se la x è + a dave del max  abbasso l'indice
                jj = jj - 1;
                xj = Valori_x[jj];
                if (jj > 0)
                {
                    dx = Valori_x[jj] - Valori_x[jj - 1];
                }
            }
            // Capping jj at ii + 1 keeps the slope between neighbouring samples. Example: y =
            // [0,10,30,60] gives m = (30 - 10) / (3 - 1) = 10 and a result of 10 + 10 * (2 - 1) =
            // 20.
            jj = Min(ii + 1, jj);
            if (jj > ii)
            {
                m = (Valori_y[jj] - Valori_y[ii]) / (Valori_x[jj] - Valori_x[ii]);//y2-y1/x2-x1
                return Valori_y[ii] + m * (X - Valori_x[ii]);
            }
            else
            {
                // When X falls on a sample, both scans stop on it (X = 3 gives ii = jj = 2). Equal
                // x values would make the slope divide by zero, so y[ii] is returned as it is.
                if (jj == ii || Valori_x[jj] == Valori_x[ii])
                {
                    return Valori_y[ii];
                }
                else
                {
                    // Any other jj < ii is logged and also answered with y[ii].
                    EventLoggerAndDebug.Logger.Log("Error 200 in Operations>Interpola: jj=" + jj.ToString() + "<ii=" + ii.ToString(), EventLoggerAndDebug.DebugLevel.Error);
                    return Valori_y[ii];
                }
            }
        }
        /// <summary>
        /// Uses the same scans and result as the List overload, except that jj is not capped at ii
        /// + 1 before the slope is taken.
        /// </summary>
        public static double Interpola(double[] Valori_x, double[] Valori_y, double X, bool CheckLimits = true)
        {
            int ii;
            int jj;
            double m;
            double xi;
            double xj;
            double dx;
            if (Valori_x.Length != Valori_y.Length)
            {
                EventLoggerAndDebug.Logger.Log("Error 100 in Operations>Interpola: (numero elementi x = " + Valori_x.Length.ToString() + ") <> (numero elementi y=" + Valori_y.Length.ToString() + ")", EventLoggerAndDebug.DebugLevel.Error);
                return 0f;
            }
            int Max = Valori_x.Length;

            if (CheckLimits)
            {
                if (X <= Valori_x[0]) return Valori_y[0];
                if (X >= Valori_x[Max - 1]) return Valori_y[Max - 1];
            }
            ii = 0;  // # posizioni
            xi = Valori_x[ii];
            dx = Valori_x[ii + 1] - Valori_x[ii];
            while ((((X - xi) >= dx) & (ii < (Max - 1))))
            {  // se la x è + a dx di quella con curvatura nulla alzo di un valore l'indice
                ii = ii + 1;
                xi = Valori_x[ii];
                if (ii < Max - 1)
                {
                    dx = Valori_x[ii + 1] - Valori_x[ii];
                }
            }

            jj = Max - 1;
            xj = Valori_x[jj];
            dx = Valori_x[jj] - Valori_x[jj - 1];
            while ((((xj - X) >= dx) & (jj > 0)))
            {  //  //se la x è + a dave del max  abbasso l'indice
                jj = jj - 1;
                xj = Valori_x[jj];
                if (jj > 0)
                {
                    dx = Valori_x[jj] - Valori_x[jj - 1];
                }
            }
            if (jj > ii)
            {
                m = (Valori_y[jj] - Valori_y[ii]) / (Valori_x[jj] - Valori_x[ii]);//y2-y1/x2-x1
                return Valori_y[ii] + m * (X - Valori_x[ii]);
            }
            else
            {
                if (jj == ii || Valori_x[jj] == Valori_x[ii])
                {
                    return Valori_y[ii];
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("Error 200 in Operations>Interpola: jj=" + jj.ToString() + "<ii=" + ii.ToString(), EventLoggerAndDebug.DebugLevel.Error);
                    return Valori_y[ii];
                }
            }
        }
        /// <summary>
        /// Float version with end clamping always on; otherwise it follows the double[] overload
        /// step by step.
        /// </summary>
        public static float Interpola(float[] Valori_x, float[] Valori_y, float X)
        {
            int ii;
            int jj;
            float m;
            float xi;
            float xj;
            float dx;
            if (Valori_x.Length != Valori_y.Length)
            {
                EventLoggerAndDebug.Logger.Log("Error 100 in Operations>Interpola: (numero elementi x = " + Valori_x.Length.ToString() + ") <> (numero elementi y=" + Valori_y.Length.ToString() + ")", EventLoggerAndDebug.DebugLevel.Error);
                return 0f;
            }
            int Max = Valori_x.Length;
            if (X <= Valori_x[0]) return Valori_y[0];
            if (X >= Valori_x[Max - 1]) return Valori_y[Max - 1];
            ii = 0;  // # posizioni
            xi = Valori_x[ii];
            dx = Valori_x[ii + 1] - Valori_x[ii];
            while ((((X - xi) >= dx) & (ii < (Max - 1))))
            {  // se la x è + a dx di quella con curvatura nulla alzo di un valore l'indice
                ii = ii + 1;
                xi = Valori_x[ii];
                if (ii < Max - 1)
                {
                    dx = Valori_x[ii + 1] - Valori_x[ii];
                }
            }

            jj = Max - 1;
            xj = Valori_x[jj];
            dx = Valori_x[jj] - Valori_x[jj - 1];
            while ((((xj - X) >= dx) & (jj > 0)))
            {  //  //se la x è + a dave del max  abbasso l'indice
                jj = jj - 1;
                xj = Valori_x[jj];
                if (jj > 0)
                {
                    dx = Valori_x[jj] - Valori_x[jj - 1];
                }
            }
            if (jj > ii)
            {
                m = (Valori_y[jj] - Valori_y[ii]) / (Valori_x[jj] - Valori_x[ii]);//y2-y1/x2-x1
                return Valori_y[ii] + m * (X - Valori_x[ii]);
            }
            else
            {
                if (jj == ii || Valori_x[jj] == Valori_x[ii])
                {
                    return Valori_y[ii];
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("Error 200 in Operations>Interpola: jj=" + jj.ToString() + "<ii=" + ii.ToString(), EventLoggerAndDebug.DebugLevel.Error);
                    return Valori_y[ii];
                }
            }
        }

        /// <summary>
        /// Interpolates on log-log scales: between the bracketing samples, log10 y is linear in
        /// log10 x, so y follows a power law. The x and y values used must be positive for the
        /// logarithms to be real. Example: x = [1, 100], y = [10, 1000] and X = 10 give LogP = 1 +
        /// 2 * 1 / 2 = 2 and a result of 100.
        /// </summary>
        public static float InterpolaLog(float[] Valori_x, float[] Valori_y, float X)
        {
            int ii;
            int jj;
            float lm;
            float xi;
            float xj;
            float dx;
            if (Valori_x.Length != Valori_y.Length)
            {
                EventLoggerAndDebug.Logger.Log("Error 100 in Operations>Interpola: (numero elementi x = " + Valori_x.Length.ToString() + ") <> (numero elementi y=" + Valori_y.Length.ToString() + ")", EventLoggerAndDebug.DebugLevel.Error);
                return 0f;
            }
            int Max = Valori_x.Length;
            if (X <= Valori_x[0]) return Valori_y[0];
            if (X >= Valori_x[Max - 1]) return Valori_y[Max - 1];
            // An exact match with a sample returns its y directly, so LogP is used for X lying
            // between samples.
            for (int ilog = 0; ilog < Valori_x.Length; ilog++)
            {
                if (Valori_x[ilog] == X)
                {
                    return Valori_y[ilog];
                }
            }
            ii = 0;  // # posizioni
            xi = Valori_x[ii];
            dx = Valori_x[ii + 1] - Valori_x[ii];
            while (((X - xi) >= dx) & (ii < (Max - 1)))
            {  // se la x è + a dx di quella con curvatura nulla alzo di un valore l'indice
                ii = ii + 1;
                xi = Valori_x[ii];
                if (ii < Max - 1) dx = Valori_x[ii + 1] - Valori_x[ii];
            }
            jj = Max - 1;
            xj = Valori_x[jj];
            dx = Valori_x[jj] - Valori_x[jj - 1];
            while (((xj - X) >= dx) & (jj > 0))
            {  //  //se la x è + a dave del max  abbasso l'indice
                jj = jj - 1;
                xj = Valori_x[jj];
                if (jj > 0) dx = Valori_x[jj] - Valori_x[jj - 1];
            }
            if (jj > ii)
            {
                // LogP returns log10 of the result, hence the power of ten.
                lm = LogP(Valori_y[ii], Valori_y[jj], Valori_x[ii], Valori_x[jj], X);
                return (float)Pow(10, lm);
            }
            else
            {
                if (jj == ii || Valori_x[jj] == Valori_x[ii])
                {
                    return Valori_y[ii];
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("Error 200 in Operations>Interpola: jj=" + jj.ToString() + "<ii=" + ii.ToString(), EventLoggerAndDebug.DebugLevel.Error);
                    return Valori_y[ii];
                }
            }
        }
        /// <summary>
        /// Interpolazione SNAPSHOT ln(Y(t))=ln(Y1) + ln(Y2 / Y1) LN(t/t1) / LN(t2 / t1)
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="Tr1"></param>
        /// <param name="Tr2"></param>
        /// <param name="Tr"></param>
        /// <returns></returns>
        private static float LogP(float p1, float p2, float Tr1, float Tr2, float Tr)
        {
            // At Tr = Tr1 the expression gives log10 p1, and at Tr = Tr2 it gives log10 p2. Tr1
            // equal to Tr2 makes the last divisor zero.
            return (float)(Math.Log10(p1) + Math.Log10(p2 / p1) * Math.Log10(Tr / Tr1) / Math.Log10(Tr2 / Tr1));
        }


        public static Vector4 GetPlane(Vector3 Point1, Vector3 Point2, Vector3 Point3)
        {
            // The normal is (P2 - P1) x (P3 - P1), normalised, so its direction follows the
            // right-hand order of the points. W = -n·P1 makes A x + B y + C z + W the signed
            // distance from the plane. Example: (0,0,1), (1,0,1), (0,1,1) give (0, 0, 1, -1).
            // Collinear points give a zero cross product.
            Vector3 v1 = Point2 - Point1;
            Vector3 v2 = Point3 - Point1;
            Vector3 vnorm = Vector3.Cross(v1, v2);
            vnorm.Normalize();
            return new Vector4(vnorm.X, vnorm.Y, vnorm.Z, -vnorm.X * (Point1.X) - vnorm.Y * (Point1.Y) - vnorm.Z * (Point1.Z));
        }
        /// <summary>
        /// Restituisce il Vector4 rappresentativo del piano passanta per punto e con normale Normal
        /// Se punto soddisfa: A x + B y + C z + D = 0
        /// </summary>
        /// <param name="Point"></param>
        /// <param name="Normal"></param>
        /// <returns></returns>
        public static Vector4 GetPlane(Vector3 Point, Vector3 Normal)
        {
            // Normal is used without normalising, so W and the residual checked by IsPointInPlane
            // scale with its length.
            return new Vector4(Normal.X, Normal.Y, Normal.Z, -Normal.X * (Point.X) - Normal.Y * (Point.Y) - Normal.Z * (Point.Z));
        }
        public static bool IsPointInPlane(Vector4 Phi, Vector3 Point, float toll = -1)
        {
            // A negative toll, including the default -1, selects DefaultValues.TolerancePlane, and
            // the residual must be strictly below the tolerance.
            if (toll < 0) toll = DefaultValues.TolerancePlane;
            return Abs(Phi.X * Point.X + Phi.Y * Point.Y + Phi.Z * Point.Z + Phi.W) < toll;
        }
        public static bool IsPointInPlane(Vector4 Phi, Vector3 Point, out float toll, out float err)
        {
            // Always uses the default tolerance and hands back both it and the absolute residual,
            // so callers can see by how much a point misses.
            toll = DefaultValues.TolerancePlane;
            err = Abs(Phi.X * Point.X + Phi.Y * Point.Y + Phi.Z * Point.Z + Phi.W);
            return err < toll;
        }

        public static int[] OrdinaVettore(int[] vettore)
        {
            // Returns a new array sorted from largest to smallest; the input array keeps its
            // order.
            return vettore.OrderByDescending(valore => valore).ToArray();
        }
        /// <summary>
        /// Calcola l'area della superficie chiusa pervata da P1,P2,P3,P4 
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        /// <param name="X3"></param>
        /// <param name="Y3"></param>
        /// <param name="X4"></param>
        /// <param name="Y4"></param>
        /// <param name="IsAbsoluteValue"></param>
        /// <returns></returns>
        public static double Area(double X1, double Y1, double X2, double Y2, double X3, double Y3, double X4, double Y4, bool IsAbsoluteValue = true)
        {
            // Half the cross product of the diagonals P1P3 and P2P4, which equals the shoelace
            // area of the quadrilateral P1, P2, P3, P4; the sign is positive for counterclockwise
            // order. Example: (0,0), (1,0), (1,1), (0,1) gives 0.5 * (1 + 1) = 1.
            double area = 0.5 * ((X4 - X2) * (Y1 - Y3) + (X1 - X3) * (Y2 - Y4));
            if (IsAbsoluteValue)
                return Math.Abs(area);
            else
                return area;
        }

        /// <summary>
        /// Calcola l’area di un poligono tridimensionale.
        /// </summary>
        public static float Area_new(Vector3[] vertices)
        {
            // Passes the vertices to Area(Vector3[]) and takes the absolute value.
            return Area(vertices);
        }


        /// <summary>
        /// Calcolo area 2D con formula del prodotto vettoriale.
        /// </summary>
        private static float ComputeArea2D(Vector2[] vertices)
        {
            // Shoelace sum over the closed polygon: the modulo index links the last vertex back to
            // the first, and the absolute value drops the orientation.
            float sum = 0;
            int n = vertices.Length;
            for (int i = 0; i < n; i++)
            {
                var a = vertices[i];
                var b = vertices[(i + 1) % n];
                sum += (a.X * b.Y - b.X * a.Y);
            }
            return Math.Abs(sum) * 0.5f;
        }

        /// <summary>
        /// Calcola la normale media del poligono (per orientamento del piano).
        /// </summary>
        private static Vector3 ComputePolygonNormal(IList<Vector3> vertices)
        {
            // Newell's method: summing these terms over every edge gives a vector normal to the
            // polygon, whose length for a planar polygon is twice its area. Its direction follows
            // the vertex order by the right-hand rule.
            Vector3 normal = Vector3.Zero;
            int n = vertices.Count;
            for (int i = 0; i < n; i++)
            {
                Vector3 current = vertices[i];
                Vector3 next = vertices[(i + 1) % n];
                normal.X += (current.Y - next.Y) * (current.Z + next.Z);
                normal.Y += (current.Z - next.Z) * (current.X + next.X);
                normal.Z += (current.X - next.X) * (current.Y + next.Y);
            }
            return Vector3.Normalize(normal);
        }

        /// <summary>
        /// Proietta i punti nello stesso piano del poligono per area 2D.
        /// </summary>
        private static (Vector2[] projected, Vector3 origin) ProjectTo2D(Vector3[] vertices)
        {
            // Projects the vertices onto two in-plane axes, measured from the first vertex, so
            // that a 2D area formula can be applied.
            Vector3 normal = ComputePolygonNormal(vertices);
            Vector3 axis1, axis2;

            // Scegli un asse non parallelo alla normale
            axis1 = Vector3.UnitZ;
            // For a near-horizontal polygon, UnitZ is nearly parallel to the normal and would give
            // a degenerate cross product, so UnitY is used when the cosine exceeds 0.99.
            if (Math.Abs(Vector3.Dot(normal, axis1)) > 0.99)
                axis1 = Vector3.UnitY;

            // axis2 is perpendicular to the normal, and axis1 = normal x axis2 completes an
            // orthonormal in-plane pair, because both factors are unit vectors and perpendicular.
            axis2 = Vector3.Normalize(Vector3.Cross(axis1, normal));
            axis1 = Vector3.Cross(normal, axis2);

            Vector3 origin = vertices[0];
            Vector2[] projected = new Vector2[vertices.Length];

            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 v = vertices[i] - origin;
                // The first 2D coordinate comes from axis2 and the second from axis1.
                projected[i] = new Vector2(Vector3.Dot(v, axis2), Vector3.Dot(v, axis1));
            }

            return (projected, origin);
        }

        /// <summary>
        /// Calcola l'area di un poligono 2D (formula di Gauss)
        /// </summary>
        /// <param name="vect2D"></param>
        /// <param name="IsAbsoluteValue"></param>
        /// <returns>Area del poligono</returns>
        public static float Area(Vector2[] vect2D, bool IsAbsoluteValue = true)
        {
            // Shoelace formula with the last vertex wrapped to the first; the signed result is
            // positive for counterclockwise order. Example: (0,0), (4,0), (0,3) sum to 12, giving
            // 6.
            float area = 0;
            int n = vect2D.Length;
            for (int i = 0; i < n; i++)
            {
                if (i == n - 1)
                    area += vect2D[i].X * vect2D[0].Y - vect2D[0].X * vect2D[i].Y;
                else
                    area += vect2D[i].X * vect2D[i + 1].Y - vect2D[i + 1].X * vect2D[i].Y;
            }
            area *= 0.5f;
            if (IsAbsoluteValue)
                return Math.Abs(area);
            else
                return area;
        }

        /// <summary>
        /// Calcola l'area di un poligono 3D mediante strigliamento su un piano
        /// </summary>
        /// <param name="vect3D"></param>
        /// <returns>Area del poligono</returns>
        public static float Area(Vector3[] vect3D, bool IsAbsoluteValue = true)
        {
            // Each vertex is converted to 2D with the first three vertices as the reference, so at
            // least three are required; the 2D shoelace area is then returned.
            Vector2[] vect2D = new Vector2[vect3D.Length];

            for (int i = 0; i < vect3D.Length; i++)
            {
                Operations.ConvertVector3ToVector2(vect3D[0], vect3D[1], vect3D[2], vect3D[i], out vect2D[i]);
            }
            return Operations.Area(vect2D, IsAbsoluteValue);
        }
        /// <summary>
        /// calcolo la radice quadrata
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float sqrt(float x)
        {
            return (float)(System.Math.Sqrt(x));
        }
        /// <summary>
        /// ritorna il quadrato di un numero
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float sq(float x)
        {
            return x * x;
        }
        public static double sq(double x)
        {
            return x * x;
        }
        /// <summary>
        /// restituisce il valore di un numero a potenza
        /// </summary>
        /// <param name="x"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static float pow(float x, float n)
        {
            return (float)System.Math.Pow(x, n);
        }
        /// <summary>
        /// calcola la tangente di un angolo espresso in gradi
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float Tand(float x)
        {
            // The argument is in degrees and is converted to radians before the tangent.
            return (float)(System.Math.Tan(x * deg2rad));
        }
        public static float Tan(float x)
        {
            return (float)(System.Math.Tan(x));
        }

        public static float Atan(float x)
        {
            return (float)(System.Math.Atan(x));
        }
        public static float Atand(float x)
        {
            // The result is in degrees.
            return (float)(System.Math.Atan(x)) * rad2deg;
        }
        public static float sign(float x)
        {
            int i;
            // Math.Sign returns -1, 0 or 1 and throws ArithmeticException for NaN; the value is
            // returned as a float.
            i = System.Math.Sign(x);
            return i;
        }
        /// <summary>
        /// calcola il valore massimo tra diversi valori
        /// </summary>
        /// <param name="valori"></param>
        /// <returns></returns>
        public static int Max(params int[] valori)
        {
            // LINQ Max over the arguments; calling it with no arguments throws
            // InvalidOperationException.
            return valori.Max();
        }
        public static int Min(params int[] valori)
        {
            return valori.Min();
        }
        public static float Max(float[,] Numbers)
        {
            int k = Numbers.GetLength(0);
            int j = Numbers.GetLength(1);
            // Scanning starts from [0,0], so an array with no elements throws instead of returning
            // a value.
            float m = Numbers[0, 0];
            for (int i = 0; i < k; i++)
            {
                for (int ii = 0; ii < j; ii++)
                {
                    if (m < Numbers[i, ii]) m = Numbers[i, ii];
                }
            }
            return m;
        }

        public static float Min(float[,] Numbers)
        {
            int k = Numbers.GetLength(0);
            int j = Numbers.GetLength(1);
            float m = Numbers[0, 0];
            for (int i = 0; i < k; i++)
            {
                for (int ii = 0; ii < j; ii++)
                {
                    if (m > Numbers[i, ii]) m = Numbers[i, ii];
                }
            }
            return m;
        }
        /// <summary>
        /// calcola il valore massimo tra diversi valori
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static double Max(double v1, double v2)
        {
            return Math.Max(v1, v2);
        }
        public static double Min(double v1, double v2)
        {
            return Math.Min(v1, v2);
        }
        /// <summary>
        /// Arrotonda il valore floor (similmente a VB) 
        /// lo rende corretto per il problema dei numeri negativi
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static int Arrotonda(double v)
        {
            // Any nonzero fractional part lifts the value to the next integer, so the result is
            // the ceiling: 2.3 gives 3, -2.3 gives -2 (Floor -3 plus 1), and 4.0 stays 4.
            if (Abs(v - Floor(v)) > 0)
            {
                return (int)(Floor(v) + 1);
            }
            else
            {
                return (int)Floor(v);
            }
        }
    }
}
