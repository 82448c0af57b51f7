/*
 * Lists every load combination of the model in a combo box, opens its drop-down as soon as the
 * control is loaded, and republishes each selection as a ComboLoadCombinationsSelectionChange
 * event. Init copies the name, key and limit state of each combination into ContentComboBox rows
 * and binds them, so it has to run after InitializeComponent has created combo_lc. No step here
 * catches exceptions, so one thrown by a listener reaches the caller of the selection handler.
 */
using ModelLibrary;
using Objects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UtilityLibrary;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per ComboLoadCombinations.xaml
    /// </summary>
    public partial class ComboLoadCombinations : UserControl
    {
        #region Nested Classes
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContentComboBox NuovoValore;

            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }

        public class ContentComboBox
        {
            #region Properties

            public string StringaLC { get; set; }
            public int ChiaveLoadComb { get; set; }
            public UtilityLibrary.Tipi.LimitStateEnum LimitState { get; set; }


            #endregion
        }

        #endregion

        #region FIELDS

        private List<ContentComboBox> _comboSource;
        /// <summary>
        /// Static, so it is shared by all instances of this control and replaced each time any of
        /// them runs Init.
        /// </summary>
        private static SortedList<int, Objects.Loads.LoadCombination> _loadCombColl;

        #endregion
        #region EVENTS
        public event ComboBoxSelectionChangeEventHandler ComboLoadCombinationsSelectionChange;

        public static string PathSessionDir
        {
            get
            {
                return DefaultValues.PathSessionDir;
            }
        }
        #endregion

        #region DELEGATES

        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);

        #endregion

        #region construttore

        public ComboLoadCombinations()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            _loadCombColl = Model.GetIstance().Collections.LoadCombinations;

            _comboSource = new List<ContentComboBox>(); ;

            // With no combinations collection, the combo is bound to an empty list rather than
            // failing.
            if (_loadCombColl != null)
            {
                foreach (var loadfuncE in _loadCombColl)
                {
                    ContentComboBox conten = new ContentComboBox();
                    // The row keeps the combination's own Key property, not the SortedList key it
                    // was stored under; combinations are read in SortedList key order.
                    conten.ChiaveLoadComb = loadfuncE.Value.Key;
                    conten.StringaLC = loadfuncE.Value.Name;
                    conten.LimitState = loadfuncE.Value.LimitState;
                    _comboSource.Add(conten);
                    conten = null;
                }
            }

            combo_lc.ItemsSource = _comboSource;
        }
        #endregion


        #region metodi

        private void combo_lc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives a null SelectedItem, which the cast passes on as a null
            // NuovoValore.
            ContentComboBox conten = (ContentComboBox)(((ComboBox)e.OriginalSource)).SelectedItem;

            ComboBoxSelectionEventChange(conten);
        }

        protected virtual void ComboBoxSelectionEventChange(ContentComboBox newitemselected)
        {
            ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);

            if (ComboLoadCombinationsSelectionChange != null)
                ComboLoadCombinationsSelectionChange(this, e);

            e = null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Apre la combo all'avvio.
            combo_lc.IsDropDownOpen = true;
        }


        #endregion
    }
}
