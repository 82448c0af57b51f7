using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using UtilityLibrary.Tipi;
namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for ComboTypeAnalisys.xaml
    /// </summary>
    public partial class ComboTypeAnalisys : UserControl
    {
        /// <summary>
        /// Indica i dati di quel valore deciso nella combo
        /// </summary>
        public class ComboBoxSelectionChangeEventArgs:EventArgs
        {
            public ContentComboBox NuovoValore;
            /// <param name="newselection">il nuovo valore selezionato nella combo</param>
            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                this.NuovoValore=newselection;
            }
        }
        /// <summary>
        /// Contenuto della Combo
        /// </summary>
        public class ContentComboBox
        {
            /// <summary>
            /// Tipo di analisi
            /// </summary>
            public TypeAnalysisEnum TypeAnalysis
            { get;set; }
            /// <summary>
            /// stringa da visualizzare nella combo
            /// </summary>
            public string StringaAnalisi
            { get; set; }
        }
        /// <summary>
        /// Delegato per la gestione dell'evento collegato al cambiamento di selezione della combo
        /// </summary>
        /// <param name="sender">oggetto sorgente</param>
        /// <param name="e">parametri dell'evento</param>
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        /// <summary>
        /// Evento associato al cambiamento di selezione della combo
        /// </summary>
        public event ComboBoxSelectionChangeEventHandler ComboAnalisiSelectionChange;
        List<ContentComboBox> _comboSource;

        public ComboTypeAnalisys()
        {
            InitializeComponent();
            Init();

        }

        private void Init()
        {
            _comboSource = new List<ContentComboBox>();
            {
                ContentComboBox content=new ComboTypeAnalisys.ContentComboBox();
                content.TypeAnalysis=TypeAnalysisEnum.StaticNonLinear;
                content.StringaAnalisi=content.TypeAnalysis.ToString();
                _comboSource.Add(content);
                content=null;
            }
            {
                ContentComboBox content = new ComboTypeAnalisys.ContentComboBox();
                content.TypeAnalysis = TypeAnalysisEnum.Modal;
                content.StringaAnalisi = content.TypeAnalysis.ToString();
                _comboSource.Add(content);
                content=null;
            }
            // The Dynamic entry is listed only when one of these two flags is set; the first two
            // entries are always there.
            if (UtilityLibrary.Ordering.Ad || UtilityLibrary.Ordering.D)
            {
                ContentComboBox content = new ComboTypeAnalisys.ContentComboBox();
                content.TypeAnalysis = TypeAnalysisEnum.DynamicNonLinear;
                content.StringaAnalisi = content.TypeAnalysis.ToString();
                _comboSource.Add(content);
                content=null;
            }
            comboanalisi.ItemsSource = _comboSource;
        }

        private ContentComboBox SelectedItem;
        private void comboTypeAnalisi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OriginalSource is cast to ComboBox, so a change event bubbling up from a nested
            // selector would fail this cast.
            ContentComboBox content = (ContentComboBox)(((ComboBox)(e.OriginalSource)).SelectedItem);
            // When the selection becomes null, the last non-null item is kept and reported again
            // instead of nothing.
            if (content != null)
            {
                this.SelectedItem = content;
            }
            this.ComboBoxSelectionEventChange(SelectedItem);
        }

        /// <summary>
        /// Evento associato al cambiamento di selezione della combo
        /// </summary>
        /// <param name="newitemselected">il nuovo valore selezionato</param>
        protected virtual void ComboBoxSelectionEventChange(ContentComboBox newitemselected)
        {
            // Listeners never get a null item, so nothing is raised before the first real
            // selection.
            if (ComboAnalisiSelectionChange != null && newitemselected != null)
            {
                ComboBoxSelectionChangeEventArgs arg = new ComboTypeAnalisys.ComboBoxSelectionChangeEventArgs(newitemselected);
                ComboAnalisiSelectionChange.Invoke(this, arg);
                arg = null;
            }
        }
        /// <summary>
        /// Static, so it is shared by every instance and lives until Dispose; the values are stored
        /// but this class does not read them.
        /// </summary>
        private static List<MainGridAnalysisElementItem> _analyses;
        /// <summary>
        /// Elimina tutti gli handler e le risorse
        /// </summary>
        public static void Dispose()
        {
            if (_analyses != null)
            {
                _analyses.Clear();
                _analyses = null;
            }
        }
        private static int _keyCurrentAnalysis;

        /// <summary>
        /// Static handler meant to be attached to another window's event; it keeps the latest list
        /// and key in shared static fields.
        /// </summary>
        public static void WindowAnalysesDefinition_NotifyUpdateComboEventHandler(object sender, NotifyUpdateComboAnalysisEventArgs e)
        {
            _analyses = e.Analyses;
            _keyCurrentAnalysis = e.KeyAnalysis;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The list opens by itself every time the control loads, and again each time it is
            // loaded back into the tree.
            comboanalisi.IsDropDownOpen = true;     
        }



    }

}
