/*
 * Static helpers for dome elements in the model. They cover adding a dome to the shared
 * Collections (refusing one whose processed node keys match an existing dome), visibility against
 * the camera view and drawing planes, ray picking through the dome's quads and vertices, drawing,
 * deletion, and checking whether a template is referenced. Picking runs CatchNearRayIntersected,
 * then IsVisible, then IsRayIntersect, and keeps the nearest hit. Deletion removes the dome's
 * quads, vertices and restraint lines first and then the dome itself. Along the way the affected
 * nodes are pushed into the static ModelSelector.CollectionsIndirectSelected, which several
 * methods here share.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using Objects;
using Objects.Template;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using ModelManagement.Mesher;

namespace ModelManagement.GeometryElementsOperations {
    public static class DomeOperations {
        /// <summary>
        /// Returns true when the dome is refused as a duplicate: the user is warned and the
        /// indirect-selection elements are deleted. Otherwise it inserts the dome, registers it in
        /// the indirect selection too, and returns false.
        /// </summary>
        public static bool AddInCollection(ref Camera camera, ref Collections collections, Dome dome) {
            if(CatchSame(ref collections, dome)) {
                MessageBoxWindow.Show("Dome is coincident with another existing Dome!",
                    Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }
            collections.Domes.Insert(dome);
            // The indirect-selection entry is keyed by that collection's own newKey, not by the
            // dome's Key in Domes.
            int tempKey = ModelSelector.CollectionsIndirectSelected.Domes.newKey;
            ModelSelector.CollectionsIndirectSelected.Domes.Collection.TryAdd(tempKey, dome);
            return false;
        }
        /// <summary>
        /// Both key arrays are passed through Operations.OrdinaVettore and then compared position
        /// by position. Arrays of different length never match, and the first existing dome that
        /// matches ends the search.
        /// </summary>
        public static bool CatchSame(ref Collections Collections, Objects.Dome drum) {
            // An empty Domes collection can hold no duplicate, so nothing is processed.
            if(Collections.Domes.Count == 0) return false;

            int[] nodesOrd;
            Dome drum2 = new Dome();
            // Only NodeKeys of this scratch Dome is used; it holds the incoming dome's processed
            // keys once, instead of redoing them for every existing dome.
            drum2.NodeKeys = Operations.OrdinaVettore(drum.NodeKeys);
            foreach(Dome d in Collections.Domes.Collection.Values) {
                nodesOrd = new int[d.NodeKeys.Length];
                nodesOrd = Operations.OrdinaVettore(d.NodeKeys);
                bool b = d.NodeKeys.Length == drum2.NodeKeys.Length;
                // Because b is part of the loop condition, the comparison stops at the first
                // differing position.
                for(int i = 0; b && i < d.NodeKeys.Length; i++) {
                    b = b && (nodesOrd[i] == drum2.NodeKeys[i]);
                }
                if(b) return true;
                nodesOrd = null;
            }
            return false;
        }

        /// <summary>
        /// Among visible domes hit by the ray, it keeps the key and distance of the nearest one and
        /// returns true. When nothing is hit, it returns false and both outputs stay null.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out Dome dome, out float? Distance) {
            // Ray is a value type passed by copy, so only this method's copy is normalized, and
            // that copy is used for every test below.
            Ray.Direction.Normalize();
            bool isSelected = false;
            dome = null;
            Distance = null;
            float? minDistance = null;
            float? tempDistance = null;
            int k = 0;
            foreach(var d in Collections.Domes.Collection.Values) {
                if(IsVisible(Collections, _camera, d) && IsRayIntersect(Collections, d, Ray, out tempDistance)) {
                    isSelected = true;
                    // A hit is skipped unless it is strictly nearer than the best so far, so with
                    // equal distances the first dome enumerated wins. The first hit is taken while
                    // minDistance is still null.
                    if(minDistance != null && !(tempDistance < minDistance)) continue;
                    minDistance = tempDistance;
                    k = d.Key;
                }
            }
            if(isSelected) {
                // The winning dome is fetched again by its key from Domes rather than kept from
                // the loop.
                dome = Collections.Domes.Get(k).GetAs<Dome>();
                Distance = minDistance;
            }
            return isSelected;
        }

        /// <summary>
        /// Delegates to the overload below, using the camera's current view direction.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera Camera, Dome Dome) {
            return IsVisible(Collections, Camera.ViewDirection, Dome);
        }
        /// <summary>
        /// A dome is visible only if dome drawing is enabled in the global settings and the dome's
        /// own Visible flag is set. In section and other non-3D views, its nodes are also checked
        /// against the bottom and top drawing planes.
        /// </summary>
        public static bool IsVisible(Collections Collections, ViewDirectionEnum _cameraView, Dome Dome) {
            bool isVisible = ModelDrawer.DomeSettings.IsVisible && Dome.Visible;
            if(isVisible) {
                if(_cameraView == ViewDirectionEnum.Section) {
                    bool b = true;
                    int z = 0;
                    // Node keys not found in Nodes are ignored. z counts the nodes lying outside
                    // the drawing-plane band.
                    for(int i = 0; i < Dome.NodeKeys.Length; i++) {
                        if(Collections.Nodes.Collection.ContainsKey(Dome.NodeKeys[i])) {
                            Vector3 point = Collections.Nodes.Collection[Dome.NodeKeys[i]].Point;
                            if(DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(point, false, false)) b = b && true;
                            else {
                                b = b && false;
                                ++z;
                            }
                        }
                    }
                    // b turns false as soon as z is above zero, so this reduces to z > 1. With
                    // four nodes and one outside, the dome stays visible; with two outside, it is
                    // hidden.
                    if(!b && z > 1) isVisible = false;
                } else if(!ViewDirectionManager.Is3Dview(_cameraView)) {
                    bool b = true;
                    int z = 0;
                    for(int i = 0; i < Dome.NodeKeys.Length; i++) {
                        if(Collections.Nodes.Collection.ContainsKey(Dome.NodeKeys[i])) {
                            Vector3 point = Collections.Nodes.Collection[Dome.NodeKeys[i]].Point;
                            if(DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(point, false, false)) b = b && true;
                            else {
                                b = b && false;
                                ++z;
                            }
                        }
                    }
                    if(!b && z > 1) isVisible = false;
                }
            }
            return isVisible;
        }
        /// <summary>
        /// Alpha scales every channel of the body colour, alpha included: Alpha 0.5 turns
        /// (200,100,50,255) into (100,50,25,127). Each quad is drawn as two patches with opposite
        /// corner orders, and then its border edges in fixed gray. Triangular vertices get the same
        /// treatment with three corners, and the dome's nodes are drawn last.
        /// </summary>
        public static void DrawInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Dome dome, Color colorBody, Color colorBorder, float ThicknessBorder, float Alpha) {
            colorBody *= Alpha;
            Color color = Color.Gray;
            foreach(int quadKey in dome.QuadKeys) {
                Quad quad = Collections.Quads.Collection[quadKey];
                CrossVaultOperations.DrawPatch(ref _dev, ref _camera, ref Collections, quad, colorBody, 0, 1, 2, 3);
                CrossVaultOperations.DrawPatch(ref _dev, ref _camera, ref Collections, quad, colorBody, 3, 2, 1, 0);
                for(int i = 0; i < 4; i++) {
                    // k wraps to 0 after the last corner, giving the closed edge loop 0-1, 1-2,
                    // 2-3, 3-0.
                    int k = i + 1 == 4 ? 0 : i + 1;
                    quad.DrawPatch(color, colorBorder, i, k, false, 0, false, ThicknessBorder);
                }
            }
            foreach(int vertexKey in dome.VertexKeys) {
                Vertex vertex = Collections.Vertices.Collection[vertexKey].GetAs<Vertex>();
                VertexOperations.DrawPatch(vertex, colorBody, colorBorder, ThicknessBorder, 0, 1, 2);
                VertexOperations.DrawPatch(vertex, colorBody, colorBorder, ThicknessBorder, 2, 1, 0);
                for(int i = 0; i < 3; i++) {
                    // Same wrap for three corners: edges 0-1, 1-2, 2-0.
                    int k = i + 1 == 3 ? 0 : i + 1;
                    VertexOperations.DrawPatch(vertex, color, colorBorder, ThicknessBorder, i, k, false);
                }
            }
            NodeOperations.Draw(dome.NodeKeys);
        }
        /// <summary>
        /// DomeDraw receives the first node's point (so NodeKeys must not be empty), axis e1, and
        /// two sets of the three radii shifted by plus and minus half a thickness. The bottom
        /// thickness applies to Ray1 and Ray2 and the top thickness to Ray3: Ray1 = 5 with
        /// ThicknessBottom = 0.4 gives 5.2 and 4.8. Alpha comes from the global dome settings, not
        /// from a parameter.
        /// </summary>
        public static void DrawInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Dome dome, Texture2D texture, float scaleFactorTexture, Color colorBorder, float ThicknessBorder) {
            DomeDraw.Draw(ref _dev, ref _camera, Collections.Nodes.Get(dome.NodeKeys[0]).GetAs<Node>().Point, dome.ReferenceSystem.e1, dome.Ray1 + 0.5f * dome.ThicknessBottom, dome.Ray2 + 0.5f * dome.ThicknessBottom, dome.Ray3 + 0.5f * dome.ThicknessTop,
                          dome.Ray1 - 0.5f * dome.ThicknessBottom, dome.Ray2 - 0.5f * dome.ThicknessBottom, dome.Ray3 - 0.5f * dome.ThicknessTop, dome.Zsup, 6, 12, texture, scaleFactorTexture, Color.LightGray, ModelDrawer.DomeSettings.Alpha, colorBorder, ThicknessBorder);
            NodeOperations.Draw(dome.NodeKeys);
        }
        /// <summary>
        /// In this view only the dome's nodes are drawn.
        /// </summary>
        public static void DrawInViewXY(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Dome dome, Color colorPatch, Color colorBorder, float ThicknessBorder) {
            NodeOperations.Draw(dome.NodeKeys);
        }
        #region Catch Select
        /// <summary>
        /// Quads are tried first, and the loop stops at the first quad hit, so the reported
        /// distance belongs to that quad in QuadKeys order. Vertices are tried only when no quad
        /// gave a distance, again stopping at the first hit. The result is true whenever a distance
        /// was recorded.
        /// </summary>
        static bool IsRayIntersect(Collections Collections, Dome dome, Ray ray, out float? Distance) {
            bool b = false;
            Distance = null;
            float? dis = null;
            foreach(int quadKey in dome.QuadKeys) {
                if(!Collections.Quads.Collection[quadKey].IsRayIntersect(ray, out dis)) continue;
                Operations.CheckDistance(ref Distance, dis);
                break;
            }
            if(Distance != null) b = true;
            else {
                foreach(var vertexKey in dome.VertexKeys) {
                    Vertex vertex = Collections.Vertices.Collection[vertexKey];
                    if(VertexOperations.IsRayIntersected(ref Collections, vertex, ray, out dis)) {
                        Operations.CheckDistance(ref Distance, dis);
                        break;
                    }
                }
                if(Distance != null) b = true;
            }
            return b;
        }
        /// <summary>
        /// Node arguments are positions in GP.NodeKeys, not node keys. Each corner is moved along
        /// the panel normal by half the thickness: +normal when NodeKey1 &lt;= NodeKey4, -normal
        /// otherwise. Reversing the order therefore tests the opposite face; Thickness 0.3 shifts
        /// each corner by 0.15.
        /// </summary>
        static void CheckIfPatchIsRayIntersect(ref Collections Collections, GeometryPanel GP, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, ref Ray ray, out float? Distance) {
            Distance = null;
            float extrusion = 1;
            if(NodeKey1 > NodeKey4) extrusion = -1;
            Vector3 v3_1 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey1]].Point + Vector3.Multiply(GP.Normal, extrusion * 0.5f * GP.Thickness);
            Vector3 v3_2 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey2]].Point + Vector3.Multiply(GP.Normal, extrusion * 0.5f * GP.Thickness);
            Vector3 v3_3 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey3]].Point + Vector3.Multiply(GP.Normal, extrusion * 0.5f * GP.Thickness);
            Vector3 v3_4 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey4]].Point + Vector3.Multiply(GP.Normal, extrusion * 0.5f * GP.Thickness);
            PickingEngine.RayIntersectsPatch(ref ray, ref v3_1, ref v3_2, ref v3_3, ref v3_4, ref Distance);
        }
        /// <summary>
        /// Builds the side face across the panel's thickness for one edge: both nodes at -half
        /// thickness, then back along the edge at +half thickness.
        /// </summary>
        static void CheckIfPatchIsRayIntersect(ref Collections Collections, GeometryPanel GP, int NodeKey1, int NodeKey2, ref Ray ray, out float? Distance) {
            Distance = null;
            Vector3 v3_1 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey1]].Point + Vector3.Multiply(GP.Normal, -0.5f * GP.Thickness);
            Vector3 v3_2 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey2]].Point + Vector3.Multiply(GP.Normal, -0.5f * GP.Thickness);
            Vector3 v3_3 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey2]].Point + Vector3.Multiply(GP.Normal, 0.5f * GP.Thickness);
            Vector3 v3_4 = Collections.Nodes.Collection[GP.NodeKeys[NodeKey1]].Point + Vector3.Multiply(GP.Normal, 0.5f * GP.Thickness);
            PickingEngine.RayIntersectsPatch(ref ray, ref v3_1, ref v3_2, ref v3_3, ref v3_4, ref Distance);
        }
        #endregion
        /// <summary>
        /// Collects geometry panels that match the screen rectangle spanned by the initial and
        /// current mouse positions, using the first four node keys of each panel. Returns true if
        /// any panel was added.
        /// </summary>
        public static bool CatchInRectangularSelection(Camera Camera, Collections Collections, Ray Ray, out ConcurrentBag<Element> openings) {
            bool b = false;
            openings = new ConcurrentBag<Element>();
            float w1 = Camera.MousePositionInitial.X;
            float h1 = Camera.MousePositionInitial.Y;
            float w2 = Camera.MousePositionCurrent.X;
            float h2 = Camera.MousePositionCurrent.Y;
            // True when the initial X exceeds the current X, as in a drag from X 400 to 100. It
            // selects the crossing rule; the other direction needs full containment.
            bool leftToRight = w1 > w2;
            // Min and max bounds make the rectangle independent of which corner the drag started
            // from.
            float wMin = Math.Min(w1, w2);
            float wMax = Math.Max(w1, w2);
            float hMin = Math.Min(h1, h2);
            float hMax = Math.Max(h1, h2);

            int nPoints = 4;
            Vector3[] vect = new Vector3[nPoints];
            Vector3 barycenter = new Vector3();
            bool isVisible = true;
            foreach(var gp in Collections.GeometryPanels.Collection.Values) {
                for(int k = 0; k < nPoints; k++) {
                    vect[k] = Collections.Nodes.Get(gp.NodeKeys[k]).Point;
                    barycenter = 0.5f * (barycenter + vect[k]);
                }
                Ray ray = Camera.CameraRay;
                Vector3.Dot(Vector3.Subtract(barycenter, ray.Position), ray.Direction);
                if(leftToRight) {
                    isVisible = false;
                    // Crossing rule, first test: any single projected corner inside the rectangle
                    // is enough.
                    for(int k = 0; k < nPoints; k++) {
                        Vector3 vector = Camera.Project(vect[k]);
                        isVisible = (vector.X >= wMin) && (vector.X <= wMax) && (vector.Y >= hMin) && (vector.Y <= hMax);
                        if(isVisible) break;
                    }
                    // With no corner inside, the projected edges 0-1, 1-2, 2-3 and 3-0 are tested
                    // in turn, stopping at the first edge that crosses the rectangle.
                    if(!isVisible) {
                        Vector3 vector1 = Camera.Project(vect[0]);
                        Vector3 vector2 = Camera.Project(vect[1]);
                        isVisible = ModelOperations.CheckIfLineIntersectRectangleSelection(vector1, vector2,
                          wMin, wMax, hMin, hMax);
                        if(!isVisible) {
                            vector1 = Camera.Project(vect[1]);
                            vector2 = Camera.Project(vect[2]);
                            isVisible = ModelOperations.CheckIfLineIntersectRectangleSelection(vector1, vector2,
                              wMin, wMax, hMin, hMax);
                            if(!isVisible) {
                                vector1 = Camera.Project(vect[2]);
                                vector2 = Camera.Project(vect[3]);
                                isVisible = ModelOperations.CheckIfLineIntersectRectangleSelection(vector1, vector2,
                                  wMin, wMax, hMin, hMax);
                                if(!isVisible) {
                                    vector1 = Camera.Project(vect[3]);
                                    vector2 = Camera.Project(vect[0]);
                                    isVisible = ModelOperations.CheckIfLineIntersectRectangleSelection(vector1, vector2,
                                      wMin, wMax, hMin, hMax);
                                }
                            }
                        }
                    }
                } else {
                    isVisible = true;
                    // Containment rule: every projected corner must lie inside, so one corner
                    // outside on X or Y rejects the panel.
                    for(int k = 0; k < nPoints; k++) {
                        Vector3 vector = Camera.Project(vect[k]);
                        isVisible = isVisible && (vector.X >= wMin) && (vector.X <= wMax) && (vector.Y >= hMin) && (vector.Y <= hMax);
                    }
                }
                if(isVisible) {
                    b = true;
                    openings.Add(gp);
                }
            }
            return b;
        }
        /// <summary>
        /// Nothing happens when the dome's key is absent from Domes. Otherwise its computational
        /// elements go first, while its key lists are still filled. Next its nodes that still exist
        /// are added to the indirect selection, and finally the dome is removed by key.
        /// </summary>
        internal static void Delete(Collections collections, Dome _obj) {
            if(collections.Domes.Collection.ContainsKey(_obj.Key)) {
                DeleteComputationalElements(collections, _obj);

                foreach(int nodeKey in _obj.NodeKeys) {
                    if(collections.Nodes.Collection.ContainsKey(nodeKey)) {
                        Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                }
                collections.Domes.RemoveByKey(_obj.Key);
            }
        }
        /// <summary>
        /// For each owned quad, vertex and geometry line restraint still present, its nodes are
        /// added to the indirect selection and the element is removed. Keys not found are skipped,
        /// and nodes are kept. Every key list on the dome is cleared afterwards, so a second call
        /// finds nothing to remove.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, Objects.Dome _obj) {
            foreach(int quadKey in _obj.QuadKeys) {
                if(collections.Quads.Collection.ContainsKey(quadKey)) {
                    Quad quad = collections.Quads.Get(quadKey).GetAs<Quad>();
                    foreach(int nodeKey in quad.NodeKeys) {
                        Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                    collections.Quads.RemoveByKey(quadKey);
                }
            }
            _obj.QuadKeys.Clear();
            foreach(int vertexKey in _obj.VertexKeys) {
                if(collections.Vertices.Collection.ContainsKey(vertexKey)) {
                    Vertex vertex = collections.Vertices.Get(vertexKey).GetAs<Vertex>();
                    foreach(int nodeKey in vertex.NodeKeys) {
                        Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                    collections.Vertices.RemoveByKey(vertexKey);
                }
            }
            _obj.VertexKeys.Clear();

            foreach(int restraintLineKey in _obj.GeometryLineRestraintKeys) {
                if(collections.GeometryLineRestraints.Collection.ContainsKey(restraintLineKey)) {
                    GeometryLineRestraint geometryLine = collections.GeometryLineRestraints.Get(restraintLineKey).GetAs<GeometryLineRestraint>();
                    // Walks RestraintKeys backwards by index, which keeps the remaining indices
                    // valid if deleting a restraint takes its key out of this list.
                    for(int i = geometryLine.RestraintKeys.Count - 1; i >= 0; --i) {
                        int key = geometryLine.RestraintKeys.ElementAt(i);
                        if(collections.Restraints.Collection.ContainsKey(key)) {
                            collections.Restraints.Get(key).GetAs<Restraint>().Delete(null);
                        }
                    }
                    foreach(int nodeKey in geometryLine.NodeKeys) {
                        Node node = collections.Nodes.Get(nodeKey).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                    collections.GeometryLineRestraints.RemoveByKey(restraintLineKey);
                }
            }
            _obj.GeometryLineRestraintKeys.Clear();
        }

        /// <summary>
        /// Copies the mesher's current settings into the dome: maximum quad length and minimum
        /// horizontal and vertical quad counts.
        /// </summary>
        internal static void SetDefaultValues(Dome d) {
            d.QuadLengthMax = DomeMesher.QuadLengthMax;
            d.QuadNumMinHorizontal = DomeMesher.QuadNumMinHorizontal;
            d.QuadNumMinVertical = DomeMesher.QuadNumMinVertical;
        }

        /// <summary>
        /// True when at least one dome references the template, evaluated in parallel across all
        /// domes; every value must cast to Dome. Load templates checked collection-wide still need
        /// one dome to be tested, so with no domes the result is false.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections) {
            return (from q in collections.Domes.Collection.Values.AsParallel().Cast<Dome>() where CatchIfTemplateIsUsed(collections, t, q) select q).Count() > 0;
        }

        static bool CatchIfTemplateIsUsed(Collections coll, TemplateBase t, Dome a) {
            switch(t.PurposeType) {
                case PurposeTypeEnum.MasonryMaterial:
                    // The dome's material key takes a masonry material template.
                    if(a.MaterialKey == t.Key) return true;
                    break;
                // An area load template matches through the dome's own area load key.
                case PurposeTypeEnum.AreaLoad:
                    if(a.LoadTemplateAreaKey == t.Key) return true;
                    break;
                case PurposeTypeEnum.LineLoad:
                    // Line, point and vault load templates are checked against the whole load
                    // collection and not against this dome. Any one dome therefore gives the
                    // answer for all of them.
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.PointLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.VaultLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                // Any other purpose type is never reported as used by a dome.
                default:
                    break;
            }
            return false;
        }
    }
}
