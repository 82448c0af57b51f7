using CommonIDEControls;
using IDEcontrols.CustomStandard;
using IDEcontrols.Template.Load;
using LanguageManager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ModelLibrary;
using Objects.Loads;
using Objects.Template;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media;
using Color = System.Drawing.Color;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Windows.Input;
using EventLoggerAndDebug;
using ZedGraph;
using System.Drawing.Drawing2D;
using UtilityLibrary.Units;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using ResourcesManager;
using Model = ModelLibrary.Model;

namespace IDEcontrols.Load
{
    /// <summary>
    /// Interaction logic for LoadDynamicFunctionUserControl.xaml
    /// </summary>
    public partial class LoadDynamicFunctionUserControl : System.Windows.Controls.UserControl
    {
        private Model _model = null;
        private LoadDynamicFunction _loadDynamicFunction = null;
        private SortedList<int, TemplateBase> _templates = null;
        private bool _suspendEvents;

        public LoadDynamicFunctionUserControl()
        {
            _suspendEvents = true;
            InitializeComponent();
        }

        private void LoadDynamicFunctionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize Graph1
            Graph1.UserControl_Loaded(sender, e);
            Graph1.Set("Spring response", "Time [s]", "Acceleration [cm/s²]", "", DimensionalFigureEnum.Time, DimensionalFigureEnum.Acceleration, false, false, false, false, false);
            Graph1.ShowLegend(false);

            // Initialize Datagrid
            dataGrid.RowHeaderWidth = 0.0F;
            dataGrid.UpdateLayout();

            RefreshBinding();
        }

        public void Init()
        {
            Init(ref _loadDynamicFunction, ref _templates, ref _model);
            RefreshGraph();
        }

        public void Init(ref LoadDynamicFunction LoadDynamicFunction, ref SortedList<int, TemplateBase> ListOfLoadTemplates, ref Model model)
        {
            _loadDynamicFunction = LoadDynamicFunction;
            _templates = ListOfLoadTemplates;
            _model = model;

            tBox01.Text = _loadDynamicFunction.Name;
            tBox01.IsReadOnly = true;

            tBox02.Text = _loadDynamicFunction.Description;
            tBox02.IsReadOnly = _model.IsLocked;

            this.addButton.IsEnabled = !_model.IsLocked;
            this.deleteButton.IsEnabled = !_model.IsLocked;

            CheckBoxDirX.IsChecked = true;
            CheckBoxDirY.IsChecked = true;
            CheckBoxDirZ.IsChecked = true;

            _suspendEvents = false;
        }

        public void RefreshBinding()
        {
            if (Graph1.IsLoaded)
            {
                // Refresh the graph
                RefreshGraph();
            }

            _suspendEvents = true;

            // refresh header LoadValue1Column card
            string unitSymbol = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Acceleration);
            dataGrid.Columns[1].Header = "Ax [" + unitSymbol + "]";
            dataGrid.Columns[2].Header = "Ay [" + unitSymbol + "]";
            dataGrid.Columns[3].Header = "Az [" + unitSymbol + "]";

            // refresh datagrid
            if (dataGrid.Items.Count > 0)
            {
                dataGrid.Items.Refresh();
            }
            else
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _loadDynamicFunction.Values;

