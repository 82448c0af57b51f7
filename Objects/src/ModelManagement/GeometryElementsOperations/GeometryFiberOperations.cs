/*
 * Handles geometry fibers, four-node quads with a thickness and a normal, in the interactive
 * model. It picks them by screen rectangle or ray, decides visibility, draws faces and side walls,
 * finds snap points and nearby restraints, and adds, initialises, copies and deletes them. Most
 * methods read corner points from Collections.Nodes through f.NodeKeys and follow the static
 * ModelDrawer.FiberSettings flags IsVisible, IsExtruded, IsShrink and ShrinkDistance. Init sets
 * Thickness, the reference system and f.G, which the vertex builders read, so it has to run before
 * a fiber is drawn or picked. AddInCollection chains CatchSame, Init and insertion, and DoCopy
 * passes cloned fibers through it.
 */
using EventLoggerAndDebug;
using ExcelLibrary.Excel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Material;
using Objects.Object;
using Objects.Others;
using Objects.Template;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using XNALibrary;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;

namespace ModelManagement.GeometryElementsOperations
{
    public static partial class GeometryFiberOperations
    {
        /// <summary>
        /// Adds to Fibers every fiber whose projected corners pass
        /// Operations.IntersectionTestForGUI against the rectangle spanned by the initial and
        /// current mouse positions. Returns true when at least one fiber was added.
        /// </summary>
        public static bool CatchInRectangularSelection(ref Camera Camera, Collections Collections, Ray Ray ,out ConcurrentBag<Element> Fibers)
        {
            bool found = false;

            Fibers = new ConcurrentBag<Element>();

            //Calibrazione Camera
            Vector2 pos_mouse_I = Camera.MousePositionInitial;
            Vector2 pos_mouse = Camera.MousePositionCurrent;

            // True when the drag goes from right to left; the flag is handed to the intersection
            // test together with the rectangle.
            bool mouseOrientation = pos_mouse_I.X > pos_mouse.X;
            float Xmin = Math.Min(pos_mouse_I.X, pos_mouse.X);
            float Xmax = Math.Max(pos_mouse_I.X, pos_mouse.X);
            float Ymin = Math.Min(pos_mouse_I.Y, pos_mouse.Y);
            float Ymax = Math.Max(pos_mouse_I.Y, pos_mouse.Y);

            //Conversione
            List<Vector2> SegmentVertices = new List<Vector2>();
            List<Vector2> Plane2 = new List<Vector2>();

            // Corners in order (Xmin,Ymax), (Xmax,Ymax), (Xmax,Ymin), (Xmin,Ymin). They are built
            // from the min/max values, so the drag direction does not change the rectangle.
            Plane2.Add(new Vector2(Xmin, Ymax));
            Plane2.Add(new Vector2(Xmax, Ymax));
            Plane2.Add(new Vector2(Xmax, Ymin));
            Plane2.Add(new Vector2(Xmin, Ymin));

            int NumOfNodesInFiber = 4;

            foreach (GeometryFiber f in Collections.GeometryFibers.Collection.Values)
            {
                 for (int i = 0; i < NumOfNodesInFiber; i++)
                 {
                    // Camera.Project2 maps each node to screen space so it can be compared with
                    // the mouse rectangle.
                    SegmentVertices.Add(Camera.Project2(Collections.Nodes.Get(f.NodeKeys[i]).Point));
                 }

                if (Operations.IntersectionTestForGUI(mouseOrientation, Plane2, SegmentVertices))
                {
                    found = true;
                    Fibers.Add(f);
                }

                //Svuoto per riciclare la memoria già allocata
                SegmentVertices.Clear();
            }

            Plane2 = null;
            SegmentVertices = null;

            return found;
        }

