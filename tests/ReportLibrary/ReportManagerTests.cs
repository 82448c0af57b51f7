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

        [Fact]
        public void SaveAsPdf_PlacesTheModelsPictures_ThatImageCaptureSavesFromTheDrawersDevice()
        {
            string dir = NewDir();
            var model = new Model(WizardEnum.Empty) { PathSessionDir = dir };
            model.Collections.CheckSpectralResponseDefinition();
            // The device and camera the model control hands the drawer, its view 400 x 300.
            var dev = new Microsoft.Xna.Framework.Graphics.GraphicsDevice(Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter,
                Microsoft.Xna.Framework.Graphics.GraphicsProfile.HiDef, new Microsoft.Xna.Framework.Graphics.PresentationParameters { BackBufferWidth = 400, BackBufferHeight = 300 });
            ModelManagement.ModelDrawer.Dev = dev;
            ModelManagement.ModelDrawer.Camera = new global::XNALibrary.UIDeviceControl.Camera(dev, dev.Viewport, ViewDirectionEnum.View3D);
            // ReportHistra reads res/rep/RawTemplateAV.docx from the working directory: here a
            // template holding <$ImagesModel$>, whose pictures ImageCapture saves as the report runs.
            Directory.CreateDirectory(Path.Combine(dir, "res", "rep"));
            using (var doc = WordprocessingDocument.Create(Path.Combine(dir, "res", "rep", "RawTemplateAV.docx"), DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("<$ImagesModel$>"))), new W.SectionProperties()));
                doc.MainDocumentPart.Document.Save();
            }
            string cwd = Environment.CurrentDirectory, pdf = Path.Combine(dir, "relazione.pdf");
            try
            {
                Environment.CurrentDirectory = dir;
                new global::ReportLibrary.ReportManager().SaveAs(model, Path.Combine(dir, "relazione.docx"), new List<ReportTableEnum> { ReportTableEnum.PDF });
            }
            finally { Environment.CurrentDirectory = cwd; }
            // Four views (YZ, XZ, XY, 3D), each a real PNG of the view's size, each placed in the PDF.
            using (var png = System.Drawing.Image.FromFile(Model.GetImagesReportDir() + "Model_View3D.png"))
                Assert.Equal(new System.Drawing.Size(400, 300), png.Size);
            using (var reader = new PP.PdfReader(pdf))
                // a picture is drawn on a page as an XObject: "/ImgN Do"
                Assert.Equal(4, Enumerable.Range(1, reader.NumberOfPages).Sum(p => System.Text.RegularExpressions.Regex.Matches(Latin1(reader.GetPageContent(p)), " Do\\b").Count));
        }
    }
}
