using System;
using System.Collections.Generic;
using System.Linq;
using CommonObjectCollection;
using ModelLibrary.ComputationalElements;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.ConstitutiveLaw;
using Objects.Loads;
using Objects.ModelProperty;
using Objects.Template;
using UtilityLibrary.Tipi;

namespace ModelLibrary
{
    /// <summary>
    /// The store of every model element: one keyed collection per element type, the templates,
    /// the loads, the analyses and the seismic data. A Collections built with setEventsHandler
    /// true forwards the events of its element collections (element added, removed, changed,
    /// redrawn) through its own events, which the Model listens to. Selection sets are built with
    /// false: they hold the model's own elements, so they neither subscribe to them nor forward
    /// anything.
    /// </summary>
    public class Collections
    {
        #region NestedTypes
        public delegate void RedrawEventHandler(object sender, EventArgs e);
        public delegate void IsModelModifiedEventHandler(object sender, IsModelModifiedEventArgs e);
        public delegate void IsGeometryModifiedEventHandler(object sender, EventArgs e);
        public delegate void IsGeometryCustomizedEventHandler(object sender, EventArgs e);
        public delegate void IsModelPointEventHandler(object sender, Element.IsModelPointEventArgs e);
        #endregion

        #region Events
        public event RedrawEventHandler Redraw;
        public event IsModelModifiedEventHandler IsModelModifiedEvent;
        public event IsGeometryModifiedEventHandler IsGeometryModifiedEvent;
        public event IsGeometryCustomizedEventHandler IsGeometryCustomizedEvent;
        public event IsModelPointEventHandler IsModelPointEvent;

        private void OnRedraw(object sender, EventArgs e)
        {
            Redraw?.Invoke(sender, e);
        }
        private void OnChangedIsModelModified(object sender, IsModelModifiedEventArgs e)
        {
            System.Threading.Interlocked.Increment(ref _version);
            IsModelModifiedEvent?.Invoke(sender, e);
        }
        private void OnChangedIsGeometryModified(object sender, EventArgs e)
        {
            System.Threading.Interlocked.Increment(ref _version);
            IsGeometryModifiedEvent?.Invoke(sender, e);
        }
        private void OnChangedIsGeometryCustomized(object sender, EventArgs e)
        {
            IsGeometryCustomizedEvent?.Invoke(sender, e);
        }
        private void OnChangedIsModelPoint(object sender, Element.IsModelPointEventArgs e)
        {
            IsModelPointEvent?.Invoke(sender, e);
        }
        #endregion

        #region Element collections
        public NodeCollection Nodes = new NodeCollection();
        public ElementCollection<Objects.ComputationalElements.NodeC> NodeC = new ElementCollection<Objects.ComputationalElements.NodeC>();
        public ElementCollection<Objects.NodeBC> NodeBC = new ElementCollection<Objects.NodeBC>();
        public ElementCollection<Frame> Frames = new ElementCollection<Frame>();
        public ElementCollection<Quad> Quads = new ElementCollection<Quad>();
        public ElementCollection<Vertex> Vertices = new ElementCollection<Vertex>();
        public ElementCollection<Solid> Solids = new ElementCollection<Solid>();
        public ElementCollection<Fiber> Fibers = new ElementCollection<Fiber>();
        public ElementCollection<Objects.Truss> Truss = new ElementCollection<Objects.Truss>();
        public ElementCollection<Slab> Slabs = new ElementCollection<Slab>();
        public ElementCollection<Link> Links = new ElementCollection<Link>();
        public ElementCollection<Joint> Joints = new ElementCollection<Joint>();
        public ElementCollection<Restraint> Restraints = new ElementCollection<Restraint>();
        public ElementCollection<SurfaceRestraint> SurfaceRestraints = new ElementCollection<SurfaceRestraint>();
        public ElementCollection<PConstraint> PConstraints = new ElementCollection<PConstraint>();
        public ElementCollection<InternalConstraint> InternalConstraints = new ElementCollection<InternalConstraint>();
        public InterfacesCollection Interfaces = new InterfacesCollection();
        public InterfacesCollectionMF InterfacesMF = new InterfacesCollectionMF();
        public ElementCollection<SteelBarMeshLine> SteelBarMeshLines = new ElementCollection<SteelBarMeshLine>();

