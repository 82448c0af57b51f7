/*
 * WPF window for choosing report sections and exporting them. On construction it builds a tree
 * with Modelling, Word output and PDF entries, and it ignores checkbox events until the window has
 * loaded. Export walks the tree for checked tables and asks for confirmation when output tables
 * are checked but the analyses list is empty. It then opens a docx save dialog and runs
 * ReportManager.SaveAs on a separate STA thread. ReportManager's progress events are marshalled
 * back to the UI thread through the Dispatcher.
 */
namespace ReportLibrary {
    using ModelLibrary;
    using UtilityLibrary.Tipi;
    using ResourcesManager;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using UtilityLibrary;
    using System.Xml.Serialization;
    using Objects.Analyses;
    using Objects.ElementStates;
    using Objects.Others;
    using DBModelManager;
    using System.Collections;
    using Objects.ModelProperty;
    using IDEcontrols.CustomStandard;
    using ModelLibrary.Wizard.Bridge;
    using Objects.Template;
    using Objects.Material;
    using EventLoggerAndDebug;

    /// <summary>
    /// Interaction logic for ReportWindow.xaml
    /// </summary>
    public partial class ReportWindow : Window {
        public ReportWindow(string PathSessionDir, string PathUserDir, Model model) {
            // Raised before InitializeComponent so that Checked/Unchecked events fired while XAML
            // loads are ignored; Window_Loaded clears it.
            _suspendEvents = true;
            _model = model;
            _pathUserDir = PathUserDir;
            _pathSessionDir = PathSessionDir;
            InitializeComponent();

            Init();
        }

        #region events

        #region events - DataGridAnalyses

        private bool _suspendEvents;
        private Model _model;
        /// <summary>
        /// Created empty by InitAnalyses; the export path reads its values as the analyses list,
        /// and the deselect button clears isSelected on each of them.
        /// </summary>
        public SortedList<int, TableItem> AnalysesSourceItems;
        private string _pathUserDir;
        private string _pathSessionDir;
        /// <summary>
        /// Upper bound for progress; report_ProgressMax keeps it at 1 or more.
        /// </summary>
        private double _progressBarMaxValue = 100;

        private void checkBoxInsideGrid_Checked(object sender, RoutedEventArgs e) {
            if (this._suspendEvents) return;

            checkBoxInsideGrid_ValueChanged(true);
        }

        private void checkBoxInsideGrid_Unchecked(object sender, RoutedEventArgs e) {
            if (this._suspendEvents) return;

            checkBoxInsideGrid_ValueChanged(false);
        }

        private void checkBoxInsideGrid_ValueChanged(bool val) {
        }

        #endregion

        #region events - ButtonExport

