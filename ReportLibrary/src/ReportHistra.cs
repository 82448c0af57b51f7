/*
 * Builds a report document from a Word template chosen by the model's wizard type, and gives the
 * base report engine callbacks for variables, unit conversion, conditions and progress, plus
 * tables and images to insert. The helpers in the Flags region fill a table one cell at a time.
 * The caller holds a column buffer and a column index and passes both by ref. When the index
 * reaches the last column, the buffered cells are written out as a header or a row, and the buffer
 * and index are reset. RowSpan and ColSpan are shared fields sized by InitArray, so InitArray must
 * run before any SetRow. The image methods capture model views through ImageCapture and wrap each
 * saved file as a captioned Image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ModelLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using Objects.ModelProperty;
using UtilityLibrary.Matematics;
using System.Windows;
using System.Linq;
using ReportBase;

namespace ReportLibrary 
{
  /// <summary>
  /// Report whose template, tables and images come from the held Model, while the ReportManager
  /// supplies variable values and receives progress.
  /// </summary>
  class ReportHistra : ReportBase.ReportBase
  {
    const string cm  = " cm";
    const string m   = " m";
    const string deg = " degree";
    Model model;
    ReportManager reportManager;
    List<ReportTableEnum> tabsSelected;
    /// <summary>
    /// Backing value for outputType; the constructor always replaces this default with the value it
    /// is given.
    /// </summary>
    OutputType OutputType = OutputType.DocxAndPdf;
    public ReportHistra(Model model, ReportManager reportManager, List<ReportTableEnum> tabsSelected, OutputType _outputType)
      : base(null)
    {
      this.model           = model;
      this.reportManager   = reportManager;
      this.tabsSelected    = tabsSelected;
      OutputType = _outputType;
      string fullPath;
      // RailBridge2 shares the rail bridge template. Any wizard not listed falls back to the AV
      // template. The templates ship in res/rep beside the program (joined portably).
      switch (model.Wizard)
      {
        case WizardEnum.RailBridge:
        case WizardEnum.RailBridge2:
        {
          fullPath = Path.Combine("res", "rep", "RawTemplateRailBridge.docx");
            break;
        }
        case WizardEnum.RoadBridge:
        {
          fullPath = Path.Combine("res", "rep", "RawTemplateRoadBridge.docx");
            break;
        }
        default:
        {
          fullPath = Path.Combine("res", "rep", "RawTemplateAV.docx");
            break;
        }
      }
      Load(fullPath);
    }

    /// <summary>
    /// Always reports debug as on to the base; what that changes is decided there.
    /// </summary>
    protected override bool debug  => true;

    public override OutputType outputType
    {
      get { return OutputType; }
    }

    /// <summary>
    /// Forwards each progress notification unchanged to the manager.
    /// </summary>
    protected override void OnProgress(int paragraphIndex)
    {
      reportManager.OnProgress(paragraphIndex);
    }

    /// <summary>
    /// The name "test" returns "OK" before the dictionary is consulted. Any other name is looked up
    /// in the manager's _dict, and unknown names return null, leaving the base to handle the
    /// missing value.
    /// </summary>
    protected override string OnVariable(string name)
    {
      if (name == "test")
        return "OK";
      if (reportManager._dict.ContainsKey(name))
        return reportManager._dict[name];
      return null;
    }

    /// <summary>
    /// The unit argument is cast to DimensionalFigureEnum, so passing any other type throws
    /// InvalidCastException.
    /// </summary>
    protected override string OnConvert(double value, object unit)
    {
      return UnitsManagement.ConvertFromBaseToString(value, (DimensionalFigureEnum)unit, true, 2);
    }

    /// <summary>
    /// Only these three names are true; every other condition, including null, is false.
    /// </summary>
    protected override bool OnCondition(string condition)
    {
      if (condition == "case1" || condition == "case3" || condition == "case32")
        return true;
      return false;
    }
    /// <summary>
    /// Private overload that maps true to "si" and false to "no"; it does not override
    /// object.ToString.
    /// </summary>
    string ToString(bool val)
    {
      if (!val)
        return "no";
      return "si";
    }

    /// <summary>
    /// Returns n columns, all Pure. n = 0 gives an empty array, and a negative n makes the array
    /// allocation throw OverflowException.
    /// </summary>
    Column[] GetColumns(int n)
    {
      var columns = new Column[n];
      for (var i = 0; i < n; i++)
        columns[i] = new Column { unit = DimensionalFigureEnum.Pure };
      return columns;
    }

    /// <summary>
    /// Sample table: five columns, the last two in percent and per mille, two header rows and
    /// twelve data rows.
    /// </summary>
    Table TableLoadCondition()
    {
      var t = new Table(this,
                        new Column { },
                        new Column { },
                        new Column { },
                        new Column { unit = DimensionalFigureEnum.PerCent },
                        new Column { unit = DimensionalFigureEnum.PerMill });
      t.style = "StileTab";

      t.legend.AddTitle("Titolo 1", Alignment.Left, "Heading1");
      t.legend.AddField("f1", "Campo numero 1");
      t.legend.AddTitle("Titolo 2", Alignment.Left, "Heading2");
      t.legend.AddField("f2&egrave;", "Campo <b>numero</b> 2");
      t.legend.AddTitle("Titolo<sub>sub</sub>x<sup>sup</sub>x", Alignment.Left, null);
      t.legend.AddField("Voce1", "Voce2");
      t.legend.AddTitle("Titolo 4", Alignment.Left, null);

      t.text = "Titolo Tabella";
      t.AppendHeader("N.","Descrizione","Int","Float","Double");
      t.AppendHeader("","","","x10","x100");
      for (var i = 0; i < 12; i++)
      {
        var r = t.AppendRow();
        r[0].text = i.ToString() + "/0";
        r[1].text = i.ToString() + "/1";
        r[2].text = i.ToString() + "/2";
        // For example, row 5 gets 0.05 in the percent column.
        r[3].value = i/100.0;
        if (i == 2)
          t[2][0].rowspan = 3;
        if (i == 5)
          r[0].colspan = 3;
      }
      return t;
    }

    /// <summary>
    /// Lazily yields five sample tables with 5 to 9 columns, so every enumeration builds them
    /// again. For example, iTable = 2 gives 7 columns.
    /// </summary>
    IEnumerable<Table> TablesX()
    {
      for (var iTable = 0; iTable < 5; iTable++)
      {
        var columns = new Column[iTable + 5];
        for (var i = 0; i < columns.Length; i++)
          columns[i] = new Column { };
        columns[3].unit = DimensionalFigureEnum.PerCent;
        columns[4].unit = DimensionalFigureEnum.PerMill;
        var t = new Table(this, columns);

        // Only the 5- and 6-column tables get a multiColumns value; wider tables keep the default.
        if (columns.Length == 5)
          t.multiColumns = 3;
        else if (columns.Length == 6)
          t.multiColumns = 2;

        t.text = $"Tabella {iTable + 1}";
        var header1 = t.AppendHeader("N.", "Descrizione<br/><b>Bold</b>", "Int<sup>2</sub>", "Float<sub>2</sub>", "Double");
        var header2 = t.AppendHeader("", "", "", "x10", "x100");
        header1[0].rowspan = 2;
        header2[1].colspan = 2;
        for (var i = 0; i < 50; i++)
        {
          // At i = 0, 10, 20, 30 and 40 a title row spanning every column goes in before the data
          // row, giving 55 rows per table.
          if (i % 10 == 0)
          {
            var titleRow = t.AppendRow();
            titleRow[0].text = "Intestazione";
            titleRow[0].colspan = columns.Length;
          }
          var r = t.AppendRow();
          r[0].text = i.ToString() + "/0";
          r[1].text = i.ToString() + "/1";
          r[2].text = i.ToString() + "/2";
          r[3].value = i / 100.0;
          r[4].value = i / 100.0;
          if (i == 2)
            r[0].rowspan = 3;
          if (i == 5)
            r[0].colspan = 3;
        }
        yield return t;
      }
    }
  #region Flags
    /// <summary>
    /// Per-column span buffers that SetRow fills and reads back when a row is written out;
    /// InitArray sizes them.
    /// </summary>
    int[] RowSpan;
    int[] ColSpan;
    /// <summary>
    /// Allocates all four buffers with length c and always returns null. AddMainColumn, given that
    /// null by ref, builds the Table once its last column is reached.
    /// </summary>
    Table InitArray(ref string[] UnitsArray, ref string[] colArray, int c)
    {
      colArray = new string[c];
      UnitsArray = new string[c];
      RowSpan = new int[c];
      ColSpan = new int[c];
      return null;
    }

    /// <summary>
    /// Stores value at col and fills the next colSpan - 1 slots with "", moving col forward. A span
    /// that runs past the last slot throws IndexOutOfRangeException.
    /// </summary>
    void AddMainColumn(ref Table t, ref string[] colArray, ref int col, string value, int colSpan = 1)
    {
      colArray[col] = value;      
      if (colSpan > 1)
      {
        for (int i = 1; i < colSpan; i++)
        {
          col += 1;
          colArray[col] = "";
        }
      }
      // Checked after the span moves col, so a span ending on the last column also writes the
      // header out.
      if (col == (colArray.Length - 1))
      {
        Column[] columns = new Column[col + 1];
        for (var i = 0; i < columns.Length; i++)
          columns[i] = new Column { };
        t = new Table(this, columns);
        t.AppendHeader(colArray);
        // Each run of "" slots after a non-empty title merges into that title. For example,
        // ["A","B","","","C"] gives B colspan 4-2+1 = 3, and a trailing ["A","B",""] gives B
        // colspan 2.
        for (int i = 1; i < colArray.Length; i++)
        {
          if (colArray[i] == "" && colArray[i - 1] != "")
          {
            if (i == (colArray.Length - 1))
              t[0][i - 1].colspan = 2;
            else
            {
              for (int j = (i + 1); j < colArray.Length; j++)
              {
                if (colArray[j] != "")
                {
                  t[0][i - 1].colspan = j - i + 1;
                  break;
                }
                else if (j == colArray.Length - 1)
                {
                  t[0][i - 1].colspan = j - i + 2;
                  break;
                }
              }
            }
          }
        }
        // The new buffer holds nulls rather than "", so only slots filled by a span count as merge
        // markers.
        col = 0;
        colArray = new string[colArray.Length];
        t.style = "StileTab";
      }
      else
        col += 1;
    }

    /// <summary>
    /// Writes a column title and its unit label into parallel buffers. With a unit system, the
    /// column's unit becomes the converted value of 1 base unit, which the numeric SetRow overloads
    /// multiply by.
    /// </summary>
    void AddColumn(ref Table t, ref string[] colArray, ref int col, string title, ref string[] UnitsArray, DimensionalFigureEnum df = DimensionalFigureEnum.Pure, UnitSet UnitsSystem = null, string text = null)
    {
      Column c = t.columns[col];
      if (UnitsSystem != null)
        c.unit = UnitsManagement.ConvertFromBase(1, df);
      colArray[col] = title;
      // Percent and per mille use fixed symbols; other non-Pure figures take their symbol from the
      // default unit set. Pure columns use text, or "" when text is null.
      if( df != DimensionalFigureEnum.Pure)
      {
        string symbol = UnitsManagement.UnitSetDefault.GetSymbol(df);
        if (df == DimensionalFigureEnum.PerCent)
          symbol = "%";
        if (df == DimensionalFigureEnum.PerMill)
          symbol = "‰";
        UnitsArray[col] = symbol;
      }
      else if (text != null)
        UnitsArray[col] = text;
      else
        UnitsArray[col] = "";
      if (col == (colArray.Length - 1))
      {
        Boolean allEmpty = true;
        foreach (string s in colArray)
        {
          // A null slot differs from "", so the title header is skipped only when every slot is
          // exactly "".
          if (s != "")
          {
            allEmpty = false;
            break;
          }
        }
        if (allEmpty == false)
        {
          var header1 = t.AppendHeader();
          for (int i = 0; i < header1.count; i++)
          {
            header1[i].text = colArray[i];
            // An empty title lets the matching cell in the table's first row span two rows,
            // covering the unit row below it.
            if (colArray[i] == "")
              t.rows.First()[i].rowspan = 2;
          }
        }
        allEmpty = true;
        foreach (string s in UnitsArray)
        {
          if (s != "")
          {
            allEmpty = false;
            break;
          }
        }
        if (allEmpty == false)
        {
          var header2 = t.AppendHeader();
          for (int i = 0; i < header2.count; i++)
            header2[i].text = UnitsArray[i];
        }
        col = 0;
        colArray = new string[colArray.Length];
        UnitsArray = new string[UnitsArray.Length];
      }
      else
        col += 1;
    }

    /// <summary>
    /// Text cell. "@" becomes an empty cell.
    /// </summary>
    void SetRow(ref Table t, ref string[] colArray, ref int col, string value, int _RowSpan = 1, int _ColSpan = 1)
    {
      if (value == "@")
      {
        value = "";
      }
      colArray[col] = value;
      RowSpan[col] = _RowSpan;
      ColSpan[col] = _ColSpan;
      if (col == (colArray.Length - 1))
      {
        Row row = t.AppendRow();
        for (int i = 0; i < row.count; i++)
        {
          row[i].text = colArray[i];
          row[i].rowspan = RowSpan[i];
          row[i].colspan = ColSpan[i];
          // A cell whose text contains "img" is replaced by an image of width 1 built from value,
          // and its text is cleared.
          if (row[i].text.Contains("img")) {
            row[i].image = AddImage(value, 1);
            row[i].text  = "";
          }
        }
        col = 0;
        colArray = new string[colArray.Length];
      }
      else
        col += 1;
    }

    /// <summary>
    /// Float cell. With a unit set, the value is scaled by that factor before rounding to nd digits
    /// with format "F". For example, 2.5 with factor 100 gives 250 rounded, plus AddString. The
    /// result is stored in the cell as a string.
    /// </summary>
    void SetRow(ref Table t, ref string[] colArray, ref int col, float value, int _RowSpan = 1, int _ColSpan = 1, int nd = 2, string AddString = "")
    {
      if (t.columns[col].unit != null)
        colArray[col] = Operations.ArrotondaNumero(value * (float)t.columns[col].unit, nd, "F") + AddString;
      else
        colArray[col] = Operations.ArrotondaNumero(value, nd, "F") + AddString;
      RowSpan[col] = _RowSpan;
      ColSpan[col] = _ColSpan;
      if (col == (colArray.Length - 1))
      {
        Row row = t.AppendRow();
        for (int i = 0; i < row.count; i++)
        {
          row[i].value = colArray[i];
          row[i].rowspan = RowSpan[i];
          row[i].colspan = ColSpan[i];
        }
        col = 0;
        colArray = new string[colArray.Length];
      }
      else
        col += 1;
    }

    /// <summary>
    /// Double cell. With a unit, the value is narrowed to float and scaled like the float overload.
    /// Without one, it is written with ToString unrounded, so nd has no effect.
    /// </summary>
    void SetRow(ref Table t, ref string[] colArray, ref int col, double value, int _RowSpan = 1, int _ColSpan = 1, int nd = 2, string AddString = "")
    {
      if (t.columns[col].unit != null)
        colArray[col] = Operations.ArrotondaNumero((float)value * (float)t.columns[col].unit, nd, "F") + AddString;
      else
        colArray[col] = value.ToString() + AddString;
      RowSpan[col] = _RowSpan;
      ColSpan[col] = _ColSpan;
      if (col == (colArray.Length - 1))
      {
        Row row = t.AppendRow();
        for (int i = 0; i < row.count; i++)
        {
          row[i].value = colArray[i];
          row[i].rowspan = RowSpan[i];
          row[i].colspan = ColSpan[i];
        }
        col = 0;
        colArray = new string[colArray.Length];
      }
      else
        col += 1;
    }

    /// <summary>
    /// Integer cell with no unit scaling or rounding.
    /// </summary>
    void SetRow(ref Table t, ref string[] colArray, ref int col, int value, int _RowSpan = 1, int _ColSpan = 1)
    {
      colArray[col] = value.ToString();
      RowSpan[col] = _RowSpan;
      ColSpan[col] = _ColSpan;
      if (col == (colArray.Length - 1))
      {
        Row row = t.AppendRow();
        for (int i = 0; i < row.count; i++)
        {
          row[i].value = colArray[i];
          row[i].rowspan = RowSpan[i];
          row[i].colspan = ColSpan[i];
        }
        col = 0;
        colArray = new string[colArray.Length];
      }
      else
        col += 1;
    }
  #endregion

    /// <summary>
    /// Returns null when the file is missing or neither size is given. Otherwise only the given
    /// dimensions are set, so AddImage(p, 1) sets width 1 alone.
    /// </summary>
    Image AddImage(string path, int w = -1, int h = -1)
    {
      if (File.Exists(path) == false)
        return null;
      if (h == -1 && w == -1)
        return null;
      else if (h == -1)
      {
        return new Image(this, path) { width = w };
      }
      else if (w == -1)
      {
        return new Image(this, path) { height = h };
      }
      else
      { 
        return new Image(this, path) { width = w, height = h};
      }
    }

    /// <summary>
    /// One row per SpectralResponseITA2018 in the model; other spectral response types are skipped.
    /// Most values are rounded to two digits, but Fo is written through ToString unrounded.
    /// </summary>
    Table TableParametriSpettrali()
    {
      Table t = new Table(this, GetColumns(11));
      t.style = "StileTab";
      t.AppendHeader("Stato limite", "Tr", "ag / g", "F0*", "TC*", "csi", "eta", "S", "TB", "TC", "TD");
      t.AppendHeader("", "anni", "", "", "s", "%", "", "", "s", "s", "s");
      foreach (SpectralResponse sr in model.Collections.SpectralResponses.Values)
      {

        if (sr is SpectralResponseITA2018)
        {
          SpectralResponseITA2018 sr2018 = sr as SpectralResponseITA2018;
          t.AppendRow(sr.Name, sr.TrToString(), sr.AgToString(), sr2018.Fo.ToString(), Operations.ArrotondaNumero(sr2018.TcStar, 2, "F"), Operations.ArrotondaNumero(sr2018.Csi, 2, "F"), Operations.ArrotondaNumero(sr2018.Eta, 2, "F"), Operations.ArrotondaNumero(sr2018.S, 2, "F"), Operations.ArrotondaNumero(sr.GetTb(), 2, "F"), Operations.ArrotondaNumero(sr.GetTc(), 2, "F"), Operations.ArrotondaNumero(sr.GetTd(), 2, "F"));
        }
      }
      return t;
    }

    /// <summary>
    /// If the capture returns null, First throws ArgumentNullException; if it returns no images,
    /// First throws InvalidOperationException.
    /// </summary>
    Image ImageModel()
    {
      return AddCapturedImgAndCapModelDefinition(new ViewDirectionEnum[] { ViewDirectionEnum.YZ }).First();
    }

    IEnumerable<Image> ImagesModel()
    {
      return AddCapturedImgAndCapModelDefinition(new ViewDirectionEnum[] { ViewDirectionEnum.YZ, ViewDirectionEnum.XZ, ViewDirectionEnum.XY, ViewDirectionEnum.View3D });
    }

    IEnumerable<Image> ImagesModes()
    {
      return AddCapturedImgAndCap(new ResponseTypeEnum[] { ResponseTypeEnum.Displacements },
                                  new ViewDirectionEnum[] { ViewDirectionEnum.YZ, ViewDirectionEnum.XZ, ViewDirectionEnum.View3D, ViewDirectionEnum.XY },
                                  TypeAnalysisEnum.Modal);
    }

    IEnumerable<Image> ImagesDisplacements()
    {
      return AddCapturedImgAndCap(new ResponseTypeEnum[] { ResponseTypeEnum.Displacements },
                                  new ViewDirectionEnum[] { ViewDirectionEnum.YZ, ViewDirectionEnum.XZ, ViewDirectionEnum.View3D, ViewDirectionEnum.XY },
                                  TypeAnalysisEnum.StaticNonLinear);
    }

    /// <summary>
    /// Read from ModelManagement.ModelDrawer on every access, so captures use the current drawing
    /// scale.
    /// </summary>
    float ScaleFactorLoad
    {
      get { return ModelManagement.ModelDrawer.ScaleFactorLoad; }
    }

    /// <summary>
    /// Returns null rather than an empty sequence when the capture gives no list, so callers must
    /// check before enumerating.
    /// </summary>
    IEnumerable<Image> AddCapturedImgAndCapModelDefinition(ViewDirectionEnum[] viewDirection)
    {
      List<Objects.Others.ImageInfo> list = null;
      ReportLibrary.Report.ImageCapture screen = new ReportLibrary.Report.ImageCapture();
      list = screen.SaveImageModel(model, ScaleFactorLoad, viewDirection);
      if (list == null)
        return null;

      return AddCapturedImgAndCap(list);
    }

    /// <summary>
    /// Iterator: an Image is created per captured file only while enumerating, with the file's
    /// caption as its text.
    /// </summary>
    IEnumerable<Image> AddCapturedImgAndCap(List<Objects.Others.ImageInfo> infos)
    {
      foreach (var info in infos)
      {
        yield return new Image(this, info.filePath) { text = info.Caption };
      }
    }

    IEnumerable<Image> AddCapturedImgAndCap(ResponseTypeEnum[] responseType, ViewDirectionEnum[] viewDirection, TypeAnalysisEnum typeAnalysis)
    {
      List<Objects.Others.ImageInfo> list = null;
      ReportLibrary.Report.ImageCapture screen = new ReportLibrary.Report.ImageCapture();
      // Only nonlinear static, nonlinear dynamic and modal analyses capture images; any other type
      // leaves list null, and null is returned.
      switch (typeAnalysis)
      {
        case TypeAnalysisEnum.StaticNonLinear:
        case TypeAnalysisEnum.DynamicNonLinear:
          list = screen.SaveImageLastStepAnalysis(model, ScaleFactorLoad, responseType, viewDirection);
          break;
        case TypeAnalysisEnum.Modal:
          list = screen.SaveImageModes(model, responseType, viewDirection);
          break;
      }
      if (list == null)
        return null;

      return AddCapturedImgAndCap(list);
    }
  }
}
