/*
 * A WPF user control that shows the items of one load template as rows of a DataGrid and writes
 * every edit back into that template. Init takes the model, the template and the template list,
 * fills the header fields and builds one GridLoadTemplateItem per LoadTemplateItem into
 * _sortedElementSource, keyed by the same Chiave as LoadtemplateItemList. RefreshBinding then
 * copies those rows into a fresh list and rebinds the grid. Each combo, text box, unit control and
 * checkbox handler finds its row through _currentGridItemEditing or the grid's current item. It
 * updates both the grid row and the template item with that Chiave, then usually rebinds. Init
 * must run before any handler, because they all read _model, _loadTemplate and the coefficient and
 * condition tables it stores.
 */
#region using

using CommonIDEControls;
using CommonIDEControls.CustomStandard;
using CommonIDEControls.Load;
using DBModelManager;
using EventLoggerAndDebug;
using Microsoft.Win32;
using ModelLibrary;
using Objects.Loads;
using Objects.Template;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.Windows.Media;
using System.Windows.Input;

#endregion

namespace IDEcontrols.Load
{
    /// <summary>
    /// Interaction logic for LoadTemplateUserControl2.xaml
    /// </summary>
    public partial class LoadTemplateUserControl2 : UserControl
    {
        #region Fields

        /// <summary>
        /// Source of the load-condition and combination-coefficient tables. Its IsLocked flag
        /// decides, in Init, RefreshBinding and the row builders, whether anything can be edited.
        /// </summary>
        private Model _model;
        private LoadTemplate _loadTemplate;
        /// <summary>
        /// Passed by ref to GetLoadTemplateItemLastKeyInDB when a row is added or copied, so the
        /// new item's Key comes after the highest key found across these templates.
        /// </summary>
        private SortedList<int, TemplateBase> _listOfLoadTemplates;
        /// <summary>
        /// Combination coefficients keyed by use-destination id; supplies the psi values and the
        /// default load values that GetLoadValue returns.
        /// </summary>
        private SortedList<int, CombinationCoefficient> _CombinationCoefficients;
        /// <summary>
        /// Load conditions keyed by id; their Action value decides how a row's use destination and
        /// psi cells behave.
        /// </summary>
        private SortedList<int, LoadCondition> _loadconditions;
        /// <summary>
        /// Flat list rebuilt by every RefreshBinding call and used as the DataGrid ItemsSource. It
        /// holds the same row objects as _sortedElementSource.
        /// </summary>
        private List<GridLoadTemplateItem> _gridElementSource;
        /// <summary>
        /// Grid rows keyed by Chiave, the same key LoadtemplateItemList uses. Every handler indexes
        /// both collections with one Chiave, so adding and removing must always touch both.
        /// </summary>
        private SortedList<int, GridLoadTemplateItem> _sortedElementSource;
        /// <summary>
        /// Row recorded by dataGrid_SelectionChanged; DeleteElementFromGrid removes it and then
        /// sets this back to null.
        /// </summary>
        private GridLoadTemplateItem _gridloadItemSelected;
        /// <summary>
        /// Row that the in-grid combo and text handlers modify. It is set by BeginningEdit, by
        /// handlers that read CurrentItem, and by the copy button; the mouse-wheel handler and a
        /// failed BeginningEdit clear it.
        /// </summary>
        private GridLoadTemplateItem _currentGridItemEditing;
        /// <summary>
        /// When not null, dataGrid_CurrentCellChanged ends its pending edit; the catch in
        /// dataGrid_BeginningEdit resets it to null.
        /// </summary>
        private DataRowView rowBeingEdited = null;

        private bool _advancedMode;
        private DimensionalFigureEnum _dimension;
        /// <summary>
        /// True from the constructor until the end of Init. Only tBox02_TextChanged checks it, so
        /// filling the description box during Init does not write the text back into the template.
        /// </summary>
        private bool _suspendEvents;

        #endregion Fields

        #region Delegates

        /// <summary>
        /// Signature of the event that hands the current load-condition id and the condition table
        /// to the load-condition combo.
        /// </summary>
        public delegate void NotifyUpdateComboLoadCondition(object sender, NotifyUpdateComboLoadConditionEventArgs e);

        /// <summary>
        /// Signature of the event that hands the combination-coefficient table to the
        /// use-destination combo.
        /// </summary>
        public delegate void NotifyUpdateComboUseDestination(object sender, NotifyUpdateComboUseDestinationEventArgs e);

        #endregion Delegates

        #region Events

        /// <summary>
        /// Raised in dataGrid_SelectionChanged without a null check. The constructor subscribes the
        /// handler referenced through the ComboLoadConditions type, so the event has a receiver
        /// before any selection can occur.
        /// </summary>
        public event NotifyUpdateComboLoadCondition NotifyUpdateComboLoadConditionEventHandler;