        public ElementCollection<GeometryPanel> GeometryPanels = new ElementCollection<GeometryPanel>();
        public ElementCollection<GeometryFrame> GeometryFrames = new ElementCollection<GeometryFrame>();
        public ElementCollection<GeometrySlab> GeometrySlabs = new ElementCollection<GeometrySlab>();
        public ElementCollection<GeometryFiber> GeometryFibers = new ElementCollection<GeometryFiber>();
        public ElementCollection<GeometryLineRestraint> GeometryLineRestraints = new ElementCollection<GeometryLineRestraint>();
        public ElementCollection<GeometryPointRestraint> GeometryPointRestraints = new ElementCollection<GeometryPointRestraint>();
        public ElementCollection<Arch> Archs = new ElementCollection<Arch>();
        public ElementCollection<Drum> Drums = new ElementCollection<Drum>();
        public ElementCollection<Dome> Domes = new ElementCollection<Dome>();
        public ElementCollection<Opening> Openings = new ElementCollection<Opening>();
        public ElementCollection<BarrelVault> BarrelVaults = new ElementCollection<BarrelVault>();
        public ElementCollection<CrossVault> CrossVaults = new ElementCollection<CrossVault>();
        public ElementCollection<DomicalVault> DomicalVaults = new ElementCollection<DomicalVault>();
        public ElementCollection<CloisterVault> CloisterVaults = new ElementCollection<CloisterVault>();
        public ElementCollection<SpecchioVault> SpecchioVaults = new ElementCollection<SpecchioVault>();
        public ElementCollection<FiberVault> FiberVaults = new ElementCollection<FiberVault>();
        public ElementCollection<Bridge> Bridges = new ElementCollection<Bridge>();
        #endregion

        #region Other model objects
        /// <summary>Model points and frame sections are plain BaseObjects, keyed like elements.</summary>
        public BaseObjectCollection ModelPoints = new BaseObjectCollection();
        public BaseObjectCollection FrameSections = new BaseObjectCollection();
        public ConstitutiveLawCollection ConstitutiveLaws = new ConstitutiveLawCollection();

        public LayerCollection Layers = new LayerCollection();
        public GridCoordinateCollection GridCoordinates = new GridCoordinateCollection();
        public LineReferenceCollection LineReferences = new LineReferenceCollection();
        public TexturesCollection Textures = new TexturesCollection();

        public LoadElementCollection LoadElements = new LoadElementCollection();
        /// <summary>Loads shown while a vehicle load is previewed; never saved.</summary>
        public LoadElementCollection LoadElementsPreview = new LoadElementCollection();

        public SortedList<int, TemplateBase> Templates = new SortedList<int, TemplateBase>();
        public SortedList<int, ActionTable> ActionTables = new SortedList<int, ActionTable>();
        public SortedList<int, CombinationCoefficient> CombinationCoefficients = new SortedList<int, CombinationCoefficient>();
        public SortedList<int, LoadCombination> LoadCombinations = new SortedList<int, LoadCombination>();
        public SortedList<int, LoadCondition> LoadConditions = new SortedList<int, LoadCondition>();
        public SortedList<int, Analysis> Analyses = new SortedList<int, Analysis>();
        public SortedList<int, LoadFunction> LoadFunctions = new SortedList<int, LoadFunction>();
        public SortedList<int, LoadFunctionItem> LoadFunctionItems = new SortedList<int, LoadFunctionItem>();
        public SortedList<int, SpectralResponse> SpectralResponses = new SortedList<int, SpectralResponse>();
        public SortedList<int, SeismicCriteria> SeismicCriterias = new SortedList<int, SeismicCriteria>();
        public SortedList<int, Objects.SeismicVulnerabilityAssessment.SeismicVulnerability> SeismicVulnerability = new SortedList<int, Objects.SeismicVulnerabilityAssessment.SeismicVulnerability>();
        /// <summary>Interactions have no key; they are kept in the order they were added.</summary>
        public List<Interaction> Interactions = new List<Interaction>();

        /// <summary>A field, so that the model file reader can fill it as an out argument.</summary>
        public ModelPropertyClass ModelProperty = new ModelPropertyClass();
        #endregion