        /// <summary>
        /// Finds the visible fiber whose surface the ray hits nearest. With NotGenerated set, only
        /// fibers whose ParentTypeElement is None qualify. fiber and Distance stay null when
        /// nothing is hit.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out GeometryFiber fiber, out float? Distance)
        {
            bool found = false;
            fiber = null;
            Distance = null;

            if (!ModelDrawer.FiberSettings.IsVisible)
                return found;

            float? DistanceCurrent;
            // The direction is made unit length so the hit distances of different fibers are on
            // the same scale and can be compared.
            ray.Direction.Normalize();
            float? MinDistance = null;
            DistanceCurrent = null;
            int myKey = 0;

            bool checkIfNotGenerated = true;

            // MaxDegreeOfParallelism = 1 runs the body for one fiber at a time. So found,
            // MinDistance, myKey and checkIfNotGenerated, all captured by the lambda, are never
            // updated by two iterations at once.
            Parallel.ForEach(Collections.GeometryFibers.Collection.Values,
            new ParallelOptions { MaxDegreeOfParallelism = 1 },
            (_obj, loopState) => 
            {
                GeometryFiber f = _obj;

                // checkIfNotGenerated is recomputed for each fiber only in NotGenerated mode;
                // otherwise it keeps its initial true.
                if (NotGenerated)
                    checkIfNotGenerated = f.ParentTypeElement == ElementTypeEnum.None ? true : false;

                if (IsVisible(Collections, _viewdiretion, ViewType, f) && checkIfNotGenerated && IsRayIntersect(Collections, f, ray, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, out DistanceCurrent))
                {
                    found = true;
                    // Keeps the smallest distance: hits at 5.0, then 3.2, then 4.1 leave
                    // MinDistance at 3.2 and myKey pointing to the second fiber.
                    if (MinDistance == null || DistanceCurrent < MinDistance)
                    {
                        MinDistance = DistanceCurrent;
                        myKey = f.Key;
                    }
                }
            });

            // Only the key and the distance are kept inside the loop, so the winning fiber is
            // fetched again by key afterwards.
            if (found && Collections.GeometryFibers.Collection.ContainsKey(myKey))
            {
                fiber = Collections.GeometryFibers.Get(myKey).GetAs<GeometryFiber>();
                Distance = MinDistance;
            }
            return found;
        }

        /// <summary>
        /// Same search as CatchNearRayIntersected, with two differences. It has no early return
        /// when fibers are hidden, which leaves that check to IsVisible. It always tests the
        /// extruded, unshrunk shape, whatever the display settings.
        /// </summary>
        public static bool CatchNearRayIntersectedBridge(Collections Collections, ViewDirectionEnum _viewdiretion, ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out GeometryFiber fiber, out float? Distance)
        {
            bool found = false;
            fiber = null;
            Distance = null;


            float? DistanceCurrent;
            ray.Direction.Normalize();
            float? MinDistance = null;
            DistanceCurrent = null;
            int myKey = 0;

            bool checkIfNotGenerated = true;

            Parallel.ForEach(Collections.GeometryFibers.Collection.Values,
                new ParallelOptions { MaxDegreeOfParallelism = 1 },
                (_obj, loopState) =>
                {
                    GeometryFiber f = _obj;

                    if (NotGenerated)
                        checkIfNotGenerated = f.ParentTypeElement == ElementTypeEnum.None ? true : false;

                    if (IsVisible(Collections, _viewdiretion, ViewType, f) && checkIfNotGenerated && IsRayIntersect(Collections, f, ray,true,false, out DistanceCurrent, true))
                    {
                        found = true;
                        if (MinDistance == null || DistanceCurrent < MinDistance)
                        {
                            MinDistance = DistanceCurrent;
                            myKey = f.Key;
                        }
                    }
                });

            if (found && Collections.GeometryFibers.Collection.ContainsKey(myKey))
            {
                fiber = Collections.GeometryFibers.Get(myKey).GetAs<GeometryFiber>();
                Distance = MinDistance;
            }
            return found;
        }

        public static bool IsVisible(Collections Collections, Camera Camera, ViewTypeEnum ViewType, GeometryFiber fiber)
        {
            return IsVisible(Collections, Camera.ViewDirection, ViewType, fiber);
        }

