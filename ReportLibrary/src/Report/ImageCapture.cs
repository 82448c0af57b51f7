/*
 * Renders images of a model and of its analysis results to PNG files, and returns ImageInfo
 * records with each file's path, caption, step and size. The public Save methods walk executed
 * nonlinear static or modal analyses, or just the bare model. For each state, response type and
 * view they build a caption and a file name, then call SaveImage to do the capture. SaveImage
 * requests result data from dbOutputManager and derives a response scale from the Patch map limits
 * and the viewport width. It then configures the shared ModelManagement.ModelDrawer and its camera
 * before writing the file.
 */
using DBModelManager;
using Microsoft.Xna.Framework;
using ModelLibrary;
using Objects.Analyses;
using Objects.ElementStates;
using Objects.Others;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using XNALibrary.Geometry;

namespace ReportLibrary.Report
{
    public class ImageCapture
    {
        /// <summary>
        /// Camera target for every view, set from model.GetCenterModel() on the first SaveImage
        /// call and kept for all later calls on this instance, whatever model they pass.
        /// </summary>
        private Vector3? G;
        /// <summary>
        /// SaveImage compares the incoming state with this one and skips the dbOutputManager result
        /// request when they are equal.
        /// </summary>
        private AnalysisState _analysisStatePrev;

        /// <summary>
        /// Used as a plain prefix: file names are appended directly to it, so it has to end with
        /// whatever separator the names need.
        /// </summary>
        private string path
        {
            get { return ModelLibrary.Model.GetImagesReportDir(); }
        }

        /// <summary>
        /// Updates the existing entries of infos rather than adding new ones. An entry gets an
        /// image only when a seismic vulnerability record has the same analysis key and
        /// combination, and one of its checked items has a criteria key matching the entry's
        /// seismicCriteria. The image then shows that item's Step. Entries with null
        /// seismicCriteria or no match are left unchanged. If several items match, each rewrites
        /// the same entry and the last one wins.
        /// </summary>
        public void SaveImages(Model model,ref List<ImageInfo> infos, float ScaleFactorLoad, ResponseTypeEnum responseType = ResponseTypeEnum.Displacements, ViewDirectionEnum viewDirection = ViewDirectionEnum.View3D)
        {

            // No directory is created for this folder here, unlike in the other Save methods.
            string filePath = Model.GetIstance().PathSessionDir + @"\Images\Report";
            foreach (var item in infos)
            {
                Analysis analysis = model.Collections.Analyses[item.analysisState.AnalysisKey];
                //deve trovare la sismic vulnerability corrispondente
                foreach (var sismicVulnerability in model.Collections.SeismicVulnerability.Values)
                {
                    if (sismicVulnerability.AnalysisKey == item.analysisState.AnalysisKey && sismicVulnerability.Combination == item.analysisState.Combination)
                    {
                        //deve trovare la sismic vulnerability item corrispondente
                        foreach (var vulnerabilityItem in sismicVulnerability.SeismicVulnerabilityItems.Values)
                        {
                            if (vulnerabilityItem.IsChecked)
                            {
                                if(item.seismicCriteria != null && vulnerabilityItem.SeismicCriteriaKey == item.seismicCriteria.Key)
                                {
                                    //lo step che ha risultato la sismic vulnerability
                                    item.step = vulnerabilityItem.Step;
                                    item.filePath = filePath + analysis.GetName(model.Collections.LoadCombinations, item.analysisState.Combination).Replace(" ", "_") +"_" + item.step +"_"+responseType+"_"+viewDirection+".png";
                                    SaveImage(model, item.analysisState, item.filePath, out item.width, out item.heigth, ScaleFactorLoad, responseType, viewDirection);
                                }
                            }
                        }

                    }
                }

            }

        }

