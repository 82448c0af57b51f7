/*
 * Reads and writes spreadsheet files through the EPPlus package, either in one static call or
 * through an instance that builds a workbook sheet by sheet and row by row. The static pair moves
 * a whole table at once: readXLS turns a worksheet into an ExcelData grid of rows, and writeXLS
 * writes such a grid to a new file with a styled header row and then launches the file. The
 * instance path needs a fixed order: OpenConnection creates an empty in-memory package, NewSheet
 * picks or creates the current worksheet and writes its header row, InsertDataInCurrentSheet
 * appends rows below it, and CloseConnection saves the workbook to the stored path. The instance
 * fields wks and row carry the current sheet and the last written row between these calls, and
 * SetCellValue does the per-cell typing and borders for both paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using EventLoggerAndDebug;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Worksheet = OfficeOpenXml.ExcelWorksheet;

namespace ExcelLibrary.Excel
{
    public class ExcelManager
    {

        #region STATIC
        /// <summary>
        /// In-memory table in which data[0] is the header row and each later entry is one data row,
        /// cells being either a parsed float or the trimmed text.
        /// </summary>
        public class ExcelData
        {
            /// <summary>
            /// Rows are not required to share a length; only the first row defines numColumns.
            /// </summary>
            public List<List<object>> data = new List<List<object>>();

            public List<object> columns
            {
                get
                {
                    if (data.Count > 0)
                        return data.FirstOrDefault();
                    return null;
                }
            }

            /// <summary>
            /// Returns null for any id at or past the row count, so callers can walk rows until
            /// null instead of checking numRows.
            /// </summary>
            public List<object> row(int id)
            {
                if (data.Count <= id)
                    return null;
                return data[id];
            }

            /// <summary>
            /// Counts the cells of the first row only, so longer later rows are not reflected here.
            /// </summary>
            public int numColumns
            {
                get
                {
                    if (data.Count > 0)
                        return columns.Count;
                    return 0;
                }
            }

            public int numRows
            {
                get
                {
                    return data.Count;
                }
            }
        }


        /// <summary>
        /// Leggi Worksheet di un file XLS
        /// </summary>
        public static ExcelData readXLS(string FilePath, string Worksheet = null)
        {

            // The package is disposed at the end of the block, so the returned ExcelData holds
            // copies of values rather than live cells.
            using (var pck = new OfficeOpenXml.ExcelPackage(new FileInfo(FilePath)))
            {

                OfficeOpenXml.ExcelWorksheet wks;

                // With no name the first sheet is read; a name that matches no sheet makes the
                // method return null, which differs from the empty ExcelData returned for an empty
                // sheet.
                if (Worksheet == null)
                    wks = pck.Workbook.Worksheets.FirstOrDefault();
                else
                    wks = pck.Workbook.Worksheets.Where(o => o.Name == Worksheet).FirstOrDefault();

                if (wks == null)
                    return null;

                // A sheet with no used cells has no Dimension, so this returns an ExcelData with
                // zero rows and columns.
                if (wks.Dimension == null)
                    return new ExcelData();

                // The used range is read from row 1 and column 1 up to its end, so the header row
                // becomes data[0] and empty leading cells come back as nulls.
                int numColumns = wks.Dimension.End.Column;
                int numRows = wks.Dimension.End.Row;

                ExcelData data = new ExcelData();

                for (int row = 1; row <= numRows; row++)
                {
                    List<object> list = new List<object>();
                    data.data.Add(list);

                    for (int col = 1; col <= numColumns; col++)
                    {
                        // An empty cell gives null here, and TryParse fails on null, so empty
                        // cells are stored as null rather than as text.
                        var val = wks.Cells[row, col].Value?.ToString().Trim();

                        float vf;
                        // The current culture is tried first and the invariant culture second, so
                        // text the local culture rejects, such as "3.25" under a culture with a
                        // comma decimal, still becomes 3.25; numeric header cells are converted to
                        // floats too.
                        if (float.TryParse(val, NumberStyles.Float, CultureInfo.CurrentCulture, out vf) || float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out vf))
                        {
                            list.Add(vf);
                        }
                        else
                        {
                            list.Add(val);
                        }
                    }

                }


                return data;

            }

        }


        /// <summary>
        /// Every row must hold at least numColumns entries, because the loop below indexes each row
        /// up to the width of the first row.
        /// </summary>
        public static bool writeXLS(string FilePath, string Worksheet, ExcelData data)
        {

            FileInfo fileinfo = new FileInfo(FilePath);

            // An existing file is removed first so the package starts from an empty workbook
            // instead of loading the old one.
            if (fileinfo.Exists)
            {
                fileinfo.Delete();
                fileinfo = new FileInfo(FilePath);
            }


            using (var pck = new OfficeOpenXml.ExcelPackage(fileinfo))
            {

                Worksheet wks = pck.Workbook.Worksheets.Add(ParseString(Worksheet));

                int numColumns = data.numColumns;
                int numRows = data.numRows;

                //VALUES
                for (int row = 0; row < numRows; row++)
                {
                    for (int col = 0; col < numColumns; col++)
                    {
                        // The grid is zero-based and cells are one-based, so data[0][0] lands in
                        // A1; floats and doubles are rounded to 4 decimals.
                        SetCellValue(wks, row + 1, col + 1, data.data[row][col], 4);
                    }
                }

                // The font is set on the whole sheet before the header styling so that the bold
                // and white settings below apply over it.
                wks.Cells.Style.Font.SetFromFont(new Font("Arial Narrow", 11));

                //HEADER
                int row1 = 1;
                {
                    var cell = wks.Cells[row1, 1, row1, numColumns];
                    cell.Style.Font.Bold = true;
                    cell.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    cell.Style.Fill.BackgroundColor.SetColor(Color.Orange);
                    cell.Style.Font.Color.SetColor(Color.White);
                    cell.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Top.Color.SetColor(Color.Gray);
                    cell.Style.Border.Right.Color.SetColor(Color.Gray);
                    cell.Style.Border.Bottom.Color.SetColor(Color.Gray);
                    cell.Style.Border.Left.Color.SetColor(Color.Gray);


                    // Freezing at row 2, column 1 keeps the header row visible while scrolling.
                    wks.View.FreezePanes(2, 1);
                }

                pck.Save();

            }

            // A fresh FileInfo is needed because the earlier object keeps its cached Exists state;
            // the file is started only if the save produced it, and the same check is the return
            // value.
            fileinfo = new FileInfo(FilePath);
            bool fileexists = fileinfo.Exists;
            if (fileexists)
            {
                ProcessStartInfo pi = new ProcessStartInfo();
                pi.FileName = FilePath;
                Process.Start(pi);
            }
            return fileexists;
        }

        #endregion
        #region LOCAL VARIABLES

        /// <summary>
        /// Workbook being built by the instance methods; it exists only in memory until
        /// CloseConnection saves it.
        /// </summary>
        OfficeOpenXml.ExcelPackage package;


        ExcelWorkbook workbook;
        /// <summary>
        /// Worksheet that InsertDataInCurrentSheet writes to, set only by NewSheet.
        /// </summary>
        OfficeOpenXml.ExcelWorksheet wks;

        string _pathFile;
        string _sheetName;
        string _headersString;

        List<ExcelHeader> _headers;
        /// <summary>
        /// Header count that each inserted row must match exactly.
        /// </summary>
        int _numHeaders;
        /// <summary>
        /// Counter used to build fallback sheet names "Tab_1", "Tab_2" and so on; it only grows.
        /// </summary>
        int _sheetId;

        /// <summary>
        /// Last written row on the current sheet; InsertDataInCurrentSheet increments it before
        /// writing.
        /// </summary>
        int row;
        #endregion


        #region FUNCTION INTERFACE
        /// <summary>
        /// Only stores the path and creates an empty package; nothing is read from or written to
        /// disk here, and failures are logged rather than thrown.
        /// </summary>
        public void OpenConnection(string PathFile, ExtensionFilesEnum Extension)
        {
            try
            {
                _pathFile = PathFile;

                package = new OfficeOpenXml.ExcelPackage();
                workbook = package.Workbook;
            }
            catch (Exception e)
            {
                string msg = "Error in ExcelManager>OpenConnection: " + e;
                Logger.Log(e, msg);
            }

        }

        /// <summary>
        /// Requires OpenConnection to have run first, since package is dereferenced without a
        /// check.
        /// </summary>
        public void CloseConnection()
        {
            // A workbook with no sheets is never saved, so an existing file at the path is left
            // untouched in that case.
            if (package.Workbook.Worksheets.Count == 0)
                return;

            FileInfo fileinfo = new FileInfo(_pathFile);

            // The old file is deleted so SaveAs writes the in-memory workbook in its place.
            if (fileinfo.Exists)
            {
                fileinfo.Delete();
            }

            package.SaveAs(fileinfo);
        }

        public void CloseConnectionAndOpenFile()
        {
            CloseConnection();

            OpenFile();
        }

        /// <summary>
        /// Any failure to launch the file is logged and swallowed.
        /// </summary>
        public void OpenFile()
        {
            try
            {
                ProcessStartInfo pi = new ProcessStartInfo();
                pi.FileName = _pathFile;
                Process.Start(pi);
            }
            catch (Exception e)
            {
                string msg = "Error in ExcelManager>OpenConnection: " + e;
                Logger.Log(e, msg);
            }
        }

        public Boolean ContainsSheetName(string name)
        {
            return workbook.Worksheets.Where(x => x.Name == name).FirstOrDefault() != null;
        }

        /// <summary>
        /// Turns a label into a sheet or column name by replacing spaces and symbols with
        /// underscores or words; two exact labels map to fixed names instead.
        /// </summary>
        static string ParseString(string val)
        {
            string parsed;

            if (val == "λ = F/W")
                parsed = "λ";
            else if (val == "Time")
                parsed = "T_s";
            else
            {
                // For example "Speed (m/s)" becomes "Speed_(m/s)", then "Speed_(m_over_s)", then
                // "Speed__m_over_s" after the brackets, and the underscore pass below reduces it
                // to "Speed_m_over_s".
                parsed = val.Replace(' ', '_');
                parsed = parsed.Replace(":", "_");
                parsed = parsed.Replace("=", "");
                parsed = parsed.Replace("+", "_plus_");
                parsed = parsed.Replace("-", "_neg_");
                parsed = parsed.Replace("/", "_over_");
                parsed = parsed.Replace("*", "_x_");
                parsed = parsed.Replace("(", "_");
                parsed = parsed.Replace(")", "");
                parsed = parsed.Replace("[", "_");
                parsed = parsed.Replace("]", "");
                parsed = parsed.Replace("%", "_perc_");

                // Each pass halves runs of underscores, so four passes collapse runs of up to
                // sixteen into one.
                parsed = parsed.Replace("__", "_");
                parsed = parsed.Replace("__", "_");
                parsed = parsed.Replace("__", "_");
                parsed = parsed.Replace("__", "_");

                parsed = parsed.Replace(",", "");
            }

            return parsed;
        }

        /// <summary>
        /// On any exception the method calls itself once with a generated "Tab_" name and tryAgain
        /// false; a second failure is only logged, leaving wks and row as they were.
        /// </summary>
        public void NewSheet(string SheetName, List<ExcelHeader> Headers, bool tryAgain = true)
        {
            try
            {
                _sheetName = ParseString(SheetName);

                // An empty result after ParseString gets a generated name so the sheet is never
                // left unnamed.
                if (string.IsNullOrEmpty(_sheetName))
                {
                    _sheetId += 1;
                    _sheetName = "Tab_" + _sheetId;
                }

                // The lookup and the Add here use the SheetName as passed, while _sheetName holds
                // the parsed form.
                if (workbook.Worksheets.Count(x => x.Name == SheetName) == 0)
                {
                    wks = workbook.Worksheets.Add(SheetName);
                    row = 1;
                }
                else
                {
                    wks = workbook.Worksheets.Where(x => x.Name == SheetName).Single();
                    // Reopening an existing sheet resumes after its last used row, so later
                    // inserts append below the rows already there.
                    row = wks.Dimension.End.Row;
                }


                // Headers and header styling are written only when the current row is 1, which
                // covers a new sheet and an existing sheet that holds just one row.
                if (row == 1)
                {
                    int col = 0;
                    foreach (var header in Headers)
                    {
                        col += 1;
                        wks.Cells[row, col].Value = header.Header;
                    }

                    wks.Cells.Style.Font.SetFromFont(new Font("Arial Narrow", 11));

                    //HEADER
                    var cell = wks.Cells[row, 1, row, col];
                    cell.Style.Font.Bold = true;
                    cell.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    cell.Style.Fill.BackgroundColor.SetColor(Color.Orange);
                    cell.Style.Font.Color.SetColor(Color.White);
                    cell.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                    cell.Style.Border.Top.Color.SetColor(Color.Gray);
                    cell.Style.Border.Right.Color.SetColor(Color.Gray);
                    cell.Style.Border.Bottom.Color.SetColor(Color.Gray);
                    cell.Style.Border.Left.Color.SetColor(Color.Gray);


                    wks.View.FreezePanes(2, 1);

                }
                // Stores the parsed name and the headers, so the following inserts check their
                // value count against these headers.
                SetCurrentSheet(_sheetName, Headers);

            }
            catch (Exception e)
            {
                // The warning and the retry name are logged before the recursive call so both
                // attempts can be told apart in the log.
                if (tryAgain)
                {
                    string msg = "WARNING 100 in ExcelManager>NewSheet: " + e;
                    Logger.Log(e, msg, DebugLevel.WARNING);

                    _sheetId += 1;
                    _sheetName = "Tab_" + _sheetId;
                    msg = "WARNING 200 in ExcelManager>NewSheet: New sheetName {" + _sheetName + "}. " + e;
                    Logger.Log(e, msg, DebugLevel.WARNING);
                    NewSheet(_sheetName, Headers, false);
                }
                else
                {
                    string msg = "Error 300 in ExcelManager>NewSheet: " + e;
                    Logger.Log(e, msg);
                }
            }
        }

        /// <summary>
        /// A simoultaneous connection to a "connection" is a SheetName and a List of headers
        /// </summary>
        /// <param name="SheetName"></param>
        /// <param name="Headers"></param>
        public void SetCurrentSheet(string SheetName, List<ExcelHeader> Headers)
        {
            // Only the stored name and headers change here; wks is not switched, so inserts still
            // go to the sheet last chosen by NewSheet.
            _headers = Headers;
            _sheetName = SheetName;
            _numHeaders = Headers.Count;
            SetHeadersStringForINSERT(Headers);
        }

        /// <summary>
        /// Builds a comma-separated list of parsed header names, for example "Time" and "Speed
        /// (m/s)" give "T_s, Speed_m_over_s", with no separator after the last item.
        /// </summary>
        void SetHeadersStringForINSERT(List<ExcelHeader> Headers)
        {
            _headersString = "";
            int cnt = 0;
            foreach (var header in Headers)
            {
                cnt += 1;

                if (cnt == Headers.Count)
                    _headersString += ParseString(header.Header);
                else
                    _headersString += ParseString(header.Header) + ", ";
            }
        }

        /// <summary>
        /// Sets the headers and then appends one row; errors from either step are logged, not
        /// thrown.
        /// </summary>
        public void InsertDataInSheet(string SheetName, List<ExcelHeader> Headers, List<object> Values)
        {
            try
            {
                SetCurrentSheet(SheetName, Headers);
                InsertDataInCurrentSheet(Values);
            }
            catch (Exception e)
            {
                string msg = "Error in ExcelManager>InsertDataInSheet: " + e;
                Logger.Log(e, msg);
            }
        }

        /// <summary>
        /// A decimali of -1 leaves floats and doubles unrounded; any value of 0 or more rounds them
        /// to that many decimals.
        /// </summary>
        public void InsertDataInCurrentSheet(List<object> Values, int decimali = -1)
        {
            try
            {
                // A row whose value count differs from the header count is dropped silently, with
                // nothing written and no log entry.
                if (Values.Count != _numHeaders)
                    return;

                int cnt = 0;

                // The row is advanced before writing, so right after NewSheet on a new sheet the
                // first data row lands on row 2, under the headers.
                row++;
                foreach (var val in Values)
                {
                    cnt += 1;
                    SetCellValue(wks, row, cnt, val, decimali);
                }

            }
            catch (Exception e)
            {
                string msg = "Error in ExcelManager>InsertDataInCurrentSheet: " + e;
                Logger.Log(e, msg);
            }
        }

        /// <summary>
        /// Writes one value by its runtime type and then gives the cell a thin gray border on every
        /// side.
        /// </summary>
        static void SetCellValue(Worksheet wks, int row, int col, object str, int decimali = -1)
        {
            // A null value is shown as a centered "-" so empty cells stay visible in the table.
            if (str == null)
            {
                wks.Cells[row, col].Value = "-";
                wks.Cells[row, col].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
            }
            else if (str is float)
            {
                // Math.Round takes the float as a double, so for example 3.14159f with decimali 2
                // is stored as the double 3.14.
                var val = (float)str;
                if (decimali >= 0)
                    wks.Cells[row, col].Value = Math.Round(val, decimali);
                else
                    wks.Cells[row, col].Value = val;
            }
            else if (str is double)
            {
                var val = (double)str;
                if (decimali >= 0)
                    wks.Cells[row, col].Value = Math.Round(val, decimali);
                else
                    wks.Cells[row, col].Value = val;
            }
            else if (str is Microsoft.Xna.Framework.Vector3)
            {
                // The vector is stored as text produced by CustomConverter, which also receives
                // the decimals setting.
                wks.Cells[row, col].Value = CustomConverter.Vector3ToString((Microsoft.Xna.Framework.Vector3)str, decimali);
            }
            else
            {
                wks.Cells[row, col].Value = str.ToString();
                wks.Cells[row, col].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
            }

            // Borders are applied after the value in every branch, so null, numeric and text cells
            // all get the same grid.
            var cell = wks.Cells[row, col];
            cell.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
            cell.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
            cell.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
            cell.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
            cell.Style.Border.Top.Color.SetColor(Color.Gray);
            cell.Style.Border.Right.Color.SetColor(Color.Gray);
            cell.Style.Border.Bottom.Color.SetColor(Color.Gray);
            cell.Style.Border.Left.Color.SetColor(Color.Gray);
        }

        #endregion

    }
}
