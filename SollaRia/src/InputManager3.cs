using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.IO;
using UtilityLibrary.Units;
using Objects;
using Objects.Template;
using Objects.Analyses;
using Objects.Material;
using Objects.Section;
using Objects.ComputationalElements;
using Objects.Loads;
using Objects.Object;
using Objects.ElementStates;
using ModelLibrary;
using ModelManagement;
using ModelManagement.ComputationalElementsOperations;
using ModelManagement.Load;
using EventLoggerAndDebug;
using Microsoft.Xna.Framework;

namespace SollaRia
{
    /// <summary>
    /// Writes the solver input files for the analyses of a model
    /// </summary>
    public class InputManager3
    {
        #region Event

        #region SavingDatabase
        /// <summary>
        /// Fires this event whenever necessary
        /// </summary>
        public event SavingRequestEventHandler SavingRequestEvent;
        /// <summary>
        /// Calls every attached handler with the flag; with no handler attached the call does
        /// nothing. RunAnalyses raises it exactly once, after the last analysis, passing true only
        /// if at least one combination file was written.
        /// </summary>
        internal void SavingRequestEvent_RaiseEvent(bool AnalysesExecuted)
        {
            if (SavingRequestEvent != null)
            {
                SavingRequestEvent(AnalysesExecuted);
            }
        }

        /// <summary>
        /// Delegate that will be implemented on each object that fires the event
        /// </summary>
        /// <param name="AnalysesExecuted"></param>
        public delegate void SavingRequestEventHandler(bool AnalysesExecuted);

        #endregion

        #region Log Analysis

        /// <summary>
        /// Fires this event whenever necessary
        /// </summary>
        public event LogAnalysisEventHandler LogAnalysisEvent;
        /// <summary>
        /// Passes a log line on to subscribers unchanged; blank lines and separator strings are
        /// delivered like any other text, and nothing happens when no handler is attached.
        /// </summary>
        internal void LogAnalysisEvent_RaiseEvent(string Val)
        {
            if (LogAnalysisEvent != null)
            {
                LogAnalysisEvent(Val);
            }
        }

        /// <summary>
        /// Delegate that will be implemented on each object that fires the event
        /// </summary>
        /// <param name="Val"></param>
        public delegate void LogAnalysisEventHandler(string Val);

        #endregion

        #region Progress Analysis

        /// <summary>
        /// Last rounded progress value seen. Every loop in the class shares it, so a loop whose
        /// first rounded value equals the one the previous loop ended on sends nothing for that
        /// first item.
        /// </summary>
        private double progressValPrevious = 0;
        /// <summary>
        /// Fires this event whenever necessary
        /// </summary>
        public event ProgressAnalysisEventHandler ProgressAnalysisEvent;
        /// <summary>
        /// Rounds to a whole number and notifies only when the result differs from the previous
        /// rounded value, which throttles the per-item calls made by the writing loops. Example:
        /// 12.3, 12.4 and 12.6 round to 12, 12 and 13, so only the first and the third reach
        /// subscribers. Math.Round uses round-half-to-even, so 12.5 becomes 12. The stored value is
        /// updated even when no handler is attached.
        /// </summary>
        internal void ProgressAnalysisEvent_RaiseEvent(double Val)
        {
            Val = Math.Round(Val);
            if (Val != progressValPrevious)
            {
                if (ProgressAnalysisEvent != null)
                {
                    ProgressAnalysisEvent(Val);
                }
            }
            progressValPrevious = Val;
        }

        /// <summary>
        /// Delegate that will be implemented on each object that fires the event
        /// </summary>
        /// <param name="Val"></param>
        public delegate void ProgressAnalysisEventHandler(double Val);

        #endregion

        #endregion

        /// <summary>
        /// Unit set used by every Conv* helper below, fixed to the N_mm_s_rad set; every converted
        /// number written to the solver files goes through it.
        /// </summary>
        private UnitSet unit = UnitsManagement.GetUnitSetByUnitSetEnum(UnitSetEnum.N_mm_s_rad);

        #region Methods

        #region RunAnalyses
        
        /// <summary>
        /// Give the input
        /// </summary>
        /// <param name="model"></param>
        /// <param name="PathSessionDir"></param>
        /// <param name="_UserFilePathAndName"></param>
        public void RunAnalyses(ref Model model, string PathSessionDir, string _UserFilePathAndName)
        {
            // All analyses, keyed by analysis key. Restart chains look up their predecessors here,
            // including analyses that are not queued for the solver.
            SortedList<int, Analysis> AllAnalyses = model.Collections.Analyses;
            // Analyses queued for the solver. Entries are removed from this list below as each one
            // is written; the outer loop ends when it is empty.
            SortedList<int, Analysis> Analyses = model.Collections.GetAnalysisForSolver();
            // Every queued (analysis, combination) state; CombinationsToExeute picks out the ones
            // belonging to each analysis by Key.
            List<AnalysisState> AllCombinations = model.Collections.GetAnalysisStateForSolver();
            // Passed through unchanged to the file writers.
            SortedList<int, LoadFunction> LoadFunctions = model.Collections.LoadFunctions;
            
            Analysis An;
            
            //write analysis files in the order defined by the user
            bool Founded = false;
            // ia is the position within the current pass over Analyses; previousPassCount is the
            // count recorded at the start of the previous pass.
            int ia = 0; int previousPassCount = 0;
            // Analyses are removed as they are written, and the outer loop repeats while some
            // remain. If a full pass removes nothing (previousPassCount equals the count), it stops to avoid
            // looping forever.
            while (Analyses.Count > 0)
            {
                ia = 0;
                // previousPassCount holds the count at the start of the previous pass. An unchanged count means
                // no progress was made.
                if (previousPassCount == Analyses.Count)
                {
                    break; //no more can be runned, probable problem referencement;
                }
                else
                {
                    previousPassCount = Analyses.Count;
                }
                
                while (ia < Analyses.Count)
                {
                    // ia is advanced here, before the removal at the end of this body, and removal
                    // shifts later entries down one place. Each pass therefore handles every other
                    // remaining analysis, and later passes take the rest. Example with keys 1, 2,
                    // 3, 4: the first pass writes 1 then 3, the second writes 2, and the third
                    // writes 4.
                    An = Analyses[Analyses.Keys[ia++]];
                    // States of this analysis only; an analysis with no queued state writes no
                    // file but is still removed below.
                    var LCases = CombinationsToExeute(AllCombinations, An);
                    foreach (AnalysisState item in LCases)
                    {
                        int Combination = item.Combination;
                        // Start time for the duration logged once the file has been written.
                        DateTime timerun = DateTime.Now;

                        this.LogAnalysisEvent_RaiseEvent(" ");
                        this.LogAnalysisEvent_RaiseEvent("#######################################################");
                        this.LogAnalysisEvent_RaiseEvent("Start analysis: " + An.Name + " combination: " + Combination.ToString());
                        // Sends a fresh 0 to listeners, unless the last rounded value sent was
                        // already 0.
                        this.ProgressAnalysisEvent_RaiseEvent(0);

                        // The database output manager's log and progress events are relayed only
                        // while this combination's file is being written, and they are detached
                        // right after the writer returns.
                        DBModelManager.dbOutputManager.LogAnalysisEvent += dbOutputManager_LogAnalysisEvent;
                        DBModelManager.dbOutputManager.ProgressAnalysisEvent += dbOutputManager_ProgressAnalysisEvent; ;
                        // The file is named after the analysis, with "_" and the combination from
                        // combination 2 on, so each combination keeps its own .dat file.
                        string FilePathNameExt = Path.Combine(MVCManager.CreateResultsDirectory(_UserFilePathAndName), Helper.AnalysisFileName(An.Name, Combination) + ".dat");

                        // Partitioned analyses get one file per group of the group tree, the main
                        // one keeping this name; all others get a single file for the whole model.
                        if (An.UsePartitionModeling)
                            this.MakeFileDatPartition(model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, FilePathNameExt);
                        else
                            this.MakeFileDat(model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, FilePathNameExt);

                        DBModelManager.dbOutputManager.LogAnalysisEvent -= dbOutputManager_LogAnalysisEvent;
                        DBModelManager.dbOutputManager.ProgressAnalysisEvent -= dbOutputManager_ProgressAnalysisEvent;

                        //Reset results and set as to be executed
                        An.States[Combination].Step = 0;
                        // After writing, the stored step goes back to 0 and the combination is
                        // flagged as not executed and to be executed, so it is queued again for
                        // the solver from the start.
                        An.States[Combination].State = AnalysisStateEnum.NotExecutedToBeExecute;

                        // Minutes and Seconds are components of the span rather than totals, so a
                        // run lasting 75 seconds logs as 1 min 15 sec.
                        TimeSpan timeruned = DateTime.Now.Subtract(timerun);

                        this.LogAnalysisEvent_RaiseEvent("Analysis [" + An.Name + ", combination " + Combination.ToString() + "] executed in " + timeruned.Minutes.ToString() + " min " + timeruned.Seconds.ToString() + " sec");
                        

                        // Set once any combination of any analysis has been written; reported
                        // through SavingRequestEvent at the end.
                        Founded = true;
                    }

                    // The analysis is found again by value because ia has already moved on;
                    // removing its key ensures it is not written again in a later pass.
                    int indexval = Analyses.IndexOfValue(An);
                    int indexkey = Analyses.Keys[indexval];
                    Analyses.Remove(indexkey);
                    
                }
            }
            // A single notification covers the whole run, after every queued analysis has been
            // handled.
            this.SavingRequestEvent_RaiseEvent(Founded);
        }

        /// <summary>
        /// Relays progress from the database output manager through this class's throttled progress
        /// event.
        /// </summary>
        void dbOutputManager_ProgressAnalysisEvent(double val)
        {
            ProgressAnalysisEvent_RaiseEvent(val);
        }

        /// <summary>
        /// Relays log lines from the database output manager to this class's listeners.
        /// </summary>
        void dbOutputManager_LogAnalysisEvent(string val)
        {
            LogAnalysisEvent_RaiseEvent(val);
        }
        
        /// <summary>
        /// Get list of analysis state eligable for execution
        /// </summary>
        /// <param name="states"></param>
        /// <param name="An"></param>
        /// <returns></returns>
        List<AnalysisState> CombinationsToExeute(List<AnalysisState> states, Analysis An)
        {
            // Keeps the states whose Key equals the analysis key, in their existing order; Cast
            // changes nothing because the list is already typed. An empty result means the
            // analysis has no combination to write.
            return states.Cast<AnalysisState>().Where(x => x.Key == An.Key).ToList();
        }

        #endregion

        #region Connection

        /// <summary>
        /// Connect to the remote server through the VPN
        /// </summary>
        void ConnectToVPN()
        {
            // Starts rasdial.exe with a fixed argument string and returns at once, without waiting
            // for the process or reading its result.
            Process.Start("rasdial.exe", "VPNConnectionName VPNUsername VPNPassword");        
        }

        #endregion
        #region Export of files

        #region MakeFileDat

