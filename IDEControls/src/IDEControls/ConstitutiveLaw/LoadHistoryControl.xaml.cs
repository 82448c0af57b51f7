/*
 * Keeps a load history of U values, and of N values when the _showN flag is set, in a DataTable
 * that is shown through a DataGrid. The table can be generated from wizard inputs or read from a
 * tab-separated text file. Generating goes through initDataGridFromWizard and then onUpdateTable,
 * which raises UpdateTableEvent. Running goes through onRun, which raises RunEvent, and listeners
 * are expected to read the arrays back with GetLoad. Every path replaces or fills the shared dt
 * and sets _showN, so GetLoad returns N only if the latest build kept the N column. Each new table
 * must be rebound with UpdateDataGrid because the grid does not follow DataTable changes.
 */
using CommonIDEControls.CustomStandard;
using EventLoggerAndDebug;
using ModelLibrary;
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;

namespace IDEcontrols.ConstitutiveLaw
{
    /// <summary>
    /// Interaction logic for LoadHistoryControl.xaml
    /// </summary>
    public partial class LoadHistoryControl : UserControl
    {
        public LoadHistoryControl()
        {
            InitializeComponent();
            // Index 0 maps to the Constant N shape in ComboBoxN_SelectionChanged.
            ComboBoxN.SelectedIndex = 0;
        }

        /// <summary>
        /// Chooses how N is generated. It is set only by ComboBoxN_SelectionChanged.
        /// </summary>
        ShapeFunctionEnum _shapeFunctionN;
        /// <summary>
        /// Decides whether an N column exists. It is read by both table builders, AddRowToDataGrid
        /// and GetLoad.
        /// </summary>
        bool _showN = false;
        /// <summary>
        /// Stays null until the first build, so GetLoad and the button handlers depend on a build
        /// having happened.
        /// </summary>
        DataTable dt;

        /// <summary>
        /// Rebuilds the table from the wizard fields. It generates U by cycles and N by the chosen
        /// shape, adds one row per U value, recreates the grid columns and rebinds with the first
        /// row selected.
        /// </summary>
        public void initDataGridFromWizard(bool ShowN)
        {
            _showN = ShowN;
            if (_showN)
            {
                GridN.Visibility = Visibility.Visible;
            }
            else
            {
                GridN.Visibility = Visibility.Hidden;
            }
            dt = new DataTable("LoadCombination");//prima sostituisco tabella
            dt.Columns.Add("U", typeof(float));
            if (_showN)
            {
                dt.Columns.Add("N", typeof(float));
            }
            float ui = unitsControlUi.Value;
            float uf = unitsControlUf.Value;
            float ni = unitsControlNi.Value;
            float nf = unitsControlNf.Value;
            // Convert.ToInt32 rounds a float to the nearest integer, with halves going to even:
            // 2.5 gives 2 and 3.5 gives 4.
            int cicli = Convert.ToInt32(unitsControlNumLoops.Value);
            int steps = Convert.ToInt32(unitsControlNumOfSteps.Value);
            // The row loop below indexes n with u's indices, so the N generators must return at
            // least as many values as GenerateCycles returns here.
            double[] u = Operations.GenerateCycles(cicli, steps, ui, uf);
            double[] n = null;
            if (_showN)
            {
                switch (_shapeFunctionN)
                {
                    case ShapeFunctionEnum.Constant:
                        n = Operations.GenerateLinear(cicli, steps, ni, ni);
                        // Constant shape: every N equals ni except row 0, which is zeroed so that
                        // the history starts from N = 0.
                        n[0] = 0;
                        break;
                    case ShapeFunctionEnum.Linear:
                        n = Operations.GenerateLinear(cicli, steps, ni, nf);
                        break;
                    case ShapeFunctionEnum.Cycles:
                        n = Operations.GenerateCycles(cicli, steps, ni, nf);
                        break;
                }
            }
            for (int i = 0; i < u.Length; i++)
            {//appendo nuove righe
                DataRow row = dt.NewRow();
                row["U"] = u[i];
                if (_showN)
                {
                    row["N"] = n[i];
                }
                dt.Rows.Add(row);
            }
            //appendo... non serve a nulla perché il datagrid non mostra nuove righe o nuove celle aggiunte manualmente
            //bisogna assolutamente refreshare
            DataGridTextColumn c1 = new DataGridTextColumn();
            c1.Binding = new System.Windows.Data.Binding("U");
            c1.Header = "U [cm]";
            c1.Width = 100;
            // The columns are cleared and re-added so that a change of _showN never leaves a stale
            // N column bound.
            dataGrid.Columns.Clear();
            dataGrid.Columns.Add(c1);
            if (_showN)
            {
                c1 = new DataGridTextColumn();
                c1.Binding = new System.Windows.Data.Binding("N");
                c1.Header = "N [kN]";
                c1.Width = 100;
                dataGrid.Columns.Add(c1);
            }


            // Passing 0 selects the first row instead of restoring the old selection, which
            // belonged to the replaced table.
            UpdateDataGrid(0);//necessario perché il datagrid non segue in modo dinamico le modifiche del DataTable
        }

