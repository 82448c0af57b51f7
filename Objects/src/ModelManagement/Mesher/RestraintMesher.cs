using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects;
using UtilityLibrary.Matematics;

namespace ModelManagement.Mesher
{
    /// <summary>
    /// Builds the computational restraints of the line supports and of the surface supports. A
    /// face of a quad, triangle or solid is restrained when it lies in the plane of the support
    /// and both ends of its first edge and its centroid fall inside the support's outline. Each
    /// such face gets one Restraint on that edge, with the support's behaviours, stiffnesses,
    /// depth H and material, and with the face corners as its Points.
    /// </summary>
    public static class RestraintMesher
    {
        #region Line restraints

        public static void MeshLineRestraintNearQuad(CancellationToken ct, Collections collections, GeometryLineRestraint restraint, Quad quad,
            ref SortedList<int, Element> elements, ref int counter, ref bool IsBuilding)
        {
            Vector3[] region = GetLineRestraintRegion(collections, restraint);
            if (region == null || quad.VInt == null)
                return;
            // Edge k of a quad runs from node k to node k+1; its side face is VInt[k, 0..3].
            for (int k = 0; k < 4; k++)
            {
                AddRestraintOnFace(collections, restraint, region, quad, k, quad.NodeKeys[k], quad.NodeKeys[k < 3 ? k + 1 : 0], GetFace(quad.VInt, k), ref elements, ref counter);
            }
        }

        public static void MeshLineRestraintNearSolid(CancellationToken ct, Collections collections, GeometryLineRestraint restraint, Solid solid,
            ref SortedList<int, Element> elements, ref int counter, ref bool IsBuilding)
        {
            Vector3[] region = GetLineRestraintRegion(collections, restraint);
            if (region == null)
                return;
            AddRestraintsOnSolidFaces(collections, restraint, region, solid, ref elements, ref counter);
        }

        public static void MeshLineRestraintNearVertex(CancellationToken ct, Collections collections, GeometryLineRestraint restraint, Vertex vertex,
            ref SortedList<int, Element> elements, ref int counter, ref bool IsBuilding)
        {
            Vector3[] region = GetLineRestraintRegion(collections, restraint);
            if (region == null || vertex.VInt == null)
                return;
            // Edge k of a triangle runs from node k to node k+1; its side face is VInt[k, 0..3].
            for (int k = 0; k < 3; k++)
            {
                AddRestraintOnFace(collections, restraint, region, vertex, k, vertex.NodeKeys[k], vertex.NodeKeys[k < 2 ? k + 1 : 0], GetFace(vertex.VInt, k), ref elements, ref counter);
            }
        }

        /// <summary>
        /// The outline of a line support: its two end nodes moved along their normals by -B/2 + Dy
        /// and +B/2 + Dy, as it is drawn. Null when an end node is missing.
        /// </summary>
        private static Vector3[] GetLineRestraintRegion(Collections collections, GeometryLineRestraint restraint)
        {
            if (!collections.Nodes.Collection.ContainsKey(restraint.NodeKeys[0]) || !collections.Nodes.Collection.ContainsKey(restraint.NodeKeys[1]))
                return null;
            Vector3 p0 = collections.Nodes.Get(restraint.NodeKeys[0]).GetAs<Node>().Point;
            Vector3 p1 = collections.Nodes.Get(restraint.NodeKeys[1]).GetAs<Node>().Point;
            return new Vector3[]
            {
                p0 + restraint.Normal[0] * (-restraint.B / 2f + restraint.Dy),
                p1 + restraint.Normal[1] * (-restraint.B / 2f + restraint.Dy),
                p1 + restraint.Normal[1] * (restraint.B / 2f + restraint.Dy),
                p0 + restraint.Normal[0] * (restraint.B / 2f + restraint.Dy)
            };
        }

        #endregion Line restraints

        #region Surface restraints

        public static void MeshSurfaceRestraintNearQuad(CancellationToken ct, Collections collections, SurfaceRestraint restraint, Quad quad,
            ref SortedList<int, Element> elements, ref int counter)
        {
            Vector3[] region = GetSurfaceRestraintRegion(collections, restraint);
            if (region == null || quad.VInt == null)
                return;
            for (int k = 0; k < 4; k++)
            {
                AddRestraintOnFace(collections, restraint, region, quad, k, quad.NodeKeys[k], quad.NodeKeys[k < 3 ? k + 1 : 0], GetFace(quad.VInt, k), ref elements, ref counter);
            }
        }

        public static void MeshSurfaceRestraintNearSolid(CancellationToken ct, Collections collections, SurfaceRestraint restraint, Solid solid,
            ref SortedList<int, Element> elements, ref int counter)
        {
            Vector3[] region = GetSurfaceRestraintRegion(collections, restraint);
            if (region == null)
                return;
            AddRestraintsOnSolidFaces(collections, restraint, region, solid, ref elements, ref counter);
        }

        public static void MeshSurfaceRestraintNearVertex(CancellationToken ct, Collections collections, SurfaceRestraint restraint, Vertex vertex,
            ref SortedList<int, Element> elements, ref int counter)
        {
            Vector3[] region = GetSurfaceRestraintRegion(collections, restraint);
            if (region == null || vertex.VInt == null)
                return;
            for (int k = 0; k < 3; k++)
            {
                AddRestraintOnFace(collections, restraint, region, vertex, k, vertex.NodeKeys[k], vertex.NodeKeys[k < 2 ? k + 1 : 0], GetFace(vertex.VInt, k), ref elements, ref counter);
            }
        }

