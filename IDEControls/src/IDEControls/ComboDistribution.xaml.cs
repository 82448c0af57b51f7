/*
 * Shows a drop-down of load distribution types that the host supplies. When UserControl_Loaded
 * runs, it first raises ComboDistributionInit so subscribers can fill the public Distributions
 * list. It then calls InitializeCombo, which turns that list into entries, binds them, focuses the
 * combo box and opens the drop-down. Selection changes are cast back to entries and raised as
 * ComboDistribuzioneSelectionChange. None of these methods catch exceptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for ComboDistribution.xaml
    /// </summary>
    public partial class ComboDistribution : UserControl
    {
        public ComboDistribution()
        {
            InitializeComponent();
        }
        public delegate void ComboDistributionInitEventHandler(object sender, System.EventArgs e);
        public event ComboDistributionInitEventHandler ComboDistributionInit;
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        public event ComboBoxSelectionChangeEventHandler ComboDistribuzioneSelectionChange;
        /// <summary>
        /// Must be filled by the time ComboDistributionInit returns; changes made after
        /// InitializeCombo has run are not shown until the next UserControl_Loaded.
        /// </summary>
        public List<UtilityLibrary.Tipi.TypeOfLoadDistribution> Distributions = new List<UtilityLibrary.Tipi.TypeOfLoadDistribution>();
        List<ContentComboBox> _comboSource;


        private void InitializeCombo()
        {
            // A new list is built on each call, so a repeated UserControl_Loaded replaces the
            // items rather than adding to them.
            this._comboSource = new List<ContentComboBox>();
            ContentComboBox item;
            foreach (UtilityLibrary.Tipi.TypeOfLoadDistribution r in Distributions)
            {
                item = new ContentComboBox();
                item.StringaDistribuzione = r.ToString();
                item.Id = r;
                _comboSource.Add(item);
            }
            item = null;

            // The list is assigned only after it is complete, so no Refresh is needed; an empty
            // Distributions list produces an empty drop-down that is still opened.
            this.combodistribuzione.ItemsSource = _comboSource;

            combodistribuzione.Focus();
            combodistribuzione.IsDropDownOpen = true;

        }


        private void combodistribuzione_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // There is no try/catch here, so a failed cast or a subscriber's exception propagates
            // out of the WPF event; a cleared selection passes null on.
            ContentComboBox newitemselected = (ContentComboBox)((System.Windows.Controls.ComboBox)e.OriginalSource).SelectedItem;
            ComboBoxSelectionEventChange(newitemselected);
        }

        public class ComboBoxSelectionChangeEventArgs : System.EventArgs
        {
            public ContentComboBox NuovoValore;
            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                this.NuovoValore = newselection;
            }
        }
        protected virtual void ComboBoxSelectionEventChange(ContentComboBox newitemselected)
        {
            ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
            // The event is raised only when a subscriber is present.
            if (ComboDistribuzioneSelectionChange != null)
            {
                ComboDistribuzioneSelectionChange(this, e);
            }
            e = null;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

            // Raised before InitializeCombo, so any entries subscribers add to Distributions are
            // included in the items built next.
            if (ComboDistributionInit != null)
            {
                ComboDistributionInit(this, System.EventArgs.Empty);
            }

            this.InitializeCombo();
        }

        public class ContentComboBox
        {
            public string StringaDistribuzione { get; set; }
            public UtilityLibrary.Tipi.TypeOfLoadDistribution Id { get; set; }
            public ContentComboBox()
            {
            }
        }
    }
}