        /// <summary>
        /// Raised right after the load-condition event in dataGrid_SelectionChanged; the
        /// constructor subscribes the handler referenced through the ComboUseDestination type.
        /// </summary>
        public event NotifyUpdateComboUseDestination NotifyUpdateComboUseDestinationEventHandler;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Sets _suspendEvents before InitializeComponent so description change events are ignored
        /// until Init has finished loading the template.
        /// </summary>
        public LoadTemplateUserControl2()
        {
            _suspendEvents = true;
            InitializeComponent();
            _sortedElementSource = null;
            _sortedElementSource = new SortedList<int, GridLoadTemplateItem>();
            // inizialization of events with receivers
            NotifyUpdateComboLoadConditionEventHandler += ComboLoadConditions.NotifyUpdateComboEventHandler;
            NotifyUpdateComboUseDestinationEventHandler += ComboUseDestination.NotifyUpdateComboEventHandler;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs Init again with the references stored by an earlier call. It needs a prior call
        /// with arguments; otherwise _model is null and the first table lookup throws.
        /// </summary>
        public void Init()
        {
            Init(ref _loadTemplate, ref _listOfLoadTemplates, ref _model);
        }

        /// <summary>
        /// The ref parameters are only read, never reassigned. A locked model makes the description
        /// box read-only and disables the add and delete buttons and the self-weight checkbox. The
        /// name box is read-only in every case; ChangeNameTemplate is the only way shown here to
        /// change the name.
        /// </summary>
        public void Init(ref LoadTemplate LoadTemplate, ref SortedList<int, TemplateBase> ListOfLoadTemplates, ref Model model)
        {
            // Set readonly fields
            _model = model;
            // The coefficient and condition tables are cached before any row is built, because
            // Add_GridLoadTemplateItem_In_SortedElementSource looks them up for every item.
            _CombinationCoefficients = _model.Collections.CombinationCoefficients;
            _loadconditions = _model.Collections.LoadConditions;
            //
            _loadTemplate = LoadTemplate;
            _listOfLoadTemplates = ListOfLoadTemplates;
            _model = model;

            tBox01.Text = _loadTemplate.Name;
            tBox01.IsReadOnly = true;
            tBox02.Text = _loadTemplate.Description;
            tBox02.IsReadOnly = _model.IsLocked;
            addButton.IsEnabled = ! _model.IsLocked;
            deleteButton.IsEnabled = !_model.IsLocked;
            checkBoxSelfWeight.IsChecked = _loadTemplate.SelfWeight;
            checkBoxSelfWeight.IsEnabled = !_model.IsLocked;

            // Only bridge models show the dynamic coefficient and load its value from the
            // template. For other models the units control stays hidden and keeps whatever value
            // it already had.
            if (!model.IsBridge)
            {
                LabelDynamicCoefficient.Visibility = Visibility.Hidden;
                UnitsControlDynamicCoefficient.Visibility = Visibility.Hidden;
            }
            else
            {
                 UnitsControlDynamicCoefficient.Value = LoadTemplate.DynamicCoefficient;
            }
            // prepare grid view
            ShowColumn();
            // The row collection is recreated so that a repeated Init does not hit SortedList.Add
            // with a Chiave that is already present, which would throw.
            _sortedElementSource = null;
            _sortedElementSource = new SortedList<int, GridLoadTemplateItem>();
            foreach (LoadTemplateItem it in _loadTemplate.LoadtemplateItemList.Values)
            {
                Add_GridLoadTemplateItem_In_SortedElementSource(it);
            }
            // refresh binding
            RefreshBinding();
            // Events are re-enabled only after every field has been filled and bound.
            _suspendEvents = false;
        }

        /// <summary>
        /// Sets column and button visibility from the template's purpose. The self-weight checkbox
        /// is hidden before the switch, and each case only hides more. Specific weight hides the
        /// add, delete and copy buttons, so rows cannot be added or copied there. Point loads are
        /// the only purpose that keeps the load-type column visible, which matches BeginningEdit
        /// allowing type edits only for point loads.
        /// </summary>
        private void ShowColumn()
        {
            checkBoxSelfWeight.Visibility = Visibility.Hidden;

            switch (_loadTemplate.PurposeType)
            {
                case PurposeTypeEnum.SpecificWeight:
                    {  //  /!\ Peso specifico
                        LoadValueColumn.Header = "Specific weight";
                        addButton.Visibility = Visibility.Hidden;
                        deleteButton.Visibility = Visibility.Hidden;
                        ButtonCopy.Visibility = Visibility.Hidden;
                        IsProjectedColumn.Visibility = Visibility.Hidden;
                        TypeLoadColumn.Visibility = Visibility.Hidden;
                        break;
                    }
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LumpedloadOnSlab:
                    {   //  /!\ Carico superficiale / Carichi ripartiti equivalenti
                        TypeLoadColumn.Visibility = Visibility.Hidden;
                        break;
                    }
                case PurposeTypeEnum.PointLoad:
                    {   // /!\ carico puntuale
                        checkBoxSelfWeight.Visibility = Visibility.Hidden;
                        IsProjectedColumn.Visibility = Visibility.Hidden;
                        break;
                    }
                case PurposeTypeEnum.LineLoad:
                    {    // /!\ carico lineare
                        checkBoxSelfWeight.Visibility = Visibility.Hidden;
                        IsProjectedColumn.Visibility = Visibility.Hidden;
                        TypeLoadColumn.Visibility = Visibility.Hidden;
                        break;
                    }
                default:
                    {
                        checkBoxSelfWeight.Visibility = Visibility.Hidden;
                        IsProjectedColumn.Visibility = Visibility.Hidden;
                        TypeLoadColumn.Visibility = Visibility.Hidden;
                        break;
                    }
            }
        }

        /// <summary>
        /// Picks the unit dimension for an item's load value from the template purpose. The item
        /// itself is read only for point loads. Example: a point load with IdTypeLoad Moment gives
        /// Moment. A point load with any other type than Force or Moment keeps the starting value
        /// Force, because the inner switch matches nothing. Purposes not listed give Pure.
        /// </summary>
        private DimensionalFigureEnum GetDimension(LoadTemplateItem item)
        {
            DimensionalFigureEnum dim = DimensionalFigureEnum.Force;

            switch (_loadTemplate.PurposeType)
            {
                case PurposeTypeEnum.SpecificWeight:
                    {
                        dim = DimensionalFigureEnum.ForcePerSurface;
                        break;
                    }
                case PurposeTypeEnum.AreaLoad:
                case PurposeTypeEnum.LumpedloadOnSlab:
                    {
                        dim = DimensionalFigureEnum.ForcePerSurface;
                        break;
                    }
                case PurposeTypeEnum.PointLoad:
                    {
                        switch (item.IdTypeLoad)
                        {
                            case TypeLoadEnum.Force:
                                {
                                    dim = DimensionalFigureEnum.Force;
                                    break;
                                }
                            case TypeLoadEnum.Moment:
                                {
                                    dim = DimensionalFigureEnum.Moment;
                                    break;
                                }
                        }
                        break;
                    }
                case PurposeTypeEnum.LineLoad:
                    {
                        dim = DimensionalFigureEnum.ForcePerSurface;
                        break;
                    }
                default:
                    {
                        dim = DimensionalFigureEnum.Pure;
                        break;
                    }
            }
            return dim;
        }

        /// <summary>
        /// Builds one grid row from a template item and stores it under the item's Chiave. The
        /// load-condition lookup uses the indexer, so an item whose IdLoadCondition is not in the
        /// table throws KeyNotFoundException. The coefficient lookup is guarded, so an unknown
        /// destination only leaves cc null. A duplicate Chiave makes the final Add throw.
        /// </summary>
        private void Add_GridLoadTemplateItem_In_SortedElementSource(LoadTemplateItem it)
        {
            LoadCondition lc = _loadconditions[it.IdLoadCondition];
            CombinationCoefficient cc = null;
            if (_CombinationCoefficients.ContainsKey(it.IdUseDestination))
            {
                cc = _CombinationCoefficients[it.IdUseDestination];
            }
            //
            GridLoadTemplateItem g = new GridLoadTemplateItem
            {
                Id = it.Key,
                Chiave = it.Chiave,
                Name = it.Name,
                IsLoadValueEditable = !_model.IsLocked,
                ArePsiEditable = false,
                IsComboDestinationEnable = (it.IdLoadCondition == 5),
                LoadValue = it.LoadValue,
                LoadAbscissa = it.LoadAbscissa,
                IsLoadAbscissaNormalized = it.IsLoadAbscissaNormalized,
                IdLoadCondition = it.IdLoadCondition,
                LoadCond = lc.Name,                  
                IdLoadDirection = it.IdLoadDirection,
                LoadDirection = CustomConverter.ConvertLoadDirectionToString((ElementLoadDirectionEnum)it.IdLoadDirection),
                IdTypeLoad = (int)it.IdTypeLoad,
                TypeLoad = CustomConverter.ConvertTypeLoadToString(it.IdTypeLoad),
                currentUnitSet = UnitSetEnum.Default,
                Dimension = GetDimension(it),
                DirX = it.DirX,
                DirY = it.DirY,
                DirZ = it.DirZ,
                IsProjected = it.IsProjected,
                IsProjectedEditable = (!(it.IdTypeLoad == TypeLoadEnum.Fill))
            };
            // Only items whose load-condition id equals 5 keep their stored destination, and only
            // they get the destination combo enabled (set above). Every other item is shown with
            // the User destination and the label "None", and its psi cells are editable unless the
            // model is locked.
            if (it.IdLoadCondition == 5)
            {
                g.IdUseDestination = it.IdUseDestination;
                if (cc != null)
                {
                    // The destination label is the coefficient's short name and description joined
                    // by ": ". An id with no coefficient falls back to "None".
                    g.UseDestination = cc.ShortName + ": " + cc.Description;
                }
                else
                {
                    g.UseDestination = "None";
                }
            }
            else
            {
                g.IdUseDestination = (int)DestinazioneUsoEnum.User;
                g.UseDestination = "None";
                g.ArePsiEditable = !_model.IsLocked;
            }

            // A negative psi in the template means no value and is shown as a blank cell. Example:
            // Psi0 = -1 gives "", while Psi0 = 0.7 gives "0.7". This is the same -1 that the last
            // branch of the load-condition handler writes.
            if (it.Psi0 < 0)
            {
                g.Psi0 = "";
            }
            else
            {
                g.Psi0 = it.Psi0.ToString();
            }
            if (it.Psi1 < 0)
            {
                g.Psi1 = "";
            }
            else
            {
                g.Psi1 = it.Psi1.ToString();
            }
            if (it.Psi2 < 0)
            {
                g.Psi2 = "";
            }
            else
            {
                g.Psi2 = it.Psi2.ToString();
            }

            // The key is Chiave, not Id, so grid rows line up with the keys of
            // LoadtemplateItemList.
            _sortedElementSource.Add(g.Chiave, g);
        }

        /// <summary>
        /// Copies the rows in ascending Chiave order into a new list and rebinds the grid.
        /// GridLoadTemplateItem raises no change notifications, so a handler's property edits reach
        /// the screen only through this rebind. Reading _model.IsLocked means this throws if called
        /// before Init has set the model.
        /// </summary>
        public void RefreshBinding()
        {
            _gridElementSource = null;
            _gridElementSource = new List<GridLoadTemplateItem>();
            foreach (KeyValuePair<int, GridLoadTemplateItem> entry in _sortedElementSource)
            {
                _gridElementSource.Add(entry.Value);
            }

            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource  = _gridElementSource;
            dataGrid.AutoGenerateColumns = false;
            dataGrid.CanUserDeleteRows = true;
            // Column reordering stays off because dataGrid_BeginningEdit identifies the
            // destination and load-type columns by DisplayIndex 2 and 3.
            dataGrid.CanUserReorderColumns = false;
            dataGrid.CanUserSortColumns = false;
            dataGrid.IsManipulationEnabled = false;
            dataGrid.CanUserAddRows = false;
            dataGrid.HorizontalContentAlignment = HorizontalAlignment.Center;
            dataGrid.ColumnWidth = 120;
            dataGrid.IsReadOnly = _model.IsLocked;
            dataGrid.IsEnabled = !_model.IsLocked;
        }

        /// <summary>
        /// Row shown in the grid. It has plain auto-properties without change notification, so the
        /// grid must be rebound after code changes them. Psi values are strings so that an absent
        /// (negative) psi can be shown as an empty cell.
        /// </summary>
        public class GridLoadTemplateItem
        {
            // Properties ///////////////////////
            public int Id { get; set; }

            /// <summary>
            /// Key shared with LoadtemplateItemList; every handler uses it to reach both the row
            /// and its template item.
            /// </summary>
            public int Chiave { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// Text of psi 0: blank when the template holds a negative value, otherwise the number
            /// as typed or formatted.
            /// </summary>
            public string Psi0 { get; set; }

            public string Psi1 { get; set; }

            public string Psi2 { get; set; }

            /// <summary>
            /// Set for rows without a fixed destination (User) while the model is unlocked; false
            /// whenever psi comes from a destination's coefficients.
            /// </summary>
            public bool ArePsiEditable { get; set; }

            public float LoadValue { get; set; }

            public float LoadAbscissa { get; set; }

            public bool IsLoadAbscissaNormalized { get; set; }

            public bool IsLoadValueEditable { get; set; }

            /// <summary>
            /// Set to Default when the row is built and changed by
            /// UnitsControlLoadValue_UnitSetChanged; it is never written into the template item.
            /// </summary>
            public UnitSetEnum currentUnitSet { get; set; }

            /// <summary>
            /// Recomputed with GetDimension whenever the load type or load condition changes.
            /// </summary>
            public DimensionalFigureEnum Dimension { get; set; }

            /// <summary>
            /// -1 after switching to a load condition whose Action is below UseDestination; the
            /// User id when the row has no fixed destination.
            /// </summary>
            public int IdUseDestination { get; set; }

            public string UseDestination { get; set; }

            /// <summary>
            /// True only when the row's condition allows picking a use destination; set by the row
            /// builder and by the load-condition handler.
            /// </summary>
            public bool IsComboDestinationEnable { get; set; }

            public int IdLoadCondition { get; set; }

            public string LoadCond { get; set; }

            public int IdLoadDirection { get; set; }

            public string LoadDirection { get; set; }

            public float DirX { get; set; }

            public float DirY { get; set; }

            public float DirZ { get; set; }

            public int IdTypeLoad { get; set; }

            public string TypeLoad { get; set; }

            public bool IsProjected { get; set; }

            /// <summary>
            /// False for Fill items, whose projection cannot be edited.
            /// </summary>
            public bool IsProjectedEditable { get; set; }
        }

        #endregion Methods

        /// <summary>
        /// Updates both the template name and the read-only name box, since the box cannot be
        /// edited by the user.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _loadTemplate.Name = name;
            tBox01.Text = name;
        }

        public bool IsValidated()
        {
            return true;
        }

        /// <summary>
        /// Writes the description straight into the template on every change, except while Init is
        /// still loading.
        /// </summary>
        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _loadTemplate.Description = tBox02.Text;
        }

