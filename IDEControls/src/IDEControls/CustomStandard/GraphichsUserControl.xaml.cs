/*
 * Hosts a WinForms ZedGraph chart inside a WPF user control and keeps a master list of curves,
 * _CurveList, from which Redraw and Draw rebuild the pane's CurveList on every repaint. When
 * absolute-value or IsCb display is on, line curves are cloned and transformed for display, so the
 * stored points stay raw. The ZedGraph control is built lazily by UserControl_Loaded, which Set
 * and Clear also call on demand; most other members dereference it and must run after it exists.
 * The _suspendEvents flag, raised by each constructor and by Set, turns Redraw, Draw and resizing
 * into no-ops until loading or Set lowers it. Polygons and texts go straight into the pane's
 * GraphObjList, where mouse clicks hit-test polygons and raise MouseClickOnPolygon, while toolbar
 * labels, context-menu items and option dialogs change display flags, axis limits, legend and
 * Excel export.
 */
using EventLoggerAndDebug;
using ExcelLibrary.Excel;
using Microsoft.Xna.Framework;
using ModelLibrary;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilityLibrary;
using UtilityLibrary.Matematics;
using UtilityLibrary.Tipi;
using static UtilityLibrary.Units.UnitsManagement;
using WpfStyle;
using ZedGraph;

namespace IDEcontrols.CustomStandard
{
    /// <summary>
    /// Interaction logic for GraphichsUserControl.xaml
    /// </summary>
    public partial class GraphichsUserControl : UserControl
    {

