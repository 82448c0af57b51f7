/*
 * Builds a report from a model and writes it as Word and/or PDF. SaveAs stores the model, fills
 * the string dictionary _dict, deletes any existing file at the target path and picks an output
 * type. It then hands the model, itself and the selected tables to ReportHistra, which parses and
 * saves. The dictionary depends on the model's wizard: for RailBridge2 it holds SYMEDOR tags read
 * from the static bridge wizard, and otherwise it holds building, seismic, soil and license
 * fields. Progress and ProgressMax let callers follow the work through OnProgress and
 * OnProgressMax.
 */
using ModelLibrary;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBModelManager;
using System.Windows;
using Objects.Analyses;
using Objects.Material;
using Objects.ModelProperty;
using Objects.ElementStates;
using ModelLibrary.Wizard.Bridge;
using Objects.Template;
using ReportBase;


namespace ReportLibrary {
    public class ReportManager {

        #region events

        /// <summary>
        /// Event payload for both progress events; Sender repeats the sender argument, and Value
        /// carries either the current step or the maximum.
        /// </summary>
        public class ProgressEventArgs : EventArgs {
            public object? Sender { get; set; }
            public double Value { get; set; }

        }
        public event ProgressEventHandler? Progress;
        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise the int is widened into the double
        /// Value and handlers run synchronously on the calling thread.
        /// </summary>
        internal virtual void OnProgress(int val) {
            if (Progress != null) {
                ProgressEventArgs e = new ProgressEventArgs() {
                    Sender = this,
                    Value = val
                };

                Progress(this, e);
            }
        }
        /// <summary>
        /// Announces the total number of steps, so a listener can size its progress bar before
        /// Progress values arrive.
        /// </summary>
        public event ProgressEventHandler? ProgressMax;
        protected virtual void OnProgressMax(int val) {
            if (ProgressMax != null) {
                ProgressEventArgs e = new ProgressEventArgs() {
                    Sender = this,
                    Value = val
                };

                ProgressMax(this, e);
            }
        }
        public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

        #endregion
        const string _StartSymb = "<$";
        const string _EndSymb = "$>";
        /// <summary>
        /// Unit suffixes with a leading space, appended to wizard values in the SYMEDOR dictionary,
        /// e.g. Width 30 gives "30 cm".
        /// </summary>
        const string cm = " cm";
        const string  m = " m";
        const string deg = " degree";
        /// <summary>
        /// Set at the start of SaveAs; the GetDictionary methods read it, so they fail if called
        /// before a model is stored.
        /// </summary>
        Model _model;

        /// <summary>
        /// Placeholder name to text value, rebuilt on each SaveAs for the current model.
        /// </summary>
        internal Dictionary<string, string> _dict;