        /// <summary>
        /// Write a file *.dat for each requested analysis
        /// </summary>
        /// <param name="model"></param>
        /// <param name="AllAnalyses"></param>
        /// <param name="LoadFunctions"></param>
        /// <param name="An"></param>
        /// <param name="Combination"></param>
        /// <param name="PathSessionDir"></param>
        /// <param name="filename"></param>
        public void MakeFileDat(Model model, SortedList<int, Analysis> AllAnalyses, SortedList<int, LoadFunction> LoadFunctions, Analysis An, int Combination, string PathSessionDir, string filename)
        {
            // Only the file name is logged; the full path is passed to the writer below.
            this.LogAnalysisEvent_RaiseEvent("Writing file: " + Path.GetFileName(filename));

            #region Variables

            // Filled by WriteAccelerogrammi for dynamic analyses. For other types these defaults
            // remain, so restrainBradevia later receives three false direction flags.
            double? start_time = null;
            bool Ax = false;
            bool Ay = false;
            bool Az = false;

            string fileAccX = "";
            string fileAccY = "";
            string fileAccZ = "";
            // Line count of the X record file; it is written as last.line for every curve.
            int len = 0;

            #endregion

            // The file is overwritten, not appended to, and it is disposed in the finally block on
            // every exit path, including the early return taken for modal analyses.
            StreamWriter writer = new StreamWriter(filename, false);
            try
            {
                #region Analysis Header

                writer.WriteLine("# ==================================");
                writer.WriteLine("# Analysis definition");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");

                // Chooses the analysis keyword. Linear and nonlinear variants of a family share a
                // keyword and differ only in the later sections written. A type outside the five
                // listed cases writes no keyword line.
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                    case TypeAnalysisEnum.StaticNonLinear:
                        writer.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.DynamicLinear:
                    case TypeAnalysisEnum.DynamicNonLinear:
                        writer.WriteLine("analysis 3d.full dynamics");

                        writer.WriteLine("default.parameters");
                        writer.WriteLine("mass.damping.parameter = " + ConvPure(An.BradeviaMassDampingParameter));
                        writer.WriteLine("stiffness.damping.parameter = " + ConvPure(An.BradeviaStiffDampingParameter));

                        // Writes the ex, ey and ez record files beside the .dat file, only for the
                        // nonlinear dynamic type. It returns which directions have data, the
                        // shared line count and the curve start time; the restraints, linear
                        // curves and dynamic loads sections use these later.
                        WriteAccelerogrammi(model,An, filename, out Ax, out Ay, out Az, out fileAccX, out fileAccY, out fileAccZ, out len, out start_time);
                        
                        break;
                    case TypeAnalysisEnum.Modal:
                        writer.WriteLine("analysis 3d.full eigenvalue");
                        break;
                }
                writer.WriteLine("#");
                #endregion

                #region Materials

                writer.WriteLine("# ==================================");
                writer.WriteLine("# Materials");
                writer.WriteLine("# ==================================");
                writer.WriteLine("materials");
                writer.WriteLine("mat.name model properties");
                // MAT numbering restarts for each file, and NameBradevia is stored back on the
                // template. Sections written below read these names, so materials must be written
                // first.
                int k = 0;
                // The count is read once, and templates are visited by position through ElementAt.
                int templateCount = model.Collections.Templates.Count;
                for (int templateIndex = 0; templateIndex < templateCount; templateIndex++)
                {
                    TemplateBase tmpl = model.Collections.Templates.ElementAt(templateIndex).Value;
                    // Only templates in the same purpose group as MasonryMaterial are considered.
                    // Of these, this writer emits steel and concrete; there is no branch for
                    // masonry itself here.
                    if (PurposeTypeManager.SamePurposeTypeGroup(tmpl.PurposeType, PurposeTypeEnum.MasonryMaterial))
                    {
                        if (tmpl.PurposeType == PurposeTypeEnum.SteelMaterial)
                        {
                            // MAT numbers follow template order and count only materials that are
                            // written. Example: templates steel, section, concrete become MAT1 and
                            // MAT2, and the section gets no number.
                            var steel = tmpl as SteelMaterial;
                            k += 1;
                            steel.NameBradevia = "MAT" + k;
                            writer.WriteLine("#" + steel.NameBradevia + " = " + steel.Name);
                            // With ElasticTraz set, the yield value is multiplied by 1e3 before
                            // conversion, so 450 is written as the converted 450000. Without it,
                            // fydTraz is written as it is.
                            if (steel.ElasticTraz)
                                writer.WriteLine(steel.NameBradevia + " stl1 " + ConvTension(steel.E) + " " + ConvTension(steel.fydTraz* 1e3f) + " " + ConvPure(steel.MuTraction));
                            else
                                writer.WriteLine(steel.NameBradevia + " stl1 " + ConvTension(steel.E) + " " + ConvTension(steel.fydTraz)+ " " + ConvPure(steel.MuTraction));
                        }
                        if (tmpl.PurposeType == PurposeTypeEnum.ConcreteMaterial)
                        {
                            var cc = tmpl as ConcreteMaterial;
                            k += 1;
                            cc.NameBradevia = "MAT" + k;
                            writer.WriteLine("#" + cc.NameBradevia + " = " + cc.Name);
                            // Only the con1 and con11 laws have a data line. A concrete with any
                            // other law still gets a MAT name and a comment line, but no
                            // properties.
                            switch (cc.ConstitutiveLaw)
                            {
                                case ConstitutiveLawConcreteEnum.BradeviaCon1:
                                    writer.WriteLine(cc.NameBradevia + " con1 " + ConvTension(cc.Ec1) + " " + ConvTension(cc.fc1) + " " + ConvTension(cc.Ec2) + " " + ConvTension(cc.fc2) + " " + ConvTension(cc.Et1) + " " + ConvTension(cc.ft) + " " + ConvTension(cc.Et2) + " " + ConvPure(cc.Alpha));
                                    break;
                                case ConstitutiveLawConcreteEnum.BradeviaCon11:
                                    // The con11 data spans seven lines, each but the last ending
                                    // in ' &'. The first six rows carry E, Poisson, ft, a, EpsTh
                                    // and fc, each followed by its _r2 and _T1 to _T3
                                    // coefficients; the last row holds Sc, Rc, Mc, Bc, Bs, PhiS
                                    // and GammaS.
                                    writer.WriteLine(cc.NameBradevia + " con11 " + ConvTension(cc.E) + " " + cc.E_r2.ToString() + " " + cc.E_T1.ToString() + " " + cc.E_T2.ToString() + " " + cc.E_T3.ToString() + " &");
                                    writer.WriteLine(ConvPure(cc.Poisson) + " " + cc.Poisson_r2.ToString() + " " + cc.Poisson_T1.ToString() + " " + cc.Poisson_T2.ToString() + " " + cc.Poisson_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.ft) + " " + cc.ft_r2.ToString() + " " + cc.ft_T1.ToString() + " " + cc.ft_T2.ToString() + " " + cc.ft_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.a) + " " + cc.a_r2.ToString() + " " + cc.a_T1.ToString() + " " + cc.a_T2.ToString() + " " + cc.a_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.EpsTh) + " " + cc.EpsTh_r2.ToString() + " " + cc.EpsTh_T1.ToString() + " " + cc.EpsTh_T2.ToString() + " " + cc.EpsTh_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.fc) + " " + cc.fc_r2.ToString() + " " + cc.fc_T1.ToString() + " " + cc.fc_T2.ToString() + " " + cc.fc_T3.ToString() + " &");
                                    writer.WriteLine(ConvPure(cc.Sc) + " " + ConvPure(cc.Rc) + " " + ConvPure(cc.Mc) + " " + ConvPure(cc.Bc) + " " + ConvPure(cc.Bs) + " " + ConvPure(cc.PhiS) + " " + ConvPure(cc.GammaS));
                                    break;
                            }
                        }
                    }

                }

                #endregion

                #region Sections

                writer.WriteLine("# ==================================");
                writer.WriteLine("# Sections");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("sections");
                writer.WriteLine("sec.name type mat.name dimensions");

                // SEC numbering restarts here. Frames read NameBradevia from their section template
                // in the groups section, so sections must come first.
                k = 0;
                // Templates are scanned again in the same order; SEC numbers count only the
                // sections actually written.
                int templateCountForSections = model.Collections.Templates.Count;
                for (int templateIndex = 0; templateIndex < templateCountForSections; templateIndex++)
                {
                    TemplateBase tmpl = model.Collections.Templates.ElementAt(templateIndex).Value;
                    switch (tmpl.PurposeType)
                    {
                        //RC
                        case PurposeTypeEnum.RectangularSection:
                            // Unused rectangular sections are skipped before a number is taken, so
                            // the SEC numbering has no gaps.
                            if (!FrameOperations.CatchIfTemplateIsUsed(tmpl, model.Collections))
                                continue;
                            else
                            {
                                var section = tmpl as RectangularSectionTemplate; 
                                k += 1;
                                section.NameBradevia = "SEC" + k;
                                writer.WriteLine("#" + section.NameBradevia + " = " + section.Name);
                                // Reinforced sections ('rcts') name three materials by key
                                // (reinforcement, unconfined and confined), and plain ones ('rss')
                                // name one. Each reference writes whatever NameBradevia that
                                // template holds, which is the MAT name from the pass above when
                                // the material was written there.
                                if (section.IsReinforced)
                                    writer.WriteLine(section.NameBradevia + " rcts " + model.Collections.Templates[section.ReinforcementMaterialKey].NameBradevia + " " + model.Collections.Templates[section.UnconfinedMaterialKey].NameBradevia + " " + model.Collections.Templates[section.ConfinedMaterialKey].NameBradevia + " " + ConvLen(section.Df) + " " + ConvLen(section.Dw) + " " + ConvLen(section.df) + " " + ConvLen(section.dw) + " " + ConvLen(section.Bf) + " " + ConvLen(section.Bw) + " " + ConvLen(section.bf) + " " + ConvLen(section.bw) + " " + section.ReinforcementInfo(unit));
                                else
                                    writer.WriteLine(section.NameBradevia + " rss " + model.Collections.Templates[section.MaterialKey].NameBradevia + " " + ConvLen(section.B) + " " + ConvLen(section.H));

                            }
                            break;
                        
                        //Slab Composite
                        case PurposeTypeEnum.SlabCompositeSection:
                            {
                                // Only slab sections used by at least one slab are numbered and
                                // written.
                                if (Slab.CatchIfTemplateIsUsed(tmpl, model.Collections))
                                {
                                    var slabSection = tmpl as SlabCompositeSectionTemplate;
                                    k += 1;
                                    slabSection.NameBradevia = "SEC" + k;
                                    writer.WriteLine("#" + slabSection.NameBradevia + " = " + slabSection.Name);
                                    // R is divided by 10 before length conversion, so R = 50 is
                                    // written as the converted 5. The Tx and Ty values come from
                                    // method calls on the template, while the Dx and Dy values are
                                    // fields.
                                    writer.WriteLine(slabSection.NameBradevia + " cslb " + model.Collections.Templates[slabSection.DeckParallelMaterialKey].NameBradevia + " " + model.Collections.Templates[slabSection.DeckOrthoMaterialKey].NameBradevia + " " + model.Collections.Templates[slabSection.ReinforcementMaterialKey].NameBradevia + " " + model.Collections.Templates[slabSection.MaterialKey].NameBradevia + " " + ConvLen(slabSection.T) + " " + ConvLen(slabSection.H) + " " + ConvLen(slabSection.R / 10) + " " + ConvLen(slabSection.Td) + " " + ConvLen(slabSection.Tx1()) + " " + ConvLen(slabSection.Dx1) + " " + ConvLen(slabSection.Ty1()) + " " + ConvLen(slabSection.Dy1) + " " + ConvLen(slabSection.Tx2()) + " " + ConvLen(slabSection.Dx2) + " " + ConvLen(slabSection.Ty2()) + " " + ConvLen(slabSection.Dy2));
                                }
                                break;
                            }
                        
                    }
                }

                #endregion

                #region References for continuation analyses

                // Builds the restart chain. Entry 0 is this analysis with its combination; each
                // further entry is the analysis the previous one starts from, following
                // InitialAnalysisKey until a key of 0 or less is reached.
                int Ak = An.InitialAnalysisKey;
                List<AnalysisReference> aVettRif = new List<AnalysisReference> ();
                aVettRif.Add(new AnalysisReference(An.Key, Combination));

                while (Ak > 0)
                {
                    var ana = AllAnalyses[Ak];

                    // A predecessor is taken in the same combination when it has a state for it,
                    // and otherwise in its first listed state. Example: this analysis in
                    // combination 3, starting from one whose states are listed as 1 and 2, gives
                    // the reference (that key, 1).
                    var CombKey = ana.States.ContainsKey(Combination) ? Combination : ana.States.First().Key;
                    
                    aVettRif.Add(new AnalysisReference(Ak, CombKey));
                    Ak = ana.InitialAnalysisKey;
                }

                // check if it is a restart analysis decribed
                if (aVettRif.Count > 2)
                {
                    // A chain of three or more entries is logged as an error, with the chain
                    // listed in the lines that follow, but the file is still written using the
                    // whole chain.
                    EventLoggerAndDebug.Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.NonCriticalError);
                    EventLoggerAndDebug.Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination.ToString() + ")", DebugLevel.Info);
                    int count = 1;
                    // Iterating backwards makes the log number the oldest analysis 1 and this
                    // analysis last.
                    for (int i = aVettRif.Count - 1; i >= 0; i--)
                    {
                        var AnKey = aVettRif[i].AnalysisKey;
                        var combinationKey = aVettRif[i].CombinationKey;
                        var ana = AllAnalyses[AnKey];
                        EventLoggerAndDebug.Logger.Log(count.ToString() + ") Analyses: " + ana.Name + " (" + combinationKey.ToString() + ")", DebugLevel.Info);
                        count = count + 1;
                    }
                }

                //need to recalculate always move function
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    // Dynamic and modal analyses regenerate the model loads for this analysis's
                    // own combination now. The groups section below reads frame and slab loads to
                    // size masses and densities, so this has to come first.
                    var AnKey = aVettRif[0].AnalysisKey;
                    var combinationKey = aVettRif[0].CombinationKey;
                    var ana = AllAnalyses[AnKey];

                    ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, ana, combinationKey, false);
                }
                #endregion

                #region Groups

                // Property strings already turned into groups in the current table. A group's
                // number is its position in this list, so the list is cleared between element
                // families to restart numbering.
                List<string> GroupNames = new List<string>();
                string headerTable = "";
                string groupNameProperties = null;

                writer.WriteLine("# ==================================");
                writer.WriteLine("# Groups");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("groups");

                #region Frames
                // Every frame is assigned to a group here, and its GroupNameBradevia is used later
                // for connectivity. Frame types outside the three cases keep any earlier group
                // name.
                int NumFrame = model.Collections.Frames.Collection.Count;
                // Frames are visited in collection order; every frame whose type matches a case
                // gets a group name here.
                for (int i = 0; i < NumFrame; i++)
                {
                    Frame fs = model.Collections.Frames.Collection.ElementAt(i).Value.GetAs<Frame>();
                    Frame fo = fs;

                    FrameSectionTemplateBase tmplb = model.Collections.Templates[fs.SectionTemplateKey] as FrameSectionTemplateBase;
                    // The SEC name set in the sections pass; every frame's section template is in
                    // use, so it was numbered there.
                    string SectName = tmplb.NameBradevia;

                    // The element type chooses the table columns. Frames with the same type and
                    // the same property string share one group.
                    switch (fs.TypeBradevia)
                    {
                        case typeBeamBradeviaEnum.cbp3:
                            headerTable = "grp.name sec.name monitoring.point";

                            groupNameProperties = SectName + " " + tmplb.GetMonitoringPoints();
                            SetGroupNameBeam(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                            break;
                        case typeBeamBradeviaEnum.qel3:
                            headerTable = "grp.name sec.name";
                            groupNameProperties = SectName;
                            SetGroupNameBeam(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                            break;
                        case typeBeamBradeviaEnum.qph3:
                            headerTable = "grp.name sec.name subdivision";
                            groupNameProperties = SectName + " " + fs.AutoSubdivisionBradevia.ToString();
                            SetGroupNameBeam(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                            break;
                        default:
                            break;
                    }


                }
                #endregion

                #region Frame linear mass for dynamic analysis

                // Only nonlinear dynamic and modal files get a lumped linear-mass element per
                // frame; the linear dynamic type does not.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear ||
                    An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    headerTable = "grp.name   mass";
                    GroupNames.Clear();

                    NumFrame = model.Collections.Frames.Collection.Count;

                    for (int i = 0; i < NumFrame; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                        Frame fs = model.Collections.Frames.Collection.ElementAt(i).Value.GetAs<Frame>();
                        Frame fo = fs;

                        FrameSectionTemplateBase tmplb = model.Collections.Templates[fs.SectionTemplateKey] as FrameSectionTemplateBase;
                        // Area and the section's material feed the self-weight branch below; the
                        // material comes through the section's material key.
                        double area = tmplb.GetA();
                        MaterialBase tmplm = model.Collections.Templates[tmplb.GetMaterialKey()] as MaterialBase;

                        // mass scales with length like force i.e., L^1
                        double LM = 0;

                        // Distributed load on the frame, as left by the load regeneration above.
                        Vector3 LL = new Vector3(Convert.ToSingle(fs.Qx1), Convert.ToSingle(fs.Qy1), Convert.ToSingle(fs.Qz1));

                        // Any non-zero load replaces self-weight as the mass source: LM = |q| /
                        // 981.6 × 10. Example: |q| = 9816 gives 10 × 10 = 100. Without load, LM =
                        // 10 × gamma × area / 981.6; gamma 9.816e-5 with area 1e5 gives 98.16 /
                        // 981.6 = 0.1.
                        if (LL.Length() > 0)
                        {
                            //If there are external distributed load applied, correction factor aplied for correct modal analysis
                            LM = LL.Length() / 981.6f;
                            //Apply a factor of 10 for no-sklt models
                            LM = LM * 10;
                        }
                        else
                        {
                            LM = 10 * tmplm.GetGamma() * area / 981.6;
                        }
                        // E6 formatting gives seven significant digits with an exponent, so 100
                        // becomes 1.000000E+002. Any comma from the current culture is swapped for
                        // a dot, so the same mass always produces the same group key and text.
                        groupNameProperties = LM.ToString("E6").Replace(',', '.');
                        // Frames with equal mass share one GrLM group; numbering starts from 1
                        // because the list was just cleared.
                        SetGroupNameLinearMass(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                    }
                }
                #endregion

                #region Links

                headerTable = "grp.name       stiffness.parameters";
                // Link groups are keyed by link type plus the GetProperties text, and GrL
                // numbering restarts after this Clear.
                GroupNames.Clear();

                int NumLinks = model.Collections.Links.Collection.Count;
                for (int i = 0; i < NumLinks; i++)
                {
                    Link lnk = model.Collections.Links.Collection.ElementAt(i).Value.GetAs<Link>();
                    groupNameProperties = lnk.GetProperties();
                    SetGroupNameLink(ref GroupNames, ref lnk, headerTable, groupNameProperties, writer);
                }
                #endregion

                #region Slabs

                // Column order of the slab table; the property string built below must follow it.
                headerTable = "grp.name    sec.name    type    gauss.points    density    options";
                GroupNames.Clear();

                int NumSlabs = model.Collections.Slabs.Collection.Count;
                for (int i = 0; i < NumSlabs; i++)
                {
                    KeyValuePair<int, Slab> kp = model.Collections.Slabs.Collection.ElementAt(i);
                    Slab slb = kp.Value.GetAs<Slab>();
                    
                    // The slab's section must be a composite slab template; its SEC name,
                    // dimensions and material are read from it.
                    var slbSect = model.Collections.Templates[slb.SectionKey] as SlabCompositeSectionTemplate;

                    MaterialBase tmplm = model.Collections.Templates[slbSect.MaterialKey] as MaterialBase;

                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumSlabs * 100);
                    float density = 0f;
                    // A loaded slab gets density = |q| / ((H + T) × 981.6), with q rotated to
                    // global axes first. Example: |q| = 14724 with H = 100 and T = 50 gives 14724
                    // / 147240 = 0.1. An unloaded slab uses gamma / 981.6.
                    Vector3 Qs = new Vector3(Convert.ToSingle(slb.Qx), Convert.ToSingle(slb.Qy), Convert.ToSingle(slb.Qz));
                    if (Qs.Length() > 0)
                    {
                        //If there are external distributed load applied, correction factor aplied for correct modal analysis
                        Qs = slb.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Qs);
                        density = Qs.Length() / ((slbSect.H + slbSect.T) * 981.6f);
                    }
                    else
                    {
                        density = Convert.ToSingle(tmplm.GetGamma() / 981.6);     
                    }

                    Slab sl = slb;
                    // The property string is the section name, the cross-section text, the three
                    // Gauss point counts, the density in exponent form and BradeviaType; slabs
                    // sharing all of these share a group.
                    groupNameProperties = slbSect.NameBradevia + " " + slb.GetCrossSection() + " " + ConvPure(slb.GaussX) + " " + ConvPure(slb.GaussY) + " " + ConvPure(slb.GaussZ) + " " + ConvDensity(density) + " " + slb.BradeviaType.ToString();
                    SetGroupNameSlabs(ref GroupNames, ref sl, headerTable, groupNameProperties, writer);
                }
                #endregion

                #region Joints

                // NumLinks is reused here to count joints.
                NumLinks = model.Collections.Joints.Collection.Count;
                headerTable = "grp.name  curve.types  parameters";
                GroupNames.Clear();

                for (int i = 0; i < NumLinks; i++)
                {
                    Joint lnk = model.Collections.Joints.Collection.ElementAt(i).Value.GetAs<Joint>();
                    groupNameProperties = lnk.GetProperties();
                    // Every joint uses type jel3, so a single type header precedes all joint
                    // groups of the table.
                    SetGroupNameJoint(ref GroupNames, ref lnk, headerTable, groupNameProperties, writer);
                }
                #endregion

                #endregion

                #region Structural nodes
                writer.WriteLine("# ==================================");
                writer.WriteLine("# Structural nodes");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("structural");
                writer.WriteLine("nod.n x y z");

                // Each compute node (NodeC) is written with the coordinates of the geometric node
                // it sits on, so two compute nodes on the same node get identical coordinates.
                int NumNCs = model.Collections.NodeC.Collection.Count;
                for (int i = 0; i < NumNCs; i++)
                {
                    NodeC nc = model.Collections.NodeC.Collection.ElementAt(i).Value.GetAs<NodeC>();
                    Node nd = model.Collections.Nodes.Get(nc.NodeKey).GetAs<Node>();
                    writer.WriteLine(nc.Key +
                        " " + ConvLen(nd.X) +
                        " " + ConvLen(nd.Y) +
                        " " + ConvLen(nd.Z));
                    // Flushing after every line keeps the file on disk in step with the reported
                    // progress.
                    writer.Flush();

                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumNCs * 100);
                }

                #endregion

                #region NonStructural Nodes
                writer.WriteLine("# ==================================");
                writer.WriteLine("# Non structural nodes");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("non.structural  ");
                writer.WriteLine("nod.name x y z");

                #region Frames
                NumFrame = model.Collections.Frames.Collection.Count;
                for (int i = 0; i < NumFrame; i++)
                {
                    Frame fe = model.Collections.Frames.Collection.ElementAt(i).Value.GetAs<Frame>();

                    // Each frame's extra node is placed at its first end node's point, offset by
                    // its ReferenceSystemE2 vector. Example: point (0, 0, 0) with E2 = (0, 1, 0)
                    // gives (0, 1, 0). Its name comes from the frame itself, and the connectivity
                    // rows reuse that name.
                    Vector3 pfe = model.Collections.Nodes.Get(fe.NodeKey1).GetAs<Node>().Point + fe.ReferenceSystemE2;
                    writer.WriteLine(fe.NodeNonStructuralNameBradevia() + ' ' +
                        ConvLen(pfe.X) +
                        ' ' + ConvLen(pfe.Y) +
                        ' ' + ConvLen(pfe.Z));
                    writer.Flush();

                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                }
                #endregion

                #region Links
                NumLinks = model.Collections.Links.Collection.Count;
                for (int i = 0; i < NumLinks; i++)
                {
                    Link le = model.Collections.Links.Collection.ElementAt(i).Value.GetAs<Link>();
                    Vector3 ple = model.Collections.Nodes.Get(le.NodeKey1).GetAs<Node>().Point + le.ReferenceSystemE2;
                    writer.WriteLine(le.NodeNonStructuralNameBradevia() + ' ' +
                        ConvLen(ple.X) +
                        ' ' + ConvLen(ple.Y) +
                        ' ' + ConvLen(ple.Z));
                    writer.Flush();

                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumLinks * 100);
                }
                #endregion

                #region Joints
                int NumJoints = model.Collections.Joints.Collection.Count;
                for (int i = 0; i < NumJoints; i++)
                {
                    Joint le = model.Collections.Joints.Collection.ElementAt(i).Value.GetAs<Joint>();

                    // Joints get two extra nodes: the first node's point plus E1, named by the X
                    // helper, and plus E2, named by the Y helper.
                    Vector3 ple = model.Collections.Nodes.Get(le.NodeKey1).GetAs<Node>().Point + le.ReferenceSystemE1;
                    writer.WriteLine(le.NodeNonStructuralNameBradeviaX() + ' ' + ConvLen(ple.X) + ' ' + ConvLen(ple.Y) + ' ' + ConvLen(ple.Z));
                    ple = model.Collections.Nodes.Get(le.NodeKey1).GetAs<Node>().Point + le.ReferenceSystemE2;
                    writer.WriteLine(le.NodeNonStructuralNameBradeviaY() + ' ' + ConvLen(ple.X) + ' ' + ConvLen(ple.Y) + ' ' + ConvLen(ple.Z));
                    writer.Flush();

                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumJoints * 100);
                }
                #endregion

                #endregion

                #region Elements connectivity

                writer.WriteLine("# ==================================");
                writer.WriteLine("# ELEMENT.CONNECTIVITY");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("element.connectivity");
                writer.WriteLine("elm.name grp.name nod.name");
                writer.WriteLine("#");

                #region Frame

                // Frame rows give F<key>, the beam group set in the groups pass, both end compute
                // nodes and the frame's extra node written above.
                if (model.Collections.Frames.Collection.Count > 0)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# FRAME ELEMENT.CONNECTIVITY");
                    writer.WriteLine("# ==================================");
                    NumFrame = model.Collections.Frames.Collection.Count;
                    for (int i = 0; i < NumFrame; i++)
                    {
                        Frame fc = model.Collections.Frames.Collection.ElementAt(i).Value.GetAs<Frame>();
                        // A frame whose type matched no case in the groups pass writes whatever
                        // GroupNameBradevia it already held.
                        writer.WriteLine("F" + fc.Key.ToString() + " " + fc.GroupNameBradevia + " " + fc.NodeCKey1.ToString() + " " +
                            fc.NodeCKey2.ToString() + " " + fc.NodeNonStructuralNameBradevia());
                        writer.Flush();

                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                    }

                    // linear mass for dynamic analysis
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear ||
                        An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                    {
                        // Each frame also becomes a mass element M<key> between the same two
                        // compute nodes. The GrLM name comes from the linear-mass group pass,
                        // which runs under the same analysis-type condition.
                        writer.WriteLine("# ==================================");
                        writer.WriteLine("# LINEAR MASS ELEMENT.CONNECTIVITY");
                        writer.WriteLine("# ==================================");
                        for (int i = 0; i < NumFrame; i++)
                        {
                            Frame fc = model.Collections.Frames.Collection.ElementAt(i).Value.GetAs<Frame>();
                            writer.WriteLine("M" + fc.Key.ToString() + " " + fc.GroupNameLinearMassBradevia + " " + fc.NodeCKey1.ToString() + " " +
                                fc.NodeCKey2.ToString());
                            writer.Flush();

                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                        }
                    }
                }
                #endregion

                #region Links
                if (model.Collections.Links.Collection.Count > 0)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# LINK ELEMENT.CONNECTIVITY");
                    writer.WriteLine("# ==================================");

                    int NumLink = model.Collections.Links.Collection.Count;
                    for (int i = 0; i < NumLink; i++)
                    {
                        Link lc = model.Collections.Links.Collection.ElementAt(i).Value.GetAs<Link>();
                        // Link rows mirror frame rows, with the prefix Lk and the link's group and
                        // extra node.
                        writer.WriteLine("Lk" + lc.Key.ToString() + " " + lc.GroupNameBradevia + " " + lc.NodeCKey1.ToString() + " " +
                            lc.NodeCKey2.ToString() + " " + lc.NodeNonStructuralNameBradevia());
                        writer.Flush();

                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumLink * 100);
                    }
                }
                #endregion

                #region Joints
                if (model.Collections.Joints.Collection.Count > 0)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# Joint ELEMENT.CONNECTIVITY");
                    writer.WriteLine("# ==================================");

                    int NumLink = model.Collections.Joints.Collection.Count;
                    for (int i = 0; i < NumLink; i++)
                    {
                        Joint lc = model.Collections.Joints.Collection.ElementAt(i).Value.GetAs<Joint>();
                        // Joint rows list both end compute nodes and then the two extra nodes, X
                        // first.
                        writer.WriteLine("J" + lc.Key.ToString() + " " + lc.GroupNameBradevia + " " + lc.NodeCKey1.ToString() + " " +
                            lc.NodeCKey2.ToString() + " " + lc.NodeNonStructuralNameBradeviaX() + " " + lc.NodeNonStructuralNameBradeviaY());
                        writer.Flush();
                    }
                }
                #endregion

                #region Slab
                if (model.Collections.Slabs.Collection.Count > 0)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# SLAB ELEMENT.CONNECTIVITY");
                    writer.WriteLine("# ==================================");

                    NumSlabs = model.Collections.Slabs.Collection.Count;
                    for (int i = 0; i < NumSlabs; i++)
                    {
                        KeyValuePair<int, Slab> kp = model.Collections.Slabs.Collection.ElementAt(i);
                        Slab fc = kp.Value.GetAs<Slab>();

                        // Slabs are four-node elements, so NodeCKeys must hold at least four
                        // entries.
                        writer.WriteLine("SL" + fc.Key.ToString() + " " + fc.GroupNameBradevia + " " + fc.NodeCKeys[0].ToString() + " " +
                            fc.NodeCKeys[1].ToString() + " " + fc.NodeCKeys[2].ToString() + " " + fc.NodeCKeys[3].ToString());
                        writer.Flush();

                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumSlabs * 100);
                    }
                }
                #endregion

                #endregion

                #region Restraints

                // Only Fixed restraints get a row. restrainBradevia receives the accelerogram
                // direction flags, which are all false unless this is a nonlinear dynamic run
                // whose loads have samples.
                if (model.Collections.Restraints.Collection.Count > 0)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# RESTRAINTS ELEMENT.CONNECTIVITY");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("restraints");
                    writer.WriteLine("nod.name direction");

                    int NumRest = model.Collections.Restraints.Collection.Count;
                    for (int i = 0; i < NumRest; i++)
                    {
                        Restraint r2 = model.Collections.Restraints.Collection.ElementAt(i).Value.GetAs<Restraint>();
                        if (r2.Type == TypeRestraintEnum.Fixed)
                        {
                            writer.WriteLine(r2.NodeCKey1.ToString() + " " + r2.restrainBradevia(Ax, Ay, Az));
                            writer.Flush();
                        }

                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumRest * 100);
                    }
                }
                #endregion

                #region Dynamic Integration scheme

                // Nonlinear dynamics needs an integration scheme, the accelerogram curves, a stage
                // table and, later, base accelerations.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# INTEGRATION SCHEME");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("#");
                    writer.WriteLine("integration.scheme");
                    // Newmark writes beta and gamma, HHT writes alpha only, and any other scheme
                    // value leaves just the scheme keyword.
                    switch (An.BradeviaIntegrationScheme)
                    {
                        case BradeviaIntegrationSchemeEnum.Newmark:
                            writer.WriteLine("scheme = newmark");
                            writer.WriteLine("beta = " + ConvPure(An.DynamicBeta));
                            writer.WriteLine("gamma = " + ConvPure(An.DynamicGamma));
                            break;
                        case BradeviaIntegrationSchemeEnum.HHT:
                            writer.WriteLine("scheme = hilber.hughes.taylor");
                            writer.WriteLine("alpha = " + ConvPure(An.DynamicAlfa));
                            break;
                    }

                    //Define linear curves
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# LINEAR CURVES");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("linear.curves");
                    // start.time is the negated first positive sample time found by
                    // WriteAccelerogrammi. At least one sample with a positive time must exist,
                    // since .Value is read directly.
                    writer.WriteLine("start.time = " + start_time.Value.ToString().Replace(",", "."));

                    // Each curve names its record file without a folder; WriteAccelerogrammi puts
                    // these files in the same folder as the .dat file. All curves use last.line =
                    // len, the X file's line count.
                    if (Ax)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("crv.name = ex");
                        writer.WriteLine("file = " + Path.GetFileName(fileAccX));
                        writer.WriteLine("first.line = 1");
                        writer.WriteLine("last.line = " + Convert.ToString(len));
                        writer.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Ay)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("crv.name = ey");
                        writer.WriteLine("file = " + Path.GetFileName(fileAccY));
                        writer.WriteLine("first.line = 1");
                        writer.WriteLine("last.line = " + Convert.ToString(len));
                        writer.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Az)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("crv.name = ez");
                        writer.WriteLine("file = " + Path.GetFileName(fileAccZ));
                        writer.WriteLine("first.line = 1");
                        writer.WriteLine("last.line = " + Convert.ToString(len));
                        writer.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# EQUILIBRIUM STAGES");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# End of stage has to be within the end of the curve, check for it.");
                    writer.WriteLine("equilibrium.stages");
                    writer.WriteLine("end.of.stage    steps");
                    // One row per StageItems entry, in the collection's enumeration order; stage
                    // ends are written as given, without comparison to the curve length.
                    foreach (StageItem item in An.StageItems.Values)
                    {
                        writer.WriteLine(ConvPure(item.EndOfStages) + " " + ConvPure(item.Steps));
                    }
                    writer.WriteLine("#");
                }
                #endregion

                #region applied.loading

                // Modal analyses skip loading entirely and go to the eigenvalue block in the else
                // branch, which ends the file.
                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# applied.loading");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("applied.loading");

                    // first is shared by frames, slabs and nodes. It is reset at each chain step,
                    // so each step writes its own load-kind header.
                    bool first = true;
                    string exrepload = "";
                    int chainStep = 1;
                    int chainLength = aVettRif.Count;

                    // Loads are written from the oldest analysis in the chain to this one.
                    // PrepareModelForAnalysis regenerates the model's loads for each step's
                    // analysis and combination just before that step's rows are read.
                    for (int i = chainLength - 1; i >= 0; i--)
                    {
                        var AnKey = aVettRif[i].AnalysisKey;
                        var combinationKey = aVettRif[i].CombinationKey;
                        var ana = AllAnalyses[AnKey];
                        first = true;

                        PrepareModelForAnalysis(model.Collections, ana, combinationKey, PathSessionDir);

                        // All three flags are fixed at 1, so every branch below runs and the load
                        // kind depends only on the analysis type and the chain position.
                        int findF = 1;
                        int findSl = 1;
                        int findNC = 1;
                        // Static nonlinear: in a chain of two or more entries, the oldest step
                        // writes initial.loads and later steps write proportional.loads, while a
                        // standalone analysis writes proportional.loads. Example chain [this,
                        // previous]: previous gives initial.loads and this gives
                        // proportional.loads. Nonlinear dynamics always uses initial.loads. The
                        // other types leave exrepload empty, so an empty line stands where the
                        // load kind goes.
                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                        {
                            if ((findNC + findSl + findF) > 0)
                            {
                                if (chainStep == 1 && chainLength > 1)
                                {
                                    exrepload = "initial.loads";
                                }
                                else
                                {
                                    exrepload = "proportional.loads";
                                }
                            }
                        }
                        else if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                        {
                            if ((findNC + findSl + findF) > 0)
                            {
                                exrepload = "initial.loads";
                            }
                        }

                        if (findF > 0)
                        {
                            #region Frame linear loads
                            NumFrame = model.Collections.Frames.Collection.Count;
                            for (int frameIndex = 0; frameIndex < NumFrame; frameIndex++)
                            {
                                ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(frameIndex) / NumFrame * 100);
                                Frame fo = model.Collections.Frames.Collection.ElementAt(frameIndex).Value.GetAs<Frame>();

                                Vector3 LL = new Vector3(Convert.ToSingle(fo.Qx1), Convert.ToSingle(fo.Qy1), Convert.ToSingle(fo.Qz1));
                                // Only frames with a non-zero load vector get a row; the vector is
                                // rotated from the frame's axes to global axes before writing.
                                if (LL.Length() > 0)
                                {
                                        if (first)
                                        {
                                            first = false;
                                            writer.WriteLine(exrepload);
                                            writer.WriteLine("elm.name type value");
                                        }
                                    LL = fo.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(LL);

                                    // udl1 rows carry the three global force-per-length
                                    // components.
                                    writer.WriteLine("F" + fo.Key.ToString() + " udl1 " + ConvForcePerLen(LL.X) + " " + ConvForcePerLen(LL.Y) + " " + ConvForcePerLen(LL.Z));

                                    writer.Flush();
                                }
                            }
                            #endregion
                        }

                        if (findSl > 0)
                        {
                            #region Slab applied loads
                            NumSlabs = model.Collections.Slabs.Collection.Count;
                            for (int slabIndex = 0; slabIndex < NumSlabs; slabIndex++)
                            {
                                ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(slabIndex) / NumSlabs * 100);

                                KeyValuePair<int, Slab> kp = model.Collections.Slabs.Collection.ElementAt(slabIndex);
                                Slab fo = kp.Value.GetAs<Slab>();

                                Vector3 LL = new Vector3(Convert.ToSingle(fo.Qx), Convert.ToSingle(fo.Qy), Convert.ToSingle(fo.Qz));
                                if (LL.Length() > 0)
                                {                                       
                                        if (first)
                                        {
                                            first = false;
                                            writer.WriteLine(exrepload);
                                            writer.WriteLine("elm.name type value");
                                        }
                                    LL = fo.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(LL);
                                    // Slab rows use the same layout, converted as force per
                                    // surface.
                                    writer.WriteLine("SL" + fo.Key.ToString() + " udl1 " + ConvForcePerSurface(LL.X) + " " + ConvForcePerSurface(LL.Y) + " " + ConvForcePerSurface(LL.Z));
                                }
                            }
                            #endregion
                        }

                        if (findNC > 0)
                        {
                            #region Nodes loads

                            // Node loads track their own header flag per chain step, separate from
                            // the one shared by frames and slabs.
                            bool first1 = true;

                            int NumNode = model.Collections.NodeC.Collection.Count;
                            for (int nodeIndex = 0; nodeIndex < NumNode; nodeIndex++)
                            {
                                ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(nodeIndex) / NumNode * 100);

                                KeyValuePair<int, NodeC> kp = model.Collections.NodeC.Collection.ElementAt(nodeIndex);
                                NodeC fo = kp.Value.GetAs<NodeC>();

                                // Max or Min being non-zero means at least one of the six
                                // components is non-zero.
                                if (fo.P.Max() != 0 || fo.P.Min() != 0)
                                {
                                    if (first)
                                    {
                                        first = false;
                                    }

                                    // Node loads get their own load kind and sub-header once per
                                    // chain step, so the load kind is written once even when node
                                    // loads come first.
                                    if (first1)
                                    {
                                        first1 = false;
                                        writer.WriteLine(exrepload);
                                        writer.WriteLine("nod.name direction type value");
                                    }


                                    // Indices 0 to 2 are written as x, y and z forces and 3 to 5
                                    // as rx, ry and rz moments through ConvMoment. Only non-zero
                                    // components get a row, and all rows carry the 'force' type
                                    // word.
                                    if (fo.P[0] != 0)
                                    {
                                        writer.WriteLine(fo.Key.ToString() + " x force " + ConvForce(fo.P[0]));
                                    }

                                    if (fo.P[1] != 0)
                                    {
                                        writer.WriteLine(fo.Key.ToString() + " y force " + ConvForce(fo.P[1]));
                                    }

                                    if (fo.P[2] != 0)
                                    {
                                        writer.WriteLine(fo.Key.ToString() + " z force " + ConvForce(fo.P[2]));
                                    }

                                    if (fo.P[3] != 0)
                                    {
                                        writer.WriteLine(fo.Key.ToString() + " rx force " + ConvMoment(fo.P[3]));
                                    }

                                    if (fo.P[4] != 0)
                                    {
                                        writer.WriteLine(fo.Key.ToString() + " ry force " + ConvMoment(fo.P[4]));
                                    }

                                    if (fo.P[5] != 0)
                                    {
                                        writer.WriteLine(fo.Key.ToString() + " rz force " + ConvMoment(fo.P[5]));
                                    }

                                }
                            }

                            #endregion
                        }

                        chainStep += 1;
                    }

                    // Base accelerations: each Fixed restraint node gets one row per active
                    // direction, referencing curve ex, ey or ez.
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear && model.Collections.Restraints.Collection.Count > 0)
                    {
                        writer.WriteLine("dynamic.loads");
                        writer.WriteLine("nod.name   direction   type   crv.name   value");

                        Restraint r2;
                        int NumRest = model.Collections.Restraints.Collection.Count;

                        for (int i = 0; i < NumRest; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumRest * 100);
                            r2 = model.Collections.Restraints.Collection.ElementAt(i).Value.GetAs<Restraint>();
                            if (r2.Type == TypeRestraintEnum.Fixed)
                            {
                                // The scale factor always comes from the first dynamic load, so
                                // DynamicLoads must hold at least one entry whenever a Fixed
                                // restraint exists.
                                DynamicLoad dyn = An.DynamicLoads.Values.ElementAt(0);
                                if (Ax)
                                {
                                    writer.WriteLine(r2.NodeCKey1.ToString() + "   x   a  ex " + dyn.ScaleFactor.ToString());
                                }
                                if (Ay)
                                {
                                    writer.WriteLine(r2.NodeCKey1.ToString() + "   y   a  ey " + dyn.ScaleFactor.ToString());
                                }
                                if (Az)
                                {
                                    writer.WriteLine(r2.NodeCKey1.ToString() + "   z   a  ez " + dyn.ScaleFactor.ToString());
                                }

                                writer.Flush();
                            }
                        }
                    }

                    // Static nonlinear phases: consecutive items of one kind share a header, and
                    // switching kind writes the other header again. Example: Force, Force,
                    // Displacement, Force gives a load.control header and two rows, a
                    // displacement.control header and one row, then a load.control header again
                    // with one row.
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("phases");

                        bool first1 = true;
                        bool first2 = true;

                        foreach (BradeviaPhaseItem item in An.BradeviaPhases.Values)
                        {
                            switch (item.Phase)
                            {
                                case BradeviaPhaseTypeEnum.Force:
                                    if (first1)
                                    {
                                        first2 = true;
                                        first1 = false;
                                        writer.WriteLine("load.control");
                                        writer.WriteLine("increment path steps");
                                    }
                                    writer.WriteLine(ConvPure(item.Increment) + " " + item.GetPath() + " " + item.Steps.ToString());

                                    break;
                                case BradeviaPhaseTypeEnum.Displacement:
                                    if (first2)
                                    {
                                        first1 = true;
                                        first2 = false;
                                        writer.WriteLine("displacement.control");
                                        writer.WriteLine("nod.name dire increment path steps");
                                    }

                                    // Displacement control needs a model point on a node; points
                                    // on other element types write no row.
                                    ModelPoint mp = model.Collections.ModelPoints.Get(item.ModelPointKey) as ModelPoint;

                                    if (mp.ElementType == ElementTypeEnum.Node)
                                    {
                                        Node nd = model.Collections.Nodes.Get(mp.ElementKey).GetAs<Node>();
                                        // The controlled compute node is the node's first
                                        // connected NodeC, or -1 when the node has none.
                                        int ncKey = -1;
                                        if (nd.NodecConnected.Count() > 0)
                                        {
                                            ncKey = nd.NodecConnected.First();
                                        }
                                        writer.WriteLine(ncKey.ToString() + " " + item.DirectionName + " " + ConvPure(item.Increment) + " " + item.GetPath() + " " + ConvPure(item.Steps));
                                    }
                                    break;
                            }
                        }
                    }
                }
                #endregion

                #region Eigenvalue analysis
                else
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# EIGEN PROBLEM ");
                    writer.WriteLine("# ==================================");
                    // The Lanczos settings are fixed literals here, not fields of the analysis.
                    writer.WriteLine(" lanczos");
                    writer.WriteLine("number = 3");
                    writer.WriteLine("w.min = 0");
                    writer.WriteLine("w.max = 1.e10");
                    writer.WriteLine("shift = 0");
                    writer.WriteLine("steps = 100");
                    writer.WriteLine(" ");
                    writer.WriteLine("end");

                    // Returning inside try still runs the finally block, so the modal file is
                    // closed, and the solver, iteration, convergence and output sections are not
                    // written to it.
                    return;
                }
                #endregion

                #region Solution of equations
                // pardiso is fixed at 0 here, so files from this writer select the frontal solver.
                int pardiso = 0;
                writer.WriteLine("# ==================================");
                writer.WriteLine("# Solution of the equations ");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");


                writer.WriteLine("solution.of.equations");
                if (pardiso != 0)
                {
                    writer.WriteLine("solver = mumps # MUMPS = Multifrontal Massively Parallel sparse direct Solver");
                }
                else
                {
                    writer.WriteLine("solver = frontal");
                }
                #endregion

                #region Iteration Strategy
                writer.WriteLine("# ==================================");
                writer.WriteLine("# iterative.strategy");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("iterative.strategy");
                writer.WriteLine("# number.of.iterations The maximum number of iterations performed for each increment. Default = 10");
                writer.WriteLine("# initial.reformations The number of initial reformations of the tangent stiffness matrix ");
                writer.WriteLine("#                      within an increment. Default = 10");
                writer.WriteLine("# step.reduction The step reduction factor used when convergence is not achieved. Default = 5");
                writer.WriteLine("# divergence.iteration The iteration after which divergence checks are performed. Default = 6");
                writer.WriteLine("# scaled.iterations Number of iterations (> 2) after divergence over which the iterative ");
                writer.WriteLine("#                   displacement corrections are gradually scaled from zero to their full value. Default = 1 (scaling off)");
                writer.WriteLine("# tol.relax.level Step-reduction level (0 to 3) from and above which tolerance relaxation");
                writer.WriteLine("#                 (between tolerance and maximum.tolerance) is allowed. Default = 0");
                writer.WriteLine("# maximum.convergence The maximum convergance value allowed for any iteration Default = 1000");
                writer.WriteLine("#");


                // These values are written as they are stored on the analysis, using their default
                // string form rather than a Conv* helper.
                writer.WriteLine("number.of.iterations = " + An.MaxIterations);
                writer.WriteLine("initial.reformations = " + An.InitialReformations);
                writer.WriteLine("step.reduction = " + An.StepReduction);
                writer.WriteLine("divergence.iteration = " + An.DivergenceIteration);
                // Scaled iterations and tolerance relaxation level are written behind a leading
                // '#'.
                writer.WriteLine("#scaled.iterations = " + An.ScaledIterations);
                writer.WriteLine("#tol.relax.level = " + An.TotalRelaxLevel);
                writer.WriteLine("maximum.convergence = " + An.MaximumConvergence);
                writer.WriteLine("#");
                #endregion

                #region Convergency Criteria
                writer.WriteLine("# ==================================");
                writer.WriteLine("# convergence.criteria");
                writer.WriteLine("# ==================================");
                writer.WriteLine("convergence.criteria  ");
                // The tolerance is always written; which reference values follow depends on the
                // chosen criterion, and an unlisted criterion writes none.
                writer.WriteLine("tolerance = " + ConvPure(An.ConvergenceTolerance));
                switch (An.BradeviaConvergenceCriteria)
                {
                    case ConvegenceCriteriaEnum.ForceMoment:
                        writer.WriteLine("force.ref = " + ConvPure(An.ConvergenceToleranceForce));
                        writer.WriteLine("moment.ref = " + ConvPure(An.ConvergenceToleranceMoment));
                        break;
                    case ConvegenceCriteriaEnum.DispRotation:
                        writer.WriteLine("displacement.ref = " + ConvPure(An.ConvergenceToleranceDisplacement));
                        writer.WriteLine("rotation.ref = " + ConvPure(An.ConvergenceToleranceRotation));
                        break;
                    case ConvegenceCriteriaEnum.Work:
                        writer.WriteLine("work.ref = " + ConvPure(An.WorkReference));
                        break;
                }
                writer.WriteLine("maximum.tolerance = " + ConvPure(An.MaximumTolerance));
                #endregion

                #region Output
                writer.WriteLine("# ==================================");
                writer.WriteLine("# output");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("output");

                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                    case TypeAnalysisEnum.StaticNonLinear:
                    case TypeAnalysisEnum.DynamicLinear:
                    case TypeAnalysisEnum.DynamicNonLinear:
                        // Write, not WriteLine: the stress and local options stay on the same
                        // line, which the WriteLine(" ") below ends.
                        writer.Write("frequency " + An.OutputFrequency);
                        if (An.hasStress)
                            writer.Write(" stress");

                        if (An.LocalDisplacement)
                            writer.Write(" local");
                        break;
                    case TypeAnalysisEnum.Modal:
                        writer.WriteLine("eige " + ConvPure(An.NumberOfEigenModes));

                        break;
                }

                writer.WriteLine(" ");
                writer.WriteLine("end");

                #endregion

            }
            finally
            {
                // Disposal flushes and closes the file on every path out of the try block,
                // exceptions and the modal return included.
                if (writer != null) ((IDisposable)writer).Dispose();
            }
            
        }

        /// <summary>
        /// Write the acceleration file for NL Dynamic
        /// </summary>
        /// <param name="model"></param>
        /// <param name="An"></param>
        /// <param name="filename"></param>
        /// <param name="Ax"></param>
        /// <param name="Ay"></param>
        /// <param name="Az"></param>
        /// <param name="fileAccX"></param>
        /// <param name="fileAccY"></param>
        /// <param name="fileAccZ"></param>
        /// <param name="lenX"></param>
        /// <param name="start_time"></param>
        void WriteAccelerogrammi(Model model, Analysis An, string filename, out bool Ax, out bool Ay, out bool Az, out string fileAccX, out string fileAccY, out string fileAccZ, out int lenX, out double? start_time)
        {
            // start_time stays null unless the X pass meets a sample with a positive time.
            start_time = null;
            string absdir = Path.GetDirectoryName(filename);
            // Record file names depend only on the analysis key and direction, so every
            // combination of one analysis writes to the same three paths.
            fileAccX = absdir + "\\" + "ex_record" + An.Key.ToString() + ".txt";
            fileAccY = absdir + "\\" + "ey_record" + An.Key.ToString() + ".txt";
            fileAccZ = absdir + "\\" + "ez_record" + An.Key.ToString() + ".txt";
            lenX = 0;
            int leny = 0;
            int lenz = 0;

            // Only nonlinear dynamics writes records; for any other type the counts stay 0 and all
            // three flags come back false.
            if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
            {
                //ex
                double summing_px = 0;
                using (StreamWriter writer = new StreamWriter(fileAccX, false))
                {
                    lenX = 0;
                    // Dynamic loads are joined end to end in time: each function's times are
                    // shifted by the sum of the last times of the functions before it. Example:
                    // with functions ending at 10 and 5, the second one's samples are written from
                    // 10 to 15.
                    for (int i = 0, len = An.DynamicLoads.Values.Count; i < len; i++)
                    {
                        DynamicLoad dl = An.DynamicLoads.Values.ElementAt(i);
                        LoadDynamicFunction lg = model.Collections.Templates[dl.LoadFunctionKey] as LoadDynamicFunction;
                        // GetDir picks the function's component for this direction, but every
                        // sample still gets a line. All three files therefore have one line per
                        // sample, and lenX, leny and lenz come out equal.
                        int dx = lg.GetDir(DirectionEnum.X);
                        for (int j = 0, len1 = lg.Values.Count; j < len1; j++)
                        {
                            LoadDynamicFunctionItem item = lg.Values.ElementAt(j);
                            // The offset time is rounded to five decimals. The first positive one,
                            // negated, becomes start_time: samples at 0 and 0.02 give -0.02.
                            double time = Math.Round(summing_px + item.Time, 5);
                            if (!start_time.HasValue && time > 0)
                            {
                                start_time = -time;
                            }

                            // Two spaces before a negative number and three before a non-negative
                            // one keep the columns aligned, since the minus sign takes the missing
                            // place.
                            if (time < 0)
                                writer.Write("  ");
                            else
                                writer.Write("   ");

                            writer.Write(item.GetTimeString(time));
                            if (item.GetValue(dx) < 0)
                                writer.Write("  ");
                            else
                                writer.Write("   ");

                            // The value text comes from the item, with the load's ScaleFactor
                            // passed in together with the direction index.
                            writer.WriteLine(item.GetValueString(dx, dl.ScaleFactor));
                            lenX += 1;
                        }
                        // The offset grows by the last sample's time of this function, taken as
                        // its length.
                        summing_px += lg.Values.Last().Time;
                    }
                }
                //ey
                summing_px = 0;
                using (StreamWriter writer = new StreamWriter(fileAccY, false))
                {
                    leny = 0;
                    for (int i = 0, len = An.DynamicLoads.Values.Count; i < len; i++)
                    {
                        DynamicLoad dl = An.DynamicLoads.Values.ElementAt(i);
                        LoadDynamicFunction lg = model.Collections.Templates[dl.LoadFunctionKey] as LoadDynamicFunction;
                        int dy = lg.GetDir(DirectionEnum.Y);
                        for (int j = 0, len1 = lg.Values.Count; j < len1; j++)
                        {
                            LoadDynamicFunctionItem item = lg.Values.ElementAt(j);
                            double time = Math.Round(summing_px + item.Time, 5);
                            if (time < 0)
                                writer.Write("  ");
                            else
                                writer.Write("   ");

                            writer.Write(item.GetTimeString(time));
                            if (item.GetValue(dy) < 0)
                                writer.Write("  ");
                            else
                                writer.Write("   ");
                            writer.WriteLine(item.GetValueString(dy, dl.ScaleFactor));
                            leny += 1;
                        }
                        summing_px += lg.Values.Last().Time;
                    }
                }
                //ez
                summing_px = 0;
                using (StreamWriter writer = new StreamWriter(fileAccZ, false))
                {
                    lenz = 0;
                    for (int i = 0, len = An.DynamicLoads.Values.Count; i < len; i++)
                    {
                        DynamicLoad dl = An.DynamicLoads.Values.ElementAt(i);
                        LoadDynamicFunction lg = model.Collections.Templates[dl.LoadFunctionKey] as LoadDynamicFunction;
                        int dz = lg.GetDir(DirectionEnum.Z);
                        for (int j = 0, len1 = lg.Values.Count; j < len1; j++)
                        {
                            LoadDynamicFunctionItem item = lg.Values.ElementAt(j);
                            double time = Math.Round(summing_px + item.Time, 5);
                            if (time < 0)
                                writer.Write("  ");
                            else
                                writer.Write("   ");

                            writer.Write(item.GetTimeString(time));
                            if (item.GetValue(dz) < 0)
                                writer.Write("  ");
                            else
                                writer.Write("   ");
                            writer.WriteLine(item.GetValueString(dz, dl.ScaleFactor));
                            lenz += 1;
                        }
                        summing_px += lg.Values.Last().Time;
                    }
                }
            }

            // A direction counts as present when its file has any line; since the counts are
            // equal, the three flags always agree.
            Ax = lenX > 0;
            Ay = leny > 0;
            Az = lenz > 0;
        }

        #endregion

        #region MakeFileDatPartition

        /// <summary>
        /// Write a file *.dat for each requested analysis partition
        /// </summary>
        /// <param name="model"></param>
        /// <param name="AllAnalyses"></param>
        /// <param name="LoadFunctions"></param>
        /// <param name="An"></param>
        /// <param name="Combination"></param>
        /// <param name="PathSessionDir"></param>
        /// <param name="filename"></param>
        public void MakeFileDatPartition(Model model, SortedList<int, Analysis> AllAnalyses, SortedList<int, LoadFunction> LoadFunctions, Analysis An, int Combination, string PathSessionDir, string filename)
        {
            #region Analysis References, PrepareModel and Loads

            //Analysis references for idealization analysis
            int Ak = An.InitialAnalysisKey;
            // The restart chain is built the same way as in MakeFileDat: this analysis first, then
            // each predecessor reached through InitialAnalysisKey.
            List<AnalysisReference> aVettRif = new List<AnalysisReference>();
            aVettRif.Add(new AnalysisReference(An.Key, Combination));

            while (Ak > 0)
            {
                var ana = AllAnalyses[Ak];
                var CombKey = ana.States.ContainsKey(Combination) ? Combination : ana.States.First().Key;
                aVettRif.Add(new AnalysisReference(Ak, CombKey));
                Ak = ana.InitialAnalysisKey;
            }

            //Adattamento del modello per l'analisi corrente
            if (aVettRif.Count == 1)
            {
                // A standalone analysis has its loads generated once here, for all its partition
                // files. Chains are instead prepared step by step inside the recursive writer.
                var AnKey = aVettRif[0].AnalysisKey;
                var combinationKey = aVettRif[0].CombinationKey;
                var ana = AllAnalyses[AnKey];
                this.PrepareModelForAnalysis(model.Collections, ana, combinationKey, PathSessionDir);
            }
            else if (aVettRif.Count > 2)
            {
                // Chains of three or more are logged here, and the recursive writer logs them
                // again for each file it writes.
                EventLoggerAndDebug.Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.NonCriticalError);
                EventLoggerAndDebug.Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination.ToString() + ")", DebugLevel.Info);
                int count = 1;
                for (int i = aVettRif.Count - 1; i >= 0; i--)
                {
                    var AnKey = aVettRif[i].AnalysisKey;
                    var combinationKey = aVettRif[i].CombinationKey;
                    var ana = AllAnalyses[AnKey];
                    EventLoggerAndDebug.Logger.Log(count.ToString() + ") Analyses: " + ana.Name + " (" + combinationKey.ToString() + ")", DebugLevel.Info);
                    count = count + 1;
                }
            }

            #endregion

            #region Definition of sub models

            // File counter shared by the whole recursion through ref; the main group's file is
            // number 0.
            int id = 0;
            //Read accelerogram
            bool Ax;
            bool Ay;
            bool Az;
            string fileAccX;
            string fileAccY;
            string fileAccZ;
            int len;
            double? start_time;
            // The accelerogram files are written once, and their paths, flags, line count and
            // start time are reused by every partition file.
            this.WriteAccelerogrammi(model, An, filename, out Ax, out Ay, out Az, out fileAccX, out fileAccY, out fileAccZ, out len, out start_time);

            //Find sub models

            this.LogAnalysisEvent_RaiseEvent("Finding elements for each partition..");
            // Math.Round leaves -1 unchanged, so listeners receive -1 unless the previous value
            // was already -1.
            this.ProgressAnalysisEvent_RaiseEvent(-1);
            // Group keys on model elements are reset and then assigned from the main group down.
            // Every membership test in the recursive writer, through CheckInGroup and
            // IsNodeCinGroup, compares against these keys.
            GroupObjectOperations.SetGroupKeyZero(model.Collections);
            GroupObjectOperations.SetGroupKeys(model.Collections, An.MainGroupKey);
            //Write partition files
            MakeFileDatPartition(ref id, model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, filename,
                fileAccX, fileAccY, fileAccZ, Ax, Ay, Az, len, start_time, An.MainGroupKey);
            #endregion
        }
        
        /// <summary>
        /// Write a file *.dat for each requested analysis group
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <param name="AllAnalyses"></param>
        /// <param name="LoadFunctions"></param>
        /// <param name="An"></param>
        /// <param name="Combination"></param>
        /// <param name="PathSessionDir"></param>
        /// <param name="filename"></param>
        /// <param name="GroupKey"></param>
        public void MakeFileDatPartition(ref int id, Model model, SortedList<int, Analysis> AllAnalyses,
            SortedList<int, LoadFunction> LoadFunctions, Analysis An, int Combination,
            string PathSessionDir, string filename, string fileAccX, string fileAccY, string fileAccZ,
            bool Ax, bool Ay, bool Az, int len, double? start_time, int GroupKey)
        {
            #region Complete exported file name
            
            // GroupKey must name a GroupObjects template. N caches its element count; when it is
            // 0, every element table of this file is skipped, leaving headers, partition data and
            // solver settings.
            GroupObjects tmplGp = model.Collections.Templates[GroupKey] as GroupObjects;
            tmplGp.N = tmplGp.ElementKeys.Count;
            // ParentRank records this file's number; the children's files write it as parent.rank.
            tmplGp.ParentRank = id;

            bool viniloadadd;
            
            string nameExtended;
            // The main file keeps the given name, and later ones add '#' and a three-digit number.
            // Example: Run.dat with id 4 becomes Run#004.dat in the same folder.
            if (id > 0)
            {
                //Append partition nomber on the corresponding .dat header
                nameExtended = Path.GetDirectoryName(filename) + '\\' + Path.GetFileNameWithoutExtension(filename) + "#" + id.ToString("000") + ".dat";
            }
            else
            {
                nameExtended = filename;
            }

            #endregion   

            #region Header
            this.LogAnalysisEvent_RaiseEvent("Writing file: " + Path.GetFileName(nameExtended));
            this.ProgressAnalysisEvent_RaiseEvent(0);
            // Each call writes and closes its own file before the recursion into children at the
            // end.
            StreamWriter writer = new StreamWriter(nameExtended, false);
            try
            {
                writer.WriteLine("# ==================================");
                writer.WriteLine("# Analysis definition");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");

                // In these files the dynamic header writes only the stiffness damping parameter;
                // the accelerograms were already written by the caller.
                switch (An.AnalysisTypeEnum)
                {
                    case TypeAnalysisEnum.StaticLinear:
                    case TypeAnalysisEnum.StaticNonLinear:
                        writer.WriteLine("analysis 3d.full statics");
                        break;
                    case TypeAnalysisEnum.DynamicLinear:
                    case TypeAnalysisEnum.DynamicNonLinear:
                        writer.WriteLine("analysis 3d.full dynamics");

                        writer.WriteLine("default.parameters");
                        writer.WriteLine("stiffness.damping.parameter = " + ConvPure(An.BradeviaStiffDampingParameter));

                        break;
                    case TypeAnalysisEnum.Modal:
                        writer.WriteLine("analysis 3d.full eigenvalue");
                        break;
                }
                writer.WriteLine("#");
                #endregion

                #region Materials

                writer.WriteLine("# ==================================");
                writer.WriteLine("# Materials");
                writer.WriteLine("# ==================================");
                writer.WriteLine("materials");
                writer.WriteLine("mat.name model properties");
                LogAnalysisEvent_RaiseEvent("Writing tables..");
                LogAnalysisEvent_RaiseEvent("Materials..");
                int k = 0;
                int templateCount = model.Collections.Templates.Count;
                for (int templateIndex = 0; templateIndex < templateCount; templateIndex++)
                {
                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(templateIndex) / templateCount * 100);
                    KeyValuePair<int, TemplateBase> kp = model.Collections.Templates.ElementAt(templateIndex);
                    TemplateBase tmpl = kp.Value;
                    // Same purpose-group test as in MakeFileDat, with one extra branch for masonry
                    // below.
                    if (PurposeTypeManager.SamePurposeTypeGroup(tmpl.PurposeType, PurposeTypeEnum.MasonryMaterial))
                    {
                        if (tmpl.PurposeType == PurposeTypeEnum.SteelMaterial)
                        {
                            var steel = tmpl as SteelMaterial;
                            k += 1;
                            steel.NameBradevia = "MAT" + k;
                            writer.WriteLine("#" + steel.NameBradevia + " = " + steel.Name);
                            if (steel.ElasticTraz)
                                writer.WriteLine(steel.NameBradevia + " stl1 " + ConvTension(steel.E) + " " + ConvTension(steel.fydTraz * 1e3f) + " " + ConvPure(steel.MuTraction));
                            else
                                writer.WriteLine(steel.NameBradevia + " stl1 " + ConvTension(steel.E) + " " + ConvTension(steel.fydTraz) + " " + ConvPure(steel.MuTraction));
                        }
                        if (tmpl.PurposeType == PurposeTypeEnum.ConcreteMaterial)
                        {
                            var cc = tmpl as ConcreteMaterial;
                            k += 1;
                            cc.NameBradevia = "MAT" + k;
                            writer.WriteLine("#" + cc.NameBradevia + " = " + cc.Name);
                            switch (cc.ConstitutiveLaw)
                            {
                                case ConstitutiveLawConcreteEnum.BradeviaCon1:
                                    writer.WriteLine(cc.NameBradevia + " con1 " + ConvTension(cc.Ec1) + " " + ConvTension(cc.fc1) + " " + ConvTension(cc.Ec2) + " " + ConvTension(cc.fc2) + " " + ConvTension(cc.Et1) + " " + ConvTension(cc.ft) + " " + ConvTension(cc.Et2) + " " + ConvPure(cc.Alpha));
                                    break;
                                case ConstitutiveLawConcreteEnum.BradeviaCon11:
                                    writer.WriteLine(cc.NameBradevia + " con11 " + ConvTension(cc.E) + " " + cc.E_r2.ToString() + " " + cc.E_T1.ToString() + " " + cc.E_T2.ToString() + " " + cc.E_T3.ToString() + " &");
                                    writer.WriteLine(ConvPure(cc.Poisson) + " " + cc.Poisson_r2.ToString() + " " + cc.Poisson_T1.ToString() + " " + cc.Poisson_T2.ToString() + " " + cc.Poisson_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.ft) + " " + cc.ft_r2.ToString() + " " + cc.ft_T1.ToString() + " " + cc.ft_T2.ToString() + " " + cc.ft_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.a) + " " + cc.a_r2.ToString() + " " + cc.a_T1.ToString() + " " + cc.a_T2.ToString() + " " + cc.a_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.EpsTh) + " " + cc.EpsTh_r2.ToString() + " " + cc.EpsTh_T1.ToString() + " " + cc.EpsTh_T2.ToString() + " " + cc.EpsTh_T3.ToString() + " &");
                                    writer.WriteLine(ConvTension(cc.fc) + " " + cc.fc_r2.ToString() + " " + cc.fc_T1.ToString() + " " + cc.fc_T2.ToString() + " " + cc.fc_T3.ToString() + " &");
                                    writer.WriteLine(ConvPure(cc.Sc) + " " + ConvPure(cc.Rc) + " " + ConvPure(cc.Mc) + " " + ConvPure(cc.Bc) + " " + ConvPure(cc.Bs) + " " + ConvPure(cc.PhiS) + " " + ConvPure(cc.GammaS));
                                    break;
                            }
                        }

                        // Masonry templates are written here as 'beth' materials with E and
                        // Poisson; the template must be an ElasticIsotropicMaterial for the cast
                        // to give a usable object.
                        if (tmpl.PurposeType == PurposeTypeEnum.MasonryMaterial)
                        {
                            var elasticMaterial = tmpl as ElasticIsotropicMaterial;
                            k += 1;
                            elasticMaterial.NameBradevia = "MAT" + k;
                            writer.WriteLine("#" + elasticMaterial.NameBradevia + " = " + elasticMaterial.Name);
                            writer.WriteLine(elasticMaterial.NameBradevia + " beth " + ConvTension(elasticMaterial.E) + " " + ConvPure(elasticMaterial.Poisson));
                        }
                    }

                }

                #endregion

                #region Sections

                writer.WriteLine("# ==================================");
                writer.WriteLine("# Sections");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("sections");
                writer.WriteLine("sec.name type mat.name dimensions");
                LogAnalysisEvent_RaiseEvent("Sections..");
                k = 0;
                int templateCountForSections = model.Collections.Templates.Count;
                for (int templateIndex = 0; templateIndex < templateCountForSections; templateIndex++)
                {
                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(templateIndex) / templateCountForSections * 100);
                    KeyValuePair<int, TemplateBase> kp = model.Collections.Templates.ElementAt(templateIndex);
                    TemplateBase tmpl = kp.Value;
                    switch (tmpl.PurposeType)
                    {
                        //RC
                        case PurposeTypeEnum.RectangularSection:
                            // As in MakeFileDat, unused rectangular sections are skipped before a
                            // SEC number is taken.
                            if (!FrameOperations.CatchIfTemplateIsUsed(tmpl, model.Collections))
                                continue;
                            else
                            {
                                var section = tmpl as RectangularSectionTemplate;
                                k += 1;
                                section.NameBradevia = "SEC" + k;
                                writer.WriteLine("#" + section.NameBradevia + " = " + section.Name);
                                if (section.IsReinforced)
                                    writer.WriteLine(section.NameBradevia + " rcts " + model.Collections.Templates[section.ReinforcementMaterialKey].NameBradevia + " " + model.Collections.Templates[section.UnconfinedMaterialKey].NameBradevia + " " + model.Collections.Templates[section.ConfinedMaterialKey].NameBradevia + " " + ConvLen(section.Df) + " " + ConvLen(section.Dw) + " " + ConvLen(section.df) + " " + ConvLen(section.dw) + " " + ConvLen(section.Bf) + " " + ConvLen(section.Bw) + " " + ConvLen(section.bf) + " " + ConvLen(section.bw) + " " + section.ReinforcementInfo(unit));
                                else
                                    writer.WriteLine(section.NameBradevia + " rss " + model.Collections.Templates[section.MaterialKey].NameBradevia + " " + ConvLen(section.B) + " " + ConvLen(section.H));
                            }
                            break;
                        //Slab Composite
                        case PurposeTypeEnum.SlabCompositeSection:
                            {
                                if (Slab.CatchIfTemplateIsUsed(tmpl, model.Collections))
                                {
                                    var slabSection = tmpl as SlabCompositeSectionTemplate;
                                    k += 1;
                                    slabSection.NameBradevia = "SEC" + k;
                                    writer.WriteLine("#" + slabSection.NameBradevia + " = " + slabSection.Name);
                                    // In partition files R is written through ConvPure as it is
                                    // stored.
                                    writer.WriteLine(slabSection.NameBradevia + " cslb " + model.Collections.Templates[slabSection.DeckParallelMaterialKey].NameBradevia + " " + model.Collections.Templates[slabSection.DeckOrthoMaterialKey].NameBradevia + " " + model.Collections.Templates[slabSection.ReinforcementMaterialKey].NameBradevia + " " + model.Collections.Templates[slabSection.MaterialKey].NameBradevia + " " + ConvLen(slabSection.T) + " " + ConvLen(slabSection.H) + " " + ConvPure(slabSection.R) + " " + ConvLen(slabSection.Td) + " " + ConvLen(slabSection.Tx1()) + " " + ConvLen(slabSection.Dx1) + " " + ConvLen(slabSection.Ty1()) + " " + ConvLen(slabSection.Dy1) + " " + ConvLen(slabSection.Tx2()) + " " + ConvLen(slabSection.Dx2) + " " + ConvLen(slabSection.Ty2()) + " " + ConvLen(slabSection.Dy2));
                                }
                                break;
                            }
                        default:
                            break;
                    }
                }

                #endregion

                #region References for continuation analyses

                // The chain is rebuilt in each call, because this method runs once per group.
                int Ak = An.InitialAnalysisKey;
                List<AnalysisReference> aVettRif = new List<AnalysisReference>();
                aVettRif.Add(new AnalysisReference(An.Key, Combination));

                while (Ak > 0)
                {
                    var ana = AllAnalyses[Ak];
                    var CombKey = ana.States.ContainsKey(Combination) ? Combination : ana.States.First().Key;
                    aVettRif.Add(new AnalysisReference(Ak, CombKey));
                    Ak = ana.InitialAnalysisKey;
                }

                // For modal analyses, the two log lines are written for every file, and loads are
                // regenerated for this analysis's own combination whatever the chain length.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    EventLoggerAndDebug.Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.NonCriticalError);
                    EventLoggerAndDebug.Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination.ToString() + ")", DebugLevel.Info);

                    //need to recalculate always move function
                    var AnKey = aVettRif[0].AnalysisKey;
                    var combinationKey = aVettRif[0].CombinationKey;
                    var ana = AllAnalyses[AnKey];
                    ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, ana, combinationKey, false);
                }

                // check if it is a restart analysis decribed
                if (aVettRif.Count > 2)
                {
                    // Chains of three or more are logged oldest first; dynamic and modal analyses
                    // then regenerate loads for this analysis's combination over the whole model.
                    EventLoggerAndDebug.Logger.Log("Unable to run analysis " + An.Name + " (" + Combination.ToString() + ") because restart from more than one analysis. ", DebugLevel.NonCriticalError);
                    EventLoggerAndDebug.Logger.Log("Restart sequence of the analysis: " + An.Name + " (" + Combination.ToString() + ")", DebugLevel.Info);
                    int count = 1;
                    for (int i = aVettRif.Count - 1; i >= 0; i--)
                    {
                        var AnKey = aVettRif[i].AnalysisKey;
                        var combinationKey = aVettRif[i].CombinationKey;
                        var ana = AllAnalyses[AnKey];
                        EventLoggerAndDebug.Logger.Log(count.ToString() + ") Analyses: " + ana.Name + " (" + combinationKey.ToString() + ")", DebugLevel.Info);
                        count = count + 1;
                    }

                    //need to recalculate always move function
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear || An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                    {
                        var AnKey = aVettRif[0].AnalysisKey;
                        var combinationKey = aVettRif[0].CombinationKey;
                        var ana = AllAnalyses[AnKey];

                        //Generate the static loads over ALL the structure
                        ModelLoadOperations.GenerateLoadsForPushOverAnalysis(model.Collections, ana, combinationKey, false);
                    }
                }
                #endregion
                
                #region Groups

                List<string> GroupNames = new List<string>();
                string headerTable = "";
                string groupNameProperties = null;

                writer.WriteLine("# ==================================");
                writer.WriteLine("# G R O U P S");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("groups");
                LogAnalysisEvent_RaiseEvent("Groups..");

                #region Frames
                LogAnalysisEvent_RaiseEvent("Groups: Frame..");
                
                int NumFrame = model.Collections.Frames.Collection.Count;
                // Frames are filtered by CheckInGroup, so only the group's own frames get beam
                // groups in this file.
                if (tmplGp.N > 0)
                {
                    for (int i = 0; i < NumFrame; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                        KeyValuePair<int, Frame> kp = model.Collections.Frames.Collection.ElementAt(i);
                        Frame fs = kp.Value.GetAs<Frame>();

                        // Membership is a direct match on the element's group key, set by
                        // SetGroupKeys in the outer method.
                        if (this.CheckInGroup(tmplGp, fs) == false)
                            continue;
                        Frame fo = fs;

                        FrameSectionTemplateBase tmplb = model.Collections.Templates[fs.SectionTemplateKey] as FrameSectionTemplateBase;
                        string SectType = tmplb.NameBradevia;

                        switch (fs.TypeBradevia)
                        {
                            case typeBeamBradeviaEnum.cbp3:
                                headerTable = "grp.name sec.name monitoring.point";
                                groupNameProperties = SectType + " " + tmplb.GetMonitoringPoints();
                                SetGroupNameBeam(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                                break;
                            case typeBeamBradeviaEnum.qel3:
                                headerTable = "grp.name sec.name";
                                groupNameProperties = SectType;
                                SetGroupNameBeam(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                                break;
                            case typeBeamBradeviaEnum.qph3:
                                headerTable = "grp.name sec.name subdivision";
                                groupNameProperties = SectType + " " + fs.AutoSubdivisionBradevia.ToString();
                                SetGroupNameBeam(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                                break;
                            default:
                                break;
                        }
                        
                    }
                }
                #endregion

                #region Frame linear mass for dynamic analysis

                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear ||
                    An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    headerTable = "grp.name   mass";
                    GroupNames.Clear();
                    NumFrame = model.Collections.Frames.Collection.Count;
                    LogAnalysisEvent_RaiseEvent("Groups: Frame mass elements..");

                    // This loop does not test membership, so every frame of the model gets a GrLM
                    // group in each file that has elements; only in-group frames are connected to
                    // those groups below.
                    if (tmplGp.N > 0)
                    {
                        for (int i = 0; i < NumFrame; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                            KeyValuePair<int, Frame> kp = model.Collections.Frames.Collection.ElementAt(i);
                            Frame fs = kp.Value.GetAs<Frame>();

                            Frame fo = fs;

                            FrameSectionTemplateBase tmplb = model.Collections.Templates[fs.SectionTemplateKey] as FrameSectionTemplateBase;
                            double area = tmplb.GetA();
                            MaterialBase tmplm = model.Collections.Templates[tmplb.GetMaterialKey()] as MaterialBase;


                            // mass scales with length like force i.e., L^1
                            double LM = 0;

                            Vector3 LL = new Vector3(Convert.ToSingle(fs.Qx1), Convert.ToSingle(fs.Qy1), Convert.ToSingle(fs.Qz1));
                            if (LL.Length() > 0)
                            {
                                //If there are external distributed load applied, correction factor aplied for correct modal analysis
                                LM = LL.Length() / 981.6f;
                                //Apply a factor of 10 for no-sklt models
                                LM = LM * 10;
                            }
                            else
                            {
                                LM = 10 * tmplm.GetGamma() * area / 981.6;
                            }

                            groupNameProperties = LM.ToString("E6").Replace(',', '.');
                            SetGroupNameLinearMass(ref GroupNames, ref fo, headerTable, groupNameProperties, writer);
                        }
                    }
                }

                #endregion

                #region Links
                headerTable = "grp.name       stiffness.parameters";
                GroupNames.Clear();
                LogAnalysisEvent_RaiseEvent("Groups: Links..");
                int NumLinks = model.Collections.Links.Collection.Count;
                if (tmplGp.N > 0)
                {
                    for (int i = 0; i < NumLinks; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumLinks * 100);
                        KeyValuePair<int, Link> kp = model.Collections.Links.Collection.ElementAt(i);
                        Link lnk = kp.Value.GetAs<Link>();

                        if (this.CheckInGroup(tmplGp,lnk) == false)
                            continue;
                        Link linki = lnk;

                        groupNameProperties = linki.GetProperties();
                        SetGroupNameLink(ref GroupNames, ref linki, headerTable, groupNameProperties, writer);
                        writer.Flush();
                    }
                }
                #endregion

                #region Slabs
                LogAnalysisEvent_RaiseEvent("Groups: Slab..");
                headerTable = "grp.name    sec.name    type    gauss.points    density    options";
                GroupNames.Clear();

                int NumSlabs = model.Collections.Slabs.Collection.Count;
                if (tmplGp.N > 0)
                {
                    // Slab groups are also written for every slab of the model; membership is
                    // tested only in the connectivity and loading sections.
                    for (int i = 0; i < NumSlabs; i++)
                    {
                        KeyValuePair<int, Slab> kp = model.Collections.Slabs.Collection.ElementAt(i);
                        Slab slb = kp.Value.GetAs<Slab>();
                        
                        var slbSect = model.Collections.Templates[slb.SectionKey] as SlabCompositeSectionTemplate;
                        
                    MaterialBase tmplm = model.Collections.Templates[slbSect.MaterialKey] as MaterialBase;

                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumSlabs * 100);
                    float density = 0f;
                    Vector3 Qs = new Vector3(Convert.ToSingle(slb.Qx), Convert.ToSingle(slb.Qy), Convert.ToSingle(slb.Qz));
                    if (Qs.Length() > 0)
                    {
                        //If there are external distributed load applied, correction factor aplied for correct modal analysis
                        Qs = slb.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(Qs);
                        density = Qs.Length() / ((slbSect.H + slbSect.T) * 981.6f);
                    }
                    else
                    {
                        density = Convert.ToSingle(tmplm.GetGamma() / 981.6);
                    }

                    Slab sl = slb;
                    groupNameProperties = slbSect.NameBradevia + " " + slb.GetCrossSection() + " " + ConvPure(slb.GaussX) + " " + ConvPure(slb.GaussY) + " " + ConvPure(slb.GaussZ) + " " + ConvDensity(density) + " " + slb.BradeviaType.ToString();
                    SetGroupNameSlabs(ref GroupNames, ref sl, headerTable, groupNameProperties, writer);
                    }
                }
                #endregion

                #region Joints
                LogAnalysisEvent_RaiseEvent("Groups: Joints..");
                NumLinks = model.Collections.Joints.Collection.Count;
                headerTable = "grp.name  curve.types  parameters";
                GroupNames.Clear();

                if (tmplGp.N > 0)
                {
                    for (int i = 0; i < NumLinks; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumLinks * 100);
                        KeyValuePair<int, Joint> kp = model.Collections.Joints.Collection.ElementAt(i);
                        Joint jt = kp.Value.GetAs<Joint>();

                        if (this.CheckInGroup(tmplGp, jt) == false)
                            continue;
                        Joint joint1 = jt;

                        groupNameProperties = joint1.GetProperties();
                        SetGroupNameJoint(ref GroupNames, ref joint1, headerTable, groupNameProperties, writer);
                    }
                }

                #endregion

                #region Partition

                // boundaryNodek holds the nodes one child shares with its siblings. slaveNodek
                // holds the extra nodes returned by that search. singleNodek collects the boundary
                // nodes of all children, with duplicates kept, and boundaryAndSingleNods collects
                // all slave nodes.
                List<int> boundaryNodek = new List<int>();
                List<int> slaveNodek = null;
                List<int> singleNodek = new List<int>();
                List<int> boundaryAndSingleNods = new List<int>();

                // A group with children writes a 'part' table with one row per child, giving the
                // child's boundary node count.
                if (tmplGp.ChildrenKeys.Count > 0)
                {
                    LogAnalysisEvent_RaiseEvent("Groups: Partition..");
                    writer.WriteLine("type = part");
                    writer.WriteLine("grp.name   \tnodes    ");

                    int childCount = tmplGp.ChildrenKeys.Count;
                    for (int i = 0; i < childCount; i++)
                    {
                        boundaryNodek = new List<int>();
                        this.ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / childCount * 100);
                        KeyElementTypePair gp = tmplGp.ChildrenKeys.ElementAt(i);
                        GroupObjects name = model.Collections.Templates[gp.Key] as GroupObjects;

                        // ParentKey and, below, NumNodesBoundary are stored on each child while
                        // the parent's file is written. The child's own file, written later by the
                        // recursion, reads both.
                        name.ParentKey = tmplGp.Key;
                        int Nn = 0;
                        int siblingCount = tmplGp.ChildrenKeys.Count;
                        for (int siblingIndex = 0; siblingIndex < siblingCount; siblingIndex++)
                        {
                            KeyElementTypePair gp1 = tmplGp.ChildrenKeys.ElementAt(siblingIndex);
                            GroupObjects name1 = model.Collections.Templates[gp1.Key] as GroupObjects;
                            if (name1.Key != name.Key)
                            {
                                // Boundary nodes are collected pairwise against every other child,
                                // so a node shared with two siblings appears twice before
                                // Distinct.
                                boundaryNodek.AddRange(ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, name, name1, out slaveNodek));
                                // slaveNodek is passed by out, so the helper always
                                // sets it before this Count check.
                                if (slaveNodek.Count > 0) boundaryAndSingleNods.AddRange(slaveNodek);
                            }
                        }
                        // Distinct count: nodes 5, 7 and 5 from two siblings give Nn = 2.
                        Nn = boundaryNodek.Distinct().ToList().Count;
                        singleNodek.AddRange(boundaryNodek);

                        name.NumNodesBoundary = Nn;
                        writer.WriteLine("# " + name.GetGroupNameBradevia() + " = Group " + name.Name);
                        writer.WriteLine(name.GetGroupNameBradevia() + " " + Nn.ToString());
                        writer.Flush();
                    }
                }
                #endregion

                #endregion groups

                #region Structural nodes
                writer.WriteLine("# ==================================");
                writer.WriteLine("# Structural nodes");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("structural");
                writer.WriteLine("nod.n x y z");

                // Keys of geometric nodes already written in this file, used to avoid writing
                // boundary nodes a second time.
                List<int> structuralNodek = new List<int>();
                // Keys of nodes already listed under slab.nodes.
                List<int> boundarySinglekTEST = new List<int>();

                LogAnalysisEvent_RaiseEvent("Structural nodes..");

                int NumNCs = model.Collections.NodeC.Collection.Count;
                if (tmplGp.N > 0)
                {
                    for (int i = 0; i < NumNCs; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumNCs * 100);
                        KeyValuePair<int, NodeC> kp = model.Collections.NodeC.Collection.ElementAt(i);
                        NodeC nc = kp.Value.GetAs<NodeC>();

                        // A compute node belongs to this file when one of its slave elements is in
                        // the group.
                        if (this.IsNodeCinGroup(model, nc, tmplGp) == false)
                            continue;
                        Node nd = model.Collections.Nodes.Get(nc.NodeKey).GetAs<Node>();

                        writer.WriteLine(nc.Key +
                                    " " + ConvLen(nd.X) +
                                    " " + ConvLen(nd.Y) +
                                    " " + ConvLen(nd.Z));
                        writer.Flush();

                        structuralNodek.Add(nd.Key);

                    }
                }

                // boundary nodes
                if (tmplGp.ChildrenKeys.Count > 0)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# Boundary nodes");
                    writer.WriteLine("# ==================================");
                    LogAnalysisEvent_RaiseEvent("Boundary nodes..");
                    // Boundary nodes not yet written as structural are added with every compute
                    // node on them, so a parent file also contains each child's interface nodes.
                    foreach (int item in singleNodek)
                    {
                        if (!structuralNodek.Contains(item))
                        {
                            Node nd = model.Collections.Nodes.Get(item).GetAs<Node>();
                            foreach (int j in nd.NodecConnected)
                            {
                                NodeC nc = model.Collections.NodeC.Get(j).GetAs<NodeC>();

                                writer.WriteLine(nc.Key +
                                            " " + ConvLen(nd.X) +
                                            " " + ConvLen(nd.Y) +
                                            " " + ConvLen(nd.Z));
                                writer.Flush();

                                structuralNodek.Add(nd.Key); // to avoid double count for lower groups
                            }
                        }
                        
                    }

                    // Slave nodes from the boundary search are listed under slab.nodes with a
                    // fixed normal of 0 0 1: one line per connected compute node, and each node
                    // listed once.
                    if (boundaryAndSingleNods.Count > 0)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("slab.nodes");
                        writer.WriteLine("normal.vector = 0 0 1");
                        writer.WriteLine("nod.name");
                        foreach (int item in boundaryAndSingleNods)
                        {
                            if (!boundarySinglekTEST.Contains(item))
                            {
                                Node nd = model.Collections.Nodes.Get(item).GetAs<Node>();
                                foreach (int j in nd.NodecConnected)
                                {
                                    NodeC nc = model.Collections.NodeC.Get(j).GetAs<NodeC>();
                                    writer.WriteLine(nc.Key);
                                    writer.Flush();

                                    boundarySinglekTEST.Add(nd.Key);// to avoid double count for lower groups
                                }
                            }
                        }
                    }
                }

                #endregion

                #region NonStructural Nodes

                // The non-structural header is written lazily, with the first in-group element of
                // any kind, and only once for frames, links and joints together.
                bool nonStructuralHeaderPending = true;
                LogAnalysisEvent_RaiseEvent("Non structural nodes..");
                #region Frame
                NumFrame = model.Collections.Frames.Collection.Count;
                if (tmplGp.N > 0)
                {
                    for (int i = 0; i < NumFrame; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                        KeyValuePair<int, Frame> kp = model.Collections.Frames.Collection.ElementAt(i);
                        Frame fe = kp.Value.GetAs<Frame>();

                        if (this.CheckInGroup(tmplGp, fe) == false)
                            continue;
                        if (nonStructuralHeaderPending)
                        {
                            nonStructuralHeaderPending = false;
                            writer.WriteLine("# ==================================");
                            writer.WriteLine("# Non structural nodes");
                            writer.WriteLine("# ==================================");
                            writer.WriteLine("#");
                            writer.WriteLine("non.structural  ");
                            writer.WriteLine("nod.name x y z");
                        }
                        Vector3 pfe = model.Collections.Nodes.Get(fe.NodeKey1).GetAs<Node>().Point + fe.ReferenceSystemE2;
                        writer.WriteLine(fe.NodeNonStructuralNameBradevia() + ' ' +
                            ConvLen(pfe.X) +
                            ' ' + ConvLen(pfe.Y) +
                            ' ' + ConvLen(pfe.Z));
                        writer.Flush();
                    }
                }

                #endregion
                #region Links
                NumLinks = model.Collections.Links.Collection.Count;
                if (tmplGp.N > 0)
                {
                    for (int i = 0; i < NumLinks; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumLinks * 100);

                        KeyValuePair<int, Link> kp = model.Collections.Links.Collection.ElementAt(i);
                        Link le = kp.Value.GetAs<Link>();
                        if (this.CheckInGroup(tmplGp, le) == false)
                            continue;
                        if (nonStructuralHeaderPending)
                        {
                            nonStructuralHeaderPending = false;
                            writer.WriteLine("# ==================================");
                            writer.WriteLine("# Non structural nodes");
                            writer.WriteLine("# ==================================");
                            writer.WriteLine("#");
                            writer.WriteLine("non.structural  ");
                            writer.WriteLine("nod.name x y z");
                        }
                        // A link whose node lookup or write throws is skipped without a message;
                        // the header may already have been written by then.
                        try
                        {
                            Vector3 ple = model.Collections.Nodes.Get(le.NodeKey1).GetAs<Node>().Point + le.ReferenceSystemE2;
                            writer.WriteLine(le.NodeNonStructuralNameBradevia() + ' ' +
                                ConvLen(ple.X) +
                                ' ' + ConvLen(ple.Y) +
                                ' ' + ConvLen(ple.Z));
                            writer.Flush();
                        }
                        catch
                        {
                        }
                    }
                }
                #endregion
                #region Joints
                int NumJoints = model.Collections.Joints.Collection.Count;
                if (tmplGp.N > 0)
                {
                    for (int i = 0; i < NumJoints; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumJoints * 100);
                        KeyValuePair<int, Joint> kp = model.Collections.Joints.Collection.ElementAt(i);
                        Joint le = kp.Value.GetAs<Joint>();
                        if (this.CheckInGroup(tmplGp, le) == false)
                            continue;
                        if (nonStructuralHeaderPending)
                        {
                            nonStructuralHeaderPending = false;
                            writer.WriteLine("# ==================================");
                            writer.WriteLine("# Non structural nodes");
                            writer.WriteLine("# ==================================");
                            writer.WriteLine("#");
                            writer.WriteLine("non.structural  ");
                            writer.WriteLine("nod.name x y z");
                        }
                        // Joints are handled like links: an exception here skips the joint
                        // silently.
                        try
                        {
                           
                            Vector3 ple = model.Collections.Nodes.Get(le.NodeKey1).GetAs<Node>().Point + le.ReferenceSystemE1;
                            writer.WriteLine(le.NodeNonStructuralNameBradeviaX() + ' ' + ConvLen(ple.X) + ' ' + ConvLen(ple.Y) + ' ' + ConvLen(ple.Z));

                            ple = model.Collections.Nodes.Get(le.NodeKey1).GetAs<Node>().Point + le.ReferenceSystemE2;
                            writer.WriteLine(le.NodeNonStructuralNameBradeviaY() + ' ' + ConvLen(ple.X) + ' ' + ConvLen(ple.Y) + ' ' + ConvLen(ple.Z));
                            
                            writer.Flush();
                        }
                        catch
                        {
                        }
                    }
                }
                #endregion
                #endregion

                #region Elements connectivity

                writer.WriteLine("# ==================================");
                writer.WriteLine("# ELEMENT.CONNECTIVITY");
                writer.WriteLine("# ==================================");
                writer.WriteLine("#");
                writer.WriteLine("element.connectivity");
                writer.WriteLine("elm.name grp.name nod.name");
                writer.WriteLine("#");
                LogAnalysisEvent_RaiseEvent("Element connectivity..");
                // Each child that has boundary nodes becomes one super-element named after its
                // group, listing its boundary compute nodes.
                if (tmplGp.ChildrenKeys.Count > 0)
                {
                    headerTable = "grp.name   \tnodes    symmetric.stiffness";

                    int childCount = tmplGp.ChildrenKeys.Count;
                    for (int i = 0; i <childCount; i++)
                    {
                        ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / childCount * 100);
                        KeyElementTypePair gp = tmplGp.ChildrenKeys.ElementAt(i);
                        GroupObjects name = model.Collections.Templates[gp.Key] as GroupObjects;

                        if (name.NumNodesBoundary > 0)
                        {
                            writer.WriteLine("# ==================================");
                            writer.WriteLine("# Partition: " + name.Name);
                            writer.WriteLine("# ==================================");
                            // The group name is written twice, as element name and as group name,
                            // and the line ends in ' &' before the node list.
                            writer.WriteLine(name.GetGroupNameBradevia() + " " + name.GetGroupNameBradevia() + " &");
                            int cn1 = 0;
                            boundaryNodek = new List<int>();
                            int siblingCount = tmplGp.ChildrenKeys.Count;
                            for (int siblingIndex = 0; siblingIndex < siblingCount; siblingIndex++)
                            {
                                KeyElementTypePair gp2 = tmplGp.ChildrenKeys.ElementAt(siblingIndex);
                                GroupObjects name2 = model.Collections.Templates[gp2.Key] as GroupObjects;
                                if (name2.Key != name.Key)
                                {
                                    // This repeats the search from the partition table, using the
                                    // overload without slave nodes.
                                    boundaryNodek.AddRange(ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, name, name2));
                                }
                            }
                            // Keys 11, 12 and 13 are written as '11 &', '12 &' and '13 ', and the
                            // WriteLine(" ") below ends the last line.
                            foreach (int item in boundaryNodek.Distinct().ToList())
                            {
                                Node nd = model.Collections.Nodes.Get(item).GetAs<Node>();
                                foreach (int j in nd.NodecConnected)
                                {
                                    NodeC nc = model.Collections.NodeC.Get(j).GetAs<NodeC>();
                                    // The continuation test uses a per-line counter, so every
                                    // compute node after the first is preceded by a separator.
                                    cn1 += 1;
                                    if (cn1 > 1)
                                        writer.WriteLine(" &");
                                    writer.Write(nc.Key);
                                    writer.Flush();
                                }
                            }

                            writer.WriteLine(" ");
                        }
                    }
                }


                #region Frames
                if (tmplGp.N > 0)
                {
                    if (model.Collections.Frames.Collection.Count > 0)
                    {
                        bool frameHeaderPending = true;
                        NumFrame = model.Collections.Frames.Collection.Count;
                        for (int i = 0; i < NumFrame; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                            KeyValuePair<int, Frame> kp = model.Collections.Frames.Collection.ElementAt(i);
                            Frame fc = kp.Value.GetAs<Frame>();

                            if (this.CheckInGroup(tmplGp, fc) == false)
                                continue;
                            if (frameHeaderPending)
                            {
                                frameHeaderPending = false;
                                writer.WriteLine("# ==================================");
                                writer.WriteLine("# FRAME ELEMENT.CONNECTIVITY");
                                writer.WriteLine("# ==================================");
                            }

                            writer.WriteLine("F" + fc.Key.ToString() + " " + fc.GroupNameBradevia + " " + fc.NodeCKey1.ToString() + " " +
                                fc.NodeCKey2.ToString() + " " + fc.NodeNonStructuralNameBradevia());
                            writer.Flush();

                        }
                        // '# ' closes each element block; it is written even when no frame of the
                        // model belongs to this group.
                        writer.WriteLine("# ");

                        // linear mass for dynamic analysis
                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear ||
                            An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                        {
                            // The flag is reused so the mass block gets its own header with its
                            // first in-group frame.
                            frameHeaderPending = true;
                            for (int i = 0; i < NumFrame; i++)
                            {
                                ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumFrame * 100);
                                KeyValuePair<int, Frame> kp = model.Collections.Frames.Collection.ElementAt(i);
                                Frame fc = kp.Value.GetAs<Frame>();

                                if (this.CheckInGroup(tmplGp, fc) == false)
                                    continue;
                                if (frameHeaderPending)
                                {
                                    frameHeaderPending = false;
                                    writer.WriteLine("# ==================================");
                                    writer.WriteLine("# LINEAR MASS ELEMENT.CONNECTIVITY");
                                    writer.WriteLine("# ==================================");
                                }
                                writer.WriteLine("M" + fc.Key.ToString() + " " + fc.GroupNameLinearMassBradevia + " " + fc.NodeCKey1.ToString() + " " +
                                    fc.NodeCKey2.ToString());
                                writer.Flush();

                            }
                            writer.WriteLine("# ");
                        }
                    }
                }
                #endregion

                #region Links
                if (tmplGp.N > 0)
                {
                    if (model.Collections.Links.Collection.Count > 0)
                    {
                        bool linkHeaderPending = true;
                        int NumLink = model.Collections.Links.Collection.Count;
                        for (int i = 0; i < NumLink; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumLink * 100);

                            KeyValuePair<int, Link> kp = model.Collections.Links.Collection.ElementAt(i);
                            Link lc = kp.Value.GetAs<Link>();

                            if (this.CheckInGroup(tmplGp, lc) == false)
                                continue;
                            if (linkHeaderPending)
                            {
                                linkHeaderPending = false;
                                writer.WriteLine("# ==================================");
                                writer.WriteLine("# LINK ELEMENT.CONNECTIVITY");
                                writer.WriteLine("# ==================================");
                            }

                            writer.WriteLine("Lk" + lc.Key.ToString() + " " + lc.GroupNameBradevia + " " + lc.NodeCKey1.ToString() + " " +
                                lc.NodeCKey2.ToString() + " " + lc.NodeNonStructuralNameBradevia());

                            writer.Flush();
                        }
                        writer.WriteLine("# ");
                    }
                }
                #endregion

                #region Joints
                if (tmplGp.N > 0)
                {
                    if (model.Collections.Joints.Collection.Count > 0)
                    {
                        bool jointHeaderPending = true;
                        int NumLink = model.Collections.Joints.Collection.Count;
                        for (int i = 0; i < NumLink; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumLink * 100);

                            KeyValuePair<int, Joint> kp = model.Collections.Joints.Collection.ElementAt(i);
                            Joint lc = kp.Value.GetAs<Joint>();

                            if (this.CheckInGroup(tmplGp, lc) == false)
                                continue;
                            if (jointHeaderPending)
                            {
                                jointHeaderPending = false;
                                writer.WriteLine("# ==================================");
                                writer.WriteLine("# Joint ELEMENT.CONNECTIVITY");
                                writer.WriteLine("# ==================================");
                            }

                            writer.WriteLine("J" + lc.Key.ToString() + " " + lc.GroupNameBradevia + " " + lc.NodeCKey1.ToString() + " " +
                                lc.NodeCKey2.ToString() + " " + lc.NodeNonStructuralNameBradeviaX() + " " + lc.NodeNonStructuralNameBradeviaY());

                            writer.Flush();
                        }
                        writer.WriteLine("# ");
                    }
                }
                #endregion

                #region Slab
                if (tmplGp.N > 0)
                {
                    if (model.Collections.Slabs.Collection.Count > 0)
                    {
                        bool slabHeaderPending = true;
                        NumSlabs = model.Collections.Slabs.Collection.Count;
                        for (int i = 0; i < NumSlabs; i++)
                        {
                            KeyValuePair<int, Slab> kp = model.Collections.Slabs.Collection.ElementAt(i);
                            Slab fc = kp.Value.GetAs<Slab>();
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumSlabs * 100);

                            if (this.CheckInGroup(tmplGp, fc) == false)
                                continue;
                            if (slabHeaderPending)
                            {
                                slabHeaderPending = false;
                                writer.WriteLine("# ==================================");
                                writer.WriteLine("# SLAB ELEMENT.CONNECTIVITY");
                                writer.WriteLine("# ==================================");
                            }
                            
                            writer.WriteLine("SL" + fc.Key.ToString() + " " + fc.GroupNameBradevia + " " + fc.NodeCKeys[0].ToString() + " " +
                                fc.NodeCKeys[1].ToString() + " " + fc.NodeCKeys[2].ToString() + " " + fc.NodeCKeys[3].ToString());
                            writer.Flush();
                        }

                        writer.WriteLine("# ");
                    }
                }
                #endregion

                #endregion

                #region Partitioned boundary
                // A child file whose parent is registered and which has boundary nodes lists the
                // nodes it shares with its siblings, together with the parent's file rank.
                if (An.MainGroupKey != tmplGp.Key && model.Collections.Templates.ContainsKey(tmplGp.ParentKey))
                {
                    GroupObjects goP = model.Collections.Templates[tmplGp.ParentKey] as GroupObjects;
                    if (tmplGp.NumNodesBoundary > 0)
                    {
                        writer.WriteLine("# ==================================");
                        writer.WriteLine("# Partitioned.boundary");
                        writer.WriteLine("# Parent: " + goP.Name);
                        writer.WriteLine("# Childreen: " + tmplGp.Name);
                        writer.WriteLine("# ==================================");
                        writer.WriteLine("partitioned.boundary");
                        // The parent's ParentRank is the id its own file was written with, so
                        // children of the main group write 0.
                        writer.WriteLine("parent.rank = " + goP.ParentRank.ToString());
                        writer.WriteLine("nod.name");
                        LogAnalysisEvent_RaiseEvent("Partitioned boundary..");

                        int Ni = 0;
                        int parentChildCount = goP.ChildrenKeys.Count;
                        boundaryNodek = new List<int>();
                        for (int i = 0; i < parentChildCount; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / parentChildCount * 100);
                            KeyElementTypePair gp = goP.ChildrenKeys.ElementAt(i);
                            GroupObjects name = model.Collections.Templates[gp.Key] as GroupObjects;
                            if (name.Key != tmplGp.Key)
                            {
                                boundaryNodek.AddRange(ModelOperations.FindListNodeBetweenTwoGroups(ref model.Collections, tmplGp, name));
                            }
                        }
                        // Ni counts distinct geometric nodes while one line is written per
                        // connected compute node, so Num.nodes can be lower than the number of
                        // lines above it.
                        boundaryNodek = boundaryNodek.Distinct().ToList();
                        foreach (int item in boundaryNodek)
                        {
                            Ni += 1;
                            Node nd = model.Collections.Nodes.Get(item).GetAs<Node>();
                            foreach (int j in nd.NodecConnected)
                            {
                                NodeC nc = model.Collections.NodeC.Get(j).GetAs<NodeC>();
                                writer.WriteLine(nc.Key.ToString());
                                writer.Flush();
                            }
                        }
                        writer.WriteLine("# Num.nodes = " + Ni.ToString());
                        writer.WriteLine("# ");
                    }
                }
                #endregion
                
                // Restraints are filtered by group; '# ' follows whenever the model has restraints
                // at all, even if none belongs to this group.
                if (model.Collections.Restraints.Collection.Count > 0)
                {
                    #region Restraints
                    viniloadadd = true;
                    int NumRest = model.Collections.Restraints.Collection.Count;
                    if (tmplGp.N > 0)
                    {
                        for (int i = 0; i < NumRest; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumRest * 100);
                            KeyValuePair<int, Restraint> kp = model.Collections.Restraints.Collection.ElementAt(i);
                            Restraint r2 = kp.Value.GetAs<Restraint>();

                            if (this.CheckInGroup(tmplGp, r2) == false)
                                continue;
                            // The header comes with the first in-group restraint, even when that
                            // restraint is not Fixed and writes no row.
                            if (viniloadadd)
                            {
                                viniloadadd = false;
                                writer.WriteLine("# ==================================");
                                writer.WriteLine("# RESTRAINTS ELEMENT.CONNECTIVITY");
                                writer.WriteLine("# ==================================");
                                writer.WriteLine("restraints");
                                writer.WriteLine("nod.name direction");
                                LogAnalysisEvent_RaiseEvent("Restraints..");
                            }

                            if (r2.Type == TypeRestraintEnum.Fixed)
                            {
                                writer.WriteLine(r2.NodeCKey1.ToString() + " " + r2.restrainBradevia(Ax, Ay, Az));
                                writer.Flush();
                            }
                        }
                    }
                    writer.WriteLine("# ");
                    #endregion
                }

                #region Dynamic Integration schemes

                // The same dynamic block as in MakeFileDat, repeated in every partition file with
                // the shared accelerogram data.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# INTEGRATION SCHEMES");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("#");
                    writer.WriteLine("integration.scheme");
                    switch (An.BradeviaIntegrationScheme)
                    {
                        case BradeviaIntegrationSchemeEnum.Newmark:
                            writer.WriteLine("scheme = newmark");
                            writer.WriteLine("beta = " + ConvPure(An.DynamicBeta));
                            writer.WriteLine("gamma = " + ConvPure(An.DynamicGamma));
                            break;
                        case BradeviaIntegrationSchemeEnum.HHT:
                            writer.WriteLine("scheme = hilber.hughes.taylor");
                            writer.WriteLine("alpha = " + ConvPure(An.DynamicAlfa));
                            break;
                    }

                    //Define linear curves
                    LogAnalysisEvent_RaiseEvent("Linear curves..");

                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# LINEAR CURVES");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("linear.curves");
                    // The same start_time is reused for every file; it must hold a value, since
                    // .Value is read directly.
                    writer.WriteLine("start.time = " + start_time.Value.ToString().Replace(",", "."));

                    if (Ax)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("crv.name = ex");
                        writer.WriteLine("file = " + Path.GetFileName(fileAccX));
                        writer.WriteLine("first.line = 1");
                        writer.WriteLine("last.line = " + Convert.ToString(len));
                        writer.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Ay)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("crv.name = ey");
                        writer.WriteLine("file = " + Path.GetFileName(fileAccY));
                        writer.WriteLine("first.line = 1");
                        writer.WriteLine("last.line = " + Convert.ToString(len));
                        writer.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    if (Az)
                    {
                        writer.WriteLine("#");
                        writer.WriteLine("crv.name = ez");
                        writer.WriteLine("file = " + Path.GetFileName(fileAccZ));
                        writer.WriteLine("first.line = 1");
                        writer.WriteLine("last.line = " + Convert.ToString(len));
                        writer.WriteLine("format = (1x,2(e15.7,1x))");
                    }

                    writer.WriteLine("#");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# EQUILIBRIUM STAGES");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# End of stage has to be within the end of the curve, check for it.");
                    writer.WriteLine("equilibrium.stages");
                    writer.WriteLine("end.of.stage    steps");
                    LogAnalysisEvent_RaiseEvent("Equilibrium stages..");
                    foreach (StageItem item in An.StageItems.Values)
                    {
                        writer.WriteLine(ConvPure(item.EndOfStages) + " " + ConvPure(item.Steps));
                    }
                    writer.WriteLine("#");
                }

                #endregion

                #region applied.loading

                // As in MakeFileDat, modal files skip loading; here the eigenvalue block follows
                // in an if instead of an early return.
                if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# applied.loading");
                    writer.WriteLine("# ==================================");

                    // Set once any load or acceleration row is written; the zero-load fallback
                    // below tests it.
                    bool jn = false;

                    // Reused here: true until the first applied.loading keyword line goes into
                    // this file, so the keyword appears only once some load exists.
                    viniloadadd = true;
                    string exrepload = "";
                    int chainStep = 1;
                    int chainLength = aVettRif.Count;
                    int start;
                    // Nonlinear dynamics only visits the oldest analysis in the restart chain (i =
                    // chainLength-1). Other types go through the whole chain, from the oldest back to this
                    // analysis.
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                    {
                        start = chainLength - 1;
                    }
                    else
                    {
                        start = 0;
                    }
                    // With a chain of length 1 both starts are 0, and only this analysis is
                    // visited.
                    for (int i = chainLength -1; i >= start; i--)
                    {
                        bool vinistep = true;
                        var AnKey = aVettRif[i].AnalysisKey;
                        var combinationKey = aVettRif[i].CombinationKey;
                        var ana = AllAnalyses[AnKey];
                        
                        // Only chains trigger load regeneration here; a standalone analysis was
                        // prepared once in the outer MakeFileDatPartition.
                        if (chainLength > 1)
                        {                            
                            this.PrepareModelForAnalysis(model.Collections, ana, combinationKey, PathSessionDir);
                        }

                        int findF = 1;
                        int findSl = 1;
                        int findNC = 1;
                        // Static nonlinear load kinds follow the same chain rule as in
                        // MakeFileDat: initial.loads for the oldest step of a chain,
                        // proportional.loads otherwise.
                        if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                        {
                            if ((findNC + findSl + findF) > 0)
                            {
                                if (chainStep == 1 && chainLength > 1)
                                {
                                    exrepload = "initial.loads";
                                }
                                else
                                {
                                    exrepload = "proportional.loads";
                                }
                            }
                        }
                        else if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear)
                        {
                            // For nonlinear dynamics, child files (id above 0) use initial.loads,
                            // while the main file leaves exrepload empty.
                            if ((findNC + findSl + findF) > 0 && id != 0)
                            {
                                exrepload = "initial.loads";
                            }
                        }
                        // The log names this file's analysis rather than the chain step's
                        // analysis.
                        LogAnalysisEvent_RaiseEvent("applied.loading (" + exrepload + ") - loads from analysis: " + An.Name);

                        if (tmplGp.N > 0)
                        {
                            #region Frame loads
                            if (findF > 0)
                            {
                                LogAnalysisEvent_RaiseEvent("applied.loading - frame loads");



                                NumFrame = model.Collections.Frames.Collection.Count;
                                for (int frameIndex = 0; frameIndex < NumFrame; frameIndex++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(frameIndex) / NumFrame * 100);
                                    KeyValuePair<int, Frame> kp = model.Collections.Frames.Collection.ElementAt(frameIndex);
                                    Frame fo = kp.Value.GetAs<Frame>();

                                    if (this.CheckInGroup(tmplGp, fo) == false)
                                        continue;
                                    Vector3 LL = new Vector3(Convert.ToSingle(fo.Qx1), Convert.ToSingle(fo.Qy1), Convert.ToSingle(fo.Qz1));
                                    if (LL.Length() > 0)
                                    {
                                        // The first load in the file writes the applied.loading
                                        // keyword line. vinistep then writes the load kind and
                                        // column header once per chain step, for frames and slabs
                                        // together.
                                        if (viniloadadd)
                                        {
                                            viniloadadd = false;
                                            writer.WriteLine("applied.loading #2995 ");
                                        }
                                        if (vinistep)
                                        {
                                            vinistep = false;
                                            writer.WriteLine(exrepload);
                                            writer.WriteLine("elm.name type value");
                                        }

                                        LL = fo.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(LL);
                                        
                                        jn = true;

                                        writer.WriteLine("F" + fo.Key.ToString() + " udl1 " + ConvForcePerLen(LL.X) + " " + ConvForcePerLen(LL.Y) + " " + ConvForcePerLen(LL.Z));
                                    }
                                }
                            }
                            #endregion

                            #region Slab loads
                            if (findSl > 0)
                            {
                                LogAnalysisEvent_RaiseEvent("applied.loading - slab loads");

                                NumSlabs = model.Collections.Slabs.Collection.Count;
                                for (int slabIndex = 0; slabIndex < NumSlabs; slabIndex++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(slabIndex) / NumSlabs * 100);

                                    KeyValuePair<int, Slab> kp = model.Collections.Slabs.Collection.ElementAt(slabIndex);
                                    Slab fo = kp.Value.GetAs<Slab>();

                                    if (this.CheckInGroup(tmplGp, fo) == false)
                                        continue;
                                    Vector3 LL = new Vector3(Convert.ToSingle(fo.Qx), Convert.ToSingle(fo.Qy), Convert.ToSingle(fo.Qz));
                                    if (LL.Length() > 0)
                                    {
                                        if (viniloadadd)
                                        {
                                            viniloadadd = false;
                                            writer.WriteLine("applied.loading  #3035 ");
                                        }
                                        if (vinistep)
                                        {
                                            vinistep = false;
                                            writer.WriteLine(exrepload);
                                            writer.WriteLine("elm.name type value");
                                        }

                                        LL = fo.ReferenceSystem.GetVector3RotatedToGlobalReferenceSystem(LL);

                                        
                                        jn = true;

                                        writer.WriteLine("SL" + fo.Key.ToString() + " udl1 " + ConvForcePerSurface(LL.X) + " " + ConvForcePerSurface(LL.Y) + " " + ConvForcePerSurface(LL.Z));
                                    }
                                }
                            }
                            #endregion

                            #region Node loads
                            if (findNC > 0)
                            {
                                LogAnalysisEvent_RaiseEvent("applied.loading - node loads");
                                // Node loads write their own load-kind line and header once per
                                // step, even when frame or slab rows already did.
                                bool viniloadeform = true;

                                NumNCs = model.Collections.NodeC.Collection.Count;
                                for (int nodeIndex = 0; nodeIndex < NumNCs; nodeIndex++)
                                {
                                    ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(nodeIndex) / NumNCs * 100);
                                    KeyValuePair<int, NodeC> kp = model.Collections.NodeC.Collection.ElementAt(nodeIndex);
                                    NodeC ld = kp.Value.GetAs<NodeC>();

                                    // Only compute nodes whose slave elements fall in the group
                                    // carry their loads into this file.
                                    if (this.IsNodeCinGroup(model, ld, tmplGp) == false)
                                        continue;
                                    if (ld.P.Max() != 0 || ld.P.Min() != 0)
                                    {
                                        
                                        jn = true;

                                        if (viniloadadd)
                                        {
                                            viniloadadd = false;
                                            writer.WriteLine("applied.loading");
                                        }

                                        if (viniloadeform)
                                        {
                                            viniloadeform = false;
                                            writer.WriteLine(exrepload);
                                            writer.WriteLine("nod.name direction type value");
                                        }


                                        if (ld.P[0] != 0)
                                        {
                                            writer.WriteLine(ld.Key.ToString() + " x force " + ConvForce(ld.P[0]));
                                        }

                                        if (ld.P[1] != 0)
                                        {
                                            writer.WriteLine(ld.Key.ToString() + " y force " + ConvForce(ld.P[1]));
                                        }

                                        if (ld.P[2] != 0)
                                        {
                                            writer.WriteLine(ld.Key.ToString() + " z force " + ConvForce(ld.P[2]));
                                        }

                                        if (ld.P[3] != 0)
                                        {
                                            writer.WriteLine(ld.Key.ToString() + " rx force " + ConvMoment(ld.P[3]));
                                        }

                                        if (ld.P[4] != 0)
                                        {
                                            writer.WriteLine(ld.Key.ToString() + " ry force " + ConvMoment(ld.P[4]));
                                        }

                                        if (ld.P[5] != 0)
                                        {
                                            writer.WriteLine(ld.Key.ToString() + " rz force " + ConvMoment(ld.P[5]));
                                        }
                                    }
                                }
                            }
                            #endregion
                        }

                        
                        chainStep += 1;
                    }

                    // Base accelerations for in-group Fixed restraints; the header comes with the
                    // first such restraint.
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.DynamicNonLinear && model.Collections.Restraints.Collection.Count > 0)
                    {

                        viniloadadd = true;

                        int NumRest = model.Collections.Restraints.Collection.Count;
                        for (int i = 0; i < NumRest; i++)
                        {
                            ProgressAnalysisEvent_RaiseEvent(Convert.ToDouble(i) / NumRest * 100);
                            KeyValuePair<int, Restraint> kp = model.Collections.Restraints.Collection.ElementAt(i);
                            Restraint r2 = kp.Value.GetAs<Restraint>();

                            if (this.CheckInGroup(tmplGp, r2) == false)
                                continue;
                            if (viniloadadd && r2.Type == TypeRestraintEnum.Fixed)
                            {
                                viniloadadd = false;
                                writer.WriteLine("dynamic.loads");
                                writer.WriteLine("nod.name   direction   type   crv.name   value");
                            }

                            if (r2.Type == TypeRestraintEnum.Fixed)
                            {
                                jn = true;
                                // The scale factor comes from the first dynamic load, as in
                                // MakeFileDat.
                                DynamicLoad dyn = An.DynamicLoads.Values.ElementAt(0);
                                if (Ax)
                                {
                                    writer.WriteLine(r2.NodeCKey1.ToString() + "   x   a  ex " + dyn.ScaleFactor.ToString());
                                }
                                if (Ay)
                                {
                                    writer.WriteLine(r2.NodeCKey1.ToString() + "   y   a  ey " + dyn.ScaleFactor.ToString());
                                }
                                if (Az)
                                {
                                    writer.WriteLine(r2.NodeCKey1.ToString() + "   z   a  ez " + dyn.ScaleFactor.ToString());
                                }

                                writer.Flush();
                            }
                        }
                    }

                    //Se non ci sono carichi e l'analiside e a spinta incrementale aggiunge un carico in maniera fittizia
                    if (jn == false && An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear && id == 0)
                    {
                        // A static nonlinear main file with no load rows gets a zero z force on
                        // the first compute node of the first structural node written. Child files
                        // get no such row.
                        writer.WriteLine("applied.loading ");
                        writer.WriteLine("# Apply a zero fictiocious load");
                        writer.WriteLine("proportional.loads");
                        writer.WriteLine("nod.name direction type value");
                        if (structuralNodek.Count>0)
                        {
                            Node nd = model.Collections.Nodes.Get(structuralNodek.First()).GetAs<Node>();
                            writer.WriteLine(nd.NodecConnected.First() + " z force 0");
                        }
                        else
                        {
                            //Log for errors
                            LogAnalysisEvent_RaiseEvent("Error100 in applied.loading definition: unable to find a structural node in order to apply a zero ficticious load");
                        }
                    }
                    // Phases follow the same header-switching rule as in MakeFileDat.
                    if (An.AnalysisTypeEnum == TypeAnalysisEnum.StaticNonLinear)
                    {
                        writer.WriteLine("#------------------------------------------------");
                        writer.WriteLine("# Phases");
                        writer.WriteLine("#------------------------------------------------");
                        writer.WriteLine("phases");

                        bool first1 = true;
                        bool first2 = true;

                        foreach (BradeviaPhaseItem item in An.BradeviaPhases.Values)
                        {
                            switch (item.Phase)
                            {
                                case BradeviaPhaseTypeEnum.Force:
                                    if (first1)
                                    {
                                        first2 = true;
                                        first1 = false;
                                        writer.WriteLine("load.control");
                                        writer.WriteLine("increment path steps");
                                    }
                                    writer.WriteLine(ConvPure(item.Increment) + " " + item.GetPath() + " " + item.Steps.ToString());

                                    break;
                                case BradeviaPhaseTypeEnum.Displacement:
                                    if (first2)
                                    {
                                        first1 = true;
                                        first2 = false;
                                        writer.WriteLine("displacement.control");
                                        writer.WriteLine("nod.name dire increment path steps");
                                    }

                                    ModelPoint mp = model.Collections.ModelPoints.Get(item.ModelPointKey) as ModelPoint;

                                    if (mp.ElementType == ElementTypeEnum.Node)
                                    {
                                        Node nd = model.Collections.Nodes.Get(mp.ElementKey).GetAs<Node>();
                                        // Here the node must have at least one connected compute
                                        // node, since First is called with no fallback.
                                        writer.WriteLine(nd.NodecConnected.First() + " " + item.DirectionName + " " + ConvPure(item.Increment) + " " + item.GetPath() + " " + ConvPure(item.Steps));
                                    }
                                    break;
                            }
                        }

                    }
                }
                #endregion

                #region Eigenvalue analysis
                // Modal files end after the fixed Lanczos settings; all other types go on to the
                // solver settings.
                if (An.AnalysisTypeEnum == TypeAnalysisEnum.Modal)
                {
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# EIGEN PROBLEM ");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine(" lanczos");
                    writer.WriteLine("number = 3");
                    writer.WriteLine("w.min = 0");
                    writer.WriteLine("w.max = 1.e10");
                    writer.WriteLine("shift = 0");
                    writer.WriteLine("steps = 100");
                    writer.WriteLine(" ");
                    writer.WriteLine("end");
                }
                else
                {
                    #endregion

                    #region Solution of equations

                    // pardiso is fixed at 1 here, so partition files select the MUMPS solver line.
                    int pardiso = 1;
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# Solution of the equations ");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("#");

                    writer.WriteLine("#");


                    writer.WriteLine("solution.of.equations");
                    if (pardiso != 0)
                    {
                        writer.WriteLine("solver = mumps # MUMPS = Multifrontal Massively Parallel sparse direct Solver");
                    }
                    else
                    {
                        writer.WriteLine("solver = frontal");
                    }
                    #endregion

                    #region Iteration Strategy
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# iterative.strategy");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("#");
                    writer.WriteLine("iterative.strategy");
                    writer.WriteLine("#");


                    writer.WriteLine("number.of.iterations = " + An.MaxIterations);
                    writer.WriteLine("initial.reformations = " + An.InitialReformations);
                    writer.WriteLine("step.reduction = " + An.StepReduction);
                    writer.WriteLine("divergence.iteration = " + An.DivergenceIteration);
                    writer.WriteLine("maximum.convergence = " + An.MaximumConvergence);
                    writer.WriteLine("#");
                    #endregion

                    #region Convergency Criteria
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# convergence.criteria");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("convergence.criteria  ");
                    writer.WriteLine("tolerance = " + ConvPure(An.ConvergenceTolerance));
                    switch (An.BradeviaConvergenceCriteria)
                    {
                        case ConvegenceCriteriaEnum.ForceMoment:
                            writer.WriteLine("force.ref = " + ConvPure(An.ConvergenceToleranceForce));
                            writer.WriteLine("moment.ref = " + ConvPure(An.ConvergenceToleranceMoment));
                            break;
                        case ConvegenceCriteriaEnum.DispRotation:
                            writer.WriteLine("displacement.ref = " + ConvPure(An.ConvergenceToleranceDisplacement));
                            writer.WriteLine("rotation.ref = " + ConvPure(An.ConvergenceToleranceRotation));
                            break;
                        case ConvegenceCriteriaEnum.Work:
                            writer.WriteLine("work.ref = " + ConvPure(An.WorkReference));
                            break;
                    }
                    // In partition files maximum.tolerance is written behind a '#'.
                    writer.WriteLine("# maximum.tolerance = " + ConvPure(An.MaximumTolerance));
                    #endregion

                    #region Output
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("# output");
                    writer.WriteLine("# ==================================");
                    writer.WriteLine("#");
                    writer.WriteLine("output");

                    switch (An.AnalysisTypeEnum)
                    {
                        case TypeAnalysisEnum.StaticLinear:
                        case TypeAnalysisEnum.StaticNonLinear:
                        case TypeAnalysisEnum.DynamicLinear:
                        case TypeAnalysisEnum.DynamicNonLinear:
                            writer.Write("frequency " + An.OutputFrequency);
                            if (An.hasStress)
                                writer.Write(" stress");

                            if (An.LocalDisplacement)
                                writer.Write(" local");
                            break;
                        case TypeAnalysisEnum.Modal:
                            writer.WriteLine("eige " + ConvPure(An.NumberOfEigenModes));

                            break;
                    }

                    writer.WriteLine(" ");
                    writer.WriteLine("end");


                    #endregion
                }

            }
            finally
            {
                if (writer != null) ((IDisposable)writer).Dispose();
            }

            #region Children partitions
            // Numbering is depth-first and pre-order: the main group is 0, and each child takes
            // the next id before its own children. Example: a main group with children A and B,
            // where A has child A1, gives main 0, A 1, A1 2 and B 3.
            id += 1;
            foreach (KeyElementTypePair gp in tmplGp.ChildrenKeys)
            {
                // Recursion runs after this file's writer has been disposed, so only one partition
                // file is open at a time.
                MakeFileDatPartition(ref id, model, AllAnalyses, LoadFunctions, An, Combination, PathSessionDir, filename,
                    fileAccX, fileAccY, fileAccZ, Ax, Ay, Az, len, start_time, gp.Key);
            }
            #endregion
        }

        private bool IsNodeCinGroup(Model model, NodeC nc, GroupObjects gr)
        {
            // Searches the compute node's slave elements in parallel, with the degree set by
            // DefaultValues.SolverParallelismDegree, for one whose element is in the group. The
            // node counts as in the group when the returned element's Key is above zero.
            return nc.SlaveElements.AsParallel()
                .WithDegreeOfParallelism(UtilityLibrary.DefaultValues.SolverParallelismDegree)
                .FirstOrDefault(x => this.CheckElementInCollection(gr, model, x)).Key > 0;
        }

        private bool CheckElementInCollection(GroupObjects gr, Model model, KeyElementTypePair x)
        {
            // Looks up the element by key and type and compares its group key with the group's own
            // key.
            return model.Collections.TryGetElement(x.Key, x.Value).KeyGroupObjects == gr.Key; 
        }

        private bool CheckInGroup(GroupObjects gr, Element el)
        {
            // Direct key comparison; the keys are assigned by GroupObjectOperations.SetGroupKeys
            // before the partition files are written.
            return el.KeyGroupObjects == gr.Key;
        }

        private string GetGroupNameBeam(List<string> GroupNames)
        {
            // Name for a new group from the next free position: with two groups already listed it
            // returns GrB3.
            return "GrB" + (GroupNames.Count + 1).ToString();
        }

        private string GetGroupNameBeam(int index)
        {
            // Name for an existing entry at a zero-based index: index 0 gives GrB1.
            return "GrB" + (index + 1).ToString();
        }

        /// <summary>
        /// Groups frames by type plus properties. A new combination gets the next GrB name and a
        /// table row, while a repeat reuses the name of its first occurrence and writes nothing.
        /// Example: cbp3 'SEC1 a' gives a header and GrB1, qel3 'SEC1' gives a header and GrB2, and
        /// cbp3 'SEC1 a' again gives GrB1 with no output.
        /// </summary>
        private void SetGroupNameBeam(ref List<string> GroupNames, ref Frame f, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            string type = f.TypeBradevia.ToString();
            string groupSearch = type + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);
            if (index < 0)
            {
                // The text before the first space of the last entry is its type, so the header is
                // repeated only when two consecutively added groups differ in type; one type can
                // thus appear in several tables.
                if (GroupNames.Count == 0 || type != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + type);
                    writer.WriteLine(headerTable);
                }
                f.GroupNameBradevia = GetGroupNameBeam(GroupNames);
                GroupNames.Add(groupSearch);

                writer.WriteLine(f.GroupNameBradevia + " " + groupNameProperties);
            }
            else
            {
                f.GroupNameBradevia = GetGroupNameBeam(index);
            }
            writer.Flush();
        }

        private string GetGroupNameLinearMass(List<string> GroupNames)
        {
            return "GrLM" + (GroupNames.Count + 1).ToString();
        }

        private string GetGroupNameLinearMass(int index)
        {
            return "GrLM" + (index + 1).ToString();
        }

        /// <summary>
        /// Same scheme as for beams, with the type fixed to cbm3, so one header is written after
        /// each Clear and the GrLM names follow list positions.
        /// </summary>
        private void SetGroupNameLinearMass(ref List<string> GroupNames, ref Frame f, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            string type = "cbm3";
            string groupSearch = type + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);
            if (index < 0)
            {
                if (GroupNames.Count == 0 || type != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + type);
                    writer.WriteLine(headerTable);
                }
                f.GroupNameLinearMassBradevia = GetGroupNameLinearMass(GroupNames);
                GroupNames.Add(groupSearch);

                writer.WriteLine(f.GroupNameLinearMassBradevia + " " + groupNameProperties);
            }
            else
            {
                f.GroupNameLinearMassBradevia = GetGroupNameLinearMass(index);
            }
        }

        private string GetGroupNameLink(List<string> GroupNames)
        {
            return "GrL" + (GroupNames.Count + 1).ToString();
        }

        private string GetGroupNameLink(int index)
        {
            return "GrL" + (index + 1).ToString();
        }

        /// <summary>
        /// Link groups take the link's own type as header type, so a header is written at each type
        /// change between newly added groups.
        /// </summary>
        private void SetGroupNameLink(ref List<string> GroupNames, ref Link lnk, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            string type = lnk.LinkType.ToString();
            string groupSearch = type + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);
            if (index < 0)
            {
                if (GroupNames.Count == 0 || type != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + type);
                    writer.WriteLine(headerTable);
                }
                lnk.GroupNameBradevia = GetGroupNameLink(GroupNames);
                GroupNames.Add(groupSearch);

                writer.WriteLine(lnk.GroupNameBradevia + " " + groupNameProperties);
            }
            else
            {
                lnk.GroupNameBradevia = GetGroupNameLink(index);
            }
        }

        private string GetGroupNameJoint(List<string> GroupNames)
        {
            return "GrJ" + (GroupNames.Count + 1).ToString();
        }

        private string GetGroupNameJoint(int index)
        {
            return "GrJ" + (index + 1).ToString();
        }

        /// <summary>
        /// Same scheme with the type fixed to jel3; the GrJ names follow list positions.
        /// </summary>
        private void SetGroupNameJoint(ref List<string> GroupNames, ref Joint jnt, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            string type = "jel3";
            string groupSearch = type + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);
            if (index < 0)
            {
                if (GroupNames.Count == 0 || type != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + type);
                    writer.WriteLine(headerTable);
                }
                jnt.GroupNameBradevia = GetGroupNameJoint(GroupNames);
                GroupNames.Add(groupSearch);

                writer.WriteLine(jnt.GroupNameBradevia + " " + groupNameProperties);
            }
            else
            {
                jnt.GroupNameBradevia = GetGroupNameJoint(index);
            }
        }

        private string GetGroupNameSlabs(List<string> GroupNames)
        {
            return "Slb" + (GroupNames.Count + 1).ToString();
        }

        private string GetGroupNameSlabs(int index)
        {
            return "Slb" + (index + 1).ToString();
        }

        /// <summary>
        /// Same scheme with the type fixed to csl4; the Slb names follow list positions.
        /// </summary>
        private void SetGroupNameSlabs(ref List<string> GroupNames, ref Slab slb, string headerTable, string groupNameProperties, StreamWriter writer)
        {
            string type = "csl4";
            string groupSearch = type + " " + groupNameProperties;
            int index = GroupNames.FindIndex(x => x == groupSearch);
            if (index < 0)
            {
                if (GroupNames.Count == 0 || type != GroupNames.LastOrDefault().Split(' ').First())
                {
                    writer.WriteLine("type.of.element = " + type);
                    writer.WriteLine(headerTable);
                }
                slb.GroupNameBradevia = GetGroupNameSlabs(GroupNames);
                GroupNames.Add(groupSearch);


                
                writer.WriteLine(slb.GroupNameBradevia + " " + groupNameProperties);
            }
            else
            {
                slb.GroupNameBradevia = GetGroupNameSlabs(index);
            }
        }

        /// <summary>
        /// Conversion purpose only
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvPure(float val)
        {
            // Converts from the base unit into the unit set, passing precision 7 and format 'F',
            // then replaces commas with dots so a comma decimal separator never reaches the file.
            // Counts, factors and other dimensionless values go through here.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Pure, false, 7, "F").Replace(',', '.');
        }

        private string ConvPure(double val)
        {
            // Narrows to float before conversion, so only about seven significant digits of the
            // double survive.
            return this.ConvPure(Convert.ToSingle(val));
        }

        /// <summary>
        /// Conversion in force [N] /t[l]
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvForcePerLen(float val)
        {
            // Distributed frame loads go through here, in the set's force-per-length unit.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.ForcePerLen, false, 7, "F").Replace(',', '.');
        }

        private string ConvForcePerSurface(float val)
        {
            // Distributed slab loads go through here, in the set's force-per-surface unit.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.ForcePerSurface, false, 7, "F").Replace(',', '.');
        }

        /// <summary>
        /// Conversion in force [N]
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvForce(float val) 
        {
            // Nodal force components 0 to 2 go through the double overload below; this one takes
            // floats.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.');
        }

        private string ConvForce(double val)
        {
            // Narrows to float, then converts like the float overload.
            return unit.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Force, false, 7, "F").Replace(',', '.'); 
        }

        private string ConvMoment(double val)
        {
            return unit.ConvertFromBaseToString(Convert.ToSingle(val), DimensionalFigureEnum.Moment, false, 7, "F").Replace(',', '.');
        }

        /// <summary>
        /// Conversion in tension [N/mm^2]
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvTension(float val)
        {
            // Material moduli and strengths go through here.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Tension, false, 7, "F").Replace(',', '.'); ;            
        }

        /// <summary>
        /// Conversion in length [mm]
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvLen(float val) 
        {
            // Coordinates and section dimensions go through here.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Len, false, 7, "F").Replace(',', '.'); ;      
        }

        private string ConvDensity(float val)
        {
            // Density is the only conversion passing precision 6 with format 'E' instead of 7 with
            // 'F'.
            return unit.ConvertFromBaseToString(val, DimensionalFigureEnum.Density, false, 6, "E").Replace(',', '.'); ;
        }

        /// <summary>
        /// Generates the loads of the given combination for the analysis
        /// </summary>
        ///@param Combination: it is the load combination to be added for this analysis, such that the use just need to pick the right combination 
        ///in the analysis definition
        internal void PrepareModelForAnalysis(Collections Collections, Analysis An, int Combination, string PathSessionDir)
        {
            // Modal analyses generate no loads here. Other types regenerate the model's loads for
            // the given combination, with the helper's static log and progress events relayed only
            // during the call.
            if (An.AnalysisTypeEnum != TypeAnalysisEnum.Modal)
            {
                ModelLoadOperations.LogAnalysisEvent += ModelLoadOperations_LogAnalysisEvent; 
                ModelLoadOperations.ProgressAnalysisEvent += ModelLoadOperations_ProgressAnalysisEvent; 

                ModelLoadOperations.GenerateLoadsForPushOverAnalysis(Collections, An, Combination, false);

                ModelLoadOperations.LogAnalysisEvent -= ModelLoadOperations_LogAnalysisEvent; 
                ModelLoadOperations.ProgressAnalysisEvent -= ModelLoadOperations_ProgressAnalysisEvent; 
            }
        }

        /// <summary>
        /// Relays load-generation progress through this class's throttled event.
        /// </summary>
        private void ModelLoadOperations_ProgressAnalysisEvent(double Val)
        {
            this.ProgressAnalysisEvent_RaiseEvent(Val);
        }

        /// <summary>
        /// Relays load-generation log lines to this class's listeners.
        /// </summary>
        private void ModelLoadOperations_LogAnalysisEvent(string Val)
        {
            this.LogAnalysisEvent_RaiseEvent(Val);
        }

        #endregion

        #endregion

        #endregion
    }
}
