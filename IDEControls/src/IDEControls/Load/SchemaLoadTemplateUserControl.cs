using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CommonIDEControls;
using EventLoggerAndDebug;
using IDEcontrols.Load;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects.Loads;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.Collections.Generic;

namespace IDEcontrols.Load
{
    /// <summary>
    /// UserControl for managing "Schema Load" templates, including paths and positions.
    /// </summary>
    public partial class SchemaLoadTemplateUserControl : System.Windows.Controls.UserControl
    {
        public delegate void NotifyUpdateComboAreaLoad(object sender, CommonIDEControls.Load.NotifyUpdateComboLoadTemplateEventArgs e);
        public event NotifyUpdateComboAreaLoad NotifyUpdateComboAreaLoadEventHandler;
        public delegate void NotifyUpdateComboLineLoad(object sender, CommonIDEControls.Load.NotifyUpdateComboLoadTemplateEventArgs e);
        public event NotifyUpdateComboLineLoad NotifyUpdateComboLineLoadEventHandler;

        // Stores the current model reference
        private ModelLibrary.Model _model;

        // The current "Schema" bridging object
        private ModelLibrary.Wizard.Bridge.Schema _schema;

        // Access to all templates in memory
        private SortedList<int, TemplateBase> _templates;

        // Track the current VehiclePath
        private VehiclePath _currentVehiclePath;

        // Helpers to locate cell in DataGrid for editing
        private int DataGridPositionsRowIndex;
        private int DataGridPositionsColIndex;

        // Flag to suspend events while loading/refreshing data
        private bool _suspendEvents;

        /// <summary>
        /// Constructor
        /// </summary>
        public SchemaLoadTemplateUserControl()
        {
            // Suspend events until data is loaded
            _suspendEvents = true;

            InitializeComponent();

            // Attach delegates for area load and line load
            this.NotifyUpdateComboAreaLoadEventHandler +=
                new NotifyUpdateComboAreaLoad(ComboAreaLoad.NotifyUpdateComboEventHandler);
            this.NotifyUpdateComboLineLoadEventHandler +=
                new NotifyUpdateComboLineLoad(ComboLineLoad.NotifyUpdateComboEventHandler);
        }

        /// <summary>
        /// Overload to init with class members.
        /// </summary>
        public void Init()
        {
            // Init re-runs with the stored schema, templates and model, for example after they
            // have been changed from outside.
            Init(ref _schema, ref _templates, ref _model);
        }

        /// <summary>
        /// Main initialization: sets up all the UI from a given Schema, templates, and Model.
        /// </summary>
        /// <param name="schemaTemplate">The Schema object (wizard bridging).</param>
        /// <param name="Templates">The sorted list of templates from the model.</param>
        /// <param name="model">The engineering model.</param>
        public void Init(ref ModelLibrary.Wizard.Bridge.Schema schemaTemplate, ref SortedList<int, TemplateBase> Templates, ref ModelLibrary.Model model)
        {
            this._templates = Templates;
            this._schema = schemaTemplate;
            this._model = model;

            // Show the name/description
            this.tBox01.Text = this._schema.Name;
            // The name is always read-only here; it is changed only through ChangeNameTemplate.
            this.tBox01.IsReadOnly = true;

            this.tBox02.Text = this._schema.Description;
            // Description, positions, coefficients and both grids follow the model lock.
            this.tBox02.IsReadOnly = this._model.IsLocked;

            // Radio button for uniform or worth-sections
            switch (this._schema.SchemaPosition)
            {
                case SchemaPositionEnum.EquallySpaced:
                    this.RadioButtonEquallySpaced.IsChecked = true;
                    break;
                case SchemaPositionEnum.WorthSections:
                    this.RadioButtonWorthSections.IsChecked = true;
                    break;
            }

            this.UnitsControlNumPositions.Value = this._schema.NumPositions;
            this.UnitsControlNumPositions.IsReadOnly = this._model.IsLocked;

            // Coeff inputs
            this.UnitsControlVehicleCoeff.Value = this._schema.VehicleCoeff;
            this.UnitsControlSerpeggioCoeff.Value = this._schema.SerpeggioCoeff;
            this.UnitsControlFrenaturaCoeff.Value = this._schema.FrenaturaCoeff;
            this.UnitsControlCentrifugaCoeff.Value = this._schema.CentrifugaCoeff;

            this.UnitsControlVehicleCoeff.IsReadOnly = this._model.IsLocked;
            this.UnitsControlSerpeggioCoeff.IsReadOnly = this._model.IsLocked;
            this.UnitsControlFrenaturaCoeff.IsReadOnly = this._model.IsLocked;
            this.UnitsControlCentrifugaCoeff.IsReadOnly = this._model.IsLocked;

            // Refresh the grids
            Refresh_DataGridPaths();
            Refresh_DataGridPositions();

            // Sync the combo boxes with the data
            InitComboBoxCoeff(ComboBoxVehicleLoads, this._schema.VehicleCoeffTypeData);
            InitComboBoxCoeff(ComboBoxBreakingAction, this._schema.FrenaturaCoeffTypeData);
            InitComboBoxCoeff(ComboBoxSwayingMotion, this._schema.SerpeggioCoeffTypeData);
            InitComboBoxCoeff(ComboBoxCentrifugalAction, this._schema.CentrifugaCoeffTypeData);

            // Resume events
            _suspendEvents = false;
        }