        public void SaveAs(Model model, string FileName, List<ReportTableEnum> tabsSelected) {
            // The model must be stored before GetDictionary runs, because every dictionary builder
            // reads _model.
            _model = model;
            _dict = GetDictionary();
            // A file that cannot be deleted (locked or denied) stops the export here with a
            // message, before any report is built.
            try {
                if (File.Exists(FileName)) File.Delete(FileName);
            }catch(Exception e) {
                ShowError("Error:" + e.Message);
                return;
            }
            // Word is the default; PDF wins when both PDF and Report_WordOutput are selected, so
            // the type only reflects the PDF choice.
            ReportBase.ReportBase.OutputType tableType = ReportBase.ReportBase.OutputType.Word;
            if (tabsSelected.Contains(ReportTableEnum.PDF)) {
                tableType = ReportBase.ReportBase.OutputType.Pdf;
            } else if (tabsSelected.Contains(ReportTableEnum.Report_WordOutput)) {
                tableType = ReportBase.ReportBase.OutputType.Word;
            }
            ReportHistra report = new ReportHistra(model, this, tabsSelected, tableType);
            report.Parse();
            // Either Word option writes the docx and then opens it with the associated
            // application; if the file is missing after saving, an error box is shown instead.
            if (tabsSelected.Contains(ReportTableEnum.Report_Output) ||
                tabsSelected.Contains(ReportTableEnum.Report_WordOutput)) {
                report.SaveWord(FileName);
                if (File.Exists(FileName)) {
                    System.Diagnostics.Process.Start(FileName);
                } else {
                    ShowError("File docx not found in " + FileName, Software.NameHiStrA);
                }
            }
            // The PDF keeps the chosen name with its extension swapped, e.g. Report.docx becomes
            // Report.pdf, and it is written after any Word file.
            if (tabsSelected.Contains(ReportTableEnum.PDF)) {
                report.SavePdf(Path.ChangeExtension(FileName, "pdf"));
            }
        }
        // The WPF dialogs stay out of SaveAs, so it runs where WPF cannot load (Mono).
        static void ShowError(string text) => System.Windows.MessageBox.Show(text);
        /// <summary>
        /// Error dialog with the given caption and an error icon; the one-argument form shows a
        /// plain box.
        /// </summary>
        static void ShowError(string text, string caption) => System.Windows.MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);

       
        private Dictionary<string, string> GetDictionary() {
            Dictionary<string,string> dict;
            // The rail and road bridges and every unlisted wizard use the AV dictionary. Only
            // the masonry bridge (RailBridge2, the SYMEDOR report) uses its own dictionary.
            switch (_model.Wizard) {
                case UtilityLibrary.Tipi.WizardEnum.RailBridge:
                    dict = GetDictionaryAV();
                    break;
                case UtilityLibrary.Tipi.WizardEnum.RoadBridge:
                    dict = GetDictionaryAV();
                    break;
                case UtilityLibrary.Tipi.WizardEnum.RailBridge2:
                    dict = GetDictionarySYMEDOR();
                    break;
                default:
                    dict = GetDictionaryAV();
                    break;
            }
            return dict;
        }
        /// <summary>
        /// Renders a flag as the Italian "si" or "no" used in the report text.
        /// </summary>
        private string ToString(bool val) {
            if (!val) return "no";
            return "si";
        }
        /// <summary>
        /// Every key is added once, so Add never meets a duplicate. Numbers are turned to text with
        /// the current culture's format.
        /// </summary>
        private Dictionary<string, string> GetDictionaryAV() {
            var dict = new Dictionary<string, string>(){
            {"BuildingInfoAddress", _model.Collections.ModelProperty.BuildingInfo.Address },
            {"BuildingInfoCAP", _model.Collections.ModelProperty.BuildingInfo.CAP },
            {"BuildingInfoCity", _model.Collections.ModelProperty.BuildingInfo.City },
            {"BuildingInfoCountry", _model.Collections.ModelProperty.BuildingInfo.Country },
            {"BuildingInfoExistingBuilding", ToString(_model.Collections.ModelProperty.BuildingInfo.ExistingBuilding) }
          };
            dict.Add("BuildingInfoLatitude", _model.Collections.ModelProperty.BuildingInfo.Latitude.ToString());
            dict.Add("BuildingInfoLongitude", _model.Collections.ModelProperty.BuildingInfo.Longitude.ToString());
            dict.Add("BuildingInfoName", _model.Collections.ModelProperty.BuildingInfo.Name);
            dict.Add("BuildingInfoNotes", _model.Collections.ModelProperty.BuildingInfo.Notes);
            dict.Add("BuildingInfoOwner", _model.Collections.ModelProperty.BuildingInfo.Owner);
            dict.Add("BuildingInfoProvince", _model.Collections.ModelProperty.BuildingInfo.Province);
            dict.Add("BuildingInfoQ", _model.Collections.ModelProperty.BuildingInfo.q.ToString());
            dict.Add("BuildingInfoRegion", _model.Collections.ModelProperty.BuildingInfo.Region);
            dict.Add("BuildingInfoRegulation", _model.Collections.ModelProperty.BuildingInfo.RegulationToString);
            dict.Add("BuildingInfoStructureTypology", _model.Collections.ModelProperty.BuildingInfo.StructureTypologyToString);
            // Needs at least one spectral response, since Last throws on an empty collection; Ag,
            // Tr and Pvr come from the last value in that collection.
            var highSpectra = _model.Collections.SpectralResponses.Values.Last();
            dict.Add("BuildingInfoAg", highSpectra.AgToString());
            dict.Add("BuildingInfoTr", highSpectra.TrToString());
            dict.Add("BuildingInfoPvr", highSpectra.PvrToString());
            dict.Add("TipoCostruzione", _model.Collections.ModelProperty.VitaUtile.TipoDiCostruzioneToString);
            dict.Add("ClasseUso", _model.Collections.ModelProperty.VitaUtile.ClasseDiUso.ToString());
            dict.Add("VitaNominale", _model.Collections.ModelProperty.VitaUtile.VitaNominale.ToString());
            dict.Add("CoeffUso", _model.Collections.ModelProperty.VitaUtile.CoefficienteUso.ToString());
            dict.Add("PeriodoRif", _model.Collections.ModelProperty.VitaUtile.PeriodoDiRiferimento.ToString());
            dict.Add("CatSuolo", _model.Collections.ModelProperty.Soil.CatSuolo.ToString());
            dict.Add("CondTopo", _model.Collections.ModelProperty.Soil.CatTopo.ToString());
            dict.Add("Hpendio", _model.Collections.ModelProperty.Soil.SlopeHeight.ToString());
            dict.Add("Hedificio", _model.Collections.ModelProperty.Soil.SlopeLevel.ToString());
            dict.Add("St", _model.Collections.ModelProperty.Soil.St.ToString());
            dict.Add("BuildingInfoEtaDamping", _model.Collections.ModelProperty.BuildingInfo.EtaDamping.ToString());
            dict.Add("BuildingInfoDamping", _model.Collections.ModelProperty.BuildingInfo.Damping.ToString());

            // Version and license identity are stamped into every AV report alongside the model
            // data.
            dict.Add("SoftwareVersion", Software.ReadInstalledVersion());
            dict.Add("LicenseUser", UtilityLibrary.Ordering.UserName);
            dict.Add("LicenseID", UtilityLibrary.Ordering.IdUser.ToString());

            return dict;
        }