        #region Bradevia indexing
        /// <summary>
        /// Built by InitIndicizzazioneBradevia: entry i holds the key of the i-th NodeC (frame), counting
        /// from 1 in the order the collection enumerates them, which is the order the Bradevia input
        /// file is written in. Entry 0 is unused.
        /// </summary>
        public int[] _NodeCKeys = new int[0];
        public int[] _FrameKeys = new int[0];
        #endregion

        private readonly bool _setEventsHandler;
        /// <summary>Counts the changes forwarded so far; cached derived lists are rebuilt when it moves.</summary>
        private int _version;

        #region Constructor
        /// <param name="setEventsHandler">True for the collections of a model (events forwarded),
        /// false for a selection set.</param>
        public Collections(bool setEventsHandler)
        {
            _setEventsHandler = setEventsHandler;
            if (!setEventsHandler)
                return;
            foreach (ElementCollectionBase c in GetElementCollections())
            {
                c.Redraw += (s, e) => OnRedraw(s, e);
                c.IsModelModifiedEvent += (s, e) => OnChangedIsModelModified(s, e);
                c.IsGeometryModifiedEvent += (s, e) => OnChangedIsGeometryModified(s, e);
                c.IsGeometryCustomizedEvent += (s, e) => OnChangedIsGeometryCustomized(s, e);
                c.IsModelPointEvent += (s, e) => OnChangedIsModelPoint(s, e);
            }
            foreach (LoadElementCollection c in new[] { LoadElements, LoadElementsPreview })
            {
                c.Redraw += (s, e) => OnRedraw(s, e);
                c.IsModelModifiedEvent += (s, e) => OnChangedIsModelModified(s, e);
                c.IsGeometryModifiedEvent += (s, e) => OnChangedIsGeometryModified(s, e);
                c.IsGeometryCustomizedEvent += (s, e) => OnChangedIsGeometryCustomized(s, e);
                c.IsModelPointEvent += (s, e) => OnChangedIsModelPoint(s, e);
            }
        }
        #endregion

        #region Element collections by type
        /// <summary>Every element collection, nodes first.</summary>
        private IEnumerable<ElementCollectionBase> GetElementCollections()
        {
            yield return Nodes;
            yield return NodeC;
            yield return NodeBC;
            yield return Frames;
            yield return Quads;
            yield return Vertices;
            yield return Solids;
            yield return Fibers;
            yield return Truss;
            yield return Slabs;
            yield return Links;
            yield return Joints;
            yield return Restraints;
            yield return SurfaceRestraints;
            yield return PConstraints;
            yield return InternalConstraints;
            yield return Interfaces;
            yield return InterfacesMF;
            yield return SteelBarMeshLines;
            yield return GeometryPanels;
            yield return GeometryFrames;
            yield return GeometrySlabs;
            yield return GeometryFibers;
            yield return GeometryLineRestraints;
            yield return GeometryPointRestraints;
            yield return Archs;
            yield return Drums;
            yield return Domes;
            yield return Openings;
            yield return BarrelVaults;
            yield return CrossVaults;
            yield return DomicalVaults;
            yield return CloisterVaults;
            yield return SpecchioVaults;
            yield return FiberVaults;
            yield return Bridges;
        }