        /// <summary>
        /// Makes one image for every executed state of each executed nonlinear static analysis,
        /// times each response type and each view. For example, 2 states, 2 responses and 3 views
        /// give 12 images. The list keeps the nesting order: analysis, state, response, view.
        /// </summary>
        public List<ImageInfo> SaveImageLastStepAnalysis(Model model, float ScaleFactorLoad, ResponseTypeEnum[] responseType, ViewDirectionEnum[] viewDirection)
        {
            List<ImageInfo> infos = new List<ImageInfo>();
            SortedList<int, Analysis> analyses = model.Collections.GetNonLinearStaticAnalysesExecuted();

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            foreach (var analysis in analyses.Values)
            {
                foreach (var analysisState in analysis.States.Values)
                {
                    if (analysisState.IsExecuted())
                    {
                        string name = analysis.GetName(model.Collections.LoadCombinations, analysisState.Combination);
                        // " | " is replaced before plain spaces, so "A | B" becomes "A_B" rather
                        // than "A_|_B".
                        string filename = name.Replace(" | ", "_");
                        filename = filename.Replace(" ", "_");

                        name = "Analisi " + name.Replace(" | ", ", ");

                        foreach (var response in responseType)
                        {
                            foreach (var view in viewDirection)
                            {
                                ImageInfo info = new ImageInfo();
                                info.step = analysisState.Step;
                                info.analysisState = analysisState;
                                info.Caption = name + ", step " + info.step + ", risposta in termini di " + CustomConverter.getLabelResponse(response) + ", vista " + CustomConverter.getLabelView(view, true);

                                info.filePath = path + filename + "_" + info.step + "_" + response + "_" + view + ".png";

                                SaveImage(model, analysisState, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, response, view);

                                infos.Add(info);
                            }
                        }
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// Modal counterpart of SaveImageLastStepAnalysis: every executed state is expanded into
        /// one state per mode, and each mode is captured for every response and view. The caption
        /// carries the mode's period and frequency.
        /// </summary>
        public List<ImageInfo> SaveImageModes(Model model, ResponseTypeEnum[] responseType, ViewDirectionEnum[] viewDirection)
        {
            List<ImageInfo> infos = new List<ImageInfo>();
            SortedList<int, Analysis> analyses = model.Collections.GetModalAnalysesExecuted();

            // Modal images are drawn with a load scale of 0 for every capture.
            float ScaleFactorLoad = 0;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            foreach (var analysis in analyses.Values)
            {
                foreach (var analysisState in analysis.States.Values)
                {
                    if (analysisState.IsExecuted())
                    {
                        string name = analysis.GetName(model.Collections.LoadCombinations, analysisState.Combination);
                        string filename = name.Replace(" | ", "_");
                        filename = filename.Replace(" ", "_");

                        name = "Analisi " + name.Replace(" | ", ", ");
                        // The solver stores modes 1 to Step (Step is the number of modes
                        // computed): i runs from 1 to Step, one image set per mode.
                        for (int i = 1; i <= analysisState.Step; i++)
                        {

                            // Step is set on a new object rather than on analysisState, whose Step
                            // still bounds the loop. This gives each mode's ImageInfo its own
                            // state.
                            AnalysisState state = new AnalysisState();
                            state.CopyFrom(analysisState);
                            state.Step = i;


                            // Period Tn and frequency Fn of mode i are read once and reused in
                            // every caption for that mode, printed with four decimals.
                            dbOutputManager.GetModalValues(state.Key, state.Step, out ModalValues modalValues);

                            foreach (var response in responseType)
                            {
                                foreach (var view in viewDirection)
                                {
                                    ImageInfo info = new ImageInfo();
                                    info.step = state.Step;
                                    info.analysisState = state;
                                    info.Caption = name + ", modo " + info.step + ", T = " + modalValues.Tn.ToString("F4") + " s, f = " + modalValues.Fn.ToString("F4") + " Hz, vista " + CustomConverter.getLabelView(view, true);

                                    // The response appears only in the file name, so images for
                                    // different responses of one mode share a caption but not a
                                    // file.
                                    info.filePath = path + filename + "_" + info.step + "_" + response + "_" + view + ".png";

                                    SaveImage(model, state, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, response, view);

                                    infos.Add(info);
                                }
                            }
                        }
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// Captures the undeformed model, with response None and no analysis state, as one image
        /// per view named like Model_&lt;view&gt;.png.
        /// </summary>
        public List<ImageInfo> SaveImageModel(Model model, float ScaleFactorLoad, ViewDirectionEnum[] viewDirection)
        {
            List<ImageInfo> infos = new List<ImageInfo>();
            ResponseTypeEnum[] responses = new ResponseTypeEnum[] { ResponseTypeEnum.None };

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }


            String filename = "Model";

            foreach (var response in responses)
            {
                foreach (var view in viewDirection)
                {
                    ImageInfo info = new ImageInfo();
                    info.step = null;
                    info.analysisState = null;
                    info.Caption = "Vista " + CustomConverter.getLabelView(view, true);

                    info.filePath = path + filename + "_" + view + ".png";

                    // A null state together with None makes SaveImage skip both the result request
                    // and the response scaling.
                    SaveImage(model, null, info.filePath, out info.width, out info.heigth, ScaleFactorLoad, response, view);
                    infos.Add(info);
                }
            }
            return infos;
        }



        /// <summary>
        /// Draws the current ModelDrawer scene into filePath and returns its size through width and
        /// heigth. The steps run in a fixed order: request results, compute the response scale, set
        /// the drawer's scales and response type, adjust the seismic map limits, aim the camera,
        /// then save.
        /// </summary>
        public void SaveImage(Model model,
            AnalysisState analysisState,
            string filePath,
            out double width,
            out double heigth,
            float ScaleFactorLoad,
            ResponseTypeEnum responseType = ResponseTypeEnum.Displacements,
            ViewDirectionEnum viewDirection = ViewDirectionEnum.View3D)
        {
            // Any old file at filePath is deleted before the new image is written.
            if (File.Exists(filePath))
                File.Delete(filePath);


            if (G == null)
            {
                G = model.GetCenterModel();
            }



            #region Setting parameters of drawing

            // Results are requested only when there is a real response type and a non-null state.
            if (responseType != ResponseTypeEnum.None && analysisState != null)
            {
                bool execute = true;
                if (_analysisStatePrev != null)
                {
                    if (_analysisStatePrev.Equals(analysisState))
                    {
                        execute = false;
                    }
                }

                if (execute)
                {
                    dbOutputManager.GetObjectStatusRequest(analysisState.Key, analysisState.Combination,
                                                analysisState.Step, responseType, false, false);

                }

            }


            float ScaleFactorResponse = 0;
            if (responseType != ResponseTypeEnum.None)
            {
                // ResponseType is switched to None and then to InPlaneStress_XX before the Patch
                // map limits are read for the scale.
                ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.None;
                ModelManagement.ModelDrawer.ResponseType = ResponseTypeEnum.InPlaneStress_XX;

                // The larger absolute map limit sets the scale. For example, limits -3 and 5 give
                // max 5, and with a 1000-pixel viewport the factor is 0.2 * 1000 / 5 = 40. So 5
                // times 40 is 200, one fifth of the width.
                float max = Math.Max(Math.Abs(Patch.MapMaxValue), Math.Abs(Patch.MapMinValue));
                float viewportWidth = ModelManagement.ModelDrawer.Dev.Viewport.Width;


                ScaleFactorResponse = (0.2f * viewportWidth) / max;

            }


            // For response None the factor stays 0.
            ModelManagement.ModelDrawer.ScaleFactorResponse = ScaleFactorResponse;
            ModelManagement.ModelDrawer.ScaleFactorLoad = ScaleFactorLoad;

            ModelManagement.ModelDrawer.ResponseType = responseType;

            //TENTATIVO DI GESTIRE IL PROBLEMA DELLA SCALA
            if (responseType == ResponseTypeEnum.SeismicVulnerabilityItem)
            {
                // Applied after ResponseType is assigned and before the save. For example, a map
                // maximum of 2.0 becomes 0.2, with the minimum pinned at 0.
                Patch.MapMaxValue = Patch.MapMaxValue * 0.1f;
                Patch.MapMinValue = 0;
            }

            // Every view is aimed at the same cached center G, so images of one instance share a
            // target point.
            ModelManagement.ModelDrawer.Camera.SetView(viewDirection, G.Value);
            IDEcontrols.XNA.ImageOperations.Save(ModelManagement.ModelDrawer.Dev, ModelManagement.ModelDrawer.Camera, filePath, out width, out heigth);

            #endregion Setting parameters of drawing
        }

    }
}