        /// <summary>
        /// Reads the bridge definition from the static Model.wizardBridge, not from _model; _model
        /// supplies only templates and analysis results.
        /// </summary>
        private Dictionary<string, string> GetDictionarySYMEDOR() {
            Dictionary<string, string> dictSYMEDOR = new();
            var wizSYMEDOR = Model.wizardBridge.GetBridgeDefinition();

            //tag of tab Tipologia destinata
            dictSYMEDOR.Add("Tag1.1.1", wizSYMEDOR.LineaName);
            dictSYMEDOR.Add("Tag1.1.2", wizSYMEDOR.Chilometrica);
            dictSYMEDOR.Add("Tag1.1.3", wizSYMEDOR.SedeTechnica);
            // Any non-zero Rilievo is reported as "Si", and zero as "No".
            dictSYMEDOR.Add("Tag1.1.4", wizSYMEDOR.Rilievo != 0 ? "Si" : "No");
            dictSYMEDOR.Add("Tag1.1.5", wizSYMEDOR.OperatoreName);
            dictSYMEDOR.Add("Tag1.1.6", wizSYMEDOR.DataCalcolo);

            //tag of tab modello geometrico
            dictSYMEDOR.Add("Tag1.2.1", (wizSYMEDOR.Tipologia == 0) ? "Ponte in muratura o in pietra" : "Ponte ibrido con pile, spalle e timpani in muratura o in pietra e volte in calcestruzzo non armato o debolmente armato");
            dictSYMEDOR.Add("Tag1.2.2", wizSYMEDOR.Width + cm);
            dictSYMEDOR.Add("Tag1.2.3", wizSYMEDOR.Freccia + cm);
            dictSYMEDOR.Add("Tag1.2.4", wizSYMEDOR.Zlevel + cm);
            dictSYMEDOR.Add("Tag1.2.5", wizSYMEDOR.NumberBinaries.ToString());
            // Span lengths are divided by 100 and labelled in metres here, while Tag6.1.2 prints
            // LengthLuceR undivided.
            dictSYMEDOR.Add("Tag1.2.6", (wizSYMEDOR.LengthLuceR / 100).ToString() + m);
            dictSYMEDOR.Add("Tag1.2.7", (wizSYMEDOR.LengthLuceO / 100).ToString() + m);
            dictSYMEDOR.Add("Tag1.2.8", wizSYMEDOR.InclinationAngle + deg);

            // The "d" tags invert the checkbox: a checked box yields "No " (with a trailing space)
            // and an unchecked one yields "Si".
            dictSYMEDOR.Add("Tag1.2.6d", wizSYMEDOR.IsCheckBoxLuceR ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.2.7d", wizSYMEDOR.IsCheckBoxLuceO ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.2.8d", wizSYMEDOR.IsCheckBoxAngolo ? "No " : "Si");


            //tag of tab interasse
            dictSYMEDOR.Add("Tag1.3.1", wizSYMEDOR.Slope + "%");
            dictSYMEDOR.Add("Tag1.3.2", wizSYMEDOR.Nl + cm);
            dictSYMEDOR.Add("Tag1.3.3", wizSYMEDOR.Width2 + cm);
            dictSYMEDOR.Add("Tag1.3.4", wizSYMEDOR.ThicknessBallast + cm);

            dictSYMEDOR.Add("Tag1.3.1d", wizSYMEDOR.IsChkBoxPendenza ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.3.2d", wizSYMEDOR.IsChkBoxMeshL ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.3.3d", wizSYMEDOR.IsWidthTopPileCustom ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.3.4d", wizSYMEDOR.IsChkBoxThickBallast ? "No " : "Si");


            //tag of tab muratura sinistra
            dictSYMEDOR.Add("Tag1.4.1", wizSYMEDOR.MasonryBridgeWalls[0].Width + cm);
            dictSYMEDOR.Add("Tag1.4.2", wizSYMEDOR.MasonryBridgeWalls[0].Height + cm);
            // A material key that is not among the templates is reported as "Default" instead of
            // throwing.
            if (_model.Collections.Templates.ContainsKey(wizSYMEDOR.MasonryBridgeWalls[0].MaterialKey)) {
                dictSYMEDOR.Add("Tag1.4.3", _model.Collections.Templates[wizSYMEDOR.MasonryBridgeWalls[0].MaterialKey].Name);
            } else dictSYMEDOR.Add("Tag1.4.3", "Default");
            dictSYMEDOR.Add("Tag1.4.4", wizSYMEDOR.MasonryBridgeWalls[0].AsLoad ? "si " : "no");


            dictSYMEDOR.Add("Tag1.4.1d", wizSYMEDOR.IsChkBoxLbL ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.4.2d", wizSYMEDOR.IsChkBoxAL ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.4.3d", wizSYMEDOR.IsChkBoxML ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.4.4d", wizSYMEDOR.IsCheckBoxWallLasLoad ? "No " : "Si");

            //tag of tab muratura destra
            dictSYMEDOR.Add("Tag1.5.1", wizSYMEDOR.MasonryBridgeWalls[1].Width + cm);
            dictSYMEDOR.Add("Tag1.5.2", wizSYMEDOR.MasonryBridgeWalls[1].Height + cm);
            if (_model.Collections.Templates.ContainsKey(wizSYMEDOR.MasonryBridgeWalls[1].MaterialKey)) {
                dictSYMEDOR.Add("Tag1.5.3", _model.Collections.Templates[wizSYMEDOR.MasonryBridgeWalls[1].MaterialKey].Name);
            } else dictSYMEDOR.Add("Tag1.5.3", "Default");
            dictSYMEDOR.Add("Tag1.5.4", wizSYMEDOR.MasonryBridgeWalls[1].AsLoad ? "si " : "no");


            dictSYMEDOR.Add("Tag1.5.1d", wizSYMEDOR.IsChkBoxLbR ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.5.2d", wizSYMEDOR.IsChkBoxAR ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.5.3d", wizSYMEDOR.IsChkBoxMR ? "No " : "Si");
            dictSYMEDOR.Add("Tag1.5.4d", wizSYMEDOR.IsCheckBoxWallRasLoad ? "No " : "Si");

            
            //tag of carichi mobili ferroviari
            dictSYMEDOR.Add("Tag1.7.1", _model.Collections.Templates[wizSYMEDOR.VehicleLoad].Name);
            dictSYMEDOR.Add("Tag1.7.2", wizSYMEDOR.IsVehicleLoad ? "Si " : "No");
            dictSYMEDOR.Add("Tag1.7.3", wizSYMEDOR.NumVehicles.ToString());
            
            // freq stays 0 unless a modal analysis has been executed and Mode lies between 1 and
            // the last step of its first state. For example, Mode 3 with last step 10 reads the
            // frequency of mode 3.
            int numMode = wizSYMEDOR.Mode;
            float freq=0;
            if (_model.Collections.GetModalAnalysesExecuted().Count > 0) {
                Analysis analysis = _model.Collections.GetModalAnalysesExecuted().First().Value;
                var lastStep = analysis.States.First().Value.Step;
                if (numMode > 0 && numMode <= lastStep) {

                    DBModelManager.dbOutputManager.GetModalValues(analysis.Key, numMode, out ModalValues modal);
                    freq = Convert.ToSingle(modal.Fn);
                }
            }
            string errorCoefficientDrift;
            // B, Hb and HtotB come from no written form of GetDynamicCoefficient: they stay 0.
            float B = 0, Hb = 0, HtotB = 0;

            // freq is passed by ref, so the value later written to Tag6.1.6 is the one left after
            // this call. The error text goes into both Tag4.2.phiRErr and Tag6.1.7.
            var phiR=wizSYMEDOR.GetDynamicCoefficient(ref freq,out errorCoefficientDrift, out _, out _, out _, out _, out _, out _, out _, out _);
            // phiR is printed with three decimals, e.g. 1.23456 becomes "1.235".
            dictSYMEDOR.Add("Tag4.2.phiR", phiR.ToString("0.000"));
            dictSYMEDOR.Add("Tag4.2.phiRErr", errorCoefficientDrift);

            // The last wizard data entry must be a BackFill, and both layer templates must be
            // MasonryMaterial; otherwise the as casts give null and the next reads throw.
            var fill = Model.wizardBridge.DataList.Last() as BackFill;
            var layer2 = _model.Collections.Templates[fill.MaterialLayer2Key] as MasonryMaterial;
            var layer3 = _model.Collections.Templates[fill.MaterialLayer3Key] as MasonryMaterial;
            // The layer w values are multiplied by 1,000,000 before printing.
            dictSYMEDOR.Add("Tag5.1.1", (layer2.w * 1_000_000).ToString());
            dictSYMEDOR.Add("Tag5.1.2", wizSYMEDOR.ThicknessBallast.ToString());
            dictSYMEDOR.Add("Tag5.1.3", (layer3.w * 1_000_000).ToString());
            dictSYMEDOR.Add("Tag5.1.4", wizSYMEDOR.VehicleLoads[wizSYMEDOR.VehicleLoad].ToString());
            // Velocity is multiplied by 3.6 before printing, e.g. 50 becomes 180.
            dictSYMEDOR.Add("Tag5.1.5", (wizSYMEDOR.Velocity*3.6).ToString());
            dictSYMEDOR.Add("Tag6.1.1", Model.wizardBridge.CountSpan().ToString());
            dictSYMEDOR.Add("Tag6.1.2", wizSYMEDOR.LengthLuceR.ToString());
            dictSYMEDOR.Add("Tag6.1.3", HtotB.ToString());
            dictSYMEDOR.Add("Tag6.1.4", Hb.ToString("0.00"));
            dictSYMEDOR.Add("Tag6.1.5", B.ToString("0.00"));
            dictSYMEDOR.Add("Tag6.1.6", freq.ToString());
            dictSYMEDOR.Add("Tag6.1.7", errorCoefficientDrift);
            dictSYMEDOR.Add("image_Intro_bridge", "figura1.1: Vista globale del ponte");
            return dictSYMEDOR;
        }
    }
}
