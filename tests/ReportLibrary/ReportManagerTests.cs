using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using EventLoggerAndDebug;
using ModelLibrary;
using UtilityLibrary.Tipi;
using Xunit;
using PP = iTextSharp.text.pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Histra.Tests.ReportLibrary
{
    /// <summary>
    /// ReportManager.SaveAs of ReportLibrary: the AV dictionary of a small model filled into a Word
    /// template made here, written as PDF. The model singleton is shared: "Model" collection.
    /// </summary>
    [Collection("Model")]
    public class ReportManagerTests
    {
        /// <summary>The template ReportHistra loads for a non-bridge wizard, relative to the working directory.</summary>
        private const string TemplateAV = "res\\rep\\RawTemplateAV.docx";

        /// <summary>Runs with no template of the program's there, and removes the one the run writes.
        /// Without MONO_IOMAP the backslashes are part of one file name; with MONO_IOMAP=all (as on
        /// CI) a FileStream maps them to the folders res/rep, made here for the run, while
        /// File.Exists and File.Delete do not map: both names are checked and deleted.</summary>
        private static void WithTemplateFolder(Action run)
        {
            string[] names = { TemplateAV, "res/rep/RawTemplateAV.docx" };
            bool made = !Directory.Exists("res/rep");
            Directory.CreateDirectory("res/rep");
            try
            {
                Assert.DoesNotContain(names, File.Exists);
                run();
            }
            finally
            {
                foreach (var n in names)
                    File.Delete(n);
                if (made)
                    Directory.Delete("res/rep");
            }
        }

        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "report016_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            return dir;
        }

        /// <summary>A Word template holding one paragraph per line.</summary>
        private static void Template(string path, params string[] lines)
        {
            using (var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var body = new W.Body();
                foreach (var l in lines)
                    body.AppendChild(new W.Paragraph(new W.Run(new W.Text(l))));
                body.AppendChild(new W.SectionProperties());
                doc.AddMainDocumentPart().Document = new W.Document(body);
                doc.MainDocumentPart.Document.Save();
            }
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
        public void SaveAsPdf_FillsTheTemplateWithTheModelsBuildingInfo()
        {
            string dir = NewDir();
            // Empty is no bridge wizard: ReportHistra takes RawTemplateAV and SaveAs GetDictionaryAV.
            var model = new Model(WizardEnum.Empty);
            // The AV dictionary reads the last spectral response: the program rebuilds the four
            // NTC2018 spectra (SLO, SLD, SLV, SLC) from the model properties.
            model.Collections.CheckSpectralResponseDefinition();
            Assert.Equal(4, model.Collections.SpectralResponses.Count);
            model.Collections.ModelProperty.BuildingInfo.Name = "Ponte Vecchio";
            model.Collections.ModelProperty.BuildingInfo.City = "Firenze";
            string docx = Path.Combine(dir, "relazione.docx"), pdf = Path.Combine(dir, "relazione.pdf");
            WithTemplateFolder(() =>
            {
                Template(TemplateAV, "Relazione di <$BuildingInfoName$>, <$BuildingInfoCity$>");
                new global::ReportLibrary.ReportManager().SaveAs(model, docx, new List<ReportTableEnum> { ReportTableEnum.PDF });
            });
            // PDF alone: no Word file is written.
            Assert.False(File.Exists(docx));
            Assert.Equal("%PDF-", Encoding.ASCII.GetString(File.ReadAllBytes(pdf).Take(5).ToArray()));
            using (var reader = new PP.PdfReader(pdf))
            {
                Assert.Equal(1, reader.NumberOfPages);
                Assert.Contains(ShowText("Relazione di Ponte Vecchio, Firenze"), Latin1(reader.GetPageContent(1)).Split('\n'));
            }
        }

        [Fact]
        public void SaveAs_DeletesTheOldFileFirst_ThenAMissingTemplateThrowsAndNoPdfIsWritten()
        {
            string dir = NewDir();
            var model = new Model(WizardEnum.Empty);
            model.Collections.CheckSpectralResponseDefinition();
            string docx = Path.Combine(dir, "relazione.docx");
            File.WriteAllText(docx, "old report");
            // ReportBase.Load reads the template: a missing file throws, and SaveAs does not catch it.
            var ex = Assert.Throws<FileNotFoundException>(() => WithTemplateFolder(() =>
                new global::ReportLibrary.ReportManager().SaveAs(model, docx, new List<ReportTableEnum> { ReportTableEnum.PDF })));
            Assert.EndsWith("RawTemplateAV.docx", ex.FileName);
            Assert.False(File.Exists(docx));
            Assert.False(File.Exists(Path.ChangeExtension(docx, "pdf")));
        }
    }
}
