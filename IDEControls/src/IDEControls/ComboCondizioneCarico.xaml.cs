/*
 * Holds a load-condition list that is built at run time, where each entry is a name with an
 * integer key, and raises ComboCondizioneCaricoSelectionChange with the chosen entry. Callers fill
 * the list through Add and empty it through ClearCombo. The source is a plain List, so both
 * methods call Items.Refresh to make the combo box read it again. Exceptions on the selection path
 * are caught and discarded without being logged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for ComboCondizioneCarico.xaml
    /// </summary>
    public partial class ComboCondizioneCarico : UserControl
    {
        public ComboCondizioneCarico()
        {
            // Created before InitializeComponent so that ItemsSource can be set right after it;
            // the list starts empty.
            _comboSource = new List<ContentComboBox>();
            InitializeComponent();
            this.combocondizionecarico.ItemsSource = this._comboSource;
        }

        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        public event ComboBoxSelectionChangeEventHandler ComboCondizioneCaricoSelectionChange;
        List<ContentComboBox> _comboSource;

        #region Method
        public void ClearCombo()
        {
            _comboSource.Clear();
            // Without Refresh the combo box would keep showing the old items, because a List sends
            // no change notification.
            this.combocondizionecarico.Items.Refresh();
        }

        /// <summary>
        /// Entries are added in call order, and names and keys are not compared with existing
        /// entries, so the same key can appear twice.
        /// </summary>
        public void Add(string nomeLC, int chiaveLC)
        {
            ContentComboBox entry = new ContentComboBox();
            entry.ChiaveLoadCondition = chiaveLC;
            entry.StringaLoaConditionName = nomeLC;

            _comboSource.Add(entry);
            this.combocondizionecarico.Items.Refresh();
            entry = null;
        }
        #endregion METHOD

        #region CallBacks
        private void combocondizionecarico_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // When nothing is selected the cast yields null, and subscribers receive a null
                // NuovoValore.
                ContentComboBox newitemselected = (ContentComboBox)((System.Windows.Controls.ComboBox)e.OriginalSource).SelectedItem;
                SelectionEventChange(newitemselected);
            }
            catch (Exception exc)
            {

            }

        }
        #endregion CALLBACKS

        #region EVENTS CALL

        public class ComboBoxSelectionChangeEventArgs : System.EventArgs
        {
            public ContentComboBox NuovoValore;
            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                this.NuovoValore = newselection;
            }
        }
        protected virtual void SelectionEventChange(ContentComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                // Exceptions thrown by subscribers land in the empty catch below, so they are
                // neither logged nor rethrown.
                ComboCondizioneCaricoSelectionChange(this, e);
                e = null;
            }
            catch (Exception exc)
            {

            }

        }
        #endregion EVENTS CALL
        public class ContentComboBox
        {
            public string StringaLoaConditionName { get; set; }
            public int ChiaveLoadCondition { get; set; }
            public ContentComboBox() { }
        }

    }
}
