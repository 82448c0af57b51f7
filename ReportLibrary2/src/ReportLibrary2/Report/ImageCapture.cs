/*
 * Captures PNG snapshots of the model view for the report. The batch methods build ImageInfo
 * entries (caption, file path, size) for each analysis state or step, response type and view
 * direction, and pass each one to SaveImage. SaveImage writes the shared ModelDrawer settings
 * (response type, scale factors, camera), redraws the control and saves the frame with
 * ImageOperations.Save. The vehicle-load method also sets the drawer's load condition, scheme and
 * vehicle position before each capture. Several methods store their new list on the model, return
 * that same list, and report progress through ReportManager.OnProgressBar.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using DBModelManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.Loads;
using Objects.Others;
using Objects.SeismicVulnerabilityAssessment;
using Objects.Template;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using Model = ModelLibrary.Model;

namespace ReportLibrary2.Report
{
    public class ImageCapture
    {

        /// <summary>
        /// Re-read from Model.GetImagesReportDir on every access. File names are appended to it
        /// with no separator added, so "Model_XY.png" ends up directly after whatever the directory
        /// string ends with.
        /// </summary>
        private string path { get { return Model.GetImagesReportDir(); } }

        /// <summary>
        /// Camera target for every view. SaveImage fills it from GetCenterModel on the first
        /// capture, and it is kept for the rest of this instance's life.
        /// </summary>
        private Vector3? G;
        private IDEcontrols.userControlModel _ControlXNA;

        private AnalysisState _analysisStatePrev = null;

        public ImageCapture(IDEcontrols.userControlModel ControlXNA)
        {
            _ControlXNA = ControlXNA;
        }



        /// <summary>
        /// Salva le immagini
        /// </summary>
        /// <param name="model"></param>
        /// <param name="infos"></param>
        public void SaveImages(Model model, ref List<ImageInfo> infos, Single ScaleFactorLoad, ResponseTypeEnum responseType = ResponseTypeEnum.DispAndForce, ViewDirectionEnum viewDirection = ViewDirectionEnum.View3D)
        {
            // For each requested image, looks for seismic vulnerability entries with the same
            // analysis key and combination. It captures one image per checked criterion whose key
            // matches info.seismicCriteria.
            foreach (ImageInfo info in infos)
            {
                string pathFile = Model.GetIstance().PathSessionDir + "\\Images\\Report";

                // Used only to build the combination name in the file name.
                Analysis analysis = model.Collections.Analyses[info.analysisState.AnalysisKey];

                
                foreach (var item in model.Collections.SeismicVulnerability.Values)
                {
                    if (item.AnalysisKey == info.analysisState.AnalysisKey && item.Combination == info.analysisState.Combination)
                    {
                        foreach (var criteriaItem in item.SeismicVulnerabilityItems.Values)
                        {
                            // An info with a null seismicCriteria never matches, so no image is
                            // saved for it.
                            if (criteriaItem.IsChecked && info.seismicCriteria != null && criteriaItem.SeismicCriteriaKey == info.seismicCriteria.Key)
                            {
                                info.step = criteriaItem.Step;
                                // The step from the matching criterion goes into the file name, so
                                // different criteria on the same combination give different files.
                                info.filePath = pathFile  + analysis.GetName(model.Collections.LoadCombinations, info.analysisState.Combination).Replace(" ", "_") + "_" + info.step.ToString() + "_" + responseType.ToString() + "_" + viewDirection.ToString() + ".png";
                                SaveImage(model, info.analysisState, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, responseType, viewDirection, false);

                            }

                        }

                    }

                }

            }

        }

        /// <summary>
        /// Salva le imagini relative all'ultima fase delle analisi push over.
        /// </summary>
        /// <param name="model"></param>
        public List<ImageInfo> SaveImageLastStepAnalysis(Model model, Single ScaleFactorLoad, ResponseTypeEnum[] responseType, ViewDirectionEnum[] viewDirection)
        {

            // Filled with one ImageInfo per executed state, response type and view direction, in
            // the nesting order of the loops.
            List<ImageInfo> ReturnValue = new List<ImageInfo>();
            /// Prendo le analisi pushover
            SortedList<int, Analysis> analyses = model.Collections.GetNonLinearStaticAnalysesExecuted();

            // The directory is created before any capture, because ImageOperations.Save writes
            // straight into it.
            if (!Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            foreach (Analysis analysis in analyses.Values)
            {

                foreach (AnalysisState analysisState in analysis.States.Values)
                {
                    // States that were not executed are skipped, since they have no results to
                    // draw.
                    if (analysisState.IsExecuted())
                    {
                        // Recupero nome combinazione
                        string keyName = analysis.GetName(model.Collections.LoadCombinations, analysisState.Combination);
                        // For example, the name "A | B C" gives the file key "A_B_C" and the
                        // caption prefix "Analisi A, B C".
                        string fileKey = keyName.Replace(" | ", "_");
                        fileKey = fileKey.Replace(" ", "_");
                        keyName = "Analisi " + keyName.Replace(" | ", ", ");

                        // Every response type is paired with every view direction. Two types and
                        // three views give six images per state.
                        foreach (var rType in responseType)
                        {
                            foreach (var vDirection in viewDirection)
                            {
                                ImageInfo info = new ImageInfo();
                                info.step = analysisState.Step;
                                info.analysisState = analysisState;
                                info.Caption = keyName + ", step " + info.step.ToString() + ", risposta in termini di " + CustomConverter.getLabelResponse(rType) + ", vista " + CustomConverter.getLabelView(vDirection, true);
                                info.filePath = path + fileKey + "_" + info.step.ToString() + "_" + rType.ToString() + "_" + vDirection.ToString() + ".png";
                                // The state's own Step is used, so each image shows the step the
                                // state carries.
                                SaveImage(model, analysisState, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, rType, vDirection);
                                ReturnValue.Add(info);
                            }

                        }

                    }
                }
            }
            /// Ritorno la lista delle immagini salvate
            return ReturnValue;
        }

        /// <summary>
        /// Salva le immagini dei modi di vibrare delle analisi modali.
        /// </summary>
        /// <param name="model"></param>
        public List<ImageInfo> SaveImageModes(Model model, ReportManager report)
        {
            // Inizializzo lista immagini
            model.ImageModalInfo = new List<ImageInfo>();
            // The list was just assigned to model.ImageModalInfo, so adding to it also fills the
            // model's list.
            List<ImageInfo> ReturnValue = model.ImageModalInfo;

            // Impostazioni visualizzazione mappe
            ResponseTypeEnum[] responseType = { ResponseTypeEnum.CartoonMode };
            // If ViewDirectionList is empty, this array keeps one element, the enum's zero value,
            // so one view per mode is still captured.
            ViewDirectionEnum[] viewDirection = new ViewDirectionEnum[1];
            if (model.ViewDirectionList.Count > 0)
                viewDirection = model.ViewDirectionList.ToArray();

            /// Prendo le analisi modali
            SortedList<int, Analysis> analyses = model.Collections.GetModalAnalysesExecuted();

            // A zero load scale factor is passed to the drawer for every mode image.
            Single ScaleFactorLoad = 0;

            if (!Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }


            foreach (Analysis analysis in analyses.Values)
            {

                foreach (AnalysisState analysisState in analysis.States.Values)
                {
                    if (analysisState.IsExecuted())
                    {
                        // Recupero nome combinazione
                        string keyName = analysis.GetName(model.Collections.LoadCombinations, analysisState.Combination);
                        string fileKey = keyName.Replace(" | ", "_");
                        fileKey = fileKey.Replace(" ", "_");
                        keyName = "Analisi " + keyName.Replace(" | ", ", ");
                        // The progress bar is reset to zero, with this state's Step as its total.
                        int count = 0;
                        report.OnProgressBar(true, count, analysisState.Step);

                        // Step is used here as the number of modes: each value from 1 to Step
                        // gives one capture, labelled "modo i".
                        for (int i = 1; i <= analysisState.Step; i = i + 1)
                        {
                            // A copy is made so the loop never changes the executed state's Step.
                            // Each ImageInfo keeps its own copy, set to its mode number.
                            AnalysisState newAnalysis = new AnalysisState();
                            newAnalysis.CopyFrom(analysisState);

                            newAnalysis.Step = i;
                            ModalValues modalValue = new ModalValues();
                            // Reads the period Tn and frequency Fn of this mode for the caption.
                            // Both are printed with four decimals, for example "T = 0.3125 s".
                            DBModelManager.dbOutputManager.GetModalValues(newAnalysis.Key, newAnalysis.Step, out modalValue);

                            foreach (var rType in responseType)
                            {
                                foreach (var vDirection in viewDirection)
                                {
                                    ImageInfo info = new ImageInfo();
                                    info.step = newAnalysis.Step;
                                    info.analysisState = newAnalysis;
                                    info.Caption = keyName + ", modo " + info.step.ToString() + ", T = " + modalValue.Tn.ToString("F4") + " s, f = " + modalValue.Fn.ToString("F4") + " Hz, vista " + CustomConverter.getLabelView(vDirection, true);
                                    info.filePath = path + fileKey + "_" + info.step.ToString() + "_" + rType.ToString() + "_" + vDirection.ToString() + ".png";
                                    // Passes isExtrude as true, so the drawer switches to the
                                    // extruded view.
                                    SaveImage(model, newAnalysis, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, rType, vDirection, true);
                                    ReturnValue.Add(info);
                                }

                            }
                            // The count is incremented inside the call, so the bar moves from 1 to
                            // Step.
                            report.OnProgressBar(false, count = count + 1, analysisState.Step, "Modo " + i.ToString() + " captured.");
                        }
                    }
                }
            }
            /// Ritorno la lista delle immagini salvate
            return ReturnValue;
        }
        /// <summary>
        /// Salvo l'immagine del modello
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<ImageInfo> SaveImageModel(Model model, ReportManager report)
        {
            // Inizializzo ScaleFactor delle azioni
            Single ScaleFactorLoad = ModelManagement.ModelDrawer.ScaleFactorLoad;

            // Vista
            ViewDirectionEnum[] viewDirection = { ViewDirectionEnum.View3D, ViewDirectionEnum.View3D, ViewDirectionEnum.XY, ViewDirectionEnum.XZ };

            // Inizializzo lista immagini
            model.ImageInfo = new List<ImageInfo>();
            // The same list object is stored on model.ImageInfo and returned.
            List<ImageInfo> ReturnValue = model.ImageInfo;

            // Imposto le tipologie di immagine da esportare
            ResponseTypeEnum[] responseType = { ResponseTypeEnum.None};

            if (!Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            string fileKey = "Model";
            foreach (var rType in responseType)
            {
                int count = 0;
                // The progress bar total is the number of entries in viewDirection, four here.
                report.OnProgressBar(true, count, viewDirection.Count());
                foreach (var vDirection in viewDirection)
                {

                    ImageInfo info = new ImageInfo();
                    // A null step and a null analysis state make SaveImage skip loading analysis
                    // results.
                    info.step = null;
                    info.analysisState = null;
                    info.Caption = "Vista " + CustomConverter.getLabelView(vDirection, true);
                    // For example, the XZ view is written as "Model_XZ.png".
                    info.filePath = path + fileKey + "_" + vDirection.ToString() + ".png";
                    SaveImage(model, null, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, rType, vDirection, true);
                    ReturnValue.Add(info);
                    report.OnProgressBar(false, count = count + 1, viewDirection.Count(), vDirection.ToString() + " captured.");
                }
            }
            
            /// Ritorno la lista delle immagini salvate
            return ReturnValue;
        }

        /// <summary>
        /// Salvo immagini dei carichi veicolari
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<ImageInfo> SaveImageVehicleLoads(Model model, ReportManager report)
        {
            /// Inizializzo lista
            model.ImageVehcleLoadsInfo = new List<ImageInfo>();
            // The returned list is the one just stored on model.ImageVehcleLoadsInfo.
            List<ImageInfo> ReturnValue = model.ImageVehcleLoadsInfo;
            /// Sistemi di carico veicolare
            SortedList<int, LoadCondition> loads = model.Collections.LoadConditions;
            // These are the templates whose purpose is VehicleLoad. Each one is later read back as
            // a Schema.
            SortedList<int, TemplateBase> schemes = model.Collections.GetTemplates(PurposeTypeEnum.VehicleLoad);
            /// Dimensione globale dei carichi veicolari
            var ScaleFactorLoad = 50;

            if (!Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            /// Se ci sono sistemi di carico e schemi di carico (salvo solo quando compaiono entrambi)
            if (loads.Count > 0)
            {
                foreach (var load in loads.Values)
                {
                    string fileKey = load.Name;
                    // The drawer shows only this load condition in the captures that follow.
                    ModelManagement.ModelDrawer.IdLoadConditionView = load.Id;

                    // Images are made only for vehicle load conditions, and only when at least one
                    // vehicle scheme exists.
                    if (load.IsVehicle() && schemes.Count > 0)
                    {
                        foreach (var scheme in schemes.Values)
                        {
                            string schemeSuffix = "_" + scheme.Name;
                            ModelManagement.ModelDrawer.Schema = scheme.Key;
                            var vScheme = (model.Collections.Templates[ModelManagement.ModelDrawer.Schema] as Schema);
                            int count = 0;
                            report.OnProgressBar(true, count, vScheme.NumPositionsDefined);
                            foreach (var vPos in vScheme.Positions.Values)
                            {
                                // Stops after NumPositionsDefined positions, so entries beyond
                                // that count are not captured.
                                if (count == vScheme.NumPositionsDefined)
                                {
                                    break;
                                }
                                string positionSuffix = "_pos_" + vPos.Position.ToString();
                                // Moves the drawn vehicle to this position before the capture.
                                ModelManagement.ModelDrawer.PositionVehicle = vPos.Position;
                                ImageInfo info = new ImageInfo();
                                // The abscissa is divided by 100 for the caption's metre value:
                                // 250 becomes "x = 2.5 m".
                                info.Caption = "Condizione di carico " + load.Name + " - " + scheme.Name + " - pos " + vPos.Position.ToString() + " (x = " + (vPos.Abscissa / 100.0).ToString() + " m)";
                                info.filePath = path + fileKey + schemeSuffix + positionSuffix + ".png";
                                SaveImage(model, null, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, ResponseTypeEnum.None, ViewDirectionEnum.View3D, true);
                                ReturnValue.Add(info);
                                // The scheme's 1-based index in the sorted list appears in the
                                // progress message.
                                report.OnProgressBar(false, count = count + 1, vScheme.NumPositionsDefined, "Scheme " + (schemes.IndexOfKey(scheme.Key) + 1).ToString() + ", pos " + vPos.Position.ToString() + " captured.");
                            }
                        }

                    }
                }
            }
            /// Ritorno la lista delle immagini salvate
            return ReturnValue;
        }

        /// <summary>
        /// Salvo l'immagine
        /// </summary>
        /// <param name="analysisState">null se non si effettua il salvataggio di analisi</param>
        public void SaveImage(Model model, AnalysisState analysisState, string filePath, out double width, out double heigth,  Single ScaleFactorLoad, ResponseTypeEnum responseType = ResponseTypeEnum.DispAndForce, ViewDirectionEnum viewDirection = ViewDirectionEnum.View3D, bool isExtrude = false)
        {
            // Any existing file is removed first, so the saved image always comes from this
            // capture.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // Computed once and then reused, so every view of this instance turns around the same
            // point.
            if (G == null)
            {
                G = model.GetCenterModel();
            }
            /// Preparazione immagine e estrusione parti non estruse
            if (responseType != ResponseTypeEnum.None && analysisState != null)
            {
                // Loading is skipped only when _analysisStatePrev is set and Equals the requested
                // state.
                bool compute = true;
                if ( _analysisStatePrev!= null && _analysisStatePrev.Equals(analysisState))
                    compute = false;

                if (compute)
                    DBModelManager.dbOutputManager.GetObjectStatusRequest(analysisState.Key, analysisState.Combination, analysisState.Step, responseType, false, false);
            }

            if (isExtrude)
            {
                ModelManagement.ModelDrawer.SetViewExtruded(true);
            }


            // Stays zero when no response is drawn, so the model shape is not scaled.
            Single ScaleFactorResponse = 0;
            if (responseType != ResponseTypeEnum.None)
            {

                // These two assignments to ResponseType happen before the map range is read from
                // Patch.
                ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.None;
                ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.CartoonMode;


                // The larger absolute end of the map range. With max 0.04 and min -0.05 it is
                // 0.05.
                Single BarDispMax = Math.Max(Math.Abs(XNALibrary.Geometry.Patch.MapMaxValue), Math.Abs(XNALibrary.Geometry.Patch.MapMinValue));
                Single Width = ModelManagement.ModelDrawer.Dev.Viewport.Width;
                // The peak response is scaled to 20% of the viewport width. A 1000-unit width and
                // a peak of 0.05 give 0.2 * 1000 / 0.05 = 4000. A zero peak gives an infinite
                // float.
                ScaleFactorResponse = 0.2f * Width / BarDispMax;
            }

            ModelManagement.ModelDrawer.ScaleFactorResponse = ScaleFactorResponse;
            ModelManagement.ModelDrawer.ScaleFactorLoad = ScaleFactorLoad;
            // The requested response type is set after the scale factors, replacing the
            // CartoonMode set above.
            ModelManagement.ModelDrawer.ResponseType = responseType;

            // For damage maps, the colour range is cut to 10% of its maximum and starts at zero.
            // This happens after the response scale was computed from the full range.
            if (responseType == ResponseTypeEnum.DamageMap)
            {
                XNALibrary.Geometry.Patch.MapMaxValue = XNALibrary.Geometry.Patch.MapMaxValue * 0.1f;
                XNALibrary.Geometry.Patch.MapMinValue = 0;
            }
            /// Seleziono la vista
            ModelManagement.ModelDrawer.Camera.SetView(viewDirection, G.Value);
            ModelManagement.ModelGridOperations.SetCurrentLevel(viewDirection);
            _ControlXNA.AutoZoom(viewDirection);
            // The redraw comes after the camera, level and zoom are set, so the saved frame shows
            // those settings.
            _ControlXNA.Redraw();

            // Writes the frame to filePath and returns its width and height through the out
            // parameters, which the callers store in ImageInfo.
            IDEcontrols.XNA.ImageOperations.Save(ModelManagement.ModelDrawer.Dev, ModelManagement.ModelDrawer.Camera, filePath, out width, out heigth);

        }
    }
}
