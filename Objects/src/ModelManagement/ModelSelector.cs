/*
 * Keeps the editor's current selection in two shared static collections and runs the select,
 * deselect, show/hide and delete actions against a model's collections. CollectionsDirectSelected
 * holds what the user picked by click, rectangle, material, load, group or interface rules; each
 * picked element has Selected set to true and is stored under a fresh selection key of its kind.
 * CollectionsIndirectSelected holds elements pulled in by operations: moved copies for editing,
 * parents left without children, and nodes freed by a delete. Delete walks the direct set and then
 * the indirect set through per-kind TryDelete methods, which can queue more parents into the
 * indirect set, and ends by removing nodes that nothing references any more. Most public steps end
 * by refreshing the cached _numOfElementsSelected from the direct set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;
using XNALibrary;
using XNALibrary.UIDeviceControl;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.GeometryElementsOperations;
using ModelManagement.MessageBoxCustom;
using ModelManagement.Load;
using System.Windows;
using HiStrA.Plugins;

namespace ModelManagement
{
    /// <summary>
    /// All state is static, so every caller in the process shares one selection; the only locking
    /// is inside the parallel loops further down.
    /// </summary>
    public static class ModelSelector
    {
        /// <summary>
        /// Cached count of directly selected elements, not a live value: SelectByClick,
        /// SelectByRect, DeSelect and Delete reassign it from NumberOfElements() at their end, so
        /// code that changes CollectionsDirectSelected in any other way leaves it out of date until
        /// one of those runs.
        /// </summary>
        private static int _numOfElementsSelected = 0;
        public static int NumOfElementsSelected
        {
            get { return _numOfElementsSelected; }
            set { _numOfElementsSelected = value; }
        }

        /// <summary>
        /// Set by SelectByClick and read by TryAddOrRemoveByClick and TryAddLineReferenceByClick:
        /// when true, a click on an element already in the selection removes it. The public
        /// TryAdd*ByClick helpers reuse whatever value the last SelectByClick left here.
        /// </summary>
        private static bool _addInSelecting;

        /// <summary>
        /// Set by SelectByClick and Delete and handed on by TryAddNodeByRect. A rectangle selection
        /// therefore catches nodes with the view type from the last of those calls, not the one
        /// passed to SelectByRect.
        /// </summary>
        private static ViewTypeEnum _viewType;

        /// <summary>
        /// Elements picked by the user. There is one typed sub-collection per element kind, and
        /// each entry is keyed by a selection key from newKey, not by the element's own model key.
        /// </summary>
        static ModelLibrary.Collections _collectionsDirectSelected = new ModelLibrary.Collections(false);
        /// <summary>
        /// Every helper reads the backing field, so assigning a new instance through the setter
        /// changes the selection they all use. Elements flagged Selected in the old instance keep
        /// their flag.
        /// </summary>
        public static ModelLibrary.Collections CollectionsDirectSelected
        {
            get { return _collectionsDirectSelected; }
            set { _collectionsDirectSelected = value; }
        }

        private static float _r = 20;
        public static float R
        {
            get { return _r; }
            set { _r = value; }
        }

        /// <summary>
        /// Elements brought in by operations rather than by the user: moved copies built by
        /// CollectionsInEditing, parents queued by TryDeleteParentElement, and nodes queued during
        /// node and restraint deletion. Delete empties it when it finishes.
        /// </summary>
        public static ModelLibrary.Collections CollectionsIndirectSelected = new ModelLibrary.Collections(false);

        public static float? DistanceObjectSelectable = null;

        /// <summary>
        /// A candidate element that SelectByClick uses instead of running its own search.
        /// SelectByClick and Delete reset it to null, so a candidate is used at most once.
        /// </summary>
        public static object ObjectSelectable { get; set; }

        /// <summary>
        /// Counts the direct selection live, across all kinds, rather than trusting the cached
        /// _numOfElementsSelected.
        /// </summary>
        public static bool HasOneElementSelected()
        {
            return _collectionsDirectSelected.NumberOfElements() > 0;
        }
        public static Objects.BaseObject FirstElementSelected()
        {
            return _collectionsDirectSelected.FirstElementSelected();
        }
        /// <summary>
        /// Builds in CollectionsIndirectSelected a moved copy of the directly selected geometry
        /// frames, panels and barrel vaults; the model's own elements are left untouched. Each node
        /// reference gets its own new node, so a node shared by two selected frames is copied
        /// twice. Example: with _basePoint (0,0,0) and snap point (2,0,1), a source node at (1,1,0)
        /// becomes a new node at (3,1,1).
        /// </summary>
        public static void CollectionsInEditing(ref Camera camera, ViewTypeEnum ViewType, ModeOfUseEnum ModeOfUse, ref ModelLibrary.Collections collections, Microsoft.Xna.Framework.Vector3 _basePoint)
        {
            // ModelSnapOperations.SnapFound must already hold the current snap point. Its offset
            // from _basePoint is added to every copied node.
            var Translation = ModelSnapOperations.SnapFound.Point - _basePoint;
            // New nodes go on the layer that Layers maps to LayerSetting.Node. Key 1 is used when
            // that lookup returns null.
            int LayerKey = 1;
            int? _k = collections.Layers.getLayerKey(LayerSetting.Node);
            if (_k != null)
                LayerKey = (int)_k;

            // The indirect set is emptied first, so anything queued there earlier is lost. It then
            // shares the model's layers, grid coordinates and textures, so the copies resolve
            // those references the same way.
            CollectionsIndirectSelected.Clear();
            CollectionsIndirectSelected.Layers = collections.Layers;
            CollectionsIndirectSelected.GridCoordinates = collections.GridCoordinates;
            CollectionsIndirectSelected.Textures = collections.Textures;

            {
                Objects.GeometryFrame _geometryFrame;
                //copy geometry frames in direct selection and insert in indirect selection collection
                foreach (var item in CollectionsDirectSelected.GeometryFrames.Collection.Values)
                {
                    // The copy takes its data from the selected frame through CopyFrom. Its
                    // NodeKeys entries are then pointed, position by position, at the new nodes.
                    _geometryFrame = new Objects.GeometryFrame();
                    _geometryFrame.CopyFrom(item);

                    // _i starts at -1 because it is incremented before use. It gives the index in
                    // NodeKeys that the new node's key replaces.
                    int _i = -1;
                    foreach (int _kp in item.NodeKeys)
                    {
                        _i++;

                        // Looks up the source node in the model. The new node gets the translated
                        // point, an empty name and the node layer, and its Key is read only after
                        // Insert.
                        var _tempNode = collections.Nodes.Get(_kp).GetAs<Objects.Node>();
                        {
                            var _vector3 = _tempNode.Point + Translation;
                            _tempNode = new Objects.Node("", _vector3);
                            _tempNode.LayerKey = LayerKey;
                            CollectionsIndirectSelected.Nodes.Insert(_tempNode);
                            _geometryFrame.NodeKeys[_i] = _tempNode.Key;
                        }
                    }
                    // The frame copy is inserted after all its nodes, so every entry of its
                    // NodeKeys already names a node in the indirect set.
                    CollectionsIndirectSelected.GeometryFrames.Insert(_geometryFrame);
                }
            }

            {
                Objects.GeometryPanel _geometryPanel;
                foreach (var item in CollectionsDirectSelected.GeometryPanels.Collection.Values)
                {
                    // Panels are cloned rather than copied with CopyFrom. QuadKeys is replaced by
                    // an empty list, so the copy refers to no quads of the model.
                    _geometryPanel = item.Clone<Objects.GeometryPanel>();
                    _geometryPanel.QuadKeys = new List<int>();

                    int _i = -1;
                    foreach (int _kp in item.NodeKeys)
                    {
                        _i++;

                        var _tempNode = collections.Nodes.Get(_kp).GetAs<Objects.Node>();
                        {
                            var _vector3 = _tempNode.Point + Translation;
                            _tempNode = new Objects.Node("", _vector3);
                            _tempNode.LayerKey = LayerKey;
                            CollectionsIndirectSelected.Nodes.Insert(_tempNode);
                            _geometryPanel.NodeKeys[_i] = _tempNode.Key;
                        }
                    }
                    CollectionsIndirectSelected.GeometryPanels.Insert(_geometryPanel);
                }
            }
            {
                Objects.BarrelVault _geometryVault;
                foreach (var item in CollectionsDirectSelected.BarrelVaults.Collection.Values)
                {
                    // Vaults carry both corner nodes and quads. Each quad is copied, its nodes are
                    // translated the same way as the vault's, and the key of the quad copy is
                    // appended to the vault copy's QuadKeys.
                    _geometryVault = new Objects.BarrelVault();
                    _geometryVault.CopyFrom(item);

                    int _i = -1;
                    foreach (int _kp in item.NodeKeys)
                    {
                        _i++;

                        var _tempNode = collections.Nodes.Get(_kp).GetAs<Objects.Node>();
                        {
                            var _vector3 = _tempNode.Point + Translation;
                            _tempNode = new Objects.Node("", _vector3);
                            _tempNode.LayerKey = LayerKey;
                            CollectionsIndirectSelected.Nodes.Insert(_tempNode);
                            _geometryVault.NodeKeys[_i] = _tempNode.Key;
                        }
                    }

                    foreach (int _kp in item.QuadKeys)
                    {
                        // Manager.Quad() supplies the fresh quad that receives the data of the
                        // model quad looked up by key.
                        var _quad = Manager.Quad();
                        _quad.CopyFrom(collections.Quads.Get(_kp).GetAs<Objects.Quad>());

                        // The index is reset for the quad's own NodeKeys; the vault's node
                        // positions are finished by this point.
                        _i = -1;
                        foreach (int _kp2 in _quad.NodeKeys)
                        {
                            _i++;

                            var _tempNode = collections.Nodes.Get(_kp2).GetAs<Objects.Node>();
                            {
                                var _vector3 = _tempNode.Point + Translation;
                                _tempNode = new Objects.Node("", _vector3);
                                _tempNode.LayerKey = LayerKey;
                                CollectionsIndirectSelected.Nodes.Insert(_tempNode);
                                _quad.NodeKeys[_i] = _tempNode.Key;
                            }
                        }

                        // The quad copy is inserted before its Key is appended to the vault,
                        // because the key is read from the copy after insertion.
                        CollectionsIndirectSelected.Quads.Insert(_quad);
                        _geometryVault.QuadKeys.Add(_quad.Key);
                    }
                    // The vault copy is inserted last, after its nodes and quads are already in
                    // the indirect set.
                    CollectionsIndirectSelected.BarrelVaults.Insert(_geometryVault);
                }
            }
        }
        /// <summary>
        /// Clears the whole direct selection first, then returns the elements that ModelOperations
        /// matches by name. The matches are handed back to the caller and are not added to the
        /// selection here.
        /// </summary>
        public static List<object> SelectByName(ref ModelLibrary.Collections Collections, string name)
        {
            DeSelect();
            return ModelOperations.FindElementSelectableByName(ref Collections, name);
        }
        /// <summary>
        /// Handles one click. It takes ObjectSelectable if one is set, and otherwise asks
        /// ModelOperations for the element under the camera in Editing mode; the distance that
        /// search reports is discarded. The previous selection is kept, and nothing changes when no
        /// element is found.
        /// </summary>
        public static void SelectByClick(ref Camera Camera, ref ModelLibrary.Collections Collections, ViewTypeEnum ViewType, bool addInSelecting)
        {
            _viewType = ViewType;
            _addInSelecting = addInSelecting;

            object _el = ObjectSelectable;
            if (_el == null)
            {
                _el = ModelOperations.FindElementSelectable(ref Collections, ref Camera, ModeOfUseEnum.Editing, ViewType, out float? _distance);
            }
            if (_el != null)
            {
                TryAddElementSelected(_el);
                // The cached count is refreshed only when an element was found and handled.
                _numOfElementsSelected = _collectionsDirectSelected.NumberOfElements();
            }

            // Cleared in every case, so a leftover candidate cannot decide the next click.
            ObjectSelectable = null;
        }

        /// <summary>
        /// Adds each visible element of one typed collection whose GetMaterialKey equals key.
        /// Hidden elements are skipped, even though TryAddElementSelected would make them visible.
        /// </summary>
        private static void SelectByMaterial<T>(Dictionary<int, T> Collection, int key) where T : Objects.Element
        {
            foreach (var _obj in Collection.Values)
            {
                if (_obj.Visible && _obj.GetMaterialKey() == key)
                    TryAddElementSelected(_obj);
            }
        }
        /// <summary>
        /// Adds interfaces according to their two parent elements. A parent qualifies when it
        /// exists, is visible, is already selected and uses one of MaterialKeys; e counts
        /// qualifying parents, from 0 to 2. Example: parent 1 selected with material 5 and parent 2
        /// hidden, with MaterialKeys {5}, gives e = 1, so the interface is added only when
        /// BothElements is false. Interfaces whose parents are not selected beforehand are never
        /// added.
        /// </summary>
        public static void SelectInterfaces(ModelLibrary.Collections Collections, List<int> MaterialKeys, bool BothElements)
        {
            foreach (var item in Collections.Interfaces.Collection.Values)
            {
                int e = 0;
                var _e1 = Collections.TryGetElement(item.ParentElementKey1, item.ParentTypeElement1);
                if (_e1 != null && _e1.Visible && _e1.Selected && MaterialKeys.Contains(_e1.GetMaterialKey()))
                    e++;

                var _e2 = Collections.TryGetElement(item.ParentElementKey2, item.ParentTypeElement2);
                if (_e2 != null && _e2.Visible && _e2.Selected && MaterialKeys.Contains(_e2.GetMaterialKey()))
                    e++;

                if (BothElements)
                {
                    if (e == 2)
                        ModelSelector.TryAddElementSelected(item);
                }
                else
                {
                    if (e > 0)
                        ModelSelector.TryAddElementSelected(item);
                }
            }
        }
        private static void SelectByLoad(ModelLibrary.Collections coll, int key)
        {
            // AsParallel only spreads the filter on IdLoadTemplate across threads. The foreach
            // below consumes the merged results on the calling thread, one at a time.
            var _elements = coll.LoadElements.Collection.Values.AsParallel().Cast<Objects.Loads.LoadElement>().Where(l => l.IdLoadTemplate == key);
            foreach (var _o in _elements)
            {
                var _e1 = coll.TryGetElement(_o.ElementKey, _o.ElementType);
                // The !Selected check means an element carrying several loads of this template is
                // added once, and an already selected element is never toggled off in add mode.
                // The element returned by TryGetElement is used directly, so every load must point
                // to an element that exists.
                if (_e1.Visible && !_e1.Selected)
                    ModelSelector.TryAddElementSelected(_e1);
            }
        }
        /// <summary>
        /// Adds the visible elements of each child group of g first, then those of g itself. Only
        /// one level of child groups is walked.
        /// </summary>
        public static void SelectObjectsByGroup(ModelLibrary.Model _model, Objects.Object.GroupObjects g)
        {
            foreach (var item in g.ChildrenKeys)
            {
                // Child groups are looked up in Templates by key and cast. ElementKeys holds pairs
                // of element key and element type, exactly as TryGetElement takes them.
                var group = _model.Collections.Templates[item.Key] as Objects.Object.GroupObjects;
                foreach (var elementKey in group.ElementKeys)
                {
                    var obj = _model.Collections.TryGetElement(elementKey.Key, elementKey.Value);
                    if (obj != null && obj.Visible)
                        ModelSelector.TryAddElementSelected(obj);
                }
            }

            foreach (var item in g.ElementKeys)
            {
                var obj = _model.Collections.TryGetElement(item.Key, item.Value);
                if (obj != null && obj.Visible)
                    ModelSelector.TryAddElementSelected(obj);
            }
        }
        /// <summary>
        /// Selects every visible element that uses material key. Most kinds are checked directly
        /// through GetMaterialKey, while frames and geometry slabs are matched through their
        /// section templates.
        /// </summary>
        public static void SelectObjectsByMaterial(ModelLibrary.Collections Collections, int key)
        {
            SelectByMaterial<Objects.Quad>(Collections.Quads.Collection, key);
            SelectByMaterial<Objects.Fiber>(Collections.Fibers.Collection, key);
            SelectByMaterial<Objects.Vertex>(Collections.Vertices.Collection, key);
            SelectByMaterial<Objects.Truss>(Collections.Truss.Collection, key);
            SelectByMaterial<Objects.Restraint>(Collections.Restraints.Collection, key);
            SelectByMaterial<Objects.SurfaceRestraint>(Collections.SurfaceRestraints.Collection, key);
            SelectByMaterial<Objects.GeometryPanel>(Collections.GeometryPanels.Collection, key);
            SelectByMaterial<Objects.BarrelVault>(Collections.BarrelVaults.Collection, key);
            SelectByMaterial<Objects.CrossVault>(Collections.CrossVaults.Collection, key);
            SelectByMaterial<Objects.CloisterVault>(Collections.CloisterVaults.Collection, key);
            SelectByMaterial<Objects.SpecchioVault>(Collections.SpecchioVaults.Collection, key);
            SelectByMaterial<Objects.DomicalVault>(Collections.DomicalVaults.Collection, key);
            SelectByMaterial<Objects.Bridge>(Collections.Bridges.Collection, key);
            SelectByMaterial<Objects.Drum>(Collections.Drums.Collection, key);
            SelectByMaterial<Objects.Dome>(Collections.Domes.Collection, key);
            SelectByMaterial<Objects.Arch>(Collections.Archs.Collection, key);
            SelectByMaterial<Objects.GeometryFiber>(Collections.GeometryFibers.Collection, key);

            foreach (var item in Collections.Frames.Collection.Values)
            {
                // Both lookups index the dictionaries directly, so each frame must have a section
                // template and a parent geometry frame present in the model.
                var _sectionTemplate = Collections.Templates[item.SectionTemplateKey] as Objects.Section.FrameSectionTemplateBase;
                var _geomFrame = Collections.GeometryFrames.Collection[item.ParentKey].GetAs<Objects.GeometryFrame>();

                // A frame matches when its template uses key as the unconfined, reinforcement or
                // main material; the frame is added if visible. The same test below adds its
                // parent geometry frame if that one is visible.
                if (_sectionTemplate.GetUnconfinedMaterialKey() == key
                    || _sectionTemplate.GetReinforcementMaterialKey() == key
                    || _sectionTemplate.GetMaterialKey() == key)
                    if (item.Visible)
                        ModelSelector.TryAddElementSelected(item);

                if (_sectionTemplate.GetUnconfinedMaterialKey() == key
                    || _sectionTemplate.GetReinforcementMaterialKey() == key
                    || _sectionTemplate.GetMaterialKey() == key)
                    if (_geomFrame.Visible)
                        ModelSelector.TryAddElementSelected(_geomFrame);
            }
            foreach (var item in Collections.GeometrySlabs.Collection.Values)
            {
                // For geometry slabs, the template's reinforcement or main material is compared.
                // On a match, every visible slab in Collections.Slabs is added, followed by the
                // geometry slab itself.
                var _sectionTemplate = Collections.Templates[item.SectionKey] as Objects.Section.SlabCompositeSectionTemplate;
                if (_sectionTemplate.ReinforcementMaterialKey == key
                    || _sectionTemplate.GetMaterialKey() == key)
                {
                    foreach (var item1 in Collections.Slabs.Collection.Values)
                    {
                        if (item1.Visible)
                            ModelSelector.TryAddElementSelected(item1);
                    }
                    if (item.Visible)
                        ModelSelector.TryAddElementSelected(item);
                }
            }
        }
        /// <summary>
        /// Public entry for load-based selection; key is compared with each load element's
        /// IdLoadTemplate.
        /// </summary>
        public static void SelectObjectsByLoads(ModelLibrary.Collections Collections, int key)
        {
            SelectByLoad(Collections, key);
        }
        /// <summary>
        /// Central dispatch used by every selection path. The object is routed by its runtime type
        /// to the click helper for its kind. The is checks run in order and the first match wins,
        /// so if a listed type derives from one listed earlier, the later branch never receives it.
        /// Objects of any unlisted type are not added to any collection.
        /// </summary>
        public static void TryAddElementSelected(object _elementSelectable)
        {
            // Visibility is forced on before dispatch, so selecting a hidden element shows it.
            // This happens even when the click helper then removes that element from the
            // selection.
            if (_elementSelectable is Objects.Element)
                ((Objects.Element)_elementSelectable).Visible = true;

            if (_elementSelectable is Objects.Node)
            {
                TryAddNodeByClick((Objects.Node)_elementSelectable);
            }
            else if (_elementSelectable is Objects.ComputationalElements.NodeC)
            {
                Objects.ComputationalElements.NodeC _obj = (Objects.ComputationalElements.NodeC)_elementSelectable;
                TryAddOrRemoveByClick(_collectionsDirectSelected.NodeC, _obj);
            }
            else if (_elementSelectable is Objects.GeometryFrame)
            {
                TryAddGeometryFrameByClick((Objects.GeometryFrame)_elementSelectable);
            }
            else if (_elementSelectable is Objects.GeometrySlab)
            {
                TryAddGeometrySlabByClick((Objects.GeometrySlab)_elementSelectable);
            }
            else if (_elementSelectable is Objects.GeometryPanel)
            {
                TryAddGeometryPanelByClick((Objects.GeometryPanel)_elementSelectable);
            }
            else if (_elementSelectable is Objects.BarrelVault)
            {
                TryAddGeometryVaultByClick((Objects.BarrelVault)_elementSelectable);
            }
            else if (_elementSelectable is Objects.CrossVault)
            {
                TryAddCrossVaultByClick((Objects.CrossVault)_elementSelectable);
            }
            else if (_elementSelectable is Objects.CloisterVault)
            {
                TryAddCloisterVaultByClick((Objects.CloisterVault)_elementSelectable);
            }
            else if (_elementSelectable is Objects.SpecchioVault)
            {
                TryAddSpecchioVaultByClick((Objects.SpecchioVault)_elementSelectable);
            }
            else if (_elementSelectable is Objects.DomicalVault)
            {
                TryAddDomicalVaultByClick((Objects.DomicalVault)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Bridge)
            {
                TryAddBridgeByClick((Objects.Bridge)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Drum)
            {
                TryAddDrumByClick((Objects.Drum)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Dome)
            {
                TryAddDomeByClick((Objects.Dome)_elementSelectable);
            }
            else if (_elementSelectable is Objects.SurfaceRestraint)
            {
                TryAddSurfaceRestraintByClick((Objects.SurfaceRestraint)_elementSelectable);
            }
            else if (_elementSelectable is Objects.GeometryLineRestraint)
            {
                TryAddGeometryLineRestraintByClick((Objects.GeometryLineRestraint)_elementSelectable);
            }
            else if (_elementSelectable is Objects.GeometryPointRestraint)
            {
                TryAddGeometryPointRestraintByClick((Objects.GeometryPointRestraint)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Opening)
            {
                TryAddOpeningByClick((Objects.Opening)_elementSelectable);
            }
            else if (_elementSelectable is Objects.LineReference)
            {
                TryAddLineReferenceByClick((Objects.LineReference)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Arch)
            {
                TryAddArcoByClick((Objects.Arch)_elementSelectable);
            }
            else if (_elementSelectable is Objects.GeometryFiber)
            {
                TryAddGeometryFiberByClick((Objects.GeometryFiber)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Truss)
            {
                TryAddTrussByClick((Objects.Truss)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Frame)
            {
                TryAddFrameByClick((Objects.Frame)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Quad)
            {
                TryAddQuadByClick((Objects.Quad)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Fiber)
            {
                TryAddFiberByClick((Objects.Fiber)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Solid)
            {
                TryAddSolidByClick((Objects.Solid)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Vertex)
            {
                TryAddVertexByClick((Objects.Vertex)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Interface)
            {
                TryAddInterfaceByClick((Objects.Interface)_elementSelectable);
            }
            else if (_elementSelectable is Objects.InterfaceMF)
            {
                TryAddInterfaceMFByClick((Objects.InterfaceMF)_elementSelectable);
            }
            else if (_elementSelectable is Objects.Restraint)
            {
                TryAddRestraintByClick((Objects.Restraint)_elementSelectable);
            }
            else if (_elementSelectable is Objects.ComputationalElements.Slab)
            {
                TryAddSlabByClick((Objects.ComputationalElements.Slab)_elementSelectable);
            }
            else if (_elementSelectable is Objects.ComputationalElements.Link)
            {
                TryAddLinkByClick((Objects.ComputationalElements.Link)_elementSelectable);
            }
            else if (_elementSelectable is ModelLibrary.ComputationalElements.SteelBarMeshLine)
            {
                TryAddSteelBarByClick((ModelLibrary.ComputationalElements.SteelBarMeshLine)_elementSelectable);
            }
        }
        /// <summary>
        /// Selects the elements caught by the rectangle between the drag start
        /// (MousePositionInitial) and the current mouse position. Each catch pass only adds, so
        /// earlier selections stay. The _addInSelecting argument does not change the static flag of
        /// the same name.
        /// </summary>
        public static void SelectByRect(ref Camera camera, ref ModelLibrary.Collections Collections, ViewTypeEnum ViewType, bool _addInSelecting)
        {
            float Xb = camera.MousePositionInitial.X;
            float Yb = camera.MousePositionInitial.Y;

            float Xf = camera.MousePositionCurrent.X;
            float Yf = camera.MousePositionCurrent.Y;

            // A leftward drag sets IntersectMode. Example: start X 300 and current X 100 give
            // IntersectMode true with Xmin 100 and Xmax 300, while a rightward drag over the same
            // span gives false with the same bounds. What the mode changes is decided by the catch
            // routines.
            bool IntersectMode = Xb > Xf;

            float Xmin = Math.Min(Xb, Xf);
            float Xmax = Math.Max(Xb, Xf);
            float Ymin = Math.Min(Yb, Yf);
            float Ymax = Math.Max(Yb, Yf);

            // Line references and nodes are tried in every view type.
            TryAddLineReferenceByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddNodeByRect(ref camera, Collections);

            // Geometry-level kinds can be rectangle-selected only in the Geometric view.
            if (ViewType == ViewTypeEnum.Geometric)
            {
                TryAddArcoByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddGeometryFrameByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddGeometrySlabByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddGeometryPanelByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddGeometryVaultByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddCrossVaultByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddCloisterVaultByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddDomicalVaultByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddSpecchioVaultByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddBridgeByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddDomeByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddDrumByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddSurfaceRestraintByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddGeometryLineRestraintByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddGeometryPointRestraintByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddOpeningByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

                TryAddGeometryFiberByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);
            }
            // From here on the computational kinds are tried in every view type.
            TryAddQuadByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddFiberByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddVertexByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddTrussByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddFrameByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddSolidByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddSlabByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddSteelBarByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddInterfaceByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddInterfaceMFByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddRestraintByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            TryAddLinkByRect(ref camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);

            // The count is refreshed once, after all kinds have been processed.
            _numOfElementsSelected = _collectionsDirectSelected.NumberOfElements();
        }
        /// <summary>
        /// Clears the direct selection kind by kind. Each helper sets Selected to false on its
        /// members and empties its sub-collection; the elements stay in the model.
        /// CollectionsIndirectSelected is not touched.
        /// </summary>
        public static void DeSelect()
        {
            TryRemoveNode();

            TryRemoveElements(_collectionsDirectSelected.NodeC);

            TryRemoveGeometryFrame();

            TryRemoveGeometrySlab();

            TryRemoveGeometryPanel();

            TryRemoveGeometryVault();

            TryRemoveCrossVault();

            TryRemoveCloisterVault();

            TryRemoveDomicalVault();

            TryRemoveSpecchioVault();

            TryRemoveBridge();

            TryRemoveDrums();

            TryRemoveDomes();

            TryRemoveSurfaceRestraint();

            TryRemoveGeometryLineRestraint();

            TryRemoveGeometryPointRestraint();

            TryRemoveGeometryFiber();

            TryRemoveTruss();

            TryRemoveFrame();

            TryRemoveQuad();

            TryRemoveFiber();

            TryRemoveVertex();

            TryRemoveSolid();

            TryRemoveInterface();

            TryRemoveInterfaceMF();

            TryRemoveLineReference();

            TryRemoveOpening();

            TryRemoveArco();

            TryRemoveRestraint();

            TryRemoveSlab();

            TryRemoveLink();

            TryRemoveSteelBar();

            _numOfElementsSelected = _collectionsDirectSelected.NumberOfElements();
        }
        /// <summary>
        /// Deletes from Collections the selected elements of kind typeElement, or of every kind
        /// handled by DeleteElements when it is All. The flags let the caller empty the direct or
        /// the indirect set first, and a set emptied here is not deleted. By default the indirect
        /// set from earlier work is dropped and the direct set is deleted.
        /// </summary>
        public static void Delete(ModelLibrary.Collections Collections, ViewTypeEnum ViewType, ElementTypeEnum typeElement, bool ClearCollectionsIndirectSelectedElements = true
            , bool ClearCollectionsDirectSelectedElements = false)
        {
            _viewType = ViewType;
            if (ClearCollectionsDirectSelectedElements) CollectionsDirectSelected.Clear();
            if (ClearCollectionsIndirectSelectedElements) CollectionsIndirectSelected.Clear();
            // ObjectSelectable is dropped before deletion, so no later click can receive an
            // element removed below.
            ObjectSelectable = null;

            // The direct set is deleted first. Deleting its computational elements can queue
            // parents that are left without children into CollectionsIndirectSelected through
            // TryDeleteParentElement.
            DeleteElements(Collections, _collectionsDirectSelected, typeElement);
            // DeleteElements handles geometry kinds before computational ones. Parents queued
            // while this pass deletes computational elements from the indirect set are therefore
            // reached only by the repeated call on the next line.
            DeleteElements(Collections, CollectionsIndirectSelected, typeElement);
            DeleteElements(Collections, CollectionsIndirectSelected, typeElement);

            // Removes the NodeC and node entries that no element uses any more, from both sets.
            // Deletions above, such as restraint removal, may have queued nodes into the indirect
            // set for this step.
            TryDeleteNode(Collections);

            // The indirect set is emptied so its leftovers do not carry into the next operation.
            CollectionsIndirectSelected.Clear();

            _numOfElementsSelected = _collectionsDirectSelected.NumberOfElements();
        }
        /// <summary>
        /// Calls the per-kind delete for each kind that typeElement names, or for all of them when
        /// it is All, against one selection set TempColl. Each call deletes the entries from
        /// Collections and empties the matching sub-collection of TempColl. Geometry kinds come
        /// first and computational kinds last, which the pass order in Delete depends on.
        /// </summary>
        private static void DeleteElements(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl, ElementTypeEnum typeElement)
        {
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.LineReference)
                TryDeleteLineReference(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.GeometryPanel)
                TryDeleteGeometryPanel(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.GeometryFrame)
                TryDeleteGeometryFrame(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.GeometrySlab)
                TryDeleteGeometrySlab(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.BarrelVault)
                TryDeleteBarrelVault(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.CrossVault)
                TryDeleteCrossVault(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.DomicalVault)
                TryDeleteDomicalVault(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.CloisterVault)
                TryDeleteCloisterVault(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.SpecchioVault)
                TryDeleteSpecchioVault(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Bridge)
                TryDeleteBridge(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Drum)
                TryDeleteDrums(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Dome)
                TryDeleteDomes(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.SurfaceRestraint)
                TryDeleteSurfaceRestraint(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.GeometryLineRestraint)
                TryDeleteGeometryLineRestraint(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.GeometryPointRestraint)
                TryDeleteGeometryPointRestraint(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.GeometryPanel)
                TryDeleteGeometryPanel(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Opening)
                TryDeleteOpening(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Arch)
                TryDeleteArco(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.GeometryFiber)
                TryDeleteGeometryFiber(Collections, TempColl);

            // Computational kinds. Deleting these can queue their parent geometry in
            // CollectionsIndirectSelected once the parent has no children left.
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Frame)
                TryDeleteFrame(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Truss)
                TryDeleteTruss(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Quad)
                TryDeleteQuad(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Fiber)
                TryDeleteFiber(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Solid)
                TryDeleteSolid(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Vertex)
                TryDeleteVertex(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Restraint)
                TryDeleteRestraint(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Slab)
                TryDeleteSlab(Collections, TempColl);
            if (typeElement == ElementTypeEnum.All || typeElement == ElementTypeEnum.Link)
                TryDeleteLink(Collections, TempColl);
        }
        /// <summary>
        /// Runs only the indirect half of node deletion. NodeC entries and nodes queued in
        /// CollectionsIndirectSelected are removed if unused, while the direct node selection stays
        /// as it is.
        /// </summary>
        public static void DeleteElementsInCollectionsIndirectSelected(ModelLibrary.Collections Collections)
        {
            TryDeleteNode(Collections, false);
        }
        /// <summary>
        /// Makes every element of every listed kind visible. Each typed collection does its own
        /// work, except LineReferences, whose collection type needs the private overload below.
        /// </summary>
        public static void SetAllAsVisible(ModelLibrary.Collections Collections)
        {
            Collections.Nodes.SetAllAsVisible();

            Collections.Archs.SetAllAsVisible();

            Collections.Domes.SetAllAsVisible();

            Collections.Drums.SetAllAsVisible();

            Collections.Frames.SetAllAsVisible();

            Collections.GeometryFrames.SetAllAsVisible();

            Collections.GeometryLineRestraints.SetAllAsVisible();

            Collections.SurfaceRestraints.SetAllAsVisible();

            Collections.GeometryPanels.SetAllAsVisible();

            Collections.GeometryPointRestraints.SetAllAsVisible();

            Collections.BarrelVaults.SetAllAsVisible();

            Collections.CrossVaults.SetAllAsVisible();

            Collections.DomicalVaults.SetAllAsVisible();

            Collections.SpecchioVaults.SetAllAsVisible();

            Collections.CloisterVaults.SetAllAsVisible();

            Collections.Interfaces.SetAllAsVisible();

            SetAllAsVisible(Collections.LineReferences);

            Collections.Openings.SetAllAsVisible();

            Collections.Truss.SetAllAsVisible();

            Collections.Quads.SetAllAsVisible();

            Collections.Restraints.SetAllAsVisible();

            Collections.Vertices.SetAllAsVisible();

            Collections.Solids.SetAllAsVisible();

            Collections.Links.SetAllAsVisible();

            Collections.GeometrySlabs.SetAllAsVisible();

            Collections.Slabs.SetAllAsVisible();

            Collections.Fibers.SetAllAsVisible();

            Collections.Bridges.SetAllAsVisible();

            Collections.GeometryFibers.SetAllAsVisible();
        }
        /// <summary>
        /// Applies each collection's SetSelectedAsVisible. For line references this shows the
        /// selected ones and hides the rest; the other collections define their own behaviour.
        /// </summary>
        public static void SetSelectedAsVisible(ModelLibrary.Collections Collections)
        {
            Collections.Nodes.SetSelectedAsVisible();

            Collections.Archs.SetSelectedAsVisible();

            Collections.Domes.SetSelectedAsVisible();

            Collections.Drums.SetSelectedAsVisible();

            Collections.Frames.SetSelectedAsVisible();

            Collections.GeometryFrames.SetSelectedAsVisible();

            Collections.GeometryLineRestraints.SetSelectedAsVisible();

            Collections.SurfaceRestraints.SetSelectedAsVisible();

            Collections.GeometryPanels.SetSelectedAsVisible();

            Collections.GeometryPointRestraints.SetSelectedAsVisible();

            Collections.BarrelVaults.SetSelectedAsVisible();

            Collections.CrossVaults.SetSelectedAsVisible();

            Collections.DomicalVaults.SetSelectedAsVisible();

            Collections.SpecchioVaults.SetSelectedAsVisible();

            Collections.CloisterVaults.SetSelectedAsVisible();

            Collections.Interfaces.SetSelectedAsVisible();

            SetSelectedAsVisible(Collections.LineReferences);

            Collections.Openings.SetSelectedAsVisible();

            Collections.Truss.SetSelectedAsVisible();

            Collections.Quads.SetSelectedAsVisible();

            Collections.Restraints.SetSelectedAsVisible();

            Collections.Vertices.SetSelectedAsVisible();

            Collections.Solids.SetSelectedAsVisible();

            Collections.Links.SetSelectedAsVisible();

            Collections.GeometrySlabs.SetSelectedAsVisible();

            Collections.Slabs.SetSelectedAsVisible();

            Collections.Fibers.SetSelectedAsVisible();

            Collections.Bridges.SetSelectedAsVisible();

            Collections.GeometryFibers.SetSelectedAsVisible();
        }
        /// <summary>
        /// Hides the selected elements of every listed kind. For line references, only those with
        /// Selected true are hidden and the others keep their state.
        /// </summary>
        public static void SetSelectedAsInVisible(ModelLibrary.Collections Collections)
        {
            Collections.Nodes.SetSelectedAsInVisible();

            Collections.Archs.SetSelectedAsInVisible();

            Collections.Domes.SetSelectedAsInVisible();

            Collections.Drums.SetSelectedAsInVisible();

            Collections.Frames.SetSelectedAsInVisible();

            Collections.GeometryFrames.SetSelectedAsInVisible();

            Collections.GeometryLineRestraints.SetSelectedAsInVisible();

            Collections.SurfaceRestraints.SetSelectedAsInVisible();

            Collections.GeometryPanels.SetSelectedAsInVisible();

            Collections.GeometryPointRestraints.SetSelectedAsInVisible();

            Collections.BarrelVaults.SetSelectedAsInVisible();

            Collections.CrossVaults.SetSelectedAsInVisible();

            Collections.DomicalVaults.SetSelectedAsInVisible();

            Collections.SpecchioVaults.SetSelectedAsInVisible();

            Collections.CloisterVaults.SetSelectedAsInVisible();

            Collections.Interfaces.SetSelectedAsInVisible();

            SetSelectedAsInVisible(Collections.LineReferences);

            Collections.Openings.SetSelectedAsInVisible();

            Collections.Truss.SetSelectedAsInVisible();

            Collections.Quads.SetSelectedAsInVisible();

            Collections.Restraints.SetSelectedAsInVisible();

            Collections.Vertices.SetSelectedAsInVisible();

            Collections.Solids.SetSelectedAsInVisible();

            Collections.Links.SetSelectedAsInVisible();

            Collections.GeometrySlabs.SetSelectedAsInVisible();

            Collections.Slabs.SetSelectedAsInVisible();

            Collections.Fibers.SetSelectedAsInVisible();

            Collections.Bridges.SetSelectedAsInVisible();

            Collections.GeometryFibers.SetSelectedAsInVisible();
        }
        /// <summary>
        /// Flips Visible on every element of every listed kind, so calling it twice restores the
        /// earlier visibility.
        /// </summary>
        public static void SetInvertVisibility(ModelLibrary.Collections Collections)
        {
            Collections.Nodes.SetInvertVisibility();

            Collections.Archs.SetInvertVisibility();

            Collections.Domes.SetInvertVisibility();

            Collections.Drums.SetInvertVisibility();

            Collections.Frames.SetInvertVisibility();

            Collections.GeometryFrames.SetInvertVisibility();

            Collections.GeometryLineRestraints.SetInvertVisibility();

            Collections.SurfaceRestraints.SetInvertVisibility();

            Collections.GeometryPanels.SetInvertVisibility();

            Collections.GeometryPointRestraints.SetInvertVisibility();

            Collections.BarrelVaults.SetInvertVisibility();

            Collections.CrossVaults.SetInvertVisibility();

            Collections.DomicalVaults.SetInvertVisibility();

            Collections.SpecchioVaults.SetInvertVisibility();

            Collections.CloisterVaults.SetInvertVisibility();

            Collections.Interfaces.SetInvertVisibility();

            SetInvertVisibility(Collections.LineReferences);

            Collections.Openings.SetInvertVisibility();

            Collections.Truss.SetInvertVisibility();

            Collections.Quads.SetInvertVisibility();

            Collections.Restraints.SetInvertVisibility();

            Collections.Vertices.SetInvertVisibility();

            Collections.Solids.SetInvertVisibility();

            Collections.Links.SetInvertVisibility();

            Collections.GeometrySlabs.SetInvertVisibility();

            Collections.Slabs.SetInvertVisibility();

            Collections.Fibers.SetInvertVisibility();

            Collections.Bridges.SetInvertVisibility();

            Collections.GeometryFibers.SetInvertVisibility();
        }

        /// <summary>
        /// Plain loops over the line reference dictionary. They provide, for
        /// LineReferenceCollection, the three visibility operations that the typed element
        /// collections offer themselves.
        /// </summary>
        private static void SetInvertVisibility(CommonObjectCollection.LineReferenceCollection myCollection)
        {
            foreach (var item in myCollection.Collection.Values)
            {
                item.Visible = !item.Visible;
            }
        }
        private static void SetAllAsVisible(CommonObjectCollection.LineReferenceCollection myCollection)
        {
            foreach (var item in myCollection.Collection.Values)
            {
                item.Visible = true;
            }
        }
        /// <summary>
        /// Elements that are not selected are left untouched here, unlike SetSelectedAsVisible,
        /// which assigns every entry.
        /// </summary>
        private static void SetSelectedAsInVisible(CommonObjectCollection.LineReferenceCollection myCollection)
        {
            foreach (var item in myCollection.Collection.Values.Where(x => x.Selected))
            {
                item.Visible = false;
            }
        }
        /// <summary>
        /// For line references, the selected ones are set visible and every other one is hidden.
        /// </summary>
        private static void SetSelectedAsVisible(CommonObjectCollection.LineReferenceCollection myCollection)
        {
            foreach (var item in myCollection.Collection.Values)
            {
                item.Visible = item.Selected;
            }
        }
        /// <summary>
        /// Generic rectangle picker. ModelOperations fills tempCollection with the elements of
        /// myCollection that the rectangle catches. Each caught element that is visible and not yet
        /// selected is flagged Selected and stored in the direct set under a new key. Already
        /// selected elements are left alone, so a rectangle never deselects, and nothing is added
        /// when the catch routine returns false.
        /// </summary>
        private static void TryAddByRect<T>(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections AllCollections
            , Objects.ElementCollection<T> myCollection, Objects.ElementCollection<T> myCollectionDirectSelected
            , bool CatchInComputationalElements = false
            ) where T : Objects.Element
        {
            // This bag is replaced through the out argument; only the bag filled by the catch
            // routine is read.
            ConcurrentBag<Objects.Element> tempCollection = new ConcurrentBag<Objects.Element>();
            if (ModelOperations.CatchInRectangularSelection(Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, AllCollections
                , myCollection.elements, out tempCollection, CatchInComputationalElements))
            {
                foreach (Objects.Element _obj in tempCollection)
                {
                    if (!_obj.Selected && _obj.Visible)
                    {
                        _obj.Selected = true;
                        // The selection key comes from newKey, not from the element's model key.
                        // The cast back to T holds because the caught elements come from
                        // myCollection of the same T.
                        int newKey = myCollectionDirectSelected.newKey;
                        myCollectionDirectSelected.Collection.TryAdd(newKey, (T)_obj);
                    }
                }
            }
            tempCollection = null;
        }

        /// <summary>
        /// Applies the same rules as the generic version to line references, whose collection type
        /// is separate. MaxDegreeOfParallelism 1 makes the loop handle one item at a time, and
        /// TryAdd is repeated until the dictionary accepts the entry.
        /// </summary>
        private static void TryAddByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections AllCollections, CommonObjectCollection.LineReferenceCollection myCollection, CommonObjectCollection.LineReferenceCollection myCollectionDirectSelected, bool CatchInComputationalElements = false)
        {
            ConcurrentBag<Objects.LineReference> tempColl = new ConcurrentBag<Objects.LineReference>();
            if (ModelOperations.CatchInRectangularSelection(Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, AllCollections, myCollection.Collection, out tempColl))
            {
                System.Threading.Tasks.Parallel.ForEach(tempColl, new System.Threading.Tasks.ParallelOptions() { MaxDegreeOfParallelism = 1 }, (_obj, loopState) =>
                {
                    lock (_obj)
                    {
                        if (!_obj.Selected && _obj.Visible)
                        {
                            _obj.Selected = true;
                            int newKey = myCollectionDirectSelected.newKey;
                            bool added = false;
                            while (!added)
                            {
                                added = myCollectionDirectSelected.Collection.TryAdd(newKey, _obj);
                            }
                        }
                    }
                });
            }
            tempColl = null;
        }
        /// <summary>
        /// Click toggle for one kind. In add mode, a click on an element already in the selection
        /// removes its entry and flips Selected from true to false. Otherwise an unselected element
        /// is flagged and added under a new key. With add mode off, a click on an already selected
        /// element does nothing.
        /// </summary>
        private static void TryAddOrRemoveByClick<T>(Objects.ElementCollection<T> myCollectionDirectSelected, T e) where T : Objects.Element
        {
            // Contains compares against the dictionary values with Equals, so this is a linear
            // scan of the current selection.
            if (_addInSelecting && myCollectionDirectSelected.Collection.Values.Contains(e))
            {
                //...remove object from selection
                System.Collections.Generic.IEnumerable<KeyValuePair<int, T>> pairToRemove =
                        myCollectionDirectSelected.Collection.Where(x => x.Value.Equals(e));

                // The entry is keyed by its selection key, not the element key, so it is found by
                // scanning the pairs for the matching value. The element removed through TryRemove
                // is the one whose flag is flipped.
                if (pairToRemove.Count() > 0)
                {
                    var pair = pairToRemove.First();
                    myCollectionDirectSelected.Collection.TryRemove(pair.Key, out T _el);
                    _el.Selected = !_el.Selected;
                }
            }
            else if (!e.Selected)
            {
                e.Selected = true;
                // TryAdd is repeated with the same newKey until the dictionary accepts the entry.
                int newKey = myCollectionDirectSelected.newKey;
                bool added = false;
                while (!added)
                {
                    added = myCollectionDirectSelected.Collection.TryAdd(newKey, e);
                }
            }
        }
        /// <summary>
        /// Deselects every element of one kind: flags are cleared in parallel, then the
        /// sub-collection is emptied, while the elements stay in the model. The worker count is
        /// min(count, ParallelismDegree) but at least 1; for example, 3 items with a degree of 8
        /// use 3 workers. An empty sub-collection is skipped.
        /// </summary>
        private static void TryRemoveElements<T>(Objects.ElementCollection<T> myCollectionDirectSelected) where T : Objects.Element
        {
            if (myCollectionDirectSelected.Count > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(myCollectionDirectSelected.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(myCollectionDirectSelected.Count, DefaultValues.ParallelismDegree)) }, (_obj, loopState) =>
                {
                    _obj.Selected = false;
                });
                // Parallel.ForEach returns only when every item is done, so Clear runs after all
                // flags are reset.
                myCollectionDirectSelected.Clear();
            }
        }
        /// <summary>
        /// Deletes every element of one selection sub-collection from the model in parallel, then
        /// empties the sub-collection. The element kind is read from the first entry and used for
        /// the whole batch, so the sub-collection must hold a single kind.
        /// </summary>
        private static void TryDeleteElements<T>(ModelLibrary.Collections Collections, Objects.ElementCollection<T> myCollectionSelected, bool AskIfDelete = false) where T : Objects.Element
        {
            // AskIfDelete is set to false whatever the caller passes, so this batch path shows no
            // prompt, neither for the element nor for its parent.
            AskIfDelete = false;
            if (myCollectionSelected.Count > 0)
            {
                ElementTypeEnum type = myCollectionSelected.Collection.First().Value.TypeElem;
                // delete starts at Nothing, which the per-element switch treats like Yes. It is
                // passed by reference and shared by all workers of the loop.
                var delete = MessageBoxCustomActionEnum.Nothing;
                System.Threading.Tasks.Parallel.ForEach(myCollectionSelected.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(myCollectionSelected.Count, DefaultValues.ParallelismDegree)) }, (_obj, loopState) =>
                {
                    // Each element is locked while its delete runs.
                    lock (_obj)
                    {
                        // saveOnDB is passed as false; among the cases below, only
                        // SurfaceRestraintOperations.Delete receives it.
                        TryDeleteElements(Collections, _obj, type, AskIfDelete, ref delete, false);
                    }
                });
                myCollectionSelected.Clear();
            }
        }
        /// <summary>
        /// Deletes one element according to its kind, through an Operations class or the element's
        /// own Delete, then removes its loads. Frames, links, trusses, slabs, quads, fibers,
        /// vertices, solids and restraints can be confirmed one by one, and once deleted they pass
        /// their parent to TryDeleteParentElement. Interfaces are removed by key only, and a kind
        /// not listed only loses its loads.
        /// </summary>
        private static void TryDeleteElements(ModelLibrary.Collections Collections, Objects.Element _obj, ElementTypeEnum type, bool AskIfDelete, ref MessageBoxCustomActionEnum delete, bool saveOnDB)
        {
            switch (type)
            {
                case ElementTypeEnum.Frame:
                    // The prompt appears only when asking is on and the running answer is neither
                    // YesToAll nor Nothing. With Yes or Nothing the element is deleted; otherwise
                    // only its Selected flag is cleared. Because Nothing skips the prompt and then
                    // deletes, a run that starts at Nothing deletes without asking.
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        Objects.Frame _ff = _obj.GetAs<Objects.Frame>();
                        FrameOperations.Delete(_ff);
                        // The parent check runs after the frame has been deleted, so the frame no
                        // longer counts when HasChildren is evaluated.
                        TryDeleteParentElement(Collections, _ff.ParentKey, _ff.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Link:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        var _l = _obj.GetAs<Objects.ComputationalElements.Link>();
                        LinkOperations.Delete(Collections, _l);
                        TryDeleteParentElement(Collections, _l.ParentKey, _l.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                // Geometry kinds are deleted through their Operations class, with no prompt and,
                // except openings and line restraints, no parent check.
                case ElementTypeEnum.GeometryFiber:
                    GeometryFiberOperations.Delete(Collections, (Objects.GeometryFiber)_obj);
                    break;
                case ElementTypeEnum.GeometryFrame:
                    GeometryFrameOperations.Delete(Collections, (Objects.GeometryFrame)_obj);
                    break;
                case ElementTypeEnum.GeometrySlab:
                    GeometrySlabOperations.Delete(Collections, (Objects.GeometrySlab)_obj);
                    break;
                case ElementTypeEnum.GeometryPanel:
                    GeometryPanelOperations.Delete(Collections, (Objects.GeometryPanel)_obj);
                    break;
                // Openings and geometry line restraints still pass their parent on, so a parent
                // left empty by them is queued too.
                case ElementTypeEnum.Opening:
                    var _opening = (Objects.Opening)_obj;
                    OpeningOperations.Delete(Collections, _opening);
                    TryDeleteParentElement(Collections, _opening.ParentKey, _opening.ParentTypeElement, AskIfDelete, ref delete);
                    break;
                case ElementTypeEnum.GeometryLineRestraint:
                    var _gLine = (Objects.GeometryLineRestraint)_obj;
                    GeometryLineRestraintOperations.Delete(Collections, _gLine);
                    TryDeleteParentElement(Collections, _gLine.ParentKey, _gLine.ParentType, AskIfDelete, ref delete);
                    break;
                case ElementTypeEnum.GeometryPointRestraint:
                    var _gPoint = (Objects.GeometryPointRestraint)_obj;
                    GeometryPointRestraintOperations.Delete(Collections, (Objects.GeometryPointRestraint)_obj);
                    break;
                case ElementTypeEnum.SurfaceRestraint:
                    // Surface restraints are the only kind here that receive saveOnDB.
                    SurfaceRestraintOperations.Delete(Collections, (Objects.SurfaceRestraint)_obj, saveOnDB);
                    break;
                case ElementTypeEnum.BarrelVault:
                    BarrelVaultOperations.Delete(Collections, (Objects.BarrelVault)_obj);
                    break;
                case ElementTypeEnum.CrossVault:
                    CrossVaultOperations.Delete(Collections, (Objects.CrossVault)_obj);
                    break;
                case ElementTypeEnum.SpecchioVault:
                    SpecchioVaultOperations.Delete(Collections, (Objects.SpecchioVault)_obj);
                    break;
                case ElementTypeEnum.DomicalVault:
                    DomicalVaultOperations.Delete(Collections, (Objects.DomicalVault)_obj);
                    break;
                case ElementTypeEnum.CloisterVault:
                    CloisterVaultOperations.Delete(Collections, (Objects.CloisterVault)_obj);
                    break;
                case ElementTypeEnum.Drum:
                    DrumOperations.Delete(Collections, (Objects.Drum)_obj);
                    break;
                case ElementTypeEnum.Dome:
                    DomeOperations.Delete(Collections, (Objects.Dome)_obj);
                    break;
                case ElementTypeEnum.Arch:
                    ArchOperations.Delete(Collections, (Objects.Arch)_obj);
                    break;
                case ElementTypeEnum.Truss:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        var _truss = _obj.GetAs<Objects.Truss>();
                        TrussOperations.Delete(Collections, _truss);
                        TryDeleteParentElement(Collections, _truss.ParentKey, _truss.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Slab:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        var _slab = _obj.GetAs<Objects.ComputationalElements.Slab>();
                        // Slabs, quads and fibers are removed through their own Delete method
                        // rather than an Operations class.
                        _slab.Delete(Collections);
                        TryDeleteParentElement(Collections, _slab.ParentKey, _slab.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Quad:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        var _el = _obj.GetAs<Objects.Quad>();
                        _el.Delete();
                        TryDeleteParentElement(Collections, _el.ParentKey, _el.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Fiber:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        var _el = _obj.GetAs<Objects.Fiber>();
                        _el.Delete();
                        TryDeleteParentElement(Collections, _el.ParentKey, _el.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Vertex:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        var _el = _obj.GetAs<Objects.Vertex>();
                        VertexOperations.Delete(Collections, _el);
                        TryDeleteParentElement(Collections, _el.ParentKey, _el.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Solid:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        var _s = _obj.GetAs<Objects.Solid>();
                        SolidOperations.Delete(Collections, _s);
                        TryDeleteParentElement(Collections, _s.ParentKey, _s.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Restraint:
                    if (AskIfDelete && delete != MessageBoxCustomActionEnum.YesToAll && delete != MessageBoxCustomActionEnum.Nothing)
                    {
                        delete = AskIfDeleteThisObject(Collections, _obj);
                    }
                    if (delete == MessageBoxCustomActionEnum.Yes || delete == MessageBoxCustomActionEnum.Nothing)
                    {
                        // Restraints are handled in this method. Each node they reference is
                        // queued in the indirect set so node deletion can drop it when unused, the
                        // restraint key is taken off the parent's restraint list, and then the
                        // restraint leaves Collections.Restraints. If the restraint is no longer
                        // in the model, only the parent check runs.
                        var _r = _obj.GetAs<Objects.Restraint>();
                        if (Collections.Restraints.Collection.ContainsKey(_obj.Key))
                        {
                            foreach (var key in _r.NodeKeys)
                            {
                                if (Collections.Nodes.Get(key) != null)
                                {
                                    Objects.Node _n = Collections.Nodes.Get(key).GetAs<Objects.Node>();
                                    NodeOperations.AddNodeInCollectionsIndirectSelected(Collections, _n);
                                }
                            }
                            // ElementTypeEnum.All marks a restraint with no parent, so no lookup
                            // is made.
                            if (_r.ParentTypeElement != ElementTypeEnum.All)
                            {
                                var _parent = Collections.TryGetElement(_r.ParentKey, _r.ParentTypeElement);
                                if (_parent != null)
                                {
                                    var _restraintList = _parent.GetRestraintKeysList();
                                    // A null restraint list from the parent is skipped.
                                    if (_restraintList != null)
                                        _restraintList.Remove(_obj.Key);
                                }
                            }
                            Collections.Restraints.RemoveByKey(_r.Key);
                        }
                        TryDeleteParentElement(Collections, _r.ParentKey, _r.ParentTypeElement, AskIfDelete, ref delete);
                    }
                    else
                        _obj.Selected = false;
                    break;
                case ElementTypeEnum.Interface:
                    // Interfaces and InterfacesMF get no prompt and no parent handling; they are
                    // removed by key only.
                    Collections.Interfaces.RemoveByKey(_obj.Key);
                    break;
                case ElementTypeEnum.InterfaceMF:
                    Collections.InterfacesMF.RemoveByKey(_obj.Key);
                    break;
                default:
                    break;
            }
            // Reached for every element passed to this method, after the kind-specific step.
            LoadElementOperations.DeleteAllLoads(Collections, _obj);
        }
        /// <summary>
        /// Queues the parent of a deleted element when the parent has no children left;
        /// ParentTypeElement All means there is no parent. The parent is not deleted here. It is
        /// added to CollectionsIndirectSelected under a new key for its kind and is deleted by a
        /// later DeleteElements pass over the indirect set.
        /// </summary>
        private static void TryDeleteParentElement(ModelLibrary.Collections Collections, int ParentKey, ElementTypeEnum ParentTypeElement, bool AskIfDelete, ref MessageBoxCustomActionEnum delete)
        {
            if (ParentTypeElement != ElementTypeEnum.All)
            {
                var _element = Collections.TryGetElement(ParentKey, ParentTypeElement);
                if (_element != null && !_element.HasChildren())
                {
                    bool delParent = true;
                    if (AskIfDelete)
                    {
                        // The box names the parent's kind and key. Answering No leaves the parent
                        // in the model and out of the indirect set.
                        if (MessageBoxWindow.Show(_element.TypeElem.ToString() + '(' + _element.Key + ") will be deleted because has not children computational elements."
                            , UtilityLibrary.Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
                            delParent = false;
                    }

                    if (delParent)
                    {
                        CollectionsIndirectSelected.AddElementInCollection(CollectionsIndirectSelected.newKey(_element.TypeElem), _element);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the confirmation for one element and returns the answer, which defaults to Yes.
        /// Quads, vertices, restraints and solids count as generated: the box for them appears only
        /// when their parent still exists and names that parent, and a generated element with no
        /// parent gets Yes without a box. Every other kind gets a box saying it has no
        /// computational elements. The answer is read from the ret field of MessageBoxCustom after
        /// ShowDialog.
        /// </summary>
        private static MessageBoxCustomActionEnum AskIfDeleteThisObject(ModelLibrary.Collections Collections, Objects.Element _obj)
        {
            MessageBoxCustomActionEnum ret = MessageBoxCustomActionEnum.Yes;
            bool IsGenereted = false, haveParent = false;
            string parentType = "", parentKey = "";
            if (_obj is Objects.Quad)
            {
                IsGenereted = true;
                var _el = _obj as Objects.Quad;
                if (_el.ParentTypeElement != ElementTypeEnum.All
                    && Collections.TryGetElement(_el.ParentKey, _el.ParentTypeElement) != null)
                {
                    haveParent = true;
                    parentType = _el.ParentTypeElement.ToString();
                    parentKey = _el.ParentKey.ToString();
                }
            }
            else if (_obj is Objects.Vertex)
            {
                IsGenereted = true;
                var _el = _obj as Objects.Vertex;
                if (_el.ParentTypeElement != ElementTypeEnum.All
                    && Collections.TryGetElement(_el.ParentKey, _el.ParentTypeElement) != null)
                {
                    haveParent = true;
                    parentType = _el.ParentTypeElement.ToString();
                    parentKey = _el.ParentKey.ToString();
                }
            }
            else if (_obj is Objects.Restraint)
            {
                IsGenereted = true;
                var _el = _obj as Objects.Restraint;
                if (_el.ParentTypeElement != ElementTypeEnum.All
                    && Collections.TryGetElement(_el.ParentKey, _el.ParentTypeElement) != null)
                {
                    haveParent = true;
                    parentType = _el.ParentTypeElement.ToString();
                    parentKey = _el.ParentKey.ToString();
                }
            }
            else if (_obj is Objects.Solid)
            {
                IsGenereted = true;
                var _el = _obj as Objects.Solid;
                if (_el.ParentTypeElement != ElementTypeEnum.All
                    && Collections.TryGetElement(_el.ParentKey, _el.ParentTypeElement) != null)
                {
                    haveParent = true;
                    parentType = _el.ParentTypeElement.ToString();
                    parentKey = _el.ParentKey.ToString();
                }
            }

            if (IsGenereted && haveParent)
            {
                MessageBoxCustom.MessageBoxCustom _msgBox = new MessageBoxCustom.MessageBoxCustom
                    (_obj.TypeElem.ToString() + " (" + _obj.Name + ") is generated from " + parentType + " (" + parentKey + "). "
                    + "Do you want to delete this " + _obj.TypeElem.ToString() + "?");
                _msgBox.ShowDialog();
                ret = _msgBox.ret;
            }
            else if (!IsGenereted)
            {
                MessageBoxCustom.MessageBoxCustom _msgBox = new MessageBoxCustom.MessageBoxCustom
                    (_obj.TypeElem.ToString() + " (" + _obj.Name + ") has not computational elements. Do you want to delete this " + _obj.TypeElem.ToString() + "?");
                _msgBox.ShowDialog();
                ret = _msgBox.ret;
            }
            return ret;
        }
        private static void TryAddNodeByClick(Objects.Node _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Nodes, _obj);
        }
        /// <summary>
        /// Nodes are caught by NodeOperations, which receives the camera, the model and the stored
        /// _viewType but not the rectangle bounds given to the other kinds.
        /// </summary>
        private static void TryAddNodeByRect(ref Camera Camera, ModelLibrary.Collections Collections)
        {
            NodeOperations.CatchNodeInRectangularSelection(Camera, Collections, _viewType);
        }
        private static void TryRemoveNode()
        {
            TryRemoveElements(_collectionsDirectSelected.Nodes);
        }

        /// <summary>
        /// NodeC entries are handled first because removing an unused NodeC queues its node into
        /// the indirect set, and _TryDeleteNode then considers that node in the same call. The
        /// flags choose whether the direct set, the indirect set or both are processed.
        /// </summary>
        public static void TryDeleteNode(ModelLibrary.Collections Collections, bool RemoveNodesDirectSelected = true, bool RemoveNodesIndirectSelected = true)
        {
            _TryDeleteNodeC(Collections, RemoveNodesDirectSelected, RemoveNodesIndirectSelected);

            _TryDeleteNode(Collections, RemoveNodesDirectSelected, RemoveNodesIndirectSelected);
        }

        /// <summary>
        /// Removes the selected nodes that no element uses, together with the NodeC entries built
        /// on them; a selected node that is still used stays in the model. Example: selected nodes
        /// {4, 7}, with 7 used by a frame, remove node 4 and every NodeC whose NodeKey is 4.
        /// </summary>
        public static void _TryDeleteNode(ModelLibrary.Collections Collections, bool RemoveNodesDirectSelected = true, bool RemoveNodesIndirectSelected = true)
        {
            if ((RemoveNodesDirectSelected && CollectionsDirectSelected != null && _collectionsDirectSelected.Nodes.Count > 0)
                || (RemoveNodesIndirectSelected && CollectionsIndirectSelected != null && CollectionsIndirectSelected.Nodes.Count > 0))
            {
                // The used-node list is computed once, before any removal, and shared by both
                // halves.
                List<int> nodesUsed = Collections.GetKeysNodesUsed();

                if (RemoveNodesDirectSelected && CollectionsDirectSelected != null && _collectionsDirectSelected.Nodes.Count > 0)
                {
                    var nodesDirectSelected = CollectionsDirectSelected.Nodes.GetKeys();
                    // nodesUsed is a List, so each Contains is a linear scan. Both filters run
                    // with PLINQ and are materialized with ToList before the model is changed.
                    var nodesToDelete = nodesDirectSelected.AsParallel().Where(x => !nodesUsed.Contains(x)).ToList();
                    var nodecDirectSelected = Collections.NodeC.Collection.Values.AsParallel().Where(x => nodesToDelete.Contains(x.NodeKey)).ToList();
                    foreach (var item in nodesToDelete)
                    {
                        Collections.Nodes.RemoveByKey(item);
                    }
                    foreach (var item in nodecDirectSelected)
                    {
                        Collections.NodeC.RemoveByKey(item.Key);
                    }
                    // Clears Selected on the direct node entries and empties that sub-collection,
                    // including nodes that stayed because they are still used.
                    TryRemoveNode();
                }
                //...delete nodes in indirect selection only not referenced by other elements
                if (RemoveNodesIndirectSelected && CollectionsIndirectSelected != null && CollectionsIndirectSelected.Nodes.Count > 0)
                {
                    var nodesIndirectSelected = CollectionsIndirectSelected.Nodes.GetKeys();
                    var nodesToDelete = nodesIndirectSelected.AsParallel().Where(x => !nodesUsed.Contains(x)).ToList();
                    var nodecIndirectSelected = Collections.NodeC.Collection.Values.AsParallel().Where(x => nodesToDelete.Contains(x.NodeKey)).ToList();
                    foreach (var item in nodesToDelete)
                    {
                        Collections.Nodes.RemoveByKey(item);
                    }
                    foreach (var item in nodecIndirectSelected)
                    {
                        Collections.NodeC.RemoveByKey(item.Key);
                    }

                    // Only the indirect node list is emptied here; the nodes themselves were
                    // either removed above or are still in use.
                    CollectionsIndirectSelected.Nodes.Clear();
                }
            }
        }

        /// <summary>
        /// Removes the selected NodeC entries that NodeCOperations.IsNodeUsed reports as unused,
        /// and queues each one's node into the indirect set so _TryDeleteNode can remove it if
        /// nothing else uses it. Both loops take the NodeC lock and then the Nodes lock, in the
        /// same order, so the body runs one item at a time. The indirect NodeC list is emptied
        /// afterwards; the direct NodeC list is left as it is.
        /// </summary>
        public static void _TryDeleteNodeC(ModelLibrary.Collections Collections, bool RemoveNodesDirectSelected = true, bool RemoveNodesIndirectSelected = true)
        {
            if (RemoveNodesDirectSelected && CollectionsDirectSelected != null && _collectionsDirectSelected.NodeC.Count > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(_collectionsDirectSelected.NodeC.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(_collectionsDirectSelected.NodeC.Count, DefaultValues.ParallelismDegree)) }, (_obj, loopState) =>
                {
                    lock (Collections.NodeC.Collection)
                    {
                        lock (Collections.Nodes.Collection)
                        {
                            // Entries already gone from the model are skipped.
                            if (Collections.NodeC.Collection.ContainsKey(_obj.Key))
                                if (!ModelManagement.ComputationalElementsOperations.NodeCOperations.IsNodeUsed(Collections, _obj.Key))
                                {
                                    if (Collections.Nodes.Collection.ContainsKey(_obj.GetAs<Objects.ComputationalElements.NodeC>().NodeKey))
                                    {
                                        Objects.Node _node = Collections.Nodes.Get(_obj.GetAs<Objects.ComputationalElements.NodeC>().NodeKey).GetAs<Objects.Node>();
                                        lock (_node.NodecConnected)
                                        {
                                            NodeOperations.AddNodeInCollectionsIndirectSelected(Collections, _node);
                                        }
                                    }
                                    Collections.NodeC.RemoveByKey(_obj.Key);
                                }
                        }
                    }
                });
            }
            if (RemoveNodesIndirectSelected && CollectionsIndirectSelected != null && CollectionsIndirectSelected.NodeC.Count > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(CollectionsIndirectSelected.NodeC.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(CollectionsIndirectSelected.NodeC.Count, DefaultValues.ParallelismDegree)) }, (_obj, loopState) =>
                {
                    lock (Collections.NodeC.Collection)
                    {
                        lock (Collections.Nodes.Collection)
                        {
                            if (Collections.NodeC.Collection.ContainsKey(_obj.Key))
                                if (!ModelManagement.ComputationalElementsOperations.NodeCOperations.IsNodeUsed(Collections, _obj.Key))
                                {
                                    if (Collections.Nodes.Collection.ContainsKey(_obj.GetAs<Objects.ComputationalElements.NodeC>().NodeKey))
                                    {
                                        Objects.Node _node = Collections.Nodes.Get(_obj.GetAs<Objects.ComputationalElements.NodeC>().NodeKey).GetAs<Objects.Node>();
                                        lock (_node.NodecConnected)
                                        {
                                            NodeOperations.AddNodeInCollectionsIndirectSelected(Collections, _node);
                                        }
                                    }
                                    Collections.NodeC.RemoveByKey(_obj.Key);
                                }
                        }
                    }
                });

                // Cleared after the loop, once every queued NodeC has been processed.
                CollectionsIndirectSelected.NodeC.Clear();
            }
        }

        private static void TryAddGeometryFrameByClick(Objects.GeometryFrame _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.GeometryFrames, _obj);
        }
        private static void TryAddGeometryFrameByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            // Geometry frames pass true for CatchInComputationalElements, as do geometry slabs,
            // arches, the barrel, cross, cloister, domical and specchio vaults, bridges, drums and
            // domes; the other kinds use the default false. Its effect is decided inside
            // ModelOperations.CatchInRectangularSelection.
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.GeometryFrames, _collectionsDirectSelected.GeometryFrames, true);
        }
        private static void TryRemoveGeometryFrame()
        {
            TryRemoveElements(_collectionsDirectSelected.GeometryFrames);
        }
        private static void TryDeleteGeometryFrame(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.GeometryFrames);
        }
        /// <summary>
        /// Removes the indirect set's geometry frames from the model by key alone, without
        /// GeometryFrameOperations.Delete, then empties that sub-collection.
        /// </summary>
        private static void TryDeleteGeometryFrameOnlyFromIndirectSelected(ModelLibrary.Collections Collections)
        {
            if (CollectionsIndirectSelected.GeometryFrames.Count > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(CollectionsIndirectSelected.GeometryFrames.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(CollectionsIndirectSelected.GeometryFrames.Count, DefaultValues.ParallelismDegree)) }
                , (_obj, loopState) =>
                {
                    Collections.GeometryFrames.RemoveByKey(_obj.Key);
                });

                CollectionsIndirectSelected.GeometryFrames.Clear();
            }
        }

        private static void TryAddGeometrySlabByClick(Objects.GeometrySlab _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.GeometrySlabs, _obj);
        }
        private static void TryAddGeometrySlabByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.GeometrySlabs, _collectionsDirectSelected.GeometrySlabs, true);
        }
        private static void TryRemoveGeometrySlab()
        {
            TryRemoveElements(_collectionsDirectSelected.GeometrySlabs);
        }

        private static void TryDeleteGeometrySlab(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.GeometrySlabs);
        }
        private static void TryDeleteGeometrySlabOnlyFromIndirectSelected(ModelLibrary.Collections Collections)
        {
            if (CollectionsIndirectSelected.GeometrySlabs.Count > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(CollectionsIndirectSelected.GeometryFrames.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(CollectionsIndirectSelected.GeometrySlabs.Count, DefaultValues.ParallelismDegree)) }
                , (_obj, loopState) =>
                {
                    Collections.GeometrySlabs.RemoveByKey(_obj.Key);
                });

                CollectionsIndirectSelected.GeometrySlabs.Clear();
            }
        }
        /// <summary>
        /// Public, so other code can put a panel into the selection directly. It still follows the
        /// add mode left by the last SelectByClick and does not refresh _numOfElementsSelected.
        /// </summary>
        public static void TryAddGeometryPanelByClick(Objects.GeometryPanel _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.GeometryPanels, _obj);
        }

        private static void TryAddGeometryPanelByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.GeometryPanels, _collectionsDirectSelected.GeometryPanels);
        }
        private static void TryRemoveGeometryPanel()
        {
            TryRemoveElements(_collectionsDirectSelected.GeometryPanels);
        }

        private static void TryDeleteGeometryPanel(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.GeometryPanels);
        }
        /// <summary>
        /// Key-only removal from the model for the indirect set's panels, as done for geometry
        /// frames.
        /// </summary>
        private static void TryDeleteGeometryPanelOnlyFromIndirectSelected(ModelLibrary.Collections Collections)
        {
            if (CollectionsIndirectSelected.GeometryPanels.Count > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(CollectionsIndirectSelected.GeometryPanels.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(CollectionsIndirectSelected.GeometryPanels.Count, DefaultValues.ParallelismDegree)) }
                , (_obj, loopState) =>
                {
                    Collections.GeometryPanels.RemoveByKey(_obj.Key);
                });

                CollectionsIndirectSelected.GeometryPanels.Clear();
            }
        }

        /// <summary>
        /// Applies the same toggle as TryAddOrRemoveByClick, written out for the line reference
        /// collection, which is not an ElementCollection.
        /// </summary>
        private static void TryAddLineReferenceByClick(Objects.LineReference e)
        {
            if (_addInSelecting && _collectionsDirectSelected.LineReferences.Collection.Values.Contains(e))
            {
                //...remove object from selection
                System.Collections.Generic.IEnumerable<KeyValuePair<int, Objects.LineReference>> pairToRemove =
                        _collectionsDirectSelected.LineReferences.Collection.Where(x => x.Value.Equals(e));

                if (pairToRemove.Count() > 0)
                {
                    var pair = pairToRemove.First();
                    _collectionsDirectSelected.LineReferences.Collection.TryRemove(pair.Key, out Objects.LineReference _el);
                    _el.Selected = !_el.Selected;
                }
            }
            else if (!e.Selected)
            {
                e.Selected = true;
                int newKey = _collectionsDirectSelected.LineReferences.newKey;
                bool added = false;
                while (!added)
                {
                    added = _collectionsDirectSelected.LineReferences.Collection.TryAdd(newKey, e);
                }
            }
        }
        private static void TryAddLineReferenceByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            // Line references are rectangle-selected only while ModelDrawer shows them, so hidden
            // reference lines cannot be picked this way.
            if ((ModelDrawer.LineReferenceSettings.IsVisible))
                TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.LineReferences, _collectionsDirectSelected.LineReferences);
        }
        /// <summary>
        /// Deselects line references with the same parallel flag reset and clear as
        /// TryRemoveElements.
        /// </summary>
        private static void TryRemoveLineReference()
        {
            if (_collectionsDirectSelected.LineReferences.Count > 0)
            {
                System.Threading.Tasks.Parallel.ForEach(_collectionsDirectSelected.LineReferences.Collection.Values, new System.Threading.Tasks.ParallelOptions()
                { MaxDegreeOfParallelism = Math.Max(1, Math.Min(_collectionsDirectSelected.LineReferences.Count, DefaultValues.ParallelismDegree)) }, (_obj, loopState) =>
                {
                    _obj.Selected = false;
                });
                _collectionsDirectSelected.LineReferences.Clear();
            }
        }

        /// <summary>
        /// Removes every line reference of TempColl from the model by key, then empties TempColl.
        /// Unlike the other kinds, there is no separate Operations call and no parent handling.
        /// </summary>
        private static void TryDeleteLineReference(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            System.Threading.Tasks.Parallel.ForEach(TempColl.LineReferences.Collection.Values, new System.Threading.Tasks.ParallelOptions()
            { MaxDegreeOfParallelism = Math.Max(1, Math.Min(_collectionsDirectSelected.LineReferences.Count, DefaultValues.ParallelismDegree)) }, (_obj, loopState) =>
            {
                lock (_obj)
                {
                    Collections.LineReferences.RemoveByKey(_obj.Key);
                }
            });
            TempColl.LineReferences.Clear();
        }

        private static void TryAddOpeningByClick(Objects.Opening _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Openings, _obj);
        }
        private static void TryAddOpeningByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Openings, _collectionsDirectSelected.Openings);
        }
        private static void TryRemoveOpening()
        {
            TryRemoveElements(_collectionsDirectSelected.Openings);
        }
        private static void TryDeleteOpening(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Openings);
        }

        private static void TryAddArcoByClick(Objects.Arch _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Archs, _obj);
        }
        private static void TryAddArcoByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Archs, _collectionsDirectSelected.Archs, true);
        }
        private static void TryRemoveArco()
        {
            TryRemoveElements(_collectionsDirectSelected.Archs);
        }
        private static void TryDeleteArco(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Archs);
        }

        private static void TryAddSlabByClick(Objects.ComputationalElements.Slab _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Slabs, _obj);
        }
        private static void TryAddSlabByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Slabs, _collectionsDirectSelected.Slabs);
        }
        private static void TryRemoveSlab()
        {
            TryRemoveElements(_collectionsDirectSelected.Slabs);
        }
        private static void TryDeleteSlab(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Slabs);
        }

        private static void TryAddGeometryPointRestraintByClick(Objects.GeometryPointRestraint _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.GeometryPointRestraints, _obj);
        }
        private static void TryAddGeometryPointRestraintByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.GeometryPointRestraints, _collectionsDirectSelected.GeometryPointRestraints);
        }
        private static void TryRemoveGeometryPointRestraint()
        {
            TryRemoveElements(_collectionsDirectSelected.GeometryPointRestraints);
        }
        private static void TryDeleteGeometryPointRestraint(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.GeometryPointRestraints);
        }

        private static void TryAddSurfaceRestraintByClick(Objects.SurfaceRestraint _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.SurfaceRestraints, _obj);
        }
        private static void TryAddSurfaceRestraintByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.SurfaceRestraints, _collectionsDirectSelected.SurfaceRestraints);
        }
        private static void TryRemoveSurfaceRestraint()
        {
            TryRemoveElements(_collectionsDirectSelected.SurfaceRestraints);
        }
        private static void TryDeleteSurfaceRestraint(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.SurfaceRestraints);
        }

        private static void TryAddGeometryLineRestraintByClick(Objects.GeometryLineRestraint _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.GeometryLineRestraints, _obj);
        }
        private static void TryAddGeometryLineRestraintByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            // Geometry line restraints use GeometryLineRestraintOperations for rectangle catching
            // instead of TryAddByRect, so how they enter the selection is decided there.
            GeometryLineRestraintOperations.CatchInRectangularSelection(Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections);
        }
        private static void TryRemoveGeometryLineRestraint()
        {
            TryRemoveElements(_collectionsDirectSelected.GeometryLineRestraints);
        }
        private static void TryDeleteGeometryLineRestraint(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.GeometryLineRestraints);
        }

        private static void TryAddRestraintByClick(Objects.Restraint _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Restraints, _obj);
        }
        private static void TryAddRestraintByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Restraints, _collectionsDirectSelected.Restraints);
        }
        private static void TryDeleteRestraint(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Restraints);
        }
        private static void TryRemoveRestraint()
        {
            TryRemoveElements(_collectionsDirectSelected.Restraints);
        }

        private static void TryAddGeometryVaultByClick(Objects.BarrelVault _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.BarrelVaults, _obj);
        }
        private static void TryAddGeometryVaultByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, collections, collections.BarrelVaults, _collectionsDirectSelected.BarrelVaults, true);
        }
        private static void TryRemoveGeometryVault()
        {
            TryRemoveElements(_collectionsDirectSelected.BarrelVaults);
        }
        private static void TryDeleteBarrelVault(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.BarrelVaults);
        }

        private static void TryAddSpecchioVaultByClick(Objects.SpecchioVault _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.SpecchioVaults, _obj);
        }
        private static void TryAddSpecchioVaultByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, collections, collections.SpecchioVaults, _collectionsDirectSelected.SpecchioVaults, true);
        }
        private static void TryRemoveSpecchioVault()
        {
            TryRemoveElements(_collectionsDirectSelected.SpecchioVaults);
        }

        private static void TryDeleteSpecchioVault(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.SpecchioVaults);
        }

        private static void TryAddCrossVaultByClick(Objects.CrossVault _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.CrossVaults, _obj);
        }
        private static void TryAddCrossVaultByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, collections, collections.CrossVaults, _collectionsDirectSelected.CrossVaults, true);
        }
        private static void TryRemoveCrossVault()
        {
            TryRemoveElements(_collectionsDirectSelected.CrossVaults);
        }
        private static void TryDeleteCrossVault(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.CrossVaults);
        }

        private static void TryAddDomicalVaultByClick(Objects.DomicalVault _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.DomicalVaults, _obj);
        }
        private static void TryAddDomicalVaultByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, collections, collections.DomicalVaults, _collectionsDirectSelected.DomicalVaults, true);
        }
        private static void TryRemoveDomicalVault()
        {
            TryRemoveElements(_collectionsDirectSelected.DomicalVaults);
        }
        private static void TryDeleteDomicalVault(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.DomicalVaults);
        }
        private static void TryAddBridgeByClick(Objects.Bridge _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Bridges, _obj);
        }
        private static void TryAddBridgeByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, collections, collections.Bridges, _collectionsDirectSelected.Bridges, true);
        }
        private static void TryRemoveBridge()
        {
            TryRemoveElements(_collectionsDirectSelected.Bridges);
        }
        private static void TryDeleteBridge(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Bridges);
        }
        private static void TryAddCloisterVaultByClick(Objects.CloisterVault _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.CloisterVaults, _obj);
        }
        private static void TryAddCloisterVaultByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, collections, collections.CloisterVaults, _collectionsDirectSelected.CloisterVaults, true);
        }
        private static void TryRemoveCloisterVault()
        {
            TryRemoveElements(_collectionsDirectSelected.CloisterVaults);
        }
        private static void TryDeleteCloisterVault(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.CloisterVaults);
        }

        private static void TryAddDrumByClick(Objects.Drum _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Drums, _obj);
        }
        private static void TryAddDrumByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, collections, collections.Drums, _collectionsDirectSelected.Drums, true);
        }
        private static void TryRemoveDrums()
        {
            TryRemoveElements(_collectionsDirectSelected.Drums);
        }

        private static void TryDeleteDrums(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Drums);
        }

        private static void TryAddDomeByClick(Objects.Dome _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Domes, _obj);
        }
        private static void TryAddDomeByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Domes, _collectionsDirectSelected.Domes, true);
        }
        private static void TryRemoveDomes()
        {
            TryRemoveElements(_collectionsDirectSelected.Domes);
        }
        private static void TryDeleteDomes(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Domes);
        }

        /// <summary>
        /// Public, so other code can add a truss directly. It obeys the add mode left by the last
        /// SelectByClick and does not refresh _numOfElementsSelected; the other public
        /// TryAdd*ByClick helpers behave the same way.
        /// </summary>
        public static void TryAddTrussByClick(Objects.Truss _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Truss, _obj);
        }
        private static void TryAddTrussByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Truss, _collectionsDirectSelected.Truss);
        }
        private static void TryRemoveTruss()
        {
            TryRemoveElements(_collectionsDirectSelected.Truss);
        }
        private static void TryDeleteTruss(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Truss);
        }

        public static void TryAddFrameByClick(Objects.Frame _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Frames, _obj);
        }
        private static void TryAddFrameByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Frames, _collectionsDirectSelected.Frames);
        }
        private static void TryRemoveFrame()
        {
            TryRemoveElements(_collectionsDirectSelected.Frames);
        }
        private static void TryDeleteFrame(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Frames);
        }
        public static void TryAddLinkByClick(Objects.ComputationalElements.Link _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Links, _obj);
        }
        private static void TryAddLinkByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Links, _collectionsDirectSelected.Links);
        }
        private static void TryRemoveLink()
        {
            TryRemoveElements(_collectionsDirectSelected.Links);
        }
        private static void TryDeleteLink(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Links);
        }
        public static void TryAddSteelBarByClick(ModelLibrary.ComputationalElements.SteelBarMeshLine _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.SteelBarMeshLines, _obj);
        }
        private static void TryAddSteelBarByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.SteelBarMeshLines, _collectionsDirectSelected.SteelBarMeshLines);
        }
        private static void TryRemoveSteelBar()
        {
            TryRemoveElements(_collectionsDirectSelected.SteelBarMeshLines);
        }
        private static void TryDeleteSteelBar(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.SteelBarMeshLines);
        }
        public static void TryAddQuadByClick(Objects.Quad _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Quads, _obj);
        }
        private static void TryAddQuadByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Quads, _collectionsDirectSelected.Quads);
        }
        private static void TryRemoveQuad()
        {
            TryRemoveElements(_collectionsDirectSelected.Quads);
        }
        private static void TryDeleteQuad(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Quads);
        }
        public static void TryAddGeometryFiberByClick(Objects.GeometryFiber _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.GeometryFibers, _obj);
        }
        private static void TryAddGeometryFiberByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.GeometryFibers, _collectionsDirectSelected.GeometryFibers);
        }
        private static void TryRemoveGeometryFiber()
        {
            TryRemoveElements(_collectionsDirectSelected.GeometryFibers);
        }
        private static void TryDeleteGeometryFiber(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.GeometryFibers);
        }
        public static void TryAddFiberByClick(Objects.Fiber _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Fibers, _obj);
        }
        private static void TryAddFiberByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Fibers, _collectionsDirectSelected.Fibers);
        }
        private static void TryRemoveFiber()
        {
            TryRemoveElements(_collectionsDirectSelected.Fibers);
        }
        private static void TryDeleteFiber(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Fibers);
        }
        public static void TryAddSolidByClick(Objects.Solid _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Solids, _obj);
        }
        private static void TryAddSolidByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Solids, _collectionsDirectSelected.Solids);
        }
        private static void TryRemoveSolid()
        {
            TryRemoveElements(_collectionsDirectSelected.Solids);
        }
        private static void TryDeleteSolid(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Solids);
        }
        public static void TryAddVertexByClick(Objects.Vertex _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Vertices, _obj);
        }
        private static void TryAddVertexByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Vertices, _collectionsDirectSelected.Vertices);
        }
        private static void TryRemoveVertex()
        {
            TryRemoveElements(_collectionsDirectSelected.Vertices);
        }
        private static void TryDeleteVertex(ModelLibrary.Collections Collections, ModelLibrary.Collections TempColl)
        {
            TryDeleteElements(Collections, TempColl.Vertices);
        }
        public static void TryAddInterfaceByClick(Objects.Interface _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.Interfaces, _obj);
        }
        private static void TryAddInterfaceByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.Interfaces, _collectionsDirectSelected.Interfaces);
        }
        private static void TryRemoveInterface()
        {
            TryRemoveElements(_collectionsDirectSelected.Interfaces);
        }
        /// <summary>
        /// Deletes interfaces from both the direct and the indirect set; each TryDeleteElements
        /// call empties the sub-collection it processed.
        /// </summary>
        private static void TryDeleteInterface(ModelLibrary.Collections Collections)
        {
            TryDeleteElements(Collections, _collectionsDirectSelected.Interfaces);
            TryDeleteElements(Collections, CollectionsIndirectSelected.Interfaces);
        }

        public static void TryAddInterfaceMFByClick(Objects.InterfaceMF _obj)
        {
            TryAddOrRemoveByClick(_collectionsDirectSelected.InterfacesMF, _obj);
        }
        private static void TryAddInterfaceMFByRect(ref Camera Camera, bool IntersectMode, float Xmin, float Xmax, float Ymin, float Ymax, ModelLibrary.Collections Collections)
        {
            TryAddByRect(ref Camera, IntersectMode, Xmin, Xmax, Ymin, Ymax, Collections, Collections.InterfacesMF, _collectionsDirectSelected.InterfacesMF);
        }
        private static void TryRemoveInterfaceMF()
        {
            TryRemoveElements(_collectionsDirectSelected.InterfacesMF);
        }
        /// <summary>
        /// Same two-set deletion for InterfacesMF: direct entries first, then indirect ones.
        /// </summary>
        private static void TryDeleteInterfaceMF(ModelLibrary.Collections Collections)
        {
            TryDeleteElements(Collections, _collectionsDirectSelected.InterfacesMF);
            TryDeleteElements(Collections, CollectionsIndirectSelected.InterfacesMF);
        }
    }
}
