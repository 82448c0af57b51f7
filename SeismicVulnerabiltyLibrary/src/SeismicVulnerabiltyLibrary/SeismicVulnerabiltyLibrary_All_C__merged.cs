/*
 * Shows and lets the user tune a seismic vulnerability assessment built on an executed nonlinear
 * static analysis. Controls are filled from the shared SeismicVulnerability object, its items are
 * listed in three grids, and its capacity curves, bilinear curve and demand/capacity points are
 * drawn on a graph control. Each input handler writes the new value into that object, then Run
 * re-executes the checker on it and refreshes the grids, graph and derived values. The
 * _suspendEvents flag silences handlers while controls are set from code, so nothing takes effect
 * until Window_Loaded has run init. The graph can also be saved as a PNG for a report.
 */
namespace SeismicVulnerabiltyLibrary
{
    using Objects;
    using Objects.Analyses;
    using Objects.Others;
    using Objects.SeismicVulnerabilityAssessment;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ModelLibrary;
    using ZedGraph;
    using IDEcontrols.CustomStandard;
    using MatrixManager;
    using Microsoft.Xna.Framework;
    using EventLoggerAndDebug;
    using System.ComponentModel;
    using UtilityLibrary;
    using UtilityLibrary.Matematics;
    using UtilityLibrary.Units;

    public partial class SeismicVulnerabilityDetailMethodAWindow : Window
    {
        /// <summary>
        /// Rebuilt by UpdateTable: tab1 holds items with a displacement safety factor, tab2 items
        /// with a PGA factor and tab3 items with a Qstar factor, so one item can sit in several
        /// grids.
        /// </summary>
        private ObservableCollection<SeismicVulnerabilityItem> tab1 = new ObservableCollection<SeismicVulnerabilityItem>();
        private ObservableCollection<SeismicVulnerabilityItem> tab2 = new ObservableCollection<SeismicVulnerabilityItem>();
        private ObservableCollection<SeismicVulnerabilityItem> tab3 = new ObservableCollection<SeismicVulnerabilityItem>();
        /// <summary>
        /// Maps each combo box index to its model point, in the order init enumerated them, so a
        /// selection index can be turned back into a point.
        /// </summary>
        private SortedList<int, ModelPoint> ModelPoints = [];
        /// <summary>
        /// Symbols from the default unit set; updateGraph replaces the length and force symbols
        /// with "cm" and "kN" before labelling the axes.
        /// </summary>
        private string unit_len = UnitsManagement.UnitSetDefault.GetSymbol(UtilityLibrary.Tipi.DimensionalFigureEnum.Len);
        private string unit_force = UnitsManagement.UnitSetDefault.GetSymbol(UtilityLibrary.Tipi.DimensionalFigureEnum.Force);
        private string unit_forcePerLen = UnitsManagement.UnitSetDefault.GetSymbol(UtilityLibrary.Tipi.DimensionalFigureEnum.ForcePerLen);
        private bool _canShow;
        /// <summary>
        /// True while controls are being set from code; handlers and updateGraph return early so
        /// programmatic value changes neither write back into the assessment nor start Run
        /// recursively.
        /// </summary>
        private bool _suspendEvents;
        private string _resultsDirectory;
        private SeismicVulnerability _SeismicVulnerability;
        private Collections _collections;
        private Model _model;
        /// <summary>
        /// Executed nonlinear static analyses keyed by analysis key; updateGraph indexes this by
        /// the assessment's AnalysisKey, so that key must be present once init has run.
        /// </summary>
        private SortedList<int, Analysis> NonLinearStaticAnalysesExecuted;
        private SortedList<int, Analysis> ModalAnalysesExecuted;
        public bool CanShow
        {
            get { return _canShow; }
            set { _canShow = value; }
        }

        /// <summary>
        /// Only stores references and checks model points; CanShow turns false with a warning when
        /// there are none, so the caller should test it before showing. Controls are filled later,
        /// by init from Window_Loaded.
        /// </summary>
        public SeismicVulnerabilityDetailMethodAWindow(Model model, string ResultsDirectory, SeismicVulnerability SV)
        {
            // Set before InitializeComponent so that control events raised while the XAML loads
            // are ignored.
            _suspendEvents = true;
            _model = model;
            _collections = model.Collections;
            _resultsDirectory = ResultsDirectory;
            _SeismicVulnerability = SV;

            if (_collections.ModelPoints.Count > 0)
            {
                _canShow = true;
            }
            else
            {
                _canShow = false;
                MessageBoxWindow.Show("Unable to show push-over curve because no model points are defined.", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, 0f, 0f);
            }

            InitializeComponent();
            Icon = ResourcesManager.ImageHelper.Icon;
        }

