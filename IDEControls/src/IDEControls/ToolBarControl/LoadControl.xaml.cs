/*
 * Toolbar panel that chooses which load condition is drawn and, for conditions that need one, the
 * schema and vehicle position. Selections are written to ModelDrawer's static properties
 * (IdLoadConditionView, Schema, PositionVehicle, ScaleFactorLoad), and then ValueChanged is
 * raised. init must run first: it stores the collections, fills both combo boxes and subscribes to
 * ModelDrawer.UpdateLoadControlEvent. Updates from that event are queued to the UI thread and
 * applied with _suspendEvents set, so they are not written back into ModelDrawer. The slider sets
 * the load scale factor once per drag rather than on every tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using ModelManagement;
using DBModelManager;
using Objects;
using Objects.Loads;
using Objects.Template;
using UtilityLibrary.Tipi;

namespace IDEcontrols.ToolBarControl {
    public partial class LoadControl {

        public event ValueChangedEventHandler ValueChanged;
        public delegate void ValueChangedEventHandler(object sender, EventArgs e);
        protected virtual void ValueChangedEvent() {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        private Collections _collections;
        private string _pathSessionDir;
        private delegate void UpdateLoadControlArgDelegate(int LoadCondition, int schema, int position);

        public LoadControl() {
            InitializeComponent();
        }

        public void init(ref Collections Collections, string PathSessionDir) {
            _collections = Collections;
            _pathSessionDir = PathSessionDir;

            // The first entry, "Nothing", has a null Tag, which the selection handler reads as
            // showing no load condition.
            comboBox1.Items.Clear();
            ComboBoxItem lItem = new ComboBoxItem();

            //seleziona gruppi di carichi
            lItem.Content = "Nothing";
            lItem.Tag = null;
            comboBox1.Items.Add(lItem);
            lItem = null;

            SortedList<int, LoadCondition> LoadConditions = Collections.LoadConditions;
            SortedList<int, TemplateBase> Schemas = Collections.GetTemplates(PurposeTypeEnum.Schema);

            if (LoadConditions.Count > 0) {
                foreach (LoadCondition item in LoadConditions.Values) {
                    // non considera da inserire nella lista le combinazioni non personalizzate
                    if (item.Id == 1) continue;
                    lItem = new ComboBoxItem();
                    lItem.Content = item.Name;
                    lItem.Tag = item;
                    comboBox1.Items.Add(lItem);
                    lItem = null;
                }
                // Selecting "Nothing" here also runs comboBox1_SelectionChanged, which sets
                // IdLoadConditionView to 0 and raises ValueChanged, with the schema, position and
                // step controls starting collapsed.
                comboBox1.SelectedIndex = 0;

                comboBox2.Visibility = Visibility.Collapsed;
                schemalabel.Visibility = Visibility.Collapsed;
                positionlabel.Visibility = Visibility.Collapsed;
                DecimalUpDownStep.Visibility = Visibility.Collapsed;
            }

            if (Schemas.Count > 0) {
                comboBox2.Items.Clear();

                foreach (TemplateBase item in Schemas.Values) {
                    lItem = new ComboBoxItem();
                    lItem.Content = item.Name;
                    // Schema items carry the template key as Tag, which comboBox2_SelectionChanged
                    // reads back as an int; selecting the first one below runs that handler.
                    lItem.Tag = item.Key;
                    comboBox2.Items.Add(lItem);
                    lItem = null;
                }
                comboBox2.SelectedIndex = 0;
            }

            DecimalUpDownStep.Value = 0;
            // The slider starts from ModelDrawer.ScaleFactorResponse, while moving it writes
            // ScaleFactorLoad.
            slider1.Value = ModelDrawer.ScaleFactorResponse;
            ModelDrawer.UpdateLoadControlEvent += ModelDrawer_UpdateLoadControlEvent;
        }

        private void ModelDrawer_UpdateLoadControlEvent(int LoadCondition, int schema, int position) {
            try {
                // Queues the update on this control's dispatcher at Render priority so the
                // controls are changed on their own thread; exceptions thrown while queuing are
                // ignored.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new UpdateLoadControlArgDelegate(UpdateLoadControlInThread), LoadCondition, schema, position);

            } catch { }
        }

        private void UpdateLoadControlInThread(int LoadCondition, int schema, int position) {
            // Suppresses the selection and step handlers while values from ModelDrawer are
            // applied, so nothing is written back and ValueChanged is not raised. Order matters:
            // the schema call resets the step to its minimum, so the position has to be assigned
            // last.
            _suspendEvents = true;
            SetLoadCondition(LoadCondition);
            SetComboBox1_SelectionChanged(LoadCondition);
            SetComboBox2_SelectionChanged(schema);
            DecimalUpDownStep.Value = position;
            _suspendEvents = false;
        }

        public void SetLoadCondition(int IdLoadCondition) {
            // The index defaults to the id itself, so 0 selects "Nothing" at index 0 and an id
            // with no matching item is used directly as the index. For positive ids the item whose
            // LoadCondition Id matches gives the index; if several match, the last one wins.
            int index = IdLoadCondition;

            if (IdLoadCondition > 0) {
                int i = 0;
                foreach (ComboBoxItem item in comboBox1.Items) {
                    LoadCondition lc = (LoadCondition)item.Tag;
                    if (lc != null && lc.Id == IdLoadCondition) {
                        index = i;
                    }
                    i++;
                }
            }
            comboBox1.SelectedIndex = index;
        }

        private void SetComboBox2_SelectionChanged(int schema) {
            loadMaxMinDecimalDownStep(schema);
        }

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            if (_suspendEvents) return;

            ComboBoxItem item = (ComboBoxItem)comboBox1.SelectedItem;
            if (item == null) return;
            // A null Tag is the "Nothing" entry: no load condition is shown, and the schema
            // controls are hidden and emptied.
            if (item.Tag == null) {
                ModelDrawer.IdLoadConditionView = 0;
                comboBox2.Visibility = Visibility.Collapsed;
                schemalabel.Visibility = Visibility.Collapsed;
                positionlabel.Visibility = Visibility.Collapsed;
                DecimalUpDownStep.Visibility = Visibility.Collapsed;
                comboBox2.Items.Clear();
            } else {
                LoadCondition loadCondition = (LoadCondition)item.Tag;
                ModelDrawer.IdLoadConditionView = loadCondition.Id;

                // When IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga is false the condition has no
                // schema or position, so those controls are hidden and emptied.
                if (!loadCondition.IsVehicleOrSerpeggioOrFrenaturaOrCentrifuga()) {
                    comboBox2.Visibility = Visibility.Collapsed;
                    schemalabel.Visibility = Visibility.Collapsed;
                    positionlabel.Visibility = Visibility.Collapsed;
                    DecimalUpDownStep.Visibility = Visibility.Collapsed;
                    comboBox2.Items.Clear();
                } else {
                    // The schema list is kept when its selected key still exists in Templates.
                    // Otherwise it is rebuilt from the Schema templates and the first one is
                    // selected, which runs comboBox2_SelectionChanged to update ModelDrawer.Schema
                    // and the step range.
                    bool reset = true;
                    if (comboBox2.SelectedItem != null) {
                        ComboBoxItem c = (ComboBoxItem)comboBox2.SelectedItem;
                        if (c.Tag != null) {
                            var schemaKey = (int)c.Tag;
                            if (_collections.Templates.ContainsKey(schemaKey)) reset = false;
                        }
                    }

                    if (reset) {
                        comboBox2.Items.Clear();
                        foreach (TemplateBase item1 in _collections.Templates.Values) {
                            var schema = item1 as Schema;
                            if (schema != null) {
                                item = new ComboBoxItem();
                                item.Content = schema.Name;
                                item.Tag = schema.Key;
                                comboBox2.Items.Add(item);
                                item = null;
                            }
                        }
                        comboBox2.SelectedIndex = 0;
                    }

                    comboBox2.Visibility = Visibility.Visible;
                    schemalabel.Visibility = Visibility.Visible;
                    positionlabel.Visibility = Visibility.Visible;
                    DecimalUpDownStep.Visibility = Visibility.Visible;
                }
            }
            ValueChangedEvent();
        }

        /// <summary>
        /// Programmatic counterpart of the comboBox1 handler: an unknown key changes nothing,
        /// conditions where IsVehicle is false hide the schema controls, and vehicle conditions
        /// always get a freshly rebuilt schema list.
        /// </summary>
        private void SetComboBox1_SelectionChanged(int LoadCondition) {
            if (_collections.LoadConditions.ContainsKey(LoadCondition)) {
                var lCondition = _collections.LoadConditions[LoadCondition];
                if (!lCondition.IsVehicle()) {
                    comboBox2.Visibility = Visibility.Collapsed;
                    schemalabel.Visibility = Visibility.Collapsed;
                    positionlabel.Visibility = Visibility.Collapsed;
                    DecimalUpDownStep.Visibility = Visibility.Collapsed;
                    return;
                } else {
                    comboBox2.Items.Clear();

                    foreach (TemplateBase item1 in _collections.Templates.Values) {
                        var schema = item1 as Schema;
                        if (schema != null) {
                            ComboBoxItem comboItem = new ComboBoxItem();
                            comboItem.Content = schema.Name;
                            comboItem.Tag = schema.Key;
                            comboBox2.Items.Add(comboItem);
                            comboItem = null;
                        }
                    }
                    // When called from UpdateLoadControlInThread, _suspendEvents is set, so this
                    // selection does not reach comboBox2_SelectionChanged or change
                    // ModelDrawer.Schema.
                    comboBox2.SelectedIndex = 0;

                    comboBox2.Visibility = Visibility.Visible;
                    schemalabel.Visibility = Visibility.Visible;
                    positionlabel.Visibility = Visibility.Visible;
                    DecimalUpDownStep.Visibility = Visibility.Visible;
                }
            }
        }

        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // While the thumb is being dragged, per-tick updates are skipped and DragCompleted
            // applies the final value once; clicks or keyboard changes outside a drag apply
            // immediately.
            if (!slider1_SuspendEvents) {
                slider1_ValueChanged();
            }
        }

        private void slider1_DragStarted(object sender, DragStartedEventArgs e) {
            slider1_SuspendEvents = true;
        }

        private void slider1_DragCompleted(object sender, DragCompletedEventArgs e) {
            // Applies the dropped value before lifting the suppression, so the final value is sent
            // exactly once.
            slider1_ValueChanged();
            slider1_SuspendEvents = false;
        }

        private bool slider1_SuspendEvents;
        private void slider1_ValueChanged() {
            ModelDrawer.ScaleFactorLoad = System.Convert.ToSingle(slider1.Value);
            ValueChangedEvent();
        }

        private void loadMaxMinDecimalDownStep(int schema) {
            var template = _collections.Templates[schema] as Schema;
            // The range runs from 1 to the schema's position count, or from 0 to 0 when it defines
            // none; e.g. 5 positions give 1 to 5, and the value is reset to the minimum. The key
            // must name a Schema template in Templates.
            DecimalUpDownStep.Minimum = Math.Min(1, template.NumPositionsDefined);
            DecimalUpDownStep.Maximum = template.NumPositionsDefined;
            DecimalUpDownStep.Value = DecimalUpDownStep.Minimum;
        }

        private void DecimalUpDownStep_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            if (_suspendEvents) return;
            // Convert.ToInt32 rounds a fractional decimal to the nearest integer, with ties going
            // to the even one.
            ModelDrawer.PositionVehicle = System.Convert.ToInt32(((Xceed.Wpf.Toolkit.DecimalUpDown)sender).Value);
            ValueChangedEvent();
        }

        private bool _suspendEvents;

        private void comboBox2_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (_suspendEvents) return;
            ComboBoxItem item = (ComboBoxItem)comboBox2.SelectedItem;
            if (item == null) return;

            // Both branches set the flag, so every non-null selection reloads the step range for
            // the chosen schema, using key 0 when the item has no Tag.
            bool isSelectedIndexChanged = false;
            if (item.Tag == null) {
                ModelDrawer.Schema = 0;
                isSelectedIndexChanged = true;
            } else {
                var key = (int)item.Tag;
                isSelectedIndexChanged = true;
                ModelDrawer.Schema = key;
            }

            if (isSelectedIndexChanged) {
                loadMaxMinDecimalDownStep(ModelDrawer.Schema);
            }
            ValueChangedEvent();
        }
    }
}
