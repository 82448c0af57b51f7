/*
 * Lists analyses in a drop-down and reports the user's pick to ComboAnalisiSelectionChange
 * subscribers. NotifyUpdateComboEventHandler stores the analysis list and the current analysis key
 * in static fields shared by every instance. Each constructor reads them once in Init, so they
 * must be set before a control is created, and later updates do not change controls already built.
 * A fixed "Zero" entry with key -100 always comes first, followed by the qualifying analyses.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for comboanalisi.xaml
    /// </summary>
    public partial class ComboAnalisi : UserControl
    {
        List<ContentComboBox> comboSource;
        public event ComboBoxSelectionChangeEventHandler ComboAnalisiSelectionChange;
        static List<MainGridAnalysisElementItem> analyses;
        static int keycurrentanalysis;

        /// <summary>
        /// Holds the last non-null pick, so when the selection is cleared the previous item is
        /// reported again.
        /// </summary>
        private ContentComboBox SelectedItem;


        public ComboAnalisi()
        {
            InitializeComponent();
            Init();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.comboanalisi.IsDropDownOpen = true;
        }

        private void Init()
        {


            comboSource = new List<ContentComboBox>();
            ContentComboBox c = new ContentComboBox();
            c.StringaAnalisi = "Zero";
            c.AnalisysKey = -100;
            comboSource.Add(c);
            c = null;

            foreach (MainGridAnalysisElementItem ana in analyses)
            {
                // Example: with analyses keyed -1, 0 and 2 and current key 2, only key 0 is added;
                // every added key is non-negative, so none can equal the -100 of the first entry.
                if ((ana.Key >= 0) && (ana.Key != keycurrentanalysis))
                {
                    ContentComboBox ti = new ContentComboBox();
                    ti.StringaAnalisi = ana.Name;
                    ti.AnalisysKey = ana.Key;
                    comboSource.Add(ti);
                    ti = null;
                }
            }


            this.comboanalisi.ItemsSource = comboSource;
        }

        private void comboanalisi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ContentComboBox content = (ContentComboBox)((ComboBox)e.OriginalSource).SelectedItem;
            if (content != null)
            {
                SelectedItem = content;
            }

            ComboBoxSelectionEventChange(SelectedItem);

        }

        /// <summary>
        /// event triggers by user
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContentComboBox newitemselected)
        {





            // Nothing is raised when no handler is attached or when no item has been picked yet.
            if ((ComboAnalisiSelectionChange != null) && (newitemselected != null))
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                ComboAnalisiSelectionChange(this, e);
                e = null;
            }
        }




        public class ContentComboBox
        {
            public int AnalisysKey { get; set; }
            public string StringaAnalisi { get; set; }

        }
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContentComboBox NuovoValore;
            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);



        /// <summary>
        /// Empties the very list object received as e.Analyses, so the sender's list is cleared
        /// too, then drops the reference; a new notification is needed before another control is
        /// built.
        /// </summary>
        public static void Dispose()
        {
            if (analyses != null)
            {
                analyses.Clear();
                analyses = null;
            }
        }

        public static void NotifyUpdateComboEventHandler(object sender, NotifyUpdateComboAnalysisEventArgs e)
        {
            analyses = e.Analyses;
            keycurrentanalysis = e.KeyAnalysis;

        }
    }
}