        /// <summary>
        /// Fills every control from the assessment with events suspended, then clears the flag and
        /// draws the graph once at the end; toggle and selection events raised while filling do
        /// nothing.
        /// </summary>
        public void init()
        {
            _suspendEvents = true;

            // k is the combo index of the point being added; idx_default stays -1 when no point
            // matches ControlPoint, leaving the combo unselected. With three points and the
            // control point second, idx_default ends at 1.
            int k = -1;
            int idx_default = -1;
            foreach (ModelPoint modelPoint in _collections.ModelPoints.Collection.Values)
            {
                k++;
                comboBoxModelPoints.Items.Add(modelPoint.ToString());
                ModelPoints.Add(k, modelPoint);
                if (modelPoint.Key == _SeismicVulnerability.ControlPoint)
                {
                    idx_default = k;
                }
            }

            comboBoxModelPoints.SelectedIndex = idx_default;

            NonLinearStaticAnalysesExecuted = _collections.GetNonLinearStaticAnalysesExecuted();

            // Indexes Analyses directly, so the assessment's AnalysisKey must exist in the
            // collection.
            LabelAnalysis.Content = _collections.Analyses[_SeismicVulnerability.AnalysisKey].GetName(_collections.LoadCombinations, _SeismicVulnerability.Combination);

            // The modal combo always starts with a fixed inverse triangular entry whose Tag is
            // null, so index 0 means the triangular distribution and is the default selection.
            idx_default = 0;
            k = -1;
            {
                ComboBoxItem item = new ComboBoxItem
                {
                    Content = "Inverse triangular",
                    Tag = null
                };
                k++;
                if (_SeismicVulnerability.ModalAnalysisKey == SeismicVulnerability.TriangularKey)
                {
                    idx_default = k;
                }
                comboBoxModalAnalysis.Items.Add(item);
            }


            // Each executed state of each executed modal analysis gets its own entry with the
            // state as Tag; if several states of the matching analysis are executed, the last
            // one's index is selected.
            ModalAnalysesExecuted = _collections.GetModalAnalysesExecuted();

            if (ModalAnalysesExecuted.Count > 0)
            {
                foreach (Analysis v in ModalAnalysesExecuted.Values)
                {
                    foreach (AnalysisState w in v.States.Values)
                    {
                        if (w.IsExecuted())
                        {
                            ComboBoxItem item = new ComboBoxItem
                            {
                                Content = v.GetName(_collections.LoadCombinations, w.Combination),
                                Tag = w
                            };
                            k++;
                            if (v.Key == _SeismicVulnerability.ModalAnalysisKey)
                            {
                                idx_default = k;
                            }
                            comboBoxModalAnalysis.Items.Add(item);
                        }
                    }
                }


                // Reached only when some modal analysis was executed; otherwise the combo holds
                // just the triangular entry with nothing selected. The selection handler this
                // raises reaches Run, which returns because events are still suspended.
                comboBoxModalAnalysis.SelectedIndex = idx_default;
            }


            comboBoxModalAnalysis.IsReadOnly = !_SeismicVulnerability.CustomModalAnalysis;
            checkBoxCustomModalAnalysis.IsChecked = _SeismicVulnerability.CustomModalAnalysis;

            checkBoxUltimateStep.IsChecked = _SeismicVulnerability.CustomUltimateStep;
            // The ultimate-step spinner moves by StepSave and is capped at the step count of the
            // analysis state for the chosen combination.
            DecimalUpDownStep.Value = _SeismicVulnerability.UltimateStep;
            DecimalUpDownStep.Increment = _SeismicVulnerability.StepSave;
            DecimalUpDownStep.Maximum = _collections.Analyses[_SeismicVulnerability.AnalysisKey].States[_SeismicVulnerability.Combination].Step;
            DecimalUpDownStep.IsReadOnly = !_SeismicVulnerability.CustomUltimateStep;


            // Mode controls are set only when the modal key names an existing analysis; their
            // maximum is the step count of that analysis's state keyed 1.
            if (_collections.Analyses.ContainsKey(_SeismicVulnerability.ModalAnalysisKey))
            {
                checkBoxMode.IsChecked = _SeismicVulnerability.CustomMode;
                DecimalUpDownMode.Value = _SeismicVulnerability.Mode;
                DecimalUpDownMode.Maximum = _collections.Analyses[_SeismicVulnerability.ModalAnalysisKey].States[1].Step;
                DecimalUpDownMode.IsReadOnly = !_SeismicVulnerability.CustomMode;
            }

            // Derived values held in the assessment; Run and the mode handler refresh them after
            // every recalculation.
            UnitsControlGammaFactor.Value = Convert.ToSingle(_SeismicVulnerability.GammaFactor);
            UnitsControlMass.Value = Convert.ToSingle(_SeismicVulnerability.MassStar);
            UnitsControlStiffness.Value = Convert.ToSingle(_SeismicVulnerability.Kstar);
            UnitsControlTstar.Value = Convert.ToSingle(_SeismicVulnerability.Tstar);

            // The grids are filled before the toggles are checked; each toggle's Checked handler
            // calls updateGraph, which returns while suspended, so the single draw happens at the
            // last line. ToogleButton5 is left as the XAML defines it.
            UpdateTable();
            ToogleButton1.IsChecked = true;
            ToogleButton2.IsChecked = true;
            ToogleButton3.IsChecked = true;
            ToogleButton4.IsChecked = true;
            ToogleButton6.IsChecked = true;
            WindowState = WindowState.Maximized;
            _suspendEvents = false;
            updateGraph();
        }

