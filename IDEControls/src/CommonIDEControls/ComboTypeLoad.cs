using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboTypeLoad.xaml
    /// </summary>
    public partial class ComboTypeLoad : UserControl
    {
        //Campi della classe
        private List<ContainerComboBox> _comboSource;

        //Delegate per la gestione degli eventi
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);

        //evento per il cambio del tipo di carico
        public event ComboBoxSelectionChangeEventHandler ComboSelectionChange;

        /// <summary>
        /// Costruttore
        /// </summary>
        public ComboTypeLoad()
        {
            // Init runs in the constructor, after InitializeComponent, because it needs mycombobox
            // to exist; the two fixed items need no model data.
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Inizializza i valori dentro la list box
        /// </summary>
        private void Init()
        {
            //Inizializzo lista vuota
            _comboSource = new List<ContainerComboBox>();

            ContainerComboBox comboBoxItemForce = new ContainerComboBox();
            comboBoxItemForce.TypeLoadText = "Force";
            // IdTypeLoad is what subscribers receive: 0 means force and 1 means moment, so these
            // values must not change.
            comboBoxItemForce.IdTypeLoad = 0; //forza
            _comboSource.Add(comboBoxItemForce);
            comboBoxItemForce = null;

            ContainerComboBox comboBoxItemMoment = new ContainerComboBox();
            comboBoxItemMoment.TypeLoadText = "Moment";
            comboBoxItemMoment.IdTypeLoad = 1; //momento
            _comboSource.Add(comboBoxItemMoment);
            comboBoxItemMoment = null;

            // The list is set once and never changed afterwards, so the combo never needs to
            // refresh.
            mycombobox.ItemsSource = _comboSource;
        }

        /// <summary>
        /// Evento del cambio di selelzione
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mycombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any cast failure here is swallowed without logging, so a wrong item type makes the
            // selection silently do nothing.
            try
            {
                //Ricavo l'oggetto selezionato
                ComboBox c = (ComboBox)e.OriginalSource;
                // SelectedItem is null when the selection is cleared; that null is passed on and
                // dropped in ComboBoxSelectionEventChange.
                ContainerComboBox b = (ContainerComboBox)c.SelectedItem;

                //Lancio l'evento all'esterno passando il valore scelto
                ComboBoxSelectionEventChange(b);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Evento lanciato quando viene selezionato un tipo di carico
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContainerComboBox newitemselected)
        {
            // No event is raised without subscribers or for a cleared selection, so handlers never
            // receive a null NuovoValore.
            if (ComboSelectionChange == null || newitemselected == null) return;

            try
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                ComboSelectionChange(this, e);
                e = null;
            }
            catch (Exception ex)
            {
                // Exceptions thrown by subscribers are logged here and do not reach the combo box.
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Evento generato dalla selezione del menu a tendina
        /// </summary>
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            //Nuovo valore selezionato
            public ContainerComboBox NuovoValore { get; set; }

            public ComboBoxSelectionChangeEventArgs(ContainerComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }

        public class ContainerComboBox
        {
            public String TypeLoadText { get; set; }
            public int IdTypeLoad { get; set; }
        }
    }
}
