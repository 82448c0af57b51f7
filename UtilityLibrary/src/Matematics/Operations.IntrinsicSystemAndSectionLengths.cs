/*
 * Static geometry and numeric helpers for the Operations class. The four-vertex routines map
 * intrinsic coordinates u and v in [-1, 1] to a point on a patch. They project the vertices into a
 * 2D frame with ConvertVector3ToVector2, blend them with the bilinear weights m1 to m4, and map
 * the blend back with ConvertVector2ToVector3. Other helpers cover 2D segment orientation and
 * intersection, line–ellipse intersection and an ellipse normal foot in the XZ plane, a quadratic
 * solver and a vector norm. The integration helpers split a length L into sections;
 * GetAbscissaDiscontinuity adds up GetLength to find where each section starts. Every method is
 * static and keeps no state of its own beyond the class's ToleranceNode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Complex = System.Numerics.Complex;
using UtilityLibrary.Tipi;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {

        /// <summary>
        /// Inverse of ConvertVector3ToVector2 for the same three points: a 2D point in the frame of
        /// vector1, vector2, vector3 becomes a 3D point, with vector1 as the origin.
        /// </summary>
        public static void ConvertVector2ToVector3(Vector3 vector1, Vector3 vector2, Vector3 vector3, Vector2 vector2d, out Vector3 vector)
        {
            Vector3 v = new Vector3(vector2d.X, vector2d.Y,0);
            Matrix m = GetRotationMatrixFrom3Points(vector1, vector2, vector3);
            // The frame matrix is transposed before use, so the rotation applied in
            // ConvertVector3ToVector2 is undone when that matrix is a pure rotation; the two
            // conversions then round-trip a point that lies in the plane.
            m = Matrix.Transpose(m);
            // Adding vector1 back restores the translation that ConvertVector3ToVector2 removes by
            // subtracting p1.
            vector = MatrixPerVector3(m, v) + vector1;
        }
        /// <summary>
        /// Expresses p in a local frame built from p1, p2 and p3, with p1 as the origin, and keeps
        /// the 2D result from MatrixPerVector3_2d.
        /// </summary>
        public static void ConvertVector3ToVector2(Vector3 p1, Vector3 p2, Vector3 p3,Vector3 p, out Vector2 pOut)
        {
            Matrix m = GetRotationMatrixFrom3Points(p1, p2, p3);

            // p is first made relative to p1, so p1 itself maps to the 2D origin.
            pOut = MatrixPerVector3_2d(m,p-p1);
        }
        /// <summary>
        /// Builds the plane through the three points and tests v against it, passing -1 as the last
        /// argument, as SamePlane does.
        /// </summary>
        public static bool IsPointInPlane(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v)
        {
            return IsPointInPlane(GetPlane(v1, v2, v3), v,-1);
        }


        /// <summary>
        /// Maps intrinsic (u, v) in [-1, 1] onto the patch given by vertici, which must hold at
        /// least four vertices, ordered so that m1 to m4 weight vertici[0] to vertici[3]. The blend
        /// happens in 2D in the plane of three of the vertices, so the result always lies in that
        /// plane.
        /// </summary>
        public static void GetCoordinateFromIntrinsecSystem(float u, float v, Vector3[] vertici, out Vector3 point)
        {
            Vector2 punto = new Vector2();
            Vector2[] vertice_2d = new Vector2[4];
            // The 2D frame needs three distinct points. When vertici[3] sits on vertici[0] within
            // ToleranceNode (a collapsed, triangular patch), the frame 0-1-3 would be degenerate,
            // so the else branch uses vertici[2] instead.
            if ((vertici[0] - vertici[3]).Length() > ToleranceNode)
            {
                for (int p = 0; p < 4; p++)
                {
                    // All four vertices, including those that define the frame, are projected with
                    // the same frame, so vertice_2d[0] is the 2D origin.
                    ConvertVector3ToVector2(vertici[0], vertici[1], vertici[3], vertici[p], out vertice_2d[p]);
                }

                // Bilinear blend of the 2D vertices. For example, u = v = -1 gives m1 = 1 and the
                // rest 0, so punto is vertex 0; u = v = 0 gives each weight 0.25, so punto is the
                // average of the four 2D vertices.
                punto.X = vertice_2d[0].X * m1(u, v) + vertice_2d[1].X * m2(u, v) + vertice_2d[2].X * m3(u, v) + vertice_2d[3].X * m4(u, v);
                punto.Y = vertice_2d[0].Y * m1(u, v) + vertice_2d[1].Y * m2(u, v) + vertice_2d[2].Y * m3(u, v) + vertice_2d[3].Y * m4(u, v);
                // Lifts the blended point back into 3D, using the same three vertices that built
                // the frame, so both conversions agree.
                ConvertVector2ToVector3(vertici[0], vertici[1], vertici[3], punto, out point);
            }
            else
            {
                // Same steps as the first branch, but the frame is built from vertices 0, 1 and 2.
                for (int p = 0; p < 4; p++)
                {
                    ConvertVector3ToVector2(vertici[0], vertici[1], vertici[2], vertici[p], out vertice_2d[p]);
                }

                punto.X = vertice_2d[0].X * m1(u, v) + vertice_2d[1].X * m2(u, v) + vertice_2d[2].X * m3(u, v) + vertice_2d[3].X * m4(u, v);
                punto.Y = vertice_2d[0].Y * m1(u, v) + vertice_2d[1].Y * m2(u, v) + vertice_2d[2].Y * m3(u, v) + vertice_2d[3].Y * m4(u, v);
                ConvertVector2ToVector3(vertici[0], vertici[1], vertici[2], punto, out point);


            }
            vertice_2d = null;
        }
        /// <summary>
        /// Batch form: u and v are parallel arrays, and u.Length sets how many points are produced.
        /// v must be at least as long as u, and an empty u gives an empty points array.
        /// </summary>
        public static void GetCoordinateFromIntrinsecSystem(float[] u, float[] v, Vector3[] vertici, out Vector3[] points)
        {
            points = new Vector3[u.Length];
            for (int i = 0; i < u.Length; i++)
            {
                GetCoordinateFromIntrinsecSystem(u[i], v[i], vertici, out points[i]);

            }

        }


            /// <summary>
            /// Alternative mapping done directly in 3D, with no projection. It returns Vector3.Zero
            /// when vertici is null or does not hold exactly four vertices. It switches to a
            /// triangular interpolation when any edge has collapsed; otherwise it uses bilinear
            /// blending with the same corner order as m1 to m4.
            /// </summary>
            public static void GetCoordinateFromIntrinsecSystem_new(float u, float v, Vector3[] vertici, out Vector3 point)
            {
                point = Vector3.Zero;

                // Leaves point at Vector3.Zero, so a caller cannot tell this case from a real
                // result at the origin.
                if (vertici == null || vertici.Length != 4)
                {
                    return;
                }

                // Mappa le coordinate parametriche da [-1, 1] a [0, 1]
                float s = (u + 1) / 2;
                // Example: u = -1 gives s = 0 and u = 1 gives s = 1; u = 0 gives s = 0.5.
                float t = (v + 1) / 2;

                // Corner order matches m1 to m4: v0 at (s, t) = (0, 0), v1 at (1, 0), v2 at (1, 1)
                // and v3 at (0, 1).
                Vector3 v0 = vertici[0]; // Angolo in basso a sinistra
                Vector3 v1 = vertici[1]; // Angolo in basso a destra
                Vector3 v2 = vertici[2]; // Angolo in alto a destra
                Vector3 v3 = vertici[3]; // Angolo in alto a sinistra

                // Considera un epsilon per la comparazione di float
                const float epsilon = 1e-6f;
                // Squared distances are compared, so an edge counts as collapsed when it is
                // shorter than 0.001. Any collapsed edge selects the triangle branch, whichever
                // edge it is; otherwise the bilinear formula below is used, which at s = t = 0.5
                // gives the average of the four corners.
                if (Vector3.DistanceSquared(v0, v1) < epsilon || Vector3.DistanceSquared(v1, v2) < epsilon || Vector3.DistanceSquared(v2, v3) < epsilon || Vector3.DistanceSquared(v3, v0) < epsilon)
                {
                    // Gestisci il caso di triangolo
                    if (s + t > 1)
                    {
                        // Reflecting s and t keeps the weights non-negative for the far half of
                        // the square. At the corner s = t = 1 this gives v2, which is then
                        // weighted 1.
                        s = 1 - s;
                        t = 1 - t;
                        point = (1 - s - t) * v2 + t * v1 + s * v3;
                    }
                    else
                    {
                        // Lower half of the square (s + t ≤ 1) uses barycentric weights on v0, v1
                        // and v3. Example: u = 0, v = -1 gives s = 0.5, t = 0, so point = 0.5·v0 +
                        // 0.5·v1.
                        point = (1 - s - t) * v0 + s * v1 + t * v3;
                    }
                }
                else
                {
                    // Gestisci il caso di quadrilatero
                    point = (1 - s) * (1 - t) * v0 + s * (1 - t) * v1 + s * t * v2 + (1 - s) * t * v3;
                }

        }
        /// <summary>
        /// Interpolates nodal values at intrinsic coordinates
        /// </summary>
        public static void GetValueFromIntrinsecSystem(float u, float v, Vector3[] Values, out Vector3 Value)
        {
            // Same bilinear weights as the coordinate mapping, applied to nodal values; Values
            // needs at least four entries. The weights always add up to 1: summed, they give (2(1
            // - v) + 2(1 + v)) / 4 = 1. At u = 1, v = -1 the result is Values[1].
            Value = Values[0] * m1(u, v) + Values[1] * m2(u, v) + Values[2] * m3(u, v) + Values[3] * m4(u, v);
        }


        public static void GetCoordinateFromIntrinsecSystem(int I, int NumI, int J, int NumJ, Vector3[] vertici, out Vector3 point)
        {
            // Example: NumI = 4, I = 1 gives a = -1 + 0.5 = -0.5. With NumI = 0 the float division
            // gives infinity, so the coordinate is not finite.
            float a = -1.0f + (2.0f / (NumI)) * (I);
            float b = -1.0f + (2.0f / (NumJ)) * (J);

            GetCoordinateFromIntrinsecSystem(a, b, vertici, out point);
        }
        /// <summary>
        /// Orientation of v3 with respect to the directed line from v1 to v2, as -1, 0 or +1.
        /// </summary>
        public static int ord(Vector2 v1, Vector2 v2, Vector2 v3)
        {
            // Cross product of (v3 - v1) with (v2 - v1). Example: v1 = (0, 0), v2 = (1, 0), v3 =
            // (0, 1) gives 0·0 - 1·1 = -1, so a point to the left of v1→v2 (Y up) returns -1 and a
            // point to the right returns +1.
            float cross = ((v3.X - v1.X) * (v2.Y - v1.Y) - (v3.Y - v1.Y) * (v2.X - v1.X));
            // Collinear points, or a NaN from NaN input, return 0 before the division, which would
            // otherwise be 0/0.
            if (cross == 0 || float.IsNaN(cross)) return 0;
            return Convert.ToInt32(cross / (System.Math.Abs(cross)));

        }




        

        /// <summary>
        /// 3D point to 2D point
        /// </summary>
        public static Vector2 GetVector2FromVector3(Vector3 v, ViewDirectionEnum dir = ViewDirectionEnum.XY)
        {
            // Any value not listed falls to default and is treated like XY, dropping Z.
            switch (dir)
            {
                case ViewDirectionEnum.XY:
                default:
                    return new Vector2(v.X, v.Y);

                case ViewDirectionEnum.XZ:
                    return new Vector2(v.X, v.Z);

                case ViewDirectionEnum.YZ:
                    return new Vector2(v.Y, v.Z);
            }
        }



        /// <summary>
        /// Tests whether segment v1–v2 and segment v3–v4 meet by comparing orientations on both
        /// sides.
        /// </summary>
        public static bool TestIntersectionBetweenSegments(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
        {


            // Each segment's endpoints must be on opposite sides of the other segment's line, or
            // on it. Since the test is ≤ 0, a zero orientation also passes, as when an endpoint
            // lies on the other line.
            if ((ord(v1, v2, v3) * ord(v1, v2, v4) <= 0) && (ord(v3, v4, v1) * ord(v3, v4, v2) <= 0)) return true;

            return false;

        }

        /// <summary>
        /// Finds the crossing point of the lines through v1–v2 and v3–v4. It works in 3D at z = 0
        /// so it can reuse the ray–plane intersection.
        /// </summary>
        public static bool FindIntersectionBetweenSegments(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4, out Vector2 v)
        {
            Vector3 p1 = new Vector3(v1, 0);
            Vector3 p2 = new Vector3(v2, 0);
            Vector3 p3 = new Vector3(v3, 0);
            Vector3 p4 = new Vector3(v4, 0);


            // Shared endpoints, within ToleranceNode, short-circuit: v3 is returned when either
            // end of the first segment touches it. This is checked before v4, so v3 wins when both
            // match.
            if ((p1 - p3).Length() < ToleranceNode || (p2 - p3).Length() < ToleranceNode) {

                v = v3;
                return true;
            }
            if ((p1 - p4).Length() < ToleranceNode || (p2 - p4).Length() < ToleranceNode)
            {

                v = v4;
                return true;
            }

            // The plane holds p3, p4 and a point one unit above v3, so it is the vertical plane
            // through the second segment's line. Meeting it with a ray in the z = 0 plane gives
            // the 2D line crossing.
            Vector4 plane = GetPlane(p3, p4, new Vector3(v3, 1));
            // The ray starts at p1 and points toward p2; its direction is not normalised.
            Ray ray = new Ray(p1, (p2 - p1));
            Vector3 vec;

            bool result = FindIntersectionRayAndPlane(plane, ray, out vec);

            // v is copied from vec whatever result is, so it only has meaning when the method
            // returns true.
            v.X = vec.X;
            v.Y = vec.Y;


            return result;

        }




        # region interpolation functions

        /// <summary>
        /// Bilinear weights of a four-node square on [-1, 1]². Each weight is 1 at its own corner
        /// and 0 at the other three: m1 at (-1, -1), m2 at (1, -1), m3 at (1, 1) and m4 at (-1, 1).
        /// </summary>
        public static float m1(float u, float v)
        {
            return ((1.0f - u) * (1.0f - v)) / 4.0f;
        }

        public static float m2(float u, float v)
        {
            return ((1.0f + u) * (1.0f - v)) / 4.0f;
        }
        /// <summary>
        /// Example: m3(0.5, 0.5) = 1.5·1.5 / 4 = 0.5625, while m1(0.5, 0.5) = 0.5·0.5 / 4 = 0.0625.
        /// </summary>
        public static float m3(float u, float v)
        {
            return ((1.0f + u) * (1.0f + v)) / 4.0f;
        }
        public static float m4(float u, float v)
        {
            return ((1.0f - u) * (1.0f + v)) / 4.0f;
        }


        #endregion


        /// <summary>
        /// Returns whether every point lies in the plane through the first three.
        /// </summary>
        public static bool SamePlane(Vector3[] array)
        {
            bool result = true;

            // Arrays with three or fewer points, including empty ones, return true without any
            // plane test.
            if (array.Length > 3)
            {
                Vector4 plane = GetPlane(array[0], array[1], array[2]);

                for (int i = 3; i < array.Length; i++)
                {
                    // The &= keeps going after the first miss, so every point is tested, but one
                    // point out of plane makes the result false.
                    result &= (IsPointInPlane(plane, array[i], -1));
                }

            }

            return result;
        }





        /// <summary>
        /// Returns how many real roots it wrote (0, 1 or 2). Outputs that are not written stay 0.
        /// </summary>
        public static int SolveSecondOrderEquation(double a, double b, double c,out double dlambda1, out double dlambda2)
        {
            dlambda1 = dlambda2 = 0;

            // When a is 0 this is b², which is never negative, so the degenerate case always
            // reaches the linear branch below.
            double inside = b * b - 4.0f * a * c;

            // No real roots: both outputs stay 0.
            if (inside < 0.0f) return 0;

            // With a = 0 the equation is linear, bx + c = 0. Example: b = 2, c = -4 gives 2 and
            // returns 1. With b also 0 it returns 0, even when c is 0.
            if (a == 0)
            {
                if (b != 0)
                {
                    dlambda1 = -c / b;
                    return 1;
                }
                else
                    return 0;
            }


            // Example: a = 1, b = -3, c = 2 gives inside = 1, so dlambda1 = 2 and dlambda2 = 1. A
            // zero discriminant still returns 2, with equal roots.
            dlambda1 = (-b + System.Math.Sqrt(inside)) / (2 * a);
            dlambda2 = (-b - System.Math.Sqrt(inside)) / (2 * a);

            return 2;
           
        }


       

        #region Vectors

        /// <summary>
        /// Euclidean norm: the square root of the sum of squared components. An empty array gives
        /// 0.
        /// </summary>
        public static double Modulo(double[] v)
        {
            double mod = 0;

            for (int i = 0; i < v.Length; i++)
            {
                mod += v[i] * v[i];
            }

            return Math.Sqrt(mod);
        }
        #endregion


        /// <summary>
        /// Looks for a point on the ellipse centred at Center, with radii Rx along X and Rz along
        /// Z, built from real roots of a quartic in p1. It returns the first such point whose
        /// centre-relative X lies in [X1, X2], or null if none does.
        /// </summary>
        public static Vector3? FindNoramlToEllipse(Vector3 p1, Vector3 Center, float Rx, float Rz, float X1, float X2)
        {
            Vector3? res = null;

            // From here on, all work is relative to the ellipse centre.
            p1 -= Center;
            double[] coefficients = new double[5];

            // Both coefficients [0] and [4] use p1.Z, matching the XZ plane in which the
            // returned point is placed.
            coefficients[0] = p1.Z * Rz;
            coefficients[1] = 2 * (p1.X * Rx - (sq(Rz) - sq(Rx)));
            coefficients[2] = 0;
            coefficients[3] = 2 * (p1.X * Rx + (sq(Rz) - sq(Rx)));
            coefficients[4] = -p1.Z * Rz;


            // Candidate roots come back as complex numbers; only the real ones are used below.
            var sol = RealPolynomialRootFinder.FindRoots(coefficients);

            foreach (Complex c in sol)
            {

                // Only roots with an imaginary part of exactly zero are accepted, so a root with a
                // tiny rounding residue is skipped.
                if (c.Imaginary == 0)
                {
                    float sun = Convert.ToSingle(sq(c.Real));
                    float X0 = Rx * (1 - sun) / (1 + sun);
                    float y0 = Rz * (2 * Convert.ToSingle(c.Real)) / (1 + sun);


                    // X1 and X2 are compared with X0 before Center is added back, so they must be
                    // given relative to the centre, not in world coordinates.
                    if (X1 <= X0 && X0 <= X2)
                    {
                        // The local point lies in the XZ plane with local Y = 0, so the result has
                        // Y equal to Center.Y. Roots are taken in the order the solver returns
                        // them, and the loop stops at the first one in range.
                        res = new Vector3(X0, 0, y0) + Center;
                        break;
                    }

                }


            }

            return res;
        }

        /// <summary>
        /// 3D wrapper for the line through p1 and p2 and an ellipse centred at Center in the XZ
        /// plane. The Y coordinates of the inputs are ignored.
        /// </summary>
        public static int FindIntersectionLineAndEllipse(Vector3 p1,Vector3 p2, Vector3 Center, float Rx, float Rz, out Vector3 i1, out Vector3 i2)
        {
            p1 -= Center;
            p2 -= Center;
            Vector2 result1, result2;
            

            // Projects onto XZ after centring, so the 2D routine works about the origin.
            int res = FindIntersectionLineAndEllipse(new Vector2(p1.X, p1.Z), new Vector2(p2.X, p2.Z), Rx, Rz, out result1, out result2);
            // When res is 0 both outputs are still set, to Center, because the 2D results are zero
            // vectors; callers must check the returned count.
            i1= new Vector3(result1.X, 0, result1.Y) + Center;
            i2= new Vector3(result2.X, 0, result2.Y) + Center;

            return res;
        }

        /// <summary>
        /// Intersects the infinite line through p1 and p2 with the origin-centred ellipse with
        /// radii Rx and Ry. It returns 0, 1 or 2, and i1 and i2 stay zero vectors when it returns
        /// 0.
        /// </summary>
        public static int FindIntersectionLineAndEllipse(Vector2 p1, Vector2 p2, float Rx, float Ry, out Vector2 i1, out Vector2 i2)
        {

            int res = 0;
            i1 = new Vector2();
            i2 = new Vector2();
            float a, b, c;

            // The line is written as a·x + b·y + c = 0. Coincident p1 and p2 give no line, so only
            // an error is logged and 0 is returned.
            if (GetCoefficientLine(p1, p2, out a, out b, out c))
            {



                // A negative value means the line misses the ellipse; res stays 0.
                float sqrtTest = (sq(Rx * a) + sq(Ry * b) - sq(c));

                if (sqrtTest >= 0)
                {

                    float den = (sq(Rx * a) + sq(Ry * b));

                    sqrtTest = sqrt(sqrtTest);

                    i1.X = -Rx * (Ry * b * sqrtTest + Rx * a * c) / den;

                    i1.Y = Ry * (Rx * a * sqrtTest - Ry * b * c) / den;

                    i2.X = Rx * (Ry * b * sqrtTest - Rx * a * c) / den;

                    i2.Y = -Ry * (Rx * a * sqrtTest + Ry * b * c) / den;

                    // When sqrtTest is zero the i1 and i2 formulas give the same point, so a
                    // tangent line returns 1 with two equal outputs.
                    res = sqrtTest > 0 ? 2 : 1;
                }

            }
            else
            {
                EventLoggerAndDebug.Logger.Log("Error in Operations>FindIntersectionLineAndEllipse: unable to find solution beacuse p1 is coincident with p2", EventLoggerAndDebug.DebugLevel.Error);
            }

            return res;
        }

        /// <summary>
        /// Line through two points as a·x + b·y + c = 0, normalised with a = 1 for vertical lines
        /// and b = 1 otherwise. It returns false, with all three set to 0, when the points are
        /// equal.
        /// </summary>
        public static bool GetCoefficientLine(Vector2 p1, Vector2 p2, out float a, out float b, out float c)
        {
            bool res = false;
            a = b = c = 0;
            // Exact comparison: only identical points fail; points that are merely very close
            // still give a line, possibly with a huge slope.
            if ((p1 - p2).Length() > 0) //unicità dei parametri a,b,c
            {
                // Vertical line x = p1.X, written as 1·x + 0·y - p1.X = 0.
                if (p1.X == p2.X)
                {
                    a = 1;
                    b = 0;
                    c = -p1.X;
                }
                else if (p1.Y == p2.Y)
                {
                    a = 0;
                    b = 1;
                    c = -p1.Y;
                }
                else
                {
                    // General case, y = m·x + q, rewritten as -m·x + y + (m·p1.X - p1.Y) = 0.
                    // Example: p1 = (0, 1), p2 = (2, 5) gives m = 2, so a = -2, b = 1, c = -1, and
                    // (2, 5) gives -4 + 5 - 1 = 0.
                    float m = (p2.Y - p1.Y) / (p2.X - p1.X);
                    a = -m;
                    b = 1;
                    c = (m * p1.X) - p1.Y;
                }

                res = true;


            }

            return res;
        }

        #region Integration Methods

        /// <summary>
        /// Start position of section i along a member of length L: the sum of the lengths of
        /// sections 0 to i-1. i = 0 gives 0.
        /// </summary>
        public static double GetAbscissaDiscontinuity(IntegrationMethodEnum IntegrationMethod, int i, int NSections, double L)
        {
            double res = 0;
            
            // Example: NewtonCotes, NSections = 4, L = 8, i = 2 adds two lengths of 2, giving 4.
            for (int j = 0; j < i; j++)
            {
                res += GetLength(j, NSections, L, IntegrationMethod);
            }


            return res;

        }

        /// <summary>
        /// Length assigned to section i (0-based) of NSections. GaussLobatto scales the quadrature
        /// weight of point i; NewtonCotes gives equal lengths.
        /// </summary>
        public static double GetLength(int i, int NSections, double L, IntegrationMethodEnum IntegrationMethod = IntegrationMethodEnum.GaussLobatto)
        {
            double result=0;

            switch  (IntegrationMethod)
            {
                case IntegrationMethodEnum.GaussLobatto:
                    result = GetLengthGaussLobatto(i, NSections, L);
                    break;
                case IntegrationMethodEnum.NewtonCotes:
                    result = GetLengthNewtonCotes( NSections, L);
                    break;
                // Any other method gives a length of 0.
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Equal split of L. Example: NSections = 4, L = 8 gives 2 for every section. NSections = 0
        /// gives infinity from the double division.
        /// </summary>
        private static double GetLengthNewtonCotes(int NSections, double L)
        {
            
            return 1.0 / NSections * L;
        
        }

        /// <summary>
        /// Lengths proportional to the weights of the NSections-point rule. Each hard-coded row is
        /// symmetric and adds up to 2, the width of [-1, 1], so the scaled lengths add up to L.
        /// </summary>
        private static double GetLengthGaussLobatto(int i, int NSections, double L)
        {
            // Callers pass i from 0, but the tables below are written from 1 to NSections.
            i++; //converto perchè gli indici vanno da 1 a N
            
                double res= 0;
            // NSections below 2, and any i outside 1 to NSections, leave res at 0, so that section
            // gets length 0.
            if (NSections == 2)
            {
                #region 2 NODI
                //definiamo le ascisse
                if (i == 1)
                {
                    res= 1.0;

                }
                else if (i == 2)
                {
                    res= 1.0;
                }
                #endregion
            }
            else if (NSections == 3)
            {
                #region 3 NODI
                //definiamo le ascisse
                if (i == 1)
                {
                    // Example: NSections = 3, L = 6 gives lengths 1, 4 and 1 after the final 0.5·L
                    // scaling.
                    res= 1.0 / 3.0;
                }
                else if (i == 2)
                {
                    res= 4.0 / 3.0;
                }
                else if (i == 3)
                {
                    res= 1.0 / 3.0;
                }
                #endregion
            }
            else if (NSections == 4)
            {
                #region 4 NODI
                //definiamo le ascisse
                if (i == 1)
                {
                    // The tabulated values are rounded. For example, 2·(0.166666666 + 0.833333333)
                    // = 1.999999998, so sums of lengths can differ slightly from L.
                    res= 0.166666666;
                }
                else if (i == 2)
                {
                    res= 0.833333333;
                }
                else if (i == 3)
                {
                    res= 0.833333333;
                }
                else if (i == 4)
                {
                    res= 0.166666666;
                }
                #endregion
            }
            else if (NSections == 5)
            {
                #region 5 NODI
                //definiamo le ascisse
                if (i == 1)
                {
                    res= 0.1;
                }
                else if (i == 2)
                {
                    res= 0.544444444;
                }
                else if (i == 3)
                {
                    res = 0.711111111;
                }
                else if (i == 4)
                {
                    res = 0.544444444;
                }
                else if (i == 5)
                {
                    res = 0.1;
                }
                #endregion
            }
            else if (NSections == 6)
            {
                #region GL nodes= 6;

                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.06666666;
                }
                else if (i == 2)
                {
                    res = 0.37847496;
                }
                else if (i == 3)
                {
                    res = 0.55485838;
                }
                else if (i == 4)
                {
                    res = 0.55485838;
                }
                else if (i == 5)
                {
                    res = 0.37847496;
                }
                else if (i == 6)
                {
                    res = 0.06666666;
                }




                #endregion
            }
            else if (NSections == 7)
            {
                #region GL nodes= 7;

                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.04761904;
                }
                else if (i == 2)
                {
                    res = 0.27682604;
                }
                else if (i == 3)
                {
                    res = 0.43174538;
                }
                else if (i == 4)
                {
                    res = 0.48761904;
                }
                else if (i == 5)
                {
                    res = 0.43174538;
                }
                else if (i == 6)
                {
                    res = 0.27682604;
                }
                else if (i == 7)
                {
                    res = 0.04761904;
                }



                #endregion
            }
            else if (NSections == 8)
            {
                #region GL nodes= 8;

                //definiamo le ascisse
                if (i == 1 || i == 8)
                {
                    res = 0.03571428;
                }
                else if (i == 2 || i == 7)
                {
                    res = 0.21070422;
                }
                else if (i == 3 || i == 6)
                {
                    res = 0.3411227;
                }
                else if (i == 4 || i == 5)
                {
                    res = 0.4124588;
                }

                #endregion
            }
            else if (NSections == 9)
            {
                #region GL nodes= 9;

                //definiamo le ascisse
                if (i == 1 || i == 9)
                {
                    res = 0.0277777778;
                }
                else if (i == 2 || i == 8)
                {
                    res = 0.1654953616;
                }
                else if (i == 3 || i == 7)
                {
                    res = 0.2745387126;
                }
                else if (i == 4 || i == 6)
                {
                    res = 0.346428511;
                }
                else if (i == 5 )
                {
                    res = 0.3715192744;
                }

                #endregion
            }
            else if (NSections == 10)
            {
                #region GL nodes= 10;

                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.02222222222222;
                }
                else if (i == 2)
                {
                    res = 0.13330599085107;
                }
                else if (i == 3)
                {
                    res = 0.22488934206313;
                }
                else if (i == 4)
                {
                    res = 0.29204268367968;
                }
                else if (i == 5 || i == 6)
                {
                    res = 0.3275397611839;
                }
                else if (i == 7)
                {
                    res = 0.29204268367968;
                }
                else if (i == 8)
                {
                    res = 0.22488934206313;
                }
                else if (i == 9)
                {
                    res = 0.13330599085107;
                }
                else if (i == 10)
                {
                    res = 0.02222222222222;
                }

                #endregion
            }
            else if (NSections == 11)
            {
                #region GL nodes= 11;

                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.01818181818182;
                }
                else if (i == 2)
                {
                    res = 0.109612273267;
                }
                else if (i == 3)
                {
                    res = 0.18716988178031;
                }
                else if (i == 4)
                {
                    res = 0.24804810426403;
                }
                else if (i == 5)
                {
                    res = 0.28687912477901;
                }
                else if (i == 6)
                {
                    res = 0.30021759545569;
                }
                else if (i == 7)
                {
                    res = 0.28687912477901;
                }
                else if (i == 8)
                {
                    res = 0.24804810426403;
                }
                else if (i == 9)
                {
                    res = 0.18716988178031;
                }
                else if (i == 10)
                {
                    res = 0.109612273267;
                }
                else if (i == 11)
                {
                    res = 0.01818181818182;
                }
                #endregion
            }
            else if (NSections == 12)
            {
                #region GL nodes= 12;

                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.01515151515152;
                }
                else if (i == 2)
                {
                    res = 0.0916845174132;
                }
                else if (i == 3)
                {
                    res = 0.15797470556437;
                }
                else if (i == 4)
                {
                    res = 0.21250841776102;
                }
                else if (i == 5)
                {
                    res = 0.2512756031992;
                }
                else if (i == 6)
                {
                    res = 0.2714052409107;
                }
                else if (i == 7)
                {
                    res = 0.2714052409107;
                }
                else if (i == 8)
                {
                    res = 0.2512756031992;
                }
                else if (i == 9)
                {
                    res = 0.21250841776102;
                }
                else if (i == 10)
                {
                    res = 0.15797470556437;
                }
                else if (i == 11)
                {
                    res = 0.0916845174132;
                }
                else if (i == 12)
                {
                    res = 0.01515151515152;
                }
                #endregion
            }
            else if (NSections == 13)
            {
                #region GL nodes= 13;

                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.01282051282051;
                }
                else if (i == 2)
                {
                    res = 0.07780168674682;
                }
                else if (i == 3)
                {
                    res = 0.13498192668961;
                }
                else if (i == 4)
                {
                    res = 0.18364686520355;
                }
                else if (i == 5)
                {
                    res = 0.22076779356611;
                }
                else if (i == 6)
                {
                    res = 0.24401579030668;
                }
                else if (i == 7)
                {
                    res = 0.25193084933345;
                }
                else if (i == 8)
                {
                    res = 0.24401579030668;
                }
                else if (i == 9)
                {
                    res = 0.22076779356611;
                }
                else if (i == 10)
                {
                    res = 0.18364686520355;
                }
                else if (i == 11)
                {
                    res = 0.13498192668961;
                }
                else if (i == 12)
                {
                    res = 0.07780168674682;
                }
                else if (i == 13)
                {
                    res = 0.01282051282051;
                }

                #endregion
            }
            else if (NSections == 14)
            {
                #region GL nodes= 14;

                //definiamo le ascisse
              
                if (i == 1)
                {
                    res = 0.01098901098901;
                }
                else if (i == 2)
                {
                    res = 0.06683728449768;
                }
                else if (i == 3)
                {
                    res = 0.11658665589871;
                }
                else if (i == 4)
                {
                    res = 0.16002185176295;
                }
                else if (i == 5)
                {
                    res = 0.19482614937342;
                }
                else if (i == 6)
                {
                    res = 0.21912625300977;
                }
                else if (i == 7)
                {
                    res = 0.23161279446846;
                }
                else if (i == 8)
                {
                    res = 0.23161279446846;
                }
                else if (i == 9)
                {
                    res = 0.21912625300977;
                }
                else if (i == 10)
                {
                    res = 0.19482614937342;
                }
                else if (i == 11)
                {
                    res = 0.16002185176295;
                }
                else if (i == 12)
                {
                    res = 0.11658665589871;
                }
                else if (i == 13)
                {
                    res = 0.06683728449768;
                }
                else if (i == 14)
                {
                    res = 0.01098901098901;
                }
                #endregion
            }
            else if (NSections == 15)
            {
                #region GL nodes= 15;

                //definiamo le ascisse
             
                if (i == 1)
                {
                    res = 0.00952380952381;
                }
                else if (i == 2)
                {
                    res = 0.0580298930286;
                }
                else if (i == 3)
                {
                    res = 0.10166007032572;
                }
                else if (i == 4)
                {
                    res = 0.14051169980243;
                }
                else if (i == 5)
                {
                    res = 0.1727896472536;
                }
                else if (i == 6)
                {
                    res = 0.19698723596461;
                }
                else if (i == 7)
                {
                    res = 0.21197358592682;
                }
                else if (i == 8)
                {
                    res = 0.21704811634882;
                }
                else if (i == 9)
                {
                    res = 0.21197358592682;
                }
                else if (i == 10)
                {
                    res = 0.19698723596461;
                }
                else if (i == 11)
                {
                    res = 0.1727896472536;
                }
                else if (i == 12)
                {
                    res = 0.14051169980243;
                }
                else if (i == 13)
                {
                    res = 0.10166007032572;
                }
                else if (i == 14)
                {
                    res = 0.0580298930286;
                }
                else if (i == 15)
                {
                    res = 0.00952380952381;
                }
                
                #endregion
            }
            else if (NSections == 16)
            {
                #region GL nodes= 16;

                //definiamo le ascisse
               
                if (i == 1)
                {
                    res = 0.00833333333333;
                }
                else if (i == 2)
                {
                    res = 0.05085036100592;
                }
                else if (i == 3)
                {
                    res = 0.08939369732593;
                }
                else if (i == 4)
                {
                    res = 0.12425538213251;
                }
                else if (i == 5)
                {
                    res = 0.15402698080716;
                }
                else if (i == 6)
                {
                    res = 0.1774919133917;
                }
                else if (i == 7)
                {
                    res = 0.1936900238252;
                }
                else if (i == 8)
                {
                    res = 0.20195830817823;
                }
                else if (i == 9)
                {
                    res = 0.20195830817823;
                }
                else if (i == 10)
                {
                    res = 0.1936900238252;
                }
                else if (i == 11)
                {
                    res = 0.1774919133917;
                }
                else if (i == 12)
                {
                    res = 0.15402698080716;
                }
                else if (i == 13)
                {
                    res = 0.12425538213251;
                }
                else if (i == 14)
                {
                    res = 0.08939369732593;
                }
                else if (i == 15)
                {
                    res = 0.05085036100592;
                }
                else if (i == 16)
                {
                    res = 0.00833333333333;
                }
                #endregion
            }
            else if (NSections == 17)
            {
                #region GL nodes= 17;

                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.00735294117647;
                }
                else if (i == 2)
                {
                    res = 0.04492194054325;
                }
                else if (i == 3)
                {
                    res = 0.07919827050369;
                }
                else if (i == 4)
                {
                    res = 0.11059290900703;
                }
                else if (i == 5)
                {
                    res = 0.13798774620193;
                }
                else if (i == 6)
                {
                    res = 0.16039466199762;
                }
                else if (i == 7)
                {
                    res = 0.17700425351566;
                }
                else if (i == 8)
                {
                    res = 0.18721633967762;
                }
                else if (i == 9)
                {
                    res = 0.19066187475347;
                }
                else if (i == 10)
                {
                    res = 0.18721633967762;
                }
                else if (i == 11)
                {
                    res = 0.17700425351566;
                }
                else if (i == 12)
                {
                    res = 0.16039466199762;
                }
                else if (i == 13)
                {
                    res = 0.13798774620193;
                }
                else if (i == 14)
                {
                    res = 0.11059290900703;
                }
                else if (i == 15)
                {
                    res = 0.07919827050369;
                }
                else if (i == 16)
                {
                    res = 0.04492194054325;
                }
                else if (i == 17)
                {
                    res = 0.00735294117647;
                }
                
                #endregion
            }
            else if (NSections == 18)
            {
                #region GL nodes= 18;

                //definiamo le ascisse
               
                if (i == 1)
                {
                    res = 0.00653594771242;
                }
                else if (i == 2)
                {
                    res = 0.03997062881091;
                }
                else if (i == 3)
                {
                    res = 0.07063716688563;
                }
                else if (i == 4)
                {
                    res = 0.0990162717175;
                }
                else if (i == 5)
                {
                    res = 0.12421053313297;
                }
                else if (i == 6)
                {
                    res = 0.1454119615738;
                }
                else if (i == 7)
                {
                    res = 0.1619395172376;
                }
                else if (i == 8)
                {
                    res = 0.17326210948946;
                }
                else if (i == 9)
                {
                    res = 0.1790158634397;
                }
                else if (i == 10)
                {
                    res = 0.1790158634397;
                }
                else if (i == 11)
                {
                    res = 0.17326210948946;
                }
                else if (i == 12)
                {
                    res = 0.1619395172376;
                }
                else if (i == 13)
                {
                    res = 0.1454119615738;
                }
                else if (i == 14)
                {
                    res = 0.12421053313297;
                }
                else if (i == 15)
                {
                    res = 0.0990162717175;
                }
                else if (i == 16)
                {
                    res = 0.07063716688563;
                }
                else if (i == 17)
                {
                    res = 0.03997062881091;
                }
                else if (i == 18)
                {
                    res = 0.00653594771242;
                }
                #endregion
            }
            else if (NSections == 19)
            {
                #region GL nodes= 19;

                //definiamo le ascisse
               
                if (i == 1)
                {
                    res = 0.00584795321637;
                }
                else if (i == 2)
                {
                    res = 0.03579336518618;
                }
                else if (i == 3)
                {
                    res = 0.06338189176263;
                }
                else if (i == 4)
                {
                    res = 0.08913175709921;
                }
                else if (i == 5)
                {
                    res = 0.11231534147731;
                }
                else if (i == 6)
                {
                    res = 0.13226728044875;
                }
                else if (i == 7)
                {
                    res = 0.14841394259594;
                }
                else if (i == 8)
                {
                    res = 0.16029092404406;
                }
                else if (i == 9)
                {
                    res = 0.16755658452714;
                }
                else if (i == 10)
                {
                    res = 0.17000191928483;
                }
                else if (i == 11)
                {
                    res = 0.16755658452714;
                }
                else if (i == 12)
                {
                    res = 0.16029092404406;
                }
                else if (i == 13)
                {
                    res = 0.14841394259594;
                }
                else if (i == 14)
                {
                    res = 0.13226728044875;
                }
                else if (i == 15)
                {
                    res = 0.11231534147731;
                }
                else if (i == 16)
                {
                    res = 0.08913175709921;
                }
                else if (i == 17)
                {
                    res = 0.06338189176263;
                }
                else if (i == 18)
                {
                    res = 0.03579336518618;
                }
                else if (i == 19)
                {
                    res = 0.00584795321637;
                }
                #endregion
            }
            else if (NSections == 20)
            {
                #region GL nodes= 20;

               
                //definiamo le ascisse
                if (i == 1)
                {
                    res = 0.00526315789474;
                }
                else if (i == 2)
                {
                    res = 0.03223712318849;
                }
                else if (i == 3)
                {
                    res = 0.05718180212757;
                }
                else if (i == 4)
                {
                    res = 0.08063176399612;
                }
                else if (i == 5)
                {
                    res = 0.10199149969945;
                }
                else if (i == 6)
                {
                    res = 0.12070922762867;
                }
                else if (i == 7)
                {
                    res = 0.13630048235872;
                }
                else if (i == 8)
                {
                    res = 0.14836155407092;
                }
                else if (i == 9)
                {
                    res = 0.15658010264748;
                }
                else if (i == 10)
                {
                    res = 0.16074328638785;
                }
                else if (i == 11)
                {
                    res = 0.16074328638785;
                }
                else if (i == 12)
                {
                    res = 0.15658010264748;
                }
                else if (i == 13)
                {
                    res = 0.14836155407092;
                }
                else if (i == 14)
                {
                    res = 0.13630048235872;
                }
                else if (i == 15)
                {
                    res = 0.12070922762867;
                }
                else if (i == 16)
                {
                    res = 0.10199149969945;
                }
                else if (i == 17)
                {
                    res = 0.08063176399612;
                }
                else if (i == 18)
                {
                    res = 0.05718180212757;
                }
                else if (i == 19)
                {
                    res = 0.03223712318849;
                }
                else if (i == 20)
                {
                    res = 0.00526315789474;
                }
                #endregion
            }
            else if (NSections > 20)
            {
                // Weight 2 / (n (n + 1) P_n(x)^2), n = NSections - 1, at the node x of
                // GaussLobattoPoint, so lengths match the abscissas for any count above twenty.
                if (i >= 1 && i <= NSections)
                {
                    int n = NSections - 1;
                    double p = Legendre(n, GaussLobattoPoint(i, NSections), out _);
                    res = 2.0 / (n * (n + 1) * p * p);
                }
            }
            // The weights are given on [-1, 1], whose width is 2, so multiplying by 0.5·L converts
            // them to lengths along L. Example: NSections = 2 gives L/2 for each section.
            return res *0.5 * L;
        }


        /// <summary>
        /// Position of integration point i along length L for the chosen method. Any other method
        /// returns 0.
        /// </summary>
        public static double GetAbscissa(int i, int NSections, double L, IntegrationMethodEnum IntegrationMethod = IntegrationMethodEnum.GaussLobatto)
        {
            switch (IntegrationMethod)
            {
                case IntegrationMethodEnum.GaussLobatto:
                  return GetAbscissaGaussLobatto(i, NSections, L);
                    
                    case IntegrationMethodEnum.NewtonCotes:
                    return GetAbscissaNewtonCotes(i, NSections, L);
                    

                default:
                    break;
            }

            // Reached only by methods that are not handled above.
            return 0;


        }
        /// <summary>
        /// Midpoint of equal section i (0-based). Example: NSections = 4, L = 8, i = 1 gives 2·1.5
        /// = 3, the middle of the section that GetAbscissaDiscontinuity places from 2 to 4.
        /// </summary>
        private static double GetAbscissaNewtonCotes(int i, int NSections, double L)
        {
            return L / NSections * (1.0 / 2.0 + Convert.ToDouble(i));
        }



        #endregion
    }
}
