using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Objects.Loads;
using CommonIDEControls.Load;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboUseDestination.xaml
    /// </summary>
    public partial class ComboUseDestination : UserControl
    {
        //Campi della classe
        private List<ContainerComboBox> _comboSource;

        //Delegate per la gestione degli eventi
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);

        //evento per il cambio della destinazione d'uso
        public event ComboBoxSelectionChangeEventHandler ComboSelectionChange;

        /// <summary>
        /// Static and shared by every instance; it must be set through
        /// NotifyUpdateComboEventHandler before any ComboUseDestination is built, or Init throws on
        /// null.
        /// </summary>
        static SortedList<int, CombinationCoefficient> CombinationCoefficients;

        /// <summary>
        /// Only the stored reference is replaced; controls already built keep the items they read
        /// when they were created.
        /// </summary>
        public static void NotifyUpdateComboEventHandler(object sender, NotifyUpdateComboUseDestinationEventArgs e)
        {
            CombinationCoefficients = e.CombinationCoefficients;
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        public ComboUseDestination()
        {
            InitializeComponent();
            Init();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The drop-down opens as soon as the control loads, so the user picks a category
            // straight away (not when the choice cannot be changed).
            if (IsEditable && !IsReadOnly)
                mycombobox.IsDropDownOpen = true;
        }

        /// <summary>
        /// Inizializza i valori dentro la list box
        /// </summary>
        private void Init()
        {
            //Inizializzo lista vuota
            _comboSource = new List<ContainerComboBox>();
            // SortedList values come in key order, so items appear sorted by coefficient key; an
            // empty list gives an empty combo.
            foreach (CombinationCoefficient item in CombinationCoefficients.Values)
            {
                ContainerComboBox comboBoxItem = new ContainerComboBox();
                // The display text joins short name and description, for example "A: Residential".
                comboBoxItem.UseD = item.ShortName + ": " + item.Description;
                // Subscribers get the coefficient Id, not the list key or the display text.
                comboBoxItem.IdUseDestination = item.Id;
                _comboSource.Add(comboBoxItem);
                comboBoxItem = null;
            }
            mycombobox.ItemsSource = _comboSource;
        }

        /// <summary>
        /// Evento del cambio di selelzione
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mycombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //Ricavo l'oggetto selezionato
                ComboBox c = (ComboBox)e.OriginalSource;
                ContainerComboBox b = (ContainerComboBox)c.SelectedItem;
                if (b != null)
                    Value = b.IdUseDestination;

                //Lancio l'evento all'esterno passando il valore scelto
                ComboBoxSelectionEventChange(b);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Evento lanciato quando viene selezionata una destinazione d'uso
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContainerComboBox newitemselected)
        {
            try
            {
                // A cleared selection or no subscribers means no event is raised.
                if (ComboSelectionChange != null && newitemselected != null)
                {
                    ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                    ComboSelectionChange(this, e);
                    e = null;
                }
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// Id of the chosen use destination (IdUseDestination of its coefficient); setting it
        /// selects the matching item, and choosing an item sets it.
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(ComboUseDestination),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ComboUseDestination)d).mycombobox.SelectedItem = ((ComboUseDestination)d)._comboSource.Find(c => c.IdUseDestination == (int)e.NewValue)));

        /// <summary>Whether the choice can be changed: a control that is not editable is disabled.</summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(ComboUseDestination),
            new FrameworkPropertyMetadata(true, (d, e) => ((ComboUseDestination)d).mycombobox.IsEnabled = (bool)e.NewValue));

        /// <summary>Read-only: the choice is shown and cannot be changed, the control keeps its look.</summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ComboUseDestination),
            new FrameworkPropertyMetadata(false, (d, e) =>
            {
                var combo = ((ComboUseDestination)d).mycombobox;
                combo.IsHitTestVisible = !(bool)e.NewValue;
                combo.Focusable = !(bool)e.NewValue;
            }));

        /// <summary>
        /// Metodo che serve per effettuare le operazioni di dispose degli elementi statici nel caso in cui l'applicazione venga chiusa
        /// </summary>
        public static void Dispose()
        {
            // Clearing the static list means any later constructor throws until
            // NotifyUpdateComboEventHandler is called again.
            if (CombinationCoefficients != null)
                CombinationCoefficients = null;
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
            public string UseD { get; set; }
            public int IdUseDestination { get; set; }
        }
    }
}