        /// <summary>
        /// The outline of a surface support is the quadrilateral of its four nodes. Null when a node
        /// is missing.
        /// </summary>
        private static Vector3[] GetSurfaceRestraintRegion(Collections collections, SurfaceRestraint restraint)
        {
            Vector3[] region = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                if (!collections.Nodes.Collection.ContainsKey(restraint.NodeKeys[i]))
                    return null;
                region[i] = collections.Nodes.Get(restraint.NodeKeys[i]).GetAs<Node>().Point;
            }
            return region;
        }

        #endregion Surface restraints

        #region Common

        private static Vector3[] GetFace(Vector3[,] vInt, int face)
        {
            return new Vector3[] { vInt[face, 0], vInt[face, 1], vInt[face, 2], vInt[face, 3] };
        }

        /// <summary>
        /// The six faces of a solid are VInt[0..5, 0..3]. The restraint edge of a face is taken
        /// between the solid nodes lying on its first two corners; a face whose corners match no
        /// node is skipped.
        /// </summary>
        private static void AddRestraintsOnSolidFaces(Collections collections, GeometryRestraint restraint, Vector3[] region, Solid solid,
            ref SortedList<int, Element> elements, ref int counter)
        {
            if (solid.VInt == null)
                return;
            int[] solidNodeKeys = solid.GetNodeKeysList();
            for (int f = 0; f < 6; f++)
            {
                Vector3[] face = GetFace(solid.VInt, f);
                int nodeKey1 = FindNodeAt(collections, solidNodeKeys, face[0]);
                int nodeKey2 = FindNodeAt(collections, solidNodeKeys, face[1]);
                if (nodeKey1 < 0 || nodeKey2 < 0)
                    continue;
                AddRestraintOnFace(collections, restraint, region, solid, f, nodeKey1, nodeKey2, face, ref elements, ref counter);
            }
        }

        private static int FindNodeAt(Collections collections, int[] nodeKeys, Vector3 point)
        {
            foreach (int key in nodeKeys)
            {
                if (collections.Nodes.Collection.ContainsKey(key) &&
                    (collections.Nodes.Get(key).GetAs<Node>().Point - point).Length() < Operations.ToleranceNode)
                    return key;
            }
            return -1;
        }

        /// <summary>
        /// Adds one Restraint on the given face of the element when the face lies in the support's
        /// outline. Its frame follows the interfaces: e1 along the edge from node 1 to node 2, e2
        /// normal to the face and pointing into the element (the restraint box is drawn on -e2),
        /// e3 = e1 x e2.
        /// </summary>
        private static void AddRestraintOnFace(Collections collections, GeometryRestraint restraint, Vector3[] region, Element element, int face,
            int nodeKey1, int nodeKey2, Vector3[] facePoints, ref SortedList<int, Element> elements, ref int counter)
        {
            if (!collections.Nodes.Collection.ContainsKey(nodeKey1) || !collections.Nodes.Collection.ContainsKey(nodeKey2))
                return;
            Vector3 p1 = collections.Nodes.Get(nodeKey1).GetAs<Node>().Point;
            Vector3 p2 = collections.Nodes.Get(nodeKey2).GetAs<Node>().Point;
            if ((p2 - p1).Length() < Operations.ToleranceNode)
                return;

            // The face must lie in the plane of the outline.
            foreach (Vector3 p in facePoints)
            {
                if (!Operations.IsPointInPlane(region, p))
                    return;
            }
            Vector3 centroid = 0.25f * (facePoints[0] + facePoints[1] + facePoints[2] + facePoints[3]);
            if (!Operations.puntoInternoAPoligono(region, p1) || !Operations.puntoInternoAPoligono(region, p2) ||
                !Operations.puntoInternoAPoligono(region, centroid))
                return;

            Vector3 normal = Vector3.Cross(facePoints[1] - facePoints[0], facePoints[2] - facePoints[0]);
            if (normal.Length() < 0.0005f)
                normal = Vector3.Cross(facePoints[2] - facePoints[0], facePoints[3] - facePoints[0]);
            if (normal.Length() < 0.0005f)
                return;
            normal.Normalize();
            if (Vector3.Dot(element.GetG() - centroid, normal) < 0)
                normal = -normal;

            Restraint r = new Restraint(restraint.Key, restraint.TypeElem, element.Key, element.TypeElem, face, p1, p2, nodeKey1, nodeKey2, restraint.H);
            Vector3 e1 = Vector3.Normalize(p2 - p1);
            Vector3 e3 = Vector3.Normalize(Vector3.Cross(e1, normal));
            r.ReferenceSystem.Set(e1, normal, e3, p1);
            r.Points = facePoints;
            // Behaviours first: an elastic behaviour leaves K alone, so the stiffnesses are
            // copied after them.
            r.U1mechBehaviourType = restraint.U1mechBehaviourType;
            r.U2mechBehaviourType = restraint.U2mechBehaviourType;
            r.U3mechBehaviourType = restraint.U3mechBehaviourType;
            r.R1mechBehaviourType = restraint.R1mechBehaviourType;
            r.R2mechBehaviourType = restraint.R2mechBehaviourType;
            r.R3mechBehaviourType = restraint.R3mechBehaviourType;
            r.K1 = restraint.K1;
            r.K2 = restraint.K2;
            r.K3 = restraint.K3;
            r.Kr1 = restraint.Kr1;
            r.Kr2 = restraint.Kr2;
            r.Kr3 = restraint.Kr3;
            r.MaterialKey = restraint.MaterialKey;
            r.LoadConditionKey = restraint.LoadConditionKey;
            r.Zg = restraint.Zg;
            r.KeyGroupObjects = restraint.KeyGroupObjects;
            elements.Add(++counter, r);
        }

        #endregion Common
    }
}
