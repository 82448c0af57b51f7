/*
 * Converts points of a four-sided element into intrinsic coordinates u and v, which run from −1 to
 * 1 across the element, and supplies the geometric tests this relies on. AlignNodes classifies a
 * point against a segment and feeds IntersectSegments and the scalar GetIntrinsecCoordinates. That
 * overload snaps a point lying on a side to ±1 and otherwise bisects with FindU and FindV through
 * the polygon test puntoInternoAPoligono. The Vector3 overloads first flatten vertices and points
 * with ConvertVector3ToVector2, while GetIntrinsecCoordinates_new solves the bilinear element map
 * iteratively in 3D. The corner pickers and AlignV2ToV1 reorder vertex sets, and the methods keep
 * no state of their own beyond reading ToleranceNode as a default tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using EventLoggerAndDebug;

namespace UtilityLibrary.Matematics
{
    public static partial class Operations
    {
        #region Public Methods
        /// <summary>
        /// Verifies if 3 points are aligned, or if 2 element segments have a common point. 
        /// </summary>
        /// <returns>0 if not aligned; 1 if the first node lays between the second and third node; -1 if it is aligned but outside them;
        /// 2 if the first node coincides with the second node; 3 if the first node coincides with the third node.</returns>
        static public int AlignNodes(Vector3 n, Vector3 n1, Vector3 n2, float toll = -1f)
        {
            // The checks run in a fixed order: coincidence with n1 wins over coincidence with n2,
            // and only then is the perpendicular test done. Coincidence is a per-axis box test,
            // with each coordinate differing by less than toll, not a Euclidean distance.
            float n_x = n.X;
            float n_y = n.Y;
            float n_z = n.Z;
            // -1 is a sentinel meaning "use ToleranceNode", so an explicit tolerance of exactly -1
            // cannot be requested.
            if (toll == -1f) toll = ToleranceNode;
            if (((n_x - n1.X) < toll && (n1.X - n_x) < toll) &&
                ((n_y - n1.Y) < toll && (n1.Y - n_y) < toll) && ((n_z - n1.Z) < toll && (n1.Z - n_z) < toll)) return 2;
            else if (((n_x - n2.X) < toll && (n2.X - n_x) < toll) &&
                ((n_y - n2.Y) < toll && (n2.Y - n_y) < toll) && ((n_z - n2.Z) < toll && (n2.Z - n_z) < toll)) return 3;
            else
            {
                // v is the segment direction n1→n2 and pn is the offset n1→n; below, area holds
                // the length of v and m the length of pn, not an area.
                double vx = n2.X - n1.X; double vy = n2.Y - n1.Y; double vz = n2.Z - n1.Z;
                double pnx = n_x - n1.X; double pny = n_y - n1.Y; double pnz = n_z - n1.Z;

                double area = Math.Sqrt(vx * vx + vy * vy + vz * vz);
                double m = Math.Sqrt(pnx * pnx + pny * pny + pnz * pnz);
                // c is the cosine of the angle between the segment and the point's offset from n1;
                // a positive c means n lies on the n2 side of n1.
                double c = (vx * pnx + vy * pny + vz * pnz) / (area * m);

                // Rounding can push c just past ±1, which would make 1 − c² negative and Math.Sqrt
                // return NaN, so c is clamped first.
                if (c > 1d) c = 1d;//Cosine cut-off
                if (c < -1d) c = -1d;
                // sin(angle)·m is the perpendicular distance from n to the infinite line through
                // n1 and n2. Example with n1=(0,0,0), n2=(2,0,0): n=(1,0,0) gives c=1, dist=0, m=1
                // ≤ 2, so 1; n=(3,0,0) gives m=3 > 2, so -1; n=(-1,0,0) gives c=-1, so -1;
                // n=(1,1,0) gives dist=1, so 0 for any toll of 1 or less.
                double dist = Math.Sqrt(1 - c * c) * m;
                if (dist < toll && dist > -toll)
                {
                    // Between means pointing toward n2 and not reaching past it; a point just
                    // beyond n2 but within toll of it was already returned as 3.
                    if (c > 0d && m <= area) return 1;
                    else return -1;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Verifies if 3 points are aligned, or if 2 element segments have a common point. 
        /// </summary>
        /// <returns>0 if not aligned; 1 if the first node lays between the second and third node; -1 if it is aligned but outside them;
        /// 2 if the first node coincides with the second node; 3 if the first node coincides with the third node.</returns>
        static public int AlignNodes(Vector2 n, Vector2 n1, Vector2 n2, float toll = -1f)
        {
            // Same classification as the Vector3 overload restricted to X and Y, with the same
            // codes, sentinel tolerance and order of checks.
            float n_x = n.X;
            float n_y = n.Y;
            if (toll == -1f) toll = ToleranceNode;
            if (((n_x - n1.X) < toll && (n1.X - n_x) < toll) &&
                ((n_y - n1.Y) < toll && (n1.Y - n_y) < toll)) return 2;
            else if (((n_x - n2.X) < toll && (n2.X - n_x) < toll) &&
                ((n_y - n2.Y) < toll && (n2.Y - n_y) < toll)) return 3;
            else
            {
                double vx = n2.X - n1.X; double vy = n2.Y - n1.Y;
                double pnx = n_x - n1.X; double pny = n_y - n1.Y;

                double area = Math.Sqrt(vx * vx + vy * vy);
                double m = Math.Sqrt(pnx * pnx + pny * pny);
                double c = (vx * pnx + vy * pny) / (area * m);

                if (c > 1d) c = 1d;//Cosine cut-off
                if (c < -1d) c = -1d;
                // Example: n1=(0,0), n2=(4,0), n=(2,1) gives m≈2.236 and c≈0.894, so dist =
                // √(1−0.8)·2.236 = 1, the height of n above the line.
                double dist = Math.Sqrt(1 - c * c) * m;
                if (dist < toll && dist > -toll)
                {
                    if (c > 0d && m <= area) return 1;
                    else return -1;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Verifies if 2 segments intersect.
        /// </summary>
        /// <returns>True if intersection is found</returns>
        static public bool IntersectSegments(
            Vector3 n1, int n1Key, Vector3 n2, int n2Key,
            Vector3 n3, int n3Key, Vector3 n4, int n4Key,
            ref Vector3 n, ref int nKey, ref Vector3 m, ref int mKey)
        {
            // Detects a collinear overlap of segment n1–n2 with segment n3–n4 and reports its two
            // ends in n and m with their keys. Endpoints strictly inside the other segment (code
            // 1) are gathered in the fixed order n3, n4, n1, n2: the first goes to n, and the
            // second goes to m and stops the search. Segments that meet at a single point return
            // false, and n may already have been overwritten when false is returned.
            bool end = false;
            bool first = false;
            if (!end)
            {
                // Example on the x axis: n1=0, n2=2, n3=1, n4=3 puts n3 into n, then n2 lies
                // inside n3–n4 and goes to m, so the overlap 1 to 2 is returned.
                if (Operations.AlignNodes(n3, n1, n2) == 1)
                {
                    if (!first) { n = n3; nKey = n3Key; first = true; }
                    else { m = n3; mKey = n3Key; end = true; }
                }
            }
            if (!end)
            {
                if (Operations.AlignNodes(n4, n1, n2) == 1)
                {
                    if (!first) { n = n4; nKey = n4Key; first = true; }
                    else { m = n4; mKey = n4Key; end = true; }
                }
            }
            if (!end)
            {
                if (Operations.AlignNodes(n1, n3, n4) == 1)
                {
                    if (!first) { n = n1; nKey = n1Key; first = true; }
                    else { m = n1; mKey = n1Key; end = true; }
                }
            }
            if (!end)
            {
                if (Operations.AlignNodes(n2, n3, n4) == 1)
                {
                    if (!first) { n = n2; nKey = n2Key; first = true; }
                    else { m = n2; mKey = n2Key; end = true; }
                }
            }
            // No endpoint lies strictly inside the other segment, and code 1 is already ruled out
            // here. An overlap therefore exists only when n1 and n2 each coincide with n3 or n4
            // (codes 2 or 3), and then the whole of n1–n2 is returned.
            if (!first)
            {
                if (Operations.AlignNodes(n1, n3, n4) <= 0) return false;
                if (Operations.AlignNodes(n2, n3, n4) <= 0) return false;
                n = n1; nKey = n1Key; m = n2; mKey = n2Key;
                return true;
            }
            else if (!end)
            {
                // One interior endpoint was found, so the overlap's other end must be an endpoint
                // of n1–n2 that coincides with an end of n3–n4. Example: n1=0, n2=2, n3=0, n4=1
                // gives n=n4, then n1 coincides with n3 (code 2), so m=n1 and the overlap is 0 to
                // 1.
                if (Operations.AlignNodes(n1, n3, n4) > 1) { m = n1; mKey = n1Key; return true; }
                if (Operations.AlignNodes(n2, n3, n4) > 1) { m = n2; mKey = n2Key; return true; }
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Verifies if a new distance is smaller than an already found value and in case updates it
        /// </summary>
        static public void CheckDistance(ref float? Distance, float? DistanceCurrent)
        {
            // Keeps the smallest non-null distance seen so far. A null DistanceCurrent leaves
            // Distance untouched, and a null Distance takes any current value. Otherwise the
            // smaller value wins: Distance 5 with current 3 becomes 3, while current 7 leaves 5.
            if (DistanceCurrent != null)
            {
                if (Distance == null) Distance = DistanceCurrent;
                else
                {
                    if (Distance > DistanceCurrent) Distance = DistanceCurrent;
                }
            }
        }

        /// <summary>
        /// returns the lower left vertex among the 4 input vertices
        /// </summary>
        static public Vector2 GetLowerLeft(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
        {
            // Finds the two vertices with the smallest Y and returns whichever of them has the
            // smaller X. x, z and u hold the lowest vertex's Y, X and index; y, k and w hold the
            // same for the runner-up.
            int res = 0;
            float i = v1.X;
            float j = v1.Y;
            int u = 1;
            float x = j;
            float z = i;
            int w = 2; 
            float y = v2.Y;
            float k = v2.X;
            float m = v3.X;
            float n = v3.Y;
            float o = v4.X;
            float p = v4.Y;
            // The scan is seeded with v1 as lowest and v2 as runner-up; only a strictly lower v2
            // swaps them, so on equal Y the earlier vertex stays lowest.
            if (y < x) { y = x; k = z; w = u; x = v2.Y; z = v2.X; u = 2; }
            // Each later vertex either becomes the new lowest, pushing the old lowest down to
            // runner-up, or replaces only the runner-up, or is dropped.
            if (n < x) { y = x; k = z; w = u; x = n; z = m; u = 3; }
            else if (n < y) { y = n; k = m; w = 3; }
            if (p < x) { y = x; k = z; w = u; x = p; z = o; u = 4; }
            else if (p < y) { y = p; k = o; w = 4; }
            
            // On equal X the runner-up is chosen. Example: v1=(0,0), v2=(1,0), v3=(1,1), v4=(0,1)
            // keeps v1 and v2 as the two lowest and returns v1, since 0 < 1.
            if (z < k) res = u;
            else res = w;

            switch (res)
            {
                case 1: return v1;
                case 2: return v2;
                case 3: return v3;
                case 4: return v4;
                default: return new Vector2();
            }
        }


        /// <summary>
        /// returns the lower right vertex among the 4 input vertices
        /// </summary>
        static public Vector2 GetLowerRight(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
        {
            // Same two-lowest-Y scan as GetLowerLeft; only the final X comparison differs.
            int res = 0;
            float i = v1.X;
            float j = v1.Y;
            int u = 1;
            float x = j;
            float z = i;
            int w = 2;
            float y = v2.Y;
            float k = v2.X;
            float m = v3.X;
            float n = v3.Y;
            float o = v4.X;
            float p = v4.Y;
            if (y < x) { y = x; k = z; w = u; x = v2.Y; z = v2.X; u = 2; }
            if (n < x) { y = x; k = z; w = u; x = n; z = m; u = 3; }
            else if (n < y) { y = n; k = m; w = 3; }
            if (p < x) { y = x; k = z; w = u; x = p; z = o; u = 4; }
            else if (p < y) { y = p; k = o; w = 4; }

            // The larger X wins, and equal X goes to the lowest vertex; for the square
            // (0,0),(1,0),(1,1),(0,1) this returns v2.
            if (z >= k) res = u;
            else res = w;

            switch (res)
            {
                case 1: return v1;
                case 2: return v2;
                case 3: return v3;
                case 4: return v4;
                default: return new Vector2();
            }
        }

        /// <summary>
        /// returns the Higher Left vertex among the 4 input vertices
        /// </summary>
        static public Vector2 GetHigherLeft(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
        {
            // Mirrors GetLowerLeft for the two largest Y, so x, z and u now hold the highest
            // vertex and y, k and w the runner-up.
            int res = 0;
            float i = v1.X;
            float j = v1.Y;
            int u = 1;
            float x = j;
            float z = i;
            int w = 2;
            float y = v2.Y;
            float k = v2.X;
            float m = v3.X;
            float n = v3.Y;
            float o = v4.X;
            float p = v4.Y;
            // The comparisons are >=, so on equal Y a later vertex displaces an earlier one, the
            // reverse of the tie rule in the lower-corner methods.
            if (y >= x) { y = x; k = z; w = u; x = v2.Y; z = v2.X; u = 2; }
            if (n >= x) { y = x; k = z; w = u; x = n; z = m; u = 3; }
            else if (n >= y) { y = n; k = m; w = 3; }
            if (p >= x) { y = x; k = z; w = u; x = p; z = o; u = 4; }
            else if (p >= y) { y = p; k = o; w = 4; }

            // The smaller X wins, and equal X goes to the runner-up. For the square
            // (0,0),(1,0),(1,1),(0,1) the scan ends with v4 highest and v3 runner-up, and v4 is
            // returned since 0 < 1.
            if (z < k) res = u;
            else res = w;

            switch (res)
            {
                case 1: return v1;
                case 2: return v2;
                case 3: return v3;
                case 4: return v4;
                default: return new Vector2();
            }
        }

        /// <summary>
        /// returns the Higher Right vertex among the 4 input vertices
        /// </summary>
        static public Vector2 GetHigherRight(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
        {
            // Same two-highest-Y scan as GetHigherLeft, with the same tie rule on Y.
            int res = 0;
            float i = v1.X;
            float j = v1.Y;
            int u = 1;
            float x = j;
            float z = i;
            int w = 2;
            float y = v2.Y;
            float k = v2.X;
            float m = v3.X;
            float n = v3.Y;
            float o = v4.X;
            float p = v4.Y;
            if (y >= x) { y = x; k = z; w = u; x = v2.Y; z = v2.X; u = 2; }
            if (n >= x) { y = x; k = z; w = u; x = n; z = m; u = 3; }
            else if (n >= y) { y = n; k = m; w = 3; }
            if (p >= x) { y = x; k = z; w = u; x = p; z = o; u = 4; }
            else if (p >= y) { y = p; k = o; w = 4; }

            // Larger or equal X selects the highest vertex; for that square z=0 and k=1, so the
            // runner-up v3 is returned.
            if (z >= k) res = u;
            else res = w;

            switch (res)
            {
                case 1: return v1;
                case 2: return v2;
                case 3: return v3;
                case 4: return v4;
                default: return new Vector2();
            }
        }

        /// <summary>
        /// Computes the intrinsec coordinates U/V of a point starting from its x/y coordinates and the x/y coordinates of its VInt
        /// </summary> 
        static public void GetIntrinsecCoordinates(out float u, out float v, float x, float y, float x1,
                    float y1, float x2, float y2, float x3, float y3, float x4, float y4, float tol)
        {
            // The sides tested imply the layout: u is -1 on side 1–4 and 1 on side 2–3, while v is
            // -1 on side 1–2 and 1 on side 4–3. A point that AlignNodes places on a side, ends
            // included, is snapped to that value, and only otherwise does bisection run. The side
            // tests use ToleranceNode; tol only sets the bisection's stopping width.
            Vector3 p0 = new Vector3();
            Vector3 p1 = new Vector3(); 
            Vector3 p2 = new Vector3();
            // Z is set to 0 so that the Vector3 AlignNodes works purely in the XY plane.
            p0.X = x; p0.Y = y; p0.Z = 0;
            p1.X = x1; p1.Y = y1; p1.Z = 0;
            p2.X = x4; p2.Y = y4; p2.Z = 0;
            if (Operations.AlignNodes(p0, p1, p2) > 0) u = -1;
            else
            {
                p1.X = x2; p1.Y = y2; p1.Z = 0;
                p2.X = x3; p2.Y = y3; p2.Z = 0;
                if (Operations.AlignNodes(p0, p1, p2) > 0) u = 1;
                else Operations.FindU(out u, x, y, x1, y1, x2, y2, x3, y3, x4, y4, tol);
            }

            // v is decided independently of u, so a point at a corner receives ±1 on both.
            p1.X = x1; p1.Y = y1; p1.Z = 0;
            p2.X = x2; p2.Y = y2; p2.Z = 0;
            if (Operations.AlignNodes(p0, p1, p2) > 0) v = -1;
            else
            {
                p1.X = x4; p1.Y = y4; p1.Z = 0;
                p2.X = x3; p2.Y = y3; p2.Z = 0;
                if (Operations.AlignNodes(p0, p1, p2) > 0) v = 1;
                else Operations.FindV(out v, x, y, x1, y1, x2, y2, x3, y3, x4, y4, tol);
            }
        }

        /// <summary>
        /// Takes the length of the cross product of n−n1 with the unit direction of n2−n1, which is
        /// the perpendicular distance from n to the infinite line, not to the segment. Example:
        /// n1=(0,0,0), n2=(2,0,0), n=(1,3,0) gives (1,3,0)×(1,0,0)=(0,0,-3), length 3.
        /// </summary>
        static public float DistFromPointToLine(Vector3 n, Vector3 n1, Vector3 n2)
        {
            Vector3 pointToLine = Vector3.Subtract(n, n1);
            return Vector3.Cross(pointToLine, Vector3.Normalize(n2 - n1)).Length();
        }
        /// <summary>
        /// Computes the intrinsec coordinate U of a point starting from its x/y coordinates and the x/y coordinates of its VInt
        /// </summary>
        /// <remarks>the algorithm bisects U by moving a point along Side 1 and a point along Side 3 and checking whether the point lays inside
        /// the resulting sub-polygon; the iterations stop when the search interval is smaller than tol or after 1000 iterations.</remarks>
        static public void FindU(out float u, float x, float y, float x1,
            float y1, float x2, float y2, float x3, float y3, float x4, float y4, float tol)
        {
            // Bisects u within [-1,1]. Each step builds the sub-polygon vertex 1, the point at u
            // on side 1–2, the point at u on side 4–3, vertex 4, which is the slice of the element
            // below u. If the point is inside that slice the true u is smaller and maxU drops to
            // u; otherwise minU rises to u.
            float minU = -1f;
            float maxU = 1f;
            // The initial side points are the midpoints of sides 4–3 and 1–2, matching the
            // starting u of 0.
            float mid_SideXL = (x3 + x4) / 2;
            float mid_SideYL = (y3 + y4) / 2;
            float mid_SideX = (x1 + x2) / 2;
            float mid_SideY = (y1 + y2) / 2;
            List<Vector2> Poly = new List<Vector2>();
            Vector2 p1 = new Vector2(x, y);
            Vector2 p = new Vector2();
            u = 0;//starting point of search
            
            bool found = false;//while loop termination bool

            p = new Vector2(x1, y1);
            Poly.Add(p);
            p = new Vector2(x2, y2);
            Poly.Add(p);
            p = new Vector2(x3, y3);
            Poly.Add(p);
            p = new Vector2(x4, y4);
            Poly.Add(p);

            // A point outside the whole element stops the search at once, leaving u at 0 rather
            // than a boundary value.
            if (Operations.puntoInternoAPoligono(Poly, p1) == false) found = true;
            
            int iterationCounter = 0;
            int iterationMax = 1000;
            while (found == false)
            {
                iterationCounter += 1;
                // Past the cap the error is logged and found is set, but this pass still runs the
                // width test below and may make one more bisection step before the loop exits.
                if(iterationCounter > iterationMax) 
                {
                    Logger.Log("Error in InterfaceOperations>FindU: Solution not found", DebugLevel.Errors_and_messages);
                    found = true;
                }
                // The bracket starts 2 wide and halves every step, so with tol 0.001 it takes 11
                // steps, since 2/2048 < 0.001 < 2/1024. A tol of zero or less leaves the iteration
                // cap as the only exit.
                if (maxU - minU < tol)
                {
                    found = true;
                }
                else
                {
                    Poly.Clear();
                    p = new Vector2(x1, y1);
                    Poly.Add(p);
                    p = new Vector2(mid_SideX, mid_SideY);
                    Poly.Add(p);
                    p = new Vector2(mid_SideXL, mid_SideYL);
                    Poly.Add(p);
                    p = new Vector2(x4, y4);
                    Poly.Add(p);
                    if (Operations.puntoInternoAPoligono(Poly, p1) == true)
                    {
                        maxU = u;
                        u = (minU + u) / 2;
                    }
                    else
                    {
                        minU = u;
                        u = (maxU + u) / 2;
                    }
                    // This is linear interpolation along each side: u=-1 gives vertices 1 and 4,
                    // and u=1 gives vertices 2 and 3. Example for the square
                    // (0,0),(2,0),(2,2),(0,2) and a point at x=1.5: the first slice reaches x=1
                    // and the point is outside, so minU=0 and u=0.5, and the next slice reaches x
                    // = 0·0.25 + 2·0.75 = 1.5.
                    mid_SideX = x1 * (1 - u) / 2 + x2 * (1 + u) / 2;
                    mid_SideY = y1 * (1 - u) / 2 + y2 * (1 + u) / 2;
                    mid_SideXL = x3 * (1 + u) / 2 + x4 * (1 - u) / 2;
                    mid_SideYL = y3 * (1 + u) / 2 + y4 * (1 - u) / 2;
                }
            }
        }

        /// <summary>
        /// Computes the intrinsec coordinate V of a point starting from its x/y coordinates and the x/y coordinates of its VInt
        /// </summary>
        /// <remarks>the algorithm bisects V by moving a point along Side 2 and a point along Side 4 and checking whether the point lays inside
        /// the resulting sub-polygon; the iterations stop when the search interval is smaller than tol or after 1000 iterations.</remarks>
        static public void FindV(out float v, float x, float y, float x1,
            float y1, float x2, float y2, float x3, float y3, float x4, float y4, float tol)
        {
            // Bisects v the same way as FindU, but slicing in the other direction. The sub-polygon
            // is vertex 1, vertex 2, the point at v on side 2–3 and the point at v on side 1–4, so
            // being inside means the true v lies below the current one.
            float minV = -1;
            float maxV = 1;
            float mid_SideY = (y3 + y2) / 2;
            float mid_SideX = (x3 + x2) / 2;
            float mid_SideYL = (y1 + y4) / 2;
            float mid_SideXL = (x1 + x4) / 2;
            List<Vector2> Poly = new List<Vector2>();
            Vector2 p1 = new Vector2(x, y);
            Vector2 p = new Vector2();
            v = 0;//starting point of search
            int iterationCounter;
            int iterationMax;
            bool found = false;//while loop termination bool
                        
            p = new Vector2(x1, y1);
            Poly.Add(p);
            p = new Vector2(x2, y2);
            Poly.Add(p);
            p = new Vector2(x3, y3);
            Poly.Add(p);
            p = new Vector2(x4, y4);
            Poly.Add(p);
            
            // As in FindU, a point outside the element returns v=0 without iterating.
            if (Operations.puntoInternoAPoligono(Poly, p1) == false) found = true;

            iterationCounter = 0;
            iterationMax = 1000;
            while (found == false)
            {
                iterationCounter += 1;
                if (iterationCounter > iterationMax)
                {
                    Logger.Log("Error in InterfaceOperations>FindV: Solution not found", DebugLevel.Errors_and_messages);
                    found = true;
                }
                // The same stopping rule applies: bracket width below tol or the 1000-pass cap,
                // whichever comes first.
                if (maxV - minV < tol)
                {
                    found = true;
                }
                else
                {
                    Poly.Clear();
                    p = new Vector2(x1, y1);
                    Poly.Add(p);
                    p = new Vector2(x2, y2);
                    Poly.Add(p);
                    p = new Vector2(mid_SideX, mid_SideY);
                    Poly.Add(p);
                    p = new Vector2(mid_SideXL, mid_SideYL);
                    Poly.Add(p);
                    if (Operations.puntoInternoAPoligono(Poly, p1) == true)
                    {
                        maxV = v;
                        v = (minV + v) / 2;
                    }
                    else
                    {
                        minV = v;
                        v = (maxV + v) / 2;
                    }
                    // v=-1 yields vertices 1 and 2, and v=1 yields vertices 4 and 3, so the slice
                    // edge sweeps from side 1–2 to side 4–3.
                    mid_SideXL = x1 * (1 - v) / 2 + x4 * (1 + v) / 2;
                    mid_SideYL = y1 * (1 - v) / 2 + y4 * (1 + v) / 2;
                    mid_SideX = x2 * (1 - v) / 2 + x3 * (1 + v) / 2;
                    mid_SideY = y2 * (1 - v) / 2 + y3 * (1 + v) / 2;
                }
            }
        }

        /// <summary>
        /// Flattens the element and the point into 2D with ConvertVector3ToVector2, using vertices
        /// 0, 1 and the last vertex of VInt as reference, then calls the scalar overload. Any
        /// vertex count other than 3 or 4 returns u = v = 0.
        /// </summary>
        static public void GetIntrinsecCoordinates(out float u, out float v, Vector3[] VInt, Vector3 point, float tol = 0.001f)
        {
            Vector2 p = new Vector2();
            Vector2[] p1 = new Vector2[VInt.Length];
            u = v = 0;

            if (VInt.Length == 4)
            {
                for (int i = 0; i < VInt.Length; i++) ConvertVector3ToVector2(VInt[0], VInt[1], VInt[3], VInt[i], out p1[i]);
                ConvertVector3ToVector2(VInt[0], VInt[1], VInt[3], point, out p);
                GetIntrinsecCoordinates(out u, out v, p.X, p.Y, p1[0].X, p1[0].Y, p1[1].X, p1[1].Y, p1[2].X, p1[2].Y, p1[3].X, p1[3].Y, tol);
            }
            else if (VInt.Length == 3)
            {
                for (int i = 0; i < VInt.Length; i++) ConvertVector3ToVector2(VInt[0], VInt[1], VInt[2], VInt[i], out p1[i]);
                ConvertVector3ToVector2(VInt[0], VInt[1], VInt[2], point, out p);
                // A triangle is passed with its third vertex as both vertex 3 and vertex 4, so the
                // scalar overload's side 4–3 collapses to that point.
                GetIntrinsecCoordinates(out u, out v, p.X, p.Y, p1[0].X, p1[0].Y, p1[1].X, p1[1].Y, p1[2].X, p1[2].Y, p1[2].X, p1[2].Y, tol);
            }
            p1 = null;
        }

        /// <summary>
        /// Inverts the quadrilateral's bilinear map separately for each point, starting each search
        /// from the centre (0,0). VInt needs at least four entries, and its corners map to (u,v) =
        /// (-1,-1), (1,-1), (1,1), (-1,1) in index order.
        /// </summary>
        static public void GetIntrinsecCoordinates_new(out float[] u, out float[] v, Vector3[] VInt, Vector3[] points, float toll = -1f)
        {
            // By default the convergence threshold is ToleranceNode scaled by 1e-8, applied to the
            // residual length in the units of VInt.
            if (toll == -1f) toll = ToleranceNode * 0.00000001f; // Tolleranza numerica tipica

            u = new float[points.Length];
            v = new float[points.Length];

            Vector3 P0 = VInt[0];
            Vector3 P1 = VInt[1];
            Vector3 P2 = VInt[2];
            Vector3 P3 = VInt[3];

            for (int i = 0; i < points.Length; i++)
            {
                Vector3 P = points[i];
                float ui = 0f, vi = 0f;
                int maxIterations = 100;
                for (int iter = 0; iter < maxIterations; iter++)
                {
                    // The element map works on parameters from 0 to 1; the 0.5 factors in dU and
                    // dV are the chain-rule factor of this remapping.
                    float u_map = (ui + 1f) * 0.5f; // [0,1]
                    float v_map = (vi + 1f) * 0.5f;
                    // Mapping
                    Vector3 Qest = (1 - u_map) * (1 - v_map) * P0 +
                                   u_map * (1 - v_map) * P1 +
                                   u_map * v_map * P2 +
                                   (1 - u_map) * v_map * P3;
                    Vector3 diff = P - Qest;
                    if (diff.LengthSquared() < toll * toll)
                        break; // Convergenza
                    // Derivate della mappatura
                    Vector3 dU = -0.5f * (1 - v_map) * P0 + 0.5f * (1 - v_map) * P1 + 0.5f * v_map * P2 - 0.5f * v_map * P3;
                    Vector3 dV = -0.5f * (1 - u_map) * P0 - 0.5f * u_map * P1 + 0.5f * u_map * P2 + 0.5f * (1 - u_map) * P3;
                    float denom = dU.LengthSquared() + dV.LengthSquared();
                    if (denom < 1e-20f)
                        break; // Evita divisione per zero
                    // Each step moves u and v by the residual's projection on the two tangent
                    // vectors, divided by their combined squared lengths. Example on the unit
                    // square with P=(1,0.5,0): at (0,0) the residual is (0.5,0,0), dU=(0.5,0,0),
                    // dV=(0,0.5,0) and denom=0.5, so u becomes 0.5. The next residual is 0.25 and
                    // u becomes 0.75, halving the gap each time, so a tiny tolerance may use all
                    // 100 iterations.
                    float deltaU = Vector3.Dot(diff, dU) / denom;
                    float deltaV = Vector3.Dot(diff, dV) / denom;
                    ui += deltaU;
                    vi += deltaV;
                    // Clamping keeps the estimate inside the element, so a point outside it can
                    // end with u or v pinned at ±1 instead of extrapolated.
                    ui = Math.Max(-1f, Math.Min(1f, ui));
                    vi = Math.Max(-1f, Math.Min(1f, vi));
                }
                u[i] = ui;
                v[i] = vi;
            }
        }

        /// <summary>
        /// Reorders V2 to best match V1 by index. It tries the four rotations of V2 and the four
        /// rotations of its reverse, keeping the one with the least sum of squared distances. On
        /// equal error the earlier ordering in the table wins, so an already matching V2 keeps its
        /// order. Example: V2 = {V1[3], V1[0], V1[1], V1[2]} is matched by {1,2,3,0} with error 0.
        /// </summary>
        static public void AlignV2ToV1(Vector3[] V1, ref Vector3[] V2)
        {
            if (V1.Length != 4 || V2.Length != 4)
                throw new ArgumentException("Entrambi gli array devono contenere esattamente 4 vertici.");

            Vector3[] bestV2 = null;
            float minError = float.MaxValue;
            Vector3[] sourceV2 = V2;

            // Le 8 permutazioni valide (cicliche + inverse cicliche)
            int[][] permutations = new int[][]
            {
                    new int[] {0, 1, 2, 3}, new int[] {1, 2, 3, 0}, new int[] {2, 3, 0, 1}, new int[] {3, 0, 1, 2}, // Antiorarie
                    new int[] {3, 2, 1, 0}, new int[] {2, 1, 0, 3}, new int[] {1, 0, 3, 2}, new int[] {0, 3, 2, 1}  // Orarie
            };

            foreach (var perm in permutations)
            {
                Vector3[] permutedV2 = perm.Select(idx => sourceV2[idx]).ToArray();

                // Calcolo errore di allineamento (somma delle distanze quadratiche)
                float totalError = 0f;
                for (int i = 0; i < 4; i++)
                    totalError += Vector3.DistanceSquared(V1[i], permutedV2[i]);

                // Se questa permutazione è migliore, la salviamo
                if (totalError < minError)
                {
                    minError = totalError;
                    bestV2 = permutedV2;
                }
            }
            // V2 is replaced by a new array rather than changed in place. If every error is NaN or
            // infinite, no ordering beats float.MaxValue and V2 is left as given.
            if (bestV2 != null) V2 = bestV2;
        }

        /// <summary>
        /// Uses only points[0..3], so points needs at least four entries and any further entries
        /// keep 0. Those four points bound a sub-quadrilateral. The lines through points 0–3 and
        /// through points 1–2 are cut against element side 0–1 to give u for each pair. The lines
        /// through points 0–1 and 2–3 are cut against side 0–3 to give v.
        /// </summary>
        static public void GetIntrinsecCoordinates(out float[] u, out float[] v, Vector3[] VInt, Vector3[] points, float toll = -1f)
        {
            u = new float[points.Length];
            v = new float[points.Length];
            Vector2[] p = new Vector2[4];
            Vector2[] p1 = new Vector2[4];
            if (toll == -1f) toll = ToleranceNode * 0.00000001f; 
            float nL;
            bool sqTrap = true;
            // sqTrap stays true only if all four sides, including the closing side 3–0, are longer
            // than toll; any collapsed side sends the work to the fallback branch.
            for (int i = 0; i < 4; i++) 
                if (i < 3) sqTrap &= ((VInt[i] - VInt[i + 1]).Length() > toll);
                else sqTrap &= ((VInt[i] - VInt[0]).Length() > toll);
            if (sqTrap)
            {
                Vector2 p2;
                for (int i = 0; i < 4; i++)
                {
                    Operations.ConvertVector3ToVector2(VInt[0], VInt[1], VInt[3], VInt[i], out p1[i]);
                    Operations.ConvertVector3ToVector2(VInt[0], VInt[1], VInt[3], points[i], out p[i]);
                }
                p2 = new Vector2();
                Operations.FindIntersectionBetweenSegments(p1[0], p1[1], p[0], p[3], out p2);
                nL = Vector2.Distance(p1[0], p2);
                // The cut point's distance from vertex 0 is mapped onto [-1,1]: a side 4 long cut
                // 1 from vertex 0 gives u = -1 + 2·1/4 = -0.5. Because nL is a distance, u never
                // falls below -1.
                u[0] = -1 + 2 * nL / Vector2.Distance(p1[0], p1[1]);
                u[3] = u[0];
                Operations.FindIntersectionBetweenSegments(p1[0], p1[1], p[1], p[2], out p2);
                nL = Vector2.Distance(p1[0], p2);
                u[1] = -1 + 2 * nL / Vector2.Distance(p1[0], p1[1]);
                u[2] = u[1];
                Operations.FindIntersectionBetweenSegments(p1[0], p1[3], p[0], p[1], out p2);
                nL = Vector2.Distance(p1[0], p2);
                v[0] = -1 + 2 * nL / Vector2.Distance(p1[0], p1[3]);
                v[1] = v[0];
                Operations.FindIntersectionBetweenSegments(p1[0], p1[3], p[2], p[3], out p2);
                nL = Vector2.Distance(p1[0], p2);
                v[2] = -1 + 2 * nL / Vector2.Distance(p1[0], p1[3]);
                v[3] = v[2];
            }
            else
            {
                Vector2 p2;
                float pL;
                // When vertex 3 has collapsed onto vertex 0, vertex 2 replaces it as the third
                // reference point for the 2D frame.
                if ((VInt[0] - VInt[3]).Length() < toll)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Operations.ConvertVector3ToVector2(VInt[0], VInt[1], VInt[2], VInt[i], out p1[i]);
                        Operations.ConvertVector3ToVector2(VInt[0], VInt[1], VInt[2], points[i], out p[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        Operations.ConvertVector3ToVector2(VInt[0], VInt[1], VInt[3], VInt[i], out p1[i]);
                        Operations.ConvertVector3ToVector2(VInt[0], VInt[1], VInt[3], points[i], out p[i]);
                    }
                }
                
                p2 = new Vector2();
                // When a cut is not found the error is logged, and the affected entries keep the 0
                // they got when the arrays were created.
                if (Operations.FindIntersectionBetweenSegments(p1[0], p1[1], p[0], p[3], out p2))
                {
                    nL = Vector2.Distance(p1[0], p2);
                    u[0] = -1 + 2 * nL / Vector2.Distance(p1[0], p1[1]);
                    u[3] = u[0];
                }
                else Logger.Log("Error 100 in GetIntrinsecCoordinates: unable to find intersection point, p1:{"+p1[0]+"}; p2:{"+p1[1]+"}; p3:{"+p[0]+"}; p4:{"+p[3]+"}", DebugLevel.Errors_and_messages);

                if (Operations.FindIntersectionBetweenSegments(p1[0], p1[1], p[1], p[2], out p2))
                {
                    nL = Vector2.Distance(p1[0], p2);
                    u[1] = -1 + 2 * nL / Vector2.Distance(p1[0], p1[1]);
                    u[2] = u[1];
                }
                else Logger.Log("Error 200 in GetIntrinsecCoordinates: unable to find intersection point, p1:{" + p1[0] + "}; p2:{" + p1[1] + "}; p3:{" + p[1] + "}; p4:{" + p[2] + "}", DebugLevel.Errors_and_messages);

                // v is measured along side 0–3 while that side still has length. Otherwise it is
                // measured along side 1–2 from vertex 1, and if that side has collapsed too, only
                // an error is logged and all v stay 0.
                pL = (p1[0] - p1[3]).Length();
                if (pL > toll)
                {
                    if (Operations.FindIntersectionBetweenSegments(p1[0], p1[3], p[0], p[1], out p2))
                    {
                        nL = Vector2.Distance(p1[0], p2);
                        v[0] = -1 + 2 * nL / pL;
                        v[1] = v[0];
                    }
                    else Logger.Log("Error 300 in GetIntrinsecCoordinates: unable to find intersection point, p1:{" + p1[0] + "}; p2:{" + p1[3] + "}; p3:{" + p[0] + "}; p4:{" + p[1] + "}", DebugLevel.Errors_and_messages);

                    if (Operations.FindIntersectionBetweenSegments(p1[0], p1[3], p[2], p[3], out p2))
                    {
                        nL = Vector2.Distance(p1[0], p2);
                        v[2] = -1 + 2 * nL / pL;
                        v[3] = v[2];
                    }
                    else Logger.Log("Error 400 in GetIntrinsecCoordinates: unable to find intersection point, p1:{" + p1[0] + "}; p2:{" + p1[3] + "}; p3:{" + p[2] + "}; p4:{" + p[3] + "}", DebugLevel.Errors_and_messages);
                }
                else
                {
                    pL = (p1[1] - p1[2]).Length();
                    if (pL > toll)
                    {
                        if (Operations.FindIntersectionBetweenSegments(p1[1], p1[2], p[0], p[1], out p2))
                        {
                            nL = Vector2.Distance(p1[1], p2);
                            v[0] = -1 + 2 * nL / pL;
                            v[1] = v[0];
                        }
                        else Logger.Log("Error 500 in GetIntrinsecCoordinates: unable to find intersection point, p1:{" + p1[1] + "}; p2:{" + p1[2] + "}; p3:{" + p[0] + "}; p4:{" + p[1] + "}", DebugLevel.Errors_and_messages);

                        if (Operations.FindIntersectionBetweenSegments(p1[1], p1[2], p[2], p[3], out p2))
                        {
                            nL = Vector2.Distance(p1[1], p2);
                            v[2] = -1 + 2 * nL / pL;
                            v[3] = v[2];
                        }
                        else Logger.Log("Error 600 in GetIntrinsecCoordinates: unable to find intersection point, p1:{" + p1[1] + "}; p2:{" + p1[2] + "}; p3:{" + p[2] + "}; p4:{" + p[3] + "}", DebugLevel.Errors_and_messages);
                    }
                    else Logger.Log("Error 700 in GetIntrinsecCoordinates(): error in SetSpring() procedure", DebugLevel.Errors_and_messages);
                }
            }
            p1 = null;
            p= null;
        }

        /// <summary>
        /// Computes the intrinsec coordinates U/V of a point starting from its x/y coordinates and the x/y coordinates of its VInt
        /// </summary>
        static public void GetIntrinsecCoordinates(out float u, out float v, float[] X, float[] Y, Vector2 point, float tol = 0.001f)
        {
            // Forwards the first four entries of X and Y to the scalar overload as the element's
            // vertices 1 to 4, so both arrays need at least four entries.
            Operations.GetIntrinsecCoordinates(out u, out v, point.X, point.Y, X[0], Y[0], X[1], Y[1],
                X[2], Y[2], X[3], Y[3], tol);
        }

        #endregion //Public Methods
    }
}
