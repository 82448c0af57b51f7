/*
 * Drives a property panel whose PropertyControl1 grid shows either a new design template object or
 * the elements picked in the model, depending on ModeOfUse. ModeOfUse should be set before
 * Refresh, because Refresh reads it to choose the branch. In selecting modes the code fills
 * comboBox1 with one entry per selected element type, and selecting its first entry makes
 * SelectionChanged load the grid with the model, one element or many. Changed events from shown
 * elements queue a single deferred reload through the Dispatcher, and _suspendEvents stops further
 * events from queuing more reloads until that one has run.
 */
using IDEControls.PropertyControl;
using IDEControls.PropertyControl.ModelDesignerElement;
using ModelLibrary;
using Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EventLoggerAndDebug;
using UtilityLibrary.Tipi;
using Objects.ComputationalElements;
using System.Windows.Threading;
using System.ComponentModel;

namespace IDEcontrols.PropertyControl
{
    /// <summary>
    /// Interaction logic for ContainPropertyControl.xaml
    /// </summary>
    [Serializable]
    public partial class ContainPropertyControl : UserControl
    {
        /// <summary>
        /// Read only by Refresh to choose between the design branches and the default selecting
        /// branch, so a new value takes effect on the next Refresh.
        /// </summary>
        private ModeOfUseEnum _modeOfUse;
        public ModeOfUseEnum ModeOfUse
        {
            get
            {
                return _modeOfUse;
            }
            set
            {
                _modeOfUse = value;
            }
        }
        /// <summary>
        /// Set while comboBox1 is cleared, so the SelectionChanged raised by clearing is ignored.
        /// Also set by _selectedObject_Changed while a reload is queued.
        /// RefreshInElementSelectingMode and Refresh clear it again.
        /// </summary>
        private bool _suspendEvents = false;
        /// <summary>
        /// Model handed to every PropertyControl1.Init call. Refresh stores it, so Refresh must run
        /// before any path that reads _model.IsLocked.
        /// </summary>
        private Model _model;
        /// <summary>
        /// Single object shown in the grid: a design template in design modes, the one selected
        /// element, or the object passed by ShowLabelEvent. Handlers attached to it are removed
        /// before it is replaced by a refresh.
        /// </summary>
        private BaseObject _selectedObject;
        /// <summary>
        /// Objects shown together when several elements are selected, or all selected elements of
        /// one type. Each one carries _selectedObject_Changed until the next reload detaches it.
        /// </summary>
        private BaseObject[] _selectedObjects;

