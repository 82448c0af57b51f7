/*
 * Window for editing the model's interactions, each pairing two group templates with a masonry
 * material. The grid is bound directly to the model's Interactions collection, fetched from the
 * model singleton on each access. RefreshBinding resets ItemsSource after every change so the rows
 * redraw. Add and delete edit that collection directly. Combo boxes in the grid's editing cells
 * are hooked up when they load, and they write the chosen group or material into the selected
 * interaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonIDEControls;
using EventLoggerAndDebug;
using ModelLibrary;
using Objects.ComputationalElements;
using Objects.Material;
using Objects.Object;
using Objects.Template;
using UtilityLibrary;

namespace IDEcontrols.Template
{
    /// <summary>
    /// Logica di interazione per InteractionsUserControl.xaml.
    /// </summary>
    public partial class InteractionsUserControl : Window
    {
        #region Properties

        /// <summary>
        /// Fetched on each access, so every use sees the current model singleton.
        /// </summary>
        private Model _model
        {
            get
            {
                return Model.GetIstance();
            }
        }

        /// <summary>
        /// Lazy query: each enumeration scans the templates again, so Count, First and Last in
        /// ButtonAdd_Click each rerun it.
        /// </summary>
        private IEnumerable<GroupObjects> _groups
        {
            get
            {
                return _model.Collections.Templates.Values.Where(o => (o is GroupObjects)).Select(o => o as GroupObjects);
            }
        }

        private IEnumerable<MasonryMaterial> _materials
        {
            get
            {
                return _model.Collections.Templates.Values.Where(o => (o is MasonryMaterial)).Select(o => o as MasonryMaterial);
            }
        }

        #endregion /////////////////Properties

        #region Constructors

        /// <summary>
        /// Binds at once so the grid shows the current interactions when the window opens.
        /// </summary>
        public InteractionsUserControl()
        {
            InitializeComponent();
            RefreshBinding();
        }
      
        #endregion ////////////////Constructor

        #region Methods

        /// <summary>
        /// Rebinds the grid so it shows the model's interactions again after they change outside
        /// this window.
        /// </summary>
        public void Init()
        {
            RefreshBinding();
        }

        Interaction _dataGridMainSelectedItem()
        {
            return DataGridMain.SelectedItem as Interaction;
        }

        private void RefreshBinding()
        {
            // Clearing first forces the grid to re-read the collection, which is the same instance
            // each time.
            DataGridMain.ItemsSource = null;
            DataGridMain.ItemsSource = _model.Collections.Interactions;
        }

        #endregion ////////////////Methods

        #region Events

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Needs at least two groups and one material. For example, groups with keys 2, 5 and 9
            // give a new interaction between 2 and 9 that uses the first material's key.
            if (_groups != null &&  _groups.Count() > 1 && _materials.Any())
            {
                Interaction interaction = new Interaction()
                {
                    idGroup1 = _groups.First().Key,
                    idGroup2 = _groups.Last().Key,
                    idMaterial = _materials.First().Key,
                };
                _model.Collections.Interactions.Add(interaction);
                RefreshBinding();
            }
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (DataGridMain.SelectedItems != null && DataGridMain.SelectedItems.Count > 0)
            {
                string message;
                if (DataGridMain.SelectedItems.Count > 1)
                {
                    message = "Do you want to remove these items?";
                }
                else
                {
                    message = "Do you want to remove this item?";
                }

                // Rows are removed only on a Yes answer; when several are selected, all of them
                // are removed.
                if (MessageBoxWindow.Show(message, Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.Yes)
                {
                    foreach (Interaction el in DataGridMain.SelectedItems)
                    {
                        _model.Collections.Interactions.Remove(el);
                    }
                    RefreshBinding();
                }
            }
        }

        /// <summary>
        /// The combo of a cell in edit (the grid's editing templates) is joined to its handler when
        /// its holder loads: the XAML compiler joins no event of this assembly's own controls inside
        /// a template.
        /// </summary>
        private void ComboBoxGroup1_Loaded(object sender, RoutedEventArgs e) { ((ComboBoxGroup)((ContentControl)sender).Content).SelectionChanged += ComboBoxGroup1_SelectionChanged; }

        private void ComboBoxGroup2_Loaded(object sender, RoutedEventArgs e) { ((ComboBoxGroup)((ContentControl)sender).Content).SelectionChanged += ComboBoxGroup2_SelectionChanged; }

        private void ComboBoxMasonryMaterial_Loaded(object sender, RoutedEventArgs e) { ((ComboBoxMasonryMaterial)((ContentControl)sender).Content).SelectionChanged += ComboBoxMasonryMaterial_SelectionChanged; }

        /// <summary>
        /// The chosen group goes into the grid's selected interaction; when no interaction is
        /// selected, nothing changes.
        /// </summary>
        private void ComboBoxGroup1_SelectionChanged(object sender, ComboBoxGroup.ComboBoxSelectionChangeEventArgs e)
        {
            if (sender is ComboBoxGroup)
            {
                Interaction interation = _dataGridMainSelectedItem();
                if (interation != null)
                {
                    interation.idGroup1 = e.NuovoValore.Group;
                    RefreshBinding();
                }
            }
        }

        private void ComboBoxGroup2_SelectionChanged(object sender, ComboBoxGroup.ComboBoxSelectionChangeEventArgs e)
        {
            if (sender is ComboBoxGroup)
            {
                Interaction interation = _dataGridMainSelectedItem();
                if (interation != null)
                {
                    interation.idGroup2 = e.NuovoValore.Group;
                    RefreshBinding();
                }
            }
        }

        /// <summary>
        /// Stores the chosen material's Key as idMaterial, and rebinding redraws the row.
        /// </summary>
        private void ComboBoxMasonryMaterial_SelectionChanged(object sender, ComboBoxMasonryMaterial.ComboBoxSelectionChangeEventArgs e)
        {
            if (sender is ComboBoxMasonryMaterial)
            {
                Interaction interation = _dataGridMainSelectedItem();
                if (interation != null)
                {
                    interation.idMaterial = e.NuovoValore.Key;
                    RefreshBinding();
                }
            }
        }



        #endregion ///////////////Events

    }
}
