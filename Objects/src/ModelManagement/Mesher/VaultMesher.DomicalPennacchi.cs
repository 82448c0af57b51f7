/*
 * Builds shell-element meshes for a domical vault with pendentives (pennacchi) on an elliptical
 * plan. GetDomicalZlevelList finds the plan semi-axes R1 and R2 from the corner points, then
 * produces horizontal cut heights, closer together where the surface is steep.
 * AddDomicalPennacchio handles one quadrant, chosen by teta0: it rotates the reference system and
 * shifts the angles, then meshes the vault strip between two pendentives and then the pendentive
 * itself. Both mesh builders read the Z levels, using the first entry as the base height. They
 * append elements to the shared tempSortedElements, and a key counter that starts from its Count
 * is passed by ref to every helper, so keys continue across calls.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelManagement.Mesher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using static UtilityLibrary.Matematics.Operations;
using Objects;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Returns the cut heights and, through R1 and R2, the plan semi-axes. Below the highest
        /// side midpoint, each band between successive midpoint heights is sampled on a quarter
        /// ellipse at equal horizontal steps. Above it, the crown is sampled with
        /// GetPointsInEllipseEquiSpaced. Exact float equality is used to skip heights already
        /// added.
        /// </summary>
        private static List<float> GetDomicalZlevelList(Vector3[] P, Vector3 uf, float Hpiedritti, float fc, float quadLengthMax,
      DomicalVault myVault,
      out float R1, out float R2)
        {
            List<float> Zlevels = new List<float>();
            float Larco, xi, xf, yi, yf, zfull, step, stephalf, xxi, xxf, teta, teta1;
            List<float> LZlevelMeshhalf;

            Vector3 Cprimo = new Vector3();
            // Branch taken when D1 or D2 is zero. R1 is the plan distance of P0 with Y rescaled by
            // L2/L1, and R2 keeps the ratio L1/L2. For example, with L1 = L2 and P0 = (3, 4), R1 =
            // R2 = 5.
            if (myVault.D1 * myVault.D2 == 0)// Se sono cupole circolari..
            {
                R1 = Operations.sqrt(Operations.sq(P[0].X) + Operations.sq(P[0].Y * myVault.L2 / myVault.L1));
                R2 = myVault.L1 / myVault.L2 * R1;
                // On failure the error is shown and logged, but execution goes on with whatever
                // Cprimo the call left.
                if (!FindIntersectionTwoLines(P[0], P[4], P[2], P[6], out Cprimo))
                {
                    string msg = $"Error 100 in VaultMesher>GetDomicalZlevelList: Unable to find Cprimo";
                    MessageBoxWindow.Show(msg, Software.NameHiStrA); Logger.Log(msg, DebugLevel.Error);
                }
            }
            else
            {
                // Solves x²/R1² + y²/R2² = 1 through both P0 and P1, which needs P0.Y² ≠ P1.Y² and
                // P0.X² ≠ P1.X². For example, P0 = (4, 0) and P1 = (0, 3) give R1 = 4 and R2 = 3.
                R1 = Operations.sqrt((Operations.sq(P[0].X) * Operations.sq(P[1].Y) - Operations.sq(P[1].X) * Operations.sq(P[0].Y)) / (Operations.sq(P[1].Y) - Operations.sq(P[0].Y)));
                R2 = Operations.sqrt((Operations.sq(P[0].X) * Operations.sq(P[1].Y) - Operations.sq(P[1].X) * Operations.sq(P[0].Y)) / (Operations.sq(P[0].X) - Operations.sq(P[1].X)));
                if (!FindIntersectionTwoLines(P[0], P[4], P[1], P[5], out Cprimo))
                {
                    string msg = $"Error 100 in VaultMesher>GetDomicalZlevelList: Unable to find Cprimo";
                    MessageBoxWindow.Show(msg, Software.NameHiStrA); Logger.Log(msg, DebugLevel.Error);
                }
            }
            GetPointOnDomicalSurface(R1, R2, fc, Cprimo);
            Vector3[] Pmesh1 = new Vector3[] { P[7], P[1], P[3], P[5] };
            Vector3[] Pmesh0 = new Vector3[] { P[0], P[2], P[4], P[6] };
            Vector3[] Pmesh = new Vector3[4];
            Vector3[] Pmesh0_ = new Vector3[4];
            SortedList<float, int> sL = new SortedList<float, int>();

            for (int i = 0; i < 4; i++)
            {
                // Midpoint of each side, pairing P7-P0, P1-P2, P3-P4 and P5-P6. It is then lifted
                // onto the surface to get that side's height.
                Pmesh0_[i] = (Pmesh1[i] + Pmesh0[i]) / 2.0f;
                Pmesh[i] = GetPointOnDomicalSurface(R1, R2, fc, Pmesh0_[i]);
                // Sides with equal height keep only the first index, so sL may end up with fewer
                // than four entries.
                if (!sL.ContainsKey(Pmesh[i].Z))
                    sL.Add(Pmesh[i].Z, i);
            }
            // sL is sorted by height, so k1 is the side whose midpoint is highest. d2 counts the
            // distinct heights, and it becomes the number of bands.
            int k1 = sL.Last().Value; int d1;
            d1 = 1; int d2 = sL.Count;
            // With Hpiedritti below every midpoint height, it sorts to key 0. Then band i runs
            // from Keys[i] to Keys[i+1], and Values[i+1] names the midpoint at the band's top.
            if (!sL.ContainsKey(Hpiedritti))
                sL.Add(Hpiedritti, -1);
            for (int i = 0; i < d2; i++)
            {
                // Larco is half that side's length, and zfull is the midpoint's rise above
                // Hpiedritti. These are the semi-axes of the quarter ellipse used to place levels
                // in this band.
                Larco = (Pmesh1[sL.Values[i + d1]] - Pmesh0_[sL.Values[i + d1]]).Length();
                zfull = Pmesh[sL.Values[i + d1]].Z - Hpiedritti;
                yi = sL.Keys[i] - Hpiedritti;
                yf = sL.Keys[i + d1] - Hpiedritti;
                if (yi <= zfull && yf <= zfull)
                {
                    xi = Larco * Operations.sqrt(1 - Operations.sq(yi / zfull));
                    xf = Larco * Operations.sqrt(1 - Operations.sq(yf / zfull));
                    // xi and xf are the horizontal positions on the quarter ellipse at the band's
                    // bottom and top heights. nd rounds |step|/quadLengthMax to the nearest
                    // integer, but never below 1. Example: Larco 4, zfull 3, band 0..3,
                    // quadLengthMax 1 gives step -4, nd 4 and heights 0, 1.98, 2.60, 2.90, 3.
                    step = xf - xi; int nd = Convert.ToInt32(Math.Max(1, Convert.ToInt32(Math.Abs(step) / quadLengthMax))); stephalf = step / nd;
                    // After the first band, ii starts at 1, because the bottom of this band was
                    // already added as the top of the previous one.
                    for (int ii = i > 0 ? 1 : 0; ii <= nd; ii++)
                    {
                        xxi = xi + ii * stephalf;
                        yi = zfull * Operations.sqrt(1f - Operations.sq(xxi / Larco)) + Hpiedritti;
                        if (!Zlevels.Contains(yi))
                            Zlevels.Add(yi);
                    }
                }
            }
            // Crown part: an ellipse with semi-axes R1 and fc, from the highest midpoint height
            // (xi, relative to Hpiedritti) up to the top at horizontal position 0.
            Larco = R1; zfull = fc; xi = Pmesh[k1].Z - Hpiedritti; yi = fc;
            xxi = Larco * Operations.sqrt(1 - Operations.sq(xi / zfull)); xxf = 0;
            teta = GetTetaAngleEllipseFromPoint(Larco, zfull, xxi, xi);
            teta1 = GetTetaAngleEllipseFromPoint(Larco, zfull, xxf, yi);
            LZlevelMeshhalf = GetPointsInEllipseEquiSpaced(new Vector3(R1, 0, 0) + Cprimo, Cprimo, uf, zfull, quadLengthMax, teta, teta1);
            for (int i = 0; i < LZlevelMeshhalf.Count; i++)
            {
                yi = LZlevelMeshhalf[i] + Hpiedritti;
                // Each returned value is shifted by Hpiedritti. Values already present, or not
                // above xi, are dropped.
                if (!Zlevels.Contains(yi) && yi > xi)
                    Zlevels.Add(yi);
            }
            return Zlevels;
        }
        /// <summary>
        /// Meshes one quadrant of the domical vault. Only teta0 values of exactly 0, 90, 180 or 270
        /// add elements; any other value returns tempSortedElements unchanged. Quadrant q passes
        /// edge q to the strip between pendentives, and edges (q, q+1 mod 4) to the pendentive, so
        /// edge 3 pairs with edge 0.
        /// </summary>
        public static SortedList<int, Element> AddDomicalPennacchio(CancellationToken ct,
          ref SortedList<int, Element> tempSortedElements, ref ModelLibrary.Collections AllCollections,
          int parentKey, ElementTypeEnum parentTypeElem,
           int KeyGroup, int MaterialKey,
           float ray1, float ray2, float fc, float ThicknessBase, float ThicknessKey,
          ReferenceSystem ReferenceSystem, float teta0, float teta1, float teta2, float teta3,
          List<float> Zlevels,
           bool arcoIsRestrained, bool HasPiedritti, float PiedrittiT, float PiedrittiH, float Larco, float quadLengthMax,
          bool HasTruss, int SteelMaterialKey)
        {
            int keyRs = 1;
            // rs1 is a rotated copy, so the caller's ReferenceSystem is left as it is.
            ReferenceSystem rs1 = new ReferenceSystem(ReferenceSystem);
            rs1.RotateZ(teta0);

            if (teta0 == 0)
            {
                AddDomicalVaultBeetwenPennacchi(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray1, ray2, teta1, teta2,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH, quadLengthMax, 0);
                AddDomicalPennacchio1(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray1, ray2, teta2, teta3,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH,
                Larco, quadLengthMax, 0, 1, HasTruss, SteelMaterialKey);
            }
            else if (teta0 == 90)
            {
                // teta0 is turned into radians only after RotateZ has used its raw value.
                // Subtracting it expresses teta1..teta3 in the rotated frame. At 90 and 270
                // degrees, ray1 and ray2 are swapped because the plan axes trade places.
                teta0 *= MathHelper.ToRadians(1); teta1 -= teta0; teta2 -= teta0; teta3 -= teta0;
                AddDomicalVaultBeetwenPennacchi(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray2, ray1, teta1, teta2,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH, quadLengthMax, 1);
                AddDomicalPennacchio1(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray2, ray1, teta2, teta3,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH,
                Larco, quadLengthMax, 1, 2, HasTruss, SteelMaterialKey);
            }
            else if (teta0 == 180)
            {
                // At 180 degrees, teta3 gets a full turn added so it stays greater than teta2 once
                // shifted.
                teta0 *= MathHelper.ToRadians(1); teta1 -= teta0; teta2 -= teta0; teta3 = teta3 + MathHelper.TwoPi - teta0;
                AddDomicalVaultBeetwenPennacchi(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray1, ray2, teta1, teta2,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH, quadLengthMax, 2);
                AddDomicalPennacchio1(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray1, ray2, teta2, teta3,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH,
                Larco, quadLengthMax, 2, 3, HasTruss, SteelMaterialKey);
            }
            else if (teta0 == 270)
            {
                teta0 *= MathHelper.ToRadians(1);
                // At 270 degrees all three angles gain 2π before the shift. For example, teta1
                // becomes teta1 + π/2, which keeps them positive.
                teta1 = teta1 + MathHelper.TwoPi - teta0; teta2 = teta2 + MathHelper.TwoPi - teta0; teta3 = teta3 + MathHelper.TwoPi - teta0;
                AddDomicalVaultBeetwenPennacchi(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray2, ray1, teta1, teta2,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH, quadLengthMax, 3);
                AddDomicalPennacchio1(ref tempSortedElements, ct, parentKey, parentTypeElem, KeyGroup, keyRs, MaterialKey, rs1, fc, ray2, ray1, teta2, teta3,
                quadLengthMax, ThicknessBase, ThicknessKey, quadLengthMax, QuadNumMin1, QuadNumMin2, Zlevels, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH,
                Larco, quadLengthMax, 3, 0, HasTruss, SteelMaterialKey);
            }
            return tempSortedElements;
        }
        /// <summary>
        /// Meshes the vault strip between two pendentives, spanning base-ellipse angles
        /// teta0..teta1. Every band between consecutive Z levels gets quads across the full angular
        /// width.
        /// </summary>
        private static void AddDomicalVaultBeetwenPennacchi(ref SortedList<int, Element> tempSortedElements, CancellationToken ct,
        int parentKey, ElementTypeEnum parentTypeElem, int parentKeyGroup, int KeyGroupNodi, int MaterialKey,
        ReferenceSystem ReferenceSystem,
                float h,
                float ray1, float ray2, float teta0, float teta1,
                float tollZona2, float ThicknessBase, float ThicknessKey,
                float _QuadLengthMax, int _QuadNumMinVertical, int _QuadNumMinHorizzontal, List<float> Zlevels,
                bool arcoIsRestrained, bool HasPiedritti, float PiedrittiT, float PiedrittiH, float quadLengthMax, int ParentEdge)
        {
            #region Creates the parametric vault
            // Next element key. It starts at the current element count and is advanced by ref
            // inside AddDomicalQuads.
            int KeyElementNodi = tempSortedElements.Count;
            int lvls;
            float rp1, ty, ty1, ty2, lx, rpp, lyy;
            SortedList<float, Vector3> dlz;
            // arco
            Vector3 Q1 = new Vector3(ray1 * cos(teta0), ray2 * sin(teta0), 0); Vector3 Q2 = new Vector3(ray1 * cos(teta1), ray2 * sin(teta1), 0); Vector3 Qz = Q1 + Vector3.UnitZ;
            lx = 0; lyy = ray1; rpp = ray2; rp1 = h;
            // Q1 and Q2 lie on the base ellipse at teta0 and teta1. Qz lies one unit above Q1, so
            // the three points fix the vertical plane through Q1 and Q2. Pmax is the highest point
            // where that plane cuts the ellipsoid with semi-axes ray1, ray2 and h.
            Vector3 Pmax = new Vector3(); FindIntersectionEllipsoidAndPlane_GetPointAtZmax(lyy, rpp, rp1, Q1, Q2, Qz, out Pmax);
            float teta2 = atan(Pmax.Z / sqrt(sq(Pmax.X) + sq(Pmax.Y))); GetTetaAngleEllipseFromAlfaAngle(lyy, rp1, teta2);
            int nZlevels0ok = 0; float[] tetaLevels = new float[Zlevels.Count];
            // For each level, ty is its height above Zlevels[0], and ty1 is the matching
            // horizontal coordinate on the ellipse with semi-axes lyy and rp1. The stored angle is
            // such that rp1*sin(angle) gives the height back, as the loop below relies on.
            for (int i = 0; i < Zlevels.Count; i++)
            {
                ty = Zlevels[i] - Zlevels[0];
                {
                    ty1 = lyy * Operations.sqrt(1 - Operations.sq(ty / rp1));
                    Operations.Atan(ty / ty1);
                    ty2 = Operations.GetTetaAngleEllipseFromPoint(lyy, rp1, ty1, ty); tetaLevels[i] = ty2;
                }
            }
            int[] vlvl;
            // nZlevels0ok is still 0 here, so with N levels vlvl is {0, N-1}.
            if (nZlevels0ok < Zlevels.Count)
                vlvl = new int[] { nZlevels0ok, Zlevels.Count - nZlevels0ok - 1 };
            else vlvl = new int[] { nZlevels0ok };

            dlz = new SortedList<float, Vector3>(); var j = 0; Vector3 l1 = new Vector3(), l2 = new Vector3();
            // Single pass, because nZlevels0ok is 0. The base-level cut of the vertical plane
            // gives up to two angle keys. When both points sit within 0.1 of Pmax's height, they
            // are merged into their mean angle.
            for (int i = 0; i <= nZlevels0ok; i++)
            {
                ty1 = rp1 * sin(tetaLevels[j]);

                FindIntersectionEllipsoidAndPlane_GetPointsAtZfixed(lyy, rpp, rp1, Q1, Q2, Qz, ty1, out l1, out l2);
                ty = GetTetaAngleEllipseFromPoint(lyy, rpp, l1, PlaneEnum.XY); ty1 = GetTetaAngleEllipseFromPoint(lyy, rpp, l2, PlaneEnum.XY);
                if (Math.Abs(l1.Z - Pmax.Z) < 0.1f && Math.Abs(l2.Z - Pmax.Z) < 0.1f)
                { // caso particolare
                    ty = (ty + ty1) / 2.0f; ty1 = ty;
                }
                if (!dlz.ContainsKey(ty))
                    dlz.Add(ty, l1);
                if (!dlz.ContainsKey(ty1))
                    dlz.Add(ty1, l2);
                j++;
            }
            lvls = dlz.Count;
            // dlz is filled afresh with points along the base ellipse from teta0 to teta1, with
            // quadLengthMax as the spacing. Its sorted keys become the angular columns of the
            // strip.
            Operations.GetPointsInEllipseEquiSpaced(lyy, rpp, teta0, teta1, quadLengthMax, Vector3.Zero, Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ, out dlz);
            lvls = dlz.Count;
            float[] teta = dlz.Keys.ToArray();
            #endregion
            // The first pass runs zl from 1 to below vlvl[0], which is empty here. The second runs
            // zl from 0 to N-2, one band per pair of consecutive levels. For example, 5 levels
            // give bands 0..3.
            for (int ls = 0; ls < vlvl.Length; ls++)
            {
                int ls0, l1d, l1k;
                if (ls == 0)
                {
                    ls0 = 1; l1k = vlvl[ls];
                }
                else
                {
                    l1d = vlvl[ls - 1];
                    ls0 = l1d; l1k = ls0 + vlvl[ls];
                }

                for (int zl = ls0; zl < l1k; zl++)
                {
                    // The full column range is used, from the first angle to the last.
                    int index1 = 0, index2 = teta.Length - 1;// Valore piu' esterno
                    AddDomicalQuads(ref tempSortedElements, index1, index2, ReferenceSystem, lyy, rpp, rp1, lx, tetaLevels, teta, zl, ref KeyElementNodi, KeyGroupNodi,
                    parentKeyGroup, parentKey, parentTypeElem, MaterialKey, ThicknessBase, ThicknessKey, quadLengthMax, ParentEdge, arcoIsRestrained, HasPiedritti, PiedrittiT,
                    PiedrittiH, false);
                }
            }
        }
        /// <summary>
        /// Meshes one pendentive, between the vertical plane through the base points at teta0 and
        /// teta1 and the ellipsoid. Each angular half is tagged with its own parent edge. The peak
        /// vertex and the edge arches are added next, reusing the same key counter.
        /// </summary>
        private static void AddDomicalPennacchio1(ref SortedList<int, Element> tempSortedElements, CancellationToken ct, int parentKey,
            ElementTypeEnum parentTypeElem,
          int parentKeyGroup, int KeyGroupNodi, int MaterialKey,
          ReferenceSystem ReferenceSystem,
          float h,
          float ray1, float ray2, float teta0, float teta1,
          float tollZona2, float ThicknessBase, float ThicknessKey,
          float _QuadLengthMax, int _QuadNumMinVertical, int _QuadNumMinHorizzontal, List<float> Zlevels,
          bool arcoIsRestrained, bool HasPiedritti, float PiedrittiT, float PiedrittiH, float Larco, float quadLengthMax,
          int ParentEdge1, int ParentEdge2,
          bool HasTruss, int SteelMaterialKey)
        {
            #region Creates the parametric vault
            int KeyElementNodi = tempSortedElements.Count;
            int lvls;
            float ty, ty1, ty2, fc1, lx, lyy, fc2, fc3;
            SortedList<float, Vector3> dlz; float[] tetaLevels;
            // arco
            Vector3 Q1 = new Vector3(ray1 * cos(teta0), ray2 * sin(teta0), 0); Vector3 Q2 = new Vector3(ray1 * cos(teta1), ray2 * sin(teta1), 0); Vector3 Qz = Q1 + Vector3.UnitZ;
            lx = 0; lyy = ray1; fc2 = ray2; fc3 = h;
            Vector3 Pmax = new Vector3(); FindIntersectionEllipsoidAndPlane_GetPointAtZmax(lyy, fc2, fc3, Q1, Q2, Qz, out Pmax);
            // teta2 is the elevation of Pmax seen from the origin. fc1 is the corresponding angle
            // on the ellipse with semi-axes lyy and fc3, and it is used to find the level that
            // reaches Pmax.
            float teta2 = atan(Pmax.Z / sqrt(sq(Pmax.X) + sq(Pmax.Y))); fc1 = GetTetaAngleEllipseFromAlfaAngle(lyy, fc3, teta2);

            int nZlevels0ok = 0;
            tetaLevels = new float[Zlevels.Count];
            for (int i = 0; i < Zlevels.Count; i++)
            {
                ty = Zlevels[i] - Zlevels[0];
                {
                    ty1 = lyy * Operations.sqrt(1 - Operations.sq(ty / fc3));
                    Operations.Atan(ty / ty1); ty2 = Operations.GetTetaAngleEllipseFromPoint(lyy, fc3, ty1, ty);
                    tetaLevels[i] = ty2;
                    // nZlevels0ok ends as the last level whose angle matches fc1 within 0.0001, or
                    // 0 if none matches. This splits the levels at the pendentive's top.
                    if (Math.Abs(ty2 - fc1 )<0.0001)
                        nZlevels0ok = i;
                }
            }
            int[] vlvl; 
            // For example, 6 levels with nZlevels0ok 3 give vlvl {3, 2}.
            if (nZlevels0ok < Zlevels.Count)
                vlvl = new int[] { nZlevels0ok, Zlevels.Count - nZlevels0ok - 1 };
            else vlvl = new int[] { nZlevels0ok };

            dlz = new SortedList<float, Vector3>(); var j = 0; 
            Vector3 ray1Points1 = new Vector3(), ray1Points2 = new Vector3();
            // For each level up to the top one, the vertical plane is cut at that height. Both cut
            // points are kept as base-ellipse angles in dlz, and when the intersection call fails
            // the level adds nothing.
            for (int i = 0; i <= nZlevels0ok; i++)
            {
                ty = fc3 * sin(tetaLevels[j]);

                Vector3 p1 = Q1;  Vector3 p2 = Q2; Vector3 p3 = Q1 + Vector3.UnitZ;
                if (FindIntersectionEllipsoidAndPlane_GetPointsAtZfixed(lyy, fc2, fc3, p1, p2, p3, ty, out ray1Points1, out ray1Points2))
                {
                    ty1 = GetTetaAngleEllipseFromPoint(lyy, fc2, ray1Points1, PlaneEnum.XY);
                    ty2 = GetTetaAngleEllipseFromPoint(lyy, fc2, ray1Points2, PlaneEnum.XY);

                    // The plane only touches the ellipsoid at Pmax, so the two points merge into
                    // one angle. This is what normally leaves an odd number of keys.
                    if (Math.Abs(ray1Points1.Z - Pmax.Z) < 0.1f && Math.Abs(ray1Points2.Z - Pmax.Z) < 0.1f)
                    { // caso particolare
                        ty1 = (ty1 + ty2) / 2.0f; ty2 = ty1;
                    }
                    if (!dlz.ContainsKey(ty1))
                        dlz.Add(ty1, ray1Points1);
                    if (!dlz.ContainsKey(ty2))
                        dlz.Add(ty2, ray1Points2);
                }
                j++;
            }
            // An even count is logged as an error and made odd by adding angle π at Pmax. If π is
            // already a key, the count stays even.
            lvls = dlz.Count; if (lvls % 2 == 0)
            {
                Logger.Log($"Error 100 in VaultMesher>AddPennacchio1: npf = {lvls} non è dispari", DebugLevel.Error);
                if (!dlz.ContainsKey(MathHelper.Pi))
                    dlz.Add(MathHelper.Pi, Pmax);
                lvls = dlz.Count;
            }
            float[] teta = dlz.Keys.ToArray(); dlz = null;
            float[] ty0 = new float[lvls];
            // s0 is the middle index. ty0 is teta rotated to start at s0. For example, with 5
            // angles, s0 = 2 and ty0 = teta[2], teta[3], teta[4], teta[0], teta[1].
            int s0 = (lvls - 1) / 2; if ((lvls - 1) % 2 != 0) { Logger.Log($"Error 200 in VaultMesher>AddPennacchio1: npf = {lvls} non è dispari", DebugLevel.Error); }
            int s1 = 0;
            for (int i = s0; i < lvls; i++) ty0[s1++] = teta[i];
            for (int i = 0; i < s0; i++) ty0[s1++] = teta[i];

            #endregion
            for (int ls = 0; ls < vlvl.Length; ls++)
            {
                // ls=0 Viene aggiunto lo slitto di pennacchio superiore
                // ls=1 Viene aggiunto lo slitto di pennacchio inferiore
                int ls0, l1d, l1k;
                // With vlvl {3, 2}, the first pass runs zl 1 and 2, and the second runs zl 3 and
                // 4. zl 0 is not meshed by these loops.
                if (ls == 0) { ls0 = 1; l1k = vlvl[ls]; }
                else
                {
                    l1d = vlvl[ls - 1];
                    ls0 = l1d; l1k = ls0 + vlvl[ls];
                }

                for (int zl = ls0; zl < l1k; zl++)
                {
                    int index1, index2;
                                       // Da zl al vertice
                    index1 = s0 - zl < 0 ? 0 : s0 - zl; index2 = s0;
                    // Left half: columns from max(0, s0 - zl) to s0, tagged with ParentEdge1. The
                    // arch and pier arguments are off here, unlike the strip mesher.
                    AddDomicalQuads(ref tempSortedElements, index1, index2, ReferenceSystem, lyy, fc2, fc3, lx, tetaLevels, ty0, zl, ref KeyElementNodi, KeyGroupNodi, parentKeyGroup, parentKey,
                     parentTypeElem, MaterialKey, ThicknessBase, ThicknessKey, quadLengthMax, ParentEdge1, false, false, 0, 0, true);
                    // Dal vertice a zl
                    index1 = s0 + 1; index2 = s0 + 1 + zl < ty0.Length ? s0 + 1 + zl : ty0.Length;
                    // Right half: columns from s0 + 1 up to s0 + 1 + zl, capped at ty0.Length,
                    // tagged with ParentEdge2. For example, with s0 = 2 and zl = 1, the halves
                    // cover columns 1..2 and 3..4.
                    AddDomicalQuads(ref tempSortedElements, index1, index2, ReferenceSystem, lyy, fc2, fc3, lx, tetaLevels, ty0, zl, ref KeyElementNodi, KeyGroupNodi, parentKeyGroup, parentKey,
                     parentTypeElem, MaterialKey, ThicknessBase, ThicknessKey, quadLengthMax, ParentEdge2, false, false, 0, 0, true);
                }
            }
            // The vertex and the arches get both the rotated ty0 and the original sorted teta,
            // together with s0. KeyElementNodi carries on from the quads.
            AddDomicalVertex(ref tempSortedElements, ReferenceSystem, lyy, fc2, fc3, lx, tetaLevels, ty0, s0, teta, ref KeyElementNodi, KeyGroupNodi, parentKeyGroup, parentKey,
             parentTypeElem, MaterialKey, ThicknessBase, ThicknessKey);
            AddDomicalArchs(ref tempSortedElements, ReferenceSystem, lyy, fc2, fc3, lx, tetaLevels, ty0, s0, teta,
                 ref KeyElementNodi, KeyGroupNodi, parentKeyGroup, parentKey,
                  parentTypeElem, MaterialKey, ThicknessBase, ThicknessKey, arcoIsRestrained, HasPiedritti, PiedrittiT, PiedrittiH, Larco, quadLengthMax,
                  ParentEdge1, ParentEdge2, HasTruss, SteelMaterialKey);
        }
    }
}
