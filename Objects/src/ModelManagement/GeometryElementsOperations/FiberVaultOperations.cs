/*
 * Builds a fiber mesh over a vault-like parent element. Mesh finds the parent, turns each of its
 * quads and vertex triangles into corner patches, and passes each patch to MeshFiber. MeshFiber
 * subdivides the patch into a grid of Fiber elements, each with its own new corner nodes. Patch
 * corners come from the operations class matching the parent's TypeElem, and each patch is meshed
 * twice with opposite corner order. All nodes and fibers go into one SortedList keyed by a counter
 * that Mesh starts at 0 and MeshFiber advances through a ref parameter. The FiberVault's
 * MeshLength1 and MeshLength2 are shared by all patches.
 */
using EventLoggerAndDebug;
using ModelLibrary;
using Objects;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ModelManagement.GeometryElementsOperations
{

    public static class FiberVaultOperations
    {

        /// <summary>
        /// Returns null when the parent cannot be found, and an empty list when the parent has
        /// neither quad nor vertex keys. Otherwise it returns the generated nodes and fibers, keyed
        /// from 1 upward. Quads of a parent whose TypeElem is not listed in the switch add nothing.
        /// </summary>
        public static SortedList<int, Objects.Element> Mesh(CancellationToken ct, Collections collections, FiberVault fv)
        {

            Element parent = collections.TryGetElement(fv.GetParentKey(), fv.GetParentTypeElement());
            if (parent == null) return null;

            SortedList<int,Element> tempSortedElements = new ();

            int lastKey = 0;
            Vector3[] VertexQ = null;
            if (parent.GetQuadKeysList()!=null)
                foreach (int K in parent.GetQuadKeysList() )
                {
                    // Each parent quad is read through the Quads indexer, so its key must exist.
                    Objects.Quad quad = collections.Quads[K].GetAs<Objects.Quad>();
                   
                    switch (parent.TypeElem)
                    {
                        case ElementTypeEnum.BarrelVault:
                            // The second call lists the corners in reverse order, giving a second
                            // patch over the same area with opposite winding.
                            VertexQ = BarrelVaultOperations.GetPatchVertices(ref collections, quad, 0, 1, 2, 3, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            VertexQ = BarrelVaultOperations.GetPatchVertices(ref collections, quad, 3, 2, 1, 0, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            break;

                        case ElementTypeEnum.SpecchioVault:
                            VertexQ = SpecchioVaultOperations.GetPatchVertices(ref collections, quad, 0, 1, 2, 3, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            VertexQ = SpecchioVaultOperations.GetPatchVertices(ref collections, quad, 3, 2, 1, 0, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            break;

                        case ElementTypeEnum.CloisterVault:
                            VertexQ = CloisterVaultOperations.GetPatchVertices(ref collections, quad, 0, 1, 2, 3, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            VertexQ = CloisterVaultOperations.GetPatchVertices(ref collections, quad, 3, 2, 1, 0, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            break;

                        // SpicchioVault takes its patch corners from SpecchioVaultOperations, and
                        // Drum takes them from BarrelVaultOperations.
                        case ElementTypeEnum.SpicchioVault:
                            VertexQ = SpecchioVaultOperations.GetPatchVertices(ref collections, quad, 0, 1, 2, 3, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            VertexQ = SpecchioVaultOperations.GetPatchVertices(ref collections, quad, 3, 2, 1, 0, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            break;

                        case ElementTypeEnum.CrossVault:
                            VertexQ = CrossVaultOperations.GetPatchVertices(ref collections, quad, 0, 1, 2, 3, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            VertexQ = CrossVaultOperations.GetPatchVertices(ref collections, quad, 3, 2, 1, 0, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            break;

                        case ElementTypeEnum.Drum:
                            VertexQ = BarrelVaultOperations.GetPatchVertices(ref collections, quad, 0, 1, 2, 3, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            VertexQ = BarrelVaultOperations.GetPatchVertices(ref collections, quad, 3, 2, 1, 0, true);
                            MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                            break;
                    }

                };
            if (parent.GetVertexKeysList()!=null)
                foreach (int K in parent.GetVertexKeysList())
                {
                    Objects.Vertex vertex = collections.Vertices.Collection[K].GetAs<Objects.Vertex>();
                    // Vertex patches are meshed twice too, in forward and then reverse corner
                    // order, continuing the same key counter.
                    VertexQ = ComputationalElementsOperations.VertexOperations.GetPatchVertices(vertex, 0, 1, 2, true);
                    MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                    VertexQ = ComputationalElementsOperations.VertexOperations.GetPatchVertices(vertex, 2, 1, 0, true);
                    MeshFiber(ref tempSortedElements, ref lastKey, collections, fv, VertexQ);
                }



            return tempSortedElements;
        }

        /// <summary>
        /// Splits one corner patch into numQuad_BottomTop rows of numQuad_LeftRight cells. Each
        /// cell gets four new nodes and one Fiber carrying myFV's key, type, layer, material and
        /// thickness. Nodes are not shared between neighbouring cells, so each cell uses five keys:
        /// a 2 by 3 grid uses 30, with a fiber at every fifth key. A null corner array adds
        /// nothing.
        /// </summary>
        private static void MeshFiber(ref SortedList<int,Element> tempSortedElements, ref int lastKey, Collections collections, FiberVault myFV, Vector3[] Vertici)
        {
            bool Dir1 = true;
            bool Dir2 = true;

            if (Vertici != null)
            {
                // A fourth corner off the plane of the first three is only logged; meshing still
                // goes on with the corners as given.
                if (!Operations.IsPointInPlane(Operations.GetPlane(Vertici[0], Vertici[1], Vertici[2]), Vertici[3]))
                {
                    Logger.Log("Error in VaultMesher>AddQuadMesh: il nodo 4 del quad non appartiene al piano passante per i nodi 1, 2 e 3");
                }
                float[] length = new float[4];
                for (int i = 0; i < 4; i++)
                {
                    // Side i runs from corner i to the next, and side 3 wraps from corner 3 back
                    // to corner 0. Sides 0 and 2 are opposite, as are sides 1 and 3.
                    length[i] = (Vertici[i + 1 == 4 ? 0 : i + 1] - Vertici[i]).Length();
                }

                // A zero mesh length is replaced by the longer of the two opposite sides and
                // written back to myFV, so the first patch meshed fixes it for every later patch.
                // Example: sides 4, 2, 3, 2 give MeshLength1 4 and MeshLength2 2.
                if (myFV.MeshLength1 == 0)
                {
                    myFV.MeshLength1 = Math.Max(length[0], length[2]);
                }
                if (myFV.MeshLength2 == 0)
                {
                    myFV.MeshLength2 = Math.Max(length[1], length[3]);
                }

                int numQuad_LeftRight = 1;
                if (Dir1)
                {
                    // Each direction takes the larger count of its two opposite sides, and never
                    // fewer than 1, so with one mesh length the longer side sets the subdivision.
                    numQuad_LeftRight = Math.Max(1, Operations.Arrotonda(length[0] / myFV.MeshLength1));
                    numQuad_LeftRight = Math.Max(numQuad_LeftRight, Math.Max(1, Operations.Arrotonda(length[2] / myFV.MeshLength1)));
                }

                int numQuad_BottomTop = 1;
                if (Dir2)
                {
                    numQuad_BottomTop = Math.Max(1, Operations.Arrotonda(length[1] / myFV.MeshLength2));
                    numQuad_BottomTop = Math.Max(numQuad_BottomTop, Math.Max(1, Operations.Arrotonda(length[3] / myFV.MeshLength2)));
                }
                length = null;

                Objects.Node N, N1, N2, N3;
                Vector3 npoint = new();
                Vector3 npoint1 = new();
                Vector3 npoint2 = new();
                Vector3 npoint3 = new();
                for (int i = 0; i < numQuad_BottomTop; i++)
                {
                    for (int j = 0; j < numQuad_LeftRight; j++)
                    {

                        // Cell (i, j) takes its corners at grid positions (j, i), (j+1, i), (j+1,
                        // i+1) and (j, i+1), in that cyclic order.
                        Operations.GetCoordinateFromIntrinsecSystem(j, numQuad_LeftRight, i, numQuad_BottomTop, Vertici, out npoint);
                        Operations.GetCoordinateFromIntrinsecSystem(j + 1, numQuad_LeftRight, i, numQuad_BottomTop, Vertici, out npoint1);
                        Operations.GetCoordinateFromIntrinsecSystem(j + 1, numQuad_LeftRight, i + 1, numQuad_BottomTop, Vertici, out npoint2);
                        Operations.GetCoordinateFromIntrinsecSystem(j, numQuad_LeftRight, i + 1, numQuad_BottomTop, Vertici, out npoint3);

                        N = new Objects.Node(++lastKey, npoint);
                        tempSortedElements.Add(N.Key, N);

                        N1 = new Objects.Node(++lastKey, npoint1);
                        tempSortedElements.Add(N1.Key, N1);

                        N2 = new Objects.Node(++lastKey, npoint2);
                        tempSortedElements.Add(N2.Key, N2);

                        N3 = new Objects.Node(++lastKey, npoint3);
                        tempSortedElements.Add(N3.Key, N3);



                        Objects.Fiber myQ = new(myFV.Key, myFV.TypeElem, myFV.LayerKey, myFV.MaterialKey, N.Key, N1.Key, N2.Key, N3.Key, myFV.Thickness);

                        // imposto l'orientamento del quad utilizzando i nodi
                        Vector3 e1 = N1.Point - N.Point;
                        e1.Normalize();

                        Vector3 e2 = N2.Point - N1.Point;
                        e2.Normalize();

                        Vector3 e3 = Vector3.Cross(e1, e2);
                        e3.Normalize();

                        // Recomputing e2 as e3 × e1 makes the frame orthonormal even when the cell
                        // is not a rectangle. Example: e1 (1,0,0) and a raw e2 of (0.6,0.8,0) give
                        // e3 (0,0,1), then e2 (0,1,0).
                        e2 = Vector3.Cross(e3, e1);
                        e2.Normalize();

                        // The frame's origin is the cell's first node.
                        myQ.ReferenceSystem.Set(e1, e2, e3, N.Point);

                        // The fiber takes the key right after its four nodes. SortedList.Add
                        // throws on an existing key, so lastKey must only grow while filling one
                        // list.
                        tempSortedElements.Add(++lastKey,myQ);
                    }
                }

            }
        }

    }
}
