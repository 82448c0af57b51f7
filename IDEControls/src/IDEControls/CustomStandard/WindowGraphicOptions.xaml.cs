/*
 * Lets the user edit chart options and the look of each curve in a ZedGraph curve list, then
 * writes the edits back. The constructor copies the passed options into fields. Window_Loaded
 * calls InitDataGrid, which fills the header controls from those fields and builds a DataTable
 * with one row per curve, bound to the DataGrid through its DefaultView. Window_Closing calls
 * UpdateValues, which reads the controls back into the fields and applies each row to the
 * CurveItem at the row's Key index, changing those objects in place. Callers read the edited chart
 * options through the properties after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Data;
using System.ComponentModel;
using System.Linq;
using ZedGraph;
using ResourcesManager;

namespace IDEcontrols.CustomStandard
{
    /// <summary>
    /// Interaction logic for WindowGraphicOptions.xaml
    /// </summary>
    public partial class WindowGraphicOptions : Window
    {
        /// <summary>
        /// Holds one row per curve, keyed by the curve's index in _CurveList. It is built in
        /// InitDataGrid and read back by UpdateValues, so it stays null until the window has
        /// loaded.
        /// </summary>
        private DataTable _dt;
        /// <summary>
        /// The CurveItem objects here are the caller's own; UpdateValues changes their labels,
        /// visibility, colors and symbols in place.
        /// </summary>
        private List<CurveItem> _CurveList;
        private string _titolo;
        private string _Xlabel;
        private string _Ylabel;
        private bool _backgroundWhite;
        private bool _showLegend;
        private bool _showGrid;
        private bool _showX2;
        private bool _showY2;
        private string _FontTitolo;
        private float _FontSizeTitolo;
        private bool _showFill;
        /// <summary>
        /// Each property only wraps its field. Setting one after Loaded does not update the
        /// controls, and UpdateValues overwrites the fields from the controls on closing.
        /// </summary>
        public string FontTitolo
        {
            get { return _FontTitolo; }
            set { _FontTitolo = value; }
        }


        public float FontSizeTitolo
        {
            get { return _FontSizeTitolo; }
            set { _FontSizeTitolo = value; }
        }
 
        public bool BackgroundWhite
        {
            get { return _backgroundWhite; }
            set { _backgroundWhite = value; }
        }

        public bool ShowLegend
        {
            get { return _showLegend; }
            set { _showLegend = value; }
        }

        public string Titolo
        {
            get { return _titolo; }
            set { _titolo = value; }
        }

        public string Xlabel
        {
            get { return _Xlabel; }
            set { _Xlabel = value; }
        }

        public string Ylabel
        {
            get { return _Ylabel; }
            set { _Ylabel = value; }
        }

        public List<CurveItem> CurveList
        {
            get { return _CurveList; }
            set { _CurveList = value; }
        }

        public bool ShowY2
        {
            get { return _showY2; }
            set { _showY2 = value; }
        }

        public bool ShowX2
        {
            get { return _showX2; }
            set { _showX2 = value; }
        }

        public bool ShowGrid
        {
            get { return _showGrid; }
            set { _showGrid = value; }
        }

        public bool ShowFill
        {
            get { return _showFill; }
            set { _showFill = value; }
        }

        /// <summary>
        /// Only stores the values. The controls do not exist until InitializeComponent runs, and
        /// they are filled from these fields later, in InitDataGrid on Loaded.
        /// </summary>
        public WindowGraphicOptions(List<CurveItem> CurveList, string Titolo, string Xlabel, string Ylabel, bool ShowLegend, bool backgroundWhite, string FontTitolo, float FontSizeTitolo, bool ShowGrid, bool ShowX2, bool ShowY2, bool ShowFill)
        {
            _CurveList = CurveList;
            _titolo = Titolo;
            _Xlabel = Xlabel;
            _Ylabel = Ylabel;
            _backgroundWhite = backgroundWhite;
            _showLegend = ShowLegend;
            _FontTitolo = FontTitolo;
            _FontSizeTitolo = FontSizeTitolo;
            _showGrid = ShowGrid;
            _showX2 = ShowX2;
            _showY2 = ShowY2;
            _showFill = ShowFill;
            InitializeComponent();
            this.Icon = ImageHelper.Icon;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitDataGrid();
        }

        private void InitDataGrid()
        {
            TextBoxTitolo.Text = _titolo;
            TextBoxXlabel.Text = _Xlabel;
            TextBoxYlabel.Text = _Ylabel;
            CheckBoxLegend.IsChecked = _showLegend;
            CheckBoxGrid.IsChecked = _showGrid;
            CheckBoxX2.IsChecked = _showX2;
            CheckBoxY2.IsChecked = _showY2;
            CheckBoxFill.IsChecked = _showFill;
            if (_backgroundWhite)
            {
                RadioButtonWhiteColor.IsChecked = true;
            }
            else
            {
                RadioButtonDefaultColors.IsChecked = true;
            }

            // Selects the font whose FontFamily.Source equals the stored name exactly; with no
            // match, the combo keeps its XAML selection. Cast throws if any item is not a
            // FontFamily.
            var itemsFont = ComboBoxFont.Items.Cast<System.Windows.Media.FontFamily>().Where(x => x.Source == _FontTitolo);
            if (itemsFont.Count() > 0)
            {
                ComboBoxFont.SelectedIndex = ComboBoxFont.Items.IndexOf(itemsFont.First());
            }

            // Font sizes are compared as floats after converting each item's Content. With no
            // match, for example 13.5 when the list has 12 and 14, the size text is appended and
            // selected. That entry is a plain string, not a ComboBoxItem, so UpdateValues then
            // keeps the original size.
            var itemsFontSize = ComboBoxFontSize.Items.Cast<ComboBoxItem>().Where(x => Convert.ToSingle(x.Content) == _FontSizeTitolo);
            if (itemsFontSize.Count() > 0)
            {
                ComboBoxFontSize.SelectedIndex = ComboBoxFontSize.Items.IndexOf(itemsFontSize.First());
            }
            else
            {
                ComboBoxFontSize.Items.Add(_FontSizeTitolo.ToString());
                ComboBoxFontSize.SelectedIndex = ComboBoxFontSize.Items.Count - 1;
            }

            // Colors are held as color-name strings so the grid's combo columns can edit them as
            // text. SymbolType keeps the ZedGraph enum type so UpdateValues can unbox it directly.
            _dt = new DataTable("DXFlayer");
            _dt.Columns.Add("Key", typeof(int));

            DataColumn column;
            column = new DataColumn("Label", Type.GetType("System.String"));
            column.ReadOnly = false;
            _dt.Columns.Add(column);
            column = null;

            column = new DataColumn("IsVisible", Type.GetType("System.String"));
            column.ReadOnly = false;
            _dt.Columns.Add(column);
            column = null;

            column = new DataColumn("Color", Type.GetType("System.String"));
            column.ReadOnly = false;
            _dt.Columns.Add(column);
            column = null;

            column = new DataColumn("Width", Type.GetType("System.Single"));
            column.ReadOnly = false;
            _dt.Columns.Add(column);
            column = null;

            column = new DataColumn("SymbolType", typeof(SymbolType));
            column.ReadOnly = false;
            _dt.Columns.Add(column);
            column = null;

            column = new DataColumn("SymbolSize", Type.GetType("System.Single"));
            column.ReadOnly = false;
            _dt.Columns.Add(column);
            column = null;

            column = new DataColumn("SymbolColor", Type.GetType("System.String"));
            column.ReadOnly = false;
            _dt.Columns.Add(column);
            column = null;

            DataRow row;
            // Key stores the list index so each edited row can find its curve again. Curves that
            // are neither lines nor bars get only Key, Label and IsVisible; their other cells stay
            // DBNull.
            for (int i = 0; i < _CurveList.Count; i++)
            {
                CurveItem cur = _CurveList[i];
                row = _dt.NewRow();
                row["Key"] = i;
                row["Label"] = cur.Label.Text;
                // IsVisible is a string column, so the bool is stored as its text and parsed back
                // with Convert.ToBoolean.
                row["IsVisible"] = cur.IsVisible;
                if (cur.IsLine)
                {
                    LineItem line = cur as LineItem;
                    // Only named colors are recorded. A color built from ARGB values leaves the
                    // cell DBNull, which Convert.ToString turns into an empty string, so
                    // UpdateValues leaves that color unchanged.
                    if(line.Line.Color.IsNamedColor)
                    {
                        row["Color"] = line.Line.Color.Name;
                    }                    
                    row["Width"] = line.Line.Width;
                    row["SymbolType"] = line.Symbol.Type;
                    row["SymbolSize"] = line.Symbol.Size;
                    if ( line.Symbol.Border.Color.IsNamedColor)
                    {
                        row["SymbolColor"] = line.Symbol.Border.Color.Name;
                    }
                }
                else if (cur.IsBar)
                {
                    // A bar has one fill color, which is shown in both color columns. Width 0,
                    // Circle and size 10 only fill the cells, since UpdateValues reads back just
                    // the Color column for bars.
                    BarItem bar = cur as BarItem;
                    if (bar.Color.IsNamedColor)
                    {
                        row["Color"] = bar.Color.Name;
                        row["SymbolColor"] = bar.Color.Name;
                    }
                    row["Width"] = 0;
                    row["SymbolType"] = SymbolType.Circle;
                    row["SymbolSize"] = 10;
                }
                
                _dt.Rows.Add(row);
            }
            row = null;

            // The columns are built in code, each bound by name to a DataTable column, so these
            // binding names must match the column names added above.
            dataGrid.Columns.Clear();

            // Used only to style the combo box editors: black text on a light gray to white
            // gradient.
            Brush foreColor = Brushes.Black;
            Color backColor = Colors.LightGray;

            DataGridTextColumn textColumn;
            textColumn = new DataGridTextColumn();
            textColumn.Binding = new Binding("Label");
            textColumn.Header = "Name";
            textColumn.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            dataGrid.Columns.Add(textColumn);
            textColumn = null;

            DataGridCheckBoxColumn checkColumn;
            checkColumn = new DataGridCheckBoxColumn();
            checkColumn.Binding = new Binding("IsVisible");
            checkColumn.Header = "IsVisible";
            dataGrid.Columns.Add(checkColumn);       
            checkColumn = null;

            DataGridComboBoxColumn cboxColumn;
            cboxColumn = new DataGridComboBoxColumn();
            // TextBinding writes the chosen string straight into the row, matching the string
            // Color column; each combo column gets its own ComboBoxColor list.
            cboxColumn.TextBinding = new Binding("Color");
            cboxColumn.ItemsSource = new ComboBoxColor();
            cboxColumn.Header = "Color";
            cboxColumn.EditingElementStyle = SetStyleFBColor(typeof(ComboBox), foreColor, backColor);
            dataGrid.Columns.Add(cboxColumn);
            cboxColumn = null;            

            textColumn = new DataGridTextColumn();
            textColumn.Binding = new Binding("Width");
            textColumn.Header = "Width";         
            dataGrid.Columns.Add(textColumn);
            textColumn = null;

            cboxColumn = new DataGridComboBoxColumn();
            // The items are SymbolType values from ComboBoxSymbolType, while the cell holds the
            // enum value read from the curve's symbol.
            cboxColumn.TextBinding = new Binding("SymbolType");
            cboxColumn.ItemsSource = new ComboBoxSymbolType();
            cboxColumn.Header = "SymbolType";
            cboxColumn.EditingElementStyle = SetStyleFBColor(typeof(ComboBox), foreColor, backColor);
            dataGrid.Columns.Add(cboxColumn);
            cboxColumn = null;

            cboxColumn = new DataGridComboBoxColumn();
            cboxColumn.TextBinding = new Binding("SymbolColor");
            cboxColumn.ItemsSource = new ComboBoxColor();
            cboxColumn.Header = "SymbolColor";
            cboxColumn.EditingElementStyle = SetStyleFBColor(typeof(ComboBox), foreColor, backColor);
            dataGrid.Columns.Add(cboxColumn);
            cboxColumn = null;

            textColumn = new DataGridTextColumn();
            textColumn.Binding = new Binding("SymbolSize");
            textColumn.Header = "SymbolSize";
            dataGrid.Columns.Add(textColumn);
            textColumn = null;            

            // Binding the DefaultView sends grid edits into _dt's rows, which UpdateValues reads
            // on closing.
            dataGrid.ItemsSource = _dt.DefaultView;
        }
  
        /// <summary>
        /// The color names offered in the grid: seven common colors first, then every KnownColor
        /// name not already present, in enum order. The Contains check keeps each name once. The
        /// names are turned back into colors with System.Drawing.Color.FromName in UpdateValues.
        /// </summary>
        public class ComboBoxColor : List<string>
        {
            public ComboBoxColor()
            {
                Add(System.Drawing.Color.Black.Name);
                Add(System.Drawing.Color.Red.Name);
                Add(System.Drawing.Color.Yellow.Name);
                Add(System.Drawing.Color.Azure.Name);
                Add(System.Drawing.Color.Blue.Name);
                Add(System.Drawing.Color.Magenta.Name);
                Add(System.Drawing.Color.Purple.Name);

                foreach (System.Drawing.KnownColor knownColor in System.Enum.GetValues(typeof(System.Drawing.KnownColor)))
                {
                    var col = System.Drawing.Color.FromKnownColor(knownColor);
                    if ( !Contains(col.Name) )
                    {
                        Add(col.Name);
                    }
                }
            }
        }

        /// <summary>
        /// The fixed set of ten ZedGraph symbol shapes offered in the SymbolType column.
        /// </summary>
        public class ComboBoxSymbolType : List<SymbolType>
        {
            public ComboBoxSymbolType()
            {
                Add(SymbolType.None);
                Add(SymbolType.Circle);
                Add(SymbolType.Diamond);
                Add(SymbolType.Plus);
                Add(SymbolType.Square);
                Add(SymbolType.Star);
                Add(SymbolType.Triangle);
                Add(SymbolType.TriangleDown);
                Add(SymbolType.VDash);
                Add(SymbolType.XCross);
            }
        }

        private void DataGridComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
 
        }

        /// <summary>
        /// Builds an editing style for controlType with the given foreground and a gradient
        /// background from backColor. Properties are found by reflection on their static field
        /// names; a missing one would give a null property, which the Setter constructor rejects.
        /// For ComboBox, the same brushes also go on each ComboBoxItem through ItemContainerStyle,
        /// so the drop-down list matches the edit box.
        /// </summary>
        private System.Windows.Style SetStyleFBColor(Type controlType, Brush foreColor, Color backColor)
        {
            Style dgrComboBoxStyle;
            DependencyProperty fgProperty, bgProperty, itemCntStyleProperty;

            LinearGradientBrush grBrush = null;
            InitLinearGradientBrush(ref grBrush, backColor);

            var dataGridComboBoxStyle = new Style(controlType);
            fgProperty = GetDependencyPropertyByName(controlType, "ForegroundProperty");
            dataGridComboBoxStyle.Setters.Add(new Setter(fgProperty, foreColor));
            bgProperty = GetDependencyPropertyByName(controlType, "BackgroundProperty");
            dataGridComboBoxStyle.Setters.Add(new Setter(bgProperty, grBrush));

            // Compares only the simple type name, so any type named ComboBox takes this branch.
            if (controlType.Name == "ComboBox")
            {
                dgrComboBoxStyle = new Style();
                dgrComboBoxStyle.TargetType = typeof(System.Windows.Controls.ComboBoxItem);

                dgrComboBoxStyle.Setters.Add( new Setter(Control.ForegroundProperty, foreColor) );
                dgrComboBoxStyle.Setters.Add( new Setter(Control.BackgroundProperty, grBrush) );

                itemCntStyleProperty = GetDependencyPropertyByName(controlType, "ItemContainerStyleProperty");
                dataGridComboBoxStyle.Setters.Add(new Setter(itemCntStyleProperty, dgrComboBoxStyle));
            }

            return dataGridComboBoxStyle;

        }

        /// <summary>
        /// Creates the brush when the caller passes null, and ref hands the new instance back. The
        /// gradient runs horizontally along y = 0.5, from _color at the left edge to white at 90%
        /// of the width. Stops are appended, so calling this twice on one brush would leave four
        /// stops.
        /// </summary>
        private void InitLinearGradientBrush(ref LinearGradientBrush linearBrush, Color _color)
        {
            if (linearBrush == null)
            {
                linearBrush = new LinearGradientBrush();
            }
            linearBrush.StartPoint = new Point(0, 0.5);
            linearBrush.EndPoint = new Point(1, 0.5);
            linearBrush.GradientStops.Add(new GradientStop(_color, 0));
            linearBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Colors.White, 0.9));
        }

        /// <summary>
        /// Looks up the property on the object's runtime type through the Type overload.
        /// </summary>
        private DependencyProperty GetDependencyPropertyByName(DependencyObject dependencyObject, string dpName)
        {
            return GetDependencyPropertyByName(dependencyObject.GetType(), dpName);
        }

        /// <summary>
        /// FlattenHierarchy lets a field declared on a base class, such as
        /// Control.ForegroundProperty, be found through ComboBox. Returns null when no such public
        /// static field exists or when it does not hold a DependencyProperty.
        /// </summary>
        private DependencyProperty GetDependencyPropertyByName(Type dependencyObjectType, string dpName)
        {
            DependencyProperty ret = null;

            System.Reflection.FieldInfo fields = dependencyObjectType.GetField(dpName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
            if (fields != null)
            {
                ret = fields.GetValue(null) as DependencyProperty;
            }

            return ret;
        }

        private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {

        }

        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
 
        }

        /// <summary>
        /// Copies the controls back into the fields, then applies each DataTable row to the curve
        /// at its Key. IsChecked.Value requires every check box and the white radio button to be
        /// non-null, and ComboBoxFont must have a FontFamily selected, or this throws.
        /// </summary>
        private void UpdateValues()
        {
            _titolo = TextBoxTitolo.Text;
            _Xlabel = TextBoxXlabel.Text;
            _Ylabel = TextBoxYlabel.Text;
            _showLegend = CheckBoxLegend.IsChecked.Value;
            _showGrid = CheckBoxGrid.IsChecked.Value;
            _showX2 = CheckBoxX2.IsChecked.Value;
            _showY2 = CheckBoxY2.IsChecked.Value;
            _showFill = CheckBoxFill.IsChecked.Value;
            _backgroundWhite = RadioButtonWhiteColor.IsChecked.Value;
            System.Windows.Media.FontFamily ff = ComboBoxFont.SelectedItem as System.Windows.Media.FontFamily;
            _FontTitolo = ff.Source;           
            ComboBoxItem item = ComboBoxFontSize.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                _FontSizeTitolo = Convert.ToSingle(item.Content.ToString());
            }

            // Rows are matched to curves by Key, not by position, so sorting the grid's view does
            // not change which curve a row updates.
            foreach (DataRow row in _dt.Rows)
            {
                int key = (int)row["Key"];
                CurveItem cur = _CurveList[key];
                cur.Label.Text = Convert.ToString(row["Label"]);
                cur.IsVisible = Convert.ToBoolean(row["IsVisible"]);
                
                // An empty string means no named color was recorded or chosen, so the existing
                // color is kept.
                string color = Convert.ToString(row["Color"]);
                if (cur.IsLine)
                {
                    LineItem line = cur as LineItem;
                    if (color != "")
                    {
                        var c = System.Drawing.Color.FromName(color);

                        line.Line.Color = c;
                    }
                    line.Line.Width = Convert.ToSingle(row["Width"]);
                    // Unboxes directly, so the cell must hold a SymbolType; line rows always get
                    // one in InitDataGrid.
                    line.Symbol.Type = (SymbolType)row["SymbolType"];
                    line.Symbol.Size = Convert.ToSingle(row["SymbolSize"]);
                    color = Convert.ToString(row["SymbolColor"]);
                    if (color != "")
                    {
                        var c = System.Drawing.Color.FromName(color);

                        line.Symbol.Border.Color = c;
                    }
                }
                else if (cur.IsBar)
                {
                    // Bars take only the Color column; edits to width, symbol and symbol color in
                    // a bar's row are discarded.
                    BarItem bar = cur as BarItem;
                    if (color != "")
                    {
                        var c = System.Drawing.Color.FromName(color);

                        bar.Color = c;
                    }
                }
            }
        } 

        /// <summary>
        /// This handler applies the edits whenever the window closes, writing the controls and grid
        /// back into the fields and into the caller's curves.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpdateValues();
        }
    }
}
