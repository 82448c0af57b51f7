/*
 * Generates shell meshes for cloister-style vault strips and for the four-sided Specchio vault. A
 * list of height levels is computed first. For the cloister case it comes from the corner whose
 * quarter ellipse yields the most points; for the Specchio case it comes from an ellipse built
 * from dR, Alfa and the rise. Each cloister strip is meshed in its own local frame: arch points at
 * those heights give edge-parallel rays and edge-normal planes, and their crossings become quad
 * corners. Each row is closed at both ends with three-node Vertex elements. Nodes are mapped back
 * to global space and offset half a thickness along their normal, and all nodes, shells, line
 * restraints and AddPiedritto output go into one sorted element list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;
using HiStrA.Plugins;
using Microsoft.Xna.Framework;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using static System.Math;
using static UtilityLibrary.Matematics.Operations;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Returns the height levels for a cloister-style vault on the closed polygon P. Each
        /// corner's bisector is crossed with its two neighbours' bisectors, and the nearer crossing
        /// becomes that corner's crown point Cb. The corner whose quarter ellipse (P to Cb, rise
        /// fc, along uf) gives the most points supplies the result, with repeated values dropped.
        /// Example: in a 6 by 2 rectangle, corner (0,0) meets the next bisector at (3,3) and the
        /// previous one at (1,1), so Cb is (1,1).
        /// </summary>
        private static List<float> GetBarrelWithCloisterZlevelList(
        Vector3[] P, Vector3 uf, float Hpiedritti, float fc, float quadLengthMax)
        {
            // findex holds the corner whose ellipse gave the most points so far and SAVECNT that
            // count; starting at zero lets the first corner with any points take over.
            int findex = 0, SAVECNT = 0;
            int cnt, cntP;
            int n = P.Length;
            float dist;
            List<float> myZlevelList = [];
            List<float> sublist;
            Vector3[] C = new Vector3[n];
            Vector3 Cprimo = new Vector3(), Cprimo2 = new Vector3();
            Vector3[] Cb = new Vector3[n];
            Vector3[] Cbb = new Vector3[n];

            //Distance
            dist = 0;
            // dist ends as the longest side, with the closing side from P[n-1] to P[0] included,
            // and sets how far each C[i] lies from its corner.
            for (int i = 0; i < n; i++)
            {
                if (i == n - 1)
                    dist = Max(dist, (P[0] - P[i]).Length());
                else
                    dist = Max(dist, (P[i + 1] - P[i]).Length());
            }

            //Build C
            for (int i = 0; i < n; i++)
            {
                // Indices wrap, so the last corner's next neighbour is P[0] and the first corner's
                // previous neighbour is P[n-1].
                if (i == n - 1) cntP = 0;
                else cntP = i + 1;

                if (i == 0) cnt = n - 1;
                else cnt = i - 1;

                // The sum of the two unit vectors toward the neighbours points along the corner's
                // angle bisector. Example: at (0,0) of a square with neighbours (4,0) and (0,4),
                // the direction is (0.707, 0.707), and with dist 4, C is (2.83, 2.83).
                C[i] = P[i] + dist * Vector3.Normalize(Vector3.Normalize(P[cnt] - P[i]) + Vector3.Normalize(P[cntP] - P[i]));
            }


            //Find arch with bigger span
            for (int i = 0; i < n; i++)
            {
                if (i == n - 1) cntP = 0;
                else cntP = i + 1;

                if (i == 0) cnt = n - 1;
                else cnt = i - 1;

                // When no crossing is found, the message is shown and logged but the loop carries
                // on with the value the call wrote to the out variable.
                if (!FindIntersectionTwoLines(P[i], C[i], P[cntP], C[cntP],
                    out Cprimo, IntervalEnum.NotIncluded, IntervalEnum.NotIncluded, -1))
                {
                    string error_message = "Error 100 in VaultMesher>GetBarrelWithCloisterZlevelList: Unable to find CprimoNext";
                    EventLoggerAndDebug.MessageBoxWindow.Show(error_message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    EventLoggerAndDebug.Logger.Log(error_message, EventLoggerAndDebug.DebugLevel.Critical);
                }
                if (!FindIntersectionTwoLines(P[i], C[i], P[cnt], C[cnt],
                    out Cprimo2, IntervalEnum.NotIncluded, IntervalEnum.NotIncluded, -1))
                {
                    string error_message = "Error 200 in VaultMesher>GetBarrelWithCloisterZlevelList: Unable to find CprimoNext";
                    EventLoggerAndDebug.MessageBoxWindow.Show(error_message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    EventLoggerAndDebug.Logger.Log(error_message, EventLoggerAndDebug.DebugLevel.Critical);
                }
                // The nearer crossing is kept as the corner's crown point; in the 6 by 2
                // rectangle, (1,1) at distance 1.41 wins over (3,3) at 4.24.
                if ((P[i] - Cprimo).Length() < (P[i] - Cprimo2).Length())
                    Cb[i] = Cprimo;
                else
                    Cb[i] = Cprimo2;
                
                Cbb[i] = Cb[i] + fc * uf;

                //Compute points
                sublist = GetPointsInEllipseEquiSpaced(P[i], Cb[i], uf, fc, quadLengthMax, 0f, MathHelper.PiOver2);
                // Strict greater-than keeps the first corner on ties, so among arches with equal
                // point counts the lowest index wins.
                if (sublist.Count > SAVECNT)
                {
                    SAVECNT = sublist.Count;
                    findex = i;
                }
            }            

            //Build sublist of m with Zlevels
            sublist = GetPointsInEllipseEquiSpaced(P[findex], Cb[findex], uf, fc, quadLengthMax, 0f, MathHelper.PiOver2);
            // The winning ellipse is sampled again because only its index was kept. A linear
            // Contains check skips repeats, so each height appears once, in the order first
            // produced.
            for (int i = 0; i < sublist.Count; i++)
            {
                // Dropping repeats matters downstream, because GetPointsInArchCloisterVault keys
                // its points by Z in a SortedList.
                if (!myZlevelList.Contains(sublist[i]))
                {
                    myZlevelList.Add(sublist[i]);
                }
            }

            return myZlevelList;
        }

        /// <summary>
        /// Builds one cloister strip standing on edge P1-P2 and rising to Cprimo. A frame is placed
        /// at the edge midpoint, and P1, P2 and Cprimo are converted into it. AddCloisterFuso1 is
        /// then called with zero arch shifts and the top Vertex pair enabled, receiving the same
        /// frame so it can map every node back to global coordinates.
        /// </summary>
        private static void AddCloisterFuso(
        CancellationToken ct,
        ref SortedList<int, Element> tempSortedElements, ref ModelLibrary.Collections AllCollections, 
        int parentKey, ElementTypeEnum parentTypeElem, int KeyGroup,
        int MaterialVaultKey, int MaterialKey, Vector3 P1, Vector3 P2, Vector3 Cprimo,
        ReferenceSystem ReferenceSystem, float fc, Vector3 uf,
        List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey,
        bool IsRestrained, bool HasPiedritti,
        float PiedrittiT, float PiedrittiH, float quadLengthMax,
        int ParentEdge1, int ParentEdge2)
        {
            Vector3 Porigin = (P1 + P2) / 2;
            ReferenceSystem myReferenceSystem = new();
            
            // e1Temp points from the edge midpoint toward the crown, so it crosses the strip
            // rather than following the edge.
            Vector3 e1Temp = Cprimo - Porigin;
            e1Temp.Normalize();
            Vector3 e2Temp = uf;

            Vector3 e3Temp = Vector3.Cross(e1Temp, e2Temp);

            // Axes go in the order e1Temp×uf, toward-crown direction, uf; this is a cyclic order
            // of the cross product, so when e1Temp is perpendicular to uf the frame is
            // right-handed and orthonormal.
            myReferenceSystem.Set(e3Temp, e1Temp, e2Temp, Porigin);

            // From here P1, P2 and Cprimo are local coordinates, which is the space
            // AddCloisterFuso1 meshes in.
            P1 = myReferenceSystem.GetVector3InLocalReferenceSystem(P1);
            P2 = myReferenceSystem.GetVector3InLocalReferenceSystem(P2);
            Cprimo = myReferenceSystem.GetVector3InLocalReferenceSystem(Cprimo);

            // Zero shifts leave both arches exactly where GetPointsInArchCloisterVault samples
            // them.
            Vector3 w1 = Vector3.Zero; //Spostamento centro I arco
            Vector3 w2 = Vector3.Zero; //Spostamento centro II arco

            AddCloisterFuso1(ct, ref tempSortedElements, parentKey, parentTypeElem, KeyGroup,
                MaterialVaultKey, MaterialKey, myReferenceSystem,
                P1, P2, Cprimo, w1, w2, uf, fc, quadLengthMax, Zlevels, ThicknessLaw, ThicknessBase,
                ThicknessKey, IsRestrained, HasPiedritti, PiedrittiT, PiedrittiH, ParentEdge1,
                ParentEdge2, true);
        }
        /// <summary>
        /// Meshes one strip in local coordinates. The left arch (P1 side) and the right arch (P2
        /// side) are sampled at the shared heights, and each arch point yields a ray parallel to
        /// P1-P2 and a plane perpendicular to it. Row i of quads lies between rays i and i+1 over
        /// planes i+1 to nDiv2-i-1, so each row has two quads fewer than the one below. The two
        /// gaps at the row ends are closed with three-node Vertex elements, and every element gets
        /// its own freshly created nodes.
        /// </summary>
        private static void AddCloisterFuso1(
        CancellationToken ct,
        ref SortedList<int, Element> tempSortedElements, 
        int parentKey, ElementTypeEnum parentTypeElem, 
        int keyGroup, int materialVaultKey, int materialPiedrittiKey,
        ReferenceSystem ReferenceSystem, Vector3 P1, Vector3 P2, Vector3 Cprimo,
        Vector3 w1, Vector3 w2, Vector3 uf, float fc, float quadLengthMax,
        List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey,
        bool IsRestrained, bool HasPiedritti,
        float PiedrittiT, float PiedrittiH,
        int ParentEdge1, int ParentEdge2,
        bool BuilVertexInC = true)
        {
            Vector3 Porigin = (P1 + P2) / 2;

            ReferenceSystem rseta1, rseta2;

            // Each base corner's distance to the crown is the span passed to
            // GetNormalCrossCilindrica for normals on that corner's arch.
            float distCprimo1 = (P1 - Cprimo).Length();
            float distCprimo2 = (P2 - Cprimo).Length();

            // The left arch is sampled without the crown point, while the right one may end with
            // it (LastPointIsC), so the right list can hold one point more; the second loop below
            // reads it at index nDiv.
            SortedList<float, Vector3> pointsInArchIndex = GetPointsInArchCloisterVault(ct, P1, P2, Cprimo, w1, uf, fc, Zlevels, true, false, out rseta1);
            SortedList<float, Vector3> pointsInArchIndex2 = GetPointsInArchCloisterVault(ct, P1, P2, Cprimo, w2, uf, fc, Zlevels, false, true, out rseta2);

            // nDiv left-arch points give nDiv rows of quads, and nDiv2 bounds the plane indices
            // used for the row ends.
            int nDiv = pointsInArchIndex.Count;
            int nDiv2 = nDiv * 2;

            float[] myThickness = new float[4];
            Vector3[] normals4 = new Vector3[4];

            // Keys continue after the list's current count and are taken with ++nodekeyTemp, so
            // nodes, quads, restraints and Vertex elements share one increasing sequence.
            int nodekeyTemp = tempSortedElements.Count;

            Ray myRay, myRayTemp;
            Vector4 myPlane, expandedPlane;

            // uf2 = uf × edge direction is perpendicular to both uf and the edge, and
            // SemilateroMax is Cprimo's distance from the base line along it. Example: edge
            // (-3,0,0) to (3,0,0), Cprimo (0,1,0), uf along Z give uf2 (0,1,0) and SemilateroMax
            // 1.
            Vector3 P1temp = Vector3.Normalize(P2 - P1);
            Vector3 uf2 = Vector3.Cross(uf, P1temp);
            float SemilateroMax = Abs(Vector3.Dot(Cprimo - P1, uf2));

            int cntDiv = 0;
            SortedList<int, Ray> myRayAllX = [];
            SortedList<int, Vector4> myPlaneAllX = [];

            // Entries 0 to nDiv-1 come from the left arch, bottom to top; each plane passes
            // through its point and contains uf2 and uf, so it is perpendicular to the edge.
            for (int i = 0; i < nDiv; i++)
            {
                myRay = new Ray(pointsInArchIndex.Values[i], P1temp);
                myPlane = GetPlane(pointsInArchIndex.Values[i], pointsInArchIndex.Values[i] + uf2, pointsInArchIndex.Values[i] + uf);

                myRayAllX.Add(cntDiv, myRay);
                myPlaneAllX.Add(cntDiv++, myPlane);
            }
            // Entries nDiv to 2·nDiv come from the right arch read top down, so plane 2·nDiv-k
            // belongs to right-arch point k. The loop reads index nDiv, so the right arch must
            // hold at least nDiv+1 points, or Values[i] throws.
            for (int i = nDiv; i >= 0; i--)
            {
                myRay = new Ray(pointsInArchIndex2.Values[i], P1temp);
                myPlane = GetPlane(pointsInArchIndex2.Values[i], pointsInArchIndex2.Values[i] + uf2, pointsInArchIndex2.Values[i] + uf);

                myRayAllX.Add(cntDiv, myRay);
                myPlaneAllX.Add(cntDiv++, myPlane);
            }


            // myRay runs through the crown along the edge and, together with myReferenceSystem
            // (edge, uf×edge, uf at the edge midpoint), is passed to GetNormalCloisterCilindrica
            // for every corner that is not on an end arch.
            myRay = new Ray(Cprimo, P1temp);
            ReferenceSystem myReferenceSystem = new();
            Vector3 e1Temp = Vector3.Normalize(P2 - P1);
            Vector3 e2Temp = Vector3.Cross(uf, e1Temp);

            myReferenceSystem.Set(e1Temp, e2Temp, uf, Porigin);

            int[] qKeys = new int[4];

            for (int i = 0; i < nDiv; i++)
            {
                // Example: with nDiv 3 (nDiv2 6), row 0 has j from 1 to 4 (four quads), row 1 has
                // j 2 and 3 (two quads), and row 2 has none, leaving only its two Vertex triangles
                // meeting at plane 3.
                int start = i + 1;
                int end = nDiv2 - i - 1;
                for (int j = start; j < end; j++)
                {

                    Vector3 myPoint1;
                    Vector3 myPoint2;
                    Vector3 myPoint3;
                    Vector3 myPoint4;

                    // Corners are ray i/plane j, ray i/plane j+1, ray i+1/plane j+1, ray i+1/plane
                    // j, so every quad is wound the same way.
                    expandedPlane = myPlaneAllX[j];
                    myRayTemp = myRayAllX[i];
                    FindIntersectionRayAndPlane(expandedPlane, myRayTemp, out myPoint1);
                    normals4[0] = GetNormalCloisterCilindrica(
                        SemilateroMax, fc,
                        myPoint1, myRay, expandedPlane, myReferenceSystem);

                    myThickness[0] = GetThicknessVault(
                        ThicknessBase, ThicknessKey, normals4[0], ThicknessLaw);
                    // Normal and thickness are worked out in local space; then the point is mapped
                    // to global with the caller's frame, the normal is rotated likewise, and the
                    // node moves half its thickness along that normal.
                    myPoint1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(myPoint1);
                    normals4[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals4[0]);
                    myPoint1 += normals4[0] * myThickness[0] / 2;
                    Node nperiTemp = new(++nodekeyTemp, myPoint1);
                    tempSortedElements.Add(nodekeyTemp, nperiTemp);
                    qKeys[0] = nodekeyTemp;

                    expandedPlane = myPlaneAllX[j + 1];
                    FindIntersectionRayAndPlane(expandedPlane, myRayTemp, out myPoint2);
                    normals4[1] = GetNormalCloisterCilindrica(
                        SemilateroMax, fc,
                        myPoint2, myRay, expandedPlane, myReferenceSystem);
                    myThickness[1] = GetThicknessVault(
                        ThicknessBase, ThicknessKey, normals4[1], ThicknessLaw);
                    myPoint2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(myPoint2);
                    normals4[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals4[1]);
                    myPoint2 += normals4[1] * myThickness[1] / 2;
                    nperiTemp = new Node(++nodekeyTemp, myPoint2);
                    tempSortedElements.Add(nodekeyTemp, nperiTemp);
                    qKeys[1] = nodekeyTemp;

                    // The upper ray i+1 is used for corners 3 and 4, first with plane j+1 and then
                    // with plane j.
                    myRayTemp = myRayAllX[i + 1];
                    FindIntersectionRayAndPlane(expandedPlane, myRayTemp, out myPoint3);
                    // The last quad's corner 3 lies on the right arch (plane nDiv2-i-1), so it
                    // takes that arch's normal from GetNormalCrossCilindrica instead of the
                    // cloister normal.
                    if (j == end - 1)
                    {
                        normals4[2] = GetNormalCrossCilindrica(
                            distCprimo2, fc,
                            myPoint3, rseta2);
                    }
                    else
                    {
                        normals4[2] = GetNormalCloisterCilindrica(
                            SemilateroMax, fc,
                            myPoint3, myRay, expandedPlane, myReferenceSystem);
                    }
                    myThickness[2] = GetThicknessVault(
                        ThicknessBase, ThicknessKey, normals4[2], ThicknessLaw);
                    myPoint3 = ReferenceSystem.GetVector3InGlobalReferenceSystem(myPoint3);
                    normals4[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals4[2]);
                    myPoint3 += normals4[2] * myThickness[2] / 2;
                    nperiTemp = new Node(++nodekeyTemp, myPoint3);
                    tempSortedElements.Add(nodekeyTemp, nperiTemp);
                    qKeys[2] = nodekeyTemp;

                    expandedPlane = myPlaneAllX[j];
                    FindIntersectionRayAndPlane(expandedPlane, myRayTemp, out myPoint4);
                    // Likewise, the first quad's corner 4 lies on the left arch (plane i+1) and
                    // takes the left arch normal with span distCprimo1.
                    if (j == start)
                    {
                        normals4[3] = GetNormalCrossCilindrica(
                            distCprimo1, fc,
                            myPoint4, rseta1);
                    }
                    else
                    {
                        normals4[3] = GetNormalCloisterCilindrica(
                            SemilateroMax, fc,
                            myPoint4, myRay, expandedPlane, myReferenceSystem);
                    }
                    myThickness[3] = GetThicknessVault(
                        ThicknessBase, ThicknessKey, normals4[3], ThicknessLaw);
                    myPoint4 = ReferenceSystem.GetVector3InGlobalReferenceSystem(myPoint4);
                    normals4[3] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals4[3]);
                    myPoint4 += normals4[3] * myThickness[3] / 2;
                    nperiTemp = new Node(++nodekeyTemp, myPoint4);
                    tempSortedElements.Add(nodekeyTemp, nperiTemp);
                    qKeys[3] = nodekeyTemp;

                    // The quad is created through the plugin manager from the four keys with
                    // per-corner normals and thicknesses, and its geometry is then set from the
                    // node objects read back by key.
                    Quad QuadCurvo = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, keyGroup, materialVaultKey,
                        qKeys[0], qKeys[1], qKeys[2], qKeys[3],
                        normals4[0], normals4[1], normals4[2], normals4[3], myThickness[0], myThickness[1], myThickness[2], myThickness[3]);

                    List<Node> tempNodes = [];
                    tempSortedElements.TryGetValue(qKeys[0], out Element myElem);
                    tempNodes.Add(myElem.GetAs<Node>());
                    tempSortedElements.TryGetValue(qKeys[1], out myElem);
                    tempNodes.Add(myElem.GetAs<Node>());
                    tempSortedElements.TryGetValue(qKeys[2], out myElem);
                    tempNodes.Add(myElem.GetAs<Node>());
                    tempSortedElements.TryGetValue(qKeys[3], out myElem);
                    tempNodes.Add(myElem.GetAs<Node>());
                    // A true result from SetGeometry only triggers a warning naming the vault key;
                    // the quad is still added.
                    if (QuadCurvo.SetGeometry(tempNodes, false, false))
                    {
                        EventLoggerAndDebug.MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of cloister vault " + parentKey.ToString() + ".", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK);
                    }
                    // The quad takes the key right after its fourth node.
                    tempSortedElements.Add(++nodekeyTemp, QuadCurvo);

                    // Row 0 is the base row. Its bottom edge (corners 0 and 1) gets the optional
                    // line restraint tagged ParentEdge1, with both normals flipped and a size 1.2
                    // times the larger of the two thicknesses.
                    if ((i == 0) && (IsRestrained))
                    {
                        GeometryLineRestraint grestr = new(
                            parentKey, parentTypeElem,
                            ParentEdge1,
                            tempNodes[0].Point, tempNodes[1].Point,
                            qKeys[0], qKeys[1],
                            Max(myThickness[0], myThickness[1]) * 1.2f, 30, HorizzontalAlignmentEnum.Left);
                        grestr.SetNormal(0, -normals4[0]);
                        grestr.SetNormal(1, -normals4[1]);
                        
                        tempSortedElements.Add(++nodekeyTemp, grestr);
                    }

                    // AddPiedritto works on the same two base nodes and advances nodekeyTemp by
                    // reference. The offset (PiedrittiT - ThicknessBase)/2 is, for example, 0.1
                    // for PiedrittiT 0.5 and ThicknessBase 0.3.
                    if ((i == 0) && (HasPiedritti))
                    {
                        AddPiedritto(
                            ref tempSortedElements, ref nodekeyTemp,
                            parentKey, parentTypeElem,
                            keyGroup, materialPiedrittiKey,
                            uf, qKeys[0], qKeys[1], normals4[0], normals4[1],
                            PiedrittiT, PiedrittiH, quadLengthMax, ParentEdge1,
                            FaceEnum.Face1, (PiedrittiT - ThicknessBase) / 2);
                    }
                }

                //Vertici

                bool bbTemp = true;
                // The top row's Vertex pair is skipped only when BuilVertexInC is false;
                // AddCloisterFuso always passes true.
                if(i==nDiv -1)
                {
                    bbTemp = BuilVertexInC;
                }
                if(bbTemp)
                {
                    int pEdge = 0;
                    // k = 0 closes the left end of the row (planes start-1 and start, tagged
                    // ParentEdge1) and k = 1 the right end (planes end and end+1, tagged
                    // ParentEdge2). Each triangle uses the same ray-plane crossings as two corners
                    // of the nearest quad.
                    for (int k = 0; k < 2; k++)
                    {
                        if (k == 0)
                        {
                            expandedPlane = myPlaneAllX[start - 1];
                            myRayTemp = myRayAllX[i];
                            pEdge = ParentEdge1;
                        }
                        else
                        {
                            expandedPlane = myPlaneAllX[end];
                            myRayTemp = myRayAllX[i];
                            pEdge = ParentEdge2;
                        }

                        // The base corner that sits on an end arch takes GetNormalCrossCilindrica:
                        // plane start-1 on the left, plane end+1 on the right. The other base
                        // corner takes the cloister normal.
                        FindIntersectionRayAndPlane(expandedPlane, myRayTemp, out Vector3 myPoint1);
                        if (k == 0)
                        {
                            normals4[0] = GetNormalCrossCilindrica(
                                distCprimo1, fc,
                                myPoint1, rseta1);
                        }
                        else
                        {
                            normals4[0] = GetNormalCloisterCilindrica(
                                SemilateroMax, fc,
                                myPoint1, myRay, expandedPlane, myReferenceSystem);
                        }

                        
                        myThickness[0] = GetThicknessVault(
                            ThicknessBase, ThicknessKey, normals4[0], ThicknessLaw);
                        myPoint1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(myPoint1);
                        normals4[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals4[0]);
                        myPoint1 += normals4[0] * myThickness[0] / 2;
                        Node nperiTemp = new(++nodekeyTemp, myPoint1);
                        tempSortedElements.Add(nodekeyTemp, nperiTemp);
                        qKeys[0] = nodekeyTemp;


                        if (k == 0)
                        {
                            expandedPlane = myPlaneAllX[start];
                        }
                        else
                            expandedPlane = myPlaneAllX[end + 1];

                        FindIntersectionRayAndPlane(expandedPlane, myRayTemp, out Vector3 myPoint2);
                        if (k == 0)
                        {
                            normals4[1] = GetNormalCloisterCilindrica(
                                SemilateroMax, fc,
                                myPoint2, myRay, expandedPlane, myReferenceSystem);
                        }
                        else
                        {
                            normals4[1] = GetNormalCrossCilindrica(
                                distCprimo2, fc,
                                myPoint2, rseta2);
                        }
                        myThickness[1] = GetThicknessVault(
                            ThicknessBase, ThicknessKey, normals4[1], ThicknessLaw);
                        myPoint2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(myPoint2);
                        normals4[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals4[1]);
                        myPoint2 += normals4[1] * myThickness[1] / 2;
                        nperiTemp = new Node(++nodekeyTemp, myPoint2);
                        tempSortedElements.Add(nodekeyTemp, nperiTemp);
                        qKeys[1] = nodekeyTemp;

                        if (k == 0)
                        {
                            expandedPlane = myPlaneAllX[start];
                        }
                        else
                            expandedPlane = myPlaneAllX[end];

                        // Both triangles put their third corner on the upper ray i+1, on the plane
                        // shared with the end quad.
                        myRayTemp = myRayAllX[i + 1];

                        FindIntersectionRayAndPlane(expandedPlane, myRayTemp, out Vector3 myPoint3);
                        if (k == 0)
                        {
                            // On the top row the upper corner is at crown height and uses uf as
                            // its normal; lower rows use the end arch's normal.
                            if (i == nDiv - 1)
                            {
                                normals4[2] = uf;
                            }
                            else
                                normals4[2] = GetNormalCrossCilindrica(
                                    distCprimo1, fc,
                                    myPoint3, rseta1);
                        }
                        else
                        {
                            if (i == nDiv - 1)
                            {
                                normals4[2] = uf;
                            }
                            else
                                normals4[2] = GetNormalCrossCilindrica(
                                    distCprimo2, fc,
                                    myPoint3, rseta2);
                        }
                        myThickness[2] = GetThicknessVault(
                            ThicknessBase, ThicknessKey, normals4[2], ThicknessLaw);
                        myPoint3 = ReferenceSystem.GetVector3InGlobalReferenceSystem(myPoint3);
                        normals4[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals4[2]);
                        myPoint3 += normals4[2] * myThickness[2] / 2;
                        nperiTemp = new Node(++nodekeyTemp, myPoint3);
                        tempSortedElements.Add(nodekeyTemp, nperiTemp);
                        qKeys[2] = nodekeyTemp;

                        // The triangle's keys, normals and thicknesses sit in slots 0 to 2 of the
                        // shared arrays, and the node list given to SetGeometry holds those three
                        // nodes.
                        Vertex VertexQuad = new(parentKey, parentTypeElem, materialVaultKey, qKeys, normals4, myThickness);

                        List<Node> tempNodesV = [];
                        tempSortedElements.TryGetValue(qKeys[0], out Element myElem);
                        tempNodesV.Add(myElem.GetAs<Node>());
                        tempSortedElements.TryGetValue(qKeys[1], out myElem);
                        tempNodesV.Add(myElem.GetAs<Node>());
                        tempSortedElements.TryGetValue(qKeys[2], out myElem);
                        tempNodesV.Add(myElem.GetAs<Node>());

                        VertexQuad.SetGeometry(tempNodesV, true);

                        tempSortedElements.Add(++nodekeyTemp, VertexQuad);

                        // On the base row each end triangle gets its own restraint and
                        // AddPiedritto along its bottom edge, tagged with that end's edge index.
                        if ((i == 0) && (IsRestrained))
                        {
                            GeometryLineRestraint grestr = new(
                                parentKey, parentTypeElem,
                                pEdge,
                                tempNodesV[0].Point, tempNodesV[1].Point,
                                qKeys[0], qKeys[1],
                                Max(myThickness[0], myThickness[1]) * 1.2f, 30, HorizzontalAlignmentEnum.Left);
                            grestr.SetNormal(0, -normals4[0]);
                            grestr.SetNormal(1, -normals4[1]);

                            tempSortedElements.Add(++nodekeyTemp, grestr);
                        }

                        if ((i == 0) && (HasPiedritti))
                        {
                            AddPiedritto(
                            ref tempSortedElements, ref nodekeyTemp,
                            parentKey, parentTypeElem,
                            keyGroup, materialPiedrittiKey,
                            uf, qKeys[0], qKeys[1], normals4[0], normals4[1],
                            PiedrittiT, PiedrittiH, quadLengthMax, pEdge,
                            FaceEnum.Face1, (PiedrittiT - ThicknessBase)/ 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frame of one end arch: the origin is the crown Cprimo, the first axis points to P1
        /// (left) or P2 (right), the third is uf and the second is uf × first. Lprimo is that
        /// corner's distance to Cprimo; for example, P1 (-3,0,0) and Cprimo (0,1,0) give 3.16.
        /// </summary>
        private static ReferenceSystem GetReferenceSystemInArchCloisterVault(
            Vector3 P1, Vector3 P2, Vector3 Cprimo,
            Vector3 uf, bool IsArchLeft, out float Lprimo)
        {
            ReferenceSystem r = new();
            Vector3 e1temp, e2temp, e3temp, origin;
            if (IsArchLeft)
            {
                Lprimo = (P1 - Cprimo).Length();
                e1temp = Vector3.Normalize((P1 - Cprimo));
                origin = Cprimo;
            }
            else
            {
                Lprimo = (P2 - Cprimo).Length();
                e1temp = Vector3.Normalize((P2 - Cprimo));
                origin = Cprimo;
            }

            e3temp = uf;
            e2temp = Vector3.Cross(e3temp, e1temp);

            r.Set(e1temp, e2temp, e3temp, origin);
            return r;
        }
        /// <summary>
        /// Samples one end arch as a quarter ellipse of half-span Lprimo and rise fc at the given
        /// heights, shifts each point by w, and returns the points sorted by Z. A last point within
        /// 0.1 of the crown C is dropped, and on the arch with LastPointIsC it is replaced by C. rs
        /// returns the arch frame for later normal evaluation.
        /// </summary>
        private static SortedList<float, Vector3> GetPointsInArchCloisterVault(CancellationToken ct, Vector3 P1, Vector3 P2, Vector3 Cprimo,
            Vector3 w, Vector3 uf, float fc, List<float> Zlevels,
            bool IsArchLeft, bool LastPointIsC, out ReferenceSystem rs)
        {
            // TakeWhile cuts at the first level above fc, so any values after it are lost even if
            // they are lower.
            Zlevels = Zlevels.TakeWhile(z => z <= fc).ToList(); // Keep the leading values not greater than fc
            ReferenceSystem myReferenceSystem =
                GetReferenceSystemInArchCloisterVault(
                    P1, P2, Cprimo, uf, IsArchLeft, out float LprimoTemp);
            rs = myReferenceSystem;
            GetPointsInEllipseFromZlevels(
                LprimoTemp, fc, Zlevels, myReferenceSystem.Origin,
                myReferenceSystem.e1, myReferenceSystem.e2, myReferenceSystem.e3,
                out SortedList<float, Vector3> pointsInArchIndexTemp);

            SortedList<float, Vector3> pointsInArchIndex = [];
            for (int i = 0; i < pointsInArchIndexTemp.Values.Count; i++)
            {
                Vector3 shifted = pointsInArchIndexTemp.Values[i];
                // w moves the whole arch; AddCloisterFuso passes zero vectors for both arches.
                shifted += w;
                // Z is the key, so two points of equal Z would make SortedList.Add throw
                // ArgumentException; the order of Values is ascending Z.
                pointsInArchIndex.Add(shifted.Z, shifted);
            }

            // C is the point fc above the crown along uf. Its Z is then replaced by the ellipse
            // height at C's local X, which is fc when that X is 0.
            Vector3 C = myReferenceSystem.Origin + fc * uf;
            Vector3 CInLocal = myReferenceSystem.GetVector3InLocalReferenceSystem(C);
            C.Z = fc * UtilityLibrary.Matematics.Operations.sqrt(
                1-UtilityLibrary.Matematics.Operations.sq(CInLocal.X/LprimoTemp)
                );
            
            //Replace the last point with C when they nearly coincide
            if ((pointsInArchIndex.Values.Last()-C).Length()<0.1)
            {
                // Removing by the last value's Z drops the top sample, and C is added only if its
                // Z is not already a key, avoiding a duplicate-key exception.
                pointsInArchIndex.Remove(pointsInArchIndex.Values.Last().Z);
                if(LastPointIsC && !pointsInArchIndex.ContainsKey(C.Z))
                    pointsInArchIndex.Add(C.Z, C);
            }
            return pointsInArchIndex;
        }

        /// <summary>
        /// Builds the whole Specchio vault from four corner nodes and returns the new elements in a
        /// fresh list. Corners are read from AllCollections and raised by PiedrittiH along +Z when
        /// HasPiedritti is set. One level list is computed and shared by four AddSpecchioFuso calls
        /// for sides 0-1, 1-2, 2-3 and 3-0; AddSpecchioTop then adds the top. Any exception is
        /// logged, and the elements built before it are still returned.
        /// </summary>
        public static SortedList<int, Element> AddSpecchio(
        CancellationToken ct,
        ref ModelLibrary.Collections AllCollections, SpecchioVault myVault)
        {
            SortedList<int, Element> tempSortedElements = [];
            try
            {
                
            
                Vector3[] P = new Vector3[4];
                // Up is fixed to global +Z rather than taken from the vault's reference system.
                Vector3 uf = Vector3.UnitZ;
                float HPiedritti = 0;
                if (myVault.HasPiedritti)
                    HPiedritti = myVault.PiedrittiH;

                //Setting base points
                for (int i = 0; i < 4; i++)
                    P[i] = AllCollections.Nodes.Get(myVault.NodeKeys[i]).GetAs<Node>().Point + HPiedritti * uf;

                // The shared QuadLengthMax applies unless the vault has customised geometry with
                // its own limit.
                float quadLengthMax = QuadLengthMax;
                if (myVault.IsGeometryCustomized)
                    quadLengthMax = myVault.QuadLengthMax;

                //Setting Zlevels
                List<float> Zlevels = GetSpecchioZlevelList(
                    P, uf, HPiedritti,
                    myVault.dR, myVault.Alfa, myVault.Freccia, quadLengthMax,
                    out Vector3 Cprimo, out float R1, out float R3);

                // Before P come the two corner indices of the side, wrapping from 3 to 0 on the
                // last call. The final pair repeats the side index, which also selects the
                // IsRestrained flag.
                AddSpecchioFuso(ct, ref tempSortedElements, myVault.Key, myVault.TypeElem,
                        myVault.LayerKey, myVault.MaterialVaultKey, myVault.MaterialKey,
                        0, 1, P,R1,R3,
                        myVault.ReferenceSystem,
                        myVault.Freccia, uf, Zlevels, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                        myVault.IsRestrained[0], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH, quadLengthMax,
                        0, 0);
                AddSpecchioFuso(ct, ref tempSortedElements, myVault.Key, myVault.TypeElem,
                        myVault.LayerKey, myVault.MaterialVaultKey, myVault.MaterialKey,
                        1, 2, P, R1, R3, myVault.ReferenceSystem,
                        myVault.Freccia, uf, Zlevels, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                        myVault.IsRestrained[1], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH, quadLengthMax,
                        1, 1);
                AddSpecchioFuso(ct, ref tempSortedElements, myVault.Key, myVault.TypeElem,
                        myVault.LayerKey, myVault.MaterialVaultKey, myVault.MaterialKey,
                        2, 3,  P, R1, R3, myVault.ReferenceSystem,
                        myVault.Freccia, uf, Zlevels, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                        myVault.IsRestrained[2], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH, quadLengthMax,
                        2, 2);
                AddSpecchioFuso(ct, ref tempSortedElements, myVault.Key, myVault.TypeElem,
                        myVault.LayerKey, myVault.MaterialVaultKey, myVault.MaterialKey,
                        3, 0, P, R1, R3, myVault.ReferenceSystem,
                        myVault.Freccia, uf, Zlevels, myVault.ThicknessLaw, myVault.ThicknessBase, myVault.ThicknessKey,
                        myVault.IsRestrained[3], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH, quadLengthMax,
                        3, 3);
                
                // The top receives ThicknessKey as its thickness, along with R1, R3 and the rise.
                AddSpecchioTop(ct, ref tempSortedElements, myVault.Key, myVault.TypeElem,
                        myVault.LayerKey, myVault.MaterialVaultKey, P,R1,R3, myVault.Freccia,
                        uf, myVault.ThicknessKey, quadLengthMax);
            }
            catch (Exception ex)
            {
                // The message and stack trace go to the log as critical; nothing is rethrown, so
                // the caller gets the partial list.
                EventLoggerAndDebug.Logger.Log(
                    "Error in VaultMesher>AddSpecchio: " + ex.Message + " Stack:" + ex.StackTrace, EventLoggerAndDebug.DebugLevel.Critical);
            }
            return tempSortedElements;
        }


        /// <summary>
        /// Computes the Specchio height levels. Cprimo is where the diagonals P0-P2 and P1-P3
        /// cross. R1 and R3 are the semi-axes of an ellipse derived from dR, tan(Alfa) and the rise
        /// fc, and R2 is the offset at which that ellipse reaches height fc.
        /// GetPointsInEllipseEquiSpaced samples it from angle 0 up to that point, and repeated
        /// values are dropped.
        /// </summary>
        private static List<float> GetSpecchioZlevelList(Vector3[] P, Vector3 uf, float Hpiedritti,
                                                         float dR, float Alfa, float fc, float quadLengthMax,
                                                         out Vector3 Cprimo, out float R1, out float R3)
        {
            List<float> zlevelList = [];
            // If the diagonals do not cross, the message is shown and logged and the method
            // continues with the out value the call produced.
            if (!UtilityLibrary.Matematics.Operations.FindIntersectionTwoLines(P[0], P[2], P[1], P[3],
                out Cprimo, IntervalEnum.NotIncluded, IntervalEnum.NotIncluded, -1))
            {
                string error_message = "Error 100 in VaultMesher>GetSpecchioZlevelList: Unable to find Cprimo";

                EventLoggerAndDebug.MessageBoxWindow.Show(error_message, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                EventLoggerAndDebug.Logger.Log(error_message, EventLoggerAndDebug.DebugLevel.Critical);
            }
            // Example: dR 1, tan(Alfa) 1, fc 1 give R1 = 2/3, R2 = 1/3 and R3 = 2/√3 ≈ 1.155, and
            // (R2/R1)² + (fc/R3)² = 0.25 + 0.75 = 1. With t = dR·tan(Alfa), that sum is (t² +
            // 2t·fc + fc²)/(t + fc)², which is 1 in general, so (R2, fc) always lies on the
            // ellipse.
            R1 = (dR * tan(Alfa) + fc) * dR / (2 * dR * tan(Alfa) + fc);
            float R2;
            R2 = UtilityLibrary.Matematics.Operations.sq(dR) * tan(Alfa) / (2 * dR * tan(Alfa) + fc);
            R3 = ((dR * tan(Alfa) + fc) * sqrt(fc) / sqrt(2 * dR * tan(Alfa) + fc));

            // tetaFStep is the ellipse angle of the point (R2, fc), so sampling ends at height fc.
            float tetaFStep = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromPoint(R1, R3, R2, fc);

            List<float> subList = GetPointsInEllipseEquiSpaced(R1, R3, quadLengthMax, 0, tetaFStep);
            for (int i = 0; i < subList.Count; i++)
            {
                // Repeats are skipped with a linear Contains check, keeping first-seen order; the
                // list later keys points by Z, where duplicates would throw.
                if (!zlevelList.Contains(subList[i]))
                {
                    zlevelList.Add(subList[i]);
                }
            }
            return zlevelList;
        }
        
    }
}
