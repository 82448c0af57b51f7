/*
 * Acts as the static hub for editing, picking and drawing a structural model. Init and UnlockModel
 * set up or tear down model state, and the geometry managers mark elements as modified.
 * Recomputation is requested only by raising UpdateComputationalModelEvent, so the work happens in
 * whichever handlers are subscribed. Mouse picking collects every ray hit into a SortedList keyed
 * by distance and takes the first entry, while rectangle selection projects element vertices with
 * the camera and tests them against a four-corner screen window. The load drawers extrude quads,
 * vertices and load points into translucent XNA patches. Most methods read shared static state
 * (ModelDrawer settings and response scale, ModelSelector selections, the Model singleton) and
 * toggle Element.SuspendEvents around batch edits, which must be set back to false afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using EventLoggerAndDebug;
using UtilityLibrary.Matematics;
using Microsoft.Xna.Framework.Graphics;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using Objects;
using System.Windows;
using XNALibrary;
using Objects.ComputationalElements;
using Objects.Analyses;
using Objects.Object;
using ElementTypeEnum = UtilityLibrary.Tipi.ElementTypeEnum;
using ViewDirectionEnum = UtilityLibrary.Tipi.ViewDirectionEnum;
using PurposeTypeEnum = UtilityLibrary.Tipi.PurposeTypeEnum;
using TypeModelTorsionEnum = UtilityLibrary.Tipi.TypeModelTorsionEnum;

namespace ModelManagement
{
    /// <summary>
    /// Holds no instance state; the only data it owns is the static UpdateComputationalModelEvent,
    /// and everything else it touches lives in the model passed in, in the Model singleton, or in
    /// the static settings of ModelDrawer, ModelSelector and Element.
    /// </summary>
    public static class ModelOperations
    {
        /// <summary>
        /// Sets the file and session paths first, because both optional steps below work inside the
        /// session directory. The wizard step can be skipped, for example when an existing model is
        /// opened, and the grid step can be skipped when grid coordinates should not be rebuilt;
        /// the two flags are independent.
        /// </summary>
        public static void Init(ModelLibrary.Model model, string PathSessionDir, string UserFilePathAndName, bool ExecuteOpenWizardModel, bool ExecuteInitGridCoordinate)
        {
            model.UserFilePathAndName = UserFilePathAndName;
            model.PathSessionDir = PathSessionDir;
            // The session directory is also written to the static DefaultValues, so code that has
            // no model reference reads the same path; UnlockModel(ref collections) later reads
            // UtilityLibrary.DefaultValues.PathSessionDir when it removes interface groups.
            DefaultValues.PathSessionDir = PathSessionDir;
            if (ExecuteOpenWizardModel)
            {
                var dbModelManager = new DBModelManager.dbModelManager();
                // OpenWizardModel fills model.Collections from files in the session directory, so
                // PathSessionDir must already be valid when ExecuteOpenWizardModel is true.
                dbModelManager.OpenWizardModel(PathSessionDir, model.Collections);
                // A new model takes the program's layers, one per LayerSetting name in its [Group]
                // colour, before the line references below look for theirs.
                foreach (var f in typeof(UtilityLibrary.Tipi.LayerSetting).GetFields())
                    model.Collections.Layers.Insert(new Layer((string)f.GetValue(null), ((UtilityLibrary.Tipi.GroupAttribute)f.GetCustomAttributes(typeof(UtilityLibrary.Tipi.GroupAttribute), false)[0]).Color));
            }
            if (ExecuteInitGridCoordinate)
            {
                // The grid is built first and the line references are derived from the resulting
                // GridCoordinates; calling the line reference step before ModelGridOperations.Init
                // would find no grid coordinates to convert.
                ModelGridOperations.Init(model.Collections);
                // Passes the Layers collection so each added line reference can be placed on an
                // existing layer; TryAdd implies references that cannot be added are skipped
                // rather than raising an error.
                CommonObjectManagement.LineReferenceOperations.TryAddLineReferenceFromGridCoordinate(
                    model.Collections.Layers, model.Collections.LineReferences, model.Collections.GridCoordinates);
            }
        }

        /// <summary>
        /// Turns a locked (analysed) model back into an editable one. The writer thread is stopped,
        /// the model flags are reset, the computational collections are cleaned through the
        /// overload taking the collections, stored result files are removed, and the seismic
        /// vulnerability data is cleared, in that order.
        /// </summary>
        public static void UnlockModel(ModelLibrary.Model model)
        {
            // The text writer thread is stopped before any collection is cleared, so no writer is
            // still running while interfaces, nodes and analysis states are removed below.
            UtilityLibrary.IO.TextWriterManager.StopThreadWriter();
            model.GenerateInterfaceParallelVersion = true;
            model.IsLocked = false;
            // GDL goes back to 0 together with the lock flag; it is not touched anywhere else in
            // this class.
            model.GDL = 0;
            // The collection-level overload also sets the singleton's IsLocked to false, so both
            // the passed model and Model.GetIstance() end up unlocked.
            UnlockModel(ref model.Collections);
            // Result files are deleted from the user directory only when the active solver is not
            // MVCsolver and the model has a file path; an unsaved model (empty
            // UserFilePathAndName) skips the delete entirely.
            if (UtilityLibrary.Software.Solver != UtilityLibrary.Tipi.SolverEnum.MVCsolver && model.UserFilePathAndName != "")
            {
                UtilityLibrary.IO.MVCManager.DeleteResultAnalysisInUserDirectory(model.UserFilePathAndName);
            }
            // Seismic vulnerability results are cleared last, after the collection cleanup and the
            // file delete.
            model.Collections.SeismicVulnerability.Clear();
        }

        /// <summary>
        /// With all set to true every element is flagged as geometry-modified before the update
        /// event is raised, which forces the handlers to rebuild everything. With false only the
        /// event is raised, and the update relies on whatever IsGeometryModified flags are already
        /// set.
        /// </summary>
        public static void UpdateComputationalModel(ModelLibrary.Model model, bool all = true)
        {
            if (all)
            {
                model.Collections.SetIsGeometryModified(true);
            }
            // Routes to the parameterless overload, which does nothing when no handler is
            // subscribed to UpdateComputationalModelEvent.
            UpdateComputationalModel();
        }

        /// <summary>
        /// Processes a selection with element events suspended. Each Element gets
        /// IsGeometryModifiedManager with SuspendUpdateModel set to true, so none of them triggers
        /// a recomputation. Then only the last Element found gets the non-suspended call that may
        /// raise the update once. Items that are not Elements are ignored. Example: a selection
        /// [Frame A, "text", Node B] runs A and B suspended, then B again unsuspended because it is
        /// a Node.
        /// </summary>
        public static void UpdateComputationalModel(ModelLibrary.Model model, object[] _selectedObjects)
        {
            Objects.Element.SuspendEvents = true;
            Objects.Element foundLastElement = null;
            foreach (var item in _selectedObjects)
            {
                // The pattern match both filters and casts; foundLastElement ends as the last
                // Element in array order, not the last one the user clicked.
                if (item is Objects.Element e)
                {
                    foundLastElement = e;
                    IsGeometryModifiedManager(model.Collections, e, true);
                }
            }
            // A Node as the last element always gets the unsuspended pass, because that branch
            // rebuilds the frames connected to every selected node. The Node branch of
            // IsGeometryModifiedManager sets Element.SuspendEvents back to false itself, so events
            // are no longer suspended after this call.
            if (foundLastElement != null && foundLastElement is Objects.Node element2)
            { IsGeometryModifiedManager(model.Collections, element2, false); }
            // Any last element still flagged IsGeometryModified gets an unsuspended pass. A Node
            // that is still flagged after the call above is processed a second time here.
            if (foundLastElement != null && foundLastElement.IsGeometryModified) { IsGeometryModifiedManager(model.Collections, foundLastElement, false); }
            // Restores event delivery. IsGeometryModifiedManager catches its own exceptions, so
            // this line is reached even when a manager call fails.
            Objects.Element.SuspendEvents = false;
        }

        // Computa le coordinate estreme di un oggetto poiché sulla base 
        // di tale grandezza si andrà a modificare lo zoom e il campo di visualizzazione della finestra modello
        public static void GetExtremeCoordsModel(out Vector2 Min,
                                                    out Vector2 Max,
                                                    XNALibrary.UIDeviceControl.Camera _camera,
                                                    ModelLibrary.Model model)
        {
            // The result is a screen-space bounding box: every node point and, when shown, every
            // line reference endpoint is projected with Camera.Project2 and folded into Min and
            // Max with Vector2.Min and Vector2.Max. When the camera is null, or there are no nodes
            // and no visible line references, both outputs stay Vector2.Zero.
            bool found = false;
            Min = Max = Vector2.Zero;
            // quake is an extra offset added to every node. It is zero except for the
            // GeomorphicAmplification response, where each axis is shifted by Patch.MapMaxValue
            // times ScaleFactorResponse so the box also covers the drawn response. Example:
            // MapMaxValue 2 and scale 10 give an offset of (20,20,20).
            Vector3 quake = new Vector3(0f, 0f, 0f);
            if (ModelDrawer.ResponseType == UtilityLibrary.Tipi.ResponseTypeEnum.GeomorphicAmplification)
            { quake = new Vector3(XNALibrary.Geometry.Patch.MapMaxValue, XNALibrary.Geometry.Patch.MapMaxValue, XNALibrary.Geometry.Patch.MapMaxValue) * ModelDrawer.ScaleFactorResponse; }
            if (_camera != null)
            {
                // found records that Min and Max have already been seeded from the nodes, so the
                // line reference pass extends the box instead of reseeding it.
                if (model.Collections.Nodes.Count > 0)
                {
                    found = true;
                    // The seed is the first node's projected point without the quake offset, so
                    // that point also stays inside the box; the loop then adds every node with the
                    // offset.
                    Vector2 v2 = _camera.Project2(model.Collections.Nodes.Collection.First().Value.GetAs<Objects.Node>().Point);
                    Min = v2;
                    Max = v2;
                    foreach (Objects.Node node in model.Collections.Nodes.Collection.Values)
                    {
                        // Node points are offset by quake before projection, while line reference
                        // endpoints below are projected as they are.
                        v2 = _camera.Project2(node.Point + quake);

                        Max = Vector2.Max(Max, v2);
                        Min = Vector2.Min(Min, v2);
                    }
                }
                // Line references count only when there are some and their display setting is
                // visible, so hidden reference lines do not widen the zoom extent.
                if (model.Collections.LineReferences.Count > 0 && ModelDrawer.LineReferenceSettings.IsVisible)
                {
                    // With no nodes, the first line reference's Point1 seeds the box; otherwise
                    // the node box is simply extended.
                    if (!found)
                    {
                        Objects.LineReference lr = model.Collections.LineReferences.Collection.First().Value;
                        Vector2 v2 = _camera.Project2(lr.Point1);
                        Min = v2;
                        Max = v2;
                    }
                    // Both endpoints of every reference are folded in, so a line that only crosses
                    // the node area still stretches the box to its ends.
                    foreach (Objects.LineReference lr in model.Collections.LineReferences.Collection.Values)
                    {
                        //Grid coordinate punto 1
                        Vector2 v2 = _camera.Project2(lr.Point1);
                        Max = Vector2.Max(Max, v2);
                        Min = Vector2.Min(Min, v2);
                        //Grid coordinate punto 2
                        v2 = _camera.Project2(lr.Point2);
                        Max = Vector2.Max(Max, v2);
                        Min = Vector2.Min(Min, v2);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a list whose keys are positions 0..n-1 in the Keys array, not element keys; each
        /// value is Collection.Get(Keys[s]). Example: Keys [12, 7] gives {0: element 12, 1: element
        /// 7}. Duplicate element keys are allowed because positions are always unique. What Get
        /// returns for a missing key is decided by the collection.
        /// </summary>
        public static SortedList<int, Objects.Element> GetList<T>(Objects.ElementCollection<T> Collection, int[] Keys) where T : Objects.Element
        {
            SortedList<int, Objects.Element> list = new SortedList<int, Objects.Element>();
            for (int s = 0; s < Keys.Count(); s++)
            {
                list.Add(s, Collection.Get(Keys[s]));
            }
            return list;
        }

        /// <summary>
        /// Chooses the search strategy from the text alone. Any name containing "i" goes to
        /// FindElementSelectableByName2, which returns null for every type except Interface. Any
        /// other name is matched exactly against element names. Example: "12" searches every
        /// collection by name, while "i12" can only ever find interfaces.
        /// </summary>
        public static IEnumerable<object> FindElementSelectableByName(ModelLibrary.Collections collections, IEnumerable<Objects.Element> myColl,
           UtilityLibrary.Tipi.ElementTypeEnum TypeElem, string name)
        {
            if (name.Contains("i") || name.Contains("interface"))
            {//INTERFACCE
                return FindElementSelectableByName2(collections, myColl, TypeElem, name);
            }
            else
            {
                // The result is a lazy PLINQ query, evaluated when the caller enumerates it
                // (AddRange in the aggregating overload).
                return FindElementSelectableByElementKey(myColl, name);
            }
        }

        /// <summary>
        /// Matches with string.Equals, so the test is exact and case-sensitive; an element whose
        /// Name is null simply does not match. Because of AsParallel the order of the results is
        /// not guaranteed to follow the collection order.
        /// </summary>
        public static IEnumerable<object> FindElementSelectableByElementKey(IEnumerable<Objects.Element> myColl, string name)
        {
            return myColl.AsParallel().Where(x => name.Equals(x.Name)).Select(x => x);
        }

        internal static IEnumerable<object> FindElementSelectableByName2(ModelLibrary.Collections collections, IEnumerable<Objects.Element> myColl,
            UtilityLibrary.Tipi.ElementTypeEnum TypeElem, string name)
        {
            string[] nameSplitted;
            // Only the Interface type is searched here; any other TypeElem returns null, and the
            // aggregating overload skips null results.
            if (TypeElem == UtilityLibrary.Tipi.ElementTypeEnum.Interface)
            {
                // Splits on underscores. Only a name with exactly three parts (for example "a_b_c"
                // giving ["a","b","c"]) goes to Interface.CheckFindElementSelectableByName; any
                // other count falls back to an exact name match.
                nameSplitted = name.Split('_');
                if (nameSplitted.Length == 3)
                {
                    // Cast<Objects.Interface> requires every item of myColl to be an Interface,
                    // which holds when the caller passes collections.Interfaces.elements as the
                    // aggregating overload does.
                    return myColl.AsParallel().Cast<Objects.Interface>().Where(x => x.CheckFindElementSelectableByName(collections, nameSplitted)).Select(x => x);
                }
                else { return FindElementSelectableByElementKey(myColl, name); }
            }
            else { return null; }
        }

        /// <summary>
        /// Runs the same name search over each collection in a fixed order and concatenates the
        /// hits, so the result can hold several elements of different types that share a name. A
        /// type that returns null for this name (every non-Interface type when the name contains
        /// "i") adds nothing.
        /// </summary>
        public static List<object> FindElementSelectableByName(ref ModelLibrary.Collections collections, string name)
        {
            List<object> result = new List<object>();
            // Each call passes the collection's elements together with its type, because
            // FindElementSelectableByName2 decides by that type whether the interface-specific
            // split applies.
            IEnumerable<object> work = FindElementSelectableByName(collections, collections.Nodes.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Node, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.NodeC.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.NodeC, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.GeometryFrames.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.GeometryFrame, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.GeometrySlabs.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.GeometrySlab, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.GeometryPanels.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.GeometryPanel, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.BarrelVaults.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.BarrelVault, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.CrossVaults.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.CrossVault, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.SpecchioVaults.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.SpecchioVault, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.CloisterVaults.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.CloisterVault, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.DomicalVaults.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.DomicalVault, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Drums.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Drum, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Domes.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Dome, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Quads.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Quad, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Fibers.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Fiber, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.GeometryFibers.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.GeometryFiber, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Vertices.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Vertex, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Solids.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Solid, name);
            if (work != null) { result.AddRange(work); }

            // Interfaces are the only collection where a name containing "i" is matched by the
            // three-part split or by exact name; every other call with such a name returns null.
            work = FindElementSelectableByName(collections, collections.Interfaces.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Interface, name);
            if (work != null) { result.AddRange(work); }

            // InterfacesMF is passed with its own type InterfaceMF, so a name containing "i"
            // returns null here and only plain names can match mixed-formulation interfaces.
            work = FindElementSelectableByName(collections, collections.InterfacesMF.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.InterfaceMF, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Frames.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Frame, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Slabs.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Slab, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Truss.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Truss, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.GeometryLineRestraints.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.GeometryLineRestraint, name);
            if (work != null) { result.AddRange(work); }
            work = FindElementSelectableByName(collections, collections.GeometryPointRestraints.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.GeometryPointRestraint, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Restraints.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Restraint, name);
            if (work != null) { result.AddRange(work); }

            work = FindElementSelectableByName(collections, collections.Links.elements,
                UtilityLibrary.Tipi.ElementTypeEnum.Link, name);
            if (work != null) { result.AddRange(work); }

            // The list is empty when nothing matched; it is never null.
            return result;
        }

        /// <summary>
        /// Picks the nearest face along the camera ray among quads and vertices. It returns the
        /// element and, through idFace, the face index that CatchFaceSelected reported for it.
        /// Distance is the hit distance plus a margin. On no hit, or on any exception, the method
        /// returns null with Distance null and idFace -1.
        /// </summary>
        public static object FindFaceOfElementSelectable(ref ModelLibrary.Collections collections, ref XNALibrary.UIDeviceControl.Camera camera, UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse, UtilityLibrary.Tipi.ViewTypeEnum ViewType, out float? Distance, out int idFace)
        {
            Distance = null;
            idFace = -1;
            object elemSel = null;
            try
            {
                // CameraRay is read once, so both face tests below use the same ray even if the
                // camera moves during the call.
                Microsoft.Xna.Framework.Ray ray = camera.CameraRay;
                float? _distance;
                // Two SortedLists are kept: one maps distance to the element and the other maps
                // distance to the face index. Both receive the same distances in the same order
                // through ElementsSelectableTryAdd, so any +1 collision shifts happen identically
                // in both, and their first entries always belong to the same hit.
                SortedList<float, object> _elementsSelectable = new SortedList<float, object>();

                SortedList<float, object> _idfaceSelectable = new SortedList<float, object>();
                Objects.Quad q = null;

                // Quad.CatchFaceSelected is static and takes no collections, so it searches the
                // quads it can reach by itself; its out idface is reused by the vertex test below.
                if (Objects.Quad.CatchFaceSelected(camera.ViewDirection, ViewType, ray, false, out q, out _distance, out int idface))
                {
                    if (_distance.HasValue)
                    {
                        // Only hits with a distance are kept; a true result with a null distance
                        // is ignored.
                        ElementsSelectableTryAdd(ref _elementsSelectable, _distance.Value, q);
                        ElementsSelectableTryAdd(ref _idfaceSelectable, _distance.Value, idface);
                    }
                }
                Objects.Vertex vv = null;
                // _distance and idface are overwritten here, which is safe because the quad hit
                // was already stored in both lists.
                if (VertexOperations.CatchFaceSelected(collections, camera.ViewDirection, ViewType, ray, false, out vv, out _distance, out idface))
                {
                    if (_distance.HasValue)
                    {
                        ElementsSelectableTryAdd(ref _elementsSelectable, _distance.Value, vv);
                        ElementsSelectableTryAdd(ref _idfaceSelectable, _distance.Value, idface);
                    }
                }

                // SortedList keeps keys in ascending order, so the first entry is the nearest hit
                // in either list.
                if (_elementsSelectable.Count() > 0)
                {
                    elemSel = _elementsSelectable.First().Value;
                    idFace = (int)_idfaceSelectable.First().Value;
                    Distance = _elementsSelectable.First().Key;
                    // The returned distance is pushed 50 times the fine line thickness past the
                    // hit. Example: ThicknessFine 0.02 gives eps 1, so a hit at 10 is reported as
                    // 11.
                    float eps = 50 * ModelDrawer.ThicknessFine();
                    Distance += eps;
                }
            }
            catch (Exception exc) { };
            // Any exception in the block above is caught and discarded, so callers only see the
            // null result, not the cause.
            return elemSel;
        }

        /// <summary>
        /// cerca l'elemento vicino più prossimo
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="camera"></param>
        /// <param name="ModeOfUse"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        public static object FindElementSelectable(ref ModelLibrary.Collections collections, ref XNALibrary.UIDeviceControl.Camera camera,
            UtilityLibrary.Tipi.ModeOfUseEnum ModeOfUse, UtilityLibrary.Tipi.ViewTypeEnum ViewType, out float? Distance)
        {
            Distance = null;
            // Assisted insertion picks nothing: the method returns null with Distance null before
            // reading the ray.
            if (ModeOfUse == UtilityLibrary.Tipi.ModeOfUseEnum.SelectingForAssistedInsertion)
            {
                return null;
            }
            // Every candidate hit goes into _elementsSelectable keyed by its distance, and the
            // smallest key wins at the end. Which element types are tested depends on ViewType:
            // the geometric view tests geometry objects, and any other view tests computational
            // ones.
            object elemSel = null;
            try
            {
                Microsoft.Xna.Framework.Ray ray = camera.CameraRay;

                float? hitDistance;

                SortedList<float, object> _elementsSelectable = new SortedList<float, object>();
                // The geometric view tests nodes, openings, geometry fibers, domes, drums, every
                // vault type, bridges, geometry frames, slabs and panels, restraints, arches,
                // trusses, frames, slabs, fibers, quads, vertices, solids and visible line
                // references.
                if (ViewType == UtilityLibrary.Tipi.ViewTypeEnum.Geometric)
                {
                    Opening temp_op;
                    GeometryFiber temp_gf;
                    Dome temp_do;
                    Drum temp_dr;
                    BarrelVault temp_bv;
                    CrossVault temp_cv;
                    SpecchioVault temp_sp;
                    DomicalVault temp_dom;
                    CloisterVault temp_cl;
                    Bridge temp_bridge;
                    GeometryFrame temp_gframe;
                    GeometrySlab temp_gslab;
                    SurfaceRestraint temp_srestr;
                    GeometryLineRestraint temp_restr;
                    GeometryPointRestraint temp_pr;
                    Arch temp_ar;
                    GeometryPanel temp_gp;
                    Truss temp_tr;
                    Frame temp_frame;
                    Slab temp_slab;
                    Fiber temp_fb;
                    Quad temp_q;
                    Vertex temp_v;
                    Solid temp_solid;
                    Node temp_node;
                    // Nodes are tested only when the drawing is not extruded. The hit tolerance is
                    // ModelDesigner.R times the fine thickness, and the test needs the node to lie
                    // close to the ray, not just be crossed by it.
                    if (!ModelDrawer.IsExtruded && NodeOperations.CatchNodeNearARayAndAlmostNearAPoint(collections, camera, ViewType, ray, ModelDesigner.R * ModelDrawer.ThicknessFine(), out temp_node, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_node);
                        }
                    }
                    //cerco un'apertura
                    temp_op = null;
                    // Each Catch* call sets hitDistance; a hit is stored only when that distance
                    // has a value. The temp variable is reset to null first, so a stale result
                    // from an earlier type cannot be stored.
                    if (OpeningOperations.CatchNearRayIntersected(collections, camera, ray, out temp_op, out hitDistance))

                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_op);
                        }
                    }
                    temp_gf = null;
                    // Geometry fibers, geometry slabs, slabs, fibers and quads take the view
                    // direction and ViewType instead of the camera; the bool passed is true in
                    // this branch and false in the computational branch.
                    if (GeometryFiberOperations.CatchNearRayIntersected(collections, camera.ViewDirection, ViewType, ray, false, out temp_gf, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_gf);
                        }
                    }
                    temp_do = null;
                    if (DomeOperations.CatchNearRayIntersected(collections, camera, ray, out temp_do, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_do);
                        }
                    }
                    temp_dr = null;
                    if (DrumOperations.CatchNearRayIntersected(collections, camera, ray, out temp_dr, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_dr);
                        }
                    }

                    temp_bv = null;
                    if (BarrelVaultOperations.CatchNearRayIntersected(collections, camera, ray, out temp_bv, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_bv);
                        }
                    }
                    temp_cv = null;
                    //cerco volta a crociera
                    if (CrossVaultOperations.CatchNearRayIntersected(collections, camera, ray, out temp_cv, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_cv);
                        }
                    }

                    temp_sp = null;
                    //cerco volta a vela
                    if (SpecchioVaultOperations.CatchNearRayIntersected(collections, camera, ray, out temp_sp, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_sp);
                        }
                    }

                    temp_dom = null;
                    //cerco volta a doppia vela
                    if (DomicalVaultOperations.CatchNearRayIntersected(collections, camera, ray, out temp_dom, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_dom);
                        }
                    }

                    temp_cl = null;
                    //cerco volta a vela lunettata
                    if (CloisterVaultOperations.CatchNearRayIntersected(collections, camera, ray, out temp_cl, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_cl);
                        }
                    }

                    temp_bridge = null;
                    if (BridgeOperations.CatchNearRayIntersected(collections, camera, ray, out temp_bridge, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        { ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_bridge); }
                    }
                    temp_gframe = null;
                    if (GeometryFrameOperations.CatchNearRayIntersected(collections, camera, ray, out temp_gframe, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_gframe);
                        }
                    }
                    temp_gslab = null;
                    if (GeometrySlabOperations.CatchNearRayIntersected(collections, camera.ViewDirection, ViewType, ray, false, out temp_gslab, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_gslab);
                        }
                    }
                    temp_srestr = null;
                    if (SurfaceRestraintOperations.CatchNearRayIntersected(collections, camera, ray, out temp_srestr, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_srestr);
                        }
                    }
                    temp_restr = null;
                    //cerco vincolo di linea
                    if (GeometryLineRestraintOperations.CatchNearRayIntersected(collections, camera, ray, out temp_restr, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_restr);
                        }
                    }

                    temp_pr = null;
                    if (GeometryPointRestraintOperations.CatchNearRayIntersected(collections, camera, ray, out temp_pr, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_pr);
                        }
                    }
                    temp_ar = null;
                    if (ArchOperations.CatchNearRayIntersected(collections, camera, ray, out temp_ar, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_ar);
                        }
                    }
                    temp_gp = null;
                    if (GeometryPanelOperations.CatchNearRayIntersected(collections, camera, ray, out temp_gp, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_gp);
                        }
                    }
                    temp_tr = null;
                    {
                        // Trusses are only added when their ParentTypeElement is None. The same
                        // filter applies to frames, fibers, quads and vertices below, while slabs
                        // and solids are added without it.
                        if (TrussOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, true, out temp_tr, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                if (temp_tr.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.None)
                                {
                                    ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_tr);
                                }
                            }
                        }
                    }
                    temp_frame = null;
                    {
                        if (FrameOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, true, out temp_frame, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                if (temp_frame.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.None)
                                {
                                    ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_frame);
                                }
                            }
                        }
                    }
                    temp_slab = null;
                    {
                        // Slab.CatchNearRayIntersected is a static member of Slab, not of an
                        // Operations class, and takes the collections with the view direction.
                        if (Slab.CatchNearRayIntersected(collections, camera.ViewDirection, ViewType, ray, true, out temp_slab, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_slab);
                            }
                        }
                    }
                    temp_fb = null;
                    if (Fiber.CatchNearRayIntersected(camera.ViewDirection, ViewType, ray, true, out temp_fb, out hitDistance))
                    {
                        // A fiber hit counts only when it has a distance and its ParentTypeElement
                        // is None.
                        if (hitDistance.HasValue && temp_fb.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.None)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_fb);
                        }
                    }
                    temp_q = null;
                    {
                        if (Objects.Quad.CatchNearRayIntersected(camera.ViewDirection, ViewType, ray, true, out temp_q, out hitDistance))
                        {
                            if (hitDistance.HasValue && temp_q.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.None)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_q);
                            }
                        }
                    }
                    temp_v = null;
                    {
                        if (VertexOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, out temp_v, out hitDistance))
                        {
                            if (hitDistance.HasValue && temp_v.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.None)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_v);
                            }
                        }
                    }
                    temp_solid = null;
                    {
                        if (SolidOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, out temp_solid, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_solid);
                            }
                        }
                    }
                    //cerco il riferimento di linea
                    if (ModelDrawer.LineReferenceSettings.IsVisible)
                    {
                        // Line references are searched with the same R times ThicknessFine
                        // tolerance as nodes, and only when they are visible.
                        Objects.LineReference temp_lr = null;
                        if (CommonObjectManagement.LineReferenceOperations.CatchNearRayIntersected(collections.LineReferences,
                            ModelDesigner.R * ModelDrawer.ThicknessFine(), camera, ray, out temp_lr, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_lr);
                            }
                        }
                    }
                }
                else
                {
                    // The non-geometric view always tests nodes, interfaces and mixed-formulation
                    // interfaces; the other computational types are tested only when the current
                    // response is not an interface response.
                    Element temp_Inter;
                    InterfaceMF temp_InterMF;
                    Node temp_node;
                    // Same node test and tolerance as in the geometric branch, including the skip
                    // when the drawing is extruded.
                    if (!ModelDrawer.IsExtruded && NodeOperations.CatchNodeNearARayAndAlmostNearAPoint(collections, camera, ViewType, ray, ModelDesigner.R * ModelDrawer.ThicknessFine(), out temp_node, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_node);
                        }
                    }
                    temp_Inter = null;
                    // Interfaces use the generic nearest-hit helper of this class over
                    // collections.Interfaces.elements, which also checks visibility.
                    if (CatchNearRayIntersected(collections, collections.Interfaces.elements, camera, ray, out temp_Inter, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_Inter);
                        }
                    }
                    temp_InterMF = null;
                    if (InterfaceMFOperations.CatchNearRayIntersected(collections, camera, ray, out temp_InterMF, out hitDistance))
                    {
                        if (hitDistance.HasValue)
                        {
                            ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_InterMF);
                        }
                    }
                    // The test is on the response type's enum name: any ResponseTypeEnum whose
                    // name contains "Interface" limits picking to nodes and the two interface
                    // kinds.
                    if (!ModelDrawer.ResponseType.ToString().Contains("Interface"))
                    {
                        Fiber temp_fb = null;
                        // In this branch fibers, quads, vertices, solids, restraints, trusses,
                        // frames and slabs are added without the ParentTypeElement filter, and the
                        // Catch calls get false instead of true.
                        if (Fiber.CatchNearRayIntersected(camera.ViewDirection, ViewType, ray, false, out temp_fb, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_fb);
                            }
                        }

                        var temp_q = default(Quad);
                        if (Objects.Quad.CatchNearRayIntersected(camera.ViewDirection, ViewType, ray, false, out temp_q, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_q);
                            }
                        }


                        Vertex temp_v = null;
                        if (VertexOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, out temp_v, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_v);
                            }
                        }

                        Solid temp_solid = null;
                        if (SolidOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, out temp_solid, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_solid);
                            }
                        }

                        Restraint temp_restr = null;
                        // Restraint.CatchNearRayIntersected is static and takes no collections or
                        // camera, only the view type and the ray.
                        if (Restraint.CatchNearRayIntersected(ViewType, ray, false, out temp_restr, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_restr);
                            }
                        }
                        Truss temp_tr = null;
                        if (TrussOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, false, out temp_tr, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_tr);
                            }
                        }
                        Frame temp_frame = null;
                        if (FrameOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, false, out temp_frame, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_frame);
                            }
                        }

                        Slab temp_slab = null;
                        if (Slab.CatchNearRayIntersected(collections, camera.ViewDirection, ViewType, ray, false, out temp_slab, out hitDistance))
                        {
                            if (hitDistance.HasValue)
                            {
                                ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_slab);
                            }
                        }

                        //cerco il riferimento di linea
                        if (ModelDrawer.LineReferenceSettings.IsVisible)
                        {
                            Objects.LineReference temp_lr = null;
                            if (CommonObjectManagement.LineReferenceOperations.CatchNearRayIntersected(collections.LineReferences,
                                ModelDesigner.R * ModelDrawer.ThicknessFine(), camera, ray, out temp_lr, out hitDistance))
                            {
                                if (hitDistance.HasValue)
                                {
                                    ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_lr);
                                }
                            }
                        }
                        // Links are picked only while their display setting is visible, the same
                        // rule as for line references.
                        if (ModelDrawer.LinkSettings.IsVisible)
                        {
                            Objects.ComputationalElements.Link temp_link = null;
                            if (LinkOperations.CatchNearRayIntersected(collections, camera, ViewType, ray, false, out temp_link, out hitDistance))
                            {
                                if (hitDistance.HasValue)
                                {
                                    ElementsSelectableTryAdd(ref _elementsSelectable, hitDistance.Value, temp_link);
                                }
                            }
                        }
                    }
                }
                // The winner is the smallest distance key. If there are nodes among the hits, a
                // node can take over when it lies within a margin eps behind that winner, so a
                // point can be picked even when a surface is hit slightly earlier.
                if (_elementsSelectable.Count() > 0)
                {
                    elemSel = _elementsSelectable.First().Value;
                    Distance = _elementsSelectable.First().Key;
                    // The default margin is 50 times the fine thickness; it is replaced below for
                    // quads, vertices, solids and interfaces.
                    float eps = 50 * ModelDrawer.ThicknessFine();

                    // Holds every node hit, nearest first; it is evaluated lazily by Count and
                    // First.
                    var NodeSelected = _elementsSelectable.Where(x => x.Value is Objects.Node).OrderBy(x => x.Key);
                    if (NodeSelected.Count() > 0)
                    {
                        // Despite its name this is the distance of the overall winner, which may
                        // not be a node.
                        float NodeDistance = _elementsSelectable.First().Key;
                        Objects.Node NodeFound = NodeSelected.First().Value as Objects.Node;
                        float NodeMinDistance = NodeSelected.First().Key;
                        // For a quad or vertex the margin is its largest thickness, for a solid it
                        // is the length of Ginf minus Gsup, and for an interface it is its Length.
                        if (elemSel is Objects.Quad) { eps = ((Objects.Quad)elemSel).Thickness.Max(); }
                        if (elemSel is Objects.Vertex) { eps = ((Objects.Vertex)elemSel).Thickness.Max(); }
                        if (elemSel is Objects.Solid) { Vector3 dist = ((Objects.Solid)elemSel).Ginf - ((Objects.Solid)elemSel).Gsup; eps = dist.Length(); }
                        if (elemSel is Objects.Interface) { eps = Convert.ToSingle(((Objects.Interface)elemSel).Length); }
                        // Example: a quad wins at 10.0 with maximum thickness 0.3 and the nearest
                        // node is at 10.2. The gap 0.2 is below 0.3, so the node is returned. With
                        // the node at 10.5 the quad stays selected. If the winner is already a
                        // node, the gap is zero and it stays.
                        if (Math.Abs(NodeMinDistance - NodeDistance) < eps)
                        {
                            elemSel = NodeFound;
                            // When a node takes over, the reported distance is the winner's
                            // distance plus the margin, not the node's own distance. When nodes
                            // exist but lie outside the margin, Distance is left unchanged.
                            Distance += eps;
                        }
                    }
                    else
                    {
                        // With no node among the hits, the winner's distance is always extended by
                        // the default or type-specific margin.
                        Distance += eps;
                    }
                }
            }
            catch (Exception exc) { };
            // Exceptions above are swallowed, so the element chosen so far is returned; it is null
            // if the failure came before the final choice.
            return elemSel;
        }




        // Ripristino carichi anisotropi per i vincoli di cedimento
        public static void ResetGeometryRestraints()
        {
            // Flags every geometry line restraint and surface restraint as modified while events
            // are suspended, then rebuilds the computational model through ModelMesher. This calls
            // the mesher directly instead of going through UpdateComputationalModelEvent.
            Objects.Element.SuspendEvents = true;
            // Works on the Model singleton's collections, not on a model passed in.
            foreach (Objects.GeometryLineRestraint gr in ModelLibrary.Model.GetIstance().Collections.GeometryLineRestraints.Collection.Values)
            {
                gr.IsGeometryModified = true;
            }
            foreach (Objects.SurfaceRestraint sr in ModelLibrary.Model.GetIstance().Collections.SurfaceRestraints.Collection.Values)
            {
                sr.IsGeometryModified = true;
            }
            // Events are resumed before the mesher runs, so the rebuild itself is not suspended.
            Objects.Element.SuspendEvents = false;
            ModelMesher.UpdateComputationalModel(ModelLibrary.Model.GetIstance().Collections);
        }

        /// <summary>
        /// cerca l'elemento vicino più prossimo tra quelli specificati
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="ray"></param>
        /// <param name="I"></param>
        /// <param name="Distance"></param>
        /// <returns></returns>
        internal static bool CatchNearRayIntersected(ModelLibrary.Collections collections, System.Collections.Generic.IEnumerable<Objects.Element> elements, XNALibrary.UIDeviceControl.Camera camera, Microsoft.Xna.Framework.Ray ray, out Objects.Element I, out float? Distance)
        {
            bool ret = false;
            I = null;
            Distance = null;
            // Ray is a struct passed by value, so normalizing its Direction field affects only
            // this copy, not the caller's ray.
            ray.Direction.Normalize();
            float? distanceMin;
            float? distanceTemp;
            distanceMin = null;
            distanceTemp = null;
            foreach (var item in elements)
            {
                // Hidden elements are skipped before the more costly intersection test.
                if (item.IsVisible() && item.IsRayIntersect(ray, out distanceTemp))
                {
                    ret = true;
                    // The comparison is strict, so on equal distances the element met first in the
                    // enumeration is kept.
                    if (!distanceMin.HasValue || distanceTemp < distanceMin)
                    {
                        distanceMin = distanceTemp;
                        I = item;
                    }
                }
            }
            // Distance is copied out only after the whole loop, so it always matches the element
            // returned in I.
            if (ret == true) { Distance = distanceMin; }
            return ret;
        }

        /// <summary>
        /// Il metodo tenta di aggiungere un nuovo elemento nella collezione _elementsSelectable.
        /// Nel caso in cui ci sia un elemento con lo stesso indice il nuovo elemento viene incrementato e si ripete il procedimento
        /// fino a trovare un indice di posizione non già utilizzato.
        /// </summary>
        /// <param name="_elementsSelectable"></param>
        /// <param name="Distance"></param>
        /// <param name="_obj"></param>
        private static void ElementsSelectableTryAdd(ref SortedList<float, object> _elementsSelectable, float Distance, object _obj)
        {
            // Keys in a SortedList must be unique, so an equal distance is moved to the next free
            // key by adding 1 repeatedly. Example: with keys {5, 6} present, adding 5 tries 5 and
            // 6, then stores at 7, which also places it behind any other hit between 5 and 7.
            bool cerca = true;
            while (cerca)
            {
                cerca = _elementsSelectable.ContainsKey(Distance);
                // NaN or infinite distances stop the probing at once.
                if (!cerca || (float.IsNaN(Distance) || float.IsInfinity(Distance))) { break; }
                Distance++;
            }
            // NaN or infinite distances are never stored, so such a hit is silently dropped.
            if (!float.IsNaN(Distance) && !float.IsInfinity(Distance))
            {
                _elementsSelectable.Add(Distance, _obj);
            }
        }

        /// <summary>
        /// Dispatches on TypeElem to the visibility rule of each element kind, using the camera's
        /// view direction and, for some types, the view type. A null element, or any type without a
        /// case (NodeC or LineReference for instance), is reported as not visible.
        /// </summary>
        public static bool IsVisible(XNALibrary.UIDeviceControl.Camera camera, UtilityLibrary.Tipi.ViewTypeEnum ViewType, ModelLibrary.Collections collections, Objects.Element e)
        {
            bool isVisible = false;
            ViewDirectionEnum Dir = camera.ViewDirection;
            if (e == null) { return isVisible; }
            switch (e.TypeElem)
            {
                case ElementTypeEnum.Node:
                    isVisible = NodeOperations.IsVisible(Dir, ViewType, e.GetAs<Objects.Node>());
                    break;
                case ElementTypeEnum.Arch:
                    isVisible = ArchOperations.IsVisible(collections, Dir, e as Objects.Arch);
                    break;
                case ElementTypeEnum.Dome:
                    isVisible = DomeOperations.IsVisible(collections, Dir, e as Objects.Dome);
                    break;
                case ElementTypeEnum.Drum:
                    isVisible = DrumOperations.IsVisible(collections, Dir, e as Objects.Drum);
                    break;
                case ElementTypeEnum.GeometryFrame:
                    isVisible = GeometryFrameOperations.IsVisible(collections, Dir, e as Objects.GeometryFrame);
                    break;
                case ElementTypeEnum.GeometrySlab:
                    isVisible = GeometrySlabOperations.IsVisible(collections, Dir, ViewType, e as Objects.GeometrySlab);
                    break;
                case ElementTypeEnum.SurfaceRestraint:
                    isVisible = SurfaceRestraintOperations.IsVisible(collections, Dir, e.GetAs<Objects.SurfaceRestraint>());
                    break;
                case ElementTypeEnum.GeometryLineRestraint:
                    isVisible = GeometryLineRestraintOperations.IsVisible(collections, Dir, e as Objects.GeometryLineRestraint);
                    break;
                case ElementTypeEnum.GeometryPanel:
                    isVisible = GeometryPanelOperations.IsVisible(collections, Dir, e.GetAs<Objects.GeometryPanel>());
                    break;
                case ElementTypeEnum.GeometryPointRestraint:
                    isVisible = GeometryPointRestraintOperations.IsVisible(collections, Dir, e.GetAs<Objects.GeometryPointRestraint>());
                    break;
                case ElementTypeEnum.Opening:
                    isVisible = OpeningOperations.IsVisible(collections, Dir, e.GetAs<Objects.Opening>());
                    break;
                case ElementTypeEnum.Restraint:
                    // Restraints, quads and interfaces use the element's own IsVisible, Fiber and
                    // Slab use the overload taking direction and view type, and Frame ignores the
                    // view entirely.
                    isVisible = e.GetAs<Objects.Restraint>().IsVisible();
                    break;
                case ElementTypeEnum.Quad:
                    isVisible = e.IsVisible();
                    break;
                case ElementTypeEnum.Fiber:
                    isVisible = e.GetAs<Objects.Fiber>().IsVisible(Dir, ViewType);
                    break;
                case ElementTypeEnum.GeometryFiber:
                    isVisible = GeometryFiberOperations.IsVisible(collections, Dir, ViewType, e.GetAs<Objects.GeometryFiber>());
                    break;
                case ElementTypeEnum.Slab:
                    isVisible = e.IsVisible(Dir, ViewType);
                    break;
                case ElementTypeEnum.Solid:
                    isVisible = SolidOperations.IsVisible(collections, Dir, ViewType, e.GetAs<Objects.Solid>());
                    break;
                case ElementTypeEnum.Interface:
                    isVisible = e.GetAs<Objects.Interface>().IsVisible();
                    break;
                case ElementTypeEnum.InterfaceMF:
                    isVisible = InterfaceMFOperations.IsVisible(collections, Dir, e.GetAs<Objects.InterfaceMF>());
                    break;
                case ElementTypeEnum.Vertex:
                    isVisible = VertexOperations.IsVisible(collections, Dir, ViewType, e.GetAs<Objects.Vertex>());
                    break;
                case ElementTypeEnum.Frame:
                    isVisible = FrameOperations.IsVisible(e.GetAs<Objects.Frame>());
                    break;
                case ElementTypeEnum.Truss:
                    isVisible = TrussOperations.IsVisible(collections, Dir, ViewType, e.GetAs<Objects.Truss>());
                    break;
                case ElementTypeEnum.BarrelVault:
                    isVisible = BarrelVaultOperations.IsVisible(collections, Dir, e.GetAs<Objects.BarrelVault>());
                    break;
                case ElementTypeEnum.CrossVault:
                    isVisible = CrossVaultOperations.IsVisible(collections, Dir, e.GetAs<Objects.CrossVault>());
                    break;
                case ElementTypeEnum.CloisterVault:
                    isVisible = CloisterVaultOperations.IsVisible(collections, Dir, e.GetAs<Objects.CloisterVault>());
                    break;
                case ElementTypeEnum.SpecchioVault:
                    isVisible = SpecchioVaultOperations.IsVisible(collections, Dir, e.GetAs<Objects.SpecchioVault>());
                    break;
                case ElementTypeEnum.DomicalVault:
                    isVisible = DomicalVaultOperations.IsVisible(collections, Dir, e.GetAs<Objects.DomicalVault>());
                    break;
                case ElementTypeEnum.Link:
                    isVisible = LinkOperations.IsVisible(collections, Dir, ViewType, e.GetAs<Objects.ComputationalElements.Link>());
                    break;
                case ElementTypeEnum.Bridge:
                    // A Bridge counts as visible whenever the collections hold at least one
                    // bridge, regardless of the element itself.
                    isVisible = collections.Bridges.Count > 0;
                    break;
            }
            return isVisible;
        }

        /// <summary>
        /// Decides whether one element takes part in a rectangle selection. It first checks
        /// visibility, using the parent's visibility when a parent is given. It then projects the
        /// element's outline to screen points and lets IntersectionTestForGUI compare them with the
        /// window, where IntersectMode chooses between touching and full containment.
        /// </summary>
        private static bool IsSelectableInRectangularSelection(XNALibrary.UIDeviceControl.Camera camera,
            UtilityLibrary.Tipi.ViewTypeEnum ViewType,
            List<Microsoft.Xna.Framework.Vector2> _finestraSelezione,
            bool IntersectMode, ModelLibrary.Collections collections, Objects.Element e, Element parent = null)
        {
            bool isInSelection = false;
            // A child element (quad, frame and so on) found through its parent inherits the
            // parent's visibility instead of its own.
            if (parent != null)
            { isInSelection = IsVisible(camera, ViewType, collections, parent); }
            else
            { isInSelection = IsVisible(camera, ViewType, collections, e); }
            // An invisible element returns false without any projection.
            if (isInSelection)
            {
                // An opening with a parent other than Drum or GeometryPanel keeps the visibility
                // result, so it is selectable whenever it is visible.
                if (e is Objects.Opening)
                {
                    Objects.Opening op = e.GetAs<Objects.Opening>();
                    if (op.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.Drum)
                    {
                        Drum myDrum = collections.Drums.Get(op.ParentKey).GetAs<Objects.Drum>();
                        // Drum openings are tested by DrumDraw, which receives the drum's two node
                        // points, reference system, radii and thickness law along with the
                        // opening's angles and heights.
                        isInSelection = XNALibrary.Geometry.DrumDraw.RectangularSelectionOpening(camera, _finestraSelezione, IntersectMode,
                            collections.Nodes.Get(myDrum.NodeKeys[0]).GetAs<Objects.Node>().Point, collections.Nodes.Get(myDrum.NodeKeys[1]).GetAs<Objects.Node>().Point,
                            myDrum.ReferenceSystem.e1, myDrum.ReferenceSystem.e2, myDrum.ReferenceSystem.e3, myDrum.ReferenceSystem.Origin, myDrum.Ray1, myDrum.Ray2,
                            myDrum.ThicknessLaw, myDrum.ThicknessBottom, myDrum.ThicknessMidle, myDrum.ThicknessTop,
                              op.Alfa1, op.Alfa2, op.Zbottom, op.Ztop, 6, 6);
                    }
                    else if (op.ParentTypeElement == UtilityLibrary.Tipi.ElementTypeEnum.GeometryPanel)
                    {
                        Objects.GeometryPanel gPanel = collections.GeometryPanels.Get(op.ParentKey).GetAs<Objects.GeometryPanel>();
                        // The opening is a rectangle in the panel's alignment system: Alfa1 to
                        // Alfa2 along its first axis and Zbottom to Ztop along its second, with 0
                        // as the third coordinate.
                        Vector3[] verOpen = new Vector3[4];
                        verOpen[0] = new Vector3(op.Alfa1, op.Zbottom, 0);//1
                        verOpen[1] = new Vector3(op.Alfa2, op.Zbottom, 0);//2
                        verOpen[2] = new Vector3(op.Alfa2, op.Ztop, 0);//3
                        verOpen[3] = new Vector3(op.Alfa1, op.Ztop, 0);//4
                        List<Vector2> _verticiV2d = new List<Vector2>();
                        // verso gives the side of the panel. The first pass uses +1 and the second
                        // -1, so an extruded panel is tested on both faces.
                        float verso = 1;
                        for (int k = 0; k < 4; k++)
                        {
                            // Each local corner is converted to global coordinates before
                            // projection; the array is refilled before the second pass because
                            // this step overwrites it.
                            verOpen[k] = gPanel.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(verOpen[k]);
                            // Only when panels are drawn extruded is each corner moved half the
                            // thickness along the normal. Example: thickness 0.4 moves the corners
                            // 0.2 out on each side.
                            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
                            { verOpen[k] += Vector3.Multiply(gPanel.Normal, verso * 0.5f * gPanel.Thickness); }
                            _verticiV2d.Add(camera.Project2(verOpen[k]));
                        }
                        isInSelection = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, _verticiV2d);
                        _verticiV2d.Clear();
                        verOpen[0] = new Vector3(op.Alfa1, op.Zbottom, 0);//1
                        verOpen[1] = new Vector3(op.Alfa2, op.Zbottom, 0);//2
                        verOpen[2] = new Vector3(op.Alfa2, op.Ztop, 0);//3
                        verOpen[3] = new Vector3(op.Alfa1, op.Ztop, 0);//4
                        verso = -1;
                        for (int k = 0; k < 4; k++)
                        {
                            verOpen[k] = gPanel.ReferenceSystemAlignment.GetVector3InGlobalReferenceSystem(verOpen[k]);
                            if (ModelDrawer.GeometryPanelSettings.IsExtruded)
                            { verOpen[k] += Vector3.Multiply(gPanel.Normal, verso * 0.5f * gPanel.Thickness); }
                            _verticiV2d.Add(camera.Project2(verOpen[k]));
                        }
                        // The opening is selected when either face meets the window.
                        isInSelection = isInSelection || UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, _verticiV2d);
                    }
                }
                else if (e is Objects.Interface)
                {
                    // Interfaces are tested with the four points of DisplacementsCurrent(scale,
                    // true) first, and only if those miss, with the points from the false variant.
                    Vector3[] verticiOggetto3D = e.GetAs<Objects.Interface>().DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, true);
                    Vector2[] verOpen = new Vector2[4];
                    for (int k = 0; k < verticiOggetto3D.Count(); k++)
                    {
                        verOpen[k] = camera.Project2(verticiOggetto3D[k]);
                    }
                    isInSelection = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, verOpen.ToList());
                    if (!isInSelection)
                    {
                        verticiOggetto3D = e.GetAs<Objects.Interface>().DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, false);
                        for (int k = 0; k < verticiOggetto3D.Count(); k++)
                        {
                            verOpen[k] = camera.Project2(verticiOggetto3D[k]);
                        }
                        isInSelection = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, verOpen.ToList());
                    }
                    verticiOggetto3D = null;
                    verOpen = null;
                }
                else if (e is Objects.InterfaceMF)
                {
                    // Mixed-formulation interfaces get a single test with the points of
                    // InterfaceMFOperations.DisplacementsCurrent using true.
                    Vector3[] verticiOggetto3D = InterfaceMFOperations.DisplacementsCurrent(e.GetAs<Objects.InterfaceMF>(), ModelDrawer.ScaleFactorResponse, true);
                    Vector2[] verOpen = new Vector2[4];
                    for (int k = 0; k < verticiOggetto3D.Count(); k++)
                    {
                        verOpen[k] = camera.Project2(verticiOggetto3D[k]);
                    }
                    isInSelection = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, verOpen.ToList());
                    verticiOggetto3D = null;
                    verOpen = null;
                }
                else if (e is Objects.Restraint)
                {
                    // Restraints are outlined by their line restraint vertices; a null list makes
                    // the restraint unselectable.
                    List<Vector3> _verticiOggetto3D = e.GetAs<Objects.Restraint>().GetLineRestraintVertices();
                    if (_verticiOggetto3D == null) { return false; }
                    int verNum = _verticiOggetto3D.Count();
                    // When a response is shown, the vertices are moved by the current
                    // displacements so selection matches what is drawn.
                    if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
                    { _verticiOggetto3D = DisplacementsCurrent(collections, ModelDrawer.ScaleFactorResponse, e, _verticiOggetto3D, false); }
                    List<Vector2> _verticiV2d = new List<Vector2>();
                    for (int k = 0; k < verNum; k++)
                    {
                        _verticiV2d.Add(camera.Project2(_verticiOggetto3D[k]));
                    }
                    isInSelection = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, _verticiV2d);
                    _verticiOggetto3D = null;
                    _verticiV2d = null;
                }
                else if (e is Objects.SurfaceRestraint)
                {
                    // Surface restraints use the vertices built by
                    // SurfaceRestraintOperations.GetVertices and are never displaced here.
                    Objects.SurfaceRestraint sr = e.GetAs<Objects.SurfaceRestraint>();
                    List<Vector3> _verticiOggetto3D = SurfaceRestraintOperations.GetVertices(ref collections, sr);
                    int verNum = _verticiOggetto3D.Count();
                    List<Vector2> _verticiV2d = new List<Vector2>();
                    for (int k = 0; k < verNum; k++)
                    {
                        _verticiV2d.Add(camera.Project2(_verticiOggetto3D[k]));
                    }
                    isInSelection = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, _verticiV2d);
                    _verticiOggetto3D = null;
                    _verticiV2d = null;
                }
                else
                {
                    // Every other element is outlined by its node points in GetNodeKeysList order.
                    int[] keys = e.GetNodeKeysList();
                    int verNum = keys.Count();
                    List<Vector3> _verticiOggetto3D = new List<Vector3>();
                    for (int k = 0; k < verNum; k++)
                    {
                        // Node keys missing from the Nodes collection are skipped here, and the
                        // count check below then rejects the element.
                        if (collections.Nodes.Collection.ContainsKey(keys[k]))
                        {
                            _verticiOggetto3D.Add(collections.Nodes.Get(keys[k]).GetAs<Objects.Node>().Point);
                        }
                    }
                    // The element is rejected unless every node key was found. Example: 4 keys
                    // with one missing give 3 points, so the method returns false.
                    if (_verticiOggetto3D.Count() != verNum) { return false; }
                    // The displaced list replaces the points when a response is shown; for a type
                    // without a displacement case it is the same list.
                    if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
                    { _verticiOggetto3D = DisplacementsCurrent(collections, ModelDrawer.ScaleFactorResponse, e, _verticiOggetto3D, false); }
                    // Rejects the element if displacement changed the number of points, since the
                    // projection loop below indexes up to verNum.
                    if (_verticiOggetto3D.Count() != verNum) { return false; }
                    List<Vector2> _verticiV2d = new List<Vector2>();
                    for (int k = 0; k < verNum; k++)
                    {
                        _verticiV2d.Add(camera.Project2(_verticiOggetto3D[k]));
                    }
                    // The points are passed in node order, so the outline polygon follows the
                    // element's node numbering.
                    isInSelection = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, _verticiV2d);
                    _verticiOggetto3D = null;
                    _verticiV2d = null;
                }
            }
            return isInSelection;
        }

        /// <summary>
        /// Line references are tested as a two-point segment between Point1 and Point2, using their
        /// own camera-based visibility rule.
        /// </summary>
        private static bool IsSelectableInRectangularSelection(XNALibrary.UIDeviceControl.Camera camera,
            UtilityLibrary.Tipi.ViewTypeEnum ViewType,
            List<Microsoft.Xna.Framework.Vector2> _finestraSelezione,
            bool IntersectMode, ModelLibrary.Collections collections, Objects.LineReference e)
        {
            bool ret = false;
            ret = CommonObjectManagement.LineReferenceOperations.IsVisible(camera, e);
            if (ret)
            {
                List<Vector3> _verticiOggetto3D = new List<Vector3>();
                _verticiOggetto3D.Add(e.Point1);
                _verticiOggetto3D.Add(e.Point2);
                List<Vector2> _verticiV2d = new List<Vector2>();
                for (int k = 0; k < 2; k++)
                {
                    _verticiV2d.Add(camera.Project2(_verticiOggetto3D[k]));
                }
                // Two projected points form the polygon given to IntersectionTestForGUI.
                ret = UtilityLibrary.Matematics.Operations.IntersectionTestForGUI(IntersectMode, _finestraSelezione, _verticiV2d);
                _verticiOggetto3D = null;
                _verticiV2d = null;
            }
            return ret;
        }

        /// <summary>
        /// Returns the vertices moved by the current response, scaled by ScaleFactorResponse, for
        /// the element kinds that have a displacement routine. Any other kind returns the input
        /// list unchanged.
        /// </summary>
        private static List<Vector3> DisplacementsCurrent(ModelLibrary.Collections collections, float ScaleFactorResponse, Objects.Element e, List<Vector3> _verticiOggetto3D, bool OnlyDispl = false)
        {
            switch (e.TypeElem)
            {
                case ElementTypeEnum.Restraint:
                    return e.GetAs<Objects.Restraint>().DisplacementsCurrent(ScaleFactorResponse, _verticiOggetto3D.ToArray(), OnlyDispl).ToList();
                case ElementTypeEnum.Interface:
                    // The Interface case ignores the vertices passed in and returns the
                    // interface's own displaced points.
                    return e.GetAs<Objects.Interface>().DisplacementsCurrent(ScaleFactorResponse, true, OnlyDispl).ToList();
                case ElementTypeEnum.Frame:
                    return FrameOperations.DisplacementsCurrent(e.GetAs<Objects.Frame>(), ScaleFactorResponse, _verticiOggetto3D.ToArray(), OnlyDispl).ToList();
                case ElementTypeEnum.Solid:
                    return SolidOperations.DisplacementsCurrent(e.GetAs<Objects.Solid>(), ScaleFactorResponse, _verticiOggetto3D.ToArray(), OnlyDispl).ToList();
                case ElementTypeEnum.Quad:
                    return e.GetAs<Objects.Quad>().DisplacementsCurrent(ScaleFactorResponse, _verticiOggetto3D.ToArray(), OnlyDispl).ToList();
                case ElementTypeEnum.Vertex:
                    // Vertex elements pass 3 as an extra argument, matching their three corner
                    // nodes.
                    return VertexOperations.DisplacementsCurrent(e.GetAs<Objects.Vertex>(), ScaleFactorResponse, _verticiOggetto3D.ToArray(), OnlyDispl, 3).ToList();
                case ElementTypeEnum.Truss:
                    return TrussOperations.DisplacementsCurrent(collections, e.GetAs<Objects.Truss>(), ScaleFactorResponse, _verticiOggetto3D.ToArray(), OnlyDispl).ToList();
                default: return _verticiOggetto3D;
            }
        }

        /// <summary>
        /// Collects the elements inside a screen rectangle. In the default mode each element is
        /// tested by its own outline. With CatchInComputationalElements the outlines of each
        /// parent's computational children decide instead, and only parents are returned.
        /// </summary>
        public static bool CatchInRectangularSelection(XNALibrary.UIDeviceControl.Camera Camera, bool IntersectMode,
            float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections, System.Collections.Generic.IEnumerable<Objects.Element> elements,
            out ConcurrentBag<Objects.Element> ListOfElementsSelected, bool CatchInComputationalElements = false)
        {
            bool result = false;
            ListOfElementsSelected = new ConcurrentBag<Objects.Element>();
            bool selectable = false;
            // The window corners go top-left, top-right, bottom-right, bottom-left, using
            // (Xmin,Ymax), (Xmax,Ymax), (Xmax,Ymin), (Xmin,Ymin), and this order is the polygon
            // handed to IntersectionTestForGUI.
            List<Vector2> _finestraSelezione = new List<Vector2>();
            _finestraSelezione.Add(new Vector2(Xmin, Ymax));
            _finestraSelezione.Add(new Vector2(Xmax, Ymax));
            _finestraSelezione.Add(new Vector2(Xmax, Ymin));
            _finestraSelezione.Add(new Vector2(Xmin, Ymin));
            // Default mode: only the elements themselves are tested, never their generated NodeC,
            // frames, trusses, fibers, quads or slabs.
            if (!CatchInComputationalElements)//modalità originale: non posso cercare NodeC, Frame-Trusse, Fiber-Quads, Slab,...
            {
                // The Where is a lazy query evaluated with the ViewType from ModelDrawer, not one
                // passed in.
                var _eCollectionConcurrentOk = elements.Cast<Objects.Element>().Where(_el =>
                                                        IsSelectableInRectangularSelection(Camera, ModelDrawer.ViewType, _finestraSelezione, IntersectMode, collections, _el));
                result = _eCollectionConcurrentOk.Count() > 0;
                foreach (var item in _eCollectionConcurrentOk)
                {
                    ListOfElementsSelected.Add(item);
                }
            }
            else
            {
                // Computational mode: each parent is judged by its quads, vertices, frames,
                // solids, restraints, links and slabs, in that order.
                foreach (var parent in elements)
                {
                    // In window mode selectable starts true and each child ANDs its own result, so
                    // every existing child must be inside. In intersect mode the first child hit
                    // adds the parent directly.
                    if (!IntersectMode) { selectable = true; } else { selectable = false; }
                    GetElementsSelected(Camera, collections, collections.Quads.Collection, parent.GetQuadKeysList(), IntersectMode, ref _finestraSelezione, parent, ref ListOfElementsSelected, ref selectable, ref result);
                    GetElementsSelected(Camera, collections, collections.Vertices.Collection, parent.GetVertexKeysList(), IntersectMode, ref _finestraSelezione, parent, ref ListOfElementsSelected, ref selectable, ref result);
                    GetElementsSelected(Camera, collections, collections.Frames.Collection, parent.GetFrameKeysList(), IntersectMode, ref _finestraSelezione, parent, ref ListOfElementsSelected, ref selectable, ref result);
                    GetElementsSelected(Camera, collections, collections.Solids.Collection, parent.GetSolidKeysList(), IntersectMode, ref _finestraSelezione, parent, ref ListOfElementsSelected, ref selectable, ref result);
                    GetElementsSelected(Camera, collections, collections.Restraints.Collection, parent.GetRestraintKeysList(), IntersectMode, ref _finestraSelezione, parent, ref ListOfElementsSelected, ref selectable, ref result);
                    GetElementsSelected(Camera, collections, collections.Links.Collection, parent.GetLinkKeysList(), IntersectMode, ref _finestraSelezione, parent, ref ListOfElementsSelected, ref selectable, ref result);
                    GetElementsSelected(Camera, collections, collections.Slabs.Collection, parent.GetSlabKeysList(), IntersectMode, ref _finestraSelezione, parent, ref ListOfElementsSelected, ref selectable, ref result);
                    // A parent with no children at all keeps selectable true and is added in
                    // window mode.
                    if (!IntersectMode & selectable)
                    {
                        result = true;
                        ListOfElementsSelected.Add(parent);
                    }
                }
            }
            _finestraSelezione = null;
            // No hits gives a null bag, not an empty one, so callers must check the return value
            // before using ListOfElementsSelected.
            if (!result) { ListOfElementsSelected = null; }
            return result;
        }

        /// <summary>
        /// Tests one child list of a parent. Child keys that are not in the dictionary are skipped.
        /// In intersect mode the parent is added once on the first child hit, and found is set to
        /// true. In window mode selectable is narrowed by each child's result.
        /// </summary>
        private static void GetElementsSelected<T>(XNALibrary.UIDeviceControl.Camera Camera, ModelLibrary.Collections collections, System.Collections.Generic.Dictionary<Int32, T> Collection, List<Int32> elemKeys,
                bool IntersectMode, ref List<Vector2> _finestraSelezione, Element parent, ref ConcurrentBag<Element> ListOfElementsSelected, ref bool selectable, ref bool found) where T : Element
        {
            // A null key list, meaning the parent has no children of this kind, leaves selectable
            // and found unchanged.
            if (elemKeys != null)
            {
                bool tempV;
                foreach (var k in elemKeys)
                {
                    if (Collection.ContainsKey(k))
                    {
                        Element element = Collection[k];
                        // The parent is passed, so the child's visibility comes from the parent.
                        tempV = IsSelectableInRectangularSelection(Camera, ModelDrawer.ViewType, _finestraSelezione, IntersectMode, collections, element, parent);
                        if (IntersectMode)
                        {
                            // Contains on the bag is a linear scan; it keeps a parent already
                            // added by an earlier child list from being added twice.
                            if (tempV && !ListOfElementsSelected.Contains(parent))
                            {
                                found = true;
                                ListOfElementsSelected.Add(parent);
                                // The break ends only this key list; the caller still runs the
                                // next child kinds, which the Contains check above turns into
                                // no-ops.
                                break;
                            }
                            continue;
                        }
                        // Example: three children whose results are true, false and true leave
                        // selectable false.
                        selectable = selectable && tempV;
                    }
                }
                elemKeys = null;
            }
        }

        /// <summary>
        /// Same logic as GetElementsSelected&lt;T&gt; for a dictionary whose values are already
        /// typed as Element.
        /// </summary>
        private static void GetElementsSelected2(XNALibrary.UIDeviceControl.Camera Camera, ModelLibrary.Collections collections, System.Collections.Generic.Dictionary<Int32, Element> Collection, List<Int32> elemKeys,
                bool IntersectMode, ref List<Vector2> _finestraSelezione, Element parent, ref ConcurrentBag<Element> ListOfElementsSelected, ref bool selectable, ref bool found)
        {
            if (elemKeys != null)
            {
                bool tempV;
                foreach (var k in elemKeys)
                {
                    if (Collection.ContainsKey(k))
                    {
                        Element element = Collection[k];
                        tempV = IsSelectableInRectangularSelection(Camera, ModelDrawer.ViewType, _finestraSelezione, IntersectMode, collections, element, parent);
                        if (IntersectMode)
                        {
                            if (tempV && !ListOfElementsSelected.Contains(parent))
                            {
                                found = true;
                                ListOfElementsSelected.Add(parent);
                                break;
                            }
                            continue;
                        }
                        selectable = selectable && tempV;
                    }
                }
                elemKeys = null;
            }
        }

        /// <summary>
        /// Rectangle selection for line references: the same window corners and the same
        /// null-on-empty rule as the element overload.
        /// </summary>
        public static bool CatchInRectangularSelection(XNALibrary.UIDeviceControl.Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax,
            ModelLibrary.Collections collections, Dictionary<int, Objects.LineReference> ElementCollection, out ConcurrentBag<Objects.LineReference> ListOfElementsSelected)
        {
            bool result = false;
            ListOfElementsSelected = new ConcurrentBag<Objects.LineReference>();
            List<Vector2> _finestraSelezione = new List<Vector2>();
            _finestraSelezione.Add(new Vector2(Xmin, Ymax));
            _finestraSelezione.Add(new Vector2(Xmax, Ymax));
            _finestraSelezione.Add(new Vector2(Xmax, Ymin));
            _finestraSelezione.Add(new Vector2(Xmin, Ymin));
            // Each reference is tested as a segment through the LineReference overload of
            // IsSelectableInRectangularSelection.
            var _eCollectionConcurrent = ElementCollection.Values.Cast<Objects.LineReference>().Where(_el =>
                                                        IsSelectableInRectangularSelection(Camera, ModelDrawer.ViewType, _finestraSelezione, IntersectMode, collections, _el));
            result = _eCollectionConcurrent.Count() > 0;
            foreach (var item in _eCollectionConcurrent)
            {
                ListOfElementsSelected.Add(item);
            }
            _finestraSelezione = null;
            // An empty result again gives a null bag together with a false return.
            if (!result) { ListOfElementsSelected = null; }
            return result;
        }

        /// <summary>
        /// Convenience overload for callers that only need to know whether a hit exists; the
        /// intersection point is discarded.
        /// </summary>
        public static bool CheckIfLineIntersectRectangleSelection(Vector3 P1, Vector3 P2, float Xmin, float Xmax, float Ymin, float Ymax)
        {
            Vector3 PointOut;
            return CheckIfLineIntersectRectangleSelection(P1, P2, Xmin, Xmax, Ymin, Ymax, out PointOut);
        }

        /// <summary>
        /// Tests the segment P1–P2 against the four edges of a rectangle in the XY plane, returning
        /// the first crossing found in the order bottom, left, top, right. PointOut holds that
        /// crossing, or Vector3.Zero when none is found.
        /// </summary>
        public static bool CheckIfLineIntersectRectangleSelection(Vector3 P1, Vector3 P2, float Xmin, float Xmax, float Ymin, float Ymax, out Vector3 PointOut)
        {
            P1.Z = 0;
            P2.Z = 0;//tutto a 0 poiche il Pivot è un quad sul piano ZX
            // A third point one unit above P1 makes the plane through P1, P2 and P1+UnitZ, which
            // is vertical and contains the segment.
            Vector3 puntoPiano3 = Vector3.UnitZ + P1;//individuare un piano concorde alla linea su cui può giacere il pivot
            // The plane is passed as a Vector4, which FindIntersectionRayAndPlane below takes as
            // Phi.
            Vector4 phi = UtilityLibrary.Matematics.Operations.GetPlane(P1, P2, puntoPiano3);//direzione normale del suddetto piano
            Vector3 R1, R2;
            // Each edge is given as a pair of corners R1 and R2. The first pair is the bottom edge
            // from (Xmin,Ymin) to (Xmax,Ymin).
            R1 = new Vector3(Xmin, Ymin, 0);
            R2 = new Vector3(Xmax, Ymin, 0);
            // Each later edge is tried only when the previous one found nothing, so PointOut is
            // the first crossing in the order bottom, left, top, right.
            bool cercatiSeCiSonoIntersezioni = CheckIfLineIntesectContourLineOfRectangleSelection(phi, P1, P2, R1, R2, out PointOut);
            if (!cercatiSeCiSonoIntersezioni)
            {
                R1 = new Vector3(Xmin, Ymin, 0);
                R2 = new Vector3(Xmin, Ymax, 0);
                cercatiSeCiSonoIntersezioni = CheckIfLineIntesectContourLineOfRectangleSelection(phi, P1, P2, R1, R2, out PointOut);
                if (!cercatiSeCiSonoIntersezioni)
                {
                    R1 = new Vector3(Xmax, Ymax, 0);
                    R2 = new Vector3(Xmin, Ymax, 0);
                    cercatiSeCiSonoIntersezioni = CheckIfLineIntesectContourLineOfRectangleSelection(phi, P1, P2, R1, R2, out PointOut);
                    if (!cercatiSeCiSonoIntersezioni)
                    {
                        R1 = new Vector3(Xmax, Ymax, 0);
                        R2 = new Vector3(Xmax, Ymin, 0);
                        cercatiSeCiSonoIntersezioni = CheckIfLineIntesectContourLineOfRectangleSelection(phi, P1, P2, R1, R2, out PointOut);
                    }
                }
            }
            // Example: a segment from (0,5) to (20,5) against the rectangle x 2..10, y 0..10
            // misses the bottom and finds the left edge at (2,5).
            return cercatiSeCiSonoIntersezioni;
        }

        //metodi privati

        private static bool CheckIfLineIntesectContourLineOfRectangleSelection(Vector4 Phi, Vector3 P1, Vector3 P2, Vector3 R1, Vector3 R2, out Vector3 PointOut)
        {
            bool ret = false;
            PointOut = Vector3.Zero;
            // The ray starts at R1 and points toward R2; its direction is not normalized.
            Ray rayTemp = new Ray(R1, R2 - R1);
            if (UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(Phi, rayTemp, out PointOut))
            {
                if (UtilityLibrary.Matematics.Operations.AlignNodes(PointOut, P1, P2, -1) > 0)
                {
                    if (UtilityLibrary.Matematics.Operations.AlignNodes(PointOut, R1, R2, -1) > 0)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Keeps the smaller of the stored and the current distance; a null current value leaves
        /// Distance as it is. Example: stored 5 with current 3 gives 3, stored null with current 7
        /// gives 7, and stored 5 with current null stays 5.
        /// </summary>
        public static void CheckDistance(ref float? Distance, float? DistanceCurrent)
        {
            if (DistanceCurrent.HasValue)
            {
                if (!Distance.HasValue) { Distance = DistanceCurrent; }
                else
                {
                    if (Distance > DistanceCurrent)
                    {
                        Distance = DistanceCurrent;
                    }
                }
            }
        }

        /// <summary>
        /// Same minimum rule, keeping the face index in step: idface changes only when Distance
        /// changes.
        /// </summary>
        public static void CheckDistance(ref float? Distance, float? DistanceCurrent, ref int idface, int idfaceCurrent)
        {
            if (DistanceCurrent.HasValue)
            {
                if (!Distance.HasValue) { idface = idfaceCurrent; Distance = DistanceCurrent; }
                else
                {
                    if (Distance > DistanceCurrent)
                    {
                        Distance = DistanceCurrent;
                        idface = idfaceCurrent;
                    }
                }
            }
        }

        /// <summary>
        /// Finds where the line through P1 and P2 crosses the rectangle's edges, with the roles of
        /// the selection method reversed: the plane is built on each edge and the ray runs along
        /// P1→P2. PointOut1 is the first crossing in the order bottom, left, top, right, and
        /// PointOut2 is a second crossing that must differ from it.
        /// </summary>
        public static bool CheckIfLineIntersectRectangleView(Vector3 P1, Vector3 P2, float Xmin, float Xmax, float Ymin, float Ymax, out Vector3 PointOut1, out Vector3 PointOut2)
        {
            P1.Z = 0;
            P2.Z = 0;//tutto a 0 poiche il Pivot è un quad sul piano ZX
            Vector3 R1, R2, puntoPiano3;
            R1 = new Vector3(Xmin, Ymin, 0);
            R2 = new Vector3(Xmax, Ymin, 0);
            puntoPiano3 = Vector3.UnitZ + R1;
            // The plane holds the edge and the point one unit above its first corner, so it is
            // vertical; only the edge range is checked, not the P1–P2 range.
            bool ret = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut1);
            if (!ret)
            {
                R1 = new Vector3(Xmin, Ymin, 0);
                R2 = new Vector3(Xmin, Ymax, 0);
                puntoPiano3 = Vector3.UnitZ + R1;
                ret = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut1);
                if (!ret)
                {
                    R1 = new Vector3(Xmax, Ymax, 0);
                    R2 = new Vector3(Xmin, Ymax, 0);
                    puntoPiano3 = Vector3.UnitZ + R1;
                    ret = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut1);
                    if (!ret)
                    {
                        R1 = new Vector3(Xmax, Ymax, 0);
                        R2 = new Vector3(Xmax, Ymin, 0);
                        puntoPiano3 = Vector3.UnitZ + R1;
                        ret = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut1);
                    }
                }
            }
            // The second search starts again from the bottom edge and moves on whenever the point
            // found lies within ToleranceNode of PointOut1.
            R1 = new Vector3(Xmin, Ymin, 0);
            R2 = new Vector3(Xmax, Ymin, 0);
            puntoPiano3 = Vector3.UnitZ + R1;
            bool ret2 = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut2);
            // Two crossings closer than ToleranceNode count as the same point.
            float toleranzaPunto = UtilityLibrary.Matematics.Operations.ToleranceNode;
            // Example: a line crossing the left and right edges finds the left crossing for
            // PointOut1. The second search misses the bottom, finds the left crossing again within
            // tolerance, misses the top, and takes the right crossing as PointOut2.
            if (!ret2 || (ret2 && (PointOut1 - PointOut2).Length() < toleranzaPunto))
            {
                R1 = new Vector3(Xmin, Ymin, 0);
                R2 = new Vector3(Xmin, Ymax, 0);
                puntoPiano3 = Vector3.UnitZ + R1;
                ret2 = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut2);

                if (!ret2 || (ret2 && (PointOut1 - PointOut2).Length() < toleranzaPunto))
                {
                    R1 = new Vector3(Xmax, Ymax, 0);
                    R2 = new Vector3(Xmin, Ymax, 0);
                    puntoPiano3 = Vector3.UnitZ + R1;
                    ret2 = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut2);
                    // The right edge is the last candidate; its result is kept without the
                    // distinctness test.
                    if (!ret2 || (ret2 && (PointOut1 - PointOut2).Length() < toleranzaPunto))
                    {
                        R1 = new Vector3(Xmax, Ymax, 0);
                        R2 = new Vector3(Xmax, Ymin, 0);
                        puntoPiano3 = Vector3.UnitZ + R1;
                        ret2 = CheckIfLineIntesectContourLineOfRectangleView(UtilityLibrary.Matematics.Operations.GetPlane(R1, R2, puntoPiano3), R1, R2, P1, P2, out PointOut2);
                    }
                }
            }
            // If either search failed, a warning is logged and PointOut2 is set equal to
            // PointOut1, so callers always get two usable points.
            if (!ret2 || !ret)
            {
                EventLoggerAndDebug.Logger.Log("Warning in ModelOperations>CheckIfLineIntersectRectangleView: non ho trovato il punto di intersezione con il lato della finestra", DebugLevel.I);
                PointOut2 = PointOut1;
            }
            // The return reflects only the first search; a failed second search still returns true
            // with PointOut2 equal to PointOut1.
            return ret;
        }

        /// <summary>
        /// Intersects the ray from P1 toward P2 with the vertical plane through the edge, and
        /// accepts the point when AlignNodes with -1 is positive for the edge R1–R2.
        /// </summary>
        private static bool CheckIfLineIntesectContourLineOfRectangleView(Vector4 Phi, Vector3 R1, Vector3 R2, Vector3 P1, Vector3 P2, out Vector3 PointOut)
        {
            bool ret = false;
            PointOut = Vector3.Zero;
            // The direction P2-P1 is not normalized, and P1 and P2 have already been flattened to
            // Z=0 by the caller.
            Ray rayTemp = new Ray(P1, P2 - P1);
            if (UtilityLibrary.Matematics.Operations.FindIntersectionRayAndPlane(Phi, rayTemp, out PointOut))
            {
                if (UtilityLibrary.Matematics.Operations.AlignNodes(PointOut, R1, R2, -1) > 0)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Questo metodo viene chiamato quando l'utente inserisce nodes e/o riferimenti di linea
        /// </summary>
        /// <param name="collections">le varie collezioni contenenti gli oggetti</param>
        /// <param name="FirstNodeKey">il primo nodo in cui iniziare la riassegnazione in Normal di tutte le quad associate ad essa</param>
        /// <param name="LastNodeKey">l'ultimo nodo predefiniti per la riassegnazione della normals delle quad associate ad essi</param>
        /// <remarks>
        /// Sommo tutti i vettori perpendicolari alle differenti quad connesse ad un nodo (verificare l'orientazione per ciascuna quad del vettore
        /// attraverso la direzione dove insistono i propri vertici, poscia dividere per il numero di direzioni che essa assume)
        /// e porre questa somma come Normal principale per le quad associate a quel dato nodo
        /// </remarks>
        internal static void SetNormals(ModelLibrary.Collections collections, int FirstNodeKey, int LastNodeKey)
        {
            // Makes the normals at each shared node consistent. For every node key from
            // FirstNodeKey to LastNodeKey inclusive that exists, it averages the per-corner
            // normals of the connected quads and vertices after flipping them to one side. It then
            // writes the average back to each element, flipped again to that element's own side,
            // and marks each element with SetNormalUser.
            for (int k = FirstNodeKey; k <= LastNodeKey; k++)
            {
                // The range may contain gaps; missing keys are skipped.
                if (collections.Nodes.Collection.ContainsKey(k))
                {
                    Objects.Node node = collections.Nodes.Get(k).GetAs<Objects.Node>();
                    Vector3 normal = new Vector3();
                    // The first connected normal fixes the reference side; every later normal is
                    // added when it points the same way (dot > 0) and subtracted otherwise.
                    bool first = true;
                    foreach (var i in node.QuadConnected)
                    {
                        if (collections.Quads.Collection.ContainsKey(i))
                        {
                            Objects.Quad quad = collections.Quads.Get(i).GetAs<Objects.Quad>();
                            int j = Array.IndexOf<int>(quad.NodeKeys, node.Key);
                            if (first)
                            {
                                // j is the position of this node in the element's NodeKeys, so
                                // Normal[j] is the element's normal at this corner.
                                normal += quad.Normal[j];
                                first = false;
                            }
                            else
                                if (Vector3.Dot(quad.Normal[j], normal) > 0)
                            {
                                // Example: corner normals (0,0,1) and (0,0,-1). The first sets
                                // (0,0,1), the second has a negative dot and is subtracted, giving
                                // (0,0,2).
                                normal += quad.Normal[j];
                            }
                            else
                            {
                                normal -= quad.Normal[j];
                            }
                        }
                    }

                    // Vertices continue the same sum, so quads and vertices meeting at a node
                    // share one normal.
                    foreach (var i in node.VertexConnected)
                    {
                        if (collections.Vertices.Collection.ContainsKey(i))
                        {
                            Objects.Vertex vertex = collections.Vertices.Get(i).GetAs<Objects.Vertex>();
                            int j = Array.IndexOf<int>(vertex.NodeKeys, node.Key);
                            if (first)
                            {
                                normal += vertex.Normal[j];
                                first = false;
                            }
                            else
                                if (Vector3.Dot(vertex.Normal[j], normal) > 0)
                            {
                                normal += vertex.Normal[j];
                            }
                            else
                            {
                                normal -= vertex.Normal[j];
                            }
                        }
                    }
                    // The division uses the number of connected keys, including keys missing from
                    // the collections; after Normalize only the direction matters. A node with no
                    // connections gets a zero vector here, but no element receives it.
                    normal /= node.QuadConnected.Count() + node.VertexConnected.Count();
                    // Continuing the example, (0,0,2)/2 = (0,0,1), which is already unit length.
                    normal.Normalize();

                    foreach (var i in node.QuadConnected)
                    {
                        if (collections.Quads.Collection.ContainsKey(i))
                        {
                            Objects.Quad quad = collections.Quads.Get(i).GetAs<Objects.Quad>();
                            int j = Array.IndexOf<int>(quad.NodeKeys, node.Key);
                            // Each element keeps its own orientation: the shared normal is stored
                            // as it is when it agrees, and negated otherwise. In the example the
                            // first quad gets (0,0,1) and the second (0,0,-1).
                            if (Vector3.Dot(quad.Normal[j], normal) > 0)
                            {
                                quad.Normal[j] = normal;
                            }
                            else
                            {
                                quad.Normal[j] = -normal;
                            }
                            // SetNormalUser is called after each quad's corner is written.
                            quad.SetNormalUser();
                        }
                    }

                    foreach (var i in node.VertexConnected)
                    {
                        if (collections.Vertices.Collection.ContainsKey(i))
                        {
                            Objects.Vertex vertex = collections.Vertices.Get(i).GetAs<Objects.Vertex>();
                            int j = Array.IndexOf<int>(vertex.NodeKeys, node.Key);
                            if (Vector3.Dot(vertex.Normal[j], normal) > 0)
                            {
                                vertex.Normal[j] = normal;
                            }
                            else
                            {
                                vertex.Normal[j] = -normal;
                            }
                            vertex.SetNormalUser();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Prepares the model before the solver window opens. Selection and temporary nodes are
        /// always cleared, and an unlocked model is also checked, remeshed and given default model
        /// points. It returns false only when model points cannot be added, and a locked model
        /// always returns true.
        /// </summary>
        public static bool PrepareSolverWindowOpen(ref ModelLibrary.Collections Collections, string _pathSessionDir, string resultsDirectory, bool IsLocked)
        {
            ModelSelector.DeSelect();
            ModelDesigner.ClearTempNodes();
            // A locked model already holds its computational data, so the checks and the rebuild
            // are skipped.
            if (!IsLocked)
            {
                NodeCOperations.CheckNodeCDefinition(Collections);
                // The update runs between the two NodeC checks, so CheckNodeCDefinition2 sees the
                // regenerated computational model.
                ModelOperations.UpdateComputationalModel();
                NodeCOperations.CheckNodeCDefinition2(Collections);
                CheckInternalConstraintDefinition(Collections);
                // TryAddDefaultModelPoints gets the message to show when the model is empty or has
                // no model points; on failure the analyses are not updated and the caller gets
                // false.
                if (!ModelPointOperations.TryAddDefaultModelPoints(ref Collections, "Unable to execute analyses because there aren't model points defined or model is empty", IsLocked, resultsDirectory)) return false;
                ModelPointOperations.UpdateAllAnalysis(Collections);
            }
            return true;
        }

        /// <summary>
        /// Checks master/slave internal constraints on every quad, vertex and solid.
        /// </summary>
        private static void CheckInternalConstraintDefinition(ModelLibrary.Collections Collections)
        {
            // CHECK CONSTRAINT CHILD/MASTER DEFINITION
            foreach (var item in Collections.Quads.Collection.Values)
                CheckInternalConstraintElementDefinition(Collections, item);
            foreach (var item in Collections.Vertices.Collection.Values)
                CheckInternalConstraintElementDefinition(Collections, item);
            foreach (var item in Collections.Solids.Collection.Values)
                CheckInternalConstraintElementDefinition(Collections, item);
        }

        /// <summary>
        /// A slave whose master cannot be found by key and type is reported in a message box and
        /// loses its constraint. Elements that are not slaves are left untouched.
        /// </summary>
        private static void CheckInternalConstraintElementDefinition(ModelLibrary.Collections Collections, Element q)
        {
            // CHECK CONSTRAINT CHILD/MASTER DEFINITION
            if (q.IsSlave() && Collections.TryGetElement(q.MasterElementKey, q.MasterElementType) == null)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Unable to apply internal constraint for " + q.TypeElem.ToString() + " element "
                    + q.Name + " because it's missing master element: " + q.MasterElementType.ToString() + " " + q.MasterElementKey + ". The internal constraint will be deleted",
                    UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0d, 0d);
                // Setting MasterElementType to None and the key to 0 is how the constraint is
                // removed.
                q.MasterElementType = UtilityLibrary.Tipi.ElementTypeEnum.None; q.MasterElementKey = 0;
            }
        }

        /// <summary>
        /// Setto i dati di default se smetto Editabilità
        /// </summary>
        /// <param name="collections">la collezione di tutti gli oggetti</param>
        public static void UnlockModel(ref ModelLibrary.Collections collections)
        {
            // Pulizia vecchi INTERFACES & Mixed Formulation
            foreach (var q in collections.Interfaces.Collection.Values)
            { ModelManagement.ComputationalElementsOperations.GroupObjectOperations.DeleteFromElementKeys(UtilityLibrary.DefaultValues.PathSessionDir, collections, q); }

            // The interface groups were removed above while collections.Interfaces still held
            // them. Now every quad, fiber, solid and vertex has its per-side interface lists
            // cleared, skipping null entries.
            foreach (var q in collections.Quads.Collection.Values)
            {
                for (int i = 0; i < q.Interfaces.Count(); i++)
                {
                    if (q.Interfaces[i] != null)
                        q.Interfaces[i].Clear();
                }
            }
            foreach (var q in collections.Fibers.Collection.Values)
            {
                for (int i = 0; i < q.Interfaces.Count(); i++)
                {
                    if (q.Interfaces[i] != null)
                        q.Interfaces[i].Clear();
                }
            }
            // NodeBC interface entries are integer slots, so they are reset to 0 instead of
            // cleared.
            foreach (var q in collections.NodeBC.Collection.Values)
            {
                for (int i = 0; i < q.Interfaces.Count(); i++)
                {
                    q.Interfaces[i] = 0;
                }
            }
            foreach (var q in collections.Solids.Collection.Values)
            {
                for (int i = 0; i < q.Interfaces.Count(); i++)
                {
                    if (q.Interfaces[i] != null)
                        q.Interfaces[i].Clear();
                }
            }
            foreach (var q in collections.Vertices.Collection.Values)
            {
                for (int i = 0; i < q.Interfaces.Count(); i++)
                {
                    if (q.Interfaces[i] != null)
                        q.Interfaces[i].Clear();
                }
            }
            // Frames keep interface keys in a single list, which may be null.
            foreach (var q in collections.Frames.Collection.Values)
            {
                if (q.InterfaceKeys != null)
                    q.InterfaceKeys.Clear();
            }

            // The interface collections are cleared only after every reference to them has been
            // removed from the elements above.
            collections.Interfaces.Clear();
            collections.InterfacesMF.Clear();
            collections.FrameSections.Clear();

            //deseleziono le interfacce
            ModelSelector.CollectionsIndirectSelected.Clear();

            // Remove isolated NODES
            List<int> nodesUsed = collections.GetKeysNodesUsed();
            // A node is removed when its key is not in GetKeysNodesUsed, which runs after the
            // interface cleanup above. Example: with nodes {1,2,3} of which only 1 and 2 are used,
            // node 3 is deleted.
            List<int> nodesToDelete = collections.Nodes.Collection.Keys.AsParallel().Where(x => !nodesUsed.Contains(x)).ToList();
            // The NodeC items attached to those nodes are collected before any node is removed,
            // because they are matched by NodeKey against the list to delete.
            List<NodeC> nodeCToDelete = collections.NodeC.Collection.Values.AsParallel().Where(x => nodesToDelete.Contains(x.NodeKey)).ToList();
            foreach (int key in nodesToDelete) { collections.Nodes.RemoveByKey(key); }
            foreach (NodeC nc in nodeCToDelete) { collections.NodeC.RemoveByKey(nc.Key); }

            // Remuove marked analysis to be recovered/excuted (if exist)
            foreach (Analysis Q in collections.Analyses.Values)
            {
                foreach (var A in Q.States.Values)
                {
                    // Every state of every analysis is reset to not executed and not to be
                    // executed.
                    A.SetNotExecutedNotToBeExecuted();
                }
            }
            // The lock flag is cleared on the singleton, whichever collections were passed in.
            ModelLibrary.Model.GetIstance().IsLocked = false;
        }

        #region IsGeometryCustomizedManager
        /// <summary>
        /// Applies default geometry for element kinds whose shape depends on other settings. Domes,
        /// drums, barrel vaults and arches are reset only when IsGeometryCustomized is false.
        /// Geometry panels are always reset. Other kinds are left unchanged.
        /// </summary>
        public static void IsGeometryCustomizedManager(ModelLibrary.Collections collections, Element e)
        {
            bool update = false;
            // Events are suspended while the defaults are written, then resumed before the method
            // ends.
            Element.SuspendEvents = true;
            switch (e.TypeElem)
            {
                case ElementTypeEnum.Dome:
                    if (!e.IsGeometryCustomized)
                    { DomeOperations.SetDefaultValues((Objects.Dome)e); }
                    break;
                case ElementTypeEnum.Drum:
                    if (!e.IsGeometryCustomized)
                    { DrumOperations.SetDefaultValues((Objects.Drum)e); }
                    break;
                case ElementTypeEnum.GeometryPanel:
                    // Unlike the other kinds, panels get SetDefaultValues even when their geometry
                    // is customized.
                    GeometryPanelOperations.SetDefaultValues(collections, (Objects.GeometryPanel)e);
                    break;
                case ElementTypeEnum.BarrelVault:
                    if (!e.IsGeometryCustomized)
                    { BarrelVaultOperations.SetDefaultValues((Objects.BarrelVault)e); }
                    break;
                case ElementTypeEnum.Arch:
                    if (!e.IsGeometryCustomized)
                    { ArchOperations.SetDefaultValues(collections, (Objects.Arch)e); }
                    break;
            }
            Element.SuspendEvents = false;
            if (update)
            {
                GeometryLineRestraintOperations.SetAllGeometryModified(collections);
                UpdateComputationalModel();
            }
        }
        #endregion

        #region IsGeometryModifiedManager
        /// <summary>
        /// Reacts to a geometry edit on one element and, unless SuspendUpdateModel is true, raises
        /// the computational update. Node edits rebuild the geometry frames of every selected node.
        /// Geometry objects refresh the restraint lookup of their quads and vertices. Openings flag
        /// their parent panel or drum as modified. Any exception is caught and discarded.
        /// </summary>
        public static void IsGeometryModifiedManager(ModelLibrary.Collections Collections, Element element, bool SuspendUpdateModel = false)
        {
            try
            {
                List<int> quadKeys;
                bool update = false;
                switch (element.TypeElem)
                {
                    case ElementTypeEnum.Node:
                        // With SuspendUpdateModel true a node edit does nothing at all, because
                        // all of its work sits inside this check.
                        if (!SuspendUpdateModel)
                        {
                            Element.SuspendEvents = true;
                            // This loops over every directly selected node, not only the element
                            // passed in.
                            foreach (var item in ModelSelector.CollectionsDirectSelected.Nodes.Collection.Values)
                            {
                                {
                                    Objects.Node n = item;
                                    // Each geometry frame connected to the node has its geometry
                                    // and then its rigid link recomputed.
                                    foreach (var key in n.GeometryFrameConnected)
                                    {
                                        Objects.GeometryFrame g = Collections.GeometryFrames.Get(key).GetAs<Objects.GeometryFrame>();
                                        GeometryFrameOperations.SetGeometry(Collections, g);
                                        GeometryFrameOperations.SetRigidLink(ref Collections, g);
                                    }
                                    // The node's own update runs after its frames have been
                                    // rebuilt.
                                    NodeOperations.IsGeometryModified(Collections, item);
                                }
                            }
                            // This sets SuspendEvents to false whatever its value was on entry, so
                            // a caller that suspended events has them resumed here.
                            Element.SuspendEvents = false;
                            update = true;
                        }
                        break;
                    case ElementTypeEnum.GeometryFrame:
                    case ElementTypeEnum.OpeningFrame:
                    case ElementTypeEnum.GeometryLineRestraint:
                    case ElementTypeEnum.GeometryPointRestraint:
                    case ElementTypeEnum.GeometryPanel:
                    case ElementTypeEnum.BarrelVault:
                    case ElementTypeEnum.Drum:
                    case ElementTypeEnum.Dome:
                    case ElementTypeEnum.SpecchioVault:
                    case ElementTypeEnum.CloisterVault:
                    case ElementTypeEnum.Arch:
                    case ElementTypeEnum.CrossVault:
                    case ElementTypeEnum.DomicalVault:
                    case ElementTypeEnum.SurfaceRestraint:
                    case ElementTypeEnum.GeometrySlab:
                    case ElementTypeEnum.Solid:
                        // update is set early but cleared further down when SuspendUpdateModel is
                        // true.
                        update = true;
                        //Operazioni sui quad
                        if (element.GetQuadKeysList() != null)
                        {
                            // Each quad of the element searches for a nearby restraint. This step
                            // runs even when the update is suspended.
                            quadKeys = element.GetQuadKeysList();
                            for (int i = 0; i < quadKeys.Count(); i++)
                            {
                                Objects.Quad.FindNearRestraint(quadKeys[i]);
                            }
                        }
                        //operazioni sui vertici
                        if (element.GetVertexKeysList() != null)
                        {
                            // The vertex keys are copied to a new list before the loop.
                            var vertexKeys = element.GetVertexKeysList().ToList();
                            for (int i = 0; i < vertexKeys.Count(); i++)
                            {
                                VertexOperations.FindNearRestraint(Collections, vertexKeys[i]);
                            }
                        }
                        // The remaining steps change other selected objects, so they run only for
                        // an unsuspended edit.
                        if (!SuspendUpdateModel)
                        {
                            bool modified = false;
                            // Rigid links and the slab flags are touched only in the Participation
                            // torsional model.
                            if (ModelLibrary.Model.TorsionalModel == UtilityLibrary.Tipi.TypeModelTorsionEnum.Participation)
                            {
                                foreach (var item in ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection.Values)
                                {
                                    GeometryFrameOperations.SetRigidLink(ref Collections, item);
                                    if (item.IsGeometryModified)
                                    {
                                        modified = true;
                                    }
                                }
                                // Any edit that is not to a geometry frame marks the selected
                                // slabs as modified in this model; a frame edit does so only when
                                // a selected frame is flagged as modified.
                                if (element.TypeElem != ElementTypeEnum.GeometryFrame)
                                {
                                    modified = true;
                                }
                                if (modified)
                                {
                                    foreach (var item in ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection.Values)
                                    {
                                        item.IsGeometryModified = true;
                                    }
                                }

                            }
                            // Selected panels always get their default values back after a
                            // geometry edit.
                            foreach (var item in ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection.Values)
                            {
                                GeometryPanelOperations.SetDefaultValues(Collections, item);
                            }
                            // Every point restraint in the model is flagged as modified, not just
                            // the selected ones.
                            foreach (var item in Collections.GeometryPointRestraints.Collection.Values)
                            {
                                item.IsGeometryModified = true;
                            }
                        }
                        break;
                    case ElementTypeEnum.Opening:
                        {//L'apertura deve resettare il pannello e/o la lunetta che l'ha generata, o meglio forzare la generazione.
                            var opening = element.GetAs<Opening>();
                            // Only GeometryPanel and Drum parents are flagged; openings with other
                            // parent types still set update.
                            switch (opening.ParentTypeElement)
                            {
                                case ElementTypeEnum.GeometryPanel:
                                    Collections.GeometryPanels.Get(opening.ParentKey).IsGeometryModified = true;
                                    break;
                                case ElementTypeEnum.Drum:
                                    Collections.Drums.Get(opening.ParentKey).IsGeometryModified = true;
                                    break;
                            }
                            update = true;
                        }
                        break;
                }
                // SuspendUpdateModel overrides every branch, so a suspended call never raises the
                // update event.
                if (SuspendUpdateModel) { update = false; }
                if (update)
                {
                    // Raises UpdateComputationalModelEvent once, after all flags above are set.
                    ModelOperations.UpdateComputationalModel();
                }
            }
            catch (Exception eC) { }
        }
        #endregion

        /// <summary>
        /// Writes the element back into its collection under its own key, for undo. Only NodeC,
        /// Node, GeometryPanel and BarrelVault are handled; other types are ignored.
        /// </summary>
        internal static void UpdateElementInCollection(ref ModelLibrary.Collections Collections, Objects.BaseObject _oldElement)
        {
            switch (_oldElement.TypeElem)
            {
                case UtilityLibrary.Tipi.ElementTypeEnum.NodeC:
                    // NodeC and Node updates lock on their collection object.
                    lock (Collections.NodeC) { Collections.NodeC.Update(_oldElement.Key, _oldElement as Objects.ComputationalElements.NodeC); }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Node:
                    lock (Collections.Nodes) { Collections.Nodes.Update(_oldElement.Key, _oldElement as Objects.Node); }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometryPanel:
                    Collections.GeometryPanels.Update(_oldElement.Key, _oldElement as Objects.GeometryPanel);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.BarrelVault:
                    Collections.BarrelVaults.Update(_oldElement.Key, _oldElement as Objects.BarrelVault);
                    break;
            }
        }

        /// <summary>
        /// Nel caso in cui non fosse stato selezionato l'elemento padre
        /// e avessi degli elementi da riaggiungere alla collection in fase di ripristino delle azioni
        /// (undo)
        /// </summary>
        /// <param name="Collections"></param>
        /// <param name="_oldElement"></param>
        internal static void DeleteElementInCollection(ref ModelLibrary.Collections Collections, Objects.BaseObject _oldElement, bool saveOnDB, Objects.Object.UndoElement undoEl)
        {
            // Each type is sent to its own delete routine, with these exceptions. Node and NodeC
            // go to the indirect-selection helpers instead of a delete call. LineReference is
            // removed by key. Quad and Slab use their own Delete methods. saveOnDB is used only
            // for surface restraints, and undoEl only for panels and openings.
            switch (_oldElement.TypeElem)
            {

                case UtilityLibrary.Tipi.ElementTypeEnum.NodeC:
                    // GeometryPanel and BarrelVault deletes, like these two, run under a lock on
                    // their collection; the other types do not lock.
                    lock (Collections.NodeC) { ModelManagement.ComputationalElementsOperations.NodeCOperations.AddNodeCInCollectionsIndirectSelected(Collections, _oldElement as Objects.ComputationalElements.NodeC, _oldElement.TypeElem); }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Node:
                    lock (Collections.Nodes) { NodeOperations.AddNodeInCollectionsIndirectSelected(Collections, _oldElement as Objects.Node); }
                    break;
                // Line references are removed directly by key, without any further cleanup.
                case UtilityLibrary.Tipi.ElementTypeEnum.LineReference:
                    Collections.LineReferences.RemoveByKey(_oldElement.Key);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometryFrame:
                    GeometryFrameOperations.Delete(Collections, _oldElement as Objects.GeometryFrame);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometrySlab:
                    GeometrySlabOperations.Delete(Collections, _oldElement as Objects.GeometrySlab, null);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometryLineRestraint:
                    GeometryLineRestraintOperations.Delete(Collections, _oldElement as Objects.GeometryLineRestraint);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometryPointRestraint:
                    GeometryPointRestraintOperations.Delete(Collections, _oldElement as Objects.GeometryPointRestraint);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.GeometryPanel:
                    lock (Collections.GeometryPanels) { GeometryPanelOperations.Delete(Collections, _oldElement as Objects.GeometryPanel, undoEl); }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.BarrelVault:
                    lock (Collections.BarrelVaults) { BarrelVaultOperations.Delete(Collections, _oldElement as Objects.BarrelVault); }
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Drum:
                    DrumOperations.Delete(Collections, _oldElement as Objects.Drum);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Dome:
                    DomeOperations.Delete(Collections, _oldElement as Objects.Dome);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Opening:
                    OpeningOperations.Delete(Collections, _oldElement as Objects.Opening, undoEl);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.SpecchioVault:
                    SpecchioVaultOperations.Delete(Collections, _oldElement as Objects.SpecchioVault);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.CloisterVault:
                    CloisterVaultOperations.Delete(Collections, _oldElement as Objects.CloisterVault);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Arch:
                    ArchOperations.Delete(Collections, _oldElement as Objects.Arch);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.CrossVault:
                    CrossVaultOperations.Delete(Collections, _oldElement as Objects.CrossVault);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.DomicalVault:
                    DomicalVaultOperations.Delete(Collections, _oldElement as Objects.DomicalVault);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.SurfaceRestraint:
                    SurfaceRestraintOperations.Delete(Collections, _oldElement as Objects.SurfaceRestraint, saveOnDB);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Quad:
                    (_oldElement as Objects.Quad).Delete(null);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Vertex:
                    VertexOperations.Delete(Collections, _oldElement as Objects.Vertex);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Slab:
                    _oldElement.Delete(Collections, null);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Truss:
                    TrussOperations.Delete(Collections, _oldElement as Objects.Truss);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Frame:
                    FrameOperations.Delete(_oldElement as Objects.Frame);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Solid:
                    SolidOperations.Delete(Collections, _oldElement as Objects.Solid);
                    break;
                case UtilityLibrary.Tipi.ElementTypeEnum.Link:
                    LinkOperations.Delete(Collections, _oldElement as Objects.ComputationalElements.Link);
                    break;
            }
            // Runs after every type, including types with no case above.
            ModelSelector.TryDeleteNode(Collections, true, true);
        }

        /// <summary>
        /// Returns the element's top height for vault loads, or 0 when that call throws for any
        /// reason.
        /// </summary>
        public static Single GetZtopVaultLoad(ModelLibrary.Collections Collections, Objects.Element GE)
        {
            try
            {
                return GE.GetTopHeightVaultLoad();
            }
            catch { return 0; }
        }

        /// <summary>
        /// Same rule for the bottom height: any exception gives 0.
        /// </summary>
        public static Single GetZbotVaultLoad(ModelLibrary.Collections Collections, Objects.Element GE)
        {
            try
            {
                return GE.GetBotHeightVaultLoad();
            }
            catch { return 0; }
        }

        /// <summary>
        /// Draws a vault load as a translucent volume. Every quad or vertex of the element whose
        /// corners all lie between Zbot and Ztop, within ToleranceNode, gets a lid at Ztop and side
        /// walls down to its own corners, moved half a thickness along the corner normals.
        /// Afterwards the entries at the lowest height found are given their walls once more.
        /// </summary>
        public static void DrawVaultLoad(ref GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera,
            ModelLibrary.Collections Collections, Objects.Element g, Objects.Loads.VaultLoadElement l,
            Color BodyColor, float Alpha, Color ColorBorder, float ThicknessBorder, int IdLoadCondition)
        {
            // Nothing is drawn when vault loads are hidden.
            if (!ModelDrawer.VaultLoadSettings.IsVisible)
            { return; }
            float Ztop = ModelOperations.GetZtopVaultLoad(Collections, g);
            float Zbot = ModelOperations.GetZbotVaultLoad(Collections, g);
            // Zminor starts at Ztop and can only decrease, since each element in range lowers it
            // to its own minimum.
            float Zminor = Ztop;
            List<KeyValuePair<int, float>> quad_z = new List<KeyValuePair<int, float>>();
            List<KeyValuePair<int, float>> vertex_z = new List<KeyValuePair<int, float>>();
            //disegno la superficie più bassa
            {//traccio solo i Quad relativi alle selezione associate alla volta
                // The element may itself be a quad, itself a vertex, or a geometry object whose
                // quad and vertex keys are drawn in turn, vertices first.
                Objects.Quad qu = g as Objects.Quad;
                if (qu != null)
                {
                    quad_iter(qu);
                }
                else
                {
                    Objects.Vertex ve = g as Objects.Vertex;
                    if (ve != null)
                    {
                        vertex_iter(ve);
                    }
                    else
                    {
                        // Child keys are read straight from the collections; either list may be
                        // null, which skips that kind.
                        List<int> quadKeys = g.GetQuadKeysList();
                        List<int> vertexKeys = g.GetVertexKeysList();
                        if (vertexKeys != null)
                        {
                            foreach (var k in vertexKeys)
                            {
                                Objects.Vertex v = Collections.Vertices.Collection[k].GetAs<Objects.Vertex>();
                                vertex_iter(v);
                            }
                        }
                        if (quadKeys != null)
                        {
                            foreach (var k in quadKeys)
                            {
                                Objects.Quad q = Collections.Quads.Collection[k].GetAs<Objects.Quad>();
                                quad_iter(q);
                            }
                        }
                        quadKeys = null;
                        vertexKeys = null;
                    }
                }
            }
            // Only entries whose minimum height equals the lowest height, within ToleranceNode,
            // are redrawn.
            foreach (var item in quad_z.Where(x => Math.Abs(x.Value - Zminor) < UtilityLibrary.Matematics.Operations.ToleranceNode))
            {
                Quad q = Collections.Quads.Collection[item.Key].GetAs<Objects.Quad>();
                Vector3[] Patch = new Vector3[4];
                Vector3[] Patch2 = new Vector3[4];
                for (int i = 0; i < 4; i++)
                {
                    Patch[i] = Collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point;
                    // Same half-thickness offset along the corner normal as in the first pass, so
                    // the walls match.
                    Patch[i] += q.Normal[i] * 0.5f * q.Thickness[i];
                    Patch2[i] = Patch[i];
                    Patch2[i].Z = Ztop;
                }
                for (int i = 0; i < 4; i++)
                {
                    int j = (i + 1) == 4 ? 0 : (i + 1);
                    // Each wall is drawn once in each winding order.
                    XNALibrary.Geometry.Patch.Draw(Patch[i], Patch[j], Patch2[j], Patch2[i], BodyColor, Alpha);
                    XNALibrary.Geometry.Patch.Draw(Patch2[i], Patch2[j], Patch[j], Patch[i], BodyColor, Alpha);
                }
            }
            foreach (var item in vertex_z.Where(x => Math.Abs(x.Value - Zminor) < UtilityLibrary.Matematics.Operations.ToleranceNode))
            {
                Vertex v = Collections.Vertices.Collection[item.Key].GetAs<Objects.Vertex>();
                Vector3[] Patch = new Vector3[3];
                Vector3[] Patch2 = new Vector3[3];
                for (int i = 0; i < 3; i++)
                {
                    Patch[i] = Collections.Nodes.Get(v.NodeKeys[i]).GetAs<Objects.Node>().Point;
                    Patch[i] += v.Normal[i] * 0.5f * v.Thickness[i];
                    Patch2[i] = Patch[i];
                    Patch2[i].Z = Ztop;
                }
                for (int i = 0; i < 3; i++)
                {
                    int j = (i + 1) == 3 ? 0 : (i + 1);
                    XNALibrary.Geometry.Patch.Draw(Patch[i], Patch[j], Patch2[j], Patch2[i], BodyColor, Alpha);
                    XNALibrary.Geometry.Patch.Draw(Patch2[i], Patch2[j], Patch[j], Patch[i], BodyColor, Alpha);
                }
            }
            quad_z = null;
            vertex_z = null;

            // disegna le pareti verticali di un quad compreso tra Zbot e Ztop e ne registra la quota minima
            void quad_iter(Objects.Quad quad)
            {
                // inRange starts true and is ANDed for every corner, so a single corner outside
                // the band excludes the whole quad. Example: with Zbot 3 and Ztop 5, corners at z
                // 3, 3, 4, 4 pass, while one corner at z 5.2 rejects the quad.
                bool inRange = true;
                Vector3[] bottom = new Vector3[4];
                Vector3[] top = new Vector3[4];
                for (int n = 0; n < 4; n++)
                {
                    bottom[n] = Collections.Nodes.Get(quad.NodeKeys[n]).GetAs<Objects.Node>().Point;
                    // The band is tested on the node point before the thickness offset, so the
                    // offset surface can end slightly outside it.
                    inRange &= Zbot - UtilityLibrary.Matematics.Operations.ToleranceNode <= bottom[n].Z && bottom[n].Z <= Ztop + UtilityLibrary.Matematics.Operations.ToleranceNode;
                    bottom[n] += quad.Normal[n] * 0.5f * quad.Thickness[n];
                    top[n] = bottom[n];
                    // Each top corner sits straight above its offset bottom corner, at height
                    // Ztop.
                    top[n].Z = Ztop;
                }
                if (inRange)
                {
                    // zMin is taken from the offset corners, so the recorded height includes the
                    // half thickness.
                    float zMin = bottom.Min(x => x.Z);
                    Zminor = Math.Min(Zminor, zMin);
                    quad_z.Add(new KeyValuePair<int, float>(quad.Key, zMin));
                    // The lid at Ztop is drawn with the true flag, the same call used for every
                    // full face in this class.
                    XNALibrary.Geometry.Patch.Draw(ref top, BodyColor, Alpha, true);
                    for (int n = 0; n < 4; n++)
                    {
                        int next = (n + 1) == 4 ? 0 : (n + 1);
                        XNALibrary.Geometry.Patch.Draw(bottom[n], bottom[next], top[next], top[n], BodyColor, Alpha);
                        XNALibrary.Geometry.Patch.Draw(top[n], top[next], bottom[next], bottom[n], BodyColor, Alpha);
                    }
                }
            }

            // disegna le pareti verticali di un vertex compreso tra Zbot e Ztop e ne registra la quota minima
            void vertex_iter(Objects.Vertex vertex)
            {
                // Same procedure as for quads, with three corners.
                bool inRange = true;
                Vector3[] bottom = new Vector3[3];
                Vector3[] top = new Vector3[3];
                for (int n = 0; n < 3; n++)
                {
                    bottom[n] = Collections.Nodes.Get(vertex.NodeKeys[n]).GetAs<Objects.Node>().Point;
                    inRange &= Zbot - UtilityLibrary.Matematics.Operations.ToleranceNode <= bottom[n].Z && bottom[n].Z <= Ztop + UtilityLibrary.Matematics.Operations.ToleranceNode;
                    bottom[n] += vertex.Normal[n] * 0.5f * vertex.Thickness[n];
                    top[n] = bottom[n];
                    top[n].Z = Ztop;
                }
                if (inRange)
                {
                    float zMin = bottom.Min(x => x.Z);
                    Zminor = Math.Min(Zminor, zMin);
                    vertex_z.Add(new KeyValuePair<int, float>(vertex.Key, zMin));
                    XNALibrary.Geometry.Patch.Draw(ref top, BodyColor, Alpha, true);
                    for (int n = 0; n < 3; n++)
                    {
                        int next = (n + 1) == 3 ? 0 : (n + 1);
                        XNALibrary.Geometry.Patch.Draw(bottom[n], bottom[next], top[next], top[n], BodyColor, Alpha);
                        XNALibrary.Geometry.Patch.Draw(top[n], top[next], bottom[next], bottom[n], BodyColor, Alpha);
                    }
                }
            }
        }

        /// <summary>
        /// Draws an area load for one load condition. Nothing is drawn when area loads are hidden
        /// or the load's template is missing. A load with no Points is drawn over the element's
        /// surface (a quad by itself, any other element through its quads and vertices). A load
        /// with Points is drawn as a vehicle box.
        /// </summary>
        public static void DrawLoadArea(ref GraphicsDevice _dev,
            ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections,
            Objects.Element g, Objects.Loads.AreaLoadElement l, Objects.Loads.VaultLoadElement vaultLoad,
            Color myColor, float Alpha, Color ColorBorder, float ThicknessBorder, int IdLoadCondition)
        {
            if (!ModelDrawer.AreaLoadSettings.IsVisible)
            { return; }
            if (!Collections.Templates.ContainsKey(l.IdLoadTemplate))
            { return; }
            Objects.Loads.LoadTemplate ltV = null;
            // The vault load template is optional; when given, DrawLoadAreaPatch takes its base
            // height from the vault load top instead of the vault top.
            if (vaultLoad != null)
            {
                if (Collections.Templates.ContainsKey(vaultLoad.IdLoadTemplate))
                {
                    ltV = (Objects.Loads.LoadTemplate)Collections.Templates[vaultLoad.IdLoadTemplate];
                }
            }
            Objects.Loads.LoadTemplate ltA = null;
            if (Collections.Templates.ContainsKey(l.IdLoadTemplate))
            {
                ltA = (Objects.Loads.LoadTemplate)Collections.Templates[l.IdLoadTemplate];
            }
            if (ltA != null)
            {
                // Only the template items of the requested load condition are drawn; each one is
                // drawn separately, so several items stack on the same surface.
                var ltI = ltA.LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition);
                if (l.Points == null)
                {
                    if (g is Objects.Quad)
                    {
                        Objects.Quad q = g.GetAs<Objects.Quad>();
                        foreach (var lti in ltI)
                        {
                            Vector3 LoadDir = g.GetLoadDirection((UtilityLibrary.Tipi.ElementLoadDirectionEnum)lti.IdLoadDirection, lti.DirX, lti.DirY, lti.DirZ);
                            // The load value is scaled by the area load display factor.
                            float valLoad = lti.LoadValue * ModelDrawer.GetScaleFactorLoadArea();
                            // The sign is moved into the corner order: a negative value passes
                            // order 0,1,2,3 with the value as it is, and a positive value passes
                            // order 3,2,1,0 with the value negated, so the value passed is never
                            // positive.
                            if (valLoad < 0)
                            {
                                q.DrawLoadAreaPatch(myColor, Alpha, ColorBorder, ThicknessBorder, 0, 1, 2, 3, valLoad, LoadDir, lti, ltV);
                            }
                            else
                            {
                                // Example: LoadValue 2 with scale 0.5 gives 1, so the order
                                // 3,2,1,0 is passed with -1.
                                q.DrawLoadAreaPatch(myColor, Alpha, ColorBorder, ThicknessBorder, 3, 2, 1, 0, -valLoad, LoadDir, lti, ltV);
                            }
                        }
                    }
                    else
                    {
                        // Non-quad elements go through this class's DrawLoadAreaPatch, which uses
                        // the same order and sign convention.
                        foreach (var lti in ltI)
                        {
                            Vector3 LoadDir = g.GetLoadDirection((UtilityLibrary.Tipi.ElementLoadDirectionEnum)lti.IdLoadDirection, lti.DirX, lti.DirY, lti.DirZ);
                            float valLoad = lti.LoadValue * ModelDrawer.GetScaleFactorLoadArea();
                            if (valLoad < 0)
                            {
                                DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha,
                                    ColorBorder, ThicknessBorder, 0, 1, 2, 3, valLoad, LoadDir, lti, ltV);
                            }
                            else
                            {
                                DrawLoadAreaPatch(ref _dev, ref _camera, ref Collections, g, myColor, Alpha,
                                    ColorBorder, ThicknessBorder, 3, 2, 1, 0, -valLoad, LoadDir, lti, ltV);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var lti in ltI)
                    {
                        Vector3 LoadDir = g.GetLoadDirection((UtilityLibrary.Tipi.ElementLoadDirectionEnum)lti.IdLoadDirection, lti.DirX, lti.DirY, lti.DirZ);
                        float valLoad = lti.LoadValue * ModelDrawer.GetScaleFactorLoadArea();
                        // Loads with explicit Points are drawn as a box from those points,
                        // whatever the element's shape.
                        DrawVehicleAreaLoad(ref _dev, ref _camera, l, myColor, lti);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a vehicle area load as a box over its four points. The lower corners are raised
        /// LoadValue along Z, and the upper corners are raised 2 times the area load scale times
        /// LoadValue. Example: LoadValue 10 and scale 0.1 give lower corners at +10 and upper
        /// corners at +2.
        /// </summary>
        private static void DrawVehicleAreaLoad(ref GraphicsDevice _dev,
            ref XNALibrary.UIDeviceControl.Camera _camera,
            Objects.Loads.AreaLoadElement areaLoad, Color color,
            Objects.Loads.LoadTemplateItem lti)
        {
            float scaleFactorAL = ModelDrawer.GetScaleFactorLoadArea();
            // The offset always follows +Z, whatever the load direction of the template item.
            Vector3 dirVal = lti.LoadValue * Vector3.UnitZ;
            Vector3 p0 = areaLoad.Points[0] + dirVal;
            Vector3 p1 = areaLoad.Points[1] + dirVal;
            Vector3 p2 = areaLoad.Points[2] + dirVal;
            Vector3 p3 = areaLoad.Points[3] + dirVal;
            // Scaling dirVal in place means the upper corners use the scaled offset while the
            // lower corners above keep the unscaled one.
            dirVal *= 2 * scaleFactorAL;
            Vector3 p0Up = areaLoad.Points[0] + dirVal;
            Vector3 p1Up = areaLoad.Points[1] + dirVal;
            Vector3 p2Up = areaLoad.Points[2] + dirVal;
            Vector3 p3Up = areaLoad.Points[3] + dirVal;
            // One array is reused for every face; the points are treated as two pairs, 0–1 and
            // 2–3, with sides 0–2 and 1–3.
            Vector3[] p = new Vector3[4];
            p[0] = p0;
            p[1] = p2;
            p[2] = p2Up;
            p[3] = p0Up;
            XNALibrary.Geometry.Patch.Draw(ref p, color, ModelDrawer.AreaLoadSettings.Alpha, true);
            // The 0–1 and 2–3 sides are each drawn twice, once in each winding, while the 0–2 and
            // 1–3 sides are drawn once.
            p[0] = p1Up;
            p[1] = p3Up;
            p[2] = p3;
            p[3] = p1;
            XNALibrary.Geometry.Patch.Draw(ref p, color, ModelDrawer.AreaLoadSettings.Alpha, true);

            p[0] = p0;
            p[1] = p0Up;
            p[2] = p1Up;
            p[3] = p1;
            XNALibrary.Geometry.Patch.Draw(ref p, color, ModelDrawer.AreaLoadSettings.Alpha, true);
            p[0] = p1;
            p[1] = p1Up;
            p[2] = p0Up;
            p[3] = p0;
            XNALibrary.Geometry.Patch.Draw(ref p, color, ModelDrawer.AreaLoadSettings.Alpha, true);

            p[0] = p3;
            p[1] = p3Up;
            p[2] = p2Up;
            p[3] = p2;
            XNALibrary.Geometry.Patch.Draw(ref p, color, ModelDrawer.AreaLoadSettings.Alpha, true);

            p[0] = p2;
            p[1] = p2Up;
            p[2] = p3Up;
            p[3] = p3;
            XNALibrary.Geometry.Patch.Draw(ref p, color, ModelDrawer.AreaLoadSettings.Alpha, true);
            // The upper face joins the four raised corners in the order 0, 2, 3, 1.
            p[0] = p0Up;
            p[1] = p2Up;
            p[2] = p3Up;
            p[3] = p1Up;
            XNALibrary.Geometry.Patch.Draw(ref p, color, ModelDrawer.AreaLoadSettings.Alpha, true);
        }

        /// <summary>
        /// Draws an area load over an element's vertices and quads. Each corner is offset half a
        /// thickness along its normal, optionally projected onto a base plane, and joined to a copy
        /// moved by the scaled load direction. Both caps, the side walls and an arrow at each
        /// corner are drawn.
        /// </summary>
        private static void DrawLoadAreaPatch(ref GraphicsDevice _dev,
            ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections,
            Objects.Element g, Color BodyColor, float Alpha, Color ColorBorder,
            float ThicknessBorder, int NodeKey1, int NodeKey2, int NodeKey3, int NodeKey4, float LoadValue, Vector3 LoadDir,
            Objects.Loads.LoadTemplateItem ltAreaLoad, Objects.Loads.LoadTemplate ltVaultLoad)
        {
            // Zwork is the base coordinate that projected loads are flattened onto; it stays 0
            // when the load direction is zero.
            float Zwork = 0;
            // The bounding box of the element's nodes supplies the minimum coordinates used for
            // Zwork.
            int[] nodes = g.GetNodeKeysList();
            var xyzMax = Collections.Nodes.Get(nodes.First()).GetAs<Objects.Node>().Point;
            var xyzMin = Collections.Nodes.Get(nodes.First()).GetAs<Objects.Node>().Point;
            foreach (var item in nodes)
            {
                xyzMax = Vector3.Max(xyzMax, Collections.Nodes.Get(item).GetAs<Objects.Node>().Point);
                xyzMin = Vector3.Min(xyzMin, Collections.Nodes.Get(item).GetAs<Objects.Node>().Point);
            }
            // The corner indices only set the orientation: when the first is larger than the
            // second (order 3,2,1,0), Orientation is -1.
            float Orientation = 1;
            if (NodeKey1 > NodeKey2)
            { Orientation = -1; }
            // With the caller's convention this always equals -valLoad times LoadDir. Example:
            // valLoad 1 passes -1 with order 3,2,1,0, giving -1 times -(-1) = -1, so the offset is
            // -LoadDir. valLoad -1 passes order 0,1,2,3, giving +LoadDir.
            Vector3 ScaledLoadDir = Vector3.Multiply(LoadDir, Orientation * -LoadValue);
            // Z takes priority over Y, and Y over X, when the direction has several components.
            if (LoadDir.Z != 0)
            {
                if (ltVaultLoad != null)
                {
                    Zwork = g.GetTopHeightVaultLoad();
                }
                else
                {
                    Zwork = g.GetTopHeightVault();
                }

                // Example: lowest node at z 3 and vault top height 2 give a base at 5.
                Zwork += xyzMin.Z;
            }
            else if (LoadDir.Y != 0)
            {
                // For loads along Y or X the base plane is 100 units below the element's minimum
                // coordinate on that axis.
                Zwork = xyzMin.Y - 100;// Sta volendo indicare un carico fuoripiano
            }
            else if (LoadDir.X != 0)
            {
                Zwork = xyzMin.X - 100;// Sta volendo indicare un carico fuoripiano
            }
            List<KeyValuePair<int, float>> quad_z = new List<KeyValuePair<int, float>>();
            List<KeyValuePair<int, float>> vertex_z = new List<KeyValuePair<int, float>>();
            {
                List<int> quadKeys = g.GetQuadKeysList();
                List<int> vertexKeys = g.GetVertexKeysList();
                // Vertices are drawn before quads; the Collection indexer requires every listed
                // key to exist.
                if (vertexKeys != null)
                {
                    foreach (var k in vertexKeys)
                    {
                        Objects.Vertex vertex = Collections.Vertices.Collection[k].GetAs<Objects.Vertex>();
                        Vector3[] Patch = new Vector3[3];
                        Vector3[] Patch2 = new Vector3[3];
                        for (int i = 0; i < 3; i++)
                        {
                            Patch[i] = Collections.Nodes.Get(vertex.NodeKeys[i]).GetAs<Objects.Node>().Point;
                            Patch[i] += vertex.Normal[i] * 0.5f * vertex.Thickness[i];
                            // A projected load replaces the corner's coordinate on the load axis
                            // with Zwork, so the patch becomes flat on that plane; an unprojected
                            // load follows the surface.
                            if (ltAreaLoad.IsProjected)
                            {
                                if (LoadDir.Z != 0)
                                {
                                    Patch[i].Z = Zwork;
                                }
                                else if (LoadDir.Y != 0)
                                {
                                    Patch[i].Y = Zwork;
                                }
                                else if (LoadDir.X != 0)
                                {
                                    Patch[i].X = Zwork;
                                }

                            }
                            // The second cap is the first one moved by the scaled load, and the
                            // arrows run between the two.
                            Patch2[i] = Patch[i] + ScaledLoadDir;
                        }
                        // With a response shown, both caps are moved by the vertex displacements
                        // so the load follows the deformed shape.
                        if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
                        {
                            Patch = VertexOperations.DisplacementsCurrent(vertex, ModelDrawer.ScaleFactorResponse, Patch, false, 3);
                            Patch2 = VertexOperations.DisplacementsCurrent(vertex, ModelDrawer.ScaleFactorResponse, Patch2, false, 3);
                        }
                        // Each cap is drawn with both flags, and each wall in both winding orders.
                        XNALibrary.Geometry.Patch.Draw(ref Patch, BodyColor, Alpha, true);
                        XNALibrary.Geometry.Patch.Draw(ref Patch, BodyColor, Alpha, false);
                        XNALibrary.Geometry.Patch.Draw(ref Patch2, BodyColor, Alpha, true);
                        XNALibrary.Geometry.Patch.Draw(ref Patch2, BodyColor, Alpha, false);
                        for (int i = 0; i < 3; i++)
                        {
                            int j = (i + 1) == 3 ? 0 : (i + 1);
                            XNALibrary.Geometry.Patch.Draw(Patch[i], Patch[j], Patch2[j], Patch2[i], BodyColor, Alpha);
                            XNALibrary.Geometry.Patch.Draw(Patch2[i], Patch2[j], Patch[j], Patch[i], BodyColor, Alpha);
                            // Each arrow runs from the loaded cap to the surface corner, in the
                            // border colour.
                            ModelDrawer.DrawArrow(Patch2[i], Patch[i], ColorBorder);
                        }
                    }
                }
                // Quads repeat the vertex procedure with four corners and the quad's own
                // DisplacementsCurrent.
                if (quadKeys != null)
                {
                    foreach (var k in quadKeys)
                    {
                        Objects.Quad q = Collections.Quads.Collection[k].GetAs<Objects.Quad>();
                        Vector3[] Patch = new Vector3[4];
                        Vector3[] Patch2 = new Vector3[4];
                        for (int i = 0; i < 4; i++)
                        {
                            Patch[i] = Collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point;
                            Patch[i] += q.Normal[i] * 0.5f * q.Thickness[i];
                            if (ltAreaLoad.IsProjected)
                            {
                                if (LoadDir.Z != 0)
                                {
                                    Patch[i].Z = Zwork;
                                }
                                else if (LoadDir.Y != 0)
                                {
                                    Patch[i].Y = Zwork;
                                }
                                else if (LoadDir.X != 0)
                                {
                                    Patch[i].X = Zwork;
                                }

                            }
                            Patch2[i] = Patch[i] + ScaledLoadDir;
                        }
                        if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
                        {
                            Patch = q.DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, Patch, false);
                            Patch2 = q.DisplacementsCurrent(ModelDrawer.ScaleFactorResponse, Patch2, false);
                        }
                        XNALibrary.Geometry.Patch.Draw(ref Patch, BodyColor, Alpha, true);
                        XNALibrary.Geometry.Patch.Draw(ref Patch, BodyColor, Alpha, false);
                        XNALibrary.Geometry.Patch.Draw(ref Patch2, BodyColor, Alpha, true);
                        XNALibrary.Geometry.Patch.Draw(ref Patch2, BodyColor, Alpha, false);
                        for (int i = 0; i < 4; i++)
                        {
                            int j = (i + 1) == 4 ? 0 : (i + 1);
                            XNALibrary.Geometry.Patch.Draw(Patch[i], Patch[j], Patch2[j], Patch2[i], BodyColor, Alpha);
                            XNALibrary.Geometry.Patch.Draw(Patch2[i], Patch2[j], Patch[j], Patch[i], BodyColor, Alpha);
                            ModelDrawer.DrawArrow(Patch2[i], Patch[i], ColorBorder);
                        }
                    }
                }
                quadKeys = null;
                vertexKeys = null;
            }
        }

        /// <summary>
        /// Draws a line load for one load condition: each matching template item gives a direction
        /// and a scaled value, and a band is drawn along the load's points. Nothing is drawn when
        /// line loads are hidden or the template is missing.
        /// </summary>
        public static void DrawLoadLine(ref GraphicsDevice _dev,
            ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections,
            Objects.Element g, Objects.Loads.LineLoadElement l,
            Color myColor, float Alpha, Color ColorBorder, float ThicknessBorder, int IdLoadCondition)
        {
            if (!ModelDrawer.LineLoadSettings.IsVisible)
            { return; }
            if (Collections.Templates.ContainsKey(l.IdLoadTemplate))
            {
                Objects.Loads.LoadTemplate lt = (Objects.Loads.LoadTemplate)Collections.Templates[l.IdLoadTemplate];
                foreach (var lti in lt.LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition))
                {
                    Vector3 LoadDir = g.GetLoadDirection((UtilityLibrary.Tipi.ElementLoadDirectionEnum)lti.IdLoadDirection, lti.DirX, lti.DirY, lti.DirZ);
                    // The value is scaled by the line load display factor, not the area factor.
                    float valLoad = lti.LoadValue * ModelDrawer.GetScaleFactorLoadLine();
                    Vector3[] linePoints;
                    // Without a response the stored points are used; with one they pass through
                    // this class's DisplacementsCurrent, which returns them unchanged for element
                    // kinds without a displacement case.
                    if (ModelDrawer.ResponseType == UtilityLibrary.Tipi.ResponseTypeEnum.None)
                    {
                        linePoints = l.Points;
                    }
                    else
                    {
                        linePoints = DisplacementsCurrent(Collections, ModelDrawer.ScaleFactorResponse, g, l.Points.ToList()).ToArray();
                    }
                    DrawLoadLinePatch(ref _dev, ref _camera, ref Collections, linePoints, myColor, Alpha,
                        ColorBorder, ThicknessBorder, valLoad, LoadDir);
                }
            }
        }

        /// <summary>
        /// Draws a band from the first two load points to the same points moved by -LoadValue times
        /// LoadDir; any further points are not used. Example: LoadDir (0,0,-1) and LoadValue 2
        /// place the band from the line up to 2 units above it.
        /// </summary>
        internal static void DrawLoadLinePatch(ref GraphicsDevice _dev,
            ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections, Vector3[] LineLoadPoints, Color BodyColor, float Alpha, Color ColorBorder,
            float ThicknessBorder, float LoadValue, Vector3 LoadDir)
        {
            Vector3 ScaledLoadDir = Vector3.Multiply(LoadDir, -LoadValue);
            Vector3[] Patch = new Vector3[4];
            // Corners 0 and 1 lie on the line and 2 and 3 on the offset copy, so the polygon goes
            // along the line and back along the offset.
            Patch[0] = LineLoadPoints[0];
            Patch[1] = LineLoadPoints[1];
            Patch[2] = LineLoadPoints[1] + ScaledLoadDir;
            Patch[3] = LineLoadPoints[0] + ScaledLoadDir;
            XNALibrary.Geometry.Patch.Draw(ref Patch, BodyColor, Alpha, true);
            // The second draw uses the reversed winding.
            XNALibrary.Geometry.Patch.Draw(Patch[3], Patch[2], Patch[1], Patch[0], BodyColor, Alpha);
            // The outline is drawn as a closed polyline in the border colour.
            XNALibrary.Geometry.Polyline.Draw(ref Patch, true, ColorBorder, false);

            // The two arrows run from the offset corners to the line ends and are always black,
            // whatever ColorBorder is.
            ModelDrawer.DrawArrow(Patch[3], Patch[0], Color.Black);
            ModelDrawer.DrawArrow(Patch[2], Patch[1], Color.Black);
            Patch = null;
            LineLoadPoints = null;
        }

        /// <summary>
        /// Draws a point load as one arrow per template item of the requested condition; nothing is
        /// drawn when point loads are hidden or the template is missing.
        /// </summary>
        public static void DrawLoadPoint(ref GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera, ref ModelLibrary.Collections Collections,
            Objects.Element q, Objects.Loads.PointLoadElement l, Color myColor, float Alpha, Color ColorBorder, int IdLoadCondition)
        {
            if (!ModelDrawer.PointLoadSettings.IsVisible)
            { return; }
            if (Collections.Templates.ContainsKey(l.IdLoadTemplate))
            {
                Objects.Loads.LoadTemplate lt = (Objects.Loads.LoadTemplate)Collections.Templates[l.IdLoadTemplate];
                foreach (var lti in lt.LoadtemplateItemList.Values.Where(x => x.IdLoadCondition == IdLoadCondition))
                {
                    Vector3 LoadDir = q.GetLoadDirection((UtilityLibrary.Tipi.ElementLoadDirectionEnum)lti.IdLoadDirection, lti.DirX, lti.DirY, lti.DirZ);
                    // The value is scaled by the point load display factor.
                    float valLoad = lti.LoadValue * ModelDrawer.GetScaleFactorLoadPoint();
                    DrawLoadPointPatch(ref _dev, ref _camera, ref Collections, q, l, myColor, Alpha, ColorBorder, valLoad, LoadDir);
                }
            }
        }

        /// <summary>
        /// Draws one arrow ending at the load point, starting at that point moved by -LoadValue
        /// times LoadDir; with a response shown, the point is first moved by the current
        /// displacements.
        /// </summary>
        private static void DrawLoadPointPatch(ref GraphicsDevice _dev, ref XNALibrary.UIDeviceControl.Camera _camera,
            ref ModelLibrary.Collections Collections, Objects.Element q, Objects.Loads.PointLoadElement l,
            Color BodyColor, float Alpha, Color ColorBorder, float LoadValue, Vector3 LoadDir)
        {
            // Multiplying an XNA Color by Alpha scales all four channels, so the arrow fades with
            // the load transparency.
            ColorBorder *= Alpha;
            // Example: LoadDir (0,0,-1) and LoadValue 3 start the arrow 3 units above the point.
            Vector3 ScaledLoadDir = LoadDir * -LoadValue;
            Vector3[] Patch = new Vector3[1];
            Patch[0] = l.Point;
            if (ModelDrawer.ResponseType != UtilityLibrary.Tipi.ResponseTypeEnum.None)
            {
                // A node connected to exactly one NodeC is moved by that NodeC's first three U
                // components times ScaleFactorResponse. Example: U (0.01, 0, -0.02) with scale 100
                // moves it by (1, 0, -2).
                if (q is Objects.Node && (q.GetAs<Objects.Node>()).NodecConnected.Count() == 1)
                {
                    Objects.ComputationalElements.NodeC nodeC = Collections.NodeC.Get((q.GetAs<Objects.Node>()).NodecConnected.First()).GetAs<Objects.ComputationalElements.NodeC>();
                    Patch[0].X += Convert.ToSingle(nodeC.Status.U[0]) * ModelDrawer.ScaleFactorResponse;
                    Patch[0].Y += Convert.ToSingle(nodeC.Status.U[1]) * ModelDrawer.ScaleFactorResponse;
                    Patch[0].Z += Convert.ToSingle(nodeC.Status.U[2]) * ModelDrawer.ScaleFactorResponse;
                }
                else
                {
                    // Every other element passes through DisplacementsCurrent, which leaves the
                    // point unchanged for kinds without a displacement case.
                    Patch = DisplacementsCurrent(Collections, ModelDrawer.ScaleFactorResponse, q, Patch.ToList()).ToArray();
                }
            }
            // The displacement is applied before the arrow start is computed, so the whole arrow
            // moves with the point.
            ModelDrawer.DrawArrow(Patch[0] + ScaledLoadDir, Patch[0], ColorBorder);
            Patch = null;
        }

        /// <summary>
        /// True when at least one template has the given purpose; it returns false when there are
        /// no templates.
        /// </summary>
        public static bool HasTemplates(ModelLibrary.Collections collections, PurposeTypeEnum purposeType)
        {
            return collections.Templates.Values.Where(x => x.PurposeType == purposeType).Count() > 0;
        }

        /// <summary>
        /// Returns the torsional model stored statically on Model, the same value
        /// IsGeometryModifiedManager compares with Participation.
        /// </summary>
        internal static TypeModelTorsionEnum CheckTorsionalModel()
        {
            return ModelLibrary.Model.TorsionalModel;
        }

        /// <summary>
        /// Ritorna i nodi contenuti sia in G1 sia in G2
        /// </summary>
        /// <param name="collections"></param>
        /// <param name="G1"></param>
        /// <param name="G2"></param>
        /// <returns></returns>
        public static List<int> FindListNodeBetweenTwoGroups(ref ModelLibrary.Collections collections, GroupObjects G1, GroupObjects G2)
        {
            List<int> scartaLista;
            // The list of slab nodes that the full overload fills is discarded.
            var list = FindListNodeBetweenTwoGroups(ref collections, G1, G2, out scartaLista);
            scartaLista = null;
            return list;
        }

        /// <summary>
        /// Collects the node keys shared by an element of G1 and a different element of G2, each
        /// key once, in the order G1 elements and their nodes are visited. ret_sl gets the shared
        /// keys found while the G1 element is a Slab.
        /// </summary>
        public static List<int> FindListNodeBetweenTwoGroups(ref ModelLibrary.Collections collections, GroupObjects G1, GroupObjects G2, out List<int> ret_sl)
        {
            List<int> retList = new List<int>();
            ret_sl = new List<int>();
            // ElementKeys entries are key and type pairs; TryGetElement returns null for pairs
            // that no longer resolve, and those are skipped.
            int n1 = G1.ElementKeys.Count();
            int n2 = G2.ElementKeys.Count();
            int[] Elm1keys, Elm2keys;
            int keys1, keys2;
            for (int i = 0; i < n1; i++)
            {
                // Each G1 element is resolved once, but the G2 elements are resolved again for
                // every G1 element.
                Element Elm1 = collections.TryGetElement(G1.ElementKeys[i].Key, G1.ElementKeys[i].Value);
                if (Elm1 != null)
                {
                    Elm1keys = Elm1.GetNodeKeysList();
                    if (Elm1keys != null)
                    {
                        keys1 = Elm1keys.Count();
                        if (keys1 > 0)
                        {
                            for (int j = 0; j < n2; j++)
                            {
                                Element Elm2 = collections.TryGetElement(G2.ElementKeys[j].Key, G2.ElementKeys[j].Value);
                                if (Elm2 != null)
                                {
                                    // The same element appearing in both groups is not compared
                                    // with itself, so its nodes are not counted as shared.
                                    if (Elm1 != Elm2)
                                    {
                                        Elm2keys = Elm2.GetNodeKeysList();
                                        if (Elm2keys != null)
                                        {
                                            keys2 = Elm2keys.Count();
                                            if (keys2 > 0)
                                            {
                                                for (int i1 = 0; i1 < keys1; i1++)
                                                {
                                                    for (int j1 = 0; j1 < keys2; j1++)
                                                    {
                                                        // Example: G1 holds slab S with nodes {1,2,3} and G2
                                                        // holds frame F with nodes {3,4}; the result is [3]
                                                        // and ret_sl is [3].
                                                        if (Elm1keys[i1] == Elm2keys[j1] && !retList.Contains(Elm1keys[i1]))
                                                        {
                                                            retList.Add(Elm1keys[i1]);
                                                            // A key goes into ret_sl only the first time it is
                                                            // added to retList, so a key first found through a
                                                            // non-slab G1 element is not added later for a slab.
                                                            if (Elm1.TypeElem == ElementTypeEnum.Slab && !ret_sl.Contains(Elm1keys[i1]))
                                                            {
                                                                ret_sl.Add(Elm1keys[i1]);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // An empty list means the groups share no nodes; the method never returns null.
            return retList;
        }

        /// <summary>
        /// Controlla che i valori salvati nei vari oggetti interfaccia siano NaN o Infinity (maggiore di double.maxvalue)
        /// Se si ritorna true.
        /// </summary>
        /// <param name="_collections"></param>
        /// <returns></returns>
        public static bool CheckLocalMatrix(ModelLibrary.Collections _collections)
        {
            // Checks the interface matrices and the quad springs, logs each problem and returns
            // true when any was found. It also logs one summary line either way.
            bool result = false;
            bool singleResult = false;
            // Interfaces without a Status are skipped; the other three matrices are each tested
            // with Check().
            foreach (var item in _collections.Interfaces.Collection.Values)
            {
                // singleResult collects the problems of one item, and result keeps true once any
                // item has failed.
                singleResult = false;
                if (item.Status != null)
                {
                    if (item.Status.K.Check())
                    {
                        singleResult = true;
                        EventLoggerAndDebug.Logger.Log("Interface " + item.Key.ToString() + " contains NaN or Infinity values in K transv1 stiffness matrix", DebugLevel.I);
                    }
                    if (item.Status.Kslid.Check())
                    {
                        singleResult = true;
                        EventLoggerAndDebug.Logger.Log("Interface " + item.Key.ToString() + " contains NaN or Infinity values in K Slid stiffness matrix", DebugLevel.I);
                    }
                    if (item.Status.KslidOutPlan.Check())
                    {
                        singleResult = true;
                        EventLoggerAndDebug.Logger.Log("Interface " + item.Key.ToString() + " contains NaN or Infinity values in K Slid Out Plane stiffness matrix", DebugLevel.I);
                    }
                }
                if (singleResult) { result = true; }
            }
            // Quads are checked only when their Status exists, even though the test reads
            // Spring.K.
            foreach (var item in _collections.Quads.Collection.Values)
            {
                singleResult = false;
                // NaN and infinity are logged as separate messages for the same spring.
                if (item.Status != null)
                {
                    if (double.IsNaN(item.Spring.K))
                    {
                        singleResult = true;
                        EventLoggerAndDebug.Logger.Log("Quad " + item.Key.ToString() + " contains NaN values in K stiffness matrix", DebugLevel.I);
                    }
                    if (double.IsInfinity(item.Spring.K))
                    {
                        singleResult = true;
                        EventLoggerAndDebug.Logger.Log("Quad " + item.Key.ToString() + " contains Infinity values in K stiffness matrix", DebugLevel.I);
                    }
                }
                if (singleResult) { result = true; }
            }
            // The summary message depends only on result, so it is logged after both loops.
            if (!result)
            { EventLoggerAndDebug.Logger.Log("Local matrix are correctly defined", DebugLevel.I); }
            else
            { EventLoggerAndDebug.Logger.Log("Error in checkMatrix: local matrix are not correctly defined", DebugLevel.I); }
            // true means at least one NaN or Infinity value was found; false means everything
            // checked was finite.
            return result;
        }

        // Imposto modifica geometriche dei pannelli dipendenti da profondita'
        public static void SetFiberProperty(ModelLibrary.Collections collections)
        {
            // Fibers, geometry fibers and fiber vaults each take the thickness of their material
            // when MaterialKey names a FiberMaterial template; a missing key or a template of
            // another type leaves the thickness unchanged.
            foreach (Objects.Fiber fiber in collections.Fibers.Collection.Values)
            {
                if (collections.Templates.ContainsKey(fiber.MaterialKey))
                {
                    // The pattern match both checks the template's type and casts it, so a
                    // non-fiber template under the same key is ignored.
                    if (collections.Templates[fiber.MaterialKey] is Objects.Material.FiberMaterial material)
                    {
                        fiber.Thickness = material.Thickness;
                    }
                }
            }
            // Geometry fibers follow the same rule as fibers.
            foreach (Objects.GeometryFiber gf in collections.GeometryFibers.Collection.Values)
            {
                if (collections.Templates.ContainsKey(gf.MaterialKey))
                {
                    if (collections.Templates[gf.MaterialKey] is Objects.Material.FiberMaterial material)
                    {
                        gf.Thickness = material.Thickness;
                    }
                }
            }
            // Fiber vaults are the third and last kind updated.
            foreach (Objects.FiberVault fv in collections.FiberVaults.Collection.Values)
            {
                if (collections.Templates.ContainsKey(fv.MaterialKey))
                {
                    if (collections.Templates[fv.MaterialKey] is Objects.Material.FiberMaterial material)
                    {
                        fv.Thickness = material.Thickness;
                    }
                }
            }
        }

        /// <summary>
        /// The handler takes no arguments; subscribers read the model state they need themselves.
        /// </summary>
        public delegate void UpdateComputationalModelEventHandler();
        /// <summary>
        /// All update requests in this class end here, so whatever subscribes decides what
        /// recomputing the model means.
        /// </summary>
        public static event UpdateComputationalModelEventHandler UpdateComputationalModelEvent;
        /// <summary>
        /// Raises the update event synchronously on the calling thread, and returns only after
        /// every handler has run.
        /// </summary>
        public static void UpdateComputationalModel()
        {
            // With no subscriber the call does nothing, so edits are flagged but the computational
            // model is not rebuilt.
            if (UpdateComputationalModelEvent != null)
            {
                UpdateComputationalModelEvent();
            }
        }
    }// fine classe
}// fine namespace