        /// <summary>
        /// The collection that holds the elements of the given type, or null when no collection
        /// holds that type.
        /// </summary>
        public ElementCollectionBase GetCollection(ElementTypeEnum type)
        {
            switch (type)
            {
                case ElementTypeEnum.Node: return Nodes;
                case ElementTypeEnum.NodeC: return NodeC;
                case ElementTypeEnum.NodeBC: return NodeBC;
                case ElementTypeEnum.Frame: return Frames;
                case ElementTypeEnum.Quad: return Quads;
                case ElementTypeEnum.Vertex: return Vertices;
                case ElementTypeEnum.Solid: return Solids;
                case ElementTypeEnum.Fiber: return Fibers;
                case ElementTypeEnum.Truss: return Truss;
                case ElementTypeEnum.Slab: return Slabs;
                case ElementTypeEnum.Link: return Links;
                case ElementTypeEnum.Joint: return Joints;
                case ElementTypeEnum.Restraint: return Restraints;
                case ElementTypeEnum.SurfaceRestraint: return SurfaceRestraints;
                case ElementTypeEnum.PConstraint: return PConstraints;
                case ElementTypeEnum.InternalConstraint: return InternalConstraints;
                case ElementTypeEnum.Interface: return Interfaces;
                case ElementTypeEnum.InterfaceMF: return InterfacesMF;
                case ElementTypeEnum.GeometryPanel: return GeometryPanels;
                case ElementTypeEnum.GeometryFrame: return GeometryFrames;
                case ElementTypeEnum.GeometrySlab: return GeometrySlabs;
                case ElementTypeEnum.GeometryFiber: return GeometryFibers;
                case ElementTypeEnum.GeometryLineRestraint: return GeometryLineRestraints;
                case ElementTypeEnum.GeometryPointRestraint: return GeometryPointRestraints;
                case ElementTypeEnum.Arch: return Archs;
                case ElementTypeEnum.Drum: return Drums;
                case ElementTypeEnum.Dome: return Domes;
                case ElementTypeEnum.Opening: return Openings;
                case ElementTypeEnum.BarrelVault: return BarrelVaults;
                case ElementTypeEnum.CrossVault: return CrossVaults;
                case ElementTypeEnum.DomicalVault: return DomicalVaults;
                case ElementTypeEnum.CloisterVault: return CloisterVaults;
                case ElementTypeEnum.SpecchioVault: return SpecchioVaults;
                case ElementTypeEnum.FiberVaults: return FiberVaults;
                case ElementTypeEnum.Bridge: return Bridges;
                default: return null;
            }
        }

        /// <summary>
        /// The element of the given type stored under key, or null when there is none. A generic
        /// GeometryRestraint is looked up among the line, point and surface restraints, in that
        /// order.
        /// </summary>
        public Element TryGetElement(int key, ElementTypeEnum type)
        {
            if (type == ElementTypeEnum.GeometryRestraint)
                return (Element)GeometryLineRestraints.Get(key) ?? (Element)GeometryPointRestraints.Get(key) ?? SurfaceRestraints.Get(key);
            return GetCollection(type)?.GetElement(key);
        }

        /// <summary>
        /// Like TryGetElement, but also finds the keyed objects that are not elements: line
        /// references, model points and frame sections.
        /// </summary>
        public BaseObject TryGetBaseObject(int key, ElementTypeEnum type)
        {
            switch (type)
            {
                case ElementTypeEnum.LineReference:
                    return LineReferences.Get(key);
                case ElementTypeEnum.ModelPoint:
                    return ModelPoints.Get(key);
                case ElementTypeEnum.PlasticFrameSection:
                case ElementTypeEnum.FiberFrameSection:
                case ElementTypeEnum.ElasticFrameSection:
                    return FrameSections.Get(key);
                default:
                    return TryGetElement(key, type);
            }
        }

        /// <summary>
        /// Every object of the given type held here (empty when there are none), or null when no
        /// collection holds that type. Line references and model points are found as in
        /// TryGetBaseObject.
        /// </summary>
        public BaseObject[] GetArrayOfBaseObjects(ElementTypeEnum type)
        {
            switch (type)
            {
                case ElementTypeEnum.LineReference:
                    return LineReferences.Collection.Values.Cast<BaseObject>().ToArray();
                case ElementTypeEnum.ModelPoint:
                    return ModelPoints.Collection.Values.ToArray();
                default:
                    return GetCollection(type)?.elements.Cast<BaseObject>().ToArray();
            }
        }

        /// <summary>
        /// Puts the object back in the collection of its type under its own Key (undo, redo, and
        /// the partitions that share the model's elements).
        /// </summary>
        public void AddElementInCollection(BaseObject obj)
        {
            AddElementInCollection(obj.Key, obj);
        }

