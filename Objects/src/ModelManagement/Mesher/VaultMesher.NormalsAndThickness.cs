/*
 * Computes points along an elliptical arch profile, surface normals of elliptic-cylinder vault
 * sections, and shell thickness from how steep a normal is, as part of the static VaultMesher
 * class. Arch points are produced in a local frame built from the springing point, the crown
 * height and the axis direction, and that frame is handed back to the caller. The normals come
 * from the gradient of the ellipse equation, taken in a local frame and rotated back to global
 * coordinates. Thickness is then derived from a normal's elevation angle, either held constant or
 * interpolated linearly from the base value to the key value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventLoggerAndDebug;
using static EventLoggerAndDebug.Logger;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using XNALibrary;
using Microsoft.Xna.Framework.Graphics;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using System.Threading;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {

        static SortedList<float, Vector3> GetPointsInArchSpecchioVault(
            CancellationToken ct,
            Vector3 P1, Vector3 P2,
            Vector3 Cprimo, Vector3 w, Vector3 uf, float fc,
            List<float> Zlevels,
            bool IsArchLeft, bool LastPointIsC,
            out Objects.ReferenceSystem rs)
        {
            // TakeWhile stops at the first level above fc, so Zlevels is expected in ascending
            // order. Any lower level that comes after a higher one is dropped as well.
            Zlevels = Zlevels.TakeWhile(z => z <= fc).ToList();
            var Points = new SortedList<float, Vector3>();

            float maj;
            Vector3 normH, normV, normW;
            Vector3 origin;
            // The horizontal semi-axis runs from Cprimo to P1 for a left arch and to P2 otherwise;
            // fc is the vertical semi-axis.
            if (IsArchLeft)
            {
                maj = (P1 - Cprimo).Length();
                normH = Vector3.Normalize(P1 - Cprimo);
                origin = Cprimo;
            }
            else
            {
                maj = (P2 - Cprimo).Length();
                normH = Vector3.Normalize(P2 - Cprimo);
                origin = Cprimo;
            }
            normW = uf;
            // normV completes the frame perpendicular to uf and normH. rs is returned through out
            // so callers can express points in the arch's local coordinates.
            normV = Vector3.Cross(normW, normH);
            rs = new Objects.ReferenceSystem();
            rs.Set(normH, normV, normW, origin);
            Operations.GetPointsInEllipseFromZlevels(maj, fc, Zlevels, origin, normH, normV, normW, out var temppoints);

            Points = new SortedList<float, Vector3>();
            for (int i = 0; i < temppoints.Values.Count; i++)
            {
                var p = temppoints.Values[i];
                p = p + w;
                // Keying by height keeps the points ordered from bottom to top. SortedList.Add
                // throws if two points share the same Z.
                Points.Add(p.Z, p);
            }
            var C5 = origin + fc * uf;
            var localc = rs.GetVector3InLocalReferenceSystem(C5);
            // C5's height is replaced by the ellipse height at its local horizontal coordinate.
            // For example, with maj = 2, fc = 1 and local X = 1, Z = sqrt(1 - 0.25) ≈ 0.866; a
            // local X of 0 gives Z = fc.
            C5.Z = fc * Operations.sqrt(1 - Operations.sq(localc.X / maj));
            // A top point lying within 0.1 of C5 is removed, so the end point is not followed by a
            // nearly coincident one.
            if ((Points.Last().Value - C5).Length() < 0.1)
                Points.Remove(Points.Last().Key);
            // The ContainsKey check keeps Add from throwing when C5 has exactly the height of an
            // existing point.
            if (LastPointIsC && !Points.ContainsKey(C5.Z))
                Points.Add(C5.Z, C5);
            return Points;
        }

        /// <summary>
        /// These single-precision wrappers over Math keep the formulas in float; sign returns -1, 0
        /// or 1.
        /// </summary>
        static float sqrt(float x)
        {
            return (float)Math.Sqrt(x);
        }
        static float sq(float x)
        {
            return (float)x * x;
        }

        static float tan(float x)
        {
            return (float)Math.Tan(x);
        }
        static float atan(float x)
        {
            return (float)Math.Atan(x);
        }

        static float sin(float x)
        {
            return (float)Math.Sin(x);
        }
        static float cos(float x)
        {
            return (float)Math.Cos(x);
        }
        static float sign(float x)
        {
            return Math.Sign(x);
        }

        static Vector3 GetNormalCrossCilindrica(float r1, float s1, Vector3 point, Ray rC, Vector4 gamma, Objects.ReferenceSystem rsC)
        {
            Vector3 startpoint = default;
            // The ray's hit on plane gamma overwrites rsC.Origin, so the local frame is centred on
            // the section that contains the point.
            Operations.FindIntersectionRayAndPlane(gamma, rC, out startpoint);
            rsC.Origin = startpoint;
            point = rsC.GetVector3InLocalReferenceSystem(point);

            // This is the gradient of x²/r1² + z²/s1² in the local XZ plane. For r1 = 2, s1 = 1
            // and point (1, 0, 0.866) it gives (0.5, 0, 1.732), which normalises to about (0.28,
            // 0, 0.96).
            var normal = new Vector3(2 * point.X / (r1 * r1), 0, 2 * point.Z / (s1 * s1));
            normal.Normalize();


            normal = rsC.GetVector3RotatedToGlobalReferenceSystem(normal);
            return normal;
        }

        static Vector3 GetNormalCloisterCilindrica(float r1, float s1, Vector3 point, Ray rC, Vector4 gamma, Objects.ReferenceSystem rsC)
        {
            Vector3 startpoint = default;
            Operations.FindIntersectionRayAndPlane(gamma, rC, out startpoint);
            rsC.Origin = startpoint;
            point = rsC.GetVector3InLocalReferenceSystem(point);

            // The same gradient is taken in the local YZ plane, so the ellipse lies across the
            // other horizontal axis.
            var normal = new Vector3(0, 2 * point.Y / (r1 * r1), 2 * point.Z / (s1 * s1));
            normal.Normalize();


            normal = rsC.GetVector3RotatedToGlobalReferenceSystem(normal);
            return normal;
        }

        static Vector3 GetNormalCrossCilindrica(
                    float r1,
                    float s1,
                    Vector3 point,
                    Objects.ReferenceSystem rs)
        {
            // No ray intersection is done here, so rs's origin must already sit at the ellipse
            // centre for the gradient to be correct.
            point = rs.GetVector3InLocalReferenceSystem(point);

            var normal = new Vector3(2 * point.X / (r1 * r1), 0, 2 * point.Z / (s1 * s1));
            normal.Normalize();
            normal = rs.GetVector3RotatedToGlobalReferenceSystem(normal);
            return normal;
        }
        /// <summary>
        /// This function compute the thickness as a function of the normals on the position where there is the thickness and the base normal
        /// </summary>
        static float GetThickness(
            float ThicknessBase,
            float ThicknessKey,
            Vector3 Normal0,
            Vector3 Normal,
            ThicknessLawEnum ThicknessLaw)
        {

            // The comparison is exact. A normal that differs from UnitZ only by rounding goes
            // through the angle path instead, where Linear yields nearly the key thickness.
            if (Normal.Equals(Vector3.UnitZ))
            {
                if (ThicknessLaw == ThicknessLawEnum.Constant)
                    return ThicknessBase;
                else
                    return ThicknessKey;
            }

            Vector3 NormalV = Normal;
            NormalV.Z = 0;
            // Square root of the dot of the unit normal with its horizontal projection equals cos
            // of the angle to the horizontal, clamped to [-1, 1] so Acos cannot return NaN from rounding.
            float prod = (float)Math.Sqrt(Vector3.Dot(Normal, NormalV));
            if (prod > 1)
                prod = 1;
            if (prod < -1)
                prod = -1;
            var Alfa = (float)Math.Acos(prod);

            NormalV = Normal0;
            NormalV.Z = 0;
            // Alfa0 is the reference elevation at which the Linear law gives the base thickness.
            var prod0 = (float)Math.Sqrt(Vector3.Dot(Normal0, NormalV));
            if (prod0 > 1)
                prod0 = 1;
            if (prod0 < -1)
                prod0 = -1;
            var Alfa0 = (float)Math.Acos(prod0);

            return GetThickness(ThicknessBase, ThicknessKey, Alfa, Alfa0, ThicknessLaw);

        }
        /// <summary>
        /// From base thickness, key thickness and the angle compute the thickness
        /// </summary>
        static float GetThickness(
            float ThicknessBase,
            float ThicknessKey,
            float Alfa,
            float Alfa0,
            ThicknessLawEnum ThicknessLaw)
        {
            float thick = 0;
            switch (ThicknessLaw)
            {
                case ThicknessLawEnum.Constant:
                    thick = ThicknessBase;
                    break;
                case ThicknessLawEnum.Linear:
                    float a = ThicknessBase, b = ThicknessKey, c = Alfa0, d = (float)Math.PI / 2, e = ThicknessBase;
                    // Thickness is interpolated linearly: base at Alfa0 and key at π/2. With base
                    // 0.4, key 0.2, Alfa0 = 0 and Alfa = π/4, thick = -0.2 / (π/2) · π/4 + 0.4 =
                    // 0.3. When Alfa0 equals π/2 the denominator is zero.
                    thick = (b - a) / (d - c) * (Alfa - Alfa0) + e;
                    break;
                // Any law other than Constant or Linear leaves the thickness at 0.
                default:
                    break;
            }
            // A NaN result is logged but is still returned to the caller.
            if (float.IsNaN(thick))
                Log("Error in VaultMesher>GetThickness: thick isNaN", DebugLevel.Error);
            return thick;
        }
        /// <summary>
        /// This matches the angle overload with Alfa0 fixed at 0, so a horizontal normal gets the
        /// base thickness and an upward one gets the key thickness. For normal (0.6, 0, 0.8), Alfa
        /// = acos(0.6) ≈ 0.927; with base 0.5 and key 0.3, thick ≈ 0.5 - 0.2 · 0.59 ≈ 0.382.
        /// </summary>
        static float GetThicknessVault(
            float ThicknessBase,
            float ThicknessKey,
            Vector3 Normal,
            ThicknessLawEnum ThicknessLaw)
        {
            float thick = 0;
            if (Normal.Equals(Vector3.UnitZ))
            {
                if (ThicknessLaw == ThicknessLawEnum.Constant)
                    return ThicknessBase;
                else
                    return ThicknessKey;
            }

            Vector3 NormalV = Normal;
            NormalV.Z = 0;
            float prod = (float)Math.Sqrt(Vector3.Dot(Normal, NormalV));
            if (prod > 1)
                prod = 1;
            if (prod < -1)
                prod = -1;
            var Alfa = (float)Math.Acos(prod);

            float Alfa0 = 0;
            switch (ThicknessLaw)
            {
                case ThicknessLawEnum.Constant:
                    thick = ThicknessBase;
                    break;
                case ThicknessLawEnum.Linear:
                    float a = ThicknessBase, b = ThicknessKey, c = Alfa0, d = (float)Math.PI / 2, e = ThicknessBase;
                    thick = (b - a) / (d - c) * (Alfa - Alfa0) + e;
                    break;
                default:
                    break;
            }
            if (float.IsNaN(thick))
                Log("Error in VaultMesher>GetThickness: thick isNaN", DebugLevel.Error);
            return thick;
        }


    }
}
