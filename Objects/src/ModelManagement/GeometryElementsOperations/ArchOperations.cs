/*
 * Static helpers for the arch elements of a structural model. They register an arch unless another
 * has the same node set, pick and snap by ray, and test visibility against the drawing planes.
 * They also draw the arch with its area and vault loads, delete an arch together with its quads,
 * vertices, trusses and line restraints, copy arches, and turn vault and area loads into two-node
 * static loads for analysis. Picking and snapping rebuild the profile in a local frame, sampling a
 * half-ellipse or parabola over an angle from 0 to pi, and map the points to global coordinates
 * through the arch's frames. The picking and snapping entry points test visibility before
 * geometry, and shared state lives in ModelSelector's selection collections and ModelDrawer's arch
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Data;

using XNALibrary.UIDeviceControl;
using Objects;
using Objects.Loads;
using Objects.Others;
using Objects.Template;
using Microsoft.Xna.Framework.Media;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using UtilityLibrary;
using ModelLibrary;
using ModelManagement.ComputationalElementsOperations;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Concurrent;
using System.Windows;
using Matematics = UtilityLibrary.Matematics;

namespace ModelManagement.GeometryElementsOperations
{
    /// <summary>
    /// Holds no fields; the methods work on the Collections passed in and on static ModelSelector
    /// and ModelDrawer state.
    /// </summary>
    public static class ArchOperations
    {
        /// <summary>
        /// Returns true when a collision is found, not when the insert succeeds. A duplicate node
        /// set shows a message box, deletes what the indirect selection holds and leaves the arch
        /// out of the collection. Otherwise the arch is inserted, also stored in the indirect
        /// selection under a freshly issued key, and registered in its group objects, and false is
        /// returned. DoCopy relies on this meaning to stop copying at the first duplicate.
        /// </summary>
        public static bool AddInCollection(ref Collections collections, Arch _arco)
        {
            if (CatchSame(ref collections, _arco))
            {
                JobDialogs.Show(() => MessageBoxWindow.Show("Arch is coincident with another existing arch!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK));
                // The duplicate was never inserted, so this removes only elements already present
                // in the indirect selection when the call was made.
                ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                return true;
            }

            collections.Archs.Insert(_arco);
            // The key for the indirect selection comes from that collection's own newKey, so it
            // need not equal _arco.Key; TryAdd leaves any existing entry under that key in place
            // and its result is not read.
            int myKey = ModelSelector.CollectionsIndirectSelected.Archs.newKey;
            ModelSelector.CollectionsIndirectSelected.Archs.Collection.TryAdd(myKey, _arco);
            ModelManagement.ComputationalElementsOperations.GroupObjectOperations.AddInGroupObjects(collections, _arco.KeyGroupObjects, _arco.Key, _arco.TypeElem);
            return false;
        }


        /// <summary>
        /// Both node key arrays go through OrdinaVettore and are then compared element by element
        /// over the length of the existing arch's array. The method returns true at the first arch
        /// where every position agrees. An empty archive returns false at once. The processed keys
        /// of the incoming arch are kept in a scratch Arch, so _arco itself is left unchanged.
        /// </summary>
        public static bool CatchSame(ref Collections Collections, Arch _arco)
        {
            if (Collections.Archs.Count == 0)
            {
                return false;
            }

            int[] myKeys;
            Arch arco1 = new Arch();
            arco1.NodeKeys = Matematics.Operations.OrdinaVettore(_arco.NodeKeys);
            foreach (Arch arco in Collections.Archs.Collection.Values)
            {
                myKeys = new int[arco.NodeKeys.Length];
                myKeys = Matematics.Operations.OrdinaVettore(arco.NodeKeys);
                // same starts true and is ANDed at every position, so a single differing key marks
                // the arch as different while the remaining positions are still compared.
                bool same = true;
                for (int i = 0; i < arco.NodeKeys.Length; i++)
                {
                    same &= (myKeys[i]== arco1.NodeKeys[i]);
                }
                if (same)
                {
                    return true;
                }
                myKeys = null;
            }
            return false;
        }

        /// <summary>
        /// Finds the closest visible arch hit by the ray. It returns false with arco and Distance
        /// null when arches are hidden globally or no visible arch is hit. Otherwise the key of the
        /// nearest hit is remembered during the scan and the arch is looked up again by that key.
        /// Example: hits at 4.0 and then 2.5 leave MinDistance 2.5 and the second arch. On equal
        /// distances the arch enumerated first is kept, because replacement needs a strictly
        /// smaller value.
        /// </summary>
        public static bool CatchNearRayIntersected(Collections Collections, Camera _camera, Ray Ray, out Arch arco, out float? Distance)
        {
            float? DistanceCurrent = 0; float? MinDistance = 0;
            bool found = false;
            arco = null;
            Distance = null;
            if (ModelDrawer.ArchiSettings.IsVisible == false)
            {
                return found;
            }
            // Normalizing makes reported distances lengths along a unit direction; Ray is an XNA
            // struct, so only this method's copy changes, not the caller's ray.
            Ray.Direction.Normalize();
            // null marks that no hit has been recorded yet; the first hit seeds MinDistance and
            // myKey in the else branch below.
            MinDistance = null;
            DistanceCurrent = null;
            int myKey = 0;
            // With one degree of parallelism the body runs one iteration at a time. The captured
            // found, DistanceCurrent, MinDistance and myKey locals depend on that, since the local
            // function writes them without locks.
            int NumberOfTask = 1;

            Parallel.ForEach(Collections.Archs.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = NumberOfTask }, (_obj, loopState) => In(_obj, loopState));

            // Runs per arch: hidden arches are skipped before the intersection test, and a hit
            // updates the captured minimum and key.
            void In(Arch ele, ParallelLoopState loopState)
            {
                Arch a = ele;
                if (IsVisible(Collections, _camera, a))
                {
                    if (IsRayIntersect(Collections, a, Ray, out DistanceCurrent))
                    {
                        found = true;
                        // If a hit comes back with a null DistanceCurrent, the lifted comparison
                        // with MinDistance is false and the current record is kept.
                        if (MinDistance is not null)
                        {
                            if (DistanceCurrent < MinDistance)
                            {
                                MinDistance = DistanceCurrent;
                                myKey = a.Key;
                            }
                        }
                        else
                        {
                            MinDistance = DistanceCurrent;
                            myKey = a.Key;
                        }
                    }
                }
            }
            if (found)
            {
                // The arch is fetched again by key rather than kept from the loop, so only the
                // integer key has to leave the local function.
                arco = Collections.Archs.Get(myKey).GetAs<Arch>();
                Distance = MinDistance;
            }

            return found;
        }

        /// <summary>
        /// Collects every visible arch the ray hits, in enumeration order, without sorting by
        /// distance. GeometryPanels is set on every path, to an empty list when nothing is hit.
        /// There is no separate global gate here: IsVisible already includes
        /// ModelDrawer.ArchiSettings.IsVisible, so hidden arches give an empty list.
        /// </summary>
        public static bool CatchListRayIntersected(Collections Collections, Camera _camera, Ray Ray, out List<Arch> GeometryPanels)
        {
            float? DistanceCurrent; Ray.Direction.Normalize();
            bool found = false;
            GeometryPanels = null;
            List<Arch> _geometryPanels = new List<Arch>();
            DistanceCurrent = 0;
            int NumberOfTask = 1;
            // One degree of parallelism keeps the unsynchronized List.Add and the shared found
            // flag from being touched by two iterations at once.
            Parallel.ForEach(Collections.Archs.Collection.Values, new ParallelOptions { MaxDegreeOfParallelism = NumberOfTask }, (_obj, loopState) => In(_obj, loopState));

            void In(Arch ele, ParallelLoopState loopState)
            {
                Arch a = ele;
                if (IsVisible(Collections, _camera, a))
                {
                    if (IsRayIntersect(Collections, a, Ray, out DistanceCurrent))
                    {
                        found = true;
                        _geometryPanels.Add(a);
                    }
                }
            }
            GeometryPanels = _geometryPanels;
            return found;
        }

        #region DrawElementsInView
        /// <summary>
        /// Takes the view direction from the camera and applies the rules of the overload below.
        /// </summary>
        public static bool IsVisible(Collections Collections, Camera Camera, Arch _arco)
        {
            return IsVisible(Collections, Camera.ViewDirection, _arco);
        }
        /// <summary>
        /// An arch is visible only when arches are shown globally and the arch's own flag is set.
        /// In the View3D direction the node points and one crown point are tested against the band
        /// between the bottom and top drawing planes. A node outside counts 1, the crown outside
        /// counts 2, and the arch is hidden when the count exceeds 1. Other non-3D directions apply
        /// the same rule to the nodes only, and other 3D directions keep the flag result.
        /// </summary>
        public static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, Arch _arco)
        {
            bool visible = ModelDrawer.ArchiSettings.IsVisible && _arco.Visible;

            if (visible)
            {
                if (ViewDirection == ViewDirectionEnum.View3D)
                {

                    // Example with two nodes: both inside with the crown outside counts 2 and
                    // hides the arch, while one node outside with the crown inside counts 1 and
                    // the arch stays visible.
                    bool Patch0PointsAllOfInVisibleArea = true;
                    int pointsOutOfDrawingPlane = 0;
                    Vector3 point = new Vector3();
                    for (int i = 0; i < _arco.NodeKeys.Length; i++)
                    {
                        // point keeps the last node's position after the loop, and the crown test
                        // below starts from it; with no node keys it stays at the zero vector.
                        point = Collections.Nodes.Collection[_arco.NodeKeys[i]].Point;
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(point))
                        {
                            Patch0PointsAllOfInVisibleArea &= true;
                        }
                        else
                        {
                            Patch0PointsAllOfInVisibleArea &= false;
                            pointsOutOfDrawingPlane++;
                        }
                    }

                    // The crown point is the last node raised along Z by Freccia, so its plan
                    // position is that node's and only its height differs.
                    point.Z += _arco.Freccia;
                    if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(point))
                    {
                        Patch0PointsAllOfInVisibleArea &= true;
                    }
                    else
                    {
                        Patch0PointsAllOfInVisibleArea &= false;
                        // Counting a crown miss twice lets it hide the arch by itself, whereas one
                        // node outside the band does not.
                        pointsOutOfDrawingPlane++; pointsOutOfDrawingPlane++;
                    }
                    if ((Patch0PointsAllOfInVisibleArea == false) && (pointsOutOfDrawingPlane > 1))
                    {
                        visible = false;
                    }
                }
                else
                {
                    // Only non-3D directions are checked here; a 3D direction other than View3D
                    // keeps the value from the global and per-arch flags.
                    if (!ViewDirectionManager.Is3Dview(ViewDirection))
                    {
                        bool Patch0PointsAllOfInVisibleArea = true;
                        int pointsOutOfDrawingPlane = 0;
                        for (int i = 0; i < _arco.NodeKeys.Length; i++)
                        {
                            if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[_arco.NodeKeys[i]].Point))
                            {
                                Patch0PointsAllOfInVisibleArea &= true;
                            }
                            else
                            {
                                Patch0PointsAllOfInVisibleArea &= false;
                                pointsOutOfDrawingPlane++;
                            }
                        }
                        if ((Patch0PointsAllOfInVisibleArea == false) && (pointsOutOfDrawingPlane > 1))
                        {
                            visible = false;
                        }
                    }
                }
            }

            return visible;
        }
        public static List<int> FindNearGeometryLineRestraint(Collections collections, Arch arco)
        {
            List<int> myList = new List<int>();
            foreach (var item in collections.GeometryLineRestraints.Collection.Values)
            {

            }

            return myList;
        }
        /// <summary>
        /// Axes are drawn at one fifth of the distance between the first two nodes, so nodes 10
        /// apart give axes of length 2. When arches are drawn extruded, the origin is shifted along
        /// the arch's e2 by 0.55 of the base thickness; otherwise the offset is zero. At least two
        /// node keys are needed.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, Arch g)
        {
            float length = 0;
            Vector3 p0 = Collections.Nodes.Collection[g.NodeKeys[0]].Point; Vector3 e2 = Vector3.Zero;
            Vector3 p1 = Collections.Nodes.Collection[g.NodeKeys[1]].Point;
            length = (p1 - p0).Length() * 0.2f;
            if (ModelDrawer.ArchiSettings.IsExtruded)
            {
                e2 = Vector3.Multiply(g.ReferenceSystem.e2, 0.55f * g.ThicknessBase);
            }
            ModelDrawer.DrawReferenceSystem(g.ReferenceSystem, e2, length);
        }
        /// <summary>
        /// Draws the arch's mesh rather than an analytic shape: each quad and each vertex element
        /// listed on the arch, then its nodes. A selected arch uses the selection border colour.
        /// Any exception, such as a key missing from Collections, is logged at error level and ends
        /// drawing of this arch without reaching the caller.
        /// </summary>
        public static void DrawInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Arch _arco,
                Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder)
        {
            try
            {
                if (_arco.Selected)
                {
                    ColorBorder = ModelDrawer.ColorSelected;
                }

                // XNA's Color multiplied by a float scales every channel, alpha included, so the
                // body colour carries the transparency into the patch calls.
                BodyColor = BodyColor * Alpha;
                Color ColorPlane = Color.Gray;

                foreach (var keyQuad in _arco.QuadKeys)
                {
                    var quad = Collections.Quads.Collection[keyQuad];

                    // Each quad is drawn twice with reversed corner order, so both windings of the
                    // face are submitted.
                    SpecchioVaultOperations.DrawPatch(ref _dev, ref _camera, ref Collections, quad, BodyColor, 0, 1, 2, 3);
                    SpecchioVaultOperations.DrawPatch(ref _dev, ref _camera, ref Collections, quad, BodyColor, 3, 2, 1, 0);
                    // Edges run 0-1, 1-2, 2-3 and 3-0; j wraps to 0 after the last corner to close
                    // the outline.
                    for (int i = 0; i < 4; i++)
                    {
                        int j = i + 1;
                        if (j == 4)
                            j = 0;
                        quad.DrawPatch(ColorPlane, ColorBorder, i, j, false, 0, false, ThicknessBorder, false);
                    }
                }

                foreach (var keyVertex in _arco.VertexKeys)
                {
                    var ver = Collections.Vertices.Collection[keyVertex].GetAs<Vertex>();

                    VertexOperations.DrawPatch(ver, BodyColor, ColorBorder, ThicknessBorder, 0, 1, 2, true, false, 0, false);
                    VertexOperations.DrawPatch(ver, BodyColor, ColorBorder, ThicknessBorder, 2, 1, 0, true, false, 0, false);

                    // Vertex elements have three corners, so their edges are 0-1, 1-2 and 2-0,
                    // again with j wrapping to 0.
                    for (int i = 0; i < 3; i++)
                    {
                        int j = i + 1;
                        if (j == 3)
                            j = 0;
                        VertexOperations.DrawPatch(ver, ColorPlane, ColorBorder, ThicknessBorder, i, j, false, 0, false, false);
                    }
                }

                NodeOperations.Draw(_arco.NodeKeys);
            }
            catch (Exception _ex)
            {
                Logger.Log(_ex, DebugLevel.Error);
            }
        }
        #endregion


        #region Thickness
        /// <summary>
        /// Forwarder to the shared thickness law. The picking and snapping code passes
        /// ThicknessBase with the springing normal, ThicknessKey with UnitZ, and the current
        /// profile normal as Normal.
        /// </summary>
        internal static float GetThickness(float Thickness0, float Thickness1,
            Vector3 Normal0, Vector3 Normal1, Vector3 Normal, ThicknessLawEnum ThicknessLaw)
        {
            return Matematics.Operations.GetThickness(Thickness0, Thickness1, Normal0, Normal1, Normal, ThicknessLaw);
        }

        /// <summary>
        /// Forwarder; callers pass the semi-axes dx and Freccia and a point measured from the
        /// ellipse centre, before the profile is shifted by dx.
        /// </summary>
        internal static Vector3 GetNormalEllipse(float r1, float s1, float xx, float yy)
        {
            return Matematics.Operations.GetNormalEllipse(r1, s1, xx, yy);
        }
        /// <summary>
        /// For z = a·x² + b·x the slope is 2a·x + b. The vector (slope, 0, -1) is perpendicular to
        /// the tangent (1, 0, slope), and negating it after normalizing makes the Z component
        /// positive. yy is not read. Example: a = -0.08 and b = 0.8 at x = 5 give slope 0 and
        /// normal (0, 0, 1).
        /// </summary>
        internal static Vector3 GetNormalParabola(float a, float b, float xx, float yy)
        {
            Vector3 normal = new Vector3(2 * a * xx + b, 0, -1);
            normal.Normalize();
            normal *= -1;
            return normal;
        }
        #endregion

        #region Loads
        /// <summary>
        /// Draws one box per template item of the chosen load condition. The template is looked up
        /// by l.IdLoadTemplate and cast to LoadTemplate, so that key must exist in
        /// Collections.Templates. The value is scaled by the drawing factor. Both branches pass a
        /// non-positive value, which DrawLoadAreaPatch flips, so only the magnitude sets the box
        /// height. Example: a value of -4 or 4 with factor 0.5 gives a height of 2 either way.
        /// </summary>
        public static void DrawAreaLoadInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Arch g, AreaLoadElement l, VaultLoadElement vl,
                                                        Color myColor, float Alpha, Color ColorBorder, float ThicknessBorder, int IdLoadCondition)
        {
            foreach (var li in ((LoadTemplate)Collections.Templates[l.IdLoadTemplate]).LoadtemplateItemList.Values
                                    .Where(x => x.IdLoadCondition == IdLoadCondition))
            {
                Vector3 LoadDirection = g.GetLoadDirection((ElementLoadDirectionEnum)li.IdLoadDirection, li.DirX, li.DirY, li.DirZ);
                float loadValue = li.LoadValue * ModelDrawer.GetScaleFactorLoadArea()
                    ;

                if (loadValue < 0)
                {
                    DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, vl, myColor, Alpha,
                                       ColorBorder, ThicknessBorder, 0, 1, loadValue, LoadDirection);
                }
                else
                {
                    DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, vl, myColor, Alpha,
                                       ColorBorder, ThicknessBorder, 0, 1, -loadValue, LoadDirection);
                }
            }
        }
        /// <summary>
        /// Builds a rectangle around the arch in plan. width is the unit vector from the first to
        /// the second node, and length is its horizontal perpendicular Cross(UnitZ, width). Each
        /// corner sits at a node, shifted by ±length·g.Length/2, by the node's Du offset and
        /// outward by ThicknessBase along width. pp lies at vault-fill height above that corner and
        /// p a further load height against LoadDir. Arrows run from p to pp and the box between
        /// them is drawn.
        /// </summary>
        private static void DrawLoadAreaPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Arch g, VaultLoadElement vl,
                                                        Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder,
                                                        int NodeKey1, int NodeKey2, float LoadValue, Vector3 LoadDir)
        {
            // Turns the non-positive value from the caller back into a positive height.
            LoadValue *= -1;
            Vector3 width = Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point - Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point;
            width.Normalize();
            Vector3 length = Vector3.Cross(Vector3.UnitZ, width);
            // Adding the vault height lifts the load box onto the top of the vault fill when a
            // vault load is present; with vl null the box starts at the corner itself.
            Vector3 LoadDirectionInverted = -LoadDir * LoadValue + Vector3.UnitZ * (vl != null ? g.HeigthVaultLoad : 0);
            Vector3 vaultloadComponent = Vector3.UnitZ * (vl != null ? g.HeigthVaultLoad : 0);

            Vector3[] p = new Vector3[4];
            Vector3[] pp = new Vector3[4];

            p[0] = Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point - length * g.Length / 2 + g.DuNode1() - width * g.ThicknessBase;
            pp[0] = p[0] + vaultloadComponent;
            p[0] = p[0] + LoadDirectionInverted;

            p[1] = Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point - length * g.Length / 2 + g.DuNode2() + width * g.ThicknessBase;
            pp[1] = p[1] + vaultloadComponent;
            p[1] = p[1] + LoadDirectionInverted;

            p[2] = Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point + length * g.Length / 2 + g.DuNode2() + width * g.ThicknessBase;
            pp[2] = p[2] + vaultloadComponent;
            p[2] = p[2] + LoadDirectionInverted;

            p[3] = Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point + length * g.Length / 2 + g.DuNode1() - width * g.ThicknessBase;
            pp[3] = p[3] + vaultloadComponent;
            p[3] = p[3] + LoadDirectionInverted;

            ModelDrawer.DrawArrow(p[0], pp[0], ColorBorder, 1);
            ModelDrawer.DrawArrow(p[1], pp[1], ColorBorder, 1);
            ModelDrawer.DrawArrow(p[2], pp[2], ColorBorder, 1);
            ModelDrawer.DrawArrow(p[3], pp[3], ColorBorder, 1);

            // The top face is drawn in both windings, and the eight calls below draw each of the
            // four side walls twice, once per winding.
            Patch.Draw(ref p, BodyColor, Alpha, true);


            Patch.Draw(p[3], p[2], p[1], p[0], BodyColor, Alpha);

            Polyline.Draw(ref p, true, ColorBorder, false);

            Patch.Draw(pp[0], p[0], p[1], pp[1], BodyColor, Alpha);
            Patch.Draw(pp[1], p[1], p[0], pp[0], BodyColor, Alpha);
            Patch.Draw(pp[1], p[1], p[2], pp[2], BodyColor, Alpha);
            Patch.Draw(pp[2], p[2], p[1], pp[1], BodyColor, Alpha);
            Patch.Draw(pp[2], p[2], p[3], pp[3], BodyColor, Alpha);
            Patch.Draw(pp[3], p[3], p[2], pp[2], BodyColor, Alpha);
            Patch.Draw(pp[3], p[3], p[0], pp[0], BodyColor, Alpha);
            Patch.Draw(pp[0], p[0], p[3], pp[3], BodyColor, Alpha);
            p = null;
        }
        /// <summary>
        /// Vault loads are drawn straight up along UnitZ between the first two nodes, with the
        /// arch's vault height as the box height.
        /// </summary>
        public static void DrawVaultLoadInView3D(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Arch g, VaultLoadElement l,
                                                        Color myColor, float Alpha, Color ColorBorder, float ThicknessBorder, int IdLoadCondition)
        {

            DrawVaultLoadPatch(ref _dev, ref _camera, ref Collections, g, l, myColor, Alpha, ColorBorder, ThicknessBorder,
                               0, 1, g.HeigthVaultLoad, Vector3.UnitZ);
        }
        /// <summary>
        /// Uses the same corner layout as the area load box. bot holds the corners and top holds
        /// them lifted by HeigthVaultLoad along LoadDir. When IdLoadTemplate is 0 or less, top is
        /// not lifted and the box is flat.
        /// </summary>
        private static void DrawVaultLoadPatch(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Arch g, VaultLoadElement l,
                                                Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder,
                                                int NodeKey1, int NodeKey2, float LoadValue, Vector3 LoadDir)
        {

            Vector3 width = Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point - Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point;
            width.Normalize();
            Vector3 length = Vector3.Cross(Vector3.UnitZ, width);
            Vector3 vaultloadComponent = Vector3.Multiply(LoadDir, (l.IdLoadTemplate > 0 ? g.HeigthVaultLoad : 0));


            Vector3[] top = new Vector3[4]; Vector3[] bot = new Vector3[4];
            top[0] = Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point - length * g.Length / 2 + g.DuNode1() - width * g.ThicknessBase;
            bot[0] = top[0];
            top[0] = top[0] + vaultloadComponent;

            top[1] = Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point - length * g.Length / 2 + g.DuNode2() + width * g.ThicknessBase;
            bot[1] = top[1];
            top[1] = top[1] + vaultloadComponent;

            top[2] = Collections.Nodes.Collection[g.NodeKeys[NodeKey2]].Point + length * g.Length / 2 + g.DuNode2() + width * g.ThicknessBase;
            bot[2] = top[2];
            top[2] = top[2] + vaultloadComponent;

            top[3] = Collections.Nodes.Collection[g.NodeKeys[NodeKey1]].Point + length * g.Length / 2 + g.DuNode1() - width * g.ThicknessBase;
            bot[3] = top[3];
            top[3] = top[3] + vaultloadComponent;


            // The corner posts are six-sided cones with equal end radii, so they draw as hexagonal
            // prisms. The radius is 0.5·2·th = th, so ThicknessBold 0.02 gives th 0.0202 and a
            // radius of 0.0202.
            float SectionDiameter = 0.5f;
            float th = ModelDrawer.ThicknessBold() * 1.01f;
            float rSx = SectionDiameter * 2 * th; float rDx = rSx;
            int sides = 6;
            Cone.Draw(top[0], bot[0], rSx, rDx, ColorBorder, sides, 1);
            Cone.Draw(top[1], bot[1], rSx, rDx, ColorBorder, sides, 1);
            Cone.Draw(top[2], bot[2], rSx, rDx, ColorBorder, sides, 1);
            Cone.Draw(top[3], bot[3], rSx, rDx, ColorBorder, sides, 1);

            Patch.Draw(ref top, BodyColor, Alpha, true);

            Patch.Draw(top[3], top[2], top[1], top[0], BodyColor, Alpha);

            Polyline.Draw(ref top, true, ColorBorder, false);

            // Only the walls above each springing are drawn, corners 1-2 at the second node and
            // 0-3 at the first, and the long sides of the box stay open.
            Patch.Draw(bot[2], top[2], top[1], bot[1], BodyColor, Alpha);
            Patch.Draw(bot[1], top[1], top[2], bot[2], BodyColor, Alpha);
            Patch.Draw(bot[0], top[0], top[3], bot[3], BodyColor, Alpha);
            Patch.Draw(bot[3], top[3], top[0], bot[0], BodyColor, Alpha);
            top = null;
            bot = null;
        }
        #endregion

        #region Picking
        /// <summary>
        /// Works in two stages: an axis-aligned box around the whole arch, then the profile itself
        /// when the box is hit. Extruded arches are tested face by face, and Distance keeps what
        /// CheckDistance folds in across all patches. Non-extruded arches are tested as a polyline
        /// with a tolerance of twice the fine line thickness. An arch without node keys, or a
        /// missed box, returns false with Distance null.
        /// </summary>
        private static bool IsRayIntersect(Collections Collections, Arch _arco, Ray ray, out float? Distance)
        {
            bool found = false;
            Distance = null; float? Distance2 = null;

            if (_arco.NodeKeys.Length == 0)
            { return found; }

            // The end points include each node's Du offset, so the chord and the half span dx
            // below are measured between the displaced points.
            var node0 = Collections.Nodes.Get(_arco.NodeKey1).GetAs<Node>();
            var node1 = Collections.Nodes.Get(_arco.NodeKey2).GetAs<Node>();
            var Du0 = _arco.DuNode1();
            var Du1 = _arco.DuNode2();
            Vector3 p0 = node0.Point + Du0;
            Vector3 p1 = node1.Point + Du1;
            // Length is the chord between the displaced end points, while _arco.Length sets the Y
            // extent across the arch; the two are different quantities.
            float Length = (p0 - p1).Length();

            // The box runs from the springing minus half the base thickness to the crown plus half
            // the key thickness. Min/Max are taken over all eight corners after transforming,
            // because a rotated box reaches past the two corners that bound it locally.
            Vector3 p0Bot = new Vector3(-_arco.ThicknessBase / 2, -_arco.Length / 2, 0);
            Vector3 p1Top = new Vector3(Length + _arco.ThicknessBase / 2, _arco.Length / 2, _arco.Freccia + _arco.ThicknessKey / 2);
            Vector3 pp0Bot = new Vector3(float.MaxValue);
            Vector3 pp1Top = new Vector3(float.MinValue);
            for (int ic = 0; ic < 8; ic++)
            {
                // Bit 0 of ic picks X, bit 1 picks Y and bit 2 picks Z from the low or high
                // corner; ic = 5 (binary 101) takes X and Z from p1Top and Y from p0Bot.
                Vector3 corner = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(new Vector3((ic & 1) == 0 ? p0Bot.X : p1Top.X, (ic & 2) == 0 ? p0Bot.Y : p1Top.Y, (ic & 4) == 0 ? p0Bot.Z : p1Top.Z));
                pp0Bot = Vector3.Min(pp0Bot, corner);
                pp1Top = Vector3.Max(pp1Top, corner);
            }

            BoundingBox boundingBoxElement = new BoundingBox(pp0Bot, pp1Top);
            // BoundingBox.Intersects(Ray) returns a nullable distance, and any non-null value
            // counts as meeting the box.
            bool itc = (boundingBoxElement.Intersects(ray)) != null;
            if (itc)
            {
                // 20 steps give 21 profile points for each shape, built only once the box test has
                // passed.
                int NumSteps = 20;
                List<Vector3> points = new List<Vector3>();
                Vector3 p; float dx = (p0 - p1).Length() / 2; float theta = 0, theta1 = MathHelper.Pi,
                    thickness0, thickness1;
            Vector3 point1; Vector3 point2; Vector3 point3; Vector3 point4; Vector3 _normal0; Vector3 _normal1;

            Vector3 e2 = Vector3.UnitY;
                List<Vector3> normals = new List<Vector3>();
                float a, b; Vector3 normal;

                switch (_arco.ShapeArch)
                {
                    case ShapeArchEnum.Ellipse:
                    case ShapeArchEnum.CircularArc:
                        // The half-ellipse has semi-axes dx and Freccia. The normal is taken while
                        // the point is still relative to the ellipse centre, then X is shifted by
                        // dx, so the profile runs from x = 2dx at theta 0 to x = 0 at theta pi.
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 * i / NumSteps;
                            p = new Vector3(Matematics.Operations.Cos(theta, 6) * dx, 0, Matematics.Operations.Sin(theta, 6) * _arco.Freccia);
                            normal = GetNormalEllipse(dx, _arco.Freccia, p.X, p.Z);
                            p.X += dx;
                            points.Add(p);
                            normals.Add(normal);
                        }
                        break;
                    case ShapeArchEnum.Spezzata:
                    case ShapeArchEnum.Parabolic:
                        // a and b make z = a·x² + b·x equal 0 at x = 0 and x = 2dx and reach
                        // Freccia at x = dx; for example, dx = 5 and Freccia = 2 give a = -0.08, b
                        // = 0.8 and z(5) = 2. X is sampled as dx + cos(theta)·dx, which places
                        // samples closer together near the springings than at the crown.
                        a = -4 * _arco.Freccia / Matematics.Operations.sq(2 * dx);
                        b = 4 * _arco.Freccia / (2 * dx);
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 * i / NumSteps;
                            p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, 0);
                            p.Z = a * Matematics.Operations.sq(p.X) + b * p.X;
                            // At the springings the normals are set horizontal instead of using
                            // the parabola's own normal: +X at theta 0 (x = 2dx) and -X at theta
                            // pi (x = 0).
                            if (i == 0)
                            {
                                normal = Vector3.UnitX;
                            }
                            else if (i == NumSteps)
                            {
                                normal = -Vector3.UnitX;
                            }
                            else
                            {
                                normal = GetNormalParabola(a, b, p.X, p.Z);
                            }
                            points.Add(p);
                            normals.Add(normal);
                        }
                        break;
                    // Sagomata uses the same parabola and the same end normals as the Parabolic
                    // case.
                    case ShapeArchEnum.Sagomata:
                        a = -4 * _arco.Freccia / Matematics.Operations.sq(2 * dx);
                        b = 4 * _arco.Freccia / (2 * dx);
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 * i / NumSteps;
                            p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, 0);
                            p.Z = a * Matematics.Operations.sq(p.X) + b * p.X;
                            if (i == 0)
                            {
                                normal = Vector3.UnitX;
                            }
                            else if (i == NumSteps)
                            {
                                normal = -Vector3.UnitX;
                            }
                            else
                            {
                                normal = GetNormalParabola(a, b, p.X, p.Z);
                            }
                            points.Add(p);
                            normals.Add(normal);
                        }
                        break;
                }


                // The arch's own ExtrudedShape flag selects the solid test here, whereas snapping
                // follows the global IsExtruded drawing setting.
                if (_arco.ExtrudedShape)
                {
                    for (int i = 0; i < NumSteps; i++)
                    {
                        point1 = points[i];
                        point2 = points[i + 1];
                        _normal0 = normals[i];
                        _normal1 = normals[i + 1];

                        // The thickness at each end of the segment comes from the thickness law,
                        // with the springing normal normals[0] and vertical UnitZ as references,
                        // evaluated at that point's normal.
                        thickness0 = GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normals[0], Vector3.UnitZ, _normal0,
                            _arco.ThicknessLaw);
                        thickness1 = GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normals[0], Vector3.UnitZ, _normal1,
                            _arco.ThicknessLaw);


                        #region PickingPatch
                        // End caps are tested only on the first and last segments. Each cap spans
                        // from the profile point out along its normal by the local thickness, and
                        // ±Length/2 across the arch.
                        if (i == 0)
                        {
                            point1 = points[i] + e2 * _arco.Length / 2;
                            point2 = points[i] - e2 * _arco.Length / 2;
                            point3 = points[i] + _normal0 * thickness0 - e2 * _arco.Length / 2;
                            point4 = points[i] + _normal0 * thickness0 + e2 * _arco.Length / 2;
                            point1 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point1);
                            point2 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point2);
                            point3 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point3);
                            point4 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point4);
                            PickingEngine.RayIntersectsPatch(ref ray, ref point4, ref point3, ref point2, ref point1, ref Distance2);
                            ModelOperations.CheckDistance(ref Distance, Distance2);
                        }
                        if (i == (NumSteps - 1))
                        {
                            point1 = points[i + 1] + e2 * _arco.Length / 2;
                            point2 = points[i + 1] - e2 * _arco.Length / 2;
                            point3 = points[i + 1] + _normal1 * thickness1 - e2 * _arco.Length / 2;
                            point4 = points[i + 1] + _normal1 * thickness1 + e2 * _arco.Length / 2;
                            point1 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point1);
                            point2 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point2);
                            point3 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point3);
                            point4 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point4);
                            PickingEngine.RayIntersectsPatch(ref ray, ref point1, ref point2, ref point3, ref point4, ref Distance2);
                            ModelOperations.CheckDistance(ref Distance, Distance2);
                        }


                        // Every segment tests four faces in turn: the face offset along the
                        // normals, the -Y side, the profile face itself and the +Y side. The
                        // corners are built in the local frame and mapped through
                        // ReferenceSystemAlignment, and each hit is folded into Distance by
                        // CheckDistance.
                        point1 = points[i] + _normal0 * thickness0 + e2 * _arco.Length / 2;
                        point2 = points[i] + _normal0 * thickness0 - e2 * _arco.Length / 2;
                        point3 = points[i + 1] + _normal1 * thickness1 - e2 * _arco.Length / 2;
                        point4 = points[i + 1] + _normal1 * thickness1 + e2 * _arco.Length / 2;
                        point1 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point1);
                        point2 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point2);
                        point3 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point3);
                        point4 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point4);
                        PickingEngine.RayIntersectsPatch(ref ray, ref point4, ref point3, ref point2, ref point1, ref Distance2);
                        ModelOperations.CheckDistance(ref Distance, Distance2);
                        point1 = points[i] + _normal0 * thickness0 - e2 * _arco.Length / 2;
                        point2 = points[i] - e2 * _arco.Length / 2;
                        point3 = points[i + 1] - e2 * _arco.Length / 2;
                        point4 = points[i + 1] + _normal1 * thickness1 - e2 * _arco.Length / 2;
                        point1 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point1);
                        point2 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point2);
                        point3 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point3);
                        point4 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point4);
                        PickingEngine.RayIntersectsPatch(ref ray, ref point1, ref point2, ref point3, ref point4, ref Distance2);
                        ModelOperations.CheckDistance(ref Distance, Distance2);
                        point1 = points[i] - e2 * _arco.Length / 2;
                        point2 = points[i] + e2 * _arco.Length / 2;
                        point3 = points[i + 1] + e2 * _arco.Length / 2;
                        point4 = points[i + 1] - e2 * _arco.Length / 2;
                        point1 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point1);
                        point2 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point2);
                        point3 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point3);
                        point4 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point4);
                        PickingEngine.RayIntersectsPatch(ref ray, ref point4, ref point3, ref point2, ref point1, ref Distance2);
                        ModelOperations.CheckDistance(ref Distance, Distance2);
                        point1 = points[i] + e2 * _arco.Length / 2;
                        point2 = points[i] + _normal0 * thickness0 + e2 * _arco.Length / 2;
                        point3 = points[i + 1] + _normal1 * thickness1 + e2 * _arco.Length / 2;
                        point4 = points[i + 1] + e2 * _arco.Length / 2;
                        point1 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point1);
                        point2 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point2);
                        point3 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point3);
                        point4 = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(point4);
                        PickingEngine.RayIntersectsPatch(ref ray, ref point4, ref point3, ref point2, ref point1, ref Distance2);
                        ModelOperations.CheckDistance(ref Distance, Distance2);
                        #endregion
                    }
                }
                else
                {
                    // Without extrusion the curve is sampled again and mapped through
                    // ReferenceSystem rather than ReferenceSystemAlignment. The parabolic samples
                    // run with theta reversed, from x = 0 to x = 2dx, and shapes other than these
                    // four add no points here.
                    switch (_arco.ShapeArch)
                    {
                        case ShapeArchEnum.Ellipse:
                        case ShapeArchEnum.CircularArc:
                            for (int i = 0; i <= NumSteps; i++)
                            {
                                theta = theta1 * i / NumSteps;
                                p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, Matematics.Operations.Sin(theta, 6) * _arco.Freccia);
                                p = _arco.ReferenceSystem.GetVector3InGlobalReferenceSystem(p);
                                points.Add(p);
                            }
                            break;
                        case ShapeArchEnum.Spezzata:
                        case ShapeArchEnum.Parabolic:
                            float aa = -4 * _arco.Freccia / Matematics.Operations.sq(2 * dx);
                            float bb = 4 * _arco.Freccia / (2 * dx);
                            for (int i = 0; i <= NumSteps; i++)
                            {
                                theta = theta1 - theta1 * i / NumSteps;
                                p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, 0);
                                p.Z = aa * Matematics.Operations.sq(p.X) + bb * p.X;
                                p = _arco.ReferenceSystem.GetVector3InGlobalReferenceSystem(p);
                                points.Add(p);
                            }
                            break;
                    }


                    #region PickingPatch
                    Vector3[] path = points.ToArray();
                    // A polyline hit returns true at once without assigning Distance, so on this
                    // path the caller receives true with a null distance.
                    if (Polyline.RayIntersect(ref ray, ref path, 2 * ModelDrawer.ThicknessFine(), false, ref Distance2))
                    {
                        return true;
                    }
                    #endregion
                }
            }
            // For the extruded path the result is whether any patch produced a distance.
            return Distance != null;
        }

        /// <summary>
        /// Casts a ray from the point along the arch's e3 axis and reports whether IsRayIntersect
        /// finds a hit; only the positive e3 direction is tried. No visibility check is made here,
        /// unlike the picking entry points.
        /// </summary>
        internal static bool CheckIfPointIsInternal(Collections Collections, Arch arco, Vector3 point)
        {
            float? Distance;
            Ray RayOfSight = new Ray(point, arco.ReferenceSystem.e3);
            if (!IsRayIntersect(Collections, arco, RayOfSight, out Distance))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Snap
        /// <summary>
        /// Returns false at once when arches are hidden globally; otherwise it stops at the first
        /// arch whose snap check returns true.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, Collections collections, Ray ray, float toll,
                                        bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (ModelDrawer.ArchiSettings.IsVisible == false)
            {
                return false;
            }
            foreach (Arch arc in collections.Archs.Collection.Values)
            {
                if (FindSnap(ref found, ViewDirection, collections, arc, ray, toll,
                                        PointIsInTopPlane, PointIsInBottomPlane))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rebuilds the arch at 40 steps, finer than the 20 used for picking. The global IsExtruded
        /// setting, not the arch's ExtrudedShape flag, chooses between face corners and the profile
        /// polyline. Faces are tried in a fixed order and the first for which
        /// ModelSnapOperations.FindSnap returns true ends the search. The p3 array is reused for
        /// every face.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, Collections Collections, Arch _arco, Ray ray, float toll,
                                        bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (IsVisible(Collections, ViewDirection, _arco) == false)
                return false;
            var node0 = Collections.Nodes.Get(_arco.NodeKey1).GetAs<Node>();
            var node1 = Collections.Nodes.Get(_arco.NodeKey2).GetAs<Node>();
            var Du0 = _arco.DuNode1();
            var Du1 = _arco.DuNode2();
            Vector3 p0 = node0.Point + Du0;
            Vector3 p1 = node1.Point + Du1;


            int NumSteps = 40;
            List<Vector3> points = new List<Vector3>();
            Vector3 p; float dx = (p0 - p1).Length() / 2, theta = 0, theta1 = MathHelper.Pi;
            Vector3 point1; Vector3 point2; Vector3 _normal0; Vector3 _normal1;
            float thickness0, thickness1;

            if (ModelDrawer.ArchiSettings.IsExtruded)
            {
                Vector3 e2 = Vector3.UnitY;
                Vector3[] p3 = new Vector3[4];
                List<Vector3> normals = new List<Vector3>();
                float a, b; Vector3 normal;

                switch (_arco.ShapeArch)
                {
                    case ShapeArchEnum.Ellipse:
                    case ShapeArchEnum.CircularArc:
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 * i / NumSteps;
                            p = new Vector3(Matematics.Operations.Cos(theta, 6) * dx, 0, Matematics.Operations.Sin(theta, 6) * _arco.Freccia);
                            normal = GetNormalEllipse(dx, _arco.Freccia, p.X, p.Z);
                            p.X += dx;
                            points.Add(p);
                            normals.Add(normal);
                        }
                        break;
                    case ShapeArchEnum.Spezzata:
                    case ShapeArchEnum.Parabolic:
                        a = -4 * _arco.Freccia / Matematics.Operations.sq(2 * dx);
                        b = 4 * _arco.Freccia / (2 * dx);
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 * i / NumSteps;
                            p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, 0);
                            p.Z = a * Matematics.Operations.sq(p.X) + b * p.X;
                            if (i == 0)
                            {
                                normal = Vector3.UnitX;
                            }
                            else if (i == NumSteps)
                            {
                                normal = -Vector3.UnitX;
                            }
                            else
                            {
                                normal = GetNormalParabola(a, b, p.X, p.Z);
                            }
                            points.Add(p);
                            normals.Add(normal);
                        }
                        break;
                    case ShapeArchEnum.Sagomata:
                        a = -4 * _arco.Freccia / Matematics.Operations.sq(2 * dx);
                        b = 4 * _arco.Freccia / (2 * dx);
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 * i / NumSteps;
                            p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, 0);
                            p.Z = a * Matematics.Operations.sq(p.X) + b * p.X;
                            if (i == 0)
                            {
                                normal = Vector3.UnitX;
                            }
                            else if (i == NumSteps)
                            {
                                normal = -Vector3.UnitX;
                            }
                            else
                            {
                                normal = GetNormalParabola(a, b, p.X, p.Z);
                            }
                            points.Add(p);
                            normals.Add(normal);
                        }
                        break;

                }

                // Follows the same segment loop as picking: end caps on the first and last
                // segments, then the offset face, the -Y side, the profile face and the +Y side.
                // Each face is four corners mapped through ReferenceSystemAlignment.
                for (int i = 0; i < NumSteps; i++)
                {
                    point1 = points[i];
                    point2 = points[i + 1];
                    _normal0 = normals[i];
                    _normal1 = normals[i + 1];
                    thickness0 = GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normals[0], Vector3.UnitZ, _normal0, _arco.ThicknessLaw);
                    thickness1 = GetThickness(_arco.ThicknessBase, _arco.ThicknessKey, normals[0],
                        Vector3.UnitZ, _normal1, _arco.ThicknessLaw);

                    #region PickingPatch
                    if (i == 0)
                    {
                        p3[0] = point1 + e2 * _arco.Length / 2;
                        p3[1] = point1 - e2 * _arco.Length / 2;
                        p3[2] = point1 + _normal0 * thickness0 - e2 * _arco.Length / 2;
                        p3[3] = point1 + _normal0 * thickness0 + e2 * _arco.Length / 2;
                        for (int j = 0; j < 4; j++)
                        {
                            p3[j] = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(p3[j]);
                        }

                        if (ModelSnapOperations.FindSnap(ref found, p3, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                        {
                            p3 = null;
                            return true;
                        }
                    }
                    if (i == (NumSteps - 1))
                    {
                        p3[0] = point2 + e2 * _arco.Length / 2;
                        p3[1] = point2 - e2 * _arco.Length / 2;
                        p3[2] = point2 + _normal1 * thickness1 - e2 * _arco.Length / 2;
                        p3[3] = point2 + _normal1 * thickness1 + e2 * _arco.Length / 2;
                        for (int j = 0; j < 4; j++)
                        {
                            p3[j] = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(p3[j]);
                        }

                        if (ModelSnapOperations.FindSnap(ref found, p3, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                        {
                            p3 = null;
                            return true;
                        }
                    }
                    p3[0] = point1 + _normal0 * thickness0 + e2 * _arco.Length / 2;
                    p3[1] = point1 + _normal0 * thickness0 - e2 * _arco.Length / 2;
                    p3[2] = point2 + _normal1 * thickness1 - e2 * _arco.Length / 2;
                    p3[3] = point2 + _normal1 * thickness1 + e2 * _arco.Length / 2;
                    for (int j = 0; j < 4; j++)
                    {
                        p3[j] = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(p3[j]);
                    }

                    if (ModelSnapOperations.FindSnap(ref found, p3, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        p3 = null;
                        return true;
                    }

                    p3[0] = point1 + _normal0 * thickness0 - e2 * _arco.Length / 2;
                    p3[1] = point1 - e2 * _arco.Length / 2;
                    p3[2] = point2 - e2 * _arco.Length / 2;
                    p3[3] = point2 + _normal1 * thickness1 - e2 * _arco.Length / 2;
                    for (int j = 0; j < 4; j++)
                    {
                        p3[j] = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(p3[j]);
                    }

                    if (ModelSnapOperations.FindSnap(ref found, p3, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        p3 = null;
                        return true;
                    }

                    p3[0] = point1 - e2 * _arco.Length / 2;
                    p3[1] = point1 + e2 * _arco.Length / 2;
                    p3[2] = point2 + e2 * _arco.Length / 2;
                    p3[3] = point2 - e2 * _arco.Length / 2;
                    for (int j = 0; j < 4; j++)
                    {
                        p3[j] = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(p3[j]);
                    }

                    if (ModelSnapOperations.FindSnap(ref found, p3, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        p3 = null;
                        return true;
                    }

                    p3[0] = point1 + e2 * _arco.Length / 2;
                    p3[1] = point1 + _normal0 * thickness0 + e2 * _arco.Length / 2;
                    p3[2] = point2 + _normal1 * thickness1 + e2 * _arco.Length / 2;
                    p3[3] = point2 + e2 * _arco.Length / 2;
                    for (int j = 0; j < 4; j++)
                    {
                        p3[j] = _arco.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(p3[j]);
                    }

                    if (ModelSnapOperations.FindSnap(ref found, p3, ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                    {
                        p3 = null;
                        return true;
                    }
                    #endregion
                }
            }
            else
            {
                // Without extrusion the profile is sampled in ReferenceSystem and passed as one
                // point array; shapes outside these two case groups leave the array empty.
                switch (_arco.ShapeArch)
                {
                    case ShapeArchEnum.Ellipse:
                    case ShapeArchEnum.CircularArc:
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 * i / NumSteps;
                            p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, Matematics.Operations.Sin(theta, 6) * _arco.Freccia);
                            p = _arco.ReferenceSystem.GetVector3InGlobalReferenceSystem(p);
                            points.Add(p);
                        }
                        break;
                    case ShapeArchEnum.Spezzata:
                    case ShapeArchEnum.Parabolic:
                        float aa = -4 * _arco.Freccia / Matematics.Operations.sq(2 * dx);
                        float bb = 4 * _arco.Freccia / (2 * dx);
                        for (int i = 0; i <= NumSteps; i++)
                        {
                            theta = theta1 - theta1 * i / NumSteps;
                            p = new Vector3(dx + Matematics.Operations.Cos(theta, 6) * dx, 0, 0);
                            p.Z = aa * Matematics.Operations.sq(p.X) + bb * p.X;
                            p = _arco.ReferenceSystem.GetVector3InGlobalReferenceSystem(p);
                            points.Add(p);
                        }
                        break;
                }

                #region PickingPatch
                if (ModelSnapOperations.FindSnap(ref found, points.ToArray(), ray, toll, PointIsInTopPlane, PointIsInBottomPlane, true, true))
                {
                    points = null;
                    return true;
                }
                #endregion
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Does nothing for an arch not in the archive. The computational elements are removed
        /// while the arch still lists their keys. Its own nodes are then queued in the indirect
        /// selection, and the arch record is removed last.
        /// </summary>
        internal static void Delete(Collections collections, Arch _obj)
        {
            if (collections.Archs.Collection.ContainsKey(_obj.Key))
            {
                DeleteComputationalElements(collections, _obj);
                foreach (int k in _obj.NodeKeys)
                {
                    Node nodesTemp = collections.Nodes.Get(k).GetAs<Node>();
                    NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nodesTemp);
                }
                collections.Archs.RemoveByKey(_obj.Key);
            }
        }

        /// <summary>
        /// Removes, in turn, the arch's quads, vertex elements, trusses and geometry line
        /// restraints, and queues the nodes of quads, vertices and restraints in the indirect
        /// selection. Keys missing from Collections are skipped. Each key list on the arch is
        /// cleared after its pass, including keys that were skipped, so the arch ends with no
        /// computational element keys.
        /// </summary>
        internal static void DeleteComputationalElements(Collections collections, Arch arco)
        {
            //Elimino i quadrilateri
            foreach (var item in arco.QuadKeys)
            {
                if (collections.Quads.Collection.ContainsKey(item))
                {
                    // Quad nodes are fetched without an existence check, unlike the vertex pass
                    // below, so every node key of a listed quad must be present in Nodes.
                    foreach (var item2 in collections.Quads.Get(item).GetAs<Quad>().NodeKeys)
                    {
                        Node nodesTemp = collections.Nodes.Get(item2).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nodesTemp);
                    }
                    collections.Quads.RemoveByKey(item);
                }
            }
            arco.QuadKeys.Clear();
            //Elimino i vertici
            for (int i = arco.VertexKeys.Count - 1; i >= 0; i--)
            {
                // Keys are read by index from the end with ElementAt; the arch's list itself is
                // only emptied by the Clear after the loop.
                int item = arco.VertexKeys.ElementAt(i);
                if (collections.Vertices.ContainsKey(item))
                {
                    foreach (var item2 in collections.Vertices.Get(item).GetAs<Vertex>().NodeKeys)
                    {
                        if (collections.Nodes.ContainsKey(item2))
                        {
                            Node nodesTemp =collections.Nodes[item2];
                            NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nodesTemp);
                        }
                    }
                    collections.Vertices.RemoveByKey(item);
                }
            }
            arco.VertexKeys.Clear();
            //Elimino i truss
            for (int t=arco.TrussKeys.Count - 1; t >= 0; t--)
            {
                int item = arco.TrussKeys.ElementAt(t);
                if (collections.Truss.Collection.ContainsKey(item))
                {
                    Truss tempTruss = collections.Truss.Get(item).GetAs<Truss>();
                    // Truss removal is handed to TrussOperations.Delete with the truss object; no
                    // nodes are queued here for trusses.
                    TrussOperations.Delete(collections, tempTruss);
                }
            }
            arco.TrussKeys.Clear();
            //elimino le geometrie con restraints
            for (int gl = arco.GeometryLineRestraintKeys.Count - 1; gl >= 0; gl--)
            {
                int item = arco.GeometryLineRestraintKeys.ElementAt(gl);
                if (collections.GeometryLineRestraints.Collection.ContainsKey(item))
                {
                    GeometryLineRestraint tempGeometry = collections.GeometryLineRestraints.Get(item).GetAs<GeometryLineRestraint>();
                    // Each restraint of the line is deleted through its own Delete method before
                    // the line's nodes are queued and the line is removed.
                    for (int r = tempGeometry.RestraintKeys.Count - 1; r >= 0; r--)
                    {
                        int item2 = tempGeometry.RestraintKeys.ElementAt(r);
                        if (collections.Restraints.Collection.ContainsKey(item2))
                        {
                            collections.Restraints.Get(item2).GetAs<Restraint>().Delete();
                        }
                    }

                    // Line nodes are fetched without an existence check, so each must still be in
                    // Nodes at this point.
                    foreach (var item2 in tempGeometry.NodeKeys)
                    {
                        Node nodesTemp = collections.Nodes.Get(item2).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, nodesTemp);
                    }
                    collections.GeometryLineRestraints.RemoveByKey(item);
                }
            }
            arco.GeometryLineRestraintKeys.Clear();
        }
        /// <summary>
        /// Key-based variant: marks the arch as geometry-modified, strips its computational
        /// elements, then calls ModelSelector.TryDeleteNode once the nodes have been queued. The
        /// key must be present in Archs.
        /// </summary>
        internal static void DeleteComputationalElements(ref Collections collections, int ArcoKey)
        {
            Arch arco = collections.Archs.Get(ArcoKey).GetAs<Arch>();
            arco.IsGeometryModified = true;
            DeleteComputationalElements(collections, arco);
            ModelSelector.TryDeleteNode(collections);
        }

        /// <summary>
        /// Both end nodes must exist: the alignment frame is set from their points, and the mesh
        /// limits are copied from ArcoMesher's values at the time of the call.
        /// </summary>
        internal static void SetDefaultValues(Collections collections, Arch arco)
        {
            Vector3 v1 = collections.Nodes.Get(arco.NodeKey1).GetAs<Node>().Point;
            Vector3 v2 = collections.Nodes.Get(arco.NodeKey2).GetAs<Node>().Point;
            arco.SetAlignment(v1, v2);

            arco.QuadLengthMax = ArcoMesher.QuadLengthMax;
            arco.QuadNumMin = ArcoMesher.QuadNumMin;
        }

        #region Computer
        /// <summary>
        /// Turns a vault load on one quad of the arch into a two-node Beam2 static load, or returns
        /// null. The loaded edge is chosen by shape, and both of its nodes must lie in the band
        /// from zBot to zTop widened by ToleranceNode. Each template item adds a force per node
        /// proportional to coeff, the depth zTop − z, LoadValue, the quad's largest thickness and
        /// dv. The two forces are averaged, and the average is added to both nodes.
        /// </summary>
        public static Element ComputeVaultLoad(ref Collections Collections, Arch arch, Quad q,
                   VaultLoadElement l, Objects.Analyses.Analysis an, LoadCombination loadComb, int subKey,
                   Vector3 dirAnalisi, SortedList<int, LoadCombination> LoadCombinations,
                   SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates)
        {
            Element element = null;

            // zTop and zBot bound the band the loaded edge must lie in, and zTop also sets the
            // fill depth at each node below.
            float zTop = ModelOperations.GetZtopVaultLoad(Collections, arch); float zBot = ModelOperations.GetZbotVaultLoad(Collections, arch);
            Vector3[] pCheck = new Vector3[4];
            bool InTopPlane = true;
            Vector3[] pointsVaultLoad = new Vector3[2];
            // With a truss, the extrados edge is nodes 1-2. Otherwise it is nodes 2-3, and
            // Sagomata, CircularArc and Parabolic always use 2-3.
            switch (arch.ShapeArch)
            {
                // Shapes not listed in this switch, such as Spezzata, leave both points at the
                // zero vector before the band test.
                case ShapeArchEnum.Ellipse:
                    if (arch.HasTruss)
                    {
                        pointsVaultLoad[0] = Collections.Nodes.Get(q.NodeKey1).GetAs<Node>().Point;
                        pointsVaultLoad[1] = Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point;
                    }
                    else
                    {
                        pointsVaultLoad[0] = Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point;
                        pointsVaultLoad[1] = Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point;
                    }

                    break;
                case ShapeArchEnum.Sagomata:
                case ShapeArchEnum.CircularArc:
                case ShapeArchEnum.Parabolic:
                    pointsVaultLoad[0] = Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point;
                    pointsVaultLoad[1] = Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point;
                    break;
            }
            InTopPlane = true;
            // Both end points must pass; one point outside the band means the quad carries no
            // vault load and null is returned.
            for (int i = 0; i < 2; i++)
            {
                InTopPlane &= (zBot - Matematics.Operations.ToleranceNode <= pointsVaultLoad[i].Z
                                        && pointsVaultLoad[i].Z <= zTop + Matematics.Operations.ToleranceNode);
            }

            if (InTopPlane)
            {
                //vault load su quad
                float maxThickness = q.Thickness.Max();
                Vector3[] nodeLoad = new Vector3[2] { new(), new() };
                bool hasLoad = false;
                // dirCurve is perpendicular to the quad's E3 axis and to the edge, and it is
                // flipped when it points against the analysis direction. dv is then the share of
                // each item's direction along it, rounded to six decimals.
                Vector3 dirCurve = Vector3.Normalize(Vector3.Cross(q.ReferenceSystemE3, pointsVaultLoad[1] - pointsVaultLoad[0]));
                if (Vector3.Dot(dirCurve, dirAnalisi) < 0) { dirCurve *= -1; }

                float distance;
                if (LoadTemplates.ContainsKey(l.IdLoadTemplate))
                {
                    if (LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Count > 0)
                    {
                        // Every item is used here whatever its load type. LoadConditions must
                        // contain each item's condition, since the SortedList indexer throws for a
                        // missing key.
                        foreach (var v in LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Values)
                        {
                            // prendo il valore del carico nodo                     
                            var lc = LoadConditions[v.IdLoadCondition];
                            Vector3 dir = v.Dir(q);
                            float dv = (float)Math.Round(Vector3.Dot(dir, dirCurve), 6);
                            //coefficients
                            float coeff = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadComb, subKey, lc, v);
                            Vector3 loadNode = new Vector3();
                            for (int i = 0; i < 2; i++)
                            {
                                distance = (zTop - pointsVaultLoad[i].Z);
                                // Example: coeff 1, LoadValue 10, maxThickness 0.5, dv 1 and
                                // depths 2 and 1 give 10 and 5 along dir. The sum 15 is halved to
                                // 7.5 and added to each node. In a seismic analysis the force
                                // points along dirAnalisi instead of dir.
                                var d = coeff * distance * v.LoadValue * maxThickness * dv * (an.IsSeismic ? dirAnalisi : dir);
                                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref d, an, lc);

                                loadNode += d;
                            }
                            // hasLoad is set only for a non-zero sum, so when every item sums to
                            // zero the method returns null.
                            if (loadNode.Length() > 0) { hasLoad = true; }
                            loadNode /= 2;
                            for (int i = 0; i < 2; i++)
                            {
                                nodeLoad[i] += loadNode;
                            }

                        }
                    }
                }


                if (hasLoad)
                {
                    element = new StaticLoad(LoadDistributionEnum.Beam2, ElementTypeEnum.QuadVaultLoad, q.Key,
                                                nodeLoad,null, pointsVaultLoad);
                }

            }
            return element;
        }
        /// <summary>
        /// Uses the same edge choice and band test as the quad vault load, but only Force items
        /// count, and neither fill depth nor dv enters the force. Each node receives the full
        /// coeff·LoadValue·maxThickness along dir, or along dirAnalisi when seismic, without
        /// averaging. Example: coeff 1.5, LoadValue 2 and maxThickness 0.4 put 1.2 on each node.
        /// hasLoad is set for any Force item, even one giving a zero vector.
        /// </summary>
        public static Element ComputeAreaLoad(ref Collections Collections, Arch arch ,Quad q,
                   AreaLoadElement l, Objects.Analyses.Analysis an,LoadCombination loadComb, int subKey,
                   Vector3 dirAnalisi, SortedList<int, LoadCombination> LoadCombinations,
                   SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates)
        {
            Element element = null;

            float zTop = ModelOperations.GetZtopVaultLoad(Collections, arch); float zBot = ModelOperations.GetZbotVaultLoad(Collections, arch);
            Vector3[] pCheck = new Vector3[4];
            bool InTopPlane = true;
            Vector3[] pointsVaultLoad = new Vector3[2];
            switch (arch.ShapeArch)
            {
                case ShapeArchEnum.Ellipse:
                    if (arch.HasTruss)
                    {
                        pointsVaultLoad[0] = Collections.Nodes.Get(q.NodeKey1).GetAs<Node>().Point;
                        pointsVaultLoad[1] = Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point;
                    }
                    else
                    {
                        pointsVaultLoad[0] = Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point;
                        pointsVaultLoad[1] = Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point;
                    }

                    break;
                case ShapeArchEnum.Sagomata:
                case ShapeArchEnum.CircularArc:
                case ShapeArchEnum.Parabolic:
                    pointsVaultLoad[0] = Collections.Nodes.Get(q.NodeKey2).GetAs<Node>().Point;
                    pointsVaultLoad[1] = Collections.Nodes.Get(q.NodeKey3).GetAs<Node>().Point;
                    break;
            }
            InTopPlane = true;
            for (int i = 0; i < 2; i++)
            {
                InTopPlane &= (zBot - Matematics.Operations.ToleranceNode <= pointsVaultLoad[i].Z
                                        && pointsVaultLoad[i].Z <= zTop + Matematics.Operations.ToleranceNode);
            }

            if (InTopPlane)
            {
                //area load su quad
                float maxThickness = q.Thickness.Max();
                Vector3[] nodeLoad = new Vector3[2] { new(), new() };
                bool hasLoad = false;
                Vector3 dirCurve = Vector3.Normalize(Vector3.Cross(q.ReferenceSystemE3, pointsVaultLoad[1] - pointsVaultLoad[0]));
                if (Vector3.Dot(dirCurve, dirAnalisi) < 0) { dirCurve *= -1; }

                if (LoadTemplates.ContainsKey(l.IdLoadTemplate))
                {
                    if (LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Count > 0)
                    {
                        foreach (var v in LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Values)
                        {
                            if (v.IdTypeLoad == TypeLoadEnum.Force)
                            {
                                // prendo il valore del carico nodo                     
                                var lc = LoadConditions[v.IdLoadCondition];
                                Vector3 dir = v.Dir(q);
                                float dv = (float)Math.Round(Vector3.Dot(dir, dirCurve), 6);
                                //coefficients
                                float coeff = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadComb, subKey, lc, v);
                                for (int i = 0; i < 2; i++)
                                {

                                    var d = coeff * v.LoadValue * maxThickness * (an.IsSeismic ? dirAnalisi : dir);
                                    CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref d, an, lc);

                                    nodeLoad[i] += d;
                                }
                                hasLoad = true;

                            }

                        }
                    }
                }


                if (hasLoad)
                {
                    element = new StaticLoad(LoadDistributionEnum.Beam2, ElementTypeEnum.QuadVaultLoad, q.Key,
                                                nodeLoad,null, pointsVaultLoad);
                }

            }
            return element;
        }

        /// <summary>
        /// Vertex variant of the vault load. The edge is nodes 1-2 with a truss and 2-3 otherwise,
        /// whatever the shape. Only Fill items count, with per-node forces computed and averaged as
        /// in the quad version, and hasLoad is set for any Fill item. The result is typed
        /// GeometryLineVaultLoad and keyed by the vertex.
        /// </summary>
        public static Element ComputeVaultLoad(ref Collections Collections, Arch arch, Vertex v, VaultLoadElement l, Objects.Analyses.Analysis an, LoadCombination loadComb, int subKey, Vector3 dirAnalisi,
                    SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates)
        {
            Element element = null;

            float zTop = ModelOperations.GetZtopVaultLoad(Collections,arch); float zBot = ModelOperations.GetZbotVaultLoad(Collections, arch);
            Vector3[] pCheck = new Vector3[3];
            bool InTopPlane = true;
            Vector3[] pointsVaultLoad = new Vector3[2];
            if (arch.HasTruss)
            {
                pointsVaultLoad[0] = Collections.Nodes.Get(v.NodeKey1).GetAs<Node>().Point;
                pointsVaultLoad[1] = Collections.Nodes.Get(v.NodeKey2).GetAs<Node>().Point;

            }
            else
            {
                pointsVaultLoad[0] = Collections.Nodes.Get(v.NodeKey2).GetAs<Node>().Point;
                pointsVaultLoad[1] = Collections.Nodes.Get(v.NodeKey3).GetAs<Node>().Point;
            }
            InTopPlane = true;
            for (int i = 0; i < 2; i++)
            {
                InTopPlane &= (zBot - Matematics.Operations.ToleranceNode <= pointsVaultLoad[i].Z
                                        && pointsVaultLoad[i].Z <= zTop + Matematics.Operations.ToleranceNode);
            }

            if (InTopPlane)
            {
                //vault load su quad
                float maxThickness = v.Thickness.Max();
                Vector3[] nodeLoad = new Vector3[2] { new(), new() };
                bool hasLoad = false;
                Vector3 dirCurve = Vector3.Normalize(Vector3.Cross(v.ReferenceSystemE3, pointsVaultLoad[1] - pointsVaultLoad[0]));
                if (Vector3.Dot(dirCurve, dirAnalisi) < 0) { dirCurve *= -1; }

                float distance;
                // The template is read without a ContainsKey check, so l.IdLoadTemplate must be a
                // key of LoadTemplates here.
                if (LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Count > 0)
                {
                    foreach (var item in LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Values)
                    {
                        // verifico che il carico sia stato registrato come vaultload
                        if (item.IdTypeLoad == TypeLoadEnum.Fill)
                        {

                            //va in elemento
                            var lc = LoadConditions[item.IdLoadCondition];
                            Vector3 dir = item.Dir(v);
                            // prendo il valore del carico nodo
                            float dv = (float)Math.Round(Vector3.Dot(dir, dirCurve), 6);

                            //coefficients
                            float coeff = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadComb, subKey, lc, item);
                            Vector3 loadNode = new Vector3();
                            for (int i = 0; i < 2; i++)
                            {
                                distance = (zTop - pointsVaultLoad[i].Z);
                                var d = coeff * distance * item.LoadValue * maxThickness * dv * (an.IsSeismic ? dirAnalisi : dir);
                                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref d, an, lc);

                                loadNode += d;
                            }
                            hasLoad = true;
                            loadNode /= 2;
                            for (int i = 0; i < 2; i++)
                            {
                                nodeLoad[i] += loadNode;
                            }

                        }
                    }
                }


                if (hasLoad)
                {
                    element = new StaticLoad(LoadDistributionEnum.Beam2, ElementTypeEnum.GeometryLineVaultLoad, v.Key,
                                                nodeLoad, null, pointsVaultLoad);
                }

            }
            return element;
        }
        /// <summary>
        /// Vertex variant of the area load. It uses the vertex edge rule and the quad area load's
        /// per-node force, applied in full to both nodes for each Force item. Like the vertex vault
        /// load, it reads the template without checking that the key exists.
        /// </summary>
        public static Element ComputeAreaLoad(ref Collections Collections, Arch arch, Vertex v, AreaLoadElement l, Objects.Analyses.Analysis an, LoadCombination loadComb, int subKey, Vector3 dirAnalisi,
                     SortedList<int, LoadCombination> LoadCombinations, SortedList<int, LoadCondition> LoadConditions, SortedList<int, LoadTemplate> LoadTemplates)
        {
            Element element = null;

             float zTop = ModelOperations.GetZtopVaultLoad(Collections, arch); float zBot = ModelOperations.GetZbotVaultLoad(Collections, arch);
            Vector3[] pCheck = new Vector3[3];
            bool InTopPlane = true;
            Vector3[] pointsVaultLoad = new Vector3[2];
            if (arch.HasTruss)
            {
                pointsVaultLoad[0] = Collections.Nodes.Get(v.NodeKey1).GetAs<Node>().Point;
                pointsVaultLoad[1] = Collections.Nodes.Get(v.NodeKey2).GetAs<Node>().Point;

            }
            else
            {
                pointsVaultLoad[0] = Collections.Nodes.Get(v.NodeKey2).GetAs<Node>().Point;
                pointsVaultLoad[1] = Collections.Nodes.Get(v.NodeKey3).GetAs<Node>().Point;
            }
            InTopPlane = true;
            for (int i = 0; i < 2; i++)
            {
                InTopPlane &= (zBot - Matematics.Operations.ToleranceNode <= pointsVaultLoad[i].Z
                                        && pointsVaultLoad[i].Z <= zTop + Matematics.Operations.ToleranceNode);
            }

            if (InTopPlane)
            {
                //vault load su quad
                float maxThickness = v.Thickness.Max();
                Vector3[] nodeLoad = new Vector3[2] { new(), new() };
                bool hasLoad = false;
                Vector3 dirCurve = Vector3.Normalize(Vector3.Cross(v.ReferenceSystemE3, pointsVaultLoad[1] - pointsVaultLoad[0]));
                if (Vector3.Dot(dirCurve, dirAnalisi) < 0) { dirCurve *= -1; }

                if (LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Count > 0)
                {
                    foreach (var item in LoadTemplates[l.IdLoadTemplate].LoadtemplateItemList.Values)
                    {
                        // verifico che il carico sia una forza (carico di superficie)
                        if (item.IdTypeLoad == TypeLoadEnum.Force)
                        {

                            //va in elemento
                            var lc = LoadConditions[item.IdLoadCondition];
                            Vector3 dir = item.Dir(v);
                            // prendo il valore del carico nodo
                            float dv = (float)Math.Round(Vector3.Dot(dir, dirCurve), 6);

                            //coefficients
                            float coeff = CommonObjectManagement.LoadTemplateManager.GetCoefficient(loadComb, subKey, lc, item);
                            for (int i = 0; i < 2; i++)
                            {

                                var d = coeff * item.LoadValue * maxThickness * (an.IsSeismic ? dirAnalisi : dir);
                                CommonObjectManagement.LoadTemplateManager.ComputeMassNodalForce(ref d, an, lc);

                                nodeLoad[i] += d;
                            }
                            hasLoad = true;

                        }
                    }
                }


                if (hasLoad)
                {
                    element = new StaticLoad(LoadDistributionEnum.Beam2, ElementTypeEnum.GeometryLineVaultLoad, v.Key,
                                                nodeLoad, null, pointsVaultLoad);
                }

            }
            return element;
        }

        #endregion

        /// <summary>
        /// True when any arch reports use of the template. Material purposes depend on each arch,
        /// while load purposes ask the load-element collection, so with no arches the answer is
        /// false even if load elements use the template. Count() &gt; 0 evaluates every arch rather
        /// than stopping at the first match.
        /// </summary>
        public static bool CatchIfTemplateIsUsed(TemplateBase t, Collections collections)
        {
            return collections.Archs.Collection.Values.AsParallel().Cast<Arch>().Where(q => CatchIfTemplateIsUsed(collections, t, q)).Count()> 0;
        }

        /// <summary>
        /// Materials are matched against the arch itself: the masonry (or concrete) material
        /// against MaterialKey, the steel of the ties against MaterialSteelKey. Area and vault
        /// loads ask the whole load-element collection, so their answer does not depend on the
        /// arch passed in. Every other purpose returns false.
        /// </summary>
        private static bool CatchIfTemplateIsUsed(Collections coll, TemplateBase t, Arch a)
        {
            switch (t.PurposeType)
            {
                case PurposeTypeEnum.MasonryMaterial:
                case PurposeTypeEnum.ConcreteMaterial:
                    if (a.MaterialKey == t.Key)// plates have a key material
                    {
                        return true;
                    }
                    break;
                case PurposeTypeEnum.SteelMaterial:
                    return a.MaterialSteelKey == t.Key;
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.VaultLoad:
                    return coll.LoadElements.CatchIfTemplateIsUsed(t);
                case PurposeTypeEnum.LoadCombination:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Copies every directly selected arch by dx. Each clone drops its selection state, name
        /// and mesh key lists, has both frames moved by dx and is marked geometry-modified. Its
        /// node keys are replaced by those of the nodes returned from NodeOperations.TranslateNode,
        /// and it is registered through AddInCollection. The first duplicate stops the loop and
        /// true is returned; arches copied before it stay in the collection.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            Node node;
            int i;
            bool IndirectSelectedCollisionDetected = false;
            // è importante ricordarsi di mettere a false l'oggetto in elaborazione
            //altrimenti non lo troa e esce
            foreach (Arch item in ModelSelector.CollectionsDirectSelected.Archs.Collection.Values)
            {
                Arch newArch = item.Clone<Arch>();
                newArch.Selected = false; newArch.Name = null;
                // Both frames are moved because picking and snapping use ReferenceSystemAlignment
                // for solid faces and ReferenceSystem for the plain profile; moving only one would
                // leave part of the copy at the old position.
                newArch.ReferenceSystem.Origin = newArch.ReferenceSystem.Origin + dx;
                newArch.ReferenceSystemAlignment.Origin = newArch.ReferenceSystemAlignment.Origin + dx;
                newArch.QuadKeys.Clear();
                newArch.VertexKeys.Clear();
                newArch.GeometryLineRestraintKeys.Clear();
                newArch.TrussKeys.Clear();

                // aggiorno i nodi
                newArch.IsGeometryModified = true; i = -1;
                // i tracks the position, so each node key of the clone is replaced in place and
                // the original key order is kept.
                foreach (var item2 in item.NodeKeys)
                {
                    i++;
                    node = collections.Nodes.Get(item2).GetAs<Node>();
                    node = NodeOperations.TranslateNode(ref collections, node, dx);
                    newArch.NodeKeys[i] = node.Key;
                }
                //aggiungo nella lista
                IndirectSelectedCollisionDetected = ArchOperations.AddInCollection(ref collections, newArch);
                // A collision ends the whole copy, and the true result tells the caller that
                // AddInCollection has already shown the message and cleared the indirect
                // selection.
                if (IndirectSelectedCollisionDetected)
                {
                    break;
                }
            }
            return IndirectSelectedCollisionDetected;
        }
    }
}