        /// <summary>
        /// Copies the dynamic coefficient straight into the template whenever the units control
        /// reports a change.
        /// </summary>
        private void UnitsControlDynamicCoefficient_ValueChanged(object sender, EventArgs e)
        {
            _loadTemplate.DynamicCoefficient = UnitsControlDynamicCoefficient.Value;
        }

        /// <summary>
        /// Ends the pending edit on the tracked row whenever the current cell moves.
        /// </summary>
        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (rowBeingEdited != null) { rowBeingEdited.EndEdit(); }
        }

        /// <summary>
        /// Records the row being edited and vetoes two kinds of edit. The destination column is
        /// refused unless the row's load condition has the UseDestination action. The load-type
        /// column is refused unless the template is a point load. Any exception, such as a
        /// condition id missing from the table, clears the tracked state and cancels the edit.
        /// </summary>
        private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                int i = e.Column.DisplayIndex;
                //i = 2 -> combobox destinazione
                //i = 3 -> combobox carico
                _currentGridItemEditing = (GridLoadTemplateItem)e.Row.Item;
                if (i == 2)
                {
                    if (_loadconditions[_currentGridItemEditing.IdLoadCondition].Action != (int)ActionLoadEnum.UseDestination)
                    {
                        MessageBoxWindow.Show("Unable to modify use destination because load condition is not variable. Check load condition definition.",
                            Software.NameHiStrA,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation,
                            MessageBoxResult.OK);
                        e.Cancel = true;
                    }
                }
                else if (i == 3)
                {
                    if (_loadTemplate.PurposeType != PurposeTypeEnum.PointLoad)
                    {
                        MessageBoxWindow.Show("Unable to modify the type load because this is not a point load.",
                            Software.NameHiStrA,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation,
                            MessageBoxResult.OK);
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception)
            {
                _currentGridItemEditing = null;
                rowBeingEdited = null;
                e.Cancel = true;
            }
        }

        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Records the current row for deletion and raises both combo events, so the in-grid combos
        /// get the current condition id and the condition and coefficient tables before they open.
        /// The stored row comes from CurrentItem, not SelectedItem. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (dataGrid.CurrentItem == null) return;
                _gridloadItemSelected = null;
                _gridloadItemSelected = new GridLoadTemplateItem();
                _gridloadItemSelected = (GridLoadTemplateItem)dataGrid.CurrentItem;

