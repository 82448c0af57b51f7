/*
 * Builds a load history table of strain values from the wizard inputs and shows it in dataGrid; a
 * normal-stress column is added when enabled. The inputs are initial and final strain, loop count,
 * steps per loop, and the stress shape and values. The DataTable dt is the shared state:
 * initDataGridFromWizard rebuilds it, GetLoad reads it back as arrays, and onUpdateTable and onRun
 * check it before raising their events. Wizard input changes, the shape combo and the wizard
 * button rebuild the table, then raise UpdateTableEvent followed by RunEvent. The table button
 * raises RunEvent alone, on the existing table.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using EventLoggerAndDebug;


namespace IDEcontrols.ConstitutiveLaw
{
    public partial class StrainHistoryControl : UserControl
    {
        public event UpdateTableEventHandler UpdateTableEvent;
        public delegate void UpdateTableEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raises UpdateTableEvent only when the table exists and has rows; otherwise an error box
        /// is shown, whether or not anyone listens.
        /// </summary>
        protected virtual void onUpdateTable()
        {
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                //Raises the event
                if (UpdateTableEvent != null)
                {
                    UpdateTableEvent(this, EventArgs.Empty);
                }
            }
            else
            {
                MessageBoxWindow.Show("Unable to Graph: Load history not defined!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }
        public event RunEventHandler RunEvent;
        public delegate void RunEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Same guard as onUpdateTable, so a wizard rebuild that yields no rows shows two error
        /// boxes, one from each method.
        /// </summary>
        protected virtual void onRun()
        {
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                //Raises the event
                if (RunEvent != null)
                {
                    RunEvent(this, EventArgs.Empty);
                }
            }
            else
            {
                MessageBoxWindow.Show("Unable to run: Load history not defined!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Column names used for the DataTable columns, the grid bindings and the row lookups in
        /// GetLoad. They must not change after the table is built, or those lookups name columns
        /// that do not exist.
        /// </summary>
        public string Strain = "Strain";
        public string NormalStress = "NormalStress";
        public StrainHistoryControl()
        {
            this.InitializeComponent();
            // Index 0 maps to the constant shape in ComboBoxN_SelectionChanged, making it the
            // default stress shape.
            ComboBoxN.SelectedIndex = 0;
        }

        private ShapeFunctionEnum _shapeFunctionN;
        /// <summary>
        /// Whether the normal-stress column exists; later rebuilds reuse the value given to the
        /// last initDataGridFromWizard call.
        /// </summary>
        private bool _showN = false;
        private DataTable dt;
        /// <summary>
        /// Replaces dt and the grid columns entirely on each call, so earlier rows are lost.
        /// </summary>
        public void initDataGridFromWizard(bool ShowN)
        {
            _showN = ShowN;

            if (_showN == true)
            {
                GridN.Visibility = Visibility.Visible;
            }
            else
            {
                GridN.Visibility = Visibility.Collapsed;
            }

            dt = new DataTable("LoadCombination");
            dt.Columns.Add(Strain, typeof(float));
            if (_showN == true)
            {
                dt.Columns.Add(NormalStress, typeof(float));
            }

            float vu0 = unitsControlUi.Value, vu1 = unitsControlUf.Value, vn0 = unitsControlNi.Value, vn1 = unitsControlNf.Value;
            // Loop and step counts are rounded from float by Convert.ToInt32, which rounds halves
            // to even: 2.5 gives 2, 3.5 gives 4.
            int cicli = System.Convert.ToInt32(unitsControlNumLoops.Value);
            int num_pass = System.Convert.ToInt32(unitsControlNumOfSteps.Value);
            // The row count comes from this strain array; the stress array is indexed at the same
            // positions, so it must be at least as long.
            double[] Strainl = Operations.GenerateCycles(cicli, num_pass, vu0, vu1);
            double[] NormalStressl = null;
            if (_showN == true)
            {
                switch (_shapeFunctionN)
                {
                    case ShapeFunctionEnum.Constant:
                        // The constant shape is a ramp from vn0 to vn0 with its first point forced
                        // to zero: vn0 = 100 gives 0, 100, 100, and so on. vn1 is ignored.
                        NormalStressl = Operations.GenerateLinear(cicli, num_pass, (double)vn0, (double)vn0);
                        NormalStressl[0] = 0;
                        break;
                    case ShapeFunctionEnum.Linear:
                        NormalStressl = Operations.GenerateLinear(cicli, num_pass, vn0, vn1);
                        break;
                    case ShapeFunctionEnum.Cycles:
                        NormalStressl = Operations.GenerateCycles(cicli, num_pass, vn0, vn1);
                        break;
                }
            }
            DataRow nuovo_dt;
            for (int index = 0; index < Strainl.Length; index++)
            {
                nuovo_dt = dt.NewRow();
                nuovo_dt[Strain] = Strainl[index];
                if (_showN == true)
                {
                    nuovo_dt[NormalStress] = NormalStressl[index];
                }
                dt.Rows.Add(nuovo_dt);
            }
            nuovo_dt = null;

            // Grid columns are rebuilt to match the table, each taking an equal share of the width
            // through star sizing.
            dataGrid.Columns.Clear();

            DataGridTextColumn Metraggio = new DataGridTextColumn();
            Metraggio.Binding = new System.Windows.Data.Binding(Strain);
            Metraggio.Header = Strain;
            Metraggio.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            dataGrid.Columns.Add(Metraggio);
            Metraggio = null;

            if (_showN == true)
            {
                Metraggio = new DataGridTextColumn();
                Metraggio.Binding = new System.Windows.Data.Binding(NormalStress);
                Metraggio.Header = NormalStress;
                Metraggio.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                dataGrid.Columns.Add(Metraggio);
                Metraggio = null;
            }

            UpdateDataGrid(0);
        }
        /// <summary>
        /// With the default -1 the grid's current selection is kept. ItemsSource is cleared first
        /// so the grid rebinds to the new view. The selection is restored only when it still falls
        /// within the row count.
        /// </summary>
        private void UpdateDataGrid(int SelectedIndex = -1)
        {
            if (SelectedIndex == -1)
            {
                SelectedIndex = this.dataGrid.SelectedIndex;
            }
            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = dt.DefaultView;
            dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            if ((SelectedIndex >= 0) && (SelectedIndex < dt.Rows.Count))
            {
                this.dataGrid.SelectedIndex = SelectedIndex;
            }
        }
        /// <summary>
        /// Regenerates with the current _showN, so the stress column stays as last initialised.
        /// </summary>
        private void buttonWizardRun_Click(object sender, RoutedEventArgs e)
        {
            initDataGridFromWizard(_showN);
            this.onUpdateTable();
            this.onRun();
        }
        /// <summary>
        /// Runs on dt as it stands, without regenerating it from the wizard inputs.
        /// </summary>
        private void buttonTableRun_Click(object sender, RoutedEventArgs e)
        {
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                this.onRun();
            }
            else
            {
                MessageBoxWindow.Show("Unable to run: Load history not defined!", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }
        /// <summary>
        /// Copies each row's cells into double arrays in row order. _NormalStress is null when the
        /// stress column is off, and both outputs are null when the table has no rows.
        /// </summary>
        public void GetLoad(out double[] _Strain, out double[] _NormalStress)
        {
            if (dt.Rows.Count > 0)
            {
                _Strain = new double[dt.Rows.Count];
                if (_showN == true)
                    _NormalStress = new double[dt.Rows.Count];
                else
                    _NormalStress = null;
                for (int index = 0; index < dt.Rows.Count; index++)
                {
                    _Strain[index] = System.Convert.ToDouble(dt.Rows[index][Strain]);
                    if (_showN == true)
                    {
                        _NormalStress[index] = System.Convert.ToDouble(dt.Rows[index][NormalStress]);
                    }
                }
            }
            else
            {
                _Strain = null;
                _NormalStress = null;
            }
        }
        /// <summary>
        /// Reads the input control, not the table, with the same rounding as
        /// initDataGridFromWizard.
        /// </summary>
        public int GetNumPoints()
        {
            return System.Convert.ToInt32(this.unitsControlNumOfSteps.Value);
        }
        public int GetNumLoop()
        {
            return System.Convert.ToInt32(this.unitsControlNumLoops.Value);
        }
        /// <summary>
        /// Writes the given values into the wizard controls before rebuilding, so later
        /// GetNumPoints and GetNumLoop calls return them. The normal-stress inputs are left as they
        /// are.
        /// </summary>
        public void Run(float InitialStrain, float FinalStrain, int NumLoop, int NumPointsPerLoop)
        {
            this.unitsControlUi.Value = InitialStrain;
            this.unitsControlUf.Value = FinalStrain;
            this.unitsControlNumLoops.Value = NumLoop;
            this.unitsControlNumOfSteps.Value = NumPointsPerLoop;
            initDataGridFromWizard(_showN);
            this.onUpdateTable();
            this.onRun();
        }

        /// <summary>
        /// Rebuilds from whatever the wizard controls hold now.
        /// </summary>
        public void Run( )
        {
            initDataGridFromWizard(_showN);
            this.onUpdateTable();
            this.onRun();
        }
        /// <summary>
        /// Maps the combo index to a shape and shows the final-value input only for the linear and
        /// cyclic shapes. Any other index keeps the previous shape. The table is then regenerated
        /// and both events are raised.
        /// </summary>
        private void ComboBoxN_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (this.ComboBoxN.SelectedIndex)
            {
                case 0:
                    _shapeFunctionN = ShapeFunctionEnum.Constant;
                    this.labelNi.Content = "N = ";
                    this.labelNf.Visibility = Visibility.Hidden;
                    this.unitsControlNf.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    _shapeFunctionN = ShapeFunctionEnum.Linear;
                    this.labelNi.Content = "Ni = ";
                    this.labelNf.Visibility = Visibility.Visible;
                    this.unitsControlNf.Visibility = Visibility.Visible;
                    break;
                case 2:
                    _shapeFunctionN = ShapeFunctionEnum.Cycles;
                    this.labelNi.Content = "Ni = ";
                    this.labelNf.Visibility = Visibility.Visible;
                    this.unitsControlNf.Visibility = Visibility.Visible;
                    break;
            }
            buttonWizardRun_Click(sender, e);
        }
        /// <summary>
        /// Each input change rebuilds the table and raises both events; the null args are never
        /// read by buttonWizardRun_Click.
        /// </summary>
        private void UnitsControlNumLoops_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            buttonWizardRun_Click(sender, null);
        }
        private void UnitsControlNumOfSteps_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            buttonWizardRun_Click(sender, null);
        }
        private void UnitsControlUi_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            buttonWizardRun_Click(sender, null);
        }
        private void UnitsControlUf_ValueChanged(object sender, CommonIDEControls.CustomStandard.UnitsControl.ValueChangedEventArgs e)
        {
            buttonWizardRun_Click(sender, null);
        }
    }
}
