/*
 * Stamps semi-transparent rotated text onto every page of an existing PDF with iTextSharp and
 * writes the result to a new file. Size (a fraction of page width), color, opacity and angle come
 * from the public fields, which must be set before Run.
 */
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ReportBase
{
    public class WaterMarkManager
    {
        public double size = 0.07;
        public System.Drawing.Color color = System.Drawing.Color.Black;
        public double opacity = 0.2;
        public double angleDegree = 60;

        public void Run(string text, string pdfInput, string pdfOutput)
        {
            using (PdfReader reader = new PdfReader(pdfInput))//直接使用pdf文件存在的地址

            {
                // Only page 1 is measured; every page gets these font sizes and positions.
                Rectangle rect = reader.GetPageSizeWithRotation(1);
                // Font size scales with page width, e.g. 595 × 0.07 ≈ 41.7 points, and the small
                // copies use 0.6 of that (≈ 25).
                Font normalFont = new Font(Font.HELVETICA, (float)(rect.Width * size));
                Font smallFont = new Font(Font.HELVETICA, (float)(rect.Width * size * 0.6));
                normalFont.Color = new BaseColor(color);
                smallFont.Color = new BaseColor(color);
                Phrase normalPhrase = new Phrase(text, normalFont);
                Phrase smallPhrase = new Phrase(text, smallFont);


                float xpos_center = (rect.Left + rect.Right) / 2;
                float ypos_center = (rect.Top + rect.Bottom) / 2;

                // Small copies sit 30% and 70% in from the top-left, flanking the centre on a
                // diagonal.
                float xpos_left = rect.Left + rect.Width * 0.3F;
                float ypos_left = rect.Top - rect.Height * 0.3f;

                float xpos_right = rect.Left + rect.Width * 0.7F;
                float ypos_right = rect.Top - rect.Height * 0.7f;

                PdfGState gstate = new PdfGState();
                gstate.FillOpacity = (float)opacity;
                // FileMode.Create overwrites any existing output file.
                using (PdfStamper stamp = new PdfStamper(reader, new FileStream(pdfOutput, FileMode.Create)))//最后输出加了水印的文件地址
                {


                    for (int i = 0; i < reader.NumberOfPages; i++)
                    {
                        // Page numbers start at 1, hence i + 1; the over-content layer is drawn
                        // above existing page content.
                        PdfContentByte pb = stamp.GetOverContent(i + 1);
                        // Saving and restoring keeps the opacity state from affecting anything
                        // drawn later on the page.
                        pb.SaveState();
                        pb.SetGState(gstate);
                        ColumnText.ShowTextAligned(pb, Element.ALIGN_CENTER, normalPhrase, xpos_center, ypos_center, (float)angleDegree);
                        ColumnText.ShowTextAligned(pb, Element.ALIGN_CENTER, smallPhrase, xpos_left, ypos_left, (float)angleDegree);
                        ColumnText.ShowTextAligned(pb, Element.ALIGN_CENTER, smallPhrase, xpos_right, ypos_right, (float)angleDegree);
                        pb.RestoreState();
                    }

                }
            }
        }
    }
}
