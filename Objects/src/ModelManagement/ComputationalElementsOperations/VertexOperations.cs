using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.Others;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Matematics = UtilityLibrary.Matematics;
using Vector = MatrixManager.Vector;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Static helpers for three-node shell elements (Vertex): insertion with duplicate checks,
    /// deletion with cross-reference cleanup, picking, snapping, drawing, current displacements
    /// and results. A vertex moves as a rigid body: U[0..2] translate its centroid G and U[3..5]
    /// rotate it, both in global axes, so a point p moves by T + θ × (p − G).
    /// </summary>
    public static class VertexOperations
    {
        #region Operations
        /// <summary>
        /// Returns true when a vertex already in the collection joins the same three nodes in any
        /// order. Both key arrays are sorted before comparison, so (3,7,9) matches (9,3,7).
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, Vertex _v)
        {
            int[] A = Matematics.Operations.OrdinaVettore(_v.NodeKeys);
            foreach (Vertex v in Collections.Vertices.Collection.Values)
            {
                int[] B = Matematics.Operations.OrdinaVettore(v.NodeKeys);
                bool IsSame = B.Length == A.Length;
                for (int i = 0; IsSame && i < B.Length; i++)
                {
                    IsSame = B[i] == A[i];
                }

                if (IsSame)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns true when the vertex was rejected and false when it was inserted. A vertex is
        /// rejected when it coincides with an existing one or when one of its edges has zero
        /// length; in both cases the indirect selection is deleted, so nodes created for it are
        /// cleaned up. Init runs before Insert, so a degenerate vertex never enters the
        /// collection.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, Vertex v, bool WarningMessage = true)
        {
            if (CatchSame(ref collections, v))
            {
                if (WarningMessage)
                {
                    MessageBoxWindow.Show("Vertex is coincident with another existing Vertex! The element will not be generated", Software.NameHiStrA,
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // Vertex.Init returns false when an edge is shorter than the node tolerance.
            if (!v.Init(true, false))
            {
                if (WarningMessage)
                {
                    MessageBoxWindow.Show("Unable to add Vertex: Vertex has an edge of zero length!", Software.NameHiStrA,
                        MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                }
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // The element is inserted into the model first, then mirrored into the indirect
            // selection under a fresh key, then registered with its groups.
            collections.Vertices.Insert(v);

            int keyInd = ModelSelector.CollectionsIndirectSelected.Vertices.newKey;
            ModelSelector.CollectionsIndirectSelected.Vertices.Collection.TryAdd(keyInd, v);
            GroupObjectOperations.AddInGroupObjects(collections, v.KeyGroupObjects, v.Key, v.TypeElem);

            return false;
        }
        /// <summary>
        /// Removes a vertex: its nodes and the restraints attached to it are queued in the
        /// indirect selection, so the caller can drop the ones left orphaned, its key is taken out
        /// of its parent's vertex list, and the vertex is removed last. It does nothing when the
        /// key is not present.
        /// </summary>
        internal static void Delete(Collections collections, Vertex _obj)
        {
            if (_obj == null || !collections.Vertices.Collection.ContainsKey(_obj.Key)) return;

            foreach (int NKey in _obj.NodeKeys)
            {
                if (collections.Nodes.Collection.ContainsKey(NKey))
                {
                    Node nd = collections.Nodes.Get(NKey).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nd);
                }
            }

            // A generated vertex is also listed in its parent element. The key is removed there
            // so the parent does not point at a deleted vertex.
            if (_obj.ParentTypeElement != ElementTypeEnum.None)
            {
                Element father = collections.TryGetElement(_obj.ParentKey, _obj.ParentTypeElement);
                if (father != null)
                {
                    List<int> VertexKeys = father.GetVertexKeysList();
                    if (VertexKeys != null)
                    {
                        VertexKeys.Remove(_obj.Key);
                    }
                }
            }

            foreach (Restraint rst in collections.Restraints.Collection.Values.Cast<Restraint>().
                Where(r => r.ComputationalElementType == _obj.TypeElem && r.ComputationalElementKey == _obj.Key))
            {
                int newKey = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(newKey, rst);
            }

            collections.Vertices.RemoveByKey(_obj.Key);
        }
        /// <summary>
        /// Copies the directly selected vertices, shifted by dx, onto translated nodes. Each copy
        /// is an unparented vertex. It returns true as soon as one copy is rejected, and the
        /// vertices after it are then not copied.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            foreach (Vertex vertex in ModelSelector.CollectionsDirectSelected.Vertices.Collection.Values)
            {
                Vertex v = vertex.Clone<Vertex>();
                v.Selected = false;
                v.Name = null;
                v.ReferenceSystem.Origin = v.ReferenceSystem.Origin + dx;
                v.ParentKey = -1;
                v.ParentTypeElement = ElementTypeEnum.None;
                int A = -1;
                // A tracks the position in NodeKeys, so the copy keeps the node order of the
                // source.
                foreach (int key in vertex.NodeKeys)
                {
                    A = A + 1;
                    Node nod = collections.Nodes.Get(key).GetAs<Node>();
                    nod = NodeOperations.TranslateNode(ref collections, nod, dx);
                    v.NodeKeys[A] = nod.Key;
                }
                if (AddInCollection(ref collections, v, true))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Reports whether any vertex uses the template: as its masonry material, or, for load
        /// templates, whether any load element uses it.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            int n = collections.Vertices.Collection.Values.AsParallel().Cast<Vertex>().Where(v =>
                CatchIfTemplateIsUsed(t, collections, v)).Count();
            return n > 0;
        }
        private static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections, Vertex v)
        {
            // Purposes not listed here are never reported as used by a vertex.
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                    if (v.MaterialKey == t.Key) return true;
                    else break;

                case PurposeTypeEnum.LineLoad:
                case PurposeTypeEnum.PointLoad:
                case PurposeTypeEnum.AreaLoad:
                    return collections.LoadElements.CatchIfTemplateIsUsed(t);
            }

            return false;
        }
        public static void FindNearRestraint(Collections collections, int key)
        {
            if (collections.Vertices.Collection.ContainsKey(key))
                FindNearRestraint(collections, collections.Vertices.Get(key).GetAs<Vertex>());
        }
        /// <summary>
        /// Checks each of the three sides, 2-0 included, against line and surface restraints, as
        /// Quad does. A side is the rectangle through the thickness: each edge node offset by half
        /// its own thickness along its own normal, ordered bottom-start, bottom-end, top-end,
        /// top-start.
        /// </summary>
        public static void FindNearRestraint(Collections collections, Vertex v)
        {
            for (int i = 0; i < 3; i++)
            {
                int j = (i + 1) == 3 ? 0 : i + 1;
                Vector3 pi = collections.Nodes.Get(v.NodeKeys[i]).GetAs<Node>().Point;
                Vector3 pj = collections.Nodes.Get(v.NodeKeys[j]).GetAs<Node>().Point;
                List<Vector3> lateral = new List<Vector3>()
                {
                    pi - 0.5f * v.Thickness[i] * v.Normal[i],
                    pj - 0.5f * v.Thickness[j] * v.Normal[j],
                    pj + 0.5f * v.Thickness[j] * v.Normal[j],
                    pi + 0.5f * v.Thickness[i] * v.Normal[i]
                };
                GeometryLineRestraintOperations.FindNearRestraint(collections, lateral);
                SurfaceRestraintOperations.FindNearRestraint(collections, lateral);
            }
        }
        #endregion

        #region Visibility and picking
        internal static bool IsVisible(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Vertex v)
        {
            return IsVisible(Collections, _camera.ViewDirection, ViewType, v);
        }
        /// <summary>
        /// In the 3D view and in 2D views, a vertex is hidden when two or more of its nodes lie
        /// outside the band between the bottom and top drawing planes. One stray node still leaves
        /// it visible. The Master view shows only vertices whose parent type is vertex, as for
        /// quads.
        /// </summary>
        internal static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Vertex v)
        {
            bool visible = ModelDrawer.VertexSettings.IsVisible && v.Visible;
            if (visible && (ViewDirection == ViewDirectionEnum.View3D || !ViewDirectionManager.Is3Dview(ViewDirection)))
            {
                int countPointNotInPlane = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (!DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[v.NodeKeys[i]].Point, false, false))
                    {
                        countPointNotInPlane++;
                    }
                }

                if (countPointNotInPlane > 1)
                {
                    visible = false;
                }
            }

            if (ViewType == ViewTypeEnum.Master && v.ParentTypeElement != ElementTypeEnum.Vertex)
            {
                visible = false;
            }

            return visible;
        }
        /// <summary>
        /// Finds the visible vertex that the ray hits nearest to its origin, as drawn (extruded
        /// and shrunk as the vertex settings say). It returns false, with both out values null,
        /// when vertex display is off or nothing is hit.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Ray ray, out Vertex v,
            out float? Distance)
        {
            return CatchNearRayIntersected(Collections, _camera, ViewType, ray, false, out v, out Distance);
        }
        /// <summary>
        /// As above; NotGenerated limits the search to vertices without a parent.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Ray ray, bool NotGenerated,
            out Vertex v, out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance = null;
            bool found = false;
            v = null;
            Distance = null;
            if (!ModelDrawer.VertexSettings.IsVisible)
            {
                return found;
            }

            ray.Direction.Normalize();

            int myKey = 0;
            bool checkIfNotGenerated = true;
            // MaxDegreeOfParallelism is 1, so the body runs one item at a time and the shared
            // MinDistance, myKey and found need no locks.
            Parallel.ForEach(Collections.Vertices.Collection.Values,
                new ParallelOptions { MaxDegreeOfParallelism = 1 }, (Vertex _v, ParallelLoopState loopState) =>
                {
                    if (NotGenerated)
                    {
                        checkIfNotGenerated = _v.ParentTypeElement == ElementTypeEnum.None;
                    }
                    if (IsVisible(Collections, _camera, ViewType, _v) && checkIfNotGenerated)
                    {
                        if (IsRayIntersect(Collections, _v, ray, ModelDrawer.VertexSettings.IsExtruded,
                                ModelDrawer.VertexSettings.IsShrink, out DistanceCurrent))
                        {
                            found = true;
                            if (MinDistance == null || DistanceCurrent < MinDistance)
                            {
                                MinDistance = DistanceCurrent;
                                myKey = _v.Key;
                            }
                        }
                    }
                });
            // The result is looked up again by key, so a vertex removed during the search yields
            // found with a null v.
            if (found && Collections.Vertices.Collection.ContainsKey(myKey))
            {
                v = Collections.Vertices.Get(myKey).GetAs<Vertex>();
                Distance = MinDistance;
            }

            return found;
        }
        /// <summary>
        /// Finds the visible vertex whose face the ray hits nearest, and the index of that face as
        /// Vertex.GetVertici numbers it: 0 to 2 are the side faces on the edges, 4 and 5 the
        /// bottom and top triangles. NotGenerated limits the search to vertices without a parent.
        /// </summary>
        internal static bool CatchFaceSelected(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Ray ray,
            bool NotGenerated, out Vertex v, out float? Distance, out int idFace)
        {
            bool found = false;
            v = null;
            Distance = null;
            idFace = -1;

            if (!ModelDrawer.VertexSettings.IsVisible)
            {
                return found;
            }

            ray.Direction.Normalize();
            float? minDistance = null;
            float? distanceCurrent;
            int myKey = 0;
            int selectedId = -1;
            foreach (Vertex item in Collections.Vertices.Collection.Values)
            {
                if (NotGenerated && item.ParentTypeElement != ElementTypeEnum.None)
                    continue;

                if (IsVisible(Collections, ViewDirection, ViewType, item))
                {
                    if (IsFaceSelected(item, ray, out distanceCurrent, out int id))
                    {
                        found = true;
                        if (minDistance == null || distanceCurrent < minDistance)
                        {
                            selectedId = id;
                            minDistance = distanceCurrent;
                            myKey = item.Key;
                        }
                    }
                }
            }

            if (found && Collections.Vertices.Collection.ContainsKey(myKey))
            {
                v = Collections.Vertices.Get(myKey).GetAs<Vertex>();
                Distance = minDistance;
                idFace = selectedId;
            }
            return found;
        }
        /// <summary>
        /// Tests the ray against the five faces of the vertex solid (three side faces and the two
        /// triangles), keeping the nearest hit and its face index.
        /// </summary>
        private static bool IsFaceSelected(Vertex v, Ray ray, out float? Distance, out int idFace)
        {
            idFace = -1;
            Distance = null;
            float? d = null;
            try
            {
                foreach (int k in new int[] { 0, 1, 2, 4, 5 })
                {
                    Vector3[] p = v.GetVertici(k);
                    d = null;
                    PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref p[3], ref d);
                    ModelOperations.CheckDistance(ref Distance, d, ref idFace, k);
                }
            }
            catch (Exception ee)
            {
                Logger.Log(ee, "Error in VertexOperations>IsFaceSelected");
            }

            return Distance != null;
        }
        /// <summary>
        /// Picks the vertex as an extruded, unshrunk solid, as Quad.IsRayIntersect(ray, out
        /// Distance) does for quads.
        /// </summary>
        public static bool IsRayIntersected(ref Collections Collections, Vertex v, Ray ray, out float? Distance)
        {
            return IsRayIntersect(Collections, v, ray, true, false, out Distance);
        }
        /// <summary>
        /// Tests the ray against the vertex as it is drawn: the mid-surface triangle, or when
        /// extruded the top and bottom triangles and the three side walls. In a results view the
        /// displaced shape is used unless IsResponseUndeformed is set. Any exception is logged and
        /// reported as no hit.
        /// </summary>
        internal static bool IsRayIntersect(Collections collections, Vertex v, Ray ray, bool IsExtruded, bool IsShrink, out float? Distance,
            bool IsResponseUndeformed = false)
        {
            Distance = null;
            float? d = null;

            try
            {
                float shrink = IsShrink ? ModelDrawer.VertexSettings.ShrinkDistance : 0f;
                if (!IsExtruded)
                {
                    Vector3[] p = GetFaceVertices(collections, v, 0, 1, 2, false, IsShrink, shrink);
                    if (ModelDrawer.ResponseType != ResponseTypeEnum.None && !IsResponseUndeformed)
                    {
                        p = DisplacementsCurrent(v, ModelDrawer.ScaleFactorResponse, p);
                    }

                    BoundingBox g = GetBox(p);
                    if (g.Intersects(ray) != null)
                    {
                        PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);
                    }
                }
                else
                {
                    Vector3[] p = GetFaceVertices(collections, v, 0, 1, 2, true, IsShrink, shrink);
                    Vector3[] p2 = GetFaceVertices(collections, v, 2, 1, 0, true, IsShrink, shrink);

                    if (ModelDrawer.ResponseType != ResponseTypeEnum.None && !IsResponseUndeformed)
                    {
                        p = DisplacementsCurrent(v, ModelDrawer.ScaleFactorResponse, p);
                        p2 = DisplacementsCurrent(v, ModelDrawer.ScaleFactorResponse, p2);
                    }

                    // The box must enclose both the top and the bottom corners, otherwise rays
                    // that hit only the thickness would be rejected.
                    BoundingBox g = GetBox(p.Concat(p2));
                    if (g.Intersects(ray) != null)
                    {
                        PickingEngine.RayIntersectsPatch(ref ray, ref p[0], ref p[1], ref p[2], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);
                        PickingEngine.RayIntersectsPatch(ref ray, ref p2[0], ref p2[1], ref p2[2], ref d);
                        ModelOperations.CheckDistance(ref Distance, d);

                        // p2 lists the bottom corners in reverse order, so bottom corner 2-i lies
                        // under top corner i. Each side wall joins two consecutive corners.
                        for (int i = 0; i < 3; i++)
                        {
                            int j = i + 1 == 3 ? 0 : i + 1;
                            PickingEngine.RayIntersectsPatch(ref ray, ref p2[2 - i], ref p2[2 - j], ref p[j], ref p[i], ref d);
                            ModelOperations.CheckDistance(ref Distance, d);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                Logger.Log(ee, "Error in VertexOperations>IsRayIntersect");
            }

            return Distance != null;
        }
        /// <summary>
        /// The axis-aligned box around the points, a cheap rejection before the patch tests.
        /// </summary>
        private static BoundingBox GetBox(IEnumerable<Vector3> points)
        {
            Vector3 minScreen = points.First();
            Vector3 maxScreen = points.First();
            foreach (Vector3 p in points)
            {
                minScreen = Vector3.Min(minScreen, p);
                maxScreen = Vector3.Max(maxScreen, p);
            }
            return new BoundingBox(minScreen, maxScreen);
        }
        #endregion

        #region Snap
        /// <summary>
        /// Stops at the first vertex that produces a snap point. Generated vertices are
        /// considered only when IsComputational is set.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType,
            Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            if (!ModelDrawer.VertexSettings.IsVisible)
            {
                return false;
            }

            foreach (Vertex v in collections.Vertices.Collection.Values)
            {
                if (!IsComputational && v.ParentTypeElement != ElementTypeEnum.None)
                    continue;
                if (FindSnap(ref found, ViewDirection, ViewType, collections, v, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// In extruded view the vertex is a solid: top face, bottom face, then the three side
        /// edges. Otherwise the mid-surface triangle is used. It returns on the first snap found.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType,
            Collections collections, Vertex v, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(collections, ViewDirection, ViewType, v))
            {
                return false;
            }

            if (ModelDrawer.VertexSettings.IsExtruded)
            {
                Vector3[] vect = GetFaceVertices(collections, v, 0, 1, 2, true, false, 0f);
                if (ModelSnapOperations.FindSnap(ref found, vect, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    return true;
                }
                // The bottom face is taken in reverse vertex order, so bottom vertex 2-i lies
                // under top vertex i.
                Vector3[] vectBottom = GetFaceVertices(collections, v, 2, 1, 0, true, false, 0f);
                if (ModelSnapOperations.FindSnap(ref found, vectBottom, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    return true;
                }
                Vector3[] edge = new Vector3[2];
                for (int i = 0; i < 3; i++)
                {
                    edge[0] = vect[i];
                    edge[1] = vectBottom[2 - i];
                    if (ModelSnapOperations.FindSnap(ref found, edge, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        return true;
                    }
                }
                return false;
            }

            Vector3[] vect2 = GetFaceVertices(collections, v, 0, 1, 2, false, false, 0f);
            return ModelSnapOperations.FindSnap(ref found, vect2, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true);
        }
        #endregion

        #region Geometry of the patches
        /// <summary>
        /// The three corners of a face. NodeKey1..NodeKey3 are indices 0..2 into the vertex's
        /// NodeKeys, Normal and Thickness arrays, and the result keeps their order. When the first
        /// index is greater than the third (2,1,0, reverse winding) the offset along the normal is
        /// reversed, so one method gives both faces of the extruded shell. Shrink pulls each
        /// corner toward G by the fraction ShrinkDistance before the thickness offset is added.
        /// </summary>
        private static Vector3[] GetFaceVertices(Collections collections, Vertex v, int NodeKey1, int NodeKey2, int NodeKey3,
            bool IsExtruded, bool IsShrink, float ShrinkDistance)
        {
            int[] idx = new int[] { NodeKey1, NodeKey2, NodeKey3 };
            float sign = NodeKey1 > NodeKey3 ? -1f : 1f;
            Vector3[] vertices = new Vector3[3];
            for (int i = 0; i < 3; i++)
            {
                Vector3 p = collections.Nodes.Collection[v.NodeKeys[idx[i]]].Point;
                if (IsShrink)
                {
                    p += ShrinkDistance * (v.G - p);
                }
                if (IsExtruded)
                {
                    p += Vector3.Multiply(v.Normal[idx[i]], sign * 0.5F * v.Thickness[idx[i]]);
                }
                vertices[i] = p;
            }
            return vertices;
        }
        /// <summary>
        /// The face between three corners as a four-point patch whose fourth point repeats the
        /// third, as Vertex.GetVertici gives its triangles, so quad-based routines such as the
        /// fiber mesher can use it. With extruded set, the face is offset by half the thickness
        /// along the node normals (to the opposite side for the reverse winding 2,1,0).
        /// </summary>
        public static Vector3[] GetPatchVertices(Vertex v, int NodeKey1, int NodeKey2, int NodeKey3, bool extruded = true)
        {
            Collections collections = ModelLibrary.Model.GetIstance().Collections;
            Vector3[] p = GetFaceVertices(collections, v, NodeKey1, NodeKey2, NodeKey3, extruded, false, 0f);
            return new Vector3[] { p[0], p[1], p[2], p[2] };
        }
        /// <summary>
        /// The side wall on the edge NodeKey1–NodeKey2 in the order bottom 1, bottom 2, top 2,
        /// top 1. d widens the wall beyond half the thickness on each side.
        /// </summary>
        private static Vector3[] GetPatchVertices(Collections collections, Vertex v, int NodeKey1, int NodeKey2, bool IsShrink, float ShrinkDistance, float d = 0)
        {
            Vector3 p1 = collections.Nodes.Collection[v.NodeKeys[NodeKey1]].Point;
            Vector3 p2 = collections.Nodes.Collection[v.NodeKeys[NodeKey2]].Point;
            if (IsShrink)
            {
                p1 += ShrinkDistance * (v.G - p1);
                p2 += ShrinkDistance * (v.G - p2);
            }

            Vector3[] p = new Vector3[4];
            p[0] = p1 + Vector3.Multiply(v.Normal[NodeKey1], -(d + 0.5F * v.Thickness[NodeKey1]));
            p[1] = p2 + Vector3.Multiply(v.Normal[NodeKey2], -(d + 0.5F * v.Thickness[NodeKey2]));
            p[2] = p2 + Vector3.Multiply(v.Normal[NodeKey2], (d + 0.5F * v.Thickness[NodeKey2]));
            p[3] = p1 + Vector3.Multiply(v.Normal[NodeKey1], (d + 0.5F * v.Thickness[NodeKey1]));
            return p;
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws one face of the vertex (the corners NodeKey1..NodeKey3, see GetFaceVertices) with
        /// its outline when ShowContour is set.
        /// </summary>
        public static void DrawPatch(Vertex v, Color BodyColor, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3,
            bool IsExtruded = true, bool IsShrink = false, float ShrinkDistance = 0f, bool ShowContour = true)
        {
            Collections collections = ModelLibrary.Model.GetIstance().Collections;
            Vector3[] p = GetFaceVertices(collections, v, NodeKey1, NodeKey2, NodeKey3, IsExtruded, IsShrink, ShrinkDistance);

            Patch.Draw(ref p, BodyColor, 1.0F);

            if (ShowContour)
                Polyline.Draw(ref p, true, ColorBorder, ThicknessBorder);
        }
        /// <summary>
        /// Draws the side wall on the edge NodeKey1–NodeKey2. With ShowContour the whole outline
        /// is drawn; otherwise, with ShowOnlyTopBottomContour, only its top and bottom edges.
        /// </summary>
        public static void DrawPatch(Vertex v, Color BodyColor, Color BorderColor, float ThicknessBorder, int NodeKey1, int NodeKey2,
            bool IsShrink = false, float ShrinkDistance = 0f, bool ShowContour = true, bool ShowOnlyTopBottomContour = true)
        {
            Collections collections = ModelLibrary.Model.GetIstance().Collections;
            Vector3[] p = GetPatchVertices(collections, v, NodeKey1, NodeKey2, IsShrink, ShrinkDistance);

            Patch.Draw(ref p, BodyColor, 1.0F);

            if (ShowContour)
            {
                Polyline.Draw(ref p, true, BorderColor, ThicknessBorder);
            }
            else if (ShowOnlyTopBottomContour)
            {
                Polyline.Draw(p[0], p[1], BorderColor, ThicknessBorder, false);
                Polyline.Draw(p[2], p[3], BorderColor, ThicknessBorder, false);
            }
        }
        /// <summary>
        /// Draws the undeformed vertex. While a response is shown, the body is faded with
        /// AlphaUndeformed. Both windings are drawn so the vertex shows from either side; the side
        /// walls are drawn only when extruded, and the outline of the faces only when not.
        /// </summary>
        public static void Draw(Vertex v, Color BodyColor, Color BorderColor, float ThicknessBorder, float Alpha, bool IsExtruded)
        {
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                Alpha = ModelDrawer.AlphaUndeformed;

            float delta = 0;
            if (ModelDrawer.VertexSettings.IsShrink)
                delta = ModelDrawer.VertexSettings.ShrinkDistance;

            // Alpha is premultiplied into the colour.
            BodyColor *= Alpha;

            bool ShowContour = DefaultValues.DrawContour && !Polyline.DontDraw;

            DrawPatch(v, BodyColor, BorderColor, ThicknessBorder, 0, 1, 2, IsExtruded, true, delta, !IsExtruded);
            DrawPatch(v, BodyColor, BorderColor, ThicknessBorder, 2, 1, 0, IsExtruded, true, delta, !IsExtruded);

            if (IsExtruded)
            {
                for (int i = 0; i < 3; i++)
                {
                    int j = i + 1 == 3 ? 0 : i + 1;
                    DrawPatch(v, BodyColor, BorderColor, ThicknessBorder, i, j, true, delta, ShowContour, ShowContour);
                }
            }

            // Node markers are drawn only when exactly one element is selected.
            if (ModelSelector.NumOfElementsSelected == 1)
            {
                NodeOperations.Draw(v.NodeKeys, v.Selected);
            }
        }
        /// <summary>
        /// Draws the vertex with the texture of its material on both faces. When extruded, the
        /// side walls are drawn in gray with the given border.
        /// </summary>
        public static void Draw(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Vertex v, Texture2D texture,
            Color ColorBorder, float ThicknessBorder, float ScaleFactor)
        {
            bool isExtruded = ModelDrawer.VertexSettings.IsExtruded;
            bool isShrink = ModelDrawer.VertexSettings.IsShrink;
            float shrink = ModelDrawer.VertexSettings.ShrinkDistance;

            Vector3[] p = GetFaceVertices(Collections, v, 0, 1, 2, isExtruded, isShrink, shrink);
            Patch.Draw(ref p, texture, ScaleFactor);
            p = GetFaceVertices(Collections, v, 2, 1, 0, isExtruded, isShrink, shrink);
            Patch.Draw(ref p, texture, ScaleFactor);

            if (isExtruded)
            {
                for (int i = 0; i < 3; i++)
                {
                    int j = i + 1 == 3 ? 0 : i + 1;
                    DrawPatch(v, Color.Gray, ColorBorder, ThicknessBorder, i, j, isShrink, shrink);
                }
            }

            NodeOperations.Draw(v.NodeKeys);
        }
        /// <summary>
        /// Draws the vertex local axes. The axis length is 20% of the shorter of the first two
        /// edges. When extruded, the axes are lifted to just above the top face.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, Vertex v)
        {
            Vector3 p1 = Collections.Nodes.Collection[v.NodeKeys[0]].Point;
            Vector3 p2 = Collections.Nodes.Collection[v.NodeKeys[1]].Point;
            Vector3 p3 = Collections.Nodes.Collection[v.NodeKeys[2]].Point;

            float d = Math.Min((p3 - p2).Length(), (p2 - p1).Length()) * 0.2F;

            Vector3 delta;
            if (ModelDrawer.VertexSettings.IsExtruded)
                delta = v.Normal[0] * v.Thickness[0] * 0.6F;
            else
                delta = v.Normal[0] * v.Thickness[0] * 0.1F;

            ModelDrawer.DrawReferenceSystem(v.ReferenceSystem, delta, d);
        }
        /// <summary>
        /// Draws the deformed vertex, displaced by ScaleFactor times its current state. Without
        /// extrusion it is a flat double-sided triangle with a black outline; with extrusion the
        /// top and bottom faces and the three side walls are drawn.
        /// </summary>
        public static void DrawDisplacements(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Vertex v,
            Color color, float Alpha, float ScaleFactor)
        {
            bool isShrink = ModelDrawer.VertexSettings.IsShrink;
            float shrink = ModelDrawer.VertexSettings.ShrinkDistance;

            bool isContourDrawable = DefaultValues.DrawContour && !Polyline.DontDraw;

            if (!ModelDrawer.VertexSettings.IsExtruded)
            {
                Vector3[] nodes = GetFaceVertices(Collections, v, 0, 1, 2, false, isShrink, shrink);
                nodes = DisplacementsCurrent(v, ScaleFactor, nodes);
                Polyline.Draw(ref nodes, true, Color.Black, false);
                Patch.Draw(ref nodes, color, Alpha);
                // Order 0,2,1 reverses the winding to draw the back face.
                Patch.Draw(nodes[0], nodes[2], nodes[1], color, Alpha);
                return;
            }

            Vector3[] nodesTop = GetFaceVertices(Collections, v, 0, 1, 2, true, isShrink, shrink);
            Vector3[] nodesBottom = GetFaceVertices(Collections, v, 2, 1, 0, true, isShrink, shrink);
            // nodesBottom is in reverse order; it is put back in node order so that index i is
            // the corner under nodesTop[i].
            Array.Reverse(nodesBottom);

            nodesTop = DisplacementsCurrent(v, ScaleFactor, nodesTop);
            nodesBottom = DisplacementsCurrent(v, ScaleFactor, nodesBottom);

            Patch.Draw(ref nodesTop, color, Alpha);
            // Order 2,1,0 reverses the winding so the bottom face points outward.
            Patch.Draw(nodesBottom[2], nodesBottom[1], nodesBottom[0], color, Alpha);
            for (int i = 0; i < 3; i++)
            {
                int j = i + 1 == 3 ? 0 : i + 1;
                Vector3[] side = new Vector3[] { nodesBottom[i], nodesBottom[j], nodesTop[j], nodesTop[i] };
                Patch.Draw(ref side, color, Alpha);
                Patch.Draw(side[0], side[3], side[2], side[1], color, Alpha);
            }

            if (isContourDrawable)
            {
                Polyline.Draw(ref nodesTop, true, Color.Black, false);
                Polyline.Draw(ref nodesBottom, true, Color.Black, false);
                for (int i = 0; i < 3; i++)
                {
                    Polyline.Draw(nodesTop[i], nodesBottom[i], Color.Black, 0F, false);
                }
            }
        }
        #endregion

        #region Current displacements, velocities and accelerations
        /// <summary>
        /// Returns the points moved by ScaleFactor times the rigid motion of the vertex, u = T +
        /// θ × (p − G). With OnlyDispl, the result holds only the scaled displacements.
        /// </summary>
        public static Vector3[] DisplacementsCurrent(Vertex v, float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            return DisplacementsCurrent(v, ScaleFactor, vectemp, OnlyDispl, vectemp.Length);
        }
        /// <summary>
        /// As above, for the first NumNodes points of vectemp only (3 for the vertex corners); any
        /// further point is returned unchanged, or zero with OnlyDispl.
        /// </summary>
        public static Vector3[] DisplacementsCurrent(Vertex v, float ScaleFactor, Vector3[] vectemp, bool OnlyDispl, int NumNodes)
        {
            Vector3[] retVal = new Vector3[vectemp.Length];
            if (!OnlyDispl)
            {
                for (int i = 0; i < vectemp.Length; i++)
                {
                    retVal[i] = vectemp[i];
                }
            }
            for (int i = 0; i < Math.Min(NumNodes, vectemp.Length); i++)
            {
                retVal[i] += RigidMotion(v.Status.U, v.G, ScaleFactor, vectemp[i]);
            }
            return retVal;
        }
        public static Vector3 DisplacementsCurrent(Vertex v, float ScaleFactor, Vector3 vectemp, bool OnlyDispl = false)
        {
            return DisplacementsCurrent(v, v.Status, ScaleFactor, vectemp, OnlyDispl);
        }
        /// <summary>
        /// Single-point form for a given state, e.g. one read back from the results of a step.
        /// </summary>
        public static Vector3 DisplacementsCurrent(Vertex v, VertexState Status, float ScaleFactor, Vector3 vectemp, bool OnlyDispl = false)
        {
            Vector3 retVal = OnlyDispl ? Vector3.Zero : vectemp;
            return retVal + RigidMotion(Status.U, v.G, ScaleFactor, vectemp);
        }
        /// <summary>
        /// Velocities of the first NumNodes points, from the global velocity vector V through the
        /// vertex afferences. A null V gives null.
        /// </summary>
        public static Vector3[] VelocitiesCurrent(Vertex v, float ScaleFactor, Vector3[] vectemp, Vector V, int NumNodes)
        {
            if (V == null)
                return null;

            Vector vel = v.GetVelocities(V);
            return RigidMotion(vel, v.G, ScaleFactor, vectemp, NumNodes);
        }
        /// <summary>
        /// Accelerations of the first NumNodes points, from the global acceleration vector A
        /// through the vertex afferences. A null A gives null.
        /// </summary>
        public static Vector3[] AccelerationsCurrent(Vertex v, float ScaleFactor, Vector3[] vectemp, Vector A, int NumNodes)
        {
            if (A == null)
                return null;

            Vector acc = v.GetAccelerations(A);
            return RigidMotion(acc, v.G, ScaleFactor, vectemp, NumNodes);
        }
        private static Vector3[] RigidMotion(Vector u, Vector3 G, float ScaleFactor, Vector3[] vectemp, int NumNodes)
        {
            double[] U = new double[6];
            for (int i = 0; i < 6; i++)
            {
                U[i] = u[i];
            }
            Vector3[] retVal = new Vector3[vectemp.Length];
            for (int i = 0; i < Math.Min(NumNodes, vectemp.Length); i++)
            {
                retVal[i] = RigidMotion(U, G, ScaleFactor, vectemp[i]);
            }
            return retVal;
        }
        /// <summary>
        /// Small-rotation rigid motion of point p: ScaleFactor (T + θ × (p − G)). For example, θ =
        /// (0,0,0.01) and p − G = (1,0,0) give (0,0.01,0).
        /// </summary>
        private static Vector3 RigidMotion(double[] U, Vector3 G, float ScaleFactor, Vector3 p)
        {
            Vector3 T = new Vector3(Convert.ToSingle(U[0]), Convert.ToSingle(U[1]), Convert.ToSingle(U[2]));
            Vector3 AlphaX = new Vector3(Convert.ToSingle(U[3]), Convert.ToSingle(U[4]), Convert.ToSingle(U[5]));
            return ScaleFactor * (T + Vector3.Cross(AlphaX, p - G));
        }
        #endregion

        #region Results
        /// <summary>
        /// Sums, step by step, the forces of the interfaces attached to the faces of the given
        /// vertices, as Quad.GetForces does for quads; an interface attached to several of them
        /// counts once per vertex.
        /// </summary>
        public static void GetForces(Collections coll, List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps,
            Vector3? G, double[] coeff, out double[] values)
        {
            var ints = new List<Element>();
            foreach (Element e in elements)
            {
                List<int>[] faces = e.GetInterfaces();
                if (faces == null) continue;
                foreach (int key in faces.Where(f => f != null).SelectMany(f => f).Distinct())
                {
                    if (coll.Interfaces.Collection.ContainsKey(key))
                    {
                        ints.Add(coll.Interfaces.Get(key));
                    }
                }
            }

            Interface.GetForces(coll, ints, an, AnalysisKey, Combination, TotalSteps, G, coeff, out values);
        }
        /// <summary>
        /// Sums, step by step, the stored centroid displacements of the given vertices. When the
        /// coefficients sum to zero the length of each translation is taken, otherwise its
        /// projection on coeff. The array is sized from the first vertex's stored states; with no
        /// elements, values stays null.
        /// </summary>
        internal static void GetDisplacements(Collections coll, List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps,
            double[] coeff, out double[] values)
        {
            values = null;
            bool allCoeffZero = coeff.Sum() == 0;
            foreach (Element e in elements)
            {
                var disps = DBManagement.DatabaseManager.database.GetByCombinationKey<VertexState>(
                    DBManagement.DatabaseBase.Tables.VertexStates, AnalysisKey, Combination, e.Key).ToList();

                if (values == null)
                    values = new double[disps.Count()];

                for (int j = 0; j < Math.Min(disps.Count(), values.Length); j++)
                {
                    if (allCoeffZero)
                    {
                        values[j] += Math.Sqrt(disps[j].U[0] * disps[j].U[0] + disps[j].U[1] * disps[j].U[1] + disps[j].U[2] * disps[j].U[2]);
                    }
                    else
                    {
                        values[j] += disps[j].U[0] * coeff[0] + disps[j].U[1] * coeff[1] + disps[j].U[2] * coeff[2];
                    }
                }
            }
        }
        #endregion
    }
}
