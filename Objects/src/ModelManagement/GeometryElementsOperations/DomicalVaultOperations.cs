using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using Objects;
using System;
using System.Linq;
using System.Windows;
using UtilityLibrary;
using XNALibrary.UIDeviceControl;
using Matematics = UtilityLibrary.Matematics;
using Tipi = UtilityLibrary.Tipi;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Static helpers for domical vaults held in Collections: picking, visibility, drawing,
    /// deleting and copying. A domical vault stands on eight boundary nodes; its mesh is made of
    /// quads, triangles (vertices), ties (trusses) and line restraints, listed in its key lists.
    /// </summary>
    public static class DomicalVaultOperations
    {
        /// <summary>
        /// Returns true when the vault matches an existing one. In that case it is not inserted,
        /// and DoCopy stops copying.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, DomicalVault myVault)
        {
            if (CatchSame(ref collections, myVault))
            {
                MessageBoxWindow.Show("DomicalVault is coincident with another existing DomicalVault!",
                    UtilityLibrary.Software.NameHiStrA,
                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);

                // On a duplicate, the elements gathered in the indirect selection are deleted,
                // which drops what was created for the rejected vault.
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            collections.DomicalVaults.Insert(myVault);
            int newKey = ModelSelector.CollectionsIndirectSelected.DomicalVaults.newKey;
            ModelSelector.CollectionsIndirectSelected.DomicalVaults.Collection.TryAdd(newKey, myVault);
            GroupObjectOperations.AddInGroupObjects(collections, myVault.KeyGroupObjects, myVault.Key, myVault.TypeElem);
            return false;
        }

        /// <summary>
        /// Two vaults are the same when they stand on the same eight nodes, in any order.
        /// </summary>
        public static bool CatchSame(ref Collections collections, DomicalVault myVault)
        {
            if (collections.DomicalVaults.Count == 0)
                return false;
            int[] sortedKeys = Matematics.Operations.OrdinaVettore(myVault.NodeKeys);
            foreach (DomicalVault v in collections.DomicalVaults.Collection.Values)
            {
                int[] otherKeys = Matematics.Operations.OrdinaVettore(v.NodeKeys);
                bool coincident = otherKeys.Length == sortedKeys.Length;
                for (int j = 0; coincident && j < otherKeys.Length; j++)
                {
                    coincident = otherKeys[j] == sortedKeys[j];
                }
                if (coincident)
                    return true;
            }
            return false;
        }

        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out DomicalVault domVault, out float? Distance)
        {
            bool found = false;
            domVault = null;
            Distance = null;
            if (!ModelDrawer.DomicalVaultSettings.IsVisible)
                return found;
            // The ray direction is normalised so that hit distances from different vaults compare
            // in the same units.
            Ray.Direction.Normalize();

            float? mindist = null, dist;
            int myKey = 0;
            foreach (DomicalVault o in Collections.DomicalVaults.Collection.Values)
            {
                if (IsVisible(Collections, _camera, o) && IsRayIntersect(Collections, o, Ray, out dist))
                {
                    found = true;
                    if (mindist == null || dist < mindist)
                    {
                        mindist = dist;
                        myKey = o.Key;
                    }
                }
            }

            // A key of 0 is treated as no vault, so a hit is returned only with a positive key.
            if (found && mindist != null && myKey > 0)
            {
                domVault = Collections.DomicalVaults.Get(myKey).GetAs<DomicalVault>();
                Distance = mindist;
            }
            return found;
        }

        public static bool IsVisible(Collections Collections, Camera Camera, DomicalVault GV)
        {
            return IsVisible(Collections, Camera.ViewDirection, GV);
        }

        /// <summary>
        /// As for the cloister vault: in plan (_100) and in the views that are not 3D the vault is
        /// hidden when more than one of its boundary nodes lies outside the band between the
        /// bottom and top drawing planes; the other views skip the test.
        /// </summary>
        public static bool IsVisible(Collections Collections, Tipi.ViewDirectionEnum ViewDirection, DomicalVault GV)
        {
            bool Visibility = ModelDrawer.DomicalVaultSettings.IsVisible && GV.Visible;
            if (Visibility && (ViewDirection == Tipi.ViewDirectionEnum.XY || !Tipi.ViewDirectionManager.Is3Dview(ViewDirection)))
            {
                int count = 0;
                foreach (int key in GV.NodeKeys)
                {
                    if (!XNALibrary.UIDeviceControl.DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[key].Point, false, false))
                        ++count;
                }
                if (count > 1)
                    Visibility = false;
            }
            return Visibility;
        }

        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, DomicalVault g, Color BodyColor, float Alpha, Color colorBorder, float ThicknessBorder)
        {
            BodyColor = Color.Multiply(BodyColor, Alpha);
            Color gray = Color.Gray;
            foreach (int k in g.QuadKeys)
            {
                Quad myQuad = Collections.Quads[k];
                // Each quad is drawn with both windings, giving a front and a back face offset by
                // half the thickness on either side.
                DrawPatch(ref Collections, myQuad, BodyColor, 0, 1, 2, 3);
                DrawPatch(ref Collections, myQuad, BodyColor, 3, 2, 1, 0);

                for (int j = 0; j < 4; j++)
                {
                    int NodeKeyJ = j + 1 == 4 ? 0 : j + 1;
                    myQuad.DrawPatch(gray, colorBorder, j, NodeKeyJ, false, 0.0f,
                        false, ThicknessBorder, false);
                }
            }
            foreach (int k in g.VertexKeys)
            {
                Vertex myVertex = Collections.Vertices.Collection[k].GetAs<Vertex>();

                VertexOperations.DrawPatch(myVertex, BodyColor, colorBorder, ThicknessBorder, 0, 1, 2, true, false, 0.0f);
                VertexOperations.DrawPatch(myVertex, BodyColor, colorBorder, ThicknessBorder, 2, 1, 0, true, false, 0.0f);

                for (int j = 0; j < 3; j++)
                {
                    int NodeKeyJ = (j + 1) == 3 ? 0 : j + 1;
                    VertexOperations.DrawPatch(myVertex, gray, colorBorder, ThicknessBorder, j, NodeKeyJ, false, 0.0f);
                }
            }

            NodeOperations.Draw(g.NodeKeys);
        }

        public static void DrawView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, DomicalVault GV, Texture2D texture, float scaleFactor)
        {
            foreach (int k in GV.QuadKeys)
            {
                Quad myQuad = Collections.Quads.Collection[k];
                DrawPatch(ref Collections, myQuad, texture, scaleFactor, 0, 1, 2, 3);
                DrawPatch(ref Collections, myQuad, texture, scaleFactor, 3, 2, 1, 0);

                // The four side faces close the thickness along each quad edge.
                DrawPatch(ref Collections, myQuad, Color.Gray, 0, 1);
                DrawPatch(ref Collections, myQuad, Color.Gray, 1, 2);
                DrawPatch(ref Collections, myQuad, Color.Gray, 2, 3);
                DrawPatch(ref Collections, myQuad, Color.Gray, 3, 0);
            }

            NodeOperations.Draw(GV.NodeKeys);
        }

        private static void DrawPatch(ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2)
        {
            // The side face of one quad edge: the edge's two nodes at minus half thickness, then
            // the same two nodes at plus half thickness, in reverse order so the points form a loop.
            Vector3[] PatchPoints = new Vector3[4]
            {
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], -0.5f * q.Thickness[NodeKey1]),
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], -0.5f * q.Thickness[NodeKey2]),
                Collections.Nodes.Collection[q.NodeKeys[NodeKey2]].Point + Vector3.Multiply(q.Normal[NodeKey2], +0.5f * q.Thickness[NodeKey2]),
                Collections.Nodes.Collection[q.NodeKeys[NodeKey1]].Point + Vector3.Multiply(q.Normal[NodeKey1], +0.5f * q.Thickness[NodeKey1]),
            };
            XNALibrary.Geometry.Patch.Draw(ref PatchPoints, myColor);
        }

        private static void DrawPatch(ref Collections Collections, Quad q, Color myColor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] PatchPoints = CloisterVaultOperations.GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            XNALibrary.Geometry.Patch.Draw(ref PatchPoints, myColor);
        }

        private static void DrawPatch(ref Collections Collections, Quad q, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] PatchPoints = CloisterVaultOperations.GetPatchVertices(ref Collections, q, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            XNALibrary.Geometry.Patch.Draw(ref PatchPoints, texture, scaleFactor);
        }

        /// <summary>
        /// A ray that misses the bounding box of the boundary nodes, raised by the piers, the rise
        /// and the key thickness and widened by the base thickness, skips the element tests. Quads
        /// are tested first and the vertices only when no quad was hit; the first hit is returned.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, DomicalVault dv, Ray ray, out float? Distance)
        {
            Distance = null;
            float? myDistance;

            Vector3 minPoint = Collections.Nodes.Get(dv.NodeKeys[0]).GetAs<Node>().Point;
            Vector3 maxPoint = minPoint;
            for (int i = 1; i < dv.NodeKeys.Length; i++)
            {
                minPoint = Vector3.Min(minPoint, Collections.Nodes.Get(dv.NodeKeys[i]).GetAs<Node>().Point);
                maxPoint = Vector3.Max(maxPoint, Collections.Nodes.Get(dv.NodeKeys[i]).GetAs<Node>().Point);
            }
            // The mesher raises the boundary nodes by the pier height when the vault has piers.
            maxPoint.Z += (dv.HasPiedritti ? dv.PiedrittiH : 0) + dv.Freccia + dv.ThicknessKey;
            maxPoint.X += dv.ThicknessBase;
            maxPoint.Y += dv.ThicknessBase;
            minPoint.X -= dv.ThicknessBase;
            minPoint.Y -= dv.ThicknessBase;
            BoundingBox dvBoundBox = new BoundingBox(minPoint, maxPoint);

            if (dvBoundBox.Intersects(ray) == null)
                return false;

            foreach (int k in dv.QuadKeys)
            {
                if (Collections.Quads.Collection[k].IsRayIntersect(ray, out myDistance))
                {
                    Matematics.Operations.CheckDistance(ref Distance, myDistance);
                    break;
                }
            }
            if (Distance == null)
            {
                foreach (int k in dv.VertexKeys)
                {
                    Vertex vertex = Collections.Vertices.Collection[k];
                    if (VertexOperations.IsRayIntersected(ref Collections, vertex, ray, out myDistance))
                    {
                        Matematics.Operations.CheckDistance(ref Distance, myDistance);
                        break;
                    }
                }
            }
            return Distance != null;
        }

        internal static void Delete(Collections collections, DomicalVault _obj)
        {
            if (collections.DomicalVaults.Collection.ContainsKey(_obj.Key))
            {
                // The mesh goes first, while the vault's key lists still name it. Its boundary
                // nodes are then added to the indirect selection before the vault is removed.
                DeleteComputationalElements(collections, _obj);
                foreach (int k in _obj.NodeKeys)
                {
                    Node n = collections.Nodes.Get(k).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
                collections.DomicalVaults.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Removes the quads, vertices, ties and line restraints (with their restraints) of the
        /// vault, putting their nodes in the indirect selection, and clears the key lists.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, DomicalVault _obj)
        {
            foreach (int q in _obj.QuadKeys)
            {
                if (!collections.Quads.Collection.ContainsKey(q))
                    continue;
                Quad qua = collections.Quads.Get(q).GetAs<Quad>();
                foreach (int nodeKey in qua.NodeKeys)
                {
                    Node n = collections.Nodes.Get(nodeKey).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
                collections.Quads.RemoveByKey(q);
            }
            _obj.QuadKeys.Clear();

            foreach (int v in _obj.VertexKeys)
            {
                if (!collections.Vertices.Collection.ContainsKey(v))
                    continue;
                Vertex ve = collections.Vertices.Get(v).GetAs<Vertex>();
                foreach (int nodeKey in ve.NodeKeys)
                {
                    Node n = collections.Nodes.Get(nodeKey).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
                collections.Vertices.RemoveByKey(v);
            }
            _obj.VertexKeys.Clear();

            foreach (int trussKey in _obj.TrussKeys.ToList())
            {
                if (collections.Truss.Collection.ContainsKey(trussKey))
                {
                    Truss t = collections.Truss.Get(trussKey).GetAs<Truss>();
                    TrussOperations.Delete(collections, t);
                }
            }
            _obj.TrussKeys.Clear();

            foreach (int q in _obj.GeometryLineRestraintKeys)
            {
                if (collections.GeometryLineRestraints.Collection.ContainsKey(q))
                {
                    GeometryLineRestraint glr = collections.GeometryLineRestraints.Get(q).GetAs<GeometryLineRestraint>();
                    // Restraints are walked from the end, so the indices still to be visited stay
                    // valid if a deletion shrinks the list.
                    for (int i = glr.RestraintKeys.Count - 1; i >= 0; i--)
                    {
                        int w = glr.RestraintKeys.ElementAt(i);
                        if (collections.Restraints.Collection.ContainsKey(w))
                            collections.Restraints.Get(w).GetAs<Restraint>().Delete(null);
                    }

                    foreach (int nodeKey in glr.NodeKeys)
                    {
                        Node n = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                    }
                    collections.GeometryLineRestraints.RemoveByKey(q);
                }
            }
            _obj.GeometryLineRestraintKeys.Clear();
        }

        public static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, Collections collections)
        {
            int Count = collections.DomicalVaults.Collection.Values.AsParallel().Cast<DomicalVault>().Where(q => CatchIfTemplateIsUsed(collections, t, q)).Count();
            return Count > 0;
        }

        private static bool CatchIfTemplateIsUsed(Collections coll, Objects.Template.TemplateBase t, DomicalVault a)
        {
            switch (t.PurposeType)
            {
                // As for the cloister vault: the material key (and the ties' steel key), or the load
                // elements for the area and vault loads.
                case Tipi.PurposeTypeEnum.MasonryMaterial: if (a.MaterialKey == t.Key) return true; break;
                case Tipi.PurposeTypeEnum.SteelMaterial: return a.MaterialSteelKey == t.Key;
                case Tipi.PurposeTypeEnum.AreaLoad: return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case Tipi.PurposeTypeEnum.VaultLoad: return coll.LoadElements.CatchIfTemplateIsUsed(t);
            }
            return false;
        }

        /// <summary>
        /// Copies each directly selected vault, moved by dx, without its mesh. Returns true and
        /// stops at the first copy that would coincide with an existing vault.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool Isduplicate = false;
            foreach (DomicalVault v in ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection.Values)
            {
                DomicalVault myv = v.Clone<DomicalVault>();
                myv.Selected = false;
                myv.Name = null;
                myv.QuadKeys.Clear();
                myv.VertexKeys.Clear();
                myv.TrussKeys.Clear();
                myv.GeometryLineRestraintKeys.Clear();
                myv.IsGeometryModified = true;
                myv.ReferenceSystem.Origin += dx;

                int j = -1;
                foreach (int k in v.NodeKeys)
                {
                    j += 1;
                    Node n = collections.Nodes.Get(k).GetAs<Node>();
                    n = NodeOperations.TranslateNode(ref collections, n, dx);
                    myv.NodeKeys[j] = n.Key;
                }

                Isduplicate = AddInCollection(ref collections, myv);
                if (Isduplicate)
                    break;
            }
            return Isduplicate;
        }
    }
}
