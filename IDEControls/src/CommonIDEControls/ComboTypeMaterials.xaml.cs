/*
 * Lists the model's templates of one purpose, optionally headed by a "default" entry with key 0,
 * and reports the user's choice. PurposeType and AddDefault decide what Init loads from the
 * ModelLibrary.Model instance. The constructor loads masonry materials with the default entry, and
 * SetPurpose replaces both settings and rebuilds the list. When the control loads, it selects the
 * entry whose key equals KeyCurrent, which is taken from Tag when Tag is set. A selection is
 * passed on through LoadComboSelectionChange only when a handler is attached and the item is not
 * null. In the designer, Init and the Loaded handler return at once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Objects.Template;
using UtilityLibrary;
using ModelLibrary;

namespace CommonIDEControls
{
    /// <summary>
    /// Interaction logic for ComboTypeMaterials.xaml
    /// </summary>
    public partial class ComboMaterials : UserControl
    {
        #region Property

        /// <summary>
        /// Init reads this field; changing it directly has no effect until Init runs again, as it
        /// does in SetPurpose.
        /// </summary>
        public UtilityLibrary.Tipi.PurposeTypeEnum PurposeType = UtilityLibrary.Tipi.PurposeTypeEnum.MasonryMaterial;
        public Boolean AddDefault = true;
        private List<ContComboBox> _comboSource;
        /// <summary>
        /// Key to select when the control loads; it is overwritten from Tag when Tag is set.
        /// </summary>
        public int KeyCurrent { get; set; }
        #endregion

        #region Event
        // Delegato
        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);
        // EventArgs
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NuovoValore { get; set; }
            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection)
            {
                NuovoValore = newselection;
            }
        }
        // Evento
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;

        //INIT
        public delegate void InitEventHandler(object sender, EventArgs e);
        public event InitEventHandler InitEvent;

        #endregion

        #region Constructors
        public ComboMaterials()
        {


            InitializeComponent();
            Init();
        }

        public void SetPurpose(UtilityLibrary.Tipi.PurposeTypeEnum PurposeType, bool AddDefault = false)
        {
            this.PurposeType = PurposeType;
            // AddDefault defaults to false here, unlike the field's initial true, so calling
            // SetPurpose(purpose) alone drops the "default" entry.
            this.AddDefault = AddDefault;

            // Init builds a new list and rebinds it, so entries from the previous purpose are
            // discarded.
            Init();
        }

        #endregion


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (this.Tag != null)
            {
                // When Tag is set it must hold a boxed int; any other type makes this cast throw.
                this.KeyCurrent = (int)Tag;
            }

            int selcomb = 0;
            // Walks the bound items in order and selects the first one with a matching key. If
            // none matches, the selection stays as it is. Example: with AddDefault true and
            // KeyCurrent 0, index 0 (the "default" entry) is selected.
            foreach (object item in comboBoxCustom.Items)
            {
                if (((ContComboBox)item).Key == KeyCurrent)
                {
                    comboBoxCustom.SelectedIndex = selcomb;
                    return;
                }
                selcomb++;
            }
        }

        #region Methods

        /// <summary>
        /// Init Dropdown list
        /// </summary>
        private void Init()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // In the designer the list stays empty and the model is not queried.
                return;
            }

            // A fresh list on each call, so repeated Init calls do not pile up entries.
            _comboSource = new List<ContComboBox>();

            if (AddDefault)
            {
                var newcol = new ContComboBox();
                newcol.Key = 0;
                newcol.Name = "default";
                _comboSource.Add(newcol);
                newcol = null;
            }

            foreach (TemplateBase tem in ModelLibrary.Model.GetIstance().Collections.Templates.Values)
            {
                if (tem.PurposeType != PurposeType)
                {
                    continue;
                }

                var newcol = new ContComboBox();
                newcol.Key = tem.Key;
                newcol.Name = tem.Name;
                _comboSource.Add(newcol);
                newcol = null;
            }

            comboBoxCustom.ItemsSource = _comboSource;
        }

        /// <summary>
        /// Evento del controllo combobox: selectionChanged
        /// </summary>
        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // If OriginalSource is not a ComboBox, the property access on the null as-cast
                // result throws, and the catch logs it.
                ContComboBox item = (ContComboBox)(e.OriginalSource as ComboBox).SelectedItem;

                ComboBoxSelectionEventChange(item);
            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Comboox New selection Event
        /// </summary>
        /// <param name="newitemselected">New selection</param>
        protected virtual void ComboBoxSelectionEventChange(ContComboBox newitemselected)
        {
            // Returns early when nobody listens or the selection was cleared, so subscribers never
            // receive a null NuovoValore.
            if (this.LoadComboSelectionChange == null || newitemselected == null)
            {
                return;
            }

            try
            {
                LoadComboBoxSelectionChangeEventArgs args = new LoadComboBoxSelectionChangeEventArgs(newitemselected);

                if (LoadComboSelectionChange != null)
                {
                    LoadComboSelectionChange(this, args);
                }

                args = null;

            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }


        /// <summary>
        /// Init End Event
        /// </summary>
        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs args = new EventArgs();

                if (InitEvent != null)
                {
                    // Raises InitEvent with empty EventArgs when subscribers exist, and logs any
                    // exception they throw.
                    InitEvent(this, args);
                }

                args = null;

            }
            catch (Exception ex)
            {
                EventLoggerAndDebug.Logger.Log(ex);
            }
        }
        #endregion

        #region support

        /// <summary>
        /// Container class of combo.
        /// </summary>
        public class ContComboBox
        {
            public string Name { get; set; }
            public int Key { get; set; }
        }
        #endregion
    }
}