        public static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, GeometryFiber fiber)
        {
            // A fiber is a candidate only when fibers are shown globally and its own Visible flag
            // is set.
            bool res = ModelDrawer.FiberSettings.IsVisible && fiber.Visible;
            if (res)
            {
                // In View3D, and in any direction that ViewDirectionManager.Is3Dview rejects, the
                // corners are checked against the band between the bottom and top drawing planes.
                // Other 3D directions skip this test.
                if (ViewDirection == ViewDirectionEnum.View3D)
                {
                    // alloutofplane turns false at the first outside corner, so the test hides the
                    // fiber when two or more of its four corners lie outside the band. One outside
                    // corner keeps it visible; two hide it.
                    bool alloutofplane = true;
                    int Npointout = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[fiber.NodeKeys[i]].Point, false, false))
                        {
                        }
                        else
                        {
                            alloutofplane &= false;
                            Npointout += 1;
                        }
                    }
                    if (!alloutofplane && Npointout > 1)
                        res = false;
                }
                else
                {
                    if (!ViewDirectionManager.Is3Dview(ViewDirection))
                    {
                        bool alloutofplane = true;
                        int Npointout = 0;
                        for (int i = 0; i < 4; i++)
                        {
                            if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[fiber.NodeKeys[i]].Point, false, false))
                            {
                            }
                            else
                            {
                                alloutofplane &= false;
                                Npointout += 1;
                            }
                        }
                        if (!alloutofplane && Npointout > 1)
                            res = false;
                    }
                }
            }

            // In the computational view, a fiber generated from another element (ParentTypeElement
            // not None) is hidden, overriding everything above.
            if (ViewType == ViewTypeEnum.Computational && fiber.ParentTypeElement != ElementTypeEnum.None)
                res = false;

            return res;
        }

        /// <summary>
        /// Tests the ray against the fiber's faces and returns in Distance the value gathered from
        /// those tests. Any exception raised during node lookup or testing is logged and reported
        /// as no hit.
        /// </summary>
        internal static bool IsRayIntersect(Collections collections, GeometryFiber f, Ray ray,bool IsExtruded,bool IsShrink, out float? Distance,bool IsResponseUndeformed = false)
        {
            bool found = false;
            Distance = null;
            float? DistanceCurrent;
            DistanceCurrent = null;

            try
            {

                Vector3[] vertices = new Vector3[4];
                Vector3[] vertices2 = new Vector3[4];
                // In shrink mode, the face uses each corner moved the fraction ShrinkDistance of
                // the way toward f.G. With ShrinkDistance 0.1, a corner at (0,0,0) and f.G at
                // (10,0,0) give (1,0,0).
                if (IsShrink)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        vertices[i] = collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>().Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>().Point);
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Otherwise, vertices is the face offset half the thickness along Normal
                        // and vertices2 the face offset the other way. For a thickness of 0.2,
                        // they sit 0.1 above and 0.1 below the nodes.
                        vertices[i] = collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>().Point + (0.5f * f.Thickness) * f.Normal;
                        vertices2[i] = collections.Nodes.Get(f.NodeKeys[i]).GetAs<Node>().Point - (0.5f * f.Thickness) * f.Normal;
                    }
                }

                // The bounding box spans both vertex arrays and serves as a quick rejection before
                // the two patch tests.
                Vector3 maxCoords = vertices.First();
                Vector3 minCoords = vertices.First();

                for (int I = 1; I < vertices.Length; I++)
                {
                    minCoords = Vector3.Min(minCoords, vertices[I]);
                    maxCoords = Vector3.Max(maxCoords, vertices[I]);
                }

                for (int I = 0; I < vertices2.Length; I++)
                {
                    minCoords = Vector3.Min(minCoords, vertices2[I]);
                    maxCoords = Vector3.Max(maxCoords, vertices2[I]);
                }

                BoundingBox bb = new BoundingBox(minCoords, maxCoords);
                float? length = bb.Intersects(ray);
                if (length != null)
                {
                    // Both faces are tested, and ModelOperations.CheckDistance folds each result
                    // into Distance, so a hit on either face counts.
                    PickingEngine.RayIntersectsPatch(ref ray, ref vertices[0], ref vertices[1], ref vertices[2], ref vertices[3], ref DistanceCurrent);
                    ModelOperations.CheckDistance(ref Distance, DistanceCurrent);

                    PickingEngine.RayIntersectsPatch(ref ray, ref vertices2[0], ref vertices2[1], ref vertices2[2], ref vertices2[3], ref DistanceCurrent);
                    ModelOperations.CheckDistance(ref Distance, DistanceCurrent);

                 
                }
                vertices = null;

                if (Distance.HasValue)
                    found = true;

            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error in FiberOperations>IsRayIntersect");
            }

            return found;
        }


        /// <summary>
        /// Shortcut that tests the extruded, unshrunk shape.
        /// </summary>
        internal static bool IsRayIntersected(ref Collections Collections, GeometryFiber f, Ray ray, out float? Distance)
        {
            return IsRayIntersect(Collections, f, ray, true, false, out Distance);
        }

        /// <summary>
        /// Draws the fiber's local axes with a length of one fifth of the shorter of edges 1-2 and
        /// 2-3; edges of 5 and 2 give axes 0.4 long.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, GeometryFiber f)
        {
            float LengthScale = 0;

            Vector3 node1 = Collections.Nodes.Collection[f.NodeKeys[0]].Point;
            Vector3 node2 = Collections.Nodes.Collection[f.NodeKeys[1]].Point;
            Vector3 node3 = Collections.Nodes.Collection[f.NodeKeys[2]].Point;

            LengthScale = Math.Min((node3 - node2).Length(), (node2 - node1).Length()) * 0.2f;

            Vector3 C = Vector3.Zero;
            // When extruded, the axes are shifted along Normal to 0.6 of the thickness, just past
            // the top face at 0.5; otherwise to 0.1 of it. A thickness of 10 gives an offset of 6
            // or 1.
            if (ModelDrawer.FiberSettings.IsExtruded)
                C = f.Normal * f.Thickness * 0.6f;
            else
                C = f.Normal * f.Thickness * 0.1f;

            ModelDrawer.DrawReferenceSystem(f.ReferenceSystem, C, LengthScale);
        }

        public static void Draw(ref GraphicsDevice dev, ref Camera camera, ref Collections collections, GeometryFiber f, Color BodyColor, Color BorderColor, float ThicknessBorder, float Alpha)
        {

            // Any response other than Deformed replaces the caller's alpha with
            // ModelDrawer.AlphaUndeformed.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.Deformed)
                Alpha = ModelDrawer.AlphaUndeformed;

            // A fiber tied to a master element is drawn red, or blue when it is its own master
            // (same key and type); either color overrides the BodyColor passed in.
            if (f.MasterElementType != ElementTypeEnum.None)
            {
                BodyColor = Color.Red;

                if (f.MasterElementKey == f.Key && f.MasterElementType == f.TypeElem)
                    BodyColor = Color.Blue;
            }

            // Multiplying the color by Alpha scales all four channels, which is how transparency
            // is applied here.
            BodyColor = BodyColor * Alpha;
            // The top face, in order 0-1-2-3, gets sign +1 in the internal DrawPatch. The bottom
            // face, in order 3-2-1-0, gets sign -1, so it lies on the other side of the nodes with
            // reversed winding. Only the top face draws its contour.
            DrawPatch(ref dev, ref camera, ref collections, f, BodyColor, BorderColor, ThicknessBorder, 0, 1, 2, 3, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, true);
            DrawPatch(ref dev, ref camera, ref collections, f, BodyColor, BorderColor, ThicknessBorder, 3, 2, 1, 0, ModelDrawer.FiberSettings.IsExtruded, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance, false);

            // When extruded, gray side walls over edges 0-1, 1-2, 2-3 and 3-0 close the solid
            // between the two faces.
            if (ModelDrawer.FiberSettings.IsExtruded)
            {
                Color ColBord = Color.Gray;
                DrawPatch(ref dev, ref camera, ref collections, f, ColBord, BorderColor, 0, 1, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance);
                DrawPatch(ref dev, ref camera, ref collections, f, ColBord, BorderColor, 1, 2, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance);
                DrawPatch(ref dev, ref camera, ref collections, f, ColBord, BorderColor, 2, 3, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance);
                DrawPatch(ref dev, ref camera, ref collections, f, ColBord, BorderColor, 3, 0, ModelDrawer.FiberSettings.IsShrink, ModelDrawer.FiberSettings.ShrinkDistance);
            }
          
            // Node markers are drawn only when exactly one element is selected.
            if (ModelSelector.NumOfElementsSelected == 1)
                NodeOperations.Draw(f.NodeKeys, f.Selected);
        }

        /// <summary>
        /// Textured variant: draws both faces with the texture, taking the display flags from
        /// FiberSettings through GetPatchVertices, then draws the nodes.
        /// </summary>
        public static void Draw(ref GraphicsDevice dev, ref Camera camera, ref Collections collections, GeometryFiber f, Texture2D texture, Color ColorBorder, float ScaleFactor)
        {
            DrawPatch(ref dev, ref camera, ref collections, f, texture, ScaleFactor, 0, 1, 2, 3);
            DrawPatch(ref dev, ref camera, ref collections, f, texture, ScaleFactor, 3, 2, 1, 0);
            NodeOperations.Draw(f.NodeKeys);
        }

        /// <summary>
        /// Builds one side wall over the edge from NodeKey1 to NodeKey2, which are positions in
        /// f.NodeKeys rather than node keys. The bottom pair comes first, then the top pair,
        /// forming a closed quad.
        /// </summary>
        public static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, GeometryFiber f, Color BodyColor, Color BorderColor, int NodeKey1, int NodeKey2, bool IsShrink, float ShrinkDistance, bool ShowContour = true, float ThicknessBorder = 0, bool ShowOnlyTopBottomContour = true)
        {
            Vector3[] vertices = new Vector3[4];
            // Thickness is raised to at least 0.1, so a zero-thickness fiber still shows walls 0.1
            // high.
            float thickness = Math.Max(0.1f, f.Thickness);
            if (IsShrink)
            {
                vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(f.Normal, -0.5f * thickness);
                vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(f.Normal, -0.5f * thickness);
                vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(f.Normal, 0.5f * thickness);
                vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(f.Normal, 0.5f * thickness);
            }
            else
            {
                vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, -0.5f * thickness);
                vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, -0.5f * thickness);
                vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, 0.5f * thickness);
                vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, 0.5f * thickness);
            }

            Patch.Draw(ref vertices, BodyColor, 1, true);

            // With ShowContour, the whole quad outline is drawn. Otherwise
            // ShowOnlyTopBottomContour draws just the bottom edge (0-1) and the top edge (2-3).
            if (ShowContour)
            {
                if(f.Selected)
                    XNALibrary.Geometry.Polyline.Draw(ref vertices, true, BorderColor, ThicknessBorder);
                else
                    XNALibrary.Geometry.Polyline.Draw(ref vertices, true, BorderColor, ThicknessBorder);
            }
            else
                if (ShowOnlyTopBottomContour)
            {
                XNALibrary.Geometry.Polyline.Draw(vertices[0], vertices[1], BorderColor, ThicknessBorder, false);
                XNALibrary.Geometry.Polyline.Draw(vertices[2], vertices[3], BorderColor, ThicknessBorder, false);
            }
            vertices = null;
        }


        /// <summary>
        /// Textured side wall with the same vertex layout as the colored overload, but using the
        /// raw thickness and the global shrink settings.
        /// </summary>
        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, GeometryFiber f, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2)
        {
            Vector3[] vertices = new Vector3[4];
            if (ModelDrawer.FiberSettings.IsShrink)
            {
                vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(f.Normal, -0.5f * f.Thickness);
                vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(f.Normal, -0.5f * f.Thickness);
                vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(f.Normal, (0.5f) * f.Thickness);
                vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(f.Normal, (0.5f) * f.Thickness);
            }
            else
            {
                vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, -0.5f * f.Thickness);
                vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, -0.5f * f.Thickness);
                vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, (0.5f) * f.Thickness);
                vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, (0.5f) * f.Thickness);
            }

            Patch.Draw(ref vertices, texture, scaleFactor, true);

            vertices = null;

        }

        internal static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, GeometryFiber f, Color BodyColor, Color ColorBorder, float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool IsShrink, float ShrinkDistance, bool ShowContour = true, Vector4? plane = null)
        {
            // sign is -1 when the first index is larger, which is how the reversed order 3,2,1,0
            // selects the bottom face and 0,1,2,3 the top.
            float sign = NodeKey1 > NodeKey2 ? -1 : 1;
            Vector3[] vertices = GetPatchVertices(ref Collections, f, NodeKey1, NodeKey2, NodeKey3, NodeKey4, IsExtruded, IsShrink, ShrinkDistance, sign);
            // When a plane is given, every vertex is projected onto it before drawing.
            if (plane != null)
                for(int i=0; i < vertices.Length;i++)
                {
                    vertices[i] = UtilityLibrary.Matematics.Operations.ProjectVector3ToPlane(plane.Value, vertices[i]);
                }

            Patch.Draw(ref vertices, BodyColor, 1, true);

            if (ShowContour)
                XNALibrary.Geometry.Polyline.Draw(ref vertices, true, ColorBorder, ThicknessBorder);

            vertices = null;
        }

        /// <summary>
        /// Returns the four face corners in the requested order. When extruded, each corner is
        /// offset sign*0.5*thickness along Normal, with thickness at least 0.1; when not extruded,
        /// the nodes themselves are used. Shrink moves each point the fraction ShrinkDistance
        /// toward f.G before any offset.
        /// </summary>
        private static Vector3[] GetPatchVertices(ref Collections Collections, GeometryFiber f, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool IsExtruded, bool IsShrink, float ShrinkDistance, float sign)
        {
            Vector3[] vertices = new Vector3[4];
            float thickness = Math.Max(0.1f, f.Thickness);

            if (IsExtruded)
            {
                if (IsShrink)
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point + ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);

                }
                else
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * thickness);
                }
            }
            else
            {
                if (IsShrink)
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + +ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point);
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + +ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point);
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point + +ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point);
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point + +ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point);
                }
                else
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point;
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point;
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point;
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point;
                }
            }
            return vertices;
        }

        private static void DrawPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, GeometryFiber f, Texture2D texture, float scaleFactor, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4)
        {
            Vector3[] vertices = GetPatchVertices(ref Collections, f, NodeKey1, NodeKey2, NodeKey3, NodeKey4);
            Patch.Draw(ref vertices, texture, scaleFactor, true);
            vertices = null;
        }

        /// <summary>
        /// Same layout as the overload above, but the flags come from FiberSettings, Thickness is
        /// used raw and sign comes from NodeKey1 &gt; NodeKey4. Passing Shrink false lets snapping
        /// use the unshrunk extruded faces.
        /// </summary>
        private static Vector3[] GetPatchVertices(ref Collections Collections, GeometryFiber f, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, bool Shrink = true)
        {
            //Calibro il verso del nodo
            float sign = 1;

            if (NodeKey1 > NodeKey4)
                sign = -1;

            Vector3[] vertices = new Vector3[4];
            if (ModelDrawer.FiberSettings.IsExtruded)
            {
                if (Shrink && ModelDrawer.FiberSettings.IsShrink)
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point + ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point) + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);

                }
                else
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point + Vector3.Multiply(f.Normal, sign * 0.5f * f.Thickness);
                }
            }
            else
            {
                if (ModelDrawer.FiberSettings.IsShrink)
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + +ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point);
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + +ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point);
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point + +ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point);
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point + +ModelDrawer.FiberSettings.ShrinkDistance * (f.G - Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point);
                }
                else
                {
                    vertices[0] = Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point;
                    vertices[1] = Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point;
                    vertices[2] = Collections.Nodes.Collection[f.NodeKeys[NodeKey3]].Point;
                    vertices[3] = Collections.Nodes.Collection[f.NodeKeys[NodeKey4]].Point;
                }
            }

            return vertices;
        }

        /// <summary>
        /// Looks up the fiber by key and does nothing when the key is absent.
        /// </summary>
        public static void FindNearRestraint(Collections Collections, int key)
        {
            if (Collections.GeometryFibers.Collection.ContainsKey(key))
            {
                var f = Collections.GeometryFibers.Get(key).GetAs<GeometryFiber>();
                FindNearRestraint(Collections, f);
            }
        }

        public static void FindNearRestraint(Collections Collections, GeometryFiber f)
        {
            // Each of the four lateral walls, over edges 0-1, 1-2, 2-3 and 3-0, is passed to both
            // the line and the surface restraint searches.
            for (int i = 0; i < 4; i++)
            {
                var vertices = GetVerticesLateral(Collections, f, i, (i + 1) == 4 ? 0 : i + 1);
                GeometryLineRestraintOperations.FindNearRestraint(Collections, vertices);
                SurfaceRestraintOperations.FindNearRestraint(Collections, vertices);
                vertices = null;
            }
        }

        /// <summary>
        /// Wall quad over one edge, offset half the thickness below and above the nodes; here the
        /// thickness is not raised to any minimum.
        /// </summary>
        private static List<Vector3> GetVerticesLateral(Collections Collections, GeometryFiber f, int NodeKey1, int NodeKey2)
        {
            var vertices = new List<Vector3>
            {
                Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, -0.5f * f.Thickness),
                Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, -0.5f * f.Thickness),
                Collections.Nodes.Collection[f.NodeKeys[NodeKey2]].Point + Vector3.Multiply(f.Normal, 0.5f * f.Thickness),
                Collections.Nodes.Collection[f.NodeKeys[NodeKey1]].Point + Vector3.Multiply(f.Normal, 0.5f * f.Thickness)
            };
            return vertices;
        }

        /// <summary>
        /// Applies Operations.OrdinaVettore to the key array of the new fiber and to that of each
        /// stored fiber, then compares the results position by position. The first full match
        /// returns true.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, GeometryFiber _f)
        {
            int[] aux;
            int[] nodekeysOrdered = Operations.OrdinaVettore(_f.NodeKeys);
            foreach (GeometryFiber item in Collections.GeometryFibers.Collection.Values)
            {
                aux = new int[item.NodeKeys.Length];
                aux = Operations.OrdinaVettore(item.NodeKeys);

                bool res = true;
                for (int i = 0; i < item.NodeKeys.Length; i++)
                    res = res && aux[i] == nodekeysOrdered[i];

                if (res)
                    return true;

                aux = null;

            }
            return false;
        }
        /// <summary>
        /// Returns true when the fiber is rejected, either as a duplicate of an existing fiber or
        /// as degenerate per Init. On rejection, a message is shown and the indirectly selected
        /// elements are deleted. Otherwise the fiber is inserted, registered in the indirect
        /// selection under that collection's next key, and added to its groups.
        /// </summary>
        internal static bool AddInCollection(ref Collections collections, GeometryFiber f)
        {
            if (CatchSame(ref collections, f))
            {
                MessageBoxWindow.Show("GeometryFiber is coincident with another existing Fiber!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);

                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            // Init runs before Insert, so the stored fiber already has its thickness, reference
            // system and f.G.
            if (Init(collections, f))
            {
                MessageBoxWindow.Show("Unable to add Fiber: GeometryFiber has an edge of zero length!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);

                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            collections.GeometryFibers.Insert(f);

            int myNewKeyIndirect = ModelSelector.CollectionsIndirectSelected.GeometryFibers.newKey;

            ModelSelector.CollectionsIndirectSelected.GeometryFibers.Collection.TryAdd(myNewKeyIndirect, f);

            GroupObjectOperations.AddInGroupObjects(collections, f.KeyGroupObjects, f.Key, f.TypeElem);
            return false;
        }

        /// <summary>
        /// Prepares a fiber for use and returns true when it is degenerate. Thickness is taken from
        /// a FiberMaterial template when the material key points to one. The local frame has e1
        /// from node 1 to node 2, e3 normal to nodes 1, 2 and 3, and e2 = e3 x e1, with its origin
        /// at node 1.
        /// </summary>
        public static bool Init(Collections Collections, GeometryFiber f, bool ShowAlert = true, bool SolverCall = false)
        {
            //copio informazioni sullo spessore dal materiale originale
            if (Collections.Templates[f.MaterialKey] is FiberMaterial M)
                f.Thickness = M.Thickness;

            f.ReferenceSystem.e1 = Vector3.Normalize(Collections.Nodes[f.NodeKey2].Point - Collections.Nodes[f.NodeKey1].Point);
            // e3 is normalized to unit length; nodes 1, 2 and 3 on one line give a zero vector.
            Vector3 e3 = Vector3.Cross(f.ReferenceSystem.e1, Vector3.Normalize(Collections.Nodes[f.NodeKey3].Point - Collections.Nodes[f.NodeKey1].Point));
            f.ReferenceSystem.e3 = e3 == Vector3.Zero ? e3 : Vector3.Normalize(e3);
            f.ReferenceSystem.e2 = Vector3.Cross(f.ReferenceSystem.e3, f.ReferenceSystem.e1);
            f.ReferenceSystem.Origin = Collections.Nodes[f.NodeKey1].Point;

            bool res = false;
            // The four nodes are mapped into that frame and flattened to 2D. When
            // Operations.TestIntersectionBetweenSegments reports an intersection for these points,
            // the fiber counts as degenerate.
            if (Operations.TestIntersectionBetweenSegments(Operations.GetVector2FromVector3((f.ReferenceSystem.GetVector3InLocalReferenceSystem(Collections.Nodes[f.NodeKey1].Point)), ViewDirectionEnum.View3D),
                                                           Operations.GetVector2FromVector3((f.ReferenceSystem.GetVector3InLocalReferenceSystem(Collections.Nodes[f.NodeKey2].Point)), ViewDirectionEnum.View3D),
                                                           Operations.GetVector2FromVector3((f.ReferenceSystem.GetVector3InLocalReferenceSystem(Collections.Nodes[f.NodeKey3].Point)), ViewDirectionEnum.View3D),
                                                           Operations.GetVector2FromVector3((f.ReferenceSystem.GetVector3InLocalReferenceSystem(Collections.Nodes[f.NodeKey4].Point)), ViewDirectionEnum.View3D)))

            {
                res = true;
                if (ShowAlert)
                    MessageBoxWindow.Show("Warning: Fiber is degenerated!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            }

            // f.G is refreshed after the frame whatever the test result, so it is set even on a
            // degenerate fiber.
            f.G = f.GetG();
            return res;
        }

        /// <summary>
        /// Removes the fiber's computational elements first, then records its nodes in undo and in
        /// the indirect selection, then removes the fiber itself. The nodes stay in
        /// Collections.Nodes.
        /// </summary>
        internal static void Delete(Collections collections, GeometryFiber _obj, UndoElement undoEl = null)
        {
            if (collections.GeometryFibers.Collection.ContainsKey(_obj.Key) && collections.GeometryFibers.Collection.ContainsKey(_obj.Key))
            {
                DeleteComputationalElements(collections, _obj, undoEl);

                foreach (int nodekey in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(nodekey))
                    {
                        Node node = collections.Nodes.Get(nodekey).GetAs<Node>();
                        // Each node is cloned into undo only once, even when it was already
                        // recorded while deleting the computational elements.
                        if (undoEl != null && !UndoElement.ChildrenContainElement(undoEl.Children, node.Key, node.TypeElem))
                            undoEl.Children.Add(node.Clone());

                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, node);
                    }
                }

                collections.GeometryFibers.RemoveByKey(_obj.Key);
            }
        }

        internal static void DeleteComputationalElements(Collections _collections, GeometryFiber _obj, UndoElement undoEl = null)
        {
            // ToList copies the keys before iterating. Keys with no stored Fiber are skipped, and
            // FiberKeys is emptied at the end in every case.
            foreach (int fiberkey in _obj.FiberKeys.ToList())
            {
                if (_collections.Fibers.Collection.ContainsKey(fiberkey))
                {
                    foreach (int nodekey in _collections.Fibers.Get(fiberkey).GetAs<Fiber>().NodeKeys)
                    {
                        if (_collections.Nodes.Collection.ContainsKey(nodekey))
                        {
                            Node node = _collections.Nodes.Get(nodekey).GetAs<Node>();
                            if (undoEl != null && !UndoElement.ChildrenContainElement(undoEl.Children, node.Key, node.TypeElem))
                                undoEl.Children.Add(node.Clone());

                            NodeOperations.AddNodeInCollectionsIndirectSelected(_collections, node);
                        }
                    }

                    _collections.Fibers.RemoveByKey(fiberkey);
                }
            }

            _obj.FiberKeys.Clear();
        }

        /// <summary>
        /// Copies each directly selected fiber shifted by dx and returns true when an insertion is
        /// rejected. The loop stops at that point, and fibers copied before it stay in the model.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            GeometryFiber newObj;
            Node node;
            int count;
            bool error = false;

            foreach (var geometriefiber in ModelSelector.CollectionsDirectSelected.GeometryFibers.Collection.Values)
            {
                // The clone loses its name, selection and parent link, so it stands as a new
                // independent fiber; its frame origin moves by dx.
                newObj = geometriefiber.Clone() as GeometryFiber;
                newObj.Selected = false;
                newObj.Name = null;
                newObj.ReferenceSystem.Origin = newObj.ReferenceSystem.Origin + dx;
                newObj.ParentKey = -1;
                newObj.ParentTypeElement = ElementTypeEnum.None;
                count = -1;
                foreach (int nodekey in geometriefiber.NodeKeys)
                {
                    count += 1;
                    node = collections.Nodes.Get(nodekey).GetAs<Node>();
                    // NodeOperations.TranslateNode supplies the node at the shifted position, and
                    // its key replaces the original in the same slot of NodeKeys. With dx =
                    // (1,0,0), a corner at (2,3,0) maps to a node at (3,3,0).
                    node = NodeOperations.TranslateNode(ref collections, node, dx);

                    newObj.NodeKeys[count] = node.Key;
                }

                error = AddInCollection(ref collections, newObj);

                if (error)
                    break;
            }

            return error;
        }

        /// <summary>
        /// Skips generated fibers unless IsComputational is set, and stops at the first fiber that
        /// yields a snap point.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            if (!ModelDrawer.FiberSettings.IsVisible)
                return false;

            foreach (GeometryFiber item in collections.GeometryFibers.Collection.Values)
            {
                if (IsComputational || item.ParentTypeElement == ElementTypeEnum.None)
                {
                    if (FindSnap(ref found, ViewDirection, ViewType, collections, item, ray, toll, PointIsInTopPlane, PointIsInBottomPlane))
                        return true;
                }
            }
            return false;
        }

        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, GeometryFiber f, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(collections, ViewDirection, ViewType, f))
                return false;

            // For an extruded fiber, the snap candidates are tried in order: the unshrunk top
            // face, then the bottom face, then the four vertical edges.
            if (ModelDrawer.FiberSettings.IsExtruded)
            {
                Vector3[] vertices = GetPatchVertices(ref collections, f, 0, 1, 2, 3, false);
                if (ModelSnapOperations.FindSnap(ref found, vertices, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true))
                {

                    vertices = null;
                    return true;
                }
                Vector3[] vertices2 = GetPatchVertices(ref collections, f, 3, 2, 1, 0, false);
                if (ModelSnapOperations.FindSnap(ref found, vertices2, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true))
                {
                    vertices = null;
                    vertices2 = null;
                    return true;
                }
                Vector3[] vertices3 = new Vector3[2];

                // The bottom face lists its corners in reverse, so vertices2[3 - i] is the same
                // node as vertices[i]; i = 0 pairs top corner 0 with bottom entry 3.
                for (int i = 0; i < 4; i++)
                {
                    vertices3[0] = vertices[i];
                    vertices3[1] = vertices2[3 - i];
                    if (ModelSnapOperations.FindSnap(ref found, vertices3, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true))
                    {
                        vertices3 = null;
                        vertices2 = null;
                        vertices = null;
                        return true;
                    }
                }
                vertices3 = null;
                vertices2 = null;
                vertices = null;
                return false;
            }
            else
            {
                // A flat fiber offers only its face as a snap candidate.
                Vector3[] vertices = GetPatchVertices(ref collections, f, 0, 1, 2, 3, false);
                bool res = ModelSnapOperations.FindSnap(ref found, vertices, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true);
                vertices = null;
                return res;
            }
        }
    }
}
