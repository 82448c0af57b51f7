/*
 * Shows a caller-supplied list of integer ids in a drop-down and reports which one the user picks.
 * On load, InitEvent is raised first, so its handlers can still fill ElementIds. InitializeCombo
 * then turns each id into an item whose text is the id itself, binds the items to comboBoxCustom
 * and opens the drop-down with focus. Selection changes become SelectionChanged events carrying
 * the chosen item, and exceptions in that path are logged at Fatal level.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UtilityLibrary.Tipi;
using ModelLibrary;
using UtilityLibrary;
using System.Windows.Markup;
using EventLoggerAndDebug;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboBoxIdElement.xaml
    /// </summary>
    public partial class ComboBoxIdElement : UserControl
    {
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContentComboBox NuovoValore;
            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        public event ComboBoxSelectionChangeEventHandler SelectionChanged;


        /// <summary>
        /// Ids to offer; read once during the Loaded event, so fill it before then or in an
        /// InitEvent handler.
        /// </summary>
        public List<int> ElementIds = new List<int>();


        public delegate void ComboBoxTypeElementInitEventHandler(object sender, EventArgs e);
        public event ComboBoxTypeElementInitEventHandler InitEvent;

        private List<ContentComboBox> _comboSource;
        public ComboBoxIdElement()
        {
            _comboSource = new List<ContentComboBox>();
            InitializeComponent();

        }

        

        private void InitializeCombo()
        {
            // With a null list nothing is added, and the combo box is bound to _comboSource as it
            // stands.
            if (ElementIds != null)
            {
                ContentComboBox cFS;
                foreach (int i in ElementIds)
                {
                    cFS = new ContentComboBox();
                    cFS.ElementId = i;
                    // The display text is the id's decimal string, so an id of 42 shows as "42"
                    // and listeners read the number back from ElementId.
                    cFS.Content = cFS.ElementId.ToString();
                    _comboSource.Add(cFS);
                }
                cFS = null;
            }

            comboBoxCustom.ItemsSource = _comboSource;
            comboBoxCustom.Focus();
            comboBoxCustom.IsDropDownOpen = true;
        }

       
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared selection gives a null item, which is passed on as is; a failed cast
                // is logged and no event is raised.
                ContentComboBox cFS = (ContentComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(cFS);
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.Fatal);
            }
        }


        /// <summary>
        /// Subscriber exceptions are caught and logged here, so one failing handler skips those
        /// after it without reaching the caller.
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContentComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);

                if (SelectionChanged != null)
                    SelectionChanged(this, e);
                e = null;
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.Fatal);
            }
        }

        /// <summary>
        /// Item type bound to the combo box; it has only the implicit parameterless constructor, so
        /// both properties are set after creation.
        /// </summary>
        public class ContentComboBox
        {
            public string Content { get; set; }
            public int ElementId { get; set; }

        }

        /// <summary>
        /// InitEvent runs before InitializeCombo so subscribers can still set ElementIds.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (InitEvent != null)
                InitEvent(this, EventArgs.Empty);

            InitializeCombo();
        }
    }
}
