/*
 * Lists the model's templates whose purpose is masonry material in a drop-down and reports the
 * user's pick. When the control is loaded it raises InitEvent, then builds one ContentComboBox per
 * matching template, binds the list to comboBoxCustom and opens the drop-down with focus on it.
 * Each selection change becomes a SelectionChanged event carrying the chosen item, and exceptions
 * in that path are logged at Fatal level instead of propagating.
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
using EventLoggerAndDebug;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboBoxMasonryMaterial.xaml
    /// </summary>
    public partial class ComboBoxMasonryMaterial : UserControl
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


        public List<ContentComboBox> ElementIds = new List<ContentComboBox>();


        public delegate void ComboBoxTypeElementInitEventHandler(object sender, EventArgs e);
        public event ComboBoxTypeElementInitEventHandler InitEvent;

        /// <summary>
        /// Backing list for comboBoxCustom.ItemsSource, created once in the constructor;
        /// InitializeCombo appends to it rather than replacing it.
        /// </summary>
        private List<ContentComboBox> _comboSource;
        public ComboBoxMasonryMaterial()
        {
            _comboSource = new List<ContentComboBox>();
            InitializeComponent();

        }

        private void InitializeCombo()
        {
            ContentComboBox cFS;
            
            // Templates are filtered by PurposeType alone, so a template of any class counts if
            // its purpose is MasonryMaterial; each item keeps the template Key and shows its Name.
            foreach(var omf in Model.GetIstance().Collections.Templates.Values.Where(o => o.PurposeType == PurposeTypeEnum.MasonryMaterial))
            {
                cFS = new ContentComboBox();
                cFS.Key = omf.Key;
                cFS.Content = omf.Name;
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
            /// <summary>
            /// Key of the template the item was built from, so listeners can look the template up
            /// again.
            /// </summary>
            public int Key { get; set; }

            public ContentComboBox()
            {
            }

            public ContentComboBox(int key, string content)
            {

                Content = content;
                Key = key;
            }

        }

        /// <summary>
        /// InitEvent handlers run before the list is built, so at that point the combo box has no
        /// items yet.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (InitEvent != null)
                InitEvent(this, EventArgs.Empty);

            InitializeCombo();
        }
    }
}