                dataGrid.IsReadOnly = _model.IsLocked;
            }
            
            if(Graph1.IsLoaded)
            {
                // Refresh the graph
                RefreshGraph();
            }

            _suspendEvents = false;
        }

        private void RefreshGraph()
        {
            if (Graph1.IsLoaded)
            {
                Graph1.Clear();
                Graph1.Set("", "Time [sec]", "Acceleration [" + UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Acceleration) + "]", "", DimensionalFigureEnum.Time, DimensionalFigureEnum.Acceleration, false, false, false, false, false);

                // Disegno le spline sull uscita grafica
                if (CheckBoxDirX.IsChecked.Value)
                {
                    AddCurve(0, Color.Red, "X-direction");
                }
                if (CheckBoxDirY.IsChecked.Value)
                {
                    AddCurve(1, Color.Blue, "Y-direction");
                }
                if (CheckBoxDirZ.IsChecked.Value)
                {
                    AddCurve(2, Color.Black, "Z-direction");
                }
                Graph1.SetSize(0, 0);
            }
        }

        private void AddCurve(int direction, Color color, string CurveName)
        {
            int count = _loadDynamicFunction.Values.Count;
            double[] Time = new double[count];
            double[] acc = new double[count];
            for (int i = 0; i < count; i++)
            {
                LoadDynamicFunctionItem item = _loadDynamicFunction.Values[i];
                Time[i] = item.Time;
                if (direction == 0)
                {
                    acc[i] = item.Value1;
                }
                else if (direction == 1)
                {
                    acc[i] = item.Value2;
                }
                else if (direction == 2)
                {
                    acc[i] = item.Value3;
                }
                acc[i] = UnitsManagement.ConvertFromBase((Single) acc[i], DimensionalFigureEnum.Acceleration);
            }
            Graph1.AddCurve(Time, acc, color, CurveName, ZedGraph.SymbolType.None, null, true, 2, 7, false, false, 1, System.Drawing.Drawing2D.DashStyle.Solid);
        }

        public void ChangeNameTemplate(string name)
        {
            _loadDynamicFunction.Name = name;
            tBox01.Text = name;
        }

        public bool IsValidated()
        {
            return true;
        }

        // Events behaviours -----------------------------------

        private void tBox02_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendEvents) return;
            _loadDynamicFunction.Description = tBox02.Text;
        }

        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            this._suspendEvents = false;
        }

        private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
        }

        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void UnitsControlTime_ValueChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded) return;
            if (_suspendEvents) return;
            if (!((System.Windows.Controls.TextBox)sender).IsKeyboardFocused) return;
            try
            {
                LoadDynamicFunctionItem Item = dataGrid.SelectedItem as LoadDynamicFunctionItem;
                if (Item != null )
                {
                    _suspendEvents = true;
                    Item.Time = GetValue(((System.Windows.Controls.TextBox)sender).Text);
                    RefreshGraph();
                    _suspendEvents = false;
                }
            }
            catch (Exception ex)
            {
                string debug = "Error in LoadDynamicFunctionUserControl>UnitsControlTime_ValueChanged: " + ex.Message;
                Logger.Log(ex, debug);
            }
        }

        private float GetValue(string txt)
        {
            float res = 0;
            txt = txt.Replace(',', '.');
            float.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out res);
            return res;
        }

        private bool HasFocus(System.Windows.Controls.Control aControl, bool aCheckChildren)
        {
            DependencyObject focusedControl = FocusManager.GetFocusedElement(this) as DependencyObject;

            if (aCheckChildren == false)
                return (object)(focusedControl) == aControl;

            while (focusedControl != null)
            {
                if ((object)(focusedControl) == aControl)
                    return true;

                focusedControl = VisualTreeHelper.GetParent(focusedControl);
            }
            return false;
        }

        private void UnitsControlLoadValue1_ValueChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded) return;
            if (_suspendEvents) return;
            if (!((System.Windows.Controls.TextBox)sender).IsKeyboardFocused) return;
            try
            {
                LoadDynamicFunctionItem Item = dataGrid.CurrentItem as LoadDynamicFunctionItem;
                if (Item != null)
                {
                    _suspendEvents = true;
                    Item.V1 = GetValue(((System.Windows.Controls.TextBox)sender).Text);
                    RefreshGraph();
                    _suspendEvents = false;
                }
            }
            catch (Exception ex)
            {
                string debug = "Error in LoadDynamicFunctionUserControl>UnitsControlLoadValue_ValueChanged: " + ex.Message;
                Logger.Log(ex, debug);
            }
        }

        private void UnitsControlLoadValue2_ValueChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded) return;
            if (_suspendEvents) return;
            if (!((System.Windows.Controls.TextBox)sender).IsKeyboardFocused) return;
            try
            {
                LoadDynamicFunctionItem Item = dataGrid.CurrentItem as LoadDynamicFunctionItem;
                if (Item != null)
                {
                    _suspendEvents = true;
                    Item.V2 = GetValue(((System.Windows.Controls.TextBox)sender).Text);
                    RefreshGraph();
                    _suspendEvents = false;
                }
            }
            catch (Exception ex)
            {
                string debug = "Error in LoadDynamicFunctionUserControl>UnitsControlLoadValue_ValueChanged: " + ex.Message;
                Logger.Log(ex, debug);
            }
        }

        private void UnitsControlLoadValue3_ValueChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded) return;
            if (_suspendEvents) return;
            if (!((System.Windows.Controls.TextBox)sender).IsKeyboardFocused) return;
            try
            {
                LoadDynamicFunctionItem Item = dataGrid.CurrentItem as LoadDynamicFunctionItem;
                if (Item != null)
                {
                    _suspendEvents = true;
                    Item.V3 = GetValue(((System.Windows.Controls.TextBox)sender).Text);
                    RefreshGraph();
                    _suspendEvents = false;
                }
            }
            catch (Exception ex)
            {
                string debug = "Error in LoadDynamicFunctionUserControl>UnitsControlLoadValue_ValueChanged: " + ex.Message;
                Logger.Log(ex, debug);
            }
        }

        private int GetLastKey()
        {
            int key = 0;
            foreach (TemplateBase template in _templates.Values)
            {
                LoadDynamicFunction aTemplate = template as LoadDynamicFunction;
                if (aTemplate != null)
                {
                    if (aTemplate.Values.Count > 0)
                    {
                        key = Math.Max(key, aTemplate.Values.LastOrDefault().Key);
                    }
                }
            }

            foreach (TemplateBase template in _model.Collections.Templates.Values)
            {
                LoadDynamicFunction aTemplate = template as LoadDynamicFunction;
                if (aTemplate != null)
                {
                    if (aTemplate.Values.Count > 0)
                    {
                        key = Math.Max(key, aTemplate.Values.LastOrDefault().Key);
                    }
                }
            }
            return key;
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            int key = GetLastKey();
            LoadDynamicFunctionItem LastItem = _loadDynamicFunction.Values.LastOrDefault();
            LoadDynamicFunctionItem item = new LoadDynamicFunctionItem();
            item.ParentKey = _loadDynamicFunction.Key;
            item.Key = ++key;
            if(LastItem != null)
            {
                item.Time = LastItem.Time + 1;
            }
            _loadDynamicFunction.Values.Add(item);
            RefreshBinding();
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            LoadDynamicFunctionItem SelectedItem = dataGrid.SelectedItem as LoadDynamicFunctionItem;
            if (SelectedItem != null)
            {
                _loadDynamicFunction.Values.Remove(SelectedItem);
                RefreshBinding();
            }
            else
            {
                EventLoggerAndDebug.MessageBoxWindow.Show("Unable to delete: select an item in order to delete it", UtilityLibrary.Software.NameHiStrA, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.OK, 0, 0);
            }
        }

        public void NotifyResetDefineLoadWindow (object sender, EventArgs ee)
        {
        }

        public System.Windows.Controls.DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = GetRow(row);
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                System.Windows.Controls.DataGridCell cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        public DataGridRow GetRow(int index)
        {
            DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        private void Trigger_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboLoadConditions TriggerComboConditions = (CommonIDEControls.ComboLoadConditions)sender;
            TriggerComboConditions.InitializeComponent();
            TriggerComboConditions.UpdateLayout();
        }

        private void importButton_Click(object sender, RoutedEventArgs e)
        {
            int key = GetLastKey();
            ImportLoadDynamicFunctionWindow wd = new IDEcontrols.Template.Load.ImportLoadDynamicFunctionWindow(ref _loadDynamicFunction, key);
            wd.ShowDialog();
            RefreshGraph();
        }

        private void ComboBoxHeader3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _loadDynamicFunction.DirValue3 = ((System.Windows.Controls.ComboBox)sender).SelectedIndex;
        }

        private void ComboBoxHeader2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _loadDynamicFunction.DirValue2 = ((System.Windows.Controls.ComboBox)sender).SelectedIndex;
        }

        private void ComboBoxHeader1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _loadDynamicFunction.DirValue1 = ((System.Windows.Controls.ComboBox)sender).SelectedIndex;
        }


        private void CheckBoxDirX_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            RefreshGraph();

        }

        private void CheckBoxDirY_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            RefreshGraph();

        }

        private void CheckBoxDirZ_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents) return;
            RefreshGraph();

        }

        private void Graph1_MouseClickOnPoint(object sender, GraphichsUserControl.MouseClickOnPointEventArgs e)
        {
            string unitSymbol = UnitsManagement.UnitSetDefault.GetSymbol(DimensionalFigureEnum.Acceleration);
            Graph1.ToolTipInMouseClick = string.Format("Id={0}, Time = {1} s, Acc = {2} {3}", e.PointIndex, e.MousePosition.X.ToString("E3"), e.MousePosition.Y.ToString("F3"), unitSymbol);
        }

        private void dataGrid_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            _suspendEvents = false;
        }
    }
}
