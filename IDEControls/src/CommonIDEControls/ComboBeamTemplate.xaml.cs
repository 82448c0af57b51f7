/*
 * Combo box that lists the model's LocalFrame templates as key/name pairs and forwards the user's
 * pick through SectionComboSelectionChange. The list is built when the control loads at run time,
 * by reading Model.GetIstance(). A selection goes from the WPF SelectionChanged handler to the
 * overridable ComboBoxSelectionEventChange, which wraps the item in event args and raises the
 * event. Exceptions in both steps are logged at Critical level instead of being rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using ModelLibrary;
using Objects.Template;
using UtilityLibrary.Tipi;

namespace CommonIDEControls
{
    public partial class ComboBeamTemplate : UserControl
    {
        /// <summary>
        /// Raised by InitEventChange with empty EventArgs.
        /// </summary>
        public event InitEventHandler InitEvent;

        public delegate void InitEventHandler(object sender, EventArgs e);

        List<ContComboBox> _comboSource;
        public ComboBeamTemplate()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Rebuilds the item list from scratch and assigns it as ItemsSource. Loaded can fire again
        /// when the control re-enters the visual tree, and each time the list is replaced rather
        /// than added to.
        /// </summary>
        private void Init()
        {
            _comboSource = new List<ContComboBox>();
            ContComboBox cont;
            foreach (TemplateBase c in Model.GetIstance().GetTemplates(PurposeTypeEnum.LocalFrame).Values)
            {
                // Templates with a negative key are left out of the list.
                if (c.Key >= 0)
                {
                    cont = new ContComboBox();
                    cont.Key = c.Key;
                    cont.Name = c.Name;
                    _comboSource.Add(cont);
                    cont = null;
                }
            }
            comboBoxCustom.ItemsSource = _comboSource;
        }
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // If no item is selected, SelectedItem is null and subscribers receive a null
                // NuovoValore. If the source is not a ComboBox, the cast throws and the exception
                // is logged.
                ContComboBox cont = (ContComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                ComboBoxSelectionEventChange(cont);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Critical);
            }
        }
        /// <summary>
        /// Exceptions thrown by subscribers are caught here, so a failing handler is logged and
        /// does not reach the selection handler.
        /// </summary>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            try
            {
                ComboBoxSelectionChangeEventArgs eventArgs = new ComboBoxSelectionChangeEventArgs(newitemselected);
                if (SectionComboSelectionChange != null)
                {
                    SectionComboSelectionChange(this, eventArgs);
                }
                eventArgs = null;
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Critical);
            }
        }
        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs eventArgs = new EventArgs();
                if (InitEvent != null)
                {
                    InitEvent(this, eventArgs);
                }
                eventArgs = null;
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex, EventLoggerAndDebug.DebugLevel.Critical);
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips loading in the designer, so the model is queried only at run time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Init();
            }
        }

        public class ComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NuovoValore { get; set; }
            public ComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                this.NuovoValore = newselection;
            }
        }
        /// <summary>
        /// Item shape bound to the combo: the template's key and display name.
        /// </summary>
        public class ContComboBox
        {
            public String Name { get; set; }
            public int Key { get; set; }
        }
        public delegate void ComboBoxSelectionChangeEventHandler(object sender, ComboBoxSelectionChangeEventArgs e);
        public event ComboBoxSelectionChangeEventHandler SectionComboSelectionChange;
    }
}
