/*
 * Builds finite-element meshes for two vault shapes and returns the elements in a key-ordered
 * list. AddCross1 first checks the springing quadrilateral P1..P4. It then traces two elliptical
 * arcs from the diagonal intersection toward P1 and P2 and turns them into a fan of generatrix
 * rays and vertical cutting planes. It intersects these strip by strip to create nodes, quads and
 * corner triangles, calls AddArcoPerimetrale for each strip, and ties arch and shell together with
 * internal constraints. AddDomical reads eight boundary nodes, derives two radii and a level list,
 * and builds four pendentive sectors rotated by 90 degrees each.
 */
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects;
using Objects.ComputationalElements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Meshes one cross-vault field over P1..P4 with rise fc along uf. The geometry is worked
        /// out in a local frame and mapped to global through ReferenceSystem. Elements are appended
        /// to tempSortedElements, whose count seeds the key counter. The mesh is only built when fq
        /// equals fc; otherwise the method ends after the input checks.
        /// </summary>
        private static void AddCross1(System.Threading.CancellationToken ct, ref SortedList<int, Element> tempSortedElements,
            int parentKey, ElementTypeEnum parentTypeElem,
            int keyGroup, int materialKey, ReferenceSystem ReferenceSystem,
            bool HasTruss, int MaterialSteelKey,
            Vector3 P1, Vector3 P2, Vector3 P3, Vector3 P4, Vector3 uf, float fc, float fq,
            float quadLengthMax, List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey,
            bool HasPiedritti, float PiedrittiH, float PiedrittiT,
            float arcoW, float arcoThicknessBase, float arcoThicknessKey,
            bool arcoIsRestrainedAtNode1, bool arcoIsRestrainedAtNode2,
            int ParentEdge1, int ParentEdge2,
            bool BuilVertexInC = true,
            bool ArcoIsIntradossato = false)
        {
            // Each check shows a message box and logs an error. None of them returns, so the code
            // below runs with the same inputs.
            if (fc <= 0)
            {
                string strMessage = "Error in VaultMesher>AddCross1: Error fc= " + fc + " ≤ 0";
                MessageBoxWindow.Show(strMessage, UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Logger.Log(strMessage, DebugLevel.Error);
            }
            if (fc > fq)
            {
                string strMessage = "Error in VaultMesher>AddCross1: Error fc = " + fc + " > fq = " + fq;
                MessageBoxWindow.Show(strMessage, UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Logger.Log(strMessage, DebugLevel.Error);
            }
            // P4 must lie in the plane through P1, P2 and P3, the springing plane of the vault.
            if (!UtilityLibrary.Matematics.Operations.IsPointInPlane(UtilityLibrary.Matematics.Operations.GetPlane(P1, P2, P3), P4))
            {
                string strMessage = "Error in VaultMesher>AddCross1: Unable to find piano di imposta";
                MessageBoxWindow.Show(strMessage, UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Logger.Log(strMessage, DebugLevel.Error);
            }
            // L1 is the midpoint of edge P1-P2. It is the origin of the frame built later and the
            // target of the ray from C2primo.
            Vector3 L1 = (P1 + P2) / 2f;
            Vector3 C2primo = new Vector3();
            // C2primo is where diagonals P1-P3 and P2-P4 cross. Lifting it by fc along uf gives
            // the crown point P.
            if (!UtilityLibrary.Matematics.Operations.FindIntersectionTwoLines(P1, P3, P2, P4, out C2primo))
            {
                string strMessage = "Error in VaultMesher>AddCross1: Unable to find Cprimo";
                MessageBoxWindow.Show(strMessage, UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Logger.Log(strMessage, DebugLevel.Error);
            }

            // Every new element takes ++nodeKey, so the first key is Count+1. SortedList.Add
            // throws on a key already present, so existing keys must stay below Count+1.
            int nodeKey = tempSortedElements.Count;

            float[] thicknessOutput = new float[4];
            Vector3[] normalOutput = new Vector3[4];

            // uf is normalized so that fc becomes a true length along it.
            uf.Normalize();
            Vector3 P = C2primo + fc * uf;

            // 1. Profilo longitudinale

            Zlevels = Zlevels.TakeWhile(z => z <= fc).ToList();

            Vector3 P2ProgettoPrimoOrigin, P2ProgettoPrimoEx, P2ProgettoPrimoEy, P2ProgettoPrimoEz;

            // Local frame at C2primo: Ex points toward P1 and Ez is uf. The quarter ellipse with
            // horizontal semi-axis a1 and vertical semi-axis fc rises from P1 to the crown above
            // C2primo.
            float a1 = (P1 - C2primo).Length();

            P2ProgettoPrimoEx = Vector3.Normalize(P1 - C2primo);
            P2ProgettoPrimoEz = uf;
            P2ProgettoPrimoEy = Vector3.Cross(P2ProgettoPrimoEz, P2ProgettoPrimoEx);
            P2ProgettoPrimoOrigin = C2primo;

            ReferenceSystem ReferenceSystemP2primo = new ReferenceSystem();

            ReferenceSystemP2primo.Set(P2ProgettoPrimoEx, P2ProgettoPrimoEy, P2ProgettoPrimoEz,
                                       P2ProgettoPrimoOrigin);

            // Zlevels has already been cut at the first level above fc, so it is expected in
            // ascending order. The returned points are keyed by float, and later code reads them
            // by position through Values.
            UtilityLibrary.Matematics.Operations.GetPointsInEllipseFromZlevels(a1, fc, Zlevels, P2ProgettoPrimoOrigin,
                P2ProgettoPrimoEx, P2ProgettoPrimoEy, P2ProgettoPrimoEz,
                out SortedList<float, Vector3> pC2GeneratrixProgetto);


            Vector3 Pc2ProgettoPrimoOrigin, Pc2ProgettoPrimoEx, Pc2ProgettoPrimoEy, Pc2ProgettoPrimoEz;

            // Same construction along the other half-diagonal, toward P2, with semi-axis l1.
            float l1 = (P2 - C2primo).Length();

            Pc2ProgettoPrimoEx = Vector3.Normalize(P2 - C2primo);
            Pc2ProgettoPrimoEz = uf;
            Pc2ProgettoPrimoEy = Vector3.Cross(Pc2ProgettoPrimoEz, Pc2ProgettoPrimoEx);
            Pc2ProgettoPrimoOrigin = C2primo;

            ReferenceSystem ReferenceSystemPc2primo = new ReferenceSystem();

            ReferenceSystemPc2primo.Set(Pc2ProgettoPrimoEx, Pc2ProgettoPrimoEy, Pc2ProgettoPrimoEz,
                                  Pc2ProgettoPrimoOrigin);

            UtilityLibrary.Matematics.Operations.GetPointsInEllipseFromZlevels(l1, fc, Zlevels, Pc2ProgettoPrimoOrigin,
                Pc2ProgettoPrimoEx, Pc2ProgettoPrimoEy, Pc2ProgettoPrimoEz,
                out SortedList<float, Vector3> pC3GeneratrixProgetto);



            // With n points on each arc this gives 2n-2 strips. For example, 4 points per arc
            // gives pCnumber = 3 and 6 strips. Six strips need seven rays, which the fan below
            // supplies: 2*pCnumber+1.
            int numOfPointsOnC2prima = pC2GeneratrixProgetto.Count + pC3GeneratrixProgetto.Count - 2;

            int pCnumber = pC2GeneratrixProgetto.Count - 1;

            // Exact float comparison. For any other fq no element is created.
            if (fq == fc)
            {
                // The generatrix runs from the edge midpoint L1 toward C2primo. bx is half the
                // span of P1-P2 measured across it. For example, if P2-P1 = (4,0,0) and
                // transverseDirection is along X, then bx = 2.
                Vector3 generatrixDirection = Vector3.Normalize(C2primo - L1);
                Vector3 transverseDirection = Vector3.Cross(generatrixDirection, uf);

                float bx = Math.Abs(Vector3.Dot(P2 - P1, transverseDirection)) / 2f;

                // 2. Generatrici Progetto

                int generatrixIndex = 0;
                // Both lists are keyed 0..2*pCnumber. Key pCnumber is the crown, lower keys start
                // on the P1 arc and higher keys on the P2 arc. Plane k and plane 2*pCnumber-k are
                // computed from the same pair of points, so the set is mirrored.
                SortedList<int, Ray> pC2C3GeneratrixProgetto = new SortedList<int, Ray>();
                SortedList<int, Vector4> pC2C3GeneratrixPlanes = new SortedList<int, Vector4>();

                for (int index = 0; index < pCnumber; index++)
                {
                    Ray tempRay = new Ray(pC2GeneratrixProgetto.Values[index], generatrixDirection);

                    // This plane is vertical, since its third point is offset by uf, and it passes
                    // through the two arc points at the same level.
                    Vector4 tempPlane = UtilityLibrary.Matematics.Operations.GetPlane(pC2GeneratrixProgetto.Values[index],
                     pC3GeneratrixProgetto.Values[index], pC2GeneratrixProgetto.Values[index] + uf);

                    pC2C3GeneratrixProgetto.Add(generatrixIndex, tempRay);
                    pC2C3GeneratrixPlanes.Add(generatrixIndex++, tempPlane);
                }

                Ray lastGeneratrixRay = new Ray(P, generatrixDirection);

                // Crown plane through P, parallel to edge P1-P2 and to uf.
                Vector4 lastGeneratrixPlane = UtilityLibrary.Matematics.Operations.GetPlane(P, P + (P1 - P2), P + uf);

                pC2C3GeneratrixProgetto.Add(generatrixIndex, lastGeneratrixRay);
                pC2C3GeneratrixPlanes.Add(generatrixIndex++, lastGeneratrixPlane);

                // The loop descends so the keys keep rising while the rays now start on the P2 arc
                // at decreasing levels.
                for (int index = pCnumber - 1; index >= 0; index--)
                {
                    Ray tempRay = new Ray(pC3GeneratrixProgetto.Values[index], generatrixDirection);

                    Vector4 tempPlane = UtilityLibrary.Matematics.Operations.GetPlane(pC2GeneratrixProgetto.Values[index],
                     pC3GeneratrixProgetto.Values[index],
                     pC2GeneratrixProgetto.Values[index] + uf);

                    pC2C3GeneratrixProgetto.Add(generatrixIndex, tempRay);
                    pC2C3GeneratrixPlanes.Add(generatrixIndex++, tempPlane);
                }


                // 3.1 Generatrici Ellissi Perimetrali

                int tempBUmax = Math.Max(1, (int)Math.Round((double)(arcoW / quadLengthMax)));

                // tempBUmax is at least 1, with Math.Round on arcoW/quadLengthMax. For example,
                // arcoW = 0.6 and quadLengthMax = 0.25 give round(2.4) = 2 and dx = 0.3.
                float dx = arcoW / tempBUmax;


                int pUnumber = 0;
                SortedList<int, Vector4> pC2C3GeneratrixArcoRettoProgettoRight = new SortedList<int, Vector4>();

                // Builds tempBUmax+1 planes through the lowest arc points, shifted along global
                // UnitY by -arcoW up to 0. In the example above the shifts are -0.6, -0.3 and 0.
                for (int index = 0; index <= tempBUmax; index++)
                {
                    Vector4 tempPlane = UtilityLibrary.Matematics.Operations.GetPlane(pC2GeneratrixProgetto.Values[0]
                            - (arcoW - index * dx) * Vector3.UnitY,
                        pC3GeneratrixProgetto.Values[0]
                            - (arcoW - index * dx) * Vector3.UnitY,
                        pC2GeneratrixProgetto.Values[0]
                            - (arcoW - index * dx) * Vector3.UnitY + uf);

                    pC2C3GeneratrixArcoRettoProgettoRight.Add(pUnumber++, tempPlane);
                }


                // 4.1 Cross Vault Mesh

                Ray generatrixUfMidPoint = new Ray(C2primo, Vector3.Normalize(L1 - C2primo));

                // Frame at L1 with Ex along P1->P2. It is passed with generatrixUfMidPoint to the
                // cylinder-normal overload.
                ReferenceSystem P2ProgettoPrimoNew = new ReferenceSystem();
                Vector3 Ex = Vector3.Normalize(P2 - P1);
                Vector3 Ey = Vector3.Cross(uf, Ex);
                P2ProgettoPrimoNew.Set(Ex, Ey, uf, L1);

                // quadKeySlave is a reused buffer for both quads and triangles. The A and B lists
                // gather the elements that the constraints at the end connect.
                int[] quadKeySlave = new int[4];
                Node quadMasterA = null;
                Node quadMasterB = null;
                List<Quad> quadMasterAList = new List<Quad>();
                List<Quad> quadMasterBList = new List<Quad>();
                List<Vertex> quadSlaveAList = new List<Vertex>();
                List<Vertex> quadSlaveBList = new List<Vertex>();

                Vector3 pointP0 = new Vector3();
                Vector3 pointP1 = new Vector3();
                Vector3 pointP2 = new Vector3();
                Vector3 pointP3 = new Vector3();

                // Strip j lies between rays j and j+1.
                for (int j = 0; j < numOfPointsOnC2prima; j++)
                {
                    int start, cond;
                    int step;
                    Vector4 tempPlane;
                    Ray tempRay;

                    // Strips below the crown take planes 0..j-1 ascending; the others take planes
                    // 2*pCnumber down to j+2. With pCnumber = 3, strips 0..5 hold 0, 1, 2, 2, 1
                    // and 0 quads. The diagonal edge of each strip is left to the triangle built
                    // after the loop.
                    if (j < pCnumber)
                    {
                        start = 0;
                        cond = j;
                        step = 1;
                    }
                    else
                    {
                        start = 2 * pCnumber;
                        cond = j + 1;
                        step = -1;
                    }

                    for (int k = start; j < pCnumber ? k < cond : k > cond; k += step)
                    {
                        tempPlane = pC2C3GeneratrixPlanes.Values[k];

                        tempRay = pC2C3GeneratrixProgetto.Values[j];


                        // The corners are taken in order: P0 = plane k on ray j, P1 = plane k on
                        // ray j+1, P2 = the next plane on ray j+1, P3 = the next plane on ray j.
                        UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(tempPlane, tempRay, out pointP0);

                        // The normal is computed in local coordinates on the cylinder of
                        // half-width bx and rise fq. The thickness is then derived from that local
                        // normal.
                        normalOutput[0] = GetNormalCrossCilindrica(bx, fq, pointP0, generatrixUfMidPoint, tempPlane, P2ProgettoPrimoNew);

                        thicknessOutput[0] = GetThicknessVault(ThicknessBase, ThicknessKey, normalOutput[0], ThicknessLaw);

                        // The point and normal are converted to global only after the thickness is
                        // computed, because both calls above need local values.
                        pointP0 = ReferenceSystem.GetVector3InGlobalReferenceSystem(pointP0);
                        normalOutput[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normalOutput[0]);

                        // Every quad creates four new nodes, so adjacent quads do not share node
                        // keys.
                        var node1 = new Node(++nodeKey, pointP0);

                        tempSortedElements.Add(nodeKey, node1);

                        quadKeySlave[0] = nodeKey;

                        tempRay = pC2C3GeneratrixProgetto.Values[j + 1];

                        UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(tempPlane, tempRay, out pointP1);

                        normalOutput[1] = GetNormalCrossCilindrica(bx, fq, pointP1, generatrixUfMidPoint,  tempPlane, P2ProgettoPrimoNew);

                        thicknessOutput[1] = GetThicknessVault(ThicknessBase, ThicknessKey, normalOutput[1], ThicknessLaw);

                        pointP1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(pointP1);
                        normalOutput[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normalOutput[1]);

                        var node2 = new Node(++nodeKey, pointP1);

                        tempSortedElements.Add(nodeKey, node2);

                        quadKeySlave[1] = nodeKey;

                        // The other plane is one step along the loop direction: k+1 going up, k-1
                        // going down.
                        if (j < pCnumber)
                        {
                            tempPlane = pC2C3GeneratrixPlanes.Values[k + 1];
                        }
                        else
                        {
                            tempPlane = pC2C3GeneratrixPlanes.Values[k - 1];
                        }

                        UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(tempPlane, tempRay, out pointP2);

                        // The last quad of a descending strip touches the diagonal toward P2. Its
                        // corner there takes the elliptic normal of that arc instead of the
                        // cylinder normal.
                        if (j >= pCnumber && k == cond + 1)
                        {
                            normalOutput[2] = GetNormalCrossCilindrica(l1, fc, pointP2, ReferenceSystemPc2primo);
                        }
                        else
                        {
                            normalOutput[2] = GetNormalCrossCilindrica(bx, fq, pointP2, generatrixUfMidPoint, tempPlane, P2ProgettoPrimoNew);
                        }

                        thicknessOutput[2] = GetThicknessVault(ThicknessBase, ThicknessKey, normalOutput[2], ThicknessLaw);

                        pointP2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(pointP2);
                        normalOutput[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normalOutput[2]);

                        var node3 = new Node(++nodeKey, pointP2);

                        tempSortedElements.Add(nodeKey, node3);

                        quadKeySlave[2] = nodeKey;

                        tempRay = pC2C3GeneratrixProgetto.Values[j];
                        UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(tempPlane, tempRay, out pointP3);

                        // Likewise, the last quad of an ascending strip has its P3 corner on the
                        // diagonal toward P1.
                        if (j < pCnumber && k == cond - 1)
                        {
                            normalOutput[3] = GetNormalCrossCilindrica(a1, fc, pointP3, ReferenceSystemP2primo);
                        }
                        else
                        {
                            normalOutput[3] = GetNormalCrossCilindrica(bx, fq, pointP3, generatrixUfMidPoint, tempPlane, P2ProgettoPrimoNew);
                        }

                        thicknessOutput[3] = GetThicknessVault(ThicknessBase, ThicknessKey, normalOutput[3], ThicknessLaw);

                        pointP3 = ReferenceSystem.GetVector3InGlobalReferenceSystem(pointP3);
                        normalOutput[3] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normalOutput[3]);

                        var node4 = new Node(++nodeKey, pointP3);

                        tempSortedElements.Add(nodeKey, node4);

                        quadKeySlave[3] = nodeKey;

                        Quad quad = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem,
                            keyGroup, materialKey,
                            quadKeySlave[0], quadKeySlave[1], quadKeySlave[2], quadKeySlave[3],
                            normalOutput[0], normalOutput[1], normalOutput[2], normalOutput[3],
                            thicknessOutput[0], thicknessOutput[1], thicknessOutput[2], thicknessOutput[3]);

                        List<Node> elements = new List<Node>();

                        // The four nodes are read back by key so that SetGeometry receives them in
                        // corner order.
                        tempSortedElements.TryGetValue(quadKeySlave[0], out Element elem);
                        elements.Add(elem.GetAs<Node>());
                        tempSortedElements.TryGetValue(quadKeySlave[1], out elem);
                        elements.Add(elem.GetAs<Node>());
                        tempSortedElements.TryGetValue(quadKeySlave[2], out elem);
                        elements.Add(elem.GetAs<Node>());
                        tempSortedElements.TryGetValue(quadKeySlave[3], out elem);
                        elements.Add(elem.GetAs<Node>());

                        // A true result only raises a warning. The quad is still added below.
                        if (quad.SetGeometry(elements, false, false))
                        {
                            MessageBoxWindow.Show("Warning: Quad is degenerated! Check geometry of cross vault " + parentKey + ".",
                                UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK); ;
                        }

                        // The quad's key follows its four node keys.
                        int quadKey = ++nodeKey;

                        tempSortedElements.Add(quadKey, quad);
                    }


                    bool condBuildVertex = true;

                    // The two strips that meet at the crown build their triangle only when
                    // BuilVertexInC is set. Every other strip always builds one.
                    if (j == pCnumber - 1 || j == pCnumber) condBuildVertex = BuilVertexInC;

                    if (condBuildVertex)
                    {
                        // The triangle closes the strip against the diagonal. Below the crown its
                        // corners are the P1-arc points on rays j and j+1 plus a cylinder point
                        // between them. Above the crown they are the mirrored P2-arc points.
                        if (j < pCnumber)
                        {
                            tempPlane = pC2C3GeneratrixPlanes[j];
                            tempRay = pC2C3GeneratrixProgetto[j];
                        }
                        else
                        {
                            tempPlane = pC2C3GeneratrixPlanes[j + 1];
                            tempRay = pC2C3GeneratrixProgetto[j];
                        }

                        UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(tempPlane, tempRay, out pointP0);

                        if (j < pCnumber)
                        {
                            normalOutput[0] = GetNormalCrossCilindrica(a1, fc, pointP0, ReferenceSystemP2primo);
                        }
                        else
                        {
                            // Here fc and fq are equal, so this cylinder normal matches the ones
                            // used for the quads.
                            normalOutput[0] = GetNormalCrossCilindrica(bx, fc, pointP0, generatrixUfMidPoint, tempPlane, P2ProgettoPrimoNew);
                        }

                        thicknessOutput[0] = GetThicknessVault(ThicknessBase, ThicknessKey, normalOutput[0], ThicknessLaw);

                        pointP0 = ReferenceSystem.GetVector3InGlobalReferenceSystem(pointP0);
                        normalOutput[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normalOutput[0]);

                        var node1P3Primo = new Node(++nodeKey, pointP0);

                        tempSortedElements.Add(nodeKey, node1P3Primo);

                        quadKeySlave[0] = nodeKey;

                        tempRay = pC2C3GeneratrixProgetto[j + 1];

                        UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(tempPlane, tempRay, out pointP1);

                        if (j < pCnumber)
                        {
                            normalOutput[1] = GetNormalCrossCilindrica(bx, fc, pointP1,
                                generatrixUfMidPoint, tempPlane, P2ProgettoPrimoNew);
                        }
                        else
                        {
                            normalOutput[1] = GetNormalCrossCilindrica(l1, fc, pointP1, ReferenceSystemPc2primo);
                        }

                        thicknessOutput[1] = GetThicknessVault(ThicknessBase, ThicknessKey, normalOutput[1], ThicknessLaw);

                        pointP1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(pointP1);
                        normalOutput[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normalOutput[1]);

                        var node1P3Biss = new Node(++nodeKey, pointP1);

                        tempSortedElements.Add(nodeKey, node1P3Biss);

                        quadKeySlave[1] = nodeKey;

                        if (j < pCnumber)
                        {
                            tempPlane = pC2C3GeneratrixPlanes[j + 1];
                        }
                        else
                        {
                            tempPlane = pC2C3GeneratrixPlanes[j];
                            tempRay = pC2C3GeneratrixProgetto[j];
                        }

                        UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(tempPlane, tempRay, out pointP2);

                        if (j < pCnumber)
                        {
                            normalOutput[2] = GetNormalCrossCilindrica(a1, fc, pointP2, ReferenceSystemP2primo);
                        }
                        else
                        {
                            normalOutput[2] = GetNormalCrossCilindrica(l1, fc, pointP2, ReferenceSystemPc2primo);
                        }

                        thicknessOutput[2] = GetThicknessVault(ThicknessBase, ThicknessKey, normalOutput[2], ThicknessLaw);

                        pointP2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(pointP2);
                        normalOutput[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normalOutput[2]);

                        var node1P3 = new Node(++nodeKey, pointP2);

                        tempSortedElements.Add(nodeKey, node1P3);

                        quadKeySlave[2] = nodeKey;

                        // The triangle gets its three node keys from the first entries of
                        // quadKeySlave.
                        Vertex vertex = new Vertex(parentKey, parentTypeElem, materialKey, quadKeySlave, normalOutput, thicknessOutput);

                        List<Node> elements = new List<Node>();

                        tempSortedElements.TryGetValue(quadKeySlave[0], out Element elem);
                        elements.Add(elem.GetAs<Node>());
                        tempSortedElements.TryGetValue(quadKeySlave[1], out elem);
                        elements.Add(elem.GetAs<Node>());
                        tempSortedElements.TryGetValue(quadKeySlave[2], out elem);
                        elements.Add(elem.GetAs<Node>());

                        vertex.SetGeometry(elements, true, false);

                        // The key is added first and then copied onto the vertex, so Key is set
                        // only once it is stored.
                        tempSortedElements.Add(++nodeKey, vertex);

                        vertex.Key = nodeKey;
                        // The triangles of the first and last strip become the slaves of the two
                        // end constraints.
                        if (j == 0) quadSlaveAList.Add(vertex);
                        if (j == numOfPointsOnC2prima - 1) quadSlaveBList.Add(vertex);
                    }


                    // nodeKey is shared by reference, so keys stay unique across both builders.
                    // The master references and lists passed by ref can be filled here and are
                    // read after the loop.
                    AddArcoPerimetrale(
                         ref tempSortedElements
                        , ref nodeKey
                        , parentKey, parentTypeElem
                        , keyGroup, materialKey

                        , j, numOfPointsOnC2prima
                        , pC2C3GeneratrixProgetto, pC2C3GeneratrixArcoRettoProgettoRight

                        , a1, l1, bx

                        , fc, fq, uf

                        , generatrixUfMidPoint, ReferenceSystemP2primo, ReferenceSystemPc2primo, P2ProgettoPrimoNew, ReferenceSystem

                        , ThicknessLaw, ThicknessBase, ThicknessKey
                        , arcoThicknessBase, arcoThicknessKey

                        , arcoIsRestrainedAtNode1, arcoIsRestrainedAtNode2, ArcoIsIntradossato

                        , HasPiedritti, PiedrittiT, PiedrittiH
                        , quadLengthMax, ParentEdge1, ParentEdge2
                        , HasTruss, MaterialSteelKey

                        , ref quadMasterA, ref quadMasterB
                        , ref quadMasterAList, ref quadMasterBList
                        );
                }

                // A constraint is created only when both sides exist. It links the first master
                // quad to the first slave triangle at end A.
                if (quadSlaveAList.Count > 0 && quadMasterAList.Count > 0)
                {
                    InternalConstraint internalConstraintA = new InternalConstraint();

                    internalConstraintA.SetParentElement(parentKey, parentTypeElem);

                    var tempQuadMaster = quadMasterAList.First();

                    internalConstraintA.SetMasterElement(tempQuadMaster.Key, tempQuadMaster.TypeElem);

                    var tempQuadSlave = quadSlaveAList.First();


                    internalConstraintA.SetSlaveElement(tempQuadSlave.Key, tempQuadSlave.TypeElem);
                    tempSortedElements.Add(++nodeKey, internalConstraintA);
                    internalConstraintA.Key = nodeKey;
                }

                // Same link at end B, using the last strip's triangle.
                if (quadSlaveBList.Count > 0 && quadMasterBList.Count > 0)
                {
                    InternalConstraint internalConstraintB = new InternalConstraint();

                    internalConstraintB.SetParentElement(parentKey, parentTypeElem);

                    var tempQuadMaster = quadMasterBList.First();

                    internalConstraintB.SetMasterElement(tempQuadMaster.Key, tempQuadMaster.TypeElem);

                    var tempQuadSlave = quadSlaveBList.First();

                    internalConstraintB.SetSlaveElement(tempQuadSlave.Key, tempQuadSlave.TypeElem);
                    tempSortedElements.Add(++nodeKey, internalConstraintB);
                    internalConstraintB.Key = nodeKey;
                }
            }
        }


        /// <summary>
        /// Add domical vault
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="AllCollections"></param>
        /// <param name="myVault"></param>
        public static SortedList<int, Element> AddDomical(System.Threading.CancellationToken ct, ref Collections AllCollections, DomicalVault myVault)
        {
            // The list starts empty on every call. On an exception, whatever was added up to that
            // point is returned.
            SortedList<int, Element> tempSortedElements = new SortedList<int, Element>();
            try
            {
                bool HasTruss = myVault.HasTruss;
                int MaterialSteelKey = myVault.MaterialSteelKey;

                Vector3[] P = new Vector3[8];

                Vector3 uf = Vector3.UnitZ; // Direzione di gravità

                float PiedrittiH = 0;

                if (myVault.HasPiedritti)
                {
                    PiedrittiH = myVault.PiedrittiH;
                }

                for (int j = 0; j < 8; j++)
                {
                    // Each of the eight boundary points is raised by the pier height along uf when
                    // piers are present. Without piers the offset is 0.
                    P[j] = AllCollections.Nodes.Get(myVault.NodeKeys[j]).GetAs<Node>().Point + PiedrittiH * uf;
                }

                // The default VaultMesher.QuadLengthMax applies unless the vault has customized
                // geometry.
                float quadLengthMax = VaultMesher.QuadLengthMax;
                if (myVault.IsGeometryCustomized)
                {
                    quadLengthMax = myVault.QuadLengthMax;
                }

                // This call also returns the two radii R1 and R2 used by the angle lookup and by
                // the four sectors.
                List<float> Zlevels = GetDomicalZlevelList(P, uf, PiedrittiH, myVault.Freccia, quadLengthMax, myVault, out float R1, out float R2);

                // Find teta 1 2 3 4 5 6 7 8

                float[] AngleInEllipse = new float[8];

                for (int j = 0; j < 8; j++)
                {
                    // Each point gets its angle on the R1/R2 ellipse from its X and Y. The four
                    // sectors that follow use angle triples (2,3,4), (4,5,6), (6,7,0) and (0,1,2).
                    // Consecutive sectors therefore share their end angle, and their rotations are
                    // 0, 90, 180 and 270.
                    AngleInEllipse[j] = UtilityLibrary.Matematics.Operations.GetTetaAngleEllipseFromPoint(R1, R2, P[j].X, P[j].Y);
                }

                // 1. Collo destro || Right neck

                AddDomicalPennacchio(ct, ref tempSortedElements, ref AllCollections, myVault.Key, myVault.TypeElem,
                    myVault.LayerKey, myVault.MaterialKey,
                    R1, R2, myVault.Freccia, myVault.ThicknessBase, myVault.ThicknessKey, myVault.ReferenceSystem,
                    0, AngleInEllipse[2], AngleInEllipse[3], AngleInEllipse[4],
                    Zlevels,
                    myVault.IsRestrained[1], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH,
                    myVault.Larco, quadLengthMax, HasTruss, MaterialSteelKey);

                // 2. Collo frontale || Frontal neck

                AddDomicalPennacchio(ct, ref tempSortedElements, ref AllCollections, myVault.Key, myVault.TypeElem,
                    myVault.LayerKey, myVault.MaterialKey,
                    R1, R2, myVault.Freccia, myVault.ThicknessBase, myVault.ThicknessKey, myVault.ReferenceSystem,
                    90f, AngleInEllipse[4], AngleInEllipse[5], AngleInEllipse[6],
                    Zlevels,
                    myVault.IsRestrained[2], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH,
                    myVault.Larco, quadLengthMax, HasTruss, MaterialSteelKey);

                // 3. Collo sinistro || Left neck

                AddDomicalPennacchio(ct, ref tempSortedElements, ref AllCollections, myVault.Key, myVault.TypeElem,
                    myVault.LayerKey, myVault.MaterialKey,
                    R1, R2, myVault.Freccia, myVault.ThicknessBase, myVault.ThicknessKey, myVault.ReferenceSystem,
                    180f, AngleInEllipse[6], AngleInEllipse[7], AngleInEllipse[0],
                    Zlevels,
                    myVault.IsRestrained[3], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH,
                    myVault.Larco, quadLengthMax, HasTruss, MaterialSteelKey);

                // 4. Collo posteriore || Posterior neck

                AddDomicalPennacchio(ct, ref tempSortedElements, ref AllCollections, myVault.Key, myVault.TypeElem,
                    myVault.LayerKey, myVault.MaterialKey,
                    R1, R2, myVault.Freccia, myVault.ThicknessBase, myVault.ThicknessKey, myVault.ReferenceSystem,
                    270f, AngleInEllipse[0], AngleInEllipse[1], AngleInEllipse[2],
                    Zlevels,
                    myVault.IsRestrained[0], myVault.HasPiedritti, myVault.PiedrittiT, myVault.PiedrittiH,
                    myVault.Larco, quadLengthMax, HasTruss, MaterialSteelKey);

            }
            catch (Exception ex)
            {
                // The error is only logged with message and stack trace. The caller still receives
                // the list.
                Logger.Log("Error in VaultMesher>AddDomical: " + ex.Message + " Stack:" + ex.StackTrace, DebugLevel.Error);
            }

            return tempSortedElements;
        }

        /// <summary>
        /// Lifts a point onto an ellipsoid with semi-axes R1, R2 and R3, centred at the origin of
        /// its X and Y and based at its own Z.
        /// </summary>
        private static Vector3 GetPointOnDomicalSurface(float R1, float R2, float R3, Vector3 Pprimo)
        {
            Vector3 tempPoint = Pprimo;

            // z grows by R3*sqrt(1-(x/R1)^2-(y/R2)^2). For example, R1=4, R2=3, R3=2 and a point
            // (2,0,0) give sqrt(0.75) ≈ 0.866 and z ≈ 1.732.
            tempPoint.Z = tempPoint.Z + R3 * UtilityLibrary.Matematics.Operations.sqrt(1 - UtilityLibrary.Matematics.Operations.sq(tempPoint.X / R1)
                - UtilityLibrary.Matematics.Operations.sq(tempPoint.Y / R2));

            return tempPoint;
        }
    }
}
