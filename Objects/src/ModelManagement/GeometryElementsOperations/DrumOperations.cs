/*
 * Manages drum elements in the model collections: insertion with a duplicate check, ray picking,
 * visibility against the drawing planes, cascading deletion, default mesh settings, drawing and
 * template-usage lookup. Picking goes through CatchNearRayIntersected or CatchListRayIntersected,
 * which filter each drum with IsVisible and then IsRayIntersect. IsRayIntersect first rejects
 * cheaply with a widened bounding box before DrumDraw.RayIntersect does the exact test. Delete
 * calls DeleteComputationalElements first, so quads and line restraints are gone and their nodes
 * handed to the indirect selection before openings, drum nodes and the drum itself are processed.
 * Shared state is read from ModelDrawer.DrumSettings and written into
 * ModelSelector.CollectionsIndirectSelected.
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
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XNALibrary;
using ModelManagement.Mesher;
using ModelManagement.ComputationalElementsOperations;
using Matematics = UtilityLibrary.Matematics;

namespace ModelManagement.GeometryElementsOperations
{
    public static class DrumOperations
    {
        /// <summary>
        /// Returns true when the drum was rejected as a duplicate and false when it was inserted,
        /// so a caller reads true as nothing added. On rejection the user is told and the elements
        /// held in ModelSelector's indirect selection are deleted. On success the same drum object
        /// goes both into collections.Drums and into the indirect-selection drum collection.
        /// </summary>
        public static bool AddInCollection(ref Camera camera, ref Collections collections, Objects.Drum drum)
        {
            // controlla che non ci siano duplicazioni
            bool sovrapposta = CatchSame(ref collections, drum);
            if (sovrapposta)
            {
                // mostro un messaggio all'utente se si sta gia` inserendo lo stesso barrel
                MessageBoxWindow.Show("Barrel is coincident with another existing Barrel!", Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK);
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // aggiungo l'elemento alla relativa collection
            collections.Drums.Insert(drum);
            // The key is read from the indirect-selection collection itself, not from
            // collections.Drums. The result of TryAdd is discarded, so if that key is already
            // taken nothing is added there and no error is raised.
            int newKey = ModelSelector.CollectionsIndirectSelected.Drums.newKey;
            _ = ModelSelector.CollectionsIndirectSelected.Drums.Collection.TryAdd(newKey, drum);
            return false;
        }

        /// <summary>
        /// Reports whether an existing drum has the same node keys as drum. The candidate's keys
        /// and each existing drum's keys both pass through Matematics.Operations.OrdinaVettore
        /// before comparison. The comparison runs position by position over the existing drum's key
        /// count.
        /// </summary>
        public static bool CatchSame(ref Collections Collections, Objects.Drum drum)
        {
            // With no drums there is nothing to match, so the candidate is never a duplicate.
            if (Collections.Drums.Count == 0)
            {
                return false;
            }

            else
            {
                int[] values;
                Objects.Drum d_temp = new();
                // Only NodeKeys of d_temp is used. The candidate's processed keys are computed
                // once here instead of once per existing drum.
                d_temp.NodeKeys = Matematics.Operations.OrdinaVettore(drum.NodeKeys);
                foreach (Objects.Drum d in Collections.Drums.Collection.Values)
                {
                    values = new int[d.NodeKeys.Length];
                    values = Matematics.Operations.OrdinaVettore(d.NodeKeys);
                    // condizione starts true and is ANDed at every position, so one differing key
                    // makes it false and it stays false for that drum.
                    Boolean condizione = true;
                    for (int i = 0; i < d.NodeKeys.Length; i++)
                    {
                        condizione = condizione && values[i] == d_temp.NodeKeys[i];
                    }
                    // The first full match ends the search; later drums are not checked.
                    if (condizione)
                    {
                        return true;
                    }

                    values = null;
                }

                return false;
            }
        }
        /// <summary>
        /// Finds the visible drum that the ray hits nearest. It returns false, with drum and
        /// Distance null, when drums are globally hidden or nothing is hit. Example: hits at
        /// distances 7, 3 and 5 leave MinDistance at 3 with that drum's key. On an exact tie the
        /// earlier drum wins, because only a strictly greater MinDistance is replaced.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out Objects.Drum drum, out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance;

            bool found = false;
            drum = null;
            Distance = null;

            if (ModelDrawer.DrumSettings.IsVisible == false)
            {
                return found;
            }

            // Ray is a struct parameter, so only the local copy is normalized and the caller's ray
            // is left as it was. Distances are then measured along a unit-length direction.
            Ray.Direction.Normalize();

            MinDistance = null;
            DistanceCurrent = null;

            int indexSelected = 0;

            int processor_count = Environment.ProcessorCount;
            int max_degree_of_parallelism = 1;

            // MaxDegreeOfParallelism is 1, so the body runs for at most one drum at a time. The
            // captured found, MinDistance, DistanceCurrent and indexSelected are therefore never
            // written concurrently.
            _ = Parallel.ForEach(from e in Collections.Drums.Collection.Values select e, new ParallelOptions { MaxDegreeOfParallelism = max_degree_of_parallelism }, (_obj, loopState) =>
            {
                Objects.Drum nodeTemp = _obj;
                if (IsVisible(Collections, _camera, nodeTemp))              
                {
                    if (IsRayIntersect(Collections, nodeTemp, Ray, out DistanceCurrent))
                    {
                        found = true;
                        if (MinDistance == null || MinDistance > DistanceCurrent)
                        {
                            MinDistance = DistanceCurrent;
                            indexSelected = nodeTemp.Key;
                        }
                    }
                }
              
            });

            if (found)
            {
                // The chosen drum is fetched again by its key from Drums rather than kept from
                // inside the loop.
                drum = Collections.Drums.Get(indexSelected).GetAs<Objects.Drum>();
                Distance = MinDistance;
            }

            return found;
        }

        /// <summary>
        /// Collects every visible drum the ray hits, in the order Drums enumerates them, with no
        /// sorting by distance. drums is always a list on return, empty when found is false. There
        /// is no global visibility check up front, but IsVisible already returns false when
        /// DrumSettings.IsVisible is off.
        /// </summary>
        public static bool CatchListRayIntersected(ModelLibrary.Collections Collections, Camera _camera, Ray Ray, out List<Objects.Drum> drums)
        {
            float? DistanceCurrent;

            Ray.Direction.Normalize();

            bool found = false;
            drums = null;

            List<Objects.Drum> _drums = new();

            DistanceCurrent = null;

            int processor_count = Environment.ProcessorCount;
            int max_degree_of_parallelism = 1;

            // The body adds to a plain List. That is sound only because parallelism is held at 1,
            // so no two Add calls overlap.
            _ = Parallel.ForEach(from e in Collections.Drums.Collection.Values select e, new ParallelOptions { MaxDegreeOfParallelism = max_degree_of_parallelism }, (_obj, loopState) =>
             {
                 Objects.Drum nodeTemp = _obj;
                 if (IsVisible(Collections, _camera, nodeTemp))              
                 {
                     if (IsRayIntersect(Collections, nodeTemp, Ray, out DistanceCurrent))
                     {
                         found = true;
                         _drums.Add(nodeTemp);
                     }
                 }
             });

            drums = _drums;

            return found;
        }

        /// <summary>
        /// Delegates using only the camera's ViewDirection.
        /// </summary>
        public static bool IsVisible(ModelLibrary.Collections Collections, Camera camera, Objects.Drum Drum)
        {
            return IsVisible(Collections, camera.ViewDirection, Drum);
        }

        /// <summary>
        /// A drum is visible when drums are shown globally and its own Visible flag is set. In
        /// View3D, and in any view ViewDirectionManager does not report as 3D, it is also hidden
        /// when both of its first two nodes lie outside the band between the bottom and top drawing
        /// planes. Other 3D views skip the plane test. Example: one node inside and one outside
        /// gives count 1, so the drum stays visible; both outside gives count 2 and it is hidden.
        /// </summary>
        public static bool IsVisible(ModelLibrary.Collections Collections, ViewDirectionEnum ViewDirection, Objects.Drum Drum)
        {
            bool visible = ModelDrawer.DrumSettings.IsVisible && Drum.Visible;

            if (visible)
            {
                if (ViewDirection == ViewDirectionEnum.View3D)
                {
                    bool visible1 = true;

                    int count = 0;
                    // controllo se uno dei nodi e` visibile, cioe` se e` tra i piani di visione, top e bottom
                    for (int i = 0; i < 2; i++)
                    {
                        // Only NodeKeys[0] and NodeKeys[1] are tested, and both must be present in
                        // Nodes because the collection is indexed directly.
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[Drum.NodeKeys[i]].Point, false, false))
                        {
                            visible1 = visible1;
                        }
                        else
                        {
                            visible1 = visible1 ? false : false;
                            count++;
                        }
                    }

                    // count reaches 2 only when both nodes failed, so a single node inside the
                    // band keeps the drum visible.
                    if (!visible1)
                    {
                        if (count > 1)
                        {
                            visible = false;
                        }

                    }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool visible1 = true;

                    int count = 0;
                    // controllo se uno dei nodi e` visibile, cioe` se e` tra i piani di visione, top e bottom
                    for (int i = 0; i < 2; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[Drum.NodeKeys[i]].Point, false, false))
                        {
                            visible1 = visible1;
                        }
                        else
                        {
                            visible1 = visible1 ? false : false;
                            count++;
                        }
                    }

                    if (!visible1)
                    {
                        if (count > 1)
                        {
                            visible = false;
                        }

                    }
                }
            }

            return visible;
        }

        /// <summary>
        /// Removes the drum and what depends on it, and does nothing if its key is not in Drums.
        /// Computational elements go first, while the drum's QuadKeys and GeometryLineRestraintKeys
        /// are still filled. Then openings are removed by key. Each drum node still present is
        /// passed to the indirect selection instead of being deleted. The drum entry itself is
        /// removed last.
        /// </summary>
        internal static void Delete(Collections collections, Objects.Drum _obj)
        {
            if (collections.Drums.Collection.ContainsKey(_obj.Key))
            {

                DeleteComputationalElements(collections, _obj);

                foreach (int key in _obj.OpeningKeys)
                {
                    _ = collections.Openings.RemoveByKey(key);
                }

                foreach (int key in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(key))
                    {
                        Objects.Node node = collections.Nodes.Get(key).GetAs<Objects.Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                }


                _ = collections.Drums.RemoveByKey(_obj.Key);

            }
        }

        /// <summary>
        /// Removes the drum's quads and geometry line restraints and empties both key lists,
        /// leaving the drum itself in Drums. Keys missing from the Quads or GeometryLineRestraints
        /// collections are skipped. Nodes of every removed quad and line restraint are handed to
        /// NodeOperations.AddNodeInCollectionsIndirectSelected rather than removed here.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, Objects.Drum _obj)
        {
            if (collections.Drums.Collection.ContainsKey(_obj.Key))
            {
                foreach (int key in _obj.QuadKeys)
                {
                    if (collections.Quads.Collection.ContainsKey(key))
                    {
                        Objects.Quad quad_temp = collections.Quads.Get(key).GetAs<Objects.Quad>();
                        foreach (int N in quad_temp.NodeKeys)
                        {
                            if (collections.Nodes.Collection.ContainsKey(N))
                            {
                                Objects.Node node = collections.Nodes.Get(N).GetAs<Objects.Node>();
                                NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                            }
                        }

                        _ = collections.Quads.RemoveByKey(key);
                    }
                }


                // DrawInView3D indexes Quads directly with these keys, so keys of removed quads
                // must not remain on the drum.
                _obj.QuadKeys.Clear();

                foreach (int key in _obj.GeometryLineRestraintKeys)
                {
                    if (collections.GeometryLineRestraints.Collection.ContainsKey(key))
                    {
                        Objects.GeometryLineRestraint lineRestraint = collections.GeometryLineRestraints.Get(key).GetAs<Objects.GeometryLineRestraint>();
                        // The loop walks RestraintKeys backwards by index. If restraint.Delete
                        // removes its own key from this list, the positions still to visit are
                        // unaffected.
                        for (int i = lineRestraint.RestraintKeys.Count - 1; i >= 0; i--)
                        {
                            int RestraintKey = lineRestraint.RestraintKeys.ElementAt(i);
                            if (collections.Restraints.Collection.ContainsKey(RestraintKey))
                            {
                                Objects.Restraint restraint = collections.Restraints.Get(RestraintKey).GetAs<Objects.Restraint>();
                                restraint.Delete(null);
                            }
                        }

                        // These nodes are fetched without a ContainsKey check, unlike the quad
                        // nodes above, so every node of the line restraint must still be in Nodes.
                        foreach (int N in lineRestraint.NodeKeys)
                        {
                            Objects.Node node = collections.Nodes.Get(N).GetAs<Objects.Node>();
                            NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                        }

                        _ = collections.GeometryLineRestraints.RemoveByKey(key);
                    }
                }


                _obj.GeometryLineRestraintKeys.Clear();
            }
        }

        /// <summary>
        /// Copies the mesher's current static QuadLengthMax, QuadNumMinHorizontal and
        /// QuadNumMinVertical onto the drum, overwriting what it held.
        /// </summary>
        internal static void SetDefaultValues(Objects.Drum d)
        {
            d.QuadLengthMax = DrumMesher.QuadLengthMax;
            d.QuadNumMinHorizontal = DrumMesher.QuadNumMinHorizontal;
            d.QuadNumMinVertical = DrumMesher.QuadNumMinVertical;
        }

        /// <summary>
        /// Draws the drum's mesh in a fixed sequence. Each quad is drawn as two faces with opposite
        /// corner order, then its four edges; each vertex triangle is drawn the same way with three
        /// edges; the drum's nodes come last. colorBody is scaled by Alpha first: with Alpha 0.5
        /// every channel of the XNA Color, alpha included, is halved. Edges get a fixed gray as the
        /// first color and colorBorder as the second. Every key in QuadKeys and VertexKeys must
        /// exist, because those collections are indexed directly.
        /// </summary>
        public static void DrawInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, Objects.Drum drum, Color colorBody, Color colorBorder, float ThicknessBorder, float Alpha)
        {
            colorBody *= Alpha;
            Color alphaBorder = Color.Gray;

            foreach (int K in drum.QuadKeys)
            {
                Objects.Quad quad = Collections.Quads.Collection[K];

                CrossVaultOperations.DrawPatch(ref _dev, ref _camera, ref Collections, quad, colorBody, 0, 1, 2, 3);
                CrossVaultOperations.DrawPatch(ref _dev, ref _camera, ref Collections, quad, colorBody, 3, 2, 1, 0);
                for (int i = 0; i < 4; i++)
                {
                    // Wraps the last edge back to corner 0, giving edges 0-1, 1-2, 2-3 and 3-0.
                    int n = i + 1 == 4 ? 0 : i + 1;
                    quad.DrawPatch(alphaBorder, colorBorder, i, n, false, 0, false, ThicknessBorder);
                }
            }

            foreach (int K in drum.VertexKeys)
            {

                Objects.Vertex vertex = Collections.Vertices.Collection[K].GetAs<Objects.Vertex>();
                

                VertexOperations.DrawPatch(vertex, colorBody, colorBorder, ThicknessBorder, 0, 1, 2);
                VertexOperations.DrawPatch(vertex, colorBody, colorBorder, ThicknessBorder, 2, 1, 0);
                    for (int i = 0; i < 3; i++)
                {
                    // Same wrap for the triangle, giving edges 0-1, 1-2 and 2-0.
                    int n = i + 1 == 3 ? 0 : i + 1;
                        VertexOperations.DrawPatch(vertex, alphaBorder, colorBorder, ThicknessBorder, i, n);

                }
            }

            NodeOperations.Draw(drum.NodeKeys);
        }
          /// <summary>
          /// Draws the drum through DrumDraw.Draw, using its first two node points, its reference
          /// system, Ray1, Ray2, the angle range and the thickness law. The alpha comes from the
          /// global DrumSettings.Alpha rather than from an argument. Both NodeKeys[0] and
          /// NodeKeys[1] must exist in Nodes.
          /// </summary>
          public static void DrawInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, Objects.Drum drum, Texture2D texture, float scaleFactorTexture, Color colorPatch, Color colorBorder, float ThicknessBorder)
        {
            XNALibrary.Geometry.DrumDraw.Draw(ref _dev, ref _camera,
                Collections.Nodes.Get(drum.NodeKeys[0]).GetAs<Objects.Node>().Point, Collections.Nodes.Get(drum.NodeKeys[1]).GetAs<Objects.Node>().Point,
                drum.ReferenceSystem.e1, drum.ReferenceSystem.e2, drum.ReferenceSystem.e3, drum.ReferenceSystem.Origin,
                drum.Ray1, drum.Ray2, drum.AngleFirst, drum.AngleLast,
                drum.ThicknessLaw, drum.ThicknessBottom, drum.ThicknessMidle, drum.ThicknessTop,
                colorPatch, ModelDrawer.DrumSettings.Alpha, colorBorder, ThicknessBorder,
                12, 6);
            NodeOperations.Draw(drum.NodeKeys);
        }

        /// <summary>
        /// In the XY view only the drum's nodes are drawn. No shape uses the colors or thickness
        /// passed in.
        /// </summary>
        public static void DrawInViewXY(ref GraphicsDevice _dev, ref Camera _camera, ref ModelLibrary.Collections Collections, Objects.Drum drum, Color colorPatch, Color colorBorder, float ThicknessBorder)
        {
            NodeOperations.Draw(drum.NodeKeys);
        }

        /// <summary>
        /// Tests the ray in two stages. An axis-aligned box around the drum's nodes rejects missed
        /// rays cheaply, and only a box hit leads to the exact DrumDraw.RayIntersect, which writes
        /// Distance. Example: nodes at (0,0,0) and (0,0,5) with Ray1 2 and Ray2 3 give a box from
        /// (-2,-3,0) to (2,3,5), and Z is not widened. A missed box returns false with Distance
        /// null.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, Objects.Drum drum, Ray ray, out float? Distance)
        {
            bool intersect = false;
            Distance = null;

            // porto il mio box in locale, mi basta modificare range della x e della y
            int nSupport = drum.NodeKeys.Length; 
            // The first node is fetched with no presence check. Later nodes that are missing from
            // Nodes are simply left out of the box.
            Vector3 min = Collections.Nodes.Get(drum.NodeKeys[0]).GetAs<Objects.Node>().Point;
            Vector3 max = min;
            for (int i = 1; i < nSupport; i++)
            {
                if (Collections.Nodes.Collection.ContainsKey(drum.NodeKeys[i]))
                {
                    min = Vector3.Min(min, Collections.Nodes.Get(drum.NodeKeys[i]).GetAs<Objects.Node>().Point);
                    max = Vector3.Max(max, Collections.Nodes.Get(drum.NodeKeys[i]).GetAs<Objects.Node>().Point);
                }
            }

            min.X -= drum.Ray1;
            min.Y -= drum.Ray2;

            max.X += drum.Ray1;
            max.Y += drum.Ray2;

            BoundingBox box_drum = new(min, max);
            float? distance_box = box_drum.Intersects(ray);

            if (distance_box.HasValue)
            {
                // Passes the same geometry and the same 12 and 6 arguments as the DrumDraw.Draw
                // call in DrawInView3D.
                intersect = DrumDraw.RayIntersect(ray,
                Collections.Nodes.Get(drum.NodeKeys[0]).GetAs<Objects.Node>().Point, Collections.Nodes.Get(drum.NodeKeys[1]).GetAs<Objects.Node>().Point,
                drum.ReferenceSystem.e1, drum.ReferenceSystem.e2, drum.ReferenceSystem.e3, drum.ReferenceSystem.Origin,
                drum.Ray1, drum.Ray2, drum.AngleFirst, drum.AngleLast,
                drum.ThicknessLaw, drum.ThicknessBottom, drum.ThicknessMidle, drum.ThicknessTop,
                ref Distance, 12, 6);

            }

            return intersect;
        }

        /// <summary>
        /// True when at least one drum uses template t; the per-drum check runs over Drums in
        /// parallel through PLINQ. With no drums the answer is false for every purpose type,
        /// including the load types whose check does not depend on the drum.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(Objects.Template.TemplateBase t, ModelLibrary.Collections collections)
        {
            return collections.Drums.Collection.Values.AsParallel().Cast<Drum>().Where(q => CatchIfTemplateIsUsed(collections, t, q)).Count() > 0;
        }

        /// <summary>
        /// Area load templates match LoadTemplateAreaKey against t.Key. Line, point and vault load
        /// templates are answered by coll.LoadElements alone, so every drum gives the same result
        /// for them. All and any other purpose type return false.
        /// </summary>
        private static bool CatchIfTemplateIsUsed(ModelLibrary.Collections coll, Objects.Template.TemplateBase t, Drum a)
        {
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                    // The masonry material template is matched against MaterialKey.
                    if (a.MaterialKey == t.Key)
                    {
                        return true;
                    }
                    break;

                case PurposeTypeEnum.AreaLoad:
                    if (a.LoadTemplateAreaKey == t.Key)
                    {
                        return true;
                    }
                    break;

                case PurposeTypeEnum.LineLoad:
                    {
                        return (coll.LoadElements.CatchIfTemplateIsUsed(t));
                    }

                case PurposeTypeEnum.PointLoad:
                    {
                        return (coll.LoadElements.CatchIfTemplateIsUsed(t));
                    }

                case PurposeTypeEnum.VaultLoad:
                    {
                        return (coll.LoadElements.CatchIfTemplateIsUsed(t));
                    }


                case PurposeTypeEnum.All:
                default:
                    break;
            }


            return false;

        }

    }
}
