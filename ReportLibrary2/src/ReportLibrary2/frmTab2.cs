/*
 * Runs a borderless dialog where the user picks the chapters, input tables and output tables of a
 * model report, and the analyses and steps the output tables cover, then writes the report through
 * ReportManager. InitTreeView builds three ReportTreeItem trees and mirrors them into TreeViews.
 * Their check events write IsChecked back to the items, and export reads the items through GetTabs
 * or GetTabsInputAndOutput. Analysis and step choices go from the two combo boxes through
 * btnAggiungi into treeViewAnalysis, whose checked node Tags become the object[] descriptors
 * handed to SaveAsOutput. Every check handler shares the _suspendEvents flag, which must be true
 * while code sets Checked on nodes in bulk. Check states are saved to a semicolon-separated file
 * in the session folder when toolStripButton3 closes the form, and InitTreeView reads them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ModelLibrary;
using IDEcontrols;
using ReportLibrary2.Report;
using LanguageManager;
using static ReportBase.ReportListItems;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System.Data;
using Objects.Analyses;
using Objects.SeismicVulnerabilityAssessment;
using Microsoft.VisualBasic.CompilerServices;
using EventLoggerAndDebug;
using Objects.Loads;
using Objects.Template;
using Objects.Object;
using System.Drawing.Drawing2D;
using System.Windows.Threading;

namespace ReportLibrary2
{
    public partial class frmTab2 : Form
    {
        /// <summary>
        /// Subscribers receive the chapter 5, 8, 9 and 10 selection flags in that order; the event
        /// is static, so every subscriber hears captures started from any instance of the form.
        /// </summary>
        public delegate void CaptureFiguresEventHandler(bool val, bool val2, bool val3, bool val4);
        public static event CaptureFiguresEventHandler CaptureFiguresEvent;
        /// <summary>
        /// Raises CaptureFiguresEvent only when a handler is attached, so an empty invocation list
        /// is skipped rather than invoked.
        /// </summary>
        static void CaptureFigures(bool val, bool val2, bool val3, bool val4)
        {
            if (CaptureFiguresEvent != null)
                CaptureFiguresEvent(val, val2, val3, val4);
        }

        /// <summary>
        /// True while code sets node Checked states that the check handlers must ignore; the
        /// constructor holds it true until the trees and combos are built.
        /// </summary>
        private bool _suspendEvents = false;
        /// <summary>
        /// Offset applied to the base grey of 90: 90 + (-49) gives 41 for each channel, so bcolor
        /// is RGB(41, 41, 41).
        /// </summary>
        static int delta = -49;

        /// <summary>
        /// Divisor for the progress percentage; report_ProgressMax keeps it at 1 or more, so the
        /// division in report_Progress never divides by zero.
        /// </summary>
        private double _progressBarMaxValue = 100;

        /// <summary>
        /// Envelope lists added and removed by ChechedChildNode and passed to ReportManager.SaveAs
        /// for the Envelop report type.
        /// </summary>
        private List<List<object[]>> EnvelopLists = new List<List<object[]>>();
        private int indexEnv = 1;
        /// <summary>
        /// These strings are both label text and markers: step is added as a plain entry to
        /// ComboBox2 and recognized later by comparing SelectedItem.ToString() with it.
        /// </summary>
        private string capacity = "capacity";
        private string demand = "demand";
        private string step = "step";
        /// <summary>
        /// Check states of the three report trees, one row per tree, written when the form closes
        /// and read by InitTreeView.
        /// </summary>
        private string CSVFileName = Model.GetPathSessionDir() + "UserChecksChose.csv";
        /// <summary>
        /// Receives only a header row when the form closes.
        /// </summary>
        private string CSVAnalysisFileName = Model.GetPathSessionDir() + "checking_analyses.csv";
        private string CSVEnvelopesFileName = Model.GetPathSessionDir() + "checking_envelops.csv";
        private Model _model;
        private ReportTreeItem rootChapter;
        private ReportTreeItem rootInput;
        private ReportTreeItem rootOutput;

        private Control me;
        // The model control (userControlModel) and the response bar are WPF: they are held as
        // object, so that this Windows Forms window also opens where WPF cannot load (Mono).
        private object _ControlXNA;
        /// <summary>
        /// Dark background and white text used by the whole theme, by the menu hover handlers and
        /// by the owner-drawn tabs.
        /// </summary>
        System.Drawing.Color bcolor = System.Drawing.Color.FromArgb(90 + delta, 90 + delta, 90 + delta);
        System.Drawing.Color fcolor = System.Drawing.Color.White;
        /// <summary>
        /// Set in SaveAs from the thread that starts the export; report_ProgressMax marshals its
        /// update through it.
        /// </summary>
        System.Windows.Threading.Dispatcher Dispatcher;

        bool dsa = false;

        private VersionCodeEnum version;
        /// <summary>
        /// Executed nonlinear analyses plus, when present, one executed modal analysis, keyed by
        /// analysis key; the combo handlers and btnAggiungi look analyses up here by
        /// AnalysisState.AnalysisKey.
        /// </summary>
        SortedList<int, Analysis> analysis;
        SortedList<int, LoadCombination> loadCombinations;
        private object ResponseControl;

        /// <summary>
        /// Order matters: analysis and loadCombinations are set before InitializeComponent wires
        /// analisysCombo_SelectedIndexChanged, because PopulateComboboxAnalysis then selects index
        /// 0 and that handler runs against them.
        /// </summary>
        public frmTab2(Model model, object ControlXNA, Icon _icon, object _responseControl)
        {
            me = this;
            // Kept true across setup so the Checked values assigned while the trees are filled do
            // not run the AfterCheck cascade or rewrite item states.
            _suspendEvents = true;

            _model = model;
            _ControlXNA = ControlXNA;
            this.Icon = _icon;
            ResponseControl = _responseControl;
            version = Ordering.Version;

            analysis = _model.Collections.GetNonLinearAnalysesExecuted();

            // Only one modal analysis joins the list: First() takes the first entry the executed
            // modal collection enumerates.
            if (_model.Collections.GetModalAnalysesExecuted().Count > 0)
            {
                Analysis a = _model.Collections.GetModalAnalysesExecuted().First().Value;
                analysis.Add(a.Key, a);
            }

            loadCombinations = _model.Collections.LoadCombinations;

            InitializeComponent();
            PopulateComboboxAnalysis();

            // Both options start checked each time the form opens; the worst-limit-state option is
            // also disabled, and the designer leaves it hidden.
            this.toolStripMaxSL.Checked = true;
            this.ToolStripImageCapture.Checked = true;
            this.toolStripMaxSL.Enabled = false;
            // Each template of this purpose becomes a checkable entry under the Nodes group menu,
            // but only when its first element key is a node. The entry's Tag holds the group for
            // nodiToolStripMenuItem_DropDownItemClicked, and the Enter2 and Leave2 handlers keep
            // the menu open while several groups are toggled.
            foreach (TemplateBase template in _model.Collections.Templates.Values.Where(x => x.PurposeType == PurposeTypeEnum.GLOBALRIGIDSLAVECOLUMN))
            {
                GroupObjects nodeGroup = template as GroupObjects;
                if (nodeGroup.ElementKeys[0].Value == ElementTypeEnum.Node)
                {
                    ToolStripItem group = this.nodiToolStripMenuItem.DropDownItems.Add(template.Name);
                    group.Tag = nodeGroup;
                    (group as ToolStripMenuItem).CheckOnClick = true;
                    (group as ToolStripMenuItem).MouseEnter += ToolStripMenuItem_MouseEnter2;
                    (group as ToolStripMenuItem).MouseLeave += ToolStripMenuItem_MouseLeave2;
                }

            }
            // The chosen node groups and view directions live on the model, so they are reset on
            // every opening; the view list starts with only 3D to match the 3D item, which the
            // designer leaves checked.
            _model.currentNodesGroup.Clear();
            _model.ViewDirectionList = new List<ViewDirectionEnum>() { ViewDirectionEnum.View3D };
            // viewToolStripMenuItem_CheckedChanged casts these Tags to ViewDirectionEnum, so they
            // are set before the user can toggle the items.
            dToolStripMenuItem.Tag = ViewDirectionEnum.View3D;
            xYToolStripMenuItem.Tag = ViewDirectionEnum.XY;
            xZToolStripMenuItem.Tag = ViewDirectionEnum.XZ;
            yZToolStripMenuItem.Tag = ViewDirectionEnum.YZ;

            // Texts are localized first, then the theme colours are applied, then the trees are
            // built, whose root titles also come from the dictionary through SetTitle.
            InitDictionary();
            InitTheme();
            InitTreeView();

            ReadAnalysesCSV(_model);
            _suspendEvents = false;

            // ReadOnly blocks typing into the spinner; its arrow buttons still change the step
            // within Minimum and Maximum.
            numericUpDown1.ReadOnly = true;

        }

        /// <summary>
        /// Paints each control with the given colours and recurses into its child controls when the
        /// check on that collection passes, so nested group boxes and tab pages are covered.
        /// </summary>
        void SetControlColor(Control.ControlCollection _controls, System.Drawing.Color color, System.Drawing.Color fcolor)
        {
            foreach (Control c in _controls)
            {
                c.BackColor = color;
                c.ForeColor = fcolor;
                if (!TeltaZo.ReflectUti.IsNull(c.Controls))
                    SetControlColor(c.Controls, color, fcolor);
            }
        }

        /// <summary>
        /// Replaces the designer texts with dictionary entries looked up under the frmTab section;
        /// some keys are shared, such as the general report tab and its export menu item.
        /// </summary>
        private void InitDictionary()
        {
            #region toolStrip1
            toolStripButton3.Text = LanguageManager.Language.GetFromDictionary("frmTab", "ToolStripButton2", "Text", "Controls");
            toolStripDropDownButton1.Text = LanguageManager.Language.GetFromDictionary("frmTab", "Export", "Text", "Controls");
            toolStripDropDownButton2.Text = LanguageManager.Language.GetFromDictionary("frmTab", "Options", "Text", "Controls");
            esportaRelazioneDiCalcoloToolStripMenuItem.Text = LanguageManager.Language.GetFromDictionary("frmTab", "GeneralReport", "Text", "Controls");
            esportaTabulatiDiInputToolStripMenuItem.Text = LanguageManager.Language.GetFromDictionary("frmTab", "TabulatiDiInputToolStripMenuItem", "Text", "Controls");
            esportaTabulatiDiOutputToolStripMenuItem.Text = LanguageManager.Language.GetFromDictionary("frmTab", "ToolStripMenuItem4", "Text", "Controls");
            esportaInUnFileUnicoToolStripMenuItem.Text = LanguageManager.Language.GetFromDictionary("frmTab", "esportaInUnFileUnicoToolStripMenuItem", "Text", "Controls");
            esportaInUnFilePerOgniAnalisiToolStripMenuItem.Text = LanguageManager.Language.GetFromDictionary("frmTab", "esportaInUnFilePerOgniAnalisiToolStripMenuItem", "Text", "Controls");
            #endregion

            #region treeViewAnalysis

            GroupBox2.Text = LanguageManager.Language.GetFromDictionary("frmTab", "GroupBox2", "Text", "Controls");
            Label1.Text = LanguageManager.Language.GetFromDictionary("frmTab", "Label1", "Text", "Controls");
            label2.Text = LanguageManager.Language.GetFromDictionary("frmTab", "Label2", "Text", "Controls");
            btnAggiungi.Text = LanguageManager.Language.GetFromDictionary("frmTab", "btnAggiungi", "Text", "Controls");
            #endregion

            ToolStripImageCapture.Text = LanguageManager.Language.GetFromDictionary("frmTab", "ToolStripImageCapture", "Text", "Controls");

            tabPage1.Text = LanguageManager.Language.GetFromDictionary("frmTab", "GeneralReport", "Text", "Controls");
            tabPage2.Text = LanguageManager.Language.GetFromDictionary("frmTab", "TabulatiDiInputToolStripMenuItem", "Text", "Controls");
            tabPage3.Text = LanguageManager.Language.GetFromDictionary("frmTab", "ToolStripMenuItem4", "Text", "Controls");

            groups_tsddb.Text = LanguageManager.Language.GetFromDictionary("frmTab", "Groups", "Text", "Controls");
            nodiToolStripMenuItem.Text = LanguageManager.Language.GetFromDictionary("frmTab", "Nodes", "Text", "Controls");
            viewToolStripMenuItem.Text = LanguageManager.Language.GetFromDictionary("frmTab", "viewToolStripMenuItem", "Text", "Controls");
        }
        #region Theme

        /// <summary>
        /// Paints the form, its controls and the items of the three drop-down menus, then switches
        /// the tab control to owner drawing so tabControl1_DrawItem paints the tab headers in the
        /// same colours.
        /// </summary>
        private void InitTheme()
        {

            this.BackColor = bcolor;
            this.ForeColor = fcolor;
            SetControlColor(this.Controls, bcolor, fcolor);
            SetToolStripDropDownBottonColor(toolStripDropDownButton1.DropDownItems);
            SetToolStripDropDownBottonColor(toolStripDropDownButton2.DropDownItems);
            SetToolStripDropDownBottonColor(groups_tsddb.DropDownItems);
            tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Descends into nested drop-downs, such as the output export submenu and the view submenu,
        /// so their items get the theme colours as well.
        /// </summary>
        private void SetToolStripDropDownBottonColor(ToolStripItemCollection tsic)
        {
            foreach (ToolStripItem tsi in tsic)
            {
                tsi.BackColor = bcolor;
                tsi.ForeColor = fcolor;
                if (tsi is ToolStripDropDownItem && (tsi as ToolStripDropDownItem).DropDownItems.Count > 0)
                    SetToolStripDropDownBottonColor((tsi as ToolStripDropDownItem).DropDownItems);
            }
        }


        #endregion

        #region InitTreeView

        /// <summary>
        /// Builds the chapter, input and output item trees with their saved check states, copies
        /// them into the three TreeViews and prepares the empty analysis tree. Each array slot is
        /// consumed by one enabled item in construction order through i++, so the saved file and
        /// this construction order must stay aligned: 12 chapter items, 40 input items and 17
        /// output items take slots.
        /// </summary>
        public void InitTreeView()
        {

            #region Init
            bool[] isCheckedChapter = new bool[12];
            bool[] isCheckedInput = new bool[40];
            bool[] isCheckedOutput = new bool[18];
            bool[] isCheckedOutputOutPlane = new bool[27];
            int i;
            #endregion

            // Without the file every flag stays false, which is already the value of a new bool
            // array.
            if (System.IO.File.Exists(CSVFileName))
            {
                using (StreamReader reader = new StreamReader(CSVFileName))
                {
                    // Each row ends with a semicolon, so Split yields one empty field after the
                    // last flag. The file must hold three rows, each with at least as many fields
                    // as its array has slots, and Conversions.ToSingle throws on a field that is
                    // not a number.
                    string[] data = reader.ReadLine().Split(';');
                    for (int j = 0; j < isCheckedChapter.Count(); j++)
                    {
                        // Only 0 and 1 change a flag; any other number leaves the slot at false.
                        if (Conversions.ToSingle(data[j]) == 0)
                            isCheckedChapter[j] = false;
                        else if (Conversions.ToSingle(data[j]) == 1)
                            isCheckedChapter[j] = true;
                    }
                    data = reader.ReadLine().Split(';');
                    for (int j = 0; j < isCheckedInput.Count(); j++)
                    {
                        if (Conversions.ToSingle(data[j]) == 0)
                            isCheckedInput[j] = false;
                        else if (Conversions.ToSingle(data[j]) == 1)
                            isCheckedInput[j] = true;
                    }
                    data = reader.ReadLine().Split(';');
                    for (int j = 0; j < isCheckedOutput.Count(); j++)
                    {
                        // The output row is compared as text first, so an empty or non-numeric
                        // field there gives false instead of reaching the conversion.
                        if (data[j] == "0" || data[j] == "1")
                        {
                            if (Conversions.ToSingle(data[j]) == 0)
                                isCheckedOutput[j] = false;
                            else if (Conversions.ToSingle(data[j]) == 1)
                                isCheckedOutput[j] = true;
                        }
                        else
                        {
                            isCheckedOutput[j] = false;
                        }
                    }
                }
            }
            else
            {
                for (int j = 0; j < isCheckedChapter.Count(); j++)
                    isCheckedChapter[j] = false;
                for (int j = 0; j < isCheckedInput.Count(); j++)
                    isCheckedInput[j] = false;
                for (int j = 0; j < isCheckedOutput.Count(); j++)
                    isCheckedOutput[j] = false;
                for (int j = 0; j < isCheckedOutputOutPlane.Count(); j++)
                    isCheckedOutputOutPlane[j] = false;
            }

            #region VedoRelazioneGenerale

            // Reset before each tree so its flags are read from slot 0 of that tree's own array.
            i = 0;
            rootChapter = new ReportTreeItem("Relazione Generale") { IsInitiallySelected = true };

            // The GeneralReport container takes slot 0, then the index and the ten chapters take
            // slots 1 to 11.
            rootChapter.Children.Add(new ReportTreeItem(ReportTableEnum.GeneralReport, true, LanguageManager.Language.GetFromDictionary("frmTab", "GeneralReport2", "Text", "Controls"), isCheckedChapter[i++])
            { Children = {
                        new ReportTreeItem(ReportTableEnum.Index, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2500", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch1, true, "CAP01 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2501", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch2, true, "CAP02 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2502", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch3, true, "CAP03 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2503", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch4, true, "CAP04 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2504", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch5, true, "CAP05 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2505", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch6, true, "CAP06 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2506", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch7, true, "CAP07 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2507", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch8, true, "CAP08 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2508", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch9, true, "CAP09 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2509", "Text", "Messages"), isCheckedChapter[i++]),
                        new ReportTreeItem(ReportTableEnum.Ch10, true, "CAP10 - " + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2510", "Text", "Messages"), isCheckedChapter[i++]),
                    } }
                );
            #endregion

            #region VedoTabINPUT
            i = 0;
            rootInput = new ReportTreeItem("Tabulati di Input") { IsInitiallySelected = true };
            rootInput.Children.Add(new ReportTreeItem(ReportTableEnum.Input, true, LanguageManager.Language.GetFromDictionary("frmTab", "TabulatiDiInput", "Text", "Controls"), isCheckedInput[i++])
            {
                Children = {

                        new ReportTreeItem(ReportTableEnum.INDEXIN, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2500", "Text", "Messages"),isCheckedInput[i++]),
                        new ReportTreeItem(ReportTableEnum.GEOMETRIA, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg054", "Text", "Messages"),isCheckedInput[i++]),
                        new ReportTreeItem(ReportTableEnum.MATERIALI, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg055", "Text", "Messages"),isCheckedInput[i++]),
                        new ReportTreeItem(ReportTableEnum.ELEMENTI, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg057", "Text", "Messages"),isCheckedInput[i++]),
                        new ReportTreeItem(ReportTableEnum.CARICHI, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg058", "Text", "Messages"),isCheckedInput[i++]),
                        new ReportTreeItem(ReportTableEnum.ANALISI, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg059", "Text", "Messages"),isCheckedInput[i++])
                    }
            });

            // Children are reached by position under the Input container, following the list just
            // built: 1 geometry, 2 materials, 3 elements, 4 loads, 5 analysis.
            List<ReportTreeItem> geometria = rootInput.Children[0].Children[1].Children;
            geometria.Add(new ReportTreeItem(ReportTableEnum.CrossSection, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input0", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.BridgeGeometry, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input1", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.BridgeAdvanced, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input2", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.SpalleGeom, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input3", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.SpalleFond, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input4", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.SpalleReinf, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input5", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.PileGeom, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input6", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.PileFond, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input7", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.PileReinf, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input8", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.Campate, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input9", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.Backfill, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input10", "Text", "Controls"), isCheckedInput[i++]));
            geometria.Add(new ReportTreeItem(ReportTableEnum.Tronchi, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input11", "Text", "Controls"), isCheckedInput[i++]));

            List<ReportTreeItem> materiali = rootInput.Children[0].Children[2].Children;
            materiali.Add(new ReportTreeItem(ReportTableEnum.MasonryMaterialsFlex, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input12", "Text", "Controls"), isCheckedInput[i++]));
            materiali.Add(new ReportTreeItem(ReportTableEnum.MasonryMaterialsShear, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input13", "Text", "Controls"), isCheckedInput[i++]));
            materiali.Add(new ReportTreeItem(ReportTableEnum.MasonryMaterialsSliding, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input14", "Text", "Controls"), isCheckedInput[i++]));
            materiali.Add(new ReportTreeItem(ReportTableEnum.SteelMaterials, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input15", "Text", "Controls"), isCheckedInput[i++]));
            materiali.Add(new ReportTreeItem(ReportTableEnum.FiberMaterials, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input16", "Text", "Controls"), isCheckedInput[i++]));
            materiali.Add(new ReportTreeItem(ReportTableEnum.GeotecnicalMaterials, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input17", "Text", "Controls"), isCheckedInput[i++]));
            materiali.Add(new ReportTreeItem(ReportTableEnum.ElasticMaterials, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input18", "Text", "Controls"), isCheckedInput[i++]));

            List<ReportTreeItem> elementi = rootInput.Children[0].Children[3].Children;
            elementi.Add(new ReportTreeItem(ReportTableEnum.Nodes, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input19", "Text", "Controls"), isCheckedInput[i++]));
            elementi.Add(new ReportTreeItem(ReportTableEnum.Quads, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input20", "Text", "Controls"), isCheckedInput[i++]));
            // Disabled items take a literal false and do not advance i, so they hold no slot in
            // the saved row, and AddSubNodeToTreeView leaves them out of the TreeView.
            elementi.Add(new ReportTreeItem(ReportTableEnum.Vertex, false, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input21", "Text", "Controls"), false));
            elementi.Add(new ReportTreeItem(ReportTableEnum.Solids, false, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input22", "Text", "Controls"), false));
            elementi.Add(new ReportTreeItem(ReportTableEnum.Frames, false, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input23", "Text", "Controls"), false));
            elementi.Add(new ReportTreeItem(ReportTableEnum.Truss, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input24", "Text", "Controls"), isCheckedInput[i++]));
            elementi.Add(new ReportTreeItem(ReportTableEnum.Fibers, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input25", "Text", "Controls"), isCheckedInput[i++]));
            elementi.Add(new ReportTreeItem(ReportTableEnum.LineRestraints, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input26", "Text", "Controls"), isCheckedInput[i++]));
            elementi.Add(new ReportTreeItem(ReportTableEnum.PointRestraints, false, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input27", "Text", "Controls"), false));

            List<ReportTreeItem> carichi = rootInput.Children[0].Children[4].Children;
            carichi.Add(new ReportTreeItem(ReportTableEnum.Arealoads, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg087", "Text", "Messages"), isCheckedInput[i++]));
            carichi.Add(new ReportTreeItem(ReportTableEnum.LineLoads, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg088", "Text", "Messages"), isCheckedInput[i++]));
            carichi.Add(new ReportTreeItem(ReportTableEnum.PointLoads, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg089", "Text", "Messages"), isCheckedInput[i++]));
            carichi.Add(new ReportTreeItem(ReportTableEnum.VehicleLoads, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input28", "Text", "Controls"), isCheckedInput[i++]));
            carichi.Add(new ReportTreeItem(ReportTableEnum.LoadConditions, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input29", "Text", "Controls"), isCheckedInput[i++]));
            carichi.Add(new ReportTreeItem(ReportTableEnum.LoadsCombinations, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input30", "Text", "Controls"), isCheckedInput[i++]));

            List<ReportTreeItem> analisi = rootInput.Children[0].Children[5].Children;
            analisi.Add(new ReportTreeItem(ReportTableEnum.AnalysisDefinition, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input31", "Text", "Controls"), isCheckedInput[i++]));
            analisi.Add(new ReportTreeItem(ReportTableEnum.ModelJoint, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input32", "Text", "Controls"), isCheckedInput[i++]));
            analisi.Add(new ReportTreeItem(ReportTableEnum.SolverParameters, true, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Input33", "Text", "Controls"), isCheckedInput[i++]));
            #endregion

            #region VedoOUTPUT

            // The output container takes slot 0 and its enabled children take slots 1 to 7 in list
            // order; disabled children are skipped in the count.
            i = 0;
            rootOutput = new ReportTreeItem("Tabulati di Output") { IsInitiallySelected = true };
            rootOutput.Children.Add(new ReportTreeItem(ReportTableEnum.Output, true, LanguageManager.Language.GetFromDictionary("frmTab", "Tabulatidioutput", "Text", "Controls"), isCheckedOutput[i++]) { Children = {
                        new ReportTreeItem(ReportTableEnum.INDEXOUT, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2500", "Text", "Messages"),isCheckedOutput[i++]),
                        new ReportTreeItem(ReportTableEnum.STRUCTURE, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output0", "Text", "Controls"),isCheckedOutput[i++]),
                        new ReportTreeItem(ReportTableEnum.NODES, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output1", "Text", "Controls"),isCheckedOutput[i++]),
                        new ReportTreeItem(ReportTableEnum.QUADS, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output2", "Text", "Controls"),isCheckedOutput[i++]),
                        new ReportTreeItem(ReportTableEnum.VERTEX, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output3", "Text", "Controls"),false ),
                        new ReportTreeItem(ReportTableEnum.BEAMS, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg107", "Text", "Messages"),false ),
                        new ReportTreeItem(ReportTableEnum.FIBERS, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output6b", "Text", "Controls"),isCheckedOutput[i++] ),
                        new ReportTreeItem(ReportTableEnum.TRUSS, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output4", "Text", "Controls"),isCheckedOutput[i++]),
                        new ReportTreeItem(ReportTableEnum.RESTRAINTS, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output5", "Text", "Controls"),isCheckedOutput[i++]),
                        new ReportTreeItem(ReportTableEnum.INTERFACES, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output6", "Text", "Controls"),false ),
                    } });

            // Leaf tables are attached by looking up their parent's ReportTable instead of a
            // position, so the parent list above can be reordered without moving them.
            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.STRUCTURE).Children.Add(new ReportTreeItem(ReportTableEnum.PushOver, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output7", "Text", "Controls"),isCheckedOutput[i++] ));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.STRUCTURE).Children.Add(new ReportTreeItem(ReportTableEnum.ModalResponse, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output8", "Text", "Controls"),false ));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.NODES).Children.Add(new ReportTreeItem(ReportTableEnum.NodeDispl, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output9", "Text", "Controls"),isCheckedOutput[i++] ));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.QUADS).Children.Add(new ReportTreeItem(ReportTableEnum.QuadGdispl, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output10", "Text", "Controls"),isCheckedOutput[i++] ));
            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.QUADS).Children.Add(new ReportTreeItem(ReportTableEnum.QuadNodeDispl, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output11", "Text", "Controls"),isCheckedOutput[i++]));
            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.QUADS).Children.Add(new ReportTreeItem(ReportTableEnum.QuadStressEdges, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output12", "Text", "Controls"),isCheckedOutput[i++]));
            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.QUADS).Children.Add(new ReportTreeItem(ReportTableEnum.QuadShear, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output13", "Text", "Controls"),isCheckedOutput[i++]));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.VERTEX).Children.Add(new ReportTreeItem(ReportTableEnum.VertexGdispl, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output14", "Text", "Controls"),false ));
            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.VERTEX).Children.Add(new ReportTreeItem(ReportTableEnum.VertexNodeDispl, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output15", "Text", "Controls"),false));
            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.VERTEX).Children.Add(new ReportTreeItem(ReportTableEnum.VertexStressEdges, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output16", "Text", "Controls"),false));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.BEAMS).Children.Add(new ReportTreeItem(ReportTableEnum.DispAndForceNodeBeams, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg106", "Text", "Messages"),false ));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.FIBERS).Children.Add(new ReportTreeItem(ReportTableEnum.FiberStress, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output20", "Text", "Controls"),
                    isCheckedOutput[i++]));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.TRUSS).Children.Add(new ReportTreeItem(ReportTableEnum.TrussResponce, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output17", "Text", "Controls"),
                    isCheckedOutput[i++]));

            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.RESTRAINTS).Children.Add(new ReportTreeItem(ReportTableEnum.RestraintStress, true,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output18", "Text", "Controls"),
                    isCheckedOutput[i++]));
            rootOutput.Children[0].Children.Find(x => x.ReportTable == ReportTableEnum.INTERFACES).Children.Add(new ReportTreeItem(ReportTableEnum.InterfaceStress, false,LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Output19", "Text", "Controls"),false ));
            #endregion


            // Each tree is copied into its TreeView while _suspendEvents is still true, so the
            // Checked values set there do not trigger the cascade; the chapter tree is fully
            // expanded.
            rootChapter.Initialize();
            AddNodeToTreeView(ref rootChapter, this.treeViewChapter);
            treeViewChapter.Focus();
            treeViewChapter.CheckBoxes = true;
            treeViewChapter.ExpandAll();

            rootInput.Initialize();
            AddNodeToTreeView(ref rootInput, this.treeViewInput);
            treeViewInput.Focus();
            treeViewInput.CheckBoxes = true;
            // The input and output trees expand the container and only the branches holding
            // checked nodes, then show the checked-table count in the root title.
            treeViewInput.Nodes[0].Expand();
            SetTitle(this.treeViewInput);
            ExpandeNode(this.treeViewInput.Nodes[0].Nodes);

            rootOutput.Initialize();
            AddNodeToTreeView(ref rootOutput, this.treeViewOutput);
            treeViewOutput.Focus();
            treeViewOutput.CheckBoxes = true;
            treeViewOutput.Nodes[0].Expand();
            SetTitle(this.treeViewOutput);
            ExpandeNode(this.treeViewOutput.Nodes[0].Nodes);

            // The analysis tree gets one localized root that later holds every added analysis and
            // step; it stays disabled until AddTreeNode adds an entry.
            treeViewAnalysis.Focus();
            treeViewAnalysis.CheckBoxes = true;
            treeViewAnalysis.Nodes.Add(LanguageManager.Language.GetFromDictionary("frmTab", "treeViewAnalysis", "Text", "Controls"));
            treeViewAnalysis.Enabled = false;
        }
        /// <summary>
        /// Adds the root's direct children as top-level nodes, tagging each with its ReportTreeItem
        /// so the check handlers, SetTitle and GetNumCheckedTabs can reach the item. Top-level
        /// nodes are added whether enabled or not; only the deeper levels filter on IsEnabled.
        /// </summary>
        private void AddNodeToTreeView(ref ReportTreeItem _root, TreeView _treeview)
        {
            foreach (var _child in _root.Children)
            {
                _treeview.Nodes.Add(_child.Name);
                _treeview.Nodes[_treeview.Nodes.Count - 1].Tag = _child;
                _treeview.Nodes[_treeview.Nodes.Count - 1].Checked = _child.IsChecked.Value;
                if (_child.Children.Count > 0)
                {
                    AddSubNodeToTreeView(_child, _treeview.Nodes[_treeview.Nodes.Count - 1]);
                }
            }
        }
        /// <summary>
        /// Recurses below the top level, leaving out disabled items together with their whole
        /// subtree.
        /// </summary>
        private void AddSubNodeToTreeView(ReportTreeItem _root, TreeNode _treenode)
        {
            foreach (var _child in _root.Children)
            {
                if (_child.IsEnabled)
                {
                    _treenode.Nodes.Add(_child.Name);
                    _treenode.Nodes[_treenode.Nodes.Count - 1].Tag = _child;
                    _treenode.Nodes[_treenode.Nodes.Count - 1].Checked = _child.IsChecked.Value;
                    if (_child.Children.Count > 0)
                    {
                        AddSubNodeToTreeView(_child, _treenode.Nodes[_treenode.Nodes.Count - 1]);
                    }
                }
            }

        }
        /// <summary>
        /// Expands the subtree and the parent of every checked node, recursing so checked nodes at
        /// any depth become visible; the nodes passed in must have a parent, since Parent is
        /// expanded without a check.
        /// </summary>
        private void ExpandeNode(TreeNodeCollection Nodes)
        {
            foreach (TreeNode n in Nodes)
            {
                if (n.Checked)
                {
                    n.ExpandAll();
                    n.Parent.ExpandAll();
                }

                if (n.Nodes.Count > 0)
                {
                    ExpandeNode(n.Nodes);
                }
            }
        }


        #endregion

        #region cboxAnalisysAndStep


        /// <summary>
        /// Fills the analysis combo with an All entry, whose Tag is null, then one entry per
        /// executed state of each analysis in the order analysis enumerates. Each entry carries a
        /// copy of its state, so later reads of AnalysisKey, Step and Combination use the values
        /// captured here. Setting SelectedIndex to 0 before the other entries exist runs
        /// analisysCombo_SelectedIndexChanged for the All case.
        /// </summary>
        private void PopulateComboboxAnalysis()
        {
            CBoxItem comboItem = new CBoxItem("All", null);
            analisysCombo.Items.Clear();
            analisysCombo.Items.Add(comboItem);
            analisysCombo.SelectedIndex = 0;

            if (analysis.Count > 0)
            {
                foreach (Analysis an in analysis.Values)
                {
                    foreach (AnalysisState state in an.States.Values)
                    {
                        // States that have not run are left out, so an analysis with no executed
                        // state gets no entry.
                        if (state.IsExecuted())
                        {

                            var _combination = loadCombinations[an.LoadCombinationKey];
                            string name = an.GetName(loadCombinations, state.Combination);
                            AnalysisState astate = new AnalysisState();
                            astate.CopyFrom(state);
                            comboItem = new CBoxItem(name, astate);
                            analisysCombo.Items.Add(comboItem);
                        }
                    }
                }
            }
        }



        #endregion

        #region MenuClick

        /// <summary>
        /// Collects the checked chapter items and exports them into a single file named Report
        /// followed by the current date as ddMMyyyy; with nothing checked only a warning is shown.
        /// </summary>
        private void esportaRelazioneDiCalcoloToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<ReportTableEnum> tabsSelected = new List<ReportTableEnum>();
            List<ReportTableEnum> tabsNotSelected = new List<ReportTableEnum>();
            GetTabs(rootChapter.Children, ref tabsSelected, ref tabsNotSelected);

            if (tabsSelected.Count() > 0)
            {
                SaveAs(tabsSelected, null, false, "Report" + DateTime.Now.ToString("ddMMyyyy"), ReportTableEnum.GeneralReport);
            }
            else
                MessageBoxWindow.Show(LanguageManager.Language.GetFromDictionary("frmTab", "WarningSaveReport", "Text", "Messages"), "Histra"
                                , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }

        /// <summary>
        /// Exports the checked input tables into one file named Input followed by the current date.
        /// </summary>
        private void esportaTabulatiDiInputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EsportaTabulati(rootInput, "Input", ReportTableEnum.Input);
        }

        private void esportaInUnFileUnicoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EsportaTabulati(rootOutput, "Output", ReportTableEnum.Output);
        }

        /// <summary>
        /// Same output tables, but written as one file per analysis and step into a folder the user
        /// picks.
        /// </summary>
        private void esportaInUnFilePerOgniAnalisiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EsportaTabulati(rootOutput, "Output", ReportTableEnum.Output, true);
        }

        private void esportaTabulatiVerificheFuoriPianoToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shared by the input and output menu items. An output export needs at least one analysis
        /// descriptor: with none, nothing is saved and the analysis warning is shown, even when
        /// tables are also missing. OneFileForAnStep sends SaveAs down its folder-dialog path.
        /// </summary>
        private void EsportaTabulati(ReportTreeItem root, string filename, ReportTableEnum ReportTableType, bool OneFileForAnStep = false)
        {
            List<ReportTableEnum> tabsSelected = new List<ReportTableEnum>();
            List<ReportTableEnum> tabsNotSelected = new List<ReportTableEnum>();
            List<object[]> analyses = new List<object[]>();
            GetTabsInputAndOutput(root, ref tabsSelected, ref tabsNotSelected, ReportTableType);

            // Descriptors are gathered for input exports too; SaveAs_InThread passes them on only
            // for the Output type.
            GetAnStepSelected(ref analyses);
            bool catchException = true;
            if (ReportTableType == ReportTableEnum.Output && analyses.Count == 0)
            {
                catchException = false;
            }



            if (tabsSelected.Count() > 0 && catchException)
            {
                SaveAs(tabsSelected, analyses, OneFileForAnStep, filename + DateTime.Now.ToString("ddMMyyyy"), ReportTableType);
            }
            else if (ReportTableType == ReportTableEnum.Input)
                MessageBoxWindow.Show("Select at least one Input table.", "Histra"
                    , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            else if (ReportTableType == ReportTableEnum.Output)
                MessageBoxWindow.Show((catchException) ? "Select at least one Output table." : "Select at least one analysis.", "Histra"
                    , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            else if (ReportTableType == ReportTableEnum.Envelop)
                MessageBoxWindow.Show("Select at least one Envelope table.", "Histra"
                    , System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

        }

        private void esportaRelazineGeotecnicaToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Walks the item tree depth-first and sorts each enabled item that names a table into
        /// selected or not selected by IsChecked. Children are visited whether or not their parent
        /// is enabled or checked, so a checked chapter under an unchecked container is still
        /// exported.
        /// </summary>
        private void GetTabs(List<ReportTreeItem> Children, ref List<ReportTableEnum> tabsSelected, ref List<ReportTableEnum> tabsNotSelected)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                var c = Children[i];
                if (c.IsEnabled && c.ReportTable != default(ReportTableEnum))
                {
                    if (c.IsChecked == true)
                    {
                        tabsSelected.Add(c.ReportTable);
                    }
                    else
                    {
                        tabsNotSelected.Add(c.ReportTable);
                    }
                }
                if (Children[i].Children.Count > 0)
                {
                    GetTabs(Children[i].Children, ref tabsSelected, ref tabsNotSelected);
                }
            }
        }

        /// <summary>
        /// Same walk as GetTabs, starting from a root item. The container rule below runs at every
        /// recursion level, so the container table (Input, Output and so on) is appended as soon as
        /// any table is selected, and the Contains check stops it being added again on the way back
        /// up.
        /// </summary>
        private void GetTabsInputAndOutput(ReportTreeItem root, ref List<ReportTableEnum> tabsSelected, ref List<ReportTableEnum> tabsNotSelected, ReportTableEnum ReportTableType)
        {
            List<ReportTreeItem> children = root.Children;
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                if (c.IsEnabled && c.ReportTable != default(ReportTableEnum))
                {
                    if (c.IsChecked == true)
                    {
                        tabsSelected.Add(c.ReportTable);
                    }
                    else
                    {
                        tabsNotSelected.Add(c.ReportTable);
                    }
                }
                if (children[i].Children.Count > 0)
                {
                    GetTabsInputAndOutput(children[i], ref tabsSelected, ref tabsNotSelected, ReportTableType);
                }
            }


            if (tabsSelected.Count > 0 && ReportTableType == ReportTableEnum.Input && !tabsSelected.Contains(ReportTableEnum.Input))
                tabsSelected.Add(ReportTableEnum.Input);
            if (tabsSelected.Count > 0 && ReportTableType == ReportTableEnum.Output && !tabsSelected.Contains(ReportTableEnum.Output))
                tabsSelected.Add(ReportTableEnum.Output);
            if (tabsSelected.Count > 0 && ReportTableType == ReportTableEnum.OutOfPlaneChecks && !tabsSelected.Contains(ReportTableEnum.OutOfPlaneChecks))
                tabsSelected.Add(ReportTableEnum.OutOfPlaneChecks);
            if (tabsSelected.Count > 0 && ReportTableType == ReportTableEnum.TabGeo && !tabsSelected.Contains(ReportTableEnum.TabGeo))
                tabsSelected.Add(ReportTableEnum.TabGeo);
            if (tabsSelected.Count > 0 && ReportTableType == ReportTableEnum.Envelop && !tabsSelected.Contains(ReportTableEnum.Envelop))
                tabsSelected.Add(ReportTableEnum.Envelop);
        }

        /// <summary>
        /// Reads descriptors from the first two levels under the analysis root, in tree order:
        /// tagged top-level nodes (single-step entries) and tagged children of analysis group
        /// nodes. Group nodes carry no Tag and are skipped themselves.
        /// </summary>
        private void GetAnStepSelected(ref List<object[]> AlsSteps)
        {
            foreach (TreeNode tn in treeViewAnalysis.Nodes[0].Nodes)
            {
                if (tn.Checked && tn.Tag != null)
                {
                    AlsSteps.Add((object[])tn.Tag);
                }
                foreach (TreeNode tn1 in tn.Nodes)
                {
                    if (tn1.Checked && tn1.Tag != null)
                    {
                        AlsSteps.Add((object[])tn1.Tag);
                    }
                }
            }
        }

        #endregion

        #region exportVulnerableReports


        /// <summary>
        /// Builds a ReportManager tied to the response control, hooks its progress events, asks for
        /// a destination and then writes. The single-file path uses a save dialog whose three
        /// filters map to FilterIndex 1, 2 and 3; the per-analysis path uses a folder dialog and
        /// passes no file name.
        /// </summary>
        public void SaveAs(List<ReportTableEnum> tabsSelected, List<object[]> analyses, bool OneFileForAnStep, string defaultFilename, ReportTableEnum ReportTableType)
        {
            ReportManager report = new ReportManager(_model, false, (IDEcontrols.ToolBarControl.ResponseControl)this.ResponseControl);
            // Taken on the thread that starts the export, so report_ProgressMax can marshal to it.
            Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            report.Progress += new ReportManager.ProgressEventHandler(this.report_Progress);
            report.ProgressMax += new ReportManager.ProgressEventHandler(this.report_ProgressMax);

            if (!OneFileForAnStep)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.Filter = "Word Document (*.docx)|*.docx" + "|" + "Word2007 Document (*.docx)|*.docx" + "|" + "Pdf Document (*.pdf)|*.pdf";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.FileName = defaultFilename;

                // This version gets only the PDF filter, so the dialog's index 1 points at PDF;
                // after OK the index is forced to 3, the PDF position in the full list, and .pdf
                // is appended when the name lacks it.
                if (version == VersionCodeEnum.HiStrA_SSL)
                    saveFileDialog.Filter = "Pdf Document (*.pdf)|*.pdf";

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (version == VersionCodeEnum.HiStrA_SSL)
                    {

                        saveFileDialog.FilterIndex = 3;
                        if (!saveFileDialog.FileName.EndsWith(".pdf"))
                            saveFileDialog.FileName = saveFileDialog.FileName + ".pdf";
                    }

                    // Images are captured before the report is written so the chapters can embed
                    // them. The model view serves chapters 1 and 7, mode shapes serve 8, and
                    // vehicle loads serve 7. The flags of chapters 5, 8, 9 and 10 are handed to the
                    // CaptureFiguresEvent subscribers, which capture the charts of 5, 9 and 10.
                    if (version != VersionCodeEnum.HiStrA_SSC && ReportTableType == ReportTableEnum.GeneralReport && ToolStripImageCapture.Checked)
                    {
                        bool CH1 = tabsSelected.Contains(ReportTableEnum.Ch1);
                        bool CH5 = tabsSelected.Contains(ReportTableEnum.Ch5);
                        bool CH7 = tabsSelected.Contains(ReportTableEnum.Ch7);
                        bool CH9 = tabsSelected.Contains(ReportTableEnum.Ch9);
                        bool CH8 = tabsSelected.Contains(ReportTableEnum.Ch8);
                        bool CH10 = tabsSelected.Contains(ReportTableEnum.Ch10);
                        bool CH12 = tabsSelected.Contains(ReportTableEnum.Ch12);

                        // The cast to userControlModel is reached only inside this branch, so
                        // exports without image capture never touch that type.
                        ImageCapture imageCapture = new ImageCapture((userControlModel)_ControlXNA);
                        if (CH1 || CH7)
                            imageCapture.SaveImageModel(_model, report);
                        if (CH8)
                            imageCapture.SaveImageModes(_model, report);
                        if (CH7)
                            imageCapture.SaveImageVehicleLoads(_model, report);

                        frmTab2.CaptureFigures(CH5, CH8, CH9, CH10);
                    }

                    SaveAs_InThread(report, tabsSelected, analyses, saveFileDialog.FileName, saveFileDialog.FilterIndex, OneFileForAnStep, ReportTableType);
                }

            }
            else
            {
                // Starts from UtilityLibrary.DefaultValues.lastUserPath; the index passed on is 3
                // (PDF) for the restricted version and 2 (the second Word entry) otherwise.
                using (FolderBrowserDialog FBD = new FolderBrowserDialog())
                {
                    FBD.SelectedPath = UtilityLibrary.DefaultValues.lastUserPath;

                    if (FBD.ShowDialog() == DialogResult.OK)
                    {
                        SaveAs_InThread(report, tabsSelected, analyses, null,
                            (version == VersionCodeEnum.HiStrA_SSL) ? 3 : 2
                            , OneFileForAnStep, ReportTableType, FBD);
                    }
                }
            }
        }


        /// <summary>
        /// Runs the write on the calling thread and picks the ReportManager call and template
        /// folder by report type: res\rep\AV or res\rep\BR by model wizard for most types,
        /// res\rep\Geo for the geotechnical types, and res\rep itself for envelopes, which also
        /// receive EnvelopLists. Other types, None included, write nothing.
        /// </summary>
        private void SaveAs_InThread(ReportManager report, List<ReportTableEnum> tabsSelected, List<object[]> analyses, string FileName, int FilterIndex,
            bool OneFileForAnStep = false, ReportTableEnum ReportTableType = ReportTableEnum.None, FolderBrowserDialog FBD = null)
        {
            switch (ReportTableType)
            {
                case ReportTableEnum.GeneralReport:
                    report.SaveAs(_model, tabsSelected, FileName, FilterIndex, "res\\rep\\" + GetAVorBR(_model), null);
                    break;
                case ReportTableEnum.Input:
                    report.SaveAs(_model, tabsSelected, FileName, FilterIndex, "res\\rep\\" + GetAVorBR(_model), null);
                    break;
                case ReportTableEnum.OutOfPlaneChecks:
                    report.SaveAs(_model, tabsSelected, FileName, FilterIndex, "res\\rep\\" + GetAVorBR(_model), null);
                    break;
                case ReportTableEnum.Output:
                    // An output export with no descriptors writes nothing.
                    if (analyses != null && analyses.Count > 0)
                        report.SaveAsOutput(_model, tabsSelected, analyses, FileName, FilterIndex, "res\\rep\\" + GetAVorBR(_model), OneFileForAnStep, FBD);
                    break;
                case ReportTableEnum.GeneralReportGeo:
                    report.SaveAs(_model, tabsSelected, FileName, FilterIndex, "res\\rep\\Geo", null);
                    break;
                case ReportTableEnum.TabGeo:
                    report.SaveAs(_model, tabsSelected, FileName, FilterIndex, "res\\rep\\Geo", null);
                    break;
                case ReportTableEnum.Envelop:
                    report.SaveAs(_model, tabsSelected, FileName, FilterIndex, "res\\rep", EnvelopLists);
                    break;
            }

            report = null;
        }





        /// <summary>
        /// Stores the total reported by ReportManager, floored at 1 so a total of 0 still gives a
        /// usable divisor; Dispatcher.Invoke runs the update on the thread captured in SaveAs.
        /// </summary>
        private void report_ProgressMax(object sender, ReportManager.ProgressEventArgs e)
        {

            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                _progressBarMaxValue = Math.Max(1, e.Value);
            }));
        }
        /// <summary>
        /// Updates the bar and its caption. When called from another thread, the UI work is
        /// marshalled through the bar's Invoke. On the UI thread the percentage is computed
        /// directly: Value 37 of a total of 148 gives floor(37 / 148 * 100) = 25. The caption gets
        /// a green background once the bar reaches 50.
        /// </summary>
        private void report_Progress(object sender, ReportManager.ProgressEventArgs e)
        {
            if (progressBar1.InvokeRequired)
            {
                progressBar1.Invoke(new System.Action(() =>
                {
                    progressBar1.ForeColor = System.Drawing.Color.Green;
                    progressText.BackColor = (progressBar1.Value < 50 ? System.Drawing.Color.Transparent : System.Drawing.Color.Green);
                    progressText.Text = e.Text;
                    progressText.Update();
                }));
            }
            else
            {
                progressBar1.Value = (int)Math.Floor(e.Value / _progressBarMaxValue * 100.0);
                progressBar1.ForeColor = System.Drawing.Color.Green;
                progressText.BackColor = (progressBar1.Value < 50 ? System.Drawing.Color.Transparent : System.Drawing.Color.Green);
                progressText.Text = e.Text;
                progressText.Update();
            }
        }



        #endregion

        #region CSV

        /// <summary>
        /// The form has no border, so this button closes it: the check states are saved first, then
        /// Dispose closes and frees the form.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            WriteCSVAllNodeChecked();
            WriteAnalysesCSV();
            Dispose();
        }

        /// <summary>
        /// Rewrites the check-state file with three rows, chapter, input and output, each beginning
        /// with its container node's flag. The output row writes that flag by hand and then the
        /// container's children, which gives the same layout as the other two rows.
        /// </summary>
        private void WriteCSVAllNodeChecked()
        {
            if (System.IO.File.Exists(CSVFileName))
            {
                System.IO.File.Delete(CSVFileName);
            }
            using (StreamWriter writer = new System.IO.StreamWriter(CSVFileName, false))
            {
                WriteCSVNodeChecked(this.treeViewChapter.Nodes, writer);
                // The line breaks separate the rows that InitTreeView reads back with ReadLine.
                writer.WriteLine("");
                WriteCSVNodeChecked(this.treeViewInput.Nodes, writer);
                writer.WriteLine("");
                if (treeViewOutput.Nodes[0].Checked)
                    writer.Write("1;");
                else
                    writer.Write("0;");

                WriteCSVNodeChecked(this.treeViewOutput.Nodes[0].Nodes, writer);
                writer.WriteLine("");
            }
        }

        /// <summary>
        /// Writes one 1; or 0; per node: all siblings of a level first, then each sibling's subtree
        /// in turn. Example: siblings A (children a1, a2) and B (child b1) are written as A, B, a1,
        /// a2, b1.
        /// </summary>
        private void WriteCSVNodeChecked(TreeNodeCollection Nodes, StreamWriter writer)
        {
            foreach (TreeNode n in Nodes)
            {
                if (n.Checked)
                {
                    writer.Write("1;");
                }
                else
                {
                    writer.Write("0;");
                }
            }
            foreach (TreeNode n in Nodes)
            {
                if (n.Nodes != null)
                {
                    WriteCSVNodeChecked(n.Nodes, writer);
                }
            }
        }

        /// <summary>
        /// Recreates the analysis file holding only its header row.
        /// </summary>
        private void WriteAnalysesCSV()
        {
            if (System.IO.File.Exists(CSVAnalysisFileName))
            {
                System.IO.File.Delete(CSVAnalysisFileName);
            }
            using (StreamWriter writer = new System.IO.StreamWriter(CSVAnalysisFileName, true))
            {
                writer.WriteLine("Analisi; Step; Capacità; Checked");
            }
        }

        private void ReadAnalysesCSV(Model model)
        {
        }

        #endregion

        #region AggiungiEliminaAnalisi

        /// <summary>
        /// Adds analysis entries to treeViewAnalysis. With All selected in analisysCombo, k is the
        /// number of real entries and the loop visits indices 1 to k; otherwise it runs once for
        /// the selected entry. The branch taken for each analysis depends on the ComboBox2 choice
        /// and on how many seismic vulnerability records name that analysis; exactly one record
        /// means limit-state entries are available.
        /// </summary>
        private void btnAggiungi_Click(object sender, EventArgs e)
        {
            int k = 1;
            if (analisysCombo.SelectedIndex == 0)
                k = analisysCombo.Items.Count - 1;

            for (int i = 1; i <= k; i++)
            {
                CBoxItem item;
                if (analisysCombo.SelectedIndex == 0)
                    item = (CBoxItem)analisysCombo.Items[i];
                else
                    item = (CBoxItem)analisysCombo.SelectedItem;

                AnalysisState astate = (AnalysisState)item.Tag;
                // The combo entry's state copy links back to its analysis by key.
                Analysis an = analysis[astate.AnalysisKey];
                var list = _model.Collections.SeismicVulnerability.Where(x => x.Value.AnalysisKey == an.Key);

                // With the all-limit-states entry and exactly one record, one child is added per
                // limit state item, at that item's step and labelled with its short name; with any
                // other record count, one plain entry at the state's step is added instead.
                if (ComboBox2.SelectedIndex == 0 && list.Count() == 1)
                {
                    SeismicVulnerability sv = list.First().Value;
                    foreach (var ls in sv.SeismicVulnerabilityItems.Values)
                    {
                        AddTreeNode(an.Name, astate, ls.Step, " " + ls.NameSmall + " " + capacity +  " (" + step + ": " + ls.Step.ToString() + ")", ls);
                    }

                }
                else if (ComboBox2.SelectedIndex == 0 && list.Count() != 1)
                    AddTreeNode(an.Name, astate, astate.Step, "");
                else if (list.Count() == 1 && ComboBox2.SelectedItem != null)
                {
                    // The plain step entry builds a custom entry at the spinner's value with no
                    // limit state item; any other choice must be one of the record's items,
                    // matched by reference.
                    if (ComboBox2.SelectedItem.ToString() == step)
                    {
                        AddTreeNode(an.Name, astate, (int)numericUpDown1.Value, " (" + step + ": " + numericUpDown1.Value.ToString() + ")", null, true, true);
                    }
                    else
                    {
                        SeismicVulnerability sv = list.ToList()[0].Value;
                        foreach (var ls in sv.SeismicVulnerabilityItems.Values)
                        {
                            if (ls == (SeismicVulnerabilityItem)ComboBox2.SelectedItem)
                                AddTreeNode(an.Name, astate, ls.Step, " " + ComboBox2.SelectedItem.ToString() + " " + capacity + " (" + step + ": " + ls.Step.ToString() + ")", ls);
                        }
                    }
                }
                else if ((list.Count() != 1 && !numericUpDown1.Visible) || (list.Count() == 1 && ComboBox2.SelectedItem == null))
                {
                    // Reached when there is no step choice: no single record and a hidden spinner,
                    // or one record and nothing picked; the entry uses the state's own step.
                    AddTreeNode(an.GetName(loadCombinations, astate.Combination), astate, astate.Step, "");
                }
                else if (list.Count() != 1 && numericUpDown1.Visible)
                {
                    // A single analysis without records shows the spinner, and the step is clamped
                    // to the state's step: with state step 120, a spinner value of 80 gives 80.
                    AddTreeNode(an.GetName(loadCombinations, astate.Combination), astate, Math.Min(astate.Step, (int)numericUpDown1.Value), "");
                }
            }

        }

        /// <summary>
        /// Places an entry in treeViewAnalysis in one of two shapes. With a label and either a
        /// limit state item or Custom, entries are grouped: one untagged node per analysis name
        /// with one tagged child per label. Otherwise one tagged node named after the analysis and
        /// step is added under the root. Nodes are matched by text at each level, so adding the
        /// same analysis and label twice adds nothing new.
        /// </summary>
        private void AddTreeNode(string AnName, AnalysisState ans, int LSstep, string lsd, SeismicVulnerabilityItem ls = null, bool Capacity = true, bool Custom = false, bool _checked = true)
        {
            bool isNew = true;
            // The | operator on two bools evaluates both sides and gives the same result as ||.
            if (lsd != "" && (ls != null | Custom))
            {
                TreeNode tn = new TreeNode();
                tn.Text = AnName;
                tn.Checked = _checked;
                int nodeIndex = -1;

                foreach (TreeNode tn1 in this.treeViewAnalysis.Nodes[0].Nodes)
                {
                    if (tn1.Text == tn.Text)
                    {
                        isNew = false;
                        nodeIndex = tn1.Index;
                        break;
                    }
                }
                if (isNew)
                {
                    this.treeViewAnalysis.Nodes[0].Checked = _checked;
                    this.treeViewAnalysis.Nodes[0].Nodes.Add(tn);
                    this.treeViewAnalysis.Enabled = true;
                    this.treeViewAnalysis.ExpandAll();
                    nodeIndex = this.treeViewAnalysis.Nodes[0].LastNode.Index;

                }

                // The child's Tag is the descriptor that GetAnStepSelected reads; a custom step
                // gets a fresh item with an empty name, so the descriptor still carries the step.
                TreeNode tnchild = new TreeNode();
                tnchild.Text = lsd;
                if (Custom)
                {
                    SeismicVulnerabilityItem svi = new SeismicVulnerabilityItem()
                    {
                        Name = "",
                        Step = LSstep
                    };
                    tnchild.Tag = CreateDescriptorAtLimitState(ans, svi, true);
                }
                else
                    tnchild.Tag = CreateDescriptorAtLimitState(ans, ls, Capacity);
                tnchild.Checked = _checked;
                isNew = true;
                foreach (TreeNode tn1 in this.treeViewAnalysis.Nodes[0].Nodes[nodeIndex].Nodes)
                {
                    if (tn1.Text == tnchild.Text)
                    {
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                {
                    this.treeViewAnalysis.Nodes[0].Nodes[nodeIndex].Nodes.Add(tnchild);
                    this.treeViewAnalysis.Nodes[0].Nodes[nodeIndex].Checked = _checked;
                    this.treeViewAnalysis.Enabled = true;
                    this.treeViewAnalysis.ExpandAll();
                }

            }
            else
            {
                SeismicVulnerabilityItem svi = new SeismicVulnerabilityItem()
                {
                    Name = "",
                    Step = LSstep
                };
                TreeNode tn = new TreeNode();
                // The step is part of the text, so the same analysis at two steps gives two
                // separate nodes.
                tn.Text = AnName + " (" + step + ": " + LSstep.ToString() + ")";
                tn.Tag = CreateDescriptorAtLimitState(ans, svi, true);
                tn.Checked = _checked;
                isNew = true;
                foreach (TreeNode tn1 in this.treeViewAnalysis.Nodes[0].Nodes)
                {
                    if (tn1.Text == tn.Text)
                    {
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                {
                    this.treeViewAnalysis.Nodes[0].Nodes.Add(tn);
                    this.treeViewAnalysis.Nodes[0].Checked = _checked;
                    this.treeViewAnalysis.Enabled = true;
                    this.treeViewAnalysis.ExpandAll();
                }
            }
        }

        /// <summary>
        /// Descriptor layout used elsewhere: [0] the state, [1] the limit state item, [2] its step,
        /// [3] the capacity flag. treeView1_AfterCheck reads [1] and [3], and SaveAsOutput receives
        /// the whole array; every call in this form passes true for the flag.
        /// </summary>
        private object[] CreateDescriptorAtLimitState(AnalysisState ans, SeismicVulnerabilityItem svi, bool Capacity)
        {
            return new object[] { ans, svi, svi.Step, Capacity };
        }

        /// <summary>
        /// Rebuilds ComboBox2 and the step spinner for the chosen analysis, with the localized
        /// all-limit-states entry always first. For All, the limit state items of every record
        /// naming a listed analysis are offered, and the combo is hidden when there are none. A
        /// single analysis without records gets an enabled spinner up to its state's step. With
        /// records, their items plus the plain step entry are offered, and the spinner is shown
        /// disabled with its maximum taken from state 1.
        /// </summary>
        private void analisysCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox2.Items.Clear();
            ComboBox2.Items.Add(LanguageManager.Language.GetFromDictionary("frmTab", "All_LS", "Text", "Messages"));
            label2.Visible = false;
            numericUpDown1.Visible = false;
            if (analisysCombo.SelectedIndex == 0)
            {
                Label4.Visible = true;
                ComboBox2.Visible = true;
                ComboBox2.Enabled = true;
                foreach (var sv in _model.Collections.SeismicVulnerability.Values)
                {
                    foreach (var an in analysis.Values)
                    {
                        if (sv.AnalysisKey == an.Key)
                        {
                            foreach (var ls in sv.SeismicVulnerabilityItems.Values)
                            {
                                ComboBox2.Items.Add(ls);
                            }
                            // Stops at the first analysis matching the record; a record holds one
                            // AnalysisKey, so looking further cannot add its items again.
                            break;
                        }
                    }
                }
                if (ComboBox2.Items.Count > 1)
                    ComboBox2.SelectedIndex = 0;
                else
                {
                    ComboBox2.Items.Clear();
                    Label4.Visible = false;
                    ComboBox2.Visible = false;
                }
                // Returns before the shared tail, so in the All case only this branch sets Label4
                // visibility and the spinner colour is left as it was.
                return;
            }
            else
            {
                AnalysisState ans = (analisysCombo.SelectedItem as CBoxItem).Tag as AnalysisState;
                Analysis selectedAnalysis = analysis[ans.AnalysisKey];

                if (_model.Collections.SeismicVulnerability.Where(x => x.Value.AnalysisKey == selectedAnalysis.Key).Count() == 0)
                {
                    ComboBox2.Items.Clear();
                    ComboBox2.Visible = false;
                    label2.Visible = true;
                    numericUpDown1.Visible = true;
                    numericUpDown1.Enabled = true;
                    // Maximum is set before Value, so the new value is never above the limit.
                    numericUpDown1.Maximum = ans.Step;
                    numericUpDown1.Value = ans.Step;
                }
                else
                {
                    ComboBox2.Visible = true;
                    ComboBox2.Enabled = true;
                    foreach (var sv in _model.Collections.SeismicVulnerability.Values)
                    {
                        if (sv.AnalysisKey == selectedAnalysis.Key)
                        {
                            foreach (var ls in sv.SeismicVulnerabilityItems.Values)
                            {
                                ComboBox2.Items.Add(ls);
                            }
                            break;
                        }
                    }
                    // More than one entry means at least one limit state item beside the all
                    // entry; only then is the step entry appended.
                    if (ComboBox2.Items.Count > 1)
                    {
                        ComboBox2.Items.Add(step);
                        ComboBox2.SelectedIndex = 0;
                    }
                    else
                    {
                        ComboBox2.Items.Clear();
                        ComboBox2.Enabled = false;
                    }
                    label2.Visible = true;
                    numericUpDown1.Visible = true;
                    numericUpDown1.Enabled = false;
                    // States[1] is read by key, so the analysis must have a state with key 1.
                    numericUpDown1.Maximum = selectedAnalysis.States[1].Step;
                }
            }
            Label4.Visible = ComboBox2.Visible;
            // A grey background marks a disabled spinner and the theme background an enabled one.
            numericUpDown1.BackColor = (numericUpDown1.Enabled == true) ? bcolor : System.Drawing.Color.LightGray;
        }

        /// <summary>
        /// Enables the spinner only for the plain step entry; picking a limit state item disables
        /// it and, when it is visible, shows that item's step. Index 0 leaves the spinner's enabled
        /// state as it was.
        /// </summary>
        private void ComboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ComboBox2.SelectedItem.ToString() == step)
            {
                numericUpDown1.Enabled = true;
            }
            else if (ComboBox2.SelectedIndex > 0)
            {
                numericUpDown1.Enabled = false;
                SeismicVulnerabilityItem ls = (SeismicVulnerabilityItem)ComboBox2.SelectedItem;
                if (numericUpDown1.Visible)
                {
                    numericUpDown1.Value = ls.Step;
                }
            }
            numericUpDown1.BackColor = (numericUpDown1.Enabled == true) ? bcolor : System.Drawing.Color.LightGray;
        }

        private void btnElimina_Click(object sender, EventArgs e)
        {

            EliminaAnalisi(this.treeViewAnalysis, LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_Msg2460", "Text", "Messages"));
        }

        /// <summary>
        /// Removes every checked node, groups and children alike, after one confirmation. A child
        /// whose group was already removed is no longer found under the root, so its removal does
        /// nothing. Once the root has no entries, it is unchecked and the tree disabled, whatever
        /// the answer.
        /// </summary>
        private void EliminaAnalisi(TreeView treeView, string msg, bool IsEnv = false)
        {

            List<TreeNode> CheckedNodes = new List<TreeNode>();
            GetAllCheckedNodes(treeView.Nodes[0].Nodes, ref CheckedNodes);
            if (CheckedNodes.Count > 0 && MessageBoxWindow.Show(msg, "Histra", System.Windows.MessageBoxButton.YesNo
                , System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                foreach (TreeNode n in CheckedNodes)
                {
                    RemoveTreeNode(treeView.Nodes[0].Nodes, n);
                }


            }
            if (treeView.Nodes[0].Nodes.Count == 0)
            {
                treeView.Nodes[0].Checked = false;
                treeView.Enabled = false;
            }
        }

        /// <summary>
        /// Depth-first collection of checked nodes; a checked group is listed before its children.
        /// </summary>
        private void GetAllCheckedNodes(TreeNodeCollection Nodes, ref List<TreeNode> CheckedNodes)
        {
            foreach (TreeNode n in Nodes)
            {
                if (n.Checked)
                {
                    CheckedNodes.Add(n);
                }
                if ((n.Nodes != null) && (n.Nodes.Count > 0))
                {
                    GetAllCheckedNodes(n.Nodes, ref CheckedNodes);
                }
            }
        }

        /// <summary>
        /// Removes n from the collection that holds it, searching subtrees from the last node back
        /// when it is not at this level; a node not in the tree leaves everything unchanged.
        /// </summary>
        private void RemoveTreeNode(TreeNodeCollection Nodes, TreeNode n)
        {
            if (Nodes.Contains(n))
                Nodes.Remove(n);
            else
            {
                for (int i = Nodes.Count - 1; i >= 0; i--)
                {
                    RemoveTreeNode(Nodes[i].Nodes, n);
                }
            }
        }
        #endregion


        #region CheckedTab

        /// <summary>
        /// Keeps the ReportTreeItem's IsChecked in step with the tree node, because export reads the
        /// view models through GetTabs and GetTabsInputAndOutput and not the TreeNodes. The title
        /// is refreshed so the checked-table count stays current.
        /// </summary>
        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_suspendEvents) return;
            ((ReportTreeItem)e.Node.Tag).IsChecked = e.Node.Checked;
            // AfterCheck sets each child's Checked, which raises this handler again for the child,
            // so the item of every node in the subtree is updated too.
            AfterCheck(e);
            SetTitle(e.Node.TreeView);
        }

        /// <summary>
        /// Only trees whose name contains Output or Input get a count; the chapter tree keeps its
        /// title. The root text is the dictionary title, then a dictionary prefix, then the number
        /// from GetNumCheckedTabs and a closing parenthesis.
        /// </summary>
        private void SetTitle(TreeView _treeview)
        {
            string s = (_treeview.Name.Contains("Output")) ? "Tabulatidioutput" : (_treeview.Name.Contains("Input")) ? "TabulatiDiInput" : "";
            if (s == "")
                return;
            _treeview.Nodes[0].Text = LanguageManager.Language.GetFromDictionary("frmTab", s, "Text", "Controls")
                                        + LanguageManager.Language.GetFromDictionary("frmTab", "frmTab_tabchecked", "Text", "Controls") + GetNumCheckedTabs((ReportTreeItem)_treeview.Nodes[0].Tag).ToString() + ")";
        }
        /// <summary>
        /// Selection is always cancelled, so nodes never highlight and clicks act only on their
        /// check boxes.
        /// </summary>
        private void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Handler for treeViewAnalysis. Nodes with a descriptor update the include-in-report state
        /// of their limit state item; group and root nodes have no Tag and only cascade. For
        /// custom-step entries the item is the one built in AddTreeNode, so the change stays on
        /// that item.
        /// </summary>
        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_suspendEvents) return;
            if (e.Node.Tag != null)
            {
                var obj = (object[])e.Node.Tag;
                SeismicVulnerabilityItem svi = (SeismicVulnerabilityItem)obj[1];
                SetLSIncludeInReport(svi, e.Node.Checked, (bool)obj[3]);
            }
            AfterCheck(e);
        }

        /// <summary>
        /// Treats IncludeInReport as two parts, capacity and demand, and turns the part chosen by
        /// cap on or off. Example: CAPACITY with a demand entry checked becomes CAPANDDEMAND;
        /// unchecking the capacity entry then leaves DEMAND, and unchecking the demand entry after
        /// that leaves NO. A call that would not change the part leaves the value as it was.
        /// </summary>
        private void SetLSIncludeInReport(SeismicVulnerabilityItem ls, bool Checked, bool cap)
        {
            switch (ls.IncludeInReport)
            {
                case SeismicVulnerabilityItem.IncludeInReportEnum.NO:
                    if (Checked) { if (cap) ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.CAPACITY; else ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.DEMAND; }
                    break;
                case SeismicVulnerabilityItem.IncludeInReportEnum.CAPANDDEMAND:
                    if (!Checked) { if (cap) ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.DEMAND; else ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.CAPACITY; }
                    break;
                case SeismicVulnerabilityItem.IncludeInReportEnum.CAPACITY:
                    if (cap) { if (!Checked) ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.NO; } else { if (Checked) ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.CAPANDDEMAND; }
                    break;
                case SeismicVulnerabilityItem.IncludeInReportEnum.DEMAND:
                    if (!cap) { if (!Checked) ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.NO; } else { if (Checked) ls.IncludeInReport = SeismicVulnerabilityItem.IncludeInReportEnum.CAPANDDEMAND; }
                    break;
            }
        }

        /// <summary>
        /// Same item sync as treeView_AfterCheck, without the title refresh.
        /// </summary>
        private void treeViewInput_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_suspendEvents) return;
            ((ReportTreeItem)e.Node.Tag).IsChecked = e.Node.Checked;
            AfterCheck(e);
        }
        private void treeViewOutput_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_suspendEvents) return;
            ((ReportTreeItem)e.Node.Tag).IsChecked = e.Node.Checked;
            AfterCheck(e);
        }

        /// <summary>
        /// Pushes the node's state down to each child, which raises AfterCheck again for it and so
        /// recurses through the subtree, then settles the ancestors; a checked node also expands
        /// fully.
        /// </summary>
        private void AfterCheck(TreeViewEventArgs e)
        {
            if (_suspendEvents) return;
            if (e.Node.Checked)
                e.Node.ExpandAll();
            foreach (TreeNode n in e.Node.Nodes)
            {
                // Cleared before each child so that child's own AfterCheck run is not skipped.
                _suspendEvents = false;
                n.Checked = e.Node.Checked;
            }
            // AfterCheckParent leaves _suspendEvents true, so it is cleared afterwards.
            AfterCheckParent(e.Node);
            _suspendEvents = false;
        }

        /// <summary>
        /// Walks up to the root with _suspendEvents true, so changing an ancestor does not cascade
        /// back down. A parent follows its children only when they agree: all checked checks it,
        /// none checked unchecks it, and a mix leaves it as it was. Example: with children A and B,
        /// checking A alone leaves the parent as it was, and checking B as well checks it.
        /// </summary>
        private void AfterCheckParent(TreeNode Node)
        {
            if (Node.Parent != null)
            {
                _suspendEvents = true;
                bool anyChecked = false;
                bool anyUnchecked = false;
                foreach (TreeNode n in Node.Parent.Nodes)
                {
                    if (n.Checked)
                        anyChecked = true;
                    if (!n.Checked)
                        anyUnchecked = true;
                }

                if (!(anyChecked && anyUnchecked))
                {
                    if (!anyChecked)
                        Node.Parent.Checked = false;
                    if (!anyUnchecked)
                        Node.Parent.Checked = true;
                }
                AfterCheckParent(Node.Parent);
            }
        }

        /// <summary>
        /// Sets every node of the subtree to this node's state and keeps EnvelopLists in step: each
        /// node's Tag, read as an envelope list, joins the list when checked and leaves it when
        /// unchecked, with no duplicates.
        /// </summary>
        private void ChechedChildNode(TreeNode Node)
        {
            foreach (TreeNode n in Node.Nodes)
            {
                _suspendEvents = true;
                n.Checked = Node.Checked;
                List<object[]> envelope = ((List<object[]>)n.Tag);
                if (n.Checked && envelope != null && !EnvelopLists.Contains(envelope))
                    EnvelopLists.Add(envelope);
                if (!n.Checked && envelope != null && EnvelopLists.Contains(envelope))
                    EnvelopLists.Remove(envelope);

                if (n.Nodes != null)
                {
                    ChechedChildNode(n);
                }
                _suspendEvents = false;
            }
        }
        #endregion





        /// <summary>
        /// The item has no CheckOnClick, so the click toggles it here; clicks during setup are
        /// ignored.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (_suspendEvents) return;

            toolStripMaxSL.Checked = !toolStripMaxSL.Checked;
            this.Refresh();
        }

        /// <summary>
        /// Toggled by hand for the same reason; SaveAs reads this state to decide whether images
        /// are captured before a general report.
        /// </summary>
        private void ToolStripImageCapture_Click(object sender, EventArgs e)
        {
            if (_suspendEvents) return;

            ToolStripImageCapture.Checked = !ToolStripImageCapture.Checked;
            this.Refresh();

        }

        /// <summary>
        /// Counts the checked, enabled leaf items that name a table; containers are not counted
        /// even when checked. Example: the quad branch with three of its four tables checked adds
        /// 3.
        /// </summary>
        private int GetNumCheckedTabs(ReportTreeItem root)
        {
            int checkedCount = 0;
            List<ReportTreeItem> children = root.Children;
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                if (c.IsEnabled && c.ReportTable != default(ReportTableEnum))
                {
                    if (c.IsChecked == true && children[i].Children.Count == 0)
                    {
                        checkedCount++;
                    }
                }
                if (children[i].Children.Count > 0)
                {
                    checkedCount += GetNumCheckedTabs(children[i]);
                }
            }
            return checkedCount;
        }

        /// <summary>
        /// Wired to both DropDownOpened and MouseEnter, so the text takes the dark colour on hover
        /// as well as while the menu is open.
        /// </summary>
        private void toolStripDropDownButton_DropDownOpened(object sender, EventArgs e)
        {
            var button = sender as ToolStripDropDownButton;
            button.ForeColor = bcolor;
        }

        private void toolStripDropDownButton_DropDownClosed(object sender, EventArgs e)
        {
            var button = sender as ToolStripDropDownButton;
            button.ForeColor = fcolor;
            button.BackColor = bcolor;
        }

        /// <summary>
        /// The colours are kept while the drop-down is showing, so only leaving a closed button
        /// restores them.
        /// </summary>
        private void toolStripDropDownButton_MouseLeave(object sender, EventArgs e)
        {
            var button = sender as ToolStripDropDownButton;
            if (!button.DropDown.Visible)
            {
                button.ForeColor = fcolor;
                button.BackColor = bcolor;
            }
        }

        private void ToolStripMenuItem_MouseEnter(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            menuItem.ForeColor = bcolor;
        }
        /// <summary>
        /// A submenu whose first item is visible counts as open, and the item keeps the hover
        /// colour while it stays open.
        /// </summary>
        private void ToolStripMenuItem_MouseLeave(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem.HasDropDownItems && menuItem.DropDownItems[0].Visible)
                menuItem.ForeColor = bcolor;
            else
                menuItem.ForeColor = fcolor;
        }
        /// <summary>
        /// Closing a submenu restores the normal text colour that MouseLeave kept dark while it was
        /// open.
        /// </summary>
        private void ToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            menuItem.ForeColor = fcolor;
        }


        /// <summary>
        /// Variant for the checkable entries in the view and node group submenus. It turns off
        /// AutoClose on the owning drop-down while the pointer is over the entry, so a click
        /// toggles the check without closing the menu and several entries can be changed in one
        /// visit; MouseLeave2 turns AutoClose back on.
        /// </summary>
        private void ToolStripMenuItem_MouseEnter2(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            menuItem.ForeColor = bcolor;
            (menuItem.OwnerItem as ToolStripMenuItem).DropDown.AutoClose = false;
        }
        private void ToolStripMenuItem_MouseLeave2(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem.HasDropDownItems && menuItem.DropDownItems[0].Visible)
                menuItem.ForeColor = bcolor;
            else
                menuItem.ForeColor = fcolor;
            (menuItem.OwnerItem as ToolStripMenuItem).DropDown.AutoClose = true;
        }

        #region Drag

        /// <summary>
        /// Drag state for moving the borderless form by its top tool strip.
        /// </summary>
        private bool isDragging;
        private Point lastLocation;

        private void toolStrip4_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isDragging = true;
                // Pointer position inside the strip at the press, kept as the grab point.
                lastLocation = e.Location;
            }
        }

        private void toolStrip4_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                // Moves the form by the pointer's offset from the grab point: grabbed at (100, 10)
                // and now at (130, 5), the form shifts 30 right and 5 up.
                this.Location = new Point(Location.X - lastLocation.X + e.X, this.Location.Y - lastLocation.Y + e.Y);
                this.Update();
            }
        }

        private void toolStrip4_MouseUp(object sender, MouseEventArgs e)
        {
            isDragging = false;
        }
        /// <summary>
        /// Owner-draws each tab header: the header rectangle is filled with the theme background
        /// and the caption is centred, orange for the selected tab and white otherwise.
        /// </summary>
        private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            TabControl tc = (TabControl)sender;
            TabPage currentTab = tc.TabPages[e.Index];
            Graphics g = e.Graphics;
            Rectangle textBounds = tc.GetTabRect(e.Index);

            using (SolidBrush backgroundColor = new SolidBrush(bcolor))
                g.FillRectangle(backgroundColor, textBounds);

            using (SolidBrush brush = new SolidBrush((e.State == DrawItemState.Selected) ? System.Drawing.Color.Orange : fcolor))
            {
                StringFormat stringFlags = new StringFormat();
                stringFlags.Alignment = StringAlignment.Center;
                stringFlags.LineAlignment = StringAlignment.Center;
                g.DrawString(currentTab.Text, tc.Font, brush, textBounds, stringFlags);
            }
        }
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Keeps _model.currentNodesGroup in step with the Nodes submenu. A group is removed when
        /// it is in the list and its item reads checked, and added when it is missing, the item
        /// reads unchecked and the item carries a group; other combinations change nothing.
        /// </summary>
        private void nodiToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (_model.currentNodesGroup.Contains((GroupObjects)e.ClickedItem.Tag) && ((ToolStripMenuItem)e.ClickedItem).Checked)
            {
                _model.currentNodesGroup.Remove((GroupObjects)e.ClickedItem.Tag);
            }
            else if (!_model.currentNodesGroup.Contains((GroupObjects)e.ClickedItem.Tag) && !((ToolStripMenuItem)e.ClickedItem).Checked && e.ClickedItem.Tag != null)
                _model.currentNodesGroup.Add((GroupObjects)e.ClickedItem.Tag);
        }

        /// <summary>
        /// Picks the template subfolder: BR for the rail and road bridge wizards, AV for any other
        /// wizard.
        /// </summary>
        private string GetAVorBR(Model _model)
        {
            WizardEnum wizard = _model.Wizard;
            if (wizard == WizardEnum.RailBridge || wizard == WizardEnum.RailBridge2 || wizard == WizardEnum.RoadBridge)
                return "BR";
            else
                return "AV";

        }

        /// <summary>
        /// Adds the item's view direction to _model.ViewDirectionList or removes it to match the
        /// check; the Contains guards keep each direction in the list at most once.
        /// </summary>
        private void viewToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            ViewDirectionEnum tag = (ViewDirectionEnum)menuItem.Tag;
            if (_model.ViewDirectionList.Contains(tag) && !menuItem.Checked)
                _model.ViewDirectionList.Remove(tag);
            else if (!_model.ViewDirectionList.Contains(tag) && menuItem.Checked)
                _model.ViewDirectionList.Add(tag);
        }

        /// <summary>
        /// TreeView that rewrites a left double-click on a check box into a single left button
        /// press, so a double-click acts on the box like one click; clicks elsewhere, and trees
        /// without check boxes, pass through unchanged.
        /// </summary>
        private class MyTreeView : TreeView
        {
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == 0x0203) //0x203 = WM_LBUTTONDBLCLK 
                {
                    if (this.CheckBoxes)
                    {
                        // The cursor position is mapped into the control's coordinates and
                        // hit-tested there, instead of reading coordinates from the message.
                        System.Drawing.Point pos = this.PointToClient(Cursor.Position);
                        TreeViewHitTestInfo hitInfo = this.HitTest(pos);
                        if (hitInfo.Location == TreeViewHitTestLocations.StateImage)
                        {
                            m.Msg = 0x0201; //0x201 = WM_LBUTTONDOWN
                        }
                    }
                }
                base.WndProc(ref m);
            }
        }
    }
}
