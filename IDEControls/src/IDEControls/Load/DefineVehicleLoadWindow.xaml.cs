/*
 * Edits one vehicle load template in a WPF user control. Init copies the template's header fields,
 * D values, dynamic coefficient and items into editors and a DataGrid, then sets up a preview
 * view. Each template item becomes a GridLoadTemplateItem row in _sortedElementSource, keyed by
 * Chiave just like the template's own LoadtemplateItemList, and the handlers write each edit into
 * both collections so they stay in step. RefreshBinding rebuilds the grid's item list from the
 * sorted rows and asks the preview to redraw. Add, copy, delete and Excel import change both
 * collections and then rebind; export writes the items to an xlsx sheet. When the model is locked,
 * the buttons, value editors and grid are disabled.
 */
using ModelLibrary;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UtilityLibrary;
using UtilityLibrary.Tipi;

namespace IDEcontrols.Load
{
    /// <summary>
    /// Logica di interazione per VehicleLoadTemplateUserControl.xaml
    /// </summary>
    [Serializable]
    public partial class VehicleLoadTemplateUserControl
    {
        //ATTRIBUTI
        private Model _model;
        /// <summary>
        /// The template being edited. The handlers write every edit straight into this object's
        /// fields and item list, with no separate save step in this control.
        /// </summary>
        private LoadTemplate _loadTemplate;
        /// <summary>
        /// List of all templates. Here it is only passed to the database manager to find the last
        /// item key, and handed to the QuickSet dialog.
        /// </summary>
        private SortedList<int, Objects.Template.TemplateBase> _listOfLoadTemplates;

        /// <summary>
        /// Taken from the model in Init. It is indexed by use-destination id to supply default Psi
        /// values and load values for new items.
        /// </summary>
        private SortedList<int, CombinationCoefficient> _CombinationCoefficients;
        /// <summary>
        /// Also taken from the model. It is looked up by IdLoadCondition for each row's LoadCond
        /// name, and passed to the load-condition combo when the grid selection changes.
        /// </summary>
        private SortedList<int, LoadCondition> _LoadConditions;

        /// <summary>
        /// Rebuilt by every RefreshBinding from _sortedElementSource and set as the grid's
        /// ItemsSource.
        /// </summary>
        private List<GridLoadTemplateItem> _gridElementSource = null;
        /// <summary>
        /// Holds one row per template item, keyed by the same Chiave as
        /// _loadTemplate.LoadtemplateItemList. Add, edit, delete and import update both, so a
        /// Chiave names the same item in each.
        /// </summary>
        private SortedList<int, GridLoadTemplateItem> _sortedElementSource = null;
        /// <summary>
        /// Row last picked in the grid. Copy and delete act on it and clear it afterwards.
        /// </summary>
        private GridLoadTemplateItem _gridloadItemSelected = null;
        /// <summary>
        /// Row whose cell is being edited, set by dataGrid_BeginningEdit. The load-condition combo,
        /// name and Psi handlers act only while it is set and its Chiave is still among the rows.
        /// </summary>
        private GridLoadTemplateItem _currentGridItemEditing = null;
        /// <summary>
        /// Preview drawing. Init creates a new one and adds it to previewGrid; it is told to Update
        /// after edits to values, D or the rows.
        /// </summary>
        public VehicleBridgeGraphicView _previewVehicleView = null;

        System.Data.DataRowView rowBeingEdited = null;

        /// <summary>
        /// Dimension handed to every row built by Add_GridLoadTemplateItem_In_SortedElementSource.
        /// Init sets it to Len3 before any row is built.
        /// </summary>
        UtilityLibrary.Tipi.DimensionalFigureEnum _dimension;
        /// <summary>
        /// While true, the description box and the D and dynamic-coefficient editors ignore their
        /// change events. Values that Init loads into those controls are therefore not written back
        /// into the template.
        /// </summary>
        private bool _suspendEvents;

        /// <summary>
        /// Events are suspended from before InitializeComponent until the end of Init, so change
        /// events raised while the XAML and Init fill the controls are ignored.
        /// </summary>
        public VehicleLoadTemplateUserControl()
        {
            _suspendEvents = true;
            this.InitializeComponent();

            _sortedElementSource = null;
            // Created here so the collection exists before Init runs; Init replaces it with a
            // fresh one. The subscription below gives the combo-update event a handler by the time
            // dataGrid_SelectionChanged raises it.
            _sortedElementSource = new SortedList<int, GridLoadTemplateItem>();

            //AGGIUNTO ANALISI
            this.NotifyUpdateComboLoadConditionEventHandler += new NotifyUpdateComboLoadCondition(CommonIDEControls.ComboLoadConditions.NotifyUpdateComboEventHandler);
        }

        /// <summary>
        /// Re-runs the full Init with the stored template, list and model. The three-argument Init
        /// must have run first; with no model stored, reading model.Collections throws.
        /// </summary>
        public void Init()
        {
            Init(ref _loadTemplate, ref _listOfLoadTemplates, ref _model);
        }

