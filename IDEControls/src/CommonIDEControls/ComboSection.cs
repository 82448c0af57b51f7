using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using UtilityLibrary.Tipi;
using Objects.Template;

using System.ComponentModel;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboSection.xaml
    /// </summary>
    public partial class ComboSection : UserControl
    {
        private List<ContComboBox> _comboSource;

        //Delegata che gestisce gli eventi del combo
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        public delegate void InitEventHandler(object sender, EventArgs e);

        //evento per la sezione di definizione a rettangolo 
        public event ComboBoxSelectionChangeEventHandler SectionComboSelectionChange;
        public event InitEventHandler InitEvent;

        /// <summary>
        /// Costruttore
        /// </summary>
        public ComboSection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Evento generato quando si finisce di caricare il controllo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer Init is skipped, so the model is never queried at design time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Init();
            }
        }

        /// <summary>
        /// Inizializza i valori dentro la list box
        /// </summary>
        private void Init()
        {
            //Inizializzo lista vuota
            _comboSource = new List<ContComboBox>();

            // Init runs on each Loaded, rebuilding the list and resetting the items from the
            // current model.
            SortedList<int, TemplateBase> templateTemplateSectionList = ModelLibrary.Model.GetIstance().GetTemplates(PurposeTypeEnum.Section);
            foreach (TemplateBase item in templateTemplateSectionList.Values)
            {
                // Only keys of zero or more are listed; negative keys are left out, and there is
                // no "none" entry, unlike the vehicle combo.
                if (item.Key >= 0) //NON USA COSTANTE - E' LA LISTA MANUALE DI SEZIONI 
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
                ContComboBox b = (ContComboBox)c.SelectedItem;

                //Lancio l'evento all'esterno passando il valore scelto
                ComboBoxSelectionEventChange(b);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Evento lanciato quando viene selezionata una sezione
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                // Unlike the other combos there is no null check, so a cleared selection reaches
                // subscribers with NuovoValore null.
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                if (SectionComboSelectionChange != null)
                {
                    SectionComboSelectionChange(this, e);
                }
                e = null;
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// InitEvent is raised only through this method, and nothing in this class calls it.
        /// </summary>
        protected virtual void InitEventChange()
        {
            try
            {
                //Creo l'evento vuoto dato che non ho bisogno di sapere elementi
                EventArgs e = new EventArgs();
                if (InitEvent != null)
                {
                    InitEvent(this, e);
                }
                e = null;
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Evento generato dalla selezione del menu a tendina
        /// </summary>
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            //Nuova sezione selezionata
            public ContComboBox NuovoValore { get; set; }

            public ComboBoxSelectionChangeEventArgs(ContComboBox newselection)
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