        private void ButtonExport_Click(object sender, RoutedEventArgs e) {
            var tabsSelected = new List<ReportTableEnum>();
            var tabsNotSelcted = new List<ReportTableEnum>();
            bool OutputSelected = false;
            // The lists and the output flag are filled by a recursive walk that starts below the
            // root node.
            GetTabs(root.Children, ref tabsSelected, ref tabsNotSelcted, ref OutputSelected);

            if (tabsSelected.Count > 0) {
                List<TableItem> analyses = null;
                // Output tables need analyses; with an empty list, the export continues only if
                // the user answers Yes.
                if (OutputSelected) {
                    analyses = AnalysesSourceItems.Values.ToList();
                    if (analyses.Count == 0) {
                        var result = MessageBoxWindow.Show("No analyses were selected: do you want to continue?", Software.NameHiStrA, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK);
                        if (result == MessageBoxResult.Yes) SaveAs(tabsSelected, tabsNotSelcted, analyses);
                    } else {
                        SaveAs(tabsSelected, tabsNotSelcted, analyses);
                    }
                } else {
                    // When no output table is checked, analyses stays null and is passed on as
                    // null.
                    SaveAs(tabsSelected, tabsNotSelcted, analyses);
                }
                if (analyses != null) analyses = null;
            } else {
                MessageBoxWindow.Show("Unable to export data: no tables were selected", Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            }
            tabsSelected = null;
        }

        IDEcontrols.CustomStandard.ReportTreeItem root;
        private SortedList<int, Analysis> _analyses;

        /// <summary>
        /// Depth-first walk. A disabled node or one with ReportTable 0 is not recorded, but its
        /// children are still visited. An indeterminate (null) IsChecked counts as not selected.
        /// </summary>
        private void GetTabs(List<IDEcontrols.CustomStandard.ReportTreeItem> Children, ref List<ReportTableEnum> tabsSelected, ref List<ReportTableEnum> tabsNotSelected, ref bool OutputSelected) {
            for (int i = 0; i < Children.Count; i++) {
                IDEcontrols.CustomStandard.ReportTreeItem treeItem = Children[i];
                if (treeItem.IsEnabled && treeItem.ReportTable != 0) {
                    if (treeItem.IsChecked.HasValue && (bool)treeItem.IsChecked) {
                        tabsSelected.Add(treeItem.ReportTable);
                        // Element, stage, modal and displacement tables mark the export as needing
                        // analysis output.
                        switch (treeItem.ReportTable) {
                            case ReportTableEnum.Report_Frames:
                            case ReportTableEnum.Report_Links:
                            case ReportTableEnum.Report_Shells:
                            case ReportTableEnum.Report_Nodes:
                            case ReportTableEnum.Report_Solids:
                            case ReportTableEnum.Report_Tendons:
                            case ReportTableEnum.Report_Cables:
                            case ReportTableEnum.Report_Layers:
                            case ReportTableEnum.Report_Fibers:
                            case ReportTableEnum.Report_StageStage:
                            case ReportTableEnum.Report_ModalSumm:
                            case ReportTableEnum.ReportX_Displacements:
                            case ReportTableEnum.ReportY_Displacements:
                            case ReportTableEnum.ReportZ_Displacements:
                                OutputSelected = true;
                                break;
                        }
                    } else {
                        tabsNotSelected.Add(treeItem.ReportTable);
                    }
                }
                if (Children[i].Children.Count > 0) GetTabs(Children[i].Children, ref tabsSelected, ref tabsNotSelected, ref OutputSelected);
            }
        }

        #endregion

        #region events - ComboBoxAnalysisOutput

        private void comboBoxAnalysisOutput_SelectionChanged(object sender, SelectionChangedEventArgs e) {

        }

        private void comboBoxAnalysisStepOutput_AddComboBoxItem(int step) {
            var item = new ComboBoxItem();
            item.Content = TableItem.GetStepString(step);
            item.Tag = step;
        }
        #endregion

        #region events - comboBoxAnalysisStepOutput

        private void comboBoxAnalysisStepOutput_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        #endregion


        #endregion

        #region private methods

        #region private methods - Init

        private void Init() {
            Title = Software.NameHiStrA + " - Tables";
            this.Icon = ImageHelper.Icon;

            InitAnalyses();
            InitTreeView();
        }

        public void InitTreeView() {
            // The tree is rebuilt on each call and assigned to root, which GetTabs reads on
            // export; Initialize runs after all children are attached.
            root = new IDEcontrols.CustomStandard.ReportTreeItem("Report", true) {
                IsInitiallySelected = true,
                Children =
                {

                #region Modelling
    new IDEcontrols.CustomStandard.ReportTreeItem(ReportTableEnum.Report_Modelling, true) {
                    Children =
                    {
                        new IDEcontrols.CustomStandard.ReportTreeItem(ReportTableEnum.Report_Output, true),
                        new IDEcontrols.CustomStandard.ReportTreeItem(ReportTableEnum.PDF, true)
                    }
                },




                #endregion


    }
            };
            root.Initialize();
        }

        private void InitAnalyses() {
            AnalysesSourceItems = new();
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // From here on, checkbox and size events are handled.
            this._suspendEvents = false;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            if (this._suspendEvents) return;
        }

        private void SaveAs(List<ReportTableEnum> tabsSelected, List<ReportTableEnum> tabsNotSelcted, List<TableItem> analyses) {
            var saveDialog = new System.Windows.Forms.SaveFileDialog();
            // Only an empty string falls back to the Personal folder; any other value, including
            // null, is assigned directly.
            if (_pathUserDir != "") {
                saveDialog.InitialDirectory = _pathUserDir;
            } else {
                saveDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            saveDialog.Filter = "Docx document (*.docx)|*.docx";
            saveDialog.FilterIndex = 1;
            saveDialog.RestoreDirectory = true;
            // The default name follows the pattern Report_day_month_year, and the filter offers
            // docx only.
            saveDialog.FileName = "Report_" + DateTime.Now.ToString("dd_MM_yyyy");
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // The export runs off the UI thread so the window stays responsive; the thread is
                // STA because ReportManager.SaveAs can show WPF message boxes. It is a foreground
                // thread, so it keeps the process alive until the export ends.
                var thread = new Thread(() => {
                    SaveAs_InThread(tabsSelected, tabsNotSelcted, analyses, saveDialog.FileName, saveDialog.FilterIndex);
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        private void SaveAs_InThread(List<ReportTableEnum> tabsSelected, List<ReportTableEnum> tabsNotSelcted, List<TableItem> analyses, string FileName, int FilterIndex) {
            // A fresh ReportManager per export keeps one export's model and dictionary apart from
            // the next.
            ReportManager report = new ReportManager();
            // Handlers are attached before SaveAs so that events raised during the export reach
            // the window.
            report.Progress += new ReportManager.ProgressEventHandler(report_Progress);
            report.ProgressMax += new ReportManager.ProgressEventHandler(report_ProgressMax);

            report.SaveAs(_model, FileName, tabsSelected);
        }


        void report_ProgressMax(object sender, ReportManager.ProgressEventArgs e) {
            // Invoke blocks the worker until the UI thread has applied the value; Math.Max turns a
            // reported 0 into 1.
            this.Dispatcher.Invoke(() => {
                _progressBarMaxValue = Math.Max(1, e.Value);
            },
            DispatcherPriority.Normal);
        }
        void report_Progress(object sender, ReportManager.ProgressEventArgs e) {
            this.Dispatcher.Invoke(() => {

            },
            DispatcherPriority.Normal);
        }


        private void buttonSelectAll_Click(object sender, RoutedEventArgs e) {

        }

        private void buttonDeselectAll_Click(object sender, RoutedEventArgs e) {
            // Clears the selection flag on each analysis item; an empty list leaves nothing to do.
            if (AnalysesSourceItems.Count > 0) {
                foreach (var kvp in AnalysesSourceItems) {
                    kvp.Value.isSelected = false;
                }
            }
        }

        private void buttonAddOutput_Click(object sender, RoutedEventArgs e) {

        }

        private void DataGridAnalyses_BeginningEdit(object sender, DataGridBeginningEditEventArgs e) {
            // Cancelling every edit keeps the analyses grid read-only for the user.
            e.Cancel = true;
        }

        private void DataGridAnalyses_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
        }


        #endregion
    }


}