        /// <summary>
        /// Controllo QUICKSET visibile solo in assenza del Model, cioè quando viene usato in Cad e non in Analysis
        /// </summary>
        /// <param name="LoadTemplate"></param>
        /// <param name="ListOfLoadTemplates"></param>
        /// <param name="model"></param>
        public void Init(ref LoadTemplate LoadTemplate, ref SortedList<int, Objects.Template.TemplateBase> ListOfLoadTemplates, ref Model model)
        {
            // QuickSet is collapsed on every call, whatever the model.
            QuickSet.Visibility = Visibility.Collapsed;

            this._model = model;

            // These are the model's own collections. The row builder, GetLoadValue and the add
            // button read from them later.
            _CombinationCoefficients = model.Collections.CombinationCoefficients;
            _LoadConditions = model.Collections.LoadConditions;

            // Each call builds a new preview and adds it as one more child of previewGrid.
            _previewVehicleView = new VehicleBridgeGraphicView();

            previewGrid.Children.Add(_previewVehicleView);

            _loadTemplate = LoadTemplate;
            _listOfLoadTemplates = ListOfLoadTemplates;

            //INTESTAZIONE
            tBox01.Text = _loadTemplate.Name;
            // The name box is read-only; the name changes only through ChangeNameTemplate.
            tBox01.IsReadOnly = true;

            tBox02.Text = _loadTemplate.Description;
            // A locked model makes the description read-only and, below, disables the editing
            // buttons and the D and coefficient editors.
            tBox02.IsReadOnly = _model.IsLocked;

            addButton.IsEnabled = !_model.IsLocked;
            copyButton.IsEnabled = !_model.IsLocked;
            deleteButton.IsEnabled = !_model.IsLocked;
            exportBtn.IsEnabled = !_model.IsLocked;
            importBtn.IsEnabled = !_model.IsLocked;

            //GRID
            _dimension = DimensionalFigureEnum.Len3;
            // Rows are rebuilt from scratch, so a repeated Init (for example after QuickSet) does
            // not add a Chiave a second time, which SortedList.Add would reject.
            _sortedElementSource = null;
            _sortedElementSource = new SortedList<int, GridLoadTemplateItem>();

            // Items are visited in ascending key order of LoadtemplateItemList, and each becomes a
            // row under its Chiave.
            foreach (var it in _loadTemplate.LoadtemplateItemList.Values)
            {
                Add_GridLoadTemplateItem_In_SortedElementSource(it);
            }

            // D must hold at least four entries here. Each entry goes into its own editor, and the
            // matching ValueChanged handler writes edits back to the same index.
            unitsControld0.Value = _loadTemplate.D[0];
            unitsControld1.Value = _loadTemplate.D[1];
            unitsControld2.Value = _loadTemplate.D[2];
            unitsControld3.Value = _loadTemplate.D[3];

            unitsControlDynamicCoefficient.Value = _loadTemplate.DynamicCoefficient;
            unitsControld0.IsEnabled = !_model.IsLocked;
            unitsControld1.IsEnabled = !_model.IsLocked;
            unitsControld2.IsEnabled = !_model.IsLocked;
            unitsControld3.IsEnabled = !_model.IsLocked;
            unitsControlDynamicCoefficient.IsEnabled = !_model.IsLocked;

            _previewVehicleView.d = _loadTemplate.D;
            _previewVehicleView.VehicleName = _loadTemplate.Name;
            _previewVehicleView.SetVehicle(_sortedElementSource);

            // Binding happens while events are still suspended, so filling the grid and editors
            // does not trigger write-backs.
            RefreshBinding();
            _previewVehicleView.Update();

            // From here on the change handlers write into the template.
            _suspendEvents = false;
        }

        /// <summary>
        /// Builds one grid row from a template item and adds it under the item's Chiave. The item's
        /// IdLoadCondition must exist in _LoadConditions; otherwise the indexer throws
        /// KeyNotFoundException before any row is added.
        /// </summary>
        private void Add_GridLoadTemplateItem_In_SortedElementSource(LoadTemplateItem it)
        {
            LoadCondition lc = _LoadConditions[it.IdLoadCondition];

            // Id carries the item's Key, while Chiave is the key shared with the template's list.
            // The load-condition combo is enabled only for IdLoadCondition 5, the id the add
            // button gives new items. The projected flag is editable for every load type except
            // Fill.
            GridLoadTemplateItem gitem = new GridLoadTemplateItem()
            {
                Id = it.Key,
                Chiave = it.Chiave,
                Name = it.Name,
                IsLoadValueEditable = !_model.IsLocked,
                ArePsiEditable = false,
                IsComboDestinationEnable = (it.IdLoadCondition == 5),//Id Only accidental condition is editable
                X = it.X,
                Y = it.Y,
                W = it.Width,
                L = it.Length,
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
                Dimension = _dimension,
                DirX = it.DirX,
                DirY = it.DirY,
                DirZ = it.DirZ,
                IsProjected = it.IsProjected,
                IsProjectedEditable = (it.IdTypeLoad != TypeLoadEnum.Fill)
            };

            // Every row shows use destination 20 with an empty label, whatever the item's own
            // IdUseDestination holds.
            int Iarea = 20;//DestinazioneUsoEnum.User
            gitem.IdUseDestination = Iarea;
            gitem.UseDestination = "";

            //PURPOSE COEFFICIENTS
            gitem.ArePsiEditable = !_model.IsLocked;

            // This follows the line that overrides the initializer's false, so the Psi cells
            // follow the lock. A negative Psi shows as an empty cell and any other value as its
            // ToString text: Psi0 = -1 gives "", and Psi0 = 0.6 gives "0.6" in a culture with a
            // dot separator.
            if (it.Psi0 < 0)
            {
                gitem.Psi0 = "";
            }
            else
            {
                gitem.Psi0 = it.Psi0.ToString();
            }

            if (it.Psi1 < 0)
            {
                gitem.Psi1 = "";
            }
            else
            {
                gitem.Psi1 = it.Psi1.ToString();
            }

            if (it.Psi2 < 0)
            {
                gitem.Psi2 = "";
            }
            else
            {
                gitem.Psi2 = it.Psi2.ToString();
            }

            // A Chiave already present makes SortedList.Add throw ArgumentException, and the row
            // is not added.
            _sortedElementSource.Add(gitem.Chiave, gitem);
        }

