/*
 * Builds finite-element pieces of a cross vault. It meshes the perimeter arch as strips of quads,
 * with optional end restraints, piers and a tie truss, and builds the piers themselves. It also
 * computes the elliptical point sequence along an arch and moves a cross's corner points into a
 * local frame before handing them to AddCross1. Every generator appends to the shared
 * SortedList<int, Element> and takes keys by pre-incrementing the shared lastKey, so callers must
 * pass the same list and counter through each call. AddArcoPerimetrale calls AddPiedritto on its
 * first and last segments. Its ref truss nodes and quad lists carry state across calls until both
 * arch ends are known and the truss is emitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Objects;
using Objects.ComputationalElements;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Meshes segment i of the perimeter arch. Rays ListRay[i] and ListRay[i+1] bound it
        /// sideways, and each consecutive pair of ListGamma planes bounds one strip, so the call
        /// emits ListGamma.Count - 1 quads. Each quad gets four newly created nodes, not shared
        /// with neighbouring quads. ListRay needs key i+1, and ListGamma needs keys 0..Count-1, or
        /// the indexers throw. The ref truss nodes and quad lists persist between calls for
        /// different i.
        /// </summary>
        private static void AddArcoPerimetrale(ref SortedList<int, Objects.Element> tempSortedElements, ref int lastKey, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int i, int Nsegments, SortedList<int, Ray> ListRay, SortedList<int, Vector4> ListGamma, float Lprimo_a, float Lprimo_b, float r1, float fc, float fq, Vector3 uf, Ray rC, Objects.ReferenceSystem Ref_a, Objects.ReferenceSystem Ref_b, Objects.ReferenceSystem rsC, ReferenceSystem ReferenceSystem, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey, float arcoThicknessBase, float arcoThicknessKey, bool arcoIsRestrainedAtNode1, bool arcoIsRestrainedAtNode2, bool ArcoIsIntradossato, bool HasPiedritti, float PiedrittiT, float PiedrittiH, float quadLengthMax, int ParentEdge1, int ParentEdge2, bool HasTruss, int MaterialSteelKey, ref Node TrussNode1, ref Node TrussNode2, ref List<Quad> QuadConnectedNode1, ref List<Quad> QuadConnectedNode2)
        {
            //ARCO PERIMETRALE
            Quad quadAdded;
            Node UpperNode;

            // Corner layout per strip: P2 and P1 lie on plane j at rays i and i+1, and P3 and P4
            // lie on plane j+1 at rays i+1 and i. The nodes are created in the order P2, P1, P3,
            // P4, which is also the quad's node order.
            Vector3 P2 = default, P1 = default, P4 = default, P3 = default;
            int[] idNode = new int[4];
            Vector3[] Normale = new Vector3[4];
            float[] Thicknesses = new float[4];

            // A ListGamma with zero or one plane gives Nls <= 0, so no quads are made, but the
            // truss block after the loop can still run if earlier calls set both truss nodes.
            int Nls = ListGamma.Count - 1;
            for (int j = 0; j < Nls; j++)
            {
                Vector4 g = ListGamma[j];
                Ray rC1 = ListRay[i];

                //find point
                Operations.FindIntersectionRayAndPlane(g, rC1, out P2);
                // Normal and thickness are computed in the vault's local frame before the point
                // moves to global coordinates, and the normal is rotated by the same
                // ReferenceSystem so both stay consistent.
                Normale[0] = GetNormalCrossCilindrica(r1, fc, P2, rC, g, rsC);
                Thicknesses[0] = GetThicknessVault(arcoThicknessBase, arcoThicknessKey, Normale[0], ThicknessLaw);
                // For an intradossed arch the point moves against the normal by half of (arch
                // thickness minus vault thickness) at that normal. For example, arch 0.5 and vault
                // 0.3 shift it by 0.1; a thinner arch gives a negative difference and moves it
                // along the normal.
                if (ArcoIsIntradossato)
                    P2 = P2 - (Thicknesses[0] - GetThicknessVault(ThicknessBase, ThicknessKey, Normale[0], ThicknessLaw)) / 2.0f * Normale[0];
                P2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(P2);
                Normale[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Normale[0]);

                // Node keys come from the pre-incremented counter, so each node's Key equals its
                // key in the list.
                UpperNode = new Node(++lastKey, P2);
                tempSortedElements.Add(lastKey, UpperNode);
                idNode[0] = lastKey;

                Ray rC2 = ListRay[i + 1];
                Operations.FindIntersectionRayAndPlane(g, rC2, out P1);
                Normale[1] = GetNormalCrossCilindrica(r1, fc, P1, rC, g, rsC);
                Thicknesses[1] = GetThicknessVault(arcoThicknessBase, arcoThicknessKey, Normale[1], ThicknessLaw);
                if (ArcoIsIntradossato)
                    P1 = P1 - (Thicknesses[1] - GetThicknessVault(ThicknessBase, ThicknessKey, Normale[1], ThicknessLaw)) / 2.0f * Normale[1];
                P1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(P1);
                Normale[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Normale[1]);

                UpperNode = new Node(++lastKey, P1);
                tempSortedElements.Add(lastKey, UpperNode);
                idNode[1] = lastKey;

                g = ListGamma[j + 1];
                Operations.FindIntersectionRayAndPlane(g, rC2, out P3);
                // On the last strip of the last segment, the normal at P3 comes from the other
                // GetNormalCrossCilindrica overload, which uses Lprimo_b and Ref_b instead of the
                // cylinder around rC. The P4 branch does the same for the first segment with
                // Lprimo_a and Ref_a.
                if (i == Nsegments - 1 && j == Nls - 1)
                    Normale[2] = GetNormalCrossCilindrica(Lprimo_b, fc, P3, Ref_b);
                else
                    Normale[2] = GetNormalCrossCilindrica(r1, fc, P3, rC, g, rsC);
                Thicknesses[2] = GetThicknessVault(arcoThicknessBase, arcoThicknessKey, Normale[2], ThicknessLaw);
                if (ArcoIsIntradossato)
                    P3 = P3 - (Thicknesses[2] - GetThicknessVault(ThicknessBase, ThicknessKey, Normale[2], ThicknessLaw)) / 2.0f * Normale[2];
                P3 = ReferenceSystem.GetVector3InGlobalReferenceSystem(P3);
                Normale[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Normale[2]);

                UpperNode = new Node(++lastKey, P3);
                tempSortedElements.Add(lastKey, UpperNode);
                idNode[2] = lastKey;

                rC1 = ListRay[i];
                Operations.FindIntersectionRayAndPlane(g, rC1, out P4);
                if (i == 0 && j == Nls - 1)
                    Normale[3] = GetNormalCrossCilindrica(Lprimo_a, fc, P4, Ref_a);
                else
                    Normale[3] = GetNormalCrossCilindrica(r1, fc, P4, rC, g, rsC);
                Thicknesses[3] = GetThicknessVault(arcoThicknessBase, arcoThicknessKey, Normale[3], ThicknessLaw);
                if (ArcoIsIntradossato)
                    P4 = P4 - (Thicknesses[3] - GetThicknessVault(ThicknessBase, ThicknessKey, Normale[3], ThicknessLaw)) / 2.0f * Normale[3];
                P4 = ReferenceSystem.GetVector3InGlobalReferenceSystem(P4);
                Normale[3] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Normale[3]);

                UpperNode = new Node(++lastKey, P4);
                tempSortedElements.Add(lastKey, UpperNode);
                idNode[3] = lastKey;

                // The quad receives the four node keys with per-corner normals and thicknesses;
                // its own Key is set only after it has been added to the list below.
                quadAdded = HiStrA.Plugins.Manager.Quad(parentKey, parentTypeElem, keyGroup, materialKey, idNode[0], idNode[1], idNode[2], idNode[3], Normale[0], Normale[1], Normale[2], Normale[3], Thicknesses[0], Thicknesses[1], Thicknesses[2], Thicknesses[3]);

                //create geometry
                List<Node> nodesLocal = new List<Node>();
                nodesLocal.Add(tempSortedElements[idNode[0]] as Node);
                nodesLocal.Add(tempSortedElements[idNode[1]] as Node);
                nodesLocal.Add(tempSortedElements[idNode[2]] as Node);
                nodesLocal.Add(tempSortedElements[idNode[3]] as Node);
                // A true result from SetGeometry is reported as a degenerate quad, but the quad is
                // still added to the list.
                if (quadAdded.SetGeometry(nodesLocal, false, false))
                    EventLoggerAndDebug.MessageBoxWindow.Show($"Warning: Quad is degenerated! Check geometry of cross vault {parentKey}.", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, System.Windows.MessageBoxResult.OK);

                tempSortedElements.Add(++lastKey, quadAdded);
                quadAdded.Key = lastKey;

                // add arco perimetrale come vincolo
                if (i == 0)
                {
                    // On the first segment, edge P2–P4 (nodes 0 and 3) lies on ParentEdge1. The
                    // restraint width is 1.2 times the larger thickness of those two corners, so
                    // 0.25 and 0.3 give 0.36.
                    if (arcoIsRestrainedAtNode1)
                    {
                        Objects.GeometryLineRestraint gR = new Objects.GeometryLineRestraint(parentKey, parentTypeElem, ParentEdge1, nodesLocal[0].Point, nodesLocal[3].Point, idNode[0], idNode[3], Math.Max(quadAdded.Thickness[0], quadAdded.Thickness[3]) * 1.2f, 30, HorizzontalAlignmentEnum.Center);
                        gR.SetNormal(0, Normale[0]);
                        gR.SetNormal(1, Normale[3]);
                        tempSortedElements.Add(++lastKey, gR);
                    }

                    // The pier hangs from nodes 3 and 0 of each strip of this segment, so every
                    // strip gets its own pier panel.
                    if (HasPiedritti)
                        AddPiedritto(ref tempSortedElements, ref lastKey, parentKey, parentTypeElem, keyGroup, materialKey, uf, idNode[3], idNode[0], Normale[3], Normale[0], PiedrittiT, PiedrittiH, quadLengthMax, ParentEdge1);

                    // This assignment repeats for every strip, so TrussNode1 ends as P4 of the
                    // last strip, on the last gamma plane. TrussNode2 below likewise ends as P3 of
                    // the last strip.
                    if (HasTruss)
                        TrussNode1 = nodesLocal[3];

                    // Every quad on edge 1 is collected here; after the loop these quads become
                    // master elements of the truss-end constraint.
                    QuadConnectedNode1.Add(quadAdded);
                }

                // add arco perimetrale come vincolo
                if (i == Nsegments - 1)
                {
                    // On the last segment the restraint uses nodes 1 and 2 (P1–P3) on ParentEdge2,
                    // with normals negated compared with the first-segment restraint. When
                    // Nsegments is 1, both branches run for the same quads.
                    if (arcoIsRestrainedAtNode2)
                    {
                        Objects.GeometryLineRestraint gR = new Objects.GeometryLineRestraint(parentKey, parentTypeElem, ParentEdge2, nodesLocal[1].Point, nodesLocal[2].Point, idNode[1], idNode[2], Math.Max(quadAdded.Thickness[1], quadAdded.Thickness[2]) * 1.2f, 30, HorizzontalAlignmentEnum.Center);
                        gR.SetNormal(0, -Normale[1]);
                        gR.SetNormal(1, -Normale[2]);
                        tempSortedElements.Add(++lastKey, gR);
                    }

                    if (HasPiedritti)
                        AddPiedritto(ref tempSortedElements, ref lastKey, parentKey, parentTypeElem, keyGroup, materialKey, uf, idNode[1], idNode[2], Normale[1], Normale[2], PiedrittiT, PiedrittiH, quadLengthMax, ParentEdge2);

                    if (HasTruss)
                        TrussNode2 = nodesLocal[2];

                    QuadConnectedNode2.Add(quadAdded);
                }
            }

            // The truss is built in any call that finds both ends set, so the caller must already
            // have processed the first and last segments through the same ref variables.
            if (HasTruss && TrussNode1 != null && TrussNode2 != null)
            {
                Objects.Truss trussAdded = new Objects.Truss();
                trussAdded.NodeKey1 = TrussNode1.Key;
                trussAdded.NodeKey2 = TrussNode2.Key;
                // The section area is fixed at 10, and the length is the node distance, so nodes
                // at (0,0,0) and (6,8,0) give 10.
                trussAdded.A = 10;
                trussAdded.Length = (TrussNode1.Point - TrussNode2.Point).Length();
                trussAdded.MaterialKey = MaterialSteelKey;
                trussAdded.ParentKey = parentKey;
                trussAdded.ParentTypeElement = parentTypeElem;
                tempSortedElements.Add(++lastKey, trussAdded);
                trussAdded.Key = lastKey;


                // Definizione dei nodi master e slave nel truss
                NodeC nodeCS = new NodeC { NodeKey = trussAdded.NodeKey1 };
                // Each truss end gets a NodeC on its node key, with the truss as slave and the
                // collected edge quads as masters. The quad keys used here were assigned right
                // after each quad was added.
                nodeCS.SlaveElements.Add(new UtilityLibrary.KeyElementTypePair(trussAdded.Key, trussAdded.TypeElem));
                foreach (Quad quadM in QuadConnectedNode1)
                    nodeCS.MasterElements.Add(new UtilityLibrary.KeyElementTypePair(quadM.Key, quadM.TypeElem));
                tempSortedElements.Add(++lastKey, nodeCS);

                NodeC nodeCS2 = new NodeC { NodeKey = trussAdded.NodeKey2 };
                nodeCS2.SlaveElements.Add(new UtilityLibrary.KeyElementTypePair(trussAdded.Key, trussAdded.TypeElem));
                foreach (Quad quadM in QuadConnectedNode2)
                    nodeCS2.MasterElements.Add(new UtilityLibrary.KeyElementTypePair(quadM.Key, quadM.TypeElem));
                tempSortedElements.Add(++lastKey, nodeCS2);
            }
        }

        /// <summary>
        /// Builds a pier below the segment joining two existing nodes. Two new nodes sit PiedrittiH
        /// below along uf and two sit at the original positions, all shifted by offset along their
        /// normals. The panel is meshed by WallMesher.AddQuadMesh with uniform thickness PiedrittiT
        /// and restrained on its bottom edge. Both keys must map to Node entries, since the casts
        /// throw otherwise.
        /// </summary>
        private static void AddPiedritto(ref SortedList<int, Objects.Element> tempSortedElements, ref int lastKey, int parentKey, ElementTypeEnum parentTypeElem, int layer, int materialKey, Vector3 uf, int NodeKey4, int NodeKey3, Vector3 Normale1, Vector3 Normale2, float PiedrittiT, float PiedrittiH, float quadLengthMax, int ParentEdge, FaceEnum face = FaceEnum.Top, float offset = 0.0f)
        {
            // Aggiunger nodi
            Node node1, node2, node3, node4;
            Node node0 = (Node)tempSortedElements[NodeKey4];
            node3 = (Node)tempSortedElements[NodeKey3];
            Vector3 point1 = node0.Point - PiedrittiH * uf + Normale1 * offset;
            // Arguments are evaluated left to right, so ++lastKey runs before the Node is
            // constructed and the node gets the incremented key. For example, node0 at (0,0,5)
            // with uf (0,0,1), PiedrittiH 2 and offset 0 gives point1 (0,0,3).
            tempSortedElements.Add(++lastKey, node1 = new Node(lastKey, point1));
            Vector3 point2 = node3.Point - PiedrittiH * uf + Normale2 * offset;
            tempSortedElements.Add(++lastKey, node2 = new Node(lastKey, point2));
            Vector3 point3 = node3.Point + Normale2 * offset;
            // node3 now points to a new top node; point3 was already taken from the original node
            // on the line above.
            tempSortedElements.Add(++lastKey, node3 = new Node(lastKey, point3));
            Vector3 point4 = node0.Point + Normale1 * offset;
            tempSortedElements.Add(++lastKey, node4 = new Node(lastKey, point4));

            // Quad della mesh piedritto
            PConstraint PiedrittoConstraint = null;
            // A PConstraint is created only for the Left, Right, Front and Back faces. With the
            // default Top face it stays null, the mesher gets null and nothing is added at the
            // end.
            if (face == FaceEnum.Left || face == FaceEnum.Right || face == FaceEnum.Front || face == FaceEnum.Back)
            {
                PiedrittoConstraint = new PConstraint();
            }
            // Corners go bottom-1, bottom-2, top-2, top-1, and the normals are listed in the
            // matching order.
            WallMesher.AddQuadMesh(ref tempSortedElements, ref lastKey, parentKey, parentTypeElem, layer, materialKey, node1.Point, node2.Point, node3.Point, node4.Point, 
                Normale1, Normale2, Normale2, Normale1, PiedrittiT, PiedrittiT, PiedrittiT, PiedrittiT, quadLengthMax, true, true, true,
                pconstr: PiedrittoConstraint, face: face);

            // AGGIUNTA VINCOLO SU PIEDRITTO
            Objects.GeometryLineRestraint gR = new Objects.GeometryLineRestraint(parentKey, parentTypeElem, ParentEdge, node1.Point, node2.Point, node1.Key, node2.Key, PiedrittiT * 1.2f, 30, HorizzontalAlignmentEnum.Center);
            gR.SetNormal(0, -Normale1);
            gR.SetNormal(1, -Normale2);

            tempSortedElements.Add(++lastKey, gR);

            if (PiedrittoConstraint != null)
                tempSortedElements.Add(++lastKey, PiedrittoConstraint);
        }

        /// <summary>
        /// Returns the same points as GetPointsInArchCrossVault and discards the arch's reference
        /// system.
        /// </summary>
        private static SortedList<float, Microsoft.Xna.Framework.Vector3> GetPointsInArch(CancellationToken ct,
                                                                             Vector3 P1, Vector3 P2, Vector3 P3, Vector3 P4,
                                                                             Vector3 Q1, Vector3 Q2, Vector3 Q3, Vector3 Q4,
                                                                             Vector3 w, Vector3 uf, float fc, List<float> Zlevels, bool IsArchLeft, bool LastPointIsCunghia)
        {
            return GetPointsInArchCrossVault(ct, P1, P2, P3, P4, Q1, Q2, Q3, Q4, w, uf, fc, Zlevels, IsArchLeft, LastPointIsCunghia, out Objects.ReferenceSystem rs);
        }

        /// <summary>
        /// Computes points on a quarter-ellipse arch keyed by height. The ellipse lies in a
        /// vertical plane through CprimoVolta, the intersection of diagonals P1–P3 and P2–P4. Its
        /// horizontal semi-axis runs from CprimoVolta to P1 when IsArchLeft, otherwise to P2, and
        /// its vertical semi-axis is fc.
        /// </summary>
        private static SortedList<float, Microsoft.Xna.Framework.Vector3> GetPointsInArchCrossVault(CancellationToken ct,
                                                                             Vector3 P1, Vector3 P2, Vector3 P3, Vector3 P4,
                                                                             Vector3 Q1, Vector3 Q2, Vector3 Q3, Vector3 Q4,
                                                                             Vector3 w, Vector3 uf, float fc, List<float> Zlevels, bool IsArchLeft, bool LastPointIsCunghia, out Objects.ReferenceSystem rs)
        {
            //Find intersection of diagonals
            Vector3 CprimoVolta = default;
            // When the diagonals do not meet, the error is shown and logged, but execution
            // continues with CprimoVolta left at its default zero vector; the Q diagonals are
            // handled the same way.
            if (!Operations.FindIntersectionTwoLines(P1, P3, P2, P4, out CprimoVolta))
            {
                string str = "Error in VaultMesher>GetPointsInArchCrossVault: Unable to find CprimoVolta";
                EventLoggerAndDebug.MessageBoxWindow.Show(str, Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.OK);
                EventLoggerAndDebug.Logger.Log(str);
            }
            Vector3 CprimoUnghia = default;
            if (!Operations.FindIntersectionTwoLines(Q1, Q3, Q2, Q4, out CprimoUnghia))
            {
                string str = "Error in VaultMesher>GetPointsInArchCrossVault: Unable to find CprimoUnghia";
                EventLoggerAndDebug.MessageBoxWindow.Show(str, Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.OK);
                EventLoggerAndDebug.Logger.Log(str);
            }

            //Find semi-axes
            Zlevels = Zlevels.TakeWhile(z => z <= fc).ToList();
            // Zlevels was cut with TakeWhile, which stops at the first level above fc. With an
            // ascending list this keeps exactly the levels up to fc, so {0,1,2,3} with fc 2.5
            // gives {0,1,2}.
            SortedList<float, Vector3> punti1;
            float pointX = IsArchLeft ? (P1 - CprimoVolta).Length() : (P2 - CprimoVolta).Length();
            Vector3 pointUx = IsArchLeft ? Vector3.Normalize(P1 - CprimoVolta) : Vector3.Normalize(P2 - CprimoVolta);
            Vector3 pointUz = uf;
            // Local frame: x points toward the chosen springing corner, z is uf and y = z × x. The
            // frame is also returned through rs.
            Vector3 pointUy = Vector3.Cross(pointUz, pointUx);
            Vector3 pointP = CprimoVolta;
            rs = new Objects.ReferenceSystem();
            rs.Set(pointUx, pointUy, pointUz, pointP);
            Operations.GetPointsInEllipseFromZlevels(pointX, fc, Zlevels, pointP, pointUx, pointUy, pointUz, out punti1);

            //transform to global reference system
            SortedList<float, Vector3> punti2 = new SortedList<float, Vector3>();
            for (int i = 0; i < punti1.Values.Count; i++)
            {
                // Each point is shifted by w and keyed by its global Z, which keeps the list
                // ordered by height; two points with equal Z would make Add throw.
                Vector3 p = punti1.Values[i] + w;
                punti2.Add(p.Z, p);
            }

            //GESTIONE SPRINGLINE
            Vector3 Cunghia = CprimoUnghia + fc * uf;
            // Cunghia starts fc above the Q diagonal intersection, and its Z is then replaced by
            // the ellipse height at its local x, fc*sqrt(1 - (x/a)^2). For example, a = 4 and x =
            // 2 give Z ≈ 0.866*fc.
            Vector3 localCunghia = rs.GetVector3InLocalReferenceSystem(Cunghia);
            Cunghia.Z = fc * Operations.sqrt(1 - Operations.sq(localCunghia.X / pointX));

            // setta il CP perfettamente all'incrocio tra 2 vincoli, cambiandolo in un caso in cui CP risulta coincidente con il nodo precedente
            // perchè è stato appena trovato un punto sulla ellisse uguale al CP
            if ((punti2.Last().Value - Cunghia).Length() < 0.1)
                punti2.Remove(punti2.Last().Key);

            // The highest point was just removed when it lay within 0.1 of Cunghia, which needs
            // punti2 to be non-empty because Last() throws on an empty list. That way the arch can
            // end on Cunghia itself, which is added only when requested and when its Z is not
            // already a key.
            if (LastPointIsCunghia)
                if (!punti2.ContainsKey(Cunghia.Z))
                    punti2.Add(Cunghia.Z, Cunghia);

            return punti2;
        }

        /// <summary>
        /// Moves the four corner points into a frame centred at the midpoint of P[i1] and P[i2],
        /// then delegates to AddCross1 with that frame. i1..i4 must be valid indices of P, and P
        /// itself is not changed here.
        /// </summary>
        private static void AddCross2(CancellationToken ct, ref SortedList<int, Objects.Element> tempSortedElements, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey, int i1, int i2, int i3, int i4, ref Vector3[] P,
                                      Vector3 uf, float fc, float fq, float quadLengthMax, 
                                      List<float> Zlevels, ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey,
                                      bool HasPiedritti, float PiedrittiH, float PiedrittiT,
                                      float arcoW, float arcoTbase, float arcoTchiave, bool arcoIsRestrainedAtNode1, bool arcoIsRestrainedAtNode2, int ParentEdge1, int ParentEdge2, bool ArcoIsIntradossato, bool HasTruss, int MaterialSteelKey)
        {
            // transform global to reference system 2 corresponding to diagonal
            Vector3[] Pl = new Vector3[4];
            Vector3 Cmed;
            Vector3 C1, C2;
            //find CM
            C1 = P[i1];
            C2 = P[i2];

            // median center
            Cmed = (C1 + C2) / 2;

            //find Cprimo
            Vector3 Cprimo = default;
            // If the diagonals P[i1]–P[i3] and P[i2]–P[i4] do not meet, the error is reported and
            // Cprimo stays at its default zero vector.
            if (!Operations.FindIntersectionTwoLines(P[i1], P[i3], P[i2], P[i4], out Cprimo))
            {
                string str = "Error in VaultMesher>AddCross2: Unable to find Cprimo";
                EventLoggerAndDebug.MessageBoxWindow.Show(str, Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.OK);
                EventLoggerAndDebug.Logger.Log(str);
            }

            Objects.ReferenceSystem rs2 = new Objects.ReferenceSystem();
            Vector3 pointUx;
            pointUx = Cprimo - Cmed;
            pointUx.Normalize();
            Vector3 pointUz = uf;
            Vector3 pointUy = Vector3.Cross(pointUx, pointUz);
            // Axes are passed as (x, y, z) = (pointUy, pointUx, uf), so local y points from Cmed
            // toward Cprimo and x = y × z keeps the frame right-handed. For example, Cmed (0,0,0),
            // Cprimo (0,3,0) and uf (0,0,1) give y (0,1,0) and x (1,0,0).
            rs2.Set(pointUy, pointUx, pointUz, Cmed);

            // All four points are converted in index order, then passed to AddCross1 reordered as
            // i1..i4.
            for (int i = 0; i < 4; i++)
#pragma warning disable IDE0054 // Use compound assignment
                Pl[i] = rs2.GetVector3InLocalReferenceSystem(P[i]);
#pragma warning restore IDE0054 // Use compound assignment

            AddCross1(ct, ref tempSortedElements, parentKey, parentTypeElem, keyGroup, materialKey, rs2, 
                HasTruss, MaterialSteelKey, Pl[i1], Pl[i2], Pl[i3], Pl[i4], 
                uf, fc, fq, quadLengthMax,
                Zlevels, ThicknessLaw, ThicknessBase, ThicknessKey, 
                HasPiedritti, PiedrittiH, PiedrittiT, 
                arcoW, arcoTbase, arcoTchiave, arcoIsRestrainedAtNode1, arcoIsRestrainedAtNode2, ParentEdge1, ParentEdge2, true, ArcoIsIntradossato);
        }

    }
}
