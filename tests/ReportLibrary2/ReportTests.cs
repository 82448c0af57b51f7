using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using EventLoggerAndDebug;
using ModelLibrary;
using Objects.Loads;
using Objects.Material;
using ReportTableEnum = ReportLibrary2.ReportTableEnum;
using UtilityLibrary.Tipi;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Histra.Tests.ReportLibrary2
{
    /// <summary>
    /// The report of ReportLibrary2 (ReportHiStrA on the ReportBase engine), on a small model made
    /// through the model's own classes and a Word template made here. The model singleton is
    /// shared: these tests run one at a time in the "Model" collection.
    /// </summary>
    [Collection("Model")]
    public class ReportTests
    {
        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "report017_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Logger.CreateInstance(Path.Combine(dir, "log.txt"));
            Logger.ShowMessage = false;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            return dir;
        }

        /// <summary>A Word template holding one paragraph per line.</summary>
        private static string Template(string dir, params string[] lines)
        {
            string path = Path.Combine(dir, "template.docx");
            using (var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                var body = new W.Body();
                foreach (var l in lines)
                    body.AppendChild(new W.Paragraph(new W.Run(new W.Text(l))));
                body.AppendChild(new W.SectionProperties());
                main.Document = new W.Document(body);
                main.Document.Save();
            }
            return path;
        }

        /// <summary>ReportHiStrA is internal to ReportLibrary2: it is made as ReportManager makes it.</summary>
        private static global::ReportBase.ReportBase NewReport(Model model, string template, Dictionary<string, object> dict, params ReportTableEnum[] tables)
        {
            Type t = typeof(global::ReportBase.ReportBase).Assembly.GetType("ReportLibrary2.ReportHiStrA", true);
            try
            {
                return (global::ReportBase.ReportBase)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new object[] { model, template, dict, tables.ToList(), Manager(), false, null, -1, false, null }, null);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// The report's ReportManager. Its constructor takes a WPF ResponseControl, which Mono cannot
        /// load even for a null argument, so it is made without it: the tables use only its events.
        /// </summary>
        private static global::ReportLibrary2.ReportManager Manager() =>
            (global::ReportLibrary2.ReportManager)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(global::ReportLibrary2.ReportManager));

        /// <summary>A template shipped beside the program (res/rep, copied by ReportLibrary2's project).</summary>
        private static string Shipped(string folder, string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res", "rep", folder, name);

        /// <summary>A model with a masonry material, a load condition and a damping of 10%.</summary>
        private static Model SmallModel()
        {
            var model = new Model(WizardEnum.Empty);
            Collections c = model.Collections;
            var mat = new MasonryMaterial { Name = "MuraturaTest", Description = "pietra squadrata" };
            c.Templates.Add(1, mat); mat.Key = 1;
            c.LoadConditions.Add(1, new LoadCondition { Id = 1, Name = "Qvariabile", Description = "carico di esercizio" });
            c.ModelProperty.BuildingInfo.Damping = 0.10f;
            return model;
        }

        private static List<W.Table> Tables(string docx, out string text)
        {
            using (var doc = WordprocessingDocument.Open(docx, false))
            {
                var body = doc.MainDocumentPart.Document.Body;
                text = string.Join("\n", body.Elements<W.Paragraph>().Select(p => p.InnerText).Concat(body.Descendants<W.TableCell>().Select(x => x.InnerText)));
                return body.Elements<W.Table>().Select(x => (W.Table)x.CloneNode(true)).ToList();
            }
        }

        [Fact]
        public void ReportOfAModel_IsWrittenAsWordAndPdf_AndHoldsTheModelsData()
        {
            string dir = NewDir();
            Model model = SmallModel();
            string template = Template(dir,
                "Relazione di <$BuildingInfoName$>",
                "<$if MATERIALI$>",
                "<$TableMaterialBaseValues$>",
                "<$endif$>",
                "<$TableCondizionidicarico$>",
                "<$TableSmorzamento$>",
                "<$if CARICHI$>",
                "sezione carichi",
                "<$endif$>");
            var dict = new Dictionary<string, object> { { "BuildingInfoName", "Ponte Vecchio" } };
            var report = NewReport(model, template, dict, ReportTableEnum.MasonryMaterialsFlex);
            report.Parse();
            string docx = Path.Combine(dir, "report.docx"), pdf = Path.Combine(dir, "report.pdf");
            report.SaveWord(docx);
            report.SavePdf(pdf);

            // Word opens what the schema allows: the document must validate.
            using (var doc = WordprocessingDocument.Open(docx, false))
                Assert.Empty(new DocumentFormat.OpenXml.Validation.OpenXmlValidator().Validate(doc).Select(e => e.Path?.XPath + ": " + e.Description));
            var tables = Tables(docx, out string text);
            Assert.Contains("Relazione di Ponte Vecchio", text);
            Assert.DoesNotContain("<$", text);
            // MATERIALI holds: a masonry material is there and its table is chosen; CARICHI does
            // not: no load table is chosen.
            Assert.DoesNotContain("sezione carichi", text);
            Assert.Equal(3, tables.Count);
            Assert.Contains("MuraturaTest", tables[0].InnerText);
            Assert.Contains("pietra squadrata", tables[0].InnerText);
            Assert.Contains("Qvariabile", tables[1].InnerText);
            // Damping 0.10 in a "%" column (factor 1, three decimals) prints 0.1; eta =
            // sqrt(10 / (5 + 10)) = 0.8165 in a column without unit, printed as stored.
            var dampRow = tables[2].Elements<W.TableRow>().Last().Elements<W.TableCell>().Select(x => x.InnerText).ToList();
            Assert.Equal("0.1", dampRow[0]);
            Assert.StartsWith("0.816", dampRow[1]);

            byte[] head = File.ReadAllBytes(pdf).Take(5).ToArray();
            Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(head));
            using (var reader = new iTextSharp.text.pdf.PdfReader(pdf))
                Assert.True(reader.NumberOfPages >= 1);
        }

        [Fact]
        public void TableHeader_SpansOverColumnsAndRows_AsTheTableSays()
        {
            string dir = NewDir();
            Model model = SmallModel();
            var report = NewReport(model, Template(dir, "<$TableMaterialBaseValues$>"), new Dictionary<string, object>());
            report.Parse();
            string docx = Path.Combine(dir, "report.docx");
            report.SaveWord(docx);
            W.Table t = Tables(docx, out _).Single();
            var rows = t.Elements<W.TableRow>().ToList();
            // First header row: eight headings spanning two rows, then "Coefficienti Correttivi"
            // over the nine flag columns: 8 + 1 cells on a grid of 17.
            var first = rows[0].Elements<W.TableCell>().ToList();
            Assert.Equal(9, first.Count);
            Assert.Equal("Coefficienti Correttivi", first[8].InnerText);
            Assert.Equal(9, first[8].TableCellProperties.GridSpan.Val.Value);
            Assert.Equal(W.MergedCellValues.Restart, first[0].TableCellProperties.VerticalMerge.Val.Value);
            // Second header row: the eight merged cells continue, then the nine flags.
            var second = rows[1].Elements<W.TableCell>().ToList();
            Assert.Equal(17, second.Count);
            Assert.Null(second[0].TableCellProperties.VerticalMerge.Val);
            Assert.Equal("MB", second[8].InnerText);
            Assert.Equal(17, t.GetFirstChild<W.TableGrid>().Elements<W.GridColumn>().Count());
        }

        [Fact]
        public void ReportWithNothingToReport_WritesNoTable_AndAMergerWithoutReportsRefuses()
        {
            string dir = NewDir();
            // No masonry material: MATERIALI fails and TableMaterialBaseValues gives null.
            var model = new Model(WizardEnum.Empty);
            var report = NewReport(model, Template(dir, "<$if MATERIALI$>", "<$TableMaterialBaseValues$>", "<$endif$>", "<$TableMaterialDesignValues$>"),
                                   new Dictionary<string, object>(), ReportTableEnum.MasonryMaterialsFlex);
            report.Parse();
            string docx = Path.Combine(dir, "empty.docx");
            report.SaveWord(docx);
            Assert.Empty(Tables(docx, out _));

            // ReportManager.SaveAs saves through its merger whatever was appended; with no
            // template found nothing was, and the save throws, which SaveAs shows as a warning.
            using (var merger = new global::ReportBase.ReportMerger())
            {
                var ex = Assert.Throws<InvalidOperationException>(() => merger.SaveWord(Path.Combine(dir, "none.docx")));
                Assert.Contains("Nothing to report", ex.Message);
            }
            Assert.False(File.Exists(Path.Combine(dir, "none.docx")));
        }

        [Fact]
        public void FigureOfTheReport_IsPlacedFromTheReportImagesFolder_WithItsCaption()
        {
            string dir = NewDir();
            Model model = SmallModel();
            // ImageSPECTRAFIGURES reads spectrumgraph.png from the model's report images folder.
            string images = Model.GetImagesReportDir();
            Directory.CreateDirectory(images);
            // ImagesCapacityCurves (chapter 9) and ImagesVulnerabilityCurves (10) place the charts
            // the main window lists on the model, numbered in their chapter.
            model.ImageCapacityCurvesInfo = new List<Objects.Others.ImageInfo> { new Objects.Others.ImageInfo { filePath = images + "capacityCurve_Push.png", Caption = "Curva di capacità - Push" } };
            model.ImageVulnerabilityCurvesInfo = new List<Objects.Others.ImageInfo> { new Objects.Others.ImageInfo { filePath = images + "vulnerabilityCurve_Push.png", Caption = "Stima di vulnerabilità - Push" } };
            foreach (string png in new[] { "spectrumgraph.png", "capacityCurve_Push.png", "vulnerabilityCurve_Push.png" })
                using (var bmp = new System.Drawing.Bitmap(60, 30))
                    bmp.Save(images + png, System.Drawing.Imaging.ImageFormat.Png);
            var report = NewReport(model, Template(dir, "<$ImageSPECTRAFIGURES$>", "<$ImageFuso$>", "<$ImagesCapacityCurves$>", "<$ImagesVulnerabilityCurves$>"), new Dictionary<string, object>());
            report.Parse();
            string docx = Path.Combine(dir, "fig.docx"), pdf = Path.Combine(dir, "fig.pdf");
            report.SaveWord(docx);
            report.SavePdf(pdf);
            using (var doc = WordprocessingDocument.Open(docx, false))
            {
                Assert.Empty(new DocumentFormat.OpenXml.Validation.OpenXmlValidator().Validate(doc).Select(e => e.Path?.XPath + ": " + e.Description));
                // Three pictures: fusograph.png is missing, so ImageFuso gives nothing.
                Assert.Equal(3, doc.MainDocumentPart.ImageParts.Count());
                Assert.Equal(3, doc.MainDocumentPart.Document.Body.Descendants<W.Drawing>().Count());
                foreach (string caption in new[] { "Figura 5.2 - Spettri di progetto adottati", "Figura 9.1 - Curva di capacità - Push", "Figura 10.1 - Stima di vulnerabilità - Push" })
                    Assert.Contains(caption, doc.MainDocumentPart.Document.Body.InnerText);
            }
            using (var reader = new iTextSharp.text.pdf.PdfReader(pdf))
                // A picture is drawn on the page as an XObject: "/ImgN Do".
                Assert.Contains(" Do", System.Text.Encoding.ASCII.GetString(reader.GetPageContent(1)));
            foreach (string png in new[] { "spectrumgraph.png", "capacityCurve_Push.png", "vulnerabilityCurve_Push.png" })
                File.Delete(images + png);
        }

        [Fact]
        public void ReportWithNodesAndAnAnalysis_GoesThroughTheManagersProgress_AndHoldsThem()
        {
            string dir = NewDir();
            Model model = SmallModel();
            Collections c = model.Collections;
            foreach (var p in new[] { new Microsoft.Xna.Framework.Vector3(0, 0, 0), new Microsoft.Xna.Framework.Vector3(250, 0, 0), new Microsoft.Xna.Framework.Vector3(250, 0, 120) })
                ModelManagement.GeometryElementsOperations.NodeOperations.AddNodeInModelAtPoint(ref c, p);
            var analysis = new Objects.Analyses.Analysis { Key = 1, Name = "PushoverX", Description = "spinta in X" };
            analysis.States.Add(1, new Objects.Analyses.AnalysisState());
            c.Analyses.Add(analysis.Key, analysis);
            // The node and analysis tables report progress through the report's ReportManager.
            var manager = Manager();
            var percents = new List<string>();
            manager.Progress += (s, e) => percents.Add(e.Text);
            Type t = typeof(global::ReportBase.ReportBase).Assembly.GetType("ReportLibrary2.ReportHiStrA", true);
            var report = (global::ReportBase.ReportBase)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { model, Template(dir, "<$TablesElements$>", "<$TablesAnalysis$>"), new Dictionary<string, object>(),
                               new List<ReportTableEnum> { ReportTableEnum.Nodes, ReportTableEnum.AnalysisDefinition }, manager, false, null, -1, false, null }, null);
            report.Parse();
            string docx = Path.Combine(dir, "nodes.docx");
            report.SaveWord(docx);
            var tables = Tables(docx, out string text);
            Assert.Equal(2, tables.Count);
            // Nodes in three side-by-side blocks of Id, X, Y, Z (kN-cm set, lengths in cm): the
            // three nodes fill one row.
            var nodeRow = tables[0].Elements<W.TableRow>().Last().Elements<W.TableCell>().Select(x => x.InnerText);
            Assert.Equal(new[] { "1", "0", "0", "0", "2", "250", "0", "0", "3", "250", "0", "120" }, nodeRow);
            var anRow = tables[1].Elements<W.TableRow>().Last().Elements<W.TableCell>().Select(x => x.InnerText).ToList();
            Assert.Equal("PushoverX", anRow[0]);
            Assert.Equal("spinta in X", anRow[1]);
            // Each table's bar starts at 0% and ends at 100%: 3 nodes, then 1 analysis.
            Assert.Equal(new[] { "0%", "33%", "66%", "100%", "0%", "100%" }, percents);
        }

        [Fact]
        public void SteelMaterialsTable_ListsEachSteelWithTheParametersOfItsLaw()
        {
            string dir = NewDir();
            Model model = SmallModel();
            var steel = new SteelMaterial { Key = 2, Name = "B450C", SteelType = SteelTypeEnum.Steel01 };
            model.Collections.Templates.Add(steel.Key, steel);
            var report = NewReport(model, Template(dir, "<$TablesMaterials$>"), new Dictionary<string, object>(), ReportTableEnum.SteelMaterials);
            report.Parse();
            string docx = Path.Combine(dir, "steel.docx");
            report.SaveWord(docx);
            var row = Tables(docx, out _).Single().Elements<W.TableRow>().Last().Elements<W.TableCell>().Select(x => x.InnerText).ToList();
            // 19 columns: name, law, W, E, traction (4), compression (4), R, cR1, cR2, a1..a4; a
            // Steel01 law has no ultimate strain, unload, R, cR1 or cR2.
            Assert.Equal(19, row.Count);
            Assert.Equal("B450C", row[0]);
            Assert.Equal("Steel01", row[1]);
            Assert.All(new[] { 6, 7, 12, 13, 14 }, i => Assert.Equal("-", row[i]));
        }

        [Fact]
        public void ShippedInputTemplate_ListsTheSlidingGeotechnicalAndElasticMaterials()
        {
            string dir = NewDir();
            Model model = SmallModel();
            var elastic = new ElasticIsotropicMaterial { Key = 3, Name = "Calcestruzzo" };   // E 21000, nu 0.2: G 8750
            model.Collections.Templates.Add(elastic.Key, elastic);
            model.Collections.Templates.Add(4, new GeotecnicalMaterial { Key = 4, Name = "Argilla" });
            var report = NewReport(model, Shipped("AV", "input.docx"), new Dictionary<string, object>(),
                ReportTableEnum.MasonryMaterialsSliding, ReportTableEnum.GeotecnicalMaterials, ReportTableEnum.ElasticMaterials);
            report.Parse();
            string docx = Path.Combine(dir, "input.docx");
            report.SaveWord(docx);
            // Each table gives a unit set to every column (fewer made them throw), in TablesMaterials' order.
            var tables = Tables(docx, out _);
            Assert.Equal(3, tables.Count);
            Assert.Contains("MuraturaTest", tables[0].InnerText);
            Assert.Contains("Argilla", tables[1].InnerText);
            var row = tables[2].Elements<W.TableRow>().Last().Elements<W.TableCell>().Select(x => x.InnerText).ToList();
            Assert.Equal("Calcestruzzo", row[0]);
            Assert.Equal(21000 / 8750.0, double.Parse(row[2], CultureInfo.InvariantCulture) / double.Parse(row[3], CultureInfo.InvariantCulture), 3);
        }

        [Fact]
        public void ShippedChaptersOfTheGeneralReport_HoldTheModelsDataInChapterOrder()
        {
            string dir = NewDir();
            Model model = SmallModel();
            model.Collections.CheckSpectralResponseDefinition();
            model.Collections.ModelProperty.BuildingInfo.Name = "Ponte Vecchio";
            // The manager's dictionary, as its constructor makes it for a model that is no bridge.
            var manager = Manager();
            typeof(global::ReportLibrary2.ReportManager).GetField("_model", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, model);
            var dict = (Dictionary<string, object>)typeof(global::ReportLibrary2.ReportManager).GetMethod("GetDictionary", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null);
            string docx = Path.Combine(dir, "general.docx");
            using (var merger = new global::ReportBase.ReportMerger())
            {
                foreach (string chapter in new[] { "summary", "01", "02", "03", "04", "05", "06", "07", "08", "09", "10" })
                {
                    var report = NewReport(model, Shipped("AV", chapter + ".docx"), dict);
                    report.Parse();
                    merger.AppendReport(report);
                }
                merger.SaveWord(docx);
            }
            Tables(docx, out string text);
            Assert.Contains("Ponte Vecchio", text);
            Assert.Contains("DM. 17.01.2018", text);
            // each table once, chapter after chapter: materials (3), nominal life (4), seismic
            // action (5), load conditions (6), modes (8), then the assessment (9, 10)
            using (var doc = WordprocessingDocument.Open(docx, false))
                Assert.Equal(new[] { "Parametri medi elementi in muratura", "Parametri di progetto elementi in muratura per analisi non lineari",
                                     "Tipologia struttura", "Zona sismica", "Caratterizzazione suolo", "Smorzamento", "Parametri spettrali di riferimento",
                                     "Condizioni di carico", "Modi e frequenze", "Dati generali Stime di vulnerabilità", "Stima di vulnerabilità - Verifica di spostamento",
                                     "Stima di vulnerabilità - Verifica delle PGA", "Stima di vulnerabilità - Verifica in termini di forza" },
                             doc.MainDocumentPart.Document.Body.Elements<W.Table>().Select(t => t.PreviousSibling().InnerText));
        }

        [Fact]
        public void BridgeWithNeitherBackfillNorElevations_GetsTheBallastOfItsDefinition()
        {
            NewDir();
            var model = new Model(WizardEnum.RoadBridge);
            model.Collections.CheckSpectralResponseDefinition();
            var wizard = Model.wizardBridge;
            wizard.Init(model.Collections.Templates, WizardEnum.RoadBridge);
            // the wizard data ends at the right abutment, with no backfill or elevations after it
            wizard.DataList.RemoveAt(wizard.DataList.Count - 1);
            // The manager's dictionary, as its constructor makes it for a bridge.
            var manager = Manager();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(global::ReportLibrary2.ReportManager).GetField("_model", flags).SetValue(manager, model);
            typeof(global::ReportLibrary2.ReportManager).GetField("wizard", flags).SetValue(manager, wizard);
            typeof(global::ReportLibrary2.ReportManager).GetField("_definition", flags).SetValue(manager, wizard.GetBridgeDefinition());
            var dict = (Dictionary<string, object>)typeof(global::ReportLibrary2.ReportManager).GetMethod("GetDictionary", flags).Invoke(manager, null);
            Assert.Equal(global::UtilityLibrary.Units.UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_cm_s_deg)
                         .ConvertFromBase(wizard.GetBridgeDefinition().ThicknessBallast, DimensionalFigureEnum.Len).ToString(), dict["thmass"]);
        }

        [Fact]
        public void AcademyPdf_CarriesTheWatermarkOnEveryPage()
        {
            string dir = NewDir();
            var report = NewReport(SmallModel(), Template(dir, "<$TableMaterialBaseValues$>", "<$TableCondizionidicarico$>"), new Dictionary<string, object>());
            string src = Path.Combine(dir, "r_tmp.pdf"), dst = Path.Combine(dir, "r.pdf");
            report.Parse();
            report.SavePdf(src);
            new global::ReportBase.WaterMarkManager().Run("Versione Academy", src, dst);
            using (var a = new iTextSharp.text.pdf.PdfReader(src))
            using (var b = new iTextSharp.text.pdf.PdfReader(dst))
            {
                Assert.Equal(a.NumberOfPages, b.NumberOfPages);
                for (int p = 1; p <= b.NumberOfPages; p++)
                    Assert.Contains("Versione Academy", System.Text.Encoding.ASCII.GetString(b.GetPageContent(p)));
            }
        }
    }
}
