/*
 * Shows a fixed set of BradeviaDirectionEnum values in a drop-down and forwards each selection
 * change to ComboSelectionChange subscribers. The constructor fills _comboSource through Init,
 * then builds the XAML tree, then binds comboBoxCustom to that list. Exceptions raised while
 * handling a selection, including those thrown by subscribers, are logged and not rethrown.
 * InitEvent is raised only through InitEventChange.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LanguageManager;
using UtilityLibrary.Tipi;

namespace IDEcontrols
{
    /// <summary>
    /// Interaction logic for combobradeviadirection.xaml
    /// </summary>
    public partial class ComboBradeviaDirection : UserControl
    {
        #region Public classes

        /// <summary>
        /// Class that rappresent the generic object
        /// to be put in combobox.
        /// </summary>
        public class ContComboBox
        {
            /// <summary>
            /// Text shown for the entry; Init sets it from the name of Direction.
            /// </summary>
            public string Content { get; set; }

            public BradeviaDirectionEnum Direction { get; set; }
        }

        #endregion

        #region Events
        /// <summary>
        /// Event Init
        /// </summary>
        public event InitEventHandler InitEvent;
        /// <summary>
        /// Handlers receive a new EventArgs that carries no data.
        /// </summary>
        public delegate void InitEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Event selection change
        /// </summary>
        public event ComboBoxSelectionChangeEventHandler ComboSelectionChange;

        /// <summary>
        /// delegate for selection change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);

        /// <summary>
        /// Class container of the selected item in combobox
        /// </summary>
        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NewValue { get; set; }
            public ComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                NewValue = newselection;
            }
        }

        #endregion

        #region Vars
        /// <summary>
        /// Within this file it is filled only by Init, so the set of choices stays the same for the
        /// life of the control.
        /// </summary>
        private List<ContComboBox> _comboSource;
        #endregion

        #region Methods

        public ComboBradeviaDirection()
        {
            _comboSource = new List<ContComboBox>();
            // Init touches only _comboSource, so it can run before InitializeComponent; the
            // ItemsSource assignment must come after InitializeComponent, which is what creates
            // comboBoxCustom.
            Init();
            InitializeComponent();
            this.comboBoxCustom.ItemsSource = _comboSource;
        }

        private void Init()
        {
            // The order of these additions is the display order. Content is the enum member name,
            // so renaming a member of BradeviaDirectionEnum changes the text shown to the user.
            ContComboBox tc = new ContComboBox();
            tc.Direction = BradeviaDirectionEnum.Centerline;
            tc.Content = tc.Direction.ToString();
            _comboSource.Add(tc);
            tc = null;

            tc = new ContComboBox();
            tc.Direction = BradeviaDirectionEnum.Left_Base;
            tc.Content = tc.Direction.ToString();
            _comboSource.Add(tc);
            tc = null;

            tc = new ContComboBox();
            tc.Direction = BradeviaDirectionEnum.Right_Base;
            tc.Content = tc.Direction.ToString();
            _comboSource.Add(tc);
            tc = null;


            tc = new ContComboBox();
            tc.Direction = BradeviaDirectionEnum.Left_Top;
            tc.Content = tc.Direction.ToString();
            _comboSource.Add(tc);
            tc = null;

            tc = new ContComboBox();
            tc.Direction = BradeviaDirectionEnum.Right_Top;
            tc.Content = tc.Direction.ToString();
            _comboSource.Add(tc);
            tc = null;

            tc = new ContComboBox();
            tc.Direction = BradeviaDirectionEnum.Arbitrary;
            tc.Content = tc.Direction.ToString();
            _comboSource.Add(tc);
            tc = null;
        }

        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, SelectedItem is null and the event is still
                // raised with a null NewValue. A source that is not a ComboBox throws
                // InvalidCastException, as does an item of another type, and the exception is
                // logged.
                ContComboBox selectedElement = (ContComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(selectedElement);
            }
            catch (Exception exc)
            {
                EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        /// <summary>
        /// event throw when there is a change in combobox selection
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs e = new ComboBoxSelectionChangeEventArgs(newitemselected);
                if (ComboSelectionChange != null)
                {
                    // An exception from one handler stops the handlers after it and is logged by
                    // the catch below.
                    ComboSelectionChange(this, e);
                }
                e = null;
            }
            catch (Exception exc)
            {
                EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }

        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs e = new EventArgs();
                if (InitEvent != null)
                {
                    // Subscribers receive empty EventArgs, and their exceptions are logged in the
                    // same way as those from selection handlers.
                    InitEvent(this, e);
                }
                e = null;
            }
            catch (Exception exc)
            {
                EventLoggerAndDebug.Logger.Log(exc, EventLoggerAndDebug.DebugLevel.Exception);
            }
        }
        #endregion
    }
}