        public ContainPropertyControl()
        {
            InitializeComponent();
            // The type chooser stays hidden until a refresh in selecting mode finds at least one
            // selected element type.
            comboBox1.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the chooser and shows the label first, so a design mode never leaves the chooser
        /// on screen. The chosen branch then sets the label text and the grid content. Any
        /// exception from a branch is logged here and not rethrown, so the panel stays as far as
        /// the branch got.
        /// </summary>
        public void Refresh(ref Model model)
        {
            try
            {
                this._model = model;
                comboBox1.Visibility = Visibility.Collapsed;
                label1.Visibility = Visibility.Visible;
                

                // Several modes share one refresh; for example, both the two-point and the
                // one-point frame modes show a DesignGeometryFrame. Any mode not listed here,
                // including plain selection, falls through to the element chooser.
                switch (_modeOfUse)
                {
                    case ModeOfUseEnum.DesignGeometryFrameBy2Points:
                    case ModeOfUseEnum.DesignGeometryFrameBy1Point:
                        RefreshInGeometryFrameDesignMode();
                        break;
                    case ModeOfUseEnum.DesignTruss:
                    case ModeOfUseEnum.DesignTrussAdvanced:
                        RefreshInTrussDesignMode();
                        break;
                    case ModeOfUseEnum.DesignCylindricalSolid:
                    case ModeOfUseEnum.DesignCylindricalSolidEnding:
                        RefreshInSolidDesignMode();
                        break;
                    case ModeOfUseEnum.DesignVertex:
                        RefreshInVertexDesignMode();
                        break;
                    case ModeOfUseEnum.DesignQuad:
                        RefreshInQuadDesignMode();
                        break;
                    case ModeOfUseEnum.DesignFiber:
                    case ModeOfUseEnum.DesignFiberByBrush:
                        RefreshInFiberDesignMode();
                        break;
                    case ModeOfUseEnum.DesignBarrelVaultBy3Points:
                    case ModeOfUseEnum.DesignBarrelVaultBy4Points:
                    case ModeOfUseEnum.DesignBarrelVaultBy8Points:
                        RefreshInBarrelVaultDesignMode(ref this._model.Collections);
                        break;
                    case ModeOfUseEnum.DesignGeometryPanelBy4Points:
                    case ModeOfUseEnum.DesignGeometryPanelBy2Points:
                    case ModeOfUseEnum.DesignGeometrySlab:
                        RefreshInGeometryPanelDesignMode();
                        break;
                    case ModeOfUseEnum.DesignGeometryLineRestraintBy2Points:
                        RefreshInGeometryLineRestraintDesignMode();
                        break;
                    case ModeOfUseEnum.DesignGeometryPointRestraintBy1Point:
                        RefreshInGeometryPointRestraintDesignMode();
                        break;
                    case ModeOfUseEnum.DesignSurfaceRestraintBy4Points:
                        RefreshInSurfaceRestraintDesignMode();
                        break;
                    case ModeOfUseEnum.DesignFrame:
                        RefreshInFrameDesignMode();
                        break;
                    case ModeOfUseEnum.DesignLinkBy2Points:
                        RefreshInLinkDesignMode();
                        break;
                    default:
                        RefreshComboBox1_InSelectingMode();
                        break;
                }

                // Clears the flag in case a queued reload left it set, so later chooser changes
                // and element events are handled again.
                _suspendEvents = false;
            }
            catch (Exception E)
            {
                // Errors from any branch, including the design helpers and the chooser rebuild,
                // end here.
                Logger.Log(E);
            }
        }

        /// <summary>
        /// Rebuilds the chooser from the counts in ModelSelector.CollectionsDirectSelected. "All
        /// elements" comes first, followed by one entry for each type with at least one selected
        /// element, labelled with its count and tagged with its ElementTypeEnum.
        /// </summary>
        private void RefreshComboBox1_InSelectingMode()
        {
            // Clearing drops the selected item, which raises SelectionChanged. The flag makes that
            // handler return, so no reload runs on an empty chooser.
            _suspendEvents = true;
            comboBox1.Items.Clear();
            _suspendEvents = false;

            // Always added and always at index 0, so SelectedIndex = 0 below picks it.
            var item = new ComboBoxItem() { Content = "All elements", Tag = ElementTypeEnum.All };
            comboBox1.Items.Add(item);
            item = null;
            int numero;
            // For example, 3 selected arches give the entry "Arch (3)" tagged
            // ElementTypeEnum.Arch. A count of 0 adds nothing for that type.
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Archs.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Arch (" + numero.ToString() + ")", Tag = ElementTypeEnum.Arch };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "BarrelVault (" + numero.ToString() + ")", Tag = ElementTypeEnum.BarrelVault };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "CrossVault (" + numero.ToString() + ")", Tag = ElementTypeEnum.CrossVault };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "DomicalVault (" + numero.ToString() + ")", Tag = ElementTypeEnum.DomicalVault };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "CloisterVault (" + numero.ToString() + ")", Tag = ElementTypeEnum.CloisterVault };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Count;
            if (numero > 0)
            {
                // Shown to the user as "Roofed cloister vault" while the tag stays
                // ElementTypeEnum.SpecchioVault.
                item = new ComboBoxItem() { Content = "Roofed cloister vault (" + numero.ToString() + ")", Tag = ElementTypeEnum.SpecchioVault };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Bridges.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Bridge (" + numero.ToString() + ")", Tag = ElementTypeEnum.Bridge };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Domes.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Dome (" + numero.ToString() + ")", Tag = ElementTypeEnum.Dome };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Drum (" + numero.ToString() + ")", Tag = ElementTypeEnum.Drum };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "GeometryFrame (" + numero.ToString() + ")", Tag = ElementTypeEnum.GeometryFrame };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "GeometrySlab (" + numero.ToString() + ")", Tag = ElementTypeEnum.GeometrySlab };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "GeometryPanel (" + numero.ToString() + ")", Tag = ElementTypeEnum.GeometryPanel };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Interfaces.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Interface (" + numero.ToString() + ")", Tag = ElementTypeEnum.Interface };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.InterfacesMF.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "InterfaceMF (" + numero.ToString() + ")", Tag = ElementTypeEnum.InterfaceMF };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.LineReferences.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "LineReference (" + numero.ToString() + ")", Tag = ElementTypeEnum.LineReference };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Node (" + numero.ToString() + ")", Tag = ElementTypeEnum.Node };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.NodeC.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "NodeC (" + numero.ToString() + ")", Tag = ElementTypeEnum.NodeC };
                comboBox1.Items.Add(item);
                item = null;
            }

            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Openings.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Opening (" + numero.ToString() + ")", Tag = ElementTypeEnum.Opening };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Quads.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Quad (" + numero.ToString() + ")", Tag = ElementTypeEnum.Quad };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Vertex (" + numero.ToString() + ")", Tag = ElementTypeEnum.Vertex };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Solids.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Solid (" + numero.ToString() + ")", Tag = ElementTypeEnum.Solid };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Fibers.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Fiber (" + numero.ToString() + ")", Tag = ElementTypeEnum.Fiber };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFibers.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "GeometryFiber (" + numero.ToString() + ")", Tag = ElementTypeEnum.GeometryFiber };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Truss.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Truss (" + numero.ToString() + ")", Tag = ElementTypeEnum.Truss };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Frame (" + numero.ToString() + ")", Tag = ElementTypeEnum.Frame };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Links.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Link (" + numero.ToString() + ")", Tag = ElementTypeEnum.Link };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Slabs.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Slab (" + numero.ToString() + ")", Tag = ElementTypeEnum.Slab };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.Restraints.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "Restraint (" + numero.ToString() + ")", Tag = ElementTypeEnum.Restraint };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "GeometryLineRestraint (" + numero.ToString() + ")", Tag = ElementTypeEnum.GeometryLineRestraint };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPointRestraints.Count;
            if (numero > 0)
            {
                // The text for this type comes from the DisplayNameAttribute on
                // GeometryPointRestraint, searched with inheritance, and not from a fixed string.
                var attribute = typeof(GeometryPointRestraint).GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
                item = new ComboBoxItem() { Content = attribute.DisplayName + " (" + numero.ToString() + ")", Tag = ElementTypeEnum.GeometryPointRestraint };
                comboBox1.Items.Add(item);
                item = null;
            }
            numero = ModelManagement.ModelSelector.CollectionsDirectSelected.SurfaceRestraints.Count;
            if (numero > 0)
            {
                item = new ComboBoxItem() { Content = "SurfaceRestraint (" + numero.ToString() + ")", Tag = ElementTypeEnum.SurfaceRestraint };
                comboBox1.Items.Add(item);
                item = null;
            }


            // Going from no selection to index 0 raises SelectionChanged while _suspendEvents is
            // false. That event is what loads the grid, through
            // RefreshInElementSelectingMode(All).
            comboBox1.SelectedIndex = 0;

            // With only "All elements" there is nothing to narrow, so the chooser stays collapsed.
            // It appears once any type entry exists; for example, one selected node gives two
            // items.
            if (comboBox1.Items.Count > 1)
            {
                comboBox1.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Ignores events raised during clearing or with nothing selected. Otherwise it reads the
        /// ElementTypeEnum stored in the item's Tag and reloads the grid for that type.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents) return;
            if (comboBox1.SelectedItem == null) return;
            ElementTypeEnum typeElement = (ElementTypeEnum)((ComboBoxItem)comboBox1.SelectedItem).Tag;
            RefreshInElementSelectingMode(typeElement);
        }

        /// <summary>
        /// Lets Dispatcher.BeginInvoke call RefreshInElementSelectingMode with the element type as
        /// its argument.
        /// </summary>
        private delegate void RefreshArgDelegate(ElementTypeEnum elementType);
        /// <summary>
        /// Detaches this control's handlers from whatever was shown and clears the grid. It then
        /// loads the grid for the chosen type: the model report when nothing is selected, one
        /// element, several elements, or every selected element of a single type. Handlers are
        /// removed before new ones are attached, so repeated reloads do not stack handlers on the
        /// same object.
        /// </summary>
        private void RefreshInElementSelectingMode(ElementTypeEnum _typeElement)
        {
            // Both handlers are removed because _selectedObject may come from a design mode, which
            // attaches _designObject_Changed, or from a selection, which attaches
            // _selectedObject_Changed. Removing a handler that is not attached does nothing.
            if (_selectedObject != null)
            {
                _selectedObject.Changed -= _selectedObject_Changed;
                _selectedObject.Changed -= _designObject_Changed;
            }

            if (_selectedObjects != null)
            {
                foreach (var _selectedObjectI in _selectedObjects)
                {
                    _selectedObjectI.Changed -= _selectedObject_Changed;
                }
            }

            this.PropertyControl1.Clear();
            _selectedObject = null;
            _selectedObjects = null;

            if (_typeElement == ElementTypeEnum.All)
            {
                // NumberOfElements counts the selection across all types, and the values 0, 1 and
                // more choose the three branches below.
                var numeroOggetti = ModelManagement.ModelSelector.CollectionsDirectSelected.NumberOfElements();
                if (numeroOggetti == 0)
                {
                    label1.Content = "Properties of the model";
                    // With nothing selected, the grid shows a ReportModel built on the current
                    // model.
                    var _reportModel = new ReportModel(ref this._model);
                    // Each Init call receives the model and its IsLocked value as read at the
                    // moment of the call.
                    this.PropertyControl1.Init(ref this._model, _model.IsLocked, _reportModel);
                    _reportModel = null;
                }
                else if (numeroOggetti == 1)
                {
                    _selectedObject = ModelManagement.ModelSelector.FirstElementSelected();
                    // The label uses the type's DisplayNameAttribute when it has one and the class
                    // name otherwise. For example, a class without the attribute gives "Properties
                    // of the " followed by its class name.
                    var attribute = _selectedObject.GetType().GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
                    if (attribute != null) label1.Content = "Properties of the " + attribute.DisplayName;
                    else label1.Content = "Properties of the " + _selectedObject.GetType().Name;
                    // Attached before Init, so any change made through the grid queues a reload.
                    _selectedObject.Changed += _selectedObject_Changed;
                    _selectedObject.RefreshAttributeProperty();
                    this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObject);
                }
                else if (numeroOggetti > 1)
                {
                    label1.Content = "Properties of " + numeroOggetti + " elements";

                    // Builds the shown set from the selected collections. Nodes are always added,
                    // while the other collections are taken only when their drawer settings report
                    // them visible. The label count therefore comes from NumberOfElements and may
                    // include elements the grid leaves out. AddInObjects attaches
                    // _selectedObject_Changed to each element it adds.
                    var _oggetti = new List<BaseObject>();
                    this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Nodes.Collection);
                    if (ModelManagement.ModelDrawer.LineReferenceSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.LineReferences.Collection);
                    if (ModelManagement.ModelDrawer.GeometryFrameSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFrames.Collection);
                    if (ModelManagement.ModelDrawer.GeometrySlabSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometrySlabs.Collection);
                    if (ModelManagement.ModelDrawer.GeometryPanelSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPanels.Collection);
                    if (ModelManagement.ModelDrawer.BarrelVaultSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.BarrelVaults.Collection);
                    if (ModelManagement.ModelDrawer.CrossVaultSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.CrossVaults.Collection);
                    if (ModelManagement.ModelDrawer.DomicalVaultSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.DomicalVaults.Collection);
                    if (ModelManagement.ModelDrawer.CloisterVaultSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.CloisterVaults.Collection);
                    if (ModelManagement.ModelDrawer.SpecchioVaultSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.SpecchioVaults.Collection);
                    if (ModelManagement.ModelDrawer.DrumSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Drums.Collection);
                    if (ModelManagement.ModelDrawer.DomeSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Domes.Collection);
                    if (ModelManagement.ModelDrawer.GeometryLineRestraintSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.Collection);
                    if (ModelManagement.ModelDrawer.GeometryPointRestraintSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryPointRestraints.Collection);
                    if (ModelManagement.ModelDrawer.FiberSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryFibers.Collection);
                    if (ModelManagement.ModelDrawer.QuadSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Quads.Collection);
                    if (ModelManagement.ModelDrawer.FiberSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Fibers.Collection);
                    if (ModelManagement.ModelDrawer.VertexSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Vertices.Collection);
                    if (ModelManagement.ModelDrawer.InterfaceSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Interfaces.Collection);
                    if (ModelManagement.ModelDrawer.InterfaceSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.InterfacesMF.Collection);
                    if (ModelManagement.ModelDrawer.SolidSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Solids.Collection);
                    if (ModelManagement.ModelDrawer.TrussSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Truss.Collection);
                    if (ModelManagement.ModelDrawer.FrameSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Frames.Collection);
                    if (ModelManagement.ModelDrawer.SlabSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Slabs.Collection);
                    if (ModelManagement.ModelDrawer.RestraintSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Restraints.Collection);
                    if (ModelManagement.ModelDrawer.GeometryLineRestraintSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.GeometryLineRestraints.Collection);
                    if (ModelManagement.ModelDrawer.SurfaceRestraintSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.SurfaceRestraints.Collection);
                    if (ModelManagement.ModelDrawer.BridgeSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Bridges.Collection);
                    if (ModelManagement.ModelDrawer.LinkSettings.IsVisible) this.AddInObjects(ref _oggetti, ModelManagement.ModelSelector.CollectionsDirectSelected.Links.Collection);
                    // Kept as an array so the next reload detaches the handlers from exactly these
                    // objects. Their order follows the additions above, starting with nodes.
                    _selectedObjects = _oggetti.ToArray();
                    this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObjects);
                }
            }
            else
            {
                // A specific type loads every selected element of that type. A null or empty
                // result leaves the grid cleared and _selectedObjects holding that result.
                _selectedObjects = ModelManagement.ModelSelector.CollectionsDirectSelected.GetArrayOfBaseObjects(_typeElement);
                if (_selectedObjects != null)
                {
                    if (_selectedObjects.Length > 0)
                    {
                        // Called on the first element only, as AddInObjects does for each
                        // collection, before the grid receives the objects.
                        _selectedObjects.First().RefreshAttributeProperty();
                        foreach (var _selectedObjectI in _selectedObjects)
                        {
                            // Attached to every element of the type, so a change to any one of
                            // them queues a reload of the same type.
                            _selectedObjectI.Changed += _selectedObject_Changed;
                        }

                        this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObjects);
                    }
                }
            }


            // Clears the flag set by _selectedObject_Changed, which lets the next element change
            // queue another reload.
            _suspendEvents = false;
        }

        /// <summary>
        /// Runs when a shown element changes. The first event sets the flag and queues one reload.
        /// Later events return early until that reload finishes and clears the flag, so a burst of
        /// changes produces a single reload. Any exception raised here is logged.
        /// </summary>
        void _selectedObject_Changed(object sender, EventArgs e)
        {
            try
            {
                if (_suspendEvents == true) return;
                _suspendEvents = true;
                // The type is read from the chooser's current entry, so the reload keeps the type
                // the user picked.
                ElementTypeEnum typeElement = (ElementTypeEnum)((ComboBoxItem)comboBox1.SelectedItem).Tag;
                // BeginInvoke returns at once, and the reload runs later on the control's
                // Dispatcher at Normal priority instead of inside the element's Changed raise.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new RefreshArgDelegate(RefreshInElementSelectingMode), typeElement);
            }
            catch(Exception E)
            {
                Logger.Log(E);
            }
        }

        /// <summary>
        /// Adds every element of a non-empty collection to the list, cast to BaseObject, and
        /// attaches _selectedObject_Changed to each. An empty collection is skipped and adds
        /// nothing.
        /// </summary>
        private void AddInObjects<T>(ref List<BaseObject> _oggetti, Dictionary<int, T> Collection) where T : Objects.Element
        {
            if (Collection.Count > 0)
            {
                // Called once per call, on the first element of the collection only.
                Collection.First().Value.RefreshAttributeProperty();
                foreach (var oggetti in Collection.Values)
                {
                    var b = (BaseObject)oggetti;
                    b.Changed += _selectedObject_Changed;
                    _oggetti.Add(b);
                }
            }
        }

        /// <summary>
        /// Same steps as the generic overload, for LineReference collections. Calls with a
        /// Dictionary&lt;int, LineReference&gt; always reach this overload, because overload
        /// resolution prefers the non-generic exact match.
        /// </summary>
        private void AddInObjects(ref List<BaseObject> _oggetti, Dictionary<int, LineReference> Collection)
        {
            if (Collection.Count > 0)
            {
                Collection.First().Value.RefreshAttributeProperty();
                foreach (var oggetti in Collection.Values)
                {
                    oggetti.Changed += _selectedObject_Changed;
                    _oggetti.Add(oggetti);
                }
            }
        }

        /// <summary>
        /// Handler for design template objects. A change reloads the grid synchronously with
        /// _selectedObject, bypassing both the chooser and the _suspendEvents flag.
        /// </summary>
        private void _designObject_Changed(object sender, BaseObjectEventArgs e)
        {
            this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObject);
        }

        /// <summary>
        /// Every design mode follows the same sequence: set the label, detach handlers from the
        /// previous object, create a new template, then attach _designObject_Changed and load the
        /// template into the grid. Each Refresh creates a new object, so values entered in an
        /// earlier template are not carried over by this code.
        /// </summary>
        private void RefreshInGeometryPanelDesignMode()
        {
            label1.Content = "Design Panel";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignGeometryPanel();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignGeometryLineRestraint.
        /// </summary>
        private void RefreshInGeometryLineRestraintDesignMode()
        {
            label1.Content = "Design GeometryLineRestraint";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignGeometryLineRestraint();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignGeometryPointRestraint.
        /// </summary>
        private void RefreshInGeometryPointRestraintDesignMode()
        {
            label1.Content = "Design PointRestraint";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignGeometryPointRestraint();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignSurfaceRestraint for the four-point surface restraint
        /// mode.
        /// </summary>
        private void RefreshInSurfaceRestraintDesignMode()
        {
            label1.Content = "Design Surface Restraint";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignSurfaceRestraint();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignGeometryFrame for both the one-point and two-point
        /// frame modes.
        /// </summary>
        private void RefreshInGeometryFrameDesignMode()
        {
            label1.Content = "Design Beam/Column";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignGeometryFrame();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignLink.
        /// </summary>
        private void RefreshInLinkDesignMode()
        {
            label1.Content = "Design Link";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignLink();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignFrame.
        /// </summary>
        private void RefreshInFrameDesignMode()
        {
            label1.Content = "Design Frame";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignFrame();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignFiber for both fiber modes, including the brush mode.
        /// </summary>
        private void RefreshInFiberDesignMode()
        {
            label1.Content = "Design Fiber";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignFiber();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignQuad.
        /// </summary>
        private void RefreshInQuadDesignMode()
        {
            label1.Content = "Design Quad";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignQuad();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignVertex.
        /// </summary>
        private void RefreshInVertexDesignMode()
        {
            label1.Content = "Design Vertex";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignVertex();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Same sequence, showing a new DesignBarrelVault for the 3-, 4- and 8-point barrel vault
        /// modes.
        /// </summary>
        private void RefreshInBarrelVaultDesignMode(ref Collections Coll)
        {
            label1.Content = "Design Barrel Vault";
            DisallocaAscolatoriEventiRefresh();
            this._selectedObject = new DesignBarrelVault();
            AllocaAscolatoriEventiRefresh();
        }

        /// <summary>
        /// Performs the detach, create, attach and load steps inline instead of through the two
        /// helper methods. Because the new object is never null, the result is the same as the
        /// helper path.
        /// </summary>
        private void RefreshInTrussDesignMode()
        {
            label1.Content = "Design Truss";
            if (_selectedObject != null)
            {
                _selectedObject.Changed -= _selectedObject_Changed;
                _selectedObject.Changed -= _designObject_Changed;
            }
            this._selectedObject = new DesignTruss();
            _selectedObject.Changed += _designObject_Changed;
            this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObject);
        }

        /// <summary>
        /// Same inline steps as the truss refresh, showing a new DesignSolid for both solid modes.
        /// </summary>
        private void RefreshInSolidDesignMode()
        {
            label1.Content = "Design Solid";
            if (_selectedObject != null)
            {
                _selectedObject.Changed -= _selectedObject_Changed;
                _selectedObject.Changed -= _designObject_Changed;
            }
            this._selectedObject = new DesignSolid();
            _selectedObject.Changed += _designObject_Changed;
            this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObject);
        }

        /// <summary>
        /// Removes both handler kinds from the current object, if there is one, before it is
        /// replaced.
        /// </summary>
        private void DisallocaAscolatoriEventiRefresh()
        {
            if (_selectedObject != null)
            {
                _selectedObject.Changed -= _selectedObject_Changed;
                _selectedObject.Changed -= _designObject_Changed;
            }
        }

        /// <summary>
        /// Attaches _designObject_Changed and loads the object into the grid. Does nothing while
        /// _selectedObject is null.
        /// </summary>
        private void AllocaAscolatoriEventiRefresh()
        {
            if (_selectedObject != null)
            {
                _selectedObject.Changed += _designObject_Changed;
                this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObject);
            }
        }

        /// <summary>
        /// Handles the grid's ShowLabelEvent. The event's object becomes the shown object, and the
        /// model selection is replaced by that element alone. The label takes the event's content
        /// text, and _designObject_Changed is attached so later edits reload the grid with this
        /// object.
        /// </summary>
        private void PropertyControl1_ShowLabelEvent(object sender, PropertyControl.ShowLabelEventArgs e)
        {
            _selectedObject = (BaseObject)e.obj;
            ModelManagement.ModelSelector.DeSelect();
            ModelManagement.ModelSelector.TryAddElementSelected(e.obj);
            // Draw runs after the selection change, so the redraw reflects the new single-element
            // selection.
            _model.Draw();
            AllocaAscolatoriEventiRefresh();
            label1.Content = "Properties of " + e.content;
            this.PropertyControl1.Init(ref this._model, _model.IsLocked, _selectedObject);
        }
    }
}
