/*
 * Lists load conditions in a drop-down, leaving out those with negative ids and the one named
 * "Gravity", and passes the user's choice on to subscribers. The conditions come from a static
 * field shared by all instances, which NotifyUpdateComboEventHandler fills. The constructor reads
 * that field through Init, so the notification must come before construction. Each kept condition
 * becomes a ContComboBox with its id and name, bound to comboBoxCustom once InitializeComponent
 * has created it. SelectionChanged passes the selected item to ComboBoxSelectionEventChange, which
 * raises LoadComboSelectionChange and logs any exception.
 */
using System;
using System.Collections.Generic;
using Objects.Loads;
using UtilityLibrary;

using System.Windows;
using System.Windows.Controls;


namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboLoadConditions.xaml
    /// </summary>
    public partial class ComboLoadConditions : UserControl
    {
        #region Property

        private List<ContComboBox> _comboSource;

        /// <summary>
        /// Shared by all instances and replaced on each notification.
        /// </summary>
        private static SortedList<int, LoadCondition> _LoadConditions;
        private static int _KeyLoadConditionSelected;
    
        #endregion

        #region Events
        
        // Delegato
        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);

        //INIT
        public delegate void InitEventHandler(object sender, EventArgs e);
        public event InitEventHandler InitEvent;

        // EventArgs
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NuovoValore { get; set; }
            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        
        // Evento
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;

        #endregion

        #region Constructors
        public ComboLoadConditions()
        {
            _comboSource = new List<ContComboBox>();
            // Init only fills the list, so it can run before InitializeComponent. The ItemsSource
            // assignment must come after InitializeComponent, which creates comboBoxCustom.
            Init();
            InitializeComponent();
            comboBoxCustom.ItemsSource = _comboSource;
            
     
        }
        #endregion


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Opens the drop-down as soon as the control is loaded.
            comboBoxCustom.IsDropDownOpen = true;
        }

     
        #region Methods

        /// <summary>
        /// Init 
        /// </summary>
        private void Init()
        {
            foreach (LoadCondition col in _LoadConditions.Values)
            {
                // Example: for conditions with ids -1, 0 and 2, where id 2 is named "Gravity",
                // only id 0 gets an entry.
                if (col.Id < 0 || col.Name == "Gravity")
                    continue;
                
                ContComboBox newcol = new ContComboBox();
                newcol.IdLoadCond = col.Id;
                newcol.LoadStringa = col.Name;
                _comboSource.Add(newcol);
                newcol = null;
            }

        }

        #region Event

        /// <summary>
        /// Evento del controllo combobox: selectionChanged
        /// </summary>
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // If OriginalSource is not a ComboBox, the property access on the null as-cast
                // result throws, and the catch logs it.
                ContComboBox item = (ContComboBox)(e.OriginalSource as ComboBox).SelectedItem;

                ComboBoxSelectionEventChange(item);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Comboox New selection Event
        /// </summary>
        /// <param name="newitemselected">New selection</param>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                LoadComboBoxSelectionChangeEventArgs args = new LoadComboBoxSelectionChangeEventArgs(newitemselected);

                // A cleared selection is still forwarded, with NuovoValore null; exceptions thrown
                // by handlers are logged.
                if (LoadComboSelectionChange != null)
                {
                    LoadComboSelectionChange(this, args);
                }

                args = null;

            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Init End Event
        /// </summary>
        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs args = new EventArgs();

                if (InitEvent != null)
                {
                    // Raises InitEvent with empty EventArgs when subscribers exist, and logs any
                    // exception they throw.
                    InitEvent(this, args);
                }

                args = null;
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }

        #endregion

        #region Statics

        public static void Dispose()
        {
        }


        public static void NotifyUpdateComboEventHandler(object sender, CommonIDEControls.Load.NotifyUpdateComboLoadConditionEventArgs e)
        {
            // Affects only controls constructed later, because Init reads the field once, in the
            // constructor.
            _LoadConditions = e.LoadConditions;
            _KeyLoadConditionSelected = e.KeyLoadConditionSelected;
        }
        #endregion

        #endregion

        #region support

        /// <summary>
        /// Container class of combo.
        /// </summary>
        public class ContComboBox
        {
            public string LoadStringa { get; set; }
            /// <summary>
            /// Holds the LoadCondition's Id; LoadStringa holds its Name.
            /// </summary>
            public int IdLoadCond { get; set; }
        }
        #endregion
    }
}