        /// <summary>
        /// Rebuilds the grids with events suspended, so rebinding and reselecting rows cannot
        /// trigger handlers; key picks the item to select and scroll to.
        /// </summary>
        private void Update(int key = -1)
        {
            _suspendEvents = true;
            UpdateTable(key);
            _suspendEvents = false;
        }

        /// <summary>
        /// Sorts each item into the grids by which safety factors it has, where -1 means that
        /// factor is not available. An item with displacement factor 0.8, PGA factor -1 and Qstar
        /// factor 1.2 goes into grids 1 and 3.
        /// </summary>
        private void UpdateTable(int key = -1)
        {
            tab1.Clear();
            tab2.Clear();
            tab3.Clear();

            // Running minimum of each factor, with -1 meaning no value seen yet, so the first
            // available factor replaces it instead of being compared with -1.
            double minSLO = -1;
            double minSLD = -1;
            double minSLV = -1;
            SeismicVulnerabilityItem sliDefaultSLO = null;
            SeismicVulnerabilityItem sliDefaultSLD = null;
            SeismicVulnerabilityItem sliDefaultSLV = null;
            foreach (SeismicVulnerabilityItem vsi in _SeismicVulnerability.SeismicVulnerabilityItems.Values)
            {
                if (vsi.SafetyFactorDispl != -1)
                {
                    if (minSLO == -1)
                    {
                        minSLO = vsi.SafetyFactorDispl;
                    }
                    else
                    {
                        minSLO = Math.Min(minSLO, vsi.SafetyFactorDispl);
                    }
                    tab1.Add(vsi);
                    if (vsi.Key == key)
                    {
                        sliDefaultSLO = vsi;
                    }
                }

                if (vsi.SafetyFactorPGA != -1)
                {
                    if (minSLD == -1)
                    {
                        minSLD = vsi.SafetyFactorPGA;
                    }
                    else
                    {
                        minSLD = Math.Min(minSLD, vsi.SafetyFactorPGA);
                    }

                    tab2.Add(vsi);
                    if (vsi.Key == key)
                    {
                        sliDefaultSLD = vsi;
                    }
                }

                if (vsi.SafetyFactorQstar != -1)
                {
                    if (minSLV == -1)
                    {
                        minSLV = vsi.SafetyFactorQstar;
                    }
                    else
                    {
                        minSLV = Math.Min(minSLV, vsi.SafetyFactorQstar);
                    }

                    tab3.Add(vsi);
                    if (vsi.Key == key)
                    {
                        sliDefaultSLV = vsi;
                    }
                }
            }

            // Sources are detached first so each grid rebinds to its refilled collection; a grid
            // whose collection is empty stays unbound.
            DataGrid1.ItemsSource = null;
            DataGrid2.ItemsSource = null;
            DataGrid3.ItemsSource = null;

            if (tab1.Count > 0)
            {
                DataGrid1.ItemsSource = tab1;
                // A row is selected and scrolled into view only when an item's key matched the
                // requested key; the default -1 selects nothing unless an item has that key.
                if (sliDefaultSLO != null)
                {
                    DataGrid1.SelectedItem = sliDefaultSLO;
                    DataGrid1.ScrollIntoView(DataGrid1.SelectedItem);
                }
            }
            if (tab2.Count > 0)
            {
                DataGrid2.ItemsSource = tab2;
                if (sliDefaultSLD != null)
                {
                    DataGrid2.SelectedItem = sliDefaultSLD;
                    DataGrid2.ScrollIntoView(sliDefaultSLD);
                }
            }
            if (tab3.Count > 0)
            {
                DataGrid3.ItemsSource = tab3;
                if (sliDefaultSLV != null)
                {
                    DataGrid3.SelectedItem = sliDefaultSLV;
                    DataGrid3.ScrollIntoView(sliDefaultSLV);
                }
            }
        }

