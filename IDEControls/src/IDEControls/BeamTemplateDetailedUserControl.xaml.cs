/*
 * Editor panel for one beam/column template: name and description, an advanced-mode grid of
 * segment items, a default section combo, a default stirrup spacing, a segment count and a
 * BeamColumnGraphicView preview. Init must run first; it copies the template into the controls
 * while _suspendEvents is set, so change handlers neither write back nor rebuild items. Changing
 * the default section, spacing or segment count rebuilds the whole item list from those defaults.
 * Grid edits change one item, found by its Chiave. After either kind of change, RefreshBinding
 * reloads the grid and the preview is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq;
using ModelLibrary;
using EventLoggerAndDebug;
using Objects.Section;
using Objects.Template;
using Xceed.Wpf.Toolkit;
using CommonIDEControls.CustomStandard;

namespace IDEcontrols
{
    public partial class BeamTemplateDetailedUserControl
    {
        Model _model;
        BeamColumnTemplate _beamTemplate;
        BeamColumnTemplateItem _gridItemSelected;
        /// <summary>
        /// The item that the per-item handlers modify; set from the grid's current row or the row
        /// entering edit, and cleared when the mouse wheel turns over the grid.
        /// </summary>
        BeamColumnTemplateItem _currentGridItemEditing;
        System.Data.DataRowView rowBeingEdited;
        SortedList<int, TemplateBase> _templates;
        /// <summary>
        /// True while controls are filled from code; the text, segment count and rebuild handlers
        /// return early while it is set.
        /// </summary>
        Boolean _suspendEvents;

        public BeamTemplateDetailedUserControl()
        {
            InitializeComponent();
        }

        #region PUBLIC METHODS

        // Init
        public void Init(ref BeamColumnTemplate beamTemplate, ref SortedList<int, TemplateBase> Templates, ref Model model)
        {
            // Set first because assigning the text boxes, the combo selection and the segment
            // count fires handlers that would otherwise write back or rebuild ItemList.
            _suspendEvents = true;

            _beamTemplate = beamTemplate;
            _model = model;
            _templates = Templates;

            // title
            tBox01.Text = _beamTemplate.Name;
            tBox02.Text = _beamTemplate.Description;

            // advanced mode
            CheckBoxAdvanced.IsChecked = _beamTemplate.Advanced;
            if (_beamTemplate.Advanced)
            {
                dataGrid.Visibility = Visibility.Visible;
            }
            else
            {
                dataGrid.Visibility = Visibility.Hidden;
            }

            // spacing stirrup
            if (_beamTemplate.ItemList.Count > 0)
            {
                // The default spacing comes from the first item; a template with no items leaves
                // the control's current value.
                UnitsControlDefaultSpacingStirrup.Value = _beamTemplate.ItemList.First().Value.s;
            }

            // combo section default
            int selectedIndex = -1;
            int indexBeamTemplate = -1;
            // Only templates in the rectangular-section purpose group are offered;
            // indexBeamTemplate equals the combo index of the item about to be added, and
            // selectedIndex records the one matching the first item's section.
            foreach (TemplateBase t in model.Collections.Templates.Values)
            {
                if (UtilityLibrary.Tipi.PurposeTypeManager.SamePurposeTypeGroupForFrameSection(t.PurposeType, UtilityLibrary.Tipi.PurposeTypeEnum.RectangularSection) == true)
                {
                    indexBeamTemplate++;

                    if (_beamTemplate.ItemList.Count > 0)
                    {
                        if (t.Key == _beamTemplate.ItemList.First().Value.SectionKey)
                        {
                            selectedIndex = indexBeamTemplate;
                        }
                    }

                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Tag = t;
                    comboBoxItem.Content = t.Name;
                    ComboBoxSectionDefault.Items.Add(comboBoxItem);
                }
            }

            // select 
            if (selectedIndex >= 0)
            {
                // Any selection handler this raises finds _suspendEvents still true, so items are
                // not rebuilt.
                ComboBoxSectionDefault.SelectedIndex = selectedIndex;
            }

            // number of segments
            DecimalUpDownSegments.Value = _beamTemplate.Nsegments;

            // Definition of items from beamcoltmp
            foreach (BeamColumnTemplateItem it in _beamTemplate.ItemList.Values)
            {
                // Fills each item's SectionName from its SectionKey so the grid can show section
                // names.
                SetItem(it);
            }

            // 2d view
            BeamColumnView.Init(Templates, _beamTemplate);

            // Set binding
            RefreshBinding();

            _suspendEvents = false;
        }

        // Set Item
        private void SetItem(BeamColumnTemplateItem it)
        {
            it.SectionName = _model.Collections.Templates[it.SectionKey].Name;
        }

        // Refresh Binding
        public void RefreshBinding()
        {
            // Leaves _suspendEvents false on return even if the caller had set it, so control
            // updates a caller makes afterwards are no longer suppressed.
            _suspendEvents = true;

            dataGrid.ItemsSource = null;
            // Clearing ItemsSource and then binding a fresh List of the values makes the grid
            // re-read every row; the rows are the same item objects held in ItemList, so edits in
            // the grid change them directly.
            dataGrid.ItemsSource = _beamTemplate.ItemList.Values.ToList();

            _suspendEvents = false;
        }

        // ChangeNameTemplate
        public void ChangeNameTemplate(String name)
        {
            // Setting tBox01.Text fires tBox01_TextChanged, which writes the same name back unless
            // events are suspended.
            _beamTemplate.Name = name;
            tBox01.Text = _beamTemplate.Name;
        }

        // Check errori
        public bool IsValidated()
        {
            // Always reports the template as valid.
            return true;
        }

        #endregion

        #region Basic controls

        // Startup
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        // Modifica tb title
        private void tBox01_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skipped while Init fills the box, so loading does not write to the template.
            if (_suspendEvents)
                return;

            if (_beamTemplate != null) _beamTemplate.Name = tBox01.Text;
        }

        // Modifica tb comment
        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents)
                return;

            if (_beamTemplate != null) _beamTemplate.Description = tBox02.Text;
        }

        // Advanced mode -> Modifica in campata
        private void UnitsControl_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            try
            {
                // Uses the grid's current row, not the row recorded at BeginningEdit, and writes
                // only if that item's Chiave is still a key of ItemList; unlike the rebuild
                // handlers, it does not check _suspendEvents.
                _currentGridItemEditing = (BeamColumnTemplateItem)dataGrid.CurrentItem;

                // Modifica valore nell'item
                if (_currentGridItemEditing != null && _beamTemplate.ItemList.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    // L sets the segment widths in the preview, hence the redraw below.
                    _beamTemplate.ItemList[_currentGridItemEditing.Chiave].L = e.NewValue;

                    RefreshBinding();

                    BeamColumnView.InvalidateVisual();
                }
            }
            catch (Exception E)
            {
                String msg = "Error in LoadTemplateUserControl>UnitsControlLoadValue_ValueChanged: " + E.Message;
                Logger.Log(E, msg, DebugLevel.Error);
            }
        }

        // Advanced mode -> Modifica default spacing
        private void UnitsControl_ValueChanged_2(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            try
            {
                _currentGridItemEditing = (BeamColumnTemplateItem)dataGrid.CurrentItem;

                // Modifica valore nell'item
                if (_currentGridItemEditing != null && _beamTemplate.ItemList.ContainsKey(_currentGridItemEditing.Chiave))
                {
                    // Same lookup as the length handler, but writes the item's spacing s.
                    _beamTemplate.ItemList[_currentGridItemEditing.Chiave].s = e.NewValue;

                    RefreshBinding();

                    BeamColumnView.InvalidateVisual();
                }
            }
            catch (Exception E)
            {
                String msg = "Error in LoadTemplateUserControl>UnitsControlLoadValue_ValueChanged: " + E.Message;
                Logger.Log(E, msg, DebugLevel.Error);
            }
        }

        // Advanced mode -> fine editing
        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        // Advanced mode -> inizio editing
        private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // When the model is locked the edit is cancelled, but the row's item is still
                // recorded as the current editing item.
                if (_model.IsLocked == true)
                {
                    e.Cancel = true;
                }

                _currentGridItemEditing = (BeamColumnTemplateItem)e.Row.Item;
            }
            catch (Exception)
            {
                // Any failure, such as a row item that is not a BeamColumnTemplateItem, clears the
                // editing state and cancels the edit.
                _currentGridItemEditing = null;
                rowBeingEdited = null;
                e.Cancel = true;
            }
        }

        // Advanced mode -> Cell change
        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Commits a pending edit on rowBeingEdited when the current cell moves.
            if (rowBeingEdited != null) rowBeingEdited.EndEdit();

            DataGridCellInfo cell = dataGrid.CurrentCell;
            DataGridColumn column = cell.Column;
        }

        // Advanced mode -> Selezione cell
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Ignores deselection, so _gridItemSelected keeps the last selected item.
                if (dataGrid.SelectedItem == null) return;

                _gridItemSelected = (BeamColumnTemplateItem)dataGrid.SelectedItem;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, DebugLevel.Error);
            }
        }

        // Advanced mode -> rotella
        private void dataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // After a scroll, the section combo handler changes no item until a new edit or value
            // change sets _currentGridItemEditing again.
            dataGrid.SelectedIndex = -1;
            _currentGridItemEditing = null;
        }

        // unitsControlNSegments value changed
        private void unitsControlN_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            if (_suspendEvents == true)
                return;
        }
        #endregion

        #region Combo section template

        // Section selected
        private void ComboSectionTemplate_RectangularSectionComboSelectionChange(object sender, CommonIDEControls.ComboSection.ComboBoxSelectionChangeEventArgs e)
        {
            try
            {
                // Modifica valore nell'item
                if (_currentGridItemEditing != null && _beamTemplate.ItemList.ContainsKey(_currentGridItemEditing.Chiave))
                {

                    // Moves the item being edited to the chosen section, taking the display name
                    // from the model's template with that key.
                    _beamTemplate.ItemList[_currentGridItemEditing.Chiave].SectionKey = e.NuovoValore.Key;
                    _beamTemplate.ItemList[_currentGridItemEditing.Chiave].SectionName = _model.Collections.Templates[e.NuovoValore.Key].Name;

                    RefreshBinding();

                    BeamColumnView.InvalidateVisual();
                }
            }
            catch (Exception E)
            {
                String msg = "Error in BeamColumnTemplateDetailsUserControl>ComboSectionTemplate_RectangularSectionComboSelectionChange: " + E.Message;
                Logger.Log(E, msg, DebugLevel.Error);
            }
        }
        #endregion

        private void DecimalUpDownSegments_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            if (_suspendEvents) return;

            // Stored first because UpdateBeamColumnTemplateItemList builds exactly Nsegments
            // items.
            _beamTemplate.Nsegments = Convert.ToInt32(DecimalUpDownSegments.Value);
            UpdateBeamColumnTemplateItemList();
        }

        /// <summary>
        /// Discards every item and rebuilds ItemList from the defaults: Nsegments items, all with
        /// the combo's section and the default spacing, so per-item edits made in the grid are
        /// lost. It is called by the segment count, default section and default spacing handlers.
        /// </summary>
        private void UpdateBeamColumnTemplateItemList()
        {
            // This guard keeps the combo and spacing handlers from regenerating items while Init
            // fills the controls. With no default section selected there is nothing to build the
            // items from, so they are kept until a section is chosen.
            if (_suspendEvents) return;
            if (ComboBoxSectionDefault.SelectedItem == null) return;

            KeyValuePair<int, BeamColumnTemplateItem> firstElem = _beamTemplate.ItemList.FirstOrDefault();

            // Because the list is cleared first, this template's own previous item keys are not
            // counted in maxKey.
            _beamTemplate.ItemList.Clear();
            int maxKey = 0;

            // check max keys
            foreach (TemplateBase t in _model.Collections.Templates.Values)
            {
                if (t.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.BeamColumn)
                {
                    BeamColumnTemplate BeamColTmp = (BeamColumnTemplate)t;

                    if (BeamColTmp.ItemList.Count > 0)
                        maxKey = Math.Max(maxKey, BeamColTmp.ItemList.Values.Max(o => o.Key));
                }

            }
            foreach (TemplateBase t in _templates.Values)
            {
                if (t.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.BeamColumn)
                {
                    BeamColumnTemplate BeamColTmp = (BeamColumnTemplate)t;

                    if (BeamColTmp.ItemList.Count > 0)
                        maxKey = Math.Max(maxKey, BeamColTmp.ItemList.Values.Max(o => o.Key));
                }

            }

            // generate new items
            ComboBoxItem selectItem = (ComboBoxItem)ComboBoxSectionDefault.SelectedItem;
            // A combo selection is present here, as checked at the start.
            TemplateBase defaultSection = (TemplateBase)selectItem.Tag;

            // Chiave runs from 1 to Nsegments and is the ItemList key, while Key continues from
            // maxKey. Lengths rise then fall, using integer division of Nsegments by 2: 5 segments
            // give L = 1,2,3,2,1 and 4 give 1,2,2,1. With Nsegments 0 the list stays empty.
            for (int i = 1; i <= _beamTemplate.Nsegments; i++)
            {
                BeamColumnTemplateItem item = new BeamColumnTemplateItem();
                item.Key = ++maxKey;
                item.L = i <= _beamTemplate.Nsegments / 2 ? i : _beamTemplate.Nsegments - i + 1;
                item.s = UnitsControlDefaultSpacingStirrup.Value;
                item.Chiave = i;
                item.Name = i.ToString();
                item.SectionKey = defaultSection.Key;
                item.SectionName = defaultSection.Name;
                item.ParentKey = _beamTemplate.Key;
                _beamTemplate.ItemList.Add(item.Chiave, item);
            }

            // aggiorna datagrid
            RefreshBinding();

            // aggiorna vista
            BeamColumnView.InvalidateVisual();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Same visibility rule as in Init; Hidden, unlike Collapsed, keeps the grid's layout
            // space.
            _beamTemplate.Advanced = (Boolean)CheckBoxAdvanced.IsChecked;

            if (_beamTemplate.Advanced)
            {
                dataGrid.Visibility = Visibility.Visible;
            }
            else
            {
                dataGrid.Visibility = Visibility.Hidden;
            }
        }

        private void ComboBoxSectionDefault_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any change of default section rebuilds all items, resetting each item's length and
            // spacing as well.
            UpdateBeamColumnTemplateItemList();
        }

        private void UnitsControlDefaultSpacingStirrup_ValueChanged(object sender, UnitsControl.ValueChangedEventArgs e)
        {
            // Any change of default spacing rebuilds all items, resetting each item's section and
            // length as well.
            UpdateBeamColumnTemplateItemList();
        }

        private void ButtonDown_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ButtonUp_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
