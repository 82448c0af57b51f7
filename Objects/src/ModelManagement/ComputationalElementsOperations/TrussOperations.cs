/*
 * Manages two-node truss members: inserting them with a duplicate check and links to computational
 * nodes (NodeC), deleting them while passing related nodes, NodeCs and restraints to
 * ModelSelector.CollectionsIndirectSelected, picking them with a ray, testing visibility against
 * the drawing planes, and drawing undeformed and deformed shapes. It also builds Excel input and
 * response rows, adds lumped mass to a mask and sparse mass matrix, sums forces and displacements
 * over steps from stored spring states, and copies the directly selected trusses by a translation.
 * Shared state lives in the static ModelDrawer settings, the ModelSelector collections and
 * ModelDesigner.ElementsSelected. The NodeCKeys that DisplacementsCurrent, mass assembly and
 * DoCopy read are filled in by AddInCollection, which links each end node to a NodeC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MSA = MatrixManager;
using Matematics = UtilityLibrary.Matematics;
using Units = UtilityLibrary.Units;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelManagement.GeometryElementsOperations;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ElementStates;
using Objects.GeneratedObjects.Springs;
using Objects.Material;
using Objects.Others;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;


namespace ModelManagement.ComputationalElementsOperations
{
    /// <summary>
    /// Stateless helpers; every method works on the Collections it receives plus the static drawer,
    /// selector and designer state.
    /// </summary>
    public static class TrussOperations
    {
        #region Operations
        /// <summary>
        /// Returns true as soon as any stored truss has the same keys, position by position, as _t
        /// once both key arrays have passed through OrdinaVettore. The loop length comes from the
        /// stored truss's NodeKeys. Returns false for an empty truss collection.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, Truss _t)
        {
            // Reset to true for each candidate and AND-ed over every key position, so one
            // differing key is enough to rule the candidate out.
            bool IsSame;

            int[] A = Matematics.Operations.OrdinaVettore(_t.NodeKeys);
            foreach (Truss t in Collections.Truss.Collection.Values)
            {
                int[] B = Matematics.Operations.OrdinaVettore(t.NodeKeys);
                IsSame = true;
                for (int i = 0; i < t.NodeKeys.Count(); i++)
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
        /// Returns true when the truss is coincident with an existing one and the indirectly
        /// selected elements were deleted instead of inserting it. Returns false after the truss is
        /// inserted, so callers such as DoCopy read true as "not added".
        /// </summary>
        internal static bool AddInCollection(ref Collections collections, Truss t, bool WarningMessage = true)
        {
            if (CatchSame(ref collections, t))
            {
                // With the warning on, deletion and early return happen only when the dialog
                // result is OK. Any other result falls through and the truss is inserted anyway.
                if (WarningMessage)
                {
                    if (JobDialogs.Ask(() => EventLoggerAndDebug.MessageBoxWindow.Show("Truss is coincident with another existing Truss!"
                            , Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand) ==
                        System.Windows.MessageBoxResult.OK, true))
                    {
                        ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                        return true;
                    }
                }
                else
                {
                    ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                    return true;
                }
            }

            // Each end node gets a NodeC: an existing one that NodeCOperations.IsSame matches
            // against the current selection, or a new one for that node. Its key is stored at the
            // same index in NodeCKeys.
            for (int i = 0; i < t.NodeKeys.Count(); i++)
            {
                Node n = collections.Nodes.Get(t.NodeKeys[i]).GetAs<Node>();
                NodeC nc = null;
                if (NodeCOperations.IsSame(collections, n, ModelDesigner.ElementsSelected, out nc))
                {
                    t.NodeCKeys[i] = nc.Key;
                }
                else
                {
                    nc = new NodeC {NodeKey = n.Key};
                    // With exactly two selected elements, end 0 is mastered by the first selected
                    // element and end 1 by the last. For example, selecting a quad and then a
                    // vertex makes the quad master of the NodeC at NodeKeys[0] and the vertex
                    // master of the NodeC at NodeKeys[1].
                    if (ModelDesigner.ElementsSelected.Count() == 2)
                    {
                        Element e = null;
                        if (i == 0)
                        {
                            e = ModelDesigner.ElementsSelected.First();
                        }
                        else
                        {
                            e = ModelDesigner.ElementsSelected.Last();
                        }

                        if (e != null)
                            nc.MasterElements.Add(new KeyElementTypePair(e.Key, e.TypeElem));
                    }

                    // Without a selected master, the new NodeC is mastered by its own node, so
                    // MasterElements is never left empty.
                    if (nc.MasterElements.Count() == 0)
                    {
                        nc.MasterElements.Add(new KeyElementTypePair(n.Key, n.TypeElem));
                    }

                    collections.NodeC.Insert(nc);
                    t.NodeCKeys[i] = nc.Key;
                }
            }

            // Init runs after the NodeC keys are set and before insertion, so whatever it prepares
            // can already see both ends.
            t.Init(true, false);

            collections.Truss.Insert(t);
            // The inserted truss is also recorded in the indirect-selection collection under that
            // collection's next key.
            int newKey = ModelSelector.CollectionsIndirectSelected.Truss.newKey;
            ModelSelector.CollectionsIndirectSelected.Truss.Collection.TryAdd(newKey, t);

            // Each end NodeC lists the truss as a slave. Delete removes these entries by key and
            // type, and AssembleM counts them when it splits mass.
            foreach (int i in t.NodeCKeys)
            {
                collections.NodeC.Get(i).GetAs<NodeC>().SlaveElements.Add(new KeyElementTypePair(t.Key, t.TypeElem));
            }

            GroupObjectOperations.AddInGroupObjects(collections, t.KeyGroupObjects, t.Key, t.TypeElem);

            return false;
        }
        /// <summary>
        /// Does nothing when the key is not in the truss collection. Otherwise it removes every
        /// reference to the truss before taking it out of the collection.
        /// </summary>
        internal static void Delete(Collections collections, Truss _obj)
        {
            if (collections.Truss.Collection.ContainsKey(_obj.Key))
            {
                // Nodes that still exist are handed to the indirect-selection collection rather
                // than deleted here.
                foreach (int i in _obj.NodeKeys)
                {
                    if (collections.Nodes.Collection.ContainsKey(i))
                    {
                        Node n = collections.Nodes.Get(i).GetAs<Node>();
                        ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInCollectionsIndirectSelected(
                            collections, n);
                    }
                }

                foreach (int i in _obj.NodeCKeys)
                {
                    if (collections.NodeC.Collection.ContainsKey(i))
                    {
                        NodeC nc = collections.NodeC.Get(i).GetAs<NodeC>();
                        // Walks backwards so RemoveAt does not shift entries that have not yet
                        // been checked. Every slave entry matching both key and type is removed.
                        for (int j = nc.SlaveElements.Count - 1; j >= 0; j--)
                        {
                            KeyElementTypePair e = nc.SlaveElements[j];
                            if (e.Key == _obj.Key && e.Value == _obj.TypeElem)
                            {
                                nc.SlaveElements.RemoveAt(j);
                            }
                        }

                        // The NodeC is passed on after this truss is detached from it, whether or
                        // not other slaves remain.
                        NodeCOperations.AddNodeCInCollectionsIndirectSelected(collections, nc, _obj.TypeElem);
                    }
                }

                // A generated truss is removed from its parent's truss key list, so the parent no
                // longer refers to a missing key.
                if (_obj.ParentTypeElement != ElementTypeEnum.None)
                {
                    Element e = collections.TryGetElement(_obj.ParentKey, _obj.ParentTypeElement);
                    if (e != null)
                    {
                        List<int> ltrusskey = e.GetTrussKeysList();
                        if (ltrusskey != null)
                        {
                            ltrusskey.Remove(_obj.Key);
                        }
                    }
                }

                // Restraints attached to this truss are copied into the indirect-selected
                // restraints, one new key each. They are not removed from collections here.
                foreach (Restraint r in collections.Restraints.Collection.Values.Cast<Restraint>().Where(x =>
                             x.ComputationalElementType == _obj.TypeElem && x.ComputationalElementKey == _obj.Key))
                {
                    int newKey = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                    ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(newKey, r);
                }

                collections.Truss.RemoveByKey(_obj.Key);
            }
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Finds the visible truss whose pick volume the ray hits nearest. Returns false, with a
        /// null truss and distance, when trusses are hidden or nothing is hit. With NotGenerated
        /// set, trusses that have a parent element are skipped.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Ray ray, bool NotGenerated, out Truss t,
            out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance;
            bool found = false;
            t = null;
            Distance = null;
            if (!ModelDrawer.TrussSettings.IsVisible)
            {
                return found;
            }

            // Ray is a value type, so only this method's copy is normalised. Distances are then
            // measured along a unit direction.
            ray.Direction.Normalize();

            MinDistance = null;
            DistanceCurrent = null;
            int myKey = 0;
            // Stays true unless NotGenerated is set. In that case it is recomputed for every truss
            // before the visibility test.
            bool checkIfNotGenerated = true;
            // MaxDegreeOfParallelism = 1 makes the body run one truss at a time. The lambda writes
            // found, MinDistance, myKey and checkIfNotGenerated with no locking, so raising it
            // would let these updates race.
            ParallelLoopResult Res = Parallel.ForEach(Collections.Truss.Collection.Values,
                new ParallelOptions { MaxDegreeOfParallelism = 1 }, (Truss _obj, ParallelLoopState loopState) =>
                {
                    Truss _t = _obj;
                    if (NotGenerated)
                    {
                        checkIfNotGenerated = _t.ParentTypeElement == ElementTypeEnum.None;
                    }
                    if (IsVisible(Collections, _camera, ViewType, _t) &&checkIfNotGenerated)
                    {
                        if (IsRayIntersect(Collections, _t, ray, ModelDrawer.TrussSettings.IsExtruded,
                                ModelDrawer.TrussSettings.IsShrink, out DistanceCurrent))
                        {
                            found = true;
                            // Keeps the smaller distance. The first hit is taken while MinDistance
                            // is still null, so hits at 4.0 and then 2.5 leave MinDistance 2.5 and
                            // myKey at the second truss.
                            if (MinDistance != null && DistanceCurrent < MinDistance ||
                                MinDistance == null)
                            {
                                MinDistance = DistanceCurrent;
                                myKey = _t.Key;
                            }
                        }
                    }
                });
            // The key is re-checked so a truss keyed 0 by default is not returned unless it
            // exists.
            if (found && Collections.Truss.Collection.ContainsKey(myKey))
            {
                t = Collections.Truss.Get(myKey).GetAs<Truss>();
                Distance = MinDistance;
            }

            return found;
        }
        /// <summary>
        /// Tests the ray against a cylinder along the truss, using shrunk and deformed ends when
        /// those display modes are on. Any exception is logged and reported as no hit with a null
        /// Distance.
        /// </summary>
        internal static bool IsRayIntersect(Collections collections, Truss t, Ray ray, bool IsExtruded, bool IsShrink, out float? Distance)
        {
            bool found = false;
            Distance = null;
            float? DistanceCurrent = null;
            try
            {
                Vector3[] v = new Vector3[2];
                for (int i = 0; i < 2; i++)
                {
                    v[i] = collections.Nodes.Get(t.NodeKeys[i]).GetAs<Node>().Point;
                }


                // Each end moves toward the midpoint by ShrinkDistance times its distance to it.
                // With ends at x = 0 and x = 10 and ShrinkDistance 0.1, the ends become 0.5 and
                // 9.5.
                if (IsShrink)
                {
                    Vector3 c = 0.5f * (v[0] + v[1]);
                    for (int i = 0; i < 2; i++)
                    {
                        v[i] = v[i] + ModelDrawer.TrussSettings.ShrinkDistance * (c - v[i]);
                    }
                }

                // While a response is displayed, picking uses the deformed position so it matches
                // what DrawDisplacements shows.
                if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
                {
                    v = DisplacementsCurrent(collections, t, ModelDrawer.ScaleFactorResponse, v);
                }

                // The radius is the larger of three bold line thicknesses and sqrt(A/π), the
                // radius of a circle of area A. For example, A = 0.01 gives about 0.056, so thin
                // members stay pickable through the thickness floor.
                float r = Math.Max(3 * ModelDrawer.ThicknessBold(), Matematics.Operations.sqrt(t.A / MathHelper.Pi));
                if (Cone.RayIntersect(ray, v[0], v[1], r, r, ref DistanceCurrent,3,r))
                {
                    found = true;
                    Distance = DistanceCurrent;
                }
            }

            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, "Error in TrussOperations>IsRayIntersect");
            }

            return found;
        }
        /// <summary>
        /// Drawing radius: sqrt(4A/π) when extruded, so A = π gives 2. Otherwise twice the fine
        /// line thickness.
        /// </summary>
        private static float GetR(Truss t)
        {
            float r;
            if (ModelDrawer.TrussSettings.IsExtruded)
            {
                r = Matematics.Operations.sqrt(4 * (float) t.A / MathHelper.Pi);
            }
            else
            {
                r = 2 * ModelDrawer.ThicknessFine();
            }

            return r;
        }
        /// <summary>
        /// Resolves the camera's view direction and defers to the overload below.
        /// </summary>
        internal static bool IsVisible(Collections Collections, Camera _camera, ViewTypeEnum ViewType, Truss t)
        {
            return IsVisible(Collections, _camera.ViewDirection, ViewType, t);
        }

        /// <summary>
        /// Starts from the global truss switch and the truss's own flag. In the plain 3D view and
        /// in views that ViewDirectionManager does not treat as 3D, it also tests both end points
        /// against the drawing planes. Other 3D-type views skip the plane test.
        /// </summary>
        internal static bool IsVisible(Collections Collections, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Truss t)
        {
            bool visible = ModelDrawer.TrussSettings.IsVisible && t.Visible;
            if (visible)
            {
                if (ViewDirection == ViewDirectionEnum.View3D)
                {
                    bool visibleCurrent = true;
                    int scmr = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        if (!DrawingPlane
                                .PointIsBetwenBottomAndTopDrawingPlane(
                                    Collections.Nodes.Collection[t.NodeKeys[i]].Point, false, false))
                        {
                            visibleCurrent = visibleCurrent && false;
                            scmr += 1;
                        }
                    }

                    // A truss is hidden only when both ends fall outside the planes (scmr = 2).
                    // With one end inside it stays visible.
                    if (!visibleCurrent && scmr > 1)
                    {
                        visible = false;
                    }
                }
                else if (!ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool visibleCurrent = true;
                    int scmr = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        if (!DrawingPlane
                                .PointIsBetwenBottomAndTopDrawingPlane(
                                    Collections.Nodes.Collection[t.NodeKeys[i]].Point, false, false))
                        {
                            visibleCurrent = visibleCurrent && false;
                            scmr += 1;
                        }
                    }

                    if (!visibleCurrent && scmr > 1)
                    {
                        visible = false;
                    }
                }
            }


            return visible;
        }
        /// <summary>
        /// Draws the undeformed truss as a cone or a line. When the truss is selected, it also
        /// highlights the master quads, vertices and solids of its end NodeCs. Other master types
        /// are ignored.
        /// </summary>
        internal static void Draw(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, Truss tr,
            Color BodyColor, float Alpha)
        {
            // With a response displayed, the undeformed shape is drawn with
            // ModelDrawer.AlphaUndeformed instead of the caller's Alpha.
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None)
            {
                Alpha = ModelDrawer.AlphaUndeformed;
            }

            Vector3 v1 = Collections.Nodes.Get(tr.NodeKey1).GetAs<Node>().Point;
            Vector3 v2 = Collections.Nodes.Get(tr.NodeKey2).GetAs<Node>().Point;
            if (ModelDrawer.TrussSettings.IsExtruded)
            {
                float R = GetR(tr);
                Cone.Draw(v1, v2, R, R, BodyColor, 6, Alpha);
            }
            else
            {
                Polyline.Draw(v1, v2, BodyColor);
            }

            if (tr.Selected)
            {
                foreach (int ikey in tr.NodeCKeys)
                {
                    foreach (var e in Collections.NodeC.Get(ikey).GetAs<NodeC>().MasterElements)

                    {
                        switch (e.Value)
                        {
                            case ElementTypeEnum.Quad:
                                if (ModelDrawer.QuadSettings.IsVisible)
                                {
                                    if (Collections.Quads.ContainsKey(e.Key))
                                    {
                                        Quad q = Collections.Quads.Get(e.Key).GetAs<Quad>();
                                        if (q != null)
                                        {
                                            q.Draw(ModelDrawer.ColorSelected, ModelDrawer.ColorNotSelected, 0, 1);
                                        }
                                    }
                                }

                                break;

                            case ElementTypeEnum.Vertex:
                                if (ModelDrawer.VertexSettings.IsVisible)
                                {
                                    if (Collections.Vertices.ContainsKey(e.Key))
                                    {
                                        Vertex v = Collections.Vertices.Get(e.Key).GetAs<Vertex>();
                                        if (v != null)
                                            VertexOperations.Draw(v, ModelDrawer.ColorSelected,
                                                ModelDrawer.ColorNotSelected, 0, 1,
                                                ModelDrawer.VertexSettings.IsExtruded);
                                    }
                                }

                                break;

                            case ElementTypeEnum.Solid:
                                if (ModelDrawer.SolidSettings.IsVisible)
                                {
                                    if (Collections.Solids.ContainsKey(e.Key))
                                    {
                                        Solid v = Collections.Solids.Get(e.Key).GetAs<Solid>();
                                        if (v != null)
                                            SolidOperations.Draw(v, ModelDrawer.ColorSelected, 0,
                                                ModelDrawer.ColorNotSelected, 0);
                                    }
                                }

                                break;
                        }
                    }
                }
            }

            // End nodes are drawn only when exactly one element is selected overall.
            if (ModelSelector.NumOfElementsSelected == 1)
            {
                NodeOperations.Draw(tr.NodeKeys, tr.Selected);
            }
        }
        /// <summary>
        /// Draws the truss at its deformed position. For the four truss response types, the colour
        /// comes from the response value; for any other response type the caller's BodyColor is
        /// kept. Parameter p is not read.
        /// </summary>
        internal static void DrawDisplacements(ref GraphicsDevice _dev, ref Camera _camera, ref Collections collections, Truss t, Color BodyColor, float p, float ScaleFactorResponse)
        {
            Vector3[] v = new Vector3[2];
            for (int i = 0; i < 2; i++)
            {
                v[i] = collections.Nodes.Get(t.NodeKeys[i]).GetAs<Node>().Point;
            }

            v = DisplacementsCurrent(collections, t, ScaleFactorResponse, v);
            switch (ModelDrawer.ResponseType)
            {
                case ResponseTypeEnum.TrussStrain:
                case ResponseTypeEnum.TrussStress:
                case ResponseTypeEnum.TrussForce:
                case ResponseTypeEnum.TrussDispl:
                    double value = GetValueForColorMap(t);
                    ColorModeEnum CurrentColorMode =
                        DefaultValues.GetColorModeEnumByResponseTypeEnum(ModelDrawer.ResponseType);
                    // When limits are being updated, each drawn truss passes its value to
                    // Patch.SetMapValues before the colour is looked up against Patch.MapMaxValue
                    // and Patch.MapMinValue.
                    if (ModelDrawer.UpdateLimits)
                    {
                        Patch.SetMapValues(Convert.ToSingle(value));
                    }
                    BodyColor = CustomConverter.GetXNAColorFromValue(value, Patch.MapMaxValue, Patch.MapMinValue, CurrentColorMode, 5);
                    break;
            }
            if (ModelDrawer.TrussSettings.IsExtruded)
            {
                float R = GetR(t);

                Cone.Draw(v[0], v[1], R, R, BodyColor, 6);
            }
            else
            {
                Polyline.Draw(v[0], v[1], BodyColor);
            }

        }
        /// <summary>
        /// Reads the colour-map value from the truss's spring. Strain is U / Length, so U = 0.002
        /// on a member of Length 2 gives 0.001. Any other response type yields 0.
        /// </summary>
        static double GetValueForColorMap(Truss t)
        {
            double value = 0;
            switch (ModelDrawer.ResponseType)
            {
                case  ResponseTypeEnum.TrussStrain:
                    value = t.Spring.U / t.Length;
                    break;
                case ResponseTypeEnum.TrussStress:
                    value = t.Spring.GetStress();
                    break;
                case ResponseTypeEnum.TrussForce:
                    value = t.Spring.F;
                    break;
                case ResponseTypeEnum.TrussDispl:
                    value = t.Spring.U;
                    break;
            }

            return value;
        }
        /// <summary>
        /// Adds ScaleFactor times the first three components of each end NodeC's Status.U to the
        /// given end points. With OnlyDispl set, vectemp is ignored and the result holds only the
        /// scaled displacements, starting from zero.
        /// </summary>
        public static Vector3[] DisplacementsCurrent(Collections collections,Truss t, float ScaleFactor, Vector3[] vectemp, bool OnlyDispl = false)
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
                NodeC nc = collections.NodeC.Get(t.NodeCKeys[j]).GetAs<NodeC>();

                // Only components 0 to 2 of U are used, as X, Y and Z translation. For example,
                // ScaleFactor 100 and U = (0.01, 0, 0) shift the end by 1 along X.
                Vector3 TrVector = new Vector3((float)nc.Status.U[0], (float)nc.Status.U[1], (float)nc.Status.U[2]);

                v[j] = v[j] + ScaleFactor * TrVector;
            }

            return v;
        }
        /// <summary>
        /// Stops at the first truss that yields a snap point and returns true. Trusses with a
        /// parent element are considered only when IsComputational is set. Returns false when
        /// trusses are hidden.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection,
            ViewTypeEnum ViewType, Collections collections, Ray ray, float toll,
            bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)

        {
            if (!ModelDrawer.TrussSettings.IsVisible)
            {
                return false;
            }

            foreach (Truss t in collections.Truss.Collection.Values)
            {
                if (IsComputational || t.ParentTypeElement == ElementTypeEnum.None)
                {
                    if (FindSnap(ref found, ViewDirection, ViewType, collections, t, ray, toll, PointIsInTopPlane,
                            PointIsInBottomPlane))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Skips trusses that fail IsVisible and passes both end points to the shared segment snap
        /// search.
        /// </summary>
        static bool FindSnap(ref List<SnapPoint> found, ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType,
            Collections collections, Truss t, Ray ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(collections, ViewDirection, ViewType, t))
            {
                return false;
            }

            Vector3[] vect = new Vector3[2];
            vect[0] = collections.Nodes.Get(t.NodeKey1).GetAs<Node>().Point;
            vect[1] = collections.Nodes.Get(t.NodeKey2).GetAs<Node>().Point;

            return ModelSnapOperations.FindSnap(ref found, vect, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
        }
        /// <summary>
        /// The axis length r is 20% of the distance between the end nodes, so a member 5 long gets
        /// r = 1. The E3 marker is ReferenceSystemE3 scaled by sq of A/π, then by 0.6 when extruded
        /// or 0.1 otherwise.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, Truss q)
        {
            float r = 0F;
            Vector3 v1 = Collections.Nodes.Collection[q.NodeKeys[0]].Point;
            r = (Collections.Nodes.Collection[q.NodeKeys[1]].Point - v1).Length() * 0.2f;

            Vector3 e3 = q.ReferenceSystemE3 * Matematics.Operations.sq(q.A / MathHelper.Pi);

            if (ModelDrawer.TrussSettings.IsExtruded)
            {
                e3 = e3 * 0.6f;
            }
            else
            {
                e3 = e3 * 0.1f;
            }

            ModelDrawer.DrawReferenceSystem(q.ReferenceSystem, e3, r);
        }
        /// <summary>
        /// Seven column headers, in the same order as GetExcelTrussInputValues and
        /// GetExcelHeadersDimensionTrussInput.
        /// </summary>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersTrussInput()
        {
            return new List<ExcelLibrary.Excel.ExcelHeader>()
            {
                new ExcelLibrary.Excel.ExcelHeader("Id", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Node1", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Node2", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Area", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Length", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Material", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Compress", ExcelHeaderTypeEnum.Float),
            };
        }
        /// <summary>
        /// One unit entry per input column: area in Len2, length in Len, the rest unitless.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionTrussInput()
        {
            string UnitLength = Units.UnitsManagement.UnitSetDefault.GetSymbol(
                DimensionalFigureEnum.Len);
            string UnitArea =
                Units.UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Len2);
                return new List<object>()
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
                UnitArea,
                UnitLength,
                DefaultValues.Unitless,
                DefaultValues.Unitless,
            };
        }
        /// <summary>
        /// Builds one row: the name under the Id column, both node keys as text, area and length
        /// converted from base units, the material template name, and Yes or No for
        /// ResistsCompression. Seven cells in all.
        /// </summary>
        public static List<object> GetExcelTrussInputValues(Collections collections, Truss q)
        {
            List<object> l = new List<object>();
            l.Add(q.Name);
            l.Add(q.NodeKey1.ToString());
            l.Add(q.NodeKey2.ToString());
            l.Add(Units.UnitsManagement.UnitSetDefault.ConvertFromBase(q.A, DimensionalFigureEnum.Len2));
            l.Add(Units.UnitsManagement.UnitSetDefault.ConvertFromBase(q.Length, DimensionalFigureEnum.Len));
            // Indexes Templates by MaterialKey directly, so the material must be present.
            l.Add(collections.Templates[q.MaterialKey].Name);
            if (q.ResistsCompression)
            {
                l.Add("Yes");
            }
            else
            {
                l.Add("No");
            }

            return l;
        }
        /// <summary>
        /// Ten response columns, matching the order in GetExcelValuesResponse and
        /// GetExcelHeadersDimensionResponse.
        /// </summary>
        public static List<ExcelLibrary.Excel.ExcelHeader> GetExcelHeadersResponse()
        {
            return new List<ExcelLibrary.Excel.ExcelHeader>()
            {
                new ExcelLibrary.Excel.ExcelHeader("Analysis", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Truss", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Eps", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("Sigma", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("SigmaYt", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("SigmaYc", ExcelHeaderTypeEnum.Float),

                new ExcelLibrary.Excel.ExcelHeader("EpsPt", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("EpsPc", ExcelHeaderTypeEnum.Float),

                new ExcelLibrary.Excel.ExcelHeader("EpsRt", ExcelHeaderTypeEnum.Float),
                new ExcelLibrary.Excel.ExcelHeader("EpsRc", ExcelHeaderTypeEnum.Float),
            };
        }
        /// <summary>
        /// Strain columns use the unit set's pure symbol and stress columns the Tension symbol, for
        /// ten entries in all.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionResponse()
        {
            string UnitStress = Units.UnitsManagement.UnitSetDefault.GetSymbol(
                                        DimensionalFigureEnum.Tension);
            string UnitStrain = Units.UnitsManagement.UnitSetDefault.Pure;

            return new List<object>()
            {
                DefaultValues.Unitless,
                DefaultValues.Unitless,

                UnitStrain,
                UnitStress,
                UnitStress,
                UnitStress,

                UnitStrain,
                UnitStrain,
                UnitStrain,
                UnitStrain,
            };
        }
        /// <summary>
        /// Builds one response row: analysis name, truss name, spring strain and converted stress.
        /// Then come six spring-dependent cells, or six dashes so the row always has ten cells.
        /// </summary>
        public static List<object> GetExcelValuesResponse(string analysisName, Truss q)
        {
            List<object> l = new List<object>();

            // cL holds the spring's stored data (Ur is read from it). cS is a state snapshot
            // filled from the spring (Fy and Up are read from it).
            SpringDBclass cL = SpringDBclass.GetSpringDBclassFromSpring(q.Spring);
            SpringStateDBclass cS = new SpringStateDBclass();
            cS.SetFromSpring(q.Spring, 0, 0, q.TypeElem);

            l.Add(analysisName);
            l.Add(q.Name);

            l.Add(q.Spring.GetStrain());
           
            l.Add(Units.UnitsManagement.UnitSetDefault.ConvertFromBase(q.Spring.GetStress(),
                DimensionalFigureEnum.Tension));

            switch (q.Spring.Type)
            {
                case SpringTypeEnum.CompressionTension:
                case SpringTypeEnum.CompressionOnly:
                case SpringTypeEnum.TensionOnly:
                case SpringTypeEnum.ElastoPlastic:
                    // Fy[0] and Fy[1] are divided by the truss area to give stresses, then
                    // converted from base units. Up and Ur are divided by the spring length to
                    // give strains, with index 0 before index 1.
                    l.Add(Units.UnitsManagement.UnitSetDefault.ConvertFromBase(cS.Fy[0] /q.A,
                        DimensionalFigureEnum.Tension));
                    l.Add(Units.UnitsManagement.UnitSetDefault.ConvertFromBase(cS.Fy[1] /q.A,
                        DimensionalFigureEnum.Tension));

                    l.Add((cS.Up[0] / q.Spring.Length));
                    l.Add((cS.Up[1] / q.Spring.Length));

                    l.Add((cL.Ur[0] / q.Spring.Length));
                    l.Add((cL.Ur[1] / q.Spring.Length));

                    break;
                default:
                    l.Add("-");
                    l.Add("-");

                    l.Add("-");
                    l.Add("-");

                    l.Add("-");
                    l.Add("-");

                    break;
            }

           

            return l;
        }
        #endregion

        /// <summary>
        /// Volume A × Length times the material's GetGamma. For example, A = 0.01, Length = 2 and
        /// gamma 78.5 give 1.57. The template must be a MaterialBase, or the as-cast yields null.
        /// </summary>
        public static double GetSelfWeight(Truss t, Collections Collections)
        {
            double Volume = t.A * t.Length;
            double ass = (Collections.Templates[t.MaterialKey] as MaterialBase).GetGamma();
            return ass * Volume;
        }
        /// <summary>
        /// Mass is self-weight divided by Matematics.Operations.g.
        /// </summary>
        public static double GetMass(Truss t, Collections Collections)
        {
            return GetSelfWeight(t, Collections) / Matematics.Operations.g;
        }
        /// <summary>
        /// Marks the diagonal entry of every DOF listed in the first three Aff entries of both end
        /// NodeCs. Read_Gdl is 1-based, hence the - 1. The diagonal flag is not read.
        /// </summary>
        public static void ComputeMaskM(MSA.MaskMatrix Mask, Collections Collections, Truss q, bool diagonal)
        {
            for (int i = 0; i < 2; i++)
            {
                NodeC nc = Collections.NodeC[q.NodeCKeys[i]].GetAs<NodeC>();
                for (int j = 0; j < 3; j++)
                {
                    if (nc.Aff[j].N > 0)
                    {
                        for (int k = 0; k < nc.Aff[j].N; k++)
                        {
                            int index = nc.Aff[j].Read_Gdl(k) - 1;
                            Mask.Set(index, index);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lumps half the truss mass on the diagonal of each translational DOF at each end. When a
        /// NodeC's master type is Frame or None, that half is split over its slave count (at least
        /// 1).
        /// </summary>
        public static void AssembleM(MSA.SparseMatrix Mass, Collections Collections, Truss f, bool diagonal)
        {
            double m = TrussOperations.GetMass(f, Collections) * 0.5;
            for (int i = 0; i < 2; i++)
            {
                NodeC nc = Collections.NodeC[f.NodeCKeys[i]].GetAs<NodeC>();
                int n = 1;
                if (nc.MasterElementType == ElementTypeEnum.Frame || nc.MasterElementType == ElementTypeEnum.None)
                {
                    // For example, a truss of mass 10 puts 5 at each end. At a NodeC with two
                    // slaves, each DOF there gets 2.5.
                    n =Math.Max(n, nc.SlaveElements.Count());
                }
                for (int j = 0; j < 3; j++)
                {
                    if (nc.Aff[j].N > 0)
                    {
                        for (int k = 0; k < nc.Aff[j].N; k++)
                        {
                            int index = nc.Aff[j].Read_Gdl(k) - 1;
                            Mass.Sum(index, index, m/n);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Local mass is a square matrix sized by f.Aff. Only entries (0,0) and (1,1) are set, to
        /// half the truss mass each.
        /// </summary>
        public static void ComputeLocalMassfromSelfWeight(ref Collections Collections, Truss f, out UtilityLibrary.CSML.Matrix LocalMass, bool diagonal)
        {
            double m = TrussOperations.GetMass(f, Collections) * 0.5;
            LocalMass = new UtilityLibrary.CSML.Matrix(f.Aff.Count());
            LocalMass.SetReal(0, 0, m);
            LocalMass.SetReal(1, 1, m);
        }
        #region 其他
        /// <summary>
        /// Sums stored truss spring forces of the given elements per step into
        /// values[0..TotalSteps], rotated to global axes. Returns values = null for an empty
        /// element list.
        /// </summary>
        public static void GetForces(Collections coll,List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps, Vector3? G, double[] coeff, out double[] values)
        {
            values= null;
            if (elements.Count==0)
            {
                return;
            }
            // When the coefficients sum to zero, the result is the magnitude of the summed force
            // vector per step. Otherwise it is the projection on coeff, so (0, 0, 1) gives the
            // summed Z force. Coefficients such as (1, -1, 0) also sum to zero and so take the
            // magnitude path.
            bool oblique = (coeff.Sum() == 0);
            int j, k;
            Vector3 force;
            int totalSteps = TotalSteps;
            Vector3[] v = null;

            values = new double[totalSteps + 1];
            if (oblique)
            {
                v = new Vector3[totalSteps + 1];
                for (j = 0; j < totalSteps + 1; j++)
                {
                    v[j] = new Vector3();
                }
            }
            foreach (var e in elements)
            {
                foreach (var s in DBModelManager.dbOutputManager.GetSpringStates(AnalysisKey, Combination, e, SpringPurposeEnum.Truss))
                {
                    // States with a step index beyond TotalSteps are skipped, so indexing stays
                    // within TotalSteps + 1 slots.
                    if (s.StepId(an.StepSave) <= totalSteps)
                    {
                        Truss q = coll.Truss.Get(s.ParentKey).GetAs<Truss>();
                        force = q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(s.Force);
                        // With a reference point G, each force is replaced by the cross product of
                        // (truss centroid − G) with it, so steps accumulate moments about G.
                        if (G != null)
                        {
                            force = Vector3.Cross(q.GetG() - G.Value, force);
                        }
                        if (oblique)
                        {
                            v[s.StepId(an.StepSave)] += force;
                        }
                        else
                        {
                            values[s.StepId(an.StepSave)] += force.X * coeff[0] + force.Y * coeff[1] +
                                                             force.Z * coeff[2];
                        }
                    }
                }
            }

            if (oblique)
            {
                for (k = 0; k < totalSteps + 1; k++)
                {
                    values[k] = v[k].Length();
                }
            }
        }
        /// <summary>
        /// Same accumulation as GetForces, applied to stored spring displacements and with no
        /// moment option. Values is null for an empty list, and coeff summing to zero gives
        /// per-step vector magnitudes.
        /// </summary>
        internal static void GetDisplacements(Collections coll,List<Element> elements, Analysis an, int AnalysisKey, int Combination, int TotalSteps, double[] coeff, out double[] values)
        {
            values = null;
            if (elements.Count == 0)
            {
                return;
            }
            bool oblique = (coeff.Sum() == 0);
            Vector3 displ;
            int totalSteps = TotalSteps;
            Vector3[] v = null;

            values = new double[totalSteps + 1];
            if (oblique)
            {
                v = new Vector3[totalSteps + 1];
                for (int j = 0; j < totalSteps + 1; j++)
                {
                    v[j] = new Vector3();
                }
            }
            foreach (var e in elements)
            {
                foreach (SpringStateDBclass s in DBModelManager.dbOutputManager.GetSpringStates(AnalysisKey, Combination, e, SpringPurposeEnum.Truss))
                {
                    if (s.StepId(an.StepSave) <= totalSteps)
                    {
                        Truss q = coll.Truss.Get(s.ParentKey).GetAs<Truss>();
                        displ = q.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(s.Displ);
                        if (oblique)
                        {
                            v[s.StepId(an.StepSave)] += displ;
                        }
                        else
                        {
                            values[s.StepId(an.StepSave)] += displ.X * coeff[0] + displ.Y * coeff[1] + displ.Z * coeff[2];
                        }
                    }
                }
            }

            if (oblique)
            {
                for (int k = 0; k < totalSteps + 1; k++)
                {
                    values[k] = v[k].Length();
                }
            }
        }
        #endregion

        #region Movimento
        /// <summary>
        /// Copies every directly selected truss shifted by dx. Copies are unselected, unnamed and
        /// have no parent, and each end node is translated through NodeOperations.TranslateNode.
        /// Returns true and stops at the first copy that AddInCollection reports as coincident.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool found = false;
            
            foreach (Truss t in ModelSelector.CollectionsDirectSelected.Truss.Collection.Values)
            {
                Truss q = t.Clone<Truss>();
                q.Selected = false;
                q.Name = null;
                
                q.ReferenceSystem.Origin = q.ReferenceSystem.Origin + dx;
                q.ParentKey = -1;
                q.ParentTypeElement = ElementTypeEnum.None;
                List<List<ComputationalElement>> nc = new List<List<ComputationalElement>>();
                int i = -1;
                Node n;
                foreach (int j in t.NodeKeys)
                {
                    i++;
                    n = collections.Nodes.Get(j).GetAs<Node>();
                    nc.Add(new List<ComputationalElement>());
                    // For each NodeC on the original node, finds computational elements whose
                    // centroid lies within ToleranceNode of each master element's centroid shifted
                    // by dx. These become extra masters for the copy's NodeC at that end.
                    foreach (var k in n.NodecConnected)
                    {
                        
                        foreach (KeyElementTypePair e in collections.NodeC[k].MasterElements)
                        {
                            Element el = collections.TryGetElement(e.Key, e.Value);
                            Vector3 gCoGi = el.GetG() + dx;
                            foreach (ComputationalElement ncs in collections.GetComputationalElements()
                                         .Where(_e => (_e.GetG() - gCoGi).Length() < Matematics.Operations.ToleranceNode))
                            {
                                nc.Last().Add(ncs);
                            }
                        }
                    }
                    n = NodeOperations.TranslateNode(ref collections, n, dx);
                   // The copy's end key is the node returned by TranslateNode, so later NodeC
                   // matching uses the translated node.
                   q.NodeKeys[i]=n.Key;
                }

                found = AddInCollection(ref collections, q);
                // Extra masters are attached only when the copy was inserted; nc[j] is aligned
                // with NodeCKeys[j] by end index.
                for (int j = 0; !found && j < 2; j++)
                {
                    foreach (ComputationalElement ncs in nc[j])
                    {
                        collections.NodeC[q.NodeCKeys[j]].MasterElements.Add(new KeyElementTypePair(ncs.Key, ncs.TypeElem));
                    }
                }
                if (found)
                {
                    break;
                }
            }
            return found;
        }
        #endregion
    }
}
