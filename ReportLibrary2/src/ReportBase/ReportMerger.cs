using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace ReportBase
{
    /// <summary>
    /// Joins parsed reports into one document, in the order appended. The Word file takes the
    /// styles, page setup and headers of the first report's template.
    /// </summary>
    public class ReportMerger : IDisposable
    {
        private readonly List<ReportBase> reports = new List<ReportBase>();

        public int Count => reports.Count;

        public void AppendReport(ReportBase report)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));
            if (!report.IsParsed)
                report.Parse();
            reports.Add(report);
        }

        private void CheckNotEmpty()
        {
            if (reports.Count == 0)
                throw new InvalidOperationException("Nothing to report: no report was made.");
        }

        public void SaveWord(string fileName)
        {
            CheckNotEmpty();
            byte[] first = reports[0].TemplateBytes;
            using (var ms = new MemoryStream())
            {
                ms.Write(first, 0, first.Length);
                using (var doc = WordprocessingDocument.Open(ms, true))
                {
                    var main = doc.MainDocumentPart;
                    var body = main.Document.Body;
                    var sect = body.Elements<W.SectionProperties>().LastOrDefault();
                    body.RemoveAllChildren();
                    var writer = new WordWriter(main, body);
                    for (int r = 0; r < reports.Count; r++)
                    {
                        foreach (var block in reports[r].blocks)
                        {
                            if (block is OpenXmlElement e)
                                body.AppendChild(r == 0 ? e.CloneNode(true) : WordWriter.WithoutForeignParts(e.CloneNode(true)));
                            else if (block is Table t)
                                writer.Write(t);
                            else if (block is Image img)
                                writer.Write(img);
                        }
                    }
                    if (sect != null)
                        body.AppendChild(sect.CloneNode(true));
                    main.Document.Save();
                }
                File.WriteAllBytes(fileName, ms.ToArray());
            }
        }

        public void SavePdf(string fileName)
        {
            CheckNotEmpty();
            new PdfWriter().Write(reports, fileName);
        }

        /// <summary>
        /// Writes the Word file, then the PDF of the same content.
        /// </summary>
        public void SaveDocPdf(string docxFileName, string pdfFileName)
        {
            SaveWord(docxFileName);
            SavePdf(pdfFileName);
        }

        public void Dispose()
        {
            reports.Clear();
        }
    }

    /// <summary>
    /// One piece of the small HTML subset that cell and legend texts use.
    /// </summary>
    internal class TextPiece
    {
        public string text;
        public bool bold, italic, sub, sup, lineBreak;

        private static readonly Regex Tag = new Regex(@"<\s*(/?)\s*(b|i|sub|sup|br|strong|em)\s*/?\s*>", RegexOptions.IgnoreCase);

        public static List<TextPiece> Split(string s)
        {
            var list = new List<TextPiece>();
            if (string.IsNullOrEmpty(s))
                return list;
            bool b = false, it = false, sb = false, sp = false;
            int pos = 0;
            foreach (Match m in Tag.Matches(s))
            {
                if (m.Index > pos)
                    list.Add(new TextPiece { text = WebUtility.HtmlDecode(s.Substring(pos, m.Index - pos)), bold = b, italic = it, sub = sb, sup = sp });
                pos = m.Index + m.Length;
                bool close = m.Groups[1].Value == "/";
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "b": case "strong": b = !close; break;
                    case "i": case "em": it = !close; break;
                    case "sub": sb = !close; break;
                    case "sup": sp = !close; break;
                    case "br": list.Add(new TextPiece { text = "", lineBreak = true }); break;
                }
            }
            if (pos < s.Length)
                list.Add(new TextPiece { text = WebUtility.HtmlDecode(s.Substring(pos)), bold = b, italic = it, sub = sb, sup = sp });
            return list;
        }

        public static string Plain(string s) => string.Concat(Split(s).Select(p => p.lineBreak ? "\n" : p.text));
    }

    /// <summary>
    /// The cells of a table laid out on its grid: rowspans and colspans resolved, data rows
    /// folded into multiColumns side-by-side blocks.
    /// </summary>
    internal class TableLayout
    {
        internal class Slot
        {
            public Row row;
            public int column;   // index of the cell in its row, -1 for an empty filler
            public int colspan;
            public int rowspan;
            public bool continued; // covered by a rowspan from above
            public Table table;
        }

        public readonly int gridColumns;
        public readonly int headerRows;
        public readonly List<List<Slot>> rows = new List<List<Slot>>();

        public TableLayout(Table t)
        {
            int n = t.columns.Length;
            var headers = t.rows.Where(r => r.isHeader).ToList();
            var data = t.rows.Where(r => !r.isHeader).ToList();
            int blocks = Math.Max(1, t.multiColumns);
            if (data.Count == 0)
                blocks = 1;
            gridColumns = n * blocks;
            headerRows = headers.Count;
            foreach (var line in Lay(t, headers, n))
                rows.Add(Enumerable.Range(0, blocks).SelectMany(_ => line).ToList());
            int per = (data.Count + blocks - 1) / Math.Max(1, blocks);
            var laid = new List<List<List<Slot>>>();
            for (int b = 0; b < blocks; b++)
                laid.Add(Lay(t, data.Skip(b * per).Take(per).ToList(), n));
            for (int i = 0; i < per; i++)
            {
                var line = new List<Slot>();
                for (int b = 0; b < blocks; b++)
                {
                    if (i < laid[b].Count)
                        line.AddRange(laid[b][i]);
                    else
                        line.Add(new Slot { column = -1, colspan = n, rowspan = 1, table = t });
                }
                rows.Add(line);
            }
        }

        private static List<List<Slot>> Lay(Table t, List<Row> src, int n)
        {
            var result = new List<List<Slot>>();
            var cover = new int[src.Count, n];
            for (int r = 0; r < src.Count; r++)
            {
                var line = new List<Slot>();
                int c = 0;
                while (c < n)
                {
                    if (cover[r, c] > 0)
                    {
                        int span = cover[r, c];
                        line.Add(new Slot { row = src[r], column = c, colspan = span, rowspan = 1, continued = true, table = t });
                        c += span;
                        continue;
                    }
                    Cell cell = src[r][c];
                    int cs = Math.Max(1, Math.Min(cell.colspan, n - c));
                    int rs = Math.Max(1, Math.Min(cell.rowspan, src.Count - r));
                    for (int rr = r + 1; rr < r + rs; rr++)
                        cover[rr, c] = cs;
                    line.Add(new Slot { row = src[r], column = c, colspan = cs, rowspan = rs, table = t });
                    c += cs;
                }
                result.Add(line);
            }
            return result;
        }
    }

    /// <summary>
    /// Writes tables and pictures into the body of a Word document.
    /// </summary>
    internal class WordWriter
    {
        private readonly MainDocumentPart main;
        private readonly OpenXmlElement body;
        private uint pictureId = 1000;

        public WordWriter(MainDocumentPart main, OpenXmlElement body)
        {
            this.main = main;
            this.body = body;
        }

        /// <summary>
        /// Drops the pictures and other parts a block of another template points at, which this
        /// document does not hold.
        /// </summary>
        public static OpenXmlElement WithoutForeignParts(OpenXmlElement e)
        {
            foreach (var d in e.Descendants<W.Drawing>().ToList())
                d.Remove();
            return e;
        }

        private static string StyleId(MainDocumentPart main, string style)
        {
            if (string.IsNullOrEmpty(style))
                return null;
            var styles = main.StyleDefinitionsPart?.Styles;
            if (styles == null)
                return null;
            var s = styles.Elements<W.Style>().FirstOrDefault(x => x.StyleId?.Value == style || x.StyleName?.Val?.Value == style);
            return s?.StyleId?.Value;
        }

        private W.Paragraph Paragraph(string html, string style, Alignment? alignment = null)
        {
            var p = new W.Paragraph();
            var pp = new W.ParagraphProperties();
            string id = StyleId(main, style);
            if (id != null)
                pp.AppendChild(new W.ParagraphStyleId { Val = id });
            if (alignment.HasValue)
                pp.AppendChild(new W.Justification { Val = Justify(alignment.Value) });
            if (pp.HasChildren)
                p.AppendChild(pp);
            foreach (var piece in TextPiece.Split(html))
                p.AppendChild(Run(piece));
            return p;
        }

        private static W.Run Run(TextPiece piece)
        {
            var run = new W.Run();
            if (piece.lineBreak)
            {
                run.AppendChild(new W.Break());
                return run;
            }
            var rp = new W.RunProperties();
            if (piece.bold) rp.AppendChild(new W.Bold());
            if (piece.italic) rp.AppendChild(new W.Italic());
            if (piece.sub) rp.AppendChild(new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Subscript });
            if (piece.sup) rp.AppendChild(new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Superscript });
            if (rp.HasChildren)
                run.AppendChild(rp);
            run.AppendChild(new W.Text(piece.text) { Space = SpaceProcessingModeValues.Preserve });
            return run;
        }

        private static W.JustificationValues Justify(Alignment a)
        {
            switch (a)
            {
                case Alignment.Center: return W.JustificationValues.Center;
                case Alignment.Right: return W.JustificationValues.Right;
                case Alignment.Justified: return W.JustificationValues.Both;
                default: return W.JustificationValues.Left;
            }
        }

        public void Write(Table t)
        {
            if (!string.IsNullOrEmpty(t.text))
                body.AppendChild(Paragraph(t.text, t.titleStyle));
            var layout = new TableLayout(t);
            var tbl = new W.Table();
            var props = new W.TableProperties();
            string id = StyleId(main, t.style);
            if (id != null)
                props.AppendChild(new W.TableStyle { Val = id });
            props.AppendChild(new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct });
            if (id == null)
            {
                props.AppendChild(new W.TableBorders(
                    new W.TopBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 }));
            }
            tbl.AppendChild(props);
            var grid = new W.TableGrid();
            for (int i = 0; i < layout.gridColumns; i++)
                grid.AppendChild(new W.GridColumn());
            tbl.AppendChild(grid);
            for (int r = 0; r < layout.rows.Count; r++)
            {
                var tr = new W.TableRow();
                if (r < layout.headerRows)
                    tr.AppendChild(new W.TableRowProperties(new W.TableHeader()));
                foreach (var slot in layout.rows[r])
                    tr.AppendChild(CellOf(slot, r < layout.headerRows));
                tbl.AppendChild(tr);
            }
            body.AppendChild(tbl);
            if (t.legend.entries.Count > 0)
            {
                foreach (var e in t.legend.entries)
                {
                    if (e.isTitle)
                        body.AppendChild(Paragraph(e.name, e.style ?? t.legend.style, e.alignment));
                    else
                        body.AppendChild(Paragraph(e.name + ": " + e.description, t.legend.style));
                }
            }
            body.AppendChild(new W.Paragraph());
        }

        private W.TableCell CellOf(TableLayout.Slot slot, bool header)
        {
            var tc = new W.TableCell();
            var tcp = new W.TableCellProperties();
            if (slot.colspan > 1)
                tcp.AppendChild(new W.GridSpan { Val = slot.colspan });
            if (slot.continued)
                tcp.AppendChild(new W.VerticalMerge());
            else if (slot.rowspan > 1)
                tcp.AppendChild(new W.VerticalMerge { Val = W.MergedCellValues.Restart });
            Cell cell = slot.column >= 0 && slot.row != null ? slot.row[slot.column] : null;
            if (cell != null && !slot.continued)
            {
                var va = cell.verticalAlignment == VerticalAlignment.Center ? W.TableVerticalAlignmentValues.Center
                       : cell.verticalAlignment == VerticalAlignment.Bottom ? W.TableVerticalAlignmentValues.Bottom : W.TableVerticalAlignmentValues.Top;
                tcp.AppendChild(new W.TableCellVerticalAlignment { Val = va });
            }
            tc.AppendChild(tcp);
            if (cell == null || slot.continued)
            {
                tc.AppendChild(new W.Paragraph());
                return tc;
            }
            var p = Paragraph(slot.table.CellText(slot.row, slot.column), null, cell.alignment);
            if (header)
                foreach (var rp in p.Descendants<W.Run>())
                {
                    var props = rp.RunProperties ?? rp.PrependChild(new W.RunProperties());
                    if (props.Bold == null)
                        props.PrependChild(new W.Bold());
                }
            tc.AppendChild(p);
            if (cell.image != null)
                tc.AppendChild(PictureParagraph(cell.image));
            return tc;
        }

        public void Write(Image img)
        {
            var p = PictureParagraph(img);
            if (p != null)
                body.AppendChild(p);
            if (!string.IsNullOrEmpty(img.text))
                body.AppendChild(Paragraph(img.text, "Caption", Alignment.Center));
        }

        private W.Paragraph PictureParagraph(Image img)
        {
            if (img.path == null || !File.Exists(img.path))
                return null;
            ImagePartType type;
            switch (Path.GetExtension(img.path).ToLowerInvariant())
            {
                case ".jpg": case ".jpeg": type = ImagePartType.Jpeg; break;
                case ".gif": type = ImagePartType.Gif; break;
                case ".bmp": type = ImagePartType.Bmp; break;
                default: type = ImagePartType.Png; break;
            }
            var part = main.AddImagePart(type);
            using (var fs = File.OpenRead(img.path))
                part.FeedData(fs);
            string rid = main.GetIdOfPart(part);
            // 1 cm is 360000 EMU; a size not given is taken from the picture (96 dpi), and a
            // single given side keeps the aspect ratio.
            double wcm, hcm;
            PixelSize(img.path, out int pw, out int ph);
            double natW = pw * 2.54 / 96.0, natH = ph * 2.54 / 96.0;
            if (img.width > 0 && img.height > 0) { wcm = img.width; hcm = img.height; }
            else if (img.width > 0) { wcm = img.width; hcm = natW > 0 ? img.width * natH / natW : img.width; }
            else if (img.height > 0) { hcm = img.height; wcm = natH > 0 ? img.height * natW / natH : img.height; }
            else { wcm = natW; hcm = natH; }
            if (wcm > 16.5) { hcm = hcm * 16.5 / wcm; wcm = 16.5; }
            long cx = (long)(wcm * 360000), cy = (long)(hcm * 360000);
            uint id = pictureId++;
            string name = Path.GetFileName(img.path);
            var inline = new DW.Inline(
                new DW.Extent { Cx = cx, Cy = cy },
                new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                new DW.DocProperties { Id = id, Name = name },
                new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                new A.Graphic(new A.GraphicData(
                    new PIC.Picture(
                        new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties { Id = id, Name = name }, new PIC.NonVisualPictureDrawingProperties()),
                        new PIC.BlipFill(new A.Blip { Embed = rid }, new A.Stretch(new A.FillRectangle())),
                        new PIC.ShapeProperties(new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
                                                new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
            { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U };
            var p = new W.Paragraph(new W.ParagraphProperties(new W.Justification { Val = W.JustificationValues.Center }), new W.Run(new W.Drawing(inline)));
            return p;
        }

        internal static void PixelSize(string path, out int w, out int h)
        {
            w = h = 0;
            try
            {
                using (var bmp = System.Drawing.Image.FromFile(path))
                {
                    w = bmp.Width;
                    h = bmp.Height;
                }
            }
            catch (Exception)
            {
                // An unreadable picture keeps no size of its own; the given sizes are used.
            }
        }
    }
}
