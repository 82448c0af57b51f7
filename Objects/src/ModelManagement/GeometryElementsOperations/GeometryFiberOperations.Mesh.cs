/*
 * Splits one four-node geometry fiber into a grid of computational fiber elements with their own
 * nodes. The result goes into a new sorted list; nothing is written into Collections. The corner
 * points come from Collections.Nodes, and the four edge lengths set the number of divisions in
 * each direction. Operations.GetCoordinateFromIntrinsecSystem places the corners of each grid
 * cell. Each cell gets four new nodes and one Fiber that carries the parent's key, type, layer,
 * material and thickness, plus a local reference system built from the cell corners.
 */
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary.Matematics;
using System.Threading;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;

namespace ModelManagement.GeometryElementsOperations
{
    public static partial class GeometryFiberOperations
    {
        /// <summary>
        /// Besides building the result, this sets MeshLength1 and MeshLength2 on myGF when they are
        /// zero, so later calls reuse those values.
        /// </summary>
        public static SortedList<int, Element> Mesh(CancellationToken ct, Collections Collections, GeometryFiber myGF)
        {
            SortedList<int, Element> temp_collection = new SortedList<int, Element>();

            int newKey = 0;

            Vector3 node1 = Collections.Nodes.Get(myGF.NodeKey1).GetAs<Node>().Point;
            Vector3 node2 = Collections.Nodes.Get(myGF.NodeKey2).GetAs<Node>().Point;
            Vector3 node3 = Collections.Nodes.Get(myGF.NodeKey3).GetAs<Node>().Point;
            Vector3 node4 = Collections.Nodes.Get(myGF.NodeKey4).GetAs<Node>().Point;

            bool subdiv_U = true;
            bool subdiv_V = true;

            Fiber nodofibra;
            Node o1;
            Node o2;
            Node o3;
            Node o4;

            Vector3[] temp_vertices_fiber = new Vector3[4];
            temp_vertices_fiber[0] = node1; 
            temp_vertices_fiber[1] = node2; 
            temp_vertices_fiber[2] = node3; 
            temp_vertices_fiber[3] = node4;

            // A fourth node off the plane of the first three is only logged; meshing still goes on
            // with the four points as given.
            if (!Operations.IsPointInPlane(Operations.GetPlane(temp_vertices_fiber[0], temp_vertices_fiber[1], temp_vertices_fiber[2]), temp_vertices_fiber[3], -1))
                Logger.Log("Error in VaultMesher>AddQuadMesh: il nodo 4 del quad non appartiene al piano passante per i nodi 1, 2 e 3");


            int Divisioni_V;
            int Divisioni_U;


            float[] Edge = new float[4];
            // Edge[i] runs from vertex i to the next one, wrapping 3 back to 0. Edge[0] is 1-2,
            // Edge[1] is 2-3, Edge[2] is 3-4 and Edge[3] is 4-1, so Edge[0]/Edge[2] and
            // Edge[1]/Edge[3] are the opposite pairs.
            for (int i = 0; i < 4; i++)
            {
                Edge[i] = (temp_vertices_fiber[i + 1 == 4 ? 0 : i + 1] - temp_vertices_fiber[i]).Length();
            }

            // A zero mesh length falls back to the longer edge of the opposite pair, which gives
            // one division in that direction; opposite edges of 4 and 3 set it to 4.
            if (myGF.MeshLength1 == 0)
                myGF.MeshLength1 = Math.Max(Edge[0], Edge[2]);
            if (myGF.MeshLength2 == 0)
                myGF.MeshLength2 = Math.Max(Edge[1], Edge[3]);

            if (subdiv_U) //U due a due
            {
                // Each direction takes the larger count of its two opposite edges, never below
                // one, so a tapered quad is divided according to its longer side.
                Divisioni_U = Math.Max(1, Operations.Arrotonda((Edge[0]) / myGF.MeshLength1));
                Divisioni_U = Math.Max(Divisioni_U , Math.Max(1, Operations.Arrotonda((Edge[2]) / myGF.MeshLength1)));
            }
            else
                Divisioni_U = 1;

            if (subdiv_V)  //V due a due
            {
                Divisioni_V = Math.Max(1, Operations.Arrotonda((Edge[1]) / myGF.MeshLength2));
                Divisioni_V = Math.Max(Divisioni_V, Math.Max(1, Operations.Arrotonda((Edge[3]) / myGF.MeshLength2)));
            }
            else
                Divisioni_V = 1;

            Vector3 nodo1 = new Vector3();
            Vector3 nodo2 = new Vector3();
            Vector3 nodo3 = new Vector3();
            Vector3 nodo4 = new Vector3();

            // Cell (Xfor, Yfor) takes its four corners at grid indices (X,Y), (X,Y+1), (X+1,Y+1)
            // and (X+1,Y), out of Divisioni_U by Divisioni_V cells.
            for (int Yfor = 0; Yfor < Divisioni_V; Yfor++)
            {
                for (int Xfor = 0; Xfor < Divisioni_U; Xfor++)
                {
                    Operations.GetCoordinateFromIntrinsecSystem(Xfor, Divisioni_U, Yfor, Divisioni_V, temp_vertices_fiber, out nodo1);
                    Operations.GetCoordinateFromIntrinsecSystem(Xfor, Divisioni_U, Yfor + 1, Divisioni_V, temp_vertices_fiber, out nodo2);
                    Operations.GetCoordinateFromIntrinsecSystem(Xfor + 1, Divisioni_U, Yfor + 1, Divisioni_V, temp_vertices_fiber, out nodo3);
                    Operations.GetCoordinateFromIntrinsecSystem(Xfor + 1, Divisioni_U, Yfor, Divisioni_V, temp_vertices_fiber, out nodo4);

                    // Keys count up from 1 inside the returned list only. Cell one gets nodes 1 to
                    // 4 and fiber 5, cell two gets nodes 6 to 9 and fiber 10. The list therefore
                    // holds five entries per cell, and a corner shared by neighbouring cells
                    // appears as separate nodes.
                    o1 = new Node(++newKey, nodo1);
                    temp_collection.Add(o1.Key, o1);

                    o2 = new Node(++newKey, nodo2);
                    temp_collection.Add(o2.Key, o2);

                    o3 = new Node(++newKey, nodo3);
                    temp_collection.Add(o3.Key, o3);

                    o4 = new Node(++newKey, nodo4);
                    temp_collection.Add(o4.Key, o4);

                    nodofibra = new Fiber(myGF.Key, myGF.TypeElem, myGF.LayerKey, myGF.MaterialKey, o1.Key, o2.Key, o3.Key, o4.Key, myGF.Thickness);

                    // e1 follows edge o1-o2, and e3 is the cell normal from e1 and the o2-o3
                    // direction. e2 is then rebuilt as e3 x e1, so the three axes are mutually
                    // perpendicular even when the cell is not a rectangle. The origin is o1.
                    Vector3 e1 = o2.Point- o1.Point;
                    e1.Normalize();
                    Vector3 e2 = o3.Point - o2.Point;
                    e2.Normalize();
                    Vector3 e3 = Vector3.Cross(e1, e2);
                    e3.Normalize();
                    e2 = Vector3.Cross(e3, e1);
                    e2.Normalize();
                    nodofibra.ReferenceSystem.Set(e1, e2, e3, o1.Point);

                    temp_collection.Add(++newKey, nodofibra);
                }
            }

            return temp_collection;
        }



    }
}
