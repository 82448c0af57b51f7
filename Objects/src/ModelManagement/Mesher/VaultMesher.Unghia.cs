/*
 * Meshes one segment of a cross vault into shell elements and appends them to the caller's sorted
 * element list. The inner and outer profile points of the arch become a fan of rays that share one
 * direction, each paired with a cutting plane. The strip between each pair of consecutive rays is
 * cut into quads by successive planes and closed by one triangular vertex element. Each strip is
 * then passed to AddArcoPerimetrale, which shares the running key counter, the element list and
 * the quad lists by reference. Internal constraints tie the first and last strips to recorded
 * quads. When fq differs from fc nothing is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Tipi;
using Objects;
using Objects.ComputationalElements;
using UtilityLibrary.Matematics;
using Microsoft.Xna.Framework;
using MatrixManager;
using ModelManagement;
using HiStrA.Plugins;
using UtilityLibrary;
using System.Windows;
using System.Runtime.CompilerServices;
using EventLoggerAndDebug;

namespace ModelManagement.Mesher
{
    public static partial class VaultMesher
    {
        /// <summary>
        /// Every point and normal is computed in the local frame of ReferenceSystem, and thickness
        /// is taken from the local normal. Only then are both converted to global coordinates and
        /// the node stored. The element list is passed by ref and only grows, and the only entries
        /// read back are nodes this method has just added.
        /// </summary>
        static void AddUnghia1(System.Threading.CancellationToken ct, ref SortedList<int, Element> tempSortedElements, int parentKey, ElementTypeEnum parentTypeElem, int keyGroup, int materialKey,
                                ReferenceSystem ReferenceSystem, bool HasTruss, int MaterialSteelKey,
                                Vector3 P1, Vector3 P2, Vector3 P3, Vector3 P4,
                                Vector3 Q1, Vector3 Q2, Vector3 Q3, Vector3 Q4,
                                Vector3 w1, Vector3 w2, Vector3 uf, float fc, float fq, float quadLengthMax, List<float> Zlevels,
                                ThicknessLawEnum ThicknessLaw, float ThicknessBase, float ThicknessKey,
                                bool HasPiedritti, float PiedrittiH, float PiedrittiT,
                                float arcoW, float arcoThicknessBase, float arcoThicknessKey,
                                bool arcoIsRestrainedAtNode1, bool arcoIsRestrainedAtNode2,
                                int ParentEdge1, int ParentEdge2, bool BuilVertexInC = true, bool ArcoIsIntradossato = false)
        {
            // w is the midpoint of Q1 and Q2; it is the origin of refcross and the end point of
            // planarArchRay.
            var w = (Q1 + Q2) / 2;
            Vector3 cprimoUnghia = default;
            // cprimoUnghia is where the diagonals P1–P3 and P2–P4 cross, and r1 and r2 are
            // measured from it. If no crossing is found, the error is shown and logged, but
            // meshing continues with the default zero vector.
            if (!Operations.FindIntersectionTwoLines(P1, P3, P2, P4, out cprimoUnghia))
            {
                string msg = "Error in VaultMesher>AddUnghia1: Unable to find CprimoUnghia";
                MessageBoxWindow.Show(msg, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Logger.Log(msg);
            }

            // The same construction on the Q points gives ClastUnghia, the crossing of Q1–Q3 and
            // Q2–Q4, which sets the direction of every ray.
            Vector3 ClastUnghia = default;
            if (!Operations.FindIntersectionTwoLines(Q1, Q3, Q2, Q4, out ClastUnghia))
            {
                string msg = "Error in VaultMesher>AddUnghia1: Unable to find CprimoUnghia";
                MessageBoxWindow.Show(msg, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Logger.Log(msg);
            }

            ReferenceSystem ref1;
            ReferenceSystem ref2;

            // r1 and r2, the distances of P1 and P2 from cprimoUnghia, are the radii for the
            // arch-normal overload of GetNormalCrossCilindrica, paired with ref1 for the inner
            // profile and ref2 for the outer.
            var r1 = (P1 - cprimoUnghia).Length();
            var r2 = (P2 - cprimoUnghia).Length();

            // The two calls differ only in the offset vector (w1 or w2) and the two flags; each
            // returns ordered profile points and the frame it used, as ref1 and ref2.
            var PointsAtIntradosso = GetPointsInArchCrossVault(ct, P1, P2, P3, P4, Q1, Q2, Q3, Q4, w1, uf, fc, Zlevels, true, true, out ref1);
            var PointsAtExtradosso = GetPointsInArchCrossVault(ct, P1, P2, P3, P4, Q1, Q2, Q3, Q4, w2, uf, fc, Zlevels, false, false, out ref2);

            // The last inner point is removed and kept apart; it becomes the single middle ray
            // between the inner and outer rows, so with n inner points left there are 2n+1 rays.
            var lastPointAtIntradosso = PointsAtIntradosso.Last().Value;
            PointsAtIntradosso.Remove(PointsAtIntradosso.Last().Key);

            // With n inner and m outer points, k1 runs from 0 to n+m−1 and reads Rays[k1+1], whose
            // keys go up to 2n, so m must not exceed n.
            var numNodesInProfile = PointsAtIntradosso.Count + PointsAtExtradosso.Count;
            var pointsAtIntradossoCount = PointsAtIntradosso.Count;
            // New keys start one past the list's current count, and each element takes ++index, so
            // nodes, quads, vertices and constraints get consecutive integers in creation order.
            var index = tempSortedElements.Count;
            var thicknesses = new float[4];
            var normals = new Vector3[4];
            Vector3 p = default, p1 = default, p2 = default, p3 = default;



            // This is an exact float comparison, and the segment is meshed only inside this
            // branch.
            if (fq == fc)
            {
                //Unghia intradosso Q2-Q1
                var d = Vector3.Normalize(ClastUnghia - w);
                // d points from w toward ClastUnghia and is the shared direction of every ray.
                // ref3 is perpendicular to d and uf, and w1Max is half the extent of Q2−Q1 along
                // it. For example, with perpendicular unit d and uf and Q2−Q1 of length 4 along
                // ref3, w1Max is 2.
                var ref3 = Vector3.Cross(d, uf);
                var w1Max = Math.Abs(Vector3.Dot(Q2 - Q1, ref3)) / 2;

                var k1 = 0;
                SortedList<int, Ray> Rays = new SortedList<int, Ray>();
                SortedList<int, Vector4> PlanesAtIntradosso = new SortedList<int, Vector4>();
                SortedList<int, Vector4> PlanesAtExtradosso = new SortedList<int, Vector4>();

                // Rays 0..n−1 start at the inner points. The plane with the same key holds that
                // inner point, its outer partner and the uf direction, so each ray starts on its
                // own plane.
                for (int pt = 0; pt < pointsAtIntradossoCount; pt++)
                {
                    Ray ray = new Ray(PointsAtIntradosso.Values[pt], d);
                    Vector4 plane = Operations.GetPlane(PointsAtIntradosso.Values[pt], PointsAtExtradosso.Values[pt], PointsAtIntradosso.Values[pt] + uf);
                    Rays.Add(k1, ray);
                    PlanesAtIntradosso.Add(k1++, plane);
                }

                //add last couple of quad
                {
                    // Ray n starts at the removed last inner point; having no outer partner, its
                    // plane is spanned by Q1−Q2 and uf.
                    Ray ray = new Ray(lastPointAtIntradosso, d);
                    Vector4 plane = Operations.GetPlane(lastPointAtIntradosso, lastPointAtIntradosso + (Q1 - Q2), lastPointAtIntradosso + uf);
                    Rays.Add(k1, ray);
                    PlanesAtIntradosso.Add(k1++, plane);
                }

                // Rays n+1..2n start at the outer points in reverse, so key k maps to profile
                // point 2n−k, and plane k repeats plane 2n−k. For n=3, key 4 uses point 2 and key
                // 6 uses point 0.
                for (int pt = pointsAtIntradossoCount - 1; pt >= 0; pt--)
                {
                    Ray ray = new Ray(PointsAtExtradosso.Values[pt], d);
                    Vector4 plane = Operations.GetPlane(PointsAtIntradosso.Values[pt], PointsAtExtradosso.Values[pt], PointsAtIntradosso.Values[pt] + uf);
                    Rays.Add(k1, ray);
                    PlanesAtIntradosso.Add(k1++, plane);
                }

                k1 = 0;
                // These are N+1 planes parallel to plane 0, shifted along −Y by arcoW − i1·deltaH,
                // with N = round(arcoW/quadLengthMax)+1. For arcoW=1 and quadLengthMax=0.5, N=3,
                // deltaH=1/3 and the shifts are 1, 2/3, 1/3, 0. Math.Round sends halves to even,
                // so a ratio of 2.5 also gives N=3.
                var numberOfCrossRayForThickness = (int)Math.Round(arcoW / quadLengthMax) + 1;
                var deltaH = arcoW / numberOfCrossRayForThickness;

                for (int i1 = 0; i1 <= numberOfCrossRayForThickness; i1++)
                {
                    var plane = Operations.GetPlane(PointsAtIntradosso.Values[0] - (arcoW - i1 * deltaH) * Vector3.UnitY, PointsAtExtradosso.Values[0] - (arcoW - i1 * deltaH) * Vector3.UnitY, PointsAtIntradosso.Values[0] - (arcoW - i1 * deltaH) * Vector3.UnitY + uf);
                    PlanesAtExtradosso.Add(k1++, plane);
                }

                // planarArchRay runs from ClastUnghia back to w. Together with refcross (axes
                // along Q1→Q2, uf×e2 and uf, placed at w), it feeds the six-argument
                // GetNormalCrossCilindrica used for points inside the segment.
                Ray planarArchRay = new Ray(ClastUnghia, Vector3.Normalize(w - ClastUnghia));
                var refcross = new ReferenceSystem();
                var e2 = Vector3.Normalize(Q2 - Q1);
                var e3 = Vector3.Cross(uf, e2);
                refcross.Set(e2, e3, uf, w);

                // verticesKeys, normals and thicknesses are overwritten for every element.
                // lastNode, lastNodeExtradosso and the two quad lists are handed only to
                // AddArcoPerimetrale, by ref, so whatever it stores carries over to the next k1
                // and to the constraints at the end.
                var verticesKeys = new int[4];
                Node lastNode = null;
                Node lastNodeExtradosso = null;
                List<Quad> quadsIntradossoQ2Q1 = new List<Quad>();
                List<Quad> quadsExtradossoQ2Q1 = new List<Quad>();
                List<Vertex> verticesIntradossoQ2Q1 = new List<Vertex>();
                List<Vertex> verticesExtradossoQ2Q1 = new List<Vertex>();

                //Quad Intradosso Q2-Q1
                k1 = 0;
                for (; k1 < numNodesInProfile; k1++)
                {
                    int startForPlane;
                    int endForPlane;
                    int increment;
                    // Strip k1 lies between rays k1 and k1+1. On the inner side it is cut by
                    // planes 0..k1, giving k1 quads; on the outer side it is cut by planes 2n down
                    // to k1+1, giving 2n−k1−1 quads. For n=3 and k1=4, only i=6 runs, using planes
                    // 6 and 5.
                    if (k1 < pointsAtIntradossoCount)
                    {
                        startForPlane = 0;
                        endForPlane = k1;
                        increment = 1;
                    }
                    else
                    {
                        startForPlane = 2 * pointsAtIntradossoCount;
                        endForPlane = k1 + 1;
                        increment = -1;
                    }
                    int i = startForPlane;
                    while ((k1 < pointsAtIntradossoCount) ? (i < endForPlane) : (i > endForPlane))
                    {
                        var plane = PlanesAtIntradosso[i];
                        var ray = Rays[k1];
                        // The corners go around the quad: p on ray k1 and p1 on ray k1+1 lie in
                        // plane i, then p2 on ray k1+1 and p3 on ray k1 lie in the next plane.
                        Operations.FindIntersectionRayAndPlane(plane, ray, out p);

                        normals[0] = GetNormalCrossCilindrica(w1Max, fq, p, planarArchRay, plane, refcross);
                        thicknesses[0] = GetThicknessVault(ThicknessBase, ThicknessKey, normals[0], ThicknessLaw);
                        p = ReferenceSystem.GetVector3InGlobalReferenceSystem(p);
                        normals[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals[0]);

                        // Each quad gets four new nodes; corners that coincide with a neighbouring
                        // quad's are not merged here.
                        var node = new Node(++index, p);
                        tempSortedElements.Add(index, node);
                        verticesKeys[0] = index;

                        ray = Rays[k1 + 1];
                        Operations.FindIntersectionRayAndPlane(plane, ray, out p1);

                        normals[1] = GetNormalCrossCilindrica(w1Max, fq, p1, planarArchRay, plane, refcross);
                        thicknesses[1] = GetThicknessVault(ThicknessBase, ThicknessKey, normals[1], ThicknessLaw);
                        p1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(p1);
                        normals[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals[1]);

                        node = new Node(++index, p1);
                        tempSortedElements.Add(index, node);
                        verticesKeys[1] = index;

                        // The next plane is i+1 on the inner side and i−1 on the outer side.
                        if (k1 < pointsAtIntradossoCount)
                            plane = PlanesAtIntradosso[i + 1];
                        else
                            plane = PlanesAtIntradosso[i - 1];

                        Operations.FindIntersectionRayAndPlane(plane, ray, out p2);
                        // On the outer side's last quad, the next plane is k1+1, which contains
                        // the start of ray k1+1. So p2 is an outer profile point and takes the
                        // outer-arch normal (r2, ref2).
                        if (k1 >= pointsAtIntradossoCount && i == endForPlane + 1)
                        {
                            normals[2] = GetNormalCrossCilindrica(r2, fc, p2, ref2);
                        }
                        else
                        {
                            normals[2] = GetNormalCrossCilindrica(w1Max, fq, p2, planarArchRay, plane, refcross);
                        }

                        thicknesses[2] = GetThicknessVault(ThicknessBase, ThicknessKey, normals[2], ThicknessLaw);
                        p2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(p2);
                        normals[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals[2]);

                        node = new Node(++index, p2);
                        tempSortedElements.Add(index, node);
                        verticesKeys[2] = index;

                        ray = Rays[k1];
                        Operations.FindIntersectionRayAndPlane(plane, ray, out p3);
                        // On the inner side's last quad, the next plane is k1, which contains the
                        // start of ray k1. So p3 is inner point k1 and takes the inner-arch normal
                        // (r1, ref1).
                        if (k1 < pointsAtIntradossoCount && i == endForPlane - 1)
                        {
                            normals[3] = GetNormalCrossCilindrica(r1, fc, p3, ref1);
                        }
                        else
                        {
                            normals[3] = GetNormalCrossCilindrica(w1Max, fq, p3, planarArchRay, plane, refcross);
                        }
                        thicknesses[3] = GetThicknessVault(ThicknessBase, ThicknessKey, normals[3], ThicknessLaw);
                        p3 = ReferenceSystem.GetVector3InGlobalReferenceSystem(p3);
                        normals[3] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals[3]);

                        node = new Node(++index, p3);
                        tempSortedElements.Add(index, node);
                        verticesKeys[3] = index;

                        // Keys, normals and thicknesses are passed in the corner order p, p1, p2,
                        // p3.
                        Quad quad = Manager.Quad(parentKey, parentTypeElem, keyGroup, materialKey,
                                                    verticesKeys[0], verticesKeys[1], verticesKeys[2], verticesKeys[3],
                                                    normals[0], normals[1], normals[2], normals[3],
                                                    thicknesses[0], thicknesses[1], thicknesses[2], thicknesses[3]);

                        var nodes = new List<Node>();

                        // The nodes are read back by the keys just assigned, in the same corner
                        // order, to set the quad's geometry.
                        tempSortedElements.TryGetValue(verticesKeys[0], out var element);
                        nodes.Add(element.GetAs<Node>());
                        tempSortedElements.TryGetValue(verticesKeys[1], out element);
                        nodes.Add(element.GetAs<Node>());
                        tempSortedElements.TryGetValue(verticesKeys[2], out element);
                        nodes.Add(element.GetAs<Node>());
                        tempSortedElements.TryGetValue(verticesKeys[3], out element);
                        nodes.Add(element.GetAs<Node>());

                        // A true result is reported as a degenerate quad; the message only
                        // informs, and the quad is still stored.
                        if (quad.SetGeometry(nodes, false, false))
                        {
                            MessageBoxWindow.Show($"Warning: Quad is degenerated! Check geometry of cross vault {parentKey}.", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                        }




                        // The quad takes the key right after its four nodes.
                        tempSortedElements.Add(++index, quad);

                        i += increment;
                    }

                    {
                        // A triangle closes each strip at its own boundary plane. For the two
                        // strips meeting at ray n (k1 = n−1 and k1 = n), it is built only when
                        // BuilVertexInC is true.
                        bool AddVertices = true;
                        if (k1 == pointsAtIntradossoCount - 1 || k1 == pointsAtIntradossoCount)
                            AddVertices = BuilVertexInC;

                        if (AddVertices)
                        {
                            Vector4 plane;
                            Ray ray;
                            // On the inner side, planes k1 then k1+1 make p inner point k1 and p2
                            // the start of ray k1+1. On the outer side, planes k1+1 then k1 make
                            // p1 an outer point and p2 the start of ray k1.
                            if (k1 < pointsAtIntradossoCount)
                            {
                                plane = PlanesAtIntradosso[k1];
                                ray = Rays[k1];
                            }
                            else
                            {
                                plane = PlanesAtIntradosso[k1 + 1];
                                ray = Rays[k1];
                            }

                            Operations.FindIntersectionRayAndPlane(plane, ray, out p);
                            // Each normal follows where its point lies: inner-profile points use
                            // r1 and ref1, outer-profile points use r2 and ref2, the start of ray
                            // n uses uf unchanged, and points in between use the segment normal.
                            // These calls pass fc where the quads pass fq; the two are equal here.
                            if (k1 < pointsAtIntradossoCount)
                                normals[0] = GetNormalCrossCilindrica(r1, fc, p, ref1);
                            else
                                normals[0] = GetNormalCrossCilindrica(w1Max, fc, p, planarArchRay, plane, refcross);

                            thicknesses[0] = GetThicknessVault(ThicknessBase, ThicknessKey, normals[0], ThicknessLaw);
                            p = ReferenceSystem.GetVector3InGlobalReferenceSystem(p);
                            normals[0] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals[0]);

                            var node = new Node(++index, p);
                            tempSortedElements.Add(index, node);
                            verticesKeys[0] = index;

                            ray = Rays[k1 + 1];

                            Operations.FindIntersectionRayAndPlane(plane, ray, out p1);
                            if (k1 < pointsAtIntradossoCount)
                                normals[1] = GetNormalCrossCilindrica(w1Max, fc, p1, planarArchRay, plane, refcross);
                            else if (k1 == pointsAtIntradossoCount - 1)
                                normals[1] = uf;
                            else
                                normals[1] = GetNormalCrossCilindrica(r2, fc, p1, ref2);

                            thicknesses[1] = GetThicknessVault(ThicknessBase, ThicknessKey, normals[1], ThicknessLaw);
                            p1 = ReferenceSystem.GetVector3InGlobalReferenceSystem(p1);
                            normals[1] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals[1]);

                            node = new Node(++index, p1);
                            tempSortedElements.Add(index, node);
                            verticesKeys[1] = index;

                            if (k1 < pointsAtIntradossoCount)
                                plane = PlanesAtIntradosso[k1 + 1];
                            else
                            {
                                plane = PlanesAtIntradosso[k1];
                                ray = Rays[k1];
                            }

                            Operations.FindIntersectionRayAndPlane(plane, ray, out p2);
                            if (k1 < pointsAtIntradossoCount)
                            {
                                if (k1 == pointsAtIntradossoCount - 1)
                                    normals[2] = uf;
                                else
                                    normals[2] = GetNormalCrossCilindrica(r1, fc, p2, ref1);
                            }
                            else if (k1 == pointsAtIntradossoCount)
                                normals[2] = uf;
                            else
                                normals[2] = GetNormalCrossCilindrica(r2, fc, p2, ref2);

                            thicknesses[2] = GetThicknessVault(ThicknessBase, ThicknessKey, normals[2], ThicknessLaw);
                            p2 = ReferenceSystem.GetVector3InGlobalReferenceSystem(p2);
                            normals[2] = ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(normals[2]);

                            node = new Node(++index, p2);
                            tempSortedElements.Add(index, node);
                            verticesKeys[2] = index;

                            // The triangle uses the first three slots of the shared arrays, and
                            // its key is assigned only after it is stored.
                            Vertex vertex = new Vertex(parentKey, parentTypeElem, materialKey, verticesKeys, normals, thicknesses);

                            var nodes = new List<Node>();

                            tempSortedElements.TryGetValue(verticesKeys[0], out var element);
                            nodes.Add(element.GetAs<Node>());
                            tempSortedElements.TryGetValue(verticesKeys[1], out element);
                            nodes.Add(element.GetAs<Node>());
                            tempSortedElements.TryGetValue(verticesKeys[2], out element);
                            nodes.Add(element.GetAs<Node>());

                            // Unlike the quads, the vertex element's geometry is set with alerts
                            // shown.
                            vertex.SetGeometry(nodes, true);
                            tempSortedElements.Add(++index, vertex);
                            vertex.Key = index;

                            // The triangles of the first strip (k1 = 0) and the last strip (k1 =
                            // n+m−1) are kept for the constraints after the loop.
                            if (k1 == 0)
                            {
                                verticesIntradossoQ2Q1.Add(vertex);
                            }
                            if (k1 == numNodesInProfile - 1)
                            {
                                verticesExtradossoQ2Q1.Add(vertex);
                            }
                        }
                    }
                    // This runs once per strip, whether or not a triangle was built. It shares
                    // index and the element list by ref, so its elements take keys that continue
                    // from this strip's.
                    AddArcoPerimetrale(ref tempSortedElements, ref index, parentKey, parentTypeElem, keyGroup, materialKey,
                                        k1, numNodesInProfile, Rays, PlanesAtExtradosso, r1, r2, w1Max, fc, fq, uf,
                                        planarArchRay, ref1, ref2, refcross, ReferenceSystem,
                                        ThicknessLaw, ThicknessBase, ThicknessKey, arcoThicknessBase, arcoThicknessKey,
                                        arcoIsRestrainedAtNode1, arcoIsRestrainedAtNode2, ArcoIsIntradossato,
                                        HasPiedritti, PiedrittiT, PiedrittiH, quadLengthMax,
                                        ParentEdge1, ParentEdge2, HasTruss, MaterialSteelKey,
                                        ref lastNode, ref lastNodeExtradosso, ref quadsIntradossoQ2Q1, ref quadsExtradossoQ2Q1);
                }

                // The first recorded inner-side quad becomes master and the first-strip triangle
                // becomes slave. The constraint is skipped when either list is empty.
                if (verticesIntradossoQ2Q1.Count > 0 && quadsIntradossoQ2Q1.Count > 0)
                {
                    InternalConstraint internalConstraint = new InternalConstraint();
                    var master = quadsIntradossoQ2Q1.First();
                    internalConstraint.SetMasterElement(master.Key, master.TypeElem);

                    var slave = verticesIntradossoQ2Q1.First();
                    internalConstraint.SetSlaveElement(slave.Key, slave.TypeElem);

                    tempSortedElements.Add(++index, internalConstraint);
                    internalConstraint.Key = index;
                }

                // The same pairing is made on the outer side, using the last strip's triangle.
                if (verticesExtradossoQ2Q1.Count > 0 && quadsExtradossoQ2Q1.Count > 0)
                {
                    InternalConstraint internalConstraint = new InternalConstraint();
                    var master = quadsExtradossoQ2Q1.First();
                    internalConstraint.SetMasterElement(master.Key, master.TypeElem);

                    var slave = verticesExtradossoQ2Q1.First();
                    internalConstraint.SetSlaveElement(slave.Key, slave.TypeElem);

                    tempSortedElements.Add(++index, internalConstraint);
                    internalConstraint.Key = index;
                }
            }
        }


    }

}
