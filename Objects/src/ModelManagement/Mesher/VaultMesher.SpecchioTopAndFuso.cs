/*
 * Builds vault shell elements on one edge of a polygonal plan (AddSpecchioFuso) and a top quad
 * through raised corner points (AddSpecchioTop). For each edge P1–P2, GetSpecchioCprimoPoint finds
 * where the plan-angle bisectors at P1 and P2 meet. A local frame is then set at the edge
 * midpoint, with one axis toward that point and uf as vertical. AddSpecchioFuso1 crosses rays
 * along the edge with planes across it and turns each crossing into a node offset by half the
 * shell thickness along its normal. It appends quads, end triangles, base restraints and optional
 * Piedritti to the shared sorted list. Geometry is worked in the local frame and converted to
 * global coordinates just before nodes are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using System.Windows;
using ModelManagement.Mesher;
using System.Threading;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Joins one raised point per plan vertex into a single quad mesh; each point comes from
        /// the edge frames built by GetSpecchioTopPoints.
        /// </summary>
        private static void AddSpecchioTop(CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, Vector3[] P, float R1, float R3, float fc, Vector3 uf, float ThicknessKey, float quadLengthMax)
        {
            // Keys are handed out by pre-incrementing this counter, so new elements get Count + 1
            // upward; SortedList.Add throws if one of those keys already exists.
            int tempKey = tempSortedElements.Count;

            // Sized for four plan vertices, the four corners AddQuadMesh takes; the loop below
            // indexes these arrays by vertex.
            Vector3[] Top0 = new Vector3[4];
            Vector3[] Norm0 = new Vector3[4];

            for (int i1 = 0; i1 < P.Length; i1++)
            {
                // i2 wraps to 0 on the last vertex so the closing edge is handled too.
                int i2 = i1 == P.Length - 1 ? 0 : i1 + 1;

                // Each corner is written twice, as start of one edge and end of the previous one;
                // the later call wins, so corners 1 to 3 keep the value from the edge they start
                // and corner 0 keeps the value from the closing edge, where it is the end point.
                GetSpecchioTopPoints(i1, i2, P, R1, R3, fc, ThicknessKey, uf, out Top0[i1], out Top0[i2], out Norm0[i1], out Norm0[i2]);
            }

            // The same ThicknessKey is given at all four corners, so the top mesh has uniform
            // thickness.
            WallMesher.AddQuadMesh(ref tempSortedElements, ref tempKey, parentKey, parentTypeElem, keyGroup, materialKey, Top0[0], Top0[1], Top0[2], Top0[3], Norm0[0], Norm0[1], Norm0[2], Norm0[3], ThicknessKey, ThicknessKey, ThicknessKey, ThicknessKey, quadLengthMax, true, true, true);

        }
        /// <summary>
        /// Returns where the bisectors of the plan angles at P1 and P2 meet, P4 and P3 being the
        /// neighbours of P1 and P2. Square example P1=(0,0), P2=(4,0), P3=(4,4), P4=(0,4): R=4, the
        /// first circle step gives (0,4), the second (4,4), and lines (0,0)–(4,4) and (4,0)–(0,4)
        /// meet at (2,2), the centre.
        /// </summary>
        private static Vector3 GetSpecchioCprimoPoint(Vector3 P1, Vector3 P2, Vector3 P3, Vector3 P4)
        {
            // Stays Vector3.Zero and is returned as is when the first circle intersection fails.
            Vector3 Cprimo = Vector3.Zero;

            Vector3 Int0 = Vector3.Zero;
            Vector3 Int1 = Vector3.Zero;

            // Fallbacks taken from the unscaled neighbours, kept when an intersection is rejected
            // below.
            Vector3 Cprimo0 = P4;
            Vector3 Cprimo1 = P3;

            // Both neighbour points are pulled to distance R from their corner, so edge and
            // neighbour leg have equal length and the circle intersections below become rhombus
            // corners.
            float R = (P1 - P2).Length();

            //UTILIZZO P3 E P4 PER UNA QUESTIONE DI DIREZIONE !!
            P3 = P2 + Vector3.Normalize(P3 - P2) * R;
            P4 = P1 + Vector3.Normalize(P4 - P1) * R;

            // Circles of radius R around the scaled P3 and around P1 both pass through P2, so P2
            // is one intersection and the other is P1 + P3 − P2; the vector from P2 to it is the
            // sum of two equal-length legs and so lies on the bisector at P2.
            if (Operations.FindIntersectionTwoCircles(P3.X, P3.Y, R, P1.X, P1.Y, R, out Int0.X, out Int0.Y, out Int1.X, out Int1.Y))
            {
                // The circle routine works on X and Y only, so both candidates are put at P1's
                // height.
                Int0.Z = Int1.Z = P1.Z;

                // The intersection farther from the opposite corner is picked, because the other
                // circle solution coincides with it up to rounding.
                if ((P2 - Int0).Length() > (P2 - Int1).Length()) Cprimo0 = Int0;
                else if ((P2 - Int1).Length() > toll) Cprimo0 = Int1;
                else
                {
                    // On failure the fallback point stays, the message is shown and logged at
                    // Critical level, and the method carries on.
                    string msg = "Error 100 in VaultMesher>GetSpecchioCprimoPoint: Unable to find P2i";
                    MessageBoxWindow.Show(msg, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, 0d, 0d);
                    Logger.Log(msg, DebugLevel.Critical);
                }

                // Same construction mirrored: circles around the scaled P4 and around P2 both pass
                // through P1, and the other intersection P2 + P4 − P1 gives the bisector direction
                // at P1. It runs only when the first intersection succeeded.
                if (Operations.FindIntersectionTwoCircles(P4.X, P4.Y, R, P2.X, P2.Y, R, out Int0.X, out Int0.Y, out Int1.X, out Int1.Y))
                {
                    Int0.Z = Int1.Z = P1.Z;

                    if ((P1 - Int0).Length() > (P1 - Int1).Length()) Cprimo1 = Int0;
                    else if ((P1 - Int1).Length() > toll) Cprimo1 = Int1;
                    else
                    {
                        string msg = "Error 200 in VaultMesher>GetSpecchioCprimoPoint: Unable to find P1i";
                        MessageBoxWindow.Show(msg, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, 0d, 0d);
                        Logger.Log(msg, DebugLevel.Critical);
                    }

                    // The bisector from P1 through Cprimo1 and the one from P2 through Cprimo0
                    // meet at the returned point.
                    if (!Operations.FindIntersectionTwoLines(P1, Cprimo1, P2, Cprimo0, out Cprimo))
                    {
                        //NEL CASO DI VUOTO POLIGONALE ALLORA -1 O 1
                        string msg = "Error 300 in VaultMesher>GetSpecchioCprimoPoint: Unable to find Cprimo";
                        MessageBoxWindow.Show(msg, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, 0d, 0d);
                        Logger.Log(msg, DebugLevel.Critical);
                    }
                }
            }
            return Cprimo;
        }
        /// <summary>
        /// Gives the two raised points and normals of edge i1–i2. Neighbour indices wrap both ways:
        /// with four points and i1 = 0, i0 is 3; with i2 = 3, i3 is 0.
        /// </summary>
        private static void GetSpecchioTopPoints(int i1, int i2, Vector3[] P, float R1, float R3, float fc, float ThicknessKey, Vector3 uf, out Vector3 Top1, out Vector3 Top2, out Vector3 Norm1, out Vector3 Norm2)
        {
            int i0 = i1 - 1 < 0 ? P.Length - 1 : i1 - 1;
            int i3 = i2 + 1 > P.Length - 1 ? 0 : i2 + 1;

            Vector3 _P1 = P[i1];
            Vector3 _P2 = P[i2];
            Vector3 _P3 = P[i3];
            Vector3 _P0 = P[i0];

            Vector3 Cprimo = GetSpecchioCprimoPoint(_P1, _P2, _P3, _P0);

            // The local origin is the edge midpoint, ux points from it toward the bisector meeting
            // point, uz is uf, and uy = ux × uf completes the frame.
            Vector3 uc = (_P1 + _P2) / 2;
            ReferenceSystem ReferenceSystem = new ReferenceSystem();

            Vector3 uy;
            Vector3 ux = Cprimo - uc;
            ux.Normalize();
            Vector3 uz = uf;
            uy = Vector3.Cross(ux, uz);

            // uy goes in the first axis slot and ux in the second; the points below are expressed
            // in this frame.
            ReferenceSystem.Set(uy, ux, uz, uc);

            //PUNTI NEL RIFERIMENTO LOCALE

            _P1 = ReferenceSystem.GetVector3InLocalReferenceSystem(_P1);
            _P2 = ReferenceSystem.GetVector3InLocalReferenceSystem(_P2);
            // Only P1, P2 and Cprimo are converted; the rest of the work is local and results go
            // back to global in GetSpecchioTopPoints1.
            Cprimo = ReferenceSystem.GetVector3InLocalReferenceSystem(Cprimo);

            GetSpecchioTopPoints1(ReferenceSystem, _P1, _P2, Cprimo, uf, R1, R3, fc, ThicknessKey, out Top1, out Top2, out Norm1, out Norm2);
        }

        /// <summary>
        /// Takes P1, P2 and Cprimo in the local frame of ReferenceSystem and returns global points
        /// and normals.
        /// </summary>
        private static void GetSpecchioTopPoints1(ReferenceSystem ReferenceSystem, Vector3 P1, Vector3 P2, Vector3 Cprimo, Vector3 uf, float R1, float R3, float fc, float ThicknessKey, out Vector3 Top1, out Vector3 Top2, out Vector3 Norm1, out Vector3 Norm2)
        {
            //CALCOLO PUNTI SINISTRI E DESTRI

            Vector3 uw = Vector3.Normalize(P2 - P1);

            Ray ray;
            Vector4 plane;

            // A line parallel to the edge, moved R1 along local Y from the midpoint, is cut by the
            // vertical planes through each corner and Cprimo, which are the bisector planes at P1
            // and P2; the cuts are TopU and TopD.
            Vector3 CentroRaccordo = (P1 + P2) / 2 + Vector3.UnitY * R1;
            ray = new Ray(CentroRaccordo, uw);

            Vector3 TopU = Vector3.Zero;

            plane = Operations.GetPlane(P1, Cprimo, P1 + uf);
            Operations.FindIntersectionRayAndPlane(plane, ray, out TopU);

            Vector3 TopD = Vector3.Zero;

            plane = Operations.GetPlane(P2, Cprimo, P2 + uf);
            Operations.FindIntersectionRayAndPlane(plane, ray, out TopD);

            // The frames and distances for the two sides come from
            // GetReferenceSystemInArchCloisterVault, the boolean being true for the P1-side call
            // and false for the P2 side.
            ReferenceSystem rsU = GetReferenceSystemInArchCloisterVault(P1, P2, TopU, uf, true, out float distU1);

            ReferenceSystem rsD = GetReferenceSystemInArchCloisterVault(P1, P2, TopD, uf, false, out float distD1);

            //MARGINE DA AGGIUNGERE AL TI-CA SU

            Top1 = TopU + uf * fc;
            Top2 = TopD + uf * fc;

            // Normals are evaluated at points already raised by fc along uf; each point is then
            // moved half of ThicknessKey along its normal.
            Norm1 = GetNormalCrossCilindrica(distU1, R3, Top1, rsU);
            Norm2 = GetNormalCrossCilindrica(distD1, R3, Top2, rsD);

            Top1 += Norm1 * ThicknessKey / 2;
            Top2 += Norm2 * ThicknessKey / 2;

            // Points go back with a full transform, normals with rotation only, since they are
            // directions.
            Top1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(Top1);
            Top2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(Top2);

            Norm1 = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Norm1);
            Norm2 = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Norm2);
        }
        /// <summary>
        /// Meshes the part standing on edge i1–i2 of plan P: builds the same midpoint frame as
        /// GetSpecchioTopPoints and hands local P1, P2 and Cprimo to AddSpecchioFuso1, which writes
        /// into tempSortedElements.
        /// </summary>
        private static void AddSpecchioFuso(CancellationToken ct, ref SortedList<int, Element> tempSortedElements, int parentKey, ElementTypeEnum parentTypeElem, int KeyGroup, int MaterialVaultKey, int MaterialKey, int i1, int i2, Vector3[] P, float R1, float R3, ReferenceSystem ReferenceSystem, float fc, Vector3 uf, List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey,bool IsRestrained,bool HasPiedritti, float PiedrittiT, float PiedrittiH,float quadLengthMax, int ParentEdge1, int ParentEdge2)
        {
            int i0 = i1 - 1 < 0 ? P.Length - 1 : i1 - 1;
            int i3 = i2 + 1 > P.Length - 1 ? 0 : i2 + 1;

            Vector3 _P1 = P[i1];
            Vector3 _P2 = P[i2];
            Vector3 _P3 = P[i3];
            Vector3 _P0 = P[i0];

            Vector3 Cprimo = GetSpecchioCprimoPoint(_P1, _P2, _P3, _P0);

            Vector3 uc = (_P1 + _P2) / 2;
            ReferenceSystem ReferenceSystemLocal = new ReferenceSystem();

            Vector3 uy;
            Vector3 ux = Cprimo - uc;
            ux.Normalize();
            Vector3 uz = uf;
            uy = Vector3.Cross(ux, uz);

            ReferenceSystemLocal.Set(uy, ux, uz, uc);

            //PUNTI NEL RIFERIMENTO LOCALE

            _P1 = ReferenceSystemLocal.GetVector3InLocalReferenceSystem(_P1);
            _P2 = ReferenceSystemLocal.GetVector3InLocalReferenceSystem(_P2);
            Cprimo = ReferenceSystemLocal.GetVector3InLocalReferenceSystem(Cprimo);

            // Zero w1 and w2 go to GetPointsInArchCloisterVault, and BuilVertexInC is true, so the
            // top row also gets its end triangles.
            Vector3 w1 = Vector3.Zero;
            Vector3 w2 = Vector3.Zero;
            AddSpecchioFuso1(ct, ref tempSortedElements, parentKey, parentTypeElem, KeyGroup, MaterialVaultKey, MaterialKey, ReferenceSystemLocal, _P1, _P2, Cprimo, R1, R3, w1, w2, uf, fc, quadLengthMax, Zlevels, ThicknessLaw, ThicknessBase, ThicknessKey,IsRestrained,HasPiedritti,PiedrittiT,PiedrittiH,  ParentEdge1, ParentEdge2, true);
         }
        /// <summary>
        /// Meshes the region between the two corner bisector planes in the local frame: builds an
        /// ordered set of rays along the edge and planes across it, then fills rows of quads
        /// between successive rays, closing each row with a triangle at both ends, and converts
        /// every node to global with ReferenceSystem.
        /// </summary>
        private static void AddSpecchioFuso1(CancellationToken ct, ref SortedList<int, Element> tempSortedElements, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialVaultKey, int materialPiedrittoKey, ReferenceSystem ReferenceSystem, Vector3 P1, Vector3 P2, Vector3 Cprimo, float R1, float R3, Vector3 w1, Vector3 w2, Vector3 uf, float fc, float quadLengthMax, List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey, bool IsRestrained, bool HasPiedritti, float PiedrittiT, float PiedrittiH, int ParentEdge1, int ParentEdge2, bool BuilVertexInC = true)
        {
            Vector3 w = Vector3.Normalize(P2 - P1);
            // tem is horizontal and across the edge; a plane through a point spanned by tem and uf
            // is normal to w, so crossing a ray along w with it slides the ray's origin along the
            // edge to that plane's position.
            Vector3 tem = Vector3.Cross(uf, w);

            Ray ray;
            Vector4 plane;

            Vector3 Centro = (P1 + P2) / 2;
            Vector3 CentroRaccordo = Centro + Vector3.UnitY * R1;
            Ray rayCentro = new Ray(CentroRaccordo, w);
            ray = rayCentro;

            plane = Operations.GetPlane(P1, Cprimo, P1 + uf);
            Vector3 TopU = Vector3.Zero;
            Operations.FindIntersectionRayAndPlane(plane, ray, out TopU);

            plane = Operations.GetPlane(P2, Cprimo, P2 + uf);
            Vector3 TopD = Vector3.Zero;
            Operations.FindIntersectionRayAndPlane(plane, ray, out TopD);

            // When the line through CentroRaccordo meets both bisector planes at one point the two
            // sides meet directly; otherwise a strip between TopU and TopD is filled with
            // intermediate rays below.
            bool isCloister = (TopU - TopD).Length() < toll;

            // Distance from each corner to its top point, fed to GetNormalCrossCilindrica for that
            // side.
            var distU = (P1 - TopU).Length();
            var distD = (P2 - TopD).Length();

            ReferenceSystem rsU;
            ReferenceSystem rsD;
            SortedList<float, Vector3> SortedPointsU;
            SortedList<float, Vector3> SortedPointsD;

            int iUp;
            int iDw;

            // Between the two cases only the last flag of the U-side call changes; iUp, the number
            // of element rows, follows from the U-side point count.
            if (isCloister)
            {
                SortedPointsU = GetPointsInArchCloisterVault(ct, P1, P2, TopU, w1, uf, R3, Zlevels, true, false, out rsU);
                SortedPointsD = GetPointsInArchCloisterVault(ct, P1, P2, TopD, w2, uf, R3, Zlevels, false, true, out rsD);

                iUp = SortedPointsU.Count;
                iDw = iUp * 2;
            }
            else
            {
                SortedPointsU = GetPointsInArchCloisterVault(ct, P1, P2, TopU, w1, uf, R3, Zlevels, true, true, out rsU);
                SortedPointsD = GetPointsInArchCloisterVault(ct, P1, P2, TopD, w2, uf, R3, Zlevels, false, true, out rsD);

                //Zlevel contiene un livello di piu
                iUp = SortedPointsU.Count - 1;
                iDw = iUp * 2 + 1;
            }

            // Pre-incremented below, so the first new key is Count + 1.
            int tempKey = tempSortedElements.Count;

            float[] thicknessInNodes = new float[4];
            Vector3[] normInNodes = new Vector3[4];

            // Rays and planes share keys 0, 1, 2… assigned in one run: U-side points in their
            // sorted order, then any intermediate points, then D-side points in reverse order.
            SortedList<int, Ray> SortedRay = new SortedList<int, Ray>();
            SortedList<int, Vector4> SortedPlane = new SortedList<int, Vector4>();

            int k0 = 0;

            for (int i = 0; i < SortedPointsU.Count; i++)
            {
                ray = new Ray(SortedPointsU.Values[i], w);
                plane = Operations.GetPlane(ray.Position, ray.Position + tem, ray.Position + uf);

                SortedRay.Add(k0, ray);
                SortedPlane.Add(k0++, plane);
            }

            if (!isCloister)
            {
                // Spacing example: with the last U and D points 2.5 apart and quadLengthMax 1,
                // Math.Round gives 2 (midpoint to even), so one ray is added halfway; at 0.3 apart
                // the count is clamped to 1 and none is added.
                Vector3 PK = SortedPointsU.Last().Value;
                Vector3 PK1 = SortedPointsD.Last().Value - PK;
                int iLevel = Math.Max(1, (int)Math.Round(PK1.Length() / quadLengthMax));
                PK1 /= iLevel;

                for (int i = 1; i < iLevel; i++)
                {
                    ray = new Ray(PK + i * PK1, w);
                    plane = Operations.GetPlane(ray.Position, ray.Position + tem, ray.Position + uf);

                    SortedRay.Add(k0, ray);
                    SortedPlane.Add(k0++, plane);
                }
            }

            for (int i = SortedPointsD.Count - 1; i >= 0; i--)
            {
                ray = new Ray(SortedPointsD.Values[i], w);
                plane = Operations.GetPlane(ray.Position, ray.Position + tem, ray.Position + uf);

                SortedRay.Add(k0, ray);
                SortedPlane.Add(k0++, plane);
            }

            // Frame with x along the edge, y = uf × x and origin at the edge midpoint, used only
            // by GetNormalCloisterCilindrica.
            ReferenceSystem rs = new ReferenceSystem();

            Vector3 vx = Vector3.Normalize(P2 - P1);

            Vector3 vy = Vector3.Cross(uf, vx);


            rs.Set(vx, vy, uf, Centro);

            // Index of the last ray and plane; row k0 spans planes k0 to iDw − k0, losing one
            // plane on each side per row.
            iDw = SortedRay.Count - 1;

            int[] nodeKeys = new int[4];

            Vector3 vt0 = Vector3.Zero;
            Vector3 vt1 = Vector3.Zero;
            Vector3 vt2 = Vector3.Zero;
            Vector3 vt3 = Vector3.Zero;

            // Example with 7 rays (iDw = 6) and iUp = 3: row 0 has quads for i = 1..4 and
            // triangles on planes 0–1 and 5–6; row 1 has quads for i = 2..3; row 2 has none (kN0 =
            // kN1 = 3) and only its two triangles.
            for (k0 = 0; k0 < iUp; k0++)
            {
                int kN0 = k0 + 1;
                int kN1 = iDw - k0 - 1;

                for (int i = kN0; i < kN1; i++)
                {
                    // Quad corners in order: vt0 on ray k0 at plane i, vt1 on ray k0 at plane i+1,
                    // vt2 on ray k0+1 at plane i+1, vt3 on ray k0+1 at plane i.
                    plane = SortedPlane[i];
                    ray = SortedRay[k0];

                    //NORMALI
                    Operations.FindIntersectionRayAndPlane(plane, ray, out vt0);
                    normInNodes[0] = GetNormalCloisterCilindrica(R1, R3, vt0, rayCentro, plane, rs);
                    thicknessInNodes[0] = GetThicknessVault(ThicknessBase, ThicknessKey, normInNodes[0], ThicknessLaw);

                    // The point moves half its thickness along its normal before conversion, so
                    // the node sits mid-depth of the shell; GetThicknessVault makes the thickness
                    // depend on the normal.
                    vt0 += thicknessInNodes[0] / 2 * normInNodes[0];

                    vt0 = ReferenceSystem.GetVector3InGlobalReferenceSystem(vt0);
                    normInNodes[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normInNodes[0]);

                    // C# evaluates arguments left to right, so ++tempKey runs before new
                    // Node(tempKey, …) and list key and node key match. Each element gets its own
                    // fresh nodes; neighbouring elements do not share node keys.
                    tempSortedElements.Add(++tempKey, new Node(tempKey, vt0));
                    nodeKeys[0] = tempKey;
                    //_2 
                    plane = SortedPlane[i + 1];

                    Operations.FindIntersectionRayAndPlane(plane, ray, out vt1);
                    normInNodes[1] = GetNormalCloisterCilindrica(R1, R3, vt1, rayCentro, plane, rs);
                    thicknessInNodes[1] = GetThicknessVault(ThicknessBase, ThicknessKey, normInNodes[1], ThicknessLaw);

                    vt1 += thicknessInNodes[1] / 2 * normInNodes[1];

                    vt1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(vt1);
                    normInNodes[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normInNodes[1]);

                    tempSortedElements.Add(++tempKey, new Node(tempKey, vt1));
                    nodeKeys[1] = tempKey;
                    //3
                    ray = SortedRay[k0 + 1];

                    Operations.FindIntersectionRayAndPlane(plane, ray, out vt2);
                    // The last quad of a row borders the D-side triangle, so its upper corner
                    // takes the D-side cross normal; the first quad's upper corner is handled
                    // likewise for the U side.
                    normInNodes[2] = i == kN1 - 1 ? GetNormalCrossCilindrica(distD, R3, vt2, rsD) : GetNormalCloisterCilindrica(R1, R3, vt2, rayCentro, plane, rs);
                    thicknessInNodes[2] = GetThicknessVault(ThicknessBase, ThicknessKey, normInNodes[2], ThicknessLaw);

                    vt2 += thicknessInNodes[2] / 2 * normInNodes[2];

                    vt2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(vt2);
                    normInNodes[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normInNodes[2]);

                    tempSortedElements.Add(++tempKey, new Node(tempKey, vt2));
                    nodeKeys[2] = tempKey;
                    //_4
                    plane = SortedPlane[i];

                    Operations.FindIntersectionRayAndPlane(plane, ray, out vt3);
                    normInNodes[3] = i == kN0 ? GetNormalCrossCilindrica(distU, R3, vt3, rsU) : GetNormalCloisterCilindrica(R1, R3, vt3, rayCentro, plane, rs);
                    thicknessInNodes[3] = GetThicknessVault(ThicknessBase, ThicknessKey, normInNodes[3], ThicknessLaw);

                    vt3 += thicknessInNodes[3] / 2 * normInNodes[3];

                    vt3 = ReferenceSystem.GetVector3InGlobalReferenceSystem(vt3);
                    normInNodes[3] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normInNodes[3]);

                    tempSortedElements.Add(++tempKey, new Node(tempKey, vt3));
                    nodeKeys[3] = tempKey;

                    Quad quad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, keyGroup, materialVaultKey, nodeKeys[0], nodeKeys[1], nodeKeys[2], nodeKeys[3], normInNodes[0], normInNodes[1], normInNodes[2], normInNodes[3], thicknessInNodes[0], thicknessInNodes[1], thicknessInNodes[2], thicknessInNodes[3]);

                    // Nodes are read back from the list so SetGeometry gets the stored objects in
                    // corner order.
                    List<Node> nn1 = new List<Node>();
                    Element n1;
                    tempSortedElements.TryGetValue(nodeKeys[0], out n1);
                    nn1.Add(n1.GetAs<Node>());
                    tempSortedElements.TryGetValue(nodeKeys[1], out n1);
                    nn1.Add(n1.GetAs<Node>());
                    tempSortedElements.TryGetValue(nodeKeys[2], out n1);
                    nn1.Add(n1.GetAs<Node>());
                    tempSortedElements.TryGetValue(nodeKeys[3], out n1);
                    nn1.Add(n1.GetAs<Node>());

                    // A true result is reported as a degenerate quad; the quad is still added
                    // afterwards.
                    if (quad.SetGeometry(nn1, false, false))
                    {
                        MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of Roofed cloister " + parentKey + ".", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0d, 0d);
                    }

                    tempSortedElements.Add(++tempKey, quad);

                    // Only the bottom row rests on the edge: its corners vt0 and vt1 get a line
                    // restraint with inverted normals and width 1.2 times the larger thickness,
                    // plus an optional Piedritto; every bottom-row quad is tagged ParentEdge1.
                    if (k0 == 0)
                    {
                        if (IsRestrained)
                        {
                            var gg1 = new GeometryLineRestraint(parentKey, parentTypeElem, ParentEdge1, nn1[0].Point, nn1[1].Point, nodeKeys[0], nodeKeys[1], Math.Max(thicknessInNodes[0], thicknessInNodes[1]) * 1.2f, 30, HorizzontalAlignmentEnum.Up);
                            gg1.SetNormal(0, -normInNodes[0]);
                            gg1.SetNormal(1, -normInNodes[1]);
                            tempSortedElements.Add(++tempKey, gg1);
                        }
                        if (HasPiedritti)
                        {
                            AddPiedritto(ref tempSortedElements, ref tempKey, parentKey, parentTypeElem, keyGroup, materialPiedrittoKey, uf, nodeKeys[0], nodeKeys[1], normInNodes[0], normInNodes[1], PiedrittiT, PiedrittiH, quadLengthMax, ParentEdge1, FaceEnum.Top);
                        }
                    }
                }
                // End triangles are built on every row, and on the top row only when BuilVertexInC
                // is set.
                bool BuilVertex = true;
                if (k0 == iUp - 1) BuilVertex = BuilVertexInC;
                if (BuilVertex)
                {
                    int iS = 0;
                    // j = 0 builds the triangle between planes kN0 − 1 and kN0 on the U side, j =
                    // 1 the one between kN1 and kN1 + 1 on the D side; each has two nodes on ray
                    // k0 and its apex on ray k0 + 1 at its inner plane.
                    for (int j = 0; j < 2; j++)
                    {
                        if (j == 0)
                        {
                            plane = SortedPlane[kN0 - 1];
                            ray = SortedRay[k0];

                            iS = ParentEdge1;
                        }
                        else
                        {
                            plane = SortedPlane[kN1];
                            ray = SortedRay[k0];

                            iS = ParentEdge2;
                        }

                        Operations.FindIntersectionRayAndPlane(plane, ray, out vt0);
                        // The outer base corner takes its side's cross normal and the inner one
                        // the shared cloister normal.
                        normInNodes[0] = j == 0 ? GetNormalCrossCilindrica(distU, R3, vt0, rsU) : GetNormalCloisterCilindrica(R1, R3, vt0, rayCentro, plane, rs);
                        thicknessInNodes[0] = GetThicknessVault(ThicknessBase, ThicknessKey, normInNodes[0], ThicknessLaw);

                        vt0 += thicknessInNodes[0] / 2 * normInNodes[0];

                        vt0 = ReferenceSystem.GetVector3InGlobalReferenceSystem(vt0);
                        normInNodes[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normInNodes[0]);

                        tempSortedElements.Add(++tempKey, new Node(tempKey, vt0));
                        nodeKeys[0] = tempKey;
                        //_2 
                        plane = j == 0 ? SortedPlane[kN0] : SortedPlane[kN1 + 1];

                        Operations.FindIntersectionRayAndPlane(plane, ray, out vt1);
                        normInNodes[1] = j == 0 ? GetNormalCloisterCilindrica(R1, R3, vt1, rayCentro, plane, rs) : GetNormalCrossCilindrica(distD, R3, vt1, rsD);
                        thicknessInNodes[1] = GetThicknessVault(ThicknessBase, ThicknessKey, normInNodes[1], ThicknessLaw);

                        vt1 += thicknessInNodes[1] / 2 * normInNodes[1];

                        vt1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(vt1);
                        normInNodes[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normInNodes[1]);

                        tempSortedElements.Add(++tempKey, new Node(tempKey, vt1));
                        nodeKeys[1] = tempKey;

                        //3
                        plane = j == 0 ? SortedPlane[kN0] : SortedPlane[kN1];

                        ray = SortedRay[k0 + 1];

                        Operations.FindIntersectionRayAndPlane(plane, ray, out vt2);
                        // On the top row the apex normal is uf itself; on lower rows the apex uses
                        // its side's cross normal.
                        if (j == 0) normInNodes[2] = k0 == iUp - 1 ? uf : GetNormalCrossCilindrica(distU, R3, vt2, rsU);
                        else normInNodes[2] = k0 == iUp - 1 ? uf : GetNormalCrossCilindrica(distD, R3, vt2, rsD);
                        thicknessInNodes[2] = GetThicknessVault(ThicknessBase, ThicknessKey, normInNodes[2], ThicknessLaw);

                        vt2 += thicknessInNodes[2] / 2 * normInNodes[2];

                        vt2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(vt2);
                        normInNodes[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normInNodes[2]);

                        tempSortedElements.Add(++tempKey, new Node(tempKey, vt2));
                        nodeKeys[2] = tempKey;

                        Vertex triangle = new Vertex(parentKey, parentTypeElem, materialVaultKey, nodeKeys, normInNodes, thicknessInNodes);

                        List<Node> nn1 = new List<Node>();
                        Element n1;
                        tempSortedElements.TryGetValue(nodeKeys[0], out n1);
                        nn1.Add(n1.GetAs<Node>());
                        tempSortedElements.TryGetValue(nodeKeys[1], out n1);
                        nn1.Add(n1.GetAs<Node>());
                        tempSortedElements.TryGetValue(nodeKeys[2], out n1);
                        nn1.Add(n1.GetAs<Node>());

                        triangle.SetGeometry(nn1, true, false);

                        tempSortedElements.Add(++tempKey, triangle);


                        // Bottom-row triangles get the same restraint and Piedritto as bottom-row
                        // quads, tagged ParentEdge1 on the U side and ParentEdge2 on the D side.
                        if (k0 == 0)
                        {
                            if (IsRestrained)
                            {
                                var gg1 = new GeometryLineRestraint(parentKey, parentTypeElem, iS, nn1[0].Point, nn1[1].Point, nodeKeys[0], nodeKeys[1], Math.Max(thicknessInNodes[0], thicknessInNodes[1]) * 1.2f, 30, HorizzontalAlignmentEnum.Up);
                                gg1.SetNormal(0, -normInNodes[0]);
                                gg1.SetNormal(1, -normInNodes[1]);
                                tempSortedElements.Add(++tempKey, gg1);
                            }
                            if (HasPiedritti)
                            {
                                AddPiedritto(ref tempSortedElements, ref tempKey, parentKey, parentTypeElem, keyGroup, materialPiedrittoKey, uf, nodeKeys[0], nodeKeys[1], normInNodes[0], normInNodes[1], PiedrittiT, PiedrittiH, quadLengthMax, iS, FaceEnum.Top);
                            }
                        }
                    }
                }
            }
        }
    }
}