        /// <summary>
        /// The graph control is set up with its legend on the right before init draws into it, then
        /// sized.
        /// </summary>
        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GrapichsUserControl1.UserControl_Loaded(LegendPos.Right, e);
            init();
            SetSize();
        }

        /// <summary>
        /// Ignored while controls are being filled, so resizing during init does not resize the
        /// graph early.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            SetSize();
        }

        /// <summary>
        /// Clears the graph control's content when the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GrapichsUserControl1.Clear();
        }

        private void SetSize()
        {
            GrapichsUserControl1.SetSize(0, 0);
        }

        /// <summary>
        /// Redraws every enabled curve from the values stored in the assessment; does nothing while
        /// suspended. In normalized mode each force is divided by the state's Fo, so F = 500 with
        /// Fo = 2000 plots as 0.25 on the λ axis.
        /// </summary>
        private void updateGraph()
        {
            if (_suspendEvents)
            {
                return;
            }

            Analysis analysis = NonLinearStaticAnalysesExecuted[_SeismicVulnerability.AnalysisKey];
            int combination = _SeismicVulnerability.Combination;
            bool normalized = ToogleButton6.IsChecked.Value;
            double g = analysis.States[combination].Fo;
            if (analysis != null)
            {
                GrapichsUserControl1.Clear();
                // Axis labels use fixed cm and kN, matching the click tooltip.
                unit_len = "cm";
                unit_force = "kN";
                string title = analysis.GetName(_model.Collections.LoadCombinations, combination) + ")";
                if (!normalized)
                {
                    GrapichsUserControl1.Set(title, "d [" + unit_len + "]", "F [" + unit_force + "]", title,
                        UtilityLibrary.Tipi.DimensionalFigureEnum.Len,
                        UtilityLibrary.Tipi.DimensionalFigureEnum.Force,
                        false,
                        true,
                        true,
                        true,
                        false,
                        ZedGraph.AxisType.Linear,
                        ZedGraph.AxisType.Linear,
                        false,
                        false,
                        false);
                }
                else
                {
                    GrapichsUserControl1.Set(title, "d [" + unit_len + "]", "λ = F/W", title,
                        UtilityLibrary.Tipi.DimensionalFigureEnum.Len,
                        UtilityLibrary.Tipi.DimensionalFigureEnum.Pure,
                        false,
                        true,
                        true,
                        true,
                        false,
                        ZedGraph.AxisType.Linear,
                        ZedGraph.AxisType.Linear,
                        false,
                        false,
                        false);
                }
                GrapichsUserControl1.ShowLegend(true);
                double xmax = 0;
                double ymax = 0;
                float lineWitdh = 4;
                float lineWitdhThinLine = 1;

                // Curves are wrapped in VectorList so normalization can divide them with the /
                // operator; displacements are never scaled.
                VectorList F1 = new VectorList(_SeismicVulnerability.F1);
                VectorList F2 = new VectorList(_SeismicVulnerability.F2);
                VectorList F = new VectorList(_SeismicVulnerability.F);
                VectorList F_star1 = new VectorList(_SeismicVulnerability.F_star1);
                VectorList F_star2 = new VectorList(_SeismicVulnerability.F_star2);
                VectorList F_star = new VectorList(_SeismicVulnerability.F_star);

                // The bilinear curve comes from the first assessment item only; First throws when
                // the item list is empty.
                VectorList F_bilinear = new VectorList(_SeismicVulnerability.SeismicVulnerabilityItems.First().Value.F_bilinear);
                VectorList d_bilinear = new VectorList(_SeismicVulnerability.SeismicVulnerabilityItems.First().Value.D_bilinear);

                if (normalized)
                {
                    F1 = F1 / g;
                    F2 = F2 / g;
                    F = F / g;
                    F_star1 = F_star1 / g;
                    F_star2 = F_star2 / g;
                    F_star = F_star / g;
                    F_bilinear = F_bilinear / g;
                }

                if (ToogleButton1.IsChecked.Value == true)
                {
                    // When the ultimate step comes before the last step the curve is drawn in two
                    // parts of one colour: d1/F1 as the thick labelled branch and d2/F2 as a thin
                    // unlabelled tail. Otherwise the whole curve is drawn thick.
                    if (_SeismicVulnerability.UltimateStep < _SeismicVulnerability.LastStep)
                    {
                        GrapichsUserControl1.AddCurve(_SeismicVulnerability.d1.ToArray, F1.ToArray, DefaultValues.Colors[0], "(F,d)", ZedGraph.SymbolType.None, null, true, lineWitdh, 7, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);
                        GrapichsUserControl1.AddCurve(_SeismicVulnerability.d2.ToArray, F2.ToArray, DefaultValues.Colors[0], "", ZedGraph.SymbolType.None, null, true, lineWitdhThinLine, 7, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);
                    }
                    else
                    {
                        GrapichsUserControl1.AddCurve(_SeismicVulnerability.d.ToArray, F.ToArray, DefaultValues.Colors[0], "(F,d)", ZedGraph.SymbolType.None, null, true, lineWitdh, 7, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);
                    }
                    // Axis extent is read at index Nstep of the full curve, so Nstep must lie
                    // within d and F.
                    xmax = Math.Max(xmax, _SeismicVulnerability.d[_SeismicVulnerability.Nstep]);
                    ymax = Math.Max(ymax, F[_SeismicVulnerability.Nstep]);
                }
                if (ToogleButton2.IsChecked.Value == true)
                {
                    if (_SeismicVulnerability.UltimateStep < _SeismicVulnerability.LastStep)
                    {
                        GrapichsUserControl1.AddCurve(_SeismicVulnerability.d_star1.ToArray, F_star1.ToArray, DefaultValues.Colors[1], "(F*,d*)", ZedGraph.SymbolType.None, null, true, lineWitdh, 7, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);
                        GrapichsUserControl1.AddCurve(_SeismicVulnerability.d_star2.ToArray, F_star2.ToArray, DefaultValues.Colors[1], "", ZedGraph.SymbolType.None, null, true, lineWitdhThinLine, 7, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);
                    }
                    else
                    {
                        GrapichsUserControl1.AddCurve(_SeismicVulnerability.d_star.ToArray, F_star.ToArray, DefaultValues.Colors[1], "(F*,d*)", ZedGraph.SymbolType.None, null, true, lineWitdh, 7, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);
                    }

                    // For the starred curve the extent is read from the first branch, d_star1 and
                    // F_star1, at index Nstep, whichever form was drawn.
                    xmax = Math.Max(xmax, _SeismicVulnerability.d_star1[_SeismicVulnerability.Nstep]);
                    ymax = Math.Max(ymax, F_star1[_SeismicVulnerability.Nstep]);

                }
                if (ToogleButton3.IsChecked.Value == true)
                {
                    GrapichsUserControl1.AddCurve(d_bilinear.ToArray, F_bilinear.ToArray, System.Drawing.Color.Black, "Bilinear", ZedGraph.SymbolType.None, null, true, lineWitdh, 7, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);
                    // The bilinear extent is taken from its third point, index 2, so that curve
                    // needs at least three points.
                    xmax = Math.Max(xmax, d_bilinear[2]);
                    ymax = Math.Max(ymax, F_bilinear[2]);
                }
                if (ToogleButton4.IsChecked.Value == true)
                {
                    float size = 20;
                    string name = "";
                    ZedGraph.SymbolType symbol = ZedGraph.SymbolType.Circle;
                    // Items are walked from last to first. Each item whose check gives a result
                    // gets two markers sharing its limit-state symbol: demand at d_demand and
                    // capacity at d_capacity, green when satisfied and red otherwise.
                    for (int i = _SeismicVulnerability.SeismicVulnerabilityItems.Count - 1; i >= 0; i--)
                    {
                        SeismicVulnerabilityItem item = _SeismicVulnerability.SeismicVulnerabilityItems.Values[i];
                        bool? b = item.CheckSatisfied();
                        if (b != null)
                        {
                            System.Drawing.Color color = System.Drawing.Color.Red;
                            if (b.Value == true)
                            {
                                color = System.Drawing.Color.Green;
                            }


                            symbol = GetSymbolType(item.NameSmall);
                            name = "Demand(" + item.NameSmall + ")";

                            double dItem = item.d_demand;
                            // The marker's height is read off the bilinear curve by interpolation
                            // at the item's displacement, so markers lie on that curve.
                            double modalForce_demand_item = Operations.Interpola(d_bilinear.theData, F_bilinear.theData, dItem, true);

                            double[] x = [dItem];
                            double[] y = [modalForce_demand_item];

                            GrapichsUserControl1.AddCurve(x, y, color, name, symbol, null, true, 2, size, false, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);

                            xmax = Math.Max(xmax, dItem);
                            ymax = Math.Max(ymax, modalForce_demand_item);

                            name = "Capacity(" + item.NameSmall + ")";
                            dItem = item.d_capacity;
                            modalForce_demand_item = Operations.Interpola(d_bilinear.theData, F_bilinear.theData, dItem, true);

                            x = [dItem];
                            y = [modalForce_demand_item];

                            GrapichsUserControl1.AddCurve(x, y, color, name, symbol, null, true, 2, size, true, false, 1.0, System.Drawing.Drawing2D.DashStyle.Solid);

                            xmax = Math.Max(xmax, dItem);
                            ymax = Math.Max(ymax, modalForce_demand_item);
                        }
                    }
                }
                // When checked, both axes run from 0 to 110% of the largest plotted extent, e.g.
                // xmax 10 becomes 11; otherwise the limits are passed as zeros with the first flag
                // false.
                if (ToogleButton5.IsChecked.Value == true)
                {
                    xmax *= 1.1;
                    ymax *= 1.1;
                    GrapichsUserControl1.SetAxisLimits(true, false, 0, xmax, 0, ymax);
                }
                else
                {
                    GrapichsUserControl1.SetAxisLimits(false, false, 0, 0, 0, 0);
                }
                GrapichsUserControl1.SetSize(0, 0);
            }
        }

        /// <summary>
        /// Maps the four names SLO, SLD, SLV and SLC to distinct marker shapes; any other name gets
        /// a star.
        /// </summary>
        private ZedGraph.SymbolType GetSymbolType(string NameSmall)
        {
            ZedGraph.SymbolType symbol = ZedGraph.SymbolType.Star;
            switch (NameSmall)
            {
                case "SLO":
                    symbol = ZedGraph.SymbolType.Circle;
                    break;

                case "SLD":
                    symbol = ZedGraph.SymbolType.Square;
                    break;

                case "SLV":
                    symbol = ZedGraph.SymbolType.Diamond;
                    break;

                case "SLC":
                    symbol = ZedGraph.SymbolType.Triangle;
                    break;
            }
            return symbol;
        }

        /// <summary>
        /// Each toggle only redraws; updateGraph reads all toggles itself, so the handlers need no
        /// state of their own.
        /// </summary>
        private void ToggleButton1_Checked(object sender, RoutedEventArgs e)
        {
            updateGraph();
        }

        private void ToggleButton2_Checked(object sender, RoutedEventArgs e)
        {
            updateGraph();
        }

        private void ToggleButton3_Checked(object sender, RoutedEventArgs e)
        {
            updateGraph();
        }

        private void ToggleButton4_Checked(object sender, RoutedEventArgs e)
        {
            updateGraph();
        }

        private void ToggleButton5_Checked(object sender, RoutedEventArgs e)
        {
            updateGraph();
        }

        private void ToggleButton6_Checked(object sender, RoutedEventArgs e)
        {
            updateGraph();
        }

        /// <summary>
        /// Writes the spinner's value, converted to an integer, into UltimateStep and reruns only
        /// when it differs, so setting the same value again causes no recalculation.
        /// </summary>
        private void DecimalUpDownStep_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_suspendEvents)
            {
                return;
            }

            bool changed = _SeismicVulnerability.UltimateStep != Convert.ToInt32(DecimalUpDownStep.Value);
            _SeismicVulnerability.UltimateStep = Convert.ToInt32(DecimalUpDownStep.Value);
            if (changed)
            {
                Run();
            }
        }

        private void DecimalUpDownMode_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_suspendEvents)
            {
                return;
            }
            // After Run the derived values are refreshed here as well as in Run.
            bool changed = _SeismicVulnerability.Mode != Convert.ToInt32(DecimalUpDownMode.Value);
            _SeismicVulnerability.Mode = Convert.ToInt32(DecimalUpDownMode.Value);
            if (changed)
            {
                Run();
                UnitsControlGammaFactor.Value = Convert.ToSingle(_SeismicVulnerability.GammaFactor);
                UnitsControlMass.Value = Convert.ToSingle(_SeismicVulnerability.MassStar);
                UnitsControlStiffness.Value = Convert.ToSingle(_SeismicVulnerability.Kstar);
                UnitsControlTstar.Value = Convert.ToSingle(_SeismicVulnerability.Tstar);
            }
        }

        private void comboBoxModelPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            // The selected index is looked up in the index-to-point map filled by init; a change
            // of control point reruns the checker.
            ModelPoint modelPoint = ModelPoints[comboBoxModelPoints.SelectedIndex];
            bool changed = _SeismicVulnerability.ControlPoint != modelPoint.Key;
            _SeismicVulnerability.ControlPoint = modelPoint.Key;
            if (changed)
            {
                Run();
            }
        }

        /// <summary>
        /// Has no suspend check of its own and relies on Run's guard. A Tag holding an analysis
        /// state selects that state's analysis key, while the null-tagged first entry selects the
        /// triangular key; any selection reruns.
        /// </summary>
        private void comboBoxModalAnalysis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxModalAnalysis.SelectedItem is ComboBoxItem cbi)
            {
                if (cbi.Tag is AnalysisState analysisState)
                {
                    bool changed = true;
                    _SeismicVulnerability.ModalAnalysisKey = analysisState.AnalysisKey;
                    if (changed)
                    {
                        Run();
                    }
                }
                else
                {
                    bool changed = true;
                    _SeismicVulnerability.ModalAnalysisKey = SeismicVulnerability.TriangularKey;

                    if (changed)
                    {
                        Run();
                    }
                }
            }
        }

        private void GrapichsUserControl1_MouseClickOnPoint(object sender, object e)
        {

            // The event argument is cast directly, so the graph control must raise this event with
            // MouseClickOnPointEventArgs.
            int idx = ((GraphichsUserControl.MouseClickOnPointEventArgs)e).PointIndex;
            Vector2 v = ((GraphichsUserControl.MouseClickOnPointEventArgs)e).MousePosition;
            // Tooltip shows the clicked point's index as the step and the mouse coordinates with
            // fixed cm and kN units.
            GrapichsUserControl1.ToolTipInMouseClick = "Step " + idx.ToString() + ", U=" + v.X.ToString() + " cm, F=" + v.Y.ToString() + " kN";
        }

        private void GrapichsUserControl1_MouseClickOnPolygon(object sender, object e)
        {

        }

        /// <summary>
        /// Recalculates the assessment in place and refreshes the view; returns at once while
        /// suspended, which also blocks re-entry from handlers raised during a recalculation.
        /// </summary>
        private void Run()
        {
            if (_suspendEvents)
            {
                return;
            }

            _suspendEvents = true;

            SeismicVulnerabilityChecker svc = new();
            svc.RunMetodoA_NTC18(_model, _SeismicVulnerability);

            // Cleared before the refresh because updateGraph returns while the flag is set; the
            // grid refresh below therefore runs with events live.
            _suspendEvents = false;

            UpdateTable();
            updateGraph();

            // Shows the recalculated derived values, the same four fields init fills.
            UnitsControlGammaFactor.Value = (float)_SeismicVulnerability.GammaFactor;
            UnitsControlMass.Value = (float)_SeismicVulnerability.MassStar;
            UnitsControlStiffness.Value = (float)_SeismicVulnerability.Kstar;
            UnitsControlTstar.Value = (float)_SeismicVulnerability.Tstar;
        }

        private void CheckBoxLimitState_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            if (sender is CheckBox checkBox)
            {
                // The checkbox's Tag carries its grid row's item, so the enabled flag is written
                // to that item; a change reruns the checker.
                if (checkBox.Tag is SeismicVulnerabilityItem item)
                {
                    bool changed = item.IsEnabled != checkBox.IsChecked.Value;
                    item.IsEnabled = checkBox.IsChecked.Value;
                    if (changed)
                    {
                        Run();
                    }
                }
            }
        }

        private void DecimalUpDownStepCapacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_suspendEvents)
            {
                return;
            }

            // The spinner's Tag carries its grid row's item; its value, as an integer, becomes
            // that item's Step and a change reruns the checker.
            Xceed.Wpf.Toolkit.DecimalUpDown decimalUpDown = (Xceed.Wpf.Toolkit.DecimalUpDown)sender;
            if (decimalUpDown.Tag is SeismicVulnerabilityItem item)
            {
                bool changed = item.Step != Convert.ToInt32(decimalUpDown.Value);
                item.Step = Convert.ToInt32(decimalUpDown.Value);
                if (changed)
                {
                    Run();
                }

            }
        }

        private void CheckBoxCustomizeStepCapacity_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            if (sender is CheckBox checkBox)
            {
                if (checkBox.Tag is SeismicVulnerabilityItem item)
                {
                    bool changed = item.CustomizeStepCapacity != checkBox.IsChecked.Value;
                    item.CustomizeStepCapacity = checkBox.IsChecked.Value;
                    if (changed)
                    {
                        Run();
                        // Run rebinds the grids and loses the row selection; Update rebuilds them
                        // again with this item selected and scrolled into view.
                        Update(item.Key);
                    }
                }
            }
        }

        private void checkBoxCustomModalAnalysis_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            bool changed = _SeismicVulnerability.CustomModalAnalysis != checkBoxCustomModalAnalysis.IsChecked.Value;
            // Unchecking makes the modal combo read-only, so the chosen modal analysis can be
            // edited only while customizing.
            comboBoxModalAnalysis.IsReadOnly = !checkBoxCustomModalAnalysis.IsChecked.Value;
            _SeismicVulnerability.CustomModalAnalysis = checkBoxCustomModalAnalysis.IsChecked.Value;
            if (changed)
            {
                Run();
                // Selects the grid row whose item key equals the assessment's Key, if any item has
                // it.
                Update(_SeismicVulnerability.Key);
            }
        }
        private void CheckBoxCustomControlPoint_Checked(object sender, RoutedEventArgs e)
        {

        }
        private void CheckBoxUltimateStep_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            // Change detection reads the sender while the stored value reads checkBoxUltimateStep,
            // so both are assumed to be the same control.
            bool changed = _SeismicVulnerability.CustomUltimateStep != ((CheckBox)sender).IsChecked.Value;
            DecimalUpDownStep.IsReadOnly = !checkBoxUltimateStep.IsChecked.Value;
            _SeismicVulnerability.CustomUltimateStep = checkBoxUltimateStep.IsChecked.Value;
            if (changed)
            {
                Run();
                Update(_SeismicVulnerability.Key);
            }
        }

        private void CheckBoxMode_Checked(object sender, RoutedEventArgs e)
        {
            if (_suspendEvents)
            {
                return;
            }

            // Same pattern as the ultimate step: the checkbox toggles the mode spinner's read-only
            // state and a change reruns the checker.
            bool changed = _SeismicVulnerability.CustomMode != ((CheckBox)sender).IsChecked.Value;
            DecimalUpDownMode.IsReadOnly = !checkBoxMode.IsChecked.Value;
            _SeismicVulnerability.CustomMode = checkBoxMode.IsChecked.Value;
            if (changed)
            {
                Run();
                Update(_SeismicVulnerability.Key);
            }
        }

        #region GridSplitter METHODS
        private void GridSplitterVertical_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application until GridSplitter_MouseLeave resets
            // it to the arrow.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollWE;
        }

        private void GridSplitterHorizontal_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollNS;
        }

        private void GridSplitter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        #endregion

        /// <summary>
        /// Resizes the graph to w by h and saves it as a PNG with the legend on top in the report
        /// images directory, created if missing, returning the caption and path. The file name is
        /// appended directly to the directory string.
        /// </summary>
        public ImageInfo CaptureVulnerabilityCurve(double w, double h, string analisys)
        {

            ImageInfo imageInfo = new ImageInfo();
            var outputDir = Model.GetImagesReportDir();
            if (!Directory.Exists(outputDir))
                Directory.CreateDirectory(outputDir);

            imageInfo.Caption = "Stima di vulnerabilità - " + analisys;
            imageInfo.filePath = outputDir + "vulnerabilityCurve_" + analisys + ".png";
            GrapichsUserControl1.SetSize(w, h);
            GrapichsUserControl1.CaptureImage(imageInfo.filePath, true, LegendPos.Top);
            return imageInfo;
        }
    }
}