        /// <summary>
        /// Stores the object in the collection of its type under the given key, replacing what was
        /// there. The object's Key is left as it is. Elements get the collection's event handlers
        /// only when these collections forward events; the collection's next new key stays above
        /// the key used.
        /// </summary>
        public void AddElementInCollection(int key, BaseObject obj)
        {
            switch (obj.TypeElem)
            {
                case ElementTypeEnum.LineReference:
                    LineReferences.Collection[key] = (LineReference)obj;
                    return;
                case ElementTypeEnum.ModelPoint:
                    ModelPoints.Collection[key] = obj;
                    return;
                case ElementTypeEnum.PlasticFrameSection:
                case ElementTypeEnum.FiberFrameSection:
                case ElementTypeEnum.ElasticFrameSection:
                    FrameSections.Collection[key] = obj;
                    return;
            }
            ElementCollectionBase c = GetCollection(obj.TypeElem);
            if (c == null)
            {
                EventLoggerAndDebug.Logger.Log($"Warn100 in Collections.AddElementInCollection: no collection holds elements of type {obj.TypeElem}, key {key}", EventLoggerAndDebug.DebugLevel.Warn);
                return;
            }
            c.InsertElement(key, (Element)obj, _setEventsHandler);
            if (key > c.lastKey)
                c.lastKey = key;
        }

        /// <summary>The next free key of the collection holding the given type.</summary>
        public int newKey(ElementTypeEnum type)
        {
            ElementCollectionBase c = GetCollection(type);
            if (c != null)
                return c.newKey;
            switch (type)
            {
                case ElementTypeEnum.LineReference: return LineReferences.newKey;
                case ElementTypeEnum.ModelPoint: return ModelPoints.newKey;
                case ElementTypeEnum.PlasticFrameSection:
                case ElementTypeEnum.FiberFrameSection:
                case ElementTypeEnum.ElasticFrameSection:
                    return FrameSections.newKey;
            }
            throw new ArgumentException("No collection holds elements of type " + type, nameof(type));
        }
        #endregion

        #region Counts and whole-model operations
        /// <summary>Elements of every kind, nodes and line references included.</summary>
        public int NumberOfElements()
        {
            return GetElementCollections().Sum(c => c.Count) + LineReferences.Count;
        }

        /// <summary>
        /// The first element held, looking at the collections in turn (nodes first, line references
        /// last) and in each at the element added first; null when all are empty. Used on a
        /// selection set, to show the element picked.
        /// </summary>
        public BaseObject FirstElementSelected()
        {
            foreach (ElementCollectionBase c in GetElementCollections())
                if (c.Count > 0)
                    return c.elements.First();
            if (LineReferences.Count > 0)
                return LineReferences.Collection.Values.First();
            return null;
        }

        /// <summary>
        /// Elements of the kinds a DXF or INP import creates, already in the model. The import cap
        /// of the free version is counted against this number.
        /// </summary>
        public int NumberOfElementsFromDXF()
        {
            return Truss.Count + Frames.Count + Quads.Count + GeometryPanels.Count + SurfaceRestraints.Count + Fibers.Count
                + Vertices.Count + GeometryLineRestraints.Count + LineReferences.Count + Solids.Count + GeometrySlabs.Count;
        }

        /// <summary>
        /// Elements of the kinds ModelMoving.DoMove moves (line references, nodes, geometry frames
        /// and panels, barrel vaults, quads, vertices, restraints, geometry line restraints). Used
        /// on a selection set.
        /// </summary>
        public int NumberOfElementsForMove()
        {
            return LineReferences.Count + Nodes.Count + GeometryFrames.Count + GeometryPanels.Count + BarrelVaults.Count
                + Quads.Count + Vertices.Count + Restraints.Count + GeometryLineRestraints.Count;
        }

        /// <summary>
        /// Empties every collection. The element collections are emptied in place, so they keep
        /// forwarding events; the other stores are replaced by new empty ones, so that a store
        /// shared with another Collections (a selection set borrows the model's layers, grids and
        /// textures) is not emptied under its owner.
        /// </summary>
        public void Clear()
        {
            foreach (ElementCollectionBase c in GetElementCollections())
                c.Clear();
            ModelPoints = new BaseObjectCollection();
            FrameSections = new BaseObjectCollection();
            ConstitutiveLaws = new ConstitutiveLawCollection();
            Layers = new LayerCollection();
            GridCoordinates = new GridCoordinateCollection();
            LineReferences = new LineReferenceCollection();
            Textures = new TexturesCollection();
            LoadElements.Clear();
            LoadElementsPreview.Clear();
            Templates = new SortedList<int, TemplateBase>();
            ActionTables = new SortedList<int, ActionTable>();
            CombinationCoefficients = new SortedList<int, CombinationCoefficient>();
            LoadCombinations = new SortedList<int, LoadCombination>();
            LoadConditions = new SortedList<int, LoadCondition>();
            Analyses = new SortedList<int, Analysis>();
            LoadFunctions = new SortedList<int, LoadFunction>();
            LoadFunctionItems = new SortedList<int, LoadFunctionItem>();
            SpectralResponses = new SortedList<int, SpectralResponse>();
            SeismicCriterias = new SortedList<int, SeismicCriteria>();
            SeismicVulnerability = new SortedList<int, Objects.SeismicVulnerabilityAssessment.SeismicVulnerability>();
            Interactions = new List<Interaction>();
            _NodeCKeys = new int[0];
            _FrameKeys = new int[0];
            System.Threading.Interlocked.Increment(ref _version);
        }

