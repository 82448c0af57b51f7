using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using P = iTextSharp.text;
using PP = iTextSharp.text.pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace ReportBase
{
    /// <summary>
    /// Writes parsed reports as a PDF (A4): the template's paragraphs and tables as text, the
    /// report's tables with their spans and legends, and its pictures.
    /// </summary>
    internal class PdfWriter
    {
        private PP.BaseFont baseFont;

        private PP.BaseFont Font()
        {
            if (baseFont != null)
                return baseFont;
            // A Unicode TrueType font is used where one is found, so Greek letters and symbols
            // show; otherwise Helvetica.
            string[] candidates =
            {
                "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
            };
            foreach (var f in candidates)
            {
                try
                {
                    if (!string.IsNullOrEmpty(f) && File.Exists(f))
                        return baseFont = PP.BaseFont.CreateFont(f, PP.BaseFont.IDENTITY_H, PP.BaseFont.EMBEDDED);
                }
                catch (Exception)
                {
                    // The next candidate is tried.
                }
            }
            return baseFont = PP.BaseFont.CreateFont(PP.BaseFont.HELVETICA, PP.BaseFont.WINANSI, PP.BaseFont.NOT_EMBEDDED);
        }

        public void Write(IEnumerable<ReportBase> reports, string fileName)
        {
            var document = new P.Document(P.PageSize.A4, 50, 50, 50, 50);
            using (var fs = new FileStream(fileName, FileMode.Create))
            {
                PP.PdfWriter.GetInstance(document, fs);
                document.Open();
                bool any = false;
                foreach (var report in reports)
                    foreach (var block in report.blocks)
                    {
                        if (block is W.Paragraph p)
                            any |= Add(document, Paragraph(p));
                        else if (block is W.Table wt)
                            any |= Add(document, TableOf(wt));
                        else if (block is Table t)
                        {
                            WriteTable(document, t);
                            any = true;
                        }
                        else if (block is Image img)
                            any |= WriteImage(document, img);
                    }
                // A PDF needs one element on its page at least.
                if (!any)
                    document.Add(new P.Paragraph(" "));
                document.Close();
            }
        }

        private static bool Add(P.Document d, P.IElement e)
        {
            if (e == null)
                return false;
            d.Add(e);
            return true;
        }

        private float SizeOf(string styleId)
        {
            if (styleId == null) return 10;
            string s = styleId.ToLowerInvariant();
            if (s.Contains("title") || s.Contains("titolo")) return 16;
            if (s.StartsWith("heading") || s.StartsWith("titolo")) return 14;
            return 10;
        }

        private P.Paragraph Paragraph(W.Paragraph p)
        {
            string text = string.Concat(p.Descendants().Select(e => e is W.Text t ? t.Text : e is W.Break || e is W.TabChar ? (e is W.Break ? "\n" : "\t") : ""));
            string style = p.ParagraphProperties?.ParagraphStyleId?.Val?.Value;
            float size = SizeOf(style);
            var font = new P.Font(Font(), size, size > 10 ? P.Font.BOLD : P.Font.NORMAL);
            return new P.Paragraph(text.Length == 0 ? " " : text, font);
        }

        private PP.PdfPTable TableOf(W.Table wt)
        {
            var rows = wt.Elements<W.TableRow>().ToList();
            int n = wt.GetFirstChild<W.TableGrid>()?.Elements<W.GridColumn>().Count() ?? 0;
            if (n == 0)
                n = rows.Select(r => r.Elements<W.TableCell>().Sum(c => c.TableCellProperties?.GridSpan?.Val?.Value ?? 1)).DefaultIfEmpty(0).Max();
            if (n == 0)
                return null;
            var table = new PP.PdfPTable(n) { WidthPercentage = 100 };
            var font = new P.Font(Font(), 9);
            foreach (var r in rows)
            {
                int used = 0;
                foreach (var c in r.Elements<W.TableCell>())
                {
                    int span = c.TableCellProperties?.GridSpan?.Val?.Value ?? 1;
                    table.AddCell(new PP.PdfPCell(new P.Phrase(c.InnerText, font)) { Colspan = span });
                    used += span;
                }
                for (; used < n; used++)
                    table.AddCell(new PP.PdfPCell(new P.Phrase("", font)));
            }
            return table;
        }

        private void WriteTable(P.Document d, Table t)
        {
            if (!string.IsNullOrEmpty(t.text))
                d.Add(new P.Paragraph(TextPiece.Plain(t.text), new P.Font(Font(), 11, P.Font.BOLD)));
            var layout = new TableLayout(t);
            var table = new PP.PdfPTable(layout.gridColumns) { WidthPercentage = 100, HeaderRows = layout.headerRows, SpacingBefore = 4, SpacingAfter = 4 };
            var font = new P.Font(Font(), 8);
            var bold = new P.Font(Font(), 8, P.Font.BOLD);
            for (int r = 0; r < layout.rows.Count; r++)
            {
                foreach (var slot in layout.rows[r])
                {
                    // A rowspan is written once, by the cell that starts it.
                    if (slot.continued)
                        continue;
                    Cell cell = slot.column >= 0 && slot.row != null ? slot.row[slot.column] : null;
                    string text = cell == null ? "" : TextPiece.Plain(t.CellText(slot.row, slot.column));
                    var pc = new PP.PdfPCell(new P.Phrase(text, r < layout.headerRows ? bold : font)) { Colspan = slot.colspan, Rowspan = slot.rowspan };
                    if (cell != null)
                    {
                        pc.HorizontalAlignment = cell.alignment == Alignment.Center ? P.Element.ALIGN_CENTER : cell.alignment == Alignment.Right ? P.Element.ALIGN_RIGHT : P.Element.ALIGN_LEFT;
                        pc.VerticalAlignment = cell.verticalAlignment == VerticalAlignment.Center ? P.Element.ALIGN_MIDDLE : cell.verticalAlignment == VerticalAlignment.Bottom ? P.Element.ALIGN_BOTTOM : P.Element.ALIGN_TOP;
                    }
                    table.AddCell(pc);
                }
            }
            d.Add(table);
            foreach (var e in t.legend.entries)
            {
                string text = e.isTitle ? TextPiece.Plain(e.name) : TextPiece.Plain(e.name) + ": " + TextPiece.Plain(e.description);
                d.Add(new P.Paragraph(text, new P.Font(Font(), 8, e.isTitle ? P.Font.BOLD : P.Font.NORMAL)));
            }
        }

        private bool WriteImage(P.Document d, Image img)
        {
            if (img.path == null || !File.Exists(img.path))
                return false;
            // Read as bytes: a path taken as a URL loses its backslashes on Mono.
            var pic = P.Image.GetInstance(File.ReadAllBytes(img.path));
            const float pointsPerCm = 72f / 2.54f;
            if (img.width > 0 && img.height > 0)
                pic.ScaleAbsolute(img.width * pointsPerCm, img.height * pointsPerCm);
            float max = d.PageSize.Width - d.LeftMargin - d.RightMargin;
            if (pic.ScaledWidth > max)
                pic.ScaleToFit(max, pic.ScaledHeight * max / pic.ScaledWidth);
            pic.Alignment = P.Element.ALIGN_CENTER;
            d.Add(pic);
            if (!string.IsNullOrEmpty(img.text))
                d.Add(new P.Paragraph(TextPiece.Plain(img.text), new P.Font(Font(), 9, P.Font.ITALIC)) { Alignment = P.Element.ALIGN_CENTER });
            return true;
        }
    }
}