        /// <summary>
        /// Helper method to set up combo box for TypeDataEnum.
        /// </summary>
        private void InitComboBoxCoeff(ComboBox c, TypeDataEnum t)
        {
            TypeDataEnumList list = new TypeDataEnumList(false);
            string str = LimitStateMethods.getTypeDataToString(t);
            // If the string is not in the list, ndx is -1 and the combo is left with no selection.
            int ndx = list.IndexOf(str);

            c.ItemsSource = list;
            if (ndx != -1)
            {
                c.SelectedIndex = ndx;
            }
        }

        /// <summary>
        /// Helper to get the currently selected TypeData from a ComboBox.
        /// </summary>
        private TypeDataEnum getTypeData(ComboBox c)
        {
            TypeDataEnumList list = new TypeDataEnumList(false);
            // The list is built with the same argument as in InitComboBoxCoeff, so SelectedIndex
            // maps to the same entry.
            return LimitStateMethods.getTypeDataEnum(list[c.SelectedIndex]);
        }

        #region ComboBox events for coefficient (Vehicle, Breaking, Sway, Centrifugal)

        /// <summary>
        /// Event: The user selects a combination for coefficient "Vehicle Loads."
        /// Updates _schema and the enabled/disabled state of the associated coefficient units control.
        /// </summary>
        private void ComboBoxVehicleLoads_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _schema.VehicleCoeffTypeData = getTypeData((System.Windows.Controls.ComboBox)sender);

            // Only enable manual input if "UserDefined"
            UnitsControlVehicleCoeff.IsEnabled = (_schema.VehicleCoeffTypeData == TypeDataEnum.Number);
            // Any type other than UserDefined forces the coefficient to 1, overwriting the manual
            // value in both the control and the schema.
            if (_schema.VehicleCoeffTypeData != TypeDataEnum.Number)
            {
                UnitsControlVehicleCoeff.Value = 1.0f;
                _schema.VehicleCoeff = 1.0f;
            }
        }

        /// <summary>
        /// Event: The user selects a combination for coefficient "Breaking Action."
        /// </summary>
        private void ComboBoxBreakingAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _schema.FrenaturaCoeffTypeData = getTypeData((System.Windows.Controls.ComboBox)sender);

