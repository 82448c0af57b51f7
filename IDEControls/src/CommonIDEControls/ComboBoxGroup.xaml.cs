/*
 * Fills a drop-down with the group templates held by the model and reports the user's pick to
 * listeners. When the control is loaded it first raises InitEvent, then builds one ContentComboBox
 * per GroupObjects template, binds the list to comboBoxCustom and opens the drop-down with focus
 * on it. Each selection change becomes a SelectionChanged event carrying the chosen
 * ContentComboBox, and exceptions along that path are logged at Fatal level instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UtilityLibrary.Tipi;
using ModelLibrary;
using UtilityLibrary;
using System.Windows.Markup;
using Objects.Object;
using EventLoggerAndDebug;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboBoxGroup.xaml
    /// </summary>
    public partial class ComboBoxGroup : UserControl
    {
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            /// <summary>
            /// The selected item, or null when the combo box's selection is cleared.
            /// </summary>
            public ContentComboBox NuovoValore;
            public ComboBoxSelectionChangeEventArgs(ContentComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        public event ComboBoxSelectionChangeEventHandler SelectionChanged;


        public List<ContentComboBox> ElementIds = new List<ContentComboBox>();


        public delegate void ComboBoxTypeElementInitEventHandler(object sender, EventArgs e);
        public event ComboBoxTypeElementInitEventHandler InitEvent;

        /// <summary>
        /// Backing list for comboBoxCustom.ItemsSource, created once in the constructor;
        /// InitializeCombo appends to it rather than replacing it.
        /// </summary>
        private List<ContentComboBox> _comboSource;
        public ComboBoxGroup()
        {
            _comboSource = new List<ContentComboBox>();

            InitializeComponent();
        }

       
        private void InitializeCombo()
        {
            ContentComboBox cFS;
            
            // Only templates that are GroupObjects are kept; each item stores the template's Key
            // in Group and its Name as the display text.
            foreach(GroupObjects gfs in  Model.GetIstance().Collections.Templates.Values.Where(o => o is GroupObjects))
            {
                cFS = new ContentComboBox();
                cFS.Group = gfs.Key;
                cFS.Content = gfs.Name;
                _comboSource.Add(cFS);
            }
            cFS = null;
            

            comboBoxCustom.ItemsSource = _comboSource;
            comboBoxCustom.Focus();
            comboBoxCustom.IsDropDownOpen = true;
          
        }


        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A cleared selection gives a null item, which is passed on as is; a failed cast
                // goes to the catch below, and no event is raised.
                ContentComboBox cFS = (ContentComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(cFS);
            }
            catch (Exception exc)
            {
                Logger.Log(exc, DebugLevel.Fatal);
            }
        }


        /// <summary>
        /// Exceptions thrown by subscribers are caught and logged here, so a failing handler stops
        /// the handlers after it but never reaches the combo box's event code.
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
            public int Group { get; set; }

            public ContentComboBox()
            {
            }

            public ContentComboBox(int group, string content)
            {

                Content = content;
                Group = group;
            }

        }

        /// <summary>
        /// InitEvent handlers run before the list is built, so they see the control loaded while
        /// the combo box has no items yet.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (InitEvent != null)
                InitEvent(this, EventArgs.Empty);

            InitializeCombo();
        }
    }
}
