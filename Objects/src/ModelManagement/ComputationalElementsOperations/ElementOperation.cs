using System;
using MatrixManager;
using ModelLibrary;
using UtilityLibrary.Tipi;
using Microsoft.Xna.Framework;
using UtilityLibrary.Matematics;
using System.Linq;
using Objects;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Contains functions or operations that can be performed on an element
    /// </summary>
    public static class ElementOperation
    {
        /// <summary>
        /// Calculates the normal vector to an edge of a given element.
        /// For solids, quads and vertices the normal is built from the edge direction and the direction from the edge start node to the element's center of gravity.
        /// For all other elements the element nodes are searched with an alignment check. If a node is found, the normal is the cross product of the edge direction and the element's local e3 axis.
        /// If no node is found, the normal is derived from the global Z direction; for an edge parallel to Z the global Z direction is returned.
        /// In either case, the resultant vector is converted into a unit vector and returned as the normal.
        /// </summary>
        /// <param name="Collections">The model from which the element and nodes are taken</param>
        /// <param name="e">The element</param>
        /// <param name="n1">The first node of the element edge</param>
        /// <param name="n2">The second node of the element edge</param>
        /// <returns></returns>
        public static Vector3 GetEdgeNormal(ModelLibrary.Collections Collections, Element e,Node n1, Node n2)
        {
            int i;   // Counters

            // This is the output variable
            Vector3 GlobalNormal = new Vector3(0, 0, 0);
            // Stays set to the last node read by the search loop and is reused below as the
            // reference point for orienting the normal.
            Node ThisNode = null;

            //Select the special cases in which we pass the Solids, Quads or vertex directly
            if (e.TypeElem == ElementTypeEnum.Solid)
            {
                Vector3 TriangleG;   // Center of gravity of the triangular face
                Vector3 TempNormal;  // Intermediate vector

                TriangleG = e.GetAs<Solid>().G;
                // The double cross product gives the part of (G - n1) perpendicular to the edge,
                // reversed and scaled by the squared edge length. For edge (1,0,0) and G - n1 =
                // (0,1,0), the first cross is (0,0,1) and the second is (0,-1,0), so the result
                // points away from G across the edge.
                TempNormal = Vector3.Cross(n2.Point - n1.Point, TriangleG - n1.Point);
                GlobalNormal = Vector3.Cross(n2.Point - n1.Point, TempNormal);

                //Check if normal is consistent with the position of the baricenter of the element
                if (Vector3.Dot(GlobalNormal, TriangleG - n1.Point) > 0.0f)
                {
                    GlobalNormal = Vector3.Multiply(GlobalNormal, -1); //Change direction of normal
                }

                // If the edge has zero length or G lies on the edge line, the vector here is zero.
                // Normalize then divides by a zero length.
                GlobalNormal.Normalize();
                return GlobalNormal;
            }
            else if (e.TypeElem == ElementTypeEnum.Quad)
            {
                Vector3 TriangleG;   // Center of gravity of the triangular face
                Vector3 TempNormal;  // Intermediate vector

                TriangleG = e.GetAs<Quad>().G;
                TempNormal = Vector3.Cross(n2.Point - n1.Point, TriangleG - n1.Point);
                GlobalNormal = Vector3.Cross(n2.Point - n1.Point, TempNormal);

                //Check if normal is consistent with the position of the baricenter of the element
                if (Vector3.Dot(GlobalNormal, TriangleG - n1.Point) > 0.0f)
                {
                    GlobalNormal = Vector3.Multiply(GlobalNormal, -1); //Change direction of normal
                }

                GlobalNormal.Normalize();
                return GlobalNormal;
            }
            else if (e.TypeElem == ElementTypeEnum.Vertex)
            {
                Vector3 TriangleG;   // Center of gravity of the triangular face
                Vector3 TempNormal;  // Intermediate vector

                TriangleG = e.GetAs<Vertex>().G;
                TempNormal = Vector3.Cross(n2.Point - n1.Point, TriangleG - n1.Point);
                GlobalNormal = Vector3.Cross(n2.Point - n1.Point, TempNormal);

                //Check if normal is consistent with the position of the baricenter of the element
                if (Vector3.Dot(GlobalNormal, TriangleG - n1.Point) > 0.0f)
                {
                    GlobalNormal = Vector3.Multiply(GlobalNormal, -1); //Change direction of normal
                }

                GlobalNormal.Normalize();
                return GlobalNormal;
            }
            else //For the rest of element types find nodes an create the normal between them
            {
                // The node order returned here decides which node is found first, and so which
                // node sets the orientation.
                int[] NodeKeys = e.GetNodeKeysList();
                int N = NodeKeys.Count();
                bool NodeFound = false;

                // Cycles through the element nodes until one passes the alignment check
                i = 0;
                // The loop stops at the first node whose AlignNodes result is 0. That node is kept
                // in ThisNode and i stays at its index.
                while ((!NodeFound) && (i < N))
                {
                    Collections.Nodes.Collection.TryGetValue(NodeKeys[i], out ThisNode);
                    if (Operations.AlignNodes(ThisNode.GetAs<Node>().Point, n1.Point, n2.Point, -1f) == 0)
                    {
                        NodeFound = true;
                    }
                    else
                    {
                        i++;
                    }
                }

                // Checks if the exit from the while cycle occurred because a node was found or the whole procedure failed
                if (!NodeFound) // means it failed to find a node
                {
                    // Default scenario: the normal is calculated with respect to the global Z axis
                    Vector3 Direction = n2.Point - n1.Point;

                    // Deals with the special case: Z axis parallel to the element direction
                    if (Math.Abs(Direction.Y) < 1e-05 && Math.Abs(Direction.X) < 1e-05)
                    {
                        return Vector3.UnitZ;
                    }


                    // Default: normal vector
                    // This calculation sequence ensures a perpendicular by means of a two-step cross product with a vector normal to the direction
                    // Direction x Z x Direction i.e. [Z x Direction = DeltaNode_kl, DeltaNode_kl x Direction = Normal]

                    GlobalNormal = Vector3.Cross(Direction, Vector3.UnitZ);

                    // Example with Direction = (1,0,0): Direction x Z = (0,-1,0), and Direction x
                    // (0,-1,0) = (0,0,-1). The sign check below turns this into (0,0,1), so a
                    // horizontal edge gets an upward normal.
                    GlobalNormal = Vector3.Normalize(Vector3.Cross(Direction, GlobalNormal));
                    // Checks the resultant normal to check whether it is pointing towards the positive or negative z-axis
                    if (GlobalNormal.Z > 0.0f)
                    {
                        return GlobalNormal;
                    }
                    else    // Points to the negative z-axis, so its direction is reversed.
                    {
                        return -GlobalNormal;
                    }
                }

                //Definition of the normal direction
                GlobalNormal = Vector3.Cross(n2.Point - n1.Point, e.ReferenceSystem.e3);

                //Check if normal is consistent with a vector from the border to the baricenter of the element and vice versa
                Vector3 temp = Vector3.Multiply((ThisNode.Point - n1.Point), GlobalNormal);
                if (temp.X+temp.Y+temp.Z > 0.0f)
                {
                    GlobalNormal = Vector3.Multiply(GlobalNormal, -1); //Change direction of normal
                }

                GlobalNormal.Normalize();
                return GlobalNormal;
            }
        }
    }
}
