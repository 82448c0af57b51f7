/*
 * Offers a fixed set of seven load directions (gravity plus the global and local X, Y and Z axes)
 * and reports the chosen one to subscribers. The constructor builds the list in Init, then binds
 * it to mycombobox after InitializeComponent has created the combo. The SelectionChanged handler
 * casts the selected item and passes it to ComboBoxSelectionEventChange. That method raises
 * ComboSelectionChange with the item wrapped in ComboBoxSelectionChangeEventArgs. No outside data
 * is read, so every instance shows the same list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboLoadDirection.xaml
    /// </summary>
    public partial class ComboLoadDirection : UserControl
    {
        #region Property

        /// <summary>
        /// Created in the constructor before Init fills it.
        /// </summary>
        private List<ContainerComboBox> _comboSource;
        #endregion
        #region Events

        // Delegato
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        // EventArgs
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContainerComboBox NuovoValore { get; set; }
            public ComboBoxSelectionChangeEventArgs(ContainerComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        // Evento
        public event ComboBoxSelectionChangeEventHandler ComboSelectionChange;

        #endregion

        #region Constructors
        public ComboLoadDirection()
        {
            _comboSource = new List<ContainerComboBox>();
            // Init touches only the list, so it can run before InitializeComponent creates
            // mycombobox.
            Init();

            InitializeComponent();
            mycombobox.ItemsSource = _comboSource;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Load Direction
        /// </summary>
        private void Init()
        {
            //  Gravity,   
            ContainerComboBox newcol = new ContainerComboBox();
            // Ids run from 0 to 6 in the order the entries are added, so each IdLoadDirection
            // equals the entry's index in the list. Inserting or reordering entries breaks that
            // match.
            newcol.LoadDirectionText = "Gravity";
            newcol.IdLoadDirection = 0;
            _comboSource.Add(newcol);
            newcol = null;
            //GlobalX,   
            newcol = new ContainerComboBox();
            newcol.LoadDirectionText = "GlobalX";
            newcol.IdLoadDirection = 1;
            _comboSource.Add(newcol);
            newcol = null;
            //GlobalY,   
            newcol = new ContainerComboBox();
            newcol.LoadDirectionText = "GlobalY";
            newcol.IdLoadDirection = 2;
            _comboSource.Add(newcol);
            newcol = null;
            //GlobalZ,   
            newcol = new ContainerComboBox();
            newcol.LoadDirectionText = "GlobalZ";
            newcol.IdLoadDirection = 3;
            _comboSource.Add(newcol);
            newcol = null;
            //LocalX,   
            newcol = new ContainerComboBox();
            newcol.LoadDirectionText = "LocalX";
            newcol.IdLoadDirection = 4;
            _comboSource.Add(newcol);
            newcol = null;
            //LocalY,     
            newcol = new ContainerComboBox();
            newcol.LoadDirectionText = "LocalY";
            newcol.IdLoadDirection = 5;
            _comboSource.Add(newcol);
            newcol = null;
            //LocalZ,     
            newcol = new ContainerComboBox();
            newcol.LoadDirectionText = "LocalZ";
            newcol.IdLoadDirection = 6;
            _comboSource.Add(newcol);
            newcol = null;
        }

        /// <summary>
        /// Evento del controllo combobox: selectionChanged
        /// </summary>
        private void mycombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Any exception here, including one from a null as-cast result, is caught and
                // discarded without logging, and no event is raised.
                ContainerComboBox item = (ContainerComboBox)(e.OriginalSource as ComboBox).SelectedItem;
                ComboBoxSelectionEventChange(item);
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Comboox New selection Event
        /// </summary>
        /// <param name="newitemselected">New selection</param>
        protected virtual void ComboBoxSelectionEventChange(ContainerComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs args = new ComboBoxSelectionChangeEventArgs(newitemselected);
                // Raised only when handlers are attached; a cleared selection is forwarded with
                // NuovoValore null.
                if (ComboSelectionChange != null)
                {
                    ComboSelectionChange(this, args);
                }
                args = null;

            }
            catch (Exception ex)
            {
                // Exceptions thrown by subscribers are logged and not rethrown.
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }


        #endregion


        #region support

        /// <summary>
        /// Contenitore and class of combo.
        /// </summary>
        public class ContainerComboBox
        {
            public string LoadDirectionText { get; set; }
            /// <summary>
            /// Direction id from 0 to 6, as assigned in Init.
            /// </summary>
            public int IdLoadDirection { get; set; }
        }
        #endregion
    }
}
