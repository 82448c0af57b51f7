/*
 * Shows the members of LimitStateEnum in a drop-down and passes the user's choice on to
 * subscribers. The list is built in Init when the control's Loaded event fires, with one
 * ContComboBox per enum member holding its name and integer value. The SelectionChanged handler
 * reads the chosen ContComboBox and hands it to ComboBoxSelectionEventChange, which wraps it in
 * LoadComboBoxSelectionChangeEventArgs and raises LoadComboSelectionChange. Exceptions in either
 * step are logged through EventLoggerAndDebug.Logger and are not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;


namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboCombination.xaml
    /// </summary>
    public partial class ComboTypeCombination : UserControl
    {
        #region Property

        /// <summary>
        /// Backing list for the combo's ItemsSource, created in the constructor and filled by Init.
        /// </summary>
        private List<ContComboBox> _comboSource;

        #endregion

        #region Event
        // Delegato
        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);
        // EventArgs
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {
            /// <summary>
            /// The item just selected, or null when the combo's selection is cleared, because the
            /// handler passes SelectedItem through without a check.
            /// </summary>
            public ContComboBox NuovoValore { get; set; }
            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        // Evento
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;

        //INIT
        public delegate void InitEventHandler(object sender, EventArgs e);
        public event InitEventHandler InitEvent;

        #endregion

        #region Constructors
        public ComboTypeCombination()
        {
            // Created before InitializeComponent, so the list already exists whenever Init runs.
            _comboSource = new List<ContComboBox>(); ;

            InitializeComponent();
        }
        #endregion






        #region Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is filled here and not in the constructor, so the combo stays empty until
            // the control is loaded.
            Init();
        }

        /// <summary>
        /// Init Dropdown list
        /// </summary>
        private void Init()
        {

            foreach (string nome in Enum.GetNames(typeof(UtilityLibrary.Tipi.LimitStateEnum)))
            {
                // Converts the name back to the enum value so that Key can hold the member's
                // underlying integer value.
                UtilityLibrary.Tipi.LimitStateEnum tipo = UtilityLibrary.CustomConverter.StringToEnum<UtilityLibrary.Tipi.LimitStateEnum>(nome);
                ContComboBox newcol = new ContComboBox();
                newcol.Key = (int)tipo;
                newcol.Name = nome;
                _comboSource.Add(newcol);
                newcol = null;
            }

            // Assigned after the loop so the combo binds to the complete list.
            comboBoxCustom.ItemsSource = _comboSource;
        }


        /// <summary>
        /// Evento del controllo combobox: selectionChanged
        /// </summary>
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // If OriginalSource is not a ComboBox, the as-cast yields null and the property
                // access throws, and the catch below logs that exception. A null SelectedItem is
                // passed on as null.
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

                // Raised only when at least one handler is attached; an exception thrown by a
                // handler is caught and logged.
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

        #region support

        /// <summary>
        /// Container class of combo.
        /// </summary>
        public class ContComboBox
        {
            /// <summary>
            /// Name is the displayed text; Key is the enum member's integer value.
            /// </summary>
            public string Name { get; set; }
            public int Key { get; set; }
        }
        #endregion
    }
}
