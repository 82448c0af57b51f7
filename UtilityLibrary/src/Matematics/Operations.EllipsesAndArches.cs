using System;
using Microsoft.Xna.Framework;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using System.Collections.Generic;
using System.Linq;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {
        #region Geometry

        /// <summary>
        /// Given a plane and a ray, the function founds the intersection point
        /// </summary>
        /// <param name="Phi">The plane is defined by the equation "Phi.X * x + Phi.Y * y + Phi.Z * z + Phi.W = 0", as built by GetPlane</param>
        /// <param name="Ray">Ray to intersect with the plane</param>
        /// <param name="Point">The intersection point</param>
        /// <returns>True if the intersection exists, in other case false</returns>
        public static bool FindIntersectionRayAndPlane(Vector4 Phi, Ray Ray, out Vector3 Point)
        {
            bool Result = false;
            Point = new Vector3();

            float dx = Ray.Direction.X;
            float dy = Ray.Direction.Y;
            float dz = Ray.Direction.Z;

            Vector3 p0 = Ray.Position;

            // Cerco la massima componente del vettore:
            int maxComp = 1;
            float maxVal = Math.Abs(dx);

            if (maxVal < Math.Abs(dy))
            {
                maxVal = Math.Abs(dy);
                maxComp = 2;
            }

            if (maxVal < Math.Abs(dz))
            {
                maxVal = Math.Abs(dz);
                maxComp = 3;
            }

            switch (maxComp)
            {
                case 1:
                    if (Math.Abs(dx) > float.Epsilon)
                    {
                        // Solves with x as the free variable, dividing by the largest direction
                        // component so the ratios dy/dx and dz/dx stay at most 1 in size; N is the
                        // plane normal dotted with the direction, scaled by 1/dx.
                        float N = Phi.X + Phi.Y * dy / dx + Phi.Z * dz / dx;

                        // N == 0 means the ray runs parallel to the plane, so no single
                        // intersection exists and the method returns false.
                        if (N != 0)
                        {
                            // The line is eliminated by writing y and z as linear functions of x,
                            // substituting them into the plane equation and solving for x.
                            float x = (Phi.Y * dy / dx * p0.X + Phi.Z * dz / dx * p0.X - Phi.Y * p0.Y - Phi.Z * p0.Z - Phi.W) / N;

                            // A very small N can still make x overflow to infinity, so such
                            // results are rejected instead of being returned.
                            if (!float.IsNaN(x) && !float.IsInfinity(x))
                            {
                                Point.X = x;
                                // The other two coordinates follow from the line through p0 with
                                // slopes dy/dx and dz/dx. Points behind Position are not excluded,
                                // so the whole line is intersected, not only the half-line.
                                Point.Y = p0.Y + (dy / dx) * (Point.X - p0.X);
                                Point.Z = p0.Z + (dz / dx) * (Point.X - p0.X);
                                Result = true;
                            }
                        }
                    }
                    break;

                case 2:
                    if (Math.Abs(dy) > float.Epsilon)
                    {
                        float N = Phi.X * dx / dy + Phi.Y + Phi.Z * dz / dy;

                        if (N != 0)
                        {
                            float y = (Phi.X * dx / dy * p0.Y + Phi.Z * dz / dy * p0.Y - Phi.X * p0.X - Phi.Z * p0.Z - Phi.W) / N;

                            if (!float.IsNaN(y) && !float.IsInfinity(y))
                            {
                                Point.Y = y;
                                Point.X = p0.X + (dx / dy) * (Point.Y - p0.Y);
                                Point.Z = p0.Z + (dz / dy) * (Point.Y - p0.Y);
                                Result = true;
                            }
                        }
                    }
                    break;

                case 3:
                    if (Math.Abs(dz) > float.Epsilon)
                    {
                        float N = Phi.X * dx / dz + Phi.Y * dy / dz + Phi.Z;

                        if (N != 0)
                        {
                            float z = (Phi.X * dx / dz * p0.Z + Phi.Y * dy / dz * p0.Z - Phi.X * p0.X - Phi.Y * p0.Y - Phi.W) / N;

                            if (!float.IsNaN(z) && !float.IsInfinity(z))
                            {
                                Point.Z = z;
                                Point.X = p0.X + (dx / dz) * (Point.Z - p0.Z);
                                Point.Y = p0.Y + (dy / dz) * (Point.Z - p0.Z);
                                Result = true;
                            }
                        }
                    }
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Gets up to two intersection points between a plane and an ellisoid at a given height along the s-direction.
        /// </summary>
        /// <param name="a">First semi-axis of the ellipsoid.</param>
        /// <param name="b">Second semi-axis of the ellipsoid.</param>
        /// <param name="c">Third semi-axis of the ellipsoid.</param>
        /// <param name="q">Point of the plane; it must lie inside the ellipsoid.</param>
        /// <param name="r">Point giving, together with q, the first direction of the plane.</param>
        /// <param name="s">Point giving, together with q, the second direction of the plane.</param>
        /// <param name="z">Quota along the s-direction of the points we want.</param>
        /// <param name="p0">First point of intersection.</param>
        /// <param name="p1">Second point of intersection.</param>
        /// <returns>True if the points exist, in other case false.</returns>
        public static bool FindIntersectionEllipsoidAndPlane_GetPointsAtZfixed(float a, float b, float c, Vector3 q, Vector3 r, Vector3 s, float z,
            out Vector3 p0, out Vector3 p1)
        {
            p0 = new Vector3(); p1 = new Vector3();

            if (!IsPointInternalEllipsoid(a, b, c, q))
                return false;

            float A, B, h, x;
            Vector3 center;
            FindIntersectionEllipsoidAndPlane_GetCharacteristics(a, b, c, q, ref r, ref s,
                out center, out A, out B);

            // Heights within 0.01 of the top of the section snap to B, so rounding cannot push 1 -
            // (h/B)^2 slightly below zero and yield NaN.
            if (Math.Abs(z - B) <= 0.01)
                z = B;
            // Only heights with |z| <= B lie on the section ellipse; negative z down to -B is
            // accepted too.
            if (Math.Abs(z) <= B)
            {
                h = z;

                // The section is x^2/A^2 + h^2/B^2 = 1 in the frame (center, r, s). For example, A
                // = 2, B = 1, h = 0.6 gives x = ±1.6.
                x = -A * sqrt(1 - sq(h / B));
                p0 = center + x * r + h * s;

                x = A * sqrt(1 - sq(h / B));  // same value as for p0, but with opposite sign
                p1 = center + x * r + h * s;

                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the point displaced from q by the two semi-axes of the section of the ellipsoid cut by the plane.
        /// </summary>
        /// <param name="a">First semi-axis of the ellipsoid.</param>
        /// <param name="b">Second semi-axis of the ellipsoid.</param>
        /// <param name="c">Third semi-axis of the ellipsoid.</param>
        /// <param name="q">Point of the plane; it must lie inside the ellipsoid.</param>
        /// <param name="r">Point giving, together with q, the first direction of the plane.</param>
        /// <param name="s">Point giving, together with q, the second direction of the plane.</param>
        /// <param name="p0">The point obtained.</param>
        /// <returns>True if q lies inside the ellipsoid, in other case false.</returns>
        public static bool FindIntersectionEllipsoidAndPlane_GetPointAtZmax(float a, float b, float c, Vector3 q, Vector3 r, Vector3 s, out Vector3 p0)
        {
            p0 = new Vector3();

            if (!IsPointInternalEllipsoid(a, b, c, q))
                return false;

            float A, B, h;
            Vector3 center;
            FindIntersectionEllipsoidAndPlane_GetCharacteristics(a, b, c, q, ref r, ref s,
                out center, out A, out B);

            h = B;

            // This offset starts from q, not from the section center, so it equals the corner of
            // the bounding box of the section only when q is the center.
            p0 = q + A * r + h * s;

            return true;
        }

        /// <summary>
        /// Turns r and s into unit directions measured from q and returns the section ellipse as
        /// its center plus its semi-axes A along r and B along s. The axes come out right only when
        /// r and s are conjugate under the scaling by 1/a, 1/b, 1/c, which the cross terms being
        /// dropped requires.
        /// </summary>
        private static void FindIntersectionEllipsoidAndPlane_GetCharacteristics(float a, float b, float c, Vector3 q, ref Vector3 r, ref Vector3 s,
            out Vector3 center, out float A, out float B)
        {
            center = new Vector3();
            A = B = 0;

            // r and s arrive as points and leave as unit vectors. They are passed by ref, so
            // callers then use the directions.
            r = r - q;
            r.Normalize();
            s = s - q;
            s.Normalize();

            // M maps the ellipsoid to the unit sphere, so the section is treated as a circle-like
            // conic in scaled space.
            Matrix M = Diag(1f / a, 1f / b, 1f / c, 1);
            float G, X, D;
            Vector3 ME = MatrixPerVector3(M, q);
            Vector3 MD = MatrixPerVector3(M, r);
            Vector3 MF = MatrixPerVector3(M, s);

            X = -Vector3.Dot(ME, MD) / Vector3.Dot(MD, MD);  // projection of q on the d-direction with respect to M
            G = -Vector3.Dot(ME, MF) / Vector3.Dot(MF, MF);  // projection of q on the f-direction with respect to M

            center = q + X * r + G * s;

            // D is the scaled squared distance from the section center to the origin. Because q is
            // inside, D <= 1, so 1 - D is non-negative and the square roots below are real.
            D = Vector3.Dot(ME, ME) - sq(Vector3.Dot(ME, MD)) / Vector3.Dot(MD, MD) - sq(Vector3.Dot(ME, MF)) / Vector3.Dot(MF, MF);
            // For example, a = b = c = 1 and q at the origin give D = 0 and A = B = 1, the unit
            // great circle.
            A = sqrt((1 - D) / Vector3.Dot(MD, MD));
            B = sqrt((1 - D) / Vector3.Dot(MF, MF));
        }

        /// <summary>
        /// Gets the points of intersection between ellipsoid, plane and line to use to determine the parameters of an arc of a catenary or par (x-x0).
        /// </summary>
        /// <param name="gam">Coordinate angles of the points found, in ascending order.</param>
        /// <returns>True if q lies inside the ellipsoid, in other case false.</returns>
        public static bool FindIntersectionEllipsoidAndPlane_GetPointsForPennacchio(float a, float b, float c, Vector3 q, Vector3 r, Vector3 s, float gammaMin, float gammaMax, float lmax, out float[] gam)
        {
            gam = null;
            SortedList<float, Vector3> PointSorted = new SortedList<float, Vector3>();
            if (!IsPointInternalEllipsoid(a, b, c, q))
                return false;

            float S, M, gammaLimit, delta, numdelta;  // parameters of arc (S, M, ...), arc length, length of each part,
                                                      // number of parts
            Vector3 center;  // <- (xc,yc,zc)

            FindIntersectionEllipsoidAndPlane_GetCharacteristics(a, b, c, q, ref r, ref s,
                out center, out S, out M);

            // The arc is measured from gammaMin up to PI/2. The lmax parameter is read here as the
            // maximum step and is reused below as a bisection bound.
            gammaLimit = LArcoEllisse(gammaMin, PI / 2, S, M);  // l = f(gam, S, M), arc length of pennacchio
            // At least one segment is always used, so an arc shorter than lmax still yields its
            // two end points.
            numdelta = Math.Max(1, (int)Math.Round(gammaLimit / lmax));
            delta = gammaLimit / numdelta;

            Vector3 p;
            float l0, l, lmin;
            float count = gammaMin, res1, res;
            float tol_teta = 0.00001f;

            float x = 0.0f;
            for (int i = 0; i <= numdelta; i++)
            {
                l = i * delta;

                lmin = 0;
                // Overwrites the parameter lmax, which has already been consumed to set numdelta.
                lmax = PI / 2;
                res = 1;
                // Bisects on the ellipse parameter until the arc from gammaMin matches the target
                // length l within tol_teta, or until the bracket gets narrower than tol_teta.
                while (Math.Abs(res) > tol_teta)
                {
                    count = (lmin + lmax) / 2;

                    x = l - LArcoEllisse(gammaMin, lmin, S, M);
                    res1 = l - LArcoEllisse(gammaMin, lmax, S, M);
                    res = l - LArcoEllisse(gammaMin, count, S, M);

                    if (lmax - lmin < tol_teta)
                    {
                        break;
                    }
                    else
                    {
                        // The root lies in the half where the sign changes; if neither half shows
                        // a change, the bracket is kept and the error is logged.
                        if (res * res1 <= 0)
                        {
                            lmin = count;
                        }
                        else if (res * x <= 0)
                        {
                            lmax = count;
                        }
                        else
                        {
                            Logger.Log("Error in Operations>FindIntersectionEllipsoidAndPlane_GetPointsForPennacchio: il metodo della bisezione ha fallito", DebugLevel.Errors);
                        }
                    }
                }

                p = center + S * Cos(count, 6) * r + M * Sin(count, 6) * s;
                // The first and last keys are forced to the given limits so the ends are exact.
                // Interior keys are converted from the elevation angle of p, measured from the
                // origin rather than from center.
                if (i == 0)
                    l0 = gammaMin;
                else if (i == numdelta)
                    l0 = gammaMax;
                else
                {
                    float l1 = (float)Math.Atan(p.Z / (float)(Math.Sqrt(sq(p.X) + sq(p.Y))));
                    l0 = GetTetaAngleEllipseFromAlfaAngle(c, a, l1);  // l0=teta <- (xc,yc,zc)x(x,y,z)
                }
                // Equal keys are dropped, so gam can hold fewer than numdelta + 1 values.
                if (!PointSorted.ContainsKey(l0))
                    PointSorted.Add(l0, p);
            }
            gam = PointSorted.Keys.ToArray();
            PointSorted = null;
            return true;
        }
        /// <summary>
        /// Gets the points on the parabola in question and divides the arc of the parabola into equally long parts.
        /// </summary>
        /// <param name="A">The parameter bixit (a*x^2+bx+c).</param>
        /// <param name="B">The parameter bixit (a*x^2+bx+c).</param>
        /// <param name="C">The parameter bixit (a*x^2+bx+c).</param>
        /// <param name="Xmin">The point from where I want to start placing points.</param>
        /// <param name="Xmax">The point where I want to finish placing points.</param>
        /// <param name="NumMin">Minimum number of point to get.</param>
        /// <param name="lmax">Maximum length of the arc between two points.</param>
        /// <param name="ListPoints">Points obtained on the parabola (I coincise at the last point even if the function does not find any point).</param>
        public static void GetPointsInParabolaEquiSpaced(float A, float B, float C, float Xmin, float Xmax, int NumMin, float lmax, Vector3 Origin, Vector3 e1, Vector3 e2, Vector3 e3, out SortedList<float, Vector3> ListPoints)
        {
            ListPoints = new SortedList<float, Vector3>();

            // The arc is measured over the whole span and halved, and numdelta is then doubled, so
            // the spacing is chosen from half of the arc.
            float Arco = LArcoParabola(Xmin, Xmax, A, B) / 2;
            float delta;
            // numdelta is always even and is at least 2 * NumMin.
            float numdelta = 2 * Math.Max(NumMin, (int)Math.Round(Arco / lmax));

            delta = 2 * Arco / numdelta;

            Vector3 p;
            float l, l1min, l1max;
            float x = Xmin;
            float count = Xmin, res1, res;
            // The tolerance 0.1 is absolute, both in arc length and in x, so it has to be small
            // compared with the span.
            float tol_teta = 0.1f;
            for (int i = 0; i <= numdelta; i++)
            {
                l = i * delta;

                l1min = Xmin;
                l1max = Xmax;
                res = 1;
                while (Math.Abs(res) > tol_teta)
                {
                    count = (l1min + l1max) / 2;

                    x = l - LArcoParabola(Xmin, l1min, A, B);
                    res1 = l - LArcoParabola(Xmin, l1max, A, B);
                    res = l - LArcoParabola(Xmin, count, A, B);

                    if (l1max - l1min < tol_teta)
                    {
                        break;
                    }
                    else
                    {
                        if (res * res1 <= 0)
                        {
                            l1min = count;
                        }
                        else if (res * x <= 0)
                        {
                            l1max = count;
                        }
                        else
                        {
                            Logger.Log("Error in Operations>GetPointsInParabolaEquiSpaced: il metodo della bisezione ha fallito", DebugLevel.Errors);
                        }
                    }
                }

                // The end points are forced to exactly Xmin and Xmax, whatever the bisection
                // returned.
                if (i == 0)
                    count = Xmin;
                else if (i == numdelta)
                    count = Xmax;

                // The parabola lies in the e1–e3 plane with its height given by A x^2 + B x + C;
                // e2 is not used.
                p = Origin + count * e1 + (A * sq(count) + B * count + C) * e3;
                if (!ListPoints.ContainsKey(count))
                    ListPoints.Add(count, p);
            }
        }

        /// <summary>
        /// Get the points on the ellipse in question at the given heights.
        /// </summary>
        /// <param name="A">The largest semi-axis (major).</param>
        /// <param name="B">The smallest semi-axis (minor).</param>
        /// <param name="Zlevels">Height of points I want to localize on the ellipse.</param>
        /// <param name="Origin">The ellipse center.</param>
        /// <param name="e1">Ellipse local axis 1.</param>
        /// <param name="e2">Ellipse local axis 2.</param>
        /// <param name="e3">Ellipse local axis 3.</param>
        /// <param name="ListPoints">Points obtained on the ellisoid at the assigned height .</param>
        public static void GetPointsInEllipseFromZlevels(float A, float B, List<float> Zlevels, Vector3 Origin, Vector3 e1, Vector3 e2, Vector3 e3, out SortedList<float, Vector3> ListPoints)
        {
            ListPoints = new SortedList<float, Vector3>();

            Vector3 p;
            float x;

            foreach (float zz in Zlevels)
            {
                // Levels above |B| are skipped, because the ellipse has no point at those heights.
                if (1 - sq(zz / B) >= 0)
                {
                    // Only the positive-x branch is returned. For A = 3, B = 2, zz = 1 this gives
                    // x = 3·sqrt(0.75) ≈ 2.598.
                    x = A * sqrt(1 - sq(zz / B));
                    p = Origin + x * e1 + zz * e3;
                    if (!ListPoints.ContainsKey(zz))
                        ListPoints.Add(zz, p);
                }
            }
        }

        /// <summary>
        /// Gets the intrados point corresponding to a point of the extrados, moving inward along the normal by the local thickness.
        /// </summary>
        /// <param name="p">Point on extrados for which we want to derive the intrados point.</param>
        /// <param name="CentroEllisseEstradosso">Center of the ellispe representing the extrados.</param>
        /// <param name="RxEstradosso">Horizontal semi-axes of the ellipse representing the extrados.</param>
        /// <param name="RzEstradosso">Vertical semi-axis of the ellipse representing the extrados.</param>
        /// <param name="ThickBase">Vault thikness of the vault in axis points.</param>
        /// <param name="ThicknessKey">Vault thikness of the vault in the keyblocks.</param>
        /// <param name="teta0">Coordinate of the limit point for which you want to find the equation of the intrados.</param>
        /// <returns>The intrados point.</returns>
        public static Vector3 GetIntradossoArchEllipse(Vector3 p, Vector3 CentroEllisseEstradosso, float RxEstradosso, float RzEstradosso, float ThickBase, float ThicknessKey, float teta0)
        {
            // The normal is computed relative to the ellipse center. n2 is the normal at the limit
            // parameter teta0, where the thickness equals ThickBase, and it is interpolated to
            // ThicknessKey at the vertical normal.
            Vector3 p1 = p - CentroEllisseEstradosso;
            Vector3 n1 = GetNormalEllipse(RxEstradosso, RzEstradosso, p1.X, p1.Z);
            Vector3 p2 = new Vector3(Cos(teta0, 6) * RxEstradosso, 0, Sin(teta0, 6) * RzEstradosso);
            Vector3 n2 = GetNormalEllipse(RxEstradosso, RzEstradosso, p2.X, p2.Z);
            float Dz = GetThickness(ThickBase, ThicknessKey, n2, Vector3.UnitZ, n1, ThicknessLawEnum.Linear);
            // The offset goes inward along the unit normal by the interpolated thickness.
            return p - n1 * Dz;
        }

        /// <summary>
        /// Gets the equation of the ellipse representing the extrados and the angle at which the line to be considered as the height of the keyblocks forms.
        /// </summary>
        /// <param name="X1">First abscissa of the point to be passed through by the extrados.</param>
        /// <param name="X2">Second abscissa of the point to be passed through by the extrados.</param>
        /// <param name="f">Quota at which the X1 point is located through which the extrados passes.</param>
        /// <param name="L">Width of the key .</param>
        /// <param name="S1">Width of the first pillar of the arch.</param>
        /// <param name="S2">Width of the second pillar of the arch.</param>
        /// <param name="Tb">Vault thikness of the vault in axis points.</param>
        /// <param name="Tt">Vault thikness of the vault in the keyblocks.</param>
        /// <param name="alfa">Angle of the join the center of the intrados with the center of the keyblocks.</param>
        /// <param name="Dz">Height of extrados at the origin.</param>
        /// <param name="centroEllisseEstradosso">Center of extrados.</param>
        /// <param name="RxEstradosso">Horizontal semi-axes of the ellipse representing the extrados.</param>
        /// <param name="RzEstradosso">Vertical semi-axis of the ellipse representing the extrados.</param>
        /// <param name="teta">Parameter of the ellipse of the extradossurface by means of which to draw the intradosys starting from the extradossys.</param>
        public static void GetParamsArchEllipse(float X1, float X2, float f, float L, float S1, float S2, float Tb, float Tt, float alfa, float Dz, out Vector3 centroEllisseEstradosso, out float RxEstradosso, out float RzEstradosso, out float teta)
        {
            Vector3 PE2;
            PE2 = new Vector3();

            float H0 = f,
                T0 = L / 2;
            float depth = H0;

            alfa *= deg2rad;
            float dz = 0;
            float H = 2 * T0 + S1 + S2;
            float x0, tetaZ;
            Vector3 q;
            Vector3 q1;
            Vector3 s;
            float R0;

            // Angles at or below the mesher tolerance are treated as zero, so the keyblock shape
            // stays unchanged.
            if (alfa > DefaultValues.MesherAngularToll)
            {
                // alfa is capped just below atan(H / (2·depth)), which keeps H - 2·depth·tan(alfa)
                // positive so H0 stays finite and positive.
                float alfaMax = (float)Math.Atan(H / 2 / depth) * 0.999f;
                if (alfa > alfaMax)
                {
                    alfa = alfaMax;
                }

                H0 = (H - depth * Tan(alfa)) / (H - 2 * depth * Tan(alfa)) * depth;
                dz = H0 - depth;
                // dz = H0 - depth must be positive here for the square root to be real; this holds
                // while the cap above applies.
                T0 = (float)Math.Sqrt(H * H0 * H0 * Tan(alfa) / 2 / dz);
            }
            else
                alfa = 0;

            if (Dz > 0)
                dz += Dz;

            int number = 0;
            float YY = 0;

            // number is always 0 here, so only the P2 branch runs.
            if (number % 2 == 0)
            {
                X2 = X2 + (S2 - S1) / 2f;
                PE2 = new Vector3(X2, YY, -dz); // P2
            }
            else
            {
                X1 = X1 + (S2 - S1) / 2f;
                PE2 = new Vector3(X1, YY, -dz); // P1
            }

            x0 = H / 2 / T0;
            // x0 is clamped to 1 so that Acos stays defined; this makes tetaZ zero when the half
            // span exceeds T0.
            if (x0 > 1f)
                x0 = 1;
            tetaZ = Acos(x0, 6);
            q = new Vector3(T0 * Cos(tetaZ, 6), 0, H0 * Sin(tetaZ, 6));
            // The gradient of x^2/T0^2 + z^2/H0^2 gives the outward normal, along which q is
            // pushed by Tb.
            q1 = new Vector3(q.X / sq(T0), 0, q.Z / sq(H0));
            q1.Normalize();
            q = q + Tb * q1;
            s = new Vector3(0, 0, f + Tt - PE2.Z);
            // The extrados ellipse is fitted through q and the top point s. Both square roots need
            // |s.Z| > |q.Z| and |q.X| > |s.X|, or the results become NaN.
            R0 = (float)Math.Sqrt(sq(q.X * s.Z) - sq(s.X * q.Z));
            RxEstradosso = R0 / (float)Math.Sqrt(sq(s.Z) - sq(q.Z));
            RzEstradosso = R0 / (float)Math.Sqrt(sq(q.X) - sq(s.X));
            s = s + PE2;
            // s is the top of the extrados, so the center sits one vertical semi-axis below it.
            centroEllisseEstradosso = s - RzEstradosso * Vector3.UnitZ;
            teta = Acos(q.X / RxEstradosso, 6);
        }

        public static Vector3 GetEstradossoArchEllipse(Vector3 p, float X1, float X2, float f, float L, float S1, float S2, float Tb, float Tt, float alfa, float Dz,
            float ThickBase, float ThicknessKey)
        {
            Vector3 centroEllisseEstradosso;
            float RxEstradosso;
            float RzEstradosso;
            float teta0;

            GetParamsArchEllipse(X1, X2, f, L, S1, S2, Tb, Tt, alfa, Dz, out centroEllisseEstradosso, out RxEstradosso, out RzEstradosso, out teta0);

            return GetEstradossoArchEllipse(p, centroEllisseEstradosso, RxEstradosso, RzEstradosso, ThickBase, ThicknessKey, teta0);
        }

        /// <summary>
        /// Gets the extrados point corresponding to a point given relative to the center of the ellipse, moving outward along the normal by the local thickness.
        /// </summary>
        /// <param name="p">Point, relative to the ellipse center, for which we want to derive the extrados point.</param>
        /// <param name="CentroEllisseEstradosso">Center of extrados.</param>
        /// <param name="RxEstradosso">Horizontal semi-axes of the ellipse representing the extrados.</param>
        /// <param name="RzEstradosso">Vertical semi-axis of the ellipse representing the extrados.</param>
        /// <param name="ThickBase">Vault thikness of the vault in axis points.</param>
        /// <param name="ThicknessKey">Vault thikness of the vault in the keyblocks.</param>
        /// <param name="teta0">Coordinate of the limit point for which you want to find the equation of the intrados.</param>
        /// <returns>The extrados point.</returns>
        public static Vector3 GetEstradossoArchEllipse(Vector3 p, Vector3 CentroEllisseEstradosso, float RxEstradosso, float RzEstradosso, float ThickBase, float ThicknessKey, float teta0)
        {
            Vector3 n1 = GetNormalEllipse(RxEstradosso, RzEstradosso, p.X, p.Z);
            Vector3 p2 = new Vector3(Cos(teta0, 6) * RxEstradosso, 0, Sin(teta0, 6) * RzEstradosso);
            Vector3 n2 = GetNormalEllipse(RxEstradosso, RzEstradosso, p2.X, p2.Z);
            float Dz = GetThickness(ThickBase, ThicknessKey, n2, Vector3.UnitZ, n1, ThicknessLawEnum.Linear);
            // Here p is relative to the center, which is added back only at the end. The result is
            // therefore absolute, unlike the input.
            return p + n1 * Dz + CentroEllisseEstradosso;
        }

        /// <summary>
        /// Gets the thickness at the given normal, according to the thickness law.
        /// </summary>
        /// <param name="Normal0">Normal to the first point of a quarter of the surface in this object (x, 0, z).</param>
        /// <param name="Normal1">Normal to the last point of a quarter of the surface in this object (x, 0, z).</param>
        /// <param name="Normal">Normal at the point where the thickness is wanted.</param>
        /// <returns>The thickness.</returns>
        public static float GetThickness(float Thickness0, float Thickness1, Vector3 Normal0, Vector3 Normal1, Vector3 Normal, ThicknessLawEnum ThicknessLaw)
        {
            float t = 0;

            // At the Normal1 end the thickness is returned directly, which also avoids the 0/0
            // that NN would give for a vertical normal.
            if ((Normal - Normal1).Length() < 1e-05)
                return Thickness1;

            // This exact comparison only catches a normal that equals UnitZ precisely;
            // near-vertical normals go on to the interpolation.
            if (Normal.Equals(Vector3.UnitZ))
            {
                if (ThicknessLaw == ThicknessLawEnum.Constant)
                    return Thickness0;
                else
                    return Thickness1;
            }

            // Proiezione di N su xy:
            Vector3 NN = Normal;
            NN.Z = 0;
            NN.Normalize();
            float C = Vector3.Dot(Normal, NN);
            if (C > 1)
                C = 1;
            if (C < -1)
                C = -1;
            C = (float)Math.Acos(C);

            Vector3 NN1 = Normal0;
            NN1.Z = 0;
            NN1.Normalize();
            float C0 = Vector3.Dot(Normal0, NN1);
            if (C0 > 1)
                C0 = 1;
            if (C0 < -1)
                C0 = -1;
            C0 = (float)Math.Acos(C0);

            // Normal1 is projected with NN1, the horizontal part of Normal0, because Normal1 is
            // usually vertical and has no horizontal part of its own.
            float C1 = Vector3.Dot(Normal1, NN1);
            if (C1 > 1)
                C1 = 1;
            if (C1 < -1)
                C1 = -1;
            C1 = (float)Math.Acos(C1);

            switch (ThicknessLaw)
            {
                case ThicknessLawEnum.Constant:
                    t = Thickness0;
                    break;

                case ThicknessLawEnum.Linear:
                    float A1 = Thickness0;
                    float A2 = Thickness1;
                    float AA1 = C0;
                    float AA2 = C1;
                    float A = A1;
                    // Linear in elevation angle: t goes from Thickness0 at C0 to Thickness1 at C1.
                    // If C0 equals C1 the division yields NaN or infinity.
                    t = (A2 - A1) / (AA2 - AA1) * (C - C0) + A;
                    break;
            }

            if (float.IsNaN(t))
                Console.WriteLine("aaaa");

            return t;
        }

        public static Vector3 GetNormalEllipse(float r1, float s1, float xx, float yy)
        {
            // Gradient of x^2/r1^2 + y^2/s1^2, placed in the XZ plane; yy becomes Z.
            Vector3 normal = new Vector3(xx / (r1 * r1), 0, yy / (s1 * s1));
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// Gets the points on the ellipse in question and divides the arc of the ellipse arc into equally long parts.
        /// </summary>
        /// <param name="p1">Initial point of the area to be divided.</param>
        /// <param name="p2">Final point of the area to be divided.</param>
        /// <param name="A">The largest semi-axis (major).</param>
        /// <param name="B">The smallest semi-axis (minor).</param>
        /// <param name="Origin">The ellipse center.</param>
        /// <param name="e1">Ellipse local axis 1.</param>
        /// <param name="e2">Ellipse local axis 2.</param>
        /// <param name="e3">Ellipse local axis 3.</param>
        /// <param name="lmax">Maximum length of the arc between two points.</param>
        /// <param name="ListPoints">Points obtained on the ellisoid.</param>
        public static void GetPointsInEllipseEquiSpaced(Vector3 p1, Vector3 p2, float A, float B, Vector3 Origin, Vector3 e1, Vector3 e2, Vector3 e3, float lmax, out List<Vector3> ListPoints)
        {
            Vector3 OP1 = p1 - Origin;
            Vector3 OP2 = p2 - Origin;

            // Acos of X/A only gives parameters in [0, PI], so points below the major axis are
            // treated as their mirror images above it.
            float teta1 = Acos(OP1.X / A, 6);
            float teta2 = Acos(OP2.X / A, 6);

            SortedList<float, Vector3> PointSorted;

            if (teta1 > teta2)
            {
                GetPointsInEllipseEquiSpaced(A, B, teta2, teta1, lmax, Origin, e1, e2, e3, out PointSorted);
            }
            else
                GetPointsInEllipseEquiSpaced(A, B, teta1, teta2, lmax, Origin, e1, e2, e3, out PointSorted);

            if (PointSorted.Count > 0)
            {
                ListPoints = PointSorted.Values.ToList();
                // The list is built in ascending parameter order, so it is reversed when p1 has
                // the larger parameter so that it still runs from p1 to p2.
                if (teta1 > teta2)
                    ListPoints.Reverse();
                // The ends are replaced by the exact input points so that neighbouring pieces meet
                // without rounding gaps.
                ListPoints[0] = p1;
                ListPoints[ListPoints.Count - 1] = p2;
            }
            else
            {
                Logger.Log("GetPointsInEllipseEquiSpaced(): Errore nella individuazione dei punti.", DebugLevel.Errors);
                ListPoints = new List<Vector3>() { p1, p2 };
            }
        }

        /// <summary>
        /// Gets the points on the ellipse in question and divides the arc of the ellipse arc into equally long parts.
        /// </summary>
        /// <param name="A">The largest semi-axis (major).</param>
        /// <param name="B">The smallest semi-axis (minor).</param>
        /// <param name="tetaMin">The point to be passed through the ellipse from where to start placing the points.</param>
        /// <param name="tetaMax">The point to be passed through the ellipse to where to start placing the points.</param>
        /// <param name="Origin">The ellipse center.</param>
        /// <param name="e1">Ellipse local axis 1.</param>
        /// <param name="e2">Ellipse local axis 2.</param>
        /// <param name="e3">Ellipse local axis 3.</param>
        /// <param name="lmax">Maximum length of the arc between two points.</param>
        /// <param name="ListPoints">Points obtained on the ellisoid.</param>
        public static void GetPointsInEllipseEquiSpaced(float A, float B, float tetaMin, float tetaMax, float lmax, Vector3 Origin, Vector3 e1, Vector3 e2, Vector3 e3, out SortedList<float, Vector3> ListPoints)
        {
            ListPoints = new SortedList<float, Vector3>();

            float Arco = LArcoEllisse(tetaMin, tetaMax, A, B);
            float delta;
            // At least one segment; Abs protects against a reversed range, where the arc length is
            // negative.
            float numdelta = Math.Max(1, (int)Math.Round(Math.Abs(Arco) / lmax));

            delta = Arco / numdelta;

            Vector3 p;
            float l, l1min, l1max;
            float count = tetaMin, res1, res;
            float tol_teta = 0.00001f;

            for (int i = 0; i <= numdelta; i++)
            {
                if (i == 0)
                    count = tetaMin;
                else if (i == numdelta)
                    count = tetaMax;
                else
                {
                    l = i * delta;

                    l1min = tetaMin;
                    l1max = tetaMax;
                    res = 1;
                    while (Math.Abs(res) > tol_teta)
                    {
                        count = (l1min + l1max) / 2;

                        float N = l - LArcoEllisse(tetaMin, l1min, A, B);
                        res1 = l - LArcoEllisse(tetaMin, l1max, A, B);
                        res = l - LArcoEllisse(tetaMin, count, A, B);

                        if (l1max - l1min < tol_teta)
                        {
                            break;
                        }
                        else
                        {
                            if (res * res1 <= 0)
                            {
                                l1min = count;
                            }
                            else if (res * N <= 0)
                            {
                                l1max = count;
                            }
                            else
                            {
                                Logger.Log("Error in Operations>GetPointsInEllipseEquiSpaced: il metodo della bisezione ha fallito", DebugLevel.Errors);
                            }
                        }
                    }
                }
                // Add point

                Vector3 q = A * Cos(count, 6) * e1 + B * Sin(count, 6) * e3;
                p = Origin + q;
                float l0;
                if (i == 0)
                    l0 = tetaMin;
                else if (i == numdelta)
                    l0 = tetaMax;
                else
                {
                    float l1 = (float)Math.Atan(q.Z / (float)(Math.Sqrt(sq(q.X) + sq(q.Y))));
                    // Atan only covers ±PI/2, so past PI/2 the elevation is mirrored into the
                    // second quadrant before it is converted back to a parameter.
                    if (count > (Math.PI / 2))
                    {
                        l1 = PI - l1;
                    }
                    l0 = GetTetaAngleEllipseFromAlfaAngle(A, B, l1);
                }
                // Keys are parameters, so the SortedList orders the points along the arc; repeated
                // keys are dropped.
                if (!ListPoints.ContainsKey(l0))
                    ListPoints.Add(l0, p);
            }
        }

        /// <summary>
        /// Gets the coordinate angle of a point belonging to an ellipse whose center coincides with the origin of the reference frame.
        /// </summary>
        /// <param name="A">The largest semi-axis (major).</param>
        /// <param name="B">The smallest semi-axis (minor).</param>
        /// <param name="P">The point of which we want to know the coordinate angle.</param>
        /// <param name="plane">The plane in which the ellipse is placed.</param>
        /// <returns>The coordinate angle.</returns>
        public static float GetTetaAngleEllipseFromPoint(float A, float B, Vector3 P, PlaneEnum plane = PlaneEnum.XY)
        {
            switch (plane)
            {
                case PlaneEnum.XY:
                    return GetTetaAngleEllipseFromPoint(A, B, P.X, P.Y);
                case PlaneEnum.XZ:
                    return GetTetaAngleEllipseFromPoint(A, B, P.X, P.Z);
                case PlaneEnum.YZ:
                    return GetTetaAngleEllipseFromPoint(A, B, P.Y, P.Z);
            }
            return GetTetaAngleEllipseFromPoint(A, B, P.X, P.Y);
        }

        /// <summary>
        /// Gets the coordinate angle of a point belonging to an ellipse whose center coincides with the origin of the reference frame.
        /// </summary>
        /// <param name="A">Primo semiasse dell'ellisse.</param>
        /// <param name="B">Secondo semiasse dell'ellisse.</param>
        /// <param name="X">Componente orizzontale del punto di cui si vuole sapere l'angolo di coordinata.</param>
        /// <param name="Y">Componente verticale del punto di cui si vuole sapere l'angolo di coordinata.</param>
        public static float GetTetaAngleEllipseFromPoint(float A, float B, float X, float Y)
        {
            float alfa;

            // On the vertical axis Y/X cannot be formed; Y = 0 there (the origin) falls to 3·PI/2.
            if (X == 0)
            {
                if (Y > 0)
                    alfa = PI / 2;
                else
                    alfa = 3 * PI / 2;
            }
            else if (X > 0)
            {
                // Parameter from the position: tan(teta) = (Y/B)/(X/A). The result is in [0,
                // 2·PI).
                alfa = Atan(Y / X * A / B);
                if (Y < 0)
                    alfa = 2 * PI + alfa;
            }
            else
                alfa = PI - Atan(-Y / X * A / B);

            return alfa;
        }

        /// <summary>
        /// Gets the polar angle of a point in the plane of an ellipse whose center coincides with the origin of the reference frame.
        /// </summary>
        /// <param name="X">The horizontal component of the point.</param>
        /// <param name="Y">The vertical component of the point.</param>
        public static float GetAlfaAngleEllipseFromPoint(float A, float B, float X, float Y)
        {
            float alfa;

            if (X == 0)
            {
                if (Y > 0)
                    alfa = PI / 2;
                else
                    alfa = 3 * PI / 2;
            }
            else if (X > 0)
            {
                // The same quadrant handling as above, but without the axis scaling: the plain
                // polar angle in [0, 2·PI). A and B are unused.
                alfa = Atan(Y / X);
                if (Y < 0)
                    alfa = 2 * PI + alfa;
            }
            else
                alfa = PI - Atan(-Y / X);

            return alfa;
        }

        /// <summary>
        /// Gets the coordinate angle of a point belonging to an ellipse whose center coincides with the origin of the reference frame.
        /// </summary>
        /// <param name="A">The largest semi-axis (major).</param>
        /// <param name="B">The smallest semi-axis (minor).</param>
        /// <param name="alfa">The angle from which to find the equivalent teta.</param>
        public static float GetTetaAngleEllipseFromAlfaAngle(float A, float B, float alfa)
        {
            // Wraps only once, so alfa must lie within (-PI/2, 4·PI].
            if (alfa > 2 * PI)
                alfa = alfa - 2 * PI;

            float teta;

            // Exact angles where Tan is unbounded are handled first.
            if (alfa == PI / 2)
                teta = PI / 2;
            else if (alfa == 3 * PI / 2)
                teta = 3 * PI / 2;
            else if (alfa > -PI / 2 && alfa < PI / 2)
                teta = Atan(Tan(alfa) * A / B);
            else if (PI / 2 < alfa && alfa < 3 * PI / 2)
                teta = PI - Atan(-Tan(alfa) * A / B);
            else
                teta = 2 * PI + Atan(Tan(alfa) * A / B);

            return teta;
        }

        /// <summary>
        /// Get the arc length of an ellipse.
        /// </summary>
        /// <param name="teta1">Coordinate angle of the start of the arc.</param>
        /// <param name="teta2">Coordinate angle of the end of the arc.</param>
        /// <param name="r1">First semi-axis.</param>
        /// <param name="r2">Second semi-axis.</param>
        /// <returns>Arch Lengh</returns>
        public static float LArcoEllisse(float teta1, float teta2, float r1, float r2)
        {
            // Six-point Gauss–Legendre nodes and weights on [-1, 1]; a swapped teta1 and teta2
            // gives a negative length.
            float[] xy = new float[6] { 0.9324695f, 0.6612094f, 0.2386192f, -0.2386192f, -0.6612094f, -0.9324695f };

            float[] wi = new float[6] { 0.17132449f, 0.36076158f, 0.46791393f, 0.46791393f,
                0.36076158f, 0.17132449f };

            float Teta2Minus1 = teta2 - teta1;

            float L = 0;
            float teta;
            for (int i = 0; i < 6; i++)
            {
                // Maps the node onto [teta1, teta2]; the integrand is the speed |d/dteta (r1 cos,
                // r2 sin)|.
                teta = teta1 * (1 - xy[i]) / 2 + teta2 * (1 + xy[i]) / 2;

                L = L + Teta2Minus1 / 2 * wi[i] * sqrt(sq(r1 * Sin(teta, 6)) + sq(r2 * Cos(teta, 6)));
            }

            return L;
        }

        public static float LArcoParabola(float x1, float x2, float aa, float bb)
        {
            float[] xy = new float[6] { 0.9324695f, 0.6612094f, 0.2386192f, -0.2386192f, -0.6612094f, -0.9324695f };

            float[] wi = new float[6] { 0.17132449f, 0.36076158f, 0.46791393f, 0.46791393f,
                0.36076158f, 0.17132449f };

            float Teta2Minus1 = x2 - x1;

            float L = 0;
            float teta;
            for (int i = 0; i < 6; i++)
            {
                teta = x1 * (1 - xy[i]) / 2 + x2 * (1 + xy[i]) / 2;

                // The integrand is sqrt(1 + y'^2) with y' = 2ax + b; C does not affect the length.
                L = L + Teta2Minus1 / 2 * wi[i] * sqrt(1 + sq(2 * aa * teta + bb));
            }

            return L;
        }

        #endregion Geometry

        #region private functions

        private static Matrix Diag(float m11, float m22, float m33, float m44)
        {
            var matrix = new Matrix();
            matrix.M11 = m11;
            matrix.M22 = m22;
            matrix.M33 = m33;
            matrix.M44 = m44;
            return matrix;
        }

        private static bool IsPointInternalEllipsoid(float a, float b, float c, Vector3 q)
        {
            // A relative slack of 1e-6 lets points on the surface count as inside despite float
            // rounding.
            return sq(q.X / a) + sq(q.Y / b) + sq(q.Z / c) <= (1 + 0.000001);
        }

        #endregion private functions

        #region Ex PnaclisTypes.FramePolygon.cs

        public static Vector3 CartesianoToPolare(Vector3 FirstPosition, Vector3 SecondPosition)
        {
            Vector3 PolarPosition = new Vector3();
            Vector3 SegmentoGeometrico = SecondPosition - FirstPosition;
            Vector3 SegmentoGeometrico_xy = new Vector3(SegmentoGeometrico.X, SegmentoGeometrico.Y, 0);

            PolarPosition.X = SegmentoGeometrico.Length();
            // X = 0 gives ±infinity and Atan returns ±PI/2 here, not NaN; NaN occurs only when X
            // and Y are both zero.
            double teta = Math.Atan(SegmentoGeometrico.Y / SegmentoGeometrico.X);
            if (double.IsNaN(teta))
                teta = 0.0;
            // Shifts the angle into [0, 360) degrees, including points on the negative X and
            // negative Y axes.
            if ((SegmentoGeometrico.X < 0) && (SegmentoGeometrico.Y >= 0))
                teta = Math.PI + teta;
            else if ((SegmentoGeometrico.X < 0) && (SegmentoGeometrico.Y < 0))
                teta = Math.PI + teta;
            else if ((SegmentoGeometrico.X >= 0) && (SegmentoGeometrico.Y < 0))
                teta = 2 * Math.PI + teta;
            // Y is the azimuth and Z the elevation, in degrees; X is the distance.
            PolarPosition.Y = (float)teta / (float)Math.PI * 180;

            double psi = Math.Atan(SegmentoGeometrico.Z / SegmentoGeometrico_xy.Length());

            if (double.IsNaN(psi))
                psi = 0.0;
            PolarPosition.Z = (float)psi / (float)Math.PI * 180;

            return PolarPosition;
        }

        public static Vector3 PolareToCartesiano(Vector3 RadialPosition)
        {
            Vector3 PolarPosition = new Vector3();

            // Inverse of CartesianoToPolare: X = radius, Y = azimuth, Z = elevation, all angles in
            // degrees.
            PolarPosition.X = RadialPosition.X * Cosd(RadialPosition.Z, 6) * Cosd(RadialPosition.Y, 6);
            PolarPosition.Y = RadialPosition.X * Cosd(RadialPosition.Z, 6) * Sind(RadialPosition.Y, 6);
            PolarPosition.Z = RadialPosition.X * Sind(RadialPosition.Z, 6);

            return PolarPosition;
        }

        /// <returns>A coeficient</returns>
        /// <returns>B coeficient</returns>
        /// <returns>C coeficient</returns>
        public static Vector3 GetParabolaEquation(float y1_, float y2_, float y3_, float x1_, float x2_, float x3_)
        {
            float a, b, c;

            // Solves y = a x^2 + b x + c through three points. It divides only by the pairwise
            // differences of the abscissas, so any three distinct abscissas work.
            b = (x3_ * x3_ * (y1_ - y2_) + x2_ * x2_ * (y3_ - y1_) + x1_ * x1_ * (y2_ - y3_)) / ((x1_ - x2_) * (x1_ - x3_) * (x2_ - x3_));
            a = (x3_ * (y2_ - y1_) + x2_ * (y1_ - y3_) + x1_ * (y3_ - y2_)) / ((x1_ - x2_) * (x1_ - x3_) * (x2_ - x3_));
            c = y1_ - (a * (float)Math.Pow(x1_, 2d)) - (b * x1_);

            return new Vector3(a, b, c);
        }

        public static Vector3 FramePolygonLocalToGlobal(Vector3 P1, Vector3 P2, Vector3 VertexPolygon, float LocalAxesAngle)
        {
            return MatrixPerVector3(GetLineRotationMatrixLocalToGlobal(P1, P2, LocalAxesAngle), VertexPolygon);
        }

        #endregion Ex PnaclisTypes.FramePolygon.cs
    }
}
