/*
 * Static helpers for steel bar mesh lines: they check for duplicates before insertion, stage
 * related nodes and restraints when a line is deleted, pick lines with a ray, decide visibility,
 * draw, snap, copy, and define Excel column layouts. Shared state comes from ModelDrawer
 * (visibility, extrusion, shrink and response settings) and from ModelSelector's direct and
 * indirect selection collections, which insertion, deletion and copying all fill or read. Ray
 * picking runs IsVisible before IsRayIntersect for each line. AddInCollection runs CatchSame
 * before inserting, and DoCopy feeds its clones through AddInCollection.
 */
using ExcelLibrary.Excel;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using ModelLibrary.ComputationalElements;
using ModelManagement.GeometryElementsOperations;
using Objects;
using Objects.Others;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;
using XNALibrary.UIDeviceControl;
using Model = ModelLibrary.Model;
using static UtilityLibrary.DefaultValues;
using static UtilityLibrary.Extensions;
using static UtilityLibrary.Matematics.Operations;
using static UtilityLibrary.Tipi.ElementTypeManager;
using UtilityLibrary.Units;

namespace ModelManagement.ComputationalElementsOperations
{
    public static class SteelBarMeshLineOperations
    {
        /// <summary>
        /// Reports whether any stored line has the same node keys as _t, compared through the
        /// arrays returned by OrdinaVettore. It returns true at the first stored line whose array
        /// matches at every index checked, and false when the collection is empty or nothing
        /// matches.
        /// </summary>
        internal static bool CatchSame(ref Collections Collections, SteelBarMeshLine _t)
        {
            bool BoolHash;
            int[] C = OrdinaVettore(_t.NodeKeys.ToArray());
            foreach (SteelBarMeshLine T in Collections.SteelBarMeshLines.Collection.Values)
            {
                int[] B = OrdinaVettore(T.NodeKeys.ToArray());
                BoolHash = true;
                for (int j = 0; j < T.NodeKeys.Count(); j++) BoolHash = BoolHash && B[j] == C[j];
                if (BoolHash) return true;
                else B = null;
            }
            C = null;
            return false;
        }
        /// <summary>
        /// Returns true when t coincides with an existing line; in that case the indirect-selected
        /// elements are deleted and t is not inserted. Returns false after t has been inserted,
        /// mirrored into the indirect selection under a fresh key, and registered in its group
        /// objects.
        /// </summary>
        internal static bool AddInCollection(ref Collections collections, SteelBarMeshLine t, bool WarningMessage =
true)
        {
            // With WarningMessage set, the deletion and early return happen only when the dialog
            // result is OK; without it they happen straight away.
            if (CatchSame(ref collections, t))
            {
                if (WarningMessage)
                { if (JobDialogs.Ask(() => MessageBoxWindow.Show("SteelBarMeshLine is coincident with another existing SteelBarMeshLine!", UtilityLibrary.Software.NameHiStrA,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK) == System.Windows.MessageBoxResult.OK, true))
                    {
                        ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections);
                        return true;
                    } }
                else { ModelSelector.DeleteElementsInCollectionsIndirectSelected(collections); return true; }
            }
            // Each node key is resolved through collections.Nodes here, before the line itself is
            // inserted.
            System.Collections.Generic.SortedList<int, Node> Nodes = new System.Collections.Generic.SortedList<int, Node>();
            for (int j = 0; j < t.NodeKeys.Count(); j++)
            {
                Node Node = collections.Nodes.Get(t.NodeKeys[j]).GetAs<Node>();
                Nodes.Add(j, Node);
            }
            collections.SteelBarMeshLines.Insert(t);
            // The indirect selection keeps its own key sequence, so the line is stored there under
            // newKey rather than under t.Key.
            int Newkey = ModelSelector.CollectionsIndirectSelected.SteelBarMeshLines.newKey;
            ModelSelector.CollectionsIndirectSelected.SteelBarMeshLines.Collection.TryAdd(Newkey, t);
            GroupObjectOperations.AddInGroupObjects(collections, t.KeyGroupObjects, t.Key, t.TypeElem);
            Nodes = null;
            return false;
        }
        /// <summary>
        /// Does nothing if the line is not in the collection. Before removing it, the line's
        /// existing end nodes and every restraint attached to this line type and key are added to
        /// ModelSelector.CollectionsIndirectSelected, so later steps on that selection can process
        /// them.
        /// </summary>
        internal static void Delete(Collections collections, SteelBarMeshLine _obj)
        {
            if (collections.SteelBarMeshLines.Collection.ContainsKey(_obj.Key))
            {
                foreach (int keyNode in _obj.NodeKeys.ToList())
                {
                    if (collections.Nodes.Collection.ContainsKey(keyNode))
                    {
                        Node n = collections.Nodes.Get(keyNode).GetAs<Node>();
                        NodeOperations.AddNodeInCollectionsIndirectSelected(collections, n);
                    }
                }
                //restrains
                foreach (Objects.Restraint res
                             in collections.Restraints.Collection.Values.Cast<Objects.Restraint>().
                                 Where(x => x.ComputationalElementType == _obj.TypeElem && x.ComputationalElementKey == _obj.Key))
                {
                    // Each restraint gets a fresh key from the indirect restraint collection,
                    // because its own key may clash there.
                    int Newkey = ModelSelector.CollectionsIndirectSelected.Restraints.newKey;
                    ModelSelector.CollectionsIndirectSelected.Restraints.Collection.TryAdd(Newkey, res);
                }
                collections.SteelBarMeshLines.RemoveByKey(_obj.Key);
            }
        }
        /// <summary>
        /// Finds the visible line hit nearest along the ray. It returns false with t and Distance
        /// null when line display is off or nothing is hit. When NotGenerated is true, only lines
        /// whose ParentTypeElement is None are candidates.
        /// </summary>
        internal static bool CatchNearRayIntersected(Collections Collections, Camera _camera, ViewTypeEnum ViewType,
      Ray ray, bool NotGenerated, out SteelBarMeshLine t, out float? Distance)
        {
            float? DistanceCurrent;
            float? MinDistance;
            bool found = false;
            t = null;
            Distance = null;
            if (!ModelDrawer.SteelBarMeshLineSettings.IsVisible) return found;
            // The direction is normalized so that the hit distances of different lines are
            // measured on the same scale and can be compared.
            ray.Direction.Normalize();
            MinDistance = null;
            DistanceCurrent = null;
            int myKey = 0;
            bool checkIfNotGenerated = true;
            // A parallelism degree of 1 makes the body run one line at a time, so the captured
            // found, MinDistance and myKey are updated without overlapping writes.
            System.Threading.Tasks.Parallel.ForEach(Collections.SteelBarMeshLines.Collection.Values,
                new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 1 },
                (_obj, loopState) =>
                {
                    SteelBarMeshLine s = _obj;
                    // checkIfNotGenerated stays true for every line when NotGenerated is false.
                    if (NotGenerated)
                        checkIfNotGenerated = s.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.None;
                    if (IsVisible(Collections, _camera, ViewType, s) && checkIfNotGenerated &&
                        IsRayIntersect(Collections, s, ray,
                        ModelDrawer.SteelBarMeshLineSettings.IsExtruded,
                        ModelDrawer.SteelBarMeshLineSettings.IsShrink, out DistanceCurrent))
                    {
                        found = true;
                        // Keeps the smallest distance; for hits at 4.0 and then 2.5, MinDistance
                        // ends at 2.5 with that line's key.
                        if (!MinDistance.HasValue || (DistanceCurrent < MinDistance))
                        {
                            MinDistance = DistanceCurrent;
                            myKey = s.Key;
                        }
                    }
                });
            // myKey starts at 0, so the lookup is guarded by ContainsKey before t and Distance are
            // set.
            if (found)
                if (Collections.SteelBarMeshLines.Collection.ContainsKey(myKey))
                {
                    t = Collections.SteelBarMeshLines.Get(myKey).GetAs<SteelBarMeshLine>();
                    Distance = MinDistance;
                }
            return found;
        }
        /// <summary>
        /// Tests the ray against a cone between the line's first two node points and returns the
        /// hit distance. Any exception is logged and reported as no hit.
        /// </summary>
        internal static bool IsRayIntersect(Collections collections, SteelBarMeshLine t, Ray ray, bool IsExtruded, bool
          IsShrink, out float? Distance)
        {
            bool found = false;
            Distance = null;
            float? DistanceCurrent;
            DistanceCurrent = null;
            try
            {
                Vector3[] Points = new Vector3[2];
                for (int i = 0; i < 2; i++)
                {
                    Points[i] = collections.Nodes.Get(t.NodeKeys[i]).GetAs<Node>().Point;
                }
                // Shrinking moves each end toward the midpoint by the ShrinkDistance fraction;
                // with ends at x=0 and x=10 and a fraction of 0.1, the center is 5 and the ends
                // become 0.5 and 9.5.
                if (IsShrink)
                {
                    var Center = 0.5f * (Points[0] + Points[1]);
                    for (int i = 0; i < 2; i++)
                        Points[i] += ModelDrawer.SteelBarMeshLineSettings.ShrinkDistance * (Center - Points[i]);
                }

                // When a response is displayed, the points pass through DisplacementsCurrent so
                // that picking uses the same positions as drawing.
                if (ModelDrawer.ResponseType != ResponseTypeEnum.None) Points =
                      DisplacementsCurrent(collections, t, ModelDrawer.ScaleFactorResponse, Points);
                // The pick radius is at least three bold line thicknesses, so a thin bar stays
                // selectable; a bar whose D is larger than that uses D.
                float r = Math.Max(3 * ModelDrawer.ThicknessBold(), t.D);
                if (Cone.RayIntersect(ray, Points[0], Points[1],
                    r, r,
                    ref DistanceCurrent, 3, r))
                {
                    found = true;
                    Distance = DistanceCurrent;
                }
                Points = null;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error in SteelBarMeshLineOperations>IsRayIntersect");
            }
            return found;
        }
        /// <summary>
        /// Drawing radius, half of the bar's D.
        /// </summary>
        static float GetR(SteelBarMeshLine t) => t.D / 2f;
        internal static bool IsVisible(Collections Collections, Camera _camera, ViewTypeEnum ViewType, SteelBarMeshLine
          t)
        {
            return IsVisible(Collections, _camera.ViewDirection, ViewType, t);
        }
        /// <summary>
        /// A line is visible only when line display is on and the line itself is Visible. In the
        /// Plane direction and in any non-3D direction it is also hidden when both of its two end
        /// nodes lie outside the band between the bottom and top drawing planes; one node inside is
        /// enough to keep it.
        /// </summary>
        internal static bool IsVisible(Collections Collections, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, SteelBarMeshLine t)
        {
            bool retVal = ModelDrawer.SteelBarMeshLineSettings.IsVisible && t.Visible;
            if (retVal)
            {
                if (ViewDirection == UtilityLibrary.Tipi.ViewDirectionEnum.Plane)
                {
                    bool A = true;
                    int count = 0;
                    for (int h = 0; h < 2; h++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[t.NodeKeys[h]].Point))
                            A &= A;
                        else
                        {
                            A = A && false;
                            count++;
                        }

                    }
                    // count can reach 2 only when both nodes fall outside, which is what count > 1
                    // tests.
                    if ((!A) && (count > 1))
                        retVal = false;
                }
                else if (!UtilityLibrary.Tipi.ViewDirectionManager.Is3Dview(ViewDirection))
                {
                    bool A = true;
                    int count = 0;
                    for (int h = 0; h < 2; h++)
                    {
                        if (DrawingPlane.PointIsBetwenBottomAndTopDrawingPlane(Collections.Nodes.Collection[t.NodeKeys[h]]
                                .Point))
                            A &= A;
                        else
                        {
                            A = A && false;
                            count++;
                        }
                    }
                    if ((!A) && (count > 1))
                        retVal = false;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Draws the node-to-node axis and then every bar of the mesh line. While a response is
        /// shown, the undeformed alpha replaces the one passed in.
        /// </summary>
        internal static void Draw(ref GraphicsDevice _dev, ref Camera _camera, ref Collections Collections, SteelBarMeshLine s, Color BodyColor, float Alpha)
        {
            if (ModelDrawer.ResponseType != ResponseTypeEnum.None) Alpha = ModelDrawer.AlphaUndeformed;

            // Node keys are taken in pairs, each pair giving one axis cylinder; two keys give one
            // cylinder, and an odd last key is not drawn.
            int NumCyls = s.NodeKeys.Count / 2;
            float Thickness1 = ModelDrawer.ThicknessBold();
            for (int i = 0; i < NumCyls; i++)
                Cone.Draw(Collections.Nodes[s.NodeKeys[2 * i]].Point, Collections.Nodes[s.NodeKeys[2 * i + 1]].Point,
                    Thickness1, Thickness1, BodyColor, 6, Alpha);

            // Disegno le mesh lines
            float R = GetR(s);
            // Each of the N bars is drawn as a polyline of cones through its getBarPoints, with
            // the bar radius D/2.
            for (int i = 0; i < s.N; i++)
            {
                List<Vector3> barPoints = s.getBarPoints(i);
                for (int j = 0; j < barPoints.Count - 1; j++)
                    Cone.Draw(barPoints[j], barPoints[j + 1],
                     R, R, BodyColor, 6, Alpha);
            }


            // Node markers are drawn only when exactly one element is selected.
            if (ModelSelector.NumOfElementsSelected == 1)
                NodeOperations.Draw(s.NodeKeys.ToArray(), s.Selected);
        }
        /// <summary>
        /// Draws the line as a single cone of radius D/2 between its first two node points, after
        /// they pass through DisplacementsCurrent, at full opacity.
        /// </summary>
        internal static void DrawDisplacements(ref GraphicsDevice _dev, ref Camera _camera, ref Collections collections, SteelBarMeshLine t, Color BodyColor, float p, float ScaleFactorResponse)
        {
            Vector3[] Points = new Vector3[2];

            for (int i = 0; i < 2; i++)
            {
                Points[i] = collections.Nodes.Get(t.NodeKeys[i]).GetAs<Node>().Point;
            }
            Points = DisplacementsCurrent(collections, t, ScaleFactorResponse, Points);
            float Thickness = GetR(t);
            Cone.Draw(Points[0], Points[1], Thickness, Thickness, BodyColor,
                6, 1);
            Points = null;
        }
        /// <summary>
        /// Selects the spring references of bar j ordered by X, and resolves each one to the entry
        /// at SpringKey in its parent element's GetTrasv array. It fills F with stress or strain
        /// according to ModelDrawer.ResponseType and passes X, F and x to Interpola.
        /// </summary>
        private static double GetValueForColorMap(SteelBarMeshLine t, int j, int x)
        {
            var springs = t.SpringReferences.Where(r => r.SteelBarKey == j).OrderBy(r => r.X).Select(
                            r => Model.GetIstance().Collections.TryGetElement(r.ParentKey, r.ParentType).GetAs<Objects.ComputationalElement>()
                                .GetTrasv()[r.SpringKey]);
            double[] X = new double[springs.Count()];
            double[] F = new double[springs.Count()];
            int i = 0;
            foreach (var spring in springs)
            {
                switch (ModelDrawer.ResponseType)
                {
                    case ResponseTypeEnum.Stress:
                        F[i++] = spring.GetStress();
                        break;
                    case ResponseTypeEnum.Strain:
                        F[i++] = spring.GetStrain();
                        break;
                    default:
                        // Any other response type leaves F at zero for that spring.
                        continue;
                }
            }
            return Interpola(X, F, x, true);
        }
        /// <summary>
        /// Returns a new array of the same length as vectemp. Unless OnlyDispl is set, it holds the
        /// input points unchanged; with OnlyDispl it holds default zero vectors. ScaleFactor is not
        /// read.
        /// </summary>
        public static Vector3[] DisplacementsCurrent(Collections collections, SteelBarMeshLine t, float ScaleFactor,
          Vector3[] vectemp, bool OnlyDispl = false)
        {
            Vector3[] NewVectemp = new Vector3[vectemp.Length];
            if (!OnlyDispl)
                for (int i = 0; i < vectemp.Length; i++)
                    NewVectemp[i] = vectemp[i];
            return NewVectemp;
        }
        /// <summary>
        /// Returns true as soon as one line yields a snap point. Lines generated from a parent
        /// element take part only when IsComputational is true.
        /// </summary>
        internal static bool FindSnap(ref List<SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, Ray ray, float
          toll, bool PointIsInTopPlane, bool PointIsInBottomPlane, bool IsComputational)
        {
            if (!ModelDrawer.SteelBarMeshLineSettings.IsVisible) return false;
            foreach (SteelBarMeshLine subPan in collections.SteelBarMeshLines.Collection.Values)
            {
                if (IsComputational || subPan.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.None)
                    if (FindSnap(ref found, ViewDirection, ViewType, collections, subPan, ray, toll, PointIsInTopPlane,
                        PointIsInBottomPlane))
                        return true;
            }
            return false;
        }
        /// <summary>
        /// Hidden lines are skipped; otherwise the line's node points go to ModelSnapOperations,
        /// which appends any match to found.
        /// </summary>
        private static bool FindSnap(ref List<SnapPoint> found, UtilityLibrary.Tipi.ViewDirectionEnum ViewDirection, ViewTypeEnum ViewType, Collections collections, SteelBarMeshLine t, Ray
          ray, float toll, bool PointIsInTopPlane, bool PointIsInBottomPlane)
        {
            if (!IsVisible(collections, ViewDirection, ViewType, t)) return false;
            Vector3[] Ps = t.GetArrayNodePoint();
            bool retVal = ModelSnapOperations.FindSnap(ref found, Ps, ray, toll, PointIsInTopPlane, PointIsInBottomPlane);
            Ps = null;
            return retVal;
        }
        /// <summary>
        /// The axis length is 20% of the distance between the first two nodes; a 10-unit line gives
        /// 2. The size vector follows ReferenceSystemE3, derived from A through sq, and is scaled
        /// by 0.6 when extruded and by 0.1 otherwise.
        /// </summary>
        public static void DrawReferenceSystem(ref Collections Collections, SteelBarMeshLine q)
        {
            float L = 0;
            Vector3 P0 = Collections.Nodes.Collection[q.NodeKeys[0]].Point;
            L = (Collections.Nodes.Collection[q.NodeKeys[1]].Point - P0).Length() * 0.2f;
            Vector3 Dim = q.ReferenceSystemE3 * sq(q.A / (float)Math.PI);
            if (ModelDrawer.SteelBarMeshLineSettings.IsExtruded)
                Dim *= 0.6f;
            else
                Dim *= 0.1f;
            ModelDrawer.DrawReferenceSystem(q.ReferenceSystem, Dim, L);
        }
        /// <summary>
        /// Seven input columns; the unit list below must stay index-aligned with this list.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersSteelBarMeshLineInput() =>
             new List<ExcelHeader>
             {
                 new ExcelHeader ("Id",  ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Node1", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Node2", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Area", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Length", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Material", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Compress", ExcelHeaderTypeEnum.Float),
             };
        /// <summary>
        /// Units for the input columns in the same order: Area is in cm², Length in cm, and the
        /// rest are unitless.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionSteelBarMeshLineInput() =>
             new List<object>
             {
                 Unitless,
                 Unitless,
                 Unitless,
                 $"cm{UnitSet.GetApex(2)}",
                 $"cm",
                 Unitless,
                 Unitless,
             };
        /// <summary>
        /// Ten response columns, index-aligned with the unit list that follows.
        /// </summary>
        public static List<ExcelHeader> GetExcelHeadersResponse() =>
                        new List<ExcelHeader>
                        {
                 new ExcelHeader ("Analysis", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("SteelBarMeshLine", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("U", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("F", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Fyt", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Fyc", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Upt", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Upc", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Urt", ExcelHeaderTypeEnum.Float),
                 new ExcelHeader ("Urc", ExcelHeaderTypeEnum.Float),
                        };
        /// <summary>
        /// Displacement-type columns (U and the Up and Ur pairs) are in cm and force columns (F,
        /// Fyt, Fyc) in kN.
        /// </summary>
        public static List<object> GetExcelHeadersDimensionResponse() =>
            new List<object>
            {
                 Unitless,
                 Unitless,
                 $"cm",
                 $"kN",
                 $"kN",
                 $"kN",
                 $"cm",
                 $"cm",
                 $"cm",
                 $"cm",
            };
        /// <summary>
        /// Copies each directly selected line, shifted by dx. Each clone is unselected, unnamed and
        /// detached from any parent so it stands alone, and each of its nodes is translated through
        /// NodeOperations.TranslateNode.
        /// </summary>
        internal static bool DoCopy(Collections collections, Vector3 dx)
        {
            bool Added = false;
            foreach (SteelBarMeshLine x in ModelSelector.CollectionsDirectSelected.SteelBarMeshLines.Collection.Values)
            {
                SteelBarMeshLine Clone = x.Clone<SteelBarMeshLine>();
                Clone.Selected = false;
                Clone.Name = null;
                Clone.ReferenceSystem.Origin += dx;
                Clone.ParentKey = -1;
                Clone.ParentTypeElement = UtilityLibrary.Tipi.ElementTypeEnum.None;
                int j = -1;
                foreach (int id in x.NodeKeys)
                {
                    j++;
                    Node n = collections.Nodes.Get(id).GetAs<Node>();
                    n = NodeOperations.TranslateNode(ref collections, n, dx);
                    Clone.NodeKeys.Add(n.Key);
                }
                // AddInCollection returns true when the clone coincides with an existing line, so
                // the loop stops at the first coincident copy and DoCopy reports true. It returns
                // false when every clone was inserted.
                Added = AddInCollection(ref collections, Clone, true);
                if (Added) break;
            }
            return Added;
        }
    }
}
