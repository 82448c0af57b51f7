/*
 * Lets the user pick an area-load template and a vehicle-load template for one lane from the
 * model's shared template collection, with a swatch showing the chosen area load's brush. Init
 * fills both combos in the constructor. The current keys arrive later through Tag as a
 * KeyValuePair<int, int> of area key and vehicle key, which UserControl_Loaded unpacks to select
 * the matching entries and color the swatch. A change in either combo goes through
 * ComboBoxSelectionEventChange with a flag telling which combo changed, and is raised to
 * LoadComboSelectionChange subscribers; handler exceptions are logged, not thrown.
 */
using EventLoggerAndDebug;
using ModelLibrary;
using Objects.Template;
using Objects.Loads;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonIDEControls
{
    /// <summary>
    /// Logica di interazione per ComboLaneLoadsSchema1.xaml
    /// </summary>
    public partial class ComboLaneLoadsSchema1 : UserControl
    {
        #region Classi Annidate
        /// <summary>
        /// Carries the chosen entry and the combo it came from: true for the area-load combo, false
        /// for the vehicle combo.
        /// </summary>
        public class LoadComboBoxSelectionChangeEventArgs : EventArgs
        {
            public ContComboBox NuovoValore { get; set; }
            public bool IsAreaLoad { get; set; }

            public LoadComboBoxSelectionChangeEventArgs(ContComboBox newselection, bool isAreaLoad)
            {
                NuovoValore = newselection;
                IsAreaLoad = isAreaLoad;
            }
        }

        /// <summary>
        /// Contenitore dei valori caricati nelle combo
        /// </summary>
        public class ContComboBox
        {
            public string Name { get; set; }
            /// <summary>
            /// Template key of the entry, or 0 for the "none" entry.
            /// </summary>
            public int Key { get; set; }
        }

        #endregion

        #region Proprietà
        #region Delegati

        public delegate void LoadComboBoxSelectionChangeEventHandler(object sender, LoadComboBoxSelectionChangeEventArgs e);
        public delegate void InitEventHandler(object sender, EventArgs e);
        #endregion

        #region Eventi
        public event LoadComboBoxSelectionChangeEventHandler LoadComboSelectionChange;
        public event InitEventHandler InitEvent;

        #endregion

        /// <summary>
        /// Area-load key read from Tag on Loaded. Later selections do not update it.
        /// </summary>
        public int KeyCurrent { get; set; }
        /// <summary>
        /// Vehicle-load key read from Tag on Loaded. Later selections do not update it.
        /// </summary>
        public int KeyCurrentVehicle { get; set; }
        #endregion

        #region Costruttori
        public ComboLaneLoadsSchema1()
        {
            InitializeComponent();
            this.Init();
        }
        #endregion

        #region Gestione Eventi
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag must hold a KeyValuePair<int, int> by the time the control loads. Any other type
            // fails the unboxing cast, and a null Tag throws.
            KeyValuePair<int, int> keyvalues = (KeyValuePair<int, int>)this.Tag;
            this.KeyCurrent = keyvalues.Key;
            this.KeyCurrentVehicle = keyvalues.Value;
            int curi = 0;
            // Selects the first entry whose key matches, so key 0 selects "none". With no match
            // the combo stays without a selection, since Init selects nothing.
            foreach (var itemxcombo in this.comboBoxCustom.Items)
            {
                if(((ContComboBox)itemxcombo).Key == this.KeyCurrent)
                {
                    this.comboBoxCustom.SelectedIndex = curi;
                    break;
                }
                curi++;
            }

            curi = 0;
            // Runs the same search on the vehicle combo, but selects by item instead of by index.
            foreach (ContComboBox itemx in this.comboBoxCustomVehicle.Items)
            {
                if (itemx.Key == this.KeyCurrentVehicle)
                {
                    this.comboBoxCustomVehicle.SelectedItem = itemx;
                    break;
                }
                curi++;
            }


            // The swatch takes the brush of the template with the current key, or gray when that
            // key is not in the collection.
            if (ModelLibrary.Model.GetIstance().Collections.Templates.ContainsKey(this.KeyCurrent))
            {
                this.ColorItem.Background = ModelLibrary.Model.GetIstance().Collections.Templates[this.KeyCurrent].Brush;
            }
            else
            {
                this.ColorItem.Background = Brushes.Gray;
            }



        }

        #region Metodi In Callback
        /// <summary>
        /// Fills both combos from the model's LoadTemplate entries: area loads go to the lane
        /// combo and vehicle-definition patterns go to the vehicle combo. Each list starts with
        /// "none" (key 0), and nothing is selected until Loaded.
        /// </summary>
        private void Init()
        {
            List<ContComboBox> laneComboSource = new List<ContComboBox>();
            List<ContComboBox> vehicleComboSource = new List<ContComboBox>();

            #region none
            laneComboSource.Add(new ContComboBox() { Key = 0, Name = "none" });
            vehicleComboSource.Add(new ContComboBox() { Key = 0, Name = "none" });
            #endregion

            ContComboBox buffer = null;
            foreach (var Template in ModelLibrary.Model.GetIstance().Collections.Templates.Values)
            {
                // Only LoadTemplate instances are considered; other template types in the
                // collection are skipped.
                if (Template is LoadTemplate)
                {
                    LoadTemplate templatex = Template as LoadTemplate;
                    // Area loads go to the lane combo and the next test sends vehicle loads to the
                    // vehicle combo. Templates with any other purpose are left out of both.
                    if (templatex.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.AreaLoad)
                    {
                        buffer = new ContComboBox();
                        buffer.Key = templatex.Key;
                        buffer.Name = templatex.Name;
                        laneComboSource.Add(buffer);
                        buffer = null;
                    }
                    if (templatex.PurposeType == UtilityLibrary.Tipi.PurposeTypeEnum.VehicleLoad)
                    {
                        buffer = new ContComboBox();
                        buffer.Key = templatex.Key;
                        buffer.Name = templatex.Name;
                        vehicleComboSource.Add(buffer);
                        buffer = null;
                    }
                }
            }

            // Only the sources are set here. Selection waits for Loaded, when Tag holds the keys.
            this.comboBoxCustom.ItemsSource = laneComboSource;
            this.comboBoxCustomVehicle.ItemsSource = vehicleComboSource;

        }

        private void comboBoxCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ContComboBox obj = (ContComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                // true marks a change in the area-load combo.
                this.ComboBoxSelectionEventChange(true, obj);
            }
            catch (Exception excp)
            {
                Logger.Log(excp, DebugLevel.ERROR);
            }
        }

        private void comboBoxCustomVehicle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ContComboBox obj = (ContComboBox)((ComboBox)e.OriginalSource).SelectedItem;
                // false marks a change in the vehicle combo.
                this.ComboBoxSelectionEventChange(false, obj);
            }
            catch (Exception excp)
            {
                Logger.Log(excp, DebugLevel.ERROR);
            }
        }

        #region EventChange
        protected virtual void ComboBoxSelectionEventChange(bool IsAreaLoad, ContComboBox newitemselected)
        {
            // The early return comes before the swatch update. So with no subscribers, or with a
            // null item, the swatch keeps its old color even if the combo changed.
            if (LoadComboSelectionChange == null || newitemselected == null) { return; }

            // Only area-load changes recolor the swatch, by the same rule as UserControl_Loaded:
            // the template's brush, or gray for a key that is not in the collection.
            if (IsAreaLoad)
            {
                if (ModelLibrary.Model.GetIstance().Collections.Templates.ContainsKey(newitemselected.Key))
                {
                    this.ColorItem.Background = ModelLibrary.Model.GetIstance().Collections.Templates[newitemselected.Key].Brush;
                }
                else
                {
                    this.ColorItem.Background = Brushes.Gray;
                }
            }

            try
            {
                LoadComboBoxSelectionChangeEventArgs arg = new LoadComboBoxSelectionChangeEventArgs(newitemselected, IsAreaLoad);
                if (LoadComboSelectionChange != null) { LoadComboSelectionChange(this, arg); }
                arg = null;
            }
            catch (Exception e)
            {
                // Handler exceptions are logged and not rethrown.
                Logger.Log(e, DebugLevel.ERROR);
            }

        }

        /// <summary>
        /// Raises InitEvent with empty arguments and logs any handler exception.
        /// </summary>
        protected virtual void InitEventChange()
        {
            try
            {
                EventArgs arg = new EventArgs();
                if (InitEvent != null) { this.InitEvent(this, arg); }
                arg = null;
            }
            catch (Exception e)
            {
                Logger.Log(e, DebugLevel.ERROR);
            }
        }
        #endregion
        #endregion

        #endregion
    }
}
