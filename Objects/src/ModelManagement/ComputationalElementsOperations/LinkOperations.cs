using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.ComputationalElements;
using Objects.Object;
using Objects.Others;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Matematics = UtilityLibrary.Matematics;

namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Static helpers for two-node deformable links, as TrussOperations for trusses: insertion
    /// with duplicate checks, deletion with cross-reference cleanup, picking, snapping, drawing and
    /// copying. A link has no section, so it is drawn and picked as a thin bar.
    /// </summary>
    public static class LinkOperations
    {
        #region Operations
        /// <summary>
        /// Returns true when a link already in the collection joins the same two nodes in either
        /// order.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, Link _l)
        {
            int[] A = Matematics.Operations.OrdinaVettore(_l.NodeKeys);
            foreach (Link l in Collections.Links.Collection.Values)
            {
                int[] B = Matematics.Operations.OrdinaVettore(l.NodeKeys);
                bool IsSame = true;
                for (int i = 0; i < l.NodeKeys.Count(); i++)
                {
                    IsSame = IsSame && B[i] == A[i];
                }

                if (IsSame)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns true when the link was rejected as a duplicate and false when it was inserted.
        /// On a duplicate, the indirect selection is deleted, so any nodes created for this link
        /// are cleaned up. Each end gets a computational node, an existing one at the same place
        /// being reused, as for trusses.
        /// </summary>
        internal static bool AddInCollection(ref Collections collections, Link l, bool WarningMessage = true)
        {
            if (CatchSame(ref collections, l))
            {
                if (WarningMessage)
                {
                    EventLoggerAndDebug.MessageBoxWindow.Show("Link is coincident with another existing Link!"
                        , Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            for (int i = 0; i < l.NodeKeys.Count(); i++)
            {
                Node n = collections.Nodes.Get(l.NodeKeys[i]).GetAs<Node>();
                NodeC nc = null;
                if (NodeCOperations.IsSame(collections, n, ModelDesigner.ElementsSelected, out nc))
                {
                    l.NodeCKeys[i] = nc.Key;
                }
                else
                {
                    nc = new NodeC { NodeKey = n.Key };
                    // With exactly two elements selected, the first one owns end 0 and the last
                    // one owns end 1, so a link drawn between two picked elements joins them.
                    if (ModelDesigner.ElementsSelected.Count() == 2)
                    {
                        Element e = i == 0 ? ModelDesigner.ElementsSelected.First() : ModelDesigner.ElementsSelected.Last();
                        if (e != null)
                            nc.MasterElements.Add(new KeyElementTypePair(e.Key, e.TypeElem));
                    }

                    // A computational node must have at least one master, so the geometric node
                    // stands in when no element was assigned.
                    if (nc.MasterElements.Count() == 0)
                    {
                        nc.MasterElements.Add(new KeyElementTypePair(n.Key, n.TypeElem));
                    }

                    collections.NodeC.Insert(nc);
                    l.NodeCKeys[i] = nc.Key;
                }
            }

            collections.Links.Insert(l);
            int newKey = ModelSelector.CollectionsIndirectSelected.Links.newKey;
            ModelSelector.CollectionsIndirectSelected.Links.Collection.TryAdd(newKey, l);

            // Back-references are added after insertion, because l.Key is only valid once the
            // collection has assigned it.
            foreach (int i in l.NodeCKeys)
            {
                collections.NodeC.Get(i).GetAs<NodeC>().SlaveElements.Add(new KeyElementTypePair(l.Key, l.TypeElem));
            }

            GroupObjectOperations.AddInGroupObjects(collections, l.KeyGroupObjects, l.Key, l.TypeElem);

            return false;
        }
        /// <summary>
        /// Removes a link and unlinks it from everything that refers to it. End nodes,
        /// computational nodes and attached restraints go into the indirect selection, so the
        /// caller can also drop the ones left orphaned. It does nothing when the key is not
        /// present.
        /// </summary>
        internal static void Delete(Collections collections, Link _obj)
        {
            if (_obj == null || !collections.Links.Collection.ContainsKey(_obj.Key)) return;

            foreach (int i in _obj.NodeKeys)
            {
                if (collections.Nodes.Collection.ContainsKey(i))
                {
                    Node n = collections.Nodes.Get(i).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                }
            }

            foreach (int i in _obj.NodeCKeys)
            {
                if (collections.NodeC.Collection.ContainsKey(i))
                {
                    NodeC nc = collections.NodeC.Get(i).GetAs<NodeC>();
                    // Walked backwards so RemoveAt does not shift entries still to be checked.
                    for (int j = nc.SlaveElements.Count - 1; j >= 0; j--)
                    {
                        KeyElementTypePair e = nc.SlaveElements[j];
                        if (e.Key == _obj.Key && e.Value == _obj.TypeElem)
                        {
                            nc.SlaveElements.RemoveAt(j);
                        }
                    }

                    NodeCOperations.AddNodeCInCollectionsIndirectSelected(collections, nc, _obj.TypeElem);
                }
            }

            // A generated link is also listed in its parent element (a slab's links or a
            // geometry frame's rigid links). The key is removed there so the parent does not point
            // at a deleted link.
            if (_obj.ParentTypeElement != ElementTypeEnum.None)
            {
                Element e = collections.TryGetElement(_obj.ParentKey, _obj.ParentTypeElement);
                if (e != null)
                {
                    e.GetLinkKeysList()?.Remove(_obj.Key);
                    if (e is GeometryFrame gf)
                    {
                        gf.RigidLinkKeys?.Remove(_obj.Key);
                    }
                }
            }

            foreach (Restraint r in collections.Restraints.Collection.Values.Cast<Restraint>().Where(x =>
                         x.ComputationalElementType == _obj.TypeElem && x.ComputationalElementKey == _obj.Key))
            {
                int newKey = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(newKey, r);
            }

            collections.Links.RemoveByKey(_obj.Key);
        }
        /// <summary>
        /// Tags the link with the group key.
        /// </summary>
        internal static void SetGroupKey(GroupObjects gr, Collections Collections, Link l)
        {
            l.KeyGroupObjects = gr.Key;
        }
        /// <summary>
        /// Copies every directly selected link shifted by dx. Each copy becomes an independent,
        /// unparented link with new nodes. Copying stops at the first copy rejected as a
        /// duplicate, and the method returns true in that case.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool found = false;

            foreach (Link l in ModelSelector.CollectionsDirectSelected.Links.Collection.Values)
            {
                Link q = l.Clone<Link>();
                q.Selected = false;
                q.Name = null;
                q.ReferenceSystem.Origin = q.ReferenceSystem.Origin + dx;
                q.ParentKey = -1;
                q.ParentTypeElement = ElementTypeEnum.None;
                q.NodeCKeys = new int[2];
                int i = -1;
                foreach (int j in l.NodeKeys)
                {
                    i++;
                    Node n = collections.Nodes.Get(j).GetAs<Node>();
                    n = NodeOperations.TranslateNode(ref collections, n, dx);
                    q.NodeKeys[i] = n.Key;
                }

                found = AddInCollection(ref collections, q);
                if (found)
                {
                    break;
                }
            }
            return found;
        }
        #endregion

        #region Visibility and picking
        internal static bool IsVisible(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Link l)
        {
            return IsVisible(Collections, _camera.ViewDirection, ViewType, l);
        }
        /// <summary>
        /// In the 3D view and in 2D views, a link is hidden only when both end nodes lie outside
        /// the band between the bottom and top drawing planes. Other 3D views apply no plane
        /// filter.
        /// </summary>
        internal static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Link l)
        {
            bool visible = ModelDrawer.LinkSettings.IsVisible && l.Visible;
            if (visible && (ViewDirection == ViewDirectionEnum.View3D || !ViewDirectionManager.Is3Dview(ViewDirection)))
            {
                int scmr = 0;
                for (int i = 0; i < 2; i++)
                {
                    if (!DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[l.NodeKeys[i]].Point, false, false))
                    {
                        scmr += 1;
                    }
                }

                if (scmr > 1)
                {
                    visible = false;
                }
            }

            return visible;
        }
        /// <summary>
        /// Finds the visible link whose pick cylinder the ray hits nearest to the ray origin.
        /// NotGenerated limits the search to links without a parent. The method returns false,
        /// with both out values null, when link display is off or nothing is hit.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Ray ray, bool NotGenerated,
            out Link l, out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance = null;
            bool found = false;
            l = null;
            Distance = null;
            if (!ModelDrawer.LinkSettings.IsVisible)
            {
                return found;
            }

            ray.Direction.Normalize();

            int myKey = 0;
            bool checkIfNotGenerated = true;
            // MaxDegreeOfParallelism is 1, so the body runs one item at a time and the shared
            // MinDistance, myKey and found need no locks.
            Parallel.ForEach(Collections.Links.Collection.Values,
                new ParallelOptions { MaxDegreeOfParallelism = 1 }, (Link _l, ParallelLoopState loopState) =>
                {
                    if (NotGenerated)
                    {
                        checkIfNotGenerated = _l.ParentTypeElement == ElementTypeEnum.None;
                    }
                    if (IsVisible(Collections, _camera, ViewType, _l) && checkIfNotGenerated)
                    {
                        if (IsRayIntersect(Collections, _l, ray, out DistanceCurrent))
                        {
                            found = true;
                            if (MinDistance == null || DistanceCurrent < MinDistance)
                            {
                                MinDistance = DistanceCurrent;
                                myKey = _l.Key;
                            }
                        }
                    }
                });
            if (found && Collections.Links.Collection.ContainsKey(myKey))
            {
                l = Collections.Links.Get(myKey).GetAs<Link>();
                Distance = MinDistance;
            }

            return found;
        }
        /// <summary>
        /// Tests the ray against a cylinder around the link as it is currently drawn, displaced
        /// in a results view. The radius is three bold line thicknesses, so the thin link stays
        /// easy to pick. Any exception is logged and reported as no hit.
        /// </summary>
        internal static bool IsRayIntersect(Collections collections, Link l, Ray ray, out float? Distance)
        {
            Distance = null;
            float? DistanceCurrent = null;
            try
            {
                Vector3[] v = new Vector3[2];
                for (int i = 0; i < 2; i++)
                {
                    v[i] = collections.Nodes.Get(l.NodeKeys[i]).GetAs<Node>().Point;
                }

                if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                {
                    v = DisplacementsCurrent(collections, l, ModelDrawer.ScaleFactorResponse, v);
                }

                float r = 3 * ModelDrawer.ThicknessBold();
                if (Cone.RayIntersect(ray, v[0], v[1], r, r, ref DistanceCurrent, 3, r))
                {
                    Distance = DistanceCurrent;
                }
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, "Error in LinkOperations>IsRayIntersect");
            }

            return Distance != null;
        }
        #endregion

        #region Snap
        /// <summary>
        /// Stops at the first link that produces a snap point. Generated links are considered
        /// only when IsComputational is set.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection,
            ViewTypeEnum ViewType, Collections collections, Ray ray, float toll,
            bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            if (!ModelDrawer.LinkSettings.IsVisible)
            {
                return false;
            }

            foreach (Link l in collections.Links.Collection.Values)
            {
                if (IsComputational || l.ParentTypeElement == ElementTypeEnum.None)
                {
                    if (!IsVisible(collections, ViewDirection, ViewType, l))
                    {
                        continue;
                    }

                    Vector3[] vect = new Vector3[2];
                    vect[0] = collections.Nodes.Get(l.NodeKey1).GetAs<Node>().Point;
                    vect[1] = collections.Nodes.Get(l.NodeKey2).GetAs<Node>().Point;
                    if (ModelSnapOperations.FindSnap(ref found, vect, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Draw
        /// <summary>
        /// The drawing radius: three bold line thicknesses when extruded, twice the fine line
        /// thickness otherwise, since a link has no section of its own.
        /// </summary>
        private static float GetR(ElementViewSettings settings)
        {
            return settings.IsExtruded ? 3 * ModelDrawer.ThicknessBold() : 2 * ModelDrawer.ThicknessFine();
        }
        /// <summary>
        /// Draws the undeformed link with the colours the settings give (the selection flag
        /// drives the border, the link's own selection the fill), as a cone when extruded and as a
        /// line otherwise. In a results view the colour is faded with the undeformed transparency.
        /// </summary>
        public static void Draw(Link l, ElementViewSettings settings, bool selected)
        {
            Collections collections = ModelLibrary.Model.GetIstance().Collections;
            settings.Draw(l, selected, out Color body, out float alpha, out Color border, out float thicknessBorder);

            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                alpha = ModelDrawer.AlphaUndeformed;
            }
            Vector3 v1 = collections.Nodes.Get(l.NodeKey1).GetAs<Node>().Point;
            Vector3 v2 = collections.Nodes.Get(l.NodeKey2).GetAs<Node>().Point;
            if (settings.IsExtruded)
            {
                float R = GetR(settings);
                Cone.Draw(v1, v2, R, R, body, 6, alpha, true, border, thicknessBorder);
            }
            else
            {
                Polyline.Draw(v1, v2, body * alpha, thicknessBorder);
            }

            // End nodes are drawn only when exactly one element is selected.
            if (ModelSelector.NumOfElementsSelected == 1)
            {
                NodeOperations.Draw(l.NodeKeys, l.Selected);
            }
        }
        /// <summary>
        /// Draws the deformed link in the given colour.
        /// </summary>
        internal static void DrawDisplacements(ref Microsoft.Xna.Framework.Graphics.GraphicsDevice _dev, ref Camera _camera, ref Collections collections,
            Link l, Color BodyColor, float Alpha, float ScaleFactorResponse)
        {
            Vector3[] v = new Vector3[2];
            for (int i = 0; i < 2; i++)
            {
                v[i] = collections.Nodes.Get(l.NodeKeys[i]).GetAs<Node>().Point;
            }

            v = DisplacementsCurrent(collections, l, ScaleFactorResponse, v);
            if (ModelDrawer.LinkSettings.IsExtruded)
            {
                float R = GetR(ModelDrawer.LinkSettings);
                Cone.Draw(v[0], v[1], R, R, BodyColor, 6, Alpha);
            }
            else
            {
                Polyline.Draw(v[0], v[1], BodyColor * Alpha);
            }
        }
        /// <summary>
        /// Returns the end points moved by ScaleFactor times the translations of the computational
        /// nodes. With OnlyDispl, vectemp is ignored and the result holds only the scaled
        /// displacements.
        /// </summary>
        public static Vector3[] DisplacementsCurrent(Collections collections, Link l, float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
        {
            Vector3[] v = new Vector3[2];
            if (!OnlyDispl)
            {
                for (int i = 0; i < 2; i++)
                {
                    v[i] = vectemp[i];
                }
            }

            for (int j = 0; j < 2; j++)
            {
                NodeC nc = collections.NodeC.Get(l.NodeCKeys[j]).GetAs<NodeC>();
                Vector3 TrVector = new Vector3((float)nc.Status.U[0], (float)nc.Status.U[1], (float)nc.Status.U[2]);
                v[j] = v[j] + ScaleFactor * TrVector;
            }

            return v;
        }
        /// <summary>
        /// Draws the link local axes at its reference system. The axis length is 20% of the link
        /// length, read from the node positions.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, Link l)
        {
            Vector3 v1 = Collections.Nodes.Collection[l.NodeKeys[0]].Point;
            float r = (Collections.Nodes.Collection[l.NodeKeys[1]].Point - v1).Length() * 0.2f;

            ModelDrawer.DrawReferenceSystem(l.ReferenceSystem, Vector3.Zero, r);
        }
        #endregion
    }
}