            UnitsControlFrenaturaCoeff.IsEnabled = (_schema.FrenaturaCoeffTypeData == TypeDataEnum.Number);
            if (_schema.FrenaturaCoeffTypeData != TypeDataEnum.Number)
            {
                UnitsControlFrenaturaCoeff.Value = 1.0f;
                _schema.FrenaturaCoeff = 1.0f;
            }
        }

        /// <summary>
        /// Event: The user selects a combination for coefficient "Swaying Motion."
        /// </summary>
        private void ComboBoxSwayingMotion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _schema.SerpeggioCoeffTypeData = getTypeData((System.Windows.Controls.ComboBox)sender);

            UnitsControlSerpeggioCoeff.IsEnabled = (_schema.SerpeggioCoeffTypeData == TypeDataEnum.Number);
            if (_schema.SerpeggioCoeffTypeData != TypeDataEnum.Number)
            {
                UnitsControlSerpeggioCoeff.Value = 1.0f;
                _schema.SerpeggioCoeff = 1.0f;
            }
        }

        /// <summary>
        /// Event: The user selects a combination for coefficient "Centrifugal Action."
        /// </summary>
        private void ComboBoxCentrifugalAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _schema.CentrifugaCoeffTypeData = getTypeData((System.Windows.Controls.ComboBox)sender);

            UnitsControlCentrifugaCoeff.IsEnabled = (_schema.CentrifugaCoeffTypeData == TypeDataEnum.Number);
            if (_schema.CentrifugaCoeffTypeData != TypeDataEnum.Number)
            {
                UnitsControlCentrifugaCoeff.Value = 1.0f;
                _schema.CentrifugaCoeff = 1.0f;
            }
        }
        #endregion

        /// <summary>
        /// Refresh the DataGridPaths with the Vehicle/AreaLoad/LineLoad info from the model.
        /// </summary>
        public void Refresh_DataGridPaths()
        {
            // Enrich path objects with display names from the loaded templates
            foreach (VehiclePath path in _schema.Paths.Values)
            {
                // Vehicle name
                if (_templates.ContainsKey(path.Vehicle))
                {
                    path.VehicleName = _templates[path.Vehicle].Name;
                }
                else
                {
                    // A key that is not found among the templates, such as an unassigned one, is
                    // shown as "none".
                    path.VehicleName = "none";
                }

                // Area load name
                if (_templates.ContainsKey(path.AreaLoad))
                {
                    path.AreaLoadName = _templates[path.AreaLoad].Name;
                }
                else
                {
                    path.AreaLoadName = "none";
                }

                // Line load name
                if (_templates.ContainsKey(path.LineLoad))
                {
                    path.LineLoadName = _templates[path.LineLoad].Name;
                }
                else
                {
                    path.LineLoadName = "none";
                }
            }

            // Force re-binding by giving null first
            DataGridPaths.ItemsSource = null;
            // ToList takes a snapshot, but its rows are the same VehiclePath objects held by the
            // schema.
            DataGridPaths.ItemsSource = _schema.Paths.Values.ToList();

            DataGridPaths.IsReadOnly = _model.IsLocked;
            DataGridPaths.IsEnabled = !_model.IsLocked;
        }

        /// <summary>
        /// When the user selects a row in the paths grid, we load corresponding templates
        /// into the area/line load combos.
        /// </summary>
        private void DataGridPaths_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem becomes null when the mouse wheel clears the selection; in that case
            // the combos are left unchanged.
            if (DataGridPaths.SelectedItem == null) return;

            VehiclePath vp = DataGridPaths.SelectedItem as VehiclePath;

            // Area Load combo
            var eA = new CommonIDEControls.Load.NotifyUpdateComboLoadTemplateEventArgs();
            eA.KeyTemplateSelected = vp.AreaLoad;
            eA.Templates = _templates;
            // Both events are subscribed in the constructor, so they are not null when raised
            // here.
            NotifyUpdateComboAreaLoadEventHandler(this, eA);

            // Line Load combo
            var eL = new CommonIDEControls.Load.NotifyUpdateComboLoadTemplateEventArgs();
            eL.KeyTemplateSelected = vp.LineLoad;
            eL.Templates = _templates;
            NotifyUpdateComboLineLoadEventHandler(this, eL);
        }

        /// <summary>
        /// Refresh the DataGridPositions for the new path/positions (columns).
        /// </summary>
        public void Refresh_DataGridPositions()
        {
            // Clear old columns
            DataGridPositions.Columns.Clear();

            // Build from the schema
            DataTable dt = _schema.GetPositionsAsDataTable();

            // Determine how many columns we have to add
            int wrkMax = dt.Columns.Count - 1;

            // Create the first column for "Position"
            DataGridTextColumn CX = new DataGridTextColumn();
            // The first column shows the "Position" column of the table.
            CX.Binding = new Binding("Position");
            CX.Header = "Position";
            DataGridPositions.Columns.Add(CX);
            CX = null;

            // Only paths with a vehicle assigned
            List<VehiclePath> lst = _schema.Paths.Values.Where(x => x.Vehicle > 0).ToList();

            // Build each subsequent column based on dt
            for (int j = 1; j <= wrkMax; j++)
            {
                CX = new DataGridTextColumn();
                CX.Binding = new Binding(dt.Columns[j].ColumnName);
                // Data-table columns after "Position" are assumed to follow the same order as the
                // paths that have a vehicle (Vehicle > 0). Column j is headed with the (j-1)-th
                // such path. Changing either filter without the other mislabels the columns.
                CX.Header = lst[j - 1].PathName + ", Abscissa [cm]";
                DataGridPositions.Columns.Add(CX);
                CX = null;
            }

            // Rebind
            DataGridPositions.ItemsSource = null;
            DataGridPositions.ItemsSource = dt.DefaultView;

            DataGridPositions.IsReadOnly = _model.IsLocked;
            DataGridPositions.IsEnabled = !_model.IsLocked;
        }

        /// <summary>
        /// Generic event for the UnitControl.
        /// </summary>
        private void UnitsControl_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Checkbox "Exclude area load in vehicle area" changed.
        /// </summary>
        private void CheckBoxExcludeAreaLoadInVehicleAreaTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // CurrentCell.Item is the row holding the clicked checkbox. The binding is OneWay, so
            // this handler is the only path that writes the value back to the schema.
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            System.Windows.Controls.CheckBox CB = sender as System.Windows.Controls.CheckBox;
            _schema.Paths[_currentVehiclePath.Key].excludeAreaLoadInVehicleArea = (bool)CB.IsChecked;
        }

        /// <summary>
        /// Checkbox "Exclude line load in vehicle area" changed.
        /// </summary>
        private void CheckBoxExcludeLineLoadInVehicleArea_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            System.Windows.Controls.CheckBox CB = sender as System.Windows.Controls.CheckBox;
            _schema.Paths[_currentVehiclePath.Key].excludeLineLoadInVehicleArea = (bool)CB.IsChecked;
        }

        /// <summary>
        /// Area Load L1 changed.
        /// </summary>
        private void UnitsControlAreaLoadL1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            _schema.Paths[_currentVehiclePath.Key].AreaLoadL1 = e.NewValue;
        }

        /// <summary>
        /// Area Load L2 changed.
        /// </summary>
        private void UnitsControlAreaLoadL2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            _schema.Paths[_currentVehiclePath.Key].AreaLoadL2 = e.NewValue;
        }

        /// <summary>
        /// Line Load L1 changed.
        /// </summary>
        private void UnitsControlLineLoadL1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            _schema.Paths[_currentVehiclePath.Key].LineLoadL1 = e.NewValue;
        }

        /// <summary>
        /// Line Load L2 changed.
        /// </summary>
        private void UnitsControlLineLoadL2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            _schema.Paths[_currentVehiclePath.Key].LineLoadL2 = e.NewValue;
        }

        /// <summary>
        /// Called by the parent form to rename the template in the UI.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _schema.Name = name;
            this.tBox01.Text = name;
        }

        /// <summary>
        /// Always reports the data as valid.
        /// </summary>
        public bool IsValidated()
        {
            return true;
        }

        /// <summary>
        /// Description changed by user.
        /// </summary>
        private void tBox02_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _schema.Description = this.tBox02.Text;
        }

        /// <summary>
        /// Handle beginning edit for typical "Paths" columns. Forbids editing the first column.
        /// </summary>
        private void dataGridPath_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)e.Row.Item;
            // The first column holds the path name and is never edited.
            if (e.Column.DisplayIndex == 0)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when the user picks a different vehicle from ComboVehicleLoad1 in DataGridPaths.
        /// </summary>
        private void ComboVehicleLoad1_LoadComboSelectionChange(object sender, ComboVehicleLoad.LoadComboBoxSelectionChangeEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            try
            {
                if (_currentVehiclePath != null && _schema.Paths.ContainsKey(_currentVehiclePath.Key))
                {
                    // The change is applied to the schema entry found by key, so the row object
                    // and the schema stay in sync even after the grid rebinds.
                    _schema.Paths[_currentVehiclePath.Key].Vehicle = e.NuovoValore.Key;
                    _schema.Paths[_currentVehiclePath.Key].VehicleName = e.NuovoValore.Name;

                    // Update the positions grid
                    this.UnitsControlNumPositions_ValueChanged(sender, null);
                    // The paths grid is refreshed after the change so its displayed names match
                    // the new keys.
                    Refresh_DataGridPaths();
                }
            }
            catch (Exception ex)
            {
                string strErrore = "Error in SchemaLoadTemplateUserControl>ComboVehicleLoad1_LoadComboSelectionChange: " + ex.Message;
                Logger.Log(ex, strErrore, EventLoggerAndDebug.DebugLevel.Message);
            }
        }

        /// <summary>
        /// Called when the user toggles "Vehicle pathway connected to the schema in the opposite direction."
        /// </summary>
        private void CheckBoxVehicleOppositeTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            try
            {
                if (_currentVehiclePath != null && _schema.Paths.ContainsKey(_currentVehiclePath.Key))
                {
                    _schema.Paths[_currentVehiclePath.Key].Opposite = ((System.Windows.Controls.CheckBox)sender).IsChecked.Value;

                    // Update the positions grid
                    this.UnitsControlNumPositions_ValueChanged(sender, null);
                    Refresh_DataGridPaths();
                }
            }
            catch (Exception ex)
            {
                string strErrore = "Error in SchemaLoadTemplateUserControl>CheckBoxVehicleOppositeTemplate_Click: " + ex.Message;
                Logger.Log(ex, strErrore, EventLoggerAndDebug.DebugLevel.Message);
            }
        }

        /// <summary>
        /// Called when the user changes the "Number of vehicles" for a path row.
        /// </summary>
        private void unitsControlNumVehicles_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            try
            {
                if (_currentVehiclePath != null && _schema.Paths.ContainsKey(_currentVehiclePath.Key))
                {
                    // Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                    _schema.Paths[_currentVehiclePath.Key].NumVehicles = Convert.ToInt32(((CommonIDEControls.CustomStandard.UnitsControl)sender).Value);

                    // Update the positions grid
                    this.UnitsControlNumPositions_ValueChanged(sender, null);
                    Refresh_DataGridPaths();
                }
            }
            catch (Exception ex)
            {
                string strErrore = "Error in SchemaLoadTemplateUserControl>unitsControlNumVehicles_ValueChanged: " + ex.Message;
                Logger.Log(ex, strErrore, EventLoggerAndDebug.DebugLevel.Message);
            }
        }

        private void ComboAreaLoad1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ComboAreaLoad1_LoadComboSelectionChange(object sender, ComboAreaLoad.LoadComboBoxSelectionChangeEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            try
            {
                if (_currentVehiclePath != null && _schema.Paths.ContainsKey(_currentVehiclePath.Key))
                {
                    _schema.Paths[_currentVehiclePath.Key].AreaLoad = e.NuovoValore.Key;
                    _schema.Paths[_currentVehiclePath.Key].AreaLoadName = e.NuovoValore.Name;
                    Refresh_DataGridPaths();
                }
            }
            catch (Exception ex)
            {
                string strErrore = "Error in SchemaLoadTemplateUserControl>ComboAreaLoad1_LoadComboSelectionChange: " + ex.Message;
                Logger.Log(ex, strErrore, EventLoggerAndDebug.DebugLevel.Message);
            }
        }

        private void ComboLineLoad1_LoadComboSelectionChange(object sender, ComboLineLoad.LoadComboBoxSelectionChangeEventArgs e)
        {
            _currentVehiclePath = (VehiclePath)this.DataGridPaths.CurrentCell.Item;
            try
            {
                if (_currentVehiclePath != null && _schema.Paths.ContainsKey(_currentVehiclePath.Key))
                {
                    _schema.Paths[_currentVehiclePath.Key].LineLoad = e.NuovoValore.Key;
                    _schema.Paths[_currentVehiclePath.Key].LineLoadName = e.NuovoValore.Name;
                    Refresh_DataGridPaths();
                }
            }
            catch (Exception ex)
            {
                string strErrore = "Error in SchemaLoadTemplateUserControl>ComboLineLoad1_LoadComboSelectionChange: " + ex.Message;
                Logger.Log(ex, strErrore, EventLoggerAndDebug.DebugLevel.Message);
            }
        }

        /// <summary>
        /// Clear any selection if the user scrolls.
        /// </summary>
        private void DataGridPaths_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolling clears the selection, which leaves the area and line load combos on the
            // last selected path.
            DataGridPaths.SelectedIndex = -1;
        }

        /// <summary>
        /// Restrict editing on column 0 for the positions grid.
        /// </summary>
        private void DataGridPositions_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            this.DataGridPositionsColIndex = e.Column.DisplayIndex;
            // The row index is stored because CellEditEnding needs it, and the row there is only a
            // container.
            this.DataGridPositionsRowIndex = DataGridPositions.ItemContainerGenerator.IndexFromContainer(e.Row);

            // The Position column cannot be edited; only the per-path abscissas can.
            if (e.Column.DisplayIndex == 0)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Stores what the user typed in the positions grid, if it is an integer.
        /// </summary>
        private void DataGridPositions_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            TextBox tb = e.EditingElement as TextBox;
            if (tb != null)
            {
                DataTable table = _schema.GetPositionsAsDataTable();
                int newValue;
                // Text that is not an integer is dropped, so the schema keeps its previous value
                // for that cell.
                if (Int32.TryParse(tb.Text, out newValue))
                {
                    // The row and column indexes come from DataGridPositions_BeginningEdit. The
                    // display index is used as the table column index, which holds only because
                    // Refresh_DataGridPositions adds "Position" first and then the table columns
                    // in table order. The table is rebuilt from the schema, one cell is changed,
                    // and the whole table is written back.
                    table.Rows[this.DataGridPositionsRowIndex][this.DataGridPositionsColIndex] = newValue;
                    _schema.SetPositionsFromDataTable(table);
                }
            }
        }

        /// <summary>
        /// Clear selection if user scrolls in the positions grid.
        /// </summary>
        private void DataGridPositions_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.DataGridPositions.SelectedIndex = -1;
        }

        /// <summary>
        /// When the user changes the # of positions along the path(s), re-calc them.
        /// </summary>
        private void UnitsControlNumPositions_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;
            
            // Convert.ToInt32 rounds the control value to the nearest integer, with halves going
            // to even.
            _schema.NumPositions = Convert.ToInt32(UnitsControlNumPositions.Value);
            UpdatePositions();
        }

        /// <summary>
        /// Radio Button to set positions as uniform distance.
        /// </summary>
        private void RadioButtonEquallySpaced_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _schema.SchemaPosition = SchemaPositionEnum.EquallySpaced;
            UpdatePositions();

            // After recomputation, an empty positions grid means no positions were produced, so
            // the user is warned.
            if (DataGridPositions.Items.Count == 0)
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Zero positions defined! Specify the number of positions.",
                    Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation,
                    System.Windows.MessageBoxResult.OK, 0, 0);
            }

            // The label is restored, since the worth-sections mode changes its meaning.
            LabelNumberOfPositions.Content = "Number of positions";
        }

        /// <summary>
        /// Radio Button for worth sections (e.g., positions at worthwhile locations).
        /// </summary>
        private void RadioButtonWorthSections_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            _schema.SchemaPosition = SchemaPositionEnum.WorthSections;
            UpdatePositions();

            // In this mode the number is added on top of the worth sections rather than being the
            // total.
            LabelNumberOfPositions.Content = "Additional number of positions";
        }

        /// <summary>
        /// Recomputes the positions based on the bridging Schema logic.
        /// </summary>
        private void UpdatePositions()
        {
            // UpdatePositions is reached from several handlers. The guard keeps it from
            // recomputing positions while Init is still filling the controls.
            if (_suspendEvents) return;

            // Get the bridge length from the model
            double L = Model.wizardBridge.getLenghtBridge();
            // This is the same Vehicle > 0 filter used for the position columns, so paths[i]
            // matches the i-th position column. The query is evaluated twice (Count and foreach)
            // and yields the same order both times.
            var activePaths = _schema.Paths.Values.Where(p => p.Vehicle > 0);

            float WorkVehLen = 0f;
            float WorkBurdLen = 0f;
            double[] paths = new double[activePaths.Count()];

            int i = 0;
            foreach (var p in activePaths)
            {
                // The template for p.Vehicle
                (_templates[p.Vehicle] as Objects.Loads.LoadTemplate).GetVehicleDimension(out WorkVehLen, out WorkBurdLen);
                // Each path occupies its vehicle length times its number of vehicles. For example,
                // a length of 1200 with 3 vehicles gives 3600.
                paths[i] = Convert.ToDouble(WorkVehLen * p.NumVehicles);
                i++;
            }

            // Abscissas of the worth sections
            List<double> depValues = Model.wizardBridge.getWorthAbscissaBridge();

            // Let the Schema set the default positions
            _schema.SetDefaultPositions(L, paths, depValues);

            // Update UI
            Refresh_DataGridPositions();
        }

        #region Coeff Control Events

        /// <summary>
        /// Coeff "Vehicle" user input changed.
        /// </summary>
        private void UnitsControlVehicleCoeff_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _schema.VehicleCoeff = ((CommonIDEControls.CustomStandard.UnitsControl)sender).Value;

            // A manually entered value switches the combo to "User Defined"
            InitComboBoxCoeff(ComboBoxVehicleLoads, TypeDataEnum.Number);
        }

        private void UnitsControlSerpeggioCoeff_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _schema.SerpeggioCoeff = ((CommonIDEControls.CustomStandard.UnitsControl)sender).Value;
            InitComboBoxCoeff(ComboBoxSwayingMotion, TypeDataEnum.Number);
        }

        private void UnitsControlFrenaturaCoeff_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _schema.FrenaturaCoeff = ((CommonIDEControls.CustomStandard.UnitsControl)sender).Value;
            InitComboBoxCoeff(ComboBoxBreakingAction, TypeDataEnum.Number);
        }

        private void UnitsControlCentrifugaCoeff_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            _schema.CentrifugaCoeff = ((CommonIDEControls.CustomStandard.UnitsControl)sender).Value;
            InitComboBoxCoeff(ComboBoxCentrifugalAction, TypeDataEnum.Number);
        }
        #endregion

        #region Grid Splitter
        /// <summary>
        /// Shows both rows (paths grid + positions grid) equally.
        /// </summary>
        private void buttonShowAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Equal star heights share the space between the two grids; NaN lets the paths grid
            // size to its row again.
            RowDefinitionVehiclePath.Height = new GridLength(1, GridUnitType.Star);
            RowDefinitionVehiclePositions.Height = new GridLength(1, GridUnitType.Star);
            this.DataGridPaths.Height = double.NaN;
        }

        /// <summary>
        /// Collapses the top row (paths grid) entirely so we only see positions grid.
        /// </summary>
        private void buttonShowOnly_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A zero star height together with zero grid height hides the paths grid completely.
            RowDefinitionVehiclePath.Height = new GridLength(0, GridUnitType.Star);
            RowDefinitionVehiclePositions.Height = new GridLength(1, GridUnitType.Star);
            this.DataGridPaths.Height = 0;
        }

        private void GridSplitter1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so it must be reset on MouseLeave.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollNS;
        }

        private void GridSplitter1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This restores the arrow cursor; if MouseLeave were not raised, the override would
            // stay in place.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
        #endregion
    }
}
