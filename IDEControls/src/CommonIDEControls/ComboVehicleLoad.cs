using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Objects.Template;

using ModelLibrary;

using UtilityLibrary.Tipi;

using CommonIDEControls.Load;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboVehicleLoad.xaml
    /// </summary>
    public partial class ComboVehicleLoad : UserControl
    {
        //Campi della classe
        private List<ContComboBox> _comboSource;

        //Delegate per la gestione degli eventi
        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);

        //evento per il cambio del carico veicolare
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;

        /// <summary>
        /// Costruttore
        /// </summary>
        public ComboVehicleLoad()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init waits for Loaded instead of the constructor, so the model is queried only when
            // the control is shown, and again each time Loaded fires.
            Init();
        }

        /// <summary>
        /// Inizializza i valori dentro la list box
        /// </summary>
        private void Init()
        {
            //Inizializzo lista vuota
            _comboSource = new List<ContComboBox>();

            //Mostro in combo solo quelli realmente disponibili
            SortedList<int, TemplateBase> templates = Model.GetIstance().GetTemplates(PurposeTypeEnum.VehicleLoad);

            // Key -1 is the "none" entry and is always first, so subscribers must accept -1 as the
            // choice of no template.
            ContComboBox none = new ContComboBox();
            none.Key = -1;
            none.Name = "none";
            _comboSource.Add(none);
            none = null;

            foreach (TemplateBase item in templates.Values)
            {
                // Negative keys are skipped so they cannot clash with the -1 of "none".
                if (item.Key < 0) continue; //NON USA COSTANTI
                // This filters again by purpose even though the list was requested by purpose, so
                // only vehicle load templates are listed.
                if ((int)item.PurposeType == (int)PurposeTypeEnum.VehicleLoad)
                {
                    ContComboBox comboBoxItem = new ContComboBox();
                    comboBoxItem.Key = item.Key;
                    comboBoxItem.Name = item.Name;
                    _comboSource.Add(comboBoxItem);
                    comboBoxItem = null;
                }
            }
            comboBoxCustom.ItemsSource = _comboSource;
        }

        /// <summary>
        /// Evento del cambio di selelzione
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //Ricavo l'oggetto selezionato
                ComboBox c = (ComboBox)e.OriginalSource;
                ContComboBox cContainer = (ContComboBox)c.SelectedItem;

                //Lancio l'evento all'esterno passando il valore scelto
                ComboBoxSelectionEventChange(cContainer);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Evento lanciato quando viene selezionato un carico veicolare
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                // The inner null check repeats this outer one; with no subscriber or a cleared
                // selection nothing is raised.
                if (newitemselected != null && LoadComboSelectionChange != null)
                {
                    LoadComboBoxSelectionChangeEventArgs e = new LoadComboBoxSelectionChangeEventArgs(newitemselected);
                    if (LoadComboSelectionChange != null)
                    {
                        LoadComboSelectionChange(this, e);
                    }
                    e = null;
                }
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Evento generato dalla selezione del menu a tendina
        /// </summary>
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {
            //Nuovo valore selezionato
            public ContComboBox NuovoValore { get; set; }

            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }

        public class ContComboBox
        {
            public String Name { get; set; }
            public int Key { get; set; }
        }
    }
}