        /// <summary>
        /// Registers ShowToolbar with default true and the Inherits option, so a value set on an
        /// ancestor element flows down to this control; every change of value runs
        /// ShowToolbarPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ShowToolbarProperty = DependencyProperty.Register("ShowToolbar", typeof(bool), typeof(GraphichsUserControl),
             new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(ShowToolbarPropertyChanged)));

        [System.ComponentModel.Description("Ottiene o imposta il valore che indica se mostrare la toolbar")]
        [System.ComponentModel.Category("Special Properties")]
        public bool ShowToolbar
        {
            get { return (bool)GetValue(ShowToolbarProperty); }
            // SetValue raises ShowToolbarPropertyChanged, which calls ShowToolbarProcedure with
            // SetInnerVariable true; that writes the same value again, which WPF does not count as
            // a change, so the cycle stops there. The direct call after it passes false to update
            // the toolbar without another write. Exceptions are logged, not rethrown.
            set
            {
                try
                {
                    SetValue(ShowToolbarProperty, value);
                    ShowToolbarProcedure(value, false);
                }
                catch (Exception e)
                {
                    EventLoggerAndDebug.Logger.Log(e, EventLoggerAndDebug.DebugLevel.ERROR);
                }
            }
        }


        /// <summary>
        /// Static callback required by the registration; it forwards the new value to the instance,
        /// so the toolbar follows bindings and inherited values as well as direct sets of the
        /// property.
        /// </summary>
        private static void ShowToolbarPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is GraphichsUserControl)
            {
                ((GraphichsUserControl)o).ShowToolbarProcedure((bool)e.NewValue, true);
            }
        }


        /// <summary>
        /// Setting it repaints both pane fills at once through SetBackgroundColor, which reads
        /// zedGraphControl1, so the chart must already have been built.
        /// </summary>
        public bool BackgroundWhite
        {
            get { return _backgroundWhite; }
            set { _backgroundWhite = value; SetBackgroundColor(); }
        }

        /// <summary>
        /// Applies to the major grid of both primary axes immediately through ShowGrid_; like
        /// BackgroundWhite it needs zedGraphControl1 to exist.
        /// </summary>
        public bool ShowGrid
        {
            get { return _showGrid; }
            set { _showGrid = value; ShowGrid_(); }
        }

        /// <summary>
        /// Only stored; Redraw and Draw read it to give every displayed line a gradient fill from
        /// white to the line colour, so a change shows at the next redraw.
        /// </summary>
        public bool ShowFill
        {
            get { return _showFill; }
            set { _showFill = value; }
        }

        /// <summary>
        /// Becomes true on a left click on the chart and is never set false inside this class, so
        /// it stays true until cleared through this setter.
        /// </summary>
        public bool IsClicked
        {
            get { return _isClicked; }
            set { _isClicked = value; }
        }


        /// <summary>
        /// Exposes the master list itself; curves added or removed through it, or a new list
        /// assigned, are exactly what the next Redraw or Draw puts on the pane. The options dialog
        /// also replaces it.
        /// </summary>
        public List<CurveItem> CurveList
        {
            get { return _CurveList; }
            set { _CurveList = value; }
        }

        /// <summary>
        /// While true, Redraw, Draw and UserControl_SizeChanged return without touching the pane;
        /// constructors and Set raise it, UserControl_Loaded and the end of Set lower it.
        /// </summary>
        public bool SuspendEvents
        {
            get { return _suspendEvents; }
            set { _suspendEvents = value; }
        }

        /// <summary>
        /// When true, redraws divide the Y of every tagged line curve by its tag's Fo. Setting it
        /// here does not redraw, unlike LabelCb_MouseDown.
        /// </summary>
        public bool IsCb
        {
            get { return _isCb; }
            set { _isCb = value; }
        }

        /// <summary>
        /// Reads and writes the pane title directly and leaves _title unchanged, so CreateGraph
        /// (run by Set) and the options dialog later write _title back over it.
        /// </summary>
        public string Title
        {
            get { return zedGraphControl1.GraphPane.Title.Text; }
            set { zedGraphControl1.GraphPane.Title.Text = value; }
        }

        /// <summary>
        /// Master copy of all curves in insertion order; the pane's CurveList is derived from it on
        /// each redraw and may hold clones rather than these instances.
        /// </summary>
        private List<CurveItem> _CurveList = new List<CurveItem>();

        /// <summary>
        /// Read by ImageClearAll_MouseDown: when true the most recent curve survives a clear-all.
        /// Changed only through SetClearAll.
        /// </summary>
        private bool _clearAllLinesExceptLastOne = true;

        /// <summary>
        /// Bar names and values filled by AddBar at matching indexes, so labels[i] names values[i];
        /// Clear empties both.
        /// </summary>
        public List<string> labels = new List<string>();

        public List<double> values = new List<double>();

        /// <summary>
        /// Screen coordinates of the cursor at the last mouse-down or left click, read from
        /// Control.MousePosition; (-1, -1) until the first one.
        /// </summary>
        System.Drawing.Point ClickedPoint = new System.Drawing.Point(-1, -1);

        private DateTime _timeStart;
        /// <summary>
        /// When true, AddCurve, AddPoint and AddPolygon still store their item but skip redraw or
        /// axis update while CheckBoxIsActive is unchecked, and Draw returns at once.
        /// </summary>
        private bool _isOn;
        /// <summary>
        /// Absolute-value display flags for each axis; they change only what Redraw and Draw put on
        /// the pane, never the stored points.
        /// </summary>
        private bool _isAbsX;
        private bool _isAbsY;
        private bool _isCb;
        /// <summary>
        /// When set, CreateGraph makes the Y axis cross the X axis at X = 0 rather than at the
        /// chart edge.
        /// </summary>
        private bool _isYaxisAtXzero;
        /// <summary>
        /// Chooses whether constructor data is plotted as a polygon or a curve, and makes Set
        /// collapse the toolbar.
        /// </summary>
        private bool _isAreaGraph;
        /// <summary>
        /// Created once in UserControl_Loaded and hosted in WindowsFormsHost1; null before that,
        /// which most members cannot tolerate.
        /// </summary>
        private ZedGraph.ZedGraphControl zedGraphControl1;
        private bool _suspendEvents;
        /// <summary>
        /// Data from the value constructor; CreateGraph plots it once and then nulls _xval so later
        /// CreateGraph calls do not add it again.
        /// </summary>
        private double[] _xval;
        private double[] _yval;
        /// <summary>
        /// Cached texts that CreateGraph copies to the pane; the label setters and the options
        /// dialog keep them in step with the pane titles.
        /// </summary>
        private string _Xlabel;
        private string _Ylabel;
        private string _title;
        private string _CurveTitle;
        private bool _isClicked;
        /// <summary>
        /// Dimensional figures used by ImageUserSize_MouseDown to convert axis limits to and from
        /// base units around the limits dialog.
        /// </summary>
        private DimensionalFigureEnum _dimX;
        private DimensionalFigureEnum _dimY;
        private bool _backgroundWhite;
        private bool _showGrid;
        /// <summary>
        /// Read by ShowXY2 to show secondary axes that copy the primary scales; only the options
        /// dialog changes them.
        /// </summary>
        private bool _showX2;
        private bool _showY2;
        private bool _showFill;
        /// <summary>
        /// Last mode chosen in the axis-limits dialog, handed back to it the next time it opens.
        /// </summary>
        private bool _isUserSetted;

        /// <summary>
        /// Content of the last polygon hit by a click; it is also the text of the tooltip shown at
        /// the click point.
        /// </summary>
        public String ToolTipInMouseClick { get; set; }

        #region EVENTS

        /// <summary>
        /// Raised once for each polygon containing the clicked point, so overlapping polygons raise
        /// it several times in one click.
        /// </summary>
        public event MouseClickOnPolygonEventHandler MouseClickOnPolygon;

        public event MouseClickOnPointEventHandler MouseClickOnPoint;

        /// <summary>
        /// Raised after IsCb changes: with null arguments from Set and with the mouse arguments
        /// from LabelCb_MouseDown.
        /// </summary>
        public event SetAxisLabelEventHandler SetAxisLabelEvent;

        #region EVENT ARGUMENTS

        /// <summary>
        /// For a polygon click it carries the object given as parent to AddPolygon, the polygon's
        /// id and the click point in graph coordinates.
        /// </summary>
        public class MouseClickOnPolygonEventArgs : EventArgs
        {
            public MouseClickOnPolygonEventArgs(object sender, object ObjectSelected, int KeyObjectSelected, Microsoft.Xna.Framework.Vector2 MousePosition)
            {

                this.ObjectSelected = ObjectSelected;
                this.KeyObjectSelected = KeyObjectSelected;
                this.MousePosition = MousePosition;

            }


            public object ObjectSelected { get; set; }
            public int KeyObjectSelected { get; set; }
            public Vector2 MousePosition { get; set; }
        }

        /// <summary>
        /// Holds a graph-space position, a point index and a caller-supplied Tag for point clicks.
        /// </summary>
        public class MouseClickOnPointEventArgs : EventArgs
        {
            public MouseClickOnPointEventArgs(object sender, Microsoft.Xna.Framework.Vector2 MousePosition, int PointIndex, object Tag)
            {
                this.MousePosition = MousePosition;
                this.PointIndex = PointIndex;
                this.Tag = Tag;
            }

            public object Tag { get; set; }
            public Microsoft.Xna.Framework.Vector2 MousePosition { get; set; }
            public int PointIndex { get; set; }
        }

        #endregion

        #region EVENT'S HANDLERS

        public delegate void MouseClickOnPolygonEventHandler(object sender, MouseClickOnPolygonEventArgs e);
        public delegate void MouseClickOnPointEventHandler(object sender, MouseClickOnPointEventArgs e);
        public delegate void SetAxisLabelEventHandler(object sender, EventArgs e);


        #endregion

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Costruttore senza parametri
        /// </summary>
        public GraphichsUserControl()
        {
            // Events stay suspended until UserControl_Loaded builds the chart, so Redraw and size
            // changes before that do nothing.
            _suspendEvents = true;

            _isAreaGraph = false;
            _Xlabel = "X";
            _Ylabel = "Y";
            _title = "";
            _CurveTitle = "";
            _isYaxisAtXzero = false;
            _dimX = DimensionalFigureEnum.Pure;
            _dimY = DimensionalFigureEnum.Pure;

            InitializeComponent();

            // Only this constructor hides the options, clear-all, absolute-value and
            // active-checkbox controls; the parametric ones leave them as declared until Set
            // decides.
            ImageOptions.Visibility = System.Windows.Visibility.Hidden;
            ImageClearAll.Visibility = System.Windows.Visibility.Hidden;
            LabelAbsX.Visibility = System.Windows.Visibility.Hidden;
            LabelAbsY.Visibility = System.Windows.Visibility.Hidden;
            CheckBoxIsActive.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Costruttore parametrico senza valori
        /// In questo caso si crea un grafico vuoto, senza valori, con eventuale colore e con etichette degli assi
        /// </summary>
        /// <param name="CurveTitle">Etichetta della curva, da non visualizzare con i grafici che non hanno curve</param>
        /// <param name="Xlabel">Etichetta dell'asse X</param>
        /// <param name="Ylabel">Etichetta dell'asse Y</param>
        /// <param name="title">Etichetta del titolo principale</param>
        public GraphichsUserControl(string CurveTitle, string Xlabel, string Ylabel, string title, DimensionalFigureEnum DimX, DimensionalFigureEnum DimY, bool isAreaGraph = false, bool isYaxisAtXzero = false, bool isOn = false)
        {
            // Only stores settings; nothing is built here, and CreateGraph applies them when
            // UserControl_Loaded or Set runs.
            _suspendEvents = true;

            _isAreaGraph = isAreaGraph;

            _Xlabel = Xlabel;
            _Ylabel = Ylabel;
            _title = title;
            _CurveTitle = CurveTitle;
            _isYaxisAtXzero = isYaxisAtXzero;
            _isOn = isOn;

            _dimX = DimX;
            _dimY = DimY;

            InitializeComponent();
        }


        /// <summary>
        /// //Costruttore parametrico con valori
        /// Da utilizzare nel caso si abbia tutto a disposizione nel contesto in cui si disegnano i grafici
        /// </summary>
        /// <param name="Xval">Dati sull'asse X</param>
        /// <param name="Yval">Dati sull'asse Y</param>
        /// <param name="CurveTitle">Etichetta della curva, da non visualizzare con i grafici che non hanno curve</param>
        /// <param name="Xlabel">Etichetta dell'asse X</param>
        /// <param name="Ylabel">Etichetta dell'asse Y</param>
        /// <param name="title">Etichetta del titolo principale</param>
        public GraphichsUserControl(double[] Xval, double[] Yval, string CurveTitle, string Xlabel, string Ylabel, string title, DimensionalFigureEnum DimX, DimensionalFigureEnum DimY, bool isAreaGraph = false)
        {
            // CreateGraph later plots these arrays while events are still suspended: a polygon
            // goes straight into GraphObjList and shows at once, a curve waits in _CurveList for
            // the next Redraw.
            _suspendEvents = true;

            _isAreaGraph = isAreaGraph;
            _xval = Xval;
            _yval = Yval;
            _Xlabel = Xlabel;
            _Ylabel = Ylabel;
            _title = title;
            _CurveTitle = CurveTitle;

            _dimX = DimX;
            _dimY = DimY;

            _isAbsX = false;
            _isAbsY = false;
            _isOn = false;
            IsCb = false;

            InitializeComponent();
        }

        /// <summary>
        /// Permette di impostare le etichette degli assi
        /// </summary>
        /// <param name="Xlabel">Etichetta dell'asse X</param>
        /// <param name="Ylabel">Etichetta dell'asse Y</param>
        /// <param name="DimX">Dimensional figure dell'asse (v. UtilityLibrary.Tipi.DimensionalFigureEnum)</param>
        /// <param name="DimY">Dimensional figure dell'asse (v. UtilityLibrary.Tipi.DimensionalFigureEnum)</param>
        public void SetAxisLabels(string Xlabel, string Ylabel, DimensionalFigureEnum DimX = DimensionalFigureEnum.Pure, DimensionalFigureEnum DimY = DimensionalFigureEnum.Pure)
        {
            // Updates the cached labels, the dimensions and the pane titles without repainting;
            // the text shows at the next redraw or invalidate.
            _Xlabel = Xlabel;
            _Ylabel = Ylabel;
            _dimX = DimX;
            _dimY = DimY;

            zedGraphControl1.GraphPane.XAxis.Title.Text = _Xlabel;
            zedGraphControl1.GraphPane.YAxis.Title.Text = _Ylabel;

        }

        /// <summary>
        /// Permette di impostare l'etichetta dell'asse delle X
        /// </summary>
        /// <param name="Xlabel">Etichetta dell'asse X</param>
        /// <param name="DimX">Dimensional figure dell'asse (v. UtilityLibrary.Tipi.DimensionalFigureEnum)</param>
        public void SetXLabel(string Xlabel, DimensionalFigureEnum DimX = DimensionalFigureEnum.Pure)
        {
            // DimX defaults to Pure, so omitting it replaces any dimension set earlier for the X
            // axis.
            _Xlabel = Xlabel;
            _dimX = DimX;
            zedGraphControl1.GraphPane.XAxis.Title.Text = _Xlabel;
        }

        /// <summary>
        /// Permette di impostare l'etichetta dell'asse della Y
        /// </summary>
        /// <param name="Ylabel">Etichetta dell'asse Y</param>
        /// <param name="DimY">Dimensional figure dell'asse (v. UtilityLibrary.Tipi.DimensionalFigureEnum)</param>
        public void SetYLabel(string Ylabel, DimensionalFigureEnum DimY = DimensionalFigureEnum.Pure)
        {
            // DimY defaults to Pure, so omitting it replaces any dimension set earlier for the Y
            // axis.
            _Ylabel = Ylabel;
            _dimY = DimY;
            zedGraphControl1.GraphPane.YAxis.Title.Text = _Ylabel;
        }

        /// <summary>
        /// Impostazione parametrica
        /// Questo metodo consente di effettuare il setting per ogni grafico
        /// </summary>
        /// <param name="CurveTitle">Titolo della curva</param>
        /// <param name="Xlabel">Nome dell'asse X</param>
        /// <param name="Ylabel">Nome dell'asse Y</param>
        /// <param name="title">Titolo del grafico</param>
        /// <param name="DimX">Dimensione della grandezza riportata in ascissa</param>
        /// <param name="DimY">Dimensione della grandezza riportata in ordinata</param>
        /// <param name="isAreaGraph">Se true nasconde la barra dei grafici e le due checkbuttons di selezione per ascisse/ordinate assolute</param>
        /// <param name="X_AxisType">Specifica il tipo dell'asse X</param>
        /// <param name="Y_AxisType">Specifica il tipo dell'asse Y</param>
        /// <param name="ShowAbsButtons">Se true i buttons per la scelta dei valori assoluti sono visibili</param>
        /// <param name="ShowClearAll">Se true il button per azzerare tutto è visibile</param>
        /// <param name="ShowGraphicOptions">Se true il button per le opzioni è visibile</param>
        public void Set(string CurveTitle, string Xlabel, string Ylabel, string title, DimensionalFigureEnum DimX, DimensionalFigureEnum DimY, bool isAreaGraph = false, bool ShowAbsButtons = false, bool ShowClearAll = false, bool ShowGraphicOptions = false, bool isYaxisAtXzero = false, AxisType X_AxisType = AxisType.Linear, AxisType Y_AxisType = AxisType.Linear, bool ShowCbButton = false, bool isCb = false, bool isOn = false)
        {
            // Events are suspended while the pane is reconfigured, so the Redraw further down
            // returns at once unless the chart gets built inside this call.
            _suspendEvents = true;

            _isAreaGraph = isAreaGraph;
            _Xlabel = Xlabel;
            _Ylabel = Ylabel;
            _title = title;
            _CurveTitle = CurveTitle;
            _isYaxisAtXzero = isYaxisAtXzero;

            _dimX = DimX;
            _dimY = DimY;
            _isOn = isOn;

            _suspendEvents = true;
            // UserControl_Loaded ends by lowering _suspendEvents, so when the chart is built here
            // the rest of Set runs with events enabled and the Redraw below does repaint.
            if (zedGraphControl1 == null)
            {
                UserControl_Loaded(null, null);
            }

            // Passing the pane's current legend position keeps a position chosen from the context
            // menu across repeated Set calls.
            CreateGraph(zedGraphControl1.GraphPane, zedGraphControl1.GraphPane.Legend.Position);

            // A Linear argument leaves the axis type as it is, so a non-linear type set by an
            // earlier call is not reset.
            if (X_AxisType != AxisType.Linear) zedGraphControl1.GraphPane.XAxis.Type = X_AxisType;

            if (Y_AxisType != AxisType.Linear) zedGraphControl1.GraphPane.YAxis.Type = Y_AxisType;


            if (_isAreaGraph)
            {
                // Height 0 together with Collapsed frees the toolbar row; SetSize also stops
                // subtracting the toolbar height while it is Collapsed.
                borderTool.Height = 0;
                borderTool.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // borderTool.Tag holds the toolbar's full height, used here, by SetSize and by the
                // show/hide menu item to restore it.
                borderTool.Height = Convert.ToDouble(borderTool.Tag);
                borderTool.Visibility = System.Windows.Visibility.Visible;
            }

            if (ShowAbsButtons)
            {
                LabelAbsX.Visibility = System.Windows.Visibility.Visible;
                LabelAbsY.Visibility = System.Windows.Visibility.Visible;
            }

            else
            {
                LabelAbsX.Visibility = System.Windows.Visibility.Hidden;
                LabelAbsY.Visibility = System.Windows.Visibility.Hidden;
            }

            if (ShowClearAll)
            {
                ImageClearAll.Visibility = System.Windows.Visibility.Visible;
            }

            else
            {
                ImageClearAll.Visibility = System.Windows.Visibility.Hidden;
            }

            if (ShowGraphicOptions)
            {
                ImageOptions.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ImageOptions.Visibility = System.Windows.Visibility.Hidden;
            }

            if (ShowCbButton)
            {
                // IsCb takes the isCb argument only when the button is shown; otherwise the
                // previous value stays and the colouring below reflects it.
                IsCb = isCb;
                LabelCb.Visibility = System.Windows.Visibility.Visible;

                if (IsCb)
                {
                    LabelCb.Foreground = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    LabelCb.Foreground = System.Windows.Media.Brushes.Black;
                }

                // Raised before the redraw, so axis titles changed by a handler already appear in
                // it.
                if (SetAxisLabelEvent != null)
                {
                    SetAxisLabelEvent(this, null);
                }

                Redraw(this, null);
            }

            else
            {
                LabelCb.Visibility = System.Windows.Visibility.Hidden;
            }

            // Runs whatever ShowCbButton is, so LabelCb's colour always matches IsCb: red when on,
            // black when off.
            if (IsCb)
            { LabelCb.Foreground = System.Windows.Media.Brushes.Red; }
            else
            { LabelCb.Foreground = System.Windows.Media.Brushes.Black; }

            // The checkbox is only made visible here; a false isOn leaves its visibility as it
            // was.
            if (isOn)
            {
                CheckBoxIsActive.Visibility = System.Windows.Visibility.Visible;
            }

            // From here Redraw, Draw and size changes act again; this line itself repaints
            // nothing.
            _suspendEvents = false;
        }

        public void Clear()
        {
            // Closes any polygon tooltip, empties bar data, builds the chart if needed, then
            // removes pane curves, polygons, texts and the master list. Absolute flags are kept
            // and only their label colours refreshed; nothing is repainted until the next Redraw
            // or invalidate.
            if (toolTip1 != null) toolTip1.Dispose();

            if (labels != null) labels.Clear();

            if (values != null) values.Clear();

            if (zedGraphControl1 == null)
            {
                UserControl_Loaded(null, null);
            }

            if (zedGraphControl1 != null)
            {
                zedGraphControl1.GraphPane.CurveList.Clear();
                zedGraphControl1.GraphPane.GraphObjList.Clear();
                _CurveList.Clear();
                SetColorLabelAbsX();
                SetColorLabelAbsY();
            }
        }

        /// <summary>
        /// Only changes the flag; callers such as the menu handler follow it with Redraw to
        /// repaint.
        /// </summary>
        public void ShowLegend(bool isVisible)
        {
            zedGraphControl1.GraphPane.Legend.IsVisible = isVisible;
        }

        #endregion

        #region ZEDGRAPH CONTROL

        /// <summary>
        /// Builds the ZedGraph control and hosts it. Calling it again keeps the existing control
        /// and its pane.
        /// </summary>
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The early return also keeps handlers from being attached twice, which lets Set and
            // Clear call this whenever zedGraphControl1 is null.
            if (zedGraphControl1 != null) return;

            // Dock fill makes the WinForms control follow its host, while SetSize still assigns an
            // explicit pixel size after each resize.
            zedGraphControl1 = new ZedGraph.ZedGraphControl();
            zedGraphControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            zedGraphControl1.Load += new EventHandler(zedGraphControl1_Load);
            zedGraphControl1.PointValueEvent += new ZedGraphControl.PointValueHandler(zedGraphControl1_PointValueEvent);
            zedGraphControl1.MouseClick += new System.Windows.Forms.MouseEventHandler(zedGraphControl1_MouseClick);
            zedGraphControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(zedGraphControl1_MouseDown);
            zedGraphControl1.MouseDownEvent += new ZedGraphControl.ZedMouseEventHandler(zedGraphControl1_MouseDownEvent);
            zedGraphControl1.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(zedGraphControl1_ContextMenuBuilder);

            WindowsFormsHost1.Child = zedGraphControl1;

            LegendPos legendPos = LegendPos.Top;

            // The sender doubles as an optional legend position: a LegendPos passed as sender is
            // used, anything else, such as the WPF sender or null, gives Top.
            if (sender is LegendPos)
                legendPos = (LegendPos)sender;

            CreateGraph(zedGraphControl1.GraphPane, legendPos);

            // Events come on only after CreateGraph, so a curve it adds from constructor data is
            // stored but reaches the pane at the next Redraw.
            _suspendEvents = false;
            SetSize();
        }

        /// <summary>
        /// ZedGraph calls this whenever it builds its right-click menu, so these items are appended
        /// afresh to its standard ones each time. Legend position items carry their LegendPos in
        /// Tag for itemLegendPosition_Click.
        /// </summary>
        void zedGraphControl1_ContextMenuBuilder(ZedGraphControl sender, System.Windows.Forms.ContextMenuStrip menuStrip, System.Drawing.Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
            item.Name = "ShowHideToolbar";
            item.Text = "Show/Hide toolbar";
            item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Regular);
            item.Click += new EventHandler(itemShowHideToolbar_Click);
            menuStrip.Items.Add(item);

            item = new System.Windows.Forms.ToolStripMenuItem();
            item.Name = "ShowHideOptions";
            item.Text = "Show/Hide options";
            item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Regular);
            item.Click += new EventHandler(itemShowHideOptions_Click);
            menuStrip.Items.Add(item);

            System.Windows.Forms.ToolStripMenuItem legendItem = new System.Windows.Forms.ToolStripMenuItem();
            legendItem.Name = "Legend";
            legendItem.Text = "Legend";
            legendItem.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Regular);
            menuStrip.Items.Add(legendItem);

            item = new System.Windows.Forms.ToolStripMenuItem();
            item.Name = "ShowHideLegend";
            item.Text = "Show/Hide legend";
            item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Regular);
            item.Click += new EventHandler(itemShowHideLegend_Click);
            legendItem.DropDownItems.Add(item);

            AddContextMenuLegendPositionItem(ref legendItem, "Top side", LegendPos.Top);

            AddContextMenuLegendPositionItem(ref legendItem, "Bottom side", LegendPos.Bottom);

            AddContextMenuLegendPositionItem(ref legendItem, "Left side", LegendPos.Left);

            AddContextMenuLegendPositionItem(ref legendItem, "Right side", LegendPos.Right);

            AddContextMenuLegendPositionItem(ref legendItem, "Inside bottom left side", LegendPos.InsideBotLeft);

            AddContextMenuLegendPositionItem(ref legendItem, "Inside bottom right side", LegendPos.InsideBotRight);

            AddContextMenuLegendPositionItem(ref legendItem, "Inside top left side", LegendPos.InsideTopLeft);

            AddContextMenuLegendPositionItem(ref legendItem, "Inside top right side", LegendPos.InsideTopRight);

            AddContextMenuLegendPositionItem(ref legendItem, "Bottom flush left side", LegendPos.BottomFlushLeft);

            AddContextMenuLegendPositionItem(ref legendItem, "Top flush left side", LegendPos.TopFlushLeft);

            AddContextMenuLegendPositionItem(ref legendItem, "Float", LegendPos.Float);

            //Aggiungo la voce per il salvataggio in un file excel
            System.Windows.Forms.ToolStripMenuItem xlsItem = new System.Windows.Forms.ToolStripMenuItem();
            xlsItem.Name = "ExportToXlsx";
            xlsItem.Text = "Export to xlsx file";
            xlsItem.Font = new System.Drawing.Font(xlsItem.Font, System.Drawing.FontStyle.Regular);
            // Exports the pane's displayed curves, not the master list; see SaveAsXls.
            xlsItem.Click += new EventHandler(itemSaveAsXls_Click);
            menuStrip.Items.Add(xlsItem);
        }

        /// <summary>
        /// Each position item stores its LegendPos in Tag, so one shared click handler serves all
        /// of them.
        /// </summary>
        private void AddContextMenuLegendPositionItem(ref System.Windows.Forms.ToolStripMenuItem LegendItem, string Text, LegendPos legendPos)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
            item.Text = Text;
            item.Tag = legendPos;
            item.Click += new EventHandler(itemLegendPosition_Click);
            LegendItem.DropDownItems.Add(item);
        }

        void itemLegendPosition_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem item = sender as System.Windows.Forms.ToolStripMenuItem;
            // The cast expects the sender to be one of the position items built above; Redraw then
            // repaints with the new legend layout.
            zedGraphControl1.GraphPane.Legend.Position = (LegendPos)item.Tag;
            Redraw(sender, null);
        }

        void itemShowHideToolbar_Click(object sender, EventArgs e)
        {
            // Only Visible counts as shown, so a toolbar left Hidden by ImageHide_MouseDown or
            // ShowToolbarProcedure is restored at its Tag height.
            if (borderTool.Visibility == Visibility.Visible)
            {
                borderTool.Height = 0;
                borderTool.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                borderTool.Height = System.Convert.ToDouble(borderTool.Tag);
                borderTool.Visibility = System.Windows.Visibility.Visible;
            }
        }
        void itemShowHideLegend_Click(object sender, EventArgs e)
        {
            // Toggles from the pane's current legend state, then repaints.
            ShowLegend(!zedGraphControl1.GraphPane.Legend.IsVisible);
            Redraw(sender, null);
        }

        void itemSaveAsXls_Click(object sender, EventArgs e)
        {
            SaveAsXls();
        }

        void itemShowHideOptions_Click(object sender, EventArgs e)
        {
            // Reuses the toolbar options handler with null mouse arguments, which Redraw accepts.
            ImageOptions_MouseDown(sender, null);
        }

        private void zedGraphControl1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returning false tells ZedGraph the event was not fully handled, so its own mouse-down
        /// handling such as zoom and pan still runs.
        /// </summary>
        bool zedGraphControl1_MouseDownEvent(ZedGraphControl sender, System.Windows.Forms.MouseEventArgs e)
        {
            _timeStart = DateTime.Now;

            ClickedPoint.X = System.Windows.Forms.Control.MousePosition.X;
            ClickedPoint.Y = System.Windows.Forms.Control.MousePosition.Y;

            return false;
        }

        /// <summary>
        /// Tooltip of the point under the cursor (IsShowPointValues): the curve name and the point
        /// as drawn. A curve added with isToolTipVisible false shows no tip (empty text).
        /// </summary>
        string zedGraphControl1_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            TagInGraphicsWindow tag = curve.Tag as TagInGraphicsWindow;
            if (tag != null && !tag.IsToolTipVisible)
                return string.Empty;

            // The g4 format keeps four significant digits: label T with point (1234.567, 0.5)
            // gives T (1235 ; 0.5).
            PointPair pt = curve[iPt];
            return curve.Label.Text + " (" + pt.X.ToString("g4") + " ; " + pt.Y.ToString("g4") + ")";
        }

        void zedGraphControl1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // _timeStart is stamped on every mouse-down, from the WinForms control here and from
            // the WPF control below.
            _timeStart = DateTime.Now;
        }

        void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _timeStart = DateTime.Now;
        }

        /// <summary>
        /// Any button runs the polygon hit-test; only the left button also sets IsClicked and
        /// records ClickedPoint.
        /// </summary>
        void zedGraphControl1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _isClicked = true;

                ClickedPoint.X = System.Windows.Forms.Control.MousePosition.X;
                ClickedPoint.Y = System.Windows.Forms.Control.MousePosition.Y;

            }


            double x, y;

            // ReverseTransform turns the pixel location into X and Y axis values, the same space
            // in which AddPolygon stored the polygon points.
            zedGraphControl1.GraphPane.ReverseTransform(e.Location, out x, out y);


            // Narrowed to float for the polygon test, so very large or finely detailed coordinates
            // lose digits.
            Microsoft.Xna.Framework.Vector2 WC = new Microsoft.Xna.Framework.Vector2((float)x, (float)y);

            // One list is reused for every PolyObj and cleared after each test.
            List<Microsoft.Xna.Framework.Vector2> poligon = new List<Microsoft.Xna.Framework.Vector2>();

            for (int i = 0; i < zedGraphControl1.GraphPane.GraphObjList.Count; i++)
            {
                GraphObj gObj = zedGraphControl1.GraphPane.GraphObjList[i];

                // Only PolyObj entries are tested; TextObj items added by AddText are skipped.
                if (gObj is PolyObj)
                {
                    PolyObj myobj = (PolyObj)gObj;

                    foreach (PointD p in myobj.Points)
                    {
                        poligon.Add(new Microsoft.Xna.Framework.Vector2((float)p.X, (float)p.Y));
                    }


                    // Every polygon that contains the point is handled, so with overlaps each
                    // fires the event and is highlighted, and the tooltip ends up showing the last
                    // one's content.
                    if (Operations.puntoInternoAPoligono(poligon, WC))
                    {
                        TagInGraphicsWindow tag = myobj.Tag as TagInGraphicsWindow;

                        Int32 k = tag.Id;

                        MouseClickOnPolygonEventArgs ev = new MouseClickOnPolygonEventArgs(sender, tag.Tag, k, WC);

                        ToolTipInMouseClick = tag.Content;

                        if (MouseClickOnPolygon != null)
                            MouseClickOnPolygon(sender, ev);


                        ShowToolTip(ToolTipInMouseClick, e.Location);

                        // A yellow border of width 5 marks a hit; each polygon not hit is reset to
                        // black width 1, so only the latest click's hits stay highlighted.
                        myobj.Border.Color = System.Drawing.Color.Yellow;
                        myobj.Border.Width = 5;

                        // Moving the object to the head of GraphObjList brings it in front. Items
                        // before it shift one place later, so the next i still reaches the item
                        // that followed it: [A,B,C,D] with C hit becomes [C,A,B,D] and i = 3 is
                        // still D.
                        zedGraphControl1.GraphPane.GraphObjList.Move(i, -10000);
                    }
                    else
                    {
                        myobj.Border.Color = System.Drawing.Color.Black;
                        myobj.Border.Width = 1;
                    }

                    poligon.Clear();
                }

            }

            // One invalidate after the loop repaints all border changes at once.
            zedGraphControl1.Invalidate();

            poligon = null;
        }

        /// <summary>
        /// Every PolyObj whose tag Id equals id moves to the head of GraphObjList for InFront, to
        /// the end otherwise; the 10000 offsets reach either end for shorter lists. Each PolyObj is
        /// expected to carry a TagInGraphicsWindow, as AddPolygon gives it. Nothing is repainted
        /// here.
        /// </summary>
        public void ShowPolygonInFront(int id, bool InFront)
        {
            for (int i = 0; i < zedGraphControl1.GraphPane.GraphObjList.Count; i++)
            {
                GraphObj gObj = zedGraphControl1.GraphPane.GraphObjList[i];

                if (gObj is PolyObj)
                {
                    PolyObj myobj = (PolyObj)gObj;

                    if ((myobj.Tag as TagInGraphicsWindow).Id == id)
                    {
                        if (InFront)
                        {
                            zedGraphControl1.GraphPane.GraphObjList.Move(i, -10000);

                        }

                        else
                        {
                            zedGraphControl1.GraphPane.GraphObjList.Move(i, 10000);

                        }
                    }
                }
            }
        }

        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Disposing the old tooltip before creating a new one keeps at most one visible; p is
        /// relative to zedGraphControl1.
        /// </summary>
        void ShowToolTip(string content, System.Drawing.Point p)
        {
            if (toolTip1 != null) toolTip1.Dispose();

            toolTip1 = new System.Windows.Forms.ToolTip();


            toolTip1.Show(content, zedGraphControl1, p.X, p.Y);
        }
        #endregion

        #region EVENT HANDLER

        /// <summary>
        /// Ignored while events are suspended; otherwise the chart is resized to the control's new
        /// size.
        /// </summary>
        void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_suspendEvents) return;

            SetSize();
        }

        /// <summary>
        /// minw and minh act as floors under ActualWidth and ActualHeight, so a size can be forced
        /// while layout still reports 0.
        /// </summary>
        public void SetSize(double minw = 0, double minh = 0)
        {

            int W1, H1;

            double borderMarginWidth = borderG2.Margin.Left + borderG2.Margin.Right;
            double borderMarginHeight = borderG2.Margin.Top + System.Convert.ToDouble(borderTool.Tag);

            double w = System.Math.Max(minw, ActualWidth);
            double h = System.Math.Max(minh, ActualHeight);

            // Width loses borderG2's left and right margins; height loses that same sum and,
            // unless the toolbar is Collapsed, borderG2's top margin plus the Tag height. Example:
            // 500×400, margins 5, Tag 30 give 490×355 at 96 DPI, 490×390 collapsed, and 735×532 at
            // 144 DPI.
            TransformToPixels(w - borderMarginWidth, h - (borderTool.Visibility == Visibility.Collapsed ? borderMarginWidth : borderMarginWidth + borderMarginHeight), out W1, out H1);

            zedGraphControl1.Size = new System.Drawing.Size(W1, H1);

            // AxisChange recomputes auto scales for the new size and Invalidate repaints; every
            // Redraw and Draw ends here.
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        /// <summary>
        /// Converts WPF units of 1/96 inch to pixels with the screen DPI read from a Graphics on
        /// the desktop: at 120 DPI, 100 units become 125 pixels. The int cast truncates.
        /// </summary>
        public void TransformToPixels(double unitX, double unitY, out int pixelX, out int pixelY)
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                pixelX = (int)((graphics.DpiX / 96) * unitX);
                pixelY = (int)((graphics.DpiY / 96) * unitY);
            }
        }

        /// <summary>
        /// Three modes, tried in order: user limits as given, a square range built from the current
        /// scale, or full auto-scaling; the limit arguments matter only in the first. Ends with
        /// SetSize so the scale is applied and painted.
        /// </summary>
        public void SetAxisLimits(bool IsUserSetted, bool IsRect, double Xmin, double Xmax, double Ymin, double Ymax)
        {
            if (IsUserSetted)
            {
                zedGraphControl1.GraphPane.XAxis.Scale.Min = Xmin;

                zedGraphControl1.GraphPane.XAxis.Scale.Max = Xmax;

                zedGraphControl1.GraphPane.YAxis.Scale.Min = Ymin;
                zedGraphControl1.GraphPane.YAxis.Scale.Max = Ymax;

            }

            else if (IsRect)
            {
                // The current pane scale, with NaN replaced, seeds the square range and overwrites
                // the arguments passed in.
                ExtremeValues(out Xmin, out Xmax, out Ymin, out Ymax);

                double deltaX = Xmax - Xmin;
                double deltaY = Ymax - Ymin;

                // The smaller span is widened around its midpoint to match the larger. Example: X
                // 0..10 and Y 2..4 give deltaX 10 > deltaY 2, so Y becomes 3 ± 5, that is -2..8.
                // Equal spans take the else branch and leave X unchanged.
                if (deltaX > deltaY)
                {
                    double YmeanPoint = (Ymax + Ymin) / 2.0f;
                    Ymax = YmeanPoint + deltaX / 2.0f;
                    Ymin = YmeanPoint - deltaX / 2.0f;
                }

                else
                {
                    double XmeanPoint = (Xmax + Xmin) / 2.0f;
                    Xmax = XmeanPoint + deltaY / 2.0f;
                    Xmin = XmeanPoint - deltaY / 2.0f;
                }


                zedGraphControl1.GraphPane.XAxis.Scale.Min = Xmin;

                zedGraphControl1.GraphPane.XAxis.Scale.Max = Xmax;

                zedGraphControl1.GraphPane.YAxis.Scale.Min = Ymin;
                zedGraphControl1.GraphPane.YAxis.Scale.Max = Ymax;
            }

            else
            {
                // Auto flags let ZedGraph pick limits from the data at the next AxisChange, which
                // SetSize triggers.
                zedGraphControl1.GraphPane.XAxis.Scale.MaxAuto = true;
                zedGraphControl1.GraphPane.XAxis.Scale.MinAuto = true;

                zedGraphControl1.GraphPane.YAxis.Scale.MaxAuto = true;
                zedGraphControl1.GraphPane.YAxis.Scale.MinAuto = true;
            }


            SetSize();
        }

        /// <summary>
        /// Squares the current view through rectangle mode; the zero limits passed are ignored
        /// there.
        /// </summary>
        public void SetRect()
        {
            SetAxisLimits(false, true, 0, 0, 0, 0);
        }

        /// <summary>
        /// Reads the scale as currently set; a NaN becomes 0 for a minimum and 1 for a maximum.
        /// </summary>
        public void ExtremeValues(out double Xmin, out double Xmax, out double Ymin, out double Ymax)
        {
            Xmin = zedGraphControl1.GraphPane.XAxis.Scale.Min;
            Xmax = zedGraphControl1.GraphPane.XAxis.Scale.Max;

            Ymin = zedGraphControl1.GraphPane.YAxis.Scale.Min;
            Ymax = zedGraphControl1.GraphPane.YAxis.Scale.Max;

            if (Double.IsNaN(Xmin)) Xmin = 0;
            if (Double.IsNaN(Xmax)) Xmax = 1;
            if (Double.IsNaN(Ymin)) Ymin = 0;
            if (Double.IsNaN(Ymax)) Ymax = 1;

        }

        /// <summary>
        /// Applies cached titles and styling; called by UserControl_Loaded and by every Set. It
        /// writes through both myPane and zedGraphControl1.GraphPane, so the pane passed must be
        /// that same pane.
        /// </summary>
        void CreateGraph(GraphPane myPane, LegendPos LegendPos = LegendPos.Top)
        {
            myPane.Title.Text = _title;

            myPane.XAxis.Title.Text = _Xlabel;
            myPane.YAxis.Title.Text = _Ylabel;

            // Ticks on the primary axes are drawn only on their own side, not mirrored on the
            // opposite edge.
            myPane.YAxisList[0].MajorTic.IsOpposite = false;
            myPane.YAxisList[0].MinorTic.IsOpposite = false;

            myPane.XAxis.MajorTic.IsOpposite = false;
            myPane.XAxis.MinorTic.IsOpposite = false;

            SetBackgroundColor();


            // With font scaling off, text keeps its point size when the chart is resized.
            myPane.IsFontsScaled = false;

            if (_isYaxisAtXzero)
            {
                zedGraphControl1.GraphPane.YAxis.Cross = 0;
            }

            // Y auto-scaling is switched back on at each call, discarding user Y limits, while X
            // limits stay as they were.
            zedGraphControl1.GraphPane.YAxis.Scale.MinAuto = true;
            zedGraphControl1.GraphPane.YAxis.Scale.MaxAuto = true;

            // Enables hover tips, whose text comes from zedGraphControl1_PointValueEvent.
            zedGraphControl1.IsShowPointValues = true;

            // Constructor data is plotted once and _xval is cleared, so repeated Set calls do not
            // duplicate it.
            if (_xval != null) // plot data
            {
                if (_isAreaGraph)
                {
                    AddPolygon(_xval, _yval, System.Drawing.Color.Blue, System.Drawing.Color.Black, 1f, _CurveTitle);
                }

                else
                {
                    AddCurve(_xval, _yval, System.Drawing.Color.Blue, _CurveTitle, SymbolType.Diamond);
                }
                _xval = null;
            }

            zedGraphControl1.GraphPane.Legend.Position = LegendPos;


            // All title and scale fonts go back to size 12 on each call, replacing sizes chosen in
            // the options dialog.
            zedGraphControl1.GraphPane.XAxis.Title.FontSpec.Size = 12;
            zedGraphControl1.GraphPane.YAxis.Title.FontSpec.Size = 12;
            zedGraphControl1.GraphPane.Title.FontSpec.Size = 12;
            zedGraphControl1.GraphPane.XAxis.Scale.FontSpec.Size = 12;
            zedGraphControl1.GraphPane.YAxis.Scale.FontSpec.Size = 12;




        }

        /// <summary>
        /// White mode fills chart area and pane with plain white; otherwise both get a vertical
        /// white-to-light-gray gradient, the chart changing between 20% and 99% of its height and
        /// the pane between 30% and 90%.
        /// </summary>
        void SetBackgroundColor()
        {

            if (_backgroundWhite)
            {
                // Imposta il back colors per i grafici, il colore deve essere liscio
                zedGraphControl1.GraphPane.Chart.Fill = new Fill(System.Drawing.Color.White);

                zedGraphControl1.GraphPane.Fill = new Fill(System.Drawing.Color.White);

            }

            else
            {
                // Imposta il back colors per i grafici, il colore gradiente
                zedGraphControl1.GraphPane.Chart.Fill = new Fill(new System.Drawing.Color[]{ System.Drawing.Color.White,System.Drawing.Color.White, System.Drawing.Color.LightGray,System.Drawing.Color.LightGray},
                                                                                         new float[] { 0.0f, 0.2f, 0.99f,1.0f },
                                                                                         90.0f);
                zedGraphControl1.GraphPane.Fill = new Fill(new System.Drawing.Color[]{ System.Drawing.Color.White,System.Drawing.Color.White, System.Drawing.Color.LightGray,System.Drawing.Color.LightGray},
                                                                                           new float[] { 0.0f, 0.3f, 0.90f,1.0f },
                                                                                          90.0f);
            }

        }




        /// <summary>
        /// The text sits at X, Y in the pane's default coordinate frame, behind everything, without
        /// border or fill. Being in GraphObjList it survives Redraw and only Clear removes it;
        /// nothing is repainted here.
        /// </summary>
        public void AddText(double X, double Y, string content, System.Drawing.Color colore)
        {
            TextObj FinalCei = new TextObj(content, X, Y);
            FinalCei.ZOrder = ZOrder.H_BehindAll;
            FinalCei.FontSpec.Border.IsVisible = false;
            FinalCei.FontSpec.Fill.IsVisible = false;
            FinalCei.FontSpec.FontColor = colore;

            zedGraphControl1.GraphPane.GraphObjList.Add(FinalCei);
        }

        /// <summary>
        /// Aggiunge il punto in coda all'ultima curva presente 
        /// </summary>
        /// <param name="ValX">Asisssa</param>
        /// <param name="ValY">Ordinata</param>
        /// <param name="Fo">Fattore che converte  la pressione in CB</param>
        public void AddPointToLastCurve(double ValX, double ValY,double Fo, bool IsErrorGraph = false)
        {

            //Se non ho creato ancora una minicurva
            if (_CurveList.Count == 0)
            {
                //creo una minicurva
                AddCurveNoDraw(new double[] { ValX }, new double[] { ValY }, System.Drawing.Color.Red, "", SymbolType.Circle, thickness: 2, thickSymbol: 7,Fo:Fo);
            }


            //VERIFICO se è Error Graph poichè non devo avere una linea che procede sopra la precedente
            if (IsErrorGraph)
            {

                // When the new X is below the last curve's final X, that line curve is taken out
                // of _CurveList and the pane, and AddCurve starts an empty red line that also
                // triggers a Redraw. Example: final X 5.0 and ValX 3.0 start a new curve; ValX 5.0
                // or more continues the old one.
                if (_CurveList.Last() != null)
                    if (_CurveList.Last().Points.Count > 0)
                        if (_CurveList.Last().Points[_CurveList.Last().Points.Count - 1].X > ValX)
                        {
                            //Devo bloccare la linea precedente
                            CurveItem k = _CurveList.Last();

                            if (k.IsLine)
                            {
                                _CurveList.Remove(k);
                                // Removes the curve from the pane's list when it is shown there as
                                // itself; a drawn clone goes at the next redraw.
                                zedGraphControl1.GraphPane.CurveList.Remove(k);

                                AddCurve(new double[] { }, new double[] { }, System.Drawing.Color.Red, "", SymbolType.Circle, thickness: 2, thickSymbol: 7);
                            }

                        }
            }

            // The point goes into the stored curve only and nothing is redrawn here unless the
            // branch above ran; a last curve that is not a line receives nothing.
            CurveItem curve = _CurveList.Last();

            // Each call overwrites the curve tag's Fo, so later Cb redraws divide all of that
            // curve's points, earlier ones too, by the latest Fo.
            if (curve.IsLine)
            {
                PointPair point = new PointPair(ValX, ValY);
                curve.AddPoint(point);

                PointPair realpoint = new PointPair(ValX, ValY);

                //Valori assoluti?
                if (_isAbsX)
                {
                    realpoint.X = Math.Abs(realpoint.X);
                }

                if (_isAbsY)
                {
                    realpoint.Y = Math.Abs(realpoint.Y);
                }

                ((TagInGraphicsWindow)curve.Tag).Fo = Fo;


                if (IsCb)
                {

                    realpoint.Y = realpoint.Y / ((TagInGraphicsWindow)curve.Tag).Fo;
                }
            }
        }

        /// <summary>
        /// Aggiunge un punto in una curva
        /// </summary>
        /// <param name="idCurve">Indice della curva col quale identificare la curva</param>
        /// <param name="ValX">Ascissa</param>
        /// <param name="ValY">Ordinata</param>

        public void AddPointToCurve2(int idCurve, double ValX, double ValY)
        {
            // Appends to the stored curve only, with no transformed copy for the pane and no
            // redraw; an index past the end is logged as a warning.
            if (_CurveList.Count>idCurve)
            {
                
                    CurveItem curve = _CurveList[idCurve];


                    PointPair point = new PointPair(ValX, ValY);
                    curve.AddPoint(point);
                
                
            }
            else
            {
                EventLoggerAndDebug.Logger.Log(String.Format("Error in AddPointToCurve(): {0}, ValY={1}",_title, ValY), DebugLevel.WARNING);
            }
        }


        /// <summary>
        /// Disegna ex-novo il grafico
        /// </summary>
        public void Draw()
        {
            // Same rebuild as Redraw, except that it also returns when _isOn is set and
            // CheckBoxIsActive is unchecked, leaving the previous picture.
            if (_isOn)
            {
                if (!CheckBoxIsActive.IsChecked.Value)
                {
                    return;
                }
            }

            if (_suspendEvents) return;

            if (toolTip1 != null) toolTip1.Dispose();

            // Clearing the pane list also drops points added directly to displayed clones by
            // AddPointToCurve; the loop below rebuilds them from the stored curves.
            zedGraphControl1.GraphPane.CurveList.Clear();

            for (int i = _CurveList.Count - 1; i >= 0; i--)
            {
                var curve = _CurveList[i];

                if (curve.IsLine)
                {
                    LineItem linechart = curve as LineItem;

                    if (_isAbsX || _isAbsY || IsCb)
                    {
                        linechart = linechart.Clone();

                        for (int j = 0; j < linechart.Points.Count; j++)
                        {
                            var point = linechart.Points[j];

                            if (_isAbsX)
                            {
                                point.X = Math.Abs(point.X);
                            }

                            if (_isAbsY)
                            {
                                point.Y = Math.Abs(point.Y);
                            }

                            if (IsCb && curve.Tag != null)
                            {
                                point.Y = point.Y / ((TagInGraphicsWindow)curve.Tag).Fo;
                            }
                        }
                    }

                    if (_showFill)
                    {
                        linechart.Line.Fill = new Fill(System.Drawing.Color.White, linechart.Line.Color, 45F);
                        linechart.Line.Fill.IsVisible = true;
                    }

                    else
                    {
                        linechart.Line.Fill.IsVisible = false;
                    }

                    if (linechart.IsVisible)
                    {
                        zedGraphControl1.GraphPane.CurveList.Add(linechart);
                    }

                }


                else
                {
                    if (curve.IsVisible)
                    {
                        zedGraphControl1.GraphPane.CurveList.Add(curve);
                    }
                }
            }


            SetSize();
        }
        //-------------------------------------------------------------------------------
        public void RemoveCurve(int idCurve, double ValX)
        {
            // The curve at idCurve is emptied in place rather than taken out of the list: when its
            // final X exceeds ValX, its slot gets a new empty LineItem with the same label, colour
            // and tag, so index and Fo are kept, and the chart is redrawn. It must be a LineItem
            // with at least one point.
            if (_CurveList.Count > idCurve)
            {

                LineItem begin = _CurveList[idCurve] as LineItem;

                if (begin.Points[begin.Points.Count - 1].X > ValX)
                {
                    // Only label, colour and tag carry over; the symbol becomes Circle and width,
                    // style and symbol size are not copied.
                    CurveItem FinalCurve = new LineItem(begin.Label.Text, new double[] { }, new double[] { }, begin.Color, SymbolType.Circle);
                    FinalCurve.Tag = begin.Tag;

                    _CurveList[idCurve] = FinalCurve;

                    Redraw(null, null);

                }
            }


        }
        //-------------------------------------------------------------------------------
        /// <summary>
        /// Aggiunge un punto in una curva
        /// </summary>
        /// <param name="idCurve">Indice della curva col quale identificare la curva</param>
        /// <param name="ValX">Ascissa</param>
        /// <param name="ValY">Ordinata</param>
        public void AddPointToCurve(int idCurve, double ValX, double ValY)
        {
            // Appends the raw point to the stored curve and a transformed copy to the displayed
            // curve, so the view changes without a full Redraw. Example: with AbsY and IsCb on and
            // Fo 2, (1, -6) is stored as is and shown as (1, 3).
            if (_CurveList.Count > idCurve)
            {
                CurveItem curve = _CurveList[idCurve];

                // Only line curves take points; any other curve is skipped silently.
                if (curve.IsLine)
                {
                    PointPair point = new PointPair(ValX, ValY);
                    curve.AddPoint(point);

                    PointPair realpoint = new PointPair(ValX, ValY);

                    //Valori assoluti?
                    if (_isAbsX)
                    {
                        realpoint.X = Math.Abs(realpoint.X);
                    }

                    if (_isAbsY)
                    {
                        realpoint.Y = Math.Abs(realpoint.Y);
                    }

                    if (IsCb)
                    {
                        realpoint.Y = realpoint.Y / ((TagInGraphicsWindow)curve.Tag).Fo;
                    }

                    // The copy goes to the displayed curve in the pane, unless that is the stored
                    // curve itself.
                    if (zedGraphControl1.GraphPane.CurveList.Count == 1) { if (zedGraphControl1.GraphPane.CurveList.First() != curve) zedGraphControl1.GraphPane.CurveList.First().AddPoint(realpoint); }

                    else
                    {
                        // With several displayed curves, the copy goes to the first one other than
                        // the stored curve whose label text matches; matching is by label alone,
                        // and with no match nothing is copied. No AxisChange or Invalidate
                        // follows, so the caller repaints.
                        IEnumerable<CurveItem> k = zedGraphControl1.GraphPane.CurveList.Where(x => x != curve && x.Label.Text == curve.Label.Text);


                        if (k.Count() > 0)
                        {
                            k.First().AddPoint(realpoint);
                        }
                    }
                }
            }

            else
            {
                EventLoggerAndDebug.Logger.Log(String.Format("Error in AddPointToCurve(): {0}, ValX={1}, ValY={2}", _title, ValX, ValY), DebugLevel.WARNING);
            }
        }


        public void SetPointToCurve(int idCurve, double ValY)
        {
            // Turns curve idCurve into a horizontal segment at ValY from X = 0 to 2.5 times the
            // final X of the last curve in the list, reusing or adding its first two points and
            // leaving any further ones. Example: last curve ending at X = 4 and ValY 7 give (0, 7)
            // to (10, 7). The last curve must already hold a point; nothing is redrawn.
            if (_CurveList.Count > idCurve)
            {
                CurveItem curve = _CurveList[idCurve];

                double StartX = 0;
                double EndX = _CurveList.Last().Points[_CurveList.Last().Points.Count - 1].X * 2.5;


                if (curve.IsLine)
                {
                    PointPair pp;


                    if (curve.Points.Count < 1)
                    {
                        pp = new PointPair(StartX, ValY);
                        curve.AddPoint(pp);
                    }


                    else
                    {
                        pp = curve.Points[0];
                        pp.X = StartX;
                        pp.Y = ValY;

                    }

                    if (curve.Points.Count < 2)
                    {
                        pp = new PointPair(curve.Points.Count == 0 ? StartX : EndX, ValY);
                        curve.AddPoint(pp);
                    }
                    else
                    {
                        pp = curve.Points[1];
                        pp.X = EndX;
                        pp.Y = ValY;
                    }
                }



            }

            else
            {
                EventLoggerAndDebug.Logger.Log(String.Format("Error in AddPointToCurve(): {0}, ValY={1}", _title, ValY), DebugLevel.WARNING);
            }
        }
        /// <summary>
        /// Aggiunge un punto al grafico
        /// </summary>
        /// <param name="x">Ascissa da aggiungere</param>
        /// <param name="y">Ordinata da aggiungere</param>
        /// <param name="Colore">Colore del punto</param>
        /// <param name="size">Grandezza del polino</param>
        /// <param name="tag">Notazione TAG richiesta da ZedGraph da non usare</param>
        /// <param name="s">Tipo di punto</param>
        /// <param name="fill">True se il punto è pieno</param>
        /// <param name="name">Nome da dato alla curva </param>
        public void AddPoint(double x, double y, System.Drawing.Color Colore, float size = 20, object tag = null, SymbolType s = SymbolType.Circle, bool fill = false, string name = "Point", double Fo = 1)
        {

            // Each point is its own one-point LineItem in the master list, so it is redrawn like a
            // curve, appears in the legend under name and becomes its own sheet in an Excel
            // export.
            LineItem point1 = new LineItem(name, new double[] { x }, new double[] { y }, Colore, s);

            point1.Symbol.Size = size;

            // Unfilled points get a transparent fill so only the outline shows.
            if (!fill)
                point1.Symbol.Fill = new Fill(System.Drawing.Color.Transparent);

            else
            { point1.Symbol.Fill = new Fill(Colore); }

            // Without a tag the curve has no TagInGraphicsWindow, so Cb redraws leave its Y
            // undivided and its hover tip is always shown.
            if (tag != null)
                point1.Tag = new TagInGraphicsWindow() { Tag = tag, IsToolTipVisible = true, Fo = Fo };

            _CurveList.Add(point1);

            // With _isOn set and the checkbox unchecked the point is stored without a redraw; a
            // later Redraw shows it.
            if (_isOn)
            {
                if (!CheckBoxIsActive.IsChecked.Value)
                {
                    return;
                }
            }

            Redraw(null, null);
        }

        /// <summary>
        /// Aggiunge una curva al grafico
        /// </summary>
        /// <param name="Xval">Valori medi sull'asse x</param>
        /// <param name="Yval">Valori medi sull'asse y</param>
        /// <param name="Colore">Colore della linea</param>
        /// <param name="CurveTitle">Tag da dare alla curva</param>
        /// <param name="symbol">Tipo del punto</param>
        /// <param name="parentObject">Puntatore a oggetto da assegnare al TAG di ZedGraph per il corretto funzionamento degli eventi di Zedgraph, se non utilizzato inserire null</param>
        /// <param name="isToolTipVisible">Se true consente la visualizzazione del Tip comunicabile mediante l'uso del TAG in caso di una richiesta di visualizzazione</param>
        /// <param name="thickness">Larghezza della linea</param>
        /// <param name="thickSymbol">Larghezza del simbolo</param>
        /// <param name="fillSymbol">Riempimento del simbolo</param>
        /// <param name="IsY2axis">Se true la curva è relativa all'asse delle ordinate secondario</param>
        public void AddCurve(double[] Xval, double[] Yval, System.Drawing.Color Colore, string CurveTitle = "", SymbolType symbol = SymbolType.None,
            object parentObject = null, bool isToolTipVisible = true, float thickness = 2, float thickSymbol = 7, bool fillSymbol = false, bool IsY2axis = false, double Fo=1,DashStyle style= DashStyle.Solid)
        {
            // A null array or unequal lengths show an error box and add nothing; empty arrays are
            // accepted, which AddPointToLastCurve uses to start a blank curve.
            if (Xval != null && Yval != null)
            {
                if (Xval.Length == Yval.Length)
                {
                    LineItem Curve = new LineItem(CurveTitle, Xval, Yval, Colore, symbol);
                    // The tag keeps parentObject, the tooltip switch and Fo; Redraw divides Y by
                    // Fo while IsCb is on, and with the default 1 the values are unchanged.
                    TagInGraphicsWindow TagInWindow = new TagInGraphicsWindow() { Tag = parentObject, IsToolTipVisible = isToolTipVisible, Fo = Fo };
                    Curve.Tag = TagInWindow;

                    Curve.Line.Width = thickness;
                    Curve.Line.Style = style;
                    Curve.Symbol.Size = thickSymbol;
                    Curve.IsY2Axis = IsY2axis;

                    if (fillSymbol)
                        Curve.Symbol.Fill = new Fill(Colore);

                    _CurveList.Add(Curve);

                    if (_isOn)
                    {
                        if (!CheckBoxIsActive.IsChecked.Value)
                        {
                            return;
                        }
                    }

                    // Redraw itself returns while events are suspended, so a curve added before
                    // loading shows at the first later redraw.
                    Redraw(null, null);
                }

                else
                {
                    EventLoggerAndDebug.MessageBoxWindow.Show(string.Format("Unable to graph! The number of data X is not equal to the number of data Y."), UtilityLibrary.Software.NameHiStrA,
                                                              MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
            }

            else
            {
                EventLoggerAndDebug.MessageBoxWindow.Show(string.Format("Unable to graph! Data is null."), UtilityLibrary.Software.NameHiStrA,
                                                              MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }


        }

        /// <summary>
        /// Builds the curve exactly as AddCurve does, but ignores invalid input silently and never
        /// redraws, so several curves can be added before a single Redraw.
        /// </summary>
        public void AddCurveNoDraw(double[] Xval, double[] Yval, System.Drawing.Color Colore, string CurveTitle = "", SymbolType symbol = SymbolType.None,
           object parentObject = null, bool isToolTipVisible = true, float thickness = 2, float thickSymbol = 7, bool fillSymbol = false, bool IsY2axis = false, double Fo = 1, DashStyle style = DashStyle.Solid)
        {
            if (Xval != null && Yval != null && Xval.Length == Yval.Length)
            {
                LineItem Curve = new LineItem(CurveTitle, Xval, Yval, Colore, symbol);
                TagInGraphicsWindow TagInWindow = new TagInGraphicsWindow() { Tag = parentObject, IsToolTipVisible = isToolTipVisible, Fo = Fo };
                Curve.Tag = TagInWindow;

                Curve.Line.Width = thickness;
                Curve.Line.Style = style;
                Curve.Symbol.Size = thickSymbol;
                Curve.IsY2Axis = IsY2axis;


                if (fillSymbol)
                    Curve.Symbol.Fill = new Fill(Colore);

                _CurveList.Add(Curve);
            }

        }
        /// <summary>
        /// Aggiunge una barra al grafico
        /// </summary>
        /// <param name="name">Nome della barra</param>
        /// <param name="val">Valore della barra</param>
        public void AddBar(string name, double val)
        {
            // Recreates the public lists if a caller set them to null, then appends name and value
            // at the same index.
            if (labels == null)
                labels = new List<string>();

            if (values == null)
                values = new List<double>();

            labels.Add(name);
            values.Add(val);
        }

        /// <summary>
        /// Polygons are graph objects, not curves: they go straight into GraphObjList, survive
        /// Redraw, take part in the click hit-test through their tag's Id, Content and Tag, and
        /// only Clear removes them. F_BehindGrid draws them behind the grid lines.
        /// </summary>
        public void AddPolygon(double[] Xval, double[] Yval, System.Drawing.Color fill, System.Drawing.Color border, float ThicknessBorder,
                               string content = "", object parent = null, int id = 0)
        {
            if (Xval != null && Yval != null)
            {
                if (Xval.Length == Yval.Length)
                {
                    PolyObj FinalCei = new PolyObj() { Points = new PointD[Xval.Length] };
                    FinalCei.Border = new ZedGraph.Border(border, ThicknessBorder);
                    FinalCei.Fill = new Fill(fill);

                    FinalCei.ZOrder = ZOrder.F_BehindGrid;

                    TagInGraphicsWindow tag = new TagInGraphicsWindow() { Content = content, Tag = parent, Id = id };

                    FinalCei.Tag = tag;

                    for (int i = 0; i < Xval.Length; i++)
                    {
                        PointD p = new PointD(Xval[i], Yval[i]);
                        FinalCei.Points[i] = p;
                    }

                    zedGraphControl1.GraphPane.GraphObjList.Add(FinalCei);

                    zedGraphControl1.IsShowPointValues = true;

                    if (_isOn)
                    {
                        if (!CheckBoxIsActive.IsChecked.Value)
                        {
                            return;
                        }
                    }

                    // AxisChange updates the scales without repainting; the next Invalidate,
                    // SetSize or Redraw shows the polygon.
                    zedGraphControl1.AxisChange();
                }

                else
                {
                    EventLoggerAndDebug.MessageBoxWindow.Show(string.Format("Unable to graph! The number of data X is not equal to the number of data Y."), UtilityLibrary.Software.NameHiStrA,
                                                              MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
            }

            else
            {
                EventLoggerAndDebug.MessageBoxWindow.Show(string.Format("Unable to graph! Data is null."), UtilityLibrary.Software.NameHiStrA,
                                                              MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// //Ridefinisce i limiti di asse con valori impostati, per minimo e massimo auto quindi
        /// </summary>
        private void ImageSizeFit_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Neither user nor square mode, so the limits passed are ignored and both axes return
            // to auto-scaling.
            SetAxisLimits(false, false, 0, 1, 0, 1);
        }

        private void ImageUserSize_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // The current scale is converted with ConvertToBase by each axis's dimensional figure
            // for the dialog, and its results come back through ConvertFromBase; the Single casts
            // keep about seven significant digits.
            double Xmin = zedGraphControl1.GraphPane.XAxis.Scale.Min;
            double Xmax = zedGraphControl1.GraphPane.XAxis.Scale.Max;

            double Ymin = zedGraphControl1.GraphPane.YAxis.Scale.Min;
            double Ymax = zedGraphControl1.GraphPane.YAxis.Scale.Max;


            Xmin = UnitSetDefault.ConvertToBase((Single)Xmin, _dimX);
            Xmax = UnitSetDefault.ConvertToBase((Single)Xmax, _dimX);
            Ymin = UnitSetDefault.ConvertToBase((Single)Ymin, _dimY);
            Ymax = UnitSetDefault.ConvertToBase((Single)Ymax, _dimY);

            WindowAxisLimits w = new WindowAxisLimits(_isUserSetted, Xmin, Xmax, Ymin, Ymax, _dimX, _dimY);
            w.ShowInTaskbar = false;
            w.ShowDialog();

            // If the dialog returns user-set as false, SetAxisLimits falls back to auto-scaling,
            // since rectangle mode is not requested.
            w.GetValues(out _isUserSetted, out Xmin, out Xmax, out Ymin, out Ymax);


            Xmin = UnitSetDefault.ConvertFromBase((Single)Xmin, _dimX);
            Xmax = UnitSetDefault.ConvertFromBase((Single)Xmax, _dimX);
            Ymin = UnitSetDefault.ConvertFromBase((Single)Ymin, _dimY);
            Ymax = UnitSetDefault.ConvertFromBase((Single)Ymax, _dimY);

            SetAxisLimits(_isUserSetted, false, Xmin, Xmax, Ymin, Ymax);
        }

        private void ImageExportToXls_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SaveAsXls();
        }

        /// <summary>
        /// A Graphics on a 1×1 bitmap lets AxisChange compute scales without the screen. The legend
        /// visibility and position chosen for the picture stay on the control afterwards; GetImage
        /// renders the pane at its current size into a PNG at filename.
        /// </summary>
        public void CaptureImage(string filename, bool showlegend, LegendPos legendPos)
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1)))
            {
                zedGraphControl1.GraphPane.AxisChange(g);
            }

            ShowLegend(showlegend);

            zedGraphControl1.GraphPane.Legend.Position = legendPos;

            zedGraphControl1.GraphPane.GetImage().Save(filename, ImageFormat.Png);

        }

        /// <summary>
        /// Exports the pane's CurveList, so only visible curves, as transformed by absolute or Cb
        /// display, are written: one sheet per curve, headed by the axis titles, one row per point.
        /// </summary>
        private void SaveAsXls()
        {

            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

            Model m = Model.GetIstance();
            // Starts in the folder of the model's current user file, otherwise in the user's
            // documents folder.
            if (m != null && m.UserFilePathAndName != "")
            {
                saveFileDialog1.InitialDirectory = Path.GetDirectoryName(Model.GetIstance().UserFilePathAndName);
            }

            else
            { saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal); }

            saveFileDialog1.Filter = "Excel 2007 file (*.xlsx)|*.xlsx";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.FileName = "report";


            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    //Se il file esiste lo cancello

                    if (File.Exists(saveFileDialog1.FileName))
                    {
                        // An existing file at the chosen path is deleted first, so the workbook is
                        // built new rather than appended to.
                        File.Delete(saveFileDialog1.FileName);
                    }

                    ExcelManager excel = new ExcelManager();


                    // The filter has a single entry, so FilterIndex stays 1 and the xlsx
                    // connection is opened.
                    switch (saveFileDialog1.FilterIndex)
                    {
                        case 1: // Excel 2007 file

                            excel.OpenConnection(saveFileDialog1.FileName, ExtensionFilesEnum.xlsx);
                            break;

                        case 2: //Excel 97-2003 Files
                            excel.OpenConnection(saveFileDialog1.FileName, ExtensionFilesEnum.xls);
                            break;            
                    }


                    List<string> nomi = new List<string>();

                    string name = "";
                    for (int i = 0; i < zedGraphControl1.GraphPane.CurveList.Count; i++)
                    {
                        CurveItem curve = zedGraphControl1.GraphPane.CurveList[i];

                        name = curve.Label.Text;


                        // Repeated labels get the first free numeric suffix, as sheet names in a
                        // workbook must differ: A, A, A become A, A_1, A_2.
                        if (nomi.Count > 0 && nomi.Contains(name))
                        {
                            int j = 1;
                            while (nomi.Contains(name + "_" + j.ToString()))
                            {
                                j++;
                            }

                            name = name + "_" + j.ToString();

                        }

                        nomi.Add(name);

                        excel.NewSheet(name, GraphValuesToExcel.GetExcelHeaders(zedGraphControl1.GraphPane.XAxis.Title.Text, zedGraphControl1.GraphPane.YAxis.Title.Text), true);

                        for (int j = 0; j < curve.Points.Count; j++)
                        {

                            var g = new GraphValuesToExcel(curve.Points[j]);
                            excel.InsertDataInCurrentSheet(g.GetExcelValues());

                        }
                    }

                    excel.CloseConnectionAndOpenFile();
                }

                catch (Exception f)
                {
                    // Every failure, whatever its cause, is reported with the same in-use message,
                    // and the exception text is logged as a warning.
                    string content = "The file is unavailable because it is in use by another process";

                    EventLoggerAndDebug.MessageBoxWindow.Show(content, UtilityLibrary.Software.NameHiStrA, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                    EventLoggerAndDebug.Logger.Log("Error in GrapichsUserControl>SaveAsXls: " + content + ", " + f.Message, EventLoggerAndDebug.DebugLevel.WARNING);
                }
            }
        }

        #region Switch del tipo di analisi - Valori assoluti sulle X

        /// <summary>
        /// Switch del tipo di visualizzazione dei valori assoluti sull'asse delle X
        /// </summary>

        public void SetAbsolute(bool AbsX, bool AbsY)
        {
            // Sets both flags, recolours their labels and redraws; stored points are untouched, so
            // switching a flag off restores the original display.
            _isAbsY = AbsY;
            _isAbsX = AbsX;

            SetColorLabelAbsX();
            SetColorLabelAbsY();

            Redraw(null, null);
        }

        private void LabelAbsY_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggles absolute Y and redraws; the label turns red while it is on.
            _isAbsY = !_isAbsY;

            SetColorLabelAbsY();

            Redraw(sender, e);
        }

        private void SetColorLabelAbsY()
        {
            if (_isAbsY)
            {
                LabelAbsY.Foreground = System.Windows.Media.Brushes.Red;
            }

            else
            {
                LabelAbsY.Foreground = System.Windows.Media.Brushes.Black;
            }
        }






        private void LabelAbsX_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggles absolute X and redraws; the label turns red while it is on.
            _isAbsX = !_isAbsX;

            SetColorLabelAbsX();

            Redraw(sender, e);
        }

        private void SetColorLabelAbsX()
        {
            if (_isAbsX)
            {
                LabelAbsX.Foreground = System.Windows.Media.Brushes.Red;
            }

            else
            {
                LabelAbsX.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        #endregion

        private void LabelCb_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggling leaves stored data alone; Redraw divides tagged curves by their Fo while
            // IsCb is true.
            IsCb = !IsCb;

            if (IsCb)
            {
                LabelCb.Foreground = System.Windows.Media.Brushes.Red;
            }

            else
            {
                LabelCb.Foreground = System.Windows.Media.Brushes.Black;
            }

            if (SetAxisLabelEvent != null)
            {
                SetAxisLabelEvent(this, e);
            }

            // Redraw runs only with mouse arguments, so a call with null e updates flag, colour
            // and event but leaves the chart as drawn.
            if (e != null)
                Redraw(sender, e);
        }

        #region Toggle visualizzazione curve

        /// <summary>
        /// Ridisegna i grafici (ricalcolando anche i valori assoluti)
        /// </summary>
        public void Redraw(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Rebuilds the pane's CurveList from _CurveList backwards, so the newest curve comes
            // first. Line curves are cloned before absolute and Cb transforms; with none active
            // the stored instance itself is shown and gets the fill setting. Other curves are
            // shown untransformed, and hidden curves are skipped.
            if (_suspendEvents) return;

            if (toolTip1 != null) toolTip1.Dispose();

            zedGraphControl1.GraphPane.CurveList.Clear();

            for (int i = _CurveList.Count - 1; i >= 0; i--)
            {
                var curve = _CurveList[i];

                if (curve.IsLine)
                {
                    LineItem linechart = curve as LineItem;

                    if (_isAbsX || _isAbsY || IsCb)
                    {
                        // Example: with AbsX, AbsY and IsCb on and Fo 2, stored (-3, -6) shows as
                        // (3, 3). The absolute value is taken before dividing, so a negative Fo
                        // gives a negative Y, and Fo 0 gives infinite or NaN values.
                        linechart = linechart.Clone();

                        for (int j = 0; j < linechart.Points.Count; j++)
                        {
                            var point = linechart.Points[j];

                            if (_isAbsX)
                            {
                                point.X = Math.Abs(point.X);
                            }

                            if (_isAbsY)
                            {
                                point.Y = Math.Abs(point.Y);
                            }

                            if (IsCb && curve.Tag != null)
                            {
                                point.Y = point.Y / ((TagInGraphicsWindow)curve.Tag).Fo;
                            }
                        }
                    }

                    if (_showFill)
                    {
                        // The fill is a 45-degree gradient from white to the line's own colour.
                        linechart.Line.Fill = new Fill(System.Drawing.Color.White, linechart.Line.Color, 45F);
                        linechart.Line.Fill.IsVisible = true;
                    }

                    else
                    {
                        linechart.Line.Fill.IsVisible = false;
                    }

                    if (linechart.IsVisible)
                    {
                        zedGraphControl1.GraphPane.CurveList.Add(linechart);
                    }

                }


                else
                {
                    if (curve.IsVisible)
                    {
                        zedGraphControl1.GraphPane.CurveList.Add(curve);
                    }
                }
            }


            // SetSize recomputes the axes for the new set of curves and repaints.
            SetSize();
        }

        public void SetClearAll(bool clearAllLinesExceptLastOne)
        {
            _clearAllLinesExceptLastOne = clearAllLinesExceptLastOne;
        }

        private void ImageClearAll_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // The newest curve is taken before Clear empties the list and, when
            // _clearAllLinesExceptLastOne is on, put back as the only curve; polygons and texts
            // are gone either way.
            CurveItem ci = _CurveList.LastOrDefault();

            Clear();

            if (_clearAllLinesExceptLastOne && ci != null)
            {
                _CurveList.Add(ci);
            }


            Redraw(this, e);
        }

        #endregion

        /// <summary>
        /// The dialog gets the master list and current settings; after it closes every value is
        /// read back, with no check of how it was closed, and the chosen font family and size go to
        /// the titles and scales of all four axes. Any exception is swallowed, and Redraw runs in
        /// every case.
        /// </summary>
        private void ImageOptions_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var myPane = zedGraphControl1.GraphPane;

                WindowGraphicOptions w = new WindowGraphicOptions(_CurveList, _title, _Xlabel, _Ylabel,
                    zedGraphControl1.GraphPane.Legend.IsVisible,
                    _backgroundWhite,
                    zedGraphControl1.GraphPane.Title.FontSpec.Family,
                    zedGraphControl1.GraphPane.Title.FontSpec.Size,
                    _showGrid,
                    _showX2,
                    _showY2,
                    _showFill);

                w.ShowInTaskbar = false;

                w.ShowDialog();

                _showGrid = w.ShowGrid;
                _showX2 = w.ShowX2;
                _showY2 = w.ShowY2;
                _showFill = w.ShowFill;


                _title = w.Titolo;
                _Xlabel = w.Xlabel;
                _Ylabel = w.Ylabel;
                // _CurveList now refers to the dialog's list, so whatever the dialog changed in it
                // takes effect at the Redraw below.
                _CurveList = w.CurveList;

                zedGraphControl1.GraphPane.Legend.IsVisible = w.ShowLegend;
                _backgroundWhite = w.BackgroundWhite;
                SetBackgroundColor();

                ShowGrid_();
                // ShowXY2 copies the primary scales as they are now; later changes to them are not
                // followed until it runs again.
                ShowXY2();

                ShowLegend(zedGraphControl1.GraphPane.Legend.IsVisible);
                zedGraphControl1.GraphPane.Title.Text = _title;
                zedGraphControl1.GraphPane.XAxis.Title.Text = _Xlabel;
                zedGraphControl1.GraphPane.YAxis.Title.Text = _Ylabel;


                zedGraphControl1.GraphPane.Title.FontSpec.Family = w.FontTitolo;
                zedGraphControl1.GraphPane.XAxis.Title.FontSpec.Family = w.FontTitolo;
                zedGraphControl1.GraphPane.YAxis.Title.FontSpec.Family = w.FontTitolo;
                zedGraphControl1.GraphPane.XAxis.Scale.FontSpec.Family = w.FontTitolo;
                zedGraphControl1.GraphPane.YAxis.Scale.FontSpec.Family = w.FontTitolo;

                zedGraphControl1.GraphPane.X2Axis.Title.FontSpec.Family = w.FontTitolo;
                zedGraphControl1.GraphPane.Y2Axis.Title.FontSpec.Family = w.FontTitolo;
                zedGraphControl1.GraphPane.X2Axis.Scale.FontSpec.Family = w.FontTitolo;
                zedGraphControl1.GraphPane.Y2Axis.Scale.FontSpec.Family = w.FontTitolo;

                zedGraphControl1.GraphPane.Title.FontSpec.Size = w.FontSizeTitolo;
                zedGraphControl1.GraphPane.XAxis.Title.FontSpec.Size = w.FontSizeTitolo;
                zedGraphControl1.GraphPane.YAxis.Title.FontSpec.Size = w.FontSizeTitolo;
                zedGraphControl1.GraphPane.XAxis.Scale.FontSpec.Size = w.FontSizeTitolo;
                zedGraphControl1.GraphPane.YAxis.Scale.FontSpec.Size = w.FontSizeTitolo;

                zedGraphControl1.GraphPane.X2Axis.Title.FontSpec.Size = w.FontSizeTitolo;
                zedGraphControl1.GraphPane.Y2Axis.Title.FontSpec.Size = w.FontSizeTitolo;
                zedGraphControl1.GraphPane.X2Axis.Scale.FontSpec.Size = w.FontSizeTitolo;
                zedGraphControl1.GraphPane.Y2Axis.Scale.FontSpec.Size = w.FontSizeTitolo;

                myPane.AxisChange();

            }

            catch
            {

            }

            Redraw(sender, e);
        }


        /// <summary>
        /// Only major grid lines of the primary axes, always gray; minor grid and secondary axes
        /// are untouched.
        /// </summary>
        private void ShowGrid_()
        {
            var myPane = zedGraphControl1.GraphPane;

            myPane.XAxis.MajorGrid.IsVisible = _showGrid;
            myPane.YAxis.MajorGrid.IsVisible = _showGrid;

            myPane.XAxis.MajorGrid.Color = System.Drawing.Color.Gray;
            myPane.YAxis.MajorGrid.Color = System.Drawing.Color.Gray;
        }


        /// <summary>
        /// Shown secondary axes get the primary axes' steps and limits copied as fixed values;
        /// hidden ones keep their settings.
        /// </summary>
        private void ShowXY2()
        {
            var myPane = zedGraphControl1.GraphPane;


            if (_showX2)
            {
                myPane.X2Axis.IsVisible = true;

                myPane.X2Axis.Scale.MajorStep = myPane.XAxis.Scale.MajorStep;
                myPane.X2Axis.Scale.MinorStep = myPane.XAxis.Scale.MinorStep;

                myPane.X2Axis.Scale.Min = myPane.XAxis.Scale.Min;
                myPane.X2Axis.Scale.Max = myPane.XAxis.Scale.Max;
            }

            else
            {
                myPane.X2Axis.IsVisible = false;
            }

            if (_showY2)
            {
                myPane.Y2Axis.IsVisible = true;

                myPane.Y2Axis.Scale.MajorStep = myPane.YAxis.Scale.MajorStep;
                myPane.Y2Axis.Scale.MinorStep = myPane.YAxis.Scale.MinorStep;

                myPane.Y2Axis.Scale.Min = myPane.YAxis.Scale.Min;
                myPane.Y2Axis.Scale.Max = myPane.YAxis.Scale.Max;

            }

            else
            {
                myPane.Y2Axis.IsVisible = false;
            }
        }



        /// <summary>
        /// Hidden with zero height frees the space, but since the state is not Collapsed, SetSize
        /// still subtracts the toolbar's Tag height.
        /// </summary>
        private void ImageHide_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            borderTool.Visibility = System.Windows.Visibility.Hidden;
            borderTool.Height = 0;
        }

        /// <summary>
        /// Switches only between Visible and Hidden and leaves Height as it is; with
        /// SetInnerVariable true it first stores val in the dependency property, which keeps
        /// ShowToolbar in step with the callback.
        /// </summary>
        public void ShowToolbarProcedure(bool val, bool SetInnerVariable = true)
        {
            if (SetInnerVariable)
            {
                ShowToolbar = val;
            }

            if (ShowToolbar)
            {
                borderTool.Visibility = System.Windows.Visibility.Visible;
            }

            else
            {
                borderTool.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
#endregion