        /// <summary>
        /// Sets IsGeometryModified on every element but the nodes (which are never flagged). Events
        /// are suspended meanwhile, so the caller raises one update for the whole model.
        /// </summary>
        public void SetIsGeometryModified(bool value)
        {
            bool suspended = Element.SuspendEvents;
            Element.SuspendEvents = true;
            try
            {
                foreach (ElementCollectionBase c in GetElementCollections())
                {
                    if (c == Nodes)
                        continue;
                    foreach (Element e in c.elements)
                        e.IsGeometryModified = value;
                }
            }
            finally
            {
                Element.SuspendEvents = suspended;
            }
        }

        /// <summary>Keys of the nodes that at least one element refers to.</summary>
        public List<int> GetKeysNodesUsed()
        {
            HashSet<int> used = new HashSet<int>();
            foreach (ElementCollectionBase c in GetElementCollections())
            {
                if (c == Nodes)
                    continue;
                foreach (Element e in c.elements)
                {
                    int[] keys = e.GetNodeKeysList();
                    if (keys != null)
                        used.UnionWith(keys);
                }
            }
            return used.ToList();
        }

        private List<int> _nodesBeamsColumns;
        private int _nodesBeamsColumnsVersion = -1, _nodesBeamsColumnsFrames = -1, _nodesBeamsColumnsNodes = -1;
        /// <summary>
        /// Keys of the nodes that the frames (beams and columns) connect, each once, in frame order.
        /// Rebuilt when frames or nodes change.
        /// </summary>
        public List<int> NodesBeamsColumns
        {
            get
            {
                if (_nodesBeamsColumns == null || _nodesBeamsColumnsVersion != _version || _nodesBeamsColumnsFrames != Frames.Count || _nodesBeamsColumnsNodes != Nodes.Count)
                {
                    List<int> keys = new List<int>();
                    HashSet<int> seen = new HashSet<int>();
                    foreach (Frame f in Frames.Collection.Values)
                    {
                        int[] nodes = f.GetNodeKeysList();
                        if (nodes == null)
                            continue;
                        foreach (int k in nodes)
                            if (Nodes.ContainsKey(k) && seen.Add(k))
                                keys.Add(k);
                    }
                    _nodesBeamsColumns = keys;
                    _nodesBeamsColumnsVersion = _version;
                    _nodesBeamsColumnsFrames = Frames.Count;
                    _nodesBeamsColumnsNodes = Nodes.Count;
                }
                return _nodesBeamsColumns;
            }
        }
        #endregion

        #region Computational elements
        /// <summary>
        /// The computational elements selected by the flags: NodeC gives the structural nodes,
        /// Interfaces the interfaces (plain and MF), MacroElements the elements that are the root of
        /// a macroelement, FEM the other elements, WithStiffness the elements that assemble a
        /// stiffness of their own (frames, trusses, slabs, interfaces, restraints) and
        /// WithoutStiffness the rest. An element is returned once, whatever the number of flags it
        /// matches. The collections are read while the caller enumerates.
        /// </summary>
        public IEnumerable<ComputationalElement> GetComputationalElements(ComputationalElementsFlags flags = ComputationalElementsFlags.All)
        {
            foreach (ElementCollectionBase c in GetComputationalCollections())
            {
                bool withStiffness = c == Frames || c == Truss || c == Slabs || c == Interfaces || c == InterfacesMF || c == Restraints;
                foreach (Element el in c.elements)
                {
                    ComputationalElement e = el as ComputationalElement;
                    if (e == null)
                        continue;
                    bool isNodeC = c == NodeC;
                    bool isInterface = c == Interfaces || c == InterfacesMF;
                    if (((flags & ComputationalElementsFlags.NodeC) != 0 && isNodeC)
                        || ((flags & ComputationalElementsFlags.Interfaces) != 0 && isInterface)
                        || ((flags & ComputationalElementsFlags.MacroElements) != 0 && e.isMacroElement)
                        || ((flags & ComputationalElementsFlags.FEM) != 0 && !e.isMacroElement && !isNodeC && !isInterface)
                        || ((flags & ComputationalElementsFlags.WithStiffness) != 0 && withStiffness)
                        || ((flags & ComputationalElementsFlags.WithoutStiffness) != 0 && !withStiffness))
                        yield return e;
                }
            }
        }

