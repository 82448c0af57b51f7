/*
 * Offers the entries of the caller-supplied ElementIds list in a drop-down and reports the user's
 * pick. On load, InitEvent is raised first, so its handlers can still fill ElementIds.
 * InitializeCombo then copies each entry's ElementId and Content into a new item, binds the copies
 * to comboBoxCustom and opens the drop-down with focus on it. Selection changes become
 * SelectionChanged events carrying the chosen copy, and exceptions in that path are logged at
 * Fatal level.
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
    /// Interaction logic for ComboBoxGroupChildren.xaml
    /// </summary>
    public partial class ComboBoxGroupChildreen : UserControl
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
        /// Entries to show; InitializeCombo reads them during the Loaded event, so they must be set
        /// before then or inside an InitEvent handler.
        /// </summary>
        public List<ContentComboBox> ElementIds = new List<ContentComboBox>();


        public delegate void ComboBoxTypeElementInitEventHandler(object sender, EventArgs e);
        public event ComboBoxTypeElementInitEventHandler InitEvent;

        private List<ContentComboBox> _comboSource;
        public ComboBoxGroupChildreen()
        {
            _comboSource = new List<ContentComboBox>();
            InitializeComponent();

        }
        

       

        private void InitializeCombo()
        {
            // A null list skips the copy, and the combo box is bound to _comboSource without
            // anything added.
            if (ElementIds != null)
            {
                ContentComboBox cFS;
                // Entries are copied, so the item reported in SelectionChanged is a different
                // instance from the one in ElementIds, though its ElementId and Content match.
                foreach (ContentComboBox i in ElementIds)
                {
                    cFS = new ContentComboBox();
                    cFS.ElementId = i.ElementId;
                    cFS.Content = i.Content;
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

        public class ContentComboBox
        {
            public string Content { get; set; }
            public int ElementId { get; set; }

            public ContentComboBox()
            {
            }


            public ContentComboBox(int id, string content)
            {
                
                Content = content;
                ElementId = id;
            }

        }

        /// <summary>
        /// Raising InitEvent before InitializeCombo is what lets subscribers supply ElementIds at
        /// load time.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (InitEvent != null)
                InitEvent(this, EventArgs.Empty);

            InitializeCombo();
        }
    }
}
