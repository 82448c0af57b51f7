/*
 * Edits an AccSpectrum through a name box, a description box and a data grid of PointSpectrum
 * rows. Init stores the spectrum and model and aliases _items to the spectrum's own Items list.
 * Adding and deleting rows therefore change the spectrum in place. After each change the grid is
 * rebound so it shows the list's current contents. Init must run before the add or delete buttons
 * are used, since _items is null until then.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EventLoggerAndDebug;
using Forms = System.Windows.Forms;
using Objects.Spettri;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using ResourcesManager;
using ModelLibrary;
using Microsoft.Win32;

namespace IDEcontrols.Template
{
    public partial class SpectrumUserControl
    {
        AccSpectrum _spec;
        Model _model;
        ElementTypeEnum _lastElementType = ElementTypeEnum.Node;
        List<PointSpectrum> _items;

        public SpectrumUserControl()
        {
            InitializeComponent();
        }

        public void Init(ref AccSpectrum spec, ref Model model)
        {
            _model = model;
            _spec = spec;
            // This is the same list object as _spec.Items, not a copy, so every Add or Remove on
            // _items changes the spectrum.
            _items = _spec.Items;
            TextBoxName.Text = _spec.Name;
            // A null description is shown as an empty box.
            TextBoxDescription.Text = (_spec.Description != null) ? _spec.Description : "";
            DataGridMain.ItemsSource = _spec.Items;
        }

        private PointSpectrum DataGridMainSelectedItem()
        {
            return DataGridMain.SelectedItem as PointSpectrum;
        }

        /// <summary>
        /// Finds the stored entries equal to item under == and removes one occurrence through
        /// List.Remove. If nothing matches, the list is left unchanged.
        /// </summary>
        private void RemoveItem(PointSpectrum item)
        {
            var items = _items.Where(x => x == item).ToList();
            if (items.Count() > 0)
                _items.Remove(items.Last());
            DataGridMain.ItemsSource = _items;
        }

        /// <summary>
        /// Setting the source to null and back makes the grid read the list again. A plain List
        /// raises no change notifications, so without this step added or removed rows would not
        /// show.
        /// </summary>
        private void RefreshBinding()
        {
            DataGridMain.ItemsSource = null;
            DataGridMain.ItemsSource = _items;
        }

        private void DataGridMain_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            
        }

        private void DataGridMain_BeginningEdit(
            object sender, DataGridBeginningEditEventArgs e)
        {
        }

        private void DataGridMain_CurrentCellChanged(object sender, System.EventArgs e)
        {

        }

        private void DataGridMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
                
        private void TextBoxDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextChanged can fire before Init has run, for example while the control is being
            // built. The null check stops a write to a spectrum that does not exist yet.
            if (_spec != null)
                _spec.Description = TextBoxDescription.Text;
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // A new row starts with T = 0 and Sg = 0 and is appended at the end of the spectrum's
            // list.
            PointSpectrum item = new PointSpectrum() {T = 0, Sg = 0};
            _items.Add(item);

            RefreshBinding();
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (DataGridMain.SelectedItems != null && DataGridMain.SelectedItems.Count > 0)
            {
                string message;
                // The prompt wording depends on the selection count: two or more rows use the
                // plural question, one row the singular.
                if (DataGridMain.SelectedItems.Count > 1)
                    message = "Do you want to remove these items?";
                else
                    message = "Do you want to remove this item?";

                // The rows are removed only when the user answers Yes; any other result leaves the
                // list unchanged.
                if (MessageBoxWindow.Show(message, Software.NameHiStrA,
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK) ==
                        MessageBoxResult.Yes)
                {
                    foreach (var item in DataGridMain.SelectedItems)
                    {
                        // A selected row that is not a PointSpectrum becomes null here.
                        RemoveItem(item as PointSpectrum);
                    }
                    RefreshBinding();
                }
            }
        }

        /// <summary>
        /// Always reports the spectrum as valid.
        /// </summary>
        public bool IsValidated()
        {
            return true;
        }

        /// <summary>
        /// Writes the new name to the spectrum and to the name box. No handler on the name box is
        /// shown writing it back.
        /// </summary>
        public void ChangeNameTemplate(string name)
        {
            _spec.Name = name;
            TextBoxName.Text = name;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
     
        }

        private void buttonLoadFromFile_Click(object sender, RoutedEventArgs e)
        {

        }

    }
}