        private IEnumerable<ElementCollectionBase> GetComputationalCollections()
        {
            yield return Frames;
            yield return Truss;
            yield return Slabs;
            yield return NodeC;
            yield return InterfacesMF;
            yield return Interfaces;
            yield return Quads;
            yield return Fibers;
            yield return Vertices;
            yield return Solids;
            yield return Restraints;
            yield return Links;
            yield return Joints;
            yield return NodeBC;
            yield return SteelBarMeshLines;
        }

        /// <summary>
        /// The computational elements that one of whose afference matrices refers to the degree of
        /// freedom gdl (numbered from 1).
        /// </summary>
        public IEnumerable<ComputationalElement> FindElementsByGDL(int gdl)
        {
            foreach (ComputationalElement e in GetComputationalElements(ComputationalElementsFlags.All))
            {
                List<MatrixManager.AfferenceMatrix> aff = e.Aff;
                if (aff != null && aff.Any(a => a != null && a.Gdl != null && a.Gdl.Contains(gdl)))
                    yield return e;
            }
        }

        /// <summary>
        /// Fills _NodeCKeys and _FrameKeys, the tables that turn the indices of the Bradevia output
        /// files back into NodeC and frame keys.
        /// </summary>
        public void InitIndicizzazioneBradevia()
        {
            _NodeCKeys = new int[NodeC.Count + 1];
            int i = 1;
            foreach (int key in NodeC.Collection.Keys)
                _NodeCKeys[i++] = key;
            _FrameKeys = new int[Frames.Count + 1];
            i = 1;
            foreach (int key in Frames.Collection.Keys)
                _FrameKeys[i++] = key;
        }
        #endregion

        #region Templates
        /// <summary>
        /// The templates of the given purpose, or all of them for the default purpose (All). The
        /// list is new; the templates are the model's own.
        /// </summary>
        public SortedList<int, TemplateBase> GetTemplates(PurposeTypeEnum purpose = default(PurposeTypeEnum))
        {
            if (purpose == default(PurposeTypeEnum))
                return new SortedList<int, TemplateBase>(Templates);
            SortedList<int, TemplateBase> result = new SortedList<int, TemplateBase>();
            foreach (KeyValuePair<int, TemplateBase> t in Templates)
                if (t.Value != null && t.Value.PurposeType == purpose)
                    result.Add(t.Key, t.Value);
            return result;
        }

        /// <summary>
        /// Key of the first masonry material template; failing that, of the first material
        /// template; 0 when there is none.
        /// </summary>
        public int MasonryMaterialKey()
        {
            foreach (TemplateBase t in Templates.Values)
                if (t != null && t.PurposeType == PurposeTypeEnum.MasonryMaterial)
                    return t.Key;
            foreach (TemplateBase t in Templates.Values)
                if (t != null && PurposeTypeManager.SamePurposeTypeGroup(t.PurposeType, PurposeTypeEnum.MasonryMaterial))
                    return t.Key;
            return 0;
        }
        #endregion

        #region Loads
        /// <summary>The load conditions of the model.</summary>
        public SortedList<int, LoadCondition> GetLoadConditions()
        {
            return LoadConditions;
        }

        /// <summary>The load combinations of the model, in key order.</summary>
        public IEnumerable<LoadCombination> GetLoadCombinations()
        {
            return LoadCombinations.Values;
        }

