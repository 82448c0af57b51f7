/*
 * Holds one structural model: a Collections object that owns every model object, a wizard kind
 * with its WizardData, and a set of serialized settings. It also keeps the most recently built
 * public-constructor instance in a static field, which the static helpers read. Events raised by
 * Collections come in through private handlers and go out again through this class's own events.
 * Write saves each collection as named child entries, and Read clears every collection and fills
 * it again from those entries. After reading, Read joins load combinations to load conditions and,
 * for a locked model, reloads pushover curves from the results database. An instance made through
 * the private constructor has no event subscriptions until SetEventsHandler runs.
 */
using EventLoggerAndDebug;
using HiStrA.Plugins;
using MatrixManager;
using ModelLibrary.Wizard;
using Objects;
using Objects.Analyses;
using Objects.ComputationalElements;
using Objects.Defaults;
using Objects.Loads;
using Objects.ModelProperty;
using Objects.Object;
using Objects.Others;
using Objects.Section;
using Objects.SeismicVulnerabilityAssessment;
using Objects.Template;
using TeltaZo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UtilityLibrary;
using UtilityLibrary.IO;
using UtilityLibrary.Tipi;

namespace ModelLibrary
{
    /// <summary>
    /// Serialized through the Serialize attributes on its members and through its own Write and
    /// Read. Those two cover all the collection contents, in a fixed order of child names.
    /// </summary>
    public class Model : ISerializable
    {
        #region NestedTypes

        public delegate void RedrawEventHandler(object sender, EventArgs e);
        public delegate void MessageEventHandler(object sender, MessageEventArgs e);
        public delegate void ValueEventHandler(object sender, ValueEventArgs e);
        public delegate void IsModelModifiedEventHandler(object sender, IsModelModifiedEventArgs e);
        public delegate void IsModelPointEventHandler(object sender, Element.IsModelPointEventArgs e);
        public delegate void IsGeometryModifiedEventHandler(object sender, System.EventArgs e);
        public delegate void IsGeometryCustomizedEventHandler(object sender, System.EventArgs e);
        /// <summary>
        /// Carries a text message for MessageEvent, for example the "Opening old file: updating
        /// ..." line that us sends before it clears names.
        /// </summary>
        public class MessageEventArgs : EventArgs 
	    {
            public MessageEventArgs(string Message)
            {
                this.Message = Message;
            }

            public string Message
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Carries a progress fraction for ValueEvent; us computes it as elements processed divided
        /// by elements in the collection.
        /// </summary>
        public class ValueEventArgs : EventArgs
        {
            public ValueEventArgs(double value)
            {
                this.value = value;
            }

