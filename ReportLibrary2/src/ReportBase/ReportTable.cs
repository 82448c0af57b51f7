using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportBase
{
    /// <summary>
    /// Horizontal alignment of a cell or of a legend title.
    /// </summary>
    public enum Alignment { Left, Center, Right, Justified }

    /// <summary>
    /// Vertical alignment of a cell.
    /// </summary>
    public enum VerticalAlignment { Top, Center, Bottom }

    /// <summary>
    /// One column of a report table. unit is whatever the report's OnConvert understands (a
    /// DimensionalFigureEnum, or a conversion factor); null means numbers are written as they are.
    /// </summary>
    public class Column
    {
        public object unit;
        public string text;
    }

    /// <summary>
    /// One cell. text is written as it is (with the small HTML subset of the report: b, i, sub,
    /// sup, br and entities); value, when set, is written in its place, numbers through the
    /// report's OnConvert with the column's unit.
    /// </summary>
    public class Cell
    {
        public string text = "";
        public object value;
        public int rowspan = 1;
        public int colspan = 1;
        public Image image;
        public Alignment alignment = Alignment.Left;
        public VerticalAlignment verticalAlignment = VerticalAlignment.Top;
    }

    /// <summary>
    /// One row of a table: one cell per column.
    /// </summary>
    public class Row
    {
        private readonly List<Cell> cells = new List<Cell>();
        public bool isHeader;

        public Row(int count, bool isHeader)
        {
            this.isHeader = isHeader;
            for (int i = 0; i < count; i++)
                cells.Add(new Cell());
        }

        public Cell this[int index] => cells[index];

        public int count => cells.Count;

        public IEnumerable<Cell> Cells => cells;
    }

    /// <summary>
    /// The legend under a table: titles and field/description pairs, in the order added.
    /// </summary>
    public class Legend
    {
        public class Entry
        {
            public bool isTitle;
            public string name;
            public string description;
            public Alignment alignment;
            public string style;
        }

        public readonly List<Entry> entries = new List<Entry>();
        public string style;

        public void AddTitle(string text, Alignment alignment, string style = null)
        {
            entries.Add(new Entry { isTitle = true, name = text, alignment = alignment, style = style });
        }

        public void AddField(string name, string description)
        {
            entries.Add(new Entry { name = name, description = description });
        }
    }

    /// <summary>
    /// A table of the report: header rows first, then data rows, all in rows (t[0] is the first
    /// header row). text is the title written above it.
    /// </summary>
    public class Table
    {
        public readonly ReportBase report;
        public readonly Column[] columns;
        public readonly List<Row> rows = new List<Row>();
        public readonly Legend legend = new Legend();
        public string text;
        public string style;
        public string titleStyle;
        /// <summary>
        /// Number of side-by-side blocks the data rows are laid out in (1: one block).
        /// </summary>
        public int multiColumns = 1;

        public Table(ReportBase report, params Column[] columns)
        {
            if (columns == null || columns.Length == 0)
                throw new ArgumentException("A table needs at least one column.", nameof(columns));
            this.report = report;
            this.columns = columns;
        }

        public Row this[int index] => rows[index];

        public IEnumerable<Row> headers => rows.Where(r => r.isHeader);

        public Row AppendHeader(params string[] texts)
        {
            var row = new Row(columns.Length, true);
            if (texts != null)
                for (int i = 0; i < texts.Length && i < columns.Length; i++)
                    row[i].text = texts[i] ?? "";
            rows.Add(row);
            return row;
        }

        /// <summary>
        /// Strings go to the cells' text, anything else to their value.
        /// </summary>
        public Row AppendRow(params object[] values)
        {
            var row = new Row(columns.Length, false);
            if (values != null)
                for (int i = 0; i < values.Length && i < columns.Length; i++)
                {
                    if (values[i] is string s)
                        row[i].text = s;
                    else
                        row[i].value = values[i];
                }
            rows.Add(row);
            return row;
        }

        /// <summary>
        /// The text a cell shows: its value when set (numbers converted with the column unit by the
        /// report), otherwise its text.
        /// </summary>
        public string CellText(Row row, int index)
        {
            Cell c = row[index];
            if (c.value == null)
                return c.text ?? "";
            if (c.value is string s)
                return s;
            if (columns[index].unit != null && (c.value is double || c.value is float || c.value is int || c.value is long || c.value is decimal))
                return report.ConvertValue(Convert.ToDouble(c.value), columns[index].unit);
            return Convert.ToString(c.value);
        }
    }

    /// <summary>
    /// A picture of the report, from a file; width and height in centimetres (-1: from the file),
    /// text its caption.
    /// </summary>
    public class Image
    {
        public readonly ReportBase report;
        public readonly string path;
        public float width = -1;
        public float height = -1;
        public string text;

        public Image(ReportBase report, string path)
        {
            this.report = report;
            this.path = path;
        }
    }
}