        /// <summary>
        /// The default -1 keeps the grid's current selection. The saved index is reapplied only if
        /// it still falls within the row count, so a selection of 12 is dropped when the table has
        /// 10 rows.
        /// </summary>
        private void UpdateDataGrid(int SelectedIndex = -1)
        {
            if (SelectedIndex == -1)
            {
                SelectedIndex = dataGrid.SelectedIndex;//mi salvo la cella selezionata - i casini iniziano qui
            }
            // Clearing ItemsSource first forces a full rebind even when dt is the same object as
            // before.
            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = dt.DefaultView;

            //riseleziono la cella salvata x far vedere che modifico la cella giusta
            if (SelectedIndex >= 0 && SelectedIndex < dt.Rows.Count)
            {
                dataGrid.SelectedIndex = SelectedIndex;
            }
        }
        /// <summary>
        /// Sets the N shape and adapts the labels. The Constant shape hides Nf because only ni is
        /// used.
        /// </summary>
        void ComboBoxN_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBoxN.SelectedIndex)
            {
                case 0:
                    _shapeFunctionN = ShapeFunctionEnum.Constant;
                    labelNi.Content = "N = ";
                    labelNf.Visibility = Visibility.Hidden;
                    unitsControlNf.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    _shapeFunctionN = ShapeFunctionEnum.Linear;
                    labelNi.Content = "Ni = ";
                    labelNf.Visibility = Visibility.Visible;
                    unitsControlNf.Visibility = Visibility.Visible;
                    break;
                case 2:
                    _shapeFunctionN = ShapeFunctionEnum.Cycles;
                    labelNi.Content = "Ni = ";
                    labelNf.Visibility = Visibility.Visible;
                    unitsControlNf.Visibility = Visibility.Visible;
                    break;
            }
            // Every shape change regenerates the table and raises UpdateTableEvent, which replaces
            // any rows loaded from a file.
            buttonWizardRun_Click(sender, e);
        }

        private void buttonWizardRun_Click(object sender, RoutedEventArgs e)
        {
            initDataGridFromWizard(_showN); //updates Data Table and Data Grid
            onUpdateTable();//updates graph
        }

        /// <summary>
        /// Runs the table as it stands, without regenerating it, so a history loaded from a file
        /// runs unchanged.
        /// </summary>
        private void buttonTableRun_Click(object sender, RoutedEventArgs e)
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                onRun();
            }
            else
            {
                MessageBoxWindow.Show("Unable to run: Load history not defined!", UtilityLibrary.Software.NameHiStrA,
                        MessageBoxButton.OK, MessageBoxImage.Error,
                        MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Copies the table into new arrays. Cells holding DBNull stay 0. N is null when _showN is
        /// false, and both arrays are null for an empty table. dt must already exist.
        /// </summary>
        public void GetLoad(out double[] U, out double[] N)
        {
            if (dt.Rows.Count > 0)
            {
                U = new double[dt.Rows.Count];
                if (_showN)
                {
                    N = new double[dt.Rows.Count];
                }
                else
                {
                    N = null;
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["U"] != System.DBNull.Value)
                    {
                        U[i] = Convert.ToDouble(dt.Rows[i]["U"]);
                    }
                    if (_showN && dt.Rows[i]["N"] != System.DBNull.Value)
                    {
                        N[i] = Convert.ToDouble(dt.Rows[i]["N"]);
                    }
                }
            }
            else
            {
                U = null;
                N = null;
            }
        }

        /// <summary>
        /// Regenerates, notifies the graph and then runs, in that order, so listeners see the new
        /// table before RunEvent.
        /// </summary>
        public void Run()
        {
            initDataGridFromWizard(_showN);
            onUpdateTable();
            onRun();
        }

        #region ButtonBrowse


        string _filename = "";
        string line = "";

        /// <summary>
        /// Loads a history from a text file. The table is first recreated with an N column and no
        /// rows. Each line with two tab-separated numbers adds U and N. Each line with a single
        /// number adds U, with N written as 0 only while _showN is on. Lines with other part counts
        /// or values that fail to parse are skipped.
        /// </summary>
        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.InitialDirectory = DefaultValues.lastUserPath;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK && System.IO.File.Exists(openFileDialog1.FileName))
            {
                // The chosen folder is saved so the next dialog opens there.
                DefaultValues.lastUserPath = Path.GetDirectoryName(openFileDialog1.FileName);
                _filename = openFileDialog1.FileName;

                // The N column is created up front so that two-value lines can store N wherever
                // they occur in the file.
                _showN = true;
                initDataGrid(_showN);

                bool hasN = false;
                using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] parts = line.Split('\t');

                        // After one two-value line, hasN keeps _showN on for every later
                        // single-value line, so those rows store N = 0.
                        if (parts.Length == 2)
                        {
                            _showN = true;
                            hasN = true;

                            double val;
                            double val2;
                            if (Operations.TryParseDouble(parts[0], out val) && Operations.TryParseDouble(parts[1], out val2))
                            {
                                AddRowToDataGrid(val, val2);
                            }
                        }
                        else if (parts.Length == 1)
                        {
                            // A single-value line keeps _showN off only while no two-value line
                            // has been read, so a file of single values returns N as null.
                            _showN = hasN;

                            double val;
                            if (Operations.TryParseDouble(line, out val))
                            {
                                AddRowToDataGrid(val, 0);
                            }
                        }
                    }
                }

                // The grid is rebound with the first row selected. UpdateTableEvent is not raised
                // here, so the graph changes only on a later generate or run.
                UpdateDataGrid(0);
            }
        }

        /// <summary>
        /// Recreates the empty table and grid columns for the given _showN. Unlike
        /// initDataGridFromWizard it adds no rows and does not rebind; the caller fills the table
        /// and calls UpdateDataGrid.
        /// </summary>
        public void initDataGrid(bool ShowN)
        {
            _showN = ShowN;
            if (_showN)
            {
                GridN.Visibility = Visibility.Visible;
            }
            else
            {
                GridN.Visibility = Visibility.Hidden;
            }
            dt = new DataTable("LoadCombination");//prima sostituisco tabella

            //Load column
            dt.Columns.Add("U", typeof(float));

            //Normal column
            if (_showN)
            {
                dt.Columns.Add("N", typeof(float));
            }

            float ui = unitsControlUi.Value;
            float uf = unitsControlUf.Value;
            float ni = unitsControlNi.Value;
            float nf = unitsControlNf.Value;
            int cicli = Convert.ToInt32(unitsControlNumLoops.Value);
            int steps = Convert.ToInt32(unitsControlNumOfSteps.Value);

            double[] u = Operations.GenerateCycles(cicli, steps, ui, uf);
            double[] n = null;
            if (_showN)
            {
                switch (_shapeFunctionN)
                {
                    case ShapeFunctionEnum.Constant:
                        n = Operations.GenerateLinear(cicli, steps, ni, ni);
                        n[0] = 0;
                        break;
                    case ShapeFunctionEnum.Linear:
                        n = Operations.GenerateLinear(cicli, steps, ni, nf);
                        break;
                    case ShapeFunctionEnum.Cycles:
                        n = Operations.GenerateCycles(cicli, steps, ni, nf);
                        break;
                }
            }

            DataGridTextColumn c1 = new DataGridTextColumn();
            c1.Binding = new System.Windows.Data.Binding("U");
            c1.Header = "U [cm]";
            c1.Width = 100;
            dataGrid.Columns.Clear();
            dataGrid.Columns.Add(c1);
            if (_showN)
            {
                c1 = new DataGridTextColumn();
                c1.Binding = new System.Windows.Data.Binding("N");
                c1.Header = "N [kN]";
                c1.Width = 100;
                dataGrid.Columns.Add(c1);
            }
        }

        /// <summary>
        /// Appends one row to dt, which must already exist. N is written only while _showN is on;
        /// otherwise the N cell, if the column exists, stays DBNull, and GetLoad reads it as 0.
        /// </summary>
        public void AddRowToDataGrid(double U, double N)
        {
            DataRow row = dt.NewRow();
            row["U"] = U;
            if (_showN)
            {
                row["N"] = N;
            }
            dt.Rows.Add(row);
        }
        #endregion

        #region update_graph
        public delegate void UpdateTableEventHandler(object sender, EventArgs e);
        public event UpdateTableEventHandler UpdateTableEvent;

        /// <summary>
        /// The event is raised only for a non-empty table. Otherwise an error box is shown and
        /// listeners are not called.
        /// </summary>
        protected virtual void onUpdateTable()
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                if (UpdateTableEvent != null)
                {
                    UpdateTableEvent(this, EventArgs.Empty);
                }
            }
            else
            {
                MessageBoxWindow.Show("Unable to Graph: Load history not defined!", UtilityLibrary.Software.NameHiStrA,
                        MessageBoxButton.OK, MessageBoxImage.Error,
                        MessageBoxResult.OK);
            }
        }
        #endregion

        #region run
        public delegate void RunEventHandler(object sender, EventArgs e);
        public event RunEventHandler RunEvent;
        /// <summary>
        /// Same guard as onUpdateTable. RunEvent is raised only when dt holds rows, otherwise an
        /// error box is shown instead.
        /// </summary>
        protected virtual void onRun()
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                if (RunEvent != null)
                {
                    RunEvent(this, EventArgs.Empty);
                }
            }
            else
            {
                MessageBoxWindow.Show("Unable to run: Load history not defined!", UtilityLibrary.Software.NameHiStrA,
                        MessageBoxButton.OK, MessageBoxImage.Error,
                        MessageBoxResult.OK);
            }
        }
        #endregion
        public class MessageData
        {
            public string Id { get; set; }
            public string Message { get; set; }
        }
    }
}