            public double value
            {
                get;
                set; // [0, 1]
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// A user option, on by default and saved with the model. It only matters while
        /// lateralEarthPressureIsLoading is also true.
        /// </summary>
        [Serialize("DisableGeoLinksOnLoadingLateralEarthPressure", isFrozenOnLock: true)]
        public bool DisableGeoLinksOnLoadingLateralEarthPressure = true;


        /// <summary>
        /// True only when the saved option and the loading flag are both true. If either is false,
        /// geo links behave as usual.
        /// </summary>
        internal bool disableGeoLinksOnLoadingLateralEarthPressure { get { return DisableGeoLinksOnLoadingLateralEarthPressure && lateralEarthPressureIsLoading; } }
        /// <summary>
        /// Set from inside the assembly while lateral earth pressure loads are being built; it is
        /// not serialized.
        /// </summary>
        internal bool lateralEarthPressureIsLoading = false;



        /// <summary>
        /// Session folder of the model. ImagesScreenshotDir, GetImagesReportDir and
        /// GetPathSessionDir build their results from the value held by the registered instance.
        /// </summary>
        private string _pathSessionDir;
        public string PathSessionDir
        {
            get { return _pathSessionDir;  }
            set { _pathSessionDir = value; }
        }

        /// <summary>
        /// Full path of the user's model file. DBresults, UserFilePath and
        /// UserFileNameWithoutExtension are all derived from it.
        /// </summary>
        private string _UserFilePathAndName;
        public string UserFilePathAndName
        {
            get { return _UserFilePathAndName;    }
            set { _UserFilePathAndName = value;  }
        }

        #region Collections

        /// <summary>
        /// Central store of all model objects. The constructors create it, and Read, Write,
        /// SetEventsHandler and SetOnLoad work on it collection by collection.
        /// </summary>
        public Collections Collections;

        /// <summary>Torsion model of the sliding springs of the interfaces (read by ModelOperations.CheckTorsionalModel).</summary>
        public static UtilityLibrary.Tipi.TypeModelTorsionEnum TorsionalModel { get; set; }

        /// <summary>
        /// None of the image lists below is initialized in this class, so each stays null until its
        /// property is assigned.
        /// </summary>
        private List<ImageInfo> _ImageInfo;
        private List<ImageInfo> _ImageModalInfo;
        private List<ImageInfo> _ImageVehcleLoadsInfo;
        private List<ImageInfo> _ImageCapacityCurvesInfo;
        private List<ImageInfo> _ImageInfluenceLinesInfo;
        private List<ImageInfo> _ImageVulnerabilityCurvesInfo;


        /// <summary>
        /// Not initialized here; null until ViewDirectionList is assigned.
        /// </summary>
        private List<UtilityLibrary.Tipi.ViewDirectionEnum> _ViewDirectionList;

        public List<ImageInfo> ImageInfo { get { return _ImageInfo; } set { _ImageInfo = value; } }
        public List<ImageInfo> ImageModalInfo { get { return _ImageModalInfo; } set { _ImageModalInfo = value; } }
        public List<ImageInfo> ImageVehcleLoadsInfo { get { return _ImageVehcleLoadsInfo; } set { _ImageVehcleLoadsInfo = value; } }
        public List<ImageInfo> ImageCapacityCurvesInfo { get { return _ImageCapacityCurvesInfo; } set { _ImageCapacityCurvesInfo = value; } }
        public List<ImageInfo> ImageInfluenceLinesInfo { get { return _ImageInfluenceLinesInfo; } set { _ImageInfluenceLinesInfo = value; } }
        public List<ImageInfo> ImageVulnerabilityCurvesInfo { get { return _ImageVulnerabilityCurvesInfo; } set { _ImageVulnerabilityCurvesInfo = value; } }


        public List<UtilityLibrary.Tipi.ViewDirectionEnum> ViewDirectionList { get { return _ViewDirectionList; } set { _ViewDirectionList = value; } }
        #endregion

        public ExternalParameters externalParameters;
        /// <summary>
        /// Bool parameter added to select if we should generate or not the parallel version of interfaces polycurves
        /// </summary>
        public bool GenerateInterfaceParallelVersion { get; set; } = true;
        /// <summary>
        /// Read checks this flag after loading. When it is true, pushover curves are reloaded from
        /// the results database for each seismic vulnerability entry.
        /// </summary>
        [Serialize("IsLocked", isFrozenOnLock: true)]
        public bool IsLocked;
        [Serialize("TriangolareInversa", isFrozenOnLock: true)]
        public bool triangolareInversa { get; set; }

        public List<GroupObjects> currentNodesGroup = new List<GroupObjects>();

        [Serialize("GDL", isFrozenOnLock: true)]
        public int GDL;
        /// <summary>
        /// Starts true and is set to true again on every IsModelModifiedEvent from Collections.
        /// Nothing in this class sets it back to false.
        /// </summary>
        public bool IsModified = true;

        #region serialized
        /// <summary>
        /// Kind of wizard in use. It is paired with WizardData by SetWizard and by the public
        /// constructor.
        /// </summary>
        [Serialize("WizardType", isFrozenOnLock: true)]
        private WizardEnum _wizard = WizardEnum.Empty;
        /// <summary>versione del software</summary>
        [Serialize("version", isFrozenOnLock: true)]
        public string version = "0.0.0";
        /// <summary> Wizard base per l'utente </summary>
        [Serialize("WizardData", isFrozenOnLock: true)]
        public WizardBase WizardData = null;
        /// <summary>
        /// Saved under the model but stored in Collections.ModelProperty, so the getter and setter
        /// both need Collections to exist already.
        /// </summary>
        [Serialize("ModelProperty", isChildNode: false)]
        private ModelPropertyClass modelProperty { get { return Collections.ModelProperty; } set { Collections.ModelProperty = value; } }
        /// <summary>codice dell'ultimo gruppo in uso</summary> 
        [Serialize("ParentGroupKey", isFrozenOnLock: true)]
        public int ParentGroupKey { get; set; } = -1;
        /// <summary>
        /// Saves plugin data under the "Plugins" entry through the plugin Manager's serializer.
        /// </summary>
        [Serialize("Plugins")]
        private Manager.Serializer serializer = new Manager.Serializer();
        #endregion
        #endregion
        /// <summary>
        /// Creates Collections with the argument true. Unlike the public constructor, it does not
        /// subscribe to Collections events, does not read the installed version and does not
        /// register itself as the instance returned by GetIstance. SetEventsHandler adds the
        /// subscriptions afterwards.
        /// </summary>
        private Model()
        {
            Collections = new Collections(true);
        }
        #region Constructor
        /// <summary>
        /// Builds a model for the given wizard and makes it the static current instance. The flag
        /// val goes straight to the Collections constructor. Any exception is logged at Critical
        /// level and not rethrown, so the constructor can return after only some of its steps have
        /// run.
        /// </summary>
        public Model(WizardEnum wiz, bool val = true)
        {
            try
            {
                Collections = new Collections(val);
                #region Eventi
                // These subscriptions forward Collections events through this class.
                // SetEventsHandler makes the same five subscriptions.
                Collections.Redraw += new Collections.RedrawEventHandler(Collections_Redraw);
                Collections.IsModelModifiedEvent += new Collections.IsModelModifiedEventHandler(Collections_IsModelModifiedEvent);
                Collections.IsGeometryModifiedEvent += new Collections.IsGeometryModifiedEventHandler(Collections_IsGeometryModifiedEvent);
                Collections.IsGeometryCustomizedEvent += new Collections.IsGeometryCustomizedEventHandler(Collections_IsGeometryCustomizedEvent);
                Collections.IsModelPointEvent += Collections_IsModelPointEvent;
                // The version string recorded in the model comes from the installed software and
                // replaces the "0.0.0" default.
                version = Software.ReadInstalledVersion();

                // _model still refers to the previously registered instance at this point. If it
                // used the same wizard and had data, the new model takes over that same WizardData
                // object instead of a fresh default one.
                if (_model != null && _model.Wizard == wiz && _model.WizardData != null)
                {
                    WizardData = _model.WizardData;
                    _wizard = wiz;
                }
                else
                    SetWizard(wiz);
                // Registers this instance as the one returned by GetIstance and used by the static
                // path and wizard helpers.
                _model = null;
                _model = this;
                #endregion
            }
            catch (Exception ex)
            { Logger.Log(ex, DebugLevel.Critical); }
        }

        /// <summary>
        /// Generic modelling (Empty) and the arch wizard use WizardArch data, the dome wizard
        /// WizardDome, the frame wizard WizardFrame, and every bridge kind shares WizardBridge. Any
        /// other value changes Wizard but leaves WizardData as it was.
        /// </summary>
        public void SetWizard(WizardEnum wiz)
        {
            // Unlike the Wizard setter, this replaces WizardData with a new default object for the
            // matching kinds, so any previous wizard data is dropped.
            _wizard = wiz;
            switch (_wizard)
            {
                case WizardEnum.Empty: // Modellazione Generica
                case WizardEnum.Arch:
                    {
                        WizardData = new WizardArch();
                        break;
                    }
                case WizardEnum.Dome:    // Cupola Sferica
                    {
                        WizardData = new WizardDome();
                        break;
                    }
                case WizardEnum.Frame:
                    {
                        WizardData = new WizardFrame();
                        break;
                    }
                case WizardEnum.RailBridge:         // Ponte Arco                
                case WizardEnum.RailBridge2:      // Ponte - muratura        
                case WizardEnum.RoadBridge:      // Ponte - Calcestruzzo 
                    {
                        WizardData = new WizardBridge();
                        break;
                    }
            }
        }
        /// <summary>
        /// Raises Redraw with this model as sender, not the Collections object that raised the
        /// original event.
        /// </summary>
        private void Collections_Redraw(object sender, EventArgs e) { OnRedraw(); }
        /// <summary>
        /// Sets the modified flag first, then passes the original sender and arguments on to
        /// IsModelModifiedEvent subscribers.
        /// </summary>
        private void Collections_IsModelModifiedEvent(object sender, IsModelModifiedEventArgs e)
        {
            IsModified = true;
            OnChangedIsModelModified(sender, e);
        }
        /// <summary>
        /// Passes the event on with its original sender, so subscribers see the element or
        /// collection that raised it.
        /// </summary>
        private void Collections_IsModelPointEvent(object sender, Element.IsModelPointEventArgs ev)
        { OnChangedIsModelPoint(sender, ev); }
        /// <summary>
        /// Element.SuspendEvents is a static flag shared by all elements. When it is already set,
        /// the event is dropped here. Setting it around the forward means geometry events raised by
        /// subscribers during the call are not forwarded again.
        /// </summary>
        private void Collections_IsGeometryModifiedEvent(object sender, System.EventArgs e)
        {
            if (Element.SuspendEvents)
                return;
            // Set before forwarding so that any geometry change made by a subscriber ends at the
            // check above.
            Element.SuspendEvents = true;
            OnChangedIsGeometryModified(sender, e);
            Element.SuspendEvents = false;
        }
        /// <summary>
        /// Forwarded with the original sender and no guard, unlike the geometry-modified handler.
        /// </summary>
        private void Collections_IsGeometryCustomizedEvent(object sender, System.EventArgs e) { OnChangedIsGeometryCustomized(sender, e); }
        #endregion
        #region Eventi

        #region Redraw
        /// <summary>
        /// Raised with this model as sender, either by Draw or when Collections asks for a redraw.
        /// </summary>
        public event RedrawEventHandler Redraw;
        protected virtual void OnRedraw()
        { if (Redraw != null) Redraw(this, EventArgs.Empty); }

        public event MessageEventHandler MessageEvent;
        /// <summary>
        /// Wraps the text in MessageEventArgs and raises MessageEvent with this model as sender.
        /// Nothing happens when no one is subscribed.
        /// </summary>
        public void MessageEventInvoke(string message)
        {
            var e = new MessageEventArgs(message);
            if (MessageEvent != null)
                MessageEvent(this, e);
        }
        public event ValueEventHandler ValueEvent;
        /// <summary>
        /// Raises ValueEvent with this model as sender. The value is not checked, so keeping it
        /// within the range is up to the caller.
        /// </summary>
        public void ValueEventInvoke(double value/* [0, 1]*/)
        {
            var e = new ValueEventArgs(value);
            if (ValueEvent != null)
                ValueEvent(this, e);
        }
        /// <summary>
        /// Public way to request a redraw; it raises the same Redraw event as a redraw coming from
        /// Collections.
        /// </summary>
        public void Draw()
        { OnRedraw(); }

        /// <summary>
        /// Subscribers receive the sender from Collections, not this model.
        /// </summary>
        public event IsModelModifiedEventHandler IsModelModifiedEvent;
        protected virtual void OnChangedIsModelModified(object sender, IsModelModifiedEventArgs e)
        { if (IsModelModifiedEvent != null) IsModelModifiedEvent(sender, e); }

        /// <summary>
        /// Same rule: the sender is the one forwarded from Collections.
        /// </summary>
        public event IsModelPointEventHandler IsModelPointEvent;
        protected virtual void OnChangedIsModelPoint(object sender, Element.IsModelPointEventArgs e)
        { if (IsModelPointEvent != null) IsModelPointEvent(sender, e); }

        /// <summary>
        /// Raised only while Element.SuspendEvents was clear on entry to the forwarding handler.
        /// </summary>
        public event IsGeometryModifiedEventHandler IsGeometryModifiedEvent;
        protected virtual void OnChangedIsGeometryModified(object sender, EventArgs e)
        { if (IsGeometryModifiedEvent != null) IsGeometryModifiedEvent(sender, e); }

        /// <summary>
        /// Forwarded with the Collections sender and no reentry guard.
        /// </summary>
        public event IsGeometryCustomizedEventHandler IsGeometryCustomizedEvent;
        protected virtual void OnChangedIsGeometryCustomized(object sender, EventArgs e)
        { if (IsGeometryCustomizedEvent != null) IsGeometryCustomizedEvent(sender, e); }

        #endregion
        #endregion

        /// <summary>
        /// The current model, set by each public constructor call. The static members below return
        /// "" or fail with a null reference while it is null.
        /// </summary>
        private static Model _model = null;

        /// <summary>
        /// Returns null when the current WizardData is of another type. It throws a null reference
        /// exception if no instance has been registered.
        /// </summary>
        public static WizardBridge wizardBridge => GetIstance().WizardData as WizardBridge;
        public static WizardFrame wizardFrame => GetIstance().WizardData as WizardFrame;
        /// <summary>
        /// Derived from the full user file path on each read by MVCManager.GetDBresults.
        /// </summary>
        public string DBresults { get { return MVCManager.GetDBresults(_UserFilePathAndName); } }

        /// <summary>
        /// Empty when the stored path does not name an existing file, which is checked on every
        /// read. Otherwise it is the folder part of the path.
        /// </summary>
        public string UserFilePath
        {
            get
            {
                if (!File.Exists(_UserFilePathAndName))
                    return "";
                return Path.GetDirectoryName(_UserFilePathAndName);
            }
        }
        /// <summary>
        /// Checks the file on each read and returns empty when the stored path names no existing
        /// file.
        /// </summary>
        public string UserFileNameWithoutExtension
        {
            get
            {
                if (!File.Exists(_UserFilePathAndName))
                    return "";
                return Path.GetFileName(_UserFilePathAndName);
            }
        }

        /// <summary>
        /// Changes only the kind. WizardData is left as it is, unlike SetWizard.
        /// </summary>
        public WizardEnum Wizard { get { return _wizard; } set { _wizard = value; } }

        /// <summary>
        /// The same three kinds that SetWizard maps to WizardBridge.
        /// </summary>
        public bool IsBridge
        {
            get
            {
                return Wizard == WizardEnum.RoadBridge
                    || Wizard == WizardEnum.RailBridge2 || Wizard == WizardEnum.RailBridge;
            }
        }

        /// <summary>
        /// Centroid of all nodes, found as the plain average of their points. For example, nodes at
        /// (0,0,0) and (2,4,6) give (1,2,3). With no nodes the zero vector is returned and no
        /// division happens.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 GetCenterModel()
        {
            Microsoft.Xna.Framework.Vector3 local = Microsoft.Xna.Framework.Vector3.Zero;

            if (Collections.Nodes.Count > 0)
            {
                foreach (Node node in Collections.Nodes.Collection.Values)
                {
                    local += node.Point;
                }
                // Divides the summed points by the node count, which is known to be greater than
                // zero here.
                local /= Collections.Nodes.Count;
            }
            return local;
        }

        /// <summary>
        /// Delegates to Collections. The default argument is the zero value of PurposeTypeEnum.
        /// </summary>
        public SortedList<int, TemplateBase> GetTemplates(PurposeTypeEnum purpose = default(PurposeTypeEnum))
        {
            return Collections.GetTemplates(purpose);
        }

        /// <summary>
        /// Session folder plus "\Images\Screenshot\" with a trailing separator. Empty when no
        /// instance is registered. A null PathSessionDir makes the result start with the separator,
        /// because string concatenation treats null as empty.
        /// </summary>
        public static string ImagesScreenshotDir
        {
            get
            {
                if (_model == null)
                    return "";
                return _model.PathSessionDir + "\\Images\\Screenshot\\";
            }
        }

        /// <summary>
        /// Same rule as ImagesScreenshotDir, but for the "\Images\Report\" subfolder.
        /// </summary>
        public static string GetImagesReportDir()
        {
            if (_model == null)
                return "";
            return _model.PathSessionDir + "\\Images\\Report\\";
        }

        /// <summary>
        /// Returns the model registered by the latest public constructor call, or null if none has
        /// run.
        /// </summary>
        public static Model GetIstance()
        {
            return _model;
        }
        /// <summary>
        /// Returns "" rather than null when no instance is registered. The result can still be null
        /// if the registered model has no session folder.
        /// </summary>
        public static string GetPathSessionDir()
        {
            if (_model == null)
                return "";
            return _model.PathSessionDir;
        }

        /// <summary>
        ///  Gets the elements required for streaming of geometry from the current model.
        /// </summary>
        /// <param name="flags"> Input flags to make specific search</param>
        /// <returns></returns>
        public IEnumerable<ComputationalElement> GetComputationalElements(ComputationalElementsFlags flags)
        {
            // Each flag group is tested once, so a collection is yielded at most once per call
            // even when several of its flags are set. Link yields frames, truss, slabs, both
            // interface kinds, quads and restraints. Plasticizable yields frames, truss, slabs and
            // NodeC. Constraints yields both interface kinds, quads, fibers, vertices, solids and
            // restraints. The iterator is lazy, so collections are read only when enumerated.
            if ((flags & ComputationalElementsFlags.Link) != 0 || (flags & ComputationalElementsFlags.Plasticizable) != 0)
                foreach (Frame frame in Collections.Frames.Collection.Values)
                    yield return frame;

            if ((flags & ComputationalElementsFlags.Link) != 0 || (flags & ComputationalElementsFlags.Plasticizable) != 0)
                foreach (Truss truss in Collections.Truss.Collection.Values)
                    yield return truss;

            if ((flags & ComputationalElementsFlags.Link) != 0 || (flags & ComputationalElementsFlags.Plasticizable) != 0)
                foreach (Slab slab in Collections.Slabs.Collection.Values)
                    yield return slab;

            // NodeC entries are the only ones selected by GeographicCoordinates. For example,
            // flags set to GeographicCoordinates alone yield only NodeC.
            if ((flags & ComputationalElementsFlags.GeographicCoordinates) != 0 || (flags & ComputationalElementsFlags.Plasticizable) != 0)
                foreach (NodeC node in Collections.NodeC.Collection.Values)
                    yield return node;

            if ((flags & ComputationalElementsFlags.Link) != 0 || (flags & ComputationalElementsFlags.Constraints) != 0)
                foreach (InterfaceMF mf in Collections.InterfacesMF.Collection.Values)
                    yield return mf;

            if ((flags & ComputationalElementsFlags.Link) != 0 || (flags & ComputationalElementsFlags.Constraints) != 0)
                foreach (Interface intface in Collections.Interfaces.Collection.Values)
                    yield return intface;

            if ((flags & ComputationalElementsFlags.Link) != 0 || (flags & ComputationalElementsFlags.Constraints) != 0)
                foreach (Quad quad in Collections.Quads.Collection.Values)
                    yield return quad;

            // The Node flag selects fibers, vertices and solids, not nodes themselves. Flags set
            // to Node alone yield exactly those three collections.
            if ((flags & ComputationalElementsFlags.Node) != 0 || (flags & ComputationalElementsFlags.Constraints) != 0)
                foreach (Fiber fiber in Collections.Fibers.Collection.Values)
                    yield return fiber;

            if ((flags & ComputationalElementsFlags.Node) != 0 || (flags & ComputationalElementsFlags.Constraints) != 0)
                foreach (Vertex vertex in Collections.Vertices.Collection.Values)
                    yield return vertex;

            if ((flags & ComputationalElementsFlags.Node) != 0 || (flags & ComputationalElementsFlags.Constraints) != 0)
                foreach (Solid solid in Collections.Solids.Collection.Values)
                    yield return solid;

            // Restraints come last, so with Link they follow quads, and with Constraints they
            // follow solids.
            if ((flags & ComputationalElementsFlags.Link) != 0 || (flags & ComputationalElementsFlags.Constraints) != 0)
                foreach (Restraint restraint in Collections.Restraints.Collection.Values)
                    yield return restraint;
        }

        /// <summary>
        /// Clears the Name of every element in the listed collections, one collection at a time,
        /// with a message and progress events for each collection that is not empty.
        /// </summary>
        public void SetNameNull()
        {
            us("Quads", Collections.Quads.Collection);
            us("Vertices", Collections.Vertices.Collection);
            us("Solids", Collections.Solids.Collection);
            us("Fibers", Collections.Fibers.Collection);
            us("Frames", Collections.Frames.Collection);
            us("Slabs", Collections.Slabs.Collection);
            us("Truss", Collections.Truss.Collection);
            us("Restraints", Collections.Restraints.Collection);
            us("GeometryPanels", Collections.GeometryPanels.Collection);
            us("Arches", Collections.Archs.Collection);
            us("BarrellVaults", Collections.BarrelVaults.Collection);
            us("CrossVaults", Collections.CrossVaults.Collection);
            us("CloisterVaults", Collections.CloisterVaults.Collection);
            us("SpecchioVaults", Collections.SpecchioVaults.Collection);
            us("DomicalVaults", Collections.DomicalVaults.Collection);
            us("FiberVaults", Collections.FiberVaults.Collection);
            us("DomicalVaults", Collections.DomicalVaults.Collection);
            us("Domes", Collections.Domes.Collection);
            us("Drums", Collections.Drums.Collection);
            us("GeometryLineRestraints", Collections.GeometryLineRestraints.Collection);
            us("GeometryPointRestraints", Collections.GeometryPointRestraints.Collection);
            us("GeometrySlabs", Collections.GeometrySlabs.Collection);
        }



        #region Serializer

        /// <summary>
        /// Saves the model as a flat sequence of named children, one per object. Each name must
        /// match a case in Read, or that object is skipped on load.
        /// </summary>
        public void Write(ISerializerWriter writer)
        {
            // The current application defaults are copied into a new options object and saved
            // first. Read applies them back through SetToDefault.
            var advOption = new AdvancedOptionsDefault();
            advOption.SetFromDefault();
            writer.Write("AdvancedOptionsDefault", advOption);           

            foreach (var l in Collections.Layers.Collection.Values)
                writer.Write("Layer", l);

            foreach (var l in Collections.GridCoordinates.Collection.Values)
                writer.Write("GridCoordinate", l);

            // Line references generated by grid coordinates are left out. Only those created on
            // their own are written.
            foreach (var l in Collections.LineReferences.Collection.Values.Where(l => !l.IsGeneratedByGridCoordinate))
                writer.Write("LineReference", l);

            foreach (var l in Collections.Nodes.Collection.Values)
                writer.Write("Node", l);

            foreach (var l in Collections.ModelPoints.Collection.Values)
                writer.Write("ModelPoint", l);

            foreach (var l in Collections.GeometryFrames.Collection.Values)
                writer.Write("GeometryFrame", l);

            foreach (var l in Collections.GeometryPanels.Collection.Values)
                writer.Write("GeometryPanel", l);

            foreach (var l in Collections.Archs.Collection.Values)
                writer.Write("Arch", l);

            foreach (var l in Collections.Drums.Collection.Values)
                writer.Write("Drum", l);

            foreach (var l in Collections.Domes.Collection.Values)
                writer.Write("Dome", l);

            foreach (var l in Collections.Openings.Collection.Values)
                writer.Write("Opening", l);

            foreach (var l in Collections.BarrelVaults.Collection.Values)
                writer.Write("BarrelVault", l);

            foreach (var l in Collections.CrossVaults.Collection.Values)
                writer.Write("CrossVault", l);

            foreach (var l in Collections.Vertices.Collection.Values)
                writer.Write("Vertex", l);

            foreach (var l in Collections.Quads.Collection.Values)
                writer.Write("Quad", l);

            foreach (var l in Collections.Restraints.Collection.Values)
                writer.Write("Restraint", l);

            foreach (var l in Collections.GeometryLineRestraints.Collection.Values)
                writer.Write("GeometryLineRestraint", l);

            foreach (var l in Collections.GeometryPointRestraints.Collection.Values)
                writer.Write("GeometryPointRestraint", l);

            foreach (var l in Collections.Interfaces.Collection.Values)
                writer.Write("Interface", l);

            foreach (var l in Collections.Truss.Collection.Values)
                writer.Write("Truss", l);

            foreach (var l in Collections.NodeC.Collection.Values)
                writer.Write("NodeC", l);

            foreach (var l in Collections.Solids.Collection.Values)
                writer.Write("Solid", l);

            foreach (var l in Collections.DomicalVaults.Collection.Values)
                writer.Write("DomicalVault", l);

            foreach (var l in Collections.CloisterVaults.Collection.Values)
                writer.Write("CloisterVault", l);

            foreach (var l in Collections.SpecchioVaults.Collection.Values)
                writer.Write("SpecchioVault", l);

            foreach (var l in Collections.SurfaceRestraints.Collection.Values)
                writer.Write("SurfaceRestraint", l);

            foreach (var l in Collections.PConstraints.Collection.Values)
                writer.Write("PConstraint", l);

            foreach (var l in Collections.Frames.Collection.Values)
                writer.Write("Frame", l);

            foreach (var l in Collections.FrameSections.Collection.Values)
                writer.Write("FrameSection", l, true);

            foreach (var l in Collections.InterfacesMF.Collection.Values)
                writer.Write("InterfaceMF", l);

            foreach (var l in Collections.Bridges.Collection.Values)
                writer.Write("Bridge", l);

            foreach (var l in Collections.Links.Collection.Values)
                writer.Write("Link", l);

            foreach (var l in Collections.Slabs.Collection.Values)
                writer.Write("Slab", l);

            foreach (var l in Collections.GeometrySlabs.Collection.Values)
                writer.Write("GeometrySlab", l);

            foreach (var l in Collections.Fibers.Collection.Values)
                writer.Write("Fiber", l);

            foreach (var l in Collections.NodeBC.Collection.Values)
                        writer.Write("NodeBC", l);

            foreach (var l in Collections.Joints.Collection.Values)
                writer.Write("Joint", l);

            foreach (var l in Collections.LoadElements.Collection.Values)
                writer.Write("LoadElement", l, true);

            // These collections are iterated directly as dictionaries, while the ones above are
            // iterated through their Collection property.
            foreach (var l in Collections.ActionTables.Values)
                writer.Write("ActionTable", l);

            foreach (var l in Collections.CombinationCoefficients.Values)
                writer.Write("CombinationCoefficient", l);

            foreach (var l in Collections.LoadCombinations.Values)
                writer.Write("LoadCombination", l, true);

            foreach (var l in Collections.LoadConditions.Values)
                writer.Write("LoadCondition", l);

            foreach (var l in Collections.Analyses.Values)
                writer.Write("Analysis", l);

            foreach (var l in Collections.LoadFunctions.Values)
                writer.Write("LoadFunction", l);

            foreach (var l in Collections.LoadFunctionItems.Values)
                writer.Write("LoadFunctionItem", l);
            
            foreach (var l in Collections.SpectralResponses.Values)
                writer.Write("SpectralResponse", l, true);

            foreach (var l in Collections.InternalConstraints.Collection.Values)
                writer.Write("InternalConstraint", l);

            foreach (var l in Collections.SeismicVulnerability.Values)
                writer.Write("SeismicVulnerability", l);

            foreach (var l in Collections.SeismicCriterias.Values)
                writer.Write("SeismicCriteria", l);

            foreach (var l in Collections.GeometryFibers.Collection.Values)
                writer.Write("GeometryFiber", l);

            foreach (var l in Collections.Templates.Values)
                writer.Write("Template", l, true);
            // Interactions are enumerated directly and carry no key. Read adds them back in file
            // order.
            foreach (var l in Collections.Interactions)
                writer.Write("Interaction", l); 
        }
        /// <summary>
        /// Replaces the whole content of Collections with the children of the reader. Children can
        /// arrive in any order, because linking load combinations to conditions is done only after
        /// all of them are read.
        /// </summary>
        public void Read(ISerializerReader reader)
        {
            #region clear
            // Everything is cleared first, so no object from the previous content survives the
            // load, including kinds that are missing from the file.
            Collections.Layers.Clear();
            Collections.GridCoordinates.Clear();
            Collections.LineReferences.Clear();
            Collections.Nodes.Clear();
            Collections.ModelPoints.Clear();
            Collections.GeometryFrames.Clear();
            Collections.GeometryPanels.Clear();
            Collections.Archs.Clear();
            Collections.Drums.Clear();
            Collections.Domes.Clear();
            Collections.Openings.Clear();
            Collections.BarrelVaults.Clear();
            Collections.CrossVaults.Clear();
            Collections.Vertices.Clear();
            Collections.Quads.Clear();
            Collections.Restraints.Clear();
            Collections.GeometryLineRestraints.Clear();
            Collections.GeometryPointRestraints.Clear();
            Collections.Interfaces.Clear();
            Collections.Truss.Clear();
            Collections.NodeC.Clear();
            Collections.Solids.Clear();
            Collections.DomicalVaults.Clear();
            Collections.CloisterVaults.Clear();
            Collections.SpecchioVaults.Clear();
            Collections.SurfaceRestraints.Clear();
            Collections.PConstraints.Clear();
            Collections.Frames.Clear();
            Collections.FrameSections.Clear();
            Collections.InterfacesMF.Clear();
            Collections.Bridges.Clear();
            Collections.Links.Clear();
            Collections.Slabs.Clear();
            Collections.GeometrySlabs.Clear();
            Collections.Fibers.Clear();
            Collections.NodeBC.Clear();
            Collections.Joints.Clear();
            Collections.LoadElements.Clear();
            Collections.ActionTables.Clear();
            Collections.CombinationCoefficients.Clear();
            Collections.LoadCombinations.Clear();
            Collections.LoadConditions.Clear();
            Collections.Analyses.Clear();
            Collections.LoadFunctions.Clear();
            Collections.LoadFunctionItems.Clear();
            Collections.SpectralResponses.Clear();
            Collections.InternalConstraints.Collection.Clear();
            Collections.SeismicCriterias.Clear();
            Collections.SeismicVulnerability.Clear();
            Collections.GeometryFibers.Collection.Clear();
            Collections.Interactions.Clear();
            Collections.Templates.Clear();
            #endregion
            // Set to Collections.LoadCombinations once all children are read, for the linking pass
            // after the loop.
            SortedList<int, LoadCombination> lc;
            // Dispatches on the child name. Names with no matching case are skipped without any
            // error.
            foreach (SerializableChildDef childDef in reader.Children)
                switch (childDef.Name)
                {
                    // Not stored in Collections. The options read from the file replace the
                    // application defaults through SetToDefault.
                    case "AdvancedOptionsDefault":
                        var advOption = childDef.Read<AdvancedOptionsDefault>();
                        advOption.SetToDefault();
                        break;

                    case "Layer":
                        {
                            Layer r = childDef.Read<Layer>();
                            // Indexer assignment: a later entry with the same key replaces an
                            // earlier one. The same holds for every case below that assigns
                            // through an indexer.
                            Collections.Layers.Collection[r.Key] = r;
                        }
                        break;

                    case "GridCoordinate":
                        {
                            GridCoordinate g = childDef.Read<GridCoordinate>();
                            Collections.GridCoordinates.Collection[g.Key] = g;
                        }
                        break;

                    case "LineReference":
                        {
                            LineReference l = childDef.Read<LineReference>();
                            Collections.LineReferences.Collection[l.Key] = l;
                        }
                        break;

                    case "Node":
                        {
                            Node r = childDef.Read<Node>();
                            Collections.Nodes.Collection[r.Key] = r;
                        }
                        break;

                    case "ModelPoint":
                        {
                            ModelPoint mp = childDef.Read<ModelPoint>();
                            Collections.ModelPoints.Collection[mp.Key] = mp;
                        }
                        break;

                    case "GeometryFrame":
                        {
                            GeometryFrame r = childDef.Read<GeometryFrame>();
                            Collections.GeometryFrames.Collection[r.Key] = r;
                        }
                        break;

                    case "GeometryPanel":
                        {
                            GeometryPanel r = childDef.Read<GeometryPanel>();
                            Collections.GeometryPanels.Collection[r.Key] = r;
                        }
                        break;

                    case "Arch":
                        {
                            Arch r = childDef.Read<Arch>();
                            Collections.Archs.Collection[r.Key] = r;
                        }
                        break;

                    case "Drum":
                        {
                            Drum r = childDef.Read<Drum>();
                            Collections.Drums.Collection[r.Key] = r;
                        }
                        break;

                    case "Dome":
                        {
                            Dome r = childDef.Read<Dome>();
                            Collections.Domes.Collection[r.Key] = r;
                        }
                        break;

                    case "Opening":
                        {
                            Opening r = childDef.Read<Opening>();
                            Collections.Openings.Collection[r.Key] = r;
                        }
                        break;

                    case "BarrelVault":
                        {
                            BarrelVault r = childDef.Read<BarrelVault>();
                            Collections.BarrelVaults.Collection[r.Key] = r;
                        }
                        break;

                    case "CrossVault":
                        {
                            CrossVault r = childDef.Read<CrossVault>();
                            Collections.CrossVaults.Collection[r.Key] = r;
                        }
                        break;

                    case "Vertex":
                        {
                            Vertex r = childDef.Read<Vertex>();
                            Collections.Vertices.Collection[r.Key] = r;
                        }
                        break;

                    case "Quad":
                        {
                            // The plugin Manager can supply a Quad subtype to read into. Without
                            // one, the base Quad type is used.
                            Quad r = childDef.Read(Manager.quadType ?? typeof(Quad)) as Quad;
                            Collections.Quads.Collection[r.Key] = r;
                        }
                        break;

                    case "Restraint":
                        {
                            Restraint r = childDef.Read<Restraint>();
                            Collections.Restraints.Collection[r.Key] = r;
                        }
                        break;

                    case "GeometryLineRestraint":
                        {
                            GeometryLineRestraint r = childDef.Read<GeometryLineRestraint>();
                            Collections.GeometryLineRestraints.Collection[r.Key] = r;
                        }
                        break;

                    case "GeometryPointRestraint":
                        {
                            GeometryPointRestraint r = childDef.Read<GeometryPointRestraint>();
                            Collections.GeometryPointRestraints.Collection[r.Key] = r;
                        }
                        break;

                    case "Interface":
                        {
                            // Same substitution as for quads, through Manager.interfaceType.
                            Interface r = childDef.Read(Manager.interfaceType ?? typeof(Interface)) as Interface;
                            Collections.Interfaces.Collection[r.Key] = r;
                        }
                        break;

                    case "Truss":
                        {
                            Truss r = childDef.Read<Truss>();
                            Collections.Truss.Collection[r.Key] = r;
                        }
                        break;

                    case "NodeC":
                        {
                            NodeC r = childDef.Read<NodeC>();
                            Collections.NodeC.Collection[r.Key] = r;
                        }
                        break;

                    case "Solid":
                        {
                            Solid r = childDef.Read<Solid>();
                            Collections.Solids.Collection[r.Key] = r;
                        }
                        break;

                    case "DomicalVault":
                        {
                            DomicalVault r = childDef.Read<DomicalVault>();
                            Collections.DomicalVaults.Collection[r.Key] = r;
                        }
                        break;

                    case "CloisterVault":
                        {
                            CloisterVault r = childDef.Read<CloisterVault>();
                            Collections.CloisterVaults.Collection[r.Key] = r;
                        }
                        break;

                    case "SpecchioVault":
                        {
                            SpecchioVault r = childDef.Read<SpecchioVault>();
                            Collections.SpecchioVaults.Collection[r.Key] = r;
                        }
                        break;

                    case "SurfaceRestraint":
                        {
                            SurfaceRestraint r = childDef.Read<SurfaceRestraint>();
                            Collections.SurfaceRestraints.Collection[r.Key] = r;
                        }
                        break;

                    case "PConstraint":
                        {
                            PConstraint r = childDef.Read<PConstraint>();
                            Collections.PConstraints.Collection[r.Key] = r;
                        }
                        break;
                    case "Interaction":
                        {
                            Interaction r = childDef.Read<Interaction>();
                            // Appended in the order read, with no key, matching how Write
                            // enumerates them.
                            Collections.Interactions.Add(r);
                        }
                        break; 

                    case "Frame":
                        {
                            Frame r = childDef.Read<Frame>();
                            Collections.Frames.Collection[r.Key] = r;
                        }
                        break;

                    case "FrameSection":
                        {
                            FrameSection r = childDef.Read<FrameSection>();
                            Collections.FrameSections.Collection[r.Key] = r;
                        }
                        break;

                    case "InterfaceMF":
                        {
                            InterfaceMF r = childDef.Read<InterfaceMF>();
                            Collections.InterfacesMF.Collection[r.Key] = r;
                        }
                        break;

                    case "Bridge":
                        {
                            Bridge r = childDef.Read<Bridge>();
                            Collections.Bridges.Collection[r.Key] = r;
                        }
                        break;

                    case "Link":
                        {
                            Link r = childDef.Read<Link>();
                            Collections.Links.Collection[r.Key] = r;
                        }
                        break;

                    case "Slab":
                        {
                            Slab r = childDef.Read<Slab>();
                            Collections.Slabs.Collection[r.Key] = r;
                        }
                        break;

                    case "GeometrySlab":
                        {
                            GeometrySlab r = childDef.Read<GeometrySlab>();
                            Collections.GeometrySlabs.Collection[r.Key] = r;
                        }
                        break;

                    case "Fiber":
                        {
                            Fiber r = childDef.Read<Fiber>();
                            Collections.Fibers.Collection[r.Key] = r;
                        }
                        break;

                    case "NodeBC":
                        {
                            NodeBC r = childDef.Read<NodeBC>();
                            Collections.NodeBC.Collection[r.Key] = r;
                        }
                        break;

                    case "Joint":
                        {
                            Joint r = childDef.Read<Joint>();
                            Collections.Joints.Collection[r.Key] = r;
                        }
                        break;

                    case "LoadElement":
                        {
                            LoadElement r = childDef.Read<LoadElement>();
                            Collections.LoadElements.Collection[r.Key] = r;
                        }
                        break;

                    case "ActionTable":
                        {
                            ActionTable r = childDef.Read<ActionTable>();
                            // Keyed by Id, like CombinationCoefficients and LoadConditions, while
                            // most other kinds use Key.
                            Collections.ActionTables[r.Id] = r;
                        }
                        break;

                    case "CombinationCoefficient":
                        {
                            CombinationCoefficient r = childDef.Read<CombinationCoefficient>();
                            Collections.CombinationCoefficients[r.Id] = r;
                        }
                        break;

                    case "LoadCombination":
                        {
                            LoadCombination r = childDef.Read<LoadCombination>();
                            Collections.LoadCombinations[r.Key] = r;
                        }
                        break;

                    case "LoadCondition":
                        {
                            LoadCondition r = childDef.Read<LoadCondition>();
                            // Add is used here and in the cases below, unlike the indexer
                            // assignments above, which let a later entry replace an earlier one
                            // with the same key.
                            Collections.LoadConditions.Add(r.Id, r);
                        }
                        break;

                    case "Analysis":
                        {
                            Analysis r = childDef.Read<Analysis>();
                            Collections.Analyses.Add(r.Key, r);
                        }
                        break;

                    case "LoadFunction":
                        {
                            LoadFunction r = childDef.Read<LoadFunction>();
                            Collections.LoadFunctions.Add(r.key, r);
                        }
                        break;

                    case "LoadFunctionItem":
                        {
                            LoadFunctionItem r = childDef.Read<LoadFunctionItem>();
                            Collections.LoadFunctionItems.Add(r.key, r);
                        }
                        break;

                    case "SpectralResponse":
                        {
                            SpectralResponse r = childDef.Read<SpectralResponse>();
                            Collections.SpectralResponses.Add(r.Key, r);
                        }
                        break;

                    case "InternalConstraint":
                        {
                            InternalConstraint r = childDef.Read<InternalConstraint>();
                            Collections.InternalConstraints.Collection[r.Key] = r;
                        }
                        break;

                    case "SeismicCriteria":
                        {
                            SeismicCriteria r = childDef.Read<SeismicCriteria>();
                            Collections.SeismicCriterias.Add(r.Key, r);
                        }
                        break;


                    case "SeismicVulnerability":
                        {
                            SeismicVulnerability r = childDef.Read<SeismicVulnerability>();
                            Collections.SeismicVulnerability.Add(r.Key, r);
                        }
                        break;

                    case "GeometryFiber":
                        {
                            GeometryFiber r = childDef.Read<GeometryFiber>();
                            Collections.GeometryFibers.Collection[r.Key] = r;
                        }
                        break;

                    case "Template":
                        {
                            TemplateBase r = childDef.Read<TemplateBase>();
                            Collections.Templates.Add(r.Key, r);
                        }
                        break;
                }

            // Runs after the loop so that every load combination and load condition read from the
            // file is present before they are linked.
            lc = Collections.LoadCombinations;
            foreach (LoadCombination f in lc.Values)
            {
                // Builds the combination's data from its items list against the loaded load
                // conditions, passing the whole combination list by reference.
                LoadCombinationItem.SetDataTableFromList(ref lc, Collections.LoadConditions, f.items);
                // The items list is dropped once converted, so it is not used again after loading.
                f.items = null;
            }

            // Only a locked model reloads pushover curves. For each seismic vulnerability entry it
            // reads displacement d and force F for its analysis, combination, control point and
            // direction.
            if (IsLocked)
            {
                //pushover load
                foreach (SeismicVulnerability sv in Collections.SeismicVulnerability.Values)
                {
                    // Looks up the analysis by the key stored on the vulnerability entry, to get
                    // the direction used for the database query.
                    Analysis an = Collections.Analyses[sv.AnalysisKey];
                    double[] d, F;

                    // Both arrays come out of the results database. Either of them may be null
                    // when no data was found.
                    DBModelManager.dbOutputManager.GetPushOverDataFromDB(sv.AnalysisKey, sv.Combination, sv.ControlPoint, an.GetDirection(), out d, out F);
                    // The curve is accepted only when both arrays exist, hold more than one point
                    // and have equal lengths. For example, 11 displacements with 10 forces are
                    // rejected.
                    if (d != null && F != null && (d.Count() > 1) && (d.Count() == F.Count()))
                    {
                        sv.F = new VectorList(F);
                        sv.d = new VectorList(d);

                        // The stored points must match the analysis steps. With 11 points and
                        // StepSave 5, LastStep must be (11 - 1) * 5 = 50. Only then is each item
                        // initialized with its own dmax_star.
                        if ((d.Count() - 1) * sv.StepSave == sv.LastStep)
                        {
                            foreach (SeismicVulnerabilityItem item in sv.SeismicVulnerabilityItems.Values)
                                sv.Init(item, item.dmax_star);
                        }
                        else
                        {
                            // When the curve does not match the saved steps, the items are cleared
                            // and a warning is logged. The curve just loaded stays in F and d.
                            if (sv.SeismicVulnerabilityItems != null)
                                sv.SeismicVulnerabilityItems.Clear();
                            Logger.Log("Warning200 in dbModelManager>OpenModel(): unable to load pushover analysis results", DebugLevel.Warning);
                        }
                    }
                    else
                    {
                        if (sv.SeismicVulnerabilityItems != null)
                            sv.SeismicVulnerabilityItems.Clear();
                        Logger.Log("Warning100 in dbModelManager>OpenModel(): unable to load pushover analysis results", DebugLevel.Warning);

                    }
                    // Cleared before the next entry, so each query fills d and F itself.
                    d = null;
                    F = null;
                }
            }
        }


        /// <summary>
        /// Makes the same five Collections subscriptions as the public constructor, then asks each
        /// listed collection to set up its own handlers. Each call adds another subscription, and
        /// each forwarded event then fires once per subscription.
        /// </summary>
        public void SetEventsHandler()
        {
            #region Model
            Collections.Redraw += new Collections.RedrawEventHandler(Collections_Redraw);
            Collections.IsModelModifiedEvent += new Collections.IsModelModifiedEventHandler(Collections_IsModelModifiedEvent);
            Collections.IsGeometryModifiedEvent += new Collections.IsGeometryModifiedEventHandler(Collections_IsGeometryModifiedEvent);
            Collections.IsGeometryCustomizedEvent += new Collections.IsGeometryCustomizedEventHandler(Collections_IsGeometryCustomizedEvent);
            Collections.IsModelPointEvent += Collections_IsModelPointEvent;
            #endregion
            #region Nodes
            // Collections not listed here, such as loads, analyses and layers, are not asked to
            // set up handlers.
            Collections.Nodes.SetEventsHandler();
            Collections.GeometryPanels.SetEventsHandler();
            Collections.Archs.SetEventsHandler();
            Collections.Drums.SetEventsHandler();
            Collections.Domes.SetEventsHandler();
            Collections.Openings.SetEventsHandler();
            Collections.GeometryFrames.SetEventsHandler();
            Collections.BarrelVaults.SetEventsHandler();
            Collections.CrossVaults.SetEventsHandler();
            Collections.DomicalVaults.SetEventsHandler();
            Collections.CloisterVaults.SetEventsHandler();
            Collections.SpecchioVaults.SetEventsHandler();
            Collections.Bridges.SetEventsHandler();
            Collections.Quads.SetEventsHandler();
            Collections.Truss.SetEventsHandler();
            Collections.Frames.SetEventsHandler();
            Collections.Interfaces.SetEventsHandler();
            Collections.InterfacesMF.SetEventsHandler();
            Collections.Vertices.SetEventsHandler();
            Collections.NodeC.SetEventsHandler();
            Collections.GeometryPointRestraints.SetEventsHandler();
            Collections.GeometryLineRestraints.SetEventsHandler();
            Collections.Restraints.SetEventsHandler();
            Collections.SurfaceRestraints.SetEventsHandler();
            Collections.PConstraints.SetEventsHandler();
            Collections.Links.SetEventsHandler();
            Collections.GeometrySlabs.SetEventsHandler();
            Collections.Slabs.SetEventsHandler();
            Collections.Fibers.SetEventsHandler();
            Collections.NodeBC.SetEventsHandler();
            Collections.Joints.SetEventsHandler();
            #endregion
        }

        /// <summary>
        /// Calls SetOnLoad on the same collections, in the same order, as SetEventsHandler. Load,
        /// analysis and layer collections are not included.
        /// </summary>
        public void SetOnLoad()
        {
            Collections.Nodes.SetOnLoad();
            Collections.GeometryPanels.SetOnLoad();
            Collections.Archs.SetOnLoad();
            Collections.Drums.SetOnLoad();
            Collections.Domes.SetOnLoad();
            Collections.Openings.SetOnLoad();
            Collections.GeometryFrames.SetOnLoad();
            Collections.BarrelVaults.SetOnLoad();
            Collections.CrossVaults.SetOnLoad();
            Collections.DomicalVaults.SetOnLoad();
            Collections.CloisterVaults.SetOnLoad();
            Collections.SpecchioVaults.SetOnLoad();
            Collections.Bridges.SetOnLoad();
            Collections.Quads.SetOnLoad();
            Collections.Truss.SetOnLoad();
            Collections.Frames.SetOnLoad();
            Collections.Interfaces.SetOnLoad();
            Collections.InterfacesMF.SetOnLoad();
            Collections.Vertices.SetOnLoad();
            Collections.NodeC.SetOnLoad();
            Collections.GeometryPointRestraints.SetOnLoad();
            Collections.GeometryLineRestraints.SetOnLoad();
            Collections.Restraints.SetOnLoad();
            Collections.SurfaceRestraints.SetOnLoad();
            Collections.PConstraints.SetOnLoad();
            Collections.Links.SetOnLoad();
            Collections.GeometrySlabs.SetOnLoad();
            Collections.Slabs.SetOnLoad();
            Collections.Fibers.SetOnLoad();
            Collections.NodeBC.SetOnLoad();
            Collections.Joints.SetOnLoad();
        }

        #region Utility Method

        /// <summary>
        /// Sets Name to null on every element of one collection in parallel and reports progress as
        /// a fraction. An empty collection returns at once without any message or progress event.
        /// </summary>
        void us<T>(string title, Dictionary<int, T> elements) where T: Element
        {
            int count = elements.Count;
            if (count == 0)
                return;
            MessageEventInvoke("Opening old file: updating " + title);
            int index = 0;
            // Guards the shared counter and the last report time, which the parallel workers
            // update together.
            object oLock = new object();
            DateTime dtLast = DateTime.Now;
            // Element order is not fixed, and the message and value events may be raised on worker
            // threads, so subscribers run off the calling thread.
            Parallel.ForEach(elements.Values, (e) =>
            {
                e.Name = null;
                lock (oLock)
                {
                    index += 1;
                    var n = DateTime.Now;
                    // At most one progress report every two seconds. For example, 1000 elements
                    // with 250 done report 0.25. Because of this limit, a final value of 1 is not
                    // always sent.
                    if ((n - dtLast).TotalSeconds > 2)
                    {
                        dtLast = n;
                        ValueEventInvoke((double)index / (double)count);
                    }
                            
                }
            });
        }
        #endregion
        #endregion
    }
}