                // passo il valore corrente e la lista di loadconditions per inizializzare la combo del pannello
                // all'occorrenza
                NotifyUpdateComboLoadConditionEventArgs argLC = new NotifyUpdateComboLoadConditionEventArgs();
                argLC.KeyLoadConditionSelected = _gridloadItemSelected.IdLoadCondition;
                argLC.LoadConditions = _loadconditions;
                NotifyUpdateComboLoadConditionEventHandler(this, argLC);

                // passo la lista di courant index per inizializzare la combo del pannello
                // all'occorrenza
                NotifyUpdateComboUseDestinationEventArgs argCC = new NotifyUpdateComboUseDestinationEventArgs();
                argCC.CombinationCoefficients = _CombinationCoefficients;
                NotifyUpdateComboUseDestinationEventHandler(this, argCC);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Applies a destination picked in the grid. The row and template item take the new id. Psi
        /// values come from that destination's coefficients: blank when negative in the grid, the
        /// raw value in the template. The flags are set on _currentGridItemEditing, which is the
        /// same object stored in _sortedElementSource because the grid list holds those references.
        /// A destination id missing from the coefficient table throws, and the exception is logged.
        /// </summary>
        private void comboBoxUseDestinationInsideGrid_SelectionChange(object sender, ComboUseDestination.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _currentGridItemEditing.Chiave >= 0)
                {
                    dataGrid.ItemsSource = null; // provo a togliere il problema della riapertura della griglia in seguito

                    _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = e.NuovoValore.IdUseDestination;
                    _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = e.NuovoValore.UseD;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = e.NuovoValore.IdUseDestination;

                    float psi0 = _CombinationCoefficients[e.NuovoValore.IdUseDestination].Psi0;
                    float psi1 = _CombinationCoefficients[e.NuovoValore.IdUseDestination].Psi1;
                    float psi2 = _CombinationCoefficients[e.NuovoValore.IdUseDestination].Psi2;
                    if (psi0 < 0)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = "";
                    }
                    else
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = psi0.ToString();
                    }
                    if (psi1 < 0)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = "";
                    }
                    else
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = psi1.ToString();
                    }
                    if (psi2 < 0)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = "";
                    }
                    else
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = psi2.ToString();
                    }

                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = psi0;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = psi1;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = psi2;

                    // Picking User unlocks psi and load value (unless the model is locked); any
                    // other destination locks both, since they then come from its coefficients.
                    if (e.NuovoValore.IdUseDestination == (int)DestinazioneUsoEnum.User)
                    {
                        _currentGridItemEditing.ArePsiEditable = !_model.IsLocked;
                        // IsLoadValueEditable takes the negation of _model.IsLocked, matching
                        // what Add_GridLoadTemplateItem_In_SortedElementSource sets.
                        _currentGridItemEditing.IsLoadValueEditable = !_model.IsLocked; ;
                    }
                    else
                    {
                        _currentGridItemEditing.ArePsiEditable = false;
                        _currentGridItemEditing.IsLoadValueEditable = false;
                    }
                    // For a fixed destination the load value is replaced by the table default.
                    // Example: an area-load template picking destination d stores the
                    // LoadAreaValue of coefficient d in both the row and the item.
                    if (e.NuovoValore.IdUseDestination != (int)DestinazioneUsoEnum.User)
                    {
                        float v = GetLoadValue(_loadTemplate.PurposeType, e.NuovoValore.IdUseDestination);
                        _sortedElementSource[_currentGridItemEditing.Chiave].LoadValue = v;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].LoadValue = v;
                    }

                    RefreshBinding();
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>comboBoxUseDestinationInsideGrid_SelectionChange: " + ex.Message;
                Logger.Log(ex, st);
            }
        }

        /// <summary>
        /// Returns the default load value stored in the coefficient row for the destination,
        /// matching the template purpose. Only area, line and point loads have such a value; every
        /// other purpose, including SpecificWeight and LumpedloadOnSlab, returns 0. For the three
        /// handled purposes a missing destination id throws.
        /// </summary>
        private float GetLoadValue(PurposeTypeEnum PurposeType, int IdUseDestination)
        {
            float d = 0;
            switch (PurposeType)
            {
                case PurposeTypeEnum.AreaLoad:
                    {
                        d = _CombinationCoefficients[IdUseDestination].LoadAreaValue;
                        break;
                    }
                case PurposeTypeEnum.LineLoad:
                    {
                        d = _CombinationCoefficients[IdUseDestination].LoadLineValue;
                        break;
                    }
                case PurposeTypeEnum.PointLoad:
                    {
                        d = _CombinationCoefficients[IdUseDestination].LoadPointValue;
                        break;
                    }
            }
            return d;
        }

        /// <summary>
        /// Copies a picked direction into the row (id and text) and the template item (id only). A
        /// row whose Chiave is negative is ignored.
        /// </summary>
        private void comboBoxLoadDirectionInsideGrid_SelectionChange(object sender, ComboLoadDirection.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _currentGridItemEditing.Chiave >= 0)
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].IdLoadDirection = e.NuovoValore.IdLoadDirection;
                    _sortedElementSource[_currentGridItemEditing.Chiave].LoadDirection = e.NuovoValore.LoadDirectionText;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdLoadDirection = e.NuovoValore.IdLoadDirection;
                    RefreshBinding();
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>comboBoxLoadDirectionInsideGrid_SelectionChange: ";
                Logger.Log(ex, st);
            }
        }   

        /// <summary>
        /// The template item is updated before GetDimension runs, because GetDimension reads the
        /// load type from the template item and not from the grid row.
        /// </summary>
        private void comboBoxTypeLoadInsideGrid_SelectionChange(object sender, ComboTypeLoad.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _currentGridItemEditing.Chiave >= 0)
                {
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = (TypeLoadEnum)e.NuovoValore.IdTypeLoad;

                    _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = e.NuovoValore.IdTypeLoad;
                    _sortedElementSource[_currentGridItemEditing.Chiave].TypeLoad = e.NuovoValore.TypeLoadText;

                    _sortedElementSource[_currentGridItemEditing.Chiave].Dimension = GetDimension(_loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave]);
                    
                    RefreshBinding();
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>comboBoxLoadDirectionInsideGrid_SelectionChange: ";
                Logger.Log(ex, st);
            }
        }

        /// <summary>
        /// Applies a picked load condition and resets dependent fields according to the condition's
        /// Action compared with UseDestination. When equal, the row gets the default destination
        /// with its psi and load value, all locked. When greater, it gets the User destination, and
        /// only blank psi cells are filled from the User coefficients. When smaller, the
        /// destination and psi are cleared and the abscissa is reset. Load type and dimension are
        /// then derived from the updated template item.
        /// </summary>
        private void ComboBoxLoadConditionInsideGrid_SelectionChange(object sender, ComboLoadConditions.LoadComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].IdLoadCondition = e.NuovoValore.IdLoadCond;
                    _sortedElementSource[_currentGridItemEditing.Chiave].LoadCond = e.NuovoValore.LoadStringa;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdLoadCondition = e.NuovoValore.IdLoadCond;

                    LoadCondition loadcond = _loadconditions[e.NuovoValore.IdLoadCond];
                    // Moving to a destination-driven condition always starts from the
                    // AmbientiSuscettibiliDiAffollamento destination; the user can change it
                    // afterwards through the now-enabled destination combo.
                    if (loadcond.Action == (int)ActionLoadEnum.UseDestination)
                    {
                        // from CONSTANT CONDITION TO UTILIZATION DESTINATION
                        DestinazioneUsoEnum di = DestinazioneUsoEnum.AmbientiSuscettibiliDiAffollamento;
                        CombinationCoefficient C = _CombinationCoefficients[(int)di];

                        _sortedElementSource[_currentGridItemEditing.Chiave].IsComboDestinationEnable = true;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = (int)di;
                        _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = C.ShortName + ": " + C.Description;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadValueEditable = false;

                        int d = (int)di;
                        float psi0 = _CombinationCoefficients[d].Psi0;
                        float psi1 = _CombinationCoefficients[d].Psi1;
                        float psi2 = _CombinationCoefficients[d].Psi2;
                        float v = GetLoadValue(_loadTemplate.PurposeType, d);
                        if (psi0 < 0)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = "";
                        }
                        else
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = psi0.ToString();
                        }
                        if (psi1 < 0)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = "";
                        }
                        else
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = psi1.ToString();
                        }
                        if (psi2 < 0)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = "";
                        }
                        else
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = psi2.ToString();
                        }
                        _sortedElementSource[_currentGridItemEditing.Chiave].ArePsiEditable = false;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = (int)di;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = psi0;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = psi1;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = psi2;
                        _sortedElementSource[_currentGridItemEditing.Chiave].LoadValue = v;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].LoadValue = v;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = 0;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Force;
                    }
                    else if (loadcond.Action > (int)ActionLoadEnum.UseDestination)
                    {
                        // from VARIABLE CONDITION TO UTILIZATION DESTINATION WITH PSI
                        DestinazioneUsoEnum di = DestinazioneUsoEnum.User;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = (int)di;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsComboDestinationEnable = false;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = (int)di;
                        _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadValueEditable = false;

                        int d = (int)di;
                        float psi0 = _CombinationCoefficients[d].Psi0;
                        float psi1 = _CombinationCoefficients[d].Psi1;
                        float psi2 = _CombinationCoefficients[d].Psi2;

                        if (_sortedElementSource[_currentGridItemEditing.Chiave].Psi0 == "")
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = psi0.ToString();
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = psi0;
                        }
                        if (_sortedElementSource[_currentGridItemEditing.Chiave].Psi1 == "")
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = psi1.ToString();
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = psi1;
                        }
                        if (_sortedElementSource[_currentGridItemEditing.Chiave].Psi2 == "")
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = psi2.ToString();
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = psi2;
                        }
                        _sortedElementSource[_currentGridItemEditing.Chiave].ArePsiEditable = true;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = 0;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Force;
                    }
                    else
                    {
                        // FROM THE CURRENT CONDITION DO TO ANOTHER CONDITION; NO UTILIZATION DESTINATION
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsComboDestinationEnable = false;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = -1;
                        _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = "None";
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadValueEditable = !_model.IsLocked;
                        _sortedElementSource[_currentGridItemEditing.Chiave].LoadAbscissa = 1;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadAbscissaNormalized = true;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].LoadAbscissa = 1;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IsLoadAbscissaNormalized = true;
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].ArePsiEditable = false;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = -1;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = -1;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = -1;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = -1;
                        // Specific-weight templates get Fill as their load type; every other
                        // purpose goes back to Force.
                        if (_loadTemplate.PurposeType == PurposeTypeEnum.SpecificWeight)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = (int)TypeLoadEnum.Fill;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Fill;
                        }
                        else
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = 0;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Force;
                        }
                    }
                    // Runs after the branches because the text and dimension depend on the
                    // IdTypeLoad that the branches have just written.
                    _sortedElementSource[_currentGridItemEditing.Chiave].TypeLoad = CustomConverter.ConvertTypeLoadToString(_loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad);
                    _sortedElementSource[_currentGridItemEditing.Chiave].Dimension = GetDimension(_loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave]);
                    RefreshBinding();
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>ComboBoxLoadConditionInsideGrid_SelectionChange: " + ex.Message;
                Logger.Log(ex, st);
            }
        }

        /// <summary>
        /// Writes the item name into the row and the template on every keystroke in the in-grid
        /// name editor.
        /// </summary>
        private void TextBoxEditingNameTemplate_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].Name = ((TextBox)sender).Text;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Name = ((TextBox)sender).Text;
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>TextBoxEditingNameTemplate_TextChanged: " + ex.Message;
                Logger.Log(ex, st);
            }
        }

        /// <summary>
        /// Takes the row from the grid's CurrentItem rather than relying on an earlier
        /// BeginningEdit, then writes the new load value into the row and the template item.
        /// </summary>
        private void UnitsControlLoadValue_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].LoadValue = e.NewValue;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].LoadValue = e.NewValue;
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>UnitsControlLoadValue_ValueChanged: " + ex.Message;
                Logger.Log(ex, st);
            }
        }

        /// <summary>
        /// Changes only the grid row's unit set; the template item has no field for it.
        /// </summary>
        private void UnitsControlLoadValue_UnitSetChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.UnitSetChangedEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].currentUnitSet = e.newUnitSetEnum; 
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>UnitsControlLoadValue_ValueChanged: " + ex.Message;
                Logger.Log(ex, st);
            }
        }
        #region Check box
        /// <summary>
        /// Checked and Unchecked both route to one handler that reads the new state from the
        /// checkbox.
        /// </summary>
        private void CheckBoxIsProjected_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxIsProjected_checkedChanged(sender);
        }

        private void CheckBoxIsProjected_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxIsProjected_checkedChanged(sender);
        }

        /// <summary>
        /// Writes the projection flag into the row and the template item. IsChecked.Value throws if
        /// the checkbox reports null (indeterminate); that exception is caught and logged.
        /// </summary>
        private void CheckBoxIsProjected_checkedChanged(object sender)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    bool isProjected = ((CheckBox)sender).IsChecked.Value;
                    _sortedElementSource[_currentGridItemEditing.Chiave].IsProjected = isProjected;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IsProjected = isProjected;
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>CheckBoxIsProjected_Checked: " + ex.Message;
                Logger.Log(ex, st);
            }
        }
        #endregion
        #region textbox
        /// <summary>
        /// Parses the typed psi with float.TryParse under the current culture. On success the grid
        /// keeps the typed text and the template gets the parsed number. On failure an error
        /// message is shown and the template is untouched. Example: clearing the box before typing
        /// a new value fails to parse and shows the message.
        /// </summary>
        private void TextBoxPsi0_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float v = 0;
                    if (float.TryParse(((TextBox)sender).Text, out v))
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = ((TextBox)sender).Text;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = v;
                    }
                    else
                    {
                        CustomConverter.MessageErrorInsertValueNumber();
                    }
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>TextBoxPsi0_TextChanged: " + ex.Message;
                Logger.Log(ex, st);
            }

        }

        /// <summary>
        /// Same rule as the psi 0 box, applied to psi 1.
        /// </summary>
        private void TextBoxPsi1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float v = 0;
                    if (float.TryParse(((TextBox)sender).Text, out v))
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = ((TextBox)sender).Text;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = v;
                    }
                    else
                    {
                        CustomConverter.MessageErrorInsertValueNumber();
                    }
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>TextBoxPsi1_TextChanged: " + ex.Message;
                Logger.Log(ex, st);
            }
        }

        /// <summary>
        /// Same rule as the psi 0 box, applied to psi 2.
        /// </summary>
        private void TextBoxPsi2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float v = 0;
                    if (float.TryParse(((TextBox)sender).Text, out v))
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = ((TextBox)sender).Text;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = v;
                    }
                    else
                    {
                        CustomConverter.MessageErrorInsertValueNumber();
                    }
                }
            }
            catch (Exception ex)
            {
                string st = "Error in LoadTemplateUserControl>TextBoxPsi2_TextChanged: " + ex.Message;
                Logger.Log(ex, st);
            }
        }
        #endregion
        /// <summary>
        /// Adds a new live-load item. Its Key is one more than the last key found in the database
        /// across the template list. Its Chiave is one more than the largest Chiave in this
        /// template, or 1 when the template is empty. The name counts items instead. Example:
        /// existing Chiave keys 1, 2 and 5 give Chiave 6 and the name "Live4".
        /// </summary>
        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            DBModelManager.dbModelManager db = new DBModelManager.dbModelManager();
            int intnewLrowkey = db.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;
            db = null;
            int intnewLrowIndex = 1;

            if (_loadTemplate.LoadtemplateItemList.Count > 0)
            {
                intnewLrowIndex = intnewLrowIndex + _loadTemplate.LoadtemplateItemList.Keys.Max();
            }
            int count = _loadTemplate.LoadtemplateItemList.Count + 1;

            LoadTemplateItem li;
            // The starting condition comes from GetLoadConditionVariable. If its Action is
            // UseDestination, the item starts with the default destination; otherwise it starts
            // with User. Either way psi and load value are read from that destination's
            // coefficients.
            LoadCondition loadcond = _model.Collections.GetLoadConditionVariable();
            int initialIdUseDest;
            float Psi0, Psi1, Psi2, loadValue;
            if (loadcond.Action == (int)ActionLoadEnum.UseDestination)
            {
                // from CONSTANT (variable) CONDITION TO UTILIZATION DESTINATION
                initialIdUseDest = (int)DestinazioneUsoEnum.AmbientiSuscettibiliDiAffollamento;
                Psi0 = _CombinationCoefficients[initialIdUseDest].Psi0;
                Psi1 = _CombinationCoefficients[initialIdUseDest].Psi1;
                Psi2 = _CombinationCoefficients[initialIdUseDest].Psi2;
                loadValue = GetLoadValue(_loadTemplate.PurposeType, initialIdUseDest);
            }
            else
            {
                // FROM THE CURRENT CONDITION DO TO ANOTHER CONDITION; NO UTILIZATION DESTINATION
                initialIdUseDest = (int)DestinazioneUsoEnum.User;
                Psi0 = _CombinationCoefficients[initialIdUseDest].Psi0;
                Psi1 = _CombinationCoefficients[initialIdUseDest].Psi1;
                Psi2 = _CombinationCoefficients[initialIdUseDest].Psi2;
                loadValue = GetLoadValue(_loadTemplate.PurposeType, initialIdUseDest);
            }

            //
            // neo loadtemplate item
            //
            li = new LoadTemplateItem()
            {
                Key = intnewLrowkey,
                Chiave = intnewLrowIndex,
                Name = "Live" + count.ToString(),
                Description = "Live Load N." + count.ToString(),
                IdLoadTemplate = _loadTemplate.Key,
                IdLoadCondition = loadcond.Id,
                IdTypeLoad = TypeLoadEnum.Force,
                IdUseDestination = initialIdUseDest,
                IdLoadDirection = 0,
                DirX = 0,
                DirY = 0,
                DirZ = -1,
                IsLoadAbscissaNormalized = false,
                LoadAbscissa = 0,
                LoadValue = loadValue,
                Psi0 = Psi0,
                Psi1 = Psi1,
                Psi2 = Psi2,
                IsProjected = true,
            };
            // The template item is stored first, and the grid row is then built from it, so both
            // collections get the same Chiave.
            _loadTemplate.LoadtemplateItemList.Add(li.Chiave, li);

            // add also to the grid item list binding
            Add_GridLoadTemplateItem_In_SortedElementSource(li);
            // refresh binding
            RefreshBinding();
        }

        /// <summary>
        /// Deletes the row last recorded by dataGrid_SelectionChanged.
        /// </summary>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteElementFromGrid();
        }

        /// <summary>
        /// Removes the selected row from both collections and rebinds. A Chiave not found is
        /// logged. The selection is cleared in either case, so a second delete without a new
        /// selection shows the "select an item" message.
        /// </summary>
        public void DeleteElementFromGrid()
        {
            if (_gridloadItemSelected != null)
            {
                if (_sortedElementSource.ContainsKey(_gridloadItemSelected.Chiave))
                {
                    _sortedElementSource.Remove(_gridloadItemSelected.Chiave);
                    _loadTemplate.LoadtemplateItemList.Remove(_gridloadItemSelected.Chiave);
                    RefreshBinding();
                }
                else
                {
                    Logger.Log("Error in LoadTemplateUserControl>DeleteElementFromGrid: _gridloadItemSelected.Key = " +
                        _gridloadItemSelected.Chiave.ToString() + " not found");
                }
                _gridloadItemSelected = null;
            }
            else
            {
                MessageBoxWindow.Show("Unable to delete: select an item in order to delete it",
                        Software.NameHiStrA,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation,
                        MessageBoxResult.OK);
                return;
            }
        }

        /// <summary>
        /// Drops the template and empties the grid. Until Init is called again with a new template,
        /// handlers that read _loadTemplate throw, and the parameterless Init fails as well.
        /// </summary>
        public void NotifyResetDefineLoadWindow(object sender, EventArgs ee)
        {
            // resetto
            _loadTemplate = null;
            if (_sortedElementSource != null)
            {
                _sortedElementSource.Clear();
            }
            RefreshBinding();
        }

        /// <summary>
        /// Writes the checkbox state straight into the template. When Init sets IsChecked to a
        /// value that differs from the checkbox's current state, these handlers run and write back
        /// the value just read.
        /// </summary>
        private void checkBoxSelfWeight_Checked(object sender, RoutedEventArgs e)
        {
            _loadTemplate.SelfWeight = true;
        }

        private void checkBoxSelfWeight_Unchecked(object sender, RoutedEventArgs e)
        {
            _loadTemplate.SelfWeight = false;
        }

        /// <summary>
        /// Finds the cell at a row and column index. If the cell container has not been generated
        /// yet (virtualized), it scrolls the cell into view and asks again. It returns null when
        /// the row cannot be realized.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = GetRow(row);
            if (rowContainer != null)
            {
                System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);

                if (cell == null)
                {
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Returns the row container for an index. When none has been generated, it updates the
        /// layout, scrolls the item into view and retries. An index outside the items throws from
        /// the Items indexer.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T in
        /// child order, or null when there is none.
        /// </summary>
        public static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);
            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Re-runs InitializeComponent and a layout pass on the load-condition combo that was
        /// clicked; the sender must be a ComboLoadConditions, or the cast throws.
        /// </summary>
        private void Trigger_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((ComboLoadConditions)sender).InitializeComponent();
            ((ComboLoadConditions)sender).UpdateLayout();
        }

        /// <summary>
        /// Scrolling clears the selection and the tracked row. After that, handlers that check
        /// _currentGridItemEditing do nothing until a new edit begins, while handlers that read
        /// CurrentItem still find a row.
        /// </summary>
        private void dataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            dataGrid.SelectedIndex = -1;
            _currentGridItemEditing = null;
        }

        #region Button copy
        /// <summary>
        /// Duplicates the selected row through Clone. The copy gets a new database Key and Chiave
        /// computed as in addButton_Click, and "_copy" is added to its name; for example "Live2"
        /// becomes "Live2_copy". It is then added to the template and the grid, and the grid is
        /// rebound.
        /// </summary>
        private void ButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _currentGridItemEditing = dataGrid.SelectedItem as GridLoadTemplateItem;
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    LoadTemplateItem clonedLoadItem = _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Clone() as LoadTemplateItem;

                    DBModelManager.dbModelManager db = new DBModelManager.dbModelManager();
                    int intnewLrowkey = db.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;
                    db = null;
                    int intnewLrowIndex = 1;

                    if (_loadTemplate.LoadtemplateItemList.Count > 0)
                    {
                        intnewLrowIndex = intnewLrowIndex + _loadTemplate.LoadtemplateItemList.Keys.Max();
                    }

                    clonedLoadItem.Key = intnewLrowkey;
                    clonedLoadItem.Chiave = intnewLrowIndex;
                    clonedLoadItem.Name = clonedLoadItem.Name + "_copy";

                    _loadTemplate.LoadtemplateItemList.Add(clonedLoadItem.Chiave, clonedLoadItem);
                    Add_GridLoadTemplateItem_In_SortedElementSource(clonedLoadItem);

                    RefreshBinding();
                }
            }
            catch { }

        }
        #endregion
    }
}
