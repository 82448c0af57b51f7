/*
 * Offers a fixed choice between two load kinds, "Forze" with Id 1 and "Spostamenti" with Id 2, and
 * reports the pick through ComboTipoDiCaricoSelectionChange. The constructor builds the XAML tree
 * first, then fills the private list and binds it to comboTipoCarico. The selection handler
 * unwraps the ContentComboBox and hands it to SelectionEventChange, which wraps it in event args.
 */
using EventLoggerAndDebug;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IDEcontrols
{
    /// <summary>
    /// Logica di interazione per ComboTipoDiCarico.xaml
    /// </summary>
    public partial class ComboTipoDiCarico : UserControl
    {
        #region Nested Classes
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContentComboBox NuovoValore;

            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }

        public class ContentComboBox
        {
            #region Properties

            public string StringaTipo { get; set; }
            public int Id { get; set; }


            #endregion
        }
        #endregion
        #region DELEGATES

        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);

        #endregion
        #region EVENTS

        /// <summary>
        /// Raised once per selection change with the newly chosen row.
        /// </summary>
        public event ComboBoxSelectionChangeEventHandler ComboTipoDiCaricoSelectionChange;

        #endregion
        #region FIELDS

        private List<ContentComboBox> _comboSource;

        #endregion
        #region Constructors

        public ComboTipoDiCarico()
        {
            _comboSource = new List<ContentComboBox>();
            InitializeComponent();

            // Ids are assigned here by hand, so listeners that tell the two kinds apart by Id
            // depend on these exact values, 1 and 2.
            ContentComboBox conten = new ContentComboBox();
            conten.StringaTipo = "Forze";
            conten.Id = 1;
            _comboSource.Add(conten);
            conten = null;

            conten = new ContentComboBox();
            conten.StringaTipo = "Spostamenti";
            conten.Id = 2;
            _comboSource.Add(conten);
            conten = null;

            comboTipoCarico.ItemsSource = _comboSource;
        }

        #endregion

        #region Methods
        private void comboTipoCarico_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selecting "Spostamenti" passes the row with Id 2; a cleared selection passes
                // null.
                ContentComboBox conten = (ContentComboBox)(((ComboBox)e.OriginalSource)).SelectedItem;

                SelectionEventChange(conten);

            }
            catch (Exception)
            {


            }

        }

        /// <summary>
        /// Both this method and the selection handler catch every exception and discard it without
        /// logging, so a failing listener gives no sign.
        /// </summary>
        protected virtual void SelectionEventChange(ContentComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);

                ComboTipoDiCaricoSelectionChange(this, e);

                e = null;
            }
            catch (Exception)
            {


            }

        }
        #endregion

    }
}