        /// <summary>
        /// Copies the rows into a new list in ascending Chiave order and binds it, then redraws the
        /// preview. GridLoadTemplateItem has no change notification, so handlers that change a
        /// displayed label (load condition, direction) call this to make the grid read the rows
        /// again.
        /// </summary>
        public void RefreshBinding()
        {
            _gridElementSource = null;
            _gridElementSource = new List<GridLoadTemplateItem>();

            foreach (var i in _sortedElementSource)
            {
                _gridElementSource.Add(i.Value);
            }

            // Assigning a new list instance makes the grid drop its old rows and read every
            // property afresh.
            dataGrid.ItemsSource = _gridElementSource;
            dataGrid.AutoGenerateColumns = false;
            dataGrid.CanUserDeleteRows = true;
            dataGrid.CanUserReorderColumns = false;
            dataGrid.CanUserSortColumns = false;
            dataGrid.IsManipulationEnabled = false;
            dataGrid.CanUserAddRows = false;
            dataGrid.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            dataGrid.ColumnWidth = 120;
            // A locked model makes the grid both read-only and disabled.
            dataGrid.IsReadOnly = _model.IsLocked;
            dataGrid.IsEnabled = !_model.IsLocked;

            _previewVehicleView.Update();
        }

        /// <summary>
        /// Updates the template and the name box. The preview keeps the name it got in Init until
        /// Init runs again.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _loadTemplate.Name = name;
            tBox01.Text = name;
        }

        //---------------- eventhandler del gestore
        public bool IsValidated()
        {
            // Accepts every time; no check is made on the grid or the editors.
            return true;
        }