        /// <summary>
        /// The load condition new live loads go to: the first with a use destination (Action 3),
        /// else the first variable one (Action above 3), else the first; null with no conditions.
        /// </summary>
        public LoadCondition GetLoadConditionVariable()
        {
            return LoadConditions.Values.FirstOrDefault(c => c.Action == 3)
                ?? LoadConditions.Values.FirstOrDefault(c => c.Action > 3)
                ?? LoadConditions.Values.FirstOrDefault();
        }

        /// <summary>The points of a load function, keyed by their own key.</summary>
        public SortedList<int, LoadFunctionItem> GetLoadFunctionItems(int loadFunctionKey)
        {
            SortedList<int, LoadFunctionItem> items = new SortedList<int, LoadFunctionItem>();
            foreach (LoadFunctionItem item in LoadFunctionItems.Values)
                if (item.loadFunctionKey == loadFunctionKey)
                    items.Add(item.key, item);
            return items;
        }

        /// <summary>The points of a load function in pseudo-time order.</summary>
        public List<LoadFunctionItem> GetListLoadFunctionItems(int loadFunctionKey)
        {
            return LoadFunctionItems.Values.Where(x => x.loadFunctionKey == loadFunctionKey).OrderBy(x => x.pseudoTime).ToList();
        }
        #endregion

        #region Analyses
        /// <summary>The analyses with at least one combination still to be executed.</summary>
        public SortedList<int, Analysis> GetAnalysisForSolver()
        {
            return SelectAnalyses(a => a.States != null && a.States.Values.Any(s => s.State == AnalysisStateEnum.NotExecutedToBeExecute));
        }

        /// <summary>The states (analysis and combination) still to be executed, analysis by analysis.</summary>
        public List<AnalysisState> GetAnalysisStateForSolver()
        {
            List<AnalysisState> states = new List<AnalysisState>();
            foreach (Analysis a in Analyses.Values)
                if (a.States != null)
                    states.AddRange(a.States.Values.Where(s => s.State == AnalysisStateEnum.NotExecutedToBeExecute));
            return states;
        }

        /// <summary>The analyses with at least one executed combination.</summary>
        public SortedList<int, Analysis> GetAnalysesExecuted()
        {
            return SelectAnalyses(IsExecuted);
        }

        /// <summary>The executed modal analyses.</summary>
        public SortedList<int, Analysis> GetModalAnalysesExecuted()
        {
            return SelectAnalyses(a => a.AnalysisTypeEnum == TypeAnalysisEnum.Modal && IsExecuted(a));
        }

        /// <summary>The executed nonlinear analyses, static and dynamic. The list is new.</summary>
        public SortedList<int, Analysis> GetNonLinearAnalysesExecuted()
        {
            return SelectAnalyses(a => (a.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear || a.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear) && IsExecuted(a));
        }

        /// <summary>The executed nonlinear static (pushover) analyses.</summary>
        public SortedList<int, Analysis> GetNonLinearStaticAnalysesExecuted()
        {
            return SelectAnalyses(a => a.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear && IsExecuted(a));
        }

        /// <summary>The nonlinear static (pushover) analyses, executed or not, in key order.</summary>
        public IEnumerable<Analysis> GetNonLinearStaticAnalyses()
        {
            return Analyses.Values.Where(a => a.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear);
        }

        private static bool IsExecuted(Analysis a)
        {
            return a.States != null && a.States.Values.Any(s => s.IsExecuted());
        }

        private SortedList<int, Analysis> SelectAnalyses(Func<Analysis, bool> predicate)
        {
            SortedList<int, Analysis> result = new SortedList<int, Analysis>();
            foreach (KeyValuePair<int, Analysis> a in Analyses)
                if (predicate(a.Value))
                    result.Add(a.Key, a.Value);
            return result;
        }
        #endregion

        #region Seismic
        /// <summary>
        /// Brings the spectral responses in line with the model properties: the standard spectra
        /// of the regulation are rebuilt when missing and every spectrum is recomputed.
        /// </summary>
        public void CheckSpectralResponseDefinition()
        {
            ModelProperty.UpdateSpectralResponses(ref SpectralResponses);
        }

        /// <summary>Rebuilds the seismic criteria from the spectral responses (see ModelPropertyClass).</summary>
        public void UpdateSeismicCriteria(bool setDefault)
        {
            ModelProperty.UpdateSeismicCriteria(ref SpectralResponses, ref SeismicCriterias, setDefault);
        }
        #endregion
    }
}
