/*
 * A WPF user control that edits the items of one load template in a data grid and keeps two views
 * of each item in step: the model's LoadTemplateItem in the template's LoadtemplateItemList, and a
 * GridLoadTemplateItem row in _sortedElementSource, both keyed by the item's Chiave. Init must run
 * first: it captures the model collections, builds one row per item and binds them through
 * RefreshBinding. Grid handlers find the target row from the grid's current item or from
 * _currentGridItemEditing, write the new value to both the row and the model item, and rebind when
 * needed. Psi, load value and dimension are derived from the combination coefficient table and the
 * template's purpose. Add, copy, delete, Excel export and Excel import work on the item list as a
 * whole, and import restores the earlier items if it throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ModelLibrary;
using UtilityLibrary;
using Objects.Loads;
using Objects.Template;
using CommonIDEControls.CustomStandard;
using UtilityLibrary.Tipi;
using System.IO;
using EventLoggerAndDebug;

namespace IDEcontrols.Load
{
    public partial class LoadTemplateUserControl : UserControl
    {
        /// <summary>
        /// Model whose collections and lock flag drive the control. Init sets it and copies its
        /// LoadConditions and CombinationCoefficients into the two fields below. RefreshBinding
        /// reads IsLocked on every refresh to make the grid read-only.
        /// </summary>
        private Model _model;

        /// <summary>
        /// Template being edited. Every grid change is written straight into its
        /// LoadtemplateItemList, so this control has no separate save step.
        /// NotifyResetDefineLoadWindow sets it to null.
        /// </summary>
        private Objects.Loads.LoadTemplate _loadTemplate;

        /// <summary>
        /// All templates of the model. It is passed by ref to the DB manager whenever an added,
        /// copied or imported item needs a new database key.
        /// </summary>
        private SortedList<int, Objects.Template.TemplateBase> _listOfLoadTemplates;
        /// <summary>
        /// Coefficient table keyed by use-destination id. When a destination is chosen it supplies
        /// Psi0 to Psi2 and the area, line and point load values.
        /// </summary>
        private SortedList<int, Objects.Loads.CombinationCoefficient> _CombinationCoefficients;
        /// <summary>
        /// Load conditions keyed by id. Rows look up their condition name here, and the condition's
        /// Action value decides how use destination and psi are handled.
        /// </summary>
        private SortedList<int, Objects.Loads.LoadCondition> _loadconditions;

        /// <summary>
        /// List given to the grid as ItemsSource. RefreshBinding rebuilds it from
        /// _sortedElementSource on every refresh.
        /// </summary>
        private List<GridLoadTemplateItem> _gridElementSource = null;
        /// <summary>
        /// Row shown in the grid for one LoadTemplateItem. RefreshBinding puts the same instance in
        /// the bound list and in _sortedElementSource, so changing a row reached through the grid's
        /// current item also changes the stored row. Psi values are kept as text so that a negative
        /// psi in the model can show as a blank cell.
        /// </summary>
        public class GridLoadTemplateItem
        {
            /// <summary>
            /// Copied from LoadTemplateItem.Key. No handler here uses it to find rows; they all use
            /// Chiave.
            /// </summary>
            public int Id { get; set; }     // Id in the DB
            /// <summary>
            /// Same key as in LoadtemplateItemList. Every handler uses it to reach both the row and
            /// the matching model item.
            /// </summary>
            public int Chiave { get; set; } // Chiave in the program
            public string Name { get; set; }
            public string Psi0 { get; set; }
            public string Psi1 { get; set; }
            public string Psi2 { get; set; }
            /// <summary>
            /// True only when psi may be typed. It is cleared whenever a coefficient table entry
            /// supplies the psi values.
            /// </summary>
            public bool ArePsiEditable { get; set; }
            public float LoadValue { get; set; }
            public float LoadAbscissa { get; set; }
            public bool IsLoadAbscissaNormalized { get; set; }
            public bool IsLoadValueEditable { get; set; }

            /// <summary>
            /// Set only by UnitsControlLoadValue_UnitSetChanged and never copied to the model item.
            /// </summary>
            public UnitSetEnum currentUnitSet { get; set; }
            /// <summary>
            /// Result of GetDimension for the item. It is recomputed when the type load or the load
            /// condition changes.
            /// </summary>
            public DimensionalFigureEnum Dimension { get; set; }

            public int IdUseDestination { get; set; }
            public string UseDestination { get; set; }
            /// <summary>
            /// At build time this is true only for condition id 5. Later the load-condition combo
            /// sets it true when the new condition's Action is 3.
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
            public bool IsProjectedEditable { get; set; }

            public GridLoadTemplateItem()
            {
            }
        }

        private SortedList<int, GridLoadTemplateItem> _sortedElementSource;
        private GridLoadTemplateItem _gridloadItemSelected;
        private GridLoadTemplateItem _currentGridItemEditing;
        private DataRowView rowBeingEdited;

        private bool _advancedMode;

        /// <summary>
        /// Raised from dataGrid_SelectionChanged with the selected row's condition id and the
        /// condition table, so the shared load-condition combo can refresh. The constructor
        /// subscribes the combo's static handler.
        /// </summary>
        public delegate void NotifyUpdateComboLoadCondition(object sender, CommonIDEControls.Load.NotifyUpdateComboLoadConditionEventArgs e);
        public event NotifyUpdateComboLoadCondition NotifyUpdateComboLoadConditionEventHandler;
        /// <summary>
        /// Raised right after the load-condition notification, carrying the coefficient table for
        /// the shared use-destination combo.
        /// </summary>
        public delegate void NotifyUpdateComboUseDestination(object sender, CommonIDEControls.Load.NotifyUpdateComboUseDestinationEventArgs e);
        public event NotifyUpdateComboUseDestination NotifyUpdateComboUseDestinationEventHandler;

        private UtilityLibrary.Tipi.DimensionalFigureEnum _dimension;
        /// <summary>
        /// True from construction until the end of Init, so filling the description box there does
        /// not write back through tBox02_TextChanged. Only that handler checks this flag.
        /// </summary>
        private bool _suspendEvents;

        /// <summary>
        /// Subscribes both notification events before any selection can happen, so
        /// dataGrid_SelectionChanged can raise them without a null check. The row list starts
        /// empty, and Init must still run before any editing.
        /// </summary>
        public LoadTemplateUserControl()
        {
            _suspendEvents = true;
            
            InitializeComponent();
            _sortedElementSource = null;
            _sortedElementSource = new SortedList<int, GridLoadTemplateItem>();
            this.NotifyUpdateComboLoadConditionEventHandler += CommonIDEControls.ComboLoadConditions.NotifyUpdateComboEventHandler;
            this.NotifyUpdateComboUseDestinationEventHandler += CommonIDEControls.ComboUseDestination.NotifyUpdateComboEventHandler;
        }

        /// <summary>
        /// Rebuilds the control from the template, list and model stored by an earlier call of the
        /// three-argument Init. Before such a call these fields are null, and reading the model's
        /// collections throws.
        /// </summary>
        public void Init()
        {
            Init(ref _loadTemplate, ref _listOfLoadTemplates, ref _model);
        }

        /// <summary>
        /// Stores the model, template and template list, sets the header boxes and buttons from the
        /// lock state, then rebuilds every grid row. The collections are captured before the rows
        /// are built because Add_GridLoadTemplateItem_In_SortedElementSource reads them. The ref
        /// parameters are only read, never reassigned.
        /// </summary>
        public void Init(ref LoadTemplate LoadTemplate, ref SortedList<int, Objects.Template.TemplateBase> ListOfLoadTemplates, ref Model model)
        {
            _model = model;

            _CombinationCoefficients = _model.Collections.CombinationCoefficients;
            _loadconditions = _model.Collections.LoadConditions;

            _loadTemplate = LoadTemplate;
            _listOfLoadTemplates = ListOfLoadTemplates;
            _model = model;

            //init
            tBox01.Text = _loadTemplate.Name;
            // The name box is read-only here. ChangeNameTemplate is the way to update the name
            // shown.
            tBox01.IsReadOnly = true;
            tBox02.Text = _loadTemplate.Description;

            // A locked model disables every control that could change the template. RefreshBinding
            // applies the same flag to the grid itself.
            tBox02.IsReadOnly = _model.IsLocked;
            addButton.IsEnabled = !_model.IsLocked;
            deleteButton.IsEnabled = !_model.IsLocked;
            ButtonCopy.IsEnabled = !_model.IsLocked;
            importButton.IsEnabled = !_model.IsLocked;
            exportButton.IsEnabled = !_model.IsLocked;

            checkBoxSelfWeight.IsChecked = _loadTemplate.SelfWeight;
            checkBoxSelfWeight.IsEnabled = !_model.IsLocked;

            // Only bridge models show and fill the dynamic coefficient. For other models its label
            // and control are collapsed.
            if (!model.IsBridge)
            {
                this.LabelDynamicCoefficient.Visibility = System.Windows.Visibility.Collapsed;
                this.UnitsControlDynamicCoefficient.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                UnitsControlDynamicCoefficient.Value = LoadTemplate.DynamicCoefficient;
            }

            ShowColumn();
            // Rows are rebuilt from scratch, so calling Init again drops the rows of an earlier
            // template. The SortedList keeps the new rows ordered by Chiave whatever order the
            // item values arrive in.
            _sortedElementSource = null;
            _sortedElementSource = new SortedList<int, GridLoadTemplateItem>();
            foreach (var item in _loadTemplate.LoadtemplateItemList.Values)
            {
                Add_GridLoadTemplateItem_In_SortedElementSource(item);
            }
            RefreshBinding();
             // Events are let through only after the boxes and the grid hold the template's
             // values.
             _suspendEvents = false;
        }

        // Visibility columns
        private void ShowColumn()
        {
            checkBoxSelfWeight.Visibility = Visibility.Collapsed;
            // Gamma templates hide add, delete and copy, so their item list can change only
            // through import. PointLoad is the only purpose that keeps the type load column,
            // matching dataGrid_BeginningEdit, which refuses type edits on other templates. Only
            // AreaLoad keeps the IsProjected column.
            switch (_loadTemplate.PurposeType)
            {
                case PurposeTypeEnum.Gamma:
                    LoadValueColumn.Header = "Specific weight";
                    addButton.Visibility = Visibility.Collapsed;
                    deleteButton.Visibility = Visibility.Collapsed; ;
                    ButtonCopy.Visibility = Visibility.Collapsed; ;
                    IsProjectedColumn.Visibility = Visibility.Collapsed;
                    TypeLoadColumn.Visibility = Visibility.Collapsed;
                    break;
                case PurposeTypeEnum.AreaLoad:
                    TypeLoadColumn.Visibility = Visibility.Collapsed;
                    break;
                case PurposeTypeEnum.PointLoad:
                    checkBoxSelfWeight.Visibility = Visibility.Collapsed;
                    IsProjectedColumn.Visibility = Visibility.Collapsed;
                    break;
                case PurposeTypeEnum.LineLoad:
                    checkBoxSelfWeight.Visibility = Visibility.Collapsed;
                    IsProjectedColumn.Visibility = Visibility.Collapsed;
                    TypeLoadColumn.Visibility = Visibility.Collapsed;
                    break;
                default:
                    checkBoxSelfWeight.Visibility = Visibility.Collapsed;
                    IsProjectedColumn.Visibility = Visibility.Collapsed;
                    TypeLoadColumn.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Maps the template purpose, and for point loads the item's type load, to the dimension of
        /// the load value. For example, a PointLoad item with IdTypeLoad Moment gives Moment, and a
        /// PointLoad type other than Force or Moment keeps the Force default. Callers must update
        /// the model item's IdTypeLoad before calling, because that is the value read.
        /// </summary>
        private DimensionalFigureEnum GetDimension(LoadTemplateItem item)
        {
            DimensionalFigureEnum _dimension = DimensionalFigureEnum.Force;

            switch (_loadTemplate.PurposeType)
            {
                case PurposeTypeEnum.Gamma:
                    _dimension = DimensionalFigureEnum.ForcePerVolume;
                    break;
                case PurposeTypeEnum.AreaLoad:
                    _dimension = DimensionalFigureEnum.ForcePerSurface;
                    break;
                case PurposeTypeEnum.PointLoad:

                    switch (item.IdTypeLoad)
                    {
                        case TypeLoadEnum.Force:
                            _dimension = DimensionalFigureEnum.Force;
                            break;
                        case TypeLoadEnum.Moment:
                            _dimension = DimensionalFigureEnum.Moment;
                            break;
                    }

                    break;
                case PurposeTypeEnum.LineLoad:
                    _dimension = DimensionalFigureEnum.ForcePerLen;
                    break;
                default:
                    _dimension = DimensionalFigureEnum.Pure;
                    break;
            }
            return _dimension;
        }

        /// <summary>
        /// Builds the grid row for one model item and stores it in _sortedElementSource under the
        /// item's Chiave. Adding a Chiave that is already present throws, so callers clear the list
        /// or choose a new key first. It reads _model, _loadconditions and
        /// _CombinationCoefficients, which Init must already have set.
        /// </summary>
        private void Add_GridLoadTemplateItem_In_SortedElementSource(LoadTemplateItem it)
        {
            //Recupero load condition
            if (!_loadconditions.ContainsKey(it.IdLoadCondition))
            {
                // An item whose condition id is missing from the table is moved to the first main
                // load condition, which changes the model item itself. At least one condition with
                // isMainLoad must then exist.
                it.IdLoadCondition = _loadconditions.Values.Where(o => o.isMainLoad == true).FirstOrDefault().Id;
            }

            // After the fallback above the id is present, so this lookup succeeds.
            Objects.Loads.LoadCondition _lc = _loadconditions[it.IdLoadCondition];

            Objects.Loads.CombinationCoefficient _combcoeff = null;

            // A destination id missing from the table leaves _combcoeff null, and the row then
            // shows None.
            if (_CombinationCoefficients.ContainsKey(it.IdUseDestination))
            {
                _combcoeff = _CombinationCoefficients[it.IdUseDestination];
            }

            // Copies the item's values into a new row. The psi texts, the use destination and psi
            // editability are filled in afterwards, depending on the condition id. Only condition
            // id 5 enables the destination combo, and Fill items get IsProjected locked. The
            // direction and type texts come from CustomConverter.
            GridLoadTemplateItem row = new GridLoadTemplateItem
            {
                Id = it.Key,
                Chiave = it.Chiave,
                Name = it.Name,

                IsLoadValueEditable = (!_model.IsLocked),
                ArePsiEditable = false,

                IsComboDestinationEnable = it.IdLoadCondition == 5 ? true : false,

                LoadValue = it.LoadValue,
                LoadAbscissa = it.LoadAbscissa,
                IsLoadAbscissaNormalized = it.IsLoadAbscissaNormalized,

                IdLoadCondition = it.IdLoadCondition,
                LoadCond = _lc.Name,
                IdLoadDirection = it.IdLoadDirection,
                LoadDirection = CustomConverter.ConvertLoadDirectionToString((ElementLoadDirectionEnum)it.IdLoadDirection),

                IdTypeLoad = (int)it.IdTypeLoad,
                TypeLoad = CustomConverter.ConvertTypeLoadToString(it.IdTypeLoad),

                currentUnitSet = default(UnitSetEnum),
                Dimension = GetDimension(it),
                DirX = it.DirX,
                DirY = it.DirY,
                DirZ = it.DirZ,
                IsProjected = it.IsProjected,
                IsProjectedEditable = (it.IdTypeLoad == TypeLoadEnum.Fill) ? false : true
            };

            //Situazione da gestire nell'import perchè deve mettere il nome del coefficiente di combinazione - da rivedere -> nell'import setta la chiave ma il nome va aggiornato qua.
            //Sarebbe da gestire obbligatoriamente nel costruttore
            if (it.IdLoadCondition == 5)
            {
                // For condition 5 the row keeps the item's own destination id and shows the
                // coefficient's short name and description joined by a colon, e.g. a short name A
                // with description Rooms shows "A: Rooms".
                row.IdUseDestination = it.IdUseDestination;

                if (_combcoeff != null)
                {
                    row.UseDestination = _combcoeff.ShortName + ": " + _combcoeff.Description;
                }
                else
                {
                    row.UseDestination = "None";
                }
            }
            else
            {
                // Any other condition shows destination id 20 and None in the row only; the model
                // item keeps its own IdUseDestination. Psi stays editable unless the model is
                // locked.
                row.IdUseDestination = 20;
                row.UseDestination = "None";
                row.ArePsiEditable = (!_model.IsLocked);
            }

            // A negative psi in the model shows as a blank cell: Psi0 = -1 gives "", while Psi0 =
            // 0.7 gives "0.7" through ToString in the current culture. Psi1, Psi2 and the combo
            // handlers below follow the same rule.
            if (it.Psi0 < 0.0)
            {
                row.Psi0 = "";
            }
            else
            {
                row.Psi0 = it.Psi0.ToString();
            }

            if (it.Psi1 < 0.0)
            {
                row.Psi1 = "";
            }
            else
            {
                row.Psi1 = it.Psi1.ToString();
            }

            if (it.Psi2 < 0.0)
            {
                row.Psi2 = "";
            }
            else
            {
                row.Psi2 = it.Psi2.ToString();
            }

            // Throws if a row with this Chiave is already stored.
            _sortedElementSource.Add(row.Chiave, row);
        }

        /// <summary>
        /// ho fatto delle prove, ma il motivo per la quale non mi veniva aggiornata la grid è che settando 
        /// itemsource=_gridElementSource mi metteva un riferimento in memoria alla lista che avevo creato, 
        /// nel momento in cui pulivo la lista veniva pulita anche la griglia perchè avevano lo stesso riferimento. 
        /// Mentre non è necessario nullare la dataGrid perchè viene sostituita aggiornando il riferimento in memoria. 
        /// Io istanzio una nuova lista e la uso come source; se tu al contrario non istanziassi una 
        /// nuova lista ma utilizzassi sempre la stessa allora dovresti nullare la dataGrid
        /// </summary>
        public void RefreshBinding()
        {
            _gridElementSource = null;
            _gridElementSource = new List<GridLoadTemplateItem>();

            // Rows are copied in ascending Chiave order. That is also the order the grid shows,
            // because user sorting is turned off below.
            foreach (KeyValuePair<int, GridLoadTemplateItem> entry in _sortedElementSource)
            {
                _gridElementSource.Add(entry.Value);
            }

            // ItemsSource is cleared before the new list is set, so the grid rebuilds all its rows
            // from the fresh list.
            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = _gridElementSource;
            dataGrid.AutoGenerateColumns = false;
            dataGrid.CanUserDeleteRows = true;
            // Column reordering stays off because dataGrid_BeginningEdit identifies the use
            // destination and type load columns by DisplayIndex 2 and 3.
            dataGrid.CanUserReorderColumns = false;
            dataGrid.CanUserSortColumns = false;
            dataGrid.IsManipulationEnabled = false;
            dataGrid.CanUserAddRows = false;

            dataGrid.HorizontalContentAlignment = HorizontalAlignment.Center;

            dataGrid.ColumnWidth = 120;

            // Both flags follow the model lock, so the grid of a locked model accepts no input.
            dataGrid.IsReadOnly = _model.IsLocked;
            dataGrid.IsEnabled = !_model.IsLocked;
        }

        /// <summary>
        /// Keeps the template name and its read-only box in step, since the box cannot be edited
        /// directly.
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

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignored while Init fills the box.
            if (_suspendEvents) return;
            _loadTemplate.Description = tBox02.Text;
        }

        // Numeric fileld events -----------------------------------------------------------
        private void UnitsControlDynamicCoefficient_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            // Narrows the control's value to float and stores it on the template.
            _loadTemplate.DynamicCoefficient = (float)UnitsControlDynamicCoefficient.Value;
        }

        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // If a row has been edited, force a commit by calling EndEdit() i.e. pressing the Enter key.
            if (rowBeingEdited != null)
            {
                rowBeingEdited.EndEdit();
            }

            var cell = dataGrid.CurrentCell;
            var column = dataGrid.CurrentCell.Column;
        }

        /// <summary>
        /// Checks which column is about to be edited and cancels the edit when the row cannot take
        /// it. It records the row in _currentGridItemEditing, which the name and psi text-box
        /// handlers use as their only target.
        /// </summary>
        private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                int cell = e.Column.DisplayIndex;

                _currentGridItemEditing = (GridLoadTemplateItem)e.Row.Item;

                //Blocco modifica dell'uso destinazione se la condizione di carico non è variabile
                if (cell == 2)
                {
                    // DisplayIndex 2 is the use destination column, and editing it needs a
                    // condition whose Action is 3. A condition id missing from _loadconditions
                    // throws here and ends in the catch, which cancels the edit as well.
                    if (_loadconditions[_currentGridItemEditing.IdLoadCondition].Action != 3)
                    {
                        EventLoggerAndDebug.MessageBoxWindow.Show("Unable to modify use destination because load condition is not variable. Check load condition definition.",
                                                                Software.NameHiStrA,
                                                                MessageBoxButton.OK,
                                                                MessageBoxImage.Exclamation,
                                                                MessageBoxResult.OK, 0, 0);
                        // Cancelling keeps the cell in display mode with its value unchanged.
                        e.Cancel = true;
                    }
                }
                else if (cell == 3)
                {
                    // DisplayIndex 3 is the type load column, which can be edited only on point
                    // load templates.
                    if (_loadTemplate.PurposeType != PurposeTypeEnum.PointLoad)
                    {
                        EventLoggerAndDebug.MessageBoxWindow.Show("Unable to modify the type load because this is not a point load.",
                                                                Software.NameHiStrA,
                                                                MessageBoxButton.OK,
                                                                MessageBoxImage.Exclamation,
                                                                MessageBoxResult.OK, 0, 0);
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception)
            {
                // On any failure the edit is cancelled and no row stays tracked, so the text-box
                // handlers do nothing until the next edit begins.
                _currentGridItemEditing = null;
                rowBeingEdited = null;
                e.Cancel = true;
            }
        }

        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Da qui arrivo alla riga (della grid) che contiene la modifica ed il relativo numero id
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Records the current row as the delete target and tells the shared combos to reload
            // with this row's condition and the coefficient table. When the grid has no current
            // item nothing changes, so the earlier delete target is kept.
            try
            {
                if (dataGrid.CurrentItem == null) return;

                _gridloadItemSelected = null;
                _gridloadItemSelected = new GridLoadTemplateItem();
                // DeleteElementFromGrid removes whichever row this field holds.
                _gridloadItemSelected = (GridLoadTemplateItem)dataGrid.CurrentItem;

                CommonIDEControls.Load.NotifyUpdateComboLoadConditionEventArgs _args1 = new CommonIDEControls.Load.NotifyUpdateComboLoadConditionEventArgs();
                _args1.KeyLoadConditionSelected = _gridloadItemSelected.IdLoadCondition;
                _args1.LoadConditions = _loadconditions;

                // Both events were subscribed in the constructor.
                NotifyUpdateComboLoadConditionEventHandler(this, _args1);

                CommonIDEControls.Load.NotifyUpdateComboUseDestinationEventArgs _args = new CommonIDEControls.Load.NotifyUpdateComboUseDestinationEventArgs();
                _args.CombinationCoefficients = _CombinationCoefficients;

                NotifyUpdateComboUseDestinationEventHandler(this, _args);
            }
            catch (Exception er)
            {
                Logger.Log(er, DebugLevel.Error);
            }
        }


        /// <summary>
        /// Applies a use destination picked in the grid combo. It updates the row and the model
        /// item, takes psi from the coefficient table, and for any destination but User also takes
        /// the load value from the table, then rebinds. Exceptions, such as a destination id
        /// missing from the table, are logged.
        /// </summary>
        private void comboBoxUseDestinationInsideGrid_SelectionChange(object sender, CommonIDEControls.ComboUseDestination.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;

                // Rows with a negative Chiave are ignored.
                if (_currentGridItemEditing != null && _currentGridItemEditing.Chiave >= 0)
                {
                    // The grid stays unbound while rows change; RefreshBinding binds it again at
                    // the end.
                    dataGrid.ItemsSource = null;

                    //Aggiorno il dizionario di presentazione
                    _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = e.NuovoValore.IdUseDestination;
                    _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = e.NuovoValore.UseD;

                    //Aggiorno il template load
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = e.NuovoValore.IdUseDestination;

                    // Psi values come from the new destination's entry. A Psi0 of 0.7 shows as
                    // "0.7"; a negative one shows blank but is still stored as negative in the
                    // model.
                    float psi0_var = _CombinationCoefficients[e.NuovoValore.IdUseDestination].Psi0;
                    float psi1_var = _CombinationCoefficients[e.NuovoValore.IdUseDestination].Psi1;
                    float psi2_var = _CombinationCoefficients[e.NuovoValore.IdUseDestination].Psi2;

                    if (psi0_var < 0.0)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = "";
                    }
                    else
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = psi0_var.ToString();
                    }

                    if (psi1_var < 0.0)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = "";
                    }
                    else
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = psi1_var.ToString();
                    }

                    if (psi2_var < 0.0)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = "";
                    }
                    else
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = psi2_var.ToString();
                    }

                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = psi0_var;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = psi1_var;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = psi2_var;

                    //Se sono in caso di uso destinazione "altro" allora bisogna blocare ogni tipo assegnazione
                    if (e.NuovoValore.IdUseDestination == (int)DestinazioneUsoEnum.User)
                    {
                        // _currentGridItemEditing is the same object as the stored row, so these
                        // flags change the row in _sortedElementSource. Only the User destination
                        // leaves psi and load value editable, and only on an unlocked model.
                        _currentGridItemEditing.ArePsiEditable = (!_model.IsLocked);
                        _currentGridItemEditing.IsLoadValueEditable = !_model.IsLocked;
                    }
                    else
                    {
                        _currentGridItemEditing.ArePsiEditable = false;
                        _currentGridItemEditing.IsLoadValueEditable = false;
                    }

                    // Other destinations take the load value from the table according to the
                    // purpose. GetLoadValue gives 0 for Gamma and any purpose other than area,
                    // line or point.
                    if (e.NuovoValore.IdUseDestination != (int)DestinazioneUsoEnum.User)
                    {
                        float LoadValue_Current = GetLoadValue(_loadTemplate.PurposeType, e.NuovoValore.IdUseDestination);
                        _sortedElementSource[_currentGridItemEditing.Chiave].LoadValue = LoadValue_Current;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].LoadValue = LoadValue_Current;
                    }

                    //Aggiorno la grdi
                    RefreshBinding();
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>comboBoxUseDestinationInsideGrid_SelectionChange: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Reads the area, line or point load value from the given destination's table entry,
        /// chosen by the purpose. For those three purposes an id missing from the table throws
        /// KeyNotFoundException.
        /// </summary>
        private float GetLoadValue(PurposeTypeEnum PurposeType, int IdUseDestination)
        {
            float LoadValue_Current = 0.0f;

            // Only area, line and point loads take a value from the table; any other purpose returns 0.
            switch (PurposeType)
            {
                case PurposeTypeEnum.AreaLoad:
                    LoadValue_Current = _CombinationCoefficients[IdUseDestination].LoadAreaValue;
                    break;
                case PurposeTypeEnum.LineLoad:
                    LoadValue_Current = _CombinationCoefficients[IdUseDestination].LoadLineValue;
                    break;
                case PurposeTypeEnum.PointLoad:
                    LoadValue_Current = _CombinationCoefficients[IdUseDestination].LoadPointValue;
                    break;
            }
            return LoadValue_Current;
        }

        /// <summary>
        /// Stores the chosen direction id on both the row and the model item, shows its text and
        /// rebinds.
        /// </summary>
        private void comboBoxLoadDirectionInsideGrid_SelectionChange(object sender, CommonIDEControls.ComboLoadDirection.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;
                if (_currentGridItemEditing != null && _currentGridItemEditing.Chiave >= 0)
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].IdLoadDirection = e.NuovoValore.IdLoadDirection;
                    _sortedElementSource[_currentGridItemEditing.Chiave].LoadDirection = e.NuovoValore.LoadDirectionText;

                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdLoadDirection = e.NuovoValore.IdLoadDirection;

                    RefreshBinding();
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>comboBoxLoadDirectionInsideGrid_SelectionChange: ";
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Stores the chosen type load, then recomputes the row's dimension from the model item.
        /// The model is written first because GetDimension reads the item's IdTypeLoad. For
        /// example, a point load item switched to Moment gets Dimension Moment.
        /// </summary>
        private void comboBoxTypeLoadInsideGrid_SelectionChange(object sender, CommonIDEControls.ComboTypeLoad.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;
                if (_currentGridItemEditing != null && _currentGridItemEditing.Chiave >= 0)
                {
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = (TypeLoadEnum)e.NuovoValore.IdTypeLoad;

                    _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = e.NuovoValore.IdTypeLoad;
                    _sortedElementSource[_currentGridItemEditing.Chiave].TypeLoad = e.NuovoValore.TypeLoadText;
                    _sortedElementSource[_currentGridItemEditing.Chiave].Dimension = GetDimension(_loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave]);

                    RefreshBinding();
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>comboBoxLoadDirectionInsideGrid_SelectionChange: ";
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Applies a new load condition to the current row and model item. It then resets use
        /// destination, psi, load value and type load by the condition's Action: exactly 3, above
        /// 3, or below 3. After the branch the type text and dimension are recomputed from the
        /// model item, so they reflect the type each branch set.
        /// </summary>
        private void ComboBoxLoadConditionInsideGrid_SelectionChange(object sender, CommonIDEControls.ComboLoadConditions.LoadComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;

                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    // The id and name from the combo are written before the condition is looked
                    // up. An id missing from _loadconditions throws at the lookup, and the
                    // exception is logged.
                    _sortedElementSource[_currentGridItemEditing.Chiave].IdLoadCondition = e.NuovoValore.IdLoadCond;
                    _sortedElementSource[_currentGridItemEditing.Chiave].LoadCond = e.NuovoValore.LoadStringa;

                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdLoadCondition = e.NuovoValore.IdLoadCond;

                    Objects.Loads.LoadCondition _lc = _loadconditions[e.NuovoValore.IdLoadCond];

                    //Gestione uso destinazione beta4
                    if (_lc.Action == 3)
                    {
                        // With Action 3 the residential destination entry supplies psi and load
                        // value, the destination combo is enabled, and psi and load value are
                        // locked. If that entry is missing the lookup throws before the
                        // destination fields change.
                        DestinazioneUsoEnum UseDestinationEnum = DestinazioneUsoEnum.AmbienteUsoResidenziale;//default

                        Objects.Loads.CombinationCoefficient _combcoeff = _CombinationCoefficients[(int)UseDestinationEnum];

                        _sortedElementSource[_currentGridItemEditing.Chiave].IsComboDestinationEnable = true;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = (int)UseDestinationEnum;
                        _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = _combcoeff.ShortName + ": " + _combcoeff.Description;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadValueEditable = false;//Utilizzo una combinazione, per cui il valore dipende dalla condizione scelta

                        int key_var = (int)UseDestinationEnum;

                        float psi0_var = _CombinationCoefficients[key_var].Psi0;
                        float psi1_var = _CombinationCoefficients[key_var].Psi1;
                        float psi2_var = _CombinationCoefficients[key_var].Psi2;
                        // Gamma and purposes other than area, line or point get a load value of 0
                        // here.
                        float LoadValue_Current = GetLoadValue(_loadTemplate.PurposeType, key_var);

                        if (psi0_var < 0.0)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = "";
                        }
                        else
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = psi0_var.ToString();
                        }

                        if (psi1_var < 0.0)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = "";
                        }
                        else
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = psi1_var.ToString();
                        }

                        if (psi2_var < 0.0)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = "";
                        }
                        else
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = psi2_var.ToString();
                        }

                        // Psi now come from the table, so they are locked.
                        _sortedElementSource[_currentGridItemEditing.Chiave].ArePsiEditable = false;

                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = (int)UseDestinationEnum;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = psi0_var;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = psi1_var;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = psi2_var;
                        _sortedElementSource[_currentGridItemEditing.Chiave].LoadValue = LoadValue_Current;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].LoadValue = LoadValue_Current;

                        //E anche il tipo di carico che a default è finito in "Forza"
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = (int)TypeLoadEnum.Force;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Force;
                    }
                    else if (_lc.Action > 3)
                    {
                        // With Action above 3 the destination becomes User, the combo is disabled
                        // and its text blank. Psi stays editable, and only blank psi cells are
                        // filled from the User entry, so values the user already typed are kept.
                        DestinazioneUsoEnum UseDestinationEnum = DestinazioneUsoEnum.User;//default per gli scenari obbligatori
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = (int)UseDestinationEnum;

                        _sortedElementSource[_currentGridItemEditing.Chiave].IsComboDestinationEnable = false;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = (int)UseDestinationEnum;
                        _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadValueEditable = false;//Utilizzo una combinazione, per cui il valore dipende dalla condizione scelta

                        int key_var = (int)UseDestinationEnum;

                        float psi0_var = _CombinationCoefficients[key_var].Psi0;
                        float psi1_var = _CombinationCoefficients[key_var].Psi1;
                        float psi2_var = _CombinationCoefficients[key_var].Psi2;


                        // For example, a Psi0 shown as "" with a User-entry Psi0 of 0.6 becomes
                        // "0.6", while a shown "0.5" is left unchanged in both the row and the
                        // model.
                        if (_sortedElementSource[_currentGridItemEditing.Chiave].Psi0 == "")
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = psi0_var.ToString();
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = psi0_var;
                        }

                        if (_sortedElementSource[_currentGridItemEditing.Chiave].Psi1 == "")
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = psi1_var.ToString();
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = psi1_var;
                        }

                        if (_sortedElementSource[_currentGridItemEditing.Chiave].Psi2 == "")
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = psi2_var.ToString();
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = psi2_var;
                        }

                        _sortedElementSource[_currentGridItemEditing.Chiave].ArePsiEditable = true;

                        //E anche il tipo di carico che a default è finito in "Forza"
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = (int)TypeLoadEnum.Force;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Force;
                    }
                    else
                    {
                        //Ogni altra condizione diversa dalle variabile da per sempre "nessuna" 
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsComboDestinationEnable = false;
                        // With Action below 3 the destination id is -1 and all psi are cleared:
                        // blank in the row, -1 in the model, which export writes as 1.0. Psi is
                        // locked, the load value is editable unless the model is locked, and the
                        // row's abscissa is set to 1, normalized.
                        _sortedElementSource[_currentGridItemEditing.Chiave].IdUseDestination = -1;
                        _sortedElementSource[_currentGridItemEditing.Chiave].UseDestination = "None"; ;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadValueEditable = (!_model.IsLocked);
                        _sortedElementSource[_currentGridItemEditing.Chiave].LoadAbscissa = 1;
                        _sortedElementSource[_currentGridItemEditing.Chiave].IsLoadAbscissaNormalized = true;

                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = "";
                        _sortedElementSource[_currentGridItemEditing.Chiave].ArePsiEditable = false;

                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdUseDestination = -1;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = -1f;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = -1f;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = -1f;

                        // Gamma templates take the Fill type and all others take Force, matching
                        // GetDimension, which maps Gamma to volume.
                        if (_loadTemplate.PurposeType == PurposeTypeEnum.Gamma)
                        {
                            _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = (int)TypeLoadEnum.Fill;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Fill;
                        }
                        else
                        {//Se cambio tipo di condizione di carico, devo riportare su forza il tipo carico
                            _sortedElementSource[_currentGridItemEditing.Chiave].IdTypeLoad = (int)TypeLoadEnum.Force;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad = TypeLoadEnum.Force;
                        }
                    }
                    // Read back from the model item, which each branch above has just updated.
                    _sortedElementSource[_currentGridItemEditing.Chiave].TypeLoad = CustomConverter.ConvertTypeLoadToString(_loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdTypeLoad);
                    _sortedElementSource[_currentGridItemEditing.Chiave].Dimension = GetDimension(_loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave]);

                    RefreshBinding();
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>ComboBoxLoadConditionInsideGrid_SelectionChange: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Renames the row being edited and its model item on every keystroke. It does not re-read
        /// the grid's current item. It relies on _currentGridItemEditing set by
        /// dataGrid_BeginningEdit, so it does nothing once that is cleared, for example by a
        /// mouse-wheel scroll.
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
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>TextBoxEditingNameTemplate_TextChanged: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }


        /// <summary>
        /// Copies the new value into the current row and model item. Unlike the name and psi
        /// handlers, it re-reads the grid's current item first.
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
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>UnitsControlLoadValue_ValueChanged: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }


        
        /// <summary>
        /// Keeps the selected unit set on the grid row only; the model item is not touched.
        /// </summary>
        private void UnitsControlLoadValue_UnitSetChanged(object sender, UnitsControl.UnitSetChangedEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;

                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].currentUnitSet = e.newUnitSetEnum;
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>UnitsControlLoadValue_ValueChanged: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        private void CheckBoxIsProjected_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxIsProjected_checkedChanged(sender);
        }

        private void CheckBoxIsProjected_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxIsProjected_checkedChanged(sender);
        }
        /// <summary>
        /// Both checkbox events route here and store the box's checked state on the current row and
        /// its model item.
        /// </summary>
        private void CheckBoxIsProjected_checkedChanged(object sender)
        {
            try
            {
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    bool value = (bool)((CheckBox)sender).IsChecked;
                    _sortedElementSource[_currentGridItemEditing.Chiave].IsProjected = value;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IsProjected = value;
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>CheckBoxIsProjected_Checked: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Parses the typed psi and stores it on the row being edited and its model item. Commas
        /// become dots and the invariant culture is used, so "0,7" and "0.7" both give 0.7. Text
        /// that fails to parse, an empty box included, shows the number error message and leaves
        /// both values unchanged. The target is _currentGridItemEditing from
        /// dataGrid_BeginningEdit.
        /// </summary>
        private void TextBoxPsi0_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float value = 0.0f;
                    bool test = float.TryParse(((TextBox)sender).Text.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value);

                    if (test == true)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = value.ToString();
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = value;
                    }
                    else
                    {
                        UtilityLibrary.CustomConverter.MessageErrorInsertValueNumber();
                    }
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>TextBoxPsi0_TextChanged: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Same parsing, target and failure rules as TextBoxPsi0_TextChanged, applied to Psi1.
        /// </summary>
        private void TextBoxPsi1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float value = 0.0f;
                    bool test = float.TryParse(((TextBox)sender).Text.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value);

                    if (test == true)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = value.ToString();
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = value;
                    }
                    else
                    {
                        UtilityLibrary.CustomConverter.MessageErrorInsertValueNumber();
                    }
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>TextBoxPsi1_TextChanged: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Same parsing, target and failure rules as TextBoxPsi0_TextChanged, applied to Psi2.
        /// </summary>
        private void TextBoxPsi2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float value = 0.0f;
                    bool test = float.TryParse(((TextBox)sender).Text.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value);

                    if (test == true)
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = value.ToString();
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = value;
                    }
                    else
                    {
                        UtilityLibrary.CustomConverter.MessageErrorInsertValueNumber();
                    }
                }
            }
            catch (Exception er)
            {
                string additionalInfo = "Error in LoadTemplateUserControl>TextBoxPsi2_TextChanged: " + er.Message;
                Logger.Log(er, additionalInfo, DebugLevel.Error);
            }
        }

        /// <summary>
        /// Appends a new item with default values to the template and the grid. Two keys are made:
        /// a database key one past the highest in the database, and a program key one past the
        /// largest Chiave, or 1 when the list is empty. For example, Chiave values 1, 2 and 5 give
        /// key_new 6.
        /// </summary>
        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            DBModelManager.dbModelManager _zalvolinManager = new DBModelManager.dbModelManager();
            int key_db = _zalvolinManager.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;	// Key used on the DB
            _zalvolinManager = null;

            int key_new = 1;//Key that the program use to manage records 
            if (_loadTemplate.LoadtemplateItemList.Count > 0)
            {
                key_new = key_new + _loadTemplate.LoadtemplateItemList.Keys.Max();
            }

            // Used only for the name: with three items the new one is named "Live4", described
            // "Live Load N.4", whatever its keys are.
            int counterItemTemplate = _loadTemplate.LoadtemplateItemList.Count + 1;

            LoadTemplateItem loadTempItem;

            int currentUseDestination;

            // Setting default values -----------------------------------------------------------
            Objects.Loads.LoadCondition _lc = _model.Collections.GetLoadConditionVariable();

            float psi0_var;
            float psi1_var;
            float psi2_var;
            float LoadValue_Current;
            // The condition comes from GetLoadConditionVariable. When its Action is 3 the
            // residential destination supplies psi and load value; otherwise the User entry does.
            if (_lc.Action == 3)
            {
                currentUseDestination = (int)DestinazioneUsoEnum.AmbienteUsoResidenziale;

                psi0_var = _CombinationCoefficients[currentUseDestination].Psi0;
                psi1_var = _CombinationCoefficients[currentUseDestination].Psi1;
                psi2_var = _CombinationCoefficients[currentUseDestination].Psi2;
                LoadValue_Current = GetLoadValue(_loadTemplate.PurposeType, currentUseDestination);
            }
            else
            {
                currentUseDestination = (int)DestinazioneUsoEnum.User; //default

                psi0_var = _CombinationCoefficients[currentUseDestination].Psi0;
                psi1_var = _CombinationCoefficients[currentUseDestination].Psi1;
                psi2_var = _CombinationCoefficients[currentUseDestination].Psi2;
                LoadValue_Current = GetLoadValue(_loadTemplate.PurposeType, currentUseDestination);
            }


            // Defaults: Force type, gravity direction with direction vector (0, 0, -1), abscissa 0
            // and not normalized, projected.
            loadTempItem = new LoadTemplateItem
            {
                Key = key_db,
                Chiave = key_new,
                Name = "Live" + counterItemTemplate.ToString(),
                Description = "Live Load N." + counterItemTemplate.ToString(),
                IdLoadTemplate = _loadTemplate.Key,
                IdLoadCondition = _lc.Id,
                IdTypeLoad = TypeLoadEnum.Force,
                IdUseDestination = currentUseDestination,//defalt for variable load
                IdLoadDirection = (int)ElementLoadDirectionEnum.Gravity,//default

                DirX = 0f,
                DirY = 0f,
                DirZ = -1f,
                IsLoadAbscissaNormalized = false,

                LoadAbscissa = 0f,
                LoadValue = LoadValue_Current,

                Psi0 = psi0_var,
                Psi1 = psi1_var,
                Psi2 = psi2_var,

                IsProjected = true
            };

            // The model item is added first, then its grid row, then the grid is rebound; the row
            // builder looks up the item's condition and destination.
            _loadTemplate.LoadtemplateItemList.Add(loadTempItem.Chiave, loadTempItem);

            Add_GridLoadTemplateItem_In_SortedElementSource(loadTempItem);

            RefreshBinding();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteElementFromGrid();
        }

        /// <summary>
        /// Removes the row last recorded by dataGrid_SelectionChanged together with its model item,
        /// then clears that record, so each delete needs a fresh selection. A recorded row whose
        /// key is no longer present is only logged. With nothing recorded, the user is told to
        /// select an item.
        /// </summary>
        public void DeleteElementFromGrid()
        {
            if (_gridloadItemSelected != null)
            {
                if (_sortedElementSource.ContainsKey(_gridloadItemSelected.Chiave))
                {
                    _sortedElementSource.Remove(_gridloadItemSelected.Chiave);
                    // Removed from the model under the same Chiave.
                    _loadTemplate.LoadtemplateItemList.Remove(_gridloadItemSelected.Chiave);
                    RefreshBinding();
                }
                else
                {
                    Logger.Log("Error in LoadTemplateUserControl>DeleteElementFromGrid: _gridloadItemSelected.Key = " + _gridloadItemSelected.Chiave + " not found", DebugLevel.Error);
                }
                _gridloadItemSelected = null;
            }
            else
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Unable to delete: select an item in order to delete it",
                                                           Software.NameHiStrA,
                                                           MessageBoxButton.OK,
                                                           MessageBoxImage.Exclamation,
                                                           MessageBoxResult.OK, 0, 0);
            }
        }

        /// <summary>
        /// Drops the template and all rows and rebinds an empty grid. Handlers that write to
        /// _loadTemplate need Init with a new template before they run again. RefreshBinding still
        /// reads _model, so Init must have run at least once before this.
        /// </summary>
        public void NotifyResetDefineLoadWindow(object sender, EventArgs ee)
        {
            _loadTemplate = null;

            if (_sortedElementSource != null)
            {
                // The list is cleared in place, and RefreshBinding copies the now empty list into
                // a fresh ItemsSource.
                _sortedElementSource.Clear();
            }
            RefreshBinding();
        }

        /// <summary>
        /// Also raised when Init sets IsChecked; it then writes back the value that was just read.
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
        /// Returns the cell container at a row and column index, or null when no row container can
        /// be produced. Under virtualization a cell may have no container yet, so the column is
        /// scrolled into view and the lookup tried once more; the result can still be null.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = GetRow(row);
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                if (cell == null)
                {
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Returns the row container at an index. A virtualized row has none until it is realized,
        /// so the layout is updated and the item scrolled into view before a second try. An index
        /// outside the items throws from dataGrid.Items.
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
        /// Depth-first search of the visual tree below parent. It checks each child before the
        /// child's own descendants, returns the first match of type T, and returns null when none
        /// exists.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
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
        /// The sender is cast to ComboLoadConditions, so this handler must only be attached to that
        /// control. It re-runs the combo's InitializeComponent and then forces a layout pass.
        /// </summary>
        private void Trigger_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((CommonIDEControls.ComboLoadConditions)sender).InitializeComponent();
            ((CommonIDEControls.ComboLoadConditions)sender).UpdateLayout();
        }

        /// <summary>
        /// Scrolling clears the selection and the row being edited, so the name and psi text-box
        /// handlers stop writing until the next edit begins. Handlers that read the grid's current
        /// item are not affected.
        /// </summary>
        private void dataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            dataGrid.SelectedIndex = -1;
            _currentGridItemEditing = null;
        }

        //Clone item selected
        private void ButtonCopy_Click(object sender, RoutedEventArgs e)
        {
            // Clones the selected row's model item, gives it fresh database and program keys the
            // same way addButton_Click does, and appends "_copy" to its name, so "Live2" becomes
            // "Live2_copy". Any exception is discarded without a message or a log entry.
            try
            {
                _currentGridItemEditing = dataGrid.SelectedItem as GridLoadTemplateItem;

                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    LoadTemplateItem new_loadTempItem = (LoadTemplateItem)_loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Clone();

                    DBModelManager.dbModelManager _zalvolinManager = new DBModelManager.dbModelManager();
                    int key_db = _zalvolinManager.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;	// Key used on the DB
                    _zalvolinManager = null;

                    int key_new = 1;//Key that the program use to manage records 
                    if (_loadTemplate.LoadtemplateItemList.Count > 0)
                    {
                        key_new = key_new + _loadTemplate.LoadtemplateItemList.Keys.Max();
                    }

                    new_loadTempItem.Key = key_db;
                    new_loadTempItem.Chiave = key_new;
                    new_loadTempItem.Name = new_loadTempItem.Name + "_copy";                 

                    _loadTemplate.LoadtemplateItemList.Add(new_loadTempItem.Chiave, new_loadTempItem);
                    Add_GridLoadTemplateItem_In_SortedElementSource(new_loadTempItem);

                    RefreshBinding();
                }
            }
            catch { }
        }

        /// <summary>
        /// Export excel file
        /// </summary>
        private void exportButton_Click(object sender, RoutedEventArgs e)
        {
            // Writes the template's items to an xlsx sheet named after the template: a header row,
            // then one row per item in Chiave order. importButton_Click reads the columns back by
            // position: name, condition, destination, direction, value, three psi, and for area
            // loads a ninth IsProjected column.
            using (System.Windows.Forms.SaveFileDialog _saveFileDialog_Excel = new System.Windows.Forms.SaveFileDialog())
            {
                _saveFileDialog_Excel.Filter = "Excel files (*.xlsx)|*.xlsx";
                _saveFileDialog_Excel.Title = "Save an Excel xlsx File";

                // The dialog opens in the model file's folder when the model has a file path,
                // otherwise in the user's documents folder.
                if (model != null && model.UserFilePathAndName != "")
                {
                    _saveFileDialog_Excel.InitialDirectory = Path.GetDirectoryName(model.UserFilePathAndName);
                }
                else
                {
                    _saveFileDialog_Excel.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                // Nothing is written if the dialog is cancelled or returns an empty file name.
                if (_saveFileDialog_Excel.ShowDialog() == System.Windows.Forms.DialogResult.OK && _saveFileDialog_Excel.FileName != "")
                {
                    try
                    {
                        // Each inner list is one sheet row. A row list is added to data before it
                        // is filled, which works because the data holds the list by reference.
                        ExcelLibrary.Excel.ExcelManager.ExcelData data = new ExcelLibrary.Excel.ExcelManager.ExcelData();
                        List<object> row;

                        //Row title
                        row = new List<object>();
                        data.data.Add(row);

                        row.Add("Name");
                        row.Add("LoadCondition");
                        row.Add("Use Destination");
                        row.Add("Direction");

                        // The value header names a unit for each purpose, but import reads values
                        // by position and ignores the header text.
                        if (_loadTemplate.PurposeType == PurposeTypeEnum.PointLoad)
                        {
                            row.Add("Value [kN]");
                        }
                        else if (_loadTemplate.PurposeType == PurposeTypeEnum.LineLoad)
                        {
                            row.Add("Value [kN/m]");
                        }
                        else if (_loadTemplate.PurposeType == PurposeTypeEnum.AreaLoad)
                        {
                            row.Add("Value [kN/m²]");
                        }
                        else if (_loadTemplate.PurposeType == PurposeTypeEnum.Gamma)
                        {
                            row.Add("Value [kN/m³]");
                        }
                        else
                        {
                            // Import always reads the value from the fifth column.
                            row.Add("Value");
                        }

                        row.Add("Psi0");
                        row.Add("Psi1");
                        row.Add("Psi2");

                        if (_loadTemplate.PurposeType == PurposeTypeEnum.AreaLoad)
                        {
                            row.Add("IsProjected");
                        }

                        //data rows
                        foreach (var item in _loadTemplate.LoadtemplateItemList.Values)
                        {
                            row = new List<object>();
                            data.data.Add(row);

                            row.Add(item.Name);
                            row.Add(item.LoadCondition.Name);

                            //Use destination
                            if (item.Psi0 < 0.0)
                            {
                                // The destination is written blank when Psi0 is negative, and
                                // import then falls back to the User destination.
                                row.Add("");
                            }
                            else
                            {
                                row.Add(item.UseDestination.ToString());
                            }

                            row.Add(item.LoadDirection.ToString());

                            // Values are scaled by purpose: unchanged for point loads, ×100 for
                            // line, ×10000 for area and ×1000000 for Gamma. For example, an area
                            // LoadValue of 0.0003 is written as 3. Import divides by the same
                            // factors.
                            if (_loadTemplate.PurposeType == PurposeTypeEnum.PointLoad)
                            {
                                row.Add(item.LoadValue);
                            }
                            else if (_loadTemplate.PurposeType == PurposeTypeEnum.LineLoad)
                            {
                                row.Add(item.LoadValue * 100);
                            }
                            else if (_loadTemplate.PurposeType == PurposeTypeEnum.AreaLoad)
                            {
                                row.Add(item.LoadValue * 10000);
                            }
                            else if (_loadTemplate.PurposeType == PurposeTypeEnum.Gamma)
                            {
                                row.Add(item.LoadValue * 1000000);
                            }
                            else
                            {
                                // Other purposes, such as vault loads, are not scaled in either
                                // direction.
                                row.Add(item.LoadValue);
                            }

                            // A negative psi is written as 1.0, so such items come back from
                            // import with psi 1 rather than a negative value.
                            row.Add(item.Psi0 < 0.0 ? 1.0 : item.Psi0);
                            row.Add(item.Psi1 < 0.0 ? 1.0 : item.Psi1);
                            row.Add(item.Psi2 < 0.0 ? 1.0 : item.Psi2);

                            if (_loadTemplate.PurposeType == PurposeTypeEnum.AreaLoad)
                            {
                                row.Add(item.IsProjected == true ? "yes" : "no");
                            }

                        }

                        ExcelLibrary.Excel.ExcelManager.writeXLS(_saveFileDialog_Excel.FileName, _loadTemplate.Name, data);
                    }
                    catch (Exception er)
                    {
                        string error = "Error! The file is in use by another process";
                        EventLoggerAndDebug.MessageBoxWindow.Show(error, Software.NameHiStrA,
                                                               MessageBoxButton.OK,
                                                               MessageBoxImage.Asterisk,
                                                               MessageBoxResult.OK, 0, 0);

                        Logger.Log("Error in GrapichsUserControl>SaveAsXls: " + error + ", " + er.Message, DebugLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Model reached through the static GetIstance accessor on every read. Export and import
        /// use it for the file folder and the condition lookup, while the rest of the control uses
        /// _model from Init.
        /// </summary>
        private ModelLibrary.Model model
        {
            get
            {
                return ModelLibrary.Model.GetIstance(); // Model definition
            }
        }

        /// <summary>
        /// Replaces all items of the template with the rows of an xlsx file laid out the way
        /// exportButton_Click writes it. The first row is skipped as a header. Rows with an unknown
        /// condition, direction or destination are skipped and reported together in one message
        /// after the grid is rebound.
        /// </summary>
        private void importButton_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
            {
                dlg.InitialDirectory = "c:\\";
                dlg.Filter = "Excel files (*.xlsx)|*.xlsx";

                if (model != null && model.UserFilePathAndName != "")
                {
                    dlg.InitialDirectory = Path.GetDirectoryName(model.UserFilePathAndName);
                }
                else
                {
                    dlg.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The items before the import, put back by the catch below.
                    var oldItems = new SortedList<int, LoadTemplateItem>(_loadTemplate.LoadtemplateItemList);
                    try
                    {
                        ExcelLibrary.Excel.ExcelManager.ExcelData data = ExcelLibrary.Excel.ExcelManager.readXLS(dlg.FileName, null);

                        // One past the highest key in the database; it advances with each row that
                        // is added.
                        DBModelManager.dbModelManager _zalvolinManager = new DBModelManager.dbModelManager();
                        int key_db = _zalvolinManager.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;	// Key used on the DB
                        _zalvolinManager = null;

                        int key_new = 1;//Key that the program use to manage records 

                        // The existing items and grid rows are cleared before any row is read. An
                        // exception partway through the file makes the catch put the earlier items back.
                        _loadTemplate.LoadtemplateItemList.Clear();
                        _sortedElementSource.Clear();

                        int rowIdx = 0;
                        StringBuilder ErrorBuilder = new StringBuilder();
                        //read list row
                        foreach (var row in data.data)
                        {
                            if (rowIdx > 0)
                            {
                                LoadTemplateItem loadTempItem = new LoadTemplateItem();

                                // Cells are read by position. A row with fewer than eight cells
                                // throws at the first missing index, and the catch restores the
                                // earlier items.
                                string itemName = row[0].ToString();

                                string lcName = row[1].ToString();
                                // Condition names match without regard to case, and the first
                                // match wins.
                                LoadCondition _lc = model.Collections.LoadConditions.Values.Where(o => o.Name.ToLower().Equals(lcName.ToLower())).FirstOrDefault();

                                if (_lc == null)
                                {
                                    ErrorBuilder.AppendLine("Check item name=" + itemName + ": LoadCondition=" + lcName + " is not recognized. Please insert a valid name");
                                    continue;
                                }

                                string loadDirection = row[3].ToString();
                                ElementLoadDirectionEnum idLoadDirection;

                                // The direction cell must hold an ElementLoadDirectionEnum member
                                // name with exact case, or a number, since Enum.TryParse accepts
                                // both.
                                if (!Enum.TryParse(loadDirection, out idLoadDirection))
                                {
                                    ErrorBuilder.AppendLine("Check item name=" + itemName + ": Direction=" + loadDirection + " is not recognized. Please insert a valid name");
                                    continue;
                                }

                                // Convert.ToSingle throws on a blank or non-numeric cell. The
                                // catch then ends the whole import and puts the earlier items back.
                                float loadValue = Convert.ToSingle(row[4]);
                                float Psi0 = Convert.ToSingle(row[5]);
                                float Psi1 = Convert.ToSingle(row[6]);
                                float Psi2 = Convert.ToSingle(row[7]);
                                bool IsProjected = false;

                                // The ninth column exists only for area load templates. For other
                                // purposes IsProjected stays false.
                                if (row.Count == 9)
                                {
                                    // Only the text yes, in any case, sets IsProjected; no, blank
                                    // or anything else leaves it false.
                                    IsProjected = (row[8].ToString().ToLower() == "yes") ? true : false;
                                }

                                //Use destination
                                string ueSdestination = row[2].ToString();
                                DestinazioneUsoEnum _useEnum = DestinazioneUsoEnum.User;
                                // The destination name is parsed only when the cell is non-empty
                                // and Psi0 is at least 1e-10. Otherwise, for example with Psi0 0
                                // or a blank cell, the item gets the User destination whatever the
                                // cell says.
                                if (ueSdestination != null && ueSdestination.Length > 0 && Psi0 >= 0.0000000001)
                                {
                                   
                                    if (!Enum.TryParse(ueSdestination, out _useEnum))
                                    {
                                        ErrorBuilder.AppendLine("Check item name=" + itemName + ": Use Destination=" + ueSdestination + " is not recognized. Please insert a valid name");
                                        continue;
                                    }
                                }

                                // Imported items are always typed Force, and their abscissa is 0
                                // and not normalized.
                                loadTempItem = new LoadTemplateItem
                                {
                                    Key = key_db,
                                    Chiave = key_new,
                                    Name = itemName,
                                    IdLoadTemplate = _loadTemplate.Key,
                                    IdLoadCondition = _lc.Id,
                                    IdTypeLoad = TypeLoadEnum.Force,
                                    IdUseDestination = (int)_useEnum,
                                    IdLoadDirection = (int)idLoadDirection,

                                    IsLoadAbscissaNormalized = false,

                                    LoadAbscissa = 0f,
                                    LoadValue = loadValue,

                                    Psi0 = Psi0,
                                    Psi1 = Psi1,
                                    Psi2 = Psi2,

                                    IsProjected = IsProjected
                                };

                                //Normalize values
                                if(_loadTemplate.PurposeType == PurposeTypeEnum.LineLoad)
                                {
                                    // Reverses the export scaling: a line value of 50 in the file
                                    // becomes 0.5. Point loads and other purposes are kept as
                                    // read.
                                    loadTempItem.LoadValue = loadTempItem.LoadValue / 100;
                                }
                                else if (_loadTemplate.PurposeType == PurposeTypeEnum.AreaLoad)
                                {
                                    loadTempItem.LoadValue = loadTempItem.LoadValue / 10000;
                                }
                                else if (_loadTemplate.PurposeType == PurposeTypeEnum.Gamma)
                                {
                                    loadTempItem.LoadValue = loadTempItem.LoadValue / 1000000;
                                }


                                _loadTemplate.LoadtemplateItemList.Add(loadTempItem.Chiave, loadTempItem);

                                Add_GridLoadTemplateItem_In_SortedElementSource(loadTempItem);

                                // The program key is only advanced for rows that were actually
                                // added, so the keys of imported items stay 1, 2, 3… without gaps.
                                // key_db advances with it, so each imported item has its own key.
                                key_new++;
                                key_db++;
                            }
                            rowIdx += 1;
                        }

                        RefreshBinding();

                        // Skipped rows are reported only after the accepted rows are shown.
                        if(ErrorBuilder.Length > 0)
                        {
                            System.Windows.MessageBox.Show(ErrorBuilder.ToString(), Software.NameHiStrA_Small, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        }
                    }
                    catch (Exception er)
                    {
                        // Puts back the items saved before the clear, in key order, and rebuilds
                        // their grid rows, so a failed import leaves the template's item list as
                        // it was.
                        _loadTemplate.LoadtemplateItemList.Clear();
                        _sortedElementSource.Clear();
                        foreach (var it in oldItems)
                        {
                            _loadTemplate.LoadtemplateItemList.Add(it.Key, it.Value);
                            Add_GridLoadTemplateItem_In_SortedElementSource(it.Value);
                        }
                        RefreshBinding();

                        string error = "Error! The file is in use by another process";
                        EventLoggerAndDebug.MessageBoxWindow.Show(error, Software.NameHiStrA,
                                                             MessageBoxButton.OK,
                                                             MessageBoxImage.Asterisk,
                                                             MessageBoxResult.OK, 0, 0);

                        Logger.Log("Error in GrapichsUserControl>SaveAsXls: " + error + ", " + er.Message, DebugLevel.Warning);
                    }
                }
            }
        }
    }
}