        //---------------- eventhandler dei pulsanti e delle caselle di testo
        private void tBox02_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Skipped while Init fills the box, so loading a description does not write it back.
            if (_suspendEvents) return;
            _loadTemplate.Description = tBox02.Text;
        }



        //-----------------------DATAGRID-------------------------

        private void dataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolling clears the selection and the row being edited. After that, the name, Psi
            // and load-condition handlers ignore input until a new cell edit begins, while the
            // units and check-box handlers read CurrentItem instead.
            dataGrid.SelectedIndex = -1;
            _currentGridItemEditing = null;
        }

        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Commits the stored DataRowView edit, if there is one, before the current cell moves.
            if (rowBeingEdited != null)
            {
                rowBeingEdited.EndEdit();
            }

            var currentCell = dataGrid.CurrentCell;
            var column = currentCell.Column;
        }

        private void dataGrid_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            try
            {
                // A row item that is not a GridLoadTemplateItem throws InvalidCastException; the
                // catch then clears the tracking fields and cancels the edit. A null item casts
                // without error.
                _currentGridItemEditing = (GridLoadTemplateItem)e.Row.Item;
            }
            catch (Exception)
            {
                _currentGridItemEditing = null;
                rowBeingEdited = null;
                e.Cancel = true;
            }
        }

        //VEHICLE
        private void dataGrid_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {

                // Values are already written by the cell templates' own handlers, so ending an
                // edit only redraws the preview. A failing redraw is logged and the edit is
                // cancelled.
                _previewVehicleView.Update();
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, level: EventLoggerAndDebug.DebugLevel.Level0);
                rowBeingEdited = null;
                e.Cancel = true;
                return;
            }

        }

        private void dataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // With no current item, the previous selection is kept for copy and delete.
                if (dataGrid.CurrentItem == null) return;

                _gridloadItemSelected = null;
                _gridloadItemSelected = new GridLoadTemplateItem();

                // This row becomes the target of copy and delete.
                _gridloadItemSelected = (GridLoadTemplateItem)dataGrid.CurrentItem;

                //AGGIUNTO ANALISI
                CommonIDEControls.Load.NotifyUpdateComboLoadConditionEventArgs ex = new CommonIDEControls.Load.NotifyUpdateComboLoadConditionEventArgs();

                // The event carries the selected row's load-condition id and all load conditions,
                // so the subscribed combo handler can show that row's condition.
                ex.KeyLoadConditionSelected = _gridloadItemSelected.IdLoadCondition;
                ex.LoadConditions = _LoadConditions;
                NotifyUpdateComboLoadConditionEventHandler(this, ex);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }


        //--------------GRID ELEMENT-----------------


        private void ComboBoxLoadConditionInsideGrid_SelectionChange(object sender, CommonIDEControls.ComboLoadConditions.LoadComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                // Both the row and the template item get the new condition id, but only the row
                // stores the display text.
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    _sortedElementSource[_currentGridItemEditing.Chiave].IdLoadCondition = e.NuovoValore.IdLoadCond;
                    _sortedElementSource[_currentGridItemEditing.Chiave].LoadCond = e.NuovoValore.LoadStringa;

                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IdLoadCondition = e.NuovoValore.IdLoadCond;

                    // Rebinding is needed because the row cannot tell the grid that LoadCond
                    // changed.
                    RefreshBinding();
                }
            }
            catch (Exception ex)
            {
                string msg = "Error in LoadTemplateUserControl>ComboBoxLoadConditionInsideGrid_SelectionChange: " + ex.Message;
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }

        private void TextBoxEditingNameTemplate_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    // The name goes into the row and the item on every keystroke. No rebind is
                    // done, since the text box already shows the text.
                    _sortedElementSource[_currentGridItemEditing.Chiave].Name = (sender as System.Windows.Controls.TextBox).Text;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Name = (sender as System.Windows.Controls.TextBox).Text;
                }
            }
            catch (Exception ex)
            {
                string msg = "Error in LoadTemplateUserControl>TextBoxEditingNameTemplate_TextChanged: " + ex.Message;
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }

        private void UnitsControl_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            try
            {
                // Unlike the text handlers, this takes the row from CurrentItem, so it works even
                // when no BeginningEdit stored one. A null CurrentItem casts to null, and then
                // nothing is written.
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;

                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    // The editor's Name picks the field; the row's L and W map to the item's
                    // Length and Width. An unrecognised name writes nothing, but the preview is
                    // still updated.
                    switch ((sender as CommonIDEControls.CustomStandard.UnitsControl).Name)
                    {
                        case "UnitsControlX":
                            _sortedElementSource[_currentGridItemEditing.Chiave].X = e.NewValue;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].X = e.NewValue;
                            break;
                        case "UnitsControlY":
                            _sortedElementSource[_currentGridItemEditing.Chiave].Y = e.NewValue;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Y = e.NewValue;
                            break;
                        case "UnitsControlL":
                            _sortedElementSource[_currentGridItemEditing.Chiave].L = e.NewValue;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Length = e.NewValue;
                            break;
                        case "UnitsControlW":
                            _sortedElementSource[_currentGridItemEditing.Chiave].W = e.NewValue;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Width = e.NewValue;
                            break;
                        case "UnitsControlLoadValue":
                            _sortedElementSource[_currentGridItemEditing.Chiave].LoadValue = e.NewValue;
                            _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].LoadValue = e.NewValue;
                            break;
                    }
                    _previewVehicleView.Update();
                }
            }
            catch (Exception ex)
            {
                string msg = "Error in LoadTemplateUserControl>UnitsControlLoadValue_ValueChanged: " + ex.Message;
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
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

        private void CheckBoxIsProjected_checkedChanged(object sender)
        {
            try
            {
                // The row comes from CurrentItem, as in UnitsControl_ValueChanged.
                _currentGridItemEditing = (GridLoadTemplateItem)dataGrid.CurrentItem;

                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    // IsChecked.Value throws InvalidOperationException when the state is null
                    // (indeterminate); the catch logs it and nothing is written.
                    bool val = (sender as System.Windows.Controls.CheckBox).IsChecked.Value;
                    _sortedElementSource[_currentGridItemEditing.Chiave].IsProjected = val;
                    _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].IsProjected = val;
                }
            }
            catch (Exception ex)
            {
                string msg = "Error in LoadTemplateUserControl>CheckBoxIsProjected_Checked: " + ex.Message;
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }


        private void TextBoxPsi0_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float num = 0;
                    // The text is parsed with the current culture on every change. On success, the
                    // row keeps the typed text and the item gets the number. For example, typing
                    // "-1" stores -1, which the next Init shows as an empty cell. On failure,
                    // including an emptied box, an error message is shown and neither value
                    // changes.
                    if (float.TryParse((sender as System.Windows.Controls.TextBox).Text, out num))
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi0 = (sender as System.Windows.Controls.TextBox).Text;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi0 = num;
                    }
                    else
                    {
                        CustomConverter.MessageErrorInsertValueNumber();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "Error in LoadTemplateUserControl>TextBoxPsi0_TextChanged: " + ex.Message;
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }

        private void TextBoxPsi1_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float num = 0;
                    // Same parsing and two-way update as TextBoxPsi0_TextChanged, applied to Psi1.
                    if (float.TryParse((sender as System.Windows.Controls.TextBox).Text, out num))
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi1 = (sender as System.Windows.Controls.TextBox).Text;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi1 = num;
                    }
                    else
                    {
                        CustomConverter.MessageErrorInsertValueNumber();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "Error in LoadTemplateUserControl>TextBoxPsi1_TextChanged: " + ex.Message;
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }

        private void TextBoxPsi2_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if (_currentGridItemEditing != null && _sortedElementSource.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    float num = 0;
                    // Same parsing and two-way update as TextBoxPsi0_TextChanged, applied to Psi2.
                    if (float.TryParse((sender as System.Windows.Controls.TextBox).Text, out num))
                    {
                        _sortedElementSource[_currentGridItemEditing.Chiave].Psi2 = (sender as System.Windows.Controls.TextBox).Text;
                        _loadTemplate.LoadtemplateItemList[_currentGridItemEditing.Chiave].Psi2 = num;
                    }
                    else
                    {
                        CustomConverter.MessageErrorInsertValueNumber();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "Error in LoadTemplateUserControl>TextBoxPsi2_TextChanged: " + ex.Message;
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }

        /// <summary>
        /// Picks the area, line or point value of the combination coefficient with this id,
        /// according to the purpose type; any other purpose type gives 0. An id missing from
        /// _CombinationCoefficients throws KeyNotFoundException.
        /// </summary>
        private float GetLoadValue(PurposeTypeEnum PurposeType, int IdUseDestination)
        {
            float LoadValue = 0;

            switch (PurposeType)
            {
                case PurposeTypeEnum.AreaLoad:
                    LoadValue = _CombinationCoefficients[IdUseDestination].LoadAreaValue;
                    break;
                case PurposeTypeEnum.LineLoad:
                    LoadValue = _CombinationCoefficients[IdUseDestination].LoadLineValue;
                    break;
                case PurposeTypeEnum.PointLoad:
                    LoadValue = _CombinationCoefficients[IdUseDestination].LoadPointValue;
                    break;
                default:
                    break;
            }

            return LoadValue;
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            DBModelManager.dbModelManager dbManager = new DBModelManager.dbModelManager();

            // The new Key is one past the last item key the database manager finds across all
            // templates.
            int key = dbManager.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;
            dbManager = null;

            DestinazioneUsoEnum DefaultLoadUsage = DestinazioneUsoEnum.User;
            int IdDefaultLoadUsage = (int)(DefaultLoadUsage);

            // Default Psi values and load value come from the coefficient entry for
            // DestinazioneUsoEnum.User, so that entry must exist in the model.
            float psi0 = _CombinationCoefficients[IdDefaultLoadUsage].Psi0;
            float psi1 = _CombinationCoefficients[IdDefaultLoadUsage].Psi1;
            float psi2 = _CombinationCoefficients[IdDefaultLoadUsage].Psi2;

            float Lv = GetLoadValue(_loadTemplate.PurposeType, IdDefaultLoadUsage);

            // Chiave is one past the largest existing key, or 1 for an empty list: keys 1, 2 and 5
            // give 6. The name uses the count plus one instead, so the same list gives name "4";
            // names and Chiave values can differ after deletes.
            int CH = 1;
            if (_loadTemplate.LoadtemplateItemList.Count > 0)
                CH = CH + _loadTemplate.LoadtemplateItemList.Keys.Max();

            int No = _loadTemplate.LoadtemplateItemList.Count + 1;
            LoadTemplateItem newLoadItem = new LoadTemplateItem()
            {
                Key = key,
                Chiave = CH,
                Name = No.ToString(),
                Description = "Load N." + No.ToString(),
                IdLoadTemplate = _loadTemplate.Key,
                IdLoadCondition = 5,
                IdTypeLoad = TypeLoadEnum.Force,
                IdUseDestination = (int)(DefaultLoadUsage),
                IdLoadDirection = (int)ElementLoadDirectionEnum.GlobalX,//default
                DirX = 0,
                DirY = 0,
                DirZ = -1,
                IsLoadAbscissaNormalized = false,
                LoadAbscissa = 0,
                LoadValue = Lv,
                Psi0 = psi0,
                Psi1 = psi1,
                Psi2 = psi2,
                IsProjected = true
            };

            // The item goes into the template first, then a row is built from it under the same
            // Chiave, so both lists stay keyed alike.
            _loadTemplate.LoadtemplateItemList.Add(newLoadItem.Chiave, newLoadItem);

            Add_GridLoadTemplateItem_In_SortedElementSource(newLoadItem);
            RefreshBinding();
        }

        private void copyButton_Click(object sender, RoutedEventArgs e)
        {
            CopyElementFromGrid();
        }

        /// <summary>
        /// Duplicates the selected item under a new Chiave, one past the largest in the grid, and
        /// names it with that number. The clone is taken before Chiave and Name change, so the
        /// original item is left as it was. Key is taken as one past the last key across all
        /// templates, and the other fields that are not reset come over from the original as they
        /// are. The selection is cleared afterwards, so a second copy
        /// needs a new selection.
        /// </summary>
        public void CopyElementFromGrid()
        {
            if (_gridloadItemSelected != null)
            {
                if (_sortedElementSource.ContainsKey(_gridloadItemSelected.Chiave))
                {
                    LoadTemplateItem originalItem = _loadTemplate.LoadtemplateItemList[_gridloadItemSelected.Chiave];
                    originalItem = ModelManagement.ObjectCopier.Clone(originalItem);
                    DBModelManager.dbModelManager dbManager = new DBModelManager.dbModelManager();
                    originalItem.Key = dbManager.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;
                    // With grid keys 1, 3 and 4, the copy gets Chiave 5 and name "5".
                    int newKey = _sortedElementSource.Keys.Max() + 1;
                    originalItem.Chiave = newKey;
                    originalItem.Name = newKey.ToString();
                    _loadTemplate.LoadtemplateItemList.Add(originalItem.Chiave, originalItem);

                    Add_GridLoadTemplateItem_In_SortedElementSource(originalItem);
                    RefreshBinding();
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("Error in LoadTemplateUserControl>DeleteElementFromGrid: _gridloadItemSelected.Key = " + _gridloadItemSelected.Chiave.ToString() + " not found",
                        level: EventLoggerAndDebug.DebugLevel.Level0);

                }

                _gridloadItemSelected = null;

            }
            else
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Unable to copy: select an item in order to make a copy",
                        Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, 0, 0);
            }
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteElementFromGrid();
        }

        public void DeleteElementFromGrid()
        {
            if (_gridloadItemSelected != null)
            {
                if (_sortedElementSource.ContainsKey(_gridloadItemSelected.Chiave))
                {
                    // The row and the item are removed by the same Chiave. Remaining items keep
                    // their Chiave, so deleting the largest lets the next add reuse it: deleting 3
                    // from 1, 2, 3 gives the next added item Chiave 3.
                    _sortedElementSource.Remove(_gridloadItemSelected.Chiave);
                    _loadTemplate.LoadtemplateItemList.Remove(_gridloadItemSelected.Chiave);
                    RefreshBinding();
                }
                else
                {
                    EventLoggerAndDebug.Logger.Log("Error in LoadTemplateUserControl>DeleteElementFromGrid: _gridloadItemSelected.Key = " + _gridloadItemSelected.Chiave.ToString() + " not found",
                        level: EventLoggerAndDebug.DebugLevel.Level0);

                }

                // Cleared whether or not the key was found, so each delete needs a fresh
                // selection.
                _gridloadItemSelected = null;
            }
            else
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Unable to delete: select an item in order to make a deletion",
                        Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, 0, 0);
            }
        }


        /// <summary>
        /// Drops the template reference and all rows, then binds the empty list; the model,
        /// coefficients and preview are kept. Init must run again before the template can be
        /// edited.
        /// </summary>
        public void NotifyResetDefineLoadWindow(object sender, EventArgs ee)
        {
            _loadTemplate = null;

            if (_sortedElementSource != null) _sortedElementSource.Clear();

            RefreshBinding();
        }


        private void checkBoxSelfWeight_Checked(object sender, RoutedEventArgs e)
        {
            // Sets the template flag directly; the preview is not redrawn.
            _loadTemplate.SelfWeight = true;
        }

        private void checkBoxSelfWeight_Unchecked(object sender, RoutedEventArgs e)
        {
            _loadTemplate.SelfWeight = false;
        }

        private void unitsControld0_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            // Each D editor writes back to the index it was loaded from in Init, then redraws the
            // preview. The d1 to d3 handlers below follow the same pattern.
            _loadTemplate.D[0] = unitsControld0.Value;

            _previewVehicleView.Update();
        }

        private void unitsControld1_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _loadTemplate.D[1] = unitsControld1.Value;

            _previewVehicleView.Update();
        }

        private void unitsControld2_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _loadTemplate.D[2] = unitsControld2.Value;

            _previewVehicleView.Update();
        }

        private void unitsControld3_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            _loadTemplate.D[3] = unitsControld3.Value;

            _previewVehicleView.Update();
        }

        private void unitsControlDynamicCoefficient_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents) return;

            // Same pattern for the dynamic coefficient: write back, then redraw.
            _loadTemplate.DynamicCoefficient = unitsControlDynamicCoefficient.Value;

            _previewVehicleView.Update();
        }

        /// <summary>
        /// Returns the cell at a row and column index, or null when the row has no container. If
        /// the cell is virtualized, the column is scrolled into view and the lookup is tried once
        /// more, which can still give null.
        /// </summary>
        public System.Windows.Controls.DataGridCell GetCell(int row, int column)
        {
            var rowContainer = GetRow(row);

            if (rowContainer != null)
            {
                // The cells presenter is found by a depth-first search of the row's visual tree.
                var presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                var cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        public System.Windows.Controls.DataGridRow GetRow(int index)
        {
            // ContainerFromIndex gives null for a virtualized row. The grid then lays out, scrolls
            // the item into view and asks again. An index outside Items throws.
            var row = (System.Windows.Controls.DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // may be virtualized, bring into view and try again
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (System.Windows.Controls.DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }


        /// <summary>
        /// Depth-first search that checks each child and then its subtree before moving to the next
        /// sibling. Returns the first match of type T, or null when there is none.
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
        /// Re-runs InitializeComponent and UpdateLayout on the load-condition combo that was
        /// clicked. A sender of another type makes the cast throw.
        /// </summary>
        private void Trigger_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((CommonIDEControls.ComboLoadConditions)sender).InitializeComponent();
            ((CommonIDEControls.ComboLoadConditions)sender).UpdateLayout();
        }

        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between a 0.7/0.3 split of rows 0 and 2 and giving row 2 all the space. A
            // row-0 star value of exactly 1, which ButtonDown sets when it collapses row 2,
            // restores the split; otherwise row 0 and the grid drop to zero height.
            if (superGrid.RowDefinitions[0].Height.Value == 1)
            {
                superGrid.RowDefinitions[0].Height = new GridLength(0.7, GridUnitType.Star);
                superGrid.RowDefinitions[2].Height = new GridLength(0.3, GridUnitType.Star);
                // Uses superGrid's ActualHeight from before the new rows are laid out: 500 gives a
                // grid height of 490.
                dataGrid.Height = superGrid.ActualHeight * 0.98f;


            }
            else
            {
                superGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Star);
                superGrid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                dataGrid.Height = 0;
            }


        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {

            // Mirror of ButtonUp: a row-2 star value of 1 (set by ButtonUp's collapse) restores
            // the split with the grid at 70% of superGrid's height. Otherwise row 2 collapses and
            // the grid takes 98%; for example, 400 gives 392.
            if (superGrid.RowDefinitions[2].Height.Value == 1)
            {
                superGrid.RowDefinitions[2].Height = new GridLength(0.3, GridUnitType.Star);
                superGrid.RowDefinitions[0].Height = new GridLength(0.7, GridUnitType.Star);
                dataGrid.Height = superGrid.ActualHeight * 0.7f;
            }
            else
            {
                superGrid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
                superGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                dataGrid.Height = superGrid.ActualHeight * 0.98f;
            }

        }

        private void CheckBoxXSymmetry_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckBoxYSymmetry_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Shows the QuickSet dialog modally on the same template and list, then re-runs Init so
        /// the editors, rows and preview show what the dialog changed, whether or not it was
        /// confirmed.
        /// </summary>
        private void QuickSet_Click(object sender, RoutedEventArgs e)
        {

            IDEcontrols.Template.Load.QuickSetVehicleLoad templateBaseWindow = new IDEcontrols.Template.Load.QuickSetVehicleLoad(ref _loadTemplate, _listOfLoadTemplates);
            templateBaseWindow.ShowDialog();

            Init(ref _loadTemplate, ref _listOfLoadTemplates, ref _model);

        }

        private void GridSplitter1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application until it is changed; leaving the
            // splitter sets it to Arrow.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollNS;
        }

        private void GridSplitter1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void comboBoxLoadDirectionInsideGrid_SelectionChange(object sender, CommonIDEControls.ComboLoadDirection.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                // The guard only checks that Chiave is not negative, so a Chiave missing from the
                // rows makes the indexer throw and the catch logs it. The new direction id goes
                // into the row and the item, the text only into the row, and then the grid rebinds
                // to show it.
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
                string msg = "Error in LoadTemplateUserControl>comboBoxLoadDirectionInsideGrid_SelectionChange: ";
                EventLoggerAndDebug.Logger.Log(ex, msg, level: EventLoggerAndDebug.DebugLevel.Level0);
                return;
            }
        }

        /// <summary>
        /// Writes a header row and one row per template item, in ascending Chiave order, into an
        /// xlsx file the user names, using the template name as the sheet name. The eleven columns
        /// are in the order importBtn_Click reads them, and the condition name and direction text
        /// are the forms import matches on.
        /// </summary>
        private void exportBtn_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.SaveFileDialog dlgSaveXls = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = "Excel files (*.xlsx)|*.xlsx",
                Title = "Save an Excel xlsx File",
                RestoreDirectory = true
            })
            {
                // The dialog opens in the folder of the file of the model from the model property,
                // or in the user's Personal folder when there is no model or no file path.
                if (model != null && model.UserFilePathAndName != "")
                {
                    dlgSaveXls.InitialDirectory = System.IO.Path.GetDirectoryName(model.UserFilePathAndName);
                }
                else
                {
                    dlgSaveXls.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }

                if (dlgSaveXls.ShowDialog() == System.Windows.Forms.DialogResult.OK && dlgSaveXls.FileName != "")
                {
                    try
                    {
                        ExcelLibrary.Excel.ExcelManager.ExcelData excelData = new ExcelLibrary.Excel.ExcelManager.ExcelData();
                        var line = new List<object>();
                        excelData.data.Add(line);
                        // Values are written as stored; no unit conversion is applied in this
                        // method.
                        line.Add("Name");
                        line.Add("LoadCondition");
                        line.Add("Direction");
                        line.Add("X [cm]");
                        line.Add("Y [cm]");
                        line.Add("Length [cm]");
                        line.Add("Width [cm]");
                        line.Add("Load Value [kN]");
                        line.Add("Psi0");
                        line.Add("Psi1");
                        line.Add("Psi2");

                        foreach (var loadtplItem in _loadTemplate.LoadtemplateItemList.Values)
                        {
                            line = new List<object>();
                            excelData.data.Add(line);
                            line.Add(loadtplItem.Name);
                            line.Add(loadtplItem.LoadCondition.Name);
                            line.Add(loadtplItem.LoadDirection.ToString());
                            line.Add(loadtplItem.X);
                            line.Add(loadtplItem.Y);
                            line.Add(loadtplItem.Length);
                            line.Add(loadtplItem.Width);
                            line.Add(loadtplItem.LoadValue);
                            line.Add(loadtplItem.Psi0);
                            line.Add(loadtplItem.Psi1);
                            line.Add(loadtplItem.Psi2);
                        }

                        ExcelLibrary.Excel.ExcelManager.writeXLS(dlgSaveXls.FileName, _loadTemplate.Name, excelData);
                    }
                    catch (Exception ex)
                    {
                        // Every exception from building or writing the sheet shows this message
                        // and is logged at Level1.
                        string msgE = "Error! The file is in use by another process";
                        EventLoggerAndDebug.MessageBoxWindow.Show(msgE, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0, 0);
                        EventLoggerAndDebug.Logger.Log("Error in GrapichsUserControl>SaveAsXls: " + msgE + ", " + ex.Message,
                                                level: EventLoggerAndDebug.DebugLevel.Level1);

                    }
                }
            }
        }

        /// <summary>
        /// Singleton model from Model.GetIstance, used by export and import; the rest of the
        /// control uses the _model field set in Init.
        /// </summary>
        private Model model
        {
            get { return Model.GetIstance(); }
        }

        /// <summary>
        /// Replaces all template items with the rows of a chosen xlsx file. The first row is a
        /// header; each later row must hold, in columns 0 to 10, the name, load condition name,
        /// direction, four size values, load value and Psi0 to Psi2, as exportBtn_Click writes
        /// them. Rows with an unknown condition or direction are skipped and listed in a warning.
        /// </summary>
        private void importBtn_Click(object sender, RoutedEventArgs e)
        {
            // The "c:\\" start folder set below is replaced by the if/else branch in both cases.
            using (System.Windows.Forms.OpenFileDialog dlgSaveXls = new System.Windows.Forms.OpenFileDialog())
            {
                dlgSaveXls.InitialDirectory = "c:\\";
                dlgSaveXls.Filter = "Excel files (*.xlsx)|*.xlsx";
                dlgSaveXls.RestoreDirectory = true;

                if (model != null && model.UserFilePathAndName != "")
                {
                    dlgSaveXls.InitialDirectory = System.IO.Path.GetDirectoryName(model.UserFilePathAndName);
                }
                else
                {
                    dlgSaveXls.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }

                if (dlgSaveXls.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The items before the import, put back by the catch below.
                    var oldItems = new SortedList<int, LoadTemplateItem>(_loadTemplate.LoadtemplateItemList);
                    try
                    {

                        ExcelLibrary.Excel.ExcelManager.ExcelData excelData = (ExcelLibrary.Excel.ExcelManager.readXLS(dlgSaveXls.FileName));

                        DBModelManager.dbModelManager dbManager = new DBModelManager.dbModelManager();

                        // Keys start one past the last key in the database and rise by one for
                        // each accepted row.
                        int newLoadItemKey = dbManager.GetLoadTemplateItemLastKeyInDB(ref _listOfLoadTemplates) + 1;
                        dbManager = null;

                        // Chiave is renumbered from 1 and rises only for accepted rows, so three
                        // rows with the middle one rejected give Chiave 1 and 2.
                        int totals = 1;

                        // Both collections are emptied before any row is read. If a numeric cell
                        // fails to convert, the catch below runs and puts the earlier items back.
                        _loadTemplate.LoadtemplateItemList.Clear();
                        _sortedElementSource.Clear();

                        int line = 0;
                        var sb = new System.Text.StringBuilder();
                        foreach (var row in excelData.data)
                        {
                            // Row 0 is the header and is never read as data.
                            if (line > 0)
                            {
                                LoadTemplateItem newLoadItem = new LoadTemplateItem();

                                string tplName = row[0].ToString();
                                string lcName = row[1].ToString();
                                // Condition names are matched without regard to case, against the
                                // singleton model's load conditions.
                                var LC = this.model.Collections.LoadConditions.Values.FirstOrDefault(o => o.Name.ToLower().Equals(lcName.ToLower()));
                                if (LC == null)
                                {
                                    sb.AppendLine("Check item name=" + tplName + ": LoadCondition=" + lcName + " is not recognized. Please insert a valid name");
                                    continue;
                                }
                                string strDirType = row[2].ToString();
                                ElementLoadDirectionEnum DirType;
                                // Enum.TryParse is case-sensitive in this form and also accepts a
                                // numeric string.
                                if (!Enum.TryParse(strDirType, out DirType))
                                {
                                    sb.AppendLine("Check item name=" + tplName + ": Direction=" + strDirType + " is not recognized. Please insert a valid name");
                                    continue;
                                }
                                // Convert.ToSingle throws on a cell it cannot convert, which sends
                                // control to the catch and puts the old items back.
                                float X = Convert.ToSingle(row[3]);
                                float Y = Convert.ToSingle(row[4]);
                                float L = Convert.ToSingle(row[5]);
                                float W = Convert.ToSingle(row[6]);
                                float LV = Convert.ToSingle(row[7]);
                                float Psi0 = Convert.ToSingle(row[8]);
                                float Psi1 = Convert.ToSingle(row[9]);
                                float Psi2 = Convert.ToSingle(row[10]);

                                // Imported items are Force loads of use destination User, with
                                // abscissa 0 and IsProjected false, unlike items from the add
                                // button, which start projected.
                                newLoadItem = new LoadTemplateItem()
                                {
                                    Key = newLoadItemKey,
                                    Chiave = totals,
                                    Name = tplName,
                                    IdLoadTemplate = _loadTemplate.Key,
                                    IdLoadCondition = LC.Id,
                                    IdTypeLoad = TypeLoadEnum.Force,
                                    IdUseDestination = (int)DestinazioneUsoEnum.User,
                                    IdLoadDirection = (int)DirType,
                                    IsLoadAbscissaNormalized = false,
                                    LoadAbscissa = 0,
                                    X = X,
                                    Y = Y,
                                    Length = L,
                                    Width = W,
                                    LoadValue = LV,
                                    Psi0 = Psi0,
                                    Psi1 = Psi1,
                                    Psi2 = Psi2,
                                    IsProjected = false
                                };

                                _loadTemplate.LoadtemplateItemList.Add(newLoadItem.Chiave, newLoadItem);

                                Add_GridLoadTemplateItem_In_SortedElementSource(newLoadItem);

                                totals++;
                                newLoadItemKey++;
                            }
                            line++;
                        }

                        // The warning for skipped rows is shown only after the accepted rows are
                        // bound.
                        RefreshBinding();

                        if (sb.Length > 0)
                        {
                            string txt = sb.ToString();
                            System.Windows.MessageBox.Show(txt, Software.NameHiStrA_Small, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Both collections are rebuilt from the saved items under their old Chiave
                        // before the message is shown; the message and log text match those of
                        // export.
                        _loadTemplate.LoadtemplateItemList.Clear();
                        _sortedElementSource.Clear();
                        foreach (var it in oldItems)
                        {
                            _loadTemplate.LoadtemplateItemList.Add(it.Key, it.Value);
                            Add_GridLoadTemplateItem_In_SortedElementSource(it.Value);
                        }
                        RefreshBinding();

                        string msgE = "Error! The file is in use by another process";
                        EventLoggerAndDebug.MessageBoxWindow.Show(msgE, Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, 0, 0);
                        EventLoggerAndDebug.Logger.Log("Error in GrapichsUserControl>SaveAsXls: " + msgE + ", " + ex.Message,
                                                level: EventLoggerAndDebug.DebugLevel.Level1);

                    }
                }
            }
        }
        //AGGIUNTO ANALISI
        public event NotifyUpdateComboLoadCondition NotifyUpdateComboLoadConditionEventHandler;
        /// <summary>
        /// Signature of the combo-update event. Its arguments carry the selected row's
        /// load-condition id and the load conditions collection.
        /// </summary>
        public delegate void NotifyUpdateComboLoadCondition(object sender, CommonIDEControls.Load.NotifyUpdateComboLoadConditionEventArgs e);
    }





    public partial class VehicleLoadTemplateUserControl
    {
        /// <summary>
        /// Row model for the grid, made of plain auto-properties with no change notification, so
        /// the grid shows changes only after RefreshBinding. Psi values are strings so that a
        /// negative stored value can appear as an empty cell.
        /// </summary>
        public class GridLoadTemplateItem
        {
            /// <summary>
            /// Holds the item's Key; Chiave below is the key that the rows and the template's list
            /// share.
            /// </summary>
            public int Id { get; set; }
            public int Chiave { get; set; }
            public string Name { get; set; }
            public string Psi0 { get; set; }
            public string Psi1 { get; set; }
            public string Psi2 { get; set; }
            public bool ArePsiEditable { get; set; }

            public float LoadValue { get; set; }
            public float LoadAbscissa { get; set; }
            public float X { get; set; }
            public float Y { get; set; }
            public float W { get; set; }
            /// <summary>
            /// W and L mirror the item's Width and Length.
            /// </summary>
            public float L { get; set; }

            public bool IsLoadAbscissaNormalized { get; set; }
            public bool IsLoadValueEditable { get; set; }
            public UnitSetEnum currentUnitSet { get; set; }
            public DimensionalFigureEnum Dimension { get; set; }
            public int IdUseDestination { get; set; }
            public string UseDestination { get; set; }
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
            /// False for Fill loads; set when the row is built.
            /// </summary>
            public bool IsProjectedEditable { get; set; }

            public GridLoadTemplateItem()
            {
            }
        }
    }
}
