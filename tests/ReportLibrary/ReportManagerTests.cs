using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EventLoggerAndDebug;
using ModelLibrary;
using UtilityLibrary.Tipi;
using Xunit;
using PP = iTextSharp.text.pdf;

namespace Histra.Tests.ReportLibrary
{
    /// <summary>
    /// ReportManager.SaveAs of ReportLibrary: the AV dictionary of a small model filled into the Word
    /// template shipped beside the program (res/rep), written as PDF. The model singleton is
    /// shared: "Model" collection.
    /// </summary>
    [Collection("Model")]
    public class ReportManagerTests
    {
        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "report016_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            return dir;
        }

        private static string Latin1(byte[] b) => Encoding.GetEncoding("ISO-8859-1").GetString(b);

        /// <summary>The "(...)Tj" line iTextSharp writes for the text in the font PdfWriter picks:
        /// DejaVuSans where it is installed (Identity-H: two-byte glyph ids), else Helvetica.</summary>
        private static string ShowText(string text)
        {
            const string dejavu = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
            var font = File.Exists(dejavu) ? PP.BaseFont.CreateFont(dejavu, PP.BaseFont.IDENTITY_H, PP.BaseFont.EMBEDDED)
                                           : PP.BaseFont.CreateFont(PP.BaseFont.HELVETICA, PP.BaseFont.WINANSI, PP.BaseFont.NOT_EMBEDDED);
            var ms = new MemoryStream();
            var doc = new iTextSharp.text.Document();
            PP.PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph(text, new iTextSharp.text.Font(font, 10)));
            doc.Close();
            using (var reader = new PP.PdfReader(ms.ToArray()))
                return Latin1(reader.GetPageContent(1)).Split('\n').Single(l => l.EndsWith("Tj"));
        }

        [Fact]
        public void SaveAsPdf_DeletesTheOldFile_AndFillsTheShippedTemplateWithTheModelsData()
        {
            string dir = NewDir();
            // Empty is no bridge wizard: ReportHistra takes res/rep/RawTemplateAV.docx and SaveAs GetDictionaryAV.
            var model = new Model(WizardEnum.Empty);
            // The AV dictionary reads the last spectral response: the program rebuilds the four
            // NTC2018 spectra (SLO, SLD, SLV, SLC) from the model properties.
            model.Collections.CheckSpectralResponseDefinition();
            Assert.Equal(4, model.Collections.SpectralResponses.Count);
            model.Collections.ModelProperty.BuildingInfo.Name = "Ponte Vecchio";
            model.Collections.ModelProperty.BuildingInfo.City = "Firenze";
            string docx = Path.Combine(dir, "relazione.docx"), pdf = Path.Combine(dir, "relazione.pdf");
            File.WriteAllText(docx, "old report");
            new global::ReportLibrary.ReportManager().SaveAs(model, docx, new List<ReportTableEnum> { ReportTableEnum.PDF });
            // PDF alone: the old file is gone and no Word file is written.
            Assert.False(File.Exists(docx));
            using (var reader = new PP.PdfReader(pdf))
            {
                string text = string.Concat(Enumerable.Range(1, reader.NumberOfPages).Select(p => Latin1(reader.GetPageContent(p))));
                var lines = text.Split('\n');
                // the building's name and city, and the spectral parameters table (its units row's "anni")
                foreach (string x in new[] { "Ponte Vecchio", "Firenze", "anni" })
                    Assert.Contains(ShowText(x), lines);
            }
        }
    }
}
